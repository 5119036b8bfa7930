/*
 * Queries an NF-e protocol status. The endpoint comes from WebService.URL, given the state,
 * environment, the service key "NFECONSULTAPROTOCOLO" and the document model. The method then
 * calls nfeConsultaNF2 with a header of xcodUF and version 3.10, using a certificate from
 * CertificadoDigital. The result is a bool, with the reply or exception text in resposta.
 */
using System;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using IxreLor.svrsNfeConsulta2;

namespace IxreLor
{
    public class ConsultaNFe
    {
        public bool Consulta(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta, ref string Modelo)
        {
            bool retorno = false;
            XmlDocument converte = new XmlDocument();
            converte.PreserveWhitespace = false;
            converte.LoadXml(xmlIN);

            System.Xml.XmlNode xmlIN2 = null;
            xmlIN2 = converte.DocumentElement;

            string xURLWS = null;

            WebService URLWebService = new WebService();
            // Modelo is used only here, passed to the URL lookup with the fixed service key.
            xURLWS = URLWebService.URL(UF, tipoAmb, "NFECONSULTAPROTOCOLO", Modelo);

            IxreLor.svrsNfeConsulta2.NfeConsulta2 objNFeServices = new IxreLor.svrsNfeConsulta2.NfeConsulta2();

            objNFeServices.Url = xURLWS;

            CertificadoDigital cert = new CertificadoDigital();
            // Called outside the try, so exceptions from loading the certificate reach the caller.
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
                    IxreLor.svrsNfeConsulta2.nfeCabecMsg cab = new IxreLor.svrsNfeConsulta2.nfeCabecMsg();
                    cab.cUF = xcodUF;
                    // Header version "3.10", unlike the cancellation service's "2.00".
                    cab.versaoDados = "3.10";

                    objNFeServices.nfeCabecMsgValue = cab;
                    objNFeServices.ClientCertificates.Add(X509Cert);

                    resposta = objNFeServices.nfeConsultaNF2(xmlIN2).OuterXml;


                    
                }
                catch (Exception ex)
                {
                    // Any failure of the call comes back as its full text with false.
                    resposta = ex.ToString();
                    retorno = false;
                }
            }

            return retorno;
        }
    }
}
