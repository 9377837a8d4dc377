/*
 * Produces step-by-step explanations for tangent expressions, each returned as a StepHolder of
 * rewritten expressions in the solver's markup with a reason for each step. A TanOper holds one
 * parsed tangent term and the problem settings. simplify sends an inverse-tangent term to inverse
 * and any other term to checkConstant. The formula methods (double, triple and half angle,
 * sum/difference) rewrite the term with the matching identity and pass sub-expressions back
 * through PolyOper for simplification. Only the string-taking constructor sets the parsed term, so
 * methods that read it need that constructor.
 */
using Solver.BasicMath;
using Solver.Core;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver.Input;
using Solver.Solver2.Explanations;
using System;
using System.Text.RegularExpressions;
using Variable = Solver2.Factors.Variable;

namespace Solver
{
  internal class TanOper
  {
    #region attributes
    /// <summary>
    /// Parsed tangent term, which gives the argument, power and leading coefficient. It is set only
    /// by the string constructor and read by simplify, halfAngle(), inverse(), checkConstant and
    /// sumDiff.
    /// </summary>
    private readonly TrigTermStr cTrigTxt;
    private readonly ProblemInfo probInfo;
    #endregion

    #region constructors
    /// <summary>
    /// Leaves cTrigTxt null, so only doubleAngle, tripleAngle, halfAngle(string) and inverse(num,
    /// den) work on an instance made this way.
    /// </summary>
    public TanOper(ProblemInfo pInfo)
    {
      probInfo = pInfo;
    }

    public TanOper(string inStr, ProblemInfo pInfo)
    {
      cTrigTxt = new TrigTermStr(inStr);
      probInfo = pInfo;
    }

    #endregion

    #region solve functions

    /// <summary>
    /// If checkConstant finds a variable in the argument, it adds nothing, so the returned holder
    /// is empty.
    /// </summary>
    public StepHolder simplify()
    {
      var retHold = new StepHolder();
      if (cTrigTxt.isArcTan())
        retHold.merge(inverse());
      else
        retHold.merge(checkConstant());
      return retHold;
    }

    public StepHolder doubleAngle(string inside)
    {
      string term;
      var retStep = new StepHolder();
      // The inside string is concatenated verbatim between "@tan" and "&", so it must already
      // carry whatever delimiters the markup expects.
      term = "2@tan" + inside + "&/(1-@tan^+2^" + inside + "&)";
      retStep.add(term, "Simplify the expression using the double-angle formula which is #" + term + "#.");
      return retStep;
    }

    public StepHolder tripleAngle(string inside)
    {
      string term;
      var retStep = new StepHolder();
      // Encodes (3tan x - tan³x)/(1 - 3tan²x) in the same markup.
      term = "(3@tan" + inside + "&-@tan^+3^" + inside + "&)/(1-3@tan^+2^" + inside + "&)";
      retStep.add(term, "Simplify the expression using the triple-angle formula which is #" + term + "#.");
      return retStep;
    }

    public StepHolder halfAngle(string inside)
    {
      var retHold = new StepHolder();
      return retHold;
    }

    /// <summary>
    /// The argument is doubled and simplified so the identity can be written in terms of θ. For
    /// example, an inside of x/2 is sent to PolyOper as 2*(x/2).
    /// </summary>
    public StepHolder halfAngle()
    {
      var retHold = new StepHolder();
      var newInside = new CompoundExprStr(new PolyOper(2 + "*(" + cTrigTxt.inside + ")", probInfo)
          .simplify(false).last);
      string ret;
      var reason = "Use the half-angle identity for tangent to simplify the expression. The formula states that #tan(θ/2)=(@sin(θ)&)/(1+@cos(θ)&)#.";
      ret = "(@sin(" + newInside + ")&)/(1+@cos(" + newInside + ")&)";
      retHold.add(ret, reason);
      return retHold;
    }

