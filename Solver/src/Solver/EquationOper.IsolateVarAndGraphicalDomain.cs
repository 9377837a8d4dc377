/*
 * Decides whether the current equation is linear, isolates the variable in a linear equation by
 * dividing through by its coefficient, and finds a domain or range by sampling the right side
 * numerically. Every public method reads and replaces the shared CEqTxt equation and records its
 * work as steps in a StepHolder, so each call sees the equation left by the previous one. The
 * graphical search runs three sampling passes over x from -50 to 50. One pass looks for undefined
 * points, one for jumps and one for slope sign changes. Each pass narrows a flagged spot with
 * FindImportantPoints and turns the points into interval text through FindIntervals.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Solver.Core;
using Solver.Equations;
#endregion

namespace Solver {
    internal partial class EquationOper: Solver.Equations.EquationOperCore {
        #region CheckLinear()
        /// <summary>
        /// Returns steps whose final entry is titled "Linear" or "Not Linear", with the built-up
        /// reason sentence as its explanation.
        /// </summary>
        public StepHolder CheckLinear() {
            StepHolder SH = new StepHolder();
            bool linear = true;
            bool toSolve = false;
            string reason;

            // With zero or several variables the equation is first solved for Var. Those steps are
            // merged so SH.last holds the solved form.
            if (CEqTxt.variableNoConstantsCount != 1) {//More than one variable in the equation
                StepHolder SHSolve = Solve();
                SH.merge(SHSolve, "Solve the equation for #" + Var + "#.");
            }
            // A comma in the last step (several results) or Var in an exponent rules out linearity
            // at once. The per-term and degree checks below are skipped, and the equation is not
            // moved to the "= 0" form.
            if (SH.last.Contains(",") || new ExprStr(SH.last).hasVarInExp()) {
                linear = false;
                toSolve = true;
            }
            else
                SetEqualToZero();

            // Later checks extend this sentence. It always ends with "In this case," and the
            // degree clauses or verdicts are added after it.
            reason = "A linear equation is an equation of a straight line, which means that the degree of a linear equation must be #0# or #1# for each of its variables. In this case,";

            if (linear) {
                //Check for Wrong Denominators or Wrong Exponents;
                foreach (CompoundExprStr CExpr in CEqTxt.LeftSide.getExprAll()) {
                    // Any left-side term with a variable under an absolute value, in a
                    // denominator, under a radical or in an exponent makes the equation
                    // non-linear. So does a term with more than one variable whose numerator has a
                    // FactorCount of zero.
                    if (CExpr.hasVarInABS() || CExpr.hasVarInDenom() || CExpr.hasVarInRadical() || CExpr.hasVarInExp() || (CExpr.variableCount > 1 && CExpr.numerator.FactorCount == 0)) {
                        linear = false;
                        toSolve = true;
                    }
                }

                //Check for degree of each variable
                int deg = 0;
                // Builds one clause per variable, joined into a list. For x and y both of degree
                // 1, the first pass appends " the degree of variable #x# is #1#,". The second
                // trims that comma and appends " and the degree of variable #y# is #1#.".
                for (int j = 0; j < CEqTxt.variableNoConstantsCount; j++) {
                    string var = CEqTxt.getVarNoConstants(j);
                    deg = CEqTxt.LeftSide.FindDegreeLagrange(var, 10);
                    // A degree of 0 or less adds no clause but sets toSolve, so the "violates the
                    // definition" sentence is appended even though linear can stay true.
                    if (deg > 0) {
                        if ((j == CEqTxt.variableNoConstantsCount - 1) && j != 0) {
                            reason = reason.TrimEnd(',');
                            reason = reason + " and the degree of variable #" + var + "#" + " is #" + deg + "#.";
                        }
                        else if (j == CEqTxt.variableNoConstantsCount - 1 && j == 0) {
                            reason = reason + " the degree of variable #" + var + "#" + " is #" + deg + "#.";
                        }
                        else {
                            reason = reason + " the degree of variable #" + var + "#" + " is #" + deg + "#,";
                        }
                    }
                    else
                        toSolve = true;
                    // Any degree other than 0 or 1, for example 2 for x^2, clears linear.
                    if (deg != 1 && deg != 0)
                        linear = false;
                }
            }

            if (toSolve) {
                // The wording is chosen by the left side's variableCount: singular for exactly one
                // variable, plural otherwise.
                if (CEqTxt.LeftSide.variableCount == 1)
                    reason += " the degree of the variable in the equation violates the linear equation definition, which means that the equation is not a linear equation.";
                else
                    reason += " the degrees of the variables in the equation violate the linear equation definition, which means that the equation is not a linear equation.";
            }
            if (CEqTxt.variableNoConstantsCount == 0)
                reason += " there are no variables in the equation.";

            if (linear)
                SH.add("Linear", reason, "", "", false, false, false, false, "", 1);
            else
                SH.add("Not Linear", reason, "", "", false, false, false, false, "", 1);
            return SH;
        }
        #endregion

        #region CleanBothSides
        /// <summary>
        /// Cleans the left side and then the right side, and rebuilds CEqTxt after each so the
        /// second pass works on the already cleaned left side.
        /// </summary>
        public StepHolder CleanBothSides() {
            StepHolder SH = new StepHolder();
            // While the left side's clean steps are merged, endPoly holds the equals sign and the
            // unchanged right side. It is cleared right after so it does not carry over to later
            // merges.
            SH.endPoly = CEqTxt.Equal + CEqTxt.RightSide;
            SH.merge(new PolyOper(CEqTxt.LeftSide.str, ProbInfo).clean(false));
            SH.endPoly = "";
            // lastOrOriginal keeps the old text when cleaning produced no step.
            CEqTxt = new EquationStr(SH.lastOrOriginal(CEqTxt.str));

            // The mirror of the left-side pass: startPoly holds the cleaned left side and "="
            // while the right side's steps are merged.
            SH.startPoly = CEqTxt.LeftSide + CEqTxt.Equal;
            SH.merge(new PolyOper(CEqTxt.RightSide.str, ProbInfo).clean(false));
            SH.startPoly = "";
            CEqTxt = new EquationStr(SH.lastOrOriginal(CEqTxt.str));
            return SH;

        }
        #endregion

        #region Isolate Var
        /// <summary>
        /// Moves terms across the equals sign, cleans both sides and then divides both sides by the
        /// coefficient of Var. It returns an empty StepHolder when the left side is not a single
        /// term in Var alone, although CEqTxt keeps the moved and cleaned form.
        /// </summary>
        public StepHolder IsolateVar() {
            StepHolder SH = new StepHolder();
            SH.merge(MoveSides(true));
            SH.merge(CleanBothSides());

            string LHSterm = "";
            CompoundPolyStr LHS = CEqTxt.LeftSide;
            bool linear = false;
            bool onlyVar = false;

            // Isolation goes ahead only when the left side has exactly one term, the degree found
            // for Var is at most 1, the first non-constant variable is Var and varList holds only
            // one entry.
            if (LHS.numberOfTerms == 1 && LHS.FindDegreeLagrange(Var, 1) <= 1 && LHS.getVarNoConstants(0) == Var) {
                if (LHS.varList().Count == 1) {
                    linear = true;
                    //if LHS could be an expression with denominators
                    if (CEqTxt.LeftSide.hasFraction)
                        LHSterm = "(" + CEqTxt.LeftSide.getExpr(0).numerator.frontTerm.valu.str + ")/(" + CEqTxt.LeftSide.getExpr(0).denominator.frontTerm.valu.str + ")";
                    else
                        LHSterm = CEqTxt.LeftSide.getExpr(0).numerator.frontTerm.valu.str;

                    // The divisor is wrapped in parentheses when negative and has a leading '+'
                    // dropped otherwise. For example, "-3" becomes "(-3)" and "+4" becomes "4".
                    if (new ExprStr(LHSterm).isNegative)
                        LHSterm = "(" + LHSterm + ")";
                    else
                        LHSterm = LHSterm.TrimStart('+');

                    // A divisor of "1" or "+1" means Var already stands alone, so no division
                    // steps are added.
                    if (LHSterm.TrimStart('+') == "1")
                        onlyVar = true;
                }
            }

            if (!onlyVar) {
                if (linear) {
                    //Divide both sides to isolate variable
                    SH.endPoly = "=" + CEqTxt.RightSide.str;

                    //if LHS could be an expression with denominators, cleaning gets rid of the parantheses
                    StepHolder temp = new StepHolder();
                    // The left side is simplified after dividing by LHSterm, and only the last
                    // simplified form is shown as a single step.
                    temp.merge(new PolyOper(CEqTxt.LeftSide.str + "/" + LHSterm, ProbInfo).simplify(false));
                    SH.add(temp.last, "Divide #" + CEqTxt.LeftSide + "# by #" + LHSterm + "# to get #" + Var + "#.", "", "", false, false, false, false, "", 1);

                    // CEqTxt is rebuilt from the divided left side and the original right side
                    // before the right side is split into terms.
                    CEqTxt = new EquationStr(temp.lastOrOriginal(CEqTxt.LeftSide.str + "/" + LHSterm) + "=" + CEqTxt.RightSide.str);
                    
                    string frontSub = "";
                    SH.endPoly = "";
                    SH.startPoly = CEqTxt.LeftSide.str + "=";

                    // Divides the right side one group of terms at a time. Each group's quotient
                    // is reduced, and the reduced text is gathered in frontSub for the prefix of
                    // later steps.
                    for (int i = 0; i < CEqTxt.RightSide.getExprAll().Count; i++) {
                        CompoundExprStr CExpr = CEqTxt.RightSide.getExprAll(i);
                        
                        string tempExpr = CExpr.str;
                        int j = 0;
                        // Terms joined by "*" belong to one group. Both j and the outer index i
                        // are advanced, so the loop does not divide the absorbed terms a second
                        // time.
                        while (CEqTxt.RightSide.get_nextOper(CEqTxt.RightSide.getExprAll(CExpr.id + j)) == "*") {
                            j += 1;
                            i = i + 1;
                            tempExpr = tempExpr + CEqTxt.RightSide.getExprAll(CExpr.id + j);
                        }
                        // endPoly holds the right-side text after the current group, so each step
                        // appears inside the full equation.
                        SH.endPoly = CEqTxt.RightSide.getRemainingExpr(CExpr.id + j);

                        SH.startPoly = SH.startPoly + frontSub;

                        StepHolder tempSteps = new StepHolder();
                        string tempStr = "";
                        tempStr = tempExpr + "/" + LHSterm;
                        SH.add(tempStr, "Divide #" + tempExpr + "# by #" + LHSterm + "#.", "", "", false, false, false, false, "", 1);
                        // Leading parentheses are removed first and the result is then reduced.
                        // The two step sets are merged in that order so the displayed steps follow
                        // the same sequence.
                        StepHolder RemoveIt = new CompoundExprOper(tempStr, ProbInfo).removeParenFront();
                        tempSteps.merge(new CompoundExprOper(RemoveIt.lastOrOriginal(tempStr), ProbInfo).reduce());
                        SH.merge(RemoveIt);
                        SH.merge(tempSteps);
                        frontSub = frontSub + tempSteps.lastOrOriginal(tempStr);
                    }

                    // An empty last step means no division step was recorded, so CEqTxt is left as
                    // it is.
                    if (SH.last != "")
                        CEqTxt = new EquationStr(SH.last);

                    // IsolateVar is called again, with fresh start and end text, until the left
                    // side, after replaceFrontPlus, reads exactly "y".
                    if (CEqTxt.LeftSide.replaceFrontPlus() != "y") {
                        SH.startPoly = "";
                        SH.endPoly = "";
                        SH.merge(IsolateVar());
                    }
                }
                else
                    SH = new StepHolder();
            }

            return SH;
        }
        #endregion 

        #region FindDomainGraphically
        /// <summary>
        /// Finds a range by swapping x and y in CEqTxt and running the domain search on the swapped
        /// equation. CEqTxt stays swapped afterward.
        /// </summary>
        public StepHolder FindRangeGraphically()
        {
            StepHolder SH = new StepHolder();
            // "?" serves as a temporary symbol so the two replacements do not undo each other. For
            // example, "y=x^2" becomes "y=?^2", then "x=?^2", then "x=y^2".
            CEqTxt = new EquationStr(CEqTxt.str.Replace("x", "?").Replace("y", "x").Replace("?", "y"));
            SH.merge(FindDomainGraphically());
            return SH;
        }
        /// <summary>
        /// Returns the steps of the domain search, ending in one step that holds the answer and
        /// carries graph input for the equation.
        /// </summary>
        public StepHolder FindDomainGraphically()
        {
            StepHolder SH = new StepHolder();
            string finalAns = "";

            // Equations with sin or cos get "All real numbers" with no sampling.
            if (CEqTxt.hasCos || CEqTxt.hasSin)
                finalAns = "All real numbers";
            else
            {
                Dictionary<double, string> xVals = new Dictionary<double, string>();//Values that may effect interval  

                // Each pass samples the whole range separately. It returns its own candidate x
                // values and steps, and flags allRealNumbers when it found no restriction.
                DomainValuesAndSteps DVandS = FindDomainGraphicallyMain(true, false, false, false);//To find undefined values
                DomainValuesAndSteps DVandS2 = FindDomainGraphicallyMain(false, true, false, false); //To find values with breaks/jumps
                DomainValuesAndSteps DVandS3 = FindDomainGraphicallyMain(false, false, true, false); //To find values with sharp corners/changes in slope

                StepHolder UndefinedSteps = DVandS.DomainSteps;
                StepHolder BigJumpSteps = DVandS2.DomainSteps;
                StepHolder SlopeChangeSteps = DVandS3.DomainSteps;

                Dictionary<double, string> undefinedXVals = DVandS.Values;
                Dictionary<double, string> bigJumpXVals = DVandS2.Values;
                Dictionary<double, string> slopeChangeXVals = DVandS3.Values;

                // Dictionary.Add throws if a key is already present. An x found by more than one
                // pass, such as a point that is both undefined and a jump, is added only once,
                // because these loops check ContainsKey.
                foreach (double key in undefinedXVals.Keys)
                    if (!xVals.ContainsKey(key)) xVals.Add(key, key.ToString());
                foreach (double key in bigJumpXVals.Keys)
                    if (!xVals.ContainsKey(key)) xVals.Add(key, key.ToString());
                foreach (double key in slopeChangeXVals.Keys)
                    if (!xVals.ContainsKey(key)) xVals.Add(key, key.ToString());

                // When exactly one pass found restrictions, its final step is the answer. When
                // none did, the answer is all real numbers. With two or more, the merged points
                // are turned into intervals together.
                if (!UndefinedSteps.allRealNumbers && BigJumpSteps.allRealNumbers && SlopeChangeSteps.allRealNumbers)
                    finalAns = UndefinedSteps.last;
                else if (UndefinedSteps.allRealNumbers && !BigJumpSteps.allRealNumbers && SlopeChangeSteps.allRealNumbers)
                    finalAns = BigJumpSteps.last;
                else if (UndefinedSteps.allRealNumbers && BigJumpSteps.allRealNumbers && !SlopeChangeSteps.allRealNumbers)
                    finalAns = SlopeChangeSteps.last;
                else if (UndefinedSteps.allRealNumbers && BigJumpSteps.allRealNumbers && SlopeChangeSteps.allRealNumbers)
                    finalAns = "All real numbers";
                else
                {
                    Dictionary<double, string> finalxVals = new Dictionary<double, string>();

                    // The merged keys are re-inserted from largest to smallest before
                    // FindIntervals reads them.
                    foreach (KeyValuePair<double, string> kvp in xVals.OrderByDescending(kvp => kvp.Key))
                    {
                        if (!finalxVals.ContainsKey(kvp.Key))
                            finalxVals.Add(kvp.Key, kvp.Value);
                    }

                    PolyStr getY = new PolyStr(CEqTxt.RightSide.str);

                    // SH is replaced here, so only in this case does the returned holder contain
                    // the interval steps before the final answer step.
                    SH = FindIntervals(finalxVals, getY);
                    finalAns = SH.last;
                }
            }

            if (ProbInfo.subject != null)
            {
                // On the "Find the Domain" and "Find the Range" screens, an "All real numbers"
                // answer is rewritten into the same set markup that SetIntervalForOneValueOnly
                // builds for the whole line.
                if (ProbInfo.subject.userScreen == "Find the Domain" || ProbInfo.subject.userScreen == "Find the Range")
                {
                    if (finalAns.Contains("All real numbers"))
                    {
                        finalAns = "<Z>SET," + Var + "|" + Var + "<Z>E<z><Z>R<z><z>";
                    }
                }
            }
            SH.add(finalAns, "The domain is all the valid #x# values.", "", "", false, false, false, false, "", 1);

            // The graph input comes from the current CEqTxt, which is the swapped equation when
            // reached through FindRangeGraphically.
            SH.graphInput = SH.getGraphInput(CEqTxt.str);

            return SH;

        }
        /// <summary>
        /// Runs one sampling pass, chosen by whichever of findNan, bigYJump or slopeChange is set
        /// first. It collects narrowed x values with no duplicates and returns them with the steps
        /// FindIntervals builds from them. unitTestOnly only selects the FindIntervals overload.
        /// </summary>
        internal DomainValuesAndSteps FindDomainGraphicallyMain(bool findNan, bool bigYJump, bool slopeChange, bool unitTestOnly)
        {
            DomainValuesAndSteps DVandS;
            DVandS = new DomainValuesAndSteps();
            Dictionary<double, string> xVals = new Dictionary<double, string>();//Values that may effect interval    

            PolyStr getY = new PolyStr(CEqTxt.RightSide.str);

            // Each pass moves the sample start by xStep, so from -50 to 50 it runs 244 times. The
            // slope for jump detection is measured over the longer xDel span.
            double xDel = 1.0203;
            double xStep = 0.41045;
            double currentx = -50;
            double endx = 50;
            int graphSetting = 4;

            // With graphSetting 4, the bisection width limit is 0.0001 and results are rounded to
            // 4 - 2 = 2 decimal places.
            double tolerance = Math.Pow(10, -graphSetting);

            double prevX;
            double prevY;
            double nextX;
            double nextY;
            double x;
            double newY;

            double prevSlope = 0;
            double slope;
            Collection<double> prevSlopes = new Collection<double>();

            do
            {
                bool foundZero = false;
                prevX = currentx;
                prevY = getY.evaluate(prevX, getY);
                x = currentx + xStep;
                nextY = getY.evaluate(x, getY);
                nextX = prevX + xDel;
                newY = getY.evaluate(nextX, getY);

                // Secant slope from prevX to prevX + 1.0203. It is used only to decide foundZero.
                slope = ((newY - prevY) / (nextX - prevX));

                // prevSlopes keeps at most the last two slopes since the last sign match. For [2]
                // followed by a slope of -1, the signs differ, so the list becomes [2, -1] and
                // foundZero is set. The next pass drops 2 and compares against -1. A zero or NaN
                // slope never matches a sign, so it also sets foundZero.
                if (prevSlopes.Count == 0)
                    prevSlopes.Add(slope);
                else if (prevSlopes.Count == 2)
                    prevSlopes.RemoveAt(0);

                if ((slope > 0 && prevSlopes[0] > 0) || (slope < 0 && prevSlopes[0] < 0))
                {
                    prevSlopes.Clear();
                    prevSlopes.Add(slope);
                }
                else
                {
                    prevSlopes.Add(slope);
                    foundZero = true;
                }


                currentx = currentx + xStep;
                if (findNan)
                {
                    // double.Equals treats NaN as equal to NaN, unlike ==, so these tests do
                    // detect a change between defined and undefined values across one xStep.
                    if ((prevY.Equals(double.NaN) && !nextY.Equals(double.NaN)) || (!prevY.Equals(double.NaN) && nextY.Equals(double.NaN)))
                    {
                        double importantX = FindImportantPoints(prevX, x, tolerance, graphSetting, true, false, false);
                        if (!xVals.ContainsKey(importantX)) { xVals.Add(importantX, importantX.ToString()); }
                    }
                }
                else if (bigYJump)
                {
                    // A jump needs both a slope sign change, zero or NaN and a rise of more than
                    // 0.1 over the xDel span. The slope history is cleared after a hit, so the
                    // next pass starts a fresh comparison.
                    if (foundZero && Math.Abs(newY - prevY) > 0.1)
                    {
                        double importantX = FindImportantPoints(prevX, nextX, tolerance, graphSetting, false, true, false);
                        if (!xVals.ContainsKey(importantX)) { xVals.Add(importantX, importantX.ToString()); }
                        prevSlopes.Clear();
                    }
                }
                else if (slopeChange)
                {
                    // A forward difference 0.0001 wide estimates the slope at prevX. Because
                    // prevSlope starts at 0, the first sample can never register a sign change.
                    double tester = 0.0001;
                    double testX = prevX + tester;
                    double testSlope = (getY.evaluate(testX) - prevY) / (testX - prevX);
                    if ((prevSlope < 0 && testSlope > 0) || (prevSlope > 0 && testSlope < 0))
                    {
                        // The sign change is searched for in the xStep width just before prevX.
                        double s = prevX - xStep;
                        double e = prevX;
                        double importantX = FindImportantPoints(s, e, tolerance, graphSetting, false, false, true);
                        if (!xVals.ContainsKey(importantX)) { xVals.Add(importantX, importantX.ToString()); }
                    }
                    prevSlope = testSlope;
                }

            }
            while (currentx < endx);

            // 99999 is the value FindImportantPoints returns when its search runs out of
            // iterations. Removing it drops that failed point, and a missing key is simply
            // ignored.
            xVals.Remove(99999);

            // The result is ordered from largest to smallest x, the same ordering
            // FindDomainGraphically uses for its merged values.
            var sorted = from entry in xVals orderby entry.Key descending select entry;
            Dictionary<double, string> finalxVals = new Dictionary<double, string>();
            foreach (KeyValuePair<double, string> kvp in sorted)
            {
                if (!finalxVals.ContainsKey(kvp.Key))
                    finalxVals.Add(kvp.Key, kvp.Value);
            }

            StepHolder SH = new StepHolder();

            if (unitTestOnly)
                SH = FindIntervals(finalxVals, getY, true);
            else
                SH = FindIntervals(finalxVals, getY);

            DVandS.DomainSteps = SH;
            DVandS.Values = finalxVals;
            return DVandS;


        }

        /// <summary>
        /// Narrows the interval [xStart, xEnd] by bisection around the kind of feature selected by
        /// the flags. It returns the midpoint rounded to tolDigits - 2 places, or 99999 after 1000
        /// iterations.
        /// </summary>
        public double FindImportantPoints(double xStart, double xEnd, double tolerance, int tolDigits, bool findNan, bool bigYJump, bool slopeChange)
        {
            PolyStr getY = new PolyStr(CEqTxt.RightSide.str);

            double x = 0;
            int it = 0;

            #region Optimize Interval
            // The bound whose defined-or-undefined state matches the midpoint is moved, so the
            // boundary stays inside. From a 0.41045 width, the width first drops below 0.0001
            // after 13 halvings.
            if (findNan)
            {
                do
                {
                    x = (xStart + xEnd) / 2;

                    double getX = getY.evaluate(x);
                    double getPrevX = getY.evaluate(xStart);

                    if (getX.Equals(double.NaN))
                    {
                        if (getPrevX.Equals(double.NaN))
                            xStart = x;
                        else
                            xEnd = x;
                    }
                    else if (!getPrevX.Equals(double.NaN))
                        xStart = x;
                    else
                        xEnd = x;

                    it++;
                    if (!(Math.Abs(xStart - xEnd) > tolerance))
                        break;
                } while (it < 1000);
            }
            else if (bigYJump)
            {
                // The interval keeps the steepest part of the secant. If prevY equals endY, or
                // either is NaN, neither bound moves, so the loop runs to 1000 iterations and
                // gives the 99999 result.
                do
                {
                    double prevY = getY.evaluate(xStart);
                    double endY = getY.evaluate(xEnd);

                    double currentSlope = (endY - prevY) / (xEnd - xStart);
                    x = (xStart + xEnd) / 2;

                    double newY = getY.evaluate(x);

                    if (prevY < endY)
                    {
                        if (newY < prevY)
                            xStart = x;
                        else
                            xEnd = x;

                    }
                    else if (prevY > endY)
                    {
                        if (newY > prevY)
                            xStart = x;
                        else
                            xEnd = x;
                    }

                    it++;
                    // The loop stops once the secant slope reaches a magnitude of 1000000, or is
                    // NaN. The midpoint of that interval becomes the result.
                    if (!(Math.Abs(currentSlope) < 1000000))
                        break;
                } while (it < 1000);

            }
            else if (slopeChange)
            {
                // startSlope fixes the sign on the xStart side. Each midpoint with the same
                // forward-slope sign replaces xStart, and otherwise replaces xEnd.
                double testerX = xStart + 0.0001;

                double testerY = getY.evaluate(testerX);
                double beginY = getY.evaluate(xStart);

                double startSlope = (testerY - beginY) / (testerX - xStart);

                double currentSlope;
                // This loop has no width test. It stops only when the slope magnitude reaches
                // 1000000, the slope is NaN, or 1000 iterations pass, so a corner whose slopes
                // stay bounded ends with the 99999 result.
                do
                {
                    x = (xStart + xEnd) / 2;

                    double onePoint = getY.evaluate(x);
                    double testX2 = x + 0.0001;
                    double testY2 = getY.evaluate(testX2);

                    currentSlope = (testY2 - onePoint) / (testX2 - x);

                    if (currentSlope > 0)
                    {
                        if (startSlope > 0)
                            xStart = x;
                        else
                            xEnd = x;
                    }
                    else
                    {
                        if (startSlope < 0)
                            xStart = x;
                        else
                            xEnd = x;
                    }

                    it++;

                } while (Math.Abs(currentSlope) < 1000000 && it < 1000);
            }
            #endregion

            // For tolDigits 4 this rounds to two places, so 1.99996 becomes 2. Math.Round uses
            // banker's rounding at exact midpoints.
            int eqDigits = tolDigits - 2;

            if (it >= 1000)
                x = 99999;

            return Math.Round(x, eqDigits);
        }

        /// <summary>
        /// Delegates with the third argument set to false.
        /// </summary>
        public StepHolder FindIntervals(Dictionary<double, string> xValues, PolyStr getY)
        {
            return FindIntervals(xValues, getY, false);
        }

        /// <summary>
        /// Builds interval, inequality and set text for a single critical value, using whether the
        /// function is defined at dist to its left and to its right and whether IsValid accepts the
        /// value at the point itself.
        /// </summary>
        AllIntervalForms SetIntervalForOneValueOnly(Dictionary<double, string> values, PolyStr getY, double dist)
        {
            bool isBracket = false;

            double d1 = values.ElementAt(0).Key - dist;
            double y1 = getY.evaluate(d1, getY);

            double d2 = values.ElementAt(0).Key + dist;
            double y2 = getY.evaluate(d2, getY);

            string interval = "";
            string inequality = "";
            string set = "";

            // A defined left sample gives a ray ending at the value. The end is closed when
            // IsValid accepts f(value) and open otherwise. isBracket records the open end.
            if (!y1.Equals(double.NaN))
            {
                if (IsValid(getY.evaluate(values.ElementAt(0).Key, getY)))
                {
                    interval = "(-INFINITY," + values.ElementAt(0).Value + "]";
                    inequality = Var + "<=" + values.ElementAt(0).Value;
                    set = "<Z>SET," + Var + "|" + Var + "<=" + values.ElementAt(0).Value + "<z>";
                }
                else
                {
                    interval = "(-INFINITY," + values.ElementAt(0).Value + ")";
                    inequality = Var + "<" + values.ElementAt(0).Value;
                    set = "<Z>SET," + Var + "|" + Var + "<" + values.ElementAt(0).Value + "<z>";
                    isBracket = true;
                }

            }

            // With only the right side defined, the ray starts at the value instead. With both
            // sides defined, the text becomes the whole line or a union that excludes the point.
            if (!y2.Equals(double.NaN))
            {
                if (interval == "")
                {
                    if (IsValid(getY.evaluate(values.ElementAt(0).Key, getY)))
                    {
                        interval = "[" + values.ElementAt(0).Value + ",+INFINITY)";
                        inequality = Var + ">=" + values.ElementAt(0).Value;
                        set = "<Z>SET," + Var + "|" + Var + ">=" + values.ElementAt(0).Value + "<z>";
                    }
                    else
                    {
                        interval = "(" + values.ElementAt(0).Value + ",+INFINITY)";
                        inequality = Var + ">" + values.ElementAt(0).Value;
                        set = "<Z>SET," + Var + "|" + Var + ">" + values.ElementAt(0).Value + "<z>";
                    }

                }
                else
                {
                    // Defined on both sides and valid at the point means every x qualifies.
                    if (IsValid(getY.evaluate(values.ElementAt(0).Key, getY)))
                    {
                        interval = "(-INFINITY" + ",+INFINITY)";
                        inequality = "All real numbers";
                        set = "<Z>SET," + Var + "|" + Var + "<Z>E<z><Z>R<z><z>";
                    }
                    else
                    {
                        interval = interval + "<Z>U<z>(" + values.ElementAt(0).Value + ",+INFINITY)";

                        // With an open left end, the set and inequality use the "$" form between
                        // Var and the value. Otherwise the set's closing markup is trimmed and an
                        // " or " clause is appended.
                        if (isBracket)
                        {
                            set = "<Z>SET," + Var + "|" + Var + "$" + values.ElementAt(0).Value + "<z>";
                            inequality = Var + "$" + values.ElementAt(0).Value;
                        }
                        else
                        {
                            set = set.TrimEnd('>').TrimEnd('z').TrimEnd('<') + " or " + Var + ">" + values.ElementAt(0).Value + "<z>";
                            inequality = inequality + "<Z>U<z>" + Var + ">" + values.ElementAt(0).Value;
                        }
                    }
                }

            }
            // If neither neighbour is defined, all three strings stay empty.
            return new AllIntervalForms() { Interval = interval, Inequality = inequality, Set = set };
        }
        /// <summary>
        /// Gives the ray to the left of the first stored value when the caller's sample y is
        /// defined, closed or open by IsValid at that value. A NaN y leaves all three strings
        /// empty.
        /// </summary>
        AllIntervalForms SetIntervalForTheFirstValue(double y, Dictionary<double, string> values, PolyStr getY)
        {
            string interval = "";
            string set = "";
            string inequality = "";

            if (!y.Equals(double.NaN))
            {
                if (IsValid(getY.evaluate(values.ElementAt(0).Key, getY)))
                {
                    interval = "(-INFINITY," + values.ElementAt(0).Value + "]";
                    inequality = Var + "<=" + values.ElementAt(0).Value;
                    set = "<Z>SET," + Var + "|" + Var + "<=" + values.ElementAt(0).Value + "<z>";
                }
                else
                {
                    interval = "(-INFINITY," + values.ElementAt(0).Value + ")";
                    inequality = Var + "<" + values.ElementAt(0).Value;
                    set = "<Z>SET," + Var + "|" + Var + "<" + values.ElementAt(0).Value + "<z>";

                }

            }
            return new AllIntervalForms() { Interval = interval, Inequality = inequality, Set = set };
        }
        #endregion
    }
}
