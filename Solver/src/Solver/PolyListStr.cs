/*
 * Turns a text holding several equations into a list of PolyStr objects and keeps the original
 * text in str. With breakDownExpr set, each equation is split further into its expressions, and
 * each expression becomes its own entry; otherwise each whole equation becomes one entry.
 */
using System.Collections.ObjectModel;

namespace Solver
{
	internal class PolyListStr
	{
        #region vars
        readonly Collection<PolyStr> _poly = new Collection<PolyStr>();
        string _str = "";
        #endregion
        #region getset
        internal Collection<PolyStr> polyList
        {get {return _poly;}}
        public string str
        {get { return _str; }}
        #endregion

        public PolyListStr(string initStr, bool breakDownExpr)
        {
            _str = initStr;
            if (breakDownExpr)
            {
                // Entries stay grouped by equation, and within each equation they keep the order
                // that getExprAll returns.
                foreach (Solver.Equations.EquationStr e in (new EquationSystemStr(initStr)).getAllEq())
                {
                    foreach (ExprStr es in (new PolyStr(e.str)).getExprAll())
                    {
                        _poly.Add(new PolyStr(es.str));
                    }
                }
            }
            else init(initStr);
        }
        public PolyListStr(string initStr)
        {init(initStr);}
        private void init(string initStr)
        {
            _str = initStr;
            foreach (Solver.Equations.EquationStr e in (new EquationSystemStr(initStr)).getAllEq())
                _poly.Add(new PolyStr(e.str));
        }
    }
}
