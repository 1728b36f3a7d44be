/*
 * Drives another Bluetooth printer model over an RFCOMM serial link opened by the constructor.
 * PrintBitmap places a fixed four-byte prefix in front of the raster bytes from the base class, in
 * one buffer. It then writes a reset, a line feed, that buffer and a 30-step feed, and sends no
 * cut command. Its vertical and horizontal densities are both 8.
 */
using Android.Bluetooth;
using Android.Graphics;
using Java.Util;
using System;
using System.Text;

namespace ColetorAndroid.ImpressoraBlueTooth
{
    /// <summary>
    /// Essa classe vai fazer toda a comunicacao bluetooth com a nossa impressora BematechPP10B
    /// </summary>
    public class BematechPP10B : ImpresoraBlueTooth
    {
        public BematechPP10B(string enderecoMac)
        {
            try
            {
                // Both densities feed the label generator through GerarEtiqueta.
                DensidadeVertical = 8;
                DensidadeHorizontal = 8;

                if (socket == null)
                {
                    var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(enderecoMac);

                    // Standard Serial Port Profile UUID; the socket is null here because the base
                    // constructor leaves it unset.
                    UUID applicationUUID = UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
                    socket = device.CreateRfcommSocketToServiceRecord(applicationUUID);

                    socket.Connect();
                }
            }
            catch (Exception e)
            {
                // A printer that does not answer leaves no link open.
                socket?.Close();
                throw e;
            }
        }

        /// <summary>
        /// Imprime um texto simples
        /// </summary>
        protected override void PrintText(string text)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(text);

                this.SendDataByte(data);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Imprime uma imagem
        /// </summary>
        protected override void PrintBitmap(Bitmap mBitmap, int nPaperWidth)
        {
            try
            {
                var nMode = 0;
                if (mBitmap != null)
                {
                    byte[] command = POS_PrintBMP(mBitmap, nPaperWidth, nMode);
                    // For raster data of N bytes the buffer is N + 4 bytes long, with the prefix
                    // first.
                    byte[] bitmap = new byte[GS_x_y.Length + command.Length];
                    Array.Copy(GS_x_y, 0, bitmap, 0, GS_x_y.Length);
                    Array.Copy(command, 0, bitmap, GS_x_y.Length, command.Length);

                    SendDataByte(ESC_Init);
                    SendDataByte(LF);
                    SendDataByte(bitmap);
                    SendDataByte(POS_Set_PrtAndFeedPaper(30));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        readonly byte[] GS_x_y = new byte[] { GS, 0x2a, 8, 8 };

        protected override byte[] POS_Set_PrtAndFeedPaper(int feed)
        {
            if (feed > 0xff || feed < 0x00)
                return null;

            // The feed value overwrites the template's last byte, so 30 yields 1B 4A 1E, and the
            // returned array is a copy.
            ESC_J[2] = (byte)(feed);

            byte[][] data = { ESC_J };

            return ByteArraysToBytes(data);
        }

        readonly byte[] ESC_J = new byte[] { ESC, 0x4a, 0x00 };

        readonly byte[] ESC_Init = new byte[] { ESC, 0x40 };

        readonly byte[] LF = new byte[] { 0x0A };

        /// <summary>
        /// Static initializers run before the instance arrays that use ESC and GS.
        /// </summary>
        static readonly byte ESC = 0x1B;
        static readonly byte GS = 0x1D;
    }
}
