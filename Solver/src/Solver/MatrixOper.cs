using System.Collections.Generic;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.Input;

namespace Solver
{
    /// <summary>
    /// Operations on one matrix in solver format (see MatrixStr): determinant, inverse, row
    /// reduction, null space and element-wise simplifying. Each element that is computed is
    /// simplified with PolyOper.
    /// </summary>
    internal class MatrixOper
    {
        private readonly string cMatrixTxt;
        private MatrixStr cMatrixStr;
        private readonly ProblemInfo probInfo;

        public MatrixOper(string ins, ProblemInfo pInfo)
        {
            cMatrixTxt = ins;
            cMatrixStr = new MatrixStr(ins);
            probInfo = pInfo;
        }

        private static readonly Regex PlainElement = new Regex("^([0-9.]+|[a-zA-Z])$");

        /// <summary>The element as a factor: in parentheses unless it is a plain number or one letter.</summary>
        private static string factor(ExprStr e)
        {
            string s = e.str.TrimStart('+');
            return PlainElement.IsMatch(s) ? s : "(" + s + ")";
        }

        private static bool isZero(ExprStr e)
        {
            string s = e.str.Replace("+", "").Trim();
            return s != "" && !e.hasVariable() && e.toDecimal() == 0;
        }

        private static bool isOne(ExprStr e)
        {
            return !e.hasVariable() && e.str.Replace("+", "").Trim() != "" && e.toDecimal() == 1;
        }

        private string simplifyText(string expr)
        {
            return new PolyOper(expr, probInfo).simplify(false).lastOrOriginal(expr).TrimStart('+');
        }

        private string matrixText(MatrixStr m)
        {
            return m.get_str(false, false, -1, -1, m.isDouble);
        }

        /// <summary>
        /// The determinant: ad-bc for a 2x2 matrix, otherwise expansion by cofactors along the
        /// first row. A matrix that is not square gets a step saying the determinant cannot be found.
        /// </summary>
        public StepHolder determinant()
        {
            StepHolder sh = new StepHolder();
            int n = cMatrixStr.rowCount();
            if (n == 0 || n != cMatrixStr.columnCount())
            {
                sh.add("The determinant cannot be found.", "Only a square matrix has a determinant.");
                return sh;
            }
            if (n == 1)
            {
                sh.add(cMatrixStr.get_element(0, 0).str.TrimStart('+'), "The determinant of a #1#x#1# matrix is its only element.");
                return sh;
            }
            string expr;
            if (n == 2)
            {
                expr = factor(cMatrixStr.get_element(0, 0)) + "*" + factor(cMatrixStr.get_element(1, 1)) + "-" +
                       factor(cMatrixStr.get_element(0, 1)) + "*" + factor(cMatrixStr.get_element(1, 0));
                sh.add(expr, "The determinant of a #2#x#2# matrix #MATRIXD,a,b:c,dENDMATRIX# is #ad-bc#.");
            }
            else
            {
                string expansion = "";
                expr = "";
                StepHolder minors = new StepHolder();
                for (int j = 0; j < n; j++)
                {
                    MatrixStr minor = new MatrixStr(n - 1, n - 1);
                    for (int r = 1; r < n; r++)
                        for (int c = 0, mc = 0; c < n; c++)
                            if (c != j)
                                minor.set_element(r - 1, mc++, cMatrixStr.get_element(r, c));
                    string sign = j % 2 == 0 ? "+" : "-";
                    expansion += sign + factor(cMatrixStr.get_element(0, j)) + "*" + minor.get_str(true);
                    StepHolder minorDet = new MatrixOper(minor.get_str(), probInfo).determinant();
                    minorDet.CreateMoreSteps("Find the determinant of #" + minor.get_str(true) + "#.");
                    minors.merge(minorDet);
                    expr += sign + factor(cMatrixStr.get_element(0, j)) + "*(" + minorDet.last + ")";
                }
                sh.add(expansion.TrimStart('+'), "Expand along the first row: multiply each element by the determinant of the matrix left when its row and column are removed, with signs alternating #+#, #-#.");
                sh.merge(minors);
                expr = expr.TrimStart('+');
                sh.add(expr, "Put the determinants of the smaller matrices in the expansion.");
            }
            StepHolder value = new PolyOper(expr, probInfo).simplify(false);
            value.CreateMoreSteps("Simplify to find the determinant.");
            sh.merge(value);
            return sh;
        }

