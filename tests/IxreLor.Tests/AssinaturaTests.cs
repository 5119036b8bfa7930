/*
 * Checks that AssinaXML and AssinaXMLPAF produce signatures that verify against the test PFX, with
 * the expected reference URI and transforms. Also checks that an A3 certificate is found by
 * thumbprint in the user's My store. Finally, checks that an unknown thumbprint or an expired
 * certificate makes signing return false without touching the output.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace IxreLor.Tests
{
    public class AssinaturaTests
    {
        /// <summary>
        /// Its Id "CTe43" is the target of the "#CTe43" reference URI passed when signing.
        /// </summary>
        const string Documento = "<CTe xmlns=\"http://www.portalfiscal.inf.br/cte\"><infCte versao=\"3.00\" Id=\"CTe43\"><ide><tpAmb>2</tpAmb></ide></infCte></CTe>";

        static SignedXml Conferir(string assinado)
        {
            var doc = new XmlDocument();
            doc.LoadXml(assinado);
            var signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            // The true argument checks only the signature value against the certificate's key and
            // skips chain building, which a self-signed certificate would not pass.
            Assert.True(signedXml.CheckSignature(new X509Certificate2(Apoio.A1, Apoio.Senha), true));
            return signedXml;
        }

        [Fact]
        public void AssinaXML_A1_AssinaComEnvelopedEC14N()
        {
            SignedXml assinatura = Conferir(Apoio.Assinar(Documento, "#CTe43"));
            var referencia = (Reference)assinatura.SignedInfo.References[0];
            Assert.Equal("#CTe43", referencia.Uri);
            Assert.IsType<XmlDsigC14NTransform>(referencia.TransformChain[1]);
        }

        [Fact]
        public void AssinaXMLPAF_A1_AssinaSoComEnveloped()
        {
            string xml = "<ReducaoZ><DataReferencia>2026-12-14</DataReferencia></ReducaoZ>", uri = "", tipo = "A1", apelido = "", caminho = Apoio.A1, senha = Apoio.Senha, assinado = null;
            Assert.True(new AssinaXMLPAF().Assinatura(ref xml, ref uri, ref tipo, ref apelido, ref caminho, ref senha, ref assinado), assinado);
            var referencia = (Reference)Conferir(assinado).SignedInfo.References[0];
            // PAF signatures carry exactly one transform, the enveloped one, while AssinaXML's
            // chain has a C14N transform in second place.
            Assert.Equal(1, referencia.TransformChain.Count);
            Assert.IsType<XmlDsigEnvelopedSignatureTransform>(referencia.TransformChain[0]);
        }

        [Fact]
        public void AssinaXML_A3_AchaOCertificadoPelaImpressaoDigital()
        {
            // Instala o PFX, com a chave privada, no repositório My do usuário (o certmgr do Mono
            // faz aqui o que a instalação do certificado faz no Windows).
            Apoio.Executar("certmgr", Apoio.Pasta, "-add -c -p " + Apoio.Senha + " My " + Apoio.A1);
            var certificado = new X509Certificate2(Apoio.A1, Apoio.Senha);
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                // For A3, the thumbprint travels in the apelido argument, and the path and
                // password stay empty.
                string xml = Documento, uri = "#CTe43", tipo = "A3", apelido = certificado.Thumbprint, caminho = "", senha = "", assinado = null;
                Assert.True(new AssinaXML().Assinatura(ref xml, ref uri, ref tipo, ref apelido, ref caminho, ref senha, ref assinado), assinado);
                Conferir(assinado);
            }
            finally
            {
                // The store is opened only here, so the installed certificate is removed even when
                // the assertions above fail.
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificado);
                store.Close();
            }
        }

        [Fact]
        public void AssinaXML_A3_ImpressaoDigitalDesconhecidaDevolveFalse()
        {
            // O repositório My do usuário existe sempre no Windows; aqui ele é criado se faltar.
            new X509Store(StoreName.My, StoreLocation.CurrentUser).Open(OpenFlags.ReadWrite);
            string xml = Documento, uri = "#CTe43", tipo = "A3", apelido = "0000000000000000000000000000000000000000", caminho = "", senha = "", assinado = "antes";
            Assert.False(new AssinaXML().Assinatura(ref xml, ref uri, ref tipo, ref apelido, ref caminho, ref senha, ref assinado));
            // A false result leaves the ref output exactly as the caller set it.
            Assert.Equal("antes", assinado);
        }

        [Fact]
        public void AssinaXML_CertificadoVencidoDevolveFalse()
        {
            string xml = Documento, uri = "#CTe43", tipo = "A1", apelido = "", caminho = Apoio.Vencido, senha = Apoio.Senha, assinado = "antes";
            // Same password and document as the passing A1 case; only the certificate file
            // differs, the one with past validity dates.
            Assert.False(new AssinaXML().Assinatura(ref xml, ref uri, ref tipo, ref apelido, ref caminho, ref senha, ref assinado));
            Assert.Equal("antes", assinado);
        }
    }
}
