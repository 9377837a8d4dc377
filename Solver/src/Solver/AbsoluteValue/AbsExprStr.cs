/*
 * Absolute-value string that also exposes its numerator and denominator as `MonomialStr` objects,
 * built from the base class's `getNumerator` and `getDenominator`.
 */
namespace Solver.AbsoluteValue
{
    internal class AbsExprStr : AbsBase
    {
        public MonomialStr Numerator
        {
            get
            {
                return new MonomialStr(getNumerator);
            }
        }

        public MonomialStr Denominator
        {
            get
            {
                return new MonomialStr(getDenominator);
            }
        }

        public AbsExprStr(string intxt) : base(intxt)
        {
        }

        public AbsExprStr()
        {
        }
    }
}
