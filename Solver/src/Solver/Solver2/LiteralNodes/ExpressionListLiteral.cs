/*
 * Holds a flat chain of child nodes joined by relation strings, such as a < b ≤ c or lines
 * separated by newlines, where Relations[i] sits between ChildNodes[i] and ChildNodes[i+1]. The
 * binary constructor flattens chains: when the left side is already a list, its children and
 * relations are copied and the new relation and right node are appended, so repeated relations
 * build one list instead of nesting. Relations are normalized to Unicode symbols or "\n" on the
 * way in. Each output format walks the children in order and maps each relation through its own
 * table. Equality and hashing cover both sequences in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Solver2;
using Solver.Solver2.Explanations;

namespace Solver.Solver2.LiteralNodes
{
    class ExpressionListLiteral : LiteralNode
    {
        /// <summary>
        /// One entry per gap between adjacent children, so the output loops expect Relations.Count
        /// to be at least ChildNodes.Count - 1; the binary constructor always keeps it exactly one
        /// less.
        /// </summary>
        protected List<string> Relations;

        public ExpressionListLiteral(Node lhs, string relation, Node rhs,
                Node stepParent = null, Explanation explanation = null)
                : base(stepParent, explanation)
        {
            // Flattening example: building (a < b) then ≤ c gives children [a, b, c] and relations
            // ["<", "≤"] rather than a list nested inside a list.
            ExpressionListLiteral lhsList = lhs as ExpressionListLiteral;
            if (lhsList != null)
            {
                // ToList copies both lists, so appending below leaves lhsList's own lists
                // unchanged.
                ChildNodes = lhsList.ChildNodes.ToList();
                Relations = lhsList.Relations.ToList();
            }
            else
            {
                ChildNodes = new List<Node>() { lhs };
                Relations = new List<string>();
            }

            // The relation is normalized before storing, so "<=" is kept as "≤" and "_" as "\n".
            Relations.Add(NormalizeRelation(relation));
            ChildNodes.Add(rhs);
        }

        /// <summary>
        /// Takes the lists as given: relations are not normalized and the two counts are not
        /// checked. MatrixLiteral uses this to build each cell from the relations found inside that
        /// cell.
        /// </summary>
        public ExpressionListLiteral(IEnumerable<Node> children, IEnumerable<string> relations,
                Node stepParent = null, Explanation explanation = null)
                : base(stepParent, explanation)
        {
            ChildNodes = children.ToList();
            Relations = relations.ToList();
        }

        /// <summary>
        /// Maps input spellings to display symbols. Both "_" and "&lt;N&gt;" become a newline, and
        /// both "=&gt;" and "-&gt;" become "→". Anything else, such as "&lt;", "=" or ",", is
        /// returned unchanged.
        /// </summary>
        private string NormalizeRelation(string str)
        {
            switch (str)
            {
                case "_":
                case "<N>":
                    return "\n";
                case "<Z>U<z>":
                    return "∪";
                case "<Z>X<z>":
                    return "∩";
                case "<Z>E<z>":
                    return "∈";
                case "$":
                    return "≠";
                case "APPROX":
                    return "≈";
                case "=>":
                case "->":
                    return "→";
                case "<->":
                    return "↔";
                case "<=":
                    return "≤";
                case ">=":
                    return "≥";
                default:
                    return str;
            }
        }

        /// <summary>
        /// Joins the children and the raw relation text with no spacing, so children a, b with "≤"
        /// give "a≤b".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i]);
                if (i < ChildNodes.Count - 1)
                {
                    sb.Append(Relations[i]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each test accepts both the raw and the normalized spelling, so lists built by the list
        /// constructor, which skips normalizing, map the same way. "≤" and "≥" have no entry here
        /// and pass through as symbols. Newlines become the two characters backslash and n.
        /// </summary>
        public override string ToAsciiMath()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToAsciiMath());
                if (i < ChildNodes.Count - 1)
                {
                    sb.Append(
                        Relations[i].Equals("<N>") ? "\\n" :
                        Relations[i].Equals("_") ? "\\n" :
                        Relations[i].Equals("\n") ? "\\n" :
                        Relations[i].Equals("<Z>U<z>") || Relations[i].Equals("∪") ? "\\uu" :
                        Relations[i].Equals("<Z>X<z>") || Relations[i].Equals("∩") ? "\\nn" :
                        Relations[i].Equals("<Z>E<z>") || Relations[i].Equals("∈") ? "\\in" :
                        Relations[i].Equals("$") || Relations[i].Equals("≠") ? "!=" :
                        Relations[i].Equals("APPROX") || Relations[i].Equals("≈") ? "~~" :
                        Relations[i].Equals("=>") || Relations[i].Equals("→") ? "rArr" :
                        Relations[i].Equals("<->") || Relations[i].Equals("↔") ? "harr" :
                        Relations[i]
                        );
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Same walk as the other formats, with each relation mapped by GetRelationSeo.
        /// </summary>
        public override string ToSeoText(SeoTextOptions options)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToSeoText(options));
                if (i < ChildNodes.Count - 1)
                {
                    sb.Append(GetRelationSeo(Relations[i]));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Newline relations get an extra "&lt;n&gt;" marker. For children a, b, c joined by two
        /// newlines: the first gap appends only "&lt;N&gt;", the second appends "&lt;n&gt;" then
        /// "&lt;N&gt;", and the final check appends "&lt;n&gt;", giving
        /// "a&lt;N&gt;b&lt;n&gt;&lt;N&gt;c&lt;n&gt;". As a result, each "&lt;N&gt;" is followed by
        /// one "&lt;n&gt;".
        /// </summary>
        public override string ToSolverFormatUndecorated()
        {
            StringBuilder sb = new StringBuilder();
            bool newlineSep = false;
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToSolverFormat());
                if (i < ChildNodes.Count - 1)
                {
                    if (IsNewline(Relations[i]))
                    {
                        if (newlineSep)
                        {
                            sb.Append("<n>");
                        }
                        newlineSep = true;
                    }
                    sb.Append(GetRelationSolverFormat(Relations[i]));
                }
            }
            if (newlineSep)
            {
                sb.Append("<n>");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Children are written one level deeper inside a single mrow. Each relation comes from
        /// GetRelationXML, except that a newline becomes an mspace line break instead of an mo.
        /// </summary>
        internal override string ToMathMLUndecorated(System.Globalization.CultureInfo ci, int depth)
        {
            StringBuilder sb = new StringBuilder();
            string indent = new string(' ', depth);

            sb.Append(indent + "<mrow>\n");
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                sb.Append(ChildNodes[i].ToMathML(ci, depth + 1));
                if (i < ChildNodes.Count - 1)
                {
                    sb.Append(indent + GetRelationXML(Relations[i], ci, depth) + "\n");
                }
            }
            sb.Append(indent + "</mrow>\n");

            return sb.ToString();
        }

        /// <summary>
        /// Concatenates child LaTeX with the padded relation text from GetRelationLatex.
        /// </summary>
        public override string ToLatex()
        {
            string latex = "";
            for (int i = 0; i < ChildNodes.Count; i++)
            {
                latex += ChildNodes[i].ToLatex();
                if (i < ChildNodes.Count - 1)
                {
                    latex += GetRelationLatex(Relations[i]);
                }
            }
            return latex;
        }

        /// <summary>
        /// Passes this as the step parent. The list constructor copies both lists, so the clone's
        /// lists are its own, but the child nodes are shared rather than cloned.
        /// </summary>
        internal override Node Clone()
        {
            return new ExpressionListLiteral(ChildNodes, (IEnumerable<string>)Relations, this, Explanation);
        }

        /// <summary>
        /// Escapes "&lt;" and "&gt;" as entities and writes the other symbols as numeric character
        /// references. A "," relation is written with the culture's TextInfo.ListSeparator, which
        /// can be ";" in cultures that use a comma as the decimal mark.
        /// </summary>
        private static string GetRelationXML(string relation, System.Globalization.CultureInfo ci, int depth)
        {
            string indent = new string(' ', depth) + "<mo>";
            switch (relation)
            {
                case "<":
                    return indent + "&lt;</mo>";
                case "≤":
                    return indent + "&#x2264;</mo>";
                case ">":
                    return indent + "&gt;</mo>";
                case "≥":
                    return indent + "&#x2265;</mo>";
                case "≠":
                    return indent + "&#x2260;</mo>";
                case "≈":
                    return indent + "&#x2248;</mo>";
                case "∪":
                    return indent + "&#x222A;</mo>";
                case "∩":
                    return indent + "&#x2229;</mo>";
                case "∈":
                    return indent + "&#x2208;</mo>";
                case "∉":
                    return indent + "&#x2209;</mo>";
                case "→":
                    return indent + "&#x2192;</mo>";
                case "↔":
                    return indent + "&#x2194;</mo>";
                case "\n":
                    return "<mspace linebreak=\"newline\" class=\"Linebreak\"/>";
                case ",":
                    return indent + ci.TextInfo.ListSeparator + "</mo>";
                default:
                    return indent + relation + "</mo>";
            }
        }

        /// <summary>
        /// Reverses NormalizeRelation for the normalized symbols, so "≤" goes back to "&lt;=".
        /// Because "-&gt;" and "=&gt;" both normalize to "→", both come back out as "=&gt;". Raw
        /// "_" and "&lt;N&gt;" pass through unchanged.
        /// </summary>
        private static string GetRelationSolverFormat(string relation)
        {
            switch (relation)
            {
                case "\n":
                    return "<N>";
                case "≤":
                    return "<=";
                case "≥":
                    return ">=";
                case "≠":
                    return "$";
                case "≈":
                    return "APPROX";
                case "→":
                    return "=>";
                case "↔":
                    return "<->";
                case "∪":
                    return "<Z>U<z>";
                case "∩":
                    return "<Z>X<z>";
                case "∈":
                    return "<Z>E<z>";
                default:
                    return relation;
            }
        }

        /// <summary>
        /// Accepts raw and normalized spellings alike. Every branch adds surrounding or trailing
        /// spaces, and unknown relations are padded on both sides, so "=" becomes " = ".
        /// </summary>
        private static string GetRelationLatex(string relation)
        {
            switch (relation)
            {
                case "<":
                    return " < ";
                case "≤":
                case "<=":
                    return "\\leq ";
                case ">":
                    return " > ";
                case "≥":
                case ">=":
                    return "\\geq ";
                case "≠":
                case "$":
                    return "\\neq ";
                case "≈":
                case "APPROX":
                    return "\\approx ";
                case "<Z>U<z>":
                case "∪":
                    return "\\cup ";
                case "<Z>X<z>":
                case "∩":
                    return "\\cap ";
                case "<Z>E<z>":
                case "∈":
                    return "\\in ";
                case "∉":
                    return "\\not\\in ";
                case "=>":
                case "->":
                case "→":
                    return "\\rightarrow ";
                case "<->":
                case "↔":
                    return "\\leftrightarrow ";
                case "<N>":
                case "_":
                case "\n":
                    return "\\newline ";
                case ",":
                    return " , ";
                default:
                    return " " + relation + " ";
            }
        }

        /// <summary>
        /// Turns symbols into plain words or ASCII operators, and turns every newline spelling into
        /// "; ". The symbols "→", "↔" and "≈" have no entry here and pass through unchanged.
        /// </summary>
        private static string GetRelationSeo(string relation)
        {
            switch (relation)
            {
                case "≤":
                    return "<=";
                case "≥":
                    return ">=";
                case "≠":
                    return "!=";
                case "∈":
                    return " in ";
                case "∉":
                    return " not in ";
                case "∪":
                    return " union ";
                case "∩":
                    return " intersect ";
                case "<N>":
                case "_":
                case "\n":
                    return "; ";
                default:
                    return relation;
            }
        }

        /// <summary>
        /// Recognizes both the raw newline spellings and the normalized "\n".
        /// </summary>
        private static bool IsNewline(string s)
        {
            return (s == "_" || s == "<N>" || s == "\n");
        }

        /// <summary>
        /// Order-sensitive, so a&lt;b does not equal b&gt;a. Relations are compared as strings, so
        /// an unnormalized "&lt;=" from the list constructor does not match "≤".
        /// </summary>
        public override bool Equals(object obj)
        {
            ExpressionListLiteral that = obj as ExpressionListLiteral;
            if (that == null) return false;

            return this.ChildNodes.SequenceEqual(that.ChildNodes) &&
                this.Relations.SequenceEqual(that.Relations);
        }

        /// <summary>
        /// Hashes the child array and the relation array separately, then combines the two.
        /// </summary>
        public override int GetHashCode()
        {
            int childhash = Node.MakeHash(this.ChildNodes.ToArray());
            int relationhash = Node.MakeHash(this.Relations.ToArray());
            return Node.MakeHash(childhash, relationhash);
        }

        /// <summary>
        /// Returns the live list, not a copy, so any change a caller makes alters this node.
        /// </summary>
        public List<string> GetRelations()
        {
            return Relations;
        }

        /// <summary>
        /// Returns the live list; MatrixLiteral reads children through Children() instead.
        /// </summary>
        public List<Node> GetChildren()
        {
            return ChildNodes;
        }

        /// <summary>
        /// Defined only for a two-child list; a&lt;b&lt;c gives null.
        /// </summary>
        public Node GetLeft()
        {
            if (ChildNodes.Count != 2) return null;
            return ChildNodes[0];
        }

        public Node GetRight()
        {
            if (ChildNodes.Count != 2) return null;
            return ChildNodes[1];
        }

        /// <summary>
        /// Builds a new node through the binary constructor, so the step parent and explanation are
        /// not carried over. If ChildNodes[0] is itself an ExpressionListLiteral, it is flattened
        /// into the result. A list without exactly two children is returned unchanged.
        /// </summary>
        public ExpressionListLiteral ReplaceRight(Node newRight)
        {
            if (ChildNodes.Count != 2) return this;
            return new ExpressionListLiteral(ChildNodes[0], Relations[0], newRight);
        }

        /// <summary>
        /// Same rules as ReplaceRight, but the new left node is the one that gets flattened when it
        /// is a list.
        /// </summary>
        public ExpressionListLiteral ReplaceLeft(Node newLeft)
        {
            if (ChildNodes.Count != 2) return this;
            return new ExpressionListLiteral(newLeft, Relations[0], ChildNodes[1]);
        }
    }
}
