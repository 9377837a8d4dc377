using System.Collections.Generic;

namespace Solver.General
{
    /// <summary>
    /// Work already done on this thread (see Completed.GCompleted), keyed by the problem text:
    /// the steps of each finished simplification, reduction and factoring, and the expressions
    /// and polynomials already put in order, so the same work is not repeated.
    /// </summary>
    internal class CompletedProblems
    {
        private readonly Dictionary<string, StepHolder> simplifySteps = new Dictionary<string, StepHolder>();
        private readonly Dictionary<string, StepHolder> reduceSteps = new Dictionary<string, StepHolder>();
        private readonly Dictionary<string, StepHolder> factorSteps = new Dictionary<string, StepHolder>();
        public List<string> arrangedExpr = new List<string>();
        public List<string> arrangedPoly = new List<string>();

        public bool didSimplify(string problem)
        {
            return simplifySteps.ContainsKey(problem);
        }

        /// <summary>A copy of the saved steps, so the caller may change it freely; no steps when none were saved.</summary>
        public StepHolder getSimplifySteps(string problem)
        {
            StepHolder steps;
            return simplifySteps.TryGetValue(problem, out steps) ? steps.clone() : new StepHolder();
        }

        public void addSimplifySteps(string problem, StepHolder steps)
        {
            simplifySteps[problem] = steps.clone();
        }

        public bool didReduce(string problem)
        {
            return reduceSteps.ContainsKey(problem);
        }

        public StepHolder getReduceSteps(string problem)
        {
            StepHolder steps;
            return reduceSteps.TryGetValue(problem, out steps) ? steps.clone() : new StepHolder();
        }

        public void addReduceSteps(string problem, StepHolder steps)
        {
            reduceSteps[problem] = steps.clone();
        }

        public void addFactorSteps(string problem, StepHolder steps)
        {
            factorSteps[problem] = steps.clone();
        }
    }
}
