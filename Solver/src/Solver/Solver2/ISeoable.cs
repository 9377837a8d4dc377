/*
 * Contract for producing plain text from an object under given SeoTextOptions.
 */
namespace Solver.Solver2
{
    using Explanations;

    internal interface ISeoable
    {
        string ToSeoText(SeoTextOptions options);
    }
}
