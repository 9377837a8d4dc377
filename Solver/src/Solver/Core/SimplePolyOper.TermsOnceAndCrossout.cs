using Solver.Solver2.Attributes;
using Solver2.Parser;
using Node = global::Solver2.Node;
using Multiplication = global::Solver2.Operators.BinaryOperators.Multiplication;

namespace Solver.Core
{
    partial class SimplePolyOper
    {
        /// <summary>
        /// Adds the first two like terms of poly: terms with the same variable part outside any
        /// product, division or bracket, so 3x+2-5x becomes -2x+2. The coefficients are added
        /// with the Solver2 engine, since the polynomial simplifier would come back here. Returns
        /// no steps when no two terms are alike.
        /// </summary>
        private StepHolder CombineLikeTermsOnce(PolyStr poly)
        {
            StepHolder holder = new StepHolder();
            ExprStr[] terms = poly.getExprAll();
            for (int i = 0; i < terms.Length; i++)
            {
                for (int j = i + 1; j < terms.Length; j++)
                {
                    if (!isPlainTerm(terms, i) || !isPlainTerm(terms, j)
                        || terms[i].frontTermNoCoefficient != terms[j].frontTermNoCoefficient)
                        continue;
                    string coefficient = SolverParser.MakeNode(terms[i].coefficient + terms[j].coefficient).Simplify().ToSolverFormat();
                    string combined = coefficientTimesVars(coefficient, terms[i]);
                    string result = "";
                    for (int k = 0; k < terms.Length; k++)
                    {
                        if (k == i)
                            result += combined;
                        else if (k != j)
                            result += terms[k].str;
                    }
                    holder.add(result == "" ? "0" : result, "Combine the like terms #" + terms[i].replaceFrontPlus() + "# and #" + terms[j].replaceFrontPlus() + "#.");
                    return holder;
                }
            }
            return holder;
        }

        // A term that is added on its own: no product or division joins it to its neighbours and
        // it has no brackets, radicals or special parts, and no variable in a denominator.
        private static bool isPlainTerm(ExprStr[] terms, int i)
        {
            ExprStr term = terms[i];
            if (term.oper == "*" || term.oper == "/" || term.oper == "÷" || term.str.IndexOfAny("()[]|@~<÷".ToCharArray()) >= 0)
                return false;
            if (i + 1 < terms.Length && (terms[i + 1].oper == "*" || terms[i + 1].oper == "/" || terms[i + 1].oper == "÷"))
                return false;
            return term.denominator.vars == "";
        }

        // The like term with a new coefficient, "" for a zero coefficient: -2 with x^2^ gives
        // -2x^2^, 3/5 with x gives +3x/5.
        private static string coefficientTimesVars(string coefficient, ExprStr like)
        {
            string vars = like.numerator.vars;
            ExprStr value = new ExprStr(coefficient);
            if (value.isZero())
                return "";
            if (vars == "")
                return value.addplus();
            string sign = value.isNegative ? "-" : "+";
            string number = value.numerator.valu.ToString().TrimStart('+', '-');
            string text = sign + (number == "1" ? "" : number) + vars;
            if (value.IsFraction)
                text += "/" + value.denominator.valu.ToString().TrimStart('+');
            return text;
        }

        /// <summary>
        /// Cancels common factors across the first product that holds a fraction, for example
        /// 2x*3/x becomes 6: the two terms are multiplied into one fraction, which is then
        /// reduced. Returns no steps when no such product reduces.
        /// </summary>
        private StepHolder cancelTermsOnce(PolyStr poly)
        {
            StepHolder holder = new StepHolder();
            ExprStr[] terms = poly.getExprAll();
            for (int i = 0; i + 1 < terms.Length; i++)
            {
                ExprStr first = terms[i];
                ExprStr second = terms[i + 1];
                if (second.oper != "*" || first.oper == "*" || (!first.IsFraction && !second.IsFraction))
                    continue;
                string numerator = multiplySimpleTerms(first.numerator, second.numerator).last;
                string denominator = multiplySimpleTerms(first.denominator, second.denominator).last;
                if (numerator == "" || denominator == "")
                    continue;
                StepHolder reduced = new SimpleExprOper(numerator + "/(" + new ExprStr(denominator).replaceFrontPlus() + ")", probInfo).reduce();
                if (reduced.last == "")
                    continue;
                string result = poly.getPrecedingExpr(first) + new ExprStr(reduced.last).addplus() + poly.getRemainingExpr(second);
                holder.add(result, "Cancel the common factors of #" + first.replaceFrontPlus() + "# and #" + second.removeFrontOper() + "#.");
                return holder;
            }
            return holder;
        }

        /// <summary>
        /// Multiplies two monomials (the numerators, or the denominators, of two terms) with the
        /// Solver2 engine; the last step is the signed product, and there is no step when the
        /// engine gives no single monomial. An empty side counts as 1.
        /// </summary>
        private StepHolder multiplySimpleTerms(MonomialStr term1, MonomialStr term2)
        {
            StepHolder holder = new StepHolder();
            string left = term1.str.TrimStart('*');
            string right = term2.str.TrimStart('*');
            if (left == "" || left == "+")
                left = "1";
            if (right == "" || right == "+")
                right = "1";
            string product = SolverParser.MakeNode(left + "*" + right.TrimStart('+')).Simplify().ToSolverFormat();
            // A product the engine leaves unmultiplied is no step; recording it would make the
            // callers' loops multiply the same text again.
            if (product.Contains("*"))
                return holder;
            holder.add(new ExprStr(product).addplus(), "Multiply #" + new ExprStr(left).replaceFrontPlus() + "# by #" + new ExprStr(right).replaceFrontPlus() + "#.");
            return holder;
        }

        /// <summary>
        /// The upper and lower bounds of the real zeros of the polynomial, found as for f(x) by
        /// FunctionOper.findZerosBounds.
        /// </summary>
        public StepHolder bounds()
        {
            return new FunctionOper("f(x)=" + cPolyTxt.str, probInfo).findZerosBounds();
        }

        /// <summary>
        /// The crossing-out picture of one side of a reduced fraction: the cancelled common factor
        /// crossed out, beside what is left of the term when showResult is set and that part is
        /// not 1. inNumerator and valueOnly say which side and which kind of factor is being
        /// cancelled; both sides are drawn the same way.
        /// </summary>
        internal Node setupCrossout(MonomialStr term, MonomialStr common, MonomialStr result, bool showResult, bool inNumerator, bool valueOnly)
        {
            Node crossed = SolverParser.MakeNode(common.removeFrontOper() == "" ? "1" : common.removeFrontOper());
            crossed.Attribute = new CrossedOut();
            if (!showResult || result.str == "" || result.isOne)
                return crossed;
            return new Multiplication(crossed, SolverParser.MakeNode(result.removeFrontOper()));
        }

        // The same picture as solver text, with the crossed-out part in <X>...<x> markers.
        internal string setupCrossout(MonomialStr term, MonomialStr common, MonomialStr result, bool showResult, bool inNumerator)
        {
            return setupCrossout(term, common, result, showResult, inNumerator, false).ToSolverFormat();
        }
    }
}
