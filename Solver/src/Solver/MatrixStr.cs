using System;
using System.Collections.Generic;

namespace Solver
{
    /// <summary>
    /// A matrix in solver format: "MATRIX1,2:3,4ENDMATRIX", rows separated by ':' and elements by
    /// ','. "MATRIXD," marks a determinant and "MATRIX&lt;n&gt;" a double (augmented) matrix whose
    /// left part has n columns; "&lt;M&gt;" and "&lt;m&gt;" stand for the two markers.
    /// </summary>
    internal class MatrixStr
    {
        public List<List<ExprStr>> rows = new List<List<ExprStr>>();
        public bool isDouble;
        public bool isDeterminant;
        /// <summary>Columns of the left part of a double matrix; -1 means as many as there are rows.</summary>
        public int doubleColumns = -1;

        public MatrixStr(string ins)
        {
            ins = ins.Replace("<M>", "MATRIX").Replace("<m>", "ENDMATRIX");
            int start = ins.IndexOf("MATRIX");
            int end = ins.LastIndexOf("ENDMATRIX");
            if (start < 0 || end < start + 6)
                return;
            string inside = ins.Substring(start + 6, end - start - 6);
            if (inside.StartsWith("D,"))
            {
                isDeterminant = true;
                inside = inside.Substring(2);
            }
            if (inside.StartsWith("<") && inside.IndexOf(">") > 0 && int.TryParse(inside.Substring(1, inside.IndexOf(">") - 1), out doubleColumns))
            {
                isDouble = true;
                inside = inside.Substring(inside.IndexOf(">") + 1);
            }
            else
                doubleColumns = -1;
            foreach (string row in splitOutsideParen(inside, ':'))
            {
                List<ExprStr> cells = new List<ExprStr>();
                foreach (string cell in splitOutsideParen(row, ','))
                    cells.Add(new ExprStr(cell));
                rows.Add(cells);
            }
        }

        /// <summary>A rows x cols matrix of zeros.</summary>
        public MatrixStr(int rowCount, int colCount) : this(rowCount, colCount, false)
        {
        }

        public MatrixStr(int rowCount, int colCount, bool isDouble)
        {
            this.isDouble = isDouble;
            for (int i = 0; i < rowCount; i++)
            {
                List<ExprStr> cells = new List<ExprStr>();
                for (int j = 0; j < colCount; j++)
                    cells.Add(new ExprStr("0"));
                rows.Add(cells);
            }
        }

        internal static List<string> splitOutsideParen(string s, char sep)
        {
            List<string> parts = new List<string>();
            int depth = 0, from = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if ("([{".IndexOf(s[i]) >= 0) depth++;
                else if (")]}".IndexOf(s[i]) >= 0) depth--;
                else if (s[i] == sep && depth == 0)
                {
                    parts.Add(s.Substring(from, i - from));
                    from = i + 1;
                }
            }
            parts.Add(s.Substring(from));
            return parts;
        }

        public int rowCount()
        {
            return rows.Count;
        }

        public int columnCount()
        {
            return rows.Count == 0 ? 0 : rows[0].Count;
        }

        /// <summary>Row and column are zero-based.</summary>
        public ExprStr get_element(int r, int c)
        {
            return rows[r][c];
        }

        public void set_element(int r, int c, ExprStr value)
        {
            rows[r][c] = value;
        }

        public string str
        {
            get { return get_str(); }
        }

        /// <summary>
        /// Writes the matrix in solver format. asDeterminant writes "MATRIXD,"; with highlight the
        /// element at (highlightRow, highlightCol) is set in bold; asDouble writes the
        /// "MATRIX&lt;n&gt;" form of a double matrix.
        /// </summary>
        public string get_str(bool asDeterminant = false, bool highlight = false, int highlightRow = -1, int highlightCol = -1, bool asDouble = false)
        {
            string s = asDeterminant ? "MATRIXD," : "MATRIX";
            if (asDouble && isDouble)
                s += "<" + leftColumns + ">";
            for (int i = 0; i < rows.Count; i++)
            {
                for (int j = 0; j < rows[i].Count; j++)
                {
                    string e = rows[i][j].str.StartsWith("+") ? rows[i][j].str.Substring(1) : rows[i][j].str;
                    if (highlight && i == highlightRow && j == highlightCol)
                        e = "<Z>BOLD," + e + "<z>";
                    s += e + (j < rows[i].Count - 1 ? "," : "");
                }
                if (i < rows.Count - 1)
                    s += ":";
            }
            return s + "ENDMATRIX";
        }

        private int leftColumns
        {
            get { return doubleColumns >= 0 ? doubleColumns : rows.Count; }
        }

        private static bool isValue(ExprStr e, double value)
        {
            string s = e.str.Replace("+", "").Trim();
            if (s == "" || e.hasVariable())
                return false;
            return e.toDecimal() == value;
        }

        /// <summary>True when the element equals the identity matrix's element: 1 on the diagonal, else 0.</summary>
        public bool elementIdentity(int r, int c)
        {
            return isValue(get_element(r, c), r == c ? 1 : 0);
        }

        public bool rowIsZero(int r)
        {
            for (int j = 0; j < columnCount(); j++)
                if (!isValue(get_element(r, j), 0))
                    return false;
            return true;
        }

        public bool columnIsZero(int c)
        {
            for (int i = 0; i < rowCount(); i++)
                if (!isValue(get_element(i, c), 0))
                    return false;
            return true;
        }

        /// <summary>True when the row (its left part, for a double matrix) is that row of the identity.</summary>
        public bool rowIsIdentity(int r)
        {
            int cols = isDouble ? leftColumns : columnCount();
            for (int j = 0; j < cols; j++)
                if (!elementIdentity(r, j))
                    return false;
            return true;
        }

        /// <summary>For a double matrix, whether its left part is the identity.</summary>
        public bool isIdentity
        {
            get
            {
                if (rows.Count == 0 || (!isDouble && rowCount() != columnCount()))
                    return false;
                for (int i = 0; i < rowCount(); i++)
                    if (!rowIsIdentity(i))
                        return false;
                return true;
            }
        }

        /// <summary>
        /// For an augmented matrix in row echelon form: false when a row has zeros in every
        /// coefficient column and a nonzero constant.
        /// </summary>
        public bool isConsistent
        {
            get
            {
                int last = columnCount() - 1;
                for (int i = 0; i < rowCount(); i++)
                {
                    bool zeroCoefficients = true;
                    for (int j = 0; j < last; j++)
                        if (!isValue(get_element(i, j), 0))
                            zeroCoefficients = false;
                    if (zeroCoefficients && !isValue(get_element(i, last), 0))
                        return false;
                }
                return true;
            }
        }

        public string getColumnAsVector(int c)
        {
            MatrixStr v = new MatrixStr(rowCount(), 1);
            for (int i = 0; i < rowCount(); i++)
                v.set_element(i, 0, get_element(i, c));
            return v.get_str();
        }

        /// <summary>The columns right of the left part of a double matrix.</summary>
        public MatrixStr getRightOfDouble()
        {
            MatrixStr right = new MatrixStr(rowCount(), columnCount() - leftColumns);
            for (int i = 0; i < rowCount(); i++)
                for (int j = leftColumns; j < columnCount(); j++)
                    right.set_element(i, j - leftColumns, get_element(i, j));
            return right;
        }
    }
}
