/*
 * Contract for an indexed feature vector: size, values, and per-index gradient writes and
 * derivative reads.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ocr.NeuralNetwork
{
    public interface IFeatureSet
    {
        int GetSize();

        IEnumerable<double> GetValues();

        double GetValueAt(int i);

        void SetGradientAt(double value, int i);

        double GetDerivativeAt(int i);
    }
}
