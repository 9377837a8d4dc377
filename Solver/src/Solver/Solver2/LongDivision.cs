using Solver2;
using Solver2.Factors;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using System;
using System.Linq;

namespace Solver.Solver2
{
    /// <summary>
    /// Layout: row 0 holds the quotient, row 1 the divisor then the dividend, later rows the
    /// products and remainders, with columns following the dividend's digits.
    /// </summary>
    class LongDivision
    {
        internal readonly RationalNumber Divisor;
        internal readonly RationalNumber Dividend;

        internal bool hitDecimal = false;
        internal GridExplanation Grid = new GridExplanation();

        // Where to put the quotient.
        internal int QuotientOffset = 1;
        internal int DividendStart = Int32.MaxValue;

        // From where to subtract digits and add questions.
        internal int RowOffset = 1;

        public LongDivision(RationalNumber dividend, RationalNumber divisor)
        {
            Dividend = dividend;
            Divisor = divisor;

            // The divisor fills columns 0 to NumDigits-1, so the dividend starts at NumDigits.
            QuotientOffset = Divisor.NumDigits;
            DividendStart = Divisor.NumDigits + 1;

            Grid = PutLongNumber(1, QuotientOffset, Dividend, Grid);

            // Overline the dividend.
            Grid = Grid.
                UnderlineContent(1, true).
                // Add divisor border.
                AddClass(1, QuotientOffset, "gridCellLeftBorder");

            Grid = PutLongNumber(1, 0, Divisor, Grid);
        }

        public GridExplanation GetExplanation()
        {
            return Grid;
        }

        public void PushQuotient(GridCell newDigit, bool show = true)
        {
            // QuotientOffset advances even when the digit is hidden, so columns stay aligned with
            // the dividend.
            if (show)
            {
                // To maintain accurate grid cell count, do not change the quotient offset until we show the numeric piece.

                if (hitDecimal)
                {
                    // A pending decimal point is drawn in the same cell as the next quotient
                    // digit; the flag is then cleared.
                    Grid = Grid.Put(0, QuotientOffset, new MergeCell(new SymbolCell("."), newDigit));
                    hitDecimal = false;
                }
                else
                {
                    Grid = Grid.Put(0, QuotientOffset, newDigit);
                }
            }

            QuotientOffset++;
        }

        /// <summary>
        /// Copies the dividend cell at the next available quotient offset to the next available row offset.
        /// </summary>
        public void PullDownDividendDigit()
        {
            // Because pulling down the dividend is following by adding quotient tower, QuotientOffset should not increment.

            // Grab the gridCell from the row.
            var cell = Grid.Get(1, QuotientOffset);

            // A merged dividend cell is a decimal point plus a digit; only the digit is pulled
            // down, and the point is left for the next quotient digit.
            if (cell is MergeCell)
            {
                cell = (cell as MergeCell).ChildCells.Last();
                hitDecimal = true;
            }

            // Clears the dividend's borders so the copy is not overlined.
            cell = cell.ClearFormat();

            Grid = Grid.Put(RowOffset, QuotientOffset, cell);
        }


        /// <summary>
        /// Adds the row with the given rational number. The underline will create an underline across the row.
        /// </summary>
        public void AddRow(RationalNumber rn, bool underLine)
        {
            // Find the offset of the row above this one.
            // If we're on the first row after the dividend, use the dividend start.
            var rowAbove = Grid.GetRow(RowOffset);
            // On the first row below the dividend the start comes from DividendStart, because row
            // 1 also holds the divisor cells.
            var startOffset = QuotientOffset - ((RowOffset == 1) ? DividendStart : rowAbove.Cells.Count);

            // Increment RowOffset
            RowOffset++;
            Grid = Grid.PutNumber(RowOffset, QuotientOffset, rn);

            // Get the new rowAbove (the one we just added).
            rowAbove = Grid.GetRow(RowOffset);
            // The row above now holds rn, so Cells.Count gives its width.
            var endOffset = QuotientOffset - rowAbove.Cells.Count;

            // Only even rows, which hold the subtracted products, get padding and a minus sign.
            if (startOffset <= endOffset && RowOffset % 2 == 0)
            {
                // Fill in blank gridCells up to the subtraction cell.
                for (int i = startOffset; i < endOffset; i++)
                {
                    Grid = Grid.Put(RowOffset, i, new BlankCell(true));
                }

                // Add minus sign.
                Grid = Grid.Put(RowOffset, startOffset - 1, new NodeCell(OperatorLiteral.Minus));
            }

            if (underLine)
            {
                // Add underline.
                Grid = Grid.UnderlineContent(RowOffset);
            }
        }

        /// <summary>
        /// Gets the quotient shown so far. Removes the decimal from the number.
        /// </summary>
        /// <returns></returns>
        internal RationalNumber GetQuotient()
        {
            // Starts at column 1, which leaves out column 0 of row 0.
            return Grid.GetNumber(0, 1);
        }

        /// <summary>
        /// Gets the remainder shown so far. Removes the decimal from the number.
        /// </summary>
        internal RationalNumber GetRemainder()
        {
            // Reads the current last row between the end of the divisor and the current quotient
            // column.
            return Grid.GetNumber(RowOffset, Divisor.NumDigits, QuotientOffset);
        }

        /// <summary>
        /// Creates a long number from characters of the given number.
        /// </summary>
        /// <param name="row">Row to start at.</param>
        /// <param name="col">Column to start at (this will be continuously incremented).</param>
        /// <param name="rn">Number to read from.</param>
        /// <param name="grid">Grid to modify.</param>
        /// <returns></returns>
        internal GridExplanation PutLongNumber(int row, int col, RationalNumber rn, GridExplanation grid)
        {
            // Each digit gets its own column. A non-digit character takes the next character into
            // one MergeCell, so ".5" fills one column.
            var characters = rn.ToString().ToList();

            for (int i = 0; i < characters.Count; i++)
            {
                char ch = characters[i];

                GridCell cell;

                var nextCh = ch;
                if (Char.IsDigit(nextCh))
                {
                    // Convert to node and create NodeCell.
                    cell = new NodeCell(new RationalNumber(nextCh - '0'));
                }
                else
                {
                    // Skips ahead to the digit after the separator; a non-digit in the last
                    // position would index past the end.
                    i++;

                    cell = new MergeCell(new SymbolCell(ch + ""), new NodeCell(new RationalNumber(characters[i] - '0')));
                }


                grid = grid.Put(row, col, cell);
                col++;
            }

            return grid;
        }
    }
}
