/*
 * Lays out polynomial long division on a GridExplanation, arranged as it is written by hand. Row 1
 * holds the divisor, right-aligned to end at column 0, and the dividend, starting at column 1. Row
 * 0 holds the quotient, and each later row is a product or a remainder. Each term takes a sign
 * cell at an odd column followed by its term cell. Each step method reads the newest rows and
 * writes another: DivideByHighest, MultiplyByQuotient, NegateRow, AddPolys, then PullDownDividend
 * while MoreToPull holds.
 */
using Solver.Solver2.Explanations;

using Solver2.Factors;

using System;
using System.Collections.Generic;
using System.Linq;

using Solver.Solver2.Attributes;

using Solver2;
using Solver2.Operators.BinaryOperators;

namespace Solver.Solver2.Explanations
{
    class LongPolyDivision
    {
        /// <summary>
        /// Variable that terms are ordered by and degrees are measured in.
        /// </summary>
        internal Variable Wrt;
        internal GridExplanation Grid = new GridExplanation();

        internal LongPolyDivision(Node dividend, Node divisor, Variable wrt)
        {
            Wrt = wrt;
            // The dividend's first non-negative term gets a blank sign cell rather than a +.
            Grid = PolyToGrid(dividend, Wrt, 1, 1, Grid, true, true);
            Grid = Grid.UnderlineContent(1, true);

            // Inserts a block between the rows that will have left...
            // ...adjusted operators in future row additions.
            Grid = Grid.AddClass(1, 1, "gridCellLeftBorder");

            // With ancorStart false, a two-term divisor starts at column -3, so its sign cells are
            // -3 and -1 and its term cells are -2 and 0.
            Grid = PolyToGrid(divisor, Wrt, 1, 0, Grid, false, true);
        }

        internal GridExplanation GetExplanation()
        {
            return Grid;
        }

        /// <summary>
        /// col is the sign column; the term is the cell to its right, negated when the sign reads
        /// -. A cell that is not a node fails the cast.
        /// </summary>
        internal Node GetTerm(int row, int col)
        {
            var term = ((NodeCell)Grid.Get(row, col+1)).Node;
            if (Grid.Get(row,col).ToString().Equals("-"))
            {
                term = term.Negate();
            }
            return term;
        }

        internal Node GetHighestOrderTermInDividend()
        {
            // This is the newest row, which is the dividend only before the first step and the
            // latest remainder after it.
            var row = Grid.MaxRow();
            var start = Grid.GetRow(row).MinIndex();
            // Clamping to column 1 skips the divisor cells that share row 1 with the dividend.
            start = Math.Max(1,start);

            Node result = GetTerm(row, start);
            // Moves right two columns at a time past zero terms, such as placeholders, and stops
            // at the row's last index, so a row of all zeros returns zero.
            while (result.Equals(RationalNumber.Zero))
            {
                if (start >= Grid.GetRow(row).MaxIndex())
                    break;
                result = GetTerm(row, start);
                start += 2;
                continue;
            }
            return result;
        }

        internal Node GetHighestOrderTermInDivisor()
        {
            var row = 1;
            // The lowest index in row 1 is the divisor's first sign column.
            var start = Grid.GetRow(1).MinIndex();
            return GetTerm(row, start);
        }

        internal Node GetHighestOrderTermInAnswer()
        {
            if (!Grid.Rows.ContainsKey(0))
            {
                return RationalNumber.Zero;
            }
            var start = Grid.GetRow(0).MinIndex();
            start = Math.Max(1,start);
            return GetTerm(0, start);
        }

        internal Node GetLowestOrderTermInAnswer()
        {
            if (!Grid.Rows.ContainsKey(0))
            {
                return RationalNumber.Zero;
            }
            var start = Grid.GetRow(0).MaxIndex();
            // The highest index in row 0 is the last term cell, so stepping back one gives its
            // sign column; quotient cells 1 to 4 give column 3.
            start = Math.Max(1, start) - 1;
            return GetTerm(0, start);
        }

