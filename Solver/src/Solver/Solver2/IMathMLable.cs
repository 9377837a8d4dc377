/*
 * Contract for writing an object as MathML, given a CultureInfo and a depth.
 */
namespace Solver.Solver2
{
    using System.Globalization;

    internal interface IMathMLable
    {
        string ToMathML(CultureInfo ci,int depth);
    }
}
