/*
 * Builds step-by-step explanations for problems about two points: slope, line equations, midpoint,
 * distance, position vector, dot product and angle, circle and parabola equations, and a missing
 * endpoint from a midpoint. Most methods follow the same pattern. They add formula and
 * substitution steps as text to a StepHolder, pass the substituted expression to PolyOper or
 * EquationOperCore to simplify or solve, merge those steps back in, and often set graphInput. The
 * shared state is _cLineSegTxt. SimplifyLineSegment replaces it with the simplified points, so
 * methods that call it first use simplified coordinates from then on. Methods that need a
 * different pair of points build a separate LineSegmentOper so they leave this instance's segment
 * alone.
 */
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using System;

using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.LiteralNodes;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;

namespace Solver.Points
{
    /// <summary>
    /// Holds one parsed pair of points and turns it into explanation steps; several public methods
    /// call each other, so the order of calls matters wherever SimplifyLineSegment rewrites the
    /// stored segment.
    /// </summary>
    internal class LineSegmentOper
    {
        /// <summary>
        /// Passed unchanged to every PolyOper, PointOper, EquationOperCore and EquationPointOper
        /// created here, and to the helper instances built in the circle methods.
        /// </summary>
        private readonly ProblemInfo _probInfo;
        /// <summary>
        /// Not readonly because SimplifyLineSegment and FindCircleEqGivenDiameterEndPoints replace
        /// it; any method running after them sees the new points.
        /// </summary>
        private LineSegmentStr _cLineSegTxt;

        public LineSegmentOper(string initstr, ProblemInfo pInfo)
        {
            // The replacements run in this order so that " and " and ")and(" are consumed with
            // their spaces and parentheses before the bare "and" is replaced. Otherwise "(1,2) and
            // (3,4)" would keep stray spaces around the comma. The last two Replace calls match
            // their arguments as literal text, not as patterns.
            _probInfo = pInfo;
            _cLineSegTxt = new LineSegmentStr(initstr.Replace(" and ", ",").Replace(")and(", "),(").Replace("and", ",").Replace(@"<N>+", ",").Replace(@"<n>", ""));
        } //makes this segment containing two points

        /// <summary>
        /// Solves the two-point slope equation for whichever symbol EquationStr reports as its
        /// first variable. This lets the slope, or an unknown coordinate, be the unknown without a
        /// separate code path.
        /// </summary>
        public StepHolder TwoPointEquation()
        {
            var returnStr = new StepHolder();
            returnStr.add("m=(y「2」 - y「1」)/(x「2」 - x「1」)", "Slope #(m)# is equal to the change in #y# over the change in #x#.");

            // Each P1 coordinate is wrapped in "-( )" so a negative value stays a subtraction of a
            // negative, e.g. y1 = -2 gives "-(-2)" rather than "--2".
            var tempstr = _cLineSegTxt.M + "=(" + _cLineSegTxt.P2Str.Y.str + "-(" + _cLineSegTxt.P1Str.Y.str + "))/(" + _cLineSegTxt.P2Str.X.str + "-(" + _cLineSegTxt.P1Str.X.str + "))";

            var ees = new EquationStr(tempstr);

            returnStr.add(tempstr, "Substitute in the values of the known parameters.");

            // getVar(0) picks the first variable found in the substituted equation as the one to
            // solve for.
            returnStr.merge(new EquationOperCore(tempstr, _probInfo, ees.getVar(0)).Solve());


            return returnStr;
        }
        /// <summary>
        /// Produces the midpoint steps and then a graphInput string that lists the two points and
        /// the midpoint. It calls SimplifyLineSegment first, so _cLineSegTxt may be replaced before
        /// the coordinates are read.
        /// </summary>
        public StepHolder FindMidpoint()
        {
            var retStr = new StepHolder();
            retStr.merge(this.SimplifyLineSegment()); //first, simplify to make sure there are not any issues

            retStr.add(@"((x「1」PLUSx「2」)/2 , (y「1」PLUSy「2」)/2)", "Use the midpoint formula to find the midpoint of the line segment."); //add formula step

            // The two x strings are joined with no operator written between them. Any sign in the
            // sum comes from the coordinate strings themselves.
            var tempXstr = "(" + _cLineSegTxt.P1Str.X.str + _cLineSegTxt.P2Str.X.str + ")/2";
            var tempYstr = "(" + _cLineSegTxt.P1Str.Y.str + _cLineSegTxt.P2Str.Y.str + ")/2";


            retStr.add("(" + tempXstr + @"," + tempYstr + ")", "Substitute in the values for #(x「1」,y「1」)# and #(x「2」,y「2」)#."); //add substitution step

            //try to simplify the coordinates
            var numeratorXstr = new PolyOper(tempXstr, _probInfo).simplify(false);
            var numeratorYstr = new PolyOper(tempYstr, _probInfo).simplify(false);
            // startPoly and endPoly are set before merging the x steps, so those steps are merged
            // with "(" in front and the untouched y expression after them.
            retStr.endPoly = @"," + tempYstr + ")";
            retStr.startPoly = "(";

            // When simplification produced nothing, the raw expression is added to numeratorXstr
            // itself, not to retStr. This only makes numeratorXstr.last hold the x coordinate for
            // the y steps and the graph string.
            if (numeratorXstr.last != "")
            {
                retStr.merge(numeratorXstr);
            }
            else
            {
                numeratorXstr.add(tempXstr, "The midpoint #x# coordinate is #" + tempXstr + "#.");
            }

            // Once x is known, the wrapper changes so the y steps merge as "(x," + y-steps + ")".
            retStr.endPoly = ")";
            retStr.startPoly = "(" + numeratorXstr.last + ",";

            // Same fallback as for x: numeratorYstr.last must hold a y value for the graph string
            // even when no simplification step exists.
            if (numeratorYstr.last != "")
            {
                retStr.merge(numeratorYstr);
            }
            else
            {
                numeratorYstr.add(tempYstr, "The midpoint #y# coordinate is #" + tempYstr + "#.");
            }


            // Separators are normalised to ")-(" between the two points, and the midpoint is
            // appended after "_". For example, (0,0) and (4,2) would give "(0,0)-(4,2)_(2,1)" if
            // simplification returns 2 and 1.
            retStr.graphInput = _cLineSegTxt.StrNoLabels.Replace("),(", ")-(") + "_(" + numeratorXstr.last + "," + numeratorYstr.last + ")";

            return retStr;
        }
        /// <summary>
        /// Produces the distance steps. The approximate decimal is added only when showApprox is
        /// true and the simplified result still contains a radical.
        /// </summary>
        public StepHolder FindDistance(bool showApprox)
        {
            var retStr = new StepHolder();
            retStr.merge(this.SimplifyLineSegment()); //first, simplify to make sure there are not any issues

            var res = new ProbStep();
            res.Add(new Explanation("Use the distance formula to determine the distance between the two points."));
            // The ~;2;…~ notation in this formula is the same form used for the substituted
            // expression below. This keeps the displayed formula and the worked expression in one
            // notation.
            res.Add(new Explanation("{0}", new Equality(new WordLiteral("Distance"), SolverParser.MakeNode("~;2;(x「2」-x「1」)^2^+(y「2」-y「1」)^2^~"))));
            retStr.Add(res);

            // Each coordinate is parenthesised before subtracting and squaring, so negative
            // coordinates keep their sign inside the difference.
            var preTemp = "~;2;(("+
                          "("+_cLineSegTxt.P2Str.X.str + ")"+
                          "-("+ _cLineSegTxt.P1Str.X.str + ")"+
                          ")^2^";
            var tempstr = preTemp+
                          "+"+
                          "("+
                          "("+_cLineSegTxt.P2Str.Y.str + ")"+
                          "-("+_cLineSegTxt.P1Str.Y.str + ")" +
                          ")^2^)~";

            retStr.add(tempstr, "Substitute the actual values of the points into the distance formula.");

            var retStr2 = new StepHolder();
            retStr2.merge(new PolyOper(tempstr, _probInfo).simplify(false));
            // Simplification is done in its own StepHolder and merged with a single "Simplify."
            // heading rather than step by step.
            retStr.merge(retStr2, "Simplify.");

            // lastOrOriginal falls back to the unsimplified tempstr when the simplification added
            // no steps.
            var smallEq = new EquationStr(retStr.lastOrOriginal(tempstr));
            //to deal with negative denominators in rads
            var rightStr = new ExprStr(smallEq.str);

            // The single & evaluates both operands; with bool operands the result matches &&
            // because neither side has a side effect beyond the hasRadical read.
            if (rightStr.hasRadical & showApprox)
            {
                //use str instead because rightStr might have been simplified, and it removes the ug, so simplify in RexExprStr doesn't do anything.
                var tempa = new ExprStr(rightStr.str).toDecimalStr();
                // If a radical is still left inside the radical, only the decimal is shown.
                // Otherwise the exact form and the decimal are combined as "exact APPROX decimal"
                // on one step.
                if (new RadicalExprStr(rightStr.str).insideRadical().hasRadical)
                {
                    retStr.add(tempa, "The approximate value for the distance between the two points is #" + tempa + "#.");
                }
                else
                {
                    retStr.add(retStr.last + "APPROX" + tempa, "The approximate value for the distance between the two points is #" + tempa + "#.");

                }
            }
            retStr.endPoly = "";
            // Only the "),+(" separator is rewritten here, unlike FindMidpoint, which rewrites
            // "),(".
            retStr.graphInput = _cLineSegTxt.StrNoLabels.Replace("),+(", ")-(");
            return retStr;
        }
        /// <summary>
        /// Computes Q - P as i/j components. It calls SimplifyLineSegment first, so the labels and
        /// coordinates come from the possibly rebuilt segment.
        /// </summary>
        public StepHolder position_vector()
        {
            var retStr = new StepHolder();
            retStr.merge(this.SimplifyLineSegment()); //first, simplify to make sure there are not any issues
            // Set only for the simplification steps merged next, then cleared once the subtraction
            // step has been added.
            retStr.startPoly = "Q-P=";

            //need to be sure we subtract P from Q
            var tempPx = "";
            var tempPy = "";
            var tempQx = "";
            var tempQy = "";

            // When the second point is labelled p or P, the points are swapped so P is always
            // subtracted from Q, whatever order they were typed in. With any other label, the
            // first point is treated as P.
            if (_cLineSegTxt.P2Str.Label.ToLower() == "p")
            {
                tempPx = _cLineSegTxt.P2Str.X.str;
                tempPy = _cLineSegTxt.P2Str.Y.str;
                tempQx = _cLineSegTxt.P1Str.X.str;
                tempQy = _cLineSegTxt.P1Str.Y.str;
            }
            else
            {
                tempPx = _cLineSegTxt.P1Str.X.str;
                tempPy = _cLineSegTxt.P1Str.Y.str;
                tempQx = _cLineSegTxt.P2Str.X.str;
                tempQy = _cLineSegTxt.P2Str.Y.str;
            }

            // Components are joined directly to "i" and "j"; the coordinate strings supply any
            // sign between the two terms of each vector.
            var tempstr = "(" + tempQx + "i" + tempQy + "j)-(" + tempPx + "i" + tempPy + "j)";

            retStr.add(tempstr, "To find the position vector, subtract the initial point vector #P# from the terminal point vector #Q#.");

            retStr.startPoly = "";
            var retstep2 = new PolyOper(tempstr, _probInfo).simplify(false);

            retStr.merge(retstep2);
            // Both separator forms are rewritten to ")-(" so getGraphInput receives one consistent
            // segment notation.
            retStr.graphInput = retStr.getGraphInput(_cLineSegTxt.StrNoLabels.Replace("),+(", ")-(").Replace("),(",")-("));

            return retStr;
        }

