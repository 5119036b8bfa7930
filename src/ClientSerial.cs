/*
 * Wraps a single process-wide serial port. It opens the port with fixed 9600 8N1 settings and
 * sends text or bytes. Incoming data from the DataReceived event is appended to a shared buffer
 * guarded by Trava. Each send clears that buffer, so Recebe after Envia returns only what arrived
 * since the send.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace IxreLor
{
    class ClientSerial
    {
        private static SerialPort SerialPort = new SerialPort();
        private static string DadosLidos;
        private static readonly object Trava = new object();

        public static int Status()
        {
            try { return Convert.ToInt32(SerialPort.IsOpen); }
            catch { return 0; }
        }

        public static int AbrePorta(string PortaCom)
        {
            int flretorno = 0;
            // An already open port returns 1 at once, ignoring the new name and settings.
            if (SerialPort.IsOpen) { return 1; }
            try
            {
                // Names of two characters or fewer get the prefix: "3" becomes "COM3" and "12"
                // becomes "COM12", while "COM4" is kept.
                if (!(PortaCom.Length > 2))
                {
                    PortaCom = "COM" + PortaCom;
                }
                SerialPort.PortName = PortaCom;
                SerialPort.BaudRate = 9600;
                SerialPort.Parity = System.IO.Ports.Parity.None;
                SerialPort.DataBits = 8;
                SerialPort.StopBits = System.IO.Ports.StopBits.One;
                SerialPort.DtrEnable = true;
                SerialPort.RtsEnable = false;
                // Removing the handler before adding it keeps exactly one subscription across
                // reopenings.
                SerialPort.DataReceived -= new SerialDataReceivedEventHandler(SerialPort_OnReceiveData);
                SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_OnReceiveData);               
                SerialPort.Open();
            }
            catch(Exception ex)
            {
                String erro = "Erro ao abrir a porta de comunicação: " + ex.Message;
                // Errors are shown in a message box; the return value then reflects IsOpen,
                // normally 0.
                MessageBox.Show(erro);
            }
            flretorno = Convert.ToInt32(SerialPort.IsOpen);

            return flretorno;
        }

        public static void FechaPorta() { if (SerialPort.IsOpen) SerialPort.Close(); }

        public static int Envia(string dados)
        {
            lock (Trava) DadosLidos = "";
            if (!SerialPort.IsOpen) return 0;
            SerialPort.Write(dados);
            return 1;
        }

        public static int EnviaBytes(byte[] dados)
        {
            lock (Trava) DadosLidos = "";
            if (!SerialPort.IsOpen) return 0;
            SerialPort.Write(dados, 0, dados.Length);
            return 1;
        }

        public static int Recebe(out string dados)
        {
            dados = "";
            if (!SerialPort.IsOpen) return 0;
            // The buffer is not cleared on read, so repeated calls return the same growing text
            // until the next send.
            dados = DadosLidos;
            return 1;
        }

        private static void SerialPort_OnReceiveData(object sender, System.IO.Ports.SerialDataReceivedEventArgs e)
        {
            // Runs on a thread-pool thread, so the append takes the same lock as the sends.
            lock (Trava) DadosLidos += SerialPort.ReadExisting();
        }
    }
}
