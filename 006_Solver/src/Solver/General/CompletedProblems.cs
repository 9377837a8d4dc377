namespace Solver.General
{
    internal class CompletedProblems
    {
        public CompletedProblems() { }
    }
}