    /// <summary>
    /// Adds a step only when the argument has no variable, or when its only non-constant part is
    /// INFINITY. Otherwise it returns an empty holder.
    /// </summary>
    public StepHolder inverse()
    {
      // arctan(a) = exact angle degrees, radians  
      var retStep = new StepHolder();
      var newInside = cTrigTxt.inside;
      string ans = null;
      if (!newInside.hasVariable())
      {
        if (!newInside.hasVariableNoConst)
        {
          // Math.Atan returns radians. float.Parse throws if the decimal string cannot be parsed.
          // checkStandardAngle may replace the decimal result with a standard angle.
          ans = new PiStr(Convert.ToString(Math.Atan(float.Parse(newInside.toDecimalStr())))).checkStandardAngle().str;
          retStep.add(ans, "Take the inverse tangent of #" + newInside.str + "# to get #" + ans + "#.");
        }
      }
      else if (newInside.hasInfinity & !new ExprStr(newInside.str.Replace("INFINITY", "")).hasVariable())
      { 
          ans = new PiStr(Convert.ToString(Math.Atan(float.Parse(newInside.toDecimalStr())))).checkStandardAngle().str;
          retStep.add(ans, "Take the inverse tangent of #" + newInside.str + "# to get #" + ans + "#.");
      }

      return retStep;
    }

    /// <summary>
    /// Evaluates arctan(num/den) and picks the quadrant from the separate signs of num and den,
    /// which the ratio alone loses. The empty statement after the if means any variable yields an
    /// empty holder.
    /// </summary>
    public StepHolder inverse(string num, string den)
    {
      // arctan(a/b) = exact angle degrees, radians  
      var retStep = new StepHolder();
      var exprNum = new ExprStr(num);
      var exprDen = new ExprStr(den);
      var whichQuad = "";
      string ans = null;

      if (exprNum.hasVariable() | exprDen.hasVariable()) ;
      else
      {
        var retInside = "((" + num + ")/(" + den + "))";
        var start = new PolyOper(retInside, probInfo).simplify(false).last;
        // The ratio is simplified first and then wrapped in "@ata(...)&", so PolyOper evaluates
        // the principal value on the reduced fraction.
        ans = new PolyOper("@ata(" + start + ")&", probInfo).simplify(false).last;

        // Both parts negative give a positive ratio whose principal value lies in the first
        // quadrant. So "+`" is appended and the answer is labelled third quadrant. A negative
        // denominator alone appends "-`" (second quadrant). A negative numerator alone keeps the
        // principal value (fourth quadrant).
        if (exprNum.isNegative & exprDen.isNegative)
        {
          whichQuad = "third";
          ans = ans + "+`";
        }
        else if (exprNum.isNegative)
        {
          whichQuad = "fourth";
        }
        else if (exprDen.isNegative)
        {
          whichQuad = "second";
          ans = ans + "-`";
        }
        else if (ans.IndexOf("binosvyD") >= 0)
        {
          ans = "`/2";
        }
        else
        {
          whichQuad = "first";
        }

        // An appended "+`" or "-`" makes a multi-term answer, which is combined by one more
        // simplify pass.
        if (new PolyStr(ans).numberOfTerms > 1)
          ans = new PolyOper(ans, probInfo).simplify(false).last;
        retStep.add(ans, "Since inverse tangent of #" + retInside + "# produces an angle in the " + whichQuad + " quadrant, the value of the angle is #" + ans + "#.");
      } //end else
      return retStep;
    }

