namespace Solver
{
    /// <summary>A weak acid of the table in AcidBases: its name, formula (str), Ka and pKa.</summary>
    internal class Acid
    {
        public string name;
        public string str;
        public float ka;
        public float pka;

        public Acid(string name, string formula, float ka, float pka)
        {
            this.name = name;
            str = formula;
            this.ka = ka;
            this.pka = pka;
        }
    }
}
