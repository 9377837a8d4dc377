/*
 * Stores the problem string given to its constructor in the public field str.
 */
using Solver.General;

namespace Solver
{
    internal class ProblemMatcher
    {
        public string str;

        public ProblemMatcher(string prob)
        {
            str = prob;
        }
    }
}
