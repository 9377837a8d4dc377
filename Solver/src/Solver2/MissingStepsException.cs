/*
 * Exception whose message names a node absent from a chain of steps, plus the chain's first and
 * last nodes.
 */
using System;

namespace Solver2
{
    [Serializable]
    public class MissingStepsException : Exception
    {
        public MissingStepsException(Node original, Node oldestAncestor, Node youngest)
            : base("The node " + original + " is not in the steps starting at " + oldestAncestor + " and ending at " + youngest + ".")
        {
            
        }
    }
}
