using System.Collections.Generic;

namespace Solver
{
    public class StepHolder : List<ProbStep>
    {
    }
}
