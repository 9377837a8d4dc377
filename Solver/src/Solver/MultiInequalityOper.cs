/*
 * Solves three-part inequalities such as a < expr < b, and inequalities joined by "or" or "and",
 * and records each explained step in a StepHolder. The constructor rewrites the joining words as U
 * and X markers. solve then picks a route: absolute-value centers are split in two and
 * intersected, joined inputs go to unionIntersect, and plain ones are simplified, cleared of
 * constants, divided by the coefficient, rooted if needed and checked. Every helper rebuilds the
 * shared cMultiTxt field from its last step, so later steps read the inequality as earlier steps
 * left it.
 */
using System.Collections;
using Solver.Core;
using System;
using Solver.Solver2.Explanations;


namespace Solver
{
    class MultiInequalityOper
    {
        /// <summary>
        /// Current form of the inequality. It is replaced many times during one solve, so it only
        /// holds the input until the first step rewrites it.
        /// </summary>
        private Equations.MultiIneqStr cMultiTxt;
        private readonly string var;
        private readonly Input.ProblemInfo probInfo;

        public MultiInequalityOper(string inTxt, string varToSolveFor, Input.ProblemInfo pInfo)
        {
            // The words become the single-letter markers U (or) and X (and), and the lowercase
            // marker forms <Z>x<z> and <Z>u<z> collapse to the same letters. From here on the code
            // detects joined inequalities only by looking for U or X.
            cMultiTxt = new Equations.MultiIneqStr(inTxt.Replace("or", "U").Replace("and", "X").Replace("<Z>x<z>", "X").Replace("<Z>u<z>", "U"));
            var = varToSolveFor;
            probInfo = pInfo;
        }

