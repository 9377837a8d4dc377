/*
 * A table starts empty, is given two token sequences, is written to a temp file and is read back.
 * The test compares probabilities from both tables to 12 decimal places, for one-token counts and
 * for pairs in the Unknown context. It also checks that the pair startFrac then 3, which the table
 * has seen, scores higher than the unseen pair startFrac then endExpression.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Ocr.Tests
{
    public class NeighborTableTests
    {
        [Fact]
        public void CountsWrittenToFileReadBackTheSame()
        {
            // The reader is given an empty stream, so the table starts with no counts.
            var table = new NeighborTable(new StreamReader(new MemoryStream()));
            table.Add("startExpression startFrac 3 delimFrac 4 endFrac endExpression".Split(' ').ToList());
            table.Add("startExpression 3 , 4 endExpression".Split(' ').ToList());
            string path = Path.GetTempFileName();
            table.WriteToFile(path);
            var reread = new NeighborTable(path);
            File.Delete(path);

            var unknown = NeighborTable.Context.Layout.Unknown;
            var spacing = NeighborTable.Context.Spacing.Unknown;
            Assert.Equal(table.GetProbFor("startFrac", unknown, spacing, "3"), reread.GetProbFor("startFrac", unknown, spacing, "3"), 12);
            Assert.Equal(table.GetProbFor("3", unknown, spacing, ","), reread.GetProbFor("3", unknown, spacing, ","), 12);
            Assert.Equal(table.GetProbFor("4"), reread.GetProbFor("4"), 12);
            Assert.True(reread.GetProbFor("startFrac", unknown, spacing, "3") > reread.GetProbFor("startFrac", unknown, spacing, "endExpression"));
        }
    }
}
