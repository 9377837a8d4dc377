/*
 * Holds one piece of a piecewise function as function text F and interval text IntIdent, split at
 * the comma. The properties reparse that text each time they are read.
 */
namespace Solver.Equations
{
    internal class PiecewisePieceStr
    {
        public string F, IntIdent;

        public PiecewisePieceStr(string ins)
        {
            // Only the first two comma-separated parts are kept. Input without a comma throws at
            // the next line, and an interval containing a comma is cut short.
            F = ins.Split(",".ToCharArray())[0];
            IntIdent = ins.Split(",".ToCharArray())[1];
        }

        /// <summary>
        /// Rebuilds the "function,interval" form that the constructor parses.
        /// </summary>
        public string Str
        {
            get { return F + "," + IntIdent; }
        }

        public CompoundPolyStr Func
        {
            get { return new CompoundPolyStr(F); }
        }

        public EquationStr IntervalInEq
        {
            get { return new EquationStr(IntIdent); }
        }

        public SolutionSet IntervalSet
        {
            get { return new SolutionSet(IntIdent); }
        }
    }
}
