/*
 * Turns the compound expression held in cExprTxt into recorded solution steps for one family of
 * rewrites: merging and un-powering roots, rationalizing denominators that hold roots, imaginary
 * terms or trig terms, reducing, simplifying inside parentheses and exponents, multiplying out,
 * and clearing single-term parentheses from a denominator. The methods build StepHolders, setting
 * startPoly and endPoly to the text around the piece being rewritten so each step is shown within
 * the whole expression. After a change, most methods rebuild cExprTxt from the holder's last text,
 * so the next method sees the new expression. The driver methods repeat a single-pass method while
 * merge returns true and throw a plain Exception once a fixed pass count is exceeded.
 */
using System;
using Solver.Core;

namespace Solver
{
	internal partial class CompoundExprOper : CompoundRadicalPolyOper, IOperations
    {
        #region remove all common factors

        #region combineMultipleSimilarRootsOnce
        /// <summary>
        /// Merges one pair of un-powered roots with the same index into one root of their product,
        /// written as ~;index;((a)(b))~ from the two insides. For a front term 2 with factors
        /// root3, (x), root5 of equal index, startPoly is "2", the merged root is the step, and
        /// endPoly begins with "(x)". If no root has a partner, the returned holder has no steps.
        /// sSoFar holds the front term plus each factor already passed, so it is exactly the text
        /// before the first root.
        /// </summary>
        private StepHolder combineMultipleSimilarRootsOnce(CompoundFactorStr cFact)
        {            
            StepHolder rSteps = new StepHolder();

            string sSoFar = cFact.frontTerm.str;
            string sResult = null;
            foreach (FactorStr fact in cFact.getFactors())
            {
                // Only roots with power one take part; a powered root is passed over and added to
                // the prefix in the else branch.
                if (fact.isRadicalFactor() && !fact.power.isNotOne)
                {
                    string sBetween = "";
                    // pastFact flips when the inner walk reaches fact itself by id, so sBetween
                    // collects only factors after the first root and before the match; factors
                    // before it are already in sSoFar.
                    bool pastFact = false;
                    foreach (FactorStr matchFact in cFact.getFactors())
                    {
                        if (fact.id != matchFact.id)
                        {
                            if (matchFact.isRadicalFactor())
                            {
                                if (!matchFact.power.isNotOne)
                                {
                                    RadicalTermStr ta = new RadicalTermStr(fact.str);
                                    RadicalTermStr tb = new RadicalTermStr(matchFact.str);
                                    // Roots of different index are not merged this way, so only an
                                    // equal index counts as a match.
                                    if (ta.index == tb.index)
                                    {
                                        sResult = "~;" + ta.index + ";((" + ta.insideRadicalParen
                                        + ")(" + tb.insideRadicalParen + "))~";
                                        rSteps.startPoly = sSoFar;
                                        // The end text is the factors between the two roots and those
                                        // after the matched one, so the matched root is dropped from the
                                        // rest of the expression after it is merged into the result.
                                        rSteps.endPoly = sBetween + cFact.getRemainingFactors(matchFact);
                                        rSteps.add(sResult, "Multiply #" + fact.str
                                            + "# by #" + matchFact.str + "# to get #" + sResult
                                            + "#.", "", "", false, false,
                                            false, false, "", 1);
                                        // Returning here leaves both loops, so at most one merge
                                        // step is recorded per call.
                                        return rSteps;
                                    }
                                }
                            }
                            if (pastFact)
                            {
                                sBetween = sBetween + matchFact.str;
                            }
                        }
                        else
                        {
                            pastFact = true;
                        }
                    }
                    // No partner for this root: it joins the prefix and the search moves on to the
                    // next root.
                    sSoFar = sSoFar + fact.str;
                }
                else
                {
                    sSoFar = sSoFar + fact.str;
                }
            }
            return rSteps;
        }
        #endregion combineMultipleSimilarRootsOnce

        #endregion remove all common factors
        
        #region cleanAnyRootPowersOnce
        /// <summary>
        /// Rewrites powered roots. When the power is a plain number equal to the root's index, such
        /// as a cube root raised to 3, the root is dropped and only its inside is kept. Otherwise
        /// the root becomes a fractional exponent, base^+1/n^, still raised to the old power, and
        /// the two exponents are multiplied with PolyOper. The loop does not stop after one factor,
        /// so later powered roots add their own steps and reset startPoly and endPoly.
        /// </summary>
        private StepHolder cleanAnyRootPowersOnce(CompoundFactorStr cfact)
        {
            StepHolder rSteps = new StepHolder();
            string sResult = "";
            StepHolder sh = null;
            foreach (FactorStr fact in cfact.getFactors())
            {
                if (fact.isRadicalFactor() && fact.power.isNotOne)
                {
                    RadicalExprStr cFact = new RadicalExprStr(fact.str);
                    string ff = "";
                    string rExponent = "";
                    string sExpl = null;

                    // The first term inside the power's parentheses is the exponent text compared
                    // with the index.
                    rExponent = fact.power.insideParen.getExpr(0).str;

                    // The && keeps Double.Parse from running when the power is compound.
                    if (!fact.power.isCompound && Double.Parse(rExponent) == cFact.index)
                    {
                        sExpl = ("Raising a " + cFact.indexName  + " root to the " + cFact.indexName
                            + " power results in the expression inside the root.");
                        // startPoly is emptied below because sResult already starts with the front
                        // term; endPoly keeps the factors after this one.
                        sResult = cfact.frontTerm.str + cFact.insideRadicalStr;
                        rSteps.startPoly = "";
                        rSteps.endPoly = cfact.getRemainingFactors(fact);
                        rSteps.add(sResult, sExpl, "", "", false, false, false, false, "", 1);
                    }
                    else
                    {
                        // An inside that already has parentheses and no trailing exponent marker
                        // takes the new exponent directly; otherwise it is wrapped in the factor's
                        // own paren type first so the exponent covers the whole inside. Both
                        // operands of & are evaluated.
                        if(new ExprStr(cFact.insideRadicalStr).hasParen
							& !cFact.insideRadicalStr.EndsWith("^"))
						{
							ff = cFact.insideRadicalStr + "^+1/" + cFact.index + "^";
						}
						else
						{
							ff = fact.getOpenParenType()+ cFact.insideRadicalStr + fact.getCloseParenType() 
								+ "^+1/" + cFact.index + "^";
						}

						// The fractional form is wrapped again and the original power re-applied,
						// so the shown step reads as (base^1/n^) raised to the old power.
						sResult = cfact.frontTerm.str + fact.getOpenParenType() + ff + fact.getCloseParenType() + fact.formattedPower;
						rSteps.endPoly = cfact.getRemainingFactors(fact);
						rSteps.add(sResult, "Convert the root factor to its equivalent fractional exponent.  For example,"
                            + " #" + fact.str + "#=#" + ff + "#.", "", "", false, false,
                            false, false, "", 1);

						
						// After the conversion step, startPoly becomes the front term, the base in
						// parentheses and an opening ^, and endPoly gains a closing ^ below, so
						// the exponent product simplified next is shown in exponent position.
						rSteps.startPoly = cfact.frontTerm.str + fact.getOpenParenType()
							+ cFact.insideRadicalParen + fact.getCloseParenType() + "^";

						// The product of 1/index and the exponent's absolute value is simplified;
						// for a square root raised to 3 the text passed is +1/2*3.
						sh = (new PolyOper("+1/" + cFact.index + "*" 
							+ fact.power.insideParen.getExpr(0).absNoSign(), probInfo)).simplify(false);

						sExpl = ("Raising an expression to an exponent is done by multiplying the exponents together."
                            + "  Multiply the exponent of the radical #" + fact.power.str
                            + "# and the equivalent fractional exponent of the radical factor (1/#" + cFact.index + "#.");
						sh.CreateMoreSteps(sExpl);

						rSteps.endPoly = "^" + rSteps.endPoly;
						rSteps.merge(sh);
                        // The same explanation is attached again at the outer level after the
                        // merge.
                        rSteps.CreateMoreSteps(sExpl);

                    }
                }
            }
            return rSteps;
        }
        #endregion cleanAnyRootPowers

