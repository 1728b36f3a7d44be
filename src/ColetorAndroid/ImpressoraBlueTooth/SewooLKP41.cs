/*
 * Drives a third Bluetooth printer model over an RFCOMM serial link opened by the constructor at
 * the given MAC address. PrintBitmap writes a reset, a line feed, a fixed three-byte command, the
 * raster bytes built by the base class and a 30-step feed, each as its own socket write, and sends
 * no cut. Its densities, 7 vertical and 8 horizontal, go to the label generator through
 * GerarEtiqueta.
 */
using Android.Bluetooth;
using Android.Graphics;
using Java.Util;
using System;
using System.Text;

namespace ColetorAndroid.ImpressoraBlueTooth
{
    public class SewooLKP41 : ImpresoraBlueTooth
    {
        public SewooLKP41(string enderecoMac)
        {
            try
            {
                DensidadeVertical = 7;
                DensidadeHorizontal = 8;

                if (socket == null)
                {
                    var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(enderecoMac);

                    // Standard Serial Port Profile UUID; socket is still null here, so the check
                    // above always passes.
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
                // A null bitmap sends nothing and raises no error.
                if (mBitmap != null)
                {
                    byte[] command = POS_PrintBMP(mBitmap, nPaperWidth, nMode);

                    this.SendDataByte(ESC_Init);
                    this.SendDataByte(LF);
                    // Written on its own, between the line feed and the raster data.
                    this.SendDataByte(GS_m);
                    this.SendDataByte(command);
                    this.SendDataByte(POS_Set_PrtAndFeedPaper(30));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        readonly byte[] GS_m = new byte[] { GS, 0x2f, 0x48 };

        protected override byte[] POS_Set_PrtAndFeedPaper(int feed)
        {
            if (feed > 0xff || feed < 0x00)
                return null;

            // The feed overwrites the template's last byte before the copy, so 30 yields 1B 4A 1E.
            ESC_J[2] = (byte)(feed);

            byte[][] data = { ESC_J };

            return ByteArraysToBytes(data);
        }

        readonly byte[] ESC_J = new byte[] { ESC, 0x4a, 0x00 };

        readonly byte[] ESC_Init = new byte[] { ESC, 0x40 };

        readonly byte[] LF = new byte[] { 0x0A };

        static readonly byte ESC = 0x1B;
        static readonly byte GS = 0x1D;
    }
}
