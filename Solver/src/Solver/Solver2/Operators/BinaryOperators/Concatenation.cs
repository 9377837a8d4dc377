/*
 * A binary node that puts two nodes side by side with nothing between them: each text format
 * writes the left child's output followed by the right child's, and MakeFromList folds a sequence
 * into a left-leaning chain of these nodes. It takes no part in arithmetic: matching yields
 * nothing, conversion to a rational number returns an error value, and expanding, evaluating or
 * retracting throw, while identity and distribution return the node unchanged.
 */
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;

namespace Solver.Solver2.Operators.BinaryOperators
{
    class Concatenation : BinaryOperation
    {
        public Concatenation(
          Node leftChild,
          Node rightChild,
          Node stepParent = null,
          Explanation explanation = null)
          : base(
          leftChild: leftChild,
          rightChild: rightChild,
          stepParent: stepParent,
          explanation: explanation)
        {
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // An empty list means a concatenation used as a pattern matches no source at all, not
            // even another concatenation.
            return new List<MatchObject>();
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            return RationalNumber.MakeError("Cannot convert concat to RationalNumber.");
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // Both children are rendered at the same depth with no wrapping row, so they appear as
            // siblings in the parent's MathML.
            return LeftChild.ToMathML(ci, depth)
              + RightChild.ToMathML(ci, depth);
        }

        public override string ToSolverFormatUndecorated()
        {
            // Only the right child's text passes through RemoveLeadingPlus before it is appended;
            // the left child's text is used as it is.
            return LeftChild.ToSolverFormat() + Node.RemoveLeadingPlus(RightChild.ToSolverFormat());
        }

        public override string ToLatex()
        {
            return LeftChild.ToLatex() + Node.RemoveLeadingPlus(RightChild.ToLatex());
        }

        public override string ToString()
        {
            // Starting from the empty string makes + a string concatenation that calls each
            // child's ToString.
            return "" + LeftChild + RightChild;
        }

        public override string ToAsciiMath()
        {
            return LeftChild.ToAsciiMath() + RightChild.ToAsciiMath();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return LeftChild.ToSeoText(options) + RightChild.ToSeoText(options);
        }

        internal override Node Clone()
        {
            // Unlike Equality.Clone, the children are shared with the copy, not cloned; step
            // parent and explanation are carried over.
            return new Concatenation(LeftChild, RightChild, StepParent, Explanation);
        }

        internal override Node Expand()
        {
            throw new ActionNotSupportedException("Cannot expand ConcatOperation.");
        }

        internal override RationalNumber EvaluateRationals()
        {
            throw new ActionNotSupportedException("Cannot evaluate rationals in ConcatOperation.");
        }

        internal override bool GetLeftChildParen()
        {
            return false;
        }

        internal override bool GetRightChildParen()
        {
            return false;
        }

        internal override BinaryOperation GetRetractionFixLeft()
        {
            throw new ActionNotSupportedException("Cannot retract ConcatOperation.");
        }

        internal override BinaryOperation GetRetractionFixRight()
        {
            throw new ActionNotSupportedException("Cannot retract ConcatOperation.");
        }

        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            // The new node takes this one as its step parent and keeps its explanation.
            return new Concatenation(lhn, rhn, this, Explanation);
        }

        internal override Node ApplyLeftOrRightIdentity()
        {
            // Returns this node itself, not a copy, so identity and distribution steps leave a
            // concatenation as it is.
            return this;
        }

        internal override Node DistributeLeftOrRight()
        {
            return this;
        }

        internal static Node MakeFromList(IEnumerable<Node> list)
        {

            // An empty sequence gives an EmptyLiteral; this check also keeps the seedless
            // Aggregate below from throwing on no elements.
            if (!list.Any())
                return new EmptyLiteral();

            // Folds from the left: for [a, b, c] the result is Concatenation(Concatenation(a, b),
            // c), and a single element comes back as it is, not wrapped.
            return list.Aggregate((current, next) => new Concatenation(current, next));

        }
    }
}
