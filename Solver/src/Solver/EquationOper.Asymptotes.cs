/*
 * Finds the horizontal, vertical and oblique asymptotes of the function held in CEqTxt, and the
 * asymptotes of trigonometric and exponential forms. Each method returns a StepHolder of explained
 * steps and writes graphInput, a string of "Asymptote:" entries joined by "_". The rational
 * methods take the degrees, undefined points or polynomial-division result of the right side.
 * obliqueAsymptote does its division only when the horizontal result text it is given contains "No
 * Horizontal Asymptotes", so the horizontal pass has to run first and its text be passed in.
 * trigAsymptote picks a branch by function family, calling AsymTanCot, AsymSecCsc or Range, and
 * then runs an exponent check on its own.
 */
using Solver.Equations;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Parser;
using Solver.Trigonometry;

namespace Solver
{
    partial class EquationOper : Equations.EquationOperCore
    {
        #region Asymptotes

        #region Horizontal Asymptotes

        /// <summary>
        /// Compares the degree n of the numerator with the degree m of the denominator. For n&lt;m,
        /// or a constant over a variable denominator, the asymptote is y=0. For n=m it is the ratio
        /// of the leading coefficients. Otherwise none is recorded. Results go into horizAsymp,
        /// which is shared instance state, and into graphInput.
        /// </summary>
        private StepHolder horizontalAsym()
        {
            StepHolder mathparser = new StepHolder();

            // A right side with several terms, such as 1+1/x, is first combined by PolyOper into
            // one term, so that a single numerator and denominator can be taken from it.
            CompoundPolyStr mathstr = CEqTxt.RightSide;
            if (CEqTxt.RightSide.numberOfTerms > 1)
            {
                PolyOper po = new PolyOper(CEqTxt.RightSide.str, ProbInfo, false, true, false, false, false, false, false, false, true, false, true);
                StepHolder sh = po.simplify(false);
                mathstr = new CompoundPolyStr(sh.lastOrOriginal(CEqTxt.RightSide.str));
            }

            // Only a single-term expression in x gets the degree test. Anything else falls through
            // to the horizAsymp check below.
            if (mathstr.hasVariable("x") && mathstr.numberOfTerms == 1)
            {
                CompoundExprStr mathexpr = mathstr.getExpr(0);

                mathparser.Add(new ProbStep
                {
                    new Explanation("Consider the rational function {0} where {1} is the degree of the numerator and {2} is the degree of the denominator.", "R(x)=ax^n^/bx^m^", "n", "m"),
                    new Explanation("1. If {0} , then the x-axis, {1}, is the horizontal asymptote.", "n<m", "y=0"),
                    new Explanation("2. If {0} , then the horizontal asymptote is the line {1}.", "n=m", "y=a/b"),
                    new Explanation("3. If {0}, then there is no horizontal asymptote (there is an oblique asymptote).", "n>m"),
                    new Explanation("{0}", mathstr.str)
                });

                // The degree comparison needs a fraction or a variable in an exponent. Without
                // either, the expression is treated as having a denominator of 1.
                if (mathstr.hasFraction || mathstr.hasVarInExp())
                {

                    // FindDegreeLagrange returns the degree in x, which is converted to an int so
                    // the two degrees can be compared.
                    int n = Convert.ToInt32(new PolyStr(mathexpr.numerator.str).FindDegreeLagrange("x", 10));
                    int m = Convert.ToInt32(new PolyStr(mathexpr.denominator.str).FindDegreeLagrange("x", 10));

                    mathparser.Add(new ProbStep
                    {
                        new Explanation("Find {0} and {1}.", "n", "m"),
                        new Explanation("{0}", "n="+n),
                        new Explanation("{0}", "m="+m)
                    });

                    #region n<m

                    // The second condition catches a constant numerator over a variable
                    // denominator, such as 3/(x+1), whatever degrees were computed.
                    if (n < m || (!mathexpr.numerator.hasVariable("x") && mathexpr.denominator.hasVariable("x")))
                    {
                        horizAsymp.Add("y=0");
                        mathparser.add("y=0", "Since #n<m#, the x-axis, #y=0# , is the horizontal asymptote.", "", "");

                        mathparser.hasHorizontalAsymptote = true;
                    }
                    #endregion
                    #region n=m
                    else if (n == m && n != -1)
                    {
                        // This branch requires equal degrees other than -1. Numerator and
                        // denominator are simplified separately first, so that the coefficient of
                        // x^n can be read from each.
                        string num = (new PolyOper(mathexpr.numerator.str, ProbInfo).simplify(false)).lastOrOriginal(mathexpr.numerator.str);
                        string den = (new PolyOper(mathexpr.denominator.str, ProbInfo).simplify(false)).lastOrOriginal(mathexpr.denominator.str);
                        PolyStr numPoly = new PolyStr(num);
                        PolyStr denPoly = new PolyStr(den);
                        // Builds "a/b" from the two leading coefficients. The leading '+' is
                        // trimmed from b so that, for example, 2x^2 over +4x^2 gives "2/4" and not
                        // "2/+4".
                        string newnum2 = numPoly.getCoefficientOfTerm("x", n) + "/" + denPoly.getCoefficientOfTerm("x", m).TrimStart('+');

                        // The ratio is simplified before "y=" is prepended. For (2x^2+1)/(4x^2-3)
                        // this is y= followed by the simplified form of 2/4.
                        string solution = "y=" + (new PolyOper(newnum2, ProbInfo).simplify(false)).lastOrOriginal(newnum2);

                        horizAsymp.Add(solution);
                        mathparser.add(solution, "Since #n=m#, the horizontal asymptote is the line #y=a/b# where #a= " + numPoly.getCoefficientOfTerm("x", n) +
                            "# and #b=" + denPoly.getCoefficientOfTerm("x", m).TrimStart('+') + "#.", "", "");
                       
                        mathparser.hasHorizontalAsymptote = true;
                    }
                    #endregion
                    else
                    {
                        // Reached when n>m, or when both degrees are -1. horizAsymp is not
                        // touched.
                        mathparser.add("No Horizontal Asymptotes", "Since #n>m#, there is no horizontal asymptote.", "", "");
                    }
                }
                else
                {
                    // No fraction and no variable in an exponent: the step reports that no
                    // horizontal asymptote exists.
                    mathparser.add("No Horizontal Asymptotes", "There are no horizontal asymptotes because #Q(x)# is #1#.", "", "");
                }
            }

            // Every entry in horizAsymp is written to graphInput, including any that were added
            // before this call. Entries equal to "y=Indeterminate Form" are skipped.
            if (horizAsymp.Count > 0)
            {
                foreach (string val in horizAsymp)
                {
                    if (!val.Equals("y=Indeterminate Form"))
                    {
                        mathparser.graphInput = mathparser.graphInput + "_Asymptote:" + val;
                    }
                }
            }
            else
            {
                // When horizAsymp is empty, the step describing the equation as a line is
                // appended. This happens after any "No Horizontal Asymptotes" step added above.
                mathparser.Add(new ProbStep
                {
                    new Explanation("{0} is an equation of a line, which means there are no horizontal asymptotes.", SolverParser.MakeNode(CEqTxt.str)),
                    new Explanation("No Horizontal Asymptotes")
                });
            }

            // The caller receives the steps. A "No Horizontal Asymptotes" text in them is what
            // lets obliqueAsymptote go on to divide.
            return mathparser;
        }

