/*
 * Applies log operations to each term of a compound polynomial and assembles the results into
 * steps on the whole expression. The term-wise methods share one pattern. expB holds the terms
 * already processed, in rewritten text if a term produced a step and in original text otherwise.
 * startPoly and endPoly are set to that prefix and to the terms after the current one, so each
 * term's steps appear within the full expression. cPolyTxt is then replaced by the last step.
 * expand repeats expandOnce until a pass adds nothing.
 */
#region

using System.Collections;
using Solver.Core;
using Solver.Input;

#endregion

namespace Solver
{
    internal class LogPolyOper
    {
        private CompoundPolyStr cPolyTxt;
        private readonly ProblemInfo probInfo;

        /// <summary>
        /// Leaves cPolyTxt null, so the term-wise methods need the string constructor.
        /// </summary>
        public LogPolyOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }

        public LogPolyOper(string inStr, ProblemInfo pInfo)
        {
            cPolyTxt = new CompoundPolyStr(inStr);
            probInfo = pInfo;
        }

        /// <summary>
        /// Before each pass the loop checks for completion, no solution or undefined. It stops once
        /// merge reports that expandOnce contributed nothing, after which redundant parentheses are
        /// removed from the last result.
        /// </summary>
        public StepHolder expand()
        {
            var ret = new StepHolder();
            do
            {
                if (ret.problemComplete | ret.noSolution | ret.undefined)
                {
                    return ret;
                }
            } while (ret.merge(expandOnce()));
            ret.merge(new PolyOper(ret.last, probInfo).removeExtraParen());
            return ret;
        }

        /// <summary>
        /// Replaces parts of the expression by variables, simplifies with DontCombineLogl set so
        /// separate logs are not merged, then substitutes each recorded value back.
        /// </summary>
        public StepHolder subAndSimplify()
        {
            var ret = new StepHolder();
            string tmp;
            var ff = new StepReplacer();
            tmp = ff.replaceOutExpr(new CompoundPolyStr(cPolyTxt.str));
            ret.merge(new PolyOper(tmp, probInfo){ DontCombineLogl = true }.simplify(false));
            foreach (string v in ff.used)
            {
                ret.replaceVarWithValue(v, ff.get_val(v));
            }
            if (ret.last != "")
            {
                cPolyTxt = new CompoundPolyStr(ret.last);
            }
            return ret;
        }

        public StepHolder clean()
        {
            var ret = new StepHolder();

            ret.merge(new PolyOper(cPolyTxt.str, probInfo).clean(false));
            return ret;
        }

        public StepHolder expandOnce()
        {
            var ret = new StepHolder();
            var expB = "";
            StepHolder comb = null;
            var expArrayL = new ArrayList();
            foreach (CompoundExprStr f in cPolyTxt.getExprAll())
            {
                if (f.hasLog)
                {
                    comb = new LogExprOper(f.str, probInfo, false, false).expand();
                }
                else
                {
                    // Non-log terms are simplified as ordinary polynomials with NoSinCos off.
                    comb = new PolyOper(f.str, probInfo) { NoSinCos = false }.simplify(false);
                }
                ret.startPoly = expB;
                ret.endPoly = cPolyTxt.getRemainingExpr(f);
                if (comb != null && comb.last != "")
                {
                    expB += comb.last;
                }
                else
                {
                    expB += f.str;
                }
                ret.merge(comb);
                // A completed problem returns at once, leaving cPolyTxt unchanged.
                if (ret.problemComplete)
                {
                    return ret;
                }
            }
            if (ret.last != "")
            {
                cPolyTxt = new CompoundPolyStr(ret.last);
            }
            return ret;
        }

        public StepHolder convertToLn()
        {
            var ret = new StepHolder();
            var expB = "";
            StepHolder comb = null;
            var expArrayL = new ArrayList();
            foreach (CompoundExprStr f in cPolyTxt.getExprAll())
            {
                // Non-log terms get an empty StepHolder, so their original text goes into expB.
                comb = new StepHolder();
                if (f.hasLog)
                {
                    comb = new LogExprOper(f.str, probInfo, false, false).convertToLn();
                }
                ret.startPoly = expB;
                ret.endPoly = cPolyTxt.getRemainingExpr(f);
                if (comb.last != "")
                {
                    expB += comb.last;
                }
                else
                {
                    expB += f.str;
                }
                ret.merge(comb);
                if (ret.problemComplete)
                {
                    return ret;
                }
            }
            if (ret.last != "")
            {
                cPolyTxt = new CompoundPolyStr(ret.last);
            }
            return ret;
        }

        public StepHolder logApprox()
        {
            var ret = new StepHolder();
            var expB = "";
            StepHolder comb = null;
            var expArrayL = new ArrayList();
            foreach (CompoundExprStr f in cPolyTxt.getExprAll())
            {
                if (f.hasLog)
                {
                    comb = new LogExprOper(f.str, probInfo, false, false).logApprox();
                }
                else
                {
                    comb = new PolyOper(f.str, probInfo) { NoSinCos = false }.simplify(false);
                }
                ret.startPoly = expB;
                ret.endPoly = cPolyTxt.getRemainingExpr(f);
                if (comb.last != "")
                {
                    expB += comb.last;
                }
                else
                {
                    expB += f.str;
                }
                ret.merge(comb);
                if (ret.problemComplete)
                {
                    return ret;
                }
            }
            if (ret.last != "")
            {
                cPolyTxt = new CompoundPolyStr(ret.last);
            }
            // startPoly is cleared so the final whole-expression simplification is not prefixed
            // with the text of the preceding terms.
            ret.startPoly = "";
            ret.merge(new PolyOper(cPolyTxt.str, probInfo).simplify(false));
            return ret;
        }
    }
}