        #region removeMultipleOperators
        /// <summary>
        /// Returns a new holder with no steps, so merging its result adds nothing.
        /// </summary>
        private StepHolder removeMultipleOperators()
        {
            return new StepHolder();
        }

        #endregion


        #region removeMultiParen
        /// <summary>
        /// Removes nested parentheses from the numerator and then the denominator, each only when
        /// its paren depth exceeds 1. The numerator pass keeps "/denominator" as endPoly for
        /// fractions; the denominator pass clears endPoly and sets startPoly to the numerator plus
        /// "/".
        /// </summary>
        private StepHolder removeMultiParen()
        {
            StepHolder rSteps = new StepHolder();
            StepHolder sh = null;

            if (cExprTxt.numerator.parenDepth > 1)
            {
                if (cExprTxt.IsFraction)
                {
                    rSteps.endPoly = "/" + cExprTxt.denominator.str;
                }
                sh = removeMultiParenOnce(cExprTxt.numerator, true);
                rSteps.merge(sh);
            }

            if (cExprTxt.denominator.parenDepth > 1)
            {
                rSteps.endPoly = "";
                // When the numerator pass produced steps its last text is used, so denominator
                // steps show the already simplified numerator rather than the original.
                if (sh != null && sh.last != "")
                {
                    rSteps.startPoly = sh.last + "/";
                }
                else
                {
                    rSteps.startPoly = cExprTxt.numerator.str + "/";
                }

                rSteps.merge(removeMultiParenOnce(cExprTxt.denominator, false));
            }
            // cExprTxt is rebuilt only if some step was recorded.
            if (rSteps.last != "")
            {
                cExprTxt = new CompoundExprStr(rSteps.last);
            }
            return rSteps;
        }
        #endregion removeMultiParen

        #region rationalize

        #region rationalize full

        #region rationalize

        /// <summary>
        /// once the fraction reaches 2 terms or less, we rationalize any remain roots in the denominator
        /// but we cannot rationalize if it would leave a root in the final denominator
        /// we also prevent rationalizing when advanced calculus problems are present
        /// because they do not allow the roots to be removed from the denominators
        /// </summary>
        /// <returns>steps that lead up to the final rationalized expression</returns>
		public StepHolder rationalize(bool force)
        {
            // Repeats rationalizeOnce, rebuilding cExprTxt from the last step each pass, and stops
            // early when the problem is complete, when the expression's operator is "*", or when
            // the steps' result has more than one term. n rises before every pass, so at most 10
            // passes run and an 11th attempt throws.
            StepHolder rSteps = new StepHolder();
            int n = 0;

            do
            {
                if (rSteps.last != "")
                {
                    cExprTxt = new CompoundExprStr(rSteps.last);
                }
                if (rSteps.problemComplete)
                {
                    return rSteps;
                }
                if (cExprTxt.oper == "*")
                {
                    return rSteps;
                }
                if (rSteps.toCompoundPolyStr().numberOfTerms > 1)
                {
                    return rSteps;
                }

				n++;
				if (n > 10)
				{
					throw new Exception();
				}
            }
			while (rSteps.merge(rationalizeOnce(force)));

            return rSteps;
        }


		/// <summary>
		/// once the fraction reaches 2 terms or less, we rationalize any remain roots in the denominator
		/// but we cannot rationalize if it would leave a root in the final denominator
		/// we also prevent rationalizing when advanced calculus problems are present
		/// because they do not allow the roots to be removed from the denominators
		/// </summary>
		/// <returns>steps that lead up to the final rationalized expression</returns>
		public StepHolder rationalize()
		{
			// Passes force as false, so the calculus check in rationalizeOnce stays in effect.
			return rationalize(false);
		}
		#endregion rationalize

        #region getRationalizeExpl
        /// <summary>
        /// Builds the explanation for the multiply-by-one step; the factor is shown as
        /// rational/rational between # marks, the same way other embedded expressions in
        /// explanation strings here are marked.
        /// </summary>
        private string getRationalizeExpl(string rational)
        {
            return "To rationalize the denominator of a fraction, rewrite the fraction so "
            + "that the new fraction has the same value as the original and has a "
            + "rational denominator.  The factor to multiply by should be an expression that "
            + "will eliminate the radical in the denominator.  In this case, the expression "
            + "that will eliminate the radical in the denominator is #" + rational + "/" + rational + "#.";
        }
        #endregion getRationalizeExpl

