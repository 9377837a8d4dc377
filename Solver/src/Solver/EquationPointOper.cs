/*
 * Builds step-by-step worked solutions (StepHolder objects) for problems made of one equation and
 * one point: a circle from its center and radius, lines parallel or perpendicular to a line
 * through a point, the tangent line or derivative at a point, and a parabola from a vertex or
 * focus plus a directrix. The input text is parsed once into _cEqTxt, and each method reads its Eq
 * and Point, joins them into expression strings and passes them to PolyOper, EquationOper and
 * related classes, merging the steps they return. paraEq, perpEq and TangentToCurve end by
 * formatting a "point,m=slope<n>" string and running SlopeInterceptFormUsing_OneEq_OnePoint on a
 * fresh EquationPointOper, so that method is the shared last stage. The two parabola methods
 * replace _cEqTxt.Eq with the solved directrix, so later calls on the same instance see the
 * changed equation. Each method sets graphInput to pieces joined by underscores.
 */
using System;
using Solver2.Parser;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators;
using Solver2;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Calculus;
using Solver.Equations;
using Solver.Points;
using Solver.Input;
using Solver.Core;

namespace Solver
{
    class EquationPointOper
    {
        /// <summary>
        /// Parsed equation and point; the field is readonly but its Eq member is reassigned by the
        /// parabola methods.
        /// </summary>
        private readonly EquationPointStr _cEqTxt;

        /// <summary>
        /// Problem settings passed on unchanged to every PolyOper and EquationOper built here, and
        /// to nested EquationPointOper instances.
        /// </summary>
        private readonly ProblemInfo probInfo;

        /// <summary>
        /// Takes text that already holds both the equation and the point and lets EquationPointStr
        /// split them.
        /// </summary>
        public EquationPointOper(string intxt,ProblemInfo pInfo)
        {
            _cEqTxt = new EquationPointStr(intxt);
            probInfo = pInfo;
        }

        /// <summary>
        /// Appends the point after a comma so the combined "equation,point" text is parsed the same
        /// way as the single-string constructor.
        /// </summary>
        public EquationPointOper(string intxt, PointStr p, ProblemInfo pInfo)
        {
            _cEqTxt = new EquationPointStr(intxt + "," + p.Str);
            probInfo = pInfo;
        }

        /// <summary>
        /// Treats the point as the circle's center and the right side of the equation as the
        /// radius, then shows the standard form, fills in h, k and r, and simplifies both sides.
        /// </summary>
        public StepHolder equationCircle()
        {
            var sh = new StepHolder();
            sh.add("(x-h)^2^+(y-k)^2^=r^2^",
                   @"The standard form of a circle is #x^2^# plus #y^2^# equals the radius squared (#r^2^#).  The horizontal (#h#) and vertical (#k#) translations represent the center of the circle.  The formula is derived from the distance formula where the distance between the center and every point on the circle is equal to the length of the radius.");
            // sx and sy are the simplified negations of the center coordinates. They are appended
            // directly after x and y, so they must carry their own sign. For example, a center x
            // of 3 gives "-(3)", which simplifies to a minus-signed 3, so the step reads (x-3).
            string sx = new PolyOper("-(" + _cEqTxt.Point.X.str + ")", probInfo).simplify(false).last;
            string sy = new PolyOper("-(" + _cEqTxt.Point.Y.str + ")", probInfo).simplify(false).last;
            string xvalue = _cEqTxt.Point.X.str;
            string yvalue = _cEqTxt.Point.Y.str;
            // substitute for h and k
            sh.add("(x" + sx + ")^2^+(y" + sy + ")^2^=r^2^",
                    "Fill in the values of #h# and #k# which represent the center of the circle.");
            // substitute for r
            sh.add("(x" + sx + ")^2^+(y" + sy + ")^2^=(" + _cEqTxt.Eq.RightSide.str + ")^2^",
                    "Fill in the value of #r# which represents the radius of the circle.");

            // sh2 collects the left-side and right-side simplifications so they can be merged into
            // sh as one nested "Simplify." group.
            StepHolder sh2 = new StepHolder();
            sh2.merge(new EquationOper(sh.last, probInfo).CleanBothSides(), "Simplify the left side of the equation.");
            // lastOrOriginal falls back to sh.last when the left-side cleanup produced no step.
            // The two Replace calls turn "(+x)^+2^" and "(+y)^+2^" into plain x^+2^ and y^+2^
            // before the right side is simplified.
            sh2.merge(new EquationOperCore(sh2.lastOrOriginal(sh.last)
                .Replace("+(+x)^+2^", "+x^+2^")
                .Replace("+(+y)^+2^", "+y^+2^"), probInfo)
                .SimplifyRightSide(false,true,false,false,false), "Simplify the right side of the equation.");
            sh.merge(sh2, "Simplify.");

            // The center as a point string, with any leading plus or star removed from each
            // coordinate.
            string s = "(" + new ExprStr(xvalue).removeFrontPlusOrStar() + "," + new ExprStr(yvalue).removeFrontPlusOrStar() + ")";

            // Builds "center x + radius". For a center x of 2 and a radius of 3 this is "(2)+3",
            // which simplifies to 5, giving the point (5,k) on the circle level with the center.
            string xint = "(" + new ExprStr(xvalue).removeFrontPlusOrStar() + ")" + new ExprStr(_cEqTxt.Eq.RightSide.str).addplus();
            // graphInput is the final equation, an underscore, then the center and the edge point
            // joined by "-".
            sh.graphInput = sh.last + "_" + s + "-(" + new PolyOper(xint, probInfo).simplify(false).last + "," + new ExprStr(yvalue).removeFrontPlusOrStar() + ")";
            return sh;
        }

