using System;
using System.Web;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace IxreLor
{
    public class AssinaXML
    {       /// <summary>
            /// Método responsável pela submissão da solicitação de Assinatura digital do arquivo XML através do Assembler
            /// </summary>
            /// <param name="xmlNaoAssinado">XML que será assinado</param>
            /// <param name="URI">Caminho da URI que será assinada</param>
            /// <param name="xtipoCert">Tipo de certificado (A1 ou A3)</param>
            /// <param name="CertficadoApelido">Número de patrimônio do certificado para o Tipo A3</param>
            /// <param name="CertificadoPath">Endereço físico do arquivo para o Tipo A1</param>
            /// <param name="CertificadoSenha">Senha do certificado para o Tipo A1</param>
            /// <param name="XMLAssinado">XML que foi assinado pelo certificado</param>
            /// <returns>True:Sucesso False:Falha</returns>
            public bool Assinatura(ref string xmlNaoAssinado, ref string URI, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string XMLAssinado)
        {
            // Any outcome other than a signed document leaves XMLAssinado as it was passed in, so
            // callers must check the return value before using it.
            bool retorno = true;

            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = false;
            // LoadXml throws on malformed input, and this happens outside the try block, so a
            // parse error reaches the caller instead of returning false.
            doc.LoadXml(xmlNaoAssinado);

            CertificadoDigital cert = new CertificadoDigital();
            // Certificado always returns a non-null object; localizouCertificado is the only
            // indicator that it holds a usable, unexpired certificate.
            X509Certificate2 X509Cert = cert.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);

            if (!cert.localizouCertificado)
            {
                retorno = false;
            }
            else
            {
                retorno = true;
                try
                {
                    // Create a reference to be signed   

                    Reference reference = new Reference();
                    // The URI names the element to sign, usually "#" plus its Id attribute; an
                    // empty string signs the whole document.
                    reference.Uri = URI;

                    //// Add an enveloped transformation to the reference.   
                    reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                    // Inclusive C14N runs after the enveloped transform, so the digest covers the
                    // referenced content with the signature already removed.
                    reference.AddTransform(new XmlDsigC14NTransform());

                    //// Create a SignedXml object.   
                    SignedXml signedXml = new SignedXml(doc);

                    //// Add the key to the SignedXml document   
                    signedXml.SigningKey = X509Cert.PrivateKey;

                    //// Add the Reference to the SignedXml object.   
                    signedXml.AddReference(reference);

                    //// Create a new KeyInfo object   
                    KeyInfo keyInfo = new KeyInfo();

                    //// Load the certificate into a KeyInfoX509Data object   
                    //// and add it to the KeyInfo object.   
                    keyInfo.AddClause(new KeyInfoX509Data(X509Cert));

                    //// Add the KeyInfo object to the SignedXml object.   
                    signedXml.KeyInfo = keyInfo;
                    // The signature is computed before it is appended, which is why the enveloped
                    // transform is needed for a verifier to reproduce the digest.
                    signedXml.ComputeSignature();

                    //// Get the XML representation of the signature and save   
                    //// it to an XmlElement object.   
                    XmlElement xmlDigitalSignature = signedXml.GetXml();

                    //// Append the element to the XML document.   
                    doc.DocumentElement.AppendChild(doc.ImportNode(xmlDigitalSignature, true));

                    // The signature is appended as the last child of the root element, not inside
                    // the referenced element.
                    XMLAssinado = doc.OuterXml;
                }
                catch (Exception ex)
                {
                    // On failure the exception text goes into XMLAssinado, so that value must not
                    // be treated as XML when false is returned.
                    XMLAssinado = ex.ToString();
                    retorno = false;
                }
            }
            return retorno;
        }
    }
}
