/*
 * Builds the test fixtures once per run: a fresh temp folder, plus a valid and an expired
 * self-signed PFX made by shelling out to openssl. Its helpers sign XML and call the IxreLor
 * services through ref arguments with a fixed homologation environment. Valor reads a tag from a
 * response, and NovaChave invents a 44-digit key so that each test sends a new document.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace IxreLor.Tests
{
    /// <summary>
    /// Apoio dos testes: os certificados A1 (PFX feitos com openssl), a assinatura dos documentos e
    /// a chamada dos serviços com os argumentos por referência, como o programa de faturamento faz.
    /// </summary>
    public static class Apoio
    {
        public const string Senha = "1234";
        /// <summary>
        /// Pasta must stay declared above A1 and Vencido. Static initializers run in text order and
        /// GerarPfx combines paths with Pasta, so with it declared below, Path.Combine would get
        /// null and throw.
        /// </summary>
        public static readonly string Pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ixrelor-" + Guid.NewGuid().ToString("N"))).FullName;
        public static readonly string A1 = GerarPfx("valido", "20250101000000Z", "20491231000000Z");
        /// <summary>
        /// Its validity ended in the past, which the expired-certificate tests rely on.
        /// </summary>
        public static readonly string Vencido = GerarPfx("vencido", "20200101000000Z", "20210101000000Z");
        static readonly Random sorteio = new Random();

        public delegate bool Servico(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta);
        public delegate bool ServicoModelo(ref string UF, ref string xcodUF, ref string tipoAmb, ref string xtipoCert, ref string CertficadoApelido, ref string CertificadoPath, ref string CertificadoSenha, ref string xmlIN, ref string resposta, ref string Modelo);

        /// <summary>
        /// Uses openssl ca with a minimal config, index.txt and serial because it accepts explicit
        /// -startdate and -enddate, which the expired certificate needs. The req step writes an
        /// unencrypted key and a CSR, and pkcs12 -legacy exports key and certificate with the
        /// shared password.
        /// </summary>
        static string GerarPfx(string nome, string inicio, string fim)
        {
            string dir = Directory.CreateDirectory(Path.Combine(Pasta, nome)).FullName;
            File.WriteAllText(Path.Combine(dir, "ca.cnf"), "[ca]\ndefault_ca=d\n[d]\ndatabase=index.txt\nnew_certs_dir=.\nserial=serial\ndefault_md=sha256\npolicy=p\n[p]\ncommonName=supplied\n");
            File.WriteAllText(Path.Combine(dir, "index.txt"), "");
            File.WriteAllText(Path.Combine(dir, "serial"), "01\n");
            Executar("openssl", dir, "req -new -newkey rsa:2048 -nodes -keyout k.pem -subj /CN=IxreLor-" + nome + " -out r.csr");
            Executar("openssl", dir, "ca -batch -config ca.cnf -selfsign -keyfile k.pem -in r.csr -startdate " + inicio + " -enddate " + fim + " -out c.pem");
            Executar("openssl", dir, "pkcs12 -export -legacy -in c.pem -inkey k.pem -passout pass:" + Senha + " -out c.pfx");
            return Path.Combine(dir, "c.pfx");
        }

        public static void Executar(string programa, string dir, string argumentos)
        {
            var info = new ProcessStartInfo(programa, argumentos) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            using (Process p = Process.Start(info))
            {
                // Stderr is read to the end before WaitForExit so that a process which fills the
                // pipe cannot block. Stdout is not redirected and goes to the test console.
                string erro = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException(programa + " " + argumentos + ": " + erro);
            }
        }

        public static string Assinar(string xml, string uri)
        {
            string tipo = "A1", apelido = "", caminho = A1, senha = Senha, assinado = null;
            Assert.True(new AssinaXML().Assinatura(ref xml, ref uri, ref tipo, ref apelido, ref caminho, ref senha, ref assinado), assinado);
            return assinado;
        }

        public static string Chamar(Servico servico, string UF, string xcodUF, string xml)
        {
            // Always uses homologation and the A1 PFX. The ref arguments are locals, so the
            // caller's strings stay unchanged, and a false result fails the test with the
            // service's resposta as the message.
            string tipoAmb = "H", tipo = "A1", apelido = "", caminho = A1, senha = Senha, resposta = null;
            Assert.True(servico(ref UF, ref xcodUF, ref tipoAmb, ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta), resposta);
            return resposta;
        }

        public static string Chamar(ServicoModelo servico, string UF, string xcodUF, string xml, string Modelo)
        {
            string tipoAmb = "H", tipo = "A1", apelido = "", caminho = A1, senha = Senha, resposta = null;
            Assert.True(servico(ref UF, ref xcodUF, ref tipoAmb, ref tipo, ref apelido, ref caminho, ref senha, ref xml, ref resposta, ref Modelo), resposta);
            return resposta;
        }

        /// <summary>Texto do primeiro elemento de nome local igual a tag, em qualquer namespace.</summary>
        public static string Valor(string xml, string tag)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNodeList nos = doc.GetElementsByTagName(tag, "*");
            // Returns null, not an empty string, when the tag is absent; tests use this to assert
            // that a response has no such element.
            return nos.Count == 0 ? null : nos[0].InnerText;
        }

        /// <summary>Chave de acesso de 44 dígitos da UF, sorteada para cada documento de teste.</summary>
        public static string NovaChave(string cUF)
        {
            // Example: cUF "43" gets 42 random digits appended, giving 44 characters. A cUF of 44
            // characters or more is returned unchanged.
            string chave = cUF;
            while (chave.Length < 44) chave += sorteio.Next(10);
            return chave;
        }
    }
}
