/*
 * Sends a CT-e query to a state tax web service. The input XML is parsed, and an endpoint is
 * picked from the state abbreviation and the environment flag. A client certificate is loaded
 * through CertificadoDigital. The generated svrsCTeConsulta proxy then posts the root element with
 * a header carrying the numeric state code and the data version. The reply, or the exception text,
 * comes back through resposta.
 */
using IxreLor.svrsCTeConsulta;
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
    public class CTeConsultaID
    {
        /// <summary>
        /// Builds the CT-e query endpoint from the state code and sends the request; a failure returns
        /// false with its text in resposta.
        /// </summary>
        public bool Consulta(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            bool retorno = false;
            XmlDocument converte = new XmlDocument();
            converte.PreserveWhitespace = false;
            // LoadXml runs outside any try, so a malformed xmlIN throws out of Consulta instead of
            // being reported in resposta; only the document element is sent.
            converte.LoadXml(xmlIN);

            System.Xml.XmlNode xmlIN2 = null;
            xmlIN2 = converte.DocumentElement;

            // Stays null when UF matches none of the blocks below, and that null is then assigned
            // to the proxy Url unchanged.
            string xURLWS = null;

            // The UF blocks test disjoint values, so at most one of them assigns xURLWS; in each,
            // only tipoAmb "P" selects production, and any other value, empty included, selects
            // homologation.
            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "\thttps://cte.sefaz.mt.gov.br/ctews/services/CteConsulta";
                }
                else
                {
                    xURLWS = "\thttps://homologacao.sefaz.mt.gov.br/ctews/services/CteConsulta";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://producao.cte.ms.gov.br/ws/CteConsulta";
                }
                else
                {
                    xURLWS = "https://homologacao.cte.ms.gov.br/ws/CteConsulta";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.fazenda.mg.gov.br/cte/services/CteConsulta";
                }
                else
                {
                    xURLWS = "https://hcte.fazenda.mg.gov.br/cte/services/CteConsulta";
                }
            }

            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.fazenda.pr.gov.br/cte/CteConsulta";
                }
                else
                {
                    xURLWS = "https://homologacao.cte.fazenda.pr.gov.br/cte/CteConsulta";
                }
            }

            // RS gets exactly the same production and homologation pair as the 18-state group
            // below.
            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.svrs.rs.gov.br/ws/cteconsulta/CteConsulta.asmx";

                }
                else
                {
                    xURLWS = "https://cte-homologacao.svrs.rs.gov.br/ws/cteconsulta/CteConsulta.asmx";
                }
            }

            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/cteWEB/services/cteConsulta.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/cteConsulta.asmx";
                }
            }

            // The non-short-circuit | evaluates every comparison but gives the same result as ||;
            // these 18 states share one endpoint pair.
            if (UF == "AC" | UF == "AL" | UF == "AM" | UF == "BA" | UF == "CE" | UF == "DF" | UF == "ES" | UF == "GO" | UF == "MA" | UF == "PA" | UF == "PB" | UF == "PI" | UF == "RJ" | UF == "RN" | UF == "RO" | UF == "SC" | UF == "SE" | UF == "TO")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://cte.svrs.rs.gov.br/ws/cteconsulta/CteConsulta.asmx";
                }
                else
                {
                    xURLWS = "https://cte-homologacao.svrs.rs.gov.br/ws/cteconsulta/CteConsulta.asmx";
                }
            }

            // AP, PE and RR are routed to the same host as the SP block.
            if (UF == "AP" | UF == "PE" | UF == "RR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/cteWEB/services/CteConsulta.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/cteWEB/services/CteConsulta.asmx";
                }
            }                     

            IxreLor.svrsCTeConsulta.CteConsulta objCTeServices = new IxreLor.svrsCTeConsulta.CteConsulta();

            objCTeServices.Url = xURLWS;

            CertificadoDigital cert = new CertificadoDigital();
            // Certificado is also called outside the try, so an exception while loading an A1 file
            // reaches the caller; an absent or expired certificate only leaves
            // localizouCertificado false.
            X509Certificate2 X509Cert = cert.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);

            if (!cert.localizouCertificado)
            {
                // No request is made on this path, and resposta keeps whatever the caller passed
                // in.
                retorno = false;
            }
            else
            {
                retorno = true;

                try
                {

                    IxreLor.svrsCTeConsulta.cteCabecMsg cab = new IxreLor.svrsCTeConsulta.cteCabecMsg();
                    cab.cUF = xcodUF;
                    // Data version sent in the header; cUF carries the numeric code from xcodUF,
                    // while UF was used only to choose the endpoint.
                    cab.versaoDados = "3.00";
                    objCTeServices.cteCabecMsgValue = cab;
                    // The certificate must be attached to the proxy before the call, because it is
                    // presented as the client certificate on the HTTPS connection.
                    objCTeServices.ClientCertificates.Add(X509Cert);

                    resposta = objCTeServices.cteConsultaCT(xmlIN2).OuterXml;

                }
                catch (Exception ex)
                {
                    // Any exception from the header setup or the call is returned as its full
                    // ToString text, stack trace included, together with false.
                    resposta = ex.ToString();
                    retorno = false;
                }
            }

            return retorno;

        }
    }
}
