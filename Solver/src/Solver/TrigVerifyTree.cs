/*
 * Tries each rewrite rule on the left side of one trig equation and records every rewrite that
 * changes it as a branch of a TrigVerifierSteps node. The constructor reads the equation, keeps
 * its left side and raises the depth by one. newVerify then runs the rules in a fixed order,
 * handing each rule's StepHolder to add, which builds a child TrigVerifyTree from the step's last
 * text and so continues the search recursively. Each rule reads interTrigTxt, which newVerify
 * resets to the left side and factor may replace, so rules after factor see the factored form. The
 * three no flags pass down to children and switch rules off along a branch.
 */
using System;
using Solver.Input;
using Solver.Core;
using Solver.Trigonometry;
using Solver.Equations;

namespace Solver
{
    class TrigVerifyTree
    {
        private readonly EquationStr cTrigEqTxt;
        private readonly TrigPolyStr cTrigTxt;
        /// <summary>
        /// Working copy of the left side; unlike cTrigTxt it can change between rules within one
        /// newVerify call.
        /// </summary>
        private TrigPolyStr interTrigTxt;
        private readonly ProblemInfo cProbInfo;
        public StepHolder cOrigSteps;
        public StepReplacer cSr;
        public bool doneExitNow;
        public int cDepth;
        public bool cNoSplit;
        public bool cNoCombine;
        public bool cNoRationalizeNum;

