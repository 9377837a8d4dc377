/*
 * Multiplies two expressions that contain radicals and records the work as steps in a StepHolder.
 * multiplyRootExpr splits each numerator into its non-radical coefficient text and its radical
 * factors, places the coefficients in startPoly or endPoly as context around the steps, and sends
 * the "*"-joined radicals to multiplyinsideRadicals. That method groups radicands by index 2 to 9,
 * puts each group under one radical, simplifies it through RadicalExprOper and adds the steps. If
 * no step results and both expressions use the same variables, the radicals are instead rewritten
 * as fractional exponents.
 */
using System;
using Solver.Core;

namespace Solver
{
    internal class CompoundRadicalPolyOper : ExprOperBase
    {
        /// <summary>
        /// radicalString is shared by both expressions, so the radicals of expr1 and expr2 end up
        /// in one "*"-separated chain for multiplyinsideRadicals.
        /// </summary>
        public StepHolder multiplyRootExpr(CompoundExprStr expr1, CompoundExprStr expr2)
        {
            var resultProbInfo = new StepHolder();
            var subExpr1 = "";
            var subExpr2 = "";
            var radicalString = "";

            // The coefficient text starts from the front term, and non-radical factors are
            // appended with no "*" between them, while radical factors are moved into
            // radicalString.
            subExpr1 = expr1.numerator.frontTerm.str;
            foreach (FactorStr currFactor in expr1.numerator.getFactors())
            {
                if (currFactor.isRadicalFactor())
                {
                    if (radicalString == "")
                        radicalString += currFactor.str;
                    else
                        radicalString = radicalString + "*" + currFactor.str;
                }
                else
                {
                    subExpr1 += currFactor.str;
                }
            }
            // A fraction keeps its denominator as "/denominator" after the coefficient text, so
            // the parsed coefficient stays a fraction.
            if (expr1.IsFraction)
            {
                subExpr1 = subExpr1 + "/" + expr1.denominator.str;
            }

            subExpr2 = expr2.numerator.frontTerm.str;
            foreach (FactorStr currFactor in expr2.numerator.getFactors())
            {
                if (currFactor.isRadicalFactor())
                {
                    if (radicalString == "")
                        radicalString += currFactor.str;
                    else
                        radicalString = radicalString + "*" + currFactor.str;
                }
                else
                {
                    subExpr2 += currFactor.str;
                }
            }
            if (expr2.IsFraction)
            {
                subExpr2 = subExpr2 + "/" + expr2.denominator.str;
            }
            // A lone minus sign left after removing the radicals becomes "-1" so it parses and
            // multiplies as a coefficient.
            if (subExpr1 == "-")
                subExpr1 = "-1";
            if (subExpr2 == "-")
                subExpr2 = "-1";
            var compoundStr = new CompoundExprStr(subExpr1);
            var compoundStr2 = new CompoundExprStr(subExpr2);
            // If both coefficients are simple, each one that is not 1 goes ahead of the radicals
            // in startPoly with a trailing "*", and a leading "*" operator is removed so it is not
            // doubled. Otherwise they trail the radicals in endPoly, each with a leading "*".
            if (!compoundStr.IsCompound && !compoundStr2.IsCompound)
            {
                if (!compoundStr.isOne())
                {
                    if (compoundStr.oper != "*")
                        resultProbInfo.startPoly = resultProbInfo.startPoly + compoundStr.str + "*";
                    else
                        resultProbInfo.startPoly = resultProbInfo.startPoly + compoundStr.removeFrontOper() + "*";
                }
                if (!compoundStr2.isOne())
                {
                    if (compoundStr2.oper != "*")
                        resultProbInfo.startPoly = resultProbInfo.startPoly + compoundStr2.str + "*";
                    else
                        resultProbInfo.startPoly = resultProbInfo.startPoly + compoundStr2.removeFrontOper() + "*";
                }
            }
            else
            {
                if (!compoundStr.isOne())
                {
                    if (compoundStr.oper != "*")
                        resultProbInfo.endPoly = resultProbInfo.endPoly + "*" + compoundStr.str;
                    else
                        resultProbInfo.endPoly += compoundStr.str;
                }
                if (!compoundStr2.isOne())
                {
                    if (compoundStr2.oper != "*")
                        resultProbInfo.endPoly = resultProbInfo.endPoly + "*" + compoundStr2.str;
                    else
                        resultProbInfo.endPoly += compoundStr2.str;
                }
            }
            resultProbInfo.startPoly = resultProbInfo.startPoly.Replace("-*", "-1*").Replace("*/", "/");
            resultProbInfo.endPoly = resultProbInfo.endPoly.Replace("*/", "*1/");
            resultProbInfo.merge(multiplyinsideRadicals(radicalString));
            // This fallback runs only when the radical multiplication added no step, both
            // expressions have the same variable count, and every variable of expr1 appears in
            // expr2.
            if (resultProbInfo.last == "")
            {
                var hasUnsharedVariable = false;
                if (expr1.variableCount == expr2.variableCount)
                {
                    foreach (string variable in expr1.varList())
                    {
                        if (!expr2.hasVariable(variable))
                            hasUnsharedVariable = true;
                    }
                    if (!hasUnsharedVariable)
                    {
                        var newValue = "";
                        var compoundPolyStr = new CompoundPolyStr(radicalString);
                        // Each radical becomes "(radicand)^(1/index)^", with '^' marking both ends
                        // of the exponent. The pieces are joined with "*" and the leading "*" is
                        // trimmed.
                        if (compoundPolyStr.numberOfTerms > 1)
                        {
                            foreach (var currCompoundStr in compoundPolyStr.getExprAll())
                            {
                                var radicalTermStr = new RadicalTermStr(currCompoundStr.str);
                                newValue = newValue + "*(" + radicalTermStr.insideRadicalParen + ")^(1/" + radicalTermStr.index + ")^";
                            }
                            newValue = newValue.TrimStart(new[] { '*' });
                            resultProbInfo.add(newValue,
                                "Convert the radicals to fractional exponents so they can be multiplied and simplified.");
                        }
                    }
                }
            }
            return resultProbInfo;
        }

