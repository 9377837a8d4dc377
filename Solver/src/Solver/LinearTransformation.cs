/*
 * Works on a transformation written as a name applied to a vector of variables, set equal to a
 * vector of expressions in those variables. It produces explained steps for applying the
 * transformation, testing linearity, finding the kernel and pre-image, and testing column-space
 * membership. The constructor splits the input into the input vector _transFormFrom, the output
 * vector _transForm, the name var and, when a second equation is given, the comparison matrix
 * proj. transform is the shared core, and project, zeroCheck, addCheck and scalarCheck all build
 * on it. prove chains the three linearity checks, each of which sets problemComplete on failure so
 * that the later checks are skipped.
 */
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.General;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver2.Parser;
using System;


namespace Solver
{
    class LinearTransformation
    {
        /// <summary>
        /// Input vector of variables from the left side; the row each variable sits in tells
        /// transform which entry of a given vector replaces it.
        /// </summary>
        public MatrixStr _transFormFrom;
        /// <summary>
        /// Output vector of expressions from the right side. Only column 0 is read by transform,
        /// kernel and the linearity checks.
        /// </summary>
        public MatrixStr _transForm;
        /// <summary>
        /// Second matrix given with the input, used by project, preImage and determineColumnSpace.
        /// It stays null when only one equation is given.
        /// </summary>
        public MatrixStr proj;
        /// <summary>
        /// First character on the left side that isVariable accepts; it names the transformation in
        /// the displayed steps.
        /// </summary>
        public string var = "";
        public ProblemInfo probInfo = new ProblemInfo();

        /// <summary>
        /// If the input holds more than one equation, the second one is parsed as proj, and only
        /// the first one describes the transformation.
        /// </summary>
        public LinearTransformation(string ins)
        {
            EquationSystemStr equations = new EquationSystemStr(ins);
            if (equations.getAllEq().Count > 1)
            {
                this.proj = new MatrixStr(equations.get_equation(1).str);
                ins = equations.get_equation(0).str;
            }
            string expr = ins.Split(new char[] { '=' })[0];
            ExprStr varChecker = new ExprStr("");
            foreach (char ch in expr)
            {
                if (varChecker.isVariable(ch))
                {
                    this.var = Convert.ToString(ch);
                    break;
                }
            }
            // The left side is parsed as a matrix expression and its matrix is taken as the input
            // vector; the right side of '=' becomes the output vector.
            this._transFormFrom = new MatrixStr(new MatrixExprStr(expr).matrix.get_str(false, false, -1, -1, false));
            this._transForm = new MatrixStr(ins.Split(new char[] { '=' })[1]);
        }

