/*
 * Works on the polynomial held in cPolyTxt. It evaluates a limit by counting infinite terms,
 * differentiates term by term, runs the simplification pipeline, tries a chain of factoring
 * strategies, lists k values for a trinomial, checks convergence per term, applies Descartes' sign
 * count, and lists candidate rational roots. Each public operation builds a StepHolder of
 * explained steps, mostly by merging steps from new PolyOper, SimpleExprOper or ExprOper objects
 * built on strings. Several of these operations overwrite cPolyTxt with their result, so later
 * calls on the same instance see the changed polynomial. The explicit IOperations members only
 * forward to the lowercase methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Calculus;
using Solver.General;
using Solver.Equations;
using static Solver.General.Completed;
using Solver.Input;

namespace Solver.Core {
    internal partial class SimplePolyOper : IOperations {

        #region Evaluate limit
        /// <summary>
        /// Classifies the limit by counting the terms that end up infinite, split by sign. For
        /// example, two positive-infinite terms and no negative one fall to the third branch and
        /// give "+INFINITY". One of each sign is infinity minus infinity, which is handled by
        /// factoring the saved polynomial and evaluating the limit again.
        /// </summary>
        public StepHolder evaluateLimit(string lim, string var)
        {

            StepHolder totalSteps = new StepHolder();
            StepHolder newSteps = null;
            int positiveExpr = 0;
            int negativeExpr = 0;


            // The per-term evaluation comes first. The tally below then reads the hasInfinity and
            // isNegative flags on the terms of cPolyTxt.
            totalSteps.merge(evaluateEachExpr(lim, var));

            foreach (ExprStr oneExpr in cPolyTxt.getExprAll())
            {
                if (oneExpr.hasInfinity)
                {
                    if (oneExpr.isNegative)
                    {
                        negativeExpr++;
                    }
                    else
                    {
                        positiveExpr++;
                    }
                }
            }

            // The branch order matters. Exactly one infinite term of one sign is tested before
            // "more than zero", so the single-term wording wins. Mixed signs are indeterminate. No
            // infinite term at all drops to the plain simplification at the end.
            if (positiveExpr == 1 && negativeExpr == 0)
            {
                totalSteps.add("+INFINITY", "#INFINITY# plus any defined expression is #INFINITY#.");
            }
            else if (negativeExpr == 1 && positiveExpr == 0)
            {
                totalSteps.add("-INFINITY", "#-INFINITY# plus any defined expression is #INFINITY#.");
            }
            else if (positiveExpr > 0 && negativeExpr == 0)
            {
                totalSteps.add("+INFINITY", "#INFINITY# plus #INFINITY# is #INFINITY#.");
            }
            else if (negativeExpr > 0 && positiveExpr == 0)
            {
                totalSteps.add("-INFINITY", "#-INFINITY# plus #INFINITY# is #INFINITY#.");
            }
            else if (positiveExpr > 0 && negativeExpr > 0)
            {
                totalSteps.add(cPolyTxt.str + " is an indeterminate form.", "This is an indeterminate form, the value of infinity minus infinity is unknown.");
                // A retry is only possible when a saved polynomial exists and still contains the
                // limit variable. Otherwise the step holder is only flagged indeterminate, and no
                // "does not exist" step is added.
                if (saveEvaluatePoly != null && (saveEvaluatePoly.hasVariable(var)))
                {
                    // If factoring yields a new form, the limit is evaluated again on it through a
                    // fresh PolyOper, so this can recurse. If factoring yields nothing, the limit
                    // is declared nonexistent.
                    newSteps = (new PolyOper(saveEvaluatePoly.str, probInfo).factor(false));
                    totalSteps.merge(newSteps);
                    if (newSteps.last != "")
                    {
                        totalSteps.merge(new PolyOper(newSteps.last, probInfo).evaluateLimit(lim, var));
                    }
                    else
                    {
                        totalSteps.add("Limit does not exist.", "#INFINITY# minus #INFINITY# is an indeterminate form therefore the limit does not exist.");
                        totalSteps.indeterminateForm = true;
                    }
                }
                else
                {
                    totalSteps.indeterminateForm = true;
                }
            }
            else
            {
                // With no infinite term the limit value is just the simplified polynomial.
                totalSteps.merge(new PolyOper(cPolyTxt.str, probInfo).simplify(false));
            }
            return totalSteps;
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }
        #endregion

        #region Calculus
        /// <summary>
        /// Differentiates each term separately and concatenates the results, then simplifies the
        /// whole. _noRational is set before the three simplification passes so that they run under
        /// that setting. startPoly and endPoly are set before each merge so a term's steps display
        /// with the already-derived terms in front and the untouched terms behind. If any term's
        /// derivative reports problemComplete, the steps gathered so far are returned at once and
        /// cPolyTxt is left unchanged.
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            StepHolder totalSteps = new StepHolder();
            string derivedSimp = "";
            StepHolder subsituteStep = new StepHolder();
            string startPolyH = "";
            string endPolyH = "";
            _noRational = true;

            totalSteps.merge(simplifyForLimit(var));

            // startPolyH and endPolyH stay empty throughout, so the display prefix is just
            // derivedSimp and the suffix is just the remaining terms.
            totalSteps.startPoly = startPolyH;
            totalSteps.merge(simplify());
            totalSteps.merge(simplify());

            string eachDerivTotal = "";
            foreach (ExprStr oneExpr in cPolyTxt.getExprAll())
            {
                eachDerivTotal = eachDerivTotal + subsituteStep.last;

                subsituteStep = new SimpleExprOper(oneExpr.str, probInfo).derivative(var, implicitIdent, usedName);
                
                // When the term's result is an equation, no prefix is shown, so earlier derived
                // terms are not placed in front of it.
                if (new ExprStr(subsituteStep.last).hasEqual)
                {
                    totalSteps.startPoly = "";
                }
                else
                {
                    totalSteps.startPoly = startPolyH + derivedSimp;
                }
                // The suffix is the part of the original polynomial after this term. It is cleared
                // for the last term so nothing trails it.
                if (cPolyTxt.getRemainingExpr(oneExpr) != "")
                {
                    totalSteps.endPoly = endPolyH + cPolyTxt.getRemainingExpr(oneExpr);
                }
                else
                {
                    totalSteps.endPoly = "";
                }

                EquationStr eq = new EquationStr(subsituteStep.last);

                // Only the right side of an equation result is accumulated. For example, a result
                // "a=3x^2" adds "3x^2" to derivedSimp.
                if (eq.hasEqual)
                {
                    derivedSimp = derivedSimp + eq.RightSide.str;
                }
                else
                {
                    derivedSimp = derivedSimp + subsituteStep.last;
                }


                totalSteps.merge(subsituteStep);

                if (subsituteStep.problemComplete)
                {
                    return totalSteps;
                }
            }

            // Runs only when some step was produced. The prefix and suffix are reset so the final
            // simplification displays alone, and the right side is taken if the last line is an
            // equation.
            if (totalSteps.last != "")
            {
                totalSteps.startPoly = startPolyH;
                totalSteps.endPoly = "";

                StepHolder newSteps = null;
                if (new EquationStr(totalSteps.last).hasEqual)
                {
                    newSteps = new PolyOper(new EquationStr(totalSteps.last).RightSide.str, probInfo, false, false, true, false, false, false, false, false, true, false, false, false, false).simplify(false);
                }
                else
                {
                    newSteps = new PolyOper(totalSteps.last, probInfo, false, false, true, false, false, false, false, false, true, false, false, false, false).simplify(false);
                }

                totalSteps.merge(newSteps);
                // When the final simplification changes nothing on a multi-term input, a closing
                // step states the assembled derivative explicitly.
                if (newSteps.last == "" && this.cPolyTxt.numberOfTerms > 1)
                {
                    totalSteps.add(derivedSimp, "The derivative of #" + this.cPolyTxt.str + "# is #" + derivedSimp + "#.");
                }

                if (newSteps.last != "")
                {
                    totalSteps.merge(new PolyOper(newSteps.last, probInfo).simplify(false));
                }

                // The differentiated form replaces the instance's polynomial.
                cPolyTxt = (totalSteps.toPolyStr());
            }
            return totalSteps;
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }
        #endregion

        #region Simplify

        /// <summary>
        /// Runs the simplification stages in a fixed order. Only multi-term polynomials go through
        /// cancelling, base combining, multiplying, like-term collection and arrangement. The early
        /// returns stop the pipeline for compound forms and indeterminate results.
        /// </summary>
        public StepHolder simplifyPolyOper(bool noReorder)
        {
            StepHolder totalSteps = new StepHolder();
            if (cPolyTxt.numberOfTerms > 1)
            {
                totalSteps.merge(simplifyEachTerm());

                // Cancelling is skipped whenever dontCancel, _noReduce or _makeDecimal is set.
                if (!dontCancel && !_noReduce && !_makeDecimal)
                {
                    totalSteps.merge(cancelTerms());
                }

                totalSteps.merge(combineEqualBases());

                // A compound polynomial returns right after equal bases are combined. This also
                // skips the final per-term pass and imaginary arrangement below.
                if (cPolyTxt.IsCompound)
                {
                    return totalSteps;
                }

                totalSteps.merge(multiplyTerms());
                totalSteps.merge(combineLikeTerms());
                if (!noReorder && cPolyTxt.numberOfTerms > 1)
                {
                    totalSteps.merge(ArrangePoly());
                }
                if (totalSteps.indeterminateForm)
                {
                    return totalSteps;
                }
                // These are substring tests on the text. Any "i", "/" or "*" character anywhere
                // triggers the matching stage.
                if (cPolyTxt.str.Contains("i"))
                {
                    totalSteps.merge(ArrangeImag());
                }
                if (cPolyTxt.str.Contains("/"))
                {
                    totalSteps.merge(combineExpr());
                    totalSteps.merge(simpleRational());
                }
                if (cPolyTxt.str.Contains("*"))
                {
                    totalSteps.merge(combineEqualBases());
                }
            }
            if (totalSteps.problemComplete)
            {
                return totalSteps;
            }
            // This per-term pass also covers single-term polynomials, which skipped the whole
            // block above, unless noTerms is set or the polynomial is compound.
            if (!noTerms && !cPolyTxt.IsCompound)
            {
                totalSteps.merge(simplifyEachTerm());
            }
            if (cPolyTxt.str.Contains("i"))
            {
                totalSteps.merge(ArrangeImag());
            }
            return totalSteps;
        }

        #endregion

        #region Factor


        /// <summary>
        /// Tries factoring strategies in a fixed priority order and stops at the first that
        /// produces any step, tracked by oneType. The GCF comes first and, when it succeeds, blocks
        /// all the others. Sub-expressions are swapped for placeholders before factoring and put
        /// back only on success. The rational roots test is a last resort for single-variable
        /// polynomials with more than one term when _orig is set.
        /// </summary>
        public StepHolder factor()
        {
            StepHolder totalSteps = new StepHolder();
            StepHolder gcfSteps = new StepHolder();
            StepHolder trinomSteps = new StepHolder();
            StepHolder twoPartPerfSq = new StepHolder();
            StepHolder negPerSqr = new StepHolder();
            StepHolder sumCube = new StepHolder();
            StepHolder withFormulas = new StepHolder();
            StepHolder simpSteps = null;
            string inside;

            StepReplacer reps = new StepReplacer();
            bool oneType = false;

            // The text before any simplification is kept so the completed-factor record below is
            // keyed by the input as given.
            string origPoly = cPolyTxt.str;

            if (!noSimp)
            {
                _noArrange = true;
                totalSteps.merge(simplify());
            }

            // replaceOutExpr swaps sub-expressions for names recorded in reps. cPolyTxt is
            // replaced only when the result differs, so an unchanged polynomial keeps its object.
            inside = reps.replaceOutExpr(cPolyTxt);
            if (!cPolyTxt.get_isEquivalentTo(new PolyStr(inside)))
            {
                cPolyTxt = new PolyStr(inside);
            }

            gcfSteps = factorGCF(_orig, false, "", false, false, "");

            totalSteps.merge(gcfSteps);
            if (gcfSteps.stepCount > 0)
            {
                oneType = true;
            }

            // A variable in a denominator ends factoring right after the GCF attempt. This path
            // skips the placeholder restore and the GCompleted record.
            if (cPolyTxt.hasVarInDenom())
            {
                return totalSteps;
            }

            if (!oneType)
            {
                withFormulas = checkFactorCubics();
                totalSteps.merge(withFormulas);
                if (withFormulas.stepCount > 0)
                {
                    oneType = true;
                }
            }

            if (!oneType)
            {
                twoPartPerfSq = factorPerfectSquare(_orig);
                totalSteps.merge(twoPartPerfSq);
                if (twoPartPerfSq.stepCount > 0)
                {
                    oneType = true;
                }
            }
            if (!oneType)
            {
                negPerSqr = factorNegativePerfectSquare(_orig);
                totalSteps.merge(negPerSqr);
                if (negPerSqr.stepCount > 0)
                {
                    oneType = true;
                }
            }

            if (!oneType)
            {
                trinomSteps = factorTrinomial(_orig);
                totalSteps.merge(trinomSteps);
                if (trinomSteps.stepCount > 0)
                {
                    oneType = true;
                }
            }

            {
                if (!oneType)
                {
                    // A generic factor pass on a fresh PolyOper of the current text sits between
                    // the special patterns. Later strategies run only if it also produced no
                    // steps.
                    simpSteps = (new PolyOper(cPolyTxt.str, probInfo).factor(false));
                    totalSteps.merge(simpSteps);
                    if (simpSteps.stepCount > 0)
                    {
                        oneType = true;
                    }
                }
            }

            if (!oneType)
            {
                withFormulas = checkFactorFiveTerms();
                totalSteps.merge(withFormulas);
                if (withFormulas.stepCount > 0)
                {
                    oneType = true;
                }
            }

            if (!oneType)
            {
                withFormulas = factorDiffOfSquares(_orig);
                totalSteps.merge(withFormulas);
                if (withFormulas.stepCount > 0)
                {
                    oneType = true;
                }
            }

            if (!oneType)
            {
                sumCube = factorSumOfCubes(_orig);
                totalSteps.merge(sumCube);
                if (sumCube.stepCount > 0)
                {
                    oneType = true;
                }
            }

            if (!oneType)
            {
                withFormulas = factorIntoTrinomial();
                totalSteps.merge(withFormulas);
                if (withFormulas.stepCount > 0)
                {
                    oneType = true;
                }
            }
            if (!oneType)
            {
                withFormulas = factorDiffOfRoots(_orig);
                totalSteps.merge(withFormulas);
                if (withFormulas.stepCount > 0)
                {
                    oneType = true;
                }
            }
            if (!oneType)
            {
                withFormulas = factorIntoDiffOfSquares();
                totalSteps.merge(withFormulas);
                if (withFormulas.stepCount > 0)
                {
                    oneType = true;
                }
            }
            
            // Placeholders are substituted back into every recorded step, but only when some
            // strategy succeeded.
            if (oneType)
            {
                foreach (string oneRep in reps.used)
                {
                    totalSteps.replaceVarWithValue(oneRep, reps.get_val(oneRep));           
                }
            }
            if (!oneType && cPolyTxt.numberOfTerms > 1 && _orig && cPolyTxt.varList().Count == 1)
            {
                totalSteps.merge(factorRRT(_orig));
            }
            // The steps are recorded against origPoly on every path except the early return for a
            // variable denominator.
            GCompleted.addFactorSteps(origPoly, totalSteps);

            return totalSteps;
        }

        StepHolder IOperations.Factor()
        {
            return factor();
        }
        #endregion

        #region other
        /// <summary>
        /// Lists the possible k values for a trinomial of the form ax^2+kx+c. A term containing x
        /// but not k supplies a, and a term without x supplies c. The term with k is ignored, and
        /// if several terms qualify the last one wins. The product a*c is factored into pairs, and
        /// each distinct pair sum is a candidate k.
        /// </summary>
        public StepHolder findKTrinomial()
        {
            StepHolder totalSteps = new StepHolder();
            string a = "";
            string c = "";

            foreach (ExprStr e in cPolyTxt.getExprAll())
            {
                // The variable names "x" and "k" are fixed here. The coefficient is read from the
                // numerator's value string of the term.
                if (e.hasVariable("x") && !e.hasVariable("k"))
                {
                    a = e.numerator.valu.str;
                }
                else if (!(e.hasVariable("x")))
                {
                    c = e.numerator.valu.str;
                }
            }
            totalSteps.Add(new ProbStep(new Explanation("Find the values of {0} and {1} in the trinomial ({2}) with the format {3}.", "a", "c", cPolyTxt.str, "ax^2^+kx+c"),
                new Explanation("{0}","a="+a),
                new Explanation("{0}","c="+c)));

            //a*c
            PolyOper ac = new PolyOper(a + "*" + c, probInfo);
            string ac1 = ac.simplify(false).last;
            totalSteps.add("a*c=" + ac1, "For the trinomial #" + cPolyTxt.str + "#, find the value of #a*c#.");

            // Convert.ToInt32 needs the simplified product to be integer text, or it throws.
            int val = Convert.ToInt32(ac1);

            List<string> facts = new List<string>();

            string ks = "";

            StepHolder factorSteps = new StepHolder();
            int start;
            int end;

            // The search runs from -|ac| to |ac| so negative divisors are included. For ac=0 the
            // range is just 0, which the zero guard skips, so no k values result.
            if (val < 0)
            {
                start = val;
                end = -val;
            }
            else
            {
                start = -val;
                end = val;
            }
            totalSteps.add("Check numbers between " + start + "  and " + end, "To find all possible values of #k#, first find the factors of #a*c# (#" + val + "#). Once a factor is found, add it to its corresponding factor to get a possible value for #k#. The factors for #" + val + "# are all numbers between #" + start + "# and #" + end + "#, which divide #" + val + "# evenly.");
            int aMulc;


            // Example with a=2 and c=3, so ac=6: the divisors -6,-3,-2,-1,1,2,3,6 pair with
            // -1,-2,-3,-6,6,3,2,1. The sums are -7,-5,-5,-7,7,5,5,7, and the repeats are dropped,
            // giving k=-7,-5,7,5.
            for (int myFact = start; myFact <= end; myFact++)
            {
                if (myFact != 0 && val % myFact == 0)
                {
                    aMulc = val / myFact;
                    // facts holds the sums already used, so a mirrored pair such as 3 and 2 after
                    // 2 and 3 adds nothing.
                    if (!facts.Contains("" + (myFact + aMulc)))
                    {
                        factorSteps.add("" + myFact + " and " + aMulc + " are factors", "Since #" + val + "# divided by #" + myFact + "# is the whole number #" + aMulc + "#, #" + myFact + "# and #" + aMulc + "# are factors of #" + val + "#.");
                        facts.Add("" + (myFact + aMulc));

                        ks = ks + (myFact + aMulc) + ",";
                        // Each step shows the running list with its trailing comma trimmed, so the
                        // last step holds the full k list.
                        factorSteps.add("k=" + ks.TrimEnd(','), "Add the factors #" + myFact + "# and #" + aMulc + "# together to get #" + (myFact + aMulc) + "#. Add #" + (myFact + aMulc) + "# to the list of possible #k# values.");
                    }
                }
            }
            // The factor steps are nested under one heading step rather than appended flat.
            totalSteps.merge(factorSteps, "Calculate the factors of #" + val + "#. Add corresponding factors to get all possible #k# values.");
            return totalSteps;
        }
        #endregion

        #region Series/Convergent
        /// <summary>
        /// Checks convergence term by term through ExprOper. Each term's steps display with the
        /// already-processed terms in front and the remaining terms behind. A term that yields no
        /// result is carried over unchanged into the running text. cPolyTxt is replaced only when
        /// some term produced steps.
        /// </summary>
        public StepHolder checkConvergent(string var, string start, string lim)
        {
            StepHolder totalSteps = new StepHolder();
            StepHolder converges = null;
            string endPolyStr = "";

            foreach (ExprStr oneExpr in cPolyTxt.getExprAll())
            {
                converges = new ExprOper(oneExpr.str, probInfo).checkConvergent(var, start, lim);
                totalSteps.startPoly = endPolyStr;
                totalSteps.endPoly = cPolyTxt.getRemainingExpr(oneExpr);
                if (converges.last != "")
                {
                    totalSteps.merge(converges);
                    endPolyStr = endPolyStr + converges.last;
                }
                else
                {
                    endPolyStr = endPolyStr + oneExpr.str;
                }
            }
            if (totalSteps.last != "")
            {
                cPolyTxt = totalSteps.toPolyStr();
            }
            return totalSteps;
        }

		StepHolder IOperations.CheckConvergent(string var, string start, string lim)
		{
			return checkConvergent(var, start, lim);
		}

        #endregion




        #region possRoots

        /// <summary>
        /// Applies Descartes' rule of signs. The polynomial is first arranged in descending order.
        /// If it has no constant term it is factored, and only its parenthesized part is kept. Sign
        /// changes in f(var) bound the positive roots, and sign changes in the simplified f(-var)
        /// bound the negative roots. On return cPolyTxt holds the simplified f(-var), not the
        /// input.
        /// </summary>
        public StepHolder PossibleRoots()
			{
                StepHolder totalSteps = new StepHolder();

                totalSteps.merge(new PolyOper(cPolyTxt.str, probInfo) { ForceArrange = true }.simplify(false), "Simplify and reorder the polynomial in descending order to use Descartes rule.");

                cPolyTxt = new PolyStr(totalSteps.lastOrOriginal(cPolyTxt.str));

                if (!(cPolyTxt.HasConstantExpr()))
                {

                    // factor() works on this instance's cPolyTxt, which was just replaced by the
                    // arranged form. The second ForceArrange pass reorders the extracted inner
                    // part.
                    totalSteps.merge(factor(), "Factor the given polynomial so that a constant term can be created.");

                    cPolyTxt = new PolyStr(new FactorStr(totalSteps.lastOrOriginal(cPolyTxt.str)).insideParen.str);
                    totalSteps.add(cPolyTxt.str, "Apply Descartes' rule on the inside expression #" + cPolyTxt.str + "#.");
                }
                totalSteps.merge(new PolyOper(cPolyTxt.str, probInfo) { ForceArrange = true }.simplify(false), "Simplify and reorder the polynomial in descending order to use Descartes rule.");

                cPolyTxt = new PolyStr(totalSteps.lastOrOriginal(cPolyTxt.str));

                // lastSig is true when the previous term was positive, and a change is counted
                // whenever the current sign differs from it. The first term only sets lastSig.
                // Example: x^3-2x^2-x+2 has signs + - - +, giving 2 changes.
                bool lastSig = false;
                int pos = 0;
                int signChanges = 0;

                foreach (ExprStr oneExpr in cPolyTxt.getExprAll())
                {
                    if (pos > 0)
                    {
                        if (lastSig && oneExpr.isNegative)
                        {
                            signChanges++;
                        }
                        else if (!lastSig && !oneExpr.isNegative)
                        {
                            signChanges++;
                        }
                    }

                    lastSig = !oneExpr.isNegative;
                    pos++;
                }

                // The variable is taken from the first term and substituted below.
                var var = cPolyTxt.getExpr(0).getVarNoConstants(0);

                totalSteps.add("f(" + var + ")=" + cPolyTxt.str, "To find the possible number of positive roots, look at the signs on the coefficients and count the number of times the signs on the coefficients change from positive to negative or negative to positive.");

                var sigChange = new List<int>();

                // Possible counts drop by 2 down to 0 or 1. For example, 3 changes give 3,1 and 2
                // changes give 2,0.
                for (int i = signChanges; i >= 0; i -= 2)
                {
                    sigChange.Add(i);
                }

                Explanation numPos = Explanation.MakeCommaSeparatedExplanation("or", sigChange.Select(x => (object)x));

                string str = signChanges == 1 ? "Since there is {0} sign change from the highest order term to the lowest, there is at most {0} positive root (Descartes' Rule of Signs)."
                            : "Since there are {0} sign changes from the highest order term to the lowest, there are at most {0} positive roots (Descartes' Rule of Signs).";
                Explanation worked;
                if (sigChange.Count > 1)
                {
                    // The Addition operand renders the first subtraction of a pair, such as
                    // 2+(-2), inside the explanation.
                    worked = new Explanation(str + " The other possible numbers of positive roots are found by subtracting off pairs of roots ({1}).", signChanges,
                            new global::Solver2.Operators.BinaryOperators.Addition(signChanges, -2));
                }
                else
                {
                    worked = new Explanation(str, signChanges);
                }
                totalSteps.Add(new ProbStep(
                    worked,
                    new Explanation("Positive Roots: {0}", numPos)
                ));

                // Continuing the example, f(-x) simplifies to -x^3-2x^2+x+2. Its signs - - + +
                // give 1 change, so there is at most one negative root.
                var newF = cPolyTxt.Substitute(var, "-" + var, false);
                signChanges = 0;

                totalSteps.add("f(-" + var + ")=" + newF, "To find the possible number of negative roots, replace #" + var + "# with #-" + var + "# and repeat the sign comparison.");
                var negStep = new PolyOper(newF, probInfo).simplify(false);

                // The prefix labels the simplification lines as f(-var). It is cleared right after
                // so later steps do not carry it.
                totalSteps.startPoly = "f(-" + var + ")=";
                totalSteps.merge(negStep, "Simplify the polynomial.");
                totalSteps.startPoly = "";


                pos = 0;
                lastSig = false;
                // The sign count reads the terms of the simplified substitution, so the counters
                // are reset first.
                cPolyTxt = negStep.toPolyStr();

                foreach (ExprStr oneExpr in cPolyTxt.getExprAll())
                {
                    if (pos > 0)
                    {
                        if (lastSig && oneExpr.isNegative)
                        {
                            signChanges++;
                        }
                        else if (!lastSig && !oneExpr.isNegative)
                        {
                            signChanges++;
                        }
                    }

                    lastSig = !oneExpr.isNegative;
                    pos++;
                }

                var sigChange2 = new List<int>();
                for (int i = signChanges; i >= 0; i -= 2)
                {
                    sigChange2.Add(i);
                }

                Explanation numNeg = Explanation.MakeCommaSeparatedExplanation("or", sigChange2.Select(x => (object)x));

                str = signChanges == 1 ? "Since there is {0} sign change from the highest order term to the lowest, there is at most {0} negative root (Descartes' Rule of Signs)."
                            : "Since there are {0} sign changes from the highest order term to the lowest, there are at most {0} negative roots (Descartes' Rule of Signs).";
                if (sigChange2.Count > 1)
                {
                    worked = new Explanation(str + " The other possible numbers of negative roots are found by subtracting off pairs of roots (e.g. {1}).", signChanges,
                            new global::Solver2.Operators.BinaryOperators.Addition(signChanges, -2));
                }
                else
                {
                    worked = new Explanation(str, signChanges);
                }
                totalSteps.Add(new ProbStep(
                    worked,
                    new Explanation("Negative Roots: {0}", numNeg)
                ));

                totalSteps.Add(new ProbStep(
                    new Explanation("The possible number of positive roots is {0}, and the possible number of negative roots is {1}.", numPos, numNeg),
                    new Explanation("Positive Roots: {0}", numPos),
                    new Explanation("Negative Roots: {0}", numNeg)
                ));

                return totalSteps;
			}

			/// <summary>
			/// Returns the positive divisors of ins from 1 up to ins, tested with floating
			/// division. A value counts when the quotient scaled by 1000 equals its whole-number
			/// rounding scaled by 1000. For example, ins=6 yields 1,2,3,6, and 6/4=1.5 gives 1500
			/// against 2000 and is rejected. For ins below 1 the list is empty.
			/// </summary>
			public ArrayList allFactors(long ins)
			{

			ArrayList ret = new ArrayList();
			for (long i = 1; i <= ins; i++)
			{
					double toMake = Convert.ToDouble(ins);
					double factOf = Convert.ToDouble(i);

					if (Convert.ToInt64((toMake / factOf) * 1000) == (Convert.ToInt64(toMake / factOf) * 1000))
			{
				ret.Add(i);
			}
			}
			return ret;
			}

			/// <summary>
			/// Lists the candidate rational roots p/q for a polynomial with integer coefficients. p
			/// runs over the factors of the constant term and q over the factors of the leading
			/// coefficient. startNum holds the leading coefficient's magnitude and startDenom the
			/// constant's. A zero leading coefficient gives a division-by-zero step, and a zero
			/// constant gives "0". Otherwise the result is the list of distinct simplified
			/// quotients.
			/// </summary>
			public StepHolder allZeros()
	{
				StepHolder totalSteps = new StepHolder();
                string possible = "";
				Explanation whole = new Explanation("");
				string startDenom = "";
				string startNum = null;

				string var = null;
                var = cPolyTxt.getVar(0);
                whole = new Explanation("If a polynomial function has integer coefficients, then every rational zero will have the form {0} where {1} is a factor of the constant and {2} is a factor of the leading coefficient.","p/q","p","q");
                // Fractions or decimals anywhere make the test inapplicable, and a "No Solution"
                // step is returned instead.
                if (!cPolyTxt.hasFraction && !cPolyTxt.hasDecimal())
		{

						// With no variable at all, the whole text without its leading sign is the
						// constant and the leading coefficient is set to 0.
						if (cPolyTxt.VarListNoConstantsA().Count == 0)
				{
				startDenom = cPolyTxt.removeFrontOper();
				startNum = "0";
				}
				else
				{
				startNum = new ExprStr(cPolyTxt.getExpr(0).getExprExceptVar(var)).absNoSign();

				// The last term counts as the constant only if it lacks the variable and has no
				// decimal. Otherwise the constant is 0.
				ExprStr getDenom = cPolyTxt.getExpr(cPolyTxt.numberOfTerms - 1);
				if (!(getDenom.hasVariable(var)) && !(getDenom.hasDecimal()))
				{
					startDenom = getDenom.absNoSign();
				}

				if (startDenom == "")
				{
					startDenom = "0";
				}

				}
						ArrayList bFactors;

				// A zero constant is represented by a single factor 0 rather than a divisor list.
				if (!(startDenom == "0"))
				{
				bFactors = allFactors(Convert.ToInt64(startDenom));
				}
				else
				{
				bFactors = new ArrayList();
				bFactors.Add((long)0);
			}
						ArrayList aFactors = new ArrayList();

						// With a zero leading coefficient, aFactors stays empty, so the pairing
						// loops below produce nothing.
						if (startNum != "0")
								aFactors = allFactors(Convert.ToInt64(startNum));


        string allA;
		string allB;
        string allC;
		ArrayList doneStack;

					allA = "";
					allB = "";
					allC = "";

						doneStack = new ArrayList();

						// On the zero-leading path only the p list is built, and q is shown as
						// zero.
						if (new ExprStr(startNum).isZero())
						{
                            foreach (long firstStep in bFactors)
                            {
								allB = allB + "\\" + firstStep + ",";
						}
								allC = "\\0";

						}
						else
						{
							// Every p/q pair is simplified, and a candidate is listed only the
							// first time its simplified text appears. Example with constant 6 and
							// leading 2: p is 1,2,3,6 and q is 1,2. Pairs such as 2/2 and 6/2 are
							// skipped if they simplify to values already listed.
							foreach (long ga in bFactors)
				{
									foreach (long ha in aFactors)
			{
										possible = "" + ga + "/" + ha;

										StepHolder substep = new PolyOper(possible, probInfo).simplify(false);
									if (substep.last != "")
										{
											possible = substep.last;
									}

										possible = new ExprStr(possible).replaceFrontPlus();

										doneStack.Sort();


						if (!(doneStack.Contains(possible)))
									{
										doneStack.Add(possible);
										// Entries are written with a leading backslash and a
										// trailing comma, and the final comma is trimmed when the
										// step is built.
										allA = allA + "\\" + possible + ",";

									}

										// ha is added to the q list unless its digits already
										// appear somewhere in that text.
										if (!(allC.Contains("" +ha)))
									{
									allC = allC + "\\"+ha + ",";
									}
			}

									allB = allB + "\\" + ga + ",";
		}
				}

						// Three outcomes: a zero leading coefficient shows the p list and a
						// division-by-zero step, a zero constant gives the root 0, and otherwise
						// the trimmed candidate list becomes the last step.
						if (startNum == "0")
			{
						totalSteps.Add(new ProbStep(
                            whole,
                            new Explanation("{0}", "p=" + allB.TrimEnd(',')),
                            new Explanation("{0}", "q=\\0")
				));

						totalSteps.add("Division by Zero", "Divide #" + startDenom + "#  by #" + startNum + "#.");
				}
	else if (startDenom == "0")
			{

						totalSteps.Add(new ProbStep(
                            whole,
                            new Explanation("{0}", "p=" + allB.TrimEnd(',')),
                            new Explanation("{0}", "q=" + allC.TrimEnd(','))
				));
						totalSteps.add("0", "Find every combination of #\\p/q#. These are the possible roots of the polynomial function.");
				}
	else
			{

			allA = allA.TrimEnd(',');

						totalSteps.Add(new ProbStep(
                         whole,
                         new Explanation("{0}", "p=" + allB.TrimEnd(',')),
                         new Explanation("{0}", "q=" + allC.TrimEnd(','))
				));
						totalSteps.add(allA, "Find every combination of #\\p/q#. These are the possible roots of the polynomial function.");
				}

				}
			else
			{

						totalSteps.add("No Solution", "The Rational Roots Test requires the polynomial to have integer coefficients. Since #" + cPolyTxt.str + "# does not, the Rational Roots Test cannot be used.");
				}

                return totalSteps;
	}

            #endregion
    }
}
