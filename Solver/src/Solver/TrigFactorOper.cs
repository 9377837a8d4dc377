/*
 * Simplifies one product of factors, held as a ComplexTrigFactorStr with a front coefficient and a
 * list of factors, some of them trig terms. simplify runs a fixed pipeline. It first simplifies
 * non-trig factors, then tries product-to-sum, then simplifies each trig term, then normalises
 * powers, and may apply the double-angle identity. Finally it factors with placeholders and
 * cancels reciprocal trig pairs. It stops early once the result is no longer a single product.
 * Each stage records steps in a StepHolder. Whenever a stage produces output, cTrigTxt is rebuilt
 * from the last step, so every later stage and method reads the latest form. Before each factor is
 * processed, startPoly and endPoly are set to the text before and after that factor, so its steps
 * are recorded within the whole product.
 */
using System;

using Solver.Core;
using Solver.Input;
using Solver.Trigonometry;

namespace Solver
{
    internal class TrigFactorOper : ExprOperBase
    {
        #region Declarations



        /// <summary>
        /// Current form of the product. It is replaced after each stage that changes it, and it is
        /// unset when the ProblemInfo-only constructor is used.
        /// </summary>
        private ComplexTrigFactorStr cTrigTxt;
        /// <summary>
        /// Both flags are false unless the four-argument constructor sets them. They are passed on
        /// to TrigTermOper, TrigPolyOper and PolyOper.
        /// </summary>
        private readonly bool _noSinCos;
        private readonly bool _noDoubleTriple;

        #endregion

        public TrigFactorOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }

