using System.Collections;

namespace Solver
{
    /// <summary>
    /// A vector written as a parenthesised, comma-separated component list, possibly with a front
    /// scalar.
    /// </summary>
    class VectorExprStr : ExprBase
    {
        public int size
        {
            get
            {
                if (elements.Count != 0)
                {
                    return elements.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        private readonly string insSave;
        private readonly ArrayList elements = new ArrayList();


     public VectorExprStr(string ins) : base(ins)
        {
            ExprStr ex = null;
            int i = 0;
            // Only enclosing parentheses are removed, and the split is on top-level commas, so a
            // comma inside a nested call stays within its component.
            foreach (string s in splitTopLevel(stripEnclosing(new FactorStr(ins).insideParen.str)))
            {
                ex = new ExprStr(s);
                // The ids are the component positions, used by getRemainingComponents.
                ex.id = i;
                elements.Add(ex);
                i++;
            }
            insSave = ins;
        }

        private static string stripEnclosing(string s)
        {
            while (s.Length >= 2 && s[0] == '(')
            {
                int depth = 0;
                int k = 0;
                for (; k < s.Length; k++)
                {
                    if (s[k] == '(') depth++;
                    else if (s[k] == ')') depth--;
                    if (depth == 0) break;
                }
                if (k != s.Length - 1) break;
                s = s.Substring(1, s.Length - 2);
            }
            return s;
        }

        private static string[] splitTopLevel(string s)
        {
            ArrayList parts = new ArrayList();
            int depth = 0, start = 0;
            for (int k = 0; k < s.Length; k++)
            {
                if (s[k] == '(') depth++;
                else if (s[k] == ')') depth--;
                else if (s[k] == ',' && depth == 0)
                {
                    parts.Add(s.Substring(start, k - start));
                    start = k + 1;
                }
            }
            parts.Add(s.Substring(start));
            return (string[])parts.ToArray(typeof(string));
        }

        /// <summary>
        /// An index past the end returns an empty expression instead of throwing.
        /// </summary>
        public ExprStr get_component(int i)
        {
            if (i <= size - 1)
            {
                return (ExprStr)elements[i];
            }
            else
            {
                return new ExprStr("");
            }
        }

        public MonomialStr frontTerm
        {
            get
            {
                return new CompoundFactorStr(insSave).frontTerm;
            }
        }

        public ArrayList components
        {
            get
            {
                return elements;
            }
        }

        /// <summary>
        /// Returns the components after v with their leading commas, closed by a parenthesis, for
        /// use as a step suffix.
        /// </summary>
        public string getRemainingComponents(ExprStr v)
        {
            string result = "";
            
            foreach (ExprStr m in components)
            {
                if (m.id > v.id)
                {
                    result = result + "," + m.str;
                }
            }
            result = result + ")";
            return result;
        }

        public bool isPolar()
        {
            // Position 0 is excluded, so "o^" must appear after the first character to count as
            // polar.
            if (insSave.IndexOf("o^") > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }



    }
}
