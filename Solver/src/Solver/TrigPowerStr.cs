/*
 * Tests whether a non-compound power string is an odd or even integer; compound powers are
 * neither.
 */
namespace Solver
{
    class TrigPowerStr : PowStr
    {
        public TrigPowerStr() { }
        public TrigPowerStr(string inStr) : base(inStr) { }

        public bool isOdd()
        {
            // Because the isCompound check short-circuits, int.Parse runs only on non-compound
            // text.
            if (!isCompound && int.Parse(replaceFrontPlus()) % 2 == 1)
            {
                return true;
            }
            return false;
        }

        public bool isEven()
        {
            if (!isCompound && int.Parse(replaceFrontPlus()) % 2 == 0)
            {
                return true;
            }
            return false;
        }
    }
}
