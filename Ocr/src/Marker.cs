/*
 * Represents a structural token in the neighbor-format stream, such as fraction or radical
 * boundaries, math words and a no-op, as one labeled item with a probability table, an optional x
 * position and an optional source box. The static sets group the label strings by role. ToGraph
 * turns a marker into one or more edges in the recognition graph, advancing the current node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ocr.Graph;

namespace Ocr
{
    public class Marker : INeighborFormatItem
    {
        /// <summary>
        /// Starts out holding the given label at probability 1.0, or empty when the label is null.
        /// </summary>
        public Dictionary<string, double> ProbabilityDictionary;
        public string Label;

        /// <summary>
        /// Null unless a position is passed; fraction start and end markers pass the box edges, and
        /// the fraction delimiter passes none.
        /// </summary>
        public readonly int? XPos;

        //the box corresponding to the marker, such as a fraction line. note: can be null in some use cases
        public readonly Box Box;

        public const string StartExpression = "startExpression";

        public const string EndExpression = "endExpression";

        public const string StartExponent = "startExp";

        public const string EndExponent = "endExp";

        public const string StartFraction = "startFrac";

        public const string DelimFraction = "delimFrac";

        public const string EndFraction = "endFrac";

        public const string StartRadical = "startRad";

        public const string DelimRadical = "delimRad";

        public const string EndRadical = "endRad";

        public const string StartSubscript = "startSubscript";

        public const string EndSubscript = "endSubscript";

        public const string StartLowerLimit = "startLowerLimit";

        public const string DelimLimit = "delimLimit";

        public const string EndUpperLimit = "endUpperLimit";

        public const string StartSystem = "startSystem";

        public const string EndSystem = "endSystem";

        public const string StartMatrix = "startMatrix";

        public const string DelimElement = "delimElement";

        public const string DelimRow = "delimRow";

        public const string EndMatrix = "endMatrix";

        //math words
        public const string LogWord = "log";
        public const string LnWord = "ln";
        public const string LimWord = "lim";
        public const string SinWord = "sin";
        public const string CosWord = "cos";
        public const string TanWord = "tan";
        public const string SecWord = "sec";
        public const string CscWord = "csc";
        public const string CotWord = "cot";
        public const string ArcsinWord = "arcsin";
        public const string ArccosWord = "arccos";
        public const string ArctanWord = "arctan";

        public const string Word = "word";

        public const string Nop = "";

        public Marker(string label, int? xPos = null, Box box = null)
        {
            Label = label;
            // A null label leaves the table empty, so GetLabel would then find no entry to fall
            // back on.
            ProbabilityDictionary = Label == null ? new Dictionary<string, double>() : new Dictionary<string, double> {{Label, 1.0}};
            XPos = xPos;
            Box = box;
        }

        public Dictionary<string, double> GetProbabilityDictionary()
        {
            return ProbabilityDictionary;
        }

        public string GetLabel()
        {
           // An explicit label wins; otherwise the key with the highest probability is taken, and
           // First throws InvalidOperationException if the table is empty.
           return Label ?? ProbabilityDictionary.OrderByDescending(x => x.Value).First().Key;
        }

        public void SetLabel(string newLabel)
        {
            // Only the label changes; the probability table keeps its earlier contents, and
            // GetLabel returns this label from now on.
            Label = newLabel;
        }

        public IEnumerator<INeighborFormatItem> EnumerateNeighborFormat()
        {
            yield return this;
        }

        public double ProbLetter()
        {
            // A marker always reports zero probability of being a letter.
            return 0.0;
        }

        /// <summary>
        /// Declared before the prefix-derived sets below because static field initializers run in
        /// textual order, so those sets see this one already filled. Nop is the empty string and
        /// matches none of the start, delim or end prefixes.
        /// </summary>
        public static readonly HashSet<string> MarkerStrings = new HashSet<string>
        {
            StartExpression,
            EndExpression,
            StartExponent,
            EndExponent,
            StartFraction,
            DelimFraction,
            EndFraction,
            StartRadical,
            DelimRadical,
            EndRadical,
            StartSubscript,
            EndSubscript,
            StartLowerLimit,
            DelimLimit,
            EndUpperLimit,
            StartSystem,
            EndSystem,
            StartMatrix,
            DelimElement,
            DelimRow,
            EndMatrix,

            LogWord,
            LnWord,
            LimWord,
            SinWord,
            CosWord,
            TanWord,
            SecWord,
            CscWord,
            CotWord,
            ArcsinWord,
            ArccosWord,
            ArctanWord,

            Word,

            Nop
        };

        public static readonly HashSet<string> TransparentSpacingMarkers = new HashSet<string>
        {
            StartExponent,
            StartSubscript,
            Nop
        };

        public static readonly HashSet<string> SkippableMarkers = new HashSet<string>
        {
            StartExponent,
            EndExponent
        };

        /// <summary>
        /// Labels for which ToGraph takes the math-word path instead of adding a single edge.
        /// </summary>
        public static readonly HashSet<string> MathWordMarkers = new HashSet<string>
        {
            LogWord, LnWord, LimWord, SinWord, CosWord, TanWord, SecWord, CscWord, CotWord, ArcsinWord, ArccosWord, ArctanWord
        };

        // token.StartsWith("start")
        public static readonly HashSet<string> StartMarkers = new HashSet<string>(MarkerStrings.Where(x => x.StartsWith("start")));

        // token.StartsWith("delim")
        public static readonly HashSet<string> DelimMarkers = new HashSet<string>(MarkerStrings.Where(x => x.StartsWith("delim")));

        // token.StartsWith("end")
        public static readonly HashSet<string> EndMarkers = new HashSet<string>(MarkerStrings.Where(x => x.StartsWith("end")));

        public Graph.Node ToGraph(Graph.Node curNode)
        {
            // For a math word, the marker's box must be non-null: its components are chained
            // through their own ToGraph calls starting at curNode, then one extra edge labeled by
            // this marker joins the start node directly to the final node. This gives the graph a
            // word-level path beside the component-by-component one, both ending at the same node.
            if (MathWordMarkers.Contains(Label)) //handle math words
            {
                var tempNode = curNode;
                curNode = Box.Aggregate(curNode, (current, box) => box.ToGraph(current));
                tempNode.AddOutEdge(new Edge(this, tempNode, curNode, 1.0));

                return curNode;
            }

            // Any other marker advances the graph by exactly one edge, weight 1.0, to a new node,
            // which the caller uses as the current node.
            var newNode = new Node();
            var edge = new Edge(this, curNode, newNode, 1.0);
            curNode.AddOutEdge(edge);

            return newNode;
        }
    }
}