    public StepHolder checkConstant()
    {
      var retStep = new StepHolder();
      // The "^+o^" and "°" markers are stripped so the argument parses as a plain number or a π
      // multiple.
      var newInside = new CompoundPolyStr(cTrigTxt.inside.str.Replace("^+o^", "").Replace("°", ""));
      string ans = null;
      if (!newInside.hasVariableNoConst && !newInside.hasImag())
      {
        // Arguments containing π go to ReferenceAngle as written. Other arguments are first
        // converted to a decimal string.
        var end = newInside.hasPI ? new ConversionOper(newInside.str, probInfo).ReferenceAngle().last : new ConversionOper(newInside.toDecimalStr(false, 0), probInfo).ReferenceAngle().last;

        // Any of these five spellings of a right-angle reference gives "Undefined", and
        // problemComplete stops further solving.
        if (end == @"`/2" | end == @"+`/2" | end == "90^o^" | end == "+90^o^" | end == "90°")
        {
          retStep.add("Undefined", "The value of the tangent function is undefined for #" + newInside.str + "#.");
          retStep.problemComplete = true;
        }
        else
        {
          double ang;
          // A decimal starting with 3.14 is treated as exact π. For example, tan(3.14) ≈ -0.0016,
          // while tan(Math.PI) ≈ -1.2e-16 rounds to 0 at 12 places. The positive pattern at the
          // else branch requires a leading "+" sign.
          if (newInside.isNegative)
            if (!Regex.Match(newInside.str, @"^-3\.14[0-9]*").Success)
              ang = Convert.ToDouble(newInside.toDecimalStr(false, 0));
            else
              ang = -Math.PI;
          else
          {
            if (!Regex.Match(newInside.str, @"^(?:\+)3\.14[0-9]*").Success)
              ang = Convert.ToDouble(newInside.toDecimalStr(false, 0));
            else
              ang = Math.PI;
          }

          // forceRadians overrides everything. Otherwise degrees are used when the argument is in
          // degrees or forceDegrees is set. For example, 45 becomes 0.785398…, and tan rounds to
          // 1.
          if (!probInfo.forceRadians && (new ConversionOper(cTrigTxt.inside.str, probInfo).InDegrees() || probInfo.forceDegrees))
            ans = new PiStr(Math.Round(Math.Tan(ang*Math.PI/180), 12).ToString()).checkStandardValues().str;
          else
            ans = new PiStr(Math.Round(Math.Tan(ang), 12).ToString()).checkStandardValues().str;
          // Keeps the bare tangent value for the reason text, before the power and coefficient are
          // applied.
          var tempAns = ans;
          if (cTrigTxt.power.isNotOne)
            ans = "(" + ans + ")^" + cTrigTxt.power.str + "^";
          // The leading coefficient is multiplied in after the power is applied, so 2tan²(x)
          // becomes 2*(t)^2. A bare "-" coefficient turns into "-1*" so the product can still be
          // parsed.
          if (!cTrigTxt.frontExpr.isOne())
            ans = (cTrigTxt.frontExpr.str + "*" + ans).Replace("-*", "-1*");
          retStep.add(ans, "Take the tangent of #" + cTrigTxt.inside.str + "# to get #" + tempAns + "#.");
          // The assembled product or power is simplified so the holder ends on the evaluated
          // value.
          retStep.merge(new PolyOper(ans, probInfo).simplify(false));
        }
      }

      return retStep;
    }


