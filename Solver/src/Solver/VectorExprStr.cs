/*
 * Parses a vector written as an optional front term and a bracketed, comma-separated list of
 * components, keeping each component in order with its position as id. Components are read by
 * index, and the text after a component is rebuilt from ids. The front term is parsed again from
 * the saved text on each access.
 */
using System.Collections;

namespace Solver
{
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
            // The split is on the commas outside any parentheses, so a comma inside a nested call
            // stays within its component.
            foreach (string s in MatrixStr.splitOutsideParen(new FactorStr(ins).insideParen.str, ','))
            {
                ex = new ExprStr(s);
                ex.id = i;
                elements.Add(ex);
                i++;
            }
            insSave = ins;
        }

        public ExprStr get_component(int i)
        {
            // An index at or past size gives an empty component instead of throwing.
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

        public string getRemainingComponents(ExprStr v)
        {
            string result = "";
            
            foreach (ExprStr m in components)
            {
                // Ids follow position, so for components a, b, c with v being a the result is
                // ,b,c) and the closing bracket is added even when nothing follows.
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
            // Polar means the text holds o^ somewhere after its first character.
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
