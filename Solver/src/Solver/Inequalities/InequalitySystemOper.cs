using Solver.Equations;
using Solver.Input;
using Solver.Solver2.Explanations;

namespace Solver.Inequalities {
  /// <summary>
  /// Modifies the inequalities holder to solve system for interval notation, graphing, etc...
  /// </summary>
  class InequalitySystemOper {
    private readonly InequalitySystemStr _cSystemTxt;

    public InequalitySystemOper(string inTxt) {
      _cSystemTxt = new InequalitySystemStr(inTxt);
    }

    /// <summary>
    /// Builds only the graph input: all inequalities joined by "_" with every "u" replaced by "x".
    /// </summary>
    public StepHolder Graph() {
      var result = new StepHolder();

      //join all inequalities into one graph input string
      string fix = "";
      foreach (string a in _cSystemTxt.getAllIneq()) {
        fix += a + "_";
      }
      fix = fix.TrimEnd('_').Replace("u", "x");

      result.graphInput = fix;
      return result;
    }

    /// <summary>
    /// Solves each inequality for one variable and collects the results into a single "Graph the
    /// solutions." step. That step is added after all the per-inequality solve steps.
    /// </summary>
    public StepHolder Solve() {
      var result = new StepHolder();

      //join all inequalities into one graph input string
      string fix = "";

      var step = new ProbStep();
      step.Add(new Explanation("Graph the solutions."));

      foreach (string ineq in _cSystemTxt.getAllIneq()) {
        fix += ineq + "_";

        var eq = new EquationStr(ineq);
        // Prefers y whenever it appears, so each result is in a y-form ready for graphing.
        // Otherwise the first non-constant variable is used.
        string pick = eq.getVarNoConstants(0);
        if (eq.hasVariable("y")) {
          // default to Solving a formula for y should pick y
          pick = "y";
        }

        var soln = new EquationOper(ineq, new ProblemInfo(), pick).Solve();
        step.Add(new Explanation("{0}", soln.lastOrOriginal(ineq)));
        result.merge(soln, "Solve #" + ineq + "# for #" + pick + "#.");
      }

      result.Add(step);
      result.graphInput = fix.TrimEnd('_').Replace("u", "x");
      return result;
    }
  }
}