        /// <summary>
        /// Computes the slope from the stored points without simplifying them first. An undefined
        /// slope ends with a step whose text is exactly "Undefined", which FindSlopeYInt,
        /// FindPointSlopeEquation and FindPerSlopeToLineThroughTwoPoints test through rightSide().
        /// </summary>
        public StepHolder FindSlope()
        {
            var returnStr = new StepHolder();
            var temp = "";

            var slopeStep = new ProbStep();
            slopeStep.Add(new Explanation("Slope is equal to the change in {0} over the change in {1}, or rise over run.", "y", "x"));
            slopeStep.Add(new Explanation("{0}", new Equality(new Variable("m"), new Fraction(new WordLiteral("change in y"), new WordLiteral("change in x"), false, false))));
            returnStr.Add(slopeStep);
            var pStep = new ProbStep();
            pStep.Add(new Explanation("The change in {0} is equal to the difference in x-coordinates (also called run), and the change in {1} is equal to the difference in y-coordinates (also called rise).", "x", "y"));
            pStep.Add(
                new Explanation("{0}", new Equality(new Variable("m"), new Fraction(new Addition(new Variable("y", RationalNumber.Two), new Variable("y", RationalNumber.One).Negate(), true, false, false), new Addition(new Variable("x", RationalNumber.Two), new Variable("x", RationalNumber.One).Negate(), true, false, false), false, false))));
            returnStr.Add(pStep);

            // Same parenthesised difference as in TwoPointEquation; "m=" is added through
            // startPoly instead of the string itself.
            var tempstr = "(" + _cLineSegTxt.P2Str.Y.str + "-(" + _cLineSegTxt.P1Str.Y.str + "))/(" + _cLineSegTxt.P2Str.X.str + @"-(" + _cLineSegTxt.P1Str.X.str + "))";
            temp = "Substitute in the values of #x# and #y# into the equation to find the slope.";

            returnStr.startPoly = "m=";

            returnStr.add(tempstr, temp);

            var returnstep = new PolyOper(tempstr, _probInfo).simplify(false);
            returnstep.CreateMoreSteps(@"Simplify.");

            // A division-by-zero result from the simplifier is recognised by the text "Divi" in
            // its last step. The final step is then overwritten with "Undefined" so callers can
            // compare strings.
            if (returnstep.last.IndexOf("Divi", StringComparison.Ordinal) >= 0) //the slope was undefined!
            {
                returnstep.CreateMoreSteps(@"Since the denominator is #0#, the slope is undefined.");
                returnstep.set_stepTextUnformat(returnstep.stepCount - 1,"Undefined");
            }
            returnStr.merge(returnstep);

            // The graph string lists each point and then the segment between them, using "_"
            // between items and "-" inside the segment.
            returnStr.graphInput = returnStr.getGraphInput(_cLineSegTxt.P1Str.Str + "_" + _cLineSegTxt.P2Str.Str + "_" + _cLineSegTxt.P1Str.Str + @"-" + _cLineSegTxt.P2Str.Str);

            return returnStr;
        }