        #region rationalizeOnce
		/// <summary>
		/// Rationalizes every root factor in the denominator in one pass. A root factor or a
		/// one-term parenthesized factor is cleared by multiplying by the same root of its inside
		/// raised to index-1, so the product under the root is the inside to the index. A two-term
		/// factor under a square root is cleared with its conjugate and the difference of squares.
		/// Factors matching neither case record nothing. The force flag bypasses both the radical
		/// test and the calculus check.
		/// </summary>
		private StepHolder rationalizeOnce(bool force)
		{
			StepHolder rSteps = new StepHolder();
			string sAfterDenominatorFactor = "";

			// With force false, a calculus problem or a denominator without roots records no
			// steps.
			if ((cExprTxt.denominator.hasRadical && !probInfo.pName.isCalculus) | force)
			{
				foreach (FactorStr f in cExprTxt.denominator.getFactors())
				{
					if (f.hasRadical)
					{
						// Both the index and the inside come from parsing the factor's text as a
						// radical; ToInt32 needs the index to convert to an int.
						int index = System.Convert.ToInt32(new RadicalExprStr(f.str).index);
						string insideRoot = new RadicalExprStr(f.str).insideRadicalParen;
						string rational = "";
						string insideRationalFact = f.getOpenParenType();
						string insideRationalFactClose = f.getCloseParenType();

						string indexMinusOneExp = "";
						string explPre = null;
						string eliminateRad = null;

                        // A square root needs its inside only once more, so no exponent is
                        // written; index n needs the inside to the power n-1, giving "^2^" for a
                        // cube root.
                        if (index == 2)
                        {
                            indexMinusOneExp = "";
                        }
                        else
                        {
							indexMinusOneExp = "^" + System.Convert.ToString(index - 1) + "^";
                        }

						// Covers a bare root factor and a parenthesized factor holding one term; |
						// evaluates both tests.
						if (f.isRadicalFactor() | f.insideParen.numberOfTerms == 1)
						{
							if (f.isRadicalFactor())
							{
                                rational = f.str;
                            }
							else if (f.insideParen.numberOfTerms == 1)
							{
                                rational = f.insideParen.str;
                            }
							eliminateRad = "~;" + index + ";"
							+ "(" + insideRationalFact + insideRoot
							+ insideRationalFactClose + indexMinusOneExp + ")~";

							// First step: the whole expression times eliminateRad over itself,
							// which leaves its value unchanged.
							explPre = cExprTxt.str + "*" + eliminateRad + "/" + eliminateRad;
							string rationalizeExpl = getRationalizeExpl(eliminateRad);
							rSteps.add(explPre, rationalizeExpl, "", "", false, false,
								false, false, "", 1);

							PolyStr polyInsideRoot = new PolyStr(insideRoot);
							// An inside with several terms or a leading minus stays in parentheses
							// in the new denominator to keep its grouping and sign; a single
							// positive inside is written bare after its front operator is removed.
							if (polyInsideRoot.numberOfTerms > 1 || new ExprStr(polyInsideRoot.str).isNegative)
							{
								explPre = insideRationalFact + new MonomialStr(cExprTxt.numerator.str).removeMultDot().str
									+ "*" + eliminateRad + insideRationalFactClose;
								if (!cExprTxt.denominator.frontTerm.isOne)
								{
									explPre = explPre + "/(" + cExprTxt.denominator.frontTerm.str
										+ "*(" + polyInsideRoot.str + "))";
								}
								else
								{
									explPre = explPre + "/(" + polyInsideRoot.str + ")";
								}
							}
							else
							{
								// The numerator is rewritten by shape: a numerator without factors
								// and a front term of 1 becomes just the rationalizing root, one
								// without factors but another front term is multiplied with it, a
								// numerator of only a front term 1 again gives the root alone, and
								// anything else is multiplied in parentheses with the root.
								if (cExprTxt.numerator.FactorCount == 0)
								{
									if (cExprTxt.numerator.frontTerm.isOne)
									{
										explPre = insideRationalFact + eliminateRad + insideRationalFactClose;
									}
									else
									{
										explPre = insideRationalFact
											+ new MonomialStr(cExprTxt.numerator.str).removeMultDot().str + "*" + eliminateRad
											+ insideRationalFactClose;
									}
								}
								else if (cExprTxt.numerator.frontTerm.isOne
									&& cExprTxt.numerator.frontTermOnly())
								{
									explPre = insideRationalFact + eliminateRad + insideRationalFactClose;
								}
								else
								{
									explPre = "(" + insideRationalFact + eliminateRad + insideRationalFactClose
										+ "*" + insideRationalFact + cExprTxt.numerator.str
										+ insideRationalFactClose + ")";
								}
								// A denominator front term other than 1 stays as a multiplier of
								// the new rational denominator.
								if (!cExprTxt.denominator.frontTerm.isOne)
								{
									explPre = explPre + "/(" + cExprTxt.denominator.frontTerm.str
										+ "*" + polyInsideRoot.removeFrontOper() + ")";
								}
								else
								{
									explPre = explPre + "/" + polyInsideRoot.removeFrontOper();
								}
							}
							// A leading "*" on the expression is kept as startPoly so later steps
							// appear after it.
							if (cExprTxt.oper == "*")
							{
								rSteps.startPoly = "*";
							}
							explPre = new ExprStr(explPre).addplus();
							rSteps.add(explPre, "To eliminate the radical from the denominator, "
								+ "multiply #" + rational + "# by #" + eliminateRad + "# to get #" + insideRoot + "#.",
								"", "", false, false, false, false, "", 1);
							// The rationalized form is then simplified by PolyOper and its steps
							// are grouped under one explanation.
							StepHolder sh = (new PolyOper(explPre, probInfo)).simplify(false);
							sh.CreateMoreSteps("Simplify the rationalized expression.");
							rSteps.merge(sh);
						}
						else if (f.insideParen.numberOfTerms == 2 && index == 2)
						{
							if (f.isRadicalFactor())
							{
								rational = f.str;
							}
							else if (f.insideParen.numberOfTerms == 1)
							{
								rational = f.insideParen.str;
							}

							PolyStr pf = new PolyStr(f.insideParen.str);
							ExprStr f1 = null;
							ExprStr f2 = null;
							ExprStr f2Negated = null;
							f1 = pf.getExpr(0);
							f2 = pf.getExpr(1);
							string finalPoly = null;
							// f2 is negated by simplifying -(f2) through PolyOper rather than by
							// editing its sign text, so either sign is flipped by the simplifier.
							f2Negated = new ExprStr((new PolyOper("-(" + f2.str + ")", probInfo)).simplify(false).last);
							eliminateRad = insideRationalFact + f1.str + f2Negated.str + insideRationalFactClose;

							// A numerator of 1 is dropped so the conjugate stands alone as the new
							// numerator text.
							if (!cExprTxt.numerator.isOne())
							{
								finalPoly = cExprTxt.numerator.str;
							}
							else
							{
								finalPoly = "";
							}
							// finalPoly is the factored form shown after the multiply steps:
							// numerator and conjugate over the denominator front term, the factors
							// before f, and (f1)^2^-(f2)^2^ with f2's front sign removed.
							finalPoly = finalPoly + eliminateRad + "/(" + cExprTxt.denominator.frontTerm.str
								+ cExprTxt.denominator.getPrecedingFactors(f) + "((" + f1.str + ")^2^-("
								+ f2.removeFrontOper() + ")^2^))";

							if (eliminateRad != "")
							{
								explPre = cExprTxt.str + "*" + eliminateRad + "/" + eliminateRad;
								string rationalizeExpl = getRationalizeExpl(eliminateRad);
								rSteps.add(explPre, rationalizeExpl, "", "", false, false,
									false, false, "", 1);

								if (!cExprTxt.numerator.isOne())
								{
									explPre = cExprTxt.numerator.str;
								}
								else
								{
									explPre = "";
								}
								// Second step writes numerator times conjugate over denominator
								// times conjugate as plain juxtaposition.
								explPre = explPre + eliminateRad + "/" + cExprTxt.denominator.str + eliminateRad;

								rSteps.add(explPre, "Multiply the rationalized expression by the original expression.",
									"", "", false, false, false, false, "", 1);

								rSteps.add(finalPoly, "Use the difference of squares formula to factor #a^2^-b^2^=(a-b)(a+b)#.",
									"", "", false, false, false, false, "", 1);
								ExprStr f1Squared = null;
								ExprStr f2Squared = null;
								// Each term is squared on its own through PolyOper; the minus
								// placed between them comes from the difference of squares, so
								// f2's own sign does not matter once squared.
								f1Squared = new ExprStr((new PolyOper("(" + f1.str + ")^2^", probInfo)).simplify(false).last);
								f2Squared = new ExprStr((new PolyOper("(" + f2.str + ")^2^", probInfo)).simplify(false).last);

								if (!cExprTxt.numerator.isOne())
								{
									explPre = cExprTxt.numerator.str;
								}
								else
								{
									explPre = "";
								}
								explPre = explPre + eliminateRad + "/(" + cExprTxt.denominator.frontTerm.str
									+ cExprTxt.denominator.getPrecedingFactors(f) + insideRationalFact
									+ f1Squared.str + "-" + insideRationalFact + f2Squared.str
									+ insideRationalFactClose + insideRationalFactClose + ")";

								rSteps.add(explPre, "Square each of the expressions in the factored denominator.",
									"", "", false, false, false, false, "", 1);
								StepHolder sh = (new PolyOper(explPre, probInfo)).simplify(false);
								// After simplifying, a new CompoundExprOper multiplies out the
								// result and those steps join the same group.
								sh.merge(new CompoundExprOper(sh.last, probInfo).MultiplyOutExpr(false, false));
								sh.CreateMoreSteps("Simplify the rationalized expression.");
								rSteps.merge(sh);
							}
						}
					}
					else
					{
						// Non-root denominator factors are collected in order into
						// sAfterDenominatorFactor.
						sAfterDenominatorFactor = sAfterDenominatorFactor + f.str;
					}
				}
			}
			// cExprTxt is rebuilt only when a step was recorded, so a pass with no change leaves
			// it as it is.
			if (rSteps.last != "")
			{
				cExprTxt = new CompoundExprStr(rSteps.last);
			}
			return rSteps;
		}

