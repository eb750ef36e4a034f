using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DorvoTec.Tests.DorvoTec;
using NinjaTrader;
using TradingRelated;
using Xunit;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.NinjaTrader
{
    // Connect through NinjaTrader: the main window's named pipe server HFFTestPipe with the
    // indicator stand-in (stubs/NinjaTrader) as its client. The licence stand-in never gives the
    // go-ahead, so these begin behind the licence check, at HFFPipeServerStart, which is what the
    // Connect button calls once the check holds.
    [Collection("csUtilities folders")]
    public class frmTimeSeriesAnalysisNinjaTraderTests : csShippedSettingsHome
    {
        private const int TimeoutMilliseconds = 20000;

        private string rawFolder;
        private string inputFile;

        public frmTimeSeriesAnalysisNinjaTraderTests()
        {
            File.WriteAllLines(Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "General", "PlatformToConnectTo.txt"), new[] { "NinjaTrader", "11099" });
            rawFolder = Path.Combine(settingsFolder, "RawBinary");
            inputFile = Path.Combine(settingsFolder, "NinjaTraderInput.txt");
        }

        private static object Field(frmTimeSeriesAnalysis window, string name)
        {
            return typeof(frmTimeSeriesAnalysis).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        private static void SetField(frmTimeSeriesAnalysis window, string name, object value)
        {
            typeof(frmTimeSeriesAnalysis).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, value);
        }

        private static string Text(frmTimeSeriesAnalysis window, string byteListName)
        {
            return Encoding.ASCII.GetString(((List<byte>)Field(window, byteListName)).ToArray());
        }

        // Keeps the window's message loop going (the pipe callbacks Invoke onto it) until the
        // condition holds or the time is up.
        private static bool PumpUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TimeoutMilliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return condition();
        }

        private static int LogCount(frmTimeSeriesAnalysis window, Func<string, bool> match)
        {
            return ((ListBox)Field(window, "listBoxLogs")).Items.Cast<string>().Count(match);
        }

        // The main window with NinjaTrader chosen, the licence's go-ahead given and the recording
        // flag (that nothing in the program sets) as asked.
        private static void WithNinjaTraderWindow(bool recordData, Action<frmTimeSeriesAnalysis> check)
        {
            WithMainWindow(window =>
            {
                SetField(window, "hffGoAhead", true);
                SetField(window, "iqFeedRecordData", recordData);
                try
                {
                    check(window);
                }
                finally
                {
                    // A pipe callback left waiting in Invoke on a window that is gone would hang
                    // the test run, so the waiting pipe is disposed and its callback let through.
                    NamedPipeServerStream pipe = (NamedPipeServerStream)Field(window, "hffPipeServerInstance");
                    if (pipe != null)
                    {
                        pipe.Dispose();
                        PumpUntil(() => window.IsDisposed || LogCount(window, item => item.StartsWith("failed-OnPipeClientConnection")) > 0);
                    }
                }
            });
        }

        // Instruments from the instruments window (its shipped files); the first start writes them
        // to Instruments.txt and asks for the indicator to be loaded again, the second finds them
        // there and opens the pipe. Returns the NinjaTrader ticker of the instrument.
        private string StartPipe(frmTimeSeriesAnalysis window)
        {
            frmInstruments instruments = (frmInstruments)Field(window, "hffFrmInstruments");
            string ticker = instruments.InstrumentsToSubscribeExchangeTickerRoots[0] + " " + instruments.InstrumentsToSubscribeExpirations[0].ToString("MM-yy");

            CloseDialogsDuring(window, () => window.HFFPipeServerStart());
            Assert.Equal(new[] { ticker }, File.ReadAllLines(Path.Combine(settingsFolder, "NinjaTrader", "Instruments.txt")));
            Assert.Null(Field(window, "hffPipeServerInstance"));

            CloseDialogsDuring(window, () => window.HFFPipeServerStart());
            Assert.Equal("Attempting connection...", Find<TextBox>(window, "textBoxHFFConnectionStatus").Text);
            return ticker;
        }

        // The stand-in indicator, loaded now, connects and sends the lines, then disconnects; this
        // waits until the window has taken the connection and is waiting for the next one.
        private void SendThroughIndicator(frmTimeSeriesAnalysis window, params string[] lines)
        {
            File.WriteAllLines(inputFile, lines);
            object waitingInstance = Field(window, "hffPipeServerInstance");
            int connections = LogCount(window, item => item == "Connected...");
            Task<int> indicator = Task.Run(() => new csNinjaTraderIndicator(inputFile, TextWriter.Null).Send());
            Assert.True(PumpUntil(() => indicator.IsCompleted && LogCount(window, item => item == "Connected...") == connections + 1
                && Field(window, "hffPipeServerInstance") != waitingInstance && Find<TextBox>(window, "textBoxHFFConnectionStatus").Text == "Attempting connection..."));
            Assert.Equal(lines.Length, indicator.Result);
        }

        private static string WithoutTimeStamps(string recorded)
        {
            return Regex.Replace(recorded, "2~.{8};", "", RegexOptions.Singleline);
        }

        [Fact]
        public void ConnectRoutesLevel1AndLevel2LinesIntoTheirBuffersAndShowsThem()
        {
            WithNinjaTraderWindow(true, window =>
            {
                string ticker = StartPipe(window);

                SendThroughIndicator(window, ticker + " 5000.25 12 a 1", ticker + " B 0 5000.00 35 0 2", ticker + " 5000.00 30 b 1", ticker + " A 0 5000.25 12 0 2", ticker + " 5000.25 4 C 1");

                // The timer hands the lines on: the order-book window shows the inserted levels and
                // the first time frame's Volume the trade (C, the trade entry).
                frmMarketDepth depth = (frmMarketDepth)Field(window, "iqFeedFormMarketDepth");
                Assert.True(PumpUntil(() => DepthRows(depth).SequenceEqual(new[] { "5000.25 /12", "5000 35/" }) && FirstTimeFrameVolume(window, 0) == 4),
                            string.Join(" | ", DepthRows(depth)) + " | " + FirstTimeFrameVolume(window, 0));

                string level1 = ticker + " 5000.25 12 a 1\n" + ticker + " 5000.00 30 b 1\n" + ticker + " 5000.25 4 C 1\n";
                string level2 = ticker + " B 0 5000.00 35 0 2\n" + ticker + " A 0 5000.25 12 0 2\n";
                Assert.Equal(level1, WithoutTimeStamps(Text(window, "iqFeedLevel1BytesRead")));
                Assert.StartsWith("2~", Text(window, "iqFeedLevel2BytesRead"));
                Assert.Equal(level2, WithoutTimeStamps(Text(window, "iqFeedLevel2BytesRead")));
            });
        }

        [Fact]
        public void IndicatorDisconnectingLeavesThePipeWaitingForTheNextOne()
        {
            WithNinjaTraderWindow(false, window =>
            {
                string ticker = StartPipe(window);

                SendThroughIndicator(window, ticker + " 5000.25 12 C 1");
                Assert.Equal(1, LogCount(window, item => item == "disposing of an already used (and likely disconnected) pipe server instance..."));

                SendThroughIndicator(window, ticker + " 5000.50 3 C 1");
                Assert.True(PumpUntil(() => FirstTimeFrameVolume(window, 0) == 15));
            });
        }

        [Fact]
        public void ClosingTheMainWindowWritesTheBufferedLinesToFiles()
        {
            WithNinjaTraderWindow(true, window =>
            {
                string ticker = StartPipe(window);
                // The start points the raw folders at fixed C:\ paths; here they go to the scratch home.
                csUtilities.iqFeedRawBinaryLevel1FolderPath = Path.Combine(rawFolder, "Level1") + "/";
                csUtilities.iqFeedRawBinaryLevel2FolderPath = Path.Combine(rawFolder, "Level2") + "/";

                SendThroughIndicator(window, ticker + " 5000.25 12 a 1", ticker + " B 0 5000.00 35 0 2");

                window.Close();

                string day = Path.Combine(DateTime.Now.Year.ToString(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());
                Assert.Equal(ticker + " 5000.25 12 a 1\n", WithoutTimeStamps(File.ReadAllText(Path.Combine(rawFolder, "Level1", day, "File0.bin"), Encoding.ASCII)));
                Assert.Equal(ticker + " B 0 5000.00 35 0 2\n", WithoutTimeStamps(File.ReadAllText(Path.Combine(rawFolder, "Level2", day, "File0.bin"), Encoding.ASCII)));
            });
        }
    }
}
