/*
 * Removes the parameter t from a parametric system. It solves the x equation for t, puts that
 * expression into the y equation, and solves the result for y. Every step and its explanation goes
 * into one StepHolder. The parsed system and ProblemInfo are fixed in the constructor.
 */
using Solver.Input;

#region

#endregion

namespace Solver.Equations
{
    internal class ParametricSystemOper
    {
        private readonly ParametricSystemStr _cParamTxt;
        private readonly ProblemInfo _probInfo;

        public ParametricSystemOper(string inTxt, ProblemInfo pInfo)
        {
            _cParamTxt = new ParametricSystemStr(inTxt);
            _probInfo = pInfo;
        }

        public StepHolder Eliminate()
        {
            //initialize the to var (x and vars)
            string fromVar = _cParamTxt.GetFunction("x").RightSide.str;

            StepHolder vars = new StepHolder();

            // The x equation is rebuilt as x = right side of x(t), with a leading plus sign, so
            // the solver can treat t as the unknown.
            string sysDef = "+x=" + fromVar;
            vars.add(sysDef, "Setup the parametric equation for #x(t)# to solve the equation for #t#.");

            //solve for to var
            EquationOperCore eSolver = new EquationOperCore(sysDef, _probInfo, "t");
            StepHolder vSteps = eSolver.Solve();
            vars.merge(vSteps);
            // Takes t's expression from the right side of the solver's final step, so that step is
            // expected to have the form t = expression.
            string toVar = (new EquationStr(vSteps.last).RightSide.str);

            //setup system "plug n chug..."
            sysDef = "+y=" + (new PolyStr((_cParamTxt.GetFunction("y").RightSide.Substitute("t", toVar, false)))).str;
            vars.add(sysDef, "Replace #t# in the equation for #y# to get the equation in terms of #x#.");

            //solve the equation
            eSolver = new EquationOperCore(sysDef, _probInfo, "y");
            vars.merge(eSolver.Solve());

            return vars;
        }
    }
}
