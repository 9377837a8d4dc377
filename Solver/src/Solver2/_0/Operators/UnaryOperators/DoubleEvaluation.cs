using System;
using System.Globalization;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

namespace Solver2._0.Operators.UnaryOperators
{
  /// <summary>
  /// Takes the double evaluation of an expression/function.
  /// That is, if we have F(x) = x^2+2, then our double evaluation of F(x) over x from y_1 to y_2 is:
  /// (y_2^2+2) - (y_1^2+2)
  /// Note that usually, the integral will be taken after the double evaluation function (or may also be embedded.)
  /// So the object to evaluate may take an expression with a constant of integration (e.g. x^2+2+CoI) and result
  /// in an expression with a constant of integration (e.g. (y_2^2+2+CoI) - (y_1^2+2+CoI). Note that we could possibly
  /// simplify this function to remove the CoI, but this would not be standard for double integration.
  /// </summary>
  class DoubleEvaluation : UnaryOperation
  {
    internal readonly Variable WithRespectTo;
    internal readonly Node LowerLimit;
    internal readonly Node UpperLimit;

    /// <summary>
    /// The bounds and variable are shared with the copy, not rebuilt.
    /// </summary>
    internal override UnaryOperation CopyAndReplaceArg(Node newArg)
    {
      return new DoubleEvaluation(newArg, this.WithRespectTo, this.LowerLimit, this.UpperLimit);
    }

    /// <summary>
    /// Initializer
    /// </summary>
    /// <param name="arg">The argument on which this operator is a body of double evaluations</param>
    internal DoubleEvaluation(Node arg, Variable withRespectTo, Node lowerLimit = null, Node upperLimit = null, Node stepParent = null, Explanation explanation = null)
      : base(arg, stepParent, explanation)
    {
      this.WithRespectTo = withRespectTo;
      this.LowerLimit = lowerLimit;
      this.UpperLimit = upperLimit;
    }

    internal override System.Collections.Generic.IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
    {
      return MatchArgAndParts(source, mo, x => ((DoubleEvaluation)x).WithRespectTo, x => ((DoubleEvaluation)x).LowerLimit, x => ((DoubleEvaluation)x).UpperLimit);
    }

    internal override Node Clone()
    {
      // Unlike CopyAndReplaceArg, the clone keeps this node as step parent and carries over its
      // explanation.
      return new DoubleEvaluation(this.Arg, this.WithRespectTo, this.LowerLimit, this.UpperLimit, this, this.Explanation);
    }

    /// <summary>
    /// Assumes both limits are set; the constructor defaults them to null, and every renderer below
    /// also reads them.
    /// </summary>
    internal Addition SubstituteIn()
    {
      // Every occurrence of WithRespectTo in Arg is replaced by the upper bound; the lower-bound
      // copy below is built the same way and then negated, giving F(b) + (-F(a)) = F(b) - F(a).
      var sub = this.Arg.ApplyCompletelyWhen<Variable>(x => this.UpperLimit, x => x.Equals(this.WithRespectTo));
      var dif = this.Arg.ApplyCompletelyWhen<Variable>(x => this.LowerLimit, x => x.Equals(this.WithRespectTo)).Negate();
      // The left operand is parenthesized and the step is recorded as one explained step, with
      // this node as its source, rather than separate substitutions.
      return (Addition)new Addition(sub, dif).SetLeftChildParen(true).SkipIntermediateSteps(this, new Explanation("Evaluate {0} at {1} and at {2}.", this.Arg, this.UpperLimit, this.LowerLimit));

    }

    /// <summary>
    /// Returns this object as a string
    /// </summary>
    /// <returns>string</returns>
    public override string ToString()
    {
      var part = "]_{" + this.LowerLimit + "}^{" + this.UpperLimit + "}";
      return this.Arg + part;
    }

    public override string ToAsciiMath()
    {
      var part = "]_(" + this.LowerLimit.ToAsciiMath() + ")^(" + this.UpperLimit.ToAsciiMath() + ")";
      return this.Arg.ToAsciiMath() + part;

    }

    public override string ToSeoText(SeoTextOptions options)
    {
      return this.Arg.ToSeoText(options) + " from " + this.LowerLimit.ToSeoText(options) + " to " + this.UpperLimit.ToSeoText(options);
    }

    internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
    {
      var limits = "<msubsup> <mo>]</mo>" + this.LowerLimit.ToMathML(ci, 0) + this.UpperLimit.ToMathML(ci, 0) + " </msubsup>";
      return "<mrow>"
        + this.Arg.ToMathML(ci, 0)
        + limits
        + "</mrow>";
    }

    public override string ToSolverFormatUndecorated()
    {
      // Field order is lower, upper, body, variable; this differs from the display formats, which
      // put the body first.
      return "+<A>bar," + this.LowerLimit.ToSolverFormat() + "," + this.UpperLimit.ToSolverFormat() + "," +
              this.Arg.ToSolverFormat() + "," + Node.RemoveLeadingPlus(this.WithRespectTo.ToSolverFormat()) + "<a>";
    }
    public override string ToLatex()
    {
      // Unlike the other formats, the bounds here use plain ToString output rather than LaTeX.
      var part = "\\Biggr]_{" + this.LowerLimit + "}^{" + this.UpperLimit + "}";
      return this.Arg.ToLatex() + part;
    }
  }
}
