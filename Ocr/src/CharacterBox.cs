using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr
{
    /// <summary>
    /// A group of connected components treated as one character. Its bounds are the union of all
    /// added components.
    /// </summary>
    public class CharacterBox : Box
    {
        /// <summary>
        /// Keyed by Left, so enumeration runs left to right. Components that share a Left value
        /// stay in insertion order.
        /// </summary>
        private SortedDictionary<int, List<ConnectedComponentBox>> _boxes = new SortedDictionary<int, List<ConnectedComponentBox>>();

        public CharacterBox() : base(0, 0, 0, 0) { }

        public void Add(ConnectedComponentBox box)
        {
            // The first component sets the bounds outright because the base box starts at
            // (0,0,0,0). A Min/Max against zero would wrongly stretch the box to the origin.
            if (!_boxes.Any())
            {
                Top = box.Top;
                Bottom = box.Bottom;
                Left = box.Left;
                Right = box.Right;
            }
            else
            {
                Top = Math.Min(Top, box.Top);
                Bottom = Math.Max(Bottom, box.Bottom);
                Left = Math.Min(Left, box.Left);
                Right = Math.Max(Right, box.Right);
            }

            List<ConnectedComponentBox> boxes;
            if (!_boxes.TryGetValue(box.Left, out boxes))
            {
                boxes = new List<ConnectedComponentBox>();
                _boxes.Add(box.Left, boxes);
            }
            boxes.Add(box);
        }

        /// <summary>
        /// Unions another box's components into this one and grows the bounds to match.
        /// </summary>
        public void MergeWith(Box box)
        {
            foreach (var b in box)
            {
                Add(b);
            }
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return _boxes.SelectMany(kvp => kvp.Value).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return this;
        }

        /// <summary>
        /// Tries each horizontal line in turn. The first line that passes decides the result, and
        /// null means no line qualifies.
        /// </summary>
        public Box TryMakeFractionOrDivision(int charScale)
        {
            foreach (var line in this.Where(x => x.Type == ConnectedComponentBox.CcType.HorizontalLine))
            {
                // With charScale 20 and a line 80 wide, a group up to 100 wide is allowed. A wider
                // group means the line cannot be a bar spanning it.
                if (Width() > line.Width() + charScale) //if the group is wider than the line (plus a character), the line cannot span it, so skip it
                {
                    continue;
                }

                var above = this.Where(x => x.Bottom < line.Top).ToList();
                var below = this.Where(x => x.Top > line.Bottom).ToList();

                if (!above.Any() || !below.Any())   //check that there are CCs on both sides of the horizontal line
                {
                    continue;
                }

                // The division test runs before the fraction test. A dot above and a dot below
                // would otherwise be read as a one-dot-over-one-dot fraction.
                if (above.Count() == 1 && above.First().IsDotOrComma() && below.Count() == 1 && below.First().IsDotOrComma())   //check if this group is a division sign (a dot above and below the line)
                {
                    return new DivisionBox(this, line, above.First(), below.First());
                }

                // Lines alone on either side do not count, so stacked rules are not taken for a
                // fraction.
                if (above.Any(x => x.Type != ConnectedComponentBox.CcType.HorizontalLine) && below.Any(x => x.Type != ConnectedComponentBox.CcType.HorizontalLine)) //both sides need at least one connected component that is not a horizontal line for this to be a fraction bar
                {
                    return new FractionBox(this, line, charScale);
                }
            }

            //no appropriate lines were found (either because there were no lines or because of the size/general other constraints), so return null
            return null;
        }

        public RadicalBox TryMakeRadical(int charScale)
        {
            // Both width and height must exceed one character scale.
            if (Width() <= charScale || Height() <= charScale)  //if the box is smaller than the width of a character, it's not a radical
            {
                return null;
            }

            // The root sign must span almost the whole group, within half a character. For a group
            // 100 wide with charScale 20, the sign must be wider than 90.
            var radical = this.FirstOrDefault(x => x.Width() + charScale/2 > Width() && x.Type == ConnectedComponentBox.CcType.Radical);
            if (radical == null)
            {
                return null;
            }

            var radicalExpr = new ExpressionBox();
            var contentExpr = new ExpressionBox();
            foreach (var box in this)
            {
                if (box == radical)
                {
                    continue;
                }

                // Components starting within one character of the left edge count as the index
                // written in front of the root sign. Everything else is the radicand.
                if (box.Left < Left + charScale)
                {
                    radicalExpr.Add(box);
                }
                else
                {
                    contentExpr.Add(box);
                }
            }

            // A root sign with nothing under it is not accepted as a radical.
            if (!contentExpr.Any())
            {
                return null;
            }

            return new RadicalBox(radicalExpr, radical, contentExpr);
        }

        //will partition the ccs in this boxes on the horizontal line given (note: line will be between y-1 and y/bottom-1 and top). used for system.
        //null if not partitionable
        public Tuple<HashSet<ConnectedComponentBox>, HashSet<ConnectedComponentBox>> PartitionOnHorzLine(int y)
        {
            // A component is placed on top if its Bottom is at most y, and on the bottom if its
            // Top is at least y. A component that straddles y makes the split fail.
            HashSet<ConnectedComponentBox> top = new HashSet<ConnectedComponentBox>(),
                                           bottom = new HashSet<ConnectedComponentBox>();

            foreach (var box in this)
            {
                if (box.Bottom <= y)
                {
                    top.Add(box);
                }
                else if (y <= box.Top)
                {
                    bottom.Add(box);
                }
                else
                {
                    return null;
                }
            }

            return Tuple.Create(top, bottom);
        }
    }
}
