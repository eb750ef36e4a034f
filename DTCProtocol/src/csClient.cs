using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace DTCProtocol
{
    /// <summary>
    /// Client of Sierra Chart's Relay Server: a connection to the DTC Protocol server of Sierra
    /// Chart on 127.0.0.1, put into relay mode at logon. After the binary encoding request it
    /// speaks the DTC JSON encoding: one JSON object a message, each ended by a null byte. The
    /// relay sends the security definitions and the market data of every symbol Sierra Chart
    /// tracks; the client subscribes to nothing. All events are raised on the connection thread;
    /// the heartbeat timer only sends heartbeats and starts reconnections.
    /// </summary>
    public class csClient
    {
        //  DTC message types used here (the numbers of the DTC Protocol header)
        private const int LOGON_REQUEST = 1;
        private const int LOGON_RESPONSE = 2;
        private const int HEARTBEAT = 3;
        private const int ENCODING_REQUEST = 6;
        private const int ENCODING_RESPONSE = 7;
        private const int MARKET_DATA_UPDATE_TRADE_COMPACT = 112;
        private const int MARKET_DATA_UPDATE_BID_ASK_COMPACT = 117;
        private const int MARKET_DEPTH_SNAPSHOT_LEVEL = 122;
        private const int MARKET_DEPTH_UPDATE_LEVEL_FLOAT_WITH_MILLISECONDS = 140;
        private const int SECURITY_DEFINITION_RESPONSE = 507;

        private const int PROTOCOL_VERSION = 8;
        private const int JSON_ENCODING = 2;
        private const int LOGON_SUCCESS = 1;
        // LOGON_REQUEST::Integer_1 flag that puts the DTC server connection into relay mode
        private const int RELAY_SERVER_MODE = 0x2;
        // AtBidOrAskEnum and MarketDepthUpdateTypeEnum values
        private const int AT_BID = 1;
        private const int MARKET_DEPTH_DELETE_LEVEL = 2;

        //  Class member variables---------------------------------------------
        private int port;

        private System.Threading.Timer heartBeatTimer;
        /// <summary>
        /// Heartbeat period, also sent to the server as the logon's heartbeat interval. The timer
        /// checks at the same period whether a reconnection is due.
        /// </summary>
        private int timerPeriodInSeconds = 10;
        /// <summary>
        /// Seconds after a connection ended before the timer tries a new one.
        /// </summary>
        private int secondsToAttemptReconnection = 60;
        private DateTime connectionEndTime = DateTime.MinValue;

        /// <summary>
        /// Guards connectionThread and connectionEndTime, so only one connection runs at a time.
        /// </summary>
        private object connectionLock = new object();
        private Thread connectionThread;

        /// <summary>
        /// The stream of the open connection, null while there is none. Writes go under sendLock
        /// because the heartbeat timer writes from another thread.
        /// </summary>
        private volatile NetworkStream stream;
        private object sendLock = new object();
        private volatile bool m_loggedIn = false;	// set on the connection thread, read by the timer

        /// <summary>
        /// Indexed by the relay's symbol id, with empty strings in slots that have no symbol. Used
        /// only on the connection thread, and new for each connection because the relay numbers
        /// the symbols per connection.
        /// </summary>
        private List<string> instrumentFromDTCMarketSymbolID = new List<string>();


        //  Public constructor.
        public csClient(int port)
        {
            this.port = port;
        }


        // Listen for the logon to the relay being accepted

        private readonly object connectedEventLock = new object();
        private EventHandler<csConnectedEventArgs> connectedEvent;
        public event EventHandler<csConnectedEventArgs> ConnectedEvent
        {
            add
            {
                lock (connectedEventLock)
                {
                    connectedEvent += value;
                }
            }
            remove
            {
                lock (connectedEventLock)
                {
                    connectedEvent -= value;
                }
            }
        }
        private void OnConnected(csConnectedEventArgs o)
        {
            // The delegate is copied first, so an unsubscribe on another thread between the null
            // check and the call cannot leave a null to invoke.
            EventHandler<csConnectedEventArgs> temp = connectedEvent;
            if (temp != null)
                temp(this, o);
        }


        // Listen for the end of the connection, or a failed first attempt

        private readonly object disconnectedEventLock = new object();
        private EventHandler<csDisconnectedEventArgs> disconnectedEvent;
        public event EventHandler<csDisconnectedEventArgs> DisconnectedEvent
        {
            add
            {
                lock (disconnectedEventLock)
                {
                    disconnectedEvent += value;
                }
            }
            remove
            {
                lock (disconnectedEventLock)
                {
                    disconnectedEvent -= value;
                }
            }
        }
        private void OnDisconnected(csDisconnectedEventArgs o)
        {
            EventHandler<csDisconnectedEventArgs> temp = disconnectedEvent;
            if (temp != null)
                temp(this, o);
        }


        // Listen for a "Bulk Level 1 Update": best bid/ask and trades of one received batch

        private readonly object bulkLevel1UpdateEventLock = new object();
        private EventHandler<csBulkLevel1UpdateEventArgs> bulkLevel1UpdateEvent;
        public event EventHandler<csBulkLevel1UpdateEventArgs> BulkLevel1UpdateEvent
        {
            add
            {
                lock (bulkLevel1UpdateEventLock)
                {
                    bulkLevel1UpdateEvent += value;
                }
            }
            remove
            {
                lock (bulkLevel1UpdateEventLock)
                {
                    bulkLevel1UpdateEvent -= value;
                }
            }
        }
        private void OnBulkLevel1Update(csBulkLevel1UpdateEventArgs o)
        {
            EventHandler<csBulkLevel1UpdateEventArgs> temp = bulkLevel1UpdateEvent;
            if (temp != null)
                temp(this, o);
        }


        // Listen for a "Bulk Level 2 Update": depth levels of one received batch

        private readonly object bulkLevel2UpdateEventLock = new object();
        private EventHandler<csBulkLevel2UpdateEventArgs> bulkLevel2UpdateEvent;
        public event EventHandler<csBulkLevel2UpdateEventArgs> BulkLevel2UpdateEvent
        {
            add
            {
                lock (bulkLevel2UpdateEventLock)
                {
                    bulkLevel2UpdateEvent += value;
                }
            }
            remove
            {
                lock (bulkLevel2UpdateEventLock)
                {
                    bulkLevel2UpdateEvent -= value;
                }
            }
        }
        private void OnBulkLevel2Update(csBulkLevel2UpdateEventArgs o)
        {
            EventHandler<csBulkLevel2UpdateEventArgs> temp = bulkLevel2UpdateEvent;
            if (temp != null)
                temp(this, o);
        }


        // Listen for a "Security Definition Response": a symbol the relay names for a symbol id

        private readonly object securityDefinitionResponseEventLock = new object();
        private EventHandler<csSecurityDefinitionResponseEventArgs> securityDefinitionResponseEvent;
        public event EventHandler<csSecurityDefinitionResponseEventArgs> SecurityDefinitionResponseEvent
        {
            add
            {
                lock (securityDefinitionResponseEventLock)
                {
                    securityDefinitionResponseEvent += value;
                }
            }
            remove
            {
                lock (securityDefinitionResponseEventLock)
                {
                    securityDefinitionResponseEvent -= value;
                }
            }
        }
        private void OnSecurityDefinitionResponse(csSecurityDefinitionResponseEventArgs o)
        {
            EventHandler<csSecurityDefinitionResponseEventArgs> temp = securityDefinitionResponseEvent;
            if (temp != null)
                temp(this, o);
        }


        /// <summary>
        /// Starts one connection attempt on a background thread and returns at once; the outcome
        /// comes as ConnectedEvent or DisconnectedEvent. Callers pass false. The heartbeat timer,
        /// started by the first call, passes true for its own attempts, secondsToAttemptReconnection
        /// after a connection ended. A failed first attempt raises DisconnectedEvent; a failed
        /// reconnection attempt does not, since the disconnection before it was reported already.
        /// A call while a connection is open or opening does nothing.
        /// </summary>
        public void Connect(bool isReconnection)
        {
            lock (connectionLock)
            {
                if (connectionThread != null && connectionThread.IsAlive)
                {
                    return;
                }
                connectionThread = new Thread(() => RunConnection(isReconnection));
                connectionThread.IsBackground = true;
                connectionThread.Start();

                // Only one timer is ever created per instance.
                if (heartBeatTimer == null)
                {
                    heartBeatTimer = new System.Threading.Timer(new TimerCallback(heartBeatTimerTick), null, timerPeriodInSeconds * 1000, timerPeriodInSeconds * 1000);
                }
            }
        }

        /// <summary>
        /// Runs every timerPeriodInSeconds on a thread-pool thread. Logged in, it sends the
        /// HEARTBEAT the relay expects at the logon's interval. Otherwise, once no connection runs
        /// and secondsToAttemptReconnection have passed since the last one ended, it reconnects.
        /// </summary>
        private void heartBeatTimerTick(object stateInfo)
        {
            try
            {
                if (m_loggedIn)
                {
                    Send(new Dictionary<string, object>() { { "Type", HEARTBEAT } });
                    return;
                }

                bool attemptReconnection;
                lock (connectionLock)
                {
                    attemptReconnection = (connectionThread == null || !connectionThread.IsAlive)
                        && DateTime.Now >= connectionEndTime.AddSeconds(secondsToAttemptReconnection);
                }
                if (attemptReconnection)
                {
                    Connect(true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// One connection from open to end, on its own thread: the encoding request, the logon,
        /// then every received chunk of messages as one batch until the server closes the
        /// connection or refuses the logon. Any failure ends the connection.
        /// </summary>
        private void RunConnection(bool isReconnection)
        {
            TcpClient tcpClient = new TcpClient();
            try
            {
                instrumentFromDTCMarketSymbolID = new List<string>();

                tcpClient.Connect(IPAddress.Loopback, port);
                NetworkStream networkStream = tcpClient.GetStream();

                // Encoding Request Sequence: the server's default encoding is binary, so the request
                // for JSON and its answer are binary messages of 16 bytes.
                networkStream.Write(EncodingRequest(), 0, 16);
                byte[] response = ReadExactly(networkStream, 16);
                if (BitConverter.ToUInt16(response, 2) != ENCODING_RESPONSE || BitConverter.ToInt32(response, 8) != JSON_ENCODING)
                {
                    return;
                }
                stream = networkStream;

                Send(new Dictionary<string, object>()
                {
                    { "Type", LOGON_REQUEST },
                    { "ProtocolVersion", PROTOCOL_VERSION },
                    { "Integer_1", RELAY_SERVER_MODE },
                    { "HeartbeatIntervalInSeconds", timerPeriodInSeconds },
                    { "ClientName", "DorvoTec" }
                });

                byte[] buffer = new byte[65536];
                // Bytes of a message whose null terminator has not arrived yet
                MemoryStream unfinishedMessage = new MemoryStream();
                while (true)
                {
                    int count = networkStream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                    {
                        break;
                    }
                    DateTime timeOfUpdate = DateTime.Now;

                    List<string> messages = new List<string>();
                    for (int i = 0; i < count; i++)
                    {
                        if (buffer[i] == 0)
                        {
                            messages.Add(Encoding.UTF8.GetString(unfinishedMessage.ToArray()));
                            unfinishedMessage.SetLength(0);
                        }
                        else
                        {
                            unfinishedMessage.WriteByte(buffer[i]);
                        }
                    }

                    if (!ProcessData(timeOfUpdate, messages))
                    {
                        break;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                bool wasLoggedIn = m_loggedIn;
                m_loggedIn = false;
                stream = null;
                tcpClient.Close();
                lock (connectionLock)
                {
                    connectionEndTime = DateTime.Now;
                }
                if (wasLoggedIn || !isReconnection)
                {
                    OnDisconnected(new csDisconnectedEventArgs(DateTime.Now));
                }
            }
        }

        /// <summary>
        /// Handles one batch of messages and turns its quotes into at most one Level 1 event and
        /// one Level 2 event, both stamped with the batch's receive time. A message that fails to
        /// decode is dropped without losing the rest. Message types not listed are ignored.
        /// Returns false when the server refused the logon, which ends the connection.
        /// </summary>
        private bool ProcessData(DateTime timeOfUpdate, List<string> messages)
        {
            bool logonRefused = false;
            List<csQuote> L1updates = new List<csQuote>();
            List<csQuote> L2updates = new List<csQuote>();
            JavaScriptSerializer serializer = new JavaScriptSerializer();

            foreach (string message in messages)
            {
                try
                {
                    Dictionary<string, object> fields = (Dictionary<string, object>)serializer.DeserializeObject(message);
                    uint id = (uint)GetNumber(fields, "SymbolID", 0);

                    switch ((int)GetNumber(fields, "Type", 0))
                    {
                        case LOGON_RESPONSE:
                            if ((int)GetNumber(fields, "Result", 0) == LOGON_SUCCESS)
                            {
                                // Set before OnConnected is raised, so handlers already see the
                                // client as logged in.
                                m_loggedIn = true;
                                OnConnected(new csConnectedEventArgs(DateTime.Now));
                            }
                            else
                            {
                                logonRefused = true;
                            }
                            break;

                        case SECURITY_DEFINITION_RESPONSE:
                            // The relay sends a definition for each symbol it tracks, with the
                            // symbol id of its market data messages in RequestID.
                            SecurityDefinition((int)GetNumber(fields, "RequestID", 0), (string)fields["Symbol"]);
                            break;

                        case MARKET_DATA_UPDATE_BID_ASK_COMPACT:
                            // A side whose price is unset (FLT_MAX or absent) or whose quantity is
                            // 0 is not updated, so it gives no quote.
                            double bidPrice = GetNumber(fields, "BidPrice", float.MaxValue);
                            double bidQuantity = GetNumber(fields, "BidQuantity", 0);
                            double askPrice = GetNumber(fields, "AskPrice", float.MaxValue);
                            double askQuantity = GetNumber(fields, "AskQuantity", 0);
                            if (bidPrice < float.MaxValue && bidQuantity > 0)
                            {
                                L1updates.Add(new csQuote(id, bidPrice, ToSize(bidQuantity), true, false));
                            }
                            if (askPrice < float.MaxValue && askQuantity > 0)
                            {
                                L1updates.Add(new csQuote(id, askPrice, ToSize(askQuantity), false, false));
                            }
                            break;

                        case MARKET_DATA_UPDATE_TRADE_COMPACT:
                            double volume = GetNumber(fields, "Volume", 0);
                            if (volume > 0)
                            {
                                bool atBid = (int)GetNumber(fields, "AtBidOrAsk", 0) == AT_BID;
                                L1updates.Add(new csQuote(id, GetNumber(fields, "Price", 0), ToSize(volume), atBid, true));
                            }
                            break;

                        case MARKET_DEPTH_SNAPSHOT_LEVEL:
                        case MARKET_DEPTH_UPDATE_LEVEL_FLOAT_WITH_MILLISECONDS:
                            // Depth levels are passed on whatever their size; a deleted level
                            // becomes size 0, as Level 2 listeners expect.
                            bool isBid = (int)GetNumber(fields, "Side", 0) == AT_BID;
                            ulong size = ToSize(GetNumber(fields, "Quantity", 0));
                            if ((int)GetNumber(fields, "UpdateType", 0) == MARKET_DEPTH_DELETE_LEVEL)
                            {
                                size = 0;
                            }
                            L2updates.Add(new csQuote(id, GetNumber(fields, "Price", 0), size, isBid, false));
                            break;
                    }
                }
                catch
                {
                }
            }

            if (L1updates.Count > 0)
            {
                OnBulkLevel1Update(new csBulkLevel1UpdateEventArgs(timeOfUpdate, L1updates));
            }

            if (L2updates.Count > 0)
            {
                OnBulkLevel2Update(new csBulkLevel2UpdateEventArgs(timeOfUpdate, L2updates));
            }

            return !logonRefused;
        }

        /// <summary>
        /// Records the symbol of a symbol id and passes listeners a copy of the whole table.
        /// Example: with Count 2 and id 5, empty strings fill slots 2 to 4 and slot 5 holds the
        /// symbol.
        /// </summary>
        private void SecurityDefinition(int symbolId, string symbol)
        {
            while (instrumentFromDTCMarketSymbolID.Count <= symbolId)
            {
                instrumentFromDTCMarketSymbolID.Add(String.Empty);
            }
            instrumentFromDTCMarketSymbolID[symbolId] = symbol;
            // Listeners get a copy, so later definitions do not change a list they still read.
            OnSecurityDefinitionResponse(new csSecurityDefinitionResponseEventArgs(new List<string>(instrumentFromDTCMarketSymbolID)));
        }

        /// <summary>
        /// Writes one message as JSON with its null terminator. Without an open connection the
        /// message is dropped.
        /// </summary>
        private void Send(Dictionary<string, object> message)
        {
            byte[] json = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(message));
            byte[] bytes = new byte[json.Length + 1];
            Array.Copy(json, bytes, json.Length);

            lock (sendLock)
            {
                NetworkStream current = stream;
                if (current != null)
                {
                    current.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// The binary ENCODING_REQUEST asking for JSON: Size, Type (16 bits each), ProtocolVersion,
        /// Encoding (32 bits each) and ProtocolType "DTC" with its null, little endian.
        /// </summary>
        private static byte[] EncodingRequest()
        {
            byte[] message = new byte[16];
            BitConverter.GetBytes((ushort)16).CopyTo(message, 0);
            BitConverter.GetBytes((ushort)ENCODING_REQUEST).CopyTo(message, 2);
            BitConverter.GetBytes(PROTOCOL_VERSION).CopyTo(message, 4);
            BitConverter.GetBytes(JSON_ENCODING).CopyTo(message, 8);
            Encoding.ASCII.GetBytes("DTC").CopyTo(message, 12);
            return message;
        }

        private static byte[] ReadExactly(NetworkStream networkStream, int count)
        {
            byte[] bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = networkStream.Read(bytes, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("connection closed");
                }
                read += n;
            }
            return bytes;
        }

        /// <summary>
        /// A numeric field of a decoded JSON message, or unsetValue when the message leaves it out.
        /// </summary>
        private static double GetNumber(Dictionary<string, object> fields, string name, double unsetValue)
        {
            object value;
            if (fields.TryGetValue(name, out value) && value != null)
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return unsetValue;
        }

        /// <summary>
        /// DTC quantities are floating point; sizes here are whole contracts, rounded.
        /// </summary>
        private static ulong ToSize(double quantity)
        {
            return (ulong)Math.Round(quantity);
        }
    }
}
