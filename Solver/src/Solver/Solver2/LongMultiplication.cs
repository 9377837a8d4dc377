using System;
using System.Collections.Generic;
using System.Linq;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver.Solver2.Explanations;

namespace Solver.Solver2
{
    /// <summary>
    /// The solver which breaks long multiplication problems into smaller steps.
    /// Each step is equal to a single explanation.
    /// </summary>
    internal class LongMultiplication
    {
        /// <summary>
        /// Multiplicand; its digits sit in grid row 1, right-aligned so the last digit is at
        /// Grid.MaxCol().
        /// </summary>
        internal readonly RationalNumber FirstNum;
        /// <summary>
        /// Multiplier; its digits sit in grid row 2 under the multiplicand. Each of its digits
        /// produces one partial-product row, starting at row 3.
        /// </summary>
        internal readonly RationalNumber SecondNum;
        /// <summary>
        /// Grid is replaced with the returned value after every Put call rather than changed in
        /// place, so each step must assign the result back.
        /// </summary>
        internal GridExplanation Grid = new GridExplanation();

        //following three are for marking the column of the next step.
        private int? _multColumnOne; // position in the answer grid.
        /// <summary>
        /// Column of the current multiplier digit in row 2; null once every partial product is
        /// written.
        /// </summary>
        private int? _multColumnTwo;
        /// <summary>
        /// Column being summed in the addition phase; null during multiplication and after the last
        /// addition. A value here is what routes PerformStep to the addition step.
        /// </summary>
        private int? _addColumn;

        //after the multcolumnone digits take up two grid cells, _rowOffset is incremented.
        //_rowOffset is always equal to the number of digits the answer is "short"
        private int _rowOffset;

        //the farthest left column that multiplication happens in column one
        private readonly int _leftmostFirstNum;
        /// <summary>
        /// Leftmost column holding a multiplier digit; reaching it ends the last partial product.
        /// </summary>
        private readonly int _leftmostSecondNum;

        /// <summary>
        /// Number to be carried to the next column during an addition step.
        /// </summary>
        private int _addCarry;

        //stage constructor
        public LongMultiplication(RationalNumber firstNum, RationalNumber secondNum)
        {
            //prevents negative sign in result formatting
            if (firstNum.IsNegative() || secondNum.IsNegative())
                throw new ArgumentException("Long multiplication cannot handle negative numbers.");

            FirstNum = firstNum;
            SecondNum = secondNum;

            // Row 0 holds small carry digits above the multiplicand.
            Grid = Grid.PutRow(0, new RowExplanation());
            //puts the digits into rows to be added
            Grid = Grid.PutStringsAsNodes(1, 0, ToDigitArray(FirstNum), false);
            // Both rows are right-aligned at column 0 as the last index, so matching places share
            // a column.
            Grid = Grid.PutStringsAsNodes(2, 0, ToDigitArray(SecondNum), false);
            // The multiplication sign goes one column left of the widest number so it never
            // overlaps a digit.
            Grid = Grid.Put(2, Grid.MinCol() - 1,
                            new NodeCell(Solver.Solver2.LiteralNodes.OperatorLiteral.MultCross));
            Grid = Grid.UnderlineContent(2, false);

            //sets the first cell being worked on to the far right
            _multColumnOne = Grid.MaxCol();
            _multColumnTwo = Grid.MaxCol();
            _addColumn = null;

            _rowOffset = 0;

            //sets the leftmost columns
            _leftmostFirstNum = Grid.MaxCol() - FirstNum.NumDigits + 1;
            _leftmostSecondNum = Grid.MaxCol() - SecondNum.NumDigits + 1;

            _addCarry = 0;
        }

        /// <summary>
        /// Get the grid of the long multipolication algorithm.
        /// </summary>
        /// <returns>The algorithm's grid.</returns>
        public GridExplanation GetGrid()
        {
            return Grid;
        }

        /// <summary>
        /// Makes one step in a long multiplication (either a multiplication or an addition step).
        /// </summary>
        /// <param name="expl">The returned explanation for the step.</param>
        /// <returns>The resultant grid.</returns>
        public GridExplanation PerformStep(out Explanation expl)
        {
            // Once every column state is null, further calls leave the grid unchanged.
            if (IsDone())
            {
                expl = new Explanation("Rewrite.");
                return Grid;
            }

            //calls respective method
            return (!_addColumn.HasValue)
                ? PerformMultiplicationStep(out expl)
                : PerformAdditionStep(out expl);
        }

