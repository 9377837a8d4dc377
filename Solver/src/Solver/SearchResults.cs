/*
 * Holds three public string fields as a plain record with no behavior.
 */
using Solver;
namespace Solver
{
    internal class SearchResults
    {
        public string subjId;
        public string problems;
        public string var;

    }
}
