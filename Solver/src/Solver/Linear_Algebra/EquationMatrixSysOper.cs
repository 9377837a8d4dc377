/*
 * Substitutes each matrix definition into the one equation without a matrix, then hands the
 * rewritten text to MatrixEquationOper and returns its steps. The constructor gets the
 * name-to-matrix dictionary and that equation from EquationMatrixSysStr; Solve rewrites the
 * equation text and merges the solver's steps into a new StepHolder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Equations;
using Solver.Solver2.Explanations;
using Solver.Input;

namespace Solver.Linear_Algebra
{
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
            // With no matrices the alternation pattern would be empty, so the replacement is
            // skipped and the equation text goes to the solver unchanged.
            if (_matrices.Count > 0)
            {
                // Names are replaced in a single pass, longest name first, so inserted text is not rescanned.
                // The leading '+' is trimmed from the matrix text first.
                string pattern = string.Join("|", _matrices.Keys.OrderByDescending(k => k.Length).Select(Regex.Escape));
                eqMainStr = Regex.Replace(eqMainStr, pattern, m => _matrices[m.Value].TrimStart('+'));
            }
            sh.merge(new MatrixEquationOper(eqMainStr, probInfo).solveMatrix());
            return sh;
        }
    }
}