        /// <summary>
        /// Determine whether the multiplication is done (ie., if the column being processed is greater than the number of digits in the second number).
        /// </summary>
        /// <returns>true if all steps are done, false otherwise.</returns>
        public bool IsDone()
        {
            return (!_multColumnOne.HasValue && !_multColumnTwo.HasValue && !_addColumn.HasValue);
        }

        /// <summary>
        /// Determine the solution to the multiplication problem.
        /// </summary>
        /// <param name="expl">If the solver is not complete, this will be set to null. Otherwise, it will be set to an explanation of the answer.</param>
        /// <returns>The solution if the algorithm is completed; null if it's not possible to find the solution.</returns>
        public RationalNumber GetAnswer(out Explanation expl)
        {
            if (IsDone())
            {
                // After the final addition _rowOffset has been incremented once per partial
                // product plus one, so 3 + _rowOffset is the summed answer row. For a one-digit
                // multiplier it is the single partial-product row.
                RationalNumber answer = Grid.GetNumber(3 + _rowOffset, Int32.MinValue, Int32.MaxValue);
                // Digits were multiplied as integers with decimal points ignored. The point is
                // restored by dividing by 10 once per combined decimal place. Example: 1.5 × 0.25
                // gives 15 × 25 = 375, and three divisions give 0.375.
                int numDecimals = FirstNum.NumDigitsAfterDecimal + SecondNum.NumDigitsAfterDecimal;
                for (int i = 0; i < numDecimals; i++)
                    answer = new RationalNumber(answer.Value / 10);

                if (numDecimals > 0)
                    expl = new Explanation(
                        "To find the number of decimal places needed in the answer, add the number of decimal places in the multiplier and multiplicand. " +
                        "In this case, there is a total of {0}, so the answer must have {0} decimal places as well.",
                        new RationalNumber(numDecimals));
                else
                    expl = new Explanation("The result of {0} is {1}.", new Multiplication(FirstNum, SecondNum, true, true), answer);

                return answer;
            }

            expl = null;
            return null;
        }


