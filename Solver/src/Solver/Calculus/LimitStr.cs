/*
 * Parses limit text into the limit variable, the approached value and the expression. The <Z> and
 * <z> markers are dropped, <L> and <l> become LIMIT and ENDLIMIT, and any text around the limit is
 * moved inside it. str is then rebuilt in the canonical form LIMITvar:approach,exprENDLIMIT, which
 * the properties expose in pieces.
 */
namespace Solver.Calculus
{
    using Solver.Core;

    internal class LimitStr : AlgStr
    {
        #region Fields

        private readonly string _app;
        #endregion

        #region Constructors and Destructors

        public LimitStr(string inTxt)
            : base(inTxt.Replace("<Z>", string.Empty).Replace("<z>", string.Empty))
        {
            inTxt = inTxt.Replace("<Z>", string.Empty).Replace("<z>", string.Empty);
            inTxt = inTxt.Replace("<L>", "LIMIT").Replace("<l>", "ENDLIMIT");

            // When text follows ENDLIMIT or precedes LIMIT (other than plus signs), the leading
            // text and the trailing text are moved inside
            // the limit. For example "2LIMITx:0,ENDLIMITx" becomes "+LIMITx:0,2x ENDLIMIT" with no
            // space.
            if (!inTxt.EndsWith("ENDLIMIT") || !inTxt.TrimStart('+').StartsWith("LIMIT"))
            {
                string limitTxt = "+LIMIT";

                // ENDLIMIT is swapped out before LIMIT because it contains LIMIT; in the reverse
                // order its tail would become '?' and leave "END" behind.
                inTxt = inTxt.Replace("ENDLIMIT", "$").Replace("ENDLIMIT", "$").Replace("LIMIT", "?");

                string[] stra = inTxt.Split('?')[1].Split('$');
                string[] strb = stra[0].Split(',');
                limitTxt = limitTxt + strb[0] + "," + inTxt.Split('?')[0] + (strb.Length > 1 ? strb[1] : string.Empty) + stra[1] + "ENDLIMIT";
                inTxt = limitTxt;
            }

            string h;
            string ts;
            // With two comma fields before ENDLIMIT, the expression sits there; otherwise it is
            // taken from the text after ENDLIMIT. For "+LIMITx:0,2xENDLIMIT" the front part splits
            // into "+x:0" and "2x", so Var is x, Approaches is 0 and Poly is 2x.
            if (System.Text.RegularExpressions.Regex.Split(inTxt, "ENDLIMIT")[0].Replace("LIMIT", string.Empty)
                    .Split(',').Length == 2)
            {
                h = System.Text.RegularExpressions.Regex.Split(inTxt, "ENDLIMIT")[0].Replace("LIMIT", string.Empty)
                    .Split(',')[0];
                ts = System.Text.RegularExpressions.Regex.Split(inTxt, "ENDLIMIT")[0].Replace("LIMIT", string.Empty)
                    .Split(',')[1];
            }
            else
            {
                h = System.Text.RegularExpressions.Regex.Split(inTxt, "ENDLIMIT")[0].Replace("LIMIT", string.Empty)
                    .Split(',')[0];
                ts = System.Text.RegularExpressions.Regex.Split(inTxt, "ENDLIMIT")[1];
            }

            this.Var = h.Split(':')[0].TrimStart('+');
            // Leading plus signs are trimmed from the approached value, with "^+^" swapped out
            // before the trim and back after it, so "+5" gives "5".
            this._app = h.Split(':')[1].Replace("^+^", "^PLUS^").TrimStart('+').Replace("^PLUS^", "^+^");
            this.Poly = new CompoundPolyStr(ts.Replace("ENDLIMIT", string.Empty));
            this.str = this.StartlimitTxt + this.Poly + this.EndLimitTxt;
        }

        #endregion

        #region Public Properties

        public string Var { get; private set; }
        public CompoundPolyStr Poly { get; set; }

        public string Approaches
        {
            get
            {
                return this._app;
            }
        }

        /// <summary>
        /// LimitTxt has no comma and no expression. LimitOper.SimplifyInside uses it as framing.
        /// </summary>
        public string LimitTxt
        {
            get
            {
                return "LIMIT" + this.Var + ":" + this.Approaches + "ENDLIMIT";
            }
        }

        public string StartlimitTxt
        {
            get
            {
                return "LIMIT" + this.Var + ":" + this.Approaches + ",";
            }
        }

        public string EndLimitTxt
        {
            get
            {
                return "ENDLIMIT";
            }
        }

        #endregion
    }
}
