/*
 * Rewrites a cis term as cos(x)+i·sin(x) using the argument parsed by the string constructor,
 * records that step, then appends the steps from simplifying the rectangular form.
 */
using Solver.BasicMath;
using Solver.Core;
using Solver.Input;

namespace Solver
{
    internal class CisOper
    {
        private readonly TrigTermStr cTrigTxt;
        private readonly ProblemInfo probInfo;

        /// <summary>
        /// This constructor leaves cTrigTxt unset, so simplify needs the string constructor.
        /// </summary>
        public CisOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }

        public CisOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
        }

        /// <summary>
        /// Converts  the cis to regular form.
        /// </summary>
        /// <returns>StepHolder</returns>
        public StepHolder simplify()
        {
            StepHolder startEnd = new StepHolder();
            string newStr = null;
            newStr = "@cos(" + cTrigTxt.inside.str + ")&+i@sin(" + cTrigTxt.inside.str + ")&";
            startEnd.add(newStr, "Convert #cis# to rectangular form #" + newStr + "#.");
            // The merged simplification steps are wrapped in these parentheses.
            startEnd.startPoly = "(";
            startEnd.endPoly = ")";
            startEnd.merge(new PolyOper(newStr, probInfo).simplify(false));
            return startEnd;
        }
    }
}
