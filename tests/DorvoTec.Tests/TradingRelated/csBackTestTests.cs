using System;
using System.Collections.Generic;
using System.IO;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // Sets a csUtilities folder, so it runs apart from the other classes that do.
    [Collection("csUtilities folders")]
    public class csBackTestTests
    {
        [Fact]
        public void OBFXTickDataReadsTheFourByteSizesTheSplitterWrites()
        {
            string folder = Path.Combine(Path.GetTempPath(), "csBackTestTests-" + Guid.NewGuid().ToString("N"));
            DateTime date = new DateTime(2015, 1, 5);
            string savedFolder = csUtilities.orderBookFXBinaryFolderPath;
            Directory.CreateDirectory(Path.Combine(folder, "2015", "1", "5"));
            try
            {
                // One snapshot as csDatabaseRelated writes it: a marker byte and the ticks, then
                // 'E', the side, an 8-byte rate and a 4-byte int size per entry.
                List<byte> bytes = new List<byte> { (byte)'T' };
                bytes.AddRange(BitConverter.GetBytes(date.AddHours(9).Ticks));
                foreach (var entry in new[] { ('B', 1.1, 5), ('B', 1.09999, 3), ('A', 1.10002, 4), ('A', 1.10003, 2) })
                {
                    bytes.Add((byte)'E');
                    bytes.Add((byte)entry.Item1);
                    bytes.AddRange(BitConverter.GetBytes(entry.Item2));
                    bytes.AddRange(BitConverter.GetBytes(entry.Item3));
                }
                File.WriteAllBytes(Path.Combine(folder, "2015", "1", "5", "EURUSD.bin"), bytes.ToArray());
                csUtilities.orderBookFXBinaryFolderPath = folder.Replace('/', '\\') + "\\";

                csOHLCData snapshot = Assert.Single(new csBackTest().OBFXTickData("EURUSD", date, 5, 1));

                // Two quote updates on each side; the net volume is asks 4 + 2 less bids 5 + 3.
                Assert.Equal(new[] { 2.0, 2.0, -2.0 }, new[] { snapshot.Open, snapshot.High, snapshot.Close });
            }
            finally
            {
                csUtilities.orderBookFXBinaryFolderPath = savedFolder;
                Directory.Delete(folder, true);
            }
        }
    }
}
