/*
 * Lets an Irony grammar recognise fixed identifier words by longest match. GetIdentifierTerminal
 * adds its words, tagged with a type, to one character trie shared by the factory, and returns a
 * terminal named after that type. That terminal searches the shared trie but accepts only words of
 * its own type.
 */
using System.Collections.Generic;
using Irony.Parsing;

namespace Solver2.Parser {
    public class IdentifierTerminalFactory {
        public readonly IdentNode Identifiers = new IdentNode();

        public IdentTerminal GetIdentifierTerminal(string type, params string[] idents) {
            foreach (var ident in idents) {
                Identifiers.Add(ident, type);
            }

            return new IdentTerminal(type, this);
        }
    }

    public class IdentNode {
        private readonly Dictionary<char, IdentNode> _childrenDictionary = new Dictionary<char, IdentNode>();
        public string MatchString;
        public string Type;

        public void Add(string name, string type) {
            Add(name, type, name);
        }

        /// <summary>
        /// Adds one character per level and creates missing children. The final node stores the
        /// whole word and its type, so adding the same word again overwrites its type.
        /// </summary>
        public void Add(string name, string type, string rest) {
            if (rest.Length == 0) {
                MatchString = name;
                Type = type;
                return;
            }

            var c = rest[0];
            IdentNode child;
            if (!_childrenDictionary.TryGetValue(c, out child)) {
                child = new IdentNode();
                _childrenDictionary.Add(c, child);
            }

            child.Add(name, type, rest.Length == 1 ? "" : rest.Substring(1));
        }

        /// <summary>
        /// Searches deepest first, then falls back to shorter matches. With "sin" and "sinh" added,
        /// "sinh(" at 0 returns the h node and "sin(" returns the n node. An empty strType accepts
        /// any type.
        /// </summary>
        public IdentNode Get(string input, int pos, string strType = "") {
            if (pos > input.Length) {
                return null;
            }

            if (pos < input.Length) {
                var c = input[pos];
                IdentNode child;
                if (_childrenDictionary.TryGetValue(c, out child)) {
                    var inner = child.Get(input, pos + 1, strType);
                    if (inner != null) {
                        return inner;
                    }
                }
            }

            return MatchString != null &&
                   (string.IsNullOrEmpty(strType) || strType.Equals(Type))
                ? this
                : null;
        }
    }

    public class IdentTerminal : Terminal {
        public IdentifierTerminalFactory Itf;

        public IdentTerminal(string name, IdentifierTerminalFactory itf) : base(name) {
            Itf = itf;
        }

        public override Token TryMatch(ParsingContext context, ISourceStream source) {
            var ident = Itf.Identifiers.Get(source.Text, source.Location.Position, Name);
            if (ident != null) {
                if (ident.Type != null && ident.Type.Equals(Name)) {
                    // Moves PreviewPosition past the matched word so the created token covers just
                    // that text.
                    source.PreviewPosition = source.Location.Position + ident.MatchString.Length;
                    return source.CreateToken(OutputTerminal, ident.MatchString);
                }

                return null;
            }

            return null;
        }
    }
}
