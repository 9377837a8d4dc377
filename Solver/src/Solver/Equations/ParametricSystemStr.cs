/*
 * Extends EquationSystemStr so one named function can be taken out of a parametric system, either
 * from an equation solved for that name or from one written in function notation.
 */
#region


#endregion

namespace Solver.Equations
{
    internal class ParametricSystemStr : EquationSystemStr
    {
        public ParametricSystemStr(string inTxt) : base(inTxt)
        {
        }

        public ParametricSystemStr()
        {
        }

        /// <summary>
        ///     Returns the function from the given system, if it had one.
        /// </summary>
        /// <param name="var">Function var</param>
        /// <returns></returns>
        public FunctionStr GetFunction(string var)
        {
            // An equation solved for var is rebuilt in function form, using the first variable of
            // its right side (getVar(0)) as the argument. Any other equation is parsed as a
            // function and matched by name. If nothing matches, the result is built from an empty
            // string.
            foreach (EquationStr e in getAllEq())
                if (e.get_equationComplete(var))
                    return new FunctionStr(var + "(" + e.RightSide.getVar(0) + ")=" + e.RightSide.str);
                else
                {
                    var fStr = new FunctionStr(e.str);
                    if (fStr.FuncName == var)
                        return fStr;
                }
            return new FunctionStr("");
        }
    }
}
