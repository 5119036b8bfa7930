/*
 * Downloads the resource at Origem to the local file Destino with WebClient, sending a fixed
 * network credential. Any exception is shown in a message box and reported as false.
 */
using System;
using System.Net;
using System.Windows.Forms;

namespace IxreLor
{
    public class DownloadSchema
    {
        public Boolean Download(ref string Origem, ref string Destino)
        {
            try
            {
                WebClient client = new WebClient();
                client.Credentials = new NetworkCredential("anonymous@nfe.example", "123");
                client.DownloadFile(Origem, Destino);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
    }
}
