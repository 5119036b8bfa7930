/*
 * Queries the cteStatusServicoCT operation with xmlIN's root element, using an endpoint chosen
 * from UF and tipoAmb and a cteCabecMsg header with xcodUF and version 3.00. Unlike the other two
 * UF-routed senders, certificate loading sits inside an outer try. An exception from that step is
 * therefore reported through resposta and false instead of escaping. The inner try handles the
 * call itself, and resposta gets either the reply's OuterXml or exception text.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace IxreLor
{
    /// <summary>
    /// Has no state; each call builds its document, client and certificate object from scratch.
    /// </summary>
    public class CTeStatus
    {
        /// <summary>
        /// Returns false when no certificate is found, when loading it throws or when the SOAP
        /// call fails.
        /// </summary>
        public bool Status(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, 
                                     ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            Boolean lsucesso;
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            // LoadXml sits before both try blocks, so an unparsable or empty xmlIN still throws to
            // the caller.
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            node = doc.DocumentElement;

            string url = null;

            // Independent ifs with non-overlapping UF lists; at most one sets url. tipoAmb must
            // equal "P" exactly to reach production, and every other value goes to homologation.
            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.sefaz.mt.gov.br/ctews/services/CteStatusServico";
                }
                else
                {
                    url = "https://homologacao.sefaz.mt.gov.br/ctews/services/CteStatusServico";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    url = "https://producao.cte.ms.gov.br/cteWEB/CteStatusServico.asmx";
                }
                else
                {
                    url = "https://homologacao.cte.ms.gov.br/cteWEB/CteStatusServico.asmx";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.fazenda.mg.gov.br/cte/services/CteStatusServico";
                }
                else
                {
                    url = "https://hcte.fazenda.mg.gov.br/cte/services/CteStatusServico";
                }
            }

            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.fazenda.pr.gov.br/cte/CteStatusServico";
                }
                else
                {
                    url = "https://homologacao.cte.fazenda.pr.gov.br/cte/CteStatusServico";
                }
            }

            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.sefaz.rs.gov.br/ws/ctestatusservico/ctestatusservico.asmx";
                }
                else
                {
                    url = "https://homologacao.cte.sefaz.rs.gov.br/ws/ctestatusservico/ctestatusservico.asmx";
                }
            }

            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    url = "https://nfe.fazenda.sp.gov.br/cteWEB/services/cteStatusServico.asmx";
                }
                else
                {
                    url = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/cteStatusServico.asmx";
                }
            }

            // A single endpoint pair serves these eighteen UF codes.
            if (UF == "AC" | UF == "AL" | UF == "AM" | UF == "BA" | UF == "CE" | UF == "DF" | UF == "ES" | UF == "GO" | UF == "MA" | UF == "PA" | UF == "PB" | UF == "PI" | 
                UF == "RJ" | UF == "RN" | UF == "RO" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.svrs.rs.gov.br/ws/ctestatusservico/CteStatusServico.asmx";
                }
                else
                {
                    url = "https://cte-homologacao.svrs.rs.gov.br/ws/ctestatusservico/CteStatusServico.asmx";
                }
            }

            // AP, PE and RR share the host used for SP here, so every one of the 27 listed codes
            // produces an address.
            if (UF == "AP" | UF == "PE" | UF == "RR")
            {
                if (tipoAmb == "P")
                {
                    url = "https://nfe.fazenda.sp.gov.br/cteWEB/services/CteStatusServico.asmx";
                }
                else
                {
                    url = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/CteStatusServico.asmx";
                }
            }

            svrsCTeStatusServicoCT.CteStatusServico servico = new svrsCTeStatusServicoCT.CteStatusServico() ;
            // If UF is null or appears in no list, url is still null when assigned here.
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            // This outer try covers the Certificado call, so any exception it raises is caught
            // below and turned into false with its text in resposta.
            try
            {
                X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
                // A false flag returns at once without writing resposta, even inside this try.
                if (objCertificado.localizouCertificado == false)
                {
                    lsucesso = false;
                    return lsucesso;
                }
                // True from here on unless the inner catch sets it back.
                lsucesso = true;


                // The inner try limits its catch to header setup and the SOAP call, so call
                // failures and certificate failures are reported the same way by separate
                // handlers.
                try
                {
                    svrsCTeStatusServicoCT.cteCabecMsg cabecalho;
                    cabecalho = new svrsCTeStatusServicoCT.cteCabecMsg();
                    // Takes the numeric xcodUF; the UF abbreviation is used only to choose the
                    // URL.
                    cabecalho.cUF = xcodUF;
                    cabecalho.versaoDados = "3.00";
                    servico.cteCabecMsgValue = cabecalho;
                    servico.ClientCertificates.Add(certificado);
                    // A null reply would make OuterXml throw, which the inner catch handles as a
                    // failed call.
                    resposta = servico.cteStatusServicoCT(node).OuterXml;
                }
                catch (Exception ex)
                {
                    resposta = ex.ToString();
                    lsucesso = false;
                }
                // The success path and the inner-failure path both return from here.
                return lsucesso;
            }
            catch (Exception ex)
            {
                // Reached only from exceptions in the certificate step, before the inner try
                // starts.
                resposta = ex.ToString();
                lsucesso= false;
                return lsucesso;
            }
        }
    }
}
