/*
 * Holds one color, whose RGB MWGraphics uses at full opacity to fill shapes and draw text.
 */
using Android.Graphics;

namespace Syvilin
{
    public class MWSolidBrush
    {
        private MWColor _Color;

        public MWColor Color
        {
            get {return _Color;}
            set {_Color = value;}
        }

        public MWSolidBrush(MWColor pColor)
        {
            _Color = pColor;
        }
    }
}
