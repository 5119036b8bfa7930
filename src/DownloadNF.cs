/*
 * Posts xmlIN's root element to the nfeDownloadNF operation and writes the reply's OuterXml to
 * resposta. The request has an nfeCabecMsg header carrying xcodUF and version 1.00. The endpoint
 * is chosen from tipoAmb alone. A certificate must be found before the call; if none is, false is
 * returned and resposta is left as it was.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;

namespace IxreLor
{
    public class DownloadNF
    {
        public Boolean Download(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, 
                               ref string xmlIN, ref string resposta)
        {

            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            // LoadXml is outside the try, so malformed or empty input throws instead of returning
            // false.
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            node = doc.DocumentElement;


            string url = null;
            // Exactly "P" means production; every other value, null included, goes to
            // homologation.
            if (tipoAmb == "P")
            {
                url = "https://www.nfe.fazenda.gov.br/NfeDownloadNF/NfeDownloadNF.asmx";
            }
            else
            {
                url = "https://hom.nfe.fazenda.gov.br/NfeDownloadNF/NfeDownloadNF.asmx";
            }


            svanNfeDownloadNF.NfeDownloadNF servico = new svanNfeDownloadNF.NfeDownloadNF();
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                return false;
            }

            try
            {
                svanNfeDownloadNF.nfeCabecMsg cabecalho;
                cabecalho = new svanNfeDownloadNF.nfeCabecMsg();
                cabecalho.cUF = xcodUF;
                // This header version is fixed at 1.00, independent of every input.
                cabecalho.versaoDados = "1.00";
                servico.nfeCabecMsgValue = cabecalho;
                servico.ClientCertificates.Add(certificado);
                resposta = servico.nfeDownloadNF(node).OuterXml;
            }
            catch (Exception ex)
            {
                // resposta carries the exception's full text, not XML, when false comes from here.
                resposta = ex.ToString();
                return false;
            }

            return true;
        }
    }
}
