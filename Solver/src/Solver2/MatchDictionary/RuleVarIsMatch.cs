/*
 * Pattern rule that ties a named pattern variable to a nested MatchDictionary. A match holds only
 * when the dictionary accepts each node bound to that variable. Apply rewrites each such node with
 * the dictionary's first result. The input handed to the dictionary is either the caller's input
 * or, when a with-respect-to name is given, the transformed node bound to that name. Init has to
 * run first to supply the positions both methods index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.MatchDictionary
{
    internal class RuleVarIsMatch : MatchRule
    {
        private MatchDictionary _md;
        private string _name;
        private List<int> _posList;

        private int _wrtPos;
        private string _wrt;
        /// <summary>
        /// Maps the node bound at the with-respect-to position to the input the dictionary sees;
        /// the identity is used when none is given.
        /// </summary>
        private Func<Node, Node> _transform; 

        public RuleVarIsMatch(string name, MatchDictionary md, string wrt = null, Func<Node, Node> transform = null)
        {
            _name = name;
            _md = md;
            if (transform == null)
            {
                transform = x => x;
            }
            _transform = transform;
            _wrt = wrt;
        }

        private RuleVarIsMatch(string name, MatchDictionary md, List<int> posList, string wrt, Func<Node, Node> transform, int wrtPos)
        {
            _name = name;
            _md = md;
            _posList = posList;
            _wrt = wrt;
            _transform = transform;
            _wrtPos = wrtPos;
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
                // When the with-respect-to name occurs more than once, the last position wins. The
                // position is stored on this instance as well as in the returned copy.
                if (node != null && _wrt != null && node.ToString().Equals(_wrt))
                {
                    _wrtPos = i;
                }
            }

            return new RuleVarIsMatch(_name, _md, posList, _wrt, _transform, _wrtPos);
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
            // Replaces the caller's input only when a with-respect-to name was configured.
            if (_wrt != null)
            {
                input = _transform(nodes[_wrtPos]);
            }

            // Every recorded position must be contained in the dictionary for that input; having
            // no positions counts as a match.
            return _posList.All(x => _md.Contains(nodes[x], input));
        }

        public override Node Apply(Node node, List<Node> nodeList, Node input)
        {
            if (_wrt != null)
            {
                input = _transform(nodeList[_wrtPos]);
            }
            var final = node;
            foreach (var i in _posList)
            {
                // Only the first result of ApplyAll is used for each position; a position with no
                // result is left unchanged.
                var ans = _md.ApplyAll(nodeList[i], input).FirstOrDefault();
                if (ans != null)
                {
                    // Each result is substituted into the running tree, so later positions build
                    // on earlier rewrites. An error result is dropped and the previous tree is
                    // kept.
                    ans = final.Apply<Node>(nodeList[i], x => ans);
                    if (!ans.Error)
                    {
                        final = ans;
                    }
                }
            }
            return final;
        }
    }
}
