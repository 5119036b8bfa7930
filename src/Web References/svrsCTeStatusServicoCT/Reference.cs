using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svrsCTeStatusServicoCT
{
    /// <summary>
    /// Proxy (Web Reference) do serviço CteStatusServico, só com o que o IxreLor chama: SOAP 1.2,
    /// document/literal, o XML vai em cteDadosMsg e a resposta volta em cteStatusServicoCTResult.
    /// </summary>
    [WebServiceBinding(Name = "CteStatusServicoSoap12", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico")]
    public partial class CteStatusServico : SoapHttpClientProtocol
    {
        public cteCabecMsg cteCabecMsgValue;

        public CteStatusServico()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapHeader("cteCabecMsgValue", Direction = SoapHeaderDirection.InOut)]
        [SoapDocumentMethod("http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico/cteStatusServicoCT", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("cteStatusServicoCTResult", Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico")]
        public XmlNode cteStatusServicoCT([XmlElement(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico")] XmlNode cteDadosMsg)
        {
            object[] results = this.Invoke("cteStatusServicoCT", new object[] { cteDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }

    /// <summary>
    /// Cabeçalho SOAP com a UF e a versão do leiaute da mensagem.
    /// </summary>
    [XmlType(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico")]
    [XmlRoot(Namespace = "http://www.portalfiscal.inf.br/cte/wsdl/CteStatusServico", IsNullable = false)]
    public partial class cteCabecMsg : SoapHeader
    {
        public string cUF;

        public string versaoDados;
    }
}
