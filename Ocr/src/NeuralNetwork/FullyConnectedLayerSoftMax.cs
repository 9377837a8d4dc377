/*
 * Softmax output layer that turns node values into probabilities, exp(node) over the sum of exps.
 */
using System;
using System.Linq;

namespace Ocr.NeuralNetwork
{
    public class FullyConnectedLayerSoftMax : FullyConnectedLayer
    {
        public FullyConnectedLayerSoftMax(int nodeCount, int inputCount)
            : base(nodeCount, inputCount)
        {
        }

        public override void ApplyActivationFunction()
        {
            var max = Nodes.Max();
            var logsum = 0.0;
            foreach(var el in Nodes)
            {
                logsum += Math.Exp(el - max);
            }
            // res is log(sum of exps); subtracting max first keeps each Exp argument at or below
            // zero, so nodes [1000, 1000] give res = 1000 + ln 2 and outputs 0.5 each.
            var res = max + Math.Log(logsum);

            for (var i = 0; i < Nodes.Count(); i++ )
            {
                Nodes[i] = Math.Exp(Nodes[i] - res);
            }
        }
    }
}
