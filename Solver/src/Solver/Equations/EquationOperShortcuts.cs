using System;
using System.Collections.Generic;
using System.Linq;
using Solver.AbsoluteValue;
using Solver.Core;

namespace Solver.Equations
{
    /// <summary>
    /// The shortcut checks of the equation solver, tried after every rewrite: an equation without
    /// the variable, a never-negative side compared with a negative number, a lone power,
    /// exponential, trig or log term equal to a constant, an absolute value or a radical alone on the
    /// left. A check that settles the equation sets problemComplete; one that does not apply
    /// returns an empty StepHolder and leaves CEqTxt as it was.
    /// </summary>
    internal class EquationOperShortcuts : EquationOperBase
    {
        public StepHolder checkForShortcutSolutions()
        {
            StepHolder r = new StepHolder();
            if (!(CEqTxt.isEquation | CEqTxt.IsInequality) || CEqTxt.get_equationComplete(Var))
            {
                return r;
            }
            if (!CEqTxt.hasVariable(Var))
            {
                return checkForNoVar();
            }

            // Both sides the same: every value works, except for a strict relation.
            if (CEqTxt.LeftSide.replaceFrontPlus() == CEqTxt.RightSide.replaceFrontPlus())
            {
                if (CEqTxt.Equal == "=" || CEqTxt.Equal == "<=" || CEqTxt.Equal == ">=")
                {
                    r.add("All real numbers", "Since both sides of #" + CEqTxt.str + "# are the same, every real number is a solution.");
                    r.alwaysTrue = true;
                    r.allRealNumbers = true;
                }
                else
                {
                    r.add("No Solution", "Since both sides of #" + CEqTxt.str + "# are the same, it can never be true.");
                    r.noSolution = true;
                }
                r.problemComplete = true;
                return r;
            }

            StepHolder check = CheckForAllRealNumbersOrNoSolution(CEqTxt);
            if (check.problemComplete)
            {
                return check;
            }

            if (CEqTxt.LeftSide.numberOfTerms == 1 && !CEqTxt.RightSide.hasVariable(Var))
            {
                CompoundExprStr left = CEqTxt.LeftSide.getExpr(0);
                if (left.denominator.hasVariable(Var))
                {
                    return r;
                }
                if (left.hasVarInExp(Var))
                {
                    // b^f(x)=c, the variable in exponents only: a logarithm brings it down.
                    if (CEqTxt.Equal == "=" && !left.fullVarList().Contains(Var))
                    {
                        r.merge(TakeLogBothSides(exponentBase(left)));
                    }
                }
                else if (left.hasVarInTrig(Var))
                {
                    r.merge(solveSingleTrig(left));
                }
                else if (left.hasVarInLogFactor(Var))
                {
                    r.merge(solveSingleLog(left));
                }
                else if (isPowerOfVar(left))
                {
                    r.merge(SolveByTakingRoot());
                    if (CEqTxt.get_equationComplete(Var) || r.last.Contains("No Solution"))
                    {
                        r.problemComplete = true;
                    }
                }
                else if (left.IsCompound && left.numerator.frontTerm.hasVariable(Var) && !left.getExprExceptVar(Var).hasVariable(Var))
                {
                    // Var times compound factors free of it, x(1-y)=1+2y as FactoringMultiVar leaves it:
                    // SolveFor divides only a simple term's coefficient out, and would expand this one.
                    r.merge(DivideEachTerm(left.getExprExceptVar(Var)));
                    r.problemComplete = CEqTxt.get_equationComplete(Var);
                }
            }
            return r;
        }

        /// <summary>
        /// The base of the power that holds the variable in its exponent (read as TakeLogBothSides
        /// reads it); "e" when it is not a plain number or constant, a natural logarithm suits
        /// any base.
        /// </summary>
        private static string exponentBase(CompoundExprStr left)
        {
            if (!left.IsCompound)
            {
                ExprStr u = new ExprStr(left.str);
                if (u.numerator.valu.hasExp())
                {
                    return u.numerator.valu.numOnly();
                }
                if (u.numerator.constant.hasExp)
                {
                    return u.numerator.constant.getVar(0);
                }
            }
            return "e";
        }