        /// <summary>
        /// Finds slope and y-intercept. It returns early in three cases: a variable appears in a
        /// coordinate, the two points are identical, or the slope is undefined (vertical line).
        /// </summary>
        public StepHolder FindSlopeYInt()
        {
            var retStep = new StepHolder();

            // Any variable in any of the four coordinates stops the method with a "No Solution"
            // step.
            if (_cLineSegTxt.P1Str.X.hasVariable() || _cLineSegTxt.P1Str.Y.hasVariable() || _cLineSegTxt.P2Str.X.hasVariable() ||
                _cLineSegTxt.P2Str.Y.hasVariable())
            {
                retStep.add("No Solution", "A point cannot contain a variable, therefore a line cannot be drawn and the slope and y-intercept cannot be found.");
                return retStep;
            }
            // The points are compared as text after removing a leading plus or star, so "+3" and
            // "3" count as the same value.
            if (new ExprStr(_cLineSegTxt.P1).removeFrontPlusOrStar() == new ExprStr(_cLineSegTxt.P2).removeFrontPlusOrStar())
            {
                retStep.add("Infinite Number of Slopes and Y-Intercepts", "The two points provided are the same. There is an infinite number of lines that run through that point, so there is an infinite number of slopes and y-intercepts.");
                return retStep;
            }

            // FindSlope is called on the unsimplified stored points, since this method does not
            // call SimplifyLineSegment.
            var toFind = FindSlope();
            if (toFind.rightSide() == "Undefined")
            {
                retStep.merge(toFind, "Find the value of the slope.");
                retStep.add("x=" + _cLineSegTxt.P1Str.X.str, "The slope is undefined, so the line is vertical and has no y-intercept. The equation of the line is #x=" + _cLineSegTxt.P1Str.X.str + "#.");
                retStep.graphInput = "x=" + _cLineSegTxt.P1Str.X.str + "_" + _cLineSegTxt.P1Str.Str + "_" + _cLineSegTxt.P2Str.Str;
                return retStep;
            }
            // The slope value is taken from the text after "m=" in FindSlope's last step.
            var tempSlope = toFind.last.Replace("m=", "");

            var ee = new StepHolder();
            // Substitutes m, then x and y from the first point into y=mx+b one at a time, so each
            // substitution is its own step. The resulting equation is then solved for b. For
            // example, m=2 through (1,5) gives 5=2*1+b, and so b=3.
            var equ = new EquationStr("y=mx+b").Substitute("m", tempSlope);
            ee.add(equ, "Substitute the value of #m# into the slope-intercept for of the equation, #y=mx+b#.");
            equ = new EquationStr(equ).Substitute("x", _cLineSegTxt.P1Str.X.str);
            ee.add(equ, "Substitute the value of #x# into the slope-intercept for of the equation, #y=mx+b#.");
            equ = new EquationStr(equ).Substitute("y", _cLineSegTxt.P1Str.Y.str);
            ee.add(equ, "Substitute the value of #y# into the slope-intercept for of the equation, #y=mx+b#.");
            ee.merge(new EquationOperCore(equ, _probInfo, "b").Solve());

            retStep.merge(toFind, "Find the value of the slope.");
            retStep.merge(ee, "Find the value of the y-intercept.");

            var pStepIn = new ProbStep();
            pStepIn.Add(new Explanation("The values of the slope and y-intercept are {0} and {1}", toFind.last, ee.last));
            pStepIn.Add(new Explanation("{0}", toFind.last));
            pStepIn.Add(new Explanation("{0}", ee.last));
            retStep.Add(pStepIn);
            // The graph equation is built by joining the slope, "x" and the y-intercept's right
            // side as text, followed by both points.
            retStep.graphInput = "y=" + new EquationStr(toFind.last).RightSide.str + "x" + new EquationStr(ee.last).RightSide.str + "_" + _cLineSegTxt.P1Str.Str + "_" +
                                 _cLineSegTxt.P2Str.Str;
            return retStep;
        }

