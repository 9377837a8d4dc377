namespace Solver
{
    internal class MoleculeWeightStr
    {
        public MoleculeWeightStr(string ins) { }
    }
}
