/*
 * Pattern rule requiring that the nodes bound to a named pattern variable do not contain a given
 * variable, for example a coefficient that is constant with respect to x. Init records where the
 * named variable and the with-respect-to variable sit in the pattern. MatchesRule then checks the
 * nodes bound at those same positions.
 */
using System;
using System.Collections.Generic;
using Solver.Solver2.Explanations;
using Solver2.Factors;
using System.Linq;

namespace Solver2.MatchDictionary
{
    internal class RuleConstantWithRespectTo : MatchRule
    {
        private string _name;
        private Variable _withRespectTo;

        private List<int> _posList;
        private int _wrtPos;

        public RuleConstantWithRespectTo(string name, string withRespectTo)
        {
            _name = name;
            // The name is parsed with Node.Make and then cast, so it must produce a Variable or
            // the cast throws.
            _withRespectTo = (Variable) Node.Make(withRespectTo);
        }

        private RuleConstantWithRespectTo(string name, Variable withRespectTo, List<int> posList, int wrtPos)
        {
            _name = name;
            _withRespectTo = withRespectTo;
            _posList = posList;
            _wrtPos = wrtPos;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            var wrtPos = 0;
            // wrtPos becomes the first position equal to the with-respect-to variable, or
            // nodes.Count when that variable does not appear.
            while (wrtPos < nodes.Count && !nodes[wrtPos].Equals(_withRespectTo))
                wrtPos++;

            var posList = new List<int>();

            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i];
                // Each position holding a Variable that prints as the name is recorded.
                if (node is Variable && node.ToString().Equals(_name))
                {
                    posList.Add(i);
                }
            }

            return new RuleConstantWithRespectTo(_name, _withRespectTo, posList, wrtPos);
        }

        public override Type MakeType(Node n)
        {
            if (n is Variable && n.ToString().Equals(_name))
            {
                return typeof (Node);
            }
            return null;
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            var matchTo = _withRespectTo;
            // If the pattern holds the with-respect-to variable, whatever variable was bound there
            // becomes the one to avoid. A non-variable bound there fails the match. Otherwise the
            // fixed variable is used.
            if (_wrtPos < nodes.Count)
            {
                var temp = nodes[_wrtPos] as Variable;
                if (temp != null)
                    matchTo = temp;
                else
                    return false;
            }

            // Example: with name c and with-respect-to x, c bound to 3*y and x bound to x: 3*y
            // holds no x, so the rule matches. With no recorded positions the result is true.
            return _posList.All(i => !nodes[i].Any<Variable>(x => x.Equals(matchTo)));
        }
    }
}
