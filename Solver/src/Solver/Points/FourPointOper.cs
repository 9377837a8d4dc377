/*
 * Decides whether four points form a rectangle by comparing their six pairwise distances, and
 * builds worked step-by-step explanations from that test. RectangleSides does the core work. Each
 * of the other methods calls it again and then reads the text of its last step, either looking for
 * the "Not a rectangle" marker or splitting the length and width equations out of it. Area and
 * perimeter add a formula step and the solved equation after the rectangle steps, while
 * IsRectangle and IsSquare return only a yes or no. Nothing is cached, so each call recomputes all
 * six distances.
 */
using System;
using Solver.Input;
using Solver.Solver2.Explanations;

namespace Solver.Points
{
    internal class FourPointOper
    {
        /// <summary>
        /// Parsed form of the constructor string. The Point1..Point4 order fixes which distances
        /// are paired as opposites in the rectangle test.
        /// </summary>
        private readonly FourPointStr _cFourPointStr;
        private readonly ProblemInfo _cProbInfo;

        /// <summary>
        /// Parsing happens here, so a string with fewer than four points fails in the constructor
        /// rather than in the later calls.
        /// </summary>
        internal FourPointOper(string initStr, ProblemInfo probInfo)
        {
            _cFourPointStr = new FourPointStr(initStr);
            _cProbInfo = probInfo;
        }

