/*
 * Represents algebraic expressions, factors and fractions as plain strings and answers questions
 * about them by scanning characters or by splitting them into numerator and denominator
 * MonomialStr parts. ExprStr and FractionStr build those parts from the inherited getNumerator and
 * getDenominator. ExprStr caches both parts; FractionStr caches only the numerator. Most
 * predicates first do a cheap text test, such as looking for "^" or "/", and only then ask the
 * parts. FactorStr reads exponents as text between a pair of '^' markers and tracks bracket depth
 * with counters, with '@'…'&' spans, '|' and '~' handled separately. The two convertDecFrac
 * methods turn a decimal into a fraction by trying every denominator from 2 to 100 and reducing
 * the first match through SimpleExprOper.
 */
using System;
using Solver.Core;
using Solver.General;
using Solver.Input;

namespace Solver
{
    /// <summary>
    /// String-held expression whose numerator and denominator are built once from str and then
    /// reused; later assignments to str, as in cleanFraction, do not rebuild the cached parts.
    /// </summary>
    public class ExprStr : ExprBase
    {
        //expression stored as a string

        private MonomialStr _numm;
        private MonomialStr _denm;

        public ExprStr(string inTxt)
        {
            str = inTxt;
        }

        public ExprStr()
        {
        }

        /// <summary>
        /// Wraps str in "&lt;F&gt;" and "&lt;f&gt;" only when IsFraction holds; any other
        /// expression comes back unchanged.
        /// </summary>
        public string strF
        {
            get
            {
                if (IsFraction)
                {
                    return "<F>" + str + "<f>";
                }
                return str;
            }
        }

        /// <summary>
        /// Finds the fraction j/i, with i from 2 to 100, whose value rounded to rv places equals
        /// the fractional part, and returns it as an improper fraction. For example, "0.75" gives
        /// remainder 0.75; at i=4 the bound is Convert.ToInt32(3)+1=4 and j=3 matches, giving
        /// "+3/4". For "2.5", i=2 and j=1 match and give 2*2+1, that is "+5/2". The sign comes from
        /// isNegative because dbl_noNeg is absolute. A whole number returns its rounded text, and
        /// no match returns an empty ExprStr.
        /// </summary>
        public ExprStr convertDecFrac()
        {
            var i = 0L;
            var j = 0L;
            string wholePart = null;
            var remainder = 0.0;
            string fraction = null;
            var rv = Variables.GRoundVar;
            // At least three decimal places are used even when the global rounding setting is
            // smaller.
            if ((rv < 3)) rv = 3;
            var dbl_noNeg = Math.Abs(Math.Round(Convert.ToDouble(str), rv));
            if ((Convert.ToString(dbl_noNeg).IndexOf(".") >= 0))
            {
                if ((Math.Round(Math.Abs(dbl_noNeg), rv) == 1f))
                {
                    if ((Convert.ToDouble(str) > 0))
                    {
                        fraction = "+1";
                    }
                    else
                    {
                        fraction = "-1";
                    }
                    return new ExprStr(fraction);
                }
                var placesAfter_ = Convert.ToString(dbl_noNeg).Split(".".ToCharArray());
                wholePart = placesAfter_[0];
                var wsFirstTwo_ = placesAfter_[1];
                // Only the part after the point is searched; the whole part is folded back into
                // the numerator as i*wholePart + j.
                remainder = dbl_noNeg - Convert.ToDouble(wholePart);

                i = 2;
                while ((i <= 100))
                {
                    j = 1;
                    // The upper bound for j is the remainder scaled to i, plus one. Because
                    // Convert.ToInt32 rounds, the candidate just above the exact value is still
                    // tried.
                    while ((j <= Convert.ToInt32(remainder * i) + 1))
                    {
                        // Both sides are rounded to rv places and narrowed to float before
                        // comparing, so values that agree only to that precision count as equal.
                        if ((Convert.ToSingle(Math.Round(Convert.ToDouble(j) / Convert.ToDouble(i), rv)) ==
                             Convert.ToSingle(Math.Round(remainder, rv))))
                        {
                            fraction = Convert.ToString(i * Convert.ToDouble(wholePart) + j) + "/" + Convert.ToString(i);
                            if ((isNegative))
                            {
                                fraction = "-" + fraction;
                            }
                            else
                            {
                                fraction = "+" + fraction;
                            }
                            // The fraction found is passed through reduce; a non-empty result
                            // replaces it, so 50/100 would come back in lowest terms.
                            var a = new SimpleExprOper(fraction, Variables.GProbInfo, false, false, false, false);
                            var sh = a.reduce();
                            if ((sh.last != ""))
                            {
                                fraction = sh.last;
                            }
                            return new ExprStr(fraction);
                        }
                        j = j + 1;
                    }

                    i = i + 1;
                }
            }
            else
            {
                //whole number
                return new ExprStr(Convert.ToString(Math.Round(Convert.ToDouble(str))));
            }
            return new ExprStr("");
        }

        /// <summary>
        /// For a fraction with no decimal point, every "/" becomes ".0/" before PolyOper simplifies
        /// it, so the numerator carries a decimal point; for example "3/4" is simplified as
        /// "3.0/4". A fraction that already has a decimal is simplified as is, and anything that is
        /// not a fraction is copied unchanged.
        /// </summary>
        public ExprStr convertToDec()
        {
            if (IsFraction)
            {
                if ((!hasDecimal()))
                {
                    var p = new PolyOper(str.Replace("/", ".0/"), Variables.GProbInfo);
                    return new ExprStr(p.simplify(false).last);
                }
                return new ExprStr(new PolyOper(str, Variables.GProbInfo).simplify(false).last);
            }
            return new ExprStr(str);
        }

        public MonomialStr numerator
        {
            get
            {
                // Built on first access from getNumerator and kept in _numm afterwards.
                return (_numm ?? (_numm = new MonomialStr(getNumerator)));
            }
        }

