/*
 * Checks csDatabaseRelated, csStatisticsMath, csStrategyAnalyzer and csQuery against a live
 * PostgreSQL database. Each test seeds rows or input files, runs the library call and compares the
 * result with values worked out by hand. The helper Run opens its own Npgsql connection with the
 * Center connection string from the settings file, so seeding, cleanup and read-back do not go
 * through the code under test. Each test registers DELETE statements through
 * CleanUpBeforeAndAfter, which runs them at once and again in Dispose. Static csUtilities folder
 * paths are pointed at a per-test scratch folder and restored in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DataAccess;
using Npgsql;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.Database
{
    // The library's SQL through DataAccess.csQuery against the real PostgreSQL that .ci/run starts
    // with TradingRelated/sql/DorvoTec.sql, using the shipped DatabaseSettings.txt. The tests
    // set csGlobalDataAccess and csUtilities folder paths, so they run one at a time with the
    // other classes that do; each uses its own keys and deletes its rows before and after.
    [Collection("csUtilities folders")]
    public class csDatabaseTests : IDisposable
    {
        /// <summary>
        /// CallerFilePath fixes this source file's folder at compile time, so the path resolves the
        /// same from any working directory.
        /// </summary>
        private static readonly string shippedSettingsPath = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "..",
            "DorvoTec", "settings", "ApplicationSettingsIniFiles", "Database", "DatabaseSettings.txt"));

        /// <summary>
        /// Five upper-case hex characters from a new GUID; they are added to spread types and run
        /// codes and name the scratch folder, so separate runs keep separate rows and files.
        /// </summary>
        private string key = Guid.NewGuid().ToString("N").Substring(0, 5).ToUpper();
        private string scratchFolder;
        /// <summary>
        /// DELETE statements with their parameter values, replayed in Dispose in the order they
        /// were registered.
        /// </summary>
        private List<KeyValuePair<string, object[]>> cleanUps = new List<KeyValuePair<string, object[]>>();
        private csDatabaseRelated db = new csDatabaseRelated();

        public csDatabaseTests()
        {
            // The trailing slash is needed because the tests build file paths by plain string
            // concatenation onto this folder.
            scratchFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Database", key) + "/";
            Directory.CreateDirectory(scratchFolder);
            csGlobalDataAccess.databaseSettingsFilePath = shippedSettingsPath;
            // Reloaded for every test because one test points csGlobalDataAccess at a broken
            // settings file.
            csGlobalDataAccess.LoadDatabaseSettings();
        }

        public void Dispose()
        {
            // Reloading the shipped settings first means that the cleanups still reach the real
            // database after the refusing-database test.
            csGlobalDataAccess.databaseSettingsFilePath = shippedSettingsPath;
            csGlobalDataAccess.LoadDatabaseSettings();
            foreach (KeyValuePair<string, object[]> cleanUp in cleanUps)
            {
                Run(cleanUp.Key, cleanUp.Value);
            }
            // Recursive, so the trade and bar files written into dated subfolders are removed too.
            Directory.Delete(scratchFolder, true);
        }

        private static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }

        // Runs new SQL with its values as parameters @p0, @p1 … on the Center database.
        private static DataTable Run(string sql, params object[] values)
        {
            // Uses the text after the first line's "Center," prefix as the Npgsql connection
            // string; First throws if the file has no such line.
            string settings = File.ReadAllLines(shippedSettingsPath).First(line => line.StartsWith("Center,"));
            using (NpgsqlConnection connection = new NpgsqlConnection(settings.Substring("Center,".Length)))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Names the parameters p0, p1 … to match the @p0, @p1 placeholders; Npgsql
                    // takes each type from its value, for example DateTime for the calendar dates.
                    command.Parameters.AddWithValue("p" + i, values[i]);
                }
                DataTable table = new DataTable();
                // The adapter opens and closes the connection itself; for DELETE and INSERT the
                // table comes back empty.
                new NpgsqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        // Deletes the test's rows now (left over from a killed run) and again after the test.
        private void CleanUpBeforeAndAfter(string sql, params object[] values)
        {
            // The immediate run removes rows that a killed earlier run left behind; this matters
            // most for the tests that use fixed keys such as GBPUSD or EURUSD.
            Run(sql, values);
            cleanUps.Add(new KeyValuePair<string, object[]>(sql, values));
        }

        [Fact]
        public void DummyTradesAreStoredAndReadBack()
        {
            // The apostrophe makes the inserts and reads pass only if the library handles a quote
            // inside a string value.
            string spreadType = "O'Brien " + key;
            CleanUpBeforeAndAfter("DELETE FROM tblDummyTradeData WHERE SpreadType = @p0", spreadType);
            DateTime time = new DateTime(2004, 2, 3, 9, 5, 7, 42);

            // The rows go in out of time order (0, +30 and +10 minutes), so the read-back shows
            // that the order is by trade and unwind, not by time.
            db.PopulateDummyTradeData(time, spreadType, 1.25, false, true, 11, 3, 0.5, 0.01, 1.0, 1.5);
            db.PopulateDummyTradeData(time.AddMinutes(30), spreadType, 1.5, true, true, 11, 0.5, 0.01, 1.0, 1.75, 0.75, 3, 7);
            db.PopulateDummyTradeData(time.AddMinutes(10), spreadType, 2.0, false, false, 12, 0.25, 0.01, 1.5, 2.5, 0.5, new List<double> { 4, 8 });

            // Ordered by TradeID, Unwind, ValueTime: columns OA time, value, unwind, buy wing 1.
            double[,] all = db.GetDummyTradeData(time.Date, time.Date.AddDays(1), spreadType);
            // Booleans come back as 0 or 1: the +30 minute row is trade 11's unwind, and the final
            // 0 in the third row is trade 12's false buy flag.
            Assert.Equal(new double[,] { { time.ToOADate(), 1.25, 0, 1 },
                                         { time.AddMinutes(30).ToOADate(), 1.5, 1, 1 },
                                         { time.AddMinutes(10).ToOADate(), 2.0, 0, 0 } }, all);

            // Parameter1 = 3 leaves trade 11, with TradeID, InitialRisk, TickSize, WorstValueBeforeBest, BestValue.
            double[,] withParameter = db.GetDummyTradeData(time.Date, time.Date.AddDays(1), spreadType, 3);
            // Trade 12 is filtered out, leaving trade 11's entry and unwind rows.
            Assert.Equal(2, withParameter.GetLength(0));
            Assert.Equal(new double[] { 11, 0.5, 0.01, 1.0, 1.5 }, Enumerable.Range(4, 5).Select(column => withParameter[0, column]));
            Assert.Equal(new double[] { 1, 1, 11, 0.5, 0.01, 1.0, 1.75 }, Enumerable.Range(2, 7).Select(column => withParameter[1, column]));
        }

        // One trade (price, quantity, side) of the IQFeed time-and-sales layout read by
        // csStatisticsMath.GetDataFromTickFilesBinaryData.
        private static IEnumerable<byte> TimeAndSalesTrade(DateTime time, double price, int quantity, char side)
        {
            // Each record is 27 bytes: a zero byte, the time's Ticks as 8 bytes, the byte 'E', the
            // price as an 8-byte double, the quantity as a 4-byte int, the side character and four
            // zero bytes. The numbers are in the machine's byte order.
            return new byte[] { 0 }.Concat(BitConverter.GetBytes(time.Ticks)).Concat(new byte[] { (byte)'E' })
                .Concat(BitConverter.GetBytes(price)).Concat(BitConverter.GetBytes(quantity))
                .Concat(new byte[] { (byte)side, 0, 0, 0, 0 });
        }

        [Fact]
        public void DailyAndHourlyBarsAreLoadedFromATradeFileAndReadBack()
        {
            // The same run code names the trade file and selects the rows that are read back.
            string runCode = "Q" + key;
            CleanUpBeforeAndAfter("DELETE FROM tblDailyData WHERE Run_Code = @p0", runCode);
            CleanUpBeforeAndAfter("DELETE FROM tblHourlyData WHERE Run_Code = @p0", runCode);
            DateTime rateDate = new DateTime(2003, 3, 4);
            // Saved so that the finally block can restore the statics for later tests in the same
            // collection, even when a loader throws.
            string[] savedPaths = { csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath, csUtilities.splicedBinaryTickDataFolderPath,
                                    csUtilities.rawTickDataFolderPath, csUtilities.orderBookFXBinaryStoragePath, csUtilities.iqFeedLevel1BinaryStoragePath };
            try
            {
                csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath = scratchFolder + "TimeAndSales/";
                csUtilities.splicedBinaryTickDataFolderPath = scratchFolder + "Spliced/";
                csUtilities.rawTickDataFolderPath = scratchFolder + "Raw/";
                csUtilities.orderBookFXBinaryStoragePath = scratchFolder + "OrderBookFX/";
                csUtilities.iqFeedLevel1BinaryStoragePath = scratchFolder + "Level1/";
                // Writes four trades at 10:15, 10:45, 11:15 and 11:30 on the rate date, under an
                // unpadded year/month/day folder.
                csIO.WriteToBinaryFile(csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath + "2003/3/4/" + runCode + ".bin",
                    TimeAndSalesTrade(rateDate.AddHours(10.25), 100, 2, 'H')
                    .Concat(TimeAndSalesTrade(rateDate.AddHours(10.75), 103, 1, 'T'))
                    .Concat(TimeAndSalesTrade(rateDate.AddHours(11.25), 99, 4, 'T'))
                    .Concat(TimeAndSalesTrade(rateDate.AddHours(11.5), 101, 3, 'H')).ToList(), true);

                db.PopulateTblDailyData(rateDate);
                db.PopulateTblHourlyData(rateDate);
            }
            finally
            {
                csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath = savedPaths[0];
                csUtilities.splicedBinaryTickDataFolderPath = savedPaths[1];
                csUtilities.rawTickDataFolderPath = savedPaths[2];
                csUtilities.orderBookFXBinaryStoragePath = savedPaths[3];
                csUtilities.iqFeedLevel1BinaryStoragePath = savedPaths[4];
            }

            // High, low, open, close of the day.
            Assert.Equal(new double[] { 103, 99, 100, 101 }, csDatabaseRelated.GetHighLowOpenCloseFromTblDailyData(rateDate, runCode));
            // Hour 10 holds 100 (size 2) and 103 (size 1), giving high 103, low 100, open 100,
            // close 103 and volume 3. Hour 11 holds 99 (size 4) and 101 (size 3), giving volume 7.
            // Over all four trades the day is 103, 99, 100, 101.
            DataTable hours = Run("SELECT RateDate, Hour, HighValue, LowValue, OpenValue, CloseValue, Volume FROM tblHourlyData WHERE Run_Code = @p0 ORDER BY Hour", runCode);
            Assert.Equal(new[] { "3/4/2003 10 103 100 100 103 3", "3/4/2003 11 101 99 99 101 7" },
                hours.Rows.Cast<DataRow>().Select(row => ((DateTime)row[0]).ToString("M/d/yyyy ") + string.Join(" ", row.ItemArray.Skip(1))));
        }

        [Fact]
        public void OpenHighLowCloseBarsAreLoadedFromBarFilesAndReadBack()
        {
            string pair = "EURUSD";
            DateTime day = new DateTime(1951, 3, 5);
            // Deletes only this pair on this one day, so other EURUSD rows are left alone.
            CleanUpBeforeAndAfter("DELETE FROM tblOpenHighLowClose WHERE Run_Code = @p0 AND RateDate = @p1", pair, day);
            string[] savedPaths = { csUtilities.oneMinuteOHLCHistoryFolderPath, csUtilities.currencyPairsChoicesPath };
            try
            {
                csUtilities.oneMinuteOHLCHistoryFolderPath = scratchFolder + "OneMinuteOHLCHistory/";
                csUtilities.currencyPairsChoicesPath = scratchFolder + "CurrencyPairsChoices.txt";
                csIO.WriteToFile(csUtilities.currencyPairsChoicesPath, new List<string> { pair }, true);
                // Three one-minute bars given as time, open, high, low and close: the day's high
                // is the 1.2030 of 9:31 and its low is the 1.1985 of 9:32.
                csIO.WriteToFile(csUtilities.oneMinuteOHLCHistoryFolderPath + "1951/3/5/" + pair + ".txt",
                    new List<string> { "9:30:00,1.2000,1.2010,1.1990,1.2005", "9:31:00,1.2005,1.2030,1.2001,1.2020", "9:32:00,1.2020,1.2025,1.1985,1.1995" }, true);

                db.PopulateTblOpenHighLowCloseUsingDownloadedOHLCDataFX(day, day);
            }
            finally
            {
                csUtilities.oneMinuteOHLCHistoryFolderPath = savedPaths[0];
                csUtilities.currencyPairsChoicesPath = savedPaths[1];
            }

            // Date, high, low; the FX loader leaves open and close out.
            Assert.Equal(new double[,] { { day.ToOADate(), 1.2030, 1.1985, 0, 0 } }, db.GetHighLowOpenClose(day, day, pair));
        }

        [Fact]
        public void SpreadExtremesGoInThroughTheProcedureAndComeBackByDayAndByRange()
        {
            string runCode1 = "CT2A" + key;
            // Run code 2 is the fixed CT5A, so the cleanup keys on run code 1 alone.
            CleanUpBeforeAndAfter("DELETE FROM tblspreadextremevalues WHERE run_code1 = @p0", runCode1);
            csQuery q = new csQuery();
            // The call form of csDatabaseRelated.OHLCAndSpreadTables.cs: short date, unpadded time, run codes, threshold, value.
            foreach (string arguments in new[] { "'3/4/2003 9:5:3', 0.5, 35.25", "'3/4/2003 15:0:0', 0.5, 36", "'3/5/2003 10:0:0', 0.5, 34.5", "'3/4/2003 10:0:0', 1, 40" })
            {
                // Splits each row at its first ", " into the quoted time and the rest; for example
                // the first row gives its time and "0.5, 35.25". The run codes can then be placed
                // between the two parts.
                string[] parts = arguments.Split(new[] { ", " }, 2, StringSplitOptions.None);
                // GenericNonQuery_Bool reports failure as false, so a rejected call fails this
                // assertion rather than throwing.
                Assert.True(q.GenericNonQuery_Bool("exec InsSpreadExtremeValues " + parts[0] + ", '" + runCode1 + "', 'CT5A', " + parts[1], DataAccess.Database.Iqfeed));
            }

            // The fourth row has threshold 1 and matches neither read. By day, only 9:05:03 comes
            // before 14:00, so 15:00 is left out. The range reaches 14:00 of its second day, so it
            // includes 15:00 of the first day and 10:00 of the second.
            csStatisticsMath stats = new csStatisticsMath();
            // One day covers midnight to 14:00; the range runs to 14:00 of its last day.
            Assert.Equal(new double[,] { { new DateTime(2003, 3, 4, 9, 5, 3).ToOADate(), 35.25 } },
                stats.GetSpreadExtremeValues(new DateTime(2003, 3, 4), runCode1, "CT5A", 0.5));
            Assert.Equal(new double[,] { { new DateTime(2003, 3, 4, 9, 5, 3).ToOADate(), 35.25 },
                                         { new DateTime(2003, 3, 4, 15, 0, 0).ToOADate(), 36 },
                                         { new DateTime(2003, 3, 5, 10, 0, 0).ToOADate(), 34.5 } },
                stats.GetSpreadExtremeValues(new DateTime(2003, 3, 4), new DateTime(2003, 3, 5), runCode1, "CT5A", 0.5));
        }

        [Fact]
        public void BusinessDaysAreTheWorkdaysOfTheCalendarTable()
        {
            DateTime monday = new DateTime(1950, 1, 2);
            // BETWEEN is inclusive, so this covers all seven inserted days.
            CleanUpBeforeAndAfter("DELETE FROM tblCalendarDays WHERE RateDate BETWEEN @p0 AND @p1", monday, monday.AddDays(6));
            // The flags run from Monday to Sunday: the query starts on day +1, so Monday's 1 is
            // outside it, and the result is days +1, +3 and +4.
            int[] workdays = { 1, 1, 0, 1, 1, 0, 0 };
            for (int i = 0; i < workdays.Length; i++)
            {
                Run("INSERT INTO tblCalendarDays (RateDate, workday) VALUES (@p0, @p1)", monday.AddDays(i), workdays[i]);
            }

            Assert.Equal(new[] { monday.AddDays(1), monday.AddDays(3), monday.AddDays(4) },
                new csStatisticsMath().GetBusinessDays(monday.AddDays(1), monday.AddDays(6)));
        }

        [Fact]
        public void StrategyReportIsMadeFromTheDummyTrades()
        {
            // The report reads GBPUSD trades with Parameter1 = 0 from 1/1/2001 to 6/30/2010.
            DateTime start = new DateTime(2005, 1, 10, 2, 0, 0);
            string delete = "DELETE FROM tblDummyTradeData WHERE SpreadType = 'GBPUSD' AND ValueTime BETWEEN @p0 AND @p1";
            // The window covers the four entries a month apart and their exits three hours later.
            CleanUpBeforeAndAfter(delete, start, start.AddMonths(4));
            // Entry and exit price, buy or sell, initial risk 0.0010 and tick 0.0001: +20, -10, +30 and -5 ticks.
            double[,] trades = { { 1.8000, 1.8020, 1 }, { 1.9000, 1.9010, 0 }, { 1.9000, 1.9030, 1 }, { 1.9000, 1.9005, 0 } };
            // At tick 0.0001 the trades make +20, −10, +30 and −5 ticks. Cumulative P/L is 20, 10,
            // 40, 35, so the maximum is 40 and the final value 35. The initial risk of 10 ticks
            // turns these into 2, 1, 4, 3.5 R, so the maximum is 4 and the final value 3.5.
            for (int i = 0; i < trades.GetLength(0); i++)
            {
                DateTime entry = start.AddMonths(i);
                // The entry row has unwind false and the exit row three hours later has unwind
                // true; both carry trade id i + 1 and the same buy flag.
                db.PopulateDummyTradeData(entry, "GBPUSD", trades[i, 0], false, trades[i, 2] == 1, i + 1, 0, 0.0010, 0.0001, 0, 0);
                db.PopulateDummyTradeData(entry.AddHours(3), "GBPUSD", trades[i, 1], true, trades[i, 2] == 1, i + 1, 0, 0.0010, 0.0001, 0, 0);
            }

            // The report writes to C:\Documents and Settings\branevia\Desktop\, which Mono takes
            // as a folder "C:" under the current one.
            string currentFolder = Directory.GetCurrentDirectory();
            try
            {
                // Makes the relative path under the scratch folder, so Dispose removes the report.
                Directory.SetCurrentDirectory(scratchFolder);
                new csStrategyAnalyzer().CreatePLSeriesInInitialRiskUnitsReport();
            }
            finally
            {
                Directory.SetCurrentDirectory(currentFolder);
            }

            // Rows: trades, trades a month, maximum and final cumulative P/L (ticks | R multiples).
            List<string> report = csIO.ReadFile(scratchFolder + "C:/Documents and Settings/branevia/Desktop/TempData.csv");
            // Parses the first four lines as numbers; the trades-a-month row is parsed but not
            // checked.
            double[][] rows = report.Take(4).Select(line => line.Split(',').Select(double.Parse).ToArray()).ToArray();
            Assert.Equal(new double[] { 4, 4 }, rows[0]);
            // Compared to 6 decimal places, since the sums are of floating-point differences.
            Assert.Equal(40, rows[2][0], 6);
            Assert.Equal(4, rows[2][1], 6);
            Assert.Equal(35, rows[3][0], 6);
            Assert.Equal(3.5, rows[3][1], 6);
        }

        [Fact]
        public void ARefusingDatabaseGivesFalseAndNullWithoutThrowing()
        {
            string wrongSettingsPath = scratchFolder + "WrongDatabaseSettings.txt";
            // Appending "-wrong" changes the end of every connection string, so the library cannot
            // connect.
            File.WriteAllLines(wrongSettingsPath, File.ReadAllLines(shippedSettingsPath).Select(line => line + "-wrong"));
            csGlobalDataAccess.databaseSettingsFilePath = wrongSettingsPath;
            csGlobalDataAccess.LoadDatabaseSettings();

            csQuery q = new csQuery();
            // Even on a working database, WHERE 1 = 0 would delete nothing.
            Assert.False(q.GenericNonQuery_Bool("DELETE FROM tblCalendarDays WHERE 1 = 0", DataAccess.Database.Iqfeed));
            // GenericQuery reports the failed query as null rather than throwing.
            Assert.Null(q.GenericQuery("SELECT RateDate FROM tblCalendarDays"));
        }
    }
}
