/*
 * Represents a derivative d/dx[Arg] inside an expression tree and rewrites it one rule at a time
 * into simpler nodes, recording an explanation for each rewrite. Each rule method inspects Arg and
 * returns either a rewritten node, usually linked back to this node through SkipIntermediateSteps
 * or MakeMoreDetail with readable text, or an error node whose Error flag is set.
 * DifferentiationStep tries the rules in a fixed order and returns the first success. Results that
 * still contain Differentiation nodes, as the sum, product, quotient and chain rules produce, are
 * finished by later calls. The class also renders itself in Leibniz or prime notation for plain
 * text, AsciiMath, LaTeX, MathML and the solver format.
 */
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Equality = Solver.Solver2.Operators.BinaryOperators.Equality;

namespace Solver2._0.Operators.UnaryOperators
{
    /// <summary>
    /// Fields are readonly, so the rules build new nodes instead of changing this one. Derivatives
    /// of subexpressions are new Differentiation objects that carry the same WithRespectTo and
    /// FunctionOfWithRespectTo.
    /// </summary>
    class Differentiation : UnaryOperation
    {
        /// <summary>
        /// The expression being differentiated; the same node is also handed to the UnaryOperation
        /// base constructor.
        /// </summary>
        internal readonly Node Arg;
        /// <summary>
        /// The variable of differentiation, the x in d/dx.
        /// </summary>
        internal readonly Variable WithRespectTo;
        /// <summary>
        /// A variable treated as depending on WithRespectTo, such as y in dy/dx; the constructor
        /// defaults it to WithRespectTo. The constancy tests in the rules count a subexpression as
        /// non-constant if it contains either variable, and RewriteInPrimeNotationStep fires only
        /// when Arg is exactly this variable.
        /// </summary>
        internal readonly Variable FunctionOfWithRespectTo;

        /// <summary>
        /// True renders d/dx[...] and false renders prime notation such as y'; besides the string
        /// methods, only SetLeibnizNotation reads it.
        /// </summary>
        internal readonly Boolean LeibnizNotation;

        /// <summary>
        /// Keeps both variables but passes true for the notation instead of copying the flag, so a
        /// copy made here renders in Leibniz form.
        /// </summary>
        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new Differentiation(newArg, WithRespectTo, FunctionOfWithRespectTo, true);
        }

        #region Constructors
        /// <summary>
        /// When functionOfWithRespectTo is null it falls back to withRespectTo, so the dependent
        /// variable is set whenever withRespectTo is; stepParent and explanation go to the base
        /// constructor.
        /// </summary>
        internal Differentiation(Node arg, Variable withRespectTo, Variable functionOfWithRespectTo = null, Boolean leibnizNotation = true, Node stepParent = null, 
            Solver.Solver2.Explanations.Explanation explanation = null) : base(arg, stepParent, explanation)
        {
            Arg = arg;
            WithRespectTo = withRespectTo;
            if (null == functionOfWithRespectTo)
            {
                functionOfWithRespectTo = withRespectTo;
            }
            FunctionOfWithRespectTo = functionOfWithRespectTo;

            LeibnizNotation = leibnizNotation;
        }

        /// <summary>
        /// Combines the base hash with both variables and the notation flag.
        /// </summary>
        public override int GetHashCode()
        {
            return MakeHash(base.GetHashCode(), WithRespectTo, FunctionOfWithRespectTo, LeibnizNotation);
        }

        /// <summary>
        /// The as-cast yields null for null or for any other node type, and that case returns false
        /// before any field is touched.
        /// </summary>
        public override bool Equals(Object obj)
        {
            Differentiation other = obj as Differentiation;
            return (null != other && other.Arg.Equals(Arg) && other.WithRespectTo.Equals(WithRespectTo) && other.FunctionOfWithRespectTo.Equals(FunctionOfWithRespectTo));
        }

