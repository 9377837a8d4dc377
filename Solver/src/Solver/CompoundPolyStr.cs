using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Solver.Core;
using Solver.General;
using Solver.Input;

namespace Solver
{
    /// <summary>
    /// String-backed polynomial whose terms are compound expressions (factors, fractions, radicals,
    /// trig and log parts). The term split is cached on first use, as in PolyStr.
    /// </summary>
    class CompoundPolyStr : PolyBase
    {
        Collection<CompoundExprStr> _getExprAll;

        /// <summary>
        /// Steps of the combine worked out by combineIt, kept so CompoundPolyOper can reuse them.
        /// </summary>
        public StepHolder saveCombineTestSteps;

        public CompoundPolyStr() { }

        public CompoundPolyStr(string inTxt) : base(inTxt) { }

        #region terms

        //gets all expressions; the id of each term is its position
        public Collection<CompoundExprStr> getExprAll()
        {
            // Terms are split once and cached, so later changes to str are not reflected here.
            if (_getExprAll == null)
            {
                _getExprAll = new Collection<CompoundExprStr>();
                Collection<string> exprlist = this._baseGetExprAllStr();
                for (int i = 0; i <= exprlist.Count - 1; i++)
                {
                    CompoundExprStr exprm = new CompoundExprStr(exprlist[i]);
                    exprm.id = i;
                    _getExprAll.Add(exprm);
                }
            }
            return _getExprAll;
        }

        //gets an expression by index; past the end an empty expression is returned
        public CompoundExprStr getExprAll(int which)
        {
            if (which <= getExprAll().Count - 1)
                return getExprAll()[which];
            return new CompoundExprStr("");
        }

        public CompoundExprStr getExpr(int which)
        {
            return getExprAll(which);
        }

        //gets the terms after the term with this id
        public string getRemainingExpr(int id)
        {
            bool found = false;
            string holder = "";
            foreach (CompoundExprStr ys in getExprAll())
            {
                if (ys.id == id) { found = true; }
                else if (found) { holder += ys.str; }
            }
            return holder;
        }

        public string getRemainingExpr(CompoundExprStr startTerm)
        {
            return getRemainingExpr(startTerm.id);
        }

        //gets the terms before startTerm, or every term if startTerm is not found
        public string getPrecedingExpr(CompoundExprStr startTerm)
        {
            string holder = "";
            foreach (CompoundExprStr ys in getExprAll())
            {
                if (ys.id == startTerm.id) { return holder; }
                holder += ys.str;
            }
            return holder;
        }

        //the sign or operator in front of the term after expr; "" for the last term
        public string get_nextOper(CompoundExprStr expr)
        {
            if (expr.id + 1 < numberOfTerms)
                return getExpr(expr.id + 1).oper;
            return "";
        }

        //first term holding var; with var "" the first term with no variable
        public CompoundExprStr getExprWithVar(string var)
        {
            int id = getExprWithVarId(var);
            return id < 0 ? new CompoundExprStr("") : getExpr(id);
        }

        public int getExprWithVarId(string var)
        {
            foreach (CompoundExprStr xs in getExprAll())
            {
                if (var == "" ? !xs.hasVariable() : xs.hasVariable(var))
                    return xs.id;
            }
            return -1;
        }

        public int numberOfTermsContainingVar(string var)
        {
            return getExprAll().Count(xs => xs.hasVariable(var));
        }

        public int fractionCount
        {
            get { return getExprAll().Count(xs => xs.IsFraction); }
        }

        public ArrayList identifyAllRootsInside()
        {
            ArrayList outVal = new ArrayList();
            foreach (CompoundExprStr xs in getExprAll())
                outVal.AddRange(xs.identifyAllRootsInside());
            return outVal;
        }

