/*
 * Holds an opaque RGB color as three ints with no alpha channel, and MWGraphics turns it into
 * Android paint colors at full opacity. The named colors build a new instance on each read, so
 * changing the R, G or B of one never alters the next caller's copy.
 */
using Android.Graphics;

namespace Syvilin
{
    public class MWColor
    {
        private int _R = 0;
        private int _G = 0;
        private int _B = 0;

        public static MWColor Black
        {
            get{return new MWColor(0,0,0);}
        }
        public static MWColor White
        {
            get {return new MWColor(255,255,255);}
        }
        public static MWColor Gray
        {
            get {return new MWColor(128,128,128);}
        }
        public static MWColor Red
        {
            get { return new MWColor(255, 0, 0);}
        }

        public int R
        {
            get {return _R;}
            set {_R = value;}
        }
        public int G
        {
            get {return _G;}
            set {_G = value;}
        }
        public int B
        {
            get {return _B;}
            set {_B = value;}
        }

        public MWColor()
        {}
        public MWColor(int pRed, int pGreen, int pBlue)
        {
            _R = pRed;
            _G = pGreen;
            _B = pBlue;
        }
        public MWColor(int pColor)
        {}

        public static MWColor FromArgb(int pRed, int pGreen, int pBlue)
        {
            return new MWColor(pRed, pGreen, pBlue);
        }
        public static MWColor FromArgb(int pColor)
        {
            return new MWColor(pColor);
        }

        /// <summary>
        /// Android's three-component Color sets alpha to 255, so White packs to 0xFFFFFFFF, which
        /// is -1 as an int, and Red packs to -65536. The components are not clamped here.
        /// </summary>
        public int ToArgb()
        {
            Color color = new Color(_R, _G, _B);
            return color.ToArgb();
        }
    }
}
