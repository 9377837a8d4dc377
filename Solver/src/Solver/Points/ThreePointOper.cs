/*
 * Builds step-by-step worked solutions from three points given as one input string: the quadratic
 * through them, a hyperbola or ellipse, or the area or perimeter of a rectangle. Each public
 * method recomputes what it needs from the parsed points by calling the line-segment, equation and
 * polynomial helpers, and gathers their results into a StepHolder. Each result also gets a
 * graphInput string that joins the final expression and the points with underscores.
 * FindSquarOrRectangleArea and FindSquarOrRectanglePerimeter call rightTriangle first, and the
 * conic methods call IsOnTheSameLine and OnVerticalOrHorizontalLine first. No state changes after
 * construction, so the entry points can be called in any order.
 */
using System;
using System.Windows;
using System.Linq;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Explanations;
using Solver2.Parser;
using Solver2;
using Solver2.Factors;
using Solver.Input;
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.Lists;
using Solver.Core;

namespace Solver.Points
{
    /// <summary>
    /// The two fields are set once in the constructor and only read afterwards, so one instance can
    /// serve several of the methods below.
    /// </summary>
    internal class ThreePointOper
    {
        /// <summary>
        /// The three parsed points. Their role depends on the method: the conic methods treat
        /// point1 as the center, point2 as the focus and point3 as the vertex, while the rectangle
        /// methods treat them as three corners in any order.
        /// </summary>
        private readonly ThreePointStr _cThreePointStr;
        /// <summary>
        /// Passed unchanged to every helper oper this class creates.
        /// </summary>
        private readonly ProblemInfo _cProbInfo;

        /// <summary>
        /// Parses the raw input once, so every later method works on the same point1, point2 and
        /// point3.
        /// </summary>
        internal ThreePointOper(string initStr, ProblemInfo probInfo)
        {
            _cThreePointStr = new ThreePointStr(initStr);
            _cProbInfo = probInfo;
        }

        /// <summary>
        /// Fits y=ax^2^+bx+c through the three points. It substitutes each point into the formula
        /// to get three linear equations in a, b and c, solves that system by substitution, and
        /// puts the solved values back into the formula. Every intermediate result is added to the
        /// returned steps with an explanation.
        /// </summary>
        internal StepHolder FindEquation()
        {
            StepHolder parts = new StepHolder();
            DataListOper getDataList = new DataListOper(_cThreePointStr.str, _cProbInfo);
            string upperBound = getDataList.DomainRange(true).last;

            // The general quadratic is kept in eq so its text can be reused for each point and
            // again for the final substitution.
            EquationStr eq = new EquationStr("y=ax^2^+bx+c");

            parts.add(eq.str,
                "Use the standard form of a quadratic equation #" + eq.str + "# as the starting point for finding the equation through the three points.");

            string systemEq = "";

            // Each point turns the formula into one equation in a, b and c. For the point (1,2), x
            // is replaced by 1 and then y by 2. The comma after each equation separates the
            // members of the system.
            foreach (PointStr pair in _cThreePointStr.points)
            {
                string currentEq = eq.Substitute("x", pair.X.str);
                currentEq = new EquationStr(currentEq).Substitute("y", pair.Y.str);
                systemEq += currentEq + ",";
            }

            // Removes the comma left after the last equation so the system string does not end
            // with an empty member.
            systemEq = systemEq.TrimEnd(',');

            parts.add(new EquationSystemStr(systemEq).str,
                "Create a system of equations by substituting the #x# and #y# values of each point into the standard formula of a quadratic equation to create the three equation system.");

            // The last entry of the solved steps is read again just below as a system of
            // equations, one for each of a, b and c.
            StepHolder solutions = new EquationSystemOper(systemEq, _cProbInfo).SolveSubstitution(false);
            solutions.CreateMoreSteps("Solve the system of equations to find the values of #a#,#b#, and #c#.");
            parts.merge(solutions);

            //substituting the values of "a, b ,c" into the equation "y=ax^2^+bx+c"
            EquationSystemStr abc = new EquationSystemStr(solutions.last);

            // Each solved equation replaces its left-side variable in the formula with its right
            // side in parentheses. The ")x" replacement then turns coefficient-times-x into an
            // explicit product. For a=2, b=-3 and c=1 the text goes from y=ax^2^+bx+c to
            // y=(2)*x^2^+(-3)*x+(1).
            string addedEquation =
                abc.getAllEq().Cast<EquationStr>().Aggregate(eq.str,
                    (current, iEq) =>
                        current.Replace(iEq.LeftSide.getVar(0), "(" + iEq.RightSide.str + ")")
                            .Replace(")x", ")*x"));
            // Removes the parentheses and combines terms in x, so the final step shows a plain
            // quadratic rather than the substituted form.
            addedEquation = new EquationOperCore(addedEquation, _cProbInfo, "x", "").Simplify(true).last;
            
            parts.add(addedEquation,
                "Substitute the actual values of #a#,#b#, and #c# into the formula for a quadratic equation to find the resulting equation.");

            // The graph input is the final equation followed by the three points, all joined with
            // underscores.
            parts.graphInput = addedEquation + "_" + _cThreePointStr.point1.Str + "_" + _cThreePointStr.point2.Str + "_" + _cThreePointStr.point3.Str;

            return parts;
        }

