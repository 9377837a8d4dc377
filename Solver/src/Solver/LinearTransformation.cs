using Solver.Equations;
using Solver.Equations.Systems;
using Solver.General;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver2.Parser;
using System;


namespace Solver
{
    /// <summary>
    /// A transformation given as T(vector)=matrix, with an optional second equation holding the
    /// vector or matrix used for projection, pre-image and column-space checks.
    /// </summary>
    class LinearTransformation
    {
        public MatrixStr _transFormFrom;
        public MatrixStr _transForm;
        public MatrixStr proj;
        public string var = "";
        public ProblemInfo probInfo = new ProblemInfo();

        public LinearTransformation(string ins)
        {
            EquationSystemStr str = new EquationSystemStr(ins);
            // With more than one equation the second becomes proj and the first alone is parsed as
            // the transformation.
            if (str.getAllEq().Count > 1)
            {
                this.proj = new MatrixStr(str.get_equation(1).str);
                ins = str.get_equation(0).str;
            }
            string expr = ins.Split(new char[] { '=' })[0];
            ExprStr str2 = new ExprStr("");
            // The transformation name is the first variable character left of the equals sign.
            foreach (char ch in expr)
            {
                if (str2.isVariable(ch))
                {
                    this.var = Convert.ToString(ch);
                    break;
                }
            }
            this._transFormFrom = new MatrixStr(new MatrixExprStr(expr).matrix.get_str(false, false, -1, -1, false));
            this._transForm = new MatrixStr(ins.Split(new char[] { '=' })[1]);
        }

        /// <summary>
        /// Decides whether proj is in the column space by solving a sum of coefficients times
        /// columns equal to the vector. The wider matrix is taken as the transformation, whichever
        /// was entered first.
        /// </summary>
        public StepHolder determineColumnSpace()
        {
            StepHolder holder = new StepHolder();
            MatrixStr str = new MatrixStr(this._transForm.str);
            MatrixStr str2 = new MatrixStr(this.proj.str);
            string str3 = "";
            string str4 = "";
            MatrixStr str5 = null;
            MatrixStr str6 = null;
            if (str.columnCount() < str2.columnCount())
            {
                str5 = str2;
                str6 = str;
            }
            else
            {
                str5 = str;
                str6 = str2;
            }
            if ((str6.columnCount() == 1) && (str5.rowCount() == str6.rowCount()))
            {
                for (int i = 0; i < str5.columnCount(); i++)
                {
                    str3 = str3 + "+" + Variables.AlphaVars[i].ToString() + "*" + str5.getColumnAsVector(i);
                }
                holder.add(str3 + "=" + str6.getColumnAsVector(0));
                // Rows are counted from _transForm, which matches str5 only when _transForm is the
                // wider matrix.
                for (int j = 0; j < str.rowCount(); j++)
                {
                    for (int m = 0; m < str5.columnCount(); m++)
                    {
                        str4 = str4 + "+" + Variables.AlphaVars[m].ToString() + "*" + str5.get_element(j, m).str;
                    }
                    str4 = str4 + "=" + str6.get_element(j, 0).str + ",";
                }
                str4 = str4.TrimEnd(new char[] { ',' });
                LinearEquationSystemOper oper = new LinearEquationSystemOper(str4, this.probInfo);
                holder.add(oper.SimplifyEach().last);
                StepHolder holder3 = oper.SolveGauss();
                holder.merge(holder3);
                // Counts equations in the step before the last of the Gauss solution; one equation
                // per coefficient is read as a unique solution, and only then is the vector
                // reported as in the space.
                if (str5.columnCount() == new EquationSystemStr(holder3.get_stepTextUnformat(holder3.stepCount - 2)).equationcount)
                {
                    holder.add("In the Column Space", "The vector is in the column space because there is a transformation of the vector that exists.  This was determined by solving the system and showing there is a valid result.");
                }
                else
                {
                    holder.add("Not in the Column Space", "There is not a transformation of the vector that exists because there was no unique solution to the system of equations.  Since there is no linear transformation, the vector is not in the column space.");
                }
                // The Greek coefficients are renamed to C1, C2, ... after all steps are built.
                for (int k = 0; k < str5.columnCount(); k++)
                {
                    holder.replaceVarWithValue(Variables.AlphaVars[k].ToString(), "C「" + (k + 1) + "」");
                }
                return holder;
            }
            if (str6.columnCount() != 1)
            {
                holder.add("Missing a Vector", "No single column vector was entered.");
                return holder;
            }
            holder.add("", "Matrices have a different number of rows therefore the vector is not in the column space.");
            return holder;
        }

