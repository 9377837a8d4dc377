/*
 * Formatting wrappers that chain so one node can carry several styles, each written as an opening
 * and closing pair in two formats: the solver's tag syntax and MathML. A chain is a singly linked
 * list through InnerAttribute. Every prefix method writes its own opening tag before the inner
 * chain's prefix, and every suffix method writes the inner suffix before its own closing tag, so
 * the tags nest correctly. For example, Bold holding an Italic gives the solver prefix
 * "<Z>BOLD,<Z>ITAL," and the suffix "<z><z>". Clone copies the whole chain.
 */
using System;
using Solver2;

namespace Solver.Solver2.Attributes
{
    abstract class NodeAttribute : ICloneable
    {
        /// <summary>
        /// Next, more deeply nested attribute; null ends the chain.
        /// </summary>
        protected NodeAttribute InnerAttribute;

        internal abstract string GetSolverPrefix();
        internal abstract string GetSolverSuffix();
        internal abstract string GetMathMLPrefix();
        internal abstract string GetMathMLSuffix();
        public abstract object Clone();
        

        /// <summary>
        /// Appends inner at the end of outer's chain, not directly under outer, so any nesting
        /// outer already has is kept. Outer is changed in place, so every other holder of it sees
        /// the new tail. A null outer returns inner unchanged, and a null inner leaves the chain as
        /// it was.
        /// </summary>
        internal static NodeAttribute CombineAttributes(NodeAttribute outer, NodeAttribute inner)
        {
            if (outer == null)
                return inner;
            var deep = outer;
            while(deep.InnerAttribute != null)
                deep = deep.InnerAttribute;
            deep.InnerAttribute = inner;
            return outer;
        }
    }

    class Bold : NodeAttribute
    {
        internal override string GetSolverPrefix()
        {
            return "<Z>BOLD," + (InnerAttribute == null ? "" : InnerAttribute.GetSolverPrefix());
        }

        internal override string GetSolverSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetSolverSuffix()) + "<z>";
        }

        internal override string GetMathMLPrefix()
        {
            return "<mrow class=\"ExplanationBold\">" + (InnerAttribute == null ? "" : InnerAttribute.GetMathMLPrefix());
        }

        internal override string GetMathMLSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetMathMLSuffix()) + "</mrow>";
        }

        public override object Clone()
        {
            // Clones the inner chain as well, so the copy shares no attribute object with this
            // one.
            return new Bold {InnerAttribute = InnerAttribute == null ? null : InnerAttribute.Clone() as NodeAttribute};
        }
    }

    class Colored : NodeAttribute
    {
        internal readonly string ColorString;
        /// <summary>
        /// int.MaxValue marks a color the constructor did not recognise; only the gray spellings
        /// replace it.
        /// </summary>
        internal readonly int ColorInt = int.MaxValue;

        /// <summary>
        /// Gray is recognised without regard to case, as a name, as the hex text 808080 or as the
        /// integer text -8355712, and all four become the name gray with that integer. Any other
        /// string is kept exactly as given, together with the marker value, so it can still render
        /// in MathML if it is exactly blue, but its solver prefix throws. A null string throws on
        /// ToLower.
        /// </summary>
        internal Colored(string colorString)
        {
            var lowercaseCol = colorString.ToLower();
            if (lowercaseCol == "gray" || lowercaseCol == "grey" || lowercaseCol == "808080" || lowercaseCol == "-8355712")
            {
                colorString = "gray";
                ColorInt = -8355712;
            }
            ColorString = colorString;
        }

        internal override string GetSolverPrefix()
        {
            // Only gray sets ColorInt, so every other color ends here with an exception.
            if (ColorInt == int.MaxValue)
                throw new ArgumentException("Invalid color found");
            return "<C><I>" + ColorInt + "<i>" + (InnerAttribute == null ? "" : InnerAttribute.GetSolverPrefix());
        }

        internal override string GetSolverSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetSolverSuffix()) + "<c>";
        }

        internal override string GetMathMLPrefix()
        {
            // The comparison is exact and case-sensitive on the stored string, so "Blue" throws
            // while "blue" renders.
            if (ColorString.Equals("gray"))
            {
                return "<mrow class='ExplanationGray'>" + (InnerAttribute == null ? "" : InnerAttribute.GetMathMLPrefix());
            }
            if (ColorString.Equals("blue"))
            {
                return "<mrow class='ExplanationBlue'>" + (InnerAttribute == null ? "" : InnerAttribute.GetMathMLPrefix());
            }
            throw new ArgumentException("Invalid color found");
        }

        internal override string GetMathMLSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetMathMLSuffix()) + "</mrow>";
        }

        public override object Clone()
        {
            // Passing ColorString back through the constructor derives ColorInt again; the
            // normalised gray maps to the same values.
            return new Colored(ColorString) {InnerAttribute = InnerAttribute == null ? null : InnerAttribute.Clone() as NodeAttribute };
        }
    }

    class CrossedOut : NodeAttribute
    {
        internal override string GetSolverPrefix()
        {
            return "<X>" + (InnerAttribute == null ? "" : InnerAttribute.GetSolverPrefix());
        }

        internal override string GetSolverSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetSolverSuffix()) + "<x>";
        }

        internal override string GetMathMLPrefix()
        {
            return "<menclose notation=\"updiagonalstrike\">" + (InnerAttribute == null ? "" : InnerAttribute.GetMathMLPrefix());
        }

        internal override string GetMathMLSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetMathMLSuffix()) + "</menclose>";
        }

        public override object Clone()
        {
            return new CrossedOut { InnerAttribute = InnerAttribute == null ? null : InnerAttribute.Clone() as NodeAttribute };
        }
    }

    class Italic : NodeAttribute
    {
        internal override string GetSolverPrefix()
        {
            return "<Z>ITAL," + (InnerAttribute == null ? "" : InnerAttribute.GetSolverPrefix());
        }

        internal override string GetSolverSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetSolverSuffix()) + "<z>";
        }

        internal override string GetMathMLPrefix()
        {
            // Italic is set through mathvariant, while Bold and Colored use CSS classes.
            return "<mrow mathvariant=\"italic\">" + (InnerAttribute == null ? "" : InnerAttribute.GetMathMLPrefix());
        }

        internal override string GetMathMLSuffix()
        {
            return (InnerAttribute == null ? "" : InnerAttribute.GetMathMLSuffix()) + "</mrow>";
        }

        public override object Clone()
        {
            return new Italic { InnerAttribute = InnerAttribute == null ? null : InnerAttribute.Clone() as NodeAttribute };
        }
    }
}