        /// <summary>
        /// Rationalizes a trig denominator by multiplying top and bottom by the conjugate OppDenom
        /// builds. The numerator product is simplified first with endPoly holding the unsimplified
        /// denominator product; the denominator product is then simplified with startPoly holding
        /// the numerator's result, or its original text if nothing changed. Finally startPoly and
        /// endPoly are cleared and the whole quotient is simplified once more.
        /// </summary>
        public StepHolder RationalizeTrig()
        {
            StepHolder rSteps = new StepHolder();

            string trigConj = OppDenom();
            string rTrigConj = "(" + trigConj + ")/(" + trigConj + ")";
            string afterN = cExprTxt.numerator.str + "*(" + trigConj + ")";
            string afterD = cExprTxt.denominator.str + "*(" + trigConj + ")";

            rSteps.add((cExprTxt.str + "*" + rTrigConj), "Multiply both the numerator and denominator"
                + " of #" + cExprTxt.str + "# by #" + trigConj + "#.", "", "", false, false, false, false, "", 1);

            StepHolder sh = new PolyOper(afterN, probInfo).simplify(false);
            sh.CreateMoreSteps("Simplify #" + afterN + "#.");
            // These wrap the numerator steps as "(...)/(denominator product)" so each step shows
            // the whole fraction.
            rSteps.startPoly = "(";
            rSteps.endPoly = ")/(" + afterD + ")";
            rSteps.merge(sh);

            StepHolder sh2 = new PolyOper(afterD, probInfo).simplify(false);
            sh2.CreateMoreSteps("Simplify #" + afterD + "#.");
            rSteps.startPoly = "(" + sh.lastOrOriginal(afterN) + ")/(";
            rSteps.endPoly = ")";

            rSteps.merge(sh2);
            // Cleared so the last simplification records the full expression rather than a piece
            // of it.
            rSteps.startPoly = "";
            rSteps.endPoly = "";

            rSteps.merge(new PolyOper(rSteps.lastOrOriginal(afterN + "/" + afterD), probInfo).simplify(false));

            return rSteps;
        }

        /// <summary>
        /// Builds the trig conjugate of the first denominator factor's inside by keeping numeric
        /// terms and flipping the sign of each trig term, so 1+sin x gives 1-sin x and 1-sin x
        /// gives 1+sin x. Terms that are neither numeric nor trig, and trig terms whose operator is
        /// neither + nor -, are left out of the result.
        /// </summary>
        private string OppDenom()
        {
            string op = "";
            foreach (ExprStr e in cExprTxt.denominator.getFactor(0).insideParen.getExprAll())
            {
                if (e.IsNumeric())
                {
                    op = op + e.str;
                }
                else if (e.hasTrig)
                {
                    if (e.oper == "+")
                    {
                        op = op + "-" + e.replaceFrontPlus();
                    }
                    else if (e.oper == "-")
                    {
                        op = op + "+" + e.str.TrimStart(new char[] { '-' });
                    }
                }
            }
            return op;
        }

		/// <summary>
		/// rationalizes all of the radicals within each frontfactor of the denominator
		/// but does not remove radicals inside denominator-factors such as #4sqrt3sqrt7#
		/// </summary>
		private StepHolder rationalizeOnce()
		{
			// Passes false, so calculus problems and denominators without roots are skipped.
			return rationalizeOnce(false);
		}

        #endregion rationalizeOnce

        #region rationalizeImag
        /// <summary>
        /// Clears an imaginary denominator with its complex conjugate, only when the denominator
        /// has an imaginary part, an empty VarListNoConstantsA, paren depth at most 1 and at most
        /// one factor. Steps: multiply by conjugate over conjugate, write both products, multiply
        /// out only the denominator product with PolyOper, then hand the result to a fresh
        /// CompoundExprOper whose divideOutExpr steps are grouped and merged. If the conditions
        /// fail, no steps are recorded.
        /// </summary>
        private StepHolder rationalizeImag()
        {
            StepHolder rSteps = new StepHolder();
            string expl_preStep = "";
            PolyStr conjDenom = null;
            string expl_postStep = "";
            StepHolder sh = null;
            string expl = null;
            string com_conjugate = null;

            if (cExprTxt.denominator.hasImag() && cExprTxt.denominator.VarListNoConstantsA().Count == 0
                && cExprTxt.denominator.parenDepth <= 1 && cExprTxt.denominator.FactorCount <= 1)
            {

                //pve0041= (2x+5)/(3x-2i)
                //pve0048= (3x+5)/(4x-1i)
                //pve0056= (3x+5)/(10x-2i)
                //pve0297= (3x+5)/(i)
                //pve0198= (2x+5)/(i)

                if (cExprTxt.denominator.FactorCount == 1)
                {
                    // With one factor the conjugate is taken of the text inside its parentheses;
                    // with none the whole denominator is read as a polynomial.
                    conjDenom = cExprTxt.denominator.getFactor(0).insideParen.getComplexConj();
                }
                else
                {
                    conjDenom = (new PolyStr(cExprTxt.denominator.str)).getComplexConj();
                }

                com_conjugate = conjDenom.str;
                expl = "Rationalize the denominator with the complex conjugate to "
                    + "remove the imaginary term from the denominator.";

                expl_preStep = cExprTxt.str + "*(" + com_conjugate + ")/("
                    + com_conjugate + ")";

                rSteps.add(expl_preStep, expl, "", "", false, false,
                    false, false, "", 1);

                expl = "Multiply the expressions.";
                expl_postStep = cExprTxt.numerator.str + "(" + com_conjugate
                    + ")/" + cExprTxt.denominator.str + "(" + com_conjugate + ")";

                rSteps.add(expl_postStep, expl, "", "", false, false,
                    false, false, "", 1);
                expl_preStep = cExprTxt.numerator.str + "(" + com_conjugate + ")/";
                
                // Only the denominator is multiplied out here; the numerator stays as a product
                // for divideOutExpr.
                sh = (new PolyOper(cExprTxt.denominator.str + "(" + com_conjugate + ")", probInfo)).simplify(false);
                expl_postStep = expl_preStep + "(" + sh.last + ")";
                expl = "Multiply out the complex conjugate factors in the denominator to remove the imaginary terms.";
                rSteps.add(expl_postStep, expl, "", "", false, false,
                    false, false, "", 1);
                CompoundExprOper ce = new CompoundExprOper(expl_postStep, probInfo, false, true, false, false, false,
                    false, false, false, false, false, false, "");
                sh = ce.divideOutExpr();
                sh.CreateMoreSteps("Simplify the expression.");
                rSteps.merge(sh);
            }
            return rSteps;
        }
        #endregion rationalizeImag

