/*
 * Numbered trig rewriting passes for step-by-step simplification, plus helpers they share.
 * ApplyTrigStrategy picks one pass by number, rewrites the tree, and attaches explanation steps
 * linked to the input node. Most passes go through TriglessSimplify. It hides every trig
 * subexpression behind a variable named after its text, runs ordinary Simplify, then parses those
 * variables back, so algebraic simplification never rewrites the trig functions themselves.
 * Separate helpers compare two trees by the edit distance of their preorder token lists, and add
 * parentheses around LIMIT bodies in the solver's string form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2._0;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Cos = Solver2.Operators.UnaryOperators.Cos;
using Cot = Solver2.Operators.UnaryOperators.Cot;
using Csc = Solver2.Operators.UnaryOperators.Csc;
using Sec = Solver2.Operators.UnaryOperators.Sec;
using Sin = Solver2.Operators.UnaryOperators.Sin;
using Tan = Solver2.Operators.UnaryOperators.Tan;
using Variable = Solver2.Factors.Variable;

namespace Solver2 {
    public abstract partial class Node : ILatexable, IMathMLable, ISeoable, ISolverable {
        private static long _nextGuid;
        private static int _jsonNodeCount;

        /// <summary>
        /// Runs strategy 1 to 9 on the tree. Any other number returns the input unchanged. Cases 6
        /// and 8 also fall back to the untouched input when they find nothing to do. Steps are
        /// recorded against originalReference, so each pass appears as one explained step from the
        /// starting expression.
        /// </summary>
        internal static Node ApplyTrigStrategy(Node a, int strategy) {
            var originalReference = a;
            switch (strategy) {
                case 1:
                    //Want to put it all in terms of Cos and Sin.
                    a = a.ApplyCompletely<Trig>(x => x.ToSinOrCos());
                    // The Exponentiation nodes are then simplified with trig hidden, so powers of
                    // the newly produced sine and cosine expressions get tidied.
                    a = a.ApplyCompletely<Exponentiation>(x => x.TriglessSimplify());
                    return a.MakeMoreDetail(originalReference, new Explanation("Convert to sines and cosines."), DifficultyMap.Trig);
                case 2:
                    // Each product is merged into one fraction, and its numerator and denominator
                    // are simplified.
                    a = a.ApplyCompletely<Multiplication>(x => x.CombineFractionsAndTriglessSimplify());
                    return a;
                case 3:
                    //trigless simplify all fraction numerators and denominators
                    foreach (Fraction fraction in a.Enumerate<Fraction>().Where(x => x.Numerator.Any<Fraction>() || x.Denominator.Any<Fraction>())) {
                        // Simplifies only fractions that have a nested fraction in the numerator
                        // or denominator, so the following step can combine flatter operands.
                        a = a.Apply(fraction, x => x.TriglessSimplify());                        
                    }

                    //combine fractions
                    a = a.ApplyCompletely<Addition>(x => x.CombineFractionsAndTriglessSimplify());
                    return a;
                case 4:
                    //Apply Pythagorean identity
                    a = a.ApplyCompletely<Addition>(x => x.ApplyPythagoreanIdentity());
                    // A new reference with no error means the identity changed something.
                    // Otherwise the pass falls back to the original tree and tries the reverse
                    // identity, for example cos(x)^2 becoming 1-sin(x)^2.
                    if (!a.Error && ! ReferenceEquals(a, originalReference))
                    {
                        return a.MakeMoreDetail(originalReference, new Explanation("Apply Pythagorean identity."), DifficultyMap.Trig);
                    }
                    a = originalReference.ApplyRecursively<Exponentiation>(x => x.ApplyReversePythagoreanIdentity());
                    return a;
                case 5:
                    //Multiply and Trigless Simplify
                    a = a.ApplyCompletely<Multiplication>(x => x.MultiplyAndTriglessSimplify());
                    return a;
                case 6:
                    //Conjugate
                    foreach (var fraction in a.Enumerate<Fraction>())
                    {
                        // Only a sum in the denominator that contains a trig function gets a
                        // conjugate.
                        if (!(fraction.Denominator is Addition) || !fraction.Denominator.Any<Trig>()) continue;
                        var den = fraction.Denominator as Addition;
                        foreach (
                            Node term in den.EnumerateOver<Addition>().Where(x => x.IsTypeIgnoreNegative<Trig>()))
                        {
                            // Negates each trig term, ignoring its sign, to build the conjugate.
                            // For example, 1+sin(x) becomes 1-sin(x).
                            den = (Addition)den.Apply(term, x => x.Negate().TriglessSimplify());
                        }
                        // The conjugate over itself equals 1, so the multiplication keeps the
                        // value unchanged.
                        var conjugateFraction = new Fraction(den, den);
                        a = a.Apply(fraction, x => new Multiplication(x, conjugateFraction));

                        a = a.SkipIntermediateSteps(originalReference, new Explanation("Multiply {0} by {1}.", fraction, conjugateFraction));

                        // Returns after the first qualifying fraction, so each call applies at
                        // most one conjugate.
                        return a.ApplyCompletely<Multiplication>(x => x.CombineFractionsAndTriglessSimplify());
                    }
                    return originalReference;
                case 7:
                    //Factor
                    a = a.ApplyCompletely<Addition>(x => x.FindFactoredForm());
                    return a.MakeMoreDetail(originalReference, new Explanation("Factor."), DifficultyMap.Factor);
                case 8:
                    //Simplify complex fraction
                    foreach (var fraction in a.Enumerate<Fraction>()) {
                        // Targets complex fractions of the form (a/b)/(c/d), where both the
                        // numerator and the denominator are fractions.
                        var numeratorFraction = fraction.Numerator as Fraction;
                        var denominatorFraction = fraction.Denominator as Fraction;
                        if (numeratorFraction != null && denominatorFraction != null) {
                            // Multiplying top and bottom by a common multiple of b and d clears
                            // the inner denominators. For example, (1/cos(x))/(1/sin(x)) times
                            // sin(x)cos(x) gives sin(x)/cos(x). If no multiple is found (an Error
                            // node), the next fraction is tried.
                            Node niceCommonMultiple = GetNiceCommonMultiple(numeratorFraction.Denominator, denominatorFraction.Denominator);
                            if (! niceCommonMultiple.Error) {
                                Node newNumerator = new Multiplication(numeratorFraction, niceCommonMultiple);
                                newNumerator = newNumerator.TriglessSimplify();
                                Node newDenominator = new Multiplication(denominatorFraction, niceCommonMultiple);
                                newDenominator = newDenominator.TriglessSimplify();
                                Node newFraction = new Fraction(newNumerator, newDenominator);
                                a = a.Apply(fraction, x => newFraction);
                                // Only the first complex fraction that succeeds is rewritten per
                                // call.
                                return a.SkipIntermediateSteps(originalReference, new Explanation("Simplify complex fraction."));
                            }
                        }
                    }
                    return originalReference;
                case 9:
                    //Final verification
                    a = a.TriglessSimplify();
                    return a;
            }
            return originalReference;
        }

        /// <summary>
        /// Maps sine to the variable S and cosine to C, dropping the argument. Every other node is
        /// returned as is.
        /// </summary>
        internal Node SubTrigToVariable()
        {
            if (this is Sin) return new Variable("S");
            if (this is Cos) return new Variable("C");
            return this;
        }

        /// <summary>
        /// Simplifies without trig rules. Each trig node becomes a variable named by its text, so
        /// sin(x) becomes the variable "sin(x)". Simplify then treats it as an opaque atom.
        /// Afterwards, variables with a trig prefix are parsed back into trig nodes.
        /// </summary>
        internal Node TriglessSimplify(SimplifyOptions so = null, string explanation = "Simplify.") {
            // With no trig present, this is just a plain Simplify and no substitution steps are
            // recorded.
            if (!Any<Trig>()) return Simplify(so);
            Node a = ApplyCompletely<Trig>(x => x.SubTrigToVariableSmart());
            Node rewrite = a = a.SkipIntermediateSteps(this, new Explanation("Rewrite."));
            Node simplified = a = a.Simplify(so);
            a = simplified;
            a = a.ApplyCompletely<Variable>(x => x.SubVariableToTrigSmart());
            // An unchanged result returns the same instance, so no empty step is recorded.
            if (a.Equals(this)) return this;

            // Collapses the chain back to the step that produced the simplified tree and keeps
            // Simplify's own explanation. The Rewrite step is then dropped so the temporary
            // variables never appear in the explanation.
            a = a.SkipIntermediateSteps(simplified.StepParent, simplified.Explanation);
            a = a.FindAndSkipStep(rewrite);

            return a.MakeMoreDetail(this, new Explanation(explanation), DifficultyMap.SimplifyTerms);
        }

        internal Node SubTrigToVariableSmart() {
            // The variable's name is the node's full text, so the argument travels with it and can
            // be parsed back.
            if (this is Trig) return new Variable(ToString());
            return this;
        }

        internal Node SubVariableToTrigSmart() {
            var varNode = this as Variable;
            if (varNode != null) {
                // Only names starting with one of the six trig prefixes are rebuilt, by parsing
                // the name through Make.
                if (varNode.Name.StartsWith("sin")
                 || varNode.Name.StartsWith("cos")
                 || varNode.Name.StartsWith("tan")
                 || varNode.Name.StartsWith("csc")
                 || varNode.Name.StartsWith("sec")
                 || varNode.Name.StartsWith("cot")) return Make(varNode.Name);
            }
            return this;
        }

        /// <summary>
        /// Merges the two operands of a product or sum into one fraction, then simplifies the
        /// numerator and denominator separately, each with its own step. Nodes of any other type
        /// are returned unchanged.
        /// </summary>
        internal Node CombineFractionsAndTriglessSimplify() {
            var mult = this as Multiplication;
            if (mult != null) {
                // An operand that contains a fraction but is not one is simplified first, which
                // may turn it into a single fraction.
                if (mult.LeftChild.Any<Fraction>() && !mult.LeftChild.IsTypeIgnoreNegative<Fraction>()) mult = (Multiplication)mult.Apply(mult.LeftChild, x => x.TriglessSimplify());
                if (mult.RightChild.Any<Fraction>() && !mult.RightChild.IsTypeIgnoreNegative<Fraction>()) mult = (Multiplication)mult.Apply(mult.RightChild, x => x.TriglessSimplify());
                // When only one side is a fraction, the other side is rewritten with
                // InsertFractionRightIdentity before CombineFractions runs.
                if (mult.LeftChild is Fraction && !(mult.RightChild is Fraction)) mult = (Multiplication)mult.Apply(mult.RightChild, x => x.InsertFractionRightIdentity());
                if (mult.RightChild is Fraction && !(mult.LeftChild is Fraction)) mult = (Multiplication)mult.Apply(mult.LeftChild, x => x.InsertFractionRightIdentity());
                // The result is cast straight to Fraction, so CombineFractions must return a
                // fraction here, even an error one.
                var frac = (Fraction)mult.CombineFractions().MakeMoreDetail(mult, new Explanation("Multiply fractions."), DifficultyMap.CombineFractions);
                if (!frac.Error) {
                    frac = (Fraction)frac.Apply(frac.Numerator, x => x.TriglessSimplify(null, "Simplify numerator."));
                    frac = (Fraction)frac.Apply(frac.Denominator, x => x.TriglessSimplify(null, "Simplify denominator."));
                }
                return frac;
            }

            var add = this as Addition;
            if (add != null) {
                if (add.LeftChild.Any<Fraction>() && !add.LeftChild.IsTypeIgnoreNegative<Fraction>()) add = (Addition)add.Apply(add.LeftChild, x => x.TriglessSimplify());
                if (add.RightChild.Any<Fraction>() && !add.RightChild.IsTypeIgnoreNegative<Fraction>()) add = (Addition)add.Apply(add.RightChild, x => x.TriglessSimplify());
                // Unlike the product branch, sums test fractions with IsTypeIgnoreNegative, so a
                // negated fraction such as -(1/x) still counts as a fraction.
                if (add.LeftChild.IsTypeIgnoreNegative<Fraction>() && !add.RightChild.IsTypeIgnoreNegative<Fraction>()) add = (Addition)add.Apply(add.RightChild, x => x.InsertFractionRightIdentity());
                if (add.RightChild.IsTypeIgnoreNegative<Fraction>() && !add.LeftChild.IsTypeIgnoreNegative<Fraction>()) add = (Addition)add.Apply(add.LeftChild, x => x.InsertFractionRightIdentity());
                // The label follows the sign of the right operand. For example, a - b/c is
                // explained as subtracting fractions.
                string exp = (add.RightChild.HasLeadingNegative()) ? "Subtract fractions." : "Add fractions.";
                var frac = (Fraction)add.CombineFractions().MakeMoreDetail(add, new Explanation(exp), DifficultyMap.CombineFractions);
                if (!frac.Error) {
                    frac = (Fraction)frac.Apply(frac.Numerator, x => x.TriglessSimplify(null, "Simplify numerator."));
                    frac = (Fraction)frac.Apply(frac.Denominator, x => x.TriglessSimplify(null, "Simplify denominator."));
                }
                return frac;
            }
            return this;
        }

        /// <summary>
        /// Acts only on a square whose base is one of the six trig functions, and rewrites it with
        /// the matching start and goal pattern. All other powers, such as sin(x)^3, are returned
        /// unchanged.
        /// </summary>
        internal Node ApplyReversePythagoreanIdentity() {            
            var pow = this as Exponentiation;
            if (pow != null && pow.Exponent.Equals(RationalNumber.Two)) {
                if (pow.Base is Sin) return Transform(sin2start, sin2goal, new Explanation("Apply Pythagorean identity in reverse."), null, DifficultyMap.Trig);
                if (pow.Base is Cos) return Transform(cos2start, cos2goal, new Explanation("Apply Pythagorean identity in reverse."), null, DifficultyMap.Trig);
                if (pow.Base is Tan) return Transform(tan2start, tan2goal, new Explanation("Apply Pythagorean identity in reverse."), null, DifficultyMap.Trig);
                if (pow.Base is Csc) return Transform(csc2start, csc2goal, new Explanation("Apply Pythagorean identity in reverse."), null, DifficultyMap.Trig);
                if (pow.Base is Sec) return Transform(sec2start, sec2goal, new Explanation("Apply Pythagorean identity in reverse."), null, DifficultyMap.Trig);
                if (pow.Base is Cot) return Transform(cot2start, cot2goal, new Explanation("Apply Pythagorean identity in reverse."), null, DifficultyMap.Trig);
            }
            return this;
        }

        /// <summary>
        /// Returns whichever of two real nodes has the smaller value, or an error node if either is
        /// not real. Only RationalNumber, Multiplication and Fraction are evaluated; other real
        /// nodes keep the value 0. Ties return b. For example, Min(1/2, 1/3) compares 0.5 with
        /// 0.333… and returns b.
        /// </summary>
        internal static Node Min(Node a, Node b) {
            if (!a.IsReal() || !b.IsReal()) return MakeError((Explanation)"Cannot compare non-numeric nodes.");

            decimal aVal = 0, bVal = 0; ;

            if (a is RationalNumber) aVal = ((RationalNumber)a).Value;
            if (a is Multiplication) aVal = ((Multiplication)a).EvaluateRationals().Value;
            if (a is Fraction) aVal = ((Fraction)a).EvaluateRationals().Value;
            if (b is RationalNumber) bVal = ((RationalNumber)b).Value;
            if (b is Multiplication) bVal = ((Multiplication)b).EvaluateRationals().Value;
            if (b is Fraction) bVal = ((Fraction)b).EvaluateRationals().Value;

            return aVal < bVal ? a : b;
        }

        internal Node MultiplyAndTriglessSimplify() {
            var mult = this as Multiplication;
            if (mult != null) {
                // An error from multiplying through is returned as is, with no simplification
                // attempted.
                Node rtn = mult.MultiplyThrough(true);
                if (!rtn.Error) rtn = rtn.TriglessSimplify();
                return rtn;

            }
            return this;
        }

        internal static Node VerifyIdentityBaselineSimplifyOne(Node start, Node goal) {
            // Only start is simplified, so goal must already be in simplified form to match. A
            // mismatch yields the node built from "Undefined".
            return start.Simplify().Equals(goal) ? goal : Make("Undefined");
        }

        internal static Node VerifyIdentityBaselineSimplifyBoth(Node start, Node goal) {
            // Both sides are simplified before comparison, so equivalent goals in any form can
            // match.
            return start.Simplify().Equals(goal.Simplify()) ? goal : Make("Undefined");
        }

        /// <summary>
        /// Uses an iterative preorder walk. Factors contribute their text, and operators contribute
        /// their type name. A node of any other kind adds an "Unknown node" entry instead.
        /// </summary>
        internal List<string> GetPreorderTraversalList() {
            var returnMe = new List<string>();
            var stack = new Stack<Node>();
            stack.Push(this);

            while (stack.Any()) {
                Node current = stack.Pop();

                if (current is Factor) returnMe.Add(current.ToString());

                else if (current is UnaryOperation) {
                    returnMe.Add(current.GetType().Name);
                    stack.Push(((UnaryOperation)current).Arg);

                } else if (current is BinaryOperation) {
                    returnMe.Add(current.GetType().Name);
                    // The right child is pushed before the left so the left is popped and listed
                    // first, keeping true preorder.
                    stack.Push(((BinaryOperation)current).RightChild);
                    stack.Push(((BinaryOperation)current).LeftChild);

                } else returnMe.Add("Unknown node: " + current);

            }

            return returnMe;
        }

        /// <summary>
        /// Computes the Levenshtein distance between the two preorder token lists. Each insertion,
        /// deletion or substitution costs 1, and equal tokens cost nothing. For example, sin(x)
        /// against cos(x) differs in one token, giving 1.
        /// </summary>
        internal static int GetNodeEditDistance(Node a, Node b) {
            string[] arrayA = a.GetPreorderTraversalList().ToArray();
            string[] arrayB = b.GetPreorderTraversalList().ToArray();

            var d = new int[arrayA.Length + 1, arrayB.Length + 1];

            // The first column and row hold the cost of deleting or inserting every token up to
            // that point.
            for (int i = 0; i <= arrayA.Length; i++) d[i, 0] = i;
            for (int i = 0; i <= arrayB.Length; i++) d[0, i] = i;

            for (int j = 1; j <= arrayB.Length; j++)
                for (int i = 1; i <= arrayA.Length; i++)
                    d[i, j] = arrayA[i - 1] == arrayB[j - 1] ? d[i - 1, j - 1] : Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + 1);

            return d[arrayA.Length, arrayB.Length];
        }

        internal Node WithoutLeadingNumber() {
            var mult = this as Multiplication;
            if (mult != null) {
                // Keeps the factor that contains a variable. For example, 3*x gives x, and x*3
                // also gives x, because the right child 3 has no variable.
                return mult.RightChild.Any<Node>(x => x is Variable) ? mult.RightChild : mult.LeftChild;
            }
            // A lone number leaves nothing behind, so it becomes 1.
            if (this is RationalNumber) return RationalNumber.One;
            // Relies on WithSeparatedLeadingNumber returning a Multiplication whose right child is
            // the non-numeric part.
            return ((Multiplication)WithSeparatedLeadingNumber()).RightChild;
        }

        /// <summary>
        /// The base implementation returns null. The method is virtual, so derived node types can
        /// return an Interval instead.
        /// </summary>
        internal virtual Interval GetMaxRange(Variable wrt) => null;

        /// <summary>
        /// Works on the solver's text form. Each LIMIT is paired with its first following comma,
        /// and bodies run from that comma to ENDLIMIT. When an operator directly follows ENDLIMIT,
        /// the body is wrapped in parentheses so the operator does not bind into it.
        /// </summary>
        public static string FixLimitParen(string solverForm) {
            if (!solverForm.Contains("LIMIT")) return solverForm;

            var commas = new List<int>();
            var endlimits = new List<int>();
            for (int i = 0; i < solverForm.Length; i++) {
                // The substring check at i-3 skips the LIMIT inside ENDLIMIT, so only opening
                // LIMIT tokens record a comma.
                if (i < solverForm.Length - 17 && (solverForm.Substring(i, 5).Equals("LIMIT")))
                    if ((i >= 3 && !solverForm.Substring(i - 3, 8).Equals("ENDLIMIT")) || i < 3)
                        for (int j = i + 5; j < solverForm.Length; j++) {
                            if (solverForm.Substring(j, 1).ToCharArray()[0].Equals(',')) {
                                commas.Add(j);
                                break;
                            }
                        }
                // The bound keeps the 8-character Substring within the string.
                if (i < solverForm.Length - 7 && (solverForm.Substring(i, 8).Equals("ENDLIMIT"))) {
                    endlimits.Add(i);
                }
            }
            for (int i = 0; i < commas.Count; i++) {
                int startOfStuff = commas[i] + 1;
                // Pairs the i-th comma with the i-th ENDLIMIT, so the pairing follows the order in
                // which they appear in the text.
                int endOfStuff = endlimits[i];
                int checkAfterWithSpace = endOfStuff + 8;
                // Reads the character right after ENDLIMIT. At the end of the string it uses 'n',
                // which matches no operator, so no wrapping happens.
                char checkAfter = (solverForm.Length <= checkAfterWithSpace) ? 'n' : solverForm.ToCharArray()[checkAfterWithSpace];

                //If next LIMIT is immediately after our currently discovered one, don't add parens.
                if (solverForm.Length >= checkAfterWithSpace + 1 + 5 && solverForm.Substring(checkAfterWithSpace + 1, 5).Equals("LIMIT")) {
                    continue;
                }

                if (solverForm.ToCharArray()[startOfStuff].Equals('('))
                    continue;//leave as is
                if (solverForm.ToCharArray()[endOfStuff].Equals(')'))
                    continue;//leave as is
                if (checkAfter.Equals('*') || checkAfter.Equals('+') || checkAfter.Equals('-') || checkAfter.Equals('÷') || checkAfter.Equals('^')) {//operator after endlimit so we need parens
                    // Wraps the text between the comma and ENDLIMIT in parentheses. Positions
                    // recorded for later limits are shifted to match the inserted characters.
                    solverForm = solverForm.Substring(0, startOfStuff) + "(" + solverForm.Substring(startOfStuff, endOfStuff - startOfStuff) + ")" + solverForm.Substring(endOfStuff, solverForm.Length - endOfStuff);
                    for (int k = i + 1; k < commas.Count; k++) {
                        // For example, a later comma lying before the wrapped ENDLIMIT moves by 1
                        // for the "(", while one after it also passes the ")" and moves by 2.
                        commas[k] += (commas[k] >= endOfStuff) ? 2 : 1;
                        endlimits[k] += 2;
                    }
                }
            }
            return solverForm;
        }

        /// <summary>
        /// Patterns used by ApplyReversePythagoreanIdentity. Each goal is a Pythagorean identity
        /// solved for the starting square. For example, sin²+cos²=1 gives sin(x)^2 = 1-cos(x)^2,
        /// and 1+tan²=sec² gives tan(x)^2 = sec(x)^2-1.
        /// </summary>
        private static readonly Node sin2start = Make("sin(x)^2");
        private static readonly Node sin2goal = Make("1-cos(x)^2");
        private static readonly Node cos2start = Make("cos(x)^2");
        private static readonly Node cos2goal = Make("1-sin(x)^2");
        private static readonly Node tan2start = Make("tan(x)^2");
        private static readonly Node tan2goal = Make("sec(x)^2-1");
        private static readonly Node csc2start = Make("csc(x)^2");
        private static readonly Node csc2goal = Make("1+cot(x)^2");
        private static readonly Node sec2start = Make("sec(x)^2");
        private static readonly Node sec2goal = Make("tan(x)^2+1");
        private static readonly Node cot2start = Make("cot(x)^2");
        private static readonly Node cot2goal = Make("csc(x)^2-1");
    }
}