    /// <summary>
    ///     This function can be used with all the types of angles.
    ///     Additions and subtractions are treated the same.
    /// </summary>
    /// <returns>
    ///     The solution
    /// </returns>
    public StepHolder sumDiff()
    {
      // Splits the argument into the first sub-expression (id 0) and all remaining ones
      // concatenated into molder. count records how many sub-expressions went into molder.
      var retSteps = new StepHolder();
      CompoundExprStr firstExpr = null;
      CompoundExprStr molder = null;
      string newPoly = null;
      var process = new Solver.Solver2.Explanations.Explanation("");
      string a = null;
      string b = null;
      string sigWork = "";
      int count = 0;

      foreach (var thisE in cTrigTxt.inside.getExprAll())
        if (thisE.id == 0)
          firstExpr = new CompoundExprStr(thisE.str);
        else
        {
          sigWork += thisE.str;
          count++;
        }

      molder = new CompoundExprStr(sigWork);

      {
        var A = new Variable("A");
        var B = new Variable("B");

        // Exactly one negative side selects the difference formula. The positive side is placed
        // first and the negative side enters through its absolute value. Equal signs select the
        // sum formula.
        if (firstExpr.isNegative ^ molder.isNegative)
        {
          process = new Solver.Solver2.Explanations.Explanation("Use the difference formula for tangent to simplify the expression. The formula states that {0}.", new Solver.Solver2.Operators.BinaryOperators.Equality(new Tan(new Addition(A, B.Negate(), true), useRadians: false), new Fraction(new Addition(new Tan(A, useRadians: false), new Tan(B, useRadians: false).Negate(), true, false), new Addition(RationalNumber.One, new Multiplication(new Tan(A, useRadians: false), new Tan(B, useRadians: false), true, true), true))));

          if (molder.isNegative)
          {
            newPoly = "(@tan(" + firstExpr.str + ")&-@tan(" + molder.abs() + ")&)/(1+@tan(" + firstExpr.str + ")&@tan(" + molder.abs() + ")&)";
            retSteps.Add(new ProbStep { process, new Solver.Solver2.Explanations.Explanation("{0}", newPoly) });
            a = "@tan(" + firstExpr.str + ")&";
            b = "@tan(" + molder.abs() + ")&";
          }
          else
          {
            newPoly = "(@tan(" + molder.str + ")&-@tan(" + firstExpr.abs() + ")&)/(1+@tan(" + molder.str + ")&@tan(" + firstExpr.abs() + ")&)";
            retSteps.Add(new ProbStep { process, new Solver.Solver2.Explanations.Explanation("{0}", newPoly) });
            a = "@tan(" + firstExpr.abs() + ")&";
            b = "@tan(" + molder.str + ")&";
          }
        }
        else
        {
          a = "@tan(" + firstExpr.str + ")&";
          b = "@tan(" + molder.str + ")&";
          process = new Solver.Solver2.Explanations.Explanation("Use the sum formula for tangent to simplify the expression. The formula states that {0}.", new Solver.Solver2.Operators.BinaryOperators.Equality(new Tan(new Addition(A, B, true), useRadians: false), new Fraction(new Addition(new Tan(A, useRadians: false), new Tan(B, useRadians: false), true), new Addition(RationalNumber.One, new Multiplication(new Tan(A, useRadians: false), new Tan(B, useRadians: false), true, true).Negate(), true))));

          newPoly = "(@tan(" + firstExpr.str + ")&+@tan(" + molder.str + ")&)/(1-@tan(" + firstExpr.str + ")&@tan(" + molder.str + ")&)";
          retSteps.Add(new ProbStep { process, new Solver.Solver2.Explanations.Explanation("{0}", newPoly) });
        }

        // The unsimplified texts of a and b are kept so the Replace calls below can find them in
        // newPoly.
        var mString = b;
        var aTxt = a;
        var first = new PolyOper(a, probInfo).simplify(false);
        var last = new PolyOper(b, probInfo).simplify(false);
        // startPoly labels each sub-derivation as "tan(…)=" and is cleared afterwards so later
        // steps are not prefixed.
        retSteps.startPoly = a + "=";
        retSteps.merge(first);
        retSteps.startPoly = b + "=";
        retSteps.merge(last);
        retSteps.startPoly = "";
        // An empty last means simplification produced no result, so the original tangent text is
        // kept.
        if (first.last != "")
          a = first.last;
        if (last.last != "")
          b = last.last;

        newPoly = newPoly.Replace(aTxt, "(" + a + ")");
        newPoly = newPoly.Replace(mString, "(" + b + ")");

        // Guarantees the substituted formula is wrapped in parentheses.
        if (newPoly[0].ToString() == "(")
          retSteps.add(newPoly, "Replace the known values in the formula.");
        else
          retSteps.add("(" + newPoly + ")", "Replace the known values in the formula.");

        // With more than one sub-expression in molder, b's argument is itself a sum. It is
        // expanded recursively through TrigPolyOper.sumDiff, simplified, and then substituted into
        // newPoly.
        if (count > 1)
        {
          var injectTrig = new TrigPolyOper(mString, probInfo);
          var mSteps = injectTrig.sumDiff();
          mSteps.merge(new PolyOper(mSteps.last, probInfo, false, false, false, false, true, false, false, false, false, false, false, false, false).simplify(false));
          retSteps.startPoly = mString + "=";
          retSteps.endPoly = "";
          retSteps.merge(mSteps);
          newPoly = newPoly.Replace(mString, mSteps.last);
          if (newPoly[0].ToString() == "(")
            retSteps.add(newPoly, "Replace the known values in the formula.");
          else
            retSteps.add("(" + newPoly + ")", "Replace the known values in the formula.");
        }
        return retSteps;
      }
    }

    #endregion
  }
}
