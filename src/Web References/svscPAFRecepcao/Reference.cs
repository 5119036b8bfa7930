/*
 * Wraps five SOAP operations of the Recepcao service as synchronous methods: two validate an XML
 * text, two upload a zipped file for a CNPJ and a date or date range, and Consultar looks up a
 * result by receipt. Each method hands its arguments, in parameter order, to
 * SoapHttpClientProtocol.Invoke. Invoke serializes them under the attribute's action and
 * namespace, posts them to the proxy's Url and returns the decoded response parts.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace IxreLor.svscPAFRecepcao
{
    /// <summary>
    /// Proxy (Web Reference) do serviço Recepcao (ASMX) da SEF/SC para os arquivos do PAF-ECF, só
    /// com o que o IxreLor chama: SOAP 1.1, document/literal em estilo wrapped, respostas em texto.
    /// </summary>
    [WebServiceBinding(Name = "RecepcaoSoap", Namespace = "http://tempuri.org/")]
    public partial class Recepcao : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://tempuri.org/ValidarReducaoZ", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ValidarReducaoZ(bool validarAssinatura, bool validarSchema, string xml)
        {
            // Invoke finds the method by this name, so it must match the C# method name. The array
            // order must match the parameter order, and results[0] is the operation's return
            // value.
            object[] results = this.Invoke("ValidarReducaoZ", new object[] { validarAssinatura, validarSchema, xml });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/EnviarReducaoZ", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string EnviarReducaoZ(string cnpj, DateTime dataReferencia, byte[] arquivoZip)
        {
            // The byte array travels base64-encoded in the SOAP body and the DateTime as an
            // xs:dateTime value, both by XmlSerializer's standard mapping.
            object[] results = this.Invoke("EnviarReducaoZ", new object[] { cnpj, dataReferencia, arquivoZip });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/Consultar", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string Consultar(string recibo)
        {
            object[] results = this.Invoke("Consultar", new object[] { recibo });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/ValidarEstoque", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ValidarEstoque(bool validarAssinatura, bool validarSchema, string xml)
        {
            object[] results = this.Invoke("ValidarEstoque", new object[] { validarAssinatura, validarSchema, xml });
            return ((string)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/EnviarEstoque", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string EnviarEstoque(string cnpj, DateTime dataInicial, DateTime dataFinal, byte[] arquivoZip)
        {
            // Same pattern with a date range. A SOAP fault from the server surfaces here as a
            // SoapException rather than as a returned string.
            object[] results = this.Invoke("EnviarEstoque", new object[] { cnpj, dataInicial, dataFinal, arquivoZip });
            return ((string)(results[0]));
        }
    }
}
