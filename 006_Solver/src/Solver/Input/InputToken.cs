namespace Solver.Input
{
    internal class InputToken
    {
        public InputToken() { }
    }
}
