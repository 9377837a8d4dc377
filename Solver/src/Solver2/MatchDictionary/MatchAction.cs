/*
 * Pairs match rules with a delegate: Matches needs every rule to hold, and Apply threads the node
 * through each rule's Apply in list order, then hands the result to the delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solver2.MatchDictionary
{
    public class MatchAction
    {
        private List<MatchRule> _matchRules;
        private Delegate _action;

        public MatchAction(List<MatchRule> matchRules, Delegate action)
        {
            _matchRules = matchRules;
            _action = action;
        }

        public bool Matches(List<Node> nodes, Node input)
        {
            return _matchRules.All(x => x.MatchesRule(nodes, input));
        }

        public Node Apply(Node node, List<Node> nodeList, Node input)
        {
            foreach (var matchRule in _matchRules)
            {
                node = matchRule.Apply(node, nodeList, input);
            }

            // The delegate receives the rewritten node as its only argument, and its result is
            // cast back to Node.
            return (Node)_action.DynamicInvoke(node);
        }
    }
}
