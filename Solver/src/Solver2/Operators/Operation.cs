using Solver.Solver2.Explanations;

namespace Solver2.Operators
{
    /// <summary>
    /// The base class for all operators
    /// </summary>
    public abstract class Operation : Node
    {
        /// <summary>create an operation solving step</summary>
        /// <param name="stepParent">The root step for this step</param>
        /// <param name="explanation">An explanation that explains the step for a user</param>
        protected Operation(Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            
        }
    }
}
