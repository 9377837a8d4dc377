/*
 * Plain field bag: a solution string, two integers and two flags.
 */
namespace Solver.Calculus
{
    internal class AreaSolutionSetup
    {
        public string Sol;
        public int Eq1;
        public int Eq2;
        public bool IsVarEqual;
        public bool IsXEqual;
    }
}
