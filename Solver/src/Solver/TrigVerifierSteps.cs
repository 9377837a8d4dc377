/*
 * Keeps one node of the search that rewrites a trig expression step by step toward a goal text.
 * Each node holds the steps taken so far and the equation they reached. add appends one candidate
 * rewrite, runs a TrigVerifyTree on the new left side and stores the child node that newVerify
 * returns. doneExitNow is raised and carried upward as soon as any branch meets the goal, which
 * stops further rewrites. findResultOnce then walks the children depth first and returns the full
 * step history of the first node whose left side meets the goal.
 */
using System;
using Solver.Points;
using Solver.Input;
using Solver.Core;
using Solver.Trigonometry;
using Solver.Equations;

namespace Solver
{
    class TrigVerifierSteps
    {
        private readonly EquationStr cStartEq;
        private readonly ProblemInfo cProbInfo;
        public int cPathCount;
        /// <summary>
        /// Child nodes, filled in order by add and counted by cPathCount; newVerify makes at most
        /// twelve add calls per node.
        /// </summary>
        public TrigVerifierSteps[] cPaths = new TrigVerifierSteps[50 + 1];
        public StepReplacer cSr;
        public string cGoal = "";
        private readonly StepHolder cOrig = new StepHolder();
        public bool doneExitNow;
        public int cDepth;

        public TrigVerifierSteps(StepHolder origSteps, string startingEquation, ProblemInfo probInfo, StepReplacer sr, string goal, int depth)
        {
            cOrig.merge(origSteps);
            cProbInfo = probInfo;
            cStartEq = new EquationStr(startingEquation);
            cSr = sr;
            cGoal = goal;
            cDepth = depth;
        }

        public void add(StepHolder steps, bool noSplit, bool noCombine, bool noRationalizeNum)
        {
            // A rewrite that produced no step, or that repeats the starting left side or an
            // earlier step, adds no child.
            if (steps.last != "" && checkDuplicateSteps(cStartEq.LeftSide.str, cOrig, steps) == false)
            {
                StepHolder newsteps = new StepHolder();
                newsteps.merge(cOrig);
                newsteps.merge(steps);
                if (checkIfDone(steps.last))
                {
                    doneExitNow = true;
                }
                // The child works on the new left side joined to the unchanged right side. Passing
                // doneExitNow makes it return at once without rewriting further when the goal is
                // already met.
                cPaths[cPathCount] = new TrigVerifyTree(newsteps, steps.last + "=" + cStartEq.RightSide.str, cProbInfo, cSr, cDepth, noSplit, noCombine, noRationalizeNum).newVerify(cGoal, doneExitNow);

                // Done also becomes true if the goal was reached anywhere below the child.
                doneExitNow = doneExitNow || cPaths[cPathCount].doneExitNow;

                this.cPathCount = this.cPathCount + 1;
            }

        }

        private bool checkDuplicateSteps(string orig, StepHolder oldSteps, StepHolder newSteps)
        {
            bool result = false;

            // With no earlier steps this loop never runs, so the check returns false.
            for (int i = 0; i <= oldSteps.stepCount - 1; i++)
            {
                string oldStep = oldSteps.get_stepTextUnformat(i);
                for (int j = 0; j <= newSteps.stepCount - 1; j++)
                {
                    string newStep = newSteps.get_stepTextUnformat(j);
                    if (new PolyStr(newStep).addplus() == new PolyStr(orig).addplus())
                    {
                        result = true;
                        return result;
                    }
                    else if (new PolyStr(oldStep).addplus() == new PolyStr(newStep).addplus() && oldStep != "")
                    {
                        result = true;
                        return result;
                    }
                }
            }

            return result;
        }

        public StepHolder findResult()
        {
            StepHolder sh = new StepHolder();
            StepReplacer sr = new StepReplacer();
            sh.merge(findResultOnce(this, sr, cGoal));
            return sh;
        }

        public string result()
        {
            return cOrig.last;
        }

        public StepHolder findResultOnce(TrigVerifierSteps path, StepReplacer sr, string goal)
        {
            StepHolder result = new StepHolder();
            // Done is judged on the node's own starting left side. A node created from a
            // goal-reaching step therefore returns that step's history, which already includes
            // every step above it.
            if (checkIfDone(path.cStartEq.LeftSide.str))
            {
                return path.cOrig;
            }
            for (int i = 0; i <= path.cPathCount - 1; i++)
            {
                TrigVerifierSteps newStep = path.cPaths[i];
                result = findResultOnce(newStep, sr, goal);
                // The first child branch with a non-empty result wins, and later siblings are not
                // searched.
                if (result.last != "")
                {
                    break;
                }
            }
            return result;
        }

        public bool checkIfDone(string inPoly)
        {
            bool result;
            result = false;
            string testPoly = cleanForTest(inPoly);
            string goal = cleanForTest(cGoal);
            if (testPoly == cleanForTest(cGoal))
            {
                result = true;
            }
            else if (Math.Abs(testPoly.Length - cGoal.Length) < 5)
            {
                // This test runs when the cleaned text and the raw goal differ in length by fewer
                // than five characters. It accepts equal term counts where each paired term agrees
                // on being compound or not: two two-term texts whose first terms are both compound
                // and second terms both simple count as done.
                CompoundPolyStr test = new CompoundPolyStr(testPoly);
                CompoundPolyStr goalPoly = new CompoundPolyStr(goal);
                if (test.numberOfTerms == goalPoly.numberOfTerms)
                {
                    result = true;
                    for (int i = 0; i <= test.numberOfTerms - 1; i++)
                    {
                        CompoundExprStr collectExpr = test.getExpr(i);
                        CompoundExprStr goalExpr = goalPoly.getExpr(i);
                        new PolyOper(collectExpr.str, cProbInfo);
                        if (collectExpr.IsCompound ^ goalExpr.IsCompound)
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        public string cleanForTest(string str)
        {
            string result = str.TrimStart("+".ToCharArray());

            result = cSr.replaceOutExpr(new PolyStr(result)).TrimStart("+".ToCharArray()).Replace("(+", "(");
            return System.Text.RegularExpressions.Regex.Replace(result, "\\^\\(([0-9]+)\\)^", "^($1)^");
        }
    }
}
