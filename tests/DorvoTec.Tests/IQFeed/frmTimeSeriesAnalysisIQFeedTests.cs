using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TradingRelated;
using Xunit;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.IQFeed
{
    // Connect through IQFeed on the main window, behind the licence check: the tests set the
    // go-ahead the check would give and start at HFFPipeServerStart, with IQFeed in
    // PlatformToConnectTo.txt, the instruments of the instruments window and the IQFeed stand-in
    // (stubs/IQFeed) started by LaunchIQFeed from the shipped settings, on 127.0.0.1 and the feed's
    // own ports. The stand-in serves the shipped IQFeed\IQFeedQuotes.txt.
    [Collection("csUtilities folders")]
    public class frmTimeSeriesAnalysisIQFeedTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private string settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DorvoTec");
        private List<string> quoteLines;

        public frmTimeSeriesAnalysisIQFeedTests()
        {
            CopyFolder(ShippedSettingsFolder, settingsFolder);
            File.WriteAllLines(Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "General", "PlatformToConnectTo.txt"), new[] { "IQFeed", "11099" });
            // The shipped client path is taken from the program's folder; the tests run from theirs.
            string clientFile = Path.Combine(settingsFolder, "IQFeed", "IQFeed_Client.txt");
            List<string> client = File.ReadAllLines(clientFile).ToList();
            client[0] = typeof(global::IQFeed.csIQFeedStandIn).Assembly.Location;
            File.WriteAllLines(clientFile, client);
            quoteLines = File.ReadAllLines(Path.Combine(settingsFolder, "IQFeed", "IQFeedQuotes.txt")).ToList();
            // The instruments window's files: ES and NQ of March 2027 (IQFeed @ESH27 and @NQH27),
            // both with the shipped ES settings.
            string instrumentsFolder = Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "ElectronicTrading", "QUAREVIA");
            File.WriteAllLines(Path.Combine(instrumentsFolder, "Subscriptions.txt"), new[] { "ES,@ES,0.25,TRUE,2027-03-01,2", "NQ,@NQ,0.25,TRUE,2027-03-01,2" });
            string settings = File.ReadAllLines(Path.Combine(instrumentsFolder, "Settings.txt")).First(line => line.StartsWith("ES,"));
            File.WriteAllLines(Path.Combine(instrumentsFolder, "Settings.txt"), new[] { settings, "NQ" + settings.Substring(2) });
        }

        public void Dispose()
        {
            Directory.Delete(settingsFolder, true);
        }

        private static object Get(frmTimeSeriesAnalysis window, string field)
        {
            return typeof(frmTimeSeriesAnalysis).GetField(field, Private).GetValue(window);
        }

        private static void Set(frmTimeSeriesAnalysis window, string field, object value)
        {
            typeof(frmTimeSeriesAnalysis).GetField(field, Private).SetValue(window, value);
        }

        // Also for the overloaded methods, by the number of arguments.
        private static object Call(frmTimeSeriesAnalysis window, string method, params object[] arguments)
        {
            return typeof(frmTimeSeriesAnalysis).GetMethods(Private).Single(m => m.Name == method && m.GetParameters().Length == arguments.Length).Invoke(window, arguments);
        }

        // Pumps the window's messages until the condition holds, for at most 15 seconds.
        private static bool PumpUntil(Func<bool> condition)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!condition() && waited.ElapsedMilliseconds < 15000)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        // The feed's text as recorded so far, arrival stamps included.
        private static string Recorded(frmTimeSeriesAnalysis window, string bytesField)
        {
            return Encoding.ASCII.GetString(((List<byte>)Get(window, bytesField)).ToArray());
        }

        private List<string> Level1Rows(string symbol)
        {
            return quoteLines.Where(l => l.StartsWith("Q," + symbol + ",")).ToList();
        }

        private List<string> Level2Rows(string symbol)
        {
            return quoteLines.Where(l => l.StartsWith("2," + symbol + ",")).ToList();
        }

        private static bool FeedIsGone()
        {
            try
            {
                new TcpClient("127.0.0.1", global::IQFeed.csIQFeedStandIn.ADMIN_PORT).Close();
                return false;
            }
            catch (SocketException)
            {
                return true;
            }
        }

        // Creates the main window, opens the instruments window from its menu item, has
        // the licence check hold, runs the action (which may set fields before the start), starts
        // the connection and hands the connected window to the check; the feed is shut down after.
        // The recorded data lives under the settings folder, which Dispose removes.
        private void WithIQFeedConnected(Action<frmTimeSeriesAnalysis> beforeStart, Action<frmTimeSeriesAnalysis> check)
        {
            WithMainWindow(window =>
            {
                try
                {
                    Call(window, "toolStripMenuItemInstrumentsAndSettings_Click", null, EventArgs.Empty);
                    Set(window, "hffGoAhead", true);
                    beforeStart(window);
                    CloseDialogsDuring(window, () => window.HFFPipeServerStart());
                    check(window);
                }
                finally
                {
                    try
                    {
                        Call(window, "OrderlyIQFeedShutdown");
                    }
                    catch
                    {
                    }
                    PumpUntil(FeedIsGone);
                }
            });
        }

        [Fact]
        public void ConnectsWithTwoInstrumentsAndShowsTheirQuotes()
        {
            WithIQFeedConnected(window => { }, window =>
            {
                // Handshake done (the status line says connected only after registering and
                // connecting), and the timer has handed the quotes on: the order-book window shows
                // the first instrument's two depth rows, and its first time frame's Volume the
                // sizes of its trades (message contents C).
                frmMarketDepth depth = (frmMarketDepth)Get(window, "iqFeedFormMarketDepth");
                Assert.True(PumpUntil(() => Find<TextBox>(window, "textBoxIQFeedStatus").Text == "Launched, Connected"
                    && DepthRows(depth).SequenceEqual(new[] { "6001.5 /60", "6001.25 /37", "6001 41/", "6000.75 55/" })
                    && FirstTimeFrameVolume(window, 0) == Level1Rows("@ESH27").Select(l => l.Split(',')).Where(r => r[14].Contains("C")).Sum(r => int.Parse(r[4]))),
                    string.Join(" | ", DepthRows(depth)) + " | " + FirstTimeFrameVolume(window, 0));

                Assert.Equal("Connected", Find<TextBox>(window, "textBoxHFFConnectionStatus").Text);
                Assert.True((bool)Get(window, "iqFeedLevel1Connected") && (bool)Get(window, "iqFeedLevel2Connected"));
                Assert.True(depth.Visible);
                Assert.Equal("ESH7 Depth", depth.Text);
            });
        }

        [Fact]
        public void RecordsTheFeedWithTimeStampsAndTurnsTheDayIntoInstrumentFiles()
        {
            DateTime started = DateTime.Now;
            WithIQFeedConnected(window => Set(window, "iqFeedRecordData", true), window =>
            {
                string[] received = Level1Rows("@ESH27").Concat(Level1Rows("@NQH27")).Concat(Level2Rows("@ESH27")).Concat(Level2Rows("@NQH27")).ToArray();
                Assert.True(PumpUntil(() => received.All(l => (Recorded(window, "iqFeedLevel1BytesRead") + Recorded(window, "iqFeedLevel2BytesRead")).Contains(l + "\r\n"))));

                // The buffered chunks are written at shutdown, each behind its 11-byte stamp: "2~",
                // the ticks of its arrival, ";".
                Call(window, "OrderlyIQFeedShutdown");
                string day = csUtilities.GetDateDirectoryExtension(DateTime.Now);
                string rawLevel1 = csUtilities.iqFeedRawBinaryLevel1FolderPath + day;
                foreach (string file in new[] { rawLevel1 + "File0.bin", csUtilities.iqFeedRawBinaryLevel2FolderPath + day + "File0.bin" })
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    Assert.Equal("2~", Encoding.ASCII.GetString(bytes, 0, 2));
                    Assert.Equal((byte)';', bytes[10]);
                    Assert.InRange(new DateTime(BitConverter.ToInt64(bytes, 2)), started, DateTime.Now);
                }
                string rawText = Encoding.ASCII.GetString(File.ReadAllBytes(rawLevel1 + "File0.bin"));
                Assert.All(Level1Rows("@ESH27").Concat(Level1Rows("@NQH27")), row => Assert.Contains(row + "\r\n", rawText));

                Call(window, "EndOfDayProcessDownloadedIQFeedLevel1Data");
                Call(window, "EndOfDayProcessDownloadedIQFeedLevel2Data");

                // The day's instrument files go to the backup place; time and sales stay too.
                Func<string, string> backup = folder => csUtilities.backupDriveLetter + (folder + day).Substring(1);
                Assert.False(Directory.Exists(rawLevel1));
                foreach (KeyValuePair<string, string> instrument in new Dictionary<string, string>() { { "@ESH27", "ESH7" }, { "@NQH27", "NQH7" } })
                {
                    string symbol = instrument.Key, ticker = instrument.Value;
                    List<string[]> rows = Level1Rows(symbol).Select(l => l.Split(',')).ToList();

                    // Level 1: 47-byte records 'E', side, price, fields 3 and 4, fields 5 to 8,
                    // aggressor, tick id (fields as the 5.0 selection numbers them).
                    List<byte[]> level1 = Records(File.ReadAllBytes(backup(csUtilities.iqFeedLevel1BinaryFolderPath) + ticker + ".bin"), 47);
                    Assert.Equal(rows.Count, level1.Count);
                    for (int i = 0; i < rows.Count; i++)
                    {
                        string[] row = rows[i];
                        byte side = (byte)(row[14].Contains("C") ? 't' : row[14].Contains("a") ? 'a' : 'b');
                        Assert.Equal(side, level1[i][1]);
                        Assert.Equal(double.Parse(row[2]), BitConverter.ToDouble(level1[i], 2));
                        Assert.Equal(new[] { int.Parse(row[3]), int.Parse(row[4]) }, new[] { BitConverter.ToInt32(level1[i], 10), BitConverter.ToInt32(level1[i], 14) });
                        Assert.Equal(new[] { double.Parse(row[5]), double.Parse(row[6]) }, new[] { BitConverter.ToDouble(level1[i], 18), BitConverter.ToDouble(level1[i], 26) });
                        Assert.Equal(new[] { int.Parse(row[7]), int.Parse(row[8]), int.Parse(row[11]) }, new[] { BitConverter.ToInt32(level1[i], 34), BitConverter.ToInt32(level1[i], 38), BitConverter.ToInt32(level1[i], 43) });
                    }

                    // Time and sales: the trades only, 18-byte records 'E', price, size, side, tick id.
                    List<string[]> trades = rows.Where(r => r[14].Contains("C")).ToList();
                    List<byte[]> timeAndSales = Records(File.ReadAllBytes(csUtilities.iqFeedTimeAndSalesBinaryFolderPath + day + ticker + ".bin"), 18);
                    Assert.Equal(trades.Select(r => double.Parse(r[2]) + "/" + r[4] + "/" + r[11]),
                                 timeAndSales.Select(r => BitConverter.ToDouble(r, 1) + "/" + BitConverter.ToInt32(r, 9) + "/" + BitConverter.ToInt32(r, 14)));

                    // Level 2: 26-byte records 'E', level from the MMID, bid, ask, bid size, ask size.
                    List<byte[]> level2 = Records(File.ReadAllBytes(backup(csUtilities.iqFeedLevel2BinaryFolderPath) + ticker + ".bin"), 26);
                    Assert.Equal(Level2Rows(symbol).Select(l => l.Split(',')).Select(r => int.Parse(r[2].Substring(2)) + "/" + double.Parse(r[3]) + "/" + double.Parse(r[4]) + "/" + r[5] + "/" + r[6]),
                                 level2.Select(r => r[1] + "/" + BitConverter.ToDouble(r, 2) + "/" + BitConverter.ToDouble(r, 10) + "/" + BitConverter.ToInt32(r, 18) + "/" + BitConverter.ToInt32(r, 22)));
                }
            });
        }

        // The records of an instrument file: each group starts with 'T' and 8 time bytes, each
        // record with 'E'.
        private static List<byte[]> Records(byte[] file, int recordLength)
        {
            List<byte[]> records = new List<byte[]>();
            for (int i = 0; i < file.Length; )
            {
                if (file[i] == (byte)'T')
                {
                    i += 9;
                }
                else
                {
                    Assert.Equal((byte)'E', file[i]);
                    records.Add(file.Skip(i).Take(recordLength).ToArray());
                    i += recordLength;
                }
            }
            return records;
        }

        [Fact]
        public void FeedDroppingLevel2IsLoggedAndShutdownClosesTheRestAndWritesTheBuffer()
        {
            File.AppendAllLines(Path.Combine(settingsFolder, "IQFeed", "IQFeedQuotes.txt"), new[] { "DROP LEVEL2" });
            WithIQFeedConnected(window => Set(window, "iqFeedRecordData", true), window =>
            {
                List<string> errors = (List<string>)Get(window, "iqFeedErrorMessages");
                Func<bool> resetLogged = () => { lock (Get(window, "iqFeedLockObject")) { return errors.Any(e => e != null && e.Contains("reset")); } };
                Assert.True(PumpUntil(() => resetLogged() && Level1Rows("@NQH27").All(l => Recorded(window, "iqFeedLevel1BytesRead").Contains(l))));

                Call(window, "OrderlyIQFeedShutdown");

                Assert.True(PumpUntil(FeedIsGone));
                Assert.Equal("Stopped", Find<TextBox>(window, "textBoxIQFeedStatus").Text);
                string day = csUtilities.GetDateDirectoryExtension(DateTime.Now);
                string level1 = Encoding.ASCII.GetString(File.ReadAllBytes(csUtilities.iqFeedRawBinaryLevel1FolderPath + day + "File0.bin"));
                Assert.All(Level1Rows("@ESH27").Concat(Level1Rows("@NQH27")), row => Assert.Contains(row + "\r\n", level1));
                Assert.Contains(File.ReadAllLines((string)Get(window, "iqFeedLogFileName")), line => line.Contains("reset"));
            });
        }

        [Fact]
        public void WatchListsOfADateFollowTheShippedWatchFiles()
        {
            WithMainWindow(window =>
            {
                // Mid-December the front month is December, less than 14 days away from its
                // start, so the back count (2) runs into next year's March.
                Call(window, "GetIQFeedSymbolsToWatch", new DateTime(2026, 12, 13));
                Assert.Equal(new[] { "@ESZ26", "@ESH27", "@NQZ26", "@NQH27" }, (List<string>)Get(window, "iqFeedLevel1SymbolsToWatch"));
                Assert.Equal(new[] { "ESZ6", "ESH7", "NQZ6", "NQH7" }, (List<string>)Get(window, "iqFeedLevel1ExchangeTickersToWatch"));
                Assert.Equal(new[] { "@ESZ26", "@ESH27", "@NQZ26", "@NQH27" }, (List<string>)Get(window, "iqFeedLevel2SymbolsToWatch"));

                // In January the front month is March, further away: the front count (1).
                Call(window, "GetIQFeedSymbolsToWatch", new DateTime(2027, 1, 20));
                Assert.Equal(new[] { "@ESH27", "@NQH27" }, (List<string>)Get(window, "iqFeedLevel1SymbolsToWatch"));
            });
        }
    }
}
