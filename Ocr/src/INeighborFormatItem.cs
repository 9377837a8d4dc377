using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// Interface for the things that need to have propabilities, labels and graph estimations for them with their neighbors!
    /// </summary>
    public interface INeighborFormatItem
    {
        /// <summary>
        /// Maps each candidate label to its probability, so neighbours can weigh alternatives when
        /// the graph is estimated.
        /// </summary>
        Dictionary<string, double> GetProbabilityDictionary();

        string GetLabel();

        void SetLabel(string newLabel);

        double ProbLetter();

        /// <summary>
        /// Links this item into the graph from curNode and returns a node.
        /// </summary>
        Graph.Node ToGraph(Graph.Node curNode);
    }
}
