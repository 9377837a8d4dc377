/*
 * Represents one operator or grouping symbol as a leaf node that holds a single OperatorType
 * value, and renders it into each output format the node tree supports. The static properties
 * create a new instance on every access. Equality and hashing depend on the operator alone, so
 * separately created instances of the same operator compare equal. Each export is a switch over
 * the operator. The MathML, LaTeX and solver-format exports fall back to ToString for operators
 * they do not list, and ToString returns "ERROR" for any operator it does not name, so that text
 * can pass through those fallbacks.
 */
using System;
using System.Linq;
using Solver2;
using Solver.Solver2.Explanations;
using Solver2.Operators.BinaryOperators;
using System.Diagnostics.Contracts;
using System.Globalization;
using Solver2.Operators.UnaryOperators;

namespace Solver.Solver2.LiteralNodes
{
	class OperatorLiteral : LiteralNode
	{
		/// <summary>
		/// Apart from what LiteralNode holds, this is the node's only state. It is set once in the
		/// constructor and drives every switch below, as well as Equals and GetHashCode.
		/// </summary>
		protected readonly OperatorType Operator;


		#region Nodes
		/// <summary>
		/// Each shortcut builds a new node with no step parent or explanation, so placing one in a
		/// tree never ties it to another use of the same operator.
		/// </summary>
		internal static OperatorLiteral Plus
		{
			get { return new OperatorLiteral(OperatorType.Plus); }
		}

		internal static OperatorLiteral Minus
		{
			get { return new OperatorLiteral(OperatorType.Minus); }
		}

		internal static OperatorLiteral MultDot
		{
			get { return new OperatorLiteral(OperatorType.MultDot); }
		}

		internal static OperatorLiteral MultCross
		{
			get { return new OperatorLiteral(OperatorType.MultCross); }
		}

		/// <summary>
		/// Divide produces the obelus form. DivSlash, Limit, Summation, Integral, DifferentialD and
		/// Overbar have no shortcut here and must be built with the constructor.
		/// </summary>
		internal static OperatorLiteral Divide
		{
			get { return new OperatorLiteral(OperatorType.DivObelus); }
		}

		internal static OperatorLiteral PlusMinus
		{
			get { return new OperatorLiteral(OperatorType.PlusMinus); }
		}

		internal static OperatorLiteral EqualsSign
		{
			get { return new OperatorLiteral(OperatorType.Equals); }
		}

		internal static OperatorLiteral NotEquals
		{
			get { return new OperatorLiteral(OperatorType.NotEquals); }
		}

		internal static OperatorLiteral GreaterThan
		{
			get { return new OperatorLiteral(OperatorType.GreaterThan); }
		}

		internal static OperatorLiteral GreaterOrEqual
		{
			get { return new OperatorLiteral(OperatorType.GreaterOrEqual); }
		}

		internal static OperatorLiteral LessThan
		{
			get { return new OperatorLiteral(OperatorType.LessThan); }
		}

		internal static OperatorLiteral LessOrEqual
		{
			get { return new OperatorLiteral(OperatorType.LessOrEqual); }
		}

		internal static OperatorLiteral Degrees
		{
			get { return new OperatorLiteral(OperatorType.Degrees); }
		}

		internal static OperatorLiteral Minutes
		{
			get { return new OperatorLiteral(OperatorType.Minutes); }
		}

		internal static OperatorLiteral Seconds
		{
			get { return new OperatorLiteral(OperatorType.Seconds); }
		}

		internal static OperatorLiteral LeftParen
		{
			get { return new OperatorLiteral(OperatorType.LeftParen); }
		}

		internal static OperatorLiteral RightParen
		{
			get { return new OperatorLiteral(OperatorType.RightParen); }
		}

		internal static OperatorLiteral LeftBracket
		{
			get { return new OperatorLiteral(OperatorType.LeftBracket); }
		}

		internal static OperatorLiteral RightBracket
		{
			get { return new OperatorLiteral(OperatorType.RightBracket); }
		}

		internal static OperatorLiteral LeftBrace
		{
			get { return new OperatorLiteral(OperatorType.LeftBrace); }
		}

