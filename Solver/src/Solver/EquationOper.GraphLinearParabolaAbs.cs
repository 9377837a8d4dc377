/*
 * Builds step-by-step explanations and graph input strings for linear equations and inequalities,
 * parabolas and absolute value graphs. Each method collects steps in a StepHolder, merging steps
 * from other operator classes (slope and intercept finding, conic setup, vertex and domain
 * finding, function evaluation) and adding its own explained steps. The parabola and absolute
 * value methods sample whole-step x values around the vertex and evaluate one or two branch
 * expressions at each. They gather the rounded points into a comma-separated list, which becomes
 * an x-y table and, joined with underscores, the graphInput string. The inequality path tests a
 * point off the boundary line to decide which side to shade. All three read the current equation
 * from CEqTxt and pass ProbInfo to every helper they create.
 */
using Solver.Core;
using Solver.Equations;
using Solver.General;
using Solver.Points;
using Solver.Solver2.Explanations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Solver
{
    partial class EquationOper : EquationOperCore
    {
       
        /// <summary>
        /// Make a step holder of all the steps to graph a linear equation.
        /// </summary>
        private StepHolder GraphLinear(bool isFunction, string start, string rightSide, string newStr, bool graphUsingSlopeAndYIntercept, PointStr tanPoint = null)
        {
            // The inequality branch and the function slope-intercept branch add to this holder,
            // while the other branches replace it with the holder their helper returns.
            StepHolder result = new StepHolder();
            // graph a linear inequality
            if (CEqTxt.IsInequality)
            {
                StepHolder graphingLinear = new StepHolder();
                StepHolder newStrSteps = new StepHolder();

                // The two-character operators must be replaced before "<" and ">", because
                // replacing "<" first would turn "x<=3" into "x==3" instead of the boundary
                // equation "x=3".
                string NewLinearEq = CEqTxt.str.Replace("<=", "=").
                    Replace(">=", "=").
                    Replace(">", "=").
                    Replace("<", "=");

                // Slope and y-intercept steps are found for the boundary line, not for the
                // inequality, and get their heading on the next line.
                graphingLinear.merge(new PolyFunctionEquationOper(NewLinearEq, ProbInfo).FindSlopeAndYInt());

                graphingLinear.CreateMoreSteps("Find the slope and y-intercept for #" + NewLinearEq + "#.");

                result.merge(graphingLinear);

                string SelectedPoint;
                // Each candidate is substituted into the boundary equation, and any result other
                // than "True" means the point is off the line and can serve as the test point.
                // Candidates are tried in the order (0,0), (0,1), (1,0), and (1,1) is taken
                // without a check.
                if (new EquationOper(NewLinearEq.Replace("x", "(0)").Replace("y", "(0)"), ProbInfo, "y").DetermineIfTrue().last != "True")
                {
                    SelectedPoint = "(0,0)";
                }
                else if (new EquationOper(NewLinearEq.Replace("x", "(0)").Replace("y", "(1)"), ProbInfo, "y").DetermineIfTrue().last != "True")
                {
                    SelectedPoint = "(0,1)";
                }
                else if (new EquationOper(NewLinearEq.Replace("x", "(1)").Replace("y", "(0)"), ProbInfo, "y").DetermineIfTrue().last != "True")
                {
                    SelectedPoint = "(1,0)";
                }
                else
                {
                    SelectedPoint = "(1,1)";
                }
                result.add(SelectedPoint, "Choose the point #" + SelectedPoint + "# because it does not fall on the line.");

                // The chosen point is parsed so that its coordinates can be substituted into the
                // original inequality rather than the boundary equation.
                PointStr a = new PointStr(SelectedPoint);

                result.add(CEqTxt.str.Replace("x", "(" + a.X.str + ")").Replace("y", "(" + a.Y.str + ")"), "Plug it into the original inequality.");

                result.merge(newStrSteps);

                // result.last is the substituted inequality just added, and each side is
                // simplified to a decimal separately. Example: y<2x+1 at (0,0) gives sides 0 and
                // 1, so the Simplify step reads "0<1".
                double tempord = new PolyOper(new EquationStr(
                    result.lastOrOriginal(result.last)).LeftSide.str, ProbInfo).simplify().toDecimal();
                double tempord2 = new PolyOper(new EquationStr(result.lastOrOriginal(result.last)).RightSide.str, ProbInfo).simplify().toDecimal();

                result.add(tempord + CEqTxt.EqualType + tempord2, "Simplify.");

                // Strict "<" is tested first, then strict ">", then "<=", and whatever remains is
                // handled as ">=". The Contains("=") checks keep the non-strict forms out of the
                // strict branches. A true comparison shades the side that contains the test point,
                // and a false one shades the other side.
                if (CEqTxt.str.Contains("<") && !CEqTxt.str.Contains("="))
                {
                    if (!(tempord < tempord2))
                    {
                        result.add(CEqTxt.str, "Since #" + result.last + "# is false, shade the side of the graph that does not contain this point.");
                    }
                    else
                    {
                        result.add(CEqTxt.str, "Since #" + result.last + "# is true, shade the side of the graph that contains this point.");
                    }
                }
                else if (CEqTxt.str.Contains(">") && !CEqTxt.str.Contains("="))
                {
                    if (!(tempord > tempord2))
                    {
                        result.add(CEqTxt.str, "Since #" + result.last + "# is false, shade the side of the graph that does not contain this point.");
                    }
                    else
                    {
                        result.add(CEqTxt.str, "Since #" + result.last + "# is true, shade the side of the graph that contains this point.");
                    }
                }
                else if (CEqTxt.str.Contains("<="))
                {
                    // For "<=", the comparison is false only when the left side is neither less
                    // than nor equal to the right side.
                    if (!(tempord < tempord2) && tempord != tempord2)
                    {
                        result.add(CEqTxt.str, "Since #" + result.last + "# is false, shade the side of the graph that does not contain this point.");
                    }
                    else
                    {
                        result.add(CEqTxt.str, "Since #" + result.last + "# is true, shade the side of the graph that contains this point.");
                    }
                }
                else if (tempord > tempord2 || tempord == tempord2)
                {
                    result.add(CEqTxt.str, "Since #" + result.last + "# is true, shade the side of the graph that contains this point.");
                }
                else
                {
                    result.add(CEqTxt.str, "Since #" + result.last + "# is false, shade the side of the graph that does not contain this point.");
                }
                // The graph receives the original inequality, so the shading follows its operator
                // rather than the boundary equation.
                result.graphInput = CEqTxt.str;
            }
            else if (graphUsingSlopeAndYIntercept)
            {
                // A function is first rewritten in the form y=, and the slope-intercept steps run
                // on that rewritten last step. An equation is passed as start plus rightSide
                // directly.
                if (isFunction)
                {
                    result.merge(new FunctionOper(start + rightSide, ProbInfo).rewriteAsYEqual());
                    result.merge(new LinearEquationOper(result.last, ProbInfo, "y").FindSlopeYIntercept("", false, true, false, "", tanPoint));
                }
                else
                {

                    result = new LinearEquationOper(start + rightSide, ProbInfo, "y").FindSlopeYIntercept("", false, true, false, "", tanPoint);
                }
            }
            else
            {
                // Without slope-intercept graphing, the two-point method supplies every step.
                result = GraphLinearByFindingTwoPoints(isFunction, start, rightSide, newStr);
            }

            return result;
        }
        /// <summary>
        /// Finds the parabola's properties, samples points on one or both sides of the vertex and
        /// lists them in a table. When a property point lies far from the origin, a window prefix
        /// is also placed in graphInput. A comma in tempResult selects the two-branch path, which
        /// evaluates newStr1 and newStr2; otherwise points come from FindPoints on the whole
        /// equation.
        /// </summary>
        private StepHolder GraphParabola(bool isFunction, string start, string rightSide, string newStr, string newStr1,
            string newStr2, string tempResult, bool showTableFormat, PointStr tanPoint = null)
        {
            StepHolder Compute2 = new StepHolder();
            // list holds the rounded point strings used to detect repeated points.
            Collection<string> list = new Collection<string>();
            string res = "";
            StepHolder props;

            if (isFunction)
            {
                // For a function, the right side is prefixed with "y=" so the conic setup receives
                // an equation.
                props = new ConicOper("y=" + rightSide, ProbInfo).SetupConic();
            }
            else
            {
                props = new ConicOper(start + rightSide, ProbInfo).SetupConic();
            }

            Compute2.merge(props, "Find the properties of the given parabola.");



            // The last properties step is a text block whose lines are separated by "<N>", with
            // "<n>" markers removed here. After the split, c2Res[0] holds the direction word
            // tested later, and c2Res[1] and c2Res[2] hold "label: (x,y)" entries.
            string Compute2Res = props.last;
            string[] c2Res = Compute2Res.Replace("<N>", "?").Replace("<n>",
                "").Split(new char[] { '?' });
            // Cuts out the text between "Vertex: (" and ")<n><N>Focus", so the vertex entry must
            // be directly followed by the focus entry. Example: "Vertex: (2,-1)<n><N>Focus: (2,0)"
            // yields "(2,-1)".
            string c1Res = Compute2Res.Replace("Vertex: (", "?(").Split(new char[] { '?' })[1].
                Replace(")<n><N>Focus", ")?").Split(new char[] { '?' })[0];
            // Takes the text after the first colon of the second and third lines and removes the
            // spaces, so an entry like "Name: (2, -1)" becomes "(2,-1)".
            PointStr point1 = new PointStr(c2Res[1].
                Split(new char[] { ':' })[1].Replace(" ", ""));
            PointStr point2 = new PointStr(c2Res[2].
                Split(new char[] { ':' })[1].Replace(" ", ""));

            // tempinc is the vertex x, and the sampled x values are offsets from it.
            double tempinc = new PointStr(c1Res).X.toDecimal();

            StepHolder steps = new StepHolder();
            string newPoints;
            ProbStep step = new ProbStep();
            if (tempResult.Contains(","))
            {
                double xStart;
                double xEnd;
                // The focus x is the text after "Focus: (" up to the first comma. A focus left of
                // the vertex samples vertex-2 and vertex-1; otherwise the loop runs from vertex to
                // vertex+2 and skips the vertex itself. Example: vertex x 3 with focus x 1 gives
                // x=1,2, and with focus x 5 gives x=4,5.
                if (new ExprStr(Compute2Res.Replace("Focus: (", "?").Split(new char[] { '?' })[1].
                    Split(new char[] { ',' })[0]).toDecimal() < tempinc)
                {
                    xStart = tempinc - 2.0;
                    xEnd = tempinc;
                }
                else
                {
                    xStart = tempinc;
                    xEnd = tempinc + 3.0;
                }

                for (double i = xStart; i < xEnd; i += 1.0)// all the points
                {
                    // The vertex is skipped because c1Res already places it at the head of the
                    // point list.
                    if (!Numeric.Equals(i, tempinc))
                    {

                        StepHolder firstBranchPoint = new FunctionOper(newStr1, ProbInfo).Evaluate(i.ToString(), false);

                        // An x whose evaluation sets noSolution adds no point and no steps.
                        if (!firstBranchPoint.noSolution)
                        {
                            // The point stored in res has y rounded to two places, while the
                            // explained steps keep the exact value.
                            res = res + "(" + i + "," + Math.Round(
                            new ExprStr(firstBranchPoint.rightSide()).toDecimal(), 2) + "),";
                            ExprStr ansstr = new ExprStr(firstBranchPoint.rightSide());
                            String tempstr3 = new EquationStr(firstBranchPoint.last).LeftSide.str + "=";

                            // When the value has no decimal form, a conversion step is appended so
                            // that the evaluation ends in a decimal.
                            if (!ansstr.hasDecimal())
                            {
                                firstBranchPoint.add(tempstr3 + ansstr.toDecimalStr(), "Convert #" + ansstr + "# to decimal.");
                            }
                            // startPoly is set to "y=" before each merge and is cleared to ""
                            // after sampling finishes.
                            steps.startPoly = "y=";
                            steps.merge(firstBranchPoint, "Substitute the #x# value #" + i + "# into #" + newStr1 + "# to get #y=" +
                                firstBranchPoint.rightSide() + "#. In this case, the point is #(" + i + ", " + firstBranchPoint.rightSide() + ")#.");
                        }

                        StepHolder secondBranchPoint = new FunctionOper(newStr2, ProbInfo).Evaluate(i.ToString(), false);

                        if (!secondBranchPoint.noSolution)
                        {
                            // A second-branch point is appended only if the same rounded point
                            // string is not already in list. list is filled here from
                            // second-branch points only.
                            if (!list.Contains("(" + i + "," + Math.Round(new ExprStr(secondBranchPoint.rightSide()).toDecimal(), 2) + ")"))
                            {
                                res = res + "(" + i + "," + Math.Round(
                                new ExprStr(secondBranchPoint.rightSide()).toDecimal(), 2) + "),";
                                list.Add("(" + i + "," + Math.Round(
                                new ExprStr(secondBranchPoint.rightSide()).toDecimal(), 2) + ")");
                            }
                            ExprStr ansstr = new ExprStr(secondBranchPoint.rightSide());
                            String tempstr3 = new EquationStr(secondBranchPoint.last).LeftSide.str + "=";

                            if (ansstr.hasDecimal() == false)
                            {
                                secondBranchPoint.add(tempstr3 + ansstr.toDecimalStr(), "Convert #" + ansstr + "# to decimal.");
                            }


                            secondBranchPoint.CreateMoreSteps("Substitute the #x# value #" + i + "# into #" + newStr2 + "# to get #y=" +
                                secondBranchPoint.rightSide() + "#. In this case, the point is #(" + i + ", " + secondBranchPoint.rightSide() + ")#.");
                            steps.startPoly = "y=";
                            steps.merge(secondBranchPoint);
                        }
                    }
                }
            }
            else
            {

                // Without branches, FindPoints searches from two to one units left of the vertex
                // and from one to two units right of it. PickBestPoints is given 3 and the vertex
                // to narrow each set, and each result maps a point string to its steps.
                Dictionary<string, StepHolder> tempRes = PickBestPoints(FindPoints(CEqTxt, tempinc - 2.0, tempinc - 1.0), 3, new PointStr(c1Res));
                Dictionary<string, StepHolder> tempRes2 = PickBestPoints(FindPoints(CEqTxt, tempinc + 1.0, tempinc + 2.0), 3, new PointStr(c1Res));

                // Each chosen point is appended to res and list, and its steps are merged,
                // left-side results first.
                foreach (string c in tempRes.Keys)
                {
                    res = res + c + ",";
                    list.Add(c);
                    steps.merge(tempRes[c]);
                }

                foreach (string c in tempRes2.Keys)
                {
                    res = res + c + ",";
                    list.Add(c);
                    steps.merge(tempRes2[c]);
                }
            }
            // The trailing comma is removed, and res is empty when no point was found.
            res = res.TrimEnd(new char[] { ',' });
            // The vertex heads the table, followed by the sampled points.
            newPoints = new PointListOper(
                c1Res + "," + res, ProbInfo).ChangeToXyTable();
            steps.startPoly = "";
            // The graphing step is added only when at least one point was found.
            if (res != "")
            {
                steps.add(newPoints, "Graph the parabola using its properties and the selected points.");
            }




            Compute2.merge(steps, "Select a few #x# values, and plug them into the equation to find the corresponding #y# values. The #x# values should be selected around the vertex.");
            Compute2.startPoly = "";
            // The summary step starts with a heading, then every explanation line of the last
            // properties step except the first. In table form, the table is added only when points
            // exist. In list form, the heading and the raw "vertex,points" list are added in every
            // case.
            if (showTableFormat)
            {
                if (res != "")
                {
                    step.Add(new Explanation("Graph the parabola using its properties and the selected points."));
                }
                else
                {
                    step.Add(new Explanation("Graph the parabola using its properties."));
                }

                foreach (ExplanationLine line in props.Last().GetRange(1, props.Last().Count - 1))
                {
                    step.Add(line as Explanation);
                }
                if (res != "")
                {
                    step.Add(new Explanation("{0}", newPoints));
                }

                Compute2.Add(step);
            }
            else
            {
                step.Add(new Explanation("Graph the parabola using its properties and the selected points."));
                foreach (ExplanationLine line in props.Last().GetRange(1, props.Last().Count - 1))
                {
                    step.Add(line as Explanation);
                }
                step.Add(new Explanation("{0}", c1Res + "," + res));
                Compute2.Add(step);
            }


            Compute2.noGraphOverride = false;
            string startWindow = "";
            string newWPoint = "";
            // A window is built only when the point from the second properties line lies more than
            // 6 units from the origin along either axis.
            if (Math.Abs(point1.X.toDecimal()) > 6 || Math.Abs(point1.Y.toDecimal()) > 6)
            {
               // With a tangent point, the window centre is the midpoint of point1 and tanPoint,
               // and the size is 1.5 times the larger half-difference. Example: point1 (8,2) and
               // tanPoint (2,4) give centre "5,3" and size 4.5.
               if (tanPoint != null)
                {
                    double maxPointDiff = Math.Max(Math.Abs((point1.X.toDecimal() - tanPoint.X.toDecimal()) / 2.0),
                      Math.Abs((point1.Y.toDecimal() - tanPoint.Y.toDecimal()) / 2.0));

                    startWindow = Convert.ToString((point1.X.toDecimal() + tanPoint.X.toDecimal()) / 2.0) + 
                      "," + Convert.ToString((point1.Y.toDecimal() + tanPoint.Y.toDecimal()) / 2.0);

                    newWPoint = new PolyOper("1.5*" + Convert.ToString(maxPointDiff), ProbInfo).simplify(false).toExprStr().toDecimalStr();

                }
                else
                {
                    // Without a tangent point, maxPointDiff is the larger coordinate distance
                    // between point1 and point2. For Up, Left and Right, the centre is point1
                    // moved by that amount in the named direction, and if no direction word
                    // matches, startWindow stays empty.
                    double maxPointDiff = Math.Max(Math.Abs(point1.X.toDecimal() - point2.X.toDecimal()), Math.Abs(point1.Y.toDecimal() - point2.Y.toDecimal()));

                    if (c2Res[0].Contains("Down"))
                    {
                        startWindow = point1.X.toDecimalStr() + "," + (point1.Y.toDecimal() - -1 * maxPointDiff);
                    }
                    else if (c2Res[0].Contains("Up"))
                    {
                        startWindow = point1.X.toDecimalStr() + "," + (point1.Y.toDecimal() + maxPointDiff);
                    }
                    else if (c2Res[0].Contains("Left"))
                    {
                        startWindow = (point1.X.toDecimal() - maxPointDiff) + "," + point1.Y.toDecimalStr();
                    }
                    else if (c2Res[0].Contains("Right"))
                    {
                        startWindow = (point1.X.toDecimal() + maxPointDiff) + "," + point1.Y.toDecimalStr();
                    }
                     // The window size is 100 times maxPointDiff. Example: point1 (7,0), point2
                     // (7,1) and direction Right give a difference of 1, centre "8,0" and size
                     // "100".
                     newWPoint = Convert.ToString(100 * maxPointDiff);
                }

               

                // The layout is "StartWindow:cx,cy,size,equation:EndWindow_vertex_p1_p2_", and
                // each point is wrapped by underscores once "),(" becomes ")_(".
                Compute2.graphInput = "StartWindow:" + startWindow + "," + newWPoint + "," +
                    start + rightSide + ":EndWindow_" + c1Res + "_" + res.Replace("),(", ")_(") + "_";
            }
            else
            {
                // Without a window, the layout is "equation_vertex_points_". Example: "y=x^2" with
                // vertex (0,0) and points (1,1),(2,4) gives "y=x^2_(0,0)_(1,1)_(2,4)_".
                Compute2.graphInput = start + rightSide + "_" + c1Res + "_" + res.Replace("),(", ")_(") + "_";
            }

            return Compute2;
        }

        /// <summary>
        /// Finds the absolute value vertex and domain, samples x values around the vertex x and
        /// lists the vertex with the rounded points. As in GraphParabola, a comma in tempResult
        /// selects two-branch evaluation through newStr1 and newStr2; otherwise newStr alone is
        /// evaluated.
        /// </summary>
        private StepHolder GraphAbs(bool isFunction, string start, string rightSide, string newStr, string newStr1, string newStr2, string tempResult, bool showTableFormat)
        {
            StepHolder steps = new StepHolder();

            StepHolder stepHolder = new StepHolder();

            string res = "";
            if (isFunction)
            {
                // A function uses FunctionOper's vertex search on the whole equation text, and an
                // equation uses this class's FindAbsVertex.
                stepHolder.merge(new FunctionOper(CEqTxt.str, ProbInfo).findABSVertex());
            }
            else
            {
                stepHolder.merge(FindAbsVertex());
            }
            string x = "";
            // The last step counts as a vertex only when it is non-empty and contains no "=";
            // otherwise x stays "" and no vertex step is shown.
            if (!stepHolder.last.Contains("=") && stepHolder.last != "")
            {
                x = stepHolder.last;
                stepHolder.CreateMoreSteps("Find the absolute value vertex. In this case, the vertex for #" +
                    CEqTxt.str + "# is #" + stepHolder.last + "#.");
                steps.merge(stepHolder);
            }

            //returns the domain of the function
            StepHolder domStep;
            if (isFunction)
            {
                // For a function, the domain is found on "f(x)=" plus the right side; an equation
                // uses Domain with y as the variable.
                domStep = new FunctionOper("f(x)=" + rightSide, ProbInfo).domain();
            }
            else
            {
                domStep = new EquationOper(start + rightSide, ProbInfo, "y").Domain(false);
            }

            domStep.CreateMoreSteps("Find the domain for #" + start + rightSide +
                "# so that a list of #x# values can be picked to find a list of points, which will help graphing the absolute value function.");
            steps.merge(domStep);


            // The vertex x is the text before the first comma with "(" removed, and sampling
            // centres on 0 when no vertex was found. Example: "(1,-2)" gives 1.
            double tempinc = x == "" ? 0 : new ExprStr(stepHolder.last.Split(new char[] { ',' })[0].Replace("(", "")).toDecimal();
            double l, h;
            bool bothSides = false;

            string tempstr = "";
            StepHolder tempAnswer = new StepHolder();
            string newPoints;

            if (tempResult.Contains(","))
            {
                tempstr = "For each #x# value, there is one positive #y# value and one negative #y# value. Select few #x# values from the domain. It would be more useful to select the values so that they are around the #x# value of the absolute value vertex.";
                foreach (CompoundExprStr term in CEqTxt.RightSide.getExprAll())
                {
                    // In the two-branch case, any right-side term that is negative and has an
                    // absolute value sets bothSides, which samples vertex-2 and vertex-1.
                    // Otherwise the loop runs from vertex to vertex+2 and skips the vertex,
                    // leaving vertex+1 and vertex+2.
                    if (term.hasABS && term.isNegative)
                    {
                        bothSides = true;
                    }
                }
                if (bothSides)
                {
                    l = tempinc - 2.0;
                    h = tempinc;
                }
                else
                {
                    l = tempinc;
                    h = tempinc + 3.0;
                }
            }
            else
            {
                // With one branch, x runs from vertex-2 to vertex+2. Example: vertex x 1 gives i =
                // -1, 0, 1, 2, 3.
                l = tempinc - 2.0;
                h = tempinc + 3.0;
            }
            if (tempResult.Contains(","))
            {
                for (double i = l; i < h; i += 1.0)// all the points
                {

                    // In the two-branch loop, the vertex x is skipped even when no vertex was
                    // found, so x=0 is then left out.
                    if (!Numeric.Equals(i, tempinc))
                    {
                        StepHolder firstBranchPoint = new StepHolder();
                        firstBranchPoint.merge(new FunctionOper(newStr1, ProbInfo).Evaluate(i.ToString(), false));
                        if (!firstBranchPoint.noSolution)
                        {
                            // Both branch points are appended to res with y rounded to two places
                            // and with no check for repeats.
                            res = res + "(" + i + "," + Math.Round(
                            new ExprStr(firstBranchPoint.rightSide()).toDecimal(), 2) + "),";
                            firstBranchPoint.CreateMoreSteps("Substitute the #x# value #" + i + "# into #" + newStr1 + "# to get #y=" +
                                firstBranchPoint.rightSide() + "#. In this case, the point is #(" + i + ", " + firstBranchPoint.rightSide() + ")#.");

                            tempAnswer.startPoly = "y=";
                            tempAnswer.merge(firstBranchPoint);
                        }

                        StepHolder secondBranchPoint = new StepHolder();
                        secondBranchPoint.merge(new FunctionOper(newStr2, ProbInfo).Evaluate(i.ToString(), false));
                        if (!secondBranchPoint.noSolution)
                        {
                            res = res + "(" + i + "," + Math.Round(
                            new ExprStr(secondBranchPoint.rightSide()).toDecimal(), 2) + "),";
                            secondBranchPoint.CreateMoreSteps("Substitute the #x# value #" + i + "# into #" + newStr2 + "# to get #y=" +
                                secondBranchPoint.rightSide() + "#. In this case, the point is #(" + i + ", " + secondBranchPoint.rightSide() + ")#.");

                            tempAnswer.startPoly = "y=";
                            tempAnswer.merge(secondBranchPoint);
                        }
                    }
                }
            }
            else
            {
                tempstr = "For each #x# value, there is one #y# value. Select few #x# values from the domain. It would be more useful to select the values so that they are around the #x# value of the absolute value vertex.";
                for (double i = l; i < h; i += 1.0)// all the points
                {
                    // In the single-branch loop, the vertex x is sampled only when no vertex was
                    // found; otherwise the vertex is already listed as x.
                    if (i != tempinc || x == "")
                    {
                        StepHolder pointSteps = new StepHolder();
                        pointSteps.merge(new FunctionOper(newStr, ProbInfo).Evaluate(i.ToString(), false));
                        if (!pointSteps.noSolution)
                        {
                            res = res + "(" + i + "," + Math.Round(
                            new ExprStr(pointSteps.rightSide()).toDecimal(), 2) + "),";
                            pointSteps.CreateMoreSteps("Substitute the #x# value #" + i + "# into #" + newStr + "# to get #y=" +
                                pointSteps.rightSide() + "#. In this case, the point is #(" + i + ", " + pointSteps.rightSide() + ")#.");

                            tempAnswer.startPoly = "y=";
                            tempAnswer.merge(pointSteps);
                        }


                    }

                }

            }

            // The trailing comma is removed, and the vertex, if found, is put at the front of the
            // list. Example: x "(1,0)" with res "(0,1),(2,1)," becomes "(1,0),(0,1),(2,1)".
            res = x == "" ? res.TrimEnd(new char[] { ',' }) : x + "," +
                res.TrimEnd(new char[] { ',' });
            newPoints = new PointListOper(
                res, ProbInfo).ChangeToXyTable();

            tempAnswer.startPoly = "";
            // tempAnswer ends with the table and is merged under whichever explanation in tempstr
            // the branch case chose.
            tempAnswer.add(newPoints, "The absolute value can be graphed using the points around the vertex #" + res + "#");
            steps.merge(tempAnswer, tempstr);
            steps.startPoly = "";

            // The closing step shows either the table or the plain list, and its text names the
            // plain list in both forms.
            if (showTableFormat)
            {
                steps.add(newPoints, "The absolute value can be graphed using the vertex and the selected points around the vertex #" + res + "#");
            }
            else
            {
                steps.add(res, "The absolute value can be graphed using the vertex and the selected points around the vertex #" + res + "#");
            }


            steps.noGraphOverride = false;
            // Here the points come first and the equation last, the reverse of GraphParabola.
            // Example: "(1,0),(0,1)" with "y=|x-1|" gives "(1,0)_(0,1)_y=|x-1|".
            steps.graphInput = res.Replace("),(", ")_(") + "_" + start + rightSide;


            return steps;

        }
    }
}
