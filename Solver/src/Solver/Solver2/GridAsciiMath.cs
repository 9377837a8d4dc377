using Solver2;
using Solver2.Factors;
using Solver.Solver2.Explanations;
using Solver.Solver2.LiteralNodes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Solver.Solver2
{
    /// <summary>
    /// Immutable grid: every mutator returns a new GridExplanation, so callers must reassign the
    /// result (Grid = Grid.Put(...)) or the change is lost.
    /// </summary>
    class GridExplanation : ExplanationLine
    {
        public readonly SortedSet<string> Classes = new SortedSet<string>() { "gridExplanationTable" };

        public readonly SortedDictionary<int, RowExplanation> Rows;

        /// <summary>
        /// The rows of an elimination grid: the two equations, the second underlined, then their sum.
        /// </summary>
        internal enum Sections { FirstEq, SecondEq, FinalSol }

        /// <summary>
        /// Creates a new gridExplanation from the given disjoint collection of classes.
        /// </summary>
        /// <param name="classes"></param>
        public GridExplanation(params string[] classes)
        {
            Rows = new SortedDictionary<int, RowExplanation>();
            Classes.UnionWith(classes);
        }

        /// <summary>
        /// Creates a new GridExplanation from the given parent, overwriting the rows of the parent and unioning the classes.
        /// </summary>
        private GridExplanation(GridExplanation parent, SortedDictionary<int, RowExplanation> newRows, SortedSet<string> newClasses)
        {
            // Copies the parent's rows so the parent grid is never changed; rows in newRows
            // replace rows with the same key.
            Rows = new SortedDictionary<int, RowExplanation>(parent.Rows);

            foreach (var row in newRows)
            {
                Rows[row.Key] = row.Value;
            }

            // The base class set is kept and the parent and new classes are added, so classes only
            // ever accumulate.
            Classes.UnionWith(parent.Classes);
            Classes.UnionWith(newClasses);
        }

        /// <summary>
        /// Add more grid classes to the grid, unioning them with the grid's existing classes.
        /// </summary>
        internal GridExplanation AddGridClasses(params string[] classes)
        {
            // An empty row map means no rows change; only the classes are merged in.
            return new GridExplanation(this, new SortedDictionary<int, RowExplanation>(), new SortedSet<string>(classes));
        }

        /// <summary>
        /// Defines the given row.
        /// </summary>
        internal GridExplanation PutRow(int row, RowExplanation re)
        {
            var newValue = new SortedDictionary<int, RowExplanation>();
            newValue.Add(row, re);

            return new GridExplanation(this, newValue, new SortedSet<string>());
        }

        /// <summary>
        /// Adds the given class to the cell in the grid defined by the row and column.
        /// </summary>
        internal GridExplanation AddClass(int row, int col, string classStr)
        {
            // A missing row comes back as a fresh empty row, so adding a class to an unset row
            // creates that row.
            var r = GetRow(row);

            return PutRow(row, r.AddClass(col, classStr));
        }

        /// <summary>
        /// Gets the string representing classes for the HTML explanation to print in the HTML tag.
        /// </summary>
        /// <returns></returns>
        public string GetClassString()
        {
            // An empty set gives no class attribute, rather than an empty class='' attribute.
            if (!Classes.Any())
            {
                return "";
            }

            return " class='" + String.Join(" ", Classes) + "'";
        }

        /// <summary>
        /// Gets the specified row.
        /// </summary>
        internal RowExplanation GetRow(int row)
        {
            RowExplanation r;
            // Reading an undefined row never throws; it gives a new empty row that is not stored
            // in Rows.
            if (Rows.TryGetValue(row, out r))
            {
                return r;
            }
            return new RowExplanation();
        }

        /// <summary>
        /// Puts the given grid cell at the specified location in the grid.
        /// </summary>
        internal GridExplanation Put(int row, int col, GridCell gc)
        {
            var r = GetRow(row);

            return PutRow(row, r.Put(col, gc));
        }

        /// <summary>
        /// Gets the cell at the specified location in the grid.
        /// </summary>
        internal GridCell Get(int row, int col)
        {
            return GetRow(row).Get(col);
        }

        /// <summary>
        /// The anchorStart flag is passed on unchanged to RowExplanation.PutString.
        /// </summary>
        internal GridExplanation PutString(int row, int col, string str, bool anchorStart = true)
        {
            var r = GetRow(row);
            return PutRow(row, r.PutString(col, str, anchorStart));
        }
        /// <summary>
        /// Puts the strings in the grid, using div to wrap the result.
        /// </summary>
        internal GridExplanation PutStringsAsNodes(int row, int col, string[] strings, bool anchorStart = true)
        {
            var r = GetRow(row);
            return PutRow(row, r.PutStringsAsNodes(col, strings, anchorStart));
        }
        /// <summary>
        /// Puts the given number within the grid cells.
        /// </summary>
        internal GridExplanation PutNumber(int row, int col, RationalNumber rn)
        {
            var r = GetRow(row);
            return PutRow(row, r.PutNumber(col, rn));
        }

        /// <summary>
        /// Puts a bottom border around the gridCells in the given row. 
        /// </summary>
        internal GridExplanation UnderlineContent(int row, bool overLine = false)
        {
            var r = GetRow(row);
            return PutRow(row, r.UnderlineContent(overLine));
        }
        /// <summary>
        /// Replaces all instances of the old value in the given row with the new value.
        /// </summary>
        internal GridExplanation ReplaceNodesInRow(int row, Node oldValue, Node newValue)
        {
            var r = GetRow(row);

            return PutRow(row, r.ReplaceNodes(oldValue, newValue));
        }

        /// <summary>
        /// Returns the minimum row.
        /// </summary>
        internal int MinRow()
        {
            // Rows is sorted, so get the first key.
            return Rows.Keys.First();
        }

        /// <summary>
        /// Gets the maximum row.
        /// </summary>
        internal int MaxRow()
        {
            // Rows is sorted, so get the last key.
            return Rows.Keys.Last();
        }

        /// <summary>
        /// Gets the minimum column.
        /// </summary>
        internal int MinCol()
        {
            // The grid layout is disjoint, so all rows must have the same min and max.
            // However, some rows might not be initialized.
            // So find a row that is initialized and hant the same min.
            return Rows.Values.Where(x => x.Cells.Any()).Min(x => x.MinIndex());
        }

        /// <summary>
        /// Gets the maximum column.
        /// </summary>
        internal int MaxCol()
        {
            // The grid layout is disjoint, so all rows must have the same min and max.
            // However, some rows might not be initialized.
            // So find a row that is initialized and hant the same min.
            return Rows.Values.Where(x => x.Cells.Any()).Max(x => x.MaxIndex());
        }


        /// <summary>
        /// Creates an HTML explanation that will draw the grid in a familiar style.
        /// </summary>
        public override string ToHTML(CultureInfo ci, bool skipGlossarize = false)
        {
            // Throws if Rows is empty, or if no row has cells, because First, Last and Min need at
            // least one element.
            int minRow = MinRow();
            int maxRow = MaxRow();

            int minCol = MinCol();
            int maxCol = MaxCol();

            var sb = new StringBuilder();

            sb.Append("<table" + GetClassString() + ">");

            // Every row index between min and max is written, so gaps in Rows become empty rows
            // padded to the column range.
            for (int i = minRow; i <= maxRow; i++)
            {
                sb.Append("<tr>");

                // All rows are drawn over the same column range, which keeps the table columns
                // lined up.
                sb.Append(GetRow(i).ToHTML(minCol, maxCol));

                sb.Append("</tr>");
            }

            sb.Append("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// Gets a number based on the contents of the provided row.
        /// </summary>
        internal RationalNumber GetNumber(int row, int startCol = int.MinValue, int endCol = int.MaxValue)
        {
            // Get the specified row.
            // Exclude any cells that are out of bounds.
            return GetRow(row).GetNumber(startCol, endCol);
        }
    }

    /// <summary>
    /// Represents a cell within the grid.
    /// </summary>
    abstract class GridCell
    {
        /// <summary>
        /// Gets the contents of the cell.
        /// </summary>
        public abstract string GetContents();

        /// <summary>
        /// Represents the classes associated with the cell.
        /// 
        /// The set is used to prevent duplication of CSS classes.
        /// </summary>
        public readonly SortedSet<string> Classes = new SortedSet<string>();

        /// <summary>
        /// Starts from the shared initialiser set; the other constructor replaces it with the
        /// caller's set, which is not copied.
        /// </summary>
        public GridCell() { }
        public GridCell(SortedSet<string> classes)
        {
            Classes = classes;
        }

        /// <summary>
        /// Adds the provided class to the given cell.
        /// </summary>
        public GridCell AddClass(string classStr)
        {
            // Copies before adding, so the original cell's class set is not changed.
            var newClasses = new SortedSet<string>(Classes) { classStr };

            return ChangeClasses(newClasses);
        }

        /// <summary>
        /// Adds the gridCellBottomBorder class to the cell.
        /// </summary>
        public GridCell Underline()
        {
            return AddClass("gridCellBottomBorder");
        }

        /// <summary>
        /// Adds the class gridCellTopBorder to the cell.
        /// </summary>
        public GridCell Overline()
        {
            return AddClass("gridCellTopBorder");
        }

        /// <summary>
        /// Clears all formatting from the cell.
        /// </summary>
        public GridCell ClearFormat()
        {
            return ChangeClasses(new SortedSet<string>());
        }


        /// <summary>
        /// Changes the classes associated with the cell, returning a new cell.
        /// </summary>
        public abstract GridCell ChangeClasses(SortedSet<string> classes);

        /// <summary>
        /// Gets the classes associated with the cell in the correct format for the final explanation.
        /// </summary>
        public string GetClassString()
        {
            if (!Classes.Any())
            {
                return "";
            }

            return " class='" + String.Join(" ", Classes) + "'";
        }

        /// <summary>
        /// Gets the HTML associated with the cell.
        /// </summary>
        public string ToHTML()
        {
            return "<td" + GetClassString() + ">" + GetContents() + "</td>";
        }
    }

    /// <summary>
    /// Represents a blank cell within the grid.
    /// 
    /// However, the blank cell might still want to occupy space.
    /// </summary>
    class BlankCell : GridCell
    {
        internal bool TakeUpSpace;

        /// <summary>
        /// With takeUpSpace false the cell writes no content, so an empty td may collapse in the
        /// layout.
        /// </summary>
        internal BlankCell(bool takeUpSpace = false)
        {
            TakeUpSpace = takeUpSpace;
        }

        private BlankCell(bool takeUpSpace, SortedSet<string> classes) :
            base(classes)
        {
            TakeUpSpace = takeUpSpace;
        }

        public override string GetContents()
        {
            if (!TakeUpSpace)
            {
                return "";
            }

            return "&nbsp;";
        }

        public override string ToString()
        {
            return "_";
        }

        public override GridCell ChangeClasses(SortedSet<string> classes)
        {
            return new BlankCell(TakeUpSpace, classes);
        }
    }

    /// <summary>
    /// Symbol Cell represents a cell that contains a symbol. It will not be interpreted as MathML, instead printed as HTML.
    /// </summary>
    class SymbolCell : GridCell
    {
        public string Symbol;

        /// <summary>
        /// Initializes a symbol cell with the given symbol.
        /// </summary>
        public SymbolCell(string symbol)
        {
            Symbol = symbol;
        }

        private SymbolCell(string symbol, SortedSet<string> classes) :
            base(classes)
        {
            Symbol = symbol;
        }

        public override string GetContents()
        {
            return Symbol;
        }

        public override string ToString()
        {
            // Longer symbols are wrapped in braces so a multi-character entry stays one unit in
            // the ToString form.
            if (Symbol.Length <= 1)
            {
                return Symbol;
            }
            return "{" + Symbol + "}";
        }

        public override GridCell ChangeClasses(SortedSet<string> classes)
        {
            return new SymbolCell(Symbol, classes);
        }
    }

    /// <summary>
    /// NodeCell represents a cell that contains a node. This node will be converted to MathML within the grid.
    /// </summary>
    class NodeCell : GridCell
    {
        internal Node Node;

        /// <summary>
        /// Initializes a NodeCell with the given node as the contents.
        /// </summary>
        public NodeCell(Node node)
        {
            Node = node;
        }

        private NodeCell(Node node, SortedSet<string> classes) :
            base(classes)
        {
            Node = node;
        }

        public override string GetContents()
        {
            // The node is rendered as MathML, unlike SymbolCell, whose text is written as plain
            // HTML.
            return Node.WrapMathML(Node, null, false);
        }

        public override string ToString()
        {
            var str = Node.ToString();

            if (str.Length <= 1)
            {
                return str;
            }
            return "{" + str + "}";
        }


        public override GridCell ChangeClasses(SortedSet<string> classes)
        {
            return new NodeCell(Node, classes);
        }
    }

    /// <summary>
    /// Draws several cells in one td, for example a decimal point plus the digit after it.
    /// </summary>
    class MergeCell : GridCell
    {
        internal GridCell[] ChildCells;

        public MergeCell(params GridCell[] children)
        {
            ChildCells = children;

            // The merged cell takes the union of all its children's classes.
            foreach (var c in ChildCells)
            {
                foreach (var c2 in c.Classes)
                {
                    Classes.Add(c2);
                }
            }
        }

        /// <summary>
        /// Keeps the given classes as they are, without re-merging the children's classes.
        /// </summary>
        private MergeCell(GridCell[] children, SortedSet<string> classes) :
            base(classes)
        {
            ChildCells = children;
        }

        public override string GetContents()
        {
            // The children's contents are joined with no separator, so "." followed by 5 renders
            // as ".5".
            return String.Concat(ChildCells.Select(x => x.GetContents()));
        }

        public override string ToString()
        {
            return "{" + String.Join(" ", ChildCells.Select(x => x.ToString())) + "}";
        }


        public override GridCell ChangeClasses(SortedSet<string> classes)
        {
            return new MergeCell(ChildCells, classes);
        }
    }
}
