namespace Solver
{
    public class CompoundPolyStr : PolyBase
    {
        public CompoundPolyStr() { }

        public CompoundPolyStr(string inTxt) : base(inTxt) { }
    }
}
