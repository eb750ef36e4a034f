/*
 * Keeps a binary websocket session with a market data gateway and turns its protobuf messages into
 * .NET events. Callers store credentials with SetCredentials, then call Connect, which runs
 * Initialize, opens the socket and sends the logon once the socket reports it is open. The socket
 * callback only queues raw frames under a lock. A worker thread started by Initialize moves each
 * batch to its own buffer and decodes it while holding the contract mappings lock, dispatching
 * logon results, logoffs, symbol resolutions, user messages, subscription statuses and quotes, and
 * raising one level 1 and one level 2 event per batch. A timer thread watches for silence or a
 * lost login, pings the host and calls ReConnect, which clears all mappings so symbols are
 * resolved again after the next logon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ProtoBuf;
using WebAPI_0;
using WebSocket4Net;
using SuperSocket.ClientEngine;

namespace EvriFen {
    public class csQUAREVIAClient {
		/// <summary>
		/// Used as the prefix of the log line raised when the logon result is NO_ONETIME_PASSWORD,
		/// so subscribers can match that text.
		/// </summary>
		public static string NO_ONETIME_PASSWORD = "NO_ONETIME_PASSWORD";

        //  Class member variables---------------------------------------------
		private System.Threading.Timer heartBeatTimer;
        /// <summary>
        /// Tick interval of the heartbeat timer, and the step added to both counters below on each
        /// tick. It is also the staleness window: a logged-in session with no processed batch for
        /// longer than this is pinged.
        /// </summary>
        private int timerPeriodInSeconds = 10;
		/// <summary>
		/// Counts seconds while logged out. Reaching secondsToAttemptReconnection triggers
		/// ReConnect, which is every sixth tick with 10 and 60.
		/// </summary>
		private int secondsSinceLastServerHeartbeat = 0;
		/// <summary>
		/// Grows by 10 on each failed ping. A later successful ping reconnects only if this had
		/// reached 60, meaning six failed ticks in a row.
		/// </summary>
		private int secondsWithoutInternet = 0;
		
		/// <summary>
		/// Guards secondsSinceLastServerHeartbeat and lastActiveTime, which are written by the
		/// timer thread and the worker thread.
		/// </summary>
		private object reconnectionLogicLock = new Object();
		private int secondsToAttemptReconnection = 60;
		
		/// <summary>
		/// Replaced on every Connect and ReConnect. The Closed handler sets it to null for the
		/// current socket, and the Error handler does so when the socket is not open.
		/// SendClientMessage writes to whatever it refers to at that moment.
		/// </summary>
		private WebSocket4Net.WebSocket webSocket = null;
  
		//  Class data structures for sessions
		private volatile bool m_loggedIn = false;	// this needs to be treated as volatile because it is modified by other threads

        private string sessionToken = String.Empty;
		
        private string username = String.Empty;
        private string password = String.Empty;
        private string oneTimePassword = String.Empty;
        private string webhost = String.Empty;
        private string privateLabel = String.Empty;
		private string clientId = String.Empty;
		private string clientVersion = String.Empty;
		
		/// <summary>
		/// Indexed directly by contract id and padded with empty strings, so index N holds the
		/// symbol requested for contract N. A copy is handed to SecurityDefinitionResponseEvent
		/// subscribers.
		/// </summary>
		public List<string> instrumentFromQUAREVIAContractId;

		/// <summary>
		/// Set by the socket callback after queuing a frame and cleared by the worker when it takes
		/// the batch. The worker polls it every 20 ms.
		/// </summary>
		private volatile bool unprocessedDataExists = false; // needs to be treated as volatile because it is modified by other threads
		private Thread dataProcessingThread; // thread to process the collections of received data
		private volatile bool dataProcessingThreadRunning = true; // needs to be treated as volatile because it is modified by other threads
		/// <summary>
		/// Used only by the worker thread. It is filled from unprocessedMessagesRead under the lock
		/// and cleared at the start of each loop.
		/// </summary>
		private List<byte[]> dataToProcessBuffer;
		/// <summary>
		/// Written by the socket's DataReceived callback and drained by the worker, always under
		/// unprocessedMessagesReadLockObject.
		/// </summary>
		private List<byte[]> unprocessedMessagesRead;
		/// <summary>
		/// Arrival time of the newest queued frame. Every event built from a batch carries this
		/// stamp, and so does lastActiveTime.
		/// </summary>
		private DateTime timeStampOfUnprocessedData;
		private object unprocessedMessagesReadLockObject;
		
		/// <summary>
		/// A copy made in Initialize. Each entry is subscribed again after every successful logon.
		/// </summary>
		private List<string> requestedInstrumentSymbols;
		
		//  Internal collections
        private UInt32 requestId;

        /// <summary>
        /// Pending symbol resolution requests keyed by request id. Failure reports remove their
        /// entry; success reports leave it in place.
        /// </summary>
        private Dictionary<UInt32, string> requestIdToRequestedSymbol;
        /// <summary>
        /// SubscribeToInstrument checks this map to skip resolution for symbols it already knows.
        /// The first contract id stored for a symbol is kept. An unsubscribe confirmation (level
        /// NONE) may remove the entry.
        /// </summary>
        private Dictionary<string, UInt32> requestedSymbolToContractId;
        /// <summary>
        /// Contract id to the symbol first requested for it, filled by InstrumentStaticInfo.
        /// </summary>
        private Dictionary<UInt32, string> contractIdToRequestedSymbol;
        /// <summary>
        /// Contract id to the contract symbol taken from metadata, added on the first successful
        /// subscription status for that contract.
        /// </summary>
        private Dictionary<UInt32, string> idToFullName;
        /// <summary>
        /// Held by DataProcessing around each batch and by ResetContractMappings, so a reconnect
        /// clears the maps between batches and never during one.
        /// </summary>
        private readonly object contractMappingsLock = new object();
	
		//instrument metadata
        private Dictionary<UInt32, InstrumentData> m_Instruments;
		
		/// <summary>
		/// Per-contract record stored in m_Instruments under the contract id. In this class only
		/// Metadata and SubscriptionStatus are assigned, and the depth lists stay empty.
		/// </summary>
		private class InstrumentData {
            string instrumentRequestedName;
            ContractMetadata metadata;
            MarketDataSubscriptionStatus subscriptionStatus;
            MarketSnapshotValues staticData;
            List<Quote> domAsks = new List<Quote>();
            List<Quote> domBids = new List<Quote>();
            Quote bAsk;
            Quote bBid;
            Quote lastTrade;

            public string InstrumentRequestedName {
                get {
                    return instrumentRequestedName;
                }
                set {
                    instrumentRequestedName = value;
                }
            }

            public ContractMetadata Metadata {
                get {
                    return metadata;
                }
                set {
                    metadata = value;
                }
            }

            public MarketDataSubscriptionStatus SubscriptionStatus {
                get {
                    return subscriptionStatus;
                }
                set {
                    subscriptionStatus = value;
                }
            }

            public MarketSnapshotValues StaticData {
                get {
                    return staticData;
                }
                set {
                    staticData = value;
                }
            }

            public List<Quote> DomAsks {
                get {
                    return domAsks;
                }
                set {
                    domAsks = value;
                }
            }

            public List<Quote> DomBids {
                get {
                    return domBids;
                }
                set {
                    domBids = value;
                }
            }

            public Quote BAsk {
                get {
                    return bAsk;
                }
                set {
                    bAsk = value;
                }
            }

            public Quote BBid {
                get {
                    return bBid;
                }
                set {
                    bBid = value;
                }
            }

            public Quote LastTrade {
                get {
                    return lastTrade;
                }
                set {
                    lastTrade = value;
                }
            }
        }


    //  Public constructor.
    public csQUAREVIAClient() {
		// Creates only the lookup collections. The frame buffers, their lock object, the worker
		// thread and the timer are created by Initialize, which Connect calls.
		m_Instruments = new Dictionary<UInt32, InstrumentData>();
        requestIdToRequestedSymbol = new Dictionary<UInt32, string>();
        requestedSymbolToContractId = new Dictionary<string, UInt32>();
        contractIdToRequestedSymbol = new Dictionary<UInt32, string>();
        idToFullName = new Dictionary<UInt32, string>();
		instrumentFromQUAREVIAContractId = new List<string>();
	}

    /// <summary>
    /// Each call starts another worker thread running DataProcessing and replaces the frame
    /// buffers. The heartbeat timer is created only on the first call and reused after that.
    /// </summary>
    public void Initialize(List<string> requestedInstrumentSymbols) {
		// This function must be called before connecting to the QUAREVIA network.

		//Set requested instrument fields
		this.requestedInstrumentSymbols = new List<string>(requestedInstrumentSymbols);

		//Reset time
		lastActiveTime = DateTime.Now;

		//  Create important objects
		unprocessedDataExists = false;
		dataProcessingThreadRunning = true;
		dataToProcessBuffer = new List<byte[]>();
		unprocessedMessagesRead = new List<byte[]>();
		timeStampOfUnprocessedData = DateTime.Now;
		unprocessedMessagesReadLockObject = new Object();
		try {
            dataProcessingThreadRunning = true;
			dataProcessingThread = new Thread(new ThreadStart(DataProcessing));
			// A foreground thread keeps the process alive until DataProcessing returns, so
			// OrderlyQUAREVIAShutdown must clear dataProcessingThreadRunning before exit.
			dataProcessingThread.IsBackground = false;
			dataProcessingThread.Start();
		}
		catch (Exception) {
		}
		

		try {
			if (heartBeatTimer == null) {
				// The first tick comes after 10 seconds and then every 10 seconds. Callbacks run
				// on thread pool threads, so they overlap with the worker and socket threads.
				heartBeatTimer = new System.Threading.Timer(new TimerCallback(heartBeatTimerTick), null, timerPeriodInSeconds * 1000, timerPeriodInSeconds * 1000);
			}
		}
		catch (Exception) {
		}
	}
    
	/// <summary>
	/// With no login, counts up and calls ReConnect once 60 seconds have passed. With a login and
	/// no processed batch in the last 10 seconds, pings the host for up to 2 seconds; a successful
	/// ping after at least 60 seconds of failures reconnects, and any other success just clears the
	/// counter. All exceptions end the tick quietly.
	/// </summary>
	private void heartBeatTimerTick(object stateInfo) {
		try {
			if (m_loggedIn == false) { // not logged in
				
				Boolean attemptReconnection = false;
				
				lock(reconnectionLogicLock) {
					secondsSinceLastServerHeartbeat += timerPeriodInSeconds;
					
					if(secondsSinceLastServerHeartbeat >= secondsToAttemptReconnection) {
						secondsSinceLastServerHeartbeat = 0; //reset
						attemptReconnection = true;
					}
				}
				
				if(attemptReconnection == true) {
					ReConnect();
				}
				
			} else { // logged in
				
				Boolean noRecentContact = false;
				
				// Checks m_loggedIn again because another thread may have cleared it after the
				// outer test.
				if(webSocket == null || m_loggedIn == false) {
					noRecentContact = true;
				}
				
				//Check when last update was
				if(noRecentContact == false) {
					lock(reconnectionLogicLock) {
						// For example, if the last batch was processed 11 seconds ago, its time is
						// earlier than now minus 10 seconds, so the host is pinged.
						if(lastActiveTime < DateTime.Now.AddSeconds(-timerPeriodInSeconds)) {
							noRecentContact = true;
						}
					}
				}
				
				if(noRecentContact == true) {
					//Ping QUAREVIA host - if it succeeds then reconnect, else do nothing
					
					String quareviaHostName = String.Empty;	
					try {
						// Takes the host name after the first "//" of the websocket address, up to
						// any port or path, as the ping target. With no "//" the target stays
						// empty. Ping.Send then throws,
						// and the catch below counts that tick as time without internet.
						int quareviaHostIdx = webhost.IndexOf("//");
						if(quareviaHostIdx >= 0) {
							quareviaHostName = webhost.Substring(quareviaHostIdx + 2);
							int quareviaHostEnd = quareviaHostName.IndexOfAny(new char[] { ':', '/', '?' });
							if(quareviaHostEnd >= 0) {
								quareviaHostName = quareviaHostName.Substring(0, quareviaHostEnd);
							}
						}
					} catch {}
					
					try {  
						System.Net.NetworkInformation.Ping myPing = new System.Net.NetworkInformation.Ping();
						// Blocks this timer callback for up to 2000 ms. A null reply, a
						// non-success status or a thrown exception each add another 10 seconds
						// without internet.
						System.Net.NetworkInformation.PingReply reply = myPing.Send(quareviaHostName, 2000);
						if (reply != null && reply.Status == System.Net.NetworkInformation.IPStatus.Success) {
							
							// Reconnects only after an outage of at least 60 seconds. A shorter
							// gap just clears the counter and keeps the current socket.
							if(secondsWithoutInternet >= secondsToAttemptReconnection) { // Have Internet Connection
								secondsWithoutInternet = 0; //reset
								ReConnect();
							} else {
								secondsWithoutInternet = 0; //reset
							}
							
						} else {
							secondsWithoutInternet += timerPeriodInSeconds;
						}
					}
					catch (Exception) {
						secondsWithoutInternet += timerPeriodInSeconds;
					}
					
				}
				
			}
			
		} catch {}
    }

	
	private DateTime lastActiveTime = DateTime.Now;
	
	/// <summary>
	/// Must run before Connect: Connect reads webhost, and SendLogonMessage reads the other fields
	/// when the socket opens. Values are stored as given, with no checks.
	/// </summary>
	public void SetCredentials(string quareviaUsername, string quareviaPassword, string quareviaOneTimePassword, string quareviaWebhost, string quareviaPrivateLabel, string quareviaClientId, string quareviaClientVersion) {

		try {
	        username = quareviaUsername;
	        password = quareviaPassword;
	        oneTimePassword = quareviaOneTimePassword;
	        webhost = quareviaWebhost;
	        privateLabel = quareviaPrivateLabel;
			clientId = quareviaClientId;
			clientVersion = quareviaClientVersion;
		} catch {}
	}
	
	
	//Event on logon error
	public void SessionError(String errorDesc) {
		DateTime updateTimeStamp = DateTime.Now;
		// Wraps the text in a single-entry LogMessageEvent. It is also called by the socket error
		// handler and for every unsuccessful logon result.
		List<string> messages = new List<string>() { "Logon Error: " + errorDesc };
		OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
	}

    //Event on session stopped
	public void SessionStopped(LoggedOff msg) {
		DateTime updateTimeStamp = DateTime.Now;
		// Reads text_message directly, so msg must not be null; ProcessLoggedOff only passes a
		// logged_off section that is present.
		List<string> messages = new List<string>() { "Session Stopped: " + msg.text_message };
		OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
	}


	// Listen for QUAREVIA Server broadcast of connection
	
	private readonly object connectedEventLock = new object();
	private EventHandler<csConnectedEventArgs> connectedEvent;
	/// <summary>
	/// The delegate field is changed only under its own lock. Raising reads the field without that
	/// lock; see the raiser below.
	/// </summary>
	public event EventHandler<csConnectedEventArgs> ConnectedEvent {
        add {
            lock (connectedEventLock) {
                connectedEvent += value;
            }
        }
        remove {
            lock (connectedEventLock) {
                connectedEvent -= value;
            }
        }
    }
	private void OnConnected(csConnectedEventArgs o) {
        // Copying the field to a local first means a handler removed on another thread after the
        // null check cannot leave a null to invoke. The other raisers below follow the same
        // pattern. Handlers run on whichever thread raises the event.
        EventHandler<csConnectedEventArgs> temp = connectedEvent;
        if (temp != null) 
            temp(this, o);
    }
	
	
	// Listen for QUAREVIA Server broadcast of disconnection
	
	private readonly object disconnectedEventLock = new object();
	private EventHandler<csDisconnectedEventArgs> disconnectedEvent;
	public event EventHandler<csDisconnectedEventArgs> DisconnectedEvent {
        add {
            lock (disconnectedEventLock) {
                disconnectedEvent += value;
            }
        }
        remove {
            lock (disconnectedEventLock) {
                disconnectedEvent -= value;
            }
        }
    }
	private void OnDisconnected(csDisconnectedEventArgs o) {
        EventHandler<csDisconnectedEventArgs> temp = disconnectedEvent;
        if (temp != null) 
            temp(this, o);
    }
	
	
	// Listen for a "Bulk Level 1 Update" Event from the QUAREVIA API
	
	private readonly object bulkLevel1UpdateEventLock = new object();
	/// <summary>
	/// Raised at most once per processed batch, on the worker thread, with best bid, best ask and
	/// trade quotes of positive volume.
	/// </summary>
	private EventHandler<csBulkLevel1UpdateEventArgs> bulkLevel1UpdateEvent;
	public event EventHandler<csBulkLevel1UpdateEventArgs> BulkLevel1UpdateEvent {
        add {
            lock (bulkLevel1UpdateEventLock) {
                bulkLevel1UpdateEvent += value;
            }
        }
        remove {
            lock (bulkLevel1UpdateEventLock) {
                bulkLevel1UpdateEvent -= value;
            }
        }
    }
	private void OnBulkLevel1Update(csBulkLevel1UpdateEventArgs o) {
        EventHandler<csBulkLevel1UpdateEventArgs> temp = bulkLevel1UpdateEvent;
        if (temp != null) 
            temp(this, o);
    }

    // Listen for a "Bulk Level 2 Update" Event from the QUAREVIA API
	
	private readonly object bulkLevel2UpdateEventLock = new object();
	/// <summary>
	/// Raised at most once per processed batch with bid and ask depth quotes, including entries
	/// whose volume became 0.
	/// </summary>
	private EventHandler<csBulkLevel2UpdateEventArgs> bulkLevel2UpdateEvent;
	public event EventHandler<csBulkLevel2UpdateEventArgs> BulkLevel2UpdateEvent {
        add {
            lock (bulkLevel2UpdateEventLock) {
                bulkLevel2UpdateEvent += value;
            }
        }
        remove {
            lock (bulkLevel2UpdateEventLock) {
                bulkLevel2UpdateEvent -= value;
            }
        }
    }
	private void OnBulkLevel2Update(csBulkLevel2UpdateEventArgs o) {
        EventHandler<csBulkLevel2UpdateEventArgs> temp = bulkLevel2UpdateEvent;
        if (temp != null) 
            temp(this, o);
    }
	

	// Listen for a "Security Definition Response" Event of a symbol resolution from the QUAREVIA API
	
	private readonly object securityDefinitionResponseEventLock = new object();
	/// <summary>
	/// Raised by InstrumentStaticInfo with a fresh copy of the contract id to symbol list each time
	/// a new contract is recorded.
	/// </summary>
	private EventHandler<csSecurityDefinitionResponseEventArgs> securityDefinitionResponseEvent;
	public event EventHandler<csSecurityDefinitionResponseEventArgs> SecurityDefinitionResponseEvent {
        add {
            lock (securityDefinitionResponseEventLock) {
                securityDefinitionResponseEvent += value;
            }
        }
        remove {
            lock (securityDefinitionResponseEventLock) {
                securityDefinitionResponseEvent -= value;
            }
        }
    }
	private void OnSecurityDefinitionResponse(csSecurityDefinitionResponseEventArgs o) {
        EventHandler<csSecurityDefinitionResponseEventArgs> temp = securityDefinitionResponseEvent;
        if (temp != null) 
            temp(this, o);
    }


    // Listen for a "Log Update" Event from the QUAREVIA API

    private readonly object logMessageEventLock = new object();
    /// <summary>
    /// Raised from the worker thread, from the timer thread through ReConnect, and from socket
    /// threads through the error handler.
    /// </summary>
    private EventHandler<csLogMessageEventArgs> logMessageEvent;
    public event EventHandler<csLogMessageEventArgs> LogMessageEvent {
        add {
            lock (logMessageEventLock) {
                logMessageEvent += value;
            }
        }
        remove {
            lock (logMessageEventLock) {
                logMessageEvent -= value;
            }
        }
    }
    private void OnLogMessage(csLogMessageEventArgs o) {
        EventHandler<csLogMessageEventArgs> temp = logMessageEvent;
        if (temp != null) 
            temp(this, o);
    }
	
	
	
	//  Method to start QUAREVIA sessions
	public void Connect(List<string> requestedInstrumentSymbols) {
		
		// Starts a new worker thread and timer setup before the socket exists, so frames from the
		// new socket always find a buffer. The logon is sent from webSocket_Opened, not here, and
		// errors here are swallowed.
		Initialize(requestedInstrumentSymbols);
		
		try {
			webSocket = new WebSocket(webhost);
			webSocket.Opened += new EventHandler(webSocket_Opened);
			webSocket.Closed += new EventHandler(webSocket_Closed);
			webSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(webSocket_Error);
			webSocket.DataReceived += new EventHandler<DataReceivedEventArgs>(webSocket_DataReceived);
			webSocket.Open();
		}
		catch {}
	}
	
	/// <summary>
	/// Called by the heartbeat timer and open to callers. It does not call Initialize, so the
	/// existing worker thread and requested symbol list are reused.
	/// </summary>
	public void ReConnect() {

		DateTime updateTimeStamp = DateTime.Now;
		List<string> messages = new List<string>() { "Attempting to reconnect..." };
		OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));

		//Reset collections
		ResetContractMappings();

		//Reconnect
		try {
			// A new socket is created each time. The previous instance is unhooked and closed
			// first.
			WebSocket4Net.WebSocket oldSocket = webSocket;
			if (oldSocket != null) {
				// Removing freshly built delegates works because delegates compare equal by target
				// and method, so events from the old socket no longer reach this client.
				oldSocket.Opened -= new EventHandler(webSocket_Opened);
				oldSocket.Closed -= new EventHandler(webSocket_Closed);
				oldSocket.Error -= new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(webSocket_Error);
				oldSocket.DataReceived -= new EventHandler<DataReceivedEventArgs>(webSocket_DataReceived);
				try {
					oldSocket.Close();
				} catch {}
			}
			webSocket = new WebSocket(webhost);
			webSocket.Opened += new EventHandler(webSocket_Opened);
			webSocket.Closed += new EventHandler(webSocket_Closed);
			webSocket.Error += new EventHandler<SuperSocket.ClientEngine.ErrorEventArgs>(webSocket_Error);
			webSocket.DataReceived += new EventHandler<DataReceivedEventArgs>(webSocket_DataReceived);
			webSocket.Open();
		}
		catch {}
	}

	
	//  Method to log off
	public void Logoff() {
		// Only sends the request. Login state, mappings and DisconnectedEvent change when the
		// server's LoggedOff reply arrives, in ProcessLoggedOff.
		ClientMsg request = new ClientMsg();
		request.logoff = new Logoff();
		SendClientMessage(request);
	}

	//  Method to subscribe to an instrument
	public void SubscribeToInstrument(string instrumentName) {
		//Do not re-subscribe to same instrument
		UInt32 contractId;
		// A known symbol goes straight to a subscription. Otherwise a resolution request is sent
		// under the next request id, and the reply is handled in ProcessInfoReport. After
		// ResetContractMappings, ids start again at 1. This method does not take
		// contractMappingsLock.
		if(requestedSymbolToContractId.ContainsKey(instrumentName)) {	
			contractId = requestedSymbolToContractId[instrumentName];
			SubscribeToInstrumentById(contractId, MarketDataSubscription.Level.TRADES_BBA_DOM);
		} else {

			//  Create a symbolResolutionRequest to send
			requestId++;
			requestIdToRequestedSymbol.Add(requestId, instrumentName);
			SymbolResolutionRequest resRequest = new SymbolResolutionRequest();
			resRequest.symbol = instrumentName;
			InformationRequest request = new InformationRequest();
			request.symbol_resolution_request = resRequest;
			ClientMsg clientMsg = new ClientMsg();
			request.id = requestId;
			clientMsg.information_request.Add(request);
			SendClientMessage(clientMsg);
		}
	}
	
	//  Method for subscribing to an instrument.
    public void SubscribeToInstrumentById(uint instrumentID, MarketDataSubscription.Level level) {

		// The level is sent exactly as given. The server's answer comes back as a
		// MarketDataSubscriptionStatus and is handled in ProcessMarketDataSubscriptionStatus.
		MarketDataSubscription subscription = new MarketDataSubscription();
		subscription.contract_id = instrumentID;

		//This defines real time data we want
		subscription.level = level;
		ClientMsg msg = new ClientMsg();
		msg.market_data_subscription.Add(subscription);
		SendClientMessage(msg);
	}

	//  Method for reporting static data about an instrument.
	public void InstrumentStaticInfo(string requestedSymbol, SymbolResolutionReport report) {
		
		//Do not re-subscribe to same instrument
		if(m_Instruments.ContainsKey(report.contract_metadata.contract_id)) {
			// A contract already recorded is only logged. ProcessInfoReport still sends a
			// subscription for it afterwards.
			DateTime updateTimeStamp = DateTime.Now;
			List<string> messages = new List<string>() { "InstrumentStaticInfo: Instrument " + report.contract_metadata.contract_symbol + " already subscribed" };
			OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
			return;
		}
		
		//Update value-to-string collection
		if (!contractIdToRequestedSymbol.ContainsKey(report.contract_metadata.contract_id)) {
			// Only the first requested symbol is stored for a contract id. A later request that
			// resolves to the same contract leaves the list unchanged and raises no event.
			contractIdToRequestedSymbol.Add(report.contract_metadata.contract_id, requestedSymbol);
			
			try {
				// Pads the list so the id can be used as an index. For example, contract id 5 with
				// a count of 2 appends four empty strings, making the count 6, and then sets index
				// 5. Any exception here is swallowed.
				while(instrumentFromQUAREVIAContractId.Count <= report.contract_metadata.contract_id) {
					instrumentFromQUAREVIAContractId.Add(String.Empty);
				}
				instrumentFromQUAREVIAContractId[(int)report.contract_metadata.contract_id] = requestedSymbol;
				OnSecurityDefinitionResponse(new csSecurityDefinitionResponseEventArgs(new List<string>(instrumentFromQUAREVIAContractId)));
			} catch {
			}
		}
		
		//Add to QUAREVIA API internal collection
		InstrumentData instrument = new InstrumentData();
		instrument.Metadata = report.contract_metadata;
		// Add cannot find a duplicate key here because the early return above already handled
		// recorded contracts.
		m_Instruments.Add(instrument.Metadata.contract_id, instrument);
	}
	
	//  Method for reporting that the third-party program has succesfully subscribed to an instrument.
	public void InstrumentSubscribed(MarketDataSubscriptionStatus status) {
		// Acts only on SUCCESS statuses for recorded contracts. A level NONE status removes the
		// record, but its idToFullName entry stays, because that entry is added first.
		if((status.status_code == MarketDataSubscriptionStatus.StatusCode.SUCCESS) && (m_Instruments.ContainsKey(status.contract_id))) {
			m_Instruments[status.contract_id].SubscriptionStatus = status;
			
			if (!idToFullName.ContainsKey(status.contract_id)) {
				idToFullName.Add(status.contract_id, m_Instruments[status.contract_id].Metadata.contract_symbol);
			}
			
			if ( status.level == MarketDataSubscription.Level.NONE) {
				m_Instruments.Remove(status.contract_id);
			}
			
		}
	}
	
	//  Method for reporting that an instrument symbol did not resolve.
	public void UnresolvedSymbol(string requestedSymbol, InformationReport report) {
		DateTime updateTimeStamp = DateTime.Now;
		
		
		// Produces, for example, "Symbol Error:ABC,not found" for the symbol ABC with report text
		// "not found".
		List<string> messages = new List<string>() { "Symbol Error:" + requestedSymbol + "," + report.text_message };
		OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
	}
	
	//  Method for calling when a websocket has been successfully opend.
	private void webSocket_Opened(Object sender, EventArgs e) {
		// This logon message get sent immediately on a succesful connection to the server.
		SendLogonMessage();
	}
	
	private void webSocket_Closed(Object sender, EventArgs e) {
		// Ignores Closed events from a socket that has already been replaced, so closing the old
		// socket in ReConnect cannot clear the new one. Mappings are not reset here.
		if (!Object.ReferenceEquals(sender, webSocket))
			return;
		webSocket = null;
		m_loggedIn = false;
	}
	
	//  This method responds to an error raised by the websocket.
	protected void webSocket_Error(Object sender, SuperSocket.ClientEngine.ErrorEventArgs e) {
		// An open socket is closed and its Closed handler then clears the reference. Otherwise the
		// reference is dropped at once. With m_loggedIn false, the timer's logged-out path
		// reconnects after 60 seconds.
		if (webSocket != null && webSocket.State == WebSocketState.Open) {
			webSocket.Close();
		} else {
			webSocket = null;
		}
		m_loggedIn = false;
		
		//Handle error
		SessionError(e.Exception.ToString());
		
		//Reset collections
		ResetContractMappings();
	}
	
	//  This method responds to the websocket event when binary data has been received.
	protected void webSocket_DataReceived(object sender, DataReceivedEventArgs e) {
		
		// The time is taken before waiting on the lock, so it reflects when the frame arrived.
		DateTime messageReadTimeStamp = DateTime.Now;

        try {
           lock(unprocessedMessagesReadLockObject) {
			  // The raw bytes are queued as they are. Decoding happens later on the worker thread,
			  // not on the socket's thread.
			  unprocessedMessagesRead.Add(e.Data);
			  timeStampOfUnprocessedData = messageReadTimeStamp;
			  unprocessedDataExists = true;
           }
		} catch {
		}	
	}
	
	/// <summary>
	/// Waits at most about 100 ms (five 20 ms sleeps) for the worker, then continues whether it has
	/// ended or not. With closingApplication false the timer keeps running, so its logged-out path
	/// can still call ReConnect later.
	/// </summary>
	public void OrderlyQUAREVIAShutdown(bool closingApplication) {

		//Shutdown data processing thread
		dataProcessingThreadRunning = false; //Should end itself
		
		//Wait until dataProcessingThread ends (assuming has been started first)
		int waitedMilliseconds = 0;
		try {
			while((dataProcessingThread != null) && (dataProcessingThread.IsAlive) && waitedMilliseconds < 100) {
				Thread.Sleep(20);
				waitedMilliseconds += 20;
			}
		}
		catch {
		}
		
		//Shut down heartbeat timer (assuming it has been started first)
		try {
			if(heartBeatTimer != null) {
				if(closingApplication) {
					heartBeatTimer.Dispose();
				}
			}
		}
		catch {
		}
			
		try {
			// Logoff is sent before Close so the server receives the request, and only while
			// logged in.
			if(webSocket != null && m_loggedIn == true) {
				Logoff();
				webSocket.Close();
			}
		} catch {
		}
			
	}
	

	//  Internal methods
	
	//  This method resets contract mappings containing symbols and static information.
	private void ResetContractMappings() {
		// Monitor locks are reentrant, so this can run from ProcessLoggedOff on the worker thread,
		// which already holds this lock. Resetting requestId to 0 is safe only because the id map
		// is cleared in the same step.
		lock(contractMappingsLock) {
		this.requestId = 0;
		
		this.requestIdToRequestedSymbol.Clear();
		this.requestedSymbolToContractId.Clear();
		this.contractIdToRequestedSymbol.Clear();
		this.idToFullName.Clear();
		
		instrumentFromQUAREVIAContractId.Clear();
		m_Instruments.Clear();
		}
	}

	//  This method closes the current websocket, if there is one.
	private void CloseCurrentWebSocket() {
		// Reads the field once because the Closed handler on another thread may set it to null at
		// any moment.
		WebSocket4Net.WebSocket currentSocket = webSocket;
		if (currentSocket != null) {
			currentSocket.Close();
		}
	}

	//  This method serializes and sends a message to the QUAREVIA gateway server.
	private void SendClientMessage(ClientMsg msg) {
		// Serializes with protobuf-net and sends one binary frame. If there is no socket, the
		// resulting exception is swallowed and the message is lost without notice.
		try	{
		
			byte[] serializedMessage;
			using (var stream = new MemoryStream()) {
				Serializer.Serialize(stream, msg);
				serializedMessage = stream.ToArray();
			}  
			webSocket.Send(serializedMessage, 0, serializedMessage.Length);
		}
		catch (Exception) {
		}
	}

	//  This method calls a function to set up and send the logon message to the QUAREVIA gateway server.
	//  The logon message must be the first message sent after a websocket connection is opened.
	private void SendLogonMessage() {

		try { 
	
			Logon logonMessage = new Logon();
			logonMessage.user_name = username;
			logonMessage.password = password;
			// An empty one-time password is left out of the logon. The private label is left out
			// when it equals "donotuseprivatelabel", ignoring case.
			if(oneTimePassword != String.Empty)
				logonMessage.one_time_password = oneTimePassword;
			if(privateLabel.ToUpper() != "donotuseprivatelabel".ToUpper()) 
				logonMessage.private_label = privateLabel;
			logonMessage.client_id = clientId;
			logonMessage.client_version = clientVersion;

			logonMessage.collapsing_level = RealTimeCollapsing.Level.NONE; //Gets most granular level of data
			logonMessage.drop_concurrent_session = true;
	
			ClientMsg requestMessage = new ClientMsg();
			requestMessage.logon = logonMessage;

			SendClientMessage(requestMessage);

		} catch (Exception) {
		}
	}

	//  This method processes a logon result message from the server.
	private void ProcessLogonResult(LogonResult msg) {
		
		// On SUCCESS sets the login flag, raises ConnectedEvent, then subscribes each requested
		// symbol. The five other handled codes clear the flag, raise SessionError, and log a
		// second line prefixed with the code. Other codes are ignored, and exceptions are
		// swallowed.
		try {
			if (msg.result_code == LogonResult.ResultCode.SUCCESS) {
				m_loggedIn = true;
				sessionToken = msg.session_token;
				OnConnected(new csConnectedEventArgs(DateTime.Now));

                DateTime updateTimeStamp = DateTime.Now;
                List<string> messages = new List<string>() { "SESSION TOKEN: received" };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
				
				//Subscribe to instruments on logon, as they are lost upon disconnection
				for(int i = 0; i < requestedInstrumentSymbols.Count; i++) {
					// After a ReConnect the symbol map is empty, so each symbol goes through
					// resolution again rather than a direct subscription.
					SubscribeToInstrument(requestedInstrumentSymbols[i]);
				}
				
			}
			else if (msg.result_code == LogonResult.ResultCode.FAILURE) {
				m_loggedIn = false;
				SessionError(msg.text_message);
				
                DateTime updateTimeStamp = DateTime.Now;
                List<string> messages = new List<string>() { "LOGON FAILURE: " + msg.text_message };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
			}
			else if(msg.result_code == LogonResult.ResultCode.NO_ONETIME_PASSWORD) {
				m_loggedIn = false;
				SessionError(msg.text_message); 
				
				DateTime updateTimeStamp = DateTime.Now;
                List<string> messages = new List<string>() { NO_ONETIME_PASSWORD + ": "+ msg.text_message };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
			}
			else if(msg.result_code == LogonResult.ResultCode.PASSWORD_EXPIRED) {
				m_loggedIn = false;
				SessionError(msg.text_message); 
				
				DateTime updateTimeStamp = DateTime.Now;
                List<string> messages = new List<string>() { "PASSWORD_EXPIRED: "+ msg.text_message };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
			}
			else if(msg.result_code == LogonResult.ResultCode.CONCURRENT_SESSION) {
				m_loggedIn = false;
				SessionError(msg.text_message); 
				
				DateTime updateTimeStamp = DateTime.Now;
                List<string> messages = new List<string>() { "CONCURRENT_SESSION: "+ msg.text_message };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
			}
			else if(msg.result_code == LogonResult.ResultCode.REDIRECTED) {
				m_loggedIn = false;
				SessionError(msg.text_message); 
				
				DateTime updateTimeStamp = DateTime.Now;
                List<string> messages = new List<string>() { "REDIRECTED: "+ msg.text_message };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
			}
			
		} catch {
		}
	}

	//  This method prcoesses the information message that the session has been terminated.
	private void ProcessLoggedOff(LoggedOff msg) {
		
		// All four reasons close the socket, clear the login flag, log, reset the mappings and
		// raise DisconnectedEvent, in that order. None of them reconnects here; the timer's
		// logged-out path does that 60 seconds later.
		try {
			if(msg.logoff_reason == LoggedOff.LogoffReason.BY_REQUEST) {
				
				CloseCurrentWebSocket();
				m_loggedIn = false;
				SessionStopped(msg);
				ResetContractMappings();
				OnDisconnected(new csDisconnectedEventArgs(DateTime.Now));
				
			} else if(msg.logoff_reason == LoggedOff.LogoffReason.REDIRECTED) {
				CloseCurrentWebSocket();
				m_loggedIn = false;
				SessionStopped(msg);
				ResetContractMappings();
				OnDisconnected(new csDisconnectedEventArgs(DateTime.Now));
				
				DateTime updateTimeStamp = DateTime.Now;
				List<string> messages = new List<string>() { "REDIRECTED: to " + msg.redirect_url };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
				
				// Changed after DisconnectedEvent has been raised. The next ReConnect opens this
				// address, and the heartbeat ping takes its host name from it.
				webhost = msg.redirect_url;
				
			} else if(msg.logoff_reason == LoggedOff.LogoffReason.FORCED) {
				CloseCurrentWebSocket();
				m_loggedIn = false;
				SessionStopped(msg);
				ResetContractMappings();
				OnDisconnected(new csDisconnectedEventArgs(DateTime.Now));   
				
				DateTime updateTimeStamp = DateTime.Now;
				List<string> messages = new List<string>() { "LOGOFF FORCED: " + msg.text_message };
                OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
				
			} else if(msg.logoff_reason == LoggedOff.LogoffReason.REASSIGNED) {
				CloseCurrentWebSocket();
				m_loggedIn = false;
				SessionStopped(msg);
				ResetContractMappings();
				OnDisconnected(new csDisconnectedEventArgs(DateTime.Now)); 
				//After gateway being reassigned, the reconnection is not required.
			}
			

			
		} catch {
		}
	}

	//  This method processes the information report from the server.
	private void ProcessInfoReport(InformationReport report) {

		// Acts only on reports that carry a symbol resolution. Failure codes drop the pending
		// request and log it. SUCCESS records the contract id, keeping the first one per symbol,
		// stores static data and subscribes. An unknown id throws, and ProcessData's catch then
		// skips the rest of that frame.
		switch(report.status_code)
		{
			
			case InformationReport.StatusCode.DROPPED :
			case InformationReport.StatusCode.DISCONNECTED :
			case InformationReport.StatusCode.FAILURE :
			case InformationReport.StatusCode.NOT_FOUND :
				if (report.symbol_resolution_report != null) {
					if(requestIdToRequestedSymbol.ContainsKey(report.id)) {
						string requestedSymbol = requestIdToRequestedSymbol[report.id];
						requestIdToRequestedSymbol.Remove(report.id);
						UnresolvedSymbol(requestedSymbol, report);
					}
				}
			break;
			
			case InformationReport.StatusCode.SUCCESS : 
				if (report.symbol_resolution_report != null)
				{
					if(!requestIdToRequestedSymbol.ContainsKey(report.id))
						throw new Exception("Unknown message id");
						
					string symbol = requestIdToRequestedSymbol[report.id];
					if(!requestedSymbolToContractId.ContainsKey(symbol)) {
						requestedSymbolToContractId.Add(symbol, report.symbol_resolution_report.contract_metadata.contract_id);
					}
					
					// The subscription below is sent even when InstrumentStaticInfo returned early
					// for a contract it had already recorded.
					InstrumentStaticInfo(symbol, report.symbol_resolution_report);
										
					//After symbol resolution success, subscribe to market data.
					SubscribeToInstrumentById(report.symbol_resolution_report.contract_metadata.contract_id, MarketDataSubscription.Level.TRADES_BBA_DOM);
				} 
			break;
			
			case InformationReport.StatusCode.SUBSCRIBED:
			case InformationReport.StatusCode.UPDATE:
			break;
		}
	}

	//  This method processes the user message from the server. (For use in Fault Finding Situations)
	private void ProcessUserMessage(UserMessage userMessage) {
		
		// Each of the three handled types becomes one log event whose first entry is the type
		// label, followed by whichever of source, subject and text are present. Other types are
		// ignored.
		if (userMessage == null)
			return;
		
		try {
			if(userMessage.message_type == UserMessage.MessageType.CRITICAL_ERROR) {
				List<string> messages = new List<string>() { "CRITICAL_ERROR: " };
				
				if (userMessage.source != null)
					messages.Add("SOURCE: " + userMessage.source);
				if (userMessage.subject != null)
					messages.Add("SUBJECT: " + userMessage.subject);
				if (userMessage.text != null)
					messages.Add("TEXT: " + userMessage.text);
	
                OnLogMessage(new csLogMessageEventArgs(DateTime.Now, messages));
			}
			else if(userMessage.message_type == UserMessage.MessageType.INFO)  {
				List<string> messages = new List<string>() { "INFO: " };

				if (userMessage.source != null)
					messages.Add("SOURCE: " + userMessage.source);
				if (userMessage.subject != null)
					messages.Add("SUBJECT: " + userMessage.subject);
				if (userMessage.text != null)
					messages.Add("TEXT: " + userMessage.text);
	
                OnLogMessage(new csLogMessageEventArgs(DateTime.Now, messages));
			}
			else if(userMessage.message_type == UserMessage.MessageType.WARNING) {
				List<string> messages = new List<string>() { "WARNING: " };

				if (userMessage.source != null)
					messages.Add("SOURCE: " + userMessage.source);
				if (userMessage.subject != null)
					messages.Add("SUBJECT: " + userMessage.subject);
				if (userMessage.text != null)
					messages.Add("TEXT: " + userMessage.text);
				
                OnLogMessage(new csLogMessageEventArgs(DateTime.Now, messages));
			}
			
		} catch {
		}
	}

	//  This method processes the market data subscription status message from the server.
	private void ProcessMarketDataSubscriptionStatus(MarketDataSubscriptionStatus status) {

		// Failure codes are only logged, for example "processMarketDataSubscriptionStatus:
		// FAILURE-" followed by the text. On SUCCESS with level NONE, the entry keyed by the
		// metadata contract symbol from idToFullName is removed; Remove does nothing when no entry
		// has that key.
		if (status == null)
			return;

		switch(status.status_code)
		{
			
		case MarketDataSubscriptionStatus.StatusCode.ACCESS_DENIED :
		case MarketDataSubscriptionStatus.StatusCode.DISCONNECTED :  
		case MarketDataSubscriptionStatus.StatusCode.FAILURE :  
		case MarketDataSubscriptionStatus.StatusCode.INVALID_PARAMS :  
			//handle subscription failure

			DateTime updateTimeStamp = DateTime.Now;
			List<string> messages = new List<string>() { "processMarketDataSubscriptionStatus: " + status.status_code.ToString() + "-" + status.text_message };
            OnLogMessage(new csLogMessageEventArgs(updateTimeStamp, messages));
 
			break;
		
		case MarketDataSubscriptionStatus.StatusCode.SUCCESS :  
			//handle subscription success
			if(status.level == MarketDataSubscription.Level.NONE) {
				if (idToFullName.ContainsKey(status.contract_id)) {
					String contractName = idToFullName[status.contract_id];				
					requestedSymbolToContractId.Remove(contractName);
				}
			}
			
			InstrumentSubscribed(status);
			break;
			}
	}
	
	
	//  This method serves as the processing event handler for the messages received from the queue.
	private void DataProcessing() {
		// Polls every 20 ms while idle and returns once dataProcessingThreadRunning is cleared,
		// dropping anything still queued. Each batch is processed with contractMappingsLock held,
		// so event handlers run on this thread inside that lock.
		while (dataProcessingThreadRunning == true) {
			
			//Clear the local buffer
			dataToProcessBuffer.Clear();
			
			//Wait until unprocessed data exists
			while(unprocessedDataExists == false) {
				
				Thread.Sleep(20); //Ensure does not hog resources
				if(dataProcessingThreadRunning == false)
					return;
			}

			DateTime timeOfDataUpdate = DateTime.Now;

			 try {
				lock(unprocessedMessagesReadLockObject) {
					// Swap the shared buffers with processing event buffers
					dataToProcessBuffer.AddRange(unprocessedMessagesRead);
					timeOfDataUpdate = timeStampOfUnprocessedData;
					
					// Clear the read buffers and reset flags.
					unprocessedMessagesRead.Clear();
					unprocessedDataExists = false;
				}
			} catch { 
			}
			
			lock(contractMappingsLock) {
				ProcessData(timeOfDataUpdate, dataToProcessBuffer);
			}
			
		}
	}
	
	/// <summary>
	/// Decodes each frame on its own, and a failure skips only that frame. Sections are handled in
	/// a fixed order: logon, logoff, info reports, user messages, subscription statuses, then
	/// quotes. BID and ASK go to level 2, with a null or zero volume sent as 0. BESTBID, BESTASK
	/// and TRADE go to level 1 only with positive volume. The fourth csQuote argument is true for
	/// bids and the fifth only for trades, and prices are passed unscaled.
	/// </summary>
	private void ProcessData(DateTime timeOfUpdate, List<byte[]> dataToProcess) {
		
		List<csQuote> L1updates = new List<csQuote>();
		List<csQuote> L2updates = new List<csQuote>();
		
        for (int i = 0; i < dataToProcess.Count; i++) {
        	try {
	            if (dataToProcess[i] != null) {

					var stream = new MemoryStream(dataToProcess[i]);
					ServerMsg serverMessage = Serializer.Deserialize<ServerMsg>(stream);
					
					if (serverMessage.logon_result != null) {
						ProcessLogonResult(serverMessage.logon_result);
					}
					
					if (serverMessage.logged_off != null) {
						ProcessLoggedOff(serverMessage.logged_off);
					}
				
					if (serverMessage.information_report.Count > 0) {
						foreach(InformationReport infoReport in serverMessage.information_report) {
							ProcessInfoReport(infoReport);
						}
					}
					
					if (serverMessage.user_message.Count > 0) {
						foreach(UserMessage userMessage in serverMessage.user_message) {
							ProcessUserMessage(userMessage);
						}
					}
					
					if (serverMessage.market_data_subscription_status.Count > 0) {
						foreach(MarketDataSubscriptionStatus status in serverMessage.market_data_subscription_status) {
							ProcessMarketDataSubscriptionStatus(status);
						}
					}
					
					if (serverMessage.real_time_market_data.Count > 0) {
						foreach(RealTimeMarketData update in serverMessage.real_time_market_data) {
							if (update.quote != null) {
								List<Quote> quoteBulk = update.quote;
								uint id = update.contract_id;
								
								for (int j = 0; j < quoteBulk.Count; j++) {
									Quote tmpQuote = quoteBulk[j];
									Quote.Type quoteType = tmpQuote.type;
									if (quoteType == Quote.Type.BID) {
										if (tmpQuote.volume == null || tmpQuote.volume == 0) {
											csQuote newQuote = new csQuote(id, tmpQuote.price, 0, true, false);
											L2updates.Add(newQuote);
										} else {
											csQuote newQuote = new csQuote(id, tmpQuote.price, tmpQuote.volume.Value, true, false);
											L2updates.Add(newQuote);
										}
									} else if (quoteType == Quote.Type.ASK) {
										if (tmpQuote.volume == null || tmpQuote.volume == 0) {
											csQuote newQuote = new csQuote(id, tmpQuote.price, 0, false, false);
											L2updates.Add(newQuote);
										} else {
											csQuote newQuote = new csQuote(id, tmpQuote.price, tmpQuote.volume.Value, false, false);
											L2updates.Add(newQuote);
										}
									} else if (quoteType == Quote.Type.BESTBID) {
										if (tmpQuote.volume != null && tmpQuote.volume > 0) {
											csQuote newQuote = new csQuote(id, tmpQuote.price, tmpQuote.volume.Value, true, false);
											L1updates.Add(newQuote);
										}
									} else if (quoteType == Quote.Type.BESTASK) {
										if (tmpQuote.volume != null && tmpQuote.volume > 0) {
											csQuote newQuote = new csQuote(id, tmpQuote.price, tmpQuote.volume.Value, false, false);
											L1updates.Add(newQuote);
										}
									} else if (quoteType == Quote.Type.TRADE) {
										if (tmpQuote.volume != null && tmpQuote.volume > 0) {
											csQuote newQuote = new csQuote(id, tmpQuote.price, tmpQuote.volume.Value, false, true);
											L1updates.Add(newQuote);
										}
									}
								}
							}
						}
					}
				}
				
			} catch {}
		}
		
		// Level 1 is raised before level 2. Both use the arrival time of the batch's newest frame,
		// and an empty list raises nothing.
		if (L1updates.Count > 0) {
			OnBulkLevel1Update(new csBulkLevel1UpdateEventArgs(timeOfUpdate, L1updates));
		}
		
		if (L2updates.Count > 0) {
			OnBulkLevel2Update(new csBulkLevel2UpdateEventArgs(timeOfUpdate, L2updates));
		}
		
		// Updated after every batch, even one without quotes, which keeps the heartbeat from
		// pinging while any messages are arriving.
		lock(reconnectionLogicLock) {
			lastActiveTime = timeOfUpdate;
		}
		
	}
	
	
	/// <summary>
	/// Parses with the current culture, divides by the contract's price scale, and truncates toward
	/// zero. For example, "1234" with scale 0.25 gives 4936. Null or empty input gives 0, and an
	/// unrecorded contract id throws KeyNotFoundException.
	/// </summary>
	private int getIntPriceFromString(uint contractId, string str) {
		double price = 0;
			
		if (!String.IsNullOrEmpty(str)) {
			price = double.Parse(str);
			price = price / m_Instruments[contractId].Metadata.correct_price_scale;
		}
		
		return (int)price;
	}
	
	/// <summary>
	/// Does the opposite of getIntPriceFromString by multiplying: "4936" with scale 0.25 gives
	/// 1234.0. Empty input gives 0, and an unrecorded contract id throws.
	/// </summary>
	public double getDoublePriceFromString(uint contractId, string str) {
		double price = 0;
		
		if (!String.IsNullOrEmpty(str)) {
			price = double.Parse(str);
			price = price * m_Instruments[contractId].Metadata.correct_price_scale;
		}
		
		return price;
	}
}
}