        /// <summary>
        /// The inverse, by row reducing the double matrix [A|I] until its left side is the
        /// identity (DoubleMatrixOper). When the matrix is not square or its determinant is 0, the
        /// last step is "No Inverse".
        /// </summary>
        public StepHolder inverse()
        {
            StepHolder sh = new StepHolder();
            StepHolder det = determinant();
            det.CreateMoreSteps("Find the determinant to check that the inverse exists.");
            sh.merge(det);
            if (det.last.Contains("cannot") || new PolyStr(det.last).IsZero())
            {
                sh.add("No Inverse", "Since the determinant is #0# or cannot be found, the matrix has no inverse.");
                return sh;
            }
            int n = cMatrixStr.rowCount();
            MatrixStr doubleMatrix = new MatrixStr(n, 2 * n, true);
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    doubleMatrix.set_element(i, j, cMatrixStr.get_element(i, j));
                    doubleMatrix.set_element(i, n + j, new ExprStr(i == j ? "1" : "0"));
                }
            string doubleText = doubleMatrix.get_str(false, false, -1, -1, true);
            sh.add(doubleText, "Write the double matrix with the identity matrix on the right side.");
            sh.merge(new DoubleMatrixOper(doubleText).findInverse());
            return sh;
        }

        /// <summary>
        /// Row reduces with swaps, scaling and row replacement, one step per row operation. With
        /// echelonOnly the entries above each pivot stay (row echelon form); with
        /// skipFirstColumn the first column takes no pivot, so each row is solved for a later
        /// variable. For a double matrix only its left part takes pivots. Only an element without
        /// variables is taken as a pivot. A matrix that needs no
        /// operation gets one step saying so.
        /// </summary>
        public StepHolder reducedRowEchelon(bool echelonOnly, bool skipFirstColumn)
        {
            StepHolder sh = new StepHolder();
            MatrixStr m = cMatrixStr;
            int rows = m.rowCount();
            int pivotColumns = m.isDouble ? (m.doubleColumns >= 0 ? m.doubleColumns : rows) : m.columnCount();
            int row = 0;
            for (int col = skipFirstColumn ? 1 : 0; col < pivotColumns && row < rows; col++)
            {
                int pivot = -1;
                for (int r = row; r < rows && pivot < 0; r++)
                    if (!isZero(m.get_element(r, col)) && !m.get_element(r, col).hasVariable())
                        pivot = r;
                if (pivot < 0)
                    continue;
                if (pivot != row)
                {
                    List<ExprStr> swap = m.rows[pivot];
                    m.rows[pivot] = m.rows[row];
                    m.rows[row] = swap;
                    sh.add(matrixText(m), "Swap row #" + (row + 1) + "# and row #" + (pivot + 1) + "# to bring a nonzero element to the pivot position.");
                }
                ExprStr p = m.get_element(row, col);
                if (!isOne(p))
                {
                    string divisor = factor(p);
                    for (int c = 0; c < m.columnCount(); c++)
                        m.set_element(row, c, new ExprStr(simplifyText(factor(m.get_element(row, c)) + "/" + divisor)));
                    sh.add(matrixText(m), "Divide row #" + (row + 1) + "# by #" + divisor + "# to make the pivot #1#.");
                }
                for (int r = echelonOnly ? row + 1 : 0; r < rows; r++)
                {
                    ExprStr f = m.get_element(r, col);
                    if (r == row || isZero(f))
                        continue;
                    string times = factor(f);
                    for (int c = 0; c < m.columnCount(); c++)
                        m.set_element(r, c, new ExprStr(simplifyText(factor(m.get_element(r, c)) + "-" + times + "*" + factor(m.get_element(row, c)))));
                    sh.add(matrixText(m), "Subtract #" + times + "# times row #" + (row + 1) + "# from row #" + (r + 1) + "# to make the element in column #" + (col + 1) + "# #0#.");
                }
                row++;
            }
            if (sh.last == "")
                sh.add(matrixText(m), "The matrix is already in " + (echelonOnly ? "row echelon form." : "reduced row echelon form."));
            return sh;
        }

        /// <summary>Pivot column of each row of a reduced matrix, -1 for a zero row.</summary>
        private static int[] pivotColumns(MatrixStr reduced, int columns)
        {
            int[] pivots = new int[reduced.rowCount()];
            for (int r = 0; r < reduced.rowCount(); r++)
            {
                pivots[r] = -1;
                for (int c = 0; c < columns && pivots[r] < 0; c++)
                    if (!isZero(reduced.get_element(r, c)))
                        pivots[r] = c;
            }
            return pivots;
        }

        /// <summary>
        /// A basis of the null space: after row reduction each free column gives one vector,
        /// with 1 for its own variable and the negated column entries for the pivot variables.
        /// The last step is the set of these column vectors (the zero vector when no column is free).
        /// </summary>
        public StepHolder nullspace()
        {
            StepHolder sh = new StepHolder();
            StepHolder rref = reducedRowEchelon(false, false);
            rref.CreateMoreSteps("Find the reduced row echelon form of the matrix.");
            sh.merge(rref);
            MatrixStr reduced = new MatrixStr(rref.last);
            int columns = reduced.columnCount();
            int[] pivots = pivotColumns(reduced, columns);
            List<string> basis = new List<string>();
            for (int free = 0; free < columns; free++)
            {
                if (System.Array.IndexOf(pivots, free) >= 0)
                    continue;
                MatrixStr v = new MatrixStr(columns, 1);
                v.set_element(free, 0, new ExprStr("1"));
                for (int r = 0; r < pivots.Length; r++)
                    if (pivots[r] >= 0)
                        v.set_element(pivots[r], 0, new ExprStr(simplifyText("-" + factor(reduced.get_element(r, free)))));
                basis.Add(v.get_str());
            }
            if (basis.Count == 0)
                basis.Add(new MatrixStr(columns, 1).get_str());
            sh.add("<Z>SET," + string.Join(",", basis) + "<z>", "Each free variable gives one vector of the null space: set it to #1#, the other free variables to #0#, and solve the rows for the pivot variables.");
            return sh;
        }

