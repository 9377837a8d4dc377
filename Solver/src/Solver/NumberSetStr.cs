using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Solver
{
    /// <summary>
    /// A set of numbers in solver format, "A=&lt;Z&gt;SET,1,2,3&lt;z&gt;", or without its name or
    /// tags, "1,2,3". The elements are kept in the order given.
    /// </summary>
    internal class NumberSetStr
    {
        public string str;
        public string name = "";
        public Collection<ExprStr> list = new Collection<ExprStr>();

        public NumberSetStr(string ins)
        {
            str = ins;
            string body = ins;
            int set = body.IndexOf("<Z>SET,");
            if (set >= 0)
            {
                if (set > 0 && body.Substring(0, set).EndsWith("="))
                    name = body.Substring(0, set - 1).TrimStart('+');
                body = body.Substring(set + 7);
                if (body.EndsWith("<z>"))
                    body = body.Substring(0, body.Length - 3);
            }
            foreach (string element in body.Split(','))
                if (element != "")
                    list.Add(new ExprStr(element));
        }

        public override string ToString()
        {
            return str;
        }

        /// <summary>
        /// The set with its elements in increasing order, infinity and minus infinity at the ends;
        /// elements holding variables keep their order, last.
        /// </summary>
        public string strSorted
        {
            get
            {
                IEnumerable<ExprStr> sorted = list.OrderBy(e => e.hasVariable() ? 1 : 0).ThenBy(sortValue);
                return "<Z>SET," + string.Join(",", sorted.Select(e => e.replaceFrontPlus())) + "<z>";
            }
        }

        private static double sortValue(ExprStr e)
        {
            if (e.hasInfinity)
                return e.str.TrimStart('+').StartsWith("-") ? double.NegativeInfinity : double.PositiveInfinity;
            return e.hasVariable() ? 0 : e.toDecimal();
        }

        /// <summary>
        /// Every subset, each as "&lt;Z&gt;SET,..&lt;z&gt;", comma separated: the set itself first,
        /// then the subsets with one element fewer, down to the empty set.
        /// </summary>
        public string powerSet
        {
            get
            {
                int n = list.Count;
                List<string> subsets = new List<string>();
                for (int size = n; size >= 0; size--)
                    for (int mask = (1 << n) - 1; mask >= 0; mask--)
                        if (bitCount(mask) == size)
                            subsets.Add("<Z>SET," + string.Join(",", Enumerable.Range(0, n).Where(i => (mask & (1 << (n - 1 - i))) != 0).Select(i => list[i].replaceFrontPlus())) + "<z>");
                return string.Join(",", subsets);
            }
        }

        private static int bitCount(int mask)
        {
            int count = 0;
            for (; mask != 0; mask >>= 1)
                count += mask & 1;
            return count;
        }
    }
}
