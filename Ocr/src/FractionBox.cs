/*
 * Splits a character group around a chosen horizontal line into a numerator expression (components
 * wholly above the line) and a denominator expression (wholly below). It keeps the line in a list
 * so that later merges can gather several bars. Enumeration yields the numerator, then the lines,
 * then the denominator, while the neighbor format wraps the two expressions in start, delimiter
 * and end fraction markers.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Ocr.Graph;
using Node = Ocr.Graph.Node;


namespace Ocr
{
    public class FractionBox : Box
    {
        public readonly ExpressionBox Numerator,
                                      Denominator;
        private List<ConnectedComponentBox> _lines;
        public readonly Box LineBox;

        /// <summary>
        /// The bounds are copied from the whole character group, so they already cover the line and
        /// both sides.
        /// </summary>
        public FractionBox(CharacterBox mBox, ConnectedComponentBox line, int charScale) : base(mBox.Left, mBox.Top, mBox.Right, mBox.Bottom)
        {
            Numerator = new ExpressionBox();
            Denominator = new ExpressionBox();
            _lines = new List<ConnectedComponentBox>(line);

            foreach (var box in mBox)	//sort the CCs by which side of the line they are on
            {
                if (box == line)	//don't need to check the line
                {
                    continue;
                }

                // The comparisons are strict, so a component other than the line that touches or
                // overlaps the line's vertical span goes into neither expression.
                if (box.Bottom < line.Top)
                {
                    Numerator.Add(box);
                }
                else if (box.Top > line.Bottom)
                {
                    Denominator.Add(box);
                }
            }

            LineBox = line;
        }

        /// <summary>
        /// Builds a fresh expression from the stored lines on each call, so it includes every line
        /// gathered by MergeWith.
        /// </summary>
        public ExpressionBox GetLineBox()
        {
            ExpressionBox callMeBox = new ExpressionBox();

            foreach (var line in _lines)
            {
                callMeBox.Add(line);
            }

            return callMeBox;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator()
        {
            return Numerator.Concat(_lines).Concat(Denominator).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat()
        {
            // The start and end markers carry this box's left and right edges as positions; the
            // delimiter carries none but points at the line box so later stages can reach the bar.
            yield return new Marker(Marker.StartFraction, Left, this);
            foreach (var marker in Numerator.EnumerateNeighborFormat())
            {
                yield return marker;
            }

            yield return new Marker(Marker.DelimFraction, null, LineBox);
            foreach (var marker in Denominator.EnumerateNeighborFormat())
            {
                yield return marker;
            }

            yield return new Marker(Marker.EndFraction, Right, this);
        }

        public void MergeWith(FractionBox fBox)
        {
            // The merged bounds are the union of both boxes; for example, horizontal spans 10..40
            // and 30..70 give 10..70.
            Left = Math.Min(Left, fBox.Left);
            Top = Math.Min(Top, fBox.Top);
            Right = Math.Max(Right, fBox.Right);
            Bottom = Math.Max(Bottom, fBox.Bottom);

            foreach (var box in fBox.Numerator)
            {
                Numerator.AddBox(box);
            }

            foreach (var box in fBox.Denominator)
            {
                Denominator.AddBox(box);
            }

            foreach (var line in fBox._lines) //since typically only one element in the _lines list, may be better to just do Add rather than AddRange to prevent the copying of all this memory
            {
                _lines.Add(line);
            }
        }
    }
}