        internal StepHolder RectangleSides()
        {
            StepHolder result = new StepHolder();
            #region checker dist p1 to p2 && p1 to p3 && p1 to p4 && p2 to p3 && p2 to p4 && p3 to p4
            StepHolder holdp1p2 = new StepHolder();
            // Each pair is joined as "p,q" and solved by LineSegmentOper, and its steps are
            // wrapped under a heading by CreateMoreSteps. The number is then read back from the
            // right side of the final equation, so a right side worth 5 becomes 5.0.
            holdp1p2.merge(new LineSegmentOper(_cFourPointStr.Point1.Str + "," + _cFourPointStr.Point2.Str, _cProbInfo).FindDistance(false));
            holdp1p2.CreateMoreSteps("Find the distance between #" + _cFourPointStr.Point1.Str + "# and #" + _cFourPointStr.Point2.Str + "#.");
            double P1P2Dist = Convert.ToDouble((new Equations.EquationStr(holdp1p2.last)).RightSide.toDecimalStr());
            StepHolder holdp1p3 = new StepHolder();
            holdp1p3.merge(new LineSegmentOper(_cFourPointStr.Point1.Str + "," + _cFourPointStr.Point3.Str, _cProbInfo).FindDistance(false));
            holdp1p3.CreateMoreSteps("Find the distance between #" + _cFourPointStr.Point1.Str + "# and #" + _cFourPointStr.Point3.Str + "#.");
            double P1P3Dist = Convert.ToDouble((new Equations.EquationStr(holdp1p3.last)).RightSide.toDecimalStr());
            StepHolder holdp1p4 = new StepHolder();
            holdp1p4.merge(new LineSegmentOper(_cFourPointStr.Point1.Str + "," + _cFourPointStr.Point4.Str, _cProbInfo).FindDistance(false));
            holdp1p4.CreateMoreSteps("Find the distance between #" + _cFourPointStr.Point1.Str + "# and #" + _cFourPointStr.Point4.Str + "#.");
            double P1P4Dist = Convert.ToDouble((new Equations.EquationStr(holdp1p4.last)).RightSide.toDecimalStr());
            StepHolder holdp2p3 = new StepHolder();
            holdp2p3.merge(new LineSegmentOper(_cFourPointStr.Point2.Str + "," + _cFourPointStr.Point3.Str, _cProbInfo).FindDistance(false));
            holdp2p3.CreateMoreSteps("Find the distance between #" + _cFourPointStr.Point2.Str + "# and #" + _cFourPointStr.Point3.Str + "#.");
            double P2P3Dist = Convert.ToDouble((new Equations.EquationStr(holdp2p3.last)).RightSide.toDecimalStr());
            StepHolder holdp2p4 = new StepHolder();
            holdp2p4.merge(new LineSegmentOper(_cFourPointStr.Point2.Str + "," + _cFourPointStr.Point4.Str, _cProbInfo).FindDistance(false));
            holdp2p4.CreateMoreSteps("Find the distance between #" + _cFourPointStr.Point2.Str + "# and #" + _cFourPointStr.Point4.Str + "#.");
            double P2P4Dist = Convert.ToDouble((new Equations.EquationStr(holdp2p4.last)).RightSide.toDecimalStr());
            StepHolder holdp3p4 = new StepHolder();
            holdp3p4.merge(new LineSegmentOper(_cFourPointStr.Point3.Str + "," + _cFourPointStr.Point4.Str, _cProbInfo).FindDistance(false));
            holdp3p4.CreateMoreSteps("Find the distance between #" + _cFourPointStr.Point3.Str + "# and #" + _cFourPointStr.Point4.Str + "#.");
            double P3P4Dist = Convert.ToDouble((new Equations.EquationStr(holdp3p4.last)).RightSide.toDecimalStr());
            #endregion
            #region checker for distance from (anyPoint) p1 p2 p3 p4 to any other p 
            // The distances are doubles parsed from decimal strings, so equality uses an absolute
            // tolerance of 0.001. For example, 5 and 5.0004 match, but 5 and 5.002 do not.
            bool p1p2TOp1p3 = Math.Abs(P1P2Dist - P1P3Dist) < 0.001;
            bool p1p2TOp1p4 = Math.Abs(P1P2Dist - P1P4Dist) < 0.001;
            bool p1p2TOp2p3 = Math.Abs(P1P2Dist - P2P3Dist) < 0.001;
            bool p1p2TOp2p4 = Math.Abs(P1P2Dist - P2P4Dist) < 0.001;
            bool p1p2TOp3p4 = Math.Abs(P1P2Dist - P3P4Dist) < 0.001;
            // Each distance from p1 must equal the distance between the other two points, so all
            // three pairs of opposite segments match. Distances from p2 and p3 to the fourth point
            // are only compared as partners of these, never among themselves alone.
            bool bigCheckp1p2 = p1p2TOp3p4;
            bool p1p3TOp1p4 = Math.Abs(P1P3Dist - P1P4Dist) < 0.001;
            bool p1p3TOp2p3 = Math.Abs(P1P3Dist - P2P3Dist) < 0.001;
            bool p1p3TOp2p4 = Math.Abs(P1P3Dist - P2P4Dist) < 0.001;
            bool p1p3TOp3p4 = Math.Abs(P1P3Dist - P3P4Dist) < 0.001;
            bool bigCheckp1p3 = p1p3TOp2p4;   
            bool p1p4TOp2p3 = Math.Abs(P1P4Dist - P2P3Dist) < 0.001;
            bool p1p4TOp2p4 = Math.Abs(P1P4Dist - P2P4Dist) < 0.001;
            bool p1p4TOp3p4 = Math.Abs(P1P4Dist - P3P4Dist) < 0.001;
            bool bigCheckp1p4 = p1p4TOp2p3;
            #endregion
            #region min and max vars
            // These are set only on the rectangle branch, where they become the l and w values
            // shown to the user.
            string smallerLength = "";
            string theOtherSmallerLength = "";
            #endregion
            // Showing the work i did above 
            #region steps
            ProbStep theExplanationAboutTheDistance = new ProbStep();
            // This step lists all six distances, using the final equation of each holder, in the
            // fixed order p1p2, p1p3, p1p4, p2p3, p3p4, p2p4. It is added to the result in both
            // outcomes.
            theExplanationAboutTheDistance.Add(
            new Explanation(
                "Every rectangle have three different pairs that have the same length. One pair contains the length ({0}), another pair contains the width ({1}), and the last pair contains the diagonal ({2}).",
                    "l", "w", "d"));
            theExplanationAboutTheDistance.Add(
                new Explanation(
                        "The distance between:")
                );
            theExplanationAboutTheDistance.Add(
                new Explanation(
                        "{0} and {1} is {2}", _cFourPointStr.Point1.Str, _cFourPointStr.Point2.Str, holdp1p2.last)
                );
            theExplanationAboutTheDistance.Add(
                new Explanation(
                        "{0} and {1} is {2}", _cFourPointStr.Point1.Str, _cFourPointStr.Point3.Str, holdp1p3.last)
                );
            theExplanationAboutTheDistance.Add(
                new Explanation(
                        "{0} and {1} is {2}", _cFourPointStr.Point1.Str, _cFourPointStr.Point4.Str, holdp1p4.last)
                );
            theExplanationAboutTheDistance.Add(
                new Explanation(
                        "{0} and {1} is {2}", _cFourPointStr.Point2.Str, _cFourPointStr.Point3.Str, holdp2p3.last)
                );
            theExplanationAboutTheDistance.Add(
                new Explanation(
                        "{0} and {1} is {2}", _cFourPointStr.Point3.Str, _cFourPointStr.Point4.Str, holdp3p4.last)
                );
            theExplanationAboutTheDistance.Add(
                new Explanation(
                        "{0} and {1} is {2}", _cFourPointStr.Point2.Str, _cFourPointStr.Point4.Str, holdp2p4.last)
                );
            #endregion
            // All three opposite-pair tests must pass. For example, (0,0),(4,0),(4,3),(0,3) gives
            // p1p2=4=p3p4, p1p3=5=p2p4 and p1p4=3=p2p3.
            if (bigCheckp1p2 && bigCheckp1p3 && bigCheckp1p4)
            {
                // The largest of the three distances from p1 is taken as the diagonal. Of the
                // other two, the larger goes into smallerLength (shown as l) and the smaller into
                // theOtherSmallerLength (w). In the example above, 5 is the largest and 4 > 3, so
                // l=4 and w=3. The comparisons are strict, so if no single distance is largest, no
                // branch runs and both strings stay empty.
                if (P1P2Dist > P1P3Dist && P1P2Dist > P1P4Dist)
                {
                    #region min and max
                    if (P1P3Dist > P1P4Dist)
                    {
                        // Convert.ToString formats the double with the current culture, and later
                        // methods parse this text back rather than the number itself.
                        smallerLength = Convert.ToString(P1P3Dist);
                        theOtherSmallerLength = Convert.ToString(P1P4Dist);
                    }
                    else
                    {
                        smallerLength = Convert.ToString(P1P4Dist);
                        theOtherSmallerLength = Convert.ToString(P1P3Dist);
                    }
                    #endregion
                }
                else if (P1P3Dist > P1P2Dist && P1P3Dist > P1P4Dist)
                {
                    #region min and max
                    if (P1P2Dist > P1P4Dist)
                    {
                        smallerLength = Convert.ToString(P1P2Dist);
                        theOtherSmallerLength = Convert.ToString(P1P4Dist);
                    }
                    else
                    {
                        smallerLength = Convert.ToString(P1P4Dist);
                        theOtherSmallerLength = Convert.ToString(P1P2Dist);
                    }
                    #endregion
                }
                else if (P1P4Dist > P1P2Dist && P1P4Dist > P1P3Dist)
                {
                    #region min and max
                    if (P1P2Dist > P1P3Dist)
                    {
                        smallerLength = Convert.ToString(P1P2Dist);
                        theOtherSmallerLength = Convert.ToString(P1P3Dist);
                    }
                    else
                    {
                        smallerLength = Convert.ToString(P1P3Dist);
                        theOtherSmallerLength = Convert.ToString(P1P2Dist);
                    }
                    #endregion
                }
                result.Add(theExplanationAboutTheDistance);
                // This step is added last, so its text is what IsSquare, area and perimeter read
                // through last and split to recover the l and w equations.
                ProbStep theSidesStep = new ProbStep();
                theSidesStep.Add(
                    new Explanation(
                            "The distances between the points show that there are three different pairs that have the same length. One pair contains the length, another pair contains the width, and the last pair contains the diagonal. The diagonal is the longest distance and the width is the shortest distance, which means {0} and {1}",
                            "l=" + smallerLength, "w=" + theOtherSmallerLength)
                    );
                // The l explanation comes before the w one, and callers take the first split piece
                // as the length and the second as the width, so this order must stay.
                theSidesStep.Add(
                    new Explanation(
                            "{0}", "l=" + smallerLength)
                    );
                theSidesStep.Add(
                    new Explanation(
                            "{0}", "w=" + theOtherSmallerLength)
                    );
                result.Add(theSidesStep);
                // Segments are written as "a-b" and joined by "_". The string covers the cycle
                // p1-p2-p3-p4-p1 and then p2-p4 and p1-p3, so all six pairs are drawn. The same
                // string is set on both branches.
                result.graphInput = _cFourPointStr.Point1.Str + "-" + _cFourPointStr.Point2.Str + "_" +
                   _cFourPointStr.Point2.Str + "-" + _cFourPointStr.Point3.Str + "_" + _cFourPointStr.Point3.Str + "-" + _cFourPointStr.Point4.Str + "_" +
                   _cFourPointStr.Point4.Str + "-" + _cFourPointStr.Point1.Str + "_" +
                   _cFourPointStr.Point2.Str + "-" + _cFourPointStr.Point4.Str + "_" +
                   _cFourPointStr.Point1.Str + "-" + _cFourPointStr.Point3.Str;
                return result;
            }
            else
            {
                result.Add(theExplanationAboutTheDistance);
                // The other methods search last for the text "Not a rectangle", so changing this
                // title changes how they classify the shape.
                result.add("Not a rectangle", "The distances between the points show that there is no three different pairs that contain the length, width, and diagonal and have the same length, so the shape is not rectangle.","","", false, false, false, false);
                result.graphInput = _cFourPointStr.Point1.Str + "-" + _cFourPointStr.Point2.Str + "_" +
                   _cFourPointStr.Point2.Str + "-" + _cFourPointStr.Point3.Str + "_" + _cFourPointStr.Point3.Str + "-" + _cFourPointStr.Point4.Str + "_" +
                   _cFourPointStr.Point4.Str + "-" + _cFourPointStr.Point1.Str + "_" +
                   _cFourPointStr.Point2.Str + "-" + _cFourPointStr.Point4.Str + "_" +
                   _cFourPointStr.Point1.Str + "-" + _cFourPointStr.Point3.Str;
                return result;
            }
        }

