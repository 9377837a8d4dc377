namespace Solver
{
    internal class ElemMolecule
    {
        public ElemMolecule(string ins) { }
    }
}
