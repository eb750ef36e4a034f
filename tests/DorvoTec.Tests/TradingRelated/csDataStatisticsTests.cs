using System;
using System.Collections.Generic;
using System.IO;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // Changes the current folder, so it runs apart from the other classes that use it.
    [Collection("csUtilities folders")]
    public class csDataStatisticsTests
    {
        [Fact]
        public void OpenRangeStatisticsTakesTheSessionHighFromTicksAfterEightTwenty()
        {
            // The tick root comes from the ini at S:\Analytics\..., which Mono takes as a folder "S:"
            // under the current one: a scratch folder here.
            string scratch = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "csDataStatisticsTests-" + Guid.NewGuid().ToString("N"));
            string ini = Path.Combine(scratch, "S:", "Analytics", "Risk", "RiskAnalytics", "ElectronicTrading", "MathLibraryIni", "MathLibraryIni.txt");
            string currentFolder = Directory.GetCurrentDirectory();
            DateTime date = new DateTime(2015, 1, 5);
            string ticker = "ZN" + csExchangeRules.DateToTickerExtension(csExchangeRules.MostLiquidExpiryMonth("ZN", date));
            Directory.CreateDirectory(Path.GetDirectoryName(ini));
            Directory.CreateDirectory(Path.Combine(scratch, "Ticks", "2015", "1", "5"));
            Directory.CreateDirectory(Path.Combine(scratch, "Ticks", "2015", "1", "6"));
            try
            {
                File.WriteAllText(ini, Path.Combine(scratch, "Ticks").Replace('/', '\\') + "\\");
                // A 06:00 print of 130 comes before the session; the 08:20 to 14:00 high is 127.6.
                List<string> ticks = new List<string>();
                foreach (string tick in new[] { "06:00:00,130", "07:00:00,125", "07:30:00,126", "08:00:00,126.5",
                                                "08:30:00,127.6", "10:00:00,127", "13:30:00,127.2", "14:30:00,127.1" })
                {
                    ticks.Add(tick.Split(',')[0] + ",Trade,,," + tick.Split(',')[1] + ",1,hit");
                }
                File.WriteAllLines(Path.Combine(scratch, "Ticks", "2015", "1", "5", ticker + ".txt"), ticks);
                // The next day's only tick before 7:20 is its first one, at index 0.
                File.WriteAllLines(Path.Combine(scratch, "Ticks", "2015", "1", "6", ticker + ".txt"), ticks.GetRange(1, ticks.Count - 1));
                Directory.SetCurrentDirectory(scratch);

                List<double> values = new csDataStatistics().OpenRangeStatistics(date, date, "LASTYIELD");

                // 7:20 price, 7:20 to 8:20 high and low, 8:20 price, 8:20 to 14:00 high and low, 14:00 price.
                Assert.Equal(new[] { 125, 126.5, 126, 126.5, 127.6, 127, 127.2 }, values.GetRange(0, 7));
                Assert.Equal(new[] { 125, 126.5, 126, 126.5, 127.6, 127, 127.2 }, new csDataStatistics().OpenRangeStatistics(date.AddDays(1), date.AddDays(1), "LASTYIELD").GetRange(0, 7));
                // The open-close statistics of that day: first price, 7:20 price and 14:00 price.
                Assert.Equal(new[] { 125, 125, 127.2 }, new csDataStatistics().OpenCloseDeltaStatistics(date.AddDays(1), date.AddDays(1), "lastYield").GetRange(0, 3));
            }
            finally
            {
                Directory.SetCurrentDirectory(currentFolder);
                Directory.Delete(scratch, true);
            }
        }
    }
}
