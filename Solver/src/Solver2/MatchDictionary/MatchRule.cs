/*
 * Abstract rule that Init prepares for a node list and MatchesRule tests; by default MakeType
 * yields null and Apply returns the node unchanged.
 */
using System;
using System.Collections.Generic;

namespace Solver2.MatchDictionary
{
    public abstract class MatchRule
    {
        public abstract MatchRule Init(List<Node> nodes);

        public abstract bool MatchesRule(List<Node> nodes, Node input);

        public virtual Type MakeType(Node n) => null;

        public virtual Node Apply(Node node, List<Node> nodeList, Node input) => node;
    }
}
