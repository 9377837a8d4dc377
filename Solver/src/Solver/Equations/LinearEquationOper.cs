/*
 * Extends EquationOper with step-by-step work on lines: direct variation, slope and y-intercept,
 * and parallel and perpendicular slopes and lines. Each method builds a StepHolder from the
 * inherited current equation CEqTxt. Some methods change CEqTxt or Var as they go, so later calls
 * on the same instance see the rewritten equation. ParaSlope and PerpSlope build on
 * FindSlopeYIntercept in slope-only mode. ParallelAny and PerpAny choose a point and pass the line
 * and point to EquationPointOper.
 */
#region


using System;
using System.Linq;
using Solver.Core;
using Solver.Functions;
using Solver.Functions.FunctionAndEquation;
using Solver.Points;
using Solver.Solver2.Explanations;
using Solver.Input;
using Node = Solver2.Node;
using Multiplication = Solver2.Operators.BinaryOperators.Multiplication;
using Addition = Solver2.Operators.BinaryOperators.Addition;
using Variable = Solver2.Factors.Variable;
using SolverParser = Solver2.Parser.SolverParser;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;

#endregion
namespace Solver.Equations
{
    class LinearEquationOper : EquationOper
    {
        #region Find Slope and Y-Intercept

        /// <summary>
        /// Decides whether y varies directly with x. The equation is solved, then multiplied out. A
        /// non-linear result gives a two-part "doesn't vary" step. Otherwise the result depends on
        /// how many terms are on the right side.
        /// </summary>
        public StepHolder FindxyConstantOfVariation()
        {
            StepHolder sh = new StepHolder();
            if (CEqTxt.isFunction())
                CEqTxt.str = CEqTxt.str.Replace(CEqTxt.LeftSide.str, "y");
            sh.merge(Solve(false, true));
            sh.merge(Multiply());
            if (!CEqTxt.IsLinear)
            {
                sh.Add(new ProbStep
                           {
                               new Explanation("The given equation {0} can not be written as {1}, " + "so {2} doesn't vary directly with {3}.", CEqTxt.str, "y=kx", "y",
                                               "x"),
                               new Explanation("{0} doesn't vary directly with {1}", "y", "x")
                           });
                return sh;
            }
            // If no steps were produced, the equation is used as it stands.
            var solvedEq = new EquationStr(sh.lastOrOriginal(CEqTxt.str));
            string coef = "";
            // Only the term count is checked here. For y=3x, one term gives k as its coefficient
            // 3. For y=3x+2, two terms mean no direct variation.
            if (solvedEq.RightSide.numberOfTerms == 1)
            {
                coef = new ExprStr(solvedEq.RightSide.str).coefficient;
                sh.Add(new ProbStep
                           {
                               new Explanation(
                                   "Since the equation can be written in the form {0}, {1} varies directly with {2} and {3}." +
                                   " The constant of variation, {3}, is {4}.", "y=kx", "y", "x", "k", coef),
                               new Explanation("{0}", coef)
                           });
            }
            else
                sh.Add(new ProbStep
                           {
                               new Explanation("When solving for {0}, {1}, so {0} doesn't vary directly" +
                                               " with {2}.", "y", sh.lastOrOriginal(CEqTxt.str), "x"),
                               new Explanation("{0} doesn't vary directly with {1}", "y", "x")
                           });
            return sh;
        }
        /// <summary>
        /// The chosen point must not lie on the line, so the line through it is a distinct parallel
        /// line. The origin is tried first, then (1,0). (0,1) is used without a check. Each test
        /// builds a fresh EquationOper solving for y.
        /// </summary>
        public StepHolder ParallelAny()
        {
            var sh = new StepHolder();
            string point;
            if (!(new EquationOper(CEqTxt.str, ProbInfo,"y").IsPointOnEquation(new PointStr("(0,0)"))))
                point = "(0,0)";
            else if (!(new EquationOper(CEqTxt.str, ProbInfo, "y").IsPointOnEquation(new PointStr("(1,0)"))))
                point = "(1,0)";
            else
            {
                point = "(0,1)";
            }
            sh.add(point, "Choose a point that the parallel line will pass through.", "", "", false, false, false, false);
            // EquationPointOper receives the line and point joined as "equation,point".
            sh.merge(new EquationPointOper(CEqTxt.str + "," + point, ProbInfo).paraEq());
            return sh;
        }
        public StepHolder PerpAny()
        {
            var sh = new StepHolder();
            // No check against the line is needed here, because a perpendicular line can pass
            // through any point.
            string point = "(0,0)";
            sh.add(point, "Choose a point that the perpendicular line will pass through.", "", "", false, false, false, false);
            sh.merge(new EquationPointOper(CEqTxt.str + "," + point, ProbInfo).perpEq());
            return sh;
        }
        /// <summary>
        /// Forwards with yintOnly set to false.
        /// </summary>
        public StepHolder FindSlopeYIntercept(string num, bool slopeOnly, bool showInfiniteSlope, bool equationOnly, string bNum, PointStr tanPoint)
        {
            return FindSlopeYIntercept(num, slopeOnly, showInfiniteSlope, equationOnly, false, bNum, tanPoint);
        }
        /// <summary>
        /// Forwards with yintOnly false and no tangent point.
        /// </summary>
        public StepHolder FindSlopeYIntercept(string num, bool slopeOnly, bool showInfiniteSlope, bool equationOnly, string bNum)
        {
            return FindSlopeYIntercept(num, slopeOnly, showInfiniteSlope, equationOnly, false, bNum, null);
        }
        /// <summary>
        /// First the equation is simplified, solved for y and its right side simplified, with the
        /// steps collected in slopeSol. It is then reordered or rewritten toward y=mx+b. With
        /// equationOnly set it returns early. Otherwise m and b are read from the right-side terms,
        /// and the output is chosen by slopeOnly, yintOnly, num and bNum. graphInput is set for the
        /// result.
        /// </summary>
        public StepHolder FindSlopeYIntercept(string num, bool slopeOnly, bool showInfiniteSlope, bool equationOnly, bool yintOnly, string bNum, PointStr tanPoint = null)
        {
            var sh = new StepHolder();
            ExprStr m = null;
            string slope = "";
            string yint = "";
            // Setting the inherited Var to y makes the Solve call below isolate y.
            Var = "y";
            var slopeSol = new StepHolder();
            slopeSol.merge(Simplify(false, true));
            slopeSol.merge(Solve(false, true, false, false, false, false));
            slopeSol.merge(SimplifyRightSide(true, false, false, true, false));
            // Puts a constant-first right side into mx+b order. For example, y=3+2x has terms 3
            // and 2x and becomes y=2x+3. CEqTxt then takes the reordered equation, so the term
            // indexes used later find the x term first.
            if (CEqTxt.RightSide.numberOfTerms == 2 && CEqTxt.RightSide.getExpr(1).hasVariable("x"))
            {
                // startPoly holds the left side and "=" only while this step is added, and is
                // reset to empty right after.
                slopeSol.startPoly = CEqTxt.LeftSide.str + "=";
                slopeSol.add(CEqTxt.RightSide.getExpr(1).str + CEqTxt.RightSide.getExpr(0).addplus(),
                                    "Arrange the polynomial to follow the #y=mx+b# form for slope and y-intercept.", "", "",
                                    false, false, false, false);
                CEqTxt = new EquationStr(slopeSol.last);
                slopeSol.startPoly = "";
            }
            CompoundExprStr firstTerm = new EquationStr(slopeSol.last).RightSide.getExpr(0);
            // A fractional first term with a variable in its numerator is shown as coefficient
            // times variable. For 3x/4, removing x leaves numerator 3, so coef stays empty and 3/4
            // is multiplied by x. For x/2, the numerator is empty, so 1 is put in and the term
            // becomes 1/2 times x.
            if (firstTerm.IsFraction && firstTerm.numerator.hasVariableNoConst)
            {
                var numer = new EquationStr(firstTerm.str.Replace(firstTerm.getVar(0), "")).RightSide.getExpr(0).numerator.str;
                var coef = "";
                // Without the 1, removing the variable from x/2 or -x/2 would leave "/2" or "-/2",
                // which has no number to multiply.
                if (numer.Equals("") || numer.Equals("-") || numer.Equals("+"))
                    coef = "1";
                Node term = new Multiplication(SolverParser.MakeNode(firstTerm.str.Replace(firstTerm.getVar(0), coef)),
                                               SolverParser.MakeNode(firstTerm.getVar(0)), true, true, false, false, null, null);
                Node rewritten;
                // When the right side has a second term, it is kept as the constant added after
                // the rewritten term.
                if (new EquationStr(slopeSol.last).RightSide.numberOfTerms == 2)
                {
                    CompoundExprStr constant = new EquationStr(slopeSol.last).RightSide.getExpr(1);
                    rewritten = new Equality(new Variable("y", null, null, null),
                                             new Addition(term, SolverParser.MakeNode(constant.str), true, false, false, null, null),
                                             null, null);
                }
                else
                    rewritten = new Equality(new Variable("y", null, null, null), term, null, null);
                // This step only displays the rewritten form; CEqTxt is not changed by it.
                slopeSol.Add(new ProbStep
                                 {
                                     new Explanation("Rewrite in slope-intercept form."),
                                     new Explanation("{0}", rewritten)
                                 });
            }

            // Only the form and the rewrite steps are returned. If solving needed no steps, a
            // single step says the equation is already in that form.
            if (equationOnly)
            {
                sh.add("y=mx+b",
                       "The slope-intercept form is #y=mx+b#, where #m# is the slope and #b# is the y-intercept.", "", "", false,
                       false, false, false);
                if (slopeSol.stepCount > 0)
                    sh.merge(slopeSol, new Explanation("Rewrite in slope-intercept form."));
                else
                    sh.add(CEqTxt.str, "The equation is already in slope-intercept form.", "", "", false, false, false, false);
                return sh;
            }
            var sh2 = new StepHolder();
            // The y=mx+b heading goes in front of the rewrite steps when there are any. Otherwise
            // it goes into sh2, so it still appears before the values of m and b.
            if (slopeSol.stepCount > 0)
            {
                var sh3 = new StepHolder();
                sh3.add("y=mx+b",
                        "The slope-intercept form is #y=mx+b#, where #m# is the slope and #b# is the y-intercept.", "", "", false,
                        false, false, false);
                sh3.merge(slopeSol);
                slopeSol = sh3;
            }
            else
                sh2.add("y=mx+b",
                        "The slope-intercept form is #y=mx+b#, where #m# is the slope and #b# is the y-intercept.", "", "", false,
                        false, false, false);
            sh.merge(slopeSol, "Rewrite in slope-intercept form.");
            // The main branch needs an equation complete in its first non-constant variable, a
            // linear right side and no variable in a denominator. Equations that fail this are
            // handled as vertical lines in x or as not linear.
            if (CEqTxt.get_equationComplete(CEqTxt.getVarNoConstants(0)) && CEqTxt.RightSide.IsLinear && !CEqTxt.RightSide.hasVarInDenom())
            {
                // With two terms, the first gives the slope through valueStr and the second is the
                // intercept as written. For y=2x+3, the slope comes from 2x and b is 3.
                if (CEqTxt.RightSide.numberOfTerms == 2)
                {
                    m = new ExprStr(CEqTxt.RightSide.getExpr(0).str);
                    ExprStr b = new ExprStr(CEqTxt.RightSide.getExpr(1).str);
                    slope = m.valueStr();
                    yint = b.str;
                }
                else if (CEqTxt.RightSide.numberOfTerms == 1)
                {
                    m = new ExprStr(CEqTxt.RightSide.getExpr(0).str);
                    // A variable term alone means a line through the origin, so y=4x gives b=0.
                    if (m.hasVariableNoConst)
                    {
                        slope = m.valueStr();
                        yint = "0";
                    }
                    else if (!m.hasVariableNoConst && CEqTxt.LeftSide.hasVariable("y"))
                    {
                        slope = "0";
                        yint = m.str;
                    }
                    else
                    {
                        // A constant with no y on the left, such as x=4, is a vertical line.
                        slope = "Undefined";
                        yint = "No y-intercept";
                    }
                }
                else
                    sh.add("Not Linear",
                           "The slope and y-intercept cannot be found for this problem since it is not linear.",
                           "", "", false, false, false, false);
                // Output order of precedence: slopeOnly, then yintOnly, then a labelled num, then
                // a vertical line, then the full two-step answer. A label is wrapped in 「」, so num
                // "1" with slope 2 gives m「1」=2.
                if (slopeOnly)
                {
                    string plus = "Using the slope-intercept form, the slope is " + slope + ".";
                    if (num != "")
                        sh2.add("m「" + num + "」=" + slope, plus, "", "", false, false, false, false);
                    else
                        sh2.add("m=" + slope, plus, "", "", false, false, false, false);
                }
                else if (yintOnly)
                {
                    if (bNum != "")
                        sh2.add("b「" + bNum + "」=" + yint,
                                "Using the slope-intercept form, the y-intercept is #" + yint + "#.", "", "", false, false,
                                false, false);
                    else
                        sh2.add("b=" + yint, "Using the slope-intercept form, the y-intercept is #" + yint + "#.", "", "", false,
                                false, false, false);
                }
                else if (num != "")
                    sh2.Add(new ProbStep
                                {
                                    new Explanation("Find the values of {0} and {1} using the form {2}.", "m", "b", "y=mx+b"),
                                    new Explanation("{0}", "m「" + num + "」=" + slope),
                                    new Explanation("{0}", "b=" + yint)
                                });
                else if (slope == "Undefined" && yint == "No y-intercept")
                    sh2.add("Vertical line at x=" + m.str,
                            "Find the values of #m# and #b# using the form #y=mx+b#. Since there is no #y# and #x# is linear, #" +
                            CEqTxt.str +
                            "# is a vertical line. Vertical lines have no y-intercept and undefined slope.", "", "", false, false,
                            false, false);
                else
                {
                    sh2.Add(new ProbStep
                                {
                                    new Explanation("Find the values of {0} and {1} using the form {2}.", "m", "b", "y=mx+b"),
                                    new Explanation("{0}", "m=" + slope),
                                    new Explanation("{0}", "b=" + yint)
                                });
                    sh2.Add(new ProbStep
                                {
                                    new Explanation("The slope of the line is the value of {0}, and the y-intercept is " +
                                                    "the value of {1}.", "m", "b"),
                                    new Explanation("Slope: {0}", slope),
                                    new Explanation("Y-Intercept: {0}", yint)
                                });
                }
                if (slopeOnly)
                    sh.merge(sh2, "Use the slope-intercept form to find the slope.");
                else if (yintOnly)
                    sh.merge(sh2, "Use the slope-intercept form to find the y-intercept.");
                else
                    sh.merge(sh2, "Use the slope-intercept form to find the slope and y-intercept.");
                // The intercept point is added after an underscore, so y=2x+3 gives y=2x+3_(0,3).
                // A line with no y-intercept is graphed as the bare equation.
                sh.graphInput = "";
                if (yint == "No y-intercept")
                    sh.graphInput = CEqTxt.str;
                else
                    sh.graphInput = CEqTxt.str + "_(0," + yint + ")";
                sh.showSlope = true;
            }
            else if (showInfiniteSlope && CEqTxt.get_equationComplete("x"))
            {
                // For x=0 the line is the y-axis itself, so the no-intercept step is skipped.
                if (!CEqTxt.RightSide.isZero())
                    sh.add("No Y-Intercept", "Since the equation is a vertical line, it does not cross the y-axis.", "", "",
                           false, false, false, false);
                string plus = "Since the equation is a vertical line, the slope is infinite.";
                if (num != "")
                    sh.add("m「" + num + "」=INFINITY", plus, "", "", false, false, false, false);
                else
                    sh.add("m=INFINITY", plus, "", "", false, false, false, false);
                sh.graphInput = CEqTxt.str;
            }
            else
                sh.add("Not Linear", "The equation is not linear, so the slope does not exist.", "", "", false, false, false, false);
            // Each backtick becomes pi in the graph input. This overrides whatever graphInput the
            // branches above set, including on the not-linear path.
            if (CEqTxt.str.Contains("`"))
                sh.graphInput = CEqTxt.str.Replace("`", "pi");
            return sh;
        }
        /// <summary>
        /// Defaults to the full slope and intercept answer.
        /// </summary>
        public StepHolder FindSlopeYIntercept(string num)
        {
            return FindSlopeYIntercept(num, false);
        }
        /// <summary>
        /// Forwards with no infinite-slope handling, full output and no intercept label.
        /// </summary>
        public StepHolder FindSlopeYIntercept(string num, bool slopeOnly)
        {
            return FindSlopeYIntercept(num, slopeOnly, false, false, "");
        }
        #endregion

