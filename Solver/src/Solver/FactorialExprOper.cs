/*
 * Rewrites each factorial of a whole number in the text as a product in parentheses, records that
 * rewrite as one step, then adds the steps PolyOper gives for simplifying the rewritten text. If
 * the text holds no factorial, simplify returns empty steps. The other IOperations members do no
 * work and return empty steps.
 */
using System.Collections;
using System.Text.RegularExpressions;
using Solver.Calculus;
using Solver.Core;
using Solver.Input;

namespace Solver
{
    /// <summary>
    /// An expression holding factorials of numbers that FactorialOper does not take alone, such as
    /// the fraction "5!/3!": each factorial is written out as its product, then the whole is
    /// simplified.
    /// </summary>
    internal class FactorialExprOper : IOperations
    {
        private readonly string _expr;
        private readonly ProblemInfo _probInfo;

        public FactorialExprOper(string ins, ProblemInfo pInfo)
        {
            _expr = ins;
            _probInfo = pInfo;
        }

        public StepHolder simplify()
        {
            StepHolder s = new StepHolder();
            // Each run of digits followed by "!" is replaced, so "5!/3!" becomes
            // "(5*4*3*2*1)/(3*2*1)".
            string expanded = Regex.Replace(_expr, "([0-9]+)!", m =>
            {
                int n = int.Parse(m.Groups[1].Value);
                string product = "";
                for (int i = n; i >= 1; i--)
                    product += i + (i > 1 ? "*" : "");
                // For n = 0 the loop never runs and the product is empty, so "1" is written
                // instead.
                return n == 0 ? "1" : "(" + product + ")";
            });
            // Text that comes back unchanged held no factorial, so there is nothing to record or
            // simplify.
            if (expanded == _expr)
                return s;
            s.add(expanded, "The factorial (#!#) of a positive integer #n# is the product of all positive integers less than or equal to #n#, and #0!# is defined to equal #1#.");
            s.merge(new PolyOper(expanded, _probInfo).simplify(false));
            return s;
        }

        StepHolder IOperations.Simplify()
        {
            return simplify();
        }

        StepHolder IOperations.Factor()
        {
            return new StepHolder();
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return new StepHolder();
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return new StepHolder();
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return new StepHolder();
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return new StepHolder();
        }
    }
}
