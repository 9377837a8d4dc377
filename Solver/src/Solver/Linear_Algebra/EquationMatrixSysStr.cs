/*
 * Splits an input system into equations and sorts them. Each equation containing a matrix is read
 * by MatrixEquationStr into a name and matrix text stored in a dictionary, while an equation
 * without a matrix becomes the main equation; items that are not equations are ignored.
 */
using System.Collections.Generic;
using Solver.Equations;
using Solver.Solver2.Explanations;
using Solver.Input;

namespace Solver.Linear_Algebra
{
    class EquationMatrixSysStr
    {
        private Dictionary<string, string> matrices = new Dictionary<string, string>();
        public ProblemInfo probInfo;

        private EquationStr mEquation;

        public EquationMatrixSysStr(string ins, ProblemInfo pInfo)
        {
            EquationSystemStr eqs = new EquationSystemStr(ins);
            probInfo = pInfo;
            foreach (EquationStr eq in eqs.getAllEq())
            {
                if (eq.isEquation && !eq.hasMatrix())
                {
                    // If several equations lack a matrix, the last one read is kept.
                    mEquation = eq;
                }
                else if (eq.isEquation && eq.hasMatrix())
                {
                    // Dictionary.Add throws ArgumentException when two matrix equations yield the
                    // same name.
                    matrices.Add(new MatrixEquationStr(eq.str, probInfo).MatrixName(), new MatrixEquationStr(eq.str, probInfo).Matrix());
                }
            }
        }

        public Dictionary<string, string> MatricesList()
        {
            return matrices;
        }

        public EquationStr Equation()
        {
            return mEquation;
        }
    }
}
