/*
 * Evaluates and rewrites sine terms in the solver's text notation, recording each move as an
 * explained step in a StepHolder. simplify sends inverse terms to inverse. For other terms it
 * first applies the opposite-angle identity, which replaces the stored term, and then evaluates
 * constant arguments in checkConstant. doubleAngle, tripleAngle and halfAngle(string) splice a
 * given argument into a fixed template, while halfAngle() and sumDiff build their steps from the
 * stored term. sumDiff writes its formula explanation with Solver2 expression objects instead of
 * plain text.
 */
using System;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.BasicMath;
using Solver.Input;
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;

namespace Solver
{
    class SinOper
    {
        /// <summary>
        /// Not readonly because oppAngle replaces it with the rewritten term, so later calls in
        /// simplify work on the positive-angle form.
        /// </summary>
        private TrigTermStr cTrigTxt;
        private readonly ProblemInfo probInfo;

        public SinOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }
        public SinOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
        }
        public StepHolder simplify()
        {
            var ph = new StepHolder();

            if (cTrigTxt.isArcSin())
                ph.merge(inverse());
            else
            {
                // oppAngle must run first, because the FactorStr test and checkConstant below read
                // the term it may have replaced.
                if (cTrigTxt.inside.hasVariable())
                    ph.merge(oppAngle());
                if (new FactorStr(cTrigTxt.str).isTrigFactor())
                    ph.merge(checkConstant());
            }
            return ph;
        }
        public StepHolder oppAngle()
        {
            var ph = new StepHolder();
            // Applies only to a single negative term raised to power one. For example, sin(-x)
            // becomes -@sin(x)&, and a coefficient c gives -(c@sin(x)&).
            if (cTrigTxt.inside.numberOfTerms == 1 && cTrigTxt.inside.getExpr(0).isNegative == true && cTrigTxt.power.isOne())
            {
                string outputStr = "";
                string powerStr = "";
                if (cTrigTxt.power.isNotOne)
                    powerStr = "^" + cTrigTxt.power.str + "^";
                else
                    powerStr = "";
                if (cTrigTxt.frontExpr.isOne())
                    outputStr = "-@sin" + powerStr + "(" + cTrigTxt.inside.getExpr(0).abs() + ")&";
                else
                    outputStr = "-(" + cTrigTxt.numerator.frontTerm.str + "@sin" + powerStr + "(" + cTrigTxt.inside.getExpr(0).abs() + ")&)";
                ph.add(outputStr, "Use the opposite angle identity #sin(-x)=-sin(x)#, to simplify the expression.");
                cTrigTxt = new TrigTermStr(ph.last);
            }
            return ph;
        }
        public StepHolder doubleAngle(string inside)
        {
            string outputStr = "";
            var ph = new StepHolder();
            // inside is spliced in directly, so the caller supplies the brackets. For example, (x)
            // gives 2@sin(x)&@cos(x)&.
            outputStr = "2@sin" + inside + "&@cos" + inside + "&";
            ph.add(outputStr, "Simplify the expression using the double-angle formula which is #" + outputStr + "#.");
            return ph;
        }
        public StepHolder tripleAngle(string inside)
        {
            string outputStr = "";
            var ph = new StepHolder();
            outputStr = "3@sin" + inside + "&-4@sin^+3^" + inside + "&";
            ph.add(outputStr, "Simplify the expression using the triple angle formula which is #" + outputStr + "#.");
            return ph;
        }
        public StepHolder halfAngle(string inside)
        {
            var ph = new StepHolder();
            string outputStr = "";
            outputStr = "\\~((1-@cos(" + inside + ")&)/2)~";
            ph.add(outputStr, "Simplify the expression using the half angle formula.");
            return ph;
        }
        public StepHolder halfAngle()
        {
            var ph = new StepHolder();
            // The identity is written in terms of theta, so the stored argument is doubled: an
            // argument of x/2 becomes 2*(x/2), which PolyOper then simplifies.
            var formula = new CompoundExprStr(new PolyOper(2 + "*(" + cTrigTxt.inside + ")", probInfo).simplify(false).last);
            var explain = "Use the half-angle identity for sine to simplify the expression. The formula states that #sin(θ/2)=~;2;((1-@cos(θ)&)/2)~#.";
            var output = "~;2;((1-@cos(" + formula + ")&)/2)~";
            ph.add(output, explain);
            return ph;
        }
        public StepHolder inverse()
        {
            var ph = new StepHolder();
            CompoundPolyStr inv = cTrigTxt.inside;
            string output = "";
            string temp = "";
            if (!inv.hasVariable())
            {
                temp = inv.toDecimalStr();
                // Arcsine exists only on [-1, 1]. An input of 0.5 gives asin(0.5), about 0.524,
                // while 2 ends the problem as undefined.
                if (float.Parse(temp) >= -1 & float.Parse(temp) <= 1)
                {
                    output = new PiStr(Convert.ToString(Math.Asin(float.Parse(temp)))).checkStandardAngle().str;

                    ph.add(output, "Take the inverse sine of #" + inv.str + "# to get #" + output + "#.");
                }
                else
                {
                    ph.add("Undefined", "The value of the sine function is only defined over the interval #[-1,1]#.");
                    ph.problemComplete = true;
                }
            }

            return ph;
        }
        public StepHolder checkConstant()
        {
            var ph = new StepHolder();
            var sin = new CompoundPolyStr(cTrigTxt.inside.str.Replace("^+o^", "").Replace("°", ""));
            bool rad = false;
            var output = "";

            // Sine is defined for every real angle, so there is no undefined branch here. Only
            // variables or imaginary parts skip evaluation and leave the holder empty.
            if (!sin.hasVariableNoConst & !sin.hasImag())
            {
                double test2;

                if (sin.isNegative)
                    test2 = Regex.Match(sin.str, @"^-3\.14[0-9]*").Success ? -Math.PI : Convert.ToDouble(sin.toDecimalStr(false, 0));
                else
                    test2 = Regex.Match(sin.str, @"^(?:\+)3\.14[0-9]*").Success ? Math.PI : Convert.ToDouble(sin.toDecimalStr(false, 0));

                // forceRadians wins. Otherwise degrees apply when the original argument text is in
                // degrees or forceDegrees is set, and the angle is scaled by pi/180.
                if (!probInfo.forceRadians)
                    if (new ConversionOper(cTrigTxt.inside.str, probInfo).InDegrees() || probInfo.forceDegrees)
                        output = new PiStr(Math.Round(Math.Sin(test2 * Math.PI / 180), 12).ToString()).checkStandardValues().str;
                    else
                        rad = true;
                else
                    rad = true;

                if (rad)
                    output = new PiStr(Math.Round(Math.Sin(test2), 12).ToString()).checkStandardValues().str;

                if (cTrigTxt.power.isNotOne)
                    output = "(" + output + ")^" + cTrigTxt.power.str + "^";

                if (!cTrigTxt.frontExpr.isOne())
                    output = (cTrigTxt.frontExpr.str + "*" + output).Replace("-*", "-1*");

                // Taken after the power and coefficient are applied, so the explanation shows the
                // whole evaluated expression.
                string oldOutput = output;

                ph.add(output, "Take the sine of #" + cTrigTxt.inside.str + "# to get #" + oldOutput + "#.");

                ph.merge(new PolyOper(output, probInfo).simplify(false));
            }

            return ph;
        }
        public StepHolder sumDiff()
        {
            var ph = new StepHolder();
            CompoundExprStr temp1 = null;
            CompoundExprStr temp2 = null;
            var outputStr = "";
            var explanation = new Explanation("");

            temp1 = cTrigTxt.inside.getExpr(0);

            // A single-term argument has no sum to split, so the holder is returned empty.
            if (cTrigTxt.inside.numberOfTerms > 1)
            {
                var tmpStr = "";

                // Every term whose id is not 0 is concatenated into the second operand, while the
                // first operand is getExpr(0).
                foreach (CompoundExprStr coStr in cTrigTxt.inside.getExprAll())
                    if (coStr.id != 0)
                        tmpStr += coStr.str;

                temp2 = new CompoundExprStr(tmpStr);

                var arg0 = new Variable("A");
                var arg1 = new Variable("B");

                // Exactly one negative operand means a difference, and the positive operand is
                // placed first. For -x+y, temp1 is -x, so the else branch below expands sin(y -
                // x).
                if (temp1.isNegative ^ temp2.isNegative)
                {
                    explanation = new Explanation("Use the difference formula for sine to simplify the expression. The formula states that {0}.",
                        new Equality(new Sin(new Addition(arg0, arg1.Negate())), new Addition(new Multiplication(new Sin(arg0), new Cos(arg1)), new Multiplication(new Cos(arg0), new Sin(arg1)).Negate())));
                    if (temp2.isNegative)
                        outputStr = "@sin(" + temp1.str + ")&@cos(" + temp2.abs() + ")&-@cos(" + temp1.str + ")&@sin(" + temp2.abs() + ")&";
                    else
                        outputStr = "@sin(" + temp2.str + ")&@cos(" + temp1.abs() + ")&-@cos(" + temp2.str + ")&@sin(" + temp1.abs() + ")&";
                }
                else
                {
                    // Both operands have the same sign, so the sum formula is used with the
                    // operands in their written order.
                    explanation = new Explanation("Use the sum formula for sine to simplify the expression. The formula states that {0}.",
                        new Equality(new Sin(new Addition(arg0, arg1)), new Addition(new Multiplication(new Sin(arg0), new Cos(arg1)), new Multiplication(new Cos(arg0), new Sin(arg1)))));
                    outputStr = "@sin(" + temp1.str + ")&@cos(" + temp2.abs() + ")&+@cos(" + temp1.str + ")&@sin(" + temp2.str + ")&";
                }

                // A single step carries both the formula explanation and the expanded text, the
                // latter as a second explanation.
                ph.Add(new ProbStep {explanation, new Explanation("{0}", outputStr)});
            }
            return ph;
        }
    }
}
