/*
 * Simplifies a single cosine term held as a parsed TrigTermStr and records each rewrite as an
 * explained step in a StepHolder. simplify sends an inverse cosine to inverse; otherwise it
 * applies the opposite-angle identity when the argument has a variable, then tries to evaluate a
 * constant argument numerically. oppAngle replaces the shared parsed term, so checkConstant, which
 * runs after it, sees the rewritten argument. The remaining methods (double, triple and half
 * angle, sum and difference) each return one rewrite step for callers to use.
 */
using System;
using Solver.Core;
using Solver.Input;
using Solver.BasicMath;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2.Factors;
using Addition = Solver2.Operators.BinaryOperators.Addition;
using Multiplication = Solver2.Operators.BinaryOperators.Multiplication;
using Cos = Solver2.Operators.UnaryOperators.Cos;
using Sin = Solver2.Operators.UnaryOperators.Sin;

namespace Solver
{
    internal class CosOper
    {
        /// <summary>
        /// Parsed cosine term that the methods read; oppAngle replaces it. Every method that reads
        /// it needs the string constructor.
        /// </summary>
        private TrigTermStr cTrigTxt;
        private readonly ProblemInfo probInfo;

        public CosOper(ProblemInfo pInfo)
        {
            probInfo = pInfo;
        }

        public CosOper(string inStr, ProblemInfo pInfo)
        {
            cTrigTxt = new TrigTermStr(inStr);
            probInfo = pInfo;
        }

        /// <summary>
        /// An inverse cosine is only evaluated and never also passed through oppAngle or
        /// checkConstant; for a plain cosine, checkConstant runs whether or not oppAngle recorded a
        /// step.
        /// </summary>
        public StepHolder simplify()
        {
            StepHolder startEnd = new StepHolder();
            if (cTrigTxt.isArcCos())
            {
                startEnd.merge(inverse());
            }
            else
            {
                if (cTrigTxt.inside.hasVariable())
                {
                    startEnd.merge(oppAngle());
                }
                startEnd.merge(checkConstant());
            }
            return startEnd;
        }

        /// <summary>
        /// Simplifies using the opposite angle identitiy cos(-x) = cos(x).
        /// </summary>
        /// <returns>StepHolder</returns>
        public StepHolder oppAngle()
        {
            StepHolder startEnd = new StepHolder();
            // Only an argument with exactly one term, a negative sign and no power qualifies, so
            // cos(-3x) becomes cos(3x), while cos(x-3) is left alone.
            if (cTrigTxt.inside.numberOfTerms == 1 && cTrigTxt.inside.getExpr(0).isNegative && cTrigTxt.power.isOne())
            {
                string newStr = "";
                if (cTrigTxt.power.isNotOne)
                {
                    newStr = "@cos^" + cTrigTxt.power.str + "^(" + cTrigTxt.inside.getExpr(0).abs() + ")&";
                }
                else
                {
                    newStr = "@cos(" + cTrigTxt.inside.getExpr(0).abs() + ")&";
                }
                startEnd.add(newStr, "Use the opposite angle identity #cos(-x)=cos(x)#, to simplify the expression.");
                // Reparsing from the new last step lets checkConstant, which simplify calls next,
                // work on the positive argument.
                cTrigTxt = new TrigTermStr(startEnd.last);
            }
            return startEnd;
        }

        /// <summary>
        /// Simplifies using the double angle identity cos(2x) = cos^2x - sin^2x.
        /// </summary>
        /// <returns>StepHolder</returns>
        public StepHolder doubleAngle(string inside)
        {
            string newStr = "";
            StepHolder startEnd = new StepHolder();
            // The argument is concatenated as given, without added parentheses, and both new terms
            // use it unchanged, so the caller passes the half angle x (with any parentheses it
            // needs) rather than 2x.
            newStr = "@cos^+2^" + inside + "&-@sin^+2^" + inside + "&";
            startEnd.add(newStr, "Simplify the expression using the double-angle formula which is #" + newStr + "#.");
            return startEnd;
        }

        /// <summary>
        /// Simplifies using the triple angle identity cos(3x) = 4cos^3x - 3cosx.
        /// </summary>
        /// <returns>StepHolder</returns>
        public StepHolder tripleAngle(string inside)
        {
            string newStr = "";
            StepHolder startEnd = new StepHolder();
            // As in doubleAngle, the caller passes the one-third angle x, and it is inserted
            // without extra parentheses.
            newStr = "4@cos^+3^" + inside + "&-3@cos" + inside + "&";
            startEnd.add(newStr, "Simplify the expression using the triple-angle formula which is #" + newStr + "#.");
            return startEnd;
        }

