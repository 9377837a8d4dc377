/*
 * Partial Node logic that rewrites expressions toward polynomial form, extracts common monomial
 * factors and coefficients, moves negatives and rational exponents, and drives whole integration
 * and differentiation runs. The integration and differentiation drivers share one shape: reject
 * the input early if any Fraction or Exponentiation is undefined, repeatedly apply per-node step
 * methods until nothing changes, then run cleanup, sorting and substitution-variable passes. Each
 * rewrite returns a new step node, and explanations are attached with SkipIntermediateSteps or
 * MakeMoreDetail so the step history stays readable. Many helpers report failure through an Error
 * node rather than an exception, and callers test Error before keeping a result.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver.Solver2.Factors;
using Solver.Solver2.Operators;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2._0.Operators.UnaryOperators;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

#endregion

namespace Solver2
{
    //Contains all the necessary fields and methods needed to work with nodes
    //We use a layered approach with nodes composed of one or more other nodes
    abstract public partial class Node : ILatexable, IMathMLable, ISeoable, ISolverable
    {
        #region cloning

        /// <summary>
        /// Tolerant version of MakePolynomial: distribute, combine products, combine sums, then
        /// optionally sort. Each stage's result is kept only when it is not an Error node, so a
        /// failing stage leaves the previous form in place instead of ending the pipeline.
        /// </summary>
        internal Node TryMakePolynomial(bool sort = true)
        {
            var result = this;
            var newResult = result.DistributeCompletely();
            if (!newResult.Error)
                result = newResult;
            // Products are combined before sums, so the addition pass works on terms whose factors
            // are already merged.
            newResult = result.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep());
            if (!newResult.Error)
                result = newResult;
            newResult = result.ApplyCompletely<Addition>(x => x.MoveAndCombineStep());
            if (!newResult.Error)
                result = newResult;
            // IsolateCoefficients is applied unconditionally; its result is not checked for Error
            // like the other stages.
            result = result.IsolateCoefficients();
            if(sort)
            {
                // Sorting is skipped when the caller passes sort = false, leaving terms in
                // combination order.
                newResult = result.GetSortedForm();
                if (!newResult.Error)
                   result = newResult;
            }
            return result;
        }

        /// <summary>
        /// Same sequence as TryMakePolynomial but with no Error checks, so an Error from any stage
        /// flows straight into the next stage and out to the caller.
        /// </summary>
        internal Node MakePolynomial(bool sort = true)
        {
            var result = DistributeCompletely();
            result = result.ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep());
            result = result.ApplyCompletely<Addition>(x => x.MoveAndCombineStep());
            if (sort)
                result = result.GetSortedForm();
            return result;
        }

        /// <summary>
        /// The base rule treats a node as a polynomial exactly when it is a polynomial factor;
        /// subclasses override this.
        /// </summary>
        internal virtual bool IsPolynomial()
        {
            return IsPolyFactor();
        }

        //yes, this is asymetric.  for example 3/(1+x^2) is a rational expression,
        //but (1+x^2)/3 is not.
        internal bool IsRationalExpression()
        {
            // Only Fraction nodes can pass, so a plain polynomial such as 1+x^2 returns false here
            // even though it is a polynomial.
            var fraction = this as Fraction;
            if (fraction == null)
                return false;
            return fraction.Numerator.IsPolynomial() && fraction.Denominator.IsPolynomial();
        }

        internal virtual Node Negate()
        {
            // Negation is structural: the node is wrapped as -1 * this with no simplification, so
            // -(-x) becomes -1 * (-1 * x) until later passes combine it.
            return new Multiplication((Node)(-1), this);
        }
        

        //Returns null of a does not exist
        internal static Node MonomialGCD(Addition node)
        {
            // Finds the common monomial factor across the terms of a sum.
            return MonomialGCD(node.EnumerateOver<Addition>());
        }

        /// <summary>
        /// Folds the pairwise GCD left to right. An empty sequence returns null. The loop stops as
        /// soon as the running GCD equals one, because nothing can grow it again.
        /// </summary>
        internal static Node MonomialGCD(IEnumerable<Node> nodes)
        {
            Node gcd = null;
            foreach (var node in nodes)
            {
                if (gcd == null)
                    gcd = node;
                else
                    gcd = MonomialGCD(gcd, node);
                if (gcd.Equals(RationalNumber.One))
                    break;
            }
            return gcd;
        }

        internal static Node MonomialGCD(Node firstTerm, Node secondTerm)
        {
            // When exactly one term is a Fraction, only its numerator is compared. If both or
            // neither are fractions, the terms are used as given.
            var firstFraction = firstTerm as Fraction;
            var secondFraction = secondTerm as Fraction;
            if (firstFraction != null && secondFraction == null)
                firstTerm = firstFraction.Numerator;
            if (secondFraction != null && firstFraction == null)
                secondTerm = secondFraction.Numerator;

            // gcd starts at one. The first flag makes the first shared factor replace that one
            // instead of being multiplied onto it; later shared factors are multiplied in.
            Node gcd = RationalNumber.One;
            bool first = true;

            //extract the gcd
            foreach (var a in firstTerm.EnumerateOver<Multiplication>())
            {
                // Each factor of the first term is matched against the factors of the second term.
                // The break after a match means each factor of the first term contributes at most
                // once.
                foreach (var b in secondTerm.EnumerateOver<Multiplication>())
                {
                    //NUMBERS
                    if (a is RationalNumber && b is RationalNumber)
                    {
                        if (first)
                        {
                            gcd = GCD(a, b);
                            first = false;
                        }
                        else
                        {
                            gcd *= GCD(a, b);
                        }
                        break;
                    }
                    // Same-base powers are compared through their exponents. A bare factor such as
                    // x is given an explicit exponent of one first, so x and x^3 both look like
                    // powers.
                    if (a.IsPowerOfSameTree(b))
                    {
                        var aExponentiation = a as Exponentiation ?? a.InsertExponentiationRightIdentity();
                        var bExponentiation = b as Exponentiation ?? b.InsertExponentiationRightIdentity();
                        if (aExponentiation.Exponent is RationalNumber && bExponentiation.Exponent is RationalNumber)
                        {
                            // Rational exponents take the minimum. For x^3 and x^5 the minimum is
                            // 3, giving x^3. For x and x^2 the minimum is 1, so the bare base x is
                            // used rather than x^1.
                            var retExp =
                                RationalNumber.Min((RationalNumber)aExponentiation.Exponent,
                                    (RationalNumber)bExponentiation.Exponent);

                            Node ret = retExp.Equals(RationalNumber.One)
                                ? aExponentiation.Base
                                : new Exponentiation(aExponentiation.Base, retExp);

                            if (first)
                            {
                                gcd = ret;
                                first = false;
                            }
                            else
                            {
                                gcd *= ret;
                            }
                            break;
                        }
                        // Same base but a non-real exponent cannot be ordered, so this pair is
                        // skipped and the next factor of the second term is tried.
                        if (!aExponentiation.Exponent.IsReal() || !bExponentiation.Exponent.IsReal())
                            continue;
                            
                        // Symbolic but real exponents are compared with the general Min, and the
                        // same rule collapses an exponent of one to the bare base.
                        var retExp2 = Min(aExponentiation.Exponent, bExponentiation.Exponent);
                        var ret2 = retExp2.Equals(RationalNumber.One)
                            ? aExponentiation.Base
                            : new Exponentiation(aExponentiation.Base, retExp2);

                        if (first)
                        {
                            gcd = ret2;
                            first = false;
                        }
                        else
                        {
                            gcd *= ret2;
                        }
                        break;
                    }
                    // Identical non-power factors are multiplied straight into the running GCD.
                    if (a.Equals(b))
                    {
                        gcd *= a;
                        break;
                    }
                }
            }

            // Removes multiplications by one left over from the initial value of one or from the
            // *= steps.
            gcd = gcd.ApplyCompletely<Multiplication>(x => x.ApplyLeftOrRightIdentity());

            return gcd;
        }


        /// <summary>
        /// When withRespectTo is null, a node with no Variable and no Imaginary is its own
        /// coefficient. Otherwise only that one variable counts, so 3*y*x with respect to x still
        /// contains y.
        /// </summary>
        internal Node GetCoefficient(Node withRespectTo = null)
        {
            if (withRespectTo == null)
            {
                if (!Any<Variable>() && !Any<Imaginary>())
                    return this;
            }
            else
            {
                if (!Any<Variable>(x => x.Equals(withRespectTo)))
                    return this;
            }
            // Coefficient logic only looks at the shape of the node. A Variable or power counts as
            // 1, and a product uses only its left child, so 3*x gives 3. This relies on the number
            // sitting on the left, as IsolateCoefficients arranges.
            var rationalNumber = this as RationalNumber;
            if (rationalNumber != null)
                return rationalNumber;
            if (this is Variable || this is Exponentiation)
                return 1;
            var multiplication = this as Multiplication;
            if (multiplication != null)
                return multiplication.LeftChild.GetCoefficient(withRespectTo).MakeRationalNumber();
            var fraction = this as Fraction;
            // A fraction's coefficient is the ratio of the part coefficients. For (3*x)/4, the
            // numerator gives 3 and the denominator 4 has no variable so it returns itself, giving
            // 3/4 after MakeRationalNumber.
            if (fraction != null)
                return new Fraction(fraction.LeftChild.GetCoefficient(withRespectTo),
                        fraction.RightChild.GetCoefficient(withRespectTo)).MakeRationalNumber();
            // Any other node type with a variable falls back to a coefficient of one.
            return RationalNumber.One;
        }

        /// <summary>
        /// Expects the sum's terms in descending degree with the highest-degree term first. It
        /// inserts 0*x^i placeholders for each missing degree so the list has one term per degree.
        /// </summary>
        internal Node AddZeroCoefficientsToPoly(Variable wrt)
        {
            var nodes = EnumerateOver<Addition>().ToList();

            var maxDegree = (int) nodes[0].GetPolynomialDegree(wrt).Value;
            int currIndex = 1;

            // Trace for x^3+2x+1: nodes are [x^3, 2x, 1] and maxDegree is 3. At i=2 the term at
            // index 1 has degree 1 < 2, so 0*x^2 is inserted there. At i=1 and i=0 the degrees
            // match. The result is x^3+0*x^2+2x+1.
            for (var i = maxDegree - 1; i >= 0; i--)
            {
                // Past the end of the list the degree stays int.MinValue, so every remaining lower
                // degree is appended. For example, x^2 becomes x^2+0*x+0.
                int nodeDegree = int.MinValue;
                if (currIndex < nodes.Count())
                {
                    nodeDegree = (int) nodes[currIndex].GetPolynomialDegree(wrt).Value;
                }
                if (nodeDegree < i)
                {
                    Node newNode;
                    // Degree 0 is written as a bare zero and degree 1 as 0*wrt, so no x^0 or x^1
                    // appears.
                    if (i == 0)
                    {
                        newNode = RationalNumber.Zero;
                    }
                    else if (i == 1)
                    {
                        newNode = new Multiplication(RationalNumber.Zero, wrt);
                    }
                    else
                    {
                        newNode = new Multiplication(RationalNumber.Zero, new Exponentiation(wrt, i));
                    }
                    nodes.Insert(currIndex, newNode);     
                }
                currIndex++;
            }
            return Addition.MakeFromList(nodes);
        }

        /// <summary>
        /// Base rule: only an exponent of one can always be written, as this^1. Any other n yields
        /// an Error Exponentiation that subclasses may improve on.
        /// </summary>
        internal virtual Exponentiation WriteWithRationalExponent(RationalNumber n, SimplifyOptions so = null)
        {
            if (n.Equals(RationalNumber.One))
                return InsertExponentiationRightIdentity();
            return
                Exponentiation.MakeError(new Explanation("Can not raise {0} to {1}", this, n));
        }

        internal Multiplication WriteAsNegativeWithRationalExponent(RationalNumber n, SimplifyOptions so = null)
        {
            // Splits off -1 and tries to rewrite the remaining factor with exponent n. original is
            // captured before the Error check and is compared by reference afterwards.
            var step = FactorOut(RationalNumber.NegativeOne);
            var original = step.RightChild;
            if (step.Error) return step;
            
            var writeAttempt = step.RightChild.WriteWithRationalExponent(n, so);
            if (!writeAttempt.Error)
            {
                // Apply is only called when the rewrite produced a different object, so an
                // unchanged factor keeps its reference and the comparison below can detect that
                // nothing happened.
                if (writeAttempt != step.RightChild)
                {
                    step = (Multiplication)step.Apply(step.RightChild, x => writeAttempt);
                }
            }
            else
            {
                // A failed rewrite is reported as an Error Multiplication that carries the
                // rewrite's explanation.
                return Multiplication.MakeError(writeAttempt.Explanation);
            }
            step = step.SetImpliedNegativeOne();
            var current = step.RightChild;
            // Reference equality means no rewrite took place, so the result only records that the
            // node already had exponent n.
            if (original == current)
                return
                    (Multiplication)
                        SkipIntermediateSteps(this, new Explanation("{0} is already written with an exponent of {1}.", original, n));
            
            return
                (Multiplication)
                    step.SkipIntermediateSteps(this, new Explanation("Rewrite {0} as {1}.", original, current), DifficultyMap.WriteRationalAsExponet);
        }

        internal Multiplication FactorOutNegative()
        {
            // Factors out -1, marks it as an implied negative one, and collapses the intermediate
            // steps into one "Factor out negative." step.
            return (Multiplication)FactorOut((Node)(-1)).SetImpliedNegativeOne().SkipIntermediateSteps(this, new Explanation("Factor out negative."), DifficultyMap.FactorOut);
        }


        /// <summary>
        /// Base rule always fails; node types that can factor out a power override this.
        /// </summary>
        internal virtual Multiplication FactorOutPower(RationalNumber n, SimplifyOptions so = null)
        {
            return
                Multiplication.MakeError(new Explanation("Can not factor out {0} power from {1}.", n, this));
        }



        internal Node WriteAsPowerOrFactorOutPowerOrThis(RationalNumber n, SimplifyOptions so = null)
        {
            // Tries writing with exponent n, then factoring out the n-th power. If both give Error
            // the node itself is returned, so the caller never receives an Error from these two
            // attempts.
            Node step = WriteWithRationalExponent(n, so);
            if (step.Error)
            {
                step = FactorOutPower(n, so);
                if (step.Error)
                {
                    return this;
                }
            }
            return step;
        }

        /// <summary>
        /// Each child is replaced inside the running copy currNode, so rearrangements accumulate.
        /// Overrides add their own rule for the node itself.
        /// </summary>
        internal virtual Node ForceArrange()
        {
            var currNode = this;
            // We need to do the children even if the current node doesn't have a rule for arranging
            // For example, we want to arrange (3+x)^4 to the power of 4. 
            foreach (var node in Children())
            {
                currNode = currNode.Apply(node, x => x.ForceArrange());
            }
            return currNode;
        }

        /// <summary>
        /// No-op default; the node is returned unchanged unless a subclass overrides it.
        /// </summary>
        internal virtual Node SortAndFactorLeadingNegativeStep(bool descend = true)
        {
            return this;
        }

        internal Node ForceArrangeAndFactorLeadingNegativeStep()
        {
            // After arranging, a leading negative is pulled out as -1 with
            // SetImpliedNegativeOne(false), unlike FactorOutNegative, which uses the default
            // argument.
            var curr = ForceArrange();
            if (curr.HasLeadingNegative())
            {
                curr = curr.FactorOut(RationalNumber.NegativeOne).SetImpliedNegativeOne(false);
            }
            return curr;
        }

        internal virtual Node RemoveNegative()
        {
            // Pulls out -1 without checking HasLeadingNegative first.
            return FactorOut(RationalNumber.NegativeOne).SetImpliedNegativeOne(false);
        }


        /// <summary>
        /// No-op default for node types with no negative ones to merge.
        /// </summary>
        internal virtual Node CombineNegativeOnesStep(SimplifyOptions so = null)
        {
            return this;
        }

        internal virtual Node WithSeparatedLeadingNumber()
        {
            // Default gives every node an explicit leading number by writing it as 1 * this.
            return InsertMultiplicationLeftIdentity();
        }

        /// <summary>
        /// Returns the first result that is non-null, not the same reference as the input, and not
        /// an Error. If the node is not a T, or no function succeeds, the node itself is returned.
        /// </summary>
        internal Node TryFunctions<T>(params Func<T, Node>[] funcs)
            where T : Node
        {
            var node = this as T;
            if (node == null) return this;
            foreach (var func in funcs)
            {
                var result = func(node);
                if (result != null && result != node && !result.Error) return result;
            }
            return this;
        }

        /// <summary>
        /// Summary: Used to determine the type of a node disregarding if node is in the form of -1 * "node".
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        internal bool IsTypeIgnoreNegative<T>() where T : Node
        {
            // The negative is only looked through when the product is flagged ImpliedNegativeOne
            // and its left child is -1. An explicit -1*x is tested as a Multiplication.
            var node2 = this as Multiplication;
            if (node2 != null && node2.ImpliedNegativeOne && node2.LeftChild.Equals(RationalNumber.NegativeOne))
                return (node2.RightChild as T) != null;
            return (this as T) != null;
        }

        /// <summary>
        /// Summary: Ignores if the node is negative and determines if its the appropriate type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        internal T AsTypeIgnoreNegative<T>() where T : Node
        {
            // Same test as IsTypeIgnoreNegative, but it returns the inner node cast to T, or null
            // when the type does not match.
            var node2 = this as Multiplication;
            if (node2 != null && node2.ImpliedNegativeOne && node2.LeftChild.Equals(RationalNumber.NegativeOne))
                return node2.RightChild as T;
            return this as T;
        }

        #endregion

        #region Integration

        /// <summary>
        /// Static, so one value is shared by every Node.
        /// </summary>
        internal static IEnumerable<object> COLLECTION { get; set; }

        //returns an integration operator that can then be simplified more
        //as part of the larger routine.
        internal Node Integrate(Variable withRespectTo)
        {
            // A null variable defaults to x.
            if (withRespectTo == null)
                withRespectTo = new Variable("x");
            // The work is done by the Integration node's own Integrate call; this method only
            // wraps the node and starts the explanation chain.
            var story = new Integration(this, withRespectTo, false,
                    explanation: new Explanation("-----Begin integration-----")).Integrate();
            return story;
        }

        internal Node Integrate(bool definite = false)
        {
            var story = this;


            //check for undefined expressions
            var expCheck = ApplyCompletely<Fraction>(x => x.CheckIfUndefined());
            // An undefined fraction ends integration at once. The returned clone carries the
            // reason why the expression is undefined as its explanation.
            if (expCheck.Status == StatusEnum.Undefined)
            {
                story = expCheck;
                story = story.Clone();
                story.Explanation = expCheck.UndefinedExplanation;
                return story;
            }

            // Fractions are checked before exponentiations, so a node undefined in both ways
            // reports the fraction's reason.
            expCheck = ApplyCompletely<Exponentiation>(x => x.CheckIfUndefined());
            if (expCheck.Status == StatusEnum.Undefined)
            {
                story = expCheck;
                story = story.Clone();
                story.Explanation = expCheck.UndefinedExplanation;
                return story;
            }

            //separate everything into smaller packets until everything can't get aproper integrals they are known of
            story = story.ApplyRepeatedly<Node>(prev => prev.IntegrateWithSimplificationStep(definite));
            story = story.ApplyCompletely<Exponentiation>(x => x.DistributeRight());
            
            //need this for formality, it squashes constand exp like x^2^2^2^2^2 into x^32 so it can be integrated by linearity.
            // Additionally simplifies stuff.
            if (definite)
            {
                // Only definite integrals get this extra basic simplification pass before the
                // second run.
                story = story.ApplyCompletely<Node>(x => x.BasicSimplifyStep());
            }
            //now after the powers are distributed apply the next step.
            story = story.ApplyRepeatedly<Node>(prev => prev.IntegrateWithSimplificationStep(definite));

            //at this point everything should be a sum of products all subs should be swapped out.
            //and there may be evaluate integrals hanging around.
            story = story.ApplyCompletely<DoubleEvaluation>(x => x.SubstituteIn());

            // Indefinite results get one more integration-step pass. Definite ones are simplified
            // with log combining turned off.
            if (!definite)
            {
                story = story.ApplyCompletely<Node>(x => x.IntegrateWithSimplificationStep());
            }
            else
            {
                var so = new SimplifyOptions {DontCombineLog = true};
                story = story.ApplyCompletely<Node>(x => x.Simplify(so));
            }
            
            //by this point everything should be integrated.
            story = story.ConstantsOfIntegrationCleanup();

            //More just basic simplification cleanup work.  This needs to be run before rational function preparation.
            //as for some reason hidden branches can be created by rationalFunction Preparation routines which sometimes
            //breaks everything. :( 
            if (!story.Any<Integration>())
            {
                // Cleanup only runs when no Integration node is left, because it also substitutes
                // out substitution variables.
                var so = new SimplifyOptions {DontCombineLog = true};
                story = story.IntegrationCleanup(so);
            }

                

            //Add final cleanup steps.
            if (story.Any<Fraction>())
            {
                
                // Fraction simplification is skipped whenever a Log is present; coefficients are
                // isolated in either case.
                if (!story.Any<Log>())
                {
                    story = story.ApplyCompletely<Fraction>(
                        x => x.ApplyCompletely<Fraction>(y => y.SimplifyStep()));                    
                }

                story = story.IsolateCoefficients();
            }

            //modifies current subs to give prettier output, used for formatting reasons.
            SubstitutionVariable.Cleanup(story);

            // Walks back through StepParent to find the latest step that still contained an
            // Integration; last ends as the step right after it. If story is that step, or one or
            // two steps after it, nothing changes. With a longer tail, the tail from last to story
            // is passed to MakeMoreDetail as "Simplify the answer."
            var last = story;
            for (var parent = story; parent != null; parent = parent.StepParent)
            {
                if (parent.Any<Integration>())
                {
                    if (story == last || story.StepParent == last)
                        break;
                    story = story.MakeMoreDetail(last, new Explanation("Simplify the answer."), DifficultyMap.Unknown, true);
                    break;
                }
                last = parent;
            }


            //hopefully it is now done, but if it's not we give back the initial input.
            if (!story.Any<Integration>())
                return story;

            // An Integration still present means the attempt failed, and the unchanged input is
            // returned.
            return this;
        }

        internal Node ConstantsOfIntegrationCleanup()
        {
            var story = this;

            // Substitution variables named C are the constants of integration collected from
            // separate terms.
            var constOfInt = story.Enumerate<SubstitutionVariable>(true).Where(x => x.Name == "C").ToList();
            if (constOfInt.Count() >= 1)
            {
                // Every C is removed from the sums, then one plain Variable C is added to the
                // whole result, so several constants become one.
                story = story.ApplyCompletely<Addition>(x => x.RemoveConstantOfIntegration());
                story += new Variable("C");
                var finalExplanation = new Explanation("Rewrite {0} with a single constant of integration.", this);
                // The explanation wording depends on whether there was one constant or several.
                // Either way the intermediate steps are collapsed into a single step.
                if (constOfInt.Count() == 1)
                    finalExplanation = new Explanation("Rewrite {0} as {1}.", this, story);
                story = story.SkipIntermediateSteps(this, finalExplanation, DifficultyMap.IntegrationCleanup);
            }
            return story;
        }


        //Returns an answer that is made into polynomio
        internal Node IntegrationCleanup(SimplifyOptions so = null)
        {
            var story = this;

            // Simplifies inside trig arguments first, so ExactValue sees simplified arguments.
            // Radicals are then simplified, followed by the whole tree.
            story = story.ApplyCompletely<Trig>(x => x.ApplyCompletely<Node>(y => y.BasicSimplifyStep()));


            story = story.ApplyCompletely<Trig>(x => x.ExactValue());
            story = story.ApplyCompletely<Radical>(x => x.ApplyCompletely<Node>(y => y.SimplifyStep()));
            story = story.ApplyCompletely<Node>(x => x.BasicSimplifyStep(so));

            // Only a top-level Fraction is sorted and stripped of negatives.
            if (story is Fraction)
                story = ((Fraction)story).SortAndEliminateNegatives(so);
            
            // Every substitution variable except the constant C is substituted back out. The while
            // loop re-enumerates until no such variable remains.
            while (story.Any<SubstitutionVariable>(x => x.Name != "C"))
            {
                foreach (var key in story.Enumerate<SubstitutionVariable>(true))
                {
                    if (key.Name != "C")
                        story = SubstitutionVariable.SubstituteOut(key, story);
                }
            }
            return story;
        }

        #endregion

        #region Differentiation

        public Node Differentiate(string withRespectTo, string functionOfWithRespectTo = "", string replaceFowrtWith = "")
        {
            // Empty strings mean "not given". A replacement name is only used when a function name
            // is also given; otherwise it is dropped.
            if (functionOfWithRespectTo != "" && replaceFowrtWith != "")
                return Differentiate(new Variable(withRespectTo), new Variable(functionOfWithRespectTo), new Variable(replaceFowrtWith));
            if (functionOfWithRespectTo != "")
                return Differentiate(new Variable(withRespectTo), new Variable(functionOfWithRespectTo));
            return Differentiate(new Variable(withRespectTo));
        }

        internal Node Differentiate(Variable withRespectTo = null, Variable functionOfWithRespectTo = null, Variable replaceFowrtWith = null, Explanation expl = null)
        {
            // A null variable defaults to x, built through Make.
            if (withRespectTo == null)
                withRespectTo = (Variable)Make("x");
            return
                DoDifferentiation(
                    new Differentiation(this, withRespectTo, functionOfWithRespectTo,
                        explanation: expl ?? new Explanation("-----Begin differentiation-----")), replaceFowrtWith);
        }

        internal static Node DoDifferentiation(Differentiation differentiation, Variable replaceFowrtWith = null)
        {
            Node story = differentiation;
            var withRespectTo = differentiation.WithRespectTo;
            var fnToDifferentiate = differentiation.Arg;

            //check for undefined expressions
            var expCheck = fnToDifferentiate.ApplyCompletely<Fraction>(x => x.CheckIfUndefined());
            // As in Integrate, an undefined fraction or power ends the work. Here the undefined
            // form replaces the argument inside the Differentiation node instead of becoming the
            // whole result.
            if (expCheck.Status == StatusEnum.Undefined)
            {
                story = story.Apply(fnToDifferentiate, x => expCheck);
                story = story.Clone();
                story.Explanation = expCheck.UndefinedExplanation;
                return story;
            }
            expCheck = fnToDifferentiate.ApplyCompletely<Exponentiation>(x => x.CheckIfUndefined());
            if (expCheck.Status == StatusEnum.Undefined)
            {
                story = story.Apply(fnToDifferentiate, x => expCheck);
                story = story.Clone();
                story.Explanation = expCheck.UndefinedExplanation;
                return story;
            }

            story = story.DifferentiationPreprocess(withRespectTo);
            // True only when at least one power exists and every exponent has a leading negative.
            // It is recorded after preprocessing and used below to decide whether to rewrite
            // negative exponents.
            var wasLeadingNegativeExpon = story.Any<Exponentiation>(x => x.Exponent.HasLeadingNegative()) &&
                                          !story.Any<Exponentiation>(x => !x.Exponent.HasLeadingNegative());

            // A sum is split by the sum rule and each term is differentiated and simplified on its
            // own. Any other argument goes through the general step to a fixed point.
            if (fnToDifferentiate is Addition)
            {
                story = story.ApplyRecursively<Differentiation>(x => x.SumRuleStep());
                story =
                    story.ApplyCompletely<Differentiation>(
                        x => x.DifferentiateTermAndSimplify());
            }
            else
            {
                story = story.ApplyRepeatedly<Node>(prev => prev.DifferentiateWithSimplificationStep());
            }

            // Negative exponents created during differentiation are turned positive. Inputs whose
            // exponents were all negative keep that form.
            if (story.Any<Exponentiation>(x => x.Exponent.HasLeadingNegative()) && !wasLeadingNegativeExpon)
            {
                story = story.ApplyCompletely<Exponentiation>(x => x.NegativeExponentToPositiveExponent());
            }

            Node newFn = story.ApplyCompletely<Exponentiation>(x => x.DistributeRight());
            newFn = newFn.ApplyCompletely<Multiplication>(x => x.MultiplyThrough(false));

            // A leading implied -1 is ignored here, so a negated fraction still gets its numerator
            // and denominator cleaned separately as polynomials in the variable.
            var fraction = newFn.AsTypeIgnoreNegative<Fraction>();
            if (fraction != null)
            {
                newFn = newFn.Apply(fraction.Numerator, x => x.PolynomialCleanup(withRespectTo));
                newFn = newFn.Apply(fraction.Denominator, x => x.PolynomialCleanup(withRespectTo));
            }
            else
            {
                newFn = newFn.PolynomialCleanup(withRespectTo);
            }

            newFn = newFn.ApplyRepeatedly<Node>(x => x.DifferentiateWithSimplificationStep());
            // This second check uses a plain cast, so a fraction with a leading -1 factor is not
            // sorted here.
            fraction = newFn as Fraction;
            if (fraction != null)
                newFn = fraction.SortAndEliminateNegatives();
                
            //Subs out subs that are not C to give prettier output, used for formatting reasons.
            SubstitutionVariable.Cleanup(newFn);
            // The final sorted form is linked to story through MakeMoreDetail under the single
            // explanation "Simplify."
            newFn = newFn.GetSortedForm(true);
            newFn = newFn.MakeMoreDetail(story, new Explanation("Simplify."));
            return newFn;
        }
        #endregion

        
    }
}
