using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// A coloured line segment between two image points, the unit every debug overlay is drawn in.
    /// </summary>
    public class LineDrawable : IOcrDrawable
    {
        public enum ColorType
        {
            Red,
            Green,
            Blue
        }

        public readonly PageImage.Point Start;
        public readonly PageImage.Point End;
        public readonly ColorType Color;

        public LineDrawable(PageImage.Point start, PageImage.Point end, ColorType color)
        {
            Start = start;
            End = end;
            Color = color;
        }

        public LineDrawable(int x1, int y1, int x2, int y2, ColorType color) : this(new PageImage.Point(x1, y1), new PageImage.Point(x2, y2), color) { }

        public List<LineDrawable> Draw()
        {
            return new List<LineDrawable> { this };
        }
    }
}
