/*
 * Base for nodes shown as literal text: they never equal another node, match no pattern and cannot
 * become a rational number, while subclasses supply the text forms.
 */
namespace Solver.Solver2.LiteralNodes
{
    using System.Collections.Generic;
    using global::Solver2;
    using Explanations;

    internal abstract class LiteralNode : Node
    {
        /// <summary>
        /// May stay null; Children then yields a new empty list instead.
        /// </summary>
        protected List<Node> ChildNodes;

        protected LiteralNode(Node stepParent, Explanation explanation) : base(stepParent,explanation)
        {
        }

        internal override IEnumerable<Node> Children()
        {
            return ChildNodes ?? new List<Node>();
        }

        internal override bool ValueEquals(Node other)
        {
            // False even when other is this same node.
            return false;
        }

        /// <summary>
        /// A literal is shown as written: no pattern matches it and it has no numeric value.
        /// </summary>
        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            yield break;
        }

        internal override global::Solver2.Factors.RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            // Reports failure as an error value whose explanation names this node.
            return global::Solver2.Factors.RationalNumber.MakeError(new Explanation("Cannot make {0} into a single RationalNumber.", this));
        }

        public abstract override string ToString();
        public abstract override string ToAsciiMath();
    }
}
