namespace Solver
{
    internal class NumberSetSystemStr
    {
        public NumberSetSystemStr(string ins) { }
    }
}
