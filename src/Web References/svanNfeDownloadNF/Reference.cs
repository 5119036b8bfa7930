using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svanNfeDownloadNF
{
    /// <summary>
    /// Proxy (Web Reference) do serviço NfeDownloadNF, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em nfeDadosMsg e a resposta volta em nfeDownloadNFResult.
    /// </summary>
    [WebServiceBinding(Name = "NfeDownloadNFSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")]
    public partial class NfeDownloadNF : SoapHttpClientProtocol
    {
        public nfeCabecMsg nfeCabecMsgValue;

        public NfeDownloadNF()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF/nfeDownloadNF", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeDownloadNFResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")]
        public XmlNode nfeDownloadNF([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")] XmlNode nfeDadosMsg)
        {
            object[] results = this.Invoke("nfeDownloadNF", new object[] { nfeDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeDownloadNF", IsNullable = false)]
    public partial class nfeCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
