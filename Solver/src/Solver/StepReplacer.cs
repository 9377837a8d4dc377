/*
 * Rewrites expression strings by swapping selected factors for single substitute letters and
 * remembers what each letter stands for. The factors replaced are radicals, absolute values, trig
 * and log terms and, when enabled, nonlinear variable products. replaceOutEq and the
 * replaceOutExpr overloads walk the terms of an expression and hand each one to replaceOutFactor,
 * which calls back into replaceOutExpr for parenthesised or radical insides. New letters come from
 * getVarToSub, while getVarForVal reuses a letter already bound to an equivalent value. The map
 * varVals and the list usedVars live for the whole instance, so later calls see and reuse earlier
 * substitutions, and the constructor flags fix which kinds of factor are replaced.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Collections;

namespace Solver
{
    internal class StepReplacer
    {
        /// <summary>
        /// Maps each substitute letter to the text it stands for; replaceOutFactor and set_val fill
        /// it, and get_val, getVarForVal, getTrigVar and the first-value finders read it back. A
        /// missing key reads as null, which get_val turns into an empty string.
        /// </summary>
        private readonly Hashtable varVals = new Hashtable();

        // hash-key is the variable being used, hash-value is the value of the variable represents
        private List<string> usedVars = new List<string>();

        // usedVars is a list of only the keys being used (and not the ones values in varVals)
        private bool _noTrig;
        /// <summary>
        /// When true, radical factors are themselves swapped for letters; when false, a radical is
        /// kept and only its inside is processed.
        /// </summary>
        private readonly bool _removeRoot;
        /// <summary>
        /// Selects the lowercase mode of getVarToSub, which draws letters from character codes 8 to
        /// 13 instead of capital letters, unless useLetters is set.
        /// </summary>
        private readonly bool _useLowerCase;
        /// <summary>
        /// Text the caller is already working with: getVarToSub never hands out a new letter that
        /// occurs in it, and its reuse test by matching factor text only accepts keys that occur in
        /// it.
        /// </summary>
        private readonly string _curStr = "";
        /// <summary>
        /// When set, turns off both the lowercase mode and the trig-family letters in getVarToSub,
        /// so capital letters are used.
        /// </summary>
        private bool _useLetters;
        /// <summary>
        /// When set, a log factor is not bound to a letter; replaceOutFactor instead rewrites the
        /// log with its inside processed.
        /// </summary>
        private readonly bool insLogOnly;
        /// <summary>
        /// Makes exponents trigger processing in replaceOutExpr, lets a parenthesis-free factor
        /// have its variable part replaced by one letter, and lets getVarToSub reuse a key whose
        /// value equals the front term's variables.
        /// </summary>
        private readonly bool _replaceNonLinear;

        /// <summary>
        /// The overloads each set a longer run of the flags; any flag not passed stays false and
        /// the current string stays empty.
        /// </summary>
        public StepReplacer()
        {
            _curStr = "";
        }

        public StepReplacer(bool removeRoot)
        {
            _removeRoot = removeRoot;
            _curStr = "";
        }

        public StepReplacer(bool removeRoot, bool useLowerCase)
        {
            _removeRoot = removeRoot;
            _useLowerCase = useLowerCase;
            _curStr = "";
        }

        public StepReplacer(bool removeRoot, bool useLowerCase, string curString)
        {
            _removeRoot = removeRoot;
            _useLowerCase = useLowerCase;
            _curStr = curString;
        }

        public StepReplacer(bool removeRoot, bool useLowerCase, string curString, bool insideLogOnly)
        {
            _removeRoot = removeRoot;
            _useLowerCase = useLowerCase;
            _curStr = curString;
            insLogOnly = insideLogOnly;
        }

        public StepReplacer(bool removeRoot, bool useLowerCase, string curString, bool insideLogOnly, bool replaceNonLinear)
        {
            _removeRoot = removeRoot;
            _useLowerCase = useLowerCase;
            _curStr = curString;
            _replaceNonLinear = replaceNonLinear;
            insLogOnly = insideLogOnly;
        }


        public bool useLetters
        {
            get => _useLetters;
            set => _useLetters = value;
        }

        /// <summary>
        /// When true, trig factors get capital letters like other factors instead of the family
        /// letter from getTrigVar.
        /// </summary>
        public bool noTrigSubVars
        {
            get => _noTrig;
            set => _noTrig = value;
        }

        public string get_val(string var)
        {
            return Convert.ToString(varVals[var]);
        }

        /// <summary>
        /// Binds or overwrites a letter without adding it to usedVars, so getVarToSub and
        /// getVarForVal, which scan usedVars, do not see it.
        /// </summary>
        public void set_val(string var, string Value)
        {
            varVals[var] = Value;
        }

        /// <summary>
        /// The live list of letters handed out, in the order they were added; replacing it changes
        /// what the reuse lookups scan.
        /// </summary>
        public List<string> used
        {
            get { return usedVars; }
            set { usedVars = value; }
        }

        /// <summary>
        /// Picks a letter for a trig factor by family. Sine and arcsine use code 8, cosine 9,
        /// tangent 10, secant 11, cosecant 12 and cotangent 13, each a control character. The code
        /// stays 0 when none of the flags is set.
        /// </summary>
        public string getTrigVar(FactorStr fact)
        {
            string usedLetters = "";
            int lettCode;
            foreach (string key in varVals.Keys)
            {
                usedLetters += varVals[key];
            }

            PolyStr trail = new PolyStr(usedLetters);
            lettCode = 0;
            if (fact.hasSin | fact.hasArcSin)
            {
                lettCode = 8;
            }
            else if (fact.hasCos | fact.hasArcCos)
            {
                lettCode = 9;
            }
            else if (fact.hasTan | fact.hasArcTan)
            {
                lettCode = 10;
            }
            else if (fact.hasSec | fact.hasArcSec)
            {
                lettCode = 11;
            }
            else if (fact.hasCsc | fact.hasArcCsc)
            {
                lettCode = 12;
            }
            else if (fact.hasCot | fact.hasArcCot)
            {
                lettCode = 13;
            }

            usedLetters = Convert.ToString(Convert.ToChar(lettCode));
            // If the family character is already a key, the next code is taken, wrapping 13 back
            // to 8. Example: a cosine factor starts at 9 and becomes 10 when 9 is bound.
            if (varVals.ContainsKey(usedLetters))
            {
                if (lettCode < 13)
                {
                    lettCode++;
                }
                else
                {
                    lettCode = 8;
                }

                usedLetters = Convert.ToString(Convert.ToChar(lettCode));
            }

            // Turns the chosen control character into a printable letter.
            usedLetters = HackToReplaceAsciiToUnicode(usedLetters);
            return usedLetters;
        }

        /// <summary>
        /// Maps tab, backspace, line feed, vertical tab and carriage return to Γ, ß, δ, ε and τ, so
        /// letters taken from the low character codes can be shown.
        /// </summary>
        private string HackToReplaceAsciiToUnicode(string str)
        {
            return str.Replace("\u0009", "Γ").Replace("\b", "ß").Replace("\n", "δ").Replace("\v", "ε").Replace("\r", "τ");
        }


        /// <summary>
        /// Chooses the letter for a factor: first an existing key from usedVars that already
        /// matches, then a fresh one. A key is reused when its value is its own placeholder form
        /// "(+key+ABCDF)", or when nonlinear replacement is on and the value equals the front
        /// term's variables. It is also reused when the value equals the factor's text, reading
        /// "(+" as "(", and the key occurs in _curStr.
        /// </summary>
        private string getVarToSub(List<string> vars, CompoundFactorStr f, FactorStr fact)
        {
            foreach (string key in usedVars)
            {
                string val = Convert.ToString(varVals[key]);
                if (val == "(+" + key + "+ABCDF)" | (f.frontTerm).vars == val & _replaceNonLinear | val.Replace("(+", "(") == fact.str.Replace("(+", "(") & _curStr.Contains(key))
                {
                    return key;
                }
            }

            // Lowercase mode takes the first of codes 8 to 13 that is absent from the factor, not
            // yet used and not in _curStr; it returns empty rather than falling through to capital
            // letters.
            if (_useLowerCase & _useLetters == false)
            {
                for (int charCode = 8; charCode <= 13; charCode++)
                {
                    if (!f.hasVariable(Convert.ToString(Convert.ToChar(charCode))) & Convert.ToChar(charCode) != Convert.ToChar("l") & Convert.ToChar(charCode) != Convert.ToChar("n") & Convert.ToChar(charCode) != Convert.ToChar("X") & Convert.ToChar(charCode) != Convert.ToChar("U") && !usedVars.Contains(Convert.ToString(Convert.ToChar(charCode))) & _curStr.IndexOf(Convert.ToChar(charCode)) < 0)
                    {
                        return Convert.ToString(Convert.ToChar(charCode));
                    }
                }

                return "";
            }

            // Trig factors get their family letter from getTrigVar, without the availability
            // checks used below.
            if (fact.isTrigFactor() & _noTrig == false & _useLetters == false)
            {
                return getTrigVar(fact);
            }

            // Both branches search the same way: W, Y, Z in that order, then R down to A. X is
            // skipped, and W to Z also skip any letter whose placeholder form is already listed. S
            // to V are never produced here. Example: with W and Y taken and neither Z nor the
            // others in the factor or _curStr, Z is returned.
            if (f.hasParen == false & _replaceNonLinear)
            {
                for (int charCode = Convert.ToInt32(Convert.ToChar("W")); charCode <= Convert.ToInt32(Convert.ToChar("Z")); charCode++)
                {
                    if (!(f.hasVariable(Convert.ToString(Convert.ToChar(charCode))) | Convert.ToChar(charCode) == Convert.ToChar("X") | Convert.ToChar(charCode) == Convert.ToChar("U")))
                    {
                        if (!usedVars.Contains(Convert.ToString(Convert.ToChar(charCode))) & !usedVars.Contains("(+" + Convert.ToChar(charCode) + "+ABCDF)") & _curStr.IndexOf(Convert.ToChar(charCode)) < 0)
                        {
                            return Convert.ToString(Convert.ToChar(charCode));
                        }
                    }
                }

                for (int charCode = Convert.ToInt32(Convert.ToChar("R")); charCode >= Convert.ToInt32(Convert.ToChar("A")); charCode--)
                {
                    if (!f.hasVariable(Convert.ToString(Convert.ToChar(charCode))) && !usedVars.Contains(Convert.ToString(Convert.ToChar(charCode))) & _curStr.IndexOf(Convert.ToChar(charCode)) < 0)

                    {
                        return Convert.ToString(Convert.ToChar(charCode));
                    }
                }
            }
            else
            {
                for (int charCode = Convert.ToInt32(Convert.ToChar("W")); charCode <= Convert.ToInt32(Convert.ToChar("Z")); charCode++)
                {
                    if (!(f.hasVariable(Convert.ToString(Convert.ToChar(charCode))) | Convert.ToChar(charCode) == Convert.ToChar("X") | Convert.ToChar(charCode) == Convert.ToChar("U")))
                    {
                        if (!usedVars.Contains(Convert.ToString(Convert.ToChar(charCode))) & !usedVars.Contains("(+" + Convert.ToChar(charCode) + "+ABCDF)") & _curStr.IndexOf(Convert.ToChar(charCode)) < 0)
                        {
                            return Convert.ToString(Convert.ToChar(charCode));
                        }
                    }
                }

                for (int charCode = Convert.ToInt32(Convert.ToChar("R")); charCode >= Convert.ToInt32(Convert.ToChar("A")); charCode--)
                {
                    if (!f.hasVariable(Convert.ToString(Convert.ToChar(charCode))) && !usedVars.Contains(Convert.ToString(Convert.ToChar(charCode))) & _curStr.IndexOf(Convert.ToChar(charCode)) < 0)

                    {
                        return Convert.ToString(Convert.ToChar(charCode));
                    }
                }
            }

            // Reached only when every candidate from W to Z and from R to A is excluded.
            return "";
        }

        /// <summary>
        /// Rebuilds the equation from its string so each side is parsed afresh, processes both
        /// sides against the shared letter map, and joins them with the original relation sign. A
        /// factor already substituted on the left can then be matched again through getVarForVal on
        /// the right.
        /// </summary>
        public string replaceOutEq(Equations.EquationStr eq)
        {
            string output = "";
            output += replaceOutExpr(new Equations.EquationStr(eq.str).LeftSide);
            output += eq.Equal;
            output += replaceOutExpr(new Equations.EquationStr(eq.str).RightSide);
            return output;
        }

        /// <summary>
        /// Reverse lookup over usedVars in insertion order: returns the first letter whose stored
        /// value matches instr, or an empty string. Trig values match on function type and an
        /// equivalent inside, log values on an equivalent inside and the same base marks, and
        /// anything else only on exact text. A trig or log value that fails its test is skipped
        /// rather than compared as text.
        /// </summary>
        public string getVarForVal(string instr)
        {
            foreach (string key in used)
            {
                ExprStr tS;
                tS = new ExprStr(get_val(key));
                if (tS.hasTrig)
                {
                    TrigTermStr tts = new TrigTermStr(tS.str);
                    TrigTermStr its = new TrigTermStr(instr);
                    if (!(tts.type == its.type & tts.inside.get_isEquivalentTo(its.inside, false)))
                    {
                        continue;
                    }

                    return key;
                }

                if (tS.hasLog)
                {
                    LogTermStr tLoT = new LogTermStr(tS.str);
                    LogTermStr iLoT = new LogTermStr(instr);
                    if (!(tLoT.inside.get_isEquivalentTo(iLoT.inside, false) & tLoT.baseWithMarks == iLoT.baseWithMarks))
                    {
                        continue;
                    }

                    return key;
                }

                if (get_val(key) == instr)
                {
                    return key;
                }
            }

            return "";
        }


        /// <summary>
        /// Iterates through factors, and replaces factors that the steps replacer wants to replace
        /// </summary>
        public string replaceOutExpr(CompoundPolyStr poly)
        {
            return replaceOutExpr(new PolyStr(poly.str));
        }

        /// <summary>
        /// Iterates through factors, and replaces factors that the steps replacer wants to replace
        /// </summary>
        public string replaceOutExpr(PolyStr poly)
        {
            string output = "";
            string subbedFactorStr = "";
            // Work is done only when the polynomial has a radical and roots are removed, an
            // absolute value, a special term, or an exponent with nonlinear replacement on;
            // otherwise the text is returned untouched.
            if (poly.hasRadical & _removeRoot | poly.hasABS | poly.hasSpecial | poly.hasExponent() & _replaceNonLinear)
            {
                foreach (ExprStr factor in poly.getExprAll())
                {
                    // A fraction becomes numerator, "/", denominator: a multi-level denominator
                    // goes back through replaceOutExpr, and a plain one goes to replaceOutFactor
                    // with inFraction set.
                    if (factor.IsFraction)
                    {
                        subbedFactorStr = replaceOutFactor(new CompoundFactorStr(factor.numerator.removeFrontOper()), true);
                        // The numerator lost its leading sign before processing; the sign is put
                        // back only if the term's text began with it.
                        if (factor.str.StartsWith(factor.oper))
                        {
                            subbedFactorStr = factor.oper + subbedFactorStr;
                        }

                        subbedFactorStr += "/";
                        if (factor.isMultiLevel)
                        {
                            subbedFactorStr += replaceOutExpr(new CompoundExprStr(factor.denominator.str));
                        }

                        else
                        {
                            subbedFactorStr += replaceOutFactor(factor.denominator, true);
                        }
                    }

                    else
                    {
                        subbedFactorStr = replaceOutFactor(new CompoundFactorStr(factor.numerator.removeFrontOper()), false);
                        if (factor.str.StartsWith(factor.oper))
                        {
                            subbedFactorStr = factor.oper + subbedFactorStr;
                        }

                    }

                    output += subbedFactorStr;
                }
            }
            else
            {
                output = poly.str;
            }

            return output;
        }

        public string replaceOutExpr(CompoundExprStr expr)
        {
            return replaceOutExpr(new PolyStr(expr.str));
        }

        /// <summary>
        /// Returns the first key, in the hash table's own enumeration order, whose value is a
        /// radical containing variable v. When the key itself has parentheses, its first variable
        /// is returned instead. The result is empty when nothing matches.
        /// </summary>
        public string getFirstRootval(string v)
        {
            foreach (string key in varVals.Keys)
            {
                FactorStr fTemp = new FactorStr(key);
                if (new FactorStr(Convert.ToString(varVals[key])).hasRadical && new PolyStr(Convert.ToString(varVals[key])).hasVariable(v))
                {
                    if (fTemp.hasParen)
                    {
                        return fTemp.varList(0);
                    }

                    return key;
                }
            }

            return "";
        }

        /// <summary>
        /// Checks capital letters A to Z in order and returns the first whose stored value has
        /// parentheses. Unbound letters read as empty text and fail the test, and keys outside A to
        /// Z are never considered.
        /// </summary>
        public string getFirstABSval()
        {
            string test = null;
            for (int lett = Convert.ToInt32(Convert.ToChar("A")); lett <= Convert.ToInt32(Convert.ToChar("Z")); lett++)
            {
                test = Convert.ToString(Convert.ToChar(lett));
                FactorStr fTemp = new FactorStr(test);
                if (new FactorStr(Convert.ToString(varVals[test])).hasParen)
                {
                    if (fTemp.hasParen)
                    {
                        return fTemp.varList(0);
                    }

                    return test;
                }
            }

            return "";
        }

        /// <summary>
        /// Determines which monomial to substitute for factor 
        /// </summary>
        public string replaceOutFactor(MonomialStr f, bool inFraction)
        {
            return replaceOutFactor(new CompoundFactorStr(f.str), inFraction);
        }

        /// <summary>
        /// Throws a plain Exception once the call stack is deeper than n frames; replaceOutFactor
        /// calls it with 300 to stop runaway recursion through replaceOutExpr.
        /// </summary>
        public void checkStackTrace(int n)
        {
            StackTrace st = new StackTrace(true);
            if (st.FrameCount > n)
            {
                throw new Exception();
            }
        }

        /// <summary>
        /// Determines which monomial to substitute for factor 
        /// </summary>
        public string replaceOutFactor(CompoundFactorStr f, bool inFraction)
        {
            string output = "";
            string letter = "";
            string letter2 = null;
            string trigKeepOut;

            checkStackTrace(300);

            // Factor-by-factor substitution runs when the factor has a special term or an absolute
            // value, or a radical while roots are removed. The front term's text is written first
            // and each factor's replacement is appended after it.
            if (f.hasSpecial == true || f.hasABS || f.hasRadical && _removeRoot && f.FactorCount >= 1)
            {
                output = f.frontTerm.str;
                foreach (FactorStr fact in f.getFactors())
                {
                    // A candidate letter is picked for every factor, but it is consumed only where
                    // a new binding is stored below.
                    letter = getVarToSub(usedVars, f, fact);
                    if (inFraction & f.FactorCount > 1 & f.hasSpecial == false)
                    {
                        letter2 = letter;
                    }
                    else
                    {
                        letter2 = letter;
                    }

                    if (fact.isSpecialFactor() | fact.isAbsFactor() || fact.isRadicalFactor() && _removeRoot)
                    {
                        if (fact.isRadicalFactor())
                        {

                            // A radical already bound reuses its letter; otherwise the candidate
                            // goes into both usedVars and varVals. Example: if a radical is first
                            // given W, the same radical text later in this instance yields W
                            // again.
                            if (getVarForVal(fact.str) == "")
                            {
                                output += letter2;
                                usedVars.Add(letter2);
                                varVals[letter2] = fact.str;
                            }
                            else
                            {
                                output += getVarForVal(fact.str);
                            }



                        }

                        else if (fact.isSpecialFactor())
                        {

                            string addPiece = "";

                            string powAdd = "";
                            TrigTermStr Ttt = new TrigTermStr(fact.str);

                            // The trig key is "@", the function type, the parenthesised inside and
                            // "&", while the power rides on the letter. Example: sin(x) squared
                            // and sin(x) share one letter, differing only in the appended power.
                            if (fact.isTrigFactor())
                            {
                                powAdd = Ttt.power.str;
                                if (Ttt.power.str == "-1")
                                {
                                    // The "^-1^" marker inside the stored key keeps an inverse
                                    // function distinct from the plain function, so the two never
                                    // share a letter. The key carries the -1, so the letter gets
                                    // no power.
                                    addPiece = "@" + Ttt.type + "^-1^" + Ttt.insideWithParen() + "&";
                                    powAdd = "1";
                                }
                                else
                                {
                                    addPiece = "@" + Ttt.type + Ttt.insideWithParen() + "&";
                                }
                            }

                            else if (insLogOnly == false)
                            {
                                LogTermStr lts = new LogTermStr(Ttt.str);
                                addPiece = "@" + Ttt.type + lts.baseWithMarks;

                                addPiece = (addPiece) + Ttt.insideWithParen() + "&";
                                powAdd = lts.power.str;
                            }
                            else
                            {
                                LogTermStr lts = new LogTermStr(Ttt.str);
                                output = "@" + Ttt.type + lts.baseWithMarks + "(" + replaceOutExpr(lts.inside) + ")&";
                            }

                            if (addPiece != "")
                            {
                                // A key that is already bound reuses its letter; only a new key
                                // consumes the candidate letter.
                                trigKeepOut = getVarForVal(addPiece);
                                if (trigKeepOut == "")
                                {
                                    // Drops a power marker of 1 from the added letter only, so
                                    // other exponents appear. Example: "A^2^" and "A^-1^" stay,
                                    // while "A^1^" becomes "A".
                                    output = output + (letter2 + "^" + powAdd + "^").Replace("^+1^", "").Replace("^1^", "");
                                    usedVars.Add(letter2);
                                    varVals[letter2] = addPiece;
                                }

                                else
                                {
                                    output = output + (trigKeepOut + "^" + powAdd + "^").Replace("^+1^", "").Replace("^1^", "");
                                }
                            }
                        }
                        else if (getVarForVal(fact.str) != "")
                        {
                            output += getVarForVal(fact.str);
                        }

                        else
                        {
                            usedVars.Add(letter2);
                            output += letter2;
                            varVals[letter2] = fact.str;
                        }
                    }

                    else if (fact.isRadicalFactor())
                    {
                        string holdOut = null;
                        RadicalTermStr Rts = new RadicalTermStr(fact.str);
                        // A radical kept in place has its inside processed. It is rewritten in
                        // "~;index;(...)~" form only when the inside changed; a radical with no
                        // special inside is kept as it is.
                        if (Rts.insideRadical.hasSpecial == true)
                        {
                            holdOut = replaceOutExpr(new CompoundExprStr(Rts.insideRadicalParen));
                            if (holdOut != Rts.insideRadicalParen)
                            {
                                output = output + "~;" + Rts.index + ";" + fact.getOpenParenType() + holdOut + fact.getCloseParenType() + "~";
                            }

                            else
                            {
                                output += fact.str;
                            }
                        }

                        else
                        {
                            output += fact.str;
                        }
                    }

                    else if (fact.hasParen | fact.hasSpecial)
                    {
                        string holdOut = null;
                        holdOut = replaceOutExpr(fact.insideParen);
                        if (holdOut != fact.insideParen.str)
                        {
                            output = output + (fact.getOpenParenType() + holdOut + fact.getCloseParenType()) + fact.formattedPower;
                        }

                        else
                        {
                            output += fact.str;
                        }
                    }

                    else
                    {
                        output += fact.str;

                    }
                }
            }

            else if (!f.hasParen & f.frontTerm.vars != "" & _replaceNonLinear)
            {
                letter = getVarToSub(usedVars, f, new FactorStr());
                letter2 = letter;
                usedVars.Add(letter2);
                string val = f.frontTerm.vars;
                output = output + f.frontTerm.valu.str + letter2;
                varVals[letter2] = val;
            }

            else
            {
                output += f.str;
            }

            return output;
        }
    }
}
