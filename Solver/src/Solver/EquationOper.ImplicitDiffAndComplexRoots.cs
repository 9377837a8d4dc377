/*
 * Adds to EquationOper a set of operations on the current equation CEqTxt: implicit
 * differentiation and the points where dy/dx is zero, rewriting with rational exponents, Newton's
 * method, complex roots by De Moivre's theorem, one-to-one and onto checks, building a polynomial
 * from its roots, multiplying out both sides, finding an absolute-value vertex, and graphing a
 * line from two points. Each operation builds a StepHolder through add and merge, and later steps
 * often read the text of the last step back with last, rightSide or lastOrOriginal. The startPoly
 * and endPoly fields hold text placed before or after the steps added while they are set. Several
 * methods reassign CEqTxt, so the order of calls matters. For example, ImplicitDiff calls
 * ConvertToFractionalExponents, which rewrites CEqTxt before it is differentiated, and dydxIsZero
 * relies on ImplicitDiff ending with a step of the form "dy/dx=...".
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Core;
using Solver.AbsoluteValue;
using Solver.Calculus;
using Solver.General;
using Solver.Solver2.Explanations;
using Solver.Equations;
using Solver.Points;

namespace Solver
{
    internal partial class EquationOper : EquationOperCore
    {

        /// <summary>
        /// Finds the points where the implicit derivative is zero. It differentiates, sets the
        /// derivative to zero and solves for x in terms of y. It then substitutes each real x
        /// expression back into the original equation to get y values, and finally resolves x for
        /// each y. Each point found becomes one row of a table step.
        /// </summary>
        public StepHolder dydxIsZero()
        {
            var sh = new StepHolder();
            //first find dy/dx using implicit differentiation
            //set dy/dx = 0 and solve for y
            //make sure no complex solutions
            //sub y into other equation and solve for x

            if (CEqTxt.VarListNoConstantsA().Count <= 1)
            {
                // With at most one non-constant variable there is no second variable to treat as
                // dependent, so the method only records that and skips straight to building the
                // graph input.
                sh.Add(new ProbStep
                {
                    new Explanation("Since there is only one variable in this equation, it cannot be implicitly differentiated."),
                    new Explanation("Cannot implicitly differentiate")
                });
            }
            else
            {
                // ImplicitDiff also rewrites CEqTxt into rational exponent form and sets
                // ProbInfo.isImplicit, so every substitution below into CEqTxt uses that rewritten
                // equation.
                sh.merge(ImplicitDiff("dy/dx"));

                // Takes the text after the first '=' of the last step, the "dy/dx=..." line from
                // ImplicitDiff. Index 1 assumes that step contains an equals sign.
                string eq = sh.last.Split('=')[1]; //right side of equation
                 
                // Writing the derivative as "0=expr" and solving for x gives the x values, in
                // terms of y, at which the slope is zero.
                EquationStr eqn = new EquationStr("0=" + eq);

                sh.merge(new EquationOper(eqn.str, ProbInfo, "x").Solve(),
                                       "Set #dy/dx=0# then solve for #x# in terms of #y#.");
                // The equation is rebuilt from the solver's last step rather than reused, so the
                // right side holds every x solution, comma-separated when there are several.
                eqn = new EquationStr(sh.last); //acct for fractional x solutions


                // The table starts with one header explanation, which is why the check further
                // down treats a count of one or less as no points found.
                var insideTable = new ProbStep();

                insideTable.Add(new Explanation("Find the points where {0}.", "dy/dx=0"));

                // Several x solutions come back joined by commas. For instance, "2y,-2y" splits
                // into "2y" and "-2y", and each candidate is checked and substituted on its own.
                if (eqn.RightSide.str.Contains(","))
                {
                    string[] a = eqn.RightSide.str.Split(',');
                    for (int i = 0; i < a.Count(); i++)
                    {
                        PolyStr ps = new PolyStr(a[i]);
                        bool isTrig = false;
                        // A candidate containing a radical is rejected when the radicand,
                        // evaluated by evaluate(1, 1), is negative. That candidate is handled the
                        // same way as one with an explicit imaginary part.
                        if (ps.hasRadical)
                        {
                            RadicalExprStr rst = new RadicalExprStr(new ExprStr(a[i]).numerator.str);
                            if (rst.insideRadical().evaluate(1, 1) < 0)
                            {
                                isTrig = true;
                            }
                        }
                        if (ps.hasImag() || isTrig)
                        {
                            sh.add(a[i] + " is not a valid value for x", "Calculated #x# values cannot contain imaginary components.");
                        }
                        else
                        {
                            // Every "x" character in the original equation is replaced by the
                            // parenthesised candidate, so the equation is left in y alone and
                            // solved for y.
                            sh.merge(
                                new EquationOper(CEqTxt.str.Replace("x", "(" + a[i] + ")"), ProbInfo, "y")
                                    .Solve(), "Solve for #y#.");
                            string[] b = new EquationStr(sh.last).RightSide.str.Split(',');
                            for (int j = 0; j < b.Count(); j++)
                            {

                                // Each y value is put back into the x expression, and "+x=" is
                                // solved to turn it into a number. The resulting point is the pair
                                // (x, y_j).
                                var newSh = new EquationOper("+x=" + a[i].Replace("y", "(" + b[j] + ")"), ProbInfo, "x")
                                        .Solve();
                                sh.merge(newSh, "Solve for #x# when #y# is #" + b[j] + "#.");

                                // lastOrOriginal falls back to the unsolved "x=" expression when
                                // the solver produced no steps, so a row is still written for that
                                // y value.
                                insideTable.Add(new Explanation("{0}", "(" + new EquationStr(newSh.lastOrOriginal("x=" + a[i])).RightSide.str + "," + b[j] + ")"));

                            }
                        }
                    }
                }
                else if (!sh.noSolution)
                {
                    // A single x solution goes through the same radical and imaginary check as the
                    // comma case. If the earlier solve flagged no solution, this branch is
                    // skipped, and the table keeps only its header.
                    PolyStr ps = new PolyStr(eqn.RightSide.str);
                    bool isTrig = false;
                    if (ps.hasRadical)
                    {
                        RadicalExprStr rst = new RadicalExprStr(new ExprStr(eqn.RightSide.str).numerator.str);
                        if (rst.insideRadical().evaluate(1, 1) < 0)
                        {
                            isTrig = true;
                        }
                    }
                    if (ps.hasImag() || isTrig)
                    {
                        sh.add(eqn.RightSide.str + " is not a valid value for x", "Calculated #x# values cannot contain imaginary components.");
                    }
                    else
                    {
                        // Substitutes the single x solution for every "x" in CEqTxt and solves for
                        // y. Several y values again come back separated by commas.
                        sh.merge(
                            new EquationOper(CEqTxt.str.Replace("x", "(" + eqn.RightSide.str + ")"), ProbInfo, "y")
                                .Solve(), "Solve for #y#.");
                        string[] b2 = new EquationStr(sh.last).RightSide.str.Split(',');
                        foreach (var t in b2)
                        {
                            // Here the whole rebuilt "x=..." equation, rather than just its right
                            // side, has y replaced before solving for x.
                            var newSh = new EquationOper(eqn.str.Replace("y", "(" + t + ")"), ProbInfo, "x")
                                    .Solve();
                            sh.merge(newSh, "Solve for #x# when #y# is #" + t + "#.");

                            insideTable.Add(new Explanation("{0}", "(" + new EquationStr(newSh.lastOrOriginal(eqn.str)).RightSide.str + "," + t + ")"));
                        }
                    }
                }
                
                // A count of one means only the header row exists, because no real point passed
                // the checks.
                if (insideTable.Count <= 1)
                {
                    sh.Add(new ProbStep
                    {
                        new Explanation("No points that set {0} are on the real number plane.", "dy/dx=0"),
                        new Explanation("No Points")
                    });
                }
                else
                {
                    sh.Add(insideTable);
                }
            }

            // The graph input is always built from CEqTxt as it stands now, which after
            // ImplicitDiff is the rational exponent form.
            sh.graphInput = sh.getGraphInput(CEqTxt.str);
            return sh;
        }

        /// <summary>
        /// Converts each side of CEqTxt to rational exponents in turn and stores the result back
        /// into CEqTxt after each side, so the right side pass sees the already converted left
        /// side.
        /// </summary>
        public StepHolder ConvertToFractionalExponents()
        {
            StepHolder sh = new StepHolder();
            // While the left side is converted, endPoly holds "=" plus the right side, so each
            // intermediate step shows as a whole equation.
            sh.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            sh.merge(new PolyOper(CEqTxt.LeftSide.str, ProbInfo).convertToExp(),
                "Rewrite the left side with rational exponents.");
            // If the conversion produced no steps, lastOrOriginal returns the current equation,
            // which leaves CEqTxt unchanged.
            CEqTxt = new EquationStr(sh.lastOrOriginal(CEqTxt.str));

            sh.endPoly = "";
            // For the right side pass, the prefix is switched to the left side plus "=" and the
            // suffix is cleared. This startPoly is still set when the method returns.
            sh.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;
            sh.merge(new PolyOper(CEqTxt.RightSide.str, ProbInfo).convertToExp(),
                "Rewrite the right side with rational exponents.");
            CEqTxt = new EquationStr(sh.lastOrOriginal(CEqTxt.str));

            return sh;
        }

        //only works with LeftSide and RightSide
        //SolveDeriv = {dy/dx, ds/dt} etc....
        public StepHolder ImplicitDiff(string solveDeriv)
        {
            // Differentiates both sides of CEqTxt with respect to one variable, treating the other
            // as a function of it. It then solves the result for the derivative and writes it in
            // d/d form. Example: for "dy/dx", removing every "d" gives "y/x", so FunctionVar is
            // "y" and RespectToVar is "x".
            var depStr = "";
            var sh = new StepHolder();
            ExprStr expr = new ExprStr(solveDeriv.Replace("d", ""));

            var info = new ImplicitInfo();
            ProbInfo.isImplicit = true;
            
            info.IsImplicitProb = true;
            info.FunctionVar = expr.numerator.removeFrontOper();
            info.RespectToVar = expr.denominator.str;
            // The derivative symbol y' is swapped for the single letter v before solving, so the
            // solver has a plain variable to isolate. At the end, v is swapped back to y'.
            info.SubVar = "v"; //changing var in order to be able to solve (can't solve for a var that ='s 0 type of deal) needs to be one letter

            // CEqTxt is replaced by its rational exponent form here, and all later steps in this
            // method read the new form.
            StepHolder nATE = ConvertToFractionalExponents(); //CEqTxt changed here
            nATE.CreateMoreSteps("Rewrite the equation with rational exponents.");
            sh.merge(nATE);

            // Removing FunctionVar from solveDeriv gives the operator text. Example: "dy/dx"
            // becomes "d/dx", producing "d/dx (left)=d/dx (right)".
            depStr = solveDeriv.Replace(info.FunctionVar, "") + " (" + CEqTxt.LeftSide.str + ")" + CEqTxt.Equal
                    + solveDeriv.Replace(info.FunctionVar, "") + " (" + CEqTxt.RightSide.str + ")";
            sh.add(depStr, "Differentiate both sides of the equation.");

            StepHolder left = new StepHolder();
            // A left side that is exactly "+y" has derivative y' written directly, without running
            // the polynomial derivative.
            if (CEqTxt.LeftSide.str == "+" + info.FunctionVar)//y var
            {
                left.add("+" + info.FunctionVar + "'", "The derivative of #" + info.FunctionVar + "# with respect to #" + info.RespectToVar + "# is #" + info.FunctionVar + "'#.");
                sh.merge(left, "Differentiate the left side of the equation.");
            }
            else
            {
                left.merge(new PolyOper(CEqTxt.LeftSide.str, ProbInfo).derivative(info.RespectToVar, info, new System.Collections.ArrayList()));
                sh.merge(left, "Differentiate the left side of the equation.");               
            }
            
            var right = new PolyOper(CEqTxt.RightSide.str, ProbInfo).derivative(info.RespectToVar, info, new System.Collections.ArrayList());

            sh.merge(right, "Differentiate the right side of the equation.");

            // ProbInfo is shared with later operations, and this flag remains set after
            // ImplicitDiff returns.
            ProbInfo.noExpandTrig = true;

            // The new equation joins the right sides of the last left and right derivative steps.
            // This relies on each of those steps having an equals sign.
            sh.add(new EquationStr(left.last).RightSide.str 
                + "=" + new EquationStr(right.last).RightSide.str, "Reform the equation by setting the left side equal to the right side.");

            //can't have y=y bc y can't ='s y
            //output becomes y'=y so it has to = something
            if (!new EquationStr(sh.last.Replace(info.FunctionVar + "'", info.SubVar)).get_equationComplete(info.SubVar))
            {
                // The equation is solved for v only when get_equationComplete reports it is not
                // already complete for v. The "-*" to "-1*" rewrite gives the solver a numeric
                // coefficient instead of a bare minus before a product.
                StepHolder sh2 = new EquationOperCore((sh.last.Replace(info.FunctionVar + "'", info.SubVar).Replace("-*", "-1*")), ProbInfo, info.SubVar).Solve();
                sh.merge(sh2);
            }

            //replace y with dy/dx which is just what the derivative would look like
            sh.replaceVarWithValue(info.SubVar, info.FunctionVar + "'");
            //the new ie = "dy/dx" goes in the Equal, just because it would/should not always go in that place necessarily
            sh.add("d" + info.FunctionVar + "/d" + info.RespectToVar + new EquationStr(sh.last).Equal + sh.rightSide()
                   , "Replace #" + info.FunctionVar + "'# with #d" + info.FunctionVar + "/d" + info.RespectToVar + "#.");

            //because of the crazy replacement stuff at the end of this, the regular graph
            //creating mechanism goes bad, so just erase what it does
            sh.graphInput = "";

            return sh;
        }

        /// <summary>
        /// Each pass records x「n+1」 from x「n」 and the loop stops once two successive approximations
        /// agree when both are rounded to Variables.GRoundVar places. Approximations that still
        /// differ after 100 passes (no real root near the start, or a cycle) throw, as there is
        /// no root to give.
        /// </summary>
        public StepHolder NewtonsMethod(string initial)
        {
            //x_r+1 = x_r - (f(x_r))/(f'(x_r))
            
            var sh = new StepHolder();
            string tmpStr = null;
            string expl = null;
            string derivStr = null;
            string approx = "";
            string newApprox = "";

            // SetEqualToZero moves everything to the left side, so the left side of CEqTxt is the
            // function f whose root is sought.
            sh.merge(SetEqualToZero());
            expl = "Newton's method is an algorithm for estimating the real roots of an equation.  " +
                    "Starting with an approximation #x「1」#, the process uses the derivative of the " +
                    "function at the estimate to create a tangent line that crosses the axis to" +
                    " produce the next approximation. This process contines until successive approximations are" +
                    " within the defined accuracy level, in this case #" + Variables.GRoundVar + "# decimal places.";

            tmpStr = "x「n+1」=x「n」-f(x「n」)/f'(x「n」)";
            sh.add(tmpStr, expl);

            tmpStr = "f(x)=" + CEqTxt.LeftSide.str;
            FunctionStr f_x = new FunctionStr(tmpStr);
            FunctionOper fo = new FunctionOper(tmpStr, ProbInfo);
            StepHolder sh2 = fo.Derivative("x", 1);
            sh2.CreateMoreSteps("Find the derivative of #" + tmpStr + "# for use in Newton's method.");
            sh2.CreateMoreSteps("Find the derivative of #" + tmpStr + "# for use in Newton's method.");
            sh.merge(sh2);
            FunctionStr d_fx = new FunctionStr(sh.last);
            // The ratio f/f' is built once as text. Each pass then substitutes the current
            // approximation for x into it.
            tmpStr = "(" + f_x.RightSide.str + ")/(" + d_fx.RightSide.str + ")";


            // n is the index of the approximation being used in the current pass, so the first
            // pass computes x「2」 from x「1」.
            int n = 1; //n = #' of calculations before answer
            int accuracy = Variables.GRoundVar;



            derivStr = tmpStr;
            // The starting value is converted to decimal text so that it can be substituted and
            // later passed to double.Parse.
            approx = new ExprStr(initial).toDecimalStr();
            newApprox = approx;
            do
            {
                // The check runs at the start of a pass, so at most 100 passes complete before the
                // exception is thrown.
                if (n > 100)
                {
                    throw new Exception("Newton's method does not converge from " + initial + ".");
                }
                approx = newApprox;
                sh.startPoly = "x「" + Convert.ToString(n + 1) + "」=";
                tmpStr = "x「" + Convert.ToString(n) + "」-f(x「" + Convert.ToString(n) + "」)/f'(x「" + Convert.ToString(n) + "」)";
                sh.add(tmpStr, "Setup the formula to find the #x「" + Convert.ToString(n + 1) + "」# approximation.");

                expl = "Substitute the value of #x「" + n + "」# into the next Newton's Method approximation.";
                // Example with f(x)=x^2-2 and x「1」=1: the text is "1-" followed by (1-2)/(2) with
                // x replaced. It simplifies to 1.5, and the next pass gives about 1.4167.
                tmpStr = approx + "-" + new ExprStr(derivStr).Substitute("x", approx);
                sh.add(tmpStr, expl);

                StepHolder sh3 = new StepHolder();
                sh3 = new PolyOper(tmpStr, ProbInfo).simplify(false); //normal version rounds
                // simplify(false) is used, and its last step is converted to decimal text, which
                // becomes the next approximation compared in the loop condition.
                newApprox = new ExprStr(sh3.last).toDecimalStr();

                sh.add(newApprox, "Simplify the right side of the equation to find #x「" + Convert.ToString(n + 1) + "」#.");

                n = n + 1; //go to actual approx + 1
            } while (Math.Round(double.Parse(approx), accuracy) != Math.Round(double.Parse(newApprox), accuracy));

            sh.startPoly = "";
            // The reported root is approx, the older of the two approximations that agreed when
            // rounded.
            sh.add(approx, "Since the #" + n + "th#" + " and #" + Convert.ToString(n - 1) + "#the approximations are equal to #" + Convert.ToString(Variables.GRoundVar / 2) + "# decimal places, #" + approx + "# is the approximation of the root.");



            return sh;
        }

        /// <summary>
        /// Finds all complex solutions of an equation that reduces to a single power of the
        /// variable equal to a value. It writes the right side in trigonometric form, applies De
        /// Moivre's theorem to get the modulus r and the angles, and lists one rectangular solution
        /// per root.
        /// </summary>
        public StepHolder SolveAllComplex()
        {
            var stepby = new StepHolder();

            ExprStr exprstr = null;
            string equation = null;
            string temp = null;

            // MoveSides with true arranges the equation for the complex case before the shape of
            // the left side is examined.
            stepby.merge(MoveSides(true /*last input boolean = isComplex*/));

            CompoundPolyStr leftSide = CEqTxt.LeftSide;

            // A left side with several terms is supported only when it has a fraction. Otherwise
            // the method records a not-supported step and returns.
            if (leftSide.numberOfTerms > 1 && !leftSide.hasFraction)
            {
                stepby.add("Not suported", "#" + CEqTxt.str + "# is not suported.");
            }
            else
            {
                var nVar = "";
                var qVar = "";
                // When the left side is a single factor whose degree test with argument 2 is not
                // 2, the expression inside its parentheses is stored as qVar. The equation then
                // becomes u raised to that degree.
                if (leftSide.getExpr(0).numerator.FactorCount == 1)
                {
                    if (leftSide.FindDegreeLagrange(Var, 2) != 2)
                    {
                        qVar = leftSide.getExpr(0).numerator.getFactor(0).insideParen.str;
                        var n = leftSide.FindDegreeLagrange(Var, 8);
                        // In the "u^n^" text, the carets around n mark the exponent, so the
                        // equation reads u to the n equals the right side.
                        this.CEqTxt = (new EquationStr("u^" + n + "^=" + CEqTxt.RightSide.str));
                        stepby.add(CEqTxt.str, "Substitue #u# for #" + qVar + "#" + " to get #" + CEqTxt.str + "#.");
                        // nVar is the solution of qVar=0 for z. It is added back to each u root
                        // later to give the z roots.
                        nVar = new EquationOper(qVar + "=0", ProbInfo, "z").Solve().rightSide();
                    }
                }

                // Isolate is set before Solve so the solver leaves the variable alone on one side.
                Isolate = true; //just to make sure
                stepby.merge(Solve());

                // De Moivre's theorem is applied only when the isolated left side is one term in
                // one variable. Otherwise only the solver steps are returned.
                if (CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.VarListNoConstantsA().Count == 1) //de-moivre for cubic might be different
                {
                    exprstr = new ExprStr(CEqTxt.LeftSide.str);
                    equation = CEqTxt.str;
                    if (!exprstr.IsFraction)
                    {                      
                        stepby.merge(new TrigPolyOper(CEqTxt.RightSide.str, ProbInfo).convertToTrigForm());

                        CompoundFactorStr cfs = new CompoundFactorStr(stepby.last);
                        stepby.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;
                        string trigform = stepby.last;
                        stepby.add(stepby.last, "Replace the right side of the equation with the trigonometric form.");
                        stepby.startPoly = "";
                        string na = exprstr.numerator.getPower(Var, 1).str;

                        // A power of 2 is handed back to the ordinary solver on the saved
                        // equation. All the steps built so far are discarded, and only that solve
                        // is returned.
                        if(float.Parse(na) == 2)
                        {
                            stepby = new StepHolder();
                            stepby.merge(new EquationOperCore(equation, ProbInfo, Var, "").Solve());
                            return stepby;
                        }

                        // The step chains the De Moivre form, the original right side and its
                        // trigonometric form into one line, with each "=" joining them.
                        temp = "r^" + na + "^" + "(" + "cos" + "(" + na + "θ" + ")" + "+" + "i" + "sin" + "(" + na + "θ" + ")" + ")" + "=" + CEqTxt.RightSide.str + "=" + trigform;
                        stepby.add(temp, "Use De Moivre's Theorem to find an equation for #" + Var + "#.");

                        this.CEqTxt = new EquationStr(stepby.last);

                        // cfs.frontTerm is the coefficient in front of the trigonometric factor,
                        // which is the modulus that r^na must equal.
                        temp = "r^" + na + "^=" + cfs.frontTerm.str;
                        stepby.add(temp, "Equate the modulus of the trigonometric form to #r^" + na + "^# to find the value of #r#.");

                        StepHolder newSt = new EquationOperCore(temp, ProbInfo, "r").Solve();
                        
                        newSt.CreateMoreSteps("Solve the equation for #r#.");
                        newSt.CreateMoreSteps("Solve the equation for #r#.");
                        stepby.merge(newSt);


                        // Only the first comma-separated solution for r is kept, converted to a
                        // decimal. The other solutions of r^na are not used.
                        string r = new ExprStr(new EquationStr(newSt.last).RightSide.str.Split(',')[0]).toDecimalStr();
                        stepby.add("r=" + r, "Find the approximate value of #r#.");


                        string b = new TrigTermStr(cfs.getFactor(0).insideParen.getExpr(0).str).inside.str;

                        // The argument b gains its periodic term in n, so substituting n=0, 1, ...
                        // produces the distinct angles.
                        b = b + "+2`n";

                        temp = "cos" + "(" + na + "θ" + ")" + "=" + "cos" + "(" + b + ")"; //2nπ
                        temp += " and ";
                        temp = temp + "sin" + "(" + na + "θ" + ")" + "=" + "sin" + "(" + b + ")";
                        stepby.add(temp, "Find the possible values of #θ#.");
                        temp = na + "θ" + "=" + b;
                        stepby.add(temp, "Finding all the possible values of #θ# leads to the equation #" + temp + "#.");

                        var insideTable = new ProbStep();
                        insideTable.Add(new Explanation("These are the complex solutions to {0}.", equation));

                        // The loop runs na times, once per root. Example: for na=3, k takes 0, 1
                        // and 2, giving three solutions.
                        for (int k = 0; k <= int.Parse(na) - 1; k++)
                        {
                            stepby.startPoly = "For n=" + k + ": ";
                            temp = na + "θ" + "=" + new PolyStr(b).Substitute("n", new ExprStr(Convert.ToString(k)).addplus());
                            stepby.add(temp, "Find the value of #θ# for #r=" + k + "#.");


                            newSt = new EquationOperCore(temp, ProbInfo, "θ").Solve();
                            newSt.CreateMoreSteps("Solve the equation for #θ#.");
                            stepby.merge(newSt);

                            string nStr = new EquationStr(newSt.last).RightSide.str;

                            temp = r + "(@cos(" + nStr + ")&+i@sin(" + nStr + ")&)";
                            stepby.startPoly = Var + "「" + k + "」=";
                            stepby.endPoly = "";
                            stepby.add(temp, "Use the values of #θ# and #r# to find a solution to the equation #" + equation + "#.");
                            newSt = new PolyOper(temp, ProbInfo).simplify(false);
                            newSt.CreateMoreSteps("Convert the solution to rectangular form.");
                            stepby.merge(newSt);
                            string solString = "";

                            // The prefix is the variable name plus the index, so it contains "u"
                            // when the variable is u, which is the substitution branch. In that
                            // case nVar is added back to turn each u root into a z root.
                            if (stepby.startPoly.Contains("u"))
                            {
                                string sh = "right shift";
                                // The shift label depends only on the sign of nVar. A negative
                                // value is reported as a left shift and anything else as a right
                                // shift.
                                if (new ExprStr(nVar).toDecimal() < 0)
                                {
                                    sh = "left shift";
                                }
                                stepby.startPoly = "";
                                stepby.endPoly = "";
                                // solString holds the simplified z value for the table, while the
                                // step added below shows the unsimplified sum.
                                solString = "z" + "「" + k + "」=" + new PolyOper(nVar + stepby.rightSide(), ProbInfo).simplify(false).lastOrOriginal(nVar + stepby.rightSide());

                                stepby.add("z" + "「" + k + "」=" + nVar + stepby.rightSide()
                                , "Substitute #" + qVar + "# for #u# to calculate the value of #z# after the " + sh + ".");
                            }
                            else
                            {
                                solString = "z" + "「" + k + "」=" + stepby.last;
                            }
                            // Each pass adds one row, so the table ends with a header plus na
                            // solutions.
                            insideTable.Add(new Explanation("{0}", solString));

                        }
                        stepby.startPoly = "";
                        stepby.endPoly = "";
                        stepby.Add(insideTable);
                    }
                }

            }
            return stepby;
        }


        /// <summary>
        /// Decides whether CEqTxt is one-to-one by solving it separately for x and for y. Getting
        /// several comma-separated values from either solve marks it as not injective.
        /// </summary>
        public StepHolder injective_oneToOne()
        {
            StepHolder s = new StepHolder();
            StepHolder sX = new StepHolder();
            StepHolder sY = new StepHolder();
            EquationStr eqClone = CEqTxt;

            // Each solve runs on its own EquationOper built from the text of CEqTxt, so neither
            // solve changes the equation used for the other.
            sX.merge(new EquationOper(CEqTxt.str, ProbInfo, "x").Solve());
            string eqX = sX.lastOrOriginal(CEqTxt.str);

            sY.merge(new EquationOper(CEqTxt.str, ProbInfo, "y").Solve());
            string eqY = sY.lastOrOriginal(CEqTxt.str);


            s.Add(new ProbStep
            {
                Explanation.MakeWordExplanation("Function is said to be injective or one-to-one if every element in " +
                                "the range is an image of at most one element from the domain."),
                new Explanation("An injective function is called a one-to-one function")
            });

            // The x solve is checked first. When both solves return several values, only the x
            // steps and the first message are added.
            if (eqX.Contains(",") || eqY.Contains(","))
            {
                if (eqX.Contains(","))
                {
                    s.merge(sX);
                    s.Add(new ProbStep
                    {
                        Explanation.MakeWordExplanation("There is more than {0} value for some {1} values, " +
                                                        "which means that {2} is not an equation of a function.", "y", "x", CEqTxt.str),
                        new Explanation("Not Injective (Not One-to-One)")
                    });
                }
                else
                {
                    s.merge(sY);
                    s.Add(new ProbStep
                    {
                        Explanation.MakeWordExplanation("There is more than {0} value for some {1} values, " +
                                                        "which means that {2} is not an equation of a one-to-one function.", "x", "y", CEqTxt.str),
                        new Explanation("Not Injective (Not One-to-One)")
                    });
                }

            }
            else
            {
                s.Add(new ProbStep
                {
                    Explanation.MakeWordExplanation("A function is said to be injective of one-to-one if every element " +
                                                    "in the range is an image of at most one element from the domain. In this " +
                                                    "case, the function is injective (one-to-one function)."),
                    new Explanation("Injective (One-to-One)")
                });
            }

            s.noGraphOverride = false;
            // The graph is drawn from eqClone, which refers to the same equation object CEqTxt
            // held when the method began.
            s.graphInput = s.getGraphInput(eqClone.str);

            return s;
        }


        /// <summary>
        /// Decides whether the function is onto by asking Range() for its range. The allRealNumbers
        /// flag on the merged steps selects the surjective or non-surjective conclusion.
        /// </summary>
        public StepHolder surjective_onTo()
        {

            //  Function is said to be a surjection or onto if every element in the range is an image of at least one element of the domain.
            //  This means the range of f(x) should be all real numbers for it to be surjective. If the range is not all real numbers, it 
            //  means that there are elements in range which are not the images for any of the elemnents of domain.
            //get the range using the range function, if it is all reals then return only an explanation about range
            //else explanation regarding the elements not being images of any of the elements of domain
            StepHolder s = new StepHolder();

            // Every occurrence of the left side's text in the equation is replaced by "f(x)" to
            // form the graph input.
            string graphIn = CEqTxt.str.Replace(CEqTxt.LeftSide.str, "f(x)");

            s.Add(new ProbStep
            {
                Explanation.MakeWordExplanation("Function is said to be a surjection or onto if every element in the " +
                                "range is an image of at least one element of the domain. This means the range of {0} must be " +
                                "all real numbers for the function to be surjective. If the range is not all real numbers, it means" +
                                " that there are elements in the range which are not images for any element from the domain.", CEqTxt.str),
                new Explanation("Range should be all real numbers")
            });

            s.merge(Range());


            // The flag is read after Range's steps are merged, so it reflects the result Range
            // set.
            if (s.allRealNumbers)
            {
                s.Add(new ProbStep
                {
                    Explanation.MakeWordExplanation("A function is said to be surjective or onto if every element of the " +
                                    "range is an image of at least one element from the domain."),
                    new Explanation("Surjective (Onto)")
                });
            }
            else
            {
                s.Add(new ProbStep
                {
                    Explanation.MakeWordExplanation("The range is not all real numbers, which means there is {0} that is an image for no " +
                                    "element from the domain.", "y"),
                    new Explanation("Not Surjective")
                });
            }
            s.noGraphOverride = false;
            s.graphInput = graphIn;
            return s;
        }

        /// <summary>
        /// Builds a polynomial in x from the comma-separated roots in CEqTxt. It adds the conjugate
        /// of each complex root and multiplies the factors (x-(r)) together.
        /// </summary>
        public StepHolder FindTheEqGivenTheRoots()
        {
            StepHolder sh = new StepHolder();
            Collection<string> rootsCol = new Collection<string>();
            // Each root is added as given. Any root containing "i" also adds its conjugate, unless
            // that exact text is already in the list.
            foreach (var t in CEqTxt.str.Split(','))
            {
                rootsCol.Add(t);
                if (t.Contains("i"))
                {
                    string tmp = new PolyStr(t).getComplexConj().str;
                    if (!rootsCol.Contains(tmp)) //for complex conj.
                    {
                        rootsCol.Add(tmp);
                    }
                }
            }

            string poly = "";
            string str = "";

            sh.add("y=0 at the roots", "Roots (also called zeros) are the points where the graph intercepts" +
                                       " with the x-axis #(y=0)#.");
            foreach (string r in rootsCol)
            {
                // Example: the root "3" gives "(x-(3))", which simplifies to x-3 and is added to
                // the product as "(x-3)".
                string s = "(x-(" + r + "))";
                string simped = new PolyOper(s, ProbInfo).simplify(false).last;
                poly = poly + "(" + simped + ")";
                str = str + "(" + r + ",0),";
                sh.add("The factor is (" + simped + ")" ,
                    "The root at #x=" + r + "# was found by solving for " +
                    "#x# when #" + s + "=y# and #y=0# (#y=0#" +
                    " because the root is the x-intercept).");

            }
            sh.startPoly = "y=";
            sh.add(poly, "Combine all the factors into a single equation.");

            StepHolder multiply = new PolyOper(poly, ProbInfo) {ForceDivideOut = true}.simplify(false);
            multiply.CreateMoreSteps("Multiply all the factors to simplify the equation" +
                                " #y=" +
                                poly.TrimEnd('*') + "#.");
            sh.merge(multiply);

            sh.graphInput = sh.last + "_" + str.TrimEnd(',').Replace("),(", ")_(");
            return sh;
        }


        /// <summary>
        /// Multiplies out the left side and then the right side of CEqTxt, updating CEqTxt after
        /// each side that produced steps.
        /// </summary>
        public StepHolder Multiply()
        {
            StepHolder sh = new StepHolder();

            // While the left side is multiplied, the right side is attached as a suffix, so the
            // steps show as whole equations.
            sh.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            StepHolder left = new PolyOper(CEqTxt.LeftSide.str, ProbInfo).multiply();

            // An empty last step means the multiply made no change, so CEqTxt is left as it was.
            if (left.last != "")
            {
                sh.merge(left);
                CEqTxt = new EquationStr(sh.lastOrOriginal(CEqTxt.LeftSide.str));
            }

            // The right side pass is prefixed with the current left side. This prefix is still set
            // on the returned StepHolder.
            sh.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;
            sh.endPoly = "";
            sh.merge(new PolyOper(CEqTxt.RightSide.str, ProbInfo).multiply());
            if (sh.last != "")
            {
                CEqTxt = new EquationStr(sh.last);
            }

            return sh;
        }



        /// <summary>
        /// Finds the vertex of an absolute-value graph. It first solves for one variable, then
        /// passes the right side of the result to AbsSimplePolyOper.FindAbsVertex.
        /// </summary>
        public StepHolder FindAbsVertex()
        {
            StepHolder s = new StepHolder();
            StepHolder isolate = new StepHolder();
            // eqClone keeps the equation object CEqTxt referred to before Solve ran, and is used
            // if the equation has to be solved again for x.
            EquationStr eqClone = CEqTxt;
            string var = "";
            //Solve for the variable
            isolate.merge(Solve());
            // Several comma-separated results mean solving for y did not give a single expression.
            // The equation is then solved for x instead, and CEqTxt is replaced by that result.
            if (isolate.lastOrOriginal(CEqTxt.str).Contains(","))
            {
                s.merge(new EquationOperCore(eqClone.str, ProbInfo, "x").Solve());
                CEqTxt = new EquationStr(s.lastOrOriginal(eqClone.str));
                var = "x";
            }
            else
            {
                s.merge(isolate);
                var = "y";
            }

            s.CreateMoreSteps("Solve for #" +
                              var +
                              "# to get #" + s.lastOrOriginal(CEqTxt.str) + "#.");
            s.merge(new AbsSimplePolyOper(new EquationStr(s.lastOrOriginal(CEqTxt.str)).RightSide.str, ProbInfo).FindAbsVertex());
            return s;
        }


        /// <summary>
        /// Builds the steps for graphing a line from its points at x=0 and x=1. It then sets graph
        /// input that frames a window around the intercept.
        /// </summary>
        private StepHolder GraphLinearByFindingTwoPoints(bool isFunction, string start, string rightSide, string newStr)
        {
            StepHolder pI = new StepHolder();

            const string intro1 = "The function is linear, which means that it can be graphed using any two points from the graph.";
            const string intro2 = "The equation is linear, which means that it can be graphed using any two points from the graph.";
            pI.add(
                start + rightSide +
                " is linear",
                isFunction ? intro1 : intro2);


            // The value at x=0 gives the intercept stored in xInt and used later for the window.
            StepHolder tmpSt = new FunctionOper(newStr, ProbInfo).Evaluate("+0", false);

            tmpSt.CreateMoreSteps(string.Format("Find the first point when #x=0#. In this case, #y={0}# and the point is #(0,{0})#.", tmpSt.rightSide()));

            pI.startPoly = "y=";
            pI.merge(tmpSt);
            string firstPoint = "";
            string xInt;
            // Decimal values are rounded to three places for the point text. Other values keep
            // their exact form.
            if (new ExprStr(tmpSt.rightSide()).hasDecimal())
            {
                firstPoint = "(0," + Math.Round(new ExprStr(tmpSt.rightSide()).toDecimal(), 3) + ")";
                xInt = Math.Round(new ExprStr(tmpSt.rightSide()).toDecimal(), 3).ToString();
            }
            else
            {
                firstPoint = "(0," + tmpSt.rightSide() + ")";
                xInt = tmpSt.rightSide();
            }

            tmpSt = new FunctionOper(newStr, ProbInfo).Evaluate("+1", false);
            tmpSt.CreateMoreSteps("Find another point when #x=1#. In this case, #y=" + tmpSt.rightSide() + "# and the point is #(1," + tmpSt.rightSide() + ")#.");
            pI.merge(tmpSt);

            string secondPoint = "";
            if (new ExprStr(tmpSt.rightSide()).hasDecimal())
            {
                secondPoint = "(1," + Math.Round(new ExprStr(tmpSt.rightSide()).toDecimal(), 3) + ")";
            }
            else
            {
                secondPoint = "(1," + tmpSt.rightSide() + ")";
            }

            pI.startPoly = "";
            pI.add(firstPoint + "," + secondPoint, "Any line can be graphed using two points. In this case, " +
                                                   "the two points are #"+ firstPoint + "# and #" + secondPoint + "#.");

            pI.noGraphOverride = false;
            pI.graphInput = firstPoint + "_" + secondPoint + "_" + "y=" + rightSide;

            double newXInt = new ExprStr(xInt).toDecimal();

            // The window is centred at x=0, halfway between the origin and the intercept. Example:
            // an intercept of 6 centres it at (0,3).
            PointStr tmpZero = new PointStr("(0," + (newXInt/2) + ")");

            //figures out the height of the picture based on the top and bottom
            string newWin = (newXInt == 0) ? "10" : new PolyOper("(" + Math.Abs(newXInt)/2+")*(4/3)", ProbInfo).simplify(false).toExprStr().toDecimalStr();
            // The height is half the absolute intercept times 4/3, or 10 when the intercept is 0.
            // For an intercept of 6 this gives 4, replacing the two-point graph input set above.
            pI.graphInput = "StartWindow:" + tmpZero.X.toDecimalStr() + "," + tmpZero.Y.toDecimalStr() + "," + newWin + "," + CEqTxt.str + ":EndWindow_"
                            + "(0," + xInt + ")";

            return pI;
        }
    }
}
