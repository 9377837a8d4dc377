/*
 * TrigTermStr wraps a string-encoded trigonometric term and answers questions about it using
 * members inherited from SpecialStrBase, such as type, inside, power and hasParen. A three-letter
 * type code selects the function, and each predicate below is an exact string comparison on that
 * code. arcType, typeName, definition and invert all branch on these predicates to build display
 * text or a reciprocal form. The leading coefficient is not stored; it is found by reparsing str
 * as a CompoundFactorStr on each call.
 */
using System;

namespace Solver
{
    class TrigTermStr : SpecialStrBase
    {
        public TrigTermStr()
            : base(){}

        public TrigTermStr(string inStr)
            : base(inStr)
        { }

        public MonomialStr frontTermNoOneStr()
        {
            // Builds a fresh CompoundFactorStr from the whole stored string on every call, so
            // repeated calls reparse each time.
            return (new CompoundFactorStr(str).FrontTermNoOneStr); 
        }
        public MonomialStr frontTerm()
        {
            return new CompoundFactorStr(str).frontTerm;
        }

        public string insideWithParen()
        {
            // Rewraps the argument in parentheses when the term had them; otherwise it uses the
            // argument's replaceFrontPlus text, which feeds typeAndInside and definition.
            if (hasParen) { return "(" + inside.str + ")"; }
            return inside.replaceFrontPlus();
        }

