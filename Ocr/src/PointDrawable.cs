/*
 * Draws a single page point, red by default, as one short diagonal LineDrawable from the point to
 * the pixel one step right and down.
 */
using System.Collections.Generic;

namespace Ocr
{
    class PointDrawable : IOcrDrawable
    {
        public readonly PageImage.Point Point;
        public readonly LineDrawable.ColorType Color;

        public PointDrawable(PageImage.Point point, LineDrawable.ColorType color = LineDrawable.ColorType.Red)
        {
            Point = point;
            Color = color;
        }

        public PointDrawable(int x, int y, LineDrawable.ColorType color = LineDrawable.ColorType.Red) : this(new PageImage.Point(x, y), color) { }

        /// <summary>
        /// For a point at (3, 4), the segment runs to (4, 5).
        /// </summary>
        public List<LineDrawable> Draw()
        {
            return new List<LineDrawable>
                   {
                       new LineDrawable(Point, new PageImage.Point(Point.X + 1, Point.Y + 1), Color)
                   };
        }
    }
}
