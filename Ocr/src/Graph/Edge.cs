/*
 * Represents a directed link between two graph nodes that carries one recognized item, a box or a
 * marker, together with a weight. PruneProbabilityDictionary trims unlikely labels from the item's
 * label probabilities, but it keeps any label that OCR commonly confuses with the top label.
 * GetExponentTransitionProbability resolves this edge and a previous edge to boxes, then scores
 * whether the move between them starts an exponent, ends one, or involves none. When the boxes
 * have no cached score yet, the page image is asked to compute exponent scores before the score is
 * read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ocr.Graph
{
    public class Edge
    {
        /// <summary>
        /// The item can be a Box, or a Marker that wraps a Box; the exponent scoring below handles
        /// both.
        /// </summary>
        public INeighborFormatItem NeighborFormatItem;
        public Node DstNode;
        public Node SrcNode;
        public double Multiplicity;

        //VITERBI
        public bool ViterbiVisited;

        /// <summary>
        /// Groups of labels treated as the same symbol during pruning. The outer set compares its
        /// inner sets by reference, so it is scanned with Contains rather than looked up.
        /// </summary>
        internal static HashSet<HashSet<string>> OcrEquivalenceClasses = new HashSet<HashSet<string>>
        {
            new HashSet<string>{"x","times"},
            new HashSet<string>{"1","l","i","|"},
            new HashSet<string>{"0","o"}
        };

        /// <summary>
        /// Multiplicity defaults to 1 when the caller does not pass a value.
        /// </summary>
        internal Edge(INeighborFormatItem nfi, Node srcNode, Node dstNode, double multiplicity = 1)
        {
            NeighborFormatItem = nfi;
            DstNode = dstNode;
            SrcNode = srcNode;
            Multiplicity = multiplicity;
        }

        /// <summary>
        /// Removes each label whose probability is below minProb, unless that label shares an
        /// equivalence class with the most probable label. Example: {"1":0.5, "l":0.05, "7":0.04}
        /// with minProb 0.1 gives best "1" and class {1,l,i,|}, so "l" survives and "7" is removed.
        /// The removals act on the dictionary that the item returns.
        /// </summary>
        internal void PruneProbabilityDictionary(double minProb)
        {
            var probabilityDictionary = NeighborFormatItem.GetProbabilityDictionary();
            // An empty dictionary makes First throw. A best label that belongs to no class forms a
            // class of its own, so only that label is protected from removal.
            string bestSymbol = probabilityDictionary.OrderByDescending(kvp => kvp.Value).First().Key;
            HashSet<string> classOfBestSymbol = new HashSet<string> { bestSymbol };
            foreach (var equivalenceClass in OcrEquivalenceClasses)
            {
                if (equivalenceClass.Contains(bestSymbol))
                {
                    classOfBestSymbol = equivalenceClass;
                    break;
                }
            }


            // ToList takes a snapshot of the labels to drop, so the dictionary is not modified
            // while it is being enumerated.
            foreach (var label in probabilityDictionary.Where(kvp => kvp.Value < minProb).Select(kvp => kvp.Key).ToList())
            {
                if (!classOfBestSymbol.Contains(label))
                    probabilityDictionary.Remove(label);
            }
        }

        /// <summary>
        /// Returns a probability for the transition from previousEdge's item to this edge's item.
        /// expType picks the lookup: exponent start, exponent end, or no exponent. The two label
        /// arguments are not read.
        /// </summary>
        internal double GetExponentTransitionProbability(Edge previousEdge, string previousLabel, string currentLabel, PageImage pi, ExponentType expType)
        {
            //Check for end marker attached to character or math words before.
            Box previousNfi = previousEdge.NeighborFormatItem as Box;
            Marker previousMarker = previousEdge.NeighborFormatItem as Marker;
            // An end marker or math-word marker on the previous edge is scored through the box it
            // is attached to.
            if (previousMarker!=null)
            {
                var possibleBase = previousMarker.Box;
                if (Marker.EndMarkers.Contains(previousMarker.Label) || 
                    Marker.MathWordMarkers.Contains(previousMarker.Label))
                {
                    //the node for the base letter
                    previousNfi = possibleBase;
                }
            }
            //Check for start marker attached to character or math words after.
            Box currentNfi = NeighborFormatItem as Box;
            Marker currentMarker = NeighborFormatItem as Marker;
            // Likewise, a start marker or math-word marker on this edge is replaced by its box.
            if (currentMarker != null)
            {
                var possibleBase = currentMarker.Box;
                if (Marker.StartMarkers.Contains(currentMarker.Label) ||
                    Marker.MathWordMarkers.Contains(currentMarker.Label))
                {
                    //the node for the base letter
                    currentNfi = possibleBase;
                }
            }
            //Check for fraction or radical exponent.
            if (previousNfi != null && 
                (previousNfi is CharacterBox || previousNfi is ConnectedComponentBox
                || previousNfi is FractionBox || previousNfi is RadicalBox 
                || previousMarker != null && Marker.MathWordMarkers.Contains(previousMarker.Label) 
                    && (previousNfi is ExpressionBox)))
            {
                // Reached only when the previous side is a character, connected-component,
                // fraction or radical box, or an ExpressionBox. Because && binds tighter than ||,
                // an ExpressionBox qualifies only when it came through a math-word marker.
                if (currentNfi != null)
                {
                    double p;
                    switch (expType)
                    {
                        case ExponentType.Start:
                            p = previousNfi.GetStartExpProbability(currentNfi);
                            break;
                        case ExponentType.End:
                            p = previousNfi.GetEndExpProbability(currentNfi);
                            break;
                        case ExponentType.None:
                            p = previousNfi.GetNoExpProbability(currentNfi);
                            break;
                        default:
                            p = double.NaN;
                            break;
                    }
                    // NaN from the lookup means no score exists for this pair yet. The two boxes
                    // are grouped into an ExpressionBox, passed to the page for exponent
                    // processing, and the same lookup is repeated.
                    if (double.IsNaN(p))
                    {
                        var exp = new ExpressionBox();
                        exp.AddBox(previousNfi);
                        exp.AddBox(currentNfi);
                        pi.ProccesExponents(exp);
                        switch (expType)
                        {
                            case ExponentType.Start:
                                p = previousNfi.GetStartExpProbability(currentNfi);
                                break;
                            case ExponentType.End:
                                p = previousNfi.GetEndExpProbability(currentNfi);
                                break;
                            case ExponentType.None:
                                p = previousNfi.GetNoExpProbability(currentNfi);
                                break;
                            default:
                                p = double.NaN;
                                break;
                        }

                    }
                    // If the score is still NaN after the retry, control falls through to the
                    // defaults below.
                    if(!double.IsNaN(p))return p;
                }
            }
            // Defaults: an unscored or ineligible pair gets 0 for starting or ending an exponent
            // and 1 for no exponent, so the no-exponent reading is never penalized.
            if (expType == ExponentType.Start || expType == ExponentType.End) return 0;
            return 1;
        }

        /// <summary>
        /// Selects which of the three box probability lookups GetExponentTransitionProbability
        /// uses.
        /// </summary>
        public enum ExponentType { Start, End, None }
    }
}
