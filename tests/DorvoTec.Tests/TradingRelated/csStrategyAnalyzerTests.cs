using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using DataAccess;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // The report test reads PostgreSQL and changes the current folder, so it runs apart from the
    // other classes that set csUtilities folders or use the current folder.
    [Collection("csUtilities folders")]
    public class csStrategyAnalyzerTests
    {
        // A trade of one sell order at price pl with a tick of 1, so PLInTicks is pl.
        private static csDummyTrade Trade(DateTime time, double pl)
        {
            csDummyOrder order = new csDummyOrder("ES", time);
            order.TimeExecuted = time;
            order.OrderBuySell = csDummyOrder.BuySell.Sell;
            order.OrderQuantity = 1;
            order.OrderPrice = pl;
            order.SecurityTickSize = 1;
            csDummyTrade trade = new csDummyTrade();
            trade.AddOrder(order);
            return trade;
        }

        // Trades of +1 and +2 in period 0, +4 in period 1 and +8 in period 3.
        private static List<csDummyTrade> Trades(Func<int, DateTime> period)
        {
            return new List<csDummyTrade> { Trade(period(0), 1), Trade(period(0), 2), Trade(period(1), 4), Trade(period(3), 8) };
        }

        [Fact]
        public void PeriodSeriesCountTheTradeThatOpensAPeriodAndKeepEmptyPeriods()
        {
            List<csDummyTrade> monthly = Trades(k => new DateTime(2011, 1, 10).AddMonths(k));
            List<csDummyTrade> annual = Trades(k => new DateTime(2011, 1, 10).AddYears(k));

            Assert.Equal(new double[] { 3, 4, 0, 8 }, csStrategyAnalyzer.MonthlyPLSeriesInTicks(monthly));
            Assert.Equal(new[] { 1, 2, 3, 4 }, csStrategyAnalyzer.MonthlyPLSeriesStartDates(monthly).ConvertAll(d => d.Month));
            Assert.Equal(new double[] { 3, 4, 0, 8 }, csStrategyAnalyzer.AnnualPLSeriesInTicks(annual));
            Assert.Equal(new[] { 2011, 2012, 2013, 2014 }, csStrategyAnalyzer.AnnualPLSeriesStartDates(annual).ConvertAll(d => d.Year));
        }

        [Fact]
        public void SpliceTradeListsByDateKeepsTheLastDayOfTheFirstList()
        {
            List<csDummyTrade> list1 = new List<csDummyTrade> { Trade(new DateTime(2011, 1, 5, 10, 0, 0), 1), Trade(new DateTime(2011, 1, 6, 10, 0, 0), 1) };
            List<csDummyTrade> list2 = new List<csDummyTrade> { Trade(new DateTime(2011, 1, 5, 15, 0, 0), 1) };

            Assert.Equal(3, csStrategyAnalyzer.SpliceTradeListsByDate(list1, list2).Count);
        }

        private static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }

        [Fact]
        public void TheReportsMaximumDrawdownCountsADrawdownStillOpenAtTheEnd()
        {
            csGlobalDataAccess.databaseSettingsFilePath = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "..",
                "DorvoTec", "settings", "ApplicationSettingsIniFiles", "Database", "DatabaseSettings.txt"));
            csGlobalDataAccess.LoadDatabaseSettings();
            // The report reads every GBPUSD trade with Parameter1 = 0 from 1/1/2001 to 6/30/2010.
            string delete = "DELETE FROM tblDummyTradeData WHERE SpreadType = 'GBPUSD' AND ValueTime BETWEEN '2006-01-01' AND '2006-06-01'";
            string scratch = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "csStrategyAnalyzerTests-" + Guid.NewGuid().ToString("N"));
            string currentFolder = Directory.GetCurrentDirectory();
            new csQuery().GenericNonQuery_Bool(delete, DataAccess.Database.Center);
            try
            {
                // +5, -3, +6 and -5 ticks (tick 0.0001, risk 0.0010): the cumulative P/L 5, 2, 8, 3
                // ends in a drawdown of 5 that is still open.
                double[,] trades = { { 1.8000, 1.8005, 1 }, { 1.9000, 1.9003, 0 }, { 1.9000, 1.9006, 1 }, { 1.9000, 1.9005, 0 } };
                csDatabaseRelated db = new csDatabaseRelated();
                for (int i = 0; i < trades.GetLength(0); i++)
                {
                    DateTime entry = new DateTime(2006, 1, 10, 2, 0, 0).AddMonths(i);
                    db.PopulateDummyTradeData(entry, "GBPUSD", trades[i, 0], false, trades[i, 2] == 1, i + 1, 0, 0.0010, 0.0001, 0, 0);
                    db.PopulateDummyTradeData(entry.AddHours(3), "GBPUSD", trades[i, 1], true, trades[i, 2] == 1, i + 1, 0, 0.0010, 0.0001, 0, 0);
                }
                // A fifth trade with no initial risk has no result in R and stays out of the report.
                db.PopulateDummyTradeData(new DateTime(2006, 5, 10, 2, 0, 0), "GBPUSD", 1.9000, false, true, 5, 0, 0, 0.0001, 0, 0);
                db.PopulateDummyTradeData(new DateTime(2006, 5, 10, 5, 0, 0), "GBPUSD", 1.9010, true, true, 5, 0, 0, 0.0001, 0, 0);
                // The report goes to C:\Documents and Settings\..., a folder "C:" under the current one.
                Directory.CreateDirectory(scratch);
                Directory.SetCurrentDirectory(scratch);
                new csStrategyAnalyzer().CreatePLSeriesInInitialRiskUnitsReport();

                // Row 5: maximum cumulative drawdown in ticks and in R multiples.
                string[] row = File.ReadAllLines(Path.Combine(scratch, "C:", "Documents and Settings", "branevia", "Desktop", "TempData.csv"))[5].Split(',');
                Assert.Equal(5, double.Parse(row[0]), 6);
                Assert.Equal(0.5, double.Parse(row[1]), 6);
                // The trade list: one row for each of the four trades.
                Assert.Equal(4, File.ReadAllLines(Path.Combine(scratch, "C:", "Documents and Settings", "branevia", "Desktop", "TempData3.csv")).Length);
            }
            finally
            {
                Directory.SetCurrentDirectory(currentFolder);
                new csQuery().GenericNonQuery_Bool(delete, DataAccess.Database.Center);
                if (Directory.Exists(scratch))
                {
                    Directory.Delete(scratch, true);
                }
            }
        }
    }
}
