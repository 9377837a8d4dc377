/*
 * Pattern rules that pin one, two or three named pattern variables to node types and can also test
 * the bound nodes with a predicate. MakeType reports the required type for each named variable and
 * null for every other node. Init finds where those variables sit in the pattern. MatchesRule
 * casts the bound nodes at those positions to the declared types and calls the predicate. The
 * one-variable form tests every occurrence; the two- and three-variable forms keep a single
 * position per name and skip the predicate when any name is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver.Solver2.Explanations;
using Solver2.Factors;

namespace Solver2.MatchDictionary
{
    /// <summary>
    ///     Matches when the variable is equivalent to the type specified and, optionally, if it satisfies the specified condition.
    ///     i.e. GenericMatchRule("c/4 is a RationalNumber" with RuleVarIsType)
    /// </summary>
    /// <typeparam name="T">Type of this variable in any context that it appears.</typeparam>
    internal class RuleVarIsType<T> : MatchRule
        where T : Node
    {
        private string _name;
        /// <summary>
        /// Optional predicate; when it is null, the type requirement alone decides.
        /// </summary>
        private Func<T, bool> _when; 
        /// <summary>
        /// Every position where the named variable occurs in the pattern.
        /// </summary>
        private List<int> _posList;

        public RuleVarIsType(string name, Func<T, bool> when = null)
        {
            _name = name;
            _when = when;
        }

        private RuleVarIsType(string name, Func<T, bool> when, List<int> posList)
        {
            _name = name;
            _when = when;
            _posList = posList;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            var posList = new List<int>();

            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i] as Variable;
                // Matches by ToString, so any Variable printing as the name counts.
                if (node != null && node.ToString().Equals(_name))
                {
                    posList.Add(i);
                }
            }

            return new RuleVarIsType<T>(_name, _when, posList);
        }

        public override Type MakeType(Node n)
        {
            // Reports T as the type for the named variable, so the nodes bound there are expected
            // to be T when MatchesRule casts them.
            if (n is Variable && n.ToString().Equals(_name))
            {
                return typeof(T);
            }
            return null;
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            // With no predicate this always matches; otherwise every occurrence must pass. If the
            // variable appears twice, the predicate must hold for both bound nodes.
            return _when == null || _posList.All(i => _when((T)nodes[i]));
        }
    }

    /// <summary>
    /// Two-variable form: the predicate sees the nodes bound to both names together, so it can test
    /// a relation between them.
    /// </summary>
    internal class RuleVarIsType<T1, T2> : MatchRule
        where T1 : Node
        where T2 : Node
    {
        private string _name1;
        private string _name2;
        private Func<T1, T2, bool> _when;

        /// <summary>
        /// Position of each name in the pattern, or -1 when it does not appear.
        /// </summary>
        private int _pos1;
        private int _pos2;

        public RuleVarIsType(string name1, string name2, Func<T1, T2, bool> when = null)
        {
            _name1 = name1;
            _name2 = name2;
            _when = when;
        }

        private RuleVarIsType(string name1, string name2, Func<T1, T2, bool> when, int pos1, int pos2)
        {
            _name1 = name1;
            _name2 = name2;
            _when = when;
            _pos1 = pos1;
            _pos2 = pos2;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            // -1 marks a name that was not found. When a name repeats, the last position
            // overwrites earlier ones.
            var pos1 = -1;
            var pos2 = -1;

            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i] as Variable;
                if (node != null && node.ToString().Equals(_name1))
                {
                    pos1 = i;
                }
                if (node != null && node.ToString().Equals(_name2))
                {
                    pos2 = i;
                }
            }

            return new RuleVarIsType<T1, T2>(_name1, _name2, _when, pos1, pos2);
        }

        public override Type MakeType(Node n)
        {
            // name1 is checked before name2, so if both names are equal the variable gets T1.
            if (n is Variable && n.ToString().Equals(_name1))
            {
                return typeof(T1);
            }
            if (n is Variable && n.ToString().Equals(_name2))
            {
                return typeof(T2);
            }
            return null;
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            // Returns a match without calling the predicate when there is no predicate or either
            // name is absent. The predicate therefore only runs with both nodes bound.
            return _when == null || _pos1 < 0 || _pos2 < 0 || _when((T1) nodes[_pos1], (T2) nodes[_pos2]);
        }
    }

    /// <summary>
    /// Three-variable form, following the same scheme with a third name and type.
    /// </summary>
    internal class RuleVarIsType<T1, T2, T3> : MatchRule
        where T1 : Node
        where T2 : Node
        where T3 : Node
    {
        private string _name1;
        private string _name2;
        private string _name3;
        private Func<T1, T2, T3, bool> _when;

        private int _pos1;
        private int _pos2;
        private int _pos3;

        public RuleVarIsType(string name1, string name2, string name3, Func<T1, T2, T3, bool> when = null)
        {
            _name1 = name1;
            _name2 = name2;
            _name3 = name3;
            _when = when;
        }

        private RuleVarIsType(string name1, string name2, string name3, Func<T1, T2, T3, bool> when, int pos1, int pos2, int pos3)
        {
            _name1 = name1;
            _name2 = name2;
            _name3 = name3;
            _when = when;
            _pos1 = pos1;
            _pos2 = pos2;
            _pos3 = pos3;
        }

        public override MatchRule Init(List<Node> nodes)
        {
            // Each position starts at -1 and ends at the last occurrence of its name.
            var pos1 = -1;
            var pos2 = -1;
            var pos3 = -1;
            for (var i = 0; i < nodes.Count; i++)
            {
                var node = nodes[i] as Variable;
                if (node != null && node.ToString().Equals(_name1))
                {
                    pos1 = i;
                }
                if (node != null && node.ToString().Equals(_name2))
                {
                    pos2 = i;
                }
                if (node != null && node.ToString().Equals(_name3))
                {
                    pos3 = i;
                }
            }

            return new RuleVarIsType<T1, T2, T3>(_name1, _name2, _name3, _when, pos1, pos2, pos3);
            
        }

        public override Type MakeType(Node n)
        {
            // Names are tested in the order name1, name2, name3; the first equal name gives the
            // type.
            if (n is Variable && n.ToString().Equals(_name1))
            {
                return typeof (T1);
            }
            if (n is Variable && n.ToString().Equals(_name2))
            {
                return typeof (T2);
            }
            if (n is Variable && n.ToString().Equals(_name3))
            {
                return typeof(T3);
            }
            return null;
        }

        public override bool MatchesRule(List<Node> nodes, Node input)
        {
            // A missing name or a null predicate makes the rule pass without calling the
            // predicate.
            return _when == null || _pos1 < 0 || _pos2 < 0 || _pos3 < 0 || _when((T1) nodes[_pos1], (T2) nodes[_pos2], (T3) nodes[_pos3]);
        }
    }
}
