/*
 * Holds one connected group of page pixels, the bounding box derived from them, and a shape class.
 * DetectAndSetType stores DetectType's result, and DetectType also sets the best string and, for
 * lines, the probability dictionary. SplitOnFunction divides the pixels into two new boxes.
 * IsWithinDistanceOf tests pixel-level proximity to another component after first pruning by
 * bounding boxes. As a leaf, the box enumerates only itself, both as a component and as a
 * neighbor-format item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Item1 = System.Tuple<int, int>;

namespace Ocr {
    public class ConnectedComponentBox : Box {
        public enum CcType {
            Unknown,
            HorizontalLine,
            CenterDot,
            Radical
        }

        public HashSet<PageImage.Point> Points;

        public ConnectedComponentBox.CcType Type;

        /// <summary>
        /// Bounds are the minimum and maximum X and Y of the points, so an empty set makes Min
        /// throw; points (3,5) and (7,2) give Left 3, Right 7, Top 2, Bottom 5.
        /// </summary>
        public ConnectedComponentBox(HashSet<PageImage.Point> points) : base(0,0,0,0) {
            Left = points.Select(p => p.X).Min();
            Right = points.Select(p => p.X).Max();
            Top = points.Select(p => p.Y).Min();
            Bottom = points.Select(p => p.Y).Max();
            Points = points;
        }

        public ConnectedComponentBox.CcType DetectAndSetType(int charScale) {
            Type = DetectType(charScale);
            return Type;
        }

        public CcType DetectType(int charScale) {
            double ratio = this.Ratio();
            CcType type = CcType.Unknown;
            // These split the box into a left half and a lower third for the radical test; Left
            // 10, Width 30, Top 0 and Height 30 give 25 and 20.
            int centerX = this.Width()/2 + Left;
            int lowerThirdY = (this.Height()*2)/3 + Top;
            // A line is either very elongated, or has Ratio above 2 while being shorter than
            // charScale and wider than a third of it; with charScale 30, a Bottom - Top of 4 and a
            // Right - Left of 20 qualify that way.
            if (ratio >= 8 || (ratio > 2 && this.Bottom - this.Top < charScale && this.Right - this.Left > charScale/3)) {
                type = ConnectedComponentBox.CcType.HorizontalLine;
                ProbabilityDictionary = new Dictionary<string, double>{{"-", 1}};
                BestString = "-";
            }
            else if ((ratio > 1 && this.Bottom - this.Top > charScale) ||
                     (ratio > 0.5 && this.Bottom - this.Top > charScale*2)) {
                // A shape taller than charScale with Ratio above 1, or taller than twice charScale
                // with Ratio above 0.5, is a radical only if no pixel lies at or past lowerThirdY
                // and at or right of centerX; with the numbers above, a pixel at (30, 25) leaves
                // it Unknown.
                if (this.Points.All(
                    p =>
                        p.Y < lowerThirdY || p.X < centerX)) {
                    type = ConnectedComponentBox.CcType.Radical;
                    BestString = "Radical";
                }
            }
            return type;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator() {
            yield return this;
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat() {
            yield return this;
        }

        /// <summary>
        /// A side with no points comes back null; each new box recomputes its bounds from its own
        /// points and starts with Type Unknown.
        /// </summary>
        public override Tuple<Box, Box> SplitOnFunction(Func<int, int, bool> firstFunc) {
            HashSet<PageImage.Point> firstBoxPoints = new HashSet<PageImage.Point>();
            HashSet<PageImage.Point> secondBoxPoints = new HashSet<PageImage.Point>();

            foreach(PageImage.Point point in Points) {
                if (firstFunc(point.X, point.Y)) {
                    firstBoxPoints.Add(point);
                }
                else {
                    secondBoxPoints.Add(point);
                }
            }

            ConnectedComponentBox firstBox = null;
            ConnectedComponentBox secondBox = null;

            if(firstBoxPoints.Any()) {
                firstBox = new ConnectedComponentBox(firstBoxPoints);
            }
            if(secondBoxPoints.Any()) {
                secondBox = new ConnectedComponentBox(secondBoxPoints);
            }

            return new Tuple<Box, Box>(firstBox, secondBox);
        }

        /// <summary>
        /// True when some pixel of this lies within Euclidean distance maxDist of some pixel of cc.
        /// The early checks reject a gap larger than maxDist on either axis, such as Right 10,
        /// cc.Left 15 and maxDist 3.
        /// </summary>
        public bool IsWithinDistanceOf(ConnectedComponentBox cc, int maxDist, PageImage pi) {
            //Quick check of bounding boxes
            if (Right < cc.Left && cc.Left - Right > maxDist) {
                return false;
            }
            if (Left > cc.Right && Left - cc.Right > maxDist) {
                return false;
            }
            if (Bottom < cc.Top && cc.Top - Bottom > maxDist) {
                return false;
            }
            if (Top > cc.Bottom && Top - cc.Bottom > maxDist) {
                return false;
            }

            //Calculate Intersect of extended bounding boxes
            //If no intersect return immediately
            int maxLeft = Math.Max(Left - maxDist, cc.Left - maxDist);
            int maxTop = Math.Max(Top - maxDist, cc.Top - maxDist);
            int minRight = Math.Min(Right + maxDist, cc.Right + maxDist);
            int minBottom = Math.Min(Bottom + maxDist, cc.Bottom + maxDist);
            // Each extended edge is the tighter of the two real edges moved out by maxDist; if
            // this region is empty, no pixel pair can qualify.
            if (minRight < maxLeft || minBottom < maxTop) {
                return false;
            }

            //compute squared distance to avoid Math.sqrt
            double maxDistSq = maxDist*maxDist;

            // Create list of points of 'this'
            // which reside within the intersection of bounding boxes to save processing time
            // Technically, a point could be farther away from all points in cc, but within the intersection
            // causing false negatives, although they are vanishingly unlikely
            HashSet<Item1> thisPoints = new HashSet<Item1>();
            {
                int sLeft = Math.Max(maxLeft, this.Left);
                int sTop = Math.Max(maxTop, this.Top);
                int sRight = Math.Min(minRight, this.Right);
                int sBottom = Math.Min(minBottom, this.Bottom);

                for (int x = sLeft; x <= sRight; x++) {
                    for (int y = sTop; y <= sBottom; y++) {
                        if (this.Points.Contains(new PageImage.Point(x, y))) {
                            thisPoints.Add(Tuple.Create(x, y));
                        }
                    }
                }
            }

            if(!thisPoints.Any()) {
                return false;
            }

            int boxLeft = Math.Max(maxLeft, cc.Left);
            int boxTop = Math.Max(maxTop, cc.Top);
            int boxRight = Math.Min(minRight, cc.Right);
            int boxBottom = Math.Min(minBottom, cc.Bottom);

            // Each cc pixel in its clipped area is compared with every collected pixel of this,
            // and the first pair in range ends the search.
            for (int x = boxLeft; x <= boxRight; x++) {
                for (int y = boxTop; y <= boxBottom; y++) {
                    if (cc.Points.Contains(new PageImage.Point(x, y))) {
                        //Point is in 'cc'; and is within maxDist of a point in 'this', return true
                        foreach(Item1 p in thisPoints) {
                            int ccX = p.Item1;
                            int ccY = p.Item2;
                            if ((x - ccX)*(x - ccX) + (y - ccY)*(y - ccY) <= maxDistSq) {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