        /// <summary>
        /// RectangleSides is run again, "&lt;n&gt;" is stripped and "&lt;N&gt;" is turned into "?"
        /// so that the last step splits into the l and w equations. The shape is a square when both
        /// right sides are equal as text after replaceFrontPlus, with no numeric tolerance. The
        /// &amp;&amp; short-circuits, so the split pieces are indexed only for rectangles.
        /// </summary>
        internal bool IsSquare()
        {
            bool result = false;
            string rectangleLast = (RectangleSides()).last.Replace("<n>", "").Replace("<N>", "?");
            string[] rectangleAnswer = rectangleLast.Split('?');
            if (!rectangleLast.Contains("Not a rectangle") && ((new Equations.EquationStr(rectangleAnswer[0]).RightSide).replaceFrontPlus() == (new Equations.EquationStr(rectangleAnswer[1]).RightSide).replaceFrontPlus()))
            {
                result = true; 
            }
            return result;
        }

        /// <summary>
        /// Returns true unless the last step of a fresh RectangleSides run carries the "Not a
        /// rectangle" marker.
        /// </summary>
        internal bool IsRectangle()
        {
            StepHolder result;
            result = RectangleSides(); 
            return !(result.last.Contains("Not a rectangle")); 
        }

        /// <summary>
        /// For a non-rectangle, only the rectangle steps are returned, ending at the "Not a
        /// rectangle" step.
        /// </summary>
        internal StepHolder FindSquarOrRectangleArea()
        {
            StepHolder hold = new StepHolder();
            hold.merge(RectangleSides());
            if (!((hold).last.Contains("Not a rectangle")))
            {
                string[] rectangleAnswer = (hold).last.Replace("<n>", "").Replace("<N>", "?").Split('?');
                // With l=4 and w=3 this builds A=4*3, which EquationOperCore solves for A. The
                // same string is passed as both the equation and its display text.
                string completeArea = "A=" + (new Equations.EquationStr(rectangleAnswer[0]).RightSide).replaceFrontPlus() + "*" + (new Equations.EquationStr(rectangleAnswer[1]).RightSide).replaceFrontPlus();
                StepHolder toSolve = new StepHolder();
                toSolve.merge((new Equations.EquationOperCore(completeArea, _cProbInfo, "A", completeArea)).Solve());
                // The formula step goes into hold before toSolve is merged, so it appears ahead of
                // the solving steps.
                hold.add("A=l*w", "The area of a rectangle is the product of the length and width, #A=l*w#.","","", false, false, false, false);
                // toSolve.last already holds the solved equation at this point, so the heading
                // quotes the final answer.
                toSolve.CreateMoreSteps("In this case, the area is #" + completeArea + "#. Multiply the length of the rectangle by the width to get #" + toSolve.last + "#.");
                hold.merge(toSolve);
            }
            return hold;
        }

