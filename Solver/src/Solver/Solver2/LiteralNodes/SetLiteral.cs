/*
 * Represents a set in braces and writes it in the solver's own text format, plain text, MathML,
 * LaTeX, AsciiMath and search text. One constructor takes the elements as given; the other splits
 * a comma-separated expression list into elements, keeping any other relation inside the element
 * it joins. ChildNodes holds the elements in order and is what every formatter walks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    internal class SetLiteral : LiteralNode
    {
        public SetLiteral(
            IEnumerable<Node> children,
            Node stepParent = null,
            Explanation explanation = null)
            : base(stepParent, explanation)
        {
            ChildNodes = children.ToList();
        }

        public SetLiteral(Node node, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            ChildNodes = new List<Node>();
            var expr = node as ExpressionListLiteral;
            // A node that is not an expression list becomes the set's only element.
            if (expr == null)
            {
                ChildNodes.Add(node);
            }
            else
            {
                var group = new List<Node>();
                var relations = new List<string>();

                var children = expr.Children().ToList();
                var terms = expr.GetRelations();
                // Children gather into a group until a comma follows one; the comma, or having no
                // relation left at the last child, closes the group into its own expression list,
                // so even a single element is wrapped. Example: children a, b, c with relations <
                // and , give two elements, the list a<b and the list c.
                for (var i = 0; i < children.Count(); i++)
                {
                    group.Add(children[i]);
                    if (i < terms.Count && !terms[i].Equals(","))
                        relations.Add(terms[i]);
                    else
                    {
                        var newExpr = new ExpressionListLiteral(group, relations);
                        ChildNodes.Add(newExpr);
                        group = new List<Node>();
                        relations = new List<string>();
                    }
                }
            }
        }

        public override string ToSolverFormatUndecorated()
        {
            // The elements' solver formats follow the SET field, separated by commas, inside the Z
            // tag pair.
            return "+<Z>SET," + string.Join(",", ChildNodes.Select(x => x.ToSolverFormat())) + "<z>";
        }

        public override string ToString()
        {
            return "{" + string.Join(",", ChildNodes) + "}";
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new StringBuilder();
            string tabBeforeBegin = new string(' ', depth);
            // The braces are written as the editor writes them, which MathMLParser reads back as a
            // set (it takes an mfenced's braces for round ones).
            sb.Append(tabBeforeBegin + "<mrow>\n" + tabBeforeBegin + "<mo>{</mo>\n");
            // Writes every child but the last with a comma after it; an empty set writes only the
            // fence.
            for (int i = 0; i < ChildNodes.Count - 1; i++)
            {
                sb.Append(ChildNodes[i].ToMathML(ci, depth + 1));
                sb.Append(tabBeforeBegin + "<mo>,</mo>\n");
            }
            if (ChildNodes.Count > 0)
                sb.Append(ChildNodes[ChildNodes.Count - 1].ToMathML(ci, depth + 1));
            sb.Append(tabBeforeBegin + "<mo>}</mo>\n" + tabBeforeBegin + "</mrow>\n");
            return sb.ToString();
        }

        public override string ToLatex()
        {
            // An empty result marks the first element, which gets the opening brace; each later
            // element gets a comma instead.
            var result = "";
            for (var i = 0; i < ChildNodes.Count; i++)
                result += result == "" ? "\\left\\{" + ChildNodes[i].ToLatex() : "," + ChildNodes[i].ToLatex();
            result += "\\right\\}";
            return result;
        }

        public override string ToAsciiMath()
        {
            var result = "";
            for (var i = 0; i < ChildNodes.Count; i++)
                result += result == "" ? "{" + ChildNodes[i].ToAsciiMath() : "," + ChildNodes[i].ToAsciiMath();
            result += "}";
            return result;
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            return "{" + string.Join(",", ChildNodes.Select(c => c.ToSeoText(options))) + "}";
        }

        /// <summary>
        /// The clone gets a new list holding the same element nodes, not copies of them, with this
        /// set as its step parent.
        /// </summary>
        internal override Node Clone()
        {
            return new SetLiteral(ChildNodes, this, Explanation);
        }
    }
}
