/*
 * Loads an X.509 certificate in one of two ways. Type "A1" reads it from a file with a password;
 * any other type looks it up by thumbprint in the current user's personal store. The certificate
 * is accepted only while its expiration date lies after the local clock. localizouCertificado
 * reports the outcome, and callers must check it before using the result.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IxreLor
{
    class CertificadoDigital
    {
        /// <summary>
        /// Backs localizouCertificado; it is reset to false at the start of each Certificado call.
        /// </summary>
        private bool _localizouCertificado;

        public X509Certificate2 Certificado(string Tipo, string Apelido, string Path, string Senha)
        {
            // An empty certificate is returned on any failure, so the flag, not null, signals it.
            X509Certificate2 retorno = new X509Certificate2();
            X509Certificate2 _certificado = new X509Certificate2();

            this.localizouCertificado = false;

            if (Tipo == "A1")
            {
                _certificado = new X509Certificate2(Path, Senha);
                this.localizouCertificado = true;
            }
            else
            {
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.OpenExistingOnly);

                X509Certificate2Collection Certificados = store.Certificates;

                // Apelido is matched as a thumbprint with validOnly false, so chain validity is
                // not checked; only the first match is used.
                X509Certificate2Collection colecao = Certificados.Find(X509FindType.FindByThumbprint, Apelido, false);

                if (colecao.Count == 0)
                    {
                        this.localizouCertificado = false;
                    }
                else
                {
                    // Recupero o Certificado a partir da coleção
                    _certificado = colecao[0];

                    this.localizouCertificado = true;
                }

                }

            if (this.localizouCertificado)
            {
                this.localizouCertificado = false;

                // Parsed with the current culture; an expiry one hour ago leaves the flag false.
                DateTime vExpiracao = Convert.ToDateTime(_certificado.GetExpirationDateString());

                if (vExpiracao > DateTime.Now)
                {
                    this.localizouCertificado = true;
                    retorno = _certificado;
                }

            }

            return retorno;
        }

        public bool localizouCertificado
        {
            get { return _localizouCertificado; }
            private set { _localizouCertificado = value; }
        }

    }
}
