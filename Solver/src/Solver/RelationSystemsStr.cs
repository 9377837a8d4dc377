using System.Collections.ObjectModel;

namespace Solver
{
    class RelationSystemsStr : EquationSystemStr
    {
        readonly Collection<RelationStr> _functions = new Collection<RelationStr>();

        /// <summary>
        /// Takes in a set of relations, makes Relation strs out of them so that operations can be done on any one of them.
        /// </summary>
        /// <param name="initStr"></param>
        public RelationSystemsStr(string initStr)
            : base(initStr)
        {
            // One RelationStr is created per equation; each equation needs a "name=" left side for
            // later lookup by name.
            foreach (Solver.Equations.EquationStr eq in getAllEq())
                functions.Add(new RelationStr(eq.str));
        }

        internal Collection<RelationStr> functions
        {
            get { return _functions; }
        }

        /// <summary>
        /// Returns the relation of the given equation name.
        /// </summary>
        /// <param name="funcName"></param>
        /// <returns></returns>
        internal RelationStr function(string funcName)
        {
            //Find and return the function
            foreach (RelationStr r in functions)
            {
                // Returns the first relation with a matching name; a missing name gives null,
                // which the composition and inverse callers pass on without a check.
                if (r.name == funcName)
                    return r;
            }

            //The function doesn't exist, so returns null
            return null;
        }
    }
}