        /// <summary>
        /// Writes the line equation in slope-intercept form, or x = constant for a vertical line.
        /// It simplifies the points first, then works out the slope inline instead of calling
        /// FindSlope.
        /// </summary>
        public StepHolder FindEquationWithPoints()
        {
            var returnStr = new StepHolder();
            returnStr.merge(this.SimplifyLineSegment()); //first, simplify to make sure there are not any issues

            var temp = "To calculate the equation of the line, use the y=mx+b format.";
            var temp2 = "Use #y=mx+b# to calculate the equation of the line, where #m# represents the slope and #b# represents the y-intercept.";

            returnStr.add(temp, temp2); //add formula step

            //need to find slope first

            var slopeStep = new ProbStep();
            slopeStep.Add(Explanation.MakeWordExplanation("Slope is equal to the change in {0} over the change in {1}, or rise over run.", new Variable("y"), new Variable("x")));
            slopeStep.Add(new Explanation("{0}", new Equality(new Variable("m"), new Fraction(new WordLiteral("change in y"), new WordLiteral("change in x"), true, true))));
            returnStr.Add(slopeStep);
            var pStep = new ProbStep();
            pStep.Add(Explanation.MakeWordExplanation("The change in {0} is equal to the difference in x-coordinates (also called run), and the change in {1} is equal to the difference in y-coordinates (also called rise).", new Variable("x"), new Variable("y")));
            pStep.Add(
                new Explanation("{0}", new Equality(new Variable("m"), new Fraction(new Addition(new Variable("y", RationalNumber.Two), new Variable("y", RationalNumber.One).Negate(), true, false, false),new Addition(new Variable("x", RationalNumber.Two), new Variable("x", RationalNumber.One).Negate(), true, false, false), false, false))));
            returnStr.Add(pStep);
            temp = "Substitute in the values of #x# and #y# into the equation to find the slope.";
            returnStr.startPoly = "m=";
            var tempstr = "(" + _cLineSegTxt.P2Str.Y.str + "-(" + _cLineSegTxt.P1Str.Y.str + "))/(" + _cLineSegTxt.P2Str.X.str + @"-(" + _cLineSegTxt.P1Str.X.str + "))";

            returnStr.add(tempstr, temp);

            var returnstep = new PolyOper(tempstr, _probInfo).simplify(false);
            // Raises the detail level of the slope simplification steps before they are merged
            // under the "Finding the slope" heading.
            returnstep.increaseDetailOneLevel();
            String lastStr;

            // Same "Divi" test as FindSlope. Here the step text becomes "m=Undefined" so it still
            // reads as an equation.
            if (returnstep.last.Contains("Divi")) //the slope was undefined!
            {
                returnstep.CreateMoreSteps(@"Since the denominator is #0#, the slope is undefined.");
                returnstep.set_stepTextUnformat(returnstep.stepCount - 1, "m=Undefined");

                returnstep.CreateMoreSteps(@"Finding the slope #m.#"); //need this too, so it looks like an equation
                returnStr.merge(returnstep);
                returnStr.startPoly = "";
                // A vertical line through the first point; the second point has the same x because
                // the denominator was zero.
                lastStr = "x=" + _cLineSegTxt.P1Str.X.str;
                returnStr.add(lastStr, "The slope is undefined, so this is the equation of a vertical line.");
                returnStr.graphInput = lastStr;
            }
            else
            {
                returnstep.CreateMoreSteps("Finding the slope m.");
                returnStr.merge(returnstep);
                returnStr.startPoly = "";
                // The first point and the slope are passed as the text "(x,y),m=slope", which
                // EquationPointOper turns into slope-intercept steps. Its final step becomes the
                // graph equation.
                var temp4 = new EquationPointOper("(" + _cLineSegTxt.P1Str.X.str + "," + _cLineSegTxt.P1Str.Y.str + "),m=" + returnstep.last, _probInfo).SlopeInterceptFormUsing_OneEq_OnePoint();
                returnStr.merge(temp4);

                returnStr.graphInput = temp4.last;
            }
            // All three separator forms are turned into "_" so the points are added as separate
            // graph items after the equation.
            lastStr = _cLineSegTxt.StrNoLabels.Replace(")-(", ")_(").Replace("),(", ")_(").Replace("),+(", ")_(");
            returnStr.graphInput += "_" + lastStr;
            return returnStr;
        }
        /// <summary>
        /// Builds point-slope form from the first point and the slope from FindSlope, solves it for
        /// y, and finishes with a y=mx+b step built from the separated terms. An undefined slope
        /// gives x = constant instead.
        /// </summary>
        public StepHolder FindPointSlopeEquation()
        {
            var returnStr = new StepHolder();
            var tempStr = new StepHolder();
            tempStr.merge(FindSlope());
            tempStr.CreateMoreSteps("Find the slope of the line between #" + _cLineSegTxt.P1Str.Str + "# and #" + _cLineSegTxt.P2Str.Str +  @"# using #m=(y「2」-y「1」)/(x「2」-x「1」)#, which is the change of #y# over the change of #x#.");
            returnStr.merge(tempStr);

            if (returnStr.rightSide() != "Undefined")
            {
                //use substitution
                var tempslope = new EquationStr(returnStr.last);

                var temp = new StepHolder();
                // This text matches what PSlopeEq builds from the same values. The leading "+y"
                // and "+x" keep the sign form the parser receives the same for both variables.
                var answer = "(+y-(" + _cLineSegTxt.P1Str.Y.str + "))=" + tempslope.RightSide.str + "*(+x-(" + _cLineSegTxt.P1Str.X.str + "))";
                returnStr.add(answer,
                                    @"Use the slope #" + tempStr.last + "# and one of the given points such as #" + _cLineSegTxt.P1Str.Str + "# to substitute for #x「1」# and #y「1」# in the point-slope form #(y-y「1」)=m*(x-x「1」)#, which is derived from the slope equation #m=(y「2」-y「1」)/(x「2」-x「1」)#.");
                temp.merge(PSlopeEq(_cLineSegTxt.P1Str.X.str, _cLineSegTxt.P1Str.Y.str, tempslope.RightSide.str));
                temp.CreateMoreSteps("Solve for #y# to get the equation.");
                returnStr.merge(temp);

                var switchedEquation = new StepHolder();
                switchedEquation.startPoly = "y=";
                // The right side of the solved equation goes through PolyOper.divide, and its
                // steps are shown with "y=" in front.
                switchedEquation.merge(new PolyOper(returnStr.rightSide(), this._probInfo).divide());
                var shouldBeY = returnStr.rightSide();
                switchedEquation.CreateMoreSteps(new Explanation("Convert the equation to slope-intercept form ({0}).", "y=mx+b"));

                // When divide added no steps, lastOrOriginal falls back to the solved point-slope
                // result.
                var sb2 = new PolyStr(new EquationStr(switchedEquation.lastOrOriginal(returnStr.last)).RightSide.str);
                var mXpart = new ExprStr();
                var bPart = new ExprStr();
                String equationAnswer;
                // Splits the right side into terms. Terms with no variable become the intercept;
                // all others become the slope term. If several terms fall in one group, only the
                // last one is kept.
                foreach (var var in sb2.getExprAll())
                {
                    if (var.variableNoConstantsCount == 0)
                    {
                        bPart = var;
                    }
                    else
                    {
                        mXpart = var;
                    }
                }

                // A negative intercept already carries its minus sign, so it is appended as is.
                // Otherwise addplus is used so a sign separates the two terms, e.g. "2x" and "3"
                // give "y=2x+3".
                if (bPart.isNegative)
                {
                    equationAnswer = "y=" + mXpart.str + bPart.str;
                }
                else
                {
                    equationAnswer = "y=" + mXpart.str + bPart.addplus();
                }

               returnStr.merge(switchedEquation);
               // Substring(2) removes the "y=" prefix before parsing. IsolateCoefficients shapes
               // the right side for the final displayed equation.
               Node final = new Equality(new Variable("y"), SolverParser.MakeNode(equationAnswer.Substring(2)).IsolateCoefficients());
               var finalStep = new ProbStep();
               finalStep.Add(Explanation.MakeWordExplanation("The final answer is the equation in slope-intercept form."));
               finalStep.Add(new Explanation("{0}", final));
               returnStr.Add(finalStep);
            }
            else
            {
                returnStr.add("x=" + _cLineSegTxt.P1Str.X.str, "The slope of the line is undefined, which means that it is perpendicular to the x-axis. In this case, the equation of the line is #x=" + _cLineSegTxt.P1Str.X.str + "#.");
                returnStr.graphInput = "x=" + _cLineSegTxt.P1Str.X.str;
            }

            // Both points are appended to whichever graph equation the branch above produced.
            returnStr.graphInput = returnStr.graphInput + "_" + _cLineSegTxt.P1Str.Str + "_" + _cLineSegTxt.P2Str.Str;
            return returnStr;
        }

        /// <summary>
        /// Shared point-slope helper. It writes (y-(y1))=m*(x-(x1)) with the values in parentheses,
        /// so negative values stay grouped, then solves for y. For example x=1, y=-2, m=3 gives
        /// "(+y-(-2))=3*(+x-(1))".
        /// </summary>
        public StepHolder PSlopeEq(string x, string y, string m)
        {
            var returnStr = new StepHolder();

            var tempstr = "(+y-(" + y + "))=" + m + "*(+x-(" + x + "))";
            returnStr.add(tempstr, @"After finding the slope between the points, use point-slope form to setup the equation.  Point-slope is derived from the equation for slope #m=(y「2」-y「1」)/(x「2」-x「1」)#.");

            returnStr.merge(new EquationOperCore(tempstr, _probInfo, "y").Solve());

            return returnStr;
        }

        /// <summary>
        /// Simplifies both points and, if any step was recorded, rebuilds _cLineSegTxt from the
        /// last step. Callers that run this first then read simplified coordinates from P1Str and
        /// P2Str.
        /// </summary>
        public StepHolder SimplifyLineSegment() //this is needed by many line segment functions
        {
            //first simplify the points

            var returnStr = new StepHolder();
            var tempCoord = "";

            var temp1 = new PointOper(_cLineSegTxt.P1, _probInfo).SimplifyPoint();
            // An empty last means the first point was already simplest, and its original text is
            // used as the prefix for the second point's steps.
            if (temp1.last != "")//it was changed
            {
                // While the first point's steps are merged, the unchanged second point is attached
                // after them as "-(x2,y2)", so every step shows the full segment.
                returnStr.endPoly = "-(" + _cLineSegTxt.P2Str.X + "," + _cLineSegTxt.P2Str.Y + ")";
                returnStr.merge(temp1);
                tempCoord = temp1.last;
            }
            else
                tempCoord = "(" + _cLineSegTxt.P1Str.X + "," + _cLineSegTxt.P1Str.Y + ")";

            // The second point's steps are shown as "firstPoint-" followed by each step, so the
            // final merged text is a full segment that LineSegmentStr can parse again.
            returnStr.startPoly = tempCoord + "-";
            returnStr.endPoly = "";

            var temp2 = new PointOper(_cLineSegTxt.P2, _probInfo).SimplifyPoint();
            returnStr.merge(temp2);
            // The test is on the combined holder, so the segment is rebuilt if either point
            // changed.
            if (returnStr.last != "")//it was changed
            {
                _cLineSegTxt = new LineSegmentStr(returnStr.last);
            }
            return returnStr;
        }