        /// <summary>
        /// Decides whether the single-column matrix among _transForm and proj is a linear
        /// combination of the other matrix's columns. Whichever matrix has more columns supplies
        /// the columns. The vector must have exactly one column and the same row count as the other
        /// matrix; otherwise a message says which condition failed.
        /// </summary>
        public StepHolder determineColumnSpace()
        {
            StepHolder holder = new StepHolder();
            MatrixStr transformMatrix = new MatrixStr(this._transForm.str);
            MatrixStr projMatrix = new MatrixStr(this.proj.str);
            string vectorEquation = "";
            string systemText = "";
            MatrixStr wider = null;
            MatrixStr narrower = null;
            if (transformMatrix.columnCount() < projMatrix.columnCount())
            {
                wider = projMatrix;
                narrower = transformMatrix;
            }
            else
            {
                wider = transformMatrix;
                narrower = projMatrix;
            }
            if ((narrower.columnCount() == 1) && (wider.rowCount() == narrower.rowCount()))
            {
                for (int i = 0; i < wider.columnCount(); i++)
                {
                    // Shown as the vector equation a1*col1 + a2*col2 + ... = vector, with the
                    // solver's alpha variables as the unknown coefficients. These are renamed to
                    // C「k」 labels at the end.
                    vectorEquation = vectorEquation + "+" + Variables.AlphaVars[i].ToString() + "*" + wider.getColumnAsVector(i);
                }
                holder.add(vectorEquation + "=" + narrower.getColumnAsVector(0));
                // Rows are counted from _transForm, which matches wider only when _transForm is the
                // wider matrix.
                for (int j = 0; j < transformMatrix.rowCount(); j++)
                {
                    for (int m = 0; m < wider.columnCount(); m++)
                    {
                        // Each row j gives one scalar equation. For example, writing the first two
                        // alpha variables as c1 and c2, columns (1,0) and (2,1) with vector (4,1)
                        // give +c1*1+c2*2=4 for row 0 and +c1*0+c2*1=1 for row 1.
                        systemText = systemText + "+" + Variables.AlphaVars[m].ToString() + "*" + wider.get_element(j, m).str;
                    }
                    systemText = systemText + "=" + narrower.get_element(j, 0).str + ",";
                }
                systemText = systemText.TrimEnd(new char[] { ',' });
                LinearEquationSystemOper oper = new LinearEquationSystemOper(systemText, this.probInfo);
                holder.add(oper.SimplifyEach().last);
                StepHolder gaussSteps = oper.SolveGauss();
                holder.merge(gaussSteps);
                // The step two before the last of the Gauss solution is read as an equation
                // system. When its equation count equals the number of columns, this is taken as
                // one value per coefficient, and the vector is declared to be in the column space.
                if (wider.columnCount() == new EquationSystemStr(gaussSteps.get_stepTextUnformat(gaussSteps.stepCount - 2)).equationcount)
                {
                    holder.add("In the Column Space", "The vector is in the column space because there is a transformation of the vector that exists.  This was determined by solving the system and showing there is a valid result.");
                }
                else
                {
                    holder.add("Not in the Column Space", "There is not a transformation of the vector that exists because there was no unique solution to the system of equations.  Since there is no linear transformation, the vector is not in the column space.");
                }
                for (int k = 0; k < wider.columnCount(); k++)
                {
                    holder.replaceVarWithValue(Variables.AlphaVars[k].ToString(), "C「" + (k + 1) + "」");
                }
                return holder;
            }
            // Reached when the shapes do not fit: either there is no single-column matrix, or the
            // row counts differ.
            if (narrower.columnCount() != 1)
            {
                holder.add("Missing a Vector", "No single column vector was entered.");
                return holder;
            }
            holder.add("", "Matrices have a different number of rows therefore the vector is not in the column space.");
            return holder;
        }

        /// <summary>
        /// Shows the map from R^n to R^m, where n is the number of rows in the input vector and m
        /// the number in the output vector. It then runs the addition, scalar and zero checks in
        /// that order. A failing check sets problemComplete and has already added its own failure
        /// step, so the remaining checks are skipped; prove adds a verdict of its own only after
        /// the zero check has run.
        /// </summary>
        public StepHolder prove()
        {
            StepHolder holder = new StepHolder();
            string xVec = "<Z>BOLD,x<z>";
            string yVec = "<Z>BOLD,y<z>";
            string domain = null;
            string codomain = null;
            string mapping = null;
            domain = "<Z>R<z><E>" + this._transFormFrom.rowCount() + "<e>";
            codomain = "<Z>R<z><E>" + this._transForm.rowCount() + "<e>";
            mapping = this.var + ": " + domain + "->" + codomain;
            holder.add(mapping, "The transformation defines a map from #" + domain + "# to #" + codomain + "#. To prove the transformation is linear, the transformation must preserve scalar multiplication, addition, and the zero vector.");
            holder.merge(this.addCheck(xVec, yVec));
            if (!holder.problemComplete)
            {
                holder.merge(this.scalarCheck(xVec));
                if (!holder.problemComplete)
                {
                    holder.merge(this.zeroCheck());
                    if (holder.problemComplete)
                    {
                        holder.add("Not Linear", "Since all three properties of linear transformations are not met, this is not a linear transformation.");
                    }
                    else
                    {
                        holder.add("Linear Transformation", "Since all three properties of linear transformations are met, this is a linear transformation.");
                    }
                }
            }
            return holder;
        }

