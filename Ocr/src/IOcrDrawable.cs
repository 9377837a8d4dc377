using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// Interface that determines if this can be drawn
    /// </summary>
    public interface IOcrDrawable
    {
        /// <summary>
        /// Returns the line segments that make up this item.
        /// </summary>
        List<LineDrawable> Draw();
    }
}
