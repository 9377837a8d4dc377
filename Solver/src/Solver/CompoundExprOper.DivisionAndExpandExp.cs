using System.Collections.Generic;
using Solver.Core;
using Solver.Solver2;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using Solver2.Parser;
using Node = global::Solver2.Node;
using Addition = global::Solver2.Operators.BinaryOperators.Addition;
using Fraction = global::Solver2.Operators.BinaryOperators.Fraction;

namespace Solver
{
    partial class CompoundExprOper
    {
        /// <summary>
        /// Long division of the numerator by the denominator on a LongPolyDivision grid, one step
        /// per action. The last step is quotient + remainder/divisor, for example (x²+3x+5)/(x+1)
        /// gives x+2+3/(x+1). Nothing is done unless both parts are polynomials in the variable and
        /// the numerator's degree is not below the denominator's.
        /// </summary>
        public StepHolder polyDiv()
        {
            StepHolder rSteps = new StepHolder();
            string var = cExprTxt.getVarNoConstants(0);
            if (!cExprTxt.IsFraction || var == "")
                return rSteps;
            Node dividend = SolverParser.MakeNode(cExprTxt.numerator.str).ExpandCompletely();
            Node divisor = SolverParser.MakeNode(cExprTxt.denominator.str).ExpandCompletely();
            Variable wrt = new Variable(var);
            if (!dividend.IsPolynomialIn(wrt) || !divisor.IsPolynomialIn(wrt))
                return rSteps;
            decimal divisorDegree = divisor.GetPolynomialDegree(wrt).Value;
            if (dividend.GetPolynomialDegree(wrt).Value < divisorDegree)
                return rSteps;
            LongPolyDivision division = new LongPolyDivision(dividend, divisor, wrt);
            rSteps.Add(new ProbStep { new Explanation("Set up the polynomials to be divided in long division format."), division.GetExplanation() });
            // Each round divides the leading terms, multiplies back, subtracts and brings the rest
            // of the dividend down, until the working polynomial's degree is below the divisor's.
            for (int round = 0; round < 20; round++)
            {
                division.DivideByHighest();
                rSteps.Add(new ProbStep { new Explanation("Divide the highest order term in the dividend by the highest order term in the divisor {0}.", division.GetHighestOrderTermInDivisor()), division.GetExplanation() });
                division.MultiplyByQuotient();
                rSteps.Add(new ProbStep { new Explanation("Multiply the new quotient term {0} by the divisor.", division.GetLastQuotientTerm()), division.GetExplanation() });
                division.NegateRow();
                rSteps.Add(new ProbStep { new Explanation("The expression needs to be subtracted from the dividend, so change all the signs in the last row."), division.GetExplanation() });
                division.AddPolys();
                rSteps.Add(new ProbStep { new Explanation("After changing the signs, add the last dividend to the multiplied polynomial to find the new dividend."), division.GetExplanation() });
                while (division.MoreToPull())
                {
                    division.PullDownDividend();
                    rSteps.Add(new ProbStep { new Explanation("Pull the next term from the original dividend down into the current dividend."), division.GetExplanation() });
                }
                if (division.GetLastPoly().GetPolynomialDegree(wrt).Value < divisorDegree)
                    break;
            }
            Node remainder = division.GetLastPoly().Simplify();
            Node answer = division.GetQuotient().Simplify();
            if (!remainder.Equals(RationalNumber.Zero))
                answer = Addition.MakeFromList(new List<Node> { answer, new Fraction(remainder, divisor) });
            rSteps.Add(new ProbStep { new Explanation("The final expression is the quotient plus the remainder over the divisor."), new Explanation("{0}", answer) });
            return rSteps;
        }

