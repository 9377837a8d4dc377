namespace Solver
{
    /// <summary>
    /// The picture of a graph attached to a step (ProbStep.Graph). Nothing fills it in: graphs
    /// leave the solver as graphInput text, drawn by the apps.
    /// </summary>
    public class GraphImage
    {
    }
}