        #endregion rationalize full

        #endregion rationalize

        #region reduce

        /// <summary>
        /// Reduces common factors by repeating reduceOnce, at most 10 passes before an 11th attempt
        /// throws, and caches the result keyed by the starting text in
        /// General.Completed.GCompleted. A cache hit returns the stored steps at once and leaves
        /// cExprTxt unchanged. The summary explanation is added only when iterCount reaches 2,
        /// which happens only if the first pass merged steps. A result with imaginary parts but no
        /// other variables is then divided out.
        /// </summary>
        public StepHolder reduce()
        {
            StepHolder rSteps = new StepHolder();
            int iterCount = 0;
            string orig = cExprTxt.str;

            if (General.Completed.GCompleted.didReduce(cExprTxt.str))
            {
                rSteps = General.Completed.GCompleted.getReduceSteps(cExprTxt.str);
                return rSteps;
            }
			do
			{
				if (rSteps.last != "")
				{
					cExprTxt = new CompoundExprStr(rSteps.last);
				}
				// An early return on a completed problem skips the cache store and the later
				// steps.
				if (rSteps.problemComplete)
				{
					return rSteps;
				}
				iterCount++;
				if (iterCount > 10)
				{
					throw new Exception();
				}
			}
			while (rSteps.merge(reduceOnce()));
            // The cache entry is stored before the summary and the divide-out steps are added to
            // rSteps.
            General.Completed.GCompleted.addReduceSteps(orig, rSteps);
            if (iterCount >= 2)
            {
                rSteps.CreateMoreSteps("Reduce the expression by cancelling out all common factors"
                    + " from the numerator and denominator.");
            }
            // cExprTxt was rebuilt from the steps inside the loop, so this test sees the reduced
            // form.
            if (rSteps.last != "" && cExprTxt.hasImag()
                && !cExprTxt.hasVariableNoImag())
            {
                rSteps.merge(divideOutExpr());
            }
            return rSteps;
        }
        #endregion reduce


        #region simplifyInside

        #region simplifyInside(force)
        /// <summary>
        /// Simplifies inside each parenthesized factor, numerator first and denominator second. In
        /// the numerator, sResult is rebuilt factor by factor from the operator and front term
        /// (without a bare 1), and each non-root factor is simplified with startPoly and endPoly
        /// framing it within the full expression. The rebuilt numerator and the old denominator
        /// form a new cExprTxt before the denominator pass, which reuses sResult for its own
        /// factors. forceArrange only reaches the PolyOper for non-compound numerator factors and
        /// the SimplePolyOper for non-compound denominator factors.
        /// </summary>
        public StepHolder simplifyInside(bool forceArrange)
        {
            StepHolder rSteps = new StepHolder();
            string sResult = "";
            StepHolder shTemp = null;
            #region numerator
            if (cExprTxt.numerator.str.Contains("("))
            {
                sResult = cExprTxt.oper + cExprTxt.numerator.FrontTermNoOneStr.removeFrontOper();
                foreach (FactorStr cFact in cExprTxt.numerator.getFactors())
                {
                    if (!cFact.isRadicalFactor())
                    {
                        shTemp = new StepHolder();
                        rSteps.startPoly = sResult + cFact.beforeParen + cFact.getOpenParenType();
                        // endPoly holds the factor's closing paren, its power, the factors after
                        // it, anything after the factors and, for a fraction, the denominator.
                        rSteps.endPoly = cFact.getCloseParenType()
							+ "^" + cFact.power.str + "^"
							+ cExprTxt.numerator.getRemainingFactors(cFact)
							+ cExprTxt.numerator.getAfterFactors();

                        if (cExprTxt.IsFraction)
                        {
                            rSteps.endPoly = rSteps.endPoly + "/" + cExprTxt.denominator.str;
                        }
						// Canceling is skipped for a one-term inside within a fraction or when
						// _noMultiply is set.
						bool skipCanceling = ((cFact.insideParen.numberOfTerms == 1 
							&& cExprTxt.IsFraction) || _noMultiply);

                        if (cFact.insideParen.IsCompound)
                        {
                            bool notRootSimpOnly = true;
                            // A compound inside is left alone when any of its terms is only a root
                            // whose index text equals the factor's exponent text, such as a square
                            // root inside a factor with power +2.
                            foreach (ExprStr e in cFact.insideParen.getExprAll())
                            {
                                if (new CompoundExprStr(e.str).isOnlyRoot() && Convert.ToString(new RadicalTermStr(cFact.insideParen.str).index) == cFact.power.insideParen.replaceFrontPlus())
                                {
                                    notRootSimpOnly = false;
                                }
                            }
                            if (notRootSimpOnly)
                            {
                                bool skipNoPower = cFact.insideParen.numberOfTerms == 1;
                            shTemp = (new PolyOper(cFact.insideParen.str, probInfo, skipCanceling, _forceToSingle, false, false,
									_divideIt, false, false, skipNoPower, true, false, false, false, false)
                                    { FactorCloseParenType = cFact.getCloseParenType(), FactorOpenParenType = cFact.getOpenParenType() }).simplify(false);
                            }
                        }
                        else if (cFact.insideParen.removeFrontOper().Length > 1)
                        {
							bool isOAD = cExprTxt.IsFraction;
							shTemp = (new PolyOper(cFact.insideParen.str, probInfo,
								false, isOAD, false, false, false, false, false, false, false, false, forceArrange, false, false)).simplify(false);

                        }
                        // shTemp was reset to a new holder for this factor, so an empty last means
                        // neither branch produced a change and the factor is copied unchanged.
                        if (shTemp.last != "")
                        {
							bool utExp = false;
							// For a single non-compound term, expandExp may carry the power into
							// the simplified result; if it does, the ^power^ marker is taken out
							// of endPoly and utExp stops it being appended to sResult again.
							if (cFact.insideParen.numberOfTerms == 1
								&& !cFact.insideParen.IsCompound)
							{
								CompoundExprStr cST = new CompoundExprStr(shTemp.last);
								StepHolder shE = new CompoundExprOper(cST.str, probInfo).expandExp();
								if (shE.last != "")
								{
									shTemp = shE;
									rSteps.endPoly = rSteps.endPoly.Replace("^"
										+ cFact.power.str + "^" + cST.numerator.getRemainingFactors(cFact)
										+ cST.numerator.getAfterFactors(),
										cST.numerator.getRemainingFactors(cFact) 
										+ cST.numerator.getAfterFactors());
									utExp = true;
								}
							}

							sResult = sResult + cFact.getOpenParenType() + shTemp.last + cFact.getCloseParenType();

							// Otherwise the factor's power is re-attached after the simplified
							// inside.
							if (cFact.power.isNotOne && !utExp)
                            {
								sResult = sResult + "^" + cFact.power.str + "^";
                            }
                            rSteps.merge(shTemp);                            
                        }
                        else
                        {
                            sResult = sResult + cFact.str;
                        }
                    }
                    else
                    {
                        sResult = sResult + cFact.str;
                    }
                }
                // need to assemble rest of expresion together to be passed to 
                // simplify denominator
                if (rSteps.last != "")
                {
                    string tCompExp = sResult;
                    if (cExprTxt.IsFraction)
                    {
                        tCompExp = tCompExp + "/" + cExprTxt.denominator.str;
                    }
                    cExprTxt = new CompoundExprStr(tCompExp);
                }
            }


            #endregion numerator
            // simplify denominator factors
            sResult = "";

			if (rSteps != null && rSteps.problemComplete)
			{
				return rSteps;
			}
            // Each denominator factor is framed by the numerator, the denominator front term, the
            // factors already rebuilt in sResult and its own before-paren text.
            if (cExprTxt.denominator.parenDepth > 0)
            {
                foreach(FactorStr cFact in cExprTxt.denominator.getFactors())
                {
                    string op = cFact.getOpenParenType();
                    string cl = cFact.getCloseParenType();
					rSteps.startPoly = cExprTxt.numerator.str + "/"
						+ cExprTxt.denominator.frontTerm.str + sResult
						+ cFact.beforeParen + op;
					rSteps.endPoly = cl + cFact.afterParen
						+ cExprTxt.denominator.getRemainingFactors(cFact);

                    // "3/((4/3)x)" should not be combined into "3/(4/3)x)"
                    if (cFact.insideParen.numberOfTerms > 1 || cFact.insideParen.hasFraction || cFact.hasImag() || cFact.insideParen.hasMixedNumber())
                    {
                        // Compound insides go to PolyOper with the factor's paren types; the rest
                        // go to SimplePolyOper with forceArrange.
                        if (cFact.insideParen.IsCompound)
                        {
                            shTemp = (new PolyOper(cFact.insideParen.str, probInfo) 
                            { FactorCloseParenType = cFact.getCloseParenType(), FactorOpenParenType = cFact.getOpenParenType() }).simplify(false);
                        }
                        else
                        {
							shTemp = (new SimplePolyOper(cFact.insideParen.str, probInfo, true,
								false, false, false, false, forceArrange, false, false, false, false, false, false)).simplify();
                        }

                        rSteps.merge(shTemp);
                        if(shTemp.last != "")
						{
							sResult = sResult + op + shTemp.last + cl;
						}
						else
						{
							sResult = sResult + cFact.str;
						}
						if (new FactorStr(shTemp.last).power.isNotOne)
						{
							sResult = sResult + "^" + (new FactorStr(shTemp.last).power.str) + "^";
						}
                    }
                    else
                    {
                        sResult = sResult + cFact.str;
                    }
                }
                // cExprTxt is rebuilt only if some step was recorded in either pass.
                if (rSteps.last != "")
                {
                    cExprTxt = new CompoundExprStr(rSteps.last);
                }
            }
            return rSteps;
        }

