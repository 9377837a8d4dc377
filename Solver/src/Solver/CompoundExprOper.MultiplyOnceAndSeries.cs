/*
 * Turns compound expressions into explained step sequences. It rewrites a fraction divided by a
 * fraction as a product with a reciprocal, distributes a front coefficient over one parenthesized
 * factor, and multiplies parenthesized factors two at a time. It also completes the square for
 * three-term polynomials, tests series for convergence, cancels identical factors across a
 * fraction and cleans the numerator and denominator. Each method fills a StepHolder whose
 * startPoly and endPoly hold the text around the part being rewritten, so merged steps show in
 * context. The members cExprTxt, probInfo, _forceToSingle and _divideIt are shared with the rest
 * of the class; multiplyPoly can set _forceToSingle, and multiplyFOILOnce then passes it to its
 * simplifier.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace Solver
{
    using Dbg = System.Diagnostics.Debug;
    using Solver2.Explanations;

    partial class CompoundExprOper : CompoundRadicalPolyOper, IOperations
    {
        /// <summary>
        /// Builds the text numerator/b*reciprocal for an expression whose denominator holds a
        /// further division, records one explanation step, then lets PolyOper simplify that text.
        /// denom1 is the outer denominator reparsed, and denom2 is the part below denom1's own
        /// division. If denom1 splits into b and c/d and denom2 into c and d, a numerator a gives
        /// a/b*d/c; if denom2 is just c, it gives a/b*1/c.
        /// </summary>
        private StepHolder removeFractionOnce(CompoundExprStr expr)
        {
            StepHolder e = new StepHolder();
            string mixfraction = "";
            Solver2.Explanations.Explanation simplestep = new Solver2.Explanations.Explanation("");
            StepHolder stp = new StepHolder();
            ExprStr denom1 = new ExprStr(expr.denominator.str);
            ExprStr denom2 = new ExprStr(denom1.denominator.str);

            // With a leading multiplication, the "*" moves into startPoly so the rewritten text
            // keeps its place after the preceding factor, and the numerator is written without its
            // sign.
            if (expr.oper == "*")
            {
                e.startPoly = "*";
                mixfraction = expr.numerator.removeFrontOper() + "/" + denom1.numerator.str + "*";
            }
            else
            {
                mixfraction = expr.numerator.str + "/" + denom1.numerator.str + "*";
            }

            if (denom2.IsFraction)
            {
                ExprStr denom3 = new ExprStr(denom2.denominator.str);
                // The inner numerator's sign goes in front of the flipped fraction, because
                // removeFrontOper drops it from what becomes the new denominator.
                if (denom2.numerator.isNegative)
                {
                    mixfraction += "-";
                }
                mixfraction = mixfraction + denom3.numerator.str + "/" + denom2.numerator.removeFrontOper();
                // The shorter explanation is chosen when the expression text contains an explicit
                // ÷ sign.
                if (expr.charCount("÷") > 0)
                {
                    simplestep = new Solver2.Explanations.Explanation("Dividing by a fraction is the same as multiplying by its reciprocal.");
                }
                else
                {
                    simplestep = new Solver2.Explanations.Explanation("Remove the multi-level expression by breaking it into two expressions, one divided by the other. Dividing by a fraction is the same as multiplying by its reciprocal.");
                }
                // When the innermost denominator is itself a fraction, its lower part is kept in
                // endPoly so every merged step shows it after the rewritten text.
                if (denom3.IsFraction)
                {
                    e.endPoly = "/" + denom3.denominator.str;
                }
                ProbStep probStep = new ProbStep();
                probStep.Add(simplestep);
                probStep.Add(new Solver2.Explanations.Explanation("{0}", simplestep));
                e.Add(probStep);
                // For a negative reciprocal, the product is split into its first and second
                // expressions. The first is held in startPoly and only the second is simplified
                // with ExprOper. If that produced a result, e.last replaces mixfraction before the
                // final simplification, and startPoly is cleared so later merges are not prefixed
                // with it.
                if (denom2.numerator.isNegative)
                {
                    CompoundPolyStr cps = new CompoundPolyStr(mixfraction);
                    e.startPoly = cps.getExpr(0).str + "*";
                    StepHolder thisStep = new ExprOper(cps.getExpr(1).str, probInfo, false, false, false, false, false, false, false, false, false, false, false, false, false, false, "").simplify();
                    e.merge(thisStep);

                    if (thisStep != null && thisStep.last != "")
                    {
                        mixfraction = e.last;
                    }
                    e.startPoly = "";
                }

                stp = new Core.PolyOper(mixfraction, probInfo).simplify(false);
                e.merge(stp);
            }
            else
            {
                // With no further fraction below, the reciprocal of denom2's numerator is written
                // as 1/..., so a/b divided by c becomes a/b*1/c.
                mixfraction = mixfraction + "1/" + denom2.numerator.str;
                simplestep = new Solver2.Explanations.Explanation("Remove the multi-level expression by breaking it into two expressions, one divided by the other.  Dividing by a fraction is the same as multiplying by its reciprocal.");
                ProbStep probStep = new ProbStep();
                probStep.Add(simplestep);
                probStep.Add(new Solver2.Explanations.Explanation("{0}", simplestep));
                e.Add(probStep);
                stp = new Core.PolyOper(mixfraction, probInfo).simplify(false);
                e.merge(stp);
            }

            return e;
        }

        /// <summary>
        /// Multiplies the first two factors of cmplxFactor, simplifies the product and reparses
        /// e.last into workFactor, so each pass sees the shortened chain, e.g. (x+1)(x+2)(x+3)
        /// shrinks by one factor per pass. The loop continues while e.merge(workStp) returns true;
        /// once one factor remains, the else branch leaves workStp as a fresh empty holder.
        /// </summary>
        private StepHolder multiplyFOILOnce(CompoundFactorStr cmplxFactor, bool useParen)
        {
            StepHolder e = new StepHolder();
            StepHolder stp = null;
            CompoundFactorStr workFactor = cmplxFactor;
            StepHolder workStp = new StepHolder();
            FactorStr fact1 = null;
            FactorStr fact2 = null;
            string openparen = "";
            string closeparen = "";
            do
            {
                openparen = workFactor.getFactor(0).getOpenParenType();
                closeparen = workFactor.getFactor(0).getCloseParenType();

                // With a third factor, or when useParen is set, the front term and the factors
                // from index 2 on are held in startPoly and endPoly, so the partial product is
                // shown inside the rest of the expression.
                if (workFactor.FactorCount > 2 | useParen)
                {
                    e.startPoly = workFactor.FrontTermNoOneStr + openparen;
                    e.endPoly = closeparen + workFactor.getRemainingFactors(2);
                }

                if (workFactor.FactorCount > 1)
                {
                    workStp = new StepHolder();
                    // Only factors with power one are multiplied here; if either has an exponent,
                    // stp is not set and workStp stays empty for this pass.
                    if (!workFactor.getFactor(0).power.isNotOne && !workFactor.getFactor(1).power.isNotOne)
                    {
                        stp = multiplyPoly(workFactor.getFactor(0), workFactor.getFactor(1));
                        fact1 = workFactor.getFactor(0);
                        fact2 = workFactor.getFactor(1);

                        // When both factors hold one term, the detailed steps from multiplyPoly
                        // are replaced by a single step naming both terms and the product. An
                        // empty product leaves stp empty, so nothing is merged.
                        if (workFactor.getFactor(0).insideParen.numberOfTerms == 1 && workFactor.getFactor(1).insideParen.numberOfTerms == 1)
                        {
                            string displayStep = stp.last;
                            stp = new StepHolder();
                            if (displayStep != "")
                            {
                                stp.add(displayStep, "Multiply #" + fact1.insideParen.str + "# by #" + fact2.insideParen.str + "# to get #" + displayStep + "#.");
                            }
                            
                        }

                        if (stp.last != "")
                        {
                            e.merge(stp);
                            // The product is simplified with the shared _forceToSingle and
                            // _divideIt flags; multiplyPoly may have just set _forceToSingle when
                            // the second factor was a lone fraction.
                            workStp = new Core.PolyOper(stp.last, probInfo, false, _forceToSingle, false, false, _divideIt, false, false, false, true).simplify(false);
                            e.merge(workStp);
                            workFactor = new CompoundFactorStr(e.last);
                        }
                    }
                }
                else
                {
                    workStp = new StepHolder();
                }
            } while (e.merge(workStp));            

            return e;
        }

        /// <summary>
        /// Distributes the front coefficient over the single parenthesized factor of complexFactor.
        /// It returns an empty holder when the front term is "+1", when there is more than one
        /// factor, or when the factor has an exponent. A multi-term inside without * and without
        /// radical or absolute-value brackets gets one product per term. A one-term inside gets a
        /// single product whose sign is worked out from the two signs.
        /// </summary>
        private StepHolder multiplyPolyValueOnce(CompoundFactorStr complexFactor)
        {
            StepHolder e = new StepHolder();
            string st = "";
            MonomialStr m1 = null;
            ExprStr poly1 = null;
            Core.PolyOper ope = null;
            string newExpr = "";
            StepHolder singled = new StepHolder();
            string open = "";
            string close = "";
            bool foundIt = false;
            string poly1noM = "";
            string poly2noM = "";
            if (complexFactor.frontTerm.str != "+1" && complexFactor.FactorCount == 1)
            {
                FactorStr f1 = complexFactor.getFactor(0);
                if (!f1.power.isNotOne)
                {
                    if (f1.insideParen.numberOfTerms > 1 && !f1.isRadicalFactor() && !f1.isAbsFactor() && f1.insideParen.str.IndexOf("*") < 0)
                    {
                        // Each term keeps the factor's own bracket type and is prefixed with the
                        // coefficient; under a "*" operator the coefficient is written unsigned
                        // after "+". For front term +3 and terms +x and +2 this builds
                        // +3(+x)+3(+2), provided addplus leaves +3 unchanged. The first two terms
                        // are remembered for the alternative steps below.
                        foreach (ExprStr ee in complexFactor.getFactor(0).insideParen.getExprAll())
                        {
                            open = complexFactor.getFactor(0).getOpenParenType();
                            close = complexFactor.getFactor(0).getCloseParenType();
                            if (complexFactor.frontTerm.oper == "*")
                            {
                                newExpr = newExpr + "+" + complexFactor.frontTerm.absNoSign() + open + ee.str + close;
                            }
                            else
                            {
                                newExpr = newExpr + complexFactor.frontTerm.addplus() + open + ee.str + close;
                            }
                            if (ee.id == 0)
                            {
                                poly1noM = ee.str;
                            }
                            else if (ee.id == 1)
                            {
                                poly2noM = ee.str;
                            }

                        }
                        foundIt = true;
                        string frontTerm = null;
                        // The explanation reads cExprTxt's numerator, not complexFactor, to decide
                        // whether to show the coefficient as -1.
                        if (cExprTxt.numerator.frontTerm.isNegOne)
                        {
                            frontTerm = "-1";
                        }
                        else
                        {
                            frontTerm = complexFactor.frontTerm.str;
                        }
                        st = "Multiply #" + frontTerm + "# by each term inside the parentheses #" + f1.str + "#.";
                        e.startPoly = "";
                        e.endPoly = "";
                        e.add(newExpr, st);
                        ope = new Core.PolyOper(newExpr, probInfo);
                    }
                    else if (!complexFactor.getFactor(0).isRadicalFactor() && !complexFactor.getFactor(0).isAbsFactor())
                    {
                        foundIt = true;
                        m1 = complexFactor.frontTerm;
                        poly1 = complexFactor.getFactor(0).insideParen.getExpr(0);

                        // Exactly one negative sign gives a negative product. A bare "-"
                        // coefficient becomes a sign on the term, and a bare "-" term just drops
                        // the parentheses. Otherwise both absolute values are multiplied behind
                        // one minus, and a result of -0 is turned into +0.
                        if (m1.isNegative ^ poly1.isNegative)
                        {
                            if (m1.str == "-")
                            {
                                newExpr = "-" + poly1.absNoSign();
                                st = "Multiply #-1# by the #" + poly1.str + "# inside the parentheses.";
                            }
                            else if (poly1.str == "-")
                            {
                                newExpr = "-" + m1.absNoSign();
                                st = "Remove the parentheses.";
                            }
                            else
                            {
                                string absVal1 = null;
                                if (m1.str == "-")
                                {
                                    absVal1 = "-1";
                                }
                                else
                                {
                                    absVal1 = m1.str;
                                }
                                st = "Multiply #" + absVal1 + "# by the #" + poly1.str + "# inside the parentheses.";
                                newExpr = "-" + m1.absNoSign() + "*" + poly1.absNoSign();
                            }

                            if (newExpr == "-0")
                            {
                                newExpr = "+0";
                            }
                        }
                        else if (m1.isNegative && poly1.isNegative)
                        {
                            string absVal1 = null;
                            if (m1.str == "-")
                            {
                                absVal1 = "-1";
                            }
                            else
                            {
                                absVal1 = m1.str;
                            }
                            newExpr = absVal1 + "*" + poly1.str;
                            st = "Multiply #" + absVal1 + "# by the #" + poly1.str + "# inside the parentheses.";
                        }
                        else if (m1.absNoSign() != "")
                        {
                            newExpr = "+" + m1.absNoSign() + "*" + poly1.absNoSign();
                            st = "Multiply #" + m1.str + "# by the #" + poly1.str + "# inside the parentheses.";
                        }
                        else if (m1.isNegOne)
                        {
                            newExpr = "+" + poly1.removeMultDot().absNoSign();
                            st = "Multiply #-1# by the #" + poly1.str + "# inside the parentheses.";
                        }
                        singled.add(newExpr, st);
                        ope = new Core.PolyOper(newExpr, probInfo);
                        e.startPoly = "";
                        e.endPoly = "";
                    }
                    // The simplifier's steps follow the distribution step. In the multi-term case
                    // that step was already added to e directly, so singled carries only the
                    // simplification.
                    if (foundIt)
                    {
                        singled.merge(ope.simplify(false));
                        e.merge(singled);

                        // In step-by-step test mode, and only when the inside had at least two
                        // terms, three alternative final forms are attached to the last step, each
                        // simplified with a clone of probInfo. They are: the first term
                        // distributed with the second appended, the coefficient written before
                        // both terms, and the coefficient applied to the second term under that
                        // term's operator.
                        if (poly1noM != "" && poly2noM != "" && probInfo.isStepByStepTest)
                        {
                            Input.ProblemInfo mp = probInfo.clone(true);
                            StepHolder mm = new Core.PolyOper(complexFactor.frontTerm.str + "(" + poly1noM + ")", mp).simplify(false);
                            e.addAltStepToLast(mm.last + poly2noM);
                            mm = new Core.PolyOper(complexFactor.frontTerm.str + "(" + poly1noM + ")" + complexFactor.frontTerm.str + poly2noM, mp).simplify(false);
                            e.addAltStepToLast(mm.last);
                            mm = new Core.PolyOper(complexFactor.frontTerm.str + "(" + poly1noM + ")" + (new ExprStr(poly2noM).oper) + complexFactor.frontTerm.absNoSign() + poly2noM, mp).simplify(false);
                            e.addAltStepToLast(mm.last);
                        }
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Multiplies two parenthesized factors by writing every pairwise term product into one
        /// string and simplifying it with SimplePolyOper. Two radical factors go to
        /// multiplyRootExpr instead, and a lone fraction in the second factor goes through
        /// CompoundPolyOper and sets _forceToSingle. Any other mix involving a radical produces
        /// nothing. The explanation depends on the term counts: FOIL for 2 by 2, a named product
        /// for 1 by 1, and a by-each-term text filled with the result when one side has a single
        /// term.
        /// </summary>
        private StepHolder multiplyPoly(FactorStr fact1, FactorStr fact2)
        {
            StepHolder e = new StepHolder();
            string firOutInLas = "";
            StepHolder stp = null;
            string FOILexplanation = "FOIL stands for First Outer Inner Last, and is a method of multiplying two binomials.  First, multiply the first two terms in each binomial group.  Next, multiply the outer terms in each group, followed by the inner terms.  Finally, multiply the last two terms in each group.";
            firOutInLas = "Multiply each term in the first polynomial by each term in the second polynomial.";

            int numTerms1 = fact1.insideParen.numberOfTerms;
            int numTerms2 = fact2.insideParen.numberOfTerms;
            string simpMe = "";

            if (fact1.isRadicalFactor() && fact2.isRadicalFactor())
            {
                e.merge(multiplyRootExpr(new CompoundExprStr(fact1.str), new CompoundExprStr(fact2.str)));
            }
            else if (!fact1.hasRadical && !fact2.hasRadical)
            {
                if (fact2.insideParen.numberOfTerms == 1 && fact2.insideParen.getExpr(0).IsFraction)
                {
                    e.merge(new CompoundPolyOper(fact1.str + "*" + fact2.insideParen.str, probInfo, false, false, false, true).simplify());
                    _forceToSingle = true;
                }
                else
                {
                    // Terms are paired in order with the first factor outermost. For (a+b)(c-d)
                    // the text is roughly +a*c+a*-d+b*c+b*-d: a negative second term keeps its
                    // minus and a positive one loses its leading plus.
                    foreach (ExprStr z1 in fact1.insideParen.getExprAll())
                    {
                        foreach (ExprStr z2 in fact2.insideParen.getExprAll())
                        {
                            if (z2.oper == "-")
                            {
                                simpMe = simpMe + z1.addplus() + "*" + z2.str;
                            }
                            else
                            {
                                simpMe = simpMe + z1.addplus() + "*" + z2.replaceFrontPlus();
                            }
                        }
                    }
                }
            }



            // This explanation is chosen before the product is known. For counts such as 2 by 3,
            // no branch matches and the general text set at the start is kept.
            if (simpMe != "")
            {
                if (numTerms1 == 2 && numTerms2 == 2)
                {
                    firOutInLas = "Multiply each term in the first group by each term in the second group using the FOIL method. " + FOILexplanation;
                }
                else if (numTerms1 > 2 && numTerms2 > 2)
                {
                    firOutInLas = "Multiply each term in the first polynomial by each term in the second polynomial.";
                }
                else if (numTerms1 == 1 && numTerms2 == 1)
                {
                    firOutInLas = "Multiply #" + fact1.insideParen.str + "# by #" + fact2.insideParen.str + "#.";
                }

                e.add(simpMe, firOutInLas);
                stp = new Core.SimplePolyOper(simpMe, probInfo, false, _divideIt).simplify();
                e.merge(stp);

                // Once stp.last is known, the explanation for the single-term cases is rewritten
                // to include the result.
                if (numTerms1 == 1 && numTerms2 > 1)
                {
                    firOutInLas = "Multiply #" + fact1.insideParen.str + "# by each term in #" + fact2.insideParen.str + "# to get #" + stp.last + "#.";
                }
                else if (numTerms1 > 1 && numTerms2 == 1)
                {
                    firOutInLas = "Multiply #" + fact2.insideParen.str + "# by each term in #" + fact1.insideParen.str + "# to get #" + stp.last + "#.";
                }
                else if (numTerms1 == 1 && numTerms2 == 1)
                {
                    firOutInLas = "Multiply #" + fact1.insideParen.str + "# by #" + fact2.insideParen.str + "# to get #" + stp.last + "#.";
                }
                // CreateMoreSteps receives the FOIL summary for 2 by 2 and the explanation
                // otherwise, followed by firOutInLas.
                if (numTerms1 == 2 && numTerms2 == 2)
                {
                    e.CreateMoreSteps("Simplify the FOIL expression by multiplying and combining all like terms.");
                }
                else
                {
                    e.CreateMoreSteps(firOutInLas);
                }

                e.CreateMoreSteps(firOutInLas);
            }

            return e;
        }

        /// <summary>
        /// Works only on a three-term polynomial. It solves p=0 by completing the square, reads the
        /// equation from the solver's complete-the-square step text and moves its right side to the
        /// left. A right side m/n is cleared by writing n in front of the left side, then the
        /// simplified -1*m is appended. For left side (x+1)^2 and right side -2, the text is the
        /// left side followed by the simplified -1*-2. A solver result containing "Cannot" yields
        /// an empty holder.
        /// </summary>
        public StepHolder completeTheSquare(PolyStr p)
        {
            StepHolder e = new StepHolder();
            if (p.numberOfTerms == 3)
            {
                StepHolder holder = new Equations.QuadraticEquationOper(p.str + "=+0", probInfo, p.getVar(0)).SolveByCompleteTheSquare();
                if (!(holder.last.Contains("Cannot")))
                {
                    CompoundExprStr lefty = new Equations.EquationStr(holder.getCompleteTheSquareStepText()).LeftSide.getExpr(0);
                    CompoundExprStr righty = new Equations.EquationStr(holder.getCompleteTheSquareStepText()).RightSide.getExpr(0);
                    string csm = "";
                    if (righty.IsFraction)
                    {
                        csm = csm + righty.denominator.addplus() + lefty.replaceFrontPlus();
                    }
                    else
                    {
                        csm = csm + lefty.str;
                    }
                    csm = csm + new Core.PolyOper("-1*" + righty.numerator.str, probInfo).simplify(false).last;
                    e.add(csm, "Complete the square in the denominator.");
                }
            }
            return e;
        }


        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }



        /// <summary>
        /// The geometric check is always run and merged first, then the root test. The ratio test
        /// runs only if the holder is not marked complete after those two.
        /// </summary>
        public StepHolder checkConvergent(string var, string start, string lim)
        {
            StepHolder e = new StepHolder();

            e.merge(checkGeometric(var));
            e.merge(rootTest(cExprTxt, var, start, lim));
            if (e.problemComplete == true)
            { return e; }

            e.merge(ratioTest(cExprTxt, var, start, lim));


            return e;
        }

        /// <summary>
        /// Recognises r^n: exactly one factor in the numerator, none in the denominator, the
        /// variable in the exponent, and a one-term base without a variable. The step's value is
        /// the word Convergent or Divergent, not an expression; anything else returns an empty
        /// holder.
        /// </summary>
        public StepHolder checkGeometric(string var)
        {
            StepHolder e = new StepHolder();
            string result = null;
            string sum = "";
            string decimalComp = null;


            if (cExprTxt.numerator.FactorCount == 1 && cExprTxt.denominator.FactorCount == 0)
            {
                FactorStr fact1 = cExprTxt.numerator.getFactor(0);
                if (fact1.hasVarInExp(var) && !fact1.insideParen.hasVariable() && fact1.insideParen.numberOfTerms == 1)
                {
                    sum = fact1.insideParen.str;
                    // Parsed as float with the current culture; base 0.5 is convergent and 2 is
                    // divergent. The absolute value of r is compared with 1.
                    if (Math.Abs(float.Parse(fact1.insideParen.toDecimalStr())) < 1)
                    {
                        decimalComp = "Convergent";
                        result = "The series is a geometric series with #r=" + sum + "#, since #|r|<1# the series is convergent.";
                    }
                    else
                    {
                        decimalComp = "Divergent";
                        result = "The series is a geometric series with #r=" + sum + "#, since #|r|>=1# the series is divergent.";
                    }
                    e.add(decimalComp, result);
                }
            }

            return e;

        }
        /// <summary>
        /// Cancels factors that appear with identical text above and below a fraction. Parentheses
        /// are stripped and both sides are split on *, so a*b over b*c cancels b and ends as
        /// (a)/(c), and an emptied side becomes 1. Matching is exact text, so +b and b differ.
        /// Every match is collected, so a factor occurring twice on one side is listed twice.
        /// </summary>
        public StepHolder reduceFactorialsFromFraction()
        {
            StepHolder e = new StepHolder();
            if (cExprTxt.IsFraction)
            {
                string[] numeratorFactors = cExprTxt.numerator.str.Replace("(", "").Replace(")", "").Split(new char[] { '*' });
                string[] denominatorFactors = cExprTxt.denominator.str.Replace("(", "").Replace(")", "").Split(new char[] { '*' });
                string numeratornew = "";
                string denominatornew = "";
                string factorialCancel = "";
                Collection<string> factorscancel = new Collection<string>();
                for (int i = 0; i < numeratorFactors.Length; i++)
                {
                    for (int k = 0; k < denominatorFactors.Length; k++)
                    {
                        if (numeratorFactors[i] == denominatorFactors[k])
                        {
                            factorscancel.Add(numeratorFactors[i]);
                        }
                    }
                }
                if (factorscancel.Count != 0)
                {
                    for (int a = 0; a < factorscancel.Count; a++)
                    {
                        factorialCancel = factorialCancel + factorscancel[a] + ",";
                    }
                    factorialCancel = factorialCancel.TrimEnd(new char[] { ',' });
                    e.add(factorialCancel, "Both the numerator and denominator contain #" + factorialCancel + "#, which means that #" + factorialCancel + "# can be cancelled from the numerator and denominator.");

                    // Removal drops every copy of a listed factor, so numerator b*b over
                    // denominator b gives (1)/(1).
                    for (int i = 0; i < numeratorFactors.Length; i++)
                    {
                        bool flag = false;
                        for (int k = 0; k < factorscancel.Count; k++)
                        {
                            if (numeratorFactors[i] == factorscancel[k])
                            {
                                flag = true;

                            }
                        }

                        if (flag == false)
                        {
                            numeratornew = numeratornew + numeratorFactors[i] + "*";
                        }


                    }
                    numeratornew = numeratornew.TrimEnd(new char[] { '*' });

                    if (numeratornew == "")
                    {
                        numeratornew = "1";
                    }

                    for (int i = 0; i < denominatorFactors.Length; i++)
                    {
                        bool flag = false;
                        for (int k = 0; k < factorscancel.Count; k++)
                        {
                            if (denominatorFactors[i] == factorscancel[k])
                            {
                                flag = true;
                            }
                        }

                        if (flag == false)
                        {
                            denominatornew = denominatornew + denominatorFactors[i] + "*";
                        }
                    }
                    denominatornew = denominatornew.TrimEnd(new char[] { '*' });

                    if (denominatornew == "")
                    {
                        denominatornew = "1";
                    }

                    string fractionReduceexpression = "(" + numeratornew + ")/(" + denominatornew + ")";

                    e.add(fractionReduceexpression, "The new expression after cancelling the similar numbers from the numerator and denominator is #" + fractionReduceexpression + "#.");
                   
                }



            }
            return e;
        }
        /// <summary>
        /// Cleans the numerator and denominator separately with CompoundFactorOper.Clean and shows
        /// each result inside the whole fraction. The numerator steps are framed with the original
        /// denominator. The denominator steps are then framed with the final numerator text.
        /// Parentheses are added around a part only when its cleaning produced steps.
        /// </summary>
        public StepHolder clean()
        {
            StepHolder e = new StepHolder();
            StepHolder thisStep = new Core.CompoundFactorOper(cExprTxt.numerator.str, probInfo, cExprTxt.IsFraction).Clean();
            if (cExprTxt.IsFraction)
            {
                // An unchanged numerator needs no frame in front; a changed one is wrapped as +(
                // ... ) so its steps read as the numerator of the fraction.
                if (thisStep.last == "")
                {
                    e.startPoly = "";
                    e.endPoly = "/" + cExprTxt.denominator.str;
                }
                else
                {
                    e.startPoly = "+(";
                    e.endPoly = ")/" + cExprTxt.denominator.str;
                }

                e.merge(thisStep);

                e.endPoly = "";

                StepHolder denomStep = new Core.CompoundFactorOper(cExprTxt.denominator.str, probInfo, cExprTxt.IsFraction).Clean();

                if (denomStep.last == "")
                {
                    if (thisStep.last == "")
                    {
                        // lastOrOriginal supplies the numerator text whether or not cleaning
                        // changed it, and the denominator gets its own (...) only when its
                        // cleaning produced steps.
                        e.startPoly = thisStep.lastOrOriginal(cExprTxt.numerator.str) + "/";
                    }
                    else
                    {
                        e.startPoly = "+(" + thisStep.lastOrOriginal(cExprTxt.numerator.str) + ")/";
                    }
                    e.endPoly = "";
                }
                else
                {
                    if (thisStep.last == "")
                    {
                        e.startPoly = thisStep.lastOrOriginal(cExprTxt.numerator.str) + "/(";
                    }
                    else
                    {
                        e.startPoly = "+(" + thisStep.lastOrOriginal(cExprTxt.numerator.str) + ")/(";
                    }
                    e.endPoly = ")";
                }

                e.merge(denomStep);
            }
            else
            {
                e.merge(thisStep);
            }

            return e;
        }
    }
}