        #endregion

        #region Vertical
        /// <summary>
        /// Vertical asymptotes are read from the undefined points that FunctionOper.undefined
        /// reports for the equation. Each reported x value becomes an "x=value" line and a graph
        /// entry.
        /// </summary>
        public StepHolder verticalAsymptote()
        {
            StepHolder mathparser = new StepHolder();

            CompoundExprStr cToCheck = new CompoundExprStr(CEqTxt.RightSide.str);
            // The steps from undefined are merged under a heading, so mathparser.last holds the
            // undefined-point result that is parsed below.
            mathparser.merge(new FunctionOper(CEqTxt.str, ProbInfo).undefined(true), "Find where the expression #" + CEqTxt.RightSide.str + "# is undefined.");

            // An empty result, or all real numbers, means nothing is excluded. The merged steps
            // are cleared so that only the no-asymptote explanation is returned.
            if (string.IsNullOrEmpty(mathparser.last) || mathparser.allRealNumbers)
            {
                mathparser.Clear();

                mathparser.Add(new ProbStep
                {
                    new Explanation("Since there are no values that make the denominator of the expression {0}, there are no vertical asymptotes.", 0),
                    new Explanation("No Vertical Asymptotes")
                });

                return mathparser;
            }

            string a = mathparser.last;

            // Only the text before the first "<N>" marker is kept for parsing.
            if (a.IndexOf("<N>") >= 0)
            {

                Regex rx = new Regex(@"\<N\>");
                a = rx.Split(a)[0];
            }

            // line collects "x=value" entries separated by commas. For a="x=2,x=-3" each piece is
            // parsed on its own and its right side kept, which rebuilds "x=2,x=-3".
            string line = "";
            EquationStr eqstr = new EquationStr(a);
            if (eqstr.hasEqual)
            {

                // A comma means several solutions. Each comma piece is parsed as its own equation.
                if (eqstr.charCount(",") > 0)
                {
                    foreach (string val in a.Split(','))
                    {
                        line += (line == "" ? "x=" + new EquationStr(val).RightSide.str :
                            ",x=" + new EquationStr(val).RightSide.str);
                    }
                }
                else
                    line = "x=" + eqstr.RightSide.str;
            }
            else if (eqstr.hasAnyEqual() &&
                    eqstr.str.Contains("All real numbers") == false && eqstr.str.Contains("All angles") == false)
                line = "x=" + eqstr.RightSide.str;

            // line stays empty when the result had no '=', or was another relation naming all real
            // numbers or all angles. In that case no asymptote is reported.
            if (!line.Equals(""))
            {
                // Commas become separators between entries, so "x=2,x=-3" gives
                // "Asymptote:x=2_Asymptote:x=-3".
                mathparser.graphInput = "Asymptote:" + line.Replace(",", "_Asymptote:");
                mathparser.add(line, "The vertical asymptotes are the values of #x# that are undefined in the function.", "", "");
                mathparser.hasVerticalAsymptote = true;
            }
            else
            {
                mathparser.add("No Vertical Asymptotes", "The vertical asymptotes are the values of #x# that are undefined in the function.", "", "");
            }



            return mathparser;
        }
        #endregion

