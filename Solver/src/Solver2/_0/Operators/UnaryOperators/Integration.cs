/*
 * Represents an integral (integrand, integration variable and optional limits) as an expression
 * node, and provides the rules a step-by-step solver applies to it. Most rule methods test the
 * integrand's shape and return an error node when it does not fit. Otherwise they return the
 * rewritten node, chained to this integral through SkipIntermediateSteps with an explanation.
 * Rules that finish an antiderivative pass it through InsertDoubleEvalOrConstantOfIntegration,
 * which either evaluates between the limits or adds a constant C. Composite steps such as
 * IntegrationStep, ChangeVariables, RationalExpressionStep and IntegrateByPartsTwiceTrick try
 * simpler rules in a fixed order. The formatting methods render the integral as plain text,
 * AsciiMath, MathML, LaTeX and solver format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2.Factors;
using Solver2.MatchDictionary;
using Solver2.Operators;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2.Parser;

namespace Solver2._0.Operators.UnaryOperators
{
    /// <summary>
    /// The integrand is the single operand passed to UnaryOperation. The variable and limits are
    /// readonly fields, so each rule builds new nodes rather than editing this one.
    /// </summary>
    internal class Integration : UnaryOperation
    {
        /// <summary>
        /// This is the same node handed to the base constructor as its argument; the rule methods
        /// read it here to test the integrand's shape.
        /// </summary>
        internal readonly Node Arg;
        internal readonly Variable WithRespectTo;
        /// <summary>
        /// When false, Equals and every formatter ignore the limits, and
        /// InsertDoubleEvalOrConstantOfIntegration adds + C instead of evaluating at the limits.
        /// </summary>
        internal readonly bool IsDefinite;
        /// <summary>
        /// Both limits default to null and act as limits only when IsDefinite is true.
        /// ChangeVariablesAxiom and TrigSubstitutionAxiom rewrite them in terms of the new
        /// variable.
        /// </summary>
        internal readonly Node LowerLimit;
        internal readonly Node UpperLimit;

        /// <summary>
        /// Keeps the variable and both limits, so rewriting the integrand does not lose the
        /// definite bounds.
        /// </summary>
        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            return new Integration(newArg, WithRespectTo, IsDefinite, LowerLimit, UpperLimit);
        }

        /// <summary>
        /// Both the integrand and the variable are a Variable named error, flagged Error and
        /// carrying the explanation. Methods typed to return Integration use this, so callers can
        /// test Error without a cast.
        /// </summary>
        internal static Integration MakeError(Explanation expl)
        {
            return new Integration(new Variable("error"), new Variable("error"))
            {
                Explanation = expl,
                Error = true
            };
        }

        /// <summary>
        /// stepParent and explanation go only to the base; the other values are stored in the
        /// readonly fields. An indefinite integral needs only the first two arguments.
        /// </summary>
        internal Integration(Node arg, Variable withRespectTo, bool isDefinite = false, Node lowerLimit = null,
            Node upperLimit = null, Node stepParent = null, Explanation explanation = null)
            : base(arg, stepParent, explanation)
        {
            Arg = arg;
            WithRespectTo = withRespectTo;
            IsDefinite = isDefinite;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }

        /// <summary>
        /// Limits are compared only for definite integrals, so two indefinite integrals with
        /// different stored limits still count as equal. Many steps compare a result with this
        /// through Equals to detect that nothing changed.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Integration integ))
                return false;
            if (base.Equals(obj)
                && WithRespectTo.Equals(integ.WithRespectTo)
                && IsDefinite.Equals(integ.IsDefinite)
                && (!IsDefinite || LowerLimit.Equals(integ.LowerLimit) && UpperLimit.Equals(integ.UpperLimit)))
                return true;
            return false;
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // The selectors for the variable and both limits let pattern matching bind those parts
            // together with the integrand.
            return MatchArgAndParts(source, mo, x => ((Integration)x).WithRespectTo, x => ((Integration)x).LowerLimit, x => ((Integration)x).UpperLimit);
        }

        /// <summary>
        /// Copies the fields into a new node and passes this integral as the step parent, together
        /// with its own explanation.
        /// </summary>
        internal override Node Clone()
        {
            return new Integration(Arg, WithRespectTo, IsDefinite, LowerLimit, UpperLimit, this, Explanation);
        }

        /// <summary>
        /// Finishes an antiderivative. A definite integral becomes ret evaluated between LowerLimit
        /// and UpperLimit through DoubleEvaluation; an indefinite one becomes ret + C, with C a
        /// substitution variable. ret's step parent, explanation and difficulty are passed on, so
        /// the wrapper stands in ret's place in the step chain.
        /// </summary>
        private Node InsertDoubleEvalOrConstantOfIntegration(Node ret)
        {
            if (IsDefinite)
            {
                return new DoubleEvaluation(ret, WithRespectTo, LowerLimit, UpperLimit)
                    .SkipIntermediateSteps(ret.StepParent, ret.Explanation, ret.Difficulty);
            }
            return new Addition(ret, SubstitutionVariable.MakeSubstitutionVariable("C"))
                .SkipIntermediateSteps(ret.StepParent, ret.Explanation, ret.Difficulty);
        }

        /// <summary>
        /// Applies ∫c dx = c·x. Example: Arg 3 gives 3·x; Arg 1 gives 1·x and then x through the
        /// left identity; Arg 0 gives 0 through the left annihilator.
        /// </summary>
        internal Node ConstantRuleStep()
        {
            // Any walks the whole integrand, so 2·y counts as constant with respect to x, but 2·x
            // does not.
            if (!Arg.Any<Node>(x => x.Equals(WithRespectTo)))
            {
                Node ret = new Multiplication(Arg, WithRespectTo, true, true);
                if (Arg.Equals(RationalNumber.One))
                {
                    ret = ((Multiplication)ret).ApplyLeftIdentity();
                }
                var explanation = new Explanation(
                    "Since {0} is constant with respect to {1}, the integral of {0} with respect to {1} is {2}.", Arg,
                    WithRespectTo, ret);
                // The explanation above was built from the value before annihilation, so the zero
                // case builds a new one from the final 0.
                if (Arg.Equals(RationalNumber.Zero))
                {
                    ret = ((Multiplication) ret).ApplyLeftAnnihilator();
                    explanation = new Explanation("The integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ret);
                }
                ret = ret.SkipIntermediateSteps(this, explanation, DifficultyMap.Integration);

                return InsertDoubleEvalOrConstantOfIntegration(ret);
            }
            return Node.MakeError(new Explanation("As a function, {0} is not constant with respect to {1}", Arg,
                WithRespectTo));
        }

        /// <summary>
        /// Applies ∫x^n dx = x^(n+1)/(n+1) to Arg viewed as a power. Example: x^2 gives newExp 3
        /// and the product (1/3)·x^3.
        /// </summary>
        internal Node PowerRuleStep()
        {
            var expA = Arg.ToExponentiation();
            // Rejects non-real exponents, bases other than the variable itself, and exponents
            // whose double approximation equals -1, because n + 1 would then be zero.
            // XToNegativeOneStep and OneOverXStep cover that case with ln|x|.
            if (!MatchDictionary.MatchDictionary.Real.Contains(expA.Exponent) || !expA.Base.Equals(WithRespectTo)
                || expA.Exponent.MakeDoubleApproximation() == -1)
                return RationalNumber.MakeError(new Explanation(
                    "Cannot apply the power rule to {0}", Arg));
            var newExp = new Addition(expA.Exponent, RationalNumber.One).Simplify();
            Node retNode = new Exponentiation(expA.Base, newExp);
            // newExp is 1 when the original exponent was 0, so x^1 is reduced to x.
            if (newExp.Equals(RationalNumber.One))
                retNode = ((Exponentiation)retNode).ApplyRightIdentity();
            Node ret = new Multiplication(newExp.GetReciprocal(), retNode);
            // newExp is -1 when the exponent was -2. The reciprocal on the left is then evaluated
            // by EvaluateRationals, so x^-2 gives -1·x^-1 instead of a fraction with -1 as its
            // denominator.
            if (newExp.Equals(RationalNumber.NegativeOne))
            {
                ret =
                    ret.Apply(((Multiplication)ret).LeftChild as Fraction,
                        x => (x).EvaluateRationals());
            }
                ret = ret.SkipIntermediateSteps(this,
                new Explanation("By the Power Rule, the integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo,
                    ret), DifficultyMap.Integration);
            var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
            // IntegrationMethod tags the technique that produced the result; this rule and
            // XToNegativeOneStep use power.
            finalNode.IntegrationMethod = "power";
            return finalNode;
        }

        /// <summary>
        /// Pulls factors that do not depend on the variable in front of the integral, so ∫3·x dx
        /// becomes 3·∫x dx. The result is a Multiplication whose right child is a new integral over
        /// the remaining factors.
        /// </summary>
        internal Multiplication ConstantMultipleRuleStep()
        {
            Multiplication ret = null;
            // For a fraction, the constant factors of the numerator and of the denominator are
            // collected separately; for 3/(5·x) the products are 3 and 5.
            if (Arg is Fraction fracArg)
            {
                var numConstant = Multiplication.MakeProduct(fracArg.Numerator.EnumerateOver<Multiplication>().Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo))).ToList());
                var denomConstant = Multiplication.MakeProduct(fracArg.Denominator.EnumerateOver<Multiplication>()
                    .Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo))).ToList());
                // If both products are 1, nothing is constant, ret stays null, and the null check
                // below returns the error.
                if (!numConstant.Equals(RationalNumber.One) || !denomConstant.Equals(RationalNumber.One))
                {
                    // Each constant is factored out of its side, then SeparateFractions splits the
                    // fraction into a product of a constant fraction and a fraction holding the
                    // variable.
                    ret = ((Fraction)fracArg.Apply(fracArg.Numerator, y => y.FactorOut(numConstant))
                    .Apply(fracArg.Denominator, y => y.FactorOut(denomConstant))).SeparateFractions(true);
                    // A side such as 3/1 collapses to 3 when ApplyRightIdentity succeeds. An error
                    // there means the denominator is not 1, and the fraction is kept.
                    if (ret.LeftChild is Fraction left)
                    {
                        var newLeft = left.ApplyRightIdentity();
                        if (!newLeft.Error)
                            ret = (Multiplication)ret.Apply(left, x => newLeft);
                    }
                    if (ret.RightChild is Fraction right)
                    {
                        var newRight = right.ApplyRightIdentity();
                        if (!newRight.Error)
                            ret = (Multiplication)ret.Apply(right, x => newRight);
                    }
                }
            }
            else
            {
                // For any other integrand, the factors of its product that do not contain the
                // variable are gathered.
                var constantList =
                    Arg.EnumerateOver<Multiplication>().Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo))).ToList();
                // No constant factor means there is nothing to pull out.
                if(constantList.Count==0)
                {
                    return Multiplication.MakeError(new Explanation(
                    "Cannot apply the constant multiple rule to {0}", Arg));
                }
                ret = Arg.FactorOut(Multiplication.MakeProduct(constantList));
            }
            if (ret == null) return Multiplication.MakeError(new Explanation(
                    "Cannot apply the constant multiple rule to {0}", Arg));
            // The left child stays outside; the right child becomes the integrand of a new
            // integral through ReplaceArg.
            Multiplication nonErrorRet =
                       new Multiplication(ret.LeftChild, (Node)ReplaceArg(ret.RightChild, false));
                nonErrorRet.SkipIntermediateSteps(this, new Explanation(
                     "Since {0} is constant with respect to {2}, the integral of {1} with respect to {2} is {3}.", nonErrorRet.LeftChild, Arg, WithRespectTo, nonErrorRet), DifficultyMap.Integration);

            return nonErrorRet;
        }

        /// <summary>
        /// Splits ∫(f + g + h) into ∫f + ∫g + ∫h, one integral per term of Arg's sum. No C is added
        /// here; each part gets its constant when it is finished. Example: ∫(x + sin x) dx becomes
        /// ∫x dx + ∫sin x dx.
        /// </summary>
        internal Addition SumRuleAxiom()
        {
            var termList = Arg.EnumerateOver<Addition>();
            // A single term means Arg is not a sum, so the rule does not apply.
            if (termList.Count() == 1)
            {
                return Addition.MakeError( new Explanation("Cannot apply the sum rule to {0}", Arg));
            }
            
            var ret  = (Addition)Addition.MakeFromList(termList.Select(x => ReplaceArg(x, false)).Cast<Node>().ToList());
            ret = (Addition)ret.SkipIntermediateSteps(this, 
           new Explanation("Since integration is linear, the integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ret), DifficultyMap.Integration);
           return ret;
        }

        /// <summary>
        /// Integrates the six basic trig functions when their argument is exactly the variable.
        /// Arguments such as 2·x are rejected, since no chain-rule factor is produced.
        /// </summary>
        internal Node TrigRuleStep()
        {
            if (!(Arg is Trig argTrig) || !argTrig.Arg.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply trig rule to {0}", Arg));
            }
            Node ret;
            // sin -> -cos
            if (argTrig is Sin)
            {
                ret = new Multiplication(RationalNumber.NegativeOne,
                    new Cos(WithRespectTo, true)).SetImpliedNegativeOne(true);
            }
            // cos -> sin
            else if (argTrig is Cos)
            {
                ret = new Sin(WithRespectTo, true);
            }
            // tan -> ln |sec x|
            else if (argTrig is Tan)
            {
                ret = new Log(Constant.E, new AbsoluteValue(new Sec(WithRespectTo, true)));
            }
            // cotan -> ln |sin x|
            else if (argTrig is Cot)
            {
                ret = new Log(Constant.E, new AbsoluteValue(new Sin(WithRespectTo, true)));
            }
            // sec -> ln |sec x + tan x|
            else if (argTrig is Sec)
            {
                ret = new Log(Constant.E,
                    new AbsoluteValue(new Addition(new Sec(WithRespectTo, true), new Tan(WithRespectTo, true))));
            }
            // csc -> ln | csc x - cot x |
            else
            {
                // The difference csc x - cot x is built as an Addition whose right term is the
                // negated cot.
                ret = new Log(Constant.E,
                    new AbsoluteValue(new Addition(new Csc(WithRespectTo, true), new Cot(WithRespectTo, true)
                        .Negate())));
            }
            ret = ret.SkipIntermediateSteps(this, new Explanation("The integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ret), DifficultyMap.Integration);
            var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
            finalNode.IntegrationMethod = "trig";
            return finalNode;
        }

        /// <summary>
        /// Matches a fraction whose denominator is sqrt(a^2 + (-1)·x^2), with a positive and the
        /// second base exactly the variable. It returns arcsin(x/a), or arcsin(x) when a is 1.
        /// Example: the denominator sqrt(3^2 + (-1)·x^2) gives arcsin(x/3). Every test below
        /// returns the same error, so only the first failing shape decides.
        /// </summary>
        internal Node ArcsinAxiom()
        {
            if (!(Arg is Fraction argFrac))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argFrac.Denominator is Radical argDenomRadical))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            // Index 2 marks a square root; other roots are rejected.
            if (!argDenomRadical.Index.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomRadical.Radicand is Addition argDenomAddition))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomAddition.LeftChild is Exponentiation argDenomSquareTerm))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!argDenomSquareTerm.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            // The formula arcsin(x/a) holds for positive a, so other bases are rejected.
            if (!(argDenomSquareTerm.Base.IsPositive()))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomAddition.RightChild is Multiplication argDenomNegXSquared))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            // The subtraction must be stored as a product with -1 on the left. A negative square
            // held in any other form does not match.
            if (!argDenomNegXSquared.LeftChild.Equals(RationalNumber.NegativeOne))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomNegXSquared.RightChild is Exponentiation argDenomXSquaredTerm))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!argDenomXSquaredTerm.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!argDenomXSquaredTerm.Base.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }

            Node arcSinArg = WithRespectTo;
            if (!argDenomSquareTerm.Base.Equals(RationalNumber.One))
            {
                arcSinArg = new Fraction(WithRespectTo, argDenomSquareTerm.Base);
            }

            Node ret = new Arcsin(arcSinArg);
            ret = ret.SkipIntermediateSteps(this, new Explanation("The integral of {0} with respect to {1} is {2}", Arg, WithRespectTo, ret), DifficultyMap.Integration);
            var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
            finalNode.IntegrationMethod = "trig";
            return finalNode;
        }
        /// <summary>
        /// Matches a fraction whose denominator is a sum of two squares with the variable as one
        /// base. Example: the denominator 2^2 + x^2 gives (1/2)·arctan(x/2). With x^2 on the left
        /// and 2^2 on the right, the 1/2 is written after the arctan instead.
        /// </summary>
        internal Node ArctanStep()
        {
            if (!(Arg is Fraction argFrac))
            {
                return Node.MakeError(new Explanation("Cannot apply arctan rule to {0}", Arg));
            }
            if (!(argFrac.Denominator is Addition argDenominator))
            {
                return Node.MakeError(new Explanation("Cannot apply arctan rule to {0}", Arg));
            }
            if (!(argDenominator.LeftChild is Exponentiation denomLeftExponent))
            {
                return Node.MakeError(new Explanation("Cannot apply arctan rule to {0}", Arg));
            }
            if (!denomLeftExponent.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arctan rule to {0}", Arg));
            }
            if (!(argDenominator.RightChild is Exponentiation denomRightExponent))
            {
                return Node.MakeError(new Explanation("Cannot apply arctan rule to {0}", Arg));
            }
            if (!denomRightExponent.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arctan rule to {0}", Arg));
            }
            // The step fails only when neither base is the variable; otherwise the other base
            // serves as the constant a.
            if (!denomRightExponent.Base.Equals(WithRespectTo) && !denomLeftExponent.Base.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply arctan rule to {0}", Arg));
            }

            // This default stays when the non-variable base is 1, as in 1^2 + x^2, giving
            // arctan(x).
            Node ret = new Arctan(WithRespectTo);

            if (!denomLeftExponent.Base.Equals(RationalNumber.One) && denomRightExponent.Base.Equals(WithRespectTo))
            {
                var leftTerm = new Fraction(RationalNumber.One, denomLeftExponent.Base);
                var rightTerm = new Arctan(new Fraction(WithRespectTo, denomLeftExponent.Base));
                ret = new Multiplication(leftTerm, rightTerm);
            }
            else if (!denomRightExponent.Base.Equals(RationalNumber.One) && denomLeftExponent.Base.Equals(WithRespectTo))
            {
                var rightTerm = new Fraction(RationalNumber.One, denomRightExponent.Base);
                ret = new Multiplication(new Arctan(new Fraction(WithRespectTo, denomRightExponent.Base)), rightTerm);
            }
            ret = ret.SkipIntermediateSteps(this,
                new Explanation("The integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ret),
                DifficultyMap.Integration);
            var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
            finalNode.IntegrationMethod = "trig";
            return finalNode;
        }

        /// <summary>
        /// Matches c/(x·sqrt(x^2 + (-1)·a^2)), with c a rational literal, and returns
        /// (c/a)·arcsec(x/a). Example: 5/(x·sqrt(x^2 + (-1)·2^2)) gives (5/2)·arcsec(x/2). With a
        /// and c both 1, the result is arcsec(x).
        /// </summary>
        internal Node ArcsecStep()
        {
            if (!(Arg is Fraction argFrac))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!(argFrac.Denominator is Multiplication argDenominator))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            // The variable must be the left factor of the denominator; the commuted order is not
            // matched.
            if (!argDenominator.LeftChild.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!(argDenominator.RightChild is Radical argRadicalPart))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }
            if (!argRadicalPart.Index.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!(argRadicalPart.Radicand is Addition argAddition))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!(argAddition.LeftChild is Exponentiation expAtLeft))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!expAtLeft.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!expAtLeft.Base.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!(argAddition.RightChild is Multiplication multAtRight))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!multAtRight.LeftChild.Equals(RationalNumber.NegativeOne))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            if (!(multAtRight.RightChild is Exponentiation expAtRight))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }
            if (!expAtRight.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }

            // A numerator other than a bare rational, such as 2·x, is rejected.
            var coefficientInNumerator = argFrac.Numerator as RationalNumber;
            if (coefficientInNumerator == null)
            {
                return Node.MakeError(new Explanation("Cannot apply arcsec rule to {0}", Arg));
            }
            Node ret = new Arcsec(WithRespectTo);
            if (!(expAtRight.Base.Equals(RationalNumber.One)))
            {
                Fraction coefficient = new Fraction(coefficientInNumerator, expAtRight.Base);
                Arcsec arcsecAfterCoefficient = new Arcsec(new Fraction(WithRespectTo, expAtRight.Base));
                ret = new Multiplication(coefficient, arcsecAfterCoefficient);
            }

            else if (!(coefficientInNumerator.Equals(RationalNumber.One)))
            {
                Arcsec arcsecAfterCoefficient = new Arcsec(new Fraction(WithRespectTo, expAtRight.Base));
                ret = new Multiplication(coefficientInNumerator, arcsecAfterCoefficient);
            }
            ret = ret.SkipIntermediateSteps(this, new Explanation("The integral of {0} with respect to {1} is {2}", Arg, WithRespectTo, ret), DifficultyMap.Integration);
            var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
            finalNode.IntegrationMethod = "trig";
            return finalNode;
        }

        /// <summary>
        /// Handles exactly 1/x and gives ln|x| with base e; the absolute value keeps the
        /// antiderivative defined for negative x. Unlike XToNegativeOneStep, it does not set
        /// IntegrationMethod.
        /// </summary>
        internal Node OneOverXStep()
        {
            if (!(Arg is Fraction argFrac) || !argFrac.Numerator.Equals(RationalNumber.One) ||
                !argFrac.Denominator.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply log rule to {0}", Arg));
            }

            Log ret = new Log(Constant.E, new AbsoluteValue(WithRespectTo));
            ret = (Log)ret.SkipIntermediateSteps(this, new Explanation("The integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ret), DifficultyMap.Integration);
            return InsertDoubleEvalOrConstantOfIntegration(ret);
        }

        /// <summary>
        /// Gives the same ln|x| for the power form x^-1, which PowerRuleStep refuses.
        /// </summary>
        internal Node XToNegativeOneStep()
        {
            if (!(Arg is Exponentiation argExp) || !argExp.Exponent.Equals(RationalNumber.NegativeOne) ||
                !argExp.Base.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply log rule to {0}", Arg));
            }

            Log ret = new Log(Constant.E, new AbsoluteValue(WithRespectTo));
            ret = (Log)ret.SkipIntermediateSteps(this, new Explanation("The integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ret), DifficultyMap.Integration);
            var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
            finalNode.IntegrationMethod = "power";
            return finalNode;
        }

        /// <summary>
        /// Rewrites f/x^n as f times x^n raised to -1 without integrating, so a later power rule
        /// can apply. All the intermediate rewrites collapse into one step, explained with the
        /// original denominator.
        /// </summary>
        internal Node XToAPowerInDenominatorStep()
        {
            if (!(Arg is Fraction argFrac))
            {
                return Node.MakeError(new Explanation("Cannot apply rule to {0}", Arg));
            }

            if (!(argFrac.Denominator is Exponentiation argDenomExp) || !argDenomExp.Base.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply rule to {0}", Arg));
            }
            var ret = this;
            // Padding the numerator with ·1 and the denominator with 1· lets SeparateFractions
            // split the fraction into (f/1)·(1/x^n).
            ret = (Integration)ret.Apply(argFrac.Numerator, x => new Multiplication(x, Multiplication.RightIdentity));
            ret = (Integration)ret.Apply(argFrac.Denominator, x => new Multiplication(Multiplication.LeftIdentity, x));
            ret = (Integration)ret.Apply((Fraction)ret.Arg, x => x.SeparateFractions(true));
            // The right fraction 1/x^n becomes a power with exponent -1, and the left f/1 becomes
            // f.
            ret = (Integration)ret.Apply((Fraction)((Multiplication)ret.Arg).RightChild,
                x => x.WriteAsReciprocalToNegOne());
            ret = (Integration)ret.Apply((Fraction)((Multiplication)ret.Arg).LeftChild, x => x.ApplyRightIdentity());
            // When f was 1, the product now starts with the identity and is reduced to the power
            // alone. Example: 1/x^3 ends as just x^3 raised to -1.
            if (((Multiplication)ret.Arg).LeftChild.Equals(Multiplication.LeftIdentity))
                ret = (Integration)ret.Apply((Multiplication)ret.Arg, x => x.ApplyLeftIdentity());
            ret = (Integration)ret.SkipIntermediateSteps(this,
                new Explanation("Move {0} out of the denominator by raising it to the {1} power.",
                    ((Fraction)Arg).Denominator, RationalNumber.NegativeOne), DifficultyMap.ExponentiationAxiom);
            return ret;
        }

        /// <summary>
        /// Applies ∫a^x dx = a^x / ln a for a real, positive base and an exponent that is exactly
        /// the variable. Example: 2^x gives 2^x / ln 2.
        /// </summary>
        internal Node ExponentialStep()
        {
            if (!(Arg is Exponentiation argExp))
            {
                return Node.MakeError(new Explanation("Cannot apply exponential rule to {0}", Arg));
            }
            if (!argExp.Base.IsReal() || !argExp.Base.IsPositive() || !argExp.Exponent.Equals(WithRespectTo))
            {
                return Node.MakeError(new Explanation("Cannot apply exponential rule to {0}", Arg));
            }

            Node log = new Log(Constant.E, argExp.Base);
            // For base e the log is evaluated, and when it comes out as 1, the division by 1 is
            // dropped, so e^x gives e^x.
            if(argExp.Base.Equals(Constant.E))
            {
                log = ((Log)log).Evaluate();
            }
            Node ret = new Fraction(new Exponentiation(argExp.Base, WithRespectTo), log);
            if (log.Equals(RationalNumber.One))
                ret = ((Fraction)ret).ApplyRightIdentity();
            ret = ret.SkipIntermediateSteps(this, new Explanation("The integral of {0} with respect to {1} is {2}.", Arg, WithRespectTo, ret), DifficultyMap.Integration);
            return InsertDoubleEvalOrConstantOfIntegration(ret);
        }
        
        /// <summary>
        /// Reverses four derivative rules, each with argument exactly the variable: sec^2 x gives
        /// tan x, csc^2 x gives -cot x, tan x·sec x in either order gives sec x, and cot x·csc x in
        /// either order gives -csc x.
        /// </summary>
        internal Node DerivativesOfTrigStep()
        {
            Node retForSec = null, retForCsc = null;

            if (Arg is Exponentiation argExpForSec)
            {
                // Any power other than a square returns at once. Squares of functions other than
                // sec and csc fall through to the final error.
                if (!argExpForSec.Exponent.Equals(new RationalNumber(2)))
                    return
                        Node.MakeError(new Explanation(
                            "Cannot apply DerivativesOfTrigStep to {0}", Arg));

                if (argExpForSec.Base is Sec denomSec && denomSec.Arg.Equals(WithRespectTo))
                    retForSec = new Tan(WithRespectTo, true);

                if (argExpForSec.Base is Csc denomCsc && denomCsc.Arg.Equals(WithRespectTo))
                    retForCsc = new Cot(WithRespectTo, true).Negate();
            }

            if (Arg is Multiplication argMultiForSec)
                if (argMultiForSec.LeftChild is Tan leftTan && leftTan.Arg.Equals(WithRespectTo)
                    && argMultiForSec.RightChild is Sec rightSec && rightSec.Arg.Equals(WithRespectTo) ||
                    argMultiForSec.LeftChild is Sec leftSec && leftSec.Arg.Equals(WithRespectTo)
                    && argMultiForSec.RightChild is Tan rightTan && rightTan.Arg.Equals(WithRespectTo))
                    retForSec = new Sec(WithRespectTo, true);
            if (Arg is Multiplication argMultiForCsc)
                if (argMultiForCsc.LeftChild is Cot leftCot && leftCot.Arg.Equals(WithRespectTo)
                    && argMultiForCsc.RightChild is Csc rightCsc && rightCsc.Arg.Equals(WithRespectTo) ||
                    argMultiForCsc.LeftChild is Csc leftCsc && leftCsc.Arg.Equals(WithRespectTo)
                    && argMultiForCsc.RightChild is Cot rightCot && rightCot.Arg.Equals(WithRespectTo))
                    retForCsc = new Csc(WithRespectTo, true).Negate();

            // At most one of the two results can be set, because each test fixes the function
            // types involved.
            if (!(retForSec is null))
            {
                Node ret = retForSec.SkipIntermediateSteps(this,
                    new Explanation("Since the derivative of {0} is {1}, the integral of {1} is {0}.", retForSec, Arg),
                    DifficultyMap.Integration);
                var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
                finalNode.IntegrationMethod = "trig";
                return finalNode;
            }
            if (!(retForCsc is null))
            {
                Node ret = retForCsc.SkipIntermediateSteps(this,
                    new Explanation("Since the derivative of {0} is {1}, the integral of {1} is {0}.", retForCsc, Arg),
                    DifficultyMap.Integration);
                var finalNode = InsertDoubleEvalOrConstantOfIntegration(ret);
                finalNode.IntegrationMethod = "trig";
                return finalNode;
            }

            return Node.MakeError(new Explanation("Cannot apply DerivativesOfTrigStep to {0}", Arg));
        }

        /// <summary>
        /// Performs u-substitution with u = subVarEquals. The integrand is rewritten in u, any
        /// leftover x is replaced by solving for x, and definite limits are mapped through u.
        /// ChangeVariables supplies dSubVar and prod after arranging Arg so that du/dx sits as the
        /// right factor. prod is the constant·rest split of du/dx and feeds only the explanation.
        /// </summary>
        internal Integration ChangeVariablesAxiom(Node subVarEquals, Node dSubVar = null, 
            Multiplication prod = null, bool solveForX = true)
        {
            // Substituting u = x would only rename the variable.
            if (subVarEquals.Equals(WithRespectTo))
            {
                return MakeError(new Explanation("Should not change variables trivially."));
            }
            Node dVar = Make("d"); // dVar refers to the variable d
            var u = SubstitutionVariable.MakeSubstitutionVariable("u", subVarEquals);
            var argOnSubstitution = SubstitutionVariable.SubstituteIn(u, Arg);
            // du/dx comes from the caller when given; otherwise it is differentiated here.
            var rateOfChange = dSubVar ?? subVarEquals.Differentiate(WithRespectTo);
            Explanation varEqualsExplanation;
            // When du/dx is not 1, the integrand must be a product whose right factor equals
            // du/dx, or equals it without its numeric coefficient. Otherwise there is no du to
            // absorb dx.
            if (!rateOfChange.Equals(RationalNumber.One))
            {
                if (!(Arg is Multiplication mult))
                    return MakeError(new Explanation(
                        "Argument is not a product. Cannot switch to variable {0} with argument {1}", subVarEquals, Arg));

                if (!mult.RightChild.Simplify().Equals(rateOfChange) &&
                    !mult.RightChild.Simplify().Equals(rateOfChange.GetPolyWithoutCoefficient()))
                {
                    return MakeError(new Explanation(
                        "Right child is not du. Cannot switch to variable {0} with argument {1}", subVarEquals, Arg));
                }

                // When only the coefficient-free form matched, the left factor is multiplied by
                // the coefficient of 1/(du/dx) before substituting. Example: in ∫sin(x^2)·x dx
                // with u = x^2, du/dx is 2·x; x matches without the 2, so sin(u) is multiplied by
                // the coefficient taken from 1/(2·x).
                if (!mult.RightChild.Simplify().Equals(rateOfChange))
                {
                    argOnSubstitution = SubstitutionVariable.SubstituteIn(u,
                        new Multiplication(rateOfChange.GetReciprocal().GetCoefficient(WithRespectTo), mult.LeftChild));
                }
                else if (mult.RightChild.Simplify().Equals(rateOfChange))
                {
                    argOnSubstitution = SubstitutionVariable.SubstituteIn(u, mult.LeftChild);
                }
                // These two values feed only the explanation. When prod is given, they show its
                // left factor inverted beside du and its right factor beside dx.
                Node prodLeftChildIfNull = rateOfChange.GetReciprocal();
                Node prodRightChildIfNull = RationalNumber.One;
                if(!(prod is null))
                {
                    prodLeftChildIfNull = prod.LeftChild.GetReciprocal();
                    prodRightChildIfNull = prod.RightChild;
                }
                if (prodRightChildIfNull.Equals(RationalNumber.One))
                {
                    varEqualsExplanation = new Explanation("Let {0}. Then {1}, so {2}. Rewrite using {3} and {4}{3}.",
                        new Equality(u, subVarEquals),
                        new Equality(new Multiplication(dVar, u), new Multiplication(new Multiplication(rateOfChange, dVar),
                            WithRespectTo)),
                        new Equality(new Multiplication(new Multiplication(prodLeftChildIfNull, dVar),
                            u), new Multiplication(dVar, WithRespectTo)), u, dVar);
                }
                else
                {
                    varEqualsExplanation = new Explanation("Let {0}. Then {1}, so {2}. Rewrite using {3} and {4}{3}.",
                        new Equality(u, subVarEquals),
                        new Equality(new Multiplication(dVar, u),
                            new Multiplication(new Multiplication(rateOfChange, dVar), WithRespectTo)),
                        new Equality(new Multiplication(new Multiplication(prodLeftChildIfNull, dVar),
                            u), new Multiplication(new Multiplication(prodRightChildIfNull, dVar), WithRespectTo)), u, dVar);
                }
            }
            else
            {
                varEqualsExplanation = new Explanation("Let {0}. Then {1}. Rewrite using {2} and {3}{2}.",
                    new Equality(u, subVarEquals), new Equality(new Multiplication(dVar, u), new Multiplication(dVar,
                        WithRespectTo)), u, dVar);
            }
            // The rewritten integrand still contains x, so x is expressed through u by solving u =
            // subVarEquals. Only the first solution is used, and with solveForX false the step
            // gives up instead.
            if (argOnSubstitution.Any<Node>(x => x.Equals(WithRespectTo)))
            {
                if (!solveForX)
                    return MakeError("Leftover WRT; no attempt was made to rewrite it in terms of u.");
                var xEquals = Node.SolveForVar(u, subVarEquals, WithRespectTo).FirstOrDefault();
                if (xEquals == null)
                    return MakeError(new Explanation(
                        "Leftover WRT when attempting to change variables. Cannot switch to variable {0} with argument {1}",
                        subVarEquals, Arg));
                // Variables in the solution that share u's name are replaced by the substitution
                // variable u itself. Then each x in the integrand receives its own clone of the
                // solution.
                xEquals = xEquals.ApplyCompletelyWhen<Variable>(v => u, v => v.Name.Equals(u.Name));
                argOnSubstitution = argOnSubstitution.ApplyCompletelyWhen<Node>(x => xEquals.Clone(), x => x.Equals(WithRespectTo));
            }

            Node upperLimit = null, lowerLimit = null;
            // The new limits are u evaluated at the old ones. Example: u = x^2 with limits 1 and 3
            // gives limits 1 and 9 once SimplifyStep has been applied completely.
            if(IsDefinite)
            {
                upperLimit = subVarEquals.ApplyCompletelyWhen<Node>(x => UpperLimit, x => x.Equals(WithRespectTo));
                upperLimit = upperLimit.ApplyCompletely<Node>(y => y.SimplifyStep());
                lowerLimit = subVarEquals.ApplyCompletelyWhen<Node>(x => LowerLimit, x => x.Equals(WithRespectTo));
                lowerLimit = lowerLimit.ApplyCompletely<Node>(y => y.SimplifyStep());
            }
            // The result is still an integral, now in u, shown as one step under the substitution
            // explanation.
            Integration ret = new Integration(argOnSubstitution, u, IsDefinite, lowerLimit, upperLimit);
            return (Integration) ret.SkipIntermediateSteps(this,varEqualsExplanation, DifficultyMap.Integration);

        }

        /// <summary>
        /// Substitutes x = a·sin t for a radical sqrt(c + (-1)·x^2) inside Arg, where a is sqrt(c)
        /// simplified and t stands for arcsin(x/a). rad must be the very object found in Arg. On
        /// success it is reassigned to the rewritten radical, so TrigSubstitutionStep can locate
        /// and simplify it in the result.
        /// </summary>
        internal Integration TrigSubstitutionAxiom(ref Radical rad)
        {
            var radOriginal = rad;
            // This is a reference comparison: an equal radical that is a separate object does not
            // count.
            if (!Arg.Any<Radical>(x => x == radOriginal))
            {
                return MakeError(new Explanation("Cannot trig substitute"));
            }
            if (!(rad.Radicand is Addition add))
            {
                return MakeError(new Explanation("Cannot trig substitute"));
            }
            if (!(add.RightChild is Multiplication mult) || !mult.LeftChild.Equals(RationalNumber.NegativeOne))
            {
                return MakeError(new Explanation("Cannot trig substitute"));
            }
            if (!(mult.RightChild is Exponentiation exp) || !exp.Exponent.Equals(RationalNumber.Two) ||
                !exp.Base.Equals(WithRespectTo))
            {
                return MakeError(new Explanation("Cannot trig substitute"));
            }

            rad.CanCancelWithSquare = true;
            // Example: the radicand 4 + (-1)·x^2 gives a = sqrt 4 after Simplify and x = a·sin t.
            // dTrigMul is the derivative of a·sin t with respect to t.
            var trigMulDenomCoefficient = new Radical(2, add.LeftChild).Simplify();
            var t = SubstitutionVariable.MakeSubstitutionVariable("t", new Arcsin(new Fraction(WithRespectTo, trigMulDenomCoefficient)));
            var trigMul = new Multiplication(trigMulDenomCoefficient, new Sin(t, true));
            var dTrigMul = trigMul.Differentiate(t).Clone();
            // x is replaced inside the radical first, and the new radical is swapped into Arg.
            // Then every remaining x in the integrand is replaced by a fresh clone of a·sin t.
            var newRad = (Radical)rad.ApplyCompletelyWhen<Node>(x => trigMul, x => x.Equals(WithRespectTo));
            Node newArg = Arg.Apply(rad, x => newRad);
            newArg = newArg.ApplyCompletelyWhen<Node>(x => trigMul.Clone(), x => x.Equals(WithRespectTo));

            // dx is multiplied in as the right factor unless it is 1.
            if(!dTrigMul.Equals(RationalNumber.One))
            {
                Node product = new Multiplication(newArg, dTrigMul);
                newArg = (product);
            }
            Node upperLimit = null, lowerLimit = null;
            // The new limits are arcsin(limit/a), simplified step by step.
            if(IsDefinite)
            {
                upperLimit = t.SubbedFor.ApplyCompletelyWhen<Node>(x => UpperLimit, x => x.Equals(WithRespectTo));
                upperLimit = upperLimit.ApplyCompletely<Node>(y => y.SimplifyStep());
                lowerLimit = t.SubbedFor.ApplyCompletelyWhen<Node>(x => LowerLimit, x => x.Equals(WithRespectTo));
                lowerLimit = lowerLimit.ApplyCompletely<Node>(y => y.SimplifyStep());
            }
            Integration ret = new Integration(newArg, t, IsDefinite, lowerLimit, upperLimit);
            // These values are used only in the explanation, to state the range -π/2 ≤ t ≤ π/2.
            Fraction thetaAtNegPiToPi = new Fraction(Constant.Pi, RationalNumber.Two);
            Node thetaAtMinusNegPiToNegPi = thetaAtNegPiToPi.Negate();
            ret = (Integration)ret.SkipIntermediateSteps(this,
                new Explanation(
                    "Let {0}, where {1}. Then {2}. Note that since {1}, {3} is positive.", 
                    new Equality(WithRespectTo, trigMul),
                    new ExpressionListLiteral(new ExpressionListLiteral(thetaAtMinusNegPiToNegPi, "<=", t), "<=",
                        thetaAtNegPiToPi), new Equality(new Multiplication(new Variable("d"), WithRespectTo),
                        new Multiplication(dTrigMul, new Multiplication(new Variable("d"), WithRespectTo))), dTrigMul), 
                DifficultyMap.Integration);
            rad = newRad;
            return ret;
        }

        /// <summary>
        /// Applies ∫u dv = u·v - ∫v du, taking u as the left factor and dv as the right factor of
        /// Arg; IntegrateByParts orders the factors by score before calling. Example: ∫x·e^x dx
        /// with u = x and dv = e^x gives x·v - ∫v dx, where the ·1 from du is removed.
        /// </summary>
        internal Addition IntegrateByPartsAxiom()
        {
            if (!(Arg is Multiplication argAsProduct))
            {
                return Addition.MakeError(
                    new Explanation("Argument is not a product. Cannot apply integration by parts"));
            }

            var u = argAsProduct.LeftChild;
            var dv = argAsProduct.RightChild;

            var du = u.Differentiate(WithRespectTo);
            // Integrate is expected to return v + C. A result that still holds an integral means
            // dv could not be integrated; otherwise the left child of the sum is taken as v
            // without C.
            var v = dv.Integrate(WithRespectTo);

            if (v.Any<Integration>())
            {
                return Addition.MakeError(new Explanation("Could not integrate dv: {0}", dv));
            }
            var addition = (Addition) v;
            var unsubstitutedV = addition.LeftChild;
            if (du.Error)
            {
                return Addition.MakeError(
                    new Explanation("Could not differentiate {0}. Cannot apply integration by parts", u));
            }
            if (unsubstitutedV.Error)
            {
                return Addition.MakeError(new Explanation("Could not integrate {0}. Cannot apply integration by parts",
                    dv));
            }
            Node term1 = new Multiplication(u, unsubstitutedV);
            // For a definite integral, u·v is evaluated between the limits, and the remaining
            // integral keeps the same limits.
            if (IsDefinite)
            {
                term1 = new DoubleEvaluation(term1, WithRespectTo, LowerLimit, UpperLimit);
            }
            Node vdu = new Multiplication(unsubstitutedV, du);
            if (du.Equals(RationalNumber.One))
                vdu = ((Multiplication)vdu).ApplyRightIdentity();
            Node term2 =
                new Integration(vdu, WithRespectTo, IsDefinite, LowerLimit, UpperLimit)
                    .Negate();

            Addition ret = new Addition(term1, term2);
            ret = (Addition)ret.SkipIntermediateSteps(this,
                new Explanation("Integrate by parts using the formula {0}, where {1} and {2}.",
                    new Equality(new Integration(new Variable("u"), new Variable("v")), 
                    new Addition(Solver2.Parser.SolverParser.MakeNode("uv"), new Integration(new Variable("v"), new Variable("u")).Negate())),
                    new Equality(new Variable("u"), u), new Equality(new Variable("dv"), dv)), DifficultyMap.Integration);
            ret.IntegrationMethod = "parts";
            return ret;
        }

        /// <summary>
        /// Example: if each part prints as x, the indefinite integral of x in x prints as ∫[x,x],
        /// and a definite one from 0 to 1 as ∫[0,1,x,x], limits first.
        /// </summary>
        public override string ToString()
        {
            if(IsDefinite)
            {
                return "∫[" + LowerLimit.ToString() + "," + UpperLimit.ToString() + "," + Arg.ToString() + "," + WithRespectTo.ToString() + "]";
            }
            return "∫[" + Arg.ToString() + "," + WithRespectTo.ToString() + "]";
        }

        /// <summary>
        /// Limits go in \int_(a)^(b), followed by the integrand, d and the variable.
        /// </summary>
        public override string ToAsciiMath()
        {
            if (IsDefinite)
            {
                return "\\int_(" + LowerLimit.ToAsciiMath() + ")^(" + UpperLimit.ToAsciiMath() + ")" + Arg.ToAsciiMath() + "d" + WithRespectTo.ToAsciiMath();
            }
            return "\\int" + Arg.ToAsciiMath() + "d" + WithRespectTo.ToAsciiMath();
        }

        /// <summary>
        /// Example: a definite integral reads integral from 0 to 1 of x with respect to x, when
        /// each part renders as its symbol.
        /// </summary>
        public override string ToSeoText(SeoTextOptions options)
        {
            string def = "";
            if (IsDefinite)
            {
                def = "from " + LowerLimit.ToSeoText(options) + " to " + UpperLimit.ToSeoText(options) + " ";
            }
            return "integral " + def + "of " + Arg.ToSeoText(options) + " with respect to " + WithRespectTo.ToSeoText(options);
        }

        /// <summary>
        /// A definite integral places the ∫ operator in msubsup, with the lower limit as subscript
        /// and the upper limit as superscript.
        /// </summary>
        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            string spaceTd = "<mo>&int;</mo>";
            if (IsDefinite)
            {
                spaceTd = "<msubsup>" + spaceTd + LowerLimit.ToMathML(ci, 0) + UpperLimit.ToMathML(ci, 0) + " </msubsup>";
            }
            // The differential d is an operator, as MathMLParser.MakeIntegral reads it, not a factor of the variable.
            return "<mrow>" +  spaceTd+ Arg.ToMathML(ci, 0)  + "<mo>d</mo>" + WithRespectTo.ToMathML(ci, 0) + "</mrow>";
        }

        /// <summary>
        /// What follows \int is wrapped in braces when it starts with a letter, since TeX would
        /// otherwise read those letters as part of the command name. Example: integrand x gives
        /// \int{x\,dx}, while a definite integral starts with _ and stays \int_{0}^{1}x\,dx.
        /// bitString always contains \,d, so indexing its first character is in range.
        /// </summary>
        public override string ToLatex()
        {
            string bounds = "";
            if(IsDefinite)
            {
                bounds = "_{" + LowerLimit.ToLatex() + "}^{" + UpperLimit.ToLatex() + "}";
            }
            string bitString = bounds + Arg.ToLatex() + "\\,d" + WithRespectTo.ToLatex();
            if(char.IsLetter(bitString[0]))
            {
                bitString = "{" + bitString + "}";
            }
            return "\\int" + bitString;
        }

        /// <summary>
        /// Example: if each part renders as x, indefinite ∫x dx becomes
        /// +&lt;A&gt;integral,x,x&lt;a&gt;. A definite integral inserts the two limits,
        /// comma-separated, before the integrand.
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            string def = IsDefinite ? LowerLimit.ToSolverFormat() + "," + UpperLimit.ToSolverFormat() + "," : "";
            return "+<A>integral," + def + Arg.ToSolverFormat() + "," + WithRespectTo.ToSolverFormat() + "<a>";
        }
        /// <summary>
        /// Tries arcsin, arctan and then arcsec, returning the first result without Error. Their
        /// patterns need different denominator types (radical, sum, product), so at most one of
        /// them can succeed.
        /// </summary>
        internal Node InverseTrigStep()
        {
            Node ret = ArcsinAxiom();
            if (!(ret.Error))
            {
                return ret;
            }
            ret = ArctanStep();
            if (!(ret.Error))
            {
                return ret;
            }
            ret = ArcsecStep();
            if (!(ret.Error))
            {
                return ret;
            }
            return Node.MakeError(new Explanation("Cannot apply inverse trig rule to {0}.", Arg));
        }
        /// <summary>
        /// Arranges the integrand so that du/dx appears as its right factor, then hands off to
        /// ChangeVariablesAxiom and presents the whole process as one step. Example: in ∫x·cos(x^2)
        /// dx with u = x^2, du/dx is 2·x. Factoring 2·x out fails because there is no 2, so the
        /// constant 2 is split off and the integrand is adjusted with it before factoring again.
        /// </summary>
        internal Integration ChangeVariables(Node subVarEquals, bool solveForX = true)
        {
            var ret = this;


            var rateOfChange = subVarEquals.Differentiate(WithRespectTo);
            Multiplication prodForChangeOfVar = null;
            if (!rateOfChange.Equals(RationalNumber.One))
            {
                // FactorOut returns a node flagged Error when du/dx is not a factor, which is
                // tested next.
                var factored = ret.Arg.FactorOut(rateOfChange);

                if (factored.Error)
                {
                    // The constant factors of du/dx are split off into prodForChangeOfVar as
                    // constant·rest. InsertLeftMultiplicationIdentityAsFraction is then applied to
                    // the integrand with that constant, and factoring out the full du/dx is
                    // retried.
                    var constantList = rateOfChange.EnumerateOver<Multiplication>()
                        .Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo))).ToList();
                    if (constantList.Count != 0)
                    {
                        prodForChangeOfVar = rateOfChange.FactorOut(Multiplication.MakeProduct(constantList));

                        var newArg = ret.Arg.InsertLeftMultiplicationIdentityAsFraction(prodForChangeOfVar.LeftChild)
                            .CommuteMultiplication().AssociateFullyLeft();
                        ret = (Integration)ret.Apply(ret.Arg, x => newArg);
                        factored = ret.Arg.FactorOut(rateOfChange);
                    }
                    else
                    {
                        // When the expanded du/dx has no constant factor, its factored form is
                        // tried; for a sum such as 2·x + 2, factoring can expose the constant 2,
                        // which is then split off in the same way.
                        var factoredRateOfChange = rateOfChange.FindFactoredForm();
                        if (factoredRateOfChange != null)
                        {
                            if (!factoredRateOfChange.Equals(rateOfChange))
                            {
                                constantList = factoredRateOfChange.EnumerateOver<Multiplication>()
                                .Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo))).ToList();
                                
                                if (constantList.Count != 0)
                                {
                                    prodForChangeOfVar = rateOfChange.FactorOut(Multiplication.MakeProduct(constantList));

                                    var newArg = ret.Arg.InsertLeftMultiplicationIdentityAsFraction(prodForChangeOfVar.LeftChild).CommuteMultiplication().AssociateFullyLeft();
                                    ret = (Integration)ret.Apply(ret.Arg, x => newArg);
                                    
                                    Multiplication 
                                       argMult = (Multiplication)ret.Arg;
                                    // Each factor of the split product is factored out of the
                                    // integrand in turn. If any stage fails, factored keeps the
                                    // earlier error.
                                    foreach (Node child in prodForChangeOfVar.Children())
                                    {
                                        argMult = argMult.FactorOut(child);
                                    }
                                    if (!argMult.Error)
                                    {
                                        factored = (Multiplication)argMult.AssociateLeft();
                                    }
                                }
                            }
                        }
                    }
                }

                // Commute moves the factored-out du/dx from the left, where FactorOut places it,
                // to the right, where ChangeVariablesAxiom expects it.
                if (!factored.Error)
                {
                    ret = (Integration)ret.Apply(ret.Arg, x => factored.Commute());
                }
                if (ret.Error)
                    return ret;
            }

            ret = ret.ChangeVariablesAxiom(subVarEquals, rateOfChange, prodForChangeOfVar, solveForX);
            ret = (Integration)ret.SkipIntermediateSteps(this, ret.Explanation,
                        DifficultyMap.Integration);

            return ret;
        }

        /// <summary>
        /// Accepts a candidate only if it contains the variable and is not the variable itself, so
        /// constants and the trivial u = x never reach ChangeVariables.
        /// </summary>
        internal Integration ChangeVariablesFiltered(Node subVarEquals)
        {
            if (subVarEquals.Any<Variable>(x => x.Equals(WithRespectTo) && !subVarEquals.Equals(WithRespectTo)))
            {
                return ChangeVariables(subVarEquals);
            }
            return MakeError(new Explanation("{0} is not a good choice for change of variables.", subVarEquals));
        }

        /// <summary>
        /// Uses the same filter, but leftover x after substitution becomes an error instead of
        /// being solved for.
        /// </summary>
        internal Integration ChangeVariablesFilteredNoSolveForX(Node subVarEquals)
        {
            if (subVarEquals.Any<Variable>(x => x.Equals(WithRespectTo) && !subVarEquals.Equals(WithRespectTo)))
            {
                return ChangeVariables(subVarEquals, false);
            }
            return MakeError(new Explanation("{0} is not a good choice for change of variables.", subVarEquals));
        }
        

        /// <summary>
        /// Collects subexpressions of the integrand worth trying as u: the base and exponent of
        /// each power, fraction denominators, logs and their arguments, radicals and their
        /// radicands, trig nodes and their arguments, and sums multiplied by products. Duplicates
        /// are removed and the rest are sorted in descending order with ComparerContainment.
        /// </summary>
        internal IEnumerable<Node> GetPotentialChangesOfVariable()
        {
            var intArgFactorsToChangeOfVar = new List<Node>();
            foreach (Exponentiation exponent in this.Arg.Enumerate<Exponentiation>())
            {
                intArgFactorsToChangeOfVar.Add(exponent.Exponent);
                intArgFactorsToChangeOfVar.Add(exponent.Base);
                // An even exponent other than 2 on a bare variable also offers its square.
                // Example: x^4 contributes 4, x and x^2, so u = x^2 can be tried for x^4 =
                // (x^2)^2.
                if (exponent.Exponent is RationalNumber && ((RationalNumber)exponent.Exponent).IsEven() &&
                    ((RationalNumber)exponent.Exponent).Value != 2 && exponent.Base is Variable)
                    intArgFactorsToChangeOfVar.Add(new Exponentiation(exponent.Base, 2));
            }
            foreach (Fraction frac in this.Arg.Enumerate<Fraction>())
            {
                intArgFactorsToChangeOfVar.Add(frac.Denominator);
            }
            foreach (Log log in Arg.Enumerate<Log>(true))
            {
                intArgFactorsToChangeOfVar.Add(log);
                intArgFactorsToChangeOfVar.Add(log.Argument);
            }
            foreach (Radical rad in Arg.Enumerate<Radical>(true))
            {
                intArgFactorsToChangeOfVar.Add(rad.Radicand);
                intArgFactorsToChangeOfVar.Add(rad);
            }
            foreach (Trig trig in Arg.Enumerate<Trig>(true))
            {
                intArgFactorsToChangeOfVar.Add(trig.Arg);
                intArgFactorsToChangeOfVar.Add(trig);
            }
            if (Arg is Multiplication)
            {
                var mults = Arg.Enumerate<Multiplication>();
                foreach (Multiplication mult in mults)
                {
                    // Only a sum paired with a product inside the same product node is proposed,
                    // as in (x^2 + 1)·(2·x).
                    if (mult.LeftChild is Addition && mult.RightChild is Multiplication)
                    {
                        intArgFactorsToChangeOfVar.Add(mult.LeftChild);
                    }
                    if (mult.RightChild is Addition && mult.LeftChild is Multiplication)
                    {
                        intArgFactorsToChangeOfVar.Add(mult.RightChild);
                    }
                }
            }

            return intArgFactorsToChangeOfVar.Distinct().OrderByDescending(x => x, ComparerContainment.Comparer());
        }

        /// <summary>
        /// The query is lazy: a candidate is substituted only when the caller reaches it, and
        /// failed substitutions are dropped. ChangeVariablesOptimally stops at the first match, so
        /// later candidates are never computed.
        /// </summary>
        internal IEnumerable<Integration> GetPotentialChangesOfVariableFiltered(bool solveForX = true)
        {
            IEnumerable<Integration> ret;
            if (solveForX)
            {
                ret =
                    GetPotentialChangesOfVariable()
                        .Select(ChangeVariablesFiltered)
                        .Where(x => !x.Error);
            }
            else
            {
                ret =
                    GetPotentialChangesOfVariable()
                        .Select(ChangeVariablesFilteredNoSolveForX)
                        .Where(x => !x.Error);
            }
            return ret;
        }

        /// <summary>
        /// Chooses u and dv with GetIntegrationByPartsScore. The factor with the lower score
        /// becomes u; equal scores fail, and a pair scoring 4 and 5 is refused outright. Example:
        /// left score 1 and right score 3 keeps the order, while 3 and 1 commutes the factors
        /// first.
        /// </summary>
        internal Addition IntegrateByParts()
        {
            // A non-product integrand becomes 1·Arg so that both sides have a score; the commuted
            // branch works on this padded copy.
            Multiplication argAsProd = Arg as Multiplication ?? Arg.InsertMultiplicationLeftIdentity();
            var ret = this.Apply(Arg, x => argAsProd);
            Factors.RationalNumber ibpScoreLeft = argAsProd.LeftChild.GetIntegrationByPartsScore(WithRespectTo);
            if (ibpScoreLeft.Error)
                return Addition.MakeError(
                    new Explanation("No IBP score for {0}.", argAsProd.LeftChild));
            Factors.RationalNumber ibpScoreRight = argAsProd.RightChild.GetIntegrationByPartsScore(WithRespectTo);
            if(ibpScoreRight.Error)
                return Addition.MakeError(
                    new Explanation("No IBP score for {0}.", argAsProd.RightChild));
            if((ibpScoreLeft.Value==4 && ibpScoreRight.Value==5)
                || (ibpScoreRight.Value == 4 && ibpScoreLeft.Value == 5))
                return Addition.MakeError(
                    new Explanation("Should not use IBP on {0}.", argAsProd.RightChild));
            // IntegrateByPartsAxiom here reads this integral's own Arg.
            if (ibpScoreLeft.Value < ibpScoreRight.Value)
                return IntegrateByPartsAxiom();
            if(ibpScoreLeft.Value>ibpScoreRight.Value)
            {
                ret = ret.Apply(argAsProd, x => x.Commute());
                ret = ((Integration) ret).IntegrateByPartsAxiom();
                // The commute and the by-parts step are shown as a single step from this integral.
                ret = ret.SkipIntermediateSteps(this);
                ret.IntegrationMethod = "parts";
                return (Addition)ret;
            }
            return Addition.MakeError(new Explanation("Could not integrate by parts with {0}.", this));
        }

        /// <summary>
        /// Delegates the rewrite of a power to the Exponentiation's own TrigIntegralPowerStep.
        /// Unlike most rules, it returns this unchanged, not an error, when that fails.
        /// </summary>
        internal Integration TrigIntegralPowerStep()
        {
            if (Arg is Exponentiation expo)
            {
                var powerReplacedArg = expo.TrigIntegralPowerStep();
                if (!powerReplacedArg.Error)
                {
                    Integration ret = (Integration)this.Apply(Arg, x => powerReplacedArg);
                    ret.IntegrationMethod = "trig";
                    return ret;
                }
            }
            return this;
        }

        /// <summary>
        /// Handles a product of two trig powers with the same argument: first cos^m·sin^n in either
        /// order, then tan^m·sec^n in either order. For sine and cosine, the odd power is
        /// rewritten, cosine first, and both are rewritten when neither is odd. Example: cos^3
        /// x·sin^2 x rewrites cos^3, and cos^2 x·sin^2 x rewrites both.
        /// </summary>
        internal Integration TrigIntegralProductStep()
        {
            if (!(Arg is Multiplication multArg))
            {
                return MakeError(new Explanation("Argument is not a product."));
            }

            if (!(multArg.LeftChild is Exponentiation leftExp))
            {
                return MakeError(new Explanation("Left child is not exponentiation."));
            }

            if (!(leftExp.Base is Trig leftTrig))
            {
                return MakeError(new Explanation("Bad base."));
            }

            if (!(multArg.RightChild is Exponentiation rightExp))
            {
                return MakeError(new Explanation("Left child is not exponentiation."));
            }

            if (!(rightExp.Base is Trig rightTrig))
            {
                return MakeError(new Explanation("Bad base."));
            }

            if (!leftTrig.Arg.Equals(rightTrig.Arg))
            {
                return MakeError(new Explanation("Argumnents do not match."));
            }

            // The first attempt expects cos on the left and sin on the right. If either is
            // missing, the roles are read from the swapped positions.
            Exponentiation leftToSin = leftTrig is Cos ? leftExp : null;
            Exponentiation rightToSin = rightTrig is Sin ? rightExp : null;

            if(leftToSin == null || rightToSin == null)
            {
                leftToSin = rightTrig is Cos ? rightExp : null;
                rightToSin = leftTrig is Sin ? leftExp : null;
            }


            if (leftToSin != null && rightToSin != null)
            {
                // Both exponents must be integers greater than 1.
                if (!(leftToSin.Exponent is RationalNumber cosExp) || !cosExp.IsInteger() || cosExp.Value <= 1)
                {
                    return MakeError(new Explanation("Bad exponent."));
                }
                if (!(rightToSin.Exponent is RationalNumber sinExp) || !sinExp.IsInteger() || sinExp.Value <= 1)
                {
                    return MakeError(new Explanation("Bad exponent."));
                }
                if (cosExp.IsOdd())
                {
                    Integration ret = (Integration)this.Apply(leftToSin, x => x.TrigIntegralPowerStep());
                    ret.IntegrationMethod = "trig";
                    return ret;
                }

                if (sinExp.IsOdd())
                {
                    Integration ret = (Integration)this.Apply(rightToSin, x => x.TrigIntegralPowerStep());
                    ret.IntegrationMethod = "trig";
                    return ret;

                }
                Integration retDefault =
                    (Integration)this.Apply(leftToSin, x => x.TrigIntegralPowerStep()).Apply(rightToSin, x => x.TrigIntegralPowerStep());
                retDefault.IntegrationMethod = "trig";
                return retDefault;
            }

            Exponentiation tanToSec = leftTrig is Tan ? leftExp : null;
            Exponentiation secToTan = rightTrig is Sec ? rightExp : null;

            if (tanToSec == null || secToTan == null)
            {
                tanToSec = rightTrig is Tan ? rightExp : null;
                secToTan = leftTrig is Sec ? leftExp : null;
            }

            if (tanToSec != null && secToTan != null)
            {
                if (!(tanToSec.Exponent is RationalNumber tanExp) || !tanExp.IsInteger() || tanExp.Value <= 1)
                {
                    return MakeError(new Explanation("Bad exponent."));
                }
                // Secant may have exponent 1, while tangent must exceed 1. An even sec power is
                // rewritten first, otherwise an odd tan power; an even tan with an odd sec falls
                // through to the final error.
                if (!(secToTan.Exponent is RationalNumber secExp) || !secExp.IsInteger() || secExp.Value < 1)
                {
                    return MakeError(new Explanation("Bad exponent."));
                }
                // Apply formulas tan^2 + 1 = sec^2
                if (secExp.IsEven())
                {
                    Integration ret = (Integration)this.Apply(secToTan, x => x.TrigIntegralPowerStep());
                    ret.IntegrationMethod = "trig";
                    return ret;
                }

                if (tanExp.IsOdd())
                {
                    Integration ret = (Integration)this.Apply(tanToSec, x => x.TrigIntegralPowerStep());
                    ret.IntegrationMethod = "trig";
                    return ret;
                }
            }

            return MakeError(new Explanation("Must be sine and cosine."));
        }

        /// <summary>
        /// Handles sin^m / cos^n with integer exponents above 1 and n = m + 2, by factoring out
        /// 1/cos^2 and simplifying both factors of the product. Example: sin^2/cos^4 becomes the
        /// remaining quotient times 1/cos^2, which the explanation presents as tangent and secant.
        /// </summary>
        internal Integration TrigIntegralQuotientStep()
        {
            if (!(Arg is Fraction fracArg))
            {
                return MakeError(new Explanation("Argument is not a fraction."));
            }

            if (!(fracArg.LeftChild is Exponentiation leftExp))
            {
                return MakeError(new Explanation("Left child is not exponentiation."));
            }

            if (!(leftExp.Base is Trig leftTrig))
            {
                return MakeError(new Explanation("Bad base."));
            }

            if (!(fracArg.RightChild is Exponentiation rightExp))
            {
                return MakeError(new Explanation("Right child is not exponentiation."));
            }

            if (!(rightExp.Base is Trig rightTrig))
            {
                return MakeError(new Explanation("Bad base."));
            }

            if (!leftTrig.Arg.Equals(rightTrig.Arg))
            {
                return MakeError(new Explanation("Argumnents do not match."));
            }

            // leftToCos holds the sine power and rightToSin the cosine power; the fallback swaps
            // which child each is read from.
            Exponentiation leftToCos = leftTrig is Sin ? leftExp : null;
            Exponentiation rightToSin = rightTrig is Cos ? rightExp : null;

            if (leftToCos == null || rightToSin == null)
            {
                leftToCos = rightTrig is Cos ? rightExp : null;
                rightToSin = leftTrig is Sin ? leftExp : null;
            }

            if (leftToCos != null && rightToSin != null)
            {
                if (!(rightToSin.Exponent is RationalNumber rightExponent) || !rightExponent.IsInteger() || rightExponent.Value <= 1)
                {
                    return MakeError(new Explanation("Bad exponent."));
                }
                if (!(leftToCos.Exponent is RationalNumber leftExponent) || !leftExponent.IsInteger() || leftExponent.Value <= 1)
                {
                    return MakeError(new Explanation("Bad exponent."));
                }
                // Example: sine exponent 2 with cosine exponent 4 passes, while 3 with 4 is
                // refused.
                if (rightExponent.Value - leftExponent.Value != 2)
                    return MakeError(new Explanation("Cosine exponent needs to be 2 greater than sine exponent."));
                var exponentTwo = new RationalNumber(2);
                var divideFactor = new Fraction(RationalNumber.One, new Exponentiation(new Cos(rightTrig.Arg, true), exponentTwo));
                Integration ret = (Integration)this.Apply(fracArg, x => x.FactorOut(divideFactor));
                var retMult = ret.Arg as Multiplication;
                ret = (Integration) ret.Apply(retMult.LeftChild, x => x.Simplify());
                retMult = ret.Arg as Multiplication;
                ret = (Integration) ret.Apply(retMult.RightChild, x => x.Simplify()).MakeMoreDetail(this,
                    new Explanation("Convert sines and cosines to tangent and secant."), null, true);
                ret.IntegrationMethod = "trig";
                return ret;
            }

            return MakeError(new Explanation("Must be sine and cosine."));
        }

        /// <summary>
        /// Tries the single-power rewrite and falls back to the product rule when that result has
        /// Error set.
        /// </summary>
        internal Integration TrigonometricIntegralStep()
        {
            Integration ret = TrigIntegralPowerStep();
            return ret.Error ? TrigIntegralProductStep() : ret;
        }
        
        /// <summary>
        /// Tries TrigSubstitutionAxiom on each radical of this integral and keeps the first
        /// success. rad is then the rewritten radical: its radicand is simplified and its perfect
        /// powers are extracted before it is put back.
        /// </summary>
        internal Integration TrigSubstitutionStep()
        {
            Integration ret = this;
            Radical rad = null;
            foreach (Radical currentRad in this.Enumerate<Radical>(true))
            {
                rad = currentRad;
                ret = TrigSubstitutionAxiom(ref rad);
                if (!ret.Error)
                    break;
            }

            // ret still being this means the loop found no radical to try.
            if (ret == this || ret.Error)
                return MakeError(new Explanation("Could not trig substitute."));
            Radical simplified = (Radical) rad.Apply(rad.Radicand, x => x.Simplify());
            Node mult = simplified.ExtractPerfectPowersFromRadicals();
            if (mult.Error)
                return MakeError(new Explanation("Could not trig substitute."));
            ret = (Integration) ret.Apply(rad, x => mult);
            ret.IntegrationMethod = "trig";
            return ret;
        }

        /// <summary>
        /// Replaces the fraction with its partial fraction decomposition from Apart, then splits
        /// the integral with the sum rule when every term is integrable. Otherwise the integral
        /// with the decomposed integrand is returned.
        /// </summary>
        internal Node PartialFractionsStep()
        {
            if (!(Arg is Fraction fracArg))
            {
                return MakeError(new Explanation("Argument must be a fraction"));
            }

            Node partialFractionMaybe = fracArg.Apart();
            if (partialFractionMaybe.Error)
            {
                return MakeError(partialFractionMaybe.Explanation);
            }

            Integration integral = (Integration) this.Apply(Arg, x => partialFractionMaybe);
            Addition integralWithSum = integral.SumRuleStep();
            return integralWithSum.Error ? integral : integralWithSum;
        }

        /// <summary>
        /// Replaces the fraction with the result of PolynomialDivision and leaves integrating the
        /// parts to later steps.
        /// </summary>
        internal Integration PolynomialDivisionStep()
        {
            if (!(Arg is Fraction fracArg))
            {
                return MakeError(new Explanation("Argument must be a fraction"));
            }

            Node polyDiv = fracArg.PolynomialDivision();
            if (polyDiv.Error)
            {
                return MakeError(polyDiv.Explanation);
            }

            return (Integration) this.Apply(Arg, x => polyDiv);
        }

        /// <summary>
        /// Chooses a strategy for a rational integrand, in this order: zero numerator, denominator
        /// 1, reducible fraction, constant numerator over a linear denominator, then by degree.
        /// Example: 2·x/(x^2 + 1) has degrees 1 and 2, so u = x^2 + 1 is tried; x^3/(x + 1) has
        /// degrees 3 and 1, so it goes to polynomial division.
        /// </summary>
        internal Node RationalExpressionStep()
        {
            if (!(Arg is Fraction fracArg))
            {
                return MakeError(new Explanation("Argument must be a fraction"));
            }

            // The step ends here when GetPolynomialDegree reports an error for the numerator.
            RationalNumber degreeOfNum = fracArg.Numerator.GetPolynomialDegree(WithRespectTo);
            if (degreeOfNum.Error)
            {
                return MakeError(degreeOfNum.Explanation);
            }

            RationalNumber degreeOfDenom = fracArg.Denominator.GetPolynomialDegree(WithRespectTo);
            // Denominators of degree above 5 are refused.
            if (degreeOfDenom.Error || degreeOfDenom.Value > 5)
            {
                return MakeError(degreeOfDenom.Explanation);
            }

            if (fracArg.Numerator.Equals(RationalNumber.Zero))
            {
                return (Integration) this.Apply(fracArg, x => x.ApplyLeftAnnihilator());
            }
            if (fracArg.Denominator.Equals(RationalNumber.One))
                return (Integration)this.Apply(fracArg, x => x.ApplyRightIdentity());

            // Reduction is used only when it succeeds and actually changes the fraction.
            if (!fracArg.ReduceAndApplyId(true).Error && !fracArg.ReduceAndApplyId(true).Equals(fracArg))
            {
                return (Integration) this.Apply(fracArg,  x => fracArg.ReduceAndApplyId(true));
            }

            var numConstant = Multiplication.MakeFromFactorArray(
                    fracArg.Numerator.EnumerateOver<Multiplication>()
                        .Where(x => !x.Any<Node>(y => y.Equals(WithRespectTo))).ToArray());

            // Example: 3/(x + 1) has the constant 3 and a degree-1 denominator, so 3 is factored
            // out first.
            if (!numConstant.Equals(RationalNumber.One) && degreeOfDenom.Equals(RationalNumber.One))
            {
                return (Integration) this.Apply(fracArg, x => x.FactorOut(numConstant));
            }


            if (degreeOfNum.Value < degreeOfDenom.Value)
            {
                // A numerator one degree below the denominator may be a multiple of the
                // denominator's derivative, so u = denominator is tried before partial fractions.
                if (degreeOfNum.Value == degreeOfDenom.Value - 1)
                {
                    Integration ret = ChangeVariables(fracArg.Denominator);
                    if(!(ret.Error))
                        return ret;
                }

                var integrableRetVal = PartialFractionsStep();
                if (integrableRetVal.Error)
                    return integrableRetVal;
                return integrableRetVal;
            }
            var integralToCheck = PolynomialDivisionStep();
            if (integralToCheck.Error)
                return integralToCheck;
            Addition integralWithSum = integralToCheck.SumRuleStep();
            return integralWithSum.Error ? integralToCheck : integralWithSum;
        }

        /// <summary>
        /// First tries a u-substitution that needs no solving for x. Failing that, it expands the
        /// integrand unless a power's base itself contains a power of a variable. If the expansion
        /// has more than 5 terms, substitution is tried again with solving allowed; otherwise the
        /// expanded or unchanged integral is returned.
        /// </summary>
        internal Integration ProductOfPolynomialsStep()
        {
            var polynomialChange = ChangeVariablesOptimally(false);
            if (!polynomialChange.Error && !polynomialChange.Equals(this))
                return polynomialChange;
            // Example: (x^2 + 1)^3·x is not expanded, since the base x^2 + 1 contains x^2. A lone
            // power, or an integral whose variable is a substitution variable, is still expanded.
            bool doNotExpand = Arg.Any<Exponentiation>(x => x.Base.Any<Exponentiation>(y => y.Any<Variable>())) &&
                               (!(Arg is Exponentiation)) && !(WithRespectTo is SubstitutionVariable);
            var ret = this;
            if (!doNotExpand)
            {
                ret = (Integration)this.Apply(Arg, x => x.ExpandCompletely());
            }
            if (ret.Arg.EnumerateOver<Addition>().Count() > 5)
            {
                polynomialChange = ChangeVariablesOptimally();
                if (!polynomialChange.Error && !polynomialChange.Equals(this))
                    return polynomialChange;
            }
            
            return ret;
        }

        /// <summary>
        /// Tries rules in a fixed order and returns the first that changes something: the constant
        /// rule, the constant multiple rule, the first applicable rule from the Integration match
        /// dictionary, then the best u-substitution.
        /// </summary>
        internal Node IntegrationStep()
        {
            var temp = ConstantRuleStep();
            if (!temp.Error)
                return temp;
            Node ret = ConstantMultipleRuleStep();
            if (!ret.Error)
                return ret;
            // x != this checks reference identity, and the Equals test after it rejects results
            // that are new objects but equal to this.
            ret = MatchDictionary.MatchDictionary.Integration.ApplyAll(this, WithRespectTo).FirstOrDefault(x => !x.Error && x != this);
            if (ret != null && !ret.Equals(this))
                return ret;
            var changeVar = ChangeVariablesOptimally();
            if (!(changeVar.Error) && !(changeVar.Equals(this)))
                return changeVar;
            return Node.MakeError("Can't integrate.");
        }

        /// <summary>
        /// Returns the first filtered substitution whose result the Integration match dictionary
        /// contains, tagged usub. It returns this when none qualifies, so callers test Equals(this)
        /// as well as Error.
        /// </summary>
        internal Integration ChangeVariablesOptimally(bool solveForX = true)
        {
            foreach (var changeVarCandidateInput in GetPotentialChangesOfVariableFiltered(solveForX))
            {
                if (MatchDictionary.MatchDictionary.Integration.Contains(changeVarCandidateInput))
                {
                    changeVarCandidateInput.IntegrationMethod = "usub";
                    return changeVarCandidateInput;
                }
            }
            return this;
        }

        /// <summary>
        /// First tries u = the base of each power, accepting it only if the match dictionary
        /// contains the result. Otherwise it factors the denominators of fractions whose numerator
        /// contains x and expands completely.
        /// </summary>
        internal Integration PolynomialStep()
        {
            foreach (var expo in Arg.Enumerate<Exponentiation>(true))
            {
                var changeOfVariablesMaybe = ChangeVariablesFiltered(expo.Base);
                if (!changeOfVariablesMaybe.Error)
                {
                    if (MatchDictionary.MatchDictionary.Integration.Contains(changeOfVariablesMaybe))
                    {
                        return changeOfVariablesMaybe;
                    }
                }
            }

            var expandedDenominators =
                Arg.ApplyCompletelyWhen<Fraction>(x => x.FactorDenominatorLeft(),
                    x => x.Numerator.Any<Node>(y => y.Equals(WithRespectTo)));
            // Applies the same guard as ProductOfPolynomialsStep against expanding nested powers.
            if (Arg.Any<Exponentiation>(x => x.Base.Any<Exponentiation>(y => y.Any<Variable>()))
                && !(Arg is Exponentiation) && !(WithRespectTo is SubstitutionVariable))
                return MakeError("Argument is too big to expand.");
            var argExpanded = expandedDenominators.ExpandCompletely();
            // The comparison is with the original integrand, so factoring denominators alone
            // already counts as a change.
            if (Arg.Equals(argExpanded))
            {
                return MakeError("Argument was already expanded.");
            }
            return (Integration)this.Apply(Arg, x => argExpanded);
        }

        internal Integration PolynomialTimesPowerOfXStep()
        {
            return (Integration) this.Apply(Arg, x => x.ExpandCompletely());
        }

        /// <summary>
        /// Checks IsIntegrable on every term first, so the split happens only when each part can be
        /// finished.
        /// </summary>
        internal Addition SumRuleStep()
        {
            if (Arg.EnumerateOver<Addition>().Any(x => !x.IsIntegrable(WithRespectTo)))
                return Addition.MakeError(
                    new Explanation("Cannot apply the sum rule to {0}, not integrable", Arg));
            return SumRuleAxiom();
        }

        internal Node IntegrateByPartsTwiceTrick()
        {
            Node ret = this;
            Multiplication multArg = Arg as Multiplication;
            if (multArg == null)
            {
                // A single power is split by factoring out its base, and any other non-product
                // becomes Arg·1, so the integrand has two factors.
                if (Arg is Exponentiation argExp)
                    ret = ret.Apply(Arg, x => x.FactorOut(argExp.Base));
                else
                    ret = ret.Apply(Arg, x => x.InsertMultiplicationRightIdentity());
                multArg = ((Integration)ret).Arg as Multiplication;
            }
            // The trig factor must be on the left so that it becomes u in IntegrateByPartsAxiom;
            // if only the right factor is trig, the factors are swapped.
            Trig cos = multArg.LeftChild as Trig;
            Trig sin = multArg.RightChild as Trig;
            if (cos == null && sin != null)
            {
                ret = ret.Apply(multArg, x => x.Commute());
                multArg = (Multiplication) ((Integration) ret).Arg;
                cos = multArg.LeftChild as Trig;
            }
            if (cos == null)
            {
                return
                    Fraction.MakeError(new Explanation(
                        "No sin or cos; can't do integrate by parts twice trick."));
            }
            ret = ((Integration) ret).IntegrateByPartsAxiom();


            //apply constant multiple rule and integrate by parts again
            ret =
                ret.ApplyRecursively<Integration>(
                    x => x.ConstantMultipleRuleStep());

            ret =
                (Addition)
                    ret.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep());
            // After the first round, the new integral is either the right child of the sum or the
            // right factor of a product there, depending on whether a constant was pulled out.
            Integration toIntegrateByPartsAgain = (Integration)(((Addition)ret).RightChild is Integration ? (Integration)((Addition)ret).RightChild : (Integration)((Multiplication)((Addition)ret).RightChild).RightChild);
            // Unlike terms are not combined, so the integral's shape stays recognisable for the
            // second round.
            SimplifyOptions so = new SimplifyOptions();
            so.CombineUnlikeTerms = false;
            ret = ret.Apply(toIntegrateByPartsAgain,
                x => x.ApplyCompletely<Node>(y => y.BasicSimplifyStep(so)));
            toIntegrateByPartsAgain = (Integration)(((Addition)ret).RightChild is Integration ? (Integration)((Addition)ret).RightChild : (Integration)((Multiplication)((Addition)ret).RightChild).RightChild);
            Node intArg = toIntegrateByPartsAgain.Arg;
            if (!(intArg is Multiplication))
            {
                ret = ret.Apply(toIntegrateByPartsAgain.Arg,
                    x => x.InsertMultiplicationRightIdentity());
                toIntegrateByPartsAgain = (Integration) (((Addition) ret).RightChild is Integration ? (Integration)((Addition) ret).RightChild : ((Multiplication)((Addition)ret).RightChild).RightChild);
                intArg = toIntegrateByPartsAgain.Arg;
            }
            
            cos = ((Multiplication) intArg).LeftChild as Trig;
            sin = ((Multiplication)intArg).RightChild as Trig;
            if (cos == null && sin != null)
            {
                ret = ret.Apply((Multiplication) intArg, x => x.Commute());
                toIntegrateByPartsAgain = (Integration)(((Addition)ret).RightChild is Integration ? (Integration)((Addition)ret).RightChild : (Integration)((Multiplication)((Addition)ret).RightChild).RightChild);
                intArg = toIntegrateByPartsAgain.Arg;
                cos = ((Multiplication)intArg).LeftChild as Trig;
            }
            if(cos==null)
            {
                return
                    Fraction.MakeError(new Explanation(
                        "No trig function; can't do integrate by parts twice trick."));
            }

            //really bad special cases
            if (toIntegrateByPartsAgain.Equals(new Integration(
                ((new Multiplication(new Sec(WithRespectTo), new Exponentiation(new Tan(WithRespectTo), 2)))),
                toIntegrateByPartsAgain.WithRespectTo)))
            {
                // For ∫sec x·tan^2 x, tan^2 is rewritten with Trig2ToOneMinusTrig2, expanded and
                // split. The part that is not this integral is integrated repeatedly instead of
                // doing parts a second time.
                Integration tempIntegral = toIntegrateByPartsAgain;
                tempIntegral = (Integration)tempIntegral.ApplyRecursively<Exponentiation>(x => x.Trig2ToOneMinusTrig2());
                tempIntegral = (Integration)tempIntegral.Apply(tempIntegral.Arg,
                    y => y.ExpandCompletely());
                Addition splitInt = tempIntegral
                    .SumRuleAxiom();
                // The sum is commuted so that its left part is the integral other than this one.
                if (splitInt.LeftChild.Equals(this))
                    splitInt = (Addition) splitInt.Commute();
                splitInt = (Addition)splitInt.Apply(splitInt.LeftChild,
                    y => y.ApplyRepeatedly<Node>(z => z.IntegrateWithSimplificationStep(false)));
                ret = ret.Apply(toIntegrateByPartsAgain, x => splitInt);
            }
            else
            {
                // Second round of integration by parts on the new integral.
                ret = ret.Apply(toIntegrateByPartsAgain,
            x => x.IntegrateByPartsAxiom());
            }

            ret =
                    ret.ApplyRecursively<Integration>(
                        x => x.ConstantMultipleRuleStep());

            ret =
                (Addition)
                    ret.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep());
            

            ret = ret.ApplyRecursively<Integration>(
                x =>
                    x.ApplyCompletely<Node>(
                        y => y.BasicSimplifyStep(so)));
            if (((Addition)ret).RightChild is Multiplication)
            {
                ret = ret.Apply((Multiplication) (((Addition)ret).RightChild), x => x.DistributeLeft());
            }
            var mulRightRightChild = ((Addition) ((Addition) ret).RightChild).RightChild;
            Multiplication mulRightRightCast = mulRightRightChild as Multiplication ??
                                               mulRightRightChild.InsertMultiplicationLeftIdentity();
            var integral = mulRightRightCast.RightChild as Integration;
            // The integral found is accepted if it equals this, or equals it after its product is
            // commuted.
            if (integral != null && (integral.Equals(this) ||
                (integral.Arg is Multiplication &&
                 integral.Apply(integral.Arg as Multiplication,
                     x => x.Commute()).Equals(this))))
            {
                RationalNumber coeff = mulRightRightCast.LeftChild as RationalNumber;
                    // The denominator is 1 - c evaluated; for example, c = -1/4 gives 5/4.
                    Node denominator =  new Addition(RationalNumber.One, coeff.Negate()).Evaluate();
                    Node numerator =
                        new Fraction(new Addition(((Addition) ret).LeftChild,
                            ((Addition) ((Addition) ret).RightChild).LeftChild), denominator);
                    numerator = numerator.SkipIntermediateSteps(ret,
                        new Explanation("Solving for {0}, we find that {0} = {1}.", this,
                            numerator));
                    // The solved expression is finished with C or the limits, like any other rule
                    // result.
                    numerator = InsertDoubleEvalOrConstantOfIntegration(numerator);
                    numerator.IntegrationMethod = "parts";
                    return numerator;
                
            }
            return MakeError("After doing IBP twice, the original integral was not found.");
        }

        internal Integration SimplifyArgStep()
        {
            return (Integration) this.Apply(Arg, x => x.Simplify());
        }

        /// <summary>
        /// Rewrites each radical that contains the variable as a power. Reference equality with
        /// this means no radical was rewritten.
        /// </summary>
        internal Node ConvertFromRadicalStep()
        {
            var nodeToReturn = this.ApplyRecursivelyWhen<Radical>(x => x.RadicalToExponentiation(),
                y => y.Any<Node>(z => z.Equals(WithRespectTo)));
            if (nodeToReturn == this)
            {
                return (Node.MakeError(new Explanation("Cannot convert from radicals.")));
            }
            return nodeToReturn;
        }

        /// <summary>
        /// Extends ArcsinAxiom to sqrt(a^2 + (-1)·b^2) where b is linear in the variable: u = b is
        /// substituted, the constant is pulled out, and ArcsinAxiom is applied to the inner
        /// integral. A bare variable b goes straight to ArcsinAxiom.
        /// </summary>
        internal Node ArcsinStep()
        {
            if (!(Arg is Fraction argFrac))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argFrac.Denominator is Radical argDenomRadical))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!argDenomRadical.Index.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomRadical.Radicand is Addition argDenomAddition))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomAddition.LeftChild is Exponentiation argDenomSquareTerm))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!argDenomSquareTerm.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomSquareTerm.Base.IsPositive()))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomAddition.RightChild is Multiplication argDenomNegXSquared))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!argDenomNegXSquared.LeftChild.Equals(RationalNumber.NegativeOne))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!(argDenomNegXSquared.RightChild is Exponentiation argDenomXSquaredTerm))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (!argDenomXSquaredTerm.Exponent.Equals(new RationalNumber(2)))
            {
                return Node.MakeError(new Explanation("Cannot apply arcsin rule to {0}", Arg));
            }
            if (argDenomXSquaredTerm.Base.Equals(WithRespectTo))
            {
                return ArcsinAxiom();
            }
            else if (argDenomXSquaredTerm.Base.IsPolynomialIn(WithRespectTo) &&
                     argDenomXSquaredTerm.Base.GetPolynomialDegree(WithRespectTo).Equals(RationalNumber.One))
            {
                Integration changeofvar = ChangeVariables(argDenomXSquaredTerm.Base);
                // A failed substitution is returned as the error result itself.
                if (changeofvar.Error)
                {
                    changeofvar.IntegrationMethod = "trig";
                    return changeofvar;
                }
                var constMult = changeofvar.ConstantMultipleRuleStep();
                // With no constant to pull out, ArcsinAxiom is applied directly to the substituted
                // integral.
                if(constMult.Error)
                {
                    changeofvar.IntegrationMethod = "trig";
                    return changeofvar.ArcsinAxiom();
                }
                changeofvar = constMult.RightChild as Integration;
                if (changeofvar == null)
                {
                    return Node.MakeError(new Explanation("Could not perform arcsin step."));

                }
                Node ret = constMult.Apply(changeofvar, x => changeofvar.ArcsinAxiom());
                ret.IntegrationMethod = "trig";
                return ret;
            }


            else return Node.MakeError(new Explanation("Could not perform arcsin step."));
        }

        /// <summary>
        /// Rewrites ∫a^(f + log g) as ∫a^f·a^(log g) and then as ∫a^f·g, giving two chained
        /// explanation steps. The second rewrite replaces the power of the log with the log's
        /// argument.
        /// </summary>
        internal Integration SplitExponentStep()
        {
            if (!(Arg is Exponentiation expArg))
                return MakeError(new Explanation("Argument is not an exponentiation."));
            if (!(expArg.Exponent is Addition add))
                return MakeError(new Explanation("Exponent is not an addition."));
            if (!(add.RightChild is Log log))
                return MakeError(new Explanation("Right child of the addition is not a log."));
            Node product1 = new Exponentiation(expArg.Base, add.LeftChild);
            Node product2 = new Exponentiation(expArg.Base, log);
            Node step1int = new Integration(new Multiplication(product1, product2), WithRespectTo, IsDefinite, LowerLimit, UpperLimit);
            step1int = ((Integration) step1int).SkipIntermediateSteps(this, 
                new Explanation("Rewrite {0} as {1}.", this, step1int));
            Node step2int = new Integration(new Multiplication(product1, log.Argument), WithRespectTo, IsDefinite, LowerLimit, UpperLimit);
            step2int = ((Integration) step2int).SkipIntermediateSteps(step1int,
                new Explanation("Rewrite {0} as {1}.", product2, log.Argument));
            return (Integration) step2int;
        }

        internal Integration ExpandNumeratorDistributeDenominator()
        {
            if (!(Arg is Fraction argFrac))
                return MakeError(new Explanation("Argument is not a fraction."));
            // Delegates to the fraction's own method and keeps the variable and limits.
            return (Integration) this.Apply(argFrac, x => x.ExpandNumeratorDistributeDenominator());
        }

        internal Integration ApplyPythagoreanIdentities()
        {
            // Applies the fraction-free Pythagorean rewrite to every sum in the integral.
            return (Integration) this.ApplyCompletely<Addition>(x => x.ApplyPythagoreanIdentity());
        }

        /// <summary>
        /// Performs the same rewrite as XToAPowerInDenominatorStep, f/d to f times d raised to -1,
        /// but for any power in the denominator and without dropping a leading 1.
        /// </summary>
        internal Node ExponentialInDenominatorStep()
        {
            if (!(Arg is Fraction argFrac))
            {
                return Node.MakeError(new Explanation("Cannot apply rule to {0}", Arg));
            }

            if (!(argFrac.Denominator is Exponentiation argDenomExp))
            {
                return Node.MakeError(new Explanation("Cannot apply rule to {0}", Arg));
            }
            var ret = this;
            ret = (Integration)ret.Apply(argFrac.Numerator, x => new Multiplication(x, Multiplication.RightIdentity));
            ret = (Integration)ret.Apply(argFrac.Denominator, x => new Multiplication(Multiplication.LeftIdentity, x));
            ret = (Integration)ret.Apply((Fraction)ret.Arg, x => x.SeparateFractions(true));
            ret = (Integration)ret.Apply((Fraction)((Multiplication)ret.Arg).RightChild,
                x => x.WriteAsReciprocalToNegOne());
            if (ret.Arg is Multiplication mul)
            {
                if (mul.LeftChild is Fraction frac)
                {
                    Node id = frac.ApplyRightIdentity();
                    // f/1 is replaced by f only when ApplyRightIdentity succeeds.
                    if (!id.Error)
                        ret = (Integration)ret.Apply(frac, x => id).SkipIntermediateSteps(ret);
                }
            }
            ret =
                (Integration)
                    ret.SkipIntermediateSteps(this,
                        new Explanation("Negate the exponent of {0} and move it out of the denominator.",
                            ((Fraction) Arg).Denominator));
            return ret;
        }

        /// <summary>
        /// Follows the same pattern as TrigIntegralPowerStep for the odd tan power rewrite,
        /// returning this unchanged when it does not apply.
        /// </summary>
        internal Integration IntegralOfTanToOddPowerStep()
        {
            if (Arg is Exponentiation argExp)
            {
                Node expArgReplaced = argExp.IntegralOfTanToOddPowerStep();
                if (!expArgReplaced.Error)
                {
                    Integration ret = (Integration)this.Apply(Arg, x => expArgReplaced);
                    ret.IntegrationMethod = "trig";
                    return ret;
                }
            }
            return this;
        }

        /// <summary>
        /// Matches exactly sin^3 x / cos x, rewrites the fraction with its own
        /// IntegratePowerOfSinOverCos, then substitutes u = cos x.
        /// </summary>
        internal Integration IntegratePowerOfSinOverCos()
        {
            if (!(Arg is Fraction argFrac))
            {
                return MakeError(new Explanation("Arg not fraction."));
            }
            if (!(argFrac.Numerator is Exponentiation denExp))
            {
                return MakeError(new Explanation("Numerator not exponentiation."));
            }
            if (!(denExp.Exponent is RationalNumber denExpRat) || denExpRat.Value != 3)
            {
                return MakeError(new Explanation("Bad exponent."));
            }
            if (!(denExp.Base is Sin denBaseSin) || !denBaseSin.Arg.Equals(WithRespectTo))
            {
                return MakeError(new Explanation("Bad base."));
            }
            if (!(argFrac.Denominator is Cos denomCosine) || !denomCosine.Arg.Equals(WithRespectTo))
            {
                return MakeError(new Explanation("Bad denominator."));
            }
            Integration ret = (Integration)this.Apply(argFrac, x => x.IntegratePowerOfSinOverCos());
            ret.IntegrationMethod = "trig";
            return ret.ChangeVariables(denomCosine);
        }
    }
}
