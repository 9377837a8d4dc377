/*
 * Allocates r fresh single-letter variables and maps each one to varToUse with a numbered
 * subscript in 「」 marks. The letters start at 'a' shifted by otherVarCount and skip c, e, f, i and
 * s. For r = 3, varToUse "x" and otherVarCount 0, the map is a→x「1」, b→x「2」, d→x「3」, and vars
 * holds a, b, d in a single column.
 */
using System;
using System.Collections;

namespace Solver
{
    class SubscriptReplacer
    {
        public Hashtable var = new Hashtable();
        public MatrixStr vars;
        /// <summary>
        /// Counts every letter tried, including skipped ones, and keeps its final value on the
        /// instance.
        /// </summary>
        public int c;

        public SubscriptReplacer(int r, string varToUse, int otherVarCount)
        {
            string tmp = "";
            string tmp2 = "";
            int tmpc = 1;

            vars = new MatrixStr(r, 1, false);

            for (int ii = 0; ii <= r - 1; ii++)
            {
                tmp2 = varToUse + System.Convert.ToString("「") + tmpc + System.Convert.ToString("」");
                do
                {
                    tmp = System.Convert.ToString(System.Convert.ToChar(System.Convert.ToInt32(System.Convert.ToChar("a")) + c + otherVarCount));
                    c = c + 1;
                } while (!((tmp != "e") & (tmp != "f") & (tmp != "c") & (tmp != "i") & (tmp != "s")));
                tmpc = tmpc + 1;

                var.Add(tmp, tmp2);
                vars.set_element(ii, 0, new ExprStr(tmp));
            }
        }

        public string getVar(int i)
        {
            return vars.get_element(i, 0).str;
        }
    }
}