        /// <summary>
        /// Finds the slope of the given line and reuses it with the point, because parallel lines
        /// share a slope.
        /// </summary>
        public StepHolder paraEq()
        {
            StepHolder tempsh = new StepHolder();
            string ps = null;
            // Every "to" substring is removed from the equation text before it is parsed.
            tempsh.merge(new LinearEquationOper(_cEqTxt.Eq.str.Replace("to",""), probInfo,"y").FindSlopeYIntercept("", true, true, false, ""));
            string slope = null;
            // If the last step's text contains "slope" after its first character, the slope is
            // taken as INFINITY. Otherwise the slope is the right side of the last step's
            // equation.
            if (tempsh.last.IndexOf("slope") > 0)
            { slope = "INFINITY"; }
            else
            slope = new EquationStr(tempsh.last).RightSide.str;
            // Formats the text the nested EquationPointOper parses: the point, then the equation
            // "m=slope", then the "<n>" marker.
            ps = _cEqTxt.Point.Str + ",m=" + slope + "<n>";
            tempsh.Add(new ProbStep() {new Explanation("To find an equation that is parallel to {0}, the slopes must be equal. Using the slope of the equation, find the parallel line using the point-slope formula.",_cEqTxt.Eq.str), new Explanation("{0}",_cEqTxt.Point.Str), new Explanation("{0}","m="+slope) });
            tempsh.merge(new EquationPointOper(ps, probInfo).SlopeInterceptFormUsing_OneEq_OnePoint());
            // Prepends the original line so the graph shows it alongside the new line and point.
            tempsh.graphInput = _cEqTxt.Eq.str + "_" + tempsh.graphInput;
            return tempsh;
        }

        /// <summary>
        /// Solves the line for y, reads its slope, takes the negative reciprocal and builds the
        /// line through the point. It has three outcomes: a slope of 0 gives a vertical line x=c,
        /// an INFINITY slope gives a horizontal line y=c, and any other slope goes through the
        /// point-slope routine.
        /// </summary>
        public StepHolder perpEq()
        {
            var showWork = new StepHolder();
            string ps = null;
            var solvedForY = new StepHolder();
            // The same "to"-stripped equation text is used here and as the lastOrOriginal fallback
            // throughout, so every step refers to the same line.
            solvedForY.merge(new EquationOperCore(_cEqTxt.Eq.str.Replace("to", ""), probInfo,"y").Solve());
            solvedForY.CreateMoreSteps("Solve #" + solvedForY.lastOrOriginal(_cEqTxt.Eq.str.Replace("to", "")) + "#.");
            showWork.merge(solvedForY);
            var slopeSteps = new StepHolder();
            slopeSteps.merge(new LinearEquationOper(solvedForY.lastOrOriginal(_cEqTxt.Eq.str.Replace("to", "")), probInfo,"y").FindSlopeYIntercept("", true, true, false, ""));
            slopeSteps.CreateMoreSteps("Find the slope when #" + solvedForY.lastOrOriginal(_cEqTxt.Eq.str.Replace("to", "")) + "#.");
            showWork.merge(slopeSteps);
            string slope = null;
            // Same slope detection as paraEq: a last step mentioning "slope" means a vertical
            // line, and otherwise the slope is the right side of the last equation.
            if(showWork.last.IndexOf("slope")>0)
            { slope = "INFINITY"; }
            else
            slope = new EquationStr(showWork.last).RightSide.str;
            string perpslope = null;
            string q = null;
            perpslope = "The equation of a perpendicular line to #" + solvedForY.lastOrOriginal(_cEqTxt.Eq.str.Replace("to", "")) + "# must have a slope that is the negative reciprocal of the original slope.";
            // Leading plus signs are trimmed so both "+0" and "0" count as a zero slope.
            if (slope.TrimStart(new char[]{'+'}) == "0")//perpendicular slope is infinity undefined
            {
                // startPoly prefixes "m「perp」=" to the displayed slope steps and is reset to ""
                // before the final equation step so that step shows unprefixed.
                showWork.startPoly = "m「perp」=";
                showWork.add("-1/0", perpslope, "", "", false, false, false, false, "");
                showWork.add("INFINITY", "The negative reciprocal of #0# is #-1/0#, which is #INFINITY#.", "", "", false, false, false, false, "");
                perpslope = "Since the slope for the perpendicular line is #INFINITY#, the line is perpendicular to the x-axis. The equation of this line is of the form #x=c# when #c# is any real number. The equation of the line at point #"+_cEqTxt.Point.Str+"# is #x=" + _cEqTxt.Point.X.str + "#.";
                showWork.startPoly = "";
                showWork.add("x=" + _cEqTxt.Point.X.str, perpslope, "", "", false, false, false, false, "");
                // graphInput is the point, the line solved for y, and the perpendicular line,
                // joined by underscores.
                showWork.graphInput = _cEqTxt.Point.Str + "_" + solvedForY.lastOrOriginal(_cEqTxt.Eq.str.Replace("to", "")) + "_x=" + _cEqTxt.Point.X.str;
            }
            else if (slope.TrimStart(new char[] { '+' }) != "0")
            {
                if (slope == "INFINITY")
                {
                    showWork.startPoly = "m「perp」=";
                    ps = "-1/(INFINITY)";
                    // A perpendicular slope of 0 is written as "+0", following the sign-prefixed
                    // form used for values elsewhere.
                    q = "+0";
                    showWork.add(ps, perpslope, "", "", false, false, false, false, "");
                    showWork.add(q, "The negative reciprocal of #INFINITY# is #0#.", "", "", false, false, false, false, "");
                    showWork.startPoly = "";
                    perpslope = "Since the slope for the perpendicular line is #0#, the line is perpendicular to the y-axis. The equation of this line is of the form #y=c# when #c# is any real number. The equation of the line at point #" + _cEqTxt.Point.Str + "# is #y=" + _cEqTxt.Point.Y.str + "#.";
                    showWork.add("y=" + _cEqTxt.Point.Y.str, perpslope, "", "", false, false, false, false, "");
                    showWork.graphInput = _cEqTxt.Point.Str + "_" + solvedForY.lastOrOriginal(_cEqTxt.Eq.str.Replace("to", "")) + "_y=" + _cEqTxt.Point.Y.str;
                }
                else
                {
                    // Ordinary case. For example, a slope of "+2" gives ps "-1/(+2)", which
                    // getSimplified turns into the new slope of -1/2, while ps itself is kept for
                    // the displayed steps.
                    showWork.startPoly = "m「perp」=";
                    ps = "-1/(" + slope + ")";
                    slope = new PolyOper(ps, probInfo).getSimplified();
                    showWork.add(ps, perpslope, "", "", false, false, false, false, "");
                    StepHolder perpSlopeSteps = new StepHolder();
                    perpSlopeSteps.merge(new PolyOper(ps, probInfo).simplify(false));
                    perpSlopeSteps.CreateMoreSteps("Simplify #" + ps + "# to find the slope of the perpendicular line.");
                    showWork.merge(perpSlopeSteps);
                    // ps is reused here for the point-slope text passed to the nested operator.
                    ps = _cEqTxt.Point.Str + ",m=" + slope + "<n>";
                    StepHolder gsh = new StepHolder();
                    gsh.merge(new EquationPointOper(ps, probInfo).SlopeInterceptFormUsing_OneEq_OnePoint());
                    gsh.CreateMoreSteps(new Explanation("Find the equation of the perpendicular line using the point-slope formula."));
                    showWork.startPoly = "";
                    showWork.merge(gsh);
                    // graphInput uses the equation of the perpendicular line, taken as the last
                    // merged step.
                    showWork.graphInput = _cEqTxt.Point.Str + "_" + solvedForY.lastOrOriginal(_cEqTxt.Eq.str.Replace("to", "")) + "_" + showWork.last;
                }
            }
            return showWork;
        }
        /// <summary>
        /// Returns a new StepHolder with no steps.
        /// </summary>
        public StepHolder rootOnInterval()
        {
            return new StepHolder();

        }