        public TrigVerifyTree(StepHolder previousSteps, string trigEq, ProblemInfo probinfo, StepReplacer sr, int depth, bool noSplit, bool noCombine, bool noRationalizeNum)
        {
            cTrigEqTxt = new EquationStr(trigEq);
            cTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            cProbInfo = probinfo;
            cOrigSteps = previousSteps;
            cSr = sr;
            // Depth counts levels of rewrites: a root built with depth 0 has cDepth 1 and its
            // children 2, and a node reaching cDepth 5 returns without trying any rule.
            cDepth = depth + 1;
            cNoSplit = noSplit;
            cNoCombine = noCombine;
            cNoRationalizeNum = noRationalizeNum;
        }
        public TrigVerifierSteps newVerify(string goal, bool done)
        {
            TrigVerifierSteps verifierSteps = new TrigVerifierSteps(cOrigSteps, cTrigEqTxt.str, cProbInfo, cSr, goal, cDepth);
            interTrigTxt = new TrigPolyStr(cTrigEqTxt.LeftSide.str);
            // When done is true the node is returned empty, as the leaf that findResultOnce
            // recognises by its goal-matching left side.
            if (cDepth > 4 | done)
            {
                return verifierSteps;
            }

            if (cNoCombine == false)
            {
                // Setting cNoSplit before the call means that, once combining is allowed here,
                // neither this node nor any node below it splits fractions. Split runs only at
                // nodes built with noCombine already true.
                cNoSplit = true;
                verifierSteps.add(this.combineExpr(), cNoSplit, cNoCombine, cNoRationalizeNum);
                if (verifierSteps.doneExitNow) { return verifierSteps; }


            }
            if (cNoSplit == false)
            {
                // Likewise a split branch passes noCombine as true, so combining is never tried
                // beneath it.
                cNoCombine = true;
                verifierSteps.add(this.splitFraction(), cNoSplit, cNoCombine, cNoRationalizeNum);
                if (verifierSteps.doneExitNow) { return verifierSteps; }

            }
            // Each later rule is tried whether or not an earlier one added a child; only reaching
            // the goal ends the sequence early.
            verifierSteps.add(this.subSimplify(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }

            verifierSteps.add(this.minimize(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }

            verifierSteps.add(this.subInPyth(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }

            verifierSteps.add(this.convertToSinCos(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }

            verifierSteps.add(this.factor(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }

            verifierSteps.add(this.trigSimplify(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }

            if (cNoRationalizeNum == false)
            {
                // Raised before the call, so this child, the later siblings built from this node
                // and all their descendants skip numerator rationalising.
                cNoRationalizeNum = true;
                verifierSteps.add(this.rationalizeNum(), cNoSplit, cNoCombine, cNoRationalizeNum);
                if (verifierSteps.doneExitNow) { return verifierSteps; }


            }
            verifierSteps.add(this.rationalizeDen(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }



            verifierSteps.add(this.divideEachByOneTerm(), cNoSplit, cNoCombine, cNoRationalizeNum);
            if (verifierSteps.doneExitNow) { return verifierSteps; }


            // The last rule needs no done check, since the node is returned right after.
            verifierSteps.add(convertToTanCot(), cNoSplit, cNoCombine, cNoRationalizeNum);


            return verifierSteps;
        }

        private StepHolder convertToTanCot()
        {
            StepHolder sh = new StepHolder();
            StepHolder endSh = new StepHolder();
            string previousSteps = "";
            StepHolder oneTermSteps = new StepHolder();
            if (interTrigTxt.numberOfTerms == 1)
            {

                TrigExprStr trigEx = new TrigExprStr(interTrigTxt.getExpr(0).str);

                // Applies only to a single term whose numerator and denominator are each one
                // factor with no trig factor of its own. The bracketed terms inside each factor
                // are converted one by one.
                if (!trigEx.numerator.hasTrigFactor() && !trigEx.denominator.hasTrigFactor() && trigEx.numerator.FactorCount == 1 && trigEx.denominator.FactorCount == 1)
                {
                    // The outer frame puts every numerator step back over the unchanged
                    // denominator. endSh's frame inside the loop holds the terms already converted
                    // before the current one and the untouched terms after it.
                    sh.startPoly = "(";
                    sh.endPoly = ")/" + trigEx.denominator.str;

                    foreach (ExprStr ex1 in trigEx.numerator.getFactor(0).insideParen.getExprAll())
                    {
                        endSh.endPoly = trigEx.numerator.getFactor(0).insideParen.getRemainingExpr(ex1);
                        endSh.startPoly = previousSteps;
                        oneTermSteps = new TrigExprOper(ex1.str, cProbInfo).ConvertToTanCot();
                        endSh.merge(oneTermSteps);
                        // A term with no conversion step is carried into the prefix as it is, so
                        // later terms still see the whole numerator.
                        if (oneTermSteps.last != "")
                        {
                            previousSteps = previousSteps + oneTermSteps.last;
                        }
                        else
                        {
                            previousSteps = previousSteps + ex1.str;
                        }

                    }
                    sh.merge(endSh);
                    // The result is parsed again so the denominator pass starts from the converted
                    // numerator.
                    trigEx = new TrigExprStr(sh.last);
                    sh.startPoly = trigEx.numerator.str + "/(";
                    sh.endPoly = ")";

                    previousSteps = "";
                    endSh = new StepHolder();
                    foreach (ExprStr ex1 in trigEx.denominator.getFactor(0).insideParen.getExprAll())
                    {
                        endSh.endPoly = trigEx.denominator.getFactor(0).insideParen.getRemainingExpr(ex1);
                        endSh.startPoly = previousSteps;
                        oneTermSteps = new TrigExprOper(ex1.str, cProbInfo).ConvertToTanCot();
                        endSh.merge(oneTermSteps);
                        if (oneTermSteps.last != "")
                        {
                            previousSteps = previousSteps + oneTermSteps.last;
                        }
                        else
                        {
                            previousSteps = previousSteps + ex1.str;
                        }

                    }
                    sh.merge(endSh);
                }
            }
            return sh;
        }

        public StepHolder trigSimplify()
        {
            StepHolder simpSteps = new StepHolder();
            return new TrigPolyOper(interTrigTxt.str, cProbInfo, false, true, false, false, true, false).simplify();
        }

        public StepHolder subSimplify()
        {
            StepHolder sh = new StepHolder();
            StepReplacer replacer = new StepReplacer(false, true, "");
            StepHolder simpSh = new StepHolder();
            string subbedpoly = null;
            // The replacer swaps sub-expressions for variables so PolyOper can simplify a plain
            // polynomial; afterwards each recorded variable is replaced by its value in the steps,
            // giving steps in the original terms. combineExpr, regSimplify, subInPyth, factor and
            // divideEachByOneTerm follow the same pattern.
            subbedpoly = replacer.replaceOutExpr(interTrigTxt);

            simpSh.merge(new PolyOper(subbedpoly, cProbInfo, false, false, false, false, false, false, false, false, true).simplify(false));
            foreach (string key in replacer.used)
            {
                simpSh.replaceVarWithValue(key, replacer.get_val(key));
            }
            sh.merge(simpSh);
            return sh;
        }

        private StepHolder convertToSinCos()
        {
            StepHolder sh = new StepHolder();
            sh.merge(new TrigPolyOper(interTrigTxt.str, cProbInfo).convertToSinCos());
            return sh;
        }

        public StepHolder regSimplify(bool dontFactor, bool nosincos)
        {
            StepHolder sh = new StepHolder();
            StepReplacer replacer = new StepReplacer(false, false, "");
            StepHolder simpSh = new StepHolder();
            string subbedpoly = null;
            // Set before replaceOutExpr so that it applies to this substitution.
            replacer.noTrigSubVars = true;

            subbedpoly = replacer.replaceOutExpr(interTrigTxt);
            simpSh.merge(new PolyOper(subbedpoly, cProbInfo, false, false, false, false, false, false, dontFactor, false, false, false, false, nosincos).simplify(false));
            foreach (string key in replacer.used)
            {
                simpSh.replaceVarWithValue(key, replacer.get_val(key));
            }
            sh.merge(simpSh);
            return sh;
        }

        public StepHolder regSimplify(bool dontFactor)
        {
            // Same as the two-flag form with nosincos false.
            return regSimplify(dontFactor, false);
        }

        private StepHolder subInPyth()
        {
            StepHolder sh = new StepHolder();
            StepHolder sh2 = new StepHolder();
            StepReplacer replacer = new StepReplacer(false, true, "");
            int i;
            // Term indices come from cTrigTxt, the left side as received, while subInPythag runs
            // on the working text.
            for (i = 0; i <= cTrigTxt.numberOfTerms - 1; i++)
            {
                sh = new StepHolder();
                sh2 = new TrigPolyOper(interTrigTxt.str, cProbInfo).subInPythag(Convert.ToString(i));
                if (sh2.last != "")
                {
                    sh.merge(sh2);
                    // A successful substitution is followed by a simplify of its result, with
                    // sub-expressions swapped out and back as in subSimplify.
                    sh2 = new PolyOper(replacer.replaceOutExpr(new PolyStr(sh2.last)), cProbInfo).simplify(false);
                    if (sh2.last != "")
                    {
                        foreach (string key in replacer.used)
                        {
                            sh2.replaceVarWithValue(key, replacer.get_val(key));
                        }
                        sh.merge(sh2);
                    }
                }
            }
            return sh;
        }

        private StepHolder rationalizeNum()
        {
            StepHolder sh = new StepHolder();
            // Runs only when the received left side is one term containing a fraction, though the
            // rewrite itself uses the working text, which factor may have changed.
            if (cTrigTxt.numberOfTerms == 1 & cTrigTxt.hasFraction)
            {
                sh.merge(new TrigExprOper(interTrigTxt.str, cProbInfo).RationalizeNumerator());
            }
            return sh;
        }

        private StepHolder splitFraction()
        {
            StepHolder sh = new StepHolder();
            string newPoly = "";
            foreach (TrigExprStr ex in interTrigTxt.GetExprAll())
            {
                // Only a term whose numerator is one factor holding several bracketed terms is
                // split. Each inner term is put through addplus and written over the same
                // denominator, so (a+b+c)/d yields three fractions over d. Other terms are copied
                // into newPoly as they are.
                if (ex.numerator.FactorCount == 1)
                {
                    FactorStr fa = ex.numerator.getFactor(0);
                    if (fa.insideParen.numberOfTerms > 1)
                    {
                        foreach (ExprStr ex1 in fa.insideParen.getExprAll())
                        {
                            newPoly = newPoly + ex1.addplus() + "/" + ex.denominator.str;
                        }
                        sh.add(newPoly,"Split up the fraction by dividing each term in the numerator by the denominator.");
                    }
                    else
                    {
                        newPoly = newPoly + ex.str;
                    }
                }
                else
                {
                    newPoly = newPoly + ex.str;
                }
            }
            return sh;
        }

        private StepHolder combineExpr()
        {
            StepHolder sh = new StepHolder();
            StepReplacer sr = new StepReplacer(false, true);
            StepHolder simpSteps = new StepHolder();
            string combPoly = null;
            // Combining needs at least two terms and a fraction; otherwise the empty holder means
            // no child is added.
            if (interTrigTxt.numberOfTerms > 1 & interTrigTxt.hasFraction)
            {
                combPoly = sr.replaceOutExpr(interTrigTxt);

                simpSteps.merge(new Core.PolyOper(combPoly, cProbInfo, false, true, false, false, false, false, false, false, true).simplify(false));
                foreach (string key in sr.used)
                {
                    simpSteps.replaceVarWithValue(key, sr.get_val(key));
                }
                sh.merge(simpSteps);
            }
            return sh;
        }

        private StepHolder factor()
        {
            StepHolder sh = new StepHolder();
            string  factoredPoly = null;
            StepReplacer replacer = new StepReplacer();
            // Nothing is factored when a variable appears in a denominator, and the empty result
            // adds no child.
            if (interTrigTxt.hasVarInDenom() == false)
            {
                factoredPoly = replacer.replaceOutExpr(new CompoundPolyStr(interTrigTxt.str));

                // Once compound parts are swapped for variables, a text that is no longer compound
                // is factored as a simple polynomial. A compound single term is instead factored
                // and reduced as a fraction.
                if (new PolyStr(factoredPoly).IsCompound == false)
                {
                    sh.merge(new SimplePolyOper(factoredPoly, cProbInfo, false, false, true).factor());
                    foreach (string key in replacer.used)
                    {
                        sh.replaceVarWithValue(key, replacer.get_val(key));
                    }
                    if (sh.last != "")
                    {
                        // Updating interTrigTxt here makes the compound factoring below, and every
                        // rule newVerify runs after factor, work on the factored form.
                        interTrigTxt = new TrigPolyStr(sh.last);
                    }
                }
                else if (interTrigTxt.numberOfTerms == 1)
                {
                    sh.merge(new TrigExprOper(factoredPoly, cProbInfo).FactorAndReduce());
                    foreach (string key in replacer.used)
                    {
                        sh.replaceVarWithValue(key, replacer.get_val(key));
                    }
                    interTrigTxt = new TrigPolyStr(sh.last);
                }

                // This compound factoring always runs in this branch, on whatever text the steps
                // above left.
                sh.merge(new Core.CompoundFactorOper(interTrigTxt.str, cProbInfo).factor());
            }
            return sh;
        }

        private StepHolder rationalizeDen()
        {
            StepHolder sh = new StepHolder();
            // Same gating as rationalizeNum: one received term with a fraction.
            if ((cTrigTxt.numberOfTerms == 1) & cTrigTxt.hasFraction)
            {
                sh.merge(new TrigExprOper(interTrigTxt.str, cProbInfo).RationalizeDenominator());
            }
            return sh;
        }

        private StepHolder minimize()
        {
            StepHolder sh = new StepHolder();
            StepHolder sh2 = null;
            string newPoly = "";
            // Each term is cleaned on its own. The frame places it after the terms already
            // handled, cleaned or not, and before the untouched rest, so for A+B+C the cleanup of
            // B is shown with A's newest form in front and C after.
            foreach (TrigExprStr ex in interTrigTxt.GetExprAll())
            {
                sh2 = new TrigExprOper(ex.str, cProbInfo).Cleanup();
                sh.startPoly = newPoly;
                sh.endPoly = interTrigTxt.GetRemainingExpr(ex);
                if (sh2.last != "")
                {
                    sh.merge(sh2);
                    newPoly = newPoly + sh2.last;
                }
                else
                {
                    newPoly = newPoly + ex.str;
                }
            }
            return sh;
        }

        private StepHolder divideEachByOneTerm()
        {
            StepHolder sh = new StepHolder();
            TrigExprStr trigEx = null;
            PolyStr numer = null;
            PolyStr denom = null;
            StepReplacer replacer = new StepReplacer(false, false, "");
            string newPoly = null;
            StepHolder simpSteps = new StepHolder();
            string comboPoly = null;
            string comboDenom = null;
            // Applies only when the received left side is a single fraction whose numerator and
            // denominator are one factor each. The bracketed contents of each, with compound parts
            // swapped for variables, must be non-empty and not compound.
            if ((new PolyStr(cTrigTxt.str).numberOfTerms == 1))
            {
                trigEx = new TrigExprStr(cTrigTxt.str);
                if ((trigEx.numerator.FactorCount == 1) & (trigEx.denominator.FactorCount == 1))
                {

                    string subbedInPoly = replacer.replaceOutExpr(new CompoundExprStr(trigEx.str));
                    numer = new CompoundExprStr(subbedInPoly).numerator.getFactor(0).insideParen;
                    denom = new CompoundExprStr(subbedInPoly).denominator.getFactor(0).insideParen;

                    if (!numer.IsCompound & !denom.IsCompound & numer.str != "" & denom.str != "")
                    {
                        string replacementFactor = "";
                        // The divisor is the variable standing for cos when the right side has tan
                        // and the working text has both sin and cos. It is the variable for sin
                        // when the right side has cot instead, and otherwise the first variable
                        // the replacer recorded.
                        if (cTrigEqTxt.RightSide.hasTan & interTrigTxt.hasSin & interTrigTxt.hasCos)
                        {
                            replacementFactor = replacer.getTrigVar(new FactorStr("+@cos(+x)&"));
                        }
                        else if (cTrigEqTxt.RightSide.hasCot & interTrigTxt.hasSin & interTrigTxt.hasCos)
                        {
                            replacementFactor = replacer.getTrigVar(new FactorStr("+@sin(+x)&"));
                        }
                        else
                        {
                            replacementFactor = Convert.ToString(replacer.used[0]);
                        }
                        comboPoly = "";
                        comboDenom = "";
                        // newPoly shows every numerator and denominator term over the divisor.
                        // comboPoly and comboDenom hold the divided numerator and denominator
                        // terms alone so each can be simplified separately.
                        newPoly = "(";
                        foreach (ExprStr ex1 in numer.getExprAll())
                        {
                            newPoly = newPoly + ex1.str + "/" + replacementFactor;
                            comboPoly = comboPoly + ex1.str + "/" + replacementFactor;
                        }
                        newPoly = newPoly + ")/(";
                        foreach (ExprStr ex1 in denom.getExprAll())
                        {
                            newPoly = newPoly + ex1.str + "/" + replacementFactor;
                            comboDenom = comboDenom + ex1.str + "/" + replacementFactor;
                        }
                        newPoly = newPoly + ")";
                        simpSteps.add(newPoly, "Divide each term in the expression by #" + replacementFactor + "#.");
                        CompoundExprStr comPoly = new CompoundExprStr(newPoly);
                        // The frame around the numerator steps keeps the bracketed numerator over
                        // the divided denominator. It then changes to hold the simplified
                        // numerator in front of the denominator steps.
                        simpSteps.endPoly = ")/"+comPoly.denominator.str;
                        simpSteps.startPoly = "(";


                        StepHolder numerSteps = new SimplePolyOper(comboPoly, cProbInfo, false, false, true).simplify();

                        simpSteps.merge(numerSteps);
                        simpSteps.startPoly = "(" + numerSteps.last + ")/(";
                        simpSteps.endPoly = ")";

                        StepHolder denomSteps = new SimplePolyOper(comboDenom, cProbInfo, false, false, true).simplify();
                        simpSteps.merge(denomSteps);
                
                        foreach (string key in replacer.used)
                        {
                            simpSteps.replaceVarWithValue(key, replacer.get_val(key));
                        }
                        sh.merge(simpSteps);
                        // After variables are replaced by their values, a final Cleanup runs on
                        // the finished fraction.
                        sh.merge(new TrigExprOper(sh.last, cProbInfo).Cleanup());
                    }
                }
            }
            return sh;
        }
    }
}