		internal static OperatorLiteral RightBrace
		{
			get { return new OperatorLiteral(OperatorType.RightBrace); }
		}

		internal static OperatorLiteral Percent
		{
			get { return new OperatorLiteral(OperatorType.Percent); }
		}

		internal static OperatorLiteral Union
		{
			get { return new OperatorLiteral(OperatorType.Union); }
		}

		internal static OperatorLiteral Intersection
		{
			get { return new OperatorLiteral(OperatorType.Intersection); }
		}
		
		internal static OperatorLiteral Factorial
		{
			get { return new OperatorLiteral(OperatorType.Factorial); }
		}

		internal static OperatorLiteral Colon
		{
			get { return new OperatorLiteral(OperatorType.Colon); }
		}

		internal static OperatorLiteral Comma
		{
			get { return new OperatorLiteral(OperatorType.Comma); }
		}

		internal static OperatorLiteral ChemistryArrow
		{
			get { return new OperatorLiteral(OperatorType.ChemistryArrow); }
		}
		
		internal static OperatorLiteral FunctionApplication
		{
			// 2061; INVISIBLE FUNCTION APPLICATION
			get { return new OperatorLiteral(OperatorType.FunctionApplication); }
		}
		
		internal static OperatorLiteral Newline
		{
			get { return new OperatorLiteral(OperatorType.Newline); }
		}

		internal static OperatorLiteral Angle
		{
			get { return new OperatorLiteral(OperatorType.Angle); }
		}

		internal static OperatorLiteral AbsoluteValueBar
		{
			get { return new OperatorLiteral(OperatorType.AbsoluteValueBar); }
		}
		#endregion

		internal OperatorLiteral(OperatorType oper, Node stepParent = null, Explanation explanation = null)
			: base(stepParent, explanation)
		{
			Operator = oper;
		}

		internal override Node Clone()
		{
			// The copy carries over the operator together with the same step parent and
			// explanation references.
			return new OperatorLiteral(Operator, StepParent, Explanation);
		}

		public override bool Equals(object obj)
		{
			var other = obj as OperatorLiteral;

			// Step parent and explanation are ignored, so two nodes taken from
			// OperatorLiteral.Plus are equal even though each access created a new object.
			// GetHashCode hashes the same single field, which keeps the two methods consistent.
			return other != null && Operator == other.Operator;
		}

		public override int GetHashCode()
		{
			return Operator.GetHashCode();
		}

		#region Exports
		internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
		{
            // Most operators become a plain mo element around the ToString text; for example,
            // Union gives <mo>∪</mo>. Minutes and Seconds are instead superscripts on an empty
            // base, which raises the marks after whatever precedes them. MultCross uses the named
            // cross entity rather than ToString's letter x, and Newline becomes a line-breaking
            // mspace instead of visible text.
            switch (Operator)
            {
                case OperatorType.Minutes:
                    return "<msup><mrow/><mrow><mi>&prime;</mi></mrow></msup>";
                case OperatorType.Seconds:
                    return "<msup><mrow/><mrow><mi>&Prime;</mi></mrow></msup>";
                case OperatorType.MultCross:
                    return "<mo>&Cross;</mo>";
                case OperatorType.FunctionApplication:
                    return "<mo>&#8289;</mo>";
                case OperatorType.Newline:
                    return "<mspace linebreak=\"newline\" class=\"Linebreak\"/>";
                default:
                    return "<mo>" + ToString() + "</mo>";
            }
        }

