// Stand-in for Sierra Chart's Relay Server (the DTC Protocol server inside the Sierra Chart
// program, which DTCProtocol.csClient talks to). It is not Sierra Chart: a small TCP server on
// 127.0.0.1 that answers the DTC encoding request (binary) with JSON encoding, takes a
// LOGON_REQUEST in relay mode (Integer_1 flag 0x2) and then relays what its input file holds, as
// DTC JSON messages each ended by a null byte. One client at a time; each client gets the file
// from the start. What the client sends after the logon (heartbeats) is read and ignored.
//
// Start: SierraChartDTC.exe <port> <inputFile>
// In DorvoTec, PlatformToConnectTo.txt then holds SierraChart on line 1 and <port> on line 2.
//
// Input file, one item a line, sent in file order once the client is logged on (blank lines and
// lines starting with # are skipped):
//   SYMBOL <symbolId> <symbol> <exchange>         SECURITY_DEFINITION_RESPONSE, RequestID = symbol id
//   BIDASK <symbolId> <bidPrice> <bidQuantity> <askPrice> <askQuantity>
//                                                 MARKET_DATA_UPDATE_BID_ASK_COMPACT; a price of -
//                                                 leaves that side unset
//   TRADE <symbolId> <price> <volume> <BID|ASK>   MARKET_DATA_UPDATE_TRADE_COMPACT
//   DEPTH <symbolId> <BID|ASK> <price> <quantity> MARKET_DEPTH_UPDATE_LEVEL_FLOAT_WITH_MILLISECONDS;
//                                                 quantity 0 deletes the level
//   CLOSE                                         closes the connection (the server keeps listening)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace SierraChartDTC
{
    public class csSierraChartDTCServer
    {
        //  DTC message types and values used here (the numbers of the DTC Protocol header)
        private const int LOGON_REQUEST = 1;
        private const int LOGON_RESPONSE = 2;
        private const int ENCODING_REQUEST = 6;
        private const int ENCODING_RESPONSE = 7;
        private const int MARKET_DATA_UPDATE_TRADE_COMPACT = 112;
        private const int MARKET_DATA_UPDATE_BID_ASK_COMPACT = 117;
        private const int MARKET_DEPTH_UPDATE_LEVEL_FLOAT_WITH_MILLISECONDS = 140;
        private const int SECURITY_DEFINITION_RESPONSE = 507;
        private const int PROTOCOL_VERSION = 8;
        private const int JSON_ENCODING = 2;
        private const int LOGON_SUCCESS = 1;
        private const int LOGON_ERROR = 2;
        private const int RELAY_SERVER_MODE = 0x2;
        private const int AT_BID = 1;
        private const int AT_ASK = 2;
        private const int MARKET_DEPTH_INSERT_UPDATE_LEVEL = 1;
        private const int MARKET_DEPTH_DELETE_LEVEL = 2;

        private int port;
        private TextWriter log;
        private List<string[]> feedLines = new List<string[]>();
        private JavaScriptSerializer serializer = new JavaScriptSerializer();

        private TcpListener listener;
        private TcpClient client;
        private Thread serverThread;

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Usage: SierraChartDTC.exe <port> <inputFile>");
                return;
            }
            csSierraChartDTCServer server = new csSierraChartDTCServer(int.Parse(args[0]), args[1], Console.Out);
            server.Start();
            server.serverThread.Join();
        }

        public csSierraChartDTCServer(int port, string inputFile, TextWriter log)
        {
            this.port = port;
            this.log = TextWriter.Synchronized(log);

            foreach (string line in File.ReadAllLines(inputFile))
            {
                string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 0 && !parts[0].StartsWith("#"))
                {
                    feedLines.Add(parts);
                }
            }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            log.WriteLine("Listening on 127.0.0.1:" + port);
            serverThread = new Thread(Serve);
            serverThread.IsBackground = true;
            serverThread.Start();
        }

        public void Stop()
        {
            listener.Stop();
            TcpClient current = client;
            if (current != null)
            {
                current.Close();
            }
            serverThread.Join(2000);
        }

        // Accepts one client after the other until the listener is stopped.
        private void Serve()
        {
            while (true)
            {
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    NetworkStream stream = client.GetStream();
                    if (Logon(stream) && Relay(stream))
                    {
                        // Read until the client goes away; heartbeats need no answer.
                        while (ReadMessage(stream) != null)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.WriteLine("Connection ended: " + ex.Message);
                }
                client.Close();
                client = null;
                log.WriteLine("Connection closed");
            }
        }

        // The Encoding Request Sequence and the logon. Returns true when the client is logged on.
        private bool Logon(NetworkStream stream)
        {
            byte[] request = new byte[16];
            for (int read = 0; read < 16; )
            {
                int n = stream.Read(request, read, 16 - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            if (BitConverter.ToUInt16(request, 2) != ENCODING_REQUEST)
            {
                log.WriteLine("Expected ENCODING_REQUEST, got type " + BitConverter.ToUInt16(request, 2));
                return false;
            }
            // This server speaks only JSON, whatever was asked; the response says so.
            byte[] response = new byte[16];
            BitConverter.GetBytes((ushort)16).CopyTo(response, 0);
            BitConverter.GetBytes((ushort)ENCODING_RESPONSE).CopyTo(response, 2);
            BitConverter.GetBytes(PROTOCOL_VERSION).CopyTo(response, 4);
            BitConverter.GetBytes(JSON_ENCODING).CopyTo(response, 8);
            Encoding.ASCII.GetBytes("DTC").CopyTo(response, 12);
            stream.Write(response, 0, response.Length);

            Dictionary<string, object> logon = ReadMessage(stream);
            if (logon == null || Convert.ToInt32(logon["Type"]) != LOGON_REQUEST)
            {
                return false;
            }
            object integer1;
            bool relayMode = logon.TryGetValue("Integer_1", out integer1) && (Convert.ToInt32(integer1) & RELAY_SERVER_MODE) != 0;
            Dictionary<string, object> answer = new Dictionary<string, object>()
            {
                { "Type", LOGON_RESPONSE },
                { "ProtocolVersion", PROTOCOL_VERSION },
                { "Result", relayMode ? LOGON_SUCCESS : LOGON_ERROR },
                { "ResultText", relayMode ? "Relay server logon" : "This stand-in serves relay mode only" },
                { "ServerName", "SierraChartDTC stand-in" },
                { "MarketDepthIsSupported", 1 },
                { "SecurityDefinitionsSupported", 1 }
            };
            Write(stream, answer);
            log.WriteLine(relayMode ? "Client logged on" : "Logon refused: relay mode not asked");
            return relayMode;
        }

        // Sends the input file's items in order. Returns false when a CLOSE line ends the connection.
        private bool Relay(NetworkStream stream)
        {
            int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            foreach (string[] parts in feedLines)
            {
                Dictionary<string, object> message = new Dictionary<string, object>();
                switch (parts[0])
                {
                    case "SYMBOL":
                        message["Type"] = SECURITY_DEFINITION_RESPONSE;
                        message["RequestID"] = int.Parse(parts[1]);
                        message["Symbol"] = parts[2];
                        message["Exchange"] = parts[3];
                        message["IsFinalMessage"] = 1;
                        break;
                    case "BIDASK":
                        message["Type"] = MARKET_DATA_UPDATE_BID_ASK_COMPACT;
                        message["SymbolID"] = int.Parse(parts[1]);
                        message["BidPrice"] = parts[2] == "-" ? float.MaxValue : Number(parts[2]);
                        message["BidQuantity"] = Number(parts[3]);
                        message["AskPrice"] = parts[4] == "-" ? float.MaxValue : Number(parts[4]);
                        message["AskQuantity"] = Number(parts[5]);
                        message["DateTime"] = now;
                        break;
                    case "TRADE":
                        message["Type"] = MARKET_DATA_UPDATE_TRADE_COMPACT;
                        message["SymbolID"] = int.Parse(parts[1]);
                        message["Price"] = Number(parts[2]);
                        message["Volume"] = Number(parts[3]);
                        message["AtBidOrAsk"] = parts[4] == "BID" ? AT_BID : AT_ASK;
                        message["DateTime"] = now;
                        break;
                    case "DEPTH":
                        float quantity = Number(parts[4]);
                        message["Type"] = MARKET_DEPTH_UPDATE_LEVEL_FLOAT_WITH_MILLISECONDS;
                        message["SymbolID"] = int.Parse(parts[1]);
                        message["Side"] = parts[2] == "BID" ? AT_BID : AT_ASK;
                        message["Price"] = Number(parts[3]);
                        message["Quantity"] = quantity;
                        message["UpdateType"] = quantity == 0 ? MARKET_DEPTH_DELETE_LEVEL : MARKET_DEPTH_INSERT_UPDATE_LEVEL;
                        message["DateTime"] = (long)now * 1000;
                        break;
                    case "CLOSE":
                        log.WriteLine("CLOSE: closing the connection");
                        return false;
                    default:
                        log.WriteLine("Skipped input line: " + string.Join(" ", parts));
                        continue;
                }
                Write(stream, message);
            }
            return true;
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private void Write(NetworkStream stream, Dictionary<string, object> message)
        {
            byte[] json = Encoding.UTF8.GetBytes(serializer.Serialize(message));
            stream.Write(json, 0, json.Length);
            stream.WriteByte(0);
        }

        // Reads one null-terminated JSON message; null when the client closed the connection.
        private Dictionary<string, object> ReadMessage(NetworkStream stream)
        {
            MemoryStream bytes = new MemoryStream();
            while (true)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return null;
                }
                if (b == 0)
                {
                    return (Dictionary<string, object>)serializer.DeserializeObject(Encoding.UTF8.GetString(bytes.ToArray()));
                }
                bytes.WriteByte((byte)b);
            }
        }
    }
}
