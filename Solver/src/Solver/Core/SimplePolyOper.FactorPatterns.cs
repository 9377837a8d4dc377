/*
 * Recognizes special polynomial shapes in the current polynomial `cPolyTxt` and turns each match
 * into a list of explained factoring steps. The shapes are trinomials (solved through their
 * quadratic roots), binomials of perfect cubes, differences of n-th roots, differences of squares,
 * and four-to-six-term polynomials split into two groups. A StepHolder whose last entry is empty
 * is how these methods report that a pattern did not apply, so a caller can try them one after
 * another. They lean on PolyOper, CompoundFactorOper and CompoundPolyOper to simplify, take roots
 * and factor sub-expressions. Some of them reassign `cPolyTxt` to a rearranged or factored result,
 * so later calls work on that new text.
 */
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.BinaryOperators;
using Solver2.Factors;
using Solver2.Parser;
using System;

namespace Solver.Core
{
    partial class SimplePolyOper : IOperations
    {
        /// <summary>
        /// Tries to factor a trinomial or a two-term quadratic by computing the constants r1 and r2
        /// that go into (x+r1)(x+r2). If a GCF can be pulled out first, it returns that factoring
        /// instead. When `orig` is true, the GCF attempt always runs. When it is false, the attempt
        /// runs only for three terms with a negative leading term.
        /// </summary>
        public StepHolder factorTrinomial(bool orig) {
            StepHolder factorSteps = new StepHolder();
            double a = 0;
            double b = 0;
            double c = 0;
            string step = null;
            ExprStr root1 = null;
            ExprStr root2 = null;
            string polyCompare = "";
            StepHolder beginingSteps = new StepHolder();
            string pushText = null;
            // This text is saved so that `cPolyTxt` can be put back at the end if no factoring
            // step is produced.
            pushText = cPolyTxt.str;
            // The arranging steps are kept apart in `beginingSteps` and are added to the output
            // only on the root-based explanation path further down.
            beginingSteps.merge(ArrangePoly());
            //if there are three terms, and the first coefficient is negative: Factor out the GCF
            if ((cPolyTxt.numberOfTerms == 3 && cPolyTxt.getExpr(0).isNegative) || orig) {
                beginingSteps.merge(ArrangePoly(true));
                //factor out the gcf if possible
                StepHolder gcfSteps = factorGCF(orig, false, "", false, true, "");
                // A non-empty last entry means a GCF was found. The GCF-factored text is handed to
                // CompoundFactorOper, and its steps are returned tagged "gcf" without trying the
                // trinomial route.
                if (gcfSteps.last != "") {
                    factorSteps.merge(new CompoundFactorOper(gcfSteps.last, probInfo, false, false).factor());
                    factorSteps.factorMethod = "gcf";
                    return factorSteps;
                }
            }

            // When this gate fails, nothing below runs and the method only restores `cPolyTxt`
            // before returning.
            if (cPolyTxt.isTrinomialFactorable())
            {
                // `polyCompare` holds the variable text the quadratic is in, falling back to the
                // first term's variable. With more than one character, the terms are reordered
                // first.
                polyCompare = cPolyTxt.FindQuadraticVar(2);
                if(polyCompare == "") {
                    polyCompare = cPolyTxt.getVar(0);
                }
                //if there is more than one variable, maybe we can combine them somehow to help
                if (polyCompare.Length > 1) {
                    //combine variables first
                    string newPoly = "";
                    // The `break` at the end of this loop means only the first character of
                    // `polyCompare` is ever used to reorder the terms.
                    foreach (char c1 in polyCompare) {
                        foreach (ExprStr t in cPolyTxt.getExprAll()) {
                            if (t.hasVariable(c1.ToString())) {
                                if (t.numerator.getPower(c1.ToString()).isSquared()) {
                                    // Terms whose power of that variable counts as squared are
                                    // prepended, so they end up leading. Other terms containing
                                    // the variable are appended after them.
                                    newPoly = t.str + newPoly;
                                }
                                else {
                                    newPoly += t.str;
                                }
                            }
                        }
                        break;
                    }
                    // Terms lacking the first variable, typically the constant, go last. This
                    // gives the order leading term, middle term, remaining term that the
                    // coefficient extraction below relies on.
                    foreach (ExprStr t in cPolyTxt.getExprAll()) {
                        if (!t.hasVariable(polyCompare[0].ToString())) {
                            newPoly += t.str;
                        }
                    }
                    // A step is recorded, and `cPolyTxt` replaced, only when the reordering
                    // actually changed the text.
                    if (newPoly != cPolyTxt.str) {
                        factorSteps.add(newPoly, "Arrange the polynomial in order to factor it.");
                        cPolyTxt = new PolyStr(factorSteps.last);
                    }

                    beginingSteps.merge(ArrangePoly());
                    //if there are three terms, and the first coefficient is negative: Factor out the GCF
                    if ((cPolyTxt.numberOfTerms == 3 && cPolyTxt.getExpr(0).isNegative) || orig) {
                        beginingSteps.merge(ArrangePoly(true));
                        StepHolder gcfSteps = factorGCF(orig, false, "", false, true, "");
                        if (gcfSteps.last != "") {
                            factorSteps.merge(new CompoundFactorOper(gcfSteps.last, probInfo, false, false).factor());
                            factorSteps.factorMethod = "gcf";
                            return factorSteps;
                        }
                    }
                }

                // `a` is the leading coefficient as a double (numerator value divided by
                // denominator value). If the first term has no variable, there is no quadratic
                // term, so the method gives up.
                if (cPolyTxt.getExpr(0).hasVariable()) {
                    a = cPolyTxt.getExpr(0).numerator.valu.ToDouble() / cPolyTxt.getExpr(0).denominator.valu.ToDouble();
                }
                else {
                    return factorSteps;
                }
                //set the middle number
                if (cPolyTxt.getExpr(1).hasVariable()) {
                    //b is the middle coefficient
                    b = cPolyTxt.getExpr(1).numerator.valu.ToDouble() / cPolyTxt.getExpr(1).denominator.valu.ToDouble();
                    //c is the constant
                    if (cPolyTxt.numberOfTerms == 3) {
                        // With only two terms and a variable in the second one, the polynomial has
                        // no constant, so `c` is 0. For example, x^2^+5x gives a=1, b=5, c=0.
                        c = cPolyTxt.getExpr(2).numerator.valu.ToDouble() / cPolyTxt.getExpr(2).denominator.valu.ToDouble();
                    }
                    else {
                        c = 0;
                    }
                }
                //if there is no value for B then assign it 0
                else {
                    // When the second term is a constant, the polynomial has no middle term. For
                    // x^2^-9 this gives a=1, b=0, c=-9.
                    c = cPolyTxt.getExpr(1).numerator.valu.ToDouble() / cPolyTxt.getExpr(1).denominator.valu.ToDouble();
                    b = 0;
                }
                //determine whether it is solvable
                if (Math.Pow(b, 2) >= 4 * a * c) {
                    //if it does have a solution continue
                    if (cPolyTxt.hasDecimal()) {
                        // The check above requires b^2^ ≥ 4ac, so the square root is real. These
                        // are not the zeros of the quadratic but their negatives,
                        // (b±√(b^2^-4ac))/(2a). Their sum is b/a and their product is c/a, so they
                        // sit directly in (x+r). Example: x^2^+5x+6 gives √(25-24)=1, so
                        // r1=(5+1)/2=3 and r2=(5-1)/2=2.
                        root1 = new ExprStr(Convert.ToString((b + Math.Sqrt(Math.Pow(b, 2) - 4 * a * c)) / (2 * a)));
                        root2 = new ExprStr(Convert.ToString((b - Math.Sqrt(Math.Pow(b, 2) - 4 * a * c)) / (2 * a)));
                    }
                    else {
                        // For polynomials without decimals, the root is passed through
                        // convertDecFrac so that a denominator can be read from it below.
                        root1 = new ExprStr(Convert.ToString((b + Math.Sqrt(Math.Pow(b, 2) - 4 * a * c)) / (2 * a))).convertDecFrac();
                        root2 = new ExprStr(Convert.ToString((b - Math.Sqrt(Math.Pow(b, 2) - 4 * a * c)) / (2 * a))).convertDecFrac();
                    }
                }
                else {
                    // A negative discriminant means there are no real roots, so the polynomial is
                    // not factored here.
                    return factorSteps;
                }
                string ending1 = "";
                string ending2 = null;
                string yText = "";
                string zText = "";
                ExprStr yHalfPower = null;
                ExprStr zHalfPower = null;
                // Builds `yText`, the variable part that precedes each root in a factor. Each
                // qualifying variable of the leading term must be in `polyCompare`. Its power in
                // the middle term must equal half its power in the leading term. For example,
                // x^4^+5x^2^+6 has half power 2, which matches the middle term, so `yText` becomes
                // "x^2^".
                foreach (string variable in cPolyTxt.getExpr(0).varList()) {
                    if (cPolyTxt.hasVarNotInExp(variable)) {
                        if (polyCompare.IndexOf(variable) >= 0) {
                            yText += variable;
                            yHalfPower = new ExprStr(new PolyOper("(" + cPolyTxt.getExpr(0).numerator.getPower(variable, 1).str + ")/2", probInfo).simplify(false).last);

                            if (cPolyTxt.getExpr(1).numerator.getPower(variable, 1).insideParen.replaceFrontPlus() != yHalfPower.replaceFrontPlus()) {
                                return factorSteps;
                            }

                            // A half power of one is left implicit, so x^2^ contributes just "x".
                            if (!yHalfPower.isOne()) {
                                yText += "^" + yHalfPower.str + "^";
                            }
                        }
                        else {
                            return factorSteps;
                        }
                    }
                }

                // A qualifying variable of the middle term must also appear in the leading term or
                // the third term. Otherwise no (yText+r·zText) pair can produce it.
                foreach (string variable in cPolyTxt.getExpr(1).varList()) {
                    if (cPolyTxt.hasVarNotInExp(variable)) {
                        if (!cPolyTxt.getExpr(0).hasVariable(variable) && !cPolyTxt.getExpr(2).hasVariable()) {
                            return factorSteps;
                        }
                    }
                }

                // Builds `zText` from qualifying variables of the third term that the leading term
                // lacks, for trinomials such as x^2^+5xy+6y^2^. Their half power must be a whole
                // value and must match the middle term's power, or the method stops.
                foreach (string variable in cPolyTxt.getExpr(2).varList()) {
                    if (cPolyTxt.hasVarNotInExp(variable)) {
                        if (!cPolyTxt.getExpr(0).hasVariable(variable)) {
                            zText += variable;
                            zHalfPower = new ExprStr(new PolyOper(cPolyTxt.getExpr(2).numerator.getPower(zText, 1).str + "/2", probInfo).simplify(false).last);
                            if (zHalfPower.IsFraction) {
                                return factorSteps;
                            }
                            if (cPolyTxt.getExpr(1).numerator.getPower(variable, 1).replaceFrontPlus() != zHalfPower.replaceFrontPlus()) {
                                return factorSteps;
                            }

                            if (!zHalfPower.isOne()) {
                                zText += "^" + zHalfPower.str + "^";
                            }
                        }
                        else {
                            return factorSteps;
                        }
                    }
                }

                // Both roots must have turned into non-empty expressions before they are split
                // into numerator and denominator.
                if (root1 == null || root2 == null) {
                    return factorSteps;
                }
                if (root1.str == "" || root2.str == "") {
                    return factorSteps;
                }

                string root1denom = null;
                string root2denom = null;
                string root1num = null;
                string root2num = null;
                // The numerators are taken with an explicit sign (`addplus`), so they can be
                // concatenated straight after the variable text when the factors are built.
                root1denom = root1.denominator.str;
                root2denom = root2.denominator.str;
                root1num = root1.numerator.addplus();
                root2num = root2.numerator.addplus();

                string root2denomText = "";
                string root1denomText = null;

                // An empty denominator means the root is a whole number, so it counts as 1 in the
                // check below.
                if (root2denom == "") {
                    root2denomText = "1";
                }
                else {
                    root2denomText = root2denom;
                }
                if (root1denom == "") {
                    root1denomText = "1";
                }

                else {
                    root1denomText = root1denom;
                }
                // The factoring is accepted only if the denominators multiply to a and the
                // numerators multiply to c. Example 2x^2^+7x+3: √(49-24)=5, r1=(7+5)/4=3,
                // r2=(7-5)/4. Once the second root becomes 1/2, the denominators give 1·2=2=a and
                // the numerators give 3·1=3=c. That yields (x+3)(2x+1).
                if ((Double.Parse(root1denomText) * Double.Parse(root2denomText)) == a && (Double.Parse(root2num) * Double.Parse(root1num)) == c) {
                    string father1 = "";
                    string father2 = null;
                    // In `ending1` and `ending2`, each root's denominator becomes the coefficient
                    // of the variable part, which clears the fraction in the final factors.
                    ending1 = "(" + root1denom + yText + root1num + zText + ")";
                    ending2 = "(" + root2denom + yText + root2num + zText + ")";
                    // In the `father` forms the root is kept as written. A fractional root gets a
                    // "*" before `zText`, and the Replace calls below remove that "*" again when
                    // `zText` is empty.
                    if (root1.IsFraction) {
                        father1 = "(" + yText + root1.addplus() + "*" + zText + ")";
                    }
                    else {
                        father1 = "(" + yText + root1.addplus() + zText + ")";
                    }
                    if (root2.IsFraction) {
                        father2 = "(" + yText + root2.addplus() + "*" + zText + ")";
                    }
                    else {
                        father2 = "(" + yText + root2.addplus() + zText + ")";
                    }
                    father1 = father1.Replace("*)", ")");
                    father2 = father2.Replace("*)", ")");

                    StepHolder subSteps = new StepHolder();
                    factorSteps.factorMethod = "grouping";
                    // The polynomial is also factored through PolyOper. If that yields a result,
                    // its steps are used instead of the root-based explanation, with method
                    // "grouping".
                    subSteps.merge(new PolyOper(cPolyTxt.str, probInfo).factor(false));
                    if (subSteps.last != "") {
                        // For the original problem only, an introductory step lists a, b, c and
                        // the product a·c whose factors sum to b.
                        if (orig) {
                            factorSteps.Add(new ProbStep {
                                new Explanation("For a polynomial of the form {0}, pull out the values of {1}, {2}, and {3}. Solve by grouping, using two factors of {4} ({5}) whose sum is {2} ({6}).",
                                    "ax^2^+bx+c", "a", "b", "c", "a*c", a * c, b),
                                new Explanation("{0}", cPolyTxt.str),
                                new Explanation("{0}, {1}, {2}", new Equality(new Variable("a"), a), new Equality(new Variable("b"), b), new Equality(new Variable("c"), c))
                            });
                        }
                        factorSteps.merge(subSteps);
                        return factorSteps;
                    }
                    // Only on this path do the arranging steps come before the explanation of the
                    // pair of roots.
                    factorSteps.merge(beginingSteps);
                    step += "Find two factors of #a# (#" + a + "#), named #a「1」# and " +
                            "#a「2」#, and two factors of #c# (#" + c + "#), named #c「1」# and " +
                            "#c「2」#, such that #(c「1」/a「1」)*(c「2」/a「2」)=(c/a)# and " +
                            "#(c「1」/a「1」)+(c「2」/a「2」)=(b/a)#.";
                    // The explanation shows r1·r2 and r1+r2. When either root is a fraction, these
                    // are written as c/a and b/a, since only then do they differ from c and b.
                    step += " In this problem #" + root1.str + "*" + root2.str + "=";

                    if ((root1.IsFraction || root2.IsFraction)) {
                        step += c + "/" + a + "# (which is #c/a#) ";
                    }
                    else {
                        step += System.Convert.ToString(c) + "#";
                    }
                    step += " and #" + root1.str + root2.addplus() + "=";

                    if ((root1.IsFraction || root2.IsFraction)) {
                        step += b + "/" + a + "# (which is #b/a#) ";
                    }
                    else {
                        step += System.Convert.ToString(b) + "#";
                    }

                    step += ", so insert #" + root1.str + "# as the right term of one factor and #" + root2.str + "# as the right term of the other factor.";
                    // Two steps are recorded: the factors with the raw roots, then the factors
                    // with denominators moved onto the variable part.
                    factorSteps.add(father1 + father2, step);
                    factorSteps.add(ending1 + ending2, "Remove the fraction by multiplying the first term of the factor by the denominator of the second term.");
                    
                }
            }
            // Restores the starting text when no factoring step resulted, because `cPolyTxt` may
            // have been reassigned during the attempts above.
            if (factorSteps.last == "") {
                cPolyTxt = new PolyStr(pushText);
            }
            
            return factorSteps;
        }