        /// <summary>
        /// Treats the two points as vectors u and v. It gets the dot product and both magnitudes
        /// from other methods and builds arccos(dot/(|u||v|)). After simplifying, it adds a last
        /// step that converts the decimal result from radians to degrees.
        /// </summary>
        public StepHolder FindAngleBetweenTheVectors()
        {
            var retStr = new StepHolder();
            retStr.add("u*v=|u||v|cos(θ)", "The equation for finding the angle between two vectors (#θ#) states that the dot product of the two vectors equals the product of the magnitudes of the vectors and the cosine of the angle between them.");
            retStr.add("θ=arccos((u*v)/(|u||v|))", "Solve the equation for #θ#.");

            retStr.merge(DotProduct(_cLineSegTxt.P1Str, _cLineSegTxt.P2Str), "Find the dot product of the vectors.");

            // Each sub-result is read from retStr.last straight after its merge, so the merge
            // order fixes which value is the dot product and which is each magnitude.
            var dotStr = retStr.last;


            retStr.merge(new PointOper(_cLineSegTxt.P1, _probInfo).Magnitude(), "Find the magnitude of #u#.");

            var magU = retStr.last;

            retStr.merge(new PointOper(_cLineSegTxt.P2, _probInfo).Magnitude(), "Find the magnitude of #v#.");

            var magV = retStr.last;

            // @aco( … )& is the notation passed to PolyOper for the arccos of the quotient. Every
            // value is parenthesised so sums inside it stay grouped.
            var tempstr = "@aco((" + dotStr + ")/((" + magU + ")*(" + magV + ")))&";

            retStr.add("θ=" + tempstr, "Substitute the values into the equation for the angle between the vectors.");
            retStr.merge(new PolyOper(tempstr, _probInfo).simplify(false), "Simplify.");
            // The angle is given in degrees, converted as ConvertToPolar converts its angle.
            retStr.add("θ=" + Math.Round(Convert.ToDouble(new ExprStr(retStr.last).toDecimalStr()) * 180d / Math.PI, Solver.General.Variables.GRoundVar) + "^o^", "Convert the angle to degrees.");

            return retStr;
        }

        /// <summary>
        /// Computes u1*v1 + u2*v2 from the components after replaceFrontPlus. For example u=(1,2),
        /// v=(3,4) gives "(1*3)+(2*4)", which simplifies to 11.
        /// </summary>
        public StepHolder DotProduct(PointStr u, PointStr v)
        {
            var retStr = new StepHolder();
            retStr.add("u*v=u「1」v「1」+u「2」v「2」", "To find the dot product, find the sum of the products of corresponding components of the vectors.");

            var tempstr = "(" + u.X.replaceFrontPlus() + "*" + v.X.replaceFrontPlus() + ")" + @"+(" + u.Y.replaceFrontPlus() + "*" + v.Y.replaceFrontPlus() + ")";
            retStr.add(tempstr, "Substitute the components of the vectors into the expression.");

            retStr.merge(new PolyOper(tempstr, _probInfo).simplify(false), "Simplify.");
            return retStr;
        }

        /// <summary>
        /// Works out which stored point is the centre by comparing it with the given centre text,
        /// then hands both points to the PointStr overload with the centre first.
        /// </summary>
        public StepHolder GivenTwoPointsFindCircleEq(string center)
        {
            var retStr = new StepHolder();

            // Any "label=" prefix is removed, keeping the text between the first and a possible
            // second '='.
            if (center.Contains("="))
            {
                center = center.Split('=')[1];
            }
            var p1Str = _cLineSegTxt.P1Str.Str;
            var p2Str = _cLineSegTxt.P2Str.Str;

            if(p1Str.Contains("="))
            {
                p1Str = p1Str.Split('=')[1];
            }
            if(p2Str.Contains("="))
            {
                p2Str = p2Str.Split('=')[1];
            }

            var p1 = new PointStr(p1Str);
            var p2 = new PointStr(p2Str);
            var c = new PointStr(center);

            // Only the first point is compared with the centre. If it does not match, the second
            // point is used as the centre without any check.
            if(p1.X.replaceFrontPlus() == c.X.replaceFrontPlus()
                && p1.Y.replaceFrontPlus() == c.Y.replaceFrontPlus())
            {
                retStr.merge(this.GivenTwoPointsFindCircleEq(p1, p2));
            }
            else
            {
                retStr.merge(this.GivenTwoPointsFindCircleEq(p2, p1));
            }

            return retStr;
        }

        /// <summary>
        /// Circle with centre point1 passing through point2. The radius comes from a separate
        /// LineSegmentOper, because FindDistance calls SimplifyLineSegment and would otherwise
        /// replace this instance's segment.
        /// </summary>
        public StepHolder GivenTwoPointsFindCircleEq(PointStr point1, PointStr point2)
        {
            var retStr = new StepHolder();
            var LSegHelper = new LineSegmentOper(
                point1.Str + "," + point2.Str,
                _probInfo);
            
            
            var r = new StepHolder();
            r.startPoly = "r=";
            r.merge(LSegHelper.FindDistance(false));
            r.CreateMoreSteps("Find the radius #r# for the circle. The radius is any line segment from the center of the circle to any point on its circumference. In this case, #r# is the distance between #" + point1.Str + "# and #" + point2.Str + "#.");
            // Both "r=" and "distance=" prefixes are removed so only the radius value is left.
            var rString = r.last.Replace("r=", "").Replace("distance=", "");


            
            // Written in (x-h)^2^+(y-k)^2^=r^2^ form, with h, k and r in parentheses so their
            // signs stay grouped.
            var equation = @"(x-(" + point1.X.replaceFrontPlus() + @"))^2^+(y-(" + point1.Y.replaceFrontPlus() + @"))^2^=(" + rString + @")^2^";
            retStr.merge(r);
            retStr.add(equation,"#(x-h)^2^+(y-k)^2^=r^2^# is the equation form for a circle with #r# radius and #(h,k)# as the center point. In this case, #r=" + rString + "# and the center point is #" + point1.Str + "#. The equation for the circle is #"+equation+"#.");
            var temp = new PolyOper("(" + rString + @")^2^", _probInfo).simplify(false);
            // Squares the radius, then cleans the signs as text. For centre (2,-3) and a squared
            // radius of 25: "(x-(2))^2^+(y-(-3))^2^=25" becomes "(x-2)^2^+(y+3)^2^=25". The "-(-"
            // rule runs first, then "))" is reduced, then "-(" is removed.
            equation = equation.Replace("(" + rString + @")^2^", temp.last).Replace("-(-", "+").Replace("))", ")").Replace("-(", "-");
            var s = equation;
            // A zero coordinate in the centre turns (x-0)^2^ into x^2^. This shorter form is added
            // only when the equation text contains "-0".
            if(point1.X.replaceFrontPlus() == "0")
            {
                s = s.Replace("(x-" + point1.X.replaceFrontPlus() + ")^2^", "x^2^");
            }
            if(point1.Y.replaceFrontPlus() == "0")
            {
                s = s.Replace("(y-" + point1.Y.replaceFrontPlus() + ")^2^", "y^2^");
            }
            retStr.add(equation, "The circle equation is #" + equation+ "#.");
            if(equation.Contains("-0"))
            {
                retStr.add(s, "Simplify the circle equation to get #" + s + "#.");
            }
            retStr.graphInput = retStr.getGraphInput(equation + "_" + point1.Str + "-" + point2.Str);
            return retStr;
        }

