/*
 * Represents a table of nodes stored twice, as a list of columns and as a list of rows, with
 * ChildNodes holding every entry column by column. The constructors fill all three from an
 * expression list, from ready-made columns or from a row-major array. The solver format and
 * ToString are built from columns, while AsciiMath, search text and MathML walk the rows.
 * ToMatrixLiteral turns the rows into a matrix, and GetChildrenInRows hands out cloned rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Solver.Solver2.Explanations;
using Solver2;

namespace Solver.Solver2.LiteralNodes
{
    internal class TableLiteral : LiteralNode
    {
        /// <summary>
        /// Each inner list is one row, holding the entry at the same index from every column.
        /// </summary>
        private List<List<Node>> ChildrenInRows;

        private List<List<Node>> ChildrenInColumns;

        /// <summary>
        /// Reads an expression list in which commas separate entries within a column and colons
        /// start a new column; any other relation stays inside the entry it joins.
        /// </summary>
        public TableLiteral(Node node, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            ChildrenInRows = new List<List<Node>>();
            ChildrenInColumns = new List<List<Node>>();

            //A table must have at least one element
            var expr = node as ExpressionListLiteral;
            // A node that is not an expression list becomes a one-by-one table.
            if (expr == null)
            {
                ChildNodes = new List<Node>();
                ChildNodes.Add(node);
                ChildrenInColumns.Add(new List<Node> { node });
                ChildrenInRows.Add(new List<Node> { node });
            }
            else
            {
                var column = new List<Node>();
                var group = new List<Node>();
                var relations = new List<string>();

                var children = expr.Children().ToList();
                var terms = expr.GetRelations();
                // Each child joins the current group and the relation after it decides what
                // follows. Example: children a, b, c, d with relations , : , give the columns [a,
                // b] and [c, d]. A group of one node is stored bare, a longer one as an expression
                // list with its inner relations.
                for (var i = 0; i < children.Count; i++)
                {
                    group.Add(children[i]);
                    if (i < terms.Count)
                    {
                        if (!terms[i].Equals(",") && !terms[i].Equals(":"))
                            relations.Add(terms[i]);
                        else if (terms[i].Equals(","))
                        {
                            column.Add(group.Count == 1 ? group[0] : new ExpressionListLiteral(group, relations));
                            group = new List<Node>();
                            relations = new List<string>();
                        }
                        else if (terms[i].Equals(":"))
                        {
                            column.Add(group.Count == 1 ? group[0] : new ExpressionListLiteral(group, relations));
                            ChildrenInColumns.Add(column);
                            column = new List<Node>();
                            group = new List<Node>();
                            relations = new List<string>();
                        }
                    }
                }

                //add the group and column that have not been added
                column.Add(group.Count == 1 ? group[0] : new ExpressionListLiteral(group, relations));
                ChildrenInColumns.Add(column);

                //Populate the rows
                var row = new List<Node>();
                // Row i takes the i-th entry of every column, using the first column's length as
                // the row count, so each column needs at least that many entries; the example
                // gives the rows [a, c] and [b, d].
                for (int i = 0; i < ChildrenInColumns[0].Count; i++)
                {
                    row.AddRange(ChildrenInColumns.Select(currColumn => currColumn[i]));
                    ChildrenInRows.Add(row);
                    row = new List<Node>();
                }

                //Populate the ChildNodes
                ChildNodes = new List<Node>();
                // ChildNodes lists entries column by column: a, b, c, d in the example.
                foreach (var currColumn in ChildrenInColumns)
                    ChildNodes.AddRange(currColumn);
            }
        }

        /// <summary>
        /// Keeps the passed list itself as the columns and derives rows and ChildNodes from it as
        /// the expression-list constructor does; there must be at least one column, and none
        /// shorter than the first.
        /// </summary>
        public TableLiteral(List<List<Node>> columns, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            ChildrenInRows = new List<List<Node>>();
            ChildrenInColumns = columns;
            //Populate the rows
            var row = new List<Node>();
            for (int i = 0; i < ChildrenInColumns[0].Count; i++)
            {
                row.AddRange(ChildrenInColumns.Select(currColumn => currColumn[i]));
                ChildrenInRows.Add(row);
                row = new List<Node>();
            }

            //Populate the ChildNodes
            ChildNodes = new List<Node>();
            foreach (var currColumn in ChildrenInColumns)
                ChildNodes.AddRange(currColumn);
        }

        /// <summary>
        /// Index [i, j] is row i, column j; rows are copied across directly, then columns and
        /// ChildNodes are filled by walking down each column in turn, keeping the same
        /// column-by-column order as the other constructors.
        /// </summary>
        public TableLiteral(Node[,] rowMajorContents, Node stepParent = null, Explanation explanation = null)
            : base(stepParent, explanation)
        {
            ChildrenInRows = new List<List<Node>>();
            for (var i = 0; i < rowMajorContents.GetLength(0); i++)
            {
                ChildrenInRows.Add(new List<Node>());
                for (var j = 0; j < rowMajorContents.GetLength(1); j++)
                    ChildrenInRows.Last().Add(rowMajorContents[i, j]);
            }

            ChildrenInColumns = new List<List<Node>>();
            ChildNodes = new List<Node>();
            for (var j = 0; j < rowMajorContents.GetLength(1); j++)
            {
                ChildrenInColumns.Add(new List<Node>());
                for (var i = 0; i < rowMajorContents.GetLength(0); i++)
                {
                    ChildrenInColumns.Last().Add(rowMajorContents[i, j]);
                    ChildNodes.Add(rowMajorContents[i, j]);
                }
            }
        }

        public override string ToSolverFormatUndecorated()
        {
            // Matches the expression-list constructor's input: entries of a column joined by
            // commas, columns joined by colons.
            return "<Z>table," + string.Join(":", ChildrenInColumns
                .Select(column =>
                {
                    return string.Join(",", column.Select(x => x.ToSolverFormat()));
                })) + "<z>";
        }

        public override string ToString()
        {
            return "table[" + string.Join("_", ChildrenInColumns
                .Select(column =>
                {
                    return string.Join(",", column.Select(x => x.ToString()));
                })) + "]";
        }

        public override string ToAsciiMath()
        {
            var sb = new StringBuilder();
            // Writes the rows with commas between rows and between entries, e.g.
            // \table[[a,c],[b,d]] for the two-column example.
            sb.Append("\\table[");
            var first = true;
            foreach (var row in ChildrenInRows)
            {
                if (!first) sb.Append(",");
                sb.Append("[");
                for (var k = 0; k < row.Count; k++)
                {
                    sb.Append(row[k].ToAsciiMath());
                    if (k + 1 < row.Count) sb.Append(",");
                }
                sb.Append("]");
                first = false;
            }
            return sb.Append("]").ToString();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            var sb = new StringBuilder();
            sb.Append("table[");
            var first = true;
            foreach (var row in ChildrenInRows)
            {
                if (!first) sb.Append(",");
                sb.Append("[");
                for (var k = 0; k < row.Count; k++)
                {
                    sb.Append(row[k].ToSeoText(options));
                    if (k + 1 < row.Count) sb.Append(",");
                }
                sb.Append("]");
                first = false;
            }
            return sb.Append("]").ToString();
        }

        internal override string ToMathMLUndecorated(CultureInfo ci, int depth)
        {
            var sb = new StringBuilder();
            string tabBeforeTable = new string(' ', depth);
            string tabBeforeBegin = new string(' ', depth + 1);
            string tabBeforeContents = new string(' ', depth + 2);
            // Every cell is centered; since MathML repeats the last listed line value, rowlines
            // draws a line under the first row only and columnlines draws one between every pair
            // of columns.
            sb.Append(tabBeforeTable + "<mtable rowalign=\"center\" columnalign=\"center\" rowlines=\"solid none\" columnlines=\"solid\">\n");
            foreach (var row in ChildrenInRows)
            {
                sb.Append(tabBeforeBegin + "<mtr>\n");
                foreach (var node in row)
                {
                    sb.Append(tabBeforeContents + "<mtd>\n");
                    sb.Append(tabBeforeContents + node.ToMathML(ci, depth + 1));
                    sb.Append(tabBeforeContents + "</mtd>\n");
                }
                sb.Append(tabBeforeBegin + "</mtr>\n");
            }
            sb.Append(tabBeforeTable + "</mtable>\n");
            return sb.ToString();
        }

        internal override Node Clone()
        {
            // The clone is built over this table's own column lists, so both tables share them.
            return new TableLiteral(ChildrenInColumns, this, Explanation);
        }
        /// <summary>
        /// Converts this to a MatrixLiteral
        /// </summary>
        internal MatrixLiteral ToMatrixLiteral()
        {
            // Flattens the rows into one expression list with commas between entries of a row and
            // colons between rows, so the two-column example becomes a, c : b, d; here a colon
            // separates rows, whereas the constructor reads a colon as the start of a new column.
            var tempList = new List<Node>();
            var newTermsList = new List<string>();

            var first = true;
            foreach (var row in ChildrenInRows)
            {
                if (!first)
                    newTermsList.Add(":");
                var firstInRow = true;
                foreach (var node in row)
                {
                    if (!firstInRow)
                        newTermsList.Add(",");
                    tempList.Add(node);
                    firstInRow = false;
                }
                first = false;
            }
            return new MatrixLiteral(new ExpressionListLiteral(tempList, newTermsList));
        }
        /// <summary>
        /// Returns a copy of ChildrenInRows
        /// </summary>
        public List<List<Node>> GetChildrenInRows()
        {
            // The row lists are new and each entry is replaced by its Clone.
            return ChildrenInRows.Select(row => row.Select(item => item.Clone()).ToList()).ToList();
        }
    }
}
