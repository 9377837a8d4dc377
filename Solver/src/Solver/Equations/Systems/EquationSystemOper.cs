/*
 * Solves and explains problems posed as a system of equations. A comma-separated input becomes
 * explained steps for substitution, addition and three-variable elimination, Cramer's rule,
 * arbitrary solutions, trig function values, area and volume between curves, variation, chain-rule
 * derivatives, empirical formulas and formula evaluation. Every solver reads and rewrites the
 * shared CSystemTxt field, so each call sees the system as earlier calls left it. Per-equation
 * helpers rebuild from a snapshot, rewrite one equation by id and frame each step with the
 * neighbouring equations. SolveSimplest passes results to SolveSubstitution as a '?'-joined
 * string, and RemoveExtraEquations records dropped equations that SolveSubstitution later checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Calculus;
using Solver.Core;
using Solver.Functions;
using Solver.General;
using Solver.Input;
using Solver.Points;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Node = Solver2.Node;
using Solver2.Parser;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2.Operators;

namespace Solver.Equations.Systems
{
    /// <summary>
    /// Holds one system at a time and hands back StepHolder step lists. Several methods build a
    /// fresh EquationSystemOper on a derived system string, such as a reduced pair of equations or
    /// a substituted point. That way the nested solve cannot disturb this instance's CSystemTxt,
    /// its solved flags or its unUsed table.
    /// </summary>
    internal class EquationSystemOper
    {
        /// <summary>
        /// Current form of the system. The constructor parses it from text. MoveSides,
        /// SimplifyEach, SolveSimplest and simplest replace single equations through set_equation,
        /// while other methods reassign it from the last step text, so its content depends on which
        /// methods ran before.
        /// </summary>
        protected EquationSystemStr CSystemTxt;
        /// <summary>
        /// Text of the last equation RemoveExtraEquations kept. When SolveSubstitution finds the
        /// result always true, it re-solves a dropped equation paired with this one.
        /// </summary>
        private string saveEq;
        /// <summary>
        /// Maps equation id to whether RemoveExtraEquations has already assigned that equation to a
        /// variable, so one equation covers at most one variable during its greedy choice.
        /// </summary>
        private readonly Hashtable _usedEq = new Hashtable();
        /// <summary>
        /// Maps equation text to true when RemoveExtraEquations dropped that equation.
        /// SolveSubstitution substitutes the solved values into each true entry to check it. An
        /// empty table with two equations selects the multi-root back-substitution branch instead.
        /// </summary>
        private readonly Hashtable unUsed = new Hashtable();
        /// <summary>
        /// Column matrix with one row per unique variable, sized in the constructor.
        /// </summary>
        protected MatrixStr Vars;
        /// <summary>
        /// Passed unchanged to every nested operator so they all work under the same problem
        /// settings; SolveArbitrary also reads its subject.
        /// </summary>
        protected readonly ProblemInfo ProbInfo;
        /// <summary>
        /// Set to true by SolveAdditionOnce and SolveArbitrary and passed to the simplify and move
        /// helpers, so later SimplifyEach calls on the same instance also rearrange terms.
        /// </summary>
        protected bool ForceArrange;

        /// <summary>
        /// Parses the comma-separated system and sizes Vars by its unique variables, so
        /// "x+y=3,x-y=1" gives a 2 by 1 matrix.
        /// </summary>
        public EquationSystemOper(string inTxt, ProblemInfo pInfo)
        {
            CSystemTxt = new EquationSystemStr(inTxt);
            ProbInfo = pInfo;
            Vars = new MatrixStr(CSystemTxt.uniqueVariables().Count, 1);
        }

        /// <summary>
        /// Evaluates a polynomial function at a value by the remainder theorem. The loop picks the
        /// function definition and the evaluation point, the function is simplified, and the
        /// division by (var-(value)) is set up. Synthetic division then runs twice: once for its
        /// shown steps, and once with true to get the remainder, which is reported as the value.
        /// </summary>
        public StepHolder EvalFuncRemainder()
        {
            var tmp = new StepHolder();
            string remainder = "";
            string var = "";

            string func = "";
            // Each qualifying equation overwrites remainder, so when several qualify only the last
            // one sets the evaluation point. func and var come from the last function definition,
            // and a later equation compared against var sees the value set by an earlier one.
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                //is a function
                if (eq.isFunction())
                {
                    func = eq.str;
                    var = new FunctionStr(eq.str).Var;
                }
                else if (eq.IsFuncEvalNoRightSide)
                {//in form f(1)
                    // Takes the text after the first "(" and removes every ")" and "+", so "f(+2)"
                    // gives "2"; the simplify steps of that argument are added before the
                    // division.
                    remainder = (eq.str.Split('(')[1]).Replace(")", "").Replace("+", "");
                    tmp.merge(new PolyOper(remainder, ProbInfo).simplify(false));
                }
                else if (eq.isEquation && eq.variableNoConstantsCount == 1 && (eq.getVarNoConstants(0) == var || eq.getVarNoConstants(0) == "k" || eq.getVarNoConstants(0) == "a"))
                {
                    // A one-variable equation in the function's variable, k or a is solved for
                    // var, and its right side becomes the point, so "x-3=0" with var x yields "3".
                    remainder = new EquationStr(new EquationOperCore(eq.str, ProbInfo, var, "").Solve().lastOrOriginal(eq.str)).RightSide.str;
                }
                else
                {
                    // Any other input supplies the point directly: the right side of an equation,
                    // or the whole text of an expression.
                    remainder = eq.isEquation ? eq.RightSide.str : eq.str;
                }
            }

            // Simplifying the function first gives the polynomial whose right side becomes the
            // dividend; lastOrOriginal falls back to the input when no simplify step was made.
            FunctionOper fs = new FunctionOper(func, ProbInfo);
            tmp.merge(fs.Solve());
            FunctionStr fsstr = new FunctionStr(tmp.lastOrOriginal(func));
            string longDiv = "";
            // A point with more than one term and no "=" is reduced to a divisor built from one of
            // its terms; a single-term point goes straight into the divisor in the else branch.
            if (!remainder.Contains("=") && new PolyStr(remainder).numberOfTerms > 1)
            {
                longDiv = "(" + fsstr.RightSide.str + ")/(" + var + "-" + "(" + remainder + "))";
                // Parentheses or more than two terms trigger a simplify first, so the term picked
                // below is read from the simplified form.
                if ((remainder.Contains("(") && remainder.Contains(")")) || new PolyStr(remainder).numberOfTerms > 2)
                {
                    remainder = new PolyOper(remainder, ProbInfo).simplify(false).last;
                }

                // Only the second term of the point is used, with every sign in it swapped: "+3"
                // becomes "-3", giving "(var-(-3))", and "-3" becomes "+3", giving "(var-(+3))".
                if (new PolyStr(remainder).getExpr(1).str.StartsWith("+"))
                {
                    longDiv = "(" + fsstr.RightSide.str + ")/(" + var + "-" + "(" +
                              new PolyStr(remainder).getExpr(1).str.Replace("+", "-") + "))";
                }
                else
                {
                    longDiv = "(" + fsstr.RightSide.str + ")/(" + var + "-" + "(" +
                              new PolyStr(remainder).getExpr(1).str.Replace("-", "+") + "))";
                }
            }
            else
            {
                // Single-term point: with f(x)=x^2^+1 evaluated at 2, the setup is
                // "(x^2^+1)/(x-(2))", and its synthetic-division remainder 5 equals f(2).
                longDiv = "(" + fsstr.RightSide.str + ")/(" + var + "-" + "(" + remainder + "))";
            }

            tmp.add(longDiv, "Setup the long division problem to evaluate the function at #" + remainder + "#.");
            StepHolder long_div = new StepHolder();
            // Synthetic division with false yields the worked steps, grouped under one explanation
            // by CreateMoreSteps; the separate call with true returns only the remainder as its
            // last step.
            long_div.merge(new CompoundExprOper(longDiv, ProbInfo).synDiv(false));
            long_div.CreateMoreSteps("Divide using synthetic division.");
            tmp.merge(long_div);
            string evaluated_func = new CompoundExprOper(longDiv, ProbInfo).synDiv(true).last;
            tmp.add(evaluated_func, "The remainder of the synthetic division is the result based on the remainder theorem.");
            
            return tmp;
        }

        /// <summary>
        /// Builds a polynomial from its roots. Each root equation becomes a factor made of the
        /// variable and its value, an imaginary root also contributes its complex conjugate, and
        /// the product is expanded with PolyOper. Only single-variable input is accepted.
        /// </summary>
        public StepHolder FindEqGivenRoots()
        {
            StepHolder tmp = new StepHolder();
            if (CSystemTxt.uniqueVariables().Count == 1)
            {
                // SolveEach puts every root equation into solved form before its right side is
                // read as the root.
                tmp.merge(SolveEach());
                string eq = "";
                foreach (EquationStr et in CSystemTxt.getAllEq())
                {
                    // Non-real roots of a real polynomial come in conjugate pairs, so one input
                    // root such as 2+3i yields two factors and the expansion has real
                    // coefficients.
                    if (et.hasImag())
                    {
                        string imConj = new PolyStr(et.RightSide.str).getComplexConj().addplus();
                        eq += "(" + "+" + et.getVar(0) + et.RightSide.addplus() + ")(" + "+" + et.getVar(0) + imConj + ")";
                    }
                    else
                    {
                        eq += "(" + "+" + et.getVar(0) + et.RightSide.addplus() + ")";
                    }
                }

                // endPoly appends "=+0" to the product step, so it reads as the factored equation
                // set equal to zero.
                tmp.endPoly = "=+0";
                tmp.add(eq,
                        "Since the roots of an equation are the points where the solution is #0#, set each root as a factor of the equation that equals #0#.");
                tmp.merge(new PolyOper(eq, ProbInfo).simplify(false));
            }
            else
            {
                tmp.add("Cannot create equation.",
                        "Since there is more than one variable, the equation cannot be formed.");
            }

            return tmp;
        }

        /// <summary>
        /// Differentiates each non-point equation implicitly with respect to _implicitVar, then
        /// evaluates the derivative at the given point by text substitution and simplification.
        /// </summary>
        public StepHolder ImplicitDiffAtPnt(string _implicitVar, string point)
        {
            StepHolder tmp = new StepHolder();
            PointStr pt = new PointStr(point);
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                // An equation that is itself a point, such as the given coordinates, is skipped so
                // only the curve is differentiated.
                if (!eq.IsPoint(new CompoundPolyStr(eq.str)))
                {
                    tmp.merge(new EquationOper(eq.str, ProbInfo, _implicitVar).ImplicitDiff(_implicitVar));
                }
            }

            StepHolder replace = new StepHolder();
            // The derivative's left side is carried as startPoly, so the substituted expression is
            // shown as a continuation of the same equation; it is cleared before the simplify
            // steps are merged.
            replace.startPoly = tmp.leftside() + "=";
            // Every "x" and then every "y" character in the derivative's right side is replaced by
            // the parenthesized coordinate. With point (1,2), "-x/y" becomes "-(1)/(2)", which
            // simplifies to -1/2.
            string eq2 = tmp.rightSide().Replace("x", "(" + pt.X.str + ")").Replace("y", "(" + pt.Y.str + ")");
            replace.add(eq2, "Replace #x# with #" + pt.X.str + "# and #y# with #" + pt.Y.str + "# in the expression.");
            replace.startPoly = "";
            replace.merge(new PolyOper(eq2, ProbInfo).simplify(false), "Simplify the result.");

            tmp.merge(replace);
            return tmp;
        }

        /// <summary>
        /// Direct variation y=kx: finds k by dividing the given y value by the given x value.
        /// </summary>
        public StepHolder Variation()
        {
            StepHolder tmp = new StepHolder();
            EquationStr eq1 = null;
            EquationStr eq2 = null;
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                // An equation whose left variable is y supplies y; any other equation supplies x,
                // and later ones overwrite earlier ones. So "x=2,y=6" gives k=(6)/(2)=3.
                if (eq.LeftSide.getVar(0) == "y")
                {
                    eq2 = eq;
                }
                else
                {
                    eq1 = eq;
                }
            }

            tmp.add("y=kx", "When two variable quantities have a constant ratio, their relationship is called a direct variation. It is said that one variable varies directly as the other.  The formula for direct variation is #y=kx#, where #k# is the constant of variation.");
            tmp.add("k=y/x", "Solve the equation for #k#, the constant of variation.");
            // Without both values, only the two formula steps are returned.
            if (eq2 != null && eq1 != null)
            {
                string eqn = "(" + eq2.RightSide.str + ")/(" + eq1.RightSide.str + ")";
                tmp.startPoly = "k=";
                tmp.add(eqn,"Replace the variables #x# and #y# with the actual values.");
                tmp.merge(new PolyOper(eqn, ProbInfo).simplify(false));
            }
            return tmp;
        }

        /// <summary>
        /// Joint variation y=kxz^2^: computes k from one given value each of x, y and z, then
        /// writes the equation of variation with k filled in.
        /// </summary>
        public StepHolder VariationXyz()
        {
            StepHolder tmp = new StepHolder();
            EquationStr eq1x = null;
            EquationStr eq2y = null;
            EquationStr eq3z = null;
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                // The left variable selects the slot; any left variable other than x, y or z
                // throws, so the input may contain only these three.
                switch (eq.LeftSide.getVar(0))
                {
                    case "y":
                        eq2y = eq;
                        break;
                    case "x":
                        eq1x = eq;
                        break;
                    case "z":
                        eq3z = eq;
                        break;
                    default:
                        throw new Exception();
                }
            }

            tmp.add("y=kxz^2^", "When three variable quantities have a constant ratio, their relationship is called a direct variation. It is said that one variable varies directly as the other two vary.  The formula for direct variation is #y=kxz^2^#, where #k# is the constant of variation.");
            tmp.add("k=y/(xz^2^)", "Solve the equation for #k#, the constant of variation.");
            if (eq2y != null && eq1x != null && eq3z != null)
            {
                const string stepText = "Replace the variables #x#, #y#, and #z# with the actual values.";

                // k is y divided by x times z squared: with x=2, y=36 and z=3 this is
                // (36)/((2)*(3)^+2^) = 36/18 = 2, and the final step shows y=2xz^2^.
                string eqn = "(" + eq2y.RightSide.str + ")/((" + eq1x.RightSide.str + ")*(" + eq3z.RightSide.str + ")^+2^)";
                tmp.startPoly = "k=";
                tmp.add(eqn, stepText);
                PolyOper po = new PolyOper(eqn, ProbInfo);
                StepHolder result = po.simplify(false);
                tmp.merge(result);
                tmp.startPoly = "";
                // The simplified k is multiplied back onto xz^2^ and simplified again to give the
                // final equation.
                tmp.add("y=" + new PolyOper("(" + result.last + ")*xz^2^", ProbInfo).simplify(false).last, "Write the equation of variation such that #y=kxz^2^#, replacing #k# with the #" + result.last + "#." + "");
            }

            return tmp;
        }

        /// <summary>
        /// Quadratic variation y=kx^2^ using exactly the first two equations: whichever has y on
        /// its left gives the numerator, and the other is squared.
        /// </summary>
        public StepHolder VariationQuadratic()
        {
            StepHolder tmp = new StepHolder();

            string eqn;
            string left = CSystemTxt.get_equation(0).LeftSide.getVar(0);
            string right = CSystemTxt.get_equation(1).LeftSide.getVar(0);

            // When the first equation is not the y equation the roles swap, so "x=2,y=12" still
            // yields (12)/(2^2^) = 3.
            if (left == "y")
            {
                tmp.add(left + "=k" + right + "^2^", "When two variable quantities have a constant ratio, their relationship is called a direct variation. It is said that one variable varies directly as the other.  The formula for direct variation is #y=kx^2^#, where #k# is the constant of variation.");
                tmp.add("k=" + left + "/(" + right + "^2^)", "Solve the equation for #k#, the constant of variation.");
                eqn = "(" + CSystemTxt.get_equation(0).RightSide.str + ")/(" + CSystemTxt.get_equation(1).RightSide.str + "^2^)";
            }
            else
            {
                tmp.add(right + "=k" + left + "^2^", "When two variable quantities have a constant ratio, their relationship is called a direct variation. It is said that one variable varies directly as the other.  The formula for direct variation is #y=kx^2^#, where #k# is the constant of variation.");
                tmp.add("k=" + right + "/(" + left + "^2^)", "Solve the equation for #k#, the constant of variation.");
                eqn = "(" + CSystemTxt.get_equation(1).RightSide.str + ")/(" + CSystemTxt.get_equation(0).RightSide.str + "^2^)";
            }

            tmp.startPoly = "k=";
            tmp.add(eqn, "Replace the variables #" + left + "# and #" + right + "# with the actual values.");
            tmp.merge(new PolyOper(eqn, ProbInfo).simplify(false));

            return tmp;
        }

        /// <summary>
        /// Computes an empirical formula. Each element's amount is divided by its atomic mass to
        /// get moles, and every mole value is divided by one reference value. The ratios are then
        /// scaled to whole numbers, and the elements are written in electronegativity order.
        /// </summary>
        public StepHolder EmpiricalFormula()
        {
            StepHolder tmp = new StepHolder();

            #region setup percentages
            MyHashTable pd = new MyHashTable();
            MyHashTable moles = new MyHashTable();
            MyHashTable down = new MyHashTable();
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                Element o;
                string eqc;
                // Two input forms are accepted: text without "=" is read as an amount, a space and
                // an element symbol; text with "=" is read as symbol=percent, with the "%"
                // removed.
                if (!eq.hasEqual)
                {
                    string[] metParams = eq.str.Split(' ');
                    o = new Element(metParams[1]);
                    eqc = metParams[0] + "/" + o.atomicMass;
                    
                }
                else
                {
                    o = new Element(eq.LeftSide.str);
                    eqc = eq.RightSide.str.Replace("%", "") + "/" + o.atomicMass;
                }

                PolyOper s = new PolyOper(eqc, ProbInfo);
                StepHolder tmpSimp = s.simplify(false);
                // pd keeps each symbol's mole value as simplified text, which the next loop reuses
                // without recomputing.
                pd.Add(o.symbol, tmpSimp.last);
                tmp.startPoly = o.symbol + ": ";
                tmp.add(eqc, "To find the empirical formula, divide each percentage composition by the atomic mass of the element.");
                tmpSimp.CreateMoreSteps("Simplify the fraction #" + eqc + "# to get #" + tmpSimp.last + "#.");
                tmp.merge(tmpSimp);
            }

            // Each mole value is divided by the value of the first key that sortValues returns.
            // The step text calls it the smallest, and for that key the ratio is 1.
            ArrayList keys10 = pd.sortValues();
            foreach (string k in keys10)
            {
                string eqc = (Convert.ToString(pd[k])) + "/" + (Convert.ToString(pd[keys10[0]]));
                PolyOper s = new PolyOper(eqc, ProbInfo);
                tmp.startPoly = k + ": ";
                tmp.add(eqc, "Divide by the smallest value to find a whole number representation.");
                StepHolder s2 = s.simplify(false);
                s2.CreateMoreSteps("Divide to simplify the fraction to get #" + s2.last + "#.");
                // The simplified ratio is parsed as a float, so moles holds decimal ratios such as
                // 1 and 1.5 for the scaling loop.
                moles.Add(k, float.Parse(s2.last));
                tmp.merge(s2);
            }

            #endregion setup percentages

            // Electronegativities are stored so that sortValues on this table fixes the order of
            // elements in the written formula.
            foreach (string k in pd.Keys)
            {
                Element e = new Element(k);
                down.Add(k, e.electroNegativity);
            }

            // The ratios are multiplied by the smallest whole factor that brings each within 0.1
            // of a whole number, so 1 to 1.5 becomes 2 to 3.
            int factor = 1;
            // Ratios 1 and 1.33: factor 1 leaves 0.33 off, and factor 2 gives 2.66, which is 0.34
            // off. Factor 3 gives 3.99, which is within 0.1, so the loop stops at 3.
            while (moles.Values.Cast<float>().Any(m => Math.Abs(m * factor - Math.Round(m * factor)) > 0.1))
            {
                factor++;
            }

            string answer = "";
            ArrayList sortedKeys = down.sortValues();
            foreach (string k in sortedKeys)
            {
                // The scaled ratios are rounded to whole numbers, and a count of 1 is written as
                // the bare symbol.
                int mole = Convert.ToInt32((float)moles[k] * factor);
                // Convert.ToInt32 on the scaled float rounds to the nearest integer, so 3.99 is
                // written as 4, and a count of 1 adds only the symbol.
                if (mole == 1)
                {
                    answer += k;
                }
                else
                {
                    answer += k + mole;
                }
            }
            tmp.startPoly = "";
            // Molecule formats the concatenated symbol-and-count text for display.
            tmp.add(new Molecule(answer).strFormatted(),
                    "Use the whole number ratio found in the prior steps to determine the empirical formula.");
            return tmp;
        }

        /// <summary>
        /// Chain rule for two equations, one defining u in terms of a variable and one defining
        /// another quantity in terms of u. Each is differentiated, the two derivatives are
        /// multiplied, and u is substituted back before simplifying.
        /// </summary>
        public StepHolder ChainDerivative() //find the derivative of d(## OR Y)/d(##)
        {
            StepHolder tmp = new StepHolder();
            string var1fun = "";
            string var2fun = "";
            string var1 = "";
            string var2 = "";
            
            // Nothing is produced unless the system has exactly two equations and both roles below
            // are filled.
            if (CSystemTxt.getAllEq().Count == 2)
            {
                foreach (EquationStr eq in CSystemTxt.getAllEq())
                {
                    // The equation with u on its left is solved for u and gives var1 from the
                    // first variable of its right side; the other equation gives var2 from its
                    // left side.
                    if (eq.LeftSide.hasVariable("u"))
                    {
                        var2fun = new EquationOperCore(eq.str, ProbInfo, "u").Solve().get_last(eq.str);
                        var1 = new EquationStr(eq.str).RightSide.getVar(0);
                    }
                    else
                    {
                        var1fun = eq.str;
                        var2 = new EquationStr(eq.str).LeftSide.getVar(0);
                    }
                }

                if (var2fun != "" && var1fun != "")
                {
                    tmp.add("d" + var2 + "/d" + var1 + "=d" + var2 + "/du*du/d" + var1, "The chain rule states that the derivative of #" + var2 + "# with respect to #" + var1 + "# is equal to the derivative of #" + var2 + "# with respect to #u# times the derivative of #u# with respect to #" + var1 + "#.");
                    // outerdFUN differentiates u with respect to var1, and innerdFUN
                    // differentiates the other equation with respect to u. Their step labels
                    // follow that meaning, and the steps for the derivative with respect to u are
                    // merged first.
                    StepHolder outerdFUN = new EquationOper(var2fun, ProbInfo, var1).Derivative();
                    StepHolder innerdFUN = new EquationOper(var1fun, ProbInfo, "u").Derivative();
                    outerdFUN.CreateMoreSteps("Find #du/d" + var1 + "#.");
                    innerdFUN.CreateMoreSteps("Find #d" + var2 + "/du#.");
                    tmp.merge(innerdFUN);
                    tmp.merge(outerdFUN);
                    // With y=u^2^ and u=3x+1, the product is (3)*(2u). It simplifies to 6u,
                    // substituting u gives 6(3x+1), and that simplifies to 18x+6.
                    string multDfuns = "(" + outerdFUN.rightSide() + ")*(" + innerdFUN.rightSide() + ")";
                    tmp.startPoly = "d" + var2 + "/d" + var1 + "=";
                    tmp.add(multDfuns, "Multiply #d" + var2 + "/du# by #du/d" + var1 + "# to get #d" + var2 + "/d" + var1 + "#.");
                    StepHolder simp = new PolyOper(multDfuns, ProbInfo).simplify(false);
                    string lastsimp = simp.lastOrOriginal(multDfuns);
                    simp.CreateMoreSteps("Simplify the right side #" + multDfuns + "# to get #" + lastsimp + "#.");
                    tmp.merge(simp);

                    StepHolder sub = new StepHolder();
                    // u in the simplified product is replaced by the right side of the solved u
                    // equation, and the result is simplified as its own step group.
                    sub.add(new ExprStr(lastsimp).Substitute("u", new EquationStr(var2fun).RightSide.str), "Substitute in the value of #u# into the derivative #" + lastsimp + "#.");
                    tmp.merge(sub);
                    sub = new PolyOper(sub.last, ProbInfo).simplify(false);
                    sub.CreateMoreSteps("Simplify the result.");
                    tmp.merge(sub);
                }
            }

            return tmp;
        }

        /// <summary>
        /// Applies the chain rule to a composition given as two function strings: they are
        /// rewritten as y=outer(u) and u=inner, then ChainDerivative is called.
        /// </summary>
        public StepHolder ChainDerivativeFunc(string ins, string outIdent)
        {
            StepHolder holder = new StepHolder();
            // The check runs on the existing system before it is replaced, so the current system
            // must already hold two equations.
            if (CSystemTxt.getAllEq().Count == 2)
            {
                FunctionStr inStr = new FunctionStr(ins);
                FunctionStr outStr = new FunctionStr(outIdent);
                holder.add("Let y=" + outIdent.Replace(inStr.Var, "u") + " and u=" + ins, "Test");
                // Every occurrence of the inner function's variable in the outer right side
                // becomes u. With inner g(x)=3x+1 and outer f(x)=x^2^, the new system is
                // "y=u^2^,u=3x+1", and CSystemTxt keeps this replaced system afterwards.
                CSystemTxt = new EquationSystemStr("y=" + outStr.RightSide.str.Replace(inStr.Var, "u") + ",u=" + inStr.RightSide.str);
                holder.merge(ChainDerivative());
            }

            return holder;
        }

        /// <summary>
        /// Finds the parameter value that gives a line a known slope. One equation states m; the
        /// other is solved for y with each x coefficient hidden behind a placeholder. The slope is
        /// read off as the sum of the x coefficients, set equal to m, and solved for the parameter.
        /// </summary>
        public StepHolder FindConstantSlope()
        {
            StepHolder tmp = new StepHolder();
            string m = "";//system of 2 eqs, one is linear (m is linear)
            string nonm = "";
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                // An equation complete in m (m alone on one side) supplies the known slope; the
                // last other equation is the line.
                if (eq.get_equationComplete("m"))
                {
                    m = eq.str;
                }
                else
                {
                    nonm = eq.str;
                }
            }

            EquationStr nonmeq = new EquationStr(nonm);
            string principleAsymp = nonmeq.str;
            Dictionary<string, string> originals = new Dictionary<string, string>();
            foreach (CompoundExprStr ex in nonmeq.LeftSide.getExprAll())
            {
                if (ex.hasVariable("x"))
                {
                    // Each coefficient of x is replaced by its own placeholder A, B, ..., so
                    // solving for y keeps it as one block. The original is put back afterward.
                    string expr = ex.getExprExceptVar("x").replaceFrontPlus();
                    // Placeholders are A, B, C and so on in order of discovery. Replace swaps
                    // every occurrence of the coefficient text in the whole equation, not only in
                    // the current term.
                    string placeholder = Convert.ToString((char)('A' + originals.Count));
                    principleAsymp = principleAsymp.Replace(expr, placeholder);
                    originals.Add(placeholder, expr);
                }
            }

            // The line is solved for y with fixed option flags, and the placeholders are then put
            // back into every recorded step.
            tmp.merge(new EquationOperCore(principleAsymp, ProbInfo, "y").Solve(false, true, false, false, false, false));
            foreach (string s in originals.Keys)
            {
                tmp.replaceVarWithValue(s, Convert.ToString(originals[s]));
            }

            EquationStr simp = new EquationStr(tmp.lastOrOriginal(principleAsymp));
            // The coefficients of every right-side term containing x are joined with their signs,
            // so a solved line y=-k/2x+2 gives a slope of -k/2. With m=3, the step 3=-k/2 is then
            // solved for k, giving -6.
            string new_m = simp.RightSide.getExprAll().Where(ex => ex.hasVariable("x")).Aggregate("", (current, ex) => current + ex.getExprExceptVar("x").addplus());
            // The first variable of the slope expression is the parameter solved for in the last
            // step.
            string var = new ExprStr(new_m).getVar(0);
            new_m = "m=" + new_m;
            tmp.add(new_m, "Find slope of the equation in terms of #" + var + "# using the slope intercept form.");
            tmp.add(new EquationStr(m).RightSide.str + "=" + new EquationStr(new_m).RightSide.str, "Set the known value of #m# equal to the slope of the equation in terms of #" + var + "#.");
            tmp.merge(new EquationOperCore(tmp.last, ProbInfo, var).Solve());
            return tmp;
        }

        /// <summary>
        /// Cramer's rule for linear systems. Every equation is moved into variables-left,
        /// constants-right form, and the coefficient, variable and constant matrices are built. D
        /// is computed, plus one determinant per variable with that variable's column replaced by
        /// the constants, and each is divided by D.
        /// </summary>
        public StepHolder SolveCramer()
        {
            StepHolder tmp = new StepHolder();
            StepHolder setup = new StepHolder();
            int x = 0;
            int y = 0;

            // Non-linear input stops here with a single message step.
            if (CSystemTxt.isLinearSystem() == false)
            {
                tmp.add("Non-linear systems cannot currently be solved automatically.", "Non-linear systems cannot currently be solved automatically.");
                return tmp;
            }

            // MoveSides must run first, so every left-side term is a variable term and each right
            // side is the constant read into the constant matrix.
            setup.merge(MoveSides());
            MatrixStr equationCoefficientMatrix = new MatrixStr(CSystemTxt.getAllEq().Count, CSystemTxt.uniqueVariables().Count);
            MatrixStr systemVariableMatrix = new MatrixStr(CSystemTxt.uniqueVariables().Count, 1);
            MatrixStr constantMatrix = new MatrixStr(CSystemTxt.getAllEq().Count, 1);

            int countVars = 0;
            foreach (string varString in CSystemTxt.uniqueVariables())
            {
                systemVariableMatrix.set_element(countVars, 0, new ExprStr(varString));
                countVars++;
            }

            // Row x follows equation order, and column y follows uniqueVariables order and is
            // reset to 0 for each equation. A variable missing from an equation leaves that
            // element as MatrixStr initialised it.
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                foreach (string varString in CSystemTxt.uniqueVariables())
                {
                    foreach (CompoundExprStr comp in eq.LeftSide.getExprAll())
                    {
                        if (comp.hasVariable(varString))
                        {
                            // The coefficient is the term without its variable, so "-3y" stores -3
                            // in y's column.
                            equationCoefficientMatrix.set_element(x, y, new ExprStr(comp.getExprExceptVar(varString).str));
                        }
                    }

                    y++;
                }

                constantMatrix.set_element(x, 0, new ExprStr(eq.RightSide.str));
                x++;
                y = 0;
            }

            string mSString;

            // The matrix equation is shown as coefficients times variables equals constants.
            mSString = equationCoefficientMatrix.get_str() + systemVariableMatrix.get_str() + "=" + constantMatrix.get_str(false, false, 0, 0);
            MatrixStr eqSysMatrix = equationCoefficientMatrix;

            setup.add(mSString, "Represent the system of equations in matrix format.");
            setup.startPoly = "D=";

            MatrixOper om = new MatrixOper(equationCoefficientMatrix.get_str(), ProbInfo);
            StepHolder det = om.determinant();
            setup.merge(det, "Find the determinant.");
            tmp.merge(setup);

            // A zero determinant means Cramer's rule cannot divide by D, so the method explains
            // this and falls back to SolveAddition on the same, already rearranged system.
            if (new PolyStr(det.last).IsZero())
            {
                tmp.Add(new ProbStep{ new Explanation("Cannot use Cramer's Rule because the determinant is {0}.", 0), new Explanation("Cannot solve using Cramer's Rule")});
                tmp.merge(SolveAddition(false));
                return tmp;
            }

            string D = new EquationStr(det.last).RightSide.str;
            Dictionary<string, string> eqnsOfSystem = new Dictionary<string, string>();

            int x1 = 0;
            foreach (string varString in CSystemTxt.uniqueVariables())
            {
                tmp.startPoly = "D「" + varString + "」=";
                // The coefficient matrix is copied by re-parsing its text, so replacing a column
                // below leaves eqSysMatrix unchanged for the next variable.
                MatrixStr subMatrix = new MatrixStr(eqSysMatrix.get_str());


                // Column x1 is the current variable's column in uniqueVariables order; each of its
                // rows is replaced by the constant of that equation.
                for (int i = 0; i <= CSystemTxt.getAllEq().Count - 1; i++)
                {
                    subMatrix.set_element(i, x1, new ExprStr(constantMatrix.get_element(i, 0).str));
                }

                om = new MatrixOper(subMatrix.get_str(), ProbInfo);
                det = om.determinant();
                tmp.merge(det);
                eqnsOfSystem[varString] = new EquationStr(det.last).RightSide.str;
                x1++;

                // Determinant text containing "cannot" ends the method after the explanation;
                // steps for earlier variables stay in the result.
                if (det.last.Contains("cannot"))
                {
                    tmp.startPoly = "";
                    tmp.add("Cannot solve using Cramer's Rule.", "Since the determinant cannot be found, Cramer's rule cannot be applied to this system of equations.");
                    return tmp;
                }
            }

            tmp.startPoly = "";
            tmp.endPoly = "";
            string theAnswer = "";
            foreach (string key in CSystemTxt.uniqueVariables())
            {
                // For x+y=5 and x-y=1, D=-2, the determinant for x is -6 and the one for y is -4,
                // so the steps solve x=(-6)/(-2)=3 and y=(-4)/(-2)=2.
                mSString = key + "=(" + Convert.ToString(eqnsOfSystem[key]) + ")/(" + D + ")";
                mSString = mSString.Replace("/+", "/");
                tmp.merge(new EquationOperCore(mSString, ProbInfo, key).Solve(), "Find the value of #" + key + "# by Cramer's Rule, which states that #" + key + "=D「" + key + "」/D#. In this case, #" + mSString + "#.");
                theAnswer = theAnswer + ", " + tmp.last;
            }

            // TrimStart removes only the leading comma; the space after it stays, giving " x=3,
            // y=2".
            theAnswer = theAnswer.TrimStart(',');
            tmp.add(theAnswer, "The solution to the system of equations using Cramer's Rule.");
            return tmp;
        }

        /// <summary>
        /// Handles non-linear systems by substitution in one of two ways. If every variable appears
        /// under the same power in all equations, the powers become bare variables, the linear
        /// system is solved and the powers restored. Otherwise an order-1 variable is isolated in
        /// one equation and substituted into the others, and each real candidate pair is kept only
        /// when ValidateSolution accepts it.
        /// </summary>
        public StepHolder SolveSubNonLinear()
        {
            StepHolder tmp = new StepHolder();
            bool eqsHaveEqualExponent = true;

            //first find if all equations have the same exponents
            //to turn into linear system
            Dictionary<string, int> varExponents = new Dictionary<string, int>();
            Collection<string> varNotSubbed = new Collection<string>(), eqnNeedSubbed = new Collection<string>();
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                foreach (string var in eq.varList())
                {
                    // If the variable is still present after every "var^" is removed, it also
                    // occurs without an exponent, as in "x^2^+x=6", and the uniform-power path is
                    // ruled out.
                    if ((eq.str.Replace(var + "^", "?")).Contains(var))
                    {
                        eqsHaveEqualExponent = false;
                    }

                    // varExponents keeps the order first seen for each variable. A different order
                    // later rules out the uniform path and queues the first equation where that
                    // variable has order 1.
                    int order = eq.get_order(var);
                    if (varExponents.ContainsKey(var))
                    {
                        if (varExponents[var] != order)
                        {
                            eqsHaveEqualExponent = false;
                            //do one eq where the var is not the exponent
                            if (order == 1 && !varNotSubbed.Contains(var))
                            {
                                varNotSubbed.Add(var);
                                eqnNeedSubbed.Add(eq.str);
                            }
                        }
                    }
                    else
                    {
                        // A variable first seen with order 1 is queued with its equation; only the
                        // first queued pair is used by the substitution branch.
                        varExponents.Add(var, order);
                        if (order == 1)
                        {
                            varNotSubbed.Add(var);
                            eqnNeedSubbed.Add(eq.str);
                        }
                    }
                }
            }

            // Uniform powers: x^+2^, in any of its three written forms, becomes x, so
            // "x^2^+y^2^=5,x^2^-y^2^=3" is solved as x+y=5 and x-y=3.
            if (eqsHaveEqualExponent)
            {
                string reformatCSys = CSystemTxt.str;
                foreach (string var in varExponents.Keys)
                {
                    reformatCSys = reformatCSys.Replace(var + "^+" + varExponents[var] + "^", var);
                    reformatCSys = reformatCSys.Replace(var + "^(+" + varExponents[var] + ")^", var);
                    reformatCSys = reformatCSys.Replace(var + "^+(+" + varExponents[var] + ")^", var);
                }

                // A new operator solves the reduced text, so this instance's state is not touched
                // by the nested substitution. forceNoPoints is true because the bare values are
                // not yet the point's coordinates.
                tmp.merge(new EquationSystemOper(reformatCSys, ProbInfo).SolveSubstitution(true, false));
                foreach (string var in varExponents.Keys)
                {
                    // Each variable is turned back into its power in every step, so x=4 becomes
                    // x^+2^=4, and SolveEach then solves those equations.
                    tmp.replaceVarWithValue(var, var + "^+" + varExponents[var] + "^");
                }

                CSystemTxt = new EquationSystemStr(tmp.last);
                tmp.merge(SolveEach());
                if (CSystemTxt.uniqueVariables().Count == 2 && CSystemTxt.hasVariable("x") && CSystemTxt.hasVariable("y"))
                {
                    // Room for two values per variable, matching the plus-and-minus roots of a
                    // squared variable.
                    string[] xValues = { "", "" };
                    string[] yValues = { "", "" };
                    foreach (EquationStr eq in CSystemTxt.getAllEq())
                    {
                        if (eq.hasVariable("x"))
                        {
                            int count = 0;
                            foreach (string value in eq.RightSide.str.Split(','))
                            {
                                xValues[count] = value;
                                count++;
                            }
                        }
                        else if (eq.hasVariable("y"))
                        {
                            int count = 0;
                            foreach (string value in eq.RightSide.str.Split(','))
                            {
                                yValues[count] = value;
                                count++;
                            }
                        }
                    }

                    string pairs = "";
                    foreach (string xv in xValues)
                    {
                        if (xv == "") continue;
                        // Every x value is paired with every y value: x=2,-2 and y=1,-1 give
                        // (2,1),(2,-1),(-2,1),(-2,-1).
                        pairs = yValues.Aggregate(pairs, (current, yv) => current + "(" + xv + "," + yv + "),");
                    }

                    pairs = pairs.TrimEnd(',');
                    tmp.graphInput = "";
                    tmp.add(pairs, "The final result is the combination of all values #x# with all values of #y#.");
                }
            }
            else if (varNotSubbed.Count >= 1)
            {
                // The first queued equation is solved for its order-1 variable, and that
                // expression replaces the variable in every other equation.
                tmp.merge(new EquationOperCore(eqnNeedSubbed[0], ProbInfo, varNotSubbed[0], "").Solve());
                EquationStr isolatedEq = new EquationStr(tmp.lastOrOriginal(eqnNeedSubbed[0]));
                string subbedEqs = "";
                foreach (EquationStr eq in CSystemTxt.getAllEq())
                {
                    if (eq.str == eqnNeedSubbed[0]) continue;
                    string subbedEq = eq.Substitute(varNotSubbed[0], isolatedEq.RightSide.str);
                    tmp.add(subbedEq, "Replace #" + varNotSubbed[0] + "# with #" + isolatedEq.RightSide.str + "# in the equation.");
                    EquationStr simp = new EquationStr(subbedEq);
                    string var = simp.getVar(0);
                    StepHolder temp = new EquationOperCore(subbedEq, ProbInfo, var, "").Solve();
                    temp.CreateMoreSteps("Solve the equation for #" + var + "#.");
                    tmp.merge(temp);
                    string[] newPossibleResults = temp.rightSide().Split(',');

                    foreach (string r in newPossibleResults)
                    {
                        // Candidates containing i are skipped, so only real values are
                        // back-substituted.
                        if (r.Contains("i")) continue;
                        // Each real value is put back into the same other equation to find the
                        // remaining variable.
                        string subbedEq2 = eq.Substitute(var, r);
                        tmp.Add(new ProbStep
                        {
                            new Explanation("Replace {0} with {1} in the equation.", var, r),
                            new Explanation("{0}", var + "=" + r),
                            new Explanation("{0}", subbedEq2)
                        });
                        EquationStr simp2 = new EquationStr(subbedEq2);
                        String var2 = simp2.getVar(0);
                        StepHolder temp2 = new EquationOperCore(subbedEq2, ProbInfo, var2, "").Solve();
                        temp2.CreateMoreSteps("Solve the equation for #" + var2 + "#.");
                        tmp.merge(temp2);
                        string[] possValues = temp2.rightSide().Split(',');

                        foreach (string val in possValues)
                        {
                            string evaluatedEq;
                            if (CSystemTxt.isXYSystem())
                            {
                                // In an x-y system the pair is written as (x,y), whichever
                                // variable was solved first; otherwise the later value comes
                                // first.
                                evaluatedEq = var == "y" ? "(" + val + "," + r + ")" : "(" + r + "," + val + ")";
                            }
                            else
                            {
                                evaluatedEq = "(" + val + "," + r + ")";
                            }

                            // Each pair is checked against the original system on a fresh
                            // operator. The test matches ValidateSolution's text "is a solution",
                            // which its negative message "is not solution" does not contain.
                            if (!(new EquationSystemOper(CSystemTxt.str, ProbInfo).ValidateSolution(evaluatedEq).last.Contains("is a solution"))) continue;
                            subbedEqs += evaluatedEq + ",";
                        }
                    }
                }

                tmp.startPoly = "";
                tmp.add(subbedEqs.TrimEnd(','),"The solution to the system is the complete set of ordered pairs that are valid solutions.");
                return tmp;
            }

            return tmp;
        }

        /// <summary>
        /// Substitutes the point's x and y into each equation that has an equals sign and solves
        /// the resulting system of numbers. The point is reported as a solution unless any equation
        /// has no solution.
        /// </summary>
        public StepHolder ValidateSolution(string point) //checks if the point is a solution for a current system
        {
            string subbedEq = "";
            PointStr p = new PointStr(point);
            StepHolder tmp = new StepHolder();
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                if (eq.hasEqual)
                {
                    // Only x and y are replaced; any other variable stays in the equation.
                    string subbedEqInd = eq.Substitute("x", p.X.str);
                    subbedEqInd = new EquationStr(subbedEqInd).Substitute("y", p.Y.str);
                    subbedEq += subbedEqInd + ",";
                }
            }

            subbedEq = subbedEq.TrimEnd(Convert.ToChar(","));
            // A fresh operator solves the substituted system so this instance keeps its own
            // system; that result's noSolution flag decides the verdict.
            tmp.merge(new EquationSystemOper(subbedEq, ProbInfo).SolveEach());
            if (tmp.noSolution)
            {
                tmp.add(p.Str + " is not solution", "The ordered pair is not a solution to the system of equations.");
            }
            else
            {
                tmp.add(p.Str + " is a solution", "The ordered pair is a solution to the system of equations.");
            }
            return tmp;
        }

        /// <summary>
        /// Same as the full overload with forceNoPoints false, so x-y results may be shown as a
        /// point.
        /// </summary>
        public StepHolder SolveSubstitution(bool SubstitutionTopicOnly)
        {
            return SolveSubstitution(false, SubstitutionTopicOnly);
        }

        /// <summary>
        /// Main substitution solver. It may reorder equations, combines equations that share a
        /// side, and sends non-linear systems to SolveSubNonLinear and underdetermined ones to
        /// SolveArbitrary. It then solves one equation at a time, substitutes into the rest, lists
        /// the solution and builds a point. Finally it back-substitutes multi-valued roots or
        /// checks dropped equations.
        /// </summary>
        public StepHolder SolveSubstitution(bool forceNoPoints, bool SubstitutionTopicOnly)
        {
            StepHolder tmp = new StepHolder();

            if (SubstitutionTopicOnly)
            {
                // reorderEquations puts the equation easiest to solve first; a reorder step is
                // shown, and the system replaced, only when the order actually changes.
                string eqstr = reorderEquations();

                if (eqstr != CSystemTxt.getRemainingEquationsCommas(-1))
                {
                    ProbStep ex = new ProbStep();
                    ex.Add(new Explanation("Reorder the equations."));
                    ProbStep ex2 = ex;
                    foreach (string s in eqstr.Split(','))
                    {
                        ex2.Add(new Explanation("{0}", s));
                    }

                    tmp.Add(ex2);
                    CSystemTxt = new EquationSystemStr(eqstr);
                }
            }

            StepReplacer sr = new StepReplacer(false, false, "", false, true);

            if (CSystemTxt.isLinearSystem())
            {
                // Linear systems first look for two equations with a shared side, such as y=2x+1
                // and y=x+3, which are combined directly.
                tmp.merge(CheckForBothEqualToSame());
            }
            else
            {
                tmp.merge(SolveSubNonLinear());
                return tmp;
            }

            // More unknowns than equations leaves free variables. These are handled by
            // SolveArbitrary unless the combined step already found the system always true.
            if (CSystemTxt.uniqueVariables().Count > CSystemTxt.getAllEq().Count)
            {
                if (!tmp.alwaysTrue)
                {
                    tmp.merge(SolveArbitrary(new Collection<string>()));
                }
                else
                {
                    // Always-true result: the equations that are not identities are listed as the
                    // solution set, joined first through "?" and then through the <N><n> line
                    // markers.
                    string newString = "";
                    foreach (EquationStr eq in new EquationSystemStr(tmp.last).getAllEq())
                    {
                        if (eq.AlwaysTrue()) continue;
                        newString += eq.str + "?";
                    }

                    newString = newString.TrimEnd('?');
                    newString = newString.Replace("?", "<N><n>");
                    tmp.add(newString, "The solution of the system of equations is all the values that make the system true.");
                }

                return tmp;
            }
            else if (!CSystemTxt.hasDecimal() && CSystemTxt.uniqueVariables().Count == 2 && CSystemTxt.getAllEq().Count == 2 && CSystemTxt.get_equation(0).IsTheSameEq(CSystemTxt.get_equation(1), CSystemTxt))//Solve for the first variable in the second equation.
            {
                // Two equivalent equations in two variables without decimals. Each is solved for
                // one variable and substituted into the other, and the result is stated as a set
                // of points with one free coordinate.
                string firstVar = CSystemTxt.get_equation(1).getVarNoConstants(1);
                tmp.merge(SolveSimplest(true, 1, firstVar), "Solve for #" + firstVar + "# in the second equation.");

                StepHolder tempS = simplest(firstVar, new EquationSystemStr(tmp.lastOrOriginal(CSystemTxt.str)), new EquationSystemStr(tmp.lastOrOriginal(CSystemTxt.str)).get_equation(1));

                tmp.merge(tempS);

                //do second
                firstVar = CSystemTxt.get_equation(0).getVarNoConstants(0);
                tmp.merge(SolveSimplest(true), "Solve for #" + firstVar + "# in the first equation.");
                tempS = simplest(firstVar, new EquationSystemStr(tmp.lastOrOriginal(CSystemTxt.str)), new EquationSystemStr(tmp.lastOrOriginal(CSystemTxt.str)).get_equation(0));
                tmp.merge(tempS);

                // The last equation decides which coordinate is fixed: a left side with x gives
                // (value,y), otherwise (x,value).
                EquationStr eqstr = new EquationStr(tmp.last);
                string finalAns;
                if (eqstr.LeftSide.hasVariable("x"))
                {
                    finalAns = "(" + eqstr.RightSide.str + ",y)";
                }
                else
                {
                    finalAns = "(x," + eqstr.RightSide.str + ")";
                }

                tmp.Add(new ProbStep
                {
                    new Explanation("The solution is the set of ordered pairs that make {0} true.", tmp.last),
                    new Explanation("{0}", finalAns)
                });
            }

            else
            {
                //sol eqs
                for (int i = 0; i <= CSystemTxt.getAllEq().Count - 1; i++)
                {
                    // One round per equation. Each round solves the simplest unsolved equation and
                    // substitutes its solution into the others; SolveSimplest marks that equation
                    // solved, so the next round picks another. The ordinal words cover the first
                    // four rounds.
                    string nextHelp = "";
                    if (i == 0)
                    {
                        nextHelp = "first";
                    }
                    else if (i == 1)
                    {
                        nextHelp = "second";
                    }
                    else if (i == 2)
                    {
                        nextHelp = "third";
                    }
                    else if (i == 3)
                    {
                        nextHelp = "forth";
                    }

                    // Outside the substitution topic, or with more than two equations,
                    // SolveSimplest packs its results as step?variable?system?solved equation.
                    // Field 2 is shown, and the other fields drive the substitution.
                    if (!SubstitutionTopicOnly || CSystemTxt.equationcount > 2)
                    {
                        string simplestAnswer = SolveSimplest(false).last;
                        tmp.add(simplestAnswer.Split('?')[2],
                                      "Solve for #" + CSystemTxt.get_equation(i).getVarNoConstants(0)+ "# in the " + nextHelp + " equation.");

                        StepHolder temps = new StepHolder();
                        if (simplestAnswer != "")
                        {
                            // A variable field carrying the <N> line marker has the trailing text
                            // and the marker removed before use, leaving the variable name for
                            // simplest.
                            if (simplestAnswer.Split('?')[1].Contains("<N>"))
                            {
                                temps.merge(simplest(
                                        simplestAnswer.Split('?')[1].Replace(simplestAnswer.Replace("<N>", "_").Split('_')[1], "").Replace("<N>", ""),
                                        new EquationSystemStr(simplestAnswer.Split('?')[2]),
                                        new EquationSystemStr(simplestAnswer.Split('?')[3].Replace("<n>", "")).get_equation(0)));
                            }
                            else
                            {
                                temps.merge(simplest(simplestAnswer.Split('?')[1],
                                                     new EquationSystemStr(simplestAnswer.Split('?')[2]),
                                                     new EquationSystemStr(simplestAnswer.Split('?')[3].Replace("<n>", "")).get_equation(0)));
                            }

                            tmp.merge(temps);
                        }
                        else
                        {
                            // An empty packed answer falls back to equation i and its first
                            // non-constant variable.
                            temps.merge(simplest(CSystemTxt.get_equation(i).getVarNoConstants(0), CSystemTxt,
                                                 CSystemTxt.get_equation(i)));
                            tmp.merge(temps);
                        }
                    }
                    else
                    {
                        // Topic-only two-equation path: SolveSimplest runs without packing, and
                        // the equation and variable are read back from the last step.
                        StepHolder tmpStep = new StepHolder();
                        string var = CSystemTxt.get_equation(i).getVarNoConstants(0);
                        tmp.merge(SolveSimplest(true), "Solve for #" + var + "# in the " + nextHelp + " equation.");

                        tmpStep.merge(
                                simplest(new EquationSystemStr(tmp.lastOrOriginal(CSystemTxt.str)).get_equation(i).getVar(0),
                                        new EquationSystemStr(tmp.lastOrOriginal(CSystemTxt.str)),
                                        new EquationSystemStr(tmp.lastOrOriginal(CSystemTxt.str)).get_equation(i)));

                        tmp.merge(tmpStep);
                    }
                }
            }

            // Solved flags are cleared so the listing pass below can select each equation once
            // more.
            for (int i = 0; i <= CSystemTxt.getAllEq().Count - 1; i++)
            {
                CSystemTxt.set_solved(i, false);
            }

            if (!tmp.problemComplete)
            {
                for (int i = 0; i <= CSystemTxt.getAllEq().Count - 1; i++)
                {
                    // SolveSimplest solves and marks one more equation on each call, so it is
                    // called once and the result checked is the one listed.
                    string listed = SubstitutionTopicOnly ? "" : SolveSimplest(false).last;
                    // A result containing "Always True" is not listed; field 2 of each packed
                    // answer, the system text, is shown as the listed solution.
                    if (!SubstitutionTopicOnly && !listed.Contains("Always True"))
                    {
                        tmp.add(listed.Split('?')[2], "List the Solution to the system of equations.");
                    }
                }

                // With neither no solution nor infinitely many solutions, the answer is presented
                // as a point when possible.
                if (!(tmp.noSolution | tmp.alwaysTrue))
                {
                    string pointMade = "";
                    if (CSystemTxt.isXYSystem() && !forceNoPoints)
                    {
                        // X and Y are placeholders filled from the equations whose left side holds
                        // x or y; with x=3 and y=2 the point is (3,2).
                        pointMade = "(X,Y)";

                        foreach (EquationStr eq in CSystemTxt.getAllEq())
                        {
                            if (eq.LeftSide.hasVariable("x"))
                            {
                                pointMade = pointMade.Replace("X", eq.RightSide.str);
                            }
                            else if (eq.LeftSide.hasVariable("y"))
                            {

                                pointMade = pointMade.Replace("Y", eq.RightSide.str);
                            }
                        }

                        tmp.add(pointMade, "The solution to the system of equations can be represented as a point.");
                    }
                    else if (CSystemTxt.is3d() && !forceNoPoints)
                    {
                        pointMade = "(X,Y,Z)";

                        foreach (EquationStr eq in CSystemTxt.getAllEq())
                        {
                            if (eq.LeftSide.hasVariable("x"))
                            {
                                pointMade = pointMade.Replace("X", eq.RightSide.str);
                            }
                            else if (eq.LeftSide.hasVariable("y"))
                            {
                                pointMade = pointMade.Replace("Y", eq.RightSide.str);
                            }
                            else if (eq.LeftSide.hasVariable("z"))
                            {
                                pointMade = pointMade.Replace("Z", eq.RightSide.str);
                            }
                        }

                        // A leftover placeholder means some coordinate is unknown. The last step
                        // is then repeated without its gray highlight markup instead of being
                        // shown as a point.
                        if (pointMade.Contains("X") || pointMade.Contains("Y") || pointMade.Contains("Z"))
                        {
                            tmp.add(tmp.last.Replace("<C><I>gray<i>", "").Replace("<c>", ""),"This is the solution to the system of equations.");
                        }
                        else
                        {
                            tmp.add(pointMade, "The solution to the system of equations can be represented as a point.");
                        }
                    }
                    else
                    {
                        tmp.add(tmp.last.Replace("<C><I>gray<i>", "").Replace("<c>", ""), "This is the solution to the system of equations.");
                    }
                }
            }

            // With two equations and none dropped, an equation solved for a variable with several
            // comma-separated values has each value substituted into the other equation, giving
            // one solution per value.
            if (unUsed.Count == 0 && CSystemTxt.getAllEq().Count == 2)
            {
                int whichEqCompleted = -1;
                int NoCompletedEq = -1;
                foreach (EquationStr erq in CSystemTxt.getAllEq())
                {
                    foreach (string variabl in CSystemTxt.uniqueVariables())
                    {
                        // An equation counts here when it is complete for some variable and its
                        // right side lists more than one value, as in x=2,-2; NoCompletedEq is the
                        // other equation's id.
                        if (erq.get_equationComplete(variabl) && erq.RightSide.str.Contains(","))
                        {
                            whichEqCompleted = erq.id;
                            NoCompletedEq = whichEqCompleted == 0 ? 1 : 0;
                        }
                    }
                }

                if (whichEqCompleted != -1)
                {
                    string varNotCompletedEq = CSystemTxt.get_equation(whichEqCompleted).LeftSide.str;
                    ProbStep ex = new ProbStep();
                    ex.Add(new Explanation("The final solution is the set of all solutions."));
                    ProbStep solutions = ex;
                    foreach (string alleqsols in CSystemTxt.get_equation(whichEqCompleted).RightSide.str.Split(','))
                    {
                        // Each value is converted to decimal and reformatted through float before
                        // substitution, so a root such as 1/2 is substituted as 0.5.
                        string eval = Convert.ToString(float.Parse(new PolyStr(alleqsols).toDecimalStr()));
                        string newEq = new EquationStr(CSystemTxt.get_equation(NoCompletedEq).str)
                                       .Substitute(CSystemTxt.get_equation(whichEqCompleted).LeftSide.getVar(0), eval);
                        StepHolder s = new EquationOperCore(newEq, ProbInfo, new ExprStr(newEq).getVar(0)).Solve();
                        // Only values that give a solved equation add a step and a pair to the
                        // summary. The summary is shown when at least one pair was added.
                        if (s.last != "")
                        {
                            ProbStep ex2 = new ProbStep();
                            ex2.Add(new Explanation("Substitute the value of {0} back into the other equation.", varNotCompletedEq));
                            ex2.Add(new Explanation("For {0}", varNotCompletedEq + "=" + alleqsols));
                            ex2.Add(new Explanation("{0}", newEq));
                            tmp.Add(ex2);
                            tmp.merge(s);
                            solutions.Add(new Explanation("{0}", varNotCompletedEq + "=" + alleqsols + "," + s.last));
                        }
                    }

                    if (solutions.Count > 1)
                    {
                        tmp.Add(solutions);
                    }
                }
            }
            else if (unUsed.Count > 0)
            {
                // Equations dropped by RemoveExtraEquations are checked against the final answer
                // by substitution.
                string final = tmp.last;
                foreach (string key in unUsed.Keys)
                {
                    if (Convert.ToBoolean(unUsed[key]))
                    {
                        ProbStep ex2 = new ProbStep();
                        ex2.Add(new Explanation("Verify the other equation has the same solutions by substituting in the solved values."));
                        ProbStep check = ex2;

                        string subbedEq;
                        // An always-true result re-solves the dropped equation together with
                        // saveEq on a new operator, and that result is returned immediately.
                        if (tmp.alwaysTrue)
                        { 
                            subbedEq = key + "," + saveEq;
                            tmp.merge(new EquationSystemOper(subbedEq, ProbInfo).SolveSubstitution(false));
                            return tmp;
                        }

                        if (!tmp.noSolution)
                        {
                            subbedEq = key;
                            if (new ExprStr(subbedEq).hasEqual)
                            {
                                foreach (EquationStr eq in CSystemTxt.getAllEq())
                                {
                                    ExprStr subb = new ExprStr(subbedEq);
                                    // Each solved equation's left side is replaced by its right
                                    // side in the dropped equation. With x=1 and y=2, "2x+y=4"
                                    // becomes an equation of numbers that Solve can confirm or
                                    // reject.
                                    subbedEq = subb.Substitute(eq.LeftSide.replaceFrontPlus(), eq.RightSide.str);
                                }

                                check.Add(new Explanation("{0}", subbedEq));
                                tmp.Add(check);
                                StepHolder check2 = new EquationOperCore(subbedEq, ProbInfo, "x").Solve();
                                check2.CreateMoreSteps("Check the solution.");
                                tmp.merge(check2);
                                // A failed check stops the loop without restating the solution; a
                                // passed check repeats the saved final answer.
                                if (check2.noSolution) break;
                                tmp.add(final, "The solution to the system of equations.");
                            }
                        }
                    }
                }
            }

            // Any expressions the replacer swapped out are restored into every step, and the
            // system is solved again from the restored text.
            if (sr.used.Count > 0)
            {
                foreach (string s in sr.used)
                {
                    tmp.replaceVarWithValue(s, sr.get_val(s));
                }

                CSystemTxt = new EquationSystemStr(tmp.last);
                tmp.merge(SolveEach());
            }

            return tmp;
        }

        /// <summary>
        /// Three-variable addition method. One variable is eliminated from two pairs of equations,
        /// then a second variable from the two resulting equations, and back-substitution gives the
        /// other two values.
        /// </summary>
        public StepHolder SolveAdditionThree()//for 3 variables
        {
            StepHolder tmp = new StepHolder();
            string first, second;
            // The default pairs are equations 0 and 1, and equations 1 and 2; whichEq is the
            // equation not in the first pair.
            first = CSystemTxt.get_equation(0).str + "," + CSystemTxt.get_equation(1).str;
            second = CSystemTxt.get_equation(1).str + "," + CSystemTxt.get_equation(2).str;
            int whichEq = 2;

            // A trial run on a fresh operator detects pairs that cannot be eliminated before any
            // step is shown.
            if (new EquationSystemOper(first, ProbInfo).SolveAddition(false).noSolution)
            {
                tmp.add("Cannot Be Solved Using Addition Elimination Method",
                              "This system cannot be solved using addition elimination method.");
                return tmp;
            }
            // When eliminating in equations 0 and 1 still leaves three variables, equations 0 and
            // 2 are paired instead, and equation 1 becomes the remaining one.
            if (new PolyStr(new EquationSystemOper(first, ProbInfo).SolveAddition(false).last).variableCount == 3)
            {
                first = CSystemTxt.get_equation(0).str + "," + CSystemTxt.get_equation(2).str;
                whichEq = 1;
            }


            Dictionary<string, string> varsSubbed = new Dictionary<string, string>();
            string firstVar = new EquationSystemOper(first, ProbInfo).IdentifyVarToEliminate();
            ProbStep chooseFirst = new ProbStep { new Explanation("Choose two equations and eliminate one variable. In this case, eliminate {0}.", firstVar) };
            foreach (string eqText in first.Split(','))
            {
                chooseFirst.Add(new Explanation("{0}", eqText));
            }

            tmp.Add(chooseFirst);
            // dontSub true makes SolveAddition stop at the combined equation, so stepHold1.last is
            // the first two-variable equation.
            StepHolder stepHold1 = new EquationSystemOper(first, ProbInfo).SolveAddition(true);
            tmp.merge(stepHold1, "Eliminate #" + firstVar + "# from the system.");

            EquationStr evalEq = new EquationStr(tmp.last);
            // A combined equation with no variables decides the system: false means no solution,
            // and true means infinitely many solutions.
            if (!evalEq.hasVariable())
            {
                if (new EquationOper(evalEq.str, ProbInfo, "").DetermineIfTrue().noSolution)
                {
                    tmp.Add(new ProbStep
                    {
                        new Explanation("Because the resultant equation is false, the system of equations has no solution."),
                        new Explanation("No Solution")
                    });
                    return tmp;
                }
                
                tmp.Add(new ProbStep
                {
                    new Explanation("Because the resultant equation includes no variables and is true, the system of equations has an infinite number of solutions."),
                    new Explanation("Infinite number of solutions")
                });
                return tmp;
            }

            ProbStep chooseSecond = new ProbStep { new Explanation("Choose another two equations and eliminate {0}.", firstVar) };
            foreach (string eqText in second.Split(','))
            {
                chooseSecond.Add(new Explanation("{0}", eqText));
            }

            EquationSystemOper eqsO;
            string systemCompEq;
            bool skip = false;

            // If the remaining equation contains the first variable, that variable is also
            // eliminated from the second pair. Otherwise the remaining equation already lacks it
            // and is used directly.
            if(CSystemTxt.get_equation(whichEq).hasVariable(firstVar))
            {
                tmp.Add(chooseSecond);
                StepHolder stepHold2 = new EquationSystemOper(second, ProbInfo).SolveAdditionOnce(true, firstVar, false, true);
                tmp.merge(stepHold2, "Eliminate #" + firstVar + "# from the system.");

                if (tmp.noSolution)
                {
                    tmp.add("No Solution", "The system of equations has no solution.");
                    return tmp;
                }

                // The two equations without the first variable form a new two-equation system for
                // the second elimination.
                eqsO = new EquationSystemOper(stepHold1.last + "," + stepHold2.last, ProbInfo);
                systemCompEq = stepHold1.last + "," + stepHold2.last;
            }
            else
            {
                eqsO = new EquationSystemOper(stepHold1.last + "," + CSystemTxt.get_equation(whichEq).str, ProbInfo);
                systemCompEq = stepHold1.last + "," + CSystemTxt.get_equation(whichEq).str;
                skip = true;
            }

            string secondVar = eqsO.IdentifyVarToEliminate();
            ProbStep resultStep = new ProbStep
            {
                skip
                    ? new Explanation("Take the resultant equation and the third original equation and eliminate another variable. In this case, eliminate {0}.", secondVar)
                    : new Explanation("Take the resultant equations and eliminate another variable. In this case, eliminate {0}.", secondVar)
            };
            foreach (string eqText in systemCompEq.Split(','))
            {
                resultStep.Add(new Explanation("{0}", eqText));
            }

            tmp.Add(resultStep);

            // The second elimination is forced on secondVar and stops at the combined equation,
            // which should hold one variable.
            StepHolder stepHold3 = eqsO.SolveAdditionOnce(true, secondVar, false, true);
            EquationStr varStr = new EquationStr(stepHold3.last);
            if (!varStr.hasVariable())
            {
                tmp.merge(stepHold3, "Eliminate #" + secondVar + "# from the system.");

                if (new EquationOper(varStr.str, ProbInfo, "").DetermineIfTrue().noSolution)
                {
                    tmp.Add(new ProbStep
                    {
                        new Explanation("Because the resultant equation is false, the system of equations has no solution."),
                        new Explanation("No Solution")
                    });
                    return tmp;
                }

                tmp.Add(new ProbStep
                {
                    new Explanation("Because the resultant equation includes no variables and is true, the system of equations has an infinite number of solutions."),
                    new Explanation("Infinite number of solutions")
                });
                return tmp;
            }

            // The one-variable equation is solved, and its variable and value are stored without
            // leading plus signs.
            stepHold3.merge(new EquationOper(stepHold3.last, ProbInfo, varStr.getVar(0)).Solve());
            tmp.merge(stepHold3, "Eliminate #" + secondVar + "# from the system.");
            varsSubbed.Add(new ExprStr(tmp.leftside()).replaceFrontPlus(), new ExprStr(tmp.rightSide()).replaceFrontPlus());
            
            string newEq = stepHold1.last;
            string origVar = "";
            foreach (KeyValuePair<string, string> p in varsSubbed)
            {
                // Each known value replaces every occurrence of its variable name, in parentheses;
                // with z=2, "x+z=5" becomes "x+(2)=5", which is solved for the next variable.
                newEq = newEq.Replace(p.Key, "(" + p.Value + ")");
                origVar = p.Key;
            }
            EquationStr var2Str = new EquationStr(newEq);

            StepHolder stepHold4 = new StepHolder();
            stepHold4.Add(new ProbStep
            {
                new Explanation("Substitute the value of {0} into an equation with {1} eliminated already.", origVar, firstVar),
                new Explanation("{0}", newEq)
            });
            EquationOper eqO2 = new EquationOper(newEq, ProbInfo, var2Str.getVar(0));
            stepHold4.merge(eqO2.Solve(), "Solve for #" + var2Str.getVar(0) + "#.");
            tmp.merge(stepHold4, "Substitute the value of #" + origVar + "# into an equation with #" + firstVar + "# eliminated already and solve for the remaining variable.");

            // An always-true result at either back-substitution ends the method without a final
            // summary.
            if (tmp.alwaysTrue)
            {
                return tmp;
            }
            varsSubbed.Add(new ExprStr(tmp.leftside()).replaceFrontPlus(), new ExprStr(tmp.rightSide()).replaceFrontPlus());
            // Original equation 0 receives all the known values so its last unknown can be solved.
            string systemEqBasic = CSystemTxt.get_equation(0).str;
            foreach (KeyValuePair<string, string> p in varsSubbed)
            {
                systemEqBasic = systemEqBasic.Replace(p.Key, "(" + p.Value + ")");
            }
            EquationStr var3Str = new EquationStr(systemEqBasic);

            StepHolder stepHold5 = new StepHolder();
            stepHold5.Add(new ProbStep
            {
                new Explanation("Substitute the value of each known variable into one of the initial equations."),
                new Explanation("{0}", systemEqBasic)
            });
            EquationOper eqO3 = new EquationOper(systemEqBasic, ProbInfo, var3Str.getVar(0));
            stepHold5.merge(eqO3.Solve(), "Solve for #" + var3Str.getVar(0) + "#.");
            tmp.merge(stepHold5, "Substitute the value of each known variable into one of the initial equations and solve for the last variable.");
            if (tmp.alwaysTrue)
            {
                return tmp;
            }
            varsSubbed.Add(new ExprStr(tmp.leftside()).replaceFrontPlus(), new ExprStr(tmp.rightSide()).replaceFrontPlus());
            
            ProbStep step;
            if (CSystemTxt.is3d())
            {
                // For a 3D system the point takes each known value and falls back to the bare
                // letter when a variable was not found.
                string x = varsSubbed.ContainsKey("x") && varsSubbed["x"] != "" ? varsSubbed["x"] : "x";
                string y = varsSubbed.ContainsKey("y") && varsSubbed["y"] != "" ? varsSubbed["y"] : "y";
                string z = varsSubbed.ContainsKey("z") && varsSubbed["z"] != "" ? varsSubbed["z"] : "z";
                step = new ProbStep
                {
                    new Explanation("The solution to the system of equations can be represented as a point."), 
                    new Explanation("{0}", "(" + x + "," + y + "," + z + ")")
                };
            }
            else
            {
                step = new ProbStep { new Explanation("This is the final solution to the system of equations.")};
                foreach (var item in varsSubbed) step.Add(new Explanation("{0}", item.Key + "=" + item.Value));
            }

            tmp.Add(step);
            return tmp;
        }

        /// <summary>
        /// True when every equation reports itself solved; LINQ All is also true for a system with
        /// no equations.
        /// </summary>
        public bool AlreadySolved()
        {
            return CSystemTxt.getAllEq().All(eq => eq.IsAlreadySolved(eq.str));
        }

        /// <summary>
        /// Entry point for the addition (elimination) method. It skips the work when the system is
        /// already solved, hides non-linear expressions behind single variables and drops extra
        /// equations. It then chooses between the three-equation and two-equation paths before
        /// restoring any hidden expressions.
        /// </summary>
        public StepHolder SolveAddition(bool dontSub = false)
        {
            StepHolder tmp = new StepHolder();
            if (!AlreadySolved())
            {
                string cSys = "";
                StepReplacer sr = new StepReplacer(false, false, "", false, true);
                // Each equation has its non-linear expressions replaced by new single variables
                // through the replacer, and the doubled signs left by joining are collapsed.
                if (!CSystemTxt.isLinearSystem())//replace any found exprs with single var
                {
                    cSys = CSystemTxt.getAllEq().Aggregate(cSys,
                                                           (current, eq) => current + (sr.replaceOutEq(eq) + ","));
                    cSys = cSys.TrimEnd(',').Replace("++", "+").Replace("+-", "-");
                    CSystemTxt = new EquationSystemStr(cSys);
                }

                // When the number of variables differs from the number of equations,
                // RemoveExtraEquations first keeps only as many equations as are needed.
                if (CSystemTxt.variableNoConstantsCount != CSystemTxt.equationcount)
                {
                    tmp.merge(RemoveExtraEquations());
                }

                if (CSystemTxt.getAllEq().Count != 2)
                {
                    tmp.merge(SolveAdditionThree());
                }
                else if (CSystemTxt.uniqueVariables().Count > CSystemTxt.getAllEq().Count && sr.used.Count > 0)
                {
                    // More unknowns than equations after replacement means elimination cannot
                    // finish, so the method stops and marks the problem complete.
                    tmp.add("Can't be solved with addition method.",
                                  "This system of equations cannot be solved using the addition method, but can be solved using substitution.");
                    tmp.problemComplete = true;
                }
                else if (CSystemTxt.get_equation(0).hasVariable() && CSystemTxt.get_equation(1).hasVariable())
                {
                    // Both equations contain a variable here, so SolveAdditionOnce picks one and
                    // eliminates it.
                    tmp.merge(SolveAdditionOnce(false, "", false, dontSub));
                }
                else
                {
                    tmp.add("Can't be solved with addition method.",
                                  "The addition method can only be used on systems of two equations, and both must contain a variable.");
                    tmp.problemComplete = true;
                }

                // Replaced expressions are restored into every step. Unless the problem is
                // complete, each equation is then solved again to get values for the original
                // variables.
                if (sr.used.Count > 0)
                {
                    foreach (string s in sr.used)
                    {
                        tmp.replaceVarWithValue(s, sr.get_val(s));
                    }

                    CSystemTxt = new EquationSystemStr(tmp.last);
                    if (!tmp.problemComplete)
                    {
                        tmp.merge(SolveEach());
                    }

                }
            }
            else
            {
                tmp.add(CSystemTxt.str, "The system of equations is already solved.");
            }
            return tmp;
        }

        /// <summary>
        /// Puts every equation into variables-left, constants-right form in two passes. Each pass
        /// works on a snapshot and writes changed equations back by id, so the second pass sees the
        /// first pass's results.
        /// </summary>
        protected StepHolder MoveSides()
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").MoveAllVariablesToLeft();
                if (s.last != "")
                {
                    // startPoly and endPoly frame the changed equation with the equations before
                    // and after it, so each step shows the whole system.
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq);
                    tmp.merge(s);
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            EquationSystemStr tmpStr2 = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr2.getAllEq())
            {
                // Empty equation texts are skipped in the second pass.
                if (eq.str == "") continue;
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").MoveAllElseToRight();
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq);
                    tmp.merge(s);
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Simplifies each left side with ForceDivideOut. The relation and right side stay
        /// unchanged and are appended through endPoly, so the step shows the whole equation.
        /// </summary>
        protected StepHolder DivideOutLeftSide()
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                StepHolder s = new StepHolder();
                s = new PolyOper(eq.LeftSide.str, ProbInfo){ForceDivideOut = true}.simplify(false);
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                    tmp.endPoly = eq.Equal + eq.RightSide + CSystemTxt.getRemainingEquations(eq);
                    tmp.merge(s);
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last + eq.Equal + eq.RightSide));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Prepares two equations for elimination and performs it. Fractions and decimals are
        /// cleared, variables moved left and constants right, and terms sorted. The variable to
        /// eliminate is picked unless one is given, then SetupMultFactor takes over.
        /// </summary>
        private StepHolder SolveAdditionOnce(bool forceElimination, string varToElim, bool threeVars = false, bool dontSub = false)
        {
            StepHolder tmp = new StepHolder();
            // ForceArrange stays true on this instance afterwards, which affects later
            // SimplifyEach calls.
            ForceArrange = true;

            tmp.merge(RemoveFractions());
            tmp.merge(SimplifyEach());
            // Each term is divided by 1/10, multiplying it by 10, for as long as any decimal
            // remains: 0.5x+y=1.25 becomes 5x+10y=12.5 and then 50x+100y=125.
            while (CSystemTxt.hasDecimal())
            {
                tmp.merge(DivideEach(new CompoundExprStr("+1/10")));
            }

            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").MoveAllVariablesToLeft(false, ForceArrange);
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq);
                    tmp.merge(s);

                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            EquationSystemStr tmpStr2 = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr2.getAllEq())
            {
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").MoveAllElseToRight(false, true);
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq);
                    tmp.merge(s);
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            // Alphabetical arrangement happens before the variable choice, so both equations list
            // their variables in the same order.
            tmp.merge(ArrangeAlphaEach());
            string var = string.IsNullOrEmpty(varToElim) ? IdentifyVarToEliminate() : varToElim;

            tmp.merge(ArrangeEach());
            tmp.startPoly = "";
            tmp.endPoly = "";
            // Fractions are cleared again because the moves and the arrangement can introduce new
            // ones.
            tmp.merge(RemoveFractions());
            tmp.merge(SetupMultFactor(var, forceElimination, threeVars, dontSub));
            return tmp;
        }

        private StepHolder ArrangeEach()
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").ArrangeLeft();
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq);
                    tmp.merge(s);
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Clears fractions one equation at a time. The denominators of all fractional terms on
        /// both sides are collected as a sum of unit fractions, their least common denominator is
        /// found, and the equation is divided by its reciprocal.
        /// </summary>
        private StepHolder RemoveFractions()
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {

                // x/2+y/3=1 gives "+1/2+1/3", whose LCD of 6 turns the equation into 3x+2y=6.
                string s1 = eq.LeftSide.getExprAll().Where(expr => expr.IsFraction).Aggregate("", (current, expr) => current + "+1/" + expr.denominator.replaceFrontPlus());
                s1 = eq.RightSide.getExprAll().Where(expr => expr.IsFraction).Aggregate(s1, (current, expr) => current + "+1/" + expr.denominator.replaceFrontPlus());
                string mLCD = new SimplePolyOper(s1, ProbInfo).getLCD().last;
                if (s1 != "")
                {
                    // When no LCD step is produced, the denominator of the collected text read as
                    // one expression is used, as for a single fraction.
                    if (mLCD == "")
                    {
                        mLCD = new ExprStr(s1).denominator.str;
                    }

                    StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").DivideEachTerm(new CompoundExprStr("+1/" + mLCD), "", false, false, false, false);
                    if (s.last != "")
                    {
                        tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                        tmp.endPoly = CSystemTxt.getRemainingEquations(eq);
                        tmp.merge(s);
                        CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                    }
                }
            }

            return tmp;
        }

        /// <summary>
        /// Scales the two equations so the coefficients of var are opposite, adds them, and, unless
        /// the caller stops early, solves the sum and back-substitutes. To eliminate x from 2x+3y=8
        /// and 3x+y=5, the LCD is 6: the second equation is multiplied by 6/3=2 and, as the signs
        /// match, the first by -6/2=-3. That gives -6x-9y=-24 and 6x+2y=10, whose sum -7y=-14 gives
        /// y=2 and then x=1.
        /// </summary>
        private StepHolder SetupMultFactor(string var, bool noFinalStep, bool threeVars = false, bool dontSub = false)
        {
            StepHolder tmp = new StepHolder();
            int term1 = 0;
            int term2 = 0;
            //finds the term in the first problem with the variable
            EquationStr eqTmp = CSystemTxt.get_equation(0);
            // term1 and term2 are the first left-side terms containing var; 0 is used when no term
            // contains it.
            for (int i = 0; i < eqTmp.LeftSide.numberOfTerms; i++)
            {
                if (eqTmp.LeftSide.getExpr(i).hasVariable(var))
                {
                    term1 = i;
                    break;
                }
            }

            CompoundExprStr eq1 = CSystemTxt.get_equation(0).LeftSide.getExpr(term1);
            eqTmp = CSystemTxt.get_equation(1);
            //finds the term in the second problem with the variable
            for (int i = 0; i < eqTmp.LeftSide.numberOfTerms; i++)
            {
                if (eqTmp.LeftSide.getExpr(i).hasVariable(var))
                {
                    term2 = i;
                    break;
                }
            }

            CompoundExprStr eq2 = CSystemTxt.get_equation(1).LeftSide.getExpr(term2);
            //finds the lowest number that the coefficents are divisible by
            StepHolder lcd = new SimplePolyOper(
                eq1.getExprExceptVar(var).invert(true) + "+" + eq2.getExprExceptVar(var).invert(true), ProbInfo).getLCD();
            // The coefficients are inverted, so the LCD of 1/2 and 1/3 gives 6, the smallest
            // number both coefficients divide.
            if (lcd.last != "")
            {
                var lcdd = lcd.last; 

                tmp.startPoly = "";
                tmp.endPoly = "";
                //takes this number and divides by the coefficients of both to find the value needed
                //to multiply the equations by.
                string finMultEq1 = new PolyOper("(" + lcdd + ")/(" + eq2.getExprExceptVar(var).abs() + ")", ProbInfo).getSimplified();

                string sEq1;
                string sEq2;

                // Opposite signs already cancel when the equations are added, so both multipliers
                // stay positive; equal signs make the first equation's multiplier negative
                // instead.
                if (CSystemTxt.get_equation(0).LeftSide.getExpr(term1).isNegative ^
                    CSystemTxt.get_equation(1).LeftSide.getExpr(term2).isNegative)//XOR
                {
                }
                else
                {
                    lcdd = new PolyOper("-1*" + lcdd, ProbInfo).simplify(false).last;
                }//reduces number of steps

                //this just changes the format for the explanation
                string finMult2 = new PolyOper("(" + lcdd + ")/(" + eq1.getExprExceptVar(var).abs() + ")", ProbInfo).getSimplified();

                // finMult2 multiplies equation 0 and finMultEq1 multiplies equation 1, each being
                // the LCD over that equation's coefficient size; a multiplier of +1 leaves the
                // equation text as it is.
                if (finMult2 != "+1")
                {
                    sEq1 = finMult2 + "*(" + CSystemTxt.get_equation(0).LeftSide.str + ")" + CSystemTxt.get_equation(0).Equal + finMult2 + "(" + CSystemTxt.get_equation(0).RightSide.str + ")";
                }
                else
                {
                    sEq1 = CSystemTxt.get_equation(0).str;
                }

                if (finMultEq1 != "+1")
                {
                    sEq2 = finMultEq1 + "*(" + CSystemTxt.get_equation(1).LeftSide.str + ")" + CSystemTxt.get_equation(1).Equal + finMultEq1 + "(" + CSystemTxt.get_equation(1).RightSide.str + ")";
                }
                else
                {
                    sEq2 = CSystemTxt.get_equation(1).str;
                }

                // The multiply step is shown only when neither multiplier is one.
                if (new ExprStr(finMult2).isOne() == false && new ExprStr(finMultEq1).isOne() == false)
                {
                    tmp.Add(new ProbStep
                    {
                        new Explanation("Multiply each equation by the value that makes the coefficients of {0} opposite.", var), new Explanation("{0}", sEq1), new Explanation("{0}", sEq2)
                    });
                }

                // Each scaled equation is simplified and its left side re-sorted, with the right
                // side held in endPoly so the sort steps show the full equation.
                StepHolder s1 = new EquationOperCore(sEq1, ProbInfo, "").Simplify(true, false, ForceArrange);
                StepHolder s2 = new EquationOperCore(sEq2, ProbInfo, "").Simplify(true, false, ForceArrange);
                s1.endPoly = "=" + s1.rightSide();
                if (s1.last != "")
                {
                    s1.merge(new SimplePolyOper(s1.leftside(), ProbInfo, false, false, false, false, false, true).ArrangePoly(true));
                }

                s2.endPoly = "=" + s2.rightSide();
                if (s2.last != "")
                {
                    s2.merge(new SimplePolyOper(s2.leftside(), ProbInfo, false, false, false, false, false, true).ArrangePoly(true));
                }

                // The combined holder shows both equations during each simplification. While the
                // first simplifies, the second is appended between the <N> and <n> markers; while
                // the second simplifies, the first's final form is placed before it.
                StepHolder sTmp = new StepHolder();
                sTmp.startPoly = "";
                sTmp.endPoly = "<N>" + sEq2 + "<n>";
                sTmp.merge(s1);
                sTmp.startPoly = s1.lastOrOriginal(sEq1) + "<N>";
                sTmp.endPoly = "<n>";
                sTmp.merge(s2);
                tmp.merge(sTmp, "Simplify.");
                if (s1.last != "")
                {
                    CSystemTxt.set_equation(0, new EquationStr(s1.last));
                }

                if (s2.last != "")
                {
                    CSystemTxt.set_equation(1, new EquationStr(s2.last));
                }

                sEq1 = CSystemTxt.get_equation(0).str;
                sEq2 = CSystemTxt.get_equation(1).str;
                string finalStage = sEq1 + "," + sEq2;

                // Sum of the left sides equals the sum of the right sides; the simplified sum has
                // var eliminated.
                string CSys = CSystemTxt.get_equation(0).LeftSide.str + CSystemTxt.get_equation(1).LeftSide.addplus() + "=" + CSystemTxt.get_equation(0).RightSide.str + CSystemTxt.get_equation(1).RightSide.addplus();
                string temp = new EquationOperCore(CSys, ProbInfo, "").Simplify(true, false).last;
                if (temp == "") temp = CSys;
                EquationStr simpEQ = new EquationStr(temp);

                CSystemTxt.get_equation(0).LeftSide.getExpr(0).hasVariable(simpEQ.LeftSide.getVar(0));
                tmp.startPoly = "";
                tmp.endPoly = "";

                // The grid lays the two equations above a line and their sum below it,
                // column-aligned.
                Solver.Solver2.GridExplanation grid = FormatIntoGrid(new EquationSystemStr(finalStage), simpEQ);

                tmp.Add(new ProbStep{Explanation.MakeWordExplanation("Add the two equations together to eliminate {0} from the system.", var), grid});

                // Callers that only need the eliminated equation, such as SolveAdditionThree, stop
                // here with it as the last step.
                if (dontSub)
                {
                    tmp.Add(new ProbStep{new Explanation("The resultant equation has {0} eliminated.", var), new Explanation("{0}", simpEQ.str)});
                    return tmp;
                }
                string varToSolveFor = new ExprStr(simpEQ.str).getVar(0);
                StepHolder sildfj = new EquationOperCore(simpEQ.str, ProbInfo, varToSolveFor).Solve();
                tmp.startPoly = "";
                tmp.endPoly = "";

                // An always-true sum means the equations are dependent: equation 0 is solved for
                // its second variable, and the answer is the set of points on that line.
                if (sildfj.last == "Always True")
                {
                    tmp.Add(new ProbStep {new Explanation("Since {0}, the system of equations intersects at an infinite number of points.", simpEQ.str), new Explanation("Infinite number of solutions")});
                    string var1 = CSystemTxt.get_equation(0).getVar(0);
                    string var2 = CSystemTxt.get_equation(0).getVar(1);
                    StepHolder sfdsld = new EquationOper(CSystemTxt.get_equation(0).str, ProbInfo, var2).Solve();
                    sfdsld.CreateMoreSteps(new Explanation("Solve one of the equations for {0}.", var2));
                    tmp.merge(sfdsld);
                    // The free coordinate is placed in the point according to whether the solved
                    // variable is y.
                    string endAns = (var2 == "y" || var2 == "+y") ? "(" + var1 + "," + new EquationStr(sfdsld.lastOrOriginal(CSystemTxt.get_equation(0).str)).RightSide.str + ")" : "(" + new EquationStr(sfdsld.lastOrOriginal(CSystemTxt.get_equation(0).str)).RightSide.str + "," + var1 + ")";
                    tmp.Add(new ProbStep {new Explanation("The solution is the set of ordered pairs that make {0} true.", sfdsld.lastOrOriginal(CSystemTxt.get_equation(0).str)), new Explanation("{0}", endAns)});
                }
                else if (sildfj.last == "No Solution")
                {
                    tmp.merge(sildfj);
                }
                else
                {
                    tmp.merge(sildfj, "Simplify the equation and solve" + (varToSolveFor == "" ? "." : " for #" + varToSolveFor + "#."));
                }

                if (sildfj.problemComplete)
                {
                    return tmp;
                }

                // The solved value comes from the last solve step, or from the sum itself when no
                // step was made.
                EquationStr eqToUse = sildfj.last != "" ? new EquationStr(sildfj.last) : new EquationStr(simpEQ.str);
                if (!noFinalStep)
                {
                    // Back-substitution uses the first current equation containing the solved
                    // variable. These are the scaled equations, so in the example -6x-9(2)=-24 is
                    // solved for x.
                    int no = CSystemTxt.get_equation(0).hasVariable(varToSolveFor) ? 0 : 1;
                    sEq1 = CSystemTxt.get_equation(no).Substitute(varToSolveFor, eqToUse.RightSide.str);
                    StepHolder st = new StepHolder();
                    st.add(sEq1, "Substitute the value found for #" + varToSolveFor + "# into one of the original equations to solve for #" + var + "#.");
                    st.merge(new EquationOperCore(sEq1, ProbInfo, var).Solve());
                    tmp.merge(st, "Substitute the value found for #" + varToSolveFor + "# into one of the original equations, then solve for #" + var + "#.");

                    string sEq = st.last != "" ? st.last : sEq1;
                    ProbStep answer = new ProbStep();
                    // x and y are placed into (X,Y) from whichever equation gives each.
                    if (CSystemTxt.isXYSystem())
                    {
                        answer.Add(new Explanation("The solution to the independent system of equations can be represented as a point."));
                        string ready = "(X,Y)";
                        if (eqToUse.LeftSide.hasVariable("x"))
                        {
                            ready = ready.Replace("X", eqToUse.RightSide.str);
                        }
                        else if (eqToUse.LeftSide.hasVariable("y"))
                        {
                            ready = ready.Replace("Y", eqToUse.RightSide.str);
                        }

                        EquationStr tmpSoln1 = new EquationStr(sEq);
                        if (tmpSoln1.LeftSide.hasVariable("x"))
                        {
                            ready = ready.Replace("X", tmpSoln1.RightSide.str);
                        }
                        else if (tmpSoln1.LeftSide.hasVariable("y"))
                        {
                            ready = ready.Replace("Y", tmpSoln1.RightSide.str);
                        }

                        answer.Add(new Explanation("{0}", ready));
                    }
                    else
                    {
                        answer.Add(new Explanation("This is the final solution to the independent system of equations."));
                        answer.Add(new Explanation("{0}", eqToUse.str));
                        answer.Add(new Explanation("{0}", sEq));
                    }

                    tmp.Add(answer);
                }
            }

            return tmp;
        }

        /// <summary>
        /// Builds a three-row grid for the addition step: rows 0 and 1 hold the aligned equations,
        /// and the final row holds their sum. varLoc, filled while the top rows are laid out, gives
        /// the column for each variable, the constants and the equals sign, so the sum lines up
        /// beneath.
        /// </summary>
        Solver.Solver2.GridExplanation FormatIntoGrid(EquationSystemStr sysIn, EquationStr ans)
        {
            Solver.Solver2.GridExplanation ge = new Solver.Solver2.GridExplanation();
            Dictionary<string, int> varLoc = new Dictionary<string, int>();
            //doing row 1 and 2
            FormatAboveLine(ref ge, ref varLoc, sysIn, ans);
            //do row 3
            FormatBelowLine(ref ge, varLoc, ans);
            return ge;
        }

        /// <summary>
        /// Both rows reserve three leading cells, the second row's first cell being the plus sign
        /// that marks the addition, so terms start at column 3.
        /// </summary>
        void FormatAboveLine(ref Solver.Solver2.GridExplanation grid, ref Dictionary<string, int> varLoc, EquationSystemStr sysIn, EquationStr ans)
        {
            Solver.Solver2.RowExplanation row1 = new Solver.Solver2.RowExplanation();
            Solver.Solver2.RowExplanation row2 = new Solver.Solver2.RowExplanation();
            EquationStr eq1 = sysIn.get_equation(0);
            CompoundPolyStr eq1L = eq1.LeftSide;
            CompoundPolyStr eq1R = eq1.RightSide;
            EquationStr eq2 = sysIn.get_equation(1);
            CompoundPolyStr eq2L = eq2.LeftSide;
            CompoundPolyStr eq2R = eq2.RightSide;
            row1 = row1.PutStringsAsNodes(0, new []{" ", " ", " " }, true);
            row2 = row2.Put(0, new Solver.Solver2.NodeCell(OperatorLiteral.Plus));
            row2 = row2.PutStringsAsNodes(1, new[] { " ", " " }, true);
            int curr = 3;
            FormatAboveLineSide(ref row1, ref row2, ref varLoc, ref curr, eq1L, eq2L, ans.LeftSide);
            // Each equation's relation sign goes in the column reached after the left sides, and
            // the right sides continue from the next column.
            row1 = row1.Put(curr, new Solver.Solver2.NodeCell(SolverParser.MakeNode(eq1.Equal)));
            row2 = row2.Put(curr, new Solver.Solver2.NodeCell(SolverParser.MakeNode(eq2.Equal)));
            curr++;
            FormatAboveLineSide(ref row1, ref row2, ref varLoc, ref curr, eq1R, eq2R, ans.RightSide);
            // The second row is underlined to separate the addends from the sum.
            row2 = row2.UnderlineContent(); 
            grid = grid.PutRow(0, row1);
            grid = grid.PutRow(1, row2);
        }

        /// <summary>
        /// Lays out one side of both equations term by term. A term of the first equation is
        /// matched with a term of the second that has the same variable, with another constant, or
        /// with a zero when on the last term. The column width is the largest of the two terms and
        /// the sum's term for that variable, and the narrower term is shifted right by the
        /// difference.
        /// </summary>
        void FormatAboveLineSide(ref Solver.Solver2.RowExplanation row1, ref Solver.Solver2.RowExplanation row2, ref Dictionary<string, int> varLoc, ref int curr, CompoundPolyStr eq1, CompoundPolyStr eq2, CompoundPolyStr ans)
        {
            int on = 1;
            foreach (CompoundExprStr expr1 in eq1.getExprAll())
            {
                bool broke = false;
                foreach (CompoundExprStr expr2 in eq2.getExprAll())
                {
                    // on counts the terms of the first equation, so the zero-term match applies
                    // only to its last term.
                    if (expr2.hasVariable(expr1.getVar(0)) || (!expr1.hasVariable() && !expr2.hasVariable()) ||
                        (expr2.isZero() && on == eq1.getExprAll().Count))
                    {//var match or both constants
                        // getWidth leaves the leading plus out of a first term's width, since the
                        // first term is shown without it.
                        int width1 = getWidth(expr1, expr1.id);
                        int width2 = getWidth(expr2, expr2.id);
                        int ansW = getWidth(ans.getExprWithVar(expr1.getVar(0)), ans.getExprWithVarId(expr1.getVar(0)));
                        int spaceBetween = 0;
                        if (width1 > width2)
                        {
                            if (ansW > width1) width1 = ansW;
                            spaceBetween = width1 - width2;
                            // The first term of an equation is written without its leading plus;
                            // later terms keep their sign.
                            row1 = row1.PutStringsAsNodes(curr, expr1.id == 0 ? expr1.replaceFrontPlus().ToCharArray() : expr1.str.ToCharArray(), true);
                            //this is in case eq2 is first in the string list
                            if (expr2.str.StartsWith("+") && expr2.id != 0)
                            {
                                // A non-first term starting with a plus puts the sign in the
                                // column's first cell and shifts the term text one cell further.
                                row2 = row2.Put(curr, new Solver.Solver2.NodeCell(OperatorLiteral.Plus));
                                row2 = row2.PutStringsAsNodes(curr + spaceBetween + 1, expr2.replaceFrontPlus().ToCharArray(), true);
                            }
                            else
                            {
                                row2 = row2.PutStringsAsNodes(curr + spaceBetween, expr2.replaceFrontPlus().ToCharArray(), true);
                            }

                            // curr moves past the column by its full width, so the next term
                            // starts after it.
                            curr = curr + width1;
                        }
                        else if (width1 < width2)
                        {
                            if (ansW > width2) width2 = ansW;
                            spaceBetween = width2 - width1;
                            //this is in case eq1 is first in the string list
                            if (expr1.str.StartsWith("+") && expr1.id != 0)
                            {
                                row1 = row1.Put(curr, new Solver.Solver2.NodeCell(OperatorLiteral.Plus));
                                row1 = row1.PutStringsAsNodes(curr + spaceBetween + 1, expr1.replaceFrontPlus().ToCharArray(), true);
                            }
                            else
                            {
                                row1 = row1.PutStringsAsNodes(curr + spaceBetween, expr1.replaceFrontPlus().ToCharArray(), true);

                            }
                            row2 = row2.PutStringsAsNodes(curr, expr2.id == 0 ? expr2.replaceFrontPlus().ToCharArray() : expr2.str.ToCharArray(), true);
                            curr = curr + width2;
                        }
                        else
                        {
                            if (ansW > width1)
                            {
                                spaceBetween = ansW - width1;
                                width1 = ansW;
                            }

                            if (expr1.str.StartsWith("+") && expr1.id != 0)
                            {
                                row1 = row1.Put(curr, new Solver.Solver2.NodeCell(OperatorLiteral.Plus));
                                row1 = row1.PutStringsAsNodes(curr + spaceBetween + 1, expr1.replaceFrontPlus().ToCharArray(), true);
                            }
                            else
                            {
                                row1 = row1.PutStringsAsNodes(curr + spaceBetween, expr1.replaceFrontPlus().ToCharArray(), true);

                            }

                            if (expr2.str.StartsWith("+") && expr2.id != 0)
                            {
                                row2 = row2.Put(curr, new Solver.Solver2.NodeCell(OperatorLiteral.Plus));
                                row2 = row2.PutStringsAsNodes(curr + spaceBetween + 1, expr2.replaceFrontPlus().ToCharArray(), true);
                            }
                            else
                            {
                                row2 = row2.PutStringsAsNodes(curr + spaceBetween, expr2.replaceFrontPlus().ToCharArray(), true);
                            }

                            curr = curr + width1;
                        }

                        // varLoc stores the last cell of the column under the term's variable, or
                        // under "const" for a constant, so FormatBelowLine can align the sum.
                        if (expr1.getVar(0) != "")
                            varLoc.Add(expr1.getVar(0), curr - 1);
                        else
                            varLoc.Add("const", curr - 1);

                        broke = true;
                    }
                }

                // A term with no partner in the second equation gets a column of its own, on the
                // first row only.
                if (!broke)
                {
                    int width1 = getWidth(expr1, expr1.id);
                    int ansW = getWidth(ans.getExprWithVar(expr1.getVar(0)), ans.getExprWithVarId(expr1.getVar(0)));
                    if (ansW > width1) width1 = ansW;
                    row1 = row1.PutStringsAsNodes(curr, expr1.id == 0 ? expr1.replaceFrontPlus().ToCharArray() : expr1.str.ToCharArray(), true);
                    curr = curr + width1;
                    //this is for any remaining terms
                    if (expr1.getVar(0) != "")
                        varLoc.Add(expr1.getVar(0), curr - 1);
                    else
                        varLoc.Add("const", curr - 1);
                }

                on++;
            }

            // The first call records the equals column after the left sides; the later call for
            // the right sides leaves it unchanged.
            if (!varLoc.ContainsKey("equal"))
                varLoc.Add("equal", curr);
        }

        /// <summary>
        /// Writes the sum row into the FinalSol section using the columns recorded above: the left
        /// side first, then the relation sign, then the right side.
        /// </summary>
        void FormatBelowLine(ref Solver.Solver2.GridExplanation grid, Dictionary<string, int> varLoc, EquationStr ans)
        {
            CompoundPolyStr ansL = ans.LeftSide;
            CompoundPolyStr ansR = ans.RightSide;
            Solver.Solver2.RowExplanation row = new Solver.Solver2.RowExplanation();
            int currI = 0;
            FormatBelowLineSide(ref row, ref currI, varLoc, ansL, true);
            row = row.Put(currI, new Solver.Solver2.NodeCell(SolverParser.MakeNode(ans.Equal)));
            currI++;
            FormatBelowLineSide(ref row, ref currI, varLoc, ansR);
            grid = grid.PutRow((int)Solver.Solver2.GridExplanation.Sections.FinalSol, row);

        }

        /// <summary>
        /// Places each term of one side of the sum at the column of the matching variable, at
        /// "const" for right-side constants, or one column left of the equals sign for left-side
        /// constants. index returns the column after the last term placed.
        /// </summary>
        void FormatBelowLineSide(ref Solver.Solver2.RowExplanation row, ref int index, Dictionary<string, int> varLoc,
                                 CompoundPolyStr ansSide, bool leftSide = false)
        {
            int currI = index;
            int equLoc = -1;
            varLoc.TryGetValue("equal", out equLoc);
            foreach (CompoundExprStr xp in ansSide.getExprAll())
            {
                int ind = -1;
                if (xp.getVar(0) == "")//some constant
                {
                    if (leftSide)
                    {//move over one just to keep it separated from the equals sign
                        varLoc.TryGetValue("equal", out ind);
                        // Moving one column left keeps the constant clear of the equals sign,
                        // except when the recorded column is 0.
                        ind = ind == 0 ? ind : ind - 1;
                    }
                    else
                    {
                        varLoc.TryGetValue("const", out ind);
                    }
                }
                else
                    varLoc.TryGetValue(xp.getVar(0), out ind);
                if (xp.str.StartsWith("+") && xp.id != 0)
                {
                    row = row.Put(currI, new Solver.Solver2.NodeCell(OperatorLiteral.Plus));
                }

                char[] norm = xp.replaceFrontPlus().ToCharArray();
                // A right-side term longer than the gap between the equals column and its target
                // column is shifted right by the overflow. With target 10, equals at 8 and a
                // four-character term, the gap is 2, so the term starts at 12.
                row = row.PutStringsAsNodes(ind + (leftSide ? 0 : (norm.Length > (ind - equLoc) ? norm.Length - (ind - equLoc) : 0)), norm, false);
                currI = ind + 1;
            }

            index = currI;
        }

        /// <summary>
        /// Width of a term's column: getExprWidth, minus one for a first term that starts with a
        /// plus operator, since that term is displayed without the sign.
        /// </summary>
        private int getWidth(CompoundExprStr ex, int id)
        {
            int t = ex.getExprWidth();
            return id != 0 || ex.oper != "+" || !ex.str.StartsWith("+") ? t : (t - 1);
        }

        /// <summary>
        /// Width of the longer of two terms, compared without the leading plus; which equal to 0
        /// with a plus operator drops one for the hidden sign.
        /// </summary>
        private int getMaxWidth(CompoundExprStr ex1, CompoundExprStr ex2, int which)
        {
            int max;

            if (ex1.replaceFrontPlus().Length > ex2.replaceFrontPlus().Length)
            {
                max = ex1.getExprWidth();
                if (which == 0 && ex1.oper == "+") max -= 1;//so there is not an extra space for equations beginning with either a negative or nothing
            }
            else
            {
                max = ex2.getExprWidth();
                if (which == 0 && ex2.oper == "+") max -= 1;
            }

            return max;
        }

        /// <summary>
        /// Builds a padded string for the second equation's side, aligned under the first side's
        /// terms with the same matching rules as FormatAboveLineSide; unmatched terms of the first
        /// side become spaces of their width.
        /// </summary>
        private string FormatEachSideNew(CompoundPolyStr p1, CompoundPolyStr p2)
        {
            string result = "";
            bool started = false;

            int on = 1;
            foreach (CompoundExprStr ex in p1.getExprAll())
            {
                bool found = false;
                foreach (CompoundExprStr subex in p2.getExprAll())
                {
                    if (subex.hasVariable(ex.getVar(0)) || (!ex.hasVariable() && !subex.hasVariable()) || (subex.isZero() && on == p1.getExprAll().Count))
                    {
                        int max = getMaxWidth(ex, subex, ex.id);
                        found = true;
                        if (ex.isNegative && !subex.isNegative && started)
                        {
                            result = result + getSpaces(max - subex.getExprWidth() + 1) + subex.absNoSign();
                        }
                        else if (!started && result != "")
                        {
                            result = result + subex.oper + getSpaces((max - subex.getExprWidth())) + subex.absNoSign();
                        }
                        else
                        {
                            if (subex.isNegative)
                            {
                                result = result + subex.oper + getSpaces((max - subex.getExprWidth())) + subex.absNoSign();
                            }
                            else
                            {
                                result = result + getSpaces((max - subex.getExprWidth() + 1)) + subex.absNoSign();
                            }
                        }
                    }


                }

                if (!found)
                {
                    if(result == "" && ex.oper == "+")
                        result += getSpaces(ex.removeFrontOper().Length);
                    else
                        result += getSpaces(ex.str.Length);
                    
                    started = true;
                }
                on++;
            }

            return result;
        }

        /// <summary>
        /// String-based alignment that pads each term of p2 to the width of the term of p1 with the
        /// same id, widening the term with id maxid to max2 when that is larger.
        /// </summary>
        private string FormatEachSide(CompoundPolyStr p1, CompoundPolyStr p2, int max2, int maxid)
        {
            string result = "";
            foreach (CompoundExprStr ex in p2.getExprAll())
            {
                string removedOper = ex.removeFrontOper();
                int max;

                if (p1.hasVariable(ex.getVar(0)))
                {
                    max = getMaxWidth(ex, p1.getExpr(ex.id), ex.id);
                    if ((max2 > max) && (ex.id == maxid)) max = max2;
                    if (result == "")
                    {
                        if (p1.getExpr(ex.id).isNegative && ex.oper == "+")
                            result = result + getSpaces((max - ex.absNoSign().Length)) + ex.absNoSign();
                        else if (ex.oper == "+")
                            result = result + getSpaces((max - ((ex.getExprWidth()) - 1))) + ex.absNoSign();
                        else
                            result = result + ex.oper + getSpaces((max - (ex.getExprWidth()))) + removedOper;
                    }
                    else
                    {
                        result = result + ex.oper + getSpaces((max - ex.absNoSign().Length - 1)) + ex.absNoSign();
                    }
                }
                else
                {//not has variable
                    int max1 = getMaxWidth(ex, p1.getExpr(ex.id), ex.id);
                    if ((max2 > max1) && (ex.id == maxid)) max1 = max2;
                    if ((p2.numberOfTerms == 1))
                    {
                        result = result + getSpaces((max1 - ex.replaceFrontPlus().Length)) +
                                 ex.replaceFrontPlus();
                    }
                    else
                    {
                        result = result + getSpaces((ex.getExprWidth()));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns num spaces; a zero or negative count gives an empty string.
        /// </summary>
        private string getSpaces(int num)
        {
            string r = "";
            for (int c = 1; c <= num; c++)
            {
                r += " ";
            }

            return r;
        }

        /// <summary>
        /// Returns the variable shared by the two equations only when exactly one is shared; no
        /// shared variable, or two or more, gives an empty string. "x+y=3" and "x+z=4" give x.
        /// </summary>
        private string OneCommonVariable(EquationStr eq1, EquationStr eq2)
        {
            string ret = "";
            foreach (string var in eq1.varList())
            {
                if (eq2.hasVariable(var))
                {
                    if (!string.IsNullOrEmpty(ret))
                    {
                        return "";
                    }

                    ret = var;
                }
            }

            return ret;
        }

        private string IdentifyVarToEliminate()
        {
            //return which variable has coefficients with opposite signs.
            //if none have opposite signs, return the one with the closest value (but not equal)
            //if there are still none found (all pairs are equal), take the values with the smallest sum
            //then pick/divide the larger to the smaller value and set mult to the result.

            EquationStr e1 = CSystemTxt.get_equation(0);
            EquationStr e2 = CSystemTxt.get_equation(1);

            // A single shared variable is the only one that can be eliminated, so it is returned
            // before any coefficient is compared.
            string oneVar = OneCommonVariable(e1, e2);
            if (oneVar != "")
            {
                return oneVar;
            }

            Dictionary<string, KeyValuePair<ValueStr, ValueStr>> results = new Dictionary<string, KeyValuePair<ValueStr, ValueStr>>();
            // results maps each variable to its left-side coefficients in the first and second
            // equations, with 0 where an equation lacks it.
            foreach (string var in e1.VarListNoConstantsA())
            {
                string co = new PolyStr(e1.LeftSide.str).getCoefficientOfTerm(var, 1);
                results.Add(var, new KeyValuePair<ValueStr, ValueStr>(new ValueStr(co), new ValueStr(0)));
            }

            foreach (string var in e2.VarListNoConstantsA())
            {
                string co = new PolyStr(e2.LeftSide.str).getCoefficientOfTerm(var, 1);
                if (!results.ContainsKey(var))
                {
                    results.Add(var, new KeyValuePair<ValueStr, ValueStr>(new ValueStr(0), new ValueStr(co)));
                }
                else
                {
                    ValueStr old = results[var].Key;
                    results[var] = new KeyValuePair<ValueStr, ValueStr>(old, new ValueStr(co));
                }
            }

            KeyValuePair<string, double> cdoAbs = new KeyValuePair<string, double>();
            KeyValuePair<string, double> cdoOppo = new KeyValuePair<string, double>();
            string equal = "";
            string opp = "";
            bool set = false;
            bool setOpp = false;

            foreach (KeyValuePair<string, KeyValuePair<ValueStr, ValueStr>> kvp in results)
            {
                double a = kvp.Value.Key.toDecimal();
                double b = kvp.Value.Value.toDecimal();
                // Variables missing from either equation are ignored.
                if (!a.Equals(0) && !b.Equals(0))
                {
                    // "equal" records the first variable whose coefficients have equal size and
                    // opposite sign, such as 3 and -3; adding the equations cancels it without
                    // scaling.
                    if (Math.Abs(a).Equals(Math.Abs(b)) && Math.Sign(a) != Math.Sign(b) && equal == "")
                    {
                        equal = kvp.Key;
                    }

                    // "opp" records the first variable whose coefficients are identical, such as 2
                    // and 2; scaling one equation by -1 is enough.
                    if (Math.Abs(a).Equals(Math.Abs(b)))
                    {
                        if (Math.Sign(a).Equals(Math.Sign(b)) && opp == "")
                        {
                            opp = kvp.Key;
                        }
                    }
                    // cdoAbs keeps the variable whose larger-over-smaller coefficient ratio is a
                    // whole number, preferring the smallest such ratio. Coefficients 2 and 4 give
                    // 2, while 3 and 5 give 5/3 and are skipped.
                    if (a > b)
                    {
                        if (!set && Math.Abs(a / b) % 1 < double.Epsilon)
                        {
                            cdoAbs = new KeyValuePair<string, double>(kvp.Key, a / b);
                            set = true;
                        }
                        else if (set && a / b < cdoAbs.Value && Math.Abs(a / b) % 1 < double.Epsilon)//largest number that can divide into the other
                        {
                            cdoAbs = new KeyValuePair<string, double>(kvp.Key, a / b);
                        }
                    }
                    else
                    {
                        if (!set && Math.Abs(b / a) % 1 < double.Epsilon)
                        {
                            cdoAbs = new KeyValuePair<string, double>(kvp.Key, b / a);
                            set = true;
                        }
                        else if (set && b / a < cdoAbs.Value && Math.Abs(b / a) % 1 < double.Epsilon)
                        {
                            cdoAbs = new KeyValuePair<string, double>(kvp.Key, b / a);
                        }
                    }

                    // cdoOppo keeps the variable with the smallest sum of coefficient sizes, which
                    // is used when nothing above applies.
                    if (!setOpp)
                    {
                        cdoOppo = new KeyValuePair<string, double>(kvp.Key, Math.Abs(a) + Math.Abs(b));
                        setOpp = true;
                    }
                    else if (Math.Abs(a) + Math.Abs(b) < cdoOppo.Value)
                    {
                        cdoOppo = new KeyValuePair<string, double>(kvp.Key, Math.Abs(a) + Math.Abs(b));
                    }
                }
            }

            // Priority: opposite equal coefficients, then identical ones, then a whole-number
            // ratio, then the smallest sum.
            if ((equal != ""))
                return equal;

            if ((opp != ""))
            {
                return opp;
            }

            if (set)
            {
                return cdoAbs.Key;
            }

            return cdoOppo.Key;
        }

        /// <summary>
        /// Applies RemoveOppAngle to each equation, showing the previous equation's result before
        /// the current one and the remaining equations after it, then reparses the system from the
        /// last step.
        /// </summary>
        public StepHolder RemoveOppAngle()
        {
            StepHolder step = new StepHolder();
            string lastStep = "";
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                step.startPoly = lastStep;
                step.endPoly = CSystemTxt.getRemainingEquations(eq);
                StepHolder lastStepHolder = new EquationOper(eq.str, ProbInfo, "x", false, false, false, false, false, false)
                                                   .RemoveOppAngle();
                step.merge(lastStepHolder);
                // An equation left unchanged is carried forward by its original text.
                lastStep = lastStepHolder.last != "" ? lastStepHolder.last : eq.str;
            }

            if (step.last != "")
            {
                CSystemTxt = new EquationSystemStr(step.last);
            }

            return step;
        }

        /// <summary>
        /// Returns the two quadrants where the trig function has the given sign: "&lt;" means
        /// negative and anything else positive. Sine and cosecant are positive in the first and
        /// second quadrants, and cosine and secant in the first and fourth. The rest, such as
        /// tangent, are positive in the first and third.
        /// </summary>
        public List<string> GetQuadrant(TrigTermStr tt, string valu, string equal)
        {
            string sign1;
            string sign2;
            if (tt.isSin() || tt.isCsc())
            {
                if (equal == "<")
                {
                    sign1 = "third";
                    sign2 = "fourth";
                }
                else
                {
                    sign1 = "first";
                    sign2 = "second";
                }

            }
            else if (tt.isCos() || tt.isSec())
            {
                if (equal == "<")
                {
                    sign1 = "second";
                    sign2 = "third";
                }
                else
                {
                    sign1 = "first";
                    sign2 = "fourth";
                }
            }
            else
            {
                if (equal == "<")
                {
                    sign1 = "second";
                    sign2 = "fourth";
                }
                else
                {
                    sign1 = "first";
                    sign2 = "third";
                }
            }

            return new List<string> { sign1, sign2 };
        }

        /// <summary>
        /// Finds the values of trig functions. With one sign condition and one equation, it narrows
        /// the angle to a quadrant and passes that to OtherTrigs. Otherwise each given value is
        /// read as a ratio of right-triangle sides, and the missing functions are found: by
        /// identities when idenOnly is true, and from the three sides when it is false.
        /// </summary>
        public StepHolder OtherTrig(bool idenOnly)
        {
            StepHolder tmp = new StepHolder();
            bool has3 = false;
            int eqsNo = -1;
            EquationStr tt = new EquationStr("");

            string equation = "";
            tmp.merge(RemoveOppAngle());
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                // has3 marks input outside both forms: a left side that is not a single trig term,
                // or a sign condition whose right side is not zero.
                if (!eq.LeftSide.hasTrig || eq.LeftSide.numberOfTerms != 1)
                {
                    has3 = true;
                }

                // A relation other than "=" is the sign condition; the last equation with "=" is
                // the value equation.
                if (eq.Equal != "=")
                {
                    eqsNo = eq.id;
                    tt = new EquationStr(eq.str);
                    if (!(eq.RightSide.isZero()))
                    {
                        has3 = true;
                    }
                }
                else
                {
                    equation = eq.str;

                }
            }

            string opp = "";
            string adj = "";
            string hyp = "";
            string equal;
            string val = "";
            string other = "";
            string eqToShow = "";
            string funcName = "";
            Hashtable results = new Hashtable();
            bool setSin = false;
            bool setCos = false;
            bool setTan = false;
            bool setCot = false;
            bool setSec = false;
            bool setCsc = false;
            if ((eqsNo >= 0) && (!has3))
            {
                TrigTermStr tmp1 = new TrigTermStr(tt.LeftSide.str);
                List<string> signs = GetQuadrant(tmp1, tt.RightSide.str, tt.Equal);

                EquationStr eq = new EquationStr(equation);

                TrigTermStr tmp2 = new TrigTermStr(eq.LeftSide.str);
                // The sign of the value equation's right side decides which quadrants that
                // equation allows.
                string sign = eq.RightSide.getExpr(0).isNegative ? "<" : ">";
                List<string> signs2 = GetQuadrant(tmp2, eq.RightSide.str, sign);

                if (tt.Equal == "<")
                {
                    eqToShow = "The #" + tmp1.type + "# function is negative in the #" + signs[0] + "# " + "and #" + signs[1] + "# quadrants.";
                }
                else
                {
                    eqToShow = "The #" + tmp1.type + "# function is positive in the #" + signs[0] + "# " + "and #" + signs[1] + "# quadrants.";
                }

                if (sign == "<")
                {
                    eqToShow = eqToShow + "  The #" + tmp2.type + "# function is negative in the #" + signs2[0] + "# " + "and #" + signs2[1] + "# quadrants.";
                }
                else
                {
                    eqToShow = eqToShow + "  The #" + tmp2.type + "# function is positive in the #" + signs2[0] + "# " + "and #" + signs2[1] + "# quadrants.";
                }

                bool foundQua = false;
                string correctSign = "";
                // The first quadrant common to both lists is kept. sin(x)=3/5 allows the first and
                // second quadrants and cos(x)<0 the second and third, so the second is chosen and
                // OtherTrigs receives its first letter.
                foreach (string quad in signs)
                {
                    if (signs2.Any(quad2 => quad == quad2))
                    {
                        eqToShow = eqToShow + "  The set of solutions for #" + tmp1.inside.str + "# are limited to the #" + quad + " quadrant# since that is the only quadrant found in both sets.";
                        foundQua = true;
                        correctSign = quad;
                    }

                    if (foundQua)
                    {
                        break;
                    }
                }

                string tt2 = "Solution is in " + correctSign + " quadrant.";

                tmp.add(tt2, eqToShow);
                tmp.merge(new EquationOper(equation, ProbInfo, "x", false, false, false, false, false, false).OtherTrigs(Convert.ToString(correctSign[0])));
            }
            else if (!has3)
            {
                foreach (EquationStr eq in CSystemTxt.getAllEq())
                {
                    if (!eq.hasVariable()) continue;
                    TrigTermStr tmp2 = new TrigTermStr(eq.LeftSide.str);
                    string shown = "";
                    string numerator = "";
                    string denominator = "";
                    val = eq.getVar(0);
                    // A single-term right side is split into numerator and denominator, with a
                    // denominator of 1 for a whole value.
                    if (eq.RightSide.numberOfTerms == 1)
                    {
                        if (eq.RightSide.hasFraction)
                        {
                            numerator = eq.RightSide.getExpr(0).numerator.replaceFrontPlus();
                            denominator = eq.RightSide.getExpr(0).denominator.replaceFrontPlus();
                        }
                        else
                        {
                            numerator = eq.RightSide.getExpr(0).numerator.replaceFrontPlus();
                            denominator = "1";
                        }
                    }

                    // Only a function of the bare variable is mapped to triangle sides. Sine gives
                    // opposite over hypotenuse, cosine adjacent over hypotenuse and tangent
                    // opposite over adjacent, while the reciprocal functions give the inverted
                    // ratios.
                    if (tmp2.inside.replaceFrontPlus() == tmp2.getVar(0))
                    {
                        if (tmp2.isSin())
                        {
                            opp = numerator;
                            hyp = denominator;
                            other = "@sin(" + val + ")&";
                            shown = "@sin(" + val + ")&=opp/hyp";
                            setSin = true;
                            funcName = "sin";
                        }
                        else if (tmp2.isCos())
                        {
                            adj = numerator;
                            hyp = denominator;
                            other = "@cos(" + val + ")&";
                            shown = "@cos(" + val + ")&=adj/hyp";
                            setCos = true;
                            funcName = "cos";
                        }
                        else if (tmp2.isTan())
                        {
                            opp = numerator;
                            adj = denominator;
                            other = "@tan(" + val + ")&";
                            shown = "@tan(" + val + ")&=opp/adj";
                            setTan = true;
                            funcName = "tan";
                        }
                        else if (tmp2.isCot())
                        {
                            adj = numerator;
                            opp = denominator;
                            other = "@cot(" + val + ")&";
                            shown = "@cot(" + val + ")&=1/@tan(" + val + ")&=adj/opp";
                            setCot = true;
                            funcName = "cot";
                        }
                        else if (tmp2.isSec())
                        {
                            hyp = numerator;
                            adj = denominator;
                            other = "@sec(" + val + ")&";
                            shown = "@sec(" + val + ")&=1/@cos(" + val + ")&=hyp/adj";
                            setSec = true;
                            funcName = "sec";
                        }
                        else if (tmp2.isCsc())
                        {
                            other = "@csc(" + val + ")&";
                            shown = "@csc(" + val + ")&=1/@sin(" + val + ")&=hyp/opp";
                            hyp = numerator;
                            opp = denominator;
                            setCsc = true;
                            funcName = "csc";
                        }

                        // results stores each known function by name as its simplified fraction,
                        // for the identity and summary steps below.
                        results[funcName] = numerator + "/" + denominator;
                        StepHolder setAns = new PolyOper(Convert.ToString(results[funcName]), ProbInfo).simplify(false);
                        if (setAns.last != "")
                        {
                            results[funcName] = setAns.last;
                        }

                        other = other + "=" + numerator + "/" + denominator;
                        shown = shown + "=" + numerator + "/" + denominator;

                        if (!has3)
                        {
                            if (!idenOnly)
                            {
                                eqToShow = "Identify the known sides of the triangle using #" + other + "#.";
                                tmp.add(shown, eqToShow);
                            }
                        }
                        else
                        {
                            equal = "Invalid Values";
                            tmp.add(equal, "The given values #" + CSystemTxt.str + "# do not produce a valid set of values.  The values contradict each other therefore the values of the other functions cannot be found.");
                        }
                    }
                }
                if (!has3)
                {
                    string original = null;
                    string oppNum = opp;
                    string adjNum = adj;
                    string hypNum = hyp;
                    if (idenOnly)
                    {//finding the values
                        // Each pass fills at most one missing function from those already known,
                        // so twenty passes let the six functions be derived one from another; a
                        // pass with nothing left to do adds no step.
                        for (int i = 1; i <= 20; i++)
                        {
                            equal = "";
                            string usedE = "";
                            // Because & binds tighter than |, sine is derived from cosecant alone,
                            // or from cosine together with tangent.
                            if (!setSin && (setCsc | setCos & setTan))
                            {
                                original = "sin";
                                setSin = true;
                                if (setCsc)
                                {
                                    tmp.startPoly = "@sin(" + val + ")&=1/@csc(" + val + ")&=";
                                    equal = "1/(" + Convert.ToString(results["csc"]) + ")";
                                    usedE = "1/@csc(" + val + ")&";
                                }
                                else if (setCos && setTan)
                                {
                                    tmp.startPoly = "@sin(" + val + ")&=@tan(" + val + ")&*@cos(" + val + ")&=";
                                    equal = (Convert.ToString(results["tan"])) + "*" + (Convert.ToString(results["cos"]));
                                    usedE = "@tan(" + val + ")&=@sin(" + val + ")&/@cos(" + val + ")& so @sin(" + val + ")&=@tan(" + val + ")&*@cos(" + val + ")&";
                                }
                            }
                            else if (!setCos && (setSec | (setSin && setTan)))
                            {
                                original = "cos";
                                setCos = true;
                                if (setSec)
                                {
                                    tmp.startPoly = "@cos(" + val + ")&=1/@sec(" + val + ")&=";
                                    equal = "1/(" + Convert.ToString(results["sec"]) + ")";
                                    usedE = "1/@sec(" + val + ")&";
                                }
                                else if (setSin && setTan)
                                {
                                    tmp.startPoly = "@cos(" + val + ")&=@sin(" + val + ")&/@tan(" + val + ")&=";
                                    equal = "(" + (Convert.ToString(results["sin"])) + ")/(" + (Convert.ToString(results["tan"])) + ")";
                                    usedE = "@tan(" + val + ")&=@sin(" + val + ")&/@cos(" + val + ")& so @cos(" + val + ")&=@sin(" + val + ")&/@tan(" + val + ")&";
                                }
                            }
                            else if (!setTan && (setCot | setSin & setCos))
                            {
                                // Same precedence as for sine: tangent comes from cotangent alone,
                                // or from sine together with cosine.
                                setTan = true;
                                original = "tan";
                                if (setCot)
                                {
                                    tmp.startPoly = "@tan(" + val + ")&=1/@cot(" + val + ")&=";
                                    equal = "1/(" + Convert.ToString(results["cot"]) + ")";
                                    usedE = "1/@cot(" + val + ")&";
                                }
                                else if (setSin && setCos)
                                {
                                    tmp.startPoly = "@tan(" + val + ")&=@sin(" + val + ")&/@cos(" + val + ")&=";
                                    equal = "(" + (Convert.ToString(results["sin"])) + ")/(" + (Convert.ToString(results["cos"])) + ")";
                                    usedE = "@tan(" + val + ")&=@sin(" + val + ")&/@cos(" + val + ")&";
                                }
                            }
                            else if (!setCot && (setTan | (setSin && setCos)))
                            {
                                setCot = true;
                                original = "cot";
                                if (setTan)
                                {
                                    tmp.startPoly = "@cot(" + val + ")&=1/@tan(" + val + ")&=";
                                    equal = "1/(" + (Convert.ToString(results["tan"])) + ")";
                                    usedE = "1/@tan(" + val + ")&";
                                }
                                else if (setSin && setCos)
                                {
                                    tmp.startPoly = "@cot(" + val + ")&=@cos(" + val + ")&/@sin(" + val + ")&=";
                                    equal = "(" + (Convert.ToString(results["sin"])) + ")/(" + (Convert.ToString(results["cos"])) + ")";
                                    usedE = "@cot(" + val + ")&=@cos(" + val + ")&/@sin(" + val + ")&";
                                }

                            }
                            else if (!setSec && setCos)
                            {
                                original = "sec";
                                setSec = true;
                                if (setCos)
                                {
                                    tmp.startPoly = "@sec(" + val + ")&=1/@cos(" + val + ")&=";
                                    equal = "1/(" + Convert.ToString(results["cos"]) + ")";
                                    usedE = "1/@cos(" + val + ")&";
                                }
                            }
                            else if (!setCsc && setSin)
                            {
                                original = "csc";
                                setCsc = true;
                                if (setSin)
                                {
                                    tmp.startPoly = "@csc(" + val + ")&=1/@sin(" + val + ")&=";
                                    equal = "1/(" + Convert.ToString(results["sin"]) + ")";
                                    usedE = "1/@sin(" + val + ")&";
                                }
                            }

                            if (equal != "")
                            {
                                other = "To find the value of #@" + original + "(" + val + ")&#, use the fact that #" + usedE + "# then substitute in the known values.";

                                tmp.add(equal, other);
                                StepReplacer sr = new StepReplacer(true, false, "", false, false);
                                // The replacer hides parts of the expression from the simplifier,
                                // and its recorded placeholders are swapped back into every step
                                // afterwards.
                                StepHolder fin = new PolyOper(sr.replaceOutExpr(new PolyStr(equal)), ProbInfo).simplify(false);
                                foreach (string s in sr.used)
                                {
                                    fin.replaceVarWithValue(s, sr.get_val(s));
                                }

                                results[original] = equal;
                                if (fin.last != "")
                                {
                                    fin.CreateMoreSteps("Simplify the result.");

                                    fin.CreateMoreSteps("Simplify the result.");
                                    tmp.merge(fin);
                                    results[original] = fin.last;
                                }

                                // A derived sine or cosine outside -1 to 1 ends the method with a
                                // message, so a sine of 5/3, about 1.67, is rejected.
                                if ((original == "cos") | (original == "sin"))
                                {
                                    if (float.Parse(new ExprStr(Convert.ToString(results[original])).toDecimalStr()) > 1 || float.Parse(new ExprStr(Convert.ToString(results[original])).toDecimalStr()) < -1)
                                    {
                                        tmp.startPoly = "";
                                        tmp.add("The initial function values are invalid.", "The value of the sine and cosine function must be between -1 and 1.  Since this problem does not meet those requirements, the initial values provided do not create a valid set of functions.");
                                        return tmp;
                                    }
                                }
                            }
                        }
                    }
                    else if (!(opp == "" | hyp == "" | adj == ""))
                    {//if the angle is missing
                        // Without the identity flag, all three sides must be known. The six
                        // functions are then computed in the fixed order sin, cos, tan, sec, cot,
                        // csc, one per pass.
                        for (int i = 1; i <= 6; i++)
                        {
                            equal = "";
                            if (!(setSin))
                            {
                                tmp.startPoly = "@sin(" + val + ")&=opp/hyp=";
                                equal = oppNum + "/" + hypNum;//this is in order to prevent long decimals, gets exact fractions instead
                                setSin = true;
                                original = "sin";
                                other = "Use #hyp=" + hyp + "# and #opp=" + opp + "# to find the value of the sine function.";
                            }
                            else if (!(setCos))
                            {
                                tmp.startPoly = "@cos(" + val + ")&=adj/hyp=";
                                setCos = true;
                                equal = adjNum + "/" + hypNum;
                                original = "cos";
                                other = "Use #hyp=" + hyp + "# and #adj=" + adj + "# to find the value of the cosine function.";
                            }
                            else if (!(setTan))
                            {
                                tmp.startPoly = "@tan(" + val + ")&=opp/adj=";
                                setTan = true;
                                equal = oppNum + "/" + adjNum;
                                original = "tan";
                                other = "Use #opp=" + opp + "# and #adj=" + adj + "# to find the value of the tangent function.";
                            }
                            else if (!(setSec))
                            {
                                tmp.startPoly = "@sec(" + val + ")&=1/@cos(" + val + ")&=hyp/adj=";
                                equal = hypNum + "/" + adjNum;
                                setSec = true;
                                original = "sec";
                                other = "Use #hyp=" + hyp + "# and #adj=" + adj + "# to find the value of the secant function.";
                            }
                            else if (!(setCot))
                            {
                                tmp.startPoly = "@cot(" + val + ")&=1/@tan(" + val + ")&=adj/opp=";
                                equal = adjNum + "/" + oppNum;
                                original = "cot";
                                other = "Use #opp=" + opp + "# and #adj=" + adj + "# to find the value of the cotangent function.";
                                setCot = true;
                            }
                            else if (!(setCsc))
                            {
                                tmp.startPoly = "@csc(" + val + ")&=1/@sin(" + val + ")&=hyp/opp=";
                                equal = hypNum + "/" + oppNum;
                                original = "csc";
                                other = "Use #opp=" + opp + "# and #adj=" + adj + "# to find the value of the cosecant function.";
                                setCsc = true;
                            }

                            if (equal != "")
                            {
                                results[original] = equal;

                                tmp.add(equal, other);
                                StepReplacer sr = new StepReplacer(true, false, "", false, false);
                                StepHolder fin = new PolyOper(sr.replaceOutExpr(new PolyStr(equal)), ProbInfo).simplify(false);
                                foreach (string s in sr.used)
                                {
                                    fin.replaceVarWithValue(s, sr.get_val(s));
                                }

                                fin.CreateMoreSteps("Simplify the result.");
                                tmp.merge(fin);
                                if (fin.last != "")
                                {
                                    results[original] = fin.last;
                                }

                                if ((original == "cos") | (original == "sin"))
                                {
                                    if (float.Parse(new ExprStr(Convert.ToString(results[original])).convertToDec().str) > 1 || float.Parse((new ExprStr(Convert.ToString(results[original])).convertToDec().str)) < -1)
                                    {
                                        tmp.startPoly = "";
                                        tmp.add("The initial function values are invalid.", "The value of the sine and cosine function must be between -1 and 1.  Since this problem does not meet those requirements, the initial values provided do not create a valid set of functions.");
                                        return tmp;
                                    }
                                }
                            }
                        }
                    }
                }

                // The summary lists all six functions. A function that was never stored reads as
                // an empty string, since Convert.ToString of a missing Hashtable entry (null)
                // returns "".
                if (tmp.stepCount > 3)
                {
                    tmp.startPoly = "";
                    tmp.Add(new ProbStep{new Explanation("The trig functions found are as follows:"), 
                               new Explanation("{0}", "@sin(" + val + ")&=" + Convert.ToString(results["sin"])),
                               new Explanation("{0}", "@cos(" + val + ")&=" + Convert.ToString(results["cos"])),
                               new Explanation("{0}", "@tan(" + val + ")&=" + Convert.ToString(results["tan"])),
                               new Explanation("{0}", "@cot(" + val + ")&=" + Convert.ToString(results["cot"])),
                               new Explanation("{0}", "@sec(" + val + ")&=" + Convert.ToString(results["sec"])),
                               new Explanation("{0}", "@csc(" + val + ")&=" + Convert.ToString(results["csc"]))});
                }
            }

            return tmp;
        }

        /// <summary>
        /// Solves every equation of a snapshot for var and writes each changed one back by id, so
        /// results with comma-separated roots are stored in the system too.
        /// </summary>
        public StepHolder SolveEach(string var)
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, var).Solve();
                tmp.startPoly = CSystemTxt.getPrecedingEquations(eq, true);
                tmp.endPoly = CSystemTxt.getRemainingEquations(eq, true);
                tmp.merge(s);
                if (s.last != "")
                {
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Default form, which solves each equation for y.
        /// </summary>
        public StepHolder SolveEach()
        {
            return SolveEach("y");
        }

        /// <summary>
        /// Solves only the equation whose id is which; a result marked no solution is shown but
        /// does not replace the equation.
        /// </summary>
        public StepHolder SolveEach(string var, int which)
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                if (eq.id != which) continue;
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, var).Solve();
                tmp.startPoly = CSystemTxt.getPrecedingEquations(eq, true);
                tmp.endPoly = CSystemTxt.getRemainingEquations(eq, true);
                tmp.merge(s);
                if (s.last != "" && !s.noSolution)
                {
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Simplifies only the right side of each equation, keeping the left side and relation in
        /// both the shown step and the stored equation.
        /// </summary>
        public StepHolder EvaluateFuncs()
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                PolyOper s = new PolyOper(eq.RightSide.str, ProbInfo);
                StepHolder sTmp = s.simplify(false);
                if (sTmp.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq, true) + eq.LeftSide.str + eq.Equal;
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq, true);
                    tmp.merge(sTmp);
                    CSystemTxt.set_equation(eq.id, new EquationStr(eq.LeftSide.str + eq.Equal + sTmp.last));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Simplifies each equation in place, with ForceArrange controlling whether terms are
        /// rearranged.
        /// </summary>
        internal StepHolder SimplifyEach()
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").Simplify(false, true, ForceArrange);
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq, true);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq, true);
                    tmp.merge(s);
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Sorts each left side alphabetically, holding the relation and right side in endPoly so
        /// the steps show whole equations.
        /// </summary>
        private StepHolder ArrangeAlphaEach()
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr tmpStr = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpStr.getAllEq())
            {
                StepHolder s = new StepHolder();
                s.endPoly = eq.Equal + eq.RightSide.str;
                s.merge(new SimplePolyOper(eq.LeftSide.str, ProbInfo, false, false, false, false, false, true).ArrangePoly(true));
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq, true);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq, true);
                    tmp.merge(s);
                    CSystemTxt.set_equation(eq.id, new EquationStr(s.last));
                }
            }

            return tmp;
        }

        /// <summary>
        /// Divides every term of each equation by div and replaces that equation's text inside the
        /// system text, rather than writing the equation back by id.
        /// </summary>
        private StepHolder DivideEach(CompoundExprStr div)
        {
            StepHolder tmp = new StepHolder();
            EquationSystemStr cSysTxt = new EquationSystemStr(CSystemTxt.str);

            foreach (EquationStr eq in cSysTxt.getAllEq())
            {
                StepHolder s = new EquationOperCore(eq.str, ProbInfo, "").DivideEachTerm(div, "");
                if (s.last != "")
                {
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq, true);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq, true);
                    tmp.merge(s);
                    CSystemTxt = new EquationSystemStr(CSystemTxt.str.Replace(eq.str, s.last));
                }
            }

            return tmp;

        }

        /// <summary>
        /// When two equations share a side that contains a variable, their other sides are set
        /// equal and solved: y=2x+1 and y=x+3 give 2x+1=x+3 and x=2. The system is then replaced by
        /// the last step.
        /// </summary>
        private StepHolder CheckForBothEqualToSame()
        {
            StepHolder temp = new StepHolder();
            if (CSystemTxt.equationcount == 2)
            {
                EquationStr eq1 = CSystemTxt.get_equation(0);
                EquationStr eq2 = CSystemTxt.get_equation(1);
                string eqsum = "";
                // Sides are compared as text in the order left-left, left-right, right-left,
                // right-right, and the first match wins.
                if (eq1.LeftSide.str == eq2.LeftSide.str && eq1.LeftSide.hasVariable())
                {
                    eqsum = eq1.RightSide.str + "=" + eq2.RightSide.str;
                }
                else if (eq1.LeftSide.str == eq2.RightSide.str && eq1.LeftSide.hasVariable())
                {
                    eqsum = eq1.RightSide.str + "=" + eq2.LeftSide.str;
                }
                else if (eq1.RightSide.str == eq2.LeftSide.str && eq1.RightSide.hasVariable())
                {
                    eqsum = eq1.LeftSide.str + "=" + eq2.RightSide.str;
                }
                else if (eq1.RightSide.str == eq2.RightSide.str && eq1.RightSide.hasVariable())
                {
                    eqsum = eq1.LeftSide.str + "=" + eq2.LeftSide.str;
                }

                if (eqsum != "")
                {
                    temp.add(eqsum, "Eliminate the equal sides of each equation and combine.");
                    temp.endPoly = CSystemTxt.getRemainingEquations(eq1);
                    temp.merge(new EquationOperCore(eqsum, ProbInfo, new EquationStr(eqsum).getVar(0), eqsum).Solve());
                    CSystemTxt = new EquationSystemStr(temp.last);
                }
            }

            return temp;
        }

        /// <summary>
        /// Solves the simplest unsolved equation and marks it solved. Unless SubstitutionTopicOnly
        /// is set, it also adds a packed step holding the step, the variable, the system and the
        /// solved equation, which SolveSubstitution splits.
        /// </summary>
        private StepHolder SolveSimplest(bool SubstitutionTopicOnly, int forceId = -1, string forceVar = "")
        {
            StepHolder tmp = new StepHolder();
            List<EquationStr> listOfSameEqsCount = new List<EquationStr>();
            int whichEqToSolve = 0;
            string firstVar = "";
            int orderEq = 0;
            string orderEqVar = "";
            if (tmp.problemComplete)
            {
                return tmp;
            }

            tmp.merge(SimplifyEach());

            EquationSystemStr TmpSt = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr x in CSystemTxt.getAllEq())
            {
                // Variable counts are taken on copies moved to one side and set equal to zero,
                // keeping the original ids; the system itself is not changed by this.
                StepHolder tSh = new EquationOperCore(x.str, ProbInfo, "").SetEqualToZero();
                if (tSh.last != "")
                {
                    EquationStr e = new EquationStr(tSh.last);
                    e.id = x.id;
                    TmpSt.set_equation(x.id, e);
                }
            }

            int minVars = 99;



            foreach (EquationStr x in TmpSt.getAllEq())
            {
                // The unsolved equation with the fewest variables is chosen, and an equation with
                // an exponent counts as the square of its variable count. x^2^+y=5 listed before
                // x+y+z=3 sets the minimum to 4, so the later three-variable equation replaces it.
                if ((x.varList().Count < minVars) & !CSystemTxt.get_solved(x.id))
                {
                    minVars = x.varList().Count;
                    if (x.hasExponent())
                    {
                        minVars = Convert.ToInt32(Math.Pow(minVars, 2));
                    }

                    listOfSameEqsCount.Clear();
                    listOfSameEqsCount.Add(x);
                    firstVar = x.hasVariable() ? x.getVar(0) : "";
                    whichEqToSolve = x.id;
                }
                else if ((x.varList().Count == minVars) & !CSystemTxt.get_solved(x.id))
                {
                    listOfSameEqsCount.Add(x);
                }

            }

            bool foundFirstVar = false;
            bool foundOrder = false;
            // Among equations tied on the count, one with a simple squared variable is remembered
            // for the squared path.
            foreach (EquationStr eq in listOfSameEqsCount)
            {
                if (eq.order > 1)
                {
                    foreach (CompoundExprStr expr in eq.LeftSide.getExprAll())
                    {
                        if (expr.isSimpleSquaredVarOnly())
                        {
                            orderEqVar = expr.getVar(0);
                            orderEq = eq.id;
                            foundOrder = true;
                            break;
                        }
                    }

                    if (foundOrder)
                    {
                        break;
                    }

                    foreach (CompoundExprStr expr in eq.RightSide.getExprAll())
                    {
                        if (expr.isSimpleSquaredVarOnly())
                        {
                            orderEqVar = expr.getVar(0);
                            orderEq = eq.id;
                            foundOrder = true;
                            break;
                        }
                    }

                    if (!foundOrder)
                    {//just an extra check to ensure it doesnt skip the next loop of checks.
                        continue;
                    }

                    break; //it found a order=2 with a squared var on right/left side
                }

                // The first left-side term decides: the equation is chosen even if that term has a
                // coefficient, and firstVar changes only when the term is a bare variable.
                foreach (CompoundExprStr expr in eq.LeftSide.getExprAll())
                {

                    if (expr.isSimpleVarOnly())
                    {
                        firstVar = expr.getVar(0);//doesn't want 2y forces y
                    }

                    whichEqToSolve = eq.id;
                    foundFirstVar = true;
                    break; //it broke because first var was found
                }

                if (foundFirstVar)
                {
                    break;
                }

                foreach (CompoundExprStr expr in eq.RightSide.getExprAll())
                {
                    if (expr.isSimpleVarOnly())
                    {
                        firstVar = expr.getVar(0);
                        whichEqToSolve = eq.id;
                        foundFirstVar = true;
                        break; //it broke because first var was found
                    }
                }

                if (foundFirstVar)
                {
                    break;
                }
            }

            // A caller-supplied id and variable override the choice.
            if ((forceId != -1) && (forceVar != ""))
            {
                firstVar = forceVar;
                whichEqToSolve = forceId;
            }

            tmp.startPoly = CSystemTxt.getPrecedingEquations(whichEqToSolve, true);
            tmp.endPoly = CSystemTxt.getRemainingEquations(whichEqToSolve, true);
            StepHolder returnStep;

            // Squared path: the equation is rearranged around the squared variable.
            if (!foundFirstVar & foundOrder)
            {
                whichEqToSolve = orderEq;
                returnStep = new EquationOperCore(CSystemTxt.get_equation(whichEqToSolve).str, ProbInfo, orderEqVar, false, false, false, false, false, false).MoveSides();
                // A rearrangement that leaves more than one term on the left is replaced by a full
                // solve for firstVar.
                if (returnStep.equation().LeftSide.numberOfTerms != 1)
                {
                    returnStep = new EquationOperCore(CSystemTxt.get_equation(whichEqToSolve).str, ProbInfo, firstVar).Solve();
                }
            }
            else
            {
                // An always-true equation is not solved; an empty holder leaves it unchanged.
                returnStep = CSystemTxt.get_equation(whichEqToSolve).AlwaysTrue() ? new StepHolder() : new EquationOperCore(CSystemTxt.get_equation(whichEqToSolve).str, ProbInfo, firstVar).Solve();
            }

            EquationStr left;
            if (returnStep.last != "")
            {
                tmp.merge(returnStep);
                left = new EquationStr(returnStep.last);
                // The solved form replaces the equation, so later substitutions read its right
                // side.
                CSystemTxt.set_equation(whichEqToSolve, left);
            }
            else
            {
                left = new EquationStr(CSystemTxt.get_equation(whichEqToSolve).str);
            }

            // Marking the equation solved keeps later calls in the same substitution run from
            // choosing it again.
            CSystemTxt.set_solved(whichEqToSolve, true);
            EquationSystemStr temp = new EquationSystemStr(CSystemTxt.str);
            // When the rewritten text parses into more equations than before, as a solution with
            // several comma-separated values can, the method returns without the packed step.
            if (temp.getAllEq().Count > CSystemTxt.getAllEq().Count)
            {
                return tmp;
            }

            if (!SubstitutionTopicOnly)
            {
                tmp.merge(solveSimplestPassFinalValues(tmp.last, firstVar, temp, left));
            }

            return tmp;
        }

        /// <summary>
        /// Joins the four values with '?' into one step text, which SolveSubstitution reads back by
        /// index, so none of the parts may contain '?'. The system is written through its string
        /// conversion.
        /// </summary>
        public StepHolder solveSimplestPassFinalValues(string step, string firstVar, EquationSystemStr tmpSystem, EquationStr solvedEq)
        {
            StepHolder rv = new StepHolder();
            rv.add(step + '?' + firstVar + '?' + tmpSystem + '?' + solvedEq, "");
            return rv;
        }

        /// <summary>
        /// Substitutes the solution for firstVar into the other equations of tmpSystem and writes
        /// each result back into CSystemTxt by id. It then simplifies when the value is free of
        /// variables, and shows the system without its always-true equations.
        /// </summary>
        public StepHolder simplest(string firstVar, EquationSystemStr tmpSystem, EquationStr solvedEq)
        {
            StepHolder tmp = new StepHolder();
            foreach (EquationStr x in tmpSystem.getAllEq().ToList())
            {
                // Solved equations are skipped unless their right side still mentions firstVar; a
                // solved equation whose text contains "Always" or "No" substitutes nothing.
                if (CSystemTxt.get_solved(x.id) && !x.RightSide.str.Contains(firstVar)) continue;
                if (solvedEq.str.Contains("Always") || solvedEq.str.Contains("No")) continue;
                string stepT = x.Substitute(firstVar, solvedEq.RightSide.str, true);

                tmp.startPoly = CSystemTxt.getPrecedingEquations(x.id, false);
                tmp.endPoly = CSystemTxt.getRemainingEquations(x.id, false);
                tmp.add(stepT, "Replace all occurrences of #" + firstVar + "# with the solution found by solving the last equation for #" + firstVar + "#.  In this case, the value substituted is #" + solvedEq.RightSide.str + "#.");

                // The shown step keeps the highlight markup from Substitute; the stored equation
                // has it removed.
                CSystemTxt.set_equation(x.id, new EquationStr(stepT.Replace("<C><I>-16572022<i>", "").Replace("<c>", "")));
            }

            StepHolder holder = new StepHolder();
            if (!tmp.problemComplete)
                holder.CreateMoreSteps("Since the equation was solved for #" + firstVar + "#, replace all occurrences of " +
                                  "#" + firstVar + "# in the other equations with the solution (#" + solvedEq.RightSide.str + "#).");
            else
            {
                return tmp;
            }
            tmp.startPoly = "";
            tmp.endPoly = "";
            // Simplification runs only when the substituted value has no variables.
            if (!solvedEq.RightSide.hasVariableNoConst)
                holder.merge(SimplifyEach(), "Simplify.");
            string remaining = "";
            bool foundAl = false;
            foreach (EquationStr x in tmpSystem.getAllEq())
            {
                if (!x.AlwaysTrue())
                {
                    remaining = remaining + x.str + "_";
                }
                else
                {
                    foundAl = true;
                }
            }

            // The reduced system, joined with underscores, is only shown; CSystemTxt keeps any
            // always-true equations.
            if (foundAl)
            {
                remaining = remaining.TrimEnd("_".ToCharArray());
                EquationSystemStr reducedSystem = new EquationSystemStr(remaining);
                holder.add(reducedSystem.str, "Remove any equations from the system that are always true.");
            }
            tmp.merge(holder);
            return tmp;
        }

        /// <summary>
        /// Builds a parametric solution for a system with more unknowns than equations. One
        /// single-variable equation is substituted, enough free variables are picked, and the rest
        /// are solved in terms of them. The results are back-substituted and the system reduced;
        /// variables in cantBeArb are not chosen as free.
        /// </summary>
        public StepHolder SolveArbitrary(Collection<string> cantBeArb)
        {
            StepHolder tmp = new StepHolder();
            // Only the first single-variable equation is solved and substituted into the others
            // before the loop breaks.
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                if (eq.variableCount != 1) continue;
                tmp.merge(new EquationOperCore(eq.str, ProbInfo, eq.getVar(0)).Solve());
                EquationStr solved = new EquationStr(tmp.lastOrOriginal(eq.str));
                CSystemTxt.set_equation(eq.id, solved);
                EquationSystemStr tmpSys = new EquationSystemStr(CSystemTxt.str);
                foreach (EquationStr seq in CSystemTxt.getAllEq())
                {
                    if (seq.id == eq.id) continue;
                    string subbed = seq.Substitute(eq.getVar(0), solved.RightSide.str);
                    tmpSys.set_equation(seq.id, new EquationStr(subbed));
                }

                // The system is rebuilt from the substituted text before variables are counted.
                CSystemTxt = new EquationSystemStr(tmpSys.str);
                break;
            }


            Collection<string> vars = new Collection<string>();
            SortedList<string, int> tmpCounter = new SortedList<string, int>();
            EquationStr longestEq = new EquationStr("");
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                if (eq.str.Length > longestEq.str.Length)
                {
                    longestEq = new EquationStr(eq.str);
                }

                foreach (string var in eq.varList())
                {
                    if (eq.get_equationComplete(var)) continue;
                    // Occurrences count 1 in an equation already solved for some variable and 2
                    // otherwise, so variables in unsolved equations rank higher as free-variable
                    // candidates.
                    int valueAdd = eq.EquationComplete ? 1 : 2;
                    if (tmpCounter.ContainsKey(var))
                    {
                        tmpCounter[var] += valueAdd;
                    }
                    else
                    {
                        tmpCounter.Add(var, valueAdd);
                    }
                }
            }


            Collection<string> vars2 = new Collection<string>();
            foreach (string var in CSystemTxt.uniqueVariables())
            {
                // Variables found in exactly one equation are natural free choices; when there are
                // several, only the first is taken.
                if (CSystemTxt.getAllEq().Count(eq => eq.hasVariable(var)) == 1)
                {
                    vars2.Add(var);
                }
            }

            if (vars2.Count > 1)
                vars.Add(vars2[0]);//take only one of these this way there weren't duplicates

            // The number of free variables is unknowns minus equations, so 3 unknowns in 2
            // equations gives 1.
            int totalArb = CSystemTxt.uniqueVariables().Count - CSystemTxt.equationcount;

            foreach (KeyValuePair<string, int> ano in tmpCounter.OrderByDescending(kvp => kvp.Value))
            {
                // Candidates are taken by descending count and must occur in the longest equation.
                if (!(cantBeArb.Contains(ano.Key)) && longestEq.hasVariable(ano.Key))
                {
                    vars.Add(ano.Key);
                    if (vars.Count == totalArb)
                        break;
                }
            }

            Dictionary<string, string> varSolved = new Dictionary<string, string>();
            EquationSystemStr tmpSys2 = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr eq in tmpSys2.getAllEq())
            {
                // Equations with one variable, or with two variables one of which is free, are
                // solved for a variable that is neither free nor already solved.
                if ((eq.variableCount != 1) && (eq.variableCount != 2 || !eq.hasAnyVariable(vars))) continue;
                string varToSubFor = eq.getVar(0);
                if (vars.Contains(varToSubFor) || varSolved.ContainsKey(varToSubFor))
                {
                    varToSubFor = eq.getVar(1);
                }

                // Each such equation is solved for its chosen variable, and the first expression
                // found for a variable is kept in varSolved.
                EquationStr part = new EquationStr(new EquationOperCore(eq.str, ProbInfo, varToSubFor).Solve().lastOrOriginal(eq.str));
                if (!varSolved.ContainsKey(varToSubFor))
                {
                    varSolved.Add(varToSubFor, part.RightSide.str);
                }

                CSystemTxt.set_equation(eq.id, part);
            }

            bool change = true;
            EquationSystemStr tmpSys3 = new EquationSystemStr(CSystemTxt.str);
            // Repeats until a pass solves nothing new: known values are substituted, and an
            // equation with unknowns left is solved for the first of them.
            while (change)
            {
                change = false;
                foreach (EquationStr eq in tmpSys3.getAllEq())
                {
                    int varsLeft = 0;
                    Collection<string> varsFound = new Collection<string>();
                    EquationStr newTmp = new EquationStr(eq.str);
                    foreach (string v2 in eq.varList())
                    {
                        if (varSolved.ContainsKey(v2))
                        {
                            if (varSolved[v2] != eq.RightSide.str)
                            {
                                newTmp = new EquationStr(newTmp.Substitute(v2, varSolved[v2]));
                            }
                        }
                        else if (!vars.Contains(v2))
                        {
                            varsLeft++;
                            varsFound.Add(v2);
                        }
                    }

                    // && binds tighter than ||, so outside chemistry problems the solve runs
                    // whenever unknowns remain, and for chemistry only when exactly one unknown
                    // remains.
                    if (varsLeft != 0 && ProbInfo.subject != null && ProbInfo.subject.subjectList != "chemistry" || varsLeft == 1)
                    {
                        StepHolder tmp2 = new StepHolder();
                        tmp2.merge(new EquationOperCore(newTmp.str, ProbInfo, varsFound[0]).Solve());
                        tmp2.CreateMoreSteps("Solve the equation for #" + varsFound[0] + "#.");
                        newTmp = new EquationStr(tmp2.lastOrOriginal(newTmp.str));
                        varSolved.Add(varsFound[0], newTmp.RightSide.str);
                        CSystemTxt.set_equation(eq.id, newTmp);
                        tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                        tmp.endPoly = CSystemTxt.getRemainingEquations(eq);
                        tmp.merge(tmp2);
                        change = true;
                    }
                }
            }
            tmp.startPoly = "";
            tmp.endPoly = "";


            EquationSystemStr tmpSys4 = new EquationSystemStr(CSystemTxt.str);
            bool change2 = false;
            Collection<string> unsubbedVar = new Collection<string>();
            foreach (EquationStr eq in tmpSys4.getAllEq())
            {
                EquationStr newTmp = new EquationStr(eq.str);
                foreach (string v2 in eq.varList())
                {
                    // Only right sides that still contain a solved variable are updated, so each
                    // solved equation ends up in terms of free variables alone.
                    if (!varSolved.ContainsKey(v2) || !eq.RightSide.varList().Contains(v2)) continue;
                    newTmp = new EquationStr(newTmp.Substitute(v2, varSolved[v2]));
                    unsubbedVar.Add(v2);
                    change2 = true;
                }

                if (change2)
                {
                    // After substitution the equation is simplified for its left-side variable,
                    // and its new right side replaces the old entry in varSolved.
                    StepHolder tmp2 = new EquationOperCore(newTmp.str, ProbInfo, newTmp.LeftSide.str).Simplify(false);
                    newTmp = new EquationStr(tmp2.lastOrOriginal(newTmp.str));
                    if (varSolved.ContainsKey(newTmp.LeftSide.replaceFrontPlus()))
                        varSolved.Remove(newTmp.LeftSide.replaceFrontPlus());

                    varSolved.Add(newTmp.LeftSide.replaceFrontPlus(), newTmp.RightSide.str);
                    CSystemTxt.set_equation(eq.id, newTmp);
                    tmp.startPoly = CSystemTxt.getPrecedingEquations(eq);
                    tmp.endPoly = CSystemTxt.getRemainingEquations(eq);

                    string cmmVars = (unsubbedVar.Select((s, ind) => ind == unsubbedVar.Count - 1 ? s : s + ",").Aggregate("", (current, x) => current + x)).TrimEnd(',');
                    tmp.merge(tmp2, "Substitute the calculated values for #" + cmmVars + "# into the equation for #" + newTmp.LeftSide.str + "#.");
                    unsubbedVar.Clear();
                    change2 = false;
                }

                tmp.startPoly = "";
                tmp.endPoly = "";
            }

            // This step shows the system with every dependent variable written in terms of the
            // free ones.
            tmp.add(CSystemTxt.str, "The simplified system is the arbitrary solution of the original system of equations.");
            //clean up


            EquationSystemStr tmpSys5 = new EquationSystemStr(CSystemTxt.str);

            // Single-variable equations are substituted into every other equation that contains
            // that variable, building the reduced system.
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                if (eq.variableCount == 1)
                {
                    EquationStr solved = new EquationStr(new EquationOperCore(eq.str, ProbInfo, eq.getVar(0)).Solve().lastOrOriginal(eq.str));

                    foreach (EquationStr seq in CSystemTxt.getAllEq())
                    {
                        if ((seq.id == eq.id) || (!seq.hasVariable(eq.getVar(0)))) continue;
                        string subbed = seq.Substitute(eq.getVar(0), solved.RightSide.str);
                        tmpSys5 = new EquationSystemStr(tmpSys5.getPrecedingEquations(seq) + subbed + tmpSys5.getRemainingEquations(seq));
                    }
                }
            }

            tmp.add(tmpSys5.str, "Reduce the system.");
            CSystemTxt = new EquationSystemStr(tmpSys5.str);

            // ForceArrange is switched on so the final simplification also orders terms; it stays
            // on for this instance.
            ForceArrange = true;
            tmp.merge(SimplifyEach());
            return tmp;
        }

        /// <summary>
        /// When a system is not parallel and has more equations than unknowns, keeps one equation
        /// per variable and records the rest in unUsed. With x+y=3, x-y=1 and 2x+y=5, x takes the
        /// first equation and y the second, and 2x+y=5 is recorded for checking.
        /// </summary>
        public StepHolder RemoveExtraEquations()
        {
            StepHolder tmp = new StepHolder();

            Hashtable checkSolved = new Hashtable();

            bool areParallel = false;

            // With more than two variables AreEquationsParallel decides; otherwise the parallel
            // test is read from the step text.
            if (CSystemTxt.variableNoConstantsCount > 2)
            {
                areParallel = new LinearEquationSystemOper(CSystemTxt.str, ProbInfo).AreEquationsParallel();
            }
            else if (new LinearEquationSystemOper(CSystemTxt.str, ProbInfo).EquationsParallel().last == "The equations are parallel")
            {
                areParallel = true;
            }

            string variables = Convert.ToString(CSystemTxt.uniqueVariables().Count);
            ProbStep safe = new ProbStep();
            safe.Add(new Explanation("To solve a system of {0} variables, only {0} equations are required. Choose the first two equations containing the variables in the system.", variables));
            ProbStep peac = safe;
            string final = "";

            // Parallel equations, or no surplus of equations, leave the system as it is and add no
            // step.
            if ((areParallel == false) && (CSystemTxt.uniqueVariables().Count < CSystemTxt.getAllEq().Count))
            {
                foreach (string var in CSystemTxt.uniqueVariables())
                {
                    checkSolved[var] = false;
                }

                foreach (EquationStr eq in CSystemTxt.getAllEq())
                {
                    // Both tables are reset for every current equation before the greedy choice.
                    _usedEq[eq.id] = false;
                    unUsed[eq.str] = false;
                }

                foreach (string varLook in CSystemTxt.uniqueVariables())
                    foreach (EquationStr eq in CSystemTxt.getAllEq())
                    {
                        // An equation is taken for a variable only if it contains that variable,
                        // the variable has no equation yet, and the equation is not already taken.
                        if ((eq.hasVariable(varLook)) && (!Convert.ToBoolean(checkSolved[varLook])) && (!Convert.ToBoolean(_usedEq[eq.id])))
                        {
                            peac.Add(new Explanation("{0}", eq.str));
                            final += final == "" ? eq.str : "," + eq.str;
                            checkSolved[varLook] = true;
                            _usedEq[eq.id] = true;
                            saveEq = eq.str;
                        }
                    }

                foreach (EquationStr eq in CSystemTxt.getAllEq())
                {
                    if (!Convert.ToBoolean(_usedEq[eq.id]))
                    {
                        unUsed[eq.str] = true;
                    }
                }

                tmp.Add(peac);
                // The system shrinks to the chosen equations, in the order they were taken.
                CSystemTxt = new EquationSystemStr(final);
            }

            return tmp;
        }

        /// <summary>
        /// Volume of the solid formed by rotating the region between two curves. The bounds and
        /// curves come from the first region AreaBetweenTheCurves finds, which also replaces
        /// CSystemTxt. A single disc integral is used when the rotation curve is the lower curve,
        /// otherwise a washer integral of the difference of squares.
        /// </summary>
        public StepHolder RotationalVolume(EquationStr rotate)
        {
            StepHolder tmp = new StepHolder();

            IntegralStr integ = new IntegralStr();
            AreaCurveData data = (AreaCurveData)AreaBetweenTheCurves().areaData[0];

            integ.RangeHigh = new ExprStr(Convert.ToString(data.HighEnd));
            integ.RangeLow = new ExprStr(Convert.ToString(data.LowEnd));
            integ.Var = "x";

            // The rotation curve is identified by comparing its text with the cleaned lower curve.
            if (data.LowerCurve == rotate.str)
            {
                tmp.Add(new ProbStep{new Explanation("To find the volume of the solid, first define the area of each slice then integrate across the range. The area of each slice is the area of a circle with radius {0} and {1}.", "f(" + integ.Var + ")", "A=`r^2^"), new Explanation("{0} where {1}", "V=`" + integ.get_integralSymbol("[f(" + integ.Var + ")]^2^", false), "f(" + integ.Var + ")=" + (new EquationStr(data.UpperMyFormat)).RightSide.str)});
                tmp.startPoly = "V=";
                StepHolder simplify = new PolyOper("[" + (new EquationStr(data.UpperMyFormat)).RightSide.str + "]^2^", ProbInfo).simplify(false);
                simplify.CreateMoreSteps("Simplify the integrand.");
                tmp.merge(simplify);
                StepHolder finishInte = new IntegralOper("`" + integ.get_integralSymbol(simplify.last, false), ProbInfo, false).Evaluate();

                tmp.merge(finishInte);
            }
            else
            {
                tmp.Add(new ProbStep
                {
                    new Explanation(
                        "To find the volume of the solid, first define the area of each slice then integrate across the range. The area of each slice is the area of a circle with radius {0} and {1}.",
                        "f(" + integ.Var + ")", "A=`r^2^"), 
                    new Explanation("{0} where {1} and {2}",
                        "V=`" +
                        integ.get_integralSymbol("[f(" + integ.Var + ")]^2^-[g(" + integ.Var + ")]^2^", false),
                        "f(" + integ.Var + ")=" + (new EquationStr(data.UpperMyFormat)).RightSide.str,
                        "g(" + integ.Var + ")=" + (new EquationStr(data.LowerMyFormat)).RightSide.str)
                });

                tmp.startPoly = "V=";
                // Washer form: the squared lower curve is subtracted from the squared upper curve
                // before integrating.
                StepHolder simplify = new PolyOper("[" + (new EquationStr(data.UpperMyFormat)).RightSide.str + "]^2^-[" + (new EquationStr(data.LowerMyFormat)).RightSide.str + "]^2^", ProbInfo).simplify(false);
                simplify.CreateMoreSteps("Simplify the integrand.");
                tmp.merge(simplify);

                StepHolder finishInte = new IntegralOper("`" + integ.get_integralSymbol(simplify.last, false), ProbInfo, false).Evaluate();
                tmp.merge(finishInte);
            }

            // A negative result is negated and simplified, since a volume cannot be negative.
            if (tmp.toExprStr().isNegative)
            {
                StepHolder simplify = new PolyOper("-(" + tmp.last + ")", ProbInfo).simplify(false);
                tmp.add(simplify.last, "Rotational volume is always positive.");
            }

            return tmp;
        }

        /// <summary>
        /// Area between curves. It decides whether to integrate in x or y and solves every equation
        /// for the other variable. Intersection points and vertical bounds are collected as limits
        /// and sorted, then it integrates over one region for two limits or two regions for three.
        /// </summary>
        public StepHolder AreaBetweenTheCurves()
        {
            StepHolder tmp = new StepHolder();
            string solveFor = "";
            int xEqs = 0;
            int yEqs = 0;

            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                PolyStr left = new PolyStr(eq.LeftSide.str);
                PolyStr right = new PolyStr(eq.RightSide.str);
                // Highest power of x and of y in the equation, taken from both sides.
                int xT = int.Parse(double.Parse(left.get_order("x")) > double.Parse(right.get_order("x")) ? left.get_order("x") : right.get_order("x"));
                int yT = int.Parse(double.Parse(left.get_order("y")) > double.Parse(right.get_order("y")) ? left.get_order("y") : right.get_order("y"));
                // xEqs counts equations that favour integrating with respect to y: those solved
                // for x in terms of y, or with y at a power at least that of x. yEqs counts the
                // reverse, and the larger count picks the variable of integration.
                if (eq.get_equationComplete("x"))
                {
                    if (eq.RightSide.hasVariable("y"))
                    {
                        xEqs++;
                    }
                }
                else if (eq.get_equationComplete("y"))
                {
                    if (eq.RightSide.hasVariable("x"))
                    {
                        yEqs++;
                    }
                }
                else if (yT >= xT)
                {
                    xEqs += 2;
                }
                else if (yT < xT)
                {
                    yEqs += 2;
                }
            }

            string fourthVarToSolveFor = "";
            // With y=x^2^ and y=x, both count toward yEqs, so integration is in x. Each is solved
            // for y, x^2^=x gives limits 0 and 1, and the area is the integral of the difference
            // of the curves from 0 to 1, which is 1/6 after any swap.
            if ((xEqs + yEqs) == CSystemTxt.getAllEq().Count)
            {
                if (xEqs > yEqs)
                {
                    solveFor = "y";
                    fourthVarToSolveFor = "x";
                }
                else if (xEqs <= yEqs)
                {
                    solveFor = "x";
                    fourthVarToSolveFor = "y";
                }
            }
            else if (xEqs > yEqs)
            {
                solveFor = "y";
                fourthVarToSolveFor = "x";
            }
            else
            {
                solveFor = "x";
                fourthVarToSolveFor = "y";
            }

            // Equations are solved for the non-integration variable, so their right sides are the
            // curves.
            tmp.merge(SolveEach(fourthVarToSolveFor));

            if (tmp.last != "")
            {
                CSystemTxt = new EquationSystemStr(tmp.last);
            }

            List<AreaSolutionSetup> solutions = new List<AreaSolutionSetup>();
            bool hasIndependent = false;
            foreach (EquationStr eq1 in CSystemTxt.getAllEq())
            {
                foreach (EquationStr eq2 in CSystemTxt.getAllEq())
                {
                    if (eq1.id == eq2.id) continue;
                    // An equation solved for the integration variable, such as x=2, is a vertical
                    // bound and supplies a limit directly.
                    if (eq1.get_equationComplete(solveFor))
                    {
                        hasIndependent = true;
                        AddSolution(eq1.id, eq1.id, eq1.str, ref solutions, true);
                    }
                    else if (eq1.get_equationComplete(fourthVarToSolveFor) && eq2.get_equationComplete(fourthVarToSolveFor))
                    {
                        // Two curves are intersected by setting their right sides equal and
                        // solving for the integration variable.
                        string eqqn = eq1.RightSide.str + "=" + eq2.RightSide.str;
                        StepHolder finsol = new EquationOperCore(eqqn, ProbInfo, solveFor).Solve();
                        if ((finsol.last != ""))
                        {
                            AddSolution(eq1.id, eq2.id, finsol.last, ref solutions, false);
                        }
                    }
                }
            }

            // Limits are put in numeric order, with duplicates and complex values removed by
            // SortExpr.
            solutions = SortAreaSolution(solutions);

            ArrayList trueSol = new ArrayList();
            foreach (AreaSolutionSetup temp in solutions)
            {
                EquationOperCore eqC = new EquationOperCore("", ProbInfo);
                trueSol.Add(Double.Parse(eqC.ConvertIneqSolutionToDecimal(temp.Sol)));
            }

            if (solutions.Count == 2)
            {
                AreaSolutionSetup temp1 = solutions[0];
                AreaSolutionSetup temp2 = solutions[1];

                //this is if there are only two ways to make one independent and one dependent with same var
                if (hasIndependent)
                {
                    // With a bound among the equations, the two remaining equations are the
                    // curves, passed in the order they are found.
                    int first = -1;
                    int second = -1;
                    foreach (EquationStr eq in CSystemTxt.getAllEq())
                    {
                        if (eq.get_equationComplete(solveFor))
                        {
                            continue;
                        }

                        if (first < 0)
                        {
                            first = eq.id;
                            continue;
                        }

                        second = eq.id;
                    }

                    // first and second are the ids of the first two equations not solved for the
                    // integration variable.
                    StepHolder first2 = AreaIntegral(solveFor, temp1.Sol, temp2.Sol, first, second);
                    tmp.merge(first2);
                }
                else
                {
                    StepHolder first = AreaIntegral(solveFor, temp1.Sol, temp2.Sol, temp2.Eq1, temp1.Eq2);
                    tmp.merge(first);
                }
            }
            else if (solutions.Count == 3)
            {
                // Three limits split the area into two regions that are integrated separately and
                // summed. The second region's curves come from the middle or the upper limit's
                // equations, depending on whether the upper limit is a bound.
                AreaSolutionSetup temp1 = solutions[0];
                AreaSolutionSetup temp2 = solutions[1];
                AreaSolutionSetup temp3 = solutions[2];
                StepHolder first = AreaIntegral(solveFor, temp1.Sol, temp2.Sol, temp1.Eq1, temp1.Eq2);
                StepHolder second = temp3.IsVarEqual ? AreaIntegral(solveFor, temp2.Sol, temp3.Sol, temp2.Eq1, temp2.Eq2) : AreaIntegral(solveFor, temp2.Sol, temp3.Sol, temp3.Eq1, temp3.Eq2);
                tmp.merge(first);
                tmp.merge(second);
                string areaSum = (first.rightSide() + "+" + second.rightSide()).Replace("+-", "-");
                tmp.startPoly = "Area=";
                tmp.add(areaSum, "The sum of area");
                tmp.merge(new PolyOper(areaSum, ProbInfo).simplify(false));
            }
            else
            {
                // Any other number of limits is reported as unbounded.
                tmp.add("Unbounded area", "The area between the given curves is unbounded.");
            }

            // The graph input is the system after solving for the non-integration variable.
            tmp.graphInput = CSystemTxt.str;

            return tmp;
        }

        /// <summary>
        /// Adds each comma-separated value of sol's right side as a limit, skipping empty values
        /// and values already present by text; a bound or an id of -1 marks the limit IsVarEqual.
        /// </summary>
        public void AddSolution(int eq1, int eq2, string sol, ref List<AreaSolutionSetup> solutions, bool isXequal)
        {
            foreach (string s in new EquationStr(sol).RightSide.str.Split(','))
            {
                if (s == "")
                {
                    continue;
                }

                bool skip = false;
                foreach (AreaSolutionSetup sols in solutions)
                {
                    if (sols.Sol == s)
                    {
                        skip = true;
                    }
                }

                if (!skip)
                {
                    AreaSolutionSetup a = new AreaSolutionSetup { Eq1 = eq1, Eq2 = eq2, Sol = s, IsXEqual = isXequal };
                    if (eq1 == -1 | eq2 == -1 | isXequal)
                    {
                        a.IsVarEqual = true;
                    }

                    solutions.Add(a);
                }
            }
        }

        /// <summary>
        /// For a linear x-y system, builds (x,y) from the equations solved for y and for x; other
        /// systems give an empty point.
        /// </summary>
        public PointStr ConvertXySystem(EquationSystemStr sys)
        {
            PointStr rV = new PointStr("");
            string X = "";
            string Y = "";
            if (sys.isLinearXYSystem())
            {
                foreach (EquationStr eq in sys.getAllEq())
                {
                    if (eq.EquationComplete)
                    {
                        if (eq.hasVariable("y"))
                        {
                            Y = eq.RightSide.str;
                        }
                        else if (eq.hasVariable("x"))
                        {
                            X = eq.RightSide.str;
                        }
                    }
                }

                rV = new PointStr("(" + X + "," + Y + ")");
            }

            return rV;
        }

        /// <summary>
        /// Integrates the upper curve minus the lower curve from low to high. If the result is
        /// negative, a and b are swapped and the integral recomputed once; the loop continues only
        /// while the value is negative and countTime is at most 1, so it runs at most twice.
        /// </summary>
        public StepHolder AreaIntegral(string var, string low, string high, int a, int b) //a higher curve, b lower curve
        {
            StepHolder tmp;
            string upper;
            string lower;
            int countTime = 0;
            StepHolder max;
            IntegralStr temper = new IntegralStr();
            do
            {
                // Each pass starts a fresh holder, so only the last pass's steps are returned.
                max = new StepHolder();
                temper.RangeHigh = new ExprStr(high);
                temper.RangeLow = new ExprStr(low);
                temper.Var = var;
                upper = CSystemTxt.get_equation(a).RightSide.str;
                lower = CSystemTxt.get_equation(b).RightSide.str;

                string addSize2 = temper.get_integralSymbol(upper, false) + "-" + temper.get_integralSymbol(lower, false);
                max.startPoly = "Area=";
                max.add(addSize2, "The area of the region between the curves is defined as the integral of the upper curve minus the integral of the lower curve over each region.  The regions are determined by the intersection points of the curves.  This can be done algebraically or graphically.");

                addSize2 = upper + "-(" + lower + ")";
                max.startPoly = "";
                max.add(temper.get_integralSymbol(addSize2, false), "Combine the integrals into a single integral.");
                StepHolder part = new PolyOper(addSize2, ProbInfo){NoRational = true}.simplify(false);
                // Each simplification step of the integrand is wrapped back in the integral sign,
                // so the steps show the integral form.
                for (int i = 0; i <= part.stepCount - 1; i++)
                {
                    part.set_stepTextUnformat(i, temper.get_integralSymbol(part.get_stepTextUnformat(i), false));
                }

                max.merge(part);

                if (part.last != "")
                {
                    // The integrand is taken back out of the last simplification step for
                    // evaluation.
                    addSize2 = new IntegralStr(part.last).Integrand.str;
                }

                tmp = new IntegralOper(temper.get_integralSymbol(addSize2, false), ProbInfo, false).Evaluate();
                max.merge(tmp);
                int temp = b;
                b = a;
                a = temp;
                countTime++;
            }
            while (!(!new ExprStr(tmp.last).isNegative | countTime > 1));

            // AreaCurveData keeps the numeric bounds and both curves, written as y= for
            // integration in x and as x= otherwise. upper and lower come from the last pass, so
            // after a swap they follow the swapped order.
            AreaCurveData tp = new AreaCurveData
            {
                HighEnd = Double.Parse(new ExprStr(high).toDecimalStr()),
                LowEnd = Double.Parse(new ExprStr(low).toDecimalStr())
            };

            if (temper.Var == "x")
            {
                tp.UpperMyFormat = "y=" + upper;
                tp.LowerMyFormat = "y=" + lower;
                tp.LowerCurve = (AlgStr.cleanIt("y=" + lower, false, false));
                tp.UpperCurve = (AlgStr.cleanIt("y=" + upper, false, false));
            }
            else
            {
                tp.LowerCurve = (AlgStr.cleanIt("x=" + lower, false, false));
                tp.UpperCurve = (AlgStr.cleanIt("x=" + upper, false, false));
                tp.UpperMyFormat = "x=" + upper;
                tp.LowerMyFormat = "x=" + lower;
            }

            tp.Direction = temper.Var;
            max.areaData = new ArrayList();
            max.areaData.Add(tp);
            return max;
        }

        /// <summary>
        /// Returns the limits in numeric order. When exactly two limits come from vertical bounds,
        /// only those two are kept and the other matching limits are dropped.
        /// </summary>
        public List<AreaSolutionSetup> SortAreaSolution(List<AreaSolutionSetup> solutions)
        {
            ArrayList origSol = new ArrayList();
            List<AreaSolutionSetup> returnV = new List<AreaSolutionSetup>();
            int eqCount = 0;
            foreach (AreaSolutionSetup solution in solutions)
            {
                if (solution.IsXEqual)
                {
                    eqCount++;
                }

                origSol.Add(solution.Sol);
            }

            List<string> solNice = SortExpr(origSol);
            foreach (string temp2 in solNice)
            {
                foreach (AreaSolutionSetup temp in solutions)
                {
                    if (temp2 == temp.Sol)
                    {
                        if (eqCount == 2)
                        {
                            if (!temp.IsXEqual) break;
                            returnV.Add(temp);
                            break;
                        }
                        else
                        {
                            returnV.Add(temp);
                            break;
                        }
                    }
                }
            }

            return returnV;
        }

        /// <summary>
        /// Sorts limit values numerically. Values containing i are dropped, and so are duplicates
        /// with the same decimal value: "1/2" and "0.5" both read 0.5, and the first is kept. The
        /// original texts are returned in ascending order.
        /// </summary>
        public List<string> SortExpr(ArrayList sol)
        {
            Dictionary<string, string> tmpSolutions = new Dictionary<string, string>();
            EquationOperCore eq = new EquationOperCore("", ProbInfo);
            List<string> final = new List<string>();
            List<float> finalT = new List<float>();
            foreach (string soln in sol)
            {
                if (!(new ExprStr(soln).hasVariable("i"))) //never imag number will always
                {
                    string temp1 = eq.ConvertIneqSolutionToDecimal(soln);
                    if (tmpSolutions.ContainsKey(Convert.ToString(Double.Parse(temp1)))) continue;
                    // The decimal text is the key and the original text the value, so the sort can
                    // map numbers back to their written form.
                    tmpSolutions.Add(Convert.ToString(Double.Parse(temp1)), soln);
                    finalT.Add((Convert.ToSingle(temp1)));
                }
            }

            finalT.Sort();
            foreach (float sortF in finalT)
            {
                // Each sorted float is matched back to its key; Numeric.Equals compares the float
                // with the parsed key.
                final.AddRange(tmpSolutions.Keys.Where(soltKey => Numeric.Equals(sortF, float.Parse(soltKey))).Select(soltKey => tmpSolutions[soltKey]));
            }

            return final;
        }

        /// <summary>
        /// Evaluates a formula. Equations with one variable that are already solved are read as
        /// known values, the remaining equation has them substituted, and it is solved when one
        /// unknown is left. With A=l*w, l=3 and w=4, the formula becomes A=3*4, giving A=12.
        /// </summary>
        internal StepHolder EvaluateFormula()
        {
            StepHolder tmp = new StepHolder();
            EquationStr remains = new EquationStr("");
            Dictionary<string, string> vars = new Dictionary<string, string>();
            string origEq = "";
            // The last equation that is not a known value is the formula.
            foreach (EquationStr eq in CSystemTxt.getAllEq())
            {
                if ((eq.varList().Count == 1) && eq.EquationComplete)
                {
                    vars.Add(eq.LeftSide.replaceFrontPlus(), eq.RightSide.replaceFrontPlus());
                }
                else
                {
                    remains = new EquationStr(eq.str);
                    origEq = eq.str;
                }
            }

            // Every known value is substituted into the formula in turn.
            remains = vars.Keys.Aggregate(remains, (current, k) => new EquationStr(current.Substitute(k, vars[k])));
            if (remains.variableNoConstantsCount == 1)
            {

                tmp.add(remains.str, "Evaluate the formula #" + remains.str + "# by substituting in all the known values.");
                tmp.merge(new EquationOperCore(remains.str, ProbInfo, remains.getVarNoConstants(0), remains.str).Solve());//get right side only
                foreach (KeyValuePair<string, string> x in vars)
                {
                    // The graph input pairs each known value with the result in the form
                    // _(value,result).
                    origEq = origEq + "_(" + x.Value + "," + tmp.rightSide() + ")";
                }
                tmp.graphInput = tmp.getGraphInput(origEq);
            }
            else
            {
                tmp.add("Not Enough Information", "There is not enough information to accurately evalute the formula.");
            }

            return tmp;
        }

        /// <summary>
        /// Arc length from a radius and an angle in degrees, computed as angle*radius*2`/360 and
        /// given as a decimal.
        /// </summary>
        internal StepHolder ArcLength()
        {
            StepHolder tmp = new StepHolder();
            // Any minus sign in either of the first two equations is rejected, since the radius
            // and the angle must be non-negative.
            if (CSystemTxt.get_equation(0).RightSide.str.Contains("-") || CSystemTxt.get_equation(0).LeftSide.str.Contains("-") ||
                 CSystemTxt.get_equation(1).RightSide.str.Contains("-") || CSystemTxt.get_equation(1).LeftSide.str.Contains("-"))
            {
                tmp.add("Invalid input.", "Invalid values, radius and angle cannot be negative.");
                return tmp;
            }

            tmp.add("#Arc「length」 = (#θ#)*(2`r/360)#", "To find the Arc length by proportion, use the following formula "+
                           "# Arc「length」 = Ө*(2`r/360) #.");

            string danglingVar;
            string foundVar;

            // The equation whose text contains "r" supplies the radius and the other supplies the
            // angle; only the right sides are used.
            if (CSystemTxt.get_equation(0).RightSide.str.Contains("r") || CSystemTxt.get_equation(0).LeftSide.str.Contains("r"))
            {
                foundVar = CSystemTxt.get_equation(0).RightSide.str;
                danglingVar = CSystemTxt.get_equation(1).RightSide.str;
            }
            else
            {
                foundVar = CSystemTxt.get_equation(1).RightSide.str;
                danglingVar = CSystemTxt.get_equation(0).RightSide.str;
            }

            // The product of angle, radius and 2`/360 is put into an equation string only so it
            // can be read back as a decimal.
            EquationStr distributedTmp = new EquationStr(danglingVar + "*" + foundVar + "*2`/360");
            tmp.add("Arc「length」 = (#" + danglingVar + "#)*#(2`" + "*" + foundVar + "/360)#", "Replace the angle #θ#, the raduis #r#,"+
                           " and ` by their values and substitute them in the formula #Arc「length」 = Ө*2`r/360#.");
            StepHolder tmpSum = new StepHolder();
            tmpSum.add(distributedTmp.toDecimalStr(), "");
            tmp.merge(tmpSum, "Approximate the result.");
            return tmp;
        }

        /// <summary>
        /// Finds where the line through the origin along the normal of plane 1 meets plane 2. Both
        /// planes are put in standard form, the normal vectors read, and their dot product checked.
        /// The parametric line is then substituted into plane 2's equation and solved for t.
        /// </summary>
        internal StepHolder FindLinePlaneIntersectionGivenTwoPlanes() {
            StepHolder tmp = new StepHolder();
            StepHolder firstSteps = new StepHolder();
            // Moving, dividing out the left side and moving again leaves each plane as ax+by+cz=d.
            firstSteps.merge(MoveSides());
            firstSteps.merge(DivideOutLeftSide());
            firstSteps.merge(MoveSides());
            
            tmp.merge(firstSteps,"Get each plane equation in standard form.");

            ParenthesesLiteral norm1 = new ParenthesesLiteral(new ExpressionListLiteral(new List<Node>
            {
                new Variable("a"), new Variable("b"),new Variable("c")
            }, new List<string>{",", ","}), null, false, false, true);
                
            ParenthesesLiteral norm2 = new ParenthesesLiteral(new ExpressionListLiteral(new List<Node>
            {
                new Variable("e"), new Variable("f"),new Variable("g")
            }, new List<string>{",", ","}), null, false, false, true);

            tmp.Add(new ProbStep
            {
                new Explanation("To find the intersection of the line through a point {0} perpendicular to plane {1} {2} and plane {3} {4}:", "(p,q,r)", 
                    new Variable("P", 1), "ax+by+cz=d", new Variable("P", 2), "ex+fy+gz=h"),
                new Explanation("1. Find the normal vectors of plane {0} and plane {1} where the normal vectors are {2} and {3}. Check to see if the dot product is 0.", 
                    new Variable("P", 1), new Variable("P", 2), new Equality(new Variable("n", 1), norm1), new Equality(new Variable("n", 2), norm2)),
                new Explanation("2. Create a set of parametric equations such that {0}, {1}, and {2}.", "x=p+at","y=q+bt","z=r+ct"),
                new Explanation("3. Substitute these equations into the equation for plane {0} such that {1} and solve for {2}.",
                    new Variable("P",2),"e(p+at)+f(q+bt)+g(r+ct)=h","t"),
                new Explanation("4. Using the value of {0}, solve the parametric equations {1}, {2}, and {3} for the {0} to find the intersection {4}.","t","x=p+at","y=q+bt","z=r+ct","(x,y,z)")
            });
            
            
            //goes through each equation on the left side, identifies the variables and its corresponding value
            var termPlane1 = CSystemTxt.get_equation(0).LeftSide.getExprAll();
            // Coefficients of x, y and z from plane 1's left side; a missing variable keeps 0.
            string a = "0";
            string b = "0";
            string c = "0";
            foreach (var cExpr in termPlane1)
            {
                if (cExpr.getVar(0) == "x")
                {
                    a = cExpr.frontExpr.coefficient;
                }
                else if (cExpr.getVar(0) == "y")
                {
                    b = cExpr.frontExpr.coefficient;
                }
                else if (cExpr.getVar(0) == "z")
                {
                    c = cExpr.frontExpr.coefficient;
                }
            }
            var termPlane2 = CSystemTxt.get_equation(1).LeftSide.getExprAll();
            string e = "0";
            string f = "0";
            string g = "0";
            foreach (var cExpr in termPlane2)
            {
                if (cExpr.getVar(0) == "x")
                {
                    e = cExpr.frontExpr.coefficient;
                }
                else if (cExpr.getVar(0) == "y")
                {
                    f = cExpr.frontExpr.coefficient;
                }
                else if (cExpr.getVar(0) == "z")
                {
                    g = cExpr.frontExpr.coefficient;
                }
            }

            ParenthesesLiteral n1 = new ParenthesesLiteral(new ExpressionListLiteral(new List<Node>
            {
                SolverParser.MakeNode(a),SolverParser.MakeNode(b),SolverParser.MakeNode(c)
            }, new List<string> { ",", "," }), null, false, false, true);
            ParenthesesLiteral n2 = new ParenthesesLiteral(new ExpressionListLiteral(new List<Node>
            {
                SolverParser.MakeNode(e),SolverParser.MakeNode(f),SolverParser.MakeNode(g)
            }, new List<string> { ",", "," }), null, false, false, true);
            
            StepHolder tempHold1 = new StepHolder();
            tempHold1.Add(new ProbStep
            {
                new Explanation("{0} is {1}. Find the normal vector {2} from the plane equation of the form {3}.", new Variable("P",1), CSystemTxt.get_equation(0).str, new Equality(new Variable("n", 1), norm1), "ax+by+cz=d"),
                new Explanation("{0}",new Equality(new Variable("n",1), n1))
            });
            
            tempHold1.Add(new ProbStep
            {
                new Explanation("{0} is {1}. Find the normal vector {2} from the plane equation of the form {3}.", new Variable("P",2), CSystemTxt.get_equation(1).str, new Equality(new Variable("n", 2), norm2), "ex+fy+gz=h"),
                new Explanation("{0}",new Equality(new Variable("n",2), n2))
            });
            // Dot product text (a*e)+(b*f)+(c*g), which is simplified in the next step.
            string dotProd = "(" + a + "*" + e + ")+(" + b + "*" + f + ")+(" + c + "*" + g + ")";
            tempHold1.add(dotProd, "Calculate the dot product of #n「1」# and #n「2」# by summing the products of the corresponding #x#, #y#, and #z# values in the normal vectors.");
            tempHold1.merge(new PolyOper(dotProd, ProbInfo).simplify(false), "Simplify the dot product.");
            tmp.merge(tempHold1, "Find the normal vectors for each plane and determine if they are perpendicular by calculating the dot product.");

            // The line starts at the origin, so p, q and r are 0 and each coordinate is a normal
            // component times t.
            var equ1 = new EquationStr("x=0+" + a + "*t");
            var equ2 = new EquationStr("y=0+" + b + "*t");
            var equ3 = new EquationStr("z=0+" + c + "*t");
            // A zero dot product ends here. If plane 2's constant is not zero there is no
            // intersection; otherwise the line lies in plane 2, and the solved parametric
            // equations are shown.
            if (tmp.last == "0" || tmp.last == "+0")
            {
                if (!CSystemTxt.get_equation(1).RightSide.getExpr(0).isZero())
                {
                    tmp.add("There is no intersection.", "The dot product is #0#, so the planes are perpendicular.");
                    return tmp;
                }
                
                // Each parametric equation is solved for its own variable to describe the line.
                var question1 = new EquationOperCore(equ1.str, ProbInfo, "x").Solve().last;
                var question2 = new EquationOperCore(equ2.str, ProbInfo, "y").Solve().last;
                var question3 = new EquationOperCore(equ3.str, ProbInfo, "z").Solve().last;

                tmp.Add(new ProbStep
                {
                    new Explanation("The intersection of the plane {0} and the line perpendicular to the plane {1} that passes through the origin is a line. This is because the plane {2} is also perpendicular to the plane {3} and also passes through the origin.", CSystemTxt.get_equation(1).str, CSystemTxt.get_equation(0).str, CSystemTxt.get_equation(1).str, CSystemTxt.get_equation(0).str),
                    new Explanation(question1), new Explanation(question2), new Explanation(question3)
                });
                return tmp;
            }
            
            tmp.Add(new ProbStep
            {
                new Explanation(
                    "Next, build a set of parametric equations {0},{1}, and {2} using the origin {3} for the point {4} and the values from the normal vector {5} for the values of {6}, {7}, and {8}. This set of parametric equations represents the line through the origin that is perpendicular to {9} {10}.",
                    "x=p+at", "y=q+bt", "z=r+ct", "(0,0,0)", "(p,q,r)", tmp.last, "a", "b", "c", "P「1」", CSystemTxt.get_equation(0).str),
                new Explanation("{0}",equ1.str), new Explanation("{0}",equ2.str), new Explanation("{0}",equ3.str)
                });


            // Every x, y and z character of plane 2's text is replaced by the line's expression.
            // With normal (1,2,2) and plane 2 x+y+z=5, this gives t+2t+2t=5, so t=1 and the point
            // is (1,2,2).
            string stepThree = CSystemTxt.get_equation(1).str.Replace("x","(" + equ1.RightSide.str + ")").Replace("y", "(" + equ2.RightSide.str + ")").Replace("z", "(" + equ3.RightSide.str + ")");
            var equt = new EquationOperCore(stepThree, ProbInfo, "t");
            tmp.add(stepThree, "Substitute the expression for #x#, #y#, and #z# into the equation for #P「2」# #" + CSystemTxt.get_equation(1).str + "#.");
            tmp.merge(equt.Solve(), "Solve the equation for #t#.");
            // The value of t is the text after the first equals sign of the last step.
            string newVal = tmp.last.Split('=')[1];
            var eqE = new EquationOperCore(equ1.str.Replace("t","(" + newVal + ")"), ProbInfo, "x");
            var eqT = new EquationOperCore(equ2.str.Replace("t", "(" + newVal + ")"), ProbInfo, "y");
            var eqU = new EquationOperCore(equ3.str.Replace("t", "(" + newVal + ")"), ProbInfo, "z");
            string intersect = "(";

            var ptSet = new ProbStep {new Explanation("The solved parametric equations for {0}, {1}, and {2}.", "x", "y", "z")};
            var subSection2 = new StepHolder();
            subSection2.merge(eqE.Solve(), "Solve the equation for #x#.");
            intersect += subSection2.last.Split('=')[1] + ",";
            ptSet.Add(new Explanation("{0}",subSection2.last));
            subSection2.merge(eqT.Solve(), "Solve the equation for #y#.");
            intersect += subSection2.last.Split('=')[1] + ",";
            ptSet.Add(new Explanation("{0}",subSection2.last));
            subSection2.merge(eqU.Solve(), "Solve the equation for #z#.");
            intersect += subSection2.last.Split('=')[1] + ")";
            ptSet.Add(new Explanation("{0}",subSection2.last));
            subSection2.Add(ptSet);
            tmp.merge(subSection2, "Solve the parametric equations for #x#, #y#, and #z# using the value of #t#.");
            tmp.add(intersect, "Using the values calculated for #x#, #y#, and #z#, the intersection point is found to be #" + intersect + "#.");
            return tmp;
        }

        /// <summary>
        /// Describes how one graph is transformed into another. Both equations are rewritten as
        /// f(x)= and g(x)= from their solved-for-y forms and passed to MultipleFunctionOper;
        /// graphIn keeps the first equation for the graph.
        /// </summary>
        public StepHolder DescribeTransformation()
        {
            StepHolder tmp = new StepHolder();
            string graphIn = CSystemTxt.get_equation(0).str;
            // If either equation is linear, each equation that is not already a function is solved
            // for y and renamed f or g.
            if (CSystemTxt.get_equation(0).IsLinear || CSystemTxt.get_equation(1).IsLinear)
            {
                string eqc0 = CSystemTxt.get_equation(0).str;
                string eqc1 = CSystemTxt.get_equation(1).str;
                if (!CSystemTxt.get_equation(0).isFunction())
                {
                    // lastOrOriginal keeps the input when solving for y made no step.
                    eqc0 = "f(x)=" + new EquationStr(new EquationOper(eqc0, ProbInfo, "y").Solve().lastOrOriginal(eqc0)).RightSide.str;
                }

                if (!CSystemTxt.get_equation(1).isFunction())
                {
                    eqc1 = "g(x)=" + new EquationStr(new EquationOper(eqc1, ProbInfo, "y").Solve().lastOrOriginal(eqc1)).RightSide.str;
                }

                // The two functions, joined by a comma, go to MultipleFunctionOper, which produces
                // the description steps.
                tmp.merge(new MultipleFunctionOper(eqc0 + "," + eqc1, ProbInfo).DescribeTransformation());
            }
            else
            {
                StepHolder sh1 = new EquationOperCore(CSystemTxt.get_equation(0).str, ProbInfo, "y").Solve();
                string formatOrig = "f(x)=" + new EquationStr(sh1.lastOrOriginal(CSystemTxt.get_equation(0).str)).RightSide.str;
                StepHolder sh2 = new StepHolder();
                // The second equation is solved only when its left side is not already y.
                if (CSystemTxt.get_equation(1).LeftSide.replaceFrontPlus() != "y")
                {
                    sh2 = new EquationOperCore(CSystemTxt.get_equation(1).str, ProbInfo, "y").Solve();
                }

                string formatOrig2 = "g(x)=" + new EquationStr(sh2.lastOrOriginal(CSystemTxt.get_equation(1).str)).RightSide.str;
                tmp.merge(sh1, "Solve #" + CSystemTxt.get_equation(0).str + "# for #y#.");
                tmp.merge(sh2, "Solve #" + CSystemTxt.get_equation(1).str + "# for #y#.");

                // The renaming step is shown only when the two solved forms still differ after
                // leading plus signs are dropped.
                if (sh1.lastOrOriginal(CSystemTxt.get_equation(0).str).Replace("+x", "x").Replace("+y", "y") !=
                    sh2.lastOrOriginal(CSystemTxt.get_equation(1).str).Replace("+x", "x").Replace("+y", "y"))
                {//placed because it doesnt look clean to explain it if the the other function is already completely converted
                    tmp.Add(new ProbStep { new Explanation("For a better explanation, assume that {0} is {1} and {2} is {3}.",
                        CSystemTxt.get_equation(0).str, formatOrig, CSystemTxt.get_equation(1).str, formatOrig2), new Explanation("{0}",
                        formatOrig), new Explanation("{0}", formatOrig2)
                    });
                }

                // The non-linear case also passes graphIn, the first equation as given.
                tmp.merge(new MultipleFunctionOper(formatOrig + "," + formatOrig2, ProbInfo).DescribeTransformation(true, graphIn));
            }

            return tmp;
        }

        /// <summary>
        /// Evaluates an expression. A function evaluation such as f(2) with a constant other side
        /// goes to CheckForNoVarToEvaluate. Otherwise the given equations supply values that are
        /// substituted into the expression before it is simplified, and a lone logarithm of a
        /// constant is evaluated by change of base.
        /// </summary>
        public StepHolder Evaluate()
        {
            StepHolder tmp = new StepHolder();
            CompoundPolyStr eqR = new EquationStr(CSystemTxt.str).RightSide;
            CompoundPolyStr eqL = new EquationStr(CSystemTxt.str).LeftSide;
            // && binds tighter than ||, so either side may be the evaluation: a left-side
            // evaluation with a constant right side (and the holder not yet complete), or a
            // right-side evaluation with a constant left side.
            if (new EquationStr(eqL.str).IsFuncEvalNoRightSide && !eqR.hasVariableNoConst && !tmp.problemComplete ||
                new EquationStr(eqR.str).IsFuncEvalNoRightSide && !eqL.hasVariableNoConst)
            {
                tmp = new EquationOper(CSystemTxt.str, ProbInfo, "").CheckForNoVarToEvaluate();
            }
            else
            {
                string equat = "";
                Hashtable results = new Hashtable();
                string remainder = null;
                string formerEqs = "";
                int no = 0;
                bool foundVar = false;

                foreach (EquationStr eq in CSystemTxt.getAllEq())
                {
                    // Text without a relation is either a single-character variable to report or
                    // the expression to evaluate. Text with a relation is a given equation, and
                    // the first of those supplies the variable to solve for when no variable was
                    // named.
                    if (eq.EqualType == "")
                    {
                        if (eq.replaceFrontPlus().Length == 1)
                        {
                            remainder = eq.replaceFrontPlus();
                            foundVar = true;
                        }
                        else
                            equat = eq.str;//Regular solve
                    }
                    else
                    {
                        formerEqs += (formerEqs == "") ? eq.str : "," + eq.str;
                        remainder = remainder ?? eq.getVar(0);
                        no++;
                    }
                }
                
                bool higherThanTwo = no > 1;

                StepHolder q;
                string ss;
                // Several given equations are solved as a system by substitution; one is solved
                // alone for the named variable.
                if (higherThanTwo)
                {
                    // The fresh operator keeps this instance's system intact while the given
                    // equations are solved, and forceNoPoints keeps the values as separate
                    // equations.
                    q = new EquationSystemOper(formerEqs, ProbInfo).SolveSubstitution(true, false);
                    ss = "Solve the system of equations.";
                }
                else if (formerEqs != "")
                {
                    q = new EquationOperCore(formerEqs, ProbInfo, remainder).Solve();
                    ss = "Solve the equation.";
                }
                else
                {
                    //change log base 
                    if (!new LogTermStr(eqR.str).inside.hasExponent() && !eqR.hasVariableNoConst && eqR.numberOfTerms == 1 && eqL.numberOfTerms == 0 && eqR.hasLog)
                    {
                        // With no given equations, a lone logarithm of a constant with no exponent
                        // inside and nothing on the left is evaluated by change of base.
                        LogTermStr logr = new LogTermStr(eqR.str);

                        Node baseNode = SolverParser.MakeNode(logr.baseIdent);
                        Node baseEval = SolverParser.MakeNode(logr.inside.str);

                        var baseEx = baseNode.WriteAsExponentiationForLogCalc(null);
                        var baseEvalEx = baseEval.WriteAsExponentiationForLogCalc(null);
                        // When base and argument reduce to the same base, such as log base 2 of 8,
                        // or a natural or common log has a zero or negative argument, the
                        // expression is simplified directly instead.
                        if((baseEx.Base.Equals(baseEvalEx.Base) && !baseEx.Error) ||
                            ((logr.inside.isNegative || logr.inside.isZero()) && ((logr.hasBase && logr.baseIdent == "e") || (!logr.hasBase))))
                        {
                            // These cases are simplified with decimal division and base-ten logs
                            // forced, and the method returns right away.
                            tmp.merge(new PolyOper(equat, ProbInfo){DivideIt = true, ForceBaseTen = true, Orig = true}.simplify(false));
                            return tmp;
                        }

                        var whatisnumbe = logr.inside.str;
                        var whatisbase = logr.baseIdent;
                        string v1 = "@log(" + whatisnumbe + ")&";
                        string v2 = "@log(" + whatisbase + ")&";
                        string v3 = v1 + '/' + v2;

                        string newNumb1 = "@log(" + new PolyOper(whatisnumbe, ProbInfo).simplify(false).lastOrOriginal(whatisnumbe)
                                                + ")&";
                        string newNumb2 = "@log(" + whatisbase + ")&";

                        string combNewNums = newNumb1 + '/' + newNumb2;

                        // Change of base: log base 2 of 5 becomes log(5)/log(2), with each log
                        // turned into a decimal and then divided; the exact form keeps the
                        // simplified argument.
                        string answerInDec = new ExprStr(v1).toDecimalStr() + '/' + new ExprStr(v2).toDecimalStr();
                        tmp.add(v3, "Change #" + eqR.str + "# to base #10#.");
                        var q1 = new PolyOper(answerInDec, ProbInfo).simplify(false);
                        tmp.add(answerInDec, "Evaluate the numerator and denominator.");

                        tmp.merge(q1, "Divide #" + answerInDec + "#.");

                        tmp.Add(new ProbStep
                        {
                            new Explanation("The result can be shown in both exact and decimal forms."),
                            new Explanation("Exact Form: " + combNewNums),
                            new Explanation("Decimal Form: " + q1.last)
                        });
                        // For a natural log or a log with no base, the steps are replaced by one
                        // step giving its exact and decimal forms.
                        if ((logr.hasBase && logr.baseIdent == "e") || (eqR.hasLog && !logr.hasBase))
                        {
                            StepHolder tmpE = new StepHolder();
                            tmpE.Add(new ProbStep
                            {
                                new Explanation("Evaluate {0}.", logr.str),
                                    new Explanation("Exact Form: {0}", logr.baseIdent == "e"?logr.str:newNumb1),
                                new Explanation("Decimal Form: {0}", q1.lastOrOriginal(eqR.str))
                            });
                            tmp = tmpE;
                        }
                        return tmp;
                    }

                    tmp.merge(new PolyOper(equat, ProbInfo){DivideIt = true, ForceBaseTen = true, Orig = true}.simplify(false));
                    return tmp;
                }
                // When the solve produced something new and the given equations contain variables,
                // its steps are shown and the system is reset from the last step. Otherwise the
                // given equations themselves become the system.
                if (q.last != "" & q.last != formerEqs && new EquationStr(formerEqs).hasVariableNoConst)
                {
                    if (foundVar)//the system of eq is already solved so it just needs evaluation
                    {
                        tmp.merge(q, ss);
                        return tmp;
                    }
                    ProbStep Addsteps = new ProbStep();
                    Addsteps.Add(higherThanTwo
                                     ? new Explanation("Find the solution to the systems of equations.")
                                     : new Explanation("Find the solution to the equation."));
                    ProbStep mSteps = Addsteps;
                    foreach (string s in formerEqs.Split(','))
                    {
                        mSteps.Add(new Explanation("{0}", s));
                    }

                    tmp.Add(mSteps);
                    tmp.merge(q, ss);
                    // For a result containing a backslash, only the part before it is kept as the
                    // system from which values are read.
                    if (q.last.Contains("\\"))
                    {
                        CSystemTxt = new EquationSystemStr(q.last.Split('\\')[0]);
                        tmp.add(CSystemTxt.str, "Take the base solution.");
                    }
                    else
                    {
                        CSystemTxt = new EquationSystemStr(q.last);
                    }

                    if ((q.noSolution | q.alwaysTrue) & new EquationStr(formerEqs).hasVariableNoConst)
                    {
                        tmp.merge(q);
                        return tmp;
                    }
                }
                else
                {
                    CSystemTxt = new EquationSystemStr(formerEqs);
                }

                // Each given equation with a relation maps its left-side variable to its
                // right-side value.
                foreach (EquationStr eq in CSystemTxt.getAllEq())
                {
                    if (eq.EqualType != "")
                        results.Add(eq.LeftSide.replaceFrontPlus(), eq.RightSide.str);
                }
                // The expression is simplified before any value is substituted.
                StepHolder olp = new PolyOper(equat, ProbInfo){DivideIt = true}.simplify(false);
                tmp.merge(olp);
                StepHolder worker = new StepHolder();
                equat = olp.lastOrOriginal(equat);
                string lastStr = equat;
                // Each value is substituted into the expression in turn, each evaluate call
                // working on the previous result. The graph input gets one _(value,VAL) pair per
                // variable, and VAL is later replaced by the final result.
                foreach (string key in results.Keys)
                {
                    lastStr = lastStr + "_(" + Convert.ToString(results[key]) + "," + "VAL)";
                    equat = worker.lastOrOriginal(equat);
                    worker.merge(new PolyOper("", ProbInfo).evaluate(equat, key, Convert.ToString(results[key])));
                }

                tmp.merge(worker);

                // The substituted expression is simplified once more, and its result is the value
                // placed into the graph input.
                tmp.merge(new PolyOper(worker.lastOrOriginal(equat), ProbInfo).simplify(false));
                lastStr = lastStr.Replace("VAL", tmp.last);
                tmp.graphInput = tmp.getGraphInput(lastStr);
                tmp.noGraphOverride = false;
            }

            return tmp;
        }

        /// <summary>
        /// Returns the system text with the equation SolveSimplest would pick placed first. It uses
        /// the same zero-form variable counts, exponent squaring and bare-variable preference, and
        /// the other equations follow in their original order.
        /// </summary>
        public string reorderEquations() //reorder equation, put the one with the least amount of vars (the one that can be solved for) first)
        {
            List<EquationStr> listOfSameEqsCount = new List<EquationStr>();
            int whichEqToSolve = 0;
            int orderEq = 0;
            string newOrder = "";

            EquationSystemStr tmpSS = new EquationSystemStr(CSystemTxt.str);
            foreach (EquationStr x in CSystemTxt.getAllEq())
            {
                StepHolder tSh = new EquationOperCore(x.str, ProbInfo, "").SetEqualToZero();
                if (tSh.last != "")
                {
                    EquationStr e = new EquationStr(tSh.last);
                    e.id = x.id;
                    tmpSS.set_equation(x.id, e);
                }
            }

            int minVars = 99;
            foreach (EquationStr x in tmpSS.getAllEq())
            {
                if ((x.varList().Count < minVars) & !CSystemTxt.get_solved(x.id))
                {
                    minVars = x.varList().Count;
                    if (x.hasExponent())
                    {
                        minVars = Convert.ToInt32(Math.Pow(minVars, 2));
                    }

                    listOfSameEqsCount.Clear();
                    listOfSameEqsCount.Add(x);
                    string firstVar = x.hasVariable() ? x.getVar(0) : "";
                    whichEqToSolve = x.id;
                }
                else if ((x.varList().Count == minVars) & !CSystemTxt.get_solved(x.id))
                {
                    listOfSameEqsCount.Add(x);
                }

            }

            bool foundV = false;
            bool foundO = false;
            foreach (EquationStr eq in listOfSameEqsCount)
            {//if any eq var equals one => it goes first
                if (eq.order > 1)
                {
                    foreach (CompoundExprStr expr in eq.LeftSide.getExprAll())
                    {
                        if (expr.isSimpleSquaredVarOnly())
                        {
                            orderEq = eq.id;
                            foundO = true;
                            break;
                        }
                    }

                    if (foundO) break;

                    foreach (CompoundExprStr expr in eq.RightSide.getExprAll())
                    {
                        if (expr.isSimpleSquaredVarOnly())
                        {
                            orderEq = eq.id;
                            foundO = true;
                            break;
                        }
                    }

                    if (!foundO)
                    {//just an extra check to ensure it doesnt skip the next loop of checks.
                        continue;
                    }

                    break;
                }

                foreach (CompoundExprStr expr in eq.LeftSide.getExprAll())
                {
                    if (expr.isSimpleVarOnly())
                    {
                        whichEqToSolve = eq.id;//doesn't want 2y forces y
                        foundV = true;
                        break;
                    }
                }

                if (foundV) break;



                foreach (CompoundExprStr expr in eq.RightSide.getExprAll())
                {
                    if (expr.isSimpleVarOnly())
                    {
                        whichEqToSolve = eq.id;
                        foundV = true;
                        break;
                    }
                }

                if (foundV) break;
            }

            if (!foundV & foundO)
            {
                whichEqToSolve = orderEq;
            }


            newOrder = CSystemTxt.get_equation(whichEqToSolve).str;
            foreach (EquationStr x in CSystemTxt.getAllEq())
            {
                // Equations with the same text as the chosen one are skipped, so a duplicate of it
                // does not reappear in the list.
                if (x.str == CSystemTxt.get_equation(whichEqToSolve).str) continue;
                newOrder = newOrder + "," + x.str;
            }


            return newOrder;
        }

        /// <summary>
        /// Writes y=mx+b from two equations, one giving the slope m and one the intercept b. A side
        /// that is already m or b is read directly; otherwise the equation is solved for it. Both
        /// values are then substituted and the result simplified, so m=2 and b=-3 give y=2x-3.
        /// </summary>
        public StepHolder SlopeInterceptFormUsing_twoEqs()
        {
            //find the slope
            StepHolder ss = new StepHolder();
            string val1 = "";
            string val2 = "";
            // Which equation gives m and which gives b depends on whether its text contains the
            // letter m or b, trying equation 0 for m and equation 1 for b first.
            if (CSystemTxt.get_equation(0).str.Contains("m") && CSystemTxt.get_equation(1).str.Contains("b"))
            {
                if (CSystemTxt.get_equation(0).LeftSide.str == "m" || CSystemTxt.get_equation(0).LeftSide.str == "+m")
                {
                    val1 = CSystemTxt.get_equation(0).RightSide.str;
                }
                else
                {
                    ss.merge(new EquationOper(CSystemTxt.get_equation(0).str, ProbInfo, "m").Solve(), "Solve for #m#.");
                    val1 = new EquationStr(ss.last).RightSide.str;
                }

                if (CSystemTxt.get_equation(1).LeftSide.str == "b" || CSystemTxt.get_equation(1).LeftSide.str == "+b")
                {
                    val2 = CSystemTxt.get_equation(1).RightSide.str;
                }
                else
                {
                    ss.merge(new EquationOper(CSystemTxt.get_equation(1).str, ProbInfo, "b").Solve(), "Solve for #b#.");
                    val2 = new EquationStr(ss.last).RightSide.str;
                }
            }
            else if (CSystemTxt.get_equation(1).str.Contains("m") && CSystemTxt.get_equation(0).str.Contains("b"))
            {
                if (CSystemTxt.get_equation(1).LeftSide.str == "m" || CSystemTxt.get_equation(1).LeftSide.str == "+m")
                {
                    val1 = CSystemTxt.get_equation(1).RightSide.str;
                }
                else
                {
                    ss.merge(new EquationOper(CSystemTxt.get_equation(1).str, ProbInfo, "m").Solve(), "Solve for #m#.");
                    val1 = new EquationStr(ss.last).RightSide.str;
                }

                if (CSystemTxt.get_equation(0).LeftSide.str == "b" || CSystemTxt.get_equation(0).LeftSide.str == "+b")
                {
                    val2 = CSystemTxt.get_equation(0).RightSide.str;
                }
                else
                {
                    ss.merge(new EquationOper(CSystemTxt.get_equation(0).str, ProbInfo, "b").Solve(), "Solve for #b#.");
                    val2 = new EquationStr(ss.last).RightSide.str;
                }
            }

            ss.Add(new ProbStep
            {
                new Explanation("Find the value of {0} using the formula for the equation of a line.",SolverParser.MakeNode("b")),
                    new Explanation("{0}",new Equality(SolverParser.MakeNode("y"),SolverParser.MakeNode("mx+b")))});
            // m is substituted into y=mx+b first and b second, each shown as its own step.
            string stepOne = new PolyStr("y=mx+b").Substitute("m", val1);
            ss.Add(new ProbStep
            {
                new Explanation("Replace the known value of {0} in the slope y-intercept form of the equation.",SolverParser.MakeNode("m")),
                    new Explanation("{0}",SolverParser.MakeNode(stepOne))});
            
            string stepTwo = new PolyStr(stepOne).Substitute("b", val2);
            ss.Add(new ProbStep
            {
                new Explanation("Replace the known value of {0} in the slope y-intercept form of the equation.",SolverParser.MakeNode("b")),
                    new Explanation("{0}",SolverParser.MakeNode(stepTwo))});
            // The filled-in form is solved for y to simplify it.
            var finalStep = new EquationOperCore(ss.last, ProbInfo, "y").Solve();
            ss.merge(finalStep, "Simplify the slope y-intercept form of the equation.");
            // The graph input adds the intercept point (0,b).
            ss.graphInput = ss.last + "_(0," + val2 + ")";

            return ss;
        }
    }
}
