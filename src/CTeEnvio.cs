/*
 * Submits a CT-e batch to a state reception web service. It parses xmlIN, chooses the endpoint
 * from UF and tipoAmb, and loads the certificate through CertificadoDigital. It then calls
 * cteRecepcaoLote on the generated proxy with a header holding xcodUF and data version 3.00.
 * Success or failure is returned as a bool, with the service reply or the exception text in
 * resposta.
 */
using IxreLor.svrsCTeRecepcao;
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
    public class CTeEnvio
    {
        public bool Envio(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            bool retorno = false;
            XmlDocument converte = new XmlDocument();
            converte.PreserveWhitespace = false;
            // Parsing happens before the try, so invalid XML throws to the caller rather than
            // landing in resposta.
            converte.LoadXml(xmlIN);

            System.Xml.XmlNode xmlIN2 = null;
            xmlIN2 = converte.DocumentElement;

            // Remains null if UF is not listed in any block, and is assigned to the proxy as is.
            string xURLWS = null;

            // Each UF block covers values no other block tests, so at most one wins; "P" means
            // production and every other tipoAmb means homologation.
            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.sefaz.mt.gov.br/ctews/services/CteRecepcao";
                }
                else
                {
                    xURLWS = "https://homologacao.sefaz.mt.gov.br/ctews/services/CteRecepcao";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://producao.cte.ms.gov.br/cteWEB/CteRecepcao.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.cte.ms.gov.br/cteWEB/CteRecepcao.asmx";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.fazenda.mg.gov.br/cte/services/CteRecepcao";
                }
                else
                {
                    xURLWS = "https://hcte.fazenda.mg.gov.br/cte/services/CteRecepcao";
                }
            }

            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.fazenda.pr.gov.br/cte/CteRecepcao";
                }
                else
                {
                    xURLWS = "https://homologacao.cte.fazenda.pr.gov.br/cte/CteRecepcao";
                }
            }

            // Here RS has its own endpoint pair on a different host from the 18-state group at the
            // later multi-state block.
            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.sefaz.rs.gov.br/ws/cterecepcao/CteRecepcao.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.cte.sefaz.rs.gov.br/ws/cterecepcao/CteRecepcao.asmx";
                }
            }

            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/cteWEB/services/cteRecepcao.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/cteRecepcao.asmx";
                }
            }            

            if (UF == "AC" | UF == "AL" | UF == "AM" | UF == "BA"| UF == "CE" | UF == "DF" | UF == "ES" | UF == "GO" | UF == "MA" | UF == "PA" | UF == "PB" | UF == "PI" | UF == "RJ" | UF == "RN" | UF == "RO" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.svrs.rs.gov.br/ws/cterecepcao/CteRecepcao.asmx";
                }
                else
                {
                    xURLWS = "https://cte-homologacao.svrs.rs.gov.br/ws/cterecepcao/CteRecepcao.asmx";
                }
            }

            // AP, PE and RR use the SP host; the production string matches the SP block exactly.
            if (UF == "AP" | UF == "PE"| UF == "RR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/cteWEB/services/cteRecepcao.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/CteRecepcao.asmx";
                }
            }


            IxreLor.svrsCTeRecepcao.CteRecepcao objCTeServices = new IxreLor.svrsCTeRecepcao.CteRecepcao();

            objCTeServices.Url = xURLWS;

            CertificadoDigital cert = new CertificadoDigital();
            // The certificate is loaded outside the try, so a file or password error on the A1
            // path propagates out of Envio.
            X509Certificate2 X509Cert = cert.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);

            if (!cert.localizouCertificado)
            {
                // Without a usable certificate nothing is sent and resposta is left as received.
                retorno = false;
            }
            else
            {
                retorno = true;
                try
                {
                    IxreLor.svrsCTeRecepcao.cteCabecMsg cab = new IxreLor.svrsCTeRecepcao.cteCabecMsg();
                    cab.cUF = xcodUF;
                    // Both the CT-e query and this reception use header version "3.00".
                    cab.versaoDados = "3.00";
                    objCTeServices.cteCabecMsgValue = cab;
                    objCTeServices.ClientCertificates.Add(X509Cert);

                    // Only the root element of the parsed input is posted, and the OuterXml of the
                    // returned node becomes resposta.
                    resposta = objCTeServices.cteRecepcaoLote(xmlIN2).OuterXml;

                }
                catch (Exception ex)
                {
                    // Failures of the proxy call are reported as full exception text with false,
                    // not rethrown.
                    resposta = ex.ToString();
                    retorno = false;
                }
            }

            return retorno;

        }
    }
}
