// Stand-in for DTN IQFeed's client program (IQConnect.exe) and the sockets it serves on this
// machine. It is not IQFeed: a small console program that listens on 127.0.0.1 on the feed's
// admin (9300), level 1 (5009) and level 2 (9200) ports, speaks the feed's text protocol (lines
// ended by "\r\n") and serves the quotes of an input file instead of the DTN servers.
//
// Start: IQFeed.exe -quotes <inputFile> [-product <id> -version <v> -login <id> -password <pw>
//        -autoconnect]
// DorvoTec's LaunchIQFeed starts it the way it starts IQConnect.exe, from the IQFeed settings
// file (see frmTimeSeriesAnalysis.IQFeed.cs). Like IQConnect, only one runs at a time: a second
// start while the admin port is taken ends at once. It ends when its last client has gone, or
// when no client came within a minute.
//
// What it answers:
//   admin:    S,STATS line every second (status "Not Connected" until S,CONNECT, or from the
//             start with -autoconnect and a login and password); S,REGISTER CLIENT APP,<product>,
//             <version> -> S,REGISTER CLIENT APP COMPLETED; S,CONNECT -> connected, when a login
//             and password were given
//   any port: S,SET PROTOCOL,<v> -> S,CURRENT PROTOCOL,<v>; S,SET LOG LEVELS,<...> ->
//             S,CURRENT LOG LEVELS,<...>; on connect S,SERVER CONNECTED or S,SERVER DISCONNECTED,
//             and the first again when S,CONNECT connects
//   level 1:  S,SELECT UPDATE FIELDS,<names> -> S,CURRENT UPDATE FIELDNAMES,Symbol,<names>;
//             w<symbol> -> the symbol's Q rows of the input file, with the selected fields in the
//             selected order (a field the file lacks is sent empty); n,<symbol> when it has none
//   level 2:  w<symbol> -> the symbol's level 2 rows of the input file; n,<symbol> when it has none
//   Watches that come before the feed is connected are answered once it is.
//
// Input file, one item a line (blank lines and lines starting with # are skipped):
//   FIELDS,<name>,<name>,...  names of the columns of the Q rows that follow (Symbol among them)
//   Q,<value>,<value>,...     level 1 row, values in FIELDS order
//   2,<symbol>,...            level 2 row in the protocol's level 2 layout, sent as it is
//   DROP LEVEL1|LEVEL2|ADMIN  after answering a watch on that port (ADMIN: after registration),
//                             the connection is reset, as when the feed drops a socket
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IQFeed
{
    public class csIQFeedStandIn
    {
        public const int ADMIN_PORT = 9300;
        public const int LEVEL1_PORT = 5009;
        public const int LEVEL2_PORT = 9200;

        private class csConnection
        {
            public string PortName;
            public TcpClient Client;
            public object WriteLock = new object();
            public List<string> SelectedFields;
            public bool Dropped;
        }

        private List<string> fileFields = new List<string>();
        // Each Q row as field name -> value
        private List<Dictionary<string, string>> level1Rows = new List<Dictionary<string, string>>();
        private List<string> level2Rows = new List<string>();
        private HashSet<string> portsToDrop = new HashSet<string>();

        private string product = string.Empty, version = string.Empty, login = string.Empty, password = string.Empty;
        private bool autoConnect;
        private volatile bool connected;

        private object stateLock = new object();
        private List<csConnection> connections = new List<csConnection>();
        private List<KeyValuePair<csConnection, string>> pendingWatches = new List<KeyValuePair<csConnection, string>>();
        private HashSet<string> watchedSymbols = new HashSet<string>();
        private int clientsEverConnected;
        private long bytesSent, bytesReceived;
        private DateTime startTime = DateTime.Now;
        private ManualResetEvent finished = new ManualResetEvent(false);
        private TextWriter log;

        public static int Main(string[] args)
        {
            string quotesFile = null;
            Dictionary<string, string> options = new Dictionary<string, string>();
            bool autoConnectOption = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-autoconnect")
                {
                    autoConnectOption = true;
                }
                else if (args[i].StartsWith("-") && i + 1 < args.Length)
                {
                    options[args[i]] = args[i + 1];
                    i++;
                }
            }
            options.TryGetValue("-quotes", out quotesFile);
            if (quotesFile == null)
            {
                Console.WriteLine("Usage: IQFeed.exe -quotes <inputFile> [-product <id> -version <v> -login <id> -password <pw> -autoconnect]");
                return 1;
            }

            csIQFeedStandIn feed = new csIQFeedStandIn(quotesFile, Console.Out);
            options.TryGetValue("-product", out feed.product);
            options.TryGetValue("-version", out feed.version);
            options.TryGetValue("-login", out feed.login);
            options.TryGetValue("-password", out feed.password);
            feed.autoConnect = autoConnectOption;
            if (!feed.Start())
            {
                Console.WriteLine("IQFeed is already running");
                return 0;
            }
            feed.finished.WaitOne();
            return 0;
        }

        public csIQFeedStandIn(string quotesFile, TextWriter log)
        {
            this.log = TextWriter.Synchronized(log);
            foreach (string rawLine in File.ReadAllLines(quotesFile))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split(',');
                if (fields[0] == "FIELDS")
                {
                    fileFields = fields.Skip(1).Select(f => f.Trim()).ToList();
                }
                else if (fields[0] == "Q")
                {
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    for (int i = 1; i < fields.Length && i - 1 < fileFields.Count; i++)
                    {
                        row[fileFields[i - 1]] = fields[i];
                    }
                    level1Rows.Add(row);
                }
                else if (fields[0] == "2")
                {
                    level2Rows.Add(line);
                }
                else if (line.StartsWith("DROP "))
                {
                    portsToDrop.Add(line.Substring(5).Trim());
                }
            }
        }

        // Opens the three ports; false when the admin port is taken (another instance runs).
        public bool Start()
        {
            TcpListener admin = new TcpListener(IPAddress.Loopback, ADMIN_PORT);
            try
            {
                admin.Start();
            }
            catch (SocketException)
            {
                return false;
            }
            TcpListener level1 = new TcpListener(IPAddress.Loopback, LEVEL1_PORT);
            level1.Start();
            TcpListener level2 = new TcpListener(IPAddress.Loopback, LEVEL2_PORT);
            level2.Start();
            log.WriteLine("Listening on 127.0.0.1:" + ADMIN_PORT + " (admin), " + LEVEL1_PORT + " (level 1), " + LEVEL2_PORT + " (level 2)");

            if (autoConnect)
            {
                Connect();
            }
            StartThread(() => Accept(admin, "ADMIN"));
            StartThread(() => Accept(level1, "LEVEL1"));
            StartThread(() => Accept(level2, "LEVEL2"));
            StartThread(SendStats);
            StartThread(() =>
            {
                // Nobody came: end, as IQConnect does when no application uses it.
                Thread.Sleep(60000);
                lock (stateLock)
                {
                    if (clientsEverConnected == 0)
                    {
                        finished.Set();
                    }
                }
            });
            return true;
        }

        private static void StartThread(ThreadStart start)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Accept(TcpListener listener, string portName)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                csConnection connection = new csConnection() { PortName = portName, Client = client };
                lock (stateLock)
                {
                    connections.Add(connection);
                    clientsEverConnected++;
                }
                log.WriteLine(portName + " client connected");
                if (portName != "ADMIN")
                {
                    Send(connection, connected ? "S,SERVER CONNECTED" : "S,SERVER DISCONNECTED");
                }
                StartThread(() => Read(connection));
            }
        }

        // Reads the client's commands line by line until it goes away.
        private void Read(csConnection connection)
        {
            try
            {
                StreamReader reader = new StreamReader(connection.Client.GetStream(), Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Interlocked.Add(ref bytesReceived, line.Length + 2);
                    Command(connection, line);
                }
            }
            catch (Exception ex)
            {
                log.WriteLine(connection.PortName + " connection ended: " + ex.Message);
            }
            connection.Client.Close();
            log.WriteLine(connection.PortName + " client gone");
            lock (stateLock)
            {
                connections.Remove(connection);
                // IQConnect ends when the last application has disconnected.
                if (connections.Count == 0)
                {
                    finished.Set();
                }
            }
        }

        private void Command(csConnection connection, string line)
        {
            log.WriteLine(connection.PortName + " <- " + line);
            if (line.StartsWith("S,SET PROTOCOL,"))
            {
                Send(connection, "S,CURRENT PROTOCOL," + line.Substring("S,SET PROTOCOL,".Length));
            }
            else if (line.StartsWith("S,SET LOG LEVELS"))
            {
                Send(connection, "S,CURRENT LOG LEVELS" + line.Substring("S,SET LOG LEVELS".Length));
            }
            else if (line.StartsWith("S,SELECT UPDATE FIELDS,") && connection.PortName == "LEVEL1")
            {
                // Symbol always leads an update, whether it was selected or not.
                connection.SelectedFields = line.Substring("S,SELECT UPDATE FIELDS,".Length).Split(',').Select(f => f.Trim()).Where(f => f != "Symbol").ToList();
                Send(connection, "S,CURRENT UPDATE FIELDNAMES,Symbol," + string.Join(",", connection.SelectedFields));
            }
            else if (line.StartsWith("S,REGISTER CLIENT APP,") && connection.PortName == "ADMIN")
            {
                string[] fields = line.Split(',');
                if (fields.Length >= 4 && fields[2].Trim().Length > 0)
                {
                    Send(connection, "S,REGISTER CLIENT APP COMPLETED");
                    DropIfAsked(connection);
                }
                else
                {
                    Send(connection, "E,REGISTER CLIENT APP,no product id");
                }
            }
            else if (line == "S,CONNECT" && connection.PortName == "ADMIN")
            {
                Connect();
            }
            else if (line.StartsWith("w") && line.Length > 1 && connection.PortName != "ADMIN")
            {
                string symbol = line.Substring(1).Trim();
                lock (stateLock)
                {
                    watchedSymbols.Add(symbol);
                    if (!connected)
                    {
                        pendingWatches.Add(new KeyValuePair<csConnection, string>(connection, symbol));
                        return;
                    }
                }
                Watch(connection, symbol);
            }
        }

        // Connects to the (absent) servers when a login and password were given; tells the
        // clients and answers the watches that waited.
        private void Connect()
        {
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                log.WriteLine("No login and password: not connected");
                return;
            }
            List<KeyValuePair<csConnection, string>> waiting;
            List<csConnection> clients;
            lock (stateLock)
            {
                if (connected)
                {
                    return;
                }
                connected = true;
                waiting = pendingWatches.ToList();
                pendingWatches.Clear();
                clients = connections.Where(c => c.PortName != "ADMIN").ToList();
            }
            log.WriteLine("Connected");
            foreach (csConnection client in clients)
            {
                Send(client, "S,SERVER CONNECTED");
            }
            foreach (KeyValuePair<csConnection, string> watch in waiting)
            {
                Watch(watch.Key, watch.Value);
            }
        }

        private void Watch(csConnection connection, string symbol)
        {
            List<string> lines = new List<string>();
            if (connection.PortName == "LEVEL1")
            {
                List<string> fields = connection.SelectedFields ?? fileFields.Where(f => f != "Symbol").ToList();
                foreach (Dictionary<string, string> row in level1Rows)
                {
                    string rowSymbol;
                    if (row.TryGetValue("Symbol", out rowSymbol) && rowSymbol == symbol)
                    {
                        StringBuilder update = new StringBuilder("Q," + symbol);
                        foreach (string field in fields)
                        {
                            string value;
                            update.Append(",").Append(row.TryGetValue(field, out value) ? value : string.Empty);
                        }
                        lines.Add(update.ToString());
                    }
                }
            }
            else
            {
                foreach (string row in level2Rows)
                {
                    if (row.Split(',')[1] == symbol)
                    {
                        lines.Add(row);
                    }
                }
            }
            if (lines.Count == 0)
            {
                lines.Add("n," + symbol);
            }
            Send(connection, lines.ToArray());
            DropIfAsked(connection);
        }

        // Resets the connection (no orderly close) when the input file asks for it on this port.
        private void DropIfAsked(csConnection connection)
        {
            lock (connection.WriteLock)
            {
                if (portsToDrop.Contains(connection.PortName) && !connection.Dropped)
                {
                    log.WriteLine("Dropping the " + connection.PortName + " connection");
                    connection.Dropped = true;
                    connection.Client.Client.LingerState = new LingerOption(true, 0);
                    connection.Client.Client.Close();
                }
            }
        }

        private void Send(csConnection connection, params string[] lines)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(string.Concat(lines.Select(l => l + "\r\n")));
            try
            {
                lock (connection.WriteLock)
                {
                    if (connection.Dropped)
                    {
                        return;
                    }
                    connection.Client.GetStream().Write(bytes, 0, bytes.Length);
                }
                Interlocked.Add(ref bytesSent, bytes.Length);
            }
            catch (Exception ex)
            {
                log.WriteLine(connection.PortName + " send failed: " + ex.Message);
            }
        }

        // The admin port's status line, once a second to every admin client.
        private void SendStats()
        {
            while (true)
            {
                Thread.Sleep(1000);
                List<csConnection> admins;
                int clientCount, symbolCount;
                lock (stateLock)
                {
                    admins = connections.Where(c => c.PortName == "ADMIN").ToList();
                    clientCount = connections.Count;
                    symbolCount = watchedSymbols.Count;
                }
                double seconds = Math.Max(1.0, (DateTime.Now - startTime).TotalSeconds);
                double kbReceived = Interlocked.Read(ref bytesReceived) / 1024.0;
                double kbSent = Interlocked.Read(ref bytesSent) / 1024.0;
                // S,STATS,server IP,server port,max symbols,symbols,clients connected,seconds since
                // last update,reconnections,attempted reconnections,start time,market time,status,
                // version,login,total KB received,KB/s received,average KB/s received,total KB
                // sent,KB/s sent,average KB/s sent
                string stats = string.Join(",", new string[]
                {
                    "S", "STATS", "127.0.0.1", "0", "500", symbolCount.ToString(), clientCount.ToString(), "0", "0", "0",
                    startTime.ToString("MMM dd hh:mmtt", CultureInfo.InvariantCulture), DateTime.Now.ToString("MMM dd hh:mmtt", CultureInfo.InvariantCulture),
                    connected ? "Connected" : "Not Connected", typeof(csIQFeedStandIn).Assembly.GetName().Version.ToString(), login ?? string.Empty,
                    kbReceived.ToString("F2", CultureInfo.InvariantCulture), "0.00", (kbReceived / seconds).ToString("F2", CultureInfo.InvariantCulture),
                    kbSent.ToString("F2", CultureInfo.InvariantCulture), "0.00", (kbSent / seconds).ToString("F2", CultureInfo.InvariantCulture)
                });
                foreach (csConnection admin in admins)
                {
                    Send(admin, stats);
                }
            }
        }
    }
}
