/*
 * Tests csQUAREVIAClient against a csQuareviaGateway on the loopback address. Each test writes the
 * lines the gateway serves to a temporary file, starts the gateway on a free port and connects the
 * client, via Connect. The client's events feed reset events and lists, which the tests wait on or
 * poll with a 10-second limit. xUnit builds a new instance for each test, so every test starts
 * with fresh lists and events. Dispose shuts the client down, stops the gateway and deletes the
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using EvriFen;
using QuareviaGateway;
using Xunit;

namespace DorvoTec.Tests.EvriFen
{
    // The QUAREVIA client against the local stand-in gateway (stubs/QuareviaGateway) on 127.0.0.1.
    public class csQUAREVIAClientTests : IDisposable
    {
        /// <summary>
        /// The same limit bounds WaitOne calls and WaitFor polling.
        /// </summary>
        private const int TimeoutMilliseconds = 10000;

        /// <summary>
        /// Stays null until Connect runs; Dispose checks for that.
        /// </summary>
        private csQuareviaGateway gateway;
        private StringWriter gatewayLog = new StringWriter();
        private string inputFile = Path.GetTempFileName();
        private csQUAREVIAClient client = new csQUAREVIAClient();

        private ManualResetEvent connected = new ManualResetEvent(false);
        private ManualResetEvent disconnected = new ManualResetEvent(false);
        /// <summary>
        /// Each list is touched only under its own lock, both in the event handlers and in the
        /// checks.
        /// </summary>
        private List<string> logMessages = new List<string>();
        private List<List<string>> securityDefinitions = new List<List<string>>();
        private List<csQuote> level1Quotes = new List<csQuote>();
        private List<csQuote> level2Quotes = new List<csQuote>();

        public csQUAREVIAClientTests()
        {
            client.ConnectedEvent += (s, e) => connected.Set();
            client.DisconnectedEvent += (s, e) => disconnected.Set();
            client.LogMessageEvent += (s, e) => { lock (logMessages) logMessages.AddRange(e.Messages); };
            client.SecurityDefinitionResponseEvent += (s, e) => { lock (securityDefinitions) securityDefinitions.Add(e.InstrumentFromContractId); };
            client.BulkLevel1UpdateEvent += (s, e) => { lock (level1Quotes) level1Quotes.AddRange(e.Quotes); };
            client.BulkLevel2UpdateEvent += (s, e) => { lock (level2Quotes) level2Quotes.AddRange(e.Quotes); };
        }

        public void Dispose()
        {
            client.OrderlyQUAREVIAShutdown(true);
            if (gateway != null)
            {
                gateway.Stop();
            }
            File.Delete(inputFile);
        }

        // Starts the gateway for user "trader" / "secret" on a free port and connects the client.
        private void Connect(string password, string[] gatewayInput, params string[] symbols)
        {
            File.WriteAllLines(inputFile, gatewayInput);
            // Binding to port 0 lets the system pick a free port. The listener is stopped so the
            // gateway can bind that port itself.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            gateway = new csQuareviaGateway(port, "trader", "secret", inputFile, gatewayLog);
            gateway.Start();

            // Only the password varies between tests; the gateway accepts only "trader" /
            // "secret".
            client.SetCredentials("trader", password, "", "ws://127.0.0.1:" + port + "/", "donotuseprivatelabel", "DorvoTec", "1.0");
            client.Connect(new List<string>(symbols));
        }

        private static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TimeoutMilliseconds);
            // Checks every 20 ms. On timeout it returns false without checking the condition one
            // last time.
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

        private bool Logged(string start)
        {
            lock (logMessages)
            {
                // Log messages are matched by prefix, so any text after the expected start is
                // ignored.
                return logMessages.Exists(m => m.StartsWith(start));
            }
        }

        [Fact]
        public void LogOn_RaisesConnectedEvent()
        {
            Connect("secret", new string[0]);

            Assert.True(connected.WaitOne(TimeoutMilliseconds));
        }

        [Fact]
        public void LogOn_WrongPassword_LogsFailureWithoutConnectedEvent()
        {
            Connect("wrong", new string[0]);

            Assert.True(WaitFor(() => Logged("LOGON FAILURE: wrong user name or password for trader")));
            // WaitOne(0) only reads the event's state without waiting. The failure has already
            // been logged, so a connect would have been signalled by now.
            Assert.False(connected.WaitOne(0));
        }

        [Fact]
        public void ResolveSymbols_ReportsBothContractsAndTheUnknownSymbol()
        {
            // Each SYMBOL line gives a name, a contract id and a tick size. The third subscribed
            // symbol has no line, so the gateway reports it as unknown.
            Connect("secret", new[] { "SYMBOL F.US.EP?0 1 0.25", "SYMBOL F.US.ENQ?0 2 0.25" }, "F.US.EP?0", "F.US.ENQ?0", "F.US.XYZ?0");

            Assert.True(WaitFor(() => { lock (securityDefinitions) return securityDefinitions.Exists(l => l.Count == 3); }));
            // Each symbol sits at the position of the id from its SYMBOL line, with an empty entry
            // at 0.
            Assert.Equal(new[] { "", "F.US.EP?0", "F.US.ENQ?0" }, securityDefinitions.Find(l => l.Count == 3));
            Assert.True(WaitFor(() => Logged("Symbol Error:F.US.XYZ?0,unknown symbol F.US.XYZ?0")));
        }

        [Fact]
        public void Stream_DeliversLevel1AndLevel2QuotesFromTheGateway()
        {
            // BESTBID, BESTASK and TRADE lines are expected as level 1 quotes, and BID and ASK
            // lines as level 2. The last BID has size 0.
            Connect("secret", new[]
            {
                "SYMBOL F.US.EP?0 7 0.25",
                "QUOTE F.US.EP?0 BESTBID 399 5",
                "QUOTE F.US.EP?0 BESTASK 400 6",
                "QUOTE F.US.EP?0 TRADE 400 1",
                "QUOTE F.US.EP?0 BID 399 5",
                "QUOTE F.US.EP?0 ASK 401 6",
                "QUOTE F.US.EP?0 BID 399 0",
            }, "F.US.EP?0");

            // Both locks are held so the two counts are read together.
            Assert.True(WaitFor(() => { lock (level1Quotes) lock (level2Quotes) return level1Quotes.Count >= 3 && level2Quotes.Count >= 3; }));
            string Text(csQuote q) => q.ContractId + " " + q.Price + " " + q.Size + " " + q.IsBidUpdate + " " + q.IsTrade;
            Assert.Equal(new[] { "7 399 5 True False", "7 400 6 False False", "7 400 1 False True" }, level1Quotes.ConvertAll(Text));
            // The size-0 bid still arrives as a level 2 update, not as a removal.
            Assert.Equal(new[] { "7 399 5 True False", "7 401 6 False False", "7 399 0 True False" }, level2Quotes.ConvertAll(Text));
        }

        // The heartbeat's ReConnect on a quiet session: the old socket is closed, so the gateway
        // takes the new one and the client logs on again.
        [Fact]
        public void ReConnect_ClosesTheOldSocketAndLogsOnAgain()
        {
            Connect("secret", new string[0]);
            Assert.True(connected.WaitOne(TimeoutMilliseconds));
            // Resetting here means the next wait only succeeds on the logon that follows
            // ReConnect.
            connected.Reset();

            client.ReConnect();

            Assert.True(connected.WaitOne(TimeoutMilliseconds));
        }

        [Fact]
        public void LoggedOffByGateway_RaisesDisconnectedEvent()
        {
            Connect("secret", new[] { "LOGGEDOFF FORCED maintenance" });

            Assert.True(disconnected.WaitOne(TimeoutMilliseconds));
        }

        [Fact]
        public void OrderlyShutdown_LogsOffAndEndsTheProcessingThread()
        {
            Connect("secret", new string[0]);
            Assert.True(connected.WaitOne(TimeoutMilliseconds));

            client.OrderlyQUAREVIAShutdown(true);

            // The gateway's log text shows whether it received the client's logoff.
            Assert.True(WaitFor(() => { lock (gatewayLog) return gatewayLog.ToString().Contains("Logoff"); }));
            // Reads the private processing thread; Join returns true only if that thread ends
            // within the limit.
            Thread processing = (Thread)typeof(csQUAREVIAClient).GetField("dataProcessingThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            Assert.True(processing.Join(TimeoutMilliseconds));
        }
    }
}
