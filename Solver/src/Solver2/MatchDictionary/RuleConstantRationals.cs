using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.MatchDictionary
{
    /// <summary>
    ///     Matches when the nodes at the specified positions are all RationalNumbers and all equal to their specified value.
    ///     i.e GenericMatchRule("Add/Subtract/Multiply/Divide a constant rational")
    /// </summary>
    internal class RuleConstantRationals : MatchRule
    {
        private readonly Dictionary<int, RationalNumber> _posRationals;

        public RuleConstantRationals() {}

        private RuleConstantRationals(Dictionary<int, RationalNumber> posRationals)
        {
            _posRationals = posRationals;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            // Records every rational literal in the pattern by its position so the candidate must
            // repeat the same constant there.
            var posDict = new Dictionary<int, RationalNumber>();
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] is RationalNumber)
                {
                    posDict.Add(i, (RationalNumber) nodes[i]);
                }
            }
            // Init returns a new rule bound to this pattern, leaving the parameterless instance as
            // a reusable template.
            return new RuleConstantRationals(posDict);
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            // Each stored position must still hold an equal RationalNumber in the candidate list;
            // an empty map (pattern without rationals) always matches.
            return _posRationals.All(kvp => kvp.Value.Equals(nodes[kvp.Key]));
        }
    }
}
