// Stand-in for the QUAREVIA gateway (the outside market-data server that EvriFen.csQUAREVIAClient
// talks to). It is not the real gateway: a small WebSocket server on 127.0.0.1 that speaks the
// same protobuf messages (the WebAPI_0 classes of EvriFen) and serves one client at a time.
//
// Start: QuareviaGateway.exe <port> <user> <password> <inputFile>
// The client's webhost is then ws://127.0.0.1:<port>/ (line 4 of QUAREVIA_HFF_Credentials.txt).
//
// Input file, one item a line (blank lines and lines starting with # are skipped):
//   SYMBOL <symbol> <contractId> <priceScale>     a symbol the gateway resolves
//   QUOTE <symbol> <type> <price> <volume>        type TRADE, BESTBID, BESTASK, BID or ASK; raw
//                                                 integer price; for BID/ASK volume 0 removes the level
//   LOGGEDOFF <reason> <text>                     reason BY_REQUEST, REDIRECTED, FORCED or REASSIGNED
//   ONETIMEPASSWORD <password>                    the one-time password a logon must carry: without
//                                                 one the answer is NO_ONETIME_PASSWORD, with another
//                                                 FAILURE
// QUOTE and LOGGEDOFF lines are sent in file order once the client is logged on, each QUOTE line
// when its contract has been subscribed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ProtoBuf;
using WebAPI_0;

namespace QuareviaGateway
{
    public class csQuareviaGateway
    {
        private int port;
        private string user;
        private string password;
        private TextWriter log;
        private string oneTimePassword;

        private Dictionary<string, ContractMetadata> contractFromSymbol = new Dictionary<string, ContractMetadata>();
        private List<string[]> feedLines = new List<string[]>();

        private TcpListener listener;
        private TcpClient client;
        private Thread serverThread;

        // State of the current session
        private bool loggedOn;
        private bool logonRefused;
        private int feedPosition;
        private HashSet<uint> subscribedContracts = new HashSet<uint>();