        #region Parallel and Perpendicular Lines
        /// <summary>
        /// Reuses the slope-only output. rightSide of its last step, such as m=2, gives 2, and that
        /// value becomes the labelled parallel slope.
        /// </summary>
        public StepHolder ParaSlope()
        {
            var sh = new StepHolder();
            sh.merge(FindSlopeYIntercept("", true));
            sh.add("m「parallel」=" + sh.rightSide(), "All lines that are parallel to #" + CEqTxt.str + "# have the same slope of #" + sh.rightSide() + "#.", "", "", false, false, false, false);
            return sh;
        }
        /// <summary>
        /// Reads the slope from the last slope-only step and shows its negative reciprocal under
        /// the label m「perp」=.
        /// </summary>
        public StepHolder PerpSlope()
        {
            var sh = new StepHolder();
            sh.merge(FindSlopeYIntercept("", true));
            // An equation that is not a line has no slope to take the negative reciprocal of.
            if (sh.last == "Not Linear") return sh;
            string slope = null;
            // A last step whose text contains "slope" after its first character is treated as an
            // infinite slope. Otherwise the slope is the right side, so m=2 gives 2.
            if (sh.last.IndexOf("slope") > 0)
                slope = "INFINITY";
            else
                slope = new EquationStr(sh.last).RightSide.str;
            string mes = null;
            string currentToSimplify = null;
            string finalSimplification = null;
            if (slope == "INFINITY")
            {
                sh.startPoly = "m「perp」=";
                // For an infinite slope, the result is set to +0 directly, with no simplification
                // call.
                currentToSimplify = "-1/(INFINITY)";
                finalSimplification = "+0";
            }
            else
            {
                sh.startPoly = "m「perp」=";
                currentToSimplify = "-1/(" + slope + ")";
                // PolyOper simplifies the expression, for example -1/(2) into the final slope
                // step.
                finalSimplification = new PolyOper(currentToSimplify, ProbInfo).getSimplified();
            }
            mes = "The equation of a perpendicular line to #" + CEqTxt.str +
                              "# must have a slope that is the negative reciprocal of the original slope.";
            sh.add(currentToSimplify, mes, "", "", false, false, false, false);
            sh.add(finalSimplification, "Simplify the result.", "", "", false, false, false, false);
            return sh;
        }
        #endregion

        /// <summary>
        /// Passes the equation, problem info and variable to solve for straight to EquationOper.
        /// </summary>
        public LinearEquationOper(string eqToSolve, ProblemInfo pInfo, string varToSolveFor) : base(eqToSolve, pInfo, varToSolveFor)
        {
        }

        /// <summary>
        /// Also passes the original equation to the base constructor.
        /// </summary>
        public LinearEquationOper(string eqToSolve, ProblemInfo pInfo, string varToSolveFor, string origEq) : base(eqToSolve, pInfo, varToSolveFor, origEq)
        {
        }
    }
}
