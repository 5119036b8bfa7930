using System;

namespace IxreLor.Exemplo
{
    /// <summary>
    /// Exemplo de uso do IxreLor: assina um CT-e de teste com um certificado A1 e consulta o status
    /// do serviço de CT-e do RS em homologação, imprimindo as duas respostas.
    /// Uso: Exemplo.exe CERTIFICADO.pfx SENHA
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("uso: Exemplo.exe CERTIFICADO.pfx SENHA");
                return 2;
            }

            string tipoCert = "A1", apelido = "", pfx = args[0], senha = args[1];
            string chave = "43261211111111000191570010000000011000000010";
            string xml = "<CTe xmlns=\"http://www.portalfiscal.inf.br/cte\"><infCte versao=\"3.00\" Id=\"CTe" + chave + "\"><ide><cUF>43</cUF><tpAmb>2</tpAmb></ide></infCte></CTe>";
            string uri = "#CTe" + chave, assinado = null;

            bool ok = new AssinaXML().Assinatura(ref xml, ref uri, ref tipoCert, ref apelido, ref pfx, ref senha, ref assinado);
            Console.WriteLine("AssinaXML: " + ok);
            Console.WriteLine(assinado);
            if (!ok)
            {
                return 1;
            }

            string UF = "RS", codigoUF = "43", tipoAmb = "H", resposta = null;
            string pedido = "<consStatServCte versao=\"3.00\" xmlns=\"http://www.portalfiscal.inf.br/cte\"><tpAmb>2</tpAmb><xServ>STATUS</xServ></consStatServCte>";
            ok = new CTeStatus().Status(ref UF, ref codigoUF, ref tipoAmb, ref tipoCert, ref apelido, ref pfx, ref senha, ref pedido, ref resposta);
            Console.WriteLine("CTeStatus: " + ok);
            Console.WriteLine(resposta);
            return ok ? 0 : 1;
        }
    }
}
