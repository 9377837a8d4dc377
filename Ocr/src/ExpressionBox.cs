/*
 * Collects the boxes of one expression in a sorted set and keeps the expression's bounds as their
 * union. Add merges a new component with any stored boxes it significantly overlaps, while AddBox
 * stores a box unchanged. ToGraph turns the expression into a graph of recognition alternatives:
 * each box is split into components, edges cover single components and runs of neighbours, and
 * boxes next to dots get extra cross-box edges through MergeEdges and CreateMergedBox.
 * CreateFullGraph brackets that graph with start and end expression markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable ForCanBeConvertedToForeach

namespace Ocr
{
    public class ExpressionBox : Box
    {
        /// <summary>
        /// Order and duplicate detection follow Box's default comparison, so a box that compares
        /// equal to a stored one is not added again.
        /// </summary>
        private SortedSet<Box> _boxes = new SortedSet<Box>();

        public ExpressionBox() : base(0,0,0,0) {
        }

        /// <summary>
        /// The first box is stored as given and sets the bounds. A later box is wrapped in a new
        /// CharacterBox and merged with every stored box it OverlapsSignificantly; those boxes are
        /// removed and the merge is stored. With no overlaps, the wrapper holds only the new box.
        /// </summary>
        public void Add(ConnectedComponentBox box) {
            if(!_boxes.Any()) {
                Top = box.Top;
                Bottom = box.Bottom;
                Left = box.Left;
                Right = box.Right;
                _boxes.Add(box);
                return;
            }

            // Copying the overlaps into their own set lets RemoveWhere change _boxes without
            // altering the set it tests against.
            SortedSet<Box> boxes = new SortedSet<Box>(_boxes.Where(x => x.OverlapsSignificantly(box)));
            CharacterBox merged = new CharacterBox{box};
            //if at least 1 overlapping character box
            if(boxes.Any()) {
                foreach(Box existingBox in boxes) {
                    merged.MergeWith(existingBox);
                }
                _boxes.RemoveWhere(boxes.Contains);
            }
            _boxes.Add(merged);

            Top = Math.Min(Top, merged.Top);
            Bottom = Math.Max(Bottom, merged.Bottom);
            Left = Math.Min(Left, merged.Left);
            Right = Math.Max(Right, merged.Right);
        }

        /// <summary>
        /// Stores the box without overlap merging; the bounds are widened even if the sorted set
        /// rejects the box as a duplicate.
        /// </summary>
        public void AddBox(Box box) {
            if (!_boxes.Any()) {
                Top = box.Top;
                Bottom = box.Bottom;
                Left = box.Left;
                Right = box.Right;

            }
            else {
                Top = Math.Min(Top, box.Top);
                Bottom = Math.Max(Bottom, box.Bottom);
                Left = Math.Min(Left, box.Left);
                Right = Math.Max(Right, box.Right);
            }

            _boxes.Add(box);
        }

        /// <summary>
        /// Returns the live set; GetBoxList returns a copy.
        /// </summary>
        public IEnumerable<Box> GetBoxes() {
            return _boxes;
        }

        public override IEnumerator<ConnectedComponentBox> GetEnumerator() {
            return _boxes.SelectMany<Box, ConnectedComponentBox>(box => box).GetEnumerator();
        }

        public override IEnumerable<INeighborFormatItem> EnumerateNeighborFormat() {
            return _boxes.SelectMany(box => box.EnumerateNeighborFormat());
        }

        /// <summary>
        /// Builds start node, startExpression marker edge, endNode, then the expression graph from
        /// endNode, then an endExpression marker edge to a final node; the caller receives the
        /// start node.
        /// </summary>
        public Ocr.Graph.Node CreateFullGraph(RecognitionEngine re, PageImage pi) {
            Ocr.Graph.Node startNode = new Ocr.Graph.Node();
            Ocr.Graph.Node endNode = new Ocr.Graph.Node();
            Ocr.Graph.Edge startEdge = new Ocr.Graph.Edge(new Marker("startExpression", null), startNode, endNode, 1);
            startNode.AddOutEdge(startEdge);

            Ocr.Graph.Node pathEndNode = ToGraph(endNode, re, pi);

            Ocr.Graph.Node finalNode = new Ocr.Graph.Node();
            Ocr.Graph.Edge finalEdge = new Ocr.Graph.Edge(new Marker("endExpression", null), pathEndNode, finalNode, 1);
            pathEndNode.AddOutEdge(finalEdge);

            return startNode;
        }

        /// <summary>
        /// Returns the node where the last item's subgraph ends. prevNode tracks the current end of
        /// the chain, while prevEdgeList and prevListIsDot remember the previous box so that a dot
        /// can be merged with its neighbour.
        /// </summary>
        public Ocr.Graph.Node ToGraph(Ocr.Graph.Node startNode, RecognitionEngine re, PageImage pi) {

            Ocr.Graph.Node prevNode = startNode;

            List<Ocr.Graph.Edge> prevEdgeList = new List<Ocr.Graph.Edge>();
            bool prevListIsDot = false;

            // Boxes count as close for dot merging within a sixth of the character scale;
            // CharScale 36 gives 6.
            int maxMergeDist = pi.CharScale/6;
            foreach(INeighborFormatItem item in this.EnumerateNeighborFormat()) {
                Box box = item as Box;
                if (box != null) {

                    // The component order fixes the node chain: node i is the point reached after
                    // component i.
                    var connectedComponents = re.SplitCompletely(box, pi);
                    var newNodes = new Ocr.Graph.Node[connectedComponents.Count];

                    for (int i = 0; i < newNodes.Length; i++) {
                        newNodes[i] = new Ocr.Graph.Node();
                    }

                    Ocr.Graph.Node currNode = prevNode;

                    List<Ocr.Graph.Edge> currEdgeList = new List<Ocr.Graph.Edge>();

                    bool currIsDot = box.IsDot() || box.IsCenterDot();
                    
                    for (int i = 0; i < newNodes.Length; i++) {
                        Ocr.Graph.Node targetNode = newNodes[i];

                        // A component gets its own edge when it is wide enough, or when it is the
                        // only component, so the chain stays connected.
                        if (ShouldAddToGraph(pi, connectedComponents[i]) || connectedComponents.Count == 1) {
                            Ocr.Graph.Edge newEdge = new Ocr.Graph.Edge(connectedComponents[i], currNode, targetNode, 1);
                            currNode.AddOutEdge(newEdge);
                            currEdgeList.Add(newEdge);
                        }
                        
                        // Each span from component i to mergeCount gets a merged-box edge from the
                        // current node to newNodes[mergeCount], weighted by the number of
                        // components covered. The span of all components is always added; other
                        // spans need enough width and a best probability of at least 0.5. With
                        // three components, edges from the first node cover {0}, {0,1} and
                        // {0,1,2}, and the last has weight 3.
                        List<Box> toBeMergedBoxes = new List<Box> {connectedComponents[i]};
                        for (int mergeCount = i + 1; mergeCount < newNodes.Length; mergeCount++) {
                            toBeMergedBoxes.Add(connectedComponents[mergeCount]);
                            bool localAdd = i == 0 && mergeCount == newNodes.Length - 1;
                            if (localAdd || ShouldAddToGraph(pi, toBeMergedBoxes.ToArray())) {
                                Box localBox = this.CreateMergedBox(toBeMergedBoxes, pi, 1);
                                if (!localAdd && localBox.ProbabilityDictionary.Max(kvp => kvp.Value) < 0.5) {
                                    continue;
                                }

                                Ocr.Graph.Edge newEdge = new Ocr.Graph.Edge(localBox, currNode, newNodes[mergeCount], mergeCount - i + 1);
                                currNode.AddOutEdge(newEdge);
                                currEdgeList.Add(newEdge);
                            }
                        }
                        
                        // Later spans therefore start at the node after component i.
                        currNode = newNodes[i];
                    }


                    // A box after a dot, or a dot after a box, gets cross edges only when the two
                    // are within maxMergeDist horizontally.
                    if (prevListIsDot && EdgesAreClose(prevEdgeList.Last(), currEdgeList.First(), maxMergeDist, pi)) {
                        MergeEdges(prevEdgeList, currEdgeList, pi);
                    } else if (currIsDot && prevEdgeList.Any() && EdgesAreClose(prevEdgeList.Last(), currEdgeList.First(), maxMergeDist, pi)) {
                        MergeEdges(prevEdgeList, currEdgeList, pi);
                    }
                   

                    prevEdgeList = currEdgeList;
                    prevListIsDot = currIsDot;
                    prevNode = newNodes.Last();
                }
                else {
                    // Non-box items such as markers build their own subgraph; clearing the dot
                    // state stops merges across them.
                    prevEdgeList.Clear();
                    prevListIsDot = false;
                    prevNode = item.ToGraph(prevNode);
                }
            }

             // Keep nodes that only serve as valid breaking components                
            startNode.CleanSubgraph(prevNode);

            return prevNode;
        }

        /// <summary>
        /// Compares the combined inclusive width with a quarter of the character scale using
        /// integer division; with CharScale 30 the limit is 7, so a span from Left 10 to Right 15
        /// (width 6) fails.
        /// </summary>
        private static bool ShouldAddToGraph(PageImage pi, params Box[] constituentBoxes) {
            int left = constituentBoxes.Min(box => box.Left);
            int right = constituentBoxes.Max(box => box.Right);

            return right - left + 1 >= pi.CharScale/4;
        }

        /// <summary>
        /// Checks if boxes represented by two edges are close based on the edge's nodes' position infomation.
        /// (The left edge needs to be a box, not a marker; if a marker it is considered the same it's relative box)
        /// </summary>
        /// <param name="leftBoxEdge">The edge on the left that contains a box or markerBoxLeft</param>
        /// <param name="rightBoxEdge">The edge on the right that contains a box or markerBoxRight</param>
        /// <param name="maxDist">The maximum distance for the two boxes to be "close"</param>
        /// <param name="pi">The page image</param>
        /// <returns>True if the two boxes/markers are close, or false otherwise</returns>
        private static bool EdgesAreClose(Ocr.Graph.Edge leftBoxEdge, Ocr.Graph.Edge rightBoxEdge, int maxDist, PageImage pi) {

            INeighborFormatItem leftBox = leftBoxEdge.NeighborFormatItem;
            INeighborFormatItem rightBox = rightBoxEdge.NeighborFormatItem;

            // A marker stands for its Box, and any other item becomes an empty Marker; a null
            // result on either side means not close.
            Box leftB = leftBox as Box ?? (leftBox as Marker ?? new Marker("")).Box;
            Box rightB = rightBox as Box ?? (rightBox as Marker ?? new Marker("")).Box;
            if (leftB == null || rightB == null) {
                return false;
            }

            // Overlap always counts as close; with Right 20, Left 25 and maxDist 6 the result is
            // true, since 20 >= 19.
            return leftB.Right >= rightB.Left - maxDist;
        }

        /// <summary>
        /// Merges the list of edges based on their node and edge position infomation into the other list of edges.
        /// </summary>
        /// <param name="edgeListA"></param>
        /// <param name="edgeListB"></param>
        /// <param name="pi"></param>
        private void MergeEdges(List<Ocr.Graph.Edge> edgeListA, List<Ocr.Graph.Edge> edgeListB, PageImage pi) {
            // Nothing is merged when either list is empty or holds no box.
            if (edgeListA.Any() && edgeListB.Any()) {
                var firstB = edgeListB.Select(edge => edge.NeighborFormatItem).OfType<Box>().FirstOrDefault();
                var lastA = edgeListA.Select(edge => edge.NeighborFormatItem).OfType<Box>().LastOrDefault();
                if (lastA == null || firstB == null) {
                    return;
                }

                // The horizontal gap between A's last box and B's first box, zero when they touch
                // or overlap.
                int dist = Math.Max(0, firstB.Left - lastA.Right);

                // The factor falls quadratically from 1 at no gap to 0 at an eighth of the
                // character scale. With CharScale 40 the limit is 5, so a gap of 2 gives (1 -
                // 0.4)² = 0.36, and a gap of 5 or more gives 0, which keeps every merged box under
                // the 0.5 threshold.
                double probabilityScaleFactor = Math.Pow(Math.Max(0, 1 - dist/(pi.CharScale/8.0)), 2);

                
                //Left to right merge
                List<Box> toBeMergedBoxes = new List<Box>();
                // Starting from all of A's boxes, B's boxes are added one at a time; each accepted
                // merge becomes an edge from A's first source node to that B edge's destination,
                // weighted A.Count + i + 1.
                Ocr.Graph.Node leftMostNode = edgeListA.First().SrcNode;
                for (int i = 0; i < edgeListA.Count; i++) {
                    Box box = edgeListA[i].NeighborFormatItem as Box;
                    if (box != null) {
                        toBeMergedBoxes.Add(box);
                    }
                }
                for (int i = 0; i < edgeListB.Count; i++) {
                    Box box = edgeListB[i].NeighborFormatItem as Box;
                    if (box != null) {
                        toBeMergedBoxes.Add(box);
                    }

                    Box mergedBox = CreateMergedBox(toBeMergedBoxes, pi, probabilityScaleFactor);
                    // An edge needs a non-empty merged box and a best scaled probability of at
                    // least 0.5.
                    if (mergedBox.Any()) {
                        if (mergedBox.ProbabilityDictionary.Max(kvp => kvp.Value) >= 0.5) {
                            leftMostNode.AddOutEdge(new Ocr.Graph.Edge(mergedBox, leftMostNode, edgeListB[i].DstNode, edgeListA.Count + i + 1));
                        }
                    }
                }

                //Right to left merge
                toBeMergedBoxes = new List<Box>();
                // Mirror pass: starting from all of B's boxes, A's boxes are added right to left,
                // and each accepted merge becomes an edge from that A edge's source to B's last
                // destination, weighted A.Count - i + B.Count.
                Ocr.Graph.Node rightMostNode = edgeListB.Last().DstNode;
                //Add rightmost edge first
                for (int i = edgeListB.Count - 1; i >= 0; i--) {
                    Box box = edgeListB[i].NeighborFormatItem as Box;
                    if (box != null) {
                        toBeMergedBoxes.Add(box);
                    }
                }
                //Go through other edges in reverse order
                for (int i = edgeListA.Count - 1; i >= 0; i--) {
                    Box box = edgeListA[i].NeighborFormatItem as Box;
                    if (box != null) {
                        toBeMergedBoxes.Add(box);
                    }

                    Box mergedBox = CreateMergedBox(toBeMergedBoxes, pi, probabilityScaleFactor);
                    if (mergedBox.Any()) {
                        if (mergedBox.ProbabilityDictionary.Max(kvp => kvp.Value) >= 0.5) {
                            edgeListA[i].SrcNode.AddOutEdge(new Ocr.Graph.Edge(mergedBox, edgeListA[i].SrcNode, rightMostNode, edgeListA.Count - i + edgeListB.Count));
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Creates a box from a list of boxes, scaling the generated bounding boxes probabilities by a specified amount
        /// </summary>
        /// <param name="components">The boxes that will be merged into one</param>
        /// <param name="pi">The page image</param>
        /// <param name="probabilityScaleFactor">A scaling factor to scale all probabilities in the generated box's probability dictionary</param>
        /// <returns>A new, merged box</returns>
        private Box CreateMergedBox(IEnumerable<Box> components, PageImage pi, double probabilityScaleFactor) {
            CharacterBox box = new CharacterBox();
            foreach (Box component in components) {
                box.MergeWith(component);
            }
            // Probabilities come from pi.RecEngine and are then scaled; a factor of 1 leaves them
            // unchanged.
            pi.RecEngine.MakeProbabilityDictionary(box, pi);
            // The keys are copied first so the dictionary is not written to while its key
            // collection is being enumerated.
            foreach (string key in box.ProbabilityDictionary.Keys.ToList()) {
                box.ProbabilityDictionary[key] *= probabilityScaleFactor;
            }
            // With logging on, records the merged box in green with its scale factor and its
            // probabilities, highest first.
            if (pi.Log != null) {
                OcrAction action = pi.Log.Log("MergeBox");
                action.Drawables.Add(new BoxDrawable(box, LineDrawable.ColorType.Green));
                action.Info.Add("Probability scale factor: " + probabilityScaleFactor);
                foreach (KeyValuePair<string, double> kvp in box.ProbabilityDictionary.OrderByDescending(kvp => kvp.Value)) {
                    action.Info.Add(kvp.Key + ",\t" + kvp.Value);
                }
            }

            return box;
        }

        public List<Box> GetBoxList() {
            return new List<Box>(_boxes);
        }

        /// <summary>
        /// Replaces the stored boxes only; Left, Top, Right and Bottom keep their current values.
        /// </summary>
        public void SetBoxList(IEnumerable<Box> boxes) {
            _boxes = new SortedSet<Box>(boxes);
        }
    }
}