        public MonomialStr denominator
        {
            get
            {
                // An empty str gives a fresh empty MonomialStr each time and leaves _denm unset,
                // so a later non-empty str can still build and cache it.
                if (str != "")
                {
                    if ((_denm == null))
                    {
                        _denm = new MonomialStr(getDenominator);
                    }
                    return _denm;
                }
                return new MonomialStr("");
            }
        }

        /// <summary>
        /// A bare "+" or "-" counts as a monomial. Otherwise the first check that finds a variable
        /// in a denominator, an exponent, an absolute value or a radical, or that finds a
        /// fractional or negative exponent, makes it false.
        /// </summary>
        public bool isMonomial
        {
            get
            {
                bool a;
                if (((str == "-") | (str == "+")))
                {
                    a = true;
                }
                else if (HasVarInDenom())
                {
                    a = false;
                }
                else if (hasVarInExp())
                {
                    a = false;
                }
                else if (hasVarInABS())
                {
                    a = false;
                }
                else if (hasVarInRadical())
                {
                    a = false;
                }
                else if (hasFracExp)
                {
                    a = false;
                }
                else if (hasNegExp)
                {
                    a = false;
                }
                else
                {
                    a = true;
                }
                return a;
            }
        }

        public bool IsFraction
        {
            get
            {
                // The non-short-circuit & always evaluates denominator, so the denominator is
                // built and cached even when str has no "/".
                return ((str.Contains("/")) & (denominator.str != ""));
            }
        }

        public bool HasVarInDenom(string var)
        {
            // A slash at index 0 does not count, so text such as "/x" is not treated as having a
            // variable in its denominator.
            return ((str.IndexOf('/') > 0) && (denominator.hasVariable(var)));
        }

        public bool HasVarInDenom()
        {
            return ((str.IndexOf('/') > 0) && (denominator.hasVariable()));
        }

        /// <summary>
        /// If the index does not parse as a short, TryParse leaves ind at 0 and that 0 is passed
        /// on.
        /// </summary>
        public bool isPerfectRoot(string index)
        {
            short ind;
            short.TryParse(index, out ind);
            return (isPerfectRoot(ind));
        }