        #endregion simplifyInside(force)
        #region simplifyInside
        public StepHolder simplifyInside()
        {
            return simplifyInside(false);
        }

        #endregion simplifyInside

        #endregion simplifyInside

        #region simplifyExponents

        #region simplifyExponentsOnce
        /// <summary>
        /// Simplifies only a factor's exponent, framed by the bare factor and "^" before and "^"
        /// after so each step shows the factor with its new exponent; a factor with power one gives
        /// an empty holder.
        /// </summary>
        public StepHolder simplifyExponentsOnce(FactorStr fact)
        {
            StepHolder rSteps = new StepHolder();
            if (fact.power.isNotOne)
            {
				rSteps.startPoly = fact.factorOnly + "^";
				rSteps.endPoly = "^";
                rSteps.merge((new PolyOper(fact.power.insideParen.str, probInfo)).simplify(false));
                    
            }
            return rSteps;
        }
        #endregion simplifyExponents

        #region simplifyExponents

        /// <summary>
        /// Simplifies the exponents of numerator factors one by one, leaving the front term and the
        /// denominator as they are. It returns null when the expression has no exponent, so callers
        /// must check for null. startPoly grows as factors are passed, each powered factor adding
        /// its simplified text or its original when nothing changed, so the next factor's steps
        /// show those before it.
        /// </summary>
        public StepHolder simplifyExponents()
        {
            StepHolder rSteps = null;
            string expl_postStep = null;

            if (cExprTxt.hasExp)
            {
                rSteps = new StepHolder();
                rSteps.startPoly = cExprTxt.numerator.frontTerm.str;

                if (cExprTxt.IsFraction)
                {
                    rSteps.endPoly = "/" + cExprTxt.denominator.str;
                }

                // endPoly is reset for each powered factor to the factors after it and the
                // denominator.
                foreach (FactorStr cFact in cExprTxt.numerator.getFactors())
                {
					if (cFact.power.isNotOne)
					{
						expl_postStep = cExprTxt.numerator.getRemainingFactors(cFact);

						rSteps.endPoly = expl_postStep;
						if (cExprTxt.IsFraction)
						{
							rSteps.endPoly = rSteps.endPoly + "/" + cExprTxt.denominator.str;
						}
						StepHolder sh = simplifyExponentsOnce(cFact);

						rSteps.merge(sh);
						rSteps.startPoly = rSteps.startPoly+ sh.lastOrOriginal(cFact.str);
					}
                    else
                    {
                        rSteps.startPoly = rSteps.startPoly + cFact.str;
                    }
                }
                if (rSteps.last != "")
                {
                    cExprTxt = new CompoundExprStr(rSteps.last);
                }
            }

            return rSteps;
        }
        #endregion simplifyExponents
        #endregion simplifyExponents

        #region multiplyPolyValue

        #region multiplyPolyValue

