namespace Solver
{
    internal class Acid
    {
        public Acid(string a, string b, float c, float d) { }
    }
}
