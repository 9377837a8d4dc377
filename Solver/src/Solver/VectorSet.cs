/*
 * Parses a marked-up, comma-separated set of column vectors and builds step-by-step worked
 * solutions about that set: linear dependence, basis, nullspace, dimension and whether a given
 * vector belongs to it. Each question method returns a StepHolder of explained steps, and several
 * share createMatrix, which lays the vectors out as matrix columns, and assignSetName, which names
 * the set S once per instance. dimension runs basis and then parses basis's final step as a new
 * VectorSet to count the basis vectors. The SubscriptReplacer built in the constructor supplies
 * the coefficient variables for createLinearRelation, and vectorInSet swaps its recorded entries
 * back into the steps at the end.
 */
using System;
using System.Collections;
using System.Linq;

using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver.Equations.Systems;
using Solver.Input;

using Solver2.Parser;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver.Solver2.LiteralNodes;

using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;



namespace Solver
{
    class VectorSet
    {
        /// <summary>
        /// The raw text is kept in setS for display, then the set markers are stripped so each
        /// comma-separated piece parses as one MatrixStr vector.
        /// </summary>
        public VectorSet(String ins)
        {
            setS = ins;
            ins = ins.Replace("<Z>SaT,", "").Replace("<z>", "");
            ins = ins.Replace("<Z>SET,", "").Replace("<z>", "");
            ins = ins.Replace("+<Z>SET,", "").Replace("<z>", "");
            ins = ins.Replace("+<Z>ISET,", "").Replace("<z>", "");
            foreach (String ss in ins.Split(','))
            {
                _vectors.Add(new MatrixStr(ss));
            }
            // Built after the loop because it is sized by the number of parsed vectors.
            subR = new SubscriptReplacer(_vectors.Count, "x", 0);
        }
        public SubscriptReplacer subR;
        public ArrayList _vectors = new ArrayList();
        public System.Collections.Hashtable vars = new System.Collections.Hashtable();

        public String setS = "";
        public ProblemInfo probInfo = new ProblemInfo();
        /// <summary>
        /// Stays empty until assignSetName runs, which is how that method knows whether the naming
        /// step was already shown.
        /// </summary>
        public String setName = "";
        public ArrayList vectorsa()
        {
            return _vectors;
        }
        public MatrixStr vectors(int i)
        {
            return ((MatrixStr)_vectors[i]);
        }

        /// <summary>
        /// Builds a matrix with the first vector's row count and one column per vector, plus one
        /// extra column when vecIn is given. The vectors are copied in only when the first vector
        /// has a single column. For example, three 2-row vectors plus vecIn give a 2×4 matrix with
        /// vecIn in column 3. Every vector, and vecIn, is assumed to have no more rows than the
        /// first vector.
        /// </summary>
        public MatrixStr createMatrix(MatrixStr vecIn)
        {
            MatrixStr n = null;
            if (vecIn == null)
            {
                n = new MatrixStr(vectors(0).rowCount(), vectorsa().Count);
            }
            else
            {
                n = new MatrixStr(vectors(0).rowCount(), vectorsa().Count + 1);
            }

            int i = 0;
            if (vectors(0).columnCount() == 1)
            {
                foreach (MatrixStr m in vectorsa())
                {
                    for (int q = 0; q <= m.rowCount() - 1; q++)
                    {
                        n.set_element(q, i, new ExprStr(m.get_element(q, 0).str));
                    }
                    i++;
                }
            }
            // i now equals the number of copied vectors, so vecIn lands in the last column.
            if (vecIn != null)
            {
                for (int i2 = 0; i2 <= vecIn.rowCount() - 1; i2++)
                {

                    n.set_element(i2, i, new ExprStr(vecIn.get_element(i2, 0).str));
                }
            }
            return n;
        }

        public MatrixStr createMatrix()
        {
            return createMatrix(null);
        }

        /// <summary>
        /// Builds one string in which each vector is preceded by its coefficient variable from
        /// subR, and every term starts with "+". vectorInSet sets endPoly around its call to this
        /// method.
        /// </summary>
        public StepHolder createLinearRelation()
        {
            StepHolder result = new StepHolder();
            String eq = "";
            int i = 0;
            foreach (MatrixStr m in vectorsa())
            {

                eq += "+" + subR.getVar(i) + m.get_str(false, false, 0, 0, false);
                i++;
            }
            result.add(eq, "Setup a linear relation to see if there is a non-trivial solution to the system.", "");
            return result;
        }

