/*
 * A trie node keyed by Type: chained Add calls build one child per type in a sequence, SetEnd
 * stores an action at that path's end, and GetAllActions returns the stored actions whose Matches
 * accepts the nodes and input, each paired with those nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solver2.MatchDictionary
{
    public class MatchDictionaryNode
    {
        public MatchDictionaryNode Add(Type t)
        {
            MatchDictionaryNode n = null;
            // Reuses an existing child, so adding the same type twice shares one branch.
            if (!dict.TryGetValue(t, out n))
            {
                n = new MatchDictionaryNode();
                dict.Add(t, n);
            }
            return n;
        }

        public bool TryGetValue(Type t, out MatchDictionaryNode mdn)
        {
            return dict.TryGetValue(t, out mdn);
        }

        private Dictionary<Type, MatchDictionaryNode> dict = new Dictionary<Type, MatchDictionaryNode>();

        private List<MatchAction> _matchActions = new List<MatchAction>();

        public void SetEnd<T>(List<Node> nodeList, List<MatchRule> matchRules, Func<T, Node> action) where T: Node
        {
            matchRules = matchRules.Select(x => x.Init(nodeList)).ToList();
            _matchActions.Add(new MatchAction(matchRules, action));
        }

        public IEnumerable<Tuple<List<Node>, MatchAction>> GetAllActions(List<Node> nodes, Node input)
        {
            return _matchActions.Where(x => x.Matches(nodes, input)).Select(x => new Tuple<List<Node>, MatchAction>(nodes, x));
        }

        public override string ToString()
        {
            // A node holding actions gets a leading "*," and then its child type names.
            return (_matchActions.Any() ? "*," : "") + string.Join(",", dict.Keys.Select(x => x.Name));
        }
    }
}
