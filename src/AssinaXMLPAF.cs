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
    /// <summary>
    /// Same flow as AssinaXML, except the reference carries only the enveloped transform, so the
    /// default canonicalization applies to it.
    /// </summary>
    public class AssinaXMLPAF
    {
        /// <summary>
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
        public bool Assinatura(
            ref string xmlNaoAssinado,
            ref string URI, 
            ref string xtipoCert,
            ref string CertficadoApelido, 
            ref string CertificadoPath,
            ref string CertificadoSenha,
            ref string XMLAssinado)
        {
            bool retorno = true;

            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = false;
            // A parse error throws here, outside the try block, and is not reported as a false
            // return.
            doc.LoadXml(xmlNaoAssinado);

            CertificadoDigital cert = new CertificadoDigital();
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
                    // Changing the transforms on this reference changes the digest, so a verifier
                    // must apply the same single transform.
                    reference.Uri = URI;

                    //// Add an enveloped transformation to the reference.   
                    reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());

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
                    // The signature is computed before it is appended, so the enveloped transform
                    // is what lets verification exclude it.
                    signedXml.ComputeSignature();

                    //// Get the XML representation of the signature and save   
                    //// it to an XmlElement object.   
                    XmlElement xmlDigitalSignature = signedXml.GetXml();

                    //// Append the element to the XML document.   
                    doc.DocumentElement.AppendChild(doc.ImportNode(xmlDigitalSignature, true));

                    XMLAssinado = doc.OuterXml;
                }
                catch (Exception ex)
                {
                    // On failure XMLAssinado carries the exception text instead of XML.
                    XMLAssinado = ex.ToString();
                    retorno = false;
                }
            }
            return retorno;
        }
    }
}
