namespace Syvilin
{
    /// <summary>
    /// A whole-pixel position or size, as the layout code returns it (X across, Y down).
    /// </summary>
    public class MWPoint
    {
        public int X;
        public int Y;

        public MWPoint()
        {}
        public MWPoint(int pX, int pY)
        {
            X = pX;
            Y = pY;
        }
    }
    /// <summary>
    /// A point on the drawing surface in float coordinates.
    /// </summary>
    public class MWPointF
    {
        public float X;
        public float Y;

        public MWPointF(float pX, float pY)
        {
            X = pX;
            Y = pY;
        }
    }
    /// <summary>
    /// The measured size of a string.
    /// </summary>
    public class MWDimensions
    {
        public float Width;
        public float Height;

        public MWDimensions(float pWidth, float pHeight)
        {
            Width = pWidth;
            Height = pHeight;
        }
    }
}
// The drawing types are all in Syvilin on this platform, so this namespace, which the layout code
// imports, holds no aliases.
namespace MWAliases
{
}
