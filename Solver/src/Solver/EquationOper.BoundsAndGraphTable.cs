/*
 * Proves bounds on the real roots of the current equation. It runs synthetic division twice, once
 * for a candidate lower bound and once for an upper bound, and reads the signs of each resulting
 * bottom row. The polynomial comes from the instance's CEqTxt: the right side of a function, or
 * whichever side of an equation is opposite "+y" or zero. Each check appends its division and
 * verdict steps to one StepHolder. Other methods square the equation's right side as a correlation
 * coefficient and turn a table into plotted points, and a few structs group step holders with
 * related strings and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Equations;
using Solver.Core;
using Solver.Points;
using Solver.Solver2.Explanations;
using Solver2.Parser;

namespace Solver
{   
    partial class EquationOper : EquationOperCore
    {   
        /// <summary>
        /// Builds a divisor string for each candidate and divides by it. The low row is tested for
        /// alternating signs and the high row for having no negative terms, and a summary step then
        /// names which bounds hold. rightSide holds the division by the low candidate and leftSide
        /// the division by the high one. If no branch below matches the equation's form, both stay
        /// empty and are still passed to synDiv.
        /// </summary>
        public StepHolder ProveUpperAndLowerBound(ExprStr low, ExprStr high)
        {
            StepHolder localsteps = new StepHolder();
            string rightSide = "";
            string leftSide = "";

            // isAUpperBound starts true and is only ever cleared. isALowerBound tracks which sign
            // the next term must have during the alternation checks, while the two ...Now flags
            // hold the final verdicts used for the summary.
            bool isAUpperBound = true;
            bool isALowerBound = false; //used for checking for alternating signs
            bool isALowerBoundNow = true;
            bool isAnUpperBoundNow = true;

            if (CEqTxt.isFunction())
            {
                // Rewrites the stored equation text in place, replacing every occurrence of the
                // left side's text with "y", so the change persists on this instance after the
                // method returns.
                this.CEqTxt.str = this.CEqTxt.str.Replace(this.CEqTxt.LeftSide.str, "y");
                // The divisor is the variable minus the candidate, so the candidate's sign is
                // flipped: low "-3" gives a divisor like "x+3", and low "+2" gives "x-2".
                if (low.isNegative)
                {
                    rightSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + low.str.Replace("-", "+") + ")";
                }
                else
                {
                    rightSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + low.str.Replace("+", "-") + ")";
                }
                if (high.isNegative)
                {
                    leftSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + high.str.Replace("-", "+") + ")";
                }
                else
                {
                    // For a nonnegative high candidate, a "-" is prepended to its text rather than
                    // replacing a sign, so high "2" produces "(RightSide)/(x-2)".
                    leftSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + "-" + high.str + ")";
                }
            }
            else if (this.CEqTxt.isEquation)
            {
                // When neither side is exactly "+y", the equation is first passed through
                // SetEqualToZero, whose steps are placed before the division steps.
                if (this.CEqTxt.LeftSide.str != "+y" && this.CEqTxt.RightSide.str != "+y")
                {
                    localsteps.merge(SetEqualToZero());
                }
                // The polynomial is taken from the side opposite "+y" or zero. The left side is
                // compared with "0" while the right side is compared with "+0". If both blocks
                // match, the second one's strings replace the first.
                if (this.CEqTxt.LeftSide.str == "+y" || this.CEqTxt.LeftSide.str == "0")
                {
                    if (low.isNegative)
                    {
                        rightSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + low.str.Replace("-", "+") + ")";
                    }
                    else
                    {
                        rightSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + low.str.Replace("+", "-") + ")";
                    }
                    if (high.isNegative)
                    {
                        leftSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + high.str.Replace("-", "+") + ")";
                    }
                    else
                    {
                        leftSide = "(" + this.CEqTxt.RightSide.str + ")/(" + this.CEqTxt.RightSide.getVar(0) + "-" + high.str + ")";
                    }
                }
                if (this.CEqTxt.RightSide.str == "+y" || this.CEqTxt.RightSide.str == "+0")
                {
                    if (low.isNegative)
                    {
                        rightSide = "(" + this.CEqTxt.LeftSide.str + ")/(" + this.CEqTxt.LeftSide.getVar(0) + low.str.Replace("-", "+") + ")";
                    }
                    else
                    {
                        rightSide = "(" + this.CEqTxt.LeftSide.str + ")/(" + this.CEqTxt.LeftSide.getVar(0) + low.str.Replace("+", "-") + ")";
                    }
                    if (high.isNegative)
                    {
                        leftSide = "(" + this.CEqTxt.LeftSide.str + ")/(" + this.CEqTxt.LeftSide.getVar(0) + high.str.Replace("-", "+") + ")";
                    }
                    else
                    {
                        leftSide = "(" + this.CEqTxt.LeftSide.str + ")/(" + this.CEqTxt.LeftSide.getVar(0) + "-" + high.str + ")";
                    }
                }
            }
            StepHolder stepsOper = new StepHolder();
            // synDiv runs on the quotient string built above. CreateMoreSteps wraps its steps
            // under a single "Apply the synthetic division" heading before they join localsteps.
            stepsOper.merge(new CompoundExprOper(rightSide, this.ProbInfo).synDiv());
            stepsOper.CreateMoreSteps("Apply the synthetic division for #" + low + "#.");
            localsteps.merge(stepsOper);
            // The last step's result is read as the bottom row of the division, so the signs
            // tested below belong to that row and not to the original polynomial.
            PolyStr pstr = new PolyStr(localsteps.last);
            // Collapses doubled signs so each term reports a single sign. For example, "x^2+-3x+2"
            // becomes "x^2-3x+2", and its second term is then read as negative.
            if (pstr.str.Contains("+-") || pstr.str.Contains("-+") || pstr.str.Contains("-(+") || pstr.str.Contains("+(-"))
            {
                pstr.str = pstr.str.Replace("+-", "-").Replace("-+", "-").Replace("+(-", "-").Replace("-(+", "-");
            }
            // Alternation check: the first term sets the sign expected next, and isALowerBoundNow
            // becomes false when a term that should be negative is not, or when a term that should
            // be positive is negative.
            foreach (ExprStr expr in pstr.getExprAll())
            {
                // For a row with signs +, -, +, the first term sets isALowerBound true. The
                // negative second term matches and flips it to false, and the positive third term
                // matches too, so isALowerBoundNow stays true. Signs +, +, - fail at the second
                // term. An empty term list leaves the flag true.
                if (expr.id == 0)
                {
                    isALowerBound = !expr.isNegative;
                }
                else
                {
                    if (isALowerBound)
                    {
                        if (!expr.isNegative)
                        {
                            isALowerBoundNow = false;
                        }
                        isALowerBound = false;
                    }
                    else
                    {
                        if (expr.isNegative)
                        {
                            isALowerBoundNow = false;
                        }
                        isALowerBound = true;
                    }
                }
            }

            // Only a passing lower bound gets its expression simplified into extra steps; a
            // failing candidate gets just the negative verdict step.
            if (isALowerBoundNow)
            {
                localsteps.add("Lower Bound: " + low, "Since the signs in the bottom row of the synthetic division alternate, #" + low + "# is a lower bound.", "", "", false, false, false, false);
                localsteps.merge(new ExprOper(low.str, this.ProbInfo).simplify());
            }
            else
            {
                localsteps.add(low + " is not a lower bound", "Since the signs in the bottom row of the synthetic division are not alternate, #" + low + "# is not a lower bound.", "", "", false, false, false, false);
            }
            StepHolder stepsOper2 = new StepHolder();
            stepsOper2.merge(new CompoundExprOper(leftSide,  this.ProbInfo).synDiv());
            stepsOper2.CreateMoreSteps("Apply the synthetic division for #" + high + "#.");
            localsteps.merge(stepsOper2);
            PolyStr pstr2 = new PolyStr(localsteps.last);
            if (pstr2.str.Contains("+-") || pstr2.str.Contains("-+") || pstr2.str.Contains("-(+") || pstr2.str.Contains("+(-"))
            {
                pstr2.str = pstr2.str.Replace("+-", "-").Replace("-+", "-").Replace("+(-", "-").Replace("-(+", "-");
            }
            // Any negative term clears isAUpperBound through the first check, whatever its
            // position, so the verdict rests on whether any term is negative. A row 1, 5, 2
            // passes, and 1, -1, 3 fails.
            foreach (ExprStr expr in pstr2.getExprAll())
            {
                if (expr.isNegative)
                {
                    isAUpperBound = false;
                }

                if (expr.id == 0)
                {
                    isALowerBound = !expr.isNegative;
                }
                else
                {
                    if (isALowerBound)
                    {
                        isALowerBound = false;
                    }
                    else
                    {
                        if (expr.isNegative)
                        {
                            isAUpperBound = false;
                        }
                        isALowerBound = true;
                    }
                }

            }
            // isAnUpperBoundNow mirrors isAUpperBound so the summary below can test both verdicts
            // under matching names.
            if (isAUpperBound)
            {
                localsteps.add("Upper Bound: " + high, "Since all of the signs in the bottom row of the synthetic division are positive, #" + high + "# is an upper bound.", "", "", false, false, false, false);
                localsteps.merge(new ExprOper(high.str, this.ProbInfo).simplify());
                isAnUpperBoundNow = true;
            }
            else
            {
                localsteps.add(high + " is not an upper bound", "Since not all of the signs in the bottom row of the synthetic division are positive, #" + high + "# is not an upper bound.", "", "", false, false, false, false);
                isAnUpperBoundNow = false;
            }
            // The four branches cover every combination of the two verdicts. Only when both hold
            // does the summary say all real roots lie between the candidates. Each explanation
            // fills its {0} and {1} slots with the low and high values parsed through
            // SolverParser.MakeNode.
            if ((isALowerBoundNow & isAnUpperBoundNow))
            {
                ProbStep step = new ProbStep();
                step.Add(new Explanation("All the real roots lie between {0} and {1}.", new object[] { SolverParser.MakeNode(low.str), SolverParser.MakeNode(high.str) }));
                step.Add(new Explanation("{0} is a lower bound", new object[] { SolverParser.MakeNode(low.str) }));
                step.Add(new Explanation("{0} is an upper bound", new object[] { SolverParser.MakeNode(high.str) }));
                localsteps.Add(step);
            }
            else if (!isAnUpperBoundNow & isALowerBoundNow)
            {
                ProbStep step = new ProbStep();
                step.Add(new Explanation("All the real roots do not lie between {0} and {1}.", new object[] { SolverParser.MakeNode(low.str), SolverParser.MakeNode(high.str) }));
                step.Add(new Explanation("{0} is a lower bound", new object[] { SolverParser.MakeNode(low.str) }));
                step.Add(new Explanation("{0} is not an upper bound", new object[] { SolverParser.MakeNode(high.str) }));
                localsteps.Add(step);
            }
            else if (!isALowerBoundNow & isAnUpperBoundNow)
            {
                ProbStep step = new ProbStep();
                step.Add(new Explanation("All the real roots do not lie between {0} and {1}.", new object[] { SolverParser.MakeNode(low.str), SolverParser.MakeNode(high.str) }));
                step.Add(new Explanation("{0} is not a lower bound", new object[] { SolverParser.MakeNode(low.str) }));
                step.Add(new Explanation("{0} is an upper bound", new object[] { SolverParser.MakeNode(high.str) }));
                localsteps.Add(step);
            }
            else
            {
                ProbStep step = new ProbStep();
                step.Add(new Explanation("All the real roots do not lie between {0} and {1}.", new object[] { SolverParser.MakeNode(low.str), SolverParser.MakeNode(high.str) }));
                step.Add(new Explanation("{0} is not a lower bound", new object[] { SolverParser.MakeNode(low.str) }));
                step.Add(new Explanation("{0} is not an upper bound", new object[] { SolverParser.MakeNode(high.str) }));
                localsteps.Add(step);
            }

            return localsteps;
        }
        /// <summary>
        /// coefficient Of Determinaton
        /// </summary>
        public StepHolder coefficientOfDetermination()
        {
            StepHolder localsteps = new StepHolder();
            localsteps.startPoly = "r^+2^=";
            localsteps.add("(" + this.CEqTxt.RightSide + ")^+2^", "The coefficient of determination #r^+2^# can be found by taking the square of the coefficient of correlation #r# and is used to determine the goodness of fit in regression analysis.", "", "", false, false, false, false);
            StepHolder stepsOper = new StepHolder();
            stepsOper.merge(new PolyOper("(" + this.CEqTxt.RightSide + ")^+2^", this.ProbInfo).simplify(false));
            stepsOper.CreateMoreSteps("Simplify.");
            localsteps.merge(stepsOper);
            return localsteps;
        }
        /// <summary>
        /// graphTable()
        /// </summary>
        public StepHolder GraphTable(string table)
        {
            StepHolder localsteps = new StepHolder();
            // The raw table text is converted into a point list string first. That same string
            // then feeds both a second PointListOper and the PointListStr that graphPoints plots.
            string points = new PointListOper(table, this.ProbInfo).ChangeTableToPoints(table);
            StepHolder stepsOper = new StepHolder();
            stepsOper.merge(new PointListOper(points, this.ProbInfo).graphPoints(new PointListStr(points)), "Plot the points on the graph.");
            localsteps.merge(stepsOper);
            // graphInput separates points with "_" instead of ",", so "(1,2),(3,4)" is stored as
            // "(1,2)_(3,4)".
            localsteps.graphInput = points.Replace("),(", ")_(");
            return localsteps;
        }

        /// <summary>
        /// Groups three strings whose fields are named for interval, inequality and set forms.
        /// </summary>
        private struct AllIntervalForms
        {
            public string Interval;
            public string Inequality;
            public string Set;
        }

        /// <summary>
        /// Pairs a StepHolder with a map from double keys to string values.
        /// </summary>
        internal struct DomainValuesAndSteps
        {
            public StepHolder DomainSteps;
            public Dictionary<double, string> Values;
        }

        /// <summary>
        /// Bundles a StepHolder, several working strings and an EquationStr so they can be passed
        /// around as one value.
        /// </summary>
        internal struct SetGraphInfo
        {
            internal StepHolder localsteps;

            internal string tempResult;

            internal string start;

            internal string newStr;

            internal string newStr1;

            internal string newStr2;

            internal Solver.Equations.EquationStr newCEqTxt;

        }



    }
}
