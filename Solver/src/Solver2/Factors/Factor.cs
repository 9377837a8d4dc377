/*
 * Base class for nodes whose equality is their whole value. Each factor registers itself in
 * Factors under its NodeGuid when constructed. ValueEquals and Match both reduce to Equals. Match
 * can also search inside a non-factor source to find equal factors among its descendants,
 * rebuilding the steps of each such match to cover the whole source.
 */
using System.Collections.Generic;
using Solver.Solver2.Explanations;

namespace Solver2.Factors
{
    internal abstract class Factor : Node
    {
        protected Factor(Node stepParent = null, Explanation explanation = null) : base (stepParent, explanation)
        {
            Factors.Add(NodeGuid, this);
        }

        /// <summary>
        /// The error value is a Variable named "error" flagged Error, whatever factor type was
        /// wanted.
        /// </summary>
        public new static Factor MakeError(Explanation expl)
        {
            return new Variable("error") { Explanation = expl, Error = true };
        }

        internal override bool ValueEquals(Node other)
        {
            return Equals(other);
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false,
            bool limitMatchPartDepth = false)
        {
            #region matchPart

            // With matchPart set, a source that is not itself a factor is searched recursively
            // through each child. Each match found inside a child has its Steps rebuilt as the
            // whole source, with that child replaced by the match's steps.
            if (matchPart && !limitMatchPartDepth)
            {
                if (!(source is Factor))
                {
                    foreach (var child in source.Children())
                    {
                        foreach (var c in Match(child, mo, true))
                        {
                            var capturedMatch = c;
                            c.Steps = source.Apply<Node>(child, x => capturedMatch.Steps);
                            yield return c;
                        }
                    }
                }
            }
            // Direct matches use a fresh MatchObject, or a child of the one passed in, so the
            // object given by the caller is not the one yielded.
            mo = mo == null ? new MatchObject() : mo.MakeChild();

            #endregion

            // A factor matches a node only when Equals holds. The source then serves as both the
            // steps and the matched node.
            if (Equals(source))
            {
                mo.Steps = source;
                mo.MatchNode = source;
                yield return mo;
            }
        }

        /// <summary>
        /// Default for factors with no rational value; subclasses such as Constant override it.
        /// </summary>
        internal override RationalNumber MakeRationalNumber(SimplifyOptions so = null)
        {
            return RationalNumber.MakeError(new Explanation("{0} can not be made into a RationalNumber", this));
        }
    }
}
