/*
 * Holds the shared work behind the Bluetooth printer classes: subclasses open the RFCOMM socket in
 * their constructors, and every write goes through SendDataByte. GerarEtiqueta checks permissions,
 * has NEtiquetaCartaz draw a label bitmap from an EAN and the subclass densities, and hands it to
 * the subclass's PrintBitmap. That method calls POS_PrintBMP, which scales the image to a width
 * rounded up to a multiple of 8, makes it gray, thresholds it against its mean and packs each
 * pixel row into its own raster command. Static helpers list bonded devices for the picker screen.
 */
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Bluetooth;
using Android.Graphics;
using Android.OS;
using ColetorAndroid.ColetorLoja.Negocio;
using System;
using System.Collections.Generic;

using static Android.Manifest;
using Android.App;
using Android;
using ZXing;

namespace ColetorAndroid.ImpressoraBlueTooth
{
    public abstract class ImpresoraBlueTooth : IDisposable
    {
        /// <summary>
        /// Opened by subclass constructors and closed by Dispose; SendDataByte reconnects it when
        /// the link has dropped.
        /// </summary>
        protected BluetoothSocket socket;

        /// <summary>
        /// Runtime checks of this set happen only on API level S and later.
        /// </summary>
        private static string[] permissoes = new string[] {
            Permission.Bluetooth,
            Permission.BluetoothAdmin,
            Permission.BluetoothConnect,
            Permission.BluetoothScan,
            Permission.BluetoothAdvertise };

        /// <summary>
        /// Returns null when a permission was missing and a request was just launched. Otherwise it
        /// lists the bonded (already paired) devices, empty when there are none, without running a
        /// discovery scan.
        /// </summary>
        public static IList<BlueToothModel> GetDeviceList(Activity activity)
        {
            if (TestaPermissoesBluetooth(activity))
            {
                var devList = new List<BlueToothModel>();
                using (BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter)
                {
                    foreach (var device in adapter?.BondedDevices)
                    {
                        BlueToothModel blue = new BlueToothModel()
                        {
                            Nome = device.Name,
                            EnderecoMac = device.Address
                        };

                        devList.Add(blue);
                    }

                    return devList;
                }
            }

            return null;
        }

        private static bool TestaPermissoesBluetooth(Activity activity)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                foreach (var permissao in permissoes)
                {
                    if (ContextCompat.CheckSelfPermission(activity, permissao) == Android.Content.PM.Permission.Denied)
                    {
                        // One denied permission is enough to ask for the whole set with request
                        // code 2 and report false at once.
                        ActivityCompat.RequestPermissions(activity, permissoes, 2);
                        return false;
                    }
                }
            }