        /// <summary>
        /// Sets each output component equal to zero and solves the resulting system by Gaussian
        /// elimination, returning the solution in vector form. For example, outputs x+y and 2x+2y
        /// give the system x+y=+0,2x+2y=+0. The last solution step is quoted as the kernel K(var).
        /// </summary>
        public StepHolder kernel()
        {
            ProbStep step = new ProbStep();
            step.Add(new Explanation("Create a system of equations from the vector equation.", new object[0]));
            ProbStep firstStep = step;
            StepHolder holder = new StepHolder();
            ProbStep step2 = new ProbStep();
            step2.Add(Explanation.MakeWordExplanation("The kernel of a transformation is vector that makes the transformation equal to the zero vector (the pre-image of the transformation).", new object[0]));
            step2.Add(new Explanation("{0}", new object[] { this._transForm.get_str(false, false, -1, -1, false) + "=<Z>BOLD,0<z>" }));
            holder.Add(step2);
            string system = "";
            for (int i = 0; i <= (this._transForm.rowCount() - 1); i++)
            {
                string item = this._transForm.get_element(i, 0).str + "=+0";
                firstStep.Add(new Explanation("{0}", new object[] { item }));
                system = system + ((system == "") ? item : ("," + item));
            }
            holder.Add(firstStep);
            holder.merge(new LinearEquationSystemOper(system, this.probInfo).SolveGaussReturnVector(false));
            holder.add("K(" + this.var + ")=" + holder.last, "The kernel of #" + this.var + "# is the subspace #" + holder.last + "#.");
            return holder;
        }

        /// <summary>
        /// Applies the transformation to proj, which is only set when a second equation was given.
        /// </summary>
        public StepHolder project()
        {
            return this.transform(this.proj);
        }

        /// <summary>
        /// Equates each element of _transForm with the element of proj at the same position and
        /// solves the system. When the solver reports no solution, a closing step says there is no
        /// pre-image.
        /// </summary>
        public StepHolder preImage()
        {
            StepHolder holder = new StepHolder();
            string system = "";
            for (int i = 0; i <= (this._transForm.rowCount() - 1); i++)
            {
                for (int j = 0; j <= (this._transForm.columnCount() - 1); j++)
                {
                    string equation = this._transForm.get_element(i, j).str + "=" + this.proj.get_element(i, j).str;
                    system = system + ((system == "") ? equation : ("," + equation));
                }
            }
            holder.merge(new LinearEquationSystemOper(system, this.probInfo).SolveGaussReturnVector(true));
            if (holder.noSolution)
            {
                holder.add("No Pre-Image", "Since there is no solution to the system, there is no pre-image.");
            }
            return holder;
        }

        /// <summary>
        /// Applies the transformation to a matrix of the input vector's shape, built with the false
        /// flag and used here as the zero vector. Every element of the result's column 0 must be
        /// zero. On failure, the = in the step prefix becomes $, the marker the failing statements
        /// use in place of =, and problemComplete is set.
        /// </summary>
        private StepHolder zeroCheck()
        {
            StepHolder holder = new StepHolder();
            holder.startPoly = this.var + "(<Z>BOLD,0<z>)=";
            holder.add("<Z>BOLD,0<z>", "For the transformation to be linear, the zero vector must be preserved.");
            MatrixStr zeroInput = new MatrixStr(this._transFormFrom.rowCount(), this._transFormFrom.columnCount(), false);
            StepHolder transformed = this.transform(new MatrixStr(zeroInput.get_str(false, false, -1, -1, false)));
            holder.merge(transformed);
            MatrixStr result = new MatrixStr(transformed.last);
            bool allZero = true;
            for (int i = 0; i <= (result.rowCount() - 1); i++)
            {
                if (!result.get_element(i, 0).isZero())
                {
                    allZero = false;
                }
            }
            if (allZero)
            {
                holder.add("<Z>BOLD,0<z>", "The zero vector is preserved by the transformation.");
                return holder;
            }
            holder.startPoly = holder.startPoly.Replace("=", "$");
            holder.add("<Z>BOLD,0<z>", "The zero vector is not preserved by the transformation, therefore the transformation is not linear.");
            holder.problemComplete = true;
            return holder;
        }

