// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables (Android cannot run
// here): only the members this app calls. A Bitmap holds the encoded bytes it was read from and
// its size (read from a PNG header); scaling changes the size only, Compress writes the bytes.
using System;
using System.IO;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        readonly byte[] data;
        internal Bitmap(byte[] data, int width, int height) { this.data = data; Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var sx = m?.ScaleX ?? 1f;
            var sy = m?.ScaleY ?? 1f;
            // Unlike Android, which crops the x, y, width, height region and resamples its pixels,
            // this keeps the source's encoded bytes and ignores x, y and filter; only the reported
            // size is scaled.
            return new Bitmap(source.data, (int)Math.Round(width * sx), (int)Math.Round(height * sy));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // Android encodes the pixels in the given format and quality; this stub writes the
            // bytes the bitmap was read from, ignoring both.
            stream.Write(data, 0, data.Length);
            return true;
        }

        public enum CompressFormat { Jpeg, Png, Webp }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
        }

        /// <summary>Null when the file is missing, or when only the bounds were asked for.</summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            // Android also fills the options' out-size fields when only bounds are asked for; this
            // stub fills nothing.
            if (!File.Exists(pathName) || opts?.InJustDecodeBounds == true)
                return null;
            var bytes = File.ReadAllBytes(pathName);
            var bmp = DecodeByteArray(bytes, 0, bytes.Length);
            var sample = Math.Max(1, opts?.InSampleSize ?? 1);
            return sample == 1 ? bmp : new Bitmap(bytes, bmp.Width / sample, bmp.Height / sample);
        }

        /// <summary>Size from a PNG header; other formats decode with size 0x0.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            int w = 0, h = 0;
            if (length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P' && bytes[2] == (byte)'N' && bytes[3] == (byte)'G')
            {
                w = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                h = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
            return new Bitmap(bytes, w, h);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal float ScaleX = 1f, ScaleY = 1f;
        public bool PostScale(float sx, float sy) { ScaleX *= sx; ScaleY *= sy; return true; }
    }

    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public static Color Transparent => new Color(0);

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            // Android also accepts some color names; this stub throws for them.
            if (colorString == null || colorString.Length < 7 || colorString[0] != '#')
                throw new ArgumentException("Unknown color " + colorString);
            var v = Convert.ToUInt32(colorString.Substring(1), 16);
            if (colorString.Length == 7) v |= 0xFF000000;
            else if (colorString.Length != 9) throw new ArgumentException("Unknown color " + colorString);
            return new Color(unchecked((int)v));
        }

        public int ToArgb() => argb;
        public static implicit operator int(Color color) => color.argb;
        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
        public int Width() => Right - Left;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Android.Graphics.Rect Bounds { get; set; } = new Android.Graphics.Rect(0, 0, 0, 0);
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Graphics.Bitmap bitmap)
        {
            Bitmap = bitmap;
            Bounds = new Android.Graphics.Rect(0, 0, bitmap?.Width ?? 0, bitmap?.Height ?? 0);
        }
        public Android.Graphics.Bitmap Bitmap { get; }
    }
}
