using System;

namespace Solver
{
    public abstract class ExprBase : Core.AlgStr
    {
        protected ExprBase(string inTxt) : base(inTxt)
        {
        }

        protected ExprBase()
        {
        }
    }
}