        /// <summary>
        /// Tests T(x+y) = T(x) + T(y) with symbolic vectors. Two SubscriptReplacer objects give
        /// each component of x and y its own placeholder name. Row i of the sum vector holds the x
        /// placeholder plus the y placeholder; the sum vector is pushed through transform, and
        /// breakUp splits the result back into an x part and a y part. At the end, every
        /// placeholder in the steps is swapped for the value stored for it in its replacer's var
        /// table.
        /// </summary>
        private StepHolder addCheck(string xVec, string yVec)
        {
            string display = "";
            StepHolder holder = new StepHolder();
            string prefix = null;
            SubscriptReplacer replacer = new SubscriptReplacer(this._transFormFrom.rowCount(), "x", this._transForm.rowCount() * 2);
            SubscriptReplacer replacer2 = new SubscriptReplacer(this._transFormFrom.rowCount(), "y", (this._transForm.rowCount() * 2) + replacer.c);
            MatrixStr xMatrix = new MatrixStr(this._transFormFrom.rowCount(), 1, false);
            MatrixStr yMatrix = new MatrixStr(this._transFormFrom.rowCount(), 1, false);
            MatrixStr sumMatrix = new MatrixStr(this._transFormFrom.rowCount(), 1, false);
            prefix = this.var + "(" + xVec + "PLUS" + yVec + ")=";
            for (int i = 0; i <= (this._transFormFrom.rowCount() - 1); i++)
            {
                string xComponent = replacer.getVar(i);
                string yComponent = replacer2.getVar(i);
                xMatrix.set_element(i, 0, new ExprStr(xComponent));
                yMatrix.set_element(i, 0, new ExprStr(yComponent));
                sumMatrix.set_element(i, 0, new ExprStr(xComponent + "+" + yComponent));
            }
            display = this.var + "(" + xMatrix.get_str(false, false, -1, -1, false) + "PLUS" + yMatrix.get_str(false, false, -1, -1, false) + ")";
            holder.add(this.var + "(" + xVec + "PLUS" + yVec + ")=" + this.var + "(" + xVec + ")+" + this.var + "(" + yVec + ")", "First prove the transform preserves this property.");
            holder.startPoly = prefix;
            ProbStep step = new ProbStep();
            step.Add(Explanation.MakeWordExplanation("Setup two matrices to test the addition property is preserved for {0}.", new object[] { SolverParser.MakeNode(this.var) }));
            step.Add(new Explanation("{0}", new object[] { display }));
            holder.Add(step);
            display = this.var + "(" + sumMatrix.get_str(false, false, -1, -1, false) + ")";
            step = new ProbStep();
            step.Add(Explanation.MakeWordExplanation("Add the two matrices.", new object[0]));
            step.Add(new Explanation("{0}", new object[] { display }));
            holder.Add(step);
            StepHolder transformed = this.transform(sumMatrix);
            holder.merge(transformed);
            // The prefix loses its trailing = because breakUp's own steps begin with = or $.
            holder.startPoly = prefix.TrimEnd(new char[] { '=' });
            holder.merge(this.breakUp(new MatrixStr(transformed.last), xMatrix, yMatrix, xVec, yVec));
            foreach (string placeholder in replacer.var.Keys)
            {
                holder.replaceVarWithValue(placeholder, Convert.ToString(replacer.var[placeholder]));
            }
            foreach (string placeholder in replacer2.var.Keys)
            {
                holder.replaceVarWithValue(placeholder, Convert.ToString(replacer2.var[placeholder]));
            }
            return holder;
        }

