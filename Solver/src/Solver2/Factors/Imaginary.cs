/*
 * Imaginary unit i, built as a Constant named "i". It inherits name-based equality, so it equals
 * any Constant named "i".
 */
using Solver.Solver2.Explanations;

namespace Solver2.Factors
{
    /// <summary>
    /// Imaginary unit.
    /// </summary>
    internal class Imaginary : Constant
    {
        public Imaginary()
            : base("i")
        {
        }

        public static Imaginary Unit
        {
            // Returns a new instance on every read.
            get { return new Imaginary(); }
        }

        internal override Node Clone()
        {
            // Uses SkipIntermediateSteps on a fresh instance with this node and its explanation,
            // instead of the base constructor that links a step parent.
            var clone = new Imaginary();
            return clone.SkipIntermediateSteps(this, Explanation);
        }
    }
}
