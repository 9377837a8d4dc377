/*
 * Flattens an expression tree of Node objects into a space-separated token string. Digits and
 * function-name letters become single-character tokens, and structures such as fractions,
 * exponents, radicals, subscripts, limits and absolute values are bracketed by named start,
 * delimiter and end markers. GetInsideString is the public entry point. N2N walks the tree
 * recursively by testing the node against each known factor, binary and unary type in turn, and
 * AddParen wraps a child's tokens in parentheses when that child's paren flag is set. Node types
 * matched by no branch contribute no tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2;
using Solver2.Factors;
using Solver2._0.Operators.UnaryOperators;

namespace OCRUploads
{
    public class NodeToNeighbor
    {
        /// <summary>
        /// Joins the tokens with single spaces, so a sum of x and 1 with no implied operator yields
        /// "x + 1"; a node that produces no tokens yields an empty string.
        /// </summary>
        public static string GetInsideString(Node n)
        {
            return string.Join(" ", N2N(n));
        }
        /// <summary>
        /// Returns the ordered token list for one node, recursing into children either directly or
        /// through AddParen; factor kinds are tried first, then binary operations, then unary
        /// operations.
        /// </summary>
        private static List<string> N2N(Node n)
        {
            var ret = new List<string>();

            Factor factor = n as Factor;
            if (factor != null)
            {
                RationalNumber rationalNumber = factor as RationalNumber;
                if (rationalNumber != null)
                {
                    // Each character of the number's text becomes its own token, so a rational
                    // whose ToString gives "12" adds "1" and "2".
                    ret.AddRange(rationalNumber.ToString().Select(x => x.ToString()));
                }
                else
                {
                    Variable variable = factor as Variable;
                    if (variable != null)
                    {
                        ret.Add(variable.ToString());
                    }
                    else
                    {
                        Constant constant = factor as Constant;
                        if (constant != null)
                        {
                            // A constant is emitted by name as one token, unlike a rational, which
                            // is split per character.
                            ret.Add(constant.ConstName);
                        }
                        else
                        {
                            MixedNumber mixed = factor as MixedNumber;
                            if (mixed != null)
                            {
                                // The mixed number's numerator and denominator are rebuilt as a
                                // temporary Fraction so that the fraction branch produces their
                                // tokens. For whole 2, numerator 3 and denominator 4, if each
                                // part's text is that digit, the tokens are 2, startFrac, 3,
                                // delimFrac, 4, endFrac.
                                RationalNumber denominator = new RationalNumber((decimal)mixed.Denominator);
                                RationalNumber numerator = new RationalNumber((decimal)mixed.Numerator);
                                BinaryOperation localTree = new Fraction(numerator, denominator);
                                ret.AddRange(mixed.Whole.ToString().Select(x => x.ToString()));
                                ret.AddRange(N2N(localTree));
                            }
                        }
                    }
                }

                // A factor returns here, so a Factor of none of the four handled kinds yields an
                // empty list.
                return ret;
            }

            BinaryOperation operation = n as BinaryOperation;
            if (operation != null)
            {
                Addition add = operation as Addition;
                if (add != null)
                {
                    AddParen(ret, add.LeftSideParen, add.LeftChild);
                    // When ImpliedOperator is set, the two operands are written side by side with
                    // no plus token between them.
                    if (!add.ImpliedOperator)
                    {
                        ret.Add("+");
                    }
                    AddParen(ret, add.RightSideParen, add.RightChild);
                }
                else
                {
                    Multiplication multiply = operation as Multiplication;
                    if (multiply != null)
                    {
                        // A product flagged as an implied negative one, whose left child equals
                        // -1, is written as a lone minus sign followed by the right operand. So -1
                        // times x becomes "-" and "x" rather than the characters of -1.
                        if (multiply.ImpliedNegativeOne && multiply.LeftChild.Equals(RationalNumber.NegativeOne))
                        {
                            ret.Add("-");
                        }
                        else
                        {
                            AddParen(ret, multiply.LeftSideParen, multiply.LeftChild);
                        }
                        AddParen(ret, multiply.RightSideParen, multiply.RightChild);
                    }
                    else
                    {
                        Exponentiation exponentiation = operation as Exponentiation;
                        if (exponentiation != null)
                        {
                            AddParen(ret, exponentiation.BaseParen, exponentiation.LeftChild);
                            // The exponent is bracketed by startExp and endExp markers instead of
                            // a caret, so the end of the raised part is explicit.
                            ret.Add("startExp");
                            AddParen(ret, exponentiation.ExponentParen, exponentiation.RightChild);
                            ret.Add("endExp");
                        }
                        else
                        {
                            Fraction fraction = operation as Fraction;
                            if (fraction != null)
                            {
                                ret.Add("startFrac");
                                AddParen(ret, fraction.NumeratorParen, fraction.LeftChild);
                                ret.Add("delimFrac");
                                AddParen(ret, fraction.DenominatorParen, fraction.RightChild);
                                ret.Add("endFrac");
                            }
                            else
                            {
                                Division division = operation as Division;
                                if (division != null)
                                {
                                    AddParen(ret, division.LeftChildParen, division.LeftChild);
                                    ret.Add("÷");
                                    AddParen(ret, division.RightChildParen, division.RightChild);
                                }
                                else
                                {
                                    Log log = operation as Log;
                                    if (log != null)
                                    {
                                        // The log prints as "ln" only when its base is e and the
                                        // base is hidden; an e base with ShowBase set prints "log"
                                        // with e as a subscript.
                                        if (log.Base.Equals(Constant.E) && !log.ShowBase)
                                        {
                                            ret.AddRange(new string[]{"l", "n"});
                                        }
                                        else
                                        {
                                            ret.AddRange(new string[] { "l", "o", "g" });
                                        }
                                        if (log.ShowBase)
                                        {
                                            ret.Add("startSubscript");
                                            ret.AddRange(N2N(log.Base));
                                            ret.Add("endSubscript");
                                        }
                                        // The argument gets parentheses only when Any<Addition>()
                                        // reports true for it, not from a stored paren flag.
                                        AddParen(ret, log.Argument.Any<Addition>(), log.Argument);
                                    }
                                    else
                                    {
                                        Radical radical = operation as Radical;
                                        if (radical != null)
                                        {
                                            ret.Add("startRad");
                                            // delimRad is added even when the index is hidden, so
                                            // an index-less root still emits startRad, delimRad,
                                            // the radicand and endRad.
                                            if (radical.ShowIndex == true)
                                            {
                                                ret.AddRange(N2N(radical.Index));
                                            }
                                            ret.Add("delimRad");
                                            ret.AddRange(N2N(radical.Radicand));
                                            ret.Add("endRad");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            UnaryOperation unary = n as UnaryOperation;
            if (unary != null)
            {
                // AbsoluteValue derives from Function, so it is kept out of the Function branch
                // and written with its own left| and right| markers below.
                Function func = unary is AbsoluteValue ? null : unary as Function;

                // Each element of the function's Type becomes a separate token. The argument is
                // parenthesized by the same Any<Addition>() test used for logs.
                if (func != null)
                {
                    ret.AddRange(func.Type.Select(x => x.ToString()));
                    AddParen(ret, func.Arg.Any<Addition>(), func.Arg);
                }
                else
                {
                    AbsoluteValue abs = unary as AbsoluteValue;
                    if (abs != null)
                    {
                        ret.Add("left|");
                        ret.AddRange(N2N(abs.Arg));
                        ret.Add("right|");
                    }
                    else
                    {
                        Integration integ = unary as Integration;
                        if (integ != null)
                        {
                            ret.Add("∫");
                            // Limits are bracketed only for definite integrals, as lower limit,
                            // delimLimit, upper limit. The integrand, the "d" token and the
                            // integration variable follow in every case.
                            if (integ.IsDefinite)
                            {
                                ret.Add("startLowerLimit");
                                ret.AddRange(N2N(integ.LowerLimit));
                                ret.Add("delimLimit");
                                ret.AddRange(N2N(integ.UpperLimit));
                                ret.Add("endUpperLimit");
                            }
                            ret.AddRange(N2N(integ.Arg));
                            ret.Add("d");
                            ret.AddRange(N2N(integ.WithRespectTo));
                        }
                        else
                        {
                            Percent percent = unary as Percent;
                            if (percent != null)
                            {
                                // Percent and factorial are postfix: the operand, parenthesized
                                // when its Paren flag is set, comes before the symbol.
                                AddParen(ret, percent.Paren, percent.Arg);
                                ret.Add("%");
                            }
                            else
                            {
                                Factorial factorial = unary as Factorial;
                                if (factorial != null)
                                {
                                    AddParen(ret, factorial.Paren, factorial.Arg);
                                    ret.Add("!");
                                }
                            }
                        }
                    }
                }
            }
            // Binary and unary operations return the tokens their matching branch appended.
            return ret;
        }
        /// <summary>
        /// Appends one child's tokens to ret, wrapped in "(" and ")" only when paren is true. It is
        /// the recursion step most branches use, and it fills the caller's list in place instead of
        /// returning a new one.
        /// </summary>
        private static void AddParen(List<string> ret, bool paren, Node inside)
        {
            if (paren)
            {
                ret.Add("(");
            }
            ret.AddRange(N2N(inside));
            if (paren)
            {
                ret.Add(")");
            }
        }
    }       
}
