/*
 * Exercises the NF-e services end to end against one key at a time. Each test builds a key with
 * Apoio.NovaChave and usually authorizes a signed note through Autorizar. It then calls query,
 * cancellation, recipient search, download or distribution with that same key or recipient CNPJ.
 * So the services must keep each note's state between calls. The helpers only assemble request XML
 * and pass it to Apoio.Chamar, with the UF code and, for some services, the model as extra
 * arguments.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace IxreLor.Tests
{
    public class NFeTests
    {
        /// <summary>
        /// Default namespace of every request root and of the NFe element, so the services can
        /// match the elements they read.
        /// </summary>
        const string NsNfe = "http://www.portalfiscal.inf.br/nfe";

        /// <summary>
        /// Builds a minimal NF-e whose Id is "NFe" plus the key and signs it with the reference
        /// "#NFe" plus the key, so the two must stay in step. destinatario becomes the dest CNPJ
        /// that the recipient-side services later filter on.
        /// </summary>
        static string NFeAssinada(string chave, string destinatario)
        {
            return Apoio.Assinar("<NFe xmlns=\"" + NsNfe + "\"><infNFe versao=\"3.10\" Id=\"NFe" + chave + "\"><ide><cUF>43</cUF><tpNF>1</tpNF><dhEmi>2026-12-14T10:00:00-03:00</dhEmi><tpAmb>2</tpAmb></ide>" +
                "<emit><CNPJ>11111111000191</CNPJ><xNome>Emitente de Teste</xNome><IE>0960000001</IE></emit><dest><CNPJ>" + destinatario + "</CNPJ></dest><total><ICMSTot><vNF>150.00</vNF></ICMSTot></total></infNFe></NFe>", "#NFe" + chave);
        }

        /// <summary>Autoriza uma NF-e em lote síncrono (3.10) e devolve a resposta.</summary>
        static string Autorizar(string chave, string destinatario)
        {
            // The signed NFe is embedded inside enviNFe, and this call passes "55" as the last
            // argument. Cancelar and the recipient services omit that argument.
            return Apoio.Chamar(new EnvioLoteAutorizacao().Envio, "RS", "43", "<enviNFe versao=\"3.10\" xmlns=\"" + NsNfe + "\"><idLote>1</idLote><indSinc>1</indSinc>" + NFeAssinada(chave, destinatario) + "</enviNFe>", "55");
        }

        static string Consultar(string chave)
        {
            // Only the key identifies the note, so a query returns whatever state earlier calls in
            // the same test left.
            return Apoio.Chamar(new ConsultaNFe().Consulta, "RS", "43", "<consSitNFe versao=\"3.10\" xmlns=\"" + NsNfe + "\"><tpAmb>2</tpAmb><xServ>CONSULTAR</xServ><chNFe>" + chave + "</chNFe></consSitNFe>", "55");
        }

        /// <summary>
        /// nProt must be the protocol from the authorization of the same key. UF and code default
        /// to RS/43, and the last test overrides them.
        /// </summary>
        static string Cancelar(string chave, string nProt, string UF = "RS", string xcodUF = "43")
        {
            return Apoio.Chamar(new Cancelamento().Cancela, UF, xcodUF, "<cancNFe versao=\"2.00\" xmlns=\"" + NsNfe + "\"><infCanc Id=\"ID" + chave + "\"><tpAmb>2</tpAmb><xServ>CANCELAR</xServ><chNFe>" + chave + "</chNFe><nProt>" + nProt + "</nProt><xJust>Erro na digitacao do pedido</xJust></infCanc></cancNFe>");
        }

        [Fact]
        public void NFe_AutorizacaoConsultaECancelamento()
        {
            // The order matters here. The authorization supplies nProt for the cancellation, and
            // querying before and after shows the same key's state moving from 100 to 101.
            string chave = Apoio.NovaChave("43");
            string autorizacao = Autorizar(chave, "22222222000191");
            // The response carries two cStat elements. Valor returns 104 here, while a 100 appears
            // elsewhere in the text, so Contains is used for it.
            Assert.Equal("104", Apoio.Valor(autorizacao, "cStat"));
            Assert.Contains("<cStat>100</cStat>", autorizacao);
            string nProt = Apoio.Valor(autorizacao, "nProt");

            Assert.Contains("<cStat>100</cStat>", Consultar(chave));
            Assert.Equal("101", Apoio.Valor(Cancelar(chave, nProt), "cStat"));
            Assert.Equal("101", Apoio.Valor(Consultar(chave), "cStat"));
        }

        [Fact]
        public void EnvioLote_RecebeOLote200()
        {
            // An asynchronous batch (version 2.00, no indSinc) sent to EnvioLote rather than
            // EnvioLoteAutorizacao. It answers with a receipt number instead of the result.
            string lote = "<enviNFe versao=\"2.00\" xmlns=\"" + NsNfe + "\"><idLote>7</idLote>" + NFeAssinada(Apoio.NovaChave("43"), "22222222000191") + "</enviNFe>";
            string resposta = Apoio.Chamar(new EnvioLote().Envio, "RS", "43", lote, "55");
            Assert.Equal("103", Apoio.Valor(resposta, "cStat"));
            // The receipt nRec is expected to be exactly 15 characters.
            Assert.Equal(15, Apoio.Valor(resposta, "nRec").Length);
        }

        [Fact]
        public void ConsultaNFDest_AchaANotaDoDestinatario()
        {
            // The recipient CNPJ is not used by any other test here, so the first chNFe in the
            // search result can be compared directly with this key.
            string chave = Apoio.NovaChave("43");
            Autorizar(chave, "33333333000191");
            string resposta = Apoio.Chamar(new ConsultaNFDest().Consulta, "RS", "43", "<consNFeDest versao=\"1.01\" xmlns=\"" + NsNfe + "\"><tpAmb>2</tpAmb><xServ>CONSULTAR NFE DEST</xServ><CNPJ>33333333000191</CNPJ><indNFe>0</indNFe><indEmi>0</indEmi><ultNSU>0</ultNSU></consNFeDest>");
            Assert.Equal("138", Apoio.Valor(resposta, "cStat"));
            Assert.Equal(chave, Apoio.Valor(resposta, "chNFe"));
        }

        [Fact]
        public void DownloadNF_EntregaANotaSoAoDestinatario()
        {
            string chave = Apoio.NovaChave("43");
            Autorizar(chave, "44444444000191");
            // The lambda keeps the key fixed and varies only the requesting CNPJ. The second call
            // with a different CNPJ must not get the download status.
            Func<string, string> baixar = cnpj => Apoio.Chamar(new DownloadNF().Download, "RS", "91", "<downloadNFe versao=\"1.00\" xmlns=\"" + NsNfe + "\"><tpAmb>2</tpAmb><xServ>DOWNLOAD NFE</xServ><CNPJ>" + cnpj + "</CNPJ><chNFe>" + chave + "</chNFe></downloadNFe>");
            string resposta = baixar("44444444000191");
            Assert.Contains("<cStat>140</cStat>", resposta);
            Assert.Contains("<nfeProc", resposta);
            Assert.DoesNotContain("<cStat>140</cStat>", baixar("55555555000191"));
        }

        [Fact]
        public void DistribuicaoDFe_EntregaONfeProcCompactado()
        {
            string chave = Apoio.NovaChave("43");
            Autorizar(chave, "66666666000191");
            // ultNSU of fifteen zeros asks for everything from the start, so the note just
            // authorized for this recipient comes back.
            string resposta = Apoio.Chamar(new DistribuicaoDFe().Consulta, "RS", "43", "<distDFeInt versao=\"1.00\" xmlns=\"" + NsNfe + "\"><tpAmb>2</tpAmb><cUFAutor>43</cUFAutor><CNPJ>66666666000191</CNPJ><distNSU><ultNSU>000000000000000</ultNSU></distNSU></distDFeInt>");
            Assert.Equal("138", Apoio.Valor(resposta, "cStat"));
            // docZip holds Base64 text of gzip data. It is decoded, decompressed and read as UTF-8
            // to recover the nfeProc XML.
            using (var gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(Apoio.Valor(resposta, "docZip"))), CompressionMode.Decompress))
            using (var leitor = new StreamReader(gzip, Encoding.UTF8))
            {
                string nfeProc = leitor.ReadToEnd();
                Assert.StartsWith("<nfeProc", nfeProc);
                Assert.Equal(chave, Apoio.Valor(nfeProc, "chNFe"));
            }
        }

        [Fact]
        public void Cancelamento_ProtocoloDiferenteERejeitado()
        {
            string chave = Apoio.NovaChave("43");
            Autorizar(chave, "22222222000191");
            // The protocol passed differs from the one the authorization returned. The
            // cancellation must be refused, and the follow-up query shows the note still at 100.
            Assert.Equal("222", Apoio.Valor(Cancelar(chave, "143260000000000"), "cStat"));
            Assert.Equal("100", Apoio.Valor(Consultar(chave), "cStat"));
        }

        [Fact]
        public void Cancelamento_MSVaiAoServidorDoEstado()
        {
            // O MS tem servidor próprio: a SEFAZ Virtual do RS não atende o cUF 50.
            Assert.Equal("217", Apoio.Valor(Cancelar(Apoio.NovaChave("50"), "150260000000000", "MS", "50"), "cStat"));
        }

        [Fact]
        public void ConsultaNFe_ChaveDesconhecidaDa217()
        {
            // The fresh key was never authorized, so the query must report it as unknown.
            Assert.Equal("217", Apoio.Valor(Consultar(Apoio.NovaChave("43")), "cStat"));
        }
    }
}
