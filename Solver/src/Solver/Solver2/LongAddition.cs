using Solver2;
using Solver2.Factors;
using Solver.Solver2.Explanations;
using System;
using System.Linq;

namespace Solver.Solver2
{
    /// <summary>
    /// Rows: 0 holds the carries, 1 and 2 the addends, 3 the answer. Answer digits sit one column
    /// to the right of the column they came from.
    /// </summary>
    class LongAddition
    {
        internal readonly RationalNumber FirstNum;
        internal readonly RationalNumber SecondNum;

        internal GridExplanation Grid = new GridExplanation();
        private bool _first;

        private int _currentColumn;

        public LongAddition(RationalNumber first, RationalNumber second)
        {
            // Throw exception if either number is negative.
            if (first.IsNegative() || second.IsNegative())
            {
                throw new ArgumentException("Long addition cannot handle negative numbers.");
            }

            FirstNum = first;
            SecondNum = second;

            // Blank row for carry.
            Grid = Grid.PutRow(0, new RowExplanation());

            // Put the sum of the two numbers together.
            Grid = Grid.PutNumber(1, 0, FirstNum);

            Grid = Grid.PutNumber(2, 0, SecondNum);

            // The plus sign goes one column to the left of the leftmost addend cell, which moves
            // MinCol one step left.
            Grid = Grid.
                Put(2, Grid.MinCol() - 1, new NodeCell(LiteralNodes.OperatorLiteral.Plus)).
                UnderlineContent(2);

            // Has to run after both numbers are placed so that decimal columns are known, and
            // before _currentColumn is set.
            PositionAnswerDecimal();

            _first = true;
            // Summing starts at the rightmost column and moves left until MinCol, the plus-sign
            // column.
            _currentColumn = Grid.MaxCol();
        }

        public GridExplanation GetGrid()
        {
            return Grid;
        }

        public GridExplanation SumColumn(out Explanation expl)
        {
            if (IsDone())
            {
                expl = new Explanation("Rewrite.");
                return Grid;
            }

            // Get the current column.
            int first = GetDigitFromCell(Grid.Get(0, _currentColumn));
            int second = GetDigitFromCell(Grid.Get(1, _currentColumn));
            int third = GetDigitFromCell(Grid.Get(2, _currentColumn));

            int val = first + second + third;
            int carry = val / 10;
            int ansVal = val % 10;

            // Put the answer in the row 4, one column to the right.
            Grid = Grid.PutNumber(3, _currentColumn + 1, new RationalNumber((decimal)ansVal));

            // Decrement current column until we hit a numeric cell.
            do
            {
                // Steps over decimal-point columns, so the carry lands on the next column that
                // holds a digit.
                _currentColumn--;
            } while (IsDecimalPoint(Grid.Get(3, _currentColumn)));

            // If there's a carry, show it.
            if (carry > 0)
            {
                // Use the answer box if we are going off the left.
                int destinationRow = (_currentColumn == Grid.MinCol()) ? 3 : 0;

                Grid = Grid.PutNumber(destinationRow, _currentColumn + 1, new RationalNumber((decimal)carry));

                if (destinationRow == 0)
                {
                    Grid = Grid.AddClass(destinationRow, _currentColumn, "smallCell");
                }
            }

            String msg;
            // First column.
            if (_first)
            {
                msg = "Add the numbers together from the far right column.";
            }
            // Not the first column, but there's carry.
            else if (first > 0)
            {
                msg = "Add the numbers together from the next column to the left, including the carry digit.";
            }
            // Last case.
            else
            {
                msg = "Add the numbers together from the next column to the left.";
            }


            // If there is a carry, add an explanation of this.
            if (carry > 0)
            {
                expl = new Explanation(msg + " Since the result is greater than {0}, carry the tens digit to the next column.", new RationalNumber(10));
            }
            else
            {
                expl = new Explanation(msg);
            }

            _first = false;

            return Grid;
        }

        public bool IsDone()
        {
            // Done once the column pointer reaches the plus-sign column.
            return _currentColumn == Grid.MinCol();
        }

        public Explanation GetAnswer(out Explanation expl)
        {
            if (IsDone())
            {
                // Reads the answer back from row 3, decimal point included.
                var sum = Grid.GetNumber(3);
                expl = new Explanation("The sum of {0} and {1} is {2}.", FirstNum, SecondNum, sum);
                return new Explanation("{0}", sum);
            }

            // Both outputs are null until every column has been summed.
            expl = null;
            return null;
        }

        /// <summary>
        /// Puts a decimal point in the answer row if a decimal point is found in any row.
        /// </summary>
        private void PositionAnswerDecimal()
        {
            // Puts a decimal point in the answer row at each column where either addend has one.
            for (int i = Grid.MinCol(); i <= Grid.MaxCol(); i++)
            {
                if (IsDecimalPoint(Grid.Get(1, i)) || IsDecimalPoint(Grid.Get(2, i)))
                {
                    Grid = Grid.Put(3, i, new SymbolCell("."));
                }
            }
        }

        /// <summary>
        /// Returns true if the following cell contains a decimal.
        /// </summary>
        private static bool IsDecimalPoint(GridCell cell)
        {
            return (cell is SymbolCell && (cell as SymbolCell).Symbol == ".");
        }

        /// <summary>
        /// If the given cell contains a single digit, returns that digit.
        /// Otherwise it returns 0.
        /// 
        /// This method is used for LongAddition when the cell is a column with multiple characters.
        /// </summary>
        private static int GetDigitFromCell(GridCell cell)
        {
            if (cell is SymbolCell)
            {
                var sym = cell as SymbolCell;
                // Accepts only one ASCII digit from '0' to '9'; anything else gives 0.
                if (sym.Symbol != null && sym.Symbol.Length == 1 && sym.Symbol[0] >= '0' && sym.Symbol[0] <= '9')
                {
                    return sym.Symbol[0] - '0';
                }
            }
            else if (cell is NodeCell)
            {
                var node = cell as NodeCell;
                if (node.Node is RationalNumber)
                {
                    var str = node.Node.ToString();
                    if (str.Length == 1 && str[0] >= '0' && str[0] <= '9')
                    {
                        return str[0] - '0';
                    }
                }
            }

            return 0;
        }
    }


}