        /// <summary>
        /// Delegates to MatchArgAndParts, passing a selector that reads WithRespectTo from the
        /// candidate after casting it to Differentiation.
        /// </summary>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            return MatchArgAndParts(source, mo, x => ((Differentiation)x).WithRespectTo);
        }

        /// <summary>
        /// Copies every field and passes this node as the step parent together with its current
        /// Explanation.
        /// </summary>
        internal override Node Clone()
        {
            return new Differentiation(Arg, WithRespectTo, FunctionOfWithRespectTo, LeibnizNotation, this, Explanation);
        }

        /// <summary>
        /// Asking for the flag the node already has returns an error node; this is what stops
        /// RewriteInPrimeNotationStep from firing again on a node that is already in prime
        /// notation.
        /// </summary>
        internal Differentiation SetLeibnizNotation(Boolean leibnizNotation)
        {
            if (LeibnizNotation == leibnizNotation)
            {
                return MakeError(new Solver.Solver2.Explanations.Explanation("LeibnizNotation is already {0}.", leibnizNotation));
            }
            var diff = new Differentiation(Arg, WithRespectTo, FunctionOfWithRespectTo, leibnizNotation);
            // The rewritten node is attached to this one as a step with a "Rewrite ... as ..."
            // explanation and a null difficulty.
            diff = (Differentiation)diff.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Rewrite {0} as {1}.", this, diff), null);
            return diff;
        }

        /// <summary>
        /// Error result typed as Differentiation: its argument and variable are placeholders, and
        /// only the Error flag and Explanation carry meaning, which is what DifferentiationStep
        /// tests after each rule.
        /// </summary>
        internal static Differentiation MakeError(Solver.Solver2.Explanations.Explanation expl)
        {
            return new Differentiation(new Variable("error"), new Variable("error"))
            {
                Explanation = expl,
                Error = true
            };
        } 
        #endregion

        #region Rules
        /// <summary>
        /// Two cases count as constant, and both give zero. In the first, no node inside Arg equals
        /// either variable: with the default FunctionOfWithRespectTo, d/dx[3y] yields 0. In the
        /// second, Arg is a definite integral over the same variable.
        /// </summary>
        internal RationalNumber ConstantRuleStep()
        {
            if (!Arg.Any<Node>(x => (x.Equals(WithRespectTo) || x.Equals(FunctionOfWithRespectTo))))
            {
                RationalNumber result = RationalNumber.Zero;
                result = (RationalNumber)result.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Since {0} is constant with respect to {1}, the derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, result),
                    DifficultyMap.DifferentiationConstantRule);
                return result;
            }
            
            // A definite integral over WithRespectTo is treated as a number even though the letter
            // appears inside it, so d/dx[∫ from 0 to 1 of x dx] is 0. DifferentiationStep runs
            // FTCStep first, so an integral whose upper limit is x reaches the fundamental theorem
            // rather than this branch.
            Integration integral = Arg as Integration;
            if (null != integral && integral.IsDefinite && integral.WithRespectTo.Equals(WithRespectTo))
            {
                RationalNumber result = RationalNumber.Zero;
                result = (RationalNumber)result.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Once {0} has been evaluated, it will be constant with respect to {1}, so the derivative of {0} with respect to {1} is {2}.",
                    Arg, WithRespectTo, result), DifficultyMap.DifferentiationConstantRule);
                return result;
            }

            // Error when neither test proves Arg constant; the caller moves on to the next rule.
            return RationalNumber.MakeError(new Solver.Solver2.Explanations.Explanation("As a function, {0} is not constant with respect to {1}.", Arg, WithRespectTo));
        }

        /// <summary>
        /// Power rule n·x^(n-1). The base must be exactly WithRespectTo, so x^2 qualifies but
        /// (2x)^2 does not and is left to ChainRuleStep. The exponent must be constant, nonzero and
        /// not the imaginary unit.
        /// </summary>
        internal Node PowerRuleStep()
        {
            Exponentiation argAsExp = Arg.ToExponentiation();
            if (!argAsExp.Base.Equals(WithRespectTo) || !argAsExp.Exponent.IsConstantWRTAndNotIAndNotZero(WithRespectTo, FunctionOfWithRespectTo))
            {
                return RationalNumber.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply the power rule to {0}.", Arg));
            }

            // Builds n + (-1) and folds it when n is a number: for x^3 this gives 2, while a
            // symbolic exponent a stays as a + -1.
            Node newExponent = new Addition(argAsExp.Exponent, RationalNumber.NegativeOne, true);
            if (((Addition)newExponent).LeftChild is RationalNumber) newExponent = ((Addition)newExponent).EvaluateRationals();
            Node newBase = new Exponentiation(argAsExp.Base, newExponent);
            // Trims degenerate exponents. x^3 gives 3·x^2. For x^2, ApplyRightIdentity drops the
            // exponent 1, giving 2·x. An original exponent of 1 produces x^0, which
            // ApplyZeroInExponent simplifies, and ApplyLeftIdentity then removes the leading
            // factor 1.
            if (newExponent.Equals(RationalNumber.Zero)) newBase = ((Exponentiation)newBase).ApplyZeroInExponent();
            if (newExponent.Equals(RationalNumber.One)) newBase = ((Exponentiation)newBase).ApplyRightIdentity();

            Node finalAns = new Multiplication(argAsExp.Exponent, newBase, true);
            if (argAsExp.Exponent.Equals(RationalNumber.One)) finalAns = ((Multiplication)finalAns).ApplyLeftIdentity();

            // Generic template d/dx[x^n] = n·x^(n-1), built only for the explanation; the Equality
            // shows which value n takes here.
            Variable n = new Variable("n");
            var left = new Differentiation(new Exponentiation(WithRespectTo, n), WithRespectTo);
            var right = new Multiplication(n, new Exponentiation(WithRespectTo, new Addition(n, RationalNumber.NegativeOne, true)), true);
            finalAns = finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation(
                    "Differentiate using the Power Rule which states that {0} is {1} where {2}.", left, right,
                    new Equality(n, argAsExp.Exponent)), DifficultyMap.DifferentiationPowerRule);
            // DerivationMethod names the rule in general form, apart from the step explanation.
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using the Power Rule, {0}.",new Equality(left, right));
            return finalAns;
        }

        /// <summary>
        /// Moves factors that contain neither variable in front of the derivative: d/dx[3·x^2]
        /// becomes 3·d/dx[x^2], with the inner derivative left for later steps.
        /// </summary>
        internal Multiplication ConstantMultipleRuleStep()
        {
            Multiplication newArg = null;

            Fraction argFraction = Arg as Fraction;
            if (null != argFraction)
            {
                // For a fraction, the constant factors of the numerator and of the denominator are
                // gathered separately; with (3·x)/2 they are 3 and 2.
                Node numConstantList = Multiplication.MakeProduct(argFraction.Numerator.EnumerateOver<Multiplication>().Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo) || y.Equals(FunctionOfWithRespectTo))).ToList());
                Node denomConstantList = Multiplication.MakeProduct(argFraction.Denominator.EnumerateOver<Multiplication>().Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo) || y.Equals(FunctionOfWithRespectTo))).ToList());
                // A product equal to 1 counts as no constant factor. If both sides come out as 1,
                // newArg stays null and the check below makes the rule fail.
                if (!numConstantList.Equals(RationalNumber.One) || !denomConstantList.Equals(RationalNumber.One))
                {
                    // Factors each constant out of its own side, then separates the fractions into
                    // a product whose left child is the constant part.
                    newArg = ((Fraction)argFraction.Apply(argFraction.Numerator, x => x.FactorOut(numConstantList)).Apply(argFraction.Denominator, x => x.FactorOut(denomConstantList))).SeparateFractions(true);
                }
            }
            else
            {
                // For any other shape, the constant factors of Arg's product are collected; an
                // empty list means there is nothing to pull out.
                List<Node> constants = Arg.EnumerateOver<Multiplication>().Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo) || y.Equals(FunctionOfWithRespectTo))).ToList();
                if (constants.Count == 0) return Multiplication.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply the constant multiple rule to {0}.", Arg));

                newArg = Arg.FactorOut(Multiplication.MakeProduct(constants));
            }

            // Fails when nothing was factored or when the remaining factor cannot be
            // differentiated with respect to the variable.
            if(null == newArg || !newArg.RightChild.IsDifferentiable(WithRespectTo))
            {
                return Multiplication.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply the constant multiple rule to {0} since {0} is not differentiable.", Arg));
            }

            // The inner derivative keeps both variables, so dependent-variable handling carries
            // into the remaining factor.
            Multiplication ans = new Multiplication(newArg.LeftChild, new Differentiation(newArg.RightChild, WithRespectTo, FunctionOfWithRespectTo), true);

            ans.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Since {0} is constant with respect to {2}, the derivative of {1} with respect to {2} is {3}.", ans.LeftChild, Arg, WithRespectTo, ans),
                DifficultyMap.DifferentiationConstantMultipleRule);
            return ans;
        }

        /// <summary>
        /// Sum rule. A single addend means Arg is not a sum, and if any addend is not
        /// differentiable, none is split. x^2 + sin x becomes d/dx[x^2] + d/dx[sin x], and each
        /// part is differentiated by later calls.
        /// </summary>
        internal Addition SumRuleStep()
        {
            var addends = Arg.EnumerateOver<Addition>();

            if (addends.Count() == 1)
            {
                return Addition.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply the sum rule to {0}.", Arg));
            }
            if (addends.Any(x => !x.IsDifferentiable(WithRespectTo)))
            {
                return Addition.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply the sum rule to {0}, not differentiable.", Arg));
            }

            // One new Differentiation per addend, in the original order, each with the same
            // variables.
            Addition ans = (Addition)Addition.MakeFromList(addends.Select(addend => new Differentiation(addend, WithRespectTo, FunctionOfWithRespectTo)).Cast<Node>().ToList());
            ans = (Addition)ans.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("By the Sum Rule, the derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ans),
                DifficultyMap.DifferentiationSumRule);
            return ans;
        }

        /// <summary>
        /// Product rule for a binary Multiplication; both children must be differentiable, and each
        /// failure produces its own error message.
        /// </summary>
        internal Addition ProductRuleStep()
        {
            Multiplication argAsMult = Arg as Multiplication;
            if (null == argAsMult)
            {
                return Addition.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply product rule to {0}.", Arg));
            }
            if (!argAsMult.LeftChild.IsDifferentiable(WithRespectTo))
            {
                return Addition.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply product rule to {0} since {1} is not differentiable.", Arg, argAsMult.LeftChild));
            }
            if (!argAsMult.RightChild.IsDifferentiable(WithRespectTo))
            {
                return Addition.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply product rule to {0} since {1} is not differentiable.", Arg, argAsMult.RightChild));
            }

            Addition finalAns = ApplyProductRule(argAsMult);

            // After the real result is built, the same builder runs on placeholder functions f(x)
            // and g(x) to produce the textbook form shown in the explanation.
            Function f = new Function("f", WithRespectTo), g = new Function("g", WithRespectTo);
            Multiplication fg = new Multiplication(f, g, true);
            var left = new Differentiation(fg, WithRespectTo);
            var right = ApplyProductRule(fg);

            finalAns = (Addition)finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation(
                    "Differentiate using the Product Rule which states that {0} is {1} where {2} and {3}.", left, right,
                    new Equality(f, argAsMult.LeftChild), new Equality(g, argAsMult.RightChild)), DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using the Product Rule, {0}={1}.", left, right);
            return finalAns;
        }

        /// <summary>
        /// Produces f·g' + g·f' with both derivatives left unevaluated, where f is the left child
        /// and g the right. For x·sin x this gives x·d/dx[sin x] + sin x·d/dx[x].
        /// </summary>
        private Addition ApplyProductRule(Multiplication mult)
        {
            Multiplication productBeingDifferentiated = new Multiplication(mult.LeftChild, new Differentiation(mult.RightChild, WithRespectTo, FunctionOfWithRespectTo), true);
            Multiplication differentiationMultipliedOut = new Multiplication(mult.RightChild, new Differentiation(mult.LeftChild, WithRespectTo, FunctionOfWithRespectTo), true);
            return new Addition(productBeingDifferentiated, differentiationMultipliedOut, true);
        }

        /// <summary>
        /// Quotient rule for a Fraction. The children are checked for differentiability first, and
        /// the result is built from Numerator and Denominator.
        /// </summary>
        internal Fraction QuotientRuleStep()
        {
            Fraction argAsFrac = Arg as Fraction;
            if (null == argAsFrac)
            {
                return Fraction.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply quotient rule to {0}.", Arg));
            }
            if (!argAsFrac.LeftChild.IsDifferentiable(WithRespectTo))
            {
                return Fraction.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply product rule to {0} since {1} is not differentiable.", Arg, argAsFrac.LeftChild));
            }
            if (!argAsFrac.RightChild.IsDifferentiable(WithRespectTo))
            {
                return Fraction.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply product rule to {0} since {1} is not differentiable.", Arg, argAsFrac.RightChild));
            }

            Fraction finalAns = ApplyQuotientRule(argAsFrac);

            // Placeholder f(x)/g(x) is run through the same builder only to show the general rule
            // in the explanation.
            Function f = new Function("f", WithRespectTo), g = new Function("g", WithRespectTo);
            Fraction numBeingMultipliedByDenom = new Fraction(f, g);
            var left = new Differentiation(numBeingMultipliedByDenom, WithRespectTo);
            var right = ApplyQuotientRule(numBeingMultipliedByDenom);

            finalAns = (Fraction)finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation(
                    "Differentiate using the Quotient Rule which states that {0} is {1} where {2} and {3}.", left, right,
                    new Equality(f, argAsFrac.Numerator), new Equality(g, argAsFrac.Denominator)), DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using the Quotient Rule, {0}.", new Equality(left, right));
            return finalAns;
        }

        /// <summary>
        /// With f as the numerator and g as the denominator, it produces (g·f' + (-1·f)·g') / g^2.
        /// For x/(x+1) that is ((x+1)·d/dx[x] + -1·x·d/dx[x+1]) / (x+1)^2, with the derivatives
        /// left for later steps.
        /// </summary>
        internal Fraction ApplyQuotientRule(Fraction fraction)
        {
            Multiplication denomBeingMultipliedByDeriv = new Multiplication(fraction.Denominator, new Differentiation(fraction.Numerator, WithRespectTo, FunctionOfWithRespectTo), true);
            Multiplication numBeingMultipliedByDerivOfDenom = new Multiplication(fraction.Numerator, new Differentiation(fraction.Denominator, WithRespectTo, FunctionOfWithRespectTo), true);
            // Prefixing -1 turns the subtraction into an addition of a negated term;
            // AssociateFullyLeft regroups the three-factor product to the left.
            numBeingMultipliedByDerivOfDenom = new Multiplication(RationalNumber.NegativeOne, numBeingMultipliedByDerivOfDenom, true).AssociateFullyLeft();
            Exponentiation denomSquared = new Exponentiation(fraction.Denominator, (Node)2);
            return new Fraction(new Addition(denomBeingMultipliedByDeriv, numBeingMultipliedByDerivOfDenom, true), denomSquared);
        }

        /// <summary>
        /// Handles only a trig function applied directly to WithRespectTo. sin(2x) fails here and
        /// is left to ChainRuleStep, which DifferentiationStep tries later.
        /// </summary>
        internal Node TrigRuleStep()
        {
            Trig argAsTrig = Arg as Trig;
            if (null == argAsTrig || !argAsTrig.Arg.Equals(WithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply trig rule to {0}.", Arg));
            }

            Node finalAns;
            // sin maps to cos, cos to -sin, tan to sec^2, csc to -csc·cot and sec to sec·tan. Any
            // other Trig type reaches the final branch and becomes -csc^2.
            if (argAsTrig is Sin)
            {
                finalAns = new Cos(WithRespectTo, true);
            }
            else if (argAsTrig is Cos)
            {
                finalAns = new Multiplication((Node)(-1), new Sin(WithRespectTo, true), true).SetImpliedNegativeOne(true);
            }
            else if (argAsTrig is Tan)
            {
                finalAns = new Exponentiation(new Sec(WithRespectTo, true), (Node)2);
            }
            else if (argAsTrig is Csc)
            {
                finalAns = new Multiplication(new Multiplication((Node)(-1), new Csc(WithRespectTo, true), true).SetImpliedNegativeOne(true), new Cot(WithRespectTo, true), true);
            }
            else if (argAsTrig is Sec)
            {
                finalAns = new Multiplication(new Sec(WithRespectTo, true), new Tan(WithRespectTo, true), true);
            }
            else
            {
                finalAns = new Multiplication((Node)(-1), new Exponentiation(new Csc(WithRespectTo, true), (Node)2), true).SetImpliedNegativeOne(true);
            }

            finalAns = finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("The derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, finalAns),
                DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using trigonometric identities.");
            return finalAns;
        }

        /// <summary>
        /// Same shape as TrigRuleStep for hyperbolic functions of exactly WithRespectTo; anything
        /// else falls through to the chain rule.
        /// </summary>
        internal Node HyperbolicTrigRuleStep()
        {
            HyperbolicTrig argAsTrig = Arg as HyperbolicTrig;
            if (null == argAsTrig || !argAsTrig.Arg.Equals(WithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply trig rule to {0}.", Arg));
            }

            Node finalAns;
            // sinh maps to cosh and cosh to sinh, with no sign change, unlike cos. tanh maps to
            // sech^2, csch to -csch·coth and sech to -sech·tanh, and any other type gets -csch^2.
            if (argAsTrig is Sinh)
            {
                finalAns = new Cosh(WithRespectTo);
            }
            else if (argAsTrig is Cosh)
            {
                finalAns = new Sinh(WithRespectTo);
            }
            else if (argAsTrig is Tanh)
            {
                finalAns = new Exponentiation(new Sech(WithRespectTo), (Node)2);
            }
            else if (argAsTrig is Csch)
            {
                finalAns = new Multiplication(new Multiplication((Node)(-1), new Csch(WithRespectTo), true).SetImpliedNegativeOne(true), new Coth(WithRespectTo), true);
            }
            else if (argAsTrig is Sech)
            {
                finalAns = new Multiplication(new Multiplication((Node)(-1), new Sech(WithRespectTo), true).SetImpliedNegativeOne(true), new Tanh(WithRespectTo), true);
            }
            else
            {
                finalAns = new Multiplication((Node)(-1), new Exponentiation(new Csch(WithRespectTo), (Node)2), true).SetImpliedNegativeOne(true);
            }

            finalAns = finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("The derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, finalAns),
                DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using trigonometric identities.");
            return finalAns;
        }

        /// <summary>
        /// Inverse trig functions of exactly WithRespectTo. A magnitude is chosen first and the
        /// sign is applied afterwards.
        /// </summary>
        internal Node InverseTrigRuleStep()
        {
            InverseTrig argAsTrig = Arg as InverseTrig;
            if (null == argAsTrig || !argAsTrig.Arg.Equals(WithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply inverse trig rule to {0}.", Arg));
            }

            Node finalAns;
            // Pairs share one magnitude: 1/√(1-x^2) for arcsin and arccos, 1/(1+x^2) for arctan
            // and arccot, and 1/(x·√(x^2-1)) for every other inverse trig type.
            if (argAsTrig is Arcsin || argAsTrig is Arccos)
            {
                finalAns = new Fraction(RationalNumber.One, new Radical(RationalNumber.Two, new Addition(RationalNumber.One, new Exponentiation(WithRespectTo, RationalNumber.Two).Negate(), true), new Nullable<Boolean>(), null));
            }
            else if (argAsTrig is Arctan || argAsTrig is Arccot)
            {
                finalAns = new Fraction(RationalNumber.One, new Addition(RationalNumber.One, new Exponentiation(WithRespectTo, RationalNumber.Two), true));
            }
            else
            {
                finalAns = new Fraction(RationalNumber.One, new Multiplication(WithRespectTo, new Radical(RationalNumber.Two, new Addition(new Exponentiation(WithRespectTo, RationalNumber.Two), RationalNumber.NegativeOne, true), new Nullable<Boolean>(), null), true));
            }
            // The co-functions arccos, arccot and arccsc get the negated form, while arcsec keeps
            // the positive form from the last branch.
            if (argAsTrig is Arccos || argAsTrig is Arccot || argAsTrig is Arccsc)
            {
                finalAns = finalAns.Negate();
            }
            finalAns = finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("The derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, finalAns),
                DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using trigonometric identities.");
            return finalAns;
        }

        /// <summary>
        /// Chain rule. It picks an inner expression u = g(x) from the shape of Arg, then writes
        /// d/dx[f(g(x))] as d/du[f(u)]·d/dx[g(x)].
        /// </summary>
        internal Node ChainRuleStep()
        {
            SubstitutionVariable subVar = null;

            Exponentiation argAsExp = Arg as Exponentiation;
            if (null != argAsExp)
            {
                // If the exponent does not contain the variable, the base becomes u: (x^2+1)^3
                // gets u = x^2+1.
                if (!argAsExp.Exponent.Any<Node>(x => x.Equals(WithRespectTo)) && argAsExp.Exponent.IsConstantWRTAndNotIAndNotZero(WithRespectTo, FunctionOfWithRespectTo))
                {
                    subVar = SubstitutionVariable.MakeSubstitutionVariable("u", argAsExp.Base);
                }
                // If the base is a positive constant, the exponent becomes u: 2^(3x) gets u = 3x.
                // When both tests pass, this assignment wins because it runs second.
                if (!argAsExp.Base.Any<Node>(x => x.Equals(WithRespectTo)) && argAsExp.Base.IsConstantWRTAndNotIAndNotZero(WithRespectTo, FunctionOfWithRespectTo) && argAsExp.Base.IsPositive())
                {
                    subVar = SubstitutionVariable.MakeSubstitutionVariable("u", argAsExp.Exponent);
                }
            }
            // Each later type test replaces subVar when it matches, so the last matching test
            // decides u; for functions the argument becomes u.
            Trig argAsTrig = Arg as Trig;
            if (null != argAsTrig)
            {
                subVar = SubstitutionVariable.MakeSubstitutionVariable("u", argAsTrig.Arg);
            }
            InverseTrig argAsInvTrig = Arg as InverseTrig;
            if (null != argAsInvTrig)
            {
                subVar = SubstitutionVariable.MakeSubstitutionVariable("u", argAsInvTrig.Arg);
            }
            HyperbolicTrig argAsHTrig = Arg as HyperbolicTrig;
            if (null != argAsHTrig)
            {
                subVar = SubstitutionVariable.MakeSubstitutionVariable("u", argAsHTrig.Arg);
            }
            Log argAsLog = Arg as Log;
            if (null != argAsLog)
            {
                subVar = SubstitutionVariable.MakeSubstitutionVariable("u", argAsLog.Argument);
            }
            var argAsAbs = Arg as Solver.Solver2.Operators.UnaryOperators.AbsoluteValue;
            if (null != argAsAbs)
            {
                subVar = SubstitutionVariable.MakeSubstitutionVariable("u", argAsAbs.Arg);
            }

            // The order of these steps matters. Substitute u into Arg, record the substitution,
            // take exactly one DifferentiationStep on the outer d/du[...] factor, then substitute
            // g(x) back. For sin(x^2), d/du[sin u]·d/dx[x^2] becomes cos u·d/dx[x^2] and then
            // cos(x^2)·d/dx[x^2]; the inner derivative stays for later steps.
            if (null != subVar)
            {
                // The outer derivative is taken with respect to u itself, while the dependent
                // variable is still carried along.
                Differentiation differentiationOfSubVar = new Differentiation(SubstitutionVariable.SubstituteIn(subVar, Arg), subVar, FunctionOfWithRespectTo);
                Differentiation derivativeSubVarGOfX = new Differentiation(subVar.SubbedFor, WithRespectTo, FunctionOfWithRespectTo);
                Multiplication productBeingDifferentiated = new Multiplication(differentiationOfSubVar, derivativeSubVarGOfX, true);
                productBeingDifferentiated = (Multiplication)productBeingDifferentiated.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("To apply the Chain Rule, set {0} as {1}.", subVar, subVar.SubbedFor), null);
                // Differentiates only the outer factor, one step, through the same rule order as
                // the top level.
                productBeingDifferentiated = (Multiplication)productBeingDifferentiated.Apply(differentiationOfSubVar, x => ((Differentiation)x).DifferentiationStep());

                Node finalAns = SubstitutionVariable.SubstituteOut(subVar, productBeingDifferentiated);

                // The placeholder functions f, f', g and g' only build the explanation
                // d/dx[f(g(x))] = f'(g(x))·g'(x).
                Function function_g_ofx = new Function("g", WithRespectTo), function_g_ofx_derivative = new Function("g'", WithRespectTo);
                Function function_f_isVar = new Function("f", function_g_ofx), function_f_isVar_derivative = new Function("f'", function_g_ofx);
                var LeftChain = new Differentiation(function_f_isVar, WithRespectTo);
                var RightChain = new Multiplication(function_f_isVar_derivative, function_g_ofx_derivative, true);

                var temporary_f_isVar = new Function("f", WithRespectTo);
                // Shows the outer function as f(x) by replacing u with WithRespectTo in the
                // substituted argument, so sin u is shown as sin x.
                var temporaryResult = differentiationOfSubVar.Arg.ApplyCompletelyWhen<Node>(x => WithRespectTo, x => x.Equals(differentiationOfSubVar.WithRespectTo));

                finalAns = finalAns.MakeMoreDetail(this, new Solver.Solver2.Explanations.Explanation("Differentiate using the chain rule, which states that {0} is {1} where {2} and {3}.",
                    LeftChain, RightChain, new Equality(temporary_f_isVar, temporaryResult), new Equality(function_g_ofx, derivativeSubVarGOfX.Arg)), DifficultyMap.Differentiation, true);

                finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using the chain rule, {0}.", new Equality(LeftChain, RightChain));
                return finalAns;
            }

            // Reached when Arg is none of the supported compositions, such as an exponentiation
            // whose base and exponent both contain the variable; LogTrickStep, tried later, covers
            // that shape.
            return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply chain rule to {0}.", Arg));
        }

        /// <summary>
        /// Exponential rule for a constant base raised to exactly WithRespectTo.
        /// </summary>
        internal Node ExponentialRuleStep()
        {
            Exponentiation argAsExponentiation = Arg as Exponentiation;
            if (null == argAsExponentiation)
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply exponential rule to {0}.", Arg));
            }
            
            // MakeRationalNumber reports Error for a base that is not a plain number, such as e or
            // a. Only bases that convert are checked for sign, so 0 and -2 are rejected, while
            // symbolic bases pass on the constant test alone.
            RationalNumber argAsNumber = argAsExponentiation.Base.MakeRationalNumber();
            if (!argAsExponentiation.Base.IsConstantWRTAndNotIAndNotZero(WithRespectTo, FunctionOfWithRespectTo) || (!argAsNumber.Error && argAsNumber.IsNonPositive()) || !argAsExponentiation.Exponent.Equals(WithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply exponential rule to {0}.", Arg));
            }

            // Builds ln(base); for base e the log is evaluated, and when that yields 1 the factor
            // is dropped. So e^x gives e^x, while 2^x gives 2^x·ln 2.
            Node lnOfBase = new Log(Constant.E, argAsExponentiation.Base, false);
            if (argAsExponentiation.Base.Equals(Constant.E))
            {
                lnOfBase = ((Log)lnOfBase).Evaluate();
            }

            Node finalAns = new Multiplication(new Exponentiation(argAsExponentiation.Base, WithRespectTo), lnOfBase, true);
            if (lnOfBase.Equals(RationalNumber.One))
            {
                finalAns = ((Multiplication)finalAns).ApplyRightIdentity();
            }

            // Template d/dx[a^x] = a^x·ln a, built only for the explanation, with a then equated
            // to the actual base.
            Variable a = new Variable("a");
            var left = new Differentiation(new Exponentiation(a, WithRespectTo), WithRespectTo);
            var right = new Multiplication(new Exponentiation(a, WithRespectTo), new Log(Constant.E, a, false), true);

            finalAns = finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("Differentiate using the Exponential Rule which states that {0} is {1} where {2}={3}.",
                left, right, a, argAsExponentiation.Base), DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using the Exponential Rule, {0}={1}.", left, right); 
            return finalAns;
        }

        /// <summary>
        /// Fundamental theorem: the arg must be a definite integral whose upper limit is exactly
        /// WithRespectTo and whose lower limit does not contain it.
        /// </summary>
        internal Node FTCStep()
        {
            Integration argAsIntegral = Arg as Integration;
            if (null == argAsIntegral || !argAsIntegral.IsDefinite || !argAsIntegral.UpperLimit.Equals(WithRespectTo) || argAsIntegral.LowerLimit.Any<Node>(x => x.Equals(WithRespectTo)))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply exponential rule to {0}.", Arg));
            }

            // Replaces the integration variable with WithRespectTo throughout the integrand:
            // d/dx[∫ from 0 to x of t^2 dt] gives x^2.
            Node applyToResult = argAsIntegral.Arg.ApplyCompletelyWhen<Node>(x => WithRespectTo, x => x.Equals(argAsIntegral.WithRespectTo));
            applyToResult = applyToResult.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("By the Fundamental Theorem of Calculus, the derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, applyToResult), 
                DifficultyMap.Differentiation);
            applyToResult.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Differentiate using the fundamental theorem of calculus.");
            return applyToResult;
        }

        /// <summary>
        /// Log rule: the base must be positive and real, and the argument exactly WithRespectTo.
        /// The result is 1/(x·ln b), and for base e the ln e factor is evaluated and dropped when
        /// it equals 1, giving 1/x.
        /// </summary>
        internal Node LogRuleStep()
        {
            Log argAsLog = Arg as Log;
            if (null == argAsLog || !argAsLog.Base.IsPositive() || !argAsLog.Base.IsReal() || !argAsLog.Argument.Equals(WithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply log rule to {0}.", Arg));
            }

            Node lnOfBase = new Log(Constant.E, argAsLog.Base, false);
            if (argAsLog.Base.Equals(Constant.E))
            {
                lnOfBase = ((Log)lnOfBase).Evaluate();
            }
            
            Node denom = new Multiplication(WithRespectTo, lnOfBase, true);
            if (lnOfBase.Equals(RationalNumber.One))
            {
                denom = ((Multiplication)denom).ApplyRightIdentity();
            }
            Fraction finalAns = new Fraction(RationalNumber.One, denom);
            finalAns = (Fraction)finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("The derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, finalAns), 
                DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Use the properties of logarithms to simplify the differentation.");
            return finalAns;
        }

        /// <summary>
        /// A log whose base is a Variable is rewritten through RewriteAsLn.
        /// </summary>
        internal Node VariableBaseLogRuleStep()
        {
            Log argAsLog = Arg as Log;
            if (null == argAsLog || !(argAsLog.Base is Variable))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply log rule to {0}.", Arg));
            }

            // The rewritten log becomes the new argument through ReplaceArg; the differentiation
            // itself is left to later steps.
            Node rewriteAsLnLog = argAsLog.RewriteAsLn();

            return ReplaceArg(rewriteAsLnLog, false);
        }

        /// <summary>
        /// |x| gives x/|x|; |2x| fails here and is handled by ChainRuleStep with u = 2x.
        /// </summary>
        internal Node AbsoluteValueStep()
        {
            var argAsAbs = Arg as Solver.Solver2.Operators.UnaryOperators.AbsoluteValue;
            if (null == argAsAbs || !argAsAbs.Arg.Equals(WithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply log rule to {0}.", Arg));
            }

            Fraction finalAns = new Fraction(argAsAbs.Arg, new Solver.Solver2.Operators.UnaryOperators.AbsoluteValue(argAsAbs.Arg));
            finalAns = (Fraction)finalAns.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("The derivative of {0} with respect to {1} is {2}.", Arg, WithRespectTo, finalAns), 
                DifficultyMap.Differentiation);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Use the properties of logarithms to simplify the differentation.");
            return finalAns;
        }

        /// <summary>
        /// Fires only when Arg is exactly the dependent variable, so a Differentiation of y with
        /// respect to x and function y is rewritten as y'. Once the node is in prime notation,
        /// SetLeibnizNotation returns an error, so this rule does not fire again.
        /// </summary>
        internal Node RewriteInPrimeNotationStep()
        {
            if (!Arg.Equals(FunctionOfWithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot rewrite {0} in prime notation."));
            }
            return SetLeibnizNotation(false);
        }

        /// <summary>
        /// Cancels a derivative against an indefinite integral over the same variable and returns
        /// the integrand; definite integrals go to FTCStep or ConstantRuleStep instead.
        /// </summary>
        internal Node IntegralStep()
        {
            Integration argAsIntegral = Arg as Integration;
            if (null == argAsIntegral || argAsIntegral.IsDefinite || !argAsIntegral.WithRespectTo.Equals(WithRespectTo))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Could not perform integral step on {0}.", this));
            }

            return argAsIntegral.Arg.SkipIntermediateSteps(this, new Solver.Solver2.Explanations.Explanation("{0} is an antiderivative of {1}, so by definition {2} is {1}.", argAsIntegral, argAsIntegral.Arg, this), null);
        }

        /// <summary>
        /// Log trick for an exponentiation whose base and exponent both contain the variable, such
        /// as x^x.
        /// </summary>
        internal Node LogTrickStep()
        {
            Exponentiation argAsExponentiation = Arg as Exponentiation;
            if (null == argAsExponentiation || !argAsExponentiation.Base.Any<Node>(x => x.Equals(WithRespectTo)) || !argAsExponentiation.Exponent.Any<Node>(x => x.Equals(WithRespectTo)))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply log trick to {0}", Arg));
            }
            
            // Rewrites Arg as an exponentiation whose exponent is the natural log of Arg. The
            // casts require exactly that shape.
            Exponentiation newArg = (Exponentiation)Arg.InsertBinOpAndInverseRight(new Log(Constant.E, Arg, false));
            // PullExponentOutOfLog moves the original exponent out of that log, turning ln(x^x)
            // into a product with ln x.
            newArg = (Exponentiation)newArg.Apply((Log)newArg.Exponent, x => x.PullExponentOutOfLog());
            if (newArg.Error)
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot apply log trick to {0}", Arg));
            }

            // The rewritten power replaces Arg inside this derivative, and it is differentiated by
            // later steps rather than here.
            Node finalAns = Apply(Arg, x => newArg);
            finalAns = finalAns.MakeMoreDetail(this, new Solver.Solver2.Explanations.Explanation("Use the properties of logarithms to simplify the differentation."), DifficultyMap.Differentiation, true);
            finalAns.DerivationMethod = new Solver.Solver2.Explanations.Explanation("Use the properties of logarithms to simplify the differentation.");
            return finalAns;
        }

        /// <summary>
        /// Rewrites every radical containing the variable as an exponentiation across this node, so
        /// the power and chain rules can recognise it; radicals without the variable are left as
        /// they are.
        /// </summary>
        internal Node ConvertFromRadicalStep()
        {
            Node newInnerArg = ApplyRecursivelyWhen<Radical>(x => x.RadicalToExponentiation(), x => x.Any<Node>(y => y.Equals(WithRespectTo)));
            // Getting this same node back counts as "nothing converted", which BasicSimplifyStep
            // reads as an error.
            if (newInnerArg == this)
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot convert from radicals."));
            }
            return newInnerArg;
        }

        /// <summary>
        /// Turns suitable fractions into products with negative powers, so the power or product
        /// rule can handle them instead of the quotient rule.
        /// </summary>
        internal Node ConvertFromFractionStep()
        {
            Fraction oldFrac = Arg as Fraction;
            if (null == oldFrac)
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Cannot convert from fraction on {0}", Arg));
            }

            Exponentiation denominatorAsExponentiation = oldFrac.Denominator as Exponentiation;

            // Proceeds in three cases: numerator 1 with the variable somewhere in the denominator,
            // a denominator that is exactly the variable, or a denominator that is the variable
            // raised to a real exponent. 3/(x+1) is therefore refused and left to
            // QuotientRuleStep.
            if ((!oldFrac.Numerator.Equals(RationalNumber.One) || !oldFrac.Denominator.Any<Node>(x => x.Equals(WithRespectTo))) && !oldFrac.Denominator.Equals(WithRespectTo) && (null == denominatorAsExponentiation || !denominatorAsExponentiation.Base.Equals(WithRespectTo) || !denominatorAsExponentiation.Exponent.IsReal()))
            {
                return Node.MakeError(new Solver.Solver2.Explanations.Explanation("Should not convert from fraction on {0}", Arg));
            }
            // Numerator 1 is rewritten directly as the denominator to the power -1, with no
            // product needed.
            if (oldFrac.Numerator.Equals(RationalNumber.One))
            {
                return Apply(oldFrac, x => ((Fraction)x).WriteAsReciprocalToNegOne());
            }

            // Otherwise the denominator is split off as a separate right factor, for example sin x
            // / x^3 into sin x times a reciprocal. That reciprocal then becomes a negative power,
            // and the product replaces Arg.
            Multiplication newArg = oldFrac.FactorDenominatorRight();
            var newDenominator = newArg.RightChild as Fraction;
            newArg = (Multiplication)newArg.Apply(newArg.RightChild, x => newDenominator.WriteAsReciprocalToNegOne());


            return Apply(Arg, x => newArg);
        }
        #endregion

        #region Step
        /// <summary>
        /// Tries each rule in order and returns the first result whose Error flag is clear; if none
        /// applies, it returns this node unchanged. Order matters. FTCStep comes before
        /// ConstantRuleStep so integrals with a variable upper limit are not zeroed. The direct
        /// trig, log and absolute-value rules come before ChainRuleStep, and
        /// ConvertFromFractionStep comes before QuotientRuleStep, so 1/x^2 takes the power form.
        /// </summary>
        internal Node DifferentiationStep()
        {
            Node step = FTCStep();
            if (!step.Error) return step;
            step = ConstantRuleStep();
            if (!step.Error) return step;
            step = PowerRuleStep();             
            if (!step.Error) return step;
            step = RewriteInPrimeNotationStep();
            if (!step.Error) return step;
            step = ConstantMultipleRuleStep();
            if (!step.Error) return step;
            step = SumRuleStep();
            if (!step.Error) return step;
            step = ProductRuleStep();
            if (!step.Error) return step;
            step = ConvertFromFractionStep();
            if (!step.Error) return step;
            step = QuotientRuleStep();
            if (!step.Error) return step;
            step = TrigRuleStep();
            if (!step.Error) return step;
            step = InverseTrigRuleStep();
            if (!step.Error) return step;
            step = HyperbolicTrigRuleStep();
            if (!step.Error) return step;
            step = ExponentialRuleStep();
            if (!step.Error) return step;
            step = LogRuleStep();
            if (!step.Error) return step;
            step = VariableBaseLogRuleStep();
            if (!step.Error) return step;
            step = AbsoluteValueStep();
            if (!step.Error) return step;
            step = ChainRuleStep();
            if (!step.Error) return step;
            step = LogTrickStep();
            if (!step.Error) return step;
            step = IntegralStep();
            if (!step.Error) return step;
            return this;
        }
        #endregion

        #region Make basic simpler

        /// <summary>
        /// Radical conversion takes priority over the inherited simplification whenever a radical
        /// containing the variable exists; only when that conversion reports an error does the base
        /// step run.
        /// </summary>
        internal override Node BasicSimplifyStep(SimplifyOptions so = null)
        {
            var converted = ConvertFromRadicalStep();
            if (!converted.Error) return converted;

            return base.BasicSimplifyStep(so);
        }
        #endregion

        #region ToString
        /// <summary>
        /// Prime notation appends an apostrophe to Arg. Leibniz notation builds d/(d·x) as Fraction
        /// and Multiplication nodes, so the fraction prints through their own ToString.
        /// </summary>
        public override String ToString()
        {
            if (!LeibnizNotation)
            {
                return Arg.ToString() + "'";
            }
            Multiplication denominator = new Multiplication(Make("d"), WithRespectTo, true);
            Fraction fraction = new Fraction(Make("d"), denominator);
            return fraction + "[" + Arg + "]";
        }

        /// <summary>
        /// Same layout as ToString, with every part rendered through ToAsciiMath.
        /// </summary>
        public override String ToAsciiMath()
        {
            if (!LeibnizNotation)
            {
                return Arg.ToAsciiMath() + "'";
            }
            Multiplication denominator = new Multiplication(Make("d"), WithRespectTo, true);
            Fraction fraction = new Fraction(Make("d"), denominator);
            return fraction.ToAsciiMath() + "[" + Arg.ToAsciiMath() + "]";
        }

        /// <summary>
        /// Always in d/dx form, whatever the LeibnizNotation flag says.
        /// </summary>
        public override String ToSeoText(Solver.Solver2.Explanations.SeoTextOptions options)
        {
            return "d/d" + WithRespectTo.ToSeoText(options) + " " + Arg.ToSeoText(options);
        }

        /// <summary>
        /// Always Leibniz form; the fraction and the argument are rendered at depth 0 whatever
        /// depth is passed in.
        /// </summary>
        internal override String ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            Multiplication denominator = new Multiplication(Make("d"), WithRespectTo, true);
            Fraction fraction = new Fraction(Make("d"), denominator);
            return fraction.ToMathML(ci, 0) + "<mrow><mo>[</mo>" + Arg.ToMathML(ci, 0) + "<mo>]</mo></mrow>";
        }

        /// <summary>
        /// The argument is wrapped in \left[ \right] so the brackets scale with tall content such
        /// as fractions.
        /// </summary>
        public override String ToLatex()
        {
            if (!LeibnizNotation)
            {
                return Arg.ToLatex() + "'";
            }
            String argLatex = Arg.ToLatex();
            argLatex = @"\left[" + argLatex + @"\right]";
            return @"\frac{d}{d" + WithRespectTo.ToLatex() + "}" + argLatex;
        }

        /// <summary>
        /// The Leibniz form writes d/d, the variable through its ToString, and then the argument in
        /// square brackets in solver format.
        /// </summary>
        public override String ToSolverFormatUndecorated()
        {
            if (!LeibnizNotation)
            {
                return Arg.ToSolverFormat() + "'";
            }
            return "d/d" + WithRespectTo + " [" + Arg.ToSolverFormat() + "]";
        }
        #endregion  
    }
}
