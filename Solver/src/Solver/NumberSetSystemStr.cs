/*
 * Each set in the input, with an optional "name=" before it, is matched by a regex whose lazy
 * ".*?" ends the set at its first "<z>", and is parsed as a NumberSetStr, in input order.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Solver
{
    /// <summary>
    /// Several sets in one input, such as "A=&lt;Z&gt;SET,1,2&lt;z&gt;,B=&lt;Z&gt;SET,2,3&lt;z&gt;".
    /// </summary>
    internal class NumberSetSystemStr
    {
        public string str;
        public Collection<NumberSetStr> sets = new Collection<NumberSetStr>();

        public NumberSetSystemStr(string ins)
        {
            str = ins;
            foreach (Match m in Regex.Matches(ins, @"([^,;_=<>]+=)?<Z>SET,.*?<z>"))
                sets.Add(new NumberSetStr(m.Value));
        }
    }
}
