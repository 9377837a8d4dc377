/*
 * Solves equations whose sides are sums of matrices written in the solver's MATRIX...ENDMATRIX
 * text, and records every rewrite as a step in a StepHolder. solveMatrix is the entry point. It
 * first tries element-by-element equality (solve). Next it tries the one-term A*X=B form, which
 * multiplies by inverses. Then it tries equations without matrix products, which move constant
 * terms across. Each later branch runs only while no step has been recorded. The parsed equation
 * cMatrixEqStr is overwritten as each rewrite happens, so later steps, and later calls on the same
 * instance, work on the rewritten equation. Sub-problems are solved by new instances built from
 * equation text, and their steps are merged in.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Core;
using Solver.Equations;
using Solver.Input;

#endregion

namespace Solver
{
    internal partial class MatrixEquationOper
    {
        /// <summary>
        /// The constructor replaces this initial value with the caller's ProblemInfo.
        /// </summary>
        private readonly ProblemInfo probInfo = new ProblemInfo();
        /// <summary>
        /// The equation as currently rewritten; most methods replace it after each step they
        /// record.
        /// </summary>
        private MatrixEquationStr cMatrixEqStr;

        public MatrixEquationOper(string ins, ProblemInfo pInfo)
        {
            // A factor written with a leading plus, as in 2*+X, becomes 2*X before parsing.
            cMatrixEqStr = new MatrixEquationStr(ins.Replace("*+", "*"), pInfo);
            probInfo = pInfo;
        }

        /// <summary>
        /// Simplifies each side separately, shows each side's steps as whole equations, then drops
        /// all-zero matrix terms from the left; the final step is always added, even when nothing
        /// was dropped.
        /// </summary>
        public StepHolder simplifyMatrixEquation()
        {
            StepHolder stepHolder = new StepHolder();
            StepHolder hold = new StepHolder();
            StepHolder hold2 = new StepHolder();

            // The right side is simplified first, but its steps are merged after the left side's
            // steps below, so the left side's steps come first.
            hold2.merge(new MatrixPolyOper(cMatrixEqStr.RightSide.str.Replace("*+", "*"), probInfo).simplify());
            hold.merge(new MatrixPolyOper(cMatrixEqStr.LeftSide.str.Replace("*+", "*"), probInfo).simplify());
            hold2.CreateMoreSteps("Simplify the right side of the equation.");
            hold.CreateMoreSteps("Simplify the left side of the equation.");


            // A side's steps are shown only if simplifying changed it; replaceFrontPlus makes "+A"
            // and "A" compare equal.
            if (cMatrixEqStr.LeftSide.replaceFrontPlus() !=
                new CompoundPolyStr(hold.last).replaceFrontPlus())
            {
                // While merging, endPoly holds "=" plus the unchanged right side, so each
                // left-side step reads as a full equation; it is emptied again so it does not
                // spill into later steps.
                stepHolder.endPoly = "=" + cMatrixEqStr.RightSide.str;
                stepHolder.merge(hold);
                stepHolder.endPoly = "";
            }
            if (cMatrixEqStr.RightSide.replaceFrontPlus() !=
                new CompoundPolyStr(hold2.last).replaceFrontPlus())
            {
                // Right-side steps are prefixed with the already simplified left side;
                // lastOrOriginal falls back to the original text when that side produced no steps.
                stepHolder.startPoly = hold.lastOrOriginal(cMatrixEqStr.LeftSide.str) + "=";
                stepHolder.merge(hold2);
                stepHolder.startPoly = "";
            }
            string LastStep = hold.lastOrOriginal(cMatrixEqStr.LeftSide.str) + "=" +
                              hold2.lastOrOriginal(cMatrixEqStr.RightSide.str);
            cMatrixEqStr = new MatrixEquationStr(LastStep, probInfo);

            // After simplifying, terms on the left that are all-zero matrices are dropped. The
            // equation is rebuilt from the remaining terms one by one, so every non-zero term
            // stays on the left side.
            Collection<MatrixExprStr> group = new MatrixPolyStr(cMatrixEqStr.LeftSide.str).getExprAll();
            string nonNullLeft = "";
            foreach (MatrixExprStr matExpr in group)
            {
                if (!matExpr.isNullMatrix())
                {
                    nonNullLeft += matExpr.str;
                    // If every left term is a null matrix, nothing is rebuilt here and the
                    // equation stays as simplified.
                    cMatrixEqStr =
                        new MatrixEquationStr(nonNullLeft + "=" + cMatrixEqStr.RightSide.str, probInfo);
                }
            }
            stepHolder.add(cMatrixEqStr.str, "Adding the null matrix to any matrix is a matrix itself.");
            return stepHolder;
        }

        /// <summary>
        /// For one term per side with unknowns only on the left: each known matrix factor is
        /// inverted, the factor holding the unknown is renamed x, and each inverse is multiplied
        /// onto both sides in turn. An x=matrix result is then expanded into scalar equations.
        /// </summary>
        public StepHolder solveMatrix_AXEqualBForm()
        {
            StepHolder stepHolder = new StepHolder();
            string matrixName = "";
            string nextStr1 = "";
            string nextStr2 = "";

            // B=AX is handled by swapping the sides and solving recursively; the current equation
            // is still B=AX, so the A*X=B branch below is skipped.
            if (new MatrixEquationStr(cMatrixEqStr.str, probInfo).isBEqualAX())
                stepHolder.merge(new MatrixEquationOper(cMatrixEqStr.RightSide.str + "=" + cMatrixEqStr.LeftSide.str, probInfo).solveMatrix_AXEqualBForm());

            if (new MatrixEquationStr(cMatrixEqStr.str, probInfo).isAXEqualB())
            {
                foreach (object o in cMatrixEqStr.lefts.getExprAll())
                {
                    foreach (MatrixExprStr mExpr in ((MatrixExprStr)o).getMatrices())
                    {
                        if (!mExpr.hasVariable())
                        {
                            StepHolder cStep = new StepHolder();
                            // mExpr.matrix is the factor's matrix only when the factor holds
                            // exactly one matrix.
                            MatrixOper cMatrix = new MatrixOper(mExpr.matrix.str, probInfo);
                            cStep.merge(cMatrix.inverse());
                            cStep.CreateMoreSteps("Find the inverse matrix of #" + mExpr.str + "#.");
                            stepHolder.merge(cStep);
                            // Inverses are collected left to right, comma-separated, for the
                            // multiplication loop below.
                            nextStr1 += cStep.lastOrOriginal(mExpr.str) + ",";

                            // The inverse step reports failure with the literal text "Inverse
                            // cannot be found.". When any inverse fails, the solve stops there.
                            if (!(cStep.lastOrOriginal(mExpr.str) == "Inverse cannot be found."))
                                continue;

                            stepHolder.add("The matrix equation cannot be solved", "There is no invese matrix for #" + mExpr.str + "# and the matrix equation #" + cMatrixEqStr.str + "# can not be solved.");
                            return stepHolder;
                        }

                        string newStr = "";
                        // A matrix factor with unknown elements is replaced whole by x. For a
                        // plain variable factor, the MATRIX and END markers are first masked as !
                        // and $, so that replacing, say, X cannot change the X inside "MATRIX".
                        if (mExpr.matrixCount > 0)
                        {
                            newStr = cMatrixEqStr.LeftSide.str.Replace(mExpr.str, "x") + "=" +
                                     cMatrixEqStr.RightSide.str;
                        }
                        else
                        {
                            newStr = cMatrixEqStr.LeftSide.str.Replace("MATRIX", "!").Replace("END", "$")
                                .Replace(mExpr.str, "x").Replace("!",
                                    "MATRIX").Replace("$", "END") + "=" + cMatrixEqStr.RightSide.str;
                        }
                        cMatrixEqStr = new MatrixEquationStr(newStr, probInfo);
                        // Remembers the factor now called x, so x can be mapped back to it at the
                        // end.
                        matrixName = mExpr.str;
                    }
                }
                nextStr1 = nextStr1.TrimEnd(new[] { ',' });

                // Commas also separate matrix elements, so the list is split only where one
                // inverse ends, at "ENDMATRIX,". For example,
                // "MATRIX...ENDMATRIX,MATRIX...ENDMATRIX" gives two entries.
                string[] array = nextStr1.Replace("ENDMATRIX,", "ENDMATRIX?").Split(new[] { '?' });
                for (int j = 0; j < array.Length; j++)
                {
                    // Each inverse multiplies both sides from the left. Simplifying and then
                    // reparsing the result means the next inverse applies to the simplified
                    // equation.
                    nextStr2 = array[j] + "*" + cMatrixEqStr.LeftSide.replaceFrontPlus() + "=" + array[j] + "*" +
                               cMatrixEqStr.RightSide.str;
                    stepHolder.add(nextStr2, "Assuming that #X# is the matrix to solve for, multiply the inverse matrix #" +
                                             array[j] + "# by both sides of the equation #" + cMatrixEqStr.str + "#.");
                    stepHolder.merge(new MatrixEquationOper(nextStr2, probInfo).simplifyMatrixEquation());
                    cMatrixEqStr = new MatrixEquationStr(stepHolder.lastOrOriginal(nextStr2), probInfo);
                }
            }
            string nextStr = "";
            EquationStr eRes = new EquationStr(stepHolder.last);
            // Runs only when the last step is x alone on the left and x stood for a matrix.
            // Renaming x back to that matrix lets both sides be read as matrices of elements.
            if (eRes.LeftSide.replaceFrontPlus() == "x" && new MatrixExprStr(matrixName).matrixCount > 0)
            {
                EquationStr eNew = new EquationStr(stepHolder.last.Replace("x=", matrixName + "="));
                MatrixStr mLeft = new MatrixStr(eNew.LeftSide.str);
                MatrixStr mRight = new MatrixStr(eNew.RightSide.str);

                int rowsL = mLeft.rowCount();
                int rowsR = mRight.rowCount();
                int colL = mLeft.columnCount();
                int colR = mRight.columnCount();

                // When the sizes differ, no element equations are produced.
                if (rowsL == rowsR && colL == colR)
                {
                    for (int i = 0; i < rowsL; i++)
                    {
                        for (int j = 0; j < colL; j++)
                        {
                            // Elements are paired row by row, so a 2x2 gives four equations, a11
                            // first and a22 last.
                            nextStr += mLeft.get_element(i, j) + "=" + mRight.get_element(i, j) + ",";
                        }
                    }
                }
                nextStr = nextStr.TrimEnd(new[] { ',' });
                stepHolder.add(nextStr,
                    "Solving for the variables in #" + matrixName + "#, the answer is #" + nextStr + "#.");

                string[] toSimplify = nextStr.Split(new[] { ',' });
                string nextStr3 = "";
                for (int j = 0; j < toSimplify.Length; j++)
                {
                    EquationStr eqTemp = new EquationStr(toSimplify[j]);

                    // An equation with a negative left side is multiplied through by -1, so -a=3
                    // becomes the simplified forms of -1*-a and -1*3.
                    if (eqTemp.LeftSide.isNegative)
                    {
                        string simpLeft = new PolyOper("-1*" + eqTemp.LeftSide.str, probInfo).simplify(false).last;
                        string simpRight = new PolyOper("-1*" + eqTemp.RightSide.str, probInfo).simplify(false).last;
                        nextStr3 += simpLeft + "=" + simpRight + ",";
                    }
                    else
                    {
                        nextStr3 += toSimplify[j] + ",";
                    }
                }
                nextStr3 = nextStr3.TrimEnd(new[] { ',' });

                if (nextStr3 != "")
                    stepHolder.add(nextStr3,
                        "Solving for the variables in #" + matrixName + "#, the answer is #" + nextStr + "#.");
            }
            return stepHolder;
        }

        /// <summary>
        /// Handles equations without matrix products. If only the right side holds unknowns, the
        /// sides are swapped and solved through solveMatrix. Each side is simplified term by term.
        /// If only the left holds unknowns, each constant matrix term is moved right, one at a time
        /// with simplifying, and the result is expanded element-wise or passed to solve.
        /// </summary>
        public StepHolder solveMatrixEqNoMultiplications()
        {
            StepHolder stepHolder = new StepHolder();

            // The marker words are removed first so their letters are not taken as variables.
            bool foundLeftMat = new PolyStr(cMatrixEqStr.LeftSide.str.Replace("MATRIX", "").Replace("END", "")).hasVariable();
            bool foundRightMat = new PolyStr(cMatrixEqStr.RightSide.str.Replace("MATRIX", "").Replace("END", "")).hasVariable();
            if (foundRightMat && !foundLeftMat)
                stepHolder.merge(new MatrixEquationOper(cMatrixEqStr.RightSide.str + "=" + cMatrixEqStr.LeftSide.str, probInfo).solveMatrix());


            string nextStrLeft = "";
            string nextStrRight = "";

            StepHolder hold = new StepHolder();
            StepHolder hold2 = new StepHolder();
            hold.merge(new MatrixPolyOper(cMatrixEqStr.LeftSide.str, probInfo).simplifyEach());
            hold2.merge(new MatrixPolyOper(cMatrixEqStr.RightSide.str, probInfo).simplifyEach());
            stepHolder.endPoly = "=" + cMatrixEqStr.RightSide.str;
            stepHolder.merge(hold);
            stepHolder.endPoly = "";

            stepHolder.startPoly = hold.lastOrOriginal(cMatrixEqStr.LeftSide.str) + "=";
            stepHolder.merge(hold2);
            stepHolder.startPoly = "";

            string lastMatrixFound = "";
            cMatrixEqStr = new MatrixEquationStr(
                (hold.lastOrOriginal(cMatrixEqStr.LeftSide.str) + "=" + hold2.lastOrOriginal(cMatrixEqStr.RightSide.str)), probInfo);

            // When both sides or neither side hold unknowns, the element-wise solve below handles
            // the equation.
            if (foundLeftMat && !foundRightMat)
            {
                foreach (MatrixExprStr matrixOnLeft in cMatrixEqStr.lefts.getExprAll())
                {
                    if (!new ExprStr(matrixOnLeft.str.Replace("MATRIX", "").Replace("END", "")).hasVariable())
                    {
                        // The text after the term's first occurrence starts with "*" when the term
                        // is the left factor of a product; such a term is not moved.
                        if (!cMatrixEqStr.LeftSide.str.Replace(matrixOnLeft.str, "?").Split(new[] { '?' })[1].StartsWith("*"))
                        {
                            // The term is negated for adding to both sides; for example, +M
                            // becomes -M, and -M becomes +M.
                            if (matrixOnLeft.isNegative)
                                nextStrLeft += "+" + matrixOnLeft.str.TrimStart(new[] { '-' }) + ",";
                            else
                                nextStrLeft += "-" + matrixOnLeft.str.TrimStart(new[] { '+' }) + ",";
                        }
                    }
                    else
                    {
                        foreach (MatrixExprStr mat in matrixOnLeft.getMatrices())
                        {
                            if (mat.hasVariable())
                                lastMatrixFound = mat.str;

                            string newStr = "";
                            // A matrix factor is replaced by X with its operator kept. For other
                            // factors, only the first variable is renamed X, with the markers
                            // masked as in the A*X=B form.
                            if (mat.matrixCount > 0)
                            {
                                newStr = cMatrixEqStr.LeftSide.str.Replace(mat.str, mat.oper + "X") + "=" +
                                         cMatrixEqStr.RightSide.str;
                            }
                            else
                            {
                                newStr = cMatrixEqStr.LeftSide.str.Replace("MATRIX", "!").Replace("END", "$")
                                    .Replace(mat.str, mat.str.Replace(mat.getVarNoConstants(0), "X")).Replace("!",
                                        "MATRIX").Replace("$", "END") + "=" +
                                         cMatrixEqStr.RightSide.str;
                            }
                            cMatrixEqStr = new MatrixEquationStr(newStr, probInfo);

                        }

                    }
                }
                nextStrLeft = nextStrLeft.TrimEnd(new[] { ',' });

                // Split at the boundaries between moved terms, as in the A*X=B form.
                string[] array = nextStrLeft.Replace("ENDMATRIX,", "ENDMATRIX?").Split(new[] { '?' });
                if (nextStrLeft != "")
                {
                    for (int j = 0; j < array.Length; j++)
                    {
                        string newtt = array[j];

                        if (!newtt.StartsWith("-") && !newtt.StartsWith("+") && newtt != "")
                            newtt += "+";

                        string tempLeft = cMatrixEqStr.LeftSide.str + newtt;
                        string tempRight = cMatrixEqStr.RightSide.str + newtt;
                        nextStrRight = tempLeft + "=" + tempRight;
                        // Joins the appended signed term into one sign, e.g. "A+-B" becomes "A-B".
                        nextStrRight = nextStrRight.Replace("++", "+").Replace("+-", "-");
                        string nextDes = "";
                        if (newtt.StartsWith("-"))
                        {
                            nextDes = "Subtract #" + newtt.TrimStart(new[] { '-' }) + "# from both sides of the equation.";
                            stepHolder.add(nextStrRight, nextDes);
                        }
                        else
                        {
                            nextDes = "Add #" + newtt.TrimStart(new[] { '+' }) + "# to both sides of the equation.";
                            stepHolder.add(nextStrRight, nextDes);
                        }

                        StepHolder holdSteps = new StepHolder();
                        holdSteps.merge(new MatrixEquationOper(nextStrRight, probInfo).simplifyMatrixEquation());

                        stepHolder.merge(holdSteps, "Simplify both sides of the equation.");

                        // The next term is moved from the simplified equation.
                        cMatrixEqStr = new MatrixEquationStr(stepHolder.lastOrOriginal(nextStrRight), probInfo);

                    }
                }
                else
                {
                    // With no constant term to move, both sides are only simplified.
                    stepHolder.merge(simplifyMatrixEquation(), "Simplify both sides of the equation.");
                    cMatrixEqStr = new MatrixEquationStr(stepHolder.lastOrOriginal(nextStrRight), probInfo);

                }
                string nextStrX = "";
                EquationStr eRes = new EquationStr(stepHolder.last);
                // Same element-wise expansion as in the A*X=B form, with X in place of x;
                // otherwise solve is tried.
                if (eRes.LeftSide.replaceFrontPlus() == "X" && new MatrixExprStr(lastMatrixFound).matrixCount > 0)
                {
                    EquationStr eNew = new EquationStr(stepHolder.last.Replace("X=", lastMatrixFound + "="));
                    MatrixStr mLeft = new MatrixStr(eNew.LeftSide.str);
                    MatrixStr mRight = new MatrixStr(eNew.RightSide.str);

                    int rowsL = mLeft.rowCount();
                    int rowsR = mRight.rowCount();
                    int colL = mLeft.columnCount();
                    int colR = mRight.columnCount();

                    if (rowsL == rowsR && colL == colR)
                    {
                        for (int i = 0; i < rowsL; i++)
                        {
                            for (int j = 0; j < colL; j++)
                            {
                                nextStrX += mLeft.get_element(i, j) + "=" + mRight.get_element(i, j) + ",";
                            }
                        }
                    }
                    nextStrX = nextStrX.TrimEnd(new[] { ',' });
                    stepHolder.add(nextStrX,
                        "Solving for the variables in #" + lastMatrixFound + "#, the answer is #" + nextStrX + "#.");
                    string[] toSimplify = nextStrX.Split(new[] { ',' });
                    string nextStr3 = "";
                    for (int j = 0; j < toSimplify.Length; j++)
                    {
                        EquationStr eqTemp = new EquationStr(toSimplify[j]);

                        if (eqTemp.LeftSide.isNegative)
                        {
                            string simpLeft = new PolyOper("-1*" + eqTemp.LeftSide.str, probInfo).simplify(false).last;
                            string simpRight = new PolyOper("-1*" + eqTemp.RightSide.str, probInfo).simplify(false).last;
                            nextStr3 += simpLeft + "=" + simpRight + ",";
                        }
                        else
                        {
                            nextStr3 += toSimplify[j] + ",";
                        }
                    }
                    nextStr3 = nextStr3.TrimEnd(new[] { ',' });

                    if (nextStr3 != "")
                        stepHolder.add(nextStr3,
                            "Solving for the variables in #" + lastMatrixFound + "#, the answer is #" + nextStrX + "#.");
                }
                else
                {
                    stepHolder.merge(solve());
                }

            }
            else
            {
                stepHolder.merge(solve());
            }
            return stepHolder;
        }

        public StepHolder solveMatrix()
        {
            StepHolder stepHolder = new StepHolder();

            // Single matrices on each side with unknowns on one side only are solved element by
            // element first.
            if (cMatrixEqStr.isVarEqsEqualA() || cMatrixEqStr.isAEqualVarEqs())
                stepHolder.merge(solve());

            if ((cMatrixEqStr.isAXEqualB() || cMatrixEqStr.isBEqualAX()))
            {
                if (stepHolder.last == "")
                    stepHolder.merge(solveMatrix_AXEqualBForm());
            }
            // "ENDMATRIX*MATRIX" or two adjacent matrices in the text mean a matrix product, which
            // this branch does not handle.
            if (!cMatrixEqStr.str.Contains("ENDMATRIX*MATRIX") && !cMatrixEqStr.str.Contains("ENDMATRIXMATRIX") && stepHolder.last == "")
                stepHolder.merge(solveMatrixEqNoMultiplications());

            // Last attempt when no branch produced a step.
            if (stepHolder.last == "")
                stepHolder.merge(solve());

            return stepHolder;

        }

        /// <summary>
        /// Equal matrices have equal elements: each element of one side is set equal to the
        /// element in the same place on the other side, and every such equation that holds an
        /// unknown is solved. The last step lists the solutions, separated by commas. Nothing is
        /// done unless each side is one matrix of the same size.
        /// </summary>
        public StepHolder solve()
        {
            StepHolder stepHolder = new StepHolder();
            // Exactly one term must be on each side; otherwise no step is returned.
            if (cMatrixEqStr.lefts.getExprAll().Count != 1 || cMatrixEqStr.rights.getExprAll().Count != 1)
                return stepHolder;
            MatrixStr left = cMatrixEqStr.lefts.getExprAll()[0].matrix;
            MatrixStr right = cMatrixEqStr.rights.getExprAll()[0].matrix;
            if (left.rowCount() != right.rowCount() || left.columnCount() != right.columnCount())
                return stepHolder;
            string equations = "";
            for (int r = 0; r < left.rowCount(); r++)
                for (int c = 0; c < left.columnCount(); c++)
                {
                    string eq = left.get_element(r, c).replaceFrontPlus() + "=" + right.get_element(r, c).replaceFrontPlus();
                    // Element pairs without unknowns, such as 2=2, give no equation.
                    if (new EquationStr(eq).hasVariable())
                        equations += eq + ",";
                }
            if (equations == "")
                return stepHolder;
            stepHolder.add(equations.TrimEnd(','), "Two matrices are equal when the elements in the same places are equal, so set each element of #" + cMatrixEqStr.LeftSide.str + "# equal to the matching element of #" + cMatrixEqStr.RightSide.str + "#.");
            string answers = "";
            foreach (string eq in equations.TrimEnd(',').Split(','))
            {
                // Each equation is solved for its first variable.
                StepHolder solved = new EquationOper(eq, probInfo, new EquationStr(eq).getVarNoConstants(0)).Solve();
                stepHolder.merge(solved, "Solve #" + eq + "#.");
                answers += solved.lastOrOriginal(eq) + ",";
            }
            stepHolder.add(answers.TrimEnd(','), "The solutions of the element equations are the values of the unknowns.");
            return stepHolder;
        }
    }
}
