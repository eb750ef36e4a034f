/*
 * Drives csClient end to end against a csSierraChartDTCServer on a loopback port. Each test writes
 * input lines to a temp file, the server replays them, and the client's events fill shared fields:
 * two ManualResetEvents for connect and disconnect, the symbol list, and two locked quote lists.
 * The assertions wait on those fields with a timeout. Connect must run before any wait, because it
 * wires the handlers before calling client.Connect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DTCProtocol;
using SierraChartDTC;
using Xunit;

namespace DorvoTec.Tests.DTCProtocol
{
    // The DTC client against the local Sierra Chart relay stand-in (stubs/SierraChartDTC) on 127.0.0.1.
    public class csClientTests : IDisposable
    {
        /// <summary>
        /// Upper bound, in milliseconds, for each WaitOne and WaitFor, so a test fails instead of
        /// hanging.
        /// </summary>
        private const int TimeoutMilliseconds = 10000;

        /// <summary>
        /// Stays null when a test connects with no input, which is why Dispose checks it.
        /// </summary>
        private csSierraChartDTCServer server;
        /// <summary>
        /// Gathers the server's log, whose text is the failure message of several assertions.
        /// </summary>
        private StringWriter serverLog = new StringWriter();
        /// <summary>
        /// GetTempFileName creates the file empty, so Dispose deletes it even when no server ran.
        /// </summary>
        private string inputFile = Path.GetTempFileName();
        private csClient client;

        /// <summary>
        /// Set from the client's event handlers; the tests block on them instead of sleeping.
        /// </summary>
        private ManualResetEvent connected = new ManualResetEvent(false);
        private ManualResetEvent disconnected = new ManualResetEvent(false);
        /// <summary>
        /// Replaced, not appended, on each security definition response, and null until the first
        /// one.
        /// </summary>
        private List<string> symbols;
        /// <summary>
        /// Filled by the client's event handlers; those handlers and Show both lock the list
        /// itself.
        /// </summary>
        private List<csQuote> level1Quotes = new List<csQuote>();
        private List<csQuote> level2Quotes = new List<csQuote>();

        public void Dispose()
        {
            if (server != null)
            {
                server.Stop();
            }
            File.Delete(inputFile);
        }

        /// <summary>
        /// Binding to port 0 makes the system pick an unused loopback port; the probe is stopped so
        /// that the server can bind that number.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Starts the stand-in with the given input (unless null) and connects a client as the form does.
        private void Connect(params string[] serverInput)
        {
            int port = FreePort();
            // Connect(null) starts no server, so the client dials a port where nothing listens.
            if (serverInput != null)
            {
                File.WriteAllLines(inputFile, serverInput);
                server = new csSierraChartDTCServer(port, inputFile, serverLog);
                server.Start();
            }

            // The handlers are attached before Connect so that no event raised while connecting is
            // missed.
            client = new csClient(port);
            client.ConnectedEvent += (s, e) => connected.Set();
            client.DisconnectedEvent += (s, e) => disconnected.Set();
            client.SecurityDefinitionResponseEvent += (s, e) => symbols = e.InstrumentFromDTCMarketSymbolID;
            client.BulkLevel1UpdateEvent += (s, e) => { lock (level1Quotes) level1Quotes.AddRange(e.Quotes); };
            client.BulkLevel2UpdateEvent += (s, e) => { lock (level2Quotes) level2Quotes.AddRange(e.Quotes); };
            client.Connect(false);
        }

        /// <summary>
        /// Checks the condition every 20 ms until it holds or the timeout passes, then returns
        /// false so the caller's Assert.True fails with its message.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TimeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        private static string Show(List<csQuote> quotes)
        {
            lock (quotes)
            {
                // For example, a bid of 10 at 4512.25 for symbol 1 becomes 1:4512.25x10b, and a
                // trade on the ask adds t after the a.
                return string.Join(" ", quotes.ConvertAll(q => q.SymbolId + ":" + q.Price + "x" + q.Size + (q.IsBidUpdate ? "b" : "a") + (q.IsTrade ? "t" : "")));
            }
        }

        [Fact]
        public void Connect_LogsOnAndMapsSymbolIdsFromTheRelaysDefinitions()
        {
            // Ids 3 and 1 arrive out of order; the map is indexed by id, so it has 4 entries with
            // empty strings at indexes 0 and 2.
            Connect("SYMBOL 3 NQZ6 CME", "SYMBOL 1 ESZ6 CME");

            Assert.True(connected.WaitOne(TimeoutMilliseconds), serverLog.ToString());
            Assert.True(WaitFor(() => symbols != null && symbols.Count == 4), serverLog.ToString());
            Assert.Equal(new List<string>() { "", "ESZ6", "", "NQZ6" }, symbols);
        }

        [Fact]
        public void MarketData_BecomesLevel1AndLevel2Batches()
        {
            // The two BIDASK lines give three quotes and the two TRADE lines two more, so at least
            // 5 level-1 and 2 level-2 quotes are awaited.
            Connect("SYMBOL 1 ESZ6 CME",
                    "BIDASK 1 4512.25 10 4512.5 12",
                    "BIDASK 1 - 7 4512.75 3",
                    "TRADE 1 4512.5 2 ASK",
                    "TRADE 1 4512.25 5 BID",
                    "DEPTH 1 BID 4512 30",
                    "DEPTH 1 ASK 4513 0");

            Assert.True(WaitFor(() => level1Quotes.Count >= 5 && level2Quotes.Count >= 2), Show(level1Quotes) + " | " + Show(level2Quotes));
            // The unset bid side of the second update gives no quote.
            Assert.Equal("1:4512.25x10b 1:4512.5x12a 1:4512.75x3a 1:4512.5x2at 1:4512.25x5bt", Show(level1Quotes));
            // A deleted depth level comes as size 0.
            Assert.Equal("1:4512x30b 1:4513x0a", Show(level2Quotes));
        }

        [Fact]
        public void ServerClosing_RaisesDisconnected()
        {
            // CLOSE makes the server end the connection after the definition, which the client
            // must report as a disconnect.
            Connect("SYMBOL 1 ESZ6 CME", "CLOSE");

            Assert.True(connected.WaitOne(TimeoutMilliseconds));
            Assert.True(disconnected.WaitOne(TimeoutMilliseconds), serverLog.ToString());
        }

        [Fact]
        public void NothingListening_ConnectReturnsAndReportsDisconnected()
        {
            Connect(null);

            Assert.True(disconnected.WaitOne(TimeoutMilliseconds));
            // A zero timeout checks, without waiting, that the connected event has not fired.
            Assert.False(connected.WaitOne(0));
        }
    }
}
