/*
 * Supplies three IComparer<Node> orderings for arranging nodes of an expression tree.
 * FactorsInTermCanonical ranks factors by category and then breaks ties within a category by
 * recursing into their parts. The second comparer ranks by node kind, but first unwraps powers
 * with positive integer exponents so they compare like their base. ComparerContainment orders a
 * node before any node whose enumeration contains it. Each class exposes a static Comparer()
 * factory that returns a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solver2
{   
    /// <summary>
    /// Orders factors by category rank first, then by category-specific rules, recursing through
    /// exponents, radical parts and function arguments.
    /// </summary>
    class FactorsInTermCanonical : IComparer<Node>
    {
        /// <summary>
        /// The declaration order sets the rank, and Compare subtracts these values, so reordering
        /// members changes sort order.
        /// </summary>
        enum SortType
        {
            Rational,    
            Constant,    
            VaraibleOrExponent, 
            Radicals,    
            Function,
            Other,    
        }
        private static SortType GetSortType(Node n)
        {
            if (n is Factors.RationalNumber) return SortType.Rational;
            if (n is Factors.Constant) return SortType.Constant;
            if (n is Factors.Variable || n is Operators.BinaryOperators.Exponentiation) return SortType.VaraibleOrExponent;
            if (n is Operators.BinaryOperators.Radical) return SortType.Radicals;
            if (n is Operators.UnaryOperators.Function) return SortType.Function;
            return SortType.Other;
        }

        public int Compare(Node x, Node y)
        {

            var xSortType = GetSortType(x);
            var ySortType = GetSortType(y);
            // For example, Rational (0) against Function (4) gives -4, so the rational number
            // sorts first.
            if (xSortType != ySortType) return (int)xSortType - (int)ySortType;
            switch (xSortType)
            {
                case SortType.Rational:
                    return ((Factors.RationalNumber)x).CompareTo((Factors.RationalNumber)y);
                case SortType.Constant:
                    return ((Factors.Constant)x).CompareTo((Factors.Constant)y);
                case SortType.VaraibleOrExponent:
                    var xBaseType = GetSortType(x.GetBase());
                    var yBaseType = GetSortType(y.GetBase());
                    if (xBaseType != yBaseType) return (int)xBaseType - (int)yBaseType;
                    // The sign is negated so larger exponents come first; with equal bases, x^3
                    // sorts before x^2.
                    var exponentCompare = -1 * this.Compare(x.GetExponet(), y.GetExponet());
                    if (exponentCompare != 0) return exponentCompare;
                    // Falls back to ordinal comparison of the bases' string forms when base
                    // category and exponent both tie.
                    return string.Compare(x.GetBase().ToString(), y.GetBase().ToString(),StringComparison.Ordinal);
                case SortType.Radicals:
                    // Radicals compare by index first and then by radicand, each through this same
                    // comparer.
                    var rateCompare = Compare(((Operators.BinaryOperators.Radical)x).Index, ((Operators.BinaryOperators.Radical)y).Index);
                    if (rateCompare != 0) return rateCompare;
                    return Compare(((Operators.BinaryOperators.Radical)x).Radicand, ((Operators.BinaryOperators.Radical)y).Radicand);
                case SortType.Function:
                    // Functions of different Type order by ordinal string comparison; only equal
                    // types go on to compare arguments.
                    var typeCompare = string.CompareOrdinal(((Operators.UnaryOperators.Function)x).Type, ((Operators.UnaryOperators.Function)y).Type);
                    if (typeCompare != 0) return typeCompare;
                    return Compare(((Operators.UnaryOperators.Function)x).Arg, ((Operators.UnaryOperators.Function)y).Arg);
                default:
                    return     string.Compare(x.ToString(),y.ToString(),StringComparison.Ordinal);
            }

        }
        internal static IComparer<Node> Comparer()
        {
            return new FactorsInTermCanonical();
        }
    }

    /// <summary>
    /// Ranks nodes by kind, with lower values sorting earlier.
    /// </summary>
    class ComparerRationalConstantsVariablesFunctionsAdditions: IComparer<Node>
    {
        private int GetType(Node n)
        {
            if (n is Factors.RationalNumber) return 10;
            if (n is Factors.Constant|| n is Factors.Variable) return 20;
            if (n is Operators.BinaryOperators.Exponentiation) return 30;
            if (n is Operators.UnaryOperators.Function || n is Operators.BinaryOperators.Log || n is Operators.BinaryOperators.Radical) return 40;
            if (n is Operators.BinaryOperators.Addition) return 50;
            return 100;
        }

        /// <summary>
        /// The a operand is unwrapped first, and the recursive call then unwraps b if needed. For
        /// example, x^2 against 3 compares x against 3, giving 20 - 10 = 10, so 3 sorts first.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            var ea = a as Operators.BinaryOperators.Exponentiation;
            if (ea != null)
            {
                var er = ea.Exponent as Factors.RationalNumber;
                if (er != null && er.IsPositive() && er.IsInteger())
                    return Comparer().Compare(ea.Base,b);
            }

            var eb = b as Operators.BinaryOperators.Exponentiation;
            if (eb != null )
            {
                var er = eb.Exponent as Factors.RationalNumber;
                if (er != null && er.IsPositive() && er.IsInteger())
                    return Comparer().Compare(a,eb.Base);
            }

            // Reached only when neither side is a power with a positive integer rational exponent.
            return GetType(a) - GetType(b);
        }
        public static IComparer<Node> Comparer()
        {
            return new ComparerRationalConstantsVariablesFunctionsAdditions();
        }
    }

    /// <summary>
    /// Sorts a node before the nodes whose enumeration contains it.
    /// </summary>
    class ComparerContainment : IComparer<Node>
    {
        int IComparer<Node>.Compare(Node a, Node b)
        {
            if (a == b) return 0;
            // b enumerates a, so the contained node a comes first.
            if (b.Any<Node>(x => x == a)) return -1;
            if (a.Any<Node>(x => x == b)) return 1;
            // Neither node contains the other, so they count as equal.
            return 0;
        }
        public static IComparer<Node> Comparer()
        {
            return new ComparerContainment();
        }

    }
}
