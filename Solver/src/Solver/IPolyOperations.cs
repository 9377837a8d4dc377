/*
 * Extends IOperations with CombineToSingle, which returns its work as a StepHolder.
 */
namespace Solver
{
    interface IPolyOperations:IOperations
    {
        StepHolder CombineToSingle();

    }
}