        /// <summary>
        /// Synthetic division of the numerator by a linear denominator. The last step is quotient
        /// + remainder/divisor; with remainderOnly it is the remainder alone, which by the
        /// remainder theorem is the dividend's value at the root of the divisor.
        /// </summary>
        public StepHolder synDiv(bool remainderOnly = false)
        {
            StepHolder rSteps = new StepHolder();
            string var = cExprTxt.getVarNoConstants(0);
            if (!cExprTxt.IsFraction || var == "")
                return rSteps;
            Node dividend = SolverParser.MakeNode(cExprTxt.numerator.str);
            Node divisor = SolverParser.MakeNode(cExprTxt.denominator.str);
            Variable wrt = new Variable(var);
            if (!dividend.IsPolynomialIn(wrt) || !divisor.IsPolynomialIn(wrt) || divisor.GetPolynomialDegree(wrt).Value != 1)
                return rSteps;
            SyntheticDivision division = new SyntheticDivision(dividend, divisor, wrt);
            rSteps.Add(new ProbStep { new Explanation("Place the root of the divisor {0} on the left and the coefficients of the dividend on the right.", division.Root), division.GetExplanation() });
            for (int col = 0; col < division.Coffs.Count; col++)
            {
                if (col > 0)
                {
                    division.MultStep(col);
                    rSteps.Add(new ProbStep { new Explanation("Multiply {0} by the root {1} to get {2}, and write it under the next coefficient.", division.NewestAns, division.Root, division.NewestProd), division.GetExplanation() });
                }
                division.AddStep(col);
                rSteps.Add(new ProbStep { new Explanation("Add the numbers in the column and write the sum below the line."), division.GetExplanation() });
            }
            if (remainderOnly)
            {
                rSteps.Add(new ProbStep { new Explanation("The last number in the bottom row is the remainder."), new Explanation("{0}", division.GetRemainder()) });
                return rSteps;
            }
            Node answer = division.GetAnswer();
            // The grid divides by the monic form of the divisor, so a leading coefficient other
            // than 1 still has to divide the result.
            if (division.ChangedDivisor)
                answer = new Fraction(answer, division.RootCoffs[0]).Simplify();
            rSteps.Add(new ProbStep { new Explanation("The bottom row holds the coefficients of the quotient, one degree lower than the dividend, and the last number is the remainder."), new Explanation("{0}", answer) });
            return rSteps;
        }

        /// <summary>
        /// Splits a fraction whose numerator is one parenthesised sum into one fraction per term
        /// and simplifies them, so (4x+2)/2 becomes 2x+1. It acts only when
        /// CompoundExprStr.divideItOut allows it for the divideIt setting.
        /// </summary>
        public StepHolder divideOutExpr()
        {
            StepHolder rSteps = new StepHolder();
            if (!cExprTxt.divideItOut(_divideIt))
                return rSteps;
            string sum = cExprTxt.numerator.getFactor(0).insideParen.str;
            // A front term other than one is multiplied in first, so -2(x+1)/3 splits as
            // (-2x-2)/3.
            if (!cExprTxt.numerator.frontTerm.isOne)
                sum = new PolyOper(cExprTxt.numerator.frontTerm.str + "(" + sum + ")", probInfo).simplify(false).lastOrOriginal(sum);
            string split = new CompoundPolyStr(sum).divideEachTerm(new CompoundExprStr(cExprTxt.denominator.str));
            rSteps.add(split, "Divide each term in the numerator by the denominator #" + cExprTxt.denominator.str + "#.");
            rSteps.merge(new PolyOper(split, probInfo, false, false, false, false, true) { ForceDivideOut = true }.simplify(false));
            return rSteps;
        }

        /// <summary>
        /// Flattens a multi-level fraction one level at a time until it is a simple fraction.
        /// </summary>
        public StepHolder removeMultiFraction()
        {
            StepHolder rSteps = new StepHolder();
            for (int pass = 0; pass < 10 && cExprTxt.isMultiLevel; pass++)
            {
                StepHolder once = removeFractionOnce(cExprTxt);
                if (once.last == "")
                    break;
                rSteps.merge(once);
                cExprTxt = new CompoundExprStr(once.last);
            }
            return rSteps;
        }

        /// <summary>
        /// CompoundFactorStr reads only the text before the first bracket as the front term, so a
        /// single term standing between or after the bracketed factors, as in (x+1)2, belongs to
        /// no factor. Such terms are moved to the front: (x+1)2 becomes 2(x+1).
        /// </summary>
        public StepHolder reorderFactor()
        {
            StepHolder rSteps = new StepHolder();
            string numerator = frontLooseTerms(cExprTxt.numerator);
            string denominator = cExprTxt.IsFraction ? frontLooseTerms(cExprTxt.denominator) : "";
            if (numerator == "" && denominator == "")
                return rSteps;
            string result = numerator == "" ? cExprTxt.numerator.str : numerator;
            if (cExprTxt.IsFraction)
                result += cExprTxt.divSymbol + (denominator == "" ? cExprTxt.denominator.str : "(" + denominator + ")");
            rSteps.add(result, "Reorder the factors so the single terms come first.");
            cExprTxt = new CompoundExprStr(result);
            return rSteps;
        }