        /// <summary>
        /// Tests a two-term polynomial for the perfect-cube pattern. This is the same cube-root
        /// construction as factorSumOfCubes below, but the non-constant-variable check sits in the
        /// inner condition and no `factorMethod` is set.
        /// </summary>
        public StepHolder factorSumOfSquares(bool orig) {
            string beginText = "";
            string expText = "";

            StepHolder factorSteps = new StepHolder();
            // Without exactly two terms and an exponent, the empty StepHolder is returned
            // unchanged.
            if (cPolyTxt.numberOfTerms == 2 && cPolyTxt.hasExponent()) {
                factorSteps.merge(ArrangePoly());
                ExprStr left = cPolyTxt.getExpr(0);
                ExprStr right = cPolyTxt.getExpr(1);

                ExprStr ra = null;
                ExprStr rb = null;

                ExprStr ra2 = null;
                ExprStr rb2 = null;

                ExprStr term2 = null;
                // Both terms must be non-negative, and the left one a perfect cube. Otherwise any
                // arranging steps merged above are discarded by the reset below.
                if (!left.isNegative && !right.isNegative && left.isPerfectRoot(3)) {
                    if (left.VarListNoConstantsA().Count > 0 && right.oper == "+" && right.isPerfectRoot(3)) {
                        // Asks PolyOper to simplify a degree-3 root of the left term. If that
                        // simplifies to nothing, the term itself is used as its own root.
                        ra = new ExprStr((new PolyOper("~;3;" + left.str + "~",probInfo)).simplify(false).last);
                        if (ra.str == "") {
                            ra = new ExprStr(left.str);
                        }
                        rb = new ExprStr(new PolyOper("~;3;" + right.str + "~",probInfo).simplify(false).last);
                        if (rb.str == "") {
                            rb = new ExprStr(right.str);
                        }

                        // `ra2`, `rb2` and `term2` are a^2^, b^2^ and ab for the second factor
                        // a^2^-ab+b^2^. The "*+" replacement drops a leading plus from the right
                        // root before multiplying.
                        ra2 = new ExprStr(new PolyOper("(" + ra.str + ")^2^", probInfo).simplify(false).last);
                        rb2 = new ExprStr(new PolyOper("(" + rb.str + ")^2^", probInfo).simplify(false).last);

                        term2 = new ExprStr(new PolyOper((ra.str + "*" + rb.str).Replace("*+", "*"), probInfo).simplify(false).last);
                        // Only the original problem gets the extra steps naming a and b and
                        // showing the formula. The first added step has empty text and
                        // explanation.
                        if (orig) {
                            factorSteps.add(beginText, expText);
                            factorSteps.Add(new ProbStep {
                                new Explanation("Sums of perfect cubes are factored using this formula. In this problem, {0} and {1}.",
                                        SolverParser.MakeNode("a=" + left.str), SolverParser.MakeNode("b=" + right.str)),
                                    new Explanation("{0}", SolverParser.MakeNode("a^3^+b^3^=(a+b)(a^2^-ab+b^2^)"))
                                });
                            factorSteps.Add(new ProbStep {
                                new Explanation("Since both terms are perfect cubes, find the actual values for the coefficients {0} and {1}.",
                                        new Variable("a"), new Variable("b")),
                                    new Explanation("{0}, so {1}", SolverParser.MakeNode("a^3^=" + left.str), SolverParser.MakeNode("a=" + ra.str)),
                                    new Explanation("{0}, so {1}", SolverParser.MakeNode("b^3^=" + right.str), SolverParser.MakeNode("b=" + rb.str))
                                });
                        }
                        // The final step shows the formula and the factored form
                        // (a+b)(a^2^-ab+b^2^). `term2` is inserted without its sign so that the
                        // "-" written here is the only sign.
                        factorSteps.Add(new ProbStep {
                            new Explanation("Since both terms are perfect cubes, the binomial can be factored using the sum of cubes formula: {0}.", global::Solver2.Parser.SolverParser.MakeNode("a^3^+b^3^=(a+b)(a^2^-ab+b^2^)")), 
                                new Explanation("{0}", global::Solver2.Parser.SolverParser.MakeNode("(" + ra.str + rb.str + ")(" + ra2.str + "-" + term2.absNoSign() + rb2.str + ")"))
                            });   
                    } else {
                        // Any steps merged before the pattern failed are dropped, so the caller
                        // sees an empty result.
                        factorSteps = new StepHolder();
                    }
                }else {
                    factorSteps = new StepHolder();
                }
            }
            return factorSteps;
        }
        /// <summary>
        /// Factors a two-term polynomial whose terms are both positive perfect cubes as
        /// (a+b)(a^2^-ab+b^2^), tagging the result "sumofcubes".
        /// </summary>
        public StepHolder factorSumOfCubes(bool orig) {

            string beginText = "";
            string expText = "";

            StepHolder factorSteps = new StepHolder();

            // The arranging steps from ArrangePoly are merged first and survive only if the
            // pattern matches, since both failure branches below replace `factorSteps`.
            if (cPolyTxt.numberOfTerms == 2 && cPolyTxt.hasExponent()) {
                factorSteps.merge(ArrangePoly());
                ExprStr left = cPolyTxt.getExpr(0);
                ExprStr right = cPolyTxt.getExpr(1);

                ExprStr ra = null;
                ExprStr rb = null;

                ExprStr ra2 = null;
                ExprStr rb2 = null;

                ExprStr term2 = null;

                // The left term must carry a non-constant variable, so that two plain numbers are
                // never treated as a sum of cubes.
                if (!left.isNegative && !right.isNegative && left.VarListNoConstantsA().Count > 0 && left.isPerfectRoot(3)) {
                    // The right term must be written with a "+" operator, which limits this method
                    // to sums. Differences are left to factorDiffOfRoots.
                    if (right.oper == "+" && right.isPerfectRoot(3)) {
                        // The cube root of each term comes from PolyOper simplifying a degree-3
                        // root expression. An empty result falls back to the term's own text.
                        ra = new ExprStr(new PolyOper("~;3;" + left.str + "~",probInfo).simplify(false).last);
                        if (ra.str == "") {
                            ra = new ExprStr(left.str);
                        }
                        rb = new ExprStr(new PolyOper("~;3;" + right.str + "~",probInfo).simplify(false).last);
                        if (rb.str == "") {
                            rb = new ExprStr(right.str);
                        }

                        // Squares of both roots and their product are computed separately, so the
                        // second factor appears already simplified.
                        ra2 = new ExprStr(new PolyOper("(" + ra.str + ")^2^", probInfo).simplify(false).last);
                        rb2 = new ExprStr(new PolyOper("(" + rb.str + ")^2^", probInfo).simplify(false).last);

                        term2 = new ExprStr(new PolyOper((ra.str + "*" + rb.str).Replace("*+", "*"), probInfo).simplify(false).last);
                        // Extra explanation steps naming a, b and the formula are emitted only for
                        // the original problem.
                        if (orig) {
                            factorSteps.add(beginText, expText);
                            factorSteps.Add(new ProbStep {
                                new Explanation("Sums of perfect cubes are factored using this formula. In this problem, {0} and {1}.",
                                        SolverParser.MakeNode("a=" + left.str), SolverParser.MakeNode("b=" + right.str)),
                                    new Explanation("{0}", SolverParser.MakeNode("a^3^+b^3^=(a+b)(a^2^-ab+b^2^)"))
                                });
                            factorSteps.Add(new ProbStep {
                                new Explanation("Since both terms are perfect cubes, find the actual values for the coefficients {0} and {1}.",
                                        new Variable("a"), new Variable("b")),
                                    new Explanation("{0}, so {1}", SolverParser.MakeNode("a^3^=" + left.str), SolverParser.MakeNode("a=" + ra.str)),
                                    new Explanation("{0}, so {1}", SolverParser.MakeNode("b^3^=" + right.str), SolverParser.MakeNode("b=" + rb.str))
                                });
                        }
                        // The factored form concatenates the two roots for a+b, which relies on
                        // the right root carrying its own sign text.
                        factorSteps.Add(new ProbStep {
                            new Explanation("Since both terms are perfect cubes, the binomial can be factored using the sum of cubes formula: {0}.", global::Solver2.Parser.SolverParser.MakeNode("a^3^+b^3^=(a+b)(a^2^-ab+b^2^)")), 
                                new Explanation("{0}", global::Solver2.Parser.SolverParser.MakeNode("(" + ra.str + rb.str + ")(" + ra2.str + "-" + term2.absNoSign() + rb2.str + ")"))
                            });
                        factorSteps.factorMethod = "sumofcubes";
                    }
                    else {
                        factorSteps = new StepHolder();
                    }
                }
                else {
                    factorSteps = new StepHolder();
                }
            }
            return factorSteps;
        }
        /// <summary>
        /// Factors a binomial difference aⁿ−bⁿ, where n is a root degree found for both terms. The
        /// result is (a−b) times the sum a^(n-1)^+a^(n-2)^b+…+b^(n-1)^, and the tag depends on n.
        /// </summary>
        public StepHolder factorDiffOfRoots(bool orig) {
            string beginText = "";
            string expText = "";
            StepHolder factorSteps = new StepHolder();
            string diffTemp = "";

            // Both terms must be present, with an exponent and a non-constant variable. In
            // calculus problems, polynomials with trig substitution variables are excluded.
            if (cPolyTxt.hasExponent() && cPolyTxt.numberOfTerms == 2 && cPolyTxt.hasVariableNoConst && (!probInfo.pName.isCalculus || !cPolyTxt.hasTrigSubVars())) {
                ExprStr subStr1 = null;
                ExprStr subStr2 = null;
                string diffSearch = "";

                ExprStr left = cPolyTxt.getExpr(0);
                ExprStr right = cPolyTxt.getExpr(1);
                string divChecker = "";
                // `getPerfectRoot` returns the degree as signed text. A result of "+1" means no
                // useful root, so the whole search is skipped.
                diffTemp = left.getPerfectRoot();
                if (diffTemp != "+1") {
                    // First choice: the right term, without its leading operator, is a perfect
                    // root of the left term's degree.
                    if (diffTemp != "" && new ExprStr(right.removeFrontOper()).isPerfectRoot(diffTemp)) {
                        diffSearch = diffTemp;
                    }
                    else {
                        // Next, the right term's own degree is tried against the left term, while
                        // the left degree is kept in `divChecker` as a fallback.
                        divChecker = diffTemp;
                        diffTemp = right.getPerfectRoot();
                        if (diffTemp != "" && left.isPerfectRoot(diffTemp)) {
                            diffSearch = diffTemp;
                        }
                        else if (divChecker != "") {
                            diffTemp = divChecker;
                            bool valid = true;
                            // Last resort: a multiple-of-3 left degree is tried as a cube, then an
                            // even one as a square. For example, a left degree of 6 against a
                            // right term that is only a square falls back to degree 2.
                            if (Convert.ToInt16(diffTemp) % 3 == 0) {
                                diffTemp = "+3";
                                if (right.isPerfectRoot(diffTemp)) {
                                    diffSearch = diffTemp;
                                    valid = false;
                                }
                            }
                            if (valid) {
                                diffTemp = divChecker;
                                if (Convert.ToInt16(diffTemp) % 2 == 0) {
                                    diffTemp = "+2";
                                    if (right.isPerfectRoot(diffTemp)) {
                                        diffSearch = diffTemp;
                                    }
                                }
                            }
                        }
                    }
                    if (cPolyTxt.hasTrigSubVars() && diffSearch == "2") {
                        return factorSteps;
                    }
                }
                if (diffSearch != "") {

                    // Exactly one term must be negative. A negative left term with a positive
                    // right term is swapped, so the positive term is always subtracted from, as in
                    // a−b. Both positive or both negative returns with no steps.
                    if (right.oper == "-" || left.oper == "-") {
                        if (left.oper == "-" && right.oper == "+") {
                            string temp = left.str;
                            left = new ExprStr(right.str);
                            right = new ExprStr(temp);
                        }
                        else if (left.oper == "+" && right.oper == "-") {
                            //OK
                        }
                        else {
                            return factorSteps;
                        }

                        // `subStr1` and `subStr2` are the n-th roots a and b. The right term's
                        // absolute value is used, because the minus sign belongs to the formula.
                        // An empty simplification falls back to the term itself.
                        subStr1 = new ExprStr(new PolyOper("~;" + diffSearch + ";(" + left.str + ")~", probInfo).simplify(false).last);
                        if (subStr1.str == "") {
                            subStr1 = new ExprStr(left.str);
                        }

                        subStr2 = new ExprStr(new PolyOper("~;" + diffSearch + ";(" + right.abs() + ")~", probInfo).simplify(false).last);
                        if (subStr2.str == "") {
                            subStr2 = new ExprStr(right.str);
                        }
                        // A root that still contains a radical means the term was not a clean n-th
                        // power, so no factoring is offered.
                        if (subStr2.hasRadical || subStr1.hasRadical) {
                            return factorSteps;
                        }

                        // `beginText` starts with the factor (a−b) and opens the second factor,
                        // which the loop fills in.
                        beginText = "(" + subStr1.str + "-" + subStr2.absNoSign() + ")(";
                        expText = "(a-b)(";
                        MonomialStr exp1 = null;
                        MonomialStr exp2 = null;
                        MonomialStr exp3 = new MonomialStr();

                        float i = 0;
                        // The power of a (`j`) counts down from n−1 to 0 while the power of b
                        // (`i`) counts up from 0. For n=3 the loop produces a^2^, then a·b, then
                        // b^2^, giving (a−b)(a^2^+ab+b^2^).
                        for (int j = int.Parse(diffSearch) - 1; j >= 0; j--) {

                            if (j == 1) {
                                exp1 = new MonomialStr(subStr1.str);
                            }
                            else if (j > 0) {
                                exp1 = new MonomialStr(new PolyOper("(" + subStr1.str + ")^" + j + "^", probInfo).simplify(false).last);
                            }
                            if (i == 1) {
                                exp2 = new MonomialStr(subStr2.str);
                            }
                            else if (i > 0) {
                                exp2 = new MonomialStr(new PolyOper("(" + subStr2.str + ")^" + i + "^", probInfo).simplify(false).last);
                            }
                            // A zero power leaves that part null, so the term is then just the
                            // other part. Both parts are reset at the end of each pass.
                            if (exp1 != null && exp2 != null) {
                                exp3 = new MonomialStr(new PolyOper(exp1.abs() + "*" + exp2.absNoSign(), probInfo).simplify(false).last);
                            }
                            else if (exp2 == null) {
                                exp3 = exp1;
                            }
                            else if (exp1 == null) {
                                exp3 = exp2;
                            }
                            if (exp3 == null) {
                                return factorSteps;
                            }
                            // Each term is appended with an explicit sign, so they join into a sum
                            // inside the second factor.
                            beginText += exp3.addplus();

                            //expandedString
                            if (j == 1) {
                                expText += "+ab^" + i + "^";
                            }
                            else if (i == 1) {
                                expText += "+a^" + j + "^b";
                            }
                            else {
                                expText += "+a^" + j + "^b^" + i + "^";
                            }
                            // `i` is a float, so the power text for b is built from its string
                            // form as the loop advances.
                            i++;
                            exp1 = null;
                            exp2 = null;
                        }
                        expText += ")";

                        beginText += ")";
                        // An empty "()" would mean the sum factor was never filled, and no steps
                        // are recorded in that case.
                        if (!(beginText.Contains("()"))) {
                            string testText = "";
                            string orgExp = null;
                            if (int.Parse(diffSearch) == 2) {
                                testText = "a^2^-b^2^=(a-b)(a+b)";
                                orgExp = "Differences of squares are factored using this formula.";
                                expText = "Since both terms are perfect square roots, find the values #a=" + subStr1.str + "# and #b=" + subStr2.str + "#.";
                            }
                            else if (int.Parse(diffSearch) == 3) {
                                testText = "a^3^-b^3^=(a-b)(a^2^+ab+b^2^)";
                                orgExp = "Differences of perfect cubes are factored using this formula.";
                                expText = "Since both terms are perfect cube roots, find the values #a=" + subStr1.str + "# and #b=" + subStr2.str + "#.";
                            }
                            else {
                                orgExp = "Differences of perfect #" + diffSearch + "#th roots are factored using this formula.";
                                testText = "a^" + diffSearch + "^-b^" + diffSearch + "^=" + expText;
                                expText = "Since both terms are perfect " + diffSearch + "th roots, find the values #a=" + subStr1.str + "# and #b=" + subStr2.str + "#.";
                            }

                            // The first recorded step writes the binomial as (a)^n^−(b)^n^ with
                            // the roots found, explained by the degree-specific text chosen above.
                            testText = "((" + subStr1.str + ")^" + diffSearch + "^-(" + subStr2.str + ")^" + diffSearch + "^)";

                            factorSteps.add(testText, expText);
                            // The second step's explanation and `factorMethod` depend on n:
                            // squares for 2, cubes for 3, and the general n-th-root formula for
                            // higher degrees.
                            if (int.Parse(diffSearch) == 2) {
                                orgExp = "The binomial can be factored using the difference of squares formula," +
                                    " because both terms are perfect squares. The difference of squares formula is " +
                                    "#a^2^-b^2^=(a-b)(a+b)# where #a=" + subStr1.str + "# and #b=" + subStr2.str + "#.";
                                factorSteps.factorMethod = "differenceofsquares";
                            }
                            else if (int.Parse(diffSearch) == 3) {
                                orgExp = "The binomial can be factored using the difference of cubes formula," +
                                    " because both terms are perfect cubes. The difference of cubes formula is " +
                                        "#a^3^-b^3^=(a-b)(a^2^+ab+b^2^)# where #a=" + subStr1.str + "# and #b=" + subStr2.str + "#.";
                                factorSteps.factorMethod = "differenceofcubes";
                            }
                            else {
                                orgExp = "The binomial can be factored using the difference of perfect roots formula:" +
                                    " #x^n^-y^n^=(x-y)(x^(n-1)^ + x^(n-2)^y + ... + xy^(n-2)^ + y^(n-1)^)#.";
                                factorSteps.factorMethod = "differenceofroots";
                            }
                            factorSteps.add(beginText, orgExp);
                        }
                    }
                }
            }
            return factorSteps;
        }
        /// <summary>
        /// Factors a two-term difference with perfect-square-compatible terms as (a+b)(a−b),
        /// tagging it "differenceofsquares".
        /// </summary>
        public StepHolder factorDiffOfSquares(bool orig) {
            string beginText = "";
            StepHolder factorSteps = new StepHolder();
            // Calculus problems with trig substitution variables are left alone here.
            if (!probInfo.pName.isCalculus || !cPolyTxt.hasTrigSubVars()) {
                // The first variable must have order 2 or more, so a linear binomial such as x−4
                // is not treated as a difference of squares.
                if (cPolyTxt.numberOfTerms == 2 && cPolyTxt.hasVariableNoConst && Double.Parse(cPolyTxt.get_order(cPolyTxt.getVar(0))) >= 2) {
                    MonomialStr left = cPolyTxt.getExpr(0).numerator;
                    MonomialStr right = cPolyTxt.getExpr(1).numerator;
                    MonomialStr exp1 = null;
                    MonomialStr exp2 = null;
                    // The left term must contain variables and the right term must be negative,
                    // which fixes the shape a^2^−b^2^ in this order.
                    if (left.vars != "" && right.oper == "-") {
                        // Terms that are perfect 2nd, 4th or 6th powers all qualify, because each
                        // of those is also a square. A trig left term is accepted only as a 4th or
                        // 6th power.
                        if ((left.isPerfectRoot(2) && !left.hasTrig) || left.isPerfectRoot(4) || left.isPerfectRoot(6)) {
                            if ((right.isPerfectRoot(2)) || right.isPerfectRoot(4) || right.isPerfectRoot(6)) {
                                // Square roots of both terms come from PolyOper simplifying a
                                // degree-2 root expression. The right term is taken as an absolute
                                // value, and an empty result falls back to the original term.
                                exp1 = new MonomialStr(new PolyOper("~;2;(" + left.str + ")~", probInfo).simplify(false).last);
                                if (exp1.str == "") {
                                    exp1 = new MonomialStr(left.str);
                                }
                                exp2 = new MonomialStr(new PolyOper("~;2;(" + right.abs() + ")~", probInfo).simplify(false).last);
                                if (exp2.str == "") {
                                    exp2 = new MonomialStr(right.str);
                                }
                                // Example: x^2^−9 gives roots x and 3, recorded in one step as
                                // (x+3)(x−3).
                                beginText = "(" + exp1.str + "+" + exp2.absNoSign() + ")(" + exp1.str + "-" + exp2.absNoSign() + ")";

                                string orgExp = "The binomial can be factored using the difference of squares formula," +
                                    " because both terms are perfect squares.";
                                factorSteps.add(beginText, orgExp);
                                factorSteps.factorMethod = "differenceofsquares";
                            }
                        }
                    }
                }
            }
            return factorSteps;
        }
        /// <summary>
        /// Factors a polynomial of four to six terms, with at least two variables, by grouping. It
        /// chooses three terms as one group and the rest as the other, then looks for a factor the
        /// two factored groups share.
        /// </summary>
        public StepHolder checkFactorFiveTerms() {
            StepHolder factorSteps = new StepHolder();

            // Outside this range of term and variable counts, the empty StepHolder is returned.
            if (cPolyTxt.variableNoConstantsCount >= 2 && cPolyTxt.numberOfTerms >= 4 && cPolyTxt.numberOfTerms <= 6) {
                int pc = cPolyTxt.numberOfTerms - 1;

                // Every ordered triple of distinct term indices is tried, so the same three terms
                // are tried in different orders. Five terms give 5·4·3=60 triples.
                for (int i = 0; i <= pc; i++) {
                    for (int j = 0; j <= pc; j++) {
                        if (j != i) {
                            for (int k = 0; k <= pc; k++) {
                                if (k != j && k != i) {
                                    string group1 = "";
                                    string group2 = "";
                                    // The first group is built with explicit signs on every term,
                                    // so the concatenation is a valid polynomial text.
                                    group1 = cPolyTxt.getExpr(i).addplus() + cPolyTxt.getExpr(j).addplus() + cPolyTxt.getExpr(k).addplus();

                                    // Only a factorable first group is worth pursuing. Its
                                    // factored form is then factored once more.
                                    StepHolder group1Step = new PolyOper(group1, probInfo).factor(false);
                                    if (group1Step.last != "") {
                                        group1Step.merge(new PolyOper(group1Step.last, probInfo).factor(false)); //allow multiple trinomials to factor
                                        // The second group collects every term not in the triple,
                                        // in index order.
                                        for (int l = 0; l <= pc; l++) {
                                            if (l != i && l != j && l != k) {
                                                group2 += cPolyTxt.getExpr(l).str;
                                            }
                                        }
                                        StepHolder group2Step = new PolyOper(group2, probInfo).factor(false);
                                        if (group2Step.last == "") {
                                            // When the second group won't factor but the first
                                            // group factored into several parentheses or a power,
                                            // the factored first group plus the raw second group
                                            // is tried as a whole polynomial.
                                            if (new ExprStr(group1Step.last).charCount("(") > 1 || group1Step.last.Contains(")^")) {
                                                //if the left trinomial is uneven then we might be able to just multiply it and factor it as a binomial or monomial
                                                StepHolder SP3 = new PolyOper(group1Step.last + group2, probInfo).factor(false);
                                                // If that combined attempt succeeds, its steps
                                                // become the result and `cPolyTxt` is updated to the
                                                // factored text.
                                                if (SP3.last != "") {
                                                    factorSteps.merge(SP3);
                                                    cPolyTxt = new PolyStr(factorSteps.last);
                                                    factorSteps.factorMethod = "grouping";
                                                    return factorSteps;
                                                }
                                                // A failed combined attempt moves on to the next
                                                // triple, without reaching the common-factor search.
                                                continue;
                                            }
                                        }

                                        // When the second group won't factor and the shortcut
                                        // above did not apply, this test fails, so the triple is
                                        // skipped.
                                        if (group2Step.last != "") {
                                            CompoundFactorStr cf1 = new CompoundFactorStr(group1Step.last);
                                            CompoundFactorStr cf2 = new CompoundFactorStr(group2Step.last);

                                            string commonFactor = "";
                                            string tempPoly2 = "";

                                            // The two grouping steps are recorded before a common
                                            // factor is known. They are discarded below if neither
                                            // a shared factor nor a GCF is found.
                                            factorSteps.add("(" + group1 + ")+(" + group2 + ")", 
                                                "Break the polynomial into two groups where each group is factorable on its own.");
                                            factorSteps.add(group1Step.last + group2Step.last, "Factor each group.");
                                            //check for commons
                                            foreach (FactorStr cf1st in cf1.getFactors()) {
                                                foreach (FactorStr cf2st in cf2.getFactors()) {
                                                    // Two factors count as shared when the contents of
                                                    // their parentheses are equivalent, even if they are
                                                    // not written identically.
                                                    if (cf1st.insideParen.get_isEquivalentTo(cf2st.insideParen)) {
                                                        commonFactor = cf1st.factorOnly;
                                                        // Each group is divided by the shared factor. Both
                                                        // quotients must simplify to something before the
                                                        // factor is pulled out.
                                                        string commonFactorPoly1 = new PolyOper(cf1.str + "/" + commonFactor, probInfo).simplify(false).last;
                                                        string commonFactorPoly2 = new PolyOper(cf2.str + "/" + commonFactor, probInfo).simplify(false).last;

                                                        if (commonFactorPoly1 != "" && commonFactorPoly2 != "") {
                                                            // The quotients are added inside parentheses, so a
                                                            // negative second quotient keeps its sign. For
                                                            // example, x(a+b) and 2(a+b) give (a+b)(x+2).
                                                            tempPoly2 = "(" + new PolyOper(commonFactorPoly1 + "+(" + commonFactorPoly2 + ")", probInfo).simplify(false).last + ")";
                                                            factorSteps.add("(" + commonFactorPoly1 + ")" + commonFactor + 
                                                                "+(" + commonFactorPoly2 + ")" + commonFactor, 
                                                                "Factor out the corresponding factor of #" + commonFactor + "# from each group.");
                                                            factorSteps.add(commonFactor + tempPoly2, "Combine the individual factors into a single factored expression.");
                                                            cPolyTxt = new PolyStr(factorSteps.last);
                                                            factorSteps.factorMethod = "grouping";
                                                            return factorSteps;
                                                        }
                                                    }
                                                }
                                            }
                                            //check for new GCFs
                                            StepHolder SP4 = new CompoundPolyOper(factorSteps.last, probInfo).checkFactorOutPoly();
                                            // When no shared parenthesized factor exists, a GCF
                                            // over the two factored groups is tried. It is
                                            // accepted only if the result collapses to a single
                                            // term. Otherwise the recorded steps are cleared and
                                            // the search continues.
                                            if (SP4.toPolyStr().numberOfTerms == 1) {
                                                factorSteps.merge(SP4);
                                                cPolyTxt = new PolyStr(factorSteps.last);
                                                return factorSteps;
                                            }
                                            else {
                                                factorSteps = new StepHolder();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return factorSteps;
        }
    }
}
