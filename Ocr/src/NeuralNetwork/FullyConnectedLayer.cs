/*
 * A dense layer: each node is its bias plus a weighted sum of the previous layer's first
 * inputCount nodes, with the activation applied separately by ApplyActivationFunction.
 */
using System.Linq;

namespace Ocr.NeuralNetwork
{
    public class FullyConnectedLayer : Layer
    {
        int _inputCount; //without bias

        public FullyConnectedLayer(int nodeCount, int inputCount)
            : base(nodeCount, nodeCount * inputCount + nodeCount)
        {
            _inputCount = inputCount;
        }

        /*weights for FullyConnectedLayer are
         n0B n0I0 n0I1 ...
         n1B n1I0 n1I1 ...
         n2B n2I0 n2I1 ...
        */

        public override void Calculate(Layer prev)
        {
            for (int i = 0; i < Nodes.Count(); i++)
            {
                // Each row is one bias and inputCount weights; with 250 inputs, node 2's bias sits
                // at 502 and its inputs at 503 to 752.
                int start = i * (_inputCount + 1);
                double sum = _weights[start];
                start++; // Skip past the bias weight
                for (int c = 0; c < _inputCount; c++)
                {
                    sum += _weights[start + c] * prev.Nodes[c];
                }
                Nodes[i] = sum;
            }
        }

        public override void ApplyActivationFunction()
        {
            for (int i = 0; i < Nodes.Count(); i++)
            {
                Nodes[i] = ActivationFunction(Nodes[i]);
            }
        }
    }

}