        /// <summary>
        /// Uses the midpoint of the diameter as the centre and the distance from it to the first
        /// endpoint as the radius. It replaces _cLineSegTxt with the cleaned endpoints before
        /// calling FindMidpoint.
        /// </summary>
        public StepHolder FindCircleEqGivenDiameterEndPoints()
        {
            var retStr = new StepHolder();
            
            var endPoint1 = _cLineSegTxt.P1Str.Str;
            var endPoint2 = _cLineSegTxt.P2Str.Str;

            if(endPoint1.Contains("="))
            {
                endPoint1 = endPoint1.Split('=')[1];
            }
            if(endPoint2.Contains("="))
            {
                endPoint2 = endPoint2.Split('=')[1];
            }

            // Leading plus signs are removed so the rebuilt segment and the explanation text show
            // the bare points.
            endPoint1 = endPoint1.TrimStart('+');
            endPoint2 = endPoint2.TrimStart('+');

            this._cLineSegTxt = new LineSegmentStr(endPoint1 + "," + endPoint2);

            var r = new StepHolder();
            r.merge(this.FindMidpoint());
            r.CreateMoreSteps("The diameter of a circle is any straight line segment that passes through the center of the circle and whose endpoints are on the circumference of the circle. The given end points of the diameter are #" + endPoint1 + "# and #" + endPoint2 + "#. The center point of the circle is the center of the diameter, which is the midpoint between #" + endPoint1 + "# and #" + endPoint2 + "#. In this case the mid point is #" + r.last + "#.");
            retStr.merge(r);
            
            // The helper's first point is the midpoint itself. GivenTwoPointsFindCircleEq(r.last)
            // therefore takes its first branch and uses the midpoint as the centre and the first
            // endpoint as the point on the circle.
            var LSegHelper = new LineSegmentOper(
                r.last + "," + endPoint1,
                _probInfo);
            retStr.merge(LSegHelper.GivenTwoPointsFindCircleEq(r.last));
            // Adds the diameter segment to the graph string produced by the circle steps.
            retStr.graphInput += "_" + endPoint1 + "-" + endPoint2;
            return retStr;
        }

        /// <summary>
        /// Same vertex selection as the string circle overload. The stored point that matches the
        /// vertex goes first; if the first does not match, the second is used as the vertex.
        /// </summary>
        public StepHolder GivenTwoPointsFindParabolaEq(string vertex)
        {
            var retStr = new StepHolder();
            
            if (vertex.Contains("="))
            {
                vertex = vertex.Split('=')[1];
            }

            var p1Str = this._cLineSegTxt.P1Str.Str;
            var p2Str = this._cLineSegTxt.P2Str.Str;

            if(p1Str.Contains("="))
            {
                p1Str = p1Str.Split('=')[1];
            }
            if(p2Str.Contains("="))
            {
                p2Str = p2Str.Split('=')[1];
            }

            var p1 = new PointStr(p1Str);
            var p2 = new PointStr(p2Str);
            var c = new PointStr(vertex);

            if(p1.X.replaceFrontPlus() == c.X.replaceFrontPlus()
                && p1.Y.replaceFrontPlus() == c.Y.replaceFrontPlus())
            {
                retStr.merge(this.GivenTwoPointsFindParabolaEq(p1, p2));
            }
            else
            {
                retStr.merge(this.GivenTwoPointsFindParabolaEq(p2, p1));
            }
            return retStr;
        }

        /// <summary>
        /// Parabola with vertex point1 passing through point2, in y=a(x-h)^2^+k form. Both
        /// coordinates must differ: with equal x, (x-h)^2^ is 0 and a cannot be found; with equal
        /// y, a would be 0 and the graph is a line.
        /// </summary>
        public StepHolder GivenTwoPointsFindParabolaEq(PointStr point1, PointStr point2)
        {
            {
                var retStr = new StepHolder();
                if(point1.X.replaceFrontPlus() != point2.X.replaceFrontPlus()
                    && point1.Y.replaceFrontPlus() != point2.Y.replaceFrontPlus())
                {
                    // Substitutes point2 as (x,y) and point1 as (h,k). For example, vertex (1,2)
                    // and point (3,10) give "10=a(3-(1))^2^+(2)", which solves to a=2.
                    var eqI = point2.Y.str + "=a(" + point2.X.replaceFrontPlus() + "-(" + point1.X.replaceFrontPlus() + "))^2^+(" + point1.Y.replaceFrontPlus() + ")"; //y=a(x-h)^2+k
                    retStr.add(eqI, "The general equation of a parabola with vertex #(h,k)# is #y=a(x-h)^2^+k#. In this case we have #" + point1.Str + "# as the vertex #(h,k)# and #" + point2.Str + "# is a point #(x,y)# on the parabola. To find #a#, substitute the two points in #y=a(x-h)^2^+k# to get #" + eqI + "#.");

                    var r = new StepHolder();
                    var eq = new EquationOperCore(eqI, _probInfo, "a", eqI);
                    r.merge(eq.Solve());
                    r.CreateMoreSteps("Using #" + eqI + "# to solve for #a#, #" + r.last + "#.");
                    retStr.merge(r);
                    var val = new EquationStr(r.last).RightSide.str;

                    // The exponent markers are swapped for "^?^" during the replacements so text
                    // built from the point coordinates cannot match inside them, and then put
                    // back. Continuing the example, with a=2 the result is "y=(2)(x-(1))^2^+(2)".
                    var eqII = eqI
                        .Replace("^2^", "^?^")
                        .Replace(point2.Y.str + "=", "y=")
                        .Replace("a(" + point2.X.replaceFrontPlus(), "a(x")
                        .Replace("a(", "(" + val + @")(")
                        .Replace("^?^", "^2^");
                    retStr.add(eqII, "Using #y=a(x-h)^2^+k#, the general equation of the parabola with the vertex #" + point1.Str + "# and #" + r.last + "# is #" + eqII + "#.");

                    var r2 = new StepHolder();
                    r2.merge(new EquationOperCore(eqII, _probInfo, "y", eqII).Solve());
                    r2.CreateMoreSteps("Solve #" + eqII + "# for #y# to get #" + r2.last + "#.");
                    retStr.merge(r2);

                    // std keeps the fully parenthesised vertex form; eqII is tidied below only for
                    // display.
                    var std = eqII;
                    // Parentheses around a are kept only for a fraction, so "(2)(x" becomes "2(x"
                    // but "(1/2)(x" stays.
                    if(!new ExprStr(val).IsFraction)
                    {
                        eqII = eqII.Replace("(" + val + ")", val);
                    }
                    var simp = false;

                    // For a non-negative h, the "-(h))^2^" becomes "-h)^2^", and for a
                    // non-negative k, "+(k)" becomes "+k". The example becomes "y=2(x-1)^2^+2".
                    if(!point1.X.isNegative)
                    {
                        eqII = eqII.Replace("-(" + point1.X.replaceFrontPlus() + "))^2^", "-" + point1.X.replaceFrontPlus() + ")^2^");
                        simp = true;
                    }

                    if(!point1.Y.isNegative)
                    {
                        eqII = eqII.Replace("+(" + point1.Y.replaceFrontPlus() + ")", "+" + point1.Y.replaceFrontPlus());
                        simp = true;
                    }

                    // A negative h or k is rewritten as text: "-(-" becomes "+", "+(-" becomes
                    // "-", doubled closing parentheses are reduced, and trailing ")" characters
                    // are trimmed.
                    if(eqII.Contains("-(-") || eqII.Contains("+(-"))
                    {
                        eqII = eqII.Replace("-(-", "+").Replace("+(-", "-").Replace("))", ")").TrimEnd(')');
                        simp = true;
                    }

                    // A zero vertex coordinate turns (x-0)^2^ into x^2^ and drops a "+0" term.
                    if(point1.X.replaceFrontPlus() == "0")
                    {
                        eqII = eqII.Replace("(x-" + point1.X.replaceFrontPlus() + ")^2^", "x^2^");
                        simp = true;
                    }
                    if(point1.Y.replaceFrontPlus() == "0")
                    {
                        eqII = eqII.Replace("+" + point1.Y.replaceFrontPlus(), "");
                        simp = true;
                    }

                    Node ss;
                    // When any tidy-up was applied, the vertex form is parsed from the unaltered
                    // std and the tidied eqII is shown in a later step. Substring(2) removes "y="
                    // before parsing.
                    if(simp)
                    {
                        ss = new Equality(
                            new Variable("y"),
                            SolverParser.MakeNode(std.Substring(2))
                            );
                    }
                    else
                    {
                        ss = new Equality(
                            new Variable("y"),
                            SolverParser.MakeNode(eqII.Substring(2)).TryMakePolynomial(true)
                            );
                    }

                    // The standard form comes from the last step, which is the solved-for-y result
                    // of r2, with its "y=" removed.
                    Node fina = new Equality(
                        new Variable("y"),
                        SolverParser.MakeNode(retStr.last.Substring(2)).TryMakePolynomial(false)
                        );

                    var formsStep = new ProbStep();
                    formsStep.Add(new Explanation("The standard form and vertex form are as follows."));
                    formsStep.Add(new Explanation("Standard Form: {0}", fina));
                    formsStep.Add(new Explanation("Vertex Form: {0}", ss));
                    retStr.Add(formsStep);

                    // This parse uses all of eqII, including "y=", unlike the Substring(2) parses
                    // above.
                    if(simp)
                    {
                        ss = SolverParser.MakeNode(eqII).TryMakePolynomial(true);

                        var simplifiedStep = new ProbStep();
                        simplifiedStep.Add(new Explanation("Simplify the standard form."));
                        simplifiedStep.Add(new Explanation("Standard Form: {0}", fina));
                        simplifiedStep.Add(new Explanation("Vertex Form: {0}", ss));
                        retStr.Add(simplifiedStep);
                    }

                    retStr.graphInput = r2.last + "_" + point1.Str + "_" + point2.Str;
                }
                else
                {
                    retStr.add("No equation can be found", "There is no parabola that has #" + point1.Str + "# as the vertex and passes through #" + point2.Str + "#.");
                }
                return retStr;
            }
        }