        /// <summary>
        /// Distributes the numerator's front term over its parenthesized factor through
        /// multiplyPolyValueOnce. Nothing happens when the front term is a bare 1 with no variables
        /// and no root, when the numerator has no factors, or when _nextOper is "*". For a leading
        /// "*" the work is framed as "*(" and ")" followed by getRemainingFactors(1); a denominator
        /// is appended to endPoly.
        /// </summary>
        private StepHolder multiplyPolyValue()
        {
			var numerator = cExprTxt.numerator;

            StepHolder rSteps = new StepHolder();
            StepHolder sh = new StepHolder();

            string expl_conclusion = "";
            string expl_preStep = "";

			if (!(cExprTxt.numerator.frontTerm.isOne && cExprTxt.numerator.frontTerm.vars == "" && !cExprTxt.numerator.frontTerm.hasRadical))
			{
				if (cExprTxt.numerator.FactorCount >= 1 && _nextOper != "*")
				{
					if (cExprTxt.oper == "*")
					{
						rSteps.startPoly = "*(";
						rSteps.endPoly = ")" + cExprTxt.numerator.getRemainingFactors(1);
					}
					// A non-empty denominator text marks a fraction here; String.Concat writes the
					// denominator through its ToString.
					if (cExprTxt.denominator.ToString() != "")
					{
						rSteps.endPoly = String.Concat(rSteps.endPoly, "/", cExprTxt.denominator);
					}
					rSteps.merge(multiplyPolyValueOnce(cExprTxt.numerator));

					string innerTermValueToBeDisplayed = null;
					if (cExprTxt.numerator.frontTerm.isNegOne)
					{
						innerTermValueToBeDisplayed = "-1";
					}
					else
					{
						innerTermValueToBeDisplayed = cExprTxt.numerator.frontTerm.str;
					}
					expl_preStep = "Multiply #" + innerTermValueToBeDisplayed + "# by each term inside the parentheses";

					if (cExprTxt.denominator.ToString() != "")
					{
						expl_preStep += " in the numerator.";
						expl_conclusion += " in the numerator.";
					}
					else
					{
						expl_preStep += ".";
						expl_conclusion += ".";
					}

					// cExprTxt is rebuilt only if the distribution recorded a step.
					if (rSteps.last != "")
					{
						cExprTxt = new CompoundExprStr(rSteps.last);
					}
				}
            }
            return rSteps;
        }
        #endregion multiplyPolyValue

        #endregion multiplyPolyValue

        #region multiplyPoly

        #region multiplyPoly
        /// <summary>
        /// Multiplies out the numerator's factors by repeating multiplyFOIL, rebuilding cExprTxt
        /// from each result, when the numerator starts with more than one factor. At most 20 passes
        /// run; a 21st attempt throws.
        /// </summary>
        private StepHolder multiplyPoly()
        {
            StepHolder rSteps = new StepHolder();

            string sCurrent = cExprTxt.str;
			int n = 0;

			if (cExprTxt.numerator.FactorCount > 1)
			{
				do
				{
					if (rSteps.last != "")
					{
						cExprTxt = new CompoundExprStr(rSteps.last);
					}
					n++;
					if (n > 20)
					{
						throw new Exception();
					}
				}
				while (rSteps.merge(multiplyFOIL()));
			}
            return rSteps;
        }
        #endregion multiplyPoly

        #region multiplyFOIL
        /// <summary>
        /// One multiplication pass over the numerator via multiplyFOILOnce, with "/denominator" as
        /// endPoly for a fraction so each step shows the full fraction.
        /// </summary>
        private StepHolder multiplyFOIL()
        {
            StepHolder rSteps = new StepHolder();

            StepHolder sh = new StepHolder();

			if (cExprTxt.numerator.FactorCount > 1)
			{
				if (cExprTxt.denominator.ToString() != "")
				{
					rSteps.endPoly = String.Concat("/", cExprTxt.denominator);
				}

				sh = this.multiplyFOILOnce(cExprTxt.numerator, true);
				rSteps.merge(sh);
			}
            return rSteps;
        }
        #endregion multiplyFOIL

        #endregion multiplyPoly

        #region remove paren from numerator

        #region remove Paren
        /// <summary>
        /// Repeats removeParenMakeFront for a fraction, at most 10 passes before throwing; a
        /// non-fraction gives null rather than an empty holder, so callers must check.
        /// </summary>
        public StepHolder removeParenFront()
        {
            StepHolder rSteps = null;

            if (cExprTxt.IsFraction)
            {
                rSteps = new StepHolder();
                int n2 = 0;
                do
                {
                    if (rSteps.last != "")
                    {
                        cExprTxt = new CompoundExprStr(rSteps.last);
                    }
					n2++;
					if (n2 > 10)
					{
						throw new Exception();
					}
                }
                while (rSteps.merge(this.removeParenMakeFront()));
            }
            return rSteps;

        }
        #endregion remove Paren

        #region removeParenMakeFront
        /// <summary>
        /// One pass: numerator first, then denominator, rebuilding cExprTxt after each so the
        /// denominator pass works on the changed text. Returns null for a non-fraction; the
        /// denominator pass may itself return null when no factor qualifies, hence the null check.
        /// </summary>
        private StepHolder removeParenMakeFront()
        {
            StepHolder rSteps = null;
            StepHolder sh = null;
            int n = 0;

            if (cExprTxt.IsFraction)
            {
                rSteps = new StepHolder();
                rSteps.merge(this.removeParenMakeFrontNumerator());
                if (rSteps.last != "")
                {
                    cExprTxt = new CompoundExprStr(rSteps.last);
                    n++;
                }

                sh = this.removeParenMakeFrontDenominator();

                if (sh != null && sh.last != "")
                {
                    rSteps.merge(sh);
                    cExprTxt = new CompoundExprStr(rSteps.last);
                    n++;
                }
            }
            return rSteps;
        }
        #endregion removeParenMakeFront

