/*
 * Absolute-value text whose numerator and denominator are exposed as compound factors, rebuilt
 * from the base class's text on each read.
 */
namespace Solver.AbsoluteValue
{
    internal class CompoundAbsExprStr : AbsBase
    {
        public CompoundFactorStr Numerator {
            get{ return new CompoundFactorStr(getNumerator);}
        }

        public CompoundFactorStr Denominator {
            get { return new CompoundFactorStr(getDenominator); }
        }

        public CompoundAbsExprStr(string intxt) : base(intxt) { }
        public CompoundAbsExprStr() { }
    }
}
