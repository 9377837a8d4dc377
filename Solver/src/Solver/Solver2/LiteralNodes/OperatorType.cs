/*
 * Every operator or grouping symbol a literal node can hold. These cover arithmetic, comparison
 * and plus-minus signs, degree, minute and second marks, three kinds of brackets, set operators,
 * punctuation, calculus symbols, overbars and absolute value bars. Multiplication and division
 * each have two written forms.
 */
namespace Solver.Solver2.LiteralNodes
{
    public enum OperatorType
    {
        Plus,
        Minus,
        MultDot,
        MultCross,
        DivObelus,
        DivSlash,
        PlusMinus,
        Equals,
        NotEquals,
        GreaterThan,
        GreaterOrEqual,
        LessThan,
        LessOrEqual,
        Degrees,
        Minutes,
        Seconds,
        LeftParen,
        RightParen,
        LeftBracket,
        RightBracket,
        LeftBrace,
        RightBrace,
        Percent,
        Union,
        Intersection,
        Factorial,
        Colon,
        Comma,
        ChemistryArrow,
        FunctionApplication,
        Newline,
        Limit,
        Summation,
        Integral,
        Angle,
        DifferentialD,
        Overbar,
        AbsoluteValueBar
    }
}
