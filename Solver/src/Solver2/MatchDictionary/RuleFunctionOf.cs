/*
 * Pattern rule with the same setup as RuleConstantWithRespectTo but the test inverted: every node
 * bound to the named pattern variable must contain the with-respect-to variable. Init records the
 * positions of the named variable and of the with-respect-to variable in the pattern. MatchesRule
 * reads the bound nodes at those positions.
 */
using System;
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using System.Linq;

namespace Solver2.MatchDictionary
{
    internal class RuleFunctionOf : MatchRule
    {
        private string _name;
        private Variable _withRespectTo;

        private List<int> _posList;
        private int _wrtPos;

        public RuleFunctionOf(string name, string withRespectTo)
        {
            _name = name;
            // Must parse to a Variable, or the cast throws.
            _withRespectTo = (Variable)Node.Make(withRespectTo);
        }

        private RuleFunctionOf(string name, Variable withRespectTo, List<int> posList, int wrtPos)
        {
            _name = name;
            _withRespectTo = withRespectTo;
            _posList = posList;
            _wrtPos = wrtPos;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            var wrtPos = 0;
            // First position equal to the with-respect-to variable, or nodes.Count when the
            // pattern lacks it.
            while (wrtPos < nodes.Count && !nodes[wrtPos].Equals(_withRespectTo))
                wrtPos++;

            var posList = new List<int>();

            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                if (node is Variable && node.ToString().Equals(_name))
                {
                    posList.Add(i);
                }
            }

            return new RuleFunctionOf(_name, _withRespectTo, posList, wrtPos);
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
            // A variable bound at the with-respect-to position replaces the fixed one. Any other
            // node type bound there fails the match.
            var matchTo = _withRespectTo;
            if (_wrtPos < nodes.Count)
            {
                var temp = nodes[_wrtPos] as Variable;
                if (temp != null)
                    matchTo = temp;
                else
                    return false;
            }

            // Example: f bound to sin(x), with x bound to x, passes; f bound to 5 fails. With no
            // positions for the name, All returns true.
            return _posList.All(i => nodes[i].Any<Variable>(x => x.Equals(matchTo)));
        }
    }
}
