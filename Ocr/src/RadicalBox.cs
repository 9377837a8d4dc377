/*
 * Groups a root sign with its radicand and an optional index. The bounds are the union of the
 * non-empty parts only, so an empty index does not stretch them. Components are enumerated as
 * index, then sign, then radicand.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// A root sign with the radicand under it and an optional index written in front of it.
    /// Written as startRad [index] delimRad radicand endRad.
    /// </summary>
    public class RadicalBox : Box
    {
        public readonly ExpressionBox Index;
        public readonly ExpressionBox Radicand;
        private readonly ConnectedComponentBox _sign;

        public RadicalBox(ExpressionBox index, ConnectedComponentBox sign, ExpressionBox radicand) : base(UnionBounds(index, sign, radicand))
        {
            Index = index;
            _sign = sign;
            Radicand = radicand;
        }

        public Box GetRadical()
        {
            return _sign;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return Index.Concat(_sign).Concat(Radicand).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return new Marker(Marker.StartRadical, Left, this);
            // An empty index yields nothing here, so the tokens go straight from startRad to
            // delimRad.
            foreach (var item in Index.EnumerateNeighborFormat())
            {
                yield return item;
            }
            // This marker gets null and the sign, where the start and end markers get this box's
            // Left or Right and the box itself.
            yield return new Marker(Marker.DelimRadical, null, _sign);
            foreach (var item in Radicand.EnumerateNeighborFormat())
            {
                yield return item;
            }
            yield return new Marker(Marker.EndRadical, Right, this);
        }
    }
}
