/*
 * Wraps an expression string and answers questions about its shape. On first use it splits the
 * string into a numerator and a denominator CompoundFactorStr and delegates most queries to them.
 * Both parts and the term count are built lazily and cached, and the cached values are never
 * recomputed. Members such as IsFraction, isPolynomial and divideItOut combine those parts with
 * quick text checks on str. Rewriting members such as invert, cleanExpr and changeSign return new
 * strings or new instances and assign nothing in this one.
 */
using System;
using System.Collections;
using System.Linq;
using Irony.Parsing;
using System.Windows;

namespace Solver
{
    using Dbg = System.Diagnostics.Debug;

    class CompoundExprStr : ExprBase
    {
        /// <summary>
        /// -1 marks the count as not yet taken; the first read of numberOfTerms fills it from str
        /// and later reads reuse it.
        /// </summary>
        private int _numberOfTerms = -1;

        /// <summary>
        /// Built on first access from the base class's numerator and denominator text and kept for
        /// the life of the instance.
        /// </summary>
        private CompoundFactorStr _numerator;
        private CompoundFactorStr _denominator;

        /// <summary>
        /// Roots of the numerator come first, then those of the denominator, with repeats kept.
        /// </summary>
        public ArrayList identifyAllRootsInside()
        {
            ArrayList outVal = new ArrayList();
            foreach (string x in (numerator.identifyAllRootsInside()))
            {
                outVal.Add(x);
            }
            foreach (string x in (denominator.identifyAllRootsInside()))
            {
                outVal.Add(x);
            }
            return outVal;
        }
        public bool isNumber()
        {
            bool text = false;
            // A fraction never counts as a number here, even when it has no variable.
            if (isPolynomial && !hasVariable() && !IsFraction)
            {
                text = true;
            }
            return text;
        }
        public bool hasNegExp
        {
            get
            {
                if (numerator.hasNegExp() || denominator.hasNegExp())
                {
                    return true;
                }
                return false;
            }
        }
        public CompoundExprStr changeSign()
        {
            return new CompoundExprStr(changeSignStr());
        }

        public int numberOfTerms
        {
            get
            {
                if (_numberOfTerms == -1)
                {
                    _numberOfTerms = PolyBase.numberOfTermsStatic(str);
                }
                return _numberOfTerms;
            }
        }

