/*
 * Holds a piecewise layout as a flat list of cells plus a parallel list of separators. Entry i
 * records whether cell i is followed by a column break or a row break. Cells come either from
 * splitting an expression list on its comma, colon and underscore relations, or from flattening a
 * table row by row. Every export walks the cells in order and checks the separator after each one,
 * so with n cells there are normally n - 1 separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Solver2;
using Solver.Solver2.Explanations;
using System.Globalization;

namespace Solver.Solver2.LiteralNodes
{

	/// <summary>
	/// Not exposed in Input, but used during tokenizing.
	/// </summary>
	class PiecewiseLiteral : LiteralNode
	{
		/// <summary>
		/// ColumnSeparator keeps the next cell in the same row, and RowSeparator ends the current
		/// row.
		/// </summary>
		protected enum Separator { ColumnSeparator, RowSeparator }
		protected List<Separator> Separators;

		public PiecewiseLiteral(Node node, Node stepParent = null, Explanation explanation = null)
			: base(stepParent, explanation)
		{
			ChildNodes = new List<Node>();
			Separators = new List<Separator>();

			var exprList = node as ExpressionListLiteral;

			// A single expression that is not a list becomes one cell with no separators.
			if (exprList == null)
			{
				ChildNodes.Add(node);

				Separators = new List<Separator>();
			}

			else
			{
				var row = new List<Node>();
				var op = new List<string>();

				var children = exprList.Children().ToList();
				// Relation i sits between children i and i + 1, so it is examined right after
				// child i joins the current chunk. Example: children x, 1, 0 with relations ","
				// and ":" give cells x, 1 and 0 with separators Column then Row. A relation such
				// as "<" stays inside its chunk's own operator list.
				var outerOps = exprList.GetRelations();

				for (int i = 0; i < children.Count; i++)
				{
					row.Add(children[i]);

					if (i < outerOps.Count)
					{
						if (outerOps[i].Equals(","))
						{
							ChildNodes.Add(new ExpressionListLiteral(row, op));
							Separators.Add(Separator.ColumnSeparator);

							row = new List<Node>();
							op = new List<string>();
						}

						else if (outerOps[i].Equals(":") || outerOps[i].Equals("_"))
						{
							ChildNodes.Add(new ExpressionListLiteral(row, op));
							Separators.Add(Separator.RowSeparator);

							row = new List<Node>();
							op = new List<string>();
						}

						else
						{
							op.Add(outerOps[i]);
						}
					}
				}

				// Add last chunk
				ChildNodes.Add(new ExpressionListLiteral(row, op));
			}
		}

		public PiecewiseLiteral(TableLiteral table, Node stepParent = null, Explanation explanation = null)
			: base(stepParent, explanation)
		{
			ChildNodes = new List<Node>();
			Separators = new List<Separator>();

			// A row separator comes before every row except the first, and a column separator
			// before every cell except the first in its row. Example: a 2 by 2 table with rows a b
			// and c d gives cells a, b, c, d and separators Column, Row, Column.
			var rows = table.GetChildrenInRows();

			bool firstRow = true;

			foreach (var row in rows)
			{
				if (!firstRow)
				{
					Separators.Add(Separator.RowSeparator);
				}

				bool firstCol = true;

				foreach (var col in row)
				{
					if (!firstCol)
					{
						Separators.Add(Separator.ColumnSeparator);
					}

					ChildNodes.Add(col);

					firstCol = false;
				}

				firstRow = false;
			}
		}

		protected PiecewiseLiteral(IEnumerable<Node> children, IEnumerable<Separator> separators, Node stepParent = null, Explanation explanation = null)
			: base(stepParent, explanation)
		{
			// Both sequences are copied into new lists, but the cells themselves are the same node
			// objects.
			ChildNodes = children.ToList();
			Separators = separators.ToList();
		}

        public override string ToSolverFormatUndecorated()
        {
            var sb = new StringBuilder();
            // The cells sit between <W> and <w> markers, with , and : as separators, both of which
            // the first constructor splits on.
            sb.Append("<W>");

            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToSolverFormat());

                if (i < Separators.Count)
                {
                    if (Separators[i] == Separator.ColumnSeparator)
                    {
                        sb.Append(",");
                    }
                    else if (Separators[i] == Separator.RowSeparator)
                    {
                        sb.Append(":");
                    }
                }
            }

            return sb.Append("<w>").ToString();
        }

        public override string ToString()
		{
			var str = new StringBuilder();
			str.Append("piecewise[");

			for (int i = 0; i < ChildNodes.Count; i++)
			{
				str.Append(ChildNodes[i].ToString());

				if (i < Separators.Count)
				{
					if (Separators[i] == Separator.ColumnSeparator)
					{
						str.Append(",");
					}

					else if (Separators[i] == Separator.RowSeparator)
					{
						// Row breaks are written as _, which the first constructor also accepts as
						// a row separator.
						str.Append("_");
					}
				}
			}

			return str.Append("]").ToString();
		}

		public override string ToAsciiMath()
		{
			var str = new StringBuilder();
			str.Append("{");

			// Each column separator becomes ",if " and each row separator closes the row with
			// "),". For the cells a | b with a Column separator this gives "{(a,if b):}"; the
			// last row is closed after its last cell.
			for (int i = 0; i < ChildNodes.Count; i++)
			{
				str.Append((i == 0 || i > Separators.Count || Separators[i - 1] == Separator.RowSeparator ? "(" : "") + ChildNodes[i].ToAsciiMath());

				if (i < Separators.Count)
				{
					if (Separators[i] == Separator.ColumnSeparator)
					{
						str.Append(",if ");
					}

					else if (Separators[i] == Separator.RowSeparator)
					{
						str.Append("),");
					}
				}

				else
				{
					str.Append(")");
				}
			}

			return str.Append(":}").ToString();
		}

		public override string ToSeoText(SeoTextOptions options)
		{
			// Plain text reads a column break as " if " and a row break as "; ", with no braces.
			// Cells rendering as x and x>0 with a Column separator give "x if x>0".
			var str = new StringBuilder();

			for (int i = 0; i < ChildNodes.Count; i++)
			{
				str.Append(ChildNodes[i].ToSeoText(options));

				if (i < Separators.Count)
				{
					if (Separators[i] == Separator.ColumnSeparator)
					{
						str.Append(" if ");
					}

					else if (Separators[i] == Separator.RowSeparator)
					{
						str.Append("; ");
					}
				}
			}

			return str.ToString();
		}

		internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
		{
			var sb = new StringBuilder();
			var indent = new string(' ', depth);
			var indent1 = new string(' ', depth + 1);

			sb.Append(indent + "<mrow>\n" + indent1 + "<mo>{</mo>\n"
                + indent1 + "<mtable rowalign=\"center\" columnalign=\"left\">\n");

			var row = new List<Node>();
			var rows = new List<string>();

			// Cells collect into row until a RowSeparator follows them. The final row is flushed
			// once i reaches the end of the separators, which with n - 1 separators is the last
			// cell. Example: separators Column, Row, Column over a, b, c, d produce rows [a, b]
			// and [c, d].
			for (int i = 0; i < ChildNodes.Count; i++)
			{
				row.Add(ChildNodes[i]);

				if (i < Separators.Count && Separators[i] == Separator.RowSeparator)
				{
					rows.Add(GetRowMathML(row, ci, depth + 1));
					row = new List<Node>();
				}

				else if (i >= Separators.Count)
				{
					rows.Add(GetRowMathML(row, ci, depth + 1));
				}
			}

			foreach (var r in rows)
			{
				sb.Append(r);
			}

			sb.Append(indent1 + "</mtable>\n" + indent1 + "\n" + indent + "</mrow>\n");
			return sb.ToString();
		}

		private string GetRowMathML(List<Node> rowChildren, CultureInfo ci, int depth = 0)
		{
			// An empty row produces no mtr element at all.
			if (rowChildren.Count == 0)
			{
				return "";
			}

			var sb = new StringBuilder();
			var indent = new string(' ', depth);
			var indent1 = new string(' ', depth + 1);

			sb.Append(indent + "<mtr>\n");

			foreach (var node in rowChildren)
			{
				sb.Append(indent1 + "<mtd>\n");
				sb.Append(node.ToMathML(ci, depth + 1));
				sb.Append(indent1 + "</mtd>\n");
			}

			sb.Append(indent + "</mtr>\n");
			return sb.ToString();
		}

		internal override Node Clone()
		{
			return new PiecewiseLiteral(ChildNodes, Separators, this, Explanation);
		}
	}
}
