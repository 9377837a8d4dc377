/*
 * Carries three variable-name strings and a flag for implicit problems.
 */
namespace Solver.Calculus
{
    internal class ImplicitInfo
    {
        public bool IsImplicitProb = false;
        /// <summary>
        /// Copies every field into a new instance; strings are immutable and the flag is a value,
        /// so the copy shares nothing changeable with the original.
        /// </summary>
        public ImplicitInfo Clone()
        {
            return new ImplicitInfo
            {
                SubVar = SubVar,
                FunctionVar = FunctionVar,
                RespectToVar = RespectToVar,
                IsImplicitProb = IsImplicitProb
            };
        }
        public string SubVar = "";
        public string FunctionVar = "";
        public string RespectToVar = "";
    }
}
