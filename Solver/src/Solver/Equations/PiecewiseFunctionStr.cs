/*
 * Parses piecewise text of the form name(var)=<W>f,interval:f,interval<w> into PiecewisePieceStr
 * objects and can rebuild that text from them. The name and variable come from a FunctionStr parse
 * of the unmodified input.
 */
using System.Collections;

namespace Solver.Equations
{
    internal class PiecewiseFunctionStr
    {
        public ArrayList Eqs = new ArrayList();

        public string Str;

        public PiecewiseFunctionStr(string ins)
        {
            Str = ins;
            string use = Str;
            if (Str.Contains("<N>"))
                use = Str.Replace("<N>", ",").Replace("<n>", "");
            FunctionStr f = new FunctionStr(Str);
            FuncName = f.FuncName;
            Var = f.Var;
            // Text after "=<W>" is split on ':' into pieces. Example "f(x)=<W>x,x<0:2,x>=0<w>"
            // gives "x,x<0" and "2,x>=0". Without "=<W>" the index [1] throws
            // IndexOutOfRangeException.
            foreach (string s in use.Replace("=<W>", "?").Replace("<w>", "").Split("?".ToCharArray())[1].Split(":".ToCharArray()))
                Eqs.Add(new PiecewisePieceStr(s));
        }

        public string FuncName { get; set; }

        public string Var { get; set; }

        public ArrayList Equations()
        {
            return Eqs;
        }

        /// <summary>
        /// Rebuilds the full &lt;W&gt;...&lt;w&gt; text from the current pieces, joined with ':'.
        /// </summary>
        public string HighlightPiece(int which)
        {
            var count = 0;
            string outt = FuncName + "(" + Var + ")=<W>";
            foreach (PiecewisePieceStr str in Equations())
            {
                outt += str.Str;
                outt += ":";
                count++;
            }
            // Drops the ':' left after the last piece.
            outt = outt.TrimEnd(":".ToCharArray());
            outt += "<w>";
            return outt;
        }
    }
}
