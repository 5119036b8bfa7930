/*
 * Posts xmlIN's root element to the nfeAutorizacaoLote operation, with the endpoint from
 * WebService.URL under the key NFEAUTORIZACAO. The header carries xcodUF and version 3.10. The
 * flow is the same as EnvioLote; only the key, client type, header version and operation differ.
 * resposta gets the reply's OuterXml, or the exception text if the call throws.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;


namespace IxreLor
{
    public class EnvioLoteAutorizacao
    {
        public Boolean Envio(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta,ref string Modelo)
        {
            Boolean lsucesso;
 
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            // An exception from LoadXml is not caught here and reaches the caller.
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            node = doc.DocumentElement;

            string url = null;

            WebService objUrl = new WebService();
            // UF, tipoAmb and Modelo are handed to the lookup unchanged; this class does no
            // routing of its own.
            url = objUrl.URL(UF, tipoAmb, "NFEAUTORIZACAO", Modelo);

            svrsNfeAutorizacao.NfeAutorizacao servico = new svrsNfeAutorizacao.NfeAutorizacao();
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            // A false flag ends the method before the call, with resposta not written.
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            lsucesso = true;

            try
            {
                svrsNfeAutorizacao.nfeCabecMsg cabecalho;
                cabecalho = new svrsNfeAutorizacao.nfeCabecMsg();
                cabecalho.cUF= xcodUF;
                // Fixed at 3.10 for every input, unlike the 2.00 sent by EnvioLote.
                cabecalho.versaoDados = "3.10";
                servico.nfeCabecMsgValue = cabecalho;
                servico.ClientCertificates.Add(certificado);
                resposta = servico.nfeAutorizacaoLote(node).OuterXml;
            }
            catch (Exception ex)
            {
                // resposta gets exception text rather than XML on this path.
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }
    }
}
