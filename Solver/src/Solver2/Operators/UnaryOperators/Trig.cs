/*
 * Models the six trig functions as expression-tree nodes. It builds them from a type string,
 * rewrites them into sines and cosines, and finds values in three ways: exactly from per-type
 * tables, numerically through Math, or by matching a numeric result to a common surd through a
 * shared static table. It also reduces angles by removing full turns and applying reference
 * angles. SimplifyStep runs these rewrites in a fixed order, returns the first that changes the
 * node, and remembers the option sets for which nothing changed. Whether an angle is in degrees or
 * radians comes from UseRadians, or from the argument when that is null. Each rewrite records its
 * explanation by calling SkipIntermediateSteps on the new node.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solver2.Operators.UnaryOperators
{
    /// <summary>
    /// Represents the trigonometric functions: sin, cos, tan, sec, csc, cot
    /// </summary>
    internal abstract class Trig : Function
    {
        /// <summary>
        /// Maps numeric values, rounded to ApproximateDigits places, to the exact node they come
        /// from; both signs are stored. The static constructor fills it and
        /// ApproximateValueOrExactIfClose reads it. Add throws on a duplicate key, so every value
        /// and its negation must round to a distinct key.
        /// </summary>
        private static readonly SortedDictionary<decimal, Node> ApproximateValueToExact =
            new SortedDictionary<decimal, Node>();

        /// <summary>
        /// GetReferenceAngle produces these and ApplyReferenceAngle reads them. One to Four are
        /// open quadrants, the four axis values are angles that lie on an axis, and Unknown goes
        /// with a failed reference angle. ApplyReferenceAngle handles only Two, Three, Four,
        /// NegativeX and NegativeY; every other value makes it return an error.
        /// </summary>
        internal enum Quadrant
        {
            Unknown = 0,
            One = 1,
            Two = 2,
            Three = 3,
            Four = 4,
            PositiveX = 5,
            PositiveY = 6,
            NegativeX = 7,
            NegativeY = 8,
        };

        /// <summary>
        /// Null means the unit is worked out from the argument by DetermineIfInRadians.
        /// RemoveFullRotations and GetReferenceAngle treat a rational argument as degrees unless
        /// this is exactly true.
        /// </summary>
        public bool? UseRadians;

        /// <summary>
        /// ApplyInverse compares this with the runtime type of an InverseTrig argument; on a match,
        /// f(f⁻¹(x)) collapses to x.
        /// </summary>
        internal Type Inverse;

        /// <summary>
        /// ApplyEvenOrOddIdentity checks IsOdd first and then IsEven; when neither is set, the
        /// identity returns an error.
        /// </summary>
        internal bool IsOdd;

        internal bool IsEven;

        /// <summary>
        /// RadianRule and RadianRuleNegative are the patterns that RemoveFullRotations and
        /// GetReferenceAngle match against the argument to pull out the rational pieces bound to
        /// "a" and "b". The negative form is tried only by RemoveFullRotations.
        /// </summary>
        internal Node RadianRule = Node.Make("{api}/{b}");
        internal Node RadianRuleNegative = Node.Make("-{api}/{b}");

        /// <summary>
        /// Used both when the lookup keys are built and when an approximation is looked up, so the
        /// keys and queries round alike; for example, √2/2 ≈ 0.70710678 becomes 0.7071.
        /// </summary>
        private const int ApproximateDigits = 4;

        #region Constructors a new Trig function.

        /// <summary>
        /// Creates a trig function using the argument.
        /// The argument is assumed to be in radians, unless specified
        /// otherwise with useRadians.
        /// </summary>
        /// <param name="type">"sin" "cos" "tan" "sec" "csc" or "cot"</param>
        /// <param name="arg">argument (angle)</param>
        /// <param name="useRadians">whether or not to interpret arg to be in radians</param>
        internal Trig(
                string type,
                Node arg,
                bool? useRadians,
                Node stepParent = null,
                Explanation explanation = null) :
            base(type, arg, stepParent, explanation)
        {
            // Stored as given; null defers the degree/radian decision to DetermineIfInRadians on
            // each call of IsArgInRadians.
            UseRadians = useRadians;
        }

        #endregion Trig(string type, Node arg, bool? useRadians)

        #region Returns a dictionary of exact values of sin, cos, and tan.

        /// <summary>
        /// Returns a dictionary of exact values of sin, cos, and tan.
        /// The keys are radian expressions and the
        /// values are an exact value of sin, cos, or tan.
        /// </summary>
        /// <returns></returns>
        internal System.Collections.Generic.Dictionary<Node, Node> ExactValues()
        {
            // Picks the static table of the matching subclass by type string. An unknown type gets
            // a fresh empty dictionary, so any TryGetValue on it simply misses.
            switch (Type)
            {
                case "sin":
                    return Sin.ExactValues;
                case "cos":
                    return Cos.ExactValues;
                case "tan":
                    return Tan.ExactValues;
                case "sec":
                    return Sec.ExactValues;
                case "csc":
                    return Csc.ExactValues;
                case "cot":
                    return Cot.ExactValues;
                default:
                    return new Dictionary<Node, Node>();
            }
        }

        #endregion Dictionary<Node,Node> ExactValues

        #region Returns the name of the trig function's type.

        /// <summary>
        /// Returns the name of the trig function's type.
        /// For example,
        /// sine for sin,
        /// cosine for cos,
        /// tangent for tan.
        /// </summary>
        /// <returns></returns>
        internal string TypeName()
        {
            // Used inside explanation text by ApplyReferenceAngle and ApplyInverse. An unknown
            // type gives an empty string, so that text just has a gap.
            switch (Type)
            {
                case "sin":
                    return "sine";

                case "cos":
                    return "cosine";

                case "tan":
                    return "tangent";

                case "sec":
                    return "secant";

                case "csc":
                    return "cosecant";

                case "cot":
                    return "cotangent";

                default:
                    return "";
            }
        }

        #endregion string TypeName()

        #region Get type of trig node

        internal string getType()
        {
            return this.Type;
        }

        #endregion

        #region A method to identify the trig type and make an specific object of it.

        /// <summary>
        /// Returns a trig function with the indicated type, null if type is unknown.
        /// </summary>
        /// <param name="type">"sin" "cos" "tan" "sec" "csc" or "cot"</param>
        /// <returns></returns>
        internal static Trig MakeTrig(string type, Node arg, bool? useRadians = null)
        {
            // Factory keyed on the same strings as Type. An unknown string returns null rather
            // than an error node, so callers must check for null. Leaving useRadians null lets
            // each new node detect its unit from the argument.
            switch (type)
            {
                case "sin":
                    return new Sin(arg, useRadians);
                case "cos":
                    return new Cos(arg, useRadians);
                case "tan":
                    return new Tan(arg, useRadians);
                case "sec":
                    return new Sec(arg, useRadians);
                case "csc":
                    return new Csc(arg, useRadians);
                case "cot":
                    return new Cot(arg, useRadians);
                default:
                    return null;
            }
        }

        #endregion Trig MakeTrig(string type,Node arg,bool? useRadians)

        #region A method to transform a tangent to a sine and cosine.

        /// <summary>
        /// Transforms tan to sin/cos.
        /// </summary>
        /// <returns></returns>
        internal Node ToSinOrCos()
        {
            // Sin and Cos come back as the same instance. The other four become a Fraction whose
            // stepParent is this node, so the explanation chain links back to the original
            // function.
            if (this is Sin)
            {
                return this;
            }
            else if (this is Cos)
            {
                return this;
            }
            else if (this is Tan)
            {
                // The new Sin and Cos keep this node's UseRadians, so the angle is read in the
                // same unit after the rewrite.
                return new Fraction(new Sin(Arg, UseRadians), new Cos(Arg, UseRadians), stepParent: this, explanation: new Explanation("Write {0} in sines and cosines using the quotient identity.", this));
            }
            else if (this is Csc)
            {
                // The reciprocal identity uses a numerator of 1: csc becomes 1/sin and, below, sec
                // becomes 1/cos.
                return new Fraction(RationalNumber.One, new Sin(Arg, UseRadians), stepParent: this, explanation: new Explanation("Apply the reciprocal identity to {0}.", this));
            }
            else if (this is Sec)
            {
                return new Fraction(RationalNumber.One, new Cos(Arg, UseRadians), stepParent: this, explanation: new Explanation("Apply the reciprocal identity to {0}.", this));
            }
            else if (this is Cot)
            {
                return new Fraction(new Cos(Arg, UseRadians), new Sin(Arg, UseRadians), stepParent: this, explanation: new Explanation("Write {0} in sines and cosines using the quotient identity.", this));
            }
            else
            {
                // Reached only by a Trig subclass outside the six shown; the result is a flagged
                // Sin error node (see MakeError).
                return MakeError("Unknown trig function.");
            }
        }

        #endregion Node ToSinCos

        #region Evaluates a trig function approximately.

        /// <summary>
        /// Returns the approximate value of the function, even if the <see cref="Arg"/> has variables.
        /// </summary>
        /// <returns></returns>
        internal RationalNumber ApproximateValue(SimplifyOptions so = null)
        {
            // Default options are used when none are passed; ForceRadians on them decides whether
            // degree conversion is skipped.
            if (so == null) so = new SimplifyOptions();

            // An entry in the exact table that is flagged Error marks an angle where the function
            // is undefined, so no number is produced. A usable exact entry falls through to
            // numeric evaluation anyway.
            if (ExactValues().TryGetValue(Arg, out var exact))
            {
                if (exact.Error) return RationalNumber.MakeError("Cannot find approximate value.");
            }

            // NaN here means the argument, for example one holding variables, could not be reduced
            // to a number.
            double argDouble = Arg.MakeDoubleApproximation();
            if (double.IsNaN(argDouble)) return RationalNumber.MakeError(new Explanation("Arg is not approximable: {0}", this));
            double arg = argDouble;

            // If it's in degrees, convert to radians because .NET uses radians.
            if (!IsArgInRadians() && !so.ForceRadians) arg = Math.PI * arg / 180;

            // Every branch below either assigns this or returns early.
            RationalNumber result = RationalNumber.Zero;
            if (this is Sin)
            {
                // Math works in doubles, and the result is cast to decimal to build the
                // RationalNumber.
                result = new RationalNumber((decimal)Math.Sin(arg));
            }
            else if (this is Cos)
            {
                result = new RationalNumber((decimal)Math.Cos(arg));
            }
            else if (this is Tan)
            {
                var tan = Math.Tan(arg);
                // Math.Tan returns NaN for an infinite or NaN input, so such an argument is
                // reported as not approximable.
                if (double.IsNaN(tan)) return RationalNumber.MakeError(new Explanation("Arg is not approximable: {0}", this));
                result = new RationalNumber((decimal)tan);
            }
            else
            {
                // csc, sec and cot are computed as 1/sin, 1/cos and 1/tan. An exact zero divisor
                // gives an error; for example, csc(0) has sin 0 = 0.
                double d;
                if (this is Csc)
                {
                    d = Math.Sin(arg);
                }
                else if (this is Sec)
                {
                    d = Math.Cos(arg);
                }
                else
                {
                    d = Math.Tan(arg);
                }
                if (d == 0) return RationalNumber.MakeError(new Explanation("Arg is not approximable: {0}", this));
                else if (double.IsNaN(d)) return RationalNumber.Zero;
                else result = new RationalNumber((decimal)(1 / d));
            }
            // Attaches the explanation and this node as the step parent; the returned Node is cast
            // back, since the caller expects a RationalNumber.
            return (RationalNumber)result.SkipIntermediateSteps(this, new Explanation("Evaluate {0} to get {1}.", this, result));
        }

        #endregion RationalNumber ApproximateValue

        #region Returns an exact value for the trig node if any exist.

        /// <summary>
        /// Table entries flagged Error (undefined angles) are not returned. A usable entry is
        /// cloned so the shared static table node is never linked into this tree by
        /// SkipIntermediateSteps.
        /// </summary>
        internal Node ExactValue()
        {
            if (ExactValues().TryGetValue(Arg, out var exact))
            {
                if (!exact.Error)
                {
                    exact = exact.Clone();
                    return exact.SkipIntermediateSteps(this, new Explanation("The exact value of {0} is {1}.", this, exact));
                }
            }

            return Node.MakeError("Cannot find exact value");
        }

        #endregion Node ExactValue()

        /// <summary>
        /// Fills ApproximateValueToExact with six values and their negations, 12 keys in all. For
        /// example, √3 ≈ 1.7320508 gives the keys 1.7321 → √3 and -1.7321 → -√3. The six rounded
        /// values (0.7071, 1.4142, 1.7321, 0.5774, 0.8660, 0.5) are distinct, so Add does not
        /// throw.
        /// </summary>
        static Trig()
        {
            List<Node> exact = new List<Node>
            {
                Node.Make("{√2}/{2}"),
                Node.Make("√2"),
                Node.Make("√3"),
                Node.Make("{√3}/{3}"),
                Node.Make("{√3}/{2}"),
                Node.Make("{1}/{2}")
            };
            foreach (var val in exact)
            {
                // Math.Round with the default to-even midpoint rule, then a cast to decimal;
                // decimal.Round in ApproximateValueOrExactIfClose uses the same rule.
                decimal value = (decimal)Math.Round(val.MakeDoubleApproximation(), ApproximateDigits);
                ApproximateValueToExact.Add(value, val);
                ApproximateValueToExact.Add(-value, val.Negate());
            }
        }

        #region Tries to replace an approximate value with an exact value.

        /// <summary>
        /// Evaluates numerically and returns the exact node when the rounded result is a table key.
        /// For example, sin(60°) gives Math.Sin(π/3) = 0.8660254 → 0.8660 → √3/2. A value not in
        /// the table, such as sin(10°) ≈ 0.1736, is returned as the approximation.
        /// </summary>
        internal Node ApproximateValueOrExactIfClose(SimplifyOptions so = null)
        {
            if (so == null) so = new SimplifyOptions();

            // Get the approximate value
            Solver2.Factors.RationalNumber approximate = ApproximateValue(so);
            // Rounded to the same number of places as the keys so that a lookup can hit.
            decimal min = decimal.Round(approximate.Value, ApproximateDigits);

            // If it is close to an exact value, clone that exact value and return it
            if (ApproximateValueToExact.TryGetValue(min, out var exact))
            {
                // Cloned so the shared table node is not given a parent in this tree.
                exact = exact.Clone();
                exact = exact.SkipIntermediateSteps(this, new Explanation("Evaluate {0} to get {1}.", this, exact));
                return exact;
            }

            return approximate;
        }

        #endregion RationalNumber TryConversionFromDouble

        /// <summary>
        /// Replace approximate values of pi with exact values of pi.
        /// </summary>
        /// <returns></returns>
        internal Node ReplacePiApproximateValueWithExact()
        {
            // Only a plain rational argument, not a Degree, is considered. A value that rounds to
            // ±3.14 at two places is replaced by ±pi; for example, 3.1416 becomes pi and 3.15 is
            // left alone. When nothing matches, this instance itself is returned, which callers
            // detect by reference.
            Trig result = this;
            if (Arg is RationalNumber argRational && !(argRational is Degree))
            {
                if (decimal.Round(argRational.Value, 2) == 3.14m)
                {
                    result = (Trig)ReplaceArg(Constant.Pi, false);
                    result.SkipIntermediateSteps(this, new Explanation("Replace the approximate value of {0} with the exact value {1}.", Arg, Constant.Pi));
                }

                if (decimal.Round(argRational.Value, 2) == -3.14m)
                {
                    result = (Trig)ReplaceArg((Constant.Pi).Negate(), false);
                    result.SkipIntermediateSteps(this, new Explanation("Replace the approximate value of {0} with the exact value {1}.", Arg, Constant.Pi));
                }
            }
            return result;
        }

        #region Removes full rotations from the angle

        /// <summary>
        /// Returns a trig function equivalent to the
        /// original except all full rotations (2n*pi) or
        /// (n * 360 degrees) are removed from the argument.
        /// </summary>
        /// <returns></returns>
        internal Trig RemoveFullRotations()
        {
            // A rational argument counts as degrees unless UseRadians is true. Angles with |v| <
            // 360 are returned unchanged, including negatives such as -30. Otherwise the remainder
            // keeps the dividend's sign, so 750 → 30 and -750 → -30 → 330.
            if (Arg is RationalNumber rat && UseRadians != true) // Arg is rational number
            {
                if (Math.Abs(rat.Value) < 360)
                {
                    return this;
                }
                RationalNumber angle = new RationalNumber(rat.Value % 360);
                if (angle.Value < decimal.Zero)
                {
                    angle = new RationalNumber(angle.Value + 360);
                }
                // The explanation says "Add" for a negative start angle and "Remove" for a
                // positive one.
                return (Trig)CopyAndReplaceArg(angle).SkipIntermediateSteps(this, new Explanation((rat.IsNegative() ? "Add" : "Remove") + " full rotations of {0}° until the angle is between {1}° and {0}°.", 360, RationalNumber.Zero));
            }

            // Both pieces must be RationalNumbers and b may not be zero. Both are optional, so
            // forms with a or b left out can still match, and a missing piece defaults to one
            // below.
            MatchObject ro = new MatchObject();
            ro.AddRuleIsType<RationalNumber>("a");
            ro.AddRuleIsType<RationalNumber>("b", x => !x.Equals(RationalNumber.Zero));
            ro.MakeOptional(new Variable("a"));
            ro.MakeOptional(new Variable("b"));

            bool negative = false;
            // The positive pattern is tried first; negative records that only the leading-minus
            // pattern could match.
            MatchObject match = RadianRule.Match(Arg, ro).FirstOrDefault();
            if (match == null)
            {
                negative = true;
                match = RadianRuleNegative.Match(Arg, ro).FirstOrDefault();
            }
            if (match != null) // Arg = (+a/b)*pi or (-a/b)*pi
            {
                match.TryGetMatch("a", out RationalNumber aRat); // This could be a or -a
                match.TryGetMatch("b", out RationalNumber bRat);
                // Pieces missing from the match default to one.
                aRat = aRat ?? RationalNumber.One;
                bRat = bRat ?? RationalNumber.One;
                if (negative)
                {
                    aRat = (RationalNumber)aRat.Negate();
                }

                // A positive match with |a/b| < 2 is already within one turn. A negative match
                // always goes on, so it is shifted up into a positive angle.
                if (Math.Abs(aRat.Value / bRat.Value) < 2 && !negative) // -2 < a/b < 2
                {
                    return this;
                }
                // At this point, angle is either less than -2 or more than 2 (inlcuding the negative option). Remove full rotations.
                RationalNumber angle = new RationalNumber(aRat.Value % (2 * bRat.Value));
                // The remainder keeps a's sign: 9π/4 gives 9 % 8 = 1 (π/4), 4π gives 4 % 2 = 0
                // (replaced by zero here), and a negated -π/4 gives -1 % 8 = -1.
                if (angle.Equals(RationalNumber.Zero))
                {
                    return (Trig)CopyAndReplaceArg(RationalNumber.Zero).SkipIntermediateSteps(this, new Explanation("{0} is a full rotation so replace with {1}.", Arg, RationalNumber.Zero));
                }
                // The coefficient becomes angle/b, reduced. When it is negative, 2 (one turn in
                // units of pi) is added; for example, -1/4 becomes 7/4, which later gives 7π/4.
                var fraction = new Fraction(angle, bRat);
                fraction = fraction.Reduce(true);
                if (fraction.IsNegative() || fraction.HasLeadingNegative())
                {
                    fraction = (Fraction)new Addition(2, fraction).Simplify();
                }
                // A numerator of one gives pi/b rather than 1·pi/b; otherwise an implied product
                // n·pi is built over b.
                if (fraction.Numerator.Equals(RationalNumber.One))
                {
                    fraction = (Fraction)fraction.ReplaceLeft(new Constant("pi"));
                }
                else
                {
                    fraction = (Fraction)fraction.ReplaceLeft(new Multiplication(fraction.Numerator, new Constant("pi"), impliedOperator: true));
                }
                // The fraction is kept as is when ApplyRightIdentity reports an error.
                Node simplified = fraction.ApplyRightIdentity();
                if (simplified.Error)
                {
                    simplified = fraction;
                }
                return (Trig)CopyAndReplaceArg(simplified).SkipIntermediateSteps(this, new Explanation((negative ? "Add" : "Remove") + " full rotations of {0} until the angle is between {1} and {0}.", new Multiplication(2, Constant.Pi, MultiplicationType.Implied), RationalNumber.Zero));
            }

            // Arguments that are neither rational nor a match for the patterns, such as a
            // variable, give an error; ApplyReferenceAngle then fails too.
            return MakeError(new Explanation("Cannot remove rotations"));
        }

        #endregion Node RemoveFullRotations

        #region Finds the reference angle

        /// <summary>
        /// Returns the reference angle and which quadrant the angle is in
        /// </summary>
        /// <returns></returns>
        internal Tuple<Node, Quadrant> GetReferenceAngle(SimplifyOptions so = null)
        {
            // Degree branch. A negative value is shifted by one turn, which expects it to already
            // lie above -360; ApplyReferenceAngle runs RemoveFullRotations first for this reason.
            // For example, 150 gives (30, Two), 225 gives (45, Three), and -30 → 330 gives (30,
            // Four).
            if (Arg is RationalNumber argRat && UseRadians != true)
            {
                if (argRat.Value < decimal.Zero)
                {
                    argRat = new RationalNumber(360 + argRat.Value);
                }
                if (argRat.Equals(RationalNumber.Zero))
                {
                    // Angles on an axis get their own quadrant values: 0 gives PositiveX, 90
                    // PositiveY, 180 NegativeX and 270 NegativeY.
                    return new Tuple<Node, Quadrant>(RationalNumber.Zero, Quadrant.PositiveX);
                }
                if (argRat.Value < 90)
                {
                    return new Tuple<Node, Quadrant>(argRat, Quadrant.One);
                }
                if (argRat.Value == 90)
                {
                    return new Tuple<Node, Quadrant>(new RationalNumber(90), Quadrant.PositiveY);
                }
                if (argRat.Value < 180)
                {
                    return new Tuple<Node, Quadrant>(new RationalNumber(180 - argRat.Value), Quadrant.Two);
                }
                if (argRat.Value == 180)
                {
                    return new Tuple<Node, Quadrant>(RationalNumber.Zero, Quadrant.NegativeX);
                }
                if (argRat.Value < 270)
                {
                    return new Tuple<Node, Quadrant>(new RationalNumber(argRat.Value - 180), Quadrant.Three);
                }
                if (argRat.Value == 270)
                {
                    return new Tuple<Node, Quadrant>(new RationalNumber(90), Quadrant.NegativeY);
                }
                return new Tuple<Node, Quadrant>(new RationalNumber(360 - argRat.Value), Quadrant.Four);
            }

            // Radian branch. Only the positive pattern is tried here, so a negative angle must
            // show up as a negative a.
            MatchObject ro = new MatchObject();
            ro.AddRuleIsType<RationalNumber>("a");
            ro.AddRuleIsType<RationalNumber>("b", x => !x.Equals(RationalNumber.Zero));
            ro.MakeOptional(new Variable("a"));
            ro.MakeOptional(new Variable("b"));

            // Arg = a*pi/b
            MatchObject match = RadianRule.Match(Arg, ro).FirstOrDefault();
            if (match != null)
            {
                match.TryGetMatch("a", out RationalNumber aRat);
                match.TryGetMatch("b", out RationalNumber bRat);
                aRat = aRat ?? RationalNumber.One;
                bRat = bRat ?? RationalNumber.One;
                decimal argValue = aRat.Value / bRat.Value;
                // A negative coefficient is shifted by one turn: a becomes 2b + a. For example,
                // -π/3 has a = -1, b = 3, which gives a = 5 and 5π/3.
                if (argValue < decimal.Zero)
                {
                    aRat = new RationalNumber(2 * bRat.Value + aRat.Value);
                    argValue = aRat.Value / bRat.Value;
                }

                if (argValue == decimal.Zero)
                {
                    return new Tuple<Node, Quadrant>(RationalNumber.Zero, Quadrant.PositiveX);
                }
                // Below π/2 the angle is in the first quadrant, and the reference angle is taken
                // from the match instead of being rebuilt.
                if (argValue < 0.5m)
                {
                    return new Tuple<Node, Quadrant>(match.Steps, Quadrant.One);
                }
                if (argValue == 0.5m)
                {
                    return new Tuple<Node, Quadrant>(Constant.Pi, Quadrant.PositiveY);
                }
                // Second quadrant: the reference is (b − a)π/b. For example, 2π/3 gives π/3 and
                // 5π/6 gives π/6.
                if (argValue < 1)
                {
                    RationalNumber a = new RationalNumber(bRat.Value - aRat.Value);
                    if (a.Equals(RationalNumber.One))
                    {
                        return new Tuple<Node, Quadrant>(new Fraction(Constant.Pi, bRat), Quadrant.Two);
                    }
                    return new Tuple<Node, Quadrant>(new Fraction(new Multiplication(a, Constant.Pi, impliedOperator: true), bRat), Quadrant.Two);
                }
                if (argValue == 1)
                {
                    return new Tuple<Node, Quadrant>(RationalNumber.Zero, Quadrant.NegativeX);
                }
                // Third quadrant: the reference is (a − b)π/b. For example, 7π/6 gives π/6.
                if (argValue < 1.5m)
                {
                    RationalNumber a = new RationalNumber(aRat.Value - bRat.Value);
                    if (a.Equals(RationalNumber.One))
                    {
                        return new Tuple<Node, Quadrant>(new Fraction(Constant.Pi, bRat), Quadrant.Three);
                    }
                    return new Tuple<Node, Quadrant>(new Fraction(new Multiplication(a, Constant.Pi, impliedOperator: true), bRat), Quadrant.Three);
                }
                if (argValue == 270)
                {
                    return new Tuple<Node, Quadrant>(Constant.Pi, Quadrant.NegativeY);
                }
                // Everything left is treated as the fourth quadrant, with reference (2b − a)π/b.
                // For example, 5π/3 gives π/3 and 7π/4 gives π/4.
                RationalNumber b = new RationalNumber(2 * bRat.Value - aRat.Value);
                if (b.Equals(RationalNumber.One))
                {
                    return new Tuple<Node, Quadrant>(new Fraction(Constant.Pi, bRat), Quadrant.Four);
                }
                return new Tuple<Node, Quadrant>(new Fraction(new Multiplication(b, Constant.Pi, impliedOperator: true), bRat), Quadrant.Four);
            }

            // Callers must check the Error flag on Item1; Unknown goes with it.
            return new Tuple<Node, Quadrant>(MakeError("Cannot find reference angle."), Quadrant.Unknown);
        }

        #endregion Tuple<Node, Quadrant> GetReferenceAngle()

        #region A method to apply the reference angle.

        /// <summary>
        /// Full turns are removed first so the angle lies within one turn. When the reference
        /// equals the argument (first quadrant), the rotation-reduced node is returned as is.
        /// Otherwise the function of the reference angle is built and negated according to the
        /// quadrant's sign rule; for example, cos(150°) becomes -cos(30°) and tan(225°) becomes
        /// tan(45°).
        /// </summary>
        internal Node ApplyReferenceAngle(SimplifyOptions so = null)
        {
            if (so == null) so = new SimplifyOptions();
            Trig toTest = RemoveFullRotations();
            if (!toTest.Error)
            {
                var reference = toTest.GetReferenceAngle(so);
                if (!reference.Item1.Error)
                {
                    // If the angle is the same, there's nothing to do
                    if (reference.Item1.Equals(toTest.Arg)) return toTest;
                    Trig trig = (Trig)toTest.CopyAndReplaceArg(reference.Item1);
                    Node result = null;
                    string adjust = "";
                    // Only sin and csc stay positive in Two and NegativeX, only tan and cot in
                    // Three and NegativeY, and only cos and sec in Four. Any other quadrant leaves
                    // result null, which leads to the error below.
                    switch (reference.Item2)
                    {
                        case Quadrant.Two:
                        case Quadrant.NegativeX:
                            if (trig is Sin || trig is Csc)
                            {
                                result = trig;
                            }
                            else
                            {
                                adjust = " Make the expression negative because " + trig.TypeName() + " is negative in the second quadrant.";
                                result = trig.Negate();
                            }
                            break;

                        case Quadrant.Three:
                        case Quadrant.NegativeY:
                            if (trig is Tan || trig is Cot)
                            {
                                result = trig;
                            }
                            else
                            {
                                adjust = " Make the expression negative because " + trig.TypeName() + " is negative in the third quadrant.";
                                result = trig.Negate();
                            }
                            break;

                        case Quadrant.Four:
                            if (trig is Cos || trig is Sec)
                            {
                                result = trig;
                            }
                            else
                            {
                                adjust = " Make the expression negative because " + trig.TypeName() + " is negative in the fourth quadrant.";
                                result = trig.Negate();
                            }
                            break;
                    }
                    if (result != null)
                    {
                        // The step parent is toTest, so a rotation step taken above stays in the
                        // explanation chain.
                        return result.SkipIntermediateSteps(toTest, new Explanation("Apply the reference angle by finding the angle with equivalent trig values in the first quadrant." + adjust));
                    }
                }
            }
            return Node.MakeError(new Explanation("Could not apply reference angle"));
        }

        #endregion Node ApplyReferenceAngle()

        #region Create a trig function with an error

        /// <summary>
        /// Returns a sine function of the variable "error"
        /// that is marked as an error and carries the given explanation.
        /// </summary>
        /// <returns></returns>
        internal static Trig MakeError(Explanation expl)
        {
            // Error nodes are Sin instances with the Error flag set, so callers must test Error,
            // not the runtime type.
            return new Sin(new Variable("error"), null) { Explanation = expl, Error = true };
        }

        #endregion Trig MakeError()

        #region Takes the inverse of the inverse function.

        /// <summary>
        /// Collapses f(g(x)) to x only when g's runtime type equals Inverse. SimplifyStepInternal
        /// calls this before ApplyInverseTrig, so matching pairs collapse rather than going through
        /// the triangle rewrite.
        /// </summary>
        internal Node ApplyInverse()
        {
            if (Arg is InverseTrig inv)
            {
                if (inv.GetType() == Inverse)
                {
                    return inv.Arg.SkipIntermediateSteps(this, new Explanation("The functions " + TypeName() + " and " + inv.TypeName() + " are inverses."));
                }
            }
            return Node.MakeError(new Explanation("Argument is not an inverse function"));
        }

        #endregion

        #region Applies the inverse of the argument

        /// <summary>
        /// Handles any inverse trig argument. It builds a fraction from this subclass's
        /// GetNumerator and GetDenominator, which read the triangle that the inverse describes; the
        /// explanation names the triangle's sides through GetOpposite and GetAdjacent.
        /// </summary>
        internal Node ApplyInverseTrig()
        {
            if (Arg is InverseTrig inverse)
            {
                Node result = new Fraction(GetNumerator(inverse), GetDenominator(inverse));
                result.SkipIntermediateSteps(this, new Explanation("Draw a triangle in the plane with vertices ({0},{1}), ({0},0), and the origin.  Then {2} is the angle between the positive x-axis and the ray beginning at the origin and passing through ({0},{1}).  Therefore, {3} is {4}.", inverse.GetOpposite(), inverse.GetAdjacent(), inverse, this, result));
                return result;
            }
            return Node.MakeError("Argument is not an inverse trig function.");
        }

        #endregion

        /// <summary>
        /// Each subclass supplies the triangle-side expressions whose ratio is its value at the
        /// angle of the given inverse function.
        /// </summary>
        internal abstract Node GetNumerator(InverseTrig inverseTrig);

        internal abstract Node GetDenominator(InverseTrig inverseTrig);

        /// <summary>
        /// This is overridden in trig functions other than sin and cos to instead
        /// return sin or cos (fraction).
        /// </summary>
        /// <returns></returns>
        internal virtual Node AsSinAndCos()
        {
            // Returning this signals "no rewrite" to SimplifyStepInternal, which compares results
            // by reference.
            return this;
        }

        #region For trig functions that are undefined, returns an undefined function of the same type.

        /// <summary>
        /// Returns a trig function of the same type with <see cref="StatusEnum.Undefined"/>.
        /// </summary>
        /// <returns></returns>
        internal Node CheckIfUndefined()
        {
            // Sin and Cos are returned as is. Every other function is rewritten through
            // AsSinAndCos and checked as a Fraction, so its override must return a Fraction or the
            // cast throws.
            if (Status == StatusEnum.Undefined) return this;
            if (this is Sin || this is Cos) return this;
            return ((Fraction)AsSinAndCos()).CheckIfUndefined();
        }

        #endregion Trig CheckIfUndefined()

        #region X=X

        internal override bool ValueEquals(Node obj)
        {
            // Nodes equal under Equals also need the same degree/radian reading, so sin(30) in
            // degrees and sin(30) in radians differ.
            return Equals(obj) && obj is Trig && IsArgInRadians() == ((Trig)obj).IsArgInRadians();
        }

        #endregion

        #region Determines whether to assume the argument is in radians or degrees.

        /// <summary>
        /// Returns UseRadians if it has been set with the constructor.
        /// Otherwise false if the argument is shown to be a degree value,
        /// true otherwise.
        /// </summary>
        /// <returns></returns>
        internal bool IsArgInRadians()
        {
            // An explicit UseRadians always wins over detection.
            return UseRadians ?? DetermineIfInRadians();
        }

        /// <summary>
        /// A Degree argument means degrees. An argument that cannot become a rational number means
        /// radians. A rational argument is formatted in solver format and passed to
        /// ConversionOper.InDegrees, which decides.
        /// </summary>
        private bool DetermineIfInRadians()
        {
            // Argument is a degree value, so it is not in radians.
            if (Arg is Degree) return false;

            // Check if the argument is a rational number
            RationalNumber rational = Arg.MakeRationalNumber();
            if (rational.Error) return true;

            // Convert the rational number to a string and see if it is in degrees
            return !(new Solver.BasicMath.ConversionOper(rational.ToSolverFormat(), new Solver.Input.ProblemInfo())).InDegrees();
        }

        #endregion

        #region Simplification

        /// <summary>
        /// Option sets for which simplification gave an error or no change are recorded, so a
        /// repeat call with the same options returns an error at once instead of running the whole
        /// chain again.
        /// </summary>
        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null) so = new SimplifyOptions();
            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError("Not attempting simplification because it failed previously.");
            }
            var result = SimplifyStepInternal(so);
            if (result.Error || result == this)
            {
                failedSimplifyAttempts.Add(so);
            }
            return result;
        }

        /// <summary>
        /// The order matters. Inverse pairs collapse before the pi fix and before the argument is
        /// simplified; full turns are removed before the exact lookup, so sin(390°) finds sin(30°);
        /// the reference angle comes before approximation, so sin(150°) stays exact. Approximation
        /// returns whenever it succeeds, so the option-driven identities below run only when it
        /// fails, for example when the argument has variables.
        /// </summary>
        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            if (so == null) so = new SimplifyOptions();

            // Basic simplification steps

            Node result = ApplyInverse();
            if (!result.Error)
            {
                return result;
            }

            result = ReplacePiApproximateValueWithExact();
            if (!result.Error && result != this)
            {
                return result;
            }

            // The base step runs with default options; any change it makes is returned before
            // trig-specific rewrites.
            result = base.SimplifyStep(null);
            if (result != this)
            {
                return result;
            }

            result = ApplyInverseTrig();
            if (!result.Error) // Inverse trig of trig function
            {
                return result;
            }

            result = RemoveFullRotations();
            if (!result.Error && result != this)
            {
                return result;
            }

            result = ExactValue();
            if (!result.Error) // Sin, cos, tan, csc, sec, or cot with an exact value
            {
                return result;
            }

            result = ApplyReferenceAngle(so);
            if (!result.Error && result != this)
            {
                return result;
            }

            result = ApproximateValueOrExactIfClose(so);
            if (!result.Error)
            {
                return result;
            }

            // "If" options steps

            if (so.PreferExpandDoubleAngles)
            {
                // For each type, double-angle, triple-angle, sum/difference and (for sin, cos and
                // tan only) half-angle forms are tried in that order, and the first non-error
                // result wins. The sum/difference step must also return a different node.
                if (this is Sin sin)
                {
                    result = sin.TransfromSinTwoToTwoSinCos();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = sin.TransfromSinTripleAngle();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = sin.SumDifferenceStep();
                    if (!result.Error && result != sin)
                    {
                        return result;
                    }
                    result = sin.TransformSinHalfAngle();
                    if (!result.Error)
                    {
                        return result;
                    }
                }
                if (this is Cos cos)
                {
                    result = cos.TrasnfromCosTwoToCosSqrMinusSinSqr();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = cos.TransfromCosTripleAngle();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = cos.SumDifferenceStep();
                    if (!result.Error && result != cos)
                    {
                        return result;
                    }
                    result = cos.TransformCosHalfAngle();
                    if (!result.Error)
                    {
                        return result;
                    }
                }
                if (this is Tan tan)
                {
                    result = tan.TransformTanTwoToTwoTanOverOneMinusTanSqr();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = tan.TransfromTanTripleAngle();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = tan.SumDifferenceStep();
                    if (!result.Error && result != tan)
                    {
                        return result;
                    }
                    result = tan.TransformTanHalfAngle();
                    if (!result.Error)
                    {
                        return result;
                    }
                }
                if (this is Sec sec)
                {
                    result = sec.TransfromSecTwoToOneOverCosSquaredMinusSinSquared();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = sec.TransfromSecOverTwoCosTwoAngleMinusOne();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = sec.SumDifferenceStep();
                    if (!result.Error && result != sec)
                    {
                        return result;
                    }
                }
                if (this is Csc csc)
                {
                    result = csc.TrasnfromCscTwoToHalfCscSec();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = csc.TransfromCscTripleAngleToCscOverTwoCosDoublePlusOne();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = csc.SumDifferenceStep();
                    if (!result.Error && result != csc)
                    {
                        return result;
                    }
                }
                if (this is Cot cot)
                {
                    result = cot.TransformCotDoubleToCotMinusTanOverTwo();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = cot.TransfromCotTripleToTwoCosDoubleMinusOneTimeCotOverTwoCosDoublePlusOne();
                    if (!result.Error)
                    {
                        return result;
                    }
                    result = cot.SumDifferenceStep();
                    if (!result.Error && result != cot)
                    {
                        return result;
                    }
                }
            }

            // Tried last, and only when requested; it rewrites the function in terms of sin and
            // cos.
            if (so.PreferSinAndCos)
            {
                result = AsSinAndCos();
                if (!result.Error && result != this)
                {
                    return result;
                }
            }

            // Returning this unchanged makes SimplifyStep record the options as a failed attempt.
            return this;
        }

        /// <summary>
        /// The base version always errors, so the sum/difference attempts above do nothing for a
        /// type that does not override it.
        /// </summary>
        internal virtual Node SumDifferenceStep()
        {
            return MakeError("Cannot apply sum/difference formula.");
        }

        #endregion

        /// <summary>
        /// The basic pass tries only the inverse-trig triangle rewrite before deferring to the base
        /// class.
        /// </summary>
        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            Node result;

            result = ApplyInverseTrig();
            if (!result.Error) // Inverse trig of trig function
            {
                return result;
            }

            return base.BasicSimplifyStep(so);
        }

        #region FindFactoredForm
        /// <summary>
        /// A decimal argument such as sin(0.5) is evaluated numerically, or matched to an exact
        /// value when close; other arguments are left to the base class.
        /// </summary>
        public override Node FindFactoredForm(SimplifyOptions so = null, bool trySlowMethods = false)
        {
            if (so == null) so = new SimplifyOptions();
            if ((Arg is RationalNumber argRat) && argRat.DecimalDigits > 0)
            {
                return ApproximateValueOrExactIfClose(so);
            }
            return base.FindFactoredForm(so, trySlowMethods);
        }
        #endregion FindFactoredForm

        /// <summary>
        /// The default expansion makes no change and returns this.
        /// </summary>
        internal virtual Node ExpandStep()
        {
            return this;
        }

        #region Creates a rational number from the trig function.

        /// <summary>
        /// Returns the approximate value of the trig function as a
        /// <see cref="RationalNumber"/>, or an error if no approximation can be found.
        /// </summary>
        /// <returns></returns>
        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            // Wraps ApproximateValue and replaces its error with a generic one.
            // DetermineIfInRadians calls MakeRationalNumber on the argument, so a nested trig
            // argument is evaluated numerically there.
            Node ap = ApproximateValue(so);
            if (!ap.Error) return (RationalNumber)ap;
            return RationalNumber.MakeError("Cannot make rational number");
        }

        #endregion

        #region The string representation of the object.

        /// <summary>
        /// None of the text forms below include UseRadians, so degree and radian versions print
        /// alike.
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            return "+@" + Type + "(" + Arg.ToSolverFormat() + ")&";
        }

        #endregion Overrides string.

        public override string ToString()
        {
            return Type + "(" + Arg + ")";
        }

        public override string ToAsciiMath()
        {
            return Type + "(" + Arg.ToAsciiMath() + ")";
        }

        public override string ToSeoText(Solver.Solver2.Explanations.SeoTextOptions options)
        {
            return Type + "(" + Arg.ToSeoText(options) + ")";
        }

        #region Returns the latex representation

        public override string ToLatex()
        {
            return @"\" + Type + @"\left(" + Arg.ToLatex() + @"\right)";
        }

        #endregion Returns the latex representation

        #region Applies even or odd identidty

        /// <summary>
        /// If the type function is odd or even, this applies the identity
        /// on negative numbers in the argument. For example, sin(-x) becomes
        /// -sin(x)
        /// </summary>
        /// <returns></returns>
        internal Node ApplyEvenOrOddIdentity()
        {
            // Requires the argument to be an implied product of -1 and an expression, as in
            // sin(-x); any other form gives an error. An odd function moves the minus sign
            // outside, so sin(-x) becomes -sin(x), and an even one drops it, so cos(-x) becomes
            // cos(x).
            if (!(Arg is Multiplication multExpr) || // Always looking for -1 * argument
                !multExpr.LeftChild.Equals(RationalNumber.NegativeOne) ||
                !multExpr.ImpliedNegativeOne || !multExpr.ImpliedOperator)
            {
                return Node.MakeError(new Explanation("Could not apply even or odd identity for {0}", this));
            }
            if (IsOdd) // Rewrite to -1*inverse(args)
            {
                Node result = ReplaceArg(multExpr.RightChild, false).Negate();
                return result.SkipIntermediateSteps(this, new Explanation("Since {0} is an odd function, rewrite {0} as {1}.", this, result));
            }
            else if (IsEven) // Inverse(args)
            {
                UnaryOperation result = ReplaceArg(multExpr.RightChild, false);
                return result.SkipIntermediateSteps(this, new Explanation("Since {0} is an even function, rewrite {0} as {1}.", this, result));
            }
            else
            {
                return Node.MakeError(new Explanation("Could not apply even or odd identity for {0}", this));
            }
        }

        #endregion Node ApplyEvenOddIdentity
    }
}
