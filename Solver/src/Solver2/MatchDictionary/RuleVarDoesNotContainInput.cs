/*
 * Pattern rule that rejects a match when a node bound to the named pattern variable contains the
 * current input node. Init records each position where a Variable printing as the name appears.
 * MakeType types that variable as a plain Node.
 */
using System;
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using System.Linq;

namespace Solver2.MatchDictionary
{
    internal class RuleVarDoesNotContainInput : MatchRule
    {
        private string _name;
        private List<int> _posList;

        public RuleVarDoesNotContainInput(string name)
        {
            _name = name;
        }

        private RuleVarDoesNotContainInput(string name, List<int> posList)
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

            return new RuleVarDoesNotContainInput(_name, posList);
        }

        public override Type MakeType(Node n)
        {
            if (n is Variable && n.ToString().Equals(_name))
            {
                return typeof(Node);
            }
            return null;
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            // Searches each bound node with Any<Node> for a node equal to input. One hit fails the
            // match; an empty position list matches.
            return _posList.All(i => !nodes[i].Any<Node>(x => x.Equals(input)));
        }
    }
}