        /// <summary>
        /// Works like the area method: for a rectangle it adds the formula and the solved perimeter
        /// after the rectangle steps, and otherwise it returns only those steps.
        /// </summary>
        internal StepHolder FindSquarOrRectanglePerimeter()
        {
            StepHolder hold = new StepHolder();
            hold.merge(RectangleSides());
            if (!((hold).last.Contains("Not a rectangle")))
            {
                string[] rectangleAnswer = (hold).last.Replace("<n>", "").Replace("<N>", "?").Split('?');
                // With l=4 and w=3 this builds P=2*(4+3).
                string completePerimeter = "P=2*(" + (new Equations.EquationStr(rectangleAnswer[0]).RightSide).replaceFrontPlus() + "+" + (new Equations.EquationStr(rectangleAnswer[1]).RightSide).replaceFrontPlus() + ")";
                StepHolder toSolve = new StepHolder();
                toSolve.merge((new Equations.EquationOperCore(completePerimeter, _cProbInfo, "P", completePerimeter)).Solve());
                hold.add("P=2*(l+w)", "The perimeter of a rectangle is #P=2*(l+w)#.","","", false, false, false, false);
                toSolve.CreateMoreSteps("In this case, the perimeter is #" + completePerimeter + "#. Add the length and the width of the rectangle then multiply the answer by #2# to get #" + toSolve.last + "#.");
                hold.merge(toSolve);
            }
            return hold;
        }
    }
}
