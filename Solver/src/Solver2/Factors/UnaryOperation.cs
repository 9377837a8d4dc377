/*
 * Base for single-argument nodes. It stores a required argument, rejects null at construction, and
 * supplies an error node instead of throwing.
 */
using System;

namespace Solver2.Factors
{
    using Solver.Solver2.Explanations;
    using Operators.UnaryOperators;
    using _0;

    abstract partial class
	UnaryOperation
		: Node
	{
		protected internal readonly Node _Arg;

		internal UnaryOperation(Node arg, Node stepParent, Explanation exp)
		{
			if (arg == null)
		 		throw new ArgumentNullException ("arg", "arg cnnot be null");

		 	_Arg = arg;
		 	Explanation = exp;
		}

		internal virtual Node Arg
		{
			get
			{
				if(_Arg != null)
		 			return _Arg;
				return RationalNumber.One;
			}
		}

        /// <summary>
        /// Hides Node.MakeError. The error result is a Sqrt over a variable named error with Error
        /// set, so callers must test the Error flag rather than the node's type.
        /// </summary>
        internal new static UnaryOperation MakeError(Explanation expl)
        {
            return new Sqrt(new Variable("error")) { Explanation = expl, Error = true };
        }
    }
}
