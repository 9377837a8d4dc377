namespace Solver.Calculus
{
    /// <summary>
    /// One summation in solver format: "frontTerm&lt;A&gt;+sum,var=lower,upper,poly&lt;a&gt;",
    /// e.g. "-2&lt;A&gt;+sum,k=1,10,k^2^&lt;a&gt;" is -2 times the sum of k² for k from 1 to 10.
    /// </summary>
    internal class SeriesStr
    {
        public string Str;
        public string Var = "";
        public string lower = "";
        public string upper = "";
        public CompoundPolyStr poly = new CompoundPolyStr("");

        public SeriesStr(string ins)
        {
            Str = ins;
            string[] parts = ins.Split(new[] { ',' }, 4);
            if (parts.Length < 4)
                return;
            string[] bound = parts[1].Split('=');
            Var = bound[0].TrimStart('+');
            lower = bound.Length > 1 ? bound[1] : "";
            upper = parts[2];
            string body = parts[3];
            if (body.IndexOf("<a>") >= 0)
                body = body.Substring(0, body.IndexOf("<a>"));
            poly = new CompoundPolyStr(body);
        }

        /// <summary>The factor written before the summation, without a leading "+"; "-" for a bare minus.</summary>
        public string frontTerm
        {
            get
            {
                int tag = Str.IndexOf("<A>");
                return tag <= 0 ? "" : Str.Substring(0, tag).TrimStart('+');
            }
        }

        /// <summary>The term of the sum for var = value, with its sign, ready to append to an expansion.</summary>
        public string evaluate(string value)
        {
            return "+(" + poly.Substitute(Var, value, false) + ")";
        }
    }
}
