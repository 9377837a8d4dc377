/*
 * Provides shared evaluation and formatting for the six inverse trigonometric functions.
 * Simplification tries, in order: simplifying the argument, the subclass's ExactValue, and then a
 * double-precision value. That value is swapped for an exact multiple of π when its four-place
 * rounding matches a precomputed table. Options that once gave no progress are remembered and
 * refused on later calls. The class also builds the sides of the right triangle described by an
 * inverse-trig angle, from the subclass's GetAdjacent, GetOpposite and GetHypotenuse. It renders
 * either the arc name or the base function raised to −1, depending on DisplayRaisedToNegOne.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Operators.UnaryOperators
{
    internal abstract partial class InverseTrig : Function
    {
        /// <summary>
        /// When true, the solver format writes sin^-1 and so on instead of the abbreviated arc
        /// name; MakeTrig sets it when raisedToNegOne is true.
        /// </summary>
        public readonly bool DisplayRaisedToNegOne;


        internal InverseTrig(string type, Node arg, bool displayRaisedToNegOne = false, Node stepParent = null, Explanation explanation = null) : base(type, arg, stepParent: stepParent, explanation: explanation)
        {
            DisplayRaisedToNegOne = displayRaisedToNegOne;
        }

        /// <summary>
        /// English name used in explanations; an unrecognised Type gives an empty string.
        /// </summary>
        internal string TypeName()
        {
            switch (Type)
            {
                case "arcsin":
                    return "arcsine";
                case "arccos":
                    return "arccosine";
                case "arctan":
                    return "arctangent";
                case "arcsec":
                    return "arcsecant";
                case "arccsc":
                    return "arccosecant";
                case "arccot":
                    return "arccotangent";
                default:
                    return "";
            }
        }

        internal abstract Node ExactValue(SimplifyOptions so = null);
        /// <summary>
        /// Keys are radian values rounded to ApproximateDigits places; values are the matching
        /// exact expressions.
        /// </summary>
        private static readonly SortedDictionary<decimal, Node> ApproximateRadiansToExact;
        private const int ApproximateDigits = 4;

        /// <summary>
        /// Fills the table once: π, then π/i for i from 2 to 12, then iπ for i from 2 to 11 with
        /// iπ/j for j from 2 to 12, then the negation of each entry. For example, π/6 is stored as
        /// 0.5236. 2π/4 also rounds to 1.5708, which is already held by π/2, so the ContainsKey
        /// check keeps π/2.
        /// </summary>
        static InverseTrig()
        {
            ApproximateRadiansToExact = new SortedDictionary<decimal, Node>();
            ApproximateRadiansToExact.Add(new decimal(Math.Round(Math.PI, 4)), Constant.Pi);

            for (int i = 2; i <= 12; i++)
            {
                //not worried about rounding since we are just going to dump it in a list as a memoization anyway
                decimal approxValue = new decimal(Math.Round(Math.PI / i, 4));
                Node exactValue = new Fraction(Constant.Pi, new RationalNumber(i));
                ApproximateRadiansToExact.Add(approxValue, exactValue);
            }

            for (int i = 2; i <= 11; i++)
            {
                decimal approxValue = new decimal(Math.Round(i * Math.PI, 4));
                Node exactValue = new Multiplication(new RationalNumber(i), Constant.Pi);
                ApproximateRadiansToExact.Add(approxValue, exactValue);
                for (int j = 2; j <= 12; j++)
                {
                    approxValue = new decimal(Math.Round((i * Math.PI) / j, 4));
                    if (!ApproximateRadiansToExact.ContainsKey(approxValue))
                    {
                        Node fractionValue = new Fraction(exactValue, new RationalNumber(j));
                        ApproximateRadiansToExact.Add(approxValue, fractionValue);
                    }
                }
            }

            // ToList takes a snapshot of the positive entries first, because a SortedDictionary
            // cannot be changed while it is being enumerated.
            foreach (var pair in ApproximateRadiansToExact.Select(kvp => new Tuple<decimal, Node>(-kvp.Key, kvp.Value.Negate())).ToList())
            {
                if (!ApproximateRadiansToExact.ContainsKey(pair.Item1))
                {
                    ApproximateRadiansToExact.Add(pair.Item1, pair.Item2);
                }
            }
        }

        internal RationalNumber ApproximateValue(SimplifyOptions so = null)
        {
            // Works in double precision on the argument's approximation. A NaN argument, a zero
            // argument to arcsec, arccsc or arccot, an unknown Type, or an out-of-domain value all
            // end as an error number. An example of the last is arcsin(2), where Math.Asin returns
            // NaN.
            double argVal = Arg.MakeDoubleApproximation();
            if (double.IsNaN(argVal))
            {
                return RationalNumber.MakeError(new Explanation("Arg is not approximable: {0}", this));
            }
            double arcCalc = Double.NaN;
            switch (Type)
            {
                case "arcsin":
                    arcCalc = Math.Asin(argVal);
                    break;
                case "arccos":
                    arcCalc = Math.Acos(argVal);
                    break;
                case "arctan":
                    arcCalc = Math.Atan(argVal);
                    break;
                case "arcsec":
                    // Breaking here leaves arcCalc as NaN, which the check below turns into an
                    // error.
                    if (argVal == 0)
                    {
                        break;
                    }
                    arcCalc = Math.Acos(1 / argVal);
                    break;
                case "arccsc":
                    if (argVal == 0)
                    {
                        break;
                    }
                    arcCalc = Math.Asin(1 / argVal);
                    break;
                case "arccot":
                    // Negative arguments are shifted by π so the result lies between π/2 and π:
                    // arccot(−1) = atan(−1) + π = −π/4 + π ≈ 2.3562.
                    if (argVal < 0)
                    {
                        arcCalc = Math.Atan(1 / argVal) + Math.PI;
                    }
                    else if (argVal != 0)
                    {
                        arcCalc = Math.Atan(1 / argVal);
                    }
                    break;
            }            
            if (double.IsNaN(arcCalc))
            {
                return RationalNumber.MakeError(new Explanation("Value is not approximable: {0}", this));
            }
            if (so != null && so.ForceDegrees)
            {
                // Radians to degrees: arctan(1) ≈ 0.7854 becomes 45.
                arcCalc *= 180 / Math.PI;
            }
            RationalNumber result = new RationalNumber((decimal)arcCalc);
            // The numeric result is recorded as one evaluation step from this node.
            result = (RationalNumber)result.SkipIntermediateSteps(this, new Explanation("Evaluate {0} to get {1}.", this, result));
            return result;
        }

        internal Node ApproximateValueOrExactIfClose(SimplifyOptions so = null)
        {
            RationalNumber result = ApproximateValue(so);
            // Rounds to four places for the table lookup. For example, arctan(√3) ≈ 1.04720 rounds
            // to 1.0472, which is the key for π/3.
            decimal roundedResult = decimal.Round(result.Value, ApproximateDigits);
            if (ApproximateRadiansToExact.TryGetValue(roundedResult, out Node exactValue))
            {
                // Cloning means step recording happens on a copy, not on the shared table entry.
                exactValue = (Node)exactValue.Clone();
                exactValue = exactValue.SkipIntermediateSteps(this, new Explanation("Evaluate {0} to get {1}.", this, exactValue));
                return exactValue;
            }
            return result;
        }

        /// <summary>
        /// Builds an error result as a Sin over a variable named error, with Error set and the
        /// given explanation attached.
        /// </summary>
        internal static Trig MakeError(Explanation expl)
        {
            return new Sin(new Variable("error"), null)
            {
                Explanation = expl,
                Error = true
            };
        }

        /// <summary>
        /// Accepts arc names when raisedToNegOne is false, and base names sin to cot when it is
        /// true; the second set builds inverses that display as f^-1. A name outside the chosen set
        /// returns null.
        /// </summary>
        internal static InverseTrig MakeTrig(string type, bool raisedToNegOne, Node arg)
        {
            if (!raisedToNegOne)
            {
                switch (type)
                {
                    case "arcsin":
                        return new Arcsin(arg);
                    case "arccos":
                        return new Arccos(arg);
                    case "arctan":
                        return new Arctan(arg);
                    case "arcsec":
                        return new Arcsec(arg);
                    case "arccsc":
                        return new Arccsc(arg);
                    case "arccot":
                        return new Arccot(arg);
                }
            }
            else
            {
                switch (type)
                {
                    case "sin":
                        return new Arcsin(arg, true);
                    case "cos":
                        return new Arccos(arg, true);
                    case "tan":
                        return new Arctan(arg, true);
                    case "sec":
                        return new Arcsec(arg, true);
                    case "csc":
                        return new Arccsc(arg, true);
                    case "cot":
                        return new Arccot(arg, true);
                }
            }
            return null;
        }

        internal Node CalcAdjacent()
        {
            // Adjacent side by Pythagoras, √(h² − o²); the hypotenuse squared is added to the
            // negated opposite squared under a square-root radical. With hypotenuse 5 and opposite
            // 3, the tree is √(5² − 3²) and is left unsimplified.
            Exponentiation hypotenuse2 = new Exponentiation(GetHypotenuse(), new RationalNumber(2));
            //can't use ^-1 yet, don't know why
            Node opposite2Neg = new Exponentiation(GetOpposite(), new RationalNumber(2)).Negate();
            return new Radical(new RationalNumber(2), new Addition(hypotenuse2, opposite2Neg));
        }

        internal Node CalcOpposite()
        {
            // Opposite side, √(h² − a²), built the same way as CalcAdjacent.
            Exponentiation hypotenuse2 = new Exponentiation(GetHypotenuse(), new RationalNumber(2));
            //can't use ^-1 yet, don't know why
            Node adjacent2Neg = new Exponentiation(GetAdjacent(), new RationalNumber(2)).Negate();
            return new Radical(new RationalNumber(2), new Addition(hypotenuse2, adjacent2Neg));
        }

        internal Node CalcHypotenuse()
        {

            // Hypotenuse, √(a² + o²); with sides 3 and 4 this is √(3² + 4²), which simplifies to
            // 5.
            Exponentiation adjacent2 = new Exponentiation(GetAdjacent(), new RationalNumber(2));
            Exponentiation opposite2 = new Exponentiation(GetOpposite(), new RationalNumber(2));
            return new Radical(new RationalNumber(2), new Addition(adjacent2, opposite2));
        }

        internal abstract Node GetAdjacent();
        internal abstract Node GetOpposite();
        internal abstract Node GetHypotenuse();

        public override string ToString()
        {
            return Type + "(" + Arg + ")";
        }

        public override string ToAsciiMath()
        {
            return Type + "(" + Arg.ToAsciiMath() + ")";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Type + "(" + Arg.ToSeoText(options) + ")";
        }

        public override string ToLatex()
        {
            return Type + "\\left(" + Arg.ToLatex() + "\\right)";
        }

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }
            // Options that earlier gave an error or no change are held in failedSimplifyAttempts,
            // and repeating them returns an error at once.
            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError(new Explanation("Not attempting simplification because it failed previously."));
            }
            Node result = SimplifyStepInternal(so);
            // An error and an unchanged node both count as a failed attempt.
            if (result.Error || result == this)
            {
                failedSimplifyAttempts.Add(so);
            }
            return result;
        }


        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            // The inherited step runs first, so the argument is simplified before any value is
            // computed from it.
            Node simplifiedArg = base.SimplifyStep(so);
            if (simplifiedArg != this)
            {
                return simplifiedArg;
            }

            // An exact value is preferred; the approximation is used only when ExactValue reports
            // an error.
            simplifiedArg = ExactValue(so);
            if (!simplifiedArg.Error)
            {
                return simplifiedArg;
            }
            simplifiedArg = ApproximateValueOrExactIfClose(so);
            if (!simplifiedArg.Error)
            {
                return simplifiedArg;
            }
            // Returning this node makes SimplifyStep record the options as failed.
            return this;
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            // Called without options, and only an exact result that is itself a RationalNumber is
            // accepted; an exact answer such as π/4 therefore gives an error.
            Node ret = ExactValue();
            if (!ret.Error && ret is RationalNumber)
            {
                return (RationalNumber) ret;
            }
            return RationalNumber.MakeError("Cannot make rational number");
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            string tabsString = new string(' ', depth);
            string arg = Arg.ToMathML(ci, 0);
            return tabsString + "<mrow><mi>" + Type + "</mi><mfenced>\n" + arg + "</mfenced></mrow>\n";
        }

        public override string ToSolverFormatUndecorated()
        {
            // Normally writes an abbreviated solver name such as asi; with DisplayRaisedToNegOne
            // it writes the base name followed by ^-1^. Both forms wrap the argument as
            // +@name(arg)&, and an unknown Type leaves the name empty.
            string func = "";
            if (!DisplayRaisedToNegOne)
            {
                switch (Type)
                {
                    case "arcsin":
                        func = "asi";
                        break;
                    case "arccos":
                        func = "aco";
                        break;
                    case "arctan":
                        func = "ata";
                        break;
                    case "arcsec":
                        func = "ase";
                        break;
                    case "arccsc":
                        func = "acs";
                        break;
                    case "arccot":
                        func = "act";
                        break;
                }
                return "+@" + func + "(" + Arg.ToSolverFormat() + ")&";
            }
            switch (Type)
            {
                case "arcsin":
                    func = "sin";
                    break;
                case "arccos":
                    func = "cos";
                    break;
                case "arctan":
                    func = "tan";
                    break;
                case "arcsec":
                    func = "sec";
                    break;
                case "arccsc":
                    func = "csc";
                    break;
                case "arccot":
                    func = "cot";
                    break;
            }
            return "+@" + func + "^-1^(" + Arg.ToSolverFormat() + ")&";
        }



    }
}