        // The part with its loose terms written in front of the factors, or "" when it has none.
        private string frontLooseTerms(CompoundFactorStr part)
        {
            string factors = part.allFactors();
            string loose = factors;
            foreach (FactorStr fact in part.getFactors())
            {
                int at = loose.IndexOf(fact.str);
                if (at >= 0)
                    loose = loose.Remove(at, fact.str.Length);
            }
            loose = loose.Replace("*", "");
            if (loose == "" || loose.IndexOfAny("()[]|@~<>".ToCharArray()) >= 0)
                return "";
            string front = part.str.Substring(0, part.str.Length - factors.Length);
            return front + loose + part.getAllFactors();
        }

        /// <summary>
        /// Moves negative exponents of the front terms across the fraction bar (a^-n^ = 1/a^n^);
        /// the bracketed factors stay on their sides. For example x^-2^(x+1)/y becomes
        /// (x+1)/(x^2^y).
        /// </summary>
        private StepHolder removeNegativeExponent()
        {
            StepHolder rSteps = new StepHolder();
            MonomialStr numFront = cExprTxt.numerator.frontTerm;
            MonomialStr denFront = cExprTxt.denominator.frontTerm;
            if (!numFront.hasNegExp && !(cExprTxt.IsFraction && denFront.hasNegExp))
                return rSteps;
            string fronts = numFront.str + (cExprTxt.IsFraction ? "/" + denFront.str.TrimStart('+') : "");
            StepHolder moved = new SimpleExprOper(fronts, probInfo).removeNegativeExp();
            if (moved.last == "")
                return rSteps;
            ExprStr result = new ExprStr(moved.last);
            string newStr = result.numerator.str + cExprTxt.numerator.allFactors();
            string newDen = (result.IsFraction ? result.denominator.str.TrimStart('+') : "") + (cExprTxt.IsFraction ? cExprTxt.denominator.allFactors() : "");
            if (newDen != "")
                newStr += "/" + newDen;
            rSteps.add(newStr, "Move each factor with a negative exponent to the other side of the fraction bar. A negative exponent follows the rule: #a^-n^=1/a^n^#.");
            cExprTxt = new CompoundExprStr(newStr);
            return rSteps;
        }

        /// <summary>
        /// In a positive fraction, -1 is factored out of the first unit-power numerator factor
        /// whose first term is negative, so (-x+1)/y becomes -(x-1)/y. This is the reverse of
        /// removeNegOneInFront, which works on negative fractions.
        /// </summary>
        private StepHolder pullOutNegOne()
        {
            StepHolder rSteps = new StepHolder();
            if (!cExprTxt.IsFraction || cExprTxt.isNegative || cExprTxt.oper == "*")
                return rSteps;
            string preceding = "";
            foreach (FactorStr fact in cExprTxt.numerator.getFactors())
            {
                if (!fact.isRadicalFactor() && !fact.isSpecialFactor() && !fact.power.isNotOne && fact.insideParen.getExpr(0).isNegative)
                {
                    // Each term changes sign; a term joined by a product or division keeps the
                    // sign of the term it belongs to.
                    string negated = "";
                    foreach (ExprStr term in fact.insideParen.getExprAll())
                        negated += term.oper == "-" ? "+" + term.removeFrontOper() : term.oper == "+" ? "-" + term.removeFrontOper() : term.str;
                    string result = "-" + cExprTxt.numerator.FrontTermNoOneStr.removeFrontOper() + preceding + "(" + negated.TrimStart('+') + ")"
                        + cExprTxt.numerator.getRemainingFactors(fact) + "/" + cExprTxt.denominator.str;
                    rSteps.add(result, "Factor #-1# out of #" + fact.insideParen.str + "#.");
                    cExprTxt = new CompoundExprStr(result);
                    return rSteps;
                }
                preceding += fact.str;
            }
            return rSteps;
        }

