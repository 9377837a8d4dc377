namespace Solver
{
    public class GraphImage
    {
    }
}
