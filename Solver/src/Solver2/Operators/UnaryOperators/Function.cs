/*
 * Models a generic named one-argument function in the expression tree. It renders itself to
 * MathML, LaTeX, AsciiMath, SEO text and the solver's own text format, and it takes part in
 * pattern matching. The static Make factory turns known names into specialised nodes (absolute
 * value, base-10 and natural logarithms, inverse trig, hyperbolic functions) and sends every other
 * name to Trig.MakeTrig. Equality and hashing both use the type string and the argument, so any
 * two Function nodes with the same name and equal arguments compare equal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.XPath;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2._0;
using Solver2.Operators.BinaryOperators;

namespace Solver2.Operators.UnaryOperators
{
    internal class Function : UnaryOperation
    {
        /// <summary>
        /// Function name; trailing apostrophes are shown as prime marks in MathML.
        /// </summary>
        internal readonly string Type = "";

        internal Function(string type, Node arg, Node stepParent = null, Explanation explanation = null)
            : base(arg, stepParent: stepParent, explanation: explanation)
        {
            Type = type;
            // An undefined argument makes the whole call undefined and carries over the argument's
            // reason.
            if (Arg.Status == StatusEnum.Undefined)
            {
                Status = StatusEnum.Undefined;
                UndefinedExplanation = Arg.UndefinedExplanation;
            }
            // A newly built function reports itself through GetChangedNode.
            _changedNode = this;
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            string tabsString = new string(' ', depth);
            string arg = Arg.ToMathML(ci, 0);
            string primeString = "";
            int i;
            // Counts trailing apostrophes from the end. For "f''" the loop stops at i = 0, which
            // gives two prime marks and the name "f".
            for (i = Type.Length - 1; i >= 0; i--)
            {
                if (Type[i] != '\'')
                {
                    break;
                }

                primeString += "<mo>′</mo>";
            }

            string type = Type.Substring(0, i + 1);
            return tabsString + "<mrow><mi>" + type + "</mi>" + primeString + "<mfenced>\n" + arg + "</mfenced></mrow>\n";
        }

        public override string ToSolverFormatUndecorated()
        {
            return "+" + Type + "(" + Arg.ToSolverFormat() + ")";
        }

        public override string ToLatex()
        {
            return Type + "\\left(" + Arg.ToLatex() + "\\right)";
        }

        public override string ToString()
        {
            return Type + "(" + Arg + ")";
        }

        public override string ToAsciiMath()
        {
            // Only abs gets bar notation; every other name is written as name(arg).
            if (Type == "abs")
            {
                return "|" + Arg.ToAsciiMath() + "|";
            }
            return Type + "(" + Arg.ToAsciiMath() + ")";
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return Type + "(" + Arg.ToSeoText(options) + ")";
        }

        internal override Node Clone()
        {
            return new Function(Type, Arg.Clone(), stepParent: this, explanation: Explanation);
        }

        Node _changedNode;
        internal override Node GetChangedNode()
        {
            return _changedNode;
        }

        internal override UnaryOperation CopyAndReplaceArg(Node newArg)
        {
            // Unlike Clone, this keeps the current node as step parent but passes no explanation.
            return new Function(Type, newArg, stepParent: this);
        }

        public override int GetHashCode()
        {
            // Built from the same two fields Equals compares, so equal functions hash alike.
            return MakeHash(Type, Arg);
        }

        public override bool Equals(object other)
        {
            Function func = other as Function;
            // The test is on Type, not runtime class, so any Function subclass with the same name
            // and an equal argument compares equal.
            return (func != null && Type.Equals(func.Type) && Arg.Equals(func.Arg));
        }

        internal static Node Make(string type, Node arg)
        {
            switch (type)
            {
                case "abs":
                    // log gets base 10 and ln gets base e; the six arc names are built without the
                    // raised-to-minus-one display.
                    return new AbsoluteValue(arg);
                case "log":
                    return new Log(new RationalNumber(10), arg);
                case "ln":
                    return new Log(new Constant("e"), arg);
                case "arcsin":
                    return InverseTrig.MakeTrig(type, false, arg);
                case "arccos":
                    return InverseTrig.MakeTrig(type, false, arg);
                case "arctan":
                    return InverseTrig.MakeTrig(type, false, arg);
                case "arcsec":
                    return InverseTrig.MakeTrig(type, false, arg);
                case "arccsc":
                    return InverseTrig.MakeTrig(type, false, arg);
                case "arccot":
                    return InverseTrig.MakeTrig(type, false, arg);
                case "sinh":
                    return new Sinh(arg);
                case "cosh":
                    return new Cosh(arg);
                case "tanh":
                    return new Tanh(arg);
                case "sech":
                    return new Sech(arg);
                case "csch":
                    return new Csch(arg);
                case "coth":
                    return new Coth(arg);



                default:
                    // Any name not listed above, for example sin or cos, is handed to
                    // Trig.MakeTrig.
                    return Trig.MakeTrig(type, arg);
            }
        }

        internal override IEnumerable<MatchObject> Match(Node source, MatchObject mo = null, bool matchPart = false,
            bool limitMatchPartDepth = false)
        {
            // Each call works on a child of the caller's match object, or on a new one at top
            // level.
            mo = mo == null ? new MatchObject() : mo.MakeChild();
            // For partial matching, a source that is not a function is searched child by child.
            // Each hit's Steps is rebuilt through source.Apply on that child, so it describes the
            // whole source.
            if (matchPart && !limitMatchPartDepth && !(source is Function))
            {
                foreach (Node child in source.Children())
                {
                    foreach (MatchObject c in Match(child, mo, true))
                    {
                        //need to copy so the lambda works
                        var capturedMatch = c;
                        c.Steps = source.Apply(child, x => capturedMatch.Steps);
                        yield return c;
                    }
                }
            }
            // A full match needs the same type string; the pattern's argument is then matched
            // against the source's argument.
            if (source is Function sourceFunc && Type.Equals(sourceFunc.Type))
            {
                //when we match trig parts, don't go down the other branch
                if (matchPart)
                {
                    foreach (Node child in sourceFunc.Children())
                    {
                        foreach (MatchObject c in Match(child, mo, true, limitMatchPartDepth))
                        {
                            //need to copy so the lambda works
                            var capturedMatch = c;
                            c.Steps = sourceFunc.Apply(child, x => capturedMatch.Steps);
                            yield return c;
                        }
                    }
                }
                foreach (MatchObject m in Arg.Match(sourceFunc.Arg, mo))
                {
                    // Each argument match is wrapped back into the source function, and that
                    // wrapped node also becomes the MatchNode.
                    m.Steps = sourceFunc.ReplaceArg(m.Steps);
                    m.MatchNode = m.Steps;
                    yield return m;
                }
            }
        }
    }
}