        #region Oblique Asymptotes

        /// <summary>
        /// The oblique asymptote is the polynomial part of the numerator divided by the
        /// denominator. horizontalAsymResult decides whether division is attempted at all.
        /// </summary>
        public StepHolder obliqueAsymptote(string horizontalAsymResult)
        {
            StepHolder mathparser = new StepHolder();
            string answer = "";
            // A radical in the equation stops the method before any division. Only the explanation
            // is returned.
            if (CEqTxt.hasRadical)
            {
                mathparser.Add(new ProbStep
                {
                    new Explanation("Use polynomial division to find the oblique asymptotes. Because this expression contains a radical, polynomial division cannot be performed."),
                    new Explanation("Cannot Find Oblique Asymptotes")
                });
                return mathparser;
            }

            // Division is done only when the horizontal pass reported no horizontal asymptote.
            // Otherwise the else branch explains that the degrees rule an oblique asymptote out.
            if (horizontalAsymResult.Contains("No Horizontal Asymptotes"))
            {
                StepHolder stephold = new StepHolder();
                string polynomialPart = "";
                string numerator = "";
                string denominator = "";
                

                // Several terms are combined first, as in horizontalAsym. stephold then holds the
                // combination steps.
                if (CEqTxt.RightSide.numberOfTerms > 1)
                {
                    PolyOper po = new PolyOper(CEqTxt.RightSide.str, ProbInfo, false, true, false, false, false, false, false, false, true, false, true);
                    stephold.merge(po.simplify(false));
                }
                 // With no combined result, numerator and denominator come from the original right
                 // side. Any "y=" is stripped before they are simplified.
                 if (stephold.last == "")
                {
                    numerator = (new PolyOper((new PolyStr(CEqTxt.RightSide.str).getNumerator.Replace("y=", "")), ProbInfo).simplify(false)).lastOrOriginal(new PolyStr(CEqTxt.RightSide.str).getNumerator);
                    denominator = (new PolyOper((new PolyStr(CEqTxt.RightSide.str).getDenominator.Replace("y=", "")), ProbInfo).simplify(false)).lastOrOriginal(new PolyStr(CEqTxt.RightSide.str).getDenominator);
                }
                else
                {
                    numerator = (new PolyOper(new PolyStr(stephold.last).getNumerator, ProbInfo).simplify(false)).lastOrOriginal(new PolyStr(stephold.last).getNumerator);
                    denominator = (new PolyOper(new PolyStr(stephold.last).getDenominator, ProbInfo).simplify(false)).lastOrOriginal(new PolyStr(stephold.last).getDenominator);
                }
                
                // An empty denominator leaves answer as the bare numerator, which stops the
                // division below.
                if (denominator != "")
                {
                    answer = "(" + numerator + ")/(" + denominator + ")";
                }
                else
                {
                    answer = numerator;
                }
                // Only a multi-term right side with x in a denominator shows the combining steps,
                // labelled "Combine.".
                if (CEqTxt.RightSide.numberOfTerms > 1 && CEqTxt.RightSide.hasVarInDenom())
                {
                    stephold.add(answer, "Simplify.", "", "");
                    stephold.CreateMoreSteps("Combine.");
                    mathparser.merge(stephold);
                }

                // Division is run only when a denominator was found. A bare numerator leaves
                // answer equal to numerator.
                if (answer != numerator)
                {
                    mathparser.merge(new PolyOper(answer, ProbInfo).simplify(false), "Simplify the expression.");
                    mathparser.merge(new CompoundExprOper(mathparser.lastOrOriginal(answer), ProbInfo).polyDiv());
                }

                // After division, a result of more than two terms keeps every term but the last as
                // the polynomial part, the last being the remainder. For "x+2+3/(x-1)" this gives
                // "x+2". With fewer terms, only the first term is kept.
                if (new PolyStr(mathparser.last).numberOfTerms > 2)
                {
                    PolyStr ps = new PolyStr(mathparser.last);

                    for (int i = 0; i <= ps.numberOfTerms - 2; i++)
                    {
                        polynomialPart += ps.getExpr(i).str;
                    }
                    answer = polynomialPart;
                }
                else
                    answer = new PolyStr(mathparser.last).getExpr(0).str;

                // For a single-term right side, division is run again on the original text. That
                // result is split and shown.
                if (CEqTxt.RightSide.numberOfTerms == 1)
                {
                    StepHolder polyDivide = new CompoundExprOper(CEqTxt.RightSide.str, ProbInfo).polyDiv();
                    // Every term of the last division step except the final one is concatenated
                    // into pStrStr. collection counts the terms seen so far. For "x+1+2/(x-1)",
                    // with three terms, pStrStr becomes "x+1". A one-term result leaves it empty.
                    if (polyDivide.problemComplete)
                    {
                        int lastStep = polyDivide.stepCount - 1;
                        PolyStr pstr = new PolyStr(polyDivide.get_stepTextUnformat(lastStep));
                        string pStrStr = "";
                        Collection<string> collection = new Collection<string>();
                        foreach (ExprStr term in pstr.getExprAll())
                        {
                            if (collection.Count < pstr.numberOfTerms - 1)
                            {
                                pStrStr += term.str;
                            }
                            collection.Add(term.str);
                        }
                        mathparser.add(polyDivide.get_stepTextUnformat(lastStep),
                            "Split the solution into the polynomial portion and the remainder.", "", "");
                        if (pStrStr != "")
                        {
                            mathparser.add("y=" + pStrStr, "The oblique asymptote is the polynomial portion of the long division result.", "", "");
                            mathparser.graphInput = mathparser.graphInput + "_Asymptote:y=" + pStrStr;
                            mathparser.hasObliqueAsymptote = true;
                        }
                        else
                        {
                            mathparser.add("No Oblique Asymptotes", "Since there is no polynomial portion from the polynomial division, there are no oblique asymptotes.", "", "");
                        }
                    }
                    else if (CEqTxt.RightSide.IsLinear && CEqTxt.RightSide.hasVariable())
                    {
                        // When division did not complete, a linear right side with a variable is
                        // reported as its own asymptote.
                        mathparser.add("y=" + CEqTxt.RightSide, "The oblique asymptote is a slant asymptote along the linear line of the graph, which is the linear portion of the long division result that was calculated when the expression was reduced.", "", "");
                        mathparser.graphInput = mathparser.graphInput + "_Asymptote:y=" + CEqTxt.RightSide;
                        mathparser.hasObliqueAsymptote = true;
                    }
                    else
                    {
                        mathparser.add("No Oblique Asymptotes", "Since there is no remainder from the polynomial division, there are no oblique asymptotes.", "", "");
                    }
                }
                else if (CEqTxt.RightSide.numberOfTerms > 1 && CEqTxt.RightSide.hasVarInDenom())
                {
                    // In the multi-term case the polynomial part found after division is
                    // simplified and reported as the asymptote.
                    answer = (new PolyOper(answer, ProbInfo).simplify(false)).lastOrOriginal(answer);
                    mathparser.add("y=" + answer, "The oblique asymptote is the polynomial portion of the long division result.", "", "");
                    mathparser.graphInput = mathparser.graphInput + "_Asymptote:y=" + answer;
                    mathparser.hasObliqueAsymptote = true;
                }
                else if (CEqTxt.RightSide.IsLinear && CEqTxt.RightSide.hasVariable())
                {
                    // A multi-term right side without x in a denominator but linear in a variable
                    // is reported as its own asymptote line.
                    mathparser.add("y=" + CEqTxt.RightSide, "The oblique asymptote is a slant asymptote along the linear line of the graph, which is the linear portion of the long division result that was calculated when the expression was reduced.", "", "");
                    mathparser.graphInput = mathparser.graphInput + "_Asymptote:y=" + CEqTxt.RightSide;
                    mathparser.hasObliqueAsymptote = true;
                }
            }
            else
            {
                // When the horizontal pass found an asymptote, there is no oblique one. The
                // wording changes when the right side is linear.
                string noOblique = "There is no oblique asymptote because the degree of the numerator is less than or equal to the degree of the denominator.";
                if (CEqTxt.RightSide.IsLinear)
                    noOblique = "#" + CEqTxt.str + "# is an equation of a line, which means there are no oblique asymptotes.";
                mathparser.add("No Oblique Asymptotes", noOblique, "", "");
            }
            return mathparser;
        }
        #endregion

