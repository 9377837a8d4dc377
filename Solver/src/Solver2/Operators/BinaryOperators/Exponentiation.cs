/*
 * Represents a power, base raised to exponent, as a binary node in the solver's expression tree,
 * and holds the rewrite rules the solver applies to such nodes. Each rule returns either a
 * rewritten tree, linked to this node through SkipIntermediateSteps or MakeMoreDetail with an
 * Explanation, or an error node whose Error flag tells the caller to try the next rule.
 * SimplifyStep, BasicSimplifyStep and Evaluate chain these rules in a fixed priority order and
 * return the first success. Printing methods render the node as plain text, AsciiMath, SEO text,
 * LaTeX, MathML and solver format. Static Pascal-simplex tables, built once when the type is
 * initialised, give the multinomial coefficients that MultinomialTheorem uses to expand powers of
 * sums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2.Factors;
using Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2._0.Operators.UnaryOperators;
using Trig = Solver2.Operators.UnaryOperators.Trig;
using System.Globalization;

namespace Solver2.Operators.BinaryOperators
{
    internal class Exponentiation : BinaryOperation
    {
        /// <summary>
        /// Bounds for the precomputed Pascal simplex tables: one table for each dimension from 2 to
        /// 5. Each axis has PointsPerSimplexSide entries, so coordinates run from 0 to 9. These
        /// three fields are read by the static initialisers below them. C# runs static field
        /// initialisers in textual order, so moving them below SimplexDictionary or
        /// ExponentTupleEnumerator would make those builders read them as zero.
        /// </summary>
        private static int MinSimplexDimension = 2;
        private static int MaxSimplexDimension = 5;
        private static int PointsPerSimplexSide = 10;
        /// <summary>
        /// Built once, at type initialisation, by CreateSimplexDictionary. It maps a dimension to
        /// an int array of that rank, and the array holds the multinomial coefficients. For
        /// dimension 5 this is 10^5 ints, so raising the bounds above grows memory quickly.
        /// </summary>
        private static Dictionary<int, Array> SimplexDictionary = CreateSimplexDictionary();

        /// <summary>
        /// ExpandAdditiveBase splits a sum squared into a plain product. It sends integer powers at
        /// or above this value to MultinomialTheorem instead.
        /// </summary>
        internal const int MinPowerForMultinomialTheorem = 3;

        /// <summary>
        /// Parenthesis flags are part of node identity: Equals and GetHashCode include them, so x^2
        /// and (x)^2 compare unequal. They are readonly. Changing one goes through
        /// SetLeftChildParen or SetRightChildParen, which build a new node.
        /// </summary>
        internal readonly bool BaseParen;
        internal readonly bool ExponentParen;

        internal Node Base
        {
            get { return LeftChild; }
        }
        internal Node Exponent
        {
            get { return RightChild; }
        }
        /// <summary>
        /// x^1 = x, so 1 is the right identity. ApplyRightIdentity relies on this to drop an
        /// exponent of 1.
        /// </summary>
        internal static Node RightIdentity
        {
            get { return RationalNumber.One; }
        }
        /// <summary>
        /// 1^x = 1, so 1 also serves as the left annihilator. ApplyLeftAnnihilator collapses any
        /// power of one to one.
        /// </summary>
        internal static Node LeftAnnihilator
        {
            get { return RationalNumber.One; }
        }

        /// <summary>
        /// The constructor forces base parentheses whatever the caller asked for. This applies when
        /// the base is a product, sum, power, fraction or plus-minus, or starts with a negative
        /// sign. For example, (a+b)^2 and (-x)^2 always keep their brackets. When both children
        /// equal zero, the node is marked Undefined with its reason instead of throwing, so 0^0 can
        /// still sit in a tree and be reported.
        /// </summary>
        internal Exponentiation(Node baseNode, Node exponent, bool leftChildParen = false, bool rightChildParen = false,
            Node stepParent = null, Explanation explanation = null)
            : base(baseNode, exponent, stepParent, explanation)
        {
            if (baseNode is Multiplication || baseNode is Addition || baseNode is Exponentiation || baseNode is Fraction || baseNode.HasLeadingNegative() || baseNode is PlusMinus)
            {
                leftChildParen = true;
            }

            if (exponent.Equals(RationalNumber.Zero) && baseNode.Equals(RationalNumber.Zero))
            {
                this.Status = StatusEnum.Undefined;
                UndefinedExplanation = new Explanation("Zero to the zero power is undefined.");
            }

            this.BaseParen = leftChildParen;
            this.ExponentParen = rightChildParen;
        }

        public override int GetHashCode()
        {
            // The hash mixes a fixed type token, the base hash and both paren flags. Nodes that
            // Equals treats as equal therefore hash alike.
            return MakeHash(typeof (Radical), base.GetHashCode(), this.BaseParen, this.ExponentParen);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Exponentiation;
            return other != null && base.Equals(obj) &&
                   this.BaseParen.Equals(other.BaseParen) &&
                   this.ExponentParen.Equals(other.ExponentParen);
        }

        #region Parens
        internal override bool GetLeftChildParen()
        {
            return BaseParen;
        }
        internal override bool GetRightChildParen()
        {
            return ExponentParen;
        }
        /// <summary>
        /// Returns the same instance when the flag already matches, so callers can compare
        /// references to detect "nothing changed". Otherwise it builds a fresh node with the other
        /// flag copied, records an insert or remove explanation with the matching difficulty, and
        /// links the new node back to this one as a step.
        /// </summary>
        internal Exponentiation SetLeftChildParen(bool leftChildParen)
        {
            if (GetLeftChildParen() == leftChildParen)
                return this;

            // Add the parentheses
            var exp = new Exponentiation(this.LeftChild, this.RightChild, leftChildParen, this.GetRightChildParen());
            // The constructor may force base parentheses back on, for example for a sum base. A
            // request to remove them from (a+b)^2 therefore cannot take effect, and this
            // comparison turns that into an error node. RemoveExtraParentheses then moves on
            // instead of looping.
            if (exp.LeftChildParen != leftChildParen)
            {
                return (Exponentiation)MakeError(
                    new Explanation(
                        "Could not set left child paren to {0} on node {1}.",
                        leftChildParen, this));
            }

            exp = (Exponentiation)exp.SkipIntermediateSteps(this);
            exp.Explanation = leftChildParen
                                        ? new Explanation("Insert parentheses around {0}.", this.LeftChild)
                                        : new Explanation("Remove parentheses around {0}.", this.LeftChild);
            exp.Difficulty = leftChildParen ? DifficultyMap.InsertParentheses : DifficultyMap.RemoveParentheses;
            return exp;
        }
        /// <summary>
        /// Mirrors SetLeftChildParen for the exponent. The constructor never forces exponent
        /// parentheses, but the same mismatch check keeps both setters uniform.
        /// </summary>
        internal Exponentiation SetRightChildParen(bool rightChildParen)
        {
            if (this.GetRightChildParen() == rightChildParen)
                return this;

            // Add the parentheses
            var exp = new Exponentiation(this.LeftChild, this.RightChild, this.GetLeftChildParen(), rightChildParen);
            if (exp.RightChildParen != rightChildParen)
            {
                return (Exponentiation)MakeError(
                    new Explanation(
                        "Could not set right child paren to {0} on node {1}.",
                        rightChildParen, this));
            }

            exp = (Exponentiation)exp.SkipIntermediateSteps(this);
            exp.Explanation = rightChildParen
                                        ? new Explanation("Insert parentheses around {0}.", this.RightChild)
                                        : new Explanation("Remove parentheses around {0}.", this.RightChild);
            exp.Difficulty = rightChildParen ? DifficultyMap.InsertParentheses : DifficultyMap.RemoveParentheses;
            return exp;
        }
        #endregion

        #region Operation Properties
        internal override Node GetRightIdentity()
        {
            return RightIdentity;
        }
        internal override Node GetLeftAnnihilator()
        {
            return LeftAnnihilator;
        }
        /// <summary>
        /// Retraction helpers build the operation that undoes this one on one side. On the left it
        /// is a Log built from the base and this node, which recovers the exponent. On the right it
        /// raises this node to 1/exponent, which recovers the base.
        /// </summary>
        internal override BinaryOperation GetRetractionFixLeft()
        {
            return new Log(this.LeftChild, this);
        }
        internal override BinaryOperation GetRetractionFixRight()
        {
            return new Exponentiation(this, new Fraction(1, this.RightChild));
        }
        #endregion

        #region Node Methods
        /// <summary>
        /// Deep-copies both children and keeps the paren flags and the explanation, with this node
        /// passed as step parent. It also copies the set of options under which simplification
        /// already failed, so the clone skips those retries too. A new HashSet is used so later
        /// failures on either node do not leak into the other.
        /// </summary>
        internal override Node Clone()
        {
            return new Exponentiation(this.LeftChild.Clone(), this.RightChild.Clone(), this.LeftChildParen,
                this.RightChildParen, this, this.Explanation)
            {
                failedSimplifyAttempts = new HashSet<SimplifyOptions>(failedSimplifyAttempts)
            };
        }
        /// <summary>
        /// Computes with Math.Pow on double approximations of both children. It inherits IEEE
        /// behaviour: a negative base with a non-integer exponent gives NaN, and 0^0 gives 1 even
        /// though the exact paths reject it.
        /// </summary>
        internal override double MakeDoubleApproximation()
        {
            return Math.Pow(this.Base.MakeDoubleApproximation(), this.Exponent.MakeDoubleApproximation());
        }
        /// <summary>
        /// Offers x^e as 1/x^(-e) first. For example, x^2 yields 1/x^(-2). The alternatives from
        /// the base class follow. The sequence is lazy, so nothing is built until a caller
        /// enumerates it.
        /// </summary>
        internal override IEnumerable<Fraction> MakeFraction()
        {
            var revExp = (Exponentiation)ReplaceRight(Exponent.Negate());
            var revExpFrac = new Fraction(1, revExp, false, false, this,
                                                    new Explanation("Convert exponent into fraction"));
            yield return revExpFrac;

            foreach (var frac in base.MakeFraction())
                yield return frac;
        }
        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            return new Exponentiation(lhn, rhn, this.LeftChildParen, this.RightChildParen);
        }
        #endregion

        /// <summary>
        /// Applies the product rule (ab)^n = a^n b^n, and also the fraction version, through the
        /// inherited _DistributeRight. Only the two top-level children of the result are checked.
        /// Where either is a power, its base parentheses are dropped when the constructor allows
        /// it, so (xy)^2 prints as x^2 y^2 rather than (x)^2 (y)^2.
        /// </summary>
        internal Node DistributeRight()
        {
            if (!(LeftChild is Multiplication) && !(LeftChild is Fraction))
                return Multiplication.MakeError(new Explanation(
                    "Exponentiation only distributes over multiplication and fractions."));

            var expNode = this._DistributeRight();
            var leftExp = expNode.LeftChild as Exponentiation;
            if (leftExp != null)
            {
                var noParens = leftExp.SetLeftChildParen(false);
                if (!noParens.Error)
                    expNode = (BinaryOperation)expNode.Apply(leftExp, _ => noParens);
            }

            var rightExp = expNode.RightChild as Exponentiation;
            if (rightExp != null)
            {
                var noParens = rightExp.SetLeftChildParen(false);
                if (!noParens.Error)
                    expNode = (BinaryOperation)expNode.Apply(rightExp, _ => noParens);
            }

            expNode.Explanation = new Explanation("Apply the product rule to {0}.", this.Base);
            return expNode.SkipIntermediateSteps(this);
        }

        /// <summary>
        /// Uses f^(a+b) = f^a · f^b, splitting only the top-level addition of the exponent. The
        /// base is cloned once for each factor so the two powers do not share a subtree. equiv is a
        /// separate copy built only to show the target form in the explanation.
        /// </summary>
        internal Multiplication DistributeBaseLeft()
        {
            if (!(RightChild is Addition))
                return Multiplication.MakeError(new Explanation(
                    "Exponentiation only distributes left over addition."));

            Node f = this.LeftChild;
            Node a = ((Addition) this.RightChild).LeftChild;
            Node b = ((Addition) this.RightChild).RightChild;

            var nodeA = new Exponentiation(f.Clone(), a);
            var nodeB = new Exponentiation(f.Clone(), b);
            var equiv = new Multiplication(nodeA, nodeB, true, true);

            return new Multiplication(nodeA, nodeB, true, true, false, false, this,
                                                    new Explanation("Rewrite {0} as {1}.", this, equiv));
        }

        /// <summary>
        /// Peels one factor off an integer power of at least 2: x^n becomes x · x^(n-1), and for n
        /// = 2 simply x · x. For example, (a+b)^3 becomes (a+b)·(a+b)^2. Variable bases are refused
        /// here; DistributeAnyBaseWithPosIntExponent below has the same logic without that guard.
        /// </summary>
        internal Multiplication DistributeBaseWithPosIntExponent()
        {
            var exponent = this.RightChild as RationalNumber;
            if (exponent == null) return Multiplication.MakeError(new Explanation("Cannot distribute base under non-RationalNumber exponent"));
            if (!exponent.IsInteger()) return Multiplication.MakeError(new Explanation("Cannot distribute base under non-integer exponent"));
            if (exponent.Value < 2) return Multiplication.MakeError(new Explanation("Cannot distribute base under exponent less than 2"));
            if (LeftChild is Variable) return Multiplication.MakeError(new Explanation("Should not distribute when base is a variable"));

            Node nodeB = exponent.Value == 2
                         ? this.LeftChild.Clone()
                         : new Exponentiation(this.LeftChild.Clone(), new RationalNumber(exponent.Value - 1, 0));
            return new Multiplication(this.LeftChild, nodeB, true, true, false, false, this,
                                                        new Explanation("Rewrite the exponentiation as a product."));
        }

        internal Multiplication DistributeAnyBaseWithPosIntExponent()
        {
            var exponent = this.RightChild as RationalNumber;
            if (exponent == null) return Multiplication.MakeError(new Explanation("Cannot distribute base under non-RationalNumber exponent"));
            if (!exponent.IsInteger()) return Multiplication.MakeError(new Explanation("Cannot distribute base under non-integer exponent"));
            if (exponent.Value < 2) return Multiplication.MakeError(new Explanation("Cannot distribute base under exponent less than 2"));
            Node nodeB = exponent.Value == 2 ? this.LeftChild.Clone() : new Exponentiation(this.LeftChild.Clone(), new RationalNumber(exponent.Value - 1, 0));
            return new Multiplication(this.LeftChild, nodeB, true, true, false, false, this,
                                                        new Explanation("Rewrite the exponentiation as a product."));
        }

        /// <summary>
        /// Accepts only a sum base with an integer exponent of at least 2. A square becomes a
        /// product of two copies of the sum: 2 is rewritten as a sum, the base is distributed over
        /// it, and the right identity removes each ^1, so (a+b)^2 becomes (a+b)(a+b). Exponents
        /// from MinPowerForMultinomialTheorem upward are expanded directly by the multinomial
        /// table.
        /// </summary>
        internal Node ExpandAdditiveBase()
        {
            var exponent = this.Exponent as RationalNumber;
            if (!(this.Base is Addition) || exponent == null || !exponent.IsInteger() || exponent.Value < 2)
                return Multiplication.MakeError(new Explanation("Bad input for Multiplication.ExpandAdditiveBase: {0}", this));

            if (exponent.Value < MinPowerForMultinomialTheorem)
            {
                var fstTwoTerms = (Multiplication)((Exponentiation)Apply(Exponent, x => ((RationalNumber)x).RewriteAsSum(1))).DistributeBaseLeft();
                fstTwoTerms = (Multiplication)fstTwoTerms.Apply(fstTwoTerms.RightChild, x => ((Exponentiation)x).ApplyRightIdentity());
                if (exponent.Value == 2)
                {
                    var next = (Multiplication)fstTwoTerms.Apply(fstTwoTerms.LeftChild, x => ((Exponentiation)x).ApplyRightIdentity());
                    return (Multiplication)next.SkipIntermediateSteps(this,
                                                                    new Explanation("Rewrite {0} as {1}.", this, next),
                                                                    DifficultyMap.ExponentiationAxiom);
                }
                return (Multiplication)fstTwoTerms.Apply(fstTwoTerms.LeftChild, x => ((Exponentiation)x).ExpandAdditiveBase());
            }

            return MultinomialTheorem();
        }

        internal Node ApplyRightIdentity()
        {
            return _ApplyRightIdentity();
        }

        internal Node ApplyLeftAnnihilator()
        {
            var ret = _ApplyLeftAnnihilator();
            ret.Explanation = new Explanation("One to any power is one.");
            ret.Difficulty = DifficultyMap.RaiseToOne;
            return ret;
        }

        /// <summary>
        /// Anything to the zero power is one, but only after the base is checked. The base is
        /// simplified first, and if it comes out as zero the rule refuses, which keeps 0^0 from
        /// becoming 1.
        /// </summary>
        internal RationalNumber ApplyZeroInExponent()
        {
            if (!this.RightChild.Equals(RationalNumber.Zero))
                return RationalNumber.MakeError(new Explanation("Zero was not the exponent."));
            if (LeftChild.Simplify().Equals(RationalNumber.Zero))
                return RationalNumber.MakeError(new Explanation("Zero in exponent only yields 1 when the base is nonzero."));

            var one = new RationalNumber(1, 0);
            return (RationalNumber)one.SkipIntermediateSteps(this,
                                                new Explanation("Anything raised to {0} is {1}.", 0, one),
                                                DifficultyMap.RaiseToZero);
        }

        /// <summary>
        /// Only a literal rational zero base with a positive rational exponent gives 0. Symbolic
        /// exponents and zero or negative exponents are refused, since 0^0 is undefined and 0^-1
        /// would be a division by zero.
        /// </summary>
        internal RationalNumber ApplyZeroInBase()
        {
            var baseNumber = this.LeftChild as RationalNumber;
            if (baseNumber == null || !baseNumber.Value.Equals(0))
                return RationalNumber.MakeError(new Explanation("Zero was not the base."));
            var expo = this.Exponent as RationalNumber;
            if (expo == null || expo.IsNonPositive())
                return RationalNumber.MakeError(new Explanation("ApplyZeroInBase only works with positive rational exponents."));

            var zero = new RationalNumber(0, 0);
            return (RationalNumber)zero.SkipIntermediateSteps(this, new Explanation("Raising {0} to any positive power yields {1}.", 0, zero), DifficultyMap.ExponentiationAxiom);
        }

        /// <summary>
        /// Applies (a^m)^n = a^(m·n). The exact runtime type is compared, so the left child must
        /// itself be an Exponentiation. The new exponent is an explicit product node; simplifying
        /// it is left to the caller or to the AndSimplifyExponent variant.
        /// </summary>
        internal Exponentiation AssociateRightFromExponentiation()
        {
            if (this.LeftChild.GetType() != this.GetType())
                return MakeError(new Explanation("Exponentiation can only associate right from exponentiation."));

            Node a = ((BinaryOperation) this.LeftChild).LeftChild;
            Node b = ((BinaryOperation) this.LeftChild).RightChild;
            Node c = this.RightChild;

            var ret = new Exponentiation(a, new Multiplication(b, c, true, true), false, false, this);
            return (Exponentiation)ret.SkipIntermediateSteps(this,
                                                new Explanation("Apply the power rule and multiply exponents, {0}.",
                                                                new Equality(Make("(a^m)^n"), Make("a^{mn}"))),
                                                DifficultyMap.ExponentiationAxiom);
        }

        /// <summary>
        /// Same power rule, but the product exponent is then simplified repeatedly until
        /// SimplifyStep stops changing it. The intermediate steps are kept as extra detail under a
        /// single "multiply the exponents" step. For example, (x^2)^3 reaches x^6.
        /// </summary>
        internal Exponentiation AssociateRightFromExponentiationAndSimplifyExponent()
        {
            var tmp = AssociateRightFromExponentiation();
            if (!tmp.Error)
            {
                tmp = (Exponentiation)tmp.Apply(tmp.Exponent,
                         x => x.ApplyRepeatedly<Node>(y => y.SimplifyStep()));
                tmp = (Exponentiation)tmp.MakeMoreDetail(this,
                                                        new Explanation("Multiply the exponents in {0}.", this),
                                                         DifficultyMap.ExponentiationAxiom);
            }
            return tmp;
        }

        /// <summary>
        /// Inverse of AssociateRightFromExponentiation: c^(a·b) becomes (c^a)^b. Which factor ends
        /// up inside depends on the operand order of the product. Callers such as
        /// WriteWithRationalExponent and MoveInsideRadical commute the product first to choose it.
        /// </summary>
        internal Exponentiation AssociateLeftFromMultiplication()
        {
            if (!((RightChild) is Multiplication))
                return MakeError(new Explanation("Exponentiation can only associate left from multiplication."));

            var c = LeftChild;
            var a = ((BinaryOperation) RightChild).LeftChild;
            var b = ((BinaryOperation) RightChild).RightChild;

            var expRet = new Exponentiation(new Exponentiation(c, a), b);
            return (Exponentiation)expRet.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as exponentiation.", this),
                                       DifficultyMap.ExponentiationAxiom);
        }

        /// <summary>
        /// Error sentinel with placeholder children. Callers must test Error, not the shape,
        /// because the node still looks like an ordinary power.
        /// </summary>
        internal static Exponentiation MakeError(Explanation expl)
        {
            return new Exponentiation(new Variable("error"), new Variable("error"))
            {
                Explanation = expl,
                Error = true
            };
        }

        /// <summary>
        /// Cancels b^(log_b x) to x without adding any explanation or step link. The bases must be
        /// structurally equal. CancelWithLog below does the same cancellation but records the step.
        /// </summary>
        internal Node ApplyRightInverse()
        {
            var rlog = RightChild as Log;
            if (rlog == null)
                return Node.MakeError(new Explanation("The right inverse of exponentiation is log."));

            if (!this.LeftChild.Equals(rlog.Base))
                return Node.MakeError(new Explanation(
                                     "Exponentiation and log cancel only when they have the same base."));

            return rlog.Argument;
        }

        /// <summary>
        /// Exact evaluation when both children are already RationalNumber. A non-rational child
        /// produces an error that names it, and 0^0 is rejected explicitly. The result carries a
        /// "raise to get" explanation at the RaiseRationals difficulty.
        /// </summary>
        internal override RationalNumber EvaluateRationals()
        {
            var left = LeftChild as RationalNumber ?? RationalNumber.MakeError(new Explanation(
                                                    "Exponentiation of rationals cannot evaluate {0}.",
                                                    LeftChild));
            var right = RightChild as RationalNumber ?? RationalNumber.MakeError(new Explanation(
                                                    "Exponentiation of rationals cannot evaluate {0}.",
                                                    RightChild));
            if (left.Error) return left;
            if (right.Error) return right;

            if(left.Equals(RationalNumber.Zero) && right.Equals(RationalNumber.Zero))
                return RationalNumber.MakeError(new Explanation("Zero to the power of zero is not defined."));

            var ret = left.Pow(right);
            var retExpl = new Explanation("Raise {0} to the power of {1} to get {2}.", left, right, ret);
            ret = (RationalNumber) ret.SkipIntermediateSteps(this, retExpl, DifficultyMap.RaiseRationals);
            return ret;
        }

        internal Node CancelWithLog()
        {
            var rLog = RightChild as Log;
            if (rLog == null)
                return Node.MakeError(new Explanation("Right node is not logarithm."));
            if (!rLog.Base.Equals(this.Base))
                return Node.MakeError(new Explanation("Bases do not match."));

            return rLog.Argument.SkipIntermediateSteps(this,
                                        new Explanation("Exponentiation and log are inverse functions."));
        }

        /// <summary>
        /// Requires a numeric exponent with a leading minus. A fraction base is flipped, so
        /// (a/b)^-1 becomes b/a and (a/b)^-3 becomes (b/a)^3. Any other base goes under 1, so x^-1
        /// becomes 1/x and x^-3 becomes 1/x^3.
        /// </summary>
        internal Node NegativeExponentToPositiveExponent()
        {
            if ((!(Exponent is RationalNumber) && !Exponent.IsQuotientOfIntegers()) ||
                !Exponent.HasLeadingNegative())
                return
                    Fraction.MakeError(
                        new Explanation(
                            "NegativeExponentToPositiveExponent requires exponent to be a negative decimal number."));

            var baseNodeFrac = this.Base as Fraction;
            Node ret;
            if (baseNodeFrac != null)
            {
                if (Exponent.Equals(RationalNumber.NegativeOne))
                    ret = baseNodeFrac.GetReciprocal();
                else
                    ret = new Exponentiation(baseNodeFrac.GetReciprocal(), Exponent.Negate());
            }
            else
            {
                var reciprocalDenominatorNode = Exponent.Equals(RationalNumber.NegativeOne)
                                                    ? Base
                                                    : new Exponentiation(Base, Exponent.Negate());
                ret = new Fraction(1, reciprocalDenominatorNode);
            }
            return ret.SkipIntermediateSteps(this,
                                            new Explanation(
                                                "Remove the negative exponent by rewriting {0} as {1}.", this, ret));
        }

        /// <summary>
        /// Factoring a node out of itself goes straight to the base class. A leading negative on
        /// the factor is taken off here, the positive factor is pulled out, and the product is
        /// negated afterwards. If no branch below applies, the sign is restored at the end before
        /// the base class handles it.
        /// </summary>
        internal override Multiplication FactorOut(Node factor)
        {
            if (Equals(factor))
                return base.FactorOut(factor);

            var negate = false;
            if (factor.HasLeadingNegative() && !this.Base.IsNegative() && !(factor is Addition)
                && !Base.Equals(factor.GetBase()) && !Base.Equals(factor))
            {
                negate = true;
                // Handle -x^2 + x^2
                factor = factor.Negate();
            }

            // Same base with numeric exponents on both sides: the exponent is split into a sum
            // holding the factor's exponent, and base^(p+q) is distributed into base^p · base^q.
            // For example, x^5 with factor x^2 yields x^2 · x^3. Every ^1 is then dropped. ^0 is
            // turned into 1 only on the right child, so the leftover cofactor can become 1.
            if (Base.Equals(factor.GetBase()))
            {
                var factorExpo = factor.GetExponet() as RationalNumber;
                var expo = Exponent as RationalNumber;
                // rn
                if (factorExpo != null && expo != null)
                {
                    Multiplication ret = (Multiplication)((Exponentiation)this.Apply(expo,
                            x => ((RationalNumber) x).RewriteAsSum(factorExpo).CommuteAddition())).
                        DistributeBaseLeft().
                        ApplyCompletely<Exponentiation>(
                            x => x.ApplyRightIdentity());
                    Multiplication distributedRet = ret;
                    ret = (Multiplication)ret.ApplyRecursivelyWhen<Exponentiation>(x => x.ApplyZeroInExponent(), x => x == distributedRet.RightChild);
                    if (negate)
                        ret = (Multiplication)ret.Negate();
                    ret.SkipIntermediateSteps(this,
                                              new Explanation("Factor {0} out of {1}.", ret.LeftChild, this),
                                              DifficultyMap.FactorOut);
                    return ret;
                }

                // general node
                Exponentiation newExponent = RewriteExponentAsSum(factor.GetExponet());
                Multiplication expandedExponent = (Multiplication)((Exponentiation)newExponent.Apply(newExponent.Exponent,
                        x => ((Addition)x).CommuteAddition())).
                    DistributeBaseLeft().
                    ApplyCompletely<Exponentiation>(
                        x => x.ApplyRightIdentity());
                Multiplication distributed = expandedExponent;
                expandedExponent = (Multiplication)expandedExponent.ApplyRecursivelyWhen<Exponentiation>(
                    x => x.ApplyZeroInExponent(),
                    x => x == distributed.RightChild);
                if (negate)
                    expandedExponent = (Multiplication)expandedExponent.Negate();
                expandedExponent.SkipIntermediateSteps(this,
                                                       new Explanation("Factor {0} out of {1}.",
                                                                       expandedExponent.LeftChild, this),
                                                       DifficultyMap.FactorOut);
                return expandedExponent;
            }

            // The factor is the bare base, treated as base^1. For example, x^3 with factor x
            // becomes x · x^2 by the same sum-and-distribute pipeline.
            if (this.Base.Equals(factor))
            {
                Exponentiation newExponent = RewriteExponentAsSum(RationalNumber.One);
                Multiplication expandedExponent = (Multiplication)((Exponentiation)newExponent.Apply(newExponent.Exponent,
                                                                                     x => ((Addition) x).CommuteAddition())).
                    DistributeBaseLeft().
                    ApplyCompletely<Exponentiation>(
                        x => x.ApplyRightIdentity());
                Multiplication distributed = expandedExponent;
                expandedExponent = (Multiplication)expandedExponent.ApplyRecursivelyWhen<Exponentiation>(
                    x => x.ApplyZeroInExponent(),
                    x => x == distributed.RightChild);
                if (negate)
                    expandedExponent = (Multiplication)expandedExponent.Negate();
                expandedExponent.SkipIntermediateSteps(this,
                                                       new Explanation("Factor {0} out of {1}.", expandedExponent.LeftChild,
                                                                       this),
                                                       DifficultyMap.FactorOut);
                return expandedExponent;
            }

            if (negate)
                factor = factor.Negate();
            return base.FactorOut(factor);
        }

        /// <summary>
        /// Rewrites exponent e as (e + (-r)) + r, then lets MoveAndCombineStep combine the left
        /// pair. If that pair is still a sum, an identity such as +0 is removed. The right addend r
        /// is kept intact so DistributeBaseLeft can later give it its own factor.
        /// </summary>
        internal Exponentiation RewriteExponentAsSum(Node rightAddend)
        {
            var ret = (Exponentiation) this.Apply(
                Exponent,
                x => new Addition(new Addition(x, rightAddend.Negate(), true, false), rightAddend, true, false));
            ret = (Exponentiation)ret.Apply(((Addition)ret.Exponent).LeftChild, x => ((Addition)x).MoveAndCombineStep());

            if (((Addition)ret.Exponent).LeftChild is Addition)
            {
                ret = (Exponentiation)ret.Apply(((Addition)ret.Exponent).LeftChild, x => ((Addition)x).ApplyLeftOrRightIdentity());
            }

            return ret;
        }

        /// <summary>
        /// Only the form a^(1/n), with n a positive integer other than 1, becomes the nth root of
        /// a. Non-unit numerators and symbolic indices give an error. MakeRadical below is looser
        /// and accepts any denominator node.
        /// </summary>
        internal Radical ToRadical()
        {
            var numerator = this.Exponent as Fraction;
            if (numerator != null && numerator.Numerator.Equals(RationalNumber.One))
            {
                var index = numerator.Denominator as RationalNumber;
                if (index != null && index.IsInteger() && index.IsPositive() && !index.Equals(RationalNumber.One))
                    return new Radical(index, this.Base);
            }

            return Radical.MakeError(new Explanation("Cannot make {0} into a radical.", this));
        }

        /// <summary>
        /// Recognises exactly i^2 and replaces it with -1. The explanation shows a freshly built
        /// i^2 rather than this node.
        /// </summary>
        internal RationalNumber SquareImaginaryUnit()
        {
            var expo = this.Exponent as RationalNumber;
            if (expo != null && expo.Equals(new RationalNumber(2, 0)) &&
                this.Base.Equals(Imaginary.Unit))
                return (RationalNumber)RationalNumber.NegativeOne.SkipIntermediateSteps(this,
                                            new Explanation("Rewrite {0} as {1}.", new Exponentiation(new Imaginary(), RationalNumber.Two), RationalNumber.NegativeOne));

            return RationalNumber.MakeError(new Explanation("Cannot square imaginary unit on node {0}.", this));
        }

        /// <summary>
        /// A polynomial term needs a literal non-negative integer exponent and a polynomial base.
        /// For example, x^2 qualifies, while x^(1/2) and x^n do not.
        /// </summary>
        internal override bool IsPolynomial()
        {
            var expoAsRational = Exponent as RationalNumber;
            return expoAsRational != null && expoAsRational.IsInteger() && expoAsRational.IsNonNegative()
                && Base.IsPolynomial();
        }

        /// <summary>
        /// Inverted result convention: success here means "undefined". It returns a node whose
        /// Status is Undefined when one is found, and otherwise an error saying the power is
        /// defined. The exponent is simplified first. The base is simplified only when the exponent
        /// became zero, because only then can the base make the whole power undefined as 0^0.
        /// </summary>
        internal Exponentiation CheckIfUndefined()
        {
            if (this.Status == StatusEnum.Undefined)
                return this;

            var so = new SimplifyOptions();
            var ret = (Exponentiation) this.Apply(Exponent, x => x.SimplifyRepeatedly(so));
            if (ret.Status == StatusEnum.Undefined)
                return ret;

            if (ret.Exponent.Equals(RationalNumber.Zero))
            {
                ret = (Exponentiation) ret.Apply(this.Base, x => x.SimplifyRepeatedly(so));
                if (ret.Status == StatusEnum.Undefined)
                    return ret;
            }

            return MakeError(new Explanation("Exponentiation is defined."));
        }

        /// <summary>
        /// Picks the product rule for a product base, otherwise the exponent split for a sum
        /// exponent, otherwise returns the node unchanged. A fraction base does not trigger the
        /// product rule on this path.
        /// </summary>
        internal override Node Expand()
        {
            if (LeftChild is Multiplication)
                return DistributeRight();
            if (RightChild is Addition)
                return DistributeBaseLeft();
            return this;
        }

        /// <summary>
        /// Plain-text output. A radical base is wrapped in braces when it has no explicit
        /// parentheses. An exponent whose text is longer than one character is braced, so x^2 stays
        /// x^2 but x^10 prints as x^{10}.
        /// </summary>
        public override string ToString()
        {
            var leftStr = LeftChild.ToString();
            if (BaseParen)
                leftStr = "(" + leftStr + ")";
            else if (Base is Radical)
                leftStr = "{" + leftStr + "}";

            var rightStr = RightChild.ToString();
            if (ExponentParen)
                rightStr = "(" + rightStr + ")";
            else if (rightStr.Length > 1)
                rightStr = "{" + rightStr + "}";
            return leftStr + "^" + rightStr;
        }

        /// <summary>
        /// AsciiMath output always parenthesises the exponent. A trig base is written with the
        /// power between the function name and its argument, in the form name^(n)(arg).
        /// </summary>
        public override string ToAsciiMath()
        {
            var leftStr = LeftChild.ToAsciiMath();
            if (BaseParen)
                leftStr = "(" + leftStr + ")";
            else if (Base is Radical)
                leftStr = "(" + leftStr + ")";
            var rightStr = "(" + RightChild.ToAsciiMath() + ")";
            if (LeftChild is Trig)
            {
                var trigBase = (Trig) LeftChild;
                return trigBase.getType() + "^" + rightStr + "(" + trigBase.Arg.ToAsciiMath() + ")";
            }
            return leftStr + "^" + rightStr;
        }

        /// <summary>
        /// SEO text wraps radical, integral and limit bases in parentheses. The exponent is wrapped
        /// unless it is a Factor, so compound exponents are always bracketed.
        /// </summary>
        public override string ToSeoText(SeoTextOptions options)
        {
            var leftStr = Base.ToSeoText(options);
            var rightStr = Exponent.ToSeoText(options);
            if (BaseParen || Base is Radical || Base is Integration || Base is Solver.Solver2.Operators.UnaryOperators.Limit)
                leftStr = "(" + leftStr + ")";
            if (ExponentParen || !(Exponent is Factor))
                rightStr = "(" + rightStr + ")";
            return leftStr + "^" + rightStr;
        }

        /// <summary>
        /// LaTeX output: a single-character exponent is left bare and longer ones are braced, so
        /// x^2 but x^{-1}. A trig or log base with a rational exponent takes the exponent right
        /// after the function name, as \sin^{2}\left(x\right), instead of raising the whole call.
        /// </summary>
        public override string ToLatex()
        {
            var baseTrigWithRationalExponent = Base as Trig;
            var baseLogWithRationalExponent = Base as Log;
            var rightStr = Exponent.ToLatex();
            if (ExponentParen)
                rightStr = "{\\left(" + rightStr + "\\right)}";
            else if (rightStr.Length > 1)
                rightStr = "{" + rightStr + "}";

            if (baseTrigWithRationalExponent != null && Exponent is RationalNumber)
                return @"\" + baseTrigWithRationalExponent.Type + "^" + rightStr + @"\left(" + baseTrigWithRationalExponent.Arg.ToLatex() + @"\right)";

            if (baseLogWithRationalExponent != null && Exponent is RationalNumber)
                return baseLogWithRationalExponent.ToLatexFirstHalf() + "^" + rightStr + baseLogWithRationalExponent.ToLatexSecondHalf();
            
            var leftStr = LeftChild.ToLatex();
            if (BaseParen)
                leftStr = "{\\left(" + leftStr + @"\right)}";
            else if (!(LeftChild is Factor))
                leftStr = "{" + leftStr + "}";

            return leftStr + "^" + rightStr;
        }

        /// <summary>
        /// Emits an msup element indented by depth spaces. When the base is trig or log with a
        /// rational exponent, only the function name goes into the msup base and the argument is
        /// appended after the msup in mfenced. This mirrors the superscript style used by ToLatex.
        /// </summary>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var baseTrigWithRationalExponent = Base as Trig;
            var trigHasSupScriptStyle = baseTrigWithRationalExponent != null && Exponent is RationalNumber;
            var baseLogWithRationalExponent = Base as Log;
            var logHasSupScriptStyle = baseLogWithRationalExponent != null && Exponent is RationalNumber;
            string convertedBase;
            var currIdent = new string(' ', depth);
            if (trigHasSupScriptStyle)
            {
                convertedBase = currIdent + @"<mi>" + baseTrigWithRationalExponent.Type + "</mi>\n";
            }
            else if (logHasSupScriptStyle)
            {
                convertedBase = currIdent + baseLogWithRationalExponent.GetMathMLOperationString(ci);
            }
            else
            {
                convertedBase = this.LeftChild.ToMathML(ci, depth + 1);
                if (this.BaseParen)
                    convertedBase = currIdent + "<mfenced><mrow>\n" + convertedBase + currIdent + "</mrow></mfenced>\n";
            }

            var convertedExponent = this.RightChild.ToMathML(ci, depth + 1);
            if (this.ExponentParen)
                convertedExponent = currIdent + "<mfenced><mrow>\n" + convertedExponent + currIdent + "</mrow></mfenced>\n";

            string ret = currIdent + "<msup>\n" + convertedBase + convertedExponent + currIdent + "</msup>\n";

            if (trigHasSupScriptStyle)
            {
                ret += currIdent + "<mfenced>\n" + baseTrigWithRationalExponent.Arg.ToMathML(ci, depth + 1) + currIdent + "</mfenced>\n";
            }
            else if (logHasSupScriptStyle)
            {
                ret +=  currIdent + "<mfenced>\n" + baseLogWithRationalExponent.GetMathMLArgStr(ci) + currIdent + "</mfenced>\n";
            }

            return ret;
        }

        /// <summary>
        /// Solver-format output. A trig base with a rational exponent gets a dedicated form.
        /// Otherwise the base is wrapped when flagged or when it is a binary operation other than a
        /// radical. The exponent is wrapped when flagged or when it contains a power anywhere. The
        /// assembled string then passes through FixLimitParen.
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            var baseTrigWithRationalExponent = Base as Trig;
            if (baseTrigWithRationalExponent != null && Exponent is RationalNumber)
                return "+@" + baseTrigWithRationalExponent.Type + "^" + Exponent.ToSolverFormat() + "^(" + baseTrigWithRationalExponent.Arg.ToSolverFormat() + ")&";

            var leftStr = LeftChild.ToSolverFormat();
            if (BaseParen || (LeftChild is BinaryOperation && !(LeftChild is Radical)))
                leftStr = "+(" + leftStr + ")";

            var rightStr = RightChild.ToSolverFormat();
            if (ExponentParen || Exponent.Any<Exponentiation>(null))
                rightStr = "(" + rightStr + ")";

            return FixLimitParen(leftStr + "^" + rightStr + "^");
        }

        /// <summary>
        /// Converts both children to exact rationals, stopping at the first failure, and writes
        /// them back into a working copy before evaluating. A negative base with an exponent
        /// strictly between 0 and 1 is refused first, so (-8)^(1/3) gives an error rather than a
        /// rational.
        /// </summary>
        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            var child = this;
            
            // Make rationals
            var baseRn = child.Base.MakeRationalNumber(so);
            if (baseRn.Error) return baseRn;
            child = (Exponentiation) child.ReplaceLeft(baseRn);
            var expoRn = child.Exponent.MakeRationalNumber(so);
            if (expoRn.Error) return expoRn;
            child = (Exponentiation) child.ReplaceRight(expoRn);

            // Logic
            if (expoRn.Value > 0 && expoRn.Value < 1 && baseRn.IsNegative())
                return RationalNumber.MakeError(new Explanation("Negative raised to a fractional exponent"));

            return child.EvaluateRationals();
        }

        /// <summary>
        /// Lazily offers the product-rule form and then the exponent-split form. Each is included
        /// only when it succeeded. The `as` cast also drops results of the product rule that are
        /// not Multiplication nodes. Inherited alternatives follow.
        /// </summary>
        internal override IEnumerable<Multiplication> MakeMultiplication()
        {
            var mult = DistributeRight() as Multiplication;
            if (mult != null && !mult.Error)
                yield return mult;
            var distributedBase = DistributeBaseLeft();
            if (distributedBase != null && !distributedBase.Error)
                yield return distributedBase;
            foreach (var ret in base.MakeMultiplication())
                yield return ret;
        }

        internal override IEnumerable<Exponentiation> MakeExponentiation()
        {
            yield return this;
        }

        /// <summary>
        /// Yields the radical form for any exponent 1/d without checking what d is. Nothing is
        /// yielded when the numerator is not one.
        /// </summary>
        internal override IEnumerable<Radical> MakeRadical()
        {
            var numerator = this.Exponent as Fraction;
            if (numerator != null && numerator.Numerator.Equals(RationalNumber.One))
            {
                yield return new Radical(numerator.Denominator, this.Base, null, this,
                                         new Explanation("Rewrite {0} as a radical.",
                                                         this));
            }
        }

        /// <summary>
        /// Tries the product rule, then the exponent split, and returns the node itself when
        /// neither applies. This keeps callers from seeing an error node.
        /// </summary>
        internal override Node DistributeLeftOrRight()
        {
            var ret = DistributeRight();
            if (!ret.Error) return ret;

            ret = DistributeBaseLeft();
            if (!ret.Error) return ret;

            return this;
        }

        /// <summary>
        /// Same fallback pattern: an error from the right identity is swallowed and the unchanged
        /// node is returned.
        /// </summary>
        internal override Node ApplyLeftOrRightIdentity()
        {
            var ret = ApplyRightIdentity();
            if(ret.Error)
                return this;

            return ret;
        }

        /// <summary>
        /// The order of these tries matters. x^1 comes first. The zero-exponent rule refuses a zero
        /// base and the zero-base rule needs a positive exponent, so 0^0 slips past both and ends
        /// at EvaluateRationals, which reports it as undefined. Radical-style fractional exponents
        /// are tried before the general exact power.
        /// </summary>
        internal override Node Evaluate(SimplifyOptions so = null)
        {
            var ret = ApplyRightIdentity();
            if (!ret.Error) return ret;
            ret = ApplyZeroInExponent();
            if (!ret.Error) return ret;
            ret = ApplyZeroInBase();
            if (!ret.Error) return ret;
            ret = ApplyLeftAnnihilator();
            if (!ret.Error) return ret;
            ret = RewriteBaseAsPowerAndEvaluate();
            if (!ret.Error) return ret;
            ret = EvaluateFractionalExponent();
            if (!ret.Error) return ret;
            ret = EvaluateDecimalBaseFractionalExponent();
            if (!ret.Error)
                return ret;

            return EvaluateRationals();
        }

        /// <summary>
        /// Handles a^(1/n) where a can be rewritten as b^n. The chain is (b^n)^(1/n), then
        /// b^(n·1/n), then the exponent is simplified, then b^1 becomes b. For example, 8^(1/3)
        /// gives 2 when WriteWithRationalExponent can express 8 as 2^3.
        /// </summary>
        internal Node RewriteBaseAsPowerAndEvaluate()
        {
            var fracExpo = Exponent as Fraction;
            if (fracExpo != null)
            {
                var numerator = fracExpo.Numerator as RationalNumber;
                var denominator = fracExpo.Denominator as RationalNumber;
                if (numerator != null && numerator.Equals(RationalNumber.One) && denominator != null && denominator.IsInteger() && denominator.IsPositive())
                {
                    var newBase = Apply(Base, x => x.WriteWithRationalExponent(denominator));
                    if (!newBase.Error)
                    {
                        var ret = ((Exponentiation)newBase).AssociateRightFromExponentiation();
                        ret = (Exponentiation)ret.Apply(ret.Exponent, x => x.Simplify());
                        return ret.ApplyRightIdentity();
                    }
                }
            }

            return Node.MakeError(new Explanation("Could not evaluate as radical."));
        }

        /// <summary>
        /// Pattern matching with this node as the rule pattern. It yields one MatchObject for each
        /// way the source fits. A pattern that contains trig functions only considers sources
        /// sharing at least one trig function type with it, which prunes trig rules early.
        /// </summary>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // Skips all trig expressions unless both the base and the source have matching expressions in terms of functions (not variables)
            var baseTrigWithType = new SortedSet<string>(this.Enumerate<Trig>(true, false).Select(x => x.Type));
            if (baseTrigWithType.Any() &&
                !source.Enumerate<Trig>(true, false).Select(x => x.Type).Intersect(baseTrigWithType).Any())
                yield break;
            // A child MatchObject is used so bindings made while exploring one alternative do not
            // leak into sibling alternatives.
            mo = mo == null ? new MatchObject() : mo.MakeChild();

            // Partial matching on a non-power source recurses into each child. The match's Steps
            // are then rebuilt inside the parent so they describe the whole source.
            if (matchPart && !limitMatchPartDepth && !(source is Exponentiation))
            {
                foreach (var child in source.Children())
                {
                    foreach (var term in this.Match(child, mo, matchPart: true))
                    {
                        var capturedMatch = term;
                        // capturedMatch holds the match so the lambda uses this iteration's value.
                        term.Steps = source.Apply(child, x => capturedMatch.Steps);
                        yield return term;
                    }
                }
            }

            // An optional exponent lets the base pattern match the source on its own, as if the
            // exponent were 1.
            if (mo.IsOptional(Exponent))
            {
                foreach (var term in Base.Match(source, mo, matchPart: false))
                    yield return term;
            }
            

            if (mo.IsOptional(Base))
                throw new ArgumentException("The base of an exponent rule can not be optional.");


            // With a literal rational exponent n in the pattern, the source is first rewritten to
            // have exactly exponent n. For example, x^6 is offered as (x^2)^3 for n = 3. Otherwise
            // every exponentiation form of the source is tried.
            var expo = Exponent as RationalNumber;
            IEnumerable<Exponentiation> equivalentTargets;

            if (expo != null)
            {
                var item = source.WriteWithRationalExponent(expo);
                var list = new List<Exponentiation>();
                if (!item.Error)
                    list.Add(item);

                equivalentTargets = list;
            }
            else
            {
                equivalentTargets = source.MakeExponentiation();
            }

            foreach (var expTarget in equivalentTargets)
            {
                if (matchPart && source is Exponentiation)
                {
                    foreach (var child in expTarget.Children())
                    {
                        foreach (var term in this.Match(child, mo, matchPart: true, limitMatchPartDepth: limitMatchPartDepth))
                        {
                            var capturedMatch = term;
                            term.Steps = expTarget.Apply(child, x => capturedMatch.Steps);
                            yield return term;
                        }
                    }
                }

                // The base is matched first and its bindings feed the exponent match, so a
                // variable shared by both must bind consistently. Steps are rebuilt by replacing
                // left then right, and MatchNode is the fully replaced target.
                foreach (var moBase in Base.Match(expTarget.Base, mo, matchPart: false))
                {
                    moBase.Steps = expTarget.ReplaceLeft(moBase.Steps);
                    foreach (var m in Exponent.Match(expTarget.Exponent, moBase, matchPart: false))
                    {
                        m.Steps = ((Exponentiation) moBase.Steps).ReplaceRight(m.Steps);
                        m.MatchNode = m.Steps;
                        yield return m;
                    }
                }
            }
        }

        /// <summary>
        /// Memoises failures for each SimplifyOptions value, relying on that type's equality.
        /// Returning the node unchanged also counts as a failure, so the same node is not run
        /// through the whole rule chain twice under the same options.
        /// </summary>
        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
                so = new SimplifyOptions();

            if (this.failedSimplifyAttempts.Contains(so))
                return
                    Node.MakeError(
                        "Not attempting simplification because it failed previously.");

            var ret = this.SimplifyStepInternal(so);
            if (ret.Error || ret == this)
                this.failedSimplifyAttempts.Add(so);
            return ret;
        }

        /// <summary>
        /// Priority chain; the first success returns. Power-of-power folding with numeric exponents
        /// comes first, then product-rule distribution when the base holds a negative-exponent
        /// power. Log cancellation and plus-minus removal follow, then the inherited step, then
        /// local rewrites. Expansion of sum bases comes late and is skipped when NoExpand is set.
        /// </summary>
        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            if (so == null)
                so = new SimplifyOptions();

            Node ret = AssociateRightWithRationalExponents();
            if (!ret.Error) return ret;

            if (Base.Any<Node>(x => x is Exponentiation && ((Exponentiation)x).Exponent is RationalNumber && ((RationalNumber)((Exponentiation)x).Exponent).IsNegative()))
            {
                ret = this.ApplyCompletely<Exponentiation>(x => x.DistributeRight());
                if (!ret.Error && ret != this)
                    return ret.MakeMoreDetail(this,
                                                new Explanation("Use the power rule {0} to distribute the exponent.",
                                                                new Equality(
                                                                    new Exponentiation(
                                                                        new Multiplication(new Variable("a"), new Variable("b"), true, true),
                                                                        new Variable("n")),
                                                                    new Multiplication(
                                                                        new Exponentiation(new Variable("a"), new Variable("n")),
                                                                        new Exponentiation(new Variable("b"), new Variable("n")),
                                                                        true, true))),
                                                null, true);
            }

            ret = CancelWithLog();
            if (!ret.Error) return ret;
            ret = LogInExponentStep();
            if (!ret.Error) return ret;
            // A plus-minus with an implied zero, raised to an even power, keeps only its operand
            // because the sign no longer matters. For example, (±x)^2 becomes x^2.
            if (Exponent is RationalNumber && ((RationalNumber) Exponent).IsEven())
            {
                var baseAsPlusMinus = Base as PlusMinus;
                if (baseAsPlusMinus!=null && baseAsPlusMinus.ImpliedZero)
                    return
                        this.Apply<PlusMinus>((PlusMinus) LeftChild, x => x.RightChild)
                            .SkipIntermediateSteps(
                                this,
                                new Explanation(
                                    "Remove the plus-minus sign on {0} because it is raised to an even power.",
                                    Base),
                                DifficultyMap.SimplifyBasic);
            }

            ret = base.SimplifyStep(so);
            if (!ret.Error && ret != this)
                return ret;

            ret = RemoveExtraParentheses();
            if (!ret.Error) return ret;

            ret = AssociateRightFromExponentiationAndSimplifyExponent();
            if (!ret.Error) return ret;

            ret = ApplyRightIdentity();
            if (!ret.Error) return ret;

            ret = NegativeExponentToPositiveExponent();
            if (!ret.Error) return ret;

            ret = DistributeRight();
            if (!ret.Error) return ret;

            ret = Evaluate(so);
            if (!ret.Error) return ret;

            if (!so.NoExpand)
            {
                ret = ExpandAdditiveBase();
                if (!ret.Error) return ret;    
            }

            ret = CancelWithRadical();
            if (!ret.Error) return ret;

            ret = MoveInsideRadical();
            if (!ret.Error) return ret;

            // Powers of i are handled in two passes. The first leaves i^2 and i^4 alone so larger
            // powers are reduced first. The second then evaluates the remaining squares and fourth
            // powers.
            ret = this.ApplyCompletely<Exponentiation>(x => x.SimplifyImaginaryPower(false));
            if (!ret.Error && ret != this)
                return ret.MakeMoreDetail(this,
                                          new Explanation("Rewrite {0} as {1}.", this, ret));

            ret = this.ApplyCompletely<Exponentiation>(x => x.SimplifyImaginaryPower(true));
            if (!ret.Error && ret != this)
                return ret.MakeMoreDetail(this,
                                          new Explanation("Rewrite {0} as {1}.", this, ret));

            ret = ExtractPerfectPowersFromExponentiation();
            if (!ret.Error) return ret;

            return this;
        }

        /// <summary>
        /// Shorter chain for basic simplification. When moving the exponent inside a radical
        /// succeeds, the resulting radical gets one immediate basic step. That step is folded in as
        /// detail so the caller sees a single rewrite.
        /// </summary>
        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            Node ret = AssociateRightFromExponentiationAndSimplifyExponent();
            if (!ret.Error) return ret;
            ret = ApplyRightIdentity();
            if (!ret.Error) return ret;
            ret = CancelWithLog();
            if (!ret.Error) return ret;
            ret = Evaluate(so);
            if (!ret.Error) return ret;
            ret = CancelWithRadical();
            if (!ret.Error) return ret;
            ret = MoveInsideRadical();
            if (!ret.Error)
            {
                var asRad = ret as Radical;
                if (asRad!=null)
                {
                    var simplifiedRadical = asRad.BasicSimplifyStep(so);
                    if (!simplifiedRadical.Error)
                        return simplifiedRadical.MakeMoreDetail(this,
                                          new Explanation("Rewrite {0} as {1}.", this, simplifiedRadical));
                }
                return ret;
            }

            ret = SimplifyImaginaryPower();
            if (!ret.Error) return ret;

            ret = FactorIntegers();
            if (!ret.Error) return ret;

            return base.BasicSimplifyStep();
        }

        /// <summary>
        /// Folds (a^m)^n only when both exponents are numeric: a rational, or a fraction of two
        /// rationals, possibly with a leading negative. For example, (x^2)^3 becomes x^6 and
        /// (x^(1/2))^4 becomes x^2. A base of i is excluded here; powers of i are handled by
        /// SimplifyImaginaryPower.
        /// </summary>
        internal Exponentiation AssociateRightWithRationalExponents()
        {
            var fracExponent = Exponent.AsTypeIgnoreNegative<Fraction>();
            if (Exponent is RationalNumber || (fracExponent != null && fracExponent.Numerator is RationalNumber && fracExponent.Denominator is RationalNumber))
            {
                    var left = this.Base as Exponentiation;
                    if (left != null && !left.Base.Equals(Imaginary.Unit))
                    {
                        var newExpoAsFrac = left.Exponent.AsTypeIgnoreNegative<Fraction>();
                        if (left.Exponent is RationalNumber || (newExpoAsFrac != null && newExpoAsFrac.Numerator is RationalNumber && newExpoAsFrac.Denominator is RationalNumber))
                            return this.AssociateRightFromExponentiationAndSimplifyExponent();
                    }
            }
            return MakeError(new Explanation("Could not associate right with rational exponents: {0}", this));
        }

        /// <summary>
        /// Covers non-integer rational bases with fraction exponents. The fraction is evaluated to
        /// a rational and RationalNumber.Pow computes the result in a single step. Integer bases go
        /// to EvaluateFractionalExponent instead.
        /// </summary>
        internal RationalNumber EvaluateDecimalBaseFractionalExponent()
        {
            var baseNumber = this.Base as RationalNumber;
            if (baseNumber == null || baseNumber.IsInteger())
                return RationalNumber.MakeError(new Explanation("Could not evaluate fractional exponent: {0}", this));
            var frac = this.Exponent as Fraction;
            if (frac == null || !(frac.Numerator is RationalNumber) || !(frac.Denominator is RationalNumber))
                return RationalNumber.MakeError(new Explanation("Could not evaluate fractional exponent: {0}", this));

            var res = baseNumber.Pow(frac.EvaluateRationals());
            var retExpl = new Explanation("Raise {0} to the power of {1} to get {2}.", baseNumber, frac, res);
            res = (RationalNumber)res.SkipIntermediateSteps(this, retExpl, DifficultyMap.RaiseRationals);
            return res;
        }

        /// <summary>
        /// Integer base with fraction exponent: the numerator is factored out of the exponent and
        /// the result reassociated into (b^(1/q))^p, so 8^(2/3) gives (8^(1/3))^2. The inner power
        /// is then evaluated by RewriteBaseAsPowerAndEvaluate, so 8^(2/3) becomes 2^2. It fails
        /// when that inner base is not a perfect qth power.
        /// </summary>
        internal Exponentiation EvaluateFractionalExponent()
        {
            var baseNumber = this.Base as RationalNumber;
            if (baseNumber == null || !baseNumber.IsInteger())
                return MakeError(new
                                     Explanation("Could not evaluate fractional exponent: {0}", this));
            var frac = this.Exponent as Fraction;
            if (frac == null || !(frac.Numerator is RationalNumber) || !(frac.Denominator is RationalNumber))
                return MakeError(new
                                     Explanation("Could not evaluate fractional exponent: {0}", this));

            var distNumerator = (Exponentiation)((Exponentiation)this.Apply(frac, x => x.FactorNumeratorRight()))
                .AssociateLeftFromMultiplication()
                .MakeMoreDetail(this, new Explanation("Rewrite {0} as a product.", this.Exponent));
            var tryEval = ((Exponentiation)distNumerator.Base).RewriteBaseAsPowerAndEvaluate();
            if (tryEval.Error) return MakeError(tryEval.Explanation);
            return (Exponentiation)((Exponentiation)distNumerator.Apply(distNumerator.Base, x => tryEval))
                .RemoveExtraParentheses()
                .MakeMoreDetail(distNumerator, new Explanation("Simplify."));
        }

        /// <summary>
        /// With a rational exponent only the base is factored, and the power stays on the outside.
        /// </summary>
        public override Node FindFactoredForm(SimplifyOptions so = null, bool trySlowMethods = false)
        {
            if (so == null)
                so = new SimplifyOptions();

            if (Exponent is RationalNumber)
                return Apply(Base, x => x.FindFactoredForm(so, trySlowMethods));
            return base.FindFactoredForm(so, trySlowMethods);
        }

        /// <summary>
        /// Rewrites this as (something)^n. n is factored out of the exponent, the product is
        /// commuted so n becomes the outer exponent, and the result is reassociated: x^6 with n = 3
        /// gives (x^2)^3. It is refused when the remaining exponent would contain a non-integer
        /// rational.
        /// </summary>
        internal override Exponentiation WriteWithRationalExponent(RationalNumber n, SimplifyOptions so = null)
        {
            if (this.Exponent.Equals(n))
                return this;
            var ret = this.Apply(Exponent, x => x.FactorOut(n));
            if (!ret.Error)
            {
                var retAsExponentiation = ret as Exponentiation;
                if (retAsExponentiation != null && !(retAsExponentiation.Exponent.Any<RationalNumber>(x => !x.IsInteger())))
                {
                    // Stuff each factor onto the end of individual bases
                    var associated = ((Exponentiation) retAsExponentiation.Apply(retAsExponentiation.Exponent,
                                                            x => ((Multiplication)x).CommuteMultiplication())).
                        AssociateLeftFromMultiplication();
                    return (Exponentiation) associated.SkipIntermediateSteps(this,
                        new Explanation("Rewrite {0} as {1}.", this, associated));
                }
            }
            return MakeError(new Explanation("Can not raise {0} to {1}.", this, n));
        }

        /// <summary>
        /// Factors out the largest multiple of n that the exponent allows, provided it is a
        /// non-negative rational and n is positive. When n divides the exponent, the power is
        /// rewritten as (.)^n times 1. Otherwise, when the exponent exceeds n, the remainder r is
        /// split off: x^7 with n = 2 gives x^6 · x, then (x^3)^2 · x. It is refused when the
        /// exponent is smaller than n and not divisible by it.
        /// </summary>
        internal override Multiplication FactorOutPower(RationalNumber n, SimplifyOptions so = null)
        {
            if (n.Value <= 0)
                return Multiplication.MakeError(new Explanation("Power must be positive"));

            var expo = Exponent as RationalNumber;
            if (expo!=null && expo.Value >= 0)
            {
                if (expo.Value%n.Value == 0) // Can be recursively factored
                {
                    return WriteWithRationalExponent(n, so).InsertMultiplicationRightIdentity();
                }
                if (expo.Value > n.Value)
                {
                    var leftOver = new RationalNumber(expo.Value % n.Value, 0);
                    var fullRepExp = (Multiplication)((Exponentiation)Apply(expo, x => ((RationalNumber) x).RewriteAsSum(leftOver))).
                        DistributeBaseLeft();
                    if (leftOver.Equals(RationalNumber.One))
                    {
                        fullRepExp = (Multiplication)fullRepExp.Apply(fullRepExp.RightChild, x => ((Exponentiation) x).ApplyRightIdentity());
                    }
                    fullRepExp = (Multiplication)fullRepExp.SkipIntermediateSteps(this,
                                                new Explanation("Factor out {0}.", fullRepExp.LeftChild));
                    var newLeft = (Multiplication)fullRepExp.Apply(fullRepExp.LeftChild,
                                                                x => ((Exponentiation) x).WriteWithRationalExponent(n,
                                                                                                                    so));
                    if (newLeft != fullRepExp)
                    {
                        newLeft = (Multiplication) newLeft.SkipIntermediateSteps(fullRepExp,
                                            new Explanation("Rewrite {0} as {1}.", fullRepExp.LeftChild,
                                                            newLeft.LeftChild));
                    }
                    return newLeft;
                }
            }
            
            return Multiplication.MakeError(new Explanation("Can not factor out {0} power from {1}.",
                                                             n, this));
        }

        /// <summary>
        /// Cancels (nth root of a)^n to a when the exponent equals the index exactly. The radical
        /// becomes a^(1/n) and the power rule gives a^((1/n)·n). n is written as n/1 and the
        /// fractions are combined, and identities and cancellation reduce the exponent to 1. The
        /// last step drops it.
        /// </summary>
        internal Node CancelWithRadical()
        {
            var baseRad = Base as Radical;
            if (baseRad == null)
                return Node.MakeError(new Explanation("Base is not a radical."));
            if (!baseRad.Index.Equals(this.Exponent))
                return Node.MakeError(new Explanation("Exponent is not equal to index."));

            Node ret = ((Exponentiation)Apply(baseRad,
                            x => ((Radical) x).MakeExponentiation().First()))
                .AssociateRightFromExponentiation();
            ret = ret.Apply(((Multiplication) ((Exponentiation) ret).Exponent).RightChild,
                            x => ((Node) x).InsertFractionRightIdentity());
            ret =
                ret.Apply(((Multiplication) ((Exponentiation) ret).Exponent),
                          x => ((Multiplication) x).CombineFractions());
            ret = ret.Apply(
                ((Fraction) ((Exponentiation) ret).Exponent).Numerator,
                x => ((Multiplication) x).ApplyLeftIdentity());
            ret = ret.Apply(
                ((Fraction) ((Exponentiation) ret).Exponent).Denominator,
                x => ((Multiplication) x).ApplyRightIdentity());
            ret = ret.Apply(((Fraction) ((Exponentiation) ret).Exponent),
                            x => ((Fraction) x).CancelNumeratorAndDenominator());
            ret = ((Exponentiation) ret).ApplyRightIdentity();

            return ret.SkipIntermediateSteps(this,
                                             new Explanation("Rewrite {0} as {1}.", this, ret),
                                             DifficultyMap.CancelExpoentWtihRadicals);
        }

        /// <summary>
        /// Moves an integer power inside a root, (nth root of a)^m to nth root of (a^m). The route
        /// is a^((1/n)·m), then a^(m·(1/n)), then (a^m)^(1/n), then back to radical form. The
        /// commute fixes which factor lands inside. Both the exponent and the index must be
        /// positive integers.
        /// </summary>
        internal Radical MoveInsideRadical()
        {
            var rightNum = this.Exponent as RationalNumber;
            if (rightNum == null || !rightNum.IsInteger() || !rightNum.IsPositive())
                return Radical.MakeError(new Explanation("Exponent must be a positive integer."));
            var baseRad = this.Base as Radical;
            if (baseRad == null)
                return Radical.MakeError(new Explanation("Base is not a radical."));
            var index = baseRad.Index as RationalNumber;
            if (index == null || !index.IsInteger() || !index.IsPositive())
                return Radical.MakeError(new Explanation("Base index must be a positive integer."));

            var ret = (Exponentiation)this.Apply(baseRad,
                                                 x => ((Radical) x).MakeExponentiation().First());
            ret = ret.AssociateRightFromExponentiation();
            ret = (Exponentiation)ret.Apply(ret.Exponent,
                                            x => ((Multiplication)x).Commute());
            ret = ret.AssociateLeftFromMultiplication();

            return
                (Radical) ret.ToRadical().SkipIntermediateSteps(this,
                                                      new Explanation("Rewrite {0} as {1}.", this, ret));
        }

        /// <summary>
        /// Reduces i^k for positive integer k. i^1 becomes i and i^2 becomes -1. i^3 becomes i^2 ·
        /// i, shown without an implied operator. i^4 becomes (i^2)^2, then (-1)^2, then 1. Powers 5
        /// to 7 split off i^4, so i^6 gives i^4 · i^2. Larger multiples of 4 are regrouped as
        /// powers of powers. Any other k splits off k minus (k mod 4): i^9 becomes i^8 · i.
        /// </summary>
        internal Node SimplifyImaginaryPower(bool handleTwoAndFour = true)
        {
            var rightConst = Exponent as RationalNumber;
            if (rightConst != null && rightConst.IsPositive() && rightConst.IsInteger() && Base.Equals(Imaginary.Unit))
            {
                RationalNumber leftOver;
                if (rightConst.Equals(RationalNumber.One))
                    return ApplyRightIdentity();

                if (rightConst.Equals(new RationalNumber(2, 0)) && handleTwoAndFour)
                    return SquareImaginaryUnit();

                if (rightConst.Equals(new RationalNumber(3, 0)))
                    return
                        FactorOutPower(2).
                            SetImpliedOperator(false);

                if (rightConst.Equals(new RationalNumber(4, 0)) && handleTwoAndFour)
                {
                    var foPower = (Exponentiation) FactorOutPower(2).ApplyRightIdentity();
                    foPower = (Exponentiation)foPower.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, foPower));
                    return ((Exponentiation)foPower.Apply((foPower.Base as Exponentiation), x => x.SquareImaginaryUnit())).EvaluateRationals();
                }

                if (rightConst.Equals(new RationalNumber(5, 0)) ||
                    rightConst.Equals(new RationalNumber(6, 0)) ||
                    rightConst.Equals(new RationalNumber(7, 0)))
                    return FactorOutPower(4);

                leftOver = rightConst.Modulo((RationalNumber)4);
                if (leftOver.Equals(RationalNumber.Zero))
                {
                    var extracted = (Exponentiation)FactorOutPower(4).ApplyRightIdentity();
                    extracted = extracted.AssociateRightFromExponentiation();
                    extracted = (Exponentiation)extracted.Apply(extracted.Exponent as Multiplication, x => x.Commute());
                    extracted = extracted.AssociateLeftFromMultiplication();
                    return extracted.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, extracted));
                }

                var factorOutExpo = new Addition(rightConst, leftOver.Negate()).EvaluateRationals();
                return FactorOutPower(factorOutExpo);
            }
            return Node.MakeError(new Explanation("Cannot simplify imaginary power on node {0}.", this));
        }

        /// <summary>
        /// For positive integer powers, the base is sorted first. If the base then becomes -1 times
        /// something, the power is distributed and (-1)^n evaluated. For example, (-x)^2 gives
        /// 1·x^2 and then x^2, while (-x)^3 stays as -1·x^3.
        /// </summary>
        internal override Node SortAndFactorLeadingNegativeStep(bool descend = true)
        {
            var expo = this.Exponent as RationalNumber;
            if (expo != null && expo.IsInteger() && expo.IsPositive())
            {
                var ret = (Exponentiation) this.Apply(Base, x => x.SortAndFactorLeadingNegativeStep(true));
                if (!ret.Equals(this))
                {
                    var leftMult = ret.Base as Multiplication;
                    if (leftMult != null && leftMult.LeftChild.Equals(RationalNumber.NegativeOne))
                    {
                        var doneSorting = (Multiplication) ret.DistributeRight();
                        doneSorting = (Multiplication)doneSorting.Apply(doneSorting.LeftChild as Exponentiation,
                                                                        x => ((Exponentiation) x).EvaluateRationals());

                        if (doneSorting.LeftChild.Equals(RationalNumber.One))
                        {
                            ret = (Exponentiation) doneSorting.ApplyLeftIdentity();
                            return ret;
                        }

                        return doneSorting;
                    }

                    return ret;
                }
            }
            return base.SortAndFactorLeadingNegativeStep(true);
        }

        /// <summary>
        /// Same procedure as SortAndFactorLeadingNegativeStep, but it calls RemoveNegative on the
        /// base instead of sorting it. The same even/odd outcome follows.
        /// </summary>
        internal override Node RemoveNegative()
        {
            var expo = this.Exponent as RationalNumber;
            if (expo!=null && expo.IsInteger() && expo.IsPositive())
            {
                var ret = (Exponentiation) this.Apply(Base, x => x.RemoveNegative());
                if (!ret.Equals(this))
                {
                    var leftMult = ret.Base as Multiplication;
                    if (leftMult != null && leftMult.LeftChild.Equals(RationalNumber.NegativeOne))
                    {
                        var doneSorting = (Multiplication)ret.DistributeRight();
                        doneSorting = (Multiplication)doneSorting.Apply(doneSorting.LeftChild as Exponentiation,
                                                                        x => ((Exponentiation) x).EvaluateRationals());

                        if (doneSorting.LeftChild.Equals(RationalNumber.One))
                        {
                            ret = (Exponentiation)doneSorting.ApplyLeftIdentity();
                            return ret;
                        }

                        return doneSorting;
                    }

                    return ret;
                }
            }
            return base.RemoveNegative();
        }

        /// <summary>
        /// Removes at most one pair of brackets per call, base first. Forced base parentheses fail
        /// silently and the exponent is tried next.
        /// </summary>
        internal Node RemoveExtraParentheses()
        {
            if (GetLeftChildParen())
            {
                var ret = this.SetLeftChildParen(false);
                if (!ret.Error) return ret;
            }
            if (GetRightChildParen())
            {
                var ret = this.SetRightChildParen(false);
                if (!ret.Error) return ret;
            }
            return MakeError(new Explanation("No parentheses can be removed from {0}.", this));
        }

        /// <summary>
        /// Sorts only within the base; the exponent is left untouched.
        /// </summary>
        internal override Node GetSortedForm(bool descend = true, bool recurse = true)
        {
            return (Exponentiation) this.Apply(Base, x => x.GetSortedForm(descend));
        }

        /// <summary>
        /// Rewrites a squared trig power using the Pythagorean identity. It first tries whether 1
        /// plus this node matches an identity, and otherwise whether -1 plus this node does. On
        /// success, this node is rewritten into a sum involving that pair, which is then replaced
        /// by the identity's result.
        /// </summary>
        internal Addition Trig2ToOneMinusTrig2()
        {
            var posVersion = new Addition(RationalNumber.One, this);
            var tryOnePyth = posVersion.ApplyPythagoreanIdentity();
            if (!tryOnePyth.Error)
            {
                var ret = (Addition)InsertBinOpAndInverseRight(posVersion);
                ret = ((Addition) ret.Apply(ret.RightChild, _ => tryOnePyth));
                ret = (Addition)ret.SkipIntermediateSteps(this, new Explanation("Using the Pythagorean Identity, rewrite {0} as {1}.", this, ret));
                return ret;
            }

            var negVersion = new Addition(RationalNumber.NegativeOne, this);
            var tryNegOnePyth = negVersion.ApplyPythagoreanIdentity();
            if (!tryNegOnePyth.Error)
            {
                var ret = (Addition)InsertBinOpAndInverseRight(negVersion);
                ret = (Addition)ret.Apply(ret.RightChild, _ => tryNegOnePyth);
                ret = (Addition)ret.SkipIntermediateSteps(this, new Explanation("Using the Pythagorean Identity, rewrite {0} as {1}.", this, ret));
                return ret;
            }
            return Addition.MakeError(new Explanation("Exponent is not two."));
        }

        /// <summary>
        /// Half-angle rewrite for squares only: cos^2(x) becomes (1 + cos(2x))/2 and sin^2(x)
        /// becomes (1 + (-cos(2x)))/2. The argument's radians setting is carried over.
        /// </summary>
        internal Fraction Trig2ToHalfAngle()
        {
            var expo = Exponent as RationalNumber;
            if (expo == null || !expo.Equals(RationalNumber.Two))
                return Fraction.MakeError(new Explanation("Exponent is not two."));

            Node innerNode = null;
            var cos = Base as Cos;
            if (cos != null)
                innerNode = new Cos(new Multiplication(2, cos.Arg), cos.UseRadians);

            var sin = Base as Sin;
            if (sin != null)
                innerNode = new Cos(new Multiplication(2, sin.Arg), sin.UseRadians).Negate();

            if (innerNode == null)
                return Fraction.MakeError(new Explanation("Base must be either cos or sin."));

            var ret = new Fraction(new Addition(RationalNumber.One, innerNode), RationalNumber.Two);
            ret = (Fraction)ret.SkipIntermediateSteps(this,
                                        new Explanation("Use the half-angle formula to rewrite {0} as {1}.", this, ret),
                                         DifficultyMap.Trig);
            return ret;
        }

        /// <summary>
        /// Prepares a trig power for integration and tags the result with the "trig" method. Odd
        /// powers of sin, cos or tan split off one factor and turn the even rest into squares
        /// replaced by the Pythagorean identity, so sin^5 gives (sin^2)^2 · sin with sin^2
        /// rewritten. Even powers of sin and cos use the half-angle formula.
        /// </summary>
        internal Node TrigIntegralPowerStep()
        {
            var expoRn = Exponent as RationalNumber;
            if (expoRn == null || !expoRn.IsInteger() || expoRn.Value <= 1)
                return Node.MakeError("Bad exponent.");

            if (expoRn.IsOdd())
            {
                if (Base is Cos || Base is Sin || Base is Tan)
                {
                    var ret = FactorOutPower((RationalNumber)(expoRn.Value - 1));
                    var newLeft = ret.LeftChild as Exponentiation;
                    if (!newLeft.Exponent.Equals(RationalNumber.Two))
                    {
                        newLeft = (Exponentiation)newLeft.Apply(newLeft.Exponent, x => x.FactorOut(RationalNumber.Two));
                        newLeft = newLeft.AssociateLeftFromMultiplication();
                        newLeft = (Exponentiation)newLeft.Apply((Exponentiation)newLeft.Base,
                                                                x => x.Trig2ToOneMinusTrig2());
                        ret = (Multiplication)ret.Apply(ret.LeftChild, _ => newLeft);
                    }
                    else
                    {
                        ret = (Multiplication)ret.Apply(ret.LeftChild, _ => newLeft.Trig2ToOneMinusTrig2());
                    }

                    ret.IntegrationMethod = "trig";
                    return ret;
                }
            }
            else
            {
                if (Base is Cos || Base is Sin)
                {
                    if (!Exponent.Equals(RationalNumber.Two))
                    {
                        var newLeft = ((Exponentiation) (this.Apply(Exponent, x => x.FactorOut(RationalNumber.Two)))).
                            AssociateLeftFromMultiplication();
                        var newNewLeft = (Exponentiation)newLeft.Apply((Exponentiation)newLeft.Base, x => x.Trig2ToHalfAngle());
                        newNewLeft.IntegrationMethod = "trig";
                        return newNewLeft;
                    }
                    var ret = Trig2ToHalfAngle();
                    ret.IntegrationMethod = "trig";
                    return ret;
                }
                // Even powers of sec above 2 split off sec^2 as the right factor, for example
                // sec^6 as sec^4 · sec^2. The left part is then turned into identity form. sec^2
                // alone falls through to the error at the end.
                if (Base is Sec)
                {
                    if (!Exponent.Equals(RationalNumber.Two))
                    {
                        var ret = ((Exponentiation)Apply(expoRn, x => ((RationalNumber)x).RewriteAsSum(2))).DistributeBaseLeft();
                        var newLeft = (Exponentiation)ret.LeftChild;
                        if (!((RationalNumber)newLeft.Exponent).Equals(RationalNumber.Two))
                        {
                            newLeft = (Exponentiation)newLeft.Apply(newLeft.Exponent, x => x.FactorOut(RationalNumber.Two));
                            newLeft = newLeft.AssociateLeftFromMultiplication();
                            newLeft = (Exponentiation)newLeft.Apply((Exponentiation)newLeft.Base,
                                                                    x => x.Trig2ToOneMinusTrig2());
                            ret = (Multiplication)ret.Apply(ret.LeftChild, _ => newLeft);
                        }
                        else
                        {
                            ret = (Multiplication)ret.Apply(ret.LeftChild, _ => newLeft.Trig2ToOneMinusTrig2());
                        }

                        ret.IntegrationMethod = "trig";
                        return ret;
                    }
                    
                }
                // Only tan^2 and cot^2 are handled among even powers of these two. Higher even
                // powers fall through to the error.
                if(Base is Tan || Base is Cot)
                {
                    if (Exponent.Equals(RationalNumber.Two))
                    {
                        var ret = Trig2ToOneMinusTrig2();
                        ret.IntegrationMethod = "trig";
                        return ret;
                    }
                }
            }

            return Node.MakeError(new Explanation("Could not apply trig integral step to {0}.", this));
        }

        /// <summary>
        /// Fills a dimension-rank array where each point with at most one nonzero coordinate holds
        /// 1. Every other point holds the sum of the values at the points one step lower in each
        /// nonzero coordinate, which gives multinomial coefficients. For example, (1,1) = 1+1 = 2
        /// and (2,1) = (1,1)+(2,0) = 3. IncrementPoint walks in odometer order, first coordinate
        /// fastest, so those lower points are always filled first.
        /// </summary>
        internal static Array CreatePascalSimplex(int dimension, int numPointsPerSide)
        {
            var dims = new int[dimension];
            for (var i = 0; i < dims.Length; i++)
                dims[i] = numPointsPerSide;
            var simplex = Array.CreateInstance(typeof(int), dims);

            var currentPoint = new int[dimension];
            var lastPoint = new int[dimension];
            for (var i = 0; i < lastPoint.Length; i++)
                lastPoint[i] = numPointsPerSide - 1;
            while (!currentPoint.SequenceEqual(lastPoint))
            {
                var coordSum = currentPoint.Sum();
                // Points with coordinate sum above numPointsPerSide are skipped and keep the
                // default 0. Coefficients are only needed for exponents up to that bound.
                if (coordSum <= numPointsPerSide)
                    // calc current point
                    if (currentPoint.Count(x => x != 0) <= 1)
                    {
                        simplex.SetValue(1, currentPoint);
                    }
                    else
                    {
                        var sumOfPrev = 0;
                        for (var i = 0; i < currentPoint.Length; i++)
                        {
                            if ((int) currentPoint.GetValue(i) != 0)
                            {
                                var prevCoord = new int[currentPoint.Length];
                                Array.Copy(currentPoint, prevCoord, currentPoint.Length);
                                prevCoord[i] -= 1;
                                sumOfPrev += (int) simplex.GetValue(prevCoord);
                            }
                        }

                        simplex.SetValue(sumOfPrev, currentPoint);
                    }
                currentPoint = IncrementPoint(currentPoint, numPointsPerSide - 1);
            }
            return simplex;
        }

        private static Dictionary<int, Array> CreateSimplexDictionary()
        {
            var d = new Dictionary<int, Array>();

            for (var i = MinSimplexDimension; i <= MaxSimplexDimension; i++)
                d.Add(i, CreatePascalSimplex(i, PointsPerSimplexSide));

            return d;
        }

        /// <summary>
        /// Looks up a multinomial coefficient. Coordinates must be non-negative and at most
        /// PointsPerSimplexSide, and the dimension must lie within the table bounds. Otherwise an
        /// error is returned rather than an exception.
        /// </summary>
        internal static RationalNumber GetSimplexValue(int[] coordinate)
        {
            var dim = coordinate.Length;
            if (coordinate.Any(x => x < 0 || x > PointsPerSimplexSide))
                return RationalNumber.MakeError(new Explanation("No pascal simplex value for coordinate {0}.", coordinate));
            if (dim < MinSimplexDimension || dim > MaxSimplexDimension)
                return RationalNumber.MakeError(new Explanation("No pascal simplex value for dimension {0}.", dim));
            return new RationalNumber((int)SimplexDictionary[dim].GetValue(coordinate), 0);
        }

        internal static int[] IncrementPoint(int[] currentPoint, int maxDimValue)
        {
            return IncrementPoint(currentPoint, maxDimValue, 1);
        }

        /// <summary>
        /// Odometer increment that returns a new array, leaving the input untouched. Coordinate
        /// dim-1 goes up if it is below maxDimValue. If not, the carry moves to the next coordinate
        /// and this one resets to 0. For example, with max 9, (9,0) becomes (0,1). At the very last
        /// point the array comes back unchanged.
        /// </summary>
        internal static int[] IncrementPoint(int[] currentPoint, int maxDimValue, int dim)
        {
            var newPoint = new int[currentPoint.Length];
            Array.Copy(currentPoint, newPoint, currentPoint.Length);
            var dimToIncr = dim - 1;

            if (currentPoint[dimToIncr] < maxDimValue)
                newPoint.SetValue(currentPoint[dimToIncr] + 1, dimToIncr);
            else if (dim < currentPoint.Length)
            {
                newPoint = IncrementPoint(newPoint, maxDimValue, dim + 1);
                if (newPoint[dimToIncr + 1] != currentPoint[dimToIncr + 1])
                {
                    newPoint.SetValue(0, dimToIncr);
                }
            }
            return newPoint;
        }

        /// <summary>
        /// Groups simplex points by key (dimension, coordinate sum), with every sum from 0 to
        /// PointsPerSimplexSide given a list. Each list is in odometer order. Because
        /// IncrementPoint returns a fresh array each time, the stored points are never changed by
        /// later iterations.
        /// </summary>
        private static Dictionary<Tuple<int, int>, List<Array>> CreateTupleEnumerator()
        {
            var d = new Dictionary<Tuple<int, int>, List<Array>>();

            for (var i = MinSimplexDimension; i <= MaxSimplexDimension; i++)
                for (var j = 0; j <= PointsPerSimplexSide; j++)
                    d.Add(new Tuple<int, int>(i, j), new List<Array>());

            for (var i = MinSimplexDimension; i <= MaxSimplexDimension; i++)
            {
                var currentPoint = new int[i];
                var lastPoint = new int[i];
                // first point = {0,0,..}, last point = {MAX,MAX,...}
                for (var k = 0; k < lastPoint.Length; k++)
                    lastPoint[k] = PointsPerSimplexSide - 1;
                while (!currentPoint.SequenceEqual(lastPoint))
                {
                    var coordSum = currentPoint.Sum();
                    // Only sums up to PointsPerSimplexSide - 1 are recorded, so keys above that
                    // bound keep empty lists; MultinomialTheorem refuses those exponents before
                    // any lookup.
                    if (coordSum <= PointsPerSimplexSide - 1)
                    {
                        var refDictKey = new Tuple<int, int>(i, coordSum);
                        d[refDictKey].Add(currentPoint);
                    }
                    currentPoint = IncrementPoint(currentPoint, PointsPerSimplexSide - 1);
                }
            }

            return d;
        }

        /// <summary>
        /// Expands (t1+...+tk)^n. Each point of the key (k, n) gives one term: its coefficient from
        /// the simplex table times each ti raised to its coordinate, with ^1 and ^0 and a
        /// coefficient of 1 left out. For example, (a+b)^3 gives a^3 + 3a^2b + 3ab^2 + b^3. Terms
        /// in the base sum beyond the table bounds give no key.
        /// </summary>
        internal Node MultinomialTheorem()
        {
            var expoRn = Exponent as RationalNumber;
            if (expoRn == null || !expoRn.IsInteger() || !expoRn.IsNonNegative())
                return Node.MakeError(new Explanation("To apply the multinomial theorem, exponent must be a nonnegative integer: {0}.", this));

            var expo = (int)expoRn.Value;
            // The tables only reach PointsPerSimplexSide - 1, so larger exponents are refused
            // before any lookup.
            if (expo >= PointsPerSimplexSide)
                return Node.MakeError(new Explanation("Maximum allowed exponent is {0}.", PointsPerSimplexSide - 1));

            // The addends are matched to coordinates by position, so the term order of the base
            // decides the order of terms in the expansion.
            var factors = Base.EnumerateOver<Addition>().ToArray();
            var dimExpoTuple = new Tuple<int, int>(factors.Length, expo);
            if (!ExponentTupleEnumerator.ContainsKey(dimExpoTuple))
                return Node.MakeError(new Explanation("No multinomial expansion for {0} addends.", factors.Length));
            var termList = new List<Node>();

            // The expansion is capped at ten terms. (a+b+c)^3 has 10 terms and is expanded, while
            // (a+b+c)^4 would have 15 and is refused. Binomials reach the cap at exponent 9.
            if (ExponentTupleEnumerator[dimExpoTuple].Count > 10)
                return Addition.MakeError(new Explanation("Should not expand if more than 10 terms will result."));

            foreach (var aveArray in ExponentTupleEnumerator[dimExpoTuple])
            {
                var factorsOfTerm = new List<Node>();
                var pascalSimplexVal = GetSimplexValue((int[])aveArray);
                if (!pascalSimplexVal.Equals(RationalNumber.One))
                    factorsOfTerm.Add(pascalSimplexVal);
                var index = 0;
                foreach (var j in aveArray)
                {
                    var val = new RationalNumber((int)j, 0);
                    if (!val.Equals(RationalNumber.Zero))
                    {
                        Node fcn = factors[index];
                        if (!val.Equals(RationalNumber.One))
                        {
                            fcn = new Exponentiation(fcn, val);
                        }
                        factorsOfTerm.Add(fcn);
                    }
                    index++;
                }
                termList.Add(Multiplication.MakeFromFactorArray(factorsOfTerm.ToArray()));
            }
            Node equivSum = Addition.MakeFromTermArray(termList.ToArray());

            var explanation = new Explanation("Using the Multinomial Theorem, expand {0} to {1}.", this, equivSum);
            if (factors.Length == 2)
                explanation = new Explanation("Using the Binomial Theorem, expand {0} to {1}.", this, equivSum);
            equivSum = equivSum.SkipIntermediateSteps(this, explanation, DifficultyMap.MultinomialTheorem);
            return equivSum;
        }

        /// <summary>
        /// Pulls perfect nth powers out of a^(1/n) with n &gt; 1. The base is rewritten as c^n,
        /// with imaginary coefficients allowed, and the power rule gives c^(n·1/n) for later
        /// simplification.
        /// </summary>
        internal Node ExtractPerfectPowersFromExponentiation()
        {
            var baseExponent = this.Exponent as Fraction;
            if (baseExponent == null || !baseExponent.Numerator.Equals(RationalNumber.One))
                return Node.MakeError(new Explanation("Exponent not suitable for extracting powers."));

            var rnIndex = baseExponent.Denominator as RationalNumber;
            if (rnIndex == null || rnIndex.Value <= 1)
                return Node.MakeError(new Explanation("Must have index greater than 1."));

            var so = new SimplifyOptions();
            so.Coefficient = CoefficientType.Imaginary;
            var ret = Apply(Base, x => x.WriteWithRationalExponent(rnIndex, so));

            if (!ret.Error)
            {
                return ((Exponentiation) ret).AssociateRightFromExponentiation();
            }

            return Node.MakeError(new Explanation("Could not extract perfect powers."));
        }

        /// <summary>
        /// Handles b^(k·log_b x) where k is a rational. k is pushed into the log by
        /// PushLeftChildIntoLog, and CancelWithLog then returns the log's argument. The log base
        /// must equal this power's base.
        /// </summary>
        internal Node LogInExponentStep()
        {
            var expoAsMult = Exponent as Multiplication;
            if (expoAsMult == null || !(expoAsMult.LeftChild is RationalNumber))
                return Node.MakeError(new Explanation("Cannot perform LogInExponentStep."));
            var expoAsLog = expoAsMult.RightChild as Log;
            if (expoAsLog == null || !expoAsLog.Base.Equals(Base))
                return Node.MakeError(new Explanation("Cannot perform LogInExponentStep."));

            var tryChangeExpo = Apply(expoAsMult, x => x.PushLeftChildIntoLog());
            if (tryChangeExpo.Error)
                return tryChangeExpo;
            return ((Exponentiation)tryChangeExpo).CancelWithLog();
        }

        /// <summary>
        /// Collects the integer factors of a product base and pulls them out as one coefficient,
        /// then distributes the power: (6x)^2 splits into the integer part and the rest, each
        /// raised to 2. It is refused when no integers are found or when nothing but integers
        /// remains, as with (2·3)^2.
        /// </summary>
        internal Multiplication FactorIntegers()
        {
            var integersInBase =
                Multiplication.MakeProduct(Base.EnumerateOver<Multiplication>().Where(x => x is RationalNumber && ((RationalNumber)x).IsInteger()));
            if (integersInBase.Equals(RationalNumber.One))
                return Multiplication.MakeError(new Explanation("No integers to factor in base."));
            if (Base.FactorOut(integersInBase).RightChild.Equals(RationalNumber.One))
                return Multiplication.MakeError(new Explanation("Nothing left after factoring integers in base."));

            return (Multiplication)((Exponentiation)this.Apply(Base, x => x.FactorOut(integersInBase))).DistributeRight();
        }

        /// <summary>
        /// Odd powers of tan above 1 split off one tan. For exponents above 3, the even rest
        /// (tan^2)^m is rewritten with the Pythagorean identity and expanded by the multinomial
        /// table. The product is then multiplied through. tan^3 simply rewrites tan^2.
        /// </summary>
        internal Node IntegralOfTanToOddPowerStep()
        {
            var expoRn = Exponent as RationalNumber;
            if (expoRn == null || !expoRn.IsInteger() || expoRn.Value <= 1 || !expoRn.IsOdd())
                return Node.MakeError("Bad exponent.");
            if (!(Base is Tan))
                return Node.MakeError("Bad base.");

            var ret = FactorOutPower((RationalNumber)(expoRn.Value - 1));
            var newLeft = ret.LeftChild as Exponentiation;
            if (!newLeft.Exponent.Equals(RationalNumber.Two))
            {
                newLeft = (Exponentiation)newLeft.Apply(newLeft.Exponent, x => x.FactorOut(RationalNumber.Two));
                newLeft = newLeft.AssociateLeftFromMultiplication();
                newLeft = (Exponentiation)newLeft.Apply((Exponentiation)newLeft.Base,
                                                        x => x.Trig2ToOneMinusTrig2());
                ret = (Multiplication)ret.Apply(ret.LeftChild, x => newLeft.MultinomialTheorem());
            }
            else
            {
                ret = (Multiplication)ret.Apply(ret.LeftChild, x => newLeft.Trig2ToOneMinusTrig2());
            }

            return ret.MultiplyThrough(true);
        }

        /// <summary>
        /// Direct structural move of the exponent into a radicand, (nth root of a)^m to nth root of
        /// (a^m). Unlike MoveInsideRadical, it records no steps or explanation and does not check
        /// the exponent or index.
        /// </summary>
        public Radical MoveExponentIntoRadical()
        {
            var baseAsRadical = LeftChild as Radical;
            if (baseAsRadical == null)
                return Radical.MakeError(new Explanation("Left child must be a radical."));
            return new Radical(baseAsRadical.Index, new Exponentiation(baseAsRadical.Radicand, RightChild));
        }

        /// <summary>
        /// Gives a bound only when the base contains the variable and the exponent evaluates to a
        /// non-negative integer. The base's interval is then raised to that power. In every other
        /// case it returns null.
        /// </summary>
        internal override Solver.Solver2.Interval GetMaxRange(Variable wrt)
        {
            var ret = Exponent.MakeRationalNumber();
            if (Base.Any((Variable x) => x.Equals(wrt)) && !ret.Error && ret.IsInteger() && ret.IsNonNegative())
            {
                var exponent = (int)ret.Value;
                var baseInterval = Base.GetMaxRange(wrt);
                if (baseInterval != null)
                    return baseInterval.Power(exponent);
            }

            return null;
        }

        /// <summary>
        /// Declared last, so by the textual-order rule for static initialisers it runs after the
        /// simplex bounds near the top are set. MultinomialTheorem reads this table.
        /// </summary>
        internal static Dictionary<Tuple<int, int>, List<Array>> ExponentTupleEnumerator = CreateTupleEnumerator();
    }
}
