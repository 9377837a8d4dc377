using Solver2.Factors;
using System;

namespace Solver.Solver2
{
    /// <summary>
    /// The solver for longSQRT, finds the square root of a given RationalNumber using long division.
    /// </summary>
    class LongSqrt
    {
        /// <summary>
        /// The current column in which the algo is being performed (moves by two after every run);
        /// </summary>
        internal int curPos = 0;

        internal readonly RationalNumber Radicand;
        internal GridExplanation Grid = new GridExplanation();
        

        /// <summary>
        /// Row 0 holds the radicand, row -1 the answer digits, and later rows the working.
        /// </summary>
        internal LongSqrt(RationalNumber radicand)
        {
            Radicand = radicand;

            Grid = Grid.PutNumber(0, 0, radicand);
            Grid = Grid.UnderlineContent(0, true);

            curPos = Grid.MinCol();
            // Moves the start to an even column so digits are grouped in pairs. Example: MinCol -3
            // becomes -4, leaving the leading group with one real digit.
            if (-curPos % 2 == 1)
                curPos--;

            Grid = Grid.Put(0, curPos - 1, new SymbolCell("√"));
        }

        /// <summary>
        /// This runs only once at the start;
        /// Separates the numbers from left to right in pairs of two.
        /// </summary>
        /// <returns>A bool that's true if tbe method worked, false if nothing changed.</returns>
        internal bool SeparateDigits()
        {
            bool changed = false;
            
            // Borders are drawn every two columns between curPos and the units, marking the
            // integer pairs.
            for (int i = -2; i > curPos; i -= 2)
            {
                Grid = Grid.AddClass(0, i, "gridCellLeftBorder");
                changed = true;
            }

            int maxCol = Grid.MaxCol();
            for (int i = 2; i < maxCol; i += 2)
            {
                Grid = Grid.AddClass(0, i, "gridCellRightBorder");
                changed = true;
            }

            //allows the algo to separate digits with decimal points
            if (maxCol % 2 == 1)
            {
                //puts just one zero over the last number so the answer doesn't need to be printed over 0.
                Grid = Grid.Put(0, maxCol + 1, new NodeCell(RationalNumber.Zero));
                Grid = Grid.AddClass(0, maxCol + 1, "gridCellTopBorder");
            }

            return changed;
        }

        /// <summary>
        /// used for the solver when using the last pair of numbers.
        /// </summary>
        /// <returns>The left side remaining pairs.</returns>
        internal RationalNumber LeftPairs()
        {
            // Counts the pairs left of column 0. Example: MinIndex -4 gives (-(-3)) / 2 = 1.
            return new RationalNumber((-(Grid.GetRow(0).MinIndex() + 1) / 2));
        }

        internal RationalNumber GetFirstDigitsOfRadicand()
        {
            return Grid.GetNumber(0, curPos, curPos + 1);
        }

        /// <summary>
        /// Places the digit in the answer row above the radicand.
        /// </summary>
        /// <param name="digit">Digit to be placed in the cell</param>
        internal void PutAnsDigit(RationalNumber digit)
        {
            Grid = Grid.Put(-1, curPos + 1, new NodeCell(digit));
        }

        internal void PutSubtract(RationalNumber sub)
        {
            //If first iteration -> put line below .  
            int curRow = Grid.MaxRow();
            // Row 0 is the radicand, so the first subtraction goes in row 1.
            if (curRow == 0)
                curRow = 1;

            Grid = Grid.PutNumber(curRow, curPos + 2, sub);
            Grid = Grid.UnderlineContent(curRow, false);
        }

        /// <summary>
        /// puts the subtraction digits into the solution.
        /// </summary>
        /// <param name="sub">RationalNumber to put into the grid.</param>
        internal void PutSubtractAns(RationalNumber sub)
        {
            int curRow = Grid.MaxRow() + 1;

            Grid = Grid.PutNumber(curRow, curPos + 2, sub);
        }

        /// <summary>
        /// Checks whether the current position is past the digits of the radicand.
        /// </summary>
        /// <returns>True if past the last digit of the radicand.</returns>
        internal bool IsPullingDownZeros()
        {
            int leftMostSpot = Grid.GetRow(0).MaxIndex();
            return (curPos > leftMostSpot);
        }

        /// <summary>
        /// Brings down digits from left to right in the original number.
        /// </summary>
        internal void BringDownDigits()
        {
            int curRow = Grid.MaxRow();
            //wasteful but necessary
            curPos += 2;
            // Column 0 is skipped when stepping across the pairs, so the pair after column -2
            // starts at column 1.
            if (curPos == 0)
            {
                curPos = 1;
            }

            // Once the radicand's digits are used up, a pair of zeros is brought down, as long
            // division does for further decimal places.
            if (IsPullingDownZeros())
            {
                Grid = Grid.Put(curRow, curPos, new NodeCell(RationalNumber.Zero));
                Grid = Grid.Put(curRow, curPos + 1, new NodeCell(RationalNumber.Zero));
            }
            else
            {   
                Grid = Grid.Put(curRow, curPos, Grid.Get(0, curPos).ClearFormat());
                Grid = Grid.Put(curRow, curPos + 1, Grid.Get(0, curPos + 1).ClearFormat());
                
            }

        }

        internal RationalNumber GetAnswer()
        {
            return Grid.GetNumber(-1, Int32.MinValue, Int32.MaxValue);
        }

        /// <summary>
        /// Gets the remainder from the last row.
        /// </summary>
        internal RationalNumber GetRemiander()
        {
            return Grid.GetNumber(Grid.MaxRow(), Int32.MinValue, Int32.MaxValue);
        }

        internal void DoubleNstep(RationalNumber rn)
        {
            // Builds a row of the form "(2·root n)·n" next to the current remainder, with n as a
            // placeholder filled in by SubN.
            int col = curPos + 1;
            int row = Grid.MaxRow() + 1;

            //Puts blank cells after the current digit the algo is holding.
            Grid = Grid.Put(row, col, new BlankCell(true));
            Grid = Grid.Put(row, col + 1, new BlankCell(true));
            
            col += 2;

            //line is to clean up the syntax of ( n )
            Grid = Grid.Put(row, col, new SymbolCell("("));
            col++;
            
            //replaces the current digit of N into the row below the N
            Grid = Grid.PutRow(row, Grid.GetRow(row).PutDigits(col, rn.ToString(), true));
             col = Grid.GetRow(row).MaxIndex() + 1;

            //puts the character 'n' and closes the parenthesis
            Grid = Grid.Put(row, col, new NodeCell(new Variable("n")));
            col++;
            Grid = Grid.PutString(row, col, ")·", true);
            col += 2;

            Grid = Grid.Put(row, col, new NodeCell(new Variable("n")));
        }

        /// <summary>
        /// Replaces the "n" in the row below it with the current n value
        /// </summary>
        /// <param name="digitN">the "n" to replace it with.</param>
        internal void SubN(RationalNumber digitN)
        {
            int row = Grid.MaxRow();
            Grid = Grid.ReplaceNodesInRow(row, new Variable("n"), digitN);
        }

        public bool IsDone()
        {
            // Stops two pairs past the radicand's last column, or earlier once the radicand is
            // used and the remainder is zero.
            int m_indexOfSqrt = Grid.GetRow(0).MaxIndex() - 1;
            //checks if all numbers are brought down, and the only numbers left are the answer line.
            if (curPos >= m_indexOfSqrt + 4)
            {
                return true;
            }

            var remiander = GetRemiander();
            if (curPos >= m_indexOfSqrt && remiander.Equals(RationalNumber.Zero))
            {
                return true;
            }

            return false;
        }

    }
}
