/*
 * Subsampling layer: each neuron averages a square block of the matching input map, multiplies the
 * average by one per-map coefficient and adds a per-map bias. The constructor builds one
 * connection list per neuron in map, row, column order, and Calculate walks them to form the sums,
 * applying the 1/field-size factor there; activation follows separately.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ocr.NeuralNetwork
{
    public class SampleLayer : Layer
    {
        private List<List<Connection>> _Connections;
        private int _mapSize;
        private int receptiveFieldSize;

        /// <summary>
        /// Two weights per map: the bias at 2m and the coefficient at 2m + 1.
        /// </summary>
        public SampleLayer(int mapCount, int receptiveFieldEdge, int edge) : base(mapCount * edge * edge, mapCount * 2)
        {
            _mapSize = edge * edge;
            receptiveFieldSize = receptiveFieldEdge * receptiveFieldEdge;

            // Input map edge, e.g. 14 × 2 = 28 for the character network, so map m starts at node
            // m·784.
            int mapEdge = edge * receptiveFieldEdge;
            int mapSize = mapEdge * mapEdge;

            _Connections = new List<List<Connection>>();

            for (int neuronMapIndex = 0; neuronMapIndex < mapCount; neuronMapIndex++)
            {
                for (int imageMapIndex = 0; imageMapIndex < mapCount; imageMapIndex++)
                {
                    int offset = imageMapIndex * mapSize;

                    //Only connect feature maps that go with each other
                    if (imageMapIndex == neuronMapIndex)
                    {
                        for (int mapY = 0; mapY < edge; mapY++)
                        {
                            for (int mapX = 0; mapX < edge; mapX++)
                            {
                                int connectedToWeightIdx = neuronMapIndex * 2;

                                List<Connection> connections = new List<Connection>() { new Connection(int.MaxValue, connectedToWeightIdx++) };

                                //average
                                for (int receptiveFieldY = 0; receptiveFieldY < receptiveFieldEdge; receptiveFieldY++)
                                {
                                    for (int receptiveFieldX = 0; receptiveFieldX < receptiveFieldEdge; receptiveFieldX++)
                                    {
                                        // Blocks step by 2 whatever the field edge, so with edge 2
                                        // they tile without overlap. Map 1 cell (3, 5) reads
                                        // columns 6..7 and rows 10..11, starting at node 6 + 10·28
                                        // + 784 = 1070.
                                        int imageX = receptiveFieldX + mapX * 2;
                                        int imageY = receptiveFieldY + mapY * 2;
                                        int connectedToNeuronIdx = imageX + (imageY) * mapEdge + offset;
                                        connections.Add(new Connection(connectedToNeuronIdx, connectedToWeightIdx));
                                    }
                                }
                                _Connections.Add(connections);
                            }
                        }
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
            // 0.25 for a 2×2 field, turning the weighted sum into a weighted average.
            double connectionContribution = 1.0 / receptiveFieldSize;
            for (int i = 0; i < Nodes.Count(); i++)
            {
                double sum = 0;
                foreach (Connection connection in _Connections[i])
                {
                    if (connection.ToNeuronIndex == int.MaxValue) //Bias
                    {
                        // The bias is not scaled by connectionContribution.
                        sum += _weights[connection.ToWeightIndex];
                    }
                    else
                    {
                        sum += _weights[connection.ToWeightIndex] * prev.Nodes[connection.ToNeuronIndex] * connectionContribution;
                    }
                }
                Nodes[i] = sum;
            }
        }
    }
}