        /// <summary>
        /// Checks addition first, then scalar multiplication, then the zero vector; the first
        /// failing check sets problemComplete and later checks are skipped.
        /// </summary>
        public StepHolder prove()
        {
            StepHolder holder = new StepHolder();
            string xVec = "<Z>BOLD,x<z>";
            string yVec = "<Z>BOLD,y<z>";
            string str3 = null;
            string str4 = null;
            string str5 = null;
            str3 = "<Z>R<z><E>" + this._transFormFrom.rowCount() + "<e>";
            str4 = "<Z>R<z><E>" + this._transForm.rowCount() + "<e>";
            str5 = this.var + ": " + str3 + "->" + str4;
            holder.add(str5, "The transformation defines a map from #" + str3 + "# to #" + str4 + "#. To prove the transformation is linear, the transformation must preserve scalar multiplication, addition, and the zero vector.");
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
            string str = "";
            // Each element of the first column is set equal to zero, one equation per row.
            for (int i = 0; i <= (this._transForm.rowCount() - 1); i++)
            {
                string item = this._transForm.get_element(i, 0).str + "=+0";
                firstStep.Add(new Explanation("{0}", new object[] { item }));
                str = str + ((str == "") ? item : ("," + item));
            }
            holder.Add(firstStep);
            holder.merge(new LinearEquationSystemOper(str, this.probInfo).SolveGaussReturnVector(false));
            holder.add("K(" + this.var + ")=" + holder.last, "The kernel of #" + this.var + "# is the subspace #" + holder.last + "#.");
            return holder;
        }

        public StepHolder project()
        {
            return this.transform(this.proj);
        }

        public StepHolder preImage()
        {
            StepHolder holder = new StepHolder();
            string str = "";
            // Pairs each element of _transForm with the same position in proj, so proj must have
            // at least the same shape.
            for (int i = 0; i <= (this._transForm.rowCount() - 1); i++)
            {
                for (int j = 0; j <= (this._transForm.columnCount() - 1); j++)
                {
                    string str2 = this._transForm.get_element(i, j).str + "=" + this.proj.get_element(i, j).str;
                    str = str + ((str == "") ? str2 : ("," + str2));
                }
            }
            holder.merge(new LinearEquationSystemOper(str, this.probInfo).SolveGaussReturnVector(true));
            if (holder.noSolution)
            {
                holder.add("No Pre-Image", "Since there is no solution to the system, there is no pre-image.");
            }
            return holder;
        }

        private StepHolder zeroCheck()
        {
            StepHolder holder = new StepHolder();
            // Substitutes an all-zero vector shaped like the input and checks every result element
            // is zero.
            holder.startPoly = this.var + "(<Z>BOLD,0<z>)=";
            holder.add("<Z>BOLD,0<z>", "For the transformation to be linear, the zero vector must be preserved.");
            MatrixStr str = new MatrixStr(this._transFormFrom.rowCount(), this._transFormFrom.columnCount(), false);
            StepHolder holder2 = this.transform(new MatrixStr(str.get_str(false, false, -1, -1, false)));
            holder.merge(holder2);
            MatrixStr str2 = new MatrixStr(holder2.last);
            bool flag = true;
            for (int i = 0; i <= (str2.rowCount() - 1); i++)
            {
                if (!str2.get_element(i, 0).isZero())
                {
                    flag = false;
                }
            }
            if (flag)
            {
                holder.add("<Z>BOLD,0<z>", "The zero vector is preserved by the transformation.");
                return holder;
            }
            // The $ marker replaces the equals sign, so the display shows not-equal.
            holder.startPoly = holder.startPoly.Replace("=", "$");
            holder.add("<Z>BOLD,0<z>", "The zero vector is not preserved by the transformation, therefore the transformation is not linear.");
            holder.problemComplete = true;
            return holder;
        }

