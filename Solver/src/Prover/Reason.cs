using System.Collections.Generic;
using Solver.Solver2.Explanations;

namespace Prover
{
    /// <summary>
    /// Why a statement holds: the statements it follows from (null for a given), a short reason
    /// (desc) and a longer explanation (expl). The rules of the prover are the public static
    /// methods of this class (Rules.cs).
    /// </summary>
    public partial class Reason
    {
        public List<Statement> statments;
        public Explanation desc;
        public Explanation expl;

        /// <summary>
        /// A given.
        /// </summary>
        public Reason()
        {
            desc = new Explanation("Given");
        }

        public Reason(List<Statement> stms, Explanation reason, Explanation expl)
        {
            this.statments = stms;
            this.desc = reason;
            this.expl = expl;
        }

        public Reason(Explanation reason, Explanation expl, Statement stms)
            : this(new List<Statement> { stms }, reason, expl)
        {
        }

        public override string ToString()
        {
            return desc.ToString();
        }
    }

    /// <summary>
    /// A given or a statement to prove as the drawing writes it, e.g. "Segment AB", "is congruent
    /// to", "Segment CD".
    /// </summary>
    public class JsonStatment
    {
        public string shape;
        public string _operator;
        public string helper;

        public JsonStatment(string shape, string _operator, string helper)
        {
            this.shape = shape;
            this._operator = _operator;
            this.helper = helper;
        }
    }
}
