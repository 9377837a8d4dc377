namespace Solver.Solver2.LiteralNodes
{
    using System.Collections.Generic;
    using global::Solver2;
    using Explanations;

    internal abstract class LiteralNode : Node
    {
        protected List<Node> ChildNodes;

        protected LiteralNode(Node stepParent, Explanation explanation) : base(stepParent,explanation)
        {
        }

        internal override IEnumerable<Node> Children()
        {
            // Unset ChildNodes yields an empty sequence, so callers need no null check.
            return ChildNodes ?? new List<Node>();
        }

        internal override bool ValueEquals(Node other)
        {
            // Literals never match any node by value.
            return false;
        }

        public abstract override string ToString();
        public abstract override string ToAsciiMath();
    }
}
