/*
 * Converts percentages, repeating decimals and terminating decimals into reduced fractions, and
 * fractions or percentages into decimals, recording each step with an explanation. The constructor
 * strips "%" and remembers that it was there. `_expr` is rebound after each stage so the next
 * stage reads the newest step. `ConvertToFraction` chooses one route by checking, in order, for a
 * percent sign, a repeating-decimal marker, or a decimal in the numerator; the repeating route may
 * call itself on new instances for the non-repeating part. Every route ends with a "Reduce the
 * fraction" simplification.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Calculus;
using Solver.Core;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver2.Parser;

namespace Solver.BasicMath
{
    internal class PercentOper : IOperations
    {
        /// <summary>
        /// Set once in the constructor; it makes `ConvertToFraction` take the percent route and
        /// changes the `ConvertToDecimal` explanation.
        /// </summary>
        private readonly bool _hasPercent;
        private readonly ProblemInfo _probInfo;
        /// <summary>
        /// Replaced by `BasicSimplify` and `ConvertToFraction` as steps are produced, so its value
        /// depends on which methods have run.
        /// </summary>
        private CompoundExprStr _expr;

        public PercentOper(string ins, ProblemInfo pInfo)
        {
            _probInfo = pInfo;
            if (ins.Contains("%"))
            {
                _hasPercent = true;
                _expr = new CompoundExprStr(ins.Replace("%", ""));
            }
            else
                _expr = new CompoundExprStr(ins);
        }

        public StepHolder simplify()
        {
            return ConvertToFraction(false);
        }

        StepHolder IOperations.Simplify()
        {
            return simplify();
        }

        public StepHolder simplifyForLimit(string var)
        {
            return new StepHolder();
        }

        StepHolder IOperations.SimplifyForLimit(string var)
        {
            return simplifyForLimit(var);
        }

        public StepHolder BasicSimplify()
        {
            var stepHolder = new StepHolder();
            // Only compound values, fractions and mixed numbers are pre-simplified; a plain number
            // such as "25" passes through with no steps.
            if ((_expr.IsCompound || _expr.IsFraction || _expr.hasMixedNumber()))
            {
                if (_expr.hasMixedNumber())
                {
                    // Mixed numbers are displayed as "(...)%" so the percent applies to the whole
                    // value; other inputs only get "%" appended for display.
                    stepHolder.startPoly = "(";
                    stepHolder.endPoly = ")%";
                }
                else
                {
                    stepHolder.endPoly = "%";
                }
                stepHolder.merge(new PolyOper(_expr.str, _probInfo).simplify(false));
            }
            if (stepHolder.last != "")
                _expr = new CompoundExprStr(stepHolder.last);
            return stepHolder;
        }

        public StepHolder checkConvergent(string var, string start, string lim)
        {
            return new StepHolder();
        }

        StepHolder IOperations.CheckConvergent(string var, string start, string lim)
        {
            return checkConvergent(var, start, lim);
        }

        public StepHolder ConvertToFraction(bool noEndLine)
        {
            var stepHolder = new StepHolder();
            var percentFraction = "";
            var wholePart = "";
            var expr = "";
            var denominator = "";
            var zeros = "";
            var wholePartIsZero = false;
            // Captured before `BasicSimplify` can rebind `_expr` to its simplified form.
            var isMixedNumber = _expr.IsMixedNumber();
            if (_hasPercent)
            {
                stepHolder.merge(BasicSimplify());
                // Mixed numbers and fractions get parentheses so "/100" divides the whole value,
                // e.g. (2 1/2)/100 rather than 2 1/2/100.
                percentFraction = isMixedNumber || _expr.IsFraction ? ("(" + _expr.str.Replace("%", "") + ")/100") : (_expr.str.Replace("%", "") + "/100");
                var probStep = new ProbStep();
                probStep.Add(new Explanation("Convert the percentage to a fraction by placing the expression over {0}.  Percentage means 'out of {0}'.", 100));
                probStep.Add(new Explanation("{0}", percentFraction));
                stepHolder.Add(probStep);
                // Rebinding to the "/100" fraction lets the decimal check see the numerator. For
                // example, "12.5/100" has a decimal numerator and is passed on to
                // `RemoveDecimalFromFraction`.
                _expr = new CompoundExprStr(stepHolder.last);
                if (_expr.numerator.hasDecimal())
                {
                    stepHolder.merge(RemoveDecimalFromFraction());
                    percentFraction = stepHolder.last;
                }
            }
            else if (_expr.str.Contains("<+U>+over"))
            {
                // The text before the marker is the non-repeating prefix and the text after it is
                // the repeating digits. For example, ".<+U>+over,27<+u>" splits into "." and "27",
                // with the closing tag removed on the next line.
                var repeatParts = Regex.Split(_expr.replaceFrontPlus(), "\\<\\+U\\>\\+over,");
                var input = repeatParts[1].Replace("<+u>", "");
                // One 9 per repeating digit, counted before leading zeros are trimmed, so
                // repeating "05" gives "5/99".
                for (var i = 1; i <= input.Length; i++)
                    denominator = denominator + "9";
                input = input.TrimStart("0".ToCharArray());
                // Covers repetition starting right after the point, such as prefix "." with digits
                // "3", which gives "3/9".
                if ((repeatParts[0] == ".") | (repeatParts[0] == "0."))
                {
                    stepHolder.add(input + "/" + denominator,
                        "To convert a repeating decimal to a fraction, place the repeating portion over an equivalent number of significant digits of repeating #9#s.");
                    stepHolder.merge(new PolyOper(stepHolder.last, _probInfo).simplify(false));
                }
                else if (repeatParts[0].TrimEnd("0".ToCharArray()).TrimStart(new char[0]) == ".")
                {
                    var prefixParts = repeatParts[0].Split(".".ToCharArray());
                    if (prefixParts[1].Length > 0)
                    {
                        for (var i = 1; i <= prefixParts[1].Length; i++)
                            denominator = denominator + "0";
                    }
                    stepHolder.add(input + "/" + denominator,
                        "To convert a repeating decimal to a fraction, place the repeating portion over an equivalent number of significant digits of repeating #9#s.");
                    stepHolder.merge(new PolyOper(stepHolder.last, _probInfo).simplify(false));
                }
                else
                {
                    // The prefix has non-zero digits. For example, ".25" with repeating "3"
                    // becomes the non-repeating ".25" plus the repeating ".00<+U>+over,3<+u>",
                    // which takes the zero-prefix route above when converted.
                    var prefixParts = repeatParts[0].Split(".".ToCharArray());
                    var nonRepeating = repeatParts[0].TrimEnd(".".ToCharArray());
                    var repeating = ".";
                    if (prefixParts[1].Length > 0)
                    {
                        for (var i = 1; i <= prefixParts[1].Length; i++)
                            repeating = repeating + "0";
                    }
                    repeating = repeating + "<+U>+over," + input + "<+u>";
                    // The split step is shown only when the non-repeating part is non-zero. A
                    // prefix like "0.0" skips straight to converting the shifted repeating part.
                    if (System.Math.Abs(double.Parse(nonRepeating)) > 1E-07)
                    {
                        var probStep = new ProbStep();
                        probStep.Add(new Explanation("Split the decimal into a repeating and non-repeating portion."));
                        probStep.Add(new Explanation("{0}", nonRepeating + "+" + repeating));
                        stepHolder.Add(probStep);
                        // The repeating part stays visible after the non-repeating part while that
                        // part is converted. Then the converted non-repeating result is kept in
                        // front while the repeating part is converted, and finally the sum is
                        // simplified.
                        stepHolder.endPoly = "+" + repeating;
                        var nonRepeatingSteps = new StepHolder();
                        // The new instance sees no "%" and no marker, so it takes the
                        // plain-decimal route.
                        nonRepeatingSteps.merge(new PercentOper(nonRepeating, _probInfo).ConvertToFraction());
                        stepHolder.merge(nonRepeatingSteps);
                        stepHolder.endPoly = "";
                        stepHolder.startPoly = nonRepeatingSteps.last + "+";
                    }
                    stepHolder.merge(new PercentOper(repeating, _probInfo).ConvertToFraction());
                    stepHolder.startPoly = "";
                    stepHolder.merge(new PolyOper(stepHolder.last, _probInfo).simplify(false));
                }
            }
            else if (_expr.numerator.hasDecimal())
            {
                wholePart = new ExprStr(_expr.str).getWholeNumberPortion;
                // A missing or zero whole part uses the power-of-ten route; otherwise the number
                // is handed to `MixedNumber`.
                if (new ExprStr(new ExprStr(wholePart).removeFrontOper()).isZero() || (new ExprStr(wholePart).removeFrontOper() == ""))
                    wholePartIsZero = true;
                if (wholePartIsZero)
                {
                    var signedDecimal = (_expr.str.StartsWith("-") ? "-" : "+") + "0." +
                               new ExprStr(_expr.str).getDecimalPortion;
                    // Counts the digits after the point. For "0.25": the length is 2, `powerOfTen`
                    // is "10^2^", `expr` is "+25/100", and `zeros` becomes "100" for the
                    // explanation.
                    var length = _expr.str.Split(".".ToCharArray())[1].Length;
                    for (var i = 1; i <= length; i++)
                        zeros = zeros + "0";
                    var powerOfTen = "10^" + length + "^";
                    expr = (signedDecimal.StartsWith("-") ? "-" : "+") + new ExprStr(signedDecimal).replaceFrontPlus().Split(".".ToCharArray())[1].TrimStart("0".ToCharArray()) +
                           "/1" + zeros;
                    zeros = "1" + zeros;
                    // The two branches differ only in singular or plural wording.
                    if (length == 1)
                    {
                        var probStep = new ProbStep();
                        probStep.Add(new Explanation(
                            "Convert the decimal number to a fraction by placing the decimal number over a power of ten.  Since there is {0} number to the right of the decimal point, place the decimal number over {1} ({2}).",
                            SolverParser.MakeNode(System.Convert.ToString(length)), SolverParser.MakeNode(powerOfTen), SolverParser.MakeNode(zeros)));
                        probStep.Add(new Explanation("{0}", SolverParser.MakeNode(expr)));
                        stepHolder.Add(probStep);
                    }
                    else
                    {
                        var probStep = new ProbStep();
                        probStep.Add(new Explanation(
                            "Convert the decimal number to a fraction by placing the decimal number over a power of ten.  Since there are {0} number to the right of the decimal point, place the decimal number over {1} ({2}).",
                            SolverParser.MakeNode(System.Convert.ToString(length)), SolverParser.MakeNode(powerOfTen), SolverParser.MakeNode(zeros)));
                        probStep.Add(new Explanation("{0}", SolverParser.MakeNode(expr)));
                        stepHolder.Add(probStep);
                    }
                }
                else
                {
                    stepHolder.merge(new MixedNumber(_expr.str, _probInfo).ConvertToMixedNumber());
                }
            }
            // Every route ends here, reducing whatever the last step shows.
            stepHolder.merge(new PolyOper(stepHolder.last, _probInfo).simplify(false), "Reduce the fraction.");
            return stepHolder;
        }

        public StepHolder RemoveDecimalFromFraction()
        {
            var stepHolder = new StepHolder();
            var fraction = "";
            var zeros = "";
            // Scales by ten once per numerator digit after the point. For "12.5" over "100", the
            // length is 1 and the result is "125/1000".
            var length = _expr.numerator.str.Split(".".ToCharArray())[1].Length;

            for (var i = 1; i <= length; i++)
                zeros = zeros + "0";
            // A missing denominator is treated as 1, so "0.5" becomes "05/10" and then "5/10"
            // after the leading "+" and "0" are trimmed.
            var input = _expr.denominator.str == "" ? "1" : _expr.denominator.str;
            fraction = _expr.numerator.replaceFrontPlus().Split(".".ToCharArray())[0] +
                  _expr.numerator.replaceFrontPlus().Split(".".ToCharArray())[1] + "/" + input + zeros;
            fraction = fraction.TrimStart("+".ToCharArray());
            fraction = fraction.TrimStart("0".ToCharArray());
            var explanation = "";
            if (length == 1)
            {
                explanation = "Convert the decimal number to a fraction by shifting the decimal point in both the numerator and denominator. Since there is " +
                       length + " number to the right of the decimal point, move the decimal point " + length + " place to the right.";
            }
            else
            {
                explanation = "Convert the decimal number to a fraction by shifting the decimal point in both the numerator and denominator. Since there are " +
                       length + " numbers to the right of the decimal point, move the decimal point " + length + " places to the right.";
            }
            stepHolder.add(fraction, explanation);
            return stepHolder;
        }

        public StepHolder ConvertToFraction()
        {
            return ConvertToFraction(false);
        }

        public StepHolder ConvertToDecimal()
        {
            var stepHolder = new StepHolder();
            var explanation = "";
            // Non-fractions and percentages are first turned into a fraction, which the decimal
            // step then divides out.
            if (!_expr.IsFraction || _hasPercent)
                stepHolder.merge(ConvertToFraction(true));
            if (_expr.IsFraction)
                explanation = "Convert the fraction to a decimal by dividing the numerator by the denominator to approximate the decimal result.";
            // When the input had a percent, this explanation replaces the fraction one.
            if (_hasPercent)
                explanation = "Convert the percentage to a decimal by moving the decimal point two places to the left by dividing by #100#.";
            // The division is shown first and then simplified with `PolyOper` under its option
            // flags.
            stepHolder.add(_expr.toDecimalStr(), explanation);
            stepHolder.merge(new PolyOper(_expr.toDecimalStr(), _probInfo, false, false, false, false, true, false, false, false, true, false, false, false, false).simplify(false));
            return stepHolder;
        }

        public StepHolder derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return new StepHolder();
        }

        StepHolder IOperations.Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName)
        {
            return derivative(var, implicitIdent, usedName);
        }

        public StepHolder evaluateLimit(string lim, string var)
        {
            return new StepHolder();
        }

        StepHolder IOperations.EvaluateLimit(string lim, string var)
        {
            return evaluateLimit(lim, var);
        }

        public StepHolder factor()
        {
            return new StepHolder();
        }

        StepHolder IOperations.Factor()
        {
            return factor();
        }
    }
}
