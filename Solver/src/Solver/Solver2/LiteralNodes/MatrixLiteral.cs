/*
 * Builds a matrix, or a determinant when IsDet is set, from an ExpressionListLiteral. The
 * constructor splits the list at "," relations into columns and at ":" or newline relations into
 * rows. ChildNodes holds the cells row by row, and Separators[i] records the break after cell i,
 * which gives one fewer separator than cells. Each output format walks the cells and writes its
 * own column and row tokens. MathML instead groups the cells into mtr rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Solver2;
using Solver.Solver2.Explanations;
using System.Linq;

namespace Solver.Solver2.LiteralNodes
{
    class MatrixLiteral : LiteralNode
    {
        /// <summary>
        /// Entry i is the break after ChildNodes[i]. The list-splitting constructor leaves Count
        /// equal to ChildNodes.Count - 1.
        /// </summary>
        protected List<Separator> Separators;
        /// <summary>
        /// Selects "|" bars in MathML and the "+MATRIXD," header in solver format.
        /// </summary>
        protected readonly bool IsDet;

        public MatrixLiteral(Node node, bool isDet=false,
                Node stepParent = null, Explanation explanation = null)
                : base(stepParent, explanation)
        {
            IsDet = isDet;
            ChildNodes = new List<Node>();
            Separators = new List<Separator>();

            // Any node other than an expression list becomes a one-cell matrix with no separators.
            ExpressionListLiteral elist = node as ExpressionListLiteral;
            if (elist == null)
            {
                ChildNodes.Add(node);
                Separators = new List<Separator>();
            }
            else
            {
                List<Node> exprsInRow = new List<Node>();
                List<string> relationsInRow = new List<string>();
                List<Node> elist_children = elist.Children().ToList();
                List<string> elist_relations = elist.GetRelations();

                // Trace: a , b : c , d has relations [",", ":", ","], which gives four single-node
                // cells and separators [Column, Row, Column]. Other relations stay inside a cell,
                // so a<b , c gives cells [a<b] and [c]. Newline spellings were already normalized
                // to "\n" by ExpressionListLiteral.
                for (int i = 0; i < elist_children.Count; i++)
                {
                    exprsInRow.Add(elist_children[i]);
                    // The last child has no relation after it, so it only joins the current cell.
                    if (i < elist_relations.Count)
                    {
                        if (elist_relations[i].Equals(","))
                        {
                            ChildNodes.Add(
                                new ExpressionListLiteral(exprsInRow, relationsInRow)
                                );

                            Separators.Add(Separator.ColumnSeparator);
                            exprsInRow = new List<Node>();
                            relationsInRow = new List<string>();
                        }
                        else if (elist_relations[i].Equals(":") || elist_relations[i].Equals("\n"))
                        {
                            ChildNodes.Add(
                                new ExpressionListLiteral(exprsInRow, relationsInRow)
                                );

                            Separators.Add(Separator.RowSeparator);
                            exprsInRow = new List<Node>();
                            relationsInRow = new List<string>();
                        }
                        else
                        {
                            relationsInRow.Add(elist_relations[i]);
                        }
                    }
                }

                // The final cell is closed here. Every cell, even a single node, is wrapped in an
                // ExpressionListLiteral, which renders a lone child as that child alone.
                ChildNodes.Add(
                    new ExpressionListLiteral(exprsInRow, relationsInRow)
                    );
            }
        }

        /// <summary>
        /// Takes the given lists as they are, with no splitting. Clone relies on this constructor.
        /// </summary>
        protected MatrixLiteral(IEnumerable<Node> children, IEnumerable<Separator> separators,
                Node stepParent = null, Explanation explanation = null, bool isDet = false)
                : base(stepParent, explanation)
        {
            IsDet = isDet;
            ChildNodes = children.ToList();
            Separators = separators.ToList();
        }

        /// <summary>
        /// True when no cell is followed by a column break, meaning each row holds one cell; a
        /// one-cell matrix also counts. For example, a : b : c returns true.
        /// </summary>
        public bool IsColumnVector()
        {
            return !Separators.Any(sep => sep.Equals(Separator.ColumnSeparator));
        }

        /// <summary>
        /// The 2×2 example above gives "+MATRIXa,b:c,dENDMATRIX". Determinants instead start with
        /// "+MATRIXD,", which includes a comma.
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(IsDet ? "+MATRIXD," : "+MATRIX");
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToSolverFormat());
                if (i < Separators.Count)
                {
                    if (Separators[i].Equals(Separator.ColumnSeparator))
                    {
                        sb.Append(",");
                    }
                    else if (Separators[i].Equals(Separator.RowSeparator))
                    {
                        sb.Append(":");
                    }
                }
            }
            sb.Append("ENDMATRIX");
            return sb.ToString();
        }

        /// <summary>
        /// Writes a bmatrix environment for every matrix, with "&amp; " between columns and "\\\\ "
        /// (a LaTeX row break) between rows.
        /// </summary>
        public override string ToLatex()
        {
            string latex = "";
            latex += "\\begin{bmatrix} ";
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                latex += ChildNodes[i].ToLatex();
                if (i < Separators.Count)
                {
                    if (Separators[i].Equals(Separator.ColumnSeparator))
                    {
                        latex += "& ";
                    }
                    else if (Separators[i].Equals(Separator.RowSeparator))
                    {
                        latex += "\\\\ ";
                    }
                }
            }
            latex += "\\end{bmatrix}";
            return latex;
        }

        /// <summary>
        /// The 2×2 example gives "matrix[a,b_c,d]", with "_" marking a row break.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("matrix[");
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToString());
                if (i < Separators.Count)
                {
                    if (Separators[i].Equals(Separator.ColumnSeparator))
                    {
                        sb.Append(",");
                    }
                    else if (Separators[i].Equals(Separator.RowSeparator))
                    {
                        sb.Append("_");
                    }
                }
            }
            return sb.Append("]").ToString();
        }

        /// <summary>
        /// The 2×2 example gives "[[a,b],[c,d]]". The single "]" branch runs only when a row break
        /// follows the last cell, which needs as many separators as cells.
        /// </summary>
        public override string ToAsciiMath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[[");
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToAsciiMath());
                if (i < Separators.Count)
                {
                    if (Separators[i].Equals(Separator.ColumnSeparator))
                    {
                        sb.Append(",");
                    }
                    else if (Separators[i].Equals(Separator.RowSeparator))
                    {
                        if (i + 1 < ChildNodes.Count)
                        {
                            sb.Append("],[");
                        }
                        else
                        {
                            sb.Append("]");
                        }
                    }
                }
            }
            return sb.Append("]]").ToString();
        }

        public override string ToSeoText(SeoTextOptions options)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[[");
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToSeoText(options));
                if (i < Separators.Count)
                {
                    if (Separators[i].Equals(Separator.ColumnSeparator))
                    {
                        sb.Append(",");
                    }
                    else if (Separators[i].Equals(Separator.RowSeparator))
                    {
                        if (i + 1 < ChildNodes.Count)
                        {
                            sb.Append("],[");
                        }
                        else
                        {
                            sb.Append("]");
                        }
                    }
                }
            }
            return sb.Append("]]").ToString();
        }

        /// <summary>
        /// Cells collect until a row break, then are rendered as one mtr. Once i passes the last
        /// separator, which with the usual counts is only the final cell, the remaining cells are
        /// flushed as the last row.
        /// </summary>
        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            StringBuilder sb = new StringBuilder();
            string indent = new string(' ', depth);
            string innerIndent = new string(' ', depth + 1);
            string openTag = IsDet ? "<mo>|</mo>\n" : "<mo>[</mo>\n";
            string closeTag = IsDet ? "<mo>|</mo>\n" : "<mo>]</mo>\n";

            sb.Append(indent + "<mrow>\n"
                              + innerIndent + openTag
                              + innerIndent + "<mtable rowalign=\"center\" columnalign=\"center\">\n");

            List<Node> cellList = new List<Node>();
            List<string> rowList = new List<string>();
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                cellList.Add(ChildNodes[i]);
                if (i < Separators.Count && Separators[i] == Separator.RowSeparator)
                {
                    rowList.Add(GetRowMathML(cellList, ci, depth + 1));
                    cellList = new List<Node>();
                }
                else if (i >= Separators.Count)
                {
                    rowList.Add(GetRowMathML(cellList, ci, depth + 1));
                }
            }

            foreach (string row in rowList)
            {
                sb.Append(row);
            }

            sb.Append(innerIndent + "</mtable>\n"
                      + innerIndent + closeTag
                      + indent + "</mrow>\n");

            return sb.ToString();
        }

        private string GetRowMathML(List<Node> rowChildren, System.Globalization.CultureInfo ci, int depth = 0)
        {
            // A row with no cells produces no mtr at all.
            if (rowChildren.Count == 0) return "";

            StringBuilder sb = new StringBuilder();
            string indent = new string(' ', depth);
            string innerIndent = new string(' ', depth + 1);

            sb.Append(indent + "<mtr>\n");
            foreach (Node child in rowChildren)
            {
                sb.Append(innerIndent + "<mtd>\n");
                // Each cell goes into its own mtd, one level deeper than the row.
                sb.Append(child.ToMathML(ci, depth + 1));
                sb.Append(innerIndent + "</mtd>\n");
            }
            sb.Append(indent + "</mtr>\n");

            return sb.ToString();
        }

        /// <summary>
        /// Passes this as the step parent. The protected constructor copies the Separators list, so
        /// the clone's separator list is its own.
        /// </summary>
        internal override Node Clone()
        {
            // The cell nodes are shared with the clone.
            return new MatrixLiteral(ChildNodes, Separators, this, Explanation, IsDet);
        }

        /// <summary>
        /// A column break keeps the next cell in the same row; a row break starts a new row.
        /// </summary>
        protected enum Separator
        {
            ColumnSeparator,
            RowSeparator
        }
    }
}
