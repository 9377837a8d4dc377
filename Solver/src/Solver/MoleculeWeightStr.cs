namespace Solver
{
    /// <summary>
    /// A given amount of a molecule, the amount first: "10g H2O" or "6L O2". massVal holds the
    /// amount with its unit, molecule the formula.
    /// </summary>
    internal class MoleculeWeightStr
    {
        public string str;
        public Mass massVal;
        public Molecule molecule;

        public MoleculeWeightStr(string ins)
        {
            str = ins;
            string[] parts = ins.Trim().Split(' ');
            massVal = new Mass(parts[0]);
            molecule = new Molecule(parts[parts.Length - 1]);
        }
    }
}
