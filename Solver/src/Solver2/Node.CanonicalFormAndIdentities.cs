/*
 * Part of Node that puts expressions in canonical order, performs single simplification steps on
 * products of Gaussian integers and of square-root binomials, finds rationalizers and polynomial
 * indeterminates, and verifies trigonometric identities. VerifyIdentity first tests both sides
 * numerically with IsIdentity. It then runs a bounded best-first search (SearchTrigStrategies)
 * from the longer side toward the other and retries from the shorter side if needed. Next it
 * converts what remains to sines and cosines and simplifies both sides. Finally it joins the two
 * step chains through StepParent so one node carries the whole derivation.
 * AreAlgebraicallyEquivalent is the numeric test the search uses to decide when it has reached the
 * goal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver.Solver2;
using Solver2._0;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2.Parser;
using static System.Int32;
using Fraction = Solver2.Operators.BinaryOperators.Fraction;

namespace Solver2
{
    public abstract partial class Node: ILatexable, IMathMLable, ISeoable, ISolverable
    {
        virtual internal bool IsPolyInTanWithDerivative(Variable x) { return false; }

        virtual internal bool IsPolyInSinWithDerivative(Variable x) { return false; }

        /// <summary>
        /// Default for node types without their own reciprocal rule: InsertFractionRightIdentity
        /// rewrites the node, and the reciprocal is then taken from the node it returns. Ending the
        /// call depends on that result's type overriding this method.
        /// </summary>
        virtual internal Node GetReciprocal()
        {
            return InsertFractionRightIdentity().GetReciprocal();
        }

        /// <summary>
        /// Recursive normalisation, so equal expressions written in different orders end up in the
        /// same shape. Sums and products are treated as flat lists of operands: each operand is
        /// canonicalised, then the list is sorted with a type-specific comparer. Other nodes have
        /// their children canonicalised in place.
        /// </summary>
        public virtual Node GetCanonicalForm()
        {
            Addition addition = this as Addition;
            if (addition != null)
            {
                foreach (var node in addition.EnumerateOver<Addition>())
                {
                    // Apply returns a new tree, so the running result is reassigned and cast back
                    // each time. Canonicalising each term before sorting means the comparer only
                    // ever sees canonical terms.
                    addition = (Addition)addition.Apply(node, x => x.GetCanonicalForm());
                }
                return addition.SortBy<Addition>(CanonicalFormTerms.Comparer());
            }

            Multiplication multiplication = this as Multiplication;
            if (multiplication != null)
            {
                foreach (var node in multiplication.EnumerateOver<Multiplication>())
                {
                    multiplication = (Multiplication)multiplication.Apply(node, x => x.GetCanonicalForm());
                }
                // Factors use a different comparer from terms, so a product's factor order and a
                // sum's term order follow separate rules.
                return multiplication.SortBy<Multiplication>(FactorsInTermCanonical.Comparer());
            }

            RationalNumber rationalNumber = this as RationalNumber;
            if (rationalNumber != null)
            {
                // Rational numbers are leaves; only their written form is normalised.
                return rationalNumber.TrimTrialingZeros();
            }

            // Fallback for every other node type: each direct child is replaced by its canonical
            // form, and the node's own operand order is kept.
            Node node2 = this;
            foreach (var child in Children())
            {
                node2 = node2.Apply(child, x => x.GetCanonicalForm());
            }
            return node2;
        }

        /// <summary>
        /// True for a fraction of two positive integer rationals, optionally under a leading
        /// negation, since AsTypeIgnoreNegative looks through it. For example, -(3/4) and 3/4 pass,
        /// but 3/x, 3.5/2 and 3/(-4) fail.
        /// </summary>
        public bool IsQuotientOfIntegers()
        {
            var quotient = AsTypeIgnoreNegative<Fraction>();
            if (quotient == null)
            {
                return false;
            }

            var numerator = quotient.Numerator as RationalNumber;
            var denominator = quotient.Denominator as RationalNumber;

            return numerator != null && numerator.IsInteger() && numerator.IsPositive()
                   &&
                   denominator != null && denominator.IsInteger() && denominator.IsPositive();
        }

        /// <summary>
        /// One step of Gaussian-integer simplification on a product. The first qualifying factor
        /// that is a power of an expression containing i is simplified on its own. Otherwise two
        /// factors that are each i or a sum containing i are made adjacent and their sub-product is
        /// simplified. For example, (1+i)·x·(2−i) has (1+i) and (2−i) grouped and multiplied.
        /// </summary>
        internal Node SimplifyGaussianIntegerStep()
        {
            var terms = this.EnumerateOver<Multiplication>().ToList();

            for (var i = 0; i < terms.Count; i++)
            {
                if (terms[i].IsGaussianInteger())
                {
                    var termI = terms[i] as Exponentiation;
                    if (termI != null)
                    {
                        if (termI.Base.Any(x => x.Equals(Imaginary.Unit))
                            &&
                            ((RationalNumber)termI.Exponent).Value > 1
                            )
                        {
                            return this.Apply(terms[i], x => x.Simplify());
                        }
                    }

                    var multiplication = this as Multiplication;
                    if (multiplication != null)
                    {
                        var addition1 = terms[i] as Addition;
                        // Only i itself or a sum containing i can start a pair. Plain integers and
                        // powers are skipped, because multiplying them gives no i·i to reduce.
                        if (!terms[i].Equals(Imaginary.Unit) && (addition1 == null || !terms[i].Any(x => x.Equals(Imaginary.Unit))))
                        {
                            continue;
                        }

                        // Pairs are searched left to right, and the first later partner found is
                        // used. A step therefore combines exactly two factors, and the caller is
                        // expected to repeat the step.
                        for (var j = i + 1; j < terms.Count; j++)
                        {
                            var addition2 = terms[j] as Addition;
                            if (!terms[j].Equals(Imaginary.Unit) && (addition2 == null || !addition2.Any(x => x.Equals(Imaginary.Unit))))
                            {
                                continue;
                            }

                            // MoveLeftUntilGrouped brings terms[j] next to terms[i]. The moves are
                            // collapsed into one explained step, so the output shows a single
                            // grouping step.
                            var factored =
                                (Multiplication)
                                    multiplication.MoveLeftUntilGrouped(terms[j], terms[i])
                                        .SkipIntermediateSteps(this, new Explanation("Group {0} and {1} together.", terms[j], terms[i]));

                            // After grouping, the two factors share a parent product, and only
                            // that parent is simplified, not the whole expression.
                            return factored.Apply((Multiplication)factored.GetParentOf(terms[i]), x => x.Simplify());
                        }
                    }
                }
            }

            // Returned when no factor qualifies or no partner exists; callers test Error to detect
            // this.
            return MakeError(new Explanation("Could not find a node to expand."));
        }

        /// <summary>
        /// Recursive membership test. It accepts integer rationals, i, sums and products whose
        /// children all qualify, and powers with a positive integer exponent over a qualifying
        /// base. For example, 3+2i and (1+i)^2 pass, while 1.5, i^(-1) and a quotient such as i/2
        /// fail.
        /// </summary>
        internal bool IsGaussianInteger()
        {
            var number = this as RationalNumber;
            if (number != null)
            {
                if (number.IsInteger())
                {
                    return true;
                }
                return false;
            }

            if (Equals(Imaginary.Unit))
            {
                return true;
            }

            if (this is Addition || this is Multiplication)
            {
                return Children().All(x => x.IsGaussianInteger());
            }

            var exponentiation = this as Exponentiation;
            if (exponentiation != null)
            {
                var exponent = exponentiation.Exponent as RationalNumber;
                if ((exponent != null && exponent.IsInteger() && exponent.IsPositive()) && exponentiation.Base.IsGaussianInteger())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns what a denominator is multiplied by to clear its radical. For an n-th root with
        /// a rational index the factor is the root raised to n−1. Index 2 gives exponent 1, so the
        /// radical itself is returned, since √a·√a = a. Index 3 gives the root squared. Sums use
        /// their radical conjugate.
        /// </summary>
        internal Node GetRationalizer()
        {
            var radical = this as Radical;
            if (radical != null)
            {
                var index = radical.Index as RationalNumber;
                if (index != null)
                {
                    // The index minus one is built as a sum and evaluated, so a fractional index
                    // yields a rational exponent rather than an integer.
                    var exponent = (RationalNumber)new Addition(index, -1).EvaluateRationals();
                    if (exponent.Equals(RationalNumber.One))
                    {
                        return radical;
                    }
                    return new Exponentiation(radical, exponent);
                }    
            }
            // A radical whose index is not a rational number falls through to here. It is not a
            // sum, so it ends in the error.
            var addition = this as Addition;
            if (addition != null)
            {
                return addition.GetRadicalConjugate();
            }

            return MakeError(new Explanation("Denominator of {0} is neither a radical nor a sum with one addend a radical"));
        }

        /// <summary>
        /// Returns the single variable of a polynomial already in expanded, fully combined, sorted
        /// form, and an error otherwise. The node must satisfy each check in turn: exactly one
        /// distinct variable, a match with the ExpandedPolynomial pattern, and no change under
        /// combining like factors, combining like terms, or sorting. For example, x·y fails the
        /// first check.
        /// </summary>
        internal Variable GetPolynomialIndeterminate()
        {
            var variables = Enumerate<Variable>(true).Distinct();
            if (variables.Count() != 1)
            {
                return Variable.MakeError(new Explanation("Could not determine indeterminate of polynomial."));
            }
            var variable = variables.First();

            if (
                !MatchDictionary.MatchDictionary.ExpandedPolynomial.Contains(this, variable)
                )
            {
                return Variable.MakeError(new Explanation(
                    "Could not determine indeterminate of polynomial."));
            }
            // Applying the combining step to completion acts as a test: if it alters the node, the
            // input was not fully combined.
            if (ApplyCompletely<Multiplication>(x => x.MoveAndCombineStep()) != this)
            {
                return Variable.MakeError(new Explanation("Could not determine indeterminate of polynomial."));
            }

            if (ApplyCompletely<Addition>(x => x.MoveAndCombineStep()) != this)
            {
                return Variable.MakeError(new Explanation("Could not determine indeterminate of polynomial."));
            }
            // Sorting with both flags set must leave the node unchanged, so terms must already be
            // in sorted order.
            if (!GetSortedForm(true, true).Equals(this))
            {
                return Variable.MakeError(new Explanation("Could not determine indeterminate of polynomial."));
            }

            return variable;
        }
        
        /// <summary>
        /// Finds the radicand of a square root in a binomial. The node may be the root itself, a
        /// sum whose right child is the root or a product ending in the root, or such a form raised
        /// to an integer power above 1. For example, 3+√5 gives 5, (1+2√7)^2 gives 7, and 3+∛2
        /// fails the index check.
        /// </summary>
        internal Node GetBinomialRadicand()
        {
            var radical = this as Radical;
            if (radical == null)
            {
                var exponentiation = this as Exponentiation;
                if (exponentiation != null)
                {
                    var exponent = exponentiation.Exponent as RationalNumber;
                    if (exponent != null && (exponent.IsInteger() && exponent.Value > 1))
                    {
                        // Powers are looked through recursively, so nested powers of a binomial
                        // reach the same radicand.
                        return exponentiation.Base.GetBinomialRadicand();
                    }
                }
                var addition = this as Addition;
                if (addition == null)
                {
                    return RationalNumber.MakeError(new Explanation("Could not get binomial radicand."));
                }
                if (addition.LeftChild is Addition)//{x - 0 - 6}^(2\over 3)) + y - 10
                {
                    return MakeError(new Explanation("Could not get binomial radicand."));
                }
                // Only the right child is examined. A root written first, as √5+3, fails here, and
                // callers retry with the sum commuted.
                radical = addition.RightChild as Radical;
            }
            // Second form: the root is the rightmost factor of a product in the right-hand addend,
            // as in 1+2√7.
            if (radical == null)
            {
                var addition = this as Addition;
                if (addition == null)
                {
                    return RationalNumber.MakeError(new Explanation("Could not get binomial radicand."));
                }
                var multiplication = addition.RightChild as Multiplication;
                if (multiplication == null)
                {
                    return RationalNumber.MakeError(new Explanation("Could not get binomial radicand."));
                }
                radical = multiplication.RightChild as Radical;
            }

            if (radical == null)
            {
                return RationalNumber.MakeError(new Explanation("Could not get binomial radicand."));
            }

            var index = radical.Index as RationalNumber;
            // Only square roots qualify; a root with any other index is rejected.
            if (index == null || !index.Equals(RationalNumber.Two))
            {
                return RationalNumber.MakeError(new Explanation("Could not get binomial radicand."));
            }
            return radical.Radicand;
        }

        /// <summary>
        /// One expansion step for products involving square-root binomials, built on the same
        /// pattern as SimplifyGaussianIntegerStep. A qualifying power is simplified directly.
        /// Otherwise the first qualifying factor is paired with the next later sum or radical that
        /// also has a square-root radicand. The pair is grouped and its sub-product simplified.
        /// </summary>
        internal Node SimplifyBinomialWithRadicalStep()
        {
            var terms = EnumerateOver<Multiplication>().ToList();

            for (var i = 0; i < terms.Count; i++)
            {
                var radicand1 = terms[i].GetBinomialRadicand();
                if (radicand1.Error)
                {
                    var add = terms[i] as Addition;
                    if (add != null)
                    {
                        // Retrying with the sum commuted lets roots on the left, such as √5+3, be
                        // recognised as well.
                        radicand1 = add.Commute().GetBinomialRadicand();
                    }
                }

                if (radicand1.Error)
                {
                    continue;
                }

                // A power of a binomial is expanded on its own, before any pairing is tried.
                if (terms[i] is Exponentiation)
                {
                    return Apply(terms[i], x => x.Simplify());
                }

                var multiplication = this as Multiplication;
                if (multiplication != null)
                {
                    for (var j = i + 1; j < terms.Count; j++)
                    {
                        // Cheap type filter before computing a radicand; products and powers are
                        // not considered as partners.
                        if (!(terms[j] is Addition) && !(terms[j] is Radical))
                        {
                            continue;
                        }
                        var radicand2 = terms[j].GetBinomialRadicand();

                        if (radicand2.Error)
                        {
                            var add = terms[j] as Addition;
                            if (add != null)
                            {
                                radicand2 = add.Commute().GetBinomialRadicand();
                            }
                        }

                        if (radicand2.Error)
                        {
                            continue;
                        }

                        // The two radicands are not compared with each other, so any two
                        // qualifying factors are grouped, such as (1+√2) and (3+√5).
                        var grouping =
                                (Multiplication)
                                    multiplication.MoveLeftUntilGrouped(terms[j], terms[i])
                                        .SkipIntermediateSteps(this, new Explanation("Group {0} and {1} together.", terms[j], terms[i]));

                        return grouping.Apply((Multiplication)grouping.GetParentOf(terms[i]), x => x.Simplify());

                    }
                }
            }

            return MakeError(new Explanation("Could not find a node to expand."));
        }
        
        /// <summary>
        /// Rewrites every trig function for which the even/odd identity applies; functions where it
        /// reports an error are left alone. Both sides are prepared this way before the search, so
        /// signs inside arguments are dealt with first.
        /// </summary>
        internal Node PrepArgumentsForVerifyIdentity()
        {
            var node = this;
            foreach (var trigFun in Enumerate<Trig>(true))
            {
                if (!trigFun.ApplyEvenOrOddIdentity().Error)
                {
                    node = node.Apply(trigFun, x => x.ApplyEvenOrOddIdentity());
                }
            }
            return node;
        }

        /// <summary>
        /// Entry point taking two expressions in the solver's text format. It parses both sides,
        /// verifies the identity, and converts the resulting step chain to a StepHolder.
        /// </summary>
        public static Solver.StepHolder SolverVerifyIdentity(string solverFormatStringLeft, string solverFormatStringRight, out bool isIdentity)
        {
            return VerifyIdentity(SolverParser.MakeNode(solverFormatStringLeft), SolverParser.MakeNode(solverFormatStringRight), out isIdentity).ToStepHolder(false);
        }

        internal static Node VerifyIdentity(Node left, Node right, out bool isIdentity, string goal = "")
        {
            // A fast numeric check runs first. When it fails, no symbolic work is done and an
            // "Undefined" node is returned with isIdentity false.
            isIdentity = IsIdentity(left, right);
            if (!isIdentity)
            {
                var x = Make("Undefined");
                x.Explanation =
                    new Explanation("Undefined");
                return x;
            }

            var wasBackwards = false;
            // Work starts from the side with the longer text, on the assumption that it has more
            // to reduce. wasBackwards records the swap so that explanations name the correct side.
            if (left.ToString().Length < right.ToString().Length)
            {
                var swap = left;
                left = right;
                right = swap;

                wasBackwards = true;
            }

            var leftInverese = left;
            var rightInverese = right;

            // The start is cloned and linked to the original by a step, so the derivation begins
            // with a "start on" explanation.
            leftInverese = leftInverese.Clone().SkipIntermediateSteps(leftInverese, (Explanation)("Start on the " + (wasBackwards ? "right" : "left") + " side."));
            leftInverese = leftInverese.PrepArgumentsForVerifyIdentity();
            rightInverese = rightInverese.PrepArgumentsForVerifyIdentity();
            leftInverese = SearchTrigStrategies(leftInverese, rightInverese);
            // When the search from one side fails, the roles are swapped and the search is run
            // once more. The retry starts from the unprepared sides, without
            // PrepArgumentsForVerifyIdentity.
            if (!leftInverese.Equals(rightInverese) && !AreAlgebraicallyEquivalent(leftInverese, rightInverese))
            {
                var swapAgain = left;
                left = right;
                right = swapAgain;
                
                wasBackwards = !wasBackwards;

                leftInverese = left;
                rightInverese = right;
                leftInverese = leftInverese.Clone().SkipIntermediateSteps(leftInverese, (Explanation)("Start on the " + (wasBackwards ? "right" : "left") + " side."));
                leftInverese = SearchTrigStrategies(leftInverese, rightInverese);
                if (!leftInverese.Equals(rightInverese) && !AreAlgebraicallyEquivalent(leftInverese, rightInverese))
                {
                    var x = Make("Undefined");
                    x.Explanation =
                        new Explanation("Undefined");
                    return x;
                }
            }
            

            // The sides may agree algebraically without being equal trees. The working side is
            // then converted to sines and cosines, powers are distributed, and the result is
            // simplified without division. It is sorted only if it still differs.
            if (!leftInverese.Equals(rightInverese))
            {
                leftInverese =
                    leftInverese.ApplyCompletely<Trig>(x => x.ToSinOrCos(), true)
                        .ApplyCompletely<Exponentiation>(x => x.DistributeRight(), true)
                        .MakeMoreDetail(leftInverese, new Explanation("Convert to sines and cosines."), DifficultyMap.Trig);

                leftInverese = leftInverese.TriglessSimplify(new SimplifyOptions() {DivideIt = false}, "Simplify."); 
                if (!leftInverese.Equals(rightInverese))
                {
                    leftInverese = leftInverese.GetSortedForm();
                }

            }

            // Adds a step announcing the other side, chained after the working side's result, so
            // that side's steps follow in the same derivation.
            if (!wasBackwards)
            {
                rightInverese = rightInverese.SkipIntermediateSteps(leftInverese,
                        new Explanation("Now consider the right side of the equation."));
            }
            else
            {
                rightInverese = rightInverese.SkipIntermediateSteps(leftInverese,
                    new Explanation("Now consider the left side of the equation."));
            }

            // forLaterRaw keeps the other side before conversion. wasSomethingOnTheRightSide
            // records whether simplifying it changed anything beyond the sin/cos conversion.
            var wasSomethingOnTheRightSide = false;
            var forLaterRaw = rightInverese;
            if (!leftInverese.Equals(rightInverese))
            {
                rightInverese =
                    rightInverese.ApplyCompletely<Trig>(x => x.ToSinOrCos(), true)
                        .ApplyCompletely<Exponentiation>(x => x.DistributeRight(), true)
                        .MakeMoreDetail(rightInverese, new Explanation("Convert to sines and cosines."), DifficultyMap.Trig);

                // The other side is simplified with division enabled, unlike the working side, and
                // then sorted.
                var rightRaw = rightInverese.TriglessSimplify(new SimplifyOptions() { DivideIt = true }, "Simplify.");
                if (rightRaw != rightInverese)
                {
                    wasSomethingOnTheRightSide = true;
                }

                rightInverese = rightRaw.GetSortedForm();
            }

            // If simplifying the other side did nothing, yet the sides now match, the working side
            // is rewritten straight to the other side's original form. The final result then shows
            // that form instead of its sin/cos version.
            if (!wasSomethingOnTheRightSide)
            {
                if (leftInverese.Equals(rightInverese))
                {
                    leftInverese = forLaterRaw.SkipIntermediateSteps(leftInverese,
                            new Explanation("Rewrite {0} as {1}.", leftInverese, forLaterRaw));

                    rightInverese = forLaterRaw.SkipIntermediateSteps(leftInverese);
                }
            }


            if (!leftInverese.Equals(rightInverese))
            {
                // Last structural fallback: a sum that matches only after commuting its operands
                // is accepted. Any other mismatch returns "Undefined".
                if (rightInverese is Addition && ((Addition) (rightInverese)).Commute().Equals(leftInverese))
                {
                    rightInverese = ((Addition) rightInverese).Commute();
                }
                else
                {
                    var x = Make("Undefined");
                    x.Explanation =
                        new Explanation("Undefined");
                    return x;
                }
            }

            // Walks up the other side's step chain to its top, stopping early if it reaches the
            // working side's node itself. The highest step equal to the working side's result is
            // kept, so the chains join at the earliest common expression.
            for (var query = rightInverese; query != leftInverese && query != null; query = query.StepParent)
            {
                if (query.Equals(leftInverese))
                {
                    rightInverese = query;
                }
            }


            // While both nodes have step parents that are equal in value but distinct objects, the
            // duplicate steps are collapsed one level at a time with FindAndSkipStep. This removes
            // repeated work from the joined chain.
            while (leftInverese.StepParent != null
                   && leftInverese.StepParent.Equals(rightInverese.StepParent)
                   && leftInverese.StepParent != rightInverese.StepParent)
            {
                rightInverese = rightInverese.StepParent;
                var lastBuild = leftInverese.StepParent;

                rightInverese.FindAndSkipStep(leftInverese);

                leftInverese = lastBuild;
            }

            
            return rightInverese;
        }

        /// <summary>
        /// Best-first search over nine trig rewriting strategies. A candidate's priority is its
        /// depth plus a tenth of its edit distance to the goal, using integer division. For
        /// example, depth 1 and distance 37 gives 1+3 = 4. At most 16 nodes are expanded. If no
        /// equivalent form is found, the start node is returned unchanged.
        /// </summary>
        internal static Node SearchTrigStrategies(Node start, Node goal)
        {
            if (AreAlgebraicallyEquivalent(start, goal))
            {
                return start;
            }

            var tested = 0;
            // Candidates are de-duplicated by their text, so rewrites that print identically are
            // explored only once.
            var testedNodes = new HashSet<string> {start.ToString()};
            var bestNext = new MinHeap();
            bestNext.Add(Tuple.Create(start, 0), GetNodeEditDistance(start, goal)/10);
            while (bestNext.Any())
            {
                // Post-increment: expansion runs while tested is 0 through 15, and the loop breaks
                // when it reaches 16.
                if (tested++ > 15)
                {
                    break;
                }
                var next = (Tuple<Node, int>) bestNext.Next();
                var node = next.Item1;
                var derivation = next.Item2;
                derivation += 1;

                for (var i = 1; i <= 9; i++)
                {
                    // A strategy's result is kept only if it has no error, is a new object rather
                    // than the unchanged input, and has unseen text.
                    var newExp = ApplyTrigStrategy(node, i);
                    if (!newExp.Error && !ReferenceEquals(newExp, node) && newExp.GetPreorderTraversalList().Count <= MaxValue && testedNodes.Add(newExp.ToString()))
                    {
                        if (AreAlgebraicallyEquivalent(newExp, goal))
                        {
                            return newExp;
                        }
                        if (derivation < MaxValue)
                        {
                            bestNext.Add(Tuple.Create(newExp, derivation), derivation + GetNodeEditDistance(newExp, goal)/10);
                        }
                    }
                }
            }

            return start;
        }

        /// <summary>
        /// Numeric identity test at a single random point. Each distinct variable from either side
        /// gets one value, shared by both sides, and both sides are evaluated as doubles. A new
        /// Random is used on each call, so a non-identity can pass by coincidence, and the outcome
        /// can vary between calls.
        /// </summary>
        internal static bool IsIdentity(Node lhs, Node rhs)
        {
            
            var random = new Random();

            var vars = new HashSet<Variable>();

            foreach (var variable in lhs.Enumerate<Variable>(true))
            {
                vars.Add(variable);
            }
            foreach (var variable in rhs.Enumerate<Variable>(true))
            {
                vars.Add(variable);
            }

            var subs = new Dictionary<Variable, double>();
            foreach (var variable in vars)
            {
                // NextDouble lies in [0, 1), so values fall in [-10, 10); for example, 0.25 maps
                // to −5.
                var val = random.NextDouble()*20 - 10;
                subs.Add(variable, val);
            }

            // Each variable is replaced by its sampled value, converted through decimal into an
            // exact rational, before approximation.
            var left =
                lhs.ApplyCompletely<Variable>(x => new RationalNumber((decimal)subs[x]), true);

            var right =
                rhs.ApplyCompletely<Variable>(x => new RationalNumber((decimal)subs[x]), true);

            var leftValue = left.MakeDoubleApproximation();
            var rightValue = right.MakeDoubleApproximation();
            if (double.IsNaN(leftValue) != double.IsNaN(rightValue) || Math.Abs(leftValue - rightValue) > .0001)
            {
                // Two sides are treated as equal when the values differ by at most 0.0001 in
                // absolute terms, so a small real difference can pass and a large-magnitude value
                // can fail on rounding alone. A side that is NaN (outside its domain, or a node
                // with no numeric value) differs from one that is not; NaN on both sides passes.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks equivalence after both sides are written in sines and cosines and trig
        /// subexpressions are replaced by SubTrigToVariableSmart. If those replacements are
        /// variables, IsIdentity samples each one independently, so the sides must agree as
        /// expressions in them.
        /// </summary>
        internal static bool AreAlgebraicallyEquivalent(Node a, Node b)
        {
            
            var random = new Random();
            
            a = a.ApplyCompletely<Trig>(x => x.ToSinOrCos(), true);
            a = a.ApplyCompletely<Trig>(x => x.SubTrigToVariableSmart(), true);
            
            b = b.ApplyCompletely<Trig>(x => x.ToSinOrCos(), true);
            b = b.ApplyCompletely<Trig>(x => x.SubTrigToVariableSmart(), true);

            return IsIdentity(a, b);
        }
    }
}
