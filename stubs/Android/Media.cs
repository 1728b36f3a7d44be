// Stand-in for Android: Android.Media.ExifInterface, reading the orientation tag of a JPEG's EXIF block.
using System;
using System.IO;

namespace Android.Media
{
    // The EXIF orientation values, as Xamarin names them.
    public enum Orientation
    {
        Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4,
        Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8,
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        readonly int orientacao = -1; // -1: no tag

        public ExifInterface(Stream inputStream)
        {
            if (inputStream == null) throw new ArgumentNullException(nameof(inputStream));
            var ms = new MemoryStream();
            inputStream.CopyTo(ms);
            try { orientacao = LerOrientacao(ms.GetBuffer(), (int)ms.Length); }
            catch (IndexOutOfRangeException) { } // a damaged block reads as no tag
        }

        // Only the orientation tag is read; any other tag gives the default.
        public int GetAttributeInt(string tag, int defaultValue) =>
            tag == TagOrientation && orientacao >= 0 ? orientacao : defaultValue;

        // Walks the JPEG segments up to APP1 "Exif", then IFD0 of its TIFF block for tag 0x0112.
        static int LerOrientacao(byte[] b, int fim)
        {
            if (fim < 4 || b[0] != 0xFF || b[1] != 0xD8) return -1;
            int p = 2;
            while (p + 4 <= fim && b[p] == 0xFF)
            {
                int marca = b[p + 1], tam = (b[p + 2] << 8) | b[p + 3];
                if (marca == 0xFF) { p++; continue; } // fill byte
                if (marca == 0xDA || marca == 0xD9) break;
                if (marca == 0xE1 && tam >= 16 && b[p + 4] == 'E' && b[p + 5] == 'x' && b[p + 6] == 'i' && b[p + 7] == 'f')
                {
                    int t = p + 10, lim = Math.Min(fim, p + 2 + tam);
                    bool le = b[t] == 'I';
                    int U16(int i) => le ? b[i] | b[i + 1] << 8 : b[i] << 8 | b[i + 1];
                    int ifd = t + (le ? U16(t + 4) | U16(t + 6) << 16 : U16(t + 4) << 16 | U16(t + 6));
                    if (ifd < t || ifd + 2 > lim) return -1;
                    for (int k = 0, n = U16(ifd); k < n && ifd + 14 + 12 * k <= lim; k++)
                        if (U16(ifd + 2 + 12 * k) == 0x0112) return U16(ifd + 10 + 12 * k);
                    return -1;
                }
                p += 2 + tam;
            }
            return -1;
        }
    }
}
