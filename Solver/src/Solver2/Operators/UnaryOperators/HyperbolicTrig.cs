/*
 * Shared base for the six hyperbolic functions. It holds the function name in Type and renders the
 * node as Type followed by the argument in each output format: plain text, AsciiMath, SEO text,
 * LaTeX, MathML and solver format. Subclasses add only a constructor, CopyAndReplaceArg and Clone.
 */
using Solver.Solver2.Explanations;
using Solver2.Factors;
using System;
using System.Globalization;

namespace Solver2.Operators.UnaryOperators
{
    abstract class HyperbolicTrig : Function
    {
        internal HyperbolicTrig(string type, Node arg, Node stepParent = null, Explanation explanation = null)
            : base(type, arg, stepParent, explanation)
        { }

        /// <summary>
        /// The error placeholder is always a Sinh of a variable named error with Error set,
        /// whatever subclass is asking.
        /// </summary>
        internal static HyperbolicTrig MakeError(Explanation expl)
        {
            return new Sinh(new Variable("error")) { Explanation = expl, Error = true };
        }

        public override string ToString()
        {
            return Type + "(" + Arg.ToString() + ")";
        }

        public override string ToAsciiMath()
        {
            return Type + "(" + Arg.ToAsciiMath() + ")";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Type + "(" + Arg.ToSeoText(options) + ")";
        }

        public override string ToLatex()
        {
            // Uses \left( and \right) so the parentheses scale with the rendered argument.
            return Type + "\\left(" + Arg.ToLatex() + "\\right)";
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            string spaces = new string(' ', depth);
            // The argument is rendered at depth 0, so only the outer mrow is indented by depth
            // spaces.
            string arg = Arg.ToMathML(ci, 0);
            return spaces + "<mrow><mi>" + Type + "</mi><mfenced>\n" + arg + "</mfenced></mrow>\n";
        }

        public override string ToSolverFormatUndecorated()
        {
            string hypFunctionType = "";
            // Each of the six known names maps to itself; any other Type leaves the name empty,
            // giving "+@(" followed by the argument and ")&".
            switch (Type)
            {
                case "sinh":
                    hypFunctionType = "sinh";
                    break;
                case "cosh":
                    hypFunctionType = "cosh";
                    break;
                case "tanh":
                    hypFunctionType = "tanh";
                    break;
                case "sech":
                    hypFunctionType = "sech";
                    break;
                case "csch":
                    hypFunctionType = "csch";
                    break;
                case "coth":
                    hypFunctionType = "coth";
                    break;
            }


            return "+@" + hypFunctionType + "(" + Arg.ToSolverFormat() + ")&";
        }
    }
}
