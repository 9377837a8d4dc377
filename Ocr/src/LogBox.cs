using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// The letters l, o, g with the base written as a subscript after them. Written as the three
    /// letters, then startSubscript base endSubscript when a base is present.
    /// </summary>
    public class LogBox : Box
    {
        public readonly Box[] LogBoxes;
        public readonly ExpressionBox Subscript;

        public LogBox(Box[] logLetters, ExpressionBox subscript) : base(UnionBounds(logLetters.Concat(new Box[] { subscript }).ToArray()))
        {
            LogBoxes = logLetters;
            Subscript = subscript;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return LogBoxes.SelectMany(box => box).Concat(Subscript).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            foreach (var item in LogBoxes.SelectMany(box => box.EnumerateNeighborFormat()))
            {
                yield return item;
            }
            if (Subscript.Any())
            {
                yield return new Marker(Marker.StartSubscript, Subscript.Left, this);
                foreach (var item in Subscript.EnumerateNeighborFormat())
                {
                    yield return item;
                }
                yield return new Marker(Marker.EndSubscript, Subscript.Right, this);
            }
        }
    }
}
