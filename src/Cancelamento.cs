/*
 * Sends an NF-e cancellation request (header version 2.00) to the state web service chosen from UF
 * and tipoAmb. Two special tipoAmb values can override that state-based choice. The method parses
 * xmlIN, picks the URL, and loads the certificate via CertificadoDigital. It then calls
 * nfeCancelamentoNF2 and returns true with the reply in resposta, or false with the exception
 * text.
 */
using IxreLor.svrsNfeCancelamento2;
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
    public class Cancelamento
    {
        public bool Cancela(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta)
        {
            bool retorno = false;
            XmlDocument converte = new XmlDocument();
            converte.PreserveWhitespace = false;
            // LoadXml is outside the try, so malformed input throws to the caller.
            converte.LoadXml(xmlIN);

            System.Xml.XmlNode xmlIN2 = null;
            xmlIN2 = converte.DocumentElement;


            // Ends up null only when UF matches no block and tipoAmb is neither "5" nor "8".
            string xURLWS = null;

            // The UF blocks are mutually disjoint; tipoAmb "P" selects production and any other
            // value selects homologation.
            if (UF == "AM")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.am.gov.br/services2/services/NfeCancelamento2";
                }
                else
                {
                    xURLWS = "https://homnfe.sefaz.am.gov.br/services2/services/NfeCancelamento2";
                }
            }

            if (UF == "BA")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ba.gov.br/webservices/nfenw/NfeCancelamento2.asmx";
                }
                else
                {
                    xURLWS = "https://hnfe.sefaz.ba.gov.br/webservices/nfenw/NfeCancelamento2.asmx";
                }
            }

            if (UF == "CE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.ce.gov.br/nfe2/services/NfeCancelamento2";
                }
                else
                {
                    xURLWS = "https://nfeh.sefaz.ce.gov.br/nfe2/services/NfeCancelamento2";
                }
            }

            if (UF == "GO")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.go.gov.br/nfe/services/v2/NfeCancelamento2";
                }
                else
                {
                    xURLWS = "https://homolog.sefaz.go.gov.br/nfe/services/v2/NfeCancelamento2";
                }
            }

            if (UF == "MG")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.mg.gov.br/nfe2/services/NfeCancelamento2";
                }
                else
                {
                    xURLWS = "https://hnfe.fazenda.mg.gov.br/nfe2/services/NfeCancelamento2";
                }
            }

            if (UF == "MS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.ms.gov.br/producao/services2/NfeCancelamento2";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.ms.gov.br/homologacao/services2/NfeCancelamento2";
                }
            }

            if (UF == "MT")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.mt.gov.br/nfews/v2/services/NfeCancelamento2";
                }
                else
                {
                    xURLWS = "https://homologacao.sefaz.mt.gov.br/nfews/v2/services/NfeCancelamento2";
                }
            }

            if (UF == "PE")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.pe.gov.br/nfe-service/services/NfeCancelamento2";
                }
                else
                {
                    xURLWS = "https://nfehomolog.sefaz.pe.gov.br/nfe-service/services/NfeCancelamento2";
                }
            }

            if (UF == "PR")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe2.fazenda.pr.gov.br/nfe/NFeCancelamento2";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe2.fazenda.pr.gov.br/nfe/NFeCancelamento2";
                }
            }

            if (UF == "RS")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefaz.rs.gov.br/ws/NfeCancelamento/NfeCancelamento2.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.sefaz.rs.gov.br/ws/NfeCancelamento/NfeCancelamento2.asmx";
                }
            }

            if (UF == "SP")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.fazenda.sp.gov.br/nfeweb/services/nfecancelamento2.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.fazenda.sp.gov.br/nfeweb/services/NfeCancelamento2.asmx";
                }
            }

            // MA, PA, PI and RN share one endpoint pair.
            if (UF == "MA" | UF == "PA" | UF == "PI" | UF == "RN")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://www.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                }
                else
                {
                    xURLWS = "https://hom.sefazvirtual.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                }
            }

            // These twelve states, ES included at the end of the list, share another endpoint
            // pair.
            if (UF == "AC" | UF == "AL" | UF == "AP" | UF == "DF" | UF == "PB" | UF == "RJ" | UF == "RO" | UF == "RR" | UF == "SC" | UF == "SE" | UF == "TO" | UF == "ES")
            {
                if (tipoAmb == "P")
                {
                    xURLWS = "https://nfe.sefazvirtual.rs.gov.br/ws/NfeCancelamento/NfeCancelamento2.asmx";
                }
                else
                {
                    xURLWS = "https://homologacao.nfe.sefazvirtual.rs.gov.br/ws/NfeCancelamento/NfeCancelamento2.asmx";
                }
            }

            // This block runs after every UF block, so for tipoAmb "5" or "8" it overwrites
            // whatever UF chose, even when UF matched nothing. Example: UF "SP" with tipoAmb "5"
            // first gets SP homologation (since "5" is not "P"), then this block replaces it.
            if ((tipoAmb == "5") | (tipoAmb == "8"))
            {
                // The outer test admits only "5" and "8", so the else branch always means "8".
                if (tipoAmb == "5")
                {
                    xURLWS = "https://www.scan.fazenda.gov.br/NfeCancelamento2/NfeCancelamento2.asmx";
                }
                else
                {
                    xURLWS = "https://hom.nfe.fazenda.gov.br/SCAN/NfeCancelamento2/NfeCancelamento2.asmx";
                }
            }

            IxreLor.svrsNfeCancelamento2.NfeCancelamento2 objNFeServices = new IxreLor.svrsNfeCancelamento2.NfeCancelamento2();

            // The URL must be set before the call; the proxy otherwise keeps its own default
            // address.
            objNFeServices.Url = xURLWS;

            CertificadoDigital cert = new CertificadoDigital();
            // Certificate loading is outside the try, so its exceptions reach the caller directly.
            X509Certificate2 X509Cert = cert.Certificado(xtipoCert, CertficadoApelido, CertificadoPath, CertificadoSenha);

            if (!cert.localizouCertificado)
            {
                // No request is made here and resposta stays as the caller passed it.
                retorno = false;
            }
            else
            {
                retorno = true;

                try
                {
                    IxreLor.svrsNfeCancelamento2.nfeCabecMsg cab = new IxreLor.svrsNfeCancelamento2.nfeCabecMsg();
                    cab.cUF = xcodUF;
                    // Cancellation sends version "2.00", unlike the "3.00" used by the CT-e
                    // classes and "3.10" by the NF-e protocol query.
                    cab.versaoDados = "2.00";

                    objNFeServices.nfeCabecMsgValue = cab;
                    // Adding the certificate lets the HTTPS request present it as the client
                    // certificate.
                    objNFeServices.ClientCertificates.Add(X509Cert);

                    // Only the document element is sent, and the reply node's OuterXml is returned
                    // in resposta.
                    resposta = objNFeServices.nfeCancelamentoNF2(xmlIN2).OuterXml;

                }
                catch (Exception ex)
                {
                    // Any exception becomes its full text in resposta with false returned.
                    resposta = ex.ToString();
                    retorno = false;
                }
            }

            return retorno;

        }
    }
}