        /// <summary>
        /// Tests T(p*x) = p*T(x), using the symbol p as the scalar. The input vector is multiplied
        /// by p and transformed, and p is then factored out of each element. Each resulting row
        /// must simplify to the same value as p times the matching output row; a single mismatch
        /// makes preserved false and sets problemComplete.
        /// </summary>
        private StepHolder scalarCheck(string x)
        {
            StepHolder holder = new StepHolder();
            string expr = null;
            string scalar = "p";
            holder.startPoly = this.var + "(" + scalar + x + ")=";
            expr = "T(" + scalar + this._transFormFrom.get_str(false, false, -1, -1, false) + ")";
            holder.add(expr, "For a transformation to be linear, it must maintain scalar multiplication.");
            expr = "+" + scalar + this._transFormFrom.str;
            StepHolder scaled = new StepHolder();
            // startPoly and endPoly wrap only the first step in var( ... ); they are cleared
            // before the transform steps are merged.
            scaled.startPoly = this.var + "(";
            scaled.endPoly = ")";
            scaled.add(new MatrixPolyOper(expr, this.probInfo).simplify().last, "Multiply #" + scalar + "# by each element in the matrix.");
            scaled.startPoly = "";
            scaled.endPoly = "";
            scaled.merge(this.transform(new MatrixStr(scaled.last)));
            scaled.merge(new MatrixOper(scaled.last, this.probInfo).factorEachElement("p"));
            scaled.CreateMoreSteps("Factor the #" + scalar + "# from each element.");
            MatrixStr result = new MatrixStr(scaled.last);
            bool preserved = true;
            for (int i = 0; i <= (result.rowCount() - 1); i++)
            {
                // The scaled result must equal the scalar times the untransformed row.
                if (!SolverParser.MakeNode(result.get_element(i, 0).str).Simplify().ValueEquals(SolverParser.MakeNode(scalar + "(" + this._transForm.get_element(i, 0).str + ")").Simplify()))
                {
                    preserved = false;
                }
            }
            holder.merge(scaled);
            if (preserved)
            {
                holder.add(this.var + "(" + scalar + this._transFormFrom.get_str(false, false, -1, -1, false) + ")=" + scalar + this.var + "(" + x + ")", "The second property of linear transformations is preserved in this transformation.");
                return holder;
            }
            holder.add(this.var + "(" + scalar + this._transFormFrom.get_str(false, false, -1, -1, false) + ")$" + scalar + this.var + "(" + x + ")", "Since scalar multiplication is not preserved, this is not a linear transformation.");
            holder.problemComplete = true;
            return holder;
        }

