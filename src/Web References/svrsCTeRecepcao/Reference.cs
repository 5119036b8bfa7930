using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svrsCTeRecepcao
{
    /// <summary>
    /// Proxy (Web Reference) do serviço CteRecepcao, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em cteDadosMsg e a resposta volta em cteRecepcaoLoteResult.
    /// </summary>
    [WebServiceBinding(Name = "CteRecepcaoSoap12", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcao")]
    public partial class CteRecepcao : SoapHttpClientProtocol
    {
        public cteCabecMsg cteCabecMsgValue;

        public CteRecepcao()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("cteCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcao/cteRecepcaoLote", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("cteRecepcaoLoteResult", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcao")]
        public XmlNode cteRecepcaoLote([XmlElement(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcao")] XmlNode cteDadosMsg)
        {
            object[] results = this.Invoke("cteRecepcaoLote", new object[] { cteDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcao")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteRecepcao", IsNullable = false)]
    public partial class cteCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