        /// <summary>
        /// Full tangent-line solution. Equivalent to calling the overload with findDerivativeOnly
        /// set to false.
        /// </summary>
        public StepHolder TangentToCurve(string xval)
        { return TangentToCurve(xval, false); }

        /// <summary>
        /// Stops after the derivative's value, without building the tangent line.
        /// </summary>
        public StepHolder DerivativeAtPoint(string xval)
        { return TangentToCurve(xval, true); }
        /// <summary>
        /// Differentiates either explicitly, when the equation can be taken as y in terms of x, or
        /// implicitly for dy/dx otherwise. It then evaluates the slope at the point and, unless
        /// only the derivative is wanted, finds the point of tangency and builds the line through
        /// the slope-intercept routine. When a point is given, its x overrides xval.
        /// </summary>
        public StepHolder TangentToCurve(string xval,bool findDerivativeOnly)
        {
            StepHolder showwork = new StepHolder();
            string ps = null;
            string eqin = _cEqTxt.Eq.str;
            bool isImplDiff=false;
            //figure out if it's implicit differentiation
            showwork.merge(new EquationOper(_cEqTxt.Eq.str, probInfo,"y").Solve());
            showwork.problemComplete = false;
            if (_cEqTxt.Eq.EquationComplete)
            {
                showwork.add("d/dx " + _cEqTxt.Eq.RightSide.str, "Find the derivative of the function.  To find the slope of the equation tangent to the line, evaluate the derivative at the desired value of #x#.");
                // The right side is differentiated only when the equation is complete in y and
                // contains no comma.
                if (_cEqTxt.Eq.get_equationComplete("y") && _cEqTxt.Eq.charCount(",") == 0)
                {
                    showwork.merge(new PolyOper(_cEqTxt.Eq.RightSide.str, probInfo).derivative("x", new ImplicitInfo(), new System.Collections.ArrayList()));
                    showwork.startPoly = "f'(x)=";
                    showwork.add(new EquationStr(showwork.last).RightSide.str, "The derivative of the equation in terms of y, can also be represented as f'(x).");
                }
            }
            else
            {
                // The implicit path discards the attempted solve steps and starts over with
                // implicit differentiation.
                showwork = new StepHolder();

                isImplDiff = true;
                showwork.merge(new EquationOper(eqin, probInfo,"y",false,false,false,false,false,false).ImplicitDiff("dy/dx"));
            }
            // A given point's x coordinate replaces the xval argument.
            if (_cEqTxt.Point.Str != "")
            { xval = _cEqTxt.Point.X.str; }
            StepHolder holder = new StepHolder();
            if(!isImplDiff)
            {
                // Explicit path: the last step holds f'(x), and its right side is evaluated at
                // xval. The result is simplified only when the evaluation produced a value.
                FunctionStr tempeq = new FunctionStr(showwork.last);
                showwork.startPoly = "f'(" + xval + ")=";
                holder = new PolyOper(tempeq.RightSide.str,probInfo).evaluate(tempeq.RightSide.str, "x", xval);
                holder.CreateMoreSteps("Evaluate the value of the derivative at #x=" + xval + "#.");
                showwork.merge(holder);
                if (holder.last != "") { showwork.merge(new PolyOper(holder.last, probInfo).simplify(false));}
            }
            else
            {
                // Implicit path: the last step is split on '=' and the text after the second '='
                // is used, so the step must contain at least two '=' signs or indexing fails. Both
                // point coordinates are then substituted, x first and then y, so this path needs a
                // point.
                var temp = new EquationStr(showwork.last.Split(new char[] { '=' })[2]);
                holder.merge(new PolyOper(temp.RightSide.str, probInfo).evaluate(temp.RightSide.str, "x", _cEqTxt.Point.X.str));
                holder.merge(new PolyOper(holder.last, probInfo).evaluate(holder.last, "y", _cEqTxt.Point.Y.str));
                
                xval = _cEqTxt.Point.X.str;
                showwork.merge(holder);
                var slopeSimp = new PolyOper(holder.last, probInfo).simplify(false);
                slopeSimp.CreateMoreSteps("Simplify the value of the slope #m#.");
                showwork.merge(slopeSimp);
            }
            showwork.startPoly = "";
            // perpslope holds the tangent slope, read from the right side of the last step.
            string perpslope = new EquationStr(showwork.last).RightSide.str;
            if (findDerivativeOnly)
            {
                // The derivative-only result ends here, reporting the value at the given point.
                showwork.add(perpslope, "The derivative at #(" + _cEqTxt.Point.X.str + "," + _cEqTxt.Point.Y.str + ")# is #" + perpslope + "#.");
                return showwork;
            }
            showwork.add("m=" + perpslope, "The value of the derivative is the slope of the line tangent to the curve at #x=" + xval + "#.");

            string yval;
            // With no point given, the y coordinate comes from evaluating the original function at
            // xval, and the point-slope text is assembled from (xval, yval).
            if (_cEqTxt.Point.Str == "")
            {
                showwork.startPoly = "f(x)=";
                showwork.add(_cEqTxt.Eq.RightSide.str, "Evaluate the function at #x=" + xval +"# to find the point the tangent line touches the curve.");
                showwork.startPoly = "f("+xval+")=";
                holder = new PolyOper(_cEqTxt.Eq.RightSide.str,probInfo).evaluate(_cEqTxt.Eq.RightSide.str, "x", xval);
                holder.CreateMoreSteps("Evaluate the value of the function at #x=" + xval + "#.");
                showwork.merge(holder);
                if (holder.last != "") { showwork.merge(new PolyOper(holder.last,probInfo).simplify(false)); }
                showwork.startPoly = "";
                showwork.endPoly = "";
                yval = new EquationStr(showwork.last).RightSide.str;
                ps = "(" + xval + "," + yval + "),m=" + perpslope + "<n>";
            }
            else
            {
                ps = _cEqTxt.Point.Str + ",m=" + perpslope + "<n>";
                yval = _cEqTxt.Point.Y.str;
            }
            // The line-building steps are pushed one detail level deeper so they appear nested
            // under this solution.
            holder = new EquationPointOper(ps,probInfo).SlopeInterceptFormUsing_OneEq_OnePoint();
            holder.increaseDetailOneLevel();
            showwork.merge(holder);
            // graphInput is the curve, the tangent point and the tangent line.
            showwork.graphInput = _cEqTxt.Eq.str + "_(" + xval + "," + yval + ")_" + holder.last;
            return showwork;
        }

