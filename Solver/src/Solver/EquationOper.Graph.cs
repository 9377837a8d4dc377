/*
 * Turns the current equation into explained graphing steps plus a graph-input string. Graph is the
 * entry point: it rewrites CEqTxt into x/y form, simplifies it, and picks a specialised routine
 * (line, parabola, absolute value, root, conic, cubic, log, trig, inverse trig or one-variable
 * inequality). It falls back to GraphPointsAndAsymptotes when the chosen routine left no
 * point-list step, and adds a test-point shading step for inequalities whose Var appears in more
 * than one term. The helpers share the CEqTxt field, which Graph and GraphPointsAndAsymptotes
 * reassign, so later calls such as Solve see the rewritten equation. Point-based routines sample
 * integer or evenly spaced x values, drop undefined results, and write each point as an "(x,y)"
 * token separated by "_" in graphInput.
 */
using Solver.Core;
using Solver.Equations;
using Solver.Points;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solver
{
    internal partial class EquationOper
    {
        /// <summary>
        /// Builds the steps for a log graph: finds the vertical asymptote, samples points on the
        /// side where the function is defined, and sets graphInput with a view window, the
        /// asymptote and the points. A tanPoint, when given, only widens that window.
        /// </summary>
        internal StepHolder GraphLog(EquationStr eq, PointStr tanPoint = null)
        {
            StepHolder localsteps = new StepHolder();

            localsteps.merge(Asymptotes(), "Find the asymptotes.");
            // D is the text after the first ':' in the segment before the first "<N>" of the
            // asymptote step; a last line such as "Vertical Asymptote: x=2<N>..." gives D = "x=2".
            String D = localsteps.last.Replace("<N>", "?").Split('?')[0].Split(':')[1].Trim(' ');

            // ax is the number after '=' in that same segment (x=2 gives 2), so the parse needs
            // that segment to hold an '='.
            double ax = new ExprStr(localsteps.last.Replace("<N>", "?").Split('?')[0].Split('=')[1]).toDecimal();
            PolyStr right = new PolyStr(CEqTxt.RightSide.str);
            // Evaluating one unit right of the asymptote tells which side lies in the domain: a
            // valid value means points are sampled on [ax, ax+10], otherwise on [ax-10, ax].
            double test = right.evaluate(ax + 1, right);
            Dictionary<String, StepHolder> pointsMade = new Dictionary<String, StepHolder>();

            // The window starts collapsed on the asymptote and is stretched toward the farthest
            // sampled x; GraphY keeps the y of that farthest point.
            double GraphMin = ax;
            double GraphMax = ax;
            double GraphY = 0;
            if (IsValid(test))
            {
                pointsMade = FindPointsToGraph(eq, ax, ax + 10, 3, false);
                GraphMin = ax;

                foreach (KeyValuePair<String, StepHolder> kvp in pointsMade)
                {
                    PointStr p = new PointStr(kvp.Key);
                    if (p.X.toDecimal() > GraphMax)
                    {
                        GraphMax = p.X.toDecimal();
                        GraphY = p.Y.toDecimal();
                    }
                }
            }
            else
            {
                // Mirror case: the function is defined left of the asymptote, so GraphMin moves
                // down to the smallest sampled x while GraphMax stays at ax.
                pointsMade = FindPointsToGraph(eq, ax - 10, ax, 3, true);
                GraphMax = ax;

                foreach (KeyValuePair<String, StepHolder> kvp in pointsMade)
                {
                    PointStr p = new PointStr(kvp.Key);
                    if (p.X.toDecimal() < GraphMin)
                    {
                        GraphMin = p.X.toDecimal();
                        GraphY = p.Y.toDecimal();
                    }
                }
            }

            // Each point key is joined into a comma list for the explanation and the table, and
            // that point's own evaluation steps are merged in the dictionary's enumeration order.
            String pointsString = "";
            foreach (String s in pointsMade.Keys)
            {

                pointsString += s + ",";

                localsteps.merge(pointsMade[s], "Find the point at #x=" + new PointStr(s).X.str + "#.");
            }

            pointsString = pointsString.TrimEnd(',');
            String pointlist = new PointListOper(pointsString, ProbInfo).ChangeToXyTable();

            localsteps.Add(new ProbStep(new Explanation("The log function can be graphed using the vertical asymptote at {0} and the points {1}.", D, pointsString),
                                            new Explanation("Vertical Asymptote: {0}", D),
                                            new Explanation("{0}", pointlist)));

            localsteps.noGraphOverride = false;

            // A tangent point is pulled inside the window so it is visible; only its y can raise
            // GraphY.
            if (tanPoint != null)
            {
                GraphMax = Math.Max(GraphMax, tanPoint.X.toDecimal());
                GraphMin = Math.Min(GraphMin, tanPoint.X.toDecimal());
                GraphY = Math.Max(GraphY, tanPoint.Y.toDecimal());
            }

            // Window center: x midway across [GraphMin, GraphMax], y half of GraphY. Example: ax=2
            // with farthest point (12,3) gives center (7,1.5).
            PointStr center = new PointStr("(" + ((GraphMin + GraphMax) / 2.0) + "," + (GraphY / 2.0) + ")");
            // dist is three times the half-width, simplified by the polynomial engine; for the
            // example above |7-2|*3 = 15.
            String dist = new PolyOper("" + Math.Abs(center.X.toDecimal() - GraphMin) + "*(3)", ProbInfo).simplify(false).toExprStr().toDecimalStr();

            // Layout: "StartWindow:cx,cy,dist,<equation input>:EndWindow_Asymptote:<D>_" and then
            // the points, with "),(" turned into ")_(" so each point becomes its own "_"-separated
            // token.
            localsteps.graphInput = "StartWindow:" + center.X.toDecimalStr() + "," + center.Y.toDecimalStr() + "," + dist + "," + localsteps.getGraphInput(eq.str) + ":EndWindow_Asymptote:" + D + "_" + pointsString.Replace("),(", ")_(");

            return localsteps;
        }

        /// <summary>
        /// Renames variables to x and y when the two sides' counts of non-constant variables add up
        /// to 2. With neither x nor y present, the first variable becomes y and the second x; with
        /// only one of x or y present, the other variable takes the missing name. Otherwise the
        /// text is returned unchanged. Renaming is plain text substitution over the whole string.
        /// </summary>
        public String ConvertEqToXYEq(String eq)
        {
            String newEq = eq;
            EquationStr NewCEqTxt = new EquationStr(eq);

            if (NewCEqTxt.LeftSide.variableNoConstantsCount + NewCEqTxt.RightSide.variableNoConstantsCount == 2)
            {
                if (!NewCEqTxt.hasVariable("x") && !NewCEqTxt.hasVariable("y"))
                {
                    newEq = newEq.Replace(NewCEqTxt.getVarNoConstants(0), "y").Replace(NewCEqTxt.getVarNoConstants(1), "x");
                }
                else if (!NewCEqTxt.hasVariable("x") && NewCEqTxt.hasVariable("y"))
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (NewCEqTxt.getVarNoConstants(i) != "y")
                        {
                            newEq = newEq.Replace(NewCEqTxt.getVarNoConstants(i), "x");
                        }
                    }
                }
                else if (NewCEqTxt.hasVariable("x") && !NewCEqTxt.hasVariable("y"))
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (NewCEqTxt.getVarNoConstants(i) != "x")
                        {
                            newEq = newEq.Replace(NewCEqTxt.getVarNoConstants(i), "y");
                        }
                    }
                }
            }

            return newEq;
        }

        /// <summary>
        /// Entry point for graphing CEqTxt; the returned StepHolder carries graphInput and
        /// graphMethod for the plot. CEqTxt is overwritten along the way with the converted,
        /// simplified and possibly solved form, while originalEquation keeps the input for
        /// substitution and graph text.
        /// </summary>
        public StepHolder Graph(bool isFunction, bool showTableFormat, PointStr tanPoint = null)
        {
            StepHolder localsteps = new StepHolder();
            EquationStr originalEquation = CEqTxt;
            bool IsInequality = false;

            // Polar equations skip all step generation: the backquote is replaced by "(180)" in
            // the graph input and the method returns at once.
            if (CEqTxt.IsPolar)
            {
                localsteps.graphInput = localsteps.getGraphInput(originalEquation.str.Replace("`", "(180)"));
                return localsteps;
            }

            CEqTxt = new EquationStr(ConvertEqToXYEq(CEqTxt.str));

            // Conics are kept as written; other equations have each side simplified (the right
            // side without expansion), and lastOrOriginal keeps a side unchanged when
            // simplification produced no step.
            if (!new ConicStr(CEqTxt.str).IsConic)
            {
                string newLeft = new PolyOper(CEqTxt.LeftSide.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.LeftSide.str);
                string newRight = new PolyOper(CEqTxt.RightSide.str, ProbInfo) { NoExpand = true }.simplify(false).lastOrOriginal(CEqTxt.RightSide.str);

                CEqTxt = new EquationStr(newLeft + "=" + newRight);
            }

            // Input_Var is used only as the variable handed to the multi-inequality solver.
            String Input_Var = CEqTxt.getVarNoConstants(0);

            // One-variable inequality: it is solved and the solution set is graphed instead of a
            // curve.
            if (CEqTxt.IsInequality && new PolyStr(CEqTxt.str).variableCount == 1)//One variable Inequalities
            {
                IsInequality = true;

                StepHolder tempsteps = new StepHolder();

                if (new MultiIneqStr(CEqTxt.str).IsMultiIneqStr())
                {
                    tempsteps.merge(new MultiInequalityOper(CEqTxt.str, Input_Var, ProbInfo).solve(true));
                }
                else
                {
                    tempsteps.merge(new EquationOper(CEqTxt.str, ProbInfo, Var).Solve());
                }

                tempsteps.CreateMoreSteps("Simplify.");

                localsteps.merge(tempsteps);
                localsteps.startPoly = "";

                if (localsteps.last != "")
                {
                    // The solved result becomes graphInput with spaces dropped and both ',' and
                    // "or" turned into '_' separators, e.g. "x<1 or x>3" becomes "x<1_x>3".
                    localsteps.graphInput = localsteps.last.Replace(" ", "").Replace(",", "_").Replace("or", "_");
                }
                else
                {
                    // When solving left no final text, the original inequality is graphed
                    // directly.
                    localsteps.graphInput = localsteps.getGraphInput(originalEquation.str);
                }

                localsteps.graphMethod = "inequality";
            }
            else if (!(CEqTxt.isEquation || CEqTxt.IsInequality))//function
            {
                // Input that is neither an equation nor an inequality is treated as y = expression
                // and sent to the conic routine.
                CEqTxt.str = "y=" + CEqTxt.str;
                localsteps.merge(GraphConic());
            }
            else
            {
                ConicStr cs = new ConicStr(CEqTxt.str);

                // && binds tighter than ||, so the square-root case applies only when no other
                // radical holds the variable; linear, parabola and absolute-value equations enter
                // regardless.
                if (cs.IsLinear || cs.IsParabola || CEqTxt.hasVarInABS() || CEqTxt.hasVarInSquareRoot() && !CEqTxt.hasVarInRadicalNotSqrt())
                {
                    // SetGraphInfoToGraph supplies the starting steps, intermediate strings passed
                    // through to the specialised graphers, and a rewritten equation that replaces
                    // CEqTxt.
                    EquationOper.SetGraphInfo SI = SetGraphInfoToGraph(isFunction, originalEquation);

                    localsteps = SI.localsteps;
                    String start = SI.start;
                    String newStr = SI.newStr;
                    String newStr1 = SI.newStr1;
                    String newStr2 = SI.newStr2;
                    String tempResult = SI.tempResult;
                    CEqTxt = SI.newCEqTxt;

                    PolyStr rp = new PolyStr(CEqTxt.RightSide.str);
                    CompoundPolyStr r = CEqTxt.RightSide;

                    if (CEqTxt.IsPolar)
                    {
                        localsteps.graphInput = localsteps.getGraphInput(originalEquation.str);
                    }
                    else if (rp.IsLinear && !originalEquation.hasVarInABS() && !originalEquation.hasVarInRadical())
                    {
                        // Absolute-value and radical inputs are excluded from the linear branch
                        // even when their right side reads as linear, so they reach their own
                        // branches below.
                        localsteps.merge(GraphLinear(isFunction, start, r.str, newStr, true, tanPoint));
                        //Check for vertical line
                        if (localsteps.last.Contains("Vertical"))
                        {
                            // The text of GraphLinear's last step decides between the
                            // vertical-line and line methods.
                            localsteps.graphMethod = "vertical_line";
                        }
                        else
                        {
                            localsteps.graphMethod = "line";
                        }
                    }
                    else if (cs.IsParabola)
                    {
                        localsteps.merge(GraphParabola(isFunction, start, r.str, newStr, newStr1, newStr2, tempResult, showTableFormat, tanPoint));
                        localsteps.graphMethod = "parabola";
                    }
                    else if (originalEquation.hasVarInABS())
                    {
                        localsteps.merge((GraphAbs(isFunction, start, r.str, newStr, newStr1, newStr2, tempResult, showTableFormat)));
                        localsteps.graphMethod = "absolutevalue";
                    }
                    else if (originalEquation.hasVarInSquareRoot())
                    {
                        // Counts occurrences of the "~;2;(" marker in the original text: exactly
                        // one goes to GraphSqrt; with more, the steps are restarted and the
                        // equation is only rewritten to a y=... form and graphed without a point
                        // table.
                        if (originalEquation.str.Replace("~;2;(", "?").Split('?').Length-1 == 1)
                        {
                            localsteps.merge(GraphSqrt(isFunction, r, start, originalEquation, newStr, showTableFormat, tanPoint));
                        }
                        else
                        {
                            localsteps = new StepHolder();

                            string str = "";

                            if (CEqTxt.LeftSide.replaceFrontPlus() != "y")
                            {
                                // The left side of the SetEqualToZero result, run with y as the
                                // variable, is used as the expression in "y=...".
                                localsteps.merge(new EquationOper(originalEquation.str, ProbInfo, "y").SetEqualToZero());
                                str = "y=" + new EquationStr(localsteps.lastOrOriginal(originalEquation.str)).LeftSide.str;
                                localsteps.add(str, "Graph #" + str + "#.");
                            }

                            localsteps.graphInput = localsteps.getGraphInput(str);
                        }

                        localsteps.graphMethod = "squareroot";
                    }
                }
                else if (cs.IsConic)
                {
                    localsteps.merge(GraphConic());
                }
                else if (CEqTxt.isCubic("x") || CEqTxt.isCubic("y"))
                {
                    // Order matters: conics, then cubics in x or y, then logs, then trig, then
                    // inverse trig; an equation matching several is graphed by the first that
                    // matches.
                    localsteps.merge(GraphCubic(originalEquation, tanPoint));
                    localsteps.graphMethod = "cubic";
                }
                else if (CEqTxt.hasLog)
                {
                    localsteps.merge(GraphLog(originalEquation, tanPoint));
                    localsteps.graphMethod = "logarithm";
                }
                else if (CEqTxt.hasTrig && !CEqTxt.hasArc)
                {
                    localsteps.merge(GraphTrig());
                    localsteps.graphMethod = "trig";
                }
                else if (CEqTxt.hasArc)
                {
                    localsteps.merge(GraphArcTrig());
                    localsteps.graphMethod = "trig";
                }
                else
                {
                    String newInput = CEqTxt.str;

                    if (CEqTxt.isEquation)
                    {
                        // Only an equation whose left side is not a bare y or x and that has fewer
                        // than two variables is rewritten to y=...; otherwise newInput keeps
                        // CEqTxt as is.
                        if (CEqTxt.LeftSide.replaceFrontPlus() != "y" && CEqTxt.LeftSide.replaceFrontPlus() != "x" && CEqTxt.variableNoConstantsCount < 2)    // if the left side is a not a "y" or an "x", solve for y
                        {
                            localsteps.merge(SetEqualToZero());
                            newInput = "y=" + CEqTxt.LeftSide.str;
                            localsteps.add(newInput, "Graph #" + newInput + "#.");
                        }

                        // Log inputs have their base delimiters swapped for square brackets in the
                        // graph input.
                        if (newInput.Contains("log"))
                        {
                            newInput = newInput.Replace(ProbChr.OPENBASE, "[").Replace(ProbChr.CLOSEBASE, "]");
                        }
                    }

                    localsteps.graphInput = localsteps.getGraphInput(newInput);
                }
            }

            // Fallback: unless the equation is inverse trig, polar or an inequality, a routine
            // that produced no steps, or whose last step has none of the point-list markers
            // (table, comma, "<N>", "Amplitude", "Vertical"), is followed by the generic
            // points-and-asymptotes steps and graphMethod is cleared.
            if (!CEqTxt.hasArc && !CEqTxt.IsPolar && !CEqTxt.IsInequality)
            {
                if (localsteps.stepCount == 0 || !(localsteps.last.Contains("table") || localsteps.last.Contains(",") || localsteps.last.Contains("<N>") || localsteps.last.Contains("Amplitude") || localsteps.last.Contains("Vertical")))
                {
                    localsteps.merge(GraphPointsAndAsymptotes());
                    localsteps.graphMethod = "";
                }
            }

            // Inequalities with Var in more than one term get a test point off the boundary,
            // checked in the original inequality, to decide which side to shade.
            if (originalEquation.IsInequality && new PolyStr(CEqTxt.str).numberOfTermsContainingVar(Var) > 1)
            {
                String testPoint;
                // (0,0) is tried first; when it lies on the boundary curve, (0,1) and then (1,1)
                // are used, since a point on the boundary cannot tell the two sides apart.
                if (!new EquationOper(CEqTxt.str, ProbInfo, "y").IsPointOnEquation(new PointStr("(0,0)")))
                {
                    testPoint = "(0,0)";
                    // The point is substituted by replacing every 'x' and 'y' character of the
                    // original text with a parenthesised value, and DetermineIfTrue evaluates the
                    // resulting statement.
                    localsteps.merge(new EquationOper(originalEquation.str.Replace("x", "(0)").Replace("y", "(0)"), ProbInfo, "y").DetermineIfTrue(), "Determine if the point #" + testPoint + "# makes the inequality #" + originalEquation.str + "# true.");
                }
                else if (!new EquationOper(CEqTxt.str, ProbInfo, "y").IsPointOnEquation(new PointStr("(0,1)")))
                {
                    testPoint = "(0,1)";
                    localsteps.merge(new EquationOper(originalEquation.str.Replace("x", "(0)").Replace("y", "(1)"), ProbInfo, "y").DetermineIfTrue(), "Determine if the point #" + testPoint + "# makes the inequality #" + originalEquation.str + "# true.");
                }
                else
                {
                    testPoint = "(1,1)";
                    localsteps.merge(new EquationOper(originalEquation.str.Replace("x", "(1)").Replace("y", "(1)"), ProbInfo, "y").DetermineIfTrue(), "Determine if the point #" + testPoint + "# makes the inequality #" + originalEquation.str + "# true.");
                }

                // A last step of exactly "True" selects the shade-containing message; any other
                // text selects the opposite one.
                localsteps.add("", localsteps.last == "True" ? "Since the point #" + testPoint + "# makes the inequality true, shade the region that contains the point." : "Since the point #" + testPoint + "# makes the inequality false, shade the region that does not contain the point.");

                //Create Graph Input
                localsteps.graphInput = localsteps.getGraphInput(originalEquation.str);
                localsteps.graphMethod = "inequality";
            }

            return localsteps;
        }

        /// <summary>
        /// Graphs a trig function of CEqTxt from its asymptotes, the values reported by
        /// AmplitudePeriodPhaseShift, and five sampled defined points.
        /// </summary>
        private StepHolder GraphTrig()
        {
            StepHolder localsteps = new StepHolder();

            //Find Asymptotes
            List<Explanation> Asymptote = new List<Explanation>();

            StepHolder asymptoteSteps = new PolyFunctionEquationOper(CEqTxt.str, ProbInfo).FindAsymptotes();

            if (asymptoteSteps.last != "No Asymptotes")
            {
                localsteps.merge(asymptoteSteps, "Find the asymptotes.");

                // The first line of the asymptote step is skipped, lines starting with "No" are
                // dropped, and the rest are kept to be listed again in the final graph step.
                foreach (ExplanationLine s in asymptoteSteps.Last().GetRange(1, asymptoteSteps.Last().Count - 1))//Remove Actual Step
                {
                    if (!s.ToSolverFormat().StartsWith("No"))
                    {
                        Asymptote.Add(s as Explanation);
                    }
                }
            }

            String originalEquation = CEqTxt.str;

            // When graphInput splits into more than 30 "_" tokens, only six around the middle are
            // kept as asymptote text; otherwise asymp stays empty. Example: 40 tokens give second
            // = 17 and fourth = 23, keeping tokens 17 to 22; Math.Round rounds halves to even, so
            // 41 tokens give 18 and 24.
            String[] linesFirst = localsteps.graphInput.Split('_');
            localsteps.graphInput = "";
            int second = Convert.ToInt32(Math.Round((.5 * linesFirst.Length) - 3, 0));
            int fourth = Convert.ToInt32(Math.Round((.5 * linesFirst.Length) + 3, 0));

            if (linesFirst.Length > 30)
            {
                for (int x = second; x < fourth; x++)
                {
                    localsteps.graphInput += linesFirst[x] + "_";
                }
            }

            String asymp = localsteps.graphInput;
            asymp = asymp.TrimEnd('_');

            localsteps.merge(new PolyFunctionEquationOper(CEqTxt.str, ProbInfo).AmplitudePeriodPhaseShift());

            // In is the first variable on the right side and names the table's input column and
            // each sampled x.
            String In = CEqTxt.RightSide.getVarNoConstants(0);

            // All point work depends on AmplitudePeriodPhaseShift leaving a last step; otherwise
            // only the asymptote steps are returned.
            if (localsteps.last != "")
            {
                StepHolder tempHolder = Solve();
                // f1 is "f(In)=" plus the right side of the solved equation; a leftover "y="
                // inside it is removed.
                String f1 = "f(" + In + ")" + "=" + tempHolder.lastOrOriginal(CEqTxt.RightSide.str);

                if (f1.Contains("f(" + In + ")=") && f1.Contains("y="))
                {
                    f1 = f1.Replace("y=", "");
                }

                String f2 = "f";

                // The last step is cut at "<N>" after dropping "<n>": the x step is the value
                // after ':' in the second segment divided by 4, and the start x is the first
                // space-separated word after ':' in the third segment.
                String[] lastSeg = localsteps.last.Replace("<N>", "?").Replace("<n>", "").Split('?');
                String Amp = (lastSeg[1].Split(':')[1].Trim()) + "/4";
                String PhaseShift = lastSeg[2].Split(':')[1].Trim().Replace(" ", "?").Split('?')[0];

                StepHolder finalZPoint = new StepHolder();
                StepHolder nextHolder = new StepHolder();

                String fPoints = "";

                int x_totalPoints = 5;

                // forceRadians is set on the shared ProbInfo before the evaluations below.
                ProbInfo.forceRadians = true;

                // Sample x values are x*Amp + PhaseShift; with a second-segment value of 8 and a
                // shift of 1 they are 1, 3, 5, 7, 9.
                for (int x = 0; x < x_totalPoints; x++)
                {
                    String xString = new PolyOper("(" + x + "*" + Amp + ")+(" + PhaseShift + ")", ProbInfo).simplify(false).last;
                    nextHolder.merge(new FunctionOper(f1, ProbInfo).Evaluate(xString, false), "Find the point at #" + In + "=" + xString + "#.");

                    // When nextHolder reports undefined, x_totalPoints grows by one so the loop
                    // tries another x; each defined point is evaluated again into finalZPoint,
                    // whose rightSide gives its y.
                    if (!nextHolder.undefined)
                    {
                        finalZPoint.merge(new FunctionOper(f1, ProbInfo).Evaluate(xString, false), "Find the point at #" + In + "=" + xString + "#.");
                        fPoints += "(" + xString + "," + finalZPoint.rightSide() + ")_";
                    }
                    else
                    {
                        x_totalPoints++;
                    }
                }

                fPoints = fPoints.TrimEnd('_');
                String pointTable = new PointListOper(fPoints.Replace("_", ","), ProbInfo).ChangeToXyTable(In, f2);

                finalZPoint.add(pointTable, "List the points in a table.");

                // tempSteps holds the amplitude step from before the point steps are merged after
                // it; its last four lines are copied into the summary step below, so that step
                // needs at least four lines.
                ProbStep tempSteps = localsteps.Last();

                localsteps.merge(finalZPoint, "Select a few points to graph.");

                ProbStep GraphStep = new ProbStep(new Explanation("The trig function can be graphed using the amplitude, period, phase shift, vertical shift, and the points."));

                if (Asymptote.Count > 0)
                {
                    foreach (Explanation sb in Asymptote)
                    {
                        GraphStep.Add(sb);
                    }
                }

                for (int index = 4; index > 0; index--)// add the last four lines
                {
                    GraphStep.Add(tempSteps[tempSteps.Count - index]);
                }

                GraphStep.Add(new Explanation("{0}", pointTable));

                localsteps.Add(GraphStep);

                localsteps.noGraphOverride = false;
                fPoints = fPoints.Replace("`", "(3.1415926535)");
                // graphInput: the equation input, then the asymptote tokens if any, then the
                // points; backquotes in point text become the literal 3.1415926535.
                localsteps.graphInput = (localsteps.getGraphInput(originalEquation)) + "_" + asymp + (asymp == "" ? "" : "_") + "_" + fPoints;
            }

            return localsteps;
        }

        /// <summary>
        /// Graphs an inverse trig function by sampling points across the domain reported by
        /// Domain(false) and appending them to the equation's graph input.
        /// </summary>
        private StepHolder GraphArcTrig()
        {
            StepHolder localsteps = new StepHolder();
            localsteps.graphInput = localsteps.getGraphInput(CEqTxt.str);

            String In = CEqTxt.RightSide.getVarNoConstants(0);

            StepHolder tempHolder = Solve();
            String f1 = "f(" + In + ")" + "=" + tempHolder.lastOrOriginal(CEqTxt.RightSide.str);
            String f2 = "f";

            StepHolder realFunction = new StepHolder();
            StepHolder checkIfUndefinedStep = new StepHolder();

            string domain = Domain(false).last;

            //Find the proper x values

            String valueStr = "0";
            String divisor = "1";
            String Fpoints = "";

            int numberOfPoints = 5;

            // Arcsec/arccsc: the domain before "<N>" is split on "<Z>U<z>" into two intervals, and
            // three points are taken on each in steps of 1, starting two below the first
            // interval's right bound and at the second's left bound. If the intervals were (-∞,-1]
            // and [1,∞), x would be -3,-2,-1 and 1,2,3.
            if (CEqTxt.hasArcSec || CEqTxt.hasArcCsc)
            {
                numberOfPoints = 3;

                domain = domain.Replace("<N>", "?").Split('?')[0];
                IntervalStr d1 = new IntervalStr(domain.Replace("<Z>U<z>", "?").Split('?')[0]);
                IntervalStr d2 = new IntervalStr(domain.Replace("<Z>U<z>", "?").Split('?')[1]);

                valueStr = new PolyOper(d1.rightBound + "-" + "2", ProbInfo).simplify(false).last;
                String valueStr2 = d2.leftBound;

                for (int index = 0; index < numberOfPoints; index++)
                {
                    String nextPoint = new PolyOper(valueStr + "+" + index + "*" + divisor, ProbInfo).simplify(false).last;

                    checkIfUndefinedStep.merge(new FunctionOper(f1, ProbInfo).Evaluate(nextPoint, false), "Find the point at #" + In + "=" + nextPoint + "#.");

                    if (!checkIfUndefinedStep.undefined)
                    {
                        realFunction.merge(new FunctionOper(f1, ProbInfo).Evaluate(nextPoint, false), "Find the point at #" + In + "=" + nextPoint + "#.");
                        Fpoints += "(" + nextPoint + "," + realFunction.rightSide() + ")_";
                    }
                    else
                    {
                        // numberOfPoints grows on each undefined value and is shared by both
                        // loops, so extra tries in the first branch also lengthen the second.
                        numberOfPoints++;
                    }
                }

                for (int index = 0; index < numberOfPoints; index++)
                {
                    String nextPoint = new PolyOper(valueStr2 + "+" + index + "*" + divisor, ProbInfo).simplify(false).last;

                    checkIfUndefinedStep.merge(new FunctionOper(f1, ProbInfo).Evaluate(nextPoint, false), "Find the point at #" + In + "=" + nextPoint + "#.");

                    if (!checkIfUndefinedStep.undefined)
                    {
                        realFunction.merge(new FunctionOper(f1, ProbInfo).Evaluate(nextPoint, false), "Find the point at #" + In + "=" + nextPoint + "#.");
                        Fpoints += "(" + nextPoint + "," + realFunction.rightSide() + ")_";
                    }
                    else
                    {
                        numberOfPoints++;
                    }
                }
            }
            else
            {
                if (CEqTxt.hasArcTan || CEqTxt.hasArcCot)
                {
                    // Arctan/arccot: five points from -2 in steps of 1, giving -2 through 2; any
                    // other inverse function keeps start 0 and step 1.
                    valueStr = "-2";
                }
                else if(CEqTxt.hasArcSin || CEqTxt.hasArcCos) 
                {
                    // Arcsin/arccos: five points from the left bound to the right bound in quarter
                    // steps; for [-1,1] that is -1, -1/2, 0, 1/2, 1.
                    domain = domain.Replace("<N>", "?").Split('?')[0];
                    IntervalStr i = new IntervalStr(domain);
                    valueStr = i.leftBound;
                    divisor = new PolyOper("(" + i.rightBound + "-" + i.leftBound + ")/4", ProbInfo).simplify(false).last;
                }

                for (int index = 0; index < numberOfPoints; index++)
                {
                    String nextPoint = new PolyOper(valueStr + "+" + index + "*" + divisor, ProbInfo).simplify(false).last;

                    checkIfUndefinedStep.merge(new FunctionOper(f1, ProbInfo).Evaluate(nextPoint, false), "Find the point at #" + In + "=" + nextPoint + "#.");

                    // Same retry rule as above: an undefined value lengthens the loop by one.
                    if (!checkIfUndefinedStep.undefined)
                    {
                        realFunction.merge(new FunctionOper(f1, ProbInfo).Evaluate(nextPoint, false), "Find the point at #" + In + "=" + nextPoint + "#.");
                        Fpoints += "(" + nextPoint + "," + realFunction.rightSide() + ")_";
                    }
                    else
                    {
                        numberOfPoints++;
                    }
                }
            }

            Fpoints = Fpoints.TrimEnd('_');

            String pointTable = new PointListOper(Fpoints.Replace("_", ","), ProbInfo).ChangeToXyTable(In,f2);

            realFunction.add(pointTable, "List the points in a table.");

            String tempSteps = localsteps.last;
            localsteps.merge(realFunction, "Select a few points to graph.");

            localsteps.Add(new ProbStep(new Explanation("The trig function can be graphed using the points."),
                                         new Explanation("{0}", tempSteps),
                                         new Explanation("{0}", pointTable)));

            localsteps.noGraphOverride = false;
            // Points are appended after the equation input set at the start, with backquotes
            // replaced by the same literal used in GraphTrig.
            localsteps.graphInput = localsteps.graphInput + "_" + Fpoints.Replace("`", "(3.1415926535)");

            return localsteps;
        }

        /// <summary>
        /// Evaluates the solved function at every integer from FindNextInteger(min) to
        /// FindNextInteger(max), inclusive, and maps each point key "(x,y)" to its evaluation
        /// steps.
        /// </summary>
        private Dictionary<String,StepHolder> FindPoints(EquationStr eq, double min, double max)
        {
            StepHolder functionStep = Solve();
            String function = "f(x)=" + new EquationStr(functionStep.lastOrOriginal(eq.RightSide.str)).RightSide.str;

            int min_int = FindNextInteger(min);
            int max_int = FindNextInteger(max);

            Dictionary<String,StepHolder> dict = new Dictionary<String,StepHolder>();

            for (int x = min_int; x <= max_int; x++)
            {
                StepHolder tempHolder = new StepHolder();
                tempHolder.merge(new FunctionOper(function, ProbInfo).Evaluate(x.ToString(),false));

                //X Y finder
                try
                {
                    // No-solution results and "undefined" in any letter case are skipped.
                    if (!tempHolder.noSolution && tempHolder.rightSide().ToLower() != "undefined")
                    {
                        String solution_y = new ExprStr(tempHolder.rightSide()).toDecimalStr();

                        tempHolder.add("y=" + solution_y, "The #y# value at #x=" + x + "# is #" + solution_y + "#.");

                        //if the step contains a comma, there are multuple answers, add both to the dict

                        if (tempHolder.rightSide().Contains(","))
                        {
                            // Each comma-separated value gets its own key, and all of them share
                            // the same tempHolder.
                            foreach (String rightStr in tempHolder.rightSide().Split(','))
                            {
                                String str_y = new ExprStr(rightStr).toDecimalStr();
                                // y is parsed as a decimal so keys print in decimal form; an
                                // existing key keeps its first steps.
                                String point = "(" + x + "," + decimal.Parse(str_y, System.Globalization.NumberStyles.Any) + ")"; // more decimal
                                if (!dict.ContainsKey(point))
                                {
                                    dict.Add(point, tempHolder);
                                }
                            }
                        }
                        else
                        {
                            //Lasts step is the y=##
                            String str_y = new ExprStr(tempHolder.rightSide()).toDecimalStr();
                            String point = "(" + x + "," + decimal.Parse(str_y, System.Globalization.NumberStyles.Any) + ")"; // more decimal

                            if (!dict.ContainsKey(point))
                            {
                                dict.Add(point, tempHolder);
                            }
                        }
                    }
                }
                catch (System.Threading.ThreadAbortException t)
                {
                    // ThreadAbortException is rethrown so aborts pass through; any other failure
                    // only skips this x.
                    throw t;
                }
                catch
                {
                }
            }

            return dict;
        }

        /// <summary>
        /// Chooses up to numberOfPointsToSelect points near center, preferring points with no
        /// decimal in either coordinate. Results come in increasing d: integer points first, then
        /// decimal points to fill the remaining slots.
        /// </summary>
        private Dictionary<String, StepHolder> PickBestPoints(Dictionary<String, StepHolder> dict, int numberOfPointsToSelect, PointStr center)
        {
            Dictionary<String, StepHolder> retDict = new Dictionary<String, StepHolder>();
            SortedDictionary<double, PointStr> bestPoints = new SortedDictionary<double, PointStr>();
            SortedDictionary<double, PointStr> badPoints = new SortedDictionary<double, PointStr>();

            foreach (String s in dict.Keys)
            {
                PointStr p = new PointStr(s);

                try
                {
                    // Points where any coordinate of p or center exceeds 10000 in magnitude are
                    // skipped, as are points whose coordinates fail to convert.
                    if (Math.Abs(center.X.toDecimal()) > 10000 || Math.Abs(p.X.toDecimal()) > 10000 || Math.Abs(center.Y.toDecimal()) > 10000 || Math.Abs(p.Y.toDecimal()) > 10000)
                    {
                        continue; 
                    }
                }
                catch (System.Threading.ThreadAbortException t)
                {
                    throw t;
                }
                catch
                {
                    continue; //likely a glitch from something like log(0)
                }

                // d is the value of an expression built from the coordinate differences between
                // center and p, simplified and converted to a number; it is the sort key.
                double d = new ExprStr(new PolyOper("~;2;((" + center.X.toDecimal() + "-(" + p.X.toDecimal() + "))^+2^+(" + center.Y.toDecimal() + "-(" + p.Y.toDecimal() + "))^+2^)~", ProbInfo).simplify(false).last).toDecimal();


                // Only points with d ≤ 30 count, and only while bestPoints is not yet full; both
                // sorted maps are keyed by d, so a later point with the same d is dropped.
                if (d <= 30 && bestPoints.Count < numberOfPointsToSelect)
                {
                    if (!p.X.hasDecimal() && !p.Y.hasDecimal())
                    {
                        if (!bestPoints.ContainsKey(d))
                        {
                            bestPoints.Add(d, p);
                        }
                    }
                    else
                    {
                        if (!badPoints.ContainsKey(d))
                        {
                            badPoints.Add(d, p);
                        }
                    }
                }
            }

            foreach (PointStr p in bestPoints.Values)
            {
                // The lookup needs p.Str to give back the same key text as the original s.
                retDict.Add(p.Str, dict[p.Str]);
            }

            // Example: selecting 3 with two integer points found adds the decimal point with the
            // smallest d as the third.
            if (retDict.Count < numberOfPointsToSelect)
            {
                foreach (PointStr p in badPoints.Values)
                {
                    if (retDict.Count < numberOfPointsToSelect)
                    {
                        retDict.Add(p.Str, dict[p.Str]);
                    }
                }
            }

            return retDict;
        }

        /// <summary>
        /// Center for point picking: the first value of f at x, or x itself when the result is
        /// "Undefined", so x=2 undefined gives (2,2).
        /// </summary>
        private PointStr FindCenterPoint(EquationStr eq, String x)
        {
            StepHolder functionStep = Solve();
            String function = "f(x)=" + new EquationStr(functionStep.lastOrOriginal(eq.RightSide.str)).RightSide.str;
            String y;

            y = new FunctionOper(function, ProbInfo).Evaluate(x, false).rightSide().Split(',')[0];
            if (y == "Undefined")
            {
                y = x;
            }

            return new PointStr("(" + x + "," + y + ")");
        }

        /// <summary>
        /// Generic fallback: finds denominator asymptotes when present, samples integer points on
        /// both sides of the asymptote x, keeps the ones nearest the center, and writes the point
        /// list, table and graph input.
        /// </summary>
        private StepHolder GraphPointsAndAsymptotes()
        {
            StepHolder localsteps = new StepHolder();
            EquationStr originalEquation = CEqTxt;

            double asymptote = 0;
            int graphPointCount = 2;

            Dictionary<String, StepHolder> bestPoints1 = new Dictionary<String, StepHolder>();
            Dictionary<String, StepHolder> bestPoints2 = new Dictionary<String, StepHolder>();
            
            StepHolder denomStep = new StepHolder();

            String asymp = "";

            //Account For denominators
            if (!CEqTxt.hasVarInExp() && CEqTxt.HasVarInDenom())
            {
                // Asymptotes are sought only when a variable sits in a denominator and none in an
                // exponent; in that case three points are taken right of the asymptote instead of
                // two.
                denomStep.merge(Asymptotes(), "Find the asymptotes.");

                if (denomStep.last != "No Asymptotes")
                {
                    // The asymptote step is split at "<N>"; the code below reads segments 0 to 2,
                    // so it expects at least three.
                    String[] asympLast = denomStep.last.Replace("<n>", "").Replace("<N>", "?").Split('?');
                 
                    // asymptote takes the number right of '=' in the first segment when
                    // hasVariableNoConst is false for it; otherwise it stays 0.
                    if (!new ExprStr(asympLast[0]).hasVariableNoConst)
                    {
                        asymptote = new ExprStr(new EquationStr(asympLast[0]).RightSide.str).toDecimal();
                    }

                    // Each segment whose text after ':' contains '=' adds an "Asymptote:..._"
                    // token, e.g. "Vertical Asymptotes: x=2" gives "Asymptote: x=2_".
                    if (asympLast[0].Contains(":") && asympLast[0].Split(':')[1].Contains("="))
                    {
                        asymp = "Asymptote:" + asympLast[0].Split(':')[1] + "_";
                    }
                    if (asympLast[1].Contains(":") && asympLast[1].Split(':')[1].Contains("="))
                    {
                        asymp += "Asymptote:" + asympLast[1].Split(':')[1] + "_";
                    }
                    
                    if (asympLast[2].Contains(":") && asympLast[2].Split(':')[1].Contains("="))
                    {
                        asymp += "Asymptote:" + asympLast[2].Split(':')[1] + "_";
                    }
                }

                graphPointCount = 3;
            }

            // The sampling window is asymptote ±10 truncated to int; asymptote 2.5 gives -7 and
            // 12, and with no asymptote it is -10 to 10.
            int min = (int)(asymptote - 10);
            int max = (int)(asymptote + 10);

            StepHolder changedToF = Solve();

            // CEqTxt is replaced by the solved form here, so later code in this method and in
            // Graph sees that form.
            CEqTxt = new EquationStr(changedToF.lastOrOriginal(originalEquation.str));
            PointStr center = FindCenterPoint(CEqTxt, System.Convert.ToString(asymptote));

            // Three points come from [min, asymptote] and graphPointCount from [asymptote+1, max],
            // both picked against the same center.
            bestPoints1 = PickBestPoints(FindPoints(CEqTxt, min, asymptote), 3, center);
            bestPoints2 = PickBestPoints(FindPoints(CEqTxt, asymptote + 1, max), graphPointCount, center);

            Dictionary<String, StepHolder> finalDict = new Dictionary<String, StepHolder>();

            // Left-side points go first; a duplicate key keeps the left entry.
            foreach (String s in bestPoints1.Keys)
            {
                if (!finalDict.ContainsKey(s))
                {
                    finalDict.Add(s, bestPoints1[s]);
                }
            }
            foreach (String s in bestPoints2.Keys)
            {
                if (!finalDict.ContainsKey(s))
                {
                    finalDict.Add(s, bestPoints2[s]);
                }
            }

            String pointsString = "";
            foreach (String s in finalDict.Keys)
            {
                PointStr p = new PointStr(s);
                // Passing each coordinate through double and decimal normalises its text, e.g.
                // "2.50" prints as 2.5.
                double x = System.Convert.ToDouble(p.X.toDecimalStr());
                double y = System.Convert.ToDouble(p.Y.toDecimalStr());
                
                String orderedPair = "(" + decimal.Parse(System.Convert.ToString(x), System.Globalization.NumberStyles.Any) + "," + decimal.Parse(System.Convert.ToString(y), System.Globalization.NumberStyles.Any) + ")";
                pointsString += orderedPair + ",";
                localsteps.merge(finalDict[s], "Find the #y# value at #x=" + new PointStr(s).X.str + "#.");
            }

            pointsString = pointsString.TrimEnd(',');

            localsteps.add(pointsString, "List the points to graph.");

            String pointlist = new PointListOper(pointsString, ProbInfo).ChangeToXyTable();
   
            // With a denominator, the asymptote steps are merged and their lines (minus the first)
            // are appended to the summary step; otherwise only the table is shown.
            if (CEqTxt.HasVarInDenom())
            {
                localsteps.merge(denomStep);
                ProbStep graphStep = new ProbStep(new Explanation("Use the found points and asymptotes to graph {0}.", CEqTxt.str),
                                                 new Explanation("{0}", pointlist));

                if (denomStep.Count > 0)
                {
                    foreach (ExplanationLine line in denomStep.Last().GetRange(1, denomStep.Last().Count - 1))
                    {
                        graphStep.Add(line as Explanation);
                    }
                }

                localsteps.Add(graphStep);
            }
            else
            {
                localsteps.add(pointlist, "Select a few points to graph.");
            }

            localsteps.noGraphOverride = false;
            // graphInput: the asymptote tokens, the equation input, then each point as an
            // "_"-separated token with spaces removed.
            localsteps.graphInput = asymp + localsteps.getGraphInput(OrigEquation) + "_" + pointsString.Replace("),(", ")_(").Replace(" ", "");

            return localsteps;
        }
    }
}
