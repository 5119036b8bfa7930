using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svrsCTeRecepcaoEvento
{
    /// <summary>
    /// Proxy (Web Reference) do serviço CteRecepcaoEvento, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em cteDadosMsg e a resposta volta em cteRecepcaoEventoResult.
    /// </summary>
    [WebServiceBinding(Name = "CteRecepcaoEventoSoap12", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcaoEvento")]
    public partial class CteRecepcaoEvento : SoapHttpClientProtocol
    {
        public cteCabecMsg cteCabecMsgValue;

        public CteRecepcaoEvento()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("cteCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcaoEvento/cteRecepcaoEvento", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("cteRecepcaoEventoResult", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcaoEvento")]
        public XmlNode cteRecepcaoEvento([XmlElement(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcaoEvento")] XmlNode cteDadosMsg)
        {
            object[] results = this.Invoke("cteRecepcaoEvento", new object[] { cteDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcaoEvento")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcaoEvento", IsNullable = false)]
    public partial class cteCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
