/*
 * Represents an index-th root in an expression tree, with the index as the left child and the
 * radicand as the right child. It renders itself as plain text, AsciiMath, LaTeX, MathML, SEO text
 * and solver format, and it matches patterns against other nodes. It also evaluates to rationals
 * and rewrites itself during simplification. Most rewrites go through the equivalent power
 * radicand^(1/index) from MakeExponentiation, change that power, and then turn it back into
 * radicals with MakeRadical. Failure is reported by returning a node whose Error flag is set, not
 * by throwing. SimplifyStepInternal tries its rewrites in a fixed order and returns the first
 * result that is not an error.
 */
using Solver2.Factors;
using Solver.Solver2.Explanations;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Solver2.Operators.UnaryOperators;
using System;
using Solver2._0;

namespace Solver2.Operators.BinaryOperators
{
    class Radical : BinaryOperation
    {
        /// <summary>
        /// Only the value true makes the renderers print the index, so false and null both give
        /// plain square-root notation.
        /// </summary>
        internal readonly bool? ShowIndex;
        /// <summary>
        /// Compared in Equals, mixed into the hash, and reported as the left child's paren flag.
        /// </summary>
        internal readonly bool IndexParen;
        internal readonly bool RadicanParen;
        /// <summary>
        /// Gates CancelWithSquare. Clone copies it, but ReplaceBoth builds a new radical that
        /// leaves it at its default of false.
        /// </summary>
        internal bool CanCancelWithSquare;
        internal Node Index { get { return LeftChild; } }
        internal Node Radicand { get { return RightChild; } }

        /// <summary>
        /// When showIndex is omitted, FixSyntax derives it from the index: index 2 gives false
        /// (√{x}), and index 3 gives true (√3:{x}).
        /// </summary>
        internal Radical(Node index, Node radicand, bool? showIndex = null, Node stepParent = null, Explanation explanation = null) : base(index, radicand, stepParent, explanation)
        {
            
            if (showIndex == null) FixSyntax(index, radicand, out showIndex);
            ShowIndex = showIndex;
        }

        private static void FixSyntax(Node index, Node radicand, out bool? showIndex)
        {
            showIndex = !index.Equals(new RationalNumber(2));
        }

        public override int GetHashCode()
        {
            // Uses the same fields as Equals, so radicals that compare equal produce equal hashes.
            return MakeHash(typeof(Radical), base.GetHashCode(), IndexParen, RadicanParen);
        }

        public override bool Equals(object obj)
        {
            var r = obj as Radical;
            // The base comparison must hold as well. ShowIndex and CanCancelWithSquare are not
            // compared, so radicals that differ only in those flags are still equal.
            if (r == null || !base.Equals(obj)) return false;
            if (!IndexParen.Equals(r.IndexParen)) return false;
            if (!RadicanParen.Equals(r.RadicanParen)) return false;
            return true;
        }

        internal override bool GetLeftChildParen()
        {
            return IndexParen;
        }

        internal override bool GetRightChildParen()
        {
            return RadicanParen;
        }

        internal override BinaryOperation GetRetractionFixLeft()
        {
            // Delegates to the equivalent power radicand^(1/index), so a radical is regrouped
            // exactly as that exponentiation would be.
            return MakeExponentiation().First().GetRetractionFixLeft();
        }

        internal override BinaryOperation GetRetractionFixRight()
        {
            return MakeExponentiation().First().GetRetractionFixRight();
        }

        internal override Node Clone()
        {
            // Children are cloned, this node becomes the step parent, and failedSimplifyAttempts
            // is copied into a new HashSet. Failures recorded on the clone therefore do not touch
            // this node's set.
            return new Radical(LeftChild.Clone(), RightChild.Clone(), ShowIndex, this, Explanation)
            {
                CanCancelWithSquare = CanCancelWithSquare,
                failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts)
            };
        }

