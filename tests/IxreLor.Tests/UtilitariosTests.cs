/*
 * Checks small utilities: Converter's hex and SHA-1 output, DownloadSchema against a throwaway
 * local HTTP server, and the WebService.URL table keyed by UF, environment, service and model.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace IxreLor.Tests
{
    public class UtilitariosTests
    {
        [Fact]
        public void Converter_CaracterEmHexa()
        {
            string texto = "Az\n", convertido = null;
            Assert.True(new Converter().CaracterEmHexa(ref texto, ref convertido));
            // Each character becomes its lowercase hex code with no zero padding. 'A'→41, 'z'→7a,
            // '\n'→a, giving "417aa".
            Assert.Equal("417aa", convertido);
        }

        [Fact]
        public void Converter_GerarSha1()
        {
            string texto = "abc", convertido = null;
            Assert.True(new Converter().GerarSha1(ref texto, ref convertido));
            // The digest is written as 40 uppercase hex digits with no separators.
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", convertido);
        }

        [Fact]
        public void DownloadSchema_BaixaOArquivo()
        {
            // Binding to port 0 lets the OS pick a free port. The listener is stopped right after
            // so HttpListener can take that port.
            var porta = new TcpListener(IPAddress.Loopback, 0);
            porta.Start();
            string origem = "http://127.0.0.1:" + ((IPEndPoint)porta.LocalEndpoint).Port + "/schemas/consStatServCte_v3.00.xsd";
            porta.Stop();
            byte[] conteudo = Encoding.UTF8.GetBytes("<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"/>");
            var servidor = new HttpListener();
            servidor.Prefixes.Add(origem.Substring(0, origem.IndexOf("/schemas/") + 1));
            servidor.Start();
            // Serves exactly one request, writing the fixed bytes whatever the path. The
            // downloaded file must equal them byte for byte.
            servidor.GetContextAsync().ContinueWith(t =>
            {
                t.Result.Response.OutputStream.Write(conteudo, 0, conteudo.Length);
                t.Result.Response.Close();
            });
            string destino = Path.Combine(Apoio.Pasta, "consStatServCte_v3.00.xsd");
            try
            {
                Assert.True(new DownloadSchema().Download(ref origem, ref destino));
                Assert.Equal(conteudo, File.ReadAllBytes(destino));
            }
            finally
            {
                // Runs even when an assertion fails, so the port is released for later tests.
                servidor.Stop();
            }
        }

        [Theory]
        [InlineData("RS", "P", "NFEAUTORIZACAO", "55", "https://nfe.sefazrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx")]
        [InlineData("RS", "H", "NFERECEPCAO", "55", "https://homologacao.nfe.sefaz.rs.gov.br/ws/Nferecepcao/NFeRecepcao2.asmx")]
        [InlineData("SC", "2", "NFEAUTORIZACAO", "55", "https://nfe-homologacao.svrs.rs.gov.br/ws/NfeAutorizacao/NFeAutorizacao.asmx")]
        [InlineData("SC", "P", "NFECONSULTAPROTOCOLO", "65", "https://nfce.svrs.rs.gov.br/ws/NfeConsulta/NfeConsulta2.asmx")]
        [InlineData("PR", "H", "NFEAUTORIZACAO", "65", "https://homologacao.nfce.fazenda.pr.gov.br/nfce/NFeAutorizacao3")]
        [InlineData("MA", "P", "NFECONSULTAPROTOCOLO", "55", "https://www.sefazvirtual.fazenda.gov.br/NfeConsulta2/NfeConsulta2.asmx")]
        [InlineData("MA", "H", "NFEAUTORIZACAO", "65", "https://hom.sefazvirtual.fazenda.gov.br/NfeAutorizacao/NfeAutorizacao.asmx")]
        [InlineData("XX", "P", "NFEAUTORIZACAO", "55", null)]
        [InlineData("RS", "P", "NFEINUTILIZACAO", "55", null)]
        public void WebService_URL(string UF, string tipoAmb, string servico, string Modelo, string esperada)
        {
            // Null is expected when the UF is unknown or the service has no entry for that UF and
            // model. The "2" row expects a homologation host, the same kind "H" gives.
            Assert.Equal(esperada, new WebService().URL(UF, tipoAmb, servico, Modelo));
        }
    }
}
