/*
 * Keeps a completed-problems record in a static field marked ThreadStatic, giving each thread its
 * own slot.
 */
namespace Solver.General
{
    using Solver.Input;
    using System;

    public static class Completed
    {
        [ThreadStatic]
        internal static CompletedProblems GCompleted = new CompletedProblems();
    }
}
