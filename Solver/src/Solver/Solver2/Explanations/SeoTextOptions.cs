/*
 * Holds no data or behaviour; the constructor does nothing.
 */
namespace Solver.Solver2.Explanations
{
    public class SeoTextOptions
    {
        public SeoTextOptions()
        {
        }
    }
}
