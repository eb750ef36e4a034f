using System;
using System.Collections.Generic;
using System.IO;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // Tick files, statistics and swing finders of csStatisticsMath, called as the library's own callers
    // call them.
    [Collection("csUtilities folders")]
    public class csStatisticsMathTests : IDisposable
    {
        // Monday 5 November 2018: the front E-mini S&P contract is December 2018, ticker extension "Z8".
        private static readonly DateTime day = new DateTime(2018, 11, 5);

        // A day's text tick file: a quote, a trade hitting the bid, a trade lifting the offer, a broken line.
        private static readonly string[] tickLines =
        {
            "09:30:15.100,Quote,1234.25,1234.50",
            "09:30:15.250,Trade,1234.25,1234.50,1234.25,2,hit",
            "09:31:02.500,Trade,1234.25,1234.50,1234.50,5,take",
            "09:31:03.000,Trade,broken",
        };

        private readonly csScratchFolder folder = new csScratchFolder();
        private readonly csStatisticsMath math = new csStatisticsMath();

        public void Dispose()
        {
            folder.Dispose();
        }

        // The two trades of tickLines, as every tick reader must return them.
        private static void AssertTheTwoTrades(List<csYieldData> rows)
        {
            Assert.Equal(2, rows.Count);
            Assert.Equal(day.Add(new TimeSpan(0, 9, 30, 15, 250)), rows[0].prop_value_time);
            Assert.Equal(new double[] { 1234.25, 2, 2, 0 }, new double[] { rows[0].prop_last_yield, rows[0].prop_volume, rows[0].prop_bid_volume, rows[0].prop_ask_volume });
            Assert.Equal(csYieldData.HitTake.Hit, rows[0].prop_hit_take);
            Assert.Equal(day.Add(new TimeSpan(0, 9, 31, 2, 500)), rows[1].prop_value_time);
            Assert.Equal(new double[] { 1234.5, 5, 0, 5 }, new double[] { rows[1].prop_last_yield, rows[1].prop_volume, rows[1].prop_bid_volume, rows[1].prop_ask_volume });
            Assert.Equal(csYieldData.HitTake.Take, rows[1].prop_hit_take);
        }

        [Fact]
        public void ReadsTheDaysTextTickFileOfTheFrontContract()
        {
            folder.WriteLines("Spliced/2018/11/5/ESZ8.txt", tickLines);

            AssertTheTwoTrades(math.GetDataFromTickFiles(day, "ES", csUtilities.splicedTickDataFolderPath));
        }

        [Fact]
        public void ConvertsTheDaysTickFileToBinaryAndReadsTheTradesBack()
        {
            string textFile = folder.WriteLines("Spliced/2018/11/5/ESZ8.txt", tickLines);
            Directory.CreateDirectory(folder.Root + "SplicedBinary/2018/11/5");
            math.CreateTickFilesBinaryData(textFile, csUtilities.splicedBinaryTickDataFolderPath + "2018\\11\\5\\ESZ8.bin", day);

            List<csYieldData> rows = math.GetDataFromTickFilesBinaryData(day, "ES", csUtilities.splicedBinaryTickDataFolderPath, false);

            AssertTheTwoTrades(rows);
            Assert.Equal("ESZ8", rows[0].prop_run_code);
        }

        // expirationInfo "2" names the second listed contract (March 2019) for both readers, "Volume" the
        // contract with the most ticks that day, the run code ED3 the Eurodollar contract two quarters
        // after the front one (June 2019), and a missing day gives no rows rather than an error.
        [Fact]
        public void PicksTheContractFileByExpirationInfoAndStripNumber()
        {
            folder.WriteLines("Spliced/2018/11/5/ESH9.txt", tickLines);
            folder.WriteLines("Spliced/2018/11/5/GEM9.txt", tickLines);
            Directory.CreateDirectory(folder.Root + "SplicedBinary/2018/11/5");
            math.CreateTickFilesBinaryData(folder.Root + "Spliced/2018/11/5/ESH9.txt", csUtilities.splicedBinaryTickDataFolderPath + "2018\\11\\5\\ESH9.bin", day);

            AssertTheTwoTrades(math.GetDataFromTickFilesBinaryData(day, "ES", csUtilities.splicedBinaryTickDataFolderPath, "2", false));
            string oneTrade = folder.WriteLines("OneTrade.txt", tickLines[1]);
            math.CreateTickFilesBinaryData(oneTrade, csUtilities.splicedBinaryTickDataFolderPath + "2018\\11\\5\\ESZ8.bin", day);
            AssertTheTwoTrades(math.GetDataFromTickFilesBinaryData(day, "ES", csUtilities.splicedBinaryTickDataFolderPath, "Volume", false));
            AssertTheTwoTrades(math.GetDataFromTickFiles(day, "ED3", csUtilities.splicedTickDataFolderPath));
            Assert.Empty(math.GetDataFromTickFiles(day.AddDays(1), "ES", csUtilities.splicedTickDataFolderPath));
            Assert.Empty(math.GetDataFromTickFilesBinaryData(day.AddDays(1), "ES", csUtilities.splicedBinaryTickDataFolderPath, false));
            AssertTheTwoTrades(math.GetDataFromTickFiles(day, "ES", csUtilities.splicedTickDataFolderPath, "2"));
        }

        // The trade statistics csStrategyAnalyzer draws from a list of trade results, and the tick size
        // csDataStatistics takes from a day's last prices.
        [Fact]
        public void SummarisesTradeResults()
        {
            double[] results = { 3, -1, 4, -2 };

            Assert.Equal(1.0, math.Mean(results));
            Assert.Equal(Math.Sqrt(26.0 / 3.0), math.StandardDeviation(results), 10);
            Assert.Equal(4.0, math.Max(results));
            Assert.Equal(-2.0, math.Min(results));
            Assert.Equal(new double[] { 3, 2, 6, 4 }, math.RunningSum(results));
            // The smallest price change, repeats left out.
            Assert.Equal(0.25, math.GetTickSize(new double[] { 100.25, 100.25, 100.75, 100.5, 101.25 }));
        }

        // A series rising to 5, falling to 2, rising to 6.5 and falling to 3.5, with a 2.5 threshold.
        private static readonly double[] swings = { 1, 2, 3.6, 5, 4.5, 2.4, 2, 3, 4.5, 6.5, 6, 4.5, 3.8, 4, 3.5 };

        [Fact]
        public void FindsTheTopsAndBottomsOfASeries()
        {
            Assert.Equal(new int[] { 0, 3, 6, 9, 14 }, math.IndicesOfTopsAndBottoms(swings, 2.5));
            Assert.Equal(9, math.IndexOfMostRecentExtreme(swings, 2.5));
            Assert.Equal(2, math.IndexOfFirstThresholdCrossing(swings, 2.5));
            // A lone spike is an outlier, a lasting level change is not.
            Assert.Equal(new List<int> { 2 }, math.OutlierIndices(new double[] { 1, 1, 10, 1, 1, 5, 5, 5 }, 3.0));
        }

        [Fact]
        public void OutlierIndicesFindsASpikeInTheLastPairOfJumps()
        {
            Assert.Equal(new List<int> { 2 }, math.OutlierIndices(new double[] { 1, 1, 10, 1, 1 }, 5.0, 1));
        }

        [Fact]
        public void GetDaysListWithWeekdaysOnlyKeepsTheDaysBeforeTheFirstMonday()
        {
            // Wednesday 5 March 2014 to Monday 10 March 2014.
            List<DateTime> days = math.GetDaysList(new DateTime(2014, 3, 5), new DateTime(2014, 3, 10), true);
            Assert.Equal(new[] { 5, 6, 7, 10 }, days.ConvertAll(d => d.Day));
            days = math.GetDaysList(new DateTime(2014, 3, 5), new DateTime(2014, 3, 10), true, false);
            Assert.Equal(new[] { 5, 6, 7, 10 }, days.ConvertAll(d => d.Day));
        }
    }
}
