/*
 * A binary node for an equation between two sides. Text formats join the two renderings with an
 * equals sign, with spaces around it in LaTeX only. Operations that would treat the equation as a
 * value, such as expanding, distributing, identity, evaluation and retraction, return error nodes
 * carrying explanations instead of throwing. Match accepts only another Equality and matches the
 * two sides in turn, rebuilding the source equation from each side's steps.
 */
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using System.Globalization;

namespace Solver.Solver2.Operators.BinaryOperators
{
    class Equality : BinaryOperation
    {
        public Equality(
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

        public override string ToString()
        {
            return LeftChild.ToString() + "=" + RightChild.ToString();
        }

        public override string ToAsciiMath()
        {
            return LeftChild.ToAsciiMath() + "=" + RightChild.ToAsciiMath();
        }

        public override string ToLatex()
        {
            return LeftChild.ToLatex() + " = " + RightChild.ToLatex();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return LeftChild.ToSeoText(options) + "=" + RightChild.ToSeoText(options);
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            // Both sides are rendered at depth 0 inside an mrow whatever depth is given, so they
            // get no indentation.
            return $"<mrow>\n" + LeftChild.ToMathML(ci, 0) + "<mo>=</mo>" + RightChild.ToMathML(ci, 0) + "</mrow>";
        }

        public override string ToSolverFormatUndecorated()
        {
            return LeftChild.ToSolverFormat() + "=" + RightChild.ToSolverFormat();
        }

        internal override Node Clone()
        {
            // Both sides are cloned as well; step parent and explanation are carried over.
            return new Equality(LeftChild.Clone(), RightChild.Clone(), StepParent, Explanation);
        }

        internal override BinaryOperation ReplaceBoth(Node lhn, Node rhn)
        {
            // The result has no step parent or explanation, unlike Concatenation.ReplaceBoth.
            return new Equality(lhn, rhn);
        }

        public Equality ReplaceRight(Node rhn)
        {
            // Keeps the left side as it is; Match uses this to put a matched right side back into
            // the equation.
            return new Equality(LeftChild, rhn);
        }

        public Equality ReplaceLeft(Node lhn)
        {
            // Keeps the right side as it is; Match uses this to put a matched left side back into
            // the equation.
            return new Equality(lhn, RightChild);
        }

        internal override bool GetLeftChildParen()
        {
            return false;
        }

        internal override bool GetRightChildParen()
        {
            return false;
        }

        // An equation is a statement, not a value: it has no number, identity or distribution of
        // its own, and its sides are worked on separately.
        internal override Node DistributeLeftOrRight()
        {
            return MakeError(new Explanation("An equation does not distribute."));
        }

        internal override Node Expand()
        {
            return MakeError(new Explanation("An equation does not expand."));
        }

        internal override Node ApplyLeftOrRightIdentity()
        {
            return MakeError(new Explanation("An equation has no identity."));
        }

        internal override RationalNumber EvaluateRationals()
        {
            return RationalNumber.MakeError(new Explanation("Cannot evaluate an equation to a number."));
        }

        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            return RationalNumber.MakeError(new Explanation("Cannot make an equation into a single RationalNumber."));
        }

        internal override BinaryOperation GetRetractionFixLeft()
        {
            return MakeError(new Explanation("RetractionFixLeft not applicable to an equation."));
        }

        internal override BinaryOperation GetRetractionFixRight()
        {
            return MakeError(new Explanation("RetractionFixRight not applicable to an equation."));
        }

        /// <summary>
        /// An equation pattern matches an equation side by side.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false, bool limitMatchPartDepth = false)
        {
            // Any source that is not an equation ends the sequence with no matches.
            var equality = source as Equality;
            if (equality == null)
            {
                yield break;
            }

            // Starts a new MatchObject when the caller passes none; otherwise matching goes on
            // from a child of the given one.
            mo = mo == null ? new MatchObject() : mo.MakeChild();
            // Each left-side match is tried, and for each the right side is matched starting from
            // that match's object, so the results cover every left-right pair and right-side
            // matching builds on what the left side produced.
            foreach (var moLeft in LeftChild.Match(equality.LeftChild, mo))
            {
                // The left side's steps are put back into the source equation with its right side
                // kept, so Steps holds a whole equation before the right side is matched.
                moLeft.Steps = equality.ReplaceLeft(moLeft.Steps);
                foreach (var moRight in RightChild.Match(equality.RightChild, moLeft))
                {
                    // The cast holds because moLeft.Steps was set to an Equality above; the right
                    // side's steps then replace that equation's right side.
                    moRight.Steps = ((Equality)moLeft.Steps).ReplaceRight(moRight.Steps);
                    // MatchNode is set to the rebuilt equation too, so the caller receives the
                    // whole equation as the matched node rather than only its right side.
                    moRight.MatchNode = moRight.Steps;
                    yield return moRight;
                }
            }
        }
    }
}
