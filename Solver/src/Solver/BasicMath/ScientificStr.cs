/*
 * Splits a number in scientific notation into a mantissa `Val` and an exponent `Exp`. It accepts
 * three forms: a tagged form with a comma between the parts, E-notation, or a product whose second
 * term carries the exponent after "^". In the product form the exponent defaults to "1" when that
 * term has no "^".
 */
using Solver.Core;
using Solver.Input;

namespace Solver.BasicMath
{
    internal class ScientificStr
    {
        public ScientificStr(string ins)
        {
            string scientificStr = null;

            if ((ins.Contains("<V>") || ins.Contains("<+V>")))
            {
                // Every "+" is removed, including any in the exponent, before the tags are
                // stripped and the text is split at the comma.
                scientificStr = ins.Replace("+", "").Replace("<V>sci,", "").Replace("<v>", "");
                Val = new ValueStr(scientificStr.Split(',')[0]);
                Exp = new ExprStr(scientificStr.Split(',')[1]);
            }
            else if (ins.Contains("E"))
            {
                Val = new ValueStr(ins.Split('E')[0]);
                Exp = new ExprStr(ins.Split('E')[1]);
            }
            else
            {
                var polyStr = new PolyStr(new PolyOper(ins, new ProblemInfo()).removeExtraParen().lastOrOriginal(ins));
                var exprStr = polyStr.getExpr(0);
                var exprStr2 = polyStr.getExpr(1);
                Val = new ValueStr(exprStr.str);
                // The exponent is taken after "^" with its outer parentheses trimmed, so a second
                // term "10^(4)" gives "4".
                Exp = exprStr2.str.Contains("^") ? new ExprStr(exprStr2.str.Split('^')[1].TrimStart('(').TrimEnd(')')) : new ExprStr("1");
            }
        }

        public ValueStr Val { get; private set; }
        public ExprStr Exp { get; private set; }
    }
}
