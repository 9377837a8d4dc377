/*
 * Draws a rectangle's outline as four LineDrawable segments in one colour: top, right, bottom,
 * then left side. Each segment starts where the previous one ended, so they close the loop. The
 * bounds are used as given, so the lines run through the inclusive corner pixels of a Box.
 */
using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// The outline of a rectangle, drawn as its four sides.
    /// </summary>
    public class BoxDrawable : IOcrDrawable
    {
        public readonly int Left, Top, Right, Bottom;
        public readonly LineDrawable.ColorType Color;

        public BoxDrawable(int left, int top, int right, int bottom, LineDrawable.ColorType color)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            Color = color;
        }

        /// <summary>
        /// The bounds are copied here, so later changes to the Box's public fields do not move this
        /// outline.
        /// </summary>
        public BoxDrawable(Box box, LineDrawable.ColorType color) : this(box.Left, box.Top, box.Right, box.Bottom, color) { }

        public List<LineDrawable> Draw()
        {
            return new List<LineDrawable>
                   {
                       new LineDrawable(Left, Top, Right, Top, Color),
                       new LineDrawable(Right, Top, Right, Bottom, Color),
                       new LineDrawable(Right, Bottom, Left, Bottom, Color),
                       new LineDrawable(Left, Bottom, Left, Top, Color)
                   };
        }
    }
}
