/*
 * Solves linear programming problems held in a SystemMaxStr. minimize turns a minimization into a
 * maximization of a new variable equal to the negated objective, runs simplexMethod, and converts
 * the answer back to the original variable. simplexMethod adds one slack variable per inequality,
 * writes the constraints and the objective as equations, and passes them with a column of variable
 * names to LinearEquationSystemOper.SolveGauss. Both methods read and change the shared cSysMax,
 * so minimize replaces maxVariable and maxEquation before calling simplexMethod.
 */
#region

using System;
using System.Collections;
using Solver.Core;
using Solver.Equations;
using Solver.Equations.Systems;
using Solver.Input;
using Solver.Solver2.Explanations;

#endregion

namespace Solver
{
    internal class SystemMaxOper
    {
        private readonly SystemMaxStr cSysMax;
        /// <summary>
        /// A fresh ProblemInfo is passed to every solver call made here.
        /// </summary>
        private readonly ProblemInfo probInfo = new ProblemInfo();

        public SystemMaxOper(string intStr)
        {
            cSysMax = new SystemMaxStr(intStr);
        }

        public StepHolder minimize()
        {
            var ret = new StepHolder();
            string min_eq = null;
            string mn1;
            var k = 0;
            string old_var = cSysMax.maxVariable;
            do
            {
                // Picks the first lowercase letter from a that the system does not already use;
                // with a and b present, k reaches 2 and gives c.
                mn1 = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("a")) + k));
                k++;
            } while (cSysMax.hasVariable(mn1));

            cSysMax.maxVariable = mn1;
            min_eq = mn1 + "=-(" + cSysMax.maxEquation.RightSide.str + ")";
            // endPoly shows the new variable's definition and the constraints alongside the first
            // step. It is cleared again before the simplex steps are merged.
            ret.endPoly = "<N>" + mn1 + "=-" + old_var + "<n><N>" + cSysMax.constraints.str.Replace("<N>", "<n><N>").Replace("<n><n>", "<n>");
            ret.add(min_eq,
                "In order to convert a standard minimization problem to a maximization problem, multiply the variable #" + cSysMax.maxVariable + "# by #-1#.  This is true because minimizing a variable is the same as maximizing the opposite of the variable.");
            // The new objective is solved for the new variable so simplexMethod receives it in
            // that form.
            StepHolder lhs_tmp = new EquationOperCore(min_eq, probInfo, cSysMax.maxVariable).Solve();
            lhs_tmp.CreateMoreSteps("Solve the equation for #" + cSysMax.maxVariable + "#.");
            cSysMax.maxEquation = new EquationStr(lhs_tmp.last);
            ret.merge(lhs_tmp);
            ret.endPoly = "";

            ret.merge(simplexMethod());
            var rhs_tmp = new EquationStr(ret.last);
            // The final equations get the new variable replaced by the negated old variable, and
            // each is solved to recover the original objective.
            min_eq = rhs_tmp.Substitute(cSysMax.maxVariable, "-(" + old_var + ")", false);
            lhs_tmp = new EquationSystemOper(min_eq, probInfo).SolveEach();
            lhs_tmp.CreateMoreSteps("Replace #" + cSysMax.maxVariable + "# with #-" + old_var + "# and solve the equation for #" + old_var + "#.");
            ret.merge(lhs_tmp);
            return ret;
        }

        /// <summary>
        /// Builds the equation system for the simplex method and solves it by Gauss elimination.
        /// </summary>
        public StepHolder simplexMethod()
        {
            var ret = new StepHolder();
            var oe = 0;
            var ie = 0;
            var slack = "";
            var letter_hold = 0;
            ArrayList slack_val = new ArrayList();
            // The first pass only assigns slack names. It must skip exactly the same constraints
            // as the second pass so that slack_val[ie] lines up with each inequality.
            foreach (EquationStr ee in cSysMax.constraints.getAllEq())
            {
                // Constraints with at most one variable and a zero right side, such as x>=0, are
                // skipped here and by the negated test in the second pass.
                if (ee.varList().Count <= 1 & ee.RightSide.isZero()) continue;
                if (ee.IsInequality)
                {
                    string sme;
                    // Slack names count down from "Z". Candidates that clash with an existing
                    // variable are skipped, so slack_val holds one name per inequality and the
                    // second pass indexes it by ie.
                    do
                    {
                        sme = Convert.ToString(Convert.ToChar(Convert.ToInt32(Convert.ToChar("Z")) - letter_hold));
                        letter_hold++;
                    } while (cSysMax.hasVariable(sme));
                    slack_val.Add(sme);
                    ie++;
                }
                oe++;
            }
            //Problem
            ProbStep constraintProblem = new ProbStep();
            constraintProblem.Add(new Explanation("Introduce slack variables {0} and {1} to replace the inequalities with equations.",
                "u", "v"
                ));
            oe = 0;
            ie = 0;
            foreach (EquationStr e in cSysMax.constraints.getAllEq())
            {
                var cnst_str = "";
                if (e.varList().Count > 1 | !e.RightSide.isZero())
                {
                    cnst_str = cnst_str + e.LeftSide.str;
                    if (e.IsInequality)
                    {
                        // A less-than constraint gets +slack and any other inequality gets -slack;
                        // with slack Z, x+y<=4 becomes x+y+Z=4.
                        if (e.EqualType.IndexOf("<") >= 0)
                        {
                            cnst_str = cnst_str + "+" + Convert.ToString(slack_val[ie]);
                        }
                        else
                        {
                            cnst_str = cnst_str + "-" + Convert.ToString(slack_val[ie]);
                        }
                        ie++;
                    }
                    cnst_str = cnst_str + "=" + e.RightSide.str;
                    oe++;
                }
                if (cnst_str != "")
                {
                    constraintProblem.Add(
                        new Explanation("{0}",
                        cnst_str
                        )
                    );
                    slack = slack + (slack == "" ? cnst_str : "," + cnst_str);
                }
            }
            // The objective, rewritten as an equation equal to zero, is both shown and appended as
            // the last equation of the system.
            constraintProblem.Add(new Explanation("{0}",
                new EquationOperCore(cSysMax.maxEquation.str, probInfo, cSysMax.maxVariable, false).SetEqualToZero().last
                ));
            slack = slack + "," + new EquationOperCore(cSysMax.maxEquation.str, probInfo, cSysMax.maxVariable, false).SetEqualToZero().last;
            ret.Add(
                constraintProblem
            );
            // Holds one row per constraint variable, one for the objective variable and one per
            // slack, filled in that order. SolveGauss receives it together with slack_val and
            // maxVariable.
            var empty_rhs = new MatrixStr(cSysMax.constraints.uniqueVariables().Count + slack_val.Count + 1, 1);
            oe = 0;
            foreach (string s in cSysMax.constraints.uniqueVariables())
            {
                empty_rhs.set_element(oe, 0, new ExprStr(s));
                oe++;
            }
            empty_rhs.set_element(oe, 0, new ExprStr(cSysMax.maxVariable));
            oe++;
            foreach (string s in slack_val)
            {
                empty_rhs.set_element(oe, 0, new ExprStr(s));
                oe++;
            }
            ret.merge(new LinearEquationSystemOper(slack, probInfo).SolveGauss(false, false, false, slack_val,
                                                                               empty_rhs, cSysMax.maxVariable));
            return ret;
        }
    }
}
