/*
 * Splits a sum of vector terms into VectorExprStr parts numbered by position.
 */
using System.Collections;



namespace Solver
{
    /// <summary>
    /// Polynomial string made of vector expressions.
    /// </summary>
    class VectorPolyStr : PolyBase
    {
        public ArrayList getExprAll()
        {
            ArrayList exList = new ArrayList();
            VectorExprStr expr = null;
            int i = 0;
            foreach (string s in base._baseGetExprAllStr())
            {
                expr = new VectorExprStr(s);
                // The id must equal the term's position, since getRemainingExpr hands it to
                // CompoundPolyStr.getRemainingExpr to find the text after the term.
                expr.id = i;
                exList.Add(expr);
                i++;
            }
            return exList;
        }


        public string getRemainingExpr(VectorExprStr ex)
        {
            return new CompoundPolyStr(this.str).getRemainingExpr(ex.id);
        }

        public VectorPolyStr(string ins) : base(ins)
        {
        }
    }
}
