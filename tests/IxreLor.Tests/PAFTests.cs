/*
 * Covers the PAF-ECF flow. XML is signed with AssinaXMLPAF, checked by root against
 * ValidaZ/ValidaEstoque, and sent as a file. A receipt is pulled out of the free-text response and
 * then queried. The certificate fields and resposta are instance fields passed by ref, so each
 * call may overwrite them, and resposta always holds the latest answer.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace IxreLor.Tests
{
    /// <summary>
    /// Os envios gravam o zip num caminho fixo, por isso os testes do PAF-ECF ficam numa só classe
    /// (o xunit roda os testes de uma classe um depois do outro).
    /// </summary>
    public class PAFTests
    {
        /// <summary>
        /// Used both as the valid input for the Z checks and as the wrong root for the stock
        /// checks. Estoque plays the opposite role.
        /// </summary>
        const string ReducaoZ = "<ReducaoZ Versao=\"01.00\"><Mensagem><Estabelecimento><Cnpj>11111111000191</Cnpj></Estabelecimento><DadosReducaoZ><DataReferencia>2026-12-13</DataReferencia><CRZ>15</CRZ></DadosReducaoZ></Mensagem></ReducaoZ>";
        const string Estoque = "<Estoque Versao=\"01.00\"><Mensagem><Estabelecimento><Cnpj>11111111000191</Cnpj></Estabelecimento><DadosEstoque><DataReferenciaInicial>2026-11-01</DataReferenciaInicial><DataReferenciaFinal>2026-11-30</DataReferenciaFinal></DadosEstoque></Mensagem></Estoque>";

        readonly EnvioXMLPAF paf = new EnvioXMLPAF();
        /// <summary>
        /// resposta starts null, so Recibo is only meaningful right after a send has filled it.
        /// </summary>
        string tipo = "A1", apelido = "", caminho = Apoio.A1, senha = Apoio.Senha, cnpj = "11111111000191", resposta = null;

        static string Assinar(string xml)
        {
            // An empty uri is passed. The result flag is asserted with assinado as the message, so
            // a failure shows whatever text the signer put there.
            string uri = "", tipo = "A1", apelido = "", caminho = Apoio.A1, senha = Apoio.Senha, assinado = null;
            Assert.True(new AssinaXMLPAF().Assinatura(ref xml, ref uri, ref tipo, ref apelido, ref caminho, ref senha, ref assinado), assinado);
            return assinado;
        }

        static string Arquivo(string nome, string xml)
        {
            // The send methods take a file path, not XML, so the signed content is written under
            // Apoio.Pasta and the path is returned.
            string arquivo = Path.Combine(Apoio.Pasta, nome);
            File.WriteAllText(arquivo, Assinar(xml));
            return arquivo;
        }

        string Recibo()
        {
            // Takes the digits after "Recibo: " in the send response. With no match the group
            // value is empty, and the assert fails showing the full response.
            string recibo = Regex.Match(resposta, @"Recibo: (\d+)").Groups[1].Value;
            Assert.True(recibo.Length > 0, resposta);
            return recibo;
        }

        string Consultar(string recibo)
        {
            // Reuses the shared resposta field, so the returned text replaces the send response.
            Assert.True(paf.Consultar(ref tipo, ref apelido, ref caminho, ref senha, ref recibo, ref resposta), resposta);
            return resposta;
        }

        [Fact]
        public void ValidaZ_AceitaAReducaoZAssinadaERecusaOutraRaiz()
        {
            string xml = Assinar(ReducaoZ);
            Assert.True(paf.ValidaZ(ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta), resposta);
            xml = Assinar(Estoque);
            // A correctly signed document with the other root must still fail, and the message
            // must mention the schema.
            Assert.False(paf.ValidaZ(ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta));
            Assert.Contains("Schema inválido", resposta);
        }

        [Fact]
        public void EnviaZ_DaUmReciboQueAConsultaAcha()
        {
            string arquivo = Arquivo("reducaoz.xml", ReducaoZ);
            DateTime dataReferencia = new DateTime(2026, 12, 13);
            // dataReferencia and cnpj match the values inside the XML, and the query text is
            // expected to echo both back.
            Assert.True(paf.EnviaZ(ref cnpj, ref dataReferencia, ref tipo, ref apelido, ref caminho, ref senha, ref arquivo, ref resposta), resposta);
            string consulta = Consultar(Recibo());
            Assert.Contains("ReducaoZ do CNPJ 11111111000191 (2026-12-13) processado", consulta);
        }

        [Fact]
        public void Consultar_ReciboDesconhecido()
        {
            Assert.Contains("não localizado", Consultar("999999999999999"));
        }

        [Fact]
        public void ValidaEstoque_AceitaOEstoqueAssinadoERecusaOutraRaiz()
        {
            string xml = Assinar(Estoque);
            Assert.True(paf.ValidaEstoque(ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta), resposta);
            xml = Assinar(ReducaoZ);
            Assert.False(paf.ValidaEstoque(ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta));
            Assert.Contains("Schema inválido", resposta);
        }

        [Fact]
        public void EnviaEstoque_DaUmReciboQueAConsultaAcha()
        {
            string arquivo = Arquivo("estoque.xml", Estoque);
            // The start and end dates match DataReferenciaInicial/Final in the Estoque constant,
            // as the expected query text shows.
            DateTime inicial = new DateTime(2026, 11, 1), final = new DateTime(2026, 11, 30);
            Assert.True(paf.EnviaEstoque(ref cnpj, ref inicial, ref final, ref tipo, ref apelido, ref caminho, ref senha, ref arquivo, ref resposta), resposta);
            Assert.Contains("Estoque do CNPJ 11111111000191 (2026-11-01 a 2026-11-30) processado", Consultar(Recibo()));
        }
    }
}
