/*
 * Kinds of number a coefficient can be: integer, rational, radical, real, or imaginary.
 */
namespace Solver2
{
    public enum CoefficientType
    {
        Integer,
        Rational,
        Radical,
        Real,
        Imaginary
    }
}
