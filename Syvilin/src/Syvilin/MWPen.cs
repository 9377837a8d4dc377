/*
 * Holds the color and stroke width that MWGraphics reads to draw lines, arcs, curves and outlines.
 * Width defaults to 1, and Brush stays null unless a brush constructor is used.
 */
namespace Syvilin
{
    public class MWPen
    {
        private MWColor _Color;
        private MWSolidBrush _Brush;
        private float _Width = 1.0f;

        public MWColor Color
        {
            get {return _Color;}
            set {_Color = value;}
        }
        public MWSolidBrush Brush
        {
            get { return _Brush; }
            set { _Brush = value; }
        }
        public float Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        public MWPen(MWColor pColor)
        {
            _Color = pColor;
        }
        public MWPen(MWColor pColor, float pWidth)
        {
            _Color = pColor;
            _Width = pWidth;
        }
        /// <summary>
        /// The pen shares the brush's MWColor instance, so changing its R, G or B shows in both.
        /// Assigning the brush a new Color does not update the pen.
        /// </summary>
        public MWPen(MWSolidBrush pBrush, float pWidth)
        {
            _Brush = pBrush;
            _Color = pBrush.Color;
            _Width = pWidth;
        }
        public MWPen(MWHatchBrush pBrush, float pWidth)
        {
            MWSolidBrush brush = new MWSolidBrush(pBrush.ForeColor);
            _Brush = brush;
            _Color = pBrush.ForeColor;
            _Width = pWidth;
        }
    }
}
