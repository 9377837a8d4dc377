namespace Solver
{
    internal class FactorialExprOper
    {
        public FactorialExprOper(string ins, Solver.Input.ProblemInfo p) { }
    }
}
