/*
 * These tests build boxes from solid pixel rectangles and check how the layout boxes turn into
 * labels. NeighborFormatParser then renders the token sequence of those labels as AsciiMath.
 * Component makes a connected component, has it detect its type, and can force a character label
 * on it. Parse wraps a box's labels in the start and end markers the parser expects.
 */
using System.Collections.Generic;
using System.Linq;
using Ocr.Parser;
using Xunit;

namespace Ocr.Tests
{
    public class BoxTests
    {
        /// <summary>
        /// Both corners are inclusive, so (12, 0, 15, 3) fills a 4 by 4 block of 16 points.
        /// </summary>
        private static ConnectedComponentBox Component(int left, int top, int right, int bottom, string label = null)
        {
            var points = new HashSet<PageImage.Point>();
            for (int y = top; y <= bottom; y++)
                for (int x = left; x <= right; x++)
                    points.Add(new PageImage.Point(x, y));
            var component = new ConnectedComponentBox(points);
            component.DetectAndSetType(20);
            // A component given no label keeps the type it detected for itself, which is how the
            // bars are used below.
            if (label != null) component.ForceCharacter(label);
            return component;
        }

        private static string Parse(Box box)
        {
            var labels = box.EnumerateNeighborFormat().Select(item => item.GetLabel());
            return NeighborFormatParser.AsciiMath("startExpression " + string.Join(" ", labels) + " endExpression");
        }

        [Fact]
        public void DotsAroundABarAreDivisionAndMarksAreAFraction()
        {
            // Two 4 by 4 dots sit above and below an unlabelled bar 28 pixels wide, and the test
            // expects a DivisionBox labelled ÷.
            var division = new CharacterBox { Component(12, 0, 15, 3, "."), Component(0, 8, 27, 10), Component(12, 15, 15, 18, ".") };
            Assert.Equal("÷", Assert.IsType<DivisionBox>(division.TryMakeFractionOrDivision(20)).GetLabel());

            // The same bar with a labelled 3 above it and a 4 below it makes a FractionBox rather
            // than a division.
            var fraction = new CharacterBox { Component(10, 0, 19, 15, "3"), Component(0, 20, 29, 22), Component(10, 27, 19, 42, "4") };
            var fractionBox = Assert.IsType<FractionBox>(fraction.TryMakeFractionOrDivision(20));
            Assert.Equal("{3}/{4}", Parse(fractionBox));
        }

        [Fact]
        public void LimitsAndMatrixCellsComeOutInTheGrammarsOrder()
        {
            ExpressionBox Expression(params ConnectedComponentBox[] components)
            {
                var expression = new ExpressionBox();
                foreach (var component in components) expression.AddBox(component);
                return expression;
            }
            // The arguments are the sign, then the lower limit at the bottom (y 50 to 59), then
            // the upper limit at the top. The expected text puts 0 as the subscript and 1 as the
            // superscript.
            var integral = new DefiniteIntegralBox(Component(0, 0, 9, 59, "∫"), Expression(Component(12, 50, 17, 59, "0")), Expression(Component(12, 0, 17, 9, "1")));
            var withIntegrand = Expression(Component(30, 20, 39, 39, "x"), Component(42, 20, 51, 39, "d"), Component(54, 20, 63, 39, "x"));
            // The integral is added after the integrand, but its sign is the leftmost box, and the
            // output puts it first.
            withIntegrand.AddBox(integral);
            Assert.Equal(@"\int_(0)^(1) xdx", Parse(withIntegrand));

            CharacterBox Cell(int left, int top, string label)
            {
                var cell = new CharacterBox { Component(left, top, left + 9, top + 15) };
                cell.ForceCharacter(label);
                return cell;
            }
            // The cells are nested as rows, then columns, then the character boxes within a cell.
            var rows = new List<List<List<CharacterBox>>>
            {
                new List<List<CharacterBox>> { new List<CharacterBox> { Cell(10, 0, "1") }, new List<CharacterBox> { Cell(40, 0, "2") } },
                new List<List<CharacterBox>> { new List<CharacterBox> { Cell(10, 30, "3") }, new List<CharacterBox> { Cell(40, 30, "4") } }
            };
            // Both brackets span the full height of both rows.
            var matrix = new MatrixBox(Component(0, 0, 4, 45, "["), Component(55, 0, 59, 45, "]"), rows);
            Assert.Equal("[[1,2],[3,4]]", Parse(matrix));
        }
    }
}
