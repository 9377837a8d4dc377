namespace Solver
{
    /// <summary>
    /// One element of a formula with its count, from a token such as "H2" (or "H[2]", "H「2」") that
    /// Molecule.getEachElemMolecule cuts at each capital letter; no count means 1.
    /// </summary>
    internal class ElemMolecule
    {
        public Element elem;
        public int number = 1;

        public ElemMolecule(string ins)
        {
            int end = 1;
            while (end < ins.Length && char.IsLower(ins[end]))
                end++;
            elem = new Element(ins.Substring(0, end));
            string count = ins.Substring(end).Replace("[", "").Replace("]", "").Replace("「", "").Replace("」", "");
            if (count != "")
                number = int.Parse(count);
        }
    }
}
