/*
 * Builds step-by-step explanations for graphing an equation: square-root graphs, conic sections,
 * cubic graphs around their inflection point, and increasing or decreasing intervals. Each routine
 * gathers StepHolder objects from other operators (FunctionOper, EquationOper, ConicOper,
 * PolyOper, PointListOper) by merging them. It then sets graphInput, which is either the plain
 * equation graph input or a "StartWindow:centerX,centerY,halfWidth,equation:EndWindow" header
 * followed by "_"-separated points. The methods share CEqTxt and ProbInfo, and SetGraphInfoToGraph
 * can replace CEqTxt, so any call made after it sees the re-solved equation. FindPointsToGraph and
 * FindNextInteger choose the integer x values that the cubic graph samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Equations;
using Solver.Core;
using Solver.Equations.Systems;
using Solver.Points;
using System.Collections.ObjectModel;
using Solver.Solver2;
using Solver.Solver2.Explanations;

namespace Solver
{
    partial class EquationOper : EquationOperCore
    {
        /// <summary>
        /// Finds the domain of the radical in its own variable and, with x and y swapped, in the
        /// other. A domain that is a union of intervals is sampled per interval and the method
        /// returns early. Otherwise it finds one end point (half-open domain) or two (closed
        /// domain), samples points near the end point by evaluating newStr, and sets a window
        /// around them. isFunction chooses between the "f(x)=" form and the given start prefix,
        /// showTableFormat picks a table or a raw point list for the last step, and tanPoint can
        /// widen the window.
        /// </summary>
        private StepHolder GraphSqrt(bool isFunction, CompoundPolyStr rightSide, string start, EquationStr originalEq, string newStr, bool showTableFormat, PointStr tanPoint = null)
        {
            //Things can be merged into here to be added to the returned steps
            StepHolder toReturn = new StepHolder();
            //Things can be merged into here to be used to get the desired step but they won't get added to the returned steps
            StepHolder localsteps = new StepHolder();
            // Holds the domain worked out with x and y swapped. It is read when the radical is in
            // y and when a closed domain's bounds are needed.
            StepHolder swappedDomain = new StepHolder();
            //Used to add points to the graph
            string toGraph = "";
            // Filled later with the y coordinate of the radical end point, or left empty when the
            // domain has no single least value.
            string endPointY = "";

            // A function input is wrapped as f(x)=... so that FunctionOper can compute its domain.
            if (isFunction)
            {
                localsteps.merge(new FunctionOper("f(x)=" + rightSide.str, ProbInfo).domain());
                // Turning every y into x lets a radical in y have its domain computed by the same
                // x-based routine.
                swappedDomain.merge(new FunctionOper("f(x)=" + rightSide.str.Replace("y", "x"), ProbInfo).domain());
            }
            else
            {
                // In the equation form, start supplies the left side and "=", and the domain is
                // taken for Var.
                localsteps.merge(new EquationOper(start + rightSide.str, ProbInfo, Var).Domain(false));
                // The swapped copy exchanges x for y on the left and y for x on the right, then
                // takes the domain in y.
                swappedDomain.merge(new EquationOper(start.Replace("x", "y") + rightSide.str.Replace("y", "x"), ProbInfo, "y").Domain(false));
            }
            // varUnderRad stays empty when no term has a radical, and isNegUnderRad, once set, is
            // never cleared.
            string varUnderRad = "";
            bool isNegUnderRad = false;
            // Every term is scanned, so when several terms hold radicals the last matching one
            // sets varUnderRad.
            foreach (CompoundExprStr expr in rightSide.getExprAll())
            {
                if (expr.hasRadical)
                {
                    // Only x and y are recognized. A negated variable under the radical flips the
                    // side on which sample values are taken later.
                    if (expr.getVarNoConstants(0) == "x")
                    {
                        varUnderRad = "x";
                        if (expr.str.Contains("-x"))
                        {
                            isNegUnderRad = true;
                        }
                    }
                    else if (expr.getVarNoConstants(0) == "y")
                    {
                        varUnderRad = "y";
                        if (expr.str.Contains("-y"))
                        {
                            isNegUnderRad = true;
                        }
                    }
                }
            }
            // Wraps the domain steps under one explanatory heading. The heading is the reason this
            // step is shown.
            localsteps.CreateMoreSteps("Find the domain for #" + originalEq.str + "# so that a list of #" + varUnderRad + "# values can be picked to find a list of points, which will help graphing the radical.");
            // The "<Z>U<z>" marker in the domain's last line means a union of intervals. Each
            // piece is sampled on its own and no end points are computed.
            if (localsteps.last.Contains("<Z>U<z>"))
            {
                Dictionary<string, StepHolder> points = new Dictionary<string, StepHolder>();
                // The text before the first "<N>" holds the interval list, and union markers
                // become '?' so each interval splits out as one item.
                string holding = localsteps.last.Replace("<N>", "!").Split('!')[0].Replace("<Z>U<z>", "?");
                foreach (string item in holding.Split('?'))
                {
                    IntervalStr tempInterval = new IntervalStr(item);
                    // An interval open to minus infinity is sampled on the 10 units below its
                    // right bound. For a right bound of 2 that means FindPoints over -8 to 2, and
                    // any other interval is sampled on the 10 units above its left bound.
                    if (tempInterval.leftBound.Contains("INFINITY"))
                    {
                        PointStr tempPoint = FindCenterPoint(CEqTxt, tempInterval.rightBound);
                        double tempBound = new ExprStr(tempInterval.rightBound).toDecimal();
                        foreach (KeyValuePair<string, StepHolder> point in PickBestPoints(FindPoints(CEqTxt, tempBound - 10, tempBound), 3, tempPoint))
                        {
                            // Dictionary.Add throws if two intervals yield the same point text.
                            points.Add(point.Key, point.Value);
                        }
                    }
                    else
                    {
                        PointStr tempPoint = FindCenterPoint(CEqTxt, tempInterval.leftBound);
                        double tempBound = new ExprStr(tempInterval.leftBound).toDecimal();
                        foreach (KeyValuePair<string, StepHolder> point in PickBestPoints(FindPoints(CEqTxt, tempBound, tempBound + 10), 3, tempPoint))
                        {
                            points.Add(point.Key, point.Value);
                        }
                    }
                }
                // Each point is shown as a substitution step and also added, in decimal form, to
                // the comma-separated graph list.
                foreach (string point in points.Keys)
                {
                    PointStr curpoint = new PointStr(point);
                    double x = Convert.ToDouble(curpoint.X.toDecimalStr());
                    double y = Convert.ToDouble(curpoint.Y.toDecimalStr());
                    // Going through double and then decimal.Parse with NumberStyles.Any accepts
                    // exponent strings that Convert.ToString may produce. The decimal's ToString
                    // then writes them in positional form.
                    String temp = "(" + decimal.Parse(Convert.ToString(x), System.Globalization.NumberStyles.Any) + "," + decimal.Parse(Convert.ToString(y), System.Globalization.NumberStyles.Any) + ")";
                    toGraph += temp + ",";
                    toReturn.merge(points[point], "Find the #y# value at #x=" + new PointStr(point).X.str + "#.");
                }
                // Drops the comma left after the last point.
                toGraph = toGraph.TrimEnd(',');
                toReturn.add(toGraph, "List the points to graph.", "", "", false, false, false, false, "", 1);
                String tableFromat = new PointListOper(toGraph, ProbInfo).ChangeToXyTable();
                toReturn.add(tableFromat, "Select a few points to graph.", "", "", false, false, false, false, "", 1);
                toReturn.noGraphOverride = false;
                toReturn.graphInput = toReturn.getGraphInput(OrigEquation);
                // Plotted points follow the equation input with "_" between them, so "(1,2),(3,4)"
                // becomes "(1,2)_(3,4)".
                toReturn.graphInput += "_" + toGraph.Replace("),(", ")_(").Replace(" ", "");
                return toReturn;
            }
            // endPointX is the end point's x, endPoints is the text of one or two end points, and
            // upperXBound is set only for a closed domain in x.
            string endPointX = "";
            string endPoints = "";
            string upperXBound = "";
            StepHolder tempendpoint = new StepHolder();
            // For a radical in x, the x domain steps are shown. The end point's x is the right
            // side of the second '|'-separated part of the domain's last line, with the <z> and
            // <n> markers removed.
            if (varUnderRad == "x")
            {
                toReturn.merge(localsteps);
                //Getting the next to left-most x value from the domain to put into the radical expression to find the radical expression endpoint
                endPointX = new EquationStr(localsteps.last.Split('|')[1].Replace("<z>", "").Replace("<n>", "")).RightSide.str;
                //Finding the y value
                tempendpoint.merge(new FunctionOper(newStr, ProbInfo).Evaluate(endPointX));
                // The y coordinate is the right side of the evaluated result at that least domain
                // value.
                endPointY = tempendpoint.rightSide();
                tempendpoint.CreateMoreSteps("To find the radical expression end point, substitute the #x# value #" + endPointX + "#, which is the least value in the domain, into #" + newStr + "# to get #y=" + tempendpoint.rightSide() + "#.");
            }
            else
            {
                //Add the steps for finding domain in terms of y
                toReturn.add(swappedDomain.last.Replace("x", "y"), "The domain in term of #y# are all the #y# values that don't make under the radical less than #0#.", "", "", false, false, false, false, "", 1);

                //Getting the y value from the domain in terms of y
                endPointY = new EquationStr(swappedDomain.last.Split('|')[1].Replace("<z>", "").Replace("<n>", "")).RightSide.str;

                //Finding the x value
                tempendpoint.merge(new FunctionOper(newStr.Replace("x", "y"), ProbInfo).Evaluate(endPointY));
                // For a radical in y, the swapped expression is evaluated at the least y value,
                // and its result is the end point's x.
                endPointX = tempendpoint.rightSide();
                tempendpoint.CreateMoreSteps("To find the radical expression end point, substitute the #y# value #" + endPointY + "#, which is the least value in the domain, into #" + newStr.Replace("x", "y") + "# to get #x=f(y)=" + endPointX + "#.");
            }
            double x1 = 0;
            double y1 = 0;
            bool tempend = false;
            // An empty coordinate means the domain did not give a single least value, so it is
            // treated as closed with two end points. In this case x1 and y1 hold the lower and
            // upper sampling bounds, not a point.
            if ((endPointX == "") || (endPointY == ""))
            {
                // tempend records that two end points exist. It changes the step size, the
                // sampling range and the wording of the last step.
                tempend = true;
                tempendpoint = new StepHolder();
                if (varUnderRad == "x")
                {
                    // The first interval (text before the first "<N>") of the swapped domain gives
                    // the lower x bound. That bound is evaluated with newStr to get the first end
                    // point.
                    endPointX = new IntervalStr(swappedDomain.last.Replace("<n>", "").Replace("<N>", "?").Split('?')[0]).leftBound;
                    tempendpoint.merge(new FunctionOper(newStr, ProbInfo).Evaluate(endPointX));
                    endPoints = "(" + endPointX.TrimStart('+') + "," + tempendpoint.rightSide() + ")";
                    x1 = new ExprStr(endPointX).toDecimal();

                    // The same interval's right bound gives the second end point. upperXBound is
                    // kept so the y-branch loop can compare sample x values with it.
                    upperXBound = new IntervalStr(swappedDomain.last.Replace("<n>", "").Replace("<N>", "?").Split('?')[0]).rightBound;
                    tempendpoint.merge(new FunctionOper(newStr, ProbInfo).Evaluate(upperXBound));
                    endPoints = endPoints + ",(" + upperXBound.TrimStart('+') + "," + tempendpoint.rightSide() + ")";
                    // y1 is the upper x bound here and serves as the loop limit for sampling.
                    y1 = new ExprStr(upperXBound).toDecimal();
                    toReturn.merge(tempendpoint, "To find the end points, substitute the bounds of the #x# values from the domain into #" + newStr + "#.");
                }
                else
                {
                    // For a radical in y, the interval after the first "<N>" gives the y bounds.
                    // Each bound is evaluated with the swapped expression to get x.
                    endPointY = new IntervalStr(swappedDomain.last.Replace("<n>", "").Replace("<N>", "?").Split('?')[1]).leftBound;
                    tempendpoint.merge(new FunctionOper(newStr.Replace("x", "y"), ProbInfo).Evaluate(endPointY));
                    endPoints = "(" + tempendpoint.rightSide() + "," + endPointY + ")";
                    // Sampling starts one above the lower y bound because that bound is already an
                    // end point.
                    x1 = new ExprStr(endPointY).toDecimal() + 1;

                    endPointY = new IntervalStr(swappedDomain.last.Replace("<n>", "").Replace("<N>", "?").Split('?')[1]).rightBound;
                    tempendpoint.merge(new FunctionOper(newStr.Replace("x", "y"), ProbInfo).Evaluate(endPointY));
                    endPoints = endPoints + ",(" + tempendpoint.rightSide() + "," + endPointY + ")";
                    y1 = new ExprStr(endPointY).toDecimal();
                    toReturn.merge(tempendpoint, "To find the end points, substitute the bounds of the #y# values from the domain into #" + newStr.Replace("x", "y") + "#.");
                }
                // Both end points are listed in one step.
                toReturn.add(endPoints, "The end points are #" + endPoints + "#.", "", "", false, false, false, false, "", 1);
            }
            else
            {
                // One end point: its substitution steps are kept, and the point is shown with
                // leading '+' signs trimmed.
                toReturn.merge(tempendpoint);
                endPoints = "(" + endPointX.TrimStart('+') + "," + endPointY.TrimStart('+') + ")";
                toReturn.add(endPoints, "The radical expression end point is #" + endPoints + "#.", "", "", false, false, false, false, "", 1);
                // After being shown, endPoints is rebuilt with x in decimal form, because this is
                // the text that starts the graph list.
                endPoints = "(" + new ExprStr(endPointX).toDecimalStr() + "," + endPointY.TrimStart('+') + ")";
            }

            //Picks a few x values in the domain to put into the original right side to find points closer to the radical expression end point
            string intro = "Select few #" + varUnderRad + "# values from the domain. It would be more useful to select the values so that they are next to the #" + varUnderRad + "# value of the radical expression end point.";
            // tempReturn gathers the sample-point steps. tempColMid and tempMidAvg end up as the
            // window center's x and y, and xMax and yMax as the farthest sampled extent.
            StepHolder tempReturn = new StepHolder();
            double tempColMid = 0;
            double tempMidAvg = 0;
            double yMax = 0;
            double xMax = 0;
            if (varUnderRad == "x")
            {
                // A half-open domain steps by 1. A closed domain steps by the truncated range
                // divided by 5, so bounds 0 and 12 give (int)12 / 5 = 2, and a range under 5 gives
                // 0.
                int step = 1;
                if (!tempend)
                {
                    if (!isNegUnderRad)
                    {
                        // Sampling runs from the rounded end point up to three units past it. An
                        // end point of 1.5 gives x1 = 2 and y1 = Math.Round(4.5) = 5, so x is 2, 3
                        // and 4.
                        x1 = Math.Round(new ExprStr(endPointX).toDecimal(), MidpointRounding.AwayFromZero);
                        y1 = Math.Round(new ExprStr(endPointX).toDecimal() + 3, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // A negated radical starts the range two units below the end point
                        // instead.
                        x1 = Math.Round(new ExprStr(endPointX).toDecimal() - 2, MidpointRounding.AwayFromZero);
                        y1 = Math.Round(new ExprStr(endPointX).toDecimal() + 3, MidpointRounding.AwayFromZero);
                    }
                }
                else
                {
                    step = (int)(y1 - x1) / 5;
                }
                // A zero step would never advance the loop, so sampling is skipped.
                if (!(new ExprStr(step.ToString()).isZero()))
                {
                    for (double xVal = x1; xVal < y1; xVal += step)
                    {
                        // The end point is already in endPoints and is left out here so it is not
                        // listed twice.
                        if (xVal != new ExprStr(endPointX).toDecimal())
                        {
                            StepHolder templs = new StepHolder();
                            templs.merge(new FunctionOper(newStr, ProbInfo).Evaluate(xVal.ToString()));
                            // Results with no solution or containing "i" (imaginary) are not
                            // plotted.
                            if (!templs.noSolution && !templs.rightSide().Contains("i"))
                            {
                                // Sampled y values are rounded to two places in the graph list.
                                toGraph += "(" + xVal + "," + Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2) + "),";
                                templs.CreateMoreSteps("Substitute the #x# value #" + xVal + "# into #" + newStr + "# to get #y=" + templs.rightSide() + "#. In this case, the point is #(" + xVal + ", " + templs.rightSide() + ")#.");
                                tempReturn.startPoly = ("y=");
                                tempReturn.merge(templs);
                                // The y at the first and last sampled x are summed and later
                                // halved to give the window center's y. The last one also becomes
                                // yMax.
                                if (xVal == x1)
                                {
                                    tempMidAvg = Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2);
                                }
                                else if (xVal + step >= y1)
                                {
                                    tempMidAvg += Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2);
                                    yMax = Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2);
                                }
                            }
                        }
                    }
                }
                // The window center's x is the midpoint of the sampling range. For x1 = 2 and y1 =
                // 5 it is 3.5, with xMax = 5.
                xMax = y1;
                tempColMid = (x1 + y1) / 2;
                tempMidAvg = tempMidAvg / 2;
            }
            else if (varUnderRad == "y")
            {
                // With y under the radical, y runs from the end point up three units, or from two
                // units below it up to it when negated. These values are not rounded.
                if (!tempend)
                {
                    if (!isNegUnderRad)
                    {
                        x1 = new ExprStr(endPointY).toDecimal();
                        y1 = new ExprStr(endPointY).toDecimal() + 3;
                    }
                    else
                    {
                        x1 = new ExprStr(endPointY).toDecimal() - 2;
                        y1 = new ExprStr(endPointY).toDecimal();
                    }
                }
                //Finding the points in the range to put into the original radical expression
                for (double yVal = x1; yVal < y1; yVal++)
                {
                    // upperXBound is only set in the closed-domain x branch; here it is converted
                    // for comparison alongside endPointX.
                    if (yVal != new ExprStr(endPointX).toDecimal() && yVal != new ExprStr(upperXBound).toDecimal())
                    {
                        // Each y is put into the swapped expression to get x, which is rounded to
                        // two places.
                        StepHolder templs = new StepHolder();
                        templs.merge(new FunctionOper(newStr.Replace("x", "y"), ProbInfo).Evaluate(yVal.ToString()));
                        if (!templs.noSolution)
                        {
                            string xVal = Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2).ToString();
                            // A point matching an end point already in endPoints is skipped, so it
                            // is not listed twice.
                            if (!(((xVal == endPointX) || (xVal == upperXBound)) && (yVal.ToString() == endPointY)))
                            {
                                toGraph += "(" + xVal + "," + yVal + "),";
                                templs.CreateMoreSteps("Substitute the #y# value #" + yVal + "# into #" + rightSide.str + "# to get #x=" + xVal + "#. In this case, the point is #(" + xVal + "," + yVal + ")#.");
                                tempReturn.startPoly = ("y=");
                                tempReturn.merge(templs);
                                // Same averaging as the x branch, but on x, giving the window
                                // center's x. The last sample's x becomes xMax.
                                if (yVal == x1)
                                {
                                    tempColMid = Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2);
                                }
                                else if (yVal + 1 >= y1)
                                {
                                    tempColMid += Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2);
                                    xMax = Math.Round(new ExprStr(templs.rightSide()).toDecimal(), 2);
                                }
                            }
                        }
                    }
                }
                // yMax is the top of the y range, and the center's y is its midpoint.
                yMax = y1;
                tempMidAvg = (x1 + y1) / 2;
                tempColMid = tempColMid / 2;
            }
            // End points always come first in the graph list, ahead of the sampled points.
            toGraph = endPoints + "," + toGraph.TrimEnd(',');
            string tableFormat = new PointListOper(toGraph.TrimEnd(','), ProbInfo).ChangeToXyTable();
            tempReturn.startPoly = "";
            tempReturn.add(tableFormat, "The square root can be graphed using the points around the vertex #" + toGraph + "#", "", "", false, false, false, false, "", 1);
            // The sample-point steps are only attached, under the intro text, when PointListOper
            // produced a table.
            if (tableFormat != "")
            {
                toReturn.merge(tempReturn, intro);
            }
            toReturn.startPoly = "";
            // The last step shows a table or the raw list depending on showTableFormat. The
            // wording is plural when there are two end points.
            toReturn.add(showTableFormat ? tableFormat : toGraph, "The radical expression can be graphed using the end " + (tempend ? "points" : "point") + " and the selected points around it.", "", "", false, false, false, false, "", 1);
            toReturn.noGraphOverride = false;
            //Getting the right and left windows of the graph (added to merge for tan line)
            if (tanPoint != null)
            {
                // The tangent point widens the extent on whichever side of the center xMax or yMax
                // lies, taking the farther of the two.
                xMax = xMax > tempColMid ? Math.Max(xMax, tanPoint.X.toDecimal()) : Math.Min(xMax, tanPoint.X.toDecimal());
                yMax = yMax > tempMidAvg ? Math.Max(yMax, tanPoint.Y.toDecimal()) : Math.Min(yMax, tanPoint.Y.toDecimal());
            }
            // The half-width is the larger distance from the center along x or y, then increased
            // by half. A center of (3.5, 1.2) with xMax 5 and yMax 2 gives max(1.5, 0.8) = 1.5,
            // then 2.25.
            string viewWindow = Math.Max(Math.Abs(xMax - tempColMid), Math.Abs(yMax - tempMidAvg)).ToString();
            string viewWindowRed = new PolyOper(viewWindow + "+(" + viewWindow + "/2)", ProbInfo).simplify(false).toExprStr().toDecimalStr();

            // The window header uses the center, the enlarged half-width and CEqTxt, followed by
            // the "_"-separated points.
            toReturn.graphInput = "StartWindow:" + tempColMid + "," + tempMidAvg + "," + viewWindowRed + "," + CEqTxt.str + ":EndWindow_" + toGraph.TrimEnd(',').Replace("),(", ")_(");
            return toReturn;
        }
        /// <summary>
        /// Runs ConicOper's setup, then reads the center and one size value from the
        /// "&lt;N&gt;"-separated lines of the last step, each written as "label: value". It uses
        /// them to set a window that replaces the graph header.
        /// </summary>
        private StepHolder GraphConic()
        {
            StepHolder toReturn = new StepHolder();
            StepHolder tempreturn = new StepHolder();
            tempreturn.merge(new ConicOper(CEqTxt.str, ProbInfo).SetupConic());
            tempreturn.CreateMoreSteps("Find the properties of the conic section #" + CEqTxt.str + "#.");
            toReturn.merge(tempreturn);
            ConicStr con = new ConicStr(CEqTxt.str);
            // last[0] holds the center line and last[1] the radius, vertex or point line used for
            // the size, depending on the conic type.
            string[] last = toReturn.last.Replace("<N>", "?").Replace("<n>", "").Split('?');
            string[] gone = toReturn.graphInput.Split('_');
            string extra = "";
            int count = 0;
            // The first "_" segment of the existing graph input is dropped and every later segment
            // is kept in extra. Those segments are re-attached after the new window header.
            foreach (string item in gone)
            {
                if (count != 0)
                {
                    extra += "_" + item;
                }
                count++;
            }
            // A conic that is none of circle, hyperbola or ellipse keeps the graph input from
            // SetupConic unchanged.
            if (con.IsCircle)
            {
                toReturn.graphMethod = "circle";
                PointStr tempcenter = new PointStr(last[0].Split(':')[1].Replace(" ", ""));
                // Circle: the window half-width is 4/3 of the radius, so a radius of 3 gives 4.
                string tempradius = new ExprStr(last[1].Split(':')[1].Replace(" ", "")).toDecimalStr();
                string viewWindow = new PolyOper(tempradius + "+(" + tempradius + "/3)", ProbInfo).simplify(false).toExprStr().toDecimalStr();
                toReturn.graphInput = "StartWindow:" + tempcenter.X.toDecimalStr() + "," + tempcenter.Y.toDecimalStr() + "," + viewWindow + "," + CEqTxt.str + ":EndWindow" + extra;
            }
            else if (con.IsHyper)
            {
                toReturn.graphMethod = "hyperbola";
                PointStr tempcenter = new PointStr(last[0].Split(':')[1].Replace(" ", ""));
                // The hyperbola's second line holds several points, so the text is cut at the
                // first "),(" and ")" is restored to parse only the first one.
                PointStr temppoint1 = new PointStr(last[1].Split(':')[1].Replace(" ", "").Replace("),(", "?").Split('?')[0] + ")");
                string tempmax = Math.Max(Math.Abs(tempcenter.X.toDecimal() - temppoint1.X.toDecimal()), Math.Abs(tempcenter.Y.toDecimal() - temppoint1.Y.toDecimal())).ToString();
                // A hyperbola's window is five times the larger x or y distance from the center to
                // that point, leaving room for its branches.
                string viewWindow = new PolyOper("5" + "*" + tempmax, ProbInfo).simplify(false).toExprStr().toDecimalStr();
                toReturn.graphInput = "StartWindow:" + tempcenter.X.toDecimalStr() + "," + tempcenter.Y.toDecimalStr() + "," + viewWindow + "," + CEqTxt.str + ":EndWindow" + extra;
            }
            else if (con.IsEllipse)
            {
                toReturn.graphMethod = "ellipse";
                PointStr tempcenter = new PointStr(last[0].Split(':')[1].Replace(" ", ""));
                PointStr temppoint1 = new PointStr(last[1].Split(':')[1].Replace(" ", ""));
                // Ellipse: the half-width is 4/3 of the larger x or y offset between the center
                // and the point from the second line.
                string tempmax = Math.Max(Math.Abs(tempcenter.X.toDecimal() - temppoint1.X.toDecimal()), Math.Abs(tempcenter.Y.toDecimal() - temppoint1.Y.toDecimal())).ToString();
                string viewWindow = new PolyOper(tempmax + "+(" + tempmax + "/3)", ProbInfo).simplify(false).toExprStr().toDecimalStr();
                toReturn.graphInput = "StartWindow:" + tempcenter.X.toDecimalStr() + "," + tempcenter.Y.toDecimalStr() + "," + viewWindow + "," + CEqTxt.str + ":EndWindow" + extra;
            }
            return toReturn;

        }
        /// <summary>
        /// Delegates to the three-argument overload with false and true, passing on the tangent
        /// point.
        /// </summary>
        public StepHolder Graph(PointStr tanPoint = null)
        {
            StepHolder toReturn = new StepHolder();
            toReturn.merge(Graph(false, true, tanPoint));
            return toReturn;
        }
        /// <summary>
        /// Solves the equation and writes it with f(x). It then lists each increasing or decreasing
        /// interval from FunctionOper as an explanation line, with the reason after " since " cut
        /// off.
        /// </summary>
        public StepHolder IncreasingDecreasing()
        {
            StepHolder toReturn = new StepHolder();
            toReturn.merge(Solve());
            string cur = CEqTxt.str;
            // The solved form is used when Solve produced one; otherwise the current equation text
            // is used.
            if (toReturn.last != "")
            {
                cur = toReturn.last;
            }
            // Every y becomes f(x). The "<N>" separators become '?' so each interval line can be
            // split out.
            string tempreturn = new FunctionOper((cur.Replace("y", "f(x)")), ProbInfo).increasingDecreasingFuncs(true).last.Replace("<n>", "").Replace("<N>", "?");

            ProbStep tempReturnPS = new ProbStep();
            tempReturnPS.Add(new Explanation("Graph the equation in order to determine the intervals over which it is increasing or decreasing."));
            foreach (string item in tempreturn.Split('?'))
            {
                // Only the text before " since " is kept, so the line states the interval without
                // its justification.
                tempReturnPS.Add(new Explanation("{0}", item.Replace(" since ", "?").Split('?')[0]));
            }
            toReturn.Add(tempReturnPS);
            toReturn.graphInput = toReturn.getGraphInput(cur);
            return toReturn;
        }
        /// <summary>
        /// This method graphs cubic equations and finds the inflection point along with a few other points around it
        /// </summary>
        /// <param name="originalEq">This is the original equation</param>
        /// <param name="tanPoint">Point to graph that will be contained in the window</param>
        /// <returns>A collection of created steps</returns>
        public StepHolder GraphCubic(EquationStr originalEq, PointStr tanPoint = null)
        {
            StepHolder toReturn = new StepHolder();
            // Only equations cubic in x get the inflection-point treatment. Anything else just
            // gets the plain graph input.
            if (CEqTxt.isCubic("x"))
            {
                toReturn.merge(Solve());

                //Step 2 Setting second derivative to zero and solving for x
                StepHolder tempSecDer = NthDerivative(2);
                toReturn.merge(tempSecDer, "Find the second derivative.");
                // When the second derivative has no right side, the current equation text itself
                // is set to zero.
                string tempNewEq = tempSecDer.rightSide() == "" ? CEqTxt.str + "=0" : tempSecDer.rightSide() + "=0";
                StepHolder tempsh1x = new EquationOper(tempNewEq, ProbInfo, "x").Solve();
                toReturn.add(tempNewEq, "Set the second derivative #" + tempSecDer.lastOrOriginal(CEqTxt.str) + "# equal to zero.", "", "", false, false, false, false, "", 1);
                toReturn.merge(tempsh1x, "Solve #" + tempNewEq + "# to find the inflection point #x# coordinate.");
                // The first solution's right side is taken as the inflection point's x.
                string xPartIP = tempsh1x.rightSide();

                //Getting the y value at the inflection point
                if (!originalEq.isEquation)
                {
                    // An expression is turned into "y=..." so it can be evaluated as a formula.
                    originalEq = new EquationStr("y=" + originalEq);
                }
                // The system "equation,x=value" is evaluated to get the inflection point's y.
                StepHolder tempsh2y = new EquationSystemOper(originalEq + ",x=" + xPartIP, ProbInfo).EvaluateFormula();
                toReturn.merge(tempsh2y, "Substitute #" + xPartIP + "# in #" + originalEq + "# to find the inflection point #y# coordinate.");
                string yPartIP = tempsh2y.rightSide();

                string thepoint = "(" + xPartIP + "," + yPartIP + ")";
                PointStr IP = new PointStr(thepoint);
                toReturn.add(thepoint, "The inflection point is #" + thepoint + "#.", "", "", false, false, false, false, "", 1);
                // For non-calculus problems the derivative steps are discarded. The inflection
                // point is still used to center the points and the window.
                if (!ProbInfo.pName.isCalculus)
                {
                    toReturn = new StepHolder();
                }
                StepHolder fBehav = FuncBehavior();
                toReturn.merge(fBehav, "Find the behavior of #" + CEqTxt.str + "#.");

                //Step 5 Getting five points, sorting them, and graphing
                StepHolder pointsForGraph = new StepHolder();
                string toGraph = "";
                Dictionary<string, StepHolder> tempPointHolder = new Dictionary<string, StepHolder>();
                //2 is subtracted from and added to the IP x value to get two numbers around it
                double pointDown = new ExprStr(xPartIP).toDecimal() - 2;
                double pointUp = new ExprStr(xPartIP).toDecimal() + 2;
                tempPointHolder = FindPointsToGraph(CEqTxt, pointDown, pointUp, 5, false);

                Collection<string> parts = new Collection<string>();
                // In calculus problems the inflection point goes into parts first, so it is not
                // repeated and counts toward the limit of five.
                if (ProbInfo.pName.isCalculus)
                {
                    parts.Add(thepoint.Replace("+", ""));
                }
                // largestX and largestY track the largest x and y among the kept points, and they
                // later set the window half-width around the inflection point.
                double largestX = Double.MinValue;
                double largestY = Double.MinValue;
                foreach (string item in tempPointHolder.Keys)
                {
                    // parts caps the list at five points. With the inflection point included, only
                    // four sampled points are kept.
                    if (!(parts.Contains(item)) && parts.Count < 5)
                    {
                        parts.Add(item);
                        toGraph += item + ",";
                        toReturn.merge(tempPointHolder[item], "Find the point at #x=" + new PointStr(item).X.str + "#.");
                        if (new PointStr(item).X.toDecimal() > largestX)
                        {
                            largestX = new PointStr(item).X.toDecimal();
                        }
                        if (new PointStr(item).Y.toDecimal() > largestY)
                        {
                            largestY = new PointStr(item).Y.toDecimal();
                        }
                    }
                }

                if (ProbInfo.pName.isCalculus)
                {
                    // The calculus list ends with the inflection point. The non-calculus list
                    // omits it.
                    toGraph = toGraph.TrimEnd(',') + "," + thepoint;
                }
                else
                {
                    toGraph = toGraph.TrimEnd(',');
                }

                String tableFormat = new PointListOper(toGraph, ProbInfo).ChangeToXyTable();
                pointsForGraph.startPoly = "";
                if (ProbInfo.pName.isCalculus)
                {
                    pointsForGraph.add(tableFormat, "The cubic function can be graphed using the points around the inflection point.", "", "", false, false, false, false, "", 1);
                    toReturn.merge(pointsForGraph, "Find points around the inflection point.");
                    ProbStep toReturnPS = new ProbStep();
                    toReturnPS.Add(new Explanation("The cubic function can be graphed using the function behavior and the points around the inflection point."));
                    // The behavior step's lines after its first (heading) line are copied into the
                    // summary step, followed by the point table.
                    foreach (ExplanationLine item in fBehav.Last<ProbStep>().GetRange(1, fBehav.Last<ProbStep>().Count - 1))
                    {
                        toReturnPS.Add(item as Explanation);
                    }
                    toReturnPS.Add(new Explanation("{0}", tableFormat));
                    toReturn.Add(toReturnPS);
                }
                else if (parts.Count() > 1)
                {
                    pointsForGraph.add(tableFormat, "The cubic function can be graphed using the function behavior and the points.", "", "", false, false, false, false, "", 1);
                    toReturn.merge(pointsForGraph, "Select a few points to graph.");
                    ProbStep toReturnPS = new ProbStep();
                    toReturnPS.Add(new Explanation("The cubic function can be graphed using the function behavior and the selected points."));
                    foreach (ExplanationLine item in fBehav.Last<ProbStep>().GetRange(1, fBehav.Last<ProbStep>().Count - 1))
                    {
                        toReturnPS.Add(item as Explanation);
                    }
                    toReturnPS.Add(new Explanation("{0}", tableFormat));
                    toReturn.Add(toReturnPS);
                }
                //Graph the input here
                if (tanPoint != null)
                {
                    // The tangent point replaces the largest x or y when it lies farther from the
                    // inflection point, so it stays inside the window.
                    if (Math.Abs(IP.X.toDecimal() - tanPoint.X.toDecimal()) > Math.Abs(IP.X.toDecimal() - largestX))
                    {
                        largestX = tanPoint.X.toDecimal();
                    }
                    if (Math.Abs(IP.Y.toDecimal() - tanPoint.Y.toDecimal()) > Math.Abs(IP.Y.toDecimal() - largestY))
                    {
                        largestY = tanPoint.Y.toDecimal();
                    }
                }

                // The half-width is 4/3 of the larger x or y distance from the inflection point.
                // For an inflection point at (0,0) with largest x 2 and largest y 8 this gives
                // 8*(4/3), about 10.67.
                string viewWidths = new PolyOper(Math.Max(Math.Abs(largestX - IP.X.toDecimal()), Math.Abs(largestY - IP.Y.toDecimal())) + "*(4/3)", ProbInfo).simplify(false).toExprStr().toDecimalStr();
                // The window and point list are used only when more than one point was found;
                // otherwise the plain graph input is used.
                if (parts.Count() > 1)
                {
                    toReturn.graphInput = "StartWindow:" + IP.X.toDecimalStr() + "," + IP.Y.toDecimalStr() + "," + viewWidths + "," + toReturn.getGraphInput(originalEq.str) + ":EndWindow_" + toGraph.Replace("),(", ")_(");
                }
                else
                {
                    toReturn.graphInput = toReturn.getGraphInput(originalEq.str);
                }
            }
            else
            {
                toReturn.graphInput = toReturn.getGraphInput(originalEq.str);
            }
            return toReturn;
        }
        /// <summary>
        /// Prepares the equation forms that graphing routines evaluate. A non-function input is
        /// solved unless it is a vertex-form parabola with x on the right. When solving gives
        /// several branches, or turns a radical input into one without a radical, the original is
        /// solved for x instead. That x-solved form replaces CEqTxt, while the y result is kept in
        /// tempResult.
        /// </summary>
        internal SetGraphInfo SetGraphInfoToGraph(bool isFunction, EquationStr originalEq)
        {
            StepHolder solvedSteps = new StepHolder();
            StepHolder localsteps = new StepHolder();
            string tempResult = "";
            ConicStr con = new ConicStr(CEqTxt.str);
            if (!isFunction)
            {
                // A vertex-form parabola whose right side's first variable is x is left as it is.
                if ((!(con.IsParabola && CEqTxt.isVertexFormParabola() && CEqTxt.RightSide.getVar(0) == "x")))
                {
                    //Solve function once
                    solvedSteps.merge(Solve());
                    // A comma in the solved result means several branches, so the x-solved form
                    // replaces CEqTxt.
                    if (solvedSteps.lastOrOriginal(CEqTxt.str).Contains(",") || (originalEq.hasVarInRadical() && !new EquationStr(solvedSteps.lastOrOriginal(CEqTxt.str)).hasVarInRadical()))
                    {
                        localsteps.merge(new EquationOperCore(originalEq.str, ProbInfo, "x").Solve());
                        tempResult = solvedSteps.lastOrOriginal(CEqTxt.str);
                        CEqTxt = new EquationStr(localsteps.lastOrOriginal(originalEq.str));
                    }
                    else
                    {
                        solvedSteps.CreateMoreSteps("Solve for #y#.");
                        localsteps.merge(solvedSteps);
                    }
                }
            }
            // start is the prefix for domain equations: the left side of the current equation plus
            // "=", or "f(x)=" for functions.
            string start = "";
            if (!isFunction)
            {
                start = CEqTxt.LeftSide.str + "=";
            }
            else
            {
                start = "f(x)=";
            }
            CompoundPolyStr rightSide = CEqTxt.RightSide;

            string newStr = "";
            //newStr1 and newStr2 will only be used if the input is a conic that needs to split into two functions
            string newStr1 = "";
            string newStr2 = "";
            // Each branch becomes its own function. For a tempResult of "y=a,b", newStr1 is
            // "f(x)=a" and newStr2 is "f(x)=b".
            if (solvedSteps.lastOrOriginal(CEqTxt.str).Contains(","))
            {
                newStr1 = "f(x)=" + tempResult.Split(',')[0].Split('=')[1];
                newStr2 = "f(x)=" + tempResult.Split(',')[1];
            }
            else if ((CEqTxt.LeftSide.replaceFrontPlus() == Var && !CEqTxt.RightSide.hasVariableNoConst) || (CEqTxt.RightSide.replaceFrontPlus() == Var && !CEqTxt.LeftSide.hasVariableNoConst))
            {
                newStr = CEqTxt.str;
            }
            else
            {
                // Otherwise the right side is given an explicit-sign "+f(+x)=" left side.
                newStr = "+f(+x)=" + rightSide;
            }
            return new SetGraphInfo()
            {
                localsteps = localsteps,
                tempResult = tempResult,
                start = start,
                newStr = newStr,
                newStr1 = newStr1,
                newStr2 = newStr2,
                newCEqTxt = CEqTxt
            };
        }
        /// <summary>
        /// This method takes in a value and returns the next largest integer
        /// </summary>
        /// <param name="value">The value that is be given to find the next integer</param>
        /// <returns>The next largest integer</returns>
        public int FindNextInteger(double value)
        {
            // Values whose numerator is a decimal become Math.Round(value) + 1, and Math.Round
            // rounds halves to even. So 2.5 gives 2 + 1 = 3, and 3.5 gives 4 + 1 = 5. Non-decimal
            // values such as 3 are cast to int directly.
            int tempReturn = 0;
            if (new ExprStr(value.ToString()).numerator.valu.isDecimal())
            {
                double tempDouble = Math.Round(new ExprStr(value.ToString()).toDecimal(), 0) + 1 - value;
                tempReturn = (int)(value + tempDouble);
            }
            else
            {
                tempReturn = (int)(value);
            }
            return tempReturn;
        }
        /// <summary>
        /// This method finds a dictionary of points (x,y) to graph
        /// </summary>
        /// <param name="eq">Original Equation/Expression</param>
        /// <param name="min">Double that represents the minimum x value, this value will be conditionally changed</param>
        /// <param name="max">Double that represents the maximum x value, this value will be conditionally changed</param>
        /// <param name="numberOfPoints">Number of points that you want to find to graph (recommended 5)</param>
        /// <param name="goLeft">If true, the x values are walked from the maximum down to the minimum</param>
        /// <returns>Returns a dictionary where the key value is the point and the value is a stepholder carrying the steps how many steps it took to get there</returns>
        private System.Collections.Generic.Dictionary<string, StepHolder> FindPointsToGraph(EquationStr eq, double min, double max, int numberOfPoints, bool goLeft)
        {
            // Solve() runs on this operator's own equation. The function evaluated at each x is
            // built from the right side of lastOrOriginal on those steps, with eq's right side
            // passed as its argument.
            StepHolder solveEq = Solve();
            string updatedEq = "f(x)=" + new EquationStr(solveEq.lastOrOriginal(eq.RightSide.str)).RightSide.str;
            // Both bounds are turned into integers so that only whole-number x values are tried.
            int x1 = FindNextInteger(min);
            int x2 = FindNextInteger(max);
            System.Collections.Generic.Dictionary<string, StepHolder> tempReturn = new System.Collections.Generic.Dictionary<string, StepHolder>();
            System.Collections.Generic.Dictionary<string, StepHolder> nonIntPoints = new System.Collections.Generic.Dictionary<string, StepHolder>();

            // Walking right tries x from x1+1 up to and including x2. Walking left tries x from
            // x2-1 down to x1+1.
            if (!goLeft)
            {
                for (int i = x1 + 1; i <= x2; i++)
                {
                    StepHolder templs = new StepHolder();
                    templs.merge(new FunctionOper(updatedEq, ProbInfo).Evaluate(i.ToString()));
                    ExprStr tempPoly = new ExprStr(templs.rightSide());
                    string tempEq = "y=";
                    // Results without a decimal get an extra step showing their decimal value.
                    if (!tempPoly.hasDecimal())
                    {
                        templs.add(tempEq + tempPoly.toDecimalStr(), "Convert #" + tempPoly + "# to decimal.", "", "", false, false, false, false, "", 1);
                    }
                    // Undefined and no-solution results are skipped, and nothing more is collected
                    // once numberOfPoints points are held.
                    if ((templs.rightSide().ToLower() != "undefined") && !templs.noSolution && tempReturn.Count != numberOfPoints)
                    {
                        string xVal = templs.rightSide();
                        // A comma-separated result gives several y values for one x. Each
                        // non-decimal value becomes its own point, and decimal ones in such a list
                        // are dropped.
                        if (templs.rightSide().Contains(","))
                        {
                            foreach (string point in templs.rightSide().Split(','))
                            {
                                if (!(new ExprStr(point)).numerator.valu.isDecimal())
                                {
                                    xVal = new ExprStr(point).toDecimalStr();
                                    tempReturn.Add("(" + i + "," + xVal + ")", templs);
                                }
                            }
                        }
                        else if ((!(new ExprStr(xVal)).numerator.valu.isDecimal()) && (tempReturn.Count != numberOfPoints))
                        {
                            tempReturn.Add("(" + i + "," + new ExprStr(xVal).toDecimalStr() + ")", templs);

                        }
                        else
                        {
                            // Decimal results are held back in nonIntPoints and used only to fill
                            // any shortfall.
                            nonIntPoints.Add("(" + i + "," + new ExprStr(templs.rightSide()).toDecimalStr() + ")", templs);
                        }

                    }
                }
            }
            else
            {
                for (int i = x2 - 1; i > x1; i--)
                {
                    StepHolder templs = new StepHolder();
                    templs.merge(new FunctionOper(updatedEq, ProbInfo).Evaluate(i.ToString()));
                    if ((templs.rightSide().ToLower() != "undefined") && !templs.noSolution && tempReturn.Count != numberOfPoints)
                    {
                        string xVal = templs.rightSide();
                        if (templs.rightSide().Contains(","))
                        {
                            foreach (string point in templs.rightSide().Split(','))
                            {
                                if (!(new ExprStr(point)).numerator.valu.isDecimal())
                                {
                                    xVal = new ExprStr(point).toDecimalStr();
                                    ExprStr tempPoly = new ExprStr(templs.rightSide());
                                    // The conversion step reuses the left side of the last
                                    // evaluation step, where the right-walking branch uses "y=".
                                    string tempEq = new EquationStr(templs.last).LeftSide.str + "=";
                                    if (!tempPoly.hasDecimal())
                                    {
                                        templs.add(tempEq + tempPoly.toDecimalStr(), "Convert #" + tempPoly + "# to decimal.", "", "", false, false, false, false, "", 1);
                                    }
                                    tempReturn.Add("(" + i + "," + xVal + ")", templs);
                                }
                            }
                        }
                        else if ((!(new ExprStr(xVal)).numerator.valu.isDecimal()) && (tempReturn.Count != numberOfPoints))
                        {
                            ExprStr tempPoly = new ExprStr(templs.rightSide());
                            string tempEq = new EquationStr(templs.last).LeftSide.str + "=";
                            if (!tempPoly.hasDecimal())
                            {
                                templs.add(tempEq + tempPoly.toDecimalStr(), "Convert #" + tempPoly + "# to decimal.", "", "", false, false, false, false, "", 1);
                            }
                            tempReturn.Add("(" + i + "," + new ExprStr(xVal).toDecimalStr() + ")", templs);

                        }
                        else
                        {
                            ExprStr tempPoly = new ExprStr(templs.rightSide());
                            string tempEq = new EquationStr(templs.last).LeftSide.str + "=";
                            if (!tempPoly.hasDecimal())
                            {
                                templs.add(tempEq + tempPoly.toDecimalStr(), "Convert #" + tempPoly + "# to decimal.", "", "", false, false, false, false, "", 1);
                            }
                            nonIntPoints.Add("(" + i + "," + new ExprStr(templs.rightSide()).toDecimalStr() + ")", templs);
                        }

                    }
                }
            }
            // When short, held-back decimal points are added in the order they were found until
            // the count is reached.
            if (tempReturn.Count != numberOfPoints)
            {
                foreach (string key in nonIntPoints.Keys)
                {
                    if (tempReturn.Count != numberOfPoints)
                    {
                        tempReturn.Add(key, nonIntPoints[key]);
                    }
                }
                // Still short: the search is redone from scratch with both bounds widened by one.
                // It always walks right, and its result replaces everything found so far.
                if (tempReturn.Count < numberOfPoints)
                {
                    tempReturn = FindPointsToGraph(eq, x1 - 1, x2 + 1, numberOfPoints, false);
                }
            }
            return tempReturn;

        }
    }

}
