using System;
using System.Collections.Generic;
using Solver.Equations;
using Solver.Solver2.Explanations;
using Solver.Input;

namespace Solver.Linear_Algebra
{
    /// <summary>
    /// Solves an equation over named matrices by pasting each matrix's text in place of its name
    /// and solving the result.
    /// </summary>
    class EquationMatrixSysOper
    {
        private EquationMatrixSysStr _eqMatricesStr;
        private Dictionary<string, string> _matrices;
        private EquationStr _equation;
        private readonly ProblemInfo probInfo = new ProblemInfo();

        public EquationMatrixSysOper(string ins, ProblemInfo pInfo)
        {
            _eqMatricesStr = new EquationMatrixSysStr(ins, pInfo);
            probInfo = pInfo;
            _matrices = _eqMatricesStr.MatricesList();
            _equation = _eqMatricesStr.Equation();
        }

        public StepHolder Solve()
        {
            StepHolder sh = new StepHolder();
            string eqMainStr = _equation.str;
            foreach (string key in _matrices.Keys)
            {
                // Names are replaced as plain text wherever they occur, in the dictionary's
                // enumeration order. The leading '+' is trimmed from the matrix text first.
                eqMainStr = eqMainStr.Replace(key, _matrices[key].TrimStart('+'));
            }
            sh.merge(new MatrixEquationOper(eqMainStr, probInfo).solveMatrix());
            return sh;
        }
    }
}
