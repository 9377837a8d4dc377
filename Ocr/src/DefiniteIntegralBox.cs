using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// An integral sign with limits at its right: the lower limit below the sign's middle, the
    /// upper limit above it. Written as the sign, then startLowerLimit lower delimLimit upper
    /// endUpperLimit.
    /// </summary>
    public class DefiniteIntegralBox : Box
    {
        public readonly Box IntegralSign;
        public readonly ExpressionBox LowerLimitBox;
        public readonly ExpressionBox UpperLimitBox;

        /// <param name="lowerLimit">The boxes below the middle of the sign (larger y).</param>
        /// <param name="upperLimit">The boxes above the middle of the sign (smaller y).</param>
        public DefiniteIntegralBox(Box integralSign, ExpressionBox lowerLimit, ExpressionBox upperLimit) : base(UnionBounds(integralSign, lowerLimit, upperLimit))
        {
            IntegralSign = integralSign;
            LowerLimitBox = lowerLimit;
            UpperLimitBox = upperLimit;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return IntegralSign.Concat(LowerLimitBox).Concat(UpperLimitBox).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            foreach (var item in IntegralSign.EnumerateNeighborFormat())
            {
                yield return item;
            }
            yield return new Marker(Marker.StartLowerLimit, IntegralSign.Right, this);
            foreach (var item in LowerLimitBox.EnumerateNeighborFormat())
            {
                yield return item;
            }
            yield return new Marker(Marker.DelimLimit, null, this);
            foreach (var item in UpperLimitBox.EnumerateNeighborFormat())
            {
                yield return item;
            }
            yield return new Marker(Marker.EndUpperLimit, Right, this);
        }
    }
}