        // Given a inequality with more than two terms, solve for a variable that is surronded by
        // two signs.
        public StepHolder solve(bool orig)
        {
            // Both graphInput and the returned steps are built up across the branches below. Each
            // branch ends with its own return, or falls through to the shared graphInput
            // assignment at the end.
            StepHolder solveSteps = new StepHolder();
            string newInequality = null;

            // if the inequality has an ABS, create each case and find the intersection 
            if (cMultiTxt.Center.hasABS)
            {
                // The inequality is cut at the center text, so t1 is "left sign center" and t2 is
                // "center sign right". For -3<|x|<5 this gives t1 = -3<|x| and t2 = |x|<5, and
                // each half is solved on its own as a two-part inequality.
                string cen = cMultiTxt.Center.str;
                string[] s = cMultiTxt.str.Replace(cen, "?").Split('?');
                string t1 = s[0] + cen;
                string t2 = cen + s[1];
                Equations.EquationOperCore EO = new Equations.EquationOperCore(t1, probInfo, var, t1);
                StepHolder steps1 = EO.Solve(false, false, false, true, false, false);
                string sol1 = steps1.last;
                Equations.EquationOperCore EO2 = new Equations.EquationOperCore(t2, probInfo, var, t2);
                StepHolder steps2 = EO2.Solve(false, false, false, true, false, false);
                string sol2 = steps2.last;

                solveSteps.merge(steps1, "Find the #" + var + "# values that make #" + t1 + "# true.");
                solveSteps.merge(steps2, "Find the #" + var + "# values that make #" + t2 + "# true.");

                // If either half has no solution, the whole chain has none. The message names the
                // first half that failed.
                if (sol1.Contains("No Solution") || sol2.Contains("No Solution"))
                {
                    if (sol1.Contains("No Solution"))
                        solveSteps.add("No Solution", "#" + t1 + "# has no solution, so #" + cMultiTxt.str + "# has no solution too.");
                    else
                        solveSteps.add("No Solution", "#" + t2 + "# has no solution, so #" + cMultiTxt.str + "# has no solution too.");
                }
                else
                {

                    SolutionSet s1 = new SolutionSet(sol1);
                    SolutionSet s2 = new SolutionSet(sol2);
                    // Both halves hold at once, so the answer is the intersection of their
                    // solution sets, read back as inequality text.
                    string inter = s1.getIntersection(s2).getInequality;

                    solveSteps.Add(new ProbStep { new Explanation("The solution is the intersection of the intervals."), new Explanation("{0}", sol1), new Explanation("{0}", sol2) });
                    solveSteps.Add(new ProbStep { new Explanation("Find the intersection."), new Explanation("{0}", inter) });
                    // The graph input joins separate pieces with "_" instead of " or ".
                    solveSteps.graphInput = inter.Replace(" or ", "_");
                    return solveSteps;
                }

                solveSteps.graphInput = solveSteps.getGraphInput(cMultiTxt.str);
                return solveSteps;
            }

            // if inequality is not combined solve for the two halves 
            if (cMultiTxt.VarListNoConstantsA().Count > 1 & cMultiTxt.str.IndexOf("U") < 0 & cMultiTxt.str.IndexOf("X") < 0)
            {
                newInequality = (cMultiTxt.LeftSide.str + cMultiTxt.Equal1 + cMultiTxt.Center.str + "<Z>X<z>" + cMultiTxt.Center.str + cMultiTxt.Equal2 + cMultiTxt.RightSide.str);
                solveSteps.add(newInequality, "Split the inequality into a union of two inequalities.");
                cMultiTxt = new Equations.MultiIneqStr(solveSteps.last);
            }

            if (cMultiTxt.str.IndexOf("U") >= 0 | cMultiTxt.str.IndexOf("X") >= 0)
            {
                solveSteps.merge(unionIntersect());
                solveSteps.graphInput = solveSteps.getGraphInput(cMultiTxt.str);
                return solveSteps;
            }

            // Only the center may hold the variable being solved for. A variable in either outer
            // section ends the solve with a message and no further steps.
            if (cMultiTxt.LeftSide.hasVariable(var) | cMultiTxt.RightSide.hasVariable(var))
            {
                solveSteps.add("This inequality cannot be solved.", "To solve a three part inequality the variable must be located in between the inequality signs.");
            }
            else
            {
                // Order matters here: constants can only be moved after each section is
                // simplified, and the coefficient division reads the center that isolateVar leaves
                // behind.
                solveSteps.merge(simplify());
                if (cMultiTxt.hasVariable())
                {
                    solveSteps.merge(isolateVar());
                }

                // if there is a non constant in the center, divide each term = num coeff of var
                if (!cMultiTxt.Center.isCompound && cMultiTxt.Center.getExpr(0).numerator.hasVariable(var))
                {
                    // The coefficient is the center's only term with the variable removed. For 3x
                    // it is 3, and dividing every section by it leaves x alone in the center.
                    CompoundExprStr divExpr = cMultiTxt.Center.getExpr(0).getExprExceptVar(var);
                    solveSteps.merge(divideEachTerm(divExpr));

                    // Check if the variable has a degree is greater than 1
                    if (cMultiTxt.Center.FindDegreeLagrange(var) > 1)
                    {
                        // A degree above one is undone by taking that root of every section, e.g.
                        // degree 2 for x^2.
                        int degree = cMultiTxt.Center.FindDegreeLagrange(var);
                        solveSteps.merge(fixDegree(degree));
                    }
                }

                // Check if the inequality is always true or false            
                solveSteps.merge(checkResult());

                // testing randomness
                if (solveSteps.alwaysTrue | solveSteps.noSolution) 
                {
                    Random r = new Random();
                    int i = r.Next(0, 10); 
                    int j = r.Next(0, 10);
                }

                if(cMultiTxt.getVar(0) == "x" | cMultiTxt.getVar(0) == "y")
                    solveSteps.graphInput = cMultiTxt.LeftSide.str + cMultiTxt.Equal1 + cMultiTxt.Center.str + "_" + cMultiTxt.Center.str + cMultiTxt.Equal2 + cMultiTxt.RightSide.str;

                // When solving did not change the text, last is empty, so the current inequality
                // is used to build the solution set.
                string last = solveSteps.last;

                if (cMultiTxt.varList().Count == 1 & orig)
                {
                    if (last == "")
                        last = cMultiTxt.str;
                    SolutionSet set = new SolutionSet(last);
                    set.GetIntervalNotation();
                }

            }
            // This assignment runs whenever the plain route reaches the end, so it replaces any
            // graph input set earlier in this branch.
            solveSteps.graphInput = solveSteps.getGraphInput(cMultiTxt.str);
            return solveSteps;
        }

