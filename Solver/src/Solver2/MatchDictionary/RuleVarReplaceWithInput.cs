using System;
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using System.Linq;

namespace Solver2.MatchDictionary
{
    /// <summary>
    ///     Matches when the specified positions are a variable with the specified name and when that variable is replaced
    ///     wtih the current input it matched that position. i.e. GenericRule("x = x")
    /// </summary>
    internal class RuleVarReplaceWithInput : MatchRule
    {
        private string _name;
        private List<int> _posList;

        public RuleVarReplaceWithInput(string name)
        {
            _name = name;
        }

        private RuleVarReplaceWithInput(string name, List<int> posList)
        {
            _name = name;
            _posList = posList;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            var posList = new List<int>();

            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i] as Variable;
                if (node != null && node.ToString().Equals(_name))
                {
                    posList.Add(i);
                }
            }

            return new RuleVarReplaceWithInput(_name, posList);
        }

        public override Type MakeType(Node n)
        {
            if (n is Variable && n.ToString().Equals(_name))
            {
                // Any node may stand in this slot; the equality check in MatchesRule does the
                // filtering.
                return typeof(Node);
            }
            return null;
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            // Each occurrence of the variable must equal the input itself, so "x = x" matches only
            // where both sides are the input.
            return _posList.All(i => nodes[i].Equals(input));
        }
    }
}
