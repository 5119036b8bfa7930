/*
 * Posts xmlIN's root element to the cteRetRecepcao operation of a SOAP client, sending it to the
 * endpoint for UF and tipoAmb and signing the request with the loaded certificate. A cteCabecMsg
 * header carries xcodUF and version 3.00. On success resposta gets the reply's OuterXml. A failed
 * call puts the exception text there, and a missing certificate returns false with resposta
 * unchanged. Every code in the routing lists gets an address, so no UF is rejected before the
 * call.
 */
using System;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;


namespace IxreLor
{
    /// <summary>
    /// Has no fields; every call creates its own XmlDocument, client and certificate holder.
    /// </summary>
    public class CTeRetornoLote
    {
        /// <summary>
        /// Returns false when no certificate is found. Call failures return false with the
        /// exception text in resposta.
        /// </summary>
        public Boolean Retorno(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, 
                                     ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            Boolean lsucesso;
 
            XmlDocument doc = new System.Xml.XmlDocument();
            doc.PreserveWhitespace = false;
            // Parsing happens before any try block, so invalid or empty xmlIN raises an exception
            // to the caller rather than a false result.
            doc.LoadXml(xmlIN);
            System.Xml.XmlNode node = null;
            // The request body is the root element alone, without the declaration or anything else
            // outside it.
            node = doc.DocumentElement;

            string url = null;

            // Each UF block is an independent if; the lists don't overlap, so at most one of them
            // sets url. Only the exact value "P" selects production; anything else, even null,
            // selects homologation.
            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.sefaz.mt.gov.br/ctews/services/CteRetRecepcao";
                }
                else
                {
                    url = "https://homologacao.sefaz.mt.gov.br/ctews/services/CteRetRecepcao";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    url = "https://producao.cte.ms.gov.br/cteWEB/CteRetRecepcao.asmx";
                }
                else
                {
                    url = "https://homologacao.cte.ms.gov.br/cteWEB/CteRetRecepcao.asmx";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.fazenda.mg.gov.br/cte/services/CteRetRecepcao";
                }
                else
                {
                    url = "https://hcte.fazenda.mg.gov.br/cte/services/CteRetRecepcao";
                }
            }

            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.fazenda.pr.gov.br/cte/CteRetRecepcao";
                }
                else
                {
                    url = "https://homologacao.cte.fazenda.pr.gov.br/cte/CteRetRecepcao";
                }
            }

            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.sefaz.rs.gov.br/ws/cteretrecepcao/CteRetRecepcao.asmx";
                }
                else
                {
                    url = "https://homologacao.cte.sefaz.rs.gov.br/ws/cteretrecepcao/CteRetRecepcao.asmx";
                }
            }

            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    url = "https://nfe.fazenda.sp.gov.br/cteWEB/services/cteRetRecepcao.asmx";
                }
                else
                {
                    url = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/cteRetRecepcao.asmx";
                }
            }

            // These eighteen codes all resolve to one shared endpoint pair.
            if (UF == "AC" | UF == "AL" | UF == "AM" | UF == "BA" | UF == "CE" | UF == "DF" | UF == "ES" | UF == "GO" | UF == "MA" | UF == "PA" | UF == "PB" | UF == "PI" | 
                UF == "RJ" | UF == "RN" | UF == "RO" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                if (tipoAmb == "P")
                {
                    url = "https://cte.svrs.rs.gov.br/ws/cteretrecepcao/cteRetRecepcao.asmx";
                }
                else
                {
                    url = "https://cte-homologacao.svrs.rs.gov.br/ws/cteretrecepcao/cteRetRecepcao.asmx";
                }
            }

            // Unlike event registration, AP, PE and RR get an address here, on the same host as
            // the SP branch. All 27 listed codes therefore end with a non-null url.
            if (UF == "AP" | UF == "PE" | UF == "RR")
            {
                if (tipoAmb == "P")
                {
                    url = "https://nfe.fazenda.sp.gov.br/cteWEB/services/CteRetRecepcao.asmx";
                }
                else
                {
                    url = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/CteRetRecepcao.asmx";
                }
            }

            svrsCTeRetRecepcao.CteRetRecepcao servico = new svrsCTeRetRecepcao.CteRetRecepcao();
            // A UF missing from every list, or null, leaves url null when it is given to the
            // client.
            servico.Url = url;

            //pega o certificado
            CertificadoDigital objCertificado = new CertificadoDigital();
            X509Certificate2 certificado = objCertificado.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);
            // The returned certificate is not inspected; only the localizouCertificado flag
            // decides whether to continue.
            if (objCertificado.localizouCertificado == false)
            {
                lsucesso = false;
                return lsucesso;
            }
            // Starts true after the certificate is found; only the catch can turn it false.
            lsucesso = true;

            try
            {
                svrsCTeRetRecepcao.cteCabecMsg cabecalho;
                cabecalho = new svrsCTeRetRecepcao.cteCabecMsg();
                // The numeric state code goes in the header, separate from the UF abbreviation
                // that chose the endpoint.
                cabecalho.cUF = xcodUF;
                cabecalho.versaoDados = "3.00";
                servico.cteCabecMsgValue = cabecalho;
                servico.ClientCertificates.Add(certificado);
                // A null reply would throw on OuterXml and be caught, giving false with the
                // exception text.
                resposta = servico.cteRetRecepcao(node).OuterXml;
            }
            catch (Exception ex)
            {
                // Holds the full exception text with its stack trace, not an XML reply.
                resposta = ex.ToString();
                lsucesso = false;
            }
            return lsucesso;
        }
    }
}