        // overload solve
        internal StepHolder solve()
        {
            // Same as solve(true) except that the interval-notation pass at the end is skipped.
            return solve(false);
        }

        /// <summary>
        /// Runs the same full solve as the overload above. The union or intersection work only
        /// happens if the inequality carries a U or X marker.
        /// </summary>
        internal StepHolder Union()
        {
            return solve(false);
        }

        /// <summary>
        /// Solves each side of an "or" or "and" pair on its own, then combines the two solution
        /// sets as a union or an intersection. splits[0] and splits[1] are the two sides, and both
        /// are replaced by their solved forms when solving produces a result.
        /// </summary>
        public StepHolder unionIntersect()
        {
            StepHolder StepHolder = new StepHolder();
            string[] splits = null;
            StepHolder steps = null;
            bool Union = false;
            // Both the marker forms and a bare spaced U or X become the words or and and. Spaces
            // are then removed, so later matching works on unspaced text.
            string s = cMultiTxt.str.Replace("<Z>U<z>", " or ").Replace(" U ", " or ").Replace("<Z>X<z>", " and ").Replace(" X ", " and "); 
            s = s.Replace(" ", "");

            string newS = "";
            // The Union flag records which combination to apply once both sides are solved, and
            // newS keeps the joining word for step display.
            if (s.IndexOf("or") >= 0 | s.IndexOf("U") > 0)
            {
                s = s.Replace(" or ", "?").Replace("U", "?");
                splits = s.Split("?".ToCharArray());
                newS = " or ";
                Union = true;
            }
            else if (s.IndexOf("and") >= 0 | s.IndexOf("X") > 0)
            {
                splits = s.Replace(" and ", "?").Replace("X", "?").Split("?".ToCharArray());
                newS = " and ";
            }
            else
            {
                splits = "".Split("".ToCharArray());
                ((ArrayList)null).Add("");
            }            

            //Solve the first part of the inequality.
            //Form the string used for the step.
            s = s.Replace("?", "<Z>U<z>").Replace("X", "<Z>X<z>");
            
            // While the first side is solved, endPoly holds the joining word and the unsolved
            // second side, so the merged steps can be shown with the rest of the pair.
            StepHolder.endPoly = newS + splits[1];
            // Any INFINITY in the first side is replaced by 10000 before solving. The second side
            // is passed through unchanged.
            steps = new Equations.EquationOperCore(splits[0].Replace("INFINITY","10000"), probInfo, var, "").Solve();
            StepHolder.merge(steps, "Simplify the first inequality.");

            if (steps.last != "")
            {
                splits[0] = steps.last;
            }

            // For the second side the roles swap: startPoly holds the solved first side and the
            // joining word, and endPoly is cleared.
            StepHolder.startPoly = splits[0] + newS;
            StepHolder.endPoly = "";

            // solve for the second part of the inequality
            steps = new Equations.EquationOperCore(splits[1], probInfo, var, "").Solve();
            StepHolder.merge(steps, "Simplify the second inequality.");

            if (steps.last != "")
            {
                splits[1] = steps.last;
            }

            if (StepHolder.last != "")
            {
                s = StepHolder.last;
            }

            ArrayList integerList = new ArrayList();
            StepHolder.startPoly = "";

            string explanation = null;
            // Sets are only combined when the two solved sides together use exactly one variable.
            // For example, x>2 or x<-1 becomes the union of the two sets.
            if (new Equations.MultiIneqStr(splits[0] + " " + splits[1]).varList().Count == 1)
            {
                SolutionSet firstSet = new SolutionSet(splits[0]);
                SolutionSet secondSet = new SolutionSet(splits[1]);
                SolutionSet set = null;
                if (Union)
                {
                    set = firstSet.getUnion(secondSet);
                    explanation = "The union consists of all of the elements that are contained in each interval.";
                }
                else
                {
                    set = firstSet.getIntersection(secondSet);
                    explanation = "The intersection consists of the elements that are contained in all of the intervals.";
                }
                string Inequality = set.getInequality;
                if (Inequality.IndexOf("No Solution") >= 0)
                {
                    explanation = "The union consists of all of the elements that are contained in each interval.";
                }

                string interalNotation = set.GetIntervalNotation();

                // An interval covering the whole line is shown with the words "All real numbers"
                // instead of its inequality form.
                if (interalNotation != "(-INFINITY,INFINITY)")
                    StepHolder.Add(new ProbStep { new Explanation(explanation), new Explanation("{0}", Inequality), new Explanation("interval notation: {0}", interalNotation) });
                else
                    StepHolder.Add(new ProbStep { new Explanation(explanation), new Explanation("All real numbers"), new Explanation("interval notation: {0}", interalNotation) });
                StepHolder.graphInput = splits[0] + "_" + splits[1];
            }
                // A pair in both x and y is not combined. It is only passed to the grapher as two
                // regions joined by "_".
                if (new PolyStr(cMultiTxt.str.Replace("X", "").Replace("U", "")).varList().Count == 2 && cMultiTxt.hasVariable("x") && cMultiTxt.hasVariable("y"))
                {
                    StepHolder.graphInput = splits[0] + "_" + splits[1];
                }
            
            return StepHolder;
        }

