using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svrsCTeRetRecepcao
{
    /// <summary>
    /// Proxy (Web Reference) do serviço CteRetRecepcao, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em cteDadosMsg e a resposta volta em cteRetRecepcaoResult.
    /// </summary>
    [WebServiceBinding(Name = "CteRetRecepcaoSoap12", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRetRecepcao")]
    public partial class CteRetRecepcao : SoapHttpClientProtocol
    {
        public cteCabecMsg cteCabecMsgValue;

        public CteRetRecepcao()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("cteCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/cte/wsdl/CteRetRecepcao/cteRetRecepcao", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("cteRetRecepcaoResult", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRetRecepcao")]
        public XmlNode cteRetRecepcao([XmlElement(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRetRecepcao")] XmlNode cteDadosMsg)
        {
            object[] results = this.Invoke("cteRetRecepcao", new object[] { cteDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRetRecepcao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRetRecepcao", IsNullable = false)]
    public partial class cteCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
