/*
 * Records every position each variable name occupies in a pattern. A match is accepted only when
 * the nodes bound at each name's positions all equal one another.
 */
using System.Collections.Generic;
using System.Linq;
using Solver2.Factors;

namespace Solver2.MatchDictionary
{
    /// <summary>
    ///     Matches when the variables in the specified positions are all equal to each other.
    ///     i.e GenericMatchRule("a + a")
    /// </summary>
    internal class RuleSameVarsMatch : MatchRule
    {
        /// <summary>
        /// Maps each variable name to its positions in pattern order; every list holds at least one
        /// entry.
        /// </summary>
        private Dictionary<string, List<int>> _sameVarPos; 

        public RuleSameVarsMatch() {}

        private RuleSameVarsMatch(Dictionary<string, List<int>> sameVarPos)
        {
            _sameVarPos = sameVarPos;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            var sameVarPos = new Dictionary<string, List<int>>();
            for (var i = 0; i < nodes.Count; i++)
            {
                var v = nodes[i] as Variable;
                if (v != null)
                {
                    List<int> posList;
                    // Groups by Variable.Name. A name seen only once still gets a one-entry list,
                    // which always passes.
                    if (!sameVarPos.TryGetValue(v.Name, out posList))
                    {
                        posList = new List<int>();
                        sameVarPos.Add(v.Name, posList);
                    }
                    posList.Add(i); 
                }
            }
            return new RuleSameVarsMatch(sameVarPos);
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            foreach (var kvp in _sameVarPos)
            {
                // Each group is compared against its first bound node. Example: with a at
                // positions 1 and 3, nodes[1] = 3 and nodes[3] = 4 fail, and the first mismatch
                // returns false at once.
                var defaultNode = nodes[kvp.Value.First()];
                foreach (var x in kvp.Value.Skip(1).Select(x => nodes[x]))
                {
                    if (!defaultNode.Equals(x))
                        return false;
                }
            }
            return true;
        }
    }
}