            return true;
        }

        protected void SendDataByte(byte[] data)
        {
            // Each write goes straight to the output stream with no buffering, so callers set the
            // command order by the order of their calls.
            if (!socket.IsConnected)
                socket.Connect();

            socket.OutputStream.Write(data);
        }

        protected virtual byte[] POS_Set_PrtInit()
        { return null; }

        protected virtual byte[] POS_Set_Cut(int cut)
        { return null; }

        /// <summary>
        /// Concatenates the arrays in order into a fresh array; for example {1B 4A 1E} and {1B 40}
        /// give 1B 4A 1E 1B 40.
        /// </summary>
        protected byte[] ByteArraysToBytes(byte[][] data)
        {
            int count = 0;
            for (int i = 0; i < data.Length; i++)
            {
                count += data[i].Length;
            }
            byte[] result = new byte[count];
            int k = 0;

            for (int i = 0; i < data.Length; i++)
            {
                for (int j = 0; j < data[i].Length; j++)
                {
                    result[k++] = data[i][j];
                }
            }
            return result;
        }

        protected abstract void PrintBitmap(Bitmap mBitmap, int nPaperWidth);

        protected byte[] POS_PrintBMP(Bitmap mBitmap, int nWidth, int nMode)
        {
            // With nWidth 380 the width becomes 384; a 200 by 101 bitmap then gets height
            // 101*384/200 = 193, rounded to 200.
            int width = ((nWidth + 7) / 8) * 8;
            int height = mBitmap.Height * width / mBitmap.Width;
            height = ((height + 7) / 8) * 8;

            Bitmap rszBitmap = mBitmap;
            // A bitmap already at the target width is used as is, so its height need not be a
            // multiple of 8; the rounded height only shapes a resized image.
            if (mBitmap.Width != width)
                rszBitmap = this.ResizeImage(mBitmap, width, height);

            Bitmap grayBitmap = ToGrayscale(rszBitmap);

            byte[] src = this.ThresholdToBWPic(grayBitmap);
            return EachLinePixToCmd(src, width, nMode);
        }

        protected Bitmap ResizeImage(Bitmap bitmap, int w, int h)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;

            // Each axis has its own factor, so rounding can stretch the aspect slightly; the true
            // flag asks for filtered scaling.
            float scaleWidth = ((float)w) / width;
            float scaleHeight = ((float)h) / height;

            Matrix matrix = new Matrix();
            matrix.PostScale(scaleWidth, scaleHeight);

            return Bitmap.CreateBitmap(bitmap, 0, 0, width, height, matrix, true);
        }

        protected Bitmap ToGrayscale(Bitmap bmpOriginal)
        {
            int height = bmpOriginal.Height;
            int width = bmpOriginal.Width;

            Bitmap bmpGrayscale = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            Canvas c = new Canvas(bmpGrayscale);

            Paint paint = new Paint();
            ColorMatrix cm = new ColorMatrix();
            // Saturation 0 sets each channel to the pixel's gray level. Fully transparent source
            // pixels keep the new bitmap's zero value, which the threshold step reads as black.
            cm.SetSaturation(0);
            ColorMatrixColorFilter f = new ColorMatrixColorFilter(cm);
            paint.SetColorFilter(f);
            c.DrawBitmap(bmpOriginal, 0, 0, paint);
            return bmpGrayscale;
        }

        protected byte[] ThresholdToBWPic(Bitmap mBitmap)
        {
            // One output byte per pixel, row by row, in the order GetPixels fills.
            int[] pixels = new int[mBitmap.Width * mBitmap.Height];
            byte[] data = new byte[mBitmap.Width * mBitmap.Height];
            mBitmap.GetPixels(pixels, 0, mBitmap.Width, 0, 0, mBitmap.Width, mBitmap.Height);

            this.Format_K_threshold(pixels, mBitmap.Width, mBitmap.Height, data);

            return data;
        }

        protected void Format_K_threshold(int[] orgpixels, int xsize, int ysize,
                byte[] despixels)
        {
            int graytotal = 0;
            int k = 0;

            int i, j;
            int gray;
            for (i = 0; i < ysize; ++i)
            {
                for (j = 0; j < xsize; ++j)
                {
                    // The low byte is the blue channel, which equals the gray level after
                    // desaturation.
                    gray = orgpixels[k] & 0xFF;
                    graytotal += gray;
                    ++k;
                }
            }

            // Integer mean of all pixels; a width or height of zero divides by zero here.
            int grayave = graytotal / ysize / xsize;

            k = 0;

            for (i = 0; i < ysize; ++i)
            {
                for (j = 0; j < xsize; ++j)
                {
                    gray = orgpixels[k] & 0xFF;
                    // Only pixels strictly brighter than the mean stay white (0). For grays 10,
                    // 200 and 250 the mean is 153, giving 1, 0, 0; a uniform image prints solid
                    // black.
                    if (gray > grayave)
                        despixels[k] = 0;
                    else
                        despixels[k] = 1;
                    ++k;
                }
            }
        }

        /// <summary>
        /// Bit weights for pixels 1 to 7 of each group of eight, most significant first; the eighth
        /// pixel is added directly as bit 0.
        /// </summary>
        readonly int[] p0 = new int[] { 0, 0x80 };
        readonly int[] p1 = new int[] { 0, 0x40 };
        readonly int[] p2 = new int[] { 0, 0x20 };
        readonly int[] p3 = new int[] { 0, 0x10 };
        readonly int[] p4 = new int[] { 0, 0x08 };
        readonly int[] p5 = new int[] { 0, 0x04 };
        readonly int[] p6 = new int[] { 0, 0x02 };

        protected byte[] EachLinePixToCmd(byte[] src, int nWidth, int nMode)
        {
            // Each pixel row becomes its own raster command of height 1: an 8-byte header 1D 76 30
            // m xL xH 01 00 followed by nWidth/8 data bytes. For width 384 that is 48 data bytes,
            // 56 per row, and 200 rows give 11200 bytes. nWidth must be a multiple of 8 and divide
            // src.Length.
            int nHeight = src.Length / nWidth;
            int nBytesPerLine = nWidth / 8;
            byte[] data = new byte[nHeight * (8 + nBytesPerLine)];
            var k = 0;

            for (var j = 0; j < nHeight; j++)
            {
                int offset = j * (8 + nBytesPerLine);
                data[offset + 0] = 0x1d;
                data[offset + 1] = 0x76;
                data[offset + 2] = 0x30;
                data[offset + 3] = (byte)(nMode & 0x01);
                data[offset + 4] = (byte)(nBytesPerLine % 256);
                data[offset + 5] = (byte)(nBytesPerLine / 256);
                data[offset + 6] = 0x01;
                data[offset + 7] = 0x00;

                for (var i = 0; i < nBytesPerLine; i++)
                {
                    // Pixels 1,0,1,1,0,0,0,1 pack to 0x80+0x20+0x10+0x01 = 0xB1.
                    data[offset + 8 + i] = (byte)(p0[src[k]] + p1[src[k + 1]] + p2[src[k + 2]] +
                                        p3[src[k + 3]] + p4[src[k + 4]] + p5[src[k + 5]] +
                                        p6[src[k + 6]] + src[k + 7]);

                    k = k + 8;
                }
            }

            return data;
        }

        protected abstract byte[] POS_Set_PrtAndFeedPaper(int feed);

        protected Bitmap GerarQRCode(int width, int height, string text)
        {
            try
            {
                MultiFormatWriter writer = new MultiFormatWriter();
                // Asks ZXing for a QR matrix of the requested size; dark modules become opaque
                // black pixels and the rest opaque white.
                ZXing.Common.BitMatrix matrix = writer.encode(text, BarcodeFormat.QR_CODE, width, height);

                int[] pixels = new int[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (matrix[x, y])
                        {
                            pixels[y * width + x] = unchecked((int)0xFF000000);
                        }
                        else
                        {
                            pixels[y * width + x] = unchecked((int)0xFFFFFFFF);
                        }
                    }
                }
                var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
                bitmap.SetPixels(pixels, 0, width, 0, 0, width, height);
                return bitmap;

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Set by each subclass constructor and passed to the label generator.
        /// </summary>
        protected int DensidadeVertical { get; set; }
        protected int DensidadeHorizontal { get; set; }

        public void GerarEtiqueta(long ean, Activity activity)
        {
            try
            {
                if (TestaPermissoesBluetooth(activity))
                {
                    var nEtiqueta = new NEtiquetaCartaz();
                    var bMap = nEtiqueta.GerarEtiqueta(ean, DensidadeVertical, DensidadeHorizontal);
                    // The bitmap's own width is used as the paper width, and POS_PrintBMP rounds
                    // it up to a multiple of 8. When permissions were missing, the request is
                    // launched and nothing prints.
                    PrintBitmap(bMap, bMap.Width);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        protected abstract void PrintText(string text);

        /// <summary>
        /// Subclasses open the socket in their own constructors after this empty one runs.
        /// </summary>
        protected ImpresoraBlueTooth() { }

        /// <summary>Closes the RFCOMM link that the constructor opened.</summary>
        public void Dispose() => socket?.Close();
    }
}
