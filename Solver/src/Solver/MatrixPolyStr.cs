using System.Collections;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Solver
{
    /// <summary>
    /// A sum of matrix terms in solver format, such as "2*MATRIX1,2:3,4ENDMATRIX-MATRIX0,1:1,0ENDMATRIX".
    /// A term may hold a scalar in front and several matrices in a product.
    /// </summary>
    internal class MatrixPolyStr
    {
        /// <summary>One matrix, "&lt;M&gt;..&lt;m&gt;" being read as "MATRIX..ENDMATRIX".</summary>
        internal static readonly Regex MatrixPattern = new Regex("MATRIX.*?ENDMATRIX");

        private readonly string _str;
        /// <summary>After replaceWithVar: the matrix each placeholder variable stands for.</summary>
        public Hashtable saveVal = new Hashtable();

        public MatrixPolyStr(string ins)
        {
            _str = ins.Replace("<M>", "MATRIX").Replace("<m>", "ENDMATRIX");
        }

        public string str()
        {
            return _str;
        }

        public bool hasMatrix()
        {
            return _str.Contains("MATRIX");
        }

        /// <summary>
        /// The text with each matrix replaced by a one-letter variable the text does not use yet,
        /// in order of appearance; saveVal maps each such variable to its matrix.
        /// </summary>
        public string replaceWithVar()
        {
            saveVal.Clear();
            string letters = "abcdghjklmnopqrstuvwyz";
            int next = 0;
            return MatrixPattern.Replace(_str, m =>
            {
                while (_str.Contains(letters[next].ToString()))
                    next++;
                string var = letters[next++].ToString();
                saveVal[var] = m.Value;
                return var;
            });
        }

        /// <summary>
        /// The terms, each with its sign: the text is cut at each "+" or "-" outside matrices and
        /// brackets that does not follow an operator.
        /// </summary>
        public Collection<MatrixExprStr> getExprAll()
        {
            Collection<MatrixExprStr> terms = new Collection<MatrixExprStr>();
            int depth = 0, from = 0;
            for (int i = 0; i < _str.Length; i++)
            {
                if (string.CompareOrdinal(_str, i, "ENDMATRIX", 0, 9) == 0)
                {
                    depth--;
                    i += 8;
                }
                else if (string.CompareOrdinal(_str, i, "MATRIX", 0, 6) == 0)
                {
                    depth++;
                    i += 5;
                }
                else if ("([{".IndexOf(_str[i]) >= 0) depth++;
                else if (")]}".IndexOf(_str[i]) >= 0) depth--;
                else if ((_str[i] == '+' || _str[i] == '-') && depth == 0 && i > from && "*/^(".IndexOf(_str[i - 1]) < 0)
                {
                    terms.Add(new MatrixExprStr(_str.Substring(from, i - from)));
                    from = i;
                }
            }
            if (from < _str.Length)
                terms.Add(new MatrixExprStr(_str.Substring(from)));
            return terms;
        }

        public int numberOfTerms
        {
            get { return getExprAll().Count; }
        }

        /// <summary>The whole text is one matrix, with at most a sign before it.</summary>
        public bool isSingleMatrix
        {
            get
            {
                string s = _str.TrimStart('+');
                Match m = MatrixPattern.Match(s);
                return m.Success && m.Index == 0 && m.Length == s.Length;
            }
        }
    }
}
