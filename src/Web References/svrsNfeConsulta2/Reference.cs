using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svrsNfeConsulta2
{
    /// <summary>
    /// Proxy (Web Reference) do serviço NfeConsulta2, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em nfeDadosMsg e a resposta volta em nfeConsultaNF2Result.
    /// </summary>
    [WebServiceBinding(Name = "NfeConsulta2Soap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    public partial class NfeConsulta2 : SoapHttpClientProtocol
    {
        public nfeCabecMsg nfeCabecMsgValue;

        public NfeConsulta2()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("nfeCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2/nfeConsultaNF2", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("nfeConsultaNF2Result", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
        public XmlNode nfeConsultaNF2([XmlElement(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")] XmlNode nfeDadosMsg)
        {
            object[] results = this.Invoke("nfeConsultaNF2", new object[] { nfeDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NfeConsulta2", IsNullable = false)]
    public partial class nfeCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
