namespace Solver.Input
{
    internal class InputRegex
    {
        public InputRegex() { }
    }
}
