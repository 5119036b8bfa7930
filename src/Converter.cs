/*
 * Two text helpers return their result through a ref parameter. One turns each character into
 * hexadecimal, and the other hashes the text with SHA-1. Both report exceptions in a message box
 * and return false.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.UI.WebControls;

namespace IxreLor
{
    public class Converter
    {
        public bool CaracterEmHexa(ref string Texto, ref string TextoConvertido)
        {
            bool retorno = true;
            TextoConvertido = "";

            try
            {
                foreach (char c in Texto)
                {
                    // Unpadded lowercase hex of each UTF-16 code: "Az" gives "417a", and a tab (9)
                    // gives just "9".
                    TextoConvertido += ((Int32)c).ToString("x");
                }

            }
            catch (Exception ex)
            {
                retorno = false;
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }

            return retorno;
        }

        public bool GerarSha1(ref string Texto, ref string TextoConvertido)
        {
            bool retorno = true;
            TextoConvertido = "";

            try
            {
                // Encoding.Default uses the machine's code page, so the same text can hash
                // differently elsewhere; the result is 40 uppercase hex digits.
                byte[] Bytes = System.Text.Encoding.Default.GetBytes(Texto);
                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                TextoConvertido = System.BitConverter.ToString(sha1.ComputeHash(Bytes)).Replace("-", "");

            }
            catch (Exception ex)
            {
                retorno = false;
                System.Windows.Forms.MessageBox.Show(ex.ToString());

            }
            return retorno;
        }
    }
}