        #region removeParen denominator
        /// <summary>
        /// Finds the first denominator factor whose parentheses hold one plain term, with no root,
        /// absolute value, special form, power, percent, factorial, mixed number or scientific
        /// notation, and removes those parentheses in one of several ways; returns null if none
        /// qualifies. seq collects the factors passed over so the remaining denominator can be
        /// rebuilt around the one removed.
        /// </summary>
        private StepHolder removeParenMakeFrontDenominator()
        {
            StepHolder rSteps = null;

            CompoundFactorStr denominator = null;
            string seq = "";
            string expl = null;

            denominator = cExprTxt.denominator;
            // A whole denominator that is itself a fraction is treated as one parenthesized
            // factor.
            if (new ExprStr(cExprTxt.denominator.str).IsFraction)
            {
                // (-2+1/((6(x+2)^2))) puts the fraction inside parentheses: (-2+1/(6(x+2)^2))

                denominator = new CompoundFactorStr("(" + denominator.str + ")");
            }
            foreach (FactorStr fact in denominator.getFactors())
            {
                if (fact.insideParen.numberOfTerms == 1
                    && !fact.isRadicalFactor()
                    && !fact.isAbsFactor()
                    && !fact.isSpecialFactor()
                    && !fact.power.isNotOne
                    && !fact.hasPercent
                    && !fact.hasFactorial
                    && !fact.hasMixedNumber()
                    && !fact.isScientific())
                {
                    rSteps = new StepHolder();

                    if (!fact.insideParen.getExpr(0).IsFraction)
                    {
                        // fact = (3)
                        string afterNum = cExprTxt.numerator.str;

                        // A front term other than 1 is multiplied into the single term, so a front
                        // 2 with factor (3) is simplified from 2*3, with the rest of the
                        // denominator kept after it.
                        if (!denominator.frontTerm.isOne)
                        {

                            StepHolder shAfterFront = new StepHolder();
                            shAfterFront.startPoly = cExprTxt.numerator.str + "/(";
                            shAfterFront.endPoly = shAfterFront.endPoly + ")" + seq
                                + denominator.getRemainingFactors(fact);

                            StepHolder tSteps = new PolyOper(denominator.frontTerm.str + "*" + fact.insideParen.str, probInfo).simplify(false);
                            expl = "Multiply #" + denominator.frontTerm.str + "# by #" + fact.insideParen.str + "# to get #" + tSteps.last + "#.";

                            shAfterFront.add(denominator.frontTerm.str + "*"
                                + fact.insideParen.str, expl, "", "", false, 
                                false, false, false, "", 1);
                            shAfterFront.merge(tSteps);
                            rSteps.merge(shAfterFront);
                            return rSteps;
                        }
                        else if (fact.insideParen.getExpr(0).isOne())
                        {
                            // Dividing by (1): when it is the only factor and the front term is 1,
                            // the result is the numerator alone; otherwise the rest of the
                            // denominator is kept as the divisor.
                            if (cExprTxt.denominator.FactorCount == 1 && cExprTxt.denominator.frontTerm.isOne)
                            {
                                rSteps.startPoly = "";
                                rSteps.endPoly = "";
                                rSteps.add(afterNum, "Dividing any expression by #1# does not change the value of the expression.",
                                    "", "", false, false, false, false, "", 1);
                            }
                            else
                            {
                                rSteps.startPoly = "";
                                rSteps.endPoly = "/" + cExprTxt.denominator.frontTerm.str + seq + cExprTxt.denominator.getRemainingFactors(fact);
                                rSteps.add(afterNum, "Dividing any expression by #1# does not change the value of the expression.",
                                    "", "", false, false, false, false, "", 1);
                            }
                        }
                        else if (!fact.isSpecialFactor())
                        {
                            // Otherwise the parentheses are dropped and the term kept in place,
                            // with the explanation chosen by whether the factor is first (id 0)
                            // and whether the term is negative.
                            rSteps.startPoly = cExprTxt.numerator.str + "/";
                            rSteps.endPoly = seq + denominator.getRemainingFactors(fact);

                            if (fact.id == 0)
                            {
                                if (fact.insideParen.getExpr(0).isNegative)
                                {
                                    expl = "Move the minus sign from the denominator to the front of the expression.";
                                }
                                else
                                {
                                    expl = "Remove the parentheses around the #" + fact.insideParen.str + "# in the denominator.";
                                }
                            }
                            else
                            {
                                expl = "Remove the parentheses in the denominator and move the single term to the front of the expression.";
                            }
                            // A negative single term has its minus moved to the front: a "*-"
                            // start becomes "*(+", a "*" operator becomes "*(-", and a leading +
                            // or - on startPoly is flipped, so a numerator with a leading + over
                            // (-3) is shown with a leading - over 3.
                            if (fact.insideParen.getExpr(0).isNegative)
                            {
                                if (cExprTxt.str.StartsWith("*-"))
                                {
                                    rSteps.startPoly = "*(+" + cExprTxt.numerator.str.Replace("*-", "") + "/";
                                    rSteps.endPoly += ")";
                                }
                                else if (cExprTxt.oper == "*")
                                {
                                        rSteps.startPoly = "*(-" + cExprTxt.numerator.removeFrontOper() + "/";
                                        rSteps.endPoly += ")";
                                }
                                else if (cExprTxt.oper == "+")
                                {
                                    rSteps.startPoly = "-" + rSteps.startPoly.TrimStart("+".ToCharArray());
                                }
                                else if (cExprTxt.oper == "-")
                                {
                                    rSteps.startPoly = "+" + rSteps.startPoly.TrimStart("-".ToCharArray());
                                }
                                rSteps.add(fact.insideParen.getExpr(0).absNoSign(), expl, "", "",
                                    false, false, false, false, "", 1);
                            }
                            else
                            {
                                rSteps.add(fact.insideParen.replaceFrontPlus(), expl, "", "",
                                    false, false, false, false, "", 1);
                            }
                        }
                        return rSteps;
                    }
                        // Single-term fraction inside: division by it becomes multiplication by
                        // its reciprocal. denomRest is the front term, the skipped factors and the
                        // rest; a rest of 1 adds no divisor.
                        string sNewCExpr = "";
                        string denomRest = null;
                        denomRest = denominator.frontTerm.str + seq + denominator.getRemainingFactors(fact);
                        sNewCExpr = cExprTxt.numerator.str;
                        if (new MonomialStr(denomRest).isOne)
						{
						}
						else
						{
							sNewCExpr = sNewCExpr + "/" + denomRest;
						}
                        // If what remains is exactly 1, the result is just the reciprocal, signed
                        // by XOR of the term's and the expression's negativity; 1/(-2/3) in a
                        // positive expression gives -3/2, or *-3/2 after a "*".
                        if (new MonomialStr(sNewCExpr).isOne)
                        {
                            ExprStr innerFracExp = fact.insideParen.getExpr(0);
                            if (innerFracExp.isNegative ^ cExprTxt.isNegative)
                            {
                                    if (cExprTxt.oper != "*")
                                    {
                                        sNewCExpr = "-" + new ExprStr(innerFracExp.Invert()).removeFrontOper();
                                    }
                                    else
                                    {
                                        sNewCExpr = "*-" + new ExprStr(innerFracExp.Invert()).removeFrontOper();
                                    }
                            }
                            else
                            {
                                    if (cExprTxt.oper != "*")
                                    {
                                        sNewCExpr = "+" + new ExprStr(innerFracExp.Invert()).removeFrontOper();
                                    }
                                    else
                                    {
                                        sNewCExpr = "*" + new ExprStr(innerFracExp.Invert()).removeFrontOper();
                                    }
                            }
                            expl = "To divide by #" + fact.insideParen.getExpr(0).str + "#, multiply by the "
                                + "reciprocal of the fraction.";
                        }
                        else
                        {
                            expl = "Multiply the factor by the rest of the expression to remove the "
                                + "fraction from the denominator.  To divide by a factor, multiply by the reciprocal of the factor.";
                            // Otherwise the reciprocal is appended as a factor, with "*-" for a
                            // negative term.
                            if (fact.insideParen.getExpr(0).isNegative)
                            {
                                sNewCExpr = sNewCExpr + "*-" + 
                                new ExprStr(fact.insideParen.getExpr(0).Invert()).removeFrontOper();
                            }
                            else
                            {
                                sNewCExpr = sNewCExpr + "*" + 
                                new ExprStr(fact.insideParen.getExpr(0).Invert()).removeFrontOper();
                            }
                        }
                        CompoundExprStr tempCompExpr = new CompoundExprStr(sNewCExpr);
                        rSteps.add(sNewCExpr, expl, "", "", false, false, false, false, "", 1);
                        // When divideItOut(_divideIt) returns false, the new expression is
                        // simplified with PolyOper, inside "*(" and ")" when its operator is "*".
                        if (!tempCompExpr.divideItOut(_divideIt))
                        {
                            StepHolder sh2 = new StepHolder();
                            if (tempCompExpr.oper == "*")
                            {
                                sh2.startPoly = "*(";
                                sh2.endPoly = ")";
                            }
                            sh2.merge((new PolyOper(tempCompExpr.removeMultDot().str, probInfo)).simplify(false));
                            rSteps.merge(sh2);

                        }
                        return rSteps;

                }

                // A factor that does not qualify is added to seq so the rebuilt denominator keeps
                // it in order.
                seq = seq + fact.str;
            }
            // Reached with null when no factor qualified.
            return rSteps;
        }
        #endregion removeParenMakeFrontDenominator
        #endregion remove paren from numerator

    }


}