        public TrigFactorOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new ComplexTrigFactorStr(inStr);
            probInfo = pInfo;
        }

        public TrigFactorOper(string inStr, ProblemInfo pInfo, bool noSinCos, bool noDoubleTriple)
        {
            cTrigTxt = new ComplexTrigFactorStr(inStr);
            probInfo = pInfo;
            _noSinCos = noSinCos;
            _noDoubleTriple = noDoubleTriple;
        }

        /// <summary>
        /// Applies a Pythagorean substitution to the first trig factor that accepts one. It returns
        /// as soon as one substitution succeeds, so at most one is recorded per call. Non-trig
        /// factors seen before that factor are collected in front and used as the leading context.
        /// </summary>
        public StepHolder subInPhy()
        {
            StepHolder startEnd = new StepHolder();
            StepHolder step = new StepHolder();
            string front = "";
            foreach (FactorStr fact in cTrigTxt.getFactors())
            {
                if (fact.isTrigFactor())
                {
                    step = new TrigExprOper(fact.str, probInfo).SubInPhy();
                    startEnd.startPoly = front;
                    startEnd.endPoly = cTrigTxt.getRemainingFactors(fact);
                    // If the trig factor as a whole yields no substitution, its parenthesised
                    // contents are tried next through TrigPolyOper.subInPythag with "1".
                    if (step.last != "")
                    {
                        startEnd.merge(step);
                        return startEnd;
                    }
                    else
                    {
                        step = new StepHolder();
                        StepHolder val = null;
                        foreach (ExprStr expr in fact.insideParen.getExprAll())
                        {
                            step.endPoly = fact.insideParen.getRemainingExpr(expr);
                            val = new TrigPolyOper(fact.insideParen.str, probInfo).subInPythag("1");
                            if (val.last != "")
                            {
                                step.merge(val);
                                startEnd.merge(val);
                                return startEnd;
                            }
                        }
                    }
                }
                else
                {
                    front = front + fact.str;
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Rewrites a product of exactly two unpowered trig terms with the product-to-sum
        /// identities. Four pairs are handled: cos·cos, sin·sin, sin·cos and cos·sin.
        /// </summary>
        public StepHolder productToSum()
        {
            StepHolder startEnd = new StepHolder();
            string newStr = "";
            string newFrontStr = "";
            if (cTrigTxt.trigTermCount() == 2)
            {
                TrigTermStr tTerm1 = new TrigTermStr(cTrigTxt.getFactor(0).str);
                TrigTermStr tTerm2 = new TrigTermStr(cTrigTxt.getFactor(1).str);
                // The rewrite is attempted only if either argument has more than one term, or
                // either argument's leading coefficient numerator is not 1.
                if (!tTerm1.inside.getExpr(0).frontExpr.numerator.valu.isOne | !tTerm2.inside.getExpr(0).frontExpr.numerator.valu.isOne | tTerm1.inside.numberOfTerms > 1 | tTerm2.inside.numberOfTerms > 1)
                {
                    if (!tTerm1.power.isNotOne & !tTerm2.power.isNotOne)
                    {
                        string term1Inside = tTerm1.inside.str;
                        // The second argument gets an explicit leading sign, so
                        // term1Inside+term2Inside reads as their sum without a separate operator.
                        string term2Inside = tTerm2.inside.addplus();
                        string newTerm1 = new PolyOper(term1Inside + "-(" + term2Inside + ")", probInfo).simplify(false).last;
                        string newTerm2 = new PolyOper(term1Inside + "+(" + term2Inside + ")", probInfo).simplify(false).last;
                        if (tTerm1.isCos() & tTerm2.isCos())
                        {
                            // Example: cos(2x)cos(x) becomes (cos(2x+x)+cos(2x-(x)))/2, and then
                            // (cos(3x)+cos(x))/2 once the arguments are simplified.
                            newFrontStr = "(@cos(" + term1Inside + term2Inside + ")&+@cos(" + term1Inside + "-(" + term2Inside + "))&)/2";
                            newStr = "(@cos(" + newTerm2 + ")&+@cos(" + newTerm1 + ")&)/2";
                        }
                        else if (tTerm1.isSin() & tTerm2.isSin())
                        {
                            newFrontStr = "(@cos(" + term1Inside + "-(" + term2Inside + "))&-@cos(" + term1Inside + term2Inside + ")&)/2";
                            newStr = "(@cos(" + newTerm1 + ")&-@cos(" + newTerm2 + ")&)/2";
                        }
                        else if (tTerm1.isSin() & tTerm2.isCos())
                        {
                            newFrontStr = "(@sin(" + term1Inside + term2Inside + ")&+@sin(" + term1Inside + "-(" + term2Inside + "))&)/2";
                            newStr = "(@sin(" + newTerm2 + ")&+@sin(" + newTerm1 + ")&)/2";
                        }
                        else if (tTerm1.isCos() & tTerm2.isSin())
                        {
                            newFrontStr = "(@sin(" + term1Inside + term2Inside + ")&-@sin(" + term1Inside + "-(" + term2Inside + "))&)/2";
                            newStr = "(@sin(" + newTerm2 + ")&-@sin(" + newTerm1 + ")&)/2";
                        }
                        if (newFrontStr != "")
                        {
                            // The product's leading operator is kept in front. Two steps are
                            // recorded, first the raw identity and then the form with simplified
                            // arguments.
                            startEnd.add(cTrigTxt.oper + newFrontStr, "Simplify the expression using the product to sum formula.");
                            startEnd.add(cTrigTxt.oper + newStr, "Simplify inside the trigonometric terms.");
                            cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
                            startEnd.merge(new PolyOper(cTrigTxt.str, probInfo).simplify(false), "Simplify the expression.");
                        }
                    }
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Converts each special factor to sine and cosine through TrigTermOper, and rebuilds the
        /// product text in newStr. The startPoly for each later factor includes the converted text
        /// of earlier ones.
        /// </summary>
        public StepHolder convertToSinCos()
        {
            StepHolder startEnd = new StepHolder();
            string newStr = "";
            StepHolder step = new StepHolder();
            foreach (FactorStr fact in cTrigTxt.getFactors())
            {
                if (fact.isSpecialFactor())
                {
                    // The factor's own opening and closing parenthesis types are added to the
                    // context, so the converted text sits inside them.
                    startEnd.startPoly = newStr + fact.getOpenParenType();
                    startEnd.endPoly = fact.getCloseParenType() + cTrigTxt.getRemainingFactors(fact);
                    step = new TrigTermOper(fact.str, probInfo, _noSinCos, false).convertToSinCos();
                    startEnd.merge(step);
                    if (step.last != "")
                    {
                        newStr += step.last;
                    }
                    else
                    {
                        newStr += fact.str;
                    }
                }
                else
                {
                    newStr += fact.str;
                }
            }
            if (startEnd.last != "")
            {
                cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
            }

            return startEnd;
        }

        /// <summary>
        /// Order matters here. Product-to-sum must run before simplifyEach, because once the
        /// product is split into several terms, the per-factor stages no longer apply.
        /// </summary>
        public StepHolder simplify()
        {
            StepHolder startEnd = new StepHolder();
            string newStr = null;
            // The replacer swaps parts of the product for placeholder variables so that
            // PolyOper.factor can treat them as plain symbols.
            StepReplacer replacer = new StepReplacer(false, true, "", false, false);
            if (cTrigTxt.hasTrigFactor())
            {
                startEnd.merge(simplifyInsideEach());
                startEnd.merge(productToSum());
                // A result with more than one term is no longer a product, so the method returns
                // here.
                if (new PolyStr(startEnd.last).numberOfTerms > 1)
                {
                    return startEnd;
                }
                startEnd.merge(simplifyEach());
                if (new PolyStr(startEnd.last).numberOfTerms > 1)
                {
                    return startEnd;
                }

                // A finished result, such as an Undefined value, ends the pipeline.
                if (startEnd.problemComplete)
                {
                    return startEnd;
                }
                startEnd.merge(moveTrigPowerInside());
                // doubleAngle runs only when the noDoubleTriple flag is set and the problem is not
                // a calculus problem.
                if (_noDoubleTriple & !probInfo.pName.isCalculus)
                {
                    startEnd.merge(doubleAngle());
                }
                if (cTrigTxt.hasTrigFactor())
                {
                    // If trig factors remain, the product is rewritten with placeholders and
                    // factored. Each placeholder in replacer.used is then substituted back into
                    // all the recorded steps.
                    newStr = replacer.replaceOutExpr(new CompoundExprStr(cTrigTxt.str));
                    startEnd.merge(new PolyOper(newStr, probInfo).factor(false));
                    foreach (string val in replacer.used)
                    {
                        startEnd.replaceVarWithValue(val, replacer.get_val(val));
                    }
                    if (startEnd.last != "")
                    {
                        // Factoring may reorder the product, so powers are normalised again before
                        // reciprocal pairs are cancelled.
                        cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
                    }
                    startEnd.merge(moveTrigPowerInside());
                    startEnd.merge(cancelSimilar());
                }
                else
                {
                    // With no trig factor left, the product is simplified as an ordinary
                    // polynomial. Only the double-angle and sin/cos flags are passed on.
                    startEnd.merge(new PolyOper(cTrigTxt.str, probInfo, false, false, false, false, false, false, false, false, _noDoubleTriple, false, false, _noSinCos, false).simplify(false));
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Applies 2·sin x·cos x = sin 2x. This needs an unpowered sine and an unpowered cosine
        /// with the same argument, and a front coefficient divisible by 2.
        /// </summary>
        private StepHolder doubleAngle()
        {
            StepHolder startEnd = new StepHolder();
            string insideExpr = "";
            if (cTrigTxt.FactorCount >= 2)
            {
                int indexSin = -1;
                int indexCos = -1;
                foreach (FactorStr fact in cTrigTxt.getFactors())
                {
                    if (fact.isTrigFactor())
                    {
                        TrigTermStr trigTerm = new TrigTermStr(fact.str);
                        // A term matches only when it is unpowered and its argument is either the
                        // first one found or equal to the argument already found.
                        if (trigTerm.isSin() & !trigTerm.power.isNotOne & (insideExpr == "" | trigTerm.inside.str == insideExpr))
                        {
                            indexSin = fact.id;
                            insideExpr = trigTerm.inside.str;
                        }
                        else if (trigTerm.isCos() & !trigTerm.power.isNotOne & (insideExpr == "" | trigTerm.inside.str == insideExpr))
                        {
                            indexCos = fact.id;
                            insideExpr = trigTerm.inside.str;
                        }
                    }
                }
                // When several terms match, the indexes point to the last sine and the last cosine
                // found.
                if (indexSin > -1 & indexCos > -1)
                {
                    // numer is empty when the coefficient is not divisible by 2. Otherwise it is
                    // written in front of sin(2·argument). By the identity, a coefficient of 6
                    // needs 3 there.
                    string numer = cTrigTxt.frontTerm.valu.divisibleBy(2f);
                    string newStr = null;
                    if (!cTrigTxt.frontTerm.hasVariable() & numer != "")
                    {
                        string val = new PolyOper("2(" + insideExpr + ")", probInfo).simplify(false).last;
                        newStr = numer + "@sin(" + val + ")&";
                        // Factors other than the paired sine and cosine are copied after the new
                        // sine term unchanged.
                        if (cTrigTxt.FactorCount > 2)
                        {
                            foreach (FactorStr fact in cTrigTxt.getFactors())
                            {
                                if (fact.id != indexSin & fact.id != indexCos)
                                {
                                    newStr += fact.str;
                                }
                            }
                        }
                        startEnd.add(newStr, "Simplify the expression using the double angle formula.");
                        cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
                    }
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Builds a single fraction from the product. csc and sec become reciprocals in the
        /// denominator. When the noSinCos flag is false, tan and cot become sin/cos ratios. The
        /// fraction is then simplified through TrigExprOper.
        /// </summary>
        private StepHolder cancelSimilarOld()
        {
            StepHolder startEnd = new StepHolder();
            string numerStr = "";
            string denomStr = "";
            string newStr = "";
            string newTerm = "";
            int numberOf = 0;

            numerStr = cTrigTxt.frontTerm.str;
            foreach (FactorStr fact in cTrigTxt.getFactors())
            {
                if (fact.isSpecialFactor())
                {
                    var trigTerm = new TrigTermStr(fact.str);
                    var oldTrigTerm = trigTerm.str;
                    if (trigTerm.isCsc())
                    {
                        newTerm = new ExprStr(trigTerm.invert()).denominator.str;
                        denomStr = denomStr + newTerm;
                        numberOf++;
                    }
                    else if (trigTerm.isSec())
                    {
                        newTerm = new ExprStr(trigTerm.invert()).denominator.str;
                        denomStr = denomStr + newTerm;
                        numberOf++;
                    }
                    else if (trigTerm.isTan())
                    {
                        if (!_noSinCos)
                        {
                            newTerm = "@sin" + trigTerm.insideWithParen() + "&/@cos" + trigTerm.insideWithParen() + "&";
                            numerStr = numerStr + "@sin" + trigTerm.insideWithParen() + "&";
                            denomStr = denomStr + "@cos" + trigTerm.insideWithParen() + "&";
                            numberOf++;
                        }
                        else
                        {
                            numerStr += fact.str;
                        }
                    }
                    else if (trigTerm.isCot())
                    {
                        if (!_noSinCos)
                        {
                            newTerm = "@cos" + trigTerm.insideWithParen() + "&/@sin" + trigTerm.insideWithParen() + "&";
                            denomStr = denomStr + "@sin" + trigTerm.insideWithParen() + "&";
                            numerStr = numerStr + "@cos" + trigTerm.insideWithParen() + "&";
                            numberOf++;
                        }
                        else
                        {
                            numerStr += fact.str;
                        }
                    }
                    else
                    {
                        numerStr += trigTerm.str;
                        numberOf++;
                    }
                }
                else
                {
                    numerStr += fact.str;
                    numberOf++;
                }
            }
            // A fraction is formed only when some factor went to the denominator and at least two
            // factors were counted.
            if (denomStr != "" & numerStr != "" & numberOf > 1)
            {
                StepHolder newStep = null;
                if (numerStr == "")
                {
                    numerStr = "1";
                }
                else
                {
                    newStr = numerStr + "/" + denomStr;
                    newStr = newStr.Replace("+/", "+1/");
                    newStep = new TrigExprOper(newStr, probInfo, false, true, false, false).simplify();
                    // The rewritten fraction is recorded only if TrigExprOper produced a
                    // simplification of it.
                    if (newStep.last != "")
                    {
                        startEnd.add(newStr, "Replace the expression with an equivalent expression so that it can be simplified.");
                        startEnd.merge(newStep);
                    }
                }
            }
            if (startEnd.last != "")
            {
                cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
            }
            return startEnd;
        }

        /// <summary>
        /// Finds one reciprocal pair of trig factors with equivalent arguments: sin/csc, cos/sec or
        /// tan/cot, in either order. It cancels that pair, records two steps and returns at once.
        /// Pairs with unequal arguments are never cancelled.
        /// </summary>
        private StepHolder cancelSimilarOnce()
        {
            StepHolder startEnd = new StepHolder();
            bool success = false;
            // Each trig term in the text contains an "@", so fewer than two of them means no pair
            // is possible.
            if (cTrigTxt.charCount("@") > 1)
            {
                foreach (FactorStr fact in cTrigTxt.getFactors())
                {
                    if (fact.isSpecialFactor())
                    {
                        TrigTermStr tTerm1 = new TrigTermStr(fact.str);
                        tTerm1.id = fact.id;
                        string newStr = "";
                        foreach (FactorStr fact2 in cTrigTxt.getFactors())
                        {
                            TrigTermStr tTerm2 = new TrigTermStr(fact2.str);
                            // The inner scan also visits the current factor itself, but a term
                            // never pairs with its own type, so it cannot cancel against itself.
                            if (tTerm2.inside.get_isEquivalentTo(tTerm1.inside))
                            {
                                string csc = "";
                                string sin = "";
                                string replacer = "";
                                if (tTerm1.isCsc() & tTerm2.isSin())
                                {
                                    // In the explanation, sin holds the term being rewritten and
                                    // csc holds its reciprocal partner, whatever their real types
                                    // are. replacer shows the partner divided by itself.
                                    success = true;
                                    sin = tTerm1.str;
                                    csc = tTerm2.str;
                                    replacer = tTerm2.str + "/" + tTerm2.str;
                                }
                                else if (tTerm1.isCos() & tTerm2.isSec())
                                {
                                    success = true;
                                    csc = tTerm1.str;
                                    sin = tTerm2.str;
                                    replacer = tTerm1.str + "/" + tTerm1.str;
                                }
                                else if (tTerm1.isSin() & tTerm2.isCsc())
                                {
                                    success = true;
                                    csc = tTerm1.str;
                                    sin = tTerm2.str;
                                    replacer = tTerm1.str + "/" + tTerm1.str;
                                }
                                else if (tTerm1.isSec() & tTerm2.isCos())
                                {
                                    success = true;
                                    sin = tTerm1.str;
                                    csc = tTerm2.str;
                                    replacer = tTerm2.str + "/" + tTerm2.str;
                                }
                                else if (tTerm1.isTan() & tTerm2.isCot())
                                {
                                    success = true;
                                    replacer = tTerm1.str + "/" + tTerm1.str;
                                    csc = tTerm1.str;
                                    sin = tTerm2.str;
                                }
                                else if (tTerm1.isCot() & tTerm2.isTan())
                                {
                                    replacer = tTerm2.str + "/" + tTerm2.str;
                                    success = true;
                                    sin = tTerm1.str;
                                    csc = tTerm2.str;
                                }
                                string insideFactors = null;
                                if (success)
                                {
                                    // When the powers differ, the extra power survives. For
                                    // example, sin³x·csc x leaves sin³x/sin x, which simplifies to
                                    // sin²x and is carried in newStr.
                                    if (!tTerm1.power.insideParen.get_isEquivalentTo(tTerm2.power.insideParen))
                                    {
                                        if (tTerm1.power.isNotOne)
                                        {
                                            newStr = new ExprStr(new PolyOper(tTerm1.str + "/@" + tTerm1.typeAndInside + "&", probInfo).simplify(false).last).replaceFrontPlus();
                                        }
                                        if (tTerm2.power.isNotOne)
                                        {
                                            newStr = newStr + new ExprStr(new PolyOper(tTerm2.str + "/@" + tTerm2.typeAndInside + "&", probInfo).simplify(false).last).removeFrontOper();
                                        }
                                    }
                                    // The remaining factors are the front coefficient plus every
                                    // factor except the two that cancelled.
                                    insideFactors = cTrigTxt.frontTerm.str;
                                    foreach (FactorStr fact3 in cTrigTxt.getFactors())
                                    {
                                        if (fact3.id != tTerm1.id & fact3.id != fact2.id)
                                        {
                                            insideFactors += fact3.str;
                                        }
                                    }
                                    if (newStr == "")
                                    {
                                        // If nothing but a sign remains and no leftover power
                                        // exists, the result becomes +1 or -1, so the step is not
                                        // empty.
                                        if (insideFactors == "" | insideFactors == "+")
                                        {
                                            insideFactors = "+1";
                                        }
                                        else if (insideFactors == "-")
                                        {
                                            insideFactors = "-1";
                                        }
                                    }
                                    // The leftover power is set as the trailing context, so it
                                    // appears after the remaining factors.
                                    startEnd.endPoly = newStr;
                                    startEnd.add(replacer, "Rewrite the factor of #" + sin + "# using the identity #" + new TrigTermStr(sin).type + "x=1/" + new TrigTermStr(csc).type + "x# which in this case leads to #" + sin + "=1/" + csc + "#.");
                                    startEnd.add(insideFactors, "Reduce the expression by cancelling out the common factors.");
                                    return startEnd;
                                }
                            }
                        }
                    }
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Repeats cancelSimilarOnce until a pass records nothing. The product is reparsed from the
        /// last step before each pass.
        /// </summary>
        private StepHolder cancelSimilar()
        {
            StepHolder startEnd = new StepHolder();
            int x = 0;
            do
            {
                if (startEnd.last != "")
                {
                    cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
                }
                x++;
                // This guard throws once ten passes in a row have all cancelled something.
                if (x > 10)
                {
                    throw new Exception();
                }
            }
            while (startEnd.merge(cancelSimilarOnce()));
            return startEnd;
        }

        /// <summary>
        /// Simplifies the contents of each parenthesised, non-special factor. It uses TrigPolyOper
        /// when the contents contain trig and PolyOper otherwise, and rebuilds the product with
        /// each factor's own parenthesis types.
        /// </summary>
        private StepHolder simplifyInsideEach()
        {
            StepHolder startEnd = new StepHolder();
            string newStr = null;
            StepHolder step = new StepHolder();
            newStr = cTrigTxt.frontTerm.str;
            foreach (FactorStr fact in cTrigTxt.getFactors())
            {
                if (!fact.isSpecialFactor())
                {
                    startEnd.startPoly = newStr + fact.getOpenParenType();
                    if (fact.power.isNotOne)
                    {
                        // A powered factor's exponent is part of the trailing context, so steps on
                        // its contents show it.
                        startEnd.endPoly = fact.getCloseParenType() + "^" + fact.power.str + "^" + cTrigTxt.getRemainingFactors(fact);
                    }
                    else
                    {
                        startEnd.endPoly = fact.getCloseParenType() + cTrigTxt.getRemainingFactors(fact);
                    }
                    if (fact.insideParen.hasTrig)
                    {
                        step = new TrigPolyOper(fact.insideParen.str, probInfo, false, true, _noDoubleTriple, false, false, false).simplify();
                    }
                    else
                    {
                        step = new PolyOper(fact.insideParen.str, probInfo, false, false, false, false, false, true, false, false, true, false, false, false, false).simplify(false);
                    }
                    startEnd.merge(step);
                    if (step.last != "")
                    {
                        newStr = newStr + fact.getOpenParenType() + step.last + fact.getCloseParenType();
                    }
                    else
                    {
                        newStr += fact.str;
                    }
                }
                else
                {
                    newStr += fact.str;
                }
            }
            if (startEnd.last != "")
            {
                cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
            }

            return startEnd;
        }

        /// <summary>
        /// Simplifies each special factor through TrigTermOper and wraps each non-empty result in
        /// parentheses in the rebuilt product. Afterwards it handles an undefined result and falls
        /// back to polynomial simplification when no trig remains.
        /// </summary>
        private StepHolder simplifyEach()
        {
            StepHolder startEnd = new StepHolder();
            string newStr = null;
            StepHolder step = new StepHolder();

            newStr = cTrigTxt.FrontTermNoOneStr.str;
            foreach (FactorStr fact in cTrigTxt.getFactors())
            {
                if (fact.isSpecialFactor())
                {
                    // When the factor is the entire product, no surrounding context or parentheses
                    // are added.
                    if (fact.addplus() != cTrigTxt.addplus())
                    {
                        startEnd.startPoly = newStr + fact.getOpenParenType();
                        startEnd.endPoly = fact.getCloseParenType() + "(" + cTrigTxt.getRemainingFactors(fact) + ")";
                    }
                    else
                    {
                        startEnd.startPoly = newStr;
                        startEnd.endPoly = "(" + cTrigTxt.getRemainingFactors(fact) + ")";
                    }
                    // With no remaining factors, the wrapper would be "()", and that is removed.
                    startEnd.endPoly = startEnd.endPoly.Replace("()", "");
                    step = new TrigTermOper(fact.str, probInfo, _noSinCos, _noDoubleTriple).simplify();
                    // A result that starts with a minus sign or a backslash brings its own leading
                    // character. The trailing plus is therefore dropped from the context to avoid
                    // text such as "+-".
                    if (new ExprStr(step.last).isNegative || step.last.StartsWith("\\"))
                    {
                        startEnd.startPoly = startEnd.startPoly.TrimEnd('+');
                    }
                    startEnd.merge(step);
                    if (step.last != "")
                    {
                        newStr = newStr + "(" + step.last + ")";
                    }
                    else
                    {
                        newStr += fact.str;
                    }
                }
                else
                {
                    newStr += fact.str;
                }
            }
            if (startEnd.last != "")
            {
                // If any factor became undefined, whether through the marker text or the undefined
                // flag, the whole product is recorded as Undefined with no context.
                if (startEnd.last.Contains("<Z>CI<z>") || startEnd.undefined)
                {
                    startEnd.startPoly = "";
                    startEnd.endPoly = "";
                    startEnd.add("Undefined", "Any value multiplied by undefined is just undefined.");
                }
                cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
                if (startEnd.problemComplete)
                {
                    return startEnd;
                }
                if (startEnd.indeterminateForm)
                {
                    return startEnd;
                }
                // Once every trig factor has been reduced to a value, the product is finished as
                // an ordinary polynomial, and the per-factor context is cleared first.
                if (!cTrigTxt.hasTrig)
                {
                    startEnd.startPoly = "";
                    startEnd.endPoly = "";
                    startEnd.merge(new PolyOper(startEnd.last, probInfo).simplify(false));
                }
                cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
            }
            return startEnd;
        }

        /// <summary>
        /// Applies the Pythagorean identities to each factor's parenthesised contents through
        /// TrigPolyOper. The result is wrapped in the factor's parenthesis types and its power, and
        /// the earlier factors form the leading context.
        /// </summary>
        public StepHolder checkForPhythag()
        {
            StepHolder startEnd = new StepHolder();
            StepHolder step = new StepHolder();
            string newStr = null;
            newStr = cTrigTxt.frontTerm.str;
            foreach (FactorStr fact in cTrigTxt.getFactors())
            {
                step = new StepHolder();
                step.startPoly = fact.getOpenParenType();
                step.endPoly = fact.getCloseParenType();
                if (fact.power.isNotOne)
                {
                    step.endPoly = step.endPoly + "^" + fact.power.str + "^";
                }
                // Factors with empty parenthesised contents are skipped.
                if (fact.insideParen.str != "")
                {
                    step.merge(new TrigPolyOper(fact.insideParen.str, probInfo, false, false, _noDoubleTriple, false, false, false).phyIndentities());
                    startEnd.startPoly = newStr;
                    startEnd.endPoly = cTrigTxt.getRemainingFactors(fact);
                    if (step.last != "")
                    {
                        startEnd.merge(step);
                        newStr = newStr + step.last;
                    }
                    else
                    {
                        newStr += fact.str;
                    }
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Rewrites every powered trig factor so that its exponent sits on the function name,
        /// factor by factor. The context accumulates the factors already processed.
        /// </summary>
        public StepHolder moveTrigPowerInside()
        {
            StepHolder startEnd = new StepHolder();
            string newStr = null;
            StepHolder step = new StepHolder();
            newStr = cTrigTxt.frontTerm.str;
            foreach (FactorStr fact in cTrigTxt.getFactors())
            {
                startEnd.startPoly = newStr;
                startEnd.endPoly = cTrigTxt.getRemainingFactors(fact);
                step = moveTrigPowerInsideOnce(fact);
                startEnd.merge(step);
                if (step.last != "")
                {
                    newStr = newStr + step.last;
                }
                else
                {
                    newStr += fact.str;
                }
            }
            if (startEnd.last != "")
            {
                cTrigTxt = new ComplexTrigFactorStr(startEnd.last);
            }
            return startEnd;
        }

        /// <summary>
        /// Two cases are rewritten: a trig factor that carries a power, and a parenthesised group
        /// whose only content is a trig term, such as (sin x)^2. Both become the form sin^2^(x) in
        /// the @…&amp; notation. Any other factor produces an empty StepHolder.
        /// </summary>
        private StepHolder moveTrigPowerInsideOnce(FactorStr fact)
        {
            StepHolder startEnd = new StepHolder();
            var trigTerm = new TrigTermStr();
            string replacer = null;
            if (fact.power.isNotOne)
            {
                if (fact.isTrigFactor())
                {
                    trigTerm = new TrigTermStr(fact.str);
                    replacer = "@" + trigTerm.type + "^" + fact.power.str + "^" + trigTerm.insideWithParen() + "&";
                    startEnd.add(replacer, "This is the proper way of writing a trigonometric expression raised to an exponent.");
                }
                else if (fact.hasTrig & fact.insideParen.numberOfTerms == 1 && new FactorStr(fact.insideParen.str).isTrigFactor())
                {
                    trigTerm = new TrigTermStr(fact.insideParen.str);
                    replacer = "@" + trigTerm.type + "^" + fact.power.str + "^" + trigTerm.insideWithParen() + "&";
                    startEnd.add(replacer, "This is the proper way of writing a trigonometric expression raised to an exponent.");
                }
            }
            return startEnd;
        }
    }
}
