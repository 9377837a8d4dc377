namespace Solver
{
    internal class Element
    {
        public Element(string ins) { }
    }
}
