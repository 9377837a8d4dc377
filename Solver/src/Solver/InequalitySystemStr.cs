/*
 * Splits a system string into its separate inequalities by parsing it as an EquationSystemStr and
 * keeping the text of each equation it yields, in the same order. Callers read them by index, as
 * the whole collection, or as a count. An index at or past the count returns an empty string.
 */
using Solver.Solver2.Explanations;
using System.Collections.ObjectModel;


namespace Solver
{
   
    class InequalitySystemStr : EquationSystemStr
    {
        private readonly Collection<string> Inequalities = new Collection<string>();        
     
        public InequalitySystemStr(string inStr)
        {
            EquationSystemStr s = new EquationSystemStr(inStr);
            foreach (Solver.Equations.EquationStr e in s.getAllEq())
            {
                Inequalities.Add(e.str);
            }
        }

        public string get_Inequality(int i)
        {
            if (i < Inequalities.Count)
                return Inequalities[i];
            else
                return "";
        }

        public Collection<string> getAllIneq()
        {
            return Inequalities;
        }

        //Returns the number of inequalities that are in the system
        public int inequalitiesCount
        {
            get { return Inequalities.Count; }
        }

    }
}
