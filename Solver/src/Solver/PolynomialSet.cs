/*
 * Takes a tagged set of polynomials and decides whether they are linearly dependent, producing
 * explained solution steps. The constructor splits the input into a set name and the polynomial
 * texts. order gives the highest degree among them. findLinearDependence builds a coefficient
 * matrix of (order+1) rows by (polys.Count+1) columns, turns each row into an equation, solves the
 * system with Gauss elimination, and reads the solved form to reach a verdict.
 */
using System;
using System.Collections;

namespace Solver
{
	internal class PolynomialSet
	{
        public ArrayList polys = new ArrayList();
        public string setVar = "";
        public Solver.Input.ProblemInfo probInfo = new Solver.Input.ProblemInfo();

		public PolynomialSet(string ins)
		{
            // The tags are removed, then the text is split on "=": the left side, with plus signs
            // stripped, names the set, and the right side is a comma-separated list of
            // polynomials. For example, "S=+x+1,+2x" gives setVar "S" and two polynomial texts.
            string holder1 = ins.Replace("<Z>SET,", "").Replace("<z>", "");
            setVar = holder1.Split("=".ToCharArray())[0].Replace("+", "");
            holder1 = holder1.Split("=".ToCharArray())[1];

            foreach(string s in holder1.Split(',')) 
            {polys.Add(s);}
		}
        public ArrayList polynomials()
        {
            return polys;
        }
        public string order
        {
            get
            {
                // Starts at "-1", so an empty set reports "-1". Each polynomial is measured in its
                // own first variable.
                string o = "-1";
                foreach (object yo in polys)
                {
                    PolyStr p = new PolyStr((String)yo);
                    if (Double.Parse((p.get_order(p.getVar(0)))) > Double.Parse(o))
                        o = p.get_order(p.getVar(0));
                }
                return o;
            }
        }
        public StepHolder findLinearDependence()
        {
            StepHolder steps1 = new StepHolder();

            System.Collections.Hashtable holder = new Hashtable();


            string allPolyString = "";

            int i = 0;
            string dataCol = "";
            string var = null;

            //create matrix
            MatrixStr m = new MatrixStr(Int32.Parse(order)+1,polys.Count + 1,false);

            // dataCol is the zero polynomial written with one term for each power up to order, for
            // example "+0+0x^1^+0x^2^" when order is 2.
            for (int e = 0; e <= Int32.Parse(order); e++)
                if (e == 0) 
                     dataCol = dataCol + "+0";
                 else dataCol += "+0x^"+ e+ "^";

            string var1 = null;
            SubscriptReplacer subRep = new SubscriptReplacer(polys.Count, "a", 0);
            foreach (string polyStr in polys)
            {
                // Builds the combination of each polynomial multiplied by its own placeholder
                // coefficient from subRep.
                allPolyString = allPolyString + subRep.getVar(i) + "(" + polyStr + ")";

                var = (new PolyStr(polyStr)).getVar(0);
                PolyStr p = new PolyStr(polyStr);
                foreach (ExprStr xs in p.getExprAll())
                {
                    var expr = xs.getExprExceptVar(var);
                    int numExp = 0;
                    if (xs.hasVariable(var))
                        numExp = Int32.Parse(xs.numerator.getPower(var,1).str);
                    else numExp = 0; 
                    // A bare sign left after removing the variable means a coefficient of 1 or -1.
                    if (expr == "+")
                        expr = "+1";
                    if (expr == "-")
                        expr = "-1";

                    // Rows run from the highest power downward: with order 2, the x^2 coefficient
                    // goes to row 0 and the constant to row 2. Column i holds polynomial i.
                    m.set_element(Convert.ToInt32(Single.Parse(order) - Convert.ToSingle(numExp)), i, new ExprStr(expr));
                }
                i = i + 1;
            }


            steps1.add(dataCol + "=" + allPolyString, "Set up a relation of linear dependence for the set of polynomials.", "", "", false, false, false, false, "", 1);
            string eqCol = null;
            allPolyString = "";
            ProbStep probStep4 = new ProbStep();
            probStep4.Add(new Solver.Solver2.Explanations.Explanation("Setup a system of equations based on the coefficients of each term in each polynomial."));
            for (int u = 0; u <= (m.rowCount() - 1); u++)
            {
                eqCol = "";
                i = 0;
                for (int v = 0; v <= m.columnCount() - 1; v++)
                {
                    // The extra last column gives each equation its "=+0" right side.
                    if (v == m.columnCount() - 1)
                    {
                        eqCol = eqCol + "=" + "+0";
                        
                    }
                    else
                    {
                        var1 = subRep.getVar(i);

                        string s = System.Convert.ToString(Single.Parse(order) - v);
                        string s1 = "";
                        // A coefficient of 1 or -1 is written as just the sign before the
                        // variable, and zero coefficients are left out of the equation.
                        if (m.get_element(u,v).isOne())
                            s1 = "+";
                        else if (m.get_element(u,v).isNegOne())
                            s1 = "-";
                        else if (!m.get_element(u,v).isZero())
                            s1 = m.get_element(u,v).str;
                        if (s1 != "")
                            if (v < m.columnCount() - 1)
                                eqCol = eqCol + (new ExprStr(s1 + var1).addplus());
                            else eqCol = eqCol + (new ExprStr(s1).addplus());
                    }
                    i = i + 1;
                }

                // The row equations are joined with commas, which is the system format that
                // LinearEquationSystemOper receives.
                if (allPolyString == "")
                    allPolyString = eqCol;
                else allPolyString = allPolyString + "," + eqCol;
                probStep4.Add(new Solver.Solver2.Explanations.Explanation("{0}",eqCol));
            }
          

            StepHolder steps2 = new StepHolder();
            steps2.Add(probStep4);
            // allPolyString holds the coefficient equations built above, one per row.
            steps2.merge( new Solver.Equations.Systems.LinearEquationSystemOper(allPolyString, probInfo).SolveGauss(false, false, true, null, null, "")); 

            EquationSystemStr es = new EquationSystemStr(steps2.last);
            bool isDep = false;
            foreach (Solver.Equations.EquationStr eq in es.getAllEq())
            {
                // In the solved form, a nonzero or variable right side, or more than one term on a
                // left side, points to free variables, meaning there are non-trivial solutions.
                if (!eq.RightSide.isZero() || eq.RightSide.hasVariable() || eq.LeftSide.numberOfTerms > 1)
                    isDep = true;
            }

            // The placeholder names are swapped for their display values only after the verdict
            // has been read from steps2.last.
            foreach (string key in subRep.var.Keys)
            {
                steps2.replaceVarWithValue(key, Convert.ToString(subRep.var[key]));
            }
           
            steps1.merge(steps2);
            ProbStep conclusion = new ProbStep();
            if (isDep)
            {
                conclusion.Add(new Solver.Solver2.Explanations.Explanation("Since there are non-trivial solutions to the coefficient system, the set of polynomials is linearly dependent."));
                conclusion.Add(new Solver.Solver2.Explanations.Explanation("Linearly Dependent"));
            }
            else
            {
                conclusion.Add(new Solver.Solver2.Explanations.Explanation("Since the only solution to the coefficient system is the trivial solution (all zeros), the set of polynomials is linearly independent."));
                conclusion.Add(new Solver.Solver2.Explanations.Explanation("Linearly Independent"));
            }
            steps1.Add(conclusion);

            return steps1;
        }
    }
}