        /// <summary>
        /// Simplifies using the half angle identity cos(θ/2) = ±√((1+cosθ)/2).
        /// </summary>
        /// <returns>StepHolder</returns>
        public StepHolder halfAngle(string inside)
        {
            StepHolder startEnd = new StepHolder();
            string newStr = "";
            // Unlike doubleAngle and tripleAngle, this wraps the passed argument in parentheses
            // itself.
            newStr = "\\~((1+@cos(" + inside + ")&)/2)~";
            startEnd.add(newStr, "Simplify the expression using the half angle formula.");
            return startEnd;
        }

        /// <summary>
        /// Converts the inverse cosine into angle form.
        /// </summary>
        /// <returns>StepHolder with the angle if the inverse exists</returns>
        public StepHolder inverse()
        {
            StepHolder startEnd = new StepHolder();
            CompoundPolyStr tempExpr = cTrigTxt.inside;
            string answer = "";
            string tempDecimal = "";
            // When the argument contains a variable, nothing is recorded and the returned
            // StepHolder is empty.
            if (!tempExpr.hasVariable())
            {
                tempDecimal = tempExpr.toDecimalStr();
                // The inverse cosine only exists on [-1,1]. For 0.5, Math.Acos returns about
                // 1.0472 radians, which PiStr.checkStandardAngle then formats. For 2, the
                // Undefined branch is taken.
                if (float.Parse(tempDecimal) >= -1f && float.Parse(tempDecimal) <= 1f)
                {
                    answer = new PiStr(Convert.ToString(Math.Acos(float.Parse(tempExpr.toDecimalStr())))).checkStandardAngle().str;
                    startEnd.add(answer, "Take the inverse cosine of #" + tempExpr.str + "# to get #" + answer + "#.");
                }
                else
                {
                    startEnd.add("Undefined", "The value of the inverse cosine function is only defined over the interval #[-1,1]#.");
                    // problemComplete is the flag that TrigFactorOper.simplify checks in order to
                    // stop further work.
                    startEnd.problemComplete = true;
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Checks to see if the expression inside is a constant and converts it to a decimal value of needed
        /// </summary>
        /// <returns>StepHolder with value found otherwise empty StepHolder</returns>
        public StepHolder checkConstant()
        {
            StepHolder startEnd = new StepHolder();
            // Degree markers are stripped so that an argument such as 60° is tested as the plain
            // constant 60. The unstripped cTrigTxt text is still what the degree check below
            // examines.
            CompoundPolyStr tempExpr = new CompoundPolyStr(cTrigTxt.inside.str.Replace("^+o^", "").Replace("°", ""));
            string answer = null;
            if (!tempExpr.hasVariableNoConst && !tempExpr.hasImag())
            {
                double newVal;
                if (tempExpr.isNegative)
                {
                    // Text that starts with -3.14 followed by any further digits is taken as
                    // exactly -π rather than its truncated decimal, so cos(-3.14159) yields -1
                    // instead of a value slightly off.
                    newVal = System.Text.RegularExpressions.Regex.Match(tempExpr.str, "^-3\\.14[0-9]*").Success ? -Math.PI : Convert.ToDouble(tempExpr.toDecimalStr(false, 0));
                }
                else
                {
                    // Same rule for a positive argument, whose text here begins with an explicit
                    // plus sign.
                    newVal = System.Text.RegularExpressions.Regex.Match(tempExpr.str, (@"^(?:\+)3\.14[0-9]*")).Success ? Math.PI : Convert.ToDouble(tempExpr.toDecimalStr(false, 0));
                }
                // forceRadians overrides everything. Otherwise degrees apply when the argument
                // text is recognised as degrees or forceDegrees is set, and radians apply in all
                // other cases.
                if (!probInfo.forceRadians)
                {
                    if (new ConversionOper(cTrigTxt.inside.str, probInfo).InDegrees() || probInfo.forceDegrees)
                    {
                        // Degrees are converted to radians first: 60 gives cos(60·π/180) ≈ 0.5.
                        answer = new PiStr(Convert.ToString(Math.Round(Math.Cos(newVal * Math.PI / 180), 12))).checkStandardValues().str;
                    }
                    else
                    {
                        // Rounding to 12 places removes floating-point noise: Math.Cos(π/2) is
                        // about 6.1e-17, which rounds to 0 before checkStandardValues formats it.
                        answer = new PiStr(Convert.ToString(Math.Round(Math.Cos(newVal), 12))).checkStandardValues().str;
                    }
                }
                else
                {
                    answer = new PiStr(Convert.ToString(Math.Round(Math.Cos(newVal), 12))).checkStandardValues().str;
                }
                // The bare cosine value is kept for the explanation text, before any power or
                // coefficient is attached.
                string tempAnswer = answer;
                if (cTrigTxt.power.isNotOne)
                {
                    // A power on the cosine is applied to the evaluated value, e.g. cos²(0)
                    // becomes (1)^2^, and this is left for the PolyOper pass below to reduce.
                    answer = "(" + answer + ")^" + cTrigTxt.power.str + "^";
                }
                if (!cTrigTxt.frontExpr.isOne())
                {
                    // A front coefficient written as just a minus sign would produce "-*". This is
                    // turned into "-1*" so the product still parses.
                    answer = (cTrigTxt.frontExpr.str + "*" + answer).Replace("-*", "-1*");
                }
                startEnd.add(answer, "Take the cosine of #" + cTrigTxt.inside.str + "# to get #" + tempAnswer + "#.");
                startEnd.merge(new PolyOper(answer, probInfo).simplify(false));
            }
            else
            {
                // A non-constant argument that is itself an inverse cosine collapses by
                // cos(arccos(y)) = y. Any other trig argument records nothing.
                if (new CompoundPolyStr(tempExpr.str).hasTrigExpr)
                {
                    var temp = new TrigTermStr(tempExpr.str);
                    if (temp.isArcCos())
                    {
                        answer = temp.inside.str;
                        startEnd.add(answer, "The cosine of #" + cTrigTxt.inside.str + "# is #" + answer + "#.");
                    }
                }
            }
            return startEnd;
        }

        /// <summary>
        /// Expands the cosine of a two-term argument; the argument must have at least two terms,
        /// since the first two are read directly.
        /// </summary>
        public StepHolder sumDiff()
        {
            StepHolder startEnd = new StepHolder();
            CompoundExprStr expr1 = null;
            CompoundExprStr expr2 = null;
            string newStr = "";
            expr1 = cTrigTxt.inside.getExpr(0);
            expr2 = cTrigTxt.inside.getExpr(1);

            Explanation explanation;
            Variable A = new Variable("A");
            Variable B = new Variable("B");
            // The difference formula is used only when exactly one of the two terms is negative.
            // Two positive terms, or two negative terms, take the sum formula.
            if (expr1.isNegative ^ expr2.isNegative)
            {
                explanation = new Explanation("Use the difference formula for cosine to simplify the expression. The formula states that {0}.",
                    new Equality(new Cos(new Addition(A, B.Negate(), true, false, false), false),
                        new Addition(
                            new Multiplication(new Cos(A, false), new Cos(B, false), true, true, false, false),
                            new Multiplication(new Sin(A, false), new Sin(B, false), true, true, false, false),
                            true, false, false))
                );
                // The non-negative term becomes A and the absolute value of the negative term
                // becomes B. So cos(x-2y) expands to cos(x)cos(2y)+sin(x)sin(2y).
                if (expr2.isNegative)
                {
                    newStr = "@cos(" + expr1.str + ")&*@cos(" + expr2.abs() + ")&+@sin(" + expr1.str + ")&*@sin(" + expr2.abs() + ")&";
                }
                else
                {
                    newStr = "@cos(" + expr2.str + ")&*@cos(" + expr1.abs() + ")&+@sin(" + expr2.str + ")&*@sin(" + expr1.abs() + ")&";
                }
            }
            else
            {
                explanation = new Explanation("Use the sum formula for cosine to simplify the expression. The formula states that {0}.",
                    new Equality(new Cos(new Addition(A, B, true, false, false), false),
                        new Addition(
                            new Multiplication(new Cos(A, false), new Cos(B, false), true, true, false, false),
                            new Multiplication(new Sin(A, false), new Sin(B, false), true, true, false, false).Negate(),
                            true, false, false))
                );
                // In the sum case, the second term is written first. This is equivalent because
                // cosine and sine products commute.
                newStr = "@cos(" + expr2.str + ")&*@cos(" + expr1.str + ")&-@sin(" + expr2.str + ")&*@sin(" + expr1.str + ")&"; //this is the subtraction version
            }

            // The step holds two lines: the formula built from the symbolic A and B, then the
            // concrete expansion as text.
            startEnd.Add(new ProbStep { (ExplanationLine)explanation, (ExplanationLine)new Explanation("{0}", newStr) });

            return startEnd;
        }

        public StepHolder halfAngle()
        {
            StepHolder startEnd = new StepHolder();
            // The argument is doubled and simplified first, since cos(x) = √((1+cos 2x)/2). For an
            // argument x/2, numer is the simplified form of 2(x/2).
            CompoundExprStr numer = new CompoundExprStr(new PolyOper(2 + "*(" + cTrigTxt.inside + ")", probInfo).simplify(false).last);
            string explanation = "Use the half-angle identity for cosine to simplify the expression. The formula states that #cos(θ/2)=~;2;((1+@cos(θ)&)/2)~#.";
            string newStr = "~;2;((1+@cos(" + numer + ")&)/2)~";
            startEnd.add(newStr, explanation);
            return startEnd;
        }
    }
}
