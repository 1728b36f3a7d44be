// Stand-in for Android: Android.Graphics, drawing through SkiaSharp.
// Pixels are ARGB ints as on Android (0xAARRGGBB, unpremultiplied); a Bitmap keeps them in an SKBitmap (BGRA, premultiplied).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;
        public Color(int argb) { this.argb = unchecked((uint)argb); }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static implicit operator int(Color c) => unchecked((int)c.argb);
        public static bool operator ==(Color a, Color b) => a.argb == b.argb;
        public static bool operator !=(Color a, Color b) => a.argb != b.argb;
        public override bool Equals(object o) => o is Color c && c.argb == argb;
        public override int GetHashCode() => (int)argb;
        internal SKColor Sk => new SKColor(argb);

        // Android's Color.parseColor: "#RRGGBB", "#AARRGGBB" or one of its colour names.
        static readonly Dictionary<string, uint> nomes = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            ["black"] = 0xFF000000, ["darkgray"] = 0xFF444444, ["gray"] = 0xFF888888, ["lightgray"] = 0xFFCCCCCC,
            ["white"] = 0xFFFFFFFF, ["red"] = 0xFFFF0000, ["green"] = 0xFF00FF00, ["blue"] = 0xFF0000FF,
            ["yellow"] = 0xFFFFFF00, ["cyan"] = 0xFF00FFFF, ["magenta"] = 0xFFFF00FF, ["aqua"] = 0xFF00FFFF,
            ["fuchsia"] = 0xFFFF00FF, ["darkgrey"] = 0xFF444444, ["grey"] = 0xFF888888, ["lightgrey"] = 0xFFCCCCCC,
            ["lime"] = 0xFF00FF00, ["maroon"] = 0xFF800000, ["navy"] = 0xFF000080, ["olive"] = 0xFF808000,
            ["purple"] = 0xFF800080, ["silver"] = 0xFFC0C0C0, ["teal"] = 0xFF008080,
        };

        public static Color ParseColor(string cor)
        {
            if (cor != null && cor.Length > 0 && cor[0] == '#')
            {
                string hex = cor.Substring(1);
                if ((hex.Length == 6 || hex.Length == 8) && uint.TryParse(hex, System.Globalization.NumberStyles.AllowHexSpecifier, null, out uint v))
                    return new Color(unchecked((int)(hex.Length == 6 ? v | 0xFF000000 : v)));
            }
            else if (cor != null && nomes.TryGetValue(cor, out uint n))
                return new Color(unchecked((int)n));
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        internal readonly SKTypeface Sk;
        internal readonly TypefaceStyle Estilo;
        Typeface(string familia, TypefaceStyle estilo)
        {
            Estilo = estilo;
            bool negrito = (estilo & TypefaceStyle.Bold) != 0, italico = (estilo & TypefaceStyle.Italic) != 0;
            Sk = SKTypeface.FromFamilyName(familia,
                negrito ? SKFontStyleWeight.Bold : SKFontStyleWeight.Normal, SKFontStyleWidth.Normal,
                italico ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright) ?? SKTypeface.Default;
        }

        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);

        public static Typeface Create(Typeface family, TypefaceStyle style)
        {
            family ??= Default;
            return family.Estilo == style ? family : new Typeface(family.Sk.FamilyName, style);
        }
    }

    public class ColorFilter : Java.Lang.Object
    {
        internal SKColorFilter Sk;
    }

    public class ColorMatrix : Java.Lang.Object
    {
        // 4x5 row-major as Android's, the offsets column in 0..255.
        internal readonly float[] M = { 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 };

        public void SetSaturation(float sat)
        {
            Array.Clear(M);
            float inv = 1 - sat, r = 0.213f * inv, g = 0.715f * inv, b = 0.072f * inv;
            M[0] = r + sat; M[1] = g; M[2] = b;
            M[5] = r; M[6] = g + sat; M[7] = b;
            M[10] = r; M[11] = g; M[12] = b + sat;
            M[18] = 1;
        }
    }

    public class ColorMatrixColorFilter : ColorFilter
    {
        public ColorMatrixColorFilter(ColorMatrix matrix)
        {
            var m = (float[])matrix.M.Clone();
            for (int i = 4; i < 20; i += 5) m[i] /= 255f; // Skia takes the offsets in 0..1
            Sk = SKColorFilter.CreateColorMatrix(m);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Sk = SKMatrix.Identity;

        public bool PostScale(float sx, float sy) { Sk = Sk.PostConcat(SKMatrix.CreateScale(sx, sy)); return true; }

        public bool PostRotate(float degrees)
        {
            double rad = degrees * Math.PI / 180;
            float sin = Snap((float)Math.Sin(rad)), cos = Snap((float)Math.Cos(rad)); // exact at right angles, as Skia does
            Sk = Sk.PostConcat(new SKMatrix(cos, -sin, 0, sin, cos, 0, 0, 0, 1));
            return true;
        }

        static float Snap(float v) => Math.Abs(v) <= 1f / 4096 ? 0 : v;

        internal bool RectStaysRect =>
            Sk.Persp0 == 0 && Sk.Persp1 == 0 &&
            ((Sk.ScaleX != 0 && Sk.ScaleY != 0 && Sk.SkewX == 0 && Sk.SkewY == 0) ||
             (Sk.ScaleX == 0 && Sk.ScaleY == 0 && Sk.SkewX != 0 && Sk.SkewY != 0));
    }

    public class Paint : Java.Lang.Object
    {
        // Android's Paint.Style is a Java enum: a class with one instance per value.
        public sealed class Style
        {
            internal readonly SKPaintStyle Sk;
            Style(SKPaintStyle sk) { Sk = sk; }
            public static Style Fill { get; } = new Style(SKPaintStyle.Fill);
        }

        internal readonly SKPaint Sk = new SKPaint { Color = SKColors.Black, IsAntialias = false };
        Typeface typeface = Typeface.Default;

        public Color Color { get => new Color(unchecked((int)(uint)Sk.Color)); set => Sk.Color = value.Sk; }
        public float TextSize { get; set; } = 12;

        public void SetStyle(Style style) => Sk.Style = style.Sk;
        public Typeface SetTypeface(Typeface tf) { typeface = tf ?? Typeface.Default; return tf; }
        public ColorFilter SetColorFilter(ColorFilter filter) { Sk.ColorFilter = filter?.Sk; return filter; }

        public float Ascent() { using var f = Fonte(); return f.Metrics.Ascent; }
        public float Descent() { using var f = Fonte(); return f.Metrics.Descent; }

        // The font of this paint; a style the font file lacks is faked, as Android does.
        internal SKFont Fonte()
        {
            var f = new SKFont(typeface.Sk, TextSize) { Edging = Sk.IsAntialias ? SKFontEdging.Antialias : SKFontEdging.Alias };
            if ((typeface.Estilo & TypefaceStyle.Bold) != 0 && !typeface.Sk.IsBold) f.Embolden = true;
            if ((typeface.Estilo & TypefaceStyle.Italic) != 0 && !typeface.Sk.IsItalic) f.SkewX = -0.25f;
            return f;
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        // Java enums of Xamarin: classes with one instance per value.
        public sealed class Config
        {
            Config() { }
            public static Config Argb8888 { get; } = new Config();
        }

        public sealed class CompressFormat
        {
            internal readonly SKEncodedImageFormat Sk;
            CompressFormat(SKEncodedImageFormat sk) { Sk = sk; }
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }

        internal readonly SKBitmap Sk;
        internal Bitmap(SKBitmap sk) { Sk = sk; }

        internal static SKImageInfo Info(int w, int h) => new SKImageInfo(w, h, SKColorType.Bgra8888, SKAlphaType.Premul);

        public int Width => Sk.Width;
        public int Height => Sk.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            var sk = new SKBitmap(Info(width, height));
            sk.Erase(SKColors.Transparent);
            return new Bitmap(sk);
        }

        // As Android: the subset, transformed by the matrix, on a bitmap as big as the transformed bounds.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || width <= 0 || height <= 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width() and y + height <= bitmap.height()");
            // Always draws into a new bitmap; Android returns the source itself when it is
            // immutable and the whole of it is taken with no matrix or an identity matrix.
            var dst = new SKRect(0, 0, width, height);
            var mat = m?.Sk ?? SKMatrix.Identity;
            var dev = mat.MapRect(dst);
            var bmp = CreateBitmap((int)Math.Round(dev.Width), (int)Math.Round(dev.Height), Config.Argb8888);
            using var canvas = new SKCanvas(bmp.Sk);
            canvas.Translate(-dev.Left, -dev.Top);
            canvas.Concat(in mat);
            using var paint = new SKPaint { IsAntialias = m != null && !m.RectStaysRect };
            var amostra = filter ? new SKSamplingOptions(SKFilterMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            canvas.DrawBitmap(source.Sk, new SKRect(x, y, x + width, y + height), dst, amostra, paint);
            return bmp;
        }

        public int GetPixel(int x, int y)
        {
            Dentro(x, y);
            return unchecked((int)(uint)Sk.GetPixel(x, y));
        }

        /// <summary>
        /// Stride is not checked against width here; Android throws IllegalArgumentException when
        /// its absolute value is less than width.
        /// </summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            Dentro(x, y); if (width > 0 && height > 0) Dentro(x + width - 1, y + height - 1);
            var px = MemoryMarshal.Cast<byte, uint>(Sk.GetPixelSpan());
            int linha = Sk.RowBytes / 4;
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    pixels[offset + j * stride + i] = unchecked((int)Despremultiplica(px[(y + j) * linha + x + i]));
        }

        /// <summary>
        /// Writes to any bitmap here, decoded ones included; Android throws IllegalStateException
        /// for an immutable bitmap, which is what BitmapFactory returns by default.
        /// </summary>
        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            Dentro(x, y); if (width > 0 && height > 0) Dentro(x + width - 1, y + height - 1);
            var px = MemoryMarshal.Cast<byte, uint>(Sk.GetPixelSpan());
            int linha = Sk.RowBytes / 4;
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    px[(y + j) * linha + x + i] = Premultiplica(unchecked((uint)pixels[offset + j * stride + i]));
            Sk.NotifyPixelsChanged();
        }

        public bool Compress(CompressFormat format, int quality, Stream stream) => Sk.Encode(stream, format.Sk, quality);

        void Dentro(int x, int y)
        {
            if (x < 0 || x >= Width) throw new Java.Lang.IllegalArgumentException("x must be >= 0 and < bitmap.width()");
            if (y < 0 || y >= Height) throw new Java.Lang.IllegalArgumentException("y must be >= 0 and < bitmap.height()");
        }

        static uint Despremultiplica(uint c)
        {
            uint a = c >> 24;
            if (a == 255 || a == 0) return a == 0 ? 0 : c;
            uint U(int s) => Math.Min(255u, (((c >> s) & 0xFF) * 255 + a / 2) / a) << s;
            return (a << 24) | U(16) | U(8) | U(0);
        }

        static uint Premultiplica(uint c)
        {
            uint a = c >> 24;
            if (a == 255) return c;
            uint P(int s) => ((((c >> s) & 0xFF) * a + 127) / 255) << s;
            return (a << 24) | P(16) | P(8) | P(0);
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas sk;
        /// <summary>
        /// Accepts any bitmap; Android throws IllegalStateException when an immutable bitmap is
        /// passed to the Canvas constructor.
        /// </summary>
        public Canvas(Bitmap bitmap) { sk = new SKCanvas(bitmap.Sk); }

        public void DrawColor(Color color) => sk.DrawColor(color.Sk, SKBlendMode.SrcOver);

        public void DrawText(string text, float x, float y, Paint paint)
        {
            using var f = paint.Fonte();
            sk.DrawText(text, x, y, SKTextAlign.Left, f, paint.Sk);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            sk.DrawBitmap(bitmap.Sk, left, top, new SKSamplingOptions(SKFilterMode.Nearest), paint?.Sk);
        }
    }

    public static class BitmapFactory
    {
        // null when the data is no image, as on Android. EXIF orientation is not applied.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            // A bad offset or length throws ArgumentOutOfRangeException from the span here, where
            // Android throws ArrayIndexOutOfBoundsException.
            using var dados = SKData.CreateCopy(new ReadOnlySpan<byte>(data, offset, length));
            using var codec = SKCodec.Create(dados);
            if (codec == null) return null;
            var sk = SKBitmap.Decode(codec, Bitmap.Info(codec.Info.Width, codec.Info.Height));
            return sk == null ? null : new Bitmap(sk);
        }

        public static Bitmap DecodeStream(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            return DecodeByteArray(ms.GetBuffer(), 0, (int)ms.Length);
        }
    }
}
