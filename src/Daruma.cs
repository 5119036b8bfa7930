/*
 * Declares native entry points in DarumaFrameWork.dll as static methods of an internal class. Each
 * call passes straight through to the native function and returns its int result unchanged. The
 * DLL is loaded on the first call to any of these methods, so it must be findable at that point.
 */
using System.Runtime.InteropServices;

namespace IxreLor
{
    class Daruma
    {
       /// <summary>
       /// No CharSet or EntryPoint is given, so string arguments marshal with the default ANSI
       /// setting and each method binds to the export of its own name.
       /// </summary>
       [DllImport("DarumaFrameWork.dll")]
		public static extern int eGerarQrCodeArquivo_DUAL_DarumaFramework(string stCaminho, string stDados);

        [DllImport("DarumaFrameWork.dll")]
		public static extern int iImprimirTexto_DUAL_DarumaFramework(string stTexto, int iTam);

		[DllImport("DarumaFrameWork.dll")]
		public static extern int eBuscarPortaVelocidade_DUAL_DarumaFramework();

		[DllImport("DarumaFrameWork.dll")]
		public static extern int regPortaComunicacao_DUAL_DarumaFramework(string stParametro);

		[DllImport("DarumaFrameWork.dll")]
		public static extern int regAlterarValor_Daruma(string pszChave, string pszValor);

		[DllImport("DarumaFrameWork.dll")]
		public static extern  int rStatusImpressora_DUAL_DarumaFramework();

        [DllImport("DarumaFrameWork.dll")]
		public static extern int eDefinirProduto_Daruma(string sProduto);

        [DllImport("DarumaFrameWork.dll")]
		public static extern int iEnviarBMP_DUAL_DarumaFramework(string stPath);

		[DllImport("DarumaFrameWork.dll")]
		public static extern int iAcionarGaveta_DUAL_DarumaFramework();

    }
}
