// Stand-in for Android.Graphics (Mono.Android), plain: a bitmap keeps its size and the colour
// it is cleared to and writes itself as a valid PNG; the other drawing calls leave no pixels;
// text is measured as a monospace face (0.6 of the text size a character).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = 255;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static Color White
        {
            get { return new Color(255, 255, 255); }
        }

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue);
        }

        public int ToArgb()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }
    }

    public class Bitmap
    {
        public enum Config { Argb8888 }
        public enum CompressFormat { Png }

        readonly Config config;
        internal Color Fill;

        Bitmap(int width, int height, Config config)
        {
            Width = width;
            Height = height;
            this.config = config;
        }

        public int Width { get; }
        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config);
        }

        public Config GetConfig()
        {
            return config;
        }

        /// <summary>
        /// The isMutable argument is ignored; the copy keeps only the size, the new config and the
        /// fill colour.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable)
        {
            return new Bitmap(Width, Height, config) { Fill = Fill };
        }

        /// <summary>Writes the bitmap as an 8-bit RGBA PNG.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The image encoded here is the fill colour on every pixel, because no other drawing
            // call in this stub leaves pixels, whereas Android encodes what was actually drawn.
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + Width * 4];
                for (int x = 0; x < Width; x++)
                {
                    row[1 + x * 4] = Fill.R;
                    row[2 + x * 4] = Fill.G;
                    row[3 + x * 4] = Fill.B;
                    row[4 + x * 4] = Fill.A;
                }
                for (int y = 0; y < Height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, Width);
            WriteInt(header, 4, Height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(stream, "IHDR", header);
            WriteChunk(stream, "IDAT", pixels.ToArray());
            WriteChunk(stream, "IEND", new byte[0]);
            return true;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[12 + data.Length];
            WriteInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(chunk, 8 + data.Length, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
        }

        static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }

    public class Canvas
    {
        Bitmap bitmap;

        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public void SetBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>
        /// This only replaces the fill colour, with no blending, whereas Android composites the
        /// colour over the existing pixels.
        /// </summary>
        public void DrawColor(Color color)
        {
            if (bitmap != null)
            {
                bitmap.Fill = color;
            }
        }

        /// <summary>
        /// These draw nothing, unlike Android, which renders them into the canvas's bitmap.
        /// </summary>
        public void DrawText(string text, float x, float y, Paint paint) { }
        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
        public void DrawLines(float[] pts, Paint paint) { }
        public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { }
        public void DrawOval(RectF oval, Paint paint) { }
        public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
        public void DrawPath(Path path, Paint paint) { }
        public void DrawPoint(float x, float y, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Rect src, RectF dst, Paint paint) { }
    }

    public class Paint
    {
        public enum Style { Fill, Stroke }

        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }
        public float TextSize { get; set; } = 12;

        public Typeface SetTypeface(Typeface typeface)
        {
            // The typeface is returned but not kept; Android's Paint stores it for later text
            // drawing.
            return typeface;
        }

        /// <summary>
        /// The style is dropped here; Android's Paint keeps it and uses it to choose fill or
        /// stroke.
        /// </summary>
        public void SetStyle(Style style)
        {
        }

        /// <summary>
        /// Bounds are a fixed monospace estimate, not measured glyphs as on Android: TextSize 12
        /// over 5 characters gives Right 36, Top -9 and Bottom 3.
        /// </summary>
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = 0;
            bounds.Right = (int)Math.Round(TextSize * 0.6f * (end - start));
            bounds.Top = -(int)Math.Round(TextSize * 0.75f);
            bounds.Bottom = (int)Math.Round(TextSize * 0.25f);
        }
    }

    public class Typeface
    {
        public static readonly Typeface Monospace = new Typeface();
    }

    public class Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public class RectF
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left;
        public float Top;
        public float Right;
        public float Bottom;
    }

    public class Path
    {
        /// <summary>
        /// These record nothing, unlike Android's Path, so a drawn path has no shape.
        /// </summary>
        public void MoveTo(float x, float y) { }
        public void LineTo(float x, float y) { }
        public void CubicTo(float x1, float y1, float x2, float y2, float x3, float y3) { }
    }
}