        public bool hasDoubleAngle
        {
            get {
                // Only a one-term argument that contains a variable is examined. Example: argument
                // 4x gives numerator coefficient 4, 4 % 2 == 0 and denominator coefficient one, so
                // the result is true. 3x fails the modulus test, and x/2 fails the denominator
                // test. The non-short-circuit & evaluates every operand even when the coefficient
                // is zero.
                if (hasSingleInside & inside.hasVariableNoConst)
                {
                    CompoundExprStr csi = singleInsideExpr;
                    StepHolder sh = new StepHolder();
                    if (!csi.numerator.frontTerm.isZero & csi.numerator.frontTerm.valu.ToDouble() % 2 == 0 & csi.denominator.frontTerm.isOne)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool hasTripleAngle
        {
            get
            {
                if (hasSingleInside & inside.hasVariableNoConst)
                {
                    CompoundExprStr csi = singleInsideExpr;
                    StepHolder sh = new StepHolder();
                    // Same test with 3 in place of 2: 6x gives true and 4x gives false. Because C#
                    // % keeps the sign, -6 % 3 == 0, so a negative multiple also passes.
                    if (!csi.numerator.frontTerm.isZero & csi.numerator.frontTerm.valu.ToDouble() % 3 == 0 & csi.denominator.frontTerm.isOne)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool hasSingleInside
        {
            get
            {
                // A sum such as x+1 has two terms and fails here, while 2x passes.
                if (inside.numberOfTerms == 1)
                {
                    return true;
                }
                return false;
            }
        }

        public CompoundExprStr singleInsideExpr
        {
            get
            {
                // When there is not exactly one term, an expression built from an empty string is
                // returned instead of null, so the angle tests above can still dereference it.
                if (hasSingleInside) { return inside.getExpr(0); }
                return new CompoundExprStr("");
            }
        }

        public string arcType()
        {
            // A forward function maps to its arc code, while an arc term maps back to its forward
            // name, so "asi" yields "sin". Hyperbolic codes and "cis" fall through to "".
            if (isSin()) { return "asi"; }
            if (isCos()) { return "aco"; }
            if (isTan()) { return "ata"; }
            if (isCot()) { return "act"; }
            if (isSec()) { return "ase"; }
            if (isCsc()) { return "acs"; }
            if (isArc()) { return getInvTerm(); }
            return "";
        }

        public string typeName
        {
            get
            {
                // Only the six circular and six arc codes have names; hyperbolic codes and "cis"
                // give "".
                if (type == "sin") { return "sine"; }
                if (type == "cos") { return "cosine"; }
                if (type == "tan") { return "tangent"; }
                if (type == "cot") { return "cotangent"; }
                if (type == "sec") { return "secant"; }
                if (type == "csc") { return "cosecant"; }
                if (type == "asi") { return "arcsine"; }
                if (type == "aco") { return "arccosine"; }
                if (type == "ata") { return "arctangent"; }
                if (type == "act") { return "arccotangent"; }
                if (type == "ase") { return "arcsecant"; }
                if (type == "acs") { return "arccosecant"; }
                return "";
            }
        }

        public string typeAndInside
        {
            get
            {
                return type + insideWithParen();
            }
        }

        public string invert()
        {
            string retStr = "";
            string pow = "";
            // A power other than one is placed between carets. Example: cot with power 2 and
            // argument x becomes "@tan^2^(x)&".
            if (power.isNotOne) {pow = "^" + power.str + "^";}
            if (isCot()) { retStr = "@tan" + pow + "(" + inside.str + ")&"; }
            else if (isSec()) { retStr = "@cos" + pow + "(" + inside.str + ")&"; }
            else if (isCsc()) { retStr = "@sin" + pow + "(" + inside.str + ")&"; }
            // regular cases
            else if (isSin()) { retStr = "@csc" + pow + "(" + inside.str + ")&"; }
            else if (isCos()) { retStr = "@sec" + pow + "(" + inside.str + ")&"; }
            else if (isTan()) { retStr = "@cot" + pow + "(" + inside.str + ")&"; }
            // A non-empty coefficient goes in front of a slash via its addplus form, and an empty
            // one becomes "+1/". Types not matched above leave retStr empty before this step.
            if (frontTerm().str != "")
            {
                retStr = frontTerm().addplus() + "/" + retStr;
            }
            else
            {
                retStr = "+1/" + retStr;
            }
            // This turns a bare "+/" into "+1/", so a coefficient whose addplus text is only a
            // sign still reads as one.
            retStr = retStr.Replace("+/", "+1/");
            return retStr;
            
        }

        public bool isArc()
        {
            // Any code starting with "a" counts as an arc, which covers the six arc codes tested
            // below.
            if (type.StartsWith("a")) { return true; }
            return false;
        }

        public string getInvTerm()
        {
            // A non-arc term, or an arc code that matches none of the six, returns "".
            if (isArc())
            {
                if (isArcSin()) { return "sin"; }
                if (isArcCos()) { return "cos"; }
                if (isArcTan()) { return "tan"; }
                if (isArcCot()) { return "cot"; }
                if (isArcSec()) { return "sec"; }
                if (isArcCsc()) { return "csc"; }
            }
            return "";
        }

        public bool isSin()
        {
            if (type == "sin")
            { return true; }
            return false;
        }

        public bool isCos()
        {
            if (type == "cos")
            { return true; }
            return false;
        }

        public bool isTan()
        {
            if (type == "tan")
            { return true; }
            return false;
        }

        public bool isCot()
        {
            if (type == "cot")
            { return true; }
            return false;
        }

        public bool isSec()
        {
            if (type == "sec")
            { return true; }
            return false;
        }

        public bool isCsc()
        {
            if (type == "csc")
            { return true; }
            return false;
        }

        public bool isCis()
        {
            if (type == "cis")
            { return true; }
            return false;
        }

        public string definition
        {
            get
            {
                // Each circular function gets its right-triangle ratio, for example
                // tan(x)=opp/adj. Any other type returns "".
                string retStr = "";
                string insideStr = insideWithParen();
                if (type == "sin")
                { retStr = @"sin" + insideStr + "=opp/hyp"; }
                else if (type == "cos")
                { retStr = "cos" + insideStr + "=adj/hyp"; }
                else if (type == "tan")
                { retStr = "tan" + insideStr + "=opp/adj"; }
                else if (type == "cot")
                { retStr = "cot" + insideStr + "=adj/opp"; }
                else if (type == "sec")
                { retStr = "sec" + insideStr + "=hyp/adj"; }
                else if (type == "csc")
                { retStr = "csc" + insideStr + "=hyp/opp"; }
                return retStr;
            }
        }

        public bool isSinh()
        {
            // Hyperbolic functions use their own codes, such as "sih" and "coh", so the circular
            // predicates are false for them.
            if (type == "sih")
            { return true; }
            return false;
        }

        public bool isCosh()
        {
            if (type == "coh")
            { return true; }
            return false;
        }

        public bool isTanh()
        {
            if (type == "tah")
            { return true; }
            return false;
        }

        public bool isCoth()
        {
            if (type == "cth")
            { return true; }
            return false;
        }

        public bool isCsch()
        {
            if (type == "csh")
            { return true; }
            return false;
        }

        public bool isSech()
        {
            if (type == "seh")
            { return true; }
            return false;
        }

        public bool isArcSin()
        {
            // arcType and getInvTerm rely on these exact codes; isArc only checks the leading "a".
            if (type == "asi")
            { return true; }
            return false;
        }

        public bool isArcCos()
        {
            if (type == "aco")
            { return true; }
            return false;
        }

        public bool isArcTan()
        {
            if (type == "ata")
            { return true; }
            return false;
        }


        public bool isArcCot()
        {
            if (type == "act")
            { return true; }
            return false;
        }

        public bool isArcSec()
        {
            if (type == "ase")
            { return true; }
            return false;
        }

        public bool isArcCsc()
        {
            if (type == "acs")
            { return true; }
            return false;
        }
    }
}
