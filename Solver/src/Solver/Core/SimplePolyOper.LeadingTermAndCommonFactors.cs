/*
 * Produces explained step lists about the polynomial held in cPolyTxt: a primality verdict from
 * the discriminant, the list of all common factors, the degree, leading term and leading
 * coefficient, a check against polynomial rules, term cleanup, completing the square and building
 * a perfect square trinomial. Most methods return a StepHolder whose last entry carries the
 * answer, and sibling methods and callers read that last entry back as text. leadingTerm,
 * leadingCoefficient, degreeLeadingTermAndLeadingCoefficient and clean replace cPolyTxt with the
 * simplified form, so any later call on the same instance sees that form. The quadratic methods
 * take the coefficients from the first three equations of ABCQuadratic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Solver2.Explanations;

namespace Solver.Core
{
    internal partial class SimplePolyOper : IOperations
    {
        public StepHolder determineIfPrime()
        {
            var sHolder = new StepHolder();
            var subHolder = new StepHolder();
            // The polynomial is turned into the equation "poly=0" in its first non-constant
            // variable so QuadraticEquationOper can compute the discriminant b^2-4ac.
            subHolder.merge(new Equations.QuadraticEquationOper(cPolyTxt.str + "=0", probInfo, new Equations.EquationStr(cPolyTxt.str + "=0").getVarNoConstants(0), cPolyTxt.str + "=0").Discriminant());
            subHolder.CreateMoreSteps("Find the discriminant for #" + cPolyTxt.str + "=0#. In this case, #b^2^-4ac=" + subHolder.last + "#.");
            sHolder.merge(subHolder);

            var subHolder2 = new StepHolder();
            // The discriminant is taken as the right side of the last step, parsed as an equation,
            // before the perfect-square test.
            subHolder2.merge(new BasicMath.NumberOper(new Equations.EquationStr(sHolder.last).RightSide.str).DetermineIfPerfectSquare());
            subHolder2.CreateMoreSteps("Determine if the discriminant #" + subHolder.last + "# is a perfect square number.");
            sHolder.merge(subHolder2);

            // The verdict comes from matching this phrase in the test's text; "is not a perfect
            // square number" does not contain it. For x^2+5x+6 the discriminant is 25-24=1, a
            // perfect square, so the answer is Not prime.
            if (subHolder2.last.Contains("is a perfect square number"))
            {
                sHolder.add("Not prime", "The polynomial #" + cPolyTxt.str + "# is not prime because the discriminant is a perfect square number.");
            }
            else
            {
                sHolder.add("Prime", "The polynomial #" + cPolyTxt.str + "# is prime because the discriminant is not a perfect square number.");
            }
            return sHolder;
        }
        /// <summary>
        /// Lists the powers of a variable from the given power down to 1: x with power 3 gives
        /// "x^3^,x^2^,x^1^", and power 1 gives just "x". The power text must parse as a 16-bit
        /// integer, and a power of 0 or below gives an empty string.
        /// </summary>
        public string findVarFactor(string var, PowStr power)
        {
            string newExpr = "";
            if (power.replaceFrontPlus() == "1")
            {
                newExpr = var;
            }
            else
            {
                for (int i = Convert.ToInt16(power.str); i > 0; i--)
                {
                    newExpr += var + "^" + i + "^,";
                }
            }
            newExpr = newExpr.TrimEnd(',');
            return newExpr;
        }
        /// <summary>
        /// Lists every common factor of the terms: the GCF is split into its number, that number's
        /// prime factors and each variable's powers, every subset of these pieces is multiplied
        /// out, and only products no larger than the GCF in number and in each power are kept.
        /// </summary>
        public StepHolder findCommonFactors()
        {
            StepHolder sHolder = new StepHolder();

            StepHolder subHolder = new StepHolder();
            subHolder.merge(this.simplify());
            subHolder.CreateMoreSteps("Simplify #" + cPolyTxt.str + "#.");
            sHolder.merge(subHolder);

            StepHolder subHolder2 = new StepHolder();
            subHolder2.merge(this.getGCF());
            string strM = "";
            // Terms are listed for the GCF explanation, each wrapped in # and joined by commas.
            foreach (ExprStr ex in cPolyTxt.getExprAll())
            {
                strM = strM + "#" + ex + "#" + ",";
            }
            strM = strM.TrimEnd(',');
            subHolder2.CreateMoreSteps(new Solver2.Explanations.Explanation("Find the GCF (greatest common factor) for {0}.", strM));
            sHolder.merge(subHolder2);

            string cStr = "";
            // An empty last GCF step leads to the answer 1.
            if (subHolder2.last != "")
            {
                // var and cpoly both start as the GCF text; var stays whole and is added as a
                // factor itself, while cpoly loses its leading number below.
                string var = new ExprStr(sHolder.last).replaceFrontPlus();
                string cpoly = new ExprStr(sHolder.last).replaceFrontPlus();

                // nv is the numeric part of the GCF's numerator; when it is 1 no number factors
                // are added.
                string nv = new ExprStr(cpoly).numerator.valu.replaceFrontPlus();
                if (nv != "1")
                {
                    Solver.BasicMath.NumberOper nOper = new BasicMath.NumberOper(Convert.ToString(nv));

                    string primeFactorization = nOper.PrimeFactorization().last;
                    if (!primeFactorization.Contains("is a prime number") && !primeFactorization.Contains("Not prime"))
                    {
                        // A composite number contributes itself and each prime factor, so nv 6
                        // with a last step of 2*3 gives "6,2,3"; a prime contributes only itself.
                        cStr = nv + "," + primeFactorization.Replace("*", ",");
                    }
                    else
                    {
                        cStr = nv + ",";
                    }

                    // Strips the number only from the front: for nv 12, "12x^12^" becomes "?x^?^",
                    // the leading ? is trimmed and the other restored, giving "x^12^".
                    cpoly = cpoly.Replace(nv, "?").TrimStart('?').Replace("?", nv);
                }

                // Each variable adds its descending powers, so x^2^ adds x^2^ and x^1^.
                foreach (string vv in new ExprStr(cpoly).numerator.varList())
                {
                    cStr = cStr + "," + this.findVarFactor(vv, new ExprStr(cpoly).numerator.getPower(vv)) + ",";
                }
                cStr = cStr.Replace(",,", ",").TrimEnd(',').TrimStart(',');
                // 1 and the whole GCF are always candidates; GCF 6x^2^ with factors 2*3 gives
                // "1,6,2,3,x^2^,x^1^,6x^2^".
                cStr = "1," + cStr + "," + var;
                cStr = cStr.Replace("^+", "^");
                var ary = cStr.Split(',');

                Dictionary<string, string> dd = new Dictionary<string, string>();
                string gStr = "";
                for (int i = 0; i < ary.Length; i++)
                {
                    // Each piece is replaced by a short token 0a, 1a, ... so the power set works
                    // on plain names, and dd maps tokens back; repeated pieces still get separate
                    // tokens.
                    dd.Add(Convert.ToString(i) + "a", ary[i]);
                    gStr = gStr + Convert.ToString(i) + "a,";
                }

                gStr = "A=(" + gStr.TrimEnd(',') + ")";
                NumberSetOper nPart = new NumberSetOper(gStr, this.probInfo);
                string powStr = nPart.power_set().last;
                // Subset boundaries in the power set text become ? and its other markers are
                // removed before the tokens are put back.
                powStr = powStr.Replace("Power Set=", "").Replace("<z>,<Z>", "?").Replace("<z>,+<Z>", "?").Replace("<Z>", "").Replace("SET,", "").Replace("<z>", "").Replace("++", "+");

                // The lookbehind stops a token such as 12a from being read starting at its 2.
                powStr = Regex.Replace(powStr, "(?<![0-9])[0-9]+a", m => dd.ContainsKey(m.Value) ? dd[m.Value] : m.Value);
                // Pieces inside a subset are joined by *, then the ? marks become commas, so each
                // subset is one product such as 6*x^2^.
                powStr = powStr.TrimEnd('+').TrimEnd(',').Replace(",+", "*").Replace(",", "*").Replace("?", ",").Replace(" ", "").TrimEnd(',');

                var outArray = powStr.Split(',');
                powStr = "";
                for (int i = 0; i < outArray.Length; i++)
                {
                    // Each product is simplified on its own, keeping the raw text if nothing
                    // changed; duplicates are then removed, so 2*3 and 6 collapse into one 6.
                    powStr = powStr + new PolyOper(outArray[i], this.probInfo).simplify(false).lastOrOriginal(outArray[i]) + ",";
                }
                powStr = powStr.TrimEnd(',').Replace("^+", "^");
                powStr = new NumberSetOper(powStr, this.probInfo).DeleteDuplicates().lastOrOriginal(powStr).Replace("<Z>SET,", "").Replace("<z>", "");


                string[] vA = powStr.Split(',');
                powStr = "";
                for (int i = 0; i < vA.Length; i++)
                {
                    // A product is kept only if its number is at most nv and no variable's power
                    // exceeds that variable's power in the GCF: with GCF 6x^2^, 12x from 6*2*x and
                    // x^3^ from x^2^*x^1^ are dropped.
                    if (Convert.ToDouble(new ExprStr(vA[i]).numerator.valu.str) <= Convert.ToDouble(nv))
                    {
                        bool passed = true;
                        foreach (string polyVar in new ExprStr(cpoly).numerator.varList())
                        {
                            foreach (string factorVar in new ExprStr(vA[i]).numerator.varList())
                            {
                                if (factorVar == polyVar && Convert.ToDouble(new ExprStr(vA[i]).numerator.getPower(factorVar).str) > Convert.ToDouble(new ExprStr(cpoly).numerator.getPower(polyVar).str))
                                {
                                    passed = false;
                                }
                            }
                        }
                        if (passed)
                        {
                            powStr = powStr + vA[i] + ",";
                        }
                    }
                }
                powStr = powStr.TrimEnd(',');

                // The surviving factors are sorted by their number of variables for the answer
                // step.
                var powStrSorted = new NumberSetOper(powStr, this.probInfo).sortListByNumberOfVar();
                sHolder.add(powStrSorted, "Find the list of all common factors for #" + cPolyTxt.str + "# by finding the GCF (greatest common factor) for #" + cPolyTxt.str + "# and breaking it down to the list of common factors #" + cStr + "#. Then find all the possible combinations of these common factors, which are also common factors.");
            }
            else
            {
                cStr = "1";
                sHolder.add(cStr, "Since there are no common prime factors, the only common factor for #" + cPolyTxt.str + "# is #" + cStr + "#.");
            }

            return sHolder;
        }
        public StepHolder leadingTerm()
        {
            StepHolder sHolder = new StepHolder();

            StepHolder subHolder = new StepHolder();
            // Simplifies with ForceArrange set and replaces cPolyTxt with the result, so the field
            // holds the rearranged polynomial after this call.
            var poly = new PolyOper(cPolyTxt.str, probInfo) { ForceArrange = true };
            subHolder.merge(poly.simplify(false));
            cPolyTxt = new PolyStr(subHolder.lastOrOriginal(cPolyTxt.str));
            subHolder.CreateMoreSteps("Simplify the polynomial then reorder it left to right starting with the highest degree term.");
            sHolder.merge(subHolder);

            string hDegree = new PolyOper(cPolyTxt.str, probInfo).findDegree().last;

            // Only the first two terms are examined: if the first term's degree equals the
            // polynomial's, it is the leading term, otherwise the second is taken without checking
            // its degree. For 5x^2-x+3 both degrees are 2, so 5x^2 is chosen.
            if (new PolyOper(cPolyTxt.getExpr(0).str, probInfo).findDegree().last == hDegree)
            {
                sHolder.add(cPolyTxt.getExpr(0).str, "A polynomial consists of terms, which are also known as monomials. The leading term in a polynomial is the highest degree term. In this case, the leading term in #" + subHolder.lastOrOriginal(cPolyTxt.str) + "# is the first term, which is #" + cPolyTxt.getExpr(0).str + "#.");
            }
            else
            {
                sHolder.add(cPolyTxt.getExpr(1).str, "A polynomial consists of terms, which are also known as monomials. The leading term in a polynomial is the highest degree term. In this case, the leading term in #" + subHolder.lastOrOriginal(cPolyTxt.str) + "# is the second term, which is #" + cPolyTxt.getExpr(1).str + "#.");
            }
            return sHolder;
        }
        /// <summary>
        /// Repeats leadingTerm's simplify and term choice, then reports that term's coefficient;
        /// IntegralOper reads it from last to test for a negative sign.
        /// </summary>
        public StepHolder leadingCoefficient()
        {
            StepHolder sHolder = new StepHolder();

            string solStr = "";
            string hDegree = "";

            StepHolder subHolder = new StepHolder();
            subHolder.merge(new PolyOper(cPolyTxt.str, probInfo) { ForceArrange = true }.simplify(false));
            cPolyTxt = new PolyStr(subHolder.lastOrOriginal(cPolyTxt.str));
            subHolder.CreateMoreSteps("Simplify the polynomial then reorder it left to right starting with the highest degree term.");
            sHolder.merge(subHolder);

            hDegree = new PolyOper(cPolyTxt.str, probInfo).findDegree().last;

            if (new PolyOper(cPolyTxt.getExpr(0).str, probInfo).findDegree().last == hDegree)
            {
                sHolder.add(cPolyTxt.getExpr(0).str, "A polynomial consists of terms, which are also known as monomials. The leading term in a polynomial is the highest degree term. In this case, the leading term in #" + subHolder.lastOrOriginal(cPolyTxt.str) + "# is the first term, which is #" + cPolyTxt.getExpr(0).str + "#.");
                solStr = cPolyTxt.getExpr(0).coefficient;
                sHolder.add(solStr, "The leading coefficient in a polynomial is the coefficient of the leading term. In this case, the leading term is #" + cPolyTxt.getExpr(0).str + "# and the leading coefficient is #" + solStr + "#.");
            }
            else
            {
                sHolder.add(cPolyTxt.getExpr(1).str, "A polynomial consists of terms, which are also known as monomials. The leading term in a polynomial is the highest degree term. In this case, the leading term in #" + subHolder.lastOrOriginal(cPolyTxt.str) + "# is the second term, which is #" + cPolyTxt.getExpr(1).str + "#.");
                solStr = cPolyTxt.getExpr(1).coefficient;
                sHolder.add(solStr, "The leading coefficient in a polynomial is the coefficient of the leading term. In this case, the leading term is #" + cPolyTxt.getExpr(1).str + "# and the leading coefficient is #" + solStr + "#.");
            }

            return sHolder;
        }
        public StepHolder degreeLeadingTermAndLeadingCoefficient()
        {
            StepHolder sHolder = new StepHolder();

            var subHolder = new StepHolder();
            // The simplify steps are merged and then cPolyTxt is replaced, so findDegree works on
            // the simplified polynomial in its first non-constant variable.
            subHolder.merge(new PolyOper(cPolyTxt.str, probInfo) { ForceArrange = true }.simplify(false));
            sHolder.merge(subHolder);

            cPolyTxt = new PolyStr(subHolder.lastOrOriginal(cPolyTxt.str));
            var subHolder2 = new StepHolder();
            subHolder2.merge(new PolyOper(cPolyTxt.str, probInfo).findDegree(cPolyTxt.getVarNoConstants(0)));
            subHolder2.CreateMoreSteps("The degree of a polynomial is the highest degree of its terms. In this case, the degree is #" + subHolder2.last + "#.");
            sHolder.merge(subHolder2);

            var subHolder3 = new StepHolder();
            // leadingTerm and leadingCoefficient each simplify cPolyTxt again and add their own
            // steps.
            subHolder3.merge(this.leadingTerm());
            subHolder3.CreateMoreSteps("The leading term of a polynomial is the term with the highest degree. In this case, the leading term is #" + subHolder3.last + "#.");
            sHolder.merge(subHolder3);

            var subHolder4 = new StepHolder();
            subHolder4.merge(this.leadingCoefficient());
            subHolder4.CreateMoreSteps("The leading coefficient of a polynomial is the coefficient of the leading term. In this case, the leading coefficient is #" + subHolder4.last + "#.");
            sHolder.merge(subHolder4);

            // The closing step restates the three last values in one sentence and then one line
            // each.
            sHolder.Add(new ProbStep
            {
                new Explanation("The polynomial degree is {0}, the leading term is {1}, and the leading coefficient is {2}.",
                    subHolder2.last, subHolder3.last, subHolder4.last),

                new Explanation("Polynomial Degree: {0}", subHolder2.last),
                new Explanation("Leading Term: {0}", subHolder3.last),
                new Explanation("Leading Coefficient: {0}", subHolder4.last)
            });

            return sHolder;
        }
        public StepHolder determineIfPolynomial()
        {
            StepHolder sHolder = new StepHolder();
            // Rules are tested in a fixed order and only the first one broken is reported: a
            // variable in a denominator, then negative or fractional exponents, then a variable
            // under a radical, then hasSpecial.
            if (cPolyTxt.hasVarInDenom())
            {
                sHolder.add("Breaks rule 2", "Determine if the expression breaks any of the rules.");
            }
            else if (cPolyTxt.hasNegExp || cPolyTxt.hasFracExp())
            {
                sHolder.add("Breaks rule 1", "Determine if the expression breaks any of the rules.");
            }
            else if (cPolyTxt.hasVarInRadical())
            {
                sHolder.add("Breaks rule 3", "Determine if the expression breaks any of the rules.");
            }
            else if (cPolyTxt.hasSpecial)
            {
                sHolder.add("Breaks rule 4", "Determine if the expression breaks any of the rules.");
            }
            else
            {
                sHolder.add("Does not break any of the rules", "Determine if the expression breaks any of the rules.");
            }

            // The verdict reads isPolynomial on its own and does not depend on which rule was
            // reported.
            if (cPolyTxt.isPolynomial)
            {
                sHolder.add("Polynomial", "Determine if the expression is a polynomial.");
            }
            else
            {
                sHolder.add("Not a polynomial", "Determine if the expression is a polynomial.");
            }

            return sHolder;
        }
        public StepHolder clean()
        {
            StepHolder sHolder = new StepHolder();

            // multiplyTerms runs before combineLikeTerms; cPolyTxt then takes the last step, or
            // stays unchanged if neither produced one.
            sHolder.merge(this.multiplyTerms());

            sHolder.merge(this.combineLikeTerms());

            cPolyTxt = new PolyStr(sHolder.lastOrOriginal(cPolyTxt.str));

            return sHolder;
        }


        public StepHolder CompleteTheSquareNewForPloy()
        {
            StepHolder sHolder = new StepHolder();

            var pOper = new PolyOper(cPolyTxt.str, probInfo);
            // a, b and c come from the first, second and third ABCQuadratic equations, read from
            // cPolyTxt before the simplify steps are added.
            String abcQuad = new PolyFunctionEquationOper(cPolyTxt.str, probInfo).ABCQuadratic().last;
            EquationSystemStr eSys = new EquationSystemStr(abcQuad);

            string var = cPolyTxt.getVarNoConstants(0);

            string aStr = eSys.get_equation(0).RightSide.str;
            string bStr = eSys.get_equation(1).RightSide.str;
            string cStr = eSys.get_equation(2).RightSide.str;

            pOper.ForceArrange = true;
            sHolder.merge(pOper.simplify(false));

            sHolder.add(abcQuad, "Use the form #ax^+2^+bx+c#, to find the values of #a# , #b#, and #c#.");
            sHolder.add("a(x+d)^+2^+e", "Consider the vertex form of a parabola.");

            // startPoly is set to d= only while the d steps are merged and cleared right after,
            // then d is read as the right side of the last step; e is handled the same way.
            sHolder.startPoly = "d=";
            StepHolder subHolder = new StepHolder();
            // For a=1, b=6, c=5 this gives d=6/2(1)=3 and e=5-36/4=-4.
            subHolder.merge(new PolyOper(bStr + "/2(" + aStr + ")", probInfo).simplify(false), "Find the value of #d# using the formula #d=b/2a#.");
            sHolder.merge(subHolder);
            sHolder.startPoly = "";
            string dStr = new Solver.Equations.EquationStr(sHolder.last).RightSide.str;

            sHolder.startPoly = "e=";
            StepHolder subHolder2 = new StepHolder();
            subHolder2.merge(new PolyOper(cStr + "-((" + bStr + ")^+2^)/(4(" + aStr + "))", probInfo).simplify(false), "Find the value of #e# using the formula #e=c-b^+2^/4a#.");
            sHolder.merge(subHolder2);
            sHolder.startPoly = "";
            string eStr = new Solver.Equations.EquationStr(sHolder.last).RightSide.str;

            // With b and c both zero the polynomial is already a times the squared variable and is
            // shown unchanged.
            if (new ExprStr(bStr).isZero() && new ExprStr(cStr).isZero())
            {
                sHolder.add(cPolyTxt.str, "Substitute the values of #a#, #d#, and #e# into the vertex form #a(x+d)^+2^+e#.");
            }
            else if (new ExprStr(aStr).isOne())
            {
                // dStr and eStr are appended with no operator, so the sign comes from their own
                // text. An a of 1 is left out, -1 becomes a bare minus, and a fraction is joined
                // with * to keep it apart from the bracket.
                sHolder.add("(" + var + dStr + ")^+2^" + eStr, "Substitute the values of #a#, #d#, and #e# into the vertex form #a(x+d)^+2^+e#.");
            }
            else if (new ExprStr(aStr).isNegOne())
            {
                sHolder.add("-(" + var + dStr + ")^+2^" + eStr, "Substitute the values of #a#, #d#, and #e# into the vertex form #a(x+d)^+2^+e#.");
            }
            else if (new ExprStr(aStr).IsFraction)
            {
                sHolder.add(aStr + "*(" + var + dStr + ")^+2^" + eStr, "Substitute the values of #a#, #d#, and #e# into the vertex form #a(x+d)^+2^+e#.");
            }
            else
            {
                sHolder.add(aStr + "(" + var + dStr + ")^+2^" + eStr, "Substitute the values of #a#, #d#, and #e# into the vertex form #a(x+d)^+2^+e#.");
            }
            return sHolder;
        }
        public StepHolder findPerfectTrinomialNew()
        {
            var sHolder = new StepHolder();
            string bStr = "";
            string cStr = "";
            string aStr = "";
            string var = "";
            string eStr = "";
            string fStr = "";
            string subPoly = "";
            PolyOper pOper = new PolyOper(cPolyTxt.str, probInfo);
            pOper.ForceArrange = true;
            sHolder.merge(pOper.simplify(false));

            // Here eStr, fStr and aStr hold the squared-term coefficient, the linear coefficient
            // and the constant, from the first, second and third ABCQuadratic equations.
            String abcQuad = new PolyFunctionEquationOper(cPolyTxt.str, probInfo).ABCQuadratic().last;
            EquationSystemStr eSys = new EquationSystemStr(abcQuad);

            var = cPolyTxt.getVarNoConstants(0);
            eStr = eSys.get_equation(0).RightSide.str;
            fStr = eSys.get_equation(1).RightSide.str;
            aStr = eSys.get_equation(2).RightSide.str;
            // A fractional linear coefficient is bracketed so dividing it by 2 below keeps its
            // meaning.
            if (new ExprStr(fStr).IsFraction)
            {
                fStr = "(" + fStr + ")";
            }


            if (!new ExprStr(eStr).isOne())
            {

                // Each term is divided by the leading coefficient, the result is simplified, and
                // the linear coefficient is taken again from the reduced polynomial.
                string reducedPoly = new PolyOper(new CompoundPolyStr(cPolyTxt.str).divideEachTerm(new CompoundExprStr(eStr)), probInfo).simplify(false).last;

                EquationSystemStr gSys = new EquationSystemStr(new PolyFunctionEquationOper(reducedPoly, probInfo).ABCQuadratic().last);
                fStr = gSys.get_equation(1).RightSide.str;
                subPoly = eStr + "(" + reducedPoly + ")";


                sHolder.Add(new ProbStep {
                    new Explanation("Factor out the {0}", eStr),
                    new Explanation("{0}", subPoly)
                });

                // c=(b/2)^2; for b=6 this gives 9.
                bStr = "(" + fStr + "/2)^+2^";
                sHolder.merge(new PolyOper(bStr, probInfo).simplify(false), "To find the #c# value #c=(b/2)^+2^#, divide the coefficient of #" + var + "# by #2# and square the result.");
                cStr = sHolder.lastOrOriginal(bStr);
                sHolder.Add(new ProbStep {
                    new Explanation("Add {0} to get the perfect square trinomial.", cStr),
                    new Explanation("{0}({1}+{2})", eStr, reducedPoly, new ExprStr(cStr).replaceFrontPlus()),
                });


                // cStr is joined to reducedPoly with no operator, so its own text supplies the
                // sign.
                string squarePoly = eStr + "(" + reducedPoly + cStr + ")";
                sHolder.merge(new PolyOper(squarePoly, probInfo).simplify(false), "Simplify.");
            }
            else
            {

                bStr = "(" + fStr + "/2)^+2^";
                sHolder.merge(new PolyOper(bStr, probInfo).simplify(false), "To find the #c# value #c=(b/2)^+2^#, divide the coefficient of #" + var + "# by #2# and square the result.");
                cStr = sHolder.lastOrOriginal(bStr);
                StepHolder subHolder = new StepHolder();
                // With a non-zero constant the sum poly+c is simplified; with a zero constant it
                // is only written out, so x^2+6x with c 9 shows x^2+6x+9.
                if (!new ExprStr(aStr).isZero())
                {
                    subHolder.merge(new PolyOper(cPolyTxt.str + "+" + new ExprStr(cStr).replaceFrontPlus(), probInfo).simplify(false), "Add #" + cStr + "# to get the perfect square trinomial.");

                    sHolder.merge(subHolder);
                }
                else
                {
                    sHolder.Add(new ProbStep {
                        new Explanation("Add {0} to get the perfect square trinomial.", cStr),
                        new Explanation("{0}+{1}", cPolyTxt.str, cStr),
                    });
                }
            }

            return sHolder;
        }
    }
}
