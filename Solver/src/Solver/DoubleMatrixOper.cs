/*
 * Row-reduces a double matrix so that its three rows and three left columns become the identity,
 * which leaves the inverse of the original matrix in the right half. findInverse hands the whole
 * job to MatrixOper's reduced row echelon routine. The checkMatch and checkAllMatch methods each
 * search for a single row operation that moves an element or a row toward the identity, and they
 * stop at the first one that works. Every successful search ends in rowOper, which rewrites
 * cMatrixStr and records the display steps, so each call sees the matrix left by the previous one.
 * A search that finds nothing returns a holder whose last text is empty, and callers test for that
 * before trying the next option.
 */
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.General;
using Solver.Input;
using Solver.Solver2.Explanations;
using System;
using System.Collections;


namespace Solver
{
    class DoubleMatrixOper
    {
        /// <summary>
        /// Working state of the double matrix. It is replaced after every reduction or row
        /// operation and is read by all the search methods.
        /// </summary>
        private MatrixStr cMatrixStr;
        /// <summary>
        /// Shared problem settings, passed to every MatrixOper, equation solver and system solver
        /// created here.
        /// </summary>
        private ProblemInfo probInfo = new ProblemInfo();

        /// <summary>
        /// Parses the input into the working matrix and sets isDouble; every later re-parse of the
        /// matrix sets the flag again.
        /// </summary>
        public DoubleMatrixOper(string ins)
        {
            this.cMatrixStr = new MatrixStr(ins);
            this.cMatrixStr.isDouble = true;
        }

        /// <summary>
        /// Runs the full reduced row echelon routine on the whole double matrix and appends its
        /// steps. The last step is parsed back as the working matrix. Only when that matrix reports
        /// isIdentity is a final step added that shows its right half as the inverse; otherwise the
        /// steps end without that statement.
        /// </summary>
        public StepHolder findInverse()
        {
            StepHolder holder = new StepHolder();
            holder.merge(new MatrixOper(this.cMatrixStr.get_str(false, false, -1, -1, true), this.probInfo).reducedRowEchelon(false, false));
            this.cMatrixStr = new MatrixStr(holder.last);
            if (this.cMatrixStr.isIdentity)
            {
                holder.add(this.cMatrixStr.getRightOfDouble().get_str(false, false, -1, -1, false), "The right side of the double matrix is now the inverse of the original matrix.");
            }
            return holder;
        }

