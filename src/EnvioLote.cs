/*
 * Posts xmlIN's root element to the nfeRecepcaoLote2 operation and writes the reply's OuterXml to
 * resposta. Unlike the CT-e classes, the endpoint comes from WebService.URL with the service key
 * NFERECEPCAO, so routing by UF, tipoAmb and Modelo happens there. The header carries xcodUF and
 * version 2.00. No call is made unless a certificate is found.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;


namespace IxreLor
{
    public class EnvioLote
    {
        public Boolean Envio(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta,ref string Modelo)
        {
            Boolean lsucesso;
 
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            // Parsing is outside the try, so invalid xmlIN throws to the caller.
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            node = doc.DocumentElement;

            string url = null;

            WebService objUrl = new WebService();
            // Modelo is used only for this lookup; it changes neither the header nor the operation
            // called.
            url = objUrl.URL(UF, tipoAmb, "NFERECEPCAO", Modelo);

            svrsNfeRecepcao2.NfeRecepcao2 servico = new svrsNfeRecepcao2.NfeRecepcao2();
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            // On a missing certificate the method returns false and leaves resposta untouched.
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            lsucesso = true;

            try
            {
                svrsNfeRecepcao2.nfeCabecMsg cabecalho ;
                cabecalho = new svrsNfeRecepcao2.nfeCabecMsg();
                cabecalho.cUF= xcodUF;
                cabecalho.versaoDados = "2.00";
                servico.nfeCabecMsgValue = cabecalho;
                servico.ClientCertificates.Add(certificado);
                resposta = servico.nfeRecepcaoLote2(node).OuterXml;
            }
            catch (Exception ex)
            {
                // Stores exception text with stack trace in resposta.
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }
    }
}
