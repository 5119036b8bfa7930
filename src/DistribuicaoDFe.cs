/*
 * Posts xmlIN's root element to the nfeDistDFeInteresse operation and stores the reply's OuterXml
 * in resposta. The endpoint depends only on tipoAmb, so all UF values reach the same service.
 * Unlike the other senders, no message header is set before the call. A missing certificate
 * returns false with resposta unchanged.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace IxreLor
{
    public class DistribuicaoDFe
    {
        public Boolean Consulta(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, 
                               ref string xmlIN, ref string resposta)
        {

            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            // Parsed outside any try, so bad or empty xmlIN throws to the caller.
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            node = doc.DocumentElement;


            string url = null;
            // Only the exact value "P" picks production; any other tipoAmb picks homologation.
            if (tipoAmb == "P")
            {
                url = "https://www1.nfe.fazenda.gov.br/NFeDistribuicaoDFe/NFeDistribuicaoDFe.asmx";
            }
            else
            {
                url = "https://hom.nfe.fazenda.gov.br/NFeDistribuicaoDFe/NFeDistribuicaoDFe.asmx";
            }


            svanNFeDistribuicaoDFe.NFeDistribuicaoDFe servico = new svanNFeDistribuicaoDFe.NFeDistribuicaoDFe();
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                // Returns before the call, leaving resposta as the caller passed it.
                return false;
            }

            try
            {
                servico.ClientCertificates.Add(certificado);
                resposta = servico.nfeDistDFeInteresse(node).OuterXml;
            }
            catch (Exception ex)
            {
                // Stores the full exception text, with stack trace, in place of a reply.
                resposta = ex.ToString();
                return false;
            }

            return true;
        }
    }
}
