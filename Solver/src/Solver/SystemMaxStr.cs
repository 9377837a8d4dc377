/*
 * Splits an equation system into its inequality constraints and a single objective equation. It
 * then takes as the objective variable the first variable of that equation that no constraint
 * uses. When the equation can be solved for that variable, the solved form is stored in place of
 * the original.
 */
#region

using Solver.Equations;

#endregion

namespace Solver
{
    internal class SystemMaxStr : EquationSystemStr
    {
        /// <summary>
        /// Holds only the inequalities, joined with commas.
        /// </summary>
        public EquationSystemStr constraints = new EquationSystemStr();
        public EquationStr maxEquation;
        public string maxVariable;

        public SystemMaxStr(string intstr) : base(intstr)
        {
            string constraintString = "";
            // When several non-inequalities are present, the last one becomes maxEquation.
            // constraints is rebuilt on every pass from all inequalities seen so far.
            foreach (EquationStr ee in getAllEq())
            {
                if (ee.IsInequality)
                {
                    constraintString = constraintString + (constraintString == "" ? ee.str : "," + ee.str);
                }
                else
                {
                    maxEquation = new EquationStr(ee.str);
                }
                constraints = new EquationSystemStr(constraintString);
            }
            //It is assumed that the inequalities do not contain the variable that we are trying to maximize.
            if (maxEquation == null) return;
            foreach (string v in maxEquation.varList())
            {
                if (!constraints.hasVariable(v))
                {
                    maxVariable = v;
                    StepHolder lhs_tmp = new EquationOperCore(maxEquation.str, probInfo, maxVariable).Solve();

                    // If solving yields nothing, the original equation is kept. Either way, only
                    // the first unconstrained variable is tried.
                    if (lhs_tmp.last == "")
                    {
                        break;
                    }
                    maxEquation = new EquationStr(lhs_tmp.last);
                    break;
                }
            }
        }

        /// <summary>
        /// Leaves maxEquation and maxVariable null and constraints empty.
        /// </summary>
        public SystemMaxStr()
        {
        }
    }
}
