/*
 * Wraps a single child expression in a pair of delimiters, optionally followed by a subscript, and
 * renders that wrapper in each export format. VectorBracket forces angle delimiters on both sides.
 * Otherwise LeftBracket and RightBracket each pick square or round for their own side, so a mixed
 * pair such as [x) is possible. Negate and RemoveExtraneousParens both walk down through directly
 * nested wrappers to reach the inner expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Solver2;
using Solver.Solver2.Explanations;
using Solver2.Operators.BinaryOperators;
using System.Globalization;

namespace Solver.Solver2.LiteralNodes
{

	/// <summary>
	/// Parentheses, brackets, et cetera.
	/// </summary>
	class ParenthesesLiteral : LiteralNode
	{
		internal bool LeftBracket, RightBracket, VectorBracket;

		/// <summary>
		/// Null when there is no subscript. Each text export appends the subscript after the
		/// closing delimiter, and MathML makes the fenced group the base of an msub.
		/// </summary>
		internal readonly Node Subscript;

        public ParenthesesLiteral(Node child, Node subscript = null, bool isLeftBracket = false, bool isRightBracket = false, bool isVector = false, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            // The constructor stores exactly one child, and GetContents and the exports read only
            // ChildNodes[0].
            ChildNodes = new List<Node>() { child };
            LeftBracket = isLeftBracket;
            RightBracket = isRightBracket;
            VectorBracket = isVector;
            Subscript = subscript;
        }

        internal override Node Clone()
        {
            // The child and subscript nodes are passed as they are, so the clone shares them with
            // the original.
            return new ParenthesesLiteral(ChildNodes[0], Subscript, LeftBracket, RightBracket, VectorBracket, StepParent, Explanation);
        }

        public List<Node> GetChildren()
        {
            // Returns the node's own list, so changes made through it alter this node.
            return ChildNodes;
        }

        public Node GetContents()
        {
            return ChildNodes[0];
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new StringBuilder();
            var ind = new string(' ', depth);
            var open = LeftBracket ? (VectorBracket ? "〈" : "[") : (VectorBracket ? "〈" : "(");
            var close = RightBracket ? (VectorBracket ? "〉" : "]") : (VectorBracket ? "〉" : ")");
            if (Subscript != null)
            {
                sb.Append("<msub><mrow>");
            }
            sb.Append(ind + "<mfenced open=\"" + open + "\" close=\"" + close + "\">\n");
            sb.Append(ChildNodes[0].ToMathML(ci, depth + 1));
            sb.Append(ind + "</mfenced>\n");
            if (Subscript != null)
            {
                // The subscript goes through ToMathMLUndecorated rather than ToMathML, and it uses
                // the same depth as the wrapper.
                sb.Append("</mrow><mrow>").Append(Subscript.ToMathMLUndecorated(ci, depth)).Append("</mrow></msub>");
            }
            return sb.ToString();
        }

        public override string ToLatex()
        {
            var open = LeftBracket ? (VectorBracket ? "\\left\\langle" : "\\left[ ") : (VectorBracket ? "\\left\\langle" : "\\left( ");
            var close = RightBracket ? (VectorBracket ? "\\right\\rangle" : "\\right] ") : (VectorBracket ? "\\right\\rangle" : "\\right) ");
            var subscript = (Subscript != null) ? "_{" + Subscript.ToLatex() + "}" : "";
            return open + ChildNodes[0].ToLatex() + close + subscript;
        }

        public override string ToString()
		{
            var str = (LeftBracket ? (VectorBracket ? "〈" : "[") : (VectorBracket ? "〈" : "(")) + ChildNodes[0].ToString() + (RightBracket ? (VectorBracket ? "〉" : "]") : (VectorBracket ? "〉" : ")"));
            if (Subscript != null)
            {
                // ToString writes the subscript in square brackets, while ToAsciiMath writes it as
                // _( ). Both use the subscript's ToString text rather than its own export: (x)
                // with subscript 2 gives "(x)[2]" here.
                str += "[" + Subscript + "]";
            }
            return str;
		}

		public override string ToAsciiMath()
		{
			var str = (LeftBracket ? (VectorBracket ? "(:" : "[") : (VectorBracket ? "(:" : "(")) + ChildNodes[0].ToAsciiMath() + (RightBracket ? (VectorBracket ? ":)" : "]") : (VectorBracket ? ":)" : ")"));
			if (Subscript != null)
			{
				str += "_(" + Subscript + ")";
			}
			return str;
		}

        public override string ToSeoText(SeoTextOptions options)
        {
            // VectorBracket is checked before the side flags and produces plain < and > characters
            // rather than the angle characters used by the other exports.
            var open = VectorBracket ? "<" : (LeftBracket ? "[" : "(");
            var contents = ChildNodes[0].ToSeoText(options);
            var close = VectorBracket ? ">" : (RightBracket ? "]" : ")");
            var subscript = (Subscript != null) ? "_" + Subscript.ToSeoText(options) : "";

            return open + contents + close + subscript;
        }

        public override string ToSolverFormatUndecorated()
        {
            // Solver format puts a + before the opening delimiter and encloses any subscript in
            // corner brackets. For example, (x) with subscript n becomes +(x)「n」 when x and n
            // render as themselves.
            var str = "+" + (LeftBracket ? (VectorBracket ? "〈" : "[") : (VectorBracket ? "〈" : "(")) + ChildNodes[0].ToSolverFormat() + (RightBracket ? (VectorBracket ? "〉" : "]") : (VectorBracket ? "〉" : ")"));         
            if (Subscript != null)
            {
                str = str + "「" + Subscript.ToSolverFormatUndecorated() + "」";
            }
            return str;
        }

		public override bool Equals(object obj)
		{
			var other = obj as ParenthesesLiteral;

			if (other == null)
			{
				return false;
			}

			return other.ChildNodes.SequenceEqual (ChildNodes)
				&& other.Subscript == Subscript
				&& other.LeftBracket == LeftBracket
				&& other.RightBracket == RightBracket;
		}

		public override int GetHashCode()
		{
			// Hashes the contents and the two side flags, all of which Equals also compares, so
			// nodes that Equals matches pass the same values to MakeHash.
			return MakeHash(ChildNodes[0], LeftBracket, RightBracket);
		}

		internal override Node Negate()
		{
			// Descends through every directly nested wrapper, so ((x - 1)) reaches x - 1. The
			// result multiplies that inner node by -1, and the wrappers themselves, including any
			// subscript, do not appear in it.
			var current = (Node)this;

			while (current is ParenthesesLiteral)
			{
				current = current.Children().First();
			}

			return new Multiplication(-1, current, true, true, false, true);
		}

		/// <summary>
		/// Removes parentheses around single terms. Gathering parentheses are not considered extraneous.
		/// </summary>
		internal Node RemoveExtraneousParens()
		{
			Node current = this;

			// Unwrapping stops at a wrapper that carries a subscript or whose content is an
			// ExpressionListLiteral. Example: ((x)) yields x, while ((a, b)) stops at the inner
			// wrapper when a, b is an expression list.
			while (current is ParenthesesLiteral && (((ParenthesesLiteral)current).Subscript == null && !(current.Children().First() is ExpressionListLiteral)))
			{
				current = current.Children().First();
			}

			if (current == this)
			{
				// Reached only when even the outermost layer must stay, so the caller gets the
				// MakeError result instead of this node.
				return MakeError("No extraneous parentheses.");
			}

			return current.SkipIntermediateSteps (this, "Remove parentheses.");
		}
	}
}
