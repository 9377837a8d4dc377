/*
 * Builds LaTeX-style math markup strings by wrapping the given operand strings in braces and
 * commands, for powers, fractions, radicals and set-builder notation over the reals.
 */
using System;

namespace Solver.General {
    public static class MJax {
        public static string exponent(string b, string exp) {
            return "{" + b + "}^{" + exp + "}";
        }

        public static string fraction(string numerator, string denominator) {
            return "\\frac{" + numerator + "}" + "{" + denominator + "}";
        }

        public static string radical(string index, string value) {
            // A square-root index is dropped by text replacement, so radical("2","x") gives
            // \sqrt{x}; any "sqrt[2]" already inside value is shortened the same way.
            return ("\\sqrt[" + index + "]{" + value + "}").Replace("sqrt[2]", "sqrt");
        }

        public static string setNotationReal(string var) {
            return setNotation(var, var + "\\in\\Bbb R");
        }

        public static string setNotation(string var, string invals) {
            return "\\{" + var + "\\mid " + invals + "\\}";
        }
    }
}