        /// <summary>
        /// Recovers the first endpoint from the midpoint and the second endpoint with x1=2xM-x2 and
        /// y1=2yM-y2. For example, midpoint (3,4) and end (5,6) give (1,2).
        /// </summary>
        public StepHolder StartPoint(PointStr midPoint, PointStr endPoint)
        {
            var retStr = new StepHolder();
            retStr.add(@"M=((x「1」+x「2」)/2,(y「1」+y「2」)/2)", @"The midpoint formula is #M=((x「1」+x「2」)/2,(y「1」+y「2」)/2)#.");
            retStr.add(@"x「M」=(x「1」+x「2」)/2", @"Set the #x「M」# equal to the #x「M」# coordinate.");
            retStr.add(@"x「1」=2x「M」-x「2」", @"Solve for #x「1」# to get #x「1」=2x「M」-x「2」#.");
            var tempStr = "x「1」= 2(" + midPoint.X.str + @")-(" + endPoint.X.str + ")";
            retStr.add(tempStr, @"Substitute the values for #x「M」# and #x「2」# in #x「1」=2x「M」-x「2」# to get #" + tempStr + "#.");
            var r = new StepHolder();
            r.merge(new PolyOper("2(" + midPoint.X.str + @")-(" + endPoint.X.str + ")", _probInfo).simplify(false));
            r.CreateMoreSteps(@"Simplify the right side of #" + tempStr + "#.");

            // Set only while the x simplification steps are merged, so each shows "x1=" in front;
            // it is cleared before the y steps.
            retStr.startPoly = @"x「1」=";
            
            retStr.merge(r);
            retStr.startPoly = "";
            
            retStr.add("y「M」=(y「1」+y「2」)/2", @"Set the #y「M」# equal to the #y「M」# coordinate.");
            retStr.add("y「1」=2y「M」-y「2」", @"Solve for #y「1」# to get #y「1」=2y「M」-y「2」#.");
            tempStr = "y「1」= 2(" + midPoint.Y.str + @")-(" + endPoint.Y.str + ")";
            retStr.add(tempStr, @"Substitute the values for #y「M」# and #y「2」# in #y「1」=2y「M」-y「2」# to get #" + tempStr + "#.");
            var r2 = new StepHolder();
            r2.merge(new PolyOper("2(" + midPoint.Y.str + @")-(" + endPoint.Y.str + ")", _probInfo).simplify(false));
            r2.CreateMoreSteps(@"Simplify the right side of #" + tempStr + "#.");

            retStr.startPoly = @"y「1」=";

            retStr.merge(r2);
            retStr.startPoly = "";
            // Combines the last simplified x and y values into the resulting point.
            var temp3 = "(" + r.last + "," + r2.last + ")";
            retStr.add(temp3, "The start point is #" + temp3 + "#.");

            return retStr;
        }
        /// <summary>
        /// Mirror of StartPoint, using x2=2xM-x1 and y2=2yM-y1. For example, start (1,2) and
        /// midpoint (3,4) give (5,6).
        /// </summary>
        public StepHolder EndPoint(PointStr startPoint, PointStr midPoint)
        {
            var retStr = new StepHolder();

            retStr.add(@"M=((x「1」+x「2」)/2,(y「1」+y「2」)/2)", @"The midpoint formula is #M=((x「1」+x「2」)/2,(y「1」+y「2」)/2)#.");
            retStr.add(@"x「M」=(x「1」+x「2」)/2", @"Set the #x「M」# equal to the #x「M」# coordinate.");
            retStr.add(@"x「2」=2(x「M」)-(x「1」)", @"Solve for #x「2」# to get #x「2」=2x「M」-x「1」#.");

            // The start coordinate is parenthesised so a negative value is subtracted as a group.
            var tempStr = "2*(" + midPoint.X.str + ")-(" + startPoint.X.str + ")";
            retStr.add("x「2」=" + tempStr, @"Substitute the values for #x「M」# and #x「1」# in #x「2」=2(x「M」)-(x「1」)# to get #x「2」=" + tempStr + "#.");

            var r = new StepHolder();

            r.merge(new PolyOper(tempStr, _probInfo).simplify(false));
            r.CreateMoreSteps(@"Simplify the right side of #x「2」=" + tempStr + "#.");
            retStr.startPoly = @"x「2」=";
            retStr.merge(r);

            // The simplified x value is saved before startPoly is reset, and combined later with
            // the simplified y value.
            var numerator = r.last;
            retStr.startPoly = "";
            retStr.add(@"y「M」=(y「1」+y「2」)/2", @"Set the #y「M」# equal to the #y「M」# coordinate.");
            retStr.add(@"y「2」=2(y「M」)-(y「1」)", @"Solve for #y「2」# to get #y「2」=2y「M」-y「1」#.");

            tempStr = "2*(" + midPoint.Y.str + ")-(" + startPoint.Y.str + ")";
            retStr.add(@"y「2」 = " + tempStr, @"Substitute the values for #y「M」# and #y「1」# in #y「2」=2(y「M」)-(y「1」)# to get #y「2」=" + tempStr + "#.");
            var r2 = new StepHolder();

            r2.merge(new PolyOper(tempStr, _probInfo).simplify(false));
            r2.CreateMoreSteps(@"Simplify the right side of #y「2」=" + tempStr + "#.");
            retStr.startPoly = @"y「2」=";
            retStr.merge(r2);

            retStr.startPoly = "";
            string numerator2 = r2.last;
            var temp3 = @"(" + numerator + "," + numerator2 + ")";
            retStr.add(@"(" + numerator + "," + numerator2 + ")", "The end point is #" + temp3 + "#.");

            return retStr;
        }