        /// <summary>
        /// Scans the left block row by row for the first element that differs from its identity
        /// value. It then tries to fix that element with one of the other two rows whose element in
        /// the same column already matches the identity. The scan returns at the first step
        /// produced, and if no step is produced it returns the empty holder.
        /// </summary>
        public StepHolder checkMatch1of3()
        {
            StepHolder holder = new StepHolder();
            for (int i = 0; i <= 2; i++)
            {
                for (int j = 0; j <= 2; j++)
                {
                    if (!this.cMatrixStr.elementIdentity(i, j))
                    {
                        // The two rows other than i, in ascending order; for example, for i = 1
                        // they are 0 and 2.
                        int firstOtherRow = 0;
                        int secondOtherRow = 0;
                        if (i == 1)
                        {
                            firstOtherRow = 0;
                            secondOtherRow = 2;
                        }
                        else if (i == 2)
                        {
                            firstOtherRow = 0;
                            secondOtherRow = 1;
                        }
                        else if (i == 0)
                        {
                            firstOtherRow = 1;
                            secondOtherRow = 2;
                        }
                        if (this.cMatrixStr.elementIdentity(firstOtherRow, j))
                        {
                            holder.merge(this.checkMatch(i, j, firstOtherRow));
                        }
                        // An empty last text means the first attempt was skipped or had no
                        // solution, so the second other row gets its turn.
                        if ((holder.last == "") && this.cMatrixStr.elementIdentity(secondOtherRow, j))
                        {
                            holder.merge(this.checkMatch(i, j, secondOtherRow));
                        }
                        if (holder.last != "")
                        {
                            return holder;
                        }
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Like checkMatch1of3, but it looks only at diagonal elements, so it aims to produce a
        /// leading 1. Here the second other row is tried only when the first row's element does not
        /// match the identity, not when the first attempt fails.
        /// </summary>
        public StepHolder checkMatch1of3One()
        {
            StepHolder holder = new StepHolder();
            for (int i = 0; i <= 2; i++)
            {
                for (int j = 0; j <= 2; j++)
                {
                    if ((i == j) && !this.cMatrixStr.elementIdentity(i, j))
                    {
                        int firstOtherRow = 0;
                        int secondOtherRow = 0;
                        if (i == 1)
                        {
                            firstOtherRow = 0;
                            secondOtherRow = 2;
                        }
                        else if (i == 2)
                        {
                            firstOtherRow = 0;
                            secondOtherRow = 1;
                        }
                        else if (i == 0)
                        {
                            firstOtherRow = 1;
                            secondOtherRow = 2;
                        }
                        if (this.cMatrixStr.elementIdentity(firstOtherRow, j))
                        {
                            holder.merge(this.checkMatch(i, j, firstOtherRow));
                        }
                        else if (this.cMatrixStr.elementIdentity(secondOtherRow, j))
                        {
                            holder.merge(this.checkMatch(i, j, secondOtherRow));
                        }
                        if (holder.last != "")
                        {
                            return holder;
                        }
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Like checkMatch1of3, but it acts only when both other rows already match the identity in
        /// column j, and it then always works with the first of them.
        /// </summary>
        public StepHolder checkMatch2of3()
        {
            StepHolder holder = new StepHolder();
            for (int i = 0; i <= 2; i++)
            {
                for (int j = 0; j <= 2; j++)
                {
                    if (!this.cMatrixStr.elementIdentity(i, j))
                    {
                        int firstOtherRow = 0;
                        int secondOtherRow = 0;
                        if (i == 1)
                        {
                            firstOtherRow = 0;
                            secondOtherRow = 2;
                        }
                        else if (i == 2)
                        {
                            firstOtherRow = 0;
                            secondOtherRow = 1;
                        }
                        else if (i == 0)
                        {
                            firstOtherRow = 1;
                            secondOtherRow = 2;
                        }
                        if (this.cMatrixStr.elementIdentity(firstOtherRow, j) & this.cMatrixStr.elementIdentity(secondOtherRow, j))
                        {
                            holder.merge(this.checkMatch(i, j, firstOtherRow));
                        }
                        if (holder.last != "")
                        {
                            return holder;
                        }
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Finds the multiplier x for one row operation that gives element (r, c) its identity
        /// value, by solving a one-variable linear equation. On the diagonal the operation is R_r =
        /// x*R_r + R_otherRow, so the equation is a(r,c)*x + a(otherRow,c) = 1. Off the diagonal it
        /// is R_r = x*R_otherRow + R_r, giving a(otherRow,c)*x + a(r,c) = 0. No step is produced
        /// when the equation has no solution.
        /// </summary>
        public StepHolder checkMatch(int r, int c, int otherRow)
        {
            StepHolder holder = new StepHolder();
            string equation = null;
            string identityValue = null;
            // Example on the diagonal: a(r,r) = 2 and a(otherRow,r) = 0 give 2*x+0=+1, so x = 1/2
            // and R_r becomes 1/2*R_r + R_otherRow, which turns element (r,r) into 1.
            if (r == c)
            {
                identityValue = "+1";
            }
            else
            {
                identityValue = "+0";
            }
            // Example off the diagonal: a(otherRow,c) = 1 and a(r,c) = 3 give 1*x+3=+0, so x = -3
            // and R_r becomes -3*R_otherRow + R_r, which turns element (r,c) into 0.
            if (r == c)
            {
                equation = this.cMatrixStr.get_element(r, c).str + "*x" + this.cMatrixStr.get_element(otherRow, c).addplus() + "=" + identityValue;
            }
            else
            {
                equation = this.cMatrixStr.get_element(otherRow, c).str + "*x" + this.cMatrixStr.get_element(r, c).addplus() + "=" + identityValue;
            }
            // The solved value is read from the right side of the solver's last step.
            StepHolder solution = new EquationOperCore(equation, this.probInfo, "x").Solve();
            if (!solution.noSolution)
            {
                if (r == c)
                {
                    holder.merge(this.rowOper(new EquationStr(solution.last).RightSide.str, r, "+1", otherRow, r));
                }
                else
                {
                    holder.merge(this.rowOper(new EquationStr(solution.last).RightSide.str, otherRow, "+1", r, r));
                }
            }
            return holder;
        }

        /// <summary>
        /// Tries the row pairs (0,1), (1,2) and (0,2) in that order and stops at the first pair
        /// that yields a row operation.
        /// </summary>
        private StepHolder checkAllMatch()
        {
            StepHolder holder = new StepHolder();
            holder.merge(this.checkAllMatch(0, 1));
            if (holder.last == "")
            {
                holder.merge(this.checkAllMatch(1, 2));
                if (holder.last == "")
                {
                    holder.merge(this.checkAllMatch(0, 2));
                }
            }
            return holder;
        }

        /// <summary>
        /// Looks for multipliers x and y such that x*R_row1 + y*R_row2 equals an identity row
        /// across the three left columns, then replaces one of the two rows with that combination.
        /// It targets row2 first and then row1, skipping any target row that is already an identity
        /// row.
        /// </summary>
        private StepHolder checkAllMatch(int row1, int row2)
        {
            var holder = new StepHolder();

            string eqString = "";
            string toSolve = "";
            int currentRow = 0;
            int otherRow = 0;
            // The loop runs at most twice: currentRow 0 picks row2 as the target and currentRow 1
            // picks row1. A usable solution breaks out early with otherRow still naming the
            // target.
            do
            {
                if (currentRow == 0)
                    otherRow = row2;
                else
                    otherRow = row1;
                currentRow = currentRow + 1;

                toSolve = "";
                if (!this.cMatrixStr.rowIsIdentity(otherRow))
                {
                    for (int col = 0; col <= 2; col++)
                    {
                        if (col > 0)
                            toSolve += ",";
                        // Each column gives one equation: a(row1,col)*x + a(row2,col)*y equals 1
                        // when col is the target row and 0 otherwise. For example, target row 0
                        // gives right sides +1, +0 and +0 for columns 0, 1 and 2.
                        toSolve += this.cMatrixStr.get_element(row1, col).addplus() + "*x";
                        toSolve += this.cMatrixStr.get_element(row2, col).addplus() + "*y";
                        if (otherRow == col)
                            toSolve += "=+1";
                        else
                            toSolve += "=+0";
                    }
                    // Results flagged as having no solution or as always true are skipped, so only
                    // a definite pair of values is used.
                    StepHolder solution = new EquationSystemOper(toSolve, this.probInfo).SolveSubstitution(false);
                    if (!solution.noSolution & !solution.alwaysTrue)
                    {
                        eqString = solution.last;
                        break;
                    }
                }
            }
            while (currentRow != 2);

            // Maps each solved variable name, with its leading sign removed, to its value, so that
            // x and y can be fetched by name.
            Hashtable table = new Hashtable();
            if (eqString != "")
            {
                foreach (EquationStr eq in new EquationSystemStr(eqString).getAllEq())
                {
                    table[eq.LeftSide.removeFrontOper()] = eq.RightSide.str;
                    table[eq.LeftSide.removeFrontOper()] = eq.RightSide.str;
                }
                // Replaces the target row with x*R_row1 + y*R_row2. eqString stays empty when
                // neither target worked, and then no step is added.
                holder.merge(this.rowOper(Convert.ToString(table["x"]), row1, Convert.ToString(table["y"]), row2, otherRow));
            }
            return holder;
        }

        /// <summary>
        /// Replaces row replaceRow with row1Mult*R_row1 + row2mult*R_row2 in the working matrix and
        /// records three kinds of steps. The first shows the operation written symbolically in the
        /// replaced row, the second shows the same row with unsimplified element expressions, and
        /// the rest show each element being simplified. The simplified matrix from the last step
        /// becomes the new working matrix.
        /// </summary>
        public StepHolder rowOper(string row1Mult, int row1, string row2mult, int row2, int replaceRow)
        {
            StepHolder holder = new StepHolder();
            string combined = null;
            string operationText = null;
            MatrixStr shownMatrix = null;
            // shownMatrix is a copy shown in the first step, with the replaced row written as the
            // symbolic operation instead of values.
            shownMatrix = new MatrixStr(this.cMatrixStr.get_str(false, false, -1, -1, false));
            shownMatrix.isDouble = true;
            // operationExpr fills every cell of the replaced row in shownMatrix; operationText is
            // the same expression preceded by the target row label and an equals sign.
            string operationExpr = row1Mult + "*R「" + Convert.ToString(row1 + 1) + "」" + new ExprStr(row2mult).addplus() + "*R「" + Convert.ToString(row2 + 1) + "」";
            operationText = "R「" + Convert.ToString(replaceRow + 1) + "」=" + row1Mult + "*R「" + Convert.ToString(row1 + 1) + "」" + new ExprStr(row2mult).addplus() + "*R「" + Convert.ToString(row2 + 1) + "」";
            // The plus sign right after a row label is swapped for the PLUS token, the same token
            // LinearTransformation places between vectors in its display strings.
            operationText = operationText.Replace("」+", "」PLUS");
            // Each column reads both source elements before writing that column of replaceRow, so
            // replaceRow may be row1 or row2 itself. The stored values are left unsimplified at
            // this point.
            for (int col = 0; col <= (this.cMatrixStr.columnCount() - 1); col++)
            {
                combined = row1Mult + "*" + this.cMatrixStr.get_element(row1, col).str + new ExprStr(row2mult).addplus() + "*" + this.cMatrixStr.get_element(row2, col).str;
                this.cMatrixStr.set_element(replaceRow, col, new ExprStr(combined));
                shownMatrix.set_element(replaceRow, col, new ExprStr(operationExpr));
            }
            string rowNumber = Convert.ToString(replaceRow + 1);
            ProbStep step2 = new ProbStep();
            step2.Add(Explanation.MakeWordExplanation("Replace row {0} ({1}) with the row operation {2} in order to convert some elements in the row into their corresponding identity matrix elements.", new object[] { rowNumber, "R「" + rowNumber + "」", operationText }));
            step2.Add(new Explanation("{0}", new object[] { ProbStep.cleanStep(shownMatrix.get_str(false, false, -1, -1, false)) }));
            step2.Add(new Explanation("{0}", new object[] { operationText }));
            holder.Add(step2);
            ProbStep step3 = new ProbStep();
            step3.Add(Explanation.MakeWordExplanation("Replace row {0} ({1}) with the actual values of the elements for the row operation {2}.", new object[] { rowNumber, "R「" + rowNumber + "」", operationText }));
            step3.Add(new Explanation("{0}", new object[] { ProbStep.cleanStep(this.cMatrixStr.get_str(false, false, -1, -1, false)) }));
            step3.Add(new Explanation("{0}", new object[] { operationText }));
            holder.Add(step3);

            StepHolder simplified = new MatrixOper(this.cMatrixStr.get_str(false, false, -1, -1, false), this.probInfo).simplifyEachElement();
            // The MATRIX marker in the simplified steps gets the row count appended, and the next
            // replacement turns ENDMATRIX<n> back into plain ENDMATRIX.
            simplified.replaceVarWithValue("MATRIX", "MATRIX<" + this.cMatrixStr.rows.Count + ">");
            simplified.replaceVarWithValue("ENDMATRIX<" + this.cMatrixStr.rows.Count + ">", "ENDMATRIX");
            holder.merge(simplified);
            // The re-parsed matrix is marked as a double matrix again, as in the constructor.
            this.cMatrixStr = new MatrixStr(holder.last);
            this.cMatrixStr.isDouble = true;
            return holder;
        }
    }
}
