/*
 * Answers questions about a system of linear equations and records each step in a StepHolder for
 * display. Parallel and perpendicular checks find each equation's slope-intercept form and compare
 * the slopes. The solving paths begin with CreateMatrix, which calls MoveSides, fills the shared
 * Vars column of variable names and builds the augmented matrix text. SolveGauss row-reduces that
 * matrix with MatrixOper, turns the rows back into equations, solves each one and builds a
 * solution set. ConvertSolutionToVector and CreateVector then rewrite the solution as a sum of
 * column vectors. The methods that read Vars depend on CreateMatrix, or the CreateVector overload
 * that takes a variable matrix, having set it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;  // Dictionary
using System.Collections.ObjectModel;
using System.Linq;

using Solver.Solver2;
using Solver.Solver2.Explanations;

using Solver.General;
using Solver.Input;

namespace Solver.Equations.Systems
{
    /// <summary>
    /// Works on the inherited CSystemTxt equation system and ProbInfo, and reads and writes the
    /// inherited Vars matrix.
    /// </summary>
    class LinearEquationSystemOper : EquationSystemOper
    {
        /// <summary>
        /// Needs exactly two equations. It solves each one for y, reads the slopes from the last
        /// steps and compares the decimal value of the first slope with the decimal value of "-1("
        /// plus the inverted second slope plus ")", after PolyOper simplifies it.
        /// </summary>
        public StepHolder EquationsPerpendicular()
        {
            StepHolder sh = new StepHolder();
            // Any other count returns a single explanatory step and no verdict.
            if (CSystemTxt.getAllEq().Count != 2)
            {
                sh.add("Can't determine if the equations are perpendicular."
                    , "In order to determine if the equations are perpendicular"
                    + ", there must be two equations using #x# and #y# variables."
                    );
                return sh;
            }



            // The labels "1" and "2" tag the steps of each equation so the two slope findings can
            // be told apart in the merged output.
            StepHolder slopeInt1 = (new LinearEquationOper(CSystemTxt.get_equation(0).str, ProbInfo, "y"))
                .FindSlopeYIntercept("1", false, false, false, "1");
            StepHolder slopeInt2 = (new LinearEquationOper(CSystemTxt.get_equation(1).str, ProbInfo, "y"))
                .FindSlopeYIntercept("2", false, false, false, "2");
            String slopeStr1 = getSlope(slopeInt1);
            String slopeStr2 = getSlope(slopeInt2);
            // An empty result means getSlope found no "m" and "b" in the last step. That case and
            // "Undefined" both become the text "Infinity" before the decimal conversion.
            if (slopeStr1 == "" || slopeStr1 == "Undefined") { slopeStr1 = "Infinity"; }
            if (slopeStr2 == "" || slopeStr2 == "Undefined") { slopeStr2 = "Infinity"; }
            sh.merge(slopeInt1, "Find the slope and y-intercept of the first equation.");

            if (slopeInt1.last != "")
            {
                // Replaces the first equation in CSystemTxt with its slope-intercept form, so
                // later calls on this object see the rewritten equation. The second equation is
                // left as it was.
                this.CSystemTxt.set_equation(0, new EquationStr(slopeInt1.last));
            }

            sh.merge(slopeInt2, "Find the slope and y-intercept of the second equation.");
            sh.add("m「1」=" + slopeStr1 + ", m「2」=" + slopeStr2
                , "Compare the slopes (#m#) of the two equations."
                );


            // The second slope text is wrapped as "-1(" plus its Invert plus ")" and simplified,
            // and the final step is taken as the negative reciprocal.
            String negRecipSlope2 = (new Solver.Core.PolyOper("-1(" + (new ExprStr(slopeStr2)).Invert() + ")", ProbInfo))
                .simplify(false).last;

            double slope1 = (new ExprStr(slopeStr1)).toDecimal();
            double slope2 = (new ExprStr(negRecipSlope2)).toDecimal();

			sh.add("m「1」=" + Convert.ToString(slope1) + ", m「2」=" + Convert.ToString(slope2)
				, "Compare the decimal form of one slope with the negative reciprocal of the other slope."
				+ " If they are equal, then the lines are perpendicular. If the they are not equal, then the lines are not perpendicular."
				);

			// Numeric.Equals compares the two doubles, so a slope that is a fraction is compared
			// through its decimal form.
			if (Numeric.Equals(slope1, slope2))
            {
                sh.add("Perpendicular", "The equations are perpendicular because the slopes of the two lines are negative reciprocals.");
            }
            else
            {
                sh.add("Not Perpendicular", "The equations are not perpendicular because the slopes of the two lines are not negative reciprocals.");
            }

            // Joins the graph inputs of both equations with '_' so that both lines are drawn.
            sh.graphInput = slopeInt1.graphInput + "_" + slopeInt2.graphInput;

            return sh;
        }

        /// <summary>
        /// Reads the slope from a slope-intercept step only when the last step contains both "m"
        /// and "b". For "m=2&lt;N&gt;b=3&lt;n&gt;" the text becomes "m=2,b=3", the first piece
        /// "m=2" is kept and "2" is returned. Otherwise the result is "".
        /// </summary>
        private String getSlope(StepHolder equation)
        {
            String slope = "";
            if (equation.last.Contains("m") && equation.last.Contains("b"))
            {
                slope = (equation.last.Replace("<N>", ",").Replace("<n>", "").Split(new Char[] { ',' }))[0].Split("=".ToCharArray())[1];
            }
            return slope;
        }



        /// <summary>
        /// Compares the x, y and z coefficients of both equations after everything is moved to one
        /// side. The result is true only when y1/y2 and z1/z2 both equal x1/x2 exactly as doubles;
        /// 2x+4y+6z and x+2y+3z give 2 for every ratio. When neither equation has a z term, the z
        /// ratio is not compared, so 2x+4y and x+2y are parallel. Constant terms are not compared,
        /// so identical planes also return true. Any count other than two equations returns false.
        /// </summary>
        public bool AreEquationsParallel()
        {
            if (CSystemTxt.getAllEq().Count != 2)
            {
                return false;
            }
			EquationOper equationOper;
			PolyStr poly;
			double x1, y1, z1;

			x1 = y1 = z1 = 0;
			// SetEqualToZero moves every term to the left side. When it produces no step, the
			// equation's own left side is read instead.
			equationOper = new EquationOper(CSystemTxt.get_equation(0).str, ProbInfo, "");
			StepHolder sh0 = equationOper.SetEqualToZero();
			if (sh0.last != "")
			{
				poly = new PolyStr(sh0.leftside());
			}
			else
			{
				poly = new PolyStr(CSystemTxt.get_equation(0).LeftSide.str);
			}
			// A term containing x sets x1, and the same holds for y and z. A later term with the
			// same variable replaces the earlier value, and a missing variable leaves its
			// coefficient at 0.
			foreach (ExprStr expt in poly.getExprAll())
			{
				if (expt.hasVariable("x"))
				{
					x1 = (new ExprStr(expt.coefficient)).toDecimal();
				}
				if (expt.hasVariable("y"))
				{
					y1 = (new ExprStr(expt.coefficient)).toDecimal();
				}
				if (expt.hasVariable("z"))
				{
					z1 = (new ExprStr(expt.coefficient)).toDecimal();
				}
			}



			double x2, y2, z2;
			x2 = y2 = z2 = 0;
			equationOper = new EquationOper(CSystemTxt.get_equation(1).str, ProbInfo, "");
			StepHolder sh1 = equationOper.SetEqualToZero();
			if (sh1.last != "")
			{
				poly = new PolyStr(sh1.leftside());
			}
			else
			{
				poly = new PolyStr(CSystemTxt.get_equation(1).LeftSide.str);
			}
			foreach (ExprStr expt in poly.getExprAll())
			{
				if (expt.hasVariable("x"))
				{
					x2 = (new ExprStr(expt.coefficient)).toDecimal();
				}
				if (expt.hasVariable("y"))
				{
					y2 = (new ExprStr(expt.coefficient)).toDecimal();
				}
				if (expt.hasVariable("z"))
				{
					z2 = (new ExprStr(expt.coefficient)).toDecimal();
				}
			}

			// Plain double division is used, so a zero coefficient in the second equation gives
			// Infinity or NaN instead of an exception. Unlike ==, double.Equals counts NaN as
			// equal to NaN.
			double multiplyBy = x1 / x2;
			// && binds tighter than ||, so the z ratio is checked only when either equation has a
			// nonzero z coefficient.
			if (!(y1 / y2).Equals(multiplyBy) || (z1 != 0 || z2 != 0) && !(z1 / z2).Equals(multiplyBy))
			{
				return false;
			}
			return true;
		}



		/// <summary>
		/// Follows the same steps as EquationsPerpendicular but compares the two slopes directly.
		/// It does not rewrite the first equation.
		/// </summary>
		public StepHolder EquationsParallel()
        {
            StepHolder sh = new StepHolder();
            if (CSystemTxt.getAllEq().Count != 2)
            {
                sh.add("Can't determine if the equations are parallel."
                    , "In order to determine if the equations are parallel"
                    + ", there must be two equations using #x# and #y# variables."
                    );
                return sh;
            }


            
            StepHolder slopeInt1 = (new LinearEquationOper(CSystemTxt.get_equation(0).str, ProbInfo, "y"))
                .FindSlopeYIntercept("1", false, false, false, "1");
            StepHolder slopeInt2 = (new LinearEquationOper(CSystemTxt.get_equation(1).str, ProbInfo, "y"))
                .FindSlopeYIntercept("2", false, false, false, "2");
            String slopeStr1 = getSlope(slopeInt1);
            String slopeStr2 = getSlope(slopeInt2);
            // Two vertical lines both become "Infinity", so their decimal values are compared like
            // any other pair of slopes.
            if (slopeStr1 == "" || slopeStr1 == "Undefined") { slopeStr1 = "Infinity"; }
            if (slopeStr2 == "" || slopeStr2 == "Undefined") { slopeStr2 = "Infinity"; }
            sh.merge(slopeInt1, "Find the slope and y-intercept of the first equation.");
            sh.merge(slopeInt2, "Find the slope and y-intercept of the second equation.");
            sh.add("m「1」=" + slopeStr1 + ", m「2」=" + slopeStr2
                , "Compare the slopes (#m#) of the two equations."
                );


            double slope1 = (new ExprStr(slopeStr1)).toDecimal();
            double slope2 = (new ExprStr(slopeStr2)).toDecimal();

            sh.add("m「1」=" + Convert.ToString(slope1) + ", m「2」=" + Convert.ToString(slope2)
                , "Compare the two slopes in the decimal form."
                + " If the slopes are equal, then the lines are parallel. If the slopes are not equal, then the lines are not parallel."
                );

            // Equal decimal slopes give "Parallel". The y-intercepts are not compared, so two
            // identical lines are also reported as parallel.
            if (Numeric.Equals(slope1, slope2))
            {
                sh.add("Parallel", "The equations are parallel because the slopes of the two lines are equal.");
            }
            else
            {
                sh.add("Not Parallel", "The equations are not parallel because the slopes of the two lines are not equal.");
            }

            sh.graphInput = slopeInt1.graphInput + "_" + slopeInt2.graphInput;

            return sh;
        }



        /// <summary>
        /// Builds the augmented matrix and runs forward elimination with partial pivoting on
        /// doubles. The result is an upper-triangular matrix with no back substitution, added as
        /// one step in the "MATRIX...ENDMATRIX" text form.
        /// </summary>
        public StepHolder SolveFast()
        {
            StepHolder sh = new StepHolder();
            sh.merge(CreateMatrix());

            MatrixStr augMat = new MatrixStr(sh.last);
            int rowSZ = augMat.rowCount();
            int colSZ = augMat.columnCount();
            double[,] ematIJ = new double[rowSZ, colSZ];
            for (int i = 0; i < rowSZ; i++)
            {
                for (int j = 0; j < colSZ; j++)
                {
                    // Each element is converted to a double, so exact fractions become decimals
                    // from here on.
                    ematIJ[i, j] = augMat.get_element(i, j).toDecimal();
                }
            }

            for (int k = 0; k < rowSZ; k++)
            {
                // The row at or below row k with the largest entry in column k is exchanged with
                // row k, so the division below is not by a zero ematIJ[k, k].
                double max = 0;
                int maxRow = k;
                for (int i = k; i < rowSZ; i++)
                {
                    if (Math.Abs(ematIJ[i, k]) > max)
                    {
                        max = Math.Abs(ematIJ[i, k]);
                        maxRow = i;
                    }
                }
                // When every candidate pivot in column k is below 0.000001, the method returns
                // only the matrix-creation steps and adds no elimination step.
                if (Math.Abs(max) < 0.000001)
                {
                    return sh;
                }
                for (int j = 0; j < colSZ; j++)
                {
                    double swap = ematIJ[k, j];
                    ematIJ[k, j] = ematIJ[maxRow, j];
                    ematIJ[maxRow, j] = swap;
                }

                for (int i = k + 1; i < rowSZ; i++)
                {
                    // The factor is taken before row i changes; the j == k pass zeroes ematIJ[i, k].
                    double factor = ematIJ[i, k] / ematIJ[k, k];
                    for (int j = k; j < colSZ; j++)
                    {
                        ematIJ[i, j] = ematIJ[i, j] - ematIJ[k, j] * factor;
                    }
                    // Sets the eliminated entry to exactly 0 so that no rounding residue from the
                    // subtraction stays below the pivot.
                    ematIJ[i, k] = 0;
                }
            }
            // Rows are joined with ':' and elements with ','. A 2x3 result of 1,2,3 and 0,1,4
            // gives "MATRIX1,2,3:0,1,4ENDMATRIX".
            String retStr = "MATRIX";
            for (int i = 0; i < rowSZ; i++)
            {
                for (int j = 0; j < colSZ; j++)
                {
                    retStr += ematIJ[i, j] + ",";
                }
                retStr = retStr.TrimEnd((new Char[] { ',' })) + ":";
            }
            retStr = retStr.TrimEnd((new Char[] { ':' })) + "ENDMATRIX";

            
            sh.add(retStr, "Solve the system of equation using gaussian elimination.");
            return sh;
        }



        /// <summary>
        /// Splits the augmented matrix into A and B, shows AX=B, inverts A with MatrixOper and
        /// multiplies the inverse by B to get one value per variable in Vars.
        /// </summary>
        public StepHolder SolveUsingTheInverseCoefficentMatrix()
        {
            StepHolder sh = new StepHolder();
            String coefAug = CreateMatrix().last;

            Collection<String> answerarr = new Collection<String>();
            Collection<String> coefRows = new Collection<String>();

            // Rows are split on ':' and elements on ','. The last element of each row is the
            // right-hand constant, and the last row's element still carries "ENDMATRIX" until the
            // next line strips it. The rest of each row is the coefficient matrix: for
            // "MATRIX1,2,5:3,4,6ENDMATRIX" the constants are 5 and 6 and "MATRIX1,2:3,4ENDMATRIX" remains.
            foreach (String mElem in coefAug.Split(new Char[] { ':' }))
            {
                String[] mElemArr = mElem.Split(new Char[] { ',' });
                answerarr.Add(mElemArr[mElemArr.Length - 1]);
                coefRows.Add(String.Join(",", mElemArr, 0, mElemArr.Length - 1));
            }
            answerarr[answerarr.Count - 1] = answerarr[answerarr.Count - 1].Replace("ENDMATRIX", "");
            coefAug = String.Join(":", coefRows) + "ENDMATRIX";
            // A column vector with one row per equation, holding the right-hand constants.
            MatrixStr answer = new MatrixStr(answerarr.Count, 1, false);

            for (int i = 0; i < answerarr.Count; i++)
            {
                answer.set_element(i, 0, new ExprStr(answerarr[i]));
            }

            // The X in AX=B is the Vars column that CreateMatrix filled.
            String matx = coefAug + "*" + Vars.str + "=" + answer.str;
            sh.add(matx, "Find the #AX=B# from the system of equations.");
            StepHolder sh3 =  (new MatrixOper(coefAug, ProbInfo)).inverse();
            sh3.CreateMoreSteps("Find the inverse of the coefficient matrix of #" + coefAug + "#.");
            sh.merge(sh3);

            // "No Inverse" is the last step MatrixOper.inverse leaves for a singular matrix. In
            // that case the method stops after adding "No Solution".
            if (sh3.last == "No Inverse")
            {
                sh.add("No Solution", "Since the matrix has no inverse, it cannot be solved using the inverse matrix.");
                return sh;
            }
            // An undefined result from the merged inverse steps also ends the method, leaving the
            // steps gathered so far.
            if (sh.undefined)
            {
                return sh;
            }
            String inv = sh3.last;
            String eq = "(" + inv + "*" + coefAug + ")*" + Vars.str + "=" + inv + "*" + answer.str;
            sh.add(eq, "Left multiply both sides of the matrix equation #" + matx + "# by the inverse matrix #" + inv + "#.");
            sh.add(Vars.str + "=" + inv + "*" + answer.str, "Any matrix multiplied by its inverse is equal to #1# all the time. #A*A^-1^=1#. #(" + inv + "*" + coefAug + ")=1#.");

            // Concatenating the inverse text and the B text forms a product that MatrixOper
            // simplifies into the solution column.
            StepHolder sh2 =  (new MatrixOper(inv + answer.str, ProbInfo)).simplify(true);
            sh2.CreateMoreSteps("Simplify the right side of the equation.");
            sh.merge(sh2);
            sh.add(Vars.str + "=" + sh2.last, "The equation after simplifying the right and left side of the equation is #" + Vars.str + "=" + sh2.last + "#.");
            ProbStep onesh = new ProbStep();
            onesh.Add(new Explanation("Find the solution."));
            // One line per variable pairs row i of Vars with row i of the simplified column, and
            // "<n>" ends each line.
            for (int i = 0; i < Vars.rowCount(); i++)
            {
                onesh.Add(new Explanation("{0}", Vars.get_element(i, 0).ToString() + "=" + new MatrixStr(sh2.last).get_element(i, 0).ToString() + "<n>"));
            }
            sh.Add(onesh);

            return sh;
        }



        /// <summary>
        /// Sets Vars before linearSolutionSet and ConvertSolutionToVector run, because both read
        /// it. The current system text is passed in as the equations to read solutions from.
        /// </summary>
        public StepHolder CreateVector(MatrixStr var)
        {
            StepHolder ret = new StepHolder();
            this.Vars = var;
            StepHolder sh2 = linearSolutionSet(CSystemTxt.str, var);
            ret.merge(sh2);
            ret.merge(ConvertSolutionToVector(ret.last));
            return ret;
        }



        /// <summary>
        /// Builds the text "+const+var vector..." from vec. Any column vector whose first column is
        /// all zero is skipped, so the result starts with "+" or is empty. vec must hold the key ""
        /// and one key per free variable, or the lookup throws KeyNotFoundException.
        /// </summary>
        public String CreateVector(Dictionary<String, MatrixStr> vec, LinearSolutionSet sys)
        {
            String vector = "";
            MatrixStr mat = (MatrixStr) vec[""];
            if (!mat.columnIsZero(0))
            {
                vector = vector + "+" + mat.get_str(false, false, 0, 0, false);
            }
            foreach (String var in sys.freeVariables)
            {
                mat = (MatrixStr) vec[var];
                if (!mat.columnIsZero(0))
                {
                    vector = vector + "+" + var + mat.get_str( false, false, 0, 0, false);
                }
            }
            return vector;
        }

        
        
        /// <summary>
        /// Builds the augmented matrix and appends MatrixOper's reduced row echelon steps. sVar is
        /// not read here.
        /// </summary>
        public StepHolder RowReduceNoSlack(ArrayList sVar)
        {
            StepHolder ret = new StepHolder();
            ret.merge(CreateMatrix());
            ret.merge( (new MatrixOper(ret.last, ProbInfo)).reducedRowEchelon(false, false));
            return ret;
        }

        
        
        /// <summary>
        /// Parses the solution text against Vars into a LinearSolutionSet. It first shows X as the
        /// column of each variable's value, then, when free variables exist, splits each value into
        /// a constant column plus one column per free variable.
        /// </summary>
        public StepHolder ConvertSolutionToVector(String sol)
        {
            StepHolder ret = new StepHolder();
            LinearSolutionSet sys = new LinearSolutionSet(sol, Vars);
            // The constant column has one row per unique variable of the system. The free-variable
            // columns below have one row per variable of the solution set.
            MatrixStr mat = new MatrixStr(CSystemTxt.uniqueVariables().Count, 1, false);
            Dictionary<String, MatrixStr> vec = new Dictionary<String, MatrixStr>();
            MatrixStr finalVec = new MatrixStr(sys.allVariables.Count, 1, false);
            int varCount = 0;
            // Row order follows sys.allVariables, the same order that the decomposition loop below
            // uses for varCount.
            foreach (string entry in sys.allVariables)
            {
                finalVec.set_element(varCount, 0, new ExprStr(sys.get_values(entry)));
                varCount++;
            }
            ret.startPoly = "<Z>BOLD,X<z>=" + this.Vars.get_str(false, false, -1, -1, false) + "=";
            String vectorspace = finalVec.get_str(false, false, 0, 0, false);
            ret.Add(new ProbStep {
                Explanation.MakeWordExplanation("Decompose  a solution vector by re-arranging each equation represented in the row-reduced form of the augmented matrix by solving for the dependent variable in each row yields the vector equality.")
                , new Explanation("{0}",("<Z>BOLD,X<z>=" + this.Vars.get_str(false, false, -1, -1, false) + "=" + vectorspace))
            });
            // With no free variables the solution is a single point, and only the first vector
            // step is added.
            if (sys.freeVariables.Count > 0)
            {
                vec.Add("", mat);
                foreach (string entry in sys.freeVariables)
                {
                    MatrixStr m = new MatrixStr(sys.allVariables.Count, 1, false);
                    vec.Add(entry, m);
                }
                varCount = 0;
                foreach (string entry in sys.allVariables)
                {
                    PolyStr p = new PolyStr(sys.get_values(entry));
                    foreach (ExprStr child in p.getExprAll())
                    {
                        // A term with a variable is placed in that variable's column, which must
                        // be a free variable, or the vec lookup throws KeyNotFoundException. A
                        // constant term is placed in the constant column.
                        String var = child.getVar(0);
                        if (!(var == ""))
                        {
                            String altered = child.IsCompound
                                ? new CompoundExprStr(child.str).getExprExceptVar(var).str
                                : child.getExprExceptVar(var);
                            // Removing the variable from a bare term such as +t leaves only its
                            // sign, so "+" and "-" are stored as the coefficients +1 and -1.
                            if (altered == "+")
                            {
                                altered = "+1";
                            }
                            if (altered == "-")
                            {
                                altered = "-1";
                            }
                            (vec[var]).set_element(varCount, 0, new ExprStr(altered));
                        }
                        else
                        {
                            (vec[""]).set_element(varCount, 0, new ExprStr(child.str));
                        }
                    }
                    // varCount advances once per variable, not once per term, so all terms of one
                    // value land in the same row. For a value 3-2t, row varCount gets 3 in the
                    // constant column and -2 in the t column.
                    varCount++;
                }
                vectorspace = this.CreateVector(vec, sys);
                ret.add(vectorspace,
                  "Express the vector as a linear combination of column vector using the properties of vector column addition.");
            }
            return ret;
        }
        
        
        
        /// <summary>
        /// Runs SolveGauss with the solution set enabled and noRre true. When a solution exists,
        /// the last step holds the tuple form of the solution, which is then converted into vector
        /// form.
        /// </summary>
        public StepHolder VectorEquality()
        {
            StepHolder ret = new StepHolder();
            ret.merge(SolveGauss(true, false, true, (ArrayList) null, (MatrixStr)null, ""));
            if (!ret.noSolution)
            {
                ret.merge(ConvertSolutionToVector(ret.last));
            }

            return ret;
        }



        /// <summary>
        /// Builds an augmented matrix with one row per equation and one column per unique variable
        /// plus a last column for the right side. MoveSides runs first, so left-side terms are read
        /// as variable terms and the right side as the constant.
        /// </summary>
        public StepHolder CreateMatrix(MatrixStr varsArray)
        {
            StepHolder sh = new StepHolder();
            int ctrArray = 0;
            int csysAllEq = 0;
            Hashtable vars = new Hashtable();
            MatrixStr eMat = new MatrixStr(CSystemTxt.getAllEq().Count
                , CSystemTxt.uniqueVariables().Count + 1, false);

            sh.merge(MoveSides());
            // Without varsArray, the existing Vars is filled in uniqueVariables order, so it must
            // already have a row for each variable. With varsArray, Vars is rebuilt from it and
            // sets the column order.
            if (varsArray == null)
            {
                foreach (String var in CSystemTxt.uniqueVariables())
                {
                    Vars.set_element(ctrArray, 0, new ExprStr(var));
                    vars[var] = ctrArray;
                    ctrArray++;
                }
            }
            else
            {
                Vars = new MatrixStr(varsArray.get_str(false, false, -1, -1, false));
                for (int j = 0; j <= Vars.rowCount() - 1; j++)
                {
                    vars[Vars.get_element(j, 0).str] = j;
                }
            }
            foreach (EquationStr current in CSystemTxt.getAllEq())
            {
                foreach (CompoundExprStr child in current.LeftSide.getExprAll())
                {
                    String varChild = child.getVar(0);
                    // The coefficient is the term with its variable removed, and it goes in that
                    // variable's column. For 3x, the x column of this row gets 3.
                    eMat.set_element(csysAllEq, System.Convert.ToInt32(vars[varChild]),
                        new ExprStr(child.getExprExceptVar(varChild).str));
                }
                eMat.set_element(csysAllEq, eMat.columnCount() - 1, new ExprStr(current.RightSide.str));
                csysAllEq++;
            }
            sh.add(eMat.get_str(false, false, -1, -1, false),
                "Write the system of equations in matrix form.");

            return sh;
        }



        public StepHolder CreateMatrix()
        {
            return CreateMatrix(null);
        }

        /// <summary>
        /// Builds the augmented matrix and lets MatrixOper solve it and return the answer as a
        /// vector. vectorPlusSubspace is passed on unchanged.
        /// </summary>
        public StepHolder SolveGaussReturnVector(bool vectorPlusSubspace) {
            StepHolder sh = new StepHolder();
            sh.merge(this.CreateMatrix());
            sh.merge(new MatrixOper(sh.last, ProbInfo).solveGaussReturnVector(vectorPlusSubspace));
            return sh;
        }

        public StepHolder SolveGaussReturnVector()
        {
            return SolveGaussReturnVector(false);
        }
        



        /// <summary>
        /// Row-reduces the augmented matrix, writes each nonzero row back as an equation, solves
        /// each equation for one variable and optionally adds the solution set. Systems with
        /// exponents are refused at the start.
        /// </summary>
        public StepHolder SolveGauss(bool addSolutionSet, bool addVector, bool noRre
            , System.Collections.ArrayList dontReportVars, MatrixStr varMatrix, String noNegatives)
        {
            StepHolder ret = new StepHolder();
            if (CSystemTxt.hasExponent())
            {
                ret.add("Gaussian Elimination cannot be used.",
                  "Gaussian Elimination cannot be used.");
                return ret;
            }
            ret.merge(CreateMatrix(varMatrix));
            MatrixStr augMat = new MatrixStr(ret.last);

            StepHolder sh3 = new MatrixOper(augMat.get_str(false, false, -1, -1, false),
                ProbInfo).reducedRowEchelon(false, false);

            if (noRre)
            {
                sh3.CreateMoreSteps("Find the reduced row echelon form of the matrix.");
            }
            else { sh3.CreateMoreSteps("Row reduce."); }


            // An empty last step means the reduction added nothing, so the unreduced matrix text
            // is used instead.
            MatrixStr resStr = new MatrixStr((sh3.last == "") ? ret.last : sh3.last);

            bool toConvertToSystemWithSlack = false;


            // When a two-equation system reduces to a zero second row, the equations are
            // dependent. The reduction is redone with the second flag set, and each equation is
            // later solved for its second variable.
            if (CSystemTxt.equationcount == 2
                && resStr.rowCount() > 1 && resStr.rowIsZero(1))
            {
                sh3 = new MatrixOper(augMat.get_str(false, false, -1, -1, false), ProbInfo)
                .reducedRowEchelon(false, true);
                resStr = new MatrixStr((sh3.last == "") ? ret.last : sh3.last);
                toConvertToSystemWithSlack = true;
                sh3.CreateMoreSteps("Row reduce to eliminate one of the variables.");
            }

            ret.merge(sh3);

            ProbStep expstep = new ProbStep();
            expstep.Add(new Explanation("Use the result matrix to declare the final solutions to the system of equations."));
            // With no list of variables to leave out, 99 acts as the column limit.
            int ddVarsCount = (dontReportVars != null) ? dontReportVars.Count : 99;
            for (int i = 0; i <= resStr.rowCount() - 1; i++)
            {
                String eqRowWord = "";
                String eqRowRes = "";
                if (!resStr.rowIsZero(i))
                {
                    for (int j = 0; j <= resStr.columnCount() - 1; j++)
                    {
                        // Coefficient columns are the ones before the constant column. A
                        // coefficient of 1 is written "+x", -1 is written "-x", and 3/2 in the y
                        // column is written "3y/2".
                        if (j < CSystemTxt.uniqueVariables().Count && j <= ddVarsCount)
                        {
                            if (!resStr.get_element(i, j).isZero())
                            {
                                // When noNegatives is not empty, a negative coefficient is written
                                // as "+0" in place of its term.
                                if (resStr.get_element(i, j).isNegative && noNegatives != "")
                                {
                                    eqRowRes += "+0";
                                }
                                else
                                {
                                    if (resStr.get_element(i, j).numerator.isOne)
                                    {
                                        eqRowRes = eqRowRes + "+";
                                    }
                                    else if (resStr.get_element(i, j).numerator.isNegOne)
                                    {
                                        eqRowRes = eqRowRes + "-";
                                    }
                                    else
                                    {
                                        eqRowRes = eqRowRes + resStr.get_element(i, j).numerator.str;
                                    }
                                    eqRowRes = eqRowRes + Vars.get_element(j, 0).removeFrontOper();

                                    if (resStr.get_element(i, j).IsFraction)
                                    {
                                        eqRowRes = eqRowRes + "/" + resStr.get_element(i, j).denominator.str;
                                    }
                                }
                            }
                        }
                        else if (j == resStr.columnCount() - 1)
                        {
                            if (resStr.get_element(i, j).isNegative && noNegatives != "")
                            {
                                if (noNegatives != eqRowWord)
                                {
                                    eqRowRes += "=+0";
                                }
                                else
                                {
                                    eqRowRes = eqRowRes + "=" + resStr.get_element(i, j).str;
                                }
                            }
                            else
                            {
                                eqRowRes = eqRowRes + "=" + resStr.get_element(i, j).str;
                            }
                        }
                    }
                    // A row whose coefficients are all zero, such as 0,0,5, gives "=5" and becomes
                    // "+0=5".
                    if (eqRowRes.StartsWith("="))
                    {
                        eqRowRes = "+0" + eqRowRes;
                    }
                    // The first entry of expstep is the heading, so a count above 1 means an
                    // equation has already been added. Later rows with no text are skipped, while
                    // the first row always gets an equals sign.
                    if (expstep.Count > 1)
                    {
                        if (eqRowRes != "")
                        {
                            expstep.Add(new Explanation("{0}", eqRowRes));
                        }
                    }
                    else
                    {
                        if (!eqRowRes.Contains("="))
                        {
                            eqRowRes += "=+0";
                        }

                        expstep.Add(new Explanation("{0}",eqRowRes));
                    }
                    eqRowRes = "";
                }
            }
            ret.Add(expstep);

            // ret.last now holds the equations listed in expstep, which are parsed back into a
            // system.
            EquationSystemStr eqSys = new EquationSystemStr(ret.last);

            EquationSystemOper eqSysOper = new EquationSystemOper(ret.last, ProbInfo);

            foreach (EquationStr eachEq in eqSys.getAllEq())
            {
                // Each equation is solved for its first variable, or for its second one in the
                // dependent case flagged above.
                String varName = eachEq.getVar(toConvertToSystemWithSlack ? 1 : 0);
                ret.merge(eqSysOper.SolveEach(varName, eachEq.id), "Solve the equation for #" + varName + "#.");
            }

            if (addSolutionSet && !ret.noSolution)
            {
                ret.merge(linearSolutionSet(ret.last, Vars, false));
            }

            return ret;
        }



        /// <summary>
        /// Builds the solution tuple from equations that are already reduced. Each variable starts
        /// mapped to itself, so a variable that no equation solves for stays as itself in the tuple
        /// and is listed after "|" as a free variable when makeSet is true.
        /// </summary>
        private StepHolder linearSolutionSet(String eqs, MatrixStr varsIn, bool makeSet = true)
        {
            StepHolder ss = new StepHolder();
            EquationSystemStr sys = new EquationSystemStr(eqs);
            Dictionary<string, string> hash=new Dictionary<string, string>();
            List<String> varList=new List<String>();

            for (int i = 0; i <= varsIn.rowCount() - 1; i++) {
              hash.Add(varsIn.get_element(i, 0).str, varsIn.get_element(i,0).str);
              varList.Add(varsIn.get_element(i, 0).str);
            }

            if (ss.last!= "")
            {
                sys = new EquationSystemStr(ss.last);
            }
            
            String solSet = makeSet ? "<Z>SET,(" : "(";

            if (varList.Count > 0)
            {
                foreach (EquationStr eachEq in sys.getAllEq())
                {

                    // Each side is parsed with the Solver2 parser, trailing zeros are trimmed from
                    // its rational numbers, and it is formatted back before the sides are joined
                    // again with '='.
                    string preCleanUpExpr = string.Join("=",
                      eachEq.str.Split(new Char[] { '=' })
                      .Select(x =>
                          global::Solver2.Parser.SolverParser.MakeNode(x)
                            .ApplyCompletely<global::Solver2.Factors.RationalNumber>(num => num.TrimTrialingZeros(), true, false)
                            .ToSolverFormatUndecorated()));
                    
                    String eachVarName = eachEq.varListNoConstants(0);
                    EquationOper eqOper = new EquationOper(preCleanUpExpr, ProbInfo, eachVarName);
                    // An equation already solved for its first non-constant variable supplies its
                    // right side directly. Any other equation is solved for that variable first.
                    if (eachEq.get_equationComplete(eachVarName))
                    {
                        hash[eachVarName] = eachEq.RightSide.str;
                    }
                    else
                    {
                        hash[eachVarName] = new EquationStr(eqOper.Solve().last).RightSide.str;
                    }
                    
                    // Removing the solved variable leaves only the free variables in varList.
                    varList.Remove(eachVarName);
                }
                // Values are written in the dictionary's enumeration order. With x=1+z, y=2 and z
                // free, the tuple is "(1+z,2,z)".
                foreach (KeyValuePair<string, string> pair in hash)
                {
                    solSet += pair.Value + ",";
                }
                solSet = solSet.TrimEnd((new Char[] { ',' }));
                solSet += ")";
                if(varList.Count != 0 && makeSet) {
                    solSet += "|";
                    foreach (String key in varList) {
                        solSet += key + ",";
                    }
                    solSet = solSet.TrimEnd((new Char[] { ',' }));
                    solSet += "<Z>E<z><Z>R<z><z>";
                }else{
                    solSet  += makeSet ? "<z>" : "";
                }
            }
            else
            {
                // With no variables, the tuple is closed only when makeSet is true.
                solSet += makeSet ? ")<z>" : "";
            }
            
            ss.Add(new ProbStep { makeSet ? new Explanation("This expression is the solution set for the system of equations.")
                                        : new Explanation("The solution is the set of ordered pairs that makes the system true.")
                                        , new Explanation("{0}",solSet)
            });
            return ss;
        }



        /// <summary>
        /// The SolveGauss overloads fill defaults in turn: solution set on, addVector off, noRre
        /// off, no variables left out, no variable matrix, and an empty noNegatives.
        /// </summary>
        public StepHolder SolveGauss()
        {
            return SolveGauss(true);
        }

        public StepHolder SolveGauss(bool addSolutionSet)
        {
            return SolveGauss(addSolutionSet, false);
        }

        public StepHolder SolveGauss(bool addSolutionSet, bool addVector)
        {
            return SolveGauss(addSolutionSet, addVector, false);
        }

        public StepHolder SolveGauss(bool addSolutionSet, bool addVector, bool noRre)
        {
            return SolveGauss(addSolutionSet, addVector, noRre, null);
        }

        public StepHolder SolveGauss(bool addSolutionSet, bool addVector, bool noRre, System.Collections.ArrayList dontReportVars)
        {
            return SolveGauss(addSolutionSet, addVector, noRre, dontReportVars, null);
        }

        public StepHolder SolveGauss(bool addSolutionSet, bool addVector, bool noRre, System.Collections.ArrayList dontReportVars, MatrixStr varMatrix)
        {
            return SolveGauss(addSolutionSet, addVector, noRre, dontReportVars, varMatrix, "");
        }
        



        /// <summary>
        /// Applies only to linear x-y systems. It reads the first two equations' slopes, and their
        /// y-solved forms when the slopes match, and reports one, infinitely many or no
        /// intersection points. Fewer than two equations makes the index lookups throw.
        /// </summary>
        public StepHolder SlopeSystemEq()
        {
            StepHolder sh = new StepHolder();
            Collection<ExprStr> slopePolys = new Collection<ExprStr>();
            Collection<EquationStr> intercepts = new Collection<EquationStr>();
            Collection<String> steps = new Collection<String>();
            int count = 0;
            if (CSystemTxt.isLinearXYSystem())
            {
                foreach (EquationStr nxt in CSystemTxt.getAllEq())
                {
                    count++;
                    // The count label is formatted with the invariant culture, so the step tags do
                    // not depend on the current culture.
                    StepHolder sh1 = (new LinearEquationOper(nxt.str, ProbInfo, "y", "")).FindSlopeYIntercept(count.ToString(System.Globalization.CultureInfo.InvariantCulture), true, true, false, "");
                    StepHolder sh2 = (new EquationOperCore(nxt.str, ProbInfo, "y", "")).Solve();
                    // When solving for y adds no step, the original equation is used for the
                    // intercept comparison.
                    intercepts.Add(new EquationStr(sh2.lastOrOriginal(nxt.str)));
                    sh.merge(sh1);
                    slopePolys.Add(new ExprStr(sh1.rightSide()));
                    steps.Add(sh1.last);
                }
                // Different slopes mean one intersection, which is found by substitution and shown
                // with graph intersections turned on.
                if (!(slopePolys[0]).get_isEquivalentTo(slopePolys[1]))
                {
                    sh.add(CSystemTxt.str
                      , "Setup the system of equations to find any points of intersection.");
                    StepHolder ssh = (new EquationSystemOper(CSystemTxt.str, ProbInfo)).SolveSubstitution(false);
                    ssh.CreateMoreSteps("Solve the system of equations to find the point of intersection.");
                    sh.merge(ssh);
                    EquationSystemStr finalSys = new EquationSystemStr(ssh.last);
                    sh.Add(new ProbStep {
                      new Explanation("Since the slopes are different, the lines will have exactly one intersection point.")
                      , new Explanation("{0}",steps[0])
                      , new Explanation("{0}",steps[1])
                      , new Explanation("{0}",finalSys.str)
                    });
                    sh.graphInput = finalSys.str + "_" + CSystemTxt.str;
                    sh.showIntersections = true;
                }
                else if (intercepts[0].IsEquivalentTo(intercepts[1]))
                {
                    sh.Add(new ProbStep {
                      new Explanation("Since the slopes are the same, the lines are on top of one another, so the system has an infinite number of solutions.")
                      , new Explanation("{0}", steps[0])
                      , new Explanation("{0}", steps[1])
                    });
                    sh.graphInput = CSystemTxt.str;
                    sh.showSlope = false;
                }
                else
                {
                    sh.Add(new ProbStep {
                      new Explanation("Since the slopes are the same, the lines are parallel and do not intersect, so the system has no solutions.")
                      , new Explanation("{0}",steps[0])
                      , new Explanation("{0}",steps[1])
                    });
                    sh.graphInput = CSystemTxt.str;
                    sh.showSlope = false;
                }
            }
            else
            {
                sh.add("No slope can be found", "This is not a linear system.");
            }
            return sh;
        }

        /// <summary>
        /// Passes the system text and problem information to the base class, which holds CSystemTxt
        /// and ProbInfo.
        /// </summary>
        public LinearEquationSystemOper(string inTxt, ProblemInfo pInfo) : base(inTxt, pInfo)
        {
        }

    }
}
