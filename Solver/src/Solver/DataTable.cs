/*
 * Parses a two-column table typed as text into parallel lists of x and y strings, each headed by a
 * label, plus an optional a value. The constructor must run first, since every other method reads
 * xs and ys. The values stay as strings and are parsed to numbers only when a sum is taken. The
 * lookup methods join or search those lists, and each sum method returns two steps: the
 * written-out sum, then its numeric total.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Solver
{
    class DataTable
    {
        public Input.ProblemInfo _probInfo;
        /// <summary>
        /// Table text with the wrapper markers stripped and, when an &lt;N&gt; marker is present,
        /// only the part after the first one kept.
        /// </summary>
        public string _str = "";
        /// <summary>
        /// The data table that allows for easy calculations of linear regression and correration coefficient.
        /// Allows for a complex series of logic to efficiently find information about chosen columns.
        /// Handles areas, summations and average within a range of data.
        /// </summary>
        //Defines the data tables and builds a syntax reader to traverse it and complete the problems
        public ArrayList xs = new ArrayList();
        public ArrayList ys = new ArrayList();
        public string xLabel = "";
        public string yLabel = "";
        /// <summary>
        /// Counts the y values after the y label, while rows counts x values, so the two differ
        /// when the columns have unequal lengths.
        /// </summary>
        public int n;
        /// <summary>
        /// Parsed from the last "a=" in the input and left at 0 when there is none.
        /// </summary>
        public float a;
        public int rows;

        public DataTable(string probin, Solver.Input.ProblemInfo probInfo)
        {
            _str = probin.Replace("<Z>table,", "").Replace("<z>", "");
            if (_str.IndexOf("<N>") >= 0)
                _str = Regex.Split(_str.Replace("<n>", ""), "<N>")[1];
            _probInfo = probInfo;

            EquationSystemStr StrIn = new EquationSystemStr();
            string aText = "";
            if (_str.IndexOf("a=") >= 0)
            {
                // Everything after the last a= becomes the value text, so a= has to end the input;
                // "...,a=0.05" gives aText "0.05".
                aText = _str.Substring(_str.LastIndexOf("a=") + 2);
                a = Convert.ToSingle(new Equations.EquationStr("=" + aText).RightSide.str);
            }
            // The "a=" suffix, with or without the sign the solver puts in front, is removed using
            // its text exactly as typed in the input.
            string[] p = _str.Replace(",a=" + aText, "").Replace(",+a=" + aText, "").Split(':');
            // p[0] is the x column and p[1] the y column, and input without a colon throws
            // IndexOutOfRangeException here. The first element of each column is its label, so
            // "x,1,2,3:y,4,5,6" gives xLabel "x", xs 1,2,3, yLabel "y", ys 4,5,6, n=3 and rows=3.
            foreach (string el in p[1].Split(','))
            {
                if (yLabel == "")
                    yLabel = el;
                else
                {
                    ys.Add(el);
                    n = n + 1;
                }
            }
            foreach (string el in p[0].Split(','))
            {
                if (xLabel == "")
                    xLabel = el;
                else
                    xs.Add(el);
            }
            rows = xs.Count;

        }

        /// <summary>
        /// Leaves a trailing comma after the last value, unlike the ranged overload, which trims
        /// it.
        /// </summary>
        public string allXStr()
        {
            string WorkString = "";
            for (int i = 0; i <= xs.Count - 1; i++)
            {
                WorkString = WorkString + Convert.ToString(xs[i]) + ",";
            }
            return WorkString;
        }

        /// <summary>
        /// Returns the values from the first one equal to r1 through the next one equal to r2, both
        /// included, matched as exact strings. With xs 1,2,3,4, r1 "2" and r2 "3", index 1 adds
        /// "2,", and index 2 adds "3," and then breaks, giving "2,3". If r2 comes before r1, the
        /// loop breaks there and returns "".
        /// </summary>
        public string allXStr(string r1, string r2)
        {
            string WorkString = "";
            bool show = false;
            for (int i = 0; i <= xs.Count - 1; i++)
            {
                if (show)
                {
                    WorkString = WorkString + Convert.ToString(xs[i]) + ",";
                }
                if (Convert.ToString(xs[i]) == r1)
                {
                    show = true;
                    WorkString = WorkString + Convert.ToString(xs[i]) + ",";
                }
                else if (Convert.ToString(xs[i]) == r2)
                {
                    show = false;
                    break;
                }
            }
            WorkString = WorkString.TrimEnd(',');
            return WorkString;
        }

        public string allYStr()
        {
            string WorkString = "";
            for (int i = 0; i <= ys.Count - 1; i++)
            {
                WorkString = WorkString + Convert.ToString(ys[i]) + ",";
            }
            return WorkString;
        }

        /// <summary>
        /// Applies the same range rule as allXStr(r1, r2) to the y column.
        /// </summary>
        public string allYStr(string r1, string r2)
        {
            string WorkString = "";
            bool show = false;
            for (int i = 0; i <= ys.Count - 1; i++)
            {
                if (show)
                {
                    WorkString = WorkString + Convert.ToString(ys[i]) + ",";
                }
                if (Convert.ToString(ys[i]) == r1)
                {
                    show = true;
                    WorkString = WorkString + Convert.ToString(ys[i]) + ",";
                }
                else if (Convert.ToString(ys[i]) == r2)
                {
                    show = false;
                    break;
                }
            }
            WorkString = WorkString.TrimEnd(',');
            return WorkString;
        }

        /// <summary>
        /// row is zero-based, and the ArrayList throws ArgumentOutOfRangeException outside 0 to
        /// Count-1.
        /// </summary>
        public string getX(int row)
        {
            return Convert.ToString(xs[row]);
        }

        public string getY(int row)
        {
            return Convert.ToString(ys[row]);
        }

        /// <summary>
        /// Takes the first row whose x text matches exactly; with no match, iRow stays 0 and row
        /// 0's y is returned.
        /// </summary>
        public string getYforX(string x)
        {
            int iRow = 0;
            for (int i = 0; i <= xs.Count - 1; i++)
            {
                if (Convert.ToString(xs[i]) == x)
                {
                    iRow = i;
                    break;
                }
            }
            return Convert.ToString(ys[iRow]);
        }

        /// <summary>
        /// Mirror of getYforX, where an unmatched y also falls back to row 0.
        /// </summary>
        public string getXforY(string y)
        {
            int iRow = 0;
            for (int i = 0; i <= ys.Count - 1; i++)
            {
                if (Convert.ToString(ys[i]) == y)
                {
                    iRow = i;
                    break;
                }
            }
            return Convert.ToString(xs[iRow]);
        }

        /// <summary>
        /// Each value is prefixed with "+", and the replacements collapse the doubled sign from
        /// values like "-3" or "+3". For example, xs 2,-3 builds "+2+-3", which is shown as "+2-3"
        /// with total -1, and the leading "+" stays.
        /// </summary>
        public StepHolder sumxs()
        {
            StepHolder ret = new StepHolder();
            string WorkString = "";
            float total = 0;
            foreach (string x in xs)
            {
                total = total + float.Parse(x);
                WorkString = WorkString + "+" + x;
            }
            WorkString = WorkString.Replace("++", "+").Replace("+-", "-");
            ret.add(WorkString, "Sum up the values of the first column of data (#x#).");
            ret.add(Convert.ToString(total), "Simplify the expression.");
            return ret;
        }

        public StepHolder sumys()
        {
            StepHolder ret = new StepHolder();
            string WorkString = "";
            float total = 0;
            foreach (string y in ys)
            {
                total = total + float.Parse(y);
                WorkString = WorkString + "+" + y;
            }
            WorkString = WorkString.Replace("++", "+").Replace("+-", "-");
            ret.add(WorkString, "Sum up the values of the second column of data (#y#).");
            ret.add(Convert.ToString(total), "Simplify the expression.");
            return ret;
        }

        /// <summary>
        /// Totals in double, unlike the float totals in sumxs and sumys. 2 and -3 show
        /// "+(2)^2^+(-3)^2^" and total 13.
        /// </summary>
        public StepHolder sumxsq()
        {
            StepHolder ret = new StepHolder();
            string WorkString = "";
            double total = 0;
            foreach (string x in xs)
            {
                total = total + Math.Pow(float.Parse(x), 2);
                WorkString = WorkString + "+(" + x + ")^2^";
            }
            WorkString = WorkString.Replace("++", "+").Replace("+-", "-");
            ret.add(WorkString, "Sum up the values of #x^2^#.");
            ret.add(Convert.ToString(total), "Simplify the expression.");
            return ret;
        }

        public StepHolder sumysq()
        {
            StepHolder ret = new StepHolder();
            string WorkString = "";
            double total = 0;
            foreach (string y in ys)
            {
                total = total + Math.Pow(float.Parse(y), 2);
                WorkString = WorkString + "+(" + y + ")^2^";
            }
            WorkString = WorkString.Replace("++", "+").Replace("+-", "-");
            ret.add(WorkString, "Sum up the values of #y^2^#.");
            ret.add(Convert.ToString(total), "Simplify the expression.");
            return ret;
        }

        /// <summary>
        /// Pairs rows by index up to ys.Count, so xs needs at least as many entries or xs[i]
        /// throws. xs 1,2 with ys 3,4 shows "+1*3+2*4" and totals 11.
        /// </summary>
        public StepHolder sumxys()
        {
            StepHolder ret = new StepHolder();
            string WorkString = "";
            float total = 0;
            for (int i = 0; i <= ys.Count - 1; i++)
            {
                total = total + Convert.ToSingle(ys[i]) * Convert.ToSingle(xs[i]);
                WorkString = WorkString + "+" + Convert.ToString(xs[i]) + "*" + Convert.ToString(ys[i]);
            }
            WorkString = WorkString.Replace("++", "+").Replace("+-", "-");
            ret.add(WorkString, "Sum up the values of #x*y#.");
            ret.add(Convert.ToString(total), "Simplify the expression.");
            return ret;
        }
    }
}