        public static void Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.WriteLine("Usage: QuareviaGateway.exe <port> <user> <password> <inputFile>");
                return;
            }
            csQuareviaGateway gateway = new csQuareviaGateway(int.Parse(args[0]), args[1], args[2], args[3], Console.Out);
            gateway.Start();
            gateway.serverThread.Join();
        }

        public csQuareviaGateway(int port, string user, string password, string inputFile, TextWriter log)
        {
            this.port = port;
            this.user = user;
            this.password = password;
            this.log = log;

            foreach (string line in File.ReadAllLines(inputFile))
            {
                string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0 || parts[0].StartsWith("#"))
                {
                    continue;
                }
                if (parts[0] == "SYMBOL")
                {
                    ContractMetadata metadata = new ContractMetadata();
                    metadata.contract_symbol = parts[1];
                    metadata.contract_id = uint.Parse(parts[2]);
                    metadata.correct_price_scale = double.Parse(parts[3], CultureInfo.InvariantCulture);
                    contractFromSymbol[parts[1]] = metadata;
                }
                else if (parts[0] == "ONETIMEPASSWORD")
                {
                    oneTimePassword = parts[1];
                }
                else
                {
                    feedLines.Add(parts);
                }
            }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log("Listening on ws://127.0.0.1:" + port + "/");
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
                    loggedOn = false;
                    logonRefused = false;
                    feedPosition = 0;
                    subscribedContracts.Clear();
                    NetworkStream stream = client.GetStream();
                    Handshake(stream);
                    while (ReadFrame(stream))
                    {
                    }
                }
                catch (Exception ex)
                {
                    Log("Connection ended: " + ex.Message);
                }
                client.Close();
                client = null;
            }
        }

        // RFC 6455 opening handshake: answers the client's key with base64(SHA1(key + GUID)).
        private void Handshake(NetworkStream stream)
        {
            // The request line and the Upgrade and Sec-WebSocket-Version headers are not checked,
            // which RFC 6455 asks of a server; any request ending in an empty line gets 101.
            StringBuilder request = new StringBuilder();
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new IOException("closed during handshake");
                }
                request.Append((char)b);
            }
            string key = null;
            foreach (string line in request.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None))
            {
                if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                {
                    key = line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            string accept;
            using (SHA1 sha1 = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(response, 0, response.Length);
        }

        // Reads one masked client frame and answers it. Returns false when the connection is to end.
        private bool ReadFrame(NetworkStream stream)
        {
            byte[] head = ReadExactly(stream, 2);
            // The FIN bit is not read, and continuation (0) and text (1) frames are dropped, so a
            // fragmented message is parsed from its first frame alone; under RFC 6455 the
            // fragments are joined into one message.
            int opcode = head[0] & 0x0F;
            long length = head[1] & 0x7F;
            if (length == 126)
            {
                byte[] ext = ReadExactly(stream, 2);
                length = (ext[0] << 8) | ext[1];
            }
            else if (length == 127)
            {
                byte[] ext = ReadExactly(stream, 8);
                length = 0;
                for (int i = 0; i < 8; i++)
                {
                    length = (length << 8) | ext[i];
                }
            }
            byte[] mask = ReadExactly(stream, 4);
            byte[] payload = ReadExactly(stream, (int)length);
            for (int i = 0; i < payload.Length; i++)
            {
                payload[i] ^= mask[i % 4];
            }

            if (opcode == 8)
            {
                SendFrame(stream, 8, new byte[0]);
                return false;
            }
            if (opcode == 9)
            {
                SendFrame(stream, 10, payload);
            }
            else if (opcode == 2)
            {
                Answer(stream, Serializer.Deserialize<ClientMsg>(new MemoryStream(payload)));
                // A refused logon ends the connection, so the next one can be served.
                if (logonRefused)
                {
                    return false;
                }
            }
            return true;
        }

        // The connection stays open after a LoggedOff: the client closes it.
        private void Answer(NetworkStream stream, ClientMsg msg)
        {
            if (msg.logon != null)
            {
                LogonResult result = new LogonResult();
                if (msg.logon.user_name == user && msg.logon.password == password && oneTimePassword != null && string.IsNullOrEmpty(msg.logon.one_time_password))
                {
                    result.result_code = LogonResult.ResultCode.NO_ONETIME_PASSWORD;
                    result.text_message = "one-time password required for " + msg.logon.user_name;
                }
                else if (msg.logon.user_name == user && msg.logon.password == password && (oneTimePassword == null || msg.logon.one_time_password == oneTimePassword))
                {
                    result.result_code = LogonResult.ResultCode.SUCCESS;
                    result.session_token = Guid.NewGuid().ToString();
                    loggedOn = true;
                }
                else
                {
                    result.result_code = LogonResult.ResultCode.FAILURE;
                    result.text_message = "wrong user name or password for " + msg.logon.user_name;
                }
                logonRefused = result.result_code != LogonResult.ResultCode.SUCCESS;
                Log("Logon " + msg.logon.user_name + ": " + result.result_code);
                ServerMsg reply = new ServerMsg();
                reply.logon_result = result;
                Send(stream, reply);
            }

            foreach (InformationRequest request in msg.information_request)
            {
                if (request.symbol_resolution_request == null)
                {
                    continue;
                }
                string symbol = request.symbol_resolution_request.symbol;
                InformationReport report = new InformationReport();
                report.id = request.id;
                report.symbol_resolution_report = new SymbolResolutionReport();
                if (contractFromSymbol.ContainsKey(symbol))
                {
                    report.status_code = InformationReport.StatusCode.SUCCESS;
                    report.symbol_resolution_report.contract_metadata = contractFromSymbol[symbol];
                }
                else
                {
                    report.status_code = InformationReport.StatusCode.NOT_FOUND;
                    report.text_message = "unknown symbol " + symbol;
                }
                Log("Symbol resolution " + symbol + ": " + report.status_code);
                ServerMsg reply = new ServerMsg();
                reply.information_report.Add(report);
                Send(stream, reply);
            }

            foreach (MarketDataSubscription subscription in msg.market_data_subscription)
            {
                MarketDataSubscriptionStatus status = new MarketDataSubscriptionStatus();
                status.contract_id = subscription.contract_id;
                status.level = subscription.level;
                status.status_code = MarketDataSubscriptionStatus.StatusCode.FAILURE;
                foreach (ContractMetadata metadata in contractFromSymbol.Values)
                {
                    if (metadata.contract_id == subscription.contract_id)
                    {
                        status.status_code = MarketDataSubscriptionStatus.StatusCode.SUCCESS;
                        if (subscription.level == MarketDataSubscription.Level.NONE)
                        {
                            subscribedContracts.Remove(subscription.contract_id);
                        }
                        else
                        {
                            subscribedContracts.Add(subscription.contract_id);
                        }
                    }
                }
                Log("Subscription " + subscription.contract_id + " " + subscription.level + ": " + status.status_code);
                ServerMsg reply = new ServerMsg();
                reply.market_data_subscription_status.Add(status);
                Send(stream, reply);
            }

            if (msg.logoff != null)
            {
                Log("Logoff");
                SendLoggedOff(stream, LoggedOff.LogoffReason.BY_REQUEST, "logged off by request");
            }

            SendFeed(stream);
        }

        // Sends the QUOTE and LOGGEDOFF lines in file order, up to the first QUOTE whose contract is
        // not subscribed yet.
        private void SendFeed(NetworkStream stream)
        {
            while (loggedOn && feedPosition < feedLines.Count)
            {
                string[] parts = feedLines[feedPosition];
                if (parts[0] == "LOGGEDOFF")
                {
                    feedPosition++;
                    Log("Logging the session off: " + parts[1]);
                    string text = parts.Length > 2 ? string.Join(" ", parts, 2, parts.Length - 2) : null;
                    SendLoggedOff(stream, (LoggedOff.LogoffReason)Enum.Parse(typeof(LoggedOff.LogoffReason), parts[1]), text);
                    continue;
                }

                uint contractId = contractFromSymbol[parts[1]].contract_id;
                if (!subscribedContracts.Contains(contractId))
                {
                    break;
                }
                feedPosition++;
                Quote quote = new Quote();
                quote.type = (Quote.Type)Enum.Parse(typeof(Quote.Type), parts[2]);
                quote.price = int.Parse(parts[3], CultureInfo.InvariantCulture);
                quote.volume = ulong.Parse(parts[4], CultureInfo.InvariantCulture);
                RealTimeMarketData data = new RealTimeMarketData();
                data.contract_id = contractId;
                data.quote.Add(quote);
                ServerMsg reply = new ServerMsg();
                reply.real_time_market_data.Add(data);
                Send(stream, reply);
            }
        }

        private void SendLoggedOff(NetworkStream stream, LoggedOff.LogoffReason reason, string text)
        {
            loggedOn = false;
            ServerMsg reply = new ServerMsg();
            reply.logged_off = new LoggedOff();
            reply.logged_off.logoff_reason = reason;
            reply.logged_off.text_message = text;
            Send(stream, reply);
        }

        // One ServerMsg per binary frame, no length prefix, as the client reads it.
        private void Send(NetworkStream stream, ServerMsg msg)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                Serializer.Serialize(buffer, msg);
                SendFrame(stream, 2, buffer.ToArray());
            }
        }

        // Server frames are not masked.
        private void SendFrame(NetworkStream stream, int opcode, byte[] payload)
        {
            MemoryStream frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            // RFC 6455 needs the 8-byte length form for payloads of 65536 bytes or more; this stub
            // writes only the 7-bit and 16-bit forms.
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            frame.Write(payload, 0, payload.Length);
            stream.Write(frame.ToArray(), 0, (int)frame.Length);
        }

        // Written under a lock on the writer, so a caller that locks it too can read it meanwhile.
        private void Log(string line)
        {
            lock (log)
            {
                log.WriteLine(line);
            }
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("connection closed");
                }
                read += n;
            }
            return data;
        }
    }
}
