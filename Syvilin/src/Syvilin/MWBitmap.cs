/*
 * Wraps an Android bitmap with a float width and height that MWGraphics reads to size its drawing.
 * The sized constructors allocate a new ARGB 8888 bitmap, and the other constructor wraps a given
 * bitmap and copies its pixel size. Clone copies the pixels into a new mutable bitmap.
 */
using System.IO;
using Android.Graphics;

namespace Syvilin
{
    public class MWBitmap
    {
        private Bitmap _Bitmap;
        private float _Width;
        private float _Height;

        /// <summary>
        /// Setting Bitmap leaves Width and Height as they were, because they are read from a bitmap
        /// only in the constructors.
        /// </summary>
        public Bitmap Bitmap
        {
            get {return _Bitmap;}
            set {_Bitmap = value;}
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

        public MWBitmap(Bitmap pBitmap)
        {
            _Bitmap = pBitmap;
            _Width = _Bitmap.Width;
            _Height = _Bitmap.Height;
        }
        public MWBitmap(int pWidth, int pHeight)
        {
            _Bitmap = Android.Graphics.Bitmap.CreateBitmap(pWidth, pHeight, Bitmap.Config.Argb8888);
            _Width = pWidth;
            _Height = pHeight;
        }
        public MWBitmap(int pWidth, int pHeight, MWPixelFormat pFormat)
        {
            _Bitmap = Android.Graphics.Bitmap.CreateBitmap(pWidth, pHeight, Bitmap.Config.Argb8888);
            _Width = pWidth;
            _Height = pHeight;
        }
        public void Save(string pFilename, MWImageFormat pImageFormat)
        {}
        public void Save(ref MemoryStream stream)
        {
            // Compress leaves the stream positioned after the PNG data, so a caller must rewind it
            // before reading it back.
            _Bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
        }

        public MWBitmap Clone()
        {
            return new MWBitmap(_Bitmap.Copy(_Bitmap.GetConfig(), true));
        }
        public void Dispose()
        {}
    }
}