        #region hyperbola and ellipse (HYB & ELP)

        #region common(funcs for HYB/ELP)

        //points on a line(HYB/ELP)
        internal bool IsOnTheSameLine()
        {
            // Decides collinearity by computing the slope from point1 to point2 and from point1 to
            // point3 with the line-segment helper and comparing their text. For (0,0), (2,0) and
            // (5,0) both slopes are 0, so the method returns true. Since both segments start at
            // point1, equal slopes put all three points on one line.
            string slope1, slope2;

            LineSegmentOper lineOper1 = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point2.Str, _cProbInfo);
            StepHolder slopeEq1 = lineOper1.FindSlope();
            slope1 = new EquationStr(slopeEq1.last).RightSide.replaceFrontPlus();

            LineSegmentOper lineOper2 = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point3.Str, _cProbInfo);
            StepHolder slopeEq2 = lineOper2.FindSlope();
            slope2 = new EquationStr(slopeEq2.last).RightSide.replaceFrontPlus();

            // The comparison is on the simplified slope text, so equal slopes written in different
            // forms would not match. Two vertical segments both give "Undefined" and do match.
            return slope1 == slope2;
        }

        //points on a vertical/horizontal line(HYB/ELP)
        internal bool OnVerticalOrHorizontalLine()
        {
            // Repeats the two slope computations from IsOnTheSameLine, then also requires the
            // common slope to be either the text "Undefined", for a vertical line, or a rational
            // zero, for a horizontal one.
            string slope1, slope2;

            LineSegmentOper lineOper1 = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point2.Str, _cProbInfo);
            StepHolder slopeEq1 = lineOper1.FindSlope();
            slope1 = new EquationStr(slopeEq1.last).RightSide.replaceFrontPlus();

            LineSegmentOper lineOper2 = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point3.Str, _cProbInfo);
            StepHolder slopeEq2 = lineOper2.FindSlope();
            slope2 = new EquationStr(slopeEq2.last).RightSide.replaceFrontPlus();

            // The slope text is parsed into a node so a zero written in any rational form is
            // caught by the value test below, and not only the literal "0".
            Node realSlope1 = SolverParser.MakeNode(slope1);

            if (slope1 == slope2)
            {
                // If the slopes differ, the method returns false even when one of them is 0 or
                // "Undefined".
                if (slope1 == "Undefined" || (realSlope1 is RationalNumber && ((RationalNumber)realSlope1).Value == 0))
                    return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Takes point1 as the center, point2 as a focus and point3 as a vertex. It needs all three
        /// on one vertical or horizontal line. It measures a as center-to-vertex and c as
        /// center-to-focus, solves c^2^=a^2^+b^2^ for b, picks the horizontal or vertical form from
        /// the center–focus slope, and substitutes h, k, a and b. The left side is then simplified,
        /// and the asymptotes are found for the graph. If the points fail either line test, a
        /// single step saying so is returned.
        /// </summary>
        internal StepHolder FindHyperbolaEq()
        {
            StepHolder parts = new StepHolder();

            // Both line tests must pass before any conic steps are built. Otherwise the method
            // falls through to one of the two message steps at the end.
            if (IsOnTheSameLine())
            {
                if (OnVerticalOrHorizontalLine())
                {
                    // The roles come only from input order, so the caller must give center, focus
                    // and vertex in that order.
                    PointStr center, focus, vertex;
                    //set center, focus and vertex
                    center = _cThreePointStr.point1;
                    focus = _cThreePointStr.point2;
                    vertex = _cThreePointStr.point3;

                    ProbStep eqGenrlVertHorz = new ProbStep();
                    eqGenrlVertHorz.Add(new Explanation("There are two general equations for a hyperbola."));
                    eqGenrlVertHorz.Add(new Explanation("Horizontal hyberbola equation {0}", "(x-h)^2^/a^2^-(y-k)^2^/b^2^=1"));
                    eqGenrlVertHorz.Add(new Explanation("Vertical hyberbola equation {0}", "(y-k)^2^/a^2^-(x-h)^2^/b^2^=1"));
                    parts.Add(eqGenrlVertHorz);

                    //get "a"
                    StepHolder judgeA = new StepHolder { startPoly = "a=" };
                    // The "a=" prefix set on judgeA labels the merged distance steps as the value
                    // of a.
                    judgeA.merge(new LineSegmentOper(center.Str + "," + vertex.Str, _cProbInfo).FindDistance(false));
                    // The prefix is stripped again so the right side of the last step gives the
                    // numeric distance used in later formulas.
                    EquationStr resultJudgeA = new EquationStr(judgeA.last.Replace("a=", ""));
                    string distForA = resultJudgeA.RightSide.replaceFrontPlus();

                    judgeA.CreateMoreSteps("#a# is the distance between the vertex #" + vertex.Str + "# and the center point #" + center.Str + "#.");
                    parts.merge(judgeA);

                    //get "c"
                    StepHolder judgeC = new StepHolder { startPoly = "c=" };
                    // Built the same way as a, but from the center to the focus.
                    judgeC.merge(new LineSegmentOper(center.Str + "," + focus.Str, _cProbInfo).FindDistance(false));
                    EquationStr resultJudgeC = new EquationStr(judgeC.last.Replace("c=", ""));
                    string distForC = resultJudgeC.RightSide.replaceFrontPlus();

                    judgeC.CreateMoreSteps("#c# is the distance between the focus #" + focus.Str + "# and the center #" + center.Str + "#.");
                    parts.merge(judgeC);

                    //get "b"
                    StepHolder judgeB = new EquationOperCore(distForC + "^2^=(" + distForA + ")^2^+b^2^", _cProbInfo, "b", distForC + "^2^=(" + distForA + ")^2^+b^2^").Solve();
                    judgeB.CreateMoreSteps("Using the equation #c^2^=a^2^+b^2^#. Substitute #" + distForA + "# for #a# and #" + distForC + "# for #c# to get #(" + distForC + ")^2^=(" + distForA + ")^2^+b^2^#.");
                    // The solver result is read as comma-separated values after removing "b=". For
                    // a=3 and c=5 the equation 5^2^=(3)^2^+b^2^ gives b=±4.
                    string[] resultJudgeB = judgeB.last.Replace("b=", "").Split(',');
                    // A distance must be positive, so a negative first value is passed over in
                    // favour of the second one. For ±4 the result is 4.
                    string distB = new ExprStr(resultJudgeB[0]).isNegative ? resultJudgeB[1] : resultJudgeB[0];
                    distB = new ExprStr(distB).replaceFrontPlus();

                    parts.merge(judgeB);
                    parts.add("b=" + distB, "#b# is a distance, which means it should be a positive number.");

                    //horzinatal or vertical
                    StepHolder judgeSlope = new LineSegmentOper(focus.Str + "," + center.Str, _cProbInfo).FindSlope();
                    // The center–focus slope is the same pair of points that
                    // OnVerticalOrHorizontalLine has already required to have a slope of 0 or
                    // "Undefined", so one of the two branches below is expected to set moreEq.
                    ExprStr realSlope = new ExprStr(new EquationStr(judgeSlope.last).RightSide.str);

                    string moreEq = "";
                    Node realSlope1 = SolverParser.MakeNode(realSlope.replaceFrontPlus());
                    // Zero is accepted both as the literal text and as a parsed rational with
                    // value 0, matching the test used in OnVerticalOrHorizontalLine.
                    if (realSlope.replaceFrontPlus() == "0" || (realSlope1 is RationalNumber && ((RationalNumber)realSlope1).Value == 0))
                    {
                        judgeSlope.CreateMoreSteps("The slope of the line between the focus #" + focus.Str + "# and the center #" + center.Str + "# determines whether the hyberbola is vertical or horizontal. If the slope is #0#, the graph is horizontal. If the slope is undefined, the graph is vertical.");
                        // The start prefix is cleared so the general equation added to this holder
                        // is shown on its own, without a leading label.
                        judgeSlope.startPoly = "";
                        moreEq = "(x-h)^2^/a^2^-(y-k)^2^/b^2^=1";
                        judgeSlope.add(moreEq, "The general equation for a horizontal hyberbola is #" + moreEq + "#.");
                    }
                    else if (realSlope.replaceFrontPlus() == "Undefined")
                    {
                        judgeSlope.CreateMoreSteps("The slope of the line between the focus #" + focus.Str + "# and the center #" + center.Str + "# determines whether the hyberbola is vertical or horizontal. If the slope is #0#, the graph is horizontal. If the slope is undefined, the graph is vertical.");
                        judgeSlope.startPoly = "";
                        moreEq = "(y-k)^2^/a^2^-(x-h)^2^/b^2^=1";
                        judgeSlope.add(moreEq, "The general equation for a vertical hyberbola is #" + moreEq + "#.");
                    }

                    // After this merge, moreEq holds the chosen general form that the substitution
                    // below fills in.
                    parts.merge(judgeSlope);

                    //substitute into the general equation
                    string equation = moreEq.Replace("a^2^", "(" + distForA + ")^2^").Replace("b^2^", "(" + distB + ")^2^").Replace("h", "(" + center.X.replaceFrontPlus() + ")").Replace("k", "(" + center.Y.replaceFrontPlus() + ")");

                    // The substitution built above is plain text replacement. a^2^ and b^2^ are
                    // replaced before h and k, and each value is wrapped in parentheses so signs
                    // stay inside their own group. For center (1,-2), a=3 and b=4 in the
                    // horizontal form, the result is (x-(1))^2^/(3)^2^-(y-(-2))^2^/(4)^2^=1.
                    parts.add(equation, "Substitute the values #h=" + center.X.replaceFrontPlus() + "#, #k=" + center.Y.replaceFrontPlus() + "#, #a=" + distForA + "#, and #b=" + distB + "# into #" + moreEq + "# to get the hyberbola equation #" + equation + "#.");

                    // Only the left side is simplified, because the right side of every form here
                    // is the constant 1.
                    CompoundPolyOper simplify = new CompoundPolyOper(new EquationStr(equation).LeftSide.str, _cProbInfo, false, false, false, false, false, false, false, true, false, false, false);
                    StepHolder result = simplify.simplifyExpressions(true, true);

                    result.CreateMoreSteps("Simplify to find the final equation of the hyperbola.");

                    // endPoly is set to "=1" before the simplification steps are merged, because
                    // those steps cover only the left side.
                    parts.endPoly = "=1";
                    parts.merge(result);

                    //find the asymptotes
                    EquationSystemStr asymptotes = new EquationSystemStr(new EquationOper(parts.last, _cProbInfo, "").Asymptotes().last);
                    // The first asymptote string is split on ':' and only the part after it, with
                    // leading spaces trimmed, is kept. The second is used as it comes.
                    string asymptote1 = asymptotes.get_equation(0).str.Split(':')[1].TrimStart(' ');
                    string asymptote2 = asymptotes.get_equation(1).str;

                    // Graph input is the final equation, then each asymptote tagged "Asymptote:",
                    // then the center, vertex and focus, all joined with underscores.
                    parts.graphInput = parts.getGraphInput(parts.last) + "_Asymptote:" + asymptote1 + "_Asymptote:" + asymptote2 + "_" + center.Str + "_" + vertex.Str + "_" + focus.Str;

                    return parts;
                }
                
                // Reached when the points are collinear but on a slanted line, where neither
                // general form applies.
                parts.add("Points are not on a vertical or horizontal line", "#" + _cThreePointStr.point1.Str + "#,#" + _cThreePointStr.point2.Str + "#, and #" + _cThreePointStr.point3.Str + "# are not on a vertical or horizontal line, which means there is no hyberbola equation that can be found.");
                return parts;
            }

            // Reached when the points are not collinear. This single message step is the whole
            // result.
            parts.add("Points are not on a straight line", "#" + _cThreePointStr.point1.Str + "#,#" + _cThreePointStr.point2.Str +  "#, and #" + _cThreePointStr.point3.Str + "# are not on the same line, which means there is no hyberbola equation that can be found.");
            return parts;
        }

        /// <summary>
        /// Follows the same flow as FindHyperbolaEq, with the same point roles: point1 is the
        /// center, point2 a focus and point3 a vertex. The differences are the ellipse relation
        /// c^2^=a^2^-b^2^, a plus sign between the two fractions in the general forms, and no
        /// asymptotes in the graph input.
        /// </summary>
        internal StepHolder FindEllipseEq()
        {
            StepHolder parts = new StepHolder();

            if (IsOnTheSameLine())
            {
                // As in the hyperbola case, both line tests must pass, or one of the message steps
                // at the end is returned.
                if (OnVerticalOrHorizontalLine())
                {
                    PointStr center, focus, vertex;
                    //set center, focus and vertex
                    center = _cThreePointStr.point1;
                    focus = _cThreePointStr.point2;
                    vertex = _cThreePointStr.point3;

                    //general equation
                    ProbStep eqGenrlVertHorz = new ProbStep();
                    eqGenrlVertHorz.Add(new Explanation("There are two general equations for an ellipse."));
                    eqGenrlVertHorz.Add(new Explanation("Horizontal ellipse equation {0}", "(x-h)^2^/a^2^+(y-k)^2^/b^2^=1"));
                    eqGenrlVertHorz.Add(new Explanation("Vertical ellipse equation {0}", "(y-k)^2^/a^2^+(x-h)^2^/b^2^=1"));
                    parts.Add(eqGenrlVertHorz);

                    //a
                    StepHolder judgeA = new StepHolder { startPoly = "a=" };
                    // a is the center-to-vertex distance, labelled with "a=" and then stripped to
                    // its right side for later use.
                    judgeA.merge(new LineSegmentOper(center.Str + "," + vertex.Str, _cProbInfo).FindDistance(false));
                    EquationStr resultJudgeA = new EquationStr(judgeA.last.Replace("a=", ""));
                    string distForA = resultJudgeA.RightSide.replaceFrontPlus();

                    judgeA.CreateMoreSteps("#a# is the distance between the vertex #" + vertex.Str + "# and the center point #" + center.Str + "#.");
                    parts.merge(judgeA);

                    //c
                    StepHolder judgeC = new StepHolder { startPoly = "c=" };
                    // c is the center-to-focus distance, handled the same way as a.
                    judgeC.merge(new LineSegmentOper(center.Str + "," + focus.Str, _cProbInfo).FindDistance(false));
                    EquationStr resultJudgeC = new EquationStr(judgeC.last.Replace("c=", ""));
                    string distForC = resultJudgeC.RightSide.replaceFrontPlus();

                    judgeC.CreateMoreSteps("#c# is the distance between the focus #" + focus.Str + "# and the center #" + center.Str + "#.");
                    parts.merge(judgeC);

                    //b
                    StepHolder judgeB = new StepHolder();
                    // For a=5 and c=3 this solves 3^2^=(5)^2^-b^2^, so b^2^=16 and b=±4.
                    judgeB.merge(new EquationOperCore(distForC + "^2^=(" + distForA + ")^2^-b^2^", _cProbInfo, "b", distForC + "^2^=(" + distForA + ")^2^-b^2^").Solve());
                    judgeB.CreateMoreSteps("Using the equation #c^2^=a^2^-b^2^#. Substitute #" + distForA + "# for #a# and #" + distForC + "# for #c# to get #(" + distForC + ")^2^=(" + distForA + ")^2^-b^2^#.");
                    string[] resultJudgeB = judgeB.last.Replace("b=", "").Split(',');
                    // A negative first value is passed over in favour of the second, so b is kept
                    // as a positive distance.
                    string distB = new ExprStr(resultJudgeB[0]).isNegative ? resultJudgeB[1] : resultJudgeB[0];
                    distB = new ExprStr(distB).replaceFrontPlus();

                    parts.merge(judgeB);
                    parts.add("b=" + distB, "#b# is a distance, which means it should be a positive number.");

                    //horzinatal or vertical
                    StepHolder judgeSlope = new StepHolder();
                    judgeSlope.merge(new LineSegmentOper(focus.Str + "," + center.Str, _cProbInfo).FindSlope());

                    ExprStr realSlope = new ExprStr(new EquationStr(judgeSlope.last).RightSide.str);

                    string moreEq = "";
                    Node realSlope1 = SolverParser.MakeNode(realSlope.replaceFrontPlus());
                    // Zero slope selects the horizontal form, and the text "Undefined" selects the
                    // vertical one. The earlier line test on the same two points is expected to
                    // guarantee that one of them matches.
                    if (realSlope.replaceFrontPlus() == "0" || (realSlope1 is RationalNumber && ((RationalNumber)realSlope1).Value == 0))
                    {
                        judgeSlope.CreateMoreSteps("The slope of the line between the focus #" + focus.Str + "# and the center #" + center.Str + "# determines whether the ellipse is vertical or horizontal. If the slope is #0#, the graph is horizontal. If the slope is undefined, the graph is vertical.");
                        moreEq = "(x-h)^2^/a^2^+(y-k)^2^/b^2^=1";
                        judgeSlope.add(moreEq, "The general equation for a horizontal ellipse is #" + moreEq + "#.");
                    }
                    else if (realSlope.replaceFrontPlus() == "Undefined")
                    {
                        judgeSlope.CreateMoreSteps("The slope of the line between the focus #" + focus.Str + "# and the center #" + center.Str + "# determines whether the ellipse is vertical or horizontal. If the slope is #0#, the graph is horizontal. If the slope is undefined, the graph is vertical.");
                        moreEq = "(y-k)^2^/a^2^+(x-h)^2^/b^2^=1"; 
                        judgeSlope.add(moreEq, "The general equation for a vertical ellipse is #" + moreEq + "#.");
                    }

                    parts.merge(judgeSlope);

                    //substitute into the equation create above
                    string eq = moreEq.Replace("a^2^", "(" + distForA + ")^2^").Replace("b^2^", "(" + distB + ")^2^").Replace("h", "(" + center.X.replaceFrontPlus() + ")").Replace("k", "(" + center.Y.replaceFrontPlus() + ")");

                    // The general form above gets a, b, h and k by text replacement, in the same
                    // order and with the same parentheses as in the hyperbola case.
                    parts.add(eq, "Substitute the values #h=" + center.X.replaceFrontPlus() + "#, #k=" + center.Y.replaceFrontPlus() + "#, #a=" + distForA + "#, and #b=" + distB + "# into #" + moreEq + "# to get the ellipse equation #" + eq + "#.");

                    //simplify
                    CompoundPolyOper simplify = new CompoundPolyOper(new EquationStr(eq).LeftSide.str, _cProbInfo, false, false, false, false, false, false, false, true, false, false, false);
                    // Only the left side is simplified, because the right side stays 1.
                    StepHolder result = simplify.simplifyExpressions(true);

                    result.CreateMoreSteps("Simplify to find the final equation of the ellipse.");

                    // endPoly is set before the merge because the simplification steps cover only
                    // the left side of the equation.
                    parts.endPoly = "=1";
                    parts.merge(result);
                    
                    // Graph input is the final step followed by the center, vertex and focus,
                    // joined with underscores.
                    parts.graphInput = parts.last + "_" + center.Str + "_" + vertex.Str + "_" + focus.Str;

                    return parts;
                }

                parts.add("Points are not on a vertical or horizontal line", "#" + _cThreePointStr.point1.Str + "#,#" + _cThreePointStr.point2.Str + "#, and #" + _cThreePointStr.point3.Str + "# are not on a vertical or horizontal line, which means there is no ellipse equation that can be found.");
                return parts;
            }

            parts.add("Points are not on a straight line", "#" + _cThreePointStr.point1.Str + "#,#" + _cThreePointStr.point2.Str + "#, and #" + _cThreePointStr.point3.Str + "# are not on the same line, which means there is no ellipse equation that can be found.");
            return parts;
        }

        #endregion

        #region area and perimater (rectangle or square)
        //find the area
        internal StepHolder FindSquarOrRectangleArea()
        {
            // Proceeds only if rightTriangle confirms the points form a right triangle. It
            // measures the three pairwise distances, treats the longest as the diagonal, the
            // longer of the other two as the length and the shorter as the width, and multiplies
            // length by width. For (0,0), (4,0) and (0,3) the distances are 4, 3 and 5, so l=4,
            // w=3 and A=12.
            StepHolder parts = new StepHolder();

            // The distances are computed again here, because rightTriangle keeps only its true or
            // false answer.
            if (rightTriangle())
            {
                //first get distance
                StepHolder judgeDistAng = new StepHolder();
                judgeDistAng.merge(new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point2.Str, _cProbInfo).FindDistance(false));
                judgeDistAng.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point1.Str + "# and #" + _cThreePointStr.point2.Str + "#.");
                // The distance is turned into a decimal number so the three sides can be ordered
                // with ordinary comparisons.
                double tmpAng = Convert.ToDouble(new EquationStr(judgeDistAng.last).RightSide.toDecimalStr());

                StepHolder judgeDistCaf = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point3.Str, _cProbInfo).FindDistance(false);
                judgeDistCaf.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point1.Str + "# and #" + _cThreePointStr.point3.Str + "#.");
                double tmpCaf = Convert.ToDouble(new EquationStr(judgeDistCaf.last).RightSide.toDecimalStr());

                StepHolder judgeDistAbv = new LineSegmentOper(_cThreePointStr.point2.Str + "," + _cThreePointStr.point3.Str, _cProbInfo).FindDistance(false);
                judgeDistAbv.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point2.Str + "# and #" + _cThreePointStr.point3.Str + "#.");
                double tmpAbv = Convert.ToDouble(new EquationStr(judgeDistAbv.last).RightSide.toDecimalStr());

                string dist1 = "", dist2 = "";

                // Each branch drops the largest of the three distances as the diagonal and puts
                // the larger remaining one in dist1 (length) and the smaller in dist2 (width). If
                // the two largest distances are equal, no branch runs. rightTriangle returns false
                // in that case, so this code is not reached then.
                if (tmpAng > tmpCaf && tmpAng > tmpAbv)
                {
                    if (tmpCaf > tmpAbv)
                    {
                        dist1 = Convert.ToString(tmpCaf);
                        dist2 = Convert.ToString(tmpAbv);
                    }
                    else
                    {
                        dist1 = Convert.ToString(tmpAbv);
                        dist2 = Convert.ToString(tmpCaf);
                    }
                }
                else if(tmpCaf>tmpAng && tmpCaf>tmpAbv)
                {
                    if (tmpAng > tmpAbv)
                    {
                        dist1 = Convert.ToString(tmpAng);
                        dist2 = Convert.ToString(tmpAbv);
                    }
                    else
                    {
                        dist1 = Convert.ToString(tmpAbv);
                        dist2 = Convert.ToString(tmpAng);
                    }
                }
                else if(tmpAbv>tmpAng && tmpAbv>tmpCaf)
                {
                    if (tmpAng > tmpCaf)
                    {
                        dist1 = Convert.ToString(tmpAng);
                        dist2 = Convert.ToString(tmpCaf);
                    }
                    else
                    {
                        dist1 = Convert.ToString(tmpCaf);
                        dist2 = Convert.ToString(tmpAng);
                    }
                }

                // Lists all three distances in their exact form from the distance steps, before
                // any decimal conversion.
                ProbStep distanceStep = new ProbStep();
                distanceStep.Add(new Explanation("The distances between the given points are the length (l), width (w), and diagonal (d)."));
                distanceStep.Add(new Explanation("The distance between the three corners is:"));
                distanceStep.Add(new Explanation("{0} and {1} {2} {3}", _cThreePointStr.point1.Str, _cThreePointStr.point2.Str, OperatorLiteral.ChemistryArrow, judgeDistAng.last));
                distanceStep.Add(new Explanation("{0} and {1} {2} {3}", _cThreePointStr.point1.Str, _cThreePointStr.point3.Str, OperatorLiteral.ChemistryArrow, judgeDistCaf.last));
                distanceStep.Add(new Explanation("{0} and {1} {2} {3}", _cThreePointStr.point2.Str, _cThreePointStr.point3.Str, OperatorLiteral.ChemistryArrow, judgeDistAbv.last));
                parts.Add(distanceStep);

                ProbStep sideStep = new ProbStep();
                // The same sentence shows l and w as nodes, and the next two lines show each value
                // on its own.
                sideStep.Add(new Explanation("The diagonal is the longest distance and the width is the shortest distance, which means the {0} and {1}.", Node.Make("l=" + dist1), Node.Make("w=" + dist2)));
                sideStep.Add(new Explanation("l: {0}", Node.Make(dist1)));
                sideStep.Add(new Explanation("w: {0}", Node.Make(dist2)));
                parts.Add(sideStep);

                // The product uses the decimal forms of the two sides. For the 4, 3, 5 corners
                // this is A=4*3.
                string equation = "A=" + new EquationStr(dist1).RightSide.replaceFrontPlus() + "*" + new EquationStr(dist2).RightSide.replaceFrontPlus();
                // Solving for A evaluates the product. The last step of result, for example A=12,
                // is quoted in the explanation added below.
                StepHolder result = new EquationOperCore(equation, _cProbInfo, "A", equation).Solve();

                parts.add("A=l*w", "The area of a rectangle is #A=l*w#.");
                result.CreateMoreSteps("In this case, the area is #" + equation + "#. Multiply the length of the rectangle by the width to get #" + result.last + "#.");
                parts.merge(result);
                // Graph input is the three corners joined with underscores.
                parts.graphInput = _cThreePointStr.point1.Str + "_" + _cThreePointStr.point2.Str + "_" + _cThreePointStr.point3.Str;
            }
            else
            {
                parts.add("Unable to find the area", "The three given points cannot be three corners of a rectangle.");
            }

            return parts;
        }

        //find the perimeter
        internal StepHolder FindSquarOrRectanglePerimeter()
        {
            // Uses the same gate, distance measuring and side ordering as
            // FindSquarOrRectangleArea, but applies P=2*(l+w). For corners (0,0), (4,0) and (0,3)
            // the sides are 4 and 3, so P=2*(4+3)=14.
            StepHolder parts = new StepHolder();

            if (rightTriangle())
            {
                //first get distance
                StepHolder judgeDistAng = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point2.Str, _cProbInfo).FindDistance(false);
                judgeDistAng.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point1.Str + "# and #" + _cThreePointStr.point2.Str + "#.");
                double tmpAng = Convert.ToDouble(new EquationStr(judgeDistAng.last).RightSide.toDecimalStr());

                StepHolder judgeDistCaf = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point3.Str, _cProbInfo).FindDistance(false);
                judgeDistCaf.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point1.Str + "# and #" + _cThreePointStr.point3.Str + "#.");
                double tmpCaf = Convert.ToDouble(new EquationStr(judgeDistCaf.last).RightSide.toDecimalStr());

                StepHolder judgeDistAbv = new StepHolder();
                judgeDistAbv.merge(new LineSegmentOper(_cThreePointStr.point2.Str + "," + _cThreePointStr.point3.Str, _cProbInfo).FindDistance(false));
                judgeDistAbv.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point2.Str + "# and #" + _cThreePointStr.point3.Str + "#.");
                double tmpAbv = Convert.ToDouble(new EquationStr(judgeDistAbv.last).RightSide.toDecimalStr());

                string dist1 = "", dist2 = "";

                // The longest distance is taken as the diagonal and left out. dist1 gets the
                // larger remaining side and dist2 the smaller one. A tie for the longest distance
                // never gets here, because rightTriangle has already returned false for it.
                if (tmpAng > tmpCaf && tmpAng > tmpAbv)
                {
                    if (tmpCaf > tmpAbv)
                    {
                        dist1 = Convert.ToString(tmpCaf);
                        dist2 = Convert.ToString(tmpAbv);
                    }
                    else
                    {
                        dist1 = Convert.ToString(tmpAbv);
                        dist2 = Convert.ToString(tmpCaf);
                    }
                }
                else if (tmpCaf > tmpAng && tmpCaf > tmpAbv)
                {
                    if (tmpAng > tmpAbv)
                    {
                        dist1 = Convert.ToString(tmpAng);
                        dist2 = Convert.ToString(tmpAbv);
                    }
                    else
                    {
                        dist1 = Convert.ToString(tmpAbv);
                        dist2 = Convert.ToString(tmpAng);
                    }
                }
                else if (tmpAbv > tmpAng && tmpAbv > tmpCaf)
                {
                    if (tmpAng > tmpCaf)
                    {
                        dist1 = Convert.ToString(tmpAng);
                        dist2 = Convert.ToString(tmpCaf);
                    }
                    else
                    {
                        dist1 = Convert.ToString(tmpCaf);
                        dist2 = Convert.ToString(tmpAng);
                    }
                }

                ProbStep distanceStep = new ProbStep();
                distanceStep.Add(new Explanation("The distances between the given points are the length (l), width (w), and diagonal (d)."));
                distanceStep.Add(new Explanation("The distance between the three corners is:"));
                distanceStep.Add(new Explanation("{0} and {1} {2} {3}", _cThreePointStr.point1.Str, _cThreePointStr.point2.Str, OperatorLiteral.ChemistryArrow, judgeDistAng.last));
                distanceStep.Add(new Explanation("{0} and {1} {2} {3}", _cThreePointStr.point1.Str, _cThreePointStr.point3.Str, OperatorLiteral.ChemistryArrow, judgeDistCaf.last));
                distanceStep.Add(new Explanation("{0} and {1} {2} {3}", _cThreePointStr.point2.Str, _cThreePointStr.point3.Str, OperatorLiteral.ChemistryArrow, judgeDistAbv.last));
                parts.Add(distanceStep);

                ProbStep sideStep = new ProbStep();
                // Unlike the area version, l and w are passed here as plain strings rather than
                // nodes.
                sideStep.Add(new Explanation("The diagonal is the longest distance and the width is the shortest distance, which means {0} and {1}.", "l=" + dist1, "w=" + dist2));
                sideStep.Add(new Explanation("{0}", "l: " + dist1));
                sideStep.Add(new Explanation("{0}.", "w: " + dist2));
                parts.Add(sideStep);

                // The perimeter expression uses the decimal sides. For sides 4 and 3 it is
                // P=2*(4+3).
                string equation = "P=2*(" + new EquationStr(dist1).RightSide.replaceFrontPlus() + "+" + new EquationStr(dist2).RightSide.replaceFrontPlus() + ")";
                StepHolder result = new StepHolder();
                result.merge(new EquationOperCore(equation, _cProbInfo, "P", equation).Solve());
                
                parts.add("P=2*(l+w)", "The perimeter of a rectangle is #P=2*(l+w)#.");
                result.CreateMoreSteps("In this case, the perimeter is #" + equation + "#. Add the length and the width of the rectangle then multiply the answer by #2# to get #" + result.last + "#.");
                parts.merge(result);
                // Graph input is the three corners joined with underscores, the same as for the
                // area.
                parts.graphInput = _cThreePointStr.point1.Str + "_" + _cThreePointStr.point2.Str + "_" + _cThreePointStr.point3.Str;
            }
            else
            {
                parts.add("Unable to find the perimeter", "The three given points cannot be three corners of a rectangle.");
            }

            return parts;
        }

        //right triangle, prove three points can make a rectangle
        internal bool rightTriangle()
        {
            // Decides whether the three points are corners of a rectangle by checking the
            // Pythagorean relation. It takes the longest pairwise distance as the diagonal d and
            // the other two as l and w, then tests l^2^+w^2^=d^2^. For (0,0), (4,0) and (0,3) this
            // gives 4^2^+3^2^=25 against 5^2^=25, so the method returns true.
            StepHolder ang = new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point2.Str, _cProbInfo).FindDistance(false);
            ang.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point1.Str + "# and #" + _cThreePointStr.point2.Str + "#.");
            double tmpAng = Convert.ToDouble(new EquationStr(ang.last).RightSide.toDecimalStr());

            StepHolder caf = new StepHolder();
            caf.merge(new LineSegmentOper(_cThreePointStr.point1.Str + "," + _cThreePointStr.point3.Str, _cProbInfo).FindDistance(false));
            caf.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point1.Str + "# and #" + _cThreePointStr.point3.Str + "#.");
            double tmpCaf = Convert.ToDouble(new EquationStr(caf.last).RightSide.toDecimalStr());

            StepHolder abv = new StepHolder();
            abv.merge(new LineSegmentOper(_cThreePointStr.point2.Str + "," + _cThreePointStr.point3.Str, _cProbInfo).FindDistance(false));
            abv.CreateMoreSteps("Find the distance between #" + _cThreePointStr.point2.Str + "# and #" + _cThreePointStr.point3.Str + "#.");
            double tmpAbv = Convert.ToDouble(new EquationStr(abv.last).RightSide.toDecimalStr());

            string dist1 = "", dist2 = "", diagonal = "";

            // The longest of the three distances is taken as the diagonal and the other two as the
            // sides. If the two largest distances are equal, none of these branches runs, dist1,
            // dist2 and diagonal stay empty, and the method returns false.
            if (tmpAng > tmpCaf && tmpAng > tmpAbv)
            {
                diagonal = Convert.ToString(tmpAng);
                if (tmpCaf > tmpAbv)
                {
                    dist1 = Convert.ToString(tmpCaf);
                    dist2 = Convert.ToString(tmpAbv);
                }
                else
                {
                    dist1 = Convert.ToString(tmpAbv);
                    dist2 = Convert.ToString(tmpCaf);
                }
            }
            else if (tmpCaf > tmpAng && tmpCaf > tmpAbv)
            {
                diagonal = Convert.ToString(tmpCaf);
                if (tmpAng > tmpAbv)
                {
                    dist1 = Convert.ToString(tmpAng);
                    dist2 = Convert.ToString(tmpAbv);
                }
                else
                {
                    dist1 = Convert.ToString(tmpAbv);
                    dist2 = Convert.ToString(tmpAng);
                }
            }
            else if (tmpAbv > tmpAng && tmpAbv > tmpCaf)
            {
                diagonal = Convert.ToString(tmpAbv);
                if (tmpAng > tmpCaf)
                {
                    dist1 = Convert.ToString(tmpAng);
                    dist2 = Convert.ToString(tmpCaf);
                }
                else
                {
                    dist1 = Convert.ToString(tmpCaf);
                    dist2 = Convert.ToString(tmpAng);
                }
            }
            
            // The diagonal stays empty only when no single distance is strictly the largest.
            if (diagonal == "")
                return false;

            //l^2+w^2=d^2
            string leftSide = dist1 + "^2^+" + dist2 + "^2^";
            // Both sides are built as text so the polynomial helper can evaluate the squares.
            string rightSide = diagonal + "^2^";

            // Each side is simplified to a single value and its leading plus sign is removed so
            // the text converts to a double.
            string newLeft = new ExprStr(new PolyOper(leftSide, _cProbInfo).simplify(false).last).replaceFrontPlus();
            string newRight = new ExprStr(new PolyOper(rightSide, _cProbInfo).simplify(false).last).replaceFrontPlus();

            // Both sums are rounded to whole numbers before the comparison, because squaring
            // decimal forms of irrational distances does not give exact values. For (0,0), (1,1)
            // and (2,0) the sides are about 1.414, the sum of their squares comes out close to 4,
            // and the diagonal squared is 4. Both round to 4, so the method returns true.
            return Math.Abs(Math.Round(Convert.ToDouble(newLeft)) - Math.Round(Convert.ToDouble(newRight))) < 0.0000001;
        }

        #endregion
    }
}
