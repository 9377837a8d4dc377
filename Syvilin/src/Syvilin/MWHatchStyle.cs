/*
 * Holds a hatch style with a fore color and a back color. In the shown code only MWPen reads it,
 * and MWPen takes ForeColor alone as a solid color.
 */
using Android.Graphics;

namespace Syvilin
{
    public class MWHatchBrush
    {
        private MWHatchStyle _Style;
        private MWColor _ForeColor;
        private MWColor _BackColor;

        public MWHatchStyle Style
        {
            get {return _Style;}
            set {_Style = value;}
        }
        public MWColor ForeColor
        {
            get {return _ForeColor;}
            set {_ForeColor = value;}
        }
        public MWColor BackColor
        {
            get {return _BackColor;}
            set {_BackColor = value;}
        }

        /// <summary>
        /// The back color comes before the fore color in the arguments, so swapping them changes
        /// the color a pen built from this brush draws with.
        /// </summary>
        public MWHatchBrush(MWHatchStyle pStyle, MWColor pBackColor, MWColor pForeColor)
        {
            _Style = pStyle;
            ForeColor = pForeColor;
            _BackColor = pBackColor;
        }
    }
    public enum MWHatchStyle
    {
        LargeCheckerBoard,
        Horizontal,
    }
}
