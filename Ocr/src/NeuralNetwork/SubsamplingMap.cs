/*
 * Downsamples an input feature map by averaging each non-overlapping square block of neighborSize
 * by neighborSize values. Each average is scaled by one shared coefficient, offset by a bias and
 * passed through Sigmoid. InitializeWeights sets the coefficient and bias, and Apply reads
 * InputFeatureMap afresh on every call.
 */
namespace Ocr.NeuralNetwork
{
    public class SubsamplingMap : FeatureMap
    {

        public double coff;
        public double bias;
        public FeatureMap InputFeatureMap;

        private int _neighborSize;

        /// <summary>
        /// The size handed to FeatureMap is the input width divided by neighborSize with integer
        /// division, so width 28 with size 2 gives 14, and width 29 gives 14 as well, leaving the
        /// last input column outside every block.
        /// </summary>
        public SubsamplingMap(int neighborSize, FeatureMap inputFeatureMap)
        : base(inputFeatureMap.Width/neighborSize)
        {
            InputFeatureMap = inputFeatureMap;
            _neighborSize = neighborSize;
        }

        public void InitializeWeights(System.Random rnd)
        {
            bias = 0;
            // The coefficient is uniform in [-2.4, 2.4), since NextDouble is in [0, 1) and the
            // value is stretched to width 4.8 and shifted down by 2.4.
            coff = rnd.NextDouble() * 2 * 2.4 - 2.4;
        }

        public void Apply()
        {
            int neighborsLength = (_neighborSize * _neighborSize);
            for(int row = 0; row < Height; ++row)
            {
                for(int col = 0; col < Width; ++col)
                {
                    double sum = 0;
                    for(int x = 0; x < _neighborSize; ++x)
                    {
                        for(int y = 0; y < _neighborSize; ++y)
                        {
                            // For neighborSize 2, output cell (col 1, row 0) sums input columns 2
                            // to 3 and rows 0 to 1.
                            sum += InputFeatureMap.Values[col * _neighborSize + y, row * _neighborSize + x];
                        }
                    }

                    Values[col, row] = Sigmoid((sum / neighborsLength) * coff + bias);
                }
            }
        }
    }
}