        /// <summary>
        /// Writes each term over the divisor, for example 2x+4 by 2 gives 2x/(2)+4/(2). A term
        /// that starts with "*" is a further factor of the term before it, so it joins that term
        /// and the product is divided once. A term that is a fraction is put in parentheses
        /// first, as "a/b/c" reads a/(b/c): x/2 by 1/2 gives (x/2)/(1/2). eachExpr is false at
        /// every call site.
        /// </summary>
        public string divideEachTerm(CompoundExprStr by, bool eachExpr = false)
        {
            string result = "";
            string piece = "";
            foreach (CompoundExprStr xs in getExprAll())
            {
                if (xs.str.StartsWith("*") && piece != "")
                {
                    piece += xs.str;
                    continue;
                }
                if (piece != "")
                    result += overDivisor(piece, by);
                piece = xs.str;
            }
            if (piece != "")
                result += overDivisor(piece, by);
            return result;
        }

        private static string overDivisor(string piece, CompoundExprStr by)
        {
            if (new CompoundExprStr(piece).IsFraction)
                piece = Regex.Replace(piece, @"^([+-]?)(.*)$", "$1($2)");
            return piece + "/(" + by.str + ")";
        }

        #endregion

        #region predicates

        //true if any term is compound (has factors, radicals, abs or special parts)
        public bool isCompound
        {
            get
            {
                if (hasParen || hasRadical || hasABS || hasSpecial)
                {
                    foreach (CompoundExprStr ys in getExprAll())
                    {
                        if (ys.IsCompound) { return true; }
                    }
                }
                return false;
            }
        }

        // A polynomial counts as zero or one only when it is that single term; "x-x" does not count.
        public bool isZero()
        {
            return (this.numberOfTerms == 1 && this.getExpr(0).isZero());
        }

        public bool isOne()
        {
            return (this.numberOfTerms == 1 && this.getExpr(0).isOne());
        }

        //the sign of the first term
        public bool isNegative
        {
            get { return getExpr(0).isNegative; }
        }

        public bool isPolynomial
        {
            get
            {
                foreach (CompoundExprStr xs in getExprAll())
                { if (!xs.isPolynomial) { return false; } }
                return true;
            }
        }

        //a single term that is a fraction
        public bool isFraction()
        {
            return numberOfTerms == 1 && getExpr(0).IsFraction;
        }

        public bool isNumericFraction()
        {
            return isFraction() && !hasVariable();
        }

        public bool hasFractionExpr()
        {
            return getExprAll().Any(xs => xs.IsFraction);
        }

        public bool isSingleVariableOnly
        {
            get { return numberOfTerms == 1 && getExpr(0).isSimpleVarOnly(); }
        }

        //a single term made only of polynomial factors, such as (x+1)(x-2)
        public bool hasPolyFactorsOnly
        {
            get
            {
                if (numberOfTerms != 1) return false;
                CompoundExprStr xs = getExpr(0);
                return !xs.IsFraction && xs.numerator.FactorCount > 0 && xs.numerator.isPolynomial;
            }
        }

        public bool hasVarInDenom(string var)
        {
            foreach (CompoundExprStr xs in getExprAll())
            {
                if (xs.hasVarInDenom(var))
                { return true; }
            }
            return false;
        }

        public bool hasVarInDenom()
        {
            if (hasFraction)
            {
                foreach (CompoundExprStr xs in getExprAll())
                {
                    if (xs.hasVarInDenom())
                    { return true; }
                }
            }
            return false;
        }

        //every denominator that holds a variable is a lone variable part with no factors, as in 3/x
        public bool denomIsVariableOnly()
        {
            foreach (CompoundExprStr xs in getExprAll())
            {
                if (xs.hasVarInDenom() && (xs.denominator.FactorCount > 0 ||
                    Math.Abs(xs.denominator.frontTerm.valu.ToDouble()) != 1))
                    return false;
            }
            return hasVarInDenom();
        }

        public bool hasImagInDenominator()
        {
            if (hasFraction)
            {
                foreach (CompoundExprStr xs in getExprAll())
                {
                    if (xs.denominator.hasVariable("i"))
                    { return true; }
                }
            }
            return false;
        }

        public bool hasRadicalInDenom()
        {
            if (hasFraction)
            {
                foreach (CompoundExprStr xs in getExprAll())
                {
                    if (xs.denominator.hasRadical)
                    { return true; }
                }
            }
            return false;
        }

