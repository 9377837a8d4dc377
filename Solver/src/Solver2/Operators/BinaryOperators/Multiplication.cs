namespace Solver2.Operators.BinaryOperators
{
    using Solver.Solver2.Explanations;
    using Solver.Solver2.LiteralNodes;
    using Solver2._0;
    using Solver2.Factors;
    using Solver2.Operators.UnaryOperators;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Differentiation = Solver2._0.Operators.UnaryOperators.Differentiation;
    using Integration = Solver2._0.Operators.UnaryOperators.Integration;

    /// <summary>
    /// Provides a representation of multiplication.
    /// </summary>
    internal class Multiplication : BinaryOperation
    {
        /// <summary>
        /// Provides a representation of factor b in a^b*a^c.
        /// </summary>
        private static readonly Multiplication FactorBaseLeftRule = (Multiplication)Node.Make("a^b*a^c");

        /// <summary>
        /// Provides a representation of factor b in a^b*c^b.
        /// </summary>
        private static readonly Multiplication FactorRightRule = (Multiplication)Node.Make("a^b*c^b");

        private static readonly Node SecCos = Node.Make("sec(x)cos(x)");
        private static readonly Node SecCosInt = Node.Make("({1}/{cos(x)})cos(x)");
        private static readonly Node CscSin = Node.Make("csc(x)sin(x)");
        private static readonly Node CscSinInt = Node.Make("({1}/{sin(x)})sin(x)");
        private static readonly Node CotTan = Node.Make("cot(x)tan(x)");
        private static readonly Node CotTanInt = Node.Make("({cos(x)}/{sin(x)})({sin(x)}/{cos(x)})");
        private static readonly Node TanCos = Node.Make("tan(x)cos(x)");
        private static readonly Node TanCosInt = Node.Make("({sin(x)}/{cos(x)})cos(x)");
        private static readonly Node Sinx = Node.Make("sin(x)");
        private static readonly Node CotSin = Node.Make("cot(x)sin(x)");
        private static readonly Node CotSinInt = Node.Make("({cos(x)}/{sin(x)})sin(x)");
        private static readonly Node Cosx = Node.Make("cos(x)");
        private static readonly Node TanCsc = Node.Make("tan(x)csc(x)");
        private static readonly Node TanCscInt = Node.Make("({sin(x)}/{cos(x)})({1}/{sin(x)})");
        private static readonly Node OneOverCos = Node.Make("{1}/{cos(x)}");
        private static readonly Node CotSec = Node.Make("cot(x)sec(x)");
        private static readonly Node CotSecInt = Node.Make("({cos(x)}/{sin(x)})({1}/{cos(x)})");
        private static readonly Node OneOverSin = Node.Make("{1}/{sin(x)}");
        private static readonly Node TwoSinCos = Node.Make("2sin(x)cos(x)");
        private static readonly Node SinTwo = Node.Make("sin(2x)");
        private static readonly Node HalfCscSec = Node.Make("({1}/{2})csc(x)sec(x)");
        private static readonly Node CscTwo = Node.Make("csc(2x)");

        /// <summary>
        /// Provides and implied negative one.
        /// </summary>
        internal readonly bool ImpliedNegativeOne;

        /// <summary>
        /// Provides whether there is parenthesis on the left side of the operator.
        /// </summary>
        internal readonly bool LeftSideParen;

        /// <summary>
        /// Provides whether there is parenthesis on the right side of the operator.
        /// </summary>
        internal readonly bool RightSideParen;

        /// <summary>
        /// Provides access to the type of multiplication, dot, cross, or none (for implied).
        /// </summary>
        internal readonly MultiplicationType OperatorType;

        /// <summary>
        /// Initializes a new instance of the <see cref="Multiplication" /> class.
        /// </summary>
        /// <param name="leftChild">Provides access to the left child.</param>
        /// <param name="rightChild">Provides access to the right child.</param>
        /// <param name="multType">Determines the type of multiplication.</param>
        /// <param name="impliedNegativeOne">Determines if there is an implied negative one.</param>
        /// <param name="leftChildParen">Determines if there is left paren.</param>
        /// <param name="rightChildParen">Determines if there is right paren.</param>
        /// <param name="stepParent">The step parent of this node.</param>
        /// <param name="explanation">An explanation for why the node was created.</param>
        internal Multiplication(Node leftChild, Node rightChild, MultiplicationType multType, bool impliedNegativeOne = true, bool leftChildParen = false, bool rightChildParen = false, Node stepParent = null, Explanation explanation = null)
            : base(leftChild, rightChild, stepParent, explanation)
        {
            FixSyntax(leftChild, rightChild, ref multType, ref impliedNegativeOne, ref leftChildParen, ref rightChildParen);
            OperatorType = multType;
            LeftSideParen = leftChildParen;
            RightSideParen = rightChildParen;
            ImpliedNegativeOne = impliedNegativeOne;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Multiplication" /> class.
        /// </summary>
        /// <param name="leftChild">Provides access to the left child.</param>
        /// <param name="rightChild">Provides access to the right child.</param>
        /// <param name="impliedOperator">Determines if there is an implied operator.</param>
        /// <param name="impliedNegativeOne">Determines if there is an implied negative one.</param>
        /// <param name="leftChildParen">Determines if there is left paren.</param>
        /// <param name="rightChildParen">Determines if there is right paren.</param>
        /// <param name="stepParent">The step parent of this node.</param>
        /// <param name="explanation">An explanation for why the node was created.</param>
        internal Multiplication(Node leftChild, Node rightChild, bool impliedOperator=true, bool impliedNegativeOne = true, bool leftChildParen = false, bool rightChildParen = false, Node stepParent = null, Explanation explanation = null)
            : this(leftChild, rightChild, impliedOperator ? MultiplicationType.Implied : MultiplicationType.Dot, impliedNegativeOne, leftChildParen, rightChildParen, stepParent, explanation)
        {
        }

        /// <summary>
        /// Fixes syntax problems with the class.
        /// </summary>
        /// <param name="leftChild">Provides access to the left child</param>
        /// <param name="rightChild">Provides access to the right child</param>
        /// <param name="multType">The multiplication type</param>
        /// <param name="impliedNegativeOne">If it contains an implied negative one.</param>
        /// <param name="leftChildParen">If it has a left child paren.</param>
        /// <param name="rightChildParen">If it has a right child paren</param>
        private static void FixSyntax(Node leftChild, Node rightChild, ref MultiplicationType multType, ref bool impliedNegativeOne, ref bool leftChildParen, ref bool rightChildParen)
        {
            // A right child that is itself a product gets parentheses unless this node and that
            // child both show an implied leading negative one. A sum on the right always gets
            // them, because a(b+c) must not print as ab+c.
            var rightType = rightChild as Multiplication;
            if (rightType != null && (!(leftChild.Equals(RationalNumber.NegativeOne) && impliedNegativeOne) || !rightType.ImpliedNegativeOne || !rightType.LeftChild.Equals(RationalNumber.NegativeOne)) || rightChild is Addition)
            {
                // preserve order of operations on multiplication.
                rightChildParen = true;
            }

            // With an implied operator, a mixed number on the right would run into the left
            // factor, so it is wrapped. A mixed number reads as whole plus fraction, not as a
            // product.
            if (rightChild is MixedNumber && multType == MultiplicationType.Implied)
            {
                // 1 3/4 is not 7/4, so addition is implied here.  (not implied anywhere else).
                if (!impliedNegativeOne || !leftChild.Equals(RationalNumber.NegativeOne))
                {
                    // (-1 3/4) is not -7/4.  It's 3/4
                    rightChildParen = true;
                }
            }

            // When the right side starts with a number, an implied operator would glue two
            // numerals together. For example 3 times 4x would print as "34x", so these cases
            // switch to a visible dot.
            var leadingRin = rightChild.GetLeadingRational();
            if (leadingRin != null && !rightChildParen && multType == MultiplicationType.Implied)
            {
                // A shown leading minus in front of a power or a non-positive leading number stays
                // implied, as in -x^2 or -(-3)...
                if (impliedNegativeOne && leftChild.Equals(RationalNumber.NegativeOne) && (rightChild is Exponentiation || leadingRin.IsNonPositive()))
                {
                    multType = MultiplicationType.Implied; // it doesn't get better than this.
                }
                else if (leftChild is SubscriptLiteral || leftChild is SuperscriptLiteral || rightChild is SubscriptLiteral || rightChild is SuperscriptLiteral)
                {
                    multType = MultiplicationType.Implied;  // ambiguous, but not actually wrong
                }
                else
                {
                    multType = MultiplicationType.Dot;
                }
            }

            // A sum on the left must keep its parentheses, or (a+b)c would read as a+bc.
            if (leftChild is Addition)
            {
                // preserve the order of operations.
                leftChildParen = true;
            }

            var fractionRightChild = rightChild as Fraction;
            // This check does not apply when the left child is a shown leading minus, because
            // "-1/2" already reads correctly.
            if (!impliedNegativeOne || !leftChild.Equals(RationalNumber.NegativeOne))
            {
                // A number next to a numeric fraction would read as a longer numeral. 3 times 1/2
                // would print "31/2", so the fraction is wrapped.
                if (multType == MultiplicationType.Implied && leftChild is RationalNumber && fractionRightChild != null && fractionRightChild.Numerator is RationalNumber && fractionRightChild.Denominator is RationalNumber) 
                {
                    // 3(1/2) etc is not 31/2.
                    rightChildParen = true;
                }
            }

            // This runs last because the earlier steps may have changed multType or
            // leftChildParen. A leading -1 can only be hidden behind a bare "-" when the operator
            // is implied and the left side is not parenthesised.
            if ((multType != MultiplicationType.Implied) || leftChildParen)
            {
                // there can be no implied negative one if this is not multiplication or
                // if we have the preserve the order of operations.
                impliedNegativeOne = false; 
            }
        }

        /// <summary>
        /// Provides access to the implied operator being true.
        /// </summary>
        public bool ImpliedOperator
        {
            get
            {
                return OperatorType == MultiplicationType.Implied;
            }
        }

        /// <summary>
        /// Sets ImpliedNegativeOne to true.
        /// </summary>
        /// <returns>A multiplication node with ImpliedNegativeOne to true.</returns>
        internal Multiplication SetImpliedNegativeOne()
        {
            // Both flags are requested as true, but FixSyntax in the constructor may still clear
            // ImpliedNegativeOne. Callers must not assume the result hides the -1. When nothing
            // changes this node itself is returned, so repeated application reaches a fixed point.
            var newNode = new Multiplication(LeftChild, RightChild, true, true, false, false, this, new Explanation("Implied negative one."));
            return Equals(newNode) && newNode.ImpliedNegativeOne == ImpliedNegativeOne && newNode.OperatorType == OperatorType ? this : newNode;
        }

        /// <summary>
        /// Returns the hashcode of this class.
        /// </summary>
        /// <returns>The hashcode of this class.</returns>
        public override int GetHashCode()
        {
            // The hash includes the parenthesis, operator and leading-negative flags. Two products
            // with the same children but different display therefore hash differently, in line
            // with Equals comparing the paren flags.
            return Node.MakeHash(typeof(Multiplication), base.GetHashCode(), LeftSideParen, RightSideParen, ImpliedNegativeOne, OperatorType);
        }

        /// <summary>
        /// Provides access to the left child parenthesis.
        /// </summary>
        /// <returns>True if the left child should have parenthesis.</returns>
        internal override bool GetLeftChildParen()
        {
            return LeftSideParen;
        }

        /// <summary>
        /// Provides access to the right child parenthesis.
        /// </summary>
        /// <returns>True if the right child should have parenthesis.</returns>
        internal override bool GetRightChildParen()
        {
            return RightSideParen;
        }

        /// <summary>
        /// The identity component for the left child of multiplication is 1.
        /// </summary>
        /// <value>The identity component for the left child of multiplication is 1.</value>
        internal static Node RightIdentity
        {
            get
            {
                return RationalNumber.One;
            }
        }

        /// <summary>
        /// The identity component for the right child of multiplication is 1.
        /// </summary>
        /// <value>The identity component for right left child of multiplication is 1.</value>
        internal static Node LeftIdentity
        {
            get
            {
                return RationalNumber.One;
            }
        }

        /// <summary>
        /// The annihilator for the left child of multiplication is 0.
        /// </summary>
        /// <value>The annihilator for the left child of multiplication is 0.</value>
        internal static Node LeftAnnihilator
        {
            get
            {
                return RationalNumber.Zero;
            }
        }

        /// <summary>
        /// The annihilator for the right child is 0.
        /// </summary>
        /// <value>The annihilator for the right child is 0.</value>
        internal static Node RightAnnihilator
        {
            get
            {
                return RationalNumber.Zero;
            }
        }

        /// <summary>
        /// Gets the identity for the left child of multiplication which is 1.
        /// </summary>
        /// <returns>The identity for the left child of multiplication which is 1.</returns>
        internal override Node GetLeftIdentity()
        {
            return LeftIdentity;
        }

        /// <summary>
        /// Gets the identity for the right child of multiplication which is 1.
        /// </summary>
        /// <returns>The identity for the right child of multiplication which is 1.</returns>
        internal override Node GetRightIdentity()
        {
            return RightIdentity;
        }

        /// <summary>
        /// Gets the annihilator for the left child of multiplication, which is 0.
        /// </summary>
        /// <returns>The annihilator for the left child of multiplication, which is 0.</returns>
        internal override Node GetLeftAnnihilator()
        {
            return LeftAnnihilator;
        }

        /// <summary>
        /// Gets the annihilator for the right child of multiplication, which is 0.
        /// </summary>
        /// <returns>The annihilator for the right child of multiplication, which is 0.</returns>
        internal override Node GetRightAnnihilator()
        {
            return RightAnnihilator;
        }

        /// <summary>
        /// Gets a retraction, fixing the left side.
        /// </summary>
        /// <returns>A retraction, fixing the left side.</returns>
        internal override BinaryOperation GetRetractionFixLeft()
        {
            // This builds a^-1 * (a*b), which undoes the left factor while keeping this node
            // intact as the right child.
            return new Multiplication(new Exponentiation(LeftChild, -1), this);
        }

        /// <summary>
        /// Gets a retraction, fixing the right side.
        /// </summary>
        /// <returns>A retraction, fixing the right side.</returns>
        internal override BinaryOperation GetRetractionFixRight()
        {
            // This is the mirror of the left retraction: (a*b) * b^-1.
            return new Multiplication(this, new Exponentiation(RightChild, -1));
        }

        /// <summary>
        /// Determines if this binary tree is associative.
        /// </summary>
        /// <returns>True if this is associative.</returns>
        internal override bool GetIsAssociative()
        {
            return true;
        }

        /// <summary>
        /// Determines if this binary tree is commutative.
        /// </summary>
        /// <returns>True if this is commutative.</returns>
        internal override bool GetIsCommutative()
        {
            return true;
        }

        /// <summary>
        /// Creates a copy of this node.
        /// </summary>
        /// <returns>A copy of this node.</returns>
        internal override Node Clone()
        {
            // The set of failed simplify options is copied into a new set. The clone skips option
            // sets that already failed, while later failures on either node do not leak into the
            // other.
            return new Multiplication(LeftChild.Clone(), RightChild.Clone(), OperatorType, ImpliedNegativeOne, LeftChildParen, RightChildParen, this, Explanation) { failedSimplifyAttempts = new HashSet<SimplifyOptions>(this.failedSimplifyAttempts) };
        }

        /// <summary>
        /// Makes a copy of this and operating on the left and right children.
        /// </summary>
        /// <param name="lhn">The modification to the left child.</param>
        /// <param name="rhn">The modification to the right child.</param>
        /// <returns>A copy of this node with the modification.</returns>
        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            // Parenthesis flags are not carried over. FixSyntax recomputes them for the new
            // children, since the old flags may no longer apply.
            return new Multiplication(lhn, rhn, OperatorType, ImpliedNegativeOne);
        }

        /// <summary>
        /// Commutes this node and puts right child in the left child position and left child in the right child position.
        /// </summary>
        /// <returns>A new node with the children commuted.</returns>
        internal override BinaryOperation Commute()
        {
            return CommuteMultiplication();
        }

        /// <summary>
        /// The commutation function, but specifically clarifies the method return types proper for multiplication.
        /// </summary>
        /// <returns>A new node with the children commuted.</returns>
        internal Multiplication CommuteMultiplication()
        {
            // notice that is DOES matter what the type of multiplication is...
            return new Multiplication(RightChild, LeftChild, OperatorType, ImpliedNegativeOne, false, false, this, new Explanation("Reorder {0} and {1}.", LeftChild, RightChild)) { Difficulty = DifficultyMap.Commute };
        }

        /// <summary>
        /// Distributes the multiplication over the left child or fails if it is not possible.
        /// </summary>
        /// <returns>A new node with multiplication distributed to the left, right, or error if not possible.</returns>
        internal Addition DistributeLeft()
        {
            if (!(RightChild is Addition))
            {
                // The right child must be a sum: a(b+c) => ab+ac.
                return Addition.MakeError(new Explanation("Multiplication only distributes over addition."));
            }

            // The cast holds because the right child was checked to be an Addition above.
            var ans = (Addition)_DistributeLeft();
            ans.SkipIntermediateSteps(this, new Explanation("Apply the distributive property."), DifficultyMap.MultiplyThrough);
            return ans;
        }

        /// <summary>
        /// Distributes the multiplication over the right child or fails if it is not possible.
        /// </summary>
        /// <returns>A new node with multiplication distributed to the left, right, or error if not possible.</returns>
        internal Addition DistributeRight()
        {
            if (!(LeftChild is Addition))
            {
                // The left child must be a sum: (a+b)c => ac+bc.
                return Addition.MakeError(new Explanation("Multiplication only distributes over addition."));
            }

            var ans = (Addition)_DistributeRight();
            ans.SkipIntermediateSteps(this, new Explanation("Apply the distributive property."), DifficultyMap.MultiplyThrough);
            return ans;
        }

        /// <summary>
        /// Provides a test to factor right out of multiplication if that option exists in either child and the other
        /// child has the exact form.
        /// </summary>
        /// <returns>Provides a test to factor right out of multiplication if that option exists in either child and the other
        /// child has the exact form.</returns>
        internal Exponentiation FactorRight()
        {
            // Both children must be powers for the a^b*c^b => (ac)^b form. Whether the exponents
            // match is left to _FactorRight.
            if (!(LeftChild is Exponentiation) || !(RightChild is Exponentiation))
            {
                return Exponentiation.MakeError(new Explanation("Only exponentiation factors right out of multiplication."));
            }

            var test = _FactorRight();
            if (!test.Error)
            {
                test.Explanation = new Explanation("Rewrite {0} as {1}.", this, test);
                return (Exponentiation)test;
            }

            return Exponentiation.MakeError(test.Explanation);
        }

        /// <summary>
        /// Factor left by multiplying.
        /// </summary>
        /// <returns>A node factored left or error.</returns>
        internal Radical FactorLeft()
        {
            // Both children must be radicals for the product rule for radicals. Index
            // compatibility is checked by _FactorLeft.
            if (!(LeftChild is Radical) || !(RightChild is Radical))
            {
                return Radical.MakeError(new Explanation("Only radical factors left out of multiplication."));
            }

            var test = _FactorLeft();
            if (!test.Error)
            {
                test.Explanation = new Explanation("Combine using the product rule for radicals.", this, test);
                return (Radical)test;
            }

            return Radical.MakeError(test.Explanation);
        }

        /// <summary>
        /// We know that the theoretically we can factor the base left, but in the case of logarithms, we have additional rules
        /// for writing things in exponential form eg log[e]5^2 is really f(x) = e^x.
        /// </summary>
        /// <returns>A factored left node or null if it's not possible.</returns>
        internal Exponentiation FactorBaseLeft()
        {
            var la = LeftChild as Exponentiation;
            var ra = RightChild as Exponentiation;

            if (la == null || ra == null)
            {
                return Exponentiation.MakeError(new Explanation("Base can only be factored out of exponentiations."));
            }
            
            // The bases must be equal, because the exponents are only added for a^m*a^n =>
            // a^(m+n).
            if (!la.Base.Equals(ra.Base))
            {
                return Exponentiation.MakeError(new Explanation("Bases must be equal."));
            }
            
            // Only the base is cloned. The two exponents are placed directly into the new sum.
            var newBase = ((Exponentiation)LeftChild).Base.Clone();
            var newLeftExponent = ((Exponentiation)LeftChild).Exponent;
            var newRightExponent = ((Exponentiation)RightChild).Exponent;

            // The exponent sum is left uncombined, so a^2*a^3 becomes a^(2+3). Callers add the
            // exponents in a later step.
            return new Exponentiation(newBase, new Addition(newLeftExponent, newRightExponent), false, false, this, new Explanation("Use the power rule {0} to combine exponents.", new Solver.Solver2.Operators.BinaryOperators.Equality(Make("a^ma^n"), Make("a^{m+n}"), null, null)));
        }

        /// <summary>
        /// Pushes the left child into the right child.
        /// </summary>
        /// <param name="moveNegatives">When true, allows moving negatives into log.  Use for target generation and matching.</param>
        /// <returns>Left child raised to the power...</returns>
        internal Node PushLeftChildIntoLog(bool moveNegatives = false)
        {
            // A fraction coefficient counts even with a leading negative, as long as it is a
            // purely numeric fraction. Symbolic coefficients are refused.
            var lFraction = LeftChild.AsTypeIgnoreNegative<Fraction>();
            var leftIsRational = LeftChild is RationalNumber;
            if (!leftIsRational)
            {
                if (lFraction == null || !lFraction.IsInFieldOfFractions()) 
                {
                    return Log.MakeError(new Explanation("a*log[b]c => log[b](c^a) only when a is a number."));
                }
            }

            var log = RightChild as Log;
            if (log == null)
            {
                return Log.MakeError(new Explanation("a*log[b]c => log[b](c^a) only when right child is a log."));
            }

            Node ans;
            // In matching mode the coefficient goes inside as it is, including its sign: -2 log x
            // => log(x^-2).
            if (moveNegatives)
            {
                ans = new Log(log.Base, new Exponentiation(log.Argument, LeftChild));
            }
            else
            {
                // In normal mode a bare -1 is left outside, so that -log x is not rewritten as
                // log(x^-1).
                if (LeftChild.Equals(RationalNumber.NegativeOne))
                {
                    return Log.MakeError(new Explanation("a*log[b]c => log[b](c^a) skip over moving negative one inside."));
                }

                // A negative coefficient keeps its sign outside: -2 log x => -log(x^2). Only the
                // magnitude becomes the exponent.
                ans = LeftChild.IsNegative() ? new Log(log.Base, new Exponentiation(log.Argument, LeftChild.Negate())).Negate() : new Log(log.Base, new Exponentiation(log.Argument, LeftChild));
            }

            return ans.SkipIntermediateSteps(this, new Explanation("Simplify {0} by moving {1} inside the logarithm.", this, LeftChild));
        }

        /// <summary>
        /// Multiplies by zero to produce a zero.
        /// </summary>
        /// <returns>Zero.</returns>
        internal Node ApplyRightAnnihilator()
        {
            var ans = _ApplyRightAnnihilator();
            ans.Explanation = new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, ans);
            ans.Difficulty = DifficultyMap.MultiplyByZero;
            return ans;
        }

        /// <summary>
        /// Multiplies zero to produce a zero.
        /// </summary>
        /// <returns>Zero.</returns>
        internal Node ApplyLeftAnnihilator()
        {
            var ans = _ApplyLeftAnnihilator();
            ans.Explanation = new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, ans);
            ans.Difficulty = DifficultyMap.MultiplyByZero;
            return ans;
        }

        /// <summary>
        /// Combines radicals if the index are similar by force or some other means.
        /// </summary>
        /// <returns>A node with root =&gt; left child, leaf =&gt; indecies.</returns>
        internal Radical CombineRadicals()
        {
            // Attempts a convergence of indices
            var left = LeftChild as Radical;
            var right = RightChild as Radical;
            if (left == null || right == null)
            {
                return Radical.MakeError(new Explanation("Children must both be radicals."));
            }

            // The radicals are brought to a common index first. Each commonizer scales one
            // radical's exponent fraction; a commonizer of One means that side already has the
            // common index and is left untouched.
            var commonIndex = GetNiceCommonMultiple(left.Index, right.Index);
            var commonizerLeft = GetCommonizer(left.Index, commonIndex);
            var commonizerRight = GetCommonizer(right.Index, commonIndex);
            Multiplication newNode = this;

            if (!commonizerLeft.Equals(RationalNumber.One))
            {
                // Multiplies the numerator and denominator of the exponent to force rewrite to an exponential form {3/2} to {6/4}
                var leftAsExp = left.RadicalToExponentiation();
                // The exponent fraction is multiplied above and below by the commonizer, so 1/2
                // becomes 3/6 for a common index of 6. The value is unchanged, but the denominator
                // now equals the common index.
                var newExponent = leftAsExp.Exponent.InsertRightMultiplicationIdentityAsFraction(commonizerLeft).CombineFractions();
                newExponent = (Fraction)newExponent.Apply<Node>(newExponent.Numerator, x => x.Simplify());
                newExponent = (Fraction)newExponent.Apply<Node>(newExponent.Denominator, x => x.Simplify());

                // Rewrite the exponential
                var exponentiation = (Exponentiation)leftAsExp.Apply<Node>(leftAsExp.Exponent, x => newExponent);
                exponentiation = (Exponentiation)exponentiation.SkipIntermediateSteps(leftAsExp, new Explanation("Rewrite {0} as {1}.", leftAsExp, exponentiation));
                
                // The denominator is factored out and reassociated, so a^(3/6) can be written back
                // as the sixth root of a^3.
                var rewrit = exponentiation.Apply<Fraction>((Fraction)exponentiation.Exponent, x => x.FactorDenominatorRight());
                rewrit = ((Exponentiation)rewrit).AssociateLeftFromMultiplication();
                rewrit = ((Exponentiation)rewrit).ToRadical();
                rewrit = rewrit.SkipIntermediateSteps(exponentiation, new Explanation("Rewrite {0} as {1}.", exponentiation, rewrit));

                // The new radicand is simplified separately, so the recorded steps show the power
                // being computed inside the root.
                var simplifiedRadical = rewrit.Apply(((Radical)rewrit).Radicand, x => x.Simplify());
                simplifiedRadical = simplifiedRadical.SkipIntermediateSteps(rewrit, new Explanation("Rewrite {0} as {1}.", rewrit, simplifiedRadical));
                newNode = (Multiplication)newNode.Apply<Radical>(left, x => simplifiedRadical);
            }

            if (!commonizerRight.Equals(RationalNumber.One))
            {
                // Multiplies the numerator and denominator of the exponent to force rewrite to an exponential form {3/2} to {6/4}
                var rightAsExp = right.RadicalToExponentiation();
                var newExponent = rightAsExp.Exponent.InsertRightMultiplicationIdentityAsFraction(commonizerRight).CombineFractions();
                newExponent = (Fraction)newExponent.Apply<Node>(newExponent.Numerator, x => x.Simplify());
                newExponent = (Fraction)newExponent.Apply<Node>(newExponent.Denominator, x => x.Simplify());

                // Rewrite the exponential
                var exponentiation = (Exponentiation)rightAsExp.Apply<Node>(rightAsExp.Exponent, x => newExponent);
                exponentiation = (Exponentiation)exponentiation.SkipIntermediateSteps(rightAsExp, new Explanation("Rewrite {0} as {1}.", rightAsExp, exponentiation));

                var rewrit = exponentiation.Apply<Fraction>((Fraction)exponentiation.Exponent, x => x.FactorDenominatorRight());
                rewrit = ((Exponentiation)rewrit).AssociateLeftFromMultiplication();
                rewrit = ((Exponentiation)rewrit).ToRadical();
                rewrit = rewrit.SkipIntermediateSteps(exponentiation, new Explanation("Rewrite {0} as {1}.", exponentiation, rewrit));

                var simplifiedRadical = rewrit.Apply(((Radical)rewrit).Radicand, x => x.Simplify());
                simplifiedRadical = simplifiedRadical.SkipIntermediateSteps(rewrit, new Explanation("Rewrite {0} as {1}.", rewrit, simplifiedRadical));
                newNode = (Multiplication)newNode.Apply<Radical>(right, x => simplifiedRadical);
            }

            // The "least common index" step is recorded only when at least one side was rewritten.
            if (!commonizerLeft.Equals(RationalNumber.One) || !commonizerRight.Equals(RationalNumber.One))
            {
                newNode = (Multiplication)newNode.MakeMoreDetail(this, new Explanation("Rewrite the expression using the least common index of {0}.", commonIndex));
            }

            // Once both indices agree, the radicals are combined with the product rule. FactorLeft
            // reports an error if they still cannot combine.
            return newNode.FactorLeft();
        }

        /// <summary>
        /// Evalutes a multiplication node if the children are compatible.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>An evaluated node or an error.</returns>
        internal override Node Evaluate(SimplifyOptions so = null)
        {
            // A product that involves the constant of integration is never collapsed. For example
            // 2C must not turn into a new single constant here.
            if (LeftChild.Any(x => x is SubstitutionVariable && ((SubstitutionVariable)x).Name == "C") || RightChild.Any(x => x is SubstitutionVariable && ((SubstitutionVariable)x).Name == "C"))
            {
                return Node.MakeError(new Explanation("Should not combine constants of integration."));
            }

            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // Multiplying by 1 or 0 is tried before anything else, so that 0*(...) is never
            // expanded or rearranged first.
            var ans_I = ApplyIdentityOrAnnihilator();
            if (ans_I != null && !ans_I.Error)
            {
                return ans_I;
            }

            // Products containing derivatives or integrals are left for those operators to
            // resolve.
            if (LeftChild.Any<Differentiation>() || RightChild.Any<Differentiation>() || LeftChild.Any<Integration>() || RightChild.Any<Integration>())
            {
                return Node.MakeError("Cannot evaulate expresions with Differentiation or integration.");
            }

            // The log rule a*log[b]c => log[b](c^a) is tried in both orders, so that log(x)*3 is
            // handled like 3*log(x).
            if (so.PushInLog && !so.DontCombineLog)
            {
                var logNode = so.CombineNumericLogs ? PushLeftChildIntoLog() : PushLeftChildIntoLogWithVariablesInArgument();

                if (!logNode.Error)
                {
                    return logNode;
                }

                var c = CommuteMultiplication();
                logNode = so.CombineNumericLogs ? c.PushLeftChildIntoLog() : c.PushLeftChildIntoLogWithVariablesInArgument();

                if (!logNode.Error)
                {
                    return logNode;
                }
            }

            // c*d
            if (LeftChild is RationalNumber && RightChild is RationalNumber)
            {
                var left = (RationalNumber)LeftChild;
                var right = (RationalNumber)RightChild;
                var newRN = new RationalNumber(left.Value * right.Value);
                return newRN.SkipIntermediateSteps(this, new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, newRN), DifficultyMap.MultiplyRationals);
            }

            // This also applies when only one side is a fraction, since a whole element is treated
            // as itself over 1.
            if (LeftChild is Fraction || RightChild is Fraction)
            {
                // also valid in the base ring
                Node nf = CombineFractionsAllowBaseRingElements(null);
                var nfAF = nf.AsTypeIgnoreNegative<Fraction>();
                // A result that is a complex fraction is returned only when the options allow it.
                // Otherwise evaluation falls through to the other rules.
                if (so.CombineToComplexFraction || nfAF == null || !nfAF.IsComplexFraction())
                {
                    return nf;
                }
            }

            // Powers with the same base, or bases rewritable to a common base, are merged by
            // adding their exponents.
            var ans = FactorBaseEvaluateExponent();
            if (!ans.Error)
            {
                return ans;
            }

            ans = CombineRadicals();
            if (!ans.Error)
            {
                return ans;
            }

            var leftR = LeftChild as Radical;
            var rightR = RightChild as Radical;
            // When a radical meets a power, the radical is rewritten as a power and the product is
            // evaluated again. This lets the exponent rules apply.
            if (leftR != null && RightChild is Exponentiation)
            {
                return ((Multiplication)Apply<Radical>(leftR, x => x.RadicalToExponentiation())).Evaluate(so);
            }

            if (rightR != null && LeftChild is Exponentiation)
            {
                return ((Multiplication)Apply<Radical>(rightR, x => x.RadicalToExponentiation())).Evaluate(so);
            }

            var leftRational = LeftChild as RationalNumber;
            // A decimal coefficient makes the whole product numeric. For example 0.5 times pi is
            // approximated as about 1.5708. A NaN approximation means the other side cannot be
            // approximated, and that case is skipped.
            if (leftRational != null && leftRational.DecimalDigits > 0 && !Double.IsNaN(RightChild.MakeDoubleApproximation()))
            {
                // The double is converted to decimal, so a value outside the decimal range will
                // throw here.
                ans = new RationalNumber(leftRational.Value * (decimal)RightChild.MakeDoubleApproximation());
                ans = ans.SkipIntermediateSteps(this, new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, ans), DifficultyMap.MultiplyTerms);
                return ans;
            }

            var rightRational = RightChild as RationalNumber;
            if (rightRational != null && rightRational.DecimalDigits > 0 && !Double.IsNaN(LeftChild.MakeDoubleApproximation()))
            {
                ans = new RationalNumber(rightRational.Value * (decimal)LeftChild.MakeDoubleApproximation());
                ans = ans.SkipIntermediateSteps(this, new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, ans), DifficultyMap.MultiplyTerms);
                return ans;
            }

            return Node.MakeError(new Explanation("Multiplication can only evaluate like terms."));
        }

        /// <summary>
        /// Creates a multiplication error.
        /// </summary>
        /// <param name="expl">The explanation of the error.</param>
        /// <returns>The multiplication error.</returns>
        internal static Multiplication MakeError(Explanation expl)
        {
            // This is the shared error sentinel. Its children are placeholders, and only
            // Explanation and Error carry meaning.
            return new Multiplication(new Variable("error"), new Variable("error"), false, true) { Explanation = expl, Error = true };
        }

        /// <summary>
        /// Transforms an exponential to a fraction.
        /// </summary>
        /// <returns>A node which may or may not be a fraction.</returns>
        internal Fraction ToFraction()
        {
            var power = RightChild as Exponentiation;
            if (power == null)
            {
                return Fraction.MakeError(new Explanation("Right child is not exponentiation."));
            }

            // Only b^-1 on the right is turned into a fraction: a*b^-1 => a/b.
            if (!power.RightChild.Equals(RationalNumber.NegativeOne))
            {
                return Fraction.MakeError(new Explanation("Exponent is not negative one."));
            }

            return new Fraction(LeftChild, power.LeftChild);
        }

        /// <summary>
        /// Provides a multiplication, <see cref="CombineFractions"/> has special properties for combining arbitrary multiplications and additions which are not checked here. 
        /// </summary>
        /// <returns>A combined fraction.</returns>
        internal Fraction CombineFractions()
        {
            var leftFrac = LeftChild as Fraction;
            if (leftFrac == null)
            {
                return Fraction.MakeError(new Explanation("Left child must be a fraction."));
            }

            var rightFrac = RightChild as Fraction;
            if (rightFrac == null)
            {
                return Fraction.MakeError(new Explanation("Right child must be a fraction."));
            }

            // Numerators and denominators are multiplied but not evaluated, so (2/3)(5/7) becomes
            // (2*5)/(3*7). Evaluation is a separate, recorded step.
            var top = new Multiplication(leftFrac.Numerator, rightFrac.Numerator);
            var bottom = new Multiplication(leftFrac.Denominator, rightFrac.Denominator);
            return new Fraction(top, bottom, false, false, this, new Explanation("Combine.")) { Difficulty = DifficultyMap.CombineFractions };
        }

        /// <summary>
        /// Provides an evaluation of rational numbers only.
        /// </summary>
        /// <returns>An evaluated answer or error.</returns>
        internal override RationalNumber EvaluateRationals()
        {
            var left = LeftChild as RationalNumber;
            var right = RightChild as RationalNumber;
            var lc = LeftChild as Constant;
            var rc = RightChild as Constant;
            // A constant times a decimal is numeric. The constant is replaced by its decimal
            // approximation, then the product is evaluated again. For example pi*0.5 becomes
            // 3.14159...*0.5.
            if (lc != null && right != null && right.DecimalDigits > 0)
            {
                var dc = lc.MakeDoubleApproximation();
                if (!Double.IsNaN(dc))
                {
                    return ((Multiplication)((Multiplication)ReplaceLeft(new RationalNumber((decimal)dc))).SkipIntermediateSteps(this, new Explanation("Replace with decimal approximation."))).EvaluateRationals();
                }
            }

            if (rc != null && left != null && left.DecimalDigits > 0)
            {
                var dc = rc.MakeDoubleApproximation();
                if (!Double.IsNaN(dc))
                {
                    return ((Multiplication)((Multiplication)ReplaceRight(new RationalNumber((decimal)dc))).SkipIntermediateSteps(this, new Explanation("Replace with decimal approximation."))).EvaluateRationals();
                }
            }

            if (left == null)
            {
                return RationalNumber.MakeError(new Explanation("Multiplication of rationals cannot evaluate {0}.", LeftChild));
            }

            if (right == null)
            {
                return RationalNumber.MakeError(new Explanation("Multiplication of rationals cannot evaluate {0}.", RightChild));
            }

            // This is exact decimal multiplication. Results beyond the decimal range throw
            // OverflowException.
            RationalNumber top = new RationalNumber(Decimal.Multiply(left.Value, right.Value));
            var expl = new Explanation("Multiply {0} by {1} to get {2}.", left, right, top);
            top = (RationalNumber)top.SkipIntermediateSteps(this, expl, DifficultyMap.MultiplyRationals);
            return top;
        }

        /// <summary>
        /// Sets whether there is an implied negative one.
        /// </summary>
        /// <param name="impliedNegativeOne">True means the negative one is hidden.</param>
        /// <returns>An updated representation of this node.</returns>
        internal Multiplication SetImpliedNegativeOne(bool impliedNegativeOne)
        {
            if (ImpliedNegativeOne == impliedNegativeOne)
            {
                return this;
            }

            // A hidden -1 requires an implied operator, because FixSyntax clears the flag under a
            // dot. Requesting true therefore forces the implied form.
            var newNode = new Multiplication(LeftChild, RightChild, impliedNegativeOne || OperatorType == MultiplicationType.Implied, impliedNegativeOne, GetLeftChildParen(), GetRightChildParen());

            // FixSyntax can still refuse, for example when the left side has parentheses. The
            // result is checked rather than assumed.
            if (newNode.ImpliedNegativeOne != impliedNegativeOne)
            {
                return MakeError(new Explanation("Could not set implied negative one to {0} on node {1}.", impliedNegativeOne, this));
            }

            return (Multiplication)newNode.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, newNode), DifficultyMap.NegativeOneToNegative);
        }

        /// <summary>
        /// Sets whether there is an implied operator on this.
        /// </summary>
        /// <param name="impliedOperator">Set whether there is an <see cref="MultiplicationType"/> implied or multiplication must be visible.</param>
        /// <returns>An updated representation of this node.</returns>
        internal Multiplication SetImpliedOperator(bool impliedOperator = true)
        {
            if ((OperatorType == MultiplicationType.Implied) == impliedOperator)
            {
                return this;
            }

            var newNode = new Multiplication(LeftChild, RightChild, impliedOperator, ImpliedNegativeOne, LeftChildParen, RightChildParen, this);
            // FixSyntax forces a dot when the right side starts with a number. The request may be
            // overridden, and that is reported as an error.
            if ((newNode.OperatorType == MultiplicationType.Implied) != impliedOperator)
            {
                return MakeError(new Explanation("Could not set implied operator."));
            }

            newNode.Explanation = impliedOperator ? new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, newNode) : new Explanation("Add multiplication sign between {0} and {1}.", RightChild, LeftChild);
            newNode.Difficulty = impliedOperator ? DifficultyMap.RemoveMultiplicationSign : DifficultyMap.AddMultiplicationSign;
            return newNode;
        }

        /// <summary>
        /// Sets the whether there will be a left child paren.
        /// </summary>
        /// <param name="leftChildParen">True if there will be a left child paren.</param>
        /// <returns>An updated representation of this node.</returns>
        internal Multiplication SetLeftChildParen(bool leftChildParen)
        {
            if (GetLeftChildParen() == leftChildParen)
            {
                return this;
            }

            var newNode = new Multiplication(LeftChild, RightChild, OperatorType, ImpliedNegativeOne, leftChildParen, GetRightChildParen());

            // FixSyntax always parenthesises a sum on the left, so removing those parentheses can
            // fail.
            if (newNode.LeftChildParen != leftChildParen)
            {
                return MakeError(new Explanation("Could not set left child paren to {0} on node {1}.", leftChildParen, this));
            }

            return (Multiplication)newNode.SkipIntermediateSteps(this, new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, newNode), DifficultyMap.RemoveParentheses);
        }

        /// <summary>
        /// Sets the whether there will be a right child paren.
        /// </summary>
        /// <param name="rightChildParen">True if there will be a right child paren.</param>
        /// <returns>An updated representation of this node.</returns>
        internal Multiplication SetRightChildParen(bool rightChildParen)
        {
            if (GetRightChildParen() == rightChildParen)
            {
                return this;
            }

            var newNode = new Multiplication(LeftChild, RightChild, OperatorType, ImpliedNegativeOne, GetLeftChildParen(), rightChildParen);
            // FixSyntax may force right parentheses around sums, products and numeric fractions,
            // so removing them can fail.
            if (newNode.RightChildParen != rightChildParen)
            {
                return MakeError(new Explanation("Could not set right child paren to {0} on node {1}.", rightChildParen, this));
            }

            return (Multiplication)newNode.SkipIntermediateSteps(this, new Explanation("Multiply {1} by {0} to get {2}.", RightChild, LeftChild, newNode), DifficultyMap.RemoveParentheses);
        }


        /// <summary>
        /// Makes a nested multiplication from an array.
        /// </summary>
        /// <param name="factors">Provides access to the factors array.</param>
        /// <returns>A nested multiplication from an array.</returns>
        internal static Node MakeFromFactorArray(Node[] factors)
        {
            // An empty list gives 1, the empty product; a single factor is returned without
            // wrapping.
            if (factors.Length == 0)
            {
                return RationalNumber.One;
            }

            if (factors.Length == 1)
            {
                return factors[0];
            }

            if (factors.Length == 2)
            {
                return new Multiplication(factors[0], factors[1]);
            }

            // The product is built left-nested: [a, b, c] => (a*b)*c.
            return new Multiplication(MakeFromFactorArray(factors.Take(factors.Length - 1).ToArray()), factors.Last(), true);
        }

        /// <summary>
        /// Provides a sorted form of associated multiplications.
        /// </summary>
        /// <param name="descend">Provides whether to descend form largest to smallest.</param>
        /// <param name="recurse">
        /// Provides whether to recursively sort so that re-calling this method wont cause a change in the form
        /// (circular reference without additional parameters).
        /// </param>
        /// <returns>A node in sortedform as determined by this algorithm.</returns>
        internal override Node GetSortedForm(bool descend = true, bool recurse = true)
        {
            // Only the factors directly under the product chain are sorted. Their internals stay
            // as they are.
            Node[] factors = this.EnumerateOver<Multiplication>().ToArray();
            Array.Sort(factors, FactorsInTermCanonical.Comparer());
            if (!descend)
            {
                Array.Reverse(factors);
            }

            var result = MakeFromFactorArray(factors);
            // The original node is returned when it was already in order, so callers can detect
            // "no change" by reference.
            if (this.Equals(result))
            {
                return this;
            }

            return result.SkipIntermediateSteps(this, new Explanation("Reorder terms."), DifficultyMap.Move);
        }

        /// <summary>
        /// Negates the number.
        /// </summary>
        /// <returns>An updated representation of this node.</returns>
        internal override Node Negate()
        {
            // Negating -x just drops the shown minus instead of producing -(-x).
            if (LeftChild.Equals(RationalNumber.NegativeOne) && ImpliedNegativeOne)
            {
                return RightChild;
            }

            return ReplaceLeft(LeftChild.Negate());
        }

        /// <summary>
        /// Moves the node so that the multiplications are grouped.
        /// </summary>
        /// <param name="node">The node to group.</param>
        /// <param name="target">The target to group.</param>
        /// <returns>An updated representation of this node.</returns>
        internal Multiplication MoveRightUntilGrouped(Node node, Node target)
        {
            // A node cannot be grouped with itself.
            if (ReferenceEquals(node, target))
            {
                return MakeError(new Explanation("Cannot group when node and target are the same."));
            }

            // Recursion goes into the left child only when both node and target are inside it.
            // Otherwise node is removed from its place and re-inserted as (node*target) at the
            // target's position.
            if (LeftChild.ContainsOver<Multiplication>(node))
            {
                if (LeftChild.ContainsOver<Multiplication>(target))
                {
                    return (Multiplication)ReplaceLeft(((Multiplication)LeftChild).MoveRightUntilGrouped(node, target));
                }

                if (RightChild.ContainsOver<Multiplication>(target))
                {
                    // When the two are already direct children in that order, nothing moves.
                    if (ReferenceEquals(LeftChild, node) && ReferenceEquals(RightChild, target))
                    {
                        return this;
                    }

                    return (Multiplication)((Multiplication)RemoveOver<Multiplication>(node).Apply<Node>(target, x => new Multiplication(node, target))).SkipIntermediateSteps(this, new Explanation("Move {0}.", node), DifficultyMap.Move);
                }
            }
            else if (RightChild.ContainsOver<Multiplication>(node) && RightChild.ContainsOver<Multiplication>(target))
            {
                return (Multiplication)ReplaceRight(((Multiplication)RightChild).MoveRightUntilGrouped(node, target));
            }

            return MakeError(new Explanation("Could not find node {0} and target {1}.", node, target));
        }

        /// <summary>
        /// Moves the multiplication nodes in the match so that they are physically adjacent in the expression tree.
        /// </summary>
        /// <param name="node">The node to match.</param>
        /// <param name="target">The target to match node to.</param>
        /// <returns>A corrected node or an error.</returns>
        internal Multiplication MoveLeftUntilGrouped(Node node, Node target)
        {
            if (ReferenceEquals(node, target))
            {
                return MakeError(new Explanation("Cannot group when node and target are the same."));
            }

            // This is the mirror of MoveRightUntilGrouped. The inserted group still puts node on
            // the left of target.
            if (RightChild.ContainsOver<Multiplication>(node))
            {
                if (RightChild.ContainsOver<Multiplication>(target))
                {
                    return (Multiplication)ReplaceRight(((Multiplication)RightChild).MoveLeftUntilGrouped(node, target));
                }

                if (LeftChild.ContainsOver<Multiplication>(target))
                {
                    if (ReferenceEquals(LeftChild, target) && ReferenceEquals(RightChild, node))
                    {
                        return this;
                    }

                    return (Multiplication)((Multiplication)RemoveOver<Multiplication>(node).Apply<Node>(target, x => new Multiplication(node, target))).SkipIntermediateSteps(this, new Explanation("Move {0}.", node), DifficultyMap.Move);
                }
            }
            else if (LeftChild.ContainsOver<Multiplication>(node) && LeftChild.ContainsOver<Multiplication>(target))
            {
                return (Multiplication)ReplaceLeft(((Multiplication)LeftChild).MoveLeftUntilGrouped(node, target));
            }

            return MakeError(new Explanation("Could not find node {0} and target {1}.", node, target));
        }

        /// <summary>
        /// Makes a multiplication node from a list of expressions.
        /// </summary>
        /// <param name="multList">The list.</param>
        /// <returns>An expression with nested multiplication.</returns>
        internal static Node MakeFromList(List<Node> multList)
        {
            if (!multList.Any())
            {
                return 0;
            }

            // The factors are folded left-nested with a visible dot: [a, b, c] => (a*b)*c.
            return multList.Aggregate((current, next) => new Multiplication(current, next, false));
        }

        /// <summary>
        /// Used for testing equality including position, fractions with two parameters, children, and immediate properties.
        /// </summary>
        /// <param name="obj">The object this is tested for equality with.</param>
        /// <returns>True if this is equal to object.</returns>
        public override bool Equals(object obj)
        {
            var objAsType = obj as Multiplication;
            if (objAsType != null && base.Equals(obj) && LeftSideParen.Equals(objAsType.LeftSideParen) && RightSideParen.Equals(objAsType.RightSideParen) && (!LeftChild.Equals(RationalNumber.NegativeOne) || ImpliedNegativeOne == objAsType.ImpliedNegativeOne))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts this to a string.
        /// </summary>
        /// <returns>The string representation of this.</returns>
        public override string ToString()
        {
            // A hidden -1 prints only as "-", so -1*x shows as "-x".
            string left = ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne) ? "-" : LeftChild.ToString();
            if (LeftSideParen)
            {
                left = "(" + left + ")";
            }

            string right = RightChild.ToString();
            if (RightSideParen)
            {
                right = "(" + right + ")";
            }

            return left + (OperatorType == MultiplicationType.Implied ? "" : (OperatorType == MultiplicationType.Dot ? "*" : "x")) + right;
        }

        /// <summary>
        /// Converts this to a ASCIIMath string.
        /// </summary>
        /// <returns>The ASCIIMath representation of this.</returns>
        public override string ToAsciiMath()
        {
            string left = ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne) ? "-" : LeftChild.ToAsciiMath();
            if (LeftSideParen)
            {
                left = "(" + left + ")";
            }

            string right = RightChild.ToAsciiMath();
            if (RightSideParen)
            {
                right = "(" + right + ")";
            }

            return left + (OperatorType == MultiplicationType.Implied ? "" : (OperatorType == MultiplicationType.Dot ? "*" : "\\times")) + right;
        }

        /// <summary>
        /// Converts this node to human-readable text.
        /// </summary>
        /// <param name="options">The options for text generation.</param>
        /// <returns>The SEO-text form of this node.</returns>
        public override string ToSeoText(SeoTextOptions options)
        {
            string left = ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne) ? "-" : LeftChild.ToSeoText(options);

            if (LeftSideParen)
            {
                left = "(" + left + ")";
            }
            
            string right = RightChild.ToSeoText(options);
            if (RightSideParen)
            {
                right = "(" + right + ")";
            }

            return left + (OperatorType == MultiplicationType.Implied ? "" : "*") + right;
        }

        /// <summary>
        /// Converts this node to LaTeX.
        /// </summary>
        /// <returns>The LaTeX representation of this node.</returns>
        public override string ToLatex()
        {
            // A hidden -1 prints as "-" and never gets \left( \right), even if LeftSideParen is
            // set.
            var left = ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne) ? "-" : LeftChild.ToLatex();
            if (ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne))
            {
                left = "-";
            }
            else
            {
                if (LeftSideParen)
                {
                    left = @"\left(" + left + @"\right)";
                }
            }

            string right = RightChild.ToLatex();
            if (RightSideParen)
            {
                right = @"\left(" + right + @"\right)";
            }

            return left + (OperatorType == MultiplicationType.Implied ? "" : (OperatorType == MultiplicationType.Dot ? @"\cdot " : " x ")) + right;
        }

        /// <summary>
        /// Converts this node to MathML.
        /// </summary>
        /// <param name="ci">Culture info.</param>
        /// <param name="depth">The depth from the bottom.</param>
        /// <returns>The MathML form of this node.</returns>
        /// <seealso href="http://www.w3.org/Math/XML/mathml2-20110625-errata-links-20120512.html#days20110713_1">See opcodes</seealso>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new string(' ', depth);
            // A hidden -1 is written as a bare minus operator instead of a number element.
            var left = ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne) ? "<mo>-</mo>" : LeftChild.ToMathML(ci, depth + 1);
            
            if (LeftSideParen)
            {
                left = sb + "<mfenced><mrow>\n" + left + sb + "</mrow></mfenced>\n";
            }

            var right = RightChild.ToMathML(ci, depth + 1);
            if (RightSideParen)
            {
                right = sb + "<mfenced><mrow>\n" + right + sb + "</mrow></mfenced>\n";
            }

            // Implied multiplication still emits an invisible-times operator, so the MathML keeps
            // the product structure.
            return sb + "<mrow>\n" + left + sb + "<mo>" + (OperatorType == MultiplicationType.Implied
                    ? "&InvisibleTimes;"
                    : (OperatorType == MultiplicationType.Dot ? "&sdot;" : "&times;")) + "</mo>\n" + right + sb + "</mrow>\n";
        }

        /// <summary>
        /// Turns the nodes into a <see cref="string"/>.
        /// </summary>
        /// <returns>The <see cref="string"/> representation of this.</returns>
        public override string ToSolverFormatUndecorated()
        {
            MultiplicationType mt = OperatorType;
            var left = ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne) ? "-" : LeftChild.ToSolverFormat();
            if (LeftSideParen)
            {
                // Parenthesised left sides get a leading "+" in the solver format.
                // Non-parenthesised ones do not.
                left = $"+({left})";
            }
            else
            {
                // A fraction at the end of the left factors would merge with the right side in the
                // solver format, so a visible "*" is used instead.
                if (mt == MultiplicationType.Implied && LeftChild.EnumerateOver<Multiplication>().Last() is Fraction)
                {
                    mt = MultiplicationType.Dot;
                }
            }

            var right = RightChild.ToSolverFormat();
            // A fraction on the right is wrapped under an implied operator, unless the left is a
            // hidden -1 where "-a/b" already reads correctly.
            if (RightSideParen || (mt == MultiplicationType.Implied && !(ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne)) && RightChild is Fraction))
            {
                right = $"({right})";
            }
            else
            {
                // Without wrapping, a leading "+" from the right child would read as addition, so
                // it is removed.
                right = Node.RemoveLeadingPlus(right);
            }

            // A space separates an implied product whenever a fraction or a derivative touches the
            // operator without a parenthesis in between.
            string mid = mt == MultiplicationType.Implied ? ((!left.EndsWith(")") && LeftChild is Fraction) || (!right.StartsWith("(") && (RightChild is Fraction || RightChild is Differentiation) && !(LeftChild.Equals(RationalNumber.NegativeOne) && ImpliedNegativeOne))) ? " " : "" : "*";
            return Node.FixLimitParen(left + mid + right);
        }

        /// <summary>
        /// Matches this pattern against a source node.
        /// </summary>
        /// <returns>The matches found.</returns>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // Not going to try to compare expressions with different trig functions in them,
            // since that means combining it to one function using identities.
            SortedSet<string> myTrigs = new SortedSet<string>(this.Enumerate<Trig>(true, false).Select(x => x.Type));
            // This is a quick reject. The pattern can only match when the source shares at least
            // one trig function type with it.
            if (myTrigs.Any() && !source.Enumerate<Trig>(true, false).Select(x => x.Type).Intersect(myTrigs).Any())
            {
                yield break;
            }

            mo = mo == null ? new MatchObject() : mo.MakeChild();

            // In part-matching mode, the pattern may also match any single child of a non-product
            // source. The match steps are written back into the source.
            if (matchPart && !limitMatchPartDepth && !(source is Multiplication))
            {
                // factor as (a^b)(c^d) allow only one of (a^b) to match a^b or
                // one of (c^d) to match a^b
                foreach (var part in source.Children())
                {
                    foreach (var subMatch in Match(part, mo, true, false))
                    {
                        var capturedMatch = subMatch;
                        subMatch.Steps = source.Apply(part, x => capturedMatch.Steps);
                        yield return subMatch;
                    }
                }
            }

            // An optional factor may be absent, so the other factor alone may match the whole
            // source.
            if (mo.IsOptional(LeftChild))
            {
                foreach (var subMatch in RightChild.Match(source, mo))
                {
                    yield return subMatch;
                }
            }

            if (mo.IsOptional(RightChild))
            {
                foreach (var subMatch in LeftChild.Match(source, mo))
                {
                    yield return subMatch;
                }
            }

            // A zero source matches when either factor can match zero, since a product is zero
            // when one factor is.
            if (source.Equals(RationalNumber.Zero))
            {
                foreach (var moLeft in LeftChild.Match(RationalNumber.Zero, mo))
                {
                    yield return moLeft;
                }

                foreach (var moRight in RightChild.Match(RationalNumber.Zero, mo))
                {
                    yield return moRight;
                }

                yield break;
            }

            // Every reordering and regrouping of the source product is tried as a target, so the
            // pattern's a*b can meet the factors in any order.
            var targets = source.MakeMultiplication(); // the factors of a times x could actually be a a: *(1, x, 3) or *(x, 3) or *3 or *x... a(x)(3)
            // A positive numeric factor in the pattern may be factored out of the source, so 3x
            // could match 6x as 3(2x). This is skipped when the source already leads with that
            // number.
            if (LeftChild is RationalNumber && !(source is Multiplication && ((Multiplication)source).LeftChild.Equals(LeftChild)) && ((RationalNumber)LeftChild).IsPositive())
            {
                var x = source.FactorOut(LeftChild);
                if (!x.Error)
                {
                    targets = targets.Concat(new List<Multiplication>() { x });
                }
            }

            if (source is Multiplication)
            {
                var multTemp = new List<Multiplication>();
                // A numeric pattern factor may match an implied 1, so 3*x can match a source that
                // lacks that factor.
                if (mo.IsType<RationalNumber>(LeftChild))
                {
                    multTemp.Add(source.InsertMultiplicationLeftIdentity());
                }

                if (mo.IsType<RationalNumber>(RightChild))
                {
                    multTemp.Add(source.InsertMultiplicationRightIdentity());
                }

                targets = targets.Concat(multTemp);
            }

            foreach (var multTarget in targets)
            {
                if (matchPart && source is Multiplication)
                {
                    foreach (var part in multTarget.Children())
                    {
                        foreach (var subMatch in Match(part, mo, true, limitMatchPartDepth))
                        {
                            var capturedMatch = subMatch;
                            subMatch.Steps = multTarget.Apply(part, x => capturedMatch.Steps);
                            yield return subMatch;
                        }
                    }
                }

                foreach (var moLeft in LeftChild.Match(multTarget.LeftChild, mo))
                {
                    moLeft.Steps = multTarget.ReplaceLeft(moLeft.Steps);
                    foreach (var moRight in RightChild.Match(multTarget.RightChild, moLeft))
                    {
                        moRight.Steps = ((Multiplication)moLeft.Steps).ReplaceRight(moRight.Steps);
                        moRight.MatchNode = moRight.Steps;
                        yield return moRight;
                    }
                }
            }
        }


        /// <summary>
        /// Associates a multiplication "in all possible ways".
        /// </summary>
        /// <returns>An associated.</returns>
        internal IEnumerable<Multiplication> MultiplicationAssociate()
        {
            BinaryOperation rightAssociate = this;
            BinaryOperation leftAssociate = this;

            // The loop continues until both directions fail. Each direction keeps reassociating
            // its own last result.
            while (!rightAssociate.Error || !leftAssociate.Error)
            {
                if (!rightAssociate.Error)
                {
                    rightAssociate = rightAssociate.AssociateRight();
                    if (!rightAssociate.Error)
                    {
                        yield return (Multiplication)rightAssociate;
                    }  
                }

                if (!leftAssociate.Error)
                {
                    leftAssociate = leftAssociate.AssociateLeft();
                    if (!leftAssociate.Error)
                    {
                        yield return (Multiplication)leftAssociate;
                    }
                }
            }
        }

        /// <summary>
        /// Tries to create a new node with multiplication distributed.
        /// </summary>
        /// <returns>A new node with multiplication distributed.</returns>
        internal override IEnumerable<Multiplication> MakeMultiplication()
        {
            yield return this;

            Multiplication comute = this;
            // The commuted form is skipped when both children are equal, since it would only
            // duplicate this node.
            if (!LeftChild.Equals(RightChild))
            {
                comute = CommuteMultiplication();
                yield return comute;
            }

            List<Multiplication> associate = MultiplicationAssociate().ToList();
            foreach (var assoc in associate)
            {
                yield return assoc;
            }

            var commutedAssociate = comute.MultiplicationAssociate().ToList();
            foreach (var assoc in commutedAssociate)
            {
                yield return assoc;
            }

            // The commuted forms of the regroupings, and their own regroupings, cover most
            // orderings of three or more factors.
            List<Multiplication> associateThenCommute = associate.Select(x => x.CommuteMultiplication()).ToList();
            foreach (var comm in associateThenCommute)
            {
                yield return comm;
            }

            foreach (var assoc in associateThenCommute.SelectMany(x => x.MultiplicationAssociate()))
            {
                yield return assoc;
            }
        }

        /// <summary>
        /// Tries to create a new node with multiplication converted to addition.
        /// </summary>
        /// <returns>A new node with multiplication converted to addition.</returns>
        internal override IEnumerable<Addition> MakeAddition()
        {
            // The right distribution is tried first: (a+b)c, then a(b+c).
            var ans = DistributeRight();
            if (!ans.Error)
            {
                yield return ans;
            }

            ans = DistributeLeft();
            if (!ans.Error)
            {
                yield return ans;
            }
        
            foreach (var node in base.MakeAddition())
            {
                yield return node;
            }
        }

        /// <summary>
        /// Converts both children to rational numbers and multiplies them.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>The product as a rational number or error.</returns>
        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            Multiplication current = this;
            var left = current.LeftChild.MakeRationalNumber(so);
            if (left.Error)
            {
                return left;
            }

            current = (Multiplication)current.ReplaceLeft(left);
            var right = current.RightChild.MakeRationalNumber(so);
            if (right.Error)
            {
                return right;
            }

            current = (Multiplication)current.ReplaceRight(right);
            return current.EvaluateRationals();
        }

        /// <summary>
        /// Makes a double approximation of the product.
        /// </summary>
        /// <returns>The product of the approximations of both children.</returns>
        internal override double MakeDoubleApproximation()
        {
            // NaN from either child propagates to the result.
            return LeftChild.MakeDoubleApproximation() * RightChild.MakeDoubleApproximation();
        }

        /// <summary>
        /// Finds the factored form of each factor in this product.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <param name="trySlowMethods">Whether slow factoring methods may be tried.</param>
        /// <returns>The factored form.</returns>
        public override Node FindFactoredForm(SimplifyOptions so = null, bool trySlowMethods = false)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            Node result = this;
            foreach (var factor in this.EnumerateOver<Multiplication>())
            {
                result = result.Apply<Node>(factor, x => x.FindFactoredForm(so, trySlowMethods));
                var resultMult = result as Multiplication;
                if (resultMult != null)
                {
                    // A factor that turned into a leading 1 is dropped, so 1*(x+1) does not
                    // remain.
                    if (resultMult.LeftChild.Equals(RationalNumber.One))
                    {
                        result = resultMult.ApplyLeftIdentity();
                    }

                    // With a step parent the regrouping is added as more detail of the factoring
                    // step. Otherwise it is applied silently.
                    if (result.StepParent != null)
                    {
                        var stepParent = result.StepParent;
                        if (result is Multiplication)
                        {
                            result = ((Multiplication)result).AssociateFullyLeft().MakeMoreDetail(stepParent, new Explanation("Factor."));
                        }
                    }
                    else if (result is Multiplication)
                    {
                        result = ((Multiplication)result).AssociateFullyLeft();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Associates all nested multiplications to the left.
        /// </summary>
        /// <returns>A left-associated multiplication.</returns>
        internal Multiplication AssociateFullyLeft()
        {
            // This repeats until no product has a product as its right child, so a(b(cd)) becomes
            // ((ab)c)d.
            var ans = (Multiplication)this.ApplyRepeatedly<Multiplication>(x => x.AssociateFullyLeftStep());
            if (!ReferenceEquals(ans, this))
            {
                ans = (Multiplication)ans.SkipIntermediateSteps(this, new Explanation("Remove unnecessary parentheses."));
            }

            return ans;
        }

        /// <summary>
        /// Associates the first multiplication whose right child is a multiplication to the left.
        /// </summary>
        /// <returns>An updated node or this.</returns>
        internal Multiplication AssociateFullyLeftStep()
        {
            var target = this.Enumerate<Multiplication>(true, true).FirstOrDefault(x => x.RightChild is Multiplication);
            if (target != null)
            {
                return (Multiplication)this.Apply<Multiplication>(target, x => x.AssociateLeft());
            }

            return this;
        }

        /// <summary>
        /// Tries to create a new node with multiplication converted to exponentiation.
        /// </summary>
        /// <returns>A new node with multiplication converted to exponentiation.</returns>
        internal override IEnumerable<Exponentiation> MakeExponentiation()
        {
            // a^b*a^c is tried first. Only when that pattern does not match is a^b*c^b tried.
            var match = FactorBaseLeftRule.Match(this).FirstOrDefault();
            if (match != null)
            {
                var newLeft = ((Multiplication)match.Steps).FactorBaseLeft();
                if (!newLeft.Error)
                {
                    yield return newLeft;
                }
            }
            else
            {
                match = FactorRightRule.Match(this).FirstOrDefault();
                if (match != null)
                {
                    var newLeft = ((Multiplication)match.Steps).FactorRight();
                    if (!newLeft.Error)
                    {
                        yield return newLeft;
                    }
                }
            }
        
            foreach (var node in base.MakeExponentiation())
            {
                yield return node;
            }
        }

        /// <summary>
        /// Distributes the terms left or right over addition.
        /// </summary>
        /// <returns>An updated node with the terms distributed or error if it can't distribuite left or right.</returns>
        internal override Node DistributeLeftOrRight()
        {
            var dr = DistributeRight();
            if (!dr.Error)
            {
                return dr;
            }

           // If neither side is a sum, this node is returned rather than an error.
           dr = DistributeLeft();
           if (!dr.Error)
           {
               return dr;
           }

           return this;
        }

        /// <summary>
        /// Pushes the right operand into the left logarithm if one exists.
        /// </summary>
        /// <returns>And exponentiation as the argument of log or an error.</returns>
        internal Node PushLeftChildIntoLogWithVariablesInArgument()
        {
            var log = RightChild as Log;
            if (log == null)
            {
                return Node.MakeError(new Explanation("a*log[b]c => log[b](c^a) only when right child is a log"));
            }

            // A shown leading minus stays outside the logarithm.
            if (LeftChild.Equals(RationalNumber.NegativeOne) && ImpliedNegativeOne)
            {
                return Node.MakeError(new Explanation("Should not push leading negative into log: {0}"));
            }

            // Only arguments that contain a variable go on to the log rule. Purely numeric
            // logarithms are reported as errors.
            if (log.Argument.Any(x => x is Variable))
            {
                return PushLeftChildIntoLog();
            }

            return Node.MakeError(new Explanation("Right child {0} has a variable in its argument", log));
        }

        /// <summary>
        /// Multiplies by one to produce the result of the right child.
        /// </summary>
        /// <returns>An updated node with a multiplication identity applied.</returns>
        internal Node ApplyRightIdentity()
        {
            var ans = _ApplyRightIdentity();
            ans.Explanation = new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, ans);
            ans.Difficulty = DifficultyMap.MultiplyByOnes;
            return ans;
        }

        /// <summary>
        /// Multiplies by one to produce the result of the left child.
        /// </summary>
        /// <returns>An updated node with a multiplication identity applied.</returns>
        internal Node ApplyLeftIdentity()
        {
            var ans = _ApplyLeftIdentity();
            ans.Explanation = new Explanation("Multiply {0} by {1} to get {2}.", RightChild, LeftChild, ans);
            ans.Difficulty = DifficultyMap.MultiplyByOnes;
            return ans;
        }

        /// <summary>
        /// Tries to apply the right or left multiplicative identity.
        /// </summary>
        /// <returns>An updated node with the identity applied or error.</returns>
        internal override Node ApplyLeftOrRightIdentity()
        {
            var ans = ApplyLeftIdentity();
            if (!ans.Error)
            {
                return ans;
            }

            ans = ApplyRightIdentity();
            if (!ans.Error)
            {
                return ans;
            }

            return this;
        }

        /// <summary>
        /// Applies the multiplicative identities if they exist.
        /// </summary>
        /// <returns>The applied node else error.</returns>
        internal Node ApplyIdentityOrAnnihilator()
        {
            var ans = ApplyLeftIdentity();
            if (!ans.Error)
            {
                return ans;
            }

            ans = ApplyRightIdentity();
            if (!ans.Error)
            {
                return ans;
            }

            ans = ApplyLeftAnnihilator();
            if (!ans.Error)
            {
                return ans;
            }

            ans = ApplyRightAnnihilator();
            if (!ans.Error)
            {
                return ans;
            }

            return Node.MakeError("No multiplicative identities or annihilators to apply.");
        }

        /// <summary>
        /// Attempts to apply a leading rational onto the left child as a leading coefficient if possible.
        /// </summary>
        /// <returns>Makes a leading coefficient of the left child if possible.</returns>
        internal override Node WithSeparatedLeadingNumber()
        {
            if (LeftChild is RationalNumber)
            {
                return this;
            }

            var multRestriction = LeftChild as Multiplication;
            if (multRestriction != null)
            {
                // The first factor in the chain is used as the coefficient when it is a number.
                // Otherwise an explicit 1 is inserted in front.
                var range = EnumerateOver<Multiplication>().First() as RationalNumber;
                return range != null ? MoveToLeftChild(range) : InsertMultiplicationLeftIdentity();
            }

            return InsertMultiplicationLeftIdentity();
        }

        /// <summary>
        /// This converts the current node to main operator is addition and other arbitrarily nested elements.
        /// If a method is simple, it's better for it to go in simplify.
        /// </summary>
        /// <returns>A decorated node describing a simpler form.</returns>
        internal override Node Expand()
        {
            if (LeftChild is Addition)
            {
                return DistributeRight();
            }

            if (RightChild is Addition)
            {
                return DistributeLeft();
            }

            return this;
        }

        /// <summary>
        /// Replaces exponents with x^(u + v)/w^(s + t) -> w^(t + s)x^(v + u) not valid with NaN or exception.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>An exponentiation with combined exponents or an error.</returns>
        internal Exponentiation CombineLikeFactors(SimplifyOptions so = null)
        {
            // Both sides must be powers of the same tree. A non-power side is read as side^1, so
            // x*x^2 => x^(1+2) => x^3.
            if (!LeftChild.IsPowerOfSameTree(RightChild))
            {
                return Exponentiation.MakeError(new Explanation("Cannot make powers of different trees into a single exponentiation."));
            }

            var leftExp = (LeftChild as Exponentiation) ?? LeftChild.InsertExponentiationRightIdentity();
            var rightExp = (RightChild as Exponentiation) ?? RightChild.InsertExponentiationRightIdentity();
            var mult = new Multiplication(leftExp, rightExp);
            var newExp = mult.FactorBaseLeft();
            return (Exponentiation)newExp.ReplaceRight(((Addition)newExp.RightChild).Evaluate(so));
        }

        /// <summary>
        /// Creates fractions and associates rational expressions and checks that each child is indeed a <see cref="Fraction"/> or errors. 
        /// </summary>
        /// <returns>A combined fraction and reduced fraction.</returns>
        internal Fraction CombineAndEvaluateFractions()
        {
            var f = CombineFractions();
            
            // We apply to ensure that we don't evaluate node correctness.  
            f = (Fraction)f.Apply<Multiplication>((Multiplication)f.Numerator, x => x.EvaluateRationals());
            f = (Fraction)f.Apply<Multiplication>((Multiplication)f.Denominator, x => x.EvaluateRationals());
            return (Fraction)f.SkipIntermediateSteps(this, new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, f), null); 
        }

        /// <summary>
        /// Calls for reduction and identity tests to complete the combination of fractions.
        /// </summary>
        /// <returns>A reduced version of combined fractions.</returns>
        internal Node CombineAndReduceFractions()
        {
            return ((Fraction)CombineAndEvaluateFractions()).ReduceAndApplyId(true);
        }

        /// <summary>
        /// Provides a test to combine fractions allowing base ring elements as either factor.
        /// </summary>
        /// <param name="so">Provides options for simplification.</param>
        /// <returns>A combined fraction allowing complex fractions.</returns>
        internal Node CombineFractionsAllowBaseRingElements(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var leftFraction = LeftChild.AsTypeIgnoreNegative<Fraction>();
            var rightFraction = RightChild.AsTypeIgnoreNegative<Fraction>();

            if (leftFraction == null && rightFraction == null)
            {
                return Fraction.MakeError(new Explanation("Cannot combine fractions when neither addend is a fraction."));
            }

            // Sums are excluded. (a+b)(1/c) is left for distribution rather than becoming (a+b)/c
            // in one step.
            if (LeftChild is Addition || RightChild is Addition)
            {
                return Fraction.MakeError(new Explanation("Should not combine a fraction with multiple terms at once."));
            }

            // A leading -1 is only merged when the options ask for multiply-out checks and
            // factoring is allowed.
            if (LeftChild.Equals(RationalNumber.NegativeOne))
            {
                if (!so.NoCheckMultiplyOut || so.DontFactor)
                {
                    return Fraction.MakeError(new Explanation("Should not combine a fraction with a leading negative."));
                }
            }

            Multiplication m = this;
            // A non-fraction side becomes x/1, so both sides can go through the
            // fraction-times-fraction path.
            if (leftFraction == null)
            {
                m = (Multiplication)m.Apply(m.LeftChild, x => x.InsertFractionRightIdentity());
            }

            if (rightFraction == null)
            {
                m = (Multiplication)m.Apply(m.RightChild, x => x.InsertFractionRightIdentity());
            }

            return m.CombineFractionsAllowLeadingNegatives();
        }

        /// <summary>
        /// If it's possible this method will combine fractions, combining the first test, the second test, and the rest.
        /// </summary>
        /// <returns>An attempt to combine two fractions.</returns>
        internal Node CombineFractionsAllowLeadingNegatives()
        {
            var lfrac = LeftChild.AsTypeIgnoreNegative<Fraction>();
            var rfrac = RightChild.AsTypeIgnoreNegative<Fraction>();
            if (lfrac == null || rfrac == null)
            {
                return Fraction.MakeError(new Explanation("Cannot combine fractions when either addend is not a fraction."));
            }

            Node multResult;
            // With two bare fractions the product is combined directly.
            if (LeftChild is Fraction && RightChild is Fraction)
            {
                return CombineFractionsApplyIdentities();
            }

            if (LeftChild is Fraction || RightChild is Fraction)
            {
                // When one side is a fraction with a leading negative, the -1 factor of the other
                // side is moved to the front. The remaining two fractions are combined, and the -1
                // is shown again as a hidden minus.
                Node target = null;
                if (LeftChild is Fraction)
                {
                    target = ((Multiplication)RightChild).LeftChild;
                }
                else
                {
                    target = ((Multiplication)LeftChild).LeftChild;
                }

                multResult = MoveToLeftChild(target);
                multResult = multResult.SkipIntermediateSteps(this);
                multResult = multResult.Apply(((Multiplication)multResult).RightChild as Multiplication, x => x.CombineFractionsApplyIdentities());
                multResult = multResult.Apply((Multiplication)multResult, x => x.SetImpliedNegativeOne(true));
                return multResult.SkipIntermediateSteps(this, new Explanation("Combine {0} and {1} to get {2}.", LeftChild, RightChild, multResult), DifficultyMap.CombineFractions);
            }
         
            // When both sides carry a leading negative, the two -1 factors are grouped and
            // evaluated to 1 and that 1 is dropped. After that the two fractions are combined.
            var lc = ((Multiplication)LeftChild).LeftChild;
            var rc = ((Multiplication)RightChild).LeftChild;
            multResult = MoveLeftUntilGrouped(rc, lc);
            multResult = multResult.Apply(((Multiplication)((Multiplication)multResult).LeftChild).LeftChild as Multiplication, x => x.EvaluateRationals());
            multResult = multResult.Apply(((Multiplication)multResult).LeftChild as Multiplication, x => x.ApplyLeftIdentity());
            multResult = ((Multiplication)multResult).CombineFractionsApplyIdentities();
            return multResult.SkipIntermediateSteps(this, new Explanation("Combine {0} and {1} to get {2}.", LeftChild, RightChild, multResult), DifficultyMap.CombineFractions);
        }
        
        /// <summary>
        /// Provides a method of combining fractions and applying identities to them.
        /// </summary>
        /// <returns>A combined node and identities applied or error.</returns>
        internal Node CombineFractionsApplyIdentities()
        {
            var leftChildFraction = LeftChild as Fraction;
            var rightChildFraction = RightChild as Fraction;
            if (leftChildFraction == null || rightChildFraction == null)
            {
                return Node.MakeError(new Explanation("Both must be fractions: {0}.", this));
            }

            var multResult = CombineFractions();
            // Multiplications by 1 in the new numerator and denominator are removed completely, so
            // (1/2)(x/3) gives x/6 rather than (1x)/(2*3).
            multResult = (Fraction)multResult.Apply(multResult.Numerator, x => x.ApplyCompletely<Multiplication>(y => y.ApplyLeftOrRightIdentity()));
            multResult = (Fraction)multResult.Apply(multResult.Denominator, x => x.ApplyCompletely<Multiplication>(y => y.ApplyLeftOrRightIdentity()));
            multResult = (Fraction)multResult.SkipIntermediateSteps(this, new Explanation("Multiply {0} and {1} to get {2}.", LeftChild, RightChild, multResult), DifficultyMap.CombineFractions);
            return multResult;
        }

        /// <summary>
        /// Expands and combines terms.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>A simplified sum of tersm or error.</returns>
        internal Addition DistributeAndCombine(SimplifyOptions so = null)
        {
            // Distributing over a right-hand sum is tried first, then over a left-hand sum.
            var addition = MultiplyThroughLeft();
            if (addition.Error)
            {
                addition = MultiplyThroughRight();
            }

            if (!addition.Error)
            {
                var target = (Node)addition;
                var alen = target.EnumerateOver<Addition>().Count();
                foreach (var dist in target.EnumerateOver<Addition>())
                {
                    // Each resulting term is simplified once. Terms that fail or do not change are
                    // kept.
                    Node newNode = dist.SimplifyStep(so);
                    if (!ReferenceEquals(newNode, dist) && !newNode.Error)
                    {
                        target = target.Apply(dist, x => newNode);
                    }
                }

                // A separate "Simplify" step is recorded only for more than two terms. With two
                // terms the per-term steps stand alone.
                if (alen > 2)
                {
                    target = target.MakeMoreDetail(addition, new Explanation("Simplify."));
                }

                return (Addition)target;
            }

            return Addition.MakeError(new Explanation("Cannot distribute."));
        }

        /// <summary>
        /// Tries to multiply through with certain checks for size of expression.
        /// </summary>
        /// <returns>The multiplication.</returns>
        internal Addition MultiplyThroughLeft()
        {
            if (!ShouldMultiplyThrough())
            {
                return Addition.MakeError(new Explanation("Should not multiply through: {0}.", this));
            }

            if (!(RightChild is Addition))
            {
                return Addition.MakeError(new Explanation("Right operand is not addition. Cannot multiply through."));
            }

            // Distribution repeats only on products whose left factor comes from the original left
            // factor. It stops before it reaches into the terms' own products. A zero multiplier
            // is recorded with the multiply-by-zero difficulty.
            return (Addition)ApplyCompletelyWhen<Multiplication>(x => x.DistributeLeft(), x => x.LeftChild.IsDescendantOf(LeftChild)).SkipIntermediateSteps(this, new Explanation("Apply the distributive property."), LeftChild.Equals(RationalNumber.Zero) ? DifficultyMap.MultiplyByZero : DifficultyMap.MultiplyThrough);
        }

        /// <summary>
        /// Controlled expand by distribution (multiplying through the addition) left to right.
        /// </summary>
        /// <returns>An expanded node or error if it's too big.</returns>
        internal Addition MultiplyThroughRight()
        {
            if (!ShouldMultiplyThrough())
            {
                return Addition.MakeError(new Explanation("Should not multiply through: {0}.", this));
            }

            if (!(LeftChild is Addition))
            {
                return Addition.MakeError(new Explanation("Left operand is not addition. Cannot multiply through."));
            }

            return (Addition)ApplyCompletelyWhen<Multiplication>(x => x.DistributeRight(), x => x.RightChild.IsDescendantOf(RightChild)).SkipIntermediateSteps(this, new Explanation("Apply the distributive property."), RightChild.Equals(RationalNumber.Zero) ? DifficultyMap.MultiplyByZero : DifficultyMap.MultiplyThrough);
        }

        /// <summary>
        /// Attempts to multiply through both directions in an arbitrary manner.
        /// </summary>
        /// <param name="allowAddition">Provides a flag to bypass multiplying through if there is an expression with an addition this.</param>
        /// <returns>A multiplied out node.</returns>
        internal Addition MultiplyThrough(bool allowAddition = true)
        {
            if (!ShouldMultiplyThrough())
            {
                return Addition.MakeError(new Explanation("Should not multiply through: {0}.", this));
            }
            
            // With allowAddition false, a side that itself contains a sum is not spread across the
            // other side.
            if (allowAddition || !LeftChild.Any<Addition>())
            {
                var ans = MultiplyThroughLeft();
                if (!ans.Error)
                {
                    return ans;
                }
            }

            if (allowAddition || !RightChild.Any<Addition>())
            {
                var ans = MultiplyThroughRight();
                if (!ans.Error)
                {
                    return ans;
                }
            }

            return Addition.MakeError(new Explanation("Could not multiply through: {0}.", this));
        }

        /// <summary>
        ///  Expands then simplifies left to right, then right to left methodically. Uses "FOIL".
        /// </summary>
        /// <returns>The expanded solution.</returns>
        internal Node FOILThenCombine()
        {
            Addition foil = this.FOIL();
            // The combine pass runs only for exactly four terms, which is binomial times binomial.
            // Larger expansions are returned as they are.
            if (!foil.Error && foil.EnumerateOver<Addition>().Count() == 4)
            {
                return foil
                    .SimplifyStep()
                    .ApplyRepeatedly<Addition>(x => x.MoveAndCombineStep())
                    .MakeMoreDetail(foil, new Explanation("Simplify and combine like terms."));
            }

            return foil;
        }

        /// <summary>
        ///  Expands left to right, then right to left methodically. Uses "FOIL".
        /// </summary>
        /// <returns>The expanded solution.</returns>
        internal Addition FOIL()
        {
            if (!ShouldMultiplyThrough())
            {
                return Addition.MakeError(new Explanation("Should not multiply through: {0}.", this));
            }

            if (!(LeftChild is Addition) || !(RightChild is Addition))
            {
                return Addition.MakeError(new Explanation("FOIL requires both left and right operands to be additions."));
            }

            // Binomial times binomial uses the classic four-product FOIL steps. Longer sums
            // distribute term by term instead.
            var max = 2;
            var left = LeftChild;
            var right = RightChild;
            if (left.EnumerateOver<Addition>().Count() > max || right.EnumerateOver<Addition>().Count() > max)
            {
                var ans = this.ApplyCompletely<Multiplication>(x => x.DistributeRight());
                foreach (Multiplication m in ans.EnumerateOver<Addition>())
                {
                    var newNode = m.MultiplyThroughLeft();
                    if (!ReferenceEquals(newNode, m) && !newNode.Error)
                    {
                        ans = ans.Apply(m, x => newNode);
                    }
                }

                return (Addition)ans.SkipIntermediateSteps(this, new Explanation("Expand {0} by multiplying each term in the first expression by each term in the second expression.", this), DifficultyMap.Foil);
            }

            // (a+b)(c+d) => a(c+d) + b(c+d) => ac+ad + bc+bd, then the terms are regrouped left.
            var distRight = DistributeRight();
            var distRightLeft = (Addition)distRight.Apply(distRight.LeftChild as Multiplication, x => x.DistributeLeft());
            var distRightLeftRight = (Addition)distRightLeft.Apply(distRightLeft.RightChild as Multiplication, x => x.DistributeLeft());
            return (Addition)((Addition)distRightLeftRight.AssociateLeft()).MakeMoreDetail(this, new Explanation("Expand {0} using the FOIL Method.", this), DifficultyMap.Foil);
        }

        /// <summary>
        /// Determines whether it is "ok" to multiply through, as in the terms are not "too big".
        /// </summary>
        /// <returns>True if it is ok to multiply through.</returns>
        internal bool ShouldMultiplyThrough()
        {
            var l = LeftChild.Enumerate<Variable>();
            var r = RightChild.Enumerate<Variable>();
            // Exactly one shared variable always allows expansion, whatever the sizes.
            if (l.Intersect(r).Count() == 1)
            {
                return true;
            }

            var lc = LeftChild.EnumerateOver<Addition>();
            int llen = lc.Count();
            var rc = RightChild.EnumerateOver<Addition>();
            int rlen = rc.Count();
            // Otherwise the expansion must stay under 18 products. 4×4=16 terms is allowed, but
            // 3×6=18 is not; a side with a single term is always allowed.
            if (llen == 1 || rlen == 1 || llen * rlen < 18)
            {
                return true;
            }

            // Sums with the imaginary unit on both sides are expanded regardless of size, so that
            // i*i can become -1.
            if (lc.Any(x => x.Any<Imaginary>()))
            {
                if (rc.Any(x => x.Any<Imaginary>()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Controlled expand by distribution (multiplying through the addition) both direction.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>An expanded node or error if it's too big.</returns>
        internal Node FOILAndCombine(SimplifyOptions so = null)
        {
            var ans = FOIL();
            if (ans.Error)
            {
                return ans;
            }

            return ans.CombineFactorsThenTerms(so);
        }

        /// <summary>
        /// Moves and combines many times in a row.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>The updated node.</returns>
        internal Node MoveAndCombineManyStep(SimplifyOptions so = null)
        {
            return this.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep(so));
        }

        /// <summary>
        /// To complement <see cref="CrossCancel"/> we must factor the fractions inside if they are inside the children as seen in the matching expression.
        /// </summary>
        /// <returns>A node with the children fraction factored one time.</returns>
        internal Multiplication FactorFractionChildren()
        {
            var mo = this;
            var leftFraction = LeftChild.AsTypeIgnoreNegative<Fraction>();
            if (leftFraction != null)
            {
                var newLeft = leftFraction.FactorOrExpandChildrenOrApplyPythagoreanIdentities();
                if (!ReferenceEquals(newLeft, leftFraction))
                {
                    mo = (Multiplication)mo.Apply<Fraction>(leftFraction, x => newLeft);
                }
            }

            var rightFraction = RightChild.AsTypeIgnoreNegative<Fraction>();
            if (rightFraction != null)
            {
                var newRight = rightFraction.FactorOrExpandChildrenOrApplyPythagoreanIdentities();
                if (!ReferenceEquals(newRight, rightFraction))
                {
                    mo = (Multiplication)mo.Apply<Fraction>(rightFraction, x => newRight);
                }
            }

            return mo;
        }

        /// <summary>
        /// Provides a test to cross cancel the inner fractions and optionally applies both identities to the result. 
        /// </summary>
        /// <param name="applyIdentities">Optionally restricts the node to apply the identities at the very end of the cross-cancelling.</param>
        /// <param name="so">Simplify options.</param>
        /// <returns>A multiplication cancelled of the nature:  (a/b)(b/a).</returns>
        /// <example>
        ///     A fully cancelled example is (33/320)(160/11) =&amp; (cross 11)cross33 3/20 cross160 4... => (3/20)(4=1) = 3/10.
        ///     This implementation leaves the ((x extra applied).
        /// </example>
        internal Node CrossCancel(bool applyIdentities = false, SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // First the fractions themselves are factored, so common factors become visible. If
            // that changed anything, that step alone is returned and cancelling happens on the
            // next call.
            if (!so.NoCheckMultiplyOut && !ImpliedNegativeOne)
            {
                var leftrightFracFactored = FactorFractionChildren();
                if (!this.Equals(leftrightFracFactored))
                {
                    return leftrightFracFactored;
                }
            }

            // ...the first thing we want to do is bring out cancel numbers
            var leftover = new List<Node>();
            Multiplication curMult = this;
            Fraction lfrac = LeftChild as Fraction;
            // A fraction under a hidden -1 is rewritten with the minus in its numerator, so
            // cross-cancelling sees a plain fraction.
            if (lfrac == null && LeftChild is Multiplication && ((Multiplication)LeftChild).ImpliedNegativeOne && LeftChild.HasLeadingNegative())
            {
                lfrac = LeftChild.AsTypeIgnoreNegative<Fraction>();
                if (lfrac != null)
                {
                    curMult = (Multiplication)curMult.Apply((Multiplication)curMult.LeftChild, x => x.WithLeadingNegativeInNumerator());
                    lfrac = curMult.LeftChild as Fraction;
                }
            }

            Fraction rfrac = RightChild as Fraction;
            if (rfrac == null && RightChild is Multiplication && ((Multiplication)RightChild).ImpliedNegativeOne && RightChild.HasLeadingNegative())
            {
                rfrac = RightChild.AsTypeIgnoreNegative<Fraction>();
                if (rfrac != null)
                {
                    curMult = (Multiplication)curMult.Apply((Multiplication)curMult.RightChild, x => x.WithLeadingNegativeInNumerator());
                    rfrac = curMult.RightChild as Fraction;
                }
            }

            if (lfrac == null && rfrac == null)
            {
                return MakeError(new Explanation("Left or right child must be a fraction."));
            }

            // A non-fraction side becomes x/1. A leading negative there is refused, because the -1
            // would be lost in the rewrite.
            if (lfrac == null)
            {
                if (curMult.LeftChild.HasLeadingNegative())
                {
                    return MakeError(new Explanation("Cannot cross cancel with leading negative."));
                }

                curMult = (Multiplication)curMult.Apply(curMult.LeftChild, x => x.InsertFractionRightIdentity());
                lfrac = curMult.LeftChild as Fraction;
            }

            if (rfrac == null)
            {
                if (curMult.RightChild.HasLeadingNegative())
                {
                    return MakeError(new Explanation("Cannot cross cancel with leading negative."));
                }

                curMult = (Multiplication)curMult.Apply(curMult.RightChild, x => x.InsertFractionRightIdentity());
                rfrac = curMult.RightChild as Fraction;
            }

            bool appliedCancel = false;
            Multiplication cancelled = this;

            // try cancelling numerator left and denominator right first.
            var ltRCancel = GetNiceCommonDivisor(lfrac.Numerator, rfrac.Denominator);
            if (!ltRCancel.Equals(RationalNumber.One))
            {
                var remove1 = lfrac.Numerator.EnumerateOver<Multiplication>().Where(x => x.Equals(ltRCancel)).FirstOrDefault();
                var remove2 = rfrac.Denominator.EnumerateOver<Multiplication>().Where(x => x.Equals(ltRCancel)).FirstOrDefault();
                if (remove1 != null && remove2 != null)
                {
                    leftover.Add(remove1);
                    leftover.Add(remove2);
                }

                // The divisor is factored out of both places, so the common factor appears as its
                // own factor before it is crossed out.
                Multiplication factoredL = (Multiplication)curMult.Apply(lfrac.Numerator, x => x.FactorOut(ltRCancel));
                lfrac = factoredL.LeftChild as Fraction;
                if (lfrac == null)
                {
                    return MakeError(new Explanation("Left child must be a fraction."));
                }

                rfrac = factoredL.RightChild as Fraction;
                if (rfrac == null)
                {
                    return MakeError(new Explanation("Right child must be a fraction."));
                }

                factoredL = (Multiplication)factoredL.Apply(rfrac.Denominator, x => x.FactorOut(ltRCancel));
                lfrac = factoredL.LeftChild as Fraction;
                if (lfrac == null)
                {
                    return MakeError(new Explanation("Left child must be a fraction."));
                }

                rfrac = factoredL.RightChild as Fraction;
                if (rfrac == null)
                {
                    return MakeError(new Explanation("Right child must be a fraction."));
                }

                if (!ReferenceEquals(factoredL, this))
                {
                    factoredL = (Multiplication)factoredL.SkipIntermediateSteps(curMult, new Explanation("Factor out the greatest common factor {0}.", ltRCancel), DifficultyMap.FactorOut);
                }

                var factored = factoredL;
                // An explicit 1 is inserted so that SeparateFractions can split each side into
                // (common/1)(rest) form.
                factored = (Multiplication)factored.Apply(lfrac.Denominator, x => x.InsertMultiplicationLeftIdentity());
                factored = (Multiplication)factored.Apply(rfrac.Numerator, x => x.InsertMultiplicationLeftIdentity());
                factored = (Multiplication)factored.Apply((Fraction)factored.LeftChild, x => x.SeparateFractions(true));
                factored = (Multiplication)factored.Apply((Fraction)factored.RightChild, x => x.SeparateFractions(true));
                factored = factored.MoveLeftUntilGrouped(((Multiplication)factored.RightChild).LeftChild, ((Multiplication)factored.LeftChild).LeftChild);
                Multiplication combinedLeft = (Multiplication)factored.Apply((Multiplication)((Multiplication)factored.LeftChild).LeftChild, x => x.CombineFractions());
                combinedLeft = (Multiplication)combinedLeft.SkipIntermediateSteps(factoredL);
                combinedLeft = (Multiplication)combinedLeft.Apply((Multiplication)((Fraction)((Multiplication)combinedLeft.LeftChild).LeftChild).Numerator, x => x.Commute());
                // When cancelling reduces the whole fraction to a number, this branch is skipped
                // and appliedCancel stays false.
                if (!(combinedLeft.Apply((Fraction)((Multiplication)combinedLeft.LeftChild).LeftChild, x => x.CancelNumeratorAndDenominator()) is RationalNumber))
                {
                    combinedLeft = (Multiplication)combinedLeft.Apply((Fraction)((Multiplication)combinedLeft.LeftChild).LeftChild, x => x.CancelNumeratorAndDenominator());
                    combinedLeft = (Multiplication)combinedLeft.AssociateRight();
                    combinedLeft = (Multiplication)combinedLeft.ApplyLeftIdentity();
                    combinedLeft = combinedLeft.SetImpliedOperator(this.ImpliedOperator);
                    var target = factoredL;
                    // Each cancelled factor is crossed out once in each place. These crossed-out
                    // versions are only used for the recorded steps.
                    foreach (var cancelee in ltRCancel.EnumerateOver<Multiplication>())
                    {
                        foreach (var v in ((Fraction)target.LeftChild).Numerator.EnumerateOver<Multiplication>())
                        {
                            if (cancelee.Equals(v))
                            {
                                target = (Multiplication)target.Apply(v, x => x.CrossOut());
                                break;
                            }
                        }

                        foreach (var v in ((Fraction)target.RightChild).Denominator.EnumerateOver<Multiplication>())
                        {
                            if (cancelee.Equals(v))
                            {
                                target = (Multiplication)target.Apply(v, x => x.CrossOut());
                                break;
                            }
                        }
                    }

                    target = (Multiplication)target.SkipIntermediateSteps(factoredL, "Cancel the common factor.", DifficultyMap.CancelFractions);
                    curMult = (Multiplication)combinedLeft.SkipIntermediateSteps(target, "Rewrite the expression.", DifficultyMap.CancelFractions);
                    curMult = (Multiplication)curMult.MakeMoreDetail(this, new Explanation("Cancel the common factor of {0}.", ltRCancel));
                    appliedCancel = true;
                    cancelled = curMult;
                    lfrac = (Fraction)curMult.LeftChild;
                    rfrac = (Fraction)curMult.RightChild;
                }
            }

            // The second pass works on the result of the first, so both cancellations can happen
            // in one call.
            var rtLCancel = GetNiceCommonDivisor(lfrac.Denominator, rfrac.Numerator);
            if (!rtLCancel.Equals(RationalNumber.One))
            {
                var remove1 = lfrac.Denominator.EnumerateOver<Multiplication>().Where(x => x.Equals(rtLCancel)).FirstOrDefault();
                var remove2 = rfrac.Numerator.EnumerateOver<Multiplication>().Where(x => x.Equals(rtLCancel)).FirstOrDefault();
                if (remove1 != null && remove2 != null)
                {
                    leftover.Add(remove1);
                    leftover.Add(remove2);
                }

                Multiplication factoredR = (Multiplication)curMult.Apply(lfrac.Denominator, x => x.FactorOut(rtLCancel));
                lfrac = factoredR.LeftChild as Fraction;
                if (lfrac == null)
                {
                    return MakeError(new Explanation("Left child must be a fraction."));
                }

                rfrac = factoredR.RightChild as Fraction;
                if (rfrac == null)
                {
                    return MakeError(new Explanation("Right child must be a fraction."));
                }

                factoredR = (Multiplication)factoredR.Apply(rfrac.Numerator, x => x.FactorOut(rtLCancel));
                lfrac = factoredR.LeftChild as Fraction;
                if (lfrac == null)
                {
                    return MakeError(new Explanation("Left child must be a fraction."));
                }

                rfrac = factoredR.RightChild as Fraction;
                if (rfrac == null)
                {
                    return MakeError(new Explanation("Right child must be a fraction."));
                }

                if (!ReferenceEquals(factoredR, curMult))
                {
                    factoredR = (Multiplication)factoredR.SkipIntermediateSteps(curMult, new Explanation("Factor out the greatest common factor {0}.", rtLCancel), DifficultyMap.FactorOut);
                    lfrac = (Fraction)factoredR.LeftChild;
                    rfrac = (Fraction)factoredR.RightChild;
                }

                var factored = factoredR;

                factored = (Multiplication)factored.Apply(lfrac.Numerator, x => x.InsertMultiplicationLeftIdentity());
                factored = (Multiplication)factored.Apply(rfrac.Denominator, x => x.InsertMultiplicationLeftIdentity());
                factored = (Multiplication)factored.Apply((Fraction)factored.LeftChild, x => x.SeparateFractions(true));
                factored = (Multiplication)factored.Apply((Fraction)factored.RightChild, x => x.SeparateFractions(true));
                factored = factored.MoveLeftUntilGrouped(((Multiplication)factored.RightChild).LeftChild, ((Multiplication)factored.LeftChild).LeftChild);

                Multiplication combinedRight = (Multiplication)factored.Apply((Multiplication)((Multiplication)factored.LeftChild).LeftChild, x => x.CombineFractions());
                combinedRight = (Multiplication)combinedRight.SkipIntermediateSteps(factoredR);
                combinedRight = (Multiplication)combinedRight.Apply((Multiplication)((Fraction)((Multiplication)combinedRight.LeftChild).LeftChild).Numerator, x => x.Commute());
                combinedRight = (Multiplication)combinedRight.Apply((Fraction)((Multiplication)combinedRight.LeftChild).LeftChild, x => x.CancelNumeratorAndDenominator());
                combinedRight = (Multiplication)combinedRight.AssociateRight();
                combinedRight = (Multiplication)combinedRight.ApplyLeftIdentity();
                combinedRight = combinedRight.SetImpliedOperator(this.ImpliedOperator);

                Multiplication targetR = factoredR;
                foreach (var cancelee in rtLCancel.EnumerateOver<Multiplication>())
                {
                    foreach (var v in ((Fraction)targetR.RightChild).Numerator.EnumerateOver<Multiplication>())
                    {
                        if (cancelee.Equals(v))
                        {
                            targetR = (Multiplication)targetR.Apply(v, x => x.CrossOut());
                            break;
                        }
                    }

                    foreach (var v in ((Fraction)targetR.LeftChild).Denominator.EnumerateOver<Multiplication>())
                    {
                        if (cancelee.Equals(v))
                        {
                            targetR = (Multiplication)targetR.Apply(v, x => x.CrossOut());
                            break;
                        }
                    }
                }

                targetR = (Multiplication)targetR.SkipIntermediateSteps(factoredR, "Cancel the common factor.", DifficultyMap.CancelFractions);
                curMult = (Multiplication)combinedRight.SkipIntermediateSteps(targetR, "Rewrite the expression.", DifficultyMap.CancelFractions);
                curMult = (Multiplication)curMult.MakeMoreDetail(cancelled, new Explanation("Cancel the common factor of {0}.", rtLCancel));
                appliedCancel = true;
            }

            Node result = curMult;

            // Without applyIdentities, leftover 1 factors such as (3/2)(1) stay in the result.
            if (applyIdentities)
            {
                if (curMult.LeftChild.Equals(LeftIdentity))
                {
                    result = curMult.ApplyLeftIdentity();
                }
                else if (curMult.RightChild.Equals(RightIdentity))
                {
                    result = curMult.ApplyRightIdentity();
                }

                var mCanResult = result as Multiplication;
                if (mCanResult != null)
                {
                    // The fractions are reduced and like factors combined, so that the result is
                    // fully simplified.
                    mCanResult = (Multiplication)mCanResult.ApplyCompletely<Fraction>(x => x.Reduce(true));
                    result = mCanResult.MoveAndCombineManyStep(so);
                    result = result.SimplifyStep(so);
                    result = result.MakeMoreDetail(mCanResult, new Explanation("Simplify."));
                }
            }

            // When nothing cancelled, the original node is returned even if the fractions were
            // rewritten. Callers compare by reference.
            if (appliedCancel)
            {
                return result;
            }

            return this;
        }

        /// <summary>
        /// Provides a test to cross cancel the inner fractions and applies the identities to the result.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>A multiplication cancelled of the nature:  (a/b)(b/a).</returns>
        internal Node CrossCancelAndApplyIdentities(SimplifyOptions so = null)
        {
            return CrossCancel(true, so);
        }

        /// <summary>
        /// Removes the multiplication sign if there exists an integer times a variable.
        /// </summary>
        /// <returns>An updated node with redundant multiplication signs removed.</returns>
        internal Multiplication RemoveMultiplicationSign()
        {
            var leftAsRationalNumber = LeftChild as RationalNumber;

            // Only an integer in front of a variable base drops the sign: 3*x => 3x, 3*x^2 =>
            // 3x^2.
            if (leftAsRationalNumber != null && (leftAsRationalNumber.IsInteger() && RightChild.GetBase() is Variable))
            {
                return SetImpliedOperator(true);
            }

            return this;
        }

        /// <summary>
        /// Makes the implied negative one for the tests where (-1)x and -1x yield identical values.
        /// </summary>
        /// <returns>A negative one times x instead of a negative x.</returns>
        internal Multiplication MakeImpliedNegativeOne()
        {
            if (LeftChild.Equals(RationalNumber.NegativeOne) && !ImpliedNegativeOne)
            {
                return SetImpliedNegativeOne(true);
            }

            return MakeError("Can not set implied negative one.");
        }

        /// <summary>
        /// Performs one "cycle" of operations.  Any product should be simplified in terms of this method.
        /// The product rules also are excellent tests cases for how well this function is working.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>A <see cref="Multiplication"/> node, which can be rewritten as an <see cref="Addition"/> node with the algorithm (m + n) * p.</returns>
        internal override Node SimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // Option sets that already returned no change or an error are not tried again on this
            // node. Clone copies this set.
            if (failedSimplifyAttempts.Contains(so))
            {
                return Node.MakeError(new Explanation("Not attempting simplification because it failed previously."));
            }
            else
            {
                Node ret = SimplifyStepInternal(so);
                // Both an error and an unchanged result count as failures for this option set.
                if (ret.Error || ReferenceEquals(ret, this))
                {
                    failedSimplifyAttempts.Add(so);
                }
                return ret;
            }
        }

        internal Node SimplifyStepInternal(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // These should come first to being rearranging the trig stuff before things get lumped in.
            // Cot(x)Tan(x) => 1, Sec(x)Cos(x) => 1, Csc(x)sin(x) => 1
            var itMatch = this.TryFunctions<Multiplication>(x => x.TransformSecCosToOne(), x => x.TransformCscSinToOne(), x => x.TransformCotTanToOne(), x => x.TransformTanCosToSin(), x => x.TransformCotSinToCos(), x => x.TransformTanCscToOneOverCos(), x => x.TransformCotSecToOneOverSin());
            if (!ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            // Products of scientific-notation numbers are grouped before general number evaluation
            // could collapse them.
            itMatch = MultiplyScientificNotation();
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            // sin(x)cos(x) => 1/2 sin(2x)
            if (!so.PreferExpandDoubleAngles)
            {
                itMatch = TransfromTwoSinCosToSinTwo();
                if (!itMatch.Error)
                {
                    return itMatch;
                }

                // 1/2csc(x)sec(x) => csc(2x)
                itMatch = TransfromHalfCscSecToCscTwo();
                if (!itMatch.Error)
                {
                    return itMatch;
                }
            }
            
            if (!so.PreferSinAndCos)
            {
                // cos(x)sec(x) => 1, csc(x)sin(x) => 1, cot(x)tan(x) => 1
                itMatch = TrigProductToTrigRatio();
                if (!itMatch.Error)
                {
                    return itMatch;
                }
            }
            
            // (x/7)(7/2) => identity and (2/5)(5/(x + 1)) => (2/(x+1) and a number of other tests.
            itMatch = CrossCancelAndApplyIdentities(so);
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }
            
            // An imaginary unit is pulled out of the roots of negative numbers before the radicals
            // are combined.
            itMatch = ApplyRecursively<Radical>(x => x.PullOutImaginaryUnit());
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            itMatch = MoveAndCombineOnlyExponentsStep(so);
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            itMatch = RadicalsProductRule(so);
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            if (IsScientificNotation())
            {
                itMatch = NormalizeScientificNotation();
                if (!itMatch.Error && !ReferenceEquals(itMatch, this))
                {
                    return itMatch;
                }

                itMatch = TryExpandScientificNotation();
                if (!itMatch.Error && !ReferenceEquals(itMatch, this))
                {
                    return itMatch;
                }
                // A number in scientific notation stops here unchanged. The general rules would
                // otherwise collapse it.
                return this; // don't try to collapse a*x^p * b*x^q => (ab)*x^(p+q)
            }

            // This block only runs when the last rule returned a usable result.
            if (Any<Exponentiation>(x => x.Base is Exponentiation) && !itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                itMatch = itMatch.ApplyCompletely<Exponentiation>(x => x.Apply(x.Exponent, y => y.Simplify()));
                itMatch = itMatch.MakeMoreDetail(this, new Explanation("Simplify the exponents."));
                // A negative numeric exponent left after simplifying triggers one more pass over
                // the products, so it can turn into a fraction.
                if (itMatch.Any<Exponentiation>(x => x.Exponent is RationalNumber && ((RationalNumber)x.Exponent).IsNegative()))
                {
                    return itMatch.ApplyCompletely<Multiplication>(x => x.Simplify()).MakeMoreDetail(itMatch, "Simplify.");
                }

                return itMatch;
            }

            // ab*ac => a(bc) == only allowed if...
            itMatch = base.SimplifyStep(so);
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            itMatch = SetImpliedOperator(true);
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            // FOIL, Expand by left, Expand by right, and combine.
            itMatch = FOILThenCombine();
            // A FOIL result is returned even when it is not combined further.
            if (!itMatch.Error)
            {
                return itMatch;
            }

            itMatch = MoveAndCombineManyStep(so);
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch.MakeMoreDetail(this, new Explanation("Simplify {0}.", this));
            }

            // a*0 => 0 or 1 * b. (1 * e^pi < (e^pi * (b * ((c + q) + d))), values can be in any arrangement. 
            itMatch = ApplyIdentityOrAnnihilator();
            if (!itMatch.Error)
            {
                return itMatch;
            }

            // a II i * b II j * cII | a, b, c element of Z => abc * (IiIjI)
            if (LeftChild.IsInBaseRing() && RightChild.IsInBaseRing())
            {
                return EvaluateRationals();
            }

            // ab/cd => (a/c * b/d) or (a/c)(b/d)i true for any a, b, c, d element of Z ((2/3) * (-1/3) => -2/9...
            itMatch = CombineFractionsAllowBaseRingElements(so);
            if (!itMatch.Error)
            {
                return itMatch;
            }

            itMatch = DistributeAndCombine(so);
            if (!itMatch.Error)
            {
                return itMatch;
            }

            // continue to multiply through...
            itMatch = MultiplyThroughLeft();
            if (!itMatch.Error)
            {
                return itMatch;
            }

            // multiply through full...
            itMatch = MultiplyThroughRight();
            if (!itMatch.Error)
            {
                return itMatch;
            }
            
            itMatch = MakeImpliedNegativeOne();
            if (!ReferenceEquals(itMatch, this) && !itMatch.Error)
            {
                return itMatch;
            }

            // a(bc) = (ab)c for group operator * and also...
            itMatch = RemoveExtraParentheses();
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            // ab => ba ... puts rationals in doubled multiplications...
            itMatch = MoveRationalToFront();
            if (!itMatch.Error && !ReferenceEquals(itMatch, this))
            {
                return itMatch;
            }

            return this;
        }

        /// <summary>
        /// Simplify in a basic algorithmic sense by combining deeper elements before collapsing, but not in a "sophisticated" sense.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>A node with the basic simplify step applied.</returns>
        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // The basic pass never builds complex fractions and never moves coefficients into
            // logarithms.
            SimplifyOptions basicSo = so.SetCombineToComplexFraction(false).SetPushInLog(false);
            
            Node test = MoveAndCombineManyStep(basicSo);

            // ab*ac => a(bc)
            if (!test.Error && !ReferenceEquals(test, this))
            {
                return test;
            }

            // a*0 => 0 or 1 * b. (1 * e^pi < (e^pi * (b * ((c + q) + d))), values can be in any arrangement. 
            test = ApplyIdentityOrAnnihilator();
            if (!test.Error)
            {
                return test;
            }

            // a(bc) = (ab)c for group operator * and also...
            test = RemoveExtraParentheses();
            if (!test.Error && !ReferenceEquals(test, this))
            {
                return test;
            }

            // ab => ba ... puts rationals in "weird" position for sorting...
            test = MoveRationalToFront();
            if (!test.Error && !ReferenceEquals(test, this))
            {
                return test;
            }

            // a*b => ab
            test = SetImpliedOperator(true);
            if (!test.Error && !ReferenceEquals(test, this))
            {
                return test;
            }

            test = MakeImpliedNegativeOne();
            if (!ReferenceEquals(test, this) && !test.Error)
            {
                return test;
            }

            // The caller's options are not forwarded to the base step, so it runs with its own
            // defaults.
            return base.BasicSimplifyStep();
        }

        /// <summary>
        /// Moves the rational number to the front of the expression tree.
        /// </summary>
        /// <returns>An updated node if it can, otherwise error.</returns>
        internal Multiplication MoveRationalToFront()
        {
            // A number on the right moves to the front, but only when the left is not already a
            // number: x*3 => 3*x.
            if (!(LeftChild is RationalNumber) && RightChild is RationalNumber)
            {
                var newNode = CommuteMultiplication();
                newNode.Explanation = new Explanation("Move {0} to the left of the expression {1}.", RightChild, this);
                newNode.Difficulty = DifficultyMap.Move;
                return newNode;
            }

            return this;
        }

        /// <summary>
        /// Removes extra parentheses where the associate property can be applied because left to right or right to left evaluation does not matter when operators are only multiplication.
        /// </summary>
        /// <returns>A node with parentheses removed.</returns>
        internal Multiplication RemoveExtraParentheses()
        {
            if (GetLeftChildParen())
            {
                var ans = SetLeftChildParen(false);
                if (!ans.Error)
                {
                    return ans;
                }
            }

            if (GetRightChildParen())
            {
                var ans = SetRightChildParen(false);
                if (!ans.Error)
                {
                    return ans;
                }
            }

            // a(bc) == (ab)c
            if (RightChild is Multiplication)
            {
                // The new explanation and difficulty are written onto the result of AssociateLeft.
                var ans = (Multiplication)AssociateLeft(); // does not need reorder
                ans.Explanation = new Explanation("Remove parentheses around {0}.", RightChild);
                ans.Difficulty = DifficultyMap.RemoveParentheses;
                return ans;
            }

            return MakeError(new Explanation("No parentheses can be removed from {0}.", this));
        }

        /// <summary>
        /// Finds how far and in what direction node must move before it's in the correct spot for ordering.
        /// </summary>
        /// <param name="firstNode">The start of the change.</param>
        /// <param name="lastNode">The end of the change.</param>
        /// <param name="ans">The location of the value where the move should take place.</param>
        /// <param name="comparer">Compares two nodes of any kind and determines whether the order is correct.</param>
        /// <returns>-1 for moving left, 0 for none, 1 for moving to the right.</returns>
        internal int FindMoveDirection(Node firstNode, Node lastNode, Node ans, IComparer<Node> comparer)
        {
            var moveCount = 0;
            // Only factors strictly between firstNode and lastNode are counted. Each one votes by
            // how ans compares to it.
            int state = 0; // 0 before first, 1 in between first and last inclusive, then 2 after last exclusive.
            foreach (var node in this.EnumerateOver<Multiplication>())
            {
                if (state == 0 && ReferenceEquals(firstNode, node))
                {
                    state = 1;
                }
                else if (state == 1)
                {
                    if (ReferenceEquals(node, lastNode))
                    {
                        state = 2;
                        break;
                    }

                    moveCount += Math.Sign(comparer.Compare(ans, node));
                }
            }

            // If lastNode never comes after firstNode in the chain, the move defaults to the left.
            if (state < 2)
            {
                moveCount = -1;
            }

            return Math.Sign(moveCount);
        }

        /// <summary>
        /// Attempts to combine two terms.
        /// </summary>
        /// <param name="m">The node to attempt the combination on.</param>
        /// <param name="n">The node to attempt the combination with.</param>
        /// <param name="so">Simplify options.</param>
        /// <returns>An updated node with the nodes combined.</returns>
        internal Node MoveAndCombine(Node m, Node n, SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            // A number with the imaginary unit is not combined here, so 3i stays as it is.
            if (!(m is RationalNumber) || !(n is Imaginary))
            {
                var ans = new Multiplication(m, n).Evaluate(so);
                if (!ans.Error)
                {
                    //// could place it into a loop.. could find the right place for both, 
                    //// or could protect whether to combine or not..., so do only if will commute...
                    int moveDirection = FindMoveDirection(m, n, ans, so.MultiplicationComparer);
                    Node target = null;
                    // Zero or negative moves n left next to m, positive moves m right next to n.
                    // The merged value then lands where the comparer places it.
                    if (moveDirection <= 0)
                    {
                        target = MoveLeftUntilGrouped(n, m);
                    }
                    else
                    {
                        target = MoveRightUntilGrouped(m, n);
                    }

                    // After grouping, m and n share a parent product, and that product is the one
                    // evaluated.
                    Node newTarget = target.Apply((Multiplication)target.GetParentOf(m), x => x.Evaluate(so));
                    // Evaluating that parent did not change anything. In that case only the
                    // rearranging step is recorded.
                    if (ReferenceEquals(newTarget, target))
                    {
                        return newTarget.SkipIntermediateSteps(this, "Rearrange the multiplication.");
                    }

                    Node stepper = newTarget;
                    // This walks the step chain back to the step right after grouping and ties it
                    // to this node, so the explanation starts from the original product.
                    while (!ReferenceEquals(stepper.StepParent, target) && stepper.StepParent != null)
                    {
                        stepper = stepper.StepParent;
                    }

                    stepper.SkipIntermediateSteps(this, null);

                    return newTarget;
                }
            }

            return Node.MakeError(new Explanation("Could not move and combine {0} and {1}.", m, n));
        }

        /// <summary>
        /// A rewrite rule test to combine an exponent.
        /// </summary>
        /// <param name="m">The node to base the match on.</param>
        /// <param name="n">The node to match to.</param>
        /// <param name="so">Simplify options.</param>
        /// <returns>A combined node with matching bases combined in terms of their exponents.</returns>
        internal Node MoveAndCombineOnlyExponents(Node m, Node n, SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var leftExp = m.ToExponentiation();
            var rightExp = n.ToExponentiation();
            if (!leftExp.Base.Equals(rightExp.Base))
            {
                return Node.MakeError(new Explanation("Cannot combine exponentiations {0} and {1} because bases are not identical.", m, n));
            }

            var mult = new Multiplication(leftExp, rightExp);

            Node newExp = mult.FactorBaseLeft();
            // This is a trial run on the exponent sum. The move goes ahead only if the exponents
            // can actually combine, as in x^2*x^3 but not x^a*x^b.
            if (!((Addition)((Exponentiation)newExp).Exponent).MoveAndCombineStep().Error)
            {
                newExp = newExp.Apply(((Exponentiation)newExp).Exponent, x => x.ApplyCompletely<Addition>(y => y.MoveAndCombineStep()));
                int moveDirection = FindMoveDirection(m, n, newExp, so.MultiplicationComparer);
                Node target = null;
                if (moveDirection <= 0)
                {
                    target = MoveLeftUntilGrouped(n, m);
                }
                else
                {
                    target = MoveRightUntilGrouped(m, n);
                }

                Node newTarget = target.Apply((Multiplication)target.GetParentOf(m), x => x.ConvertToExponentsAndFactorBaseLeft());
                Node newTarget2 = newTarget.MakeMoreDetail(newTarget, new Explanation("Use the power rule {0} to combine exponents.", new Solver.Solver2.Operators.BinaryOperators.Equality(Make("a^ma^n"), Make("a^{m+n}"), null, null)));
                return newTarget2.MakeMoreDetail(newTarget2, new Explanation("Add {0} to {1} to get {2}", m, n, newExp));
            }

            return Node.MakeError(new Explanation("Could not combine exponentiations {0} and {1}.", m, n));
        }

        /// <summary>
        /// Converts to exponents and factors the base left.
        /// </summary>
        /// <returns>An exponentiation in the converted form.</returns>
        internal Exponentiation ConvertToExponentsAndFactorBaseLeft()
        {
            var newNode = ((Multiplication)Apply(LeftChild, x => x.ToExponentiation()).Apply(RightChild, x => x.ToExponentiation())).FactorBaseLeft().SkipIntermediateSteps(this, new Explanation("Use the power rule {0} to combine exponents.", new Solver.Solver2.Operators.BinaryOperators.Equality(Make("a^ma^n"), Make("a^{m+n}"), null, null)));
            return (Exponentiation)newNode.Apply(((Exponentiation)newNode).Exponent, x => x.ApplyCompletely<Addition>(y => y.MoveAndCombineStep()));
        }

        /// <summary>
        /// Tries to do the same thing as <see cref="MoveAndCombine"/> but with simple negation and sorting.
        /// </summary>
        /// <param name="m">The first node.</param>
        /// <param name="n">The second node.</param>
        /// <param name="so">Simplify options.</param>
        /// <returns>A combined node after moving the right one left.</returns>
        internal Node MoveAndCombineTrySorting(Node m, Node n, SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var ans = MoveAndCombine(m, n, so);
            if (!ans.Error)
            {
                return ans;
            }

            // ghost node still addresses m properly so that it can have same interface, expecting r(m, x).
            var mSorted = m.GetSortedForm();
            if (!ReferenceEquals(mSorted, m))
            {
                // The sorted form replaces m inside a copy of the tree, so the move still finds m
                // among the factors.
                var ghost = Apply(m, x => mSorted);
                ans = ((Multiplication)ghost).MoveAndCombine(mSorted, n, so);
                if (!ans.Error)
                {
                    return ans;
                }
            }

            // same as above but with n sorted.
            var nSorted = n.GetSortedForm();
            if (!ReferenceEquals(nSorted, n))
            {
                var ghost = Apply(n, x => nSorted);
                ans = ((Multiplication)ghost).MoveAndCombine(m, nSorted, so);
                if (!ans.Error)
                {
                    return ans;
                }
            }

            return Node.MakeError(new Explanation("Could not move and combine {0} and {1}.", m, n));
        }

        /// <summary>
        /// Tries to do the same thing as <see cref="MoveAndCombineTrySorting"/> but with negation of each feature and combination, so it stops if there are no combination possiblities.
        /// </summary>
        /// <param name="m">The first node.</param>
        /// <param name="n">The second node.</param>
        /// <param name="so">Simplify options.</param>
        /// <returns>A combined node after moving the right one left and possible sorting and combined negation.</returns>
        internal Node MoveAndCombineTrySortingTryNegating(Node m, Node n, SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var ans = MoveAndCombineTrySorting(m, n, so);
            if (!ans.Error)
            {
                return ans;
            }

            if (!(m is RationalNumber))
            {
                // -a + a => (-1*a + a) => a*(-1 + 1) => a*0 = 0 where commutation etc are done by factored simplification...
                Node mNegated = m.RemoveNegative();
                // When m becomes -1*u, the combine is attempted with u.
                Node negOnePowerNeg = mNegated;
                var mn = mNegated as Multiplication;
                if (mn != null && mn.LeftChild.Equals(RationalNumber.NegativeOne))
                {
                    negOnePowerNeg = mn.RightChild;
                }

                // Everything is reassociated left, so the -1 and u are separate factors of one
                // product chain.
                Multiplication testNode = (Multiplication)Apply(m, x => mNegated);
                testNode = (Multiplication)testNode.ApplyCompletely<Multiplication>(x => x.AssociateLeft());
                ans = testNode.MoveAndCombineTrySorting(negOnePowerNeg, n, so);
                // An unchanged result counts as failure here, by reference.
                if (!ReferenceEquals(ans, testNode))
                {
                    return ans;
                }
            }

            return Node.MakeError(new Explanation("Could not move and combine with sorting and negating"));
        }

        /// <summary>
        /// Attempts a step on moving two nodes together using a step with combination.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>An updated node or error.</returns>
        internal Node MoveAndCombineStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var operands = this.EnumerateOver<Multiplication>().ToList();
            // Every pair of factors is tried in chain order. The first pair that combines wins.
            for (int i = 0; i < operands.Count; i++)
            {
                for (int j = i + 1; j < operands.Count; j++)
                {
                    var ans = MoveAndCombineTrySortingTryNegating(operands[i], operands[j], so);
                    if (!ans.Error)
                    {
                        return ans;
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Attempts to combine exponentiaion.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>A combined exponent node or error.</returns>
        internal Node MoveAndCombineOnlyExponentsStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var operands = this.EnumerateOver<Multiplication>().ToList();
            for (int i = 0; i < operands.Count; i++)
            {
                for (int j = i + 1; j < operands.Count; j++)
                {
                    var a = operands[i].ToExponentiation();
                    // Every factor is read as a power, so a plain x is x^1, and exp(-x)*exp(x)
                    // share the base e.
                    var b = operands[j].ToExponentiation();   // allow exp(-x)exp(x) to be addressed.

                    // Powers of the imaginary unit are left for other rules.
                    if (!(a.Base is Imaginary) && !(b.Base is Imaginary) && a.Base.Equals(b.Base))
                    {
                        // Two bare variables with exponent one are always combined, so x*x => x^2.
                        // Other bare bases, such as numbers, combine only when a third factor with
                        // the same base follows.
                        if (a.Exponent.Equals(RationalNumber.One) && b.Exponent.Equals(RationalNumber.One))
                        {
                            // when both exponents are one, only combine non-variable bases if a
                            // further factor with the same base follows.
                            if (!a.Base.Equals(b.Base) || !(a.Base is Variable))
                            {
                                bool found = false;
                                for (int k = j + 1; k < operands.Count; k++)
                                {
                                    if (operands[k].ToExponentiation().Base.Equals(a.Base))
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    continue;
                                }
                            }
                        }

                        var ans = MoveAndCombineOnlyExponents(operands[i], operands[j], so);
                        if (!ans.Error)
                        {
                            return ans;
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Combines terms using the radical product rule assuming they indices and radicands are all compatible.
        /// </summary>
        /// <param name="so">Simplify options.</param>
        /// <returns>A resolved product radical rule or error.</returns>
        internal Node RadicalsProductRule(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var operands = this.EnumerateOver<Multiplication>().ToList();
            for (int i = 0; i < operands.Count; i++)
            {
                for (int j = i + 1; j < operands.Count; j++)
                {
                    var first = operands[i] as Radical;
                    var second = operands[j] as Radical;
                    if (first != null && second != null)
                    {
                        // Any variable inside either radical stops the whole rule. Such radicals
                        // are not forced together.
                        if (first.Any<Variable>() || second.Any<Variable>())
                        {
                            // don't combine variables... ie 3 sqrt{a^3} 4 sqrt{a^3} 5sqrt{a^4} => 15a sqrt{a^2} = sqrt{225a^4}
                            return MakeError("Don't force combine if there are variables present.");
                        }

                        // VERY SPECIFIC CASES ARE HANDLED OUTSIDE OF THIS SUBROUTINE!  DO NOT PLACE THEM HERE.
                        if (Apply(first.Radicand, x => x.WriteWithRationalExponent(first.Index as RationalNumber, so)).Error && Apply(second.Radicand, x => x.WriteWithRationalExponent(second.Index as RationalNumber, so)).Error)
                        {
                            // sqrt{a^3} to sqrt{a}a^2
                            return FactorLeft();
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Factors out a node from this.
        /// </summary>
        /// <param name="factor">The factor to factor out.</param>
        /// <returns>A multiplication with the terms factored out.</returns>
        internal override Multiplication FactorOut(Node factor)
        {
            // When the factor is already the left child, the rest only gets parentheses and an
            // implied operator: 2*x*y => 2(x*y).
            if (LeftChild.Equals(factor))
            {
                return (Multiplication)SetRightChildParen(true).SetImpliedOperator(true).SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", factor, this), DifficultyMap.FactorOut);
            }

            if (!(factor is Multiplication))
            {
                foreach (var leaf in this.EnumerateOver<Multiplication>())
                {
                    // The imaginary unit is only factored out of a factor that contains it.
                    if (factor is Imaginary && this.Any<Imaginary>() && !leaf.Any<Imaginary>())
                    {
                        // Cannot factor out base ring element from an element that is not in base ring
                        continue;
                    }

                    if (factor.Equals(RationalNumber.NegativeOne))
                    {
                        // When a literal -1 is present, -1 is only factored from that factor, not
                        // pulled out of another negative one.
                        if (this.EnumerateOver<Multiplication>().Any(n => n.Equals(RationalNumber.NegativeOne)) && !leaf.Equals(RationalNumber.NegativeOne))
                        {
                            // it means not -1, but we have to factor out a -1...
                            continue;
                        }
                    }

                    Multiplication factoredTerm = leaf.FactorOut(factor);
                    Node negOneDividend = null;
                    if (!factoredTerm.Error)
                    {
                        bool hasParens = false;
                        bool isLeft = false;
                        bool isRight = false;
                        Multiplication parent = GetParentOf(leaf) as Multiplication;
                        if (parent != null)
                        {
                            if (ReferenceEquals(leaf, parent.LeftChild))
                            {
                                hasParens = parent.GetLeftChildParen();
                                isLeft = true;
                            }
                            else
                            {
                                hasParens = parent.GetRightChildParen();
                                isRight = true;
                            }
                        }

                        // The factored term is cloned, so reference checks below find nodes only
                        // in the new tree.
                        factoredTerm = (Multiplication)factoredTerm.Clone();
                        Node valueToMove = factoredTerm.LeftChild;
                        Multiplication result = (Multiplication)Apply(leaf, x => factoredTerm);
                        // A factor that is exactly the requested factor leaves 1 behind. The whole
                        // leaf moves to the front instead of leaving a stray 1.
                        if (factoredTerm.RightChild.Equals(RationalNumber.One)) // 2 * identity(x) = 2 * 1
                        {
                            valueToMove = leaf;
                            result = this;
                        }
                        else if (factoredTerm.RightChild.Equals(RationalNumber.NegativeOne))
                        {
                            // - 1 * identity(x) = - 1 * 1
                            negOneDividend = factoredTerm.RightChild;
                        }

                        result = (Multiplication)result.MoveToLeftChild(valueToMove);
                        // The moved term keeps the parentheses its old position had.
                        if (isLeft)
                        {
                            result = (Multiplication)result.ApplyRecursivelyWhen<Multiplication>(x => x.SetLeftChildParen(hasParens), x => ReferenceEquals(x.LeftChild, factoredTerm.RightChild));
                        }

                        if (isRight)
                        {
                            result = (Multiplication)result.ApplyRecursivelyWhen<Multiplication>(x => x.SetRightChildParen(hasParens), x => ReferenceEquals(x.RightChild, factoredTerm.RightChild));
                        }

                        result = (Multiplication)result.ApplyRecursivelyWhen<Multiplication>(x => x.SetLeftChildParen(false), x => ReferenceEquals(x.LeftChild, negOneDividend));
                        result = (Multiplication)result.ApplyRecursivelyWhen<Multiplication>(x => x.SetImpliedNegativeOne(true), x => ReferenceEquals(x.LeftChild, negOneDividend));
                        // After -1 is factored out, the front -1 is written explicitly, not as a
                        // bare minus.
                        if (factor.Equals(RationalNumber.NegativeOne))
                        {
                            result = result.SetImpliedNegativeOne(false);
                        }

                        return (Multiplication)result.MakeMoreDetail(this, new Explanation("Factor {0} out of {1}.", factor, this), DifficultyMap.FactorOut);
                    }
                }
            }
            else
            {
                Multiplication result = this;
                Node nextResult = result;
                bool firstNode = true;
                // A product factor is removed one part at a time. Each later part is removed from
                // the remainder, then regrouped, so 6xy factored by 2x gives 2x(3y).
                foreach (var factorPart in factor.EnumerateOver<Multiplication>())
                {
                    var capturedFactor = factorPart;
                    result = (Multiplication)result.Apply(nextResult, x => x.FactorOut(capturedFactor));
                    if (!firstNode && !result.Error)
                    {
                        result = (Multiplication)result.AssociateLeft();
                        result = result.SetRightChildParen(true).SetImpliedOperator(true);
                    }

                    firstNode = false;
                    nextResult = result.RightChild;
                }

                if (!result.Error)
                {
                    return (Multiplication)result.SkipIntermediateSteps(this, new Explanation("Factor {0} out of {1}.", factor, this), DifficultyMap.FactorOut);
                }
            }

            return base.FactorOut(factor);
        }

        /// <summary>
        /// Constructs an exponent node with this as the base and N with an exponent:  x^n = y, y being output.
        /// </summary>
        /// <param name="n">The rational exponential.</param>
        /// <param name="so">Simplify options.</param>
        /// <returns>An exponentiation represented this to the power of provided exponent.</returns>
        /// <example>
        ///     Method does something like (a * b)^e => a^(1/e) * b^(1/e) never (a * (b * c))^d => (a * b * c)^d. 
        /// </example>
        internal override Exponentiation WriteWithRationalExponent(RationalNumber n, SimplifyOptions so = null)
        {
            // The generic rewrite is tried first. The factor-by-factor form is the fallback.
            Node test = base.WriteWithRationalExponent(n, so);
            if (!test.Error)
            {
                return (Exponentiation)test;
            }

            // (ax)^n/(bxy)^m => a^n * x^n/(b^m * x^m * y^m) => a^n/b^m * x^(n-m) * 1/y^m = a^n * x^(n-m) * 1/(y^m)
            var mLeft = Apply(LeftChild, x => x.WriteWithRationalExponent(n, so)) as Multiplication;
            if (mLeft != null && !mLeft.Error)
            {
                // Both factors must be written as powers with exponent n. Then a^n*b^n => (ab)^n.
                var mRight = mLeft.Apply(RightChild, x => x.WriteWithRationalExponent(n, so)) as Multiplication;
                if (mRight != null && !mRight.Error)
                {
                    var exponent = mRight.RightChild as Exponentiation;
                    var mBase = exponent.Base;
                    // When the right base contains no number, the product is rebuilt with an
                    // implied operator so FixSyntax can settle its display.
                    var simpl = mBase.Any(x => x is RationalNumber);
                    if (!simpl)
                    {
                        mRight = new Multiplication(mRight.LeftChild, mRight.RightChild, MultiplicationType.Implied, true);
                    }

                    Exponentiation newE = mRight.FactorRight();
                    newE = (Exponentiation)newE.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", this, newE));
                    return newE;
                }
            }

            // With variables present, like factors are combined first. For example x*x^-1
            // collapses before the rewrite is retried.
            if (Any<Variable>())
            {
                // for instance solving x*(1/x) = x^2 => x^1 x^-1 = x^2
                Node newThis = MoveAndCombineManyStep(so);
                if (!ReferenceEquals(newThis, this))
                {
                    return newThis.WriteWithRationalExponent(n, so);
                }
            }

            return Exponentiation.MakeError("Unable to write with rational exponent.");
        }

        /// <summary>
        /// Gets the this node factored out by the power given...<code>x^2 = f(x^(1/2), 2) => x^(1/2) + x^(1/2)</code>.
        /// </summary>
        /// <param name="n">The power to factor out.</param>
        /// <param name="so">Simplify options.</param>
        /// <returns>A rewrite consisting of the node given to the power given times the node given to the power (current exponent - provided exponent).</returns>
        internal override Multiplication FactorOutPower(RationalNumber n, SimplifyOptions so = null)
        {
            Node ns = this;

            // first try to write each factor y something with the exponent...
            ns = EnumerateOver<Multiplication>().Aggregate(ns, (current, node) => current.Apply(node, x => x.WriteAsPowerOrFactorOutPowerOrThis(n, so)));

            // when sorting by power, we don't want the powers outside of the test to matter, so the factors
            // with the given exponent are moved together before the powers are stacked.
            if (!ns.EnumerateOver<Multiplication>().Any(x => x is Exponentiation && ((Exponentiation)x).Exponent.Equals(n)))
            {
                return MakeError(new Explanation("Can not factor out {0} power from {1}.", n, this));
            }

            var binaryResultOne = ns as BinaryOperation;
            if (binaryResultOne != null)
            {
                // Factors with exponent n are sorted together, so they end up grouped on the left.
                ns = binaryResultOne.SortBy<Multiplication>(new SortGivenPower(n));
                ns = ns.ApplyRecursively<Node>(x => x.WriteWithRationalExponent(n, so), false, false);
                // The product is reassociated right until the left part holds only factors with
                // exponent n. That gives (powers with n) * (rest).
                while (ns is Multiplication && ((Multiplication)ns).LeftChild.EnumerateOver<Multiplication>().Any(x => !x.GetExponet().Equals(n)))
                {
                    ns = ((Multiplication)ns).AssociateRight();
                }
            }

            // A result that is not a product gets *1, so the return is always a Multiplication.
            if (!(ns is Multiplication))
            {
                ns = ns.InsertMultiplicationRightIdentity();
            }
            else if (((Multiplication)ns).RightChild is Multiplication)
            {
                ns = ns.Apply((Multiplication)((Multiplication)ns).RightChild, x => x.AssociateFullyLeft());
            }

            return (Multiplication)ns;
        }

        /// <summary>
        /// Combines to rational numbers that are both -1 and then removes those identities.
        /// </summary>
        /// <param name="so">Provides options for simplification.</param>
        /// <returns>A node where neighboring -1's are combined = &gt; (-1)(-1) = (-1 * -1)x = identity(x).</returns>
        internal override Node CombineNegativeOnesStep(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            var operands = this.EnumerateOver<Multiplication>().ToList();
            for (int i = 0; i < operands.Count; i++)
            {
                if (operands[i].Equals(RationalNumber.NegativeOne))
                {
                    for (int j = i + 1; j < operands.Count; j++)
                    {
                        if (operands[j].Equals(RationalNumber.NegativeOne))
                        {
                            // -1 * -1 evaluates to 1. The two factors are brought together before
                            // evaluating, and the leftover 1 is then removed.
                            var any = new Multiplication(operands[i], operands[j]).Evaluate(so);

                            // -1 * -1 = 1
                            if (!any.Error)
                            {
                                int moveDirection = FindMoveDirection(operands[i], operands[j], any, so.MultiplicationComparer);
                                Node target = null;
                                if (moveDirection <= 0)
                                {
                                    target = MoveLeftUntilGrouped(operands[j], operands[i]);
                                }
                                else
                                {
                                    target = MoveRightUntilGrouped(operands[i], operands[j]);
                                }

                                Node newTarget = target.Apply((Multiplication)target.GetParentOf(operands[i]), x => x.Evaluate(so));
                                newTarget = newTarget.SkipIntermediateSteps(this);
                                if (newTarget is Multiplication)
                                {
                                    newTarget = newTarget.Apply(newTarget.GetParentOf(newTarget.GetChangedNode()) as Multiplication, x => x.ApplyLeftOrRightIdentity());
                                }

                                return newTarget;
                            }
                        }
                    }
                }
            }

            return this;
        }

        /// <summary>
        /// Transfer the leading negative one of the denominator into the numerator.
        /// </summary>
        /// <returns>An exponentiation with (for this method) all negative ones removed.</returns>
        internal Fraction WithLeadingNegativeInNumerator()
        {
            if (!IsTypeIgnoreNegative<Fraction>())
            {
                return Fraction.MakeError(new Explanation("Can only move leading negative into numerator of a fraction"));
            }

            // This returns -(a/b) => (-1*a)/b, via -1*a*b^-1 regrouped.
            return ((Multiplication)((Multiplication)Apply(RightChild as Fraction, x => x.ToMultiplication())).AssociateLeft()).ToFraction();
        }

        /// <summary>
        /// Makes a product from an enumerable.
        /// </summary>
        /// <param name="nodes">The nodes to convert to a product.</param>
        /// <returns>The product of these nodes.</returns>
        internal static Node MakeProduct(IEnumerable<Node> nodes)
        {
            List<Node> unsorted = nodes.ToList();
            // An empty input gives 1, and a single node is returned unwrapped. Otherwise the
            // product is left-nested as in MakeFromFactorArray.
            if (unsorted.Count == 0)
            {
                return 1;
            }

            Node right = unsorted.Last();
            if (unsorted.Count() == 1)
            {
                return right;
            }

            unsorted.Remove(right);
            return new Multiplication(MakeProduct(unsorted), right);
        }

        /// <summary>
        /// returns the polynomial without the coefficient, i.e. x^3(x^2 - 1) = x^3. This is so we are able to use it to differntiate between poly's.
        /// </summary>
        /// <returns>The polynomial without the coefficient.</returns>
        internal override Node GetPolyWithoutCoefficient()
        {
            // A number or finite constant counts as a coefficient: 3x^2 => x^2. Infinity is not
            // treated as a coefficient.
            if (LeftChild is RationalNumber || (LeftChild is Constant && !(LeftChild is Solver.Solver2.Factors.Infinity)))
            {
                return RightChild;
            }
            else if (RightChild is RationalNumber || (RightChild is Constant && !(RightChild is Solver.Solver2.Factors.Infinity)))
            {
                return LeftChild;
            }

            return this;
        }

        /// <summary>
        /// Determines if this is a polynomial expression.
        /// </summary>
        /// <returns>True if this is a polynomial,</returns>
        internal override bool IsPolynomial()
        {
            return this.EnumerateOver<Multiplication>().All(n => n.IsPolynomial());
        }

        internal override bool IsPolyInTanWithDerivative(Variable x)
        {
            Node secSquared = new Exponentiation(new Sec(x), RationalNumber.Two);
            Node tanDeriv = new Tan(x);
            // This recognises a polynomial in tan(x) times sec(x)^2, the form whose antiderivative
            // follows by substituting u = tan x.
            if (Solver2.MatchDictionary.MatchDictionary.Polynomial.Contains(LeftChild, tanDeriv))
            {
                return RightChild.Equals(secSquared) || RightChild.IsPolyInTanWithDerivative(x);
            }
            else if (Solver2.MatchDictionary.MatchDictionary.Polynomial.Contains(RightChild, tanDeriv))
            {
                return LeftChild.Equals(secSquared) || LeftChild.IsPolyInTanWithDerivative(x);
            }

            return false;
        }

        internal override bool IsPolyInSinWithDerivative(Variable x)
        {
            Node cosx = new Cos(x);
            Node sinDeriv = new Sin(x);
            // This recognises a polynomial in sin(x) times cos(x), as for substituting u = sin x.
            if (Solver2.MatchDictionary.MatchDictionary.Polynomial.Contains(LeftChild, sinDeriv))
            {
                return RightChild.Equals(cosx) || RightChild.IsPolyInSinWithDerivative(x);
            }
            else if (Solver2.MatchDictionary.MatchDictionary.Polynomial.Contains(RightChild, sinDeriv))
            {
                return LeftChild.Equals(cosx) || LeftChild.IsPolyInSinWithDerivative(x);
            }

            return false;
        }

        internal override Node GetReciprocal()
        {
            // The reciprocal of a hidden -1 product keeps its sign outside: -x => -(1/x). A
            // numeric result is evaluated, so -2 => -1/2.
            if (ImpliedNegativeOne && LeftChild.Equals(RationalNumber.NegativeOne))
            {
                var p = new Multiplication(RationalNumber.NegativeOne, RightChild.GetReciprocal());
                if (p.RightChild is RationalNumber)
                {
                    return p.EvaluateRationals();
                }

                return p;
            }

            return base.GetReciprocal();
        }

        internal override Node ForceArrange()
        {
            Multiplication m = this;
            // The factors are arranged first, then the chain itself is sorted.
            foreach (var n in m.EnumerateOver<Multiplication>())
            {
                m = (Multiplication)m.Apply(n, x => x.ForceArrange());
            }

            return m.SortBy<Multiplication>(ForceArrangeInTerm.Comparer());
        }

        internal Node FactorBaseEvaluateExponent()
        {
            Node rewritten = this;
            Exponentiation leftAsPow = LeftChild.ToExponentiation();
            Exponentiation rightAsPow = RightChild.ToExponentiation();
            // With equal bases the exponents are added directly, but only if the exponent sum
            // actually combines.
            if (leftAsPow.Base.Equals(rightAsPow.Base))
            {
                rewritten = Apply(LeftChild, x => leftAsPow);
                rewritten = rewritten.Apply(RightChild, x => rightAsPow);
                rewritten = ((Multiplication)rewritten).FactorBaseLeft();
                if (!((Addition)((Exponentiation)rewritten).Exponent).MoveAndCombineStep().Error)
                {
                    rewritten = rewritten.Apply(((Exponentiation)rewritten).Exponent, x => x.ApplyCompletely<Addition>(y => y.MoveAndCombineStep()));
                    return rewritten;
                }
            }

            // Otherwise both bases are rewritten as powers of a common base, for example 4 and 8
            // as 2^2 and 2^3. The product is then merged as 2^(2a+3b).
            Exponentiation newLeftBase = leftAsPow.Base.WriteAsExponentiationForLogCalc(null);
            if (newLeftBase.Error)
            {
                return Node.MakeError(new Explanation("Could not complete FactorBaseEvaluateExponent on {0}", this));
            }

            Exponentiation newRightBase = rightAsPow.Base.WriteAsExponentiationForLogCalc(null);
            if (newRightBase.Error)
            {
                return Node.MakeError(new Explanation("Could not complete FactorBaseEvaluateExponent on {0}", this));
            }

            if (!newLeftBase.Base.Equals(newRightBase.Base))
            {
                return Node.MakeError(new Explanation("Could not complete FactorBaseEvaluateExponent on {0}", this));
            }

            Exponentiation newLeft = ((Exponentiation)leftAsPow.Apply(leftAsPow.Base, x => newLeftBase)).AssociateRightFromExponentiation();
            newLeft = (Exponentiation)newLeft.Apply(newLeft.Exponent, x => x.Simplify());
            Exponentiation newRight = ((Exponentiation)rightAsPow.Apply(rightAsPow.Base, x => newRightBase)).AssociateRightFromExponentiation();
            newRight = (Exponentiation)newRight.Apply(newRight.Exponent, x => x.Simplify());
            rewritten = rewritten.Apply(LeftChild, x => newLeft);
            rewritten = rewritten.Apply(RightChild, x => newRight);
            rewritten = ((Multiplication)rewritten).FactorBaseLeft();
            if (!((Addition)((Exponentiation)rewritten).Exponent).MoveAndCombineStep().Error)
            {
                rewritten = rewritten.Apply(((Exponentiation)rewritten).Exponent, x => x.ApplyCompletely<Addition>(y => y.Simplify()));
                rewritten = rewritten.SkipIntermediateSteps(this, new Explanation("Multiply {0} by {1} to get {2}.", LeftChild, RightChild, rewritten), DifficultyMap.MultiplyTerms);
                return rewritten;
            }

            return Node.MakeError(new Explanation("Could not complete FactorBaseEvaluateExponent on {0}", this));
        }

        internal Node TrigProductToTrigRatio(SimplifyOptions so = null)
        {
            if (so == null)
            {
                so = new SimplifyOptions();
            }

            Exponentiation leftExponent = null;
            Trig leftTrig = LeftChild as Trig;
            if (leftTrig == null)
            {
                leftExponent = LeftChild as Exponentiation;
                if (leftExponent != null)
                {
                    var lef = leftExponent.Exponent as RationalNumber;
                    // Only positive integer powers of trig functions take part, for example
                    // sin(x)^2. Negative or fractional powers are skipped.
                    if (lef != null && lef.IsInteger() && lef.IsPositive())
                    {
                        leftTrig = leftExponent.Base as Trig;
                    }
                }
            }

            if (leftTrig == null)
            {
                return Node.MakeError(new Explanation("Cannot convert {0} to trig."));
            }

            Exponentiation rightExponent = null;
            Trig rightTrig = RightChild as Trig;
            if (rightTrig == null)
            {
                rightExponent = RightChild as Exponentiation;
                if (rightExponent != null)
                {
                    var rrg = rightExponent.Exponent as RationalNumber;
                    if (rrg != null && rrg.IsInteger() && rrg.IsPositive())
                    {
                        rightTrig = rightExponent.Base as Trig;
                    }
                }
            }

            if (rightTrig == null)
            {
                return Node.MakeError(new Explanation("Cannot convert {0} to trig."));
            }

            // Both trig functions must have identical arguments.
            if (!Node.IsIdentity(leftTrig.Arg, rightTrig.Arg))
            {
                return Node.MakeError(new Explanation("Cannot convert {0} to trig."));
            }

            // Only pairs that cancel to a simpler ratio are rewritten, for example sin·sec or
            // cos·tan. Either order is accepted.
            if (!ShouldApplyTrigProductToTrig(leftTrig, rightTrig) && !ShouldApplyTrigProductToTrig(rightTrig, leftTrig))
            {
                return Node.MakeError(new Explanation("Cannot convert {0} to trig."));
            }

            // shoulde construct the sin(x)/cos(x) forms of the trig functions one by one...
            var rewritten = Apply(leftTrig, x => x.AsSinAndCos());
            rewritten = rewritten.Apply(rightTrig, x => x.AsSinAndCos());

            if (leftExponent != null)
            {
                leftExponent = (Exponentiation)((Multiplication)rewritten).LeftChild;
                if (leftExponent.Base is Fraction)
                {
                    rewritten = rewritten.Apply(leftExponent, x => x.DistributeRight());
                }
            }

            if (rightExponent != null)
            {
                rightExponent = (Exponentiation)((Multiplication)rewritten).RightChild;
                if (rightExponent.Base is Fraction)
                {
                    rewritten = rewritten.Apply(rightExponent, x => x.DistributeRight());
                }
            }

            return ((Multiplication)rewritten).Evaluate();
        }

        internal bool ShouldApplyTrigProductToTrig(Trig trigOne, Trig trigTwo)
        {
            if (trigOne is Sin)
            {
                if (trigTwo is Sec || trigTwo is Csc || trigTwo is Cot)
                {
                    return true;
                }
            }
            else if (trigOne is Cos)
            {
                if (trigTwo is Tan || trigTwo is Sec || trigTwo is Csc)
                {
                    return true;
                }
            }
            else if (trigOne is Tan)
            {
                if (trigTwo is Csc || trigTwo is Cot)
                {
                    return true;
                }
            }
            else if (trigOne is Sec)
            {
                if (trigTwo is Cot)
                {
                    return true;
                }
            }

            return false;
        }

        internal Node TransformSecCosToOne()
        {
            return Transform(
                SecCos,
                SecCosInt,
                RationalNumber.One,
                null,
                DifficultyMap.Trig).MakeMoreDetail(this, new Explanation("Rewrite in terms of sines and cosines, then cancel the common factors."));
        }

        internal Node TransformCscSinToOne()
        {
            return Transform(
                CscSin,
                CscSinInt,
                RationalNumber.One,
                null,
                DifficultyMap.Trig).MakeMoreDetail(this, new Explanation("Rewrite in terms of sines and cosines, then cancel the common factors."));
        }

        internal Node TransformCotTanToOne()
        {
            return Transform(
                CotTan,
                CotTanInt,
                RationalNumber.One,
                null,
                DifficultyMap.Trig).MakeMoreDetail(this, new Explanation("Rewrite in terms of sines and cosines, then cancel the common factors."));
        }

        internal Node TransformTanCosToSin()
        {
            return Transform(
                TanCos,
                TanCosInt,
                Sinx,
                null,
                DifficultyMap.Trig).MakeMoreDetail(this, new Explanation("Rewrite in terms of sines and cosines, then cancel the common factors."));
        }

        internal Node TransformCotSinToCos()
        {
            return Transform(
                CotSin,
                CotSinInt,
                Cosx,
                null,
                DifficultyMap.Trig).MakeMoreDetail(this, new Explanation("Rewrite in terms of sines and cosines, then cancel the common factors."));
        }

        internal Node TransformTanCscToOneOverCos()
        {
            return Transform(
                TanCsc,
                TanCscInt,
                OneOverCos,
                null,
                DifficultyMap.Trig).MakeMoreDetail(this, new Explanation("Rewrite in terms of sines and cosines, then cancel the common factors."));
        }

        internal Node TransformCotSecToOneOverSin()
        {
            return Transform(
                CotSec,
                CotSecInt,
                OneOverSin,
                null,
                DifficultyMap.Trig).MakeMoreDetail(this, new Explanation("Rewrite in terms of sines and cosines, then cancel the common factors."));
        }

        internal Node TransfromTwoSinCosToSinTwo()
        {
            return Transform(
                TwoSinCos,
                SinTwo,
                new Explanation("Apply the sine double-angle identity."),
                null,
                DifficultyMap.Trig);
        }

        internal Node TransfromHalfCscSecToCscTwo()
        {
            return Transform(
                HalfCscSec,
                CscTwo,
                new Explanation("Combine to csc(2x)."),
                null,
                DifficultyMap.Trig);
        }

        internal bool IsScientificNotation()
        {
            // Scientific notation here means a number times 10 raised to an integer. The
            // coefficient range is not checked here.
            return LeftChild is RationalNumber && RightChild is Exponentiation && ((Exponentiation)RightChild).Base.Equals(new RationalNumber(10)) && ((Exponentiation)RightChild).Exponent is RationalNumber && ((RationalNumber)((Exponentiation)RightChild).Exponent).IsInteger();
        }

        internal Multiplication NormalizeScientificNotation()
        {
            if (!IsScientificNotation())
            {
                return MakeError(new Explanation("Not in scientific notation."));
            }

            decimal coefficient = ((RationalNumber)LeftChild).Value;
            decimal tmpCoefficient = Math.Abs(coefficient);
            decimal exponent = ((RationalNumber)((Exponentiation)RightChild).Exponent).Value;

            // An already normalised coefficient (1 ≤ |c| < 10) is kept. A zero coefficient is also
            // kept, since no power of 10 could normalise it and the loops would not end.
            if (tmpCoefficient >= 1 && tmpCoefficient < 10)
            {
                return this;
            }

            if (coefficient == decimal.Zero)
            {
                return this;
            }

            // The coefficient is shifted into range and the exponent adjusted: 25×10^3 =>
            // 2.5×10^4, and 0.03×10^2 => 3×10^0.
            while (tmpCoefficient < decimal.One)
            {
                coefficient *= 10;
                tmpCoefficient = Math.Abs(coefficient);
                exponent--;
            }

            while (tmpCoefficient >= 10)
            {
                coefficient /= 10;
                tmpCoefficient = Math.Abs(coefficient);
                exponent++;
            }

            var newNode = new Multiplication(new RationalNumber(coefficient), new Exponentiation(new RationalNumber(10), new RationalNumber(exponent), false, false), true, true, false, false, null);
            return (Multiplication)newNode.SkipIntermediateSteps(this, new Explanation("Write {0} in proper scientific notation.", this), DifficultyMap.Unknown);
        }

        internal RationalNumber TryExpandScientificNotation()
        {
            if (!IsScientificNotation())
            {
                return RationalNumber.MakeError(new Explanation("Not in scientific notation."));
            }

            decimal coefficient = ((RationalNumber)LeftChild).Value;
            decimal exponent = ((RationalNumber)((Exponentiation)RightChild).Exponent).Value;

            // Only exponents up to magnitude 2 are expanded to a plain number: 3.4×10^2 => 340.
            // Larger ones stay in scientific notation.
            if (Math.Abs(exponent) > 2)
            {
                return RationalNumber.MakeError(new Explanation("Exponent larger than threshold for expansion."));
            }

            while (exponent > decimal.Zero)
            {
                coefficient *= 10;
                exponent--;
            }

            while (exponent < decimal.Zero)
            {
                coefficient /= 10;
                exponent++;
            }

            var ans = new RationalNumber(coefficient);
            return (RationalNumber)ans.SkipIntermediateSteps(this, new Explanation("Convert {0} from scientific notation.", this), DifficultyMap.Unknown);
        }

        /// <summary>
        /// Multiplies two numbers together in scientific notation.
        /// </summary>
        /// <returns>The multiplication or error.</returns>
        internal Multiplication MultiplyScientificNotation()
        {
            var leftMult = LeftChild as Multiplication;
            var leftNumber = LeftChild as RationalNumber;
            var rightMult = RightChild as Multiplication;
            var rightNumber = RightChild as RationalNumber;

            var lIsSci = leftMult != null && leftMult.IsScientificNotation();
            var rIsSci = rightMult != null && rightMult.IsScientificNotation();
            if (!lIsSci && !rIsSci)
            {
                return MakeError("Neither left child nor right child is in scientific notation.");
            }

            // A side that is not in scientific notation must be a plain number. It is converted
            // first, when that conversion is considered worthwhile.
            if ((!lIsSci && leftNumber == null) || (!rIsSci && rightNumber == null))
            {
                return MakeError("Each child must be either in scientific notation or a rational number.");
            }

            Multiplication thisNode = this;
            if (!lIsSci)
            {
                thisNode = (Multiplication)thisNode.Apply((RationalNumber)thisNode.LeftChild, x => x.ConvertToScientificNotationIfDesirable());
                leftMult = thisNode.LeftChild as Multiplication;
                leftNumber = thisNode.LeftChild as RationalNumber;
                lIsSci = leftMult != null && leftMult.IsScientificNotation();
            }

            if (!rIsSci)
            {
                thisNode = (Multiplication)thisNode.Apply((RationalNumber)thisNode.RightChild, x => x.ConvertToScientificNotationIfDesirable());
                rightMult = thisNode.RightChild as Multiplication;
                rightNumber = thisNode.RightChild as RationalNumber;
                rIsSci = rightMult != null && rightMult.IsScientificNotation();
            }

            var leftCo = new RationalNumber(lIsSci ? ((RationalNumber)leftMult.LeftChild).Value : leftNumber.Value);
            var rightCo = new RationalNumber(rIsSci ? ((RationalNumber)rightMult.LeftChild).Value : rightNumber.Value);

            // With only one side in scientific notation there is only one power of 10. With both
            // sides the two powers are multiplied, and that product is evaluated below.
            Node pto;
            if (!lIsSci)
            {
                pto = new Exponentiation(new RationalNumber(10), new RationalNumber(((RationalNumber)((Exponentiation)rightMult.RightChild).Exponent).Value));
            }
            else if (!rIsSci)
            {
                pto = new Exponentiation(new RationalNumber(10), new RationalNumber(((RationalNumber)((Exponentiation)leftMult.RightChild).Exponent).Value));
            }
            else
            {
                pto = new Multiplication(new Exponentiation(new RationalNumber(10), new RationalNumber(((RationalNumber)((Exponentiation)leftMult.RightChild).Exponent).Value)), new Exponentiation(new RationalNumber(10), new RationalNumber(((RationalNumber)((Exponentiation)rightMult.RightChild).Exponent).Value)));
            }

            // The coefficients and the powers of 10 are grouped, (a·b)(10^m·10^n), and each group
            // is evaluated.
            Multiplication rearranged = new Multiplication(new Multiplication(leftCo, rightCo, true), pto, true, true, true, true, null);
            rearranged = (Multiplication)rearranged.SkipIntermediateSteps(thisNode, new Explanation("Group coefficients together and exponents together to multiply numbers in scientific notation."), DifficultyMap.Unknown);
            rearranged = (Multiplication)rearranged.Apply((Multiplication)rearranged.LeftChild, x => x.Evaluate());
            if (rearranged.RightChild is Multiplication)
            {
                rearranged = (Multiplication)rearranged.Apply((Multiplication)rearranged.RightChild, x => x.Evaluate());
            }

            return rearranged;
        }

        internal override Solver.Solver2.Interval GetMaxRange(Variable wrt)
        {
            Solver.Solver2.Interval rl = LeftChild.GetMaxRange(wrt);

            Solver.Solver2.Interval rr = RightChild.GetMaxRange(wrt);
            // Without a range for either factor no bound is given, and null is returned.
            if (rl != null && rr != null)
            {
                return rl.Multiply(rr);
            }

            return null;
        }
    }
}