        /// <summary>
        /// Solves the system of the augmented matrix [A|b] by row reduction. The last step is the
        /// solution vector, the free variables x「j」 kept as they are; with vectorPlusSubspace it is
        /// written as a particular solution plus a combination of null space vectors. An
        /// inconsistent system ends with "No Solution".
        /// </summary>
        public StepHolder solveGaussReturnVector(bool vectorPlusSubspace)
        {
            StepHolder sh = new StepHolder();
            StepHolder rref = reducedRowEchelon(false, false);
            rref.CreateMoreSteps("Row reduce the augmented matrix.");
            sh.merge(rref);
            MatrixStr reduced = new MatrixStr(rref.last);
            if (!reduced.isConsistent)
            {
                sh.add("No Solution", "A row of zeros equals a nonzero constant, so the system has no solution.");
                return sh;
            }
            int variables = reduced.columnCount() - 1;
            int[] pivots = pivotColumns(reduced, variables);
            MatrixStr particular = new MatrixStr(variables, 1);
            MatrixStr solution = new MatrixStr(variables, 1);
            string combination = "";
            for (int free = 0; free < variables; free++)
            {
                if (System.Array.IndexOf(pivots, free) >= 0)
                    continue;
                string name = "x「" + (free + 1) + "」";
                solution.set_element(free, 0, new ExprStr(name));
                MatrixStr v = new MatrixStr(variables, 1);
                v.set_element(free, 0, new ExprStr("1"));
                for (int r = 0; r < pivots.Length; r++)
                    if (pivots[r] >= 0)
                        v.set_element(pivots[r], 0, new ExprStr(simplifyText("-" + factor(reduced.get_element(r, free)))));
                combination += "+" + name + v.get_str();
            }
            for (int r = 0; r < pivots.Length; r++)
            {
                if (pivots[r] < 0)
                    continue;
                string value = factor(reduced.get_element(r, variables));
                for (int free = 0; free < variables; free++)
                    if (System.Array.IndexOf(pivots, free) < 0 && !isZero(reduced.get_element(r, free)))
                        value += "-" + factor(reduced.get_element(r, free)) + "*x「" + (free + 1) + "」";
                particular.set_element(pivots[r], 0, new ExprStr(simplifyText(factor(reduced.get_element(r, variables)))));
                solution.set_element(pivots[r], 0, new ExprStr(simplifyText(value)));
            }
            if (vectorPlusSubspace)
                sh.add(particular.get_str() + combination, "Write the solution as one solution of the system plus any combination of the vectors the free variables multiply.");
            else
                sh.add(solution.get_str(), "Solve each row for its pivot variable and write the solution as a vector.");
            return sh;
        }

        /// <summary>Sums, scalar multiples and products of the matrices in the text (MatrixPolyOper).</summary>
        public StepHolder simplify(bool simplifyElements)
        {
            return new MatrixPolyOper(cMatrixTxt, probInfo).simplify(simplifyElements);
        }

        /// <summary>One step with every element simplified, or no step when none changes.</summary>
        public StepHolder simplifyEachElement()
        {
            StepHolder sh = new StepHolder();
            MatrixStr m = new MatrixStr(cMatrixTxt);
            bool changed = false;
            for (int r = 0; r < m.rowCount(); r++)
                for (int c = 0; c < m.columnCount(); c++)
                {
                    string before = m.get_element(r, c).str.TrimStart('+');
                    string after = simplifyText(before);
                    if (after != before)
                    {
                        m.set_element(r, c, new ExprStr(after));
                        changed = true;
                    }
                }
            if (changed)
                sh.add(m.get_str(), "Simplify each element of the matrix.");
            return sh;
        }

        /// <summary>One step with the given variable factored out of each element that holds it.</summary>
        public StepHolder factorEachElement(string var)
        {
            StepHolder sh = new StepHolder();
            MatrixStr m = new MatrixStr(cMatrixTxt);
            bool changed = false;
            for (int r = 0; r < m.rowCount(); r++)
                for (int c = 0; c < m.columnCount(); c++)
                {
                    string before = m.get_element(r, c).str.TrimStart('+');
                    if (!m.get_element(r, c).hasVariable(var))
                        continue;
                    string after = new PolyOper(before, probInfo).factor().lastOrOriginal(before).TrimStart('+');
                    if (after != before)
                    {
                        m.set_element(r, c, new ExprStr(after));
                        changed = true;
                    }
                }
            if (changed)
                sh.add(m.get_str(), "Factor #" + var + "# from each element.");
            return sh;
        }
    }
}
