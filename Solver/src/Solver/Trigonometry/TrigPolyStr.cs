/*
 * Extends CompoundPolyStr for trigonometric strings: it sums base charCount results over six trig
 * names, lists three-letter trig prefixes, and rewraps base expressions as TrigExprStr objects
 * that keep their id, which GetRemainingExpr hands back to the base.
 */
using System.Collections.Generic;
using System.Linq;

namespace Solver.Trigonometry
{
    class TrigPolyStr : CompoundPolyStr
    {
        public TrigPolyStr() : base() { }

        public TrigPolyStr(string inStr) : base(inStr) { }

        /// <summary>
        /// Returns number of trig words in string.
        /// </summary>
        /// <returns>Number of trig words</returns>
        public int TrigCount()
        {
            // Only the six basic names are counted, not the hyperbolic or inverse prefixes that
            // TypeOfTrigs lists.
            return charCount("sin") + charCount("cos") + charCount("tan") + charCount("cot") + charCount("sec") +
                charCount("csc");
        }

        public List<string> TypeOfTrigs()
        {
            // A new list is built on each call, so callers may change it freely.
            return new List<string>() { "sin", "cos", "tan", "sec", "csc", "cot", "sih", "coh", "tah", "cth", "seh",
                "csh", "asi", "aco", "ata"};
        }

        internal IEnumerable<TrigExprStr> GetExprAll()
        {
            // The id is copied so that GetRemainingExpr can later locate this expression.
            return getExprAll().Select(expr => new TrigExprStr(expr.str) { id = expr.id });
        }

        public string GetRemainingExpr(TrigExprStr expr)
        {
            return getRemainingExpr(expr.id);
        }
    }
}
