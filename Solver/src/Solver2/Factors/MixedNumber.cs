/*
 * Holds a mixed number as three unsigned parts: whole, numerator and denominator. The constructor
 * rejects a zero denominator. Ordering goes through a double approximation, while hashing uses the
 * three parts directly. A simplify step converts the mixed number into an improper Fraction of
 * RationalNumbers, with an explanation of the arithmetic. The To... methods render the parts for
 * each output format.
 */
using System;
using Solver.Solver2.Explanations;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Factors
{
    /// <summary>
    ///     A whole number with a fractional part.
    ///     Whole numbers 0 and above. Numerator and Denominator must be positive whole numbers greater than zero.
    ///     Examples of valid mixed numbers:
    ///	      0{1}/{2}
    ///		‐5{2}/{3}
    ///		 17{4}/{5}
    ///		0 0/5
    ///         0 5/-5
    ///         0 -5/-5
    ///         -0 5/5
    /// </summary>
    internal class MixedNumber : Factor, IComparable<MixedNumber>
    {
        /// <summary>
        /// All three parts are uint, so none can hold a negative value.
        /// </summary>
        internal readonly uint Whole;
        internal readonly uint Numerator;
        internal readonly uint Denominator;

        internal MixedNumber(uint whole, uint numerator, uint denominator, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            if (whole < 0)
                throw new ArgumentException("Whole part must be greater than zero.", "whole");
            if (numerator < 0)
                throw new ArgumentException("Numerator must be greater than zero.", "numerator");
            // A zero denominator throws ArgumentException, which keeps the division in
            // MakeDoubleApproximation finite.
            if (denominator <= 0)
                throw new ArgumentException("Denominator must be greater than zero.", "denominator");
            Whole = whole;
            Numerator = numerator;
            Denominator = denominator;
        }

        internal override Node Clone()
        {
            return new MixedNumber(Whole, Numerator, Denominator, this, Explanation);
        }

        /// <summary>
        /// Compares numeric values, so 0 1/2 and 0 2/4 order as equal even though their parts and
        /// hashes differ.
        /// </summary>
        public int CompareTo(MixedNumber other)
        {
            return MakeDoubleApproximation().CompareTo(other.MakeDoubleApproximation());
        }

        internal override double MakeDoubleApproximation()
        {
            // Example: for 2 3/4, 3/4.0 gives 0.75, and adding 2 gives 2.75. A zero numerator
            // gives just the whole part.
            var fractionalPart = Numerator/(double) Denominator;
            return Whole + fractionalPart;
        }

        internal new static MixedNumber MakeError(Explanation expl)
        {
            // Error value that carries the explanation and the Error flag; its parts are fixed
            // values.
            return new MixedNumber(42, 1, 2, null, expl) {Error = true};
        }

        public override int GetHashCode()
        {
            // Hashes the type together with each part, so equal values with different parts, such
            // as 1/2 and 2/4, hash differently.
            return MakeHash(typeof(MixedNumber), Whole.GetHashCode(), Numerator.GetHashCode(), Denominator.GetHashCode());
        }

        internal Fraction ConvertToImproperFraction()
        {
            // The new numerator is Denominator*Whole + Numerator, placed over the same
            // denominator: 2 3/4 gives 4*2+3 = 11 over 4. The explanation fills {1} to {4} with
            // the denominator, the whole part, the numerator and the new numerator, in that order.
            var numer = new RationalNumber(Denominator*Whole + Numerator);
            var denom = new RationalNumber(Denominator);
            return new Fraction(numer, denom, false, false, this,
                new Explanation("Convert the mixed number {0} into an improper fraction first by multiplying the denominator ({1}) by the whole number part ({2}) and add the numerator ({3}) to get the new numerator. Place the new numerator ({4}) over the old denominator ({1}).", this, denom, new RationalNumber(Whole), new RationalNumber(Numerator), numer));
        }

        public override string ToString()
        {
            // 2 3/4 prints as 2{3}/{4}; ToAsciiMath reuses this text.
            return Whole + "{" + Numerator + "}/{" + Denominator + "}";
        }

        public override String ToAsciiMath()
        {
            return ToString();
        }

        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            var indent = new string(' ', depth);
            return indent + "<mrow><mn>" + Whole + "</mn>" + "<mfrac><mn>" + Numerator + "</mn><mn>" + Denominator + "</mn></mfrac></mrow>\n";
        }
        public override string ToSolverFormatUndecorated()
        {
            // 2 3/4 becomes +MIXED2,3/4ENDMIXED.
            return "+MIXED" + Whole + "," + Numerator + "/" + Denominator + "ENDMIXED";
        }
        public override string ToLatex()
        {
            return Whole + @"{\frac{" + Numerator + "}{" + Denominator + @"}}";
        }

        public override string ToSeoText(Solver.Solver2.Explanations.SeoTextOptions options)
        {
            return Whole + " " + Numerator + "/" + Denominator;
        }

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            // A simplify step always replaces the mixed number with its improper fraction.
            return ConvertToImproperFraction();
        }
    }
}
