#:project ../Ocr.csproj
// Makes the run-time resources of the Ocr library, beside this file:
//   weights.bin                  the character network (Network(true)): PLACEHOLDER weights
//   FullyConnected_Exponent.bin  the exponent network (Network(false)): PLACEHOLDER weights
//   NeighborTable.txt            the context model, counted from NeighborCorpus.txt
// The trained network weights are not in the repository and cannot be made from it (there is no
// trainer and no glyph data). The weight files only have the layout Network.LoadWeights reads
// (records of one layer-index byte and one little-endian double, grouped by layer, in the layer
// sizes the Network constructor makes), filled with fixed pseudo-random values from seed 1, each
// uniform in -1..1. The recognised characters are therefore not meaningful until trained weights
// replace these files.
// NeighborTable.txt comes from the library's own NeighborTable.Add, EstimateOtherCharacters and
// WriteToFile over NeighborCorpus.txt (one neighbor-format token line per problem).
// Run from the repository root: dotnet run Ocr/Resources/MakeResources.cs
using System;
using System.IO;
using System.Linq;
using Ocr;
using Ocr.NeuralNetwork;

string dir = Path.Combine("Ocr", "Resources");
var random = new Random(1);

foreach (var (network, file) in new[] { (new Network(true), "weights.bin"), (new Network(false), "FullyConnected_Exponent.bin") })
{
    using var writer = new BinaryWriter(File.Create(Path.Combine(dir, file)));
    for (int layer = 0; layer < network.Layers.Count; layer++)
    {
        for (int i = 0; i < network.Layers[layer]._weights.Length; i++)
        {
            writer.Write((byte)layer);
            writer.Write(BitConverter.GetBytes(random.NextDouble() * 2 - 1));
        }
    }
}

var table = new NeighborTable(new StreamReader(new MemoryStream()));
foreach (string line in File.ReadAllLines(Path.Combine(dir, "NeighborCorpus.txt")).Where(l => l.Length > 0))
{
    table.Add(line.Split(' ').ToList());
}
table.EstimateOtherCharacters();
table.WriteToFile(Path.Combine(dir, "NeighborTable.txt"));
