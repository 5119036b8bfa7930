using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svrsCTeConsulta
{
    /// <summary>
    /// Proxy (Web Reference) do serviço CteConsulta, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em cteDadosMsg e a resposta volta em cteConsultaCTResult.
    /// </summary>
    [WebServiceBinding(Name = "CteConsultaSoap12", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta")]
    public partial class CteConsulta : SoapHttpClientProtocol
    {
        public cteCabecMsg cteCabecMsgValue;

        public CteConsulta()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("cteCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta/cteConsultaCT", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("cteConsultaCTResult", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta")]
        public XmlNode cteConsultaCT([XmlElement(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta")] XmlNode cteDadosMsg)
        {
            object[] results = this.Invoke("cteConsultaCT", new object[] { cteDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteConsulta", IsNullable = false)]
    public partial class cteCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
