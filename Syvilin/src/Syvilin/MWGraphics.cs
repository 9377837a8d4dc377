/*
 * Draws text, lines, shapes, paths and bitmaps onto an Android canvas, usually one bound to an
 * MWBitmap's pixels. Each draw call builds its own anti-aliased Paint from the pen's or brush's
 * RGB color at full opacity, so no paint state carries over between calls. Coordinates are canvas
 * pixels with y growing downward. TranslateCoords and TranslateYCoord flip y against the stored
 * Height for callers that work with y growing upward. MeasureString sizes text with the same
 * monospace typeface that DrawString uses.
 */
using System;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace Syvilin
{
    public class MWGraphics
    {
        private Canvas _Graphics;
        private MWBitmap _Bitmap;
        private float _Width;
        private float _Height;
        private MWSmoothingMode _SmoothingMode;

        public Canvas Graphics
        {
            get {return _Graphics;}
            set {_Graphics = value;}
        }
        public MWBitmap Bitmap
        {
            get { return _Bitmap; }
            set { _Bitmap = value; }
        }
        public float Width
        {
            get {return _Width;}
            set {_Width = value;}
       
        }
        public float Height
        {
            get {return _Height;}
            set {_Height = value;}
        }
        public MWSmoothingMode SmoothingMode
        {
            set {_SmoothingMode = value;}
        }

        /// <summary>
        /// Creates a canvas with no bitmap attached and leaves Bitmap null, so Width and Height
        /// come only from the arguments.
        /// </summary>
        public MWGraphics(float pWidth, float pHeight)
        {
            _Graphics = new Canvas();
            _Graphics.DrawColor(Color.White);
            _Width = pWidth;
            _Height = pHeight;
        }
        /// <summary>
        /// Canvas requires a mutable bitmap, which the sized MWBitmap constructors and Clone
        /// provide. Painting white erases whatever the bitmap held, so wrapping an existing image
        /// clears it.
        /// </summary>
        public MWGraphics(MWBitmap pBitmap)
        {
            _Graphics = new Canvas(pBitmap.Bitmap);
            _Graphics.SetBitmap(pBitmap.Bitmap);
            _Graphics.DrawColor(Color.White);
            _Bitmap = pBitmap;
            _Width = pBitmap.Width;
            _Height = pBitmap.Height;
        }
        /// <summary>
        /// pY is the text baseline, so descenders fall below it and most glyphs rise above it.
        /// TextSize is in pixels.
        /// </summary>
        public void DrawString(string pString, MWFont pFont, MWSolidBrush pBrush, float pX, float pY)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pBrush.Color.R, pBrush.Color.G, pBrush.Color.B);
            paint.SetTypeface(Typeface.Monospace);
            paint.TextSize = pFont.Size;
            _Graphics.DrawText(pString, pX, pY, paint);
        }
        /// <summary>
        /// A paint width of 0 gives Android's one-pixel hairline, and other widths are centered on
        /// the line.
        /// </summary>
        public void DrawLine(MWPen pPen, float pX1, float pY1, float pX2, float pY2)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
            paint.StrokeWidth = pPen.Width;
            _Graphics.DrawLine(pX1, pY1, pX2, pY2, paint);
        }
        public void DrawLine(MWPen pPen, MWPointF pPoint1, MWPointF pPoint2)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
            paint.StrokeWidth = pPen.Width;
            _Graphics.DrawLine(pPoint1.X, pPoint1.Y, pPoint2.X, pPoint2.Y, paint);
        }
        public void DrawLine(MWPen pPen, MWPoint pPoint1, MWPoint pPoint2)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
            paint.StrokeWidth = pPen.Width;
            _Graphics.DrawLine(pPoint1.X, pPoint1.Y, pPoint2.X, pPoint2.Y, paint);
        }
        /// <summary>
        /// The arc follows the ellipse inscribed in the rectangle at pX, pY. Angles are in degrees,
        /// with 0 pointing along +x and positive sweeps turning clockwise on the y-down canvas.
        /// useCenter is false, so no radii are drawn to the center.
        /// </summary>
        public void DrawArc(MWPen pPen, float pX, float pY, float pWidth, float pHeight, float pStartAngle, float pSweepAngle)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
            paint.StrokeWidth = pPen.Width;
            _Graphics.DrawArc(new RectF(pX, pY, pX + pWidth, pY + pHeight), pStartAngle, pSweepAngle, false, paint);
        }
        /// <summary>
        /// The stroke is centered on the outline, so a width-4 pen extends 2 pixels outside the
        /// rectangle.
        /// </summary>
        public void DrawEllipse(MWPen pPen, float pX, float pY, float pWidth, float pHeight)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = pPen.Width;
            _Graphics.DrawOval(new RectF(pX, pY, pX + pWidth, pY + pHeight), paint);
        }
        /// <summary>
        /// Fill style covers only the inside of the inscribed oval, so no stroke width is needed.
        /// </summary>
        public void FillEllipse(MWSolidBrush pBrush, float pX, float pY, float pWidth, float pHeight)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pBrush.Color.R, pBrush.Color.G, pBrush.Color.B);
            paint.SetStyle(Paint.Style.Fill);
            _Graphics.DrawOval(new RectF(pX, pY, pX + pWidth, pY + pHeight), paint);
        }
        /// <summary>
        /// Width and height become the right and bottom edges: pX 10 with pWidth 20 gives a right
        /// edge of 30.
        /// </summary>
        public void DrawRectangle(MWPen pPen, float pX, float pY, float pWidth, float pHeight)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = pPen.Width;
            _Graphics.DrawRect(pX, pY, pX + pWidth, pY + pHeight, paint);
        }
        public void FillRectangle(MWSolidBrush pBrush, float pX, float pY, float pWidth, float pHeight)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pBrush.Color.R, pBrush.Color.G, pBrush.Color.B);
            paint.SetStyle(Paint.Style.Fill);
            _Graphics.DrawRect(pX, pY, pX + pWidth, pY + pHeight, paint);
        }
        public void DrawBezier(MWPen pPen, float pX1, float PY1, float pX2, float PY2,
        float pX3, float pY3, float pX4, float pY4)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
            paint.StrokeWidth = pPen.Width;
            // A cubic curve from point 1 to point 4, with points 2 and 3 as control points.
            paint.SetStyle(Paint.Style.Stroke);
            Path path = new Path();
            path.MoveTo(pX1, PY1);
            path.CubicTo(pX2, PY2, pX3, pY3, pX4, pY4);
            _Graphics.DrawPath(path, paint);
        }
        /// <summary>
        /// Consecutive points are joined by straight segments, not a smoothed curve. An empty array
        /// draws nothing, a single point draws a dot whose size follows the pen width, and a null
        /// array throws when Length is read.
        /// </summary>
        public void DrawCurve(MWPen pPen, MWPointF[] pPoints)
        {
            if (pPoints.Length > 0)
            {
                Paint paint = new Paint();
                paint.AntiAlias = true;
                paint.Color = Color.Rgb(pPen.Color.R, pPen.Color.G, pPen.Color.B);
                paint.SetStyle(Paint.Style.Stroke);
                paint.StrokeWidth = pPen.Width;

                if (pPoints.Length > 1)
                {
                    Path path = new Path();
                    path.MoveTo(pPoints[0].X, pPoints[0].Y);
                    for (int i = 1; i < pPoints.Length; i++)
                    {
                        path.LineTo(pPoints[i].X, pPoints[i].Y);
                    }

                    _Graphics.DrawPath(path, paint);
                }
                else if (pPoints.Length == 1)
                {
                   _Graphics.DrawPoint(pPoints[0].X, pPoints[0].Y, paint);
                }
            }
        }
        /// <summary>
        /// A null source rectangle takes the whole bitmap and scales it to fill the destination.
        /// Callers holding an MWBitmap pass its Bitmap.
        /// </summary>
        public void DrawImage(Bitmap pBitmap, float pX, float pY, float pWidth, float pHeight)
        {
            Paint paint = new Paint();
            paint.AntiAlias = true;
            _Graphics.DrawBitmap(pBitmap, (Rect)null, new RectF(pX, pY, pX + pWidth, pY + pHeight), paint);
        }
        /// <summary>
        /// Flips y against the stored height: with Height 200, a point at y 50 maps to 150.
        /// Applying the flip twice returns the original point.
        /// </summary>
        public MWPointF TranslateCoords(MWPointF Point)
        {
            return new MWPointF(Point.X, (_Height - Point.Y));
        }
        public float TranslateYCoord(float Y)
        {
            return (_Height - Y);
        }
        /// <summary>
        /// GetTextBounds measures the drawn glyph area rather than the advance width, and then 2
        /// pixels of width and 4 of height are added. With bounds left 1, right 41, top -12 and
        /// bottom 3, the result is 42 by 19.
        /// </summary>
        public MWDimensions MeasureString(string pString, MWFont pFont)
        {
            Paint paint = new Paint();
            paint.SetTypeface(Typeface.Monospace);
            paint.TextSize = pFont.Size;
            Rect bounds = new Rect();
            paint.GetTextBounds(pString, 0, pString.Length, bounds);
            int width = Math.Abs(bounds.Right - bounds.Left) + 2;
            int height = Math.Abs(bounds.Bottom - bounds.Top) + 4;
            return new MWDimensions(width, height);
        }
        public MWDimensions MeasureString(string pString, MWFont pFont, int pWidth, MWStringFormat pFormat)
        {
            Paint paint = new Paint();
            paint.SetTypeface(Typeface.Monospace);
            paint.TextSize = pFont.Size;
            Rect bounds = new Rect();
            paint.GetTextBounds(pString, 0, pString.Length, bounds);
            int width = Math.Abs(bounds.Right - bounds.Left) + 2;
            int height = Math.Abs(bounds.Bottom - bounds.Top) + 4;
            return new MWDimensions(width, height);
        }
        public void Dispose()
        {}
    }
}
