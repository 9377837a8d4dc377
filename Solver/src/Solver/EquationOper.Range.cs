/*
 * Works out the range of the current equation as a series of explained steps, returned in a
 * StepHolder together with a graph input string. The equation is first rewritten in x and y. Early
 * exits then handle three cases: horizontal lines, the case solved by
 * RangeForNumFracToVarExponent, and fractions whose simplified form loses the fraction. Otherwise
 * one of four strategies runs: the domain of the inverse, offsets of absolute value and radical
 * terms, the vertex of a parabola, or the bounds of a trig term. The branches share state through
 * the CEqTxt and Var fields, which several of them overwrite, and through locals such as
 * graphInitialize that the closing summary reuses. Most paths then build the graph input, add a
 * closing summary step and, when the original equation has a variable in a denominator, append its
 * asymptotes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.Core;
using Solver.Points;
using Solver.Solver2.Explanations;


namespace Solver
{
    // ReSharper disable once InconsistentNaming
    internal partial class EquationOper : EquationOperCore
    {
        /// <summary>
        ///     Find the range.
        /// </summary>
        /// <returns>returns the stepholder with the problem solved.</returns>
        public StepHolder Range()
        {
            // Set up returned stepholder
            var sH = new StepHolder();
            // The equation as given, before the x/y conversion, is kept so the asymptote check at
            // the end tests the original form rather than the rewritten one.
            var origsup = CEqTxt;
            // Despite its name, this flag becomes true whenever a branch adds its own range
            // explanation; the generic closing explanation for a set-notation answer is only added
            // while it is still false.
            bool rangeExplanationNotAdded = false;

            // Later checks compare the left side to y and swap x and y by text replacement, so the
            // conversion has to happen before any of them inspect CEqTxt.
            CEqTxt = new EquationStr(ConvertEqToXYEq(CEqTxt.str));

            // dummy vars
            var newFunction = "";
            var range = "";
            // origon keeps the converted equation text; the graph input at the end is built from
            // it, unaffected by later reassignments of CEqTxt.
            var origon = CEqTxt.str;
            // Only the absolute value and radical branch fills graphInitialize, so on every other
            // path the closing explanation that uses it gets an empty string.
            var graphInitialize = "";

            // For linear equations, the steps of solving the equation are merged in before any
            // range step.
            if(CEqTxt.IsLinear)
                sH.merge(Solve());

            // The trig branch uses this variable text to count how many right-side terms contain
            // it.
            var varNoConsts = CEqTxt.RightSide.getVarNoConstants();

            // A linear equation whose right side has no variable and whose left side, after
            // dropping a leading plus, is exactly y is a horizontal line such as y=4, with the
            // single value 4 as its range.
            if(CEqTxt.IsLinear && 
                new EquationStr(CEqTxt.str).RightSide.getVarNoConstants() == "" && 
                CEqTxt.LeftSide.replaceFrontPlus() == "y")
            {
                // s is the constant right side with a leading plus removed, so y=+4 gives 4 both
                // in the set and in the point (0,4).
                var s = new EquationStr(CEqTxt.str).RightSide.replaceFrontPlus();
                sH.add("<Z>SET," + s + "<z>", "#" + CEqTxt.str + "# is a straight line perpendicular to " +
                                              "the y-axis at point #(0," + s + ")#, which means that the " +
                                              "range is a set of one value #<Z>SET," + s + "<z>#.");

                // This early return skips the closing summary and the asymptote handling, so the
                // graph input is set here to the equation itself.
                sH.graphInput = CEqTxt.str;
                return sH;
            }

            // A non-empty last step means the helper recognised and solved the case; an empty one
            // means the general checks below take over.
            var rangeForNumFracToVarExponentStep = RangeForNumFracToVarExponent();
            if(rangeForNumFracToVarExponentStep.last != "")
            {
                sH.merge(rangeForNumFracToVarExponentStep);

                sH.graphInput = CEqTxt.str;
                return sH;
            }


            // Set when an equation with an absolute value or radical also has a right-side term
            // with a variable but with neither, such as y=|x|+x; a multi-term equation like that
            // is not taken by the absolute value and radical branch.
            bool weCouldntBalance = false;

            if((CEqTxt.hasABS || CEqTxt.hasRadical) )
            {
                foreach(var s in CEqTxt.RightSide.getExprAll())
                {
                    if(!s.hasABS && !s.hasRadical && s.hasVariable())
                    {
                        weCouldntBalance = true;
                    }
                }
            }


            // The inverse-function method runs only when there is no absolute value, no variable
            // under a radical, no trig function and no quadratic that forms a parabola; those
            // cases have their own branches below.
            if(!CEqTxt.hasABS && !CEqTxt.hasVarInRadical() && !CEqTxt.hasTrig &&
                (!(CEqTxt.IsQuadratic(Var) && new ConicStr(CEqTxt.str).IsParabola)))
            {
                #region Special Checks

                // Comma-separated y values collected from the excluded x values of a cancelled
                // fraction; it stays empty when there are none.
                string functionHolds = "";

                // Look for answers in the graph by first checking the graph for asymptotes by checking the y values.
                var oneEquaton = new EquationStr(CEqTxt.str.Replace("x", "(?)").Replace("y", "(x)").Replace("(?)", "(y)"));

                if(CEqTxt.RightSide.isFraction())
                {
                    // CEqTxt is set back to this reference after the Simplify call, so Domain
                    // works on the equation as it was before that call.
                    var origCEqTxt = CEqTxt;
                    // oneEquaton swaps x and y through a placeholder, so y=x+1 becomes (x)=(y)+1;
                    // it must be quadratic or of degree one in y for the hole check to run.
                    if((oneEquaton.IsQuadratic("y")) || oneEquaton.RightSide.FindDegreeLagrange("y", 1) == 1)
                    {
                        // Proceeds only when the simplified right side is no longer a fraction,
                        // meaning the denominator cancelled, as when (x^2-4)/(x-2) simplifies to
                        // x+2.
                        if(!new CompoundExprStr(
                            new EquationStr(Simplify(false).lastOrOriginal(CEqTxt.str)).RightSide.str).IsFraction)
                        {
                            CEqTxt = origCEqTxt;
                            // Domain(true) reports the excluded x values; when the domain is not
                            // all reals, its last step holds them as equations such as x=2.
                            StepHolder tender = Domain(true);

                            if(!tender.Defined)
                            {
                                var startPoints = new Collection<PointStr>();

                                // The last domain step is read as a system with one equation per
                                // excluded x, so several exclusions give several y values.
                                var b = new EquationSystemStr(tender.last);
                                var equationStrs = b.getAllEq();
                                foreach(EquationStr equationStr in equationStrs)
                                {
                                    var rhs = equationStr.RightSide.str;
                                    // The excluded x is nudged by 0.000001 so the polynomial is
                                    // read just beside the hole, then rounded to four decimals;
                                    // for example a hole at x=2 on y=x+1 gives 3.000001, read as 3,
                                    // and a hole at x=1/2 on y=x gives 0.5.
                                    double val = System.Math.Round(new PolyStr(CEqTxt.RightSide.str).evaluate((new ExprStr(rhs).toDecimal()+.000001)), 4);
                                    startPoints.Add(new PointStr("("+rhs+","+Convert.ToString(val)+")"));

                                    // Each value is followed by a comma; the trailing one is
                                    // trimmed after the loops.
                                    functionHolds += val + ",";
                                }
                            }
                        }
                    }
                }
                functionHolds = functionHolds.TrimEnd(',');

                if(functionHolds != "")
                {
                    // With a single value v, this gives (-INFINITY,v)<Z>U<z>(v,+INFINITY), which
                    // is all reals except v.
                    var doubleOrTriple = "(-INFINITY," + functionHolds + ")<Z>U<z>(" + functionHolds + ",+INFINITY)";

                    // With several values, each one closes an interval and opens the next, in the
                    // order they appear in functionHolds: values 3,5 give
                    // (-INFINITY,3)U(3,5)U(5,+INFINITY), with the union tags between the pieces.
                    if(functionHolds.Contains(","))
                    {
                        doubleOrTriple = "(-INFINITY,";
                        var fnl = functionHolds.Split(',');
                        foreach (var s in fnl)
                        {
                            doubleOrTriple += s + ")<Z>U<z>(" + s + ",";
                        }

                        doubleOrTriple += "+INFINITY)";
                    }

                    // The step states the interval form and then the set form that excludes the
                    // same values. Returning here skips the inverse method and the closing
                    // summary.
                    var holdsStep = new ProbStep();
                    holdsStep.Add(new Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", "y"));
                    holdsStep.Add(new Explanation("{0}", doubleOrTriple));
                    holdsStep.Add(new Explanation("{0}", "<Z>SET,y|y$" + functionHolds + "<z>"));
                    sH.Add(holdsStep);

                    sH.graphInput = CEqTxt.str;
                    return sH;
                }

                #endregion

                // For other functions, the range is found as the domain of the inverse. A
                // non-empty result replaces CEqTxt, so the pieces below are taken from the
                // inverse's right side.
                var inverseRange = InverseRange();
                if(inverseRange.last != "")
                {
                    CEqTxt = new EquationStr(inverseRange.last);
                }

                // A result containing "not" counts as failure and ends with a fixed message,
                // returning before any graph input or summary is built.
                if(inverseRange.last.Contains("not"))
                {
                    sH.add("Range could not be determined."
                        , "The range could not be determined algebraically.");
                    return sH;
                }


                // The inverse's right side can hold several comma-separated expressions. Each is
                // wrapped as f(x)= for FunctionOper's domain, whose steps are merged into
                // inverseRange.
                var pieces = CEqTxt.RightSide.str.Split(',');
                // Every path through the loop body ends with break, so only pieces[0] is ever
                // examined.
                for(int i = 0
                    ;i < pieces.Length
                    ;i++)
                {
                    newFunction = "f(x)=" + pieces[i];
                    inverseRange.merge(new FunctionOper(newFunction, ProbInfo).domain());

                    // For a restricted domain, an answer in list form (marked by <N>), an
                    // inequality or a set is kept whole, while any other equation, such as x=...,
                    // contributes only its right side.
                    if(!inverseRange.allRealNumbers)
                    {
                        if(inverseRange.last.Contains("<N>") || new EquationStr(inverseRange.last).IsInequality)
                        {
                            range = inverseRange.last;
                            break;
                        }
                        // This function is a way of checking for [-7,Infinity)
                        if(inverseRange.last.Contains("SET"))
                        {
                            range = inverseRange.last;
                            break;
                        }
                        else
                        {
                            range = new EquationStr(inverseRange.last).RightSide.str;
                            break;
                        }
                    }

                    // An unrestricted domain keeps the last step exactly as given.
                    range = inverseRange.last;
                    break;
                }

                // Stray commas at the ends are trimmed and " ," separators read as alternatives,
                // so "x<1 ,x>3" becomes "x<1 or x>3".
                range = range.Trim(',').Replace(" ,", " or ");

                sH.add(range, "The range is the set of all valid #y# values. Use the graph to find the range."); 
                // The inverse's domain step sets allRealNumbers; surjective_onTo and the graph read it here.
                sH.allRealNumbers = inverseRange.allRealNumbers;
                rangeExplanationNotAdded = true;

            }
            else if((CEqTxt.hasABS || CEqTxt.hasRadical) && CEqTxt.RightSide.numberOfTerms == 1 || 
                (CEqTxt.hasABS || CEqTxt.hasRadical) && (CEqTxt.RightSide.numberOfTerms > 1 && !weCouldntBalance))
            {
                #region Absolute Value && Square Root Check

                // fractionString is appended to the explanations below when the first right-side
                // term has an absolute value or radical in its denominator.
                var fractionString = "";
                bool canNotBeZero = false;
                // Only the first term's denominator is inspected. canNotBeZero turns every bound
                // in this branch from inclusive to strict, because a denominator cannot reach
                // zero.
                if(CEqTxt.RightSide.getExpr(0).hasABSDenominator() || CEqTxt.RightSide.getExpr(0).hasRadicalDenominator())
                {
                    canNotBeZero = true;
                    if (CEqTxt.RightSide.getExpr(0).hasRadicalDenominator())
                    {
                        fractionString = " The square root is in the denominator, which means it can not be zero.";
                    }
                    else
                    {
                        fractionString = " The absolute value is in the denominator, which means it can not be zero.";
                    }
                }

                // ceqHolder keeps the equation before the replacements below, so the choice of
                // explanation still sees the radicals and absolute values that CEqTxt loses.
                var ceqHolder = new EquationStr(CEqTxt.str);

                // ineqGraph, graphInitialize and text hold the answer as an inequality, an
                // interval and a set. Solve() later runs on the inequality, the closing step uses
                // the interval, and the explanations use all three; a later addend can overwrite
                // an earlier one.
                var ineqGraph = CEqTxt.str;
                var text = CEqTxt.str;
                graphInitialize = CEqTxt.str;
                var isAllReal = false;


                bool useVertex = false;
                bool isMinMax = false;
                bool useVertexOpp = false;
                bool useStartingPointOpp = false;

                // The right side is parsed into its top-level addends so each radical or absolute
                // value term can be handled on its own.
                foreach (global::Solver2.Node addition in
                    global::Solver2.Parser.SolverParser.MakeNode(CEqTxt.RightSide.str).EnumerateOver<global::Solver2.Operators.BinaryOperators.Addition>().ToList())
                {

                    var adjustedStrings = new CompoundExprStr(addition.ToSolverFormat());

                    // A fraction with a radical in both numerator and denominator is left to the checks below.
                    if(adjustedStrings.hasRadical &&
                        !(adjustedStrings.IsFraction && adjustedStrings.hasVarInDenom() && adjustedStrings.numerator.hasRadical))
                    {
                        // sqrtObj gives the radical's index, its variable and the expression under
                        // it.
                        var sqrtObj = new RadicalExprStr(adjustedStrings.str);

                        // Even indexed radicals it can never be negative.
                        if(sqrtObj.index % 2 == 0)
                        {
                            #region Even Radical

                            // The degree of the radicand, taken with FindDegreeLagrange, decides
                            // between the offset method and the extrema method.
                            var insideOfRadical = sqrtObj.insideRadical();
                           
                            // Odd degree inside
                            if(insideOfRadical.FindDegreeLagrange(sqrtObj.getVar(), 10) % 2 != 0)
                            {
                                // An odd-degree radicand takes every value, so the radical covers
                                // zero upward and the range starts at whatever constant remains.
                                if(adjustedStrings.isNegative)
                                {
                                    // "-".
                                    useStartingPointOpp = true;

                                    // Replacing the radical term with -(+0) leaves only the other
                                    // terms, and simplifying them gives the bound. For
                                    // y=-sqrt(x)+5, the right side becomes -(+0)+5, so ans is 5
                                    // and the range is y<=5.
                                    CEqTxt = new EquationStr(CEqTxt.str.Replace(adjustedStrings.str, "-(+0)"));

                                    var ans = new PolyOper(CEqTxt.RightSide.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.RightSide.str);
                                    // Check if we're careful about abs.
                                    if(canNotBeZero)
                                    {
                                        ineqGraph = CEqTxt.LeftSide.str + "<" + ans;
                                        graphInitialize = "(-INFINITY," + ans + ")";
                                        text = "<Z>SET,y|y<" + ans + "<z>";
                                    }
                                    else
                                    {
                                        ineqGraph = CEqTxt.LeftSide.str + "<=" + ans;
                                        graphInitialize = "(-INFINITY," + ans + "]";
                                        text = "<Z>SET,y|y<=" + ans + "<z>";
                                    }
                                }
                                else
                                {
                                    // "+".
                                    CEqTxt = new EquationStr(CEqTxt.str.Replace(adjustedStrings.str, "+(+0)"));

                                    // The positive case mirrors the negative one: y=sqrt(x-3)+2
                                    // becomes +(+0)+2, giving y>=2, or y>2 when the radical sits
                                    // in a denominator.
                                    var ans = new PolyOper(CEqTxt.RightSide.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.RightSide.str);
                                    // Check if we're careful about abs.
                                    if(canNotBeZero)
                                    {
                                        ineqGraph = CEqTxt.LeftSide.str + ">" + ans;
                                        graphInitialize = "(" + ans + ",+INFINITY)";
                                        text = "<Z>SET,y|y>" + ans + "<z>";
                                    }
                                    else
                                    {
                                        ineqGraph = CEqTxt.LeftSide.str + ">=" + ans;
                                        graphInitialize = "[" + ans + ",+INFINITY)";
                                        text = "<Z>SET,y|y>=" + ans + "<z>";
                                    }
                                }
                            }
                                // Even degree inside
                            else if(insideOfRadical.FindDegreeLagrange(sqrtObj.getVar(), 10) > 2)
                            {
                                // An even degree above two uses the same offset method, but sets
                                // useVertex so the explanation speaks of a starting point.
                                useVertex = true; // "=".
                                if(adjustedStrings.isNegative) useStartingPointOpp = true;

                                CEqTxt = new EquationStr(CEqTxt.str.Replace(adjustedStrings.str, adjustedStrings.isNegative ? "-(+0)" : "+(+0)"));

                                var ans = new PolyOper(CEqTxt.RightSide.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.RightSide.str);

                                // Check if we're careful about abs.
                                if(canNotBeZero)
                                {
                                    ineqGraph = CEqTxt.LeftSide.str + (adjustedStrings.isNegative ? "<" : ">") + ans;
                                    graphInitialize = adjustedStrings.isNegative ? "(-INFINITY," + ans + ")" : "(" + ans + ",+INFINITY)";
                                    text = "<Z>SET,y|y" + (adjustedStrings.isNegative ? "<" : ">") + ans + "<z>";
                                }
                                else
                                {
                                    ineqGraph = CEqTxt.LeftSide.str + (adjustedStrings.isNegative ? "<=" : ">=") + ans;
                                    graphInitialize = adjustedStrings.isNegative ? "(-INFINITY," + ans + "]" : "[" + ans + ",+INFINITY)";
                                    text = "<Z>SET,y|y" + (adjustedStrings.isNegative ? "<=" : ">=") + ans + "<z>";
                                }                          
                            }
                            else
                            {
                                // Any other even degree, such as 2, bounds the range between the
                                // absolute minimum and maximum over the interval where the
                                // radicand is non-negative.
                                isMinMax = true;

                                // Find the first point it exists
                                var rsqrt = new EquationOper(sqrtObj.insideRadicalStr + ">=0", ProbInfo, sqrtObj.getVar());

                                // Solving radicand>=0 in the radical's variable gives the interval
                                // where the function exists; if there is no answer or no solution,
                                // the three range strings keep their earlier values.
                                var domain = rsqrt.Solve();
                                if(domain.last != "" && !domain.noSolution)
                                {
                                    sH.merge(domain, "Set the inside of the radical greater than or equal to zero and solve.");

                                    var sol = new SolutionSet(domain.last);

                                    // Find the max and min values on that interval
                                    var radOhno = new FunctionOper("f(x)=" + CEqTxt.RightSide.str, ProbInfo);

                                    // absoluteExtremaOnInterval receives the left and right bounds
                                    // of the solved interval.
                                    sH.merge(radOhno.absoluteExtremaOnInterval(new ExprStr(sol.leftBound), new ExprStr(sol.rightBound)),
                                        "Find the locations of the absolute extrema.");

                                    // The extrema step is split at its <N> breaks after its labels
                                    // are removed; aee[1] is then used as the minimum and aee[0]
                                    // as the maximum, matching the step explanations below.
                                    var aee = sH.last.Replace("<n>", "").Replace("<N>", "?").
                                        Replace("Absolute Maximum: ", "").Replace("Absolute Minimum: ", "").Split('?');

                                    // Only the x coordinate, the text before the first comma, is
                                    // paired with the equation, so EvaluateFormula computes y
                                    // there; first is y at the minimum and second y at the
                                    // maximum.
                                    var evaluateFormula = new EquationSystemOper(CEqTxt.str + "," + aee[1].Split(',')[0], ProbInfo);
                                    sH.merge(evaluateFormula.EvaluateFormula(), "Solve for #y# at the minimum value.");

                                    var first = sH.rightSide();

                                    evaluateFormula = new EquationSystemOper(CEqTxt.str + "," + aee[0].Split(',')[0], ProbInfo);
                                    sH.merge(evaluateFormula.EvaluateFormula(), "Solve for #y# at the maximum value.");

                                    var second = sH.rightSide(); 

                                    // Bounds of 0 and 2 give 0<=y<=2, the interval [0,2] and the
                                    // matching set.
                                    ineqGraph = first + "<=y<=" + second;
                                    graphInitialize = "[" + first + "," + second + "]";
                                    text = "<Z>SET,y|" + ineqGraph + "<z>";
                                }


                            }

                            #endregion
                        }
                        else
                        {
                            #region Odd Radical
                            // Odd indexed radicals it can always be negative.

                            isAllReal = true;
                            // An odd-index radical takes every real value, so all three forms
                            // become all real numbers, and isAllReal selects the matching
                            // explanation.
                            ineqGraph = "All real numbers";
                            graphInitialize = "(-INFINITY,+INFINITY)";
                            text = "<Z>SET,y|y<Z>E<z><Z>R<z><z>";
                            #endregion
                        }
                    }
                    else if(adjustedStrings.hasABS)
                    {
                        // A negative absolute value term turns the V downward. Replacing it with
                        // -(+0) leaves the constant as the upper bound, so y=-|x-1|+3 gives y<=3.
                        if(adjustedStrings.isNegative)
                        {
                            // Ineq: "-".
                            useVertexOpp = true;

                            CEqTxt = new EquationStr(CEqTxt.str.Replace(adjustedStrings.str, "-(+0)"));

                            var ans = new PolyOper(CEqTxt.RightSide.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.RightSide.str);

                            if(canNotBeZero)
                            {
                                ineqGraph = CEqTxt.LeftSide.str + "<" + ans;
                                graphInitialize = "(-INFINITY," + ans + ")";
                                text = "<Z>SET,y|y<" + ans + "<z>";
                            }
                            else
                            {
                                ineqGraph = CEqTxt.LeftSide.str + "<=" + ans;
                                graphInitialize = "(-INFINITY," + ans + "]";
                                text = "<Z>SET,y|y<=" + ans + "<z>";
                            }
                        }
                        else
                        {
                            // For a positive absolute value term, y=|x|-2 becomes +(+0)-2, which
                            // gives y>=-2.
                            CEqTxt = new EquationStr(CEqTxt.str.Replace(adjustedStrings.str, "+(+0)"));

                            var ans = new PolyOper(CEqTxt.RightSide.str, ProbInfo).simplify(false).lastOrOriginal(CEqTxt.RightSide.str);

                            if(canNotBeZero)
                            {
                                ineqGraph = CEqTxt.LeftSide.str + ">" + ans;
                                graphInitialize = "(" + ans + ",+INFINITY)";
                                text = "<Z>SET,y|y>" + ans + "<z>";
                            }
                            else
                            {
                                ineqGraph = CEqTxt.LeftSide.str + ">=" + ans;
                                graphInitialize = "[" + ans + ",+INFINITY)";
                                text = "<Z>SET,y|y>=" + ans + "<z>";
                            }
                        }
                    }
                    else if(ineqGraph == CEqTxt.str)
                    {
                        // A plain addend sets all real numbers only if no earlier addend changed
                        // ineqGraph, and a later radical or absolute value addend can still
                        // overwrite it.
                        ineqGraph = "All real numbers";
                        graphInitialize = "(-INFINITY,+INFINITY)";
                        text = "<Z>SET,y|y<Z>E<z><Z>R<z><z>";
                    }

                }

                // The explanation is picked from the original equation and the loop's flags,
                // tested in this order: odd radical, min-max, vertex, radical denominator, and
                // finally the starting-point wording.
                if(ceqHolder.hasRadical && !ceqHolder.hasABS)
                {
                    if(isAllReal)
                    {
                        var radicalStep = new ProbStep();
                        radicalStep.Add(new Explanation("The range of an odd indexed radical is all real numbers."));
                        radicalStep.Add(new Explanation("{0}", graphInitialize));
                        radicalStep.Add(new Explanation("{0}", text));
                        sH.Add(radicalStep);
                    }
                    else if(isMinMax)
                    {
                        var radicalStep = new ProbStep();
                        radicalStep.Add(new Explanation("The range is the values that fall between the minimum and maximum values."));
                        radicalStep.Add(new Explanation("{0}", graphInitialize));
                        radicalStep.Add(new Explanation("{0}", text));
                        sH.Add(radicalStep);
                    }
                    else if(useVertex)
                    {
                        if(useStartingPointOpp)
                        {
                            var radicalStep = new ProbStep();
                            radicalStep.Add(new Explanation("The range of a negative even indexed radical starts at its starting point and extends to negative infinity." + fractionString));
                            radicalStep.Add(new Explanation("{0}", graphInitialize));
                            radicalStep.Add(new Explanation("{0}", text));
                            sH.Add(radicalStep);
                        }
                        else
                        {
                            var radicalStep = new ProbStep();
                            radicalStep.Add(new Explanation("The range of an even indexed radical starts at its starting point and extends to infinity." + fractionString));
                            radicalStep.Add(new Explanation("{0}", graphInitialize));
                            radicalStep.Add(new Explanation("{0}", text));
                            sH.Add(radicalStep);
                        }
                    }
                    else if(ceqHolder.RightSide.hasRadicalInDenom())
                    {
                        #region Radical Denominator
                        var rsq = new PolyFunctionEquationOper(ceqHolder.str, ProbInfo);
                        
                        // asymptotes.
                        var correctRespect = rsq.FindAsymptotes();
                        // The bound comes from the asymptote step. Its second <N>-separated line
                        // is taken after the colon and read as an equation, and the right side is
                        // kept.
                        var sideR = new EquationStr(correctRespect.last.Replace("<N>", "?").Replace("<n>", "").Split('?')[1].Split(':')[1].Trim()).RightSide.str;

                        bool isNeg = false;
                        string num = "0";

                        bool hasVarSomewhere = false;


                        foreach(var poly in ceqHolder.RightSide.getExprAll())
                        {
                            // A negative term, or a negative expression inside the first factor of
                            // the denominator, flips the bound below the asymptote value. A
                            // numeric addend is kept in num as a shift, and any other variable
                            // term outside a radical denominator sets hasVarSomewhere.
                            if(poly.denominator.hasRadical &&
                                (poly.isNegative || new CompoundExprStr(poly.denominator.getFactor(0).insideParen.str).isNegative))
                            {
                                // ANYTIME THE ASYMPTOTES ARE FOUND, IF IT'S THE RADICAL THAT IS IN THE DENOMINATORS THEN YOU HAVE TO FLIP THE SIGN;
                                isNeg = true;
                            }
                            else if (poly.IsNumeric())
                            {
                                num = poly.str;
                            }
                            else if(poly.hasVariableNoConst && !poly.denominator.hasRadical)
                            {
                                hasVarSomewhere = true;
                            }
                        }


                        // Only when no such variable term exists is the asymptote plus num used as
                        // a bound: an asymptote value 0 with num 3 gives y>3, or y<3 when flipped.
                        // Otherwise this case adds no explanation step.
                        if(!hasVarSomewhere)
                        {
                            var last = new PolyOper(sideR + "+(" + num + ")", ProbInfo).simplify(false).lastOrOriginal(sideR);
                            
                            var p = new ProbStep();
                            p.Add(new Explanation("The range is the set of all valid {0} values. Use the graph to find the range.", "y"));
                            if(isNeg)
                            {
                                // Leading plus signs left by simplification are stripped before
                                // the bound is shown.
                                p.Add(new Explanation("{0}", "(-INFINITY," + last.TrimStart('+') + ")"));
                                p.Add(new Explanation("{0}", "<Z>SET,y|y<" + last.TrimStart('+') + "<z>"));
                            }
                            else
                            {
                                p.Add(new Explanation("{0}", "(" + last.TrimStart('+') + ",+INFINITY)"));
                                p.Add(new Explanation("{0}", "<Z>SET,y|y>" + last.TrimStart('+') + "<z>"));
                            }
                            
                            sH.Add(p);
                        }
                        #endregion
                    }
                    else  // Possible min or max is found here.
                    {
                        // FindSqrtEndPoint supplies the starting point for the wording; when it
                        // returns an empty string, the sentence is given without a point.
                        var one = new EquationOper(ceqHolder.str, ProbInfo, "y").FindSqrtEndPoint().last;

                        if(useStartingPointOpp) // -
                        {
                            Explanation exp;

                            if (one == "") exp = new Explanation("The range of a negative even indexed radical starts at its starting point and extends to negative infinity." + fractionString);
                            else
                                exp = new Explanation("The range of a negative even indexed radical starts at its starting point {0} and extends to negative infinity." + fractionString, one);

                            var radicalStep = new ProbStep();
                            radicalStep.Add(exp);
                            radicalStep.Add(new Explanation("{0}", graphInitialize));
                            radicalStep.Add(new Explanation("{0}", text));
                            sH.Add(radicalStep);
                        }
                        else
                        {
                            Explanation exp;

                            if (one == "") exp = new Explanation("The range of an even indexed radical starts at its starting point and extends to infinity." + fractionString);
                            else
                                exp = new Explanation("The range of a even indexed radical starts at its starting point {0} and extends to infinity." + fractionString, one);

                            var radicalStep = new ProbStep();
                            radicalStep.Add(exp);
                            radicalStep.Add(new Explanation("{0}", graphInitialize));
                            radicalStep.Add(new Explanation("{0}", text));
                            sH.Add(radicalStep);
                            rangeExplanationNotAdded = true;
                        }
                    }
                }
                else if(ceqHolder.hasABS && ceqHolder.hasRadical)
                {
                    var absRadicalStep = new ProbStep();
                    // The explanation text states a lower bound of 0, while the interval and set
                    // shown come from the loop above.
                    absRadicalStep.Add(new Explanation("The range of an absolute value and square root expression is all values greater than or equal to {0}" + fractionString, 0));
                    absRadicalStep.Add(new Explanation("{0}", graphInitialize));
                    absRadicalStep.Add(new Explanation("{0}", text));
                    sH.Add(absRadicalStep);
                    rangeExplanationNotAdded = true;
                }
                else if(!ceqHolder.hasRadical && ceqHolder.hasABS)
                {
                    if(useVertexOpp)
                    {
                        var absStep = new ProbStep();
                        absStep.Add(new Explanation("The absolute value expression has a V shape. The range of a negative absolute value expression starts at its vertex and extends to negative infinity." + fractionString));
                        absStep.Add(new Explanation("{0}", graphInitialize));
                        absStep.Add(new Explanation("{0}", text));
                        sH.Add(absStep);
                        rangeExplanationNotAdded = true;
                    }
                    else
                    {
                        var absStep = new ProbStep();
                        absStep.Add(new Explanation("The absolute value expression has a V shape. The range of a positive absolute value expression starts at its vertex and extends to infinity." + fractionString));
                        absStep.Add(new Explanation("{0}", graphInitialize));
                        absStep.Add(new Explanation("{0}", text));
                        sH.Add(absStep);
                        rangeExplanationNotAdded = true;
                    }
                }

                // The chosen inequality replaces the equation and Var becomes y, so Solve() runs
                // on it in y and its steps close the branch. Var also names the variable in the
                // closing set notation.
                CEqTxt = new EquationStr(ineqGraph);
                Var = "y";

                sH.merge(Solve());

                #endregion
            }
            else if(CEqTxt.IsQuadratic(Var))
            {
                // Of the components requested from ConicComponents, the last step is read below as
                // the vertex point.
                var findMins = new ConicOper(CEqTxt.str, ProbInfo).ConicComponents(false, true, false, false, false, false, false, true);
                sH.merge(findMins, "Locate the vertex of the parabola.");

                // The open direction is read from the second-to-last step, so this depends on the
                // order in which ConicComponents writes them (merge leaves findMins's steps as they are).
                var openUp = findMins;
                string openUpOrDown =  StepHolder.cleanOutputStep(openUp[openUp.Count - 2].stepText, openUp[openUp.Count - 2].dontFormat);

                // Opening up gives [k,+INFINITY) with k the vertex's y coordinate, so a vertex
                // (1,-4) gives [-4,+INFINITY). Anything not reported as "Opens Up" is treated as
                // opening down.
                if(openUpOrDown.Contains("Opens Up"))
                {
                    PointStr vertex = new PointStr(sH.last);
                    string numberString = vertex.Y.str;
                    var vertexStep = new ProbStep();
                    vertexStep.Add(new Explanation("The range of a parabola that opens up starts at its vertex {0} and extends to infinity.", vertex.Str));
                    vertexStep.Add(new Explanation("{0}", "[" + numberString + ",+INFINITY)"));
                    vertexStep.Add(new Explanation("{0}", "<Z>SET,y|y>=" + numberString + "<z>"));
                    sH.Add(vertexStep);
                    rangeExplanationNotAdded = true;
                }
                else
                {
                    PointStr vertex = new PointStr(sH.last);
                    string numberString = vertex.Y.str;
                    var vertexStep = new ProbStep();
                    vertexStep.Add(new Explanation("The range of a parabola that opens down starts at its vertex {0} and extends to negative infinity.", vertex.Str));
                    vertexStep.Add(new Explanation("{0}", "(-INFINITY," + numberString + "]"));
                    vertexStep.Add(new Explanation("{0}", "<Z>SET,y|y<=" + numberString + "<z>"));
                    sH.Add(vertexStep);
                    rangeExplanationNotAdded = true;
                }
            }
            else if(CEqTxt.hasTrig && CEqTxt.RightSide.numberOfTermsContainingVar(varNoConsts) < 2)
            {
                // This branch runs only when at most one right-side term contains the variable.
                // theCoef, functionName and noVarOnRightSide are collected from the terms and used
                // to build the bound equations below.
                string theCoef = "";
                string functionName = "";
                string noVarOnRightSide = "";
                bool hasYVar = false;
                // The first term's trig type names the function in every message. Any term whose
                // trig argument contains y sets hasYVar, which routes the equation through the
                // asymptote method.
                foreach(var term in CEqTxt.RightSide.getExprAll())
                {
                    if(functionName == "")
                    {
                        functionName = new TrigTermStr(term.str).typeName;
                    }

                    if(new TrigTermStr(term.str).inside.hasVariable("y"))
                    {
                        hasYVar = true;
                    }

                    // Sine, cosine, secant and cosecant terms supply the magnitude. Every other
                    // term is appended as text to noVarOnRightSide and acts as a vertical shift.
                    if(term.hasSin || term.hasCos || term.hasSec || term.hasCsc)
                    {
                        // The coefficient
                        var getFrontCoef = new ExprStr(term.replaceFrontPlus()).coefficient.Replace("@", "");

                        // With no written coefficient the magnitude is 1; otherwise the
                        // coefficient is read after the leading sign is dropped, so -3sin(x) gives
                        // 3.
                        if (getFrontCoef == "") theCoef = "1"; else theCoef = new ExprStr(term.removeFrontOper()).coefficient.Replace("@", "");

                        sH.add(theCoef, "Find the magnitude of the trig term (#" + CEqTxt.RightSide.str + "#) by taking the absolute value of the coefficient.");



                    }
                    else
                    {
                        noVarOnRightSide += term.str;
                    }
                }

                // For tangent and cotangent, the range is all reals when y is not in the argument.
                // When it is, x and y are swapped and that equation's asymptotes become the
                // excluded values.
                if(CEqTxt.hasTan || CEqTxt.hasCot)
                {
                    if (!hasYVar)
                    {
                        var trigStep = new ProbStep();
                        trigStep.Add(new Explanation("The range of {0} is all real numbers.", functionName));
                        trigStep.Add(new Explanation("{0}", "(-INFINITY,+INFINITY)"));
                        trigStep.Add(new Explanation("{0}", "<Z>SET,y|y<Z>E<z><Z>R<z><z>"));
                        sH.Add(trigStep);
                        rangeExplanationNotAdded = true;
                    }
                    else
                    {
                        var seco = new EquationOper(CEqTxt.str.Replace("x", "?").Replace("y", "x").Replace("?", "y"), ProbInfo, "y");

                        var valTab = seco.Asymptotes();
                        // The excluded values are cut from the first <N> line of the asymptote
                        // step: the text after the first colon, before "where" and after the first
                        // equals sign, with spaces removed.
                        var vals = valTab.last.Replace("<N>", "?").Split('?')[0].Split(':')[1].Replace("where", "!").Split('!')[0].Split('=')[1].Replace(" ", "");

                        sH.add("<Z>SET,y|y<Z>E<z><Z>R<z>,y$" + vals + "<z>", "The range of " + functionName + " is all real numbers but where there are asymptotes.");
                    }
                }
                else if((CEqTxt.hasSec & hasYVar) || (CEqTxt.hasCsc & hasYVar))
                {
                    // Secant or cosecant with y in the argument restarts sH, dropping the
                    // coefficient steps added in the loop, and lists asymptotes as excluded values
                    // the same way.
                    sH = new StepHolder();
                    var seco = new EquationOper(CEqTxt.str.Replace("x", "?").Replace("y", "x").Replace("?", "y"), ProbInfo, "y");
                    
                    var valTab = seco.Asymptotes();
                    var vals = valTab.last.Replace("<N>", "?").Split('?')[0].Split(':')[1].Replace("where", "!").Split('!')[0].Split('=')[1].Replace(" ", "");

                    sH.add("<Z>SET,y|y<Z>E<z><Z>R<z>,y$" + vals + "<z>", "The range of " + functionName + " is all real numbers but where there are asymptotes.");

                    rangeExplanationNotAdded = true;
                }
                else
                {
                    // If there's a arc, let FindRangeForArcTrig handle it.
                    if(CEqTxt.hasArc)
                    {
                        // Inverse trig functions are handed off entirely, and that result is
                        // returned without the graph and summary handling below.
                        return FindRangeForArcTrigFunctions(true, false, true);
                    }
                    else
                    {
                        // The bounds come from replacing the trig term with minus and plus its
                        // magnitude. For y=3sin(x)+2 with the constant text +2, y=-3+2 and y=3+2
                        // solve to -1 and 5.
                        var rangeSH = new StepHolder();

                        rangeSH.add("y=-" + theCoef + noVarOnRightSide, "The lower bound of the range for " + functionName + " is found by substituting the negative magnitude of the coefficient into the equation.");

                        rangeSH.merge(new EquationOper("y=-" + theCoef + noVarOnRightSide, ProbInfo, "y").Solve(), "Solve.");

                        sH.merge(rangeSH, "Find the lower bound of the range.");


                        var lowerBounds = new EquationStr(rangeSH.lastOrOriginal(CEqTxt.str)).RightSide.str;

                        var rangeSH2 = new StepHolder();

                        rangeSH2.add("y=" + theCoef + noVarOnRightSide, "The upper bound of the range for " + functionName + " is found by substituting the positive magnitude of the coefficient into the equation.");
                        rangeSH2.merge(new EquationOper("y=" + theCoef + noVarOnRightSide, ProbInfo, "y").Solve(), "Solve.");

                        sH.merge(rangeSH2, "Find the upper bound of the range.");

                        var upperBounds = new EquationStr(rangeSH2.lastOrOriginal(CEqTxt.str)).RightSide.str;

                        // Sine and cosine lie between the bounds, [-1,5] in that example. Secant
                        // and cosecant lie outside them, giving (-INFINITY,-1]U[5,+INFINITY). Any
                        // other function name gets no bounds step here.
                        if(functionName == "sine" || functionName == "cosine")
                        {
                            var boundsStep = new ProbStep();
                            boundsStep.Add(new Explanation("The range is {0}.", lowerBounds + "<=y<=" + upperBounds));
                            boundsStep.Add(new Explanation("{0}", "[" + lowerBounds + "," + upperBounds + "]"));
                            boundsStep.Add(new Explanation("{0}", "<Z>SET,y|" + lowerBounds + "<=y<=" + upperBounds + "<z>"));
                            sH.Add(boundsStep);
                            rangeExplanationNotAdded = true;
                        }
                        else if(functionName == "secant" || functionName == "cosecant")
                        {
                            var boundsStep = new ProbStep();
                            boundsStep.Add(new Explanation("The range is {0} or {1}.", "y<=" + lowerBounds, "y>=" + upperBounds));
                            boundsStep.Add(new Explanation("{0}", "(-INFINITY," + lowerBounds + "]<Z>U<z>[" + upperBounds + ",+INFINITY)"));
                            boundsStep.Add(new Explanation("{0}", "<Z>SET,y|y<=" + lowerBounds + ",y>=" + upperBounds + "<z>"));
                            sH.Add(boundsStep);
                            rangeExplanationNotAdded = true;
                        }

                    }
                }


            }

            // graphInput is rebuilt from an empty string on every path that reaches this point.
            sH.graphInput = "";

            // Graph with the original function so students can see that the range found is what is on the graph.
            if(ProbInfo.subject != null &&
                (ProbInfo.subject.id == 687 || ProbInfo.subject.id == 55))
            {
                // exclude "x-2/x+1"
                if(new PolyStr(origon).numberOfTerms == 3 && new ExprStr(new ExprStr(origon).coefficient).IsFraction)
                {
                    // For these two subject ids the original function is graphed. When it has
                    // three terms and a fractional coefficient, "@" is rewritten as "*@" before
                    // the graph input is built.
                    sH.graphInput = sH.getGraphInput(origon.Replace("@", "*@"));
                }
                else
                {
                    sH.graphInput = sH.getGraphInput(origon);
                }
            }
            else if(sH.last.Contains("|") && !sH.allRealNumbers)
            {
                // The text after "|" in the last step is the set's condition, such as y>=2. It is
                // graphed in front of the original function, joined with "_", unless it is a
                // multiple inequality, in which case only the function is graphed.
                var guessWhat = sH.last.Split('|')[1].Replace("<z>", "").Replace("<n>", "");

                if(new MultiIneqStr(guessWhat).IsMultiIneqStr())
                {
                    sH.graphInput = sH.getGraphInput(origon);
                }
                else
                {
                    sH.graphInput = guessWhat + "_" + sH.getGraphInput(origon);
                }
            }
            else if(sH.allRealNumbers)
            {
                // All real numbers is drawn as the pair y>=0 and y<=0 ahead of the function.
                sH.graphInput = "y>=0_y<=0_" + sH.getGraphInput(origon);
            }


            // anotherOne is the last step without a leading plus; only a last step not already in
            // set notation is restated as a range.
            var anotherOne = sH.last.TrimStart('+');
            var final = new ProbStep();
            if(!anotherOne.Contains("SET"))
            {
                // The three spellings of all real numbers are turned into a single all-reals
                // explanation that uses Var.
                if(anotherOne.Contains("All real numbers") || anotherOne.Contains("(-INFINITY,+INFINITY)") || anotherOne.Contains("(-INFINITY,INFINITY)"))
                {
                    final.Add(new Explanation("The range is all real numbers."));
                    final.Add(new Explanation("{0}", "(-INFINITY,+INFINITY)"));
                    final.Add(new Explanation("{0}", "<Z>SET," + Var + "|" + Var + "<Z>E<z><Z>R<z><z>"));
                    rangeExplanationNotAdded = true;
                }
                else
                {
                    // Any other answer is stated as given, with graphInitialize as its interval
                    // form.
                    final.Add(new Explanation("The range is {0}.", anotherOne));
                    final.Add(new Explanation("{0}", graphInitialize));
                    final.Add(new Explanation("{0}", "<Z>SET," + Var + "|" + anotherOne + "<z>")); 
                    rangeExplanationNotAdded = true;
                }
                sH.Add(final);
            }
            else if(!rangeExplanationNotAdded)
            {
                // A set-notation answer gets this generic explanation only when no branch has
                // added its own.
                final.Add(new Explanation("The range is the set of all valid {0} values.", "y"));
                final.Add(new Explanation("{0}", anotherOne));
                sH.Add(final);
            }

            var asym = "";

            // The equation before conversion decides whether asymptotes are added. They are found
            // on that equation and appended to graphInput after another "_" separator.
            if(origsup.HasVarInDenom())
            {
                var fnc = new EquationOper(origsup.str, ProbInfo, "y").Asymptotes();

                asym = sH.GetAsymptotesFromStr(fnc.last);

                sH.graphInput = sH.graphInput + "_" + asym;
            }


            return sH;
        }
    }
}
