/*
 * Step-producing operations shared by the expression kinds. Every member returns a StepHolder,
 * which can be empty.
 */
namespace Solver
{
    using Calculus;
    using System.Collections;

    internal interface IOperations
    {
        StepHolder Simplify();
        StepHolder Factor();
        StepHolder Derivative(string var, ImplicitInfo implicitIdent, ArrayList usedName);
         StepHolder EvaluateLimit(string lim,string var);
         StepHolder CheckConvergent(string var, string start, string lim);
         StepHolder SimplifyForLimit(string var);
    }
}
