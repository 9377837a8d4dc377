namespace Solver
{
    internal class MoleculeOper
    {
        public MoleculeOper(string ins, Solver.Input.ProblemInfo p) { }
    }
}
