namespace Solver.Input
{
    internal class WordProblemTemplate
    {
        public WordProblemTemplate() { }
    }
}
