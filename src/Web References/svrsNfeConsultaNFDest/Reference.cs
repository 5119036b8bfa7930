using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svrsNfeConsultaNFDest
{
    /// <summary>
    /// Proxy (Web Reference) do serviço NfeConsultaDest, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em nfeDadosMsg e a resposta volta em nfeConsultaNFDestResult.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsultaDestSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsultaDest")]
    public partial class NfeConsultaDest : SoapHttpClientProtocol
    {
        public nfeCabecMsg nfeCabecMsgValue;

        public NfeConsultaDest()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsultaDest/nfeConsultaNFDest", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNFDestResult", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsultaDest")]
        public XmlNode nfeConsultaNFDest([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsultaDest")] XmlNode nfeDadosMsg)
        {
            object[] results = this.Invoke("nfeConsultaNFDest", new object[] { nfeDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsultaDest")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsultaDest", IsNullable = false)]
    public partial class nfeCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