        public bool hasExp
        {
            get
            {
                // The caret must sit after index 0; one at the very start is not counted.
                if (this.str.IndexOf("^") > 0)
                    return true;
                else
                    return false;
            }
        }
        public bool IsFraction
        {
            get
            {
                // A slash at index 0, a MIXED-prefixed mixed number, or text whose denominator
                // part is empty is not a fraction.
                if ((this.str.IndexOf("/") > 0) && (!IsMixedNumber()))
                {
                    if (this.denominator.str != "")
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }
        public bool isCompoundFraction
        {
            get
            {
                // Returns true as soon as any factor's inside contains a fraction, with the
                // numerator checked first; a non-fraction returns false without looking at its
                // factors.
                if (IsFraction)
                {
                    foreach (FactorStr f1 in numerator.getFactors())
                    {
                        if (f1.insideParen.hasFraction)
                        {
                            return true;
                        }
                    }
                    foreach (FactorStr f1 in denominator.getFactors())
                    {
                        if (f1.insideParen.hasFraction)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool hasOuterParen()
        {
            // True for a lone parenthesized factor with power one and unit front terms on both
            // sides, so (x+1) qualifies but 2(x+1) and (x+1)^2 do not.
            if (numerator.FactorCount == 1 && denominator.FactorCount == 0 && numerator.frontTerm.isOne && denominator.frontTerm.isOne && !numerator.getFactor(0).power.isNotOne)
            {
                return true;
            }
            return false;
        }

        public bool isPolynomial
        {
            get
            {
                // Only the first variable from getVar(0) is tested. A radical or log holding it,
                // any trig, the variable in the denominator or an exponent, or any log/ln rules it
                // out. A factor-free expression whose front part is not a monomial fails, as does
                // a numerator that is not a polynomial. A numeric denominator, as in (x+1)/2, is
                // not rejected by these checks.
                bool polynomial = true;
                string var = getVar(0);

                if (var != "")
                {
                    if (hasVarInRadical() || hasVarInLogFactor(var) || this.hasTrig || hasVarInDenom(var) || hasVarInExp(var) || hasLogOrLn) { polynomial = false; }

                }

                if (numerator.FactorCount == 0 && denominator.FactorCount == 0 && this.frontExpr.isMonomial == false)
                {
                    polynomial = false;
                }


                if (polynomial && !numerator.isPolynomial)
                {
                    polynomial = false;
                }
                return polynomial;
            }
        }

        public string strF
        {
            get
            {
                if (IsFraction)
                { return str; }
                else
                { return str; }

            }
        }

        public int getExprWidth()
        {
            int width = 0;
            // For a fraction the width is the longer of the numerator and denominator texts, e.g.
            // 3 for numerator text x+1 over 2; otherwise it is the full string length.
            if (IsFraction)
            {
                if (denominator.str.Length > numerator.str.Length)
                { width = denominator.str.Length; }
                else
                { width = numerator.str.Length; }
            }
            else
            {
                width = str.Length;
            }
            return width;
        }

        public bool isNegOne()
        {
            if (numerator.FactorCount == 0 && numerator.frontTerm.isNegOne && denominator.FactorCount == 0 && denominator.frontTerm.isOne)
            {
                return true;
            }
            return false;

        }

        public bool isMiddleDivision()
        {
            if (checkMiddleDivision() == "÷")
            { return true; }
            else
            { return false; }

        }

        public string checkMiddleDivision()
        {
            // Only a multi-level expression is checked: its denominator is reparsed and that
            // part's own division sign is returned, so ÷ there marks a middle division.
            if (isMultiLevel == true)
            {
                CompoundExprStr test = new CompoundExprStr(denominator.str);
                return test.divSymbol;
            }
            return "";
        }


        public bool isOne()
        {
            if (numerator.FactorCount == 0 && numerator.frontTerm.isOne && denominator.FactorCount == 0 && denominator.frontTerm.isOne)
            {
                return true;
            }
            return false;
        }

        public bool isZero()
        {
            // Contains("0") is a quick precheck. After it, either a bare zero front term over one,
            // or a single factor whose inside is zero, counts as zero.
            if (str.Contains("0"))
            {
                if (numerator.FactorCount == 0 && numerator.frontTerm.isZero && denominator.FactorCount == 0 && denominator.frontTerm.isOne)
                {
                    return true;
                }
                else if (numSingleFactOnly() && numerator.getFactor(0).insideParen.IsZero())
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool isLogOnly()
        {
            // The text must start with @log, bare or signed, and end with &.
            if (str.StartsWith("+@log") || str.StartsWith("@log") || str.StartsWith("-@log"))
            {
                if (str.EndsWith("&"))
                {
                    return true;
                }
            }
            return false;
        }

        public bool isInt()
        {
            if (isNumber() && !hasVariable() && !hasDecimal() && !hasABS && !hasTrig && !hasRadical && !hasFraction)
            {
                return true;
            }
            return false;
        }

        public bool hasFracExp()
        {
            // Fractional exponents are searched only when the text has a ^ after index 0.
            return hasExp && (numerator.hasFracExp() || denominator.hasFracExp() || frontExpr.hasFracExp);
        }
        /// <summary>
        /// Decides whether a fraction with a multi-term numerator over a denominator made only of a
        /// front term should be divided term by term. The early returns reject numerators
        /// containing ABCDF or fractional exponents, non-fractions, denominators with radical
        /// sub-variables, and numerators with radical factors. When the other conditions hold,
        /// (4+6)/2 passes, while (x+2)/3 passes only with forceDivide because its numerator has a
        /// variable.
        /// </summary>
        public bool divideItOut(bool forceDivide)
        {
            if (numerator.str.IndexOf("ABCDF") >= 0)
            {
                return false;
            }
            if (numerator.hasFracExp() || denominator.hasFracExp())
            {
                return false;
            }
            if (!IsFraction || denominator.hasRadicalSubVars()) { return false; }

            if (numerator.hasRadicalFactor() && (!(numerator.FactorCount == 1 && numerator.hasRadicalFactor())))
            {
                return false;
            }


            // Every listed condition must hold. A leading * operator, an exponent on the factor,
            // or a denominator with factors gives false even with forceDivide.
            if (IsCompound && IsFraction && denominator.FactorCount == 0 && !numerator.getFactor(0).power.hasVariable() && oper != "*" && !numerator.hasRadicalFactor() && numerator.getFactor(0).insideParen.numberOfTerms > 1 && !numerator.getFactor(0).power.isNotOne)
            {
                if (forceDivide == true) { return true; }

                if (!numerator.hasVariable() && !numerator.hasRadical)
                {
                    return true;
                }
                return false;

            }
            return false;
        }

        public bool hasTrigFactor()
        {
            if (numerator.hasTrigFactor() || denominator.hasTrigFactor())
                return true;
            else
                return false;
        }

        public bool hasLogFactor()
        {
            // The hasLog text check skips walking the factors when no log appears.
            if (hasLog)
            {
                if (numerator.hasLogFactor() || denominator.hasLogFactor())
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool hasVarInLogFactor(string var)
        {
            // Both the variable name and "log" must appear in the text before the factors are
            // searched.
            if (str.Contains(var) && str.Contains("log"))
            {
                if (numerator.hasVarInLogFactor(var) || denominator.hasVarInLogFactor(var))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        internal bool hasFractionInside
        {
            get
            {
                if (numerator.hasFraction || denominator.hasFraction)
                {
                    return true;
                }
                return false;
            }
        }

        internal CompoundFactorStr numerator
        {
            get
            {
                if (_numerator == null)
                {
                    _numerator = new CompoundFactorStr(getNumerator);
                }
                return _numerator;
            }
        }

        internal CompoundFactorStr denominator
        {
            get
            {
                if (_denominator == null)
                {
                    _denominator = new CompoundFactorStr(getDenominator);
                }
                return _denominator;
            }
        }

        public CompoundExprStr getExprExceptVar(string var)
        {
            string numerPart = null;
            string denomPart = null;
            string exceptVar = null;

            numerPart = numerator.getExprExceptVar(var);
            exceptVar = numerPart;
            // The denominator part is appended only for a fraction whose denominator still has
            // text after removing the variable; otherwise the numerator part alone is used.
            if (IsFraction)
            {
                denomPart = denominator.getExprExceptVar(var);
                if (denomPart != "")
                {
                    exceptVar = numerPart + "/" + denomPart;
                }
            }
            return new CompoundExprStr(exceptVar);

        }

        public bool hasVarInDenom()
        {
            if (denominator.hasVariable()) { return true; }

            return false;
        }
        public bool hasVarInDenom(string var)
        {
            if (denominator.hasVariable(var)) { return true; }
            return false;
        }

        public bool hasABSDenominator()
        {
            if ((denominator.FactorCount == 1) && (denominator.getFactor(0).isAbsFactor()))
                return true;
            return false;
        }

        public bool hasRadicalDenominator()
        {
            if ((denominator.FactorCount == 1) && (denominator.getFactor(0).isRadicalFactor()))
                return true;
            return false;
        }

        public bool hasVarInTrig(string var)
        {
            if (numerator.hasVarInTrigFactor(var) || denominator.hasVarInTrigFactor(var))
                return true;
            return false;
        }

        public FrontExprStr frontExpr
        {
            get
            {
                // Joins the two front terms as numerator/denominator. Fronts +2 and 3 give +2/3, a
                // missing numerator front gives +1/3, a missing denominator front gives +2, and
                // two empty fronts give +.
                string o = "";
                if (numerator.frontTerm.str != "")
                {
                    o = numerator.frontTerm.str;
                    if (denominator.frontTerm.str != "")
                    {
                        o = o + "/" + denominator.frontTerm.str;
                    }
                }
                else if (denominator.frontTerm.str != "")
                {
                    o = o + "+1" + "/" + denominator.frontTerm.str;
                }
                else
                {
                    o = "";
                }
                if (o == "")
                {
                    o = "+";
                }

                return new FrontExprStr(o);
            }
        }

        public bool numFrontOnly()
        {
            if (numerator.frontTermOnly() == true && denominator.frontTerm.isOne == true && denominator.FactorCount == 0)
            {
                return true;
            }
            return false;
        }

        public bool numSingleFactOnly()
        {
            if (numerator.singleFactorOnly() && denominator.frontTerm.isOne && denominator.FactorCount == 0)
            {
                return true;
            }
            return false;
        }

        public bool denSingleFactOnly()
        {
            if (denominator.singleFactorOnly() && numerator.frontTerm.isOne && numerator.FactorCount == 0)
            {
                return true;
            }
            return false;
        }

        public bool denFrontOnly()
        {
            if (denominator.frontTermOnly() && numerator.frontTerm.isOne && numerator.FactorCount == 0)
            {
                return true;
            }
            return false;
        }

        public bool hasCombination()
        {
            // Only a C after index 0 counts; the same rule applies to P below.
            if (str.IndexOf("C") > 0) { return true; }
            return false;
        }

        public bool hasPermutation()
        {
            if (str.IndexOf("P") > 0) { return true; }
            return false;
        }

        public RadicalTermStr getRootFactor()
        {
            // Only numerator factors are searched; the first radical factor is returned, and an
            // empty RadicalTermStr is returned when none is found.
            foreach (FactorStr f1 in numerator.getFactors())
            {
                if (f1.isRadicalFactor())
                {
                    return new RadicalTermStr(f1.str);
                }
            }
            return new RadicalTermStr();
        }

        public bool hasRadicalFactor()
        {
            if (numerator.hasRadicalFactor() || denominator.hasRadicalFactor())
            {
                return true;
            }
            return false;
        }

        public bool isOnlyRoot()
        {
            if (numerator.FactorCount == 1 && numerator.hasRadicalFactor() && denominator.FactorCount == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flips numerator and denominator, keeping the numerator's sign in front and dropping a
        /// new denominator of 1. Numerator -2 over denominator 5 gives -5/2, a bare -2 gives -1/2,
        /// and +1 stays +1. With doAbs set, the result is returned without its sign.
        /// </summary>
        public string invert(bool doAbs)
        {
            string outStr = null;
            if (denominator.str != "")
            {
                outStr = numerator.oper + denominator.str;
                if (numerator.removeFrontOper() != "1")
                {
                    outStr = outStr + "/" + numerator.removeFrontOper();
                }
            }
            else if (numerator.removeFrontOper() != "1")
            {
                outStr = numerator.oper + "1/" + numerator.removeFrontOper();
            }
            else
            {
                outStr = numerator.oper + "1";
            }
            if (doAbs == true)
            {
                return (new CompoundExprStr(outStr)).absNoSign();
            }
            else
            {
                return (new CompoundExprStr(outStr)).str;
            }
        }

        public string cleanExpr()
        {
            string outStr = null;
            string numer = null;
            string denom = null;
            // Text containing <X> after index 0 is returned as is; otherwise both parts are
            // prepared and a +1 denominator is dropped.
            if (str.IndexOf("<X>") > 0)
            {
                outStr = str;
            }
            else
            {
                numer = numerator.prepFactor();
                denom = denominator.prepFactor();
                if (denom == "+1")
                {
                    outStr = numer;
                }
                else
                {
                    outStr = numer + "/" + denom;
                }
            }
            return outStr;
        }

        public bool hasInsideTerms
        {
            get
            {
                if (numerator.hasInsideTerms || denominator.hasInsideTerms) { return true; }
                else { return false; }
            }
        }

        public bool isSimpleVarOnly()
        {
            // Matches a single variable with coefficient 1 or -1 and power one, such as x or -x;
            // compound or fractional text is rejected at once.
            if (!IsCompound && !IsFraction)
            {
                MonomialStr m1 = numerator.frontTerm;
                if (!m1.valu.hasFracExp && !m1.valu.hasVarInExp() && Math.Abs(m1.valu.ToDouble()) == 1 && m1.varList().Count == 1 && !m1.getPower(m1.varList(0), 1).isNotOne)
                {
                    return true;
                }
            }
            return false;
        }

        public bool isSimpleSquaredVarOnly()
        {
            if (!IsCompound && !IsFraction)
            {
                // Same test as isSimpleVarOnly, except the power must be squared, as in -y^2.
                MonomialStr m1 = numerator.frontTerm;
                if (!m1.valu.hasFracExp && !m1.valu.hasVarInExp() && Math.Abs(m1.valu.ToDouble()) == 1 && m1.varList().Count == 1 && m1.getPower(m1.getVar(0), 1).isSquared())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The top-level division sign, "/" or "÷" (explicit division); "" when there is none.
        /// </summary>
        public string divSymbol
        {
            get
            {
                // The division sign is the character right after the numerator text; if the
                // numerator covers the whole string there is no sign.
                string num = getNumerator;
                return num.Length < str.Length ? str[num.Length].ToString() : "";
            }
        }

        /// <summary>
        /// The bracket the expression uses around its inner part: "(" unless only square brackets
        /// appear (same rule as FactorStr.getOpenParenType).
        /// </summary>
        public string getOpenParen
        {
            get
            {
                if (str.IndexOf("(") < 0 && str.IndexOf("[") >= 0)
                {
                    return "[";
                }
                return "(";
            }
        }

        public string getCloseParen
        {
            get
            {
                // Mirrors getOpenParen: ] only when no ) appears and ] does.
                if (str.IndexOf(")") < 0 && str.IndexOf("]") >= 0)
                {
                    return "]";
                }
                return ")";
            }
        }

        public bool IsMixedNumber()
        {
            // The prefix MIXED, bare or after +, - or *, marks a mixed number.
            return this.str.StartsWith("MIXED") | this.str.StartsWith("+MIXED") | this.str.StartsWith("-MIXED") | this.str.StartsWith("*MIXED");
        }


        /// <summary>
        /// Only the base class stores the text; the numerator, denominator and term count are
        /// filled in lazily on first use.
        /// </summary>
        public CompoundExprStr(string inTxt)
            : base(inTxt)
        {

        }

        public CompoundExprStr()
            : base()
        {

        }
    }
}