        /// <summary>
        /// Moves every center term without the solved variable out to both outer sections, one step
        /// per constant term. For 1&lt;2x+3&lt;9 the constant 3 adds "-3" to lastEq, giving a step
        /// like 1-3&lt;2x&lt;9-3. lastEq grows as it goes, so each step shows every constant moved
        /// so far.
        /// </summary>
        private StepHolder isolateVar()
        {
            string lastEq = "";
            StepHolder StepHolder = new StepHolder();
            string cur = "";
            string strStep = null, strTotal = null;
            string leftString = null, rightString = null;

            foreach (CompoundExprStr expr in cMultiTxt.Center.getExprAll())
            {
                if (expr.hasVariable(var))
                {
                    cur = cur + expr.ToString();
                }
                else
                {
                    // A term written with a minus sign is added to both sides and any other
                    // nonzero term is subtracted. A zero term adds nothing.
                    if (expr.oper == "-")
                        lastEq = lastEq + "+" + expr.absNoSign();
                    else if (!expr.isZero())
                        lastEq = lastEq + "-" + expr.absNoSign();
                    leftString = (cMultiTxt.LeftSide.str + lastEq);
                    rightString = (cMultiTxt.RightSide.str + lastEq);

                    // "+0" stands in for an outer section that would otherwise be empty, so the
                    // step text still has a value on both sides of each sign.
                    if (leftString == "")
                        leftString = "+0";
                    if (rightString == "")
                        rightString = "+0";
                    // If nothing has been moved yet, for example when the first constant is zero,
                    // the method returns at once without the grouping step or simplification.
                    if (lastEq == "")
                        return StepHolder;

                    strTotal = (leftString + cMultiTxt.Equal1 + cur + cMultiTxt.Center.getRemainingExpr(expr) + cMultiTxt.Equal2 + rightString);

                    if (expr.isNegative)
                        strStep = "Add " + expr.absNoSign() + " to each section of the interval inequality because it does not contain the variable we are trying to solve for.";
                    else
                        strStep = "Subtract #" + expr.absNoSign() + "# from each section of the interval inequality because it does not contain the variable we are trying to solve for.";
                    StepHolder.add(strTotal, strStep);
            }
            }
            strStep = "Move all terms not containing #" + var + "# from the center section of the interval inequality.";
            StepHolder.CreateMoreSteps(strStep);

            // After constants have moved, the outer sections hold unsimplified sums like 1-3. They
            // are simplified by a fresh instance, and cMultiTxt is rebuilt from that result.
            if (lastEq != "")
            {
                cMultiTxt = new Equations.MultiIneqStr(StepHolder.last);

                StepHolder StepHolder2 = new MultiInequalityOper(cMultiTxt.str, var, probInfo).simplify();
                StepHolder.merge(StepHolder2);
                cMultiTxt = new Equations.MultiIneqStr(StepHolder.last);
                StepHolder.CreateMoreSteps(strStep);
            }
            return StepHolder;
        }

        /// <summary>
        /// The sections are simplified left, center, then right. Each helper reads cMultiTxt as the
        /// previous one left it to build the text that surrounds its section.
        /// </summary>
        private StepHolder simplify()
        {
            StepHolder StepHolder = new StepHolder();
            StepHolder.merge(simplifyLeft());
            StepHolder.merge(simplifyCenter());
            StepHolder.merge(simplifyRight());
            return StepHolder;
        }

