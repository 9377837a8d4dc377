/*
 * An exact decimal number held as a leaf of the expression tree. Its Value is a System.Decimal,
 * and the decimal's scale counts toward equality, so 2.5 and 2.50 are different nodes. Powers,
 * roots and square roots go through double. Integer number theory (GCD, trial-division prime
 * factorization, divisor lists) feeds the tree rewrites: factoring out a number, a product or a
 * power, writing the number as a power, and taking reciprocals. Each rewrite builds a new subtree
 * and then folds its intermediate steps into one explained step through SkipIntermediateSteps.
 * Rendering covers invariant text, MathML and a signed solver format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Solver2.Operators.BinaryOperators;
using System.Text.RegularExpressions;
using Solver.Solver2.Explanations;
using Solver.Solver2;
using Solver2._0;
using System.Globalization;

namespace Solver2.Factors
{
    /// <summary>
    /// Sorting with CompareTo looks only at the numeric value, while Equals also needs the same
    /// scale, so two nodes can compare as 0 and still not be Equals.
    /// </summary>
    class RationalNumber : Factor, IComparable<RationalNumber>
    {
        /// <summary>
        /// Immutable after construction; every arithmetic helper returns a new node rather than
        /// changing this one.
        /// </summary>
        internal readonly decimal Value;
        /// <summary>
        /// Read only by the MathML output: when false, trailing fractional zeros are trimmed for
        /// display. AbsoluteValue and ChangeKeepPrecision build nodes with it reset or replaced.
        /// </summary>
        internal readonly bool KeepPrecision;

        /// <summary>
        /// Controls display precision: fractional digits are cut to this count in MathML, and
        /// values with more places are rounded to it in RoundToDecimal and RoundToDisplayedDigits.
        /// </summary>
        public const int MaxDisplayedDigits = 8;

        internal int DecimalDigits
        {
            get
            {
                // Byte 2 of the fourth word from decimal.GetBits holds the scale (0 to 28) when
                // BitConverter is little-endian; 1.50m gives 2, and 3m gives 0.
                return BitConverter.GetBytes(decimal.GetBits(Value)[3])[2];
            }
        }

        /// <summary>
        /// Counts the characters of the current-culture string, including any minus sign and
        /// decimal separator: -1.5 gives 4.
        /// </summary>
        internal int NumCharaters
        {
            get { return Value.ToString().Length; }
        }

        internal int NumDigits
        {
            // Removes one character for a '.' and one for a leading '-' from the string length:
            // "-12.50" has length 6 and gives 4. Trailing zeros from the scale are counted.
            get
            {
                var s = Value.ToString();
                int ret = s.Length;
                if (s.Contains("."))
                {
                    ret--;
                }
                if (s.StartsWith("-"))
                {
                    ret--;
                }
                return ret;
            }
        }

        internal int NumDigitsAfterDecimal
        {
            // Counts characters after the '.', so the scale shows: 3.140 gives 3, and 7 gives 0.
            get
            {
                var s = Value.ToString();
                int index = s.IndexOf('.');
                if (index >= 0)
                {
                    return s.Length - index - 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Each of these accessors returns a new scale-0 node on every read, so callers can attach
        /// steps to the result without sharing an instance.
        /// </summary>
        internal static RationalNumber Two
        {
            get { return new RationalNumber(new decimal(2)); }
        }
        internal static RationalNumber Three
        {
            get { return new RationalNumber(new decimal(3)); }
        }
        internal static RationalNumber One
        {
            get { return new RationalNumber(decimal.One); }
        }
        internal static RationalNumber Zero
        {
            get { return new RationalNumber(decimal.Zero); }
        }
        internal static RationalNumber NegativeOne
        {
            get { return new RationalNumber(decimal.MinusOne); }
        }

        /// <summary>
        /// When minDecimalDigits exceeds the value's scale, the value is multiplied by 1 followed
        /// by zeros, which raises the decimal's scale without changing the number. For example, 2.5
        /// with minDecimalDigits 3 gives diff 2, multiplies by 1.00 and stores 2.500.
        /// </summary>
        internal RationalNumber(decimal d, int minDecimalDigits = 0, bool keepPrecision = false, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            int decimalCount = BitConverter.GetBytes(decimal.GetBits(d)[3])[2];
            int diff = minDecimalDigits - decimalCount;
            if (diff > 0)
            {
                // decimal.Parse uses the invariant culture, so the "1." literal is read with a
                // period as the decimal separator.
                d *= decimal.Parse("1." + new string('0', diff), CultureInfo.InvariantCulture);
            }
            Value = d;
            KeepPrecision = keepPrecision;
        }

        /// <summary>
        /// Rounds half to even (decimal.Round's default) at 8 places. Only when that changes the
        /// number is a trimmed copy returned as a single "Approximate" step: 0.123456789 becomes
        /// 0.12345679. Otherwise the same instance comes back.
        /// </summary>
        internal RationalNumber RoundToDisplayedDigits()
        {
            decimal rounded = decimal.Round(Value, MaxDisplayedDigits);
            if (!rounded.Equals(Value))
            {
                var ret = new RationalNumber(rounded).TrimTrialingZeros();
                return (RationalNumber)ret.SkipIntermediateSteps(this, new Explanation("Approximate {0} as {1}.", this, ret));
            }
            return this;
        }

        internal RationalNumber TrimTrialingZeros()
        {
            // The custom format drops trailing fractional zeros, and parsing the result gives a
            // lower scale: 2.50 becomes 2.5 and 4.00 becomes 4. At most 25 fractional places
            // survive the format.
            var ret = new RationalNumber(decimal.Parse(Value.ToString("0.#########################")));
            // Equals compares scale, so this returns this only when there were no zeros to remove.
            if (Equals(ret))
            {
                return this;
            }
            return (RationalNumber)ret.SkipIntermediateSteps(this, new Explanation("Remove trailing zeros from {0}.", this));
        }

        /// <summary>
        /// The copy keeps Value and its scale but has no step parent or explanation.
        /// </summary>
        internal RationalNumber ChangeKeepPrecision(bool newPrecision)
        {
            return new RationalNumber(Value, keepPrecision: newPrecision);
        }

        /// <summary>
        /// The double-to-decimal cast throws OverflowException for NaN, infinities and values
        /// outside decimal's range.
        /// </summary>
        public static implicit operator RationalNumber(double d)
        {
            return new RationalNumber((decimal)d);
        }
        public static implicit operator RationalNumber(decimal d)
        {
            return new RationalNumber(d);
        }
        public static implicit operator RationalNumber(int i)
        {
            return new RationalNumber(i);
        }

        internal override Node Clone()
        {
            // Passing DecimalDigits keeps the scale, and passing this as step parent links the
            // copy to its source.
            return new RationalNumber(Value, DecimalDigits, KeepPrecision, this, Explanation);
        }

        public int CompareTo(RationalNumber other)
        {
            // Throws NullReferenceException on a null argument. Scale is ignored, so 2.5 and 2.50
            // compare as 0.
            return decimal.Compare(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return MakeHash(typeof(MixedNumber), Value, DecimalDigits, KeepPrecision);
        }

        /// <summary>
        /// Equality needs the same number and the same scale; KeepPrecision, Error and explanations
        /// are ignored. This makes IsOne and IsZero scale-sensitive: 1.0 is not IsOne, and an error
        /// node (value 0, scale 0) is IsZero.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rn = obj as RationalNumber;
            return rn != null
                && rn.Value == Value
                && rn.DecimalDigits == DecimalDigits;
        }

        internal RationalNumber Pow(RationalNumber raseTo)
        {
            double d = 0;
            // The result's minimum scale is the sum of both scales. 2.0 raised to 2 computes 4
            // through double and is padded back to 4.0, and 1.5 raised to 2 gives 2.25, which
            // already has scale 2.
            int decimalDigits = DecimalDigits + raseTo.DecimalDigits;
            d = Math.Pow(decimal.ToDouble(Value), decimal.ToDouble(raseTo.Value));

            // Math.Pow returns NaN for a negative base with a non-integer exponent. A zero result
            // from a nonzero base means the double underflowed. Results beyond decimal's range
            // would make the final cast throw, so they become errors instead.
            if (double.IsNaN(d))
            {
                return MakeError(new Explanation("Evaluation of {0} is NaN.", this));
            }
            if (d == 0 && Value != 0)
            {
                return MakeError("Underflow error.");
            }
            if (d > (double)decimal.MaxValue || d < (double)decimal.MinValue)
            {
                return MakeError("Result does not fit in Decimal.");
            }
            return new RationalNumber((decimal)d, decimalDigits);
        }

        internal RationalNumber Root(int index)
        {
            int decimalDigits = DecimalDigits;
            // The root is taken as Math.Pow with exponent 1/index, so any negative base gives NaN
            // and an error, odd indexes included: Root(3) of -8 fails. The base's scale is kept as
            // the minimum scale of the result.
            var answer = Math.Pow(decimal.ToDouble(Value), 1.0 / index);
            if (double.IsNaN(answer))
            {
                return MakeError(new Explanation("Evaluation of {0} is NaN.", this));
            }
            if (answer == 0 && Value != 0)
            {
                return MakeError("Underflow error.");
            }
            if (answer > (double)decimal.MaxValue || answer < (double)decimal.MinValue)
            {
                return MakeError("Result does not fit in Decimal.");
            }
            return new RationalNumber((decimal)answer, decimalDigits);
        }

        internal bool IsEven()
        {
            // A non-integer such as 2.5 is neither even nor odd.
            return Value % 2 == 0;
        }

        internal bool IsOdd()
        {
            // The decimal remainder takes the dividend's sign, so -3 % 2 is -1. Abs makes negative
            // odd numbers pass.
            return Math.Abs(Value % 2) == decimal.One;
        }

        internal bool IsInteger()
        {
            // Floor and ceiling differ exactly when there is a fractional part, so 5.0 counts as
            // an integer.
            return decimal.Floor(Value) == decimal.Ceiling(Value);
        }

        internal override bool IsNegative()
        {
            return Value < 0;
        }

        internal override bool IsPositive()
        {
            return Value > 0;
        }

        internal bool IsNonNegative()
        {
            return !IsNegative();
        }

        internal bool IsNonPositive()
        {
            return !IsPositive();
        }

        internal bool IsOne()
        {
            // Uses Equals, so a 1 with a nonzero scale such as 1.00 is not IsOne.
            return Equals(One);
        }

        internal bool IsZero()
        {
            // Scale-sensitive like IsOne: 0.0 is not IsZero.
            return Equals(Zero);
        }

        /// <summary>
        /// An error is a zero-valued node with Error set; callers must check Error before reading
        /// Value.
        /// </summary>
        internal static RationalNumber MakeError(Explanation expl)
        {
            return new RationalNumber(0) { Explanation = expl, Error = true };
        }

        /// <summary>
        /// The loop condition stays true for the values it produces, so the sequence 1, 2, 3, ...
        /// has no end. Callers must stop enumerating themselves.
        /// </summary>
        internal static IEnumerable<RationalNumber> PositiveIntegers()
        {
            for (decimal d = 1; d >= -0.5M; d++)
            {
                yield return new RationalNumber(d);
            }
        }

        /// <summary>
        /// Yields the integers from the ceiling of start up to end, both inclusive, through an int
        /// counter: start 2.3 and end 5.9 give 3, 4, 5. When start is above end, nothing is
        /// yielded.
        /// </summary>
        internal static IEnumerable<RationalNumber> RangeIntegers(RationalNumber start, RationalNumber end)
        {
            for (int i = (int)Math.Ceiling(start.Value); i <= end.Value; i++)
            {
                yield return new RationalNumber(i);
            }
        }

        internal RationalNumber Modulo(RationalNumber rn)
        {
            // The result has the dividend's sign, and a zero divisor throws DivideByZeroException.
            return new RationalNumber(Value % rn.Value);
        }

        internal bool IsDivisibleBy(RationalNumber rn)
        {
            // Compares raw values, so scale does not matter here: 6.0 is divisible by 3.
            return Modulo(rn).Value == Zero.Value;
        }

        /// <summary>
        /// The result has double precision, so a perfect square can come back as a nearby
        /// non-integer.
        /// </summary>
        internal RationalNumber Sqrt()
        {
            return new RationalNumber((decimal)(Math.Sqrt((double)Value)));
        }

        /// <summary>
        /// Dispatches on the kind of factor: a number, the imaginary unit, or a product of factors.
        /// Any other kind goes to the base class.
        /// </summary>
        internal override Multiplication FactorOut(Node factor)
        {
            if (factor is RationalNumber)
            {
                var rn = (RationalNumber)factor;
                return FactorOutRational(rn);
            }
            else if (factor is Imaginary)
            {
                // CoefficientType.Imaginary ensures that the negation is factored out not -1 * i. Need -i.
                var so = new SimplifyOptions() { Coefficient = CoefficientType.Imaginary };
                // The sign is separated first as -1 times the magnitude. The -1 is then rewritten
                // as a square with the imaginary coefficient, and the imaginary factor is pulled
                // from that result.
                var fo = FactorOut((RationalNumber)(-1));
                fo = (Multiplication)fo.Apply(fo.LeftChild, x => x.WriteWithRationalExponent((RationalNumber)2, so));
                fo = fo.FactorOut((Imaginary)factor);
                // When this is -1, the remaining right product only holds a redundant factor of
                // one, which is removed. For other values the right product is commuted and shown
                // with an implied negative one.
                if (Equals(NegativeOne))
                {
                    fo = (Multiplication)fo.Apply((Multiplication)fo.RightChild, x => x.ApplyRightIdentity());
                } else {
                    fo = (Multiplication)fo.Apply((Multiplication)fo.RightChild, x => x.Commute());
                    fo = (Multiplication)fo.Apply((Multiplication)fo.RightChild, x => x.SetImpliedNegativeOne(true));
                }
                return fo;
            }
            else if (factor is Multiplication)
            {
                // Factors are pulled out one at a time, always from the part still left over (the
                // right child). For 12 and 2*3: 12 becomes 2*6, then 6 becomes 3*2, giving
                // 2*(3*2), and reassociating gives (2*3)*2 with 2 left as the next dividend.
                Node ret = this;
                Node dividend = ret;
                bool first = true;
                foreach (var f in factor.EnumerateOver<Multiplication>())
                {
                    var factoredDividend = dividend.FactorOut(f);
                    if (factoredDividend.Error)
                    {
                        // The first failing factor ends the whole operation and returns that error
                        // product.
                        return factoredDividend;
                    }
                    ret = ret.Apply(dividend, x => factoredDividend);
                    if (!first)
                    {
                        // Reassociation starts with the second factor, so the factors already
                        // pulled out group on the left and the remainder stays the right child.
                        ret = ((Multiplication)ret).AssociateLeft();
                    }
                    first = false;
                    dividend = ((Multiplication)ret).RightChild;
                }
                return (Multiplication)ret.SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", factor, this), DifficultyMap.FactorOut);
            }
            return base.FactorOut(factor);
        }

        /// <summary>
        /// Produces rn times the quotient this/rn. A zero rn only works for zero (0 becomes 0*1);
        /// any other number gives an error.
        /// </summary>
        internal Multiplication FactorOutRational(RationalNumber rn)
        {
            RationalNumber ret;
            if (rn.Value == Zero.Value)
            {
                if (Value == Zero.Value)
                {
                    ret = One;
                } else {
                    return Multiplication.MakeError(new Explanation("Could not factor {0} out of {1}.", rn, this));
                }
            } else {
                ret = new RationalNumber(Value / rn.Value);
            }
            var mult = new Multiplication(rn, ret, true, false, false, true, null, new Explanation("Factor {0} out of {1}", rn, this));
            // An integer may not yield a fractional cofactor: factoring 6 out of 4 gives 0.666...
            // and an error. A non-integer this is allowed any cofactor.
            if (!ret.IsInteger() && IsInteger())
            {
                return Multiplication.MakeError("Can only factor integers over the integers");
            }
            Explanation expl;
            // Pulling out plus or minus one is described as a rewrite rather than a factoring
            // step.
            if (rn.Value == -1 || rn.Value == 1 || rn.Value == 1)
            {
                expl = new Explanation("Rewrite {0} as {1}.", this, mult);
            } else {
                expl = new Explanation("Factor {0} out of {1}.", rn, this);
            }
            return (Multiplication)mult.SkipIntermediateSteps(this, expl, DifficultyMap.FactorOut);
        }

        /// <summary>
        /// Returns the absolute value of the other argument when one argument is a scale-0 zero:
        /// gcd(0, -5) is 5. A non-integer argument gives 1. Otherwise both values are made
        /// non-negative and ordered largest first before Euclid: gcd(-12, 18) becomes 18 and 12,
        /// then 18 % 12 = 6 and 12 % 6 = 0, giving 6.
        /// </summary>
        internal static RationalNumber RationalNumberGCD(RationalNumber a, RationalNumber b)
        {
            if (a.Equals(Zero))
            {
                if (b.IsNegative())
                {
                    return new RationalNumber(-1M * b.Value);
                }
                return (RationalNumber)b.Clone();
            }
            if (b.Equals(Zero))
            {
                if (a.IsNegative())
                {
                    return new RationalNumber(-1M * a.Value);
                }
                return (RationalNumber)a.Clone();
            }
            if (!a.IsInteger() || !b.IsInteger())
            {
                return One;
            }
            if (a.IsNegative())
            {
                a = new RationalNumber(-1M * a.Value);
            }
            if (b.IsNegative())
            {
                b = new RationalNumber(-1M * b.Value);
            }
            if (a.Value < b.Value)
            {
                var tempA = a;
                a = b;
                b = tempA;
            }
            return EuclidAlgorithm(a, b);
        }
        /// <summary>
        /// Replaces the pair with (b, a mod b) until the remainder is zero and returns the last
        /// nonzero value. The loop does not end if a decimal remainder never reaches zero, so
        /// callers pass integers.
        /// </summary>
        private static RationalNumber EuclidAlgorithm(RationalNumber a, RationalNumber b)
        {
            while (b.Value != 0)
            {
                var tempA = b;
                b = a.Modulo(b);
                a = tempA;
            }
            return a;
        }

        internal Node ExpandedPrimeFactorization()
        {
            // This sets this node's own Explanation when it has none, so the call changes the
            // receiver.
            if (Explanation == null)
            {
                Explanation = new Explanation("Find Prime Factorization");
            }
            // Zero, negatives and fractions are errors. One is returned unchanged because it has
            // no prime factors.
            if (!IsInteger() || IsNonPositive())
            {
                return Node.MakeError("Can only factor positive whole numbers");
            }
            else if (Value == 1)
            {
                return this;
            }
            else
            {
                Multiplication factorization = null;
                var workValue = this;
                foreach (var p in RationalNumber.RangeIntegers(2, this))
                {
                    // Trial division stops at the square root of the remaining value, and whatever
                    // is left is itself prime. For 12 this gives 2*(2*3). The remaining value, the
                    // innermost right factor, is replaced by its split, so the product stays a
                    // right-leaning chain: 100 gives 2*(2*(5*5)).
                    while (p.CompareTo(workValue.Sqrt()) <= 0 && workValue.IsDivisibleBy(p))
                    {
                        var tempMult = workValue.FactorOutRational(p);
                        if (factorization == null)
                        {
                            factorization = tempMult;
                        }
                        else
                        {
                            factorization = (Multiplication)factorization.Apply(workValue, x => tempMult);
                        }
                        workValue = (RationalNumber)tempMult.RightChild;
                    }
                    // Once the candidate passes the square root of what remains, that remainder is
                    // prime. A number with no divisor found is itself prime and comes back
                    // unchanged as a RationalNumber; 7 stops at p = 3, because 3 exceeds about
                    // 2.65.
                    if (p.CompareTo(workValue.Sqrt()) > 0)
                    {
                        if (factorization == null)
                        {
                            return this;
                        }
                        return factorization;
                    }
                }
                throw new Exception("ExpandedPrimeFactorization has an error");
            }
        }

        /// <summary>
        /// Yields nothing for non-integers and for zero, because Enumerable.Range(1, 0) is empty.
        /// The sign is dropped, so 12 and -12 both give 1, 2, 3, 4, 6, 12. Trial division runs up
        /// to the value itself, and values beyond int's range make the cast throw
        /// OverflowException.
        /// </summary>
        internal IEnumerable<RationalNumber> PositiveIntegerFactors()
        {
            if (!IsInteger())
            {
                yield break;
            }
            int absVal = (int)(IsNegative() ? NegateRational().Value : Value);
            foreach (var n in Enumerable.Range(1, absVal))
            {
                if (absVal % n == 0)
                {
                    yield return (RationalNumber)n;
                }
            }
        }

        /// <summary>
        /// Tries the general rewrite first, and only if that fails turns to the number-specific
        /// cases below. A negative exponent is refused in every case.
        /// </summary>
        internal override Exponentiation WriteWithRationalExponent(RationalNumber n, SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }
            var ret = base.WriteWithRationalExponent(n, so);
            if (!ret.Error)
            {
                return ret;
            }
            if (n.Value < 0)
            {
                return Exponentiation.MakeError(new Explanation("Can not raise to negative exponent"));
            }
            if (Equals(One))
            {
                var one = new Exponentiation(One, n);
                return (Exponentiation)one.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, one), DifficultyMap.WriteRationalAsExponet);
            }
            // For -1, an exponent with n % 2 equal to 1 gives (-1)^n directly. An exponent with n
            // % 4 equal to 2, such as 2 or 6, can use i^n instead, but only when imaginary
            // coefficients are allowed, because i squared is -1.
            if (Value == -1)
            {
                if (n.Value % 2 == 1)
                {
                    var neg = new Exponentiation(this, n);
                    return (Exponentiation)neg.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, neg), DifficultyMap.WriteRationalAsExponet);
                }
                if (n.Value % 4 == new decimal(2) && so.Coefficient == CoefficientType.Imaginary)
                {
                    var imag = new Exponentiation(Imaginary.Unit, n);
                    return (Exponentiation)imag.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, imag), DifficultyMap.WriteRationalAsExponet);
                }
                return Exponentiation.MakeError(new Explanation("Negatives must be raised to an odd power"));
            }
            // Other negatives are split into magnitude times -1, and that product is written as
            // the power. For odd exponents the base product is then multiplied out into a single
            // number. Any failure in the inner rewrite is returned as it is.
            if (Value < 0)
            {
                var other = FactorOut(-1).CommuteMultiplication();
                var positive = other.WriteWithRationalExponent(n, so);
                if (positive.Error)
                {
                    return positive;
                }
                if (n.Value % 2 == 1)
                {
                    positive = (Exponentiation)positive.Apply(positive.Base, x => x.MakeRationalNumber());
                }
                return (Exponentiation)positive.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, positive), DifficultyMap.WriteRationalAsExponet);
            }
            // Zero only accepts a positive exponent, giving 0^n.
            if (Value == 0)
            {
                if (n.IsNonPositive())
                {
                    return Exponentiation.MakeError(new Explanation("Can not raise zero to NonPositive exponent."));
                }
                var zero = new Exponentiation(this, n);
                return (Exponentiation)zero.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, zero), DifficultyMap.WriteRationalAsExponet);
            }
            // A positive number goes through its prime factorization. A prime comes back as a bare
            // number and cannot be written as a power. Otherwise the factorization is rewritten,
            // and its base is collapsed to a single number shown without parentheses.
            var factorization = PrimeFactorization();
            if (factorization is RationalNumber)
            {
                return Exponentiation.MakeError(new Explanation("Can not raise {0} to {1} because {0} is prime.", this, n));
            }
            var writtenWithRational = factorization.WriteWithRationalExponent(n, so);
            if (writtenWithRational.Error)
            {
                return Exponentiation.MakeError(new Explanation("Can not raise {0} to {1}.", this, n));
            }
            var converted = (Exponentiation)writtenWithRational.Apply(writtenWithRational.Base, x => x.MakeRationalNumber());
            converted = converted.SetLeftChildParen(false);
            return (Exponentiation)converted.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, converted), DifficultyMap.WriteRationalAsExponet);
        }

        internal RationalNumber NegateRational()
        {
            // Unlike Negate, the result carries the steps of evaluating (-1) times this.
            return new Multiplication(-1, this, leftChildParen: true).EvaluateRationals();
        }

        internal Addition RewriteAsSum(RationalNumber rightAddend)
        {
            // Starts from this plus the negated addend. The casts below require the inserted
            // operation to leave an Addition as left child and a Multiplication as right child,
            // each of which is then evaluated to a number before the steps are folded into one.
            BinaryOperation enhanced = new Addition(this, rightAddend.NegateRational());
            enhanced = InsertBinOpAndInverseLeft(enhanced);
            enhanced = (Addition)enhanced.Apply(enhanced.LeftChild, x => ((Addition)x).EvaluateRationals());
            enhanced = (Addition)enhanced.Apply(enhanced.RightChild, x => ((Multiplication)x).EvaluateRationals());
            return (Addition)enhanced.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1} plus {2}", this, enhanced.LeftChild, enhanced.RightChild), DifficultyMap.SplitRationalSum);
        }

        internal override Node Negate()
        {
            // A bare node without step links. Negating the decimal keeps its scale, so -2.50
            // becomes 2.50.
            return new RationalNumber(-Value);
        }

        internal RationalNumber AbsoluteValue()
        {
            // Both branches reset KeepPrecision to false and link the result back to this as its
            // step source. The decimal's scale is kept.
            if (Value < 0)
            {
                return (RationalNumber)Negate().SkipIntermediateSteps(this);
            }
            else
            {
                return new RationalNumber(Value, 0, false, this, null);
            }
        }

        internal Multiplication ToScientificNotation()
        {
            // Starting from this times 10^0 gives the normalizer an exponent to shift while the
            // mantissa is moved into standard form.
            var tenToTheZero = new Exponentiation(10, Zero);
            var notScientific = new Multiplication(this, tenToTheZero);
            var scientific = (Multiplication)notScientific.NormalizeScientificNotation();
            return (Multiplication)scientific.SkipIntermediateSteps(this, new Explanation("Convert {0} to scientific notation.", this), DifficultyMap.Unknown);
        }

        internal RationalNumber PushLeastSignificantDigit(RationalNumber newDigit)
        {
            // Appends one digit on the right: 12 with digit 5 gives 125.
            return new RationalNumber(Value * 10 + newDigit.Value);
        }

        internal RationalNumber SubNum(int offsetLeft, int offsetRight)
        {
            decimal ret;
            // Offsets index into the current-culture string, and both ends are inclusive: 12345
            // with offsets 1 and 3 reads "234". A slice that does not parse gives Zero. Offsets
            // outside the string throw ArgumentOutOfRangeException.
            if (decimal.TryParse(Value.ToString().Substring(offsetLeft, offsetRight - offsetLeft + 1), out ret))
            {
                return ret;
            }
            return Zero;
        }

        internal int DigitAtPlace(int powerOfTen)
        {
            // The sign and the '.' are removed, and the position of the ones digit is found so
            // that place p is at index ones - p. For 123.45 the digits are "12345" with the ones
            // digit at index 2: place 1 gives index 1, digit 2, and place -2 gives index 4, digit
            // 5.
            var absVal = Value.ToString();
            if (absVal.StartsWith("-"))
            {
                absVal = absVal.Substring(1);
            }
            int ones;
            var decimalPoint = absVal.IndexOf('.');
            if (decimalPoint >= 0)
            {
                absVal = absVal.Replace(".", "");
                ones = decimalPoint - 1;
            }
            else
            {
                ones = absVal.Length - 1;
            }
            var zero = ones - powerOfTen;
            // Places left of the leading digit or right of the last stored digit read as 0.
            if (zero < 0 || zero >= absVal.Length)
            {
                return 0;
            }
            // Subtracting 48, the character code of '0', turns the digit character into its
            // number.
            return absVal[zero] - 48;
        }

        public override string ToString()
        {
            if (!Error)
            {
                // Invariant culture keeps '.' as the separator whatever the host culture is.
                return Value.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                return "Error";
            }
        }

        public override string ToAsciiMath()
        {
            return this.ToString();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return ToString();
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            return ToMathMLWrapper(ci, depth, !KeepPrecision);
        }

        /// <summary>
        /// Formats only the magnitude and adds the minus sign as a separate MathML operator. Values
        /// with more than 12 places are first rounded to 12. The decimal separator is found using
        /// the given culture.
        /// </summary>
        internal string ToMathMLWrapper(CultureInfo ci, int depth, bool trimZeros)
        {
            decimal value = AbsoluteValue().Value;
            if (DecimalDigits > (MaxDisplayedDigits+4))
            {
                value = decimal.Round(value, MaxDisplayedDigits + 4);
            }
            string str = value.ToString(ci);
            int decimalPoint = str.IndexOf(ci.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
            if (decimalPoint >= 0)
            {
                if (trimZeros)
                {
                    // With trimming, 2.50 shows as 2.5, and 2.00 becomes "2." before the lone
                    // point is removed below.
                    str = str.TrimEnd(new char[]{'0'});
                }
                // Truncates without rounding to 8 fractional digits: "0.123456789" becomes
                // "0.12345678".
                if (str.Length - decimalPoint > MaxDisplayedDigits)
                {
                    // Cut off the string
                    str = str.Substring(0, decimalPoint + MaxDisplayedDigits + 1);
                }
                if (str.EndsWith("."))
                {
                    str = str.TrimEnd(new char[]{'.'});
                }
            }
            string indent = new string(' ', depth);
            string mrowBegin = "";
            string minus = "";
            string mrowEnd = "";
            string nfContent = "";
            // A negative value wraps the operator and the number in one mrow, so the pair renders
            // as a single term.
            if (Value < 0)
            {
                mrowBegin = "<mrow>";
                minus = "<mo>-</mo>";
                mrowEnd = "</mrow>";
            }
            return indent + mrowBegin + minus + "<mn>" + str + "</mn>" + nfContent + mrowEnd;
        }

        protected string RoundToString()
        {
            return RoundToDecimal().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rounds only when the scale is above 8 places. A value with 8 places or fewer keeps its
        /// scale, trailing zeros included.
        /// </summary>
        protected decimal RoundToDecimal()
        {
            var workValue = Value;
            if (DecimalDigits > MaxDisplayedDigits)
            {
                workValue = decimal.Round(Value, MaxDisplayedDigits);
            }
            return workValue;
        }

        /// <summary>
        /// Always writes an explicit sign: -3.5 gives "-3.5" and zero gives "+0".
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            string str = AbsoluteValue().Value.ToString(CultureInfo.InvariantCulture);
            if(IsNonNegative() && !str.StartsWith("+"))
            {
                str = "+" + str;
            }
            else if(IsNegative() && !str.StartsWith("-"))
            {
                str = "-" + str;
            }

            return str;
        }

        public override string ToLatex()
        {
            return ToString();
        }

        internal Node PrimeFactorization()
        {
            if (Explanation == null)
            {
                Explanation = new Explanation("Find Prime Factorization");
            }
            // Trimming first makes a value like 12.0 factor into scale-0 primes, which then
            // compare equal to integer nodes. Like factors are then combined, associating as
            // needed until no more combine, and errors are passed through unchanged.
            var factorization = TrimTrialingZeros().ExpandedPrimeFactorization();
            if (!factorization.Error)
            {
                return factorization.ApplyCompletelyTryAssociating<Multiplication>(x => x.CombineLikeFactors(), true);
            }
            return factorization;
        }

        internal IEnumerable<RationalNumber> PrimeFactors()
        {
            // Takes the base of each power or the bare factor. Each one is expected to be a
            // number, and the cast throws otherwise.
            return from x in PrimeFactorization().EnumerateOver<Multiplication>() select (RationalNumber)(x is Exponentiation ? ((Exponentiation)x).Base : x);
        }

        /// <summary>
        /// Lists the negative divisors from largest magnitude to smallest, then the positive ones:
        /// 6 gives -6, -3, -2, -1, 1, 2, 3, 6. The positive divisors are computed twice.
        /// </summary>
        internal IEnumerable<RationalNumber> IntegerFactors()
        {
            foreach (var n in PositiveIntegerFactors().Reverse())
            {
                yield return n.NegateRational();
            }
            foreach (var n in PositiveIntegerFactors())
            {
                yield return n;
            }
        }

        /// <summary>
        /// Matches when the source converts to a number that Equals this one, scale included. It
        /// yields at most once and records the converted node as the steps.
        /// </summary>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            mo = (mo == null) ? new MatchObject() : mo.MakeChild();
            var toMatch = source.MakeRationalNumber();
            if (!toMatch.Error && Equals(toMatch))
            {
                mo.Steps = toMatch;
                yield return mo;
                yield break;
            }
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            return this;
        }

        internal override double MakeDoubleApproximation()
        {
            return (double)Value;
        }

        /// <summary>
        /// The sign is ignored. Each candidate exponent divides the GCD of the exponents in the
        /// prime factorization: 36 = 2^2·3^2 gives GCD 2 and candidates {1, 2}, while 72 = 2^3·3^2
        /// gives GCD 1 and only {1}.
        /// </summary>
        internal SortedSet<RationalNumber> GetPossibleIntegerExponents()
        {
            if (Value < 0)
            {
                return ((RationalNumber)Negate()).GetPossibleIntegerExponents();
            }
            return new SortedSet<RationalNumber>(((RationalNumber)PrimeFactorization().EnumerateOver<Multiplication>().Select(x => x.GetExponet()).Aggregate((a, b) => GCD(a, b))).PositiveIntegerFactors());
        }

        // factor out a multiplication
        internal override Multiplication FactorOutPower(RationalNumber n, SimplifyOptions so = null)
        {
            // When the whole number is already a perfect nth power, it is returned as that power
            // times one.
            var oneForm = WriteWithRationalExponent(n, so);
            if (!oneForm.Error)
            {
                return oneForm.InsertMultiplicationRightIdentity();
            }
            if (Equals(NegativeOne))
            {
                return Multiplication.MakeError(new Explanation("Can not factor out power {0} from {1}.", n, this));
            }
            Node positive;
            if (IsNegative())
            {
                // A negative fraction first tries -1 times its magnitude, rewriting only the -1
                // factor as an nth power, and returns that product if it succeeds.
                if (Value % 1 != 0)
                {
                    var other = new Multiplication(-1, this.Negate(), leftChildParen: true);
                    var m = other.Apply(other.LeftChild, x => x.WriteWithRationalExponent(n, so)) as Multiplication;
                    if (m != null && !m.Error)
                    {
                        return m;
                    }
                }
                positive = FactorOut(-1);
                positive = positive.Apply(((Multiplication)positive).RightChild as RationalNumber, x => x.PrimeFactorization());
            } else {
                positive = PrimeFactorization();
            }
            if (positive is RationalNumber)
            {
                return Multiplication.MakeError(new Explanation("Can not factor out power {0} from prime {1}.", n, this));
            }
            // The power is factored out of the prime factorization, its left part is simplified to
            // a number, and that number is factored out of this. The left factor is then written
            // as an nth power. If the left part simplifies to 36 for 72 and n = 2, this gives
            // 36·2, with 36 rewritten as a square.
            var factoredPositive = positive.FactorOutPower(n, so);
            if (factoredPositive.Error)
            {
                return factoredPositive;
            }
            var thingToFactorOut = factoredPositive.LeftChild.Simplify();
            var ret = FactorOut(thingToFactorOut);
            return (Multiplication)ret.Apply(ret.LeftChild, x => x.WriteWithRationalExponent(n, so));
        }

        internal override IEnumerable<Exponentiation> MakeExponentiation()
        {
            // Tries each candidate exponent from smallest to largest and keeps only the rewrites
            // that succeed.
            return GetPossibleIntegerExponents().Select(x => WriteWithRationalExponent(x)).Where(ret => !ret.Error);
        }

        internal override IEnumerable<Multiplication> MakeMultiplication()
        {
            // A negative becomes -1 times its magnitude as one step. A positive becomes -1 times
            // its negation without folded steps. Zero gets neither, and every case then adds the
            // base class's splits.
            if (IsNegative())
            {
                var ret = new Multiplication(-1, -Value, true, true, false, true, null, null) { Explanation = new Explanation("Seperate negation") };
                yield return (Multiplication)ret.SkipIntermediateSteps(this, new Explanation("Seperate negation"), DifficultyMap.SepreateNegation);
            }
            else if (IsPositive())
            {
                var node = new Multiplication(-1, -Value, true, true, false, true, null, null) { Explanation = new Explanation("Double negation") };
                yield return node;
            }

            foreach (var f in base.MakeMultiplication())
            {
                yield return f;
            }
        }

        internal static RationalNumber Min(RationalNumber a, RationalNumber b)
        {
            // On a tie, b is returned.
            if (a.Value < b.Value)
            {
                return a;
            }
            return b;
        }

        internal override Node SortAndFactorLeadingNegativeStep(bool descend = true)
        {
            // Negatives other than -1 get their sign pulled out as a leading -1 factor.
            if (IsNegative() && !Equals(NegativeOne))
            {
                return FactorOut(NegativeOne);
            }
            return base.SortAndFactorLeadingNegativeStep(true);
        }

        internal override Node WithSeparatedLeadingNumber()
        {
            return this;
        }

        internal override Exponentiation WriteAsExponentiationForLogCalc(SimplifyOptions so = null)
        {
             // Positive integers use the largest possible exponent, the last one in the sorted
             // set: 8 has candidates {1, 3} and becomes 2^3.
             if (IsInteger() && IsPositive())
             {
                 return WriteWithRationalExponent(GetPossibleIntegerExponents().Last());
             }
             return base.WriteAsExponentiationForLogCalc();
        }

        internal override Node GetReciprocal()
        {
            // Plus and minus one are their own reciprocals, so the node is returned unchanged.
            if (Equals(NegativeOne) || Equals(One))
            {
                return this;
            }
            else if (IsInteger() && IsNegative())
            {
                // A negative integer becomes -1 times the reciprocal of its magnitude, shown with
                // an implied negative one and no parentheses on the right.
                var fo = FactorOut(NegativeOne);
                return (((Multiplication)fo.Apply(fo.RightChild, x => x.GetReciprocal())).SetImpliedNegativeOne(true)).SetRightChildParen(false);
            }
            return base.GetReciprocal();
        }

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }
            // Any options that earlier produced an error or no change are remembered and refused
            // at once. This depends on SimplifyOptions comparing equal across calls.
            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError("Not attempting simplification because it failed previously.");
            }
            var answer = SimplifyStepInternal(so);
            if (answer.Error || answer == this)
            {
                failedSimplifyAttempts.Add(so);
            }
            return answer;
        }

        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            return base.SimplifyStep(so);
        }

        internal Node ConvertToScientificNotationIfDesirable()
        {
            // Scientific notation is chosen exactly when the double's default string form uses an
            // exponent, meaning the value is very large or very small.
            var asDouble = ((double)Value).ToString();
            if (asDouble.Contains("E") || asDouble.Contains("e"))
            {
                return ToScientificNotation();
            }
            return this;
        }


        /// <summary>
        /// A constant has a one-point closed interval, whatever variable is given.
        /// </summary>
        internal override Interval GetMaxRange(Variable wrt)
        {
            return new Interval((double)Value, (double)Value, true, true);
        }
    }
}
