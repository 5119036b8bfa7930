/*
 * Runs the CT-e services end to end with UF "RS" in homologation: status, batch submission
 * followed by a receipt query, lookup by key, and cancellation by event. Enviar chains CTeEnvio
 * and CTeRetornoLote through the nRec returned by the first call. Each test builds its own random
 * key. The last tests check that an unsupported UF and a SOAP fault both make the services return
 * false.
 */
using Xunit;

namespace IxreLor.Tests
{
    public class CTeTests
    {
        const string NsCte = "http://www.portalfiscal.inf.br/cte";

        static string CTeAssinado(string chave)
        {
            // The signature reference is "#CTe" plus the key, matching the infCte Id built in the
            // same call.
            return Apoio.Assinar("<CTe xmlns=\"" + NsCte + "\"><infCte versao=\"3.00\" Id=\"CTe" + chave + "\"><ide><cUF>43</cUF><tpAmb>2</tpAmb></ide></infCte></CTe>", "#CTe" + chave);
        }

        static string Enviar(string cte)
        {
            string resposta = Apoio.Chamar(new CTeEnvio().Envio, "RS", "43", "<enviCTe versao=\"3.00\" xmlns=\"" + NsCte + "\"><idLote>1</idLote>" + cte + "</enviCTe>");
            // The test goes on only after a 103 from the submission. Its nRec is then put into
            // consReciCTe to fetch the batch result.
            Assert.Equal("103", Apoio.Valor(resposta, "cStat"));
            return Apoio.Chamar(new CTeRetornoLote().Retorno, "RS", "43", "<consReciCTe versao=\"3.00\" xmlns=\"" + NsCte + "\"><tpAmb>2</tpAmb><nRec>" + Apoio.Valor(resposta, "nRec") + "</nRec></consReciCTe>");
        }

        static string Consultar(string chave)
        {
            return Apoio.Chamar(new CTeConsultaID().Consulta, "RS", "43", "<consSitCTe versao=\"3.00\" xmlns=\"" + NsCte + "\"><tpAmb>2</tpAmb><xServ>CONSULTAR</xServ><chCTe>" + chave + "</chCTe></consSitCTe>");
        }

        [Fact]
        public void CTeStatus_ServicoEmOperacao()
        {
            string resposta = Apoio.Chamar(new CTeStatus().Status, "RS", "43", "<consStatServCte versao=\"3.00\" xmlns=\"" + NsCte + "\"><tpAmb>2</tpAmb><xServ>STATUS</xServ></consStatServCte>");
            Assert.Equal("107", Apoio.Valor(resposta, "cStat"));
            Assert.Equal("43", Apoio.Valor(resposta, "cUF"));
        }

        [Fact]
        public void CTe_EnvioRetornoConsultaECancelamento()
        {
            string chave = Apoio.NovaChave("43");
            string retorno = Enviar(CTeAssinado(chave));
            Assert.Equal("104", Apoio.Valor(retorno, "cStat"));
            string nProt = Apoio.Valor(retorno, "nProt");
            Assert.Contains("<cStat>100</cStat>", retorno);
            // The returned protocol echoes the key that was sent, and its nProt feeds the
            // cancellation below.
            Assert.Equal(chave, Apoio.Valor(retorno, "chCTe"));

            Assert.Contains("<cStat>100</cStat>", Consultar(chave));

            // The event Id is "ID" + tpEvento 110111 + the 44-digit key + nSeqEvento as the two
            // digits "01", 54 characters in all. It doubles as the signing reference.
            string id = "ID110111" + chave + "01";
            string evento = Apoio.Assinar("<eventoCTe versao=\"3.00\" xmlns=\"" + NsCte + "\"><infEvento Id=\"" + id + "\"><cOrgao>43</cOrgao><tpAmb>2</tpAmb><CNPJ>11111111000191</CNPJ><chCTe>" + chave + "</chCTe><dhEvento>2026-12-14T10:00:00-03:00</dhEvento><tpEvento>110111</tpEvento><nSeqEvento>1</nSeqEvento><detEvento versaoEvento=\"3.00\"><evCancCTe><descEvento>Cancelamento</descEvento><nProt>" + nProt + "</nProt><xJust>Prestacao de servico nao realizada</xJust></evCancCTe></detEvento></infEvento></eventoCTe>", "#" + id);
            Assert.Equal("135", Apoio.Valor(Apoio.Chamar(new CTeRegistroEvento().Registra, "RS", "43", evento), "cStat"));

            // The same key queried after the event no longer returns 100 but 101.
            Assert.Equal("101", Apoio.Valor(Consultar(chave), "cStat"));
        }

        [Fact]
        public void CTe_SemAssinaturaERejeitadoNoProtocolo()
        {
            string chave = Apoio.NovaChave("43");
            // Sent without a signature. The batch is still processed, but the protocol carries 225
            // and no nProt.
            string retorno = Enviar("<CTe xmlns=\"" + NsCte + "\"><infCte versao=\"3.00\" Id=\"CTe" + chave + "\"><ide><cUF>43</cUF><tpAmb>2</tpAmb></ide></infCte></CTe>");
            Assert.Equal("104", Apoio.Valor(retorno, "cStat"));
            Assert.Contains("<cStat>225</cStat>", retorno);
            Assert.Null(Apoio.Valor(retorno, "nProt"));
            Assert.Equal("217", Apoio.Valor(Consultar(chave), "cStat"));
        }

        [Fact]
        public void CTeRegistroEvento_UFSemServicoDeEventoDevolveFalse()
        {
            // For UF AP, CTeRegistroEvento returns false and resposta keeps "antes".
            string UF = "AP", xcodUF = "16", tipoAmb = "H", tipo = "A1", apelido = "", caminho = Apoio.A1, senha = Apoio.Senha, xml = "<eventoCTe versao=\"3.00\" xmlns=\"" + NsCte + "\"/>", resposta = "antes";
            Assert.False(new CTeRegistroEvento().Registra(ref UF, ref xcodUF, ref tipoAmb, ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta));
            Assert.Equal("antes", resposta);
        }

        [Fact]
        public void ServicosDoCTe_FalhaNaChamadaDevolveFalse()
        {
            // Uma consulta de NF-e não é atendida pelos serviços do CT-e, que respondem com um SOAP fault.
            foreach (Apoio.Servico servico in new Apoio.Servico[] { new CTeStatus().Status, new CTeEnvio().Envio, new CTeRetornoLote().Retorno, new CTeConsultaID().Consulta, new CTeRegistroEvento().Registra })
            {
                // All five services share the Servico delegate signature, so one loop drives them.
                // The failure message names the class of whichever service did not return false.
                string UF = "RS", xcodUF = "43", tipoAmb = "H", tipo = "A1", apelido = "", caminho = Apoio.A1, senha = Apoio.Senha, resposta = null;
                string xml = "<consSitNFe versao=\"3.10\" xmlns=\"http://www.portalfiscal.inf.br/nfe\"><tpAmb>2</tpAmb><xServ>CONSULTAR</xServ><chNFe>" + Apoio.NovaChave("43") + "</chNFe></consSitNFe>";
                Assert.False(servico(ref UF, ref xcodUF, ref tipoAmb, ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta), servico.Method.DeclaringType.Name);
                // On failure, resposta holds text containing SoapException instead of a response
                // document.
                Assert.Contains("SoapException", resposta);
            }
        }
    }
}
