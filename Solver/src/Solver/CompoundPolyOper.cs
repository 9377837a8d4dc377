/*
 * Rewrites a compound expression string step by step: it simplifies, factors, differentiates,
 * takes limits and finds domains, and returns each rewrite as StepHolder step lists. The working
 * text lives in cPolyTxt. Most operations walk its terms, hand each term to a per-term operator,
 * frame the result between the rewritten earlier terms (startPoly) and the untouched later ones
 * (endPoly), then reload cPolyTxt from the newest step. Constructor flags are threaded into those
 * sub-operators. Most repeated rewrites loop until a pass adds nothing and throw after a fixed
 * pass count, and StepReplacer hides nested pieces behind placeholders that are substituted back
 * afterward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solver.Calculus;
using Solver.Core;
using Solver.Equations;
using Solver.Input;
using Solver.Solver2.Explanations;

namespace Solver
{
    /// <summary>
    /// The IOperations members shown here are explicit implementations that forward unchanged to
    /// the lower-case methods of the same name.
    /// </summary>
    class CompoundPolyOper : CompoundRadicalPolyOper, IOperations
    {
        /// <summary>
        /// The working expression. Most methods read it on entry and, once a rewrite lands, replace
        /// it with a new CompoundPolyStr built from the newest step. Each later call in a pipeline
        /// therefore starts from the rewritten text rather than the constructor input.
        /// </summary>
        internal CompoundPolyStr cPolyTxt;
        /// <summary>
        /// Handed to PolyOper and CompoundExprOper sub-operators. In simplifyPolyOper it becomes
        /// the dontMultiply argument of simplifyExpressions.
        /// </summary>
        internal bool _noMultiply;
        /// <summary>
        /// When set, it blocks the fraction-combining paths: simplifyPolyOper's combine block,
        /// setupRational and combineExprOnce all require it to be false.
        /// </summary>
        internal bool _divideIt;
        /// <summary>
        /// Sticky flag, OR-ed with the dividedIt result of the per-term removeExtraParen, reduce
        /// and simplify calls and never set back to false. Once true, combineSimpleFractions does
        /// nothing.
        /// </summary>
        internal bool _dividedItAlready;
        bool _noRational;
        /// <summary>
        /// Only forwarded: PolyOper in combineLogExpr and SimplePolyOper at the end of
        /// simplifyPolyOper receive it.
        /// </summary>
        readonly bool _orig;
        bool _noReorder;
        /// <summary>
        /// Asks for all fractions to be merged into one. simplifyPolyOper and setupRational treat
        /// it as if combineIt had agreed. factorPolyOper switches it off around its own simplify
        /// call and restores it afterward.
        /// </summary>
        bool _forceToSingle;
        /// <summary>
        /// derivativeEach sets this to true only while it expands products, then clears it.
        /// Otherwise it is passed through unchanged to sub-operators.
        /// </summary>
        bool _dontFactor;
        bool _noExpand;
        /// <summary>
        /// derivativeEach sets this to true for good on this instance, and findDomain does the same
        /// when the text has no logarithm. From then on, every sub-operator here that takes it
        /// receives true.
        /// </summary>
        bool _noDoubleTriple;
        bool _noMinimize;
        bool _multiplyIt;
        /// <summary>
        /// Set by combineToSingle so that the simplify it calls skips simplifyPolyOper's combine
        /// block; combineToSingle then runs setupRational and combineExpr itself. It is never
        /// reset, so the skip lasts for the rest of this instance's life.
        /// </summary>
        bool _dontCheckCombineIt;

        /// <summary>
        /// All flags default to false. The input is parsed once into cPolyTxt, and pInfo is kept in
        /// probInfo, the one ProblemInfo object each sub-operator built here receives. Changes made
        /// to it, such as noNegExp or hasRoot below, are seen by all of them.
        /// </summary>
        public CompoundPolyOper(string inStr, ProblemInfo pInfo, bool noMultiply = false, bool noRational = false, bool divideIt = false, bool forceToSingle = false,
            bool orig = false, bool dontFactor = false, bool noReorder = false, bool noExpand = false, bool noDoubleTriple = false, bool noMinimize = false, bool multiplyIt = false)
        {
            cPolyTxt = new CompoundPolyStr(inStr);
            _noMultiply = noMultiply;
            _noRational = noRational;
            _divideIt = divideIt;
            _forceToSingle = forceToSingle;
            _orig = orig;
            _dontFactor = dontFactor;
            _noReorder = noReorder;
            _noExpand = noExpand;
            _noDoubleTriple = noDoubleTriple;
            _noMinimize = noMinimize;
            _multiplyIt = multiplyIt;
            probInfo = pInfo;
        }

        /// <summary>
        /// A call with exactly two arguments binds here rather than to the optional-parameter
        /// overload, because C# prefers the candidate that needs no defaults filled in. Every flag
        /// stays false, matching that overload's defaults.
        /// </summary>
        public CompoundPolyOper(string inStr, ProblemInfo pInfo)
        {
            cPolyTxt = new CompoundPolyStr(inStr);
            probInfo = pInfo;
        }

        /// <summary>
        /// When true, simplifyPolyOper skips the three removeParen passes guarded by it. The pass
        /// between cancelExpr and multiplyExpr still runs.
        /// </summary>
        public bool noParen { get; set; }
        /// <summary>
        /// Carries one inequality solve out of SolutionHandler: its steps, the running critical
        /// values and the accumulated solution set. findDomain feeds each returned value back in as
        /// the input for the next inequality.
        /// </summary>
        private struct DomainHelperStruct
        {
            public StepHolder steps;
            /// <summary>
            /// Keyed by the value as a double, with the written form kept as text. SolutionHandler
            /// rebuilds it in descending key order after each solve.
            /// </summary>
            public Dictionary<double, string> criticalValues;
            public SolutionSet solSet;
        }

        /// <summary>
        /// Factors in two rounds. First, if the default StepReplacer hides nested sub-expressions,
        /// the placeholder form is simplified (not factored) and the hidden parts are put back;
        /// otherwise factorPolyOper works on the text directly. Second, a StepReplacer built with
        /// other settings checks again. When it still finds something, a fresh instance factors the
        /// placeholder form and repeats the same two rounds until nothing more is hidden.
        /// </summary>
        public StepHolder factor()
        {
            StepHolder steps = new StepHolder();
            StepReplacer rep = new StepReplacer();
            string newPoly = null;
            // replaceOutExpr returns the text with replaceable parts swapped for keys recorded in
            // rep.used. Comparing with the input tells whether anything was hidden.
            newPoly = rep.replaceOutExpr(cPolyTxt);
            if(newPoly != cPolyTxt.str)
            {
                steps.merge(new CompoundPolyOper(newPoly, probInfo).simplify());
                foreach(string key in rep.used)
                {
                    // Each placeholder key is replaced by its saved text in every recorded step,
                    // so the explanation shows the real sub-expression.
                    steps.replaceVarWithValue(key, rep.get_val(key));
                }
                // When the simplify produced no step, cPolyTxt keeps its current text.
                if(steps.last != "")
                {
                    cPolyTxt = new CompoundPolyStr(steps.last);
                }
            }
            else
            {
                steps.merge(factorPolyOper());
            }
            //make sure there are no multi sqrt left by removed out nested radicals
            rep = new StepReplacer(true, false, "", false, false);
            newPoly = rep.replaceOutExpr(cPolyTxt);
            if(newPoly != cPolyTxt.str)
            {
                // Recursion through a new instance ends once that instance's replacer returns the
                // text unchanged. The loop below then restores this round's placeholders.
                steps.merge(new CompoundPolyOper(newPoly, probInfo).factor());
                foreach(string key in rep.used)
                {
                    steps.replaceVarWithValue(key, rep.get_val(key));
                }
                cPolyTxt = new CompoundPolyStr(steps.last);
            }
            return steps;
        }
        StepHolder IOperations.Factor()
        {
            return factor();
        }

        /// <summary>
        /// Runs each term through ExprOper.removeExtraParen with this instance's flags and rebuilds
        /// the text term by term. It then strips unneeded parentheses from the whole with
        /// removeParen. A problemComplete result from any term returns at once, leaving cPolyTxt
        /// untouched.
        /// </summary>
        public StepHolder removeExtraParen()
        {
            StepHolder back = new StepHolder();
            StepHolder steps = new StepHolder();
            string newPoly = "";
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                // The result may be null, which is why it is tested before its dividedIt flag is
                // read.
                steps = new ExprOper(expr.str, probInfo, false, _noRational, _divideIt, _forceToSingle, false, false, _dontFactor, false, false, _noExpand, _noDoubleTriple, _noMinimize, false, false).removeExtraParen();
                if(steps != null)
                {
                    _dividedItAlready |= steps.dividedIt;
                }
                // Framing used throughout this class: startPoly is the text already rebuilt from
                // earlier terms and endPoly the text after the current term. A step produced for
                // one term is therefore recorded as the whole expression; for terms A, B, C, while
                // B is handled the frame is A's rebuilt text and C.
                back.startPoly = newPoly;
                back.endPoly = cPolyTxt.getRemainingExpr(expr);
                // A term joined by * keeps its own text and its steps are dropped, so parentheses
                // are not removed from a multiplied factor here.
                if(steps != null && steps.last != "" && expr.oper != "*")
                {
                    newPoly += steps.last;
                    back.merge(steps);
                }
                else
                {
                    newPoly += expr.str;
                }
                if(back.problemComplete)
                {
                    return back;
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            // The frame is cleared first; otherwise removeParen's whole-expression steps would be
            // wrapped in the last term's start and end text.
            back.startPoly = "";
            back.endPoly = "";
            back.merge(removeParen());
            return back;
        }
        /// <summary>
        /// An empty expression gives an empty step list instead of running the pipeline.
        /// </summary>
        public StepHolder simplify()
        {
            if(cPolyTxt.str == "")
            {
                return new StepHolder();
            }
            return simplifyIt(false, "");
        }
        StepHolder IOperations.Simplify()
        {
            return simplify();
        }
        public StepHolder createComposite()
        {
            return new StepHolder();
        }
        /// <summary>
        /// Works like simplifyIt without the first extra-parenthesis removal and cancelling. Root
        /// exponents and root products are cleaned, each term is simplified once and logarithms are
        /// combined. Then either the placeholder route runs (when StepReplacer hides nested roots)
        /// or the repeated simplifyPolyOper loop does. Afterwards placeholders are restored, a
        /// second placeholder round handles roots the first left behind, and logs, root exponents,
        /// root products and decimals get a final pass.
        /// </summary>
        public StepHolder multiply()
        {
            StepHolder steps = new StepHolder();
            StepReplacer rep = new StepReplacer();
            string mainStr = "";
            //pointer to make sure the while loops don't get infinate;
            int pointCount = 0;
            string savedStr = null;
            steps.merge(checkAllExprForRootExp());
            steps.merge(checkRootMultiplication());
            //do the easy steps first;
            //this is mainly because we want to combine the rootexp and rootmult first as much as we can;
            steps.merge(simplifyExpressionsOnce(true, false));
            if(steps.problemComplete)
            {
                return steps;
            }
            steps.merge(combineLogExpr());
            if(steps.problemComplete)
            {
                return steps;
            }

            // savedStr is the text restored into cPolyTxt whenever no step at all has been
            // recorded by the time a current expression is needed.
            savedStr = cPolyTxt.str;
            mainStr = rep.replaceOutExpr(cPolyTxt);
            // If hiding nested parts changes the expression, the placeholder form goes to PolyOper
            // instead of the loop below. The keys are substituted back after the if-else.
            if(!new CompoundPolyStr(mainStr).get_isEquivalentTo(cPolyTxt))
            {
                //do the nested roots thing here;
                steps.merge(new PolyOper(mainStr, probInfo, _noMultiply, false, _noRational, false, _divideIt, false, false, false, true, false, false, false).simplify());
                if(steps.problemComplete)
                {
                    return steps;
                }
                cPolyTxt = new CompoundPolyStr(steps.last);
            }
            else
            {
                if(steps.last != "")
                {
                    cPolyTxt = new CompoundPolyStr(steps.last);
                }
                // Each pass merges one simplifyPolyOper(true) result. Single | and & evaluate
                // every operand and & binds tighter than |. The loop therefore continues only
                // while merge returns true and either cPolyTxt differs from the newest step or ten
                // passes have been reached.
                do
                {
                    pointCount++;
                    if(steps.problemComplete)
                    {
                        return steps;
                    }
                    if(pointCount > 10)
                    {
                        ArrayList crash = null;
                        crash.Add(0);
                    }
                } while (!(!steps.merge(simplifyPolyOper(true)) | cPolyTxt.str == steps.last & pointCount < 10));
                if(steps.problemComplete)
                {
                    return steps;
                }
                if(steps.indeterminateForm)
                {
                    return steps;
                }
                //always do the simple version to make sure we get rid of all the decimals and such
                steps.merge(simplifyPolyOper(steps.last != ""));
            }
            //replacd everything with its respective substr
            foreach(string key in rep.used)
            {
                // Restores the first round's placeholders in every recorded step, whichever branch
                // ran.
                steps.replaceVarWithValue(key, rep.get_val(key));
            }
            // Restoring hidden parts can bring back roots raised to powers, so root exponents are
            // cleaned again before the second round.
            steps.merge(checkAllExprForRootExp());
            if(steps.last != "")
            {
                cPolyTxt = new CompoundPolyStr(steps.last);
            }
            else
            {
                cPolyTxt = new CompoundPolyStr(savedStr);
            }
            // A second replacer, seeded with the current text, catches nested roots left behind by
            // the first round. Its placeholder form is simplified by PolyOper and restored below.
            rep = new StepReplacer(true, false, cPolyTxt.str);
            mainStr = rep.replaceOutExpr(cPolyTxt);
            if(!new CompoundPolyStr(mainStr).get_isEquivalentTo(cPolyTxt))
            {
                //do the nested roots thing here;
                steps.merge(new PolyOper(mainStr, probInfo, _noMultiply, false, _noRational, false, false, false, _dontFactor, false, true, false
                                        , false, false, false).simplify());
                foreach(string key in rep.used)
                {
                    steps.replaceVarWithValue(key, rep.get_val(key));
                }
                if(steps.last != "")
                {
                    cPolyTxt = new CompoundPolyStr(steps.last);
                }
            }
            // This restore runs even when the block above did not, so it applies whatever keys
            // this replacer recorded.
            foreach(string key in rep.used)
            {
                steps.replaceVarWithValue(key, rep.get_val(key));
            }
            if(steps.problemComplete)
            {
                return steps;
            }
            //on some problems do the log rules only after combine
            if(cPolyTxt.hasLog || cPolyTxt.hasRadical)
            {
                steps.merge(simplifyExpressionsOnce(true, false));
            }
            // Without any recorded step, cPolyTxt falls back to the text saved before placeholders
            // were introduced.
            if(steps.last != "")
            {
                cPolyTxt = new CompoundPolyStr(steps.last);
            }
            else
            {
                cPolyTxt = new CompoundPolyStr(savedStr);
            }
            steps.merge(combineLogExpr());
            steps.merge(checkAllExprForRootExp());
            steps.merge(checkRootMultiplication());
            // Decimals left in the text trigger one more simplifyPolyOper pass, but only once at
            // least one step exists.
            if(cPolyTxt.hasDecimal() & steps.last != "")
            {
                steps.merge(simplifyPolyOper(true));
            }
            return steps;
        }
        /// <summary>
        /// Multiplies out each term separately through CompoundExprOper.MultiplyOutExpr(false,
        /// false), framing each term's steps within the whole expression, then reloads cPolyTxt
        /// from the last step. Unlike removeExtraParen, terms joined by * are processed too.
        /// </summary>
        public StepHolder multiplyOutEach()
        {
            StepHolder back = new StepHolder();
            StepHolder subback = new StepHolder();
            string savedPoly = "";
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                subback = new CompoundExprOper(expr.str, probInfo).MultiplyOutExpr(false, false);
                back.startPoly = savedPoly;
                back.endPoly = cPolyTxt.getRemainingExpr(expr);
                if(subback.last != "")
                {
                    savedPoly += subback.last;
                }
                else
                {
                    savedPoly += expr.str;
                }
                back.merge(subback);
                if(back.problemComplete)
                {
                    return back;
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;
        }

        /// <summary>
        /// The main simplification pipeline, also used for limits when forLimit is set, with var
        /// passed to the simplifyForLimit calls. Parentheses, root exponents, root products and
        /// cancelling come first. Each term is then simplified once with products left alone, again
        /// repeatedly with products allowed, and logarithms are combined. The whole-expression
        /// stage, placeholder restore, second nested-root round and final passes follow the same
        /// shape as multiply, and each problemComplete checkpoint returns early.
        /// </summary>
        public StepHolder simplifyIt(bool forLimit, string var)
        {
            StepHolder back = new StepHolder();
            StepReplacer rep = new StepReplacer(true);
            int pointCount = 0;
            // Text containing an empty parenthesis pair is returned untouched with no steps.
            if(cPolyTxt.str.Contains("()"))
            {
                return back;
            }

            back.merge(removeExtraParen());
            back.merge(checkAllExprForRootExp());
            back.merge(checkRootMultiplication());
            back.merge(cancelExpr());
            //always simplify once before chaning anything
            back.merge(simplifyExpressionsOnce(true, false, forLimit));
            if(back.problemComplete)
            {
                return back;
            }
            // simplifyExpressions repeats single passes until one adds nothing, and this call
            // allows products to be multiplied.
            back.merge(simplifyExpressions(false, false));
            if(back.problemComplete)
            {
                return back;
            }

            back.merge(combineLogExpr());

            if(back.problemComplete)
            {
                return back;
            }
            string saveStr = cPolyTxt.str;
            string mainStr = rep.replaceOutExpr(cPolyTxt);
            if(!new CompoundPolyStr(mainStr).get_isEquivalentTo(cPolyTxt))
            {
                //do the nested roots thing here;
                PolyOper subost = new PolyOper(mainStr, probInfo, _noMultiply, false, _noRational, false, _divideIt, false, false, false, true, false, false, false, false);
                // forLimit picks simplifyForLimit, so the placeholder form keeps its limit
                // handling.
                back.merge(forLimit ? subost.simplifyForLimit(var) : subost.simplify());
                if(back.problemComplete)
                {
                    return back;
                }
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            else
            {
                // In the loop branch each term is simplified once more, now with products allowed,
                // before the whole-expression passes.
                back.merge(simplifyExpressionsOnce(false, false, forLimit));
                if(back.last != "")
                {
                    cPolyTxt = new CompoundPolyStr(back.last);
                }
                // Continues while merge returns true and either cPolyTxt differs from the newest
                // step or ten passes are done. Because the guard throws once the count passes ten,
                // ten merging passes in a row end in an exception on the eleventh entry rather
                // than looping forever.
                do
                {
                    pointCount++;
                    if(back.problemComplete)
                    {
                        return back;
                    }
                    if(pointCount > 10)
                    {
                        throw new Exception();
                    }
                } while (back.merge(simplifyPolyOper(true)) && (cPolyTxt.str != back.last || pointCount >= 10));
                if(back.problemComplete)
                {
                    return back;
                }
                // An indeterminate form returns here, before placeholders are restored and before
                // any final pass.
                if(back.indeterminateForm)
                {
                    return back;
                }
                //always do the simple version to make sure we get rid of all the decimals and such;
                back.merge(simplifyPolyOper(back.last != ""));
            }
            // Without this restore, later steps and the root-exponent check would see placeholder
            // keys instead of the hidden sub-expressions.
            foreach(string key in rep.used)
            {
                back.replaceVarWithValue(key, rep.get_val(key));
            }
            //must check one last time since simplify once maybe is simplifed;
            back.merge(checkAllExprForRootExp());
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            else
            {
                cPolyTxt = new CompoundPolyStr(saveStr);
            }
            // Second placeholder round, seeded with the current text. The branch below picks the
            // limit or plain simplify to match forLimit.
            rep = new StepReplacer(true, false, cPolyTxt.str);
            mainStr = rep.replaceOutExpr(cPolyTxt);
            if(!new CompoundPolyStr(mainStr).get_isEquivalentTo(cPolyTxt))
            {
                //do the nested roots thing here;
                if(forLimit)
                {
                    back.merge(new PolyOper(mainStr, probInfo, _noMultiply, false, _noRational, false, false, false, _dontFactor
                                        , false, true, false, false, false, false).simplifyForLimit(var));
                }
                else
                {
                    back.merge(new PolyOper(mainStr, probInfo, _noMultiply, false, _noRational, false, false, false, _dontFactor
                                            , false, true, false, false, false, false).simplify());
                }

            }
            foreach(string key in rep.used)
            {
                back.replaceVarWithValue(key, rep.get_val(key));
            }
            if(back.problemComplete)
            {
                return back;
            }
            //on some problems do the log rules only after combine
            if(cPolyTxt.hasLog || cPolyTxt.hasRadical)
            {
                back.merge(simplifyExpressionsOnce(true, false, forLimit));
            }
            // Falls back to the text saved before any placeholders when no step has been recorded.
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            else
            {
                cPolyTxt = new CompoundPolyStr(saveStr);
            }
            // Closing passes: logs are combined again and root exponents and root products
            // cleaned. A final simplifyPolyOper runs only when decimals remain and some step
            // exists.
            back.merge(combineLogExpr());
            back.merge(checkAllExprForRootExp());
            back.merge(checkRootMultiplication());
            if(cPolyTxt.hasDecimal() & back.last != "")
            {
                back.merge(simplifyPolyOper(true));
            }
            return back;
        }
        /// <summary>
        /// Not the full pipeline: one per-term pass with products allowed and forLimit set, so each
        /// qualifying term goes through ExprOper.simplifyForLimit with var.
        /// </summary>
        public StepHolder simplifyForLimit(string var)
        {
            StepHolder back = new StepHolder();
            back.merge(simplifyExpressionsOnce(false, false, true, var));
            return back;
        }
        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit(var);
        }
        /// <summary>
        /// Checks convergence term by term through ExprOper.checkConvergent. It rebuilds the text
        /// from each term's last step or its own text and reloads cPolyTxt from the final step. A
        /// problemComplete result ends the walk early.
        /// </summary>
        public StepHolder checkConvergent(string var, string start, string lim)
        {
            StepHolder back = new StepHolder();
            string newPoly = "";
            StepHolder subback = null;
            ArrayList exArray = new ArrayList();
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                subback = new ExprOper(expr.str, probInfo).checkConvergent(var, start, lim);
                back.startPoly = newPoly;
                back.endPoly = cPolyTxt.getRemainingExpr(expr);
                if(subback != null && subback.last != "")
                {
                    newPoly += subback.last;
                }
                else
                {
                    newPoly += expr.str;
                }
                back.merge(subback);
                if(back.problemComplete)
                {
                    return back;
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;
        }
        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }
        /// <summary>
        /// Evaluates the limit of each term separately, then acts on the outcome. An indeterminate
        /// form leads to rationalizing when exactly one radical numerator is present. A changed
        /// result without the division or no-limit messages is evaluated again as a whole by
        /// PolyOper. Otherwise the limit is found by direct substitution of lim for var.
        /// </summary>
        public StepHolder evaluateLimit(string lim, string var)
        {
            StepHolder back = new StepHolder();
            string newPoly = "";
            StepHolder subback = null;
            // A separate copy of the entering text, used again when the indeterminate branch
            // starts over.
            CompoundPolyStr savedCPoly = new CompoundPolyStr(cPolyTxt.str);

            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                back.startPoly = newPoly;
                back.endPoly = cPolyTxt.getRemainingExpr(expr);
                // When the next term multiplies this one, the frame gets '(' before and ')' in
                // front of the remaining text, so the step keeps this term grouped as a factor.
                if(expr.id + 1 < cPolyTxt.numberOfTerms && cPolyTxt.getExpr(expr.id + 1).oper == "*")
                {
                    back.startPoly += "(";
                    back.endPoly = ")" + back.endPoly;
                }
                subback = new ExprOper(expr.str, probInfo).evaluateLimit(lim, var);
                subback.increaseDetailOneLevel();
                if(subback != null && subback.last != "")
                {
                    back.merge(subback);
                    newPoly += subback.last;
                }
                else
                {
                    newPoly += expr.str;
                }
            }
            // The frame is cleared before any whole-expression steps are added.
            back.startPoly = "";
            back.endPoly = "";
            if(back.problemComplete)
            {
                return back;
            }
            if(back.indeterminateForm)
            {
                // rats counts radical numerators. With two terms, each term whose numerator has a
                // radical adds one; a single term with a radical counts as one. Only a count of
                // exactly one leads to rationalizeNumerator, so two radical terms, or none, leave
                // the indeterminate result as it is.
                int rats = 0;
                // Works from the text saved at entry, not from the per-term results.
                cPolyTxt = new CompoundPolyStr(savedCPoly.str);
                if(cPolyTxt.numberOfTerms == 2)
                {
                    foreach(CompoundExprStr cExp in cPolyTxt.getExprAll())
                    {
                        if(cExp.numerator.hasRadical)
                        {
                            rats++;
                        }
                    }
                }
                else if(cPolyTxt.numberOfTerms == 1 & cPolyTxt.hasRadical)
                {
                    rats = 1;
                }
                if(rats == 1)
                {
                    back.merge(rationalizeNumerator(lim, var));
                }
            }
            else if(newPoly != cPolyTxt.str && newPoly.IndexOf("Divi") < 0 && !newPoly.Contains("Limit does"))
            {
                // Per-term limits changed the text and no term reported a division or a missing
                // limit, so the combined result is evaluated again as one expression.
                back.merge(new PolyOper(newPoly, probInfo).evaluateLimit(lim, var));
            }
            else
            {
                // Direct substitution step. A single term that is not a fraction and whose
                // coefficient is neither '@' nor '+@' is also simplified. The substitution and
                // simplification are then grouped under one explanation.
                StepHolder prob = new StepHolder();
                prob.add(cPolyTxt.str, "Substitute #" + lim + "# for #" + var + "#.");
                if(new PolyStr(cPolyTxt.str).numberOfTerms == 1 && new PolyStr(cPolyTxt.str).getExpr(0).coefficient != "@"
                    && new PolyStr(cPolyTxt.str).getExpr(0).coefficient != "+@" && !new ExprStr(cPolyTxt.str).IsFraction)
                {
                    prob.merge(new PolyOper(prob.last, probInfo).simplify());
                }
                prob.CreateMoreSteps("Evaluate the limit for #" + cPolyTxt.str + "# by substituting #" + lim + "# for #" + var + "#.");
                back.merge(prob);
            }
            return back;
        }
        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }
        /// <summary>
        /// Differentiates each term through derivativeEach. If the right side of the result is no
        /// longer compound, it is simplified with the left side and '=' as the frame. Before that
        /// simplify, noNegExp is set to false on the shared probInfo, and it stays false for later
        /// users.
        /// </summary>
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName, bool noFirstStep)
        {
            StepHolder back = new StepHolder();
            back.merge(derivativeEach(var, implicitIdent, usedName, noFirstStep));
            if(!new PolyStr(back.rightSide()).IsCompound)
            {
                back.startPoly = back.leftside() + "=";
                probInfo.noNegExp = false;
                back.merge(new PolyOper(back.rightSide(), probInfo).simplify());
                back.startPoly = "";
            }
            return back;
        }
        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName, false);
        }
        /// <summary>
        /// usedName is passed on as the same list object; the local only copies the reference.
        /// </summary>
        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            ArrayList name = usedName;
            return derivative(var, implicitIdent, name);
        }
        /// <summary>
        /// Applies the sum rule. Text without fractional exponents or trig is expanded first, the
        /// sum-rule step is written, each term is differentiated by ExprOper, and the pieces are
        /// joined into one result. It changes shared state: _noDoubleTriple stays true on this
        /// instance and probInfo.hasRoot is set to true for every term.
        /// </summary>
        public StepHolder derivativeEach(string var, ImplicitInfo implicitIdent, ArrayList usedName, bool noFirstStep)
        {
            StepHolder back = new StepHolder();
            StepHolder subback = null;
            string outStr = "";
            string outProb = "";
            string tempStr = null;
            //use this to force it to stay in series form;
            _noDoubleTriple = true;
            //if there are not frac exp then need to try to work with it, but if not then no need to even screw with it;
            if(!cPolyTxt.hasFracExp() & !cPolyTxt.hasTrig)
            {
                _dontFactor = true;
                // Expansion runs while _dontFactor is true, so the expanded form is not factored
                // back before differentiation.
                back.merge(simplifyExpressions(true, false));
                back.merge(multiplyExpr());
                _dontFactor = false;
            }
            // Any remaining * sends the expression through simplify before the terms are split.
            if(cPolyTxt.str.Contains("*"))
            {
                back.merge(simplify());
            }
            // The sum-rule step appears only with more than one term, when first steps are wanted
            // and the problem is not implicit. It puts d/dvar before each term.
            if(cPolyTxt.numberOfTerms > 1 & !noFirstStep & !implicitIdent.IsImplicitProb)
            {
                foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
                {
                    outProb = outProb + "+d/d" + var + " " + expr.str;
                }
                back.add(outProb, "The derivative of a sum of expressions is equal to the sum of the derivative of each expression.  In other words, the property states that #(f+g)'=f'+g'#.");
            }
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.id == 0)
                {
                    if(cPolyTxt.numberOfTerms > 1)
                    {
                        tempStr = "Find the derivative of each expression, beginning with #" + expr.str + "#.";
                    }
                    else
                    {
                        tempStr = "Find the derivative of the expression.";
                    }
                }
                else
                {
                    tempStr = "Next, find the derivative of #" + expr.str + "#.";
                }
                if(!noFirstStep)
                {
                    back.add("d/d" + var + " " + expr.str, tempStr);
                }
                probInfo.hasRoot = true;
                subback = new ExprOper(expr.str, probInfo).derivative(var, implicitIdent, usedName);
                back.merge(subback);
                string tempStr2 = null;
                // A term's derivative may come back as an equation; only its right side is
                // collected.
                if(subback.last.IndexOf("=") >= 0)
                {
                    tempStr2 = new EquationStr(subback.last).RightSide.str;
                }
                else
                {
                    tempStr2 = subback.last;
                }
                // A zero piece is dropped once something has been collected but kept when it is
                // the first one, so a leading constant term puts a 0 at the front of the joined
                // result.
                if(!(new ExprStr(tempStr2).isZero() & outStr != ""))
                {
                    outStr += tempStr2;
                }
            }
            if(cPolyTxt.numberOfTerms > 1)
            {
                // The combined result is framed by 'd/dvar', the expression and '=', so the step
                // reads as an equation.
                back.startPoly = "d/d" + var + " " + cPolyTxt.str + "=";
                back.add(outStr, "The derivative of #" + cPolyTxt.str + "# is #" + outStr + "#.");
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;

        }
        /// <summary>
        /// Rationalizes a two-term expression that contains a fraction. The conjugate flips the
        /// sign of the second term (A-B gives A+B, A+B gives A-B), and the whole is multiplied by
        /// conjugate over conjugate. That product is multiplied out, simplified and multiplied out
        /// again, and the limit of the result is evaluated. Any other shape returns no steps.
        /// </summary>
        public StepHolder rationalizeNumerator(string lim, string var)
        {
            StepHolder back = new StepHolder();
            StepHolder subback = null;
            CompoundPolyStr cExpr = null;
            string tempStr = null;
            CompoundExprStr savedSingleCompound = null;
            if(cPolyTxt.hasFraction)
            {
                cExpr = new CompoundPolyStr(cPolyTxt.str);
                if(cExpr.numberOfTerms == 2)
                {
                    string saveStr = "";
                    // The whole expression, wrapped in parentheses, is read as one compound
                    // expression so its numerator and denominator can each receive the conjugate
                    // factor.
                    savedSingleCompound = new CompoundExprStr("(" + cPolyTxt.str + ")");
                    saveStr += cExpr.getExpr(0).str;
                    if(cExpr.getExpr(1).isNegative)
                    {
                        saveStr += "+" + cExpr.getExpr(1).absNoSign();
                    }
                    else
                    {
                        saveStr += "-" + cExpr.getExpr(1).absNoSign();
                    }
                    tempStr = "(" + cPolyTxt.str + ")*(" + saveStr + ")/(" + saveStr + ")";
                    back.add(tempStr, "Rationalize the numerator.");
                    tempStr = savedSingleCompound.numerator.str + "(" + saveStr + ")/" + savedSingleCompound.denominator.str + "(" + saveStr + ")";
                    subback = new CompoundExprOper(tempStr, probInfo).MultiplyOutExpr(true, false);
                    back.merge(subback);
                    if(back.last != "")
                    {
                        savedSingleCompound = new CompoundExprStr(back.last);
                    }
                    back.merge(new CompoundExprOper(savedSingleCompound.str, probInfo, true, false, false, false, false, false, false, false, false, false, false).simplify());
                    if(back.last != "")
                    {
                        savedSingleCompound = new CompoundExprStr(back.last);
                    }
                    subback = new CompoundExprOper(savedSingleCompound.str, probInfo).MultiplyOutExpr(false, false);
                    back.merge(subback);
                    if(back.last != "")
                    {
                        savedSingleCompound = new CompoundExprStr(back.last);
                    }
                    if(back.last != "")
                    {
                        savedSingleCompound = new CompoundExprStr(back.last);
                    }
                    back.merge(new PolyOper(savedSingleCompound.str, probInfo).evaluateLimit(lim, var));
                }
            }
            return back;
        }
        /// <summary>
        /// Forces everything into one fraction. _dontCheckCombineIt is set first so the simplify
        /// below skips simplifyPolyOper's combine block. setupRational then rewrites every term
        /// over the LCD and combineExpr adds the numerators.
        /// </summary>
        public StepHolder combineToSingle()
        {
            StepHolder back = new StepHolder();
            _dontCheckCombineIt = true;
            back.merge(simplify());
            back.merge(setupRational());
            back.merge(combineExpr());
            return back;
        }
        /// <summary>
        /// Reduces each term on its own, using CompoundExprOper for compound terms and
        /// SimpleExprOper otherwise, and records any dividedIt result in _dividedItAlready. No work
        /// across terms is done.
        /// </summary>
        public StepHolder reduceEachTermOnly()
        {
            StepHolder back = new StepHolder();
            string newPoly = "";
            StepHolder subback = null;
            ArrayList anArray = new ArrayList();
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.IsCompound)
                {
                    subback = new CompoundExprOper(expr.str, probInfo).reduce();
                }
                else
                {
                    subback = new SimpleExprOper(expr.str, probInfo).reduce();
                }
                _dividedItAlready |= subback.dividedIt;
                back.startPoly = newPoly;
                back.endPoly = cPolyTxt.getRemainingExpr(expr);
                if(subback.last != "")
                {
                    newPoly += subback.last;
                }
                else
                {
                    newPoly += expr.str;
                }
                back.merge(subback);
                if(back.problemComplete)
                {
                    return back;
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;
        }
        /// <summary>
        /// Only expressions with a radical are scanned. Each checkRootMultiplicationOnce call
        /// handles the first product of radical terms it finds. This loop reloads cPolyTxt from the
        /// newest step and calls again until a call adds nothing, throwing on the eleventh pass.
        /// </summary>
        public StepHolder checkRootMultiplication()
        {
            StepHolder back = new StepHolder();
            //each time through this it returns the first instance then quites.;
            //so we have to recall the object to the next instance
            int nu = 0;
            if(cPolyTxt.hasRadical)
            {
                do
                {
                    if(back.last != "")
                    {
                        cPolyTxt = new CompoundPolyStr(back.last);
                    }
                    nu++;
                    if(nu > 10)
                    {
                        throw new Exception();
                    }
                }
                while (back.merge(checkRootMultiplicationOnce()));
            }
            return back;
        }
        /// <summary>
        /// Walks the terms while keeping the previous one. When both carry a radical factor and the
        /// current term is joined by *, multiplyRootExpr combines them and the method returns at
        /// once, leaving any further products to the caller's loop. Terms that do not qualify are
        /// appended to the start frame as the walk goes.
        /// </summary>
        public StepHolder checkRootMultiplicationOnce()
        {
            StepHolder back = new StepHolder();
            CompoundExprStr prevExpr = new CompoundExprStr();
            StepHolder subback = new StepHolder();
            foreach(CompoundExprStr currExpr in cPolyTxt.getExprAll())
            {
                if(prevExpr.hasRadicalFactor() & currExpr.hasRadicalFactor())
                {
                    if(currExpr.oper == "*")
                    {
                        back.endPoly = cPolyTxt.getRemainingExpr(currExpr);
                        // The previous term's operator is added to the start frame only when it is
                        // not '-' and the current factor is not negative.
                        if(prevExpr.oper != "-" & !currExpr.isNegative)
                        {
                            back.startPoly += prevExpr.oper;
                        }

                        subback = multiplyRootExpr(prevExpr, currExpr);

                        if(subback.last != "")
                        {
                            back.merge(subback);
                            back.startPoly += subback.last;
                            prevExpr = new CompoundExprStr("");
                            //return at the end of the first one found;
                            return back;
                        }
                        back.startPoly += prevExpr.str;
                    }
                    else
                    {
                        back.startPoly += prevExpr.str;
                        prevExpr = new CompoundExprStr(currExpr.str);
                    }
                }
                else
                {
                    back.startPoly += prevExpr.str;
                    prevExpr = new CompoundExprStr(currExpr.str);
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
                back.startPoly = "";
                back.endPoly = "";
                back.merge(new PolyOper(cPolyTxt.str, probInfo).simplify());
            }
            return back;
        }
        /// <summary>
        /// Runs only when there is a radical. Each term's root powers are cleaned by
        /// CompoundExprOper.cleanAnyRootPowers and the text is rebuilt. If anything changed,
        /// PolyOper simplifies the whole result once before cPolyTxt is reloaded.
        /// </summary>
        public StepHolder checkAllExprForRootExp()
        {
            StepHolder back = new StepHolder();
            StepHolder subback = null;
            string newPoly = "";
            if(cPolyTxt.hasRadical)
            {
                foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
                {
                    subback = new CompoundExprOper(expr.str, probInfo).cleanAnyRootPowers();
                    back.startPoly = newPoly;
                    back.endPoly = cPolyTxt.getRemainingExpr(expr);
                    if(subback.last != "")
                    {
                        newPoly += subback.last;
                    }
                    else
                    {
                        newPoly += expr.str;
                    }
                    back.merge(subback);
                }
                //must also simplify the whole thing if we removed a radical or something isn't canceled correctly
                if(back.last != "")
                {
                    StepHolder subout = new PolyOper(back.last, probInfo).simplify();
                    back.startPoly = "";
                    back.endPoly = "";
                    if(subout.last != "")
                    {
                        back.merge(subout);
                    }
                    cPolyTxt = new CompoundPolyStr(back.last);
                }
            }
            return back;
        }
        /// <summary>
        //check for the factor of polynomial that occurs in each term, if more are found than the other its fine
        //we need that for this function however becasue 3(x+2)+4x(x+2) is much easier to solve than it is to foil
        /// </summary>
        /// <returns></returns>
        public StepHolder checkFactorOutPoly()
        {
            // Tries to factor out a parenthesized polynomial shared by the terms. Each ordinary
            // factor is hidden behind a single letter, the lettered form is factored, and the
            // factors are put back. Only multi-term text with no * and no fraction is tried; trig,
            // radical, log and special factors stay as written.
            StepHolder back = new StepHolder();
            string modPoly = "";
            string tempStr = "";
            int letterCount = 0;
            Hashtable symTable = new Hashtable();
            bool insideParenFound = false;
            if(cPolyTxt.numberOfTerms > 1 & cPolyTxt.str.IndexOf("*") < 0 && !cPolyTxt.hasFraction)
            {
                modPoly = cPolyTxt.str;
                foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
                {
                    foreach(FactorStr fact in expr.numerator.getFactors())
                    {
                        //we only want it from the factors which is only found with in the parens;
                        if(!fact.isTrigFactor() & !fact.isRadicalFactor() & !fact.isLogFactor() & !fact.isSpecialFactor())
                        {
                            do
                            {
                                // Letters start at N and move up one at a time, skipping any
                                // letter already present in cPolyTxt. letterCount never goes back,
                                // so every factor gets its own letter and Hashtable.Add never
                                // meets a duplicate key.
                                tempStr = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("N")) + letterCount));
                                letterCount++;
                            }
                            while (cPolyTxt.charCount(tempStr) != 0);
                            symTable.Add(tempStr, fact.factorOnly);
                            if(fact.insideParen.numberOfTerms > 1)
                            {
                                insideParenFound = true;
                            }
                            // String.Replace swaps every occurrence. A factor repeated in a later
                            // term is therefore already replaced by the earlier letter, so the
                            // later letter never appears in modPoly and substituting it back
                            // changes nothing.
                            modPoly = modPoly.Replace(fact.factorOnly, tempStr);
                            modPoly = modPoly.Replace(fact.insideParen.str, "+" + tempStr);
                        }
                    }
                }
                // The lettered form is factored only when a multi-term parenthesis was hidden, the
                // text actually changed and at most three terms remain. The result is kept only if
                // it collapses to a single term.
                if(insideParenFound && modPoly != cPolyTxt.str && new PolyStr(modPoly).numberOfTerms <= 3)
                {
                    StepHolder subback = new PolyOper(modPoly, probInfo).factor(false);
                    if(subback.last != "" & subback.toPolyStr().numberOfTerms == 1)
                    {
                        back.merge(subback);
                        CompoundFactorStr newFact = new CompoundFactorStr(back.last);
                        if(!newFact.frontTerm.isOne)
                        {
                            // A leading term other than one is recorded in saveFactor.
                            back.saveFactor = newFact.frontTerm.str;
                        }
                        foreach(string key in symTable.Keys)
                        {
                            back.replaceVarWithValue(key, Convert.ToString(symTable[key]));
                        }
                        if(back.last != "")
                        {
                            cPolyTxt = new CompoundPolyStr(back.last);
                            // After substitution each factor may hold unsimplified text, so
                            // CompoundExprOper.simplifyInside cleans inside every factor as one
                            // grouped step.
                            StepHolder subback2 = new CompoundExprOper(cPolyTxt.str, probInfo).simplifyInside();
                            subback2.CreateMoreSteps("Simplify inside each of the factors.");
                            back.merge(subback2);
                            cPolyTxt = new CompoundPolyStr(back.last);
                            PolyStr origPoly = new PolyStr(modPoly);
                            // problemComplete is set only when the lettered form had two terms,
                            // FindDegreeLagrange("N", 3) returns 3 and no N survives in the
                            // result.
                            if(modPoly.Contains("N") && !cPolyTxt.str.Contains("N") && origPoly.numberOfTerms == 2 && new PolyStr(modPoly).FindDegreeLagrange("N", 3) == 3)
                            {
                                back.problemComplete = true;
                            }
                        }
                    }
                }
            }
            return back;
        }

        /// <summary>
        /// Factoring entry for the whole text. Products are multiplied first. With several terms
        /// and a variable, a shared parenthesized factor is tried; if none is found the expression
        /// is simplified. Text without variables is only simplified. A single remaining term is
        /// then factored by CompoundExprOper, and a non-compound multi-term result goes to
        /// SimplePolyOper.factor.
        /// </summary>
        public StepHolder factorPolyOper()
        {
            StepHolder back = new StepHolder();
            StepHolder subback = new StepHolder();
            if(cPolyTxt.str.Contains("*"))
            {
                back.merge(multiplyExpr());
            }
            if(cPolyTxt.numberOfTerms > 1)
            {
                if(cPolyTxt.hasVariable())
                {
                    back.merge(checkFactorOutPoly());
                    if(back.last == "")
                    {
                        // The flag is saved and restored around simplify, so the forced merge into
                        // one fraction does not happen as part of factoring.
                        bool keepCombineIt = this._forceToSingle;
                        this._forceToSingle = false;
                        back.merge(simplify());
                        this._forceToSingle = keepCombineIt;
                    }
                }
                else
                {
                    back.merge(simplify());
                }
            }
            if(cPolyTxt.numberOfTerms == 1 && !back.problemComplete)
            {
                subback = new CompoundExprOper(cPolyTxt.str, probInfo, _noMultiply, false, _forceToSingle).factor();
                if(subback.last != "")
                {
                    cPolyTxt = new CompoundPolyStr(subback.last);
                }
                back.merge(subback);
            }
            else if(!cPolyTxt.isCompound)
            {
                back.merge(new SimplePolyOper(cPolyTxt.str, probInfo).factor());
            }
            return back;
        }

        /// <summary>
        /// One whole-expression pass used by the simplify loops. Order: parentheses, cancelling
        /// across products, parentheses again, multiplying products, per-term simplification (when
        /// modified or something changed), log combination and merging the plain terms that sit
        /// among fractions. The combine-into-one-fraction block follows, then SimplePolyOper once
        /// the text is no longer compound. Several checkpoints return early when the text stops
        /// being compound or the problem completes.
        /// </summary>
        public StepHolder simplifyPolyOper(bool modified)
        {
            StepHolder back = new StepHolder();
            if(!noParen)
            {
                back.merge(removeParen());
            }
            // Once the text is not compound the remaining passes are skipped. Here that happens
            // before SimplePolyOper is reached, so a non-compound input gets only the parenthesis
            // pass.
            if(!cPolyTxt.isCompound)
            {
                return back;
            }
            back.merge(cancelExpr());
            back.merge(removeParen());
            back.merge(multiplyExpr());
            if(modified || back.last != "")
            {
                back.merge(simplifyExpressions(_noMultiply));
            }
            if(!cPolyTxt.isCompound)
            {
                return back;
            }
            if(back.problemComplete)
            {
                return back;
            }

            back.merge(combineLogExpr());
            back.merge(combineSimpleFractions());
            if(back.problemComplete)
            {
                return back;
            }
            if(!noParen)
            {
                back.merge(removeParen());
            }
            if(!_dontCheckCombineIt)
            {
                // Combines into one fraction when combineIt agrees or _forceToSingle is set, and
                // the text has a fraction, is compound, has more than one term and _divideIt is
                // off. Single | and & evaluate every operand, so combineIt runs even when
                // _forceToSingle already decides the first part.
                if((cPolyTxt.combineIt(_forceToSingle, _divideIt) | _forceToSingle) & cPolyTxt.hasFraction & cPolyTxt.isCompound & !_divideIt
                    & cPolyTxt.numberOfTerms > 1)
                {
                    // If cPolyTxt holds steps in saveCombineTestSteps, they are reused as the
                    // combination. Otherwise products are multiplied, the terms are set over the
                    // LCD and then added.
                    if(cPolyTxt.saveCombineTestSteps == null)
                    {
                        back.merge(multiplyExpr());
                        back.merge(setupRational());
                        back.merge(combineExpr());
                    }
                    else
                    {
                        back.merge(cPolyTxt.saveCombineTestSteps);

                        cPolyTxt = new CompoundPolyStr(back.last);
                    }
                }

                if(back.problemComplete)
                {
                    return back;
                }
            }
            if(!noParen)
            {
                back.merge(removeParen());
            }
            // A text that has stopped being compound is finished by SimplePolyOper with the
            // single-fraction, orig and divide flags.
            if(!cPolyTxt.isCompound)
            {
                back.merge(new SimplePolyOper(cPolyTxt.str, probInfo, _forceToSingle, _orig, _divideIt).simplify());
                if(back.last != "")
                {
                    cPolyTxt = new CompoundPolyStr(back.last);
                }
            }
            return back;
        }

        /// <summary>
        /// Only text with a logarithm is scanned. combineLogExprOnce joins one pair per call, and
        /// this loop reloads cPolyTxt and calls again until a call adds nothing, throwing on the
        /// eleventh pass. Any change is then factored once with factor(false) through PolyOper,
        /// using this instance's flags.
        /// </summary>
        public StepHolder combineLogExpr()
        {
            StepHolder back = new StepHolder();
            int pointCount = 0;
            if(cPolyTxt.hasLog)
            {
                do
                {
                    if(back.last != "")
                    {
                        cPolyTxt = new CompoundPolyStr(back.last);
                    }
                    pointCount++;
                    if(pointCount > 10)
                    {
                        throw new Exception();
                    }
                } while (back.merge(combineLogExprOnce()));
                //must cancel these parens after the add or we get ln(3(ln(x))) or something equally disturbing;
            }
            if(back.last != "")
            {
                back.merge(new PolyOper(back.last, probInfo, false, _forceToSingle, _noRational, _orig, _divideIt, false, _dontFactor, false, true).factor(false));
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;
        }

        /// <summary>
        /// Finds the first pair of distinct terms for which isLogOnly holds, each a single
        /// logarithm with no power and the same base, and writes them as one logarithm. The sign of
        /// each term's front factor picks product or quotient, and the new argument gets its front
        /// parenthesis removed. The method returns after one pair.
        /// </summary>
        public StepHolder combineLogExprOnce()
        {
            StepHolder back = new StepHolder();
            string newArg = null;
            ArrayList usedExpr = new ArrayList();
            ArrayList usedIntoLog = new ArrayList();
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                string logProb = "";
                if(expr.numerator.hasLogFactor() & !expr.denominator.hasLogFactor())
                {
                    LogTermStr aLog = new LogTermStr(expr.str);
                    if(!aLog.hasMoreThanOneLog & !aLog.power.isNotOne)
                    {
                        foreach(CompoundExprStr addExpr in cPolyTxt.getExprAll())
                        {
                            LogTermStr bLog = new LogTermStr(addExpr.str);
                            if(aLog.hasLogFactor() & bLog.hasLogFactor() && !bLog.hasMoreThanOneLog & !bLog.power.isNotOne
                                    & aLog.baseIdent == bLog.baseIdent & !(expr.id == addExpr.id) & expr.isLogOnly() & addExpr.isLogOnly())
                            {
                                // Both terms negated: the argument becomes one over the product,
                                // with the second term's inside first, e.g. -log2(a)-log2(b) gives
                                // 1/(b)(a).
                                if(addExpr.frontExpr.isNegOne() & expr.frontExpr.isNegOne())
                                {
                                    logProb = "1/(" + bLog.inside.str + ")(" + aLog.inside.str + ")";
                                }
                                else if(expr.frontExpr.isNegOne())
                                {
                                    //-log2(3y)+log2(2x)=log2(2x/3y)
                                    logProb = "(" + bLog.inside.str + ")/(" + aLog.inside.str + ")";
                                }
                                else if(addExpr.frontExpr.isNegOne())
                                {
                                    //log2(3y)-log2(2x)=log2(3y/2x)
                                    logProb = "(" + aLog.inside.str + ")/(" + bLog.inside.str + ")";
                                }
                                else
                                {
                                    //log2(3y)+log2(2x)=log2((3y)(2x))
                                    logProb = "(" + aLog.inside.str + ")(" + bLog.inside.str + ")";
                                }
                                StepHolder savedSteps = new CompoundExprOper(logProb, probInfo).removeParenFront();
                                //just incase there is a minus to remove;
                                if(savedSteps != null && savedSteps.last != "")
                                {
                                    logProb = new CompoundExprStr(savedSteps.last).removeMultDot().addplus();
                                }
                                // All terms other than the pair are gathered into the end frame
                                // before startPoly is set.
                                foreach(CompoundExprStr newExpr in cPolyTxt.getExprAll())
                                {
                                    if(!(newExpr.id == expr.id) & !(newExpr.id == addExpr.id))
                                    {
                                        back.endPoly += newExpr.str;
                                    }
                                }
                                newArg = logProb;
                                // startPoly rebuilds the log prefix from the first term's base and
                                // opening parenthesis. endPoly closes it and appends the other
                                // terms.
                                back.startPoly = "+@log" + aLog.baseWithMarks + aLog.getOpenParen;
                                //The endPoly is going to be rough and it's going to consist of the rest of the stuff
                                back.endPoly = aLog.getCloseParen + "&" + back.endPoly;
                                back.add(newArg, "Combine the logarithmic expressions using the product rule of logarithms.");
                                // The combined argument is simplified at once, inside the same
                                // frame.
                                back.merge(new PolyOper(newArg, probInfo).simplify());
                                return back;
                            }
                        }
                    }
                }
            }
            return back;
        }
        public StepHolder rationalAndCombineTest()
        {
            // The same pair of steps combineToSingle ends with, but without simplifying first and
            // without setting _dontCheckCombineIt.
            StepHolder back = new StepHolder();
            //setup rational on a COLLECTION not on just one;
            back.merge(setupRational());
            back.merge(combineExpr());
            return back;
        }
        /// <summary>
        /// Factors only fraction terms, through ExprOper with dontMultiply and _noRational; other
        /// terms are copied. A problemComplete result returns early.
        /// </summary>
        public StepHolder factorExpr(bool dontMultiply)
        {
            StepHolder back = new StepHolder();
            string newPoly = "";
            StepHolder subback = null;
            ArrayList anArray = new ArrayList();
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.IsFraction)
                {
                    subback = new ExprOper(expr.str, probInfo, dontMultiply, _noRational).factor();
                    back.startPoly = newPoly;
                    back.endPoly = cPolyTxt.getRemainingExpr(expr);
                    if(subback.last != "")
                    {
                        newPoly += subback.last;
                    }
                    else
                    {
                        newPoly += expr.str;
                    }
                    back.merge(subback);
                    if(back.problemComplete)
                    {
                        return back;
                    }
                }
                else
                {
                    newPoly += expr.str;
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;
        }
        /// <summary>
        /// Divides out fraction terms whose denominator has no factors, through
        /// CompoundExprOper.divideOutExpr. Other terms are copied, and cPolyTxt is reloaded from
        /// the last step.
        /// </summary>
        public StepHolder divideExpr(bool dontMultiply)
        {
            StepHolder back = new StepHolder();
            string newPoly = "";
            StepHolder subback = null;
            ArrayList anArray = new ArrayList();
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.IsFraction && expr.denominator.FactorCount == 0)
                {
                    subback = new CompoundExprOper(expr.str, probInfo, false, true).divideOutExpr();
                    back.startPoly = newPoly;
                    back.endPoly = cPolyTxt.getRemainingExpr(expr);
                    if(subback.last != "")
                    {
                        newPoly += subback.last;
                    }
                    else
                    {
                        newPoly += expr.str;
                    }
                    back.merge(subback);
                    if(back.problemComplete)
                    {
                        return back;
                    }
                }
                else
                {
                    newPoly += expr.str;
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;
        }
        /// <summary>
        /// Repeats simplifyExpressionsOnce until a pass adds nothing or the problem completes. The
        /// loop condition reads: keep going while merge returns true and problemComplete is false.
        /// </summary>
        public StepHolder simplifyExpressions(bool dontMultiply, bool noReduce)
        {
            StepHolder back = new StepHolder();
            StepHolder steps = new StepHolder();
            string originalPoly = null;
            //this keeps simplifying it until we can't do it anymore
            do
            {
                originalPoly = cPolyTxt.str;
                steps = new StepHolder();
                steps.merge(simplifyExpressionsOnce(dontMultiply, noReduce, false));
                //if step holder is empty after simplifying then there is no need to simplify it again
                if(steps.last == originalPoly)
                {
                    steps = new StepHolder();
                }
            }
            while (!(!back.merge(steps) | back.problemComplete));
            return back;
        }
        public StepHolder simplifyExpressions(bool dontMultiply)
        {
            return simplifyExpressions(dontMultiply, false);
        }
        /// <summary>
        //simplify each monomial individually;
        /// </summary>
        /// <returns></returns>
        public StepHolder simplifyExpressionsOnce(bool dontMultiply, bool noReduce, bool forLimit, string var)
        {
            // Simplifies individual terms once. A term is handled only if its text without the
            // front operator is longer than two characters and it is nested at least as deeply as
            // the whole expression or contains an absolute value or log. A term like +x is copied
            // as is. Limits go through ExprOper.simplifyForLimit, everything else through
            // PolyOper.simplify with this instance's flags.
            StepHolder back = new StepHolder();
            string newPoly = "";
            StepHolder subback = null;
            bool isCompound = false;
            // isCompound tells ExprOper whether the term sits among other terms.
            if(cPolyTxt.numberOfTerms > 1)
            {
                isCompound = true;
            }
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.removeFrontOper().Length > 2)
                {
                    if(expr.parenDepth >= cPolyTxt.parenDepth || expr.hasABS || expr.hasLog)
                    {
                        if(forLimit)
                        {
                            subback = new ExprOper(expr, probInfo, dontMultiply, _noRational, _divideIt, _forceToSingle, false, noReduce, _dontFactor, false, false
                                                , _noExpand, _noDoubleTriple, _noMinimize, isCompound, _multiplyIt, cPolyTxt.get_nextOper(expr)).simplifyForLimit(var);
                        }
                        else
                        {
                            subback = new PolyOper(expr.removeFrontPlusOrStar(), probInfo)
                                {
                                    DontMultiply = dontMultiply,
                                    NoRational = _noRational,
                                    DivideIt = _divideIt,
                                    ForceToSingle = _forceToSingle,
                                    DontFactor = _dontFactor,
                                    NoExpand = _noExpand,
                                    NoDoubleTriple = _noDoubleTriple,
                                    NoMinimize = _noMinimize,
                                }.simplify();
                        }
                        if(subback != null)
                        {
                            _dividedItAlready = _dividedItAlready || subback.dividedIt;
                        }
                        // For a '-' term the start frame gets no operator; for '+' or '*' the
                        // operator is appended to it.
                        back.startPoly = newPoly + (expr.oper == "-" ? "" : expr.oper);
                        back.endPoly = cPolyTxt.getRemainingExpr(expr);
                        if(subback.last != "")
                        {
                            newPoly += subback.last;
                        }
                        else
                        {
                            newPoly += expr.str;
                        }
                        back.merge(subback);
                        continue;
                    }
                    else
                    {
                        newPoly += expr.str;
                        continue;
                    }
                }
                newPoly += expr.str;
            }
            if(back.problemComplete)
            {
                return back;
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
                return back;
            }
            return back;
        }
        public StepHolder simplifyExpressionsOnce(bool dontMultiply, bool noReduce)
        {
            return simplifyExpressionsOnce(dontMultiply, noReduce, false);
        }
        public StepHolder simplifyExpressionsOnce(bool dontMultiply, bool noReduce, bool forLimit)
        {
            return simplifyExpressionsOnce(dontMultiply, noReduce, forLimit, "");
        }

        /// <summary>
        /// Multiplies products one pair at a time until a pass adds nothing, reloading cPolyTxt
        /// from the newest step. pointCount starts at -1, so after the loop it equals the number of
        /// productive passes. Two or more multiplications are grouped under one 'multiply all the
        /// factors' step; a single one stays as it is. A 52nd pass throws.
        /// </summary>
        private StepHolder multiplyExpr()
        {
            StepHolder back = new StepHolder();
            string savedPoly = cPolyTxt.str;
            int pointCount = -1;
            do
            {
                if(back.stepCount != 0)
                {
                    cPolyTxt = new CompoundPolyStr(back.last);
                }
                pointCount++;
                if(pointCount > 50)
                {
                    throw(new Exception());
                }
            } while (back.merge(multiplyExprOnce(cPolyTxt)));
            if(pointCount > 1)
            {
                back.CreateMoreSteps("Multiply all the factors in #" + savedPoly + "#.");
            }
            return back;
        }

        /// <summary>
        /// Cancels common factors across products, but only for multi-term text without mixed
        /// numbers. It handles one pair per cancelExprOnce call, reloads cPolyTxt between calls and
        /// throws on the eleventh pass. The collected steps are grouped under one cancel
        /// explanation.
        /// </summary>
        private StepHolder cancelExpr()
        {
            StepHolder back = new StepHolder();
            string savedPoly = cPolyTxt.str;
            int pointCount = 0;
            if(cPolyTxt.numberOfTerms > 1 && !cPolyTxt.hasMixedNumber())
            {
                do
                {
                    if(back.stepCount != 0)
                    {
                        cPolyTxt = new CompoundPolyStr(back.last);
                    }
                    pointCount++;
                    if(pointCount > 10)
                    {
                        throw new Exception();
                    }
                } while (back.merge(cancelExprOnce(cPolyTxt)));
                back.CreateMoreSteps("Cancel all common factors from the expressions.");
            }
            return back;
        }
        /// <summary>
        /// Undefined points are reported in set notation through findDomain's undefinedOnly mode.
        /// </summary>
        public StepHolder findUndefined(bool whereDenomIsZeroOnly = false)
        {
            return findDomain(true, true, whereDenomIsZeroOnly);
        }
        /// <summary>
        /// Domain in set notation with the default options.
        /// </summary>
        public StepHolder findDomain()
        {
            return findDomain(false, true, false);
        }

        /// <summary>
        /// Collects, without duplicates, the equation and inequality strings that decide where the
        /// expression is defined (findDefined) or undefined (undefinedOnly). Denominators give
        /// '=+0' conditions, trig factors give periodic or range conditions, and logs and even
        /// roots give sign conditions. Every nested argument is scanned again recursively. newVar
        /// names the integer in periodic conditions.
        /// </summary>
        List<string> domainHelp(CompoundPolyStr poly, string newVar, bool undefinedOnly = false, bool findDefined = false, bool whereDenomIsZeroOnly = false)
        {
            List<string> final = new List<string>();
            foreach(CompoundExprStr expr in poly.getExprAll())
            {
                if(expr.hasVariableNoConst)
                {
                    Collection<FactorStr> facts = expr.numerator.getFactors();
                    // A variable denominator yields a 'denominator =+0' condition unless
                    // findDefined is set. Its factors join the numerator's, so their own roots,
                    // logs and trig are scanned too. With whereDenomIsZeroOnly, nothing else about
                    // the term is collected.
                    if(expr.IsFraction && expr.denominator.hasVariableNoConst)
                    {
                        foreach(FactorStr denFact in expr.denominator.getFactors())
                        {
                            facts.Add(denFact);
                        }
                        string denomIneq = new PolyOper(expr.denominator.str, probInfo).removeExtraParen().lastOrOriginal(expr.denominator.str);
                        if(!final.Contains(denomIneq + "=+0") && !findDefined)
                        {
                            final.Add(denomIneq + "=+0");
                        }
                        if(whereDenomIsZeroOnly) continue;
                    }
                    if(!whereDenomIsZeroOnly)
                    {
                        // A negative exponent on the front term becomes a reciprocal set equal to
                        // zero, after the front term is raised to -1 and simplified.
                        if(expr.numerator.frontTerm.hasNegExp && !findDefined)
                        {
                            StepHolder sub = new PolyOper("(" + expr.numerator.frontTerm.str + ")^-1^", probInfo).simplify();
                            if(!final.Contains("+1/(" + sub.last + ")=+0"))
                            {
                                final.Add("+1/(" + sub.last + ")=+0");
                            }
                        }
                        foreach(FactorStr fact in facts)
                        {
                            if(fact.hasVariableNoConst)
                            {
                                // A factor whose parenthesis holds several terms is scanned as a
                                // polynomial of its own, keeping both mode flags.
                                if(fact.insideParen.numberOfTerms > 1)
                                {
                                    foreach(string condition in domainHelp(new CompoundPolyStr(fact.insideParen.str), newVar, undefinedOnly, findDefined))
                                    {
                                        if(!final.Contains(condition))
                                            final.Add(condition);
                                    }
                                    continue;
                                }


                                if(fact.hasTrig)
                                {
                                    TrigTermStr trig = new TrigTermStr(fact.str);
                                    string trigVar = trig.inside.getVar(0);
                                    // Tan and sec get one form of 'argument = … newVar' condition
                                    // and cot and csc another, each tagged ':newVar is an
                                    // integer'; findDomain splits on ':' to recognize them. These
                                    // are added in every mode, and the argument is then scanned
                                    // with both flags off.
                                    if((trig.isTan() || trig.isSec()))
                                    {
                                        if(!final.Contains(trig.inside.str + "=`/2\\`" + newVar + ":" + newVar + " is an integer"))
                                        {
                                            final.Add(trig.inside.str + "=`/2\\`" + newVar + ":" + newVar + " is an integer");
                                        }
                                    }
                                    else if((trig.isCot() || trig.isCsc()))
                                    {
                                        if(!final.Contains(trig.inside.str + "=`\\`" + newVar + ":" + newVar + " is an integer"))
                                        {
                                            final.Add(trig.inside.str + "=`\\`" + newVar + ":" + newVar + " is an integer");
                                        }
                                    }
                                    else if(trig.isArcSin() || trig.isArcCos())
                                    {
                                        // Arcsin and arccos are undefined outside -1 to 1, so two
                                        // separate conditions are added. Arcsec and arccsc are
                                        // undefined strictly between -1 and 1, so one condition is
                                        // added.
                                        if(!final.Contains(trig.inside.str + "<-1"))
                                        {
                                            final.Add(trig.inside.str + "<-1");
                                        }
                                        if(!final.Contains(trig.inside.str + ">1"))
                                        {
                                            final.Add(trig.inside.str + ">1");
                                        }
                                    }
                                    else if(trig.isArcSec() || trig.isArcCsc())
                                    {
                                        if(!final.Contains("-1<" + trig.inside.str + "<1"))
                                        {
                                            final.Add("-1<" + trig.inside.str + "<1");
                                        }
                                    }
                                    foreach(string condition in domainHelp(new CompoundPolyStr(trig.inside.str), newVar, false, false))
                                    {
                                        if(!final.Contains(condition))
                                            final.Add(condition);
                                    }
                                    continue;
                                }



                                else if(fact.hasLog)
                                {
                                    LogTermStr log = new LogTermStr(fact.str);
                                    string logVar = log.inside.str;
                                    // Log sign conditions depend on the mode: argument <=0 for
                                    // undefined points, argument >0 for defined ones, none
                                    // otherwise. The argument is then scanned with both flags off,
                                    // so nested denominators still appear as '=+0' conditions
                                    // while nested logs and roots add no sign condition.
                                    if(undefinedOnly)
                                    {
                                        if(!final.Contains(logVar + "<=0"))
                                        {
                                            final.Add(logVar + "<=0");
                                        }
                                    }
                                    else if(findDefined)
                                    {
                                        if(!final.Contains(logVar + ">0"))
                                        {
                                            final.Add(logVar + ">0");
                                        }
                                    }
                                    foreach(string condition in domainHelp(new CompoundPolyStr(logVar), newVar, false, false))
                                    {
                                        if(!final.Contains(condition))
                                            final.Add(condition);
                                    }
                                    continue;
                                }
                                else if(fact.hasRadical)
                                {
                                    string radStr = fact.insideParen.str;
                                    // With no parenthesis inside the factor, the whole factor text
                                    // is parsed as the radical.
                                    if(radStr == "")
                                    {
                                        radStr = fact.str;
                                    }
                                    RadicalTermStr rad = new RadicalTermStr(radStr);
                                    // Only even indexes produce a sign condition. An index of 3,
                                    // for example, adds nothing, but its radicand is still scanned
                                    // for denominators.
                                    if(rad.index % 2 == 0)
                                    {
                                        if(undefinedOnly)
                                        {
                                            if(!final.Contains(rad.insideRadical.str + "<0"))
                                            {
                                                final.Add(rad.insideRadical.str + "<0");
                                            }
                                        }
                                        else if(findDefined)
                                        {
                                            if(!final.Contains(rad.insideRadical.str + ">=0"))
                                            {
                                                final.Add(rad.insideRadical.str + ">=0");
                                            }
                                        }
                                    }
                                    foreach(string condition in domainHelp(new CompoundPolyStr(rad.insideRadicalParen), newVar, false, false))
                                    {
                                        if(!final.Contains(condition))
                                            final.Add(condition);
                                    }
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            return final;
        }

        /// <summary>
        /// Builds the domain, or with undefinedOnly the set of undefined points, as explanation
        /// steps. Bare trig functions of the variable and variable-free text get fixed answers.
        /// Otherwise domainHelp supplies defined-conditions and undefined-conditions, and
        /// SolutionHandler solves each one while carrying critical values and the solution set. The
        /// answer is written in interval and set notation, and graph input, asymptotes and
        /// allRealNumbers are set on the result.
        /// </summary>
        public StepHolder findDomain(bool undefinedOnly, bool setNotation, bool whereDenomIsZeroOnly = false)
        {
            StepHolder back = new StepHolder();
            string saveOriginal = cPolyTxt.str;
            ProbStep inequalities = new ProbStep();
            string var = cPolyTxt.getVarNoConstants(0);
            List<string> domainIneqs = new List<string>();
            // removeExtraParen rewrites cPolyTxt; only the cleaned text is used here, and its
            // steps are not kept.
            removeExtraParen();
            string newVar = null;
            // The integer name in periodic conditions avoids an n already in the expression: m is
            // used then, n otherwise.
            if(cPolyTxt.str.Contains("n")) { newVar = "m"; } else { newVar = "n"; }
            if(!cPolyTxt.hasLog)
            {
                this._noDoubleTriple = true;
            }
            ProbStep outStep = new ProbStep();
            // Shortcut for a single trig term that is not a radical or fraction and whose argument
            // is exactly the variable. Tan and sec form one if-else chain, and cot, csc, arcsec
            // and arccsc another. A tan term with a different argument therefore still reaches the
            // second chain and then the general path.
            if(cPolyTxt.numberOfTerms == 1 && cPolyTxt.hasTrig && !cPolyTxt.isRadical && !new CompoundExprStr(cPolyTxt.str).IsFraction)
            {
                string trigIng = new TrigTermStr(cPolyTxt.str).inside.replaceFrontPlus();
                // trigIng is the argument without its front plus and trigVar its first
                // non-constant variable; the shortcut applies only when they are equal. With no
                // variable in the argument, x is used.
                string trigVar = new TrigTermStr(cPolyTxt.str).inside.getVarNoConstants(0).TrimStart('+');
                if(trigVar == "") trigVar = "x";
                back.graphInput = back.getGraphInput(saveOriginal);
                if(cPolyTxt.hasTan)
                {
                    if(trigIng == trigVar)
                    {
                        if(setNotation)
                        {
                            outStep.Add(new Explanation("Since {0}, {1} is undefined where {2}. In this case, {1} is defined for all angles {3} except {4} for all integers {5}.", "tan(x)=sin(x)/cos(x)", "tan(x)", "cos(x)=0", trigVar, "`/2\\`n", "n"));
                            outStep.Add(new Explanation("{0}", "(-INFINITY,INFINITY)"));
                            outStep.Add(new Explanation("{0} All angles {1} except {2} for all integers {3}", "<Z>SET," + trigVar + "|" + trigVar + "<Z>E<z><Z>R<z><z>", trigVar, "`/2\\`n", "n"));
                            back.Add(outStep);
                        }
                        else
                        {
                            back.add("(-INFINITY,INFINITY)", "In this case, #tan(x)# is defined for all angles #" + trigVar + "# except ## for all integers #n#.");
                        }
                        // domainIsPeriodic marks the answer as repeating exclusions.
                        back.domainIsPeriodic = true;
                        return back;
                    }
                }
                else if(cPolyTxt.hasSec & trigIng == trigVar)
                {
                    if(setNotation)
                    {
                        outStep.Add(new Explanation("Since {0}, {1} is undefined where {2}. In this case, {1} is defined for all angles {3} except {4} for all integers {5}.", "sec(x)=1/cos(x)", "sec(x)", "cos(x)=0", trigVar, "`/2\\`n", "n"));
                        outStep.Add(new Explanation("{0}", "(-INFINITY,INFINITY)"));
                        outStep.Add(new Explanation("{0} All angles {1} except {2} for all integers {3}", "<Z>SET," + trigVar + "|" + trigVar + "<Z>E<z><Z>R<z><z>", trigVar, "`/2\\`n", "n"));
                        back.Add(outStep);
                    }
                    else
                    {
                        back.add("(-INFINITY,INFINITY)", "#sec(x)=1/cos(x)#, so #sec(x)# is undefined where #cos(x)=0#. In this case, #sec(x)# is defined for all angles #" + trigVar + "# except #`/2\\`n# for all integers #n#.");
                    }
                    back.domainIsPeriodic = true;
                    return back;
                }
                if(cPolyTxt.hasCot)
                {
                    if(trigIng == trigVar)
                    {
                        if(setNotation)
                        {
                            outStep.Add(new Explanation("Since {0}, {1} is undefined where {2}. In this case, {1} is defined for all angles {3} except {4} for all integers {5}.", "cot(x)=cos(x)/sin(x)", "cot(x)", "sin(x)=0", trigVar, "`n", "n"));
                            outStep.Add(new Explanation("{0}", "(-INFINITY,INFINITY)"));
                            outStep.Add(new Explanation("{0} All angles {1} except {2} for all integers {3}", "<Z>SET," + trigVar + "|" + trigVar + "<Z>E<z><Z>R<z><z>", trigVar, "`n", "n"));
                            back.Add(outStep);
                        }
                        else
                        {
                            back.add("(-INFINITY,INFINITY)", "#cot(x)=cos(x)/sin(x)#, so #cot(x)# is undefined where #sin(x)=0#. In this case, #cot(x)# is defined for all angles #" + trigVar + "# except #`n# for all integers #n#.");
                        }
                        back.domainIsPeriodic = true;
                        return back;
                    }
                }
                else if(cPolyTxt.hasCsc)
                {
                    if(trigIng == trigVar)
                    {
                        if(setNotation)
                        {
                            outStep.Add(new Explanation("Since {0}, {1} is undefined where {2}. In this case, {1} is defined for all angles {3} except {4} for all integers {5}.", "csc(x)=1/sin(x)", "csc(x)", "sin(x)=0", trigVar, "`n", "n"));
                            outStep.Add(new Explanation("{0}", "(-INFINITY,INFINITY)"));
                            outStep.Add(new Explanation("{0} All angles {1} except {2} for all integers {3}", "<Z>SET," + trigVar + "|" + trigVar + "<Z>E<z><Z>R<z><z>", trigVar, "`n", "n"));
                            back.Add(outStep);
                        }
                        else
                        {
                            back.add("(-INFINITY,INFINITY)", "#csc(x)=1/sin(x)#, so #csc(x)# is undefined where #sin(x)=0#. In this case, #csc(x)# is defined for all angles #" + trigVar + "# except #`n# for all integers #n#.");
                        }
                        back.domainIsPeriodic = true;
                        return back;
                    }
                }
                else if(cPolyTxt.hasArcSec)
                {
                    if(trigIng == trigVar)
                    {
                        if(setNotation)
                        {
                            outStep.Add(new Explanation("The domain is all valid {0} values.", "x"));
                            outStep.Add(new Explanation("{0}", "(-INFINITY,-1)<Z>U<z>(1,INFINITY)"));
                            outStep.Add(new Explanation("{0}", "<Z>SET," + trigVar + "|" + trigVar + "<-1or" + trigVar + ">1<z>"));
                            back.Add(outStep);
                        }
                        else
                        {
                            outStep.Add(new Explanation("The domain is all valid {0} values.", "x"));
                            outStep.Add(new Explanation("{0}", "(-INFINITY,-1)<Z>U<z>(1,INFINITY)"));
                            back.Add(outStep);
                        }
                        back.domainIsPeriodic = true;
                        return back;
                    }
                }
                else if(cPolyTxt.hasArcCsc)
                {
                    if(trigIng == trigVar)
                    {
                        if(setNotation)
                        {
                            outStep.Add(new Explanation("The domain is all valid {0} values.", "x"));
                            outStep.Add(new Explanation("{0}", "(-INFINITY,-1)<Z>U<z>(1,INFINITY)"));
                            outStep.Add(new Explanation("{0}", "<Z>SET," + trigVar + "|" + trigVar + "<-1or" + trigVar + ">1<z>"));
                            back.Add(outStep);
                        }
                        else
                        {
                            outStep.Add(new Explanation("The domain is all valid {0} values.", "x"));
                            outStep.Add(new Explanation("{0}", "(-INFINITY,-1)<Z>U<z>(1,INFINITY)"));
                            back.Add(outStep);
                        }
                        back.domainIsPeriodic = true;
                        return back;
                    }
                }
            }
            // Variable-free text is defined everywhere: allRealNumbers is set and the fixed
            // message is returned in the requested form.
            if(!cPolyTxt.hasVariableNoConst)
            {
                back.allRealNumbers = true;
                if(undefinedOnly)
                {
                    back.add("Defined on all real numbers", "Since the expression contains no variables, it is defined on all real numbers.");
                    back.graphInput = back.getGraphInput(saveOriginal);
                    return back;
                }
                if(setNotation)
                {
                    outStep.Add(new Explanation("Since there are no variables in the expression, the domain is all real numbers."));
                    outStep.Add(new Explanation("{0}", "(-INFINITY,INFINITY)"));
                    outStep.Add(new Explanation("{0}", "<Z>SET,x|x<Z>E<z><Z>R<z><z>"));
                    back.Add(outStep);
                }
                else
                {
                    back.add("(-INFINITY,INFINITY)", "Since there are no variables in the expression, the domain is all real numbers.");
                }
                back.graphInput = back.getGraphInput(saveOriginal);
                return back;
            }
            outStep = new ProbStep();
            // noNegExp is set on the shared probInfo for the solves below and stays set afterward.
            probInfo.noNegExp = true;
            DomainHelperStruct savedDomainStruct = default(DomainHelperStruct);
            savedDomainStruct.criticalValues = new Dictionary<double, string>();
            savedDomainStruct.solSet = new SolutionSet();
            // Defined-conditions are gathered only when looking for the domain and no trig is
            // present. Each is solved by SolutionHandler with notEqual false, so inequality
            // answers are intersected with the running set.
            if(!undefinedOnly && !cPolyTxt.hasTrig)
            {
                domainIneqs = domainHelp(cPolyTxt, newVar, undefinedOnly, true);
                inequalities.Add(new Explanation("Find the set of inequalities that express where {0} is defined.", "x"));
                foreach(string ineq in domainIneqs)
                {
                    inequalities.Add(new Explanation("{0}", ineq));
                }
                if(domainIneqs.Count > 0)
                    back.Add(inequalities);
                foreach(string ineq in domainIneqs)
                {
                    // A periodic condition is solved on its own, its solution tagged 'where newVar
                    // is an integer' and united with the set. The loop then stops, so conditions
                    // listed after it are not solved.
                    if(ineq.Contains(":"))
                    {
                        string isInt = ineq.Replace("where", ":").Split(':')[0].Replace(" ", "");
                        string isIntSol = new EquationOperCore(isInt, this.probInfo, var).Solve().lastOrOriginal(isInt) + " where " + newVar + " is an integer";
                        savedDomainStruct.solSet = savedDomainStruct.solSet.getUnion(new SolutionSet(isIntSol));
                        break;
                    }
                    savedDomainStruct = SolutionHandler(ineq, savedDomainStruct.criticalValues, savedDomainStruct.solSet, var, newVar, undefinedOnly, false);
                    back.merge(savedDomainStruct.steps, "Solve to find the values of #" + var + "# that make the expression defined.");
                }
            }
            inequalities = new ProbStep();
            inequalities.Add(new Explanation("For asymptotes and point discontinuity (denominator equals {0}), it is easier to find where the expression is undefined. These values are not part of the domain.", 0));
            // With whereDenomIsZeroOnly the expression is simplified first, and the conditions
            // come from the simplified text.
            if(whereDenomIsZeroOnly)
            {
                back.merge(new PolyOper(cPolyTxt.str, probInfo).simplify(), "Simplify the expression.");
                cPolyTxt = new CompoundPolyStr(back.lastOrOriginal(cPolyTxt.str));
            }
            domainIneqs = domainHelp(cPolyTxt, newVar, undefinedOnly, false, whereDenomIsZeroOnly);
            foreach(string ineq in domainIneqs)
            {
                // Periodic conditions are shown split at ':', e.g. 'A=B:n is an integer' displays
                // A=B with n as the integer name.
                if(ineq.Contains(":"))
                {
                    string ineqCpy = ineq.Split(':')[0];
                    string ineqCpy2 = ineq.Split(':')[1].Split(' ')[0];
                    inequalities.Add(new Explanation("{0} : {1} is an integer", ineqCpy, ineqCpy2));
                }
                else
                {
                    inequalities.Add(new Explanation("{0}", ineq));
                }
            }
            if(domainIneqs.Count > 0)
                back.Add(inequalities);
            string notEqualHack = "";
            foreach(string ineq in domainIneqs)
            {
                // A periodic undefined-condition builds notEqualHack from the current interval
                // notation, ' except ', and the solved periodic values tagged with the integer
                // name. Later output picks it apart by those words, and solving stops after it.
                if(ineq.Contains(":"))
                {
                    string isInt = ineq.Replace("where", ":").Split(':')[0].Replace(" ", "");
                    string isIntSol = new EquationOperCore(isInt, this.probInfo, var).Solve().lastOrOriginal(isInt) + " where " + newVar + " is an integer";
                    notEqualHack = savedDomainStruct.solSet.GetIntervalNotation() + " except " + isIntSol;
                    savedDomainStruct.solSet = savedDomainStruct.solSet.getUnion(new SolutionSet(isIntSol));
                    break;
                }
                // Ordinary undefined-conditions are solved with notEqual true. Unless
                // undefinedOnly is on, a solved single value is then written with '$' where '='
                // would otherwise go.
                savedDomainStruct = SolutionHandler(ineq, savedDomainStruct.criticalValues, savedDomainStruct.solSet, var, newVar, undefinedOnly, true);
                back.merge(savedDomainStruct.steps, "Solve to find the value of #" + var + "# that makes the expression undefined.");
            }
            // Undefined-only output. 'No Solution' means defined everywhere; a single value is
            // listed as is; a periodic answer is rebuilt from notEqualHack. Otherwise the
            // inequality, with ' or ' turned into commas, and its interval notation are listed.
            if(undefinedOnly)
            {
                if(whereDenomIsZeroOnly)
                {
                    outStep.Add(new Explanation("Find where the denominator is equal to {0}.", 0));
                }
                else
                {
                    outStep.Add(new Explanation("The equation is undefined where the denominator equals {0}, the argument of a square root is less than {0}, or the argument of a logarithm is less than or equal to {0}.", 0));
                }
                string undefinedIntervalNotation = savedDomainStruct.solSet.GetIntervalNotation();
                if(undefinedIntervalNotation == "No Solution")
                {
                    outStep.Add(new Explanation("Defined on all real numbers"));
                }
                else if(savedDomainStruct.solSet.singleVal) outStep.Add(new Explanation("{0}", savedDomainStruct.solSet.getInequality.Replace(" or ", ",")));
                else if(savedDomainStruct.solSet.getInequality.Contains("is of the form"))
                {
                    // Traced on 'I except S where n is an integer': the text after 'except ' is 'S
                    // where n is an integer', the first word after 'where ' gives n, and the text
                    // before ' where' gives S.
                    string exclusion = notEqualHack.Replace("except ", "!").Split('!')[1];
                    string nInt = exclusion.Replace("where ", "!").Split('!')[1].Split(' ')[0];
                    exclusion = exclusion.Replace(" where", "!").Split('!')[0];
                    outStep.Add(new Explanation("{0} where {1} is an integer", exclusion, nInt));
                }
                else
                {
                    if(savedDomainStruct.solSet.getInequality == "All real numbers")
                    {
                        outStep.Add(new Explanation("All real numbers"));
                    }
                    else outStep.Add(new Explanation("{0}", savedDomainStruct.solSet.getInequality.Replace(" or ", ",")));

                    outStep.Add(new Explanation("{0}", undefinedIntervalNotation));
                }
                back.Add(outStep);
                return back;
            }
            // Falls back to x when the expression has no non-constant variable.
            string domainVar = cPolyTxt.getVarNoConstants(0) == "" ? "x" : cPolyTxt.getVarNoConstants(0);
            string intervalNotation;
            // A periodic exclusion ends the domain answer with notEqualHack as written.
            if(notEqualHack != "")
            {
                back.domainIsPeriodic = true;
                back.add(notEqualHack, "The domain is all values of #" + var + "# that make the expression defined.");
                return back;
            }
            else
            {
                intervalNotation = savedDomainStruct.solSet.GetIntervalNotation();
            }
            string setNot = savedDomainStruct.solSet.getAsSetofX;
            if(setNot.Contains("All real numbers"))
            {
                setNot = "<Z>SET," + domainVar + "|" + domainVar + "<Z>E<z><Z>R<z><z>";
            }
            bool writtenDone = false;
            // The interval answer is written unless it is 'No Solution' or all-reals was already
            // decided; an 'is of the form' set marks a periodic domain. The explanation says 'all
            // real numbers' when no critical value was found.
            if(!intervalNotation.Contains("No Solution") && !back.allRealNumbers)
            {
                if(setNot.Contains("is of the form"))
                {
                    back.domainIsPeriodic = true;
                    back.add(intervalNotation, savedDomainStruct.criticalValues.Count != 0 ? "The domain is all values of #" + var + "# that make the expression defined." : "The domain is all real numbers.");
                }
                else
                {
                    outStep.Add(savedDomainStruct.criticalValues.Count != 0
                                            ? new Explanation("The domain is all values of {0} that make the expression defined.", var)
                                            : new Explanation("The domain is all real numbers."));
                    outStep.Add(new Explanation("{0}", intervalNotation));
                    outStep.Add(new Explanation("{0}", setNot));
                    back.Add(outStep);
                }
                writtenDone = true;
            }


            if(!writtenDone)
            {
                // When nothing was written above, a real restriction shows the last step;
                // otherwise the all-real-numbers text is produced in set or interval form.
                if(!savedDomainStruct.solSet.getInequality.Contains("No Solution") && !back.allRealNumbers && !savedDomainStruct.solSet.getInequality.Contains("All real numbers"))
                {
                    outStep.Add(new Explanation("The domain of the expression is all real numbers except where the expression is undefined."));
                    outStep.Add(new Explanation("{0}", back.last));
                    back.Add(outStep);
                }
                else if(setNotation)
                {
                    outStep.Add(new Explanation("The domain of the expression is all real numbers except where the expression is undefined. In this case, there is no real number that makes the expression undefined."));
                    outStep.Add(new Explanation("{0}", "(-INFINITY,INFINITY)"));
                    outStep.Add(new Explanation("{0}", "<Z>SET," + domainVar + "|" + domainVar + "<Z>E<z><Z>R<z><z>"));
                    back.Add(outStep);
                }
                else
                {
                    back.add("(-INFINITY,INFINITY)", "The domain of the expression is all real numbers except where the expression is undefined. In this case, there is no real number that makes the expression undefined.");
                }
            }
            // An all-reals answer (or 'All angle x') that was not written above is checked
            // graphically through EquationOper.FindDomainGraphically, unless the original text has
            // a comma. When that check does not report all reals, its steps replace everything
            // gathered so far.
            if(back.allRealNumbers || back.last == "All angle x")
            {
                if(!writtenDone)
                {
                    StepHolder secondOpinion = new StepHolder();
                    if(!saveOriginal.Contains(","))
                    {
                        secondOpinion.merge(new EquationOper(saveOriginal, probInfo, domainVar).FindDomainGraphically());
                        if(!secondOpinion.allRealNumbers)
                        {
                            back = secondOpinion;
                        }
                    }
                }
            }
            string asymptotes = "";
            // Asymptotes are computed only when a variable sits in a denominator, and they are
            // appended to the graph input after '_'.
            if(cPolyTxt.hasVarInDenom())
            {
                StepHolder ast = new EquationOper("y=" + cPolyTxt.str, probInfo, "y").Asymptotes();
                asymptotes = back.GetAsymptotesFromStr(ast.last);
            }
            back.graphInput = back.getGraphInput(saveOriginal) + "_" + asymptotes;
            // The callers read the flag: a domain of all real numbers sets it.
            back.allRealNumbers = back.allRealNumbers || back.last.StartsWith("(-INFINITY,INFINITY)");
            return back;
        }
        /// <summary>
        /// Solves one condition and folds it into the running state. Critical values are read from
        /// the solved form (union pieces, multi-inequality bounds or the right side), merged with
        /// the saved ones and reordered largest first. Equality results then add single-value sets,
        /// and inequality results are united (undefinedOnly) or intersected. If nothing was solved
        /// or no critical value exists, all reals are united in.
        /// </summary>
        DomainHelperStruct SolutionHandler(string eq, Dictionary<double, string> savedVals, SolutionSet savedSolSet, string vari, string newVar, bool undefinedOnly, bool notEqual)
        {
            DomainHelperStruct back;
            back.steps = new StepHolder();
            back.solSet = savedSolSet;
            back.criticalValues = savedVals;
            // back.criticalValues is the caller's dictionary object and is cleared below. The copy
            // keeps the old values and is the source of the deferred OrderByDescending query, so
            // clearing the caller's dictionary does not empty what that query reads.
            Dictionary<double, string> tempVals = new Dictionary<double, string>(savedVals);
            EquationStr nEqn = new EquationStr(eq);
            back.steps.add(eq, "Setup the equation to solve for #" + vari + "#.");
            EquationOperCore solveSteps = new EquationOperCore(eq, probInfo, vari);
            back.steps.merge(solveSteps.Solve(false, false, false, false, true));
            string rightSideStr = "";
            if(back.steps.last != "")
            {
                // A union or 'or' answer is split into pieces, each read as an equation, and the
                // side without the variable is taken: for example, x<1 or x>4 yields 1,4.
                if(back.steps.last.Contains("<Z>U<z>") || back.steps.last.Contains("or"))
                {
                    //csc(x)+2>0 ===> (-INFINITY,-2)<Z>U<z>(0,INFINITY) ===> -2,0
                    foreach(string gigo in back.steps.last.Replace("<Z>U<z>", "?").Replace(" or ", "?").Replace("or", "?").Split('?'))
                    {
                        EquationStr junkET = new EquationStr(gigo);
                        string comep = junkET.LeftSide.hasVariable() ? junkET.RightSide.str : junkET.LeftSide.str;
                        rightSideStr += (rightSideStr == "" ? comep : "," + comep);
                    }
                }
                else if(new MultiIneqStr(back.steps.last).IsMultiIneqStr())
                {
                    // A multi-inequality in set form is cut at its first '<N>' and rebuilt through
                    // SolutionSet before its two bounds are read; otherwise the bounds are read
                    // directly.
                    if(back.steps.last.Contains("SET") && back.steps.last.Contains("<N>"))
                    {
                        string tempEq = back.steps.last.Replace("<N>", "?").Split('?')[0];
                        MultiIneqStr fromN2 = new MultiIneqStr(new SolutionSet(tempEq.Split(',')[0], tempEq.Split(',')[1], vari).getInequality);
                        rightSideStr = fromN2.LeftSide.str + "," + fromN2.RightSide.str;
                    }
                    else
                    {
                        MultiIneqStr tempMIS = new MultiIneqStr(back.steps.last);
                        rightSideStr = tempMIS.LeftSide.str + "," + tempMIS.RightSide.str;
                    }
                }
                else
                {
                    rightSideStr = back.steps.rightSide();
                }
            }
            else
            {
                // With no solve steps, the condition's own right side supplies the candidate
                // values.
                rightSideStr = new EquationStr(eq).RightSide.str;
            }
            foreach(string valMayBe in rightSideStr.Split(','))
            {
                ExprStr expr = new ExprStr(valMayBe);
                double critVal;
                // A candidate counts only when it has no variable, would not produce an imaginary
                // value, is not empty, parses as a double after toDecimalStr and is not already a
                // key. Two texts with the same numeric value therefore keep only the first.
                if(!expr.hasVariable() && !expr.willProduceImaginary() && valMayBe != "" &&
                        double.TryParse(expr.toDecimalStr(), out critVal) && !tempVals.ContainsKey(critVal))
                {
                    tempVals.Add(critVal, valMayBe);
                }
            }
            // Values are ordered largest first, and the caller's dictionary is refilled in that
            // order.
            IOrderedEnumerable<KeyValuePair<double, string>> things = tempVals.OrderByDescending(kvp => kvp.Key);
            back.criticalValues.Clear();
            foreach(KeyValuePair<double, string> pair in things)
            {
                if(!back.criticalValues.ContainsKey(pair.Key))
                {
                    back.criticalValues.Add(pair.Key, pair.Value);
                }
            }
            if(back.steps.last != "" && back.criticalValues.Count > 0)
            {
                if(!back.steps.noSolution)
                {
                    string tempStr = back.steps.last;
                    if(tempStr.Contains("<N>"))
                    {
                        tempStr = tempStr.Replace("<N>", "?").Split("?".ToCharArray())[0];
                    }
                    EquationStr temp = new EquationStr(tempStr);
                    // A solved equation adds each real root as a single-value set. The set is
                    // joined by union, or by intersection when its interval notation contains U.
                    if(temp.hasVariable() && temp.EqualType == "=")
                    {
                        foreach(string item in temp.RightSide.str.Replace(",", "?").Split("?".ToCharArray()))
                        {
                            ExprStr newRight = new ExprStr(item);
                            if(!newRight.hasImag() && !newRight.willProduceImaginary())
                            {
                                SolutionSet tempSol = new SolutionSet(undefinedOnly || !notEqual ? vari + "=" + item : vari + "$" + item);
                                if(tempSol.GetIntervalNotation().Contains("U"))
                                {
                                    back.solSet = back.solSet.getIntersection(tempSol);
                                }
                                else
                                {
                                    back.solSet = back.solSet.getUnion(tempSol);
                                }
                            }
                        }

                    }
                    else if(temp.EqualType != "=" && temp.hasVariable() && !temp.hasImag())
                    {
                        // An inequality answer is united with the running set when looking for
                        // undefined points and intersected with it for the domain.
                        if(undefinedOnly)
                        {
                            back.solSet = back.solSet.getUnion(new SolutionSet(temp.str));
                        }
                        else
                        {
                            back.solSet = back.solSet.getIntersection(new SolutionSet(temp.str));
                        }
                    }
                }
            }
            else
            {
                // With no solved form or no critical value, the whole real line is united in,
                // which makes the running set all reals.
                back.solSet = back.solSet.getUnion(new SolutionSet("(-INFINITY", "INFINITY)", vari));
            }
            return back;
        }

        /// <summary>
        /// Returns the opposite inequality: &lt;= becomes &gt;, &gt;= becomes &lt;, &gt; becomes
        /// &lt;= and &lt; becomes &gt;=. Any other text, including =, gives an empty string.
        /// </summary>
        public string flipEqual(string eq)
        {
            string outStr = "";
            if(eq == "<=")
            {
                outStr = ">";
            }
            else if(eq == ">=")
            {
                outStr = "<";
            }
            else if(eq == ">")
            {
                outStr = "<=";
            }
            else if(eq == "<")
            {
                outStr = ">=";
            }
            return outStr;
        }
        /// <summary>
        /// Finds the LCM of a comma-separated list by turning each entry into its reciprocal and
        /// taking the LCD of those fractions: '4,6' becomes +1/4+1/6, whose denominators 4 and 6
        /// give the answer. A negative entry becomes -1 over its absolute value. cPolyTxt is left
        /// as the reciprocal sum.
        /// </summary>
        public StepHolder findLCM()
        {
            StepHolder back = new StepHolder();
            string numberString = cPolyTxt.str;
            string workStr = numberString.Replace(",", "+");
            CompoundPolyStr temp = new CompoundPolyStr(workStr);
            workStr = "";
            foreach(CompoundExprStr expr in temp.getExprAll())
            {
                if(expr.isNegative)
                {
                    workStr += "-1/" + expr.absNoSign();
                }
                else
                {
                    workStr += "+1/" + expr.replaceFrontPlus();
                }
            }
            cPolyTxt = new CompoundPolyStr(workStr);
            StepHolder subback = getLCD();
            back.add(subback.last, "The LCM of #" + numberString + "# is #" + subback.last + "#.");
            return back;
        }

        /// <summary>
        /// Simplifies the plain terms, those not compound and without a fractional exponent, while
        /// fractions stay in place. Terms before the first plain one become the start frame and
        /// non-plain terms after it the end frame, so F1, p, F2, q becomes F1, simplified p+q, F2.
        /// Nothing happens once _dividedItAlready is set or when the other terms hold no fraction.
        /// </summary>
        private StepHolder combineSimpleFractions()
        {
            StepHolder back = new StepHolder();
            string cPoly = "";
            string dPoly = "";
            string simpleExpr = "";
            if(cPolyTxt.hasFraction & cPolyTxt.isCompound & !_dividedItAlready)
            {
                foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
                {
                    if(!expr.IsCompound & !expr.hasFracExp())
                    {
                        cPoly += expr.str;
                    }
                    else
                    {
                        if(cPoly == "")
                        {
                            dPoly += expr.str;
                        }
                        else
                        {
                            simpleExpr += expr.str;
                        }
                    }
                }
                back.startPoly = dPoly;
                back.endPoly = simpleExpr;
                if(new CompoundPolyStr(dPoly + simpleExpr).hasFraction & cPoly != "")
                {
                    back.merge(new PolyOper(cPoly, probInfo, false, true).simplify());
                    if(back.last != "")
                    {
                        cPolyTxt = new CompoundPolyStr(back.last);
                    }
                }
            }
            return back;
        }

        /// <summary>
        /// Hides radicals behind placeholders and, if the result is still compound, combines its
        /// like terms with SimplePolyOper. It then restores the radicals in every step and reloads
        /// cPolyTxt.
        /// </summary>
        private StepHolder subForRootsAndCombineSimple()
        {
            StepHolder back = new StepHolder();
            StepReplacer rep = new StepReplacer(true);
            string rPoly = null;
            if(cPolyTxt.hasRadical)
            {
                rPoly = rep.replaceOutExpr(cPolyTxt);
                if(new PolyStr(rPoly).IsCompound)
                {
                    back.merge(new SimplePolyOper(rPoly, probInfo).combineLikeTerms());
                    foreach(string key in rep.used)
                    {
                        back.replaceVarWithValue(key, rep.get_val(key));
                    }
                    if(back.last != "")
                    {
                        cPolyTxt = new CompoundPolyStr(back.last);
                    }
                }
            }
            return back;
        }

        /// <summary>
        /// Orders a conic's terms: x terms first, with compound terms whose leading parenthesis
        /// holds two terms ahead of the rest, then y terms the same way. The loose x terms and the
        /// loose y terms are each simplified by PolyOper, framed by the grouped text around them.
        /// Terms with neither x nor y are not placed into any group.
        /// </summary>
        public StepHolder arrangePolyForConic()
        {
            StepHolder back = new StepHolder();
            string xBrackets = "";
            string xOthers = "";
            string yBrackets = "";
            string yOthers = "";
            StepHolder subback;
            StepHolder subback2;
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                // The first numerator factor's parenthesis decides grouping: two terms inside,
                // like (x-3), marks a bracketed term.
                PolyStr parenStr = expr.numerator.getFactor(0).insideParen;
                if(expr.hasVariable("x"))
                {
                    if(expr.IsCompound && parenStr.numberOfTerms == 2)
                    {
                        xBrackets += expr.str;
                    }
                    else
                    {
                        xOthers += expr.str;
                    }
                }
                else if(expr.hasVariable("y"))
                {
                    if(expr.IsCompound && parenStr.numberOfTerms == 2)
                    {
                        yBrackets += expr.str;
                    }
                    else
                    {
                        yOthers += expr.str;
                    }
                }
            }
            back.startPoly = xBrackets;
            back.endPoly = yBrackets + yOthers;
            subback = new PolyOper(xOthers, probInfo).simplify();
            back.merge(subback);
            if(subback.last != "")
            {
                back.startPoly += subback.last;
            }
            else
            {
                back.startPoly += xOthers;
            }
            back.startPoly += yBrackets;

            // The second frame puts the rebuilt x part and the y brackets before the loose y
            // terms, with nothing after them.
            back.endPoly = "";
            subback2 = new PolyOper(yOthers, probInfo).simplify();
            back.merge(subback2);
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            return back;
        }

        /// <summary>
        /// Multiplies the first adjacent pair joined by *, working on a placeholder copy so nested
        /// parts stay hidden. One step is recorded, framed by the text before the pair and the text
        /// after its second term. Placeholders are then restored and cPolyTxt reloaded; only text
        /// with more than one term is handled.
        /// </summary>
        private StepHolder multiplyExprOnce(CompoundPolyStr poly)
        {
            StepHolder back = new StepHolder();
            StepHolder sub = new StepHolder();
            string first = "";
            CompoundExprStr expr1 = null;
            StepReplacer rep = new StepReplacer(true);
            if(cPolyTxt.numberOfTerms > 1)
            {
                CompoundPolyStr polyCpy = new CompoundPolyStr(rep.replaceOutExpr(poly));
                foreach(CompoundExprStr expr2 in polyCpy.getExprAll())
                {
                    // expr1 trails one term behind and 'first' collects every term before expr1,
                    // so when the pair is found the start frame is exactly the preceding text.
                    if(expr2.oper == "*" && expr1 != null)
                    {
                        back.startPoly = first;
                        back.endPoly = poly.getRemainingExpr(expr2);
                        back.merge(multiplyExprOnce(expr1, expr2));
                        break;
                    }
                    if(expr1 != null)
                    {
                        first += expr1.str;
                    }
                    expr1 = expr2;
                }
                foreach(string key in rep.used)
                {
                    back.replaceVarWithValue(key, rep.get_val(key));
                }
                if(back.last != "")
                {
                    cPolyTxt = new CompoundPolyStr(back.last);
                }
            }
            return back;
        }

        /// <summary>
        /// Cancels within the first product where either side is a fraction, stopping after that
        /// pair. cPolyTxt is reloaded when a step resulted.
        /// </summary>
        private StepHolder cancelExprOnce(CompoundPolyStr poly)
        {
            StepHolder back = new StepHolder();
            if(poly.str.Contains("*"))
            {
                StepHolder sub = new StepHolder();
                string first = "";
                CompoundExprStr expr1 = new CompoundExprStr("");
                foreach(CompoundExprStr expr2 in poly.getExprAll())
                {
                    if(expr2.oper == "*")
                    {
                        if(expr2.IsFraction || expr1.IsFraction)
                        {
                            back.startPoly = first;
                            back.endPoly = poly.getRemainingExpr(expr2);
                            if(expr1.str != "")
                            {
                                back.merge(cancelExprOnce(expr1, expr2));
                                if(back.last != "")
                                {
                                    cPolyTxt = new CompoundPolyStr(back.last);
                                }
                                break;
                            }
                        }
                    }
                    if(expr1 != null)
                    {
                        first += expr1.str;
                    }
                    expr1 = expr2;
                }
            }
            return back;
        }

        /// <summary>
        /// Cancels common factors across one product. The first term's numerator is matched with
        /// the second term's denominator: front numbers through SimplePolyOper.cancelTerms on
        /// 'numerator*1/denominator', remaining factors through CompoundExprOper.reduce. If neither
        /// cancels and the first term is a fraction, its denominator is matched with the second
        /// numerator the same way. A hit produces two steps: the marked cancellation and the
        /// cleaned result.
        /// </summary>
        private StepHolder cancelExprOnce(CompoundExprStr expr1, CompoundExprStr expr2)
        {
            StepHolder back = new StepHolder();
            string outStr = "";
            string reduceStep = "";
            string origStr = "";
            string tempStr = null;
            ExprStr exOriNum = null;
            ExprStr exOriDen = null;
            ExprStr exNewNum = null;
            ExprStr exNewDen = null;
            StepHolder simpSteps = null;
            // Multi-level second terms are left alone.
            if(!expr2.isMultiLevel)
            {
                simpSteps = new SimplePolyOper(expr1.frontExpr.numerator.str + "*1/" + expr2.frontExpr.denominator.str, probInfo).cancelTerms();
                if(simpSteps == null)
                {
                    simpSteps = new StepHolder();
                }
                if(simpSteps.last != "")
                {
                    // saveCrossoutStep and last are split at '*': the part before belongs to the
                    // first term's side and the part after to the second's. With no cancellation,
                    // the front expressions themselves are used for both.
                    exOriNum = new ExprStr(simpSteps.saveCrossoutStep.Split('*')[0]);
                    exOriDen = new ExprStr(simpSteps.saveCrossoutStep.Split('*')[1]);
                    exNewNum = new ExprStr(simpSteps.last.Split('*')[0]);
                    exNewDen = new ExprStr(simpSteps.last.Split('*')[1]);
                }
                else
                {
                    exOriNum = expr1.frontExpr;
                    exOriDen = expr2.frontExpr;
                    exNewNum = expr1.frontExpr;
                    exNewDen = expr2.frontExpr;
                }
                // The remaining factors of both sides (everything after the front term) form a
                // fraction that reduce tries to cancel.
                origStr = expr1.numerator.getRemainingFactors(0);
                if(expr2.denominator.FactorCount > 0)
                {
                    origStr += "/" + expr2.denominator.getRemainingFactors(0);
                }
                StepHolder cStep = new CompoundExprOper(origStr, probInfo).reduce();
                if(cStep.last != "" | simpSteps.last != "")
                {
                    CompoundExprStr compExpr;
                    CompoundExprStr redExpr;
                    if(cStep.last != "")
                    {
                        compExpr = new CompoundExprStr(cStep.last);
                    }
                    else
                    {
                        compExpr = new CompoundExprStr(origStr);
                    }
                    redExpr = new CompoundExprStr(cStep.reduceStepRemoved);
                    // The first step shows the front number followed by the factors, with
                    // setupCrossout marking those reduce removed.
                    outStr = exOriNum.numerator.str + setupCrossout(expr1.numerator, redExpr.numerator, compExpr.numerator);
                    if(expr1.IsFraction)
                    {
                        outStr = outStr + "/" + expr1.denominator.str;
                    }
                    outStr = outStr + expr2.numerator.str + "/";
                    outStr = outStr + exOriDen.denominator.str + setupCrossout(expr2.denominator, redExpr.numerator, compExpr.denominator);
                    back.add(outStr, "Cancel the common factor of #" + simpSteps.reduceStepRemoved + redExpr.str + "# from the numerator of the first expression and denominator of the second expression.");
                    back.saveCrossoutStep = outStr;
                    tempStr = null;
                    if(cStep.last == "")
                    {
                        tempStr = expr1.numerator.getRemainingFactors(0);
                    }
                    else
                    {
                        tempStr = compExpr.numerator.removeFrontOper();
                    }
                    outStr = cleanFactor(exNewNum.numerator, tempStr);
                    string denomStr = null;
                    denomStr = cleanFactor(expr1.denominator.frontTerm, expr1.denominator.getRemainingFactors(0));
                    if(denomStr != "")
                    {
                        outStr = outStr + "/" + denomStr;
                    }
                    string endStr = cleanFactor(expr2.numerator.frontTerm, expr2.numerator.getRemainingFactors(0));
                    // The second term's part is appended after '*', and an empty part becomes '*1'
                    // so the product keeps a right operand.
                    endStr = "*" + new ExprStr(endStr).removeFrontOper();
                    if(endStr.EndsWith("*"))
                    {
                        endStr += "1";
                    }
                    outStr += endStr;
                    if(cStep.last == "")
                    {
                        tempStr = expr2.denominator.getRemainingFactors(0);
                    }
                    else
                    {
                        tempStr = compExpr.denominator.removeFrontOper();
                    }
                    string expr1denom = cleanFactor(exNewDen.denominator, tempStr);
                    if(expr1denom != "")
                    {
                        outStr = outStr + "/" + expr1denom;
                    }
                    // Cleanup: a leading '*' is trimmed, and a numerator emptied before '/'
                    // becomes 1, so '-/x' turns into '-1/x'.
                    outStr = outStr.TrimStart('*');
                    outStr = new PolyStr(outStr.Replace("-/", "-1/")).addplus();
                    outStr = outStr.Replace("+/", "+1/");
                    back.add(outStr, "Cancel the common factor of #" + simpSteps.reduceStepRemoved + redExpr.str + "# from the numerator of the first expression and denominator of the second expression.");
                }
                else
                {
                    if(expr1.IsFraction)
                    {
                        simpSteps = new SimplePolyOper(expr2.frontExpr.numerator.removeFrontOper() + "*1/" + expr1.frontExpr.denominator.str, probInfo).cancelTerms();
                        if(simpSteps == null)
                        {
                            simpSteps = new StepHolder();
                        }
                        if(simpSteps.last != "")
                        {
                            // This time the cancelTerms input had the second term first, so the
                            // split halves are swapped compared with the first direction.
                            exOriNum = new ExprStr(simpSteps.saveCrossoutStep.Split('*')[1]);
                            exOriDen = new ExprStr(simpSteps.saveCrossoutStep.Split('*')[0]);
                            exNewNum = new ExprStr(simpSteps.last.Split('*')[1]);
                            exNewDen = new ExprStr(simpSteps.last.Split('*')[0]);
                        }
                        else
                        {
                            exOriNum = expr1.frontExpr;
                            exOriDen = expr2.frontExpr;
                            exNewNum = expr1.frontExpr;
                            exNewDen = expr2.frontExpr;
                        }
                        origStr = expr2.numerator.getRemainingFactors(0) + "/" + expr1.denominator.getRemainingFactors(0);
                        cStep = new CompoundExprOper(origStr, probInfo).reduce();
                        if(cStep.last != "" | simpSteps.last != "")
                        {
                            CompoundExprStr compExpr;
                            CompoundExprStr redExpr;
                            if(cStep.last != "")
                            {
                                compExpr = new CompoundExprStr(cStep.last);
                            }
                            else
                            {
                                compExpr = new CompoundExprStr(origStr);
                            }
                            redExpr = new CompoundExprStr(cStep.reduceStepRemoved);
                            string stepDesc = "Cancel the common factor of #" + simpSteps.reduceStepRemoved + redExpr.str + "# from the denominator of the first expression and the numerator of the second expression.";
                            outStr = expr1.numerator.str;
                            outStr = outStr + "/" + exOriNum.denominator.str + setupCrossout(expr1.denominator, redExpr.numerator, compExpr.denominator);
                            outStr = outStr + "*" + exOriDen.numerator.removeFrontOper() + setupCrossout(expr2.numerator, redExpr.numerator, compExpr.numerator);
                            if(expr2.IsFraction | exOriDen.IsFraction)
                            {
                                outStr = outStr + "/" + expr2.denominator.str;
                            }
                            back.add(outStr, stepDesc.Replace("Remove", "Cancel"));
                            back.saveCrossoutStep = outStr;
                            tempStr = null;
                            outStr = expr1.numerator.str;
                            if(cStep.last == "")
                            {
                                tempStr = expr1.denominator.getRemainingFactors(0);
                            }
                            else
                            {
                                tempStr = compExpr.denominator.removeFrontOper();
                            }
                            string denomStr = cleanFactor(exNewNum.denominator, tempStr);
                            if(denomStr != "")
                            {
                                outStr = outStr + "/" + denomStr;
                            }
                            if(cStep.last == "")
                            {
                                tempStr = expr2.numerator.getRemainingFactors(0);
                            }
                            else
                            {
                                tempStr = compExpr.numerator.removeFrontOper();
                            }
                            string expr2num = cleanFactor(exNewDen.numerator, tempStr);
                            string expr2denom = expr2.denominator.str;
                            // Normalizes the second numerator: empty over a denominator, or a bare
                            // '*', becomes 1, and '*-' becomes -1.
                            if(expr2num == "" & expr2denom != "")
                            {
                                expr2num = "1";
                            }
                            if(expr2num == "*-")
                            {
                                expr2num = "-1";
                            }
                            if(expr2num == "*")
                            {
                                expr2num = "1";
                            }
                            if(expr2num != "")
                            {
                                outStr = outStr + "*" + expr2num;
                            }
                            if(expr2denom != "")
                            {
                                outStr = outStr + "/" + expr2denom;
                            }
                            // A leading '*' is kept only when the first term itself is joined by
                            // *.
                            if(expr1.oper != "*")
                            {
                                outStr = outStr.TrimStart('*');
                            }
                            outStr = outStr.Replace("**", "*");
                            outStr = outStr.Replace("-/", "-1/");
                            outStr = outStr.Replace("+/", "+1/");
                            outStr = new PolyStr(outStr).addplus();
                            back.add(outStr, stepDesc);
                        }
                    }
                }
            }
            return back;
        }

        /// <summary>
        /// Joins a front monomial with the factor text after it, dropping a front equal to one.
        /// ('3', '(x+1)') gives 3(x+1), ('3', '1') gives 3, a front of one with 'x' gives x, and a
        /// front of one with nothing gives an empty string.
        /// </summary>
        public string cleanFactor(MonomialStr ft, string fact)
        {
            string cleanStr = "";
            if(!ft.isOne & fact != "")
            {
                if(fact == "1")
                {
                    cleanStr += ft.str;
                }
                else
                {
                    cleanStr = cleanStr + ft.str + fact;
                }
            }
            else if(fact != "")
            {
                cleanStr += fact;
            }
            else if(!ft.isOne)
            {
                cleanStr += ft.str;
            }
            return cleanStr;
        }

        /// <summary>
        /// Rebuilds a factor list, marking with &lt;X&gt; and &lt;x&gt; the factors found in
        /// reduced. A factor removed with its full, non-one power is marked whole, power included;
        /// one whose power differs has only its power marked, with the reduced power added after. A
        /// factor with power one is marked whole, and factors not found are copied unchanged.
        /// </summary>
        public string setupCrossout(CompoundFactorStr fact, CompoundFactorStr reduced, CompoundFactorStr result)
        {
            string outString = "";
            ArrayList anArray = new ArrayList();
            foreach(FactorStr origFact in fact.getFactors())
            {
                if(reduced.hasFactor(origFact))
                {
                    foreach(FactorStr redFact in reduced.getFactors())
                    {
                        if(redFact.insideParen.get_isEquivalentTo(origFact.insideParen))
                        {
                            if(redFact.power.str == origFact.power.str & redFact.power.isNotOne)
                            {
                                outString = outString + "<X>" + origFact.factorOnly + "<E>" + origFact.power.removeFrontOper() + "<e><x>";
                            }
                            else if(origFact.power.isNotOne)
                            {
                                outString = outString + origFact.factorOnly + "<E><X>" + origFact.power.removeFrontOper() + "<x>";
                                if(redFact.power.isNotOne)
                                {
                                    outString = outString + "<E>" + redFact.power.removeFrontOper() + "<e>";
                                }
                                outString += "<e>";
                            }
                            else
                            {
                                outString = outString + "<X>" + origFact.str + "<x>";
                            }
                        }
                    }
                }
                else
                {
                    outString += origFact.str;
                }
            }
            return outString;
        }

        /// <summary>
        /// Removes unneeded parentheses term by term: each term with parentheses goes through
        /// removeParenExpr, framed within the whole text. A term needing several steps has them
        /// grouped, and so does the whole pass when it produced more than one step.
        /// </summary>
        public StepHolder removeParen()
        {
            StepHolder back = new StepHolder();
            string newPoly = "";
            StepHolder subback = new StepHolder();
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.hasParen)
                {
                    back.startPoly = newPoly;
                    back.endPoly = cPolyTxt.getRemainingExpr(expr);
                    subback = removeParenExpr(expr);
                    if(subback.last != "")
                    {
                        newPoly += subback.last;
                    }
                    else
                    {
                        newPoly += expr.str;
                    }
                    if(subback.stepCount > 1)
                    {
                        subback.CreateMoreSteps("Remove the extra parentheses from the expression #" + expr.str + "#.");
                    }
                    back.merge(subback);
                }
                else
                {
                    newPoly += expr.str;
                }
            }
            if(back.last != "")
            {
                cPolyTxt = new CompoundPolyStr(back.last);
            }
            if(back.stepCount > 1)
            {
                back.CreateMoreSteps("Remove the parentheses that are not needed from the expression.");
            }
            return back;
        }
        /// <summary>
        /// Repeats removeParenOnce on one term until a call adds nothing. A single-term result
        /// becomes the next call's input; a multi-term result is not fed back, and the previous
        /// input is used again. The next operator always comes from the first term's position in
        /// cPolyTxt, and the 21st pass throws.
        /// </summary>
        private StepHolder removeParenExpr(CompoundExprStr expr)
        {
            StepHolder back = new StepHolder();
            StepHolder newSteps = new StepHolder();
            CompoundExprStr removedExpr = null;
            int quit = 0;
            do
            {
                if(removedExpr == null)
                {
                    removedExpr = expr;
                }
                if(newSteps.stepCount > 0)
                {
                    if((new PolyStr(newSteps.last).numberOfTerms == 1))
                    {
                        removedExpr = new CompoundExprStr(newSteps.last);
                    }
                }
                newSteps = removeParenOnce(removedExpr, cPolyTxt.get_nextOper(expr));
                quit++;
                if(quit > 20)
                {
                    throw (new Exception());
                }
            } while (back.merge(newSteps));
            return back;
        }
        /// <summary>
        /// Rewrites every term over the LCD, for text with variables and with _noRational and
        /// _divideIt off, when combineIt approves several terms with a fraction or _forceToSingle
        /// is set. Each multiplier is LCD over the term's denominator, reduced (the whole LCD when
        /// there is none). A term whose multiplier is not one gains '*m/m' in the shown step, and
        /// its numerator times m is simplified over the LCD. The result is committed only if
        /// combineIt still agrees.
        /// </summary>
        public StepHolder setupRational()
        {
            StepHolder back = new StepHolder();
            CompoundFactorStr lcd_ft = null;
            string combinedStr = "";
            StepHolder subback = new StepHolder();
            string tempStr = "";

            // Per-term arrays indexed by term id, with room to spare: new numerator, shown term,
            // whether it changed, and the reduced multiplier.
            string[] newRepTemp = new string[(cPolyTxt.numberOfTerms + 1) + 1];
            string[] origStrTemp = new string[(cPolyTxt.numberOfTerms + 1) + 1];
            bool[] changedTemp = new bool[(cPolyTxt.numberOfTerms + 1) + 1];
            string[] combinedTemp = new string[(cPolyTxt.numberOfTerms + 1) + 1];
            string nextStep = null;
            StepHolder outSteps = new StepHolder();
            StepHolder tempOutSteps = new StepHolder();
            string lrap = null;
            string rrap = null;
            StepHolder outSteps2 = new StepHolder();
            if(cPolyTxt.hasVariable() & !_noRational & !_divideIt &
                    ((cPolyTxt.combineIt(_forceToSingle, _divideIt) & cPolyTxt.numberOfTerms > 1 & cPolyTxt.hasFraction) | _forceToSingle))
            {
                outSteps2.merge(simplifyExpressionsOnce(true, false));
                // The LCD's last step is read as a factor, and its first factor's parenthesis type
                // is reused when wrapping rebuilt numerators.
                back = getLCD();
                //do the lcd
                lcd_ft = new CompoundFactorStr(back.last);
                lrap = lcd_ft.getFactor(0).getOpenParenType();
                rrap = lcd_ft.getFactor(0).getCloseParenType();
                foreach(CompoundExprStr exp in cPolyTxt.getExprAll())
                {
                    // Any numerator with a negative exponent abandons the whole rewrite and
                    // returns an empty list, dropping even the per-term simplify steps gathered
                    // above.
                    if(exp.numerator.hasNegExp())
                    {
                        outSteps2 = new StepHolder();
                        return outSteps2;
                    }
                    if(exp.denominator.str != "")
                    {
                        // The multiplier is LCD over denominator, reduced, with the <C>, <c>, <X>
                        // and <x> tags stripped; for LCD x(x+1) over denominator x it reduces to
                        // (x+1). A result without parentheses gets them added.
                        string holyCon = new PolyStr(new CompoundExprOper("+" + lcd_ft.replaceFrontPlus() + "/" + exp.denominator.str, probInfo, true, false, false, false, false).reduce().last.Replace("<C>", "").Replace("<c>", "").Replace("<X>", "").Replace("<x>", "")).replaceFrontPlus();
                        if(!new ExprStr(holyCon).hasParen)
                        {
                            holyCon = "(" + holyCon + ")";
                        }
                        combinedTemp[exp.id] = holyCon;
                        tempStr = holyCon;
                    }
                    else
                    {
                        tempStr = lcd_ft.str;
                    }

                    origStrTemp[exp.id] = exp.str;
                    // Multipliers of +1, 1, (1) or empty leave the term unchanged. A parenthesized
                    // multiplier is written right after the numerator, any other after '*'.
                    if(tempStr != "+1" & tempStr != "1" & tempStr != "" & tempStr != "(1)")
                    {
                        origStrTemp[exp.id] += "*" + tempStr + "/" + tempStr;
                        changedTemp[exp.id] = true;
                        if(tempStr[0] == '(' || tempStr[0] == '[')
                        {
                            newRepTemp[exp.id] = exp.numerator.removeFrontOper() + tempStr;
                        }
                        else
                        {
                            newRepTemp[exp.id] = exp.numerator.removeFrontOper() + "*" + tempStr;
                        }
                    }
                    else
                    {
                        changedTemp[exp.id] = false;
                        newRepTemp[exp.id] = exp.numerator.removeFrontOper();
                    }
                    combinedStr += origStrTemp[exp.id];
                }
                nextStep = "Multiply each term by a factor of #1# that will create the same denominator (the LCD) in each term.";
                // The LCD steps and the multiply-by-one step are recorded only if some term
                // actually changed.
                if(combinedStr != cPolyTxt.str)
                {
                    outSteps.merge(back, "Find the LCD of the expression.");
                    back.Last().dontUseStartEndPoly = true;
                    outSteps.add(combinedStr, nextStep);
                }
                string savedStr = "";
                foreach(CompoundExprStr exp in cPolyTxt.getExprAll())
                {
                    // Each term is simplified inside a frame: the terms already rebuilt, its
                    // operator and an opening parenthesis before; the closing parenthesis, '/LCD'
                    // and the later terms' shown forms after.
                    outSteps.endPoly = lcd_ft.getFactor(0).getCloseParenType() + "/" + lcd_ft.str;
                    outSteps.startPoly = savedStr + exp.oper + lcd_ft.getFactor(0).getOpenParenType();
                    foreach(CompoundExprStr exp2 in cPolyTxt.getExprAll())
                    {
                        if(exp2.id > exp.id)
                        {
                            outSteps.endPoly += origStrTemp[exp2.id];
                        }
                    }
                    if(changedTemp[exp.id])
                    {
                        tempOutSteps = new PolyOper(newRepTemp[exp.id], probInfo, true, false, false, false, false, false).simplify();
                        tempOutSteps.startPoly = exp.numerator.frontTerm.str;
                        outSteps.merge(tempOutSteps, "Simplify the expression.");
                        if(tempOutSteps.last != "")
                        {
                            savedStr += exp.oper + lrap + tempOutSteps.last + rrap + "/" + lcd_ft.str;
                        }
                        else
                        {
                            savedStr += exp.oper + newRepTemp[exp.id] + "/" + lcd_ft.str;
                        }
                    }
                    else
                    {
                        savedStr += exp.str;
                    }
                }
            }
            // Nothing is committed unless steps exist and combineIt still agrees; otherwise only
            // the per-term simplify steps are returned, without the LCD steps.
            if(outSteps.last != "" && cPolyTxt.combineIt(_forceToSingle, _divideIt))
            {
                cPolyTxt = new CompoundPolyStr(outSteps.last);
                outSteps2.merge(outSteps);
            }
            return outSteps2;
        }

        //calculate the absoulte LCD in a weird way from the side;
        public StepHolder findLCD()
        {
            // With fractions, terms are simplified before the LCD is taken. Without any, the
            // answer is +1 and the explanation points to the LCM instead.
            StepHolder back = new StepHolder();
            if(cPolyTxt.hasFraction)
            {
                back.merge(simplifyExpressions(false, false));
                back.merge(getLCD());
            }
            else
            {
                back.add("+1", "Since there are no fractions, and therefore no denominators, the least common denominator is #1#.  Since this has no fractions, try to find the LCM of this set of expressions.");
            }
            return back;
        }

        ///<summary>
        //this will get the absolute LCD;
        ///</summary>
        public StepHolder getLCD()
        {
            // Lists each term's denominator, or 1 for a whole term, comma separated and without a
            // leading '+'; denominators 2 and x plus one whole term give '2,x,1'. PolyListOper
            // then works on that list by prime factorization with variables.
            StepHolder back = new StepHolder();
            string numberString = "";

            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(!expr.denominator.isOne())
                {
                    numberString += (numberString == "" ? expr.denominator.replaceFrontPlus() : "," + expr.denominator.replaceFrontPlus());
                }
                else
                {
                    numberString += (numberString == "" ? "1" : ",1");
                }
            }
            back.add(numberString, "Finding the LCD of a list of values is the same as finding the LCM of the denominators of those values.");
            back.merge(new PolyListOper(numberString, probInfo).PrimeFactorizationWithVariables());
            return back;
        }


        /// <summary>
        //combine the tempsimp .. the whole shebang;
        /// </summary>
        /// <returns></returns>
        private StepHolder combineExpr()
        {
            // Adds numerators over shared denominators, one group per combineExprOnce call,
            // reloading cPolyTxt between calls. It stops when a call adds nothing or the problem
            // completes, and throws on the eleventh pass.
            StepHolder outSteps = new StepHolder();

            int pointCounter = 0;
            do
            {
                if(outSteps.stepCount != 0)
                {
                    cPolyTxt = new CompoundPolyStr(outSteps.last);
                }
                if(outSteps.problemComplete)
                {
                    return outSteps;
                }

                pointCounter++;
                if(pointCounter > 10)
                {
                    throw(new Exception());
                }
            } while (outSteps.merge(combineExprOnce(cPolyTxt)));

            return outSteps;
        }

        /// <summary>
        //multiply two terms together;
        /// </summary>
        /// <returns></returns>
        private StepHolder multiplyExprOnce(CompoundExprStr expr1, CompoundExprStr expr2)
        {
            // Multiplies two terms. Front numbers are multiplied apart from the remaining factors,
            // and numerators and denominators are rebuilt as factors, with parentheses when either
            // side is a product. The front-number and denominator products are then simplified as
            // sub-steps framed inside the result, and a single-term result is reduced.
            StepHolder outSteps = new StepHolder();
            string outPoly = "";
            CompoundFactorStr outFact1 = null;
            CompoundFactorStr outFact2 = null;
            StepHolder subback = new StepHolder();
            StepHolder subback2 = new StepHolder();
            string tempStr = null;
            string frontTerms = "";
            string denomTerm = "";
            frontTerms = createTermMultiply(expr1.numerator.frontTerm, expr2.numerator.frontTerm.removeMultDot());
            denomTerm = createTermMultiply(expr1.denominator.frontTerm, expr2.denominator.frontTerm.removeMultDot());
            outFact1 = buildFactor(frontTerms, expr1.numerator.getRemainingFactors(0), expr2.numerator.getRemainingFactors(0));
            outFact2 = buildFactor(denomTerm, expr1.denominator.getRemainingFactors(0), expr2.denominator.getRemainingFactors(0));
            outPoly = outFact1.addplus();
            // A front of exactly -1 shows as a bare minus sign unless the numerator is only '-'.
            if(frontTerms == "-1" & outFact1.str != "-")
            {
                frontTerms = "-";
            }
            // A real denominator words the step as multiplying rational expressions; a denominator
            // of 1 names both factors instead.
            if(outFact2.str != "1")
            {
                if(outFact1.str.IndexOf("*") > 0)
                {
                    if(outFact2.str.IndexOf("*") >= 0)
                    {
                        outPoly = "(" + outFact1.str + ")/(" + outFact2.str + ")";
                    }
                    else
                    {
                        outPoly = "(" + outFact1.str + ")/" + outFact2.str;
                    }
                }
                else
                {

                    if(outFact2.str.IndexOf("*") >= 0)
                    {
                        outPoly = outFact1.str + "/(" + outFact2.str + ")";
                    }
                    else if(outFact2.str != "")
                    {
                        outPoly = outFact1.str + "/" + outFact2.str;
                    }

                }

                tempStr = "Multiply the rational expressions to get #" + outPoly + "#.";

            }
            else
            {
                tempStr = "Multiply #" + expr1.str + "# by #" + expr2.removeMultDot().str + "# to get #" + outPoly + "#.";
            }

            // The first term's operator is put in front and doubled signs collapse: '+' with '-3x'
            // gives '-3x', and '/+2' becomes '/2'.
            outPoly = (expr1.oper + outPoly).Replace("++", "+").Replace("--", "-").Replace("+-", "-").Replace("/+", "/");

            outSteps.add(outPoly, tempStr);
            if(frontTerms != "")
            {
                string parmaterForMulty = frontTerms;
                if(frontTerms == "-")
                {
                    parmaterForMulty = "-1";
                }
                // A bare minus front is simplified as -1.
                subback = new PolyOper(parmaterForMulty, probInfo).simplify();
            }
            if(denomTerm != "")
            {
                subback2 = new PolyOper(denomTerm, probInfo).simplify();
            }
            outSteps.startPoly = "";
            outSteps.endPoly = outFact1.getRemainingFactors(0);
            if(outFact2.str.IndexOf("*") >= 0)
            {
                outSteps.endPoly += "/(" + outFact2.str + ")";
            }
            else if(outFact2.str != "1")
            {
                outSteps.endPoly += "/" + outFact2.str;
            }

            // When the front product simplifies to +1 and other factors remain, the front
            // vanishes. The end frame gains a plus sign, and the sub-step becomes an
            // explanation-only step: minus one times minus one when both terms are negative,
            // otherwise multiplying by one.
            if(outFact1.getRemainingFactors(0) != "" & subback.last == "+1")
            {
                outSteps.endPoly = new ExprStr(outSteps.endPoly).addplus();
                subback = new StepHolder();
                if(expr1.isNegative & expr2.isNegative)
                {
                    subback.add("", "Multiply #-1# by #-1# to get #1#.");
                }
                else
                {
                    subback.add("", "Any expression multiplied by #1# is the expression.");
                }
            }
            // A front with a negative exponent followed by a parenthesis gets an explicit '*'
            // between them.
            if(frontTerms.IndexOf("^-") >= 0 & outSteps.endPoly.StartsWith("("))
            {
                outSteps.endPoly = "*" + outSteps.endPoly;
            }
            outSteps.merge(subback);
            // The denominator product is simplified inside a frame: the numerator text and '/('
            // before, ')' and the denominator's remaining factors after.
            if(subback2.last != "")
            {
                outSteps.endPoly = ")" + outFact2.getRemainingFactors(0);
                if(subback.last != "")
                {
                    outSteps.startPoly = subback.last;
                    outSteps.startPoly = outSteps.startPoly + outFact1.getRemainingFactors(0) + "/(";
                }
                else if(outFact1.str.IndexOf("*") >= 0)
                {
                    outSteps.startPoly = "+(" + outFact1.str + ")/(";
                }
                else
                {
                    outSteps.startPoly = outFact1.addplus() + "/(";
                }

                outSteps.merge(subback2);

            }
            if(outSteps.last != "")
            {
                outSteps.startPoly = "";
                outSteps.endPoly = "";
                // A single-term result is reduced at once.
                if(outSteps.toPolyStr().numberOfTerms == 1)
                {
                    outSteps.merge(new CompoundExprOper(outSteps.last, probInfo).reduce());
                }
            }
            return outSteps;
        }

        /// <summary>
        /// Joins a front term and two factor strings into one factor. A front of 1 is dropped and
        /// -1 becomes a minus sign. A multi-term part is parenthesized when something sits beside
        /// it and left bare when alone: ('3','x+1','y') gives 3(x+1)y, while ('','','x+1') gives
        /// x+1. Two adjacent '~' then get a '*' between, '**' collapses, a lone minus becomes -1,
        /// and arrangeFactors reorders the result.
        /// </summary>
        private CompoundFactorStr buildFactor(string front, string rest1, string rest2)
        {
            PolyStr rest1Poly = new PolyStr(rest1);
            string finStr = null;
            PolyStr rest2Poly = new PolyStr(rest2);
            if(front == "1")
            {
                front = "";
            }
            if(front == "-1")
            {
                front = "-";
            }
            if(rest1 == "")
            {
                if(rest2 == "")
                {
                    if(front == "")
                    {
                        finStr = "1";
                    }
                    else
                    {
                        finStr = front;
                    }
                }
                else if(rest2Poly.numberOfTerms > 1)
                {
                    if(front == "")
                    {
                        finStr = rest2;
                    }
                    else
                    {
                        finStr = front + "(" + rest2 + ")";
                    }
                }
                else
                {
                    if(front == "")
                    {
                        finStr = rest2;
                    }
                    else
                    {
                        finStr = front + rest2;
                    }
                }
            }
            else if(rest1Poly.numberOfTerms > 1)
            {
                if(rest2 == "")
                {
                    if(front == "")
                    {
                        finStr = rest1;
                    }
                    else
                    {
                        finStr = front + "(" + rest1 + ")";
                    }
                }
                else if(rest2Poly.numberOfTerms > 1)
                {
                    finStr = front + "(" + rest1 + ")(" + rest2 + ")";
                }
                else
                {
                    finStr = front + "(" + rest1 + ")" + rest2;
                }
            }
            else
            {
                if(rest2 == "")
                {
                    if(front == "")
                    {
                        finStr = rest1;
                    }
                    else
                    {
                        finStr = front + rest1;
                    }
                }
                else
                {
                    if(rest2Poly.numberOfTerms > 1)
                    {
                        finStr = front + rest1 + "(" + rest2 + ")";
                    }
                    else
                    {
                        finStr = front + rest1 + rest2;
                    }
                }
            }
            finStr = finStr.Replace("~~", "~*~");
            finStr = finStr.Replace("**", "*");
            if(finStr == "-")
            {
                finStr = "-1";
            }
            return (arrangeFactors(new CompoundFactorStr(finStr)));
        }

        /// <summary>
        /// Within each *-separated part, moves radical factors after the other factors, keeping the
        /// front term first, then joins the parts with '*'. A part with front 2, a radical and
        /// (x+1) comes back as 2, then (x+1), then the radical.
        /// </summary>
        private CompoundFactorStr arrangeFactors(CompoundFactorStr cFact)
        {
            string outStr = "";
            string radStr = "";
            string normStr = "";

            foreach(CompoundExprStr expr in new CompoundPolyStr(cFact.str).getExprAll())
            {
                normStr = "";
                radStr = "";
                foreach(FactorStr fact in expr.numerator.getFactors())
                {
                    if(fact.isRadicalFactor())
                    {
                        radStr += fact.str;
                    }
                    else
                    {
                        normStr += fact.str;
                    }
                }
                outStr = outStr + expr.numerator.frontTerm.str + normStr + radStr + "*";
            }
            outStr = outStr.TrimEnd('*');
            outStr = outStr.Replace("**", "*");
            return new CompoundFactorStr(outStr);
        }

        /// <summary>
        /// Combines the multiplyable forms of two front terms. Two non-one forms give 'a*b' (2 and
        /// 3 give 2*3), a one on one side gives the other, and two ones give empty. A
        /// non-multiplyable side is ignored, and the remaining side's form is returned even if it
        /// is '1', which buildFactor then drops.
        /// </summary>
        private string createTermMultiply(MonomialStr term1, MonomialStr term2)
        {
            string outTerm = null;
            if(term1.IsMultiplyable)
            {
                if(term2.IsMultiplyable)
                {
                    //we just have to check if it's "1" or "";
                    if((term1.multiplyVer != "1") & (term2.multiplyVer != "1"))
                    {
                        outTerm = term1.multiplyVer + "*" + term2.multiplyVer;
                    }
                    else
                    {
                        if((term1.multiplyVer != "1"))
                        {
                            outTerm = term1.multiplyVer;
                        }
                        else
                        {
                            if(term2.multiplyVer != "1")
                            {
                                outTerm = term2.multiplyVer;
                            }
                            else
                            {
                                outTerm = "";
                            }
                        }
                    }
                }
                else
                {
                    outTerm = term1.multiplyVer;
                }
            }
            else
            {
                if(term2.IsMultiplyable)
                {
                    outTerm = term2.multiplyVer;
                }
                else
                {
                    outTerm = "";
                }
            }
            return outTerm;
        }


        /// <summary>
        /// Adds numerators over one shared denominator. The first fraction term not joined by *
        /// that shares an equivalent denominator with another such term starts the group, every
        /// other unused term with that denominator joins it, and other terms go to the end frame.
        /// The summed numerator is simplified twice, grouped under one explanation and factored
        /// with factor(false); only one group is combined per call.
        /// </summary>
        private StepHolder combineExprOnce(CompoundPolyStr poly)
        {
            StepHolder outSteps = new StepHolder();
            string totalSum = "";
            string tempStr = null;
            StepHolder tempOutSteps = new StepHolder();
            StepHolder tempOutSteps2 = new StepHolder();
            // Flags by term id that mark the terms already merged into the group.
            bool[] stepCompleted = new bool[(poly.numberOfTerms) + 1 + 1];
            string secondStep = null;
            if(poly.hasFraction & !_divideIt & poly.combineIt(_forceToSingle, _divideIt))
            {
                foreach(CompoundExprStr comparePart1 in poly.getExprAll())
                {
                    //so expression has denominators and could have zero numerator
                    if(comparePart1.IsFraction & comparePart1.oper != "*")
                    {
                        foreach(CompoundExprStr comparePart2 in poly.getExprAll())
                        {
                            if(comparePart1.denominator.isEquivalent(comparePart2.denominator) & (comparePart1.id != comparePart2.id) & !_divideIt
                                    & comparePart2.oper != "*")
                            {
                                tempStr = comparePart1.numerator.addplus() + comparePart2.numerator.addplus();
                                //now that we have added the two expressions we don't have to change them anymore
                                stepCompleted[comparePart1.id] = true;
                                stepCompleted[comparePart2.id] = true;
                                outSteps.startPoly = totalSum + comparePart1.getOpenParen;
                                outSteps.endPoly = comparePart1.getCloseParen + "/" + comparePart1.denominator.str;
                                foreach(CompoundExprStr remainder in poly.getExprAll())
                                {
                                    if(!(stepCompleted[remainder.id]) & !comparePart1.denominator.isEquivalent(remainder.denominator))
                                    {
                                        outSteps.endPoly += remainder.str;
                                    }
                                    else if(!(stepCompleted[remainder.id]) & comparePart1.denominator.isEquivalent(remainder.denominator))
                                    {
                                        tempStr += remainder.numerator.str;
                                    }
                                }
                                outSteps.add(tempStr, "The numerators of expressions that have equal denominators can be combined.");

                                // secondStep follows the most simplified numerator so far, and
                                // factoring below starts from it.
                                tempOutSteps = new PolyOper(tempStr, probInfo).simplify();
                                tempOutSteps.CreateMoreSteps("Simplify the numerator of the expression.");
                                outSteps.merge(tempOutSteps);
                                secondStep = tempStr;
                                if(tempOutSteps.last != "")
                                {
                                    // Completion during the first simplify returns immediately.
                                    if(tempOutSteps.problemComplete)
                                    {
                                        outSteps.merge(tempOutSteps);
                                        return outSteps;
                                    }
                                    secondStep = tempOutSteps.last;
                                    tempOutSteps2 = new PolyOper(tempOutSteps.last, probInfo).simplify();
                                    outSteps.merge(tempOutSteps2);
                                }
                                if(tempOutSteps2.last != "")
                                {
                                    secondStep = tempOutSteps2.last;
                                }
                                if(outSteps.stepCount > 0)
                                {
                                    outSteps.CreateMoreSteps("Combine all similar expressions in the polynomial.");
                                }

                                outSteps.merge(new PolyOper(secondStep, probInfo).factor(false));
                                return outSteps;

                            }
                        }
                    }
                    totalSum = comparePart1.str;
                }
            }
            return outSteps;
        }
        /// <summary>
        /// Removes one layer of parentheses from a term when nothing multiplies it next and it has
        /// no division. In a fraction, a single parenthesized one-term numerator with front 1 is
        /// unwrapped, and with front -1 unwrapped with its sign flipped, so -(-3) gives +3. The
        /// denominator is unwrapped likewise only if the numerator was not, and a denominator of
        /// (1) is dropped. A plain added term like +(x+1) becomes +x+1.
        /// </summary>
        private StepHolder removeParenOnce(CompoundExprStr expr, string nextOper)
        {
            StepHolder outSteps = new StepHolder();
            string newPoly = "";
            bool stepAddable = false;
            string stepStr = "";
            if(nextOper != "*" & expr.hasParen & !expr.hasDivision())
            {
                if(expr.IsFraction)
                {
                    CompoundFactorStr numFact = expr.numerator;
                    CompoundFactorStr denFact;
                    if(numFact.FactorCount == 1 & numFact.frontTerm.isOne & numFact.frontTerm.vars == "" & !numFact.hasInsideTerms)
                    {
                        FactorStr tempFact = numFact.getFactor(0);
                        if(!tempFact.isRadicalFactor() & tempFact.power.str == "+1" & tempFact.insideParen.numberOfTerms == 1)
                        {
                            newPoly = tempFact.insideParen.addplus();
                            stepStr = "Remove the parentheses from the numerator.";
                            stepAddable = true;
                        }
                        else
                        {
                            newPoly = numFact.str;
                        }
                    }
                    else if(numFact.FactorCount == 1 & numFact.frontTerm.isNegOne & numFact.frontTerm.vars == "" & !numFact.hasInsideTerms)
                    {
                        FactorStr tempFact = numFact.getFactor(0);
                        if(tempFact.power.str == "+1" & tempFact.insideParen.numberOfTerms == 1 & !tempFact.isRadicalFactor())
                        {
                            if(tempFact.insideParen.getExpr(0).oper == "-")
                            {
                                newPoly = "+" + tempFact.insideParen.getExpr(0).absNoSign();
                            }
                            else
                            {
                                newPoly = "-" + tempFact.insideParen.getExpr(0).absNoSign();
                            }
                            stepStr = "Remove the parentheses from the numerator.";
                            stepAddable = true;
                        }
                        else
                        {
                            newPoly = numFact.str;
                        }
                    }
                    else
                    {
                        newPoly = numFact.str;
                    }
                    if(expr.oper == "*")
                    {
                        newPoly = "*" + newPoly;
                    }
                    newPoly += "/";
                    denFact = expr.denominator;
                    if(!expr.isMultiLevel)
                    {
                        // The !stepAddable test allows at most one removal per call, numerator
                        // first.
                        if(denFact.FactorCount == 1 & denFact.frontTerm.isOne & !stepAddable & !denFact.hasInsideTerms & denFact.frontTerm.vars == "")
                        {
                            FactorStr tempFact = denFact.getFactor(0);
                            if(!tempFact.insideParen.getExpr(0).isNegative & tempFact.power.str == "+1" & tempFact.insideParen.numberOfTerms == 1
                                            & !tempFact.isRadicalFactor() & !tempFact.isAbsFactor() & !tempFact.insideParen.hasFraction)
                            {
                                if(tempFact.insideParen.IsOne())
                                {
                                    newPoly = newPoly.TrimEnd('/');
                                    stepStr = "Remove the factor of #1# from the denominator.";
                                }
                                else
                                {
                                    newPoly += tempFact.insideParen.str;
                                    stepStr = "Remove the parentheses from the denominator.";
                                }
                                stepAddable = true;
                            }
                            else
                            {
                                newPoly += denFact.str;
                            }
                        }
                        else
                        {
                            newPoly += denFact.str;
                        }
                    }
                    else
                    {
                        newPoly += denFact.str;
                    }
                }
                else
                {
                    CompoundFactorStr numFact = expr.numerator;
                    if(expr.oper == "+" & numFact.FactorCount == 1 & numFact.frontTerm.isOne & !numFact.hasInsideTerms & numFact.frontTerm.vars == "")
                    {
                        FactorStr tempFact = numFact.getFactor(0);
                        if((tempFact.power.str == "+1") & (!tempFact.isRadicalFactor() & !tempFact.isAbsFactor()) &
                                (tempFact.insideParen.str != "+W+ABCDF" & !tempFact.isSpecialFactor()))
                        {
                            newPoly = tempFact.insideParen.addplus();
                            if(expr.oper == "*" && new ExprStr(newPoly).oper == "-")
                            {
                                newPoly = "*" + newPoly;
                            }
                            stepStr = "Remove the parentheses around the expression #" + tempFact.insideParen.str + "#.";
                            stepAddable = true;
                        }
                        else
                        {
                            newPoly = numFact.str;
                        }
                    }
                    else
                    {
                        newPoly = numFact.str;
                    }
                }
                // A step is recorded only when something was actually removed.
                if(stepAddable)
                {
                    newPoly = newPoly.Replace("/+", "/");
                    outSteps.add(newPoly, stepStr);
                }
            }
            return outSteps;
        }
        /// <summary>
        /// Reports the first rule the expression breaks, in this order: variable in a denominator
        /// (rule 2), fractional exponent (rule 1), variable in a radical (rule 3), hasSpecial (rule
        /// 4). Only one rule is named. The polynomial verdict is a separate step read from
        /// isPolynomial, not derived from the rule check.
        /// </summary>
        public StepHolder determineIfPolynomial()
        {
            StepHolder back = new StepHolder();
            if(cPolyTxt.hasVarInDenom())
            {
                back.add("Breaks rule 2","Determine if the expression breaks any of the rules.");
            }
            else if(cPolyTxt.hasFracExp())
            {
                back.add("Breaks rule 1","Determine if the expression breaks any of the rules.");
            }
            else if(cPolyTxt.hasVarInRadical())
            {
                back.add("Breaks rule 3","Determine if the expression breaks any of the rules.");
            }
            else if(cPolyTxt.hasSpecial)
            {
                back.add("Breaks rule 4","Determine if the expression breaks any of the rules.");
            }
            else
            {
                back.add("Does not break any of the rules","Determine if the expression breaks any of the rules.");
            }
            if(cPolyTxt.isPolynomial)
            {
                back.add("Polynomial","Determine if the expression is a polynomial.");
            }
            else
            {
                back.add("Not a polynomial","Determine if the expression is a polynomial.");
            }
            return back;
        }
    /// <summary>
    /// Treats cPolyTxt as an already computed derivative in x and solves it equal to zero. Every
    /// given function is evaluated at each root; in a list of several roots, those containing i are
    /// explained instead. Values containing i are explained rather than kept, and the rest become
    /// 'y=' lines. The joined lines, with commas turned into underscores, become the graph input.
    /// </summary>
    internal StepHolder findHorizontalTanLineWithDerivative(Collection<FunctionStr> functions)
    {
        string var = "x";
        StepHolder back = new StepHolder();
        StepHolder sub = new StepHolder();
        string tempStr = "";
        string poly = cPolyTxt.str;
        probInfo.noNegExp = true;
        EquationOperCore solvePart = new EquationOperCore(poly + "=0", probInfo, var);
        sub.merge(solvePart.Solve(false, false, false, true, false));
        sub.CreateMoreSteps("Set the derivative equal to #0# then solve the equation #" + poly + "=0#.");
        back.merge(sub); if(sub.noSolution)
        {
            back.add("No horizontal tangent lines found", "There are no solution found by setting the derivative equal to #0#, #" + poly + "=0# so there are no horizontal tangent lines.");
        }
        else if (sub.last == "No integer roots." || sub.last == "") { back.add("No horizontal tangent lines", "The roots of the derivative #" + poly + "# cannot be found."); }
        else
        {
            // Only the text before the first '<N>' is read as the solved equation; its right side
            // lists the roots, comma separated when there are several.
            EquationStr temp = new EquationStr(sub.last.Replace("<N>", "?").Split('?')[0]);
            string solveFunct = temp.RightSide.str; if(solveFunct.Contains(","))
            {
                string tanF = ""; foreach(string ans in solveFunct.Split(','))
                {
                    if(!(ans.Contains("i")))
                    {
                        // For a root containing n, only the text before the first backslash is
                        // used, or the whole root when there is none.
                        if(ans.Contains("n"))
                        {
                            string[] nSplit = ans.Split('\\');
                            tanF = ans.Replace(ans, nSplit[0]);
                        }
                        else
                        {
                            tanF = ans;
                        }
                        foreach(FunctionStr f in functions)
                        {
                            FunctionOper fo = new FunctionOper(f.str, probInfo); back.merge(fo.Evaluate(tanF), "Solve the function #" + f.str + "# at #x=" + tanF + "#."); string soln = back.last;
                            if(back.last.Contains("i"))
                            {
                                back.add("", "A tangent line cannot be imaginary. The line #y=" + soln + "# does not exist on the real coordinate system. A tangent cannot contain imaginary values.");
                            }
                            else { tempStr += "y=" + soln + ","; }
                        }
                    }
                    else
                    {
                        tanF = ans;
                        back.add("", "A tangent line cannot be found at an imaginary point. The point at #x=" + tanF + "# does not exist on the real coordinate system, so a tangent line cannot be found from the root #" + tanF + "#.");
                    }
                } tempStr = tempStr.TrimEnd(',');
                if(tempStr != "") { back.add(tempStr, "The horizontal tangent lines are #" + tempStr + "#."); }
                else { back.add("No horizontal tangent lines", "There are no horizontal tangent lines on the function."); }
            }
            else
            {
                foreach(FunctionStr f in functions)
                {
                    FunctionOper fo = new FunctionOper(f.str, probInfo); back.merge(fo.Evaluate(solveFunct), "Solve the function #" + f.str + "# at #x=" + solveFunct + "#."); string soln = back.last;
                    if(back.last.Contains("i"))
                    {
                        back.add("", "A tangent line cannot be imaginary. The line #y=" + soln + "# does not exist on the real coordinate system. A tangent cannot contain imaginary values.");
                    }
                    else { tempStr += "y=" + soln + ","; }
                } tempStr = tempStr.TrimEnd(',');
                if(tempStr != "") { back.add(tempStr, "The horizontal tangent lines are #" + tempStr + "#."); }
                else { back.add("No horizontal tangent lines", "There are no horizontal tangent lines on the function."); }
            }
        }
        back.graphInput = tempStr.Replace(',', '_');
        back.noGraphOverride = false;
        return back;
    }
    /// <summary>
    /// Finds horizontal tangents of y equal to cPolyTxt in its first variable. It differentiates
    /// through FunctionOper, solves the derivative equal to zero, evaluates the function at each
    /// root without i, and lists the 'y=' lines; roots with i get an explanation instead. Without a
    /// variable it reports no tangent lines. The graph input holds the function with '@' and
    /// '&amp;' removed, followed by the lines.
    /// </summary>
    internal StepHolder findHorizontalTanLine()
        {
            string var = cPolyTxt.getVar(0);
            StepHolder back = new StepHolder();
            StepHolder sub = new StepHolder();
            string tempStr = "";
            string nIncrease = "";
            FunctionOper function = new FunctionOper("f(" + var + ")=" + cPolyTxt.str, probInfo);
            if(cPolyTxt.hasVariable())
            {
                back.merge(function.Derivative(var, 1), "Find the derivative.");
                // The derivative step is a function definition; its right side is the expression
                // set to zero.
                string poly = new FunctionStr(back.last).RightSide.str;
                probInfo.noNegExp = true;
                EquationOperCore solvePart = new EquationOperCore(poly + "=0", probInfo, var);
                sub.merge(solvePart.Solve(false, false, false, true, false));
                sub.CreateMoreSteps("Set the derivative equal to #0# then solve the equation #" + poly + "=0#.");
                back.merge(sub);
                if(sub.noSolution)
                {
                    back.add("No horizontal tangent lines found", "There are no solution found by setting the derivative equal to #0#, #" + poly + "=0# so there are no horizontal tangent lines.");
                }
                else if (sub.last == "No integer roots." || sub.last == "") { back.add("No horizontal tangent lines.", "The roots of the derivative #" + poly + "# cannot be found."); }
                else
                {
                    EquationStr temp = new EquationStr(sub.last.Replace("<N>", "?").Split('?')[0]);
                    //now we need to plug it back into the equation;
                    string solveFunct = temp.RightSide.str;
                    if(solveFunct.Contains(","))
                    {
                        string tanF = "";
                        foreach(string ans in solveFunct.Split(','))
                        {
                            if(!(ans.Contains("i")))
                            {
                                // A root R\Sn, containing n and a backslash, is evaluated at R. S,
                                // without its trailing n, is kept in nIncrease.
                                if(ans.Contains("n") && ans.Contains("\\"))
                                {
                                    string[] nSplit = ans.Split('\\');
                                    tanF = ans.Replace(ans, nSplit[0]);
                                    nIncrease = nSplit[1].TrimEnd('n');
                                }
                                else
                                {
                                    tanF = ans;
                                }
                                back.merge(function.Evaluate(tanF), "Solve the original function #f(" + var + ")=" + cPolyTxt.str + "# at #" + var + "=" + tanF + "#.");
                                tempStr += "y=" + back.last + ",";
                            }
                            else
                            {
                                tanF = ans;
                                back.add("A tangent cannot be found from the root " + tanF, "A tangent line cannot be found at an imaginary point. The point at #" + var + "=" + tanF + "# does not exist on the real coordinate system.");
                            }
                        } tempStr = tempStr.TrimEnd(',');
                        if(tempStr != "")
                        {
                            back.add(tempStr, "The horizontal tangent lines on function #f(" + var + ")=" + cPolyTxt.str + "# are #" + tempStr + "#.");
                        }
                        else
                        {
                            back.add("No horizontal tangent lines", "There are no horizontal tangent lines on the function #f(" + var + ")=" + cPolyTxt.str + "#.");
                        }
                    }
                    else
                    {
                        string tanF = "";
                        if(!(solveFunct.Contains("i")))
                        {
                            if(solveFunct.Contains("n") && solveFunct.Contains("\\"))
                            {
                                string[] nSplit = solveFunct.Split('\\');
                                tanF = solveFunct.Replace(solveFunct, nSplit[0]);
                                nIncrease = nSplit[1].TrimEnd('n');
                            }
                            else
                            {
                                tanF = solveFunct;
                            }
                            back.merge(function.Evaluate(tanF), "Solve the original function #f(" + var + ")=" + cPolyTxt.str + "# at #" + var + "=" + tanF + "#.");
                            tempStr += "y=" + back.last;
                            // In the single-root case a second point, R plus S, is also evaluated.
                            // Its line is added only when its decimal value differs from the
                            // first, so one periodic root can yield two distinct lines.
                            if(nIncrease != "")
                            {
                                StepHolder test = function.Evaluate(tanF + "+" + nIncrease);
                                if(new ValueStr(test.last).toDecimal() != new ValueStr(back.last).toDecimal())
                                {
                                    back.merge(test, "Solve the original function #f(" + var + ")=" + cPolyTxt.str + "# at #" + var + "=" + tanF + "+" + nIncrease.TrimStart('+') + "#.");
                                    tempStr += ",y=" + back.last;
                                }
                            }
                        }
                        else
                        {
                            tanF = solveFunct;
                            back.add("A tangent cannot be found from the root " + tanF, "A tangent line cannot be found at an imaginary point. The point at #" + var + "=" + tanF + "# does not exist on the real coordinate system.");
                        }
                        if(tempStr != "")
                        {
                            back.add(tempStr, "The horizontal tangent lines on function #f(" + var + ")=" + cPolyTxt.str + "# are #" + tempStr + "#.");
                        }
                        else
                        {
                            back.add("No horizontal tangent lines", "There are no horizontal tangent lines on the function #f(" + var + ")=" + cPolyTxt.str + "#.");
                        }
                    }
                }
                back.graphInput = "+y=" + cPolyTxt.str.Replace("@", "").Replace("&", "") + "_" + tempStr.Replace(',', '_');
                back.noGraphOverride = false;
                return back;
            }
            else
            {
                back.add("No horizontal tangent lines.", "#f(" + var + ")=" + cPolyTxt.str + "# is not a function of #" + var + "#. Therefore, it is either a horizontal or vertical function and has no horizontal tangent line.");
                back.graphInput = "y=" + cPolyTxt.str;
                back.noGraphOverride = false;
                return back;
            }
        }
        /// <summary>
        /// Finds the end point of a square root graph. The variable of the radical term decides
        /// orientation; the domain is found and the value from the domain result is substituted
        /// into the function. For x, the domain value is x and the function value y. Otherwise x
        /// and y are swapped in the text, so the domain value is y and the result x, and the point
        /// is still written as (x, y).
        /// </summary>
        public StepHolder findSqrtEndPoint()
        {
            StepHolder back = new StepHolder();
            StepHolder dummy = new StepHolder();
            string onWhichVar = "";
            // With several radical terms, the last one found with x or y decides. With none found,
            // the y branch below is taken.
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.hasRadical)
                {
                    if(expr.getVarNoConstants(0) == "x")
                    {
                        onWhichVar = "x";
                    }
                    else if(expr.getVarNoConstants(0) == "y")
                    {
                        onWhichVar = "y";
                    }
                }
            }
            dummy.merge(findDomain());
            dummy.CreateMoreSteps("Find the domain for #" + cPolyTxt.str + "#.");
            string saveOther = "";
            string saveThisX = "";
            StepHolder tempS = new StepHolder();
            if(onWhichVar == "x")
            {
                back.merge(dummy);
                // GetDomainFromSet's text has '$' turned into '=' so its right side can be read as
                // the substituted value.
                string domain = new EquationStr(dummy.GetDomainFromSet().Replace("$", "=")).RightSide.str;
                saveOther = domain;
                tempS.merge(new FunctionOper("f(" + cPolyTxt.getVarNoConstants(0) + ")=" + cPolyTxt.str, probInfo).Evaluate(domain, false));
                saveThisX = tempS.rightSide();
                tempS.CreateMoreSteps("To find the square root end point, substitute the #x# value #" + domain + "#, which is the least value in the domain, into #" + cPolyTxt.str + "# to get #y=" + tempS.rightSide() + "#.");
                back.startPoly = "y=";
                back.merge(tempS);
            }
            else
            {
                back.add(dummy.last.Replace("x", "y"), "The domain in term of #y# are all the #y# values that don't make under the radical less than #0#.");
                string domain = new EquationStr(dummy.GetDomainFromSet().Replace("$", "=")).RightSide.str;
                saveThisX = domain;
                tempS.merge(new FunctionOper("f(" + cPolyTxt.getVarNoConstants(0) + ")=" + cPolyTxt.str.Replace("x", "y"), probInfo).Evaluate(domain, false));
                saveOther = tempS.rightSide();
                tempS.CreateMoreSteps("To find the square root end point, substitute the #y# value #" + domain + "#, which is the least value in the domain, into #" + cPolyTxt.str + "# to get #x=f(y)=" + tempS.rightSide() + "#.");
                back.startPoly = "x=";
                back.merge(tempS);
            }
            back.startPoly = "";
            string theCoords = "(" + saveOther + ", " + saveThisX + ")";
            back.add(theCoords, "The square root end point is #" + theCoords + "#.");
            back.noGraphOverride = false;
            if(onWhichVar == "x")
            {
                back.graphInput = "y=" + cPolyTxt.str + "_" + theCoords;
            }
            else
            {
                back.graphInput = "x=" + cPolyTxt.str + "_" + theCoords;
            }
            return back;
        }

        /// <summary>
        /// Multiplies products, then cleans each term with CompoundExprOper.clean, framed between
        /// the cleaned earlier terms and the rest. Like terms among the non-compound terms are then
        /// combined with SimplePolyOper.clean, with the compound terms following in the end frame.
        /// When that last step produces output, the non-compound terms come first in the final
        /// text.
        /// </summary>
        public StepHolder clean()
        {
            StepHolder back = new StepHolder();
            string tempStr = "";
            back.merge(multiplyExpr());
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                back.endPoly = cPolyTxt.getRemainingExpr(expr);
                StepHolder subback = new CompoundExprOper(expr.str, probInfo).clean();
                back.merge(subback);
                tempStr += subback.lastOrOriginal(expr.str);
                back.startPoly = tempStr;
            }
            // Whatever the per-term cleaning produced becomes the new text before like terms are
            // gathered.
            cPolyTxt = new CompoundPolyStr(back.lastOrOriginal(cPolyTxt.str));
            string polyNoFrac = "";
            string polyFact = "";
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(!expr.IsCompound)
                {
                    polyNoFrac += expr.str;
                }
                else
                {
                    polyFact += expr.str;
                }
            }
            StepHolder subback2 = new StepHolder();
            subback2.merge(new SimplePolyOper(polyNoFrac, probInfo).clean());
            back.endPoly = polyFact;
            back.startPoly = "";
            back.merge(subback2, "Combine like terms.");
            cPolyTxt = new CompoundPolyStr(back.lastOrOriginal(cPolyTxt.str));
            return back;
        }

        /// <summary>
        /// Only simplifies, through a fresh instance with all flags false; cPolyTxt is not updated
        /// here.
        /// </summary>
        public StepHolder findPerfectTrinomialNew()
        {
            StepHolder back = new StepHolder();
            back.merge(new CompoundPolyOper(cPolyTxt.str, probInfo).simplify());
            return back;
        }
        /// <summary>
        /// Rewrites terms with a variable exponent as powers of a shared base, so they can be
        /// written in u. A one-term exponent c·t becomes (b^t)^c and the term u^c; a two-term
        /// exponent becomes b^k·b^t and the term b^k·u. The first such term fixes the base power. A
        /// later term with the same base and a power matching it, or matching up to sign, confirms
        /// the substitution; the sign case is rewritten with a negated inner exponent and restarts
        /// the steps. Without such a match the result is empty.
        /// </summary>
        public StepHolder ReformPolyToSub()
        {
            StepHolder back = new StepHolder();
            string outoPoly = "";
            string fixedBase = "";
            bool doneRefrom = false;
            foreach(CompoundExprStr expr in cPolyTxt.getExprAll())
            {
                if(expr.HasVarInExpNoConstant())
                {
                    PowStr pow1 = new PowStr(expr.str);
                    string baseStr = new PowStr(expr.str).expBase.str;
                    if(pow1.power.insideParen.numberOfTerms == 1 && !pow1.power.insideParen.IsCompound)
                    {
                        string one = pow1.power.insideParen.getExpr(0).coefficient;
                        string two = pow1.power.insideParen.getExpr(0).frontTermNoCoefficient;
                        string savedPow = "(" + baseStr + "^" + two + "^)^" + one + "^";
                        outoPoly += expr.oper + "u^" + one + "^";
                        back.startPoly = cPolyTxt.getPrecedingExpr(expr);
                        back.endPoly = cPolyTxt.getRemainingExpr(expr);
                        back.add(savedPow, "Rewrite #" + expr.str + "# as #" + savedPow + "#.");
                        cPolyTxt = new CompoundPolyStr(back.last);
                        if(fixedBase != "")
                        {
                            PowStr testObj = new PowStr(fixedBase);
                            PowStr innerPow = new PowStr(baseStr + "^" + two + "^");
                            if(testObj.expBase.removeFrontOper() == baseStr.TrimStart('+').TrimStart('-'))
                            {
                                if(innerPow.power.insideParen.replaceFrontPlus() == testObj.power.str.TrimStart('+'))
                                {
                                    doneRefrom = true;
                                    fixedBase = baseStr + "^" + two + "^";
                                }
                                else if (innerPow.power.insideParen.removeFrontOper() == testObj.power.str.TrimStart('+').TrimStart('-'))
                                {
                                    back = new StepHolder();
                                    savedPow = baseStr + "^(-" + two + "^(" + one.TrimStart('-') + ")^)^";
                                    outoPoly = outoPoly.Replace(expr.oper + "u^" + one + "^", expr.oper + "u^" + one.TrimStart('-') + "^");
                                    back.startPoly = cPolyTxt.getPrecedingExpr(expr);
                                    back.endPoly = cPolyTxt.getRemainingExpr(expr);
                                    back.add(savedPow, "Rewrite #" + expr.str + "# as #" + savedPow + "#.");
                                    cPolyTxt = new CompoundPolyStr(back.last);
                                    doneRefrom = true;
                                    fixedBase = baseStr + "^-" + two + "^";
                                }
                            }
                        }
                        else
                        {
                            fixedBase = baseStr + "^" + two + "^";
                        }
                    }
                    else if(pow1.power.insideParen.numberOfTerms == 2)
                    {
                        string coeff2 = pow1.power.insideParen.getExpr(1).str;
                        string coeff1 = pow1.power.insideParen.getExpr(0).str;
                        // When the first exponent part is numeric the parts swap, so a numeric
                        // part ends up in coeff2 and the other part in coeff1.
                        if(pow1.power.insideParen.getExpr(0).IsNumeric())
                        {
                            coeff2 = pow1.power.insideParen.getExpr(0).str;
                            coeff1 = pow1.power.insideParen.getExpr(1).str;
                        }
                        string savedPow = baseStr + "^" + coeff2 + "^*" + baseStr.TrimStart('-').TrimStart('+') + "^" + coeff1 + "^";
                        outoPoly += baseStr + "^" + coeff2 + "^*u";
                        back.startPoly = cPolyTxt.getPrecedingExpr(expr);
                        back.endPoly = cPolyTxt.getRemainingExpr(expr);
                        back.add(savedPow, "Rewrite #" + expr.str + "# as #" + savedPow + "#.");
                        cPolyTxt = new CompoundPolyStr(back.last);
                        if(fixedBase != "")
                        {
                            PowStr testObj = new PowStr(fixedBase);
                            PowStr innerPow = new PowStr(baseStr + "^" + coeff1 + "^");
                            if(testObj.expBase.removeFrontOper() == baseStr.TrimStart('+').TrimStart('-'))
                            {
                                if(innerPow.power.insideParen.replaceFrontPlus() == testObj.power.str.TrimStart('+'))
                                {
                                    doneRefrom = true;
                                    fixedBase = baseStr + "^" + coeff1 + "^";
                                }
                                else if (innerPow.power.insideParen.removeFrontOper() == testObj.power.str.TrimStart('+').TrimStart('-'))
                                {
                                    back = new StepHolder();
                                    savedPow = baseStr + "^" + coeff2 + "^*" + baseStr.TrimStart('-').TrimStart('+') + "^-" + coeff1 + "^";
                                    outoPoly = outoPoly.Replace(baseStr + "^" + coeff2 + "^*u", baseStr + "^" + coeff2 + "^*u");
                                    back.startPoly = cPolyTxt.getPrecedingExpr(expr);
                                    back.endPoly = cPolyTxt.getRemainingExpr(expr);
                                    back.add(savedPow, "Rewrite #" + expr.str + "# as #" + savedPow + "#.");
                                    cPolyTxt = new CompoundPolyStr(back.last);
                                    doneRefrom = true;
                                    fixedBase = baseStr + "^-" + coeff1 + "^";
                                }
                            }
                        }
                        else
                        {
                            fixedBase = baseStr + "^" + coeff1 + "^";
                        }
                    }
                }
                else
                {
                    outoPoly += expr.str;
                }
            }
            // The final step names u and the rewritten sum, with any leading minus removed from
            // the base power.
            if(doneRefrom)
            {
                fixedBase = fixedBase.TrimStart('-');
                back.startPoly = "";
                back.endPoly = "";
                ProbStep subStep = new ProbStep();
                subStep.Add(new Explanation("Substitute {0} for {1}.", "u", fixedBase));
                subStep.Add(new Explanation(outoPoly));
                back.Add(subStep);
            }
            else
            {
                back = new StepHolder();
            }
            return back;
        }
    }
}