        /// <summary>
        /// Removes nested parentheses in one part of the fraction; the caller frames the steps
        /// with the other part.
        /// </summary>
        private StepHolder removeMultiParenOnce(CompoundFactorStr part, bool inNumerator)
        {
            StepHolder rSteps = new StepHolder();
            string text = part.str;
            // A pair of parentheses whose inside is exactly one other bracketed group, as in
            // ((x+1)), is dropped; the inner pair keeps any power written after it.
            for (int open = text.IndexOf("(("); open >= 0; open = text.IndexOf("((", open + 1))
            {
                int close = closingParen(text, open);
                if (close > 0 && closingParen(text, open + 1) == close - 1)
                {
                    text = text.Remove(close, 1).Remove(open, 1);
                    open = -1;
                }
            }
            if (text != part.str)
                rSteps.add(text, "Remove the extra parentheses in the " + (inNumerator ? "numerator." : "denominator."));
            return rSteps;
        }

        // The index of the parenthesis that closes the one at open, or -1.
        private static int closingParen(string text, int open)
        {
            int depth = 0;
            for (int i = open; i < text.Length; i++)
            {
                if (text[i] == '(')
                    depth++;
                else if (text[i] == ')' && --depth == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Cancels one common factor of the numerator and denominator: first a bracketed factor
        /// found on both sides (the smaller power is cancelled), otherwise the common part of the
        /// two front terms. Returns no steps when nothing is left to cancel.
        /// </summary>
        private StepHolder reduceOnce()
        {
            StepHolder rSteps = new StepHolder();
            if (!cExprTxt.IsFraction)
                return rSteps;
            CompoundFactorStr num = cExprTxt.numerator;
            CompoundFactorStr den = cExprTxt.denominator;
            foreach (FactorStr f in num.getFactors())
            {
                foreach (FactorStr g in den.getFactors())
                {
                    if (f.isRadicalFactor() || g.isRadicalFactor() || !f.insideParen.get_isEquivalentTo(g.insideParen)
                        || !f.power.checkNumeric() || !g.power.checkNumeric())
                        continue;
                    double difference = new ExprStr(f.power.insideParen.str).toDecimal() - new ExprStr(g.power.insideParen.str).toDecimal();
                    string numLeft = difference > 0 ? powerText(f, difference) : "";
                    string denLeft = difference < 0 ? powerText(g, -difference) : "";
                    string newNum = num.FrontTermNoOneStr.str + num.getPrecedingFactors(f) + numLeft + num.getRemainingFactors(f);
                    string newDen = den.FrontTermNoOneStr.str.TrimStart('+') + den.getPrecedingFactors(g) + denLeft + den.getRemainingFactors(g);
                    if (newNum == "+" || newNum == "-")
                        newNum += "1";
                    string result = new MonomialStr(newDen).isOne || newDen == "" ? newNum : newNum + "/" + newDen;
                    rSteps.add(result, "Cancel the common factor #(" + f.insideParen.str + ")# in the numerator and denominator.");
                    return rSteps;
                }
            }
            if (num.frontTerm.isOne || den.frontTerm.isOne)
                return rSteps;
            StepHolder fronts = new SimpleExprOper(num.frontTerm.str + "/" + den.frontTerm.str.TrimStart('+'), probInfo).reduce();
            if (fronts.last == "")
                return rSteps;
            ExprStr reduced = new ExprStr(fronts.last);
            string denRest = (reduced.IsFraction ? reduced.denominator.str.TrimStart('+') : "") + den.allFactors();
            string text = reduced.numerator.str + num.allFactors() + (denRest == "" ? "" : "/" + denRest);
            if (new CompoundExprStr(text).replaceFrontPlus() == cExprTxt.replaceFrontPlus())
                return rSteps;
            rSteps.add(text, "Cancel the common factor of #" + num.frontTerm.str + "# and #" + den.frontTerm.str + "#.");
            return rSteps;
        }

        private static string powerText(FactorStr fact, double power)
        {
            return "(" + fact.insideParen.str + ")" + (power == 1 ? "" : "^" + power + "^");
        }

        /// <summary>
        /// Removes parentheses around the first single-term numerator factor with no radical,
        /// absolute value, power, percent, factorial, mixed number or scientific form, multiplying
        /// the term into the front term: 2(3)x/y becomes 6x/y.
        /// </summary>
        private StepHolder removeParenMakeFrontNumerator()
        {
            StepHolder rSteps = new StepHolder();
            CompoundFactorStr numerator = cExprTxt.numerator;
            // Loose terms between the factors are left for reorderFactor, since they belong to no
            // factor and would be lost here.
            if (cExprTxt.oper == "*" || frontLooseTerms(numerator) != "")
                return rSteps;
            foreach (FactorStr fact in numerator.getFactors())
            {
                if (fact.insideParen.numberOfTerms == 1 && !fact.isRadicalFactor() && !fact.isAbsFactor() && !fact.isSpecialFactor()
                    && !fact.power.isNotOne && !fact.hasPercent && !fact.hasFactorial && !fact.hasMixedNumber() && !fact.isScientific()
                    && !fact.insideParen.getExpr(0).IsFraction)
                {
                    string front = new PolyOper(numerator.frontTerm.str + "*(" + fact.insideParen.str + ")", probInfo).simplify(false)
                        .lastOrOriginal(numerator.frontTerm.str + "*(" + fact.insideParen.str + ")");
                    string result = new ExprStr(front).addplus() + numerator.getPrecedingFactors(fact) + numerator.getRemainingFactors(fact)
                        + "/" + cExprTxt.denominator.str;
                    rSteps.add(result, "Remove the parentheses around #" + fact.insideParen.str + "# in the numerator and move the single term to the front of the expression.");
                    return rSteps;
                }
            }
            return rSteps;
        }

        /// <summary>
        /// Expands the exponents of the numerator's factors, then the denominator's.
        /// </summary>
        public StepHolder expandExp()
        {
            return expandExpParts(false);
        }

        /// <summary>
        /// As expandExp, with only the simple expansions.
        /// </summary>
        public StepHolder simpleExpandExp()
        {
            return expandExpParts(true);
        }

        private StepHolder expandExpParts(bool simpleOnly)
        {
            StepHolder rSteps = new StepHolder();
            CompoundFactorOper numOper = new CompoundFactorOper(cExprTxt.numerator.str, probInfo, cExprTxt.IsFraction);
            if (cExprTxt.IsFraction)
                rSteps.endPoly = "/" + cExprTxt.denominator.str;
            StepHolder num = simpleOnly ? numOper.simpleExpandExp(false) : numOper.expandExp(false);
            rSteps.merge(num);
            if (cExprTxt.IsFraction)
            {
                CompoundFactorOper denOper = new CompoundFactorOper(cExprTxt.denominator.str, probInfo, true);
                rSteps.startPoly = num.lastOrOriginal(cExprTxt.numerator.str) + "/";
                rSteps.endPoly = "";
                rSteps.merge(simpleOnly ? denOper.simpleExpandExp(false) : denOper.expandExp(false));
                rSteps.startPoly = "";
            }
            if (rSteps.last != "")
                cExprTxt = new CompoundExprStr(rSteps.last);
            return rSteps;
        }

        /// <summary>
        /// Raises the whole expression to pow by raising the numerator and the denominator to it.
        /// forceIt is the SimpleExprOper setting and has no effect on a compound expression.
        /// </summary>
        public StepHolder expandExpToExpr(PowStr pow, bool forceIt)
        {
            StepHolder rSteps = new StepHolder();
            if (cExprTxt.IsFraction)
                rSteps.endPoly = "/(" + cExprTxt.denominator.str + ")^" + pow.str + "^";
            StepHolder num = new CompoundFactorOper(cExprTxt.numerator.str, probInfo, cExprTxt.IsFraction).expandExpToFactor(pow);
            rSteps.merge(num);
            if (cExprTxt.IsFraction)
            {
                rSteps.startPoly = num.lastOrOriginal("(" + cExprTxt.numerator.str + ")^" + pow.str + "^") + "/";
                rSteps.endPoly = "";
                rSteps.merge(new CompoundFactorOper(cExprTxt.denominator.str, probInfo, true).expandExpToFactor(pow));
                rSteps.startPoly = "";
            }
            return rSteps;
        }
    }
}
