using System;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver.Solver2.Attributes;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;

namespace Solver.Solver2
{
    /// <summary>
    /// The Solver for long subtraction problems. Steps through a grid and determines the explanations for each step.
    /// </summary>
    internal class LongSubtraction
    {
        /// <summary>
        /// Enforced by the constructor, so every column can be finished by borrowing.
        /// </summary>
        internal readonly RationalNumber Minuend; // always greater than or equal to the subtrahend
        internal readonly RationalNumber Subtrahend;
        /// <summary>
        /// Rows: 0 borrow marks, 1 minuend, 2 subtrahend, 3 result.
        /// </summary>
        internal GridExplanation Grid = new GridExplanation("SubtractExplanationTable");

        private int _currentColumn;

        //stage constructor
        public LongSubtraction(RationalNumber minuend, RationalNumber subtrahend)
        {
            //prevents negative sign in result formatting
            if (minuend.IsNegative() || subtrahend.IsNegative())
            {
                throw new ArgumentException("Long subtraction cannot handle negative numbers.");

            }
            if (minuend.CompareTo(subtrahend) < 0)
            {
                throw new ArgumentException("Long subtraction cannot subtract a larger number from a smaller number.");

            }

            Minuend = minuend;
            Subtrahend = subtrahend;

            Grid = Grid.PutRow(0, new RowExplanation());
            Grid = Grid.PutNumber(1, 0, Minuend);
            Grid = Grid.PutNumber(2, 0, Subtrahend);
            Grid = Grid.Put(2, Grid.MinCol() - 1, new NodeCell(OperatorLiteral.Minus));
            Grid = Grid.UnderlineContent(2, false);
            // Decimal points go in the result row first, so GetNextColumn can skip their columns.
            PositionAnswerDecimal();

            //so the first step starts at the rightmost column.
            _currentColumn = Grid.MaxCol();
        }

        /// <summary>
        /// Get the grid of the long subtraction algorithm.
        /// </summary>
        /// <returns>The algorithm's grid.</returns>
        public GridExplanation GetGrid()
        {
            return Grid;
        }

        /// <summary>
        /// Makes one step in a long subtraction (either a subtraction or a borrow step).
        /// </summary>
        /// <param name="expl">The returned explanation for the step.</param>
        /// <returns>The resultant grid.</returns>
        public GridExplanation PerformStep(out Explanation expl)
        {
            if (IsDone())
            {
                expl = new Explanation("Rewrite.");
                return Grid;
            }

            // To check for crossing out, we get the current digit in row 1 or row 2.
            // If it's crossed out later, this will short-circuit the delegator's if-stmt.
            // Otherwise, it will return the correct number from its row.

            #region Set integers to be subtracted.
            int firstInt;
            #region Get the first int.
            // A crossed-out minuend digit was replaced by the borrowed value in row 0, which may
            // be two digits such as 13. So it is read as a whole integer, not a single digit.
            if (IsCrossedOut(Grid.Get(1, _currentColumn)))
            {
                firstInt = GetIntegerFromCell(Grid.Get(0, _currentColumn));
            }
            else
            {
                firstInt = GetDigitFromCell(Grid.Get(1, _currentColumn));
            }
            #endregion

            int secondInt = GetDigitFromCell(Grid.Get(2, _currentColumn));
            #endregion
            #region Delegate to respective methods.
            // A borrow step leaves _currentColumn unchanged, so the next call subtracts the same
            // column using the increased value.
            if (firstInt < secondInt)
            {
                PerformBorrowStep(firstInt, out expl);
            }
            else
            {
                PerformSubtractStep(firstInt, secondInt, out expl);
            }
            #endregion
            return Grid;
        }

        /// <summary>
        /// Determine whether the subtraction is done (ie., if the column being processed is lesser than the number of digits in the minuend).
        /// </summary>
        /// <returns>true if all steps are done, false otherwise.</returns>
        public bool IsDone()
        {
            // The leftmost column is never processed by a step; the loop ends when the column
            // index reaches Grid.MinCol().
            return (_currentColumn == Grid.MinCol());
        }

        /// <summary>
        /// Determine the solution to the subtraction problem.
        /// </summary>
        /// <param name="expl">If the solver is not complete, this will be set to null. Otherwise, it will be set to an explanation of the answer.</param>
        /// <returns>The solution if the algorithm is completed; null if it's not possible to find the solution.</returns>
        public Explanation GetAnswer(out Explanation expl)
        {
            if (IsDone())
            {
                RationalNumber result = Grid.GetNumber(3, Int32.MinValue, Int32.MaxValue);
                // A zero subtrahend is shown as -1·0 so the explanation still displays an added
                // negative term.
                Node SubtrahendNegative = (Subtrahend.IsZero()) ? new Multiplication(-1, 0) : Subtrahend.Negate();
                expl = new Explanation("The result of {0} is {1}.", new Addition(Minuend, SubtrahendNegative), result);
                return new Explanation("{0}", result);
            }

            expl = null;
            return null;
        }

