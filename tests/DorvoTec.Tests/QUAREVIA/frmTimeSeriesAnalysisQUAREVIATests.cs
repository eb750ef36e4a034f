using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QuareviaGateway;
using TradingRelated;
using Xunit;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.QUAREVIA
{
    // Connect through QUAREVIA on the main window, behind the licence check: the tests set the
    // go-ahead the check would give and start at HFFPipeServerStart, with the shipped platform
    // QUAREVIA, the instruments of the instruments window and the QUAREVIA gateway stand-in
    // (stubs/QuareviaGateway) started by the test on 127.0.0.1 and a free port, written into line 4
    // of QUAREVIA_HFF_Credentials.txt.
    [Collection("csUtilities folders")]
    public class frmTimeSeriesAnalysisQUAREVIATests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private string settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DorvoTec");
        private string inputFile = Path.GetTempFileName();
        private StringWriter gatewayLog = new StringWriter();
        private csQuareviaGateway gateway;
        private int closedMessageBoxes;

        public frmTimeSeriesAnalysisQUAREVIATests()
        {
            CopyFolder(ShippedSettingsFolder, settingsFolder);
            // The instruments window's files: ES and NQ of March 2027 (QUAREVIA EPH27 and ENQH27),
            // both with the shipped ES settings.
            string instrumentsFolder = Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "ElectronicTrading", "QUAREVIA");
            File.WriteAllLines(Path.Combine(instrumentsFolder, "Subscriptions.txt"), new[] { "ES,EP,0.25,TRUE,2027-03-01,2", "NQ,ENQ,0.25,TRUE,2027-03-01,2" });
            string settings = File.ReadAllLines(Path.Combine(instrumentsFolder, "Settings.txt")).First(line => line.StartsWith("ES,"));
            File.WriteAllLines(Path.Combine(instrumentsFolder, "Settings.txt"), new[] { settings, "NQ" + settings.Substring(2) });
        }

        public void Dispose()
        {
            if (gateway != null)
            {
                gateway.Stop();
            }
            File.Delete(inputFile);
            Directory.Delete(settingsFolder, true);
        }

        // Two contracts and their quotes: best bid, best ask and a trade, then a bid and an ask
        // level and a removed bid level.
        private static string[] Day(string es, string nq)
        {
            List<string> lines = new List<string>() { "SYMBOL " + es + " 1 0.25", "SYMBOL " + nq + " 2 0.25" };
            foreach (string symbol in new[] { es, nq })
            {
                lines.AddRange(new[] { "BESTBID 399 5", "BESTASK 400 6", "TRADE 400 2", "BID 399 5", "ASK 400 6", "BID 398 0" }.Select(quote => "QUOTE " + symbol + " " + quote));
            }
            return lines.ToArray();
        }

        private static string[] Quotes(string[] input, string symbol, params string[] types)
        {
            return input.Where(line => line.StartsWith("QUOTE " + symbol + " ") && types.Contains(line.Split(' ')[2])).ToArray();
        }

        // Starts the gateway for the shipped user and password on a free port and points the
        // shipped credentials at it.
        private void StartGateway(params string[] input)
        {
            File.WriteAllLines(inputFile, input);
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            gateway = new csQuareviaGateway(port, "trader", "password", inputFile, gatewayLog);
            gateway.Start();
            string credentials = Path.Combine(settingsFolder, "QUAREVIA", "QUAREVIA_HFF_Credentials.txt");
            List<string> lines = File.ReadAllLines(credentials).ToList();
            lines[3] = "ws://127.0.0.1:" + port + "/";
            File.WriteAllLines(credentials, lines);
        }

        private bool GatewayLogged(string text)
        {
            lock (gatewayLog)
            {
                return gatewayLog.ToString().Contains(text);
            }
        }

        private static object Get(frmTimeSeriesAnalysis window, string field)
        {
            return typeof(frmTimeSeriesAnalysis).GetField(field, Private).GetValue(window);
        }

        private static void Set(frmTimeSeriesAnalysis window, string field, object value)
        {
            typeof(frmTimeSeriesAnalysis).GetField(field, Private).SetValue(window, value);
        }

        private static object Call(frmTimeSeriesAnalysis window, string method, params object[] arguments)
        {
            return typeof(frmTimeSeriesAnalysis).GetMethods(Private).Single(m => m.Name == method && m.GetParameters().Length == arguments.Length).Invoke(window, arguments);
        }

        // Pumps the window's messages, closing the message boxes that open (on any thread), until
        // the condition holds, for at most 15 seconds.
        private bool PumpUntil(Func<bool> condition)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!condition() && waited.ElapsedMilliseconds < 15000)
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                {
                    box.Close();
                    closedMessageBoxes++;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return condition();
        }

        private static string Status(frmTimeSeriesAnalysis window)
        {
            return Find<TextBox>(window, "textBoxHFFConnectionStatus").Text;
        }

        private static bool Logged(frmTimeSeriesAnalysis window, string line)
        {
            return ((ListBox)Get(window, "listBoxLogs")).Items.Cast<string>().Contains(line);
        }

        // Recording keeps up with the feed: the raw buffers hold the records of every quote of the
        // input, level 1 one record of 22 bytes and the symbol, level 2 two of 23 bytes and the
        // symbol (see RecordQUAREVIABatch).
        private static bool AllRecorded(frmTimeSeriesAnalysis window, string[] input)
        {
            Func<bool, int> size = level1 => input.Where(l => l.StartsWith("QUOTE ") && (l.Contains(" BEST") || l.Contains(" TRADE ")) == level1)
                .Sum(l => (level1 ? 22 : 46) + (level1 ? 1 : 2) * l.Split(' ')[1].Length);
            return ((List<byte>)Get(window, "iqFeedLevel1BytesRead")).Count == size(true) && ((List<byte>)Get(window, "iqFeedLevel2BytesRead")).Count == size(false);
        }

        // Creates the main window, opens the instruments window from its menu item, has the
        // licence check hold, runs beforeStart, starts the connection and hands the window and
        // the dialogs of the start to the check; then closes every window.
        private void WithQUAREVIAConnected(Action<frmTimeSeriesAnalysis> beforeStart, Action<frmTimeSeriesAnalysis, List<string>> check)
        {
            RunOnSta(() =>
            {
                frmTimeSeriesAnalysis window = null;
                CloseDialogsDuring(null, () => window = new frmTimeSeriesAnalysis());
                try
                {
                    Call(window, "toolStripMenuItemInstrumentsAndSettings_Click", null, EventArgs.Empty);
                    Set(window, "hffGoAhead", true);
                    beforeStart(window);
                    check(window, CloseDialogsDuring(window, () => window.HFFPipeServerStart()));
                }
                finally
                {
                    if (!window.IsDisposed)
                    {
                        window.Close();
                    }
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.Dispose();
                    }
                }
            });
        }

        [Fact]
        public void ConnectsWithTwoInstrumentsBuildsTheWindowsAndShowsTheQuotes()
        {
            string[] input = Day("EPH27", "ENQH27");
            StartGateway(input);
            WithQUAREVIAConnected(window => { }, (window, dialogs) =>
            {
                // The timer hands the quotes on: the order-book window shows the first
                // instrument's levels (the gateway's integer prices times the price scale 0.25,
                // the removed level gone), and its first time frame's Volume the traded size.
                frmMarketDepth depth = (frmMarketDepth)Get(window, "iqFeedFormMarketDepth");
                Assert.True(PumpUntil(() => Status(window).EndsWith(": Connected.") && DepthRows(depth).SequenceEqual(new[] { "100 /6", "99.75 5/" }) && FirstTimeFrameVolume(window, 0) == 2),
                            string.Join(" | ", DepthRows(depth)) + " | " + FirstTimeFrameVolume(window, 0));
                Assert.Empty(dialogs);
                Assert.True(Logged(window, "Connected to QUAREVIA..."));
                Assert.Equal(new[] { "", "EPH27", "ENQH27" }, (List<string>)Get(window, "quareviaTickerFromID"));

                // Per time frame, a set of windows for each instrument: 4 for the first, 2 for the
                // others; and the order-book window of the first instrument.
                List<List<Form[]>> forms = (List<List<Form[]>>)Get(window, "iqFeedCurrentTimeFrameForm");
                Assert.Equal(new[] { "4,4", "2,2", "2,2" }, forms.Select(timeFrame => string.Join(",", timeFrame.Select(set => set.Length))));
                Assert.True(depth.Visible);
                Assert.Equal("ESH7 Depth", depth.Text);

                // Closing the main window logs the client off.
                window.Close();
                Assert.True(PumpUntil(() => GatewayLogged("Logoff")));
            });
        }

        [Fact]
        public void GatewayAskingForTheOneTimePasswordClosesTheWindowsAndTheNextConnectSendsIt()
        {
            StartGateway(new[] { "ONETIMEPASSWORD 246810" }.Concat(Day("EPH27", "ENQH27")).ToArray());
            WithQUAREVIAConnected(window => { }, (window, dialogs) =>
            {
                TextBox oneTimePassword = Find<TextBox>(window, "textBoxQUAREVIAOneTimePassword");
                Assert.True(PumpUntil(() => oneTimePassword.Visible && Find<Label>(window, "label24").Visible && closedMessageBoxes == 1));
                Assert.Equal("Initilization failed", Status(window));
                Assert.True(Logged(window, "NO_ONETIME_PASSWORD: one-time password required for trader"));
                // The chart and order-book windows are closed (they only hide).
                List<List<Form[]>> forms = (List<List<Form[]>>)Get(window, "iqFeedCurrentTimeFrameForm");
                Assert.All(forms.SelectMany(timeFrame => timeFrame.SelectMany(set => set)), form => Assert.False(form.Visible));
                Assert.False(((Form)Get(window, "iqFeedFormMarketDepth")).Visible);

                // The password typed in is kept once confirmed, and the next Connect logs on with it.
                oneTimePassword.Text = "246810";
                CloseDialogsDuring(window, () => Call(window, "textBoxQUAREVIAOneTimePassword_Leave", oneTimePassword, EventArgs.Empty), "Yes");
                CloseDialogsDuring(window, () => window.HFFPipeServerStart());
                Assert.True(PumpUntil(() => Status(window).EndsWith(": Connected.")));
            });
        }

        [Fact]
        public void SubscribedInstrumentWithoutASettingsRowStopsTheSetupSoConnectCanBeTriedAgain()
        {
            // CL is subscribed but Settings.txt has no row for it. The gateway runs, so only the
            // setup's stop keeps Connect from going ahead.
            File.AppendAllLines(Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "ElectronicTrading", "QUAREVIA", "Subscriptions.txt"), new[] { "CL,CL,0.01,TRUE,2027-03-01,2" });
            StartGateway(Day("EPH27", "ENQH27"));
            // The Connect button sets the attempt flag before it starts the connection.
            WithQUAREVIAConnected(window => Set(window, "hffConnectionToPlatformDataAttempted", true), (window, dialogs) =>
            {
                // The box that names the missing settings has no title.
                Assert.Contains(string.Empty, dialogs);
                Assert.Null(Get(window, "iqFeedCurrentTimeFrameForm"));
                Assert.False(window.HFFConnectionToPlatformDataAttempted);
                Assert.Equal("Not Launched", Status(window));

                // A CL row whose fields fail to parse (here left empty) stops the next try the same way.
                Find<DataGridView>((Form)Get(window, "hffFrmInstruments"), "dataGridViewSettings").Rows.Add("CL", "15");
                Set(window, "hffConnectionToPlatformDataAttempted", true);
                Assert.Contains("ERROR!", CloseDialogsDuring(window, () => window.HFFPipeServerStart()));
                Assert.Null(Get(window, "iqFeedCurrentTimeFrameForm"));
                Assert.False(window.HFFConnectionToPlatformDataAttempted);
            });
        }

        [Fact]
        public void GatewayLoggingTheSessionOffShowsDisconnected()
        {
            StartGateway(Day("EPH27", "ENQH27").Concat(new[] { "LOGGEDOFF FORCED session ended by the gateway" }).ToArray());
            WithQUAREVIAConnected(window => { }, (window, dialogs) =>
            {
                Assert.True(PumpUntil(() => Status(window).EndsWith(": Disconnected-waiting for automatic reconnection.")));
                Assert.True(Logged(window, "Disconnected from QUAREVIA..."));
            });
        }

        [Fact]
        public void RecordsTheQuotesAndTurnsTheDayIntoInstrumentFiles()
        {
            // Record mode subscribes the most liquid contracts of Subscriptions.txt (two-digit year).
            Func<string, string> contract = root =>
            {
                DateTime expiry = csExchangeRules.MostLiquidExpiryMonth(root == "EP" ? "ES" : "NQ", DateTime.Today);
                return root + csExchangeRules.MonthToMonthCode(expiry.Month) + expiry.Year.ToString().Substring(2, 2);
            };
            string es = contract("EP"), nq = contract("ENQ");
            string[] input = Day(es, nq);
            StartGateway(input);
            DateTime started = DateTime.Now;
            WithQUAREVIAConnected(window => Set(window, "iqFeedRecordData", true), (window, dialogs) =>
            {
                Assert.True(PumpUntil(() => Status(window).EndsWith(": Connected.") && AllRecorded(window, input)));

                // Each instrument has its own settings once: three time frames each.
                Assert.Empty(dialogs);
                int instruments = ((List<string>)Get(window, "iqFeedInstrumentsSubscribed")).Count;
                Assert.Equal(3 * instruments, ((List<int>)Get(window, "iqFeedShowNTimeFramePoints")).Count);

                // Closing the main window writes the raw buffers.
                window.Close();
                string day = csUtilities.GetDateDirectoryExtension(DateTime.Now);
                Assert.True(File.Exists(csUtilities.quareviaRawBinaryLevel1FolderPath + day + "File0.bin"));
                Assert.True(File.Exists(csUtilities.quareviaRawBinaryLevel2FolderPath + day + "File0.bin"));

                Call(window, "EndOfDayProcessDownloadedQUAREVIALevel1Data");
                Call(window, "EndOfDayProcessDownloadedQUAREVIALevel2Data");

                // The instrument files go to the backup place. Level 1: 21-byte records of
                // ticks, kind (0 ask, 1 bid, 2 trade), price and size. Level 2: per quote a
                // 22-byte price record (1, side, price, 0) and a size record (0, side, size, 0).
                Func<string, string> backup = folder => csUtilities.backupDriveLetter + (folder + day).Substring(1);
                Assert.False(Directory.Exists(csUtilities.quareviaRawBinaryLevel1FolderPath + day));
                // Files are named by exchange ticker: the shipped map turns QUAREVIA's EP into ES, with a one-digit year.
                Assert.Equal("ES" + es[2] + es[4], csExchangeRules.GetExchangeTickerFromQUAREVIASymbol(es));
                foreach (string symbol in new[] { es, nq })
                {
                    string file = csExchangeRules.GetExchangeTickerFromQUAREVIASymbol(symbol) + ".bin";
                    List<byte[]> level1 = Records(File.ReadAllBytes(backup(csUtilities.quareviaLevel1BinaryFolderPath) + file), 21);
                    Assert.All(level1, r => Assert.InRange(new DateTime(BitConverter.ToInt64(r, 0)), started, DateTime.Now));
                    Dictionary<string, int> kinds = new Dictionary<string, int>() { { "BESTASK", 0 }, { "BESTBID", 1 }, { "TRADE", 2 } };
                    Assert.Equal(Quotes(input, symbol, "BESTBID", "BESTASK", "TRADE").Select(l => l.Split(' ')).Select(q => kinds[q[2]] + "/" + q[3] + "/" + q[4]),
                                 level1.Select(r => r[8] + "/" + BitConverter.ToDouble(r, 9) + "/" + BitConverter.ToInt32(r, 17)));

                    List<byte[]> level2 = Records(File.ReadAllBytes(backup(csUtilities.quareviaLevel2BinaryFolderPath) + file), 22);
                    Assert.Equal(Quotes(input, symbol, "BID", "ASK").Select(l => l.Split(' ')).SelectMany(q => new[] { "1/" + (q[2] == "BID" ? 1 : 0) + "/" + q[3], "0/" + (q[2] == "BID" ? 1 : 0) + "/" + q[4] }),
                                 level2.Select(r => r[8] + "/" + r[9] + "/" + BitConverter.ToDouble(r, 10)));
                }
            });
        }

        private static List<byte[]> Records(byte[] file, int recordLength)
        {
            List<byte[]> records = new List<byte[]>();
            for (int i = 0; i < file.Length; i += recordLength)
            {
                records.Add(file.Skip(i).Take(recordLength).ToArray());
            }
            return records;
        }
    }
}