        /// <summary>
        /// Finds the slope of the perpendicular line and adds the perpendicular bisector through
        /// the midpoint to graphInput. The bisector steps themselves are not added to the returned
        /// steps.
        /// </summary>
        public StepHolder FindPerSlopeToLineThroughTwoPoints()
        {
            var returnStr = new StepHolder();
            returnStr.merge(this.FindSlope());
            var tempstr = returnStr.rightSide();

            // A vertical line (Undefined) or horizontal line (0, with a leading plus removed) has
            // no negative reciprocal. The perpendicular is written directly as y = midpoint y, or
            // x = midpoint x.
            if (tempstr == "Undefined" || tempstr.TrimStart('+') == "0")
            {
                var midHolder = new StepHolder();
                midHolder.merge(FindMidpoint());
                var mid = new PointStr(midHolder.last);
                var perLine = tempstr == "Undefined" ? "y=" + mid.Y.str : "x=" + mid.X.str;
                returnStr.add(tempstr == "Undefined" ? "0" : "Undefined", tempstr == "Undefined"
                    ? "The line through the two points is vertical, so the perpendicular line is horizontal, and its slope is #0#."
                    : "The line through the two points is horizontal, so the perpendicular line is vertical, and its slope is undefined.");
                returnStr.graphInput = returnStr.graphInput + "_" + perLine;
                return returnStr;
            }

            returnStr.add("m「Perpendicular」=-1/m", "The slope of a perpendicular line is the negative reciprocal of the slope of the line that passes through the two givin points.");
            var perSlope = "";
            //check for fraction
            //check if tempstr is negative
            var tempstrExpr = new ExprStr(tempstr);
            // Fractions and negative slopes are wrapped as -1/(m) and simplified, e.g. m=-3 gives
            // -1/(-3). Other slopes are written as -1/m directly, e.g. m=2 gives -1/2.
            if (tempstrExpr.IsFraction || tempstrExpr.isNegative)
            {
                perSlope = "-1/(" + tempstr + ")";

                var tempPoly = new StepHolder();
                tempPoly.merge(new PolyOper(perSlope, _probInfo).simplify(false));
                returnStr.startPoly = "m「Perpendicular」=";
                returnStr.merge(tempPoly, "Simplify #" + perSlope + "#.");
                perSlope = tempPoly.last;
                returnStr.startPoly = "";
                returnStr.add(perSlope, "The slope of the perpendicular line is #" + tempPoly.last + "#.");
            }
            else
            {
                perSlope = "-1/" + tempstr.TrimStart('+');
                returnStr.add(perSlope, "The slope of the perpendicular line is #" + perSlope + "#.");
            }
            var xyIntHolder = new StepHolder();

            // FindMidpoint calls SimplifyLineSegment again on the stored segment before the
            // midpoint and the perpendicular slope go to EquationPointOper.
            xyIntHolder.merge(FindMidpoint());
            var midpointEquation = xyIntHolder.last + @",m=" + perSlope;
            xyIntHolder.merge(new EquationPointOper(midpointEquation, _probInfo).SlopeInterceptFormUsing_OneEq_OnePoint());

            returnStr.graphInput = returnStr.graphInput + "_" + xyIntHolder.last;

            return returnStr;
        }

        /// <summary>
        /// Fills the given slope and the two points into the slope equation and solves it. The
        /// first variable-only symbol found (first point, then second point, then the equation
        /// sides without "m") is used only to name the unknown in the explanation.
        /// </summary>
        public StepHolder TwoPointsAndSlopeEquation()
        {
            var retStr = new StepHolder();
            var temp = "";
            var var = "m=(y「2」- y「1」)/(x「2」 - x「1」)";

            var slopeStep = new ProbStep();
            slopeStep.Add(new Explanation("Slope {0} is equal to the change in {1} over the change in {2}.", global::Solver2.Parser.SolverParser.MakeNode("m"), global::Solver2.Parser.SolverParser.MakeNode("y"), global::Solver2.Parser.SolverParser.MakeNode("x")));
            slopeStep.Add(new Explanation("{0}", global::Solver2.Parser.SolverParser.MakeNode(var)));
            retStr.Add(slopeStep);
            var tempstr = _cLineSegTxt.M + "=(" + _cLineSegTxt.P2Str.Y.str + "-(" + _cLineSegTxt.P1Str.Y.str + "))/(" + _cLineSegTxt.P2Str.X.str + "-(" + _cLineSegTxt.P1Str.X.str + "))";
            // Within a point, the y coordinate is checked before x, so when both hold a variable
            // the one in y is named.
            if (new ExprStr(_cLineSegTxt.P1.ToString()).hasVariableNoConst)
            {
                if (new ExprStr(_cLineSegTxt.P1Str.Y.str).hasVariableNoConst) temp = new ExprStr(_cLineSegTxt.P1Str.Y.str).getVarNoConstants(0);
                else if (new ExprStr(_cLineSegTxt.P1Str.X.str).hasVariableNoConst) temp = new ExprStr(_cLineSegTxt.P1Str.X.str).getVarNoConstants(0);
            }
            else if (new ExprStr(_cLineSegTxt.P2.ToString()).hasVariableNoConst)
            {
                if (new ExprStr(_cLineSegTxt.P2Str.Y.str).hasVariableNoConst) temp = new ExprStr(_cLineSegTxt.P2Str.Y.str).getVarNoConstants(0);
                else if (new ExprStr(_cLineSegTxt.P2Str.X.str).hasVariableNoConst) temp = new ExprStr(_cLineSegTxt.P2Str.X.str).getVarNoConstants(0);
            }
            else if (new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).RightSide.hasVariableNoConst && new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).LeftSide.hasVariableNoConst)
            {
                if (new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).RightSide.hasVariableNoConst && !new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).RightSide.str.Contains("m")) temp = new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).RightSide.getVarNoConstants(0);
                else if (new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).LeftSide.hasVariableNoConst && !new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).LeftSide.str.Contains("m")) temp = new EquationSystemStr(_cLineSegTxt.Str).get_equation(0).LeftSide.getVarNoConstants(0);
            }
            var qq = new EquationStr(tempstr);

            var substituteStep = new ProbStep();
            substituteStep.Add(new Explanation("Substitute in the values of the known parameters."));
            substituteStep.Add(new Explanation("{0}", global::Solver2.Parser.SolverParser.MakeNode(tempstr)));
            retStr.Add(substituteStep);
            var r = new StepHolder();
            // The empty variable name is passed to EquationOper; temp is used only in the "Solve
            // for" text.
            r.merge(new EquationOper(tempstr, _probInfo, "").Solve());
            retStr.merge(r, "Solve for #" + temp + "#.");
            return retStr;
        }
    }
}
