/*
 * Solves one equation or inequality, held in CEqTxt, for the variable in Var and records every
 * change as steps in a StepHolder. Solve is the entry point: it strips extra parentheses and
 * passes an unfinished equation to SolveIt, which sends absolute values and radicals to
 * SolveAbsOrRadical and everything else to SolveFor; Solve then adds domain checks, solution
 * validation and decimal approximations. Most steps replace CEqTxt with the text of their last
 * step, so each later call works on the equation as the previous call left it. Sub-problems are
 * solved by new instances of this class, and two stack checks throw when too many solving frames
 * are on the call stack. Other helpers rewrite an equation as a function, put it in standard form,
 * keep only real solutions and find a common root of two numbers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Solver;
using Solver.Input;
using Solver.Core;
using Solver.Equations;

namespace Solver.Equations
{
    class EquationOperCore : EquationOperShortcuts
    {

        private EquationStr _saveEq;

        public bool IsGraphAlready;




        /// <summary>
        /// Sets every solving option at once. Unlike the shorter constructors, it leaves
        /// OrigEquation unset.
        /// </summary>
        public EquationOperCore(string eqToSolve, ProblemInfo pInfo, string varToSolveFor, bool isolateOnly, bool noTrigPeriod = false, bool multiplicity = false, bool noMinimizeTrig = false, bool onlyOneTrig = false, bool noRational = false)
        {


            CEqTxt = new EquationStr(eqToSolve);
            ProbInfo = pInfo;
            Var = varToSolveFor;
            NoTrigPeriod = noTrigPeriod;
            Isolate = isolateOnly;
            Multiplicity = multiplicity;
            OnlyOneTrig = onlyOneTrig;
            NoMinimizeTrig = noMinimizeTrig;
            NoRational = noRational;
        }








        public EquationOperCore(string eqToSolve, ProblemInfo pInfo, string varToSolveFor = "")
        {


            // Replaces control character 7 with θ before parsing, so that the stored text and
            // OrigEquation both carry θ.
            eqToSolve = eqToSolve.Replace(((char)7).ToString(), "θ");

            CEqTxt = new EquationStr(eqToSolve);
            ProbInfo = pInfo;
            Var = varToSolveFor;
            OrigEquation = CEqTxt.str;
        }


        /// <summary>
        /// Takes the original equation text from the caller. The nested solves in this class pass
        /// "" for it.
        /// </summary>
        public EquationOperCore(string eqToSolve, ProblemInfo pInfo, string varToSolveFor, string origEq)
        {
            CEqTxt = new EquationStr(eqToSolve);
            ProbInfo = pInfo;
            Var = varToSolveFor;
            OrigEquation = origEq;
        }


        /// <summary>
        /// Takes a snapshot of the current stack. Only when it holds more than 30 frames does it
        /// count the frames from index 5 upward whose method name is exactly "solveIt", and it
        /// throws a plain Exception after the sixth one. Solve calls this before any work, so a
        /// deep chain of nested solves ends in that exception.
        /// </summary>
        public void CheckStackTrace(int n)
        {

            var st = new StackTrace(true);
            if (st.FrameCount > 30)
            {
                int count = 0;
                for (int i = 5; i <= st.FrameCount - 1; i++)
                {


                    if (st.GetFrame(i).GetMethod().Name == "solveIt")
                    {
                        count += 1;
                        if (count > 5)
                        {
                            throw new System.Exception();
                        }
                    }



                }
            }
        }


        /// <summary>
        /// Two variables are needed. The one that is not funcOf becomes Var and is solved for;
        /// after a complete solve, the right side becomes the body of f(funcOf). For example, with
        /// x and y and funcOf "x", Var becomes "y", and a solved "y=2x+1" adds the step
        /// "f(x)=2x+1". Three or more variables, or only one, give a single "Cannot rewrite" step.
        /// </summary>
        public StepHolder Rewrite(string funcOf)
        {
            var r = new StepHolder();

            if (CEqTxt.varList().Count == 2)
            {
                string other = CEqTxt.getVar(CEqTxt.getVar(0) == funcOf ? 1 : 0);
                this.Var = other;
                r.merge(this.Solve());
                // Reads CEqTxt after Solve, so this depends on the solving steps having left the
                // solved equation there.
                if (CEqTxt.get_equationComplete(Var))
                {
                    string eq = "f(" + funcOf + ")=" + CEqTxt.RightSide.str;
                    string expl = String.Format("To rewrite as a function of #{0}# (#f({0})#), write the equation so that #{1}# is by itself on one side of the equal sign and an expression involving only #{0}# is on the other side.", funcOf, Var);

                    r.add(eq, expl);
                }
            }
            else if (CEqTxt.varList().Count > 2)
            {
                r.add("Cannot rewrite", "The equation cannot be rewritten as a function because there are more than two variables.");
            }
            else if (CEqTxt.varList().Count == 1)
            {
                r.add("Cannot rewrite", "The equation cannot be rewritten as a function because there is only one variable.");
            }
            return r;

        }



        /// <summary>
        /// Counts every stack frame whose text form contains func and throws a plain Exception once
        /// the count exceeds n. Solve calls it with 50 and "solve", so more than 50 matching frames
        /// end the solve.
        /// </summary>
        public void CheckFunctionDepth(int n, string func)
        {
            var st = new StackTrace(true);

            int count = 0;
            for (int i = 0; i <= st.FrameCount - 1; i++)
            {


                if (st.GetFrame(i).ToString().Contains(func))
                {
                    count += 1;
                    if (count > n)
                    {
                        throw new System.Exception();
                    }
                }


            }
        }

        /// <summary>
        /// Clears extra parentheses on the left side and then on the right side. Each side is
        /// processed as its own polynomial. The holder's endPoly or startPoly adds the untouched
        /// side to every step, so each step shows the whole equation. CEqTxt is rebuilt after each
        /// side, so the right-side check and its startPoly use the left side as already cleaned.
        /// </summary>
        public StepHolder RemoveAllExtraParen()
        {
            var r = new StepHolder();

            if (CEqTxt.LeftSide.hasParen)
            {
                r.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
                var removeparen = new CompoundPolyOper(CEqTxt.LeftSide.str, ProbInfo);
                r.merge(removeparen.removeExtraParen());
            }
            if (r.last != "")
            {
                CEqTxt = new EquationStr(r.last);
            }

            if (CEqTxt.RightSide.hasParen)
            {
                // Clears the left-side suffix first. Otherwise the right-side steps would also get
                // "=right" appended.
                r.endPoly = "";
                r.startPoly = CEqTxt.LeftSide.str + CEqTxt.Equal;
                var removeparen = new CompoundPolyOper(CEqTxt.RightSide.str, ProbInfo);

                r.merge(removeparen.removeExtraParen());

            }
            if (r.last != "")
            {
                CEqTxt = new EquationStr(r.last);
            }

            return r;
        }


        public StepHolder Solve()
        {
            return Solve(false, false, false, false, false, false);
        }

        public StepHolder Solve(bool dontMultiply)
        {
            return Solve(dontMultiply, false);
        }

        /// <summary>
        /// ORs the argument with the current DivideIt field. Because the full overload then stores
        /// the result back, a DivideIt that is already true stays true through later calls.
        /// </summary>
        public StepHolder Solve(bool dontMultiply, bool divideIt)
        {
            return Solve(dontMultiply, (divideIt | DivideIt), false, false, false, false);
        }




        /// <summary>
        /// Returns an empty holder for text that is neither an equation nor an inequality, or that
        /// holds the "\\" marker. If Var is already isolated, only simplification runs. Otherwise
        /// it converts decimal exponents, can simplify first, and calls SolveIt. Then it handles
        /// results with no variable left, domain limits on always-true answers, shortcut sub-solves
        /// when start is set, and validation. Finally it clears the graph input for results that
        /// cannot be graphed and can append a decimal approximation of the solutions.
        /// </summary>
        public StepHolder Solve(bool dontMultiply, bool divideIt, bool noValidate, bool start, bool simplifyBeforeChecks, bool convDecimal = false)
        {





            StepHolder nexthold = new StepHolder();

            // These flags are fields, so they stay in force for the helper methods called during
            // this solve.
            NoValidate = noValidate;
            DivideIt = divideIt;


            // Keeps the text as it was before any rewriting. The domain check and
            // ValidateSolutionsEq need the original equation, because squaring, clearing
            // denominators and similar steps can bring in values that do not satisfy it.
            var origEq = CEqTxt.str;

            var origEqObj = new EquationStr(origEq);



            if (!(CEqTxt.isEquation | CEqTxt.IsInequality))
            {
                return nexthold;

            }

            // Both depth checks run on every call and throw when nested solving goes too deep.
            CheckStackTrace(200);
            CheckFunctionDepth(50, "solve");

            // "\\" marks a plus-or-minus pair in solution text (the decimal step below expands it
            // into + and -). Such a text is treated as already solved and produces no steps.
            if (CEqTxt.str.Contains("\\"))
            {
                return nexthold;
            }

            // Parentheses are removed before the completeness test. Its steps are merged only in
            // the already-solved branch. In the other branch, only the rewritten CEqTxt carries
            // forward.
            var remParenR = RemoveAllExtraParen();
 

            if (CEqTxt.get_equationComplete(Var) == false)
            {



                nexthold.merge(RewriteWithFractionalExponents(), "Rewrite decimal exponents as fractions.");


                if (simplifyBeforeChecks)
                {


                    nexthold.merge(Simplify(divideIt));


                }

                nexthold.merge(SolveIt(dontMultiply, divideIt));






                if (!nexthold.problemComplete)
                {

                    nexthold.merge(checkForNoVar());
                }

                // An identity whose original had the variable in a denominator is not true for
                // every real number. The domain result is merged only when it is not all reals or
                // its text mentions an exception.
                if (nexthold.alwaysTrue && origEqObj.HasVarInDenom())
                {

                    var domainHolder = new EquationOper(origEq, ProbInfo, Var).Domain(false);
                    if (!(domainHolder.allRealNumbers) | domainHolder.last.Contains("except"))
                    {
                        nexthold.merge(domainHolder, "Remove all values for #" + Var + "# that are not in the domain.");
                    }


                }

                else if (start && !nexthold.noSolution)
                {
                    //check for shortcut solutions
                    if (nexthold.last != "")
                    {
                        // Continues from the last step, so the shortcut test sees the equation as
                        // SolveIt left it.
                        CEqTxt = new EquationStr(nexthold.last);
                    }
                    // Tries checkSubSolve only on an unfinished, single-branch result: no "Real :"
                    // marker, no "or", and a non-empty Equal2 from the MultiIneqStr parse. If
                    // checkSubSolve does not complete the problem, a final "No Algebraic Solution"
                    // step is added and the method returns without the graph and decimal handling
                    // below.
                    if (!(CEqTxt.get_equationComplete(Var)) && !CEqTxt.str.Contains("Real :" + Var) && !CEqTxt.str.Contains("or") && new MultiIneqStr(CEqTxt.str).Equal2 != "")
                    {
                        nexthold.merge(checkSubSolve());

                        if (nexthold.problemComplete)
                        {
                            if (CEqTxt.IsInequality)
                            {
                                // Gives the graph a text form of the inequality's solution set in
                                // which unions are written with underscores.
                                nexthold.graphInput = nexthold.LastOrOriginalReplaceUnionWithUnderscore(CEqTxt.str);
                            }







                            return nexthold;
                        }
                        else
                        {
                            nexthold.add("No Algebraic Solution", "This equation cannot be solved algebraically.");
                            nexthold.problemComplete = true;
                            return nexthold;
                        }


                    }
                    else if (CEqTxt.get_equationComplete(Var))
                    {
                        // Checks the solutions against the original whenever the solve may have
                        // added extraneous roots: radicals, logarithms, a variable in a
                        // denominator, fractional exponents, or a holder that asked for final
                        // validation.
                        if (nexthold.finalValidate | origEqObj.hasVarInRadical() | origEqObj.hasLogOrLn | origEqObj.HasVarInDenom() | origEqObj.hasFracExp())
                        {

                            nexthold.merge(ValidateSolutionsEq(origEq));



                        }
                    }
                }






                // Once a single-valued equation has a right side with no variable, the last step
                // becomes the current equation and the validation request is cleared.
                if (CEqTxt.Equal == "=" && nexthold.finalValidate == true && !(nexthold.noSolution | nexthold.alwaysTrue | CEqTxt.RightSide.hasVariable()))
                {
                    CEqTxt = new EquationStr(nexthold.last);
                    nexthold.finalValidate = false;
                    CEqTxt = new EquationStr(nexthold.last);
                }

            }
            else
            {
                nexthold.merge(remParenR);
                if (CEqTxt.LeftSide.numberOfTerms == 1 && CEqTxt.RightSide.numberOfTerms == 1 && CEqTxt.RightSide.getExpr(0).numerator.FactorCount > 1 && CEqTxt.RightSide.hasVariable())
                {
                    //prevents this : SolveFor;z:=z=@(1)/(6)*Real*Real;z:=Simplify(Real);z:=Problem complete
                }
                else
                {
                    // Only the right side is simplified, because Var already stands alone on the
                    // left.
                    nexthold.merge(SimplifyRightSide(false, false, false, true, false));
                }


            }


            // A graph is not offered when there is no solution, when every value works, when the
            // result contains "and" or "or", or when a step asked for no graph.
            if (nexthold.noGraphOverride | nexthold.noSolution | nexthold.alwaysTrue | nexthold.last.Contains("and") | nexthold.last.Contains("or"))
            {
                nexthold.graphInput = "";
            }



            // Adds a decimal approximation when convDecimal is set. Otherwise it does so only on
            // the starting call, for a complete, real, variable-free right side that contains a
            // fractional exponent, radical, logarithm, π or e. Since & binds tighter than &&,
            // start is combined with the real-and-complete test before the kind-of-value test.
            if (convDecimal || ((CEqTxt.hasImag() == false) && CEqTxt.get_equationComplete(Var) == true && CEqTxt.RightSide.hasVariableNoConst == false) & start && (CEqTxt.RightSide.hasFracExpNew() || CEqTxt.RightSide.hasRadical || CEqTxt.RightSide.hasLog || CEqTxt.RightSide.hasPI || CEqTxt.RightSide.hasE()))
            {



                string dec = "";

                // Each comma-separated solution is converted on its own. A plus-or-minus solution
                // a\\b gives two decimals, for a+b and a-b, so the list can be longer than the
                // exact one.
                foreach (string sol in CEqTxt.RightSide.str.Split(','))
                {
                    if (sol.Contains("\\"))
                    {
                        string d = new CompoundExprStr(sol.Replace("\\", "+")).toDecimalStr() + ",";
                        if (d != "")
                        {
                            dec += d;
                        }

                        d = new CompoundExprStr(sol.Replace("\\", "-")).toDecimalStr() + ",";
                        if (d != "")
                        {
                            dec += d;
                        }
                    }
                    else
                    {
                        string d = new CompoundExprStr(sol).toDecimalStr() + ",";
                        if (d != "")
                        {
                            dec += d;
                        }
                    }



                }
                dec = dec.TrimEnd(',');
                // The approximation is attached only when it differs from the exact text. It joins
                // the last step as "Var APPROX values", and when a quadratic form is present it is
                // also wrapped there in <N>…<n>.
                if (dec != CEqTxt.RightSide.str)
                {

                    nexthold.AddToLastStep(new Solver.Solver2.Explanations.Explanation("{0}", Var + "APPROX" + dec));
                    if (nexthold.quadraticForm != null)
                    {
                        nexthold.quadraticForm += "<N>" + Var + "APPROX" + dec + "<n>";
                    }
                }
            }





            return nexthold;


        }


        /// <summary>
        /// Solves normally and then sorts each comma-separated value of the final right side by
        /// whether it contains an imaginary part. Each value gets an explanation step, and the real
        /// ones are joined after the left side and the relation. For example, "x=2,3i" ends as
        /// "x=2". If every value is imaginary, the final step is the left side and the relation
        /// with nothing after them.
        /// </summary>
        public StepHolder SolveOnlyReal()
        {

            StepHolder nexthold = Solve();
            EquationStr eqC = new EquationStr(nexthold.last);

            StepHolder hold = new StepHolder();


            string newsol = eqC.LeftSide.str + eqC.Equal;

            foreach (string sol in eqC.RightSide.str.Split(','))
            {
                if (new ExprStr(sol).hasImag())
                {
                    hold.add(sol + " is not a real number", "The letter #i# represents an imaginary component, and is not a real number. Do not add #" + sol + "# to the final answer.");


                }
                else
                {
                    hold.add(sol + " is a real number", "There are no imaginary components. Add #" + sol + "# to the final answer.");
                    newsol += sol + ",";
                }

            }

            newsol = newsol.TrimEnd(',');
            hold.add(newsol, "The final answer is the list of values not containing imaginary components.");


            nexthold.merge(hold, "Remove all values that contain imaginary components.");

            return nexthold;



        }

        /// <summary>
        /// Acts only on equations with no variable at all; otherwise the holder comes back empty.
        /// Products or the ";3;" marker are simplified as a whole first. Then each term of each
        /// side is simplified on its own and joined back with "*" or a leading sign. If the result
        /// still contains a non-constant variable, it records "No Solution"; otherwise it solves
        /// the numeric equation, which yields the true or false result.
        /// </summary>
        public StepHolder SolveCheck()
        {
            var nexthold = new StepHolder();


            string cIn = "";


            if (CEqTxt.str.Contains("*") || CEqTxt.str.Contains(";3;"))
            {
                StepHolder s = Simplify(true);
                CEqTxt = new EquationStr(s.lastOrOriginal(CEqTxt.str));
            }



            if (CEqTxt.hasVariable() == false)
            {
                foreach (CompoundExprStr expr in CEqTxt.LeftSide.getExprAll())
                {
                    // Left-side terms are simplified with these flags set, while the right-side
                    // terms below use the default PolyOper settings.
                    var sExpr = new PolyOper(expr.str, ProbInfo) { Orig = true, DontConvertToReal = true, NoDoubleTriple = true, ForceArrange = true, CombineNumericLogs = true };
                    if (expr.oper == "*")
                    {
                        // A factor joined by "*" keeps the multiplication and loses its own
                        // leading sign. Other terms are given an explicit sign so that the pieces
                        // join into valid text.
                        cIn += "*" + new ExprStr(sExpr.simplify().lastOrOriginal(expr.str)).removeFrontOper();

                    }
                    else
                    {
                        cIn += new ExprStr(sExpr.simplify().lastOrOriginal(expr.str)).addplus();


                    }

                }
                cIn += CEqTxt.Equal;

                foreach (CompoundExprStr expr in CEqTxt.RightSide.getExprAll())
                {
                    if (expr.oper == "*")
                    {
                        cIn += "*" + new ExprStr(new PolyOper(expr.str, ProbInfo).simplify().lastOrOriginal(expr.str)).removeFrontOper();

                    }
                    else
                    {
                        cIn += new ExprStr(new PolyOper(expr.str, ProbInfo).simplify().lastOrOriginal(expr.str)).addplus();


                    }
                }







                if (new PolyStr(cIn).hasVariableNoConst == false)
                {
                    nexthold.merge(new EquationOperCore(cIn, ProbInfo, Var, "").Solve());
                }
                else
                {
                    nexthold.add("No Solution", "No Solution");
                    nexthold.problemComplete = true;
                }

            }

            return nexthold;
        }



        /// <summary>
        /// Builds the text to plot, or returns "". It accepts a first-order equation in x or y
        /// alone, or a complete equation in both x and y. Results containing "No Solution" or
        /// "Always" are rejected. Leading plus signs are dropped, and every term is rewritten as
        /// numerator or numerator/(denominator).
        /// </summary>
        public string IsGraphable(string ins)
        {
            var eqE = new EquationStr(ins);
            string retstr = "";

            if (!ins.Contains("No Solution") & !ins.Contains("Always"))
            {

                var eq = eqE.LeftSide.replaceFrontPlus() + eqE.Equal + eqE.RightSide.replaceFrontPlus();

                if (eqE.varList().Count == 1)
                {
                    // | binds tighter than &&, so this reads as (x or y present) and order 1.
                    if (eqE.hasVariable("x") | eqE.hasVariable("y") && eqE.order == 1)
                    {
                        retstr = eq;
                    }
                }
                else if (eqE.varList().Count == 2 && eqE.hasVariable("x") & eqE.hasVariable("y") && eqE.EquationComplete)
                {
                    retstr = eq;
                }


                EquationStr newEq = new EquationStr(retstr);

                // A comma-separated right side becomes two plots joined by "_", for example
                // "y=a_y=b". Only the first two values are used.
                if (newEq.RightSide.str.Contains(","))
                {
                    retstr = "y=" + newEq.RightSide.str.Split(',')[0];

                    retstr += "_y=" + newEq.RightSide.str.Split(',')[1];
                }


                // Removes the "@" and "&" marks before the sides are rebuilt.
                retstr = retstr.Replace("@", "").Replace("&", "");

                eqE = new EquationStr(retstr);

                retstr = "";
                foreach (CompoundExprStr side in eqE.LeftSide.getExprAll())
                {
                    retstr += side.numerator.str;
                    if (side.IsFraction) { retstr += "/(" + side.denominator.str + ")"; }
                }


                retstr += eqE.Equal;

                foreach (CompoundExprStr side in eqE.RightSide.getExprAll())
                {
                    retstr += side.numerator.str;
                    if (side.IsFraction) { retstr += "/(" + side.denominator.str + ")"; }
                }


                // When nothing plottable was produced, a one-variable inequality is still returned
                // unchanged, so that its solution set can be drawn.
                if (retstr == "")
                {
                    eqE = new EquationStr(ins);
                    if (eqE.variableNoConstantsCount == 1 && eqE.IsInequality)
                    {
                        return ins;
                    }
                }

            }
            return retstr;



        }




        /// <summary>
        /// For an equation with Var inside an absolute value or radical, it repeats
        /// SolveAbsOrRadical until neither remains, the problem completes, or 10 passes have run.
        /// Otherwise it simplifies mixed numbers and sends a linear single-term equation straight
        /// to SolveFor. Anything else, including trig, goes through shortcut checks first and then
        /// SolveFor, and the method returns as soon as a step completes the problem.
        /// </summary>
        public StepHolder SolveIt(bool dontMultiply, bool divideIt)
        {






            StepHolder alterStates = new StepHolder();

            int alterCount = 0;


            if (CEqTxt.hasVarInABS(Var) || CEqTxt.hasVarInRadical(Var))
            {

                do
                {
                    alterStates.merge(SolveAbsOrRadical());
                    alterCount += 1;
                } while ((CEqTxt.hasVarInABS(Var) || CEqTxt.hasVarInRadical(Var)) && alterCount != 10 && !alterStates.problemComplete);


            }
            else
            {


                if (CEqTxt.hasMixedNumber())
                {
                    alterStates.merge(Simplify(false, false));
                }
                if (CEqTxt.SingleExprWithVariable(Var) && CEqTxt.IsLinear)
                {

                    alterStates.merge(SolveFor(dontMultiply, divideIt));


                }

                else
                {
                    if (CEqTxt.hasTrig)
                    {

                        alterStates.merge(checkForShortcutSolutions());
                        if (alterStates.problemComplete)
                        {
                            return alterStates;
                        }
                        // Trig equations are simplified after the first shortcut check fails, so
                        // that the second check below sees the simplified form.
                        alterStates.merge(Simplify(false, false));

                    }

                    if (alterStates.problemComplete)
                    {
                        return alterStates;
                    }
                    else
                    {

                        alterStates.merge(checkForShortcutSolutions());
                        if (alterStates.problemComplete)
                        {
                            return alterStates;
                        }

                        alterStates.merge(SolveFor(dontMultiply, divideIt));


                        if (alterStates.problemComplete)
                        {
                            return alterStates;
                        }
                    }

                }



            }



            return alterStates;

        }

        /// <summary>
        /// Simplifies powers of square roots and tries shortcuts on both orderings of the sides. It
        /// then replaces subexpressions with placeholder variables and solves for the placeholder
        /// that wraps Var, with Isolate set so that only isolation happens. Afterwards it
        /// substitutes the originals back into every step. An isolated absolute value is then
        /// removed by taking cases, or rewritten as a square root and squared if a radical remains.
        /// A radical is removed by squaring both sides. Later passes happen through the SolveIt
        /// loop.
        /// </summary>
        public StepHolder SolveAbsOrRadical()
        {



            StepHolder r = new StepHolder();
            string changeVar = "";
            bool holdIflagAbs = false;
            bool holdIflagRadical = false;

            string newEq = "";
            var oldEq = CEqTxt;






            // StepReplacer records each replaced subexpression: used lists the placeholder names,
            // and get_val gives back the text each one replaced.
            var stepRe = new StepReplacer(true, false, "", false, false);

            if ((CEqTxt.LeftSide.HasSquaredRootWithPower()))
            {
                r.merge(SimplifyLeftSide(true, false));
            }




            if ((CEqTxt.RightSide.HasSquaredRootWithPower()))
            {
                r.merge(SimplifyRightSide(true, false, false, false, false));
            }
            if ((r.problemComplete))
            {
                return r;
            }


            r.merge(checkForShortcutSolutions());
            if ((r.problemComplete))
            {
                return r;
            }
            // Swapping sides lets the shortcut check run on the other arrangement. Without it, a
            // shortcut that matches only one ordering would be missed.
            r.merge(SwapSides());
            r.merge(checkForShortcutSolutions());










            if ((r.problemComplete))
            {
                return r;
            }






            if (CEqTxt.hasVarInABS(Var))
            {



                newEq = stepRe.replaceOutEq(CEqTxt);

                int count = 0;

                // Picks the first placeholder whose replaced text has Var inside an absolute
                // value. If none matches, the last placeholder is used. The first entry is read
                // before any bounds test, so at least one replacement is expected here.
                do
                {
                    changeVar = System.Convert.ToString(stepRe.used[count]);
                    count += 1;
                } while (!(new ExprStr(stepRe.get_val(changeVar)).hasVarInABS(Var)) && count <= stepRe.used.Count - 1);




                holdIflagAbs = true;

            }

            else if (CEqTxt.hasVarInRadical(Var))
            {


                newEq = stepRe.replaceOutEq(CEqTxt);
                // For radicals, the placeholder is the one getFirstRootval gives for Var.
                changeVar = stepRe.getFirstRootval(Var);

                holdIflagRadical = true;

            }


            if (newEq != "")
            {

                // Isolate = true makes the nested SolveFor stop once the placeholder stands alone,
                // without dividing or factoring. The real work on the absolute value or radical
                // happens below, after substitution.
                var newSolve = new EquationOperCore(newEq, ProbInfo, changeVar){Isolate = true};

                var firstHolder = newSolve.Solve();
                r.merge(firstHolder);

                if (firstHolder.last != "")
                {
                    _saveEq = new EquationStr(firstHolder.last);
                }
                else
                {
                    _saveEq = new EquationStr(newEq);
                }


                // Substituting every placeholder back turns the recorded steps into steps in terms
                // of the original expressions and Var.
                foreach (string rep in stepRe.used)
                {
                    r.replaceVarWithValue(Convert.ToString(rep), stepRe.get_val(rep));
                }
                if (r.last != "")
                {
                    CEqTxt = new EquationStr(r.last);
                    // Completing the problem for the placeholder does not solve for Var, so the
                    // flag is reset unless the result is always true or has no solution.
                    if (!(r.alwaysTrue | r.noSolution))
                    {
                        r.problemComplete = false;
                    }
                }
                if ((r.problemComplete))
                {
                    return r;
                }


                // The absolute-value step applies only when the placeholder stands alone as the
                // left side's only variable and is absent from the right side.
                if ((_saveEq.LeftSide.variableCount == 1) && (_saveEq.LeftSide.hasVariable(changeVar)) & !(_saveEq.RightSide.hasVariable(changeVar)) && !(holdIflagRadical))
                {


                    // If a radical also contains Var, the absolute value is turned into a square
                    // root of a square and both sides are squared, instead of splitting into
                    // cases.
                    if (holdIflagAbs & CEqTxt.hasVarInRadical(Var))
                    {
                        r.merge(RemoveAbsFromLeftSide());
                        r.merge(squareBothSides());
                    }
                    else if (holdIflagAbs)
                    {
                        r.merge(SolveByTakingAbs(oldEq));
                        if (r.noSolution)
                        {
                            // When the case split gives no solution, both sides of the equation
                            // from before this pass are compared using what evaluate returns for
                            // the argument 0.01032. The solveMethod label records which side is
                            // larger and on which side the absolute value sits.
                            double left = oldEq.LeftSide.evaluate(0.01032);
                            double right = oldEq.RightSide.evaluate(0.01032);

                            if (oldEq.LeftSide.hasABS)
                            {
                                if (left > right)
                                {
                                    r.solveMethod = "leftGreaterThanRight";
                                }
                                else
                                {
                                    r.solveMethod = "leftLessThanRight";
                                }
                            }
                            else if (oldEq.RightSide.hasABS)
                            {
                                if (left > right)
                                {
                                    r.solveMethod = "rightLessThanLeft";
                                }
                                else
                                {
                                    r.solveMethod = "rightGreaterThanLeft";
                                }
                            }

                        }
                        if (r.problemComplete)
                        {
                            return r;
                        }
                    }
                }

                else if (holdIflagRadical)
                {
                    r.merge(squareBothSides());
                }



            }

            else
            {

                // No placeholder equation was produced. If Var is free of absolute values and
                // radicals, a fresh instance solves the equation normally; otherwise the method
                // reports that it cannot be solved and completes the problem.
                if ((CEqTxt.hasVarInABS(Var) == false & CEqTxt.hasVarInRadical(Var) == false))
                {

                    r.merge(new EquationOperCore(CEqTxt.str, ProbInfo, Var, "").Solve());




                }
                else
                {

                    r.add("This equation cannot be solved.", "This equation cannot be solved.");
                    r.problemComplete = true;
                    return r;
                }
            }

            return r;


        }


        public StepHolder SolveIt()
        {
            return SolveIt(false);
        }

        public StepHolder SolveIt(bool dontMultiply)
        {
            return SolveIt(dontMultiply, false);
        }

        /// <summary>
        /// Solves by moving and simplifying, checking for shortcuts after each major move. Its
        /// phases are: simplify each side and swap sides, move Var terms left, and move the other
        /// terms right. A single remaining term is then divided by its coefficient or has its
        /// denominator cleared. Several remaining terms are factored, and when the degree is above
        /// 2, numeric high-order roots are tried.
        /// </summary>
        public StepHolder SolveFor(bool dontMultiply, bool divideIt)
        {



            StepHolder r = new StepHolder();

            // With no Var left, only the no-variable check runs. That check reports whether the
            // statement is always true or has no solution.
            if ((CEqTxt.hasVariable(Var) == false))
            {
                r.merge(checkForNoVar());
                return r;
            }


            r.merge(SwapSides());
            r.merge(checkForShortcutSolutions());

            if ((r.problemComplete))
            {
                return r;
            }






            // Variables in denominators on both sides are first gathered on the left, so that the
            // later moves work with a single side.
            if ((CEqTxt.LeftSide.hasVarInDenom()) & (CEqTxt.RightSide.hasVarInDenom()))
            {
                r.merge(MoveAllVariablesToLeft());
            }

            StepHolder hold = new StepHolder();




            hold.merge(SimplifyLeftSide(true, divideIt, false, false), "Simplify the left side.");

            // The third SimplifyRightSide flag is set only when a lone left term faces a right
            // side free of Var and the equation is not yet solved.
            if (((CEqTxt.LeftSide.numberOfTerms == 1) & !(CEqTxt.RightSide.hasVariable(Var)) && !(CEqTxt.get_equationComplete(Var))))
            {
                hold.merge(SimplifyRightSide(divideIt, false, true, false, false), "Simplify the right side.");
            }
            else
            {

                hold.merge(SimplifyRightSide(divideIt, false, false, false, false), "Simplify the right side.");
            }

            r.merge(hold);
            if (r.problemComplete)
            {
                return r;
            }


            if ((CEqTxt.get_equationComplete(Var)))
            {
                return r;
            }





            r.merge(SwapSides());
            r.merge(SimplifyLeftSide(dontMultiply, divideIt, false, false));
            if ((r.problemComplete))
            {
                return r;
            }

            if (((CEqTxt.LeftSide.numberOfTerms == 1) && !(CEqTxt.RightSide.hasVariable(Var)) && !(CEqTxt.get_equationComplete(Var))))
            {
                r.merge(SimplifyRightSide(divideIt, false, true, false, false));
            }
            else
            {

                r.merge(SimplifyRightSide(divideIt, false, false, false, false));
            }
            r.merge(checkForShortcutSolutions());

            if ((r.problemComplete))
            {
                return r;

            }
            r.merge(SwapSides());

            r.merge(checkForShortcutSolutions());
            if ((r.problemComplete))
            {
                return r;
            }



            r.merge(MoveToLeftSide(), "Move all terms containing #" + Var + "# to the left side of the equation.");

            r.merge(checkForShortcutSolutions());
            if ((r.problemComplete))
            {

                return r;
            }

            StepHolder me = new StepHolder();
            EquationStr eqCM = new EquationStr("");
            StepHolder moveHold = new StepHolder();

            // Before moving constants right, it saves the steps and the equation. If the left side
            // still has several terms afterwards, the else branch below restores them and factors
            // the unmoved form instead.
            if ((CEqTxt.LeftSide.charCount(Var) >= 1))
            {
                me = r.clone();
                eqCM = CEqTxt;
                moveHold = MoveToRightSide();
                r.merge(moveHold, "Move all terms not containing #" + Var + "# to the right side of the equation.");

                CEqTxt = new EquationStr(r.lastOrOriginal(CEqTxt.str));
            }





            if ((CEqTxt.LeftSide.numberOfTerms == 1))
            {
                r.merge(checkForShortcutSolutions());
                if ((r.problemComplete))
                {
                    return r;
                }







                if (CEqTxt.LeftSide.isCompound == false)
                {
                    if (CEqTxt.LeftSide.getExpr(0).numerator.hasVariable(Var))
                    {
                        if (!Isolate)
                        {
                            // Divides by the term's factor that excludes Var. For example, "3x=12"
                            // has the factor 3, so both sides are divided by 3. This step is
                            // skipped when Isolate is set or when the factor still contains Var.
                            var all = CEqTxt.LeftSide.getExpr(0).getExprExceptVar(Var);
                            if ((all.hasVariable(Var) == false))
                            {
                                r.merge(DivideEachTerm(all, "", false, divideIt, false, false));
                                r.merge(checkForShortcutSolutions());

                            }
                        }


                    }
                    else if (CEqTxt.LeftSide.getExpr(0).denominator.hasVariable(Var))
                    {
                        r.merge(SolveVarInDenom());
                    }
                }
                else
                {

                    if (CEqTxt.LeftSide.hasABS)
                    {

                        r.merge(SolveByTakingAbs());

                    }
                    // A compound term N/D with the variable in D, such as (x-1)/(x+2), is cleared
                    // of its denominator as a simple one is above.
                    else if (CEqTxt.LeftSide.getExpr(0).denominator.hasVariable(Var))
                    {
                        r.merge(SolveVarInDenom());
                    }



                }

            }


            else
            {
                if (((Isolate == false)))
                {

                    // Rolls back the constant move only when that move produced a step.
                    if (moveHold.last != "")
                    {
                        r = me.clone();
                        CEqTxt = eqCM;
                    }






                    r.merge(factorThenSolve());
                    // If factoring does not finish the problem, or finds no solution for an
                    // equation, and the degree found is above 2, every step so far is dropped. The
                    // numeric root search then supplies the answer, but only if it returns
                    // something.
                    if ((r.problemComplete == false || (r.noSolution && !(CEqTxt.IsInequality))))
                    {

                        if (CEqTxt.FindDegreeLagrange(Var, 10) > 2)
                        {
                            r.Clear();
                            var rootsMulti = FindHighOrderRoots();
                            if (rootsMulti.last != "")
                            {
                                r.merge(rootsMulti);
                                r.problemComplete = true;
                            }
                        }


                    }

                }




            }




            return r;





        }

        public StepHolder SolveFor()
        {
            return SolveFor(false);
        }

        public StepHolder SolveFor(bool dontMultiply)
        {
            return SolveFor(dontMultiply, false);
        }

        /// <summary>
        /// Clears a denominator that contains Var: N/D=R becomes N=D(R), which a new instance then
        /// solves for the same Var. For example, "(x+1)/x=3" becomes "x+1=x(3)". Only the left
        /// side's first term is used.
        /// </summary>
        private StepHolder SolveVarInDenom()
        {
            StepHolder nexthold = new StepHolder();

            String changeEq = CEqTxt.LeftSide.getExpr(0).numerator.str + CEqTxt.Equal + CEqTxt.LeftSide.getExpr(0).denominator.str + "(" + CEqTxt.RightSide.str + ")";
            var newSolve = new EquationOperCore(changeEq, ProbInfo, Var, "");

            nexthold.merge(newSolve.Solve());
            return nexthold;
        }





        /// <summary>
        /// Replaces the left side with the square root of the square of the inside of the absolute
        /// value. It uses the same ~…~ wrapping that the explanation text uses. CEqTxt is updated
        /// so that squaring both sides next works on the new form.
        /// </summary>
        public StepHolder RemoveAbsFromLeftSide()
        {
            StepHolder r = new StepHolder();
            string newEq = "~(" + (new Solver.AbsoluteValue.AbsExprStr(CEqTxt.LeftSide.str)).InsideAbs.str + ")^2^~";
            r.endPoly = CEqTxt.Equal + CEqTxt.RightSide.str;
            r.add(newEq, "To remove the absolute value on the left side of the equation, use the property #|a|=~a^2^~#.");
            CEqTxt = new EquationStr(r.last);
            return r;
        }



        /// <summary>
        /// Writes a linear equation as Ax+By=C. Variable terms go left and the rest goes right;
        /// both sides are negated when the left shows a negative x term; then each side is
        /// simplified. The "already in standard form" step appears only when neither simplification
        /// changed anything. The graph input is CEqTxt after the moves, not the negated or
        /// simplified text.
        /// </summary>
        internal StepHolder FindStandardForm()
        {
            //Find Standard Form of a linear equation
            var nexthold = new StepHolder();
            nexthold.add("Ax+By=C", "To write a linear equation in standard form, move each variable term to the left side of the equation and simplify.");
            nexthold.merge(MoveAllVariablesToLeft());
            nexthold.merge(MoveAllElseToRight());

            string l = CEqTxt.LeftSide.str;
            string r = CEqTxt.RightSide.str;

            if (CEqTxt.LeftSide.HasNegativeX)
            {
                l = "-1*(" + CEqTxt.LeftSide.str + ")";
                r = "-1*(" + CEqTxt.RightSide.str + ")";
                nexthold.add(l + "=" + r, "#A# must be positive, so multiply both sides of the equation by #-1#.");
            }

            var leftC = (new Solver.Core.PolyOper(l, ProbInfo) { ForceArrange = true }).simplify();
            var rightC = (new Solver.Core.PolyOper(r, ProbInfo)).simplify();

            if (leftC.last == "" && rightC.last == "")
            {
                nexthold.add(l + "=" + r, "The equation is already in the standard form.");
            }
            // The right side is added to each left-simplification step. Then the simplified left
            // becomes the prefix for the right-side steps, so every step shows the full equation.
            nexthold.endPoly = "=" + r;
            nexthold.merge(leftC, "Simplify the left side of the equation.");


            nexthold.endPoly = "";
            nexthold.startPoly = leftC.lastOrOriginal(l) + "=";

            nexthold.merge(rightC, "Simplify the right side of the equation.");

            nexthold.graphInput = CEqTxt.str;




            return nexthold;



        }



        /// <summary>
        /// For two variables, it solves for y and orders the right side in descending powers.
        /// Otherwise it sets the equation to zero, simplifies, negates the left side if its first
        /// term is negative, and orders it in descending powers. A single fractional term is then
        /// cleared of its denominator. The template line is added first, and "already in the
        /// standard form" only when neither solving nor reordering made a step.
        /// </summary>
        internal StepHolder StandardForm()
        {
            StepHolder hold = new StepHolder();

            string checkstr = "";
            StepHolder aHold = new StepHolder();

            string fullEq = CEqTxt.str;

            string newEq = "";
            if (CEqTxt.isFunction())
            {

                // Function notation is rewritten with y on the left. For example, "f(x)=x^2+1"
                // becomes "y=x^2+1".
                CEqTxt.str = "y=" + CEqTxt.RightSide.str;
            }

            bool isSolved = false;
            bool isOrdered = false;
            if (CEqTxt.variableCount == 2)
            {

                if (!(CEqTxt.str.StartsWith("+y=")) || !(CEqTxt.str.StartsWith("y=")))
                {

                    var hold1A = new StepHolder();

                    hold1A.merge(new EquationOper(CEqTxt.str, ProbInfo, "y").Solve(), "Solve for #y#.");

                    if (hold1A.last != "")
                    {
                        hold.add("y=ax^2^+bx+c", "To write an equation in standard form, move each term to the right side of the equation and simplify.");
                        hold.merge(hold1A);
                        isSolved = true;
                    }

                    hold.startPoly = "y=";

                    // If the last step is still the template line, solving for y added nothing, so
                    // the current equation is reordered instead.
                    if (hold.last == "y=ax^2^+bx+c")
                    {
                        newEq = CEqTxt.str;
                    }
                    else
                    {
                        newEq = hold.last;
                    }

                    var hold2A = new StepHolder();
                    //use last since previous steps could merge polys... highlight may remain..
                    hold2A.merge((new Solver.Core.SimplePolyOper((new EquationStr(newEq).RightSide.str), ProbInfo)).descendingOrder(), "Reorder the polynomial in descending order.");

                    if (hold2A.last != "")
                    {
                        hold.add((new EquationStr(newEq).RightSide.str), "Reorder the polynomial in descending order.");
                        hold.merge(hold2A);
                        isOrdered = true;

                    }

                    if (!isSolved && !isOrdered)
                    {
                        hold.startPoly = "";
                        hold.add(CEqTxt.str, "The equation is already in the standard form.");
                    }


                }



            }

            else
            {


                var hold1A = new StepHolder();
                hold.add("ax^2^+bx+c=0", "To write an equation in standard form, move each term to the left side of the equation and simplify.");

                hold1A.merge(SetEqualToZero(true, true), "Set #" + fullEq + "# equal to zero.");
                hold.merge(hold1A);

                hold.endPoly = "=0";

                var hold2A = new StepHolder();

                hold2A.merge(new Solver.Core.PolyOper(CEqTxt.LeftSide.str, ProbInfo).simplify(), "Simplify.");

                hold.merge(hold2A);
                if (hold2A.last == "")
                {

                    newEq = CEqTxt.str;
                }
                else
                {
                    newEq = hold.last;
                }

                // A negative first term is removed by negating the whole left side, which is
                // allowed because the right side is 0. For example, "-x^2+3x-2=0" becomes
                // "x^2-3x+2=0".
                if ((new PolyStr(newEq).getExpr(0)).isNegative)
                {
                    checkstr = (new Solver.Core.PolyOper("-(" + new EquationStr(newEq).LeftSide.str + ")", ProbInfo)).simplify().last;

                    checkstr = checkstr + new EquationStr(newEq).Equal + new EquationStr(newEq).RightSide.str;
                }
                else
                {
                    checkstr = newEq;

                }

                var hold3A = new StepHolder();

                hold.endPoly = "=0";
                hold3A.merge((new Solver.Core.SimplePolyOper(new EquationStr(checkstr).LeftSide.str, ProbInfo)).descendingOrder(), "Reorder the polynomial in descending order.");

                hold.merge(hold3A);
                if (hold3A.last == "")
                {
                    hold.add((new EquationStr(checkstr).LeftSide.str), "Reorder the polynomial in descending order.");
                }
                else
                {
                    checkstr = hold.last;
                }


                new Solver.Core.PolyOper(checkstr, ProbInfo);

                // With 0 on the right, a lone fraction can lose its denominator. For example,
                // "(x^2-1)/2=0" is rewritten as "x^2-1=0" and then ordered.
                if (new PolyStr((new EquationStr(checkstr).LeftSide.str)).numberOfTerms == 1 && (new ExprStr(new EquationStr(checkstr).LeftSide.str)).IsFraction)
                {

                    var zeroHold = (new CompoundExprOper(new EquationStr(checkstr).LeftSide.str, ProbInfo, false, true, false, false, false, false, false, false, false, false, false, "")).divideOutExpr();
                    aHold.merge((new Solver.Core.SimplePolyOper(zeroHold.lastOrOriginal(checkstr), ProbInfo)).descendingOrder(), "Rewrite as #ax^2^+bx+c=0#.");
                    hold.merge(aHold);


                }
                hold.endPoly = "";
            }





            return hold;

        }

        /// <summary>
        /// The greatest common root of two whole numbers: the largest base of which both are whole
        /// powers, written "base,exp1,exp2". For 16 and 4 it is "4,2,1", for 2 and 8 "2,1,3". It is
        /// "" when the numbers are not whole numbers above 1 or are not powers of one base.
        /// </summary>
        public string findGCR(string number1, string number2)
        {
            // Accepts a leading plus sign.
            long n1, n2;
            if (!long.TryParse(number1.TrimStart('+'), out n1) || !long.TryParse(number2.TrimStart('+'), out n2) || n1 < 2 || n2 < 2)
                return "";
            long exp1, exp2;
            long root1 = smallestRoot(n1, out exp1);
            long root2 = smallestRoot(n2, out exp2);
            // Both numbers must be powers of the same smallest root. For example, 4 and 8 share
            // root 2, but 4 and 9 do not and give "".
            if (root1 != root2)
                return "";
            // Euclid's algorithm on the two exponents. For 16 (2^4) and 4 (2^2), it goes from 4,2
            // to 2,0, leaving a common exponent of 2.
            long common = exp1, rest = exp2;
            while (rest != 0)
            {
                long next = common % rest;
                common = rest;
                rest = next;
            }
            // Raises the shared root to the common exponent: 2^2=4, and the exponents become 4/2=2
            // and 2/2=1, which gives "4,2,1".
            long baseValue = 1;
            for (long i = 0; i < common; i++)
                baseValue *= root1;
            return baseValue + "," + exp1 / common + "," + exp2 / common;
        }

        // The smallest whole base of which n is a whole power, with that power: 64 gives 2 and 6.
        private static long smallestRoot(long n, out long exponent)
        {
            // Tries exponents from floor(log2 n) down to 2 and rounds the matching root to a whole
            // number. The first exact match has the largest exponent, which gives the smallest
            // root. When no exponent matches, as for 6, n is its own root with exponent 1.
            for (exponent = (long)Math.Floor(Math.Log(n, 2)); exponent > 1; exponent--)
            {
                long root = (long)Math.Round(Math.Pow(n, 1.0 / exponent));
                long power = 1;
                for (long i = 0; i < exponent; i++)
                    power *= root;
                if (power == n)
                    return root;
            }
            exponent = 1;
            return n;
        }




    }

}