        internal void DivideByHighest()
        {
            var num = GetHighestOrderTermInDividend();
            var den = GetHighestOrderTermInDivisor();
            var lowestOrder = GetLowestOrderTermInAnswer();
            var ratio = new Fraction(num, den).Simplify(null, 0);

            var column = 1;
            if (Grid.Rows.ContainsKey(0))
            {
                column = Grid.GetRow(0).MaxIndex() + 1;
                var difference = ratio.GetPolynomialDegree(Wrt).Value;
                var lastDegree = lowestOrder.GetPolynomialDegree(Wrt).Value;

                // Writes a zero term for each skipped degree so that quotient columns stay aligned
                // with the dividend. With last term 3x^3 and ratio 5x, a single 0x^2 is written
                // before 5x.
                if (lastDegree >= 0)
                {
                    while (lastDegree - 1 > difference)
                    {
                        lastDegree -= 1;
                        var placeholder = lastDegree == 0
                            ? (Node) RationalNumber.Zero
                            : (lastDegree == 1
                                ? new Multiplication(RationalNumber.Zero, Wrt)
                                : new Multiplication(RationalNumber.Zero,
                                    new Exponentiation(Wrt, lastDegree)));
                        Grid = PolyToGrid(placeholder, Wrt, 0, column, Grid, true, false);
                        column += 2;
                    }
                }
            }
            Grid = PolyToGrid(ratio, Wrt, 0, column, Grid, true, false);
        }

        internal Node GetLastQuotientTerm()
        {
            var column = Grid.GetRow(0).MaxIndex();
            return GetTerm(0, column - 1);
        }

        internal void MultiplyByQuotient()
        {
            var quotient = GetLastQuotientTerm();
            // Sign column of the newest quotient term, which sits above the dividend term it came
            // from, so the first product lines up beneath that term.
            var column = Grid.GetRow(0).MaxIndex() - 1;
            var first = Grid.GetRow(1).MinIndex();

            var firstPoly = true;

            // The divisor's sign columns are the odd columns from its first index up to -1, so
            // each divisor term is visited once.
            for (var i = first; i<0;i+=2)
            {
                var divisorTerm = GetTerm(1, i);
                var product = new Multiplication(quotient, divisorTerm).Simplify();
                var row = Grid.MaxRow();

                // The first product opens a new row; later products are appended after that row's
                // last cell.
                if (firstPoly)
                {
                    Grid = PolyToGrid(product, Wrt, row + 1, column, Grid, true, false);
                }
                else
                {
                    var lookup = Grid.GetRow(row).MaxIndex() + 1;
                    Grid = PolyToGrid(product, Wrt, row, lookup, Grid, true, false);
                }
                firstPoly = false;
            }
            Grid = Grid.UnderlineContent(Grid.MaxRow());
        }


        /// <summary>
        /// Turns the newest product row into a subtraction: - becomes +, and anything else, blank
        /// included, becomes -. The new signs are underlined so the row keeps its underline.
        /// </summary>
        internal void NegateRow()
        {
            var row = Grid.MaxRow();
            var data = Grid.GetRow(row);
            var plusExp = new SymbolCell("+").Underline();
            var minusExp = new SymbolCell("-").Underline();
            var initialCells = new List<KeyValuePair<int, GridCell>>(data.Cells);
            var start = initialCells[0].Key;
            var end = initialCells.Last().Key;
            // start is the first sign column and end the last term cell, so steps of two touch
            // only sign columns.
            while (start < end)
            {
                if (data.Get(start).ToString().Equals("-"))
                { 
                    Grid = Grid.Put(row, start, plusExp);
                }
                else
                {
                    Grid = Grid.Put(row, start, minusExp);
                }
                start += 2;
            }
        }

        /// <summary>
        /// Adds the newest row to the row above it, term by term, into a new row. The first pair is
        /// skipped because the quotient term was chosen to cancel it. A blank term cell counts as
        /// zero.
        /// </summary>
        internal void AddPolys()
        {
            var row = Grid.MaxRow();
            var dataRow1 = Grid.GetRow(row - 1);
            var dataRow2 = Grid.GetRow(row);
            var initialCells = new List<KeyValuePair<int, GridCell>>(dataRow2.Cells);
            var zeroPoly = false;
            
            for (var i = initialCells[0].Key + 2; i< initialCells.Last().Key;i+=2)
            {
                var powerHolder = RationalNumber.Zero as Node;
                if(!(dataRow1.Get(i + 1) is BlankCell))
                    powerHolder = ((NodeCell)dataRow1.Get(i + 1)).Node;
                var powerHolder2 = RationalNumber.Zero as Node;
                if (!(dataRow2.Get(i + 1) is BlankCell))
                    powerHolder2 = ((NodeCell)dataRow2.Get(i + 1)).Node;
                if (dataRow1.Get(i).ToString().Equals("-"))
                {
                    powerHolder = powerHolder.Negate();
                }
                if (dataRow2.Get(i).ToString().Equals("-"))
                {
                    powerHolder2 = powerHolder2.Negate();
                }
                var polyEnding = new Addition(powerHolder, powerHolder2).Simplify();
                // Zero sums are dropped until the first non-zero one appears; after that, zeros
                // are written so the columns stay aligned. For x^2+3x+2 minus x^2+x, only 2x is
                // written, at column 3.
                if(!polyEnding.Equals(RationalNumber.Zero))
                    zeroPoly = true;
                if (zeroPoly)
                    Grid = PolyToGrid(polyEnding, Wrt, row + 1, i, Grid, true, false);
            }

            // If every pair cancelled, the remainder is a single 0 under the last column.
            if(!zeroPoly)
            {
                Grid = Grid.Put(row + 1, Grid.GetRow(row).MaxIndex() - 1, new BlankCell());
                Grid = Grid.Put(row + 1, Grid.GetRow(row).MaxIndex(), new NodeCell(RationalNumber.Zero));
            }
        }