        /// <summary>
        /// Perform a step of the multiplication.
        /// </summary>
        /// <param name="expl">outputs the explanation.</param>
        /// <returns>The grid after the operation.</returns>
        private GridExplanation PerformMultiplicationStep(out Explanation expl)
        {
            //stores the two digits into temp before row and column decrmenting.
            int numTwo = _multColumnTwo ?? 0;
            int numOne = _multColumnOne ?? 0;

            // Cells that do not hold a single digit read as 0, so a missing carry or a blank cell
            // adds nothing.
            int firstInt = GetDigitFromCellIgnoringDecimal(Grid.Get(2, numTwo));
            int secondInt = GetDigitFromCellIgnoringDecimal(Grid.Get(1, numOne));
            // Row 0 above the current multiplicand digit holds the carry left by the previous
            // (right-hand) digit.
            int carriedTen = GetDigitFromCellIgnoringDecimal(Grid.Get(0, numOne));

            //multiplies and stores the digits to insert into the grid
            int totalMult = firstInt*secondInt + carriedTen;
            int tensDigit = totalMult/10;
            // Example: 7 × 8 + 3 = 59 gives ones 9 and tens 5.
            int onesDigit = totalMult%10;

            //puts the current digit into its place in the result
            Grid = Grid.PutNumber(3 + _rowOffset, numOne - _rowOffset + 1, onesDigit);
            //carries over the tens digit if there is one
            if (tensDigit > 0)
            {
                // The carry only goes into row 0 when a multiplicand digit remains to its left. At
                // the leftmost digit there is nothing more to add it to, so it is written straight
                // into the result row as the leading digit.
                if (numOne > _leftmostFirstNum)
                {
                    Grid = Grid.PutNumber(0, numOne, tensDigit);
                    Grid = Grid.AddClass(0, numOne - 1, "smallCell");
                }
                else
                {
                    Grid = Grid.PutNumber(3 + _rowOffset, numOne - _rowOffset, tensDigit);
                }
            }

            //if the column to the left is out of borders, we begin the addition algo.
            if (numOne <= _leftmostFirstNum)
            {
                // Resetting row 0 clears the carries from this pass before the next multiplier
                // digit starts.
                Grid = Grid.PutRow(0, new RowExplanation());             

                //prepares the addition algorithm for the next call to this method.
                if (numTwo <= _leftmostSecondNum)
                {
                    // Incremented once more after the last partial product, so 3 + _rowOffset
                    // points at the empty row that will hold the sum.
                    _rowOffset++;

                    _multColumnOne = null;
                    _multColumnTwo = null;

                    //the rest are addition algo setters
                    Grid = Grid.Put(Grid.MaxRow(), Grid.MaxCol(), Grid.Get(Grid.MaxRow(), Grid.MaxCol()));
                    Grid = Grid.UnderlineContent(Grid.MaxRow(), false);
                    // Addition starts at the rightmost column and moves left.
                    _addColumn = Grid.MaxCol();
                }
                else
                {
                    //resets for the next round (straight multiplication algo).
                    _rowOffset++;

                    _multColumnOne = Grid.MaxCol();
                    _multColumnTwo = numTwo - 1;
                }
            }
            else
            {
                //resets to the left if needed.
                _multColumnOne = numOne - 1;
            }

            //generates the respective explanation for the multiplication step.
            if (carriedTen > 0)
            {
                if (tensDigit > 0)
                    expl = new Explanation("Multiply {0} by {1} and add the carried {2} to get {3}. " +
                                           "Place the ones digit ({4}) in the result line and carry the tens digit ({5}). There is one result line for each digit in the {6}.",
                                           new RationalNumber(firstInt), new RationalNumber(secondInt), new RationalNumber(carriedTen), new RationalNumber(totalMult),
                                           new RationalNumber(onesDigit), new RationalNumber(tensDigit), SecondNum);
                else
                    expl = new Explanation("Multiply {0} by {1} and add the carried {2} to get {3}. " +
                                           "Place the result in the next column in the result line. There is one result line for each digit in {4}.",
                                           new RationalNumber(firstInt), new RationalNumber(secondInt), new RationalNumber(carriedTen), new RationalNumber(totalMult), SecondNum);
            }
            else
            {
                if (tensDigit > 0)
                    expl = new Explanation("Multiply {0} by {1} to get {2}. " +
                                           "Places the ones digit ({3}) in the result line and carry the tens digit ({4}). There is one result line for each digit in {5}.",
                                          new RationalNumber(firstInt), new RationalNumber(secondInt), new RationalNumber(totalMult),
                                          new RationalNumber(onesDigit), new RationalNumber(tensDigit), SecondNum);
                else
                    expl = new Explanation("Multiply {0} by {1} to get {2}. " +
                                           "Place the result in the next column in the result line. There is one result line for each digit in {3}.",
                                           new RationalNumber(firstInt), new RationalNumber(secondInt), new RationalNumber(totalMult), SecondNum);
            }

            return Grid;
        }

