/*
 * Kinds of explanation content: words, math, blank, or unknown.
 */
namespace Solver.Solver2.Explanations
{
    public enum ExplanationType
    {
        Unknown,
        Word,
        Math,
        Blank
    }
}
