/*
 * Describes a font by family name and size. MWGraphics uses only Size, as the text size in pixels,
 * and draws with the monospace typeface whatever the family is.
 */
using Android.Graphics;

namespace Syvilin
{
    public class MWFont
    {
        private string _Name;
        private string _FontFamily;
        private float _Size;
        
        public string Name
        {
            get {return _Name;}
            set {_Name = value;}
        }
        public string FontFamily
        {
            get {return _FontFamily;}
            set {_FontFamily = value;}
        }
        public float Size
        {
            get {return _Size;}
            set {_Size = value;}
        }

        /// <summary>
        /// Name and FontFamily both start as pFamily and can differ later only through their
        /// setters.
        /// </summary>
        public MWFont(string pFamily, float pSize)
        {
            _Name = pFamily;
            _FontFamily = pFamily;
            _Size = pSize;
        }
        /// <summary>
        /// Copies the values from pFont, so later changes to pFont do not reach this font, and
        /// pFont must not be null.
        /// </summary>
        public MWFont(MWFont pFont, MWFontStyle pStyle)
        {
            _Name = pFont.Name;
            _FontFamily = pFont.FontFamily;
            _Size = pFont.Size;
        }
        public MWFont(string pFamily, float pSize, MWFontStyle pStyle)
        {
            _Name = pFamily;
            _FontFamily = pFamily;
            _Size = pSize;
        }
    }
    public enum MWFontStyle
    {
        Bold,
        Italic,
    }
}