        /// <summary>
        /// True only when both numerator and denominator are perfect roots for the same index.
        /// </summary>
        public bool isPerfectRoot(int index)
        {
            if ((numerator.isPerfectRoot(index)) && (denominator.isPerfectRoot(index)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string getPerfectRoot()
        {
            var @max = "0";
            // Takes whichever of the numerator's and denominator's highest powers
            // PowStr.getLargerExponent reports as larger. The text comparison below decides which
            // side it came from.
            var bcl = new PowStr(numerator.getMaxPower()).getLargerExponent(new PowStr(denominator.getMaxPower()));
            if ((numerator.getMaxPower() == bcl))
            {
                @max = numerator.getMaxPower();
            }
            else
            {
                @max = denominator.getMaxPower();
            }
            var bookOf = "";
            var xs = new ExprStr(@max);
            // When that power contains a variable, only the value of its numerator is kept; any
            // result containing "/" becomes an empty string.
            if ((xs.hasVariable()))
            {
                bookOf = xs.numerator.valu.str;
            }
            else
            {
                bookOf = @max;
            }
            if (bookOf.Contains("/"))
            {
                bookOf = "";
            }
            return bookOf;
        }

        /// <summary>
        /// Returns the reciprocal as text, keeping the numerator's sign in front. With numerator
        /// sign "-", unsigned part "2" and denominator "3", the result is "-3/2". When there is no
        /// denominator, the numerator goes under 1, so "+5" gives "+1/5". A unit numerator produces
        /// no "/", so "-1/3" gives "-3".
        /// </summary>
        public string Invert()
        {
            string ksNum = null;
            if ((denominator.str != ""))
            {
                ksNum = numerator.oper + denominator.str;
                if ((numerator.absNoSign() != "1"))
                {
                    ksNum = ksNum + "/" + numerator.absNoSign();
                }
            }
            else
            {
                //n over 1 fraction?
                ksNum = numerator.oper + "1";
                if ((numerator.absNoSign() != "1"))
                {
                    ksNum = ksNum + "/" + numerator.absNoSign();
                }
            }
            return ksNum;
        }

        public bool isNegOne()
        {
            return ((numerator.isNegOne) & (denominator.isOne));
        }

        /// <summary>
        /// Recognises the MIXED prefix either bare or after one '+', '-' or '*'.
        /// </summary>
        public bool isMixedNumber()
        {
            return ((str.StartsWith("MIXED")) | (str.StartsWith("+MIXED")) | (str.StartsWith("-MIXED")) |
                    (str.StartsWith("*MIXED")));
        }

        public bool isOne()
        {
            // An empty string is never one, even if its parts report one.
            return ((numerator.isOne) && (denominator.isOne) && (str != ""));
        }

        public bool isZero()
        {
            // Only the numerator is checked; a zero numerator makes the whole expression zero
            // whatever the denominator.
            return (numerator.isZero);
        }

        public ExprStr changeSign()
        {
            return new ExprStr(changeSignStr());
        }

        public bool isReducable
        {
            get
            {
                // A numerator or denominator that is only a sign, with no digits, cannot be
                // reduced.
                var r = true;
                if (((numerator.str == "+") | (numerator.str == "-")))
                {
                    r = false;
                }
                if (((denominator.str == "+") | (denominator.str == "-")))
                {
                    r = false;
                }
                return r;
            }
        }

        /// <summary>
        /// Rebuilds str from its parts in a normal form: a bare or missing numerator sign becomes
        /// an explicit 1; a denominator of "", "1", "+1" or "+" is dropped; the divider is "÷" when
        /// hasDivision holds and "/" otherwise. The result is stored back into str and returned.
        /// </summary>
        public string cleanFraction()
        {
            string numStr = null;
            var ss = "";

            numStr = numerator.str;

            if ((numerator.str == "-"))
            {
                numStr = numerator.str + "1";
            }

            if ((str == "+/+"))
            {
                ss = "+1";
            }
            else if ((str == "+/"))
            {
                ss = "+1";
            }
            else if ((str == "*/"))
            {
                ss = "*1";
            }

            if ((str == "+{+"))
            {
                ss = "+1";
            }
            else if ((str == "+{"))
            {
                ss = "+1";

            }
            else if ((str == "*{"))
            {
                ss = "*1";
            }

            if ((str.StartsWith("/")))
            {
                ss = "+1" + ss;
            }

            if ((numStr == "*"))
            {
                numStr = "*1";
            }
            if ((numStr == "+"))
            {
                numStr = "+1";
            }
            if ((numStr == ""))
            {
                numStr = "1";
            }

            // This branch and the one after it cover every denominator value, so ss is always
            // rebuilt here from numStr and the denominator.
            if (((denominator.str == "1") | (denominator.str == "") | (denominator.str == "+1") |
                 (denominator.str == "+")))
            {
                ss = numStr;
            }
            else if ((denominator.str != ""))
            {
                if ((hasDivision()))
                {
                    ss = numStr + "÷" + denominator.str;
                }
                else
                {
                    ss = numStr + "/" + denominator.str;
                }
            }

            var teo_ = new ExprStr(ss);
            // When a variable term has coefficient -1 and the text starts with "-1", the explicit
            // 1 is dropped; for example "-1x/2" becomes "-x/2".
            if ((teo_.numerator.vars != "" && teo_.numerator.valu.isNegOne && ss.StartsWith("-1")))
            {
                ss = "-" + ss.TrimStart(new[] {'-'}).TrimStart(new[] {'1'});
            }
            // Signs right after a divider are removed, as in "3/+4" becoming "3/4", before addplus
            // is applied and the result stored.
            str = new ExprStr(ss.Replace("/+", "/").Replace("÷+", "÷")).addplus();

            return str;
        }

        /// <summary>
        /// Joins the values of numerator and denominator, leaving the denominator out when its
        /// value text is "", "1" or "+1".
        /// </summary>
        public string valueStr()
        {
            string den = null;
            string ss = null;
            var num = numerator.valu.ToString();
            den = denominator.valu.ToString();
            ss = num;
            if (((den != "") & (den != "+1") & (den != "1")))
            {
                ss = ss + "/" + den;
            }
            return ss;
        }

        public ExprStr valueExprStr()
        {
            return new ExprStr(valueStr());
        }

        /// <summary>
        /// The parts are asked only when str contains "^"; without one the answer is false.
        /// </summary>
        public bool hasComplexExp
        {
            get
            {
                var s = false;
                if ((str.Contains("^")))
                {
                    s = (numerator.hasComplexExp || denominator.hasComplexExp);
                }
                return s;
            }
        }

        public bool hasFracExp
        {
            get
            {
                //flag for raising b to a fraction power to display in different form
                var s = false;
                // Needs both "^" and "/" in the text before the parts are checked, so an
                // expression with no slash is never flagged.
                if ((str.Contains("^")))
                {
                    if ((str.IndexOf("/") >= 0))
                    {
                        s = (s || numerator.hasFracExp() || denominator.hasFracExp() || numerator.valu.hasFracExp ||
                             denominator.valu.hasFracExp);
                    }
                }
                return s;
            }
        }



        public bool hasNegExp
        {
            get
            {
                var s = false;
                // The text must contain "^-" or "^(-"; the parts then decide whether a negative
                // exponent is really there.
                if (((str.IndexOf("^-") >= 0) | (str.IndexOf("^(-") >= 0)))
                {
                    s = (s || numerator.hasNegExp || denominator.hasNegExp);
                }
                return s;
            }
        }

        public bool hasExp
        {
            get
            {
                var s = false;
                // A caret at index 0 does not count, since the test is > 0.
                if ((str.IndexOf("^") > 0))
                {
                    s = (numerator.hasExp || denominator.hasExp);
                }
                return s;
            }
        }


        /// <summary>
        /// Only fractions longer than 8 characters are scanned. Each position i from 4 on is
        /// checked against the three characters just before it, str[i-3..i-1]. The result is true
        /// when that window is a closing-fraction tag by TagStr.isCloseFrac and str[i] is a
        /// variable.
        /// </summary>
        public bool hasTrailingVar()
        {
            //T_CMFRAC T_OPENFRAC
            TagStr tag = null;
            if ((IsFraction && str.Length > 8))
            {
                var i = 4;
                while ((i <= str.Length - 1))
                {
                    tag = new TagStr(str.Substring(i - 3, 3));
                    var kjd = str[i];
                    if ((isVariable(kjd) && tag.isCloseFrac()))
                    {
                        return true;
                    }
                    i = i + 1;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same scan as hasTrailingVar, but from the first match on it collects every
        /// remaining character, variable or not, and returns them; with no match it returns "".
        /// </summary>
        public string getTrailingVar()
        {
            var mj = false;
            var bsOo = "";
            TagStr tag = null;
            if ((IsFraction && str.Length > 8))
            {
                var i = 4;
                while ((i <= str.Length - 1))
                {
                    tag = new TagStr(str.Substring(i - 3, 3));
                    var udl = str[i];
                    if ((isVariable(udl) && tag.isCloseFrac()))
                    {
                        mj = true;
                    }
                    if ((mj == true))
                    {
                        bsOo = bsOo + udl;
                    }
                    i = i + 1;
                }
            }
            return bsOo;
        }

        /// <summary>
        /// A numerator that is only a sign becomes an explicit ±1. The denominator's own part
        /// without var is added after "/" only for a fraction.
        /// </summary>
        public string getExprExceptVar(string var)
        {
            string wozc = null;
            wozc = numerator.getExprExceptVar(var);
            if ((wozc == "-"))
            {
                wozc = "-1";
            }
            if ((wozc == "+"))
            {
                wozc = "+1";
            }
            if ((IsFraction))
            {
                wozc = wozc + "/" + denominator.getExprExceptVar(var);
            }
            return wozc;
        }


        public string coefficient
        {
            get
            {
                return valueStr();
            }
        }

        public ExprStr coefficientExprStr
        {
            get
            {
                return valueExprStr();
            }
        }


        /// <summary>
        /// Keeps only the variable parts. The denominator is left out when it is empty or is "1"
        /// once leading '+' signs are trimmed.
        /// </summary>
        public string frontTermNoCoefficient
        {
            get
            {
                string num = numerator.vars;
                string den = denominator.vars;
                string asLe_ = num;
                if (((den != "") && (den.TrimStart(new[] {'+'}) != "1")))
                {
                    asLe_ = asLe_ + "/" + den;
                }
                return asLe_;
            }
        }

        /// <summary>
        /// Three equivalences are accepted: equal text after replaceFrontPlus, this being "+"
        /// against "1", or equal text once every '*' is removed.
        /// </summary>
        public bool get_isEquivalentTo(ExprStr expr)
        {
            if ((expr.replaceFrontPlus() == replaceFrontPlus()))
            {
                return true;
            }

            if ((str == "+") && (expr.replaceFrontPlus() == "1"))
            {
                return true;
            }

            if ((replaceFrontPlus().Replace("*", "") == expr.replaceFrontPlus().Replace("*", "")))
            {
                return true;
            }

            return false;
        }

        public PolyStr toPolyStr
        {
            get
            {
                return new PolyStr(str);
            }
        }

        /// <summary>
        /// Everything after the first '.' in a number with no variables; anything with a variable,
        /// or without a decimal point, gives "".
        /// </summary>
        public string getDecimalPortion
        {
            get
            {
                if (variableCount == 0)
                {
                    if (hasDecimal())
                    {
                        return str.Split('.')[1];
                    }
                    return "";
                }
                return "";
            }
        }

        public string getWholeNumberPortion
        {
            get
            {
                if (variableCount == 0)
                {
                    if (hasDecimal())
                    {
                        return str.Split('.')[0];
                    }
                    return str;
                }
                return str;
            }
        }

        /// <summary>
        /// Counts the digits after the point, so "3.125" gives 3 and "7" gives 0.
        /// </summary>
        public int countDecimalPlaces
        {
            get
            {
                return getDecimalPortion.ToCharArray().Length;
            }
        }



        /// <summary>
        /// Rounds half away from zero, so "2.5" at 0 places gives "3". Expressions with a variable
        /// or without a decimal point come back unchanged.
        /// </summary>
        public string roundToSpecificDecimalPlace(int decimalPlace)
        {
            if (variableCount == 0)
            {
                if (hasDecimal())
                {
                    return Math.Round(toDecimal(), decimalPlace, MidpointRounding.AwayFromZero).ToString();
                }
                return str;
            }
            return str;
        }

        /// <summary>
        /// Both expressions must contain n and split into exactly three terms with a single
        /// backslash in the middle. Their first terms must be equal as decimals, and dividing the
        /// other's third term by this one's third term must leave a zero remainder.
        /// </summary>
        public bool IsContainedIn(ExprStr ex)
        {
            //building for nPr / nCr only
            var result = false;
            var me = toPolyStr;
            if ((hasVariable("n")) && (me.numberOfTerms == 3) && (me.getExpr(1).str == "\\"))
            {
                var fsociej = ex.toPolyStr;
                if ((ex.hasVariable("n")) && (fsociej.numberOfTerms == 3) && (fsociej.getExpr(1).str == "\\") &&
                    (me.getExpr(0).toDecimal() == fsociej.getExpr(0).toDecimal()) &&
                    (new ExprStr(new CompoundExprOper("(" + fsociej.getExpr(2) + ")/(" + me.getExpr(2) + ")",
                        new ProblemInfo()).polyDivRemainder().last).isZero()))
                {
                    result = true;
                }
            }
            return result;
        }

        public bool hasDecExp
        {
            get
            {
                var result = false;
                // True when an exponent is present and the power parsed by FactorStr contains a
                // decimal point.
                if (hasExponent() && new FactorStr(str).power.hasDecimal())
                {
                    result = true;
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Single factor held as a string. Its exponent is written between two '^' markers, as in
    /// "(x+1)^2^", and power, expBase and insideParen take that text apart.
    /// </summary>
    public class FactorStr : AlgStr
    {
        //expression stored as a string

        public bool isPolynomial
        {
            get
            {
                bool result;
                // A variable inside a radical, absolute value or exponent, or any special, trig or
                // log content, rules out a polynomial. Otherwise the inner text is judged as a
                // compound polynomial when it is compound and has a variable, and as a plain
                // PolyStr when it is not.
                if (hasVarInRadical() || hasVarInABS() || hasVarInExp() || hasSpecial || hasTrig || hasLog)
                {
                    result = false;
                }
                else
                {
                    if (insideParen.IsCompound && insideParen.hasVariable())
                    {
                        var p = new CompoundPolyStr(insideParen.str);
                        result = p.isPolynomial;
                    }
                    else
                    {
                        PolyStr p = new PolyStr(insideParen.str);
                        result = p.isPolynomial;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Scans from the end back to index 1 and returns the first ')', ']', '|', '~' or '&amp;'
        /// found outside an exponent. Each '^' flips isP, so characters between a pair of markers
        /// are skipped. For "(x+1)^2^" the "2" is skipped and ")" is returned; with no such
        /// character the result is empty.
        /// </summary>
        public ExprStr factType
        {
            get
            {
                bool isP = false;
                for (int i = str.Length - 1; i >= 1; i--)
                {
                    char c = str[i];

                    if (!isP)
                    {
                        if (c == ')' || c == ']')
                        {
                            return new ExprStr(c.ToString());
                        }
                        if (c == '|')
                        {
                            return new ExprStr(c.ToString());
                        }
                        if (c == '~')
                        {
                            return new ExprStr(c.ToString());
                        }
                        if (c == '&')
                        {
                            return new ExprStr(c.ToString());
                        }
                    }

                    if (c == '^')
                    {
                        isP = !isP;
                    }
                }
                return new ExprStr("");

            }
        }

        /// <summary>
        /// Collects the exponent text between a top-level pair of '^' markers. A '^' toggles isOpen
        /// only when it is outside ordinary brackets and '@'…'&amp;' spans; inside brackets opened
        /// within the exponent (counterP) it is kept as text. For "x^2^" the result is "2", for
        /// "(x+1)^(3)^" it is "(3)", and with no exponent it is "+1".
        /// </summary>
        public PowStr power
        {
            get
            {
                var dds = "";
                var counterP = 0;
                var counter = 0;
                var isRad = false;
                var counterAt = 0;
                var radCount = false;
                var absCount = false;
                var isAbs = false;
                var isOpen = false;
                isRad = isRadicalFactor();
                isAbs = isAbsFactor();
                var innerStr_ = str;
                for (var i = 0; i < innerStr_.Length; i++)
                {
                    var xc = innerStr_[i];

                    if ((xc == '^') && (counter == 0) && (counterAt == 0))
                    {
                        if ((counterP != 0))
                        {
                            dds = dds + xc;
                        }
                        else
                        {
                            isOpen = !isOpen;
                        }
                    }
                    else if ((xc == '@'))
                    {
                        counterAt = counterAt + 1;
                    }
                    else if ((xc == '&'))
                    {
                        counterAt = counterAt - 1;
                    }
                    else if (((xc == '(') | (xc == '[')) & isOpen)
                    {
                        //first outer paren
                        counterP = counterP + 1;
                    }
                    else if ((xc == '|'))
                    {
                        if ((absCount))
                        {
                            absCount = false;
                        }
                        else
                        {
                            absCount = true;
                        }
                    }
                    else if ((xc == '(') | (xc == '['))
                    {
                        counter = counter + 1;
                    }
                    else if (((xc == ')') | (xc == ']')) & isOpen)
                    {
                        counterP = counterP - 1;
                    }
                    else if ((xc == ']') | (xc == ')'))
                    {
                        counter = counter - 1;
                    }
                    else if ((xc == '~'))
                    {
                        if ((radCount))
                        {
                            radCount = false;
                        }
                        else
                        {
                            radCount = true;
                        }
                    }


                    if (((isOpen)) && (xc != Convert.ToChar("^")))
                    {
                        // For a radical factor, exponent characters inside a '~' pair are skipped;
                        // for an absolute-value factor, those inside a '|' pair are skipped.
                        if ((isRad))
                        {
                            if ((radCount == false))
                            {
                                dds = dds + Convert.ToString(xc);
                            }
                        }
                        else if ((isAbs))
                        {
                            if ((absCount == false))
                            {
                                dds = dds + Convert.ToString(xc);
                            }
                        }
                        else
                        {
                            dds = dds + Convert.ToString(xc);
                        }
                    }
                }
                if ((dds == ""))
                {
                    dds = "+1";
                }
                // When the collected text both starts and ends with '^', its first two characters
                // are dropped.
                if (dds.Substring(0, 1) == "^" & dds.Substring(dds.Length - 1, 1) == "^")
                {
                    dds = dds.Substring(2, dds.Length - 2);
                }
                return new PowStr(dds);
            }
        }


        /// <summary>
        /// The complement of power: keeps every character outside the top-level '^' pair, so "x^2^"
        /// gives "x" and "(x+1)^2^" gives "(x+1)".
        /// </summary>
        public ExprStr expBase
        {
            get
            {
                string exb_ = "";
                int pcoi = 0;
                int cd = 0;
                int countAt = 0;
                bool isO = false;
                var innerStr_ = str;
                for (var i = 0; i < innerStr_.Length; i++)
                {
                    var xlmn = innerStr_[i];
                    if (xlmn == '^' && cd == 0 && countAt == 0 && pcoi == 0)
                    {
                        isO = !isO;
                    }
                    else if (xlmn == '@')
                    {
                        countAt = countAt + 1;
                    }
                    else if (xlmn == '&')
                    {
                        countAt = countAt - 1;
                    }
                    else if (((xlmn == '(') | (xlmn == '[')) & isO)
                    {
                        pcoi = pcoi + 1;
                    }
                    else if ((xlmn == '(') | (xlmn == '['))
                    {
                        cd = cd + 1;
                    }
                    else if (((xlmn == ')') | (xlmn == ']')) & isO)
                    {
                        pcoi = pcoi - 1;
                    }
                    else if ((xlmn == ']') | (xlmn == ')'))
                    {
                        cd = cd - 1;
                    }


                    if ((!isO) && (xlmn != Convert.ToChar("^")))
                    {
                        exb_ = exb_ + Convert.ToString(xlmn);
                    }
                }
                return new ExprStr(exb_);
            }
        }

        public FactorStr(string inTxt) : base(inTxt)
        {
        }

        /// <summary>
        /// True only for a one-term inner expression in parentheses with a variable, no radical, no
        /// fraction and a non-negative first term, where the power is one and frontTerm is one.
        /// </summary>
        public bool isSingleTermInsideToRemoveParentheses(MonomialStr frontTerm)
        {
            return (!insideParen.hasRadical && insideParen.hasParen && insideParen.numberOfTerms == 1 &&
                    power.isNotOne == false && insideParen.getExpr(0).isNegative == false &&
                    frontTerm.isOne && insideParen.hasFraction == false &&
                    insideParen.hasVariable());
        }

        /// <summary>
        /// Writes the power back in the same "^…^" form that power parses, or "" when the power is
        /// one.
        /// </summary>
        public string formattedPower
        {
            get
            {
                if ((power.isNotOne))
                {
                    return "^" + power.str + "^";
                }
                return "";
            }
        }

        /// <summary>
        /// Characters before the first '(' or '['; the whole string if there is none.
        /// </summary>
        public string beforeParen
        {
            get
            {
                var redD = "";
                var innerStr_ = str;
                for (var i = 0; i < innerStr_.Length; i++)
                {
                    var xwasa = innerStr_[i];
                    if ((xwasa == '(') || (xwasa == '['))
                    {
                        break;
                    }
                    redD = redD + Convert.ToString(xwasa);
                }
                return redD;
            }
        }

        /// <summary>
        /// Characters after the first point where bracket depth returns to zero, including any
        /// later groups. The closing bracket itself is left out, so "2(x+1)^3^" gives "^3^".
        /// </summary>
        public string afterParen
        {
            get
            {
                var ss = "";
                var start = false;
                int p = 0;
                var innerStr_ = str;
                for (var i = 0; i < innerStr_.Length; i++)
                {
                    var s = innerStr_[i];
                    if ((start) == true)
                    {
                        ss = ss + Convert.ToString(s);
                    }
                    if ((s == '(') | (s == '['))
                    {
                        p = p + 1;
                    }
                    else if ((s == ']') || (s == ')'))
                    {
                        p = p - 1;
                        if (p == 0)
                        {
                            start = true;
                        }
                    }
                }
                return ss;
            }
        }

        /// <summary>
        /// Caches insideParen, which is computed from str on first access and never recomputed.
        /// </summary>
        private PolyStr _insideParen = null;

        /// <summary>
        /// Returns the text inside the first top-level bracket pair, without the power. For
        /// "(x+1)^2^" the opening '(' sets p to 1 and is not copied, "x+1" is collected, and the
        /// matching ')' brings p to 0 and returns "x+1". A string with no brackets returns whole; a
        /// pair that never closes returns what was collected.
        /// </summary>
        public virtual PolyStr insideParen
        {
            get
            {
                //  function strips off the power
                if (_insideParen != null)
                {
                    return _insideParen; 
                }
                var add = false;
                var j = 0;
                var r = "";
                int p = 0;
                var bs = new bool[11];
                var isO = false;
                var lg = false;
                int at = 0;
                var needToPutAtPowerClose = false;


                if (hasParen)
                {
                    var innerStr_ = str;
                    for (var i = 0; i < innerStr_.Length; i++)
                    {
                        var s = innerStr_[i];
                        lg = false;
                        var handled = false;
                        if ((s == '(') || (s == '['))
                        {
                            // Brackets change depth only outside an exponent and outside any
                            // '@'…'&' span; otherwise they fall through and are copied as plain
                            // text.
                            if ((!needToPutAtPowerClose) & (at == 0))
                            {
                                add = true;
                                p = p + 1;
                                if (p == 1)
                                {
                                    lg = true;
                                }
                                if ((needToPutAtPowerClose))
                                {
                                    isO = true;
                                }
                                else
                                {
                                    // ^( power open
                                    isO = false;
                                }
                                handled = true;
                            }
                        }
                        else if ((s == ')') || (s == ']'))
                        {
                            if (needToPutAtPowerClose == false)
                            {
                                if (at == 0)
                                {
                                    p = p - 1;
                                }
                                handled = true;
                            }
                        }
                        if (!handled)
                        {
                            if ((s == '@'))
                            {
                                at = at + 1;
                            }
                            else if ((s == '&'))
                            {
                                at = at - 1;
                            }
                            else if ((s == '^') & (j == 0))
                            {
                                needToPutAtPowerClose = !needToPutAtPowerClose;
                            }
                            // Each '~' toggles the flag for the current depth p, and bs holds
                            // depths 0 to 10. While bs[0] is set, characters are not collected and
                            // a closing bracket does not end the scan.
                            if ((s == '~'))
                            {
                                if ((bs[p]))
                                {
                                    bs[p] = false;
                                }
                                else
                                {
                                    bs[p] = true;
                                }
                            }
                        }
                        if (((s == ')') | (s == ']')) && (!needToPutAtPowerClose) && (p == 0) && (bs[p] == false) &&
                            (isO == false) && (at == 0))
                        {
                            _insideParen = new PolyStr(r);
                            return _insideParen;
                        }
                        else if (((lg == false)) && ((add)) && ((p >= 1)) && ((bs[0] == false)) && ((isO == false)))
                        {
                            r = r + s;
                        }
                    }
                    _insideParen = new PolyStr(r);
                    return _insideParen;
                    }
                else
                {
                    //no paren
                    _insideParen = new PolyStr(str);
                    return _insideParen;
                }
            }
        }

        public bool isFactoredOneLevel
        {
            get
            {
                // Counts as more than one level only when the inner text itself has brackets and
                // more than one term.
                if (insideParen.parenDepth > 0 && insideParen.numberOfTerms > 1)
                {
                    return false;
                }
                return true;
            }
        }


        public string factorOnly
        {
            get
            {
                return getOpenParenType() + insideParen.str + getCloseParenType();
            }
        }

        /// <summary>
        /// Reports "(" if any "(" occurs anywhere, else "[" if one occurs, defaulting to "(";
        /// getCloseParenType applies the same rule to the closing bracket.
        /// </summary>
        public string getOpenParenType()
        {
            if (str.IndexOf("(") >= 0)
            {
                return "(";
            }
            if (str.IndexOf("[") >= 0)
            {
                return "[";
            }
            return "(";
        }

        public string getCloseParenType()
        {
            if (str.IndexOf(")") >= 0)
            {
                return ")";
            }
            if (str.IndexOf("]") >= 0)
            {
                return "]";
            }
            return ")";
        }

        public FactorStr()
        {
        }

        /// <summary>
        /// Needs a leading '|' and a trailing '|' or '^', so a trailing power after the bars is
        /// allowed.
        /// </summary>
        public bool isAbsFactor()
        {
            if ((str != "") && (str.Contains("|")))
            {
                if ((str[0] == char.Parse("|")))
                {
                    if ((str[str.Length - 1] == Convert.ToChar("|")) || (str[str.Length - 1] == '^'))
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The trig test must hold for the first four characters as well as for the whole string,
        /// and the last closing character must be special.
        /// </summary>
        public bool isTrigFactor()
        {
            if ((new PolyStr(str).hasTrig))
            {
                if ((new PolyStr(str.Substring(0, 4)).hasTrig && factType.isCloseSpecial()))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool isRadicalFactor()
        {
            if ((str.Contains("~")))
            {
                if ((factType.str == "~"))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool isLogFactor()
        {
            if ((str.Contains("log")))
            {
                if ((factType.isCloseSpecial()))
                {
                    if ((str.StartsWith("@log") | str.StartsWith("+@log") | str.StartsWith("-@log")))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        public bool isSpecialFactor()
        {
            //trig, abs, sqrt, log factor
            if ((str.Contains("@")))
            {
                if ((factType.isCloseSpecial()))
                {
                    return true;
                }
                return false;
            }
            return false;
        }


        /// <summary>
        /// Both checks look at the inner text of the parsed power: hasFracExp looks for a fraction
        /// and hasDecExp for a decimal point.
        /// </summary>
        public bool hasFracExp()
        {
            return (power.insideParen.hasFraction);
        }

        public bool hasDecExp()
        {
            return (power.insideParen.hasDecimal());
        }
    }

    /// <summary>
    /// Fraction or mixed number held as a string. The numerator is cached, but the denominator is
    /// rebuilt from str on each access.
    /// </summary>
    public class FractionStr : ExprBase
    {
        //a fraction or mixed number

        //expression stored as a string
        private MonomialStr _numm;

        /// <summary>
        /// When no markers are present, rewrites str as the numerator's sign, then "&lt;F&gt;", the
        /// unsigned numerator, "/", the denominator and "&lt;f&gt;". The result is stored in str
        /// and returned. The numerator used here may already be cached from the earlier str.
        /// </summary>
        public string addFracMarkers()
        {
            if ((hasFracMarks == false))
            {
                string withMarkers = numerator.oper + "<F>" + numerator.removeFrontOper() + "/" + denominator.str + "<f>";
                str = withMarkers;
                return withMarkers;
            }
            else
            {
                return str;
            }
        }

        /// <summary>
        /// Always wraps, unlike ExprStr.strF, which wraps only fractions.
        /// </summary>
        public string strF
        {
            get
            {
                return "<F>" + str + "<f>";
            }
        }

        /// <summary>
        /// Same denominator search from 2 to 100 as ExprStr.convertDecFrac. For example, "0.75"
        /// becomes "+3/4" and "2.5" becomes "+5/2"; a whole number returns its rounded text, and no
        /// match returns "".
        /// </summary>
        public ExprStr convertDecFrac()
        {

            //create number from decimal;
            long i = 0;
            long j = 0;
            string wholePart = null;
            var remainder = 0.0;
            string fraction = null;
            var rv = Variables.GRoundVar;
            if ((rv < 3)) rv = 3;
            var dbl_noNeg = Math.Abs(Math.Round(Convert.ToDouble(str), rv));
            if ((Convert.ToString(dbl_noNeg).IndexOf(".") >= 0))
            {
                if ((Math.Round(Math.Abs(dbl_noNeg), rv) == 1f))
                {
                    if ((Convert.ToDouble(str) > 0))
                    {
                        fraction = "+1";
                    }
                    else
                    {
                        fraction = "-1";
                    }
                    return new ExprStr(fraction);
                }
                var placesAfter_ = Convert.ToString(dbl_noNeg).Split(".".ToCharArray());
                wholePart = placesAfter_[0];
                var wsFirstTwo_ = placesAfter_[1];
                remainder = dbl_noNeg - Convert.ToDouble(wholePart);

                for (i = 2L; i <= 100L; i++)
                {
                    for (j = 1L; j <= (Convert.ToInt32(remainder * i) + 1); j++)
                    {
                        if ((Convert.ToSingle(Math.Round((Convert.ToDouble(j) /
                                                          Convert.ToDouble(i)), rv)) ==
                             Convert.ToSingle(Math.Round(remainder, rv))))
                        {
                            fraction = Convert.ToString((i * Convert.ToDouble(wholePart)) + j) + "/" + Convert.ToString(i);

                            if ((isNegative))
                            {
                                fraction = "-" + fraction;
                            }
                            else
                            {
                                fraction = "+" + fraction;
                            }
                            var tols = new SimpleExprOper(fraction, Variables.GProbInfo, false, false, false, false);
                            //if it reduces simpler, reduce it
                            var siso = tols.reduce();
                            if ((siso.last != ""))
                            {
                                fraction = siso.last;
                            }
                            return new ExprStr(fraction);
                        }
                    }
                }
            }
            else
            {
                //whole number
                return new ExprStr(Convert.ToString(Math.Round(Convert.ToDouble(str))));
            }

            return new ExprStr("");
        }

        /// <summary>
        /// Unlike ExprStr.convertToDec there is no IsFraction check: any text without a decimal
        /// point has each "/" turned into ".0/" before PolyOper simplifies it.
        /// </summary>
        public ExprStr convertToDec()
        {
            if ((!hasDecimal()))
            {
                var p = new PolyOper(str.Replace("/", ".0/"), Variables.GProbInfo);
                return new ExprStr(p.simplify(false).last);
            }
            var p1 = new PolyOper(str, Variables.GProbInfo);
            return new ExprStr(p1.simplify(false).last);
        }

        public MonomialStr numerator
        {
            get
            {
                if ((_numm == null))
                {
                    _numm = new MonomialStr(getNumerator);
                }
                return _numm;
            }
        }

        public MonomialStr denominator
        {
            get
            {
                if (str != "")
                {
                    return new MonomialStr(getDenominator);
                }
                return new MonomialStr("");
            }
        }

        /// <summary>
        /// Convert.ToInt16 throws on a non-numeric index, where ExprStr.isPerfectRoot would pass 0
        /// on instead.
        /// </summary>
        public bool isPerfectRoot(string index)
        {
            int ind = Convert.ToInt16(index);
            return isPerfectRoot(ind);
        }

        public bool isPerfectRoot(int index)
        {
            if ((numerator.isPerfectRoot(index) & denominator.isPerfectRoot(index)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Delegates to ExprStr.getPerfectRoot on the same text.
        /// </summary>
        public string getPerfectRoot()
        {
            var es = new ExprStr(str);
            return es.getPerfectRoot();
        }

        public string invert()
        {
            string ksNum = null;
            if ((denominator.str != ""))
            {
                ksNum = numerator.oper + denominator.str;
                if ((numerator.absNoSign() != "1"))
                {
                    ksNum = ksNum + "/" + numerator.absNoSign();
                }
            }
            else
            {
                ksNum = numerator.oper + "1";
                if ((numerator.absNoSign() != "1"))
                {
                    ksNum = ksNum + "/" + numerator.absNoSign();
                }
            }
            return ksNum;
        }

        public bool isNegOne()
        {
            if ((numerator.isNegOne & denominator.isOne))
            {
                return true;
            }
            return false;
        }

        public ExprStr changeSign()
        {
            return new ExprStr(changeSignStr());
        }

        public bool isReducable
        {
            get
            {
                var r = true;
                if ((numerator.str == "+" | numerator.str == "-"))
                {
                    r = false;
                }
                if ((denominator.str == "+" | denominator.str == "-"))
                {
                    r = false;
                }
                return r;
            }
        }

        public string cleanFraction()
        {
            string numStr = null;
            var ss = "";
            numStr = numerator.str;
            if ((numerator.str == "-"))
            {
                numStr = numerator.str + "1";
            }
            if ((str == "+/+"))
            {
                ss = "+1";
            }
            else if ((str == "+/"))
            {
                ss = "+1";
            }
            else if ((str == "*/"))
            {
                ss = "*1";
            }
            if ((str == "+{+"))
            {
                ss = "+1";
            }
            else if ((str == "+{"))
            {
                ss = "+1";
            }
            else if ((str == "*{"))
            {
                ss = "*1";
            }
            if ((str.StartsWith("/")))
            {
                ss = "+1" + ss;
            }
            if ((numStr == "*"))
            {
                numStr = "*1";
            }
            if ((numStr == "+"))
            {
                numStr = "+1";
            }
            if ((numStr == ""))
            {
                numStr = "1";
            }
            if (((denominator.str == "1") | (denominator.str == "") | (denominator.str == "+1") |
                 (denominator.str == "+")))
            {
                ss = numStr;
            }
            else if ((denominator.str != ""))
            {
                if ((hasDivision()))
                {
                    ss = numStr + "÷" + denominator.str;
                }
                else
                {
                    ss = numStr + "/" + denominator.str;
                }
            }
            var teo_ = new ExprStr(ss);
            if ((teo_.numerator.vars != "" & teo_.numerator.valu.isNegOne && ss.StartsWith("-1")))
            {
                ss = "-" + ss.TrimStart(new[] {'-'}).TrimStart(new[] {'1'});
            }
            str = new ExprStr(ss.Replace("/+", "/").Replace("÷+", "÷")).addplus();

            return str;
        }

        public string valueStr()
        {
            string den = null;
            string ss = null;
            var num = numerator.valu.ToString();
            den = denominator.valu.ToString();
            ss = num;
            if (((den != "") & (den != "+1") & (den != "1")))
            {
                ss = ss + "/" + den;
            }
            return ss;
        }

        /// <summary>
        /// Asks both parts directly, without first looking for a "^".
        /// </summary>
        public bool hasComplexExp
        {
            get
            {
                var s = false;
                return s | numerator.hasComplexExp | denominator.hasComplexExp;
            }
        }

        public bool hasFracExp
        {
            get
            {
                //flag for raising b to a fraction power to display in different form
                var s = false;
                // Requires hasExp, which itself needs a "^" after index 0, as well as a "/" in the
                // text.
                if (hasExp && (str.IndexOf("/") >= 0))
                {
                    s = s | numerator.hasFracExp() | denominator.hasFracExp() | numerator.valu.hasFracExp |
                        denominator.valu.hasFracExp;
                }
                return s;
            }
        }

        public bool hasNegExp
        {
            get
            {
                var s = false;
                if (((str.IndexOf("^-") >= 0) | (str.IndexOf("^(-") >= 0)))
                {
                    s = s | numerator.hasNegExp | denominator.hasNegExp;
                }
                return s;
            }
        }

        public bool hasExp
        {
            get
            {
                var s = false;
                if ((str.IndexOf("^") > 0))
                {
                    s = s | numerator.hasExp | denominator.hasExp;
                }
                return s;
            }
        }

        /// <summary>
        /// Accepts only equal text after replaceFrontPlus, or this being "+" against "1"; unlike
        /// ExprStr, text differing only in '*' is not equivalent.
        /// </summary>
        public bool get_isEquivalentTo(ExprStr expr)
        {
            ExprStr other = expr;
            if ((other.replaceFrontPlus() == replaceFrontPlus()))
            {
                return true;
            }
            if ((str == "+") & (other.replaceFrontPlus() == "1"))
            {
                return true;
            }
            return false;
        }

        public FractionStr(string inTxt) : base(inTxt)
        {
        }

        public FractionStr()
        {
        }
    }
}
