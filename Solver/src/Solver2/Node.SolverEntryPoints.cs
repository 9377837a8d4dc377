/*
 * Parses Solver-format strings into expression trees and runs differentiation, integration, limit
 * evaluation, simplification, expansion and factoring on them, then turns each result's chain of
 * steps into a StepHolder for display. Limit evaluation works in rounds:
 * EvaluateAllLimitsAndSimplify repeats EvaluateAllLimitsStep, which tries its strategies in a
 * fixed order and returns after the first one that changes the tree, detected by reference
 * inequality. The rest are helpers used by those solvers: polynomial degree and classification,
 * realness and sign tests, and integration-by-parts ranks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver.Solver2.Factors;
using Solver.Solver2.Operators.BinaryOperators;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2._0.Operators.UnaryOperators;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;

namespace Solver2
{
    public abstract partial class Node : ILatexable, IMathMLable, ISeoable, ISolverable
    {
        /// <summary>
        /// Rewrites a polynomial in withRespectTo into a tidier form; a non-polynomial node comes
        /// back unchanged, so callers can apply it without checking first.
        /// </summary>
        internal Node PolynomialCleanup(Variable withRespectTo)
        {
            if (!IsPolynomialIn(withRespectTo))
            {
                return this;
            }
            // IsPolynomialIn passed above, so the degree is not an error here; for example 3x^2+x
            // has degree 2 and is multiplied through.
            if (GetPolynomialDegree(withRespectTo).Value <= 2)
            {
                return ApplyCompletely<Multiplication>(x => x.MultiplyThrough());
            }

            // Becomes true when at least one term yielded by EnumerateOver<Addition>() contains no
            // Addition of its own, which again selects the multiply-through path.
            bool distributedTwice = false;
            foreach (var term in EnumerateOver<Addition>())
            {
                if (!term.Any<Addition>())
                {
                    distributedTwice = true;
                }
            }

            if (distributedTwice)
            {
                return ApplyCompletely<Multiplication>(x => x.MultiplyThrough());
            }

            var asAddition = this as Addition;
            if (asAddition != null)
            {
                // Only a root Addition reaches GCD factoring, after one full pass of basic
                // simplification; if that pass no longer yields an Addition, the node falls
                // through and is returned unchanged.
                asAddition = asAddition.ApplyCompletely<Node>(x => x.BasicSimplifyStep()) as Addition;
                if (asAddition != null)
                {
                    return asAddition.FactorTermGCD();
                }
            }

            return this;
        }

        /// <summary>
        /// Simplifies every low-degree polynomial factor inside the argument of a Differentiation
        /// before the derivative rules run; any other node type yields an error node.
        /// </summary>
        internal Node DifferentiationPreprocess(Variable withRespectTo)
        {
            var diff = this as Differentiation;
            if (diff == null)
            {
                return MakeError(new Explanation("DifferentiationPreprocess requires a Differentiation object"));
            }
            Node result = this;
            foreach (var term in diff.Arg.EnumerateOver<Addition>())
            {
                foreach (var factor in term.EnumerateOver<Multiplication>())
                {
                    // Only factors of degree 2 or less are simplified; higher-degree factors keep
                    // their written form.
                    if (factor.IsPolynomialIn(withRespectTo) && factor.GetPolynomialDegree(withRespectTo).Value <= 2)
                    {
                        // Each Apply builds on the previous result, so several factors can be
                        // simplified in turn while the surrounding tree is kept.
                        result = result.Apply(factor, x => x.Simplify());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps this node in a Differentiation with respect to the variable x and applies
        /// derivative steps without a final simplification.
        /// </summary>
        public Node DifferentiateNoSimplify()
        {
            Node result = new Differentiation(this, (Variable)Make("x"), null, true, null,
                new Explanation("-----Begin differentiation-----"));
            var self = this;
            // Fractions are checked before exponentiations; the first check that reports Undefined
            // stops the differentiation.
            var argCheck = self.ApplyCompletely<Fraction>(x => x.CheckIfUndefined());
            if (argCheck.Status == StatusEnum.Undefined)
            {
                // The undefined check replaces the argument inside the wrapper, then a clone
                // carries the undefined explanation, so the step shown explains why no derivative
                // exists.
                result = result.Apply(self, x => argCheck);
                result = result.Clone();
                result.Explanation = argCheck.UndefinedExplanation;
                return result;
            }
            argCheck = self.ApplyCompletely<Exponentiation>(x => x.CheckIfUndefined());
            if (argCheck.Status == StatusEnum.Undefined)
            {
                result = result.Apply(self, x => argCheck);
                result = result.Clone();
                result.Explanation = argCheck.UndefinedExplanation;
                return result;
            }
            result =
                result.ApplyCompletely<Differentiation>(
                x => x.DifferentiationStep());

            #region SubstitutionVariable Cleanup

            // Runs after all derivative steps, because SubstitutionVariable.Cleanup works on the
            // finished result.
            SubstitutionVariable.Cleanup(result);

            #endregion

            return result;
        }

        /// <summary>
        /// True only for rational numbers, e, pi, and fractions whose numerator and denominator are
        /// themselves real by this test; any other node, such as a sum like pi+1, returns false.
        /// </summary>
        internal bool IsReal()
        {
            if (this is RationalNumber)
            {
                return true;
            }
            if (Equals(Constant.E))
            {
                return true;
            }
            if (Equals(Constant.Pi))
            {
                return true;
            }
            var asFraction = this as Fraction;
            if (asFraction != null && asFraction.Numerator.IsReal() && asFraction.Denominator.IsReal())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A node passes if it contains neither wrt nor fowrt, holds no imaginary unit, and is not
        /// a number equal to zero. A node that cannot be reduced to a rational number counts as
        /// nonzero, so an expression in another variable such as y passes.
        /// </summary>
        internal bool IsConstantWRTAndNotIAndNotZero(Variable wrt, Variable fowrt = null)
        {
            if (Any<Variable>(x => x.Equals(wrt)))
            {
                return false;
            }
            if (Any<Variable>(x => x.Equals(fowrt)))
            {
                return false;
            }
            if (Any<Imaginary>())
            {
                return false;
            }
            // MakeRationalNumber fails for symbolic nodes; only a successful conversion to zero
            // rejects the node.
            var rat = MakeRationalNumber();
            if (!rat.Error && rat.Equals(RationalNumber.Zero))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only nodes that reduce to a rational number can be positive here; a symbolic node
        /// returns false from both this and IsNegative unless an override says otherwise.
        /// </summary>
        internal virtual bool IsPositive()
        {
            var rat = MakeRationalNumber();
            return !rat.Error && rat.IsPositive();
        }

        internal virtual bool IsNegative()
        {
            var rat = MakeRationalNumber();
            return !rat.Error && rat.IsNegative();
        }


        /// <summary>
        /// A node counts as differentiable when every child does; a node with no children returns
        /// true, because All over an empty sequence is true.
        /// </summary>
        internal virtual bool IsDifferentiable(Variable withRespectTo)
        {
            return Children().All(x => x.IsDifferentiable(withRespectTo));
        }

        /// <summary>
        /// Default for node types that have no exponential form; overrides supply one, and callers
        /// must check the returned node for an error.
        /// </summary>
        internal virtual Exponentiation WriteAsExponentiationForLogCalc(SimplifyOptions so = null)
        {
            return Exponentiation.MakeError(new Explanation("Cannot write {0} as exponentiation for log calc.", this));
        }

        /// <summary>
        /// True when the tree still contains a Differentiation or a Limit operator.
        /// </summary>
        public bool ShouldSkipFormating()
        {
            return (Any<Differentiation>() || Any<Solver.Solver2.Operators.UnaryOperators.Limit>());
        }

        /// <summary>
        /// Builds one ProbStep per step, holding its explanation (default "Rewrite.") and the
        /// step's expression. Unless isMoreDetail is set, the first entry of Steps() is left out;
        /// nested MoreDetail chains are converted with isMoreDetail true, so they keep their first
        /// entry.
        /// </summary>
        internal StepHolder ToStepHolder(bool isMoreDetail = false)
        {
            var result = new StepHolder();
            var steps = isMoreDetail ? Steps() : Steps().Skip(1);
            foreach (var step in steps)
            {
                var explanation = (step.Explanation ?? new Explanation("Rewrite."));
                var holder = new ProbStep();
                holder.Add(explanation);
                var toDisplay = new Explanation("{0}", step);
                holder.Add(toDisplay);
                if (step.MoreDetail != null)
                {
                    holder.MoreSteps = step.MoreDetail.ToStepHolder(true);
                }
                result.TryAdd(holder);
                // For each method label, the first step that sets it wins; later steps cannot
                // overwrite it.
                if (step.DerivationMethod != null && result.derivationMethod == null)
                {
                    result.derivationMethod = step.DerivationMethod;
                }
                if (step.IntegrationMethod != "" && result.integrationMethod == "")
                {
                    result.integrationMethod = step.IntegrationMethod;
                }
                if (step.LimitMethod != "" && result.limitMethod == "")
                {
                    result.limitMethod = step.LimitMethod;
                }
            }

            // An undefined status adds its explanation after all the steps and sets the holder's
            // undefined flag, which the callers read (FunctionOper.Evaluate, FindCriticalPoints).
            if (Status == StatusEnum.Undefined)
            {
                result.add("Undefined", UndefinedExplanation.ToSolverFormat());
                result.undefined = true;
            }

            return result;
        }

        /// <summary>
        /// Writes a non-negative count as base-26 letters with A as the zero digit: 0 gives "A", 25
        /// gives "Z", and 26 gives "BA" (26 % 26 = 0 gives A, then 1 gives B in front).
        /// </summary>
        public static string CountToString(int val)
        {
            string ret = "";
            do
            {
                int offset = val%26;
                ret = ((char) (offset + 'A')) + ret;
                val /= 26;
            } while (val > 0);
            return ret;
        }

        /// <summary>
        /// Parses the input and evaluates every limit in it, followed by a final simplification.
        /// </summary>
        public static StepHolder SolverLimitEvaluate(string solverFormatString)
        {
            return Parser.SolverParser.MakeNode(solverFormatString)
                .EvaluateAllLimitsAndSimplify()
                .ToStepHolder();
        }

        /// <summary>
        /// Applies only the squeeze theorem to each limit; no further evaluation or simplification
        /// follows.
        /// </summary>
        public static StepHolder SolverLimitSqueeze(string solverFormatString)
        {
            return
                Parser.SolverParser.MakeNode(solverFormatString)
                    .ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                        x => x.TrySqueezeTheorem())
                    .ToStepHolder();
        }

        public static StepHolder SolverLimitLHospital(string solverFormatString)
        {
            // Keeps the parsed tree so the no-op case below can return it with its own steps.
            Node result = Parser.SolverParser.MakeNode(solverFormatString);
            Node old = result;
            result = result.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                x => x.LHospitalRuleStep());
            if (result.Equals(old))
            {
                //If it was a no-op, don't bother trying to simplify.
                return old.ToStepHolder();
            }
            result = result.EvaluateAllLimitsAndSimplify();
            return result.ToStepHolder();
        }

        public static StepHolder SolverLimitLeftSide(string solverFormatString)
        {
            // Turns every limit in the input into a left-sided one and shows that rewrite as a
            // single step before evaluating; SolverLimitRightSide below does the same for
            // right-sided limits.
            Node root = Parser.SolverParser.MakeNode(solverFormatString);
            return
                root.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                    x =>
                        x.ReplaceSidedness(Solver.Solver2.Operators.UnaryOperators.Limit.Sidedness.LeftSided))
                    .SkipIntermediateSteps(
                        root, new Explanation("Change the two-sided limit into a left sided limit."))
                    .EvaluateAllLimitsAndSimplify()
                    .ToStepHolder();
        }

        public static StepHolder SolverLimitRightSide(string solverFormatString)
        {
            Node root = Parser.SolverParser.MakeNode(solverFormatString);
            return
                root.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                    x =>
                        x.ReplaceSidedness(Solver.Solver2.Operators.UnaryOperators.Limit.Sidedness.RightSided))
                    .SkipIntermediateSteps(
                        root, new Explanation("Change the two-sided limit into a right sided limit."))
                    .EvaluateAllLimitsAndSimplify()
                    .ToStepHolder();
        }

        public Node EvaluateAllLimitsAndSimplify()
        {
            // Evaluation rounds repeat until they stop changing the tree; then simplification
            // follows, with its steps placed under "Simplify the answer." as more detail.
            var old = ApplyRepeatedly<Node>(x => x.EvaluateAllLimitsStep());
            return
                (old.Simplify())
                    .MakeMoreDetail(old, new Explanation("Simplify the answer."), DifficultyMap.SimplifyTerms);
        }

        /// <summary>
        /// Performs one round of limit evaluation. Each strategy is tried on every limit, and the
        /// method returns as soon as one produces a new tree, so later strategies only run when all
        /// earlier ones left every limit untouched. Limit-law splitting comes before squeeze and
        /// L'Hospital, so each limit is split into parts first.
        /// </summary>
        public Node EvaluateAllLimitsStep()
        {
            Node root = this;

            root = root.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                x => x.SineRatioStep());
            if (!ReferenceEquals(root, this))
            {
                return root;
            }

            root = root.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                x => x.PreSolveManipulation());

            if (!ReferenceEquals(root, this))
            {
                return root;
            }

            root =
                root.ApplyCompletelyPutInMoreDetail<Solver.Solver2.Operators.UnaryOperators.Limit>(
                    x => x.ApplyLimitManipulationAxioms(),
                    new Explanation("Take the limit of each term."));

            if (!ReferenceEquals(root, this))
            {
                // When the limit laws split the expression and any resulting limit does not exist,
                // the first such limit is marked as not existing, and the whole split collapses
                // into one step with that explanation.
                if (!(root is Solver.Solver2.Operators.UnaryOperators.Limit))
                {
                    if (root.Any<Solver.Solver2.Operators.UnaryOperators.Limit>(
                        lim => lim.Status == StatusEnum.DoesNotExist))
                    {
                        var newExplanation = new Explanation("The limit does not exist.");
                        return
                        root.Enumerate<Solver.Solver2.Operators.UnaryOperators.Limit>()
                                .First(lim => lim.Status == StatusEnum.DoesNotExist)
                                .MakeDoesNotExist(newExplanation)
                                .SkipIntermediateSteps(
                                    root,
                                    newExplanation);
                    }
                }
            return root;
            }

            // The squeeze theorem runs only after the limit laws and simpler manipulations have
            // all left the tree unchanged.
            root =
                root.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                    x => x.TrySqueezeTheorem(), false);
            if (!ReferenceEquals(root, this))
            {
                return root;
            }

            root = root.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                x => x.LHospitalRuleStep());
            if (!ReferenceEquals(root, this))
            {
                // Records the method used, which ToStepHolder later copies into the holder's
                // limitMethod.
                root.LimitMethod = "lhospitals";
                return root;
            }
            root = root.ApplyCompletely<Solver.Solver2.Operators.UnaryOperators.Limit>(
                x => x.LogTrickStep());

            if (!ReferenceEquals(root, this))
            {
                root.LimitMethod = "logtrick";
                return root;
            }
            #region Replace numbers here!

            // Collects distinct (variable, target value) pairs from limits whose target is not
            // infinity. Tuple equality compares both items, so two limits of x toward 2 count
            // once.
            var distinctLimits = new HashSet<Tuple<Variable, Node>>();

            foreach (var lim in root.Enumerate<Solver.Solver2.Operators.UnaryOperators.Limit>())
            {
                if (!(lim.ToLimit is Infinity))
                {
                    var varNumberPair = new Tuple<Variable, Node>(lim.FromLimit, lim.ToLimit);
                    distinctLimits.Add(varNumberPair);
                }
            }
            var distinct = distinctLimits.ToList();
            // Both branches apply the same replacement; only the explanation differs. When several
            // pairs exist, the explanation names just one of them.
            if (distinct.Count >= 1)
            {
                var varNumberPair = distinct[0];
                root = root.ApplyCompletelyPutInMoreDetailFixNeg<Solver.Solver2.Operators.UnaryOperators.Limit>(
                    x => x.ApplyReplacementAxioms(),
                    new Explanation("Evaluate the limits by plugging in {0} for all occurrences of {1}.",
                        varNumberPair.Item2, varNumberPair.Item1));
            }
            else
            {
                root = root.ApplyCompletelyPutInMoreDetailFixNeg<Solver.Solver2.Operators.UnaryOperators.Limit>(
                    x => x.ApplyReplacementAxioms(),
                    new Explanation("Evaluate the limits by plugging in the value for the variable."));
            }

            #endregion

            // No early return follows the replacement, so substitution and the constant rule,
            // which only touches limits toward infinity, can both happen in one round.
            root = root.ApplyCompletelyPutInMoreDetailWhen<Solver.Solver2.Operators.UnaryOperators.Limit>(
                x => x.LimitConstantRuleStep(),
                x => x.ToLimit is Infinity,
                new Explanation("Evaluate the limits of constants."));

            if (!ReferenceEquals(root, this))
            {
                return root;
            }

            #region Evaluate numerically
            var preNumerical = root;
            // Evaluates the first remaining limit numerically, one at a time, until none remain.
            while (root.Any<Solver.Solver2.Operators.UnaryOperators.Limit>())
            {
                //Take the first limit
                Solver.Solver2.Operators.UnaryOperators.Limit first =
                    root.Enumerate<Solver.Solver2.Operators.UnaryOperators.Limit>().First();
                Node newLimit = first.EvaluateLimitNumerically();
                // If a limit cannot be evaluated or comes back unchanged, every numeric
                // replacement made in this loop is discarded and the tree from before the loop is
                // kept, so the loop cannot repeat forever.
                if (newLimit.Error || ReferenceEquals(newLimit, first))
                {
                    //Sometimes we can't take any limits numerically, and we don't want to infinitely loop. So, if we never get to the else clause, exit and return what we started with.
                    root = preNumerical;
                    break;
                }
                else
                {
                    Node stepParent = newLimit;
                    //We want to get as close to this thing as possible
                    while (stepParent.StepParent != null && !ReferenceEquals(stepParent.StepParent, first))
                    {
                        stepParent = stepParent.StepParent;
                    }
                    stepParent = stepParent.SkipIntermediateSteps(root);
                    if (newLimit.Status == StatusEnum.DoesNotExist)
                    {
                        // A limit that does not exist numerically becomes the whole result.
                        root = newLimit;

                        break;
                    }
                    else
                    {
                        // Splices the numeric value into the tree and merges the steps since that
                        // limit's step parent into one step with the evaluation's explanation.
                        root = root.Apply(first, x => newLimit);
                        root = root.SkipIntermediateSteps(newLimit.StepParent, newLimit.Explanation);
                    }
                }
            }
            #endregion
            return root;
        }

        /// <summary>
        /// An empty string gives an empty result; null or the text "Division by 0" gives "error".
        /// Anything else is parsed and rendered as AsciiMath.
        /// </summary>
        public static string ConvertToAsciiMath(string solverFormatString)
        {
            if (solverFormatString == "")
            {
                return "";
            }
            if (solverFormatString == null || solverFormatString.Equals("Division by 0"))
            {
                return "error";
            }
            return Parser.SolverParser.MakeNode(solverFormatString).ToAsciiMath();
        }

        #region SimplifyMethods

        /// <summary>
        /// Null, empty or "Division by 0" input gives an empty StepHolder; otherwise the cleaned
        /// tree is passed through DifficultyMap.MakeMoreDetail before conversion.
        /// </summary>
        public static StepHolder SolverClean(string solverFormatString, SimplifyOptions simplifyOptions)
        {
            if (string.IsNullOrEmpty(solverFormatString) || solverFormatString.Equals("Division by 0"))
            {
                return new StepHolder();
            }
            return DifficultyMap
                    .MakeMoreDetail(Parser.SolverParser.MakeNode(solverFormatString).Clean(simplifyOptions))
                    .ToStepHolder();
        }

        public static StepHolder SolverSimplify(string solverFormatString, SimplifyOptions simplifyOptions,
            string callingSimplify = "", bool childrenOnly = false)
        {
            if (string.IsNullOrEmpty(solverFormatString) || solverFormatString.Equals("Division by 0"))
            {
                return new StepHolder();
            }

            // With childrenOnly set, only the root's children are simplified. simplifyOptions is
            // read directly below, so it must not be null.
            var root = Parser.SolverParser.MakeNode(solverFormatString);
            Node result;
            if (childrenOnly)
            {
                result = root.SimplifyChildren(simplifyOptions);
            }
            else
            {
                result = root.Simplify(simplifyOptions);
            }
            var fraction = result.AsTypeIgnoreNegative<Fraction>();
            // Divides out only when the simplified result is a fraction, ignoring a leading
            // negative sign, which is the precondition DivideOut needs.
            if (simplifyOptions.ForceDivideOut && fraction != null)
            {
                result = DivideOut(result);
            }

            if (simplifyOptions.ForceArrange)
            {
                // Arranging runs after any dividing out, so it works on the final form.
                result = result.ForceArrange();
            }
            result = DifficultyMap.MakeMoreDetail(result);
            return result.ToStepHolder();
        }

        #endregion

        ///<summary>
        /// This functions accepts a already simplified answer and divides out the denominator.
        ///</summary>
        public static Node DivideOut(Node ans)
        {
            // Expects the answer to be a fraction, possibly negated; with no fraction here,
            // fraction is null and the next line fails.
            var fraction = ans.AsTypeIgnoreNegative<Fraction>();
            var result = ans.Apply(fraction.Numerator, x => x.Simplify());
            // After the numerator is simplified, DistributeDenominator is applied to every
            // Fraction, then every Fraction is simplified.
            result = result.ApplyCompletely<Fraction>(x => x.DistributeDenominator())
                .ApplyCompletely<Fraction>(x => x.Simplify());
            return result;
        }

        #region Factor Methods

        internal static StepHolder Expand(string solverFormatString)
        {
            // Builds the tree with Make and expands it fully; no input guard is applied.
            return Make(solverFormatString).ExpandCompletely().ToStepHolder();
        }

        /// <summary>
        /// Factors the expression given in Solver format.
        /// </summary>
        /// <param name="solverFormatString">The Solver Format String of the Node you wish to factor.</param>
        /// <returns>A StepHolder wrapping the factored form of the expression.</returns>
        internal static StepHolder Factor(string solverFormatString, SimplifyOptions so = null,bool trySlowMethods = false)
        {
            // A parse that yields null gives an empty StepHolder instead of factoring.
            var root = Parser.SolverParser.MakeNode(solverFormatString);
            if (root == null)
            {
                return new StepHolder();
            }
            return root.FindFactoredForm(so, trySlowMethods).ToStepHolder();
        }

        //~~~~~~~~~~~~~Root-Level methods~~~~~~~~~~~~~
        #region RootLevel

        /// <summary>
        /// Factors the expression given in Solver format.
        /// </summary>
        /// <param name="solverFormatString">The string in Solver format string that we want to factor.</param>
        /// <returns>If the string is empty or equal to "Division by 0", an empty StepHolder.
        /// Otherwise, the steps of the factorization of the node.</returns>
        public static StepHolder SolverFactor(string solverFormatString, SimplifyOptions so, bool trySlowMethods)
        {
            // Rejects null, empty and "Division by 0" input before factoring; the other arguments
            // are passed through unchanged.
            if (string.IsNullOrEmpty(solverFormatString) || solverFormatString.Equals("Division by 0"))
            {
                return new StepHolder();
            }
            return Factor(solverFormatString, so, trySlowMethods);
        }

        /// <summary>
        /// The chosen overload depends on which optional names are given: both functionVar and
        /// subVar, only functionVar, or neither. A subVar given without functionVar is ignored.
        /// Each name is cast to Variable, so a name that does not parse to a Variable throws an
        /// InvalidCastException.
        /// </summary>
        internal static StepHolder SolverDifferentiate(string solverFormatString, string var, string functionVar = "",
            string subVar = "")
        {
            var root = Parser.SolverParser.MakeNode(solverFormatString);
            var variable = (Variable)Parser.SolverParser.MakeNode(var);
            Node result;
            if (functionVar != "" && subVar != "")
            {
                result = root.Differentiate(variable, (Variable)Parser.SolverParser.MakeNode(functionVar),
                    (Variable)Parser.SolverParser.MakeNode(subVar));
            }
            else if (functionVar != "")
            {
                result = root.Differentiate(variable, (Variable)Parser.SolverParser.MakeNode(functionVar));
            }
            else
            {
                result = root.Differentiate(variable);
            }
            result = DifficultyMap.MakeMoreDetail(result);
            return result.ToStepHolder();
        }

        internal static StepHolder SolverIntegrate(string solverFormatString, bool definite = false)
        {
            var root = Parser.SolverParser.MakeNode(solverFormatString);
            // A definite integral is simplified step by step with logs kept separate, and those
            // steps are grouped under "Evaluate."; an indefinite one goes through DifficultyMap
            // instead.
            if (definite)
            {
                var so = new SimplifyOptions
                {
                    DontCombineLog = true
                };
                var root2 = root.Integrate(definite);
                return
                    root2.ApplyCompletely<Node>(x => x.SimplifyStep(so))
                        .MakeMoreDetail(root2, new Explanation("Evaluate.")).ToStepHolder();
            }
            return DifficultyMap.MakeMoreDetail(root.Integrate(definite)).ToStepHolder();
        }

        #endregion

        #endregion
        
        internal bool IsPolynomialIn(Node indeterminate)
        {
            // Answers by matching against the polynomial-with-constant-coefficients pattern set.
            return MatchDictionary.MatchDictionary.PolynomialConstantCoefficients.Contains(this, indeterminate);
        }

        /// <summary>
        /// Differentiates the indeterminate itself, not this node, with respect to withRespectTo.
        /// After FactorOut takes that derivative out of this node, the test passes when the right
        /// child is a polynomial in the indeterminate; any error along the way gives false.
        /// </summary>
        internal bool IsPolynomialInWithOneDerivative(Node indeterminate, Variable withRespectTo)
        {
            var deriv = indeterminate.Differentiate(withRespectTo);
            if (deriv.Error)
            {
                return false;
            }
            var deriv2 = FactorOut(deriv);
            if (deriv2.Error)
            {
                return false;
            }
            return deriv2.RightChild.IsPolynomialIn(indeterminate);
        }

        internal bool IsLinearIn(Node indeterminate)
        {
            // True only for degree exactly 1: for x this holds, while x^2+1 (degree 2) and a
            // constant (degree 0) do not pass.
            return GetPolynomialDegree(indeterminate).Equals(RationalNumber.One);
        }

        #region Integration
        internal bool IsRationalExpressionIn(Node indeterminate)
        {
            return MatchDictionary.MatchDictionary.RationalExpression.Contains(this, indeterminate);
        }

        /// <summary>
        /// Tries the integration patterns first on the integral as written, then on its optimal
        /// change of variables.
        /// </summary>
        internal bool IsIntegrable(Variable withRespectTo)
        {
            var root = new Integration(this,withRespectTo,false);
            if (MatchDictionary.MatchDictionary.Integration.Contains(root,withRespectTo))
            {
                return true;
            }
            var root2 = root.ChangeVariablesOptimally();
            if (MatchDictionary.MatchDictionary.Integration.Contains(root2, withRespectTo))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Computes the degree recursively: zero gives -1, a node without the indeterminate gives
        /// 0, and the indeterminate itself gives 1. A power multiplies its exponent by its base's
        /// degree, a product adds, a sum takes the maximum, and a fraction uses its numerator.
        /// Example: 3*x^2*(x+1) gives 0 + 2*1 + max(1, 0) = 3.
        /// </summary>
        internal RationalNumber GetPolynomialDegree(Node indeterminate)
        {
            if (!IsPolynomialIn(indeterminate))
            {
                return RationalNumber.MakeError(new Explanation("{0} is not a polynomial in {1}.", this, indeterminate));
            }
            if (Equals(RationalNumber.Zero))
            {
                return -1;
            }
            if (!Any<Node>(x => x.Equals(indeterminate)))
            {
                return 0;
            }
            if (Equals(indeterminate))
            {
                return 1;
            }
            var asExp = this as Exponentiation;
            if (asExp != null)
            {
                // The polynomial check has already passed, so the exponent is treated as a
                // RationalNumber by a direct cast.
                var rightRat = (RationalNumber) asExp.RightChild;
                return rightRat.Value*asExp.Base.GetPolynomialDegree(indeterminate).Value;
            }
            var asMul = this as Multiplication;
            if (asMul != null)
            {
                return asMul.LeftChild.GetPolynomialDegree(indeterminate).Value + asMul.RightChild.GetPolynomialDegree(indeterminate).Value;
            }
            var asAdd = this as Addition;
            if (asAdd != null)
            {
                return Math.Max(asAdd.LeftChild.GetPolynomialDegree(indeterminate).Value,
                    asAdd.RightChild.GetPolynomialDegree(indeterminate).Value);
            }
            var asFrac = this as Fraction;
            if (asFrac != null)
            {
                return asFrac.Numerator.GetPolynomialDegree(indeterminate);
            }
            return RationalNumber.MakeError(
                new Explanation("GetPolynomialDegree should not get to this point."));
        }

        /// <summary>
        /// True only for a Fraction whose numerator degree is below its denominator degree; for
        /// example, x/(x^2+1) gives 1 &lt; 2.
        /// </summary>
        internal bool IsProperRationalExpressionIn(Node indeterminate)
        {
            if (!IsRationalExpressionIn(indeterminate))
            {
                return false;
            }
            var asFrac = this as Fraction;
            if (asFrac == null)
            {
                return false;
            }
            return asFrac.Numerator.GetPolynomialDegree(indeterminate).Value <
                   asFrac.Denominator.GetPolynomialDegree(indeterminate).Value;
        }

        #region Integration By Parts

        /// <summary>
        /// Ranks a factor for integration by parts in LIATE order: log of a linear argument 1,
        /// inverse trig of a linear argument 2, algebraic 3, exponential e^(linear) 4, sin or cos
        /// of a linear argument 5. Anything else gives an error value.
        /// </summary>
        internal RationalNumber GetIntegrationByPartsScore(Node withRespectTo)
        {
            if ((this as Log)?.Argument.IsLinearIn(withRespectTo) == true)
            {
                return 1;
            }
            if ((this as InverseTrig)?.Arg.IsLinearIn(withRespectTo) == true)
            {
                return 2;
            }
            if (IsPolynomialIn(withRespectTo))
            {
                return 3;
            }
            var asExp = (this as Exponentiation);
            // Also treats as algebraic any power of the variable with a rational exponent other
            // than -1, which keeps 1/x out of this rank.
            if (asExp?.Base.Equals(withRespectTo) == true && asExp.Exponent is RationalNumber &&
                !asExp.Exponent.Equals(RationalNumber.NegativeOne))
            {
                return 3;
            }
            if (asExp?.Base.Equals(Constant.E) == true && asExp.Exponent.IsLinearIn(withRespectTo))
            {
                return 4;
            }
            var asTrig = this as Trig;
            if ((asTrig is Sin || asTrig is Cos) && asTrig.Arg.IsLinearIn(withRespectTo))
            {
                return 5;
            }

            return RationalNumber.MakeError(new Explanation("Could not get IBP score for {0}", this));
        }
        #endregion

        #endregion

        /// <summary>
        /// Default returns the node itself; overrides may remove a coefficient.
        /// </summary>
        internal virtual Node GetPolyWithoutCoefficient()
        {
            return this;
        }
    }
}
