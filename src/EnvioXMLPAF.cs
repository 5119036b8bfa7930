/*
 * Calls one fixed SOAP endpoint through the svscPAFRecepcao client for five operations. ValidaZ
 * and ValidaEstoque send the parsed XML as text and treat a reply containing the schema-error
 * marker as failure. EnviaZ and EnviaEstoque read xmlIN as a file path, zip that file through
 * CompactaEConverte and send the bytes with CNPJ and dates. Consultar sends only Recibo. Each
 * method checks the certificate flag before making its single call.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using Ionic.Zip;
using System.IO;
using System.Windows.Forms;

namespace IxreLor
{
    /// <summary>
    /// Has no fields, but both send methods go through CompactaEConverte, which writes and reads
    /// one fixed file path.
    /// </summary>
    public class EnvioXMLPAF
    {
        public Boolean ValidaZ(ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            Boolean lsucesso;
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            // The root element is re-serialized by OuterXml, so formatting whitespace is dropped
            // and anything outside the root is not sent.
            node = doc.DocumentElement;

            string url = null;

            // All five methods use this same address; none depends on an argument.
            url = ("http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx");

            svscPAFRecepcao.Recepcao servico = new svscPAFRecepcao.Recepcao() ;
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            lsucesso = true;

            try
            {
                servico.ClientCertificates.Add(certificado);
                // The two Boolean arguments are fixed at false and true, the same pair
                // ValidaEstoque passes.
                resposta = servico.ValidarReducaoZ(false, true, node.OuterXml);
                // Matching is on the upper-cased reply, so case does not matter: a reply starting
                // "Schema inválido: ..." upper-cases to "SCHEMA INVÁLIDO: ..." and gives index 0,
                // so the method returns false.
                if (resposta.ToUpper().IndexOf("SCHEMA INVÁLIDO:") >= 0)
                {
                    lsucesso = false;
                }
            }
            catch (Exception ex)
            {
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }


        public Boolean EnviaZ(ref string CNPJ, ref DateTime DataRef, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            Boolean lsucesso;
            string url = null;

            url = ("http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx");

            svscPAFRecepcao.Recepcao servico = new svscPAFRecepcao.Recepcao();
            servico.Url = url;
            // Here xmlIN names a file, not XML text. Zipping runs before the certificate check and
            // outside the try, so the archive is written even when the method then returns false.
            // Any exception from zipping also reaches the caller.
            byte[] arrayBytesZip = CompactaEConverte(xmlIN);

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            lsucesso = true;


            try
            {
                servico.ClientCertificates.Add(certificado);
                // The reply string is stored as returned; no schema-error check is made on it,
                // unlike the validate methods.
                resposta = servico.EnviarReducaoZ(CNPJ, DataRef, arrayBytesZip);
            }
            catch (Exception ex)
            {
                // A message box appears before the text is stored, so this path waits for the
                // user; the validate methods report failures only through resposta.
                MessageBox.Show(ex.ToString());
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }

        /// <summary>
        /// Sends only the receipt string; no XML is parsed, so this method has no input-parsing
        /// failure.
        /// </summary>
        public Boolean Consultar(ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string Recibo, ref string resposta)
        {
            Boolean lsucesso;
            string url = null;

            url = ("http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx");

            svscPAFRecepcao.Recepcao servico = new svscPAFRecepcao.Recepcao();
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            lsucesso = true;

            try
            {
                servico.ClientCertificates.Add(certificado);
                resposta=  servico.Consultar(Recibo);
                // Applies the same upper-cased schema-error marker test to the query reply.
                if (resposta.ToUpper().IndexOf("SCHEMA INVÁLIDO:") >= 0) 
                {
                    lsucesso = false;
                }
            }
            catch (Exception ex)
            {
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }

        /// <summary>
        /// Validates the stock XML. Returns false when the response has a schema error.
        /// </summary>
        public Boolean ValidaEstoque(ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            Boolean lsucesso;
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            node = doc.DocumentElement;

            string url = null;

            url = ("http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx");

            svscPAFRecepcao.Recepcao servico = new svscPAFRecepcao.Recepcao();
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            lsucesso = true;

            try
            {
                servico.ClientCertificates.Add(certificado);
                // Passes the same fixed false and true pair as ValidaZ, with the root element's
                // OuterXml as the payload.
                resposta =servico.ValidarEstoque(false, true, node.OuterXml);
                if (resposta.ToUpper().IndexOf("SCHEMA INVÁLIDO:") >= 0)
                {
                    lsucesso = false;
                }
            }
            catch (Exception ex)
            {
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }

        public Boolean EnviaEstoque(ref string CNPJ, ref DateTime DataRefInicial,ref DateTime DataReFFinal, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            Boolean lsucesso;
            string url = null;

            url = ("http://webservices.sathomologa.sef.sc.gov.br/wsDfeSiv/Recepcao.asmx");

            svscPAFRecepcao.Recepcao servico = new svscPAFRecepcao.Recepcao();
            servico.Url = url;

            // As in EnviaZ, xmlIN is a file path, and it is zipped before the certificate is
            // checked.
            byte[] arrayBytesZip = CompactaEConverte(xmlIN);

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            lsucesso = true;


            try
            {
                servico.ClientCertificates.Add(certificado);
                // Sends both dates unchanged alongside the zipped bytes; nothing here compares the
                // start date with the end date.
                resposta = servico.EnviarEstoque(CNPJ, DataRefInicial, DataReFFinal, arrayBytesZip);
            }
            catch (Exception ex)
            {
                // Blocks on a message box before recording the failure, as EnviaZ does.
                MessageBox.Show(ex.ToString());
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }

        /// <summary>
        /// Puts the single file named by xmlIN into a new zip archive, saves it to a fixed path,
        /// then reads the saved archive back and returns its bytes.
        /// </summary>
        private static byte[] CompactaEConverte(string xmlIN)
        {   
            // Each call overwrites this same file, and the archive stays on disk after the method
            // returns.
            string nomeArquivo = @"c:\micronfe\Paf_xmlAssinado.zip";
            using (ZipFile zip = new ZipFile())
            {
                // An empty directory path puts the entry at the archive root, so only the file
                // name is kept, without its folders.
                zip.AddFile(xmlIN, "");
                zip.Save(nomeArquivo);
            }
 
            byte[] bytes;
            using (FileStream fs = new FileStream(nomeArquivo,FileMode.Open, FileAccess.Read))
            {
                // The array is sized to the whole file and filled by a single Read call.
                bytes= new byte[fs.Length];
                fs.Read(bytes, 0, Convert.ToInt32(fs.Length));
            }
 
            string base64 = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
            byte[] bytesEnviar =  Convert.FromBase64String(base64);
 
            // The caller sends these archive bytes as the payload of EnviarReducaoZ or
            // EnviarEstoque.
            return bytesEnviar;
        }
    }
}