        private StepHolder simplifyLeft()
        {
            StepHolder StepHolder = new StepHolder();
            // The text on either side of the section being simplified is stored in startPoly and
            // endPoly before that section's steps are merged. Steps are merged only when
            // simplifying produced a result, and cMultiTxt is reparsed only then.
            StepHolder.endPoly = (cMultiTxt.Equal1 + cMultiTxt.Center.str + cMultiTxt.Equal2 + cMultiTxt.RightSide.str);
            StepHolder.merge(new PolyOper(cMultiTxt.LeftSide.str, probInfo).simplify(false));
            if (StepHolder.last != "")
            {
                cMultiTxt = new Equations.MultiIneqStr(StepHolder.last);
            }
            return StepHolder;
        }

        private StepHolder simplifyCenter()
        {
            StepHolder StepHolder = new StepHolder();
            StepHolder.startPoly = (cMultiTxt.LeftSide.str + cMultiTxt.Equal1);
            StepHolder.endPoly = (cMultiTxt.Equal2 + cMultiTxt.RightSide.str);
            StepHolder.merge(new PolyOper(cMultiTxt.Center.str, probInfo).simplify(false));
            if (StepHolder.last != "")
            {
                cMultiTxt = new Equations.MultiIneqStr(StepHolder.last);
            }
            // A center that simplifies to one fraction term, such as x/3, is cleared by dividing
            // every section by 1/3. This calls divideEachTerm, which calls simplify again, and so
            // can come back here.
            if (cMultiTxt.Center.numberOfTerms == 1)
            {
                StepHolder.startPoly = ("");
                StepHolder.endPoly = ("");
                if (cMultiTxt.Center.getExpr(0).IsFraction)
                {
                    StepHolder.merge(divideEachTerm(new CompoundExprStr("1/" + cMultiTxt.Center.getExpr(0).denominator.str)));
                }
            }
            return StepHolder;
        }

        private StepHolder simplifyRight()
        {
            StepHolder StepHolder = new StepHolder();
            StepHolder.startPoly = (cMultiTxt.LeftSide.str + cMultiTxt.Equal1 + cMultiTxt.Center.str + cMultiTxt.Equal2);
            StepHolder.endPoly = ("");

            StepHolder.merge(new PolyOper(cMultiTxt.RightSide.str, probInfo).simplify(false));
            if (StepHolder.last != "")
            {
                cMultiTxt = new Equations.MultiIneqStr(StepHolder.last);
            }
            return StepHolder;
        }

        private StepHolder divideEachTerm(CompoundExprStr divexpr)
        {
            StepHolder StepHolder = new StepHolder();
            string step = null, total = null;

            // Dividing by one is skipped, which also ends the recursion through simplify.
            if (!divexpr.isOne())
            {
                // A negative divisor flips both inequality signs. For example, -2 < -2x < 6
                // divided by -2 gets flipped signs around its divided sections.
                if (divexpr.isNegative)
                {
                    total = ((cMultiTxt.LeftSide.divideEachTerm(divexpr, false)) + (cMultiTxt.FlipEqual1()) + (cMultiTxt.Center.divideEachTerm(divexpr, false)) + (cMultiTxt.FlipEqual2()) + (cMultiTxt.RightSide.divideEachTerm(divexpr, false)));
                }
                else
                {
                    total = ((cMultiTxt.LeftSide.divideEachTerm(divexpr, false)) + (cMultiTxt.Equal1) + (cMultiTxt.Center.divideEachTerm(divexpr, false)) + (cMultiTxt.Equal2) + (cMultiTxt.RightSide.divideEachTerm(divexpr, false)));
                }
                // Fractions and -1 are described as multiplying by the reciprocal. Other divisors
                // are described as dividing.
                if (divexpr.IsFraction || divexpr.isNegOne())
                {
                    step = ("Multiply each term in the inequality by #" + divexpr.invert(false) + "#.");
                }
                else
                {
                    step = ("Divide each term in the inequality by #" + divexpr.str + "#.");
                }
                StepHolder.add(total, step);
                cMultiTxt = new Equations.MultiIneqStr(total);
                StepHolder.merge(simplify());
            }
            return StepHolder;
        }