        public bool hasRadicalInNum()
        {
            if (hasRadical)
            {
                foreach (CompoundExprStr xs in getExprAll())
                {
                    if (xs.numerator.hasRadical)
                    { return true; }
                }
            }
            return false;
        }

        //a square root raised to a power, such as (√x)^2
        public bool HasSquaredRootWithPower()
        {
            if (!hasRadical) return false;
            foreach (CompoundExprStr xs in getExprAll())
            {
                foreach (FactorStr f in xs.numerator.getFactors().Concat(xs.denominator.getFactors()))
                {
                    if (f.isRadicalFactor() && f.power.isNotOne && new RadicalTermStr(f.str).index == 2)
                        return true;
                }
            }
            return false;
        }

        //a radical whose inside holds a trig, log or other special part
        public bool hasSpecialInRoot()
        {
            if (!hasRadical || !hasSpecial) return false;
            foreach (string inside in identifyAllRootsInside())
            {
                if (hasSpecialStatic(inside)) return true;
            }
            return false;
        }

        //returns true if an expression has a fraction exponent
        public bool hasFracExp()
        {
            bool fracExp = false;
            if (hasExponent() && hasFraction)
            {
                foreach (CompoundExprStr xs in getExprAll())
                {
                    fracExp = (fracExp || xs.hasFracExp());
                }
            }
            return fracExp;
        }

        // Unlike hasFracExp, this does not ask for a "/" in the text, so a decimal exponent such
        // as x^0.5^ is read by each term as well.
        public bool hasFracExpNew()
        {
            return hasExponent() && getExprAll().Any(xs => xs.hasFracExp());
        }

        public bool hasTrigExpr
        {
            get { return hasTrig && getExprAll().Any(xs => xs.hasTrigFactor()); }
        }

        public bool HasInverseTrig()
        {
            return hasArc;
        }

        public bool hasVarInTrig(string var)
        {
            return getExprAll().Any(xs => xs.hasVarInTrig(var));
        }

        public bool hasVarInLog(string var)
        {
            return getExprAll().Any(xs => xs.hasVarInLogFactor(var));
        }

        public bool hasVarInLn(string var)
        {
            return logFactorMatches(f => f.hasVariable(var) && new LogTermStr(f.str).baseIdent == "e");
        }

        public bool hasVarInLogBase(string var)
        {
            return logFactorMatches(f => new ExprStr(new LogTermStr(f.str).baseIdent).hasVariable(var));
        }

        private bool logFactorMatches(Func<FactorStr, bool> test)
        {
            if (!hasLog) return false;
            foreach (CompoundExprStr xs in getExprAll())
            {
                foreach (FactorStr f in xs.numerator.getFactors().Concat(xs.denominator.getFactors()))
                {
                    if (f.isLogFactor() && test(f)) return true;
                }
            }
            return false;
        }

        public bool everyTermIsLog()
        {
            return numberOfTerms > 0 && getExprAll().All(xs => xs.isLogOnly());
        }

        //any term with no variable
        public bool HasNumericTerm()
        {
            return getExprAll().Any(xs => !xs.hasVariable());
        }

        public bool hasMixed()
        {
            return hasMixedNumber() && getExprAll().Any(xs => xs.IsMixedNumber());
        }

        //a mixed number, and no variable once the MIXED markers are taken out
        public bool HasMixedNumberNoVariable
        {
            get
            {
                return hasMixedNumber() && !new PolyStr(str.Replace("ENDMIXED", "").Replace("MIXED", "")).hasVariableNoConst;
            }
        }

        public bool HasMatrix()
        {
            return hasMatrix();
        }

        //the x term is negative, as in -2x+3y=6
        public bool HasNegativeX
        {
            get
            {
                int id = getExprWithVarId("x");
                return id >= 0 && getExpr(id).isNegative;
            }
        }

        //every term has the same degree in var
        public bool HasSameDegreeForEveryExpr(string var)
        {
            int degree = -2;
            foreach (CompoundExprStr xs in getExprAll())
            {
                int d = new PolyStr(xs.str).FindDegreeLagrange(var, 9);
                if (d < 0 || (degree != -2 && d != degree)) return false;
                degree = d;
            }
            return true;
        }

