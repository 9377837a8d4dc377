/*
 * Rewrites a trigonometric expression held as a solver-format string and records each rewrite,
 * with its explanation, in a StepHolder. The current expression lives in cTrigTxt. Most operations
 * walk its top-level terms and hand each one to TrigExprOper, TrigTermOper, ExprOper or PolyOper.
 * They then join the results back together and, when the last step is nonempty, rebuild cTrigTxt
 * from it, so the next operation sees the rewritten form. simplify chains these operations in a
 * fixed order and undoes a trial pass when checkSimpler rejects it. Pythagorean and double-angle
 * identities are matched here directly, by term id, while polynomial work hides subexpressions
 * behind StepReplacer placeholders and restores them afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Trigonometry;
using Solver.Core;
using Solver.Input;
using Solver.Equations;
using System.Collections;
using Solver.Solver2.Explanations;

namespace Solver
{
    class TrigPolyOper
    {
        /// <summary>
        /// The expression being worked on. Operations read its terms and, when they produce a
        /// nonempty last step, usually replace it with a TrigPolyStr built from that step, so the
        /// order in which methods are called decides what each one sees. It stays null with the
        /// ProblemInfo-only constructor.
        /// </summary>
        TrigPolyStr cTrigTxt = null;
        /// <summary>
        /// When set, simplify keeps a trial pass only if checkSimpler accepts it, and also allows
        /// the closing minimize.
        /// </summary>
        readonly bool _orig = false;
        /// <summary>
        /// Passed to simplifyPoly in simplify's trial pass. When false, that pass converts to sine
        /// and cosine, and any change is accepted unless _orig is set.
        /// </summary>
        readonly bool _noSinCos = false;
        /// <summary>
        /// Forwarded to TrigExprOper in several passes. Here it also gates doubleAngles, which
        /// simplifyPoly and phyIndentities run only when this is true and the problem is not
        /// flagged as calculus.
        /// </summary>
        readonly bool _noDoubleTriple = false;
        /// <summary>
        /// Only forwarded as an option to PolyOper inside simplifyPoly.
        /// </summary>
        readonly bool _divideIt = false;
        /// <summary>
        /// Skips the opening minimize in simplify and blocks the closing one. It is also forwarded
        /// to TrigExprOper.simplify in simplifyExpressions.
        /// </summary>
        readonly bool _noMinimize = false;
        /// <summary>
        /// When set, simplify skips both of its simplifyPoly rounds and the phyIndentities call
        /// between them.
        /// </summary>
        readonly bool _sinCosOnly = false;
        /// <summary>
        /// Shared with every helper built here. doubleAngles reads replacedDoubleAngle and sets
        /// insertedDoubleAngle on it, and pName.isCalculus gates the double-angle passes.
        /// </summary>
        readonly ProblemInfo probInfo;

        /// <summary>
        /// Builds an instance with no expression, so only methods that take their input as
        /// arguments, such as checkSimpler and evaluateTrigPoly, can run without cTrigTxt being
        /// dereferenced.
        /// </summary>
        public TrigPolyOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }
		
		/// <summary>
		/// Parses inStr into cTrigTxt and stores the option flags. The flags are readonly, so they
		/// stay fixed for the life of the instance.
		/// </summary>
		public TrigPolyOper(string inStr, ProblemInfo pInfo, bool orig, bool noSinCos = false, bool noDoubleTriple = false, bool divideIt = false, bool noMinimize = false, bool convertToSincCosOnly = false)
        {
            cTrigTxt = new TrigPolyStr(inStr);
            probInfo = pInfo;
            _cProbInfo = probInfo;


            _orig = orig;
            _noSinCos = noSinCos;
            _noDoubleTriple = noDoubleTriple;
            _divideIt = divideIt;
            _noMinimize = noMinimize;
            _sinCosOnly = convertToSincCosOnly;
        }

        private string _p1;
		private ProblemInfo _cProbInfo;
		/// <summary>
		/// Parses p1 as the working expression and leaves every option flag false.
		/// </summary>
		public TrigPolyOper(string p1, ProblemInfo pInfo)
        {
            _p1 = p1;
            cTrigTxt = new TrigPolyStr(p1);
            _cProbInfo = probInfo;
            probInfo = pInfo;
        }

        /// <summary>
        /// Returns simplify's steps merged into a fresh holder; cTrigTxt ends in whatever state
        /// simplify leaves it.
        /// </summary>
        public StepHolder simplifyForLimit()
        {
            StepHolder steps = new StepHolder();

            steps.merge(simplify());

            return steps;
        }
        
        /// <summary>
        /// Runs the full pipeline: optional minimize, Pythagorean checks and identities, then up to
        /// two simplifyPoly rounds. If trig functions remain, it factors and runs one trial pass
        /// that is either kept or undone. It returns as soon as a checked merge marks the problem
        /// complete. Every stage reads and rewrites cTrigTxt, so reordering the calls changes the
        /// results.
        /// </summary>
        public StepHolder simplify()
        {
            bool doIt = true;
            StepHolder steps = new StepHolder();
            string cStr = cTrigTxt.str;

            if (!_noMinimize)
            {
                steps.merge(minimize());
            }

            // Term-level Pythagorean checks run first. phyIndentities then repeats cross-term
            // identity rewrites until none applies.
            steps.merge(checkForPhythag());
            steps.merge(phyIndentities());

            if (!_sinCosOnly)
            {
                // A second phyIndentities and simplifyPoly round catches identities that only
                // appear after the first polynomial pass.
                steps.merge(simplifyPoly(true));
                if (steps.problemComplete)
                {
                    return steps;
                }

                steps.merge(phyIndentities());
                steps.merge(simplifyPoly(true));
            }

            if (steps.problemComplete)
            {
                return steps;
            }


            // Factoring and the trial pass only run while trig functions remain. The test is
            // repeated after phyIndentities because an identity such as sin^2+cos^2=1 can remove
            // the last of them.
            if (cTrigTxt.hasTrig)
            {
                steps.merge(phyIndentities());

                if (cTrigTxt.hasTrig)
                {
                    // doIt is true and never changes, so factorPoly is always called with true.
                    steps.merge(factorPoly (doIt || _noSinCos));

                    if (!steps.problemComplete)
                    {
                        // Trial pass: the current string is saved, simplifyPoly and phyIndentities
                        // write into a separate holder, and those steps are merged only if the
                        // result is acceptable. Otherwise cTrigTxt is rebuilt from the saved
                        // string, undoing what those calls did to it.
                        StepHolder sSuperSteps = new StepHolder();
                        string sBeforeStr = null;
                        sBeforeStr = cTrigTxt.str;

                        sSuperSteps.merge(simplifyPoly(_noSinCos));

                        sSuperSteps.merge(phyIndentities());

                        // Accept when checkSimpler judges the new form simpler, or, outside _orig
                        // mode with sine/cosine conversion allowed, whenever the string changed at
                        // all.
                        if (checkSimpler(sBeforeStr, sSuperSteps.last) || ((!_noSinCos && (sBeforeStr != sSuperSteps.last)) && !_orig))
                        {
                            steps.merge(sSuperSteps);
                        }
                        else
                        {
                            cTrigTxt = new TrigPolyStr(sBeforeStr);
                        }

                        steps.merge(phyIndentities());
                        
                        // The closing cleanup runs only for _orig callers that allow both
                        // minimizing and sine/cosine conversion.
                        if (_orig && !_noMinimize && !_noSinCos)
                        {
                            steps.merge(minimize());
                        }
                    }
                }
            }
            return steps;
        }

        

        #region Exact Trig

        /// <summary>
        /// Simplifies each factor of each term with ExprOper, building the rewritten expression
        /// from left to right, then runs PolyOper over the last step to combine the pieces.
        /// cTrigTxt is not updated.
        /// </summary>
        public StepHolder SimplifyExactTrig()
        {
            StepHolder steps = new StepHolder();
            string cSolStr = "";

            foreach (CompoundExprStr sexpr in cTrigTxt.getExprAll())
			{
				// cSolStr collects each term's operator followed by its simplified factors in
				// parentheses, and it serves as the prefix for the next factor's steps.
				cSolStr += sexpr.oper;
				CompoundFactorStr SFactorStr = new CompoundFactorStr(sexpr.str);
				foreach (FactorStr sfactor in SFactorStr.getFactors())
				{
					// The prefix ends with an open parenthesis and the suffix begins with a close
					// one, matching the parentheses put around each simplified factor in cSolStr.
					// The suffix holds this term's other factors and then the remaining terms.
					steps.startPoly = cSolStr + "(";
					steps.endPoly = ")" + SFactorStr.getRemainingFactors(sfactor) + cTrigTxt.getRemainingExpr(sexpr);
					StepHolder sStepsExpr = new ExprOper(sfactor.str, probInfo).simplify ();
					steps.merge(sStepsExpr, "Simplify #" + sfactor.str + "# to get #" + sStepsExpr.last + "#.");
					// A factor whose simplification gives an empty last step is not added to
					// cSolStr.
					if (sStepsExpr.last != "")
					{
						cSolStr = cSolStr + "(" + sStepsExpr.last + ")";
					}					
				}
            }

            // The context strings are cleared, so the closing PolyOper simplification of the whole
            // result is recorded without a wrapper.
            steps.startPoly = "";
            steps.endPoly = "";
            steps.merge(new PolyOper (steps.last, probInfo).simplify (false));
            return steps;
        }
        #endregion

        #region private voids

        /// <summary>
        /// Simplifies every term, then rebuilds cTrigTxt from the result itself, because
        /// simplifyExpressions does not store its final string. minimize then runs on the rebuilt
        /// expression.
        /// </summary>
        public StepHolder simpThenMinimize()
        {
            StepHolder steps = new StepHolder();
            steps.merge(simplifyExpressions(false));

            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }

            steps.merge(minimize());

            return steps;
        }
		
		/// <summary>
		/// Factors the whole expression as an ordinary polynomial. Subexpressions are swapped for
		/// placeholder variables, PolyOper factors the result, and each placeholder is substituted
		/// back into every recorded step. If factoring yields no last step, nothing is merged and
		/// cTrigTxt is unchanged.
		/// </summary>
		public StepHolder factor ()
		{
            StepHolder steps = new StepHolder();
            StepHolder sStepsPoly = new StepHolder();
            string cNewStr_FOI = null;
			StepReplacer replacer = new StepReplacer();
			cNewStr_FOI = replacer.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));
			
			
            sStepsPoly.merge(new PolyOper (cNewStr_FOI , probInfo, false, false, false, false, false, true, false, false, true, false, false, false, false).factor(false));
			
            // Placeholders are restored in the factor steps before those steps are merged and
            // before cTrigTxt is rebuilt from them.
            foreach (string sVarTemp in replacer.used)
            {
                sStepsPoly.replaceVarWithValue(sVarTemp, replacer.get_val(sVarTemp));
            }
			
			if (sStepsPoly.last != "")
			{
				steps.merge(sStepsPoly);
				cTrigTxt = new TrigPolyStr(steps.last);
			}
			
			return steps;
		}
		

        /// <summary>
        /// Writes a complex number a+bi in the form |z|(cosθ+isinθ). It reads a and b from the one-
        /// or two-term expression, builds and simplifies the modulus radical, finds θ from the
        /// inverse tangent of b/a, and adds the substituted result. Steps stating the general
        /// formulas come first. An input with both parts zero returns an empty holder.
        /// </summary>
        public StepHolder convertToTrigForm()
        {
            StepHolder steps = new StepHolder();
            string cExplain_CTF = null;
            string cNewStr_CTF = null;

            cNewStr_CTF = "z=a+bi=|z|(cosθ+isinθ)";
            cExplain_CTF = "This is the trigonometric form of a complex number where #|z|# is the modulus and #θ# is the angle created on the complex plane.";
            steps.add(cNewStr_CTF, cExplain_CTF);

            cExplain_CTF = "The modulus of a complex number is the distance from the origin on the complex plane.";
            cNewStr_CTF = "|z|=~(a^2^+b^2^)~ where z=a+bi";
            steps.add(cNewStr_CTF, cExplain_CTF);

            steps.startPoly = "|z|=";
            // The radical string is opened here and filled with the squared b part first and the
            // squared a part second. With a and b read as 3 and 4, it becomes ~;2;(+4^2^+3^2^)~.
            cNewStr_CTF = "~;2;(";

            string cA_CTF = null;
            string cB_CTF = null;
            ExprStr cAExpr_CTF = null;
            ExprStr cBExpr_CTF = null;

            // A single term is either purely imaginary, giving a=+0 and b as its part without i,
            // or purely real, giving b=+0.
            if (cTrigTxt.numberOfTerms == 1)
            {
                ExprStr cExpr_CTF = new ExprStr(cTrigTxt.str);
                if (cExpr_CTF.hasImag())
                {
                    cA_CTF = "+0";
                    cB_CTF = cTrigTxt.getExpr(0).getExprExceptVar("i").replaceFrontPlus();
                }
                else
                {
                    cA_CTF = cTrigTxt.getExpr(0).replaceFrontPlus();
                    cB_CTF = "+0";
                }
            }
            else
            {
                //I am assuming that there are only 2 terms
                CompoundExprStr cFirstTerm_CTF = cTrigTxt.getExpr(0);
                CompoundExprStr cSecondTerm_CTF = cTrigTxt.getExpr(1);
                // Whichever of the two terms carries i supplies b and the other supplies a, so
                // 4i+3 and 3+4i give the same a and b.
                if (cFirstTerm_CTF.hasImag())
                {
                    cA_CTF = cSecondTerm_CTF.replaceFrontPlus();
                    cB_CTF = cFirstTerm_CTF.getExprExceptVar("i").replaceFrontPlus();
                }
                else
                {
                    cA_CTF = cFirstTerm_CTF.replaceFrontPlus();
                    cB_CTF = cSecondTerm_CTF.getExprExceptVar("i").replaceFrontPlus();
                }
            }

            cAExpr_CTF = new ExprStr(cA_CTF);
            cBExpr_CTF = new ExprStr(cB_CTF);

            string cTermTemp_CTF = null;
            // Negative, fractional or radical values are wrapped in parentheses so that the square
            // and the later division apply to the whole value; b=-2 gives +(-2)^2^.
            if (cBExpr_CTF.IsFraction || cBExpr_CTF.isNegative || cBExpr_CTF.hasRadical)
            {
                cNewStr_CTF = cNewStr_CTF + "+(" + cB_CTF + ")^2^";
                cTermTemp_CTF = "+(" + cB_CTF + ")";
            }
            else
            {
                cNewStr_CTF = cNewStr_CTF + "+" + cB_CTF + "^2^";
                cTermTemp_CTF = "+" + cB_CTF;
            }

            string c1TanExpr_CTF = "";
            // With a zero, b/a has no value, so a fixed angle string is chosen by the sign of b
            // instead of an inverse tangent, and no a^2 is added to the radical. With b also zero
            // there is no angle, and an empty holder is returned.
            if (cAExpr_CTF.isZero())
            {
                if (cBExpr_CTF.isZero())
                {
                    return new StepHolder();
                }
                else
                {
                    cTermTemp_CTF = cTermTemp_CTF + "/" + cA_CTF;
                    c1TanExpr_CTF = cBExpr_CTF.isNegative ? "-`/2" : "`/2";
                }
            }
            else if (cAExpr_CTF.IsFraction || cAExpr_CTF.isNegative || cAExpr_CTF.hasRadical)
            {
                cNewStr_CTF = cNewStr_CTF + "+(" + cA_CTF + ")^2^";
                cTermTemp_CTF = cTermTemp_CTF + "/(" + cA_CTF + ")";
            }
            else if (!cAExpr_CTF.isZero()) //These other ifs are for ordering
            {
                // A plain nonzero a is appended without parentheses, so for a=3 and b=4 the
                // tangent argument becomes +4/3.
                cNewStr_CTF = cNewStr_CTF + "+" + cA_CTF + "^2^";
                cTermTemp_CTF = cTermTemp_CTF + "/" + cA_CTF;
            }
            cNewStr_CTF = cNewStr_CTF + ")~";

            //Modulus calc
            steps.add(cNewStr_CTF, "Substitute the actual values of #a=" + cA_CTF + "# and #b=" + cB_CTF + "#.");
            // The modulus is taken from the right side of the last step read as an equation, with
            // a leading sign added. A result of +1 is later left out of the final product.
            steps.merge(new PolyOper(cNewStr_CTF, probInfo).simplify(false), "Find #|z|#.");
            string cModStr_CTF = new EquationStr(steps.last).RightSide.addplus();

            //angle calc
            cNewStr_CTF = "@ata(" + cTermTemp_CTF + ")&";
            cExplain_CTF = "The angle of the point on the complex plane is the inverse tangent of the complex portion over the real portion.";
            // θ= is set as the prefix so the angle steps read as an equation, and the angle is
            // later taken from the right side of the last one.
            steps.startPoly = "θ=";
            steps.add(cNewStr_CTF, cExplain_CTF);

            // When no angle has been preset, TanOper tries an exact inverse tangent of b over a,
            // and its steps are merged only when it returns a last step.
            if (c1TanExpr_CTF == "")
            {
                StepHolder sInvTanSteps = new StepHolder();

                sInvTanSteps.merge (new TanOper(cNewStr_CTF, probInfo).inverse (cB_CTF, cA_CTF));
                // If TanOper cannot find an exact angle, the numeric Math.Atan2 of b and a in
                // radians is used. For example, b=1 and a=2 gives about 0.4636.
                if (sInvTanSteps.last == "")
                {
                    c1TanExpr_CTF = Convert.ToString(System.Math.Atan2(cBExpr_CTF.toDecimal(), cAExpr_CTF.toDecimal()));
                    steps.add(c1TanExpr_CTF, "The inverse tangent of #" + cTermTemp_CTF + "# is #" + c1TanExpr_CTF + "#.");

                }
                else
                {
                    steps.merge(sInvTanSteps);
                }

            }
            else
            {
                steps.add(c1TanExpr_CTF, "Since the argument is undefined, the value of #T# is #" + c1TanExpr_CTF + "#.");
            }

            //Find angle
            c1TanExpr_CTF = new EquationStr(steps.last).RightSide.str;
            // An angle of exactly 0 is written as 360 in the final form, so a positive real input
            // such as 5 gets angle 360 rather than 0.
            if (c1TanExpr_CTF == "0")
            {
                c1TanExpr_CTF = "360";
            }

            // A unit modulus is omitted, so the result is just cos θ + i sin θ rather than a
            // product with 1.
            if (cModStr_CTF != "+1")
            {
                cNewStr_CTF = cModStr_CTF + "(@cos(" + c1TanExpr_CTF + ")&+i@sin(" + c1TanExpr_CTF + ")&)";
            }
            else
            {
                cNewStr_CTF = "+@cos(" + c1TanExpr_CTF + ")&+i@sin(" + c1TanExpr_CTF + ")&";
            }
            cExplain_CTF = "Substitute the values of #θ=" + c1TanExpr_CTF + "# and #|z|=" + cModStr_CTF + "#.";
            steps.startPoly = "";
            steps.add(cNewStr_CTF, cExplain_CTF);

            return steps;
        }

        /// <summary>
        /// Applies TrigExprOper.SumDiff to each term, with the already processed prefix and the
        /// remaining terms as context. It stops as soon as a merged step marks the problem
        /// complete. It does not rebuild cTrigTxt, so later calls still see the terms as they were
        /// before this pass.
        /// </summary>
        public StepHolder sumDiff()
        {
            StepHolder steps = new StepHolder();

            StepHolder sStepsExpr = null;


            string sNewStr = "";
            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
            {
                sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, false, false, false).SumDiff ();

                steps.startPoly = sNewStr;
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);

                if (sStepsExpr.last != "")
                {
                    // Terms that SumDiff leaves unchanged are copied as they are, so the prefix
                    // always holds every term processed so far.
                    sNewStr += sStepsExpr.last;
                }
                else
                {
                    sNewStr += sexpr.str;
                }
                steps.merge(sStepsExpr);

                if (steps.problemComplete)
                {
                    return steps;
                }
            }

            return steps;
        }
        /// <summary>
        /// Same per-term walk as sumDiff, using HalfAngle instead; cTrigTxt is likewise left
        /// unchanged.
        /// </summary>
        public StepHolder halfAngle()
        {
            StepHolder steps = new StepHolder();

            StepHolder sStepsExpr = null;

            string sNewStr = "";
            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
            {
                sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, false, false, false).HalfAngle();


                steps.startPoly = sNewStr;
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);

                if (sStepsExpr.last != "")
                {
                    sNewStr += sStepsExpr.last;
                }
                else
                {
                    sNewStr += sexpr.str;
                }
                steps.merge(sStepsExpr);

                if (steps.problemComplete)
                {
                    return steps;
                }
            }

            return steps;
        }

        /// <summary>
        /// Simplifies the expression as a polynomial with its subexpressions swapped out for
        /// placeholders. It then restores them in every step and rebuilds cTrigTxt from the result.
        /// Only the simplification steps are returned.
        /// </summary>
        public StepHolder trigToRect()
        {
            StepHolder steps = new StepHolder();

            string sRealStr = "";
            string sImgStr = "";

            string sNewStr_TTR = "";
            int iRealTerms_TTR = 0;
            int iImagTerms_TTR = 0;

            StepReplacer replacer = new StepReplacer();
            sNewStr_TTR = replacer.replaceOutExpr(cTrigTxt);

            steps.merge(new PolyOper(sNewStr_TTR, probInfo).simplify(false));

            foreach (string sVarTemp in replacer.used)
            {
                steps.replaceVarWithValue(sVarTemp, replacer.get_val(sVarTemp));

            }

            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
            {
                if (sexpr.hasImag())
                {
                    sImgStr += sexpr.getExprExceptVar("i");
                    iImagTerms_TTR++;
                }
                else
                {
                    sRealStr += sexpr.str;
                    iRealTerms_TTR++;
                }
            }

            return steps;

        }

        

        /// <summary>
        /// Decides whether newStr should replace original. Both strings are rewritten with
        /// StepReplacer, and occurrences of their placeholders are counted as a size measure. The
        /// new form is rejected if it is identical, has more placeholder occurrences, or is
        /// polynomially equivalent after replacement. Otherwise, removing every fraction wins,
        /// adding exponents to an exponent-free original while fractions remain loses, and any
        /// other change is accepted.
        /// </summary>
        public bool checkSimpler(string original, string newStr)
        {
            TrigPolyStr cTrigOrig = new TrigPolyStr(original);
            TrigPolyStr cTrigNew  = new TrigPolyStr(newStr);

            int orignumberCount = 0;
            int newnumberCount = 0;

            string sOutNewStr = null;
            string sOutOriginalStr = null;

            
            StepReplacer replacer = new StepReplacer();
            StepReplacer replacer1 = new StepReplacer();
            // Each string gets its own replacer for the count. If the original yields 2
            // placeholder occurrences and the new string 3, newnumberCount 3 exceeds
            // orignumberCount 2 and the method returns false.
            sOutNewStr = replacer1.replaceOutExpr(cTrigNew);
            sOutOriginalStr = replacer.replaceOutExpr(cTrigOrig);
            
            foreach (string s in replacer1.used)
            {
                newnumberCount += (new ExprStr(sOutNewStr)).charCount(s);
            }

            foreach (string s in replacer.used)
            {
                orignumberCount += (new ExprStr(sOutOriginalStr)).charCount(s);
            }

            string args1;
            string args2;

            // One replacer rewrites both strings for the equivalence test, so both polynomials are
            // built from placeholders of the same replacer.
            StepReplacer r = new StepReplacer();

            args1 = r.replaceOutExpr(new PolyStr(newStr));
            args2 = r.replaceOutExpr(new PolyStr(original));

            if (original == newStr || newnumberCount > orignumberCount || (new PolyStr(args1).get_isEquivalentTo(new PolyStr(args2))) )
            {
                return false;
            }

            //make sure fraction is gone
            if (cTrigOrig.hasFraction && !cTrigNew.hasFraction)
            {
                // Getting rid of every fraction counts as simpler on its own.
                return true;
            }

            //are there any unnecessary exponents?
            //if there are exponents and the new expression has fractions then the orginal is simpler

            if (!cTrigOrig.hasExponent() && cTrigNew.hasExponent() && cTrigNew.hasFraction)
            {
                // An exponent-free original is kept over a new form that adds exponents and still
                // has a fraction.
                return false;
            }

            return true;
        }
		
		
        #endregion
        
        #region General Trig Voids

        /// <summary>
        /// Runs TrigExprOper.CheckForPhythag on each term, building the rewritten expression term
        /// by term, and rebuilds cTrigTxt from the last step when one was produced. A term that
        /// marks the problem complete ends the walk early, before cTrigTxt is updated.
        /// </summary>
        public StepHolder checkForPhythag()
        {
            StepHolder steps = new StepHolder();

            string sNewStr = "";
            StepHolder sStepsExpr = null;
            ArrayList cActionList = new ArrayList();

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
            {
                sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, false, _noDoubleTriple, false).CheckForPhythag ();

                steps.startPoly = sNewStr;
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);
                if (sStepsExpr.last != "")
                {
                    sNewStr += sStepsExpr.last;
                }
                else
                {
                    sNewStr += sexpr.str;
                }
                steps.merge(sStepsExpr);

                if (steps.problemComplete)
                {
                    return steps;
                }
            }

            if (steps.last != "")
			{
				cTrigTxt = new TrigPolyStr(steps.last);
			}

            return steps;
        }
        /// <summary>
        /// Tries TrigExprOper.SubInPhy on terms whose numerator has a trig factor and, when type is
        /// nonempty, no factor of that type. It returns right after the first term that yields a
        /// step, so at most one substitution is made per call. cTrigTxt is not updated, and the
        /// accumulated prefix only feeds startPoly.
        /// </summary>
        public StepHolder subInPythag(string type)
        {
            StepHolder steps = new StepHolder();

            string sNewStr = "";
            StepHolder sStepsExpr = null;

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
            {
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);
                steps.startPoly = sNewStr;
                if (sexpr.numerator .hasTrigFactor ())
                {
                    if ((type == "") || ( !sexpr.numerator.hasTrigFactor (type) ))
                    {
                        sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, false, false, false).SubInPhy();

                        if (sStepsExpr.last != "")
                        {
                            steps.merge(sStepsExpr);
                            return steps; 
                        }
                        else
                        {
                            sNewStr += sexpr.str;
                        }
                    }
                    else
                    {
                        sNewStr += sexpr.str;   
                    }
                    
                }
                else
                {
                    sNewStr += sexpr.str;
                }
            }

            return steps;
        }
        #endregion

        #region polynominal voids
        /// <summary>
        /// Factors a multi-term expression that has no fraction and no variable in an exponent.
        /// Terms are simplified first, subexpressions are replaced by placeholders, PolyOper
        /// factors the result and the placeholders are restored. The factoring is kept only when
        /// TrigFactorOper can then simplify a single-term product into something other than the
        /// current expression. In that case both step sets are merged and cTrigTxt is rebuilt;
        /// otherwise nothing is merged.
        /// </summary>
        public StepHolder factorPoly(bool noSinCos)
        {
            StepHolder steps = new StepHolder();

			string cTrigForm = null;
			StepHolder sStepsTF = new StepHolder();
			StepReplacer replacerTF = new StepReplacer(false, true);
            string cCheckForTrig = null;
            StepHolder sStepsFactorTemp = null;
			
            if ((cTrigTxt.numberOfTerms > 1) && (!cTrigTxt.hasFraction) && (!cTrigTxt.hasVarInExp ()))
			{
				// If simplifying gave no last step, the current text is factored instead.
				sStepsTF.merge(simplifyExpressions(noSinCos));
				if (sStepsTF.last != "")
				{
					cTrigForm = replacerTF.replaceOutExpr(new CompoundPolyStr(sStepsTF.last));
				}
				else
				{
					cTrigForm = replacerTF.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str));
				}
				
				sStepsTF.merge(new PolyOper (cTrigForm, probInfo, false, false, false, false, false, true, false, false, true, false, false, false, false).factor(false));
				
				foreach (string sVarTemp in replacerTF.used)
				{
                    sStepsTF.replaceVarWithValue(sVarTemp, replacerTF.get_val(sVarTemp));
				}
                CompoundFactorStr cFactor = new CompoundFactorStr(sStepsTF.last);
				// A factored form qualifies only if its front term reports hasTrigSubVars or it
				// splits into more than one factor; a result written as two factors qualifies
				// through FactorCount alone.
				if (sStepsTF.last != "" && (cFactor.frontTerm.hasTrigSubVars() || cFactor.FactorCount > 1) )
                {
                    // use trig factor oper
                    cCheckForTrig = sStepsTF.last;

                    // TrigFactorOper is tried only when the factored result is a single term, that
                    // is, a product.
                    if ((new PolyStr(cCheckForTrig)).numberOfTerms == 1)
                    {
                        sStepsFactorTemp = new TrigFactorOper(cCheckForTrig, probInfo, true, _noDoubleTriple).simplify();
                        PolyStr temp = new FactorStr(sStepsFactorTemp.last).insideParen;
                        // Both sides of & are evaluated. The steps are kept only when
                        // TrigFactorOper produced a result whose parenthesized inside differs from
                        // the current expression string.
                        if ((sStepsFactorTemp.last != "") & (temp.str != cTrigTxt.str))
                        {
                            steps.merge(sStepsTF);
                            steps.merge(sStepsFactorTemp);
                            cTrigTxt = new TrigPolyStr(steps.last);
                        }
                    }
                }
			}
			
			return steps;
		}		

        /// <summary>
        /// Runs one polynomial simplification round: optional conversion to sine and cosine,
        /// term-level Pythagorean checks, double angles when enabled, moving powers inside, and
        /// removing nested trig. If a variable is present, a placeholder-based PolyOper
        /// simplification follows, and per-term simplification comes last. cTrigTxt is rebuilt
        /// after each stage that produced a step, and the round returns early once a checked stage
        /// marks the problem complete.
        /// </summary>
        public StepHolder simplifyPoly (bool noSinCos)
        {
            StepHolder steps = new StepHolder();
            StepReplacer replacer = new StepReplacer(false, true);

            if (!noSinCos)
            {
                steps.merge(convertToSinCos());
            }
            steps.merge(checkForPhythag());


            // Both operands of & are evaluated. doubleAngles runs only with _noDoubleTriple true
            // and outside calculus problems.
            if (_noDoubleTriple & !probInfo.pName.isCalculus)
            {
                steps.merge(doubleAngles());

            }
            steps.merge(movePowerIn(noSinCos));
            if (steps.problemComplete)
            {
                return steps;
            }

            steps.merge(removeNestedTrig());

            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }
            
            if (cTrigTxt.hasVariable())
            {
                // Trig parts are replaced by placeholders so PolyOper can treat them as ordinary
                // variables. A changed result is merged and then simplified a second time with the
                // same options.
                StepHolder sStepsSolvPoly = new PolyOper(replacer.replaceOutExpr(new CompoundPolyStr(cTrigTxt.str)), probInfo, false, false, false, false, _divideIt, true, false, false, true, false, false, false, false).simplify(false);
                if (sStepsSolvPoly.last != "" & sStepsSolvPoly.last != cTrigTxt.str)
                {
                    steps.merge(sStepsSolvPoly);
                    steps.merge(new PolyOper ( steps.last , probInfo, false, false, false, false, _divideIt, true, false, false, true, false, false, false, false).simplify(false));

                }

                // Placeholders are restored in all steps before cTrigTxt is rebuilt, so the
                // rebuilt field holds the trig terms again.
                foreach (string sVarTemp in replacer.used)
                {
                    steps.replaceVarWithValue(sVarTemp, replacer.get_val(sVarTemp));
                }

                if (steps.last != "")
                {
                    cTrigTxt = new TrigPolyStr(steps.last);
                }

                if (steps.problemComplete)
                {
                    return steps;
                }
            }
            // simplifyExpressions does not store its final string, so cTrigTxt is rebuilt from the
            // last step here.
            steps.merge(simplifyExpressions(noSinCos));

            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }

            return steps;
        }

        /// <summary>
        /// Rewrites nested trig functions term by term through TrigTermOper.nestedTrigFunction.
        /// Unlike the other walks, startPoly itself accumulates the processed prefix, and endPoly
        /// is set only while a term's steps are merged and then cleared. cTrigTxt is not updated
        /// here; simplifyPoly does that afterwards.
        /// </summary>
        private StepHolder removeNestedTrig()
        {
            StepHolder steps = new StepHolder();

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
            {
                if (sexpr.hasTrig)
                {
                    StepHolder sStepsTrig = new TrigTermOper(sexpr.str, probInfo, false, false).nestedTrigFunction();

                    if (sStepsTrig.last != "")
                    {
                        steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);
                        steps.merge(sStepsTrig);
                        steps.endPoly = "";
                        steps.startPoly += sStepsTrig.last;
                    }
                    else
                    {
                        steps.startPoly += sexpr.str;
                    }
                }
                else
                {
                    steps.startPoly += sexpr.str;
                }
            }

            return steps;
        }

        /// <summary>
        /// Per-term TrigExprOper.MovePowerIn with noSinCos forwarded. Unchanged terms are copied
        /// into the prefix, and cTrigTxt is rebuilt unless a term marks the problem complete first.
        /// </summary>
        private StepHolder movePowerIn(bool noSinCos)
        {
            StepHolder steps = new StepHolder();
            string sNewStr = "";

            StepHolder sStepsExpr = null;

            ArrayList cActionList = new ArrayList();

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
            {
                sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, noSinCos, false, false).MovePowerIn();

                steps.startPoly = sNewStr;
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);
                if (sStepsExpr.last != "")
                {
                    sNewStr += sStepsExpr.last;
                }
                else
                {
                    sNewStr += sexpr.str;
                }
                steps.merge(sStepsExpr);

                if (steps.problemComplete)
                {
                    return steps;
                }
            }

            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }
            return steps;
        }

        /// <summary>
        /// Simplifies each term on its own: terms with trig go to TrigExprOper.simplify with the
        /// instance's double-angle and minimize flags, and the others go to ExprOper.
        /// checkForPhythag runs first and may already rebuild cTrigTxt, so the loop walks the
        /// updated terms. The final string is not stored; callers do that.
        /// </summary>
        public StepHolder simplifyExpressions(bool noSinCos)
        {
            StepHolder steps = new StepHolder();

            string sNewStr = "";
            StepHolder sStepsExpr = null;

            ArrayList cActionList = new ArrayList();
            steps.merge(checkForPhythag());

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
            {
                if (sexpr.hasTrig)
                {
                    sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, noSinCos, _noDoubleTriple, _noMinimize).simplify();
                }
                else
                {
                    sStepsExpr = new ExprOper(sexpr.str, probInfo).simplify();
                }

                steps.startPoly = sNewStr;
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);
                // A null result or an empty last step leaves the original term in the prefix.
                if (sStepsExpr != null && sStepsExpr.last != "")
                {
                    sNewStr += sStepsExpr.last;
                }
                else
                {
                    sNewStr += sexpr.str;
                }
                steps.merge(sStepsExpr);

                if (steps.problemComplete)
                {
                    return steps;
                }
            }

            return steps;
        }
        #endregion

        #region converst to trig functions
        /// <summary>
        /// Per-term conversion to sine and cosine through TrigExprOper.ConvertToSinCos. cTrigTxt is
        /// rebuilt from the joined result unless the walk stops on a completed problem.
        /// </summary>
        public StepHolder convertToSinCos()
        {
            StepHolder steps = new StepHolder();
			
            string sNewStr = "";
            StepHolder sStepsExpr = null;
			ArrayList cActionList = new ArrayList();


			
			foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
			{
				sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, false, false, false).ConvertToSinCos ();
				
				steps.startPoly = sNewStr;
				steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);
				if (sStepsExpr.last != "")
				{
					sNewStr += sStepsExpr.last;
				}
				else
				{
					sNewStr += sexpr.str;
				}
				steps.merge(sStepsExpr);
				
				if (steps.problemComplete)
				{
					return steps;
				}
			}

			
			
			
			
			if (steps.last != "")
			{
				cTrigTxt = new TrigPolyStr(steps.last);
			}
			return steps;
		}

        /// <summary>
        /// Same walk as convertToSinCos, calling ConvertToTanCotNew on each term.
        /// </summary>
        public StepHolder convertToTanCot()
        {
            StepHolder steps = new StepHolder();

            string sNewStr = "";
            StepHolder sStepsExpr = null;
            ArrayList cActionList = new ArrayList();



            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
            {
                sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, false, false, false).ConvertToTanCotNew();

                steps.startPoly = sNewStr;
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);
                if (sStepsExpr.last != "")
                {
                    sNewStr += sStepsExpr.last;
                }
                else
                {
                    sNewStr += sexpr.str;
                }
                steps.merge(sStepsExpr);

                if (steps.problemComplete)
                {
                    return steps;
                }
            }




            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }
            return steps;
        }
        #endregion converst to trig functions
        
        #region Double Angles phyIndentities
        /// <summary>
        /// Applies phyIndentitiesOnce until a pass makes no change. Then, when _noDoubleTriple is
        /// set and the problem is not calculus, it repeats doubleAngles the same way. Each inner
        /// call rewrites at most one identity and updates cTrigTxt, so repeating catches an
        /// identity uncovered by an earlier rewrite.
        /// </summary>
        public StepHolder phyIndentities()
        {
            StepHolder steps = new StepHolder();

            int iLoop = 0;

            // The loop continues while merge returns true for the latest pass. Past ten passes,
            // adding to a null list throws NullReferenceException, which ends a loop whose
            // rewrites keep reporting change.
            do{
                iLoop ++;
                if (iLoop > 10)
                {
                    ArrayList cStack = null;
                    cStack.Add(0);
                }
            } while (steps.merge(phyIndentitiesOnce()));

            iLoop = 0;
            // The same ten-pass limit guards the double-angle loop.
            if (_noDoubleTriple && !probInfo.pName .isCalculus)
            {
                do
                {
                    iLoop++;
                    if (iLoop > 10)
                    {
                        ArrayList cStack = null;
                        cStack.Add(0);
                    }
                } while (steps.merge(doubleAngles()));
            }
            
            return steps;
        }

        /// <summary>
        /// Finds one Pythagorean identity across the top-level terms and rewrites it. A scan
        /// records the id of the first squared sin, cos, tan, sec, csc and cot term, and of a +1 or
        /// -1 constant. The first matching branch below then builds the replacement, followed by
        /// all unused terms in their original order. At most one rewrite is made per call, and
        /// cTrigTxt is rebuilt when it happens.
        /// </summary>
        public StepHolder phyIndentitiesOnce ()
        {


            StepHolder steps = new StepHolder();
            TrigTermStr cTerm_PI = null;

            string cNewStr_PI = "";
            string cExplain_PI = null;

            
            string cIn_PI = "";
            
            //make this count
            int iSin_PI = -1;
            int iCos_PI = -1;
            int iTan_PI = -1;
            
            int iPhySide = -1;
            
            bool bNegSin = false; 
            bool bNegCos = false;
            bool bNegTan = false; 
            
            string sPrevFactor_PI = "";
            //new phythag
            int iSec_PI = -1;
            bool bNegSec = false;
            int iCsc_PI = -1;
            bool bNegCsc = false;
            int iCot_PI = -1;
            bool bNegCot = false;

            int iNegOnePhySide = -1;

            
            
            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
            {
                // Terms joined by multiplication are skipped. Only terms with exactly one trig
                // factor in the numerator and none in the denominator qualify.
                if (sexpr.hasTrig && (sexpr.oper != "*"))
                {
                    //If this is not a factor
                    if ((sexpr.numerator.trigTermCount() == 1) && (sexpr.denominator.trigTermCount() == 0))
                    {
                        //The problem is of the form asin^2^(B) + bcos^2^(B) - 1 == 0
                        //                       or asin^2^(B) + bcos^2^(B) - 1 <= 0
                        //                       or asin^2^(B) + bcos^2^(B) - 1 >= 0

                        cTerm_PI = new TrigTermStr(sexpr.numerator.str);
                        bool bRes = false;
                        // Once a squared term has been recorded, later squared terms must share
                        // its front coefficient string. After 3sin^2(x), a 3cos^2(x) term is
                        // recorded but a 2cos^2(x) term is ignored.
                        if (sPrevFactor_PI != "" && (cTerm_PI.frontExpr.str != sPrevFactor_PI))
                        {
                            bRes = true; 
                        }

                        if (!bRes)
                        {
                            // Only the first term of each kind is recorded. cIn_PI is overwritten
                            // by every recorded term, so it holds the argument of the last one,
                            // and arguments are compared only where compareTerms is called.
                            if (cTerm_PI.isSin() && cTerm_PI.power.isSquared() && (iSin_PI < 0))
                            {
                                iSin_PI = sexpr.id;
                                cIn_PI = cTerm_PI.insideWithParen();
                                sPrevFactor_PI = cTerm_PI.frontExpr.str;
                                if (sexpr.isNegative) bNegSin = true;
                            }
                            else if (cTerm_PI.isCos() && cTerm_PI.power.isSquared() && (iCos_PI < 0))
                            {
                                cIn_PI = cTerm_PI.insideWithParen();
                                iCos_PI = sexpr.id;
                                sPrevFactor_PI = cTerm_PI.frontExpr.str;
                                if (sexpr.isNegative) bNegCos = true;

                            }
                            else if (cTerm_PI.isTan() && cTerm_PI.power.isSquared() && (iTan_PI < 0))
                            {
                                cIn_PI = cTerm_PI.insideWithParen();
                                iTan_PI = sexpr.id;
                                sPrevFactor_PI = cTerm_PI.frontExpr.str;
                                if (sexpr.isNegative) bNegTan = true;
                            }
                            //new phy identities!!!
                            else if (cTerm_PI.isSec() && cTerm_PI.power.isSquared() && (iSec_PI < 0))
                            {
                                cIn_PI = cTerm_PI.insideWithParen();
                                iSec_PI = sexpr.id;
                                sPrevFactor_PI = cTerm_PI.frontExpr.str;
                                if (sexpr.isNegative) bNegSec = true;
                            }
                            else if (cTerm_PI.isCsc() && cTerm_PI.power.isSquared() && (iCsc_PI < 0))
                            {
                                cIn_PI = cTerm_PI.insideWithParen();
                                iCsc_PI = sexpr.id;
                                sPrevFactor_PI = cTerm_PI.frontExpr.str;
                                if (sexpr.isNegative) bNegCsc = true;
                            }
                            else if (cTerm_PI.isCot() && cTerm_PI.power.isSquared() && (iCot_PI < 0))
                            {
                                cIn_PI = cTerm_PI.insideWithParen();
                                iCot_PI = sexpr.id;
                                sPrevFactor_PI = cTerm_PI.frontExpr.str;
                                if (sexpr.isNegative) bNegCot = true;
                            }

                        }
                    }
                    //End of if not factor
                }
                else if (sexpr.isOne())
                {
                    // A constant is usable only while no coefficient has been recorded or the
                    // recorded one is 1; the branches below also check the trig term's own
                    // coefficient.
                    if ((sPrevFactor_PI == "") || (new ExprStr(sPrevFactor_PI).isOne ()))
                    {
                        iPhySide = sexpr.id;
                    }
                }
                else if (sexpr.isNegOne())
                {
                    if ((sPrevFactor_PI == "") || (new ExprStr (sPrevFactor_PI).isOne ()))
                    {
                        iNegOnePhySide = sexpr.id;
                    }
                }

            }
            
            cNewStr_PI = null;
            cIn_PI = new ExprStr(cIn_PI).replaceFrontPlus();
            
            // sin^2 plus cos^2 with equal absolute coefficients, equivalent arguments and the same
            // sign collapses to a constant. Unit coefficients give +1 or -1, and any other
            // coefficient gives the sine term's coefficient string, so 3sin^2(x)+3cos^2(x) gives
            // the coefficient of the sine term.
            if (compareTerms(iSin_PI, iCos_PI) && (iSin_PI >= 0) && (iCos_PI >= 0)
                && ((!bNegSin && !bNegCos) || (bNegSin && bNegCos)))
            {
                string cNum = null;



                if (cTrigTxt.getExpr(iSin_PI).frontExpr.isOne() || cTrigTxt.getExpr(iSin_PI).frontExpr.isNegOne())
                {
                    if (bNegSin)
                    {
                        cNum = "-1";
                    }
                    else
                    {
                        cNum = "+1";
                    }
                }
                else 
                    cNum = cTrigTxt.getExpr(iSin_PI).frontExpr.str;

                cNewStr_PI = cNum;
                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                {
                    if (sexpr.id != iSin_PI && (sexpr.id != iCos_PI))
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                if (bNegSin)
                {
                    cExplain_PI = "Replace #-sin^2^" + cIn_PI + "-cos^2^" + cIn_PI + "# with #" + cNum + "# using the identity #sin^2^(x)+cos^2^(x)=1#.";
                }
                else
                {
                    cExplain_PI = "Replace #sin^2^" + cIn_PI + "+cos^2^" + cIn_PI + "# with #" + cNum + "# using the identity #sin^2^(x)+cos^2^(x)=1#.";
                }
                steps.add(cNewStr_PI, cExplain_PI);
            }
            else if (((iSin_PI >= 0) && (iPhySide >= 0)) && bNegSin)
            {
                // 1 - sin^2(x) becomes +cos^2(x). If the sine coefficient is not exactly -1,
                // nothing is rewritten this call, because the chain has already chosen this
                // branch.
                if (cTrigTxt.getExpr(iSin_PI).frontExpr.isNegOne() )
                {
                    cNewStr_PI = "+@cos^+2^" + cIn_PI + "&";
                    foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                    {
                        if (sexpr.id != iSin_PI && sexpr.id != iPhySide)
                        {
                            cNewStr_PI += sexpr.str;
                        }
                    }
                    cExplain_PI = "Replace #1-sin^2^" + cIn_PI + "# with #cos^2^" + cIn_PI + "# using the identity #sin^2^x+cos^2^(x)=1#.";
                    steps.add(cNewStr_PI, cExplain_PI);
                }
                    
            }
            else if ((iSin_PI >= 0 && iNegOnePhySide >= 0) && !bNegSin)
            {
                // sin^2(x) - 1 becomes -cos^2(x) when the sine coefficient is 1. Otherwise no
                // later branch is tried.
                if (cTrigTxt.getExpr(iSin_PI).frontExpr.isOne())
                {
                    cNewStr_PI = "-@cos^+2^" + cIn_PI + "&";
                    foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                    {
                        if (sexpr.id != iSin_PI && sexpr.id != iNegOnePhySide)
                        {
                            cNewStr_PI += sexpr.str;
                        }
                    }
                    cExplain_PI = "Replace #sin^2^(x)-1" + cIn_PI + "# with #-cos^2^(x)" + cIn_PI + "# using the identity #sin^2^x+cos^2^(x)=1#.";
                    steps.add(cNewStr_PI, cExplain_PI);
                }
            }

            else if (((iCos_PI >= 0) && (iPhySide >= 0)) && bNegCos )
            {
                // 1 - cos^2(x) becomes +sin^2(x) when the cosine coefficient is -1.
                if (cTrigTxt.getExpr(iCos_PI).frontExpr.isNegOne ())
                {
                    cNewStr_PI = "+@sin^+2^" + cIn_PI + "&";
                    foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                    {
                        if (sexpr.id != iCos_PI && sexpr.id != iPhySide)
                        {
                            cNewStr_PI += sexpr.str;
                        }
                    }
                    cExplain_PI = "Replace #1-cos^2^" + cIn_PI + "# with #sin^2^" + cIn_PI + "# using the identity #sin^2^(x)+cos^2^(x)=1#.";
                    steps.add(cNewStr_PI, cExplain_PI);
                }
            }
            else if ((iCos_PI >= 0 && iNegOnePhySide >= 0) && (!bNegCos) && cTrigTxt.getExpr(iCos_PI).frontExpr.isOne())
            {
                // cos^2(x) - 1 becomes -sin^2(x). The unit check is part of the condition, so a
                // non-unit cosine falls through to the tangent and secant branches.
                cNewStr_PI = "-@sin^+2^" + cIn_PI + "&";
                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                {
                    if (sexpr.id != iCos_PI && sexpr.id != iNegOnePhySide)
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                cExplain_PI = "Replace #cos^2^(x)-1" + cIn_PI + "# with #-sin^2^(x)" + cIn_PI + "# using the identity #sin^2^(x)+cos^2^(x)=1#.";
                steps.add(cNewStr_PI, cExplain_PI);
            }

            //new phy version
            else if (((iTan_PI >= 0) && (iPhySide >= 0)) && !bNegTan)
            {
                // 1 + tan^2(x) becomes +sec^2(x) when the tangent coefficient is 1. Otherwise no
                // branch after this one is tried.
                if (cTrigTxt.getExpr(iTan_PI).frontExpr.isOne())
                {
                    cNewStr_PI = "+@sec^+2^" + cIn_PI + "&";
                    foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
                    {
                        if (sexpr.id != iTan_PI && sexpr.id != iPhySide)
                        {
                            cNewStr_PI += sexpr.str;
                        }
                    }
                    cExplain_PI = "Replace #1+tan^+2^" + cIn_PI + "# with #sec^2^" + cIn_PI + "# using the identity #sec^2^(x)=1+tan^+2^(x)#.";
                    steps.add(cNewStr_PI, cExplain_PI);
                }

            }
            else if (((iSec_PI >= 0 && iNegOnePhySide >= 0)) && !bNegSec)
            {
                // sec^2 minus a constant becomes tan^2 when the secant coefficient equals the
                // constant's absolute value; 2sec^2(x)-2 gives 2tan^2(x). A fractional coefficient
                // has its denominator appended after the term.
                if (cTrigTxt.getExpr(iSec_PI).frontExpr.get_isEquivalentTo(new ExprStr(cTrigTxt.getExpr(iNegOnePhySide).frontExpr.abs())))
                {
                    if (cTrigTxt.getExpr(iSec_PI).frontExpr.isOne())
                    {
                        cNewStr_PI = "+@tan^+2^" + cIn_PI + "&";
                    }
                    else
                    {
                        cNewStr_PI = cTrigTxt.getExpr(iSec_PI).frontExpr.numerator.str + "@tan^+2^" + cIn_PI + "&";
                        if (cTrigTxt.getExpr(iSec_PI).frontExpr.IsFraction)
                        {
                            cNewStr_PI = cNewStr_PI + "/" + cTrigTxt.getExpr(iSec_PI).frontExpr.denominator.str;
                        }
                    }
                    foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                    {
                        if (sexpr.id != iSec_PI && (sexpr.id != iNegOnePhySide))
                        {
                            cNewStr_PI += sexpr.str;
                        }
                    }
                    cExplain_PI = "Replace #sec^+2^" + cIn_PI + "-1# with #tan^2^" + cIn_PI + "# using the identity #sec^2^(x)=1+tan^+2^(x)#.";
                    steps.add(cNewStr_PI, cExplain_PI);
                }
            }
            else if ((compareTerms(iTan_PI, iSec_PI)) && (iTan_PI >= 0) && (iSec_PI >= 0) 
                && (bNegTan ^ bNegSec))
            {
                // tan^2 and sec^2 with matching coefficients and opposite signs reduce to -1 when
                // the secant is the negative one and to +1 otherwise.
                if (bNegSec)
                {
                    cNewStr_PI = "-1";
                    cExplain_PI = "Replace #tan^2^" + cIn_PI + "-sec^2^" + cIn_PI + "# with #-1# using the identity #sec^2^(x)=1+tan^2^(x)#."; 
                }
                else
                {
                    cNewStr_PI = "+1";
                    cExplain_PI = "Replace #sec^2^" + cIn_PI + "-tan^2^" + cIn_PI + "# with #1# using the identity #sec^2^(x)=1+tan^2^(x)#.";
                }

                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                {
                    if (sexpr.id != iSec_PI && (sexpr.id != iTan_PI))
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                steps.add(cNewStr_PI, cExplain_PI);
            }


            //Cot stuff
            else if (((iCsc_PI >= 0 && iNegOnePhySide >= 0)) && !bNegCsc && cTrigTxt.getExpr(iCsc_PI).frontExpr.isOne())
            {
                // csc^2(x) - 1 becomes +cot^2(x) when the cosecant coefficient is 1.
                cNewStr_PI = "+@cot^+2^" + cIn_PI + "&";

                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                {
                    if (sexpr.id != iCsc_PI && (sexpr.id != iNegOnePhySide))
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                cExplain_PI = "Replace #csc^+2^" + cIn_PI + "-1# with #cot^2^" + cIn_PI + "# using the identity #csc^2^(x)=1+cot^+2^(x)#.";
                steps.add(cNewStr_PI, cExplain_PI);
            }


            else if (((iCot_PI >= 0) && (iPhySide >= 0)) && !bNegCot)
            {
                // 1 + cot^2(x) becomes +csc^2(x).
                cNewStr_PI = "+@csc^+2^" + cIn_PI + "&";

                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
                {
                    if (sexpr.id != iCot_PI && (sexpr.id != iPhySide))
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                cExplain_PI = "Replace #1+cot^+2^" + cIn_PI + "# with #csc^2^" + cIn_PI + "# using the identity #csc^2^(x)=1+cot^+2^(x)#.";
                steps.add(cNewStr_PI, cExplain_PI);

            }
            else if ((compareTerms(iCsc_PI, iCot_PI)) && (iCot_PI >= 0) && (iCsc_PI >= 0)
                && (bNegCot ^ bNegCsc))
            {
                // cot^2 and csc^2 with matching coefficients and opposite signs reduce to -1 when
                // the cosecant is negative and to +1 otherwise.
                if (bNegCsc)
                {
                    cNewStr_PI = "-1";
                    cExplain_PI = "Replace #cot^2^" + cIn_PI + "-csc^2^" + cIn_PI + "# with #-1# using the identity #csc^2^(x)=1+cot^2^(x)#.";
                }
                else
                {
                    cNewStr_PI = "+1";
                    cExplain_PI = "Replace #csc^2^" + cIn_PI + "-cot^2^" + cIn_PI + "# with #1# using the identity #csc^2^(x)=1+cot^2^(x)#.";
                }

                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                {
                    if (sexpr.id != iCsc_PI && (sexpr.id != iCot_PI))
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                steps.add(cNewStr_PI, cExplain_PI);
            }

            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }

            return steps;

        }

        /// <summary>
        /// Finds one double-angle pattern among the top-level terms and rewrites it. A 2sin·cos
        /// product becomes sin of twice the argument, and sin^2 and cos^2 of opposite signs become
        /// a signed cos of twice the argument, besides the -2sin^2 plus 1 case noted below. It does
        /// nothing once probInfo.replacedDoubleAngle is set, and it marks
        /// probInfo.insertedDoubleAngle after a rewrite.
        /// </summary>
        public StepHolder doubleAngles()
        {
            StepHolder steps = new StepHolder();
            TrigTermStr cTerm_PI = null;

            string cNewStr_PI = "";
            string cExplain_PI = null;

            //make this count
            int iSin_PI = -1;
            int iCos_PI = -1;
            int iTan_PI = -1;

            int iPhySide_PI = -1;

            bool bNegSin_PI = false;
            bool bNegCos_PI = false;

            string cIn_PI = "";
            int iTwoSin_PI = -1;

            //new for dubs
            int iSec_PI = -1;
            int iCsc_PI = -1;
            int iCot_PI = -1;

            if (probInfo.replacedDoubleAngle)
            {
                return steps;
            }
            //test for double angles
            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
            {
                // The scan mirrors phyIndentitiesOnce without the shared-coefficient check. A term
                // with two trig factors is a 2sin·cos candidate when it has both sine and cosine
                // and its front term is 2 without sign, and a later candidate replaces an earlier
                // one.
                if (sexpr.hasTrig && (sexpr.oper != "*"))
                {
                    if (sexpr.numerator.trigTermCount() == 2 && sexpr.denominator.trigTermCount() == 0)
                    {
                        if (sexpr.numerator.hasSin() && sexpr.numerator.hasCos() && (sexpr.numerator.frontTerm.absNoSign() == "2"))
                        {
                            iTwoSin_PI = sexpr.id;
                            cTerm_PI = new TrigTermStr(sexpr.numerator.getFactor(0).str);
                            cIn_PI = cTerm_PI.insideWithParen();
                        }
                    }
                    else if (sexpr.numerator.trigTermCount() == 1 && sexpr.denominator.trigTermCount() == 0)
                    {
                        cTerm_PI = new TrigTermStr(sexpr.numerator.str);
                        if (cTerm_PI.isSin() && cTerm_PI.power.isSquared() && (iSin_PI < 0))
                        {
                            iSin_PI = sexpr.id;
                            cIn_PI = cTerm_PI.insideWithParen();
                            if (sexpr.isNegative) bNegSin_PI = true;
                        }
                        else if (cTerm_PI.isCos() && cTerm_PI.power.isSquared() && (iCos_PI < 0))
                        {
                            cIn_PI = cTerm_PI.insideWithParen();
                            iCos_PI = sexpr.id;
                            if (sexpr.isNegative) bNegCos_PI = true;
                            
                        }
                        else if (cTerm_PI.isTan() && cTerm_PI.power.isSquared() && (iTan_PI < 0))
                        {
                            cIn_PI = cTerm_PI.insideWithParen();
                            iTan_PI = sexpr.id;
                        }

                        //new 
                        else if (cTerm_PI.isSec() && cTerm_PI.power.isSquared() && (iSec_PI < 0))
                        {
                            cIn_PI = cTerm_PI.insideWithParen();
                            iSec_PI = sexpr.id;
                        }
                        else if (cTerm_PI.isCsc() && cTerm_PI.power.isSquared() && (iCsc_PI < 0))
                        {
                            cIn_PI = cTerm_PI.insideWithParen();
                            iCsc_PI = sexpr.id;
                        }
                        else if (cTerm_PI.isCot() && cTerm_PI.power.isSquared() && (iCot_PI < 0))
                        {
                            cIn_PI = cTerm_PI.insideWithParen();
                            iCot_PI = sexpr.id;
                        }
                    }
                }
                else if (sexpr.isOne())
                {
                    // Any term equal to 1 is recorded, and the last one wins.
                    iPhySide_PI = sexpr.id;

                }

            }


            string cNum = null;
            cIn_PI = new ExprStr(cIn_PI).replaceFrontPlus();

            // This branch fires on a sin^2^ term with coefficient -2 plus a +1 term. The
            // explanation names 1-2sin^2^.
            if (((iSin_PI >= 0) && (iPhySide_PI >= 0)) && cTrigTxt.getExpr(iSin_PI).frontExpr.get_isEquivalentTo(new ExprStr("-2")))
            {
                // The doubled argument is PolyOper's simplification of +2 times the argument, so
                // an argument (x) yields its simplified form of 2x.
                string cDoIt = new PolyOper("+2*" + cIn_PI, probInfo).simplify(false).last;
                string TrigFooy = null;

                TrigFooy = "+@cos(" + cDoIt + ")&";


                cNum = TrigFooy;
                cNewStr_PI = cNum;
                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                {
                    if (sexpr.id != iSin_PI && (sexpr.id != iPhySide_PI))
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                cExplain_PI = "Replace #1-2sin^+2^" + cIn_PI + "# with #" + TrigFooy + "# using the identity #sin(2x)=2sin(x)cos(x)#.";
                steps.add(cNewStr_PI, cExplain_PI);
            }
            else if ((iTwoSin_PI >= 0))
            {
                string cDoIt = new PolyOper("+2*" + cIn_PI, probInfo).simplify(false).last;
                string cDoIt2 = null;

                // The result starts with the sign of the product's front term. The term is then
                // divided by 2sin·cos through a placeholder PolyOper simplification, and any
                // quotient other than 1 is placed in front, so 2sin(x)cos(x)y keeps y as a factor
                // of sin(2x).
                cDoIt2 = cTrigTxt.getExpr(iTwoSin_PI).numerator.frontTerm.oper + "@sin(" + cDoIt + ")&";
                string sHackyStr = "2@sin" + cIn_PI + "&@cos" + cIn_PI + "&";
                string cCheckForNeg = cTrigTxt.getExpr(iTwoSin_PI).str;
                StepReplacer replacer = new StepReplacer();

                StepHolder sStepsNeg = new PolyOper(replacer.replaceOutExpr(new CompoundExprStr(cCheckForNeg + "/" + sHackyStr)), probInfo, false, false, false, false, false, false, false, false, true, false, false, false, false).simplify(false);
                foreach (string sVarTemp in replacer.used)
                {
                    sStepsNeg.replaceVarWithValue(sVarTemp, replacer.get_val(sVarTemp));
                }
                ExprStr sExprNeg = new ExprStr(sStepsNeg.last);

                if (!sExprNeg.isOne())
                {
                    cDoIt2 = sExprNeg.str + new ExprStr(cDoIt2).replaceFrontPlus();
                }

                cNum = cDoIt2;
                cNewStr_PI = cDoIt2;
                foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                {
                    if (sexpr.id != iTwoSin_PI)
                    {
                        cNewStr_PI += sexpr.str;
                    }
                }
                cExplain_PI = "Replace #2sin" + cIn_PI + "cos" + cIn_PI + "# with #" + cDoIt2 + "# using the identity #sin(2x)=2sin(x)cos(x)#.";
                steps.add(cNewStr_PI, cExplain_PI);
            }
            else if ((compareTerms(iSin_PI, iCos_PI)) && (iSin_PI >= 0) && (iCos_PI >= 0))
            {
                // Only opposite signs count. With the sine negative the form is cos^2-sin^2 and
                // gives +cos(2x), and with the cosine negative it gives -cos(2x). A non-unit
                // coefficient uses the sine term's coefficient string as the prefix instead.
                if ((!bNegSin_PI && bNegCos_PI) || (bNegSin_PI && !bNegCos_PI))
                {
                    string cNum2 = null;

                    if (cTrigTxt.getExpr(iSin_PI).frontExpr.isOne() || cTrigTxt.getExpr(iSin_PI).frontExpr.isNegOne())
                    {
                        if (bNegSin_PI)
                        {
                            cNum2 = "+";
                        }
                        else
                        {
                            cNum2 = "-";
                        }
                    }
                    else
                        cNum2 = cTrigTxt.getExpr(iSin_PI).frontExpr.str;

                    string cDoIt = new PolyOper("+2*" + cIn_PI, probInfo).simplify(false).last;
                    string TrigFooy = null;

                    TrigFooy = cNum2 + "@cos(" + cDoIt + ")&";

                    cNum = TrigFooy;
                    cNewStr_PI = cNum;
                    foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
                    {
                        if ((sexpr.id != iCos_PI) && sexpr.id != iSin_PI)
                        {
                            cNewStr_PI += sexpr.str;
                        }
                    }
                    if (bNegSin_PI)
                    {
                        cExplain_PI = "Replace #cos^2^" + cIn_PI + "-sin^2^" + cIn_PI + "# with #" + cNum2 + "# using the identity #cos^2^(x)-sin^2^(x)=cos(2x)#.";
                    }
                    else
                    {
                        cExplain_PI = "Replace #sin^2^" + cIn_PI + "-cos^2^" + cIn_PI + "# with #" + cNum2 + "# using the identity #cos^2^(x)-sin^2^(x)=cos(2x)#.";
                    }
                    steps.add(cNewStr_PI, cExplain_PI);
                }
            }
            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
                probInfo.insertedDoubleAngle = true;
            }
            return steps;
        }

        /// <summary>
        /// Reports whether two recorded terms have equal absolute coefficients and equivalent trig
        /// arguments. A negative id, meaning no term was recorded, gives false.
        /// </summary>
        private bool compareTerms(int t1, int t2)
        {
            CompoundExprStr cCExpr_CT = null;
            TrigTermStr cNoNegExpr_CT = null;
            TrigTermStr cNoNegExprEx_CT = null;
            if ((t1 < 0) | (t2 < 0))
            {
                return false;
            }

            
            CompoundExprStr cExpr_CT = cTrigTxt.getExpr(t1);
            cCExpr_CT = cTrigTxt.getExpr(t2);

            // Whole term strings, coefficient included, are parsed as TrigTermStr to reach the
            // inside arguments, which are compared with the second argument set to false.
            cNoNegExpr_CT = new TrigTermStr(cExpr_CT.str);
            cNoNegExprEx_CT = new TrigTermStr(cCExpr_CT.str);
            if (  (new ExprStr(cExpr_CT.frontExpr.abs())).get_isEquivalentTo 
                (new ExprStr(cCExpr_CT.frontExpr.abs())) && 
                (cNoNegExpr_CT.inside.get_isEquivalentTo (cNoNegExprEx_CT.inside, false)))
            {
                return true;
            }
            
            return false;
        }
        #endregion Double Angles 

        #region simplifyers
        /// <summary>
        /// Runs TrigExprOper.Cleanup on each term. Only terms that change contribute steps, and
        /// cTrigTxt is rebuilt if any did.
        /// </summary>
        private StepHolder minimize()
        {
            StepHolder steps = new StepHolder();


            string sNewStr = "";
            StepHolder sStepsExpr = null;

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll())
            {
                sStepsExpr = new TrigExprOper(sexpr.str, probInfo, false, false, false, false).Cleanup();

                steps.startPoly = sNewStr;
                steps.endPoly = cTrigTxt.GetRemainingExpr(sexpr);

                if (sStepsExpr.last != "")
                {
                    steps.merge(sStepsExpr);
                    sNewStr += sStepsExpr.last;
                }
                else
                {
                    sNewStr += sexpr.str;
                }
            }

            if (steps.last != "")
            {
                cTrigTxt = new TrigPolyStr(steps.last);
            }
            return steps;
        }
        #endregion simplifyers

        /// <summary>
        /// Substitutes a known trig value into an expression. Given an equation whose left side is
        /// a trig function and whose right side is a value, every trig node of the same type and
        /// argument is replaced with that value, in the numerator and, if present, the denominator.
        /// The results are joined as numerator/denominator. cTrigTxt is neither read nor changed.
        /// </summary>
        public string evaluateTrigPoly(string trigPoly, EquationStr givenTrigValue)
        {
            string numer = new CompoundExprStr(trigPoly).numerator.str;
            string denom = new CompoundExprStr(trigPoly).denominator.str;

            // The left side must parse to a Trig node. Otherwise the as cast yields null, and the
            // match test throws NullReferenceException when it is first evaluated.
            var givenType = global::Solver2.Parser.SolverParser.MakeNode(givenTrigValue.LeftSide.str) as global::Solver2.Operators.UnaryOperators.Trig;
            var givenVal = global::Solver2.Parser.SolverParser.MakeNode(givenTrigValue.RightSide.str);

            string numerResult = global::Solver2.Parser.SolverParser.MakeNode(numer).ApplyCompletelyWhen<global::Solver2.Operators.UnaryOperators.Trig>(x => givenVal,
                                                                                                                                        x => x.TypeName() == givenType.TypeName() && x.Arg.Equals(givenType.Arg),
                                                                                                                                        true,
                                                                                                                                        false).ToSolverFormat();
            string denomResult = "";
            if (denom != "")
            {
                denomResult = global::Solver2.Parser.SolverParser.MakeNode(denom).ApplyCompletelyWhen<global::Solver2.Operators.UnaryOperators.Trig>(x => givenVal,
                                                                                                                                                       x => x.TypeName() == givenType.TypeName() && x.Arg.Equals(givenType.Arg),
                                                                                                                                        true,
                                                                                                                                        false).ToSolverFormat();
            }

            string inside = "@" + givenTrigValue.LeftSide.str + "&";
            string lstr = givenTrigValue.RightSide.str;

            // As a second pass, any remaining text of the form @left& is replaced with the right
            // side of the given equation.
            string result = numerResult.Replace(inside, lstr);
            string denomResultStr = denomResult.Replace(inside, lstr);

            if (denom == "")
                return result;
            else
                return result + "/" + denomResultStr;
        }

		/// <summary>
		/// Rewrites a sin term plus a cos term of the same variable as k*sin(x+θ), with k =
		/// sqrt(a^2+b^2) and θ = tan^-1(b/a), where a is the sine coefficient and b the cosine
		/// coefficient. It adds a block stating the formulas, the steps for k and θ, and the final
		/// simplified form. Only the first two terms are used, and with fewer than two the
		/// collection indexer throws.
		/// </summary>
		public StepHolder combineSinCos()
		{
			string cA_CS = null;
			string cB_CS = null;
			string cCinVal_CS = null;
			string cDinval_CS = null;
			// The first listed variable is the argument of the final sine.
			string var = cTrigTxt.varList(0);

			StepHolder steps = new StepHolder();

            Collection<CompoundExprStr> exprs = new Collection<CompoundExprStr>();

            foreach (TrigExprStr sexpr in cTrigTxt.GetExprAll ())
            {
                exprs.Add(new CompoundExprStr(sexpr.str));
            }

            CompoundExprStr sinTerm = null;
            CompoundExprStr cosTerm = null;

            
            // If the first term has no sine, it is taken as the cosine term and the second term as
            // the sine term.
            if (exprs[0].hasSin)
            {
                sinTerm = exprs[0];
                cosTerm = exprs[1];
            }
            else
            {
                sinTerm = exprs[1];
                cosTerm = exprs[0];
            }

            cDinval_CS = sinTerm.frontExpr.str;
            cCinVal_CS = cosTerm.frontExpr.str;

            // A bare + coefficient means 1, so it becomes +1 before being squared. For
            // sin(x)+cos(x) both coefficients are +1, k is the simplified sqrt(2), and b/a is 1.
            if (cDinval_CS == "+")
            {
                cDinval_CS = "+1";
            }
            if (cCinVal_CS == "+")
            {
                cCinVal_CS = "+1";
            }
            // supersteps refers to the same holder as steps, so the formula block lands in steps.
            StepHolder supersteps = steps;

            

            ProbStep combineSteps = new ProbStep();
            combineSteps.Add(new Explanation(@"Given the expression {0} find the values of {1} and {2}.", "a@sin("+var+")&+b@cos("+var+")&", "k", "θ"));
            combineSteps.Add(new Explanation(@"{0}", "k=~;2;(a^2^+b^2^)~"));
            combineSteps.Add(new Explanation(@"{0}", "θ=@tan^-1^(b/a)&"));

            supersteps.Add(combineSteps);
			
			//solve for angle
			StepHolder sStepsAngle = new StepHolder();
			// k is computed from the squared coefficients and kept in cA_CS, then merged with k=
			// as prefix.
			sStepsAngle.merge(new PolyOper("~;2;((" + cDinval_CS + ")^2^+(" + cCinVal_CS + ")^2^)~", probInfo).simplify(false));
			cA_CS = sStepsAngle.last;
			
			steps.startPoly = "k=";
			steps.merge(sStepsAngle, "Calculate the value for #k# by substituting the coefficients from #" + sinTerm.str + "# and #" + cosTerm.str + "# into #k=~;2;(a^2^+b^2^)~#.");
			steps.startPoly = "";

            ExprOper exprOper = new ExprOper("(" + cCinVal_CS + ")/(" + cDinval_CS + ")", probInfo);

            steps.add("θ=@tan^-1^((" + cCinVal_CS + ")/(" + cDinval_CS + "))&",
                "Find the value for #θ# by substituting the coefficients from #" + sinTerm.str + "# and #" + cosTerm.str + "# into #θ=@tan^-1^(b/a)&#.");

            // The simplification of b/a is shown inside tan^-1(...). cB_CS takes steps.last right
            // after that merge and is used as θ in the final sine.
            steps.startPoly = "@tan^-1^(";
            steps.endPoly = ")&";
            steps.merge(exprOper.simplify(), "Simplify the value #b/a# in the expression #@tan^-1^((" + cCinVal_CS + ")/(" + cDinval_CS + "))&#.");
            cB_CS = steps.last;
            steps.startPoly = "";
            steps.endPoly = "";
            
            // The final form is PolyOper's simplification of k times sin(var+θ). Doubled plus
            // signs, which appear when θ starts with +, are collapsed before the step is added.
            string cEndVal_CS = new PolyOper(cA_CS + "*@sin(" + var + "+" + cB_CS + ")&", probInfo).simplify(false).last;
            
            
			steps.add(cEndVal_CS.Replace("++", "+"), "Linear combinations of trigonometric functions dictate that #a@sin(" + var + ")&+b@cos(" + var + ")&=k@sin(" + var + "+θ)&#. " +
				"Substitute the values of #k# and #θ# to get #" + cEndVal_CS.Replace("++", "+") + "#." );
			return steps;
		}
    }
}
