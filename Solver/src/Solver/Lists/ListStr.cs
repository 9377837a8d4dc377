/*
 * Parses a comma- or semicolon-separated list, splitting only at separators outside brackets and
 * tildes, and keeps each item both as text and as an ExprStr. When no item has a variable or an
 * absolute value and doubles are wanted, items are also turned into numbers. The counting and sign
 * checks read those numbers. Braces are re-encoded as MIXED/ENDMIXED inside items, and the point
 * test partly undoes this for mixed numbers.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Solver.Equations;

namespace Solver.Lists
{
    class ListStr
    {
        readonly Collection<string> _strCollection = new Collection<string>();
        readonly Collection<double> _doubleCollection = new Collection<double>();
        readonly Collection<ExprStr> _exprStrCollection = new Collection<ExprStr>();
        public ListStr(string str, bool saveDoubles = true)
        {
            // SolverFormatStr keeps the raw input, while Str gets the decoded form with '_' and
            // <N> turned into commas.
            SolverFormatStr = str;
            str = str.Replace("_",",").Replace("<N>", ",").Replace("<n>", "").Replace("ENDMIXED", "}").Replace("MIXED", "{");
            Str = str;
            bool allNumerical = true;
            string processed = "";
            int countPer = 0;
            bool tilde = false;

            //Replace the top-level separators with '?'
            foreach (char c in str)
            {
                // countPer is the bracket depth; "(1,2),3" becomes "(1,2)?3" because the first
                // comma sits at depth 1.
                if (c == '(' || c == '[' || c == '{') countPer++;
                if (c == ')' || c == ']' || c == '}') countPer--;
                if (c == '~') tilde = !tilde; //separators between tildes are not split
                if (c == ',' || c == ';')
                {
                    if (countPer == 0 && !tilde)
                    {
                        processed += "?";
                        continue;
                    }
                }
                // Braces are written back as MIXED and ENDMIXED, so the stored items never contain
                // raw braces.
                if (c == '{') processed += "MIXED";
                else if (c == '}') processed += "ENDMIXED";
                else processed += c;
            }

            //Separate the items & create collections of strings, expressions, and doubles
            foreach (string item in processed.Split('?'))
            {
                ExprStr es = new ExprStr(item);
                // A single item with a variable or ABS turns off numeric conversion for the whole
                // list.
                if (es.hasVariable() || es.hasABS) allNumerical = false;

                _strCollection.Add(item);
                _exprStrCollection.Add(new ExprStr(item));
            }

            if (allNumerical & saveDoubles)
            {
                foreach (string item in processed.Split('?'))
                {
                    // Items that still hold a comma, such as "(1,2)", get no double, so
                    // ItemsDouble can be shorter than ItemsStr.
                    if (!item.Contains(",")) _doubleCollection.Add(new ExprStr(item).toDecimal());
                }
            }
        }

        public string Str { get; set; }
        public string SolverFormatStr { get; set; }


        //Items in the list
        public Collection<string> ItemsStr
        {
            get { return _strCollection; }
        }
        public Collection<double> ItemsDouble { get { return _doubleCollection; } }
        public Collection<ExprStr> ItemsExprStr
        {
            get
            {
                return _exprStrCollection;
            }
        }
        //Data count
        public int CountDataIncludingDuplicates()
        {
            return _strCollection.Count;
        }
        /// <summary>
        /// Counts distinct numbers by their invariant-culture text; the result is 0 when no doubles
        /// were saved.
        /// </summary>
        public int CountDataNoDuplicates()
        {
            Collection<string> strCol = new Collection<string>();
            foreach (var item in ItemsDouble)
            {
                if (!strCol.Contains(item.ToString(CultureInfo.InvariantCulture)))
                {
                    strCol.Add(item.ToString(CultureInfo.InvariantCulture));
                }
            }
            return strCol.Count;
        }
        public bool HasNegativeNumber()
        {
            bool hasNeg = false;
            foreach (double item in ItemsDouble)
            {
                if (item < 0) hasNeg = true;
            }
            return hasNeg;
        }

        public bool hasPoint()
        {

            foreach (string str in _strCollection)
            {
                string s = str;
                if (new PolyStr(s).hasMixedNumber())
                {
                    // Replaces one comma inside a MIXED…ENDMIXED span with '?', so the mixed
                    // number is not read as the two parts of a point.
                    s = System.Text.RegularExpressions.Regex.Replace(s, @"(MIXED.+)\,(.+ENDMIXED)", @"$1?$2");
                }
                if (new Equations.EquationStr("").IsPoint(new CompoundPolyStr(s))) return true;
            }
            return false;
        }
    }
}