        /// <summary>
        /// Treats the point as the vertex and the equation as the directrix. The directrix is
        /// solved for its first non-constant variable and replaces _cEqTxt.Eq. A directrix in x
        /// selects (y-k)^2^=4p(x-h), and any other directrix selects (x-h)^2^=4p(y-k). p is the
        /// vertex coordinate minus the directrix value.
        /// </summary>
        public StepHolder ParabolaGivenVertexDirectrix()
        {
            StepHolder showwork = new StepHolder();
            // x=x value of vertex, y=y value of vertex
            // should be ybar squared = 4*a(x - xbar) or xbar squared = 4*a(y - ybar)
            // ySquared=4a(x-xval) or xSquared=4a(y-yval)

            //template:(y-k)^2^=4*p(x-h)
            StepHolder showequation = new EquationOper(_cEqTxt.Eq.str, probInfo,_cEqTxt.Eq.getVarNoConstants(0)).Solve(true);
            showequation.CreateMoreSteps(new Explanation("Solve the directrix for {0}.", _cEqTxt.Eq.getVarNoConstants(0)));
            showwork.merge(showequation);
            // Eq is replaced only when solving produced steps, so an already solved directrix is
            // left as it was.
            if (showequation.Count > 0)
            {
                _cEqTxt.Eq = new EquationStr(showequation.last);
            }
            StepHolder s_m;
            if (_cEqTxt.Eq.hasVariable("x"))
            {
                showwork.Add(new ProbStep() { new Explanation("Since the directrix is horizontal, use the equation of a parabola that opens left or right."), new Explanation("{0}", "(y-k)^2^=4p(x-h)") });
                s_m = new StepHolder();
                
                // Joining the strings with "-" then replacing "--" with "+" handles a negative
                // directrix. For example, a vertex x of 3 and directrix x=-1 give "3--1", which
                // becomes "3+1", so p=4.
                s_m.Add(new ProbStep() { new Explanation("The distance from the focus to the vertex and from the vertex to the directrix is {0}. Subtract the value of the directrix from the {1} coordinate of the vertex to find {2}.", "|p|","x","p"), new Explanation("{0}", "p=" + (_cEqTxt.Point.X.str + "-" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("--", "+")) });
                s_m.startPoly = "p=";
                s_m.merge(new PolyOper((_cEqTxt.Point.X.str + "-" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("--", "+"), probInfo).simplify(false), "Simplify.");
                s_m.startPoly = "";

                // p is read from the last simplified value before CreateMoreSteps groups the
                // steps.
                string p = s_m.rightSide();

                s_m.CreateMoreSteps(new Explanation("Find the distance from the focus to the vertex."));
                showwork.merge(s_m);

                // With p=4 this gives fourp=16, so the example ends as (y-k)^2^=16(x-3).
                string fourp = new PolyOper(p + "*" + 4, probInfo).simplify(false).last;



                showwork.Add(new ProbStep() { new Explanation("Substitute in the known values for the variables into the equation {0}.","(y-k)^2^=4p(x-h)") , new Explanation("{0}", ("(y-" + _cEqTxt.Point.Y.str + ")^2^").Replace("--", "+") + "=4(" + p + ")" + ("(x-" + _cEqTxt.Point.X.replaceFrontPlus() + ")").Replace("--", "+")) });
                // A zero vertex coordinate drops its shift, writing y^2^ instead of (y-0)^2^ and x
                // instead of (x-0). The comparison uses the decimal value, so any text form of
                // zero qualifies.
                string yadd2=_cEqTxt.Point.Y.toDecimal()==0?"y^2^":"(y-" + _cEqTxt.Point.Y.replaceFrontPlus() + ")^2^";
                string xadd2 = _cEqTxt.Point.X.toDecimal()==0?"x":"(x-" + _cEqTxt.Point.X.replaceFrontPlus() + ")";
                showwork.Add(new ProbStep() { new Explanation("Simplify."), new Explanation("{0}", yadd2.Replace("--", "+") + "=" + fourp + xadd2.Replace("--", "+")) });

            }
            else
            {
                showwork.Add(new ProbStep() { new Explanation("Since the directrix is vertical, use the equation of a parabola that opens up or down."), new Explanation("{0}", "(x-h)^2^=4p(y-k)") });
                s_m = new StepHolder();
                // Mirror of the x branch using the vertex's y coordinate.
                s_m.Add(new ProbStep() { new Explanation("The distance from the focus to the vertex and from the vertex to the directrix is {0}. Subtract the value of the directrix from the {1} coordinate of the vertex to find {2}.", "|p|", "y", "p"), new Explanation("{0}", "p=" + (_cEqTxt.Point.Y.replaceFrontPlus() + "-" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("--", "+")) });
                s_m.startPoly = "p=";
                s_m.merge(new PolyOper((_cEqTxt.Point.Y.replaceFrontPlus() + "-" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("--", "+"), probInfo).simplify(false), "Simplify.");
                s_m.startPoly = "";
                string p = s_m.rightSide();
                s_m.CreateMoreSteps(new Explanation("Find the distance from the focus to the vertex."));
                showwork.merge(s_m);

                string fourp = new PolyOper(p + "*" + 4, probInfo).simplify(false).last;
                showwork.Add(new ProbStep() { new Explanation("Substitute in the known values for the variables into the equation {0}.","(x-h)^2^=4p(y-k)") , new Explanation("{0}", ("(x-" + _cEqTxt.Point.X.str + ")^2^").Replace("--", "+") + "=4(" + p + ")" + ("(y-" + _cEqTxt.Point.Y.replaceFrontPlus() + ")").Replace("--", "+")) });
                string xadd2 = _cEqTxt.Point.X.toDecimal()==0?"x^2^":"(x-" + _cEqTxt.Point.X.replaceFrontPlus() + ")^2^";
                string yadd2=_cEqTxt.Point.Y.toDecimal()==0?"y":"(y-" + _cEqTxt.Point.Y.replaceFrontPlus() + ")";
                showwork.Add(new ProbStep() { new Explanation("Simplify."), new Explanation("{0}", xadd2.Replace("--", "+") + "=" + fourp + yadd2.Replace("--", "+")) });
            }
            // graphInput is the parabola, the directrix and the vertex.
            showwork.graphInput = showwork.last + "_" + _cEqTxt.Eq.str + "_" + _cEqTxt.Point.Str;
            return showwork;
        }

        /// <summary>
        /// Treats the point as the focus. After solving the directrix, the vertex is taken halfway
        /// between the focus coordinate and the directrix value, with the other coordinate copied
        /// from the focus. p is the focus coordinate minus the vertex coordinate, and 4p goes into
        /// the matching standard form.
        /// </summary>
        public StepHolder ParabolaGivenFocusDirectrix()
        {
            StepHolder showwork = new StepHolder();
            // x=x value of vertex, y=y value of vertex
            // should be ybar squared = 4*a(x - xbar) or xbar squared = 4*a(y - ybar)
            // ySquared=4a(x-xval) or xSquared=4a(y-yval)

            //template:(y-k)^2^=4*p(x-h)

            StepHolder showequation = new EquationOper(_cEqTxt.Eq.str, probInfo, _cEqTxt.Eq.getVarNoConstants(0)).Solve(true);
            showequation.CreateMoreSteps(new Explanation("Solve the directrix for {0}.", _cEqTxt.Eq.getVarNoConstants(0)));
            showwork.merge(showequation);
            if (showequation.Count > 0)
            {
                _cEqTxt.Eq = new EquationStr(showequation.last);
            }

            StepHolder s_m;
            PointStr showpoint;
            StepHolder distanceSteps;
            if (_cEqTxt.Eq.hasVariable("x"))
            {
                showwork.Add(new ProbStep() { new Explanation("Since the directrix is horizontal, use the equation of a parabola that opens left or right."), new Explanation("{0}", "(y-k)^2^=4p(x-h)") });
                s_m = new StepHolder();
                // Replacing "+-" with "-" tidies a negative directrix. For example, a focus x of 5
                // and directrix x=-1 give "(5-1)/2", so the vertex x is 2.
                s_m.Add(new ProbStep() { new Explanation("The vertex {0} is halfway between the directrix and focus. Find the {1} coordinate of the vertex using the formula {2}. The {3} coordinate will be the same as the {3} coordinate of the focus.","(h,k)", "x",new Equality(new Variable("x"),new Fraction(new Addition(new WordLiteral("x coordinate of focus"), new WordLiteral("directrix")),2, false)),"y"), new Explanation("{0}", "((" + (_cEqTxt.Point.X.str + "+" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("+-", "-") + ")/2," + _cEqTxt.Point.Y.str + ")") });
                // startPoly and endPoly wrap the simplified coordinate so every step displays as a
                // full point. That lets s_m.last be parsed back into showpoint before both are
                // cleared.
                s_m.startPoly = "(";
                s_m.endPoly = "," + _cEqTxt.Point.Y.str + ")";
                s_m.merge(new PolyOper(("(" + _cEqTxt.Point.X.str + "+" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("+-", "-") + ")/2", probInfo).simplify(false), "Simplify the vertex.");
                s_m.startPoly = "";
                s_m.endPoly = "";
                showpoint = new PointStr(s_m.last);
                s_m.CreateMoreSteps(new Explanation("Find the vertex."));
                showwork.merge(s_m);

                distanceSteps = new StepHolder();
                // Continuing the example, a focus x of 5 and vertex x of 2 give p=3, and fourp is
                // 12.
                distanceSteps.Add(new ProbStep() { new Explanation("The distance from the focus to the vertex and from the vertex to the directrix is {0}. Subtract the {1} coordinate of the vertex from the {1} coordinate of the focus to find {2}.","|p|","x","p"), new Explanation("{0}", "p=" + (_cEqTxt.Point.X.replaceFrontPlus() + "-" + showpoint.X.replaceFrontPlus()).Replace("--", "+")) });
                distanceSteps.startPoly = "p=";
                distanceSteps.merge(new PolyOper((_cEqTxt.Point.X.replaceFrontPlus() + "-" + showpoint.X.replaceFrontPlus()).Replace("--", "+"), probInfo).simplify(false), "Simplify.");
                distanceSteps.startPoly = "";
                string p = distanceSteps.rightSide();
                distanceSteps.CreateMoreSteps(new Explanation("Find the distance from the focus to the vertex."));
                showwork.merge(distanceSteps);

                string fourp = new PolyOper(p + "*" + 4, probInfo).simplify(false).last;
                showwork.Add(new ProbStep() { new Explanation("Substitute in the known values for the variables into the equation {0}.","(y-k)^2^=4p(x-h)") , new Explanation("{0}", ("(y-" + showpoint.Y.str + ")^2^").Replace("--", "+") + "=4(" + p + ")" + ("(x-" + showpoint.X.replaceFrontPlus() + ")").Replace("--", "+")) });
                // Zero vertex coordinates drop their shifts, as in ParabolaGivenVertexDirectrix.
                string yadd2 = showpoint.Y.toDecimal()==0?"y^2^":"(y-"+showpoint.Y.replaceFrontPlus() + ")^2^";
                string xadd2 = showpoint.X.toDecimal()==0?"x":"(x-"+showpoint.X.replaceFrontPlus()+")";
                showwork.Add(new ProbStep() { new Explanation("Simplify."), new Explanation("{0}", yadd2.Replace("--","+") + "=" + fourp + xadd2.Replace("--","+")) });
            }
            else
            {
                showwork.Add(new ProbStep() { new Explanation("Since the directrix is vertical, use the equation of a parabola that opens up or down."), new Explanation("{0}", "(x-h)^2^=4p(y-k)") });
                s_m = new StepHolder();
                // Mirror of the x branch: the focus x is kept, and the y coordinate is the average
                // of the focus y and the directrix.
                s_m.Add(new ProbStep() { new Explanation("The vertex {0} is halfway between the directrix and focus. Find the {1} coordinate of the vertex using the formula {2}. The {3} coordinate will be the same as the {3} coordinate of the focus.", "(h,k)", "y", new Equality(new Variable("y"), new Fraction(new Addition(new WordLiteral("y coordinate of focus"), new WordLiteral("directrix")), 2, false)), "x"), new Explanation("{0}", "(" + _cEqTxt.Point.X.str + ",(" + (_cEqTxt.Point.Y.str + "+" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("+-", "-") + ")/2)") });
                s_m.startPoly = "(" + _cEqTxt.Point.X.str + ",";
                s_m.endPoly=")";
                s_m.merge(new PolyOper("(" + (_cEqTxt.Point.Y.str + "+" + _cEqTxt.Eq.RightSide.replaceFrontPlus()).Replace("+-", "-") + ")/2", probInfo).simplify(false), "Simplify the vertex.");
                s_m.startPoly = "";
                s_m.endPoly = "";
                showpoint = new PointStr(s_m.last);
                s_m.CreateMoreSteps(new Explanation("Find the vertex."));
                showwork.merge(s_m);

                distanceSteps = new StepHolder();
                distanceSteps.Add(new ProbStep() { new Explanation("The distance from the focus to the vertex and from the vertex to the directrix is {0}. Subtract the {1} coordinate of the vertex from the {1} coordinate of the focus to find {2}.", "|p|", "y", "p"), new Explanation("{0}", "p=" + (_cEqTxt.Point.Y.replaceFrontPlus() + "-" + showpoint.Y.replaceFrontPlus()).Replace("--", "+")) });
                distanceSteps.startPoly = "p=";
                distanceSteps.merge(new PolyOper((_cEqTxt.Point.Y.replaceFrontPlus() + "-" + showpoint.Y.replaceFrontPlus()).Replace("--", "+"), probInfo).simplify(false), "Simplify.");
                distanceSteps.startPoly = "";
                string p = distanceSteps.rightSide();
                distanceSteps.CreateMoreSteps(new Explanation("Find the distance from the focus to the vertex."));
                showwork.merge(distanceSteps);

                string fourp = new PolyOper(p + "*" + 4, probInfo).simplify(false).last;
                showwork.Add(new ProbStep() { new Explanation("Substitute in the known values for the variables into the equation {0}.","(x-h)^2^=4p(y-k)") , new Explanation("{0}", ("(x-" + showpoint.X.str + ")^2^").Replace("--", "+") + "=4(" + p + ")" + ("(y-" + showpoint.Y.replaceFrontPlus() + ")").Replace("--", "+")) });
                string xadd2 = showpoint.X.toDecimal()==0?"x^2^":"(x-"+showpoint.X.replaceFrontPlus()+")^2^";
                string yadd2 = showpoint.Y.toDecimal()==0?"y":"(y-"+showpoint.Y.replaceFrontPlus()+")";
                showwork.Add(new ProbStep() { new Explanation("Simplify."), new Explanation("{0}", xadd2.Replace("--","+") + "=" + fourp + yadd2.Replace("--","+")) });
            }

            // graphInput is the parabola, the directrix and the focus.
            showwork.graphInput = showwork.last + "_" + _cEqTxt.Eq.str + "_" + _cEqTxt.Point.Str;
            return showwork;
        }

        /// <summary>
        /// Expects Eq to give the slope (as in "m=2") and Point to give a point on the line. It
        /// solves for m, substitutes m, x and y into y=mx+b, solves for b and assembles the final
        /// y=mx+b as a node. An undefined or INFINITY slope produces a vertical line x=c instead,
        /// and the first such check returns immediately.
        /// </summary>
        public StepHolder SlopeInterceptFormUsing_OneEq_OnePoint()
        {
            StepHolder showingwork = new StepHolder();
            string point = _cEqTxt.Point.Str;
            string mval = "";
            string equation = _cEqTxt.Eq.str;
            Node result = null;
            string findB = "";
            // Either side of the equation being undefined or literally "INFINITY" counts as a
            // vertical slope.
            if (new ExprStr(new EquationStr(equation).LeftSide.str).isUndefined() || new ExprStr(new EquationStr(equation).RightSide.str).isUndefined() ||
                new EquationStr(equation).RightSide.str=="INFINITY" || new EquationStr(equation).LeftSide.str=="INFINITY")
            {
                findB = "+x=" + new PointStr(point).X.str;
                showingwork.Add(new ProbStep() { new Explanation("Since the slope is {0} this is a vertical line.  Since a vertical line has a constant value of {1} and the line must pass through {2} the equation is {3}",SolverParser.MakeNode("INFINITY"),SolverParser.MakeNode("x"),SolverParser.MakeNode(point),new Equality(SolverParser.MakeNode("x"),SolverParser.MakeNode(new PointStr(point).X.str),null,null)) , new Explanation("{0}", SolverParser.MakeNode(findB)) });
                return showingwork;
            }
            StepHolder mSteps = new StepHolder();
            mSteps.merge(new EquationOper(equation, probInfo,"m").Solve());
            // If solving for m produced nothing or left the equation unchanged, the right side is
            // used as-is and no solve steps are shown.
            if (mSteps.last == "" || mSteps.last==equation)
            {
                mval = new EquationStr(equation).RightSide.str;
            }
            else
            {
                mval = new EquationStr(mSteps.last).RightSide.str;
                showingwork.merge(mSteps, "Solve for #m#.");
            }
            showingwork.Add(new ProbStep() { new Explanation("Find the value of {0} using the formula for the equation of a line.",SolverParser.MakeNode("b")) , new Explanation("{0}", SolverParser.MakeNode("y=mx+b")) });
            // This second vertical check catches a slope that is INFINITY only after its leading
            // operator is removed, or one that is undefined after solving.
            if (new ExprStr(mval).removeFrontOper() == "INFINITY" || new ExprStr(mval).isUndefined())
            {
                equation = "+x=" + new PointStr(point).X.str;
                showingwork.Add(new ProbStep() { new Explanation("Since the slope is {0}, this is a vertical line.  Since a vertical line has a constant value of #x# and the line must pass through {1}, the equation is {2}.",SolverParser.MakeNode("INFINITY"),SolverParser.MakeNode(point),new Equality(SolverParser.MakeNode("x"),SolverParser.MakeNode(new PointStr(point).X.str),null,null)) , new Explanation("{0}", SolverParser.MakeNode(equation)) });
            }
            else
            {
                // Substitution order is m, then x, then y. Each step is shown separately, and the
                // last one is the equation handed to the b solver. For example, m=2 and point
                // (1,5) give 5=2(1)+b.
                equation = new EquationStr("y=mx+b").Substitute("m", mval, false);
                showingwork.Add(new ProbStep() { new Explanation("Substitute the value of {0} into the equation.", SolverParser.MakeNode("m")), new Explanation("{0}", SolverParser.MakeNode(equation)) });
                equation = new EquationStr(equation).Substitute("x", new PointStr(point).X.str, false);
                showingwork.Add(new ProbStep() { new Explanation("Substitute the value of {0} into the equation.",SolverParser.MakeNode("x")) , new Explanation("{0}", SolverParser.MakeNode(equation)) });
                equation = new EquationStr(equation).Substitute("y", new PointStr(point).Y.str, false);
                showingwork.Add(new ProbStep() { new Explanation("Substitute the value of {0} into the equation.", SolverParser.MakeNode("y")), new Explanation("{0}", SolverParser.MakeNode(equation)) });
            }
            StepHolder bSteps = new StepHolder();
            bSteps.merge(new EquationOper(showingwork.last, probInfo,"b").Solve());
            showingwork.merge(bSteps, "Find the value of #b#.");

            // Continuing the example, b is 3.
            string bval = new EquationStr(bSteps.last).RightSide.str;
            string mvalsimplified = new PolyOper(mval, probInfo).simplify(false).last;

            // If simplification returns an empty string, the unsimplified slope is used.
            string slopeValue = mvalsimplified.Equals("") ? mval : mvalsimplified;

            Node mnode = SolverParser.MakeNode(slopeValue);

            // The comparisons use sign-prefixed text: "+0" and "+1" match, while an unsigned "0"
            // does not. A nonzero b gives y=mx+b, or y=b when the slope is "+0".
            if (bval != "+0")
            {
                var mx = new Multiplication(mnode, new Variable("x"), true, true, false, false, null, null).Simplify(null, 0).SkipIntermediateSteps();
                result = (slopeValue=="+0"?new Equality(new Variable("y"),SolverParser.MakeNode(bval),null,null):new Equality(new Variable("y"), new Addition(mx, SolverParser.MakeNode(bval), true, false, false, null, null), null, null));
            }
            else
            {
                // With b equal to "+0", the line is y=mx, replaced by y=0 for a zero slope and by
                // y=x for a slope of "+1".
                var mx = new Multiplication(mnode, new Variable("x"), true, true, false, false, null, null).Simplify(null, 0).SkipIntermediateSteps();
                if (slopeValue == "+0") mx = RationalNumber.Zero;
                if (slopeValue == "+1") mx = new Variable("x");
                result = new Equality(new Variable("y"), mx, null, null);
            }

            // Only the right side is rebuilt, through IsolateCoefficients, and the y on the left
            // is kept.
            result = ((Equality)result).ReplaceRight(((BinaryOperation)result).RightChild.IsolateCoefficients());
            showingwork.Add(new ProbStep() { new Explanation("Now that the values of {0} (slope) and {1} (y-intercept) are known, substitute them into {2} to find the equation of the line.",new Variable("m"),new Variable("b"),"y=mx+b") , new Explanation("{0}", result) });

            // graphInput is the resulting line in solver text followed by "_(x,y)" for the point.
            if (equation != "")
            {
                showingwork.graphInput = result != null ? result.ToSolverFormatUndecorated() : equation;
                showingwork.graphInput += "_(" + _cEqTxt.point.X.str + "," + _cEqTxt.point.Y.str + ")";
            }
            return showingwork;
        }

    }
}
