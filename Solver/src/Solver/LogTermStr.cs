/*
 * Parses a logarithm term string, extracts its base from between the base marks and exposes that
 * base with or without marks, the power applied to the log, and tests for one or several log
 * factors. The string constructor runs setBase once, so every property reads the cached _base,
 * with "10" as the default when there is no explicit base. Members such as str, hasLog, hasBase,
 * numerator, inside and the paren getters are inherited from SpecialStrBase.
 */
using Solver;
using System;

namespace Solver
{
    class LogTermStr : SpecialStrBase
    {
        /// <summary>
        /// Base text found by setBase, or "10" when none is given; the parameterless constructor
        /// leaves it null.
        /// </summary>
        string _base;

        #region Properties
        #region Constructors

        public LogTermStr()
        {
        }
        
        public LogTermStr(string inStr)
            : base(inStr)
        {
            // parse log notation
            setBase();
        }


        #endregion

        public string baseIdent
        {
            get { return _base; }
        }

        public string baseWithMarks
        {
            get
            {
                // Base 10 is implicit and gets no marks; any other base, e.g. 2, comes back as
                // OPENBASE + "2" + CLOSEBASE.
                if (_base == "10")
                    return "";
                else
                    return ProbChr.OPENBASE + _base + ProbChr.CLOSEBASE;
            }
        }

        public string getBase()
        {
            return _base;
        }

        public Boolean hasMoreThanOneLog
        {
            get
            {
                // Counts log factors in the numerator only, by reparsing the whole string as a
                // compound expression; log factors in a denominator are not counted.
                int logCount = 0;
                CompoundExprStr compTest = new CompoundExprStr(str);
                foreach (FactorStr factTest in compTest.numerator.getFactors())
                {
                    if (factTest.isLogFactor())
                        logCount++;
                }
                if (logCount > 1)
                    return true;
                else
                    return false;
            }
        }

        public string logPlusBaseStr
        {
            get
            {
                return "log" + baseWithMarks;                
            }
        }

        public TrigPowerStr power
        {
            get
            {             
               // Turns the log keyword into a placeholder variable "r", drops every @ and &
               // character, the marked base and the parenthesised argument, so what is left is r
               // with any exponent the log carried; that exponent is then read as the power.
               string noLogPow = str.Replace("log", "r").Replace("@", "").Replace("&", "");
               if (baseWithMarks != "")
                   noLogPow = noLogPow.Replace(baseWithMarks, "");
               noLogPow = noLogPow.Replace(getOpenParen + inside.str + getCloseParen, "");
               // If no "r" is left, the string had no log keyword and the power is empty.
               if (new ExprStr(noLogPow).hasVariable("r"))
                   return new TrigPowerStr(new CompoundFactorStr(noLogPow).frontTerm.getPower("r", 1).str);
               else
                   return new TrigPowerStr("");
            }           
        }

        public Boolean isJustLogTerm
        {
            get
            {
                // True only for a non-fraction with a front coefficient of one whose numerator is
                // a single log factor; the non-short-circuit & evaluates every operand.
                if ((!IsFraction) & frontExpr.isOne() & (numerator.FactorCount == 1) & numerator.hasLogFactor())
                    return true;
                else
                    return false;
            }

        }
        #endregion

        #region Methods
        /// <summary>
        /// Scans str one character at a time, starts collecting after the first OPENBASE and stops
        /// at the first CLOSEBASE, so each mark must be a single character to be matched.
        /// </summary>
        private void setBase()
        {
            _base = "";
            if (hasLog)
            {
                if (hasBase)
                {
                    bool insideParens = false;
                    for (int i = 0; i <= str.Length - 1; i++)
                    {
                        string currentStr = Convert.ToString(str[i]);
                        if (currentStr == ProbChr.OPENBASE)
                            insideParens = true;
                        else if (currentStr == ProbChr.CLOSEBASE)
                        {
                            insideParens = false;
                            break;
                        }
                        else if (insideParens)
                            _base = _base + currentStr;
                    }
                }
                else
                    _base = "10";
            }
            // Covers a string with no log and marks that enclose nothing, which both fall back to
            // base 10.
            if (_base == "")
                _base = "10";
        }
        #endregion
    }

}
