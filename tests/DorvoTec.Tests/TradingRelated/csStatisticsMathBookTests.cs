using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // Order-book jobs of csStatisticsMath: interval rows from an order-book FX pair file, and the
    // level-1 to level-2 synchronisation.
    [Collection("csUtilities folders")]
    public class csStatisticsMathBookTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "csStatisticsMathBookTests." + Guid.NewGuid().ToString("N"));
        private readonly DateTime date = new DateTime(2014, 11, 5);
        // The folder paths of csUtilities as they were before the test, put back afterwards.
        private readonly Dictionary<FieldInfo, object> savedPaths = typeof(csUtilities).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string) && f.IsLiteral == false && f.IsInitOnly == false).ToDictionary(f => f, f => f.GetValue(null));

        public void Dispose()
        {
            foreach(KeyValuePair<FieldInfo, object> path in savedPaths)
            {
                path.Key.SetValue(null, path.Value);
            }
            if(Directory.Exists(root) == true)
            {
                Directory.Delete(root, true);
            }
        }

        // One block of a pair file: 'T', the tick count, then 'E', side, rate and size per entry.
        private static IEnumerable<byte> Block(DateTime time, params object[] sideRateSize)
        {
            List<byte> bytes = new List<byte> { (byte)'T' };
            bytes.AddRange(BitConverter.GetBytes(time.Ticks));
            for(int i = 0; i < sideRateSize.Length; i += 3)
            {
                bytes.Add((byte)'E');
                bytes.Add((byte)(char)sideRateSize[i]);
                bytes.AddRange(BitConverter.GetBytes((double)sideRateSize[i + 1]));
                bytes.AddRange(BitConverter.GetBytes((int)sideRateSize[i + 2]));
            }
            return bytes;
        }

        // Three one-minute intervals: a book at 10:00:10, a higher bid at 10:01:10, and a new
        // ask level inside the ladder at 10:02:10.
        private List<double[]> OrderBookFXIntervalRows()
        {
            csUtilities.orderBookFXBinaryStoragePath = root + "\\OBFXStore\\";
            List<byte> file = new List<byte>();
            file.AddRange(Block(date.AddHours(10).AddSeconds(10), 'B', 1.2345, 100, 'B', 1.2344, 100, 'A', 1.2347, 200, 'A', 1.2349, 200));
            file.AddRange(Block(date.AddHours(10).AddSeconds(70), 'B', 1.2346, 50));
            file.AddRange(Block(date.AddHours(10).AddSeconds(130), 'A', 1.2348, 10));
            DataAccess.csIO.WriteToBinaryFile(csUtilities.orderBookFXBinaryStoragePath + csUtilities.GetDateDirectoryExtension(date) + "EURUSD.bin", file, true);

            return new csStatisticsMath().GetInfoFromOBFXTickData(date, "EURUSD", 2, 60);
        }

        [Fact]
        public void OrderBookFXPairFileGivesOneRowPerInterval()
        {
            List<double[]> rows = OrderBookFXIntervalRows();

            DateTime ten = date.AddHours(10);
            Assert.Equal(new[] { ten, ten.AddMinutes(1), ten.AddMinutes(2) }, rows.Select(r => DateTime.FromOADate(r[0])));
            Assert.Equal(new[] { ten.AddMinutes(1), ten.AddMinutes(2), ten.AddMinutes(3) }, rows.Select(r => DateTime.FromOADate(r[1])));
            Assert.Equal(new[] { 1.2345, 1.2346, 1.2346 }, rows.Select(r => r[10]));
            // Near-top volume changes within 2 pips of each side's best price.
            Assert.Equal(new double[] { 200, 400, 50, 0, 0, 10 }, rows.SelectMany(r => new[] { r[2], r[3] }));
        }

        [Fact]
        public void LastIntervalReportsTheNearTopDepthAfterItsOwnMove()
        {
            // The final row, like every interval close, reports the near-top ask depth after its own
            // move (200 + 10 + 200), not the 400 of an earlier interval.
            double[] last = OrderBookFXIntervalRows()[2];

            Assert.Equal(410, last[7]);
        }

        private static csYieldData Quote(int milliseconds, double bidSize, double volume)
        {
            return new csYieldData("ESZ4", new DateTime(2014, 11, 5, 10, 0, 0).AddMilliseconds(milliseconds), 2000.25, bidSize, 2000.50, 40, 2000.25, volume, volume);
        }

        private static csLevel2Update Depth(int milliseconds, byte depth, double bid, int bidSize)
        {
            return new csLevel2Update(new DateTime(2014, 11, 5, 10, 0, 0).AddMilliseconds(milliseconds), depth, bid, 2000.50, bidSize, 40);
        }

        // Quotes at 10:00:00 and 10:00:01 and a trade after them; in level 2 an older top quote,
        // both quotes at the top a little later, and a second-level update between them.
        private readonly List<csYieldData> level1 = new List<csYieldData> { Quote(0, 30, 0), Quote(1000, 31, 0), Quote(1500, 31, 2) };
        private readonly List<csLevel2Update> level2 = new List<csLevel2Update> { Depth(-1000, 0, 2000.00, 10), Depth(200, 0, 2000.25, 30), Depth(500, 1, 2000.00, 50), Depth(1200, 0, 2000.25, 31) };

        [Fact]
        public void EachLevel1QuoteIsMatchedToItsTopOfBookUpdate()
        {
            // The trade row takes the match of the quote before it.
            Assert.Equal(new[] { 1, 3, 3 }, csStatisticsMath.SynchronizeL1L2Data(level1, level2, 0.5, 1));
        }

        [Fact]
        public void MatchNeedsTheEarlierQuotesInLevel2AndATimeInsideTheCushion()
        {
            Assert.Equal(new[] { 0, 3, 3 }, csStatisticsMath.SynchronizeL1L2Data(level1, level2, 0.5, 2));
            Assert.Equal(new[] { 0, 0, 0 }, csStatisticsMath.SynchronizeL1L2Data(level1, level2, 0.1, 1));
        }
    }
}