		public override string ToLatex()
		{
			// Grouping symbols use \left and \right so that LaTeX sizes them to their contents.
			// Braces and percent are escaped because LaTeX treats them as special characters.
			// Command names end in a space so the next token cannot run into them: "\cdot "
			// followed by x stays "\cdot x". Unlisted operators such as AbsoluteValueBar and
			// DifferentialD reach the default, which pads the ToString text into " | " and " d ".
			switch (Operator)
			{
				case OperatorType.Minutes:
					return "\\' ";
				case OperatorType.Seconds:
					return "\\'' ";
				case OperatorType.FunctionApplication:
					return " ";
				case OperatorType.Newline:
					return "\\newline ";
				case OperatorType.Plus:
					return " + ";
				case OperatorType.Minus:
					return " - ";
				case OperatorType.MultDot:
					return "\\cdot ";
				case OperatorType.MultCross:
					return "\\times ";
				case OperatorType.DivObelus:
					return "\\div ";
				case OperatorType.DivSlash:
					return "/";
				case OperatorType.PlusMinus:
					return "\\pm ";
				case OperatorType.Equals:
					return " = ";
				case OperatorType.NotEquals:
					return "\\neq ";
				case OperatorType.GreaterThan:
					return " > ";
				case OperatorType.GreaterOrEqual:
					return "\\geq ";
				case OperatorType.LessThan:
					return " < ";
				case OperatorType.LessOrEqual:
					return "\\leq ";
				case OperatorType.Degrees:
					return "\\degree ";
				case OperatorType.LeftParen:
					return "\\left( ";
				case OperatorType.RightParen:
					return "\\right) ";
				case OperatorType.LeftBracket:
					return "\\left[ ";
				case OperatorType.RightBracket:
					return "\\right] ";
				case OperatorType.LeftBrace:
					return "\\left\\{ ";
				case OperatorType.RightBrace:
					return "\\right\\} ";
				case OperatorType.Percent:
					return "\\%";
				case OperatorType.Union:
					return "\\cup ";
				case OperatorType.Intersection:
					return "\\cap ";
				case OperatorType.Factorial:
					return "!";
				case OperatorType.Colon:
					return "\\colon ";
				case OperatorType.Comma:
					return "\\,";
				case OperatorType.ChemistryArrow:
					return "\\rightarrow ";
				case OperatorType.Limit:
					return "\\lim ";
				case OperatorType.Summation:
					return "\\sum ";
				case OperatorType.Integral:
					return "\\int ";
                case OperatorType.Angle:
                    return "\\angle ";
                case OperatorType.Overbar:
                    return "\\bar{}";
                default:
					return " " + ToString() + " ";
			}
		}

		public override string ToSolverFormatUndecorated()
		{
			// Five operators differ from ToString here. PlusMinus becomes a single backslash, both
			// multiplication signs collapse to *, FunctionApplication writes nothing, and Newline
			// becomes the <N> marker. Everything else is the ToString text; for example, DivObelus
			// gives ÷.
			switch (Operator)
			{
                case OperatorType.PlusMinus:
                    return "\\";
				case OperatorType.MultDot:
				case OperatorType.MultCross:
					return "*";
				case OperatorType.FunctionApplication:
					return "";
				case OperatorType.Newline:
					return "<N>";
				default:
					return ToString();
			}
		}

		public override string ToString()
		{
			// Gives the display character for each operator and supplies the fallback text for the
			// MathML, LaTeX and solver-format exports. Newline shows as an underscore here.
			switch (Operator)
			{
				case OperatorType.Plus:
					return "+";
				case OperatorType.Minus:
					return "-";
				case OperatorType.MultDot:
					return "·";
				case OperatorType.MultCross:
					return "x";
				case OperatorType.DivObelus:
					return "÷";
				case OperatorType.DivSlash:
					return "/";
				case OperatorType.PlusMinus:
					return "±";
				case OperatorType.Equals:
					return "=";
				case OperatorType.NotEquals:
					return "≠";
				case OperatorType.GreaterThan:
					return ">";
				case OperatorType.GreaterOrEqual:
					return "≥";
				case OperatorType.LessThan:
					return "<";
				case OperatorType.LessOrEqual:
					return "≤";
				case OperatorType.Degrees:
					return "°";
				case OperatorType.Minutes:
					return "'";
				case OperatorType.Seconds:
					return "''";
				case OperatorType.LeftParen:
					return "(";
				case OperatorType.RightParen:
					return ")";
				case OperatorType.LeftBracket:
					return "[";
				case OperatorType.RightBracket:
					return "]";
				case OperatorType.LeftBrace:
					return "{";
				case OperatorType.RightBrace:
					return "}";
				case OperatorType.Percent:
					return "%";
				case OperatorType.Union:
					return "∪";
				case OperatorType.Intersection:
					return "∩";
				case OperatorType.Factorial:
					return "!";
				case OperatorType.Colon:
					return ":";
				case OperatorType.Comma:
					return ",";
				case OperatorType.ChemistryArrow:
					return "→";
				case OperatorType.FunctionApplication:
					return "\u2061";
				case OperatorType.Newline:
					return "_";
				case OperatorType.Limit:
					return "lim";
				case OperatorType.Summation:
					return "∑";
				case OperatorType.Integral:
					return "∫";
				case OperatorType.Angle:
					return "∠";
				case OperatorType.DifferentialD:
					return "d";
				case OperatorType.Overbar:
					return "‾";
				case OperatorType.AbsoluteValueBar:
					return "|";
				default:
					return "ERROR";
			}
		}

