/*
 * Holds the state of one pattern match over Node trees: named constraints (predicates and declared
 * types), the node already bound to each name, a set of optional pattern nodes, and the Steps and
 * MatchNode results. Objects form a chain through MakeChild. Every lookup checks the local
 * collections first and then defers to the parent, so a child can add rules and bindings without
 * changing its parent. Rules and types must be registered before a name is bound with SetMatch,
 * because once a name is bound locally, IsValid compares against the binding and ignores the rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;

namespace Solver2
{
    public class MatchObject
    {
        public bool LiteralVariables;
        /// <summary>
        /// Not copied by the child constructor, so each child starts again at Rational.
        /// </summary>
        public CoefficientType Coefficient = CoefficientType.Rational;
        public Node Steps;
        public Node MatchNode;
        /// <summary>
        /// Predicate per pattern name; IsValid consults it only while the name has no local
        /// binding.
        /// </summary>
        private readonly SortedDictionary<string, Func<Node, bool>> _rules = new SortedDictionary<string, Func<Node, bool>>();
        /// <summary>
        /// Names bound at this level; SetMatch never rebinds a name that is already here.
        /// </summary>
        private readonly SortedDictionary<string, Node> _matches = new SortedDictionary<string, Node>();
        /// <summary>
        /// Declared node type per pattern name, read by IsType and MakeType.
        /// </summary>
        private readonly SortedDictionary<string, Type> _types = new SortedDictionary<string, Type>();
        private readonly List<Node> _optional = new List<Node>();
        /// <summary>
        /// Null on the root; every lookup falls back through this link.
        /// </summary>
        private readonly MatchObject _parent;

        public MatchObject()
        {

        }

        /// <summary>
        /// Copies LiteralVariables only, leaving rules, types, matches and optional nodes empty, so
        /// the parent's entries are reached through the parent link.
        /// </summary>
        private MatchObject(MatchObject parent)
        {
            _parent = parent;
            LiteralVariables = parent.LiteralVariables;
        }

        public MatchObject MakeChild()
        {
            return new MatchObject(this);
        }

        #region rules and types


        /// <summary>
        /// SortedDictionary.Add throws ArgumentException if this level already has a rule for the
        /// name, though a child may constrain a name its parent already constrains.
        /// </summary>
        public void AddRule(string s, Func<Node, bool> func)
        {
            _rules.Add(s, func);
        }

        /// <summary>
        /// List.Contains uses Node.Equals, so equal nodes are stored once and count as optional
        /// whether or not they are the same instance.
        /// </summary>
        public void MakeOptional(Node n)
        {
            if (!_optional.Contains(n))
            {
                _optional.Add(n);
            }
        }

        public bool IsOptional(Node n)
        {
            if (_optional.Contains(n))
            {
                return true;
            }
            return _parent != null && _parent.IsOptional(n);
        }

        /// <summary>
        /// Order of checks: a local binding wins and the node must equal it; else a local rule
        /// decides; else the parent answers; the root accepts any node for an unconstrained name.
        /// Example: after SetMatch("a", x) succeeds here, IsValid("a", y) is true only when y
        /// equals x, whatever rule "a" has.
        /// </summary>
        public bool IsValid(string s, Node n)
        {

            Func<Node, bool> func;
            Node node;
            if (_matches.TryGetValue(s, out node))
            {
                return node.Equals(n);
            }
            if (_rules.TryGetValue(s, out func))
            {
                return func(n);
            }
            return _parent == null || _parent.IsValid(s, n);
        }

        /// <summary>
        /// Registers a type test and also records the exact type for IsType and MakeType; an
        /// optional func adds a further test on the cast node.
        /// </summary>
        public void AddRuleIsType<T>(string s, Func<T, bool> func = null) where T : Node
        {
            if (func == null)
            {
                AddRule(s, x => x is T);
            }
            else
            {
                AddRule(s, x => x is T && func((T) x));
            }
            _types[s] = typeof (T);
        }

        /// <summary>
        /// True when n already is a T. For a Variable whose name has a declared type at this level,
        /// the declared type must equal T exactly, so a subclass does not count and the parent is
        /// not asked; in every other case the parent answers.
        /// </summary>
        public bool IsType<T>(Node n)
        {
            if (n is T)
            {
                return true;
            }
            var v = n as Variable;
            Type t;
            if (v != null && _types.TryGetValue(v.Name, out t))
            {
                return t == typeof(T);
            }
            return _parent != null && _parent.IsType<T>(n);
        }

        /// <summary>
        /// Lazily yields the forms of n that fit the type declared for s: the RationalNumber
        /// conversion unless it reports Error, each Addition, Multiplication or Exponentiation form
        /// n offers, or n itself for any other declared type it is an instance of. A name
        /// undeclared along the whole chain yields n unchanged from the root.
        /// </summary>
        public IEnumerable<Node> MakeType(string s, Node n)
        {
            Type t;
            if (_types.TryGetValue(s, out t))
            {
                if (t == typeof(RationalNumber))
                {
                    var r = n.MakeRationalNumber();
                    if (!r.Error)
                    {
                        yield return r;
                    }
                }
                else
                    if (t == typeof(Addition))
                    {
                        foreach (Addition add in n.MakeAddition())
                        {
                            yield return add;
                        }
                    }
                    else
                        if (t == typeof(Multiplication))
                        {
                            foreach (Multiplication mult in n.MakeMultiplication())
                            {
                                yield return mult;
                            }
                        }
                        else
                            if (t == typeof(Exponentiation))
                            {
                                foreach (Exponentiation exp in n.MakeExponentiation())
                                {
                                    yield return exp;
                                }
                            }
                            else
                            {
                                if (t.IsInstanceOfType(n))
                                {
                                    yield return n;
                                }
                            }
            }
            else if (_parent == null)
            {
                yield return n;
            }
            else
            {
                foreach (Node no in _parent.MakeType(s, n))
                {
                    yield return no;
                }
            }
        }

        #endregion

        #region matches

        /// <summary>
        /// The binding is stored at this level even when the rule came from a parent. A name
        /// already bound here keeps its node; since IsValid then demands equality, true means the
        /// binding is consistent.
        /// </summary>
        public bool SetMatch(string s, Node n)
        {
            if (IsValid(s, n))
            {
                if (!_matches.ContainsKey(s))
                {
                    _matches.Add(s, n);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A local binding of a type other than T returns false without asking the parent.
        /// </summary>
        public bool TryGetMatch<T>(string s, out T node) where T : Node
        {
            Node n;
            if (_matches.TryGetValue(s, out n))
            {
                node = n as T;                
                return node != null;
            }
            if (_parent != null)
            {
                return _parent.TryGetMatch(s, out node);
            }
            node = null;
            return false;
        }

        /// <summary>
        /// Equal key and node pairs from both levels collapse in Union; a name bound to different
        /// nodes at two levels would make ToDictionary throw. At the root the live internal
        /// dictionary is returned, not a copy.
        /// </summary>
        public SortedDictionary<string, Node> GetAllMatches()
        {
            if (_parent != null)
            {
                return new SortedDictionary<string, Node>(_matches.Union(_parent.GetAllMatches()).ToDictionary(pair => pair.Key, pair => pair.Value));
            }
            return _matches;
        }

        public string MatchesToString()
        {
            // SortedDictionary keeps keys ordered, e.g. a=>x,b=>2.
            return string.Join(",", GetAllMatches().Select((kvp => kvp.Key + "=>" + kvp.Value)));
        }

        #endregion

        #region to strings

        /// <summary>
        /// Puts a space between Steps and the matches only when both are present; with neither the
        /// result is empty.
        /// </summary>
        public override string ToString()
        {
            string res = Steps == null ? "" : Steps.ToString();
            string matchRes = MatchesToString();
            if (!matchRes.Equals(""))
            {
                res += (Steps == null ? "" : " ") + matchRes;
            }
            return res;
        }

        #endregion
    }
}
