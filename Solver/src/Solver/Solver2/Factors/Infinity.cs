/*
 * Represents positive or negative infinity as a named constant whose symbol is ∞ or -∞, with the
 * sign kept in a flag so IsPositive, Negate and Clone work without reading the symbol.
 */
using Solver.Solver2.Explanations;
using Solver2;
using Solver2.Factors;

namespace Solver.Solver2.Factors
{
    internal class Infinity : Constant
    {
        private bool _isPositive;

        internal Infinity(bool positive, Node stepParent = null, Explanation explanation = null)
            : base(positive ? "∞" : "-∞", stepParent, explanation)
        {
            _isPositive = positive;
        }

        internal override bool IsPositive()
        {
            return _isPositive;
        }

        /// <summary>
        /// Negation gives a fresh infinity of the opposite sign with no step parent or explanation.
        /// </summary>
        internal override Node Negate()
        {
            return new Infinity(!_isPositive);
        }

        internal override Node Clone()
        {
            return new Infinity(_isPositive, this, Explanation);
        }

        internal override bool ValueEquals(Node other)
        {
            //Could potentially be different infinities, so return false
            return false;
        }
    }
}
