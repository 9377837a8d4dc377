/*
 * Builds explained step lists that evaluate a summation written as a tagged series string. It
 * chooses between closed-form sum formulas, the geometric rule for infinite sums, term-by-term
 * expansion, or splitting two sums, evaluating each and then adding or subtracting them. Evaluate
 * routes to EvaluateFormula, EvaluateLong, InfinitePowerRuleSteps or
 * EvaluateWithSubtractionOrAdditionFormula, and EvaluateFormula in turn rebases sums to start at
 * 1, splits multi-term sums and hands single terms to SummationFormulaSteps. The parsed series
 * lives in one mutable field that EvaluateFormula and EvaluateLong overwrite, so nested sums are
 * evaluated through fresh instances. CheckDivergent separately applies a limit test to infinite
 * series.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Solver.Core;
using Solver2.Parser;
using Solver.BasicMath;
using Solver.Equations;
using Solver.Input;
using Solver2.Operators.BinaryOperators;
using Solver.Solver2.Explanations;

namespace Solver.Calculus
{
    class SeriesOper
    {
        /// <summary>
        /// Reassigned by Evaluate, EvaluateFormula and EvaluateLong, so after any of them it
        /// describes the last string they parsed, not necessarily the constructor input.
        /// </summary>
        private SeriesStr cSeriesTxt;
        private readonly ProblemInfo _probInfo;

        public SeriesOper(string ins, ProblemInfo pInfo)
        {
            cSeriesTxt = new SeriesStr(ins);
            _probInfo = pInfo;
        }

        /// <summary>
        /// formula requests the closed-form route and is also forced on below when the upper bound
        /// is symbolic and a formula applies; a string holding two sums goes to the add/subtract
        /// path whatever formula says.
        /// </summary>
        public StepHolder Evaluate(bool formula)
        {
            bool isImag = false;
            StepHolder mySteps = new StepHolder();
            
            // Splitting on the replaced "sum" yields one piece more than there are sums, empty
            // pieces included, so numOfSeries-1 counts the sums: two sums give 3 pieces and a
            // value of 2.
            int numOfSeries = 0;

            foreach (string str in cSeriesTxt.Str.Replace("sum", "?").Split('?'))
            {
                numOfSeries++;
            }

            //if formula is found in series set formula to true
            if (SeriesHasFormula() && !new ExprStr(cSeriesTxt.upper).isJustNumber && !new ExprStr(cSeriesTxt.upper).hasInfinity)
            {
                formula = true;
            }

            // With formula on and not exactly two sums, a term with a formula is evaluated by
            // formula and any other term is expanded.
            if(formula == true && numOfSeries-1 != 2)
            {
                if(SeriesHasFormula())
                {
                    mySteps.SingleExplanation = "Evaluate the series using the formula.";
                    mySteps.merge(EvaluateFormula(cSeriesTxt.Str));
                }
                else
                {
                    mySteps.SingleExplanation = "Evaluate the series by expanding the summation, then adding all of the values.";
                    mySteps.merge(EvaluateLong(cSeriesTxt.Str));
                }
            }
            else if(numOfSeries-1 == 2)
            {
                mySteps.SingleExplanation = "Evaluate the summation expression by first evaluating each individual component, then simplify the results.";
                mySteps.merge(EvaluateWithSubtractionOrAdditionFormula());
            }
            else
            {
                // Only sums from 0 or 1 to infinity are tried as geometric series: the term must
                // be a single factor r^k with k the index and r a number of magnitude below 1,
                // with the front term as a; anything else gets no steps.
                if((Convert.ToDecimal(cSeriesTxt.lower) == 0 ||
                    Convert.ToDecimal(cSeriesTxt.lower) == 1) &&
                    new ExprStr(cSeriesTxt.upper).hasInfinity)
                {
                    CompoundFactorStr compPoly = new CompoundFactorStr(cSeriesTxt.poly.str);

                    if(compPoly.FactorCount == 1)
                    {
                        // The result is cast with as, so a factor that is not a power gives null
                        // and the geometric rule is skipped.
                        Exponentiation potX = SolverParser.MakeNode(compPoly.getFactor(0).str) as Exponentiation;

                        if(potX != null && new ExprStr(potX.Exponent.ToSolverFormat()).isEquivalentTo(new ExprStr(cSeriesTxt.Var)))
                        {
                            ExprStr poly = new ExprStr(potX.Base.ToSolverFormat());
                            if (!poly.hasVariable() && Math.Abs(poly.toDecimal()) < 1)
                            {
                                mySteps.SingleExplanation = "Evaluate the series using the formula.";
                                mySteps.merge(InfinitePowerRuleSteps(Convert.ToDecimal(cSeriesTxt.lower) == 1, poly.str, compPoly.frontTerm));
                            }
                        }
                    }
                }
                else if(new ExprStr(cSeriesTxt.upper).hasInfinity)
                {
                    // Other infinite sums get no steps from this branch.
                }
                else if(Convert.ToDecimal(cSeriesTxt.upper) -Convert.ToDecimal(cSeriesTxt.lower) >= 10 &&
                    SeriesHasFormula() == true)
                {
                    // Finite sums whose bounds differ by at least 10 and that have a formula are
                    // simplified first, then evaluated by formula; bounds 1 to 11 differ by 10 and
                    // use the formula, while 1 to 10 differ by 9 and are expanded below.
                    StepHolder secondSteps = new StepHolder();
                    // Index 1 of the comma split is the index part, e.g. "i=1"; when i is its only
                    // variable, every i in the string becomes k, and isImag makes the last steps
                    // turn k back into i.
                    string sepEq = cSeriesTxt.Str.Split(',')[1];

                    if(sepEq.ToLower().Contains("i") && new EquationStr(sepEq).variableCount == 1)
                    {
                        cSeriesTxt = new SeriesStr(cSeriesTxt.Str.Replace("i", "k"));
                        isImag = true;
                    }

                    // Index 3 is the term with its closing tag, so startPoly is the series text
                    // before the term; startPoly and endPoly are set only while the simplify steps
                    // are merged and cleared right after.
                    mySteps.startPoly = cSeriesTxt.Str.Replace(cSeriesTxt.Str.Split(',')[3], "");
                    
                    mySteps.endPoly = "<a>";
                    secondSteps.merge((new PolyOper(cSeriesTxt.poly.str, _probInfo)).simplify(false),
                        "Simplify.");

                    mySteps.merge(secondSteps);
                    mySteps.startPoly = "";
                    mySteps.endPoly = "";
                    
                    // When last is empty the series text is rebuilt around lastOrOriginal of the
                    // term; otherwise lastOrOriginal of the whole series string is evaluated.
                    if(mySteps.last == "")
                    {
                        mySteps.merge(EvaluateFormula(cSeriesTxt.Str.Replace(cSeriesTxt.poly.str, mySteps.lastOrOriginal(cSeriesTxt.poly.str))));
                    }
                    else
                    {
                        mySteps.merge(EvaluateFormula(mySteps.lastOrOriginal(cSeriesTxt.Str)));
                    }
                    mySteps.SingleExplanation = "Evaluate the series using the formula.";
                }
                else
                {
                    // Remaining finite cases are expanded term by term, which needs integer
                    // bounds.
                    mySteps.SingleExplanation = "Evaluate the series by expanding the summation, then adding all of the values.";
                    mySteps.merge(EvaluateLong(cSeriesTxt.Str));
                }
            }

            // Undoes the i-to-k renaming in every recorded step.
            if(isImag == true)
            {
                mySteps.replaceVarWithValue("k", "i");
            }

            return mySteps;
        }

        /// <summary>
        /// Evaluates the term at each integer from lower to upper inclusive, joins the results with
        /// no operator between them and simplifies that text; both bounds must parse as int, and
        /// with lower above upper the expansion is empty. Also replaces cSeriesTxt with the given
        /// series.
        /// </summary>
        private StepHolder EvaluateLong(string series)
        {
            StepHolder mySteps = new StepHolder();
            string expandedOut = "";
            cSeriesTxt = new SeriesStr(series);

            for (int i = int.Parse(cSeriesTxt.lower); i <= int.Parse(cSeriesTxt.upper); i++)
            {
                expandedOut = expandedOut + cSeriesTxt.evaluate(Convert.ToString(i));
            }

            mySteps.add(expandedOut, "Expand the series for each value of #" + cSeriesTxt.Var + "#.");
            mySteps.merge((new PolyOper(expandedOut, _probInfo)).simplify(false));
            return mySteps;
        }

        

        /// <summary>
        /// A sum not starting at 1 becomes the sum from 1 to upper minus the sum from 1 to lower-1,
        /// e.g. lower 3 and upper 10 become sum 1..10 minus sum 1..2. A sum starting at 1 with
        /// several terms is split per term with each coefficient moved in front, and a single term
        /// has its coefficient pulled out before SummationFormulaSteps.
        /// </summary>
        private StepHolder EvaluateFormula(string st)
        {
            StepHolder mySteps = new StepHolder();
            CompoundPolyStr compPoly;
            cSeriesTxt = new SeriesStr(st);
            string frontTermGCD = "";
            string variables;

            string newPoly = new CompoundExprOper(cSeriesTxt.poly.str.Replace("i", "I").Replace("-<A>1", ""), _probInfo).divideOutExpr().lastOrOriginal(cSeriesTxt.poly.str.Replace("-<A>1", ""));
            newPoly = newPoly.Replace("I", "i");
            if (cSeriesTxt.poly.str != newPoly)
            {
                cSeriesTxt = new SeriesStr(cSeriesTxt.Str.Replace(cSeriesTxt.poly.str, newPoly));
            }

            /*if start value isn't 1, then split into two separate summations
            * one that starts at 1 and one that remains the same. */
            if (Convert.ToDecimal(cSeriesTxt.lower) != 1)
            {
                string newTerm = "<A>+sum," + cSeriesTxt.Var + "=1," + cSeriesTxt.upper + "," + cSeriesTxt.poly + "<a>";
                // Upper bound of the subtracted sum; lower 3 gives "3-1", simplified to 2.
                string newPoly2 = new PolyOper(cSeriesTxt.lower + "-1", _probInfo).simplify(false).last;
                string newTerm2 = "-<A>+sum," + cSeriesTxt.Var + "=1," + newPoly2 + "," + cSeriesTxt.poly + "<a>";

                mySteps.Add(new ProbStep
                {
                    new Explanation("Split the summation to make the starting value of {0} equal to {1}.", new object[] { cSeriesTxt.Var, 1 }),
                    new Explanation("{0}", new object[] { cSeriesTxt.Str + "=" + newTerm + newTerm2 })
                });

                // Fresh instances keep the recursion from overwriting this instance's cSeriesTxt;
                // the second sum loses its leading '-' so it is evaluated as a positive sum and
                // subtracted in the join.
                StepHolder sum1 = new SeriesOper(newTerm, _probInfo).EvaluateFormula(newTerm);
                StepHolder sum2 = new SeriesOper(newTerm2, _probInfo).EvaluateFormula(newTerm2.TrimStart('-'));

                mySteps.merge(sum1, "Evaluate #" + newTerm + "#.");
                mySteps.merge(sum2, "Evaluate #" + newTerm2.TrimStart('-') + "#.");

                // For the term k from 3 to 10 the join reads 55-3, which simplifies to 52, the sum
                // of 3 through 10.
                string joinStep = sum1.last + "-" + sum2.last;
                joinStep = joinStep.Replace("+-", "-").Replace("++", "+");

                mySteps.add(joinStep, "Subtract #" + sum2.last + "# from #" + sum1.last + "#.");
                mySteps.merge(new PolyOper(joinStep, _probInfo).simplify(false),
                    "Simplify.");

            }
            else
            {
                

                //part 3 of formula summation notation, checks if there is one term that is a fraction
                if(cSeriesTxt.poly.numberOfTerms == 1 && cSeriesTxt.poly.isFraction() && new FractionStr(cSeriesTxt.poly.str).denominator.isJustNumber)
                {
                    
                    // For a single fraction term with a numeric denominator, the coefficient of
                    // its first expression, in parentheses, becomes the front factor, so the
                    // coefficient extraction in the single-term branch is skipped.
                    cSeriesTxt.poly.str = new PolyOper(cSeriesTxt.poly.str, _probInfo).removeExtraParen().lastOrOriginal(cSeriesTxt.poly.str);

                    frontTermGCD = "(" + new PolyStr(cSeriesTxt.poly.str).getExpr(0).coefficient + ")";
                }
                // Each term becomes its own sum from 1 to upper, with its coefficient in front
                // unless that coefficient is one.
                if (cSeriesTxt.poly.numberOfTerms > 1)
                {
                    string expanded = "";
                    foreach (CompoundExprStr tempStr in cSeriesTxt.poly.getExprAll())
                    {
                        var frontTermAndVar = new CompoundFactorStr(tempStr.str);
                        variables = tempStr.str;
                        // A coefficient that IsOne is treated as absent; when one is present,
                        // variables is rebuilt from the factors left after removing it.
                        frontTermGCD = new PolyStr(frontTermAndVar.FrontTermNoOneStr.valu.str).IsOne() ? "" :
                            frontTermAndVar.FrontTermNoOneStr.valu.str;
                        if(frontTermGCD != "")
                        {
                            if(frontTermAndVar.frontTermOnly())
                            {
                                variables = frontTermAndVar.FrontTermNoOneStr.vars;
                            }
                            else
                            {
                                variables = frontTermAndVar.FrontTermNoOneStr.vars + frontTermAndVar.getAllFactors();
                            }
                        }

                        //check for coefficient and remove and move to front term
                        if (variables == "")
                        {
                            // A term that is only a number becomes the summed constant itself, and
                            // the series front term, if any, goes in front.
                            variables = frontTermGCD;
                            frontTermGCD = string.IsNullOrEmpty(cSeriesTxt.frontTerm) ? "" : cSeriesTxt.frontTerm;
                        }
                        else if (frontTermGCD == "")
                        {
                            frontTermGCD = string.IsNullOrEmpty(cSeriesTxt.frontTerm) ? "" : cSeriesTxt.frontTerm;
                        }
                        else
                        {
                            // A bare "-" front term is written as -1, so with coefficient 3 the
                            // front reads "(-1*3)".
                            string frontTem = cSeriesTxt.frontTerm == "-" ? "-1" : cSeriesTxt.frontTerm;
                            frontTermGCD = string.IsNullOrEmpty(frontTem) ? frontTermGCD : "(" + frontTem + "*" + frontTermGCD + ")";
                        }

                        // For front "3", index k, upper n and variables "k^2^" this builds
                        // "+3<A>+sum,k=1,n,k^2^<a>"; a negative front such as "-2" is folded from
                        // "+-2" to "-2".
                        string newTerm = "+" + frontTermGCD + "<A>+sum," + cSeriesTxt.Var + "=1," + cSeriesTxt.upper + "," + variables + "<a>";

                        expanded = expanded + (newTerm.Replace("+-", "-").Replace("++", "+"));
                    }

                    mySteps.Add(new ProbStep
                    {
                        new Explanation("Split the summation into smaller summations that fit the summation rules."),
                        new Explanation("{0}", new object[] { cSeriesTxt.Str + "=" + expanded })
                    });

                    // The joined text is parsed back into separate sums, each evaluated
                    // recursively with formula forced on, and their results are added with signs
                    // folded before one final simplification.
                    MultiSeriesStr multiSeriesOb = new MultiSeriesStr(expanded);
                    expanded = "";
                    foreach (SeriesStr tempSeriesStrOb in multiSeriesOb.getSeriesAll())
                    {
                        StepHolder series = new SeriesOper(tempSeriesStrOb.Str, _probInfo).Evaluate(true);
                        mySteps.merge(series, "Evaluate #" + new ExprStr(tempSeriesStrOb.Str).removeFrontOper() + "#.");
                        expanded = expanded + "+" + series.last;
                        expanded = expanded.Replace("+-", "-").Replace("++", "+");
                    }

                    //add all solved terms their corresponding operators 
                    
                    mySteps.add(expanded, "Add the results of the summations.");
                    mySteps.merge(new PolyOper(expanded, _probInfo).simplify(false), "Simplify.");
                    
                }
                else
                {
                    // Single term: its coefficient is taken out unless it is one or was already
                    // set by the fraction case, and the same three cases decide what is summed and
                    // what goes in front.
                    compPoly = cSeriesTxt.poly;
                    CompoundFactorStr frontTermAndVar = new CompoundFactorStr(compPoly.str);
                    
                    //front term exists
                    if(frontTermGCD == "")
                    {
                        frontTermGCD = new PolyStr(frontTermAndVar.FrontTermNoOneStr.valu.str).IsOne() ? "" :
                            frontTermAndVar.FrontTermNoOneStr.valu.str;
                    }
                    if (frontTermGCD != "")
                    {
                        if (frontTermAndVar.frontTermOnly())
                        {
                            compPoly = new CompoundPolyStr(frontTermAndVar.FrontTermNoOneStr.vars);
                        }
                        else
                        {
                            compPoly = new CompoundPolyStr(frontTermAndVar.FrontTermNoOneStr.vars + frontTermAndVar.getAllFactors());
                        }
                    }

                    //check for coefficient and remove and move to front term
                    if (compPoly.str == "")
                    {
                        compPoly = new CompoundPolyStr(frontTermGCD);
                        frontTermGCD = string.IsNullOrEmpty(cSeriesTxt.frontTerm) ? "" : cSeriesTxt.frontTerm;
                    }
                    else if (frontTermGCD == "")
                    {
                        frontTermGCD = string.IsNullOrEmpty(cSeriesTxt.frontTerm) ? "" : cSeriesTxt.frontTerm;
                    }
                    else
                    {
                        string frontTem = cSeriesTxt.frontTerm == "-" ? "-1" : cSeriesTxt.frontTerm;
                        frontTermGCD = string.IsNullOrEmpty(frontTem) ? frontTermGCD : "(" + frontTem + "*" + frontTermGCD + ")";
                    }
                    // A new instance is built for the stripped term summed from 1 to upper, so
                    // SummationFormulaSteps reads that term from its own cSeriesTxt; the degree is
                    // searched up to 10, but only degrees 0 to 3 have formulas.
                    mySteps.merge(new SeriesOper("<A>+sum," + cSeriesTxt.Var + "=1," + cSeriesTxt.upper + "," + compPoly.str + "<a>", _probInfo)
                        .SummationFormulaSteps(compPoly.FindDegreeLagrange(cSeriesTxt.Var, 10), frontTermGCD));

                }
            }

            return mySteps;
        }

        /// <summary>
        /// based on the degree of the polynomial we use a different rule for the summation.
        /// </summary>
        private StepHolder SummationFormulaSteps(int degree, string front)
        {
            // Exponents are delimited as ^...^ in these strings. A degree outside 0 to 3 matches
            // no case and returns an empty list. Cases 1 to 3 substitute only the upper bound and
            // never read the term, so they fit a term that is exactly the index to that power,
            // with any coefficient already in front.
            StepHolder mySteps = new StepHolder();
            string newSeries;
            switch (degree)
            {
                //no var
                case 0:
                    mySteps.add("<A>sum,k=1,n,c<a>=cn", "The formula for the summation of a constant is:");
                    
                    // Constant times upper bound: term 5, upper n and no front give "((5)(n))".
                    newSeries = front + "((" + cSeriesTxt.poly + ")(" + cSeriesTxt.upper + "))";

                    mySteps.add(newSeries, front == "" ? "Substitute the values into the formula." : "Substitute the values into the formula, also making sure to multiply by the front term #" + front + "#.");
                    mySteps.merge(new PolyOper(newSeries, _probInfo).simplify(false), "Simplify.");
                    break;

                //linear eq
                case 1:
                    mySteps.add("<A>sum,k=1,n,k<a>=(n(n+1))/2", "The formula for the summation of a polynomial with degree #1# is:");
                    // Upper 10 gives "(((10)((10)+1))/2)", which simplifies to 55.
                    newSeries = front + "(((" + cSeriesTxt.upper + ")((" + cSeriesTxt.upper + ")+1))/2)";

                    mySteps.add(newSeries, front == "" ? "Substitute the values into the formula." : "Substitute the values into the formula, also making sure to multiply by the front term #" + front + "#.");
                    mySteps.merge(new PolyOper(newSeries, _probInfo).simplify(false), "Simplify.");
                    break;
                //quad eq
                case 2:
                    mySteps.add("<A>sum,k=1,n,k^2^<a>=(n(n+1)(2n+1))/6", "The formula for the summation of a polynomial with degree #2# is:");

                    // A symbolic upper bound is parenthesized in each factor so an expression such
                    // as n-1 stays grouped; a numeric one is written bare, e.g. 10 gives
                    // "((10(10+1)(2*10+1))/6)", that is 10·11·21/6 = 385.
                    if(!new ExprStr(cSeriesTxt.upper).IsNumeric()){
                        newSeries = front + "(((" + cSeriesTxt.upper + ")((" + cSeriesTxt.upper + ")+1)(2(" + cSeriesTxt.upper + ")+1))/6)";
                    }else{
                        newSeries = front + "((" + cSeriesTxt.upper + "(" + cSeriesTxt.upper + "+1)(2*" + cSeriesTxt.upper + "+1))/6)";
                    }
                    mySteps.add(newSeries, front == "" ? "Substitute the values into the formula." : "Substitute the values into the formula, also making sure to multiply by the front term #" + front + "#.");
                    mySteps.merge(new PolyOper(newSeries, _probInfo).simplify(false), "Simplify.");
                    break;
                //cubic eq  
                case 3:
                    mySteps.add("<A>sum,k=1,n,k^3^<a>=(n^2^(n+1)^2^)/4", "The formula for the summation of a polynomial with degree #3# is:");

                    // Upper 3 gives 9·16/4 = 36, which equals 1+8+27.
                    newSeries = front + "(((" + cSeriesTxt.upper + ")^2^((" + cSeriesTxt.upper + ")+1)^2^)/4)";

                    mySteps.add(newSeries, front == "" ? "Substitute the values into the formula." : "Substitute the values into the formula, also making sure to multiply by the front term #" + front + "#.");
                    mySteps.merge(new PolyOper(newSeries, _probInfo).simplify(false), "Simplify.");
                    break;
            }
            return mySteps;
        }

        #region Advanced Summation Rules

        /// <summary>
        /// Geometric series with |r| below 1: from k=1 the sum is r/(1-r) or ar/(1-r), from k=0 it
        /// is 1/(1-r) or a/(1-r), with the a forms used when the front term is not one. r is
        /// parenthesized so a negative ratio substitutes correctly, e.g. r = -1/2 from 0 gives
        /// 1/(1-(-1/2)) = 2/3.
        /// </summary>
        private StepHolder InfinitePowerRuleSteps(bool startAt1, string r, MonomialStr a)
        {
            StepHolder mySteps = new StepHolder();

            string newTerm;

            if(startAt1)
            {
                if(a.isOne)
                {
                    mySteps.add("<A>sum,k=1,<Z>I<z>,r^k^<a>=(r)/(1-r)", "The formula for an infinite summation where #|r|<1# is:");
                    newTerm = "(" + r + ")/(1-(" + r + "))";
                    mySteps.add(newTerm, "Substitute the values into the formula.");
                    mySteps.merge(new PolyOper(newTerm, _probInfo).simplify(false),
                        "Simplify.");
                }
                else
                {
                    mySteps.add("<A>sum,k=1,<Z>I<z>,ar^k^<a>=(ar)/(1-r)", "The formula for an infinite summation where #|r|<1# is:");
                    newTerm = "((" + a.str + ")(" + r + "))/(1-(" + r + "))";
                    mySteps.add(newTerm, "Substitute the values into the formula.");
                    mySteps.merge(new PolyOper(newTerm, _probInfo).simplify(false),
                        "Simplify.");
                }
                
            }
            else
            {
                if(a.isOne)
                {
                    mySteps.add("<A>sum,k=0,<Z>I<z>,r^k^<a>=1/(1-r)", "The formula for an infinite summation where #|r|<1# is:");
                    newTerm = "1/(1-(" + r + "))";
                    mySteps.add(newTerm, "Substitute the values into the formula.");
                    mySteps.merge(new PolyOper(newTerm, _probInfo).simplify(false),
                        "Simplify.");
                }
                else
                {
                    mySteps.add("<A>sum,k=0,<Z>I<z>,ar^k^<a>=(a)/(1-r)", "The formula for an infinite summation where #|r|<1# is:");
                    newTerm = "(" + a.str + ")/(1-(" + r + "))";
                    mySteps.add(newTerm, "Substitute the values into the formula.");
                    mySteps.merge(new PolyOper(newTerm, _probInfo).simplify(false),
                        "Simplify.");
                }
            }

            return mySteps;
        }

        #endregion Advanced Summation Rules

        /// <summary>
        /// A formula is taken to exist when the term's degree in the index, searched up to 3, is at
        /// most 3 and the term has no log, ln, trig or absolute value.
        /// </summary>
        private bool SeriesHasFormula()
        {
            return cSeriesTxt.poly.FindDegreeLagrange(cSeriesTxt.Var, 3) <= 3
                && !cSeriesTxt.poly.hasLogOrLn && !cSeriesTxt.poly.hasTrig && !cSeriesTxt.poly.hasABS;
        }

        /// <summary>
        /// Term test for infinite series: only an upper bound of exactly "INFINITY" or "+INFINITY"
        /// is examined. The term is simplified for the limit, and the simplified term replaces the
        /// series term when there is a step, then it is probed by substituting 20 for the index.
        /// </summary>
        public StepHolder CheckDivergent()
        {
            StepHolder mySteps = new StepHolder();
            if (cSeriesTxt.upper == "INFINITY" || cSeriesTxt.upper == "+INFINITY")
            {
                string startLimit = "LIMIT" + cSeriesTxt.Var + ":INFINITY," + cSeriesTxt.poly.str + "ENDLIMIT";
                mySteps.merge((new PolyOper(cSeriesTxt.poly.str, _probInfo).simplifyForLimit(cSeriesTxt.Var)));
                //force to limit the series poly eq to its simplest form
                if (mySteps.last != "")
                {
                    cSeriesTxt.poly = new CompoundPolyStr(mySteps.last);
                }
                PolyStr polEq = new PolyStr(new PolyStr(cSeriesTxt.poly.str).Substitute(cSeriesTxt.Var, "20", false));
                if (polEq.hasVariable() == true)
                {
                    // A variable left after substitution means other symbols remain, so the
                    // decision is handed to CheckConvergent.
                    mySteps.merge((new PolyOper(cSeriesTxt.poly.str, _probInfo)).CheckConvergent(cSeriesTxt.Var, cSeriesTxt.lower, cSeriesTxt.upper));
                }
                else if ((Math.Round(polEq.toDecimal(), 1) == 0 && cSeriesTxt.poly.hasVariable(cSeriesTxt.Var)) || cSeriesTxt.poly.isZero())
                {
                    // A probe value that rounds to 0 at one decimal, e.g. 1/k^2^ giving 0.0025, or
                    // a zero term leaves convergence open, so CheckConvergent runs next.
                    mySteps.add(startLimit + "=+0", "Since the limit of #" + cSeriesTxt.poly.str + "# is #0#, there is a possiblity that the series converges but more proof is needed.");
                    mySteps.merge((new PolyOper(cSeriesTxt.poly.str, _probInfo)).CheckConvergent(cSeriesTxt.Var, cSeriesTxt.lower, cSeriesTxt.upper));
                }
                else
                {
                    // Otherwise, e.g. k/(k+1) giving about 0.95, the term does not tend to 0 and
                    // the series is reported divergent, showing the simplified term when a step
                    // produced one.
                    string minusHold = null;
                    if (mySteps.last != "")
                    {
                        minusHold = mySteps.last;
                    }
                    else
                    {
                        minusHold = cSeriesTxt.poly.str;
                    }
                    mySteps.add("LIMIT" + cSeriesTxt.Var + ":INFINITY," + minusHold + "ENDLIMIT$0", "The limit of #" + minusHold + "# as #" + cSeriesTxt.Var + "# approaches #INFINITY# does not equal #0#.");
                    mySteps.add("Divergent", "Since the limit of #" + cSeriesTxt.poly.str + "# as #" + cSeriesTxt.Var + "# approaches #INFINITY# does not equal #0#, the series is divergent.");
                }
            }
            else
            {
                mySteps.add("Not an Infinite Series", "Since this is not an infinite series, convergence can not be determined.");
            }
            return mySteps;
        }

        public StepHolder evaluateInfiniteSum()
        {
            // No steps are added; the holder is returned empty.
            StepHolder holder = new StepHolder();

            return holder;
        }
        
        #region subtraction/addition series

        /// <summary>
        /// determines if we need to evaluate 2 summations by adding or subtracting their results 
        /// </summary>
        public StepHolder EvaluateWithSubtractionOrAdditionFormula()
        {
            // Each piece between "<A>" markers is rebuilt as its own series and evaluated by
            // formula when its upper bound is not a plain number or its bounds differ by at least
            // 10, otherwise by expansion. The final results are joined by '-' if the original
            // contains "-<A>", otherwise by '+'.
            StepHolder mySteps = new StepHolder();
            Collection<string> sumHolder = new Collection<string>();
            string newSeries = "";
            string tempNewSeriesTxt = "";
            StepHolder subSeries = new StepHolder();
            // Kept because EvaluateFormula and EvaluateLong replace cSeriesTxt inside the loop,
            // while the join and explanations below need the original string.
            string cSeriesBackup = cSeriesTxt.Str;
            string newEnd = "";

            foreach(string term in cSeriesTxt.Str.Replace("<A>","!").Split('!'))
            {
                // Pieces that are only "+" are skipped.
                if(term != "+")
                {
                    if (term.Contains("<a><a>"))
                    {
                        // Doubled closing tags are removed and a single closing tag is appended.
                        tempNewSeriesTxt = "+<A>" + term.Replace("<a><a>", "").TrimEnd('+') + "<a>";
                        tempNewSeriesTxt = tempNewSeriesTxt.Replace("<a><a>", "<a>").Replace("-<a>", "<a>").Replace("<a><a>", "");
                    }
                    else
                    {
                        // The sign joining this sum to the next is trimmed, so "sum,k=1,10,k<a>-"
                        // becomes "+<A>sum,k=1,10,k<a>".
                        tempNewSeriesTxt = "+<A>" + term.TrimEnd('-').TrimEnd('+');
                    }

                    StepHolder formulaSeries = new StepHolder();
                    if (!new ExprStr(new SeriesStr(tempNewSeriesTxt).upper).isJustNumber || Convert.ToDecimal(new SeriesStr(tempNewSeriesTxt).upper) -Convert.ToDecimal(new SeriesStr(tempNewSeriesTxt).lower) >= 10)
                    {
                        
                        //chekcs if expression in series can be simplified
                        newEnd = new PolyOper(tempNewSeriesTxt.Split(',')[3].Replace("<a>", ""), _probInfo).simplify(false)
                            .lastOrOriginal(new SeriesStr(tempNewSeriesTxt).poly.str);
                        // Index 3 of the comma split is the term with its closing tag; its
                        // simplified form, or the original term when simplify gives nothing, is
                        // put in its place before evaluation.
                        tempNewSeriesTxt = tempNewSeriesTxt.Replace(tempNewSeriesTxt.Split(',')[3], newEnd + "<a>");

                        formulaSeries = EvaluateFormula(tempNewSeriesTxt);
                        formulaSeries.CreateMoreSteps("Evaluate #" + tempNewSeriesTxt + "#.");

                        mySteps.merge(formulaSeries);
                    }
                    else
                    {
                        formulaSeries = EvaluateLong(tempNewSeriesTxt);
                        formulaSeries.CreateMoreSteps("Evaluate #" + tempNewSeriesTxt + "#.");

                        mySteps.merge(formulaSeries);
                    }

                    // mySteps.last is the result of the sum just evaluated, because its steps were
                    // merged last.
                    sumHolder.Add(mySteps.last);
                }
                
            }

            // One operator joins all results, so with two sums "-" gives first minus second; the
            // explanation names the first two pieces of the joined text.
            if(cSeriesBackup.Contains("-<A>"))
            {
                foreach(string tempExplanation in sumHolder)
                {
                    newSeries = newSeries + new ExprStr(tempExplanation).replaceFrontPlus() + "-";
                }
                newSeries = newSeries.TrimEnd('-');
                subSeries.merge(new PolyOper(newSeries, _probInfo).simplify(false));
                subSeries.CreateMoreSteps("Evaluate #" + cSeriesBackup + "# by subtracting #" + newSeries.Split('-')[1] + "# from #" + newSeries.Split('-')[0] + "#.");

                mySteps.merge(subSeries);
            }
            else
            {
                foreach (string tempExplanation in sumHolder)
                {
                    newSeries = newSeries + new ExprStr(tempExplanation).replaceFrontPlus() + "+";
                }
                newSeries = newSeries.TrimEnd('+');
                subSeries.merge(new PolyOper(newSeries, _probInfo).simplify(false));
                subSeries.CreateMoreSteps("Evaluate #" + cSeriesBackup + "# by adding #" + newSeries.Split('+')[0] + "# to #" + newSeries.Split('+')[1] + "#.");

                mySteps.merge(subSeries);
               
            }

            

            return mySteps;
        }
        #endregion subtraction/addition series
    }
}