		public override string ToAsciiMath()
		{
			// Uses AsciiMath spellings, such as xx for the cross, -: for the obelus, uu and nn for
			// union and intersection, and /_ for the angle. Newline is written as a comma, the
			// same text as Comma, so the two cannot be told apart in this output. An unlisted
			// operator gives "ERROR" directly instead of going through ToString.
			switch (Operator)
			{
				case OperatorType.Plus:
					return "+";
				case OperatorType.Minus:
					return "-";
				case OperatorType.MultDot:
					return "*";
				case OperatorType.MultCross:
					return "xx";
				case OperatorType.DivObelus:
					return "-:";
				case OperatorType.DivSlash:
					return "//";
				case OperatorType.PlusMinus:
					return "+-";
				case OperatorType.Equals:
					return "=";
				case OperatorType.NotEquals:
					return "!=";
				case OperatorType.GreaterThan:
					return ">";
				case OperatorType.GreaterOrEqual:
					return ">=";
				case OperatorType.LessThan:
					return "<";
				case OperatorType.LessOrEqual:
					return "<=";
				case OperatorType.Degrees:
					return "^circ";
				case OperatorType.Minutes:
					return "'";
				case OperatorType.Seconds:
					return "''";
				case OperatorType.LeftParen:
					return "(";
				case OperatorType.RightParen:
					return ")";
				case OperatorType.LeftBracket:
					return "[";
				case OperatorType.RightBracket:
					return "]";
				case OperatorType.LeftBrace:
					return "{";
				case OperatorType.RightBrace:
					return "}";
				case OperatorType.Percent:
					return "%";
				case OperatorType.Union:
					return "uu";
				case OperatorType.Intersection:
					return "nn";
				case OperatorType.Factorial:
					return "!";
				case OperatorType.Colon:
					return ":";
				case OperatorType.Comma:
					return ",";
				case OperatorType.ChemistryArrow:
					return "->";
				case OperatorType.FunctionApplication:
					return "\u2061";
				case OperatorType.Newline:
					return ",";
				case OperatorType.Limit:
					return "lim";
				case OperatorType.Summation:
					return "sum";
				case OperatorType.Integral:
					return "int";
				case OperatorType.Angle:
					return "/_";
				case OperatorType.Overbar:
					return "‾";
				case OperatorType.AbsoluteValueBar:
					return "|";
				default:
					return "ERROR";
			}
		}

		public override string ToSeoText(SeoTextOptions options)
		{
			// Plain-text output reuses the AsciiMath spelling, and the options play no part for
			// operators.
			return ToAsciiMath();
		}
		#endregion
		#region Miscellaneous functions
		internal bool IsGrouper()
		{
			// True for the opening and closing forms of parentheses, square brackets and braces.
			// It is also true for AbsoluteValueBar, which has one symbol rather than an opening
			// and closing pair.
			return Operator == OperatorType.LeftParen ||
				Operator == OperatorType.RightParen ||
				Operator == OperatorType.LeftBracket ||
				Operator == OperatorType.RightBracket ||
				Operator == OperatorType.LeftBrace ||
				Operator == OperatorType.RightBrace ||
				Operator == OperatorType.AbsoluteValueBar;
		}
		#endregion
	}
}