        /// <summary>
        /// Writes poly as sign and term cell pairs, starting at col, or ending at col when
        /// ancorStart is false. With replaceZero set, poly first goes through
        /// AddZeroCoefficientsToPoly, and a non-negative first term gets a blank sign. A term with
        /// a leading negative is written as - followed by its negation.
        /// </summary>
        private static GridExplanation PolyToGrid(Node poly, Variable wrt, int row, int col, GridExplanation grid, bool ancorStart, bool replaceZero)
        {
            var terms = replaceZero ? poly.AddZeroCoefficientsToPoly(wrt).EnumerateOver<Addition>().ToList() : poly.EnumerateOver<Addition>().ToList();

            int i;
            if (ancorStart) i = col;
            else i = col - terms.Count() * 2 + 1;

            var firstTerm = true;
            foreach (var term in terms)
            {
                if (term.HasLeadingNegative())
                {
                    grid = grid.Put(row, i, new SymbolCell("-"));
                    i++;
                    grid = grid.Put(row, i, new NodeCell(term.Negate()));
                    i++;
                }
                else
                {
                    if (firstTerm && replaceZero)
                        grid = grid.Put(row, i, new BlankCell());
                    else
                        grid = grid.Put(row, i, new SymbolCell("+"));
                    i++;
                    grid = grid.Put(row, i, new NodeCell(term));
                    i++;
                }
                firstTerm = false;
            }
            return grid;
        }

        /// <summary>
        /// Copies the dividend's next sign and term from row 1 into the newest row, just past its
        /// end, with formatting cleared, and returns that term or null. After the remainder 2x ends
        /// at column 4, + and 2 come down into columns 5 and 6.
        /// </summary>
        internal Node PullDownDividend()
        {
            var row = Grid.MaxRow();
            var col = Grid.GetRow(row).MaxIndex() + 1;
            // For adding the - if needed.
            var Pull = Grid.Get(1, col);
            if(!(Pull is BlankCell))
            {
                Pull = Pull.ClearFormat();
                Grid = Grid.Put(row, col, Pull);
            }
            Pull = Grid.Get(1, col + 1);
            if (!(Pull is BlankCell))
            {
                Pull = Pull.ClearFormat();
                Grid = Grid.Put(row, col+1, Pull);
            }
            if (Pull is NodeCell)
                return((NodeCell) Pull).Node;
            return null;
        }

        /// <summary>
        /// A - cell negates the next term cell; + and blank cells are skipped.
        /// </summary>
        private Node GetPoly(int row)
        {
            var sign = true;
            var currentRow = Grid.GetRow(row);
            var answer = new List<Node>();
            foreach(var term in currentRow.Cells.Values)
            {
                if (term is SymbolCell && ((SymbolCell)term).Symbol.Equals("-"))
                {
                    sign = false;
                }
                else if (term is NodeCell)
                {
                    var temp = ((NodeCell)term).Node;
                    if (!sign)
                    {
                        temp = temp.Negate();
                        sign = true;
                    }
                    answer.Add(temp);
                }
            }
            return Addition.MakeFromList(answer);
        }

        internal Node GetQuotient()
        {
            return GetPoly(0);
        }

        internal Node GetLastPoly()
        {
            var row = Grid.MaxRow();
            return GetPoly(row);
        }

        /// <summary>
        /// True while the dividend still reaches past the newest row, meaning some dividend terms
        /// have not been pulled down.
        /// </summary>
        internal bool MoreToPull()
        {
            var lastRow = Grid.MaxRow();
            return Grid.GetRow(1).MaxIndex() > Grid.GetRow(lastRow).MaxIndex();
        }

    }
}