        /// <summary>
        /// Expects radicals joined by "*". With fewer than two terms, nothing is grouped and an
        /// empty StepHolder is returned.
        /// </summary>
        public StepHolder multiplyinsideRadicals(string rootMult)
        {
            var resultProbInfo = new StepHolder();
            var radicalExprStr = new RadicalExprStr("");
            var newPolyString = new CompoundPolyStr(rootMult);
            // Both arrays are indexed directly by the radical index, and only slots 2 to 9 are set
            // and read.
            var radicandsByIndex = new string[10];
            var compoundPolyStr = new CompoundPolyStr("");
            for (var i = 2; i <= 9; i++)
            {
                radicandsByIndex[i] = "";
            }
            var countByIndex = new int[10];
            if (newPolyString.numberOfTerms > 1)
            {
                foreach (var currCompoundStr in newPolyString.getExprAll())
                {
                    radicalExprStr = new RadicalExprStr(currCompoundStr.str);
                    countByIndex[Convert.ToInt32(radicalExprStr.index)]++;
                    // The first radicand of an index is kept as written, and later ones are
                    // appended in parentheses, so the combined radicand is a juxtaposed product.
                    if (radicandsByIndex[Convert.ToInt32(radicalExprStr.index)] == "")
                        radicandsByIndex[Convert.ToInt32(radicalExprStr.index)] = radicalExprStr.insideRadicalStr;
                    else
                        radicandsByIndex[Convert.ToInt32(radicalExprStr.index)] = radicandsByIndex[Convert.ToInt32(radicalExprStr.index)] + "(" + radicalExprStr.insideRadical().str + ")";
                }
                var startPoly = "";
                var endPoly = "";
                var simplified = new StepHolder();
                // Indexes are handled in ascending order. startPoly collects the results of
                // indexes already handled, so each step is shown with them to its left.
                for (var j = 2; j <= 9; j++)
                {
                    if (radicandsByIndex[j] != "")
                    {
                        // Radicals use the text form "~;index;(radicand)~".
                        var radicalText = "~;" + j + ";(" + radicandsByIndex[j] + ")~";
                        simplified = new RadicalExprOper(radicalText, probInfo, false, false, false).simplify();
                        simplified.CreateMoreSteps("Multiply out the expressions under the radical.");
                        // Steps are recorded only when two or more radicals of this index were
                        // multiplied. A single radical only adds its simplified text to startPoly.
                        if (countByIndex[j] > 1)
                        {
                            // endPoly is rebuilt from the higher indexes that have radicands,
                            // which are still unprocessed and sit to the right.
                            endPoly = "";
                            var pastCurrentIndex = false;
                            for (var k = 2; k <= 9; k++)
                            {
                                if (radicandsByIndex[k] != "")
                                {
                                    if (pastCurrentIndex)
                                        endPoly = endPoly + "~;" + k + ";(" + radicandsByIndex[k] + ")~";
                                    if (k == j)
                                        pastCurrentIndex = true;
                                }
                            }
                            resultProbInfo.startPoly = startPoly;
                            resultProbInfo.endPoly = endPoly;
                            // radicalExprStr still holds the last term parsed in the grouping
                            // loop. If its parenthesised radicand equals the simplified result,
                            // one "squared equals" step replaces the full simplification.
                            if (radicalExprStr.insideRadicalParen == simplified.last)
                            {
                                resultProbInfo.add(simplified.last, "#" + radicalExprStr.removeFrontOper() + "# squared equals #" + simplified.last + "#.");
                            }
                            else
                            {
                                resultProbInfo.add(radicalText, "Multiply the expressions under the radical.");
                                resultProbInfo.merge(simplified);
                            }
                        }
                        // If simplification gave no result, the unsimplified radical text is used
                        // as context.
                        if (simplified.last == "")
                            startPoly += radicalText;
                        else
                            startPoly += simplified.last;
                    }
                }
            }
            return resultProbInfo;
        }
    }
}