        /// <summary>
        /// Performs one step in the multiplication addition part.
        /// </summary>
        /// <param name="expl">outputs the expression.</param>
        /// <returns>the resulting grid.</returns>
        private GridExplanation PerformAdditionStep(out Explanation expl)
        {
            // This method is only reached when _addColumn has a value, so the ?? 0 fallback is
            // never used.
            int curColumn = _addColumn ?? 0; //pulls from the _addColumn because its unconditionally true;
            var listInts = new List<int>();

            //takes all numbers in the necessary columns and adds them into listInts.
            for (int i = 0; i < SecondNum.NumDigits; i++)
            {
                // Reads one cell from each partial-product row (rows 3 onward), one row per
                // multiplier digit.
                listInts.Add(GetDigitFromCellIgnoringDecimal(Grid.Get(i + 3, curColumn)));
            }

            //adds the existing carry var from the previous iterations
            if (_addCarry > 0)
                listInts.Add(_addCarry);

            int listIntsSum = listInts.Sum();
            //stores the current computed number, and moves the carried over number to the _addCarry var.
            int curNumberInGrid = listIntsSum % 10;
            int carriedNum = listIntsSum / 10;

            //puts the current number into the answer line.
            //the added 3 is for the row in which the answer is in the grid.
            Grid = Grid.PutNumber(3 + _rowOffset, curColumn + 1, curNumberInGrid);
            _addCarry = carriedNum;

            //gets the number of digits after factoring in the offset
            //(rows with a lesser amount of digits are expected).
            int extraOffset = 0;
            // Finds how far left the widest partial product reaches. Row i is shifted i columns
            // left, so its digit count plus i gives its extent. Addition stops once that column is
            // covered.
            for (int i = 0; i < _rowOffset; i++)
                extraOffset = Math.Max(extraOffset, Grid.GetNumber(i + 3, Int32.MinValue, int.MaxValue).NumDigits + i);

            int addNumCol = Grid.MaxCol() - extraOffset + 1;

            //determines whether there's another column to run through in addition
            if (curColumn > addNumCol)
            {
                _addColumn = _addColumn - 1;
            }
            else
            {
                //this runs for the last digit; adds the carry if there is one
                //(because the while loop won't have an additional run).
                if (_addCarry > 0)
                    Grid = Grid.PutNumber(3 + _rowOffset, curColumn, _addCarry);

                _addColumn = null;
            }

            //concatenates all addition steps
            Node addStep = new RationalNumber(listInts.First());
            for (int i = 1; i < listInts.Count; i++)
                addStep = new Addition(addStep, new RationalNumber(listInts[i]));

            //creates the expl. for the addition statement.
            if (carriedNum > 0)
                expl = new Explanation("Add the numbers in each column. In this case, add {0} to get {1}, then place the {2} in the result line and carry the {3}.",
                                       addStep, new RationalNumber(listIntsSum), new RationalNumber(curNumberInGrid), new RationalNumber(carriedNum));
            else
                expl = new Explanation("Add the numbers in each column. In this case, add {0} to get {1}, then place the {2} in the result line.",
                                       addStep, new RationalNumber(listIntsSum), new RationalNumber(curNumberInGrid));

            return Grid;
        }


        /// <summary>
        /// Converts a number into an array of digits cast as strings.
        /// </summary>
        /// <param name="rn"></param>
        /// <returns></returns>
        static string[] ToDigitArray(RationalNumber rn)
        {
            // Keeps the decimal point attached to the digit after it, so "1.25" becomes "1", ".2",
            // "5". The point then takes no column of its own and digit columns line up as
            // integers.
            string s = rn.ToString();

            var digitArray = new List<string>();
            bool keepDecimalForNextChar = false;
            foreach (char c in s)
            {
                if (c == '.')
                {
                    keepDecimalForNextChar = true;
                    continue;
                }

                digitArray.Add((keepDecimalForNextChar ? "." : "") + c);
                keepDecimalForNextChar = false;
            }

            return digitArray.ToArray();
        }

        /// <summary>
        /// Tries to get a digit from a grid cell, ignoring decimal points.
        /// </summary>
        /// <param name="cell"></param>
        /// <returns>the integer digit value of the cell if it contains a single digit, otherwise 0.</returns>
        static int GetDigitFromCellIgnoringDecimal(GridCell cell)
        {
            #region Easy Symbol syntax check
            // A leading "." is stripped so a digit carrying an attached point still reads as that
            // digit.
            if (cell is SymbolCell && ((SymbolCell)cell).Symbol != null)
            {
                var s = ((SymbolCell)cell).Symbol;
                if (s.StartsWith("."))
                    s = s.Substring(1);
                if (s.Length == 1 && (s[0] >= '0') && (s[0] <= '9'))
                    return s[0] - '0';
            }
            #endregion

            #region Check Symbol node contents
            if (cell is NodeCell && ((NodeCell)cell).Node is RationalNumber)
            {
                var s = ((NodeCell)cell).Node.ToString();
                if (s.Length == 1 && Char.IsDigit(s[0]))
                    return s[0] - '0';
            }
            #endregion
         
            #region Check for MergeCell non-intuitive decimal syntax
            // Handles a point and a digit merged into one cell, which reads as just the digit.
            if (cell is MergeCell && ((MergeCell)cell).ChildCells.Length == 2 &&
                ((MergeCell)cell).ChildCells[0] is SymbolCell &&
                ((SymbolCell)((MergeCell)cell).ChildCells[0]).Symbol == "." &&
                ((MergeCell)cell).ChildCells[1] is NodeCell)
            {
                var s = ((NodeCell)((MergeCell)cell).ChildCells[1]).Node.ToString();
                if (s.Length == 1 && Char.IsDigit(s[0]))
                    return s[0] - '0';     
            }
            #endregion

            return 0;
        }


    }

}