        /// <summary>
        /// a·trig(u)=k, one of the six trig functions of an argument u linear in Var: the trig
        /// term is isolated and the inverse function (TrigTermOper.inverseTrigVal) gives the first
        /// angle; for sin/csc and cos/sec the angle where the function takes the value again in
        /// its period is added (not with OnlyOneTrig). Each solution is written base\period n, as
        /// the readers of periodic solutions split it at "\" (NoTrigPeriod: the angles alone);
        /// two angles half a period apart make one solution repeating every half period.
        /// </summary>
        private StepHolder solveSingleTrig(CompoundExprStr left)
        {
            StepHolder r = new StepHolder();
            FactorStr fctr = left.numerator.getFactor(0);
            TrigTermStr trig = new TrigTermStr(fctr.str);
            if (CEqTxt.Equal != "=" || left.numerator.FactorCount != 1 || left.numerator.frontTerm.hasVariable(Var) || !fctr.power.isOne() ||
                trig.isArc() || trig.arcType() == "" || trig.inside.FindDegreeLagrange(Var, 1) != 1)
            {
                return r;
            }
            EquationStr saved = CEqTxt;
            r.merge(DivideEachTerm(left.getExprExceptVar(Var)));
            string value = CEqTxt.RightSide.str;
            StepHolder inverse = new TrigTermOper("@" + trig.arcType() + "(" + value + ")&", ProbInfo).inverseTrigVal(CEqTxt.RightSide.getExpr(0));
            if (inverse.Count == 0)
            {
                CEqTxt = saved;
                return new StepHolder();
            }
            if (inverse.problemComplete)
            {
                r.add("No Solution", "#" + value + "# is outside the range of the " + trig.typeName + " function, so #" + CEqTxt.str + "# has no solution.");
                r.noSolution = true;
                r.problemComplete = true;
                return r;
            }
            string u = trig.inside.replaceFrontPlus();
            r.startPoly = u + "=";
            r.merge(inverse);
            r.startPoly = "";

            bool sine = trig.isSin() || trig.isCsc();
            bool twoAngles = sine || trig.isCos() || trig.isSec();
            string period = twoAngles ? "2`" : "`";
            List<double> angles = new List<double> { new ExprStr(inverse.last).toDecimal() };
            if (twoAngles && !OnlyOneTrig)
            {
                double second = ((sine ? Math.PI : 2 * Math.PI) - angles[0] + 2 * Math.PI) % (2 * Math.PI);
                if (Math.Abs(second - angles[0]) > 1e-6)
                {
                    r.add(u + "=" + angle(second), "The " + trig.typeName + " function takes the value #" + value + "# again in its period, at #" +
                          (sine ? "`" : "2`") + "-(" + inverse.last + ")#.");
                    angles.Add(second);
                    angles.Sort();
                }
                if (!NoTrigPeriod && angles.Count == 2 && Math.Abs(angles[1] - angles[0] - Math.PI) < 1e-6)
                {
                    angles.RemoveAt(1);
                    period = "`";
                }
            }

            // u's coefficient of Var divides the period: the solutions of bx+c=base.
            CompoundExprStr b = trig.inside.getExprAll().First(e => e.hasVariable(Var)).getExprExceptVar(Var);
            string bAbs = (b.isNegative ? b.changeSign().str : b.str).TrimStart('+');
            // A quotient the simplify has nothing to do to (`/3) is its own simplest form.
            string varPeriod = new PolyOper("(" + period + ")/(" + bAbs + ")", ProbInfo).simplify(false).lastOrOriginal(period + "/" + bAbs).TrimStart('+');
            string periodN = (varPeriod.Contains("/") ? "(" + varPeriod + ")" : varPeriod) + "n";
            string answer = "";
            foreach (double a in angles)
            {
                string root = angle(a);
                if (u != Var)
                {
                    StepHolder solved = new EquationOperCore(u + "=" + root, ProbInfo, Var).Solve();
                    r.merge(solved, "Solve #" + u + "=" + root + "# for #" + Var + "#.");
                    root = new EquationStr(solved.lastOrOriginal(u + "=" + root)).RightSide.str.TrimStart('+');
                }
                answer += "," + root + (NoTrigPeriod ? "" : "\\" + periodN);
            }
            answer = Var + "=" + answer.Substring(1);
            if (answer != r.last)
            {
                r.add(answer, NoTrigPeriod ? "The solutions of #" + saved.str + "#." : "The solutions repeat every #" + varPeriod + "#: adding #" +
                      periodN + "#, where #n# is an integer, gives all of them.");
            }
            CEqTxt = new EquationStr(r.last);
            r.problemComplete = true;
            return r;
        }

