using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DTCProtocol;
using SierraChartDTC;
using ZedGraph;
using Xunit;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.SierraChart
{
    // Connect through Sierra Chart on the main window, behind the licence check: the tests set the
    // go-ahead the check would give and start at HFFPipeServerStart, with SierraChart and a free
    // port in PlatformToConnectTo.txt, the instruments of the instruments window and the DTC relay
    // stand-in (stubs/SierraChartDTC) on 127.0.0.1 at that port.
    [Collection("csUtilities folders")]
    public class frmTimeSeriesAnalysisSierraChartTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private string settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DorvoTec");
        private string inputFile = Path.GetTempFileName();
        private StringWriter serverLog = new StringWriter();
        private csSierraChartDTCServer server;
        private int port;

        public frmTimeSeriesAnalysisSierraChartTests()
        {
            CopyFolder(ShippedSettingsFolder, settingsFolder);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            File.WriteAllLines(Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "General", "PlatformToConnectTo.txt"), new[] { "SierraChart", port.ToString() });
            // The instruments window's files: ES and NQ, whose Sierra Chart symbols are their
            // platform roots, both with the shipped ES settings.
            string instrumentsFolder = Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "ElectronicTrading", "QUAREVIA");
            File.WriteAllLines(Path.Combine(instrumentsFolder, "Subscriptions.txt"), new[] { "ES,ESH27,0.25,TRUE,2027-03-01,2", "NQ,NQH27,0.25,TRUE,2027-03-01,2" });
            string settings = File.ReadAllLines(Path.Combine(instrumentsFolder, "Settings.txt")).First(line => line.StartsWith("ES,"));
            File.WriteAllLines(Path.Combine(instrumentsFolder, "Settings.txt"), new[] { settings, "NQ" + settings.Substring(2) });
        }

        public void Dispose()
        {
            if (server != null)
            {
                server.Stop();
            }
            File.Delete(inputFile);
            Directory.Delete(settingsFolder, true);
        }

        private static object Get(frmTimeSeriesAnalysis window, string field)
        {
            return typeof(frmTimeSeriesAnalysis).GetField(field, Private).GetValue(window);
        }

        // Pumps the window's messages (the client's handlers Invoke onto it) until the condition
        // holds, for at most 15 seconds.
        private static bool PumpUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        private static string Status(frmTimeSeriesAnalysis window)
        {
            return Find<TextBox>(window, "textBoxHFFConnectionStatus").Text;
        }

        private static List<string> Logs(frmTimeSeriesAnalysis window)
        {
            return ((ListBox)Get(window, "listBoxLogs")).Items.Cast<string>().ToList();
        }

        // Starts the stand-in with the given input (unless null), makes the main window, opens the
        // instruments window from its menu, has the licence check hold, starts the connection
        // and hands the window to the check.
        private void WithSierraChartStarted(string[] serverInput, Action<frmTimeSeriesAnalysis> check)
        {
            if (serverInput != null)
            {
                File.WriteAllLines(inputFile, serverInput);
                server = new csSierraChartDTCServer(port, inputFile, serverLog);
                server.Start();
            }
            WithMainWindow(window =>
            {
                MenuStrip menu = window.Controls.OfType<MenuStrip>().Single();
                menu.Items.Find("toolStripMenuItemInstrumentsAndSettings", true).Single().PerformClick();
                typeof(frmTimeSeriesAnalysis).GetField("hffGoAhead", Private).SetValue(window, true);
                CloseDialogsDuring(window, () => window.HFFPipeServerStart());
                check(window);
            });
        }

        [Fact]
        public void ConnectsWithTwoInstrumentsAndShowsTheirLevel1AndLevel2Batches()
        {
            WithSierraChartStarted(new[] { "SYMBOL 1 ESH27 CME", "SYMBOL 2 NQH27 CME",
                                           "BIDASK 1 5000.25 10 5000.5 12", "TRADE 2 18000.75 3 ASK",
                                           "DEPTH 1 BID 5000 30", "DEPTH 1 ASK 5000.25 12", "DEPTH 1 BID 4999.75 7", "DEPTH 1 BID 4999.75 0", "DEPTH 2 ASK 18001 4" }, window =>
            {
                // The timer hands the batches on: the order-book window shows the first
                // instrument's levels (the deleted one gone), and the second instrument's first
                // time frame Volume its trade.
                frmMarketDepth depth = (frmMarketDepth)Get(window, "iqFeedFormMarketDepth");
                Assert.True(PumpUntil(() => Status(window).EndsWith(": Connected.") && DepthRows(depth).SequenceEqual(new[] { "5000.25 /12", "5000 30/" }) && FirstTimeFrameVolume(window, 1) == 3),
                            Status(window) + " | " + string.Join(" | ", DepthRows(depth)) + " | " + FirstTimeFrameVolume(window, 1) + " | " + serverLog);

                Assert.True((bool)Get(window, "sierraConnected"));
                Assert.Contains("Connected to SierraChart...", Logs(window));
                lock (Get(window, "sierraTickerFromIDLock"))
                {
                    Assert.Equal(new[] { "", "ESH27", "NQH27" }, (List<string>)Get(window, "sierraTickerFromID"));
                }
                Assert.Equal(new[] { "ESH27", "NQH27" }, (List<string>)Get(window, "iqFeedInstrumentsSubscribed"));
            });
        }

        // The Y values of the first instrument's curve of the first time frame.
        private static string Points(frmTimeSeriesAnalysis window, string curves)
        {
            CurveItem curve = ((List<List<CurveItem>>)Get(window, curves))[0][0];
            return string.Join(" ", Enumerable.Range(0, curve.NPts).Select(i => curve.Points[i].Y));
        }

        [Fact]
        public void TradesPastTheFrameEndStartNewFramesAndPointsOlderThanTheHoursToStoreAreDropped()
        {
            WithSierraChartStarted(new[] { "SYMBOL 1 ESH27 CME", "SYMBOL 2 NQH27 CME", "TRADE 1 5000 2 ASK" }, window =>
            {
                Assert.True(PumpUntil(() => FirstTimeFrameVolume(window, 0) == 2));
                string volume = Points(window, "iqFeedCurrentTimeFrameVolumePlot"), cumulative = Points(window, "iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot");
                DateTime end = ((List<DateTime>)Get(window, "iqFeedTimeFrameEnd"))[0];
                double seconds = ((List<double>)Get(window, "iqFeedTimeFramesInSeconds"))[0];

                // A trade at the bid a frame and a half on: two new frames, each with its own
                // volume, and the cumulative delta carried on and lowered by the trade.
                Call(window, "sierraDTCClient_BulkLevel1UpdateEvent", null, new csBulkLevel1UpdateEventArgs(end.AddSeconds(1.5 * seconds), new List<csQuote>() { new csQuote(1, 4999.75, 3, true, true) }));
                Assert.True(PumpUntil(() => Points(window, "iqFeedCurrentTimeFrameVolumePlot") == volume + " 0 3"), Points(window, "iqFeedCurrentTimeFrameVolumePlot"));
                Assert.Equal(cumulative + " 2 -1", Points(window, "iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot"));
                Assert.Equal(end.AddSeconds(2 * seconds), ((List<DateTime>)Get(window, "iqFeedTimeFrameEnd"))[0]);

                // Thirteen hours on, the curve keeps the points of the last 12 hours (the ES
                // setting for the first time frame), the frame end's own included.
                Call(window, "sierraDTCClient_BulkLevel1UpdateEvent", null, new csBulkLevel1UpdateEventArgs(end.AddHours(13), new List<csQuote>() { new csQuote(1, 4999.75, 1, true, true) }));
                Assert.True(PumpUntil(() => FirstTimeFrameVolume(window, 0) == 1));
                Assert.Equal(12 * 3600 / seconds + 1, ((List<List<CurveItem>>)Get(window, "iqFeedCurrentTimeFrameVolumePlot"))[0][0].NPts);
            });
        }

        [Fact]
        public void StandInClosingTheConnectionShowsDisconnected()
        {
            WithSierraChartStarted(new[] { "SYMBOL 1 ESH27 CME", "CLOSE" }, window =>
            {
                Assert.True(PumpUntil(() => Logs(window).Contains("Disconnected from SierraChart...")), serverLog.ToString());

                Assert.Contains("Connected to SierraChart...", Logs(window));
                Assert.EndsWith(": Disconnected-waiting for automatic reconnection.", Status(window));
            });
        }

        [Fact]
        public void NothingListeningFailsIntoLogAndStatusAndTheWindowStaysUsable()
        {
            WithSierraChartStarted(null, window =>
            {
                Assert.True(PumpUntil(() => Status(window).EndsWith(": Disconnected-waiting for automatic reconnection.")));

                Assert.Contains("Disconnected from SierraChart...", Logs(window));
                Assert.False((bool)Get(window, "sierraConnected"));
                // The window still answers: the Connect button tells, in a message box without a
                // title, that reconnection is automatic (the closer also closes the chart windows).
                List<string> closed = CloseDialogsDuring(window, () => Find<Button>(window, "buttonHFFConnectToPlatformData").PerformClick());
                Assert.Single(closed, title => title == "");
            });
        }
    }
}
