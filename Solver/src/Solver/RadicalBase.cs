/*
 * Reads the parts of a radical written as "~;index;(radicand)~" from the underlying AlgStr text:
 * the radicand text, the numeric index and its spoken name. insideRadicalStr scans the text
 * character by character, tracking parenthesis nesting, exponent mode and index mode. index parses
 * the text between the first pair of ';'. The parenthesis properties reparse the radicand through
 * CompoundPolyStr and read its first factor.
 */
using System;
using System.Collections.ObjectModel;
using Solver.Core;

namespace Solver
{
    internal class RadicalBase : AlgStr
    {
        /// <summary>
        /// Copies the characters between the level-0 '~' delimiters, leaving out the index section.
        /// For example, "~;3;(x+1)~" yields "(x+1)". Without a radical the result is "".
        /// </summary>
        public string insideRadicalStr
        {
            get
            {
                var inExponent = false;
                var inIndex = false;
                var radicalOpen = new Collection<bool>();
                var num = 0;
                var text = "";
                var currentRadicalNestingLvl = 0;
                var justToggled = false;
                // One open flag for each nesting level from 0 to 9.
                for (var i = 0; i <= 9; i++)
                {
                    radicalOpen.Add(false);
                }
                if (hasRadical)
                {
                    foreach (var currChar in str)
                    {
                        // More closing than opening brackets aborts the scan with an empty result.
                        if (currentRadicalNestingLvl < 0)
                        {
                            text = "";
                            break;
                        }
                        // A '~' outside an exponent toggles the flag for the current level. At
                        // level 0, justToggled keeps the delimiter itself out of the text.
                        if (currChar == '~' && !inExponent)
                        {
                            if (radicalOpen[currentRadicalNestingLvl])
                                radicalOpen[currentRadicalNestingLvl] = false;
                            else
                                radicalOpen[currentRadicalNestingLvl] = true;
                            if (currentRadicalNestingLvl == 0)
                                justToggled = true;
                        }
                        else if ((currChar == '(' || currChar == '[') && inExponent)
                        {
                            num++;
                            currentRadicalNestingLvl++;
                        }
                        else if ((currChar == ')' || currChar == ']') && inExponent)
                        {
                            num--;
                            currentRadicalNestingLvl--;
                        }
                        else if (currChar == '(' || currChar == '[')
                        {
                            currentRadicalNestingLvl++;
                        }
                        else if (currChar == ')' || currChar == ']')
                        {
                            currentRadicalNestingLvl--;
                        }
                        else if (currChar == ';' && currentRadicalNestingLvl == 0)
                        {
                            inIndex = !inIndex;
                        }
                        else if ((currChar == 94) & (num == 0))
                        {
                            inExponent = !inExponent;
                        }
                        else if (currChar == '~' && currentRadicalNestingLvl == 0 && !inExponent && currentRadicalNestingLvl == 0)
                        {
                            return text;
                        }
                        // Characters are copied only while the outer radical is open, outside the
                        // index, and not on the delimiter just toggled. This also drops the
                        // closing ';' of the index.
                        if (radicalOpen[0] && !justToggled && !inIndex)
                        {
                            if (currChar != ';' || currentRadicalNestingLvl != 0)
                                text += Convert.ToString(currChar);
                        }
                        justToggled = false;
                    }
                    return text;
                }
                return "";
            }
        }

        /// <summary>
        /// Scans from position 1 to the first ';' and collects characters up to the next ';'.
        /// "~;3;(x)~" gives 3, and a parenthesised index such as "(3)" is read from inside its
        /// parentheses. Text with no ';' defaults to 2.
        /// </summary>
        public double index
        {
            get
            {
                var text = "";
                if (str.IndexOf(";", StringComparison.Ordinal) >= 0)
                {
                    for (var i = 1; i <= str.Length; i++)
                    {
                        if (Convert.ToString(str[i]) == ";")
                        {
                            do
                            {
                                i++;
                                text += Convert.ToString(str[i]);
                            }
                            while (str[i + 1] != ';');
                            if (text.IndexOf("(", StringComparison.Ordinal) >= 0)
                                return Convert.ToDouble(new FactorStr(text).insideParen.str);
                            return Convert.ToDouble(text);
                        }
                    }
                }
                else
                    text = "2";
                return Convert.ToDouble(text);
            }
        }

        /// <summary>
        /// Indexes other than 1, 2 and 3 get "th" appended, so 4 gives "4th".
        /// </summary>
        public string indexName
        {
            get
            {
                if (index == 2.0)
                    return "square";
                if (index == 3.0)
                    return "cube";
                if (index == 1.0)
                    return "1st";
                return Convert.ToString(index) + "th";
            }
        }

        /// <summary>
        /// When hasParen is set, the outer parentheses of the radicand's first factor are stripped,
        /// so "(x+1)" gives "x+1". Otherwise the radicand is returned unchanged.
        /// </summary>
        public string insideRadicalParen => hasParen ? new CompoundPolyStr(insideRadicalStr).getExpr(0).numerator.getFactor(0).insideParen.str : insideRadicalStr;

        /// <summary>
        /// Gives the opening bracket type of the radicand's first factor, and the next property
        /// gives its closing type, so callers can rebuild the same brackets.
        /// </summary>
        public string insideRadicalOpenParen => new CompoundPolyStr(insideRadicalStr).getExpr(0).numerator.getFactor(0).getOpenParenType();

        public string insideRadicalCloseParen => new CompoundPolyStr(insideRadicalStr).getExpr(0).numerator.getFactor(0).getCloseParenType();

        public RadicalBase(string intxt) : base(intxt)
        {
        }

        public RadicalBase()
        {
        }
    }
}
