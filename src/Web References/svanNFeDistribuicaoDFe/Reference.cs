using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace IxreLor.svanNFeDistribuicaoDFe
{
    /// <summary>
    /// Proxy (Web Reference) do serviço NFeDistribuicaoDFe do Ambiente Nacional, só com o que o
    /// IxreLor chama: SOAP 1.2, document/literal em estilo wrapped e sem cabeçalho; o XML vai em
    /// nfeDadosMsg e a resposta volta em nfeDistDFeInteresseResult.
    /// </summary>
    [WebServiceBinding(Name = "NFeDistribuicaoDFeSoap12", Namespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe")]
    public partial class NFeDistribuicaoDFe : SoapHttpClientProtocol
    {
        public NFeDistribuicaoDFe()
        {
            this.SoapVersion = SoapProtocolVersion.Soap12;
        }

        [SoapDocumentMethod("http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe/nfeDistDFeInteresse", RequestNamespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe", ResponseNamespace = "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode nfeDistDFeInteresse(XmlNode nfeDadosMsg)
        {
            object[] results = this.Invoke("nfeDistDFeInteresse", new object[] { nfeDadosMsg });
            return ((XmlNode)(results[0]));
        }
    }
}
