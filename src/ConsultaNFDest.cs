/*
 * Queries NF-e documents addressed to a recipient. RS uses its own web service, and every other
 * state uses the national one. The method parses xmlIN, loads the certificate via
 * CertificadoDigital, and calls nfeConsultaNFDest with a header holding xcodUF and version 1.01.
 * It returns true with the reply in resposta, or false with the exception text.
 */
using IxreLor.svrsNfeConsultaNFDest;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using System.Xml;

namespace IxreLor
{
    public class ConsultaNFDest
    {
        public bool Consulta(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            bool retorno = false;
            XmlDocument converte = new XmlDocument();
            converte.PreserveWhitespace = false;
            // The parse is outside the try, so malformed input throws to the caller.
            converte.LoadXml(xmlIN);

            System.Xml.XmlNode xmlIN2 = null;
            xmlIN2 = converte.DocumentElement;

            string xURLWS = null;

            // Any UF other than "RS", empty or unknown included, falls to the national pair, so
            // xURLWS is never null here; "P" selects production and anything else homologation.
            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.rs.gov.br/ws/nfeConsultaDest/nfeConsultaDest.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.sefaz.rs.gov.br/ws/nfeConsultaDest/nfeConsultaDest.asmx";
                }
            }
            else
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://www.nfe.fazenda.gov.br/NFeConsultaDest/NFeConsultaDest.asmx";
                }
                else
                {
                    xURLWS = "https://hom.nfe.fazenda.gov.br/NFeConsultaDest/NFeConsultaDest.asmx";
                }
            }
                        
            IxreLor.svrsNfeConsultaNFDest.NfeConsultaDest objNFeServices = new IxreLor.svrsNfeConsultaNFDest.NfeConsultaDest();

            objNFeServices.Url = xURLWS;

            CertificadoDigital cert = new CertificadoDigital();
            // Loaded outside the try; an A1 load exception leaves Consulta, while an absent or
            // expired certificate only yields false.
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

                    IxreLor.svrsNfeConsultaNFDest.nfeCabecMsg cab = new IxreLor.svrsNfeConsultaNFDest.nfeCabecMsg();
                    cab.cUF = xcodUF;
                    // This service uses header version "1.01".
                    cab.versaoDados = "1.01";
                    objNFeServices.nfeCabecMsgValue = cab;
                    objNFeServices.ClientCertificates.Add(X509Cert);

                    // Only the root element is sent; the reply node's OuterXml is what the caller
                    // receives.
                    resposta = objNFeServices.nfeConsultaNFDest(xmlIN2).OuterXml;                                             
                }
                catch (Exception ex)
                {
                    // Failures are returned as full exception text with false.
                    resposta = ex.ToString();
                    retorno = false;
                }
            }

            return retorno;
        }
    }
}
