/*
 * Parses xmlIN, picks a SOAP endpoint from UF and tipoAmb, loads the client certificate, fills the
 * cteCabecMsg header and posts the document's root element to the cteRecepcaoEvento operation. On
 * success resposta receives the reply's OuterXml. After a caught exception it receives the
 * exception text. Routing runs before the certificate step, so the three excluded UF codes return
 * before any certificate work. Of the ref parameters, only resposta is ever written back.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace IxreLor
{
    /// <summary>
    /// Keeps no fields; each call builds its own document, client and certificate object, so one
    /// instance can serve repeated calls.
    /// </summary>
    public class CTeRegistroEvento
    {
        /// <summary>
        /// Returns false when UF is AP, PE or RR or when no certificate is found. A failed
        /// SOAP call also returns false, and the exception text is placed in resposta.
        /// </summary>
        public Boolean Registra(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, 
                                     ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            Boolean lsucesso;
            XmlDocument doc = new System.Xml.XmlDocument();
            // With whitespace preservation off, formatting whitespace in xmlIN is not kept in the
            // element that gets sent.
            doc.PreserveWhitespace = false;
            // LoadXml sits outside any try, so empty or malformed xmlIN throws straight to the
            // caller instead of returning false.
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            // Only the root element is posted; an XML declaration or comments outside it are not
            // part of the request.
            node = doc.DocumentElement;

            string url = null;

            // The UF checks are separate ifs, not else-if, but each code appears in only one list,
            // so at most one branch sets url. Any tipoAmb other than exactly "P" (lowercase "p" or
            // null included) takes the homologation address.
            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.sefaz.mt.gov.br/ctews2/services/CteRecepcaoEvento";
                }
                else
                {
                    url = "https://homologacao.sefaz.mt.gov.br/ctews2/services/CteRecepcaoEvento";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    url = "https://producao.cte.ms.gov.br/cteWEB/CteRecepcaoEvento.asmx";
                }
                else
                {
                    url = "https://homologacao.cte.ms.gov.br/cteWEB/CteRecepcaoEvento.asmx";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.fazenda.mg.gov.br/cte/services/RecepcaoEvento";
                }
                else
                {
                    url = "https://hcte.fazenda.mg.gov.br/cte/services/RecepcaoEvento";
                }
            }

            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.fazenda.pr.gov.br/cte/CteRecepcaoEvento";
                }
                else
                {
                    url = "https://homologacao.cte.fazenda.pr.gov.br/cte/CteRecepcaoEvento";
                }
            }

            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.sefaz.rs.gov.br/ws/cterecepcaoevento/cterecepcaoevento.asmx";
                }
                else
                {
                    url = "https://homologacao.cte.sefaz.rs.gov.br/ws/cterecepcaoevento/cterecepcaoevento.asmx";
                }
            }

            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    url = "https://nfe.fazenda.sp.gov.br/cteweb/services/cteRecepcaoEvento.asmx";
                }
                else
                {
                    url = "https://homologacao.nfe.fazenda.sp.gov.br/cteweb/services/cteRecepcaoEvento.asmx";
                }
            }

            // Eighteen UF codes share this one endpoint pair.
            if (UF == "AC" | UF == "AL" | UF == "AM" | UF == "BA" | UF == "CE" | UF == "DF" | UF == "ES" | UF == "GO" | UF == "MA" | UF == "PA" | UF == "PB" | UF == "PI" |
                UF == "RJ" | UF == "RN" | UF == "RO" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.svrs.rs.gov.br/ws/cterecepcaoevento/cterecepcaoevento.asmx";
                }
                else
                {
                    url = "https://cte-homologacao.svrs.rs.gov.br/ws/cterecepcaoevento/cterecepcaoevento.asmx";
                }
            }

            // This test comes after routing, so for AP, PE or RR url is never set, no client is
            // built and resposta keeps the value the caller passed in.
            if (UF == "AP" | UF == "PE" | UF == "RR")
            {
                lsucesso = false;
                return lsucesso;
            }

            svrsCTeRecepcaoEvento.CteRecepcaoEvento servico = new svrsCTeRecepcaoEvento.CteRecepcaoEvento();
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            // Success is judged by the object's localizouCertificado flag rather than by the
            // returned reference; on false, resposta is left untouched.
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            // Becomes true only once a certificate is found, and only the catch below sets it back
            // to false.
            lsucesso = true;

            try
            {
                svrsCTeRecepcaoEvento.cteCabecMsg cabecalho;
                cabecalho = new svrsCTeRecepcaoEvento.cteCabecMsg();
                // cUF takes the numeric xcodUF, not the UF abbreviation used for routing; the two
                // are not checked against each other here.
                cabecalho.cUF = xcodUF;
                // The header version is fixed at 3.00 for every UF and environment.
                cabecalho.versaoDados = "3.00";
                servico.cteCabecMsgValue = cabecalho;
                servico.ClientCertificates.Add(certificado);
                // If the call returned null, reading OuterXml would throw and the catch would
                // handle it like any other call failure.
                resposta = servico.cteRecepcaoEvento(node).OuterXml;
            }
            catch (Exception ex)
            {
                // ToString includes the exception type, message and stack trace, so resposta is
                // plain text, not XML, on this path.
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }
    }
}
