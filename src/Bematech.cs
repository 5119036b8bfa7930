/*
 * Declares entry points of a native printer library for P/Invoke. Callers can open and close a
 * port, pick a printer model, and send formatted text or raw commands. They can also print QR
 * codes, barcodes and bitmaps, and fire the cutter.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace IxreLor
{
    /// <summary>
    /// Holds no state. Every member is a static extern whose int result comes straight from the
    /// native call, so the meaning of each code is defined by the library, not here.
    /// </summary>
    class Bematech
    {
        [DllImport("MP2032.dll", EntryPoint = "FormataTX")]
        public static extern int FormataTX(string texto, int TipoLetra, int italico, int sublinhado, int expandido, int enfatizado);

        [DllImport("MP2032.dll", EntryPoint = "IniciaPorta")]
        public static extern int IniciaPorta(string porta);

        [DllImport("MP2032.dll", EntryPoint = "ConfiguraModeloImpressora")]
        public static extern int ConfiguraModeloImpressora(int model);

        [DllImport("MP2032.dll", EntryPoint = "FechaPorta")]
        public static extern int FechaPorta();

        [DllImport("MP2032.dll", EntryPoint = "ComandoTX")]
        public static extern int ComandoTX(string comando, int tComando);

        [DllImport("MP2032.dll", EntryPoint = "ImprimeCodigoQRCODE")]
        public static extern int ImprimeCodigoQRCODE(int errorCorrectionLevel, int moduleSize, int codeType, int QRCodeVersion, int encodingModes, string codeQr);

        [DllImport("MP2032.dll", EntryPoint = "AcionaGuilhotina")]
        public static extern int AcionaGuilhotina(int parcial_full);

        [DllImport("MP2032.dll", EntryPoint = "ConfiguraCodigoBarras")]
        public static extern int ConfiguraCodigoBarras(int Altura, int Largura, int Posicao, int Fonte, int Margem);

        [DllImport("MP2032.dll", EntryPoint = "ImprimeBmpEspecial")]
        public static extern int ImprimeBmpEspecial(string sFileName, int xScale, int yScale, int iAngle);
    }

}