        /// <summary>
        /// a·log_b(u)=k, one logarithm of the variable equal to a constant: EquationOper.ConvertToExp
        /// rewrites it as b^k^=u, which is solved. A logarithm is defined for positive arguments
        /// only, so the solutions are checked against the original equation (ValidateSolutionsEq).
        /// </summary>
        private StepHolder solveSingleLog(CompoundExprStr left)
        {
            StepHolder r = new StepHolder();
            if (CEqTxt.Equal != "=" || left.IsFraction || left.numerator.FactorCount != 1 || left.numerator.frontTerm.hasVariable(Var) ||
                !left.numerator.getFactor(0).power.isOne())
            {
                return r;
            }
            EquationStr saved = CEqTxt;
            r.merge(new EquationOper(CEqTxt.str, ProbInfo, Var).ConvertToExp());
            string exp = r.last;
            StepHolder solved = new EquationOperCore(exp, ProbInfo, Var).Solve();
            CEqTxt = new EquationStr(solved.lastOrOriginal(exp));
            if (!solved.noSolution && !CEqTxt.get_equationComplete(Var))
            {
                CEqTxt = saved;
                return new StepHolder();
            }
            r.merge(solved, "Solve #" + exp + "# for #" + Var + "#.");
            r.merge(ValidateSolutionsEq(string.IsNullOrEmpty(OrigEquation) ? saved.str : OrigEquation));
            r.problemComplete = true;
            return r;
        }

        // An angle in radians as the Solver writes it: a multiple of ` (pi) when it is one.
        private static string angle(double radians)
        {
            return new PiStr(Convert.ToString(radians)).checkStandardAngle().str;
        }

        /// <summary>
        /// A lone power of the variable ("x^3^") or of one group holding it ("(x+1)^2^"), with
        /// no coefficient: the forms SolveByTakingRoot takes the root of.
        /// </summary>
        private bool isPowerOfVar(CompoundExprStr left)
        {
            CompoundFactorStr num = left.numerator;
            if (num.FactorCount == 1 && num.frontTerm.isOne)
            {
                FactorStr fctr = num.getFactor(0);
                int power;
                return fctr.hasVariable(Var) && !fctr.isSpecialFactor() && !fctr.isAbsFactor() && !fctr.isRadicalFactor() &&
                       int.TryParse(fctr.power.str, out power) && power > 1;
            }
            if (num.FactorCount == 0)
            {
                MonomialStr term = num.frontTerm;
                PowStr pwr = term.getPower(Var, 1);
                return term.valu.isOne && term.VarListNoConstantsA().Count == 1 && pwr.isNotOne && !pwr.hasVariable() && !pwr.insideParen.getExpr(0).isNegative;
            }
            return false;
        }

        /// <summary>
        /// A single term that can never be negative (even powers and absolute values with a
        /// positive coefficient) compared with a negative number, or with 0 by "&lt;" or "&gt;=",
        /// has no solution or is true for every real number. Works from eq alone, so it can run on
        /// a fresh instance.
        /// </summary>
        public StepHolder CheckForAllRealNumbersOrNoSolution(EquationStr eq)
        {
            StepHolder r = new StepHolder();
            if (eq.LeftSide.numberOfTerms != 1 || eq.RightSide.str == "" || eq.RightSide.hasVariableNoConst || eq.hasImag() ||
                !isNeverNegative(eq.LeftSide.getExpr(0)))
            {
                return r;
            }
            double right;
            if (!double.TryParse(eq.RightSide.toDecimalStr(), out right))
            {
                return r;
            }

            string never = "Since #" + eq.LeftSide.replaceFrontPlus() + "# is never negative, ";
            if ((right < 0 && (eq.Equal == "=" || eq.Equal == "<" || eq.Equal == "<=")) || (right == 0 && eq.Equal == "<"))
            {
                r.add("No Solution", never + "#" + eq.str + "# has no solution.");
                r.noSolution = true;
                r.problemComplete = true;
            }
            else if ((right < 0 && (eq.Equal == ">" || eq.Equal == ">=" || eq.Equal == "$")) || (right == 0 && eq.Equal == ">="))
            {
                r.add("All real numbers", never + "#" + eq.str + "# is true for every real number.");
                r.allRealNumbers = true;
                r.alwaysTrue = true;
                r.problemComplete = true;
            }
            return r;
        }

