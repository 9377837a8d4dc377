/*
 * Provides the shared behaviour of operators that take one argument node. The constructor checks
 * the argument and copies its factors into this node's Factors. Equality and hashing depend on the
 * concrete type plus the argument. ReplaceArg replays the step chain of a rewritten argument,
 * wrapping each step in a copy of this operator. Both ApplyRecursivelyWhen and MatchArgAndParts
 * pass changed arguments through ReplaceArg, so the result keeps its step history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.Operators.UnaryOperators
{
    internal abstract class UnaryOperation : Operation
    {
        #region _variables

        /// <summary>
        /// Set once by the constructor and never null or an error node.
        /// </summary>
        internal readonly Node Arg;

        #endregion

        #region _abstract definitions

        /// <summary>
        /// Must return the same concrete operator with newArg in place of Arg; ReplaceArg builds
        /// every step with it.
        /// </summary>
        internal abstract UnaryOperation CopyAndReplaceArg(Node newArg);

        #endregion

        #region _constructors/destructors

        protected UnaryOperation(Node arg, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            if (arg == null)
                throw new ArgumentNullException("arg");
            if (arg.Error)
                throw new ArgumentException("Error node passed to constructor", "arg");
            Arg = arg;
            foreach (KeyValuePair<long, Node> k in arg.Factors)
                Factors.Add(k.Key, k.Value);
        }

        #endregion

        #region _overriden

        public override int GetHashCode()
        {
            return MakeHash(GetType(), Arg);
        }
        public override bool Equals(object obj)
        {
            var other = obj as UnaryOperation;
            // The type check keeps two different operators over equal arguments from counting as
            // equal.
            return other != null && other.GetType() == GetType() && other.Arg.Equals(Arg);
        }
        internal override bool ValueEquals(Node obj)
        {
            var other = obj as UnaryOperation;
            return other != null && other.GetType() == GetType() && other.Arg.ValueEquals(Arg);
        }

        #endregion

        #region _internal functions

        internal UnaryOperation ReplaceArg(Node node, bool nullParent = false)
        {
            var newNodes = new Stack<Node>();
            // Walks StepParent links back to Arg. For a chain Arg ← B ← C, C is pushed and then B,
            // so popping replays B first. If Arg is never reached, the whole chain is replayed.
            while (node != null && node != Arg)
            {
                newNodes.Push(node);
                node = node.StepParent;
            }
            // With nullParent the first rebuilt step has no step parent, which starts a separate
            // detail chain.
            UnaryOperation oldNode = nullParent ? null : this;
            while (newNodes.Any())
            {
                node = newNodes.Pop();
                var newNode = CopyAndReplaceArg(node);
                // Each step's explanation and difficulty are kept, while its parent becomes the
                // previously rebuilt operator.
                newNode = (UnaryOperation)newNode.SkipIntermediateSteps(oldNode, node.Explanation, node.Difficulty);
                newNode.UndefinedExplanation = newNode.UndefinedExplanation ?? node.UndefinedExplanation;
                newNode.ChangedNode = node.GetChangedNode();
                if (node.MoreDetail == null)
                    newNode.MoreDetail = null;
                else if (node.UseContextInMoreDetail)
                    newNode.MoreDetail = ReplaceArg(node.MoreDetail, true);
                else
                {
                    newNode.MoreDetail = node.MoreDetail;
                    // Detail shown without the operator around it is marked non-contextual.
                    newNode.UseContextInMoreDetail = false;
                }
                oldNode = newNode;
            }
            // Returns the last rebuilt step, or this (or null) when node was Arg itself.
            return oldNode;
        }

        internal override Node ApplyRecursivelyWhen<T>(TypeToNode<T> func, TypeToBool<T> when, bool postOrder = true, bool returnErrors = false, bool reassociateLeft = false)
        {
            Node result;
            // In pre-order, func is tried on this node first, and a changed result is returned
            // without visiting Arg.
            if (!postOrder)
            {
                var tempRes = base.ApplyRecursivelyWhen(func, when, false, returnErrors);
                if (this != tempRes)
                    return tempRes;
            }
            result = Arg.ApplyRecursivelyWhen(func, when, postOrder, returnErrors);
            // An error result is dropped unless returnErrors is set, in which case it is returned
            // unwrapped.
            if (result != null && result != Arg && (!result.Error || returnErrors))
            {
                if (result.Error && returnErrors)
                    return result;
                return ReplaceArg(result);
            }
            // In post-order, this node is visited only when the argument stayed unchanged.
            if (postOrder)
                return base.ApplyRecursivelyWhen(func, when, true, returnErrors);
            return this;
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            // Always yields an error value.
            return RationalNumber.MakeError("Functions can not become rational numbers yet");
        }

        /// <summary>
        /// Matches a source of the same operator: first its other parts (variable, limits), then
        /// the argument, whose steps are put back into the source.
        /// </summary>
        protected IEnumerable<MatchObject> MatchArgAndParts(Node source, MatchObject mo, params Func<UnaryOperation, Node>[] parts)
        {
            var other = source as UnaryOperation;
            if (other == null || other.GetType() != GetType())
            {
                return Enumerable.Empty<MatchObject>();
            }

            // Each part narrows the matches. If both sides are null, the matches are kept; if only
            // one is null, all are dropped; otherwise every match expands through the part's
            // Match.
            IEnumerable<MatchObject> matches = new[] { mo == null ? new MatchObject() : mo.MakeChild() };
            foreach (var part in parts)
            {
                Node mine = part(this), theirs = part(other);
                matches = mine == null || theirs == null
                    ? matches.Where(x => mine == null && theirs == null)
                    : matches.SelectMany(x => mine.Match(theirs, x));
            }

            return matches.SelectMany(x => Arg.Match(other.Arg, x)).Select(x =>
            {
                // The argument's matched steps are replayed inside the source operator, so the
                // steps describe the whole expression.
                x.Steps = other.ReplaceArg(x.Steps);
                x.MatchNode = x.Steps;
                return x;
            });
        }
        #endregion
        #region _enumerators

        internal override IEnumerable<Node> Children()
        {
            yield return Arg;
        }
        #endregion
    }
}