        #region Asymptotes For Trig
        /// <summary>
        /// The first matching family, in the order tan/cot, arctan/arccot, arcsec/arccsc, sec/csc,
        /// sin/cos, chooses the branch. The exponent check after the chain runs regardless and can
        /// add steps after any of them.
        /// </summary>
        public StepHolder trigAsymptote()
        {
            StepHolder mathparser = new StepHolder();

            ConicStr cc = new ConicStr(CEqTxt.str, null);

            // Each '^' is turned into a quote, and the greedy pattern then removes everything from
            // the first quote to the last. "2^x^+3" becomes "2+3", so exp holds what lies outside
            // the exponents.
            Regex rx = new Regex("\".*\"", RegexOptions.IgnoreCase);
            ExprStr exp = new ExprStr(rx.Replace(cc.RightSide.str.Replace("^", "\""), ""));

            #region Tan || Cot

            if (cc.hasTan || cc.hasCot)
            {
                mathparser.merge(AsymTanCot(cc));
            }
            #endregion

            #region arctan||arccot
            else if (cc.hasArcTan || cc.hasArcCot)
            {
                // The range of the function is found first. Its interval text, cut at the first
                // "<N>", gives the two bounds reported as horizontal asymptotes.
                mathparser.merge(Range());

                IntervalStr inter = new IntervalStr(mathparser.last.Replace("<N>", "?").Split('?')[0]);
                string leftBound = inter.leftBoundExact;
                string rightBound = inter.rightBoundExact;

                mathparser.Add(new ProbStep
                {
                    new Explanation("There are two horizontal asymptotes."),
                    new Explanation("Horizontal Asymptotes: {0},{1}", "y=" + leftBound, "y=" + rightBound),
                    new Explanation("No Vertical Asymptotes"),
                    new Explanation("No Oblique Asymptotes")
                });

                // For graphing, each "`" in a bound is replaced by the numeric Math.PI in
                // parentheses.
                mathparser.graphInput = mathparser.getGraphInput(CEqTxt.str) + "_Asymptote:y=" + leftBound.Replace("`", "(" + Math.PI + ")") + "_Asymptote:y=" + rightBound.Replace("`", "(" + Math.PI + ")");

                mathparser.hasHorizontalAsymptoteTrig = true;
            }
            #endregion

            #region arcsec||arccsc
            else if (cc.hasArcSec || cc.hasArcCsc)
            {
                mathparser.merge(Range());
                // The single asymptote is the text after the first '$' in the range result, cut at
                // the first "<z><n>".
                string asymptote = mathparser.last.Split('$')[1].Replace("<z><n>", "?").Split('?')[0];

                mathparser.Add(new ProbStep
                {
                    new Explanation("There is only one horizontal asymptote."),
                    new Explanation("Horizontal Asymptote: {0}", "y=" + asymptote),
                    new Explanation("No Vertical Asymptotes"),
                    new Explanation("No Oblique Asymptotes")
                });

                mathparser.graphInput = mathparser.getGraphInput(CEqTxt.str) + "_Asymptote:y=" + asymptote.Replace("`", "(" + Math.PI + ")");

                mathparser.hasHorizontalAsymptoteTrig = true;
            }
            #endregion

            #region sec||csc
            else if (cc.hasSec || cc.hasCsc)
            {
                mathparser.merge(AsymSecCsc(cc));
            }
            #endregion

            #region sin||cos
            else if (cc.hasSin || cc.hasCos)
            {
                mathparser.Add(new ProbStep
                {
                    new Explanation("Sine and cosine functions do not have asymptotes."),
                    new Explanation("No Asymptotes")
                });
            }
            #endregion

            #region Exponent
            // The exponent case needs the variable in an exponent, exactly one variable, and no
            // variable left outside the exponents. The last condition uses the stripped exp from
            // above.
            if (cc.RightSide.hasVarInExp() && (cc.RightSide.variableNoConstantsCount == 1 && !exp.hasVariableNoConst))
            {

                // The horizontal asymptote comes from the range of the function: the right side of
                // the equation built from GetDomainFromSet is taken as y's value.
                mathparser.merge(Range(), "Find the range of #" + cc.str + "# to find its horizontal asymptote.");

                string asym = "y=" + new EquationStr(mathparser.GetDomainFromSet()).RightSide.replaceFrontPlus();
                mathparser.add(asym, "The asymptote for #" + cc.str + "# is #" + asym + "#.", "", "");
                mathparser.graphInput = mathparser.getGraphInput(cc.str) + "_" + asym;

                mathparser.hasHorizontalAsymptoteTrig = true;
            }
            #endregion

            return mathparser;
        }