        private void PerformBorrowStep(int currentVal, out Explanation expl)
        {
            //because if this check passes, currentVal is always less than the digit below it, aka. will always borrow.
            /*10 is always added on current value; we subtract 1 from the digit we're borrowing from.
             * Get the column to the left of _currentColumn
             */
            int nextColumn = GetNextColumn();  //the column being borrowed form
            int nextColumnVal = GetDigitFromCell(Grid.Get(1, nextColumn));     //the value the column being borrowed from holds.
            int currentValBorrowed = currentVal + 10;
            // This reduced value is then read by the next column's step through its crossed-out
            // cell.
            int nextColumnValReduced = nextColumnVal - 1;

            //formats _currentColumn to cross out the digit in row 1 and put 10 + digit above it.
            if (!IsCrossedOut(Grid.Get(1, _currentColumn)))
                Grid = Grid.Put(1, _currentColumn, CrossOut(Grid.Get(1, _currentColumn) as NodeCell ?? new NodeCell(new EmptyLiteral())));
            Grid = Grid.Put(0, _currentColumn, new NodeCell(new RationalNumber(currentValBorrowed)));
            Grid = Grid.AddClass(0, _currentColumn, "smallCell");

            //formats nextColumn to cross out the digit in row 1 and to put the reduced digit above it.
            if (!IsCrossedOut(Grid.Get(1, nextColumn)))
                Grid = Grid.Put(1, nextColumn, CrossOut(Grid.Get(1, nextColumn) as NodeCell ?? new NodeCell(new EmptyLiteral())));
            Grid = Grid.Put(0, nextColumn, new NodeCell(new RationalNumber(nextColumnValReduced)));
            Grid = Grid.AddClass(0, nextColumn, "smallCell");


            expl = new Explanation(
                "Borrow {0} from the digit in the next column to the left. Add the borrowed {0} to {1} to get {2}. Reduce the number that was borrowed from by {3} to get {4}.",
                new RationalNumber(10), new RationalNumber(currentVal), new RationalNumber(currentValBorrowed), new RationalNumber(1), new RationalNumber(nextColumnValReduced));
        }

        private void PerformSubtractStep(int firstVal, int secondVal, out Explanation expl)
        {
            int subResult = firstVal - secondVal;

            // The + 1 matches PutNumber's placement so each result digit lands under its own
            // column.
            Grid = Grid.PutNumber(3, _currentColumn + 1, new RationalNumber(subResult));
            _currentColumn = GetNextColumn();

            expl = new Explanation("Subtract {0} from {1} to get {2}.",
                                  new RationalNumber(secondVal), new RationalNumber(firstVal), new RationalNumber(subResult));
        }

        private int GetNextColumn()
        {
            int nextTop = _currentColumn;
            do
            {
                nextTop--;
            } while (IsDecimalPoint(Grid.Get(3, nextTop)));

            return nextTop;
        }

        private void PositionAnswerDecimal()
        {
            for (int i = Grid.MinCol(); i <= Grid.MaxCol(); i++)
            {
                if (IsDecimalPoint(Grid.Get(1, i)) || IsDecimalPoint(Grid.Get(2, i)))
                    Grid = Grid.Put(3, i, new SymbolCell("."));
            }
        }

        private static bool IsDecimalPoint(GridCell cell)
        {
            return cell is SymbolCell && ((SymbolCell)cell).Symbol == ".";
        }

        private static int GetDigitFromCell(GridCell cell)
        {
            #region Easy Symbol syntax check
            if (cell is SymbolCell && ((SymbolCell)cell).Symbol != null)
            {
                var s = ((SymbolCell)cell).Symbol;
                if (s.Length == 1 && (s[0] >= '0') && (s[0] <= '9'))
                    return s[0] - '0';
            }
            #endregion

            #region Check Symbol node contents
            if (cell is NodeCell && ((NodeCell)cell).Node is RationalNumber)
            {
                string s = ((NodeCell)cell).Node.ToString();
                if (s.Length == 1 && s[0] >= '0' && s[0] <= '9')
                    return s[0] - '0';
            }
            #endregion

            return 0;
        }

        private static int GetIntegerFromCell(GridCell cell)
        {
            int result = 0;
            #region Easy Symbol syntax check
            if (cell is SymbolCell)
            {
                var s = ((SymbolCell)cell).Symbol;
                if (s != null)
                {
                    // A cell that does not parse gives 0.
                    Int32.TryParse(s, out result);
                    return result;
                }
            }
            #endregion

            #region Check Symbol node contents
            if (cell is NodeCell && ((NodeCell)cell).Node is RationalNumber)
            {
                string s = ((NodeCell)cell).Node.ToString();
                Int32.TryParse(s, out result);
                return result;
            }
            #endregion

            return result;
        }

        private static bool IsCrossedOut(GridCell cell)
        {
            return cell is NodeCell && ((NodeCell)cell).Node.Attribute is CrossedOut;
        }

        private static NodeCell CrossOut(NodeCell cell)
        {
            return new NodeCell(cell.Node.CrossOut());
        }
    }
}
