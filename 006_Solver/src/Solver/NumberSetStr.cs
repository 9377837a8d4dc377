namespace Solver
{
    internal class NumberSetStr
    {
        public NumberSetStr(string ins) { }
    }
}
