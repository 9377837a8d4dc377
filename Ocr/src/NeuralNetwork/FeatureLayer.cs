/*
 * A locally connected layer of mapCount feature maps, each edge×edge, over an image layer. The
 * constructor precomputes for every output neuron a list of (input node, weight) pairs: one bias
 * entry followed by its receptive field, and all neurons of one map share that map's weights.
 * Calculate only forms the weighted sums; ApplyActivationFunction must run after it to squash
 * them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.NeuralNetwork
{
    public class FeatureLayer : Layer
    {
        /// <summary>
        /// One list per node, in the same map, row, column order as Nodes, so _Connections[i]
        /// belongs to Nodes[i].
        /// </summary>
        List<List<Connection>> _Connections;
        int mapSize;

        public FeatureLayer(ImageLayer imageLayer, int mapCount, int receptiveFieldEdge, int edge) : base(mapCount * edge * edge, mapCount * receptiveFieldEdge * receptiveFieldEdge + mapCount)
        {
            mapSize = edge * edge;
            int receptiveFieldSize = receptiveFieldEdge * receptiveFieldEdge;

            _Connections = new List<List<Connection>>();
            for (int mapIndex = 0; mapIndex < mapCount; mapIndex++)
            {
                for (int nY = 0; nY < edge; nY++)
                {
                    for (int nX = 0; nX < edge; nX++)
                    {
                        // The first mapCount weights are biases; map m's kernel follows at
                        // mapCount + m·field. With 6 maps and a 5 field, map 1 uses weights 31 to
                        // 55.
                        int connectedToWeightIdx = mapCount + mapIndex * receptiveFieldSize;
                        List<Connection> connections = new List<Connection>() { new Connection(int.MaxValue, mapIndex) };
                        for (int imageY = 0; imageY < receptiveFieldEdge; imageY++)
                        {
                            for (int imageX = 0; imageX < receptiveFieldEdge; imageX++)
                            {
                                // Stride one over the row-major image, so a 28 edge with a 5 field
                                // spans image columns 0 to 31.
                                int connectedToNeuronIdx = (nX + imageX) + (nY + imageY) * imageLayer.Width;
                                connections.Add(new Connection(connectedToNeuronIdx, connectedToWeightIdx++));
                            }
                        }
                        _Connections.Add(connections);
                    }
                }
            }
        }

        public override void ApplyActivationFunction()
        {
            for (int i = 0; i < Nodes.Count(); i++)
            {
                Nodes[i] = ActivationFunction(Nodes[i]);
            }
        }

        public override void Calculate(Layer prev)
        {
            for (int i = 0; i < Nodes.Count(); i++)
            {
                double sum = 0;
                foreach (Connection connection in _Connections[i])
                {
                    if (connection.ToNeuronIndex == int.MaxValue) //Bias
                    {
                        sum += _weights[connection.ToWeightIndex];
                    }
                    else
                    {
                        sum += _weights[connection.ToWeightIndex] * prev.Nodes[connection.ToNeuronIndex];
                    }
                }
                Nodes[i] = sum;
            }
        }
    }
}