        /// <summary>
        /// Splits each row of the transformed sum into the terms that involve x placeholders and
        /// the terms that involve y placeholders. A term is appended to a part once for every
        /// element of b1 or b2 that contains one of its variables. A term with no variables goes to
        /// neither part.
        /// </summary>
        private StepHolder breakUp(MatrixStr vec, MatrixStr b1, MatrixStr b2, string v1, string v2)
        {
            StepHolder holder = new StepHolder();
            MatrixStr firstPart = new MatrixStr(vec.rowCount(), 1, false);
            MatrixStr secondPart = new MatrixStr(vec.rowCount(), 1, false);
            for (int i = 0; i <= (vec.rowCount() - 1); i++)
            {
                foreach (ExprStr term in new PolyStr(vec.get_element(i, 0).str).getExprAll())
                {
                    foreach (string variable in term.varList())
                    {
                        for (int j = 0; j <= (b1.rowCount() - 1); j++)
                        {
                            if (b1.get_element(j, 0).hasVariable(variable))
                            {
                                firstPart.set_element(i, 0, new ExprStr(firstPart.get_element(i, 0).str + term.addplus()));
                            }
                        }
                        for (int k = 0; k <= (b2.rowCount() - 1); k++)
                        {
                            if (b2.get_element(k, 0).hasVariable(variable))
                            {
                                secondPart.set_element(i, 0, new ExprStr(secondPart.get_element(i, 0).str + term.addplus()));
                            }
                        }
                    }
                }
            }
            holder.add("=" + firstPart.get_str(false, false, -1, -1, false) + "PLUS" + secondPart.get_str(false, false, -1, -1, false), "Break the result into two matrices by grouping the variables.");
            bool holds = true;
            // Only the x part is compared with the output rows. The term counts must match, and,
            // term by term, the expressions left after removing the first variable must be
            // equivalent. For example, an x part of 2*x1+3*x2 against the output 2*x+3*y compares
            // 2 with 2 and 3 with 3.
            for (int n = 0; n <= (firstPart.rowCount() - 1); n++)
            {
                PolyStr partPoly = new PolyStr(firstPart.get_element(n, 0).str);
                PolyStr rowPoly = new PolyStr(this._transForm.get_element(n, 0).str);
                if (partPoly.numberOfTerms == rowPoly.numberOfTerms)
                {
                    for (int termIndex = 0; termIndex <= (partPoly.numberOfTerms - 1); termIndex++)
                    {
                        ExprStr partTerm = new ExprStr(partPoly.getExpr(termIndex).str);
                        ExprStr rowTerm = new ExprStr(rowPoly.getExpr(termIndex).str);
                        if (!new ExprStr(partTerm.getExprExceptVar(partTerm.getVar(0))).get_isEquivalentTo(new ExprStr(rowTerm.getExprExceptVar(rowTerm.getVar(0)))))
                        {
                            holds = false;
                        }
                    }
                }
                else
                {
                    holds = false;
                }
            }
            string sumOfImages = null;
            sumOfImages = this.var + "(" + v1 + ")+" + this.var + "(" + v2 + ")";
            if (holds)
            {
                holder.add("=" + sumOfImages, "The addition property of the transformation holds true.");
                return holder;
            }
            holder.add("$" + sumOfImages, "Since the transformation addition property does not hold, this is not a linear transformation.");
            holder.problemComplete = true;
            return holder;
        }

        /// <summary>
        /// Builds the output vector by substituting, in each output expression, every input
        /// variable with vec's entry at that variable's row of _transFormFrom, signed by addplus.
        /// The raw substituted vector is shown first and each element is then simplified, so
        /// callers read the simplified vector from last. For example, input (x, y), output x+2*y
        /// and vec (3, 4) give an expression that simplifies to 11.
        /// </summary>
        public StepHolder transform(MatrixStr vec)
        {
            StepHolder holder = new StepHolder();
            MatrixStr result = new MatrixStr(this._transForm.rowCount(), 1, false);
            for (int i = 0; i <= (this._transForm.rowCount() - 1); i++)
            {
                ExprStr element = new ExprStr(this._transForm.get_element(i, 0).str);
                foreach (string variable in element.varList())
                {
                    for (int j = 0; j <= (this._transFormFrom.rowCount() - 1); j++)
                    {
                        if (this._transFormFrom.get_element(j, 0).hasVariable(variable))
                        {
                            element = new ExprStr(element.Substitute(variable, vec.get_element(j, 0).addplus(), false));
                        }
                    }
                }
                result.set_element(i, 0, new ExprStr(element.str));
            }
            holder.add(result.get_str(false, false, -1, -1, false), "Apply the transformation to the vector.");
            holder.merge(new MatrixOper(result.get_str(false, false, -1, -1, false), this.probInfo).simplifyEachElement());
            return holder;
        }
    }
}