        private StepHolder fixDegree(int degree)
        {
            StepHolder StepHolder = new StepHolder();
            string total = null;

            // Each section is wrapped in the ~;degree;(...)~ form, which the step text calls a
            // root of that degree. Simplifying afterwards evaluates the three roots.
            total = "~;" + degree + ";(" + cMultiTxt.LeftSide.str + ")~" + cMultiTxt.Equal1 + "~;" + degree + ";(" + cMultiTxt.Center.str + ")~" + cMultiTxt.Equal2 + "~;" + degree + ";(" + cMultiTxt.RightSide.str + ")~";
            StepHolder.add(total, "To isolate a single #" + var + "# variable, take the root of degree #" + degree + "# of each expression.");
            cMultiTxt = new Equations.MultiIneqStr(total);

            StepHolder.merge(simplify());
            return StepHolder;
        }

        /// <summary>
        /// Compares the numeric outer bounds to find a chain that is impossible or reduces to one
        /// inequality. It needs both outer sections to parse as numbers, because Double.Parse
        /// throws otherwise. A chain that is already in increasing form, like 1&lt;x&lt;5, adds no
        /// step.
        /// </summary>
        private StepHolder checkResult()
        {
            double left = 0, right = 0;
            StepHolder StepHolder = new StepHolder();
            string Step = null;
            left = Double.Parse(cMultiTxt.LeftSide.toDecimalStr());
            right = Double.Parse(cMultiTxt.RightSide.toDecimalStr());

            if (right >= left)
            {
                // With right >= left, two ">" signs demand that the center lie below left and
                // above right at once, e.g. 2>x>5, which is impossible.
                if ((cMultiTxt.Equal1 == ">" || cMultiTxt.Equal1 == ">=") && (cMultiTxt.Equal2 == ">" || cMultiTxt.Equal2 == ">="))
                {
                    StepHolder.add("False", "Since the inequality can never be true, there is no solution.");
                    StepHolder.problemComplete = true;
                }
                else if ((cMultiTxt.Equal1 == "<" || cMultiTxt.Equal1 == "<=") && (cMultiTxt.Equal2 == ">" || cMultiTxt.Equal2 == ">="))
                {
                    // With equal bounds the strict sign is the one that binds.
                    Step = (cMultiTxt.Center.removeFrontOper() + (right == left && cMultiTxt.Equal1 == "<" ? ">" : cMultiTxt.Equal2) + cMultiTxt.RightSide.str);
                    StepHolder.add(Step, "Since #" + Step + "# covers the entire solution set, drop the rest of the interval from the solution.");
                    StepHolder.problemComplete = true;
                }
                else if ((cMultiTxt.Equal1 == ">" || cMultiTxt.Equal1 == ">=") && (cMultiTxt.Equal2 == "<" || cMultiTxt.Equal2 == "<="))
                {
                    // For 2 > x < 5 the lower bound wins, so the center is compared against left
                    // with the first sign flipped. For 3 >= x < 3 the strict second sign gives x <
                    // 3.
                    Step = (cMultiTxt.Center.removeFrontOper() + (right == left && cMultiTxt.Equal2 == "<" ? "<" : cMultiTxt.FlipEqual1()) + cMultiTxt.LeftSide.str);
                    StepHolder.add(Step, "Since #" + Step + "# covers the entire solution set, drop the rest of the interval from the solution.");
                    StepHolder.problemComplete = true;
                }
            }
            else if (right < left)
            {
                // With right < left, two "<" signs demand that the center be above left and below
                // the smaller right, e.g. 5<x<2, which is impossible.
                if ((cMultiTxt.Equal1 == "<" || cMultiTxt.Equal1 == "<=") && (cMultiTxt.Equal2 == "<" || cMultiTxt.Equal2 == "<="))
                {
                    StepHolder.add("False", "Since the inequality can never be true, there is no solution.");
                    StepHolder.problemComplete = true;
                }
                else if ((cMultiTxt.Equal1 == ">" || cMultiTxt.Equal1 == ">=") && (cMultiTxt.Equal2 == "<" || cMultiTxt.Equal2 == "<="))
                {
                    // For 5 > x < 2 only the smaller bound matters, giving x < 2.
                    Step = (cMultiTxt.Center.removeFrontOper() + cMultiTxt.Equal2 + cMultiTxt.RightSide.str);
                    StepHolder.add(Step, "Since #" + Step + "# covers the entire solution set, drop the rest of the interval from the solution.");
                    StepHolder.problemComplete = true;
                }
                else if ((cMultiTxt.Equal1 == "<" || cMultiTxt.Equal1 == "<=") && (cMultiTxt.Equal2 == ">" || cMultiTxt.Equal2 == ">="))
                {
                    // For 5 < x > 2 only the larger bound matters, so x is compared to left with
                    // the first sign flipped, giving x > 5.
                    Step = (cMultiTxt.Center.removeFrontOper() + cMultiTxt.FlipEqual1() + cMultiTxt.LeftSide.str);
                    StepHolder.add(Step, "Since #" + Step + "# covers the entire solution set, drop the rest of the interval from the solution.");
                    StepHolder.problemComplete = true;
                }
                else if ((cMultiTxt.Equal1 == ">" || cMultiTxt.Equal1 == ">=") && (cMultiTxt.Equal2 == ">" || cMultiTxt.Equal2 == ">="))
                {
                    string k = null, k2 = null;

                    var exp1 = new Equations.EquationStr(cMultiTxt.Equal1);
                    k = exp1.FlipEqual();

                    var exp2 = new Equations.EquationStr(cMultiTxt.Equal2);
                    k2 = exp2.FlipEqual();

                    // A decreasing chain such as 5 > x > 2 is written the other way round, with
                    // both signs flipped, as 2 < x < 5.
                    Step = (cMultiTxt.RightSide.str + k2 + cMultiTxt.Center.removeFrontOper() + k + cMultiTxt.LeftSide.str);
                    StepHolder.add(Step, "Rewrite the interval so that the left value is less than the right value. This is the correct way to write an interval solution.");
                    StepHolder.problemComplete = true;
                }
            }
            return StepHolder;
        }

