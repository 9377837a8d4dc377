/*
 * Converts an XML string that mixes prose with MathML into an Explanation: text holding " {n} "
 * placeholders plus an array of math Nodes. Parse replaces a few named entities with characters
 * and loads the XML, then MakeExplanation walks the root's children, sending script and math
 * elements through MakeMath and adding other elements as text. MakeSolverNodeFromXmlNode maps each
 * MathML element to one Node, and ParseNodesIntoNode joins sibling results with a
 * recursive-descent parser that reads the flat node list from its last index leftwards. Every list
 * helper that takes a start index either returns a node and sets end to the index just left of
 * what it consumed, or returns null with end equal to start so the caller can try another rule;
 * MakeAddOrEmpty instead returns an EmptyLiteral that consumes nothing. The static fields hold
 * only regexes, the entity table and shared operator literals, so calls share no changing state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Globalization;

using Solver2;
using Solver2.Factors;
using Solver2.Operators.BinaryOperators;
using Solver2.Parser;
using Integration = Solver2._0.Operators.UnaryOperators.Integration;

using Solver.Solver2.Factors;
using Solver.Solver2.LiteralNodes;
using Solver.Solver2.Operators.UnaryOperators;
using Solver.Solver2.Explanations;

namespace Solver.Solver2.Parser
{
    using AbsoluteValue = Solver.Solver2.Operators.UnaryOperators.AbsoluteValue;
    using MixedNumber = global::Solver2.Factors.MixedNumber;

    /// <summary>
    /// Every member is static and nothing is stored between calls; each Parse builds its own
    /// XmlDocument and its own node lists.
    /// </summary>
    public class MathMLParser
    {
        /// <summary>
        /// Shared literals that parsed nodes are compared against with Equals to spot signs and
        /// separators; these three are also the only operators ParseNodesIntoNode accepts when they
        /// stand alone.
        /// </summary>
        private static readonly OperatorLiteral PlusSign = OperatorLiteral.Plus;
        private static readonly OperatorLiteral MinusSign = OperatorLiteral.Minus;
        private static readonly OperatorLiteral Comma = OperatorLiteral.Comma;

        // Some really annoying little gremlins lurk in MathML. For some reason there will be some of these things snuck
        //   in around fraction bars. Causes no end of headaches, so higher up the text is just stripped of them.
        private static Regex _zeroWidthSpaces = new Regex("[\uFEFF\u200B]+");
        /// <summary>
        /// Matches runs of whitespace other than the newline, so spaces and tabs collapse to one
        /// space while the "\n" added for br elements survives; for example "a", a space, a tab, a
        /// space, "b" becomes "a b".
        /// </summary>
        private static Regex _whitespace = new Regex(@"[^\S\n]+");

        // The MathML entities that Node.ToMathML writes; XML itself declares none of them.
        private static readonly Dictionary<string, string> _entities = new Dictionary<string, string>
        {
            { "&InvisibleTimes;", "\u2062" }, { "&sdot;", "⋅" }, { "&times;", "×" }, { "&int;", "∫" }, { "&cong;", "≅" },
            { "&prime;", "′" }, { "&Prime;", "″" }, { "&OverBar;", "‾" }, { "&Cross;", "⨯" },
        };

        /// <summary>
        /// The entity swap has to come before LoadXml because XmlDocument rejects named entities
        /// that no DTD declares. Each entity becomes its character, so "&amp;times;" inside an mo
        /// reaches MakeOperatorNode as "×" and "&amp;InvisibleTimes;" becomes the character that
        /// the mo case turns into an EmptyLiteral. XmlException from loading and ParseException
        /// from the node builders both propagate to the caller.
        /// </summary>
        public static Explanation Parse(string mathML)
        {
            // PreserveWhitespace keeps its default of false, so whitespace-only text between
            // elements is discarded when loading and never reaches MakeSolverNodeFromXmlNode,
            // whose default case would reject a text node.
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources such as DTDs named in the markup are not
            // fetched while loading.
            doc.XmlResolver = null;
            doc.LoadXml(_entities.Aggregate(mathML, (text, entity) => text.Replace(entity.Key, entity.Value)));
            // The root element itself is not parsed as math; only its children are read, as prose,
            // math or shape markers.
            return MakeExplanation(doc.DocumentElement);
        }

        /// <summary>
        /// Only ParseException turns into a false result, and explanation is then null. Any other
        /// exception, including the XmlException that LoadXml throws for malformed markup, still
        /// reaches the caller.
        /// </summary>
        public static bool TryParse(string str, out Explanation explanation)
        {
            explanation = null;
            try
            {
                explanation = Parse(str);
            }
            catch (System.Threading.ThreadAbortException e)
            {
                // Thread aborts are passed on
                throw e;
            }
            catch (ParseException)
            {
                // Ignored; the parser found malformed input, or at least malformed as far as we're concerned
                return false;
            }
            // Parse returned normally here, so explanation holds the object it built.
            return true;
        }

        /// <summary>
        /// Works in two passes. The first turns every child into either a Node or a string; the
        /// second copies strings into the text and swaps each Node for a numbered placeholder,
        /// storing the node at that index. Example: children "Solve ", a math element holding x =
        /// 2, and "." give the text "Solve {0} ." and objects holding the single equation node.
        /// </summary>
        private static Explanation MakeExplanation(XmlNode xml)
        {
            List<object> items = new List<object>();

            // First create a list that contains nodes and strings. The nodes are not parsed until later.
            List<XmlNode> children = xml.ChildNodes.OfType<XmlNode>().ToList();
            for (int i = 0; i < children.Count; i++)
            {
                XmlNode child = children[i];
                // A script wrapper is accepted here as well as a bare math element; MakeMath
                // unwraps it and throws ParseException if no math element is found inside.
                if (child.Name == "script" || child.Name == "math")
                {
                    items.Add(MakeMath(child));
                }
                else if (child.Name == "br")
                {
                    // A line break is kept as a newline character, which the whitespace regex used
                    // at the end deliberately leaves alone.
                    items.Add("\n");
                }
                else if (child.Attributes?.GetNamedItem("class") is XmlNode className &&
                    ShapeLiteral.AsciiOrder.ContainsKey(className.Value))
                {
                    // If there is a shape literal, condense it down into a single literal so that the decoration
                    //   dictionary can be parsed and stored in the literal. It should always appear as the following
                    //   pattern: node of class node > node.
                    string name = className.Value;
                    // A shape marker that is the last child has no table after it, so it is
                    // dropped and nothing is added for it.
                    if (i + 1 >= children.Count)
                    {
                        continue;
                    }

                    // The sibling is taken here, so the loop's own increment then moves past it
                    // whether or not it turns out to be a table.
                    i++;
                    child = children[i];

                    // MakeMath throws ParseException unless the sibling is a script or math
                    // element; a math element whose content is not a single table is skipped
                    // together with its marker.
                    if (!(MakeMath(child) is TableLiteral table))
                    {
                        continue;
                    }

                    // Text nodes have no attributes, so the null-conditional test above keeps them
                    // out of this branch and they fall through to the InnerText case.
                    items.Add(new ShapeLiteral(name, table));
                }
                else
                {
                    // Any other element, and each text node, contributes its InnerText unchanged,
                    // which includes the text of any nested markup it holds.
                    items.Add(child.InnerText);
                }
            }

            // Finally make the explanation by making each node then formatting the string appropriately.
            List<Node> objects = new List<Node>();
            StringBuilder textSB = new StringBuilder();
            // Each item passes through ToExplanationItem first, so a math element that parsed to
            // nothing but a comma is written as a plain "," and never receives a placeholder.
            foreach (object item in items.Select(item => ToExplanationItem(item)))
            {
                if (item is Node node)
                {
                    // The number written is the node's index in objects, so placeholders run 0, 1,
                    // 2 in document order; the padding spaces around them are collapsed with
                    // neighbouring spaces at the end.
                    textSB.Append(" {" + objects.Count + "} ");
                    objects.Add(node);
                }
                else if (item is string str)
                {
                    // Braces in prose are doubled so they cannot be read as placeholders in the
                    // composite-format convention the " {n} " markers follow; "set {a}" becomes
                    // "set {{a}}".
                    textSB.Append(str.Replace("{", "{{").Replace("}", "}}"));
                }
            }

            // Zero-width characters are deleted before whitespace is collapsed, so "a", space,
            // zero-width space, space, "b" first becomes "a  b" and then "a b" instead of keeping
            // a double space.
            string text = textSB.ToString().Trim();
            return new Explanation(_whitespace.Replace(_zeroWidthSpaces.Replace(text, ""), " "), objects.ToArray());
        }

        /// <summary>
        /// Reads a shape element whose first child carries the shape name in its class attribute
        /// and whose later children each carry a decoration style in theirs. For each later child,
        /// its own first child is parsed as an explanation and the first node found is stored under
        /// that style; a child yielding no node is skipped. A style that appears twice makes
        /// SortedDictionary.Add throw ArgumentException.
        /// </summary>
        private static Node MakeShape(XmlNode xmlNode)
        {
            // First element is the name of the shape
            List<XmlNode> children = xmlNode.ChildNodes.OfType<XmlNode>().ToList();
            string name = children.First().Attributes.GetNamedItem("class").Value;

            // Process all the decorations contained in the XML
            SortedDictionary<string, Node> decorations = new SortedDictionary<string, Node>();
            foreach (XmlNode child in children.Skip(1))
            {
                string style = child.Attributes.GetNamedItem("class").Value;
                IEnumerable<Node> contents = MakeExplanation(child.ChildNodes[0]).objects.OfType<Node>();
                if (contents.Any())
                {
                    decorations.Add(style, contents.First());
                }
            }

            return new Solver.Solver2.LiteralNodes.ShapeLiteral(name, decorations);
        }

        // Preprocesses the item before parsing it. Since this is mainly for converting things into explanation form, only
        // the conversion where we need to change the comma literal into a ',' string is present.
        private static object ToExplanationItem(object item)
        {
            // Items that are strings or any other node pass through unchanged; only a node equal
            // to the comma literal is replaced.
            if (OperatorLiteral.Comma.Equals(item))
            {
                return ",";
            }
            return item;
        }

        /// <summary>
        /// A script wrapper is unwrapped to its first child and checked again, so script inside
        /// script works too; only the children of a math element are parsed as an expression.
        /// </summary>
        private static Node MakeMath(XmlNode xml)
        {
            if (xml.Name == "script")
            {
                return MakeMath(xml.ChildNodes[0]);
            }
            else if (xml.Name == "math")
            {
                return MakeExpression(xml.ChildNodes);
            }
            else
            {
                throw new ParseException("MathML not contained in a <math> tag.");
            }
        }

        /// <summary>
        /// Each child is converted on its own and ParseNodesIntoNode then joins the flat list, so
        /// operators sit as OperatorLiteral nodes between their operands: mn 2, mo +, mi x become
        /// the list 2, +, x and then an Addition.
        /// </summary>
        private static Node MakeExpression(XmlNodeList xmlList)
        {
            var solverNodes = new List<Node>();
            foreach (XmlNode xmlNode in xmlList)
            {
                solverNodes.Add(MakeSolverNodeFromXmlNode(xmlNode));
            }
            return ParseNodesIntoNode(solverNodes);
        }

        /// <summary>
        /// Maps one element to one Node by its tag name. Container tags recurse through
        /// MakeExpression or straight back into this method, while leaf tags build literals.
        /// Elements that stand for nothing return EmptyLiteral, which ParseNodesIntoNode later
        /// drops, and any unknown tag, text nodes included, ends in ParseException.
        /// </summary>
        private static Node MakeSolverNodeFromXmlNode(XmlNode xmlNode)
        {
            var tag = xmlNode.Name;
            switch (tag)
            {
                case "mfenced":
                    {
                        // MathML-only feature. Any separators become the separators of an expression list. This results
                        // in equations like (x, y) being able to pass through the parser.
                        var separatorsNode  = xmlNode.Attributes.GetNamedItem("separators");
                        // The attribute is trimmed, so separators made only of spaces count as
                        // none and the children are parsed as one expression.
                        var separators = separatorsNode?.Value.Trim();
                        Node insideParens;
                        if (string.IsNullOrEmpty(separators))
                        {
                            // Without separators the contents form a single expression, so mfenced
                            // holding a, +, b gives the parenthesized sum a + b.
                            insideParens = MakeExpression(xmlNode.ChildNodes);
                        }
                        else
                        {
                            // List of all nodes inside mfenced tag
                            List<Node> nodes = new List<Node>();
                            foreach (XmlNode child in xmlNode.ChildNodes)
                            {
                                // With separators each child is converted alone and never joined
                                // by ParseNodesIntoNode, so every child must already be one
                                // complete node, such as an mrow.
                                nodes.Add(MakeSolverNodeFromXmlNode(child));
                            }

                            if (nodes.Count == 1)
                            {
                                insideParens = nodes[0];
                            }
                            else
                            {
                                // List of all commas inside mfenced tag
                                List<string> commas = new List<string>();
                                // One separator is stored per gap: three children with
                                // separators="," give nodes a, b, c and separators ",", ",". The
                                // whole trimmed attribute string is reused for every gap, so
                                // separators=",;" puts ",;" between each pair.
                                for (int i = 1; i < nodes.Count; i++)
                                {
                                    commas.Add(separators);
                                }

                                insideParens = new ExpressionListLiteral(nodes, commas);
                            }
                        }

                        var openNode = xmlNode.Attributes.GetNamedItem("open");
                        var closeNode = xmlNode.Attributes.GetNamedItem("close");

                        // Missing open or close attributes default to round parentheses, matching
                        // MathML's defaults for mfenced.
                        var openParen = openNode?.Value.Trim() ?? "(";
                        var closeParen = closeNode?.Value.Trim() ?? ")";

                        // MathML thankfully preserves whether or not parens were originally square or curly, which matters
                        // little right now, but is critical for matrices, which are represented by square brackets.

                        if ((openParen == "(" || openParen == "[" || openParen == "{") &&
                            (closeParen == ")" || closeParen == "]" || closeParen == "}"))
                        {
                            // Any mix of round, square and curly delimiters is accepted, so
                            // open="[" with close=")" gives a literal with only the left bracket
                            // flag set; curly braces leave both flags false and behave like round
                            // ones.
                            return new ParenthesesLiteral(insideParens, null, openParen == "[", closeParen == "]", false);
                        }

                        if (openParen == "|" && closeParen == "|")
                        {
                            // Only a bar on both sides gives an absolute value; a bar paired with
                            // any other delimiter reaches the ParseException below.
                            return new Solver.Solver2.Operators.UnaryOperators.AbsoluteValue(insideParens);
                        }

                        throw new ParseException("Unhandled mfenced delimiters: " + openParen + " and " + closeParen);
                    }

                case "mfrac":
                    {
                        // The first child is the numerator and the second the denominator;
                        // removable outer parentheses are stripped and the flags passed to
                        // Fraction record that they were there, so a numerator written as mfenced
                        // x + 1 gives numerator x + 1 with leftHasParens true.
                        var numerator = RemoveParens(MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]), out bool leftHasParens);
                        var denominator = RemoveParens(MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]), out bool rightHasParens);
                        return new Fraction(numerator, denominator, leftHasParens, rightHasParens);
                    }

                case "mi":
                    {
                        // Math identifier. Depending on the string itself, this either represents a variable, or a constant.
                        var innerText = xmlNode.InnerText.Trim();
                        switch (innerText)
                        {
                            case "e":
                                return Constant.E;
                            case "i":
                                return Imaginary.Unit;
                            case "π":
                                return Constant.Pi;
                            case "∞":
                                return Constant.PositiveInfinity;
                            case "°":
                                return OperatorLiteral.Degrees;
                            // The left single and left double quotation marks are read as minute
                            // and second marks, the same meaning the prime characters have inside
                            // mn text.
                            case "‘":
                                return OperatorLiteral.Minutes;
                            case "“":
                                return OperatorLiteral.Seconds;
                            case "%":
                                return OperatorLiteral.Percent;
                            case "→":
                                return OperatorLiteral.ChemistryArrow;
                            case ",":
                                return OperatorLiteral.Comma;
                            // An empty identifier becomes an EmptyLiteral and disappears when
                            // ParseNodesIntoNode filters its list.
                            case "":
                                return new EmptyLiteral();
                            default:
                                // A name Function.Make accepts becomes a function whose argument
                                // is an EmptyLiteral, later filled by MakeFunctionAppl once a
                                // function application sign and argument follow it; any other
                                // name, single letter or longer, becomes a Variable of that exact
                                // text.
                                return global::Solver2.Operators.UnaryOperators.Function.Make(innerText, new EmptyLiteral()) ??
                                       (Node) new Variable(innerText);
                        }
                    }

                case "mmultiscripts":
                    // Currently only used for stats. Process is somewhat similar to mfrac. 
                    {
                        string identifier;
                        // The base must be an mo or mi whose trimmed text is exactly P or C;
                        // anything else throws before the scripts are read.
                        if (xmlNode.ChildNodes[0].Name == "mo" || xmlNode.ChildNodes[0].Name == "mi")
                        {
                            identifier = xmlNode.ChildNodes[0].InnerText.Trim();
                            if (identifier != "P" && identifier != "C")
                            {
                                throw new ParseException("Unknown identifier found in <mmultiscripts>: " + identifier);
                            }
                        }
                        else
                        {
                            throw new ParseException("In <mmultiscripts> the first node was not <mo> or <mi>");
                        }

                        // Child 1 is read as the total and child 4 as the count; children 2 and 3
                        // are never read.
                        var total = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]);
                        var count = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[4]);

                        // After the check above the first character is always 'P' or 'C'.
                        return new StatLiteral(identifier[0], count, total);
                    }

                case "mn":
                    {
                        var innerText = xmlNode.InnerText.Trim();

                        if (innerText == "")
                        {
                            // Regular MathML would ignore an empty table cell, but we need this to allow for table entries
                            // without any contents for making square matrices.
                            return new EmptyLiteral();
                        }

                        // Decimals have a nasty habit of including degree signs, prime signs, and double prime signs.
                        // Each of these is its own node, so makes sure to get the false decimal from the number.
                        if (innerText.Contains("°") || innerText.Contains("′"))
                        {
                            var nodes = new List<string>();
                            var temp = innerText;

                            // Splits the text into pieces: a digit extends the previous piece
                            // unless that piece ends in a degree or prime mark, and a prime
                            // directly after a prime becomes one double prime. Example: "30°15′"
                            // gives "30", "°", "15", "′", and "5′′" gives "5", "″".
                            for (int i = 0; i < temp.Length; i++)
                            {
                                switch (temp[i])
                                {
                                    case '°':
                                        nodes.Add("°");
                                        break;
                                    case '′':
                                        // Double prime is two of the prime sign used together.
                                        if (nodes.Any() && nodes.Last() == "′")
                                        {
                                            nodes[nodes.Count - 1] = "″";
                                        }
                                        else
                                        {
                                            nodes.Add("′");
                                        }
                                        break;
                                    case '″':
                                        nodes.Add("″");
                                        break;
                                    default:
                                        // Adds all the numerical digits to the node list.
                                        if (nodes.Any() && !nodes.Last().EndsWith("°") && !nodes.Last().EndsWith("′"))
                                        {
                                            nodes[nodes.Count - 1] += temp[i];
                                        }
                                        else
                                        {
                                            nodes.Add(temp[i] + "");
                                        }
                                        break;
                                }
                            }

                            // Marks become their operator literals and every other piece must
                            // parse as a decimal, so a stray letter in the number text ends in
                            // ParseException.
                            var solverNodes = new List<Node>();
                            foreach (var item in nodes)
                            {
                                switch (item)
                                {
                                    case "°":
                                        solverNodes.Add(OperatorLiteral.Degrees);
                                        break;
                                    case "′":
                                        solverNodes.Add(OperatorLiteral.Minutes);
                                        break;
                                    case "″":
                                        solverNodes.Add(OperatorLiteral.Seconds);
                                        break;
                                    default:
                                        // Numbers are parsed after to make sure the whole number is parsed together.
                                        if (decimal.TryParse(item, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal realNum))
                                        {
                                            solverNodes.Add(new RationalNumber(realNum));
                                        }
                                        else
                                        {
                                            throw new ParseException("Could not parse as decimal: " + item);
                                        }
                                        break;
                                }
                            }

                            // The pieces are joined by the general parser, where the postfix rules
                            // turn 30, °, 15, ′ into Degree(30) implicitly multiplied by
                            // PrimeLiteral(15, 1).
                            return ParseNodesIntoNode(solverNodes);
                        }

                        // NumberStyles.Number with the invariant culture accepts a leading or
                        // trailing sign, a "." decimal point and "," group separators, so
                        // "1,234.5" becomes 1234.5; text such as "1.2.3", or a value beyond
                        // decimal's range, fails TryParse and throws below.
                        if (decimal.TryParse(innerText, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal realNum2))
                        {
                            return new RationalNumber(realNum2);
                        }

                        throw new ParseException("Could not parse number: " + innerText);
                    }

                case "mo":
                    {
                        var innerText = xmlNode.InnerText.Trim();

                        // Math prefixes represent identifiers that make functions out of a single character, others return
                        // one character functions.
                        if (innerText.Length > 1)
                        {
                            Node node = global::Solver2.Operators.UnaryOperators.Function.Make(innerText, new EmptyLiteral());
                            if (node != null)
                            {
                                return node;
                            }
                        }

                        // "?" and invisible times (U+2062) stand for nothing; factors side by side multiply.
                        if (innerText.Equals("?") || innerText.Equals("\u2062"))
                        {
                            return new EmptyLiteral();
                        }

                        // Any remaining text must be one of the symbols MakeOperatorNode lists, or
                        // ParseException follows.
                        return MakeOperatorNode(innerText);
                    }

                case "mover":
                    {
                        // Both children are converted before the check, so an unknown operator in
                        // either one throws from that conversion; the second child must equal the
                        // overbar literal that an mo holding "‾" produces.
                        var variableNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]);
                        var overbarNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]);

                        // Bar is chosen (as opposed to overline operator) because it is the standard mathematical symbol for the set complement.
                        if (variableNode is Variable variable && overbarNode.Equals(new OperatorLiteral(OperatorType.Overbar)))
                        {
                            return new OverBarLiteral(variable);
                        }

                        throw new ParseException("<mover> element is not a variable with an overbar.");
                    }

                case "mphantom":
                    // Used to translate a square matrix, but otherwise useless
                    return new EmptyLiteral();

                case "mroot":
                    {
                        // First node is the value inside the radical sign, second is the value used for the root.

                        var innerchild = RemoveParens(MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]), out bool degreeHasParens);
                        // MathML lists the radicand first and the root index second, so the index
                        // is read from the second child.
                        var outerchild = RemoveParens(MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]), out bool innerHasParens);

                        // In case of an empty degree, use the regular square root.
                        if (outerchild is EmptyLiteral)
                        {
                            return new global::Solver2.Operators.BinaryOperators.Radical(RationalNumber.Two, innerchild, false);
                        }

                        // Make the main radical operation after parentheses are handled
                        return new global::Solver2.Operators.BinaryOperators.Radical(outerchild, innerchild, true);
                    }

                case "mrow":
                    {
                        // mrow, aka math row, is just a catch-all for most of the appearances made by multi-line equations.
                        // It has an ability where it denotes a proper piecewise by having a { as the first node and all
                        //   other rows forming another mrow.
                        // This is marked by there being an mo (operator) node with the contents { followed by the mtable node.
                        // We can simply jump directly to the mtable node, since the starting brace doesn't actually add
                        // any information (such as literals with standard parens or brackets), and forcing it to exist
                        // makes upgrading old files more difficult.
                        if (xmlNode.ChildNodes.Count > 1 && xmlNode.ChildNodes[0].Name == "mo"
                            && xmlNode.ChildNodes[0].InnerText.Trim() == "{" && xmlNode.ChildNodes[1].Name == "mtable")
                        {
                            return MakePiecewiseFromXmlNode(xmlNode.ChildNodes[1]);
                        }

                        // Otherwise the row is one expression; nested mrow elements are parsed
                        // bottom-up and reach the parent's list as single finished nodes.
                        return MakeExpression(xmlNode.ChildNodes);
                    }

                case "mspace":
                    {
                        // Used to denote vertical bars when producing matrices.
                        // We can simply ignore this.
                        return new EmptyLiteral();
                    }

                case "msqrt":
                    {
                        // We compare this to the exact same code for mroot, but no degree node is given here.
                        // Several children with no mrow around them are one row, as MathML reads them.
                        var rootedNode = RemoveParens(xmlNode.ChildNodes.Count > 1 ? MakeExpression(xmlNode.ChildNodes) : MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]), out bool hasParens);
                        // The index is fixed at two with the same false flag that mroot uses when
                        // its index is empty.
                        return new global::Solver2.Operators.BinaryOperators.Radical(RationalNumber.Two, rootedNode, false);
                    }

                case "mstyle":
                    {
                        var attr = xmlNode.Attributes;
                        // A class that merely starts with "unit" sends the element to
                        // MakeUnitNode, which needs "unit " plus an abbreviation; a bare
                        // class="unit" therefore reaches its default case and throws.
                        if (attr != null && attr["class"] != null && attr["class"].Value.StartsWith("unit", StringComparison.Ordinal))
                        {
                            return MakeUnitNode(xmlNode);
                        }

                        // Non-unit mstyle children are converted one by one and handed to
                        // Concatenation.MakeFromList as they are, EmptyLiterals included, without
                        // passing through ParseNodesIntoNode.
                        var nodes = new Node[xmlNode.ChildNodes.Count];
                        for (int i = 0; i < nodes.Length; i++)
                        {
                            nodes[i] = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[i]);
                        }
                        return Solver.Solver2.Operators.BinaryOperators.Concatenation.MakeFromList(nodes);
                    }

                case "msub":
                    {
                        // Subscript. All node variations (msup, msubsup) all are created in a similar way, just apply the correspodning
                        // method and attempt to specify the type of the mainNode in the way the method wants.
                        var mainNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]);
                        var subscriptNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]);
                        // An empty subscript leaves the base untouched; MakeSubscript decides
                        // which other bases may carry one.
                        return MakeSubscript(mainNode, subscriptNode);
                    }

                case "msubsup":
                    {
                        var mainNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]);
                        var subscriptNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]);
                        var superscriptNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[2]);
                        // Solver2 writes a definite integral's bounds as ∫ with a subscript and superscript.
                        if (new OperatorLiteral(OperatorType.Integral).Equals(mainNode))
                        {
                            return new Integration(new EmptyLiteral(), new Variable(""), true, subscriptNode, superscriptNode);
                        }
                        // For everything else the subscript binds first, so x with subscript 1 and
                        // superscript 2 becomes the variable x with subscript 1, raised to the
                        // power 2.
                        return MakeSuperscript(MakeSubscript(mainNode, subscriptNode), superscriptNode);
                    }

                case "msup":
                    {
                        var mainNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]);
                        var superscriptNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]);
                        // MakeSuperscript also turns a trig function raised to -1 into its inverse
                        // function.
                        return MakeSuperscript(mainNode, superscriptNode);
                    }

                case "mtable":
                    {
                        // Converts an entire table of equations into a table literal (or an exception if the input
                        // is malformed).

                        var table = new List<List<Node>>();
                        foreach (XmlNode row in xmlNode.ChildNodes)
                        {
                            // Each entry is a table row, each of which is an ExpressionListLiteral.
                            if (!(MakeSolverNodeFromXmlNode(row) is ExpressionListLiteral tableRow))
                            {
                                throw new ParseException("Child of table is not a row.");
                            }
                            table.Add(tableRow.GetChildren());
                        }

                        // Determine the final form of the table, added empty entries for cells which are excessively
                        // short (i.e. shorter than the largest table row).
                        int rowLimit = table.Count(x => !x.All(y => y is EmptyLiteral));
                        int colLimit = table.Max(x => x.Count);
                        table.RemoveAll(x => x.All(y => y is EmptyLiteral));
                        var nodes = new Node[rowLimit, colLimit];
                        for (int rowIndex = 0; rowIndex < rowLimit; rowIndex++)
                        {
                            if (!table[rowIndex].All(x => x is EmptyLiteral))
                            {
                                for (int col = 0; col < colLimit; col++)
                                {
                                    // Rows shorter than colLimit are padded on the right with
                                    // fresh EmptyLiterals.
                                    nodes[rowIndex, col] = table[rowIndex].Count > col ?
                                        table[rowIndex][col] : new EmptyLiteral();
                                }
                            }
                        }

                        return new TableLiteral(nodes);
                    }

                case "mtd":
                    {
                        // Each cell in a table by MathML is given by a <mtd> tag.
                        if (!xmlNode.HasChildNodes)
                        {
                            return new EmptyLiteral();
                        }
                        // A cell's children form one expression, so a cell holding x, +, 1 becomes
                        // a single Addition node.
                        return MakeExpression(xmlNode.ChildNodes);
                    }

                case "mtext":
                    {
                        // Primarily used for annotated equations. mtext becomes a word literal, used to determine formatting.
                        var typeAttribute = xmlNode.Attributes.GetNamedItem("type");
                        // Spacing text is dropped; otherwise the WordLiteral keeps the untrimmed
                        // text, which MakePiecewiseFromXmlNode later compares against its list of
                        // connecting words.
                        if ((typeAttribute != null && typeAttribute.Value == "Space") || string.IsNullOrWhiteSpace(xmlNode.InnerText))
                        {
                            return new EmptyLiteral();
                        }

                        return new WordLiteral(xmlNode.InnerText);
                    }

                case "mtr":
                    {
                        var nodes = new List<Node>();
                        // Each row is added to a list of the nodes inside it. ExpressionListLiteral is used to create a single
                        // node, using commas between them.
                        foreach (XmlNode node in xmlNode.ChildNodes)
                        {
                            nodes.Add(MakeSolverNodeFromXmlNode(node));
                        }

                        // The separator list is one shorter than the cell list: three cells give
                        // two "," separators, a single cell gives none.
                        var commas = new List<string>();
                        for (var i = 1; i < nodes.Count; i++)
                        {
                            commas.Add(",");
                        }
                        return new ExpressionListLiteral(nodes, commas);
                    }

                case "munder":
                    {
                        // Only limits are handled: the first child must convert to the limit
                        // operator literal and the second must hold a variable, an arrow and the
                        // target.
                        var munderNode = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]);
                        if (!new OperatorLiteral(OperatorType.Limit).Equals(munderNode))
                        {
                            throw new ParseException("In <munder> expected limit operator.");
                        }
                        var limit = MakeLimitUnder(xmlNode.ChildNodes[1], out Limit.Sidedness sidedness);
                        var variable = limit.Item1;
                        var toLimit = limit.Item2;

                        // The Limit starts with an EmptyLiteral body, which MakeFunctionAppl
                        // replaces once a function application sign and argument follow it.
                        return new Limit(new EmptyLiteral(), variable, toLimit, sidedness);
                    }

                case "munderover":
                    {
                        // munderover usually appears instead of normal subscript for summation and integral literals.
                        var main = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[0]);
                        var under = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[1]);
                        var over = MakeSolverNodeFromXmlNode(xmlNode.ChildNodes[2]);
                        if (new OperatorLiteral(OperatorType.Summation).Equals(main))
                        {
                            return new SumLiteral(new EmptyLiteral(), under, over);
                        }
                        if (new OperatorLiteral(OperatorType.Integral).Equals(main))
                        {
                            // mathML empty literals are still sometimes given bounds.
                            if (under is EmptyLiteral && over is EmptyLiteral)
                            {
                                // Both scripts converting to nothing, as empty mrow elements do,
                                // gives an indefinite integral rather than one with empty bounds.
                                return new Integration(new EmptyLiteral(), new Variable(""), false);
                            }
                            return new Integration(new EmptyLiteral(), new Variable(""), true, under, over);
                        }
                        throw new ParseException("In <munderover> expected summation or integral.");
                    }

                default:
                    throw new ParseException("Unhandled XML node: " + xmlNode.Name);
            }
        }

        /// <summary>
        /// Reads the unit abbreviation after "unit " in the class attribute; matching is exact and
        /// case-sensitive, so "unit km" gives kilometers while "unit KM" or a bare "unit" throws.
        /// </summary>
        private static Solver.Solver2.Factors.Unit MakeUnitNode(XmlNode xmlNode)
        {
            var units = "";
            var attr = xmlNode.Attributes;
            if (attr != null && attr["class"] != null && attr["class"].Value.StartsWith("unit ", StringComparison.Ordinal))
            {
                units = attr["class"].Value.Substring(5); // We just care about stuff after 'unit '
            }

            // Each prefixed unit has its own case rather than being built from a prefix and a
            // base, so only the combinations listed here are known.
            switch (units)
            {
                case "km":
                    return new Solver.Solver2.Factors.Unit(UnitType.Kilometers);
                case "hm":
                    return new Solver.Solver2.Factors.Unit(UnitType.Hectometers);
                case "dam":
                    return new Solver.Solver2.Factors.Unit(UnitType.Decameters);
                case "m":
                    return new Solver.Solver2.Factors.Unit(UnitType.Meters);
                case "dm":
                    return new Solver.Solver2.Factors.Unit(UnitType.Decimeters);
                case "cm":
                    return new Solver.Solver2.Factors.Unit(UnitType.Centimeters);
                case "mm":
                    return new Solver.Solver2.Factors.Unit(UnitType.Millimeters);
                // Here "mi" is the abbreviation for miles, unrelated to the MathML mi element.
                case "mi":
                    return new Solver.Solver2.Factors.Unit(UnitType.Miles);
                case "yd":
                    return new Solver.Solver2.Factors.Unit(UnitType.Yards);
                case "ft":
                    return new Solver.Solver2.Factors.Unit(UnitType.Feet);
                case "in":
                    return new Solver.Solver2.Factors.Unit(UnitType.Inches);
                case "kL":
                    return new Solver.Solver2.Factors.Unit(UnitType.Kiloliters);
                case "hL":
                    return new Solver.Solver2.Factors.Unit(UnitType.Hectoliters);
                case "daL":
                    return new Solver.Solver2.Factors.Unit(UnitType.Decaliters);
                case "L":
                    return new Solver.Solver2.Factors.Unit(UnitType.Liters);
                case "dL":
                    return new Solver.Solver2.Factors.Unit(UnitType.Deciliters);
                case "cL":
                    return new Solver.Solver2.Factors.Unit(UnitType.Centiliters);
                case "mL":
                    return new Solver.Solver2.Factors.Unit(UnitType.Milliliters);
                case "gal":
                    return new Solver.Solver2.Factors.Unit(UnitType.Gallons);
                case "qt":
                    return new Solver.Solver2.Factors.Unit(UnitType.Quarts);
                case "pt":
                    return new Solver.Solver2.Factors.Unit(UnitType.Pints);
                // A lone "c" stands for cups.
                case "c":
                    return new Solver.Solver2.Factors.Unit(UnitType.Cups);
                case "oz":
                    return new Solver.Solver2.Factors.Unit(UnitType.Ounces);
                case "kg":
                    return new Solver.Solver2.Factors.Unit(UnitType.Kilogram);
                case "hg":
                    return new Solver.Solver2.Factors.Unit(UnitType.Hectograms);
                case "dag":
                    return new Solver.Solver2.Factors.Unit(UnitType.Decagrams);
                case "g":
                    return new Solver.Solver2.Factors.Unit(UnitType.Grams);
                case "dg":
                    return new Solver.Solver2.Factors.Unit(UnitType.Decigrams);
                case "cg":
                    return new Solver.Solver2.Factors.Unit(UnitType.Centigrams);
                case "mg":
                    return new Solver.Solver2.Factors.Unit(UnitType.Milligrams);
                case "ton":
                    return new Solver.Solver2.Factors.Unit(UnitType.Tons);
                case "lb":
                    return new Solver.Solver2.Factors.Unit(UnitType.Pounds);
                case "yr":
                    return new Solver.Solver2.Factors.Unit(UnitType.Years);
                case "day":
                    return new Solver.Solver2.Factors.Unit(UnitType.Days);
                case "hr":
                    return new Solver.Solver2.Factors.Unit(UnitType.Hours);
                case "min":
                    return new Solver.Solver2.Factors.Unit(UnitType.Minutes);
                case "s":
                    return new Factors.Unit(UnitType.Seconds);
                default:
                    throw new ParseException("Unknown unit type: " + units);
            }
        }

        /// <summary>
        /// Builds the cases of a piecewise definition from mtable rows. A row with no cells becomes
        /// a single empty cell, a one-cell row keeps that cell's converted children minus
        /// connecting words and commas, and a row with several cells keeps the children of its
        /// first and last cells only, so a middle column such as an "if" cell is skipped. The rows
        /// are then normalized exactly as the mtable case does before the PiecewiseLiteral is made.
        /// </summary>
        private static PiecewiseLiteral MakePiecewiseFromXmlNode(XmlNode table)
        {
            // Connecting words dropped from one-cell rows; a WordLiteral is dropped only when its
            // ToString text equals one of them exactly.
            var words = new[] { "for", "if", "when" };
            var nodes = new List<List<Node>>();
            foreach (XmlNode rowNode in table.ChildNodes)
            {
                var row = new List<Node>();
                if (!rowNode.HasChildNodes)
                {
                    row.Add(new EmptyLiteral());
                    nodes.Add(row);
                    continue;
                }

                var children = rowNode.ChildNodes;
                if (children.Count == 1)
                {
                    // One column/cell
                    foreach (XmlNode node in children[0].ChildNodes) // mrow
                    {
                        var solverNode = MakeSolverNodeFromXmlNode(node);
                        if (!(solverNode is WordLiteral) ||
                            Array.IndexOf(words, (solverNode as WordLiteral).ToString()) < 0)
                        {
                            if (!solverNode.Equals(OperatorLiteral.Comma))
                            {
                                row.Add(solverNode);
                            }
                        }
                    }
                }
                else
                {
                    // For a two-cell row this reads both cells; a cell with no children adds
                    // nothing, which shifts the other cell's nodes into the first columns.
                    foreach (XmlNode node in new[] { children[0], children[children.Count - 1] })
                    {
                        if (node.HasChildNodes)
                        {
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                row.Add(MakeSolverNodeFromXmlNode(child));
                            }
                        }
                    }
                }
                nodes.Add(row);
            }

            // Same normalization as mtable: rows made only of empty cells are removed, colLimit
            // still counts them, and short rows are padded with EmptyLiteral.
            var maxRows = nodes.Count(x => !x.All(y => y is EmptyLiteral));
            var maxCols = nodes.Max(x => x.Count);
            nodes.RemoveAll(x => x.All(y => y is EmptyLiteral));
            var items = new Node[maxRows, maxCols];
            for (int r = 0; r < maxRows; r++)
            {
                if (!nodes[r].All(x => x is EmptyLiteral))
                {
                    for (int c = 0; c < maxCols; c++)
                    {
                        items[r, c] = nodes[r].Count > c ? nodes[r][c] : new EmptyLiteral();
                    }
                }
            }
            return new PiecewiseLiteral(new TableLiteral(items));
        }

        /// <summary>
        /// The under-script must start with an mrow whose first three children are the variable,
        /// the arrow and the target row; x → 0 with superscript + yields x and 0 with RightSided. A
        /// non-variable first child, a missing arrow or a target that MakeToLimit rejects ends in
        /// ParseException, and children past the third are not read.
        /// </summary>
        private static Tuple<Variable, Node> MakeLimitUnder(XmlNode underXml, out Solver.Solver2.Operators.UnaryOperators.Limit.Sidedness sidedness)
        {
            if (underXml.ChildNodes[0].Name != "mrow")
            {
                throw new ParseException("Invalid syntax under limit.");
            }
            var variable = MakeSolverNodeFromXmlNode(underXml.ChildNodes[0].ChildNodes[0]) as Variable;
            var chemArrow = MakeSolverNodeFromXmlNode(underXml.ChildNodes[0].ChildNodes[1]);
            var toLimit = MakeToLimit(underXml.ChildNodes[0].ChildNodes[2], out sidedness);
            if (variable == null || !OperatorLiteral.ChemistryArrow.Equals(chemArrow) || toLimit == null)
            {
                throw new ParseException("Invalid syntax under limit.");
            }
            return Tuple.Create(variable, toLimit);
        }

        /// <summary>
        /// Reads the limit target: mtext padding is skipped, an optional leading + or - is taken,
        /// then either an msup whose superscript is + or -, or a plain node optionally followed by
        /// + or -. The target must convert to a RationalNumber, Constant or Operation, so a bare
        /// variable gives null. Examples: -, ∞ gives negative infinity; 0 with superscript - gives
        /// 0 and LeftSided; 3 alone stays TwoSided.
        /// </summary>
        private static Node MakeToLimit(XmlNode toLimitMrow, out Limit.Sidedness sidedness)
        {
            sidedness = Limit.Sidedness.TwoSided;
            if (toLimitMrow.Name != "mrow")
            {
                return null;
            }
            int i = 0;
            for (; toLimitMrow.ChildNodes[i].Name == "mtext"; i++) ;
            var isNegativeInfinity = false;
            if (toLimitMrow.ChildNodes[i].Name == "mo")
            {
                var sign = MakeSolverNodeFromXmlNode(toLimitMrow.ChildNodes[i]);
                // A leading plus only consumes the sign; unlike a trailing or superscript plus, it
                // does not make the limit one-sided.
                if (!PlusSign.Equals(sign))
                {
                    if (MinusSign.Equals(sign))
                    {
                        isNegativeInfinity = true;
                    }
                    else
                    {
                        return null;
                    }
                }
                i++;
            }
            for (; toLimitMrow.ChildNodes[i].Name == "mtext"; i++) ;
            Node node;
            if (toLimitMrow.ChildNodes[i].Name == "msup")
            {
                node = MakeSolverNodeFromXmlNode(toLimitMrow.ChildNodes[i].ChildNodes[0]);
                // The msup base goes through the same type check as a plain target, so a variable
                // raised to + is rejected too.
                if (!(node is RationalNumber || node is Constant || node is global::Solver2.Operators.Operation))
                {
                    return null;
                }
                var superscript = MakeSolverNodeFromXmlNode(toLimitMrow.ChildNodes[i].ChildNodes[1]);
                if (PlusSign.Equals(superscript))
                {
                    sidedness = Limit.Sidedness.RightSided;
                }
                else if (MinusSign.Equals(superscript))
                {
                    sidedness = Limit.Sidedness.LeftSided;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                node = MakeSolverNodeFromXmlNode(toLimitMrow.ChildNodes[i]);
                if (!(node is RationalNumber || node is Constant || node is global::Solver2.Operators.Operation))
                {
                    return null;
                }
                // Only the single node after the target is examined; anything beyond it is
                // ignored.
                if (i + 1 < toLimitMrow.ChildNodes.Count)
                {
                    var sign = MakeSolverNodeFromXmlNode(toLimitMrow.ChildNodes[i + 1]);
                    if (PlusSign.Equals(sign))
                    {
                        sidedness = Limit.Sidedness.RightSided;
                    }
                    else if (MinusSign.Equals(sign))
                    {
                        sidedness = Limit.Sidedness.LeftSided;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            // A leading minus is applied last, after sidedness is known, so -, 2, + gives -2
            // approached from the right.
            if (isNegativeInfinity)
            {
                return MakeNegated(node);
            }
            return node;
        }

        /// <summary>
        /// Attaches a subscript according to the base: a variable gets it stored on a new Variable,
        /// parentheses keep it as their subscript, a log takes it as its left child, a
        /// concatenation passes it down to its rightmost part, and a constant is first turned into
        /// a variable named after it. Any other base, such as a number, ends in ParseException.
        /// </summary>
        private static Node MakeSubscript(Node mainNode, Node subscriptNode)
        {
            if (subscriptNode is EmptyLiteral)
            {
                return mainNode;
            }

            // Variables can just add the literal as a new variable with the node inside a subscript on it
            if (mainNode is Variable)
            {
                return new Variable(((Variable)mainNode).Name, subscriptNode);
            }

            // Special case to deal with parentheses.
            if (mainNode is ParenthesesLiteral)
            {
                var paren = (ParenthesesLiteral)mainNode;
                return new ParenthesesLiteral(paren.GetChildren()[0], subscriptNode, paren.LeftBracket, paren.RightBracket, false);
            }

            // Since Log never uses the subscript, the subscript is merely inserted as the left child.
            // There is no modification to the way Log behaves or any other functions changed.
            if (mainNode is global::Solver2.Operators.BinaryOperators.Log)
            {
                return new global::Solver2.Operators.BinaryOperators.Log(subscriptNode, ((global::Solver2.Operators.BinaryOperators.Log)mainNode).Argument, true);
            }

            // Special case to deal with concatenation
            if (mainNode is Solver.Solver2.Operators.BinaryOperators.Concatenation)
            {
                // Only the right child is rebuilt, so for a concatenation of a and b the subscript
                // lands on b; when that right child is itself a concatenation, the recursion walks
                // further right.
                return mainNode.Apply(((global::Solver2.Operators.BinaryOperators.BinaryOperation)mainNode).RightChild,
                    (Node rc) => MakeSubscript(rc, subscriptNode));
            }

            if (mainNode is Constant)
            {
                // The constant becomes a plain variable first, so e with subscript 1 is read as a
                // subscripted variable instead of Euler's number.
                return MakeSubscript(new Variable(((Constant)mainNode).ConstName), subscriptNode);
            }

            throw new ParseException("Subscript cannot follow node of type " + mainNode.GetType());
        }

        /// <summary>
        /// Both base and exponent lose removable outer parentheses, and the flags passed to
        /// Exponentiation record which side had them. A trig function raised to exactly -1 becomes
        /// its inverse, so sin to the -1 of x becomes the inverse sine of x; any other exponent, -2
        /// included, gives an ordinary power.
        /// </summary>
        private static Node MakeSuperscript(Node mainNode, Node superscriptNode)
        {
            var baseNode = RemoveParens(mainNode, out bool leftHasParens);
            var exponent = RemoveParens(superscriptNode, out bool rightHasParens);

            if (baseNode is global::Solver2.Operators.UnaryOperators.Trig &&
                exponent.Equals(RationalNumber.NegativeOne))
            {
                return global::Solver2.Operators.UnaryOperators.InverseTrig.MakeTrig(((global::Solver2.Operators.UnaryOperators.Trig)baseNode).Type, true,
                    ((global::Solver2.Operators.UnaryOperators.Trig)baseNode).Arg);
            }

            return new global::Solver2.Operators.BinaryOperators.Exponentiation(baseNode, exponent, leftHasParens, rightHasParens);
        }

        /**
         * <summary>
         * Joins a list of nodes into a single node. The nodes are read from right to left: a list is made of additions
         * separated by operators such as commas or relations, an addition is made of multiplications, and a multiplication
         * is made of factors. Explicit multiplication and division are tried before implicit multiplication.
         * </summary>
         */
        private static Node ParseNodesIntoNode(List<Node> nodes)
        {
            // EmptyLiterals from mphantom, mspace, empty identifiers or invisible times are
            // removed from the caller's own list; i steps back after each removal so the element
            // that shifted into that slot is checked too. This also makes factors on either side
            // of an invisible times adjacent for implicit multiplication.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] is EmptyLiteral)
                {
                    nodes.RemoveAt(i);
                    i--;
                }
            }

            if (nodes.Count == 0)
            {
                return new EmptyLiteral();
            }
            if (nodes.Count == 1)
            {
                // A lone sign or comma is kept as an operator node; any other lone operator, such
                // as "=" or a bare integral sign, throws because the Integration replacement below
                // only runs for lists of two or more.
                if (nodes[0] is OperatorLiteral)
                {
                    if (nodes[0].Equals(MathMLParser.PlusSign) || nodes[0].Equals(MathMLParser.MinusSign) ||
                        nodes[0].Equals(MathMLParser.Comma))
                    {
                        return nodes[0];
                    }
                    throw new ParseException("Illegal single operator: " + nodes[0]);
                }
                return nodes[0];
            }
            // Replace any integral signs with an empty Integration
            for (int index = 0; index < nodes.Count; ++index)
            {
                // An integral sign found in a plain list becomes an indefinite Integration
                // placeholder, which MakeIntegral or MakeFunctionAppl completes with the integrand
                // and variable that follow it.
                if (new OperatorLiteral(OperatorType.Integral).Equals(nodes[index]))
                {
                    nodes[index] = new Integration(new EmptyLiteral(), new Variable(""), false);
                }
            }

            int dummy;
            // Parsing starts at the last index; dummy receives the index just left of the leftmost
            // node consumed, so only a value below zero means the whole list was used. Example: 2,
            // +, 3 gives Addition(2, 3) with end -1.
            var parsed = MakeList(nodes, nodes.Count - 1, out dummy);
            if (parsed != null && dummy < 0)
            {
                return parsed;
            }
            throw new ParseException("Failed to make list from provided nodes");
        }

        /// <summary>
        /// The rightmost item is an addition or an empty item; if an operator that IsGrouper
        /// rejects sits just left of it, everything further left is parsed as another list and the
        /// three become an ExpressionListLiteral. So "x = 2, y = 3" splits at each separator, and
        /// since the right item may be empty, "x =" becomes x, =, and an empty literal.
        /// </summary>
        private static Node MakeList(List<Node> nodes, int start, out int end)
        {
            int addEnd;
            var right = MakeAddOrEmpty(nodes, start, out addEnd);
            if (right == null)
            {
                end = start;
                return null;
            }

            // Any operator that does not group (commas, relations, ...) separates the items of the list
            if (addEnd >= 0)
            {
                var separator = nodes[addEnd] as OperatorLiteral;
                if (separator != null && !separator.IsGrouper())
                {
                    int listEnd;
                    var left = MakeList(nodes, addEnd - 1, out listEnd);
                    // When the left side cannot be parsed, only the right item is returned and end
                    // still points at the separator, leaving it unconsumed; at the top level that
                    // makes ParseNodesIntoNode throw.
                    if (left != null)
                    {
                        var list = new ExpressionListLiteral(left, separator.ToSolverFormat(), right);
                        end = listEnd;
                        return list;
                    }
                }
            }

            end = addEnd;
            return right;
        }

        /// <summary>
        /// Lets a list item be missing: where no addition can be parsed it returns an EmptyLiteral
        /// that consumes nothing, so it never returns null.
        /// </summary>
        private static Node MakeAddOrEmpty(List<Node> nodes, int start, out int end)
        {
            int addEnd;
            var add = MakeAdd(nodes, start, out addEnd);
            if (add != null)
            {
                end = addEnd;
                return add;
            }

            end = start;
            return new EmptyLiteral();
        }

        /// <summary>
        /// Parses a product on the right, then, if a +, - or ± sits just left of it, parses another
        /// sum from there, so chains nest to the left: a - b + c becomes (a + (-b)) + c. If that
        /// left sum cannot be parsed, the sign stays unconsumed and only the product is returned.
        /// </summary>
        private static Node MakeAdd(List<Node> nodes, int start, out int end)
        {
            int multEnd;
            var right = MakeMult(nodes, start, out multEnd);
            if (right == null)
            {
                end = start;
                return null;
            }

            if (multEnd >= 0 && nodes[multEnd] is OperatorLiteral addOp)
            {
                int leftStart = multEnd - 1;
                int leftEnd;
                if (addOp.Equals(PlusSign))
                {
                    var left = MakeAdd(nodes, leftStart, out leftEnd);
                    if (left != null)
                    {
                        var addition = new Addition(RemoveParens(left, out bool leftParens), RemoveParens(right, out bool rightParens),
                            false, leftParens, rightParens);
                        end = leftEnd;
                        return addition;
                    }
                }
                else if (addOp.Equals(MinusSign))
                {
                    var left = MakeAdd(nodes, leftStart, out leftEnd);
                    if (left != null)
                    {
                        // Subtraction is stored as an Addition whose right side is negated and
                        // whose flag is true, so x - 3 holds x and the rational -3, and x - 2y
                        // holds x and (-2)y.
                        var subtraction = new Addition(RemoveParens(left, out bool leftParens), RemoveParens(MakeNegated(right), out bool rightParens),
                            true, leftParens, rightParens);
                        end = leftEnd;
                        return subtraction;
                    }
                }
                else if (addOp.Equals(OperatorLiteral.PlusMinus))
                {
                    var left = MakeAdd(nodes, leftStart, out leftEnd);
                    if (left != null)
                    {
                        var plusMinus = new PlusMinus(RemoveParens(left, out bool leftParens), RemoveParens(right, out bool rightParens),
                            false, leftParens, rightParens);
                        end = leftEnd;
                        return plusMinus;
                    }
                }
            }

            end = multEnd;
            return right;
        }

        /// <summary>
        /// Explicit ⋅, × and ÷ are tried first, with the left side parsed as another product, so a
        /// ÷ b ÷ c becomes (a ÷ b) ÷ c. Next, implicit multiplication re-reads the rightmost bare
        /// factor and any product to its left, and when that succeeds it wins over the single
        /// factor: 2, x becomes 2 times x marked implicit. The lone factor is returned only when
        /// neither applies.
        /// </summary>
        private static Node MakeMult(List<Node> nodes, int start, out int end)
        {
            int factorEnd;
            var right = MakeFactor(nodes, start, out factorEnd);

            // Explicit multiplication and division
            if (right != null && factorEnd >= 0 && nodes[factorEnd] is OperatorLiteral multOp)
            {
                bool isDot = multOp.Equals(OperatorLiteral.MultDot);
                bool isCross = multOp.Equals(OperatorLiteral.MultCross);
                bool isDivide = multOp.Equals(OperatorLiteral.Divide);
                if (isDot || isCross || isDivide)
                {
                    int leftEnd;
                    // If no product can be parsed left of the operator, the explicit form is
                    // abandoned and implicit multiplication is tried next.
                    var left = MakeMult(nodes, factorEnd - 1, out leftEnd);
                    if (left != null)
                    {
                        end = leftEnd;
                        bool leftParens, rightParens;
                        if (isDot)
                        {
                            return new Multiplication(RemoveParens(left, out leftParens), RemoveParens(right, out rightParens),
                                MultiplicationType.Dot, false, leftParens, rightParens);
                        }
                        if (isCross)
                        {
                            return new Multiplication(RemoveParens(left, out leftParens), RemoveParens(right, out rightParens),
                                MultiplicationType.Cross, false, leftParens, rightParens);
                        }
                        if (isDivide)
                        {
                            return new Division(RemoveParens(left, out leftParens), RemoveParens(right, out rightParens),
                                leftParens, rightParens);
                        }
                    }
                }
            }

            // Implicit multiplication
            if (!(right is MixedNumber))
            {
                int bareEnd;
                // MakeBareFactor does not take unary signs, so in 2, -, x the implicit product
                // fails and MakeAdd later handles the minus as subtraction.
                var factor = MakeBareFactor(nodes, start, out bareEnd);
                if (factor != null)
                {
                    int leftEnd;
                    var left = MakeMult(nodes, bareEnd, out leftEnd);
                    if (left != null)
                    {
                        end = leftEnd;
                        // A factor that is the variable "." is dropped, so x followed by a "."
                        // identifier yields just x rather than a product.
                        if (factor is Variable point && point.Name == ".")
                        {
                            return left;
                        }
                        return new Multiplication(RemoveParens(left, out bool leftParens), RemoveParens(factor, out bool rightParens),
                            true, false, leftParens, rightParens);
                    }
                }
            }

            if (right != null)
            {
                end = factorEnd;
                return right;
            }

            end = start;
            return null;
        }

        /// <summary>
        /// A mixed number is tried before unary signs so a whole number and a fraction written side
        /// by side stay one factor.
        /// </summary>
        private static Node MakeFactor(List<Node> nodes, int start, out int end)
        {
            int mixedEnd;
            var mixed = MakeMixedNum(nodes, start, out mixedEnd);
            if (mixed != null)
            {
                end = mixedEnd;
                return mixed;
            }

            int unaryEnd;
            var unary = MakeUnaryPm(nodes, start, out unaryEnd);
            if (unary != null)
            {
                end = unaryEnd;
                return unary;
            }

            end = start;
            return null;
        }

        /// <summary>
        /// Starts from a bare factor and walks left over +, - and ± signs, applying each as a
        /// prefix, but stops at a sign that has a bare factor before it, since that sign is binary
        /// and belongs to MakeAdd. Example: 3, -, -, x gives -x here and leaves the first minus,
        /// producing 3 - (-x). A unary plus is consumed with no effect.
        /// </summary>
        private static Node MakeUnaryPm(List<Node> nodes, int start, out int end)
        {
            int bareEnd;
            var factor = MakeBareFactor(nodes, start, out bareEnd);
            if (factor == null)
            {
                end = start;
                return null;
            }

            var result = factor;
            int index = bareEnd;
            for (; index >= 0; index--)
            {
                bool isPlus = nodes[index].Equals(PlusSign);
                bool isMinus = nodes[index].Equals(MinusSign);
                bool isPlusMinus = nodes[index].Equals(OperatorLiteral.PlusMinus);
                int dummy;

                // A sign that follows a factor is a binary operator, not a unary one
                if (!isPlus && !isMinus && !isPlusMinus || MakeBareFactor(nodes, index - 1, out dummy) != null)
                {
                    break;
                }

                if (isMinus)
                {
                    result = MakeNegated(result);
                }
                else if (isPlusMinus)
                {
                    // A unary ± becomes a PlusMinus whose left side is zero, so ±x is stored as 0
                    // ± x.
                    result = new PlusMinus(RationalNumber.Zero, RemoveParens(result, out bool removed), true, false, removed);
                }
            }

            end = index;
            return result;
        }

        /// <summary>
        /// Tries each construct in a fixed order and returns the first that matches at start:
        /// piecewise, matrix, table, function application, parentheses, absolute value, set, span,
        /// integral, postfix operators, then any single non-operator node. The order settles
        /// overlaps: a table preceded by a brace is a piecewise and a table between brackets is a
        /// matrix, never a bare table.
        /// </summary>
        private static Node MakeBareFactor(List<Node> nodes, int start, out int end)
        {
            int piecewiseEnd;
            var piecewise = MakePiecewise(nodes, start, out piecewiseEnd);
            if (piecewise != null)
            {
                end = piecewiseEnd;
                return piecewise;
            }

            int matrixEnd;
            var matrix = MakeMatrix(nodes, start, out matrixEnd);
            if (matrix != null)
            {
                end = matrixEnd;
                return matrix;
            }

            int tableEnd;
            var table = MakeTable(nodes, start, out tableEnd);
            if (table != null)
            {
                end = tableEnd;
                return table;
            }

            int functionEnd;
            var function = MakeFunctionAppl(nodes, start, out functionEnd);
            if (function != null)
            {
                end = functionEnd;
                return function;
            }

            int parenEnd;
            var paren = MakeParen(nodes, start, out parenEnd);
            if (paren != null)
            {
                // Parentheses preceded by a function letter form a function
                int letterEnd;
                // A function letter before parentheses gives a named function: f, (x) gives
                // Function("f", x), and f, ′, (x) gives Function("f'", x).
                string letter = MakeFunctionLetter(nodes, parenEnd, out letterEnd);
                if (letter != null)
                {
                    end = letterEnd;
                    return new global::Solver2.Operators.UnaryOperators.Function(letter, paren.GetContents());
                }
                // A function name before parentheses, with or without the function application
                // sign between them, takes the parentheses as its argument: "sin(x)".
                int nameAt = parenEnd >= 1 && OperatorLiteral.FunctionApplication.Equals(nodes[parenEnd]) ? parenEnd - 1 : parenEnd;
                // When the parentheses arrive as separate ( and ) tokens, MakeFunctionAppl above
                // sees the ")" literal and declines, so this path reruns it on a three-item list
                // of name, application sign and the assembled parentheses. Without an application
                // sign the name must already be a function, a log or a power of a function, as in
                // sin squared followed by (x); a plain variable before parentheses stays a
                // separate factor.
                if (nameAt >= 0 && (nameAt < parenEnd || nodes[nameAt] is global::Solver2.Operators.UnaryOperators.Function ||
                    nodes[nameAt] is Log || nodes[nameAt] is Exponentiation power && power.Base is global::Solver2.Operators.UnaryOperators.Function))
                {
                    var applied = MakeFunctionAppl(new List<Node> { nodes[nameAt], OperatorLiteral.FunctionApplication, paren }, 2, out int appliedEnd);
                    if (applied != null)
                    {
                        // end moves past the name and, when there is one, the application sign.
                        end = nameAt - 1;
                        return applied;
                    }
                }
                // If the name is rejected or MakeFunctionAppl returns null, only the parentheses
                // are consumed and the node before them is left for implicit multiplication.
                end = parenEnd;
                return paren;
            }

            int absoluteEnd;
            var absolute = MakeAbsoluteValue(nodes, start, out absoluteEnd);
            if (absolute != null)
            {
                end = absoluteEnd;
                return absolute;
            }

            int setEnd;
            var set = MakeSet(nodes, start, out setEnd);
            if (set != null)
            {
                end = setEnd;
                return set;
            }

            int spanEnd;
            var span = MakeSpan(nodes, start, out spanEnd);
            if (span != null)
            {
                end = spanEnd;
                return span;
            }

            int integralEnd;
            var integral = MakeIntegral(nodes, start, out integralEnd);
            if (integral != null)
            {
                end = integralEnd;
                return integral;
            }

            if (start >= 0)
            {
                var postfix = nodes[start] as OperatorLiteral;
                // The argument comes from MakeBareFactor, so a postfix operator binds only to the
                // nearest factor: 2, x, ! becomes 2 times x factorial. Degrees require a plain
                // RationalNumber, so 30, ° gives Degree(30) while x, ° throws; percent and
                // factorial keep a paren flag for their argument.
                if (postfix != null)
                {
                    // Units and factorials follow the factor they apply to
                    int argEnd;
                    var arg = MakeBareFactor(nodes, start - 1, out argEnd);
                    if (arg != null)
                    {
                        end = argEnd;
                        if (postfix.Equals(OperatorLiteral.Degrees))
                        {
                            if (!(arg is RationalNumber degrees))
                            {
                                throw new ParseException("Degrees must be a rational number.");
                            }
                            return new Degree(degrees.Value);
                        }
                        if (postfix.Equals(OperatorLiteral.Minutes))
                        {
                            return new PrimeLiteral(arg, 1);
                        }
                        if (postfix.Equals(OperatorLiteral.Seconds))
                        {
                            return new PrimeLiteral(arg, 2);
                        }
                        if (postfix.Equals(OperatorLiteral.Percent))
                        {
                            return new Operators.UnaryOperators.Percent(RemoveParens(arg, out bool percentParens), percentParens);
                        }
                        if (postfix.Equals(OperatorLiteral.Factorial))
                        {
                            return new Operators.UnaryOperators.Factorial(RemoveParens(arg, out bool factorialParens), factorialParens);
                        }
                    }
                }
                else
                {
                    // A non-operator node is a bare factor by itself and consumes one slot; an
                    // operator outside the postfix list falls through to null.
                    end = start - 1;
                    return nodes[start];
                }
            }

            end = start;
            return null;
        }

        /// <summary>
        /// Matches a whole number directly followed by a fraction, e.g. 2, 3/4 giving
        /// MixedNumber(2, 3, 4) and consuming both slots. Every part must be a RationalNumber that
        /// is a positive integer, so 2.5, 1/2 or 2, x/4 are left to other rules. A part larger than
        /// uint's range makes the decimal-to-uint cast throw OverflowException.
        /// </summary>
        private static MixedNumber MakeMixedNum(List<Node> nodes, int start, out int end)
        {
            if (start < 1)
            {
                end = start;
                return null;
            }

            var fraction = nodes[start] as Fraction;
            var whole = nodes[start - 1] as RationalNumber;
            if (fraction != null)
            {
                var numerator = fraction.Numerator as RationalNumber;
                var denominator = fraction.Denominator as RationalNumber;
                if (whole != null && numerator != null && denominator != null &&
                    whole.IsInteger() && whole.IsPositive() &&
                    numerator.IsInteger() && numerator.IsPositive() &&
                    denominator.IsInteger() && denominator.IsPositive())
                {
                    end = start - 2;
                    return new MixedNumber((uint)whole.Value, (uint)numerator.Value, (uint)denominator.Value);
                }
            }

            end = start;
            return null;
        }

        /// <summary>
        /// Only f, g and h count as function letters. Primes are collected recursively from the
        /// right, so f, ′, ′ yields "f''" and g, ″ yields "g''", with end just left of the letter;
        /// a prime after any other node gives null.
        /// </summary>
        private static string MakeFunctionLetter(List<Node> nodes, int start, out int end)
        {
            // Prime marks after a function letter are kept with the letter (f', f'')
            if (start >= 1 && nodes[start] is OperatorLiteral operatorLiteral)
            {
                int dummy;
                var funcSymbol = MakeFunctionLetter(nodes, start - 1, out dummy);
                if (funcSymbol != null)
                {
                    if (operatorLiteral.Equals(OperatorLiteral.Minutes))
                    {
                        end = dummy;
                        return funcSymbol + "'";
                    }
                    if (operatorLiteral.Equals(OperatorLiteral.Seconds))
                    {
                        end = dummy;
                        return funcSymbol + "''";
                    }
                }
            }

            if (start >= 0)
            {
                var variable = nodes[start] as Variable;
                if (variable != null && (variable.Name == "f" || variable.Name == "g" || variable.Name == "h"))
                {
                    end = start - 1;
                    return variable.Name;
                }
            }
            end = start;
            return null;
        }

        /// <summary>
        /// An existing ParenthesesLiteral, such as one from mfenced, is taken whole. Otherwise a )
        /// or ] token is matched by parsing a list leftwards and requiring ( or [ right after it,
        /// so [, 0, 1, ) gives a half-open pair with only the left bracket flag; inner pairs are
        /// consumed by that inner list parse, which lets parentheses nest.
        /// </summary>
        private static ParenthesesLiteral MakeParen(List<Node> nodes, int start, out int end)
        {
            if (start >= 0 && nodes[start] is ParenthesesLiteral existing)
            {
                end = start - 1;
                return existing;
            }

            if (start >= 0)
            {
                bool rightBracket = nodes[start].Equals(OperatorLiteral.RightBracket);
                if (nodes[start].Equals(OperatorLiteral.RightParen) || rightBracket)
                {
                    int listEnd;
                    var contents = MakeList(nodes, start - 1, out listEnd);
                    if (contents != null && listEnd >= 0)
                    {
                        bool leftBracket = nodes[listEnd].Equals(OperatorLiteral.LeftBracket);
                        if (nodes[listEnd].Equals(OperatorLiteral.LeftParen) || leftBracket)
                        {
                            end = listEnd - 1;
                            return new ParenthesesLiteral(contents, null, leftBracket, rightBracket, false);
                        }
                    }
                }
            }

            end = start;
            return null;
        }

        /**
         * <summary>
         * Process absolute value bars into an AbsoluteValue object. Takes everything inside the absolute values as a whole group.
         * </summary>
         */
        private static Solver.Solver2.Operators.UnaryOperators.AbsoluteValue MakeAbsoluteValue(List<Node> nodes, int start, out int end)
        {
            // An AbsoluteValue already built by mfenced is taken as it is.
            if (start >= 0 && nodes[start] is Solver.Solver2.Operators.UnaryOperators.AbsoluteValue)
            {
                end = start - 1;
                return (Solver.Solver2.Operators.UnaryOperators.AbsoluteValue)nodes[start];
            }
            else if (start >= 0 && nodes[start].Equals(OperatorLiteral.AbsoluteValueBar))
            {
                // The inner list is parsed from just left of the closing bar, and the bar it stops
                // at closes the value: |, x, -, 1, | gives the absolute value of x - 1.
                int bar1 = start - 1;
                int listEnd;
                Node insideAbsValue = MakeList(nodes, bar1, out listEnd);
                if (insideAbsValue != null && listEnd >= 0 && nodes[listEnd].Equals(OperatorLiteral.AbsoluteValueBar))
                {
                    end = listEnd - 1;
                    return new AbsoluteValue(insideAbsValue);
                }
            }
            end = start;
            return null;
        }

        private static SetLiteral MakeSet(List<Node> nodes, int start, out int end)
        {
            // Brace tokens around a list give a set: {, 1, comma, 2, } becomes a SetLiteral of the
            // list 1, 2.
            if (start >= 0 && nodes[start].Equals(OperatorLiteral.RightBrace))
            {
                int leftBracket = start - 1;
                int listEnd;
                Node insideBraces = MakeList(nodes, leftBracket, out listEnd);
                if (insideBraces != null && listEnd >= 0 && nodes[listEnd].Equals(OperatorLiteral.LeftBrace))
                {
                    end = listEnd - 1;
                    return new SetLiteral(insideBraces);
                }
            }
            end = start;
            return null;
        }

        /// <summary>The span &lt;{a,b}&gt; of a set of vectors: a set's braces between "&lt;" and "&gt;", as ISetLiteral writes it.</summary>
        private static ISetLiteral MakeSpan(List<Node> nodes, int start, out int end)
        {
            // Matches only the exact token run <, {, list, }, >, consuming the four delimiters and
            // the list between them.
            if (start >= 1 && nodes[start].Equals(OperatorLiteral.GreaterThan) && nodes[start - 1].Equals(OperatorLiteral.RightBrace))
            {
                int listEnd;
                Node insideBraces = MakeList(nodes, start - 2, out listEnd);
                if (insideBraces != null && listEnd >= 1 && nodes[listEnd].Equals(OperatorLiteral.LeftBrace) && nodes[listEnd - 1].Equals(OperatorLiteral.LessThan))
                {
                    end = listEnd - 2;
                    return new ISetLiteral(insideBraces);
                }
            }
            end = start;
            return null;
        }

        /// <summary>
        /// Only an already built TableLiteral, which comes from an mtable element, counts as a
        /// table.
        /// </summary>
        private static TableLiteral MakeTable(List<Node> nodes, int start, out int end)
        {
            if (start >= 0 && nodes[start] is TableLiteral)
            {
                end = start - 1;
                return (TableLiteral)nodes[start];
            }
            end = start;
            return null;
        }

        /// <summary>
        /// A brace token directly before a table makes a piecewise; this covers a brace and mtable
        /// that are siblings in a list rather than the first two children of an mrow.
        /// </summary>
        private static PiecewiseLiteral MakePiecewise(List<Node> nodes, int start, out int end)
        {
            int table;
            var node = MakeTable(nodes, start, out table);

            if (node != null && table >= 0 && nodes[table].Equals(OperatorLiteral.LeftBrace))
            {
                end = table - 1;
                return new PiecewiseLiteral(node);
            }

            end = start;
            return null;
        }

        /// <summary>
        /// A table between bracket tokens is converted into a MatrixLiteral, so mo [, mtable, mo ]
        /// gives a matrix.
        /// </summary>
        private static MatrixLiteral MakeMatrix(List<Node> nodes, int start, out int end)
        {
            if (start >= 0 && nodes[start].Equals(OperatorLiteral.RightBracket))
            {
                int table = start - 1;
                int left;
                TableLiteral matrix = MakeTable(nodes, table, out left);
                if (matrix != null && left >= 0 && nodes[left].Equals(OperatorLiteral.LeftBracket))
                {
                    end = left - 1;
                    return matrix.ToMatrixLiteral();
                }
            }

            end = start;
            return null;
        }

        // Makes functions from MathML, temporarily marking it as using function application style and
        // causing the function to defined over a single literal. For functions like trig which have
        // special InverseTrig cases, the function literal is swapped around to always allow inverse to be true.
        private static Node MakeFunctionAppl(List<Node> nodes, int start, out int end)
        {
            // Needs three slots ending at start: a name node, the U+2061 function application
            // sign, and the argument. Outer parentheses around the argument are removed, and an
            // argument that is still an operator, such as a ")" token, makes the match fail so
            // MakeParen can assemble the parentheses first.
            if (start < 2)
            {
                end = start;
                return null;
            }

            var funcApp = nodes[start - 1] as OperatorLiteral;
            bool dummy;
            if (funcApp != null && funcApp.Equals(OperatorLiteral.FunctionApplication))
            {
                Node arg = RemoveParens(nodes[start], out dummy);
                if (arg is OperatorLiteral)
                {
                    end = start;
                    return null;
                }

                Node functionApp = null;
                // A variable name goes to Function.Make; if that returns null the whole match
                // fails rather than falling back to FunctionLiteral.
                if (nodes[start - 2] is Variable)
                {
                    functionApp = global::Solver2.Operators.UnaryOperators.Function.Make(
                        ((Variable)nodes[start - 2]).Name, arg);
                }
                else if (nodes[start - 2] is Solver.Solver2.Operators.UnaryOperators.Limit)
                {
                    // Limits and sums built by munder and munderover carry an EmptyLiteral body,
                    // which ReplaceArg swaps for the argument.
                    functionApp = ((Solver.Solver2.Operators.UnaryOperators.Limit)nodes[start - 2]).ReplaceArg(arg, false)
                        .SkipIntermediateSteps();
                }
                else if (nodes[start - 2] is Solver.Solver2.LiteralNodes.SumLiteral)
                {
                    functionApp = ((Solver.Solver2.LiteralNodes.SumLiteral)nodes[start - 2]).ReplaceArg(arg)
                        .SkipIntermediateSteps();
                }
                else if (nodes[start - 2] is Integration)
                {
                    // Due to how integration is parsed, the accompanying 'dx' term will be concatenated with the argument,
                    // forming a big mess that then needs to be decomposed back into its original literals.
                    var mult = arg as Multiplication;
                    // The argument must have the left-nested shape that implicit multiplication
                    // gives "integrand d x": a product whose right child is the variable x and
                    // whose left child is a product ending in the variable d. A d that parses to
                    // the differential operator never reaches this path; MakeIntegral handles that
                    // form.
                    if (mult == null)
                    {
                        throw new ParseException("Integral without variable of integration.");
                    }

                    var integrationVariable = mult.RightChild as Variable;
                    if (integrationVariable == null)
                    {
                        throw new ParseException("Variable of integration is not a variable.");
                    }

                    var superMult = mult.LeftChild as Multiplication;
                    if (superMult == null || !superMult.RightChild.Equals(new Variable("d")))
                    {
                        throw new ParseException("Integral without d.");
                    }
                    var integralArg = superMult.LeftChild;

                    var integral = (Integration)nodes[start - 2];
                    // Bounds set by msubsup or munderover carry over to the finished integral.
                    if (integral.IsDefinite)
                    {
                        functionApp = new Integration(integralArg, integrationVariable, true,
                            integral.LowerLimit, integral.UpperLimit);
                    }
                    else
                    {
                        functionApp = new Integration(integralArg, integrationVariable, false);
                    }
                }
                else if (nodes[start - 2] is global::Solver2.Operators.UnaryOperators.Function)
                {
                    functionApp = ((global::Solver2.Operators.UnaryOperators.Function)nodes[start - 2]).ReplaceArg(arg, false)
                        .SkipIntermediateSteps();
                }
                else if (nodes[start - 2] is global::Solver2.Operators.BinaryOperators.Log)
                {
                    // The argument becomes the log's right child, and a base set earlier by a
                    // subscript stays in place.
                    functionApp = ((global::Solver2.Operators.BinaryOperators.Log)nodes[start - 2]).ReplaceRight(arg, false, false).SkipIntermediateSteps();
                }
                else if (nodes[start - 2] is global::Solver2.Operators.BinaryOperators.Exponentiation)
                {
                    // Special cases where negative exponent must convert to inverse trig
                    var exponentiation = (global::Solver2.Operators.BinaryOperators.Exponentiation)nodes[start - 2];

                    // Special case where functions parse as <msup> cause underlying function to be a variable instead
                    // (it still needs to be converted into a function)
                    if (exponentiation.Base is Variable baseAsVar)
                    {
                        exponentiation = (global::Solver2.Operators.BinaryOperators.Exponentiation)exponentiation.Apply(baseAsVar,
                            (Variable v) => global::Solver2.Operators.UnaryOperators.Function.Make(v.Name, new EmptyLiteral()));
                    }

                    // If Function.Make rejects the variable's name, the base is still not a
                    // function and ParseException follows.
                    if (!(exponentiation.Base is global::Solver2.Operators.UnaryOperators.Function baseFunction))
                    {
                        throw new ParseException("Expected function. Instead found " + exponentiation.Base);
                    }

                    // The argument goes to the function inside the power, so sin squared applied
                    // to x becomes (sin x) squared rather than sine of a power.
                    functionApp = (exponentiation).Apply(baseFunction, (global::Solver2.Operators.UnaryOperators.Function f) =>
                        f.ReplaceArg(arg, false)).SkipIntermediateSteps();
                }
                // Unrecognized functions
                else
                {
                    // Any other name node, such as a number or a parenthesized expression, becomes
                    // the head of a FunctionLiteral with the argument beside it.
                    functionApp = new FunctionLiteral(nodes[start - 2], arg, 0);
                }

                if (functionApp != null)
                {
                    // The name, the application sign and the argument are all consumed.
                    end = start - 3;
                    return functionApp;
                }
            }
            end = start;
            return null;
        }
        /**
         * <summary>
         * Completes an empty Integration with its integrand and its variable of integration.
         * </summary>
         */
        private static Integration MakeIntegral(List<Node> nodes, int start, out int end)
        {
            // "p Integrand d x"
            if (start >= 3)
            {
                // The first form needs four slots: an Integration placeholder, a single integrand
                // node, the differential operator from an mo d, and a variable. So ∫, x², d, x
                // gives the integral of x² with respect to x, and a longer integrand must arrive
                // as one node, such as an mrow.
                var pIntegration = nodes[start - 3] as Integration;
                var integrand = nodes[start - 2];
                var differential = nodes[start - 1];
                var variable = nodes[start] as Variable;

                if (pIntegration != null && differential.Equals(new OperatorLiteral(OperatorType.DifferentialD)) && variable != null)
                {
                    end = start - 4;
                    if (pIntegration.IsDefinite)
                    {
                        return new Integration(integrand, variable, true,
                            pIntegration.LowerLimit, pIntegration.UpperLimit);
                    }
                    return new Integration(integrand, variable, false);
                }
            }

            if (start >= 1)
            {
                var prefixed = nodes[start - 1] as Integration;
                var node = nodes[start];

                if (prefixed != null && node != null)
                {

                    var fraction = node as Fraction;
                    // "p Numerator d x / denominator"
                    if (fraction != null)
                    {
                        var numeratorList = fraction.Numerator as ExpressionListLiteral;
                        // The second form is an integral sign followed by a fraction whose
                        // numerator parsed as a two-item list joined by the relation "d", as "d x"
                        // over x does; an empty item before the d becomes 1, giving the integral
                        // of 1/x with respect to x.
                        if (numeratorList != null && numeratorList.Children().Count() == 2 && numeratorList.GetRelations()[0] == "d")
                        {
                            var numerator = numeratorList.GetChildren()[0];
                            var xVariable = numeratorList.GetChildren()[1] as Variable;
                            if (numerator is EmptyLiteral)
                            {
                                numerator = RationalNumber.One; // "dx / ?" -> "dx / 1"
                            }

                            if (xVariable != null)
                            {
                                end = start - 2;
                                var integrationFraction = new Fraction(numerator, fraction.Denominator, false, false);
                                if (prefixed.IsDefinite)
                                {
                                    return new Integration(integrationFraction, xVariable, true,
                                        prefixed.LowerLimit, prefixed.UpperLimit);

                                }
                                return new Integration(integrationFraction, xVariable, false);
                            }
                        }
                    }

                    // "p Node"
                    var variable = node.Enumerate<Variable>(true, false).FirstOrDefault();
                    if (variable != null)
                    {
                        end = start - 2;
                        if (prefixed.IsDefinite)
                        {
                            return new Integration(node, variable, true,
                                prefixed.LowerLimit, prefixed.UpperLimit);
                        }
                        return new Integration(node, variable, false);
                    }
                }
            }
            end = start;
            return null;
        }

        /// <summary>
        /// Maps the text of an mo to an operator literal. The asterisk, middle dot and dot operator
        /// all give dot multiplication, U+2061 is MathML's invisible function application, and
        /// "lim" and "d" are recognized only as whole mo texts. Types without a shared static
        /// literal get a fresh OperatorLiteral on each call, which the rest of the parser compares
        /// with Equals.
        /// </summary>
        private static OperatorLiteral MakeOperatorNode(string oper)
        {
            switch (oper)
            {
                case "+":
                    return OperatorLiteral.Plus;
                case "-":
                    return OperatorLiteral.Minus;
                case "±":
                    return OperatorLiteral.PlusMinus;
                case "*":
                case "·":
                case "⋅":
                    return OperatorLiteral.MultDot;
                case "×":
                    return OperatorLiteral.MultCross;
                case "÷":
                    return OperatorLiteral.Divide;
                case "=":
                    return OperatorLiteral.EqualsSign;
                case "≠":
                    return OperatorLiteral.NotEquals;
                case "≥":
                    return OperatorLiteral.GreaterOrEqual;
                case "≤":
                    return OperatorLiteral.LessOrEqual;
                case ">":
                    return OperatorLiteral.GreaterThan;
                case "<":
                    return OperatorLiteral.LessThan;
                case "∪":
                    return OperatorLiteral.Union;
                case "∩":
                    return OperatorLiteral.Intersection;
                case "!":
                    return OperatorLiteral.Factorial;
                case "%":
                    return OperatorLiteral.Percent;
                case ":":
                    return OperatorLiteral.Colon;
                case ",":
                    return OperatorLiteral.Comma;
                case "→":
                    return OperatorLiteral.ChemistryArrow;
                case "\u2061":
                    return OperatorLiteral.FunctionApplication;
                // Parentheses
                case "(":
                    return OperatorLiteral.LeftParen;
                case ")":
                    return OperatorLiteral.RightParen;
                case "[":
                    return OperatorLiteral.LeftBracket;
                case "]":
                    return OperatorLiteral.RightBracket;
                case "{":
                    return OperatorLiteral.LeftBrace;
                case "}":
                    return OperatorLiteral.RightBrace;
                // Special characters
                case "lim":
                    return new OperatorLiteral(OperatorType.Limit);
                case "∑":
                    return new OperatorLiteral(OperatorType.Summation);
                case "∫":
                    return new OperatorLiteral(OperatorType.Integral);
                case "d":
                    return new OperatorLiteral(OperatorType.DifferentialD);
                case "‾":
                    return new OperatorLiteral(OperatorType.Overbar);
                case "′":
                    return OperatorLiteral.Minutes;
                case "″":
                    return OperatorLiteral.Seconds;
                case "|":
                    return OperatorLiteral.AbsoluteValueBar;
                default:
                    throw new ParseException("Unhandled operator: " + oper);
            }
        }

        /**
         * <summary>
         * Convert X into -X, -X into X, assuming X represents a single factor in a multiplication.
         * </summary>
         */
        private static Node MakeNegated(Node node)
        {
            // All coefficients in multiplication must be removed. Start at the bottom of the multiplication, then
            // go upwards till we actually run into the factor. While this code performs all cleanup as necessary on
            // redundant parentheses.

            Node multBase = node;
            global::Solver2.Operators.BinaryOperators.Multiplication lastMultiplyOp = null;
            var hasParens = false;
            while (multBase is global::Solver2.Operators.BinaryOperators.Multiplication && !hasParens)
            {
                global::Solver2.Operators.BinaryOperators.Multiplication op = (global::Solver2.Operators.BinaryOperators.Multiplication)multBase;
                lastMultiplyOp = op;
                multBase = op.LeftChild;
                hasParens = op.LeftChildParen;
                // RemoveExtraParentheses is called on every product passed on the way down.
                op.RemoveExtraParentheses();
            }

            // Special case where if multiplied by -1, we just promote the -1 to a coefficient entirely, skipping the actual -1 multiply
            if (multBase.Equals(RationalNumber.NegativeOne) && lastMultiplyOp != null && lastMultiplyOp.ImpliedNegativeOne && !hasParens)
            {
                return node.Apply(lastMultiplyOp, MakeNegatedSingleFactor).SkipIntermediateSteps();
            }

            // Else use the normal algorithm.
            var negatedNode = node.Apply(multBase, x => hasParens ? MakeNegatedSingleFactor(new ParenthesesLiteral(x, null, false, false, false)) : MakeNegatedSingleFactor(x));
            // Now once again remove any loose parentheses, since that might have changed
            if (lastMultiplyOp != null)
            {
                // After the leading factor changes, the left-paren flag on the lowest product
                // visited is cleared.
                negatedNode = negatedNode.Apply(lastMultiplyOp, (global::Solver2.Operators.BinaryOperators.Multiplication x) => x.SetLeftChildParen(false));
            }
            return negatedNode.SkipIntermediateSteps();
        }

        /// <summary>
        /// Positive rationals are negated directly and positive infinity becomes negative infinity.
        /// A parenthesized node becomes -1 times its contents with the paren flag set, and anything
        /// else, including any rational IsPositive rejects, becomes an explicit -1 product: 5 gives
        /// -5, but -5 gives -1 times -5.
        /// </summary>
        private static Node MakeNegatedSingleFactor(Node node)
        {
            bool hasParens;
            var noun = RemoveParens(node, out hasParens);
            if (hasParens)
            {
                // Assume the parentheses were extraneous and create the multiplication
                return new global::Solver2.Operators.BinaryOperators.Multiplication(RationalNumber.NegativeOne, noun, true, true, false, true);
            }

            // -1 can't be used when the Rational Number is zero since -0 = 0
            var rational = node as RationalNumber;
            if (rational != null && rational.IsPositive())
            {
                return rational.Negate().SkipIntermediateSteps();
            }

            // -infty = -infty
            if (Constant.PositiveInfinity.Equals(node))
            {
                return Constant.NegativeInfinity;
            }

            return new global::Solver2.Operators.BinaryOperators.Multiplication(RationalNumber.NegativeOne, node, true, true, false, false);
        }

        /// <summary>
        /// Unwraps only a ParenthesesLiteral, and only when RemoveExtraneousParens reports no
        /// error; removed tells the caller that parentheses were there so it can set the matching
        /// flag on the operation it builds. Example: (x + 1) gives x + 1 with removed true, while x
        /// comes back unchanged with removed false.
        /// </summary>
        private static Node RemoveParens(Node node, out bool removed)
        {
            var rem = node as ParenthesesLiteral;
            if (rem != null)
            {
                var removedParens = rem.RemoveExtraneousParens();
                if (!removedParens.Error)
                {
                    removed = true;
                    return removedParens.SkipIntermediateSteps();
                }
            }

            removed = false;
            return node;
        }
    }
}