        /// <summary>
        /// Proves T(x+y) = T(x)+T(y) with symbolic subscripted components, then splits the result
        /// into terms belonging to x and to y.
        /// </summary>
        private StepHolder addCheck(string xVec, string yVec)
        {
            string str = "";
            StepHolder holder = new StepHolder();
            string str2 = null;
            SubscriptReplacer replacer = new SubscriptReplacer(this._transFormFrom.rowCount(), "x", this._transForm.rowCount() * 2);
            // The y subscripts start after those used by x so the two vectors never share a
            // placeholder name.
            SubscriptReplacer replacer2 = new SubscriptReplacer(this._transFormFrom.rowCount(), "y", (this._transForm.rowCount() * 2) + replacer.c);
            MatrixStr str3 = new MatrixStr(this._transFormFrom.rowCount(), 1, false);
            MatrixStr str4 = new MatrixStr(this._transFormFrom.rowCount(), 1, false);
            MatrixStr str5 = new MatrixStr(this._transFormFrom.rowCount(), 1, false);
            str2 = this.var + "(" + xVec + "PLUS" + yVec + ")=";
            for (int i = 0; i <= (this._transFormFrom.rowCount() - 1); i++)
            {
                string str6 = replacer.getVar(i);
                string str7 = replacer2.getVar(i);
                str3.set_element(i, 0, new ExprStr(str6));
                str4.set_element(i, 0, new ExprStr(str7));
                str5.set_element(i, 0, new ExprStr(str6 + "+" + str7));
            }
            str = this.var + "(" + str3.get_str(false, false, -1, -1, false) + "PLUS" + str4.get_str(false, false, -1, -1, false) + ")";
            holder.add(this.var + "(" + xVec + "PLUS" + yVec + ")=" + this.var + "(" + xVec + ")+" + this.var + "(" + yVec + ")", "First prove the transform preserves this property.");
            holder.startPoly = str2;
            ProbStep step = new ProbStep();
            step.Add(Explanation.MakeWordExplanation("Setup two matrices to test the addition property is preserved for {0}.", new object[] { SolverParser.MakeNode(this.var) }));
            step.Add(new Explanation("{0}", new object[] { str }));
            holder.Add(step);
            str = this.var + "(" + str5.get_str(false, false, -1, -1, false) + ")";
            StepHolder holder2 = holder;
            step = new ProbStep();
            step.Add(Explanation.MakeWordExplanation("Add the two matrices.", new object[0]));
            step.Add(new Explanation("{0}", new object[] { str }));
            holder2.Add(step);
            StepHolder holder3 = this.transform(str5);
            holder.merge(holder3);
            holder.startPoly = str2.TrimEnd(new char[] { '=' });
            holder.merge(this.breakUp(new MatrixStr(holder3.last), str3, str4, xVec, yVec));
            // Placeholder names are mapped back to subscripted display text only after all steps
            // are built.
            foreach (string str8 in replacer.var.Keys)
            {
                holder.replaceVarWithValue(str8, Convert.ToString(replacer.var[str8]));
            }
            foreach (string str9 in replacer2.var.Keys)
            {
                holder.replaceVarWithValue(str9, Convert.ToString(replacer2.var[str9]));
            }
            return holder;
        }

        /// <summary>
        /// Scales the input by p, transforms it, and factors p out of each element.
        /// </summary>
        private StepHolder scalarCheck(string x)
        {
            StepHolder holder = new StepHolder();
            string str = null;
            string str2 = "p";
            holder.startPoly = this.var + "(" + str2 + x + ")=";
            str = "T(" + str2 + this._transFormFrom.get_str(false, false, -1, -1, false) + ")";
            holder.add(str, "For a transformation to be linear, it must maintain scalar multiplication.");
            str = "+" + str2 + this._transFormFrom.str;
            StepHolder holder2 = new StepHolder();
            holder2.startPoly = this.var + "(";
            holder2.endPoly = ")";
            holder2.add(new MatrixPolyOper(str, this.probInfo).simplify().last, "Multiply #" + str2 + "# by each element in the matrix.");
            holder2.startPoly = "";
            holder2.endPoly = "";
            holder2.merge(this.transform(new MatrixStr(holder2.last)));
            holder2.merge(new MatrixOper(holder2.last, this.probInfo).factorEachElement("p"));
            holder2.CreateMoreSteps("Factor the #" + str2 + "# from each element.");
            MatrixStr str4 = new MatrixStr(holder2.last);
            bool flag = true;
            for (int i = 0; i <= (str4.rowCount() - 1); i++)
            {
                // The scaled result must equal the scalar times the untransformed row.
                if (!SolverParser.MakeNode(str4.get_element(i, 0).str).Simplify().ValueEquals(SolverParser.MakeNode(str2 + "(" + this._transForm.get_element(i, 0).str + ")").Simplify()))
                {
                    flag = false;
                }
            }
            holder.merge(holder2);
            if (flag)
            {
                holder.add(this.var + "(" + str2 + this._transFormFrom.get_str(false, false, -1, -1, false) + ")=" + str2 + this.var + "(" + x + ")", "The second property of linear transformations is preserved in this transformation.");
                return holder;
            }
            holder.add(this.var + "(" + str2 + this._transFormFrom.get_str(false, false, -1, -1, false) + ")$" + str2 + this.var + "(" + x + ")", "Since scalar multiplication is not preserved, this is not a linear transformation.");
            holder.problemComplete = true;
            return holder;
        }