        /// <summary>
        /// Each matrix row becomes one equation in which column j is the unknown named by a letter.
        /// The letters run a, b, c, d and then skip "e", so the fifth column is f. Zero entries are
        /// left out. A fractional entry such as -3/2 in column b is written as the numerator text
        /// from addplus, then the letter, then "/2". The system is solved by Gaussian elimination,
        /// and the letters are then relabelled in the steps.
        /// </summary>
        public StepHolder findLinearDependence()
        {
            StepHolder sh = new StepHolder();
            System.Collections.Hashtable names = new System.Collections.Hashtable();
            ProbStep ps = new ProbStep();
            ps.Add(new Explanation("Setup a system of equations based on the elements of each vector."));
            
            String eqs = "";
            int c = 0;
            String letter = "";
            String strSum = null;
            MatrixStr mat = null;
            mat = createMatrix(null);

            sh.add(mat.get_str(), "Rewrite the vector set as a matrix.");


            for (int i = 0; i <= mat.rowCount() - 1; i++)
            {
                strSum = "";
                c = 0;
                for (int j = 0; j <= mat.columnCount() - 1; j++)
                {
                    letter = Convert.ToString( Convert.ToChar(Convert.ToInt32(Convert.ToChar("a")) + c));
                    if (letter == "e")
                    {
                        c++;
                        letter = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("a")) + c));
                    }
                    // Letters repeat on every row, so the letter-to-label map is filled only on
                    // the first row to avoid duplicate keys.
                    if (i == 0)
                        names.Add(letter, "a「" + Convert.ToString(Convert.ToSingle(c) + 1)+"」");
                    if (!mat.get_element(i, j).isZero())
                    {
                        strSum += mat.get_element(i, j).numerator.addplus() + letter;
                        if (mat.get_element(i, j).IsFraction)
                        {
                            strSum += "/" + mat.get_element(i, j).denominator.str;
                        }
                    }
                    c++;
                }
                // Equations after the first are wrapped in <N>…<n> markers so the system parser
                // sees separate equations.
                if (i == 0)
                {
                    eqs += strSum + "=+0";
                    ps.Add(new Explanation("{0}", strSum + "=0"));
                }
                else
                {
                    eqs += "<N>" + strSum + "=+0<n>";
                    ps.Add(new Explanation("{0}", strSum + "=0"));
                }
            }

            c = 0;

            StepHolder shg = new StepHolder();
            shg.Add(ps);
            shg.merge((new LinearEquationSystemOper(eqs, probInfo)).SolveGauss(false, false));
            EquationSystemStr ess = new EquationSystemStr(shg.last);
            bool some = false;
            // The system has only the trivial solution when every final equation has a single term
            // on the left and a zero, variable-free right side. Any other shape sets some, which
            // means dependence. The non-short-circuit | evaluates all three tests.
            foreach (Solver.Equations.EquationStr es in ess.getAllEq())
            {
                if (!es.RightSide.isZero() | es.RightSide.hasVariable() | es.LeftSide.numberOfTerms > 1)
                {
                    some = true;
                }
            }
            foreach (String var in names.Keys)
            {
                shg.replaceVarWithValue(var, Convert.ToString(names[var]));
                
            }
            sh.merge(shg);
            if (some)
            {
                sh.add("Linearly Dependent", "Since there are non-trivial solutions to the coefficient system, the set of polynomials is linearly dependent.");
            }
            else
            {
                sh.add("Linearly Independent", "Since the only solution to the coefficient system is the trivial solution (all zeros), the set of polynomials is linearly independent.");
            }
            return sh;
        }







        /// <summary>
        /// Only the first call on an instance adds the "S=" step. Later calls, such as basis being
        /// called from dimension, return an empty StepHolder.
        /// </summary>
        public StepHolder assignSetName()
        {
            StepHolder result = new StepHolder();
            if (setName == "")
            {
                result.add("S=" + setS, "Assign the set to the name #S# to use throughout the problem.");
                setName = "S";
            }
            return result;
        }

        public StepHolder basis()
        {
            StepHolder sh = new StepHolder();
            int vecNum = 0;
            String basisS = "";

            sh.merge(assignSetName());


            // Unlike createMatrix, this places each vector in a row, so row reduction keeps a
            // basis of the row space in its nonzero rows.
            MatrixStr n = new MatrixStr(vectorsa().Count, vectors(0).rowCount());
            foreach (MatrixStr m in vectorsa())
            {
                for (int i2 = 0; i2 <= m.rowCount() - 1; i2++)
                {
                    n.set_element(vecNum, i2, new ExprStr(m.get_element(i2, 0).str));
                }
                vecNum++;
            }
            sh.add(n.get_str(), "Create a matrix whose rows are the vectors in the spanning set.");

            StepHolder sh2 = (new MatrixOper(n.get_str(), probInfo)).reducedRowEchelon(false,false);
            sh2.CreateMoreSteps("Find the reduced row echelon form of the matrix.");
            sh.merge(sh2);
            MatrixStr n2 = new MatrixStr(sh2.last);
            // Each nonzero row of the reduced form is turned back into a column vector. The
            // vectors are wrapped in <Z>SET,…<z> so the VectorSet constructor can parse the result
            // again.
            for (int i3 = 0; i3 <= n2.rowCount() - 1; i3++)
            {
                if (!n2.rowIsZero(i3))
                {
                    MatrixStr n3 = new MatrixStr(n2.columnCount(), 1);
                    for (int i4 = 0; i4 <= n2.columnCount() - 1; i4++)
                    {

                        n3.set_element(i4, 0, new ExprStr(n2.get_element(i3, i4).str));
                    }
                    basisS += n3.get_str() + ",";
                }
            }
            basisS = basisS.TrimEnd(new char[] { ',' });
            sh.add("<Z>SET,"+ basisS +"<z>", "Convert the nonzero rows to column vectors to form the basis.");
            return sh;
        }


        /// <summary>
        /// The vectors become the columns of a matrix, and MatrixOper computes the nullspace with a
        /// fresh ProblemInfo rather than probInfo.
        /// </summary>
        public StepHolder nullspace()
        {
            StepHolder sh = new StepHolder();

            MatrixStr n = createMatrix(null);
            sh.add(n.get_str(), "Rewrite the vector set as a matrix.");
            
            sh.merge((new MatrixOper(n.get_str(), new ProblemInfo())).nullspace());
            

            return sh;
        }


        /// <summary>
        /// The dimension is the number of vectors parsed from basis's last step. For example, if
        /// two nonzero rows remain after row reduction, x is 2 and the final line reads dim(S)=2.
        /// </summary>
        public StepHolder dimension()
        {
            StepHolder result = new StepHolder();
            result.merge(assignSetName());

            result.merge(basis());
            VectorSet lsb = new VectorSet(result.last);
            int x = lsb.vectorsa().Count;

            ProbStep ps = new ProbStep();
            
            ps.Add(Explanation.MakeWordExplanation("Since the basis has {0} vectors, the dimension of {1} is {0}.",x,setName));
            ps.Add(new Explanation("{0}", new Equality((new Multiplication(new WordLiteral("dim"), new ParenthesesLiteral(SolverParser.MakeNode(setName)))), (global::Solver2.Node)x)));

            result.Add(ps);
            return result;
        }

        /// <summary>
        /// Membership is decided by row-reducing the augmented matrix whose columns are the set's
        /// vectors followed by vec. A consistent result means vec is a combination of the set's
        /// vectors.
        /// </summary>
        public StepHolder vectorInSet(MatrixStr vec)
        {
            StepHolder result = new StepHolder();
            ProbStep s = new ProbStep();
            s.Add(new Explanation("{0}", new Equality(new Variable("S"), SolverParser.MakeNode(setS))));
            s.Add(new Explanation("{0}", new Equality(new Variable("v"), SolverParser.MakeNode(vec.get_str()))));
            s.Add(new Explanation("Assign the set the name {0} and the vector the name {1}.", new Variable("S"), new Variable("v")));
            result.Add(s); 
            
            
            // endPoly is set only while the linear-relation step is merged and is then cleared, so
            // later merged steps do not carry the "=vec" ending.
            result.endPoly = "=" + vec.get_str(false, false, 0, 0, false);
            result.merge(createLinearRelation());
            result.endPoly = "";
            MatrixStr m = createMatrix(vec);
            String str = m.get_str(false, false, 0, 0, false);
            

            result.merge(new MatrixOper(str, probInfo).reducedRowEchelon(false,false));
            MatrixStr matSame = new MatrixStr(result.last);
            if (matSame.isConsistent)
            {
                s = new ProbStep();
                s.Add(new Explanation("Since the resulting system is consistent, the vector is an element of the set."));
                s.Add(new Explanation("{0}", new ExpressionListLiteral( new Variable("v") , "∈" , new ParenthesesLiteral(new Variable("S"), null, false, false,true))));
                result.Add(s); 
                
            }
            else
            {
                s = new ProbStep();
                s.Add(new Explanation("Since the resulting system is inconsistent, the vector is not an element of the set."));
                s.Add(new Explanation("{0}", new ExpressionListLiteral(new Variable("v"), "∉", new ParenthesesLiteral(new Variable("S"), null, false, false, true))));
                result.Add(s);
            }
            // The coefficient variables produced by subR are replaced in every step with the
            // values stored in its var table.
            foreach (String varname in subR.var.Keys)
            {
                result.replaceVarWithValue(varname, Convert.ToString(subR.var[varname]));
            }
            return result;
        }
    }
}