        /// <summary>
        /// Finds two consecutive vertical asymptotes by setting the inside bx+c equal to -`/2 and
        /// `/2 for tangent, or to 0 and ` for cotangent. It then extends them by the period `/|b|
        /// into a general line. It also emits 41 graph lines, for n from -20 to 20.
        /// </summary>
        private StepHolder AsymTanCot(ConicStr cc)
        {
            bool hasTan = cc.hasTan;
            StepHolder mathparser = new StepHolder();
            // The whole equation is solved first, and those steps come before the asymptote steps.
            mathparser.merge(Solve());

            TrigTermStr tt = new TrigTermStr(CEqTxt.RightSide.str);
            string vert = "";
            // vert becomes the coefficient of the front expression of the last variable-bearing
            // term inside the function, which is b in bx+c.
            foreach (CompoundExprStr term in tt.inside.getExprAll())
            {
                if (term.hasVariable())
                {
                    vert = term.frontExpr.coefficient;
                }
            }

            string key = CEqTxt.RightSide.getVarNoConstants(0);
            string linePer1 = "";
            string linePer2 = "";
            string asymLine = "";
            string graphAsym = "";

            if (hasTan)
            {
                mathparser.add(tt.inside + "=-`/2", "For any #y=tan(" + key +
               ")#, vertical asymptotes occur at # x=`/2+n` #, where #n# is an integer. " +
               "Use the basic period for #y=tan(" + key + ")#, #(-`/2,`/2)#, to find the vertical asymptotes for " +
               "#" + CEqTxt.str + "#." +
               " Set the inside of the tangent function, bx+c, for #y=atan(bx+c)+d# equal to #-`/2# to find where the vertical asymptote occurs for #" + CEqTxt.str + "#.", "", "");
            }
            else
            {
                mathparser.add(tt.inside + "=0", "For any #y=cot(" + key +
                ")#, vertical asymptotes occur at # x=n` #, where #n# is an integer. " +
                "Use the basic period for #y=cot(" + key + ")#, #(0,`)#, to find the vertical asymptotes for " +
                "#" + CEqTxt.str + "#." +
                " Set the inside of the cotangent function, bx+c, for #y=acot(bx+c)+d# equal to #0# to find where the vertical asymptote occurs for #" + CEqTxt.str + "#.", "", "");
            }
            StepHolder leftBoundSteps = new StepHolder();
            // Solving inside=-`/2, or inside=0, for key gives the left end of a basic period. For
            // tan(2x) this is 2x=-`/2, which solves to -`/4.
            leftBoundSteps.merge(new EquationOperCore(tt.inside.str + (hasTan ? "=-`/2" : "=0"), ProbInfo, key).Solve());
            leftBoundSteps.CreateMoreSteps("Solve for #" + key + "#.");
            mathparser.merge(leftBoundSteps);

            // linePer1 and linePer2 are expected to read "key=value". Split('=')[1] takes the
            // value when building the interval text.
            linePer1 = mathparser.last;
            if (hasTan)
            {
                mathparser.add(tt.inside.str + "=`/2", "Set the inside of the tangent function #" +
                    tt.inside.str + "# equal to #`/2#.", "", "");
            }
            else
            {
                mathparser.add(tt.inside.str + "=`", "Set the inside of the cotangent function #" +
                    tt.inside.str + "# equal to #`#.", "", "");
            }

            StepHolder rightBoundSteps = new StepHolder();
            rightBoundSteps.merge(new EquationOperCore(tt.inside.str + (hasTan ? "=`/2" : "=`"), ProbInfo, key).Solve());
            rightBoundSteps.CreateMoreSteps("Solve for #" + key + "#.");
            mathparser.merge(rightBoundSteps);

            linePer2 = mathparser.last;

            // Both ends are shown as the basic period. For tan(2x) this is (-`/4,`/4).
            mathparser.add("(" + linePer1.Split('=')[1] + "," + linePer2.Split('=')[1] + ")", "The basic period for #" + CEqTxt.str + "# will occur at #(" + linePer1.Split('=')[1] + "," + linePer2.Split('=')[1] + ")#, where #" + linePer1.Split('=')[1] + "# and #" + linePer2.Split('=')[1] + "# are vertical asymptotes.", "", "");

            StepHolder periodSteps = new StepHolder();
            string basicPer = "";
            // For an inside such as 2x+1, vert is taken again from the variable term, giving 2.
            if (tt.inside.numberOfTerms > 1)
            {
                PolyStr inside = new PolyStr(tt.inside.str);
                foreach (ExprStr ex in inside.getExprAll())
                {
                    if (ex.hasVariableNoConst)
                    {
                        vert = ex.coefficient;
                    }
                }
            }

            // Builds the period text. For b=2 this is "`/|2|", which is then simplified in the
            // steps.
            basicPer = ("`/|" + vert + "|");
            periodSteps.merge(new PolyOper(basicPer, ProbInfo).simplify(false));
            periodSteps.CreateMoreSteps("Find the period #`/|b|# to find where the vertical asymptotes exist.");
            mathparser.merge(periodSteps);
            // Asymptote lines are built only for an inside with one variable. per is the shift in
            // periods: .5 for tangent, for asymptotes at (n+.5)`, and 0 for cotangent, at n`.
            if (tt.inside.variableNoConstantsCount == 1)
            {
                string per = hasTan ? (".5") : ("0");

                // A single-term inside with b other than ±1: the spacing factor is 1/b, or
                // denominator over numerator when b is a fraction. Minus signs are dropped so that
                // the spacing is positive.
                if (key != "" &&
                    vert.TrimStart('+').TrimStart('-') != "1" && tt.inside.numberOfTerms == 1)
                {
                    ExprStr xcoe = new ExprStr(vert);
                    string newXCoe = "";
                    if (xcoe.IsFraction)
                    {
                        newXCoe = "(" + xcoe.denominator.str + "/" + xcoe.numerator.str + ")";
                    }
                    else
                    {
                        newXCoe = ("(1/" + vert + ")");
                    }
                    newXCoe = ("(" + new PolyOper(newXCoe, ProbInfo).simplify(false).lastOrOriginal(newXCoe) + ")");

                    newXCoe = newXCoe.Replace("-", "");
                    // For b=2 the line is x= followed by the simplified form of (1/2)`n. The
                    // replacements that follow merge doubled signs left by the concatenation.
                    asymLine = "x=" + new PolyOper(newXCoe + "`n", ProbInfo).simplify(false).lastOrOriginal(newXCoe + "`n");
                    asymLine = asymLine.Replace("++", "+").Replace("+-", "-").Replace("-+", "-").Replace("--", "+");

                    mathparser.add(" " + asymLine, "The vertical asymptotes for #" + CEqTxt.str + "# occur at #" + linePer1.Split('=')[1] + "#, #" + linePer2.Split('=')[1] + "# , and every #" + asymLine +
                        "#, where #n# is an integer.", "", "");
                    mathparser.hasVerticalAsymptote = true;
                    mathparser.Add(new ProbStep
                    {
                        new Explanation((hasTan ? "Tangent" : "Cotangent") + " only has vertical asymptotes."),
                        new Explanation("No Horizontal Asymptotes"),
                        new Explanation("No Oblique Asymptotes"),
                        new Explanation("Vertical Asymptotes: {0} where {1} is an integer", asymLine, "n")
                    });

                    // Forty-one graph lines are written, for i from -20 to 20, each at
                    // (1/b)(per+i) times a numeric pi.
                    for (int i = -20; i < 21; i++)
                    {
                        graphAsym = graphAsym + "Asymptote:x=" + (new PolyOper(newXCoe + "((" + per + "+" + i + ")*3.1415926535)", ProbInfo).simplify(false)).lastOrOriginal(newXCoe + "((" + per + "+" + i + ")*3.1415926535)") + "_";
                    }
                    graphAsym = graphAsym.TrimEnd('_');
                }
                else if (key != "" &&
                    vert.TrimStart('+').TrimStart('-') == "1" && tt.inside.numberOfTerms == 1)
                {
                    // With b of ±1, the graph lines sit at (per+i) times pi with no scaling. The
                    // explanation step for b of 1 is added after graphInput is set.
                    for (int i = -20; i < 21; i++)
                    {
                        graphAsym = graphAsym + "Asymptote:x=" +
                            (new PolyOper("(" + per + "+" + i + ")*3.1415926535", ProbInfo).simplify(false)).lastOrOriginal("(" + per + "+" + i + ")*3.1415926535") +
                            "_";
                    }
                    graphAsym = graphAsym.TrimEnd('_');
                    mathparser.hasVerticalAsymptote = true;
                }
                else if (key != "" && tt.inside.numberOfTerms > 1)
                {
                    // An inside with a constant, such as 2x+1, is solved at the left boundary.
                    // That solution, poly, is the shift added to every asymptote.
                    StepHolder insideSteps = new StepHolder();
                    
                    
                    insideSteps.merge(new EquationOperCore(tt.inside.str + (hasTan ? "=-`/2" : "=0"), ProbInfo, key).Solve());
                    string poly = insideSteps.rightSide();

                    ExprStr xcoe = new ExprStr(vert);
                    string newXCoe = "";
                    if (xcoe.IsFraction)
                    {
                        newXCoe = "(" + xcoe.denominator.str + "/" + xcoe.numerator.str + ")";
                    }
                    else
                    {
                        newXCoe = ("(1/" + vert + ")");
                    }
                    newXCoe = ("(" + new PolyOper(newXCoe, ProbInfo).simplify(false).lastOrOriginal(newXCoe) + ")");

                    newXCoe = newXCoe.Replace("-", "");
                    // When 1/b simplifies to one, the spacing is written just as `n after poly.
                    if(new ExprStr(newXCoe.Replace("(", "").Replace(")", "")).isOne())
                    {
                        asymLine = "x=" + poly + "+`n";
                    }
                    else
                    {
                        // Otherwise poly and the spacing term are joined with newXCoe's operator,
                        // and doubled signs are merged.
                        asymLine = "x=" + poly + new ExprStr(newXCoe).oper + new PolyOper(newXCoe + "`n", ProbInfo).simplify(false).lastOrOriginal(newXCoe + "`n");
                        asymLine = asymLine.Replace("++", "+").Replace("+-", "-").Replace("-+", "-").Replace("--", "+");
                    }
                    for (int i = -20; i < 21; i++)
                    {
                        // Each graph line is the scaled multiple of pi plus poly, with "`" in poly
                        // replaced by a numeric pi.
                        graphAsym = graphAsym + "Asymptote:x=" + (new PolyOper(newXCoe + "((" + i + ")*3.1415926535)+(" + poly.Replace("`", "(3.1415926535)") + ")", ProbInfo).simplify(false)).lastOrOriginal(newXCoe + "((" + i + ")*3.1415926535)+(" + poly + ")") + "_";
                    }

                    mathparser.add(" " + asymLine, "The vertical asymptotes for #" + CEqTxt.str + "# occur at #" + linePer1.Split('=')[1] + "#, #" + linePer2.Split('=')[1] + "# , and every #" + asymLine +
                        "#, where #n# is an integer.", "", "");
                    mathparser.hasVerticalAsymptote = true;
                    mathparser.Add(new ProbStep
                    {
                        new Explanation((hasTan ? "Tangent" : "Cotangent") + " only has vertical asymptotes."),
                        new Explanation("No Horizontal Asymptotes"),
                        new Explanation("No Oblique Asymptotes"),
                        new Explanation("Vertical Asymptotes: {0} where {1} is an integer", asymLine, "n")
                    });

                    graphAsym = graphAsym.TrimEnd('_');
                }
            }
            // The graph string is the function's own graph input followed by the asymptote lines.
            // graphAsym is empty when none of the branches above built any.
            mathparser.graphInput = mathparser.getGraphInput(CEqTxt.str) + "_" + graphAsym;
            // A single-term inside whose coefficient is 1 gets the general form key=`n with its
            // own step, because the ±1 branch above added only graph lines.
            if (vert.TrimStart('+') == "1" && tt.inside.numberOfTerms == 1)
            {
                asymLine = "`n";

                mathparser.add(" " + asymLine, "The vertical asymptotes for #" + CEqTxt.str + "# occur at #" + linePer1.Split('=')[1] + "#, #" + linePer2.Split('=')[1] + "# , and every #" + asymLine +
                    "#, where #n# is an integer.", "", "");
                mathparser.hasVerticalAsymptote = true;
                mathparser.Add(new ProbStep
                {
                    new Explanation("There are only vertical asymptotes for tangent and cotangent functions."),
                    new Explanation("Vertical Asymptotes: {0}, where {1} is an integer", key + "=" + asymLine, "n"),
                    new Explanation("No Horizontal Asymptotes"),
                    new Explanation("No Oblique Asymptotes"),
                });
            }
            return mathparser;
        }
        #endregion

        #endregion
    }
}