        /// <summary>
        /// Splits each transformed element into terms whose variables come from b1 and from b2,
        /// then compares the b1 part with the transformation row term by term, ignoring the first
        /// variable of each term.
        /// </summary>
        private StepHolder breakUp(MatrixStr vec, MatrixStr b1, MatrixStr b2, string v1, string v2)
        {
            StepHolder holder = new StepHolder();
            MatrixStr str = new MatrixStr(vec.rowCount(), 1, false);
            MatrixStr str2 = new MatrixStr(vec.rowCount(), 1, false);
            for (int i = 0; i <= (vec.rowCount() - 1); i++)
            {
                foreach (ExprStr str3 in new PolyStr(vec.get_element(i, 0).str).getExprAll())
                {
                    foreach (string str4 in str3.varList())
                    {
                        for (int j = 0; j <= (b1.rowCount() - 1); j++)
                        {
                            if (b1.get_element(j, 0).hasVariable(str4))
                            {
                                str.set_element(i, 0, new ExprStr(str.get_element(i, 0).str + str3.addplus()));
                            }
                        }
                        for (int k = 0; k <= (b2.rowCount() - 1); k++)
                        {
                            if (b2.get_element(k, 0).hasVariable(str4))
                            {
                                str2.set_element(i, 0, new ExprStr(str2.get_element(i, 0).str + str3.addplus()));
                            }
                        }
                    }
                }
            }
            holder.add("=" + str.get_str(false, false, -1, -1, false) + "PLUS" + str2.get_str(false, false, -1, -1, false), "Break the result into two matrices by grouping the variables.");
            bool flag = true;
            for (int n = 0; n <= (str.rowCount() - 1); n++)
            {
                PolyStr str5 = new PolyStr(str.get_element(n, 0).str);
                PolyStr str6 = new PolyStr(this._transForm.get_element(n, 0).str);
                // A differing term count fails the property outright.
                if (str5.numberOfTerms == str6.numberOfTerms)
                {
                    for (int termIndex = 0; termIndex <= (str5.numberOfTerms - 1); termIndex++)
                    {
                        ExprStr str7 = new ExprStr(str5.getExpr(termIndex).str);
                        ExprStr str8 = new ExprStr(str6.getExpr(termIndex).str);
                        if (!new ExprStr(str7.getExprExceptVar(str7.getVar(0))).get_isEquivalentTo(new ExprStr(str8.getExprExceptVar(str8.getVar(0)))))
                        {
                            flag = false;
                        }
                    }
                }
                else
                {
                    flag = false;
                }
            }
            string str9 = null;
            str9 = this.var + "(" + v1 + ")+" + this.var + "(" + v2 + ")";
            if (flag)
            {
                holder.add("=" + str9, "The addition property of the transformation holds true.");
                return holder;
            }
            holder.add("$" + str9, "Since the transformation addition property does not hold, this is not a linear transformation.");
            holder.problemComplete = true;
            return holder;
        }

        /// <summary>
        /// Substitutes each input component into the first column of the transformation by matching
        /// variables, then simplifies each element.
        /// </summary>
        public StepHolder transform(MatrixStr vec)
        {
            StepHolder holder = new StepHolder();
            MatrixStr str = new MatrixStr(this._transForm.rowCount(), 1, false);
            for (int i = 0; i <= (this._transForm.rowCount() - 1); i++)
            {
                ExprStr str2 = new ExprStr(this._transForm.get_element(i, 0).str);
                foreach (string str3 in str2.varList())
                {
                    for (int j = 0; j <= (this._transFormFrom.rowCount() - 1); j++)
                    {
                        if (this._transFormFrom.get_element(j, 0).hasVariable(str3))
                        {
                            // addplus gives the substituted value an explicit sign so negative
                            // entries substitute as a whole.
                            str2 = new ExprStr(str2.Substitute(str3, vec.get_element(j, 0).addplus(), false));
                        }
                    }
                }
                str.set_element(i, 0, new ExprStr(str2.str));
            }
            holder.add(str.get_str(false, false, -1, -1, false), "Apply the transformation to the vector.");
            holder.merge(new MatrixOper(str.get_str(false, false, -1, -1, false), this.probInfo).simplifyEachElement());
            return holder;
        }
    }
}