        internal override RationalNumber EvaluateRationals()
        {
            var rnIndex = Index as RationalNumber;
            // Accepts only a positive integer index, so ∛{…} passes while an index of 0 or 1/2
            // returns an error rational.
            if (rnIndex == null || !rnIndex.IsPositive() || !rnIndex.IsInteger())
                return RationalNumber.MakeError("Index must be positive integer.");

            var rnRadicand = Radicand as RationalNumber;
            // A negative or non-rational radicand is refused here; for example √{-4} gives an
            // error, while ∛{8} reaches Root(3).
            if (rnRadicand == null || rnRadicand.IsNegative())
                return RationalNumber.MakeError("Radicand must be non-negative rational number.");


            return (RationalNumber)rnRadicand.Root((int)rnIndex.Value).SkipIntermediateSteps(this, new Explanation("Evaluate the root."));
        }

        internal Exponentiation RadicalToExponentiation()
        {
            // Turns √{x} into x^(1/2) and records the rewrite as a step with the
            // ExponentiationAxiom difficulty.
            Exponentiation result = new Exponentiation(Radicand, new Fraction(1, Index));
            result = (Exponentiation)result.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, result), DifficultyMap.ExponentiationAxiom);

            return result;
        }

        internal Node ConvertSqrtOfNegativeOne()
        {
            // Only the exact pair index 2 and radicand -1 becomes the imaginary unit. Any other
            // pair returns an error radical, which PullOutImaginaryUnit and SimplifyStepInternal
            // test for.
            if (Index.Equals(RationalNumber.Two) && Radicand.Equals(RationalNumber.NegativeOne))
            {
                return new Imaginary().SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, new Imaginary()));
            }
            return MakeError("Radical must be the square root of negative one.");
        }

        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            // Keeps ShowIndex but passes no step parent or explanation.
            return new Radical(lhn, rhn, ShowIndex);
        }

        internal static Radical MakeError(Explanation expl)
        {
            // Both children are placeholder variables, so callers must check Error before reading
            // the index or radicand.
            return new Radical(new Variable("error"), new Variable("error"))
            {
                Explanation = expl,
                Error = true
            };
        }

        internal override IEnumerable<Radical> MakeRadical()
        {
            // A radical is already in radical form, so it yields itself as the only candidate for
            // Match.
            yield return this;
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // Each call works on a child of the incoming match object, so bindings made while
            // trying one branch stay inside that branch.
            mo = (mo == null) ? new MatchObject() : mo.MakeChild();
            // When partial matching is on and the source is not a radical, the pattern is searched
            // for in every child. Apply then puts each match's steps in place of that child, so
            // Steps describes the whole source.
            if (matchPart && !limitMatchPartDepth && !(source is Radical))
            {
                foreach (var child in source.Children())
                {
                    foreach (var item in Match(child, mo, true, false))
                    {
                        var capturedMatch = item;
                        item.Steps = source.Apply(child, x => capturedMatch.Steps);
                        yield return item;
                    }
                }
            }
            // Each radical form of the source is tried as a target; for a radical source that is
            // just the source itself.
            foreach (var radicalTarget in source.MakeRadical())
            {
                // For a radical source under partial matching, the pattern is also looked for
                // inside the index and the radicand, passing limitMatchPartDepth along.
                if (matchPart && (source is Radical))
                {
                    foreach (var child in radicalTarget.Children())
                    {
                        foreach (var item in Match(child, mo, true, limitMatchPartDepth))
                        {
                            var capturedMatch = item;
                            item.Steps = radicalTarget.Apply(child, x => capturedMatch.Steps);
                            yield return item;
                        }
                    }
                }
                // The index is matched first. Its rewritten form replaces the target's left child,
                // and the radicand is then matched under those bindings. Every index and radicand
                // combination is yielded lazily.
                foreach (var moIndex in Index.Match(radicalTarget.Index, mo))
                {
                    moIndex.Steps = radicalTarget.ReplaceLeft(moIndex.Steps);
                    foreach (var moRadicand in Radicand.Match(radicalTarget.Radicand, moIndex))
                    {
                        // Steps from the index match already holds the whole radical, so replacing
                        // its right child gives a full rewritten radical in each yielded match.
                        moRadicand.Steps = ((Radical)moIndex.Steps).ReplaceRight(moRadicand.Steps);
                        yield return moRadicand;
                    }
                }
            }
        }

        internal override IEnumerable<Exponentiation> MakeExponentiation()
        {
            // The same power form as RadicalToExponentiation, but no step is recorded.
            yield return new Exponentiation(Radicand, new Fraction(1, Index));
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            var rnIndex = Index as RationalNumber;
            // Same index rule as EvaluateRationals, checked before the radicand is converted.
            if (rnIndex == null || !rnIndex.IsInteger() || !rnIndex.IsPositive())
                return RationalNumber.MakeError("Index of radical must be positive integer.");
            // Converts the radicand to a rational first, so a radicand such as a fraction node or
            // decimal expression can still be evaluated. If it fails, the result is an error.
            var resultRadical = Apply(Radicand, x => x.MakeRationalNumber(so)) as Radical;
            if (resultRadical == null || resultRadical.Error)
                return RationalNumber.MakeError("Radicand must be rational.");


            return resultRadical.EvaluateRationals();
        }

        internal override double MakeDoubleApproximation()
        {
            // Approximated through radicand^(1/index) rather than computed here.
            return MakeExponentiation().First().MakeDoubleApproximation();
        }

        internal override Node Expand()
        {
            return this;
        }

        public override string ToString()
        {
            // Gives "√3:{x}" for a shown index of 3, and "√{x}" when the index is hidden.
            string index = (ShowIndex == true) ? Index + ":" : "";
            return "√" + index + "{" + Radicand + "}";
        }

        public override string ToAsciiMath()
        {
            string index = (ShowIndex == true) ? Index.ToAsciiMath() : "";
            // Gives \root(3)(x) when the index is shown, and \sqrt(x) otherwise.
            if (index != "")
                return @"\root(" + index + ")(" + Radicand.ToAsciiMath() + ")";
            else
                return @"\sqrt(" + Radicand.ToAsciiMath() + ")";
        }
        public override string ToSeoText(SeoTextOptions options)
        {
            string s;
            var riIndex = Index as RationalNumber;
            // Integer indices 2 to 9 get words, so index 3 reads "cube root of …". Any other
            // index, including non-integers, uses its own SEO text before " root of ".
            if (riIndex != null && riIndex.IsInteger())
                switch ((int)riIndex.Value)
                {
                    case 2:
                        s = "square"; break;
                    case 3:
                        s = "cube"; break;
                    case 4:
                        s = "fourth"; break;
                    case 5:
                        s = "fifth"; break;
                    case 6:
                        s = "sixth"; break;
                    case 7:
                        s = "seventh"; break;
                    case 8:
                        s = "eighth"; break;
                    case 9:
                        s = "ninth"; break;
                    default:
                        s = Index.ToSeoText(options); break;
                }
            else
                s = Index.ToSeoText(options);
            return s + " root of " + Radicand.ToSeoText(options);
        }
        public override string ToLatex()
        {
            // Gives \sqrt[3]{x} for a shown index, or \sqrt{x}.
            string index = (ShowIndex == true) ? "[" + Index.ToLatex() + "]" : "";
            return @"\sqrt" + index + "{" + Radicand.ToLatex() + "}";
        }

        internal override Node ApplyLeftOrRightIdentity()
        {
            return MakeError(new Explanation("Radicals do not have a left or right Identity."));
        }

        internal override Node DistributeLeftOrRight()
        {
            return this;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            string tabs = new string(' ', depth);
             // MathML mroot takes the radicand first and the index second. Children are rendered
             // at depth 0, so only the outer tags are indented.
             if (ShowIndex == true)
                return tabs + "<mroot><mrow>\n" + this.Radicand.ToMathML(ci, 0) + tabs + "</mrow><mrow>\n" + this.Index.ToMathML(ci, 0) + tabs + "</mrow></mroot>\n";

             return tabs + "<msqrt>\n" + this.Radicand.ToMathML(ci, 0) + tabs + "</msqrt>\n";
       }

        public override string ToSolverFormatUndecorated()
        {
            // The index's leading plus is removed, and the radicand sits in parentheses between
            // the ~ delimiters.
            var index = Node.RemoveLeadingPlus(Index.ToSolverFormat());
            var radicand = Radicand.ToSolverFormat();
            return "+~;" + index + ";(" + radicand + ")~";
        }

        internal Node DistributeLeft()
        {
            // Only product and quotient radicands can be split; anything else returns an error
            // node.
            if(!(Radicand is Multiplication) && !(Radicand is Fraction))
                return Node.MakeError(new Explanation("Radical only distributes over multiplication and fractions."));

            // The radical becomes (a·b)^(1/n), and the exponent is distributed to give
            // a^(1/n)·b^(1/n). Each side is then turned back into a radical, so √{4x} becomes
            // √{4}·√{x} and √{a/b} becomes √{a}/√{b}.
            var exponentiationRoot = (BinaryOperation)MakeExponentiation().First().DistributeRight();
            exponentiationRoot = (BinaryOperation)exponentiationRoot.Apply(exponentiationRoot.LeftChild, x => x.MakeRadical().First());
            exponentiationRoot = (BinaryOperation)exponentiationRoot.Apply(exponentiationRoot.RightChild, x => x.MakeRadical().First());
            return exponentiationRoot.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, exponentiationRoot));
        }

        internal Node CancelWithExponent()
        {
            // Needs a radicand a^k with k equal to the index, for example ∛{x^3}.
            var exponentiatedRadicand = Radicand as Exponentiation;
            if (exponentiatedRadicand == null)
                return Node.MakeError(new Explanation("Radicand is not an exponentiation"));
            if (!exponentiatedRadicand.Exponent.Equals(Index))
                return Node.MakeError(new Explanation("Exponent is not equal to index"));

            // Traced for ∛{x^3}: (x^3)^(1/3) is regrouped to x^(3·(1/3)). The 3 becomes 3/1 and
            // the fractions combine to (3·1)/(1·3). The identities reduce this to 3/3, which
            // cancels to 1, and x^1 becomes x. The casts rely on each step producing exactly this
            // shape.
            var result = (Node)MakeExponentiation().First();

            result = ((Exponentiation)result).AssociateRightFromExponentiation();
            result = result.Apply(((Multiplication)((Exponentiation)result).Exponent).LeftChild,
                x => x.InsertFractionRightIdentity());
            result = result.Apply((Multiplication)((Exponentiation)result).Exponent, x => x.CombineFractions());
            result = result.Apply((Multiplication)((Fraction)((Exponentiation)result).Exponent).Numerator,
                x => x.ApplyRightIdentity());
            result = result.Apply((Multiplication)((Fraction)((Exponentiation)result).Exponent).Denominator,
                x => x.ApplyLeftIdentity());
            result = result.Apply((Fraction)((Exponentiation)result).Exponent,
                x => x.CancelNumeratorAndDenominator());
            result = ((Exponentiation)result).ApplyRightIdentity();
            // With an even index, a base with a leading negative is negated, so √{(-x)^2} gives x
            // rather than -x.
            if (result.HasLeadingNegative() && Index is RationalNumber && ((RationalNumber)Index).IsEven())
            {
                result = result.Negate();
            }

            return result.SkipIntermediateSteps(this, "Pull terms out from under the radical, assuming positive real numbers.");
        }

        internal Radical CombineRadicals()
        {
            var innerRadical = Radicand as Radical;
            if (innerRadical == null)
                return MakeError(new Explanation("Radicand is not a radical"));
            // Both radicals are written as powers: ⁿ√{ᵐ√{x}} becomes (x^(1/m))^(1/n). The powers
            // are regrouped to x^((1/m)·(1/n)) and the fractions evaluated, so √{∛{x}} ends as
            // ⁶√{x}.
            Node resultExp = Apply(innerRadical, x => x.MakeExponentiation().First());
            resultExp = resultExp.MakeExponentiation().First();

            resultExp = ((Exponentiation)resultExp).AssociateRightFromExponentiation();
            resultExp = resultExp.Apply((Multiplication)((Exponentiation)resultExp).Exponent, x => x.CombineAndEvaluateFractions());
            var result = resultExp.MakeRadical().First();

            return (Radical)result.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, result));
        }

        internal Radical SeparateRadical()
        {
            var index = Index as RationalNumber;
            if(index == null)
                return MakeError(new Explanation("Index is not a number"));

            // Tries the index's factors other than 1 and the index itself, in the reverse of the
            // order PositiveIntegerFactors returns them. For index 6, only 2 and 3 qualify, and a
            // prime index has no candidate and falls through to the error.
            foreach (var factor in index.PositiveIntegerFactors().Reverse())
            {
                if (!factor.Equals(RationalNumber.One) && !factor.Equals(index))
                {
                    var otherFactor = factor;
                    // otherFactor is copied into a local that the lambda captures. The first
                    // factor for which the radicand can be rewritten with a rational exponent is
                    // used.
                    Node result = Apply(Radicand, x => x.WriteWithRationalExponent(otherFactor));
                    if (!result.Error)
                    {
                        // The split is done on the rewritten radical, and perfect powers are then
                        // extracted from the new inner radical.
                        Radical resultRadical =
                            ((Radical)result).SeparateRadical(factor);
                        return (Radical)resultRadical.Apply((Radical)resultRadical.Radicand,
                            x => x.ExtractPerfectPowersFromRadicals());
                    }
                }
            }

            return MakeError(new Explanation("Can not separateRadical"));
        }

        internal Radical SeparateRadical(RationalNumber innerIndex)
        {
            if (!(Index is RationalNumber))
                return MakeError(new Explanation("Index is not a number"));

            // The opposite of CombineRadicals. In x^(1/n), the denominator n is factored around
            // innerIndex and the numerator 1 is written as a product with 1. The fraction is
            // separated into a product, and the power is regrouped as a power of a power. Both
            // powers are then turned back into radicals, so the result is a radical whose radicand
            // is a radical.
            Node result = MakeExponentiation().First();

            Node resultDenominator = ((Fraction)((Exponentiation)result).Exponent).Denominator;
            result = result.Apply((RationalNumber)resultDenominator, x => x.FactorOut(innerIndex));

            Node resultNumerator = ((Fraction)((Exponentiation)result).Exponent).Numerator;
            result = result.Apply((RationalNumber)resultNumerator, x => x.FactorOut(RationalNumber.One));

            result = result.Apply((Fraction)((Exponentiation)result).Exponent, x => x.SeparateFractions(true));

            result = ((Exponentiation)result).AssociateLeftFromMultiplication();
            result = result.Apply((Exponentiation)((Exponentiation)result).Base,
                x => x.MakeRadical().First());
            result = result.MakeRadical().First();


            result = result.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, result));

            return (Radical)result;
        }

        internal Node QuotientRule()
        {

            var index = Index as RationalNumber;
            var so = new SimplifyOptions();
            // An index of 1 or less, or one that is not a number, is refused.
            if (index == null || index.Value <= 1)
                return Node.MakeError(new Explanation("Must have index greater than 1"));


            // Powers of the index are factored out of the radicand, and a failure there is
            // returned as is.
            var radicand = Apply(Radicand, x => x.FactorOutPower(index, so));
            if (radicand.Error)
                return radicand;
            var result = DistributeLeft();
            // Any<Variable>() is checked on this radical, so any variable anywhere in it blocks
            // the rule.
            if (Any<Variable>())
            {
                return MakeError("The Quotient Rule shouldn't be performed if there are variables present.");
            }
            var variation = result as Multiplication;
            // A product of two radicals is refused because the product rule would join it again,
            // and the two rules would undo each other.
            if (variation != null && variation.LeftChild is Radical && variation.RightChild is Radical)
                return MakeError("The Quotient Rule shouldn't return a multiplication that will just recombine using the Product Rule.");
            return result.SkipIntermediateSteps(result, "Rewrite using the quotient rule for radicals.");
        }

        internal override Exponentiation WriteWithRationalExponent(RationalNumber n, SimplifyOptions so = null)
        {
            // Prefers the perfect-power extraction when that already yields a power; otherwise the
            // base behaviour applies.
            var result = ExtractPerfectPowersFromRadicals();
            if (result is Exponentiation)
                return (Exponentiation)result;
            else return base.WriteWithRationalExponent(n, so);
        }

        internal Node ExtractPerfectPowersFromRadicals()
        {
            var index = Index as RationalNumber;

            if (index == null || index.Value <= 1)
                return Node.MakeError(new Explanation("Must have index greater than 1"));

            // With no variables present, FactorOutPower and WriteWithRationalExponent run with the
            // Imaginary coefficient option.
            SimplifyOptions so = new SimplifyOptions();
            if (!Any<Variable>())
            {
                so.Coefficient = CoefficientType.Imaginary;
            }
            // First tries to write the whole radicand as a power of the index, for example √{9} as
            // √{3^2}, and then cancels it, giving 3.
            var radicand = Apply(Radicand, x => x.WriteWithRationalExponent(index, so));
            if (!radicand.Error)
                return ((Radical)radicand).CancelWithExponent();
            else
            {
                // Otherwise a perfect-power factor is split off, for example 12 as 2^2·3. The
                // radical is distributed and the left factor cancelled, giving 2√{3} with implied
                // multiplication. This relies on the power part being the left factor of the
                // product.
                radicand = Apply(Radicand, x => x.FactorOutPower(index, so));
                if (radicand.Error)
                    return radicand;
                radicand = radicand.MakeMoreDetail(this, new Explanation("Rewrite {0} as {1}.", Radicand, ((Radical)radicand).Radicand));
                Multiplication freResult = (Multiplication)((Radical)radicand).DistributeLeft();
                var result = freResult.Apply((Radical)freResult.LeftChild, x => x.CancelWithExponent());


                return ((Multiplication)result).SetImpliedOperator(true).SkipIntermediateSteps(radicand, "Pull terms out from under the radical.", DifficultyMap.CancelExpoentWtihRadicals);
            }
        }

        internal Node PullOutImaginaryUnit()
        {
            // Applies only to square roots of negative rational numbers.
            if (!Index.Equals(RationalNumber.Two))
                return MakeError("Radical must be a square root.");

            var rnRadicand = Radicand as RationalNumber;
            if (rnRadicand == null)
                return MakeError("Radicand must be rational.");

            if(!rnRadicand.IsNegative())
                return MakeError("Radicand must be negative.");

            if (rnRadicand.Equals(RationalNumber.NegativeOne))
                return ConvertSqrtOfNegativeOne();

            // √{-4} becomes √{-1·4}, then √{-1}·√{4}, and the left factor becomes the imaginary
            // unit. √{4} is left for later steps.
            var result = Apply(Radicand, x => x.FactorOut(-1));
            result = ((Radical)result).DistributeLeft();
            return result.Apply((Radical)((Multiplication)result).LeftChild, x => x.ConvertSqrtOfNegativeOne());
        }

        internal Node CancelWithSquare()
        {
            var expRadicand = Radicand as Exponentiation;
            // Needs the CanCancelWithSquare flag, an index of 2 and a radicand that is a square.
            // Under those conditions the result is simply the base of that square.
            if (!CanCancelWithSquare
                || expRadicand == null
                || !expRadicand.Exponent.Equals(RationalNumber.Two)
                || !Index.Equals(RationalNumber.Two))
                return Node.MakeError(new Explanation("Cannot cancel with square for {0}", this));

            var result = expRadicand.Base;
            result.SkipIntermediateSteps(this, new Explanation("{0} is positive, so {1} = {0}", result, this));
            return result;
        }

        internal RationalNumber EvalDecimalRadicand()
        {
            var rnRadicand = Radicand as RationalNumber;
            // Only a rational radicand with decimal digits is evaluated, for example √{0.25}.
            // Others return an error rational.
            if (rnRadicand != null && rnRadicand.DecimalDigits > 0)
                return MakeRationalNumber();
            return RationalNumber.MakeError("Radicand is not decimal.");
        }

        internal Node Evaluate()
        {
            var index = Index as RationalNumber;
            if (index == null || !index.IsPositive() || !index.IsInteger())
                return Node.MakeError(new Explanation("Could not evaluate {0}.", this));

            // Handles only trivial cases: radicand 1 gives 1 for any valid index (⁵√{1} is 1), and
            // index 1 gives the radicand (¹√{7} is 7).
            if (Radicand.Equals(RationalNumber.One))
                return Radicand.SkipIntermediateSteps(this, new Explanation("Any root of {0} is {0}.", Radicand));
            if (index.Equals(RationalNumber.One))
                return Radicand.SkipIntermediateSteps(this, new Explanation("Evaluate {0} as {1}.", this, Radicand));
            return Node.MakeError(new Explanation("Could not evaluate {0}.", this));
        }

        internal Multiplication SeparateDecimalRadicand()
        {
            var decimalFactors = new List<Node>();
            // Collects every decimal rational among the factors that EnumerateOver yields for the
            // radicand.
            foreach (var factor in Radicand.EnumerateOver<Multiplication>())
            {
                var rnFactor = factor as RationalNumber;
                if (rnFactor != null && rnFactor.DecimalDigits > 0)
                    decimalFactors.Add(factor);
            }

            Node decimalFactorsMulOrRn = Multiplication.MakeFromFactorArray(decimalFactors.ToArray());
            // An empty collection is detected by the product equalling One, and that case returns
            // an error.
            if (decimalFactorsMulOrRn.Equals(RationalNumber.One))
                return Multiplication.MakeError(new Explanation("No decimals to factor out."));
            // The decimals are factored out and the radical distributed, so √{0.5·x} becomes
            // √{0.5}·√{x}.
            var result = (Radical)Apply(Radicand, x => x.FactorOut(decimalFactorsMulOrRn));
            return (Multiplication)result.DistributeLeft();
        }

        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null) so = new SimplifyOptions();
            // Simplification options that failed before on this node are skipped. This relies on
            // SimplifyOptions comparing equal in the set.
            if (failedSimplifyAttempts.Contains(so))
                return Node.MakeError(new Explanation("Not attempting simplification because it failed previously."));

            Node result = SimplifyStepInternal(so);
            // Returning the same instance counts as failure as well, so a radical that nothing
            // changes is not retried with the same options.
            if (result.Error || result == this)
                failedSimplifyAttempts.Add(so);

            return result;
        }

        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            // Order matters: the imaginary unit is pulled out first, so negative square roots do
            // not reach perfect-power extraction.
            var result = PullOutImaginaryUnit();
            if (!result.Error)
                return result;

            var expRadicand = Radicand as Exponentiation;
            // Cancels a power matching the index only when the base is not negative.
            if (expRadicand != null
                && expRadicand.Exponent.Equals(Index)
                && !expRadicand.Base.IsNegative())
            {
                result = CancelWithExponent();
                if (!result.Error)
                    return result;
            }

            // Factoring or expanding inside the radicand is returned only when it produced a new
            // node.
            result = Apply(Radicand, x => x.FactorOrExpand(so, false));
            if (!result.Error && result != this)
            {
                return result;
            }

            // Combines terms, including unlike terms, inside every addition in the radicand, and
            // again counts only when the node changed.
            result = Apply(Radicand, x => x.ApplyCompletely<Addition>(
                y => y.MoveAndCombineStep(
                    new SimplifyOptions
                    {
                        CombineUnlikeTerms = true
                    }),
                true, false));
            if (!result.Error && result != this)
            {
                return result;
            }

            result = Evaluate();
            if (!result.Error)
                return result;

            result = QuotientRule();
            if (!result.Error)
                return result;

            result = ExtractPerfectPowersFromRadicals();
            if (!result.Error)
                return result;

            result = CombineRadicals();
            if (!result.Error)
                return result;

            result = SeparateRadical();
            if (!result.Error)
                return result;

            // Reached when the quotient rule was refused, for example because of variables. A
            // fraction radicand is then split unconditionally.
            if (Radicand is Fraction)
                return DistributeLeft();

            result = CancelWithSquare();
            if (!result.Error)
                return result;

            result = EvalDecimalRadicand();
            if (!result.Error)
                return result;

            result = SeparateDecimalRadicand();
            if(!result.Error)
                return result;

            // Returning the radical unchanged tells SimplifyStep to record these options as
            // failed.
            return this;
        }

        /// <summary>
        /// A shorter cascade than SimplifyStepInternal: cancel a matching power, extract perfect
        /// powers, and otherwise defer to the base behaviour without passing the options on.
        /// </summary>
        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            var expRadicand = Radicand as Exponentiation;

            Node result;
            if (expRadicand != null
                    && expRadicand.Exponent.Equals(Index)
                    && !expRadicand.Base.IsNegative())
            {
                result = CancelWithExponent();
                if (!result.Error)
                    return result;
            }

            result = ExtractPerfectPowersFromRadicals();
            // Records the extraction as a detailed step with this radical as its parent.
            if (!result.Error)
                return result.MakeMoreDetail(this, new Explanation("Rewrite {0} as {1}.", this, result));
            return base.BasicSimplifyStep();
        }
    }
}
