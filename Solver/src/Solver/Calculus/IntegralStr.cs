/*
 * Parses and rebuilds the text form of an integral, "<A>integral,low,high,integrand,var<a>", which
 * may be preceded by a front term and by an equation's left side. The string constructor splits
 * that text into the front term, the limits, the integrand and the variable. It also folds a
 * differential written inside the integrand into a plain factor. get_integralSymbol writes the
 * parts back into the same bracketed form, and empty limit fields stand for an integral without
 * limits.
 */
namespace Solver.Calculus
{
    using Solver.Core;

    using global::Solver2.Operators.BinaryOperators;


    internal class IntegralStr
    {
        #region Fields

        /// <summary>
        /// Holds the text after any '=' cut. Only the parsing constructor and the two-argument
        /// constructor set it, so an instance made by Clone or by the parameterless constructor
        /// reports an empty Str.
        /// </summary>
        private readonly string _str = string.Empty;

        private ExprStr _frontTerm = new ExprStr();

        #endregion

        #region Constructors and Destructors

        public IntegralStr()
        {
            this.RangeHigh = new ExprStr();
            this.RangeLow = new ExprStr();
            this.Var = string.Empty;
        }

        public string Str
        {
            get
            {
                return this._str;
            }
        }

        public IntegralStr(string integrand, string var)
        {
            this.RangeHigh = new ExprStr();
            this.RangeLow = new ExprStr();
            // Builds the text with no limit fields, so ("x^2","x") gives "<A>integral,x^2,x<a>",
            // which the string constructor reads back as the two-field layout. FrontTerm keeps its
            // default here.
            this._str = "<A>integral," + integrand + "," + var + "<a>";
            this.Integrand = new CompoundPolyStr(integrand);
            this.Var = var;
        }

        public IntegralStr(string ins)
        {
            this.RangeHigh = new ExprStr();
            this.RangeLow = new ExprStr();
            this.Var = string.Empty;

            // Element [1] of the split is kept, so only the text between the first and any second
            // '=' survives.
            if (ins.Contains("="))
            {
                ins = ins.Split('=')[1];
            }

            this._str = ins;
            // The front term is whatever precedes the first "<A>", so "3<A>integral,..." gives 3.
            // With no "<A>" the whole text becomes the front term.
            this._frontTerm = new ExprStr(this.Str.Replace("<A>", "?").Split("?".ToCharArray())[0]);
            string body = this._str.Contains("<A>") ? this._str.Substring(this._str.IndexOf("<A>")) : this._str;
            // Markers are stripped and leading commas trimmed before the split, so empty limit
            // fields vanish. "<A>integral,,,f,x<a>" ends up as "f,x", which is two fields, while
            // "<A>integral,0,1,f,dx<a>" gives four.
            string[] inVars =
                body.Replace("<A>integral,", string.Empty)
                    .Replace("<a>", string.Empty)
                    .Replace("+<A>+integral,", string.Empty)
                    .Replace("+integral,", string.Empty)
                    .Replace("integral,", string.Empty)
                    .TrimStart(',')
                    .Replace("<A>", string.Empty)
                    .Replace("<a>", string.Empty)
                    .Split(',');

            // The field count selects the layout: 1 is the integrand alone, 2 adds the
            // differential, 3 adds the limits without a differential, and 4 or more hold the
            // limits, integrand and differential, where any fields beyond 4 are commas inside the
            // integrand.
            if (inVars.Length == 1)
            {
                this.Integrand = new CompoundPolyStr(inVars[0]);
                this.RangeLow = new ExprStr(string.Empty);
                this.RangeHigh = new ExprStr(string.Empty);
                this.Var = this.Integrand.getVar(0);
            }
            else if (inVars.Length == 2)
            {
                this.Integrand = new CompoundPolyStr(inVars[0]);
                // Every 'd' in the differential field is removed, turning "dx" into "x".
                this.Var = inVars[1].Replace("d", string.Empty);

                this.RangeLow = new ExprStr(string.Empty);
                this.RangeHigh = new ExprStr(string.Empty);
            }
            else if (inVars.Length == 3)
            {
                this.Integrand = new CompoundPolyStr(inVars[2]);
                this.Var = this.Integrand.getVar(0);
                this.RangeLow = new ExprStr(inVars[0]);
                this.RangeHigh = new ExprStr(inVars[1]);
            }
            else if (inVars.Length >= 4)
            {
                // The fields between the two limits and the last field are rejoined with commas.
                // Seven fields give an integrand built from fields 2 through 5.
                this.Integrand = new CompoundPolyStr(string.Join(",", inVars, 2, inVars.Length - 3));
                this.Var = inVars[inVars.Length - 1].Replace("d", string.Empty);
                this.RangeLow = new ExprStr(inVars[0]);
                this.RangeHigh = new ExprStr(inVars[1]);
            }


            // A 'd' followed by letters in the integrand, such as "dx" in "x^2dx", is replaced by
            // "(1)" and the product is simplified. StepReplacer swaps subexpressions out before
            // the simplify, and replaceVarWithValue puts each one back afterwards. Var is then
            // re-read from the result.
            var reg = new System.Text.RegularExpressions.Regex("d[a-z]+");
            if (reg.IsMatch(this.Integrand.str))
            {
                this.Integrand = new CompoundPolyStr(reg.Replace(this.Integrand.str, "(1)"));
                StepReplacer sr = new StepReplacer();
                StepHolder s = new Solver.Core.PolyOper(sr.replaceOutExpr(this.Integrand), Solver.General.Variables.GProbInfo).simplify();
                foreach (string v in sr.used)
                {
                    s.replaceVarWithValue(v, sr.get_val(v));
                }

                // An empty last step means the simplify produced nothing, and the integrand
                // containing "(1)" is kept as it is.
                if (s.last != string.Empty)
                {
                    this.Integrand = new CompoundPolyStr(s.last);
                    this.Var = this.Integrand.getVar(0);
                }
            }
        }

        #endregion

        #region Public Properties

        public string Var { get; set; }

        public ExprStr FrontTerm
        {
            get
            {
                return this._frontTerm;
            }
            set
            {
                this._frontTerm = new ExprStr(value.str);
            }
        }

        /// <summary>
        /// The copy rebuilds FrontTerm from its text, while the limits and the integrand are
        /// assigned directly from this instance. _str is not carried over.
        /// </summary>
        public IntegralStr Clone()
        {
            var iS = new IntegralStr
                         {
                             Var = this.Var, 
                             FrontTerm = new ExprStr(this.FrontTerm.str), 
                             RangeHigh = this.RangeHigh, 
                             RangeLow = this.RangeLow, 
                             Integrand = this.Integrand
                         };
            return iS;
        }

        public ExprStr RangeLow { get; set; }

        public ExprStr RangeHigh { get; set; }

        public CompoundPolyStr Integrand { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// With noLimits both limit fields are written empty; otherwise RangeLow and RangeHigh go
        /// in that order. A front term equal to one is left out, so front term 2, limits 0 and 1,
        /// integrand x and Var x give "2&lt;A&gt;integral,0,1,x,x&lt;a&gt;".
        /// </summary>
        public string get_integralSymbol(string integrand, bool noLimits)
        {
            string val = string.Empty;
            if (!this._frontTerm.isOne())
            {
                val = this.FrontTerm.str;
            }

            if (noLimits)
            {
                val = val + "<A>integral,,," + integrand + "," + this.Var + "<a>";
            }
            else
            {
                val = val + "<A>integral," + this.RangeLow.str + "," + this.RangeHigh.str + "," + integrand + ","
                      + this.Var + "<a>";
            }

            return val;
        }

        #endregion
    }
}