        #endregion

        #region comparing and combining

        /// <summary>
        /// Equal text, equal cleaned text, or, for polynomials with the same number of terms and
        /// no compound term, equal text once both are arranged. noCompound is false at every call
        /// site.
        /// </summary>
        public bool get_isEquivalentTo(CompoundPolyStr pol, bool noCompound = false)
        {
            if (str != "")
            {
                if (str == pol.str)
                    return true;
                var a = AlgStr.cleanIt(str, false, false);
                var b = AlgStr.cleanIt(pol.str, false, false);
                if (a == b)
                    return true;
                if ((pol.numberOfTerms == numberOfTerms) && !isCompound && !pol.isCompound)
                {
                    StepHolder arranged1 = new SimplePolyOper(str, new ProblemInfo(), false, false, false, false, false, true, false, false, false, false, false, false).ArrangePoly(false, true);
                    StepHolder arranged2 = new SimplePolyOper(pol.str, new ProblemInfo(), false, false, false, false, false, true, false, false, false, false, false, false).ArrangePoly(false, true);

                    if ((arranged1 != null) && (arranged1.last != ""))
                        a = new ExprStr(arranged1.last).replaceFrontPlus();
                    else a = replaceFrontPlus();
                    if ((arranged2 != null) && (arranged2.last != ""))
                        b = new ExprStr(arranged2.last).replaceFrontPlus();
                    else b = pol.replaceFrontPlus();

                    if (AlgStr.cleanIt(a, false, false) == AlgStr.cleanIt(b, false, false))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// As get_isEquivalentTo, then, failing that, compares the values of both sides at a few
        /// sample values of var.
        /// </summary>
        public bool get_isEquivalentToNew(CompoundPolyStr pol, string var)
        {
            if (get_isEquivalentTo(pol))
                return true;
            if (str == "" || pol.str == "")
                return false;
            int compared = 0;
            foreach (double x in new[] { -2.3, -0.7, 0.4, 1.3, 2.9 })
            {
                var vals = new System.Collections.Generic.Dictionary<string, double> { { var, x } };
                double y1 = new CompoundPolyStr(str).evaluate(vals);
                double y2 = new CompoundPolyStr(pol.str).evaluate(vals);
                // A point outside the domain of both sides is skipped.
                if (double.IsNaN(y1) && double.IsNaN(y2))
                    continue;
                if (double.IsNaN(y1) || double.IsNaN(y2) || Math.Abs(y1 - y2) > 1e-6 * Math.Max(1, Math.Abs(y1)))
                    return false;
                compared++;
            }
            return compared > 0;
        }

        /// <summary>
        /// Decides whether the terms should be combined into a single term. Unless forced, the
        /// terms are combined on trial; when that gives one term whose division would not be
        /// lost, the trial steps are kept in saveCombineTestSteps.
        /// </summary>
        public bool combineIt(bool forceCombine, bool forceDivide)
        {
            bool simple = false;
            if (forceCombine) // if its forced to combine
                simple = true;
            else if (forceDivide && this.hasVariable()) // statement forcing a divide out if it has long division
                simple = false;
            else if (numberOfTerms > 1) // if there is more than one term
            {
                StepHolder combined = new CompoundPolyOper(str, Variables.GProbInfo, false, false, false, true).simplify();
                CompoundPolyStr compound = new CompoundPolyStr(combined.lastOrOriginal(str));
                if (compound.numberOfTerms == 1) // if the results are a single term
                {
                    CompoundExprStr comp1 = new CompoundExprStr(compound.str);
                    // see if the single term divided by 1 gives the same results, if so, don't combine terms .. or else the division will be lost
                    if (comp1.divideItOut(forceDivide))
                        simple = false;
                    else
                    {
                        simple = true;
                        if (combined.last != "")
                            saveCombineTestSteps = combined;
                    }
                }
                else// if the terms aren't combined into a single term, stop.
                    simple = true;
            }
            else// if there is a single term, stop
                simple = false;

            return simple;
        }

        #endregion
    }
}
