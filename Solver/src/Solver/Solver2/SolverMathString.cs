/*
 * Wraps a string in the solver's input format and parses it afresh whenever LaTeX, MathML or a
 * node is requested, keeping only the string. Equality and hashing use that string alone, so two
 * instances with identical text are equal even if parsing fails. ToNode and IsParsable turn a
 * ParseException into null or false, while ToLatex and ToMathML let it propagate. Sorter supplies
 * a stable in-place sort.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Solver2;
using Solver2.Factors;
using Solver2.Parser;
using Solver2.Operators.BinaryOperators;

namespace Solver.Solver2
{
    class SolverMathString : ILatexable, IMathMLable, ISolverable
    {
        private readonly string _solverFormat;
      
        public SolverMathString(string solverFormat)
        {
            _solverFormat = solverFormat;
        }

        #region IMathMLable Members

        public string ToMathML(CultureInfo ci, int depth)
        {
            return Parse().ToMathML(ci, depth);
        }

        #endregion

        #region ISolverable Members

        public string ToSolverFormat()
        {
            return _solverFormat;
        }

        #endregion

        #region Object methods

        public override string ToString()
        {
            return _solverFormat;
        }

        public override bool Equals(object obj)
        {
            var other = obj as SolverMathString;
            return other != null && this._solverFormat == other._solverFormat;
        }

        public override int GetHashCode()
        {
            return _solverFormat.GetHashCode();
        }

        #endregion

        #region ILatexable Members

        public string ToLatex()
        {
            return Parse().ToLatex();
        }

        #endregion

        #region Node-related methods

        public Node ToNode()
        {
            try
            {
                return Parse();
            }
            catch (System.Threading.ThreadAbortException thraex)
            {
                throw thraex;
            }
            catch (ParseException)
            {
                return null;
            }
        }

        public bool IsParsable()
        {
            try
            {
                Parse();
                return true;
            }
            catch (System.Threading.ThreadAbortException thraex)
            {
                throw thraex;
            }
            catch (ParseException)
            {
                return false;
            }
        }

        private Node Parse()
        {
            // Blank or whitespace-only input yields an EmptyLiteral without calling the parser, so
            // it always counts as parsable.
            if (_solverFormat.Trim() == "")
            {
                return new Solver.Solver2.LiteralNodes.EmptyLiteral();
            }
            return SolverParser.MakeNode(_solverFormat);
        }

        #endregion
    }

    internal abstract class Sorter
    {
        // Sorts the array in ascending order, with each pair being equally compared maintaining their relative order.
        // This is an insertion sort -- fine since we'll only have a few nodes. And stable to boot!
        internal static void StableSort<T>(T[] array, IComparer<T> comparer)
        {
            for (int i = 0; i < array.Length; i++)
            {
                for (int j = i; j > 0; j--)
                {
                    // The strict less-than leaves equal elements in place, which keeps the sort
                    // stable: for keys 2, 1a, 1b the result is 1a, 1b, 2.
                    if (comparer.Compare(array[j], array[j - 1]) < 0)
                    {
                        T tmp = array[j - 1];
                        array[j - 1] = array[j];
                        array[j] = tmp;
                    }
                    else
                    {
                        // The prefix before j is already sorted, so once an element is not smaller
                        // than its left neighbour it has reached its place.
                        break;
                    }
                }
            }
        }
    }
}