        /// <summary>
        /// Forces a decimal result by turning integer literals into decimals before simplifying.
        /// 3/4 becomes 3.0/4, and a radical has ".0" put before each closing parenthesis. Any other
        /// expression comes back as it is.
        /// </summary>
        private string convertIneqSolutionToDecimal(string instr)
        {
            ExprStr ex = new ExprStr(instr);
            string temp = null;
            if (ex.IsFraction)
            {
                temp = ex.str.Replace("/", ".0/");
            }
            else if (ex.hasRadical)
            {
                temp = ex.str.Replace(")", ".0)");
            }
            else
            {
                return ex.str;
            }
            return new PolyOper(temp, probInfo).simplify(false).last;
        }

        /// <summary>
        /// Checks a chain with no variable, such as 1&lt;2&lt;=3, by evaluating each sign against
        /// the numbers. Steps are only added when there is no variable, so a chain with a variable
        /// gives back an empty StepHolder.
        /// </summary>
        public StepHolder compareMultiIneq()
        {
            StepHolder StepHolder = new StepHolder();
            double rightNumber = 0;
            bool hasVar = cMultiTxt.hasVariable();

            if (!hasVar)
            {
                // The full solve runs first, and its steps come before the True or False verdict.
                StepHolder.merge(solve(true));
            
                bool first = false, second = false;
                // The text before the center, minus its sign characters, is the left number. For
                // 1<2<=3 the parts are "1<" and "<=3", giving 1 and 3.
                double leftNumber = Double.Parse(cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Replace("<", "").Replace(">", "").Replace("<", "").Replace(">", "").Replace("=", ""));
                // If nothing is left after the center once signs are removed, the center's own
                // value is used as the right number.
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Replace("<", "").Replace(">", "").Replace("<", "").Replace(">", "").Replace("=", "") == "")
                {
                    rightNumber = cMultiTxt.Center.toDecimal();
                }
                else
                {
                    rightNumber = Double.Parse(cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Replace("<", "").Replace(">", "").Replace("<", "").Replace(">", "").Replace("=", ""));
                }

                // Each of the four sign forms, <=, <, >= and >, is tested against the left part.
                // Only the test that matches the sign can set first.
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains("<") && cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains("="))
                {
                    if (leftNumber < cMultiTxt.Center.toDecimal() || leftNumber == cMultiTxt.Center.toDecimal())
                        first = true;
                }
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains("<") && !cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains("="))
                {
                    if (leftNumber < cMultiTxt.Center.toDecimal())
                        first = true;
                }
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains(">") && cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains("="))
                {
                    if (leftNumber > cMultiTxt.Center.toDecimal() || leftNumber == cMultiTxt.Center.toDecimal())
                        first = true;
                }
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains(">") && !cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[0].Contains("="))
                {
                    if (leftNumber > cMultiTxt.Center.toDecimal())
                        first = true;
                }

                // The same four tests are applied to the right part to set second. For 2<=3 the
                // "<" with "=" test passes.
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains("<") && cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains("="))
                {
                    if (cMultiTxt.Center.toDecimal() < rightNumber || rightNumber == cMultiTxt.Center.toDecimal())
                        second = true;
                    else
                        second = false;
                }
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains("<") && !cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains("="))
                {
                    if (cMultiTxt.Center.toDecimal() < rightNumber)
                        second = true;
                    else
                        second = false;
                }
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains(">") && cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains("="))
                {
                    if (cMultiTxt.Center.toDecimal() > rightNumber || rightNumber == cMultiTxt.Center.toDecimal())
                        second = true;
                }
                if (cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains(">") && !cMultiTxt.str.Replace(cMultiTxt.Center.str, "?").Split('?')[1].Contains("="))
                {
                    if (cMultiTxt.Center.toDecimal() > rightNumber)
                        second = true;
                }

                // The chain is true only when both comparisons hold. Otherwise False is added,
                // unless the last step already reads "NO Solution".
                if (first && second)
                {
                    StepHolder.add("True", "The inequality #" + cMultiTxt.str + "# is true.");
                }
                else if (!(StepHolder.last.Contains("NO Solution")))
                {
                    StepHolder.add("False", "Since the inequality can never be true, there is no solution.");
                }
            }
            return StepHolder;
        }

        /// <summary>
        /// Turns the solution into set-builder text. For x&gt;2 with variable x the result is
        /// &lt;Z&gt;SET,x|x&gt;2&lt;z&gt;. An input that is already a union or intersection is not
        /// solved again.
        /// </summary>
        public StepHolder ConvertFromIneqToSetNotation()
        {
            StepHolder StepHolder = new StepHolder();

            if(!(cMultiTxt.HasIntersection || cMultiTxt.HasUnion))
            {
                // A three-part chain goes through solve, and a single inequality goes through the
                // equation solver.
                if (cMultiTxt.IsMultiIneqStr())
                {
                    StepHolder.merge(solve(true), "Solve #" + cMultiTxt.str + "#.");
                }
                else
                {
                    var solver = new Equations.EquationOperCore(cMultiTxt.str, probInfo, var, cMultiTxt.str);
                    StepHolder.merge(solver.Solve(false, false, false, true, false, false), "Solve #" + cMultiTxt.str + "#.");
                }
                // If solving gave no new text, the original string is kept so the set is built
                // from the input.
                cMultiTxt = new Equations.MultiIneqStr(StepHolder.lastOrOriginal(cMultiTxt.str));
            }
            
            // The markers become the words or and and, and a "+" left right after the word is
            // removed, so the set reads "x>2 or x<-1".
            string ops = cMultiTxt.str.Replace("<Z>U<z>", "U").Replace("<Z>X<z>", "X").Replace("U", "or").Replace("X", "and").Replace("or +", "or ").Replace("and +", "and ");
            string Total = "<Z>SET," + var + "|" + ops + "<z>";

            // No set-notation step is added when the result is all real numbers or no solution.
            if (!StepHolder.allRealNumbers && !StepHolder.noSolution)
            {
                StepHolder.Add(new ProbStep { new Explanation("Use the inequality {0} to build the set notation.", ops), new Explanation("{0}", Total) });
            }
          
            // The graph input is set only when the steps contain no imaginary values.
            if (!StepHolder.toPolyStr().hasImag())
            {
                StepHolder.graphInput = StepHolder.ReplaceUnionWithUnderscore(cMultiTxt.str);
            }

            return StepHolder;
        }
    }
}
