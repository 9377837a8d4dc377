/*
 * Lays out one row of an explanation grid as cells keyed by column index, and reads numbers back
 * out of it. The Put and transform methods do not change the row they are called on. Each builds
 * the cells it adds and passes them, with the current row, to the private copy constructor, which
 * returns a new row. Writers fill columns rightwards from index or, with anchorStart false,
 * leftwards so the content ends at index. Rendering, underlining and GetNumber walk every column
 * between the lowest and highest key, and treat empty columns as blanks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using System.Globalization;

namespace Solver.Solver2
{
    class RowExplanation : ExplanationLine
    {
        /// <summary>
        /// Keyed by column, which may be negative; the sorted order lets MinIndex and MaxIndex read
        /// the first and last key and lets rendering walk the row left to right.
        /// </summary>
        public readonly SortedDictionary<int, GridCell> Cells;

        public RowExplanation()
            : base()
        {
            Cells = new SortedDictionary<int, GridCell>();
        }

        public RowExplanation(int index, GridCell gc)
        {
            Cells = new SortedDictionary<int, GridCell> { { index, gc } };
        }

        /// <summary>
        /// Copies every parent cell, then writes each new cell over it, so a new cell at an
        /// occupied column replaces the old one and the parent is left unchanged.
        /// </summary>
        private RowExplanation(RowExplanation parent, SortedDictionary<int, GridCell> newCells)
        {
            Cells = new SortedDictionary<int, GridCell>(parent.Cells);
            foreach (var pair in newCells)
            {
                Cells[pair.Key] = pair.Value;
            }
        }

        public RowExplanation Put(int index, GridCell gc)
        {
            var newCells = new SortedDictionary<int, GridCell>
                               {
                                   { index, gc }
                               };
            return new RowExplanation(this, newCells);
        }

        /// <summary>
        /// A column with no entry reads as a BlankCell built with false, unlike the spaces written
        /// by PutString and PutStringsAsNodes, which use true; gaps between occupied columns
        /// therefore still render.
        /// </summary>
        public GridCell Get(int index)
        {
            GridCell gc;
            if (Cells.TryGetValue(index, out gc))
            {
                return gc;
            }
            return new BlankCell(false);
        }

        /// <summary>
        /// With anchorStart false the characters are reversed and written leftwards, so the string
        /// ends at index: PutString(5, "ab", false) puts 'b' at 5 and 'a' at 4. A space becomes a
        /// BlankCell, any other character a SymbolCell.
        /// </summary>
        public RowExplanation PutString(int index, string str, bool anchorStart = true)
        {
            var newCells = new SortedDictionary<int, GridCell>();
            var chars = str.ToList();
            if (!anchorStart)
            {
                chars.Reverse();
            }
            foreach (var ch in chars)
            {
                if (ch.ToString() == " ")
                {
                    newCells.Add(index, new BlankCell(true));
                }
                else
                {
                    newCells.Add(index, new SymbolCell(ch.ToString()));
                }
                if (anchorStart)
                {
                    index++;
                }
                else
                {
                    index--;
                }
            }
            return new RowExplanation(this, newCells);
        }

        public RowExplanation PutStringsAsNodes(int index, char[] chars, bool anchorStart = true)
        {
            return PutStringsAsNodes(index, chars.Select<char, string>(x => x.ToString()).ToArray(), anchorStart);
        }

        public RowExplanation PutStringsAsNodes(int index, string[] strings, bool anchorStart = true)
        {
            var newCells = new SortedDictionary<int, GridCell>();
            var strs = strings.ToList();
            if (!anchorStart)
            {
                strs.Reverse();
            }
            foreach (var str in strs)
            {
                GridCell neoCell;
                // A dot followed by one digit, such as ".5", fills a single column with a merge of
                // a "." symbol and the digit's number node; GetDigit reads it back as ".5".
                if (str.StartsWith(".") && str.Length == 2 && Char.IsDigit(str[1]))
                {
                    neoCell = new MergeCell(
                        new SymbolCell("."),
                        new NodeCell(new global::Solver2.Factors.RationalNumber(str[1] - '0')));
                }
                else
                {
                    decimal dec;
                    // Anything Decimal.TryParse accepts under the current culture becomes a number
                    // node; a lone space, plus or minus becomes a blank or an operator, and every
                    // other string becomes a Variable.
                    if (Decimal.TryParse(str, out dec))
                    {
                        neoCell = new NodeCell(new global::Solver2.Factors.RationalNumber(dec));
                    }
                    else if (str == " ")
                    {
                        neoCell = new BlankCell(true);
                    }
                    else if (str == "+")
                    {
                        neoCell = new NodeCell(Solver2.LiteralNodes.OperatorLiteral.Plus);
                    }
                    else if (str == "-")
                    {
                        neoCell = new NodeCell(Solver2.LiteralNodes.OperatorLiteral.Minus);
                    }
                    else
                    {
                        neoCell = new NodeCell(new global::Solver2.Factors.Variable(str));
                    }
                }
                newCells.Add(index, neoCell);
                if (anchorStart)
                {
                    index++;
                }
                else
                {
                    index--;
                }
            }
            return new RowExplanation(this, newCells);
        }

        public RowExplanation ReplaceNodes(global::Solver2.Node oldValue, global::Solver2.Node newValue)
        {
            var newCells = new SortedDictionary<int, GridCell>();
            // Only NodeCells whose node equals oldValue are replaced; when none match, the same
            // instance is returned rather than a copy.
            foreach (var pair in Cells.Where(x => x.Value is NodeCell && ((NodeCell)x.Value).Node.Equals(oldValue)))
            {
                newCells.Add(pair.Key, new NodeCell(newValue));
            }
            if (newCells.Any())
            {
                return new RowExplanation(this, newCells);
            }
            return this;
        }

        public RowExplanation PutDigits(int index, string str, bool anchorStart = true)
        {
            var newCells = new SortedDictionary<int, GridCell>();
            var chars = str.ToList();
            if (!anchorStart)
            {
                chars.Reverse();
            }
            foreach (var ch in chars)
            {
                GridCell neoCell;
                if (Char.IsDigit(ch))
                {
                    neoCell = new NodeCell(new global::Solver2.Factors.RationalNumber(ch - '0'));
                }
                else
                {
                    neoCell = new SymbolCell(ch.ToString());
                }
                newCells.Add(index, neoCell);
                if (anchorStart)
                {
                    index++;
                }
                else
                {
                    index--;
                }
            }
            return new RowExplanation(this, newCells);
        }

        /// <summary>
        /// Aligns the decimal point at index. The integer part is written leftwards ending at index
        /// - 1; when the number's string has a fractional part, '.' goes at index and the fraction
        /// digits start at index + 1. For "12.5", '1' and '2' land at index - 2 and index - 1, '.'
        /// at index and '5' at index + 1; a whole number leaves column index empty.
        /// </summary>
        public RowExplanation PutNumber(int index, global::Solver2.Factors.RationalNumber rn)
        {
            var strs = rn.ToString().Split('.');
            var newRow = PutDigits(index - 1, strs[0], false);
            if (strs.Length == 2)
            {
                newRow = newRow.PutString(index, ".");
                newRow = newRow.PutDigits(index + 1, strs[1]);
            }
            return newRow;
        }

        public RowExplanation UnderlineContent(bool overLine = false)
        {
            // An empty row is returned as is, because MinIndex and MaxIndex call First and Last on
            // the keys, which throw on an empty collection.
            if (!Cells.Any())
            {
                return this;
            }
            SortedDictionary<int, GridCell> newCells = new SortedDictionary<int, GridCell>();
            // Every column from the lowest to the highest is covered, so empty gaps become
            // underlined or overlined blanks and the line is unbroken.
            for (int i = MinIndex(); i <= MaxIndex(); i++)
            {
                var gc = Get(i);
                if (!overLine)
                {
                    newCells.Add(i, gc.Underline());
                }
                else
                {
                    newCells.Add(i, gc.Overline());
                }
            }
            return new RowExplanation(this, newCells);
        }

        public int MinIndex()
        {
            return Cells.Keys.First();
        }

        public int MaxIndex()
        {
            return Cells.Keys.Last();
        }

        public override string ToString()
        {
            return ToString(MinIndex(), MaxIndex());
        }

        public string ToString(int min, int max)
        {
            var ret = "";
            for (int i = min; i <= max; i++)
            {
                ret += Get(i).ToString();
            }
            return ret;
        }

        public override string ToHTML(CultureInfo ci, bool skipGlossarize = false)
        {
            return ToHTML(MinIndex(), MaxIndex());
        }

        public string ToHTML(int min, int max)
        {
            var ret = "";
            for (int i = min; i <= max; i++)
            {
                ret += Get(i).ToHTML();
            }
            return ret;
        }

        /// <summary>
        /// Clamps the range to the occupied columns and skips leading cells that carry no digit. It
        /// then joins the digit text of each later digit-bearing cell, ignoring the others, and
        /// parses it with the invariant culture. Cells 1, 2 and a merged ".5" give "12.5". When no
        /// cell in the range holds a digit the string is empty and decimal.Parse throws a
        /// FormatException.
        /// </summary>
        internal global::Solver2.Factors.RationalNumber GetNumber(int startCol = Int32.MinValue, int endCol = Int32.MaxValue)
        {
            var min = MinIndex();
            var max = MaxIndex();
            if (startCol < min)
            {
                startCol = min;
            }
            if (endCol > max)
            {
                endCol = max;
            }
            while (!IsDigit(Get(startCol)) && startCol <= endCol)
            {
                startCol++;
            }
            var numstr = "";
            string digit = null;
            for (; startCol <= endCol; startCol++)
            {
                if ((digit = GetDigit(Get(startCol))) != null)
                {
                    numstr += digit;
                }
            }
            return new global::Solver2.Factors.RationalNumber(decimal.Parse(numstr, CultureInfo.InvariantCulture));
        }

        private bool IsDigit(GridCell gc)
        {
            return GetDigit(gc) != null;
        }

        /// <summary>
        /// A merge of a symbol followed by a node yields both parts' text joined. A one-character
        /// symbol counts when it is a digit, '+', '-' or '.'. A rational number node yields its
        /// ToString, and anything else yields null.
        /// </summary>
        private string GetDigit(GridCell gc)
        {
            var mergeCell = gc as MergeCell;
            if (mergeCell != null && mergeCell.ChildCells.Last() is NodeCell && mergeCell.ChildCells.First() is SymbolCell)
            {
                var first = mergeCell.ChildCells.First() as SymbolCell;
                var last = mergeCell.ChildCells.Last() as NodeCell;
                return GetDigit(first) + GetDigit(last);
            }
            var symCell = gc as SymbolCell;
            if (symCell != null && symCell.Symbol.Length == 1)
            {
                var symChar = symCell.Symbol[0];
                if (Char.IsDigit(symChar) || symChar == '+' || symChar == '-' || symChar == '.')
                {
                    return symChar.ToString();
                }
            }
            var nodeCell = gc as NodeCell;
            if (nodeCell != null && nodeCell.Node is global::Solver2.Factors.RationalNumber)
            {
                return nodeCell.Node.ToString();
            }
            return null;
        }

        /// <summary>
        /// Returns a new row; an empty column gets a blank cell with the class added.
        /// </summary>
        internal RowExplanation AddClass(int col, string classStr)
        {
            var gc = Get(col);
            return Put(col, gc.AddClass(classStr));
        }
    }
}