        private static bool isNeverNegative(CompoundExprStr expr)
        {
            if (expr.isNegative || !expr.hasVariableNoConst)
            {
                return false;
            }
            if (expr.IsFraction && (expr.denominator.hasVariableNoConst || expr.denominator.str.StartsWith("-")))
            {
                return false;
            }
            MonomialStr front = expr.numerator.frontTerm;
            if (front.isNegative)
            {
                return false;
            }
            foreach (string v in front.VarListNoConstantsA())
            {
                if (!isEvenPower(front.getPower(v, 1)))
                {
                    return false;
                }
            }
            foreach (FactorStr f in expr.numerator.getFactors())
            {
                if (!f.isAbsFactor() && !isEvenPower(f.power))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool isEvenPower(PowStr power)
        {
            int n;
            return int.TryParse(power.replaceFrontPlus(), out n) && n > 0 && n % 2 == 0;
        }

        /// <summary>
        /// An equation or inequality without any variable is decided by the values of its sides:
        /// "No Solution" or "Always True". With a variable left it returns no steps.
        /// </summary>
        public StepHolder checkForNoVar()
        {
            StepHolder r = new StepHolder();
            string left = CEqTxt.LeftSide.str;
            string right = CEqTxt.RightSide.str;
            bool undefined = left == "Undefined" || right == "Undefined";
            if (CEqTxt.Equal == "" || (!undefined && (CEqTxt.hasVariableNoConst || CEqTxt.hasImag())))
            {
                return r;
            }
            string leftValue = left == "Undefined" ? left : CEqTxt.LeftSide.toDecimalStr();
            string rightValue = right == "Undefined" ? right : CEqTxt.RightSide.toDecimalStr();

            if (CEqTxt.Equal == "=" || undefined)
            {
                r.merge(CheckEqual(leftValue, rightValue));
                r.noSolution = r.last == "No Solution";
                r.alwaysTrue = r.last == "Always True";
                r.problemComplete = true;
                return r;
            }

            double l = Math.Round(new ExprStr(leftValue).toDecimal(), 2);
            double rv = Math.Round(new ExprStr(rightValue).toDecimal(), 2);
            bool holds;
            switch (CEqTxt.Equal)
            {
                case "<":
                    holds = l < rv;
                    break;
                case "<=":
                    holds = l <= rv;
                    break;
                case ">":
                    holds = l > rv;
                    break;
                case ">=":
                    holds = l >= rv;
                    break;
                default: // "$", not equal
                    holds = l != rv;
                    break;
            }
            if (holds)
            {
                r.add("Always True", "Since #" + CEqTxt.str + "# is true, the inequality is always true.");
                r.alwaysTrue = true;
            }
            else
            {
                r.add("No Solution", "Since #" + CEqTxt.str + "# is false, there are no solutions.");
                r.noSolution = true;
            }
            r.problemComplete = true;
            return r;
        }

        /// <summary>
        /// A three-part inequality ("1&lt;2x+1&lt;7") is solved as a whole by
        /// MultiInequalityOper; problemComplete is set only when that gives a solved form. Lines
        /// of solutions ("x=3&lt;N&gt;x=2&lt;n&gt;") are no inequality, though their tags hold "&lt;".
        /// </summary>
        public StepHolder checkSubSolve()
        {
            StepHolder r = new StepHolder();
            if (new MultiIneqStr(CEqTxt.str).Equal2 == "" || CEqTxt.str.Contains("<N>"))
            {
                return r;
            }
            StepHolder sub = new MultiInequalityOper(CEqTxt.str, Var, ProbInfo).solve(true);
            r.merge(sub);
            if (r.last != "" && (sub.problemComplete || isSolvedText(r.last)))
            {
                r.problemComplete = true;
            }
            return r;
        }

        private bool isSolvedText(string text)
        {
            if (text.Contains("No Solution") || text == "False" || text == "True" || text == "Always True" || text == "All real numbers")
            {
                return true;
            }
            foreach (string part in text.Split(new[] { " or ", " and ", "<Z>U<z>", "<Z>X<z>", "U", "X" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!new MultiIneqStr(part).get_isComplete(Var) && !new EquationStr(part).get_equationComplete(Var))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A radical alone on the left ("~x+1~=5", or "~;3;(x)~=2") is removed by raising both
        /// sides to its index, and the result is solved. Squaring can add roots, so the solutions
        /// are marked for checking against the original equation (finalValidate).
        /// </summary>
        public StepHolder squareBothSides()
        {
            StepHolder r = new StepHolder();
            string left = CEqTxt.LeftSide.replaceFrontPlus();
            string index = "2";
            string newLeft;
            if (left.Length > 2 && left.StartsWith("~") && left.IndexOf('~', 1) == left.Length - 1)
            {
                newLeft = left.Substring(1, left.Length - 2);
                if (newLeft.StartsWith(";") && newLeft.IndexOf(';', 1) > 0)
                {
                    index = newLeft.Substring(1, newLeft.IndexOf(';', 1) - 1);
                    newLeft = newLeft.Substring(newLeft.IndexOf(';', 1) + 1);
                }
            }
            else
            {
                newLeft = "(" + CEqTxt.LeftSide.str + ")^2^";
            }
            string newEq = newLeft + CEqTxt.Equal + "(" + CEqTxt.RightSide.str + ")^" + index + "^";
            string power = index == "2" ? "Square both sides" : "Raise both sides to the power of #" + index + "#";
            r.add(newEq, power + " of the equation to remove the radical.");
            CEqTxt = new EquationStr(newEq);
            r.merge(new EquationOperCore(newEq, ProbInfo, Var, OrigEquation).Solve());
            if (r.last != "")
            {
                CEqTxt = new EquationStr(r.last);
            }
            r.finalValidate = true;
            r.problemComplete = true;
            return r;
        }

        public StepHolder SolveByTakingAbs()
        {
            return SolveByTakingAbs(CEqTxt);
        }

        /// <summary>
        /// |A| compared with an expression c free of the variable: c negative is decided by
        /// CheckForAllRealNumbersOrNoSolution; otherwise A is solved for +c and, with the relation
        /// flipped, for -c, and the two answers are joined (",", "and" for "&lt;", "or" for
        /// "&gt;"). oldEq is the equation as given before the absolute value was isolated; the
        /// steps are collapsed under its name.
        /// </summary>
        public StepHolder SolveByTakingAbs(EquationStr oldEq)
        {
            StepHolder r = new StepHolder();
            AbsExprStr absLeft = new AbsExprStr(CEqTxt.LeftSide.str);
            if (CEqTxt.LeftSide.numberOfTerms != 1 || !CEqTxt.LeftSide.hasABS || CEqTxt.RightSide.hasVariable(Var) ||
                (absLeft.BeforeAbs != "" && absLeft.BeforeAbs != "+") || absLeft.AfterAbs != "")
            {
                return r;
            }
            StepHolder check = CheckForAllRealNumbersOrNoSolution(CEqTxt);
            if (check.problemComplete)
            {
                return check;
            }

            string inside = absLeft.InsideAbs.str;
            string right = CEqTxt.RightSide.replaceFrontPlus();
            string equal = CEqTxt.Equal;
            string posEq = inside + equal + CEqTxt.RightSide.str;
            string negEq = inside + CEqTxt.FlipEqual() + "-(" + right + ")";
            StepHolder steps = new StepHolder();
            steps.add(inside + equal + "\\" + right, "Remove the absolute value: the expression inside it is either #" + right + "# or #-(" + right + ")#.");

            StepHolder pos = new EquationOperCore(posEq, ProbInfo, Var, "").Solve();
            steps.add(posEq, "First, use the positive value to find the first solution.");
            steps.merge(pos);
            string posLast = pos.lastOrOriginal(posEq);
            string answer;
            if (CEqTxt.RightSide.isZero())
            {
                answer = posLast;
            }
            else
            {
                StepHolder neg = new EquationOperCore(negEq, ProbInfo, Var, "").Solve();
                steps.add(negEq, "Next, use the negative value to find the second solution.");
                steps.merge(neg);
                string negLast = neg.lastOrOriginal(negEq);
                if (posLast.Contains("No"))
                {
                    answer = negLast;
                }
                else if (negLast.Contains("No"))
                {
                    answer = posLast;
                }
                else if (equal == "=")
                {
                    answer = Var + "=" + new EquationStr(posLast).RightSide.str + "," + new EquationStr(negLast).RightSide.str;
                }
                else
                {
                    answer = posLast + (equal.Contains("<") ? " and " : " or ") + negLast;
                }
            }
            steps.add(answer, "The complete solution is the result of both the positive and negative portions of the solution.");
            if (equal != "=" && !answer.Contains("No"))
            {
                steps.merge(CleanIneqSolution(answer));
            }
            steps.CreateMoreSteps("Solve #" + oldEq.str + "# for both signs of the absolute value.");
            r.merge(steps);
            r.noSolution = answer.Contains("No Solution");
            if (r.last != "" && !r.noSolution && equal == "=")
            {
                CEqTxt = new EquationStr(r.last);
            }
            r.problemComplete = true;
            return r;
        }

        /// <summary>
        /// Factors the equation and solves each factor (SolveByFactoring). Mixes that factoring
        /// cannot handle go to CheckSolveable first; with other letters besides Var, Var is first
        /// factored out of its terms (FactoringMultiVar).
        /// </summary>
        public StepHolder factorThenSolve()
        {
            StepHolder r = new StepHolder();
            r.merge(CheckSolveable());
            if (r.problemComplete)
            {
                return r;
            }
            if (CEqTxt.variableNoConstantsCount > 1)
            {
                EquationStr saved = CEqTxt;
                StepHolder multi = FactoringMultiVar();
                if (CEqTxt.get_equationComplete(Var))
                {
                    r.merge(multi);
                    r.problemComplete = true;
                    return r;
                }
                CEqTxt = saved;
            }
            EquationStr unfactored = CEqTxt;
            StepHolder factored = SolveByFactoring();
            // If there are no factor solutions, the quadratic solver is tried (SolveByFactoring
            // returns early when its factors are not set equal to 0).
            if (!factored.problemComplete && unfactored.FindDegreeLagrange(Var, 10) == 2)
            {
                CEqTxt = unfactored;
                factored = new QuadraticEquationOper(CEqTxt.str, ProbInfo, Var).QuadraticEquation(false, false, false, true, true);
            }
            r.merge(factored);
            return r;
        }

        /// <summary>
        /// A single fraction on the left with Var in its denominator, "N/D=R", becomes "N=D(R)"
        /// ("N=0" for R=0). Only for "=", since D may be negative. CEqTxt is left on the new
        /// equation for the caller to go on with; the solutions must be checked (finalValidate).
        /// </summary>
        public StepHolder checkForVarInDenom()
        {
            StepHolder r = new StepHolder();
            if (CEqTxt.Equal != "=" || CEqTxt.LeftSide.numberOfTerms != 1)
            {
                return r;
            }
            CompoundExprStr left = CEqTxt.LeftSide.getExpr(0);
            if (!left.IsFraction || !left.denominator.hasVariable(Var))
            {
                return r;
            }
            string den = left.denominator.str;
            string newEq = CEqTxt.RightSide.isZero()
                ? left.numerator.str + "=0"
                : left.numerator.str + "=" + den + "(" + CEqTxt.RightSide.str + ")";
            r.add(newEq, "Multiply both sides of the equation by #" + den + "# to remove the denominator. A solution must not make #" + den + "# equal to #0#.");
            r.finalValidate = true;
            CEqTxt = new EquationStr(newEq);
            return r;
        }

        /// <summary>
        /// Clears the denominators of the left side by multiplying each term of the equation by
        /// their LCD. setEqualToZero then moves everything to the left (general form).
        /// </summary>
        public StepHolder leftExprIsAFraction(bool setEqualToZero)
        {
            StepHolder r = new StepHolder();
            if (CEqTxt.LeftSide.hasFraction)
            {
                StepHolder lcd = new CompoundPolyOper(CEqTxt.LeftSide.str, ProbInfo).getLCD();
                lcd.removeFrontOper();
                if (lcd.last != "" && lcd.last != "1")
                {
                    r.merge(MultiplyEachTerm(lcd.last));
                    if (r.last != "")
                    {
                        CEqTxt = new EquationStr(r.last);
                    }
                }
            }
            if (setEqualToZero)
            {
                r.merge(SetEqualToZero(true));
            }
            return r;
        }
    }
}
