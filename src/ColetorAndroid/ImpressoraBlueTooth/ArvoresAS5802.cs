/*
 * Drives one model of Bluetooth printer over an RFCOMM serial link. The constructor connects at
 * once to the given MAC address. The base class turns a bitmap into raster command bytes, and
 * PrintBitmap wraps them in a fixed sequence of writes: a reset, a line feed, the raster data, a
 * 30-step feed, a cut command and a second reset, each as a separate socket write. The feed and
 * cut builders write their argument into a template field and then copy it out, so each result is
 * a fresh array.
 */
using Android.Bluetooth;
using Android.Graphics;
using Java.Util;
using System;
using System.Text;

namespace ColetorAndroid.ImpressoraBlueTooth
{
    public class ArvoresAS5802 : ImpresoraBlueTooth
    {
        public ArvoresAS5802(string enderecoMac)
        {
            try
            {
                // These densities are handed to the label generator by GerarEtiqueta in the base
                // class.
                DensidadeVertical = 7;
                DensidadeHorizontal = 8;

                if (socket == null)
                {
                    var device = BluetoothAdapter.DefaultAdapter.GetRemoteDevice(enderecoMac);

                    // The UUID is the standard Serial Port Profile identifier; socket is still
                    // null here because the base constructor leaves it unset.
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
                    // Mode 0 ends up in the low bit of every raster line header.
                    byte[] command = POS_PrintBMP(mBitmap, nPaperWidth, nMode);

                    this.SendDataByte(ESC_Init);
                    this.SendDataByte(LF);
                    this.SendDataByte(command);
                    this.SendDataByte(POS_Set_PrtAndFeedPaper(30));
                    this.SendDataByte(POS_Set_Cut(1));
                    this.SendDataByte(POS_Set_PrtInit());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        readonly byte[] GS_V_m_n = new byte[] { GS, 0x56, 0x42, 0x00 };

        protected override byte[] POS_Set_PrtInit()
        {
            byte[][] data = { ESC_Init };
            return ByteArraysToBytes(data);
        }

        protected override byte[] POS_Set_Cut(int cut)
        {
            if (cut > 0xff || cut < 0x00)
                return null;

            // With cut 1, as PrintBitmap passes, the bytes returned are 1D 56 42 01.
            GS_V_m_n[3] = (byte)(cut);

            byte[][] data = { GS_V_m_n };

            return ByteArraysToBytes(data);
        }

        protected override byte[] POS_Set_PrtAndFeedPaper(int feed)
        {
            if (feed > 0xff || feed < 0x00)
                return null;

            // A feed of 30 gives 1B 4A 1E.
            ESC_J[2] = (byte)(feed);

            byte[][] data = { ESC_J };

            return ByteArraysToBytes(data);
        }

        readonly byte[] ESC_J = new byte[] { ESC, 0x4a, 0x00 };

        readonly byte[] ESC_Init = new byte[] { ESC, 0x40 };

        readonly byte[] LF = new byte[] { NL };

        /// <summary>
        /// Static fields are initialized before the instance arrays above that read them, so
        /// declaring them last is harmless.
        /// </summary>
        static readonly byte ESC = 0x1B;
        static readonly byte NL = 0x0A;
        static readonly byte GS = 0x1D;
    }
}
