/*
 * Defines IComparer<Node> orderings for the terms of a sum or the factors of a product, used for
 * term layout, polynomial form, polynomial division and isolating a node. Most classes expose a
 * static factory that returns a new instance. Several first strip a leading rational coefficient
 * with IgnoreCoefficient.IgnoreLeft, so that 3x^2 and x^2 compare by their remaining part. The
 * exponent-degree comparers cast their inputs to Exponentiation, so they need powers or
 * coefficient-times-power terms, while ComparerTypes supplies type rankings that another comparer
 * delegates to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Irony.Parsing;
using Solver.Solver2.Explanations;
using Solver.Solver2.Operators.UnaryOperators;
using Solver2._0.Operators.UnaryOperators;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Operators.UnaryOperators;
using Solver2.Operators;

namespace Solver2
{
    /// <summary>
    /// The ForceArrangeInTerm is used to ensure that every term is sorted nicely. The coefficient is first and then
    /// the variables are ordered alphabetically.
    /// </summary>
    internal class ForceArrangeInTerm : IComparer<Node>
    {
        /// <summary>
        /// Ranks a factor for in-term ordering, with lower ranks sorting first: rationals 0, π 1,
        /// lowercase-initial variables 2, uppercase-initial variables 3, variables starting with a
        /// listed symbol or any other character 4, e and unlisted constants 5, i 6, and everything
        /// else 7.
        /// </summary>
        private static int GetSortType(Node n)
        {
            if (n is RationalNumber)
            {
                return 0;
            }
            var c = n as Constant;
            if (c != null)
            {
                switch (c.ConstName)
                {
                    case "π":
                        return 1;
                    case "e":
                        return 5;
                    case "i":
                        return 6;
                    default:
                        return 5;
                }
            }
            var variable = n as Variable;
            if (variable != null)
            {
                // The symbol list is checked before the case tests, so a variable starting with
                // one of these characters ranks 4 even when char.IsLower would accept it.
                if ("αθßΓδεµτ".Contains(variable.Name[0])) return 4;
                if (char.IsLower(variable.Name[0]))
                {
                    return 2;
                }
                if (char.IsUpper(variable.Name[0]))
                {
                    return 3;
                }
                return 4;
            }
            return 7;
        }

        /// <summary>
        /// Compares the ranks of each node's GetBase result; for nodes that are their own base,
        /// factors 3, x and π arrange as 3, π, x. Ties between variables of ranks 2 to 4 fall back
        /// to Variable.CompareTo, and other ties return 0.
        /// </summary>
        public int Compare(Node x, Node y)
        {
            int xsort = GetSortType(x.GetBase());
            int ysort = GetSortType(y.GetBase());
            int ret = xsort - ysort;
            if (ret == 0)
            {
                if (xsort == 2 || xsort == 3 || xsort == 4)
                {
                    ret = ((Variable) x.GetBase()).CompareTo((Variable) y.GetBase());
                }
            }
            return ret;
        }

        internal static IComparer<Node> Comparer()
        {
            return new ForceArrangeInTerm();
        }
    }

    /// <summary>
    /// Arranges like the nodes into ascending order based on their exponent. Used for 1) Polynomial division
    /// 2) Polynomial form
    /// </summary>
    internal class ComparerExponentiationDegree : IComparer<Node>
    {
        /// <summary>
        /// Orders powers by ascending numeric exponent, so x^2 precedes x^3. Both arguments must be
        /// Exponentiation or the cast throws, and a non-rational exponent on either side makes the
        /// pair compare equal.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            Exponentiation ae = (Exponentiation)a;
            Exponentiation be = (Exponentiation)b;
            if (ae.RightChild is RationalNumber && be.RightChild is RationalNumber)
            {
                return ((RationalNumber)ae.RightChild).CompareTo((RationalNumber)be.RightChild);
            }
            return 0;
        }

        internal static IComparer<Node> Comparer()
        {
            return new ComparerExponentiationDegree();
        }
    }

    internal class IgnoreCoefficient
    {
        /// <summary>
        /// Returns the right child when the left child is a RationalNumber; otherwise it returns an
        /// error node from Node.MakeError instead of throwing.
        /// </summary>
        internal static Node IgnoreLeft(Multiplication m)
        {
            if (!(m.LeftChild is RationalNumber)) return Node.MakeError("Left term is not a rational number.");
            return m.RightChild;
        }
    }

    internal class ComparerExponentiationDegreeIgnoreCoefficients : IComparer<Node>
    {
        /// <summary>
        /// Drops a leading rational coefficient from either side before the exponent comparison, so
        /// 5x^2 sorts before 2x^3; what remains must still be an Exponentiation.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            Node aNoLeft = a;
            Node bNoLeft = b;

            Multiplication am = a as Multiplication;
            if (am != null)
            {
                aNoLeft = IgnoreCoefficient.IgnoreLeft(am);
            }
            Multiplication bm = b as Multiplication;
            if (bm != null)
            {
                bNoLeft = IgnoreCoefficient.IgnoreLeft(bm);
            }

            return ComparerExponentiationDegree.Comparer().Compare(aNoLeft, bNoLeft);
        }

        internal static IComparer<Node> Comparer()
        {
            return new ComparerExponentiationDegreeIgnoreCoefficients();
        }
    }

    internal class ComparerExponentiationDegreeDescending : IComparer<Node>
    {
        int IComparer<Node>.Compare(Node a, Node b)
        {
            // Negating the ascending result puts the highest exponent first.
            return -1*ComparerExponentiationDegree.Comparer().Compare(a, b);
        }

        internal static IComparer<Node> Comparer()
        {
            return new ComparerExponentiationDegreeDescending();
        }
    }

    internal class ComparerExponentiationDegreeDescendingIgnoreCoefficients : IComparer<Node>
    {
        int IComparer<Node>.Compare(Node a, Node b)
        {
            // Gives the same descending order after coefficients are removed, so 2x^3 comes before
            // 7x^2.
            return -1*ComparerExponentiationDegreeIgnoreCoefficients.Comparer().Compare(a, b);
        }

        internal static IComparer<Node> Comparer()
        {
            return new ComparerExponentiationDegreeDescendingIgnoreCoefficients();
        }
    }

    /// <summary>
    /// Arranges nodes given the nodes' order. For example, _orderedTypes = (Exponentiation, Variable, Rational)
    /// gives the following arrangement. Exponentiation first, then Variable, and last Rational
    /// </summary>
    internal class ComparerTypes : IComparer<Node>
    {
        /// <summary>
        /// Types ranked earliest first. Matching uses exact GetType equality, so a subclass of a
        /// listed type counts as unlisted.
        /// </summary>
        private readonly Type[] _orderedTypes;

        internal ComparerTypes(Type[] types)
        {
            _orderedTypes = types;
        }

        /// <summary>
        /// Walks the list in order, and the first type that matches either side decides. Two nodes
        /// of the same exact type, or of two unlisted types, compare equal. With
        /// ExponentiationVariableRational, a Variable against a RationalNumber returns -1 at the
        /// second entry.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            if (a.GetType() == b.GetType())
            {
                return 0;
            }
            foreach (Type t in _orderedTypes)
            {
                if (a.GetType() == t)
                {
                    return -1;
                }
                if (b.GetType() == t)
                {
                    return 1;
                }
            }
            return 0;
        }

        internal static IComparer<Node> ExponentiationVariableRational()
        {
            return new ComparerTypes(new[] {typeof (Exponentiation), typeof (Variable), typeof (RationalNumber)});
        }

        internal static IComparer<Node> RationalVariableExponentiation()
        {
            return new ComparerTypes(new[] {typeof (RationalNumber), typeof (Variable), typeof (Exponentiation)});
        }

        /// <summary>
        /// Moves rationals ahead of every other type and leaves all other pairs equal.
        /// </summary>
        internal static IComparer<Node> Rational()
        {
            return new ComparerTypes(new[] {typeof (RationalNumber)});
        }
    }

    /// <summary>
    /// Used to arrange nodes in order of a given variable's degree. After arranging in order of a given variable,
    /// the nodes can then be combined using the pseudo polynomial long division algorithm.
    /// </summary>
    internal class ComparerPolyDivisionWrtForm : IComparer<Node>
    {
        /// <summary>
        /// The variable whose degree decides the order; it is set only through the Comparer
        /// factory's initializer.
        /// </summary>
        private Variable Wrt;


        /// <summary>
        /// Sorts by descending degree in Wrt, so x^3 precedes x^2, which precedes a constant.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            decimal aDegree = a.GetPolynomialDegree(Wrt).Value;
            decimal bDegree = b.GetPolynomialDegree(Wrt).Value;


            if (aDegree > bDegree)
                return -1;
            else if (aDegree < bDegree)
                return 1;
            else
                return 0;           
        }

        internal static IComparer<Node> Comparer(Variable wrt)
        {
            return new ComparerPolyDivisionWrtForm()
            {
                Wrt = wrt
            };
        }
    }

    /// <summary>
    /// Arranges the polynomial in polynomial form, notable behavior is with Trig functions and Radicals being
    /// arranged differently.
    /// </summary>
    internal class ComparerPolynomialFormAddition : IComparer<Node>
    {
        /// <summary>
        /// Builds the display order of a sum's terms after removing rational coefficients: ordinary
        /// terms first, then trigonometric terms (including powers of a trig), then Imaginary, and
        /// radicals last. Among ordinary terms, total degree decides first, then the variables,
        /// then the coefficient.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            Node aNoLeft = a;
            Node bNoLeft = b;

            Multiplication am = a as Multiplication;
            if (am != null)
            {
                aNoLeft = IgnoreCoefficient.IgnoreLeft(am);
            }
            Multiplication bm = b as Multiplication;
            if (bm != null)
            {
                bNoLeft = IgnoreCoefficient.IgnoreLeft(bm);
            }


            //Radicals sort last
            if (aNoLeft is Radical)
            {
                if (bNoLeft is Radical)
                {
                    return 0;
                }
                return 1;
            }          
            else if (bNoLeft is Radical)
            {
                return -1;
            }

            //then imaginary
            if (aNoLeft is Imaginary)
            {
                if (bNoLeft is Imaginary)
                {
                    return 0;
                }
                else
                    return 1;
            }
            else if(bNoLeft is Imaginary)
            {
                return -1;
            }

            // Trigs come next
            if (aNoLeft is Trig || (aNoLeft is Exponentiation && ((Exponentiation)aNoLeft).Base is Trig))
            {
                if (bNoLeft is Trig || (bNoLeft is Exponentiation && ((Exponentiation)bNoLeft).Base is Trig))
                {
                    return 0;
                }
                else
                    return 1;
            }
            else if(bNoLeft is Trig || (bNoLeft is Exponentiation && ((Exponentiation)bNoLeft).Base is Trig))
            {
                return -1;
            }



              //degree first
            var aDeg = GetDegree(aNoLeft);
            // A zero-degree term goes after any term with a degree, and otherwise the higher total
            // degree comes first. For x^2*y against x^3 both degrees are 3, so the tie passes to
            // the variable comparison.
            var bDeg = GetDegree(bNoLeft);
            if (aDeg == 0 && bDeg != 0)
                return 1;
            if(bDeg == 0 && aDeg != 0)
                return -1;
            if (aDeg > bDeg)
                return -1;
            if (bDeg > aDeg)
                return 1;
            //Then variable name
            Dictionary<Variable, int> aVars = new Dictionary<Variable, int>();
            // Maps each variable factor of the term to its degree, counting only variables and
            // powers whose base is a variable. Each variable may appear only once per term,
            // because Dictionary.Add throws on a repeated key.
            foreach (var node in aNoLeft.EnumerateOver<Multiplication>().Where(x => x is Exponentiation || x is Variable))
            {
                var nextSub = node is Exponentiation ? ((Exponentiation)node).Base : node;
                if (nextSub is Variable)
                {
                    aVars.Add((Variable)nextSub, GetDegree(node));
                }
            }

            Dictionary<Variable, int> bVars = new Dictionary<Variable, int>();
            foreach (var node in bNoLeft.EnumerateOver<Multiplication>().Where(x => x is Exponentiation || x is Variable))
            {
                var nextSub = node is Exponentiation ? ((Exponentiation)node).Base : node;
                if (nextSub is Variable)
                {
                    bVars.Add((Variable)nextSub, GetDegree(node));
                }
            }

            var aKeys = aVars.Keys.ToArray();
            Array.Sort(aKeys);

            var bKeys = bVars.Keys.ToArray();
            Array.Sort(bKeys);

            // The first differing variable decides by Variable.CompareTo. For the same variable
            // the higher exponent goes first, so x^2*y precedes x*y^2.
            for (int i = 0; i < aKeys.Length && i < bKeys.Length; i++)
            {
                Variable akey = aKeys[i];
                Variable bkey = bKeys[i];
                int comp = akey.CompareTo(bkey);
                if (comp != 0)
                    return comp;
                int aExponent = aVars[akey];
                int bExponent = bVars[bkey];
                if (aExponent > bExponent)
                    return -1;
                else if (bExponent > aExponent)
                    return 1;
            }
            // When one term's sorted variables run out first and all shared positions tie, the
            // term with more variables comes first.
            if (aKeys.Length > bKeys.Length)
                return -1;
            else if (bKeys.Length > aKeys.Length)
                return 1;
            // A term that is not a product counts as coefficient 0; otherwise the larger rational
            // coefficient goes first. So 5x precedes 2x, and 2x precedes a bare x.
            var aNumber = (RationalNumber)0;
            var bNumber = (RationalNumber)0;
            if (am != null && am.LeftChild is RationalNumber)
            {
                aNumber = (RationalNumber)am.LeftChild;
            }
            if (bm != null && bm.LeftChild is RationalNumber)
            {
                bNumber = (RationalNumber)bm.LeftChild;
            }
            if (aNumber.Value > bNumber.Value)
                return -1;
            else if (bNumber.Value > aNumber.Value)
                return 1;
            return 0;
        }

        /// <summary>
        /// Sums a term's integer exponents. A variable counts 1, a power with an integer rational
        /// exponent counts that exponent, and a product adds both sides. Anything else, including a
        /// non-integer or non-rational exponent, counts 0, so x^2*y gives 3.
        /// </summary>
        internal int GetDegree(Node n)
        {
            int degree = 0;
            var asExp = n as Exponentiation;
            var asMul = (n as Multiplication);
            if (asExp != null)
            {
                var exp = asExp.Exponent as RationalNumber;
                if (exp != null && exp.IsInteger())
                {            
                    degree = (int)exp.Value;
                }
            } else if(asMul != null)
            {
                degree = GetDegree(asMul.LeftChild) + GetDegree(asMul.RightChild);
            }else if(n is Variable)
            {
                degree = 1;
            }
            else
            {
                degree = 0;
            }
            return degree;            
        }

        internal static IComparer<Node> Comparer()
        {
            return new ComparerPolynomialFormAddition();
        }
    }

    /// <summary>
    /// Multiple terms are checked against each other to determine if their arrangement is right or not.
    /// </summary>
    internal class CanonicalFormTerms : IComparer<Node>
    {
        /// <summary>
        /// Orders terms for canonical form after removing coefficients. Two bare numbers go larger
        /// first, and a bare number goes after any non-number term. Otherwise the factor lists from
        /// EnumerateOver&lt;Multiplication&gt; are compared position by position with
        /// FactorsInTermCanonical.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            Node aNoLeft = a;
            Node bNoLeft = b;

            Multiplication am = a as Multiplication;
            if (am != null)
            {
                aNoLeft = IgnoreCoefficient.IgnoreLeft(am);
            }
            Multiplication bm = b as Multiplication;
            if (bm != null)
            {
                bNoLeft = IgnoreCoefficient.IgnoreLeft(bm);
            }

            var aRationalNumber = aNoLeft as RationalNumber;
            var bRationalNumber = bNoLeft as RationalNumber;
            if (aRationalNumber != null && bRationalNumber != null)
            {
                return bRationalNumber.CompareTo(aRationalNumber);
            }
            if (aRationalNumber != null)
            {
                return 1;
            }
            if (bRationalNumber != null)
            {
                return -1;
            }
            var aList = aNoLeft.EnumerateOver<Multiplication>().ToList();
            var bList = bNoLeft.EnumerateOver<Multiplication>().ToList();


            var aIndex = 0;
            var comparer = FactorsInTermCanonical.Comparer();
            int comp = 0;
            for (; aIndex < aList.Count && aIndex < bList.Count; aIndex++)
            {
                comp = comparer.Compare(aList[aIndex], bList[aIndex]);
                if (comp != 0)
                {
                    return comp;
                }
            }

            // When every shared position ties, the term with fewer factors comes first, since a
            // positive difference places a after b.
            comp = aList.Count - bList.Count;


            return comp;
        }

        internal static IComparer<Node> Comparer()
        {
            return new CanonicalFormTerms();
        }
    }

    /// <summary>
    /// Arranges the factors of a term into Polynomial Form.
    /// </summary>
    internal class ComparerPolynomialFormMultiplication : IComparer<Node>
    {
        /// <summary>
        /// Orders the factors of one term. Rationals go by ascending value, and variables and
        /// powers of variables go by their base variable, so x and x^3 tie. Two radicals are
        /// compared recursively by their radicands, and all other pairs by the
        /// RationalVariableExponentiation type rank of their bases.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            var aRational = a as RationalNumber;
            var bRational = b as RationalNumber;
            if (aRational != null && bRational != null)
            {
                return aRational.Value.CompareTo(bRational.Value);
            }

            var aBase = a is Exponentiation ? ((Exponentiation) a).Base : a;
            var bBase = b is Exponentiation ? ((Exponentiation) b).Base : b;

            if (aBase is Variable && bBase is Variable)
            {
                return ((Variable)aBase).CompareTo((Variable) bBase);
            }

            var aRadical = a as Radical;
            var bRadical = b as Radical;

            if (aRadical != null && bRadical != null)
            {
                return Comparer().Compare(aRadical.Radicand, bRadical.Radicand);
            }
            // Bases are ranked rather than the nodes themselves, so a power is ranked by its
            // base's type. For a Radical against a RationalNumber, the rational goes first.
            return ComparerTypes.RationalVariableExponentiation().Compare(aBase, bBase);
        }

        internal static IComparer<Node> Comparer()
        {
            return new ComparerPolynomialFormMultiplication();
        }
    }

    /// <summary>
    /// Arranges Nodes based on another Node. When isolating a Node, nodes are arranged so that the Node being isolated is to one side
    /// and the numbers to another
    /// </summary>
    internal class ComparerNodeEquality : IComparer<Node>
    {
        internal readonly Node NodeToBeEqualled;

        internal ComparerNodeEquality(Node n)
        {
            NodeToBeEqualled = n;
        }

        /// <summary>
        /// Puts any node equal to NodeToBeEqualled before the rest. Every other pair compares
        /// equal, including two nodes that both differ from it, so their relative order is left to
        /// the sort.
        /// </summary>
        int IComparer<Node>.Compare(Node a, Node b)
        {
            if (a.Equals(b))
            {
                return 0;
            }
            if (a.Equals(NodeToBeEqualled))
            {
                return -1;
            }
            if (b.Equals(NodeToBeEqualled))
            {
                return 1;
            }
            return 0;
        }
    }

    /// <summary>
    /// If you have a bunch of exponents, this will sort it so that one number is to one side, and the other
    /// exponents are to another side
    /// </summary>
    internal class SortGivenPower : IComparer<Node>
    {
        private readonly RationalNumber _n;

        internal SortGivenPower(RationalNumber n)
        {
            _n = n;
        }

        /// <summary>
        /// Puts nodes whose GetExponet result equals _n ahead of the rest; pairs where both match
        /// or both differ compare equal.
        /// </summary>
        public int Compare(Node a, Node b)
        {
            if (a.GetExponet().Equals(_n) && !b.GetExponet().Equals(_n))
            {
                return -1;
            }
            if (!a.GetExponet().Equals(_n) && b.GetExponet().Equals(_n))
            {
                return 1;
            }
            return 0;
        }
    }

    internal class ForceArrangeInPoly : IComparer<Node>
    {
        private readonly List<Variable> _variableOrder;


        public ForceArrangeInPoly(List<Variable> variableOrder)
        {
            _variableOrder = variableOrder;
        }

        /// <summary>
        /// Returns a degree vector: index 0 is the total degree over all listed variables, and
        /// index k is the degree in the k-th variable of _variableOrder. A degree reported as an
        /// error counts as 0. With order [x, y] and degrees 2 and 1, the result is [3, 2, 1].
        /// </summary>
        public List<RationalNumber> GetDegCount(Node n)
        {
            var ret = new List<RationalNumber> { (RationalNumber)0};
            foreach (var v in _variableOrder)
            {
                var deg = n.GetPolynomialDegree(v);
                if (deg.Error)
                {
                    deg = RationalNumber.Zero;
                }

                ret[0] = (RationalNumber)(ret[0].Value + deg.Value);
                ret.Add(deg);

            }
            return ret;
        }

        /// <summary>
        /// Compares the degree vectors lexicographically in descending order: higher total degree
        /// first, then higher degree in the first listed variable, and so on. With order [x, y],
        /// x^2*y and x*y^2 tie on total 3, and their x degrees of 2 and 1 put x^2*y first.
        /// </summary>
        public int Compare(Node x, Node y)
        {
            var xdc = GetDegCount(x);
            var ydc = GetDegCount(y);
            for (int i = 0; i <= _variableOrder.Count; i++)
            {
                // The decimal difference is truncated to int, so degrees that differ by less than
                // 1, such as 1.5 and 1, count as a tie and the next position decides.
                int diff = (int) (ydc[i].Value - xdc[i].Value);
                if (diff != 0)
                {
                    return diff;
                }
            }
            return 0;
        }
    }
}
