/*
 * Starts a market-data session for the selected platform and repoints the depth window when its
 * instrument changes. HFFPipeServerStart checks the license flag, calls Method0, and builds the
 * pipe timestamp template. It then runs HFFInitializePlotVariables, which creates the error log
 * and lock, the shared plot structures, the per-platform level 2 lists, the byte buffers and the
 * resumed file sequence numbers. Only when that succeeds does it start the download timer and open
 * the platform connection. Many steps sit in empty catch blocks, so a failing step is skipped and
 * later steps still run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Media;
using System.Management;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using DataAccess;
using ZedGraph;

namespace DorvoTec
{
	public partial class frmTimeSeriesAnalysis : Form
	{
		/// <summary>
		/// Repoints the depth form to the instrument chosen in the combo box. The combo index is
		/// used directly on the parallel lists of tickers, tick sizes and current depth, so those
		/// lists must share one ordering. The form's title becomes the ticker followed by " Depth".
		/// Any exception is ignored, which leaves the form as it was.
		/// </summary>
		private void iqFeedFormMarketDepth_InstrumentChanged(object sender, EventArgs e)
		{
			try
			{
				int selectedIndex = ((ComboBox)sender).SelectedIndex;
				
				if (selectedIndex < iqFeedInstrumentsSubscribedExchangeTicker.Count)
				{
					iqFeedFormMarketDepth.Text = iqFeedInstrumentsSubscribedExchangeTicker[selectedIndex] + " Depth";
					
					iqFeedFormMarketDepth.Initialize(iqFeedInstrumentsTickSize[selectedIndex], 0, iqFeedCurrentDepth[selectedIndex]);
				}
			}
			catch {}
		}
		
		/// <summary>
		/// Starts the data connection for the chosen platform: prepares shared buffers and plot
		/// state, then connects to NinjaTrader over a pipe, IQFeed over sockets, Sierra Chart over
		/// DTC or QUAREVIA through its client.
		/// </summary>
		public void HFFPipeServerStart()
		{
			// Nothing is set up or connected unless hffGoAhead is true; the user only sees a
			// message box.
			if (!hffGoAhead)
			{
				MessageBox.Show(this, "The connection to data cannot be established. Is your license expired?", string.Empty, MessageBoxButtons.OK);
				return;
			}
			
			int result = 0;
			
			try
			{
				// The result of Method0 is only logged, after initialization; an exception here
				// leaves it at 0.
				result = Method0();
			}
			catch {}

			// When live plotting is paused, the pause menu handler is run with null sender and
			// arguments before the buffers are rebuilt.
			if (checkBoxPauseLivePlot.Checked)
			{
				logTabPageContextMenuStripPauseLivePlot_Click(null, null);
			}
			
			// Byte values of the characters '1' and '2' are computed once and kept in fields, so
			// pipe data can be compared a byte at a time.
			ninjaTraderLevel1TypeASCIIByte = ascii.GetBytes("1")[0];
			ninjaTraderLevel2TypeASCIIByte = ascii.GetBytes("2")[0];

			hffTempNinjaTraderBytesToAddToBuffer = new List<byte>();
			
			// The 11-byte timestamp template starts with '2' and '~' and ends with ';'. Bytes 2
			// through 9 stay zero and are not set in this file.
			hffPipeTimeStampHelpArray = ascii.GetBytes("2~;");
			
			hffPipeTimeStampMessage = new byte[11];
			
			hffPipeTimeStampMessage[0] = hffPipeTimeStampHelpArray[0]; hffPipeTimeStampMessage[1] = hffPipeTimeStampHelpArray[1];
			hffPipeTimeStampMessage[10] = hffPipeTimeStampHelpArray[2];
			
			// This must run before the next line: it creates a new iqFeedErrorMessages list, so
			// the Method0 result becomes an entry in the fresh log.
			bool initializePlotVariablesResult = HFFInitializePlotVariables();
			
			iqFeedErrorMessages.Add("HFFHelper method0 result: " + result.ToString());

			// When initialization fails, the timer is never started and no connection is
			// attempted.
			if (!initializePlotVariablesResult)
			{
				hffConnectionToPlatformDataAttempted = false;

				return;
			}

			// The plots are built: from here on the timer takes what each platform queues.
			m_download_frequency_Timer.Start();

			UpdateTextBoxHandler stat = new UpdateTextBoxHandler(UpdateTextBox);

			// Status updates go through Invoke because this method writes to form controls.
			this.Invoke(stat, new object[] {textBoxHFFConnectionStatus, "Connecting..."});
			
			// The flag is cleared for every platform. The IQFeed, SierraChart and QUAREVIA
			// branches set it again, but the NinjaTrader branch does not.
			hffConnectionToPlatformDataAttempted = false;
			
			if (hffPlatformToConnectTo == HFFPlatformToConnectTo.NinjaTrader)
			{
				// A new 10,000,000-byte buffer is allocated on each start, before the pipe
				// listener begins.
				hffPipeServerInstanceBuffer = new byte[10000000];

				HFFListenToPipeConnection();
			}
			
			if (hffPlatformToConnectTo == HFFPlatformToConnectTo.IQFeed)
			{
				try
				{
					// Login details are read before the launch, and both downloads start before
					// any commands are sent on their sockets.
					GetIQFeedLoginInfo();

					LaunchIQFeed();

					// The attempt flag is set before the level 1 socket is known to be connected.
					hffConnectionToPlatformDataAttempted = true;

					UpdateTextBoxHandler updateTextBox = new UpdateTextBoxHandler(UpdateTextBox);

					this.Invoke(updateTextBox, new object[] {textBoxHFFConnectionStatus, "Attempting connection..."});

					StartLevel1Download();

					StartLevel2Download();

					int hffTempLengthOfWait = 0;

					// This blocks until another thread sets iqFeedLevel1Connected. The loop has no
					// timeout, and the count of 5 ms sleeps is the only measure of the wait.
					while (!iqFeedLevel1Connected)
					{
						hffTempLengthOfWait++;

						Thread.Sleep(5);
					}

					try
					{
						// The logged time is the number of loop passes times 5, so 40 passes
						// report 200 milliseconds. Sleep can run longer than 5 ms, so this is not
						// measured elapsed time.
						lock (iqFeedLockObject) { iqFeedErrorMessages.Add("Connecting to Level1 server took: " + (hffTempLengthOfWait * 5).ToString() + " milliseconds."); }
					}
					catch {}

					// Live plotting is unpaused here, and the tab's context menu check mark is set
					// to match.
					checkBoxPauseLivePlot.Checked = false;

					((ToolStripMenuItem)tabPage8.ContextMenuStrip.Items[0]).Checked = checkBoxPauseLivePlot.Checked;

					UpdateTextBoxHandler updateTextBox3 = new UpdateTextBoxHandler(UpdateTextBox);

					this.Invoke(updateTextBox3, new object[] {textBoxHFFConnectionStatus, "Connected"});

					try
					{
						UpdateListBoxLogsHandler updateListBoxLogs = new UpdateListBoxLogsHandler(UpdateListBoxLogs);

						this.Invoke(updateListBoxLogs, new object[] {"Connected..."});
					}
					catch {}

					// The same protocol command bytes are sent to the admin socket, the level 1
					// socket and later the level 2 socket. Each send has its own try block, so one
					// failed send does not stop the sends after it.
					string setProtocolMessage = "S,SET PROTOCOL," + iqFeedProtocolVersion + "\r\n";
					
					byte[] setProtocolMessageBinary = ascii.GetBytes(setProtocolMessage);

					try
					{
						iqFeedAdminSocket.Send(setProtocolMessageBinary, setProtocolMessageBinary.Length, SocketFlags.None);
					}
					catch (Exception exc)
					{
						try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
					}

					try
					{
						iqFeedLevel1Socket.Send(setProtocolMessageBinary, setProtocolMessageBinary.Length, SocketFlags.None);
					}
					catch (Exception exc)
					{
						try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
					}

					try
					{
						// Sets which request and error categories are logged, sent on the level 1
						// socket only.
						string logMessage = "S,SET LOG LEVELS,L1Request,L1Error,L2Request,L2Error,LookupRequest,LookupError\r\n";
						
						byte[] logMessageBinary = ascii.GetBytes(logMessage);
						
						iqFeedLevel1Socket.Send(logMessageBinary, logMessageBinary.Length, SocketFlags.None);
					}
					catch (Exception exc)
					{
						try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
					}

					try
					{
						string updateFieldsMessage = string.Empty;
						
						// The field list depends on the protocol version. If iqFeedProtocolVersion
						// matches neither constant, the empty string is encoded and a zero-length
						// send is made.
						if (iqFeedProtocolVersion == iqFeedProtocolVersion_4_9)
						{
							updateFieldsMessage = "S,SELECT UPDATE FIELDS,Symbol,Last,Total Volume,Incremental Volume,Bid,Ask,Bid Size,Ask Size,Tick,Last Trade Time,TickID\r\n";
						}
						if (iqFeedProtocolVersion == iqFeedProtocolVersion_5_0)
						{
							updateFieldsMessage = "S,SELECT UPDATE FIELDS,Symbol,Most Recent Trade,Total Volume,Most Recent Trade Size,Bid,Ask,Bid Size,Ask Size,Tick,Most Recent Trade TimeMS,TickID,Bid TimeMS,Ask TimeMS,Message Contents\r\n";
						}

						byte[] updateFieldsMessageBinary = ascii.GetBytes(updateFieldsMessage);

						iqFeedLevel1Socket.Send(updateFieldsMessageBinary, updateFieldsMessageBinary.Length, SocketFlags.None);
					}
					catch (Exception exc)
					{
						try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
					}

					// Each subscribed symbol is sent as "w" plus the symbol plus CRLF. A failed
					// send for one symbol is logged and the loop moves on to the next.
					for (int i = 0; i < iqFeedInstrumentsSubscribed.Count; i++)
					{
						try
						{
							string watchMessage = "w" + iqFeedInstrumentsSubscribed[i] + "\r\n";
							
							byte[] watchMessageBinary = ascii.GetBytes(watchMessage);
							
							iqFeedLevel1Socket.Send(watchMessageBinary, watchMessageBinary.Length, SocketFlags.None);
						}
						catch (Exception exc)
						{
							try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
						}
					}

					// Level 2 commands wait for their own connection flag, using the same untimed
					// 5 ms polling as level 1.
					hffTempLengthOfWait = 0; while (!iqFeedLevel2Connected) {hffTempLengthOfWait++; Thread.Sleep(5);}

					try { lock (iqFeedLockObject) { iqFeedErrorMessages.Add("Connecting to Level2 server took: " + (hffTempLengthOfWait * 5).ToString() + " milliseconds."); }} catch {}

					try
					{
						iqFeedLevel2Socket.Send(setProtocolMessageBinary, setProtocolMessageBinary.Length, SocketFlags.None);
					}
					catch (Exception exc)
					{
						try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
					}

					// The same watch command list is repeated on the level 2 socket, in the same
					// order.
					for (int i = 0; i < iqFeedInstrumentsSubscribed.Count; i++)
					{
						try
						{
							string watchMessage = "w" + iqFeedInstrumentsSubscribed[i] + "\r\n";
							
							byte[] watchMessageBinary = ascii.GetBytes(watchMessage);
							
							iqFeedLevel2Socket.Send(watchMessageBinary, watchMessageBinary.Length, SocketFlags.None);
						}
						catch (Exception exc)
						{
							try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
						}
					}

					try
					{
						UpdateListBoxLogsHandler updateListBoxLogs = new UpdateListBoxLogsHandler(UpdateListBoxLogs);

						this.Invoke(updateListBoxLogs, new object[] {"Done starting IQ Feed data..."});
					}
					catch {}
				}
				catch {}
			}

		    if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
		    {
				// Sierra Chart and QUAREVIA set the attempt flag before their connection is confirmed;
				// connect and disconnect events report the outcome.
				hffConnectionToPlatformDataAttempted = true;


                // The update and ticker-lookup lists and their lock are created before the client
                // exists. A new session therefore never sees lists left over from an earlier one.
                sierraLevel1PlotBytesRead = new List<DTCProtocol.csBulkLevel1UpdateEventArgs>();
                sierraLevel2PlotBytesRead = new List<DTCProtocol.csBulkLevel2UpdateEventArgs>();
                sierraLevel1UpdatesToProcess = new List<DTCProtocol.csBulkLevel1UpdateEventArgs>();
                sierraLevel2UpdatesToProcess = new List<DTCProtocol.csBulkLevel2UpdateEventArgs>();
                sierraTickerFromID = new List<string>();
                sierraTickerFromIDLock = new object();
                sierraIDToTicker = new List<string>();

				// Every handler is attached before Connect, so no event can be raised before
				// something is listening for it.
				sierraDTCClient = new DTCProtocol.csClient(sierraPortNumber);

				sierraDTCClient.BulkLevel1UpdateEvent += sierraDTCClient_BulkLevel1UpdateEvent;

				sierraDTCClient.BulkLevel2UpdateEvent += sierraDTCClient_BulkLevel2UpdateEvent;

				sierraDTCClient.ConnectedEvent += sierraDTCClient_ConnectedEvent;

				sierraDTCClient.DisconnectedEvent += sierraDTCClient_DisconnectedEvent;

				sierraDTCClient.SecurityDefinitionResponseEvent += sierraDTCClient_SecurityDefinitionResponseEvent;

				sierraDTCClient.Connect(false);
		    }

		    if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
		    {
				hffConnectionToPlatformDataAttempted = true;

                // These mirror the SierraChart lists, plus a map from instrument name to byte
                // array.
                quareviaLevel1PlotBytesRead = new List<EvriFen.csBulkLevel1UpdateEventArgs>();
                quareviaLevel2PlotBytesRead = new List<EvriFen.csBulkLevel2UpdateEventArgs>();
                quareviaLevel1UpdatesToProcess = new List<EvriFen.csBulkLevel1UpdateEventArgs>();
                quareviaLevel2UpdatesToProcess = new List<EvriFen.csBulkLevel2UpdateEventArgs>();
                quareviaTickerFromID = new List<string>();
                quareviaTickerFromIDLock = new object();
                quareviaIDToTicker = new List<string>();
                quareviaInstrumentToAsciiBytes = new Dictionary<string, byte[]>();


                quareviaClient = new EvriFen.csQUAREVIAClient();

                // Credentials have to be set on the new client before Connect is called below.
                quareviaClient.SetCredentials(quareviaUsername, quareviaPassword, quareviaOneTimePassword, quareviaWebhost, quareviaPrivateLabel, quareviaClientId, quareviaClientVersion);

				quareviaClient.ConnectedEvent += quareviaClient_ConnectedEvent;

				quareviaClient.DisconnectedEvent += quareviaClient_DisconnectedEvent;

				quareviaClient.BulkLevel1UpdateEvent += quareviaClient_BulkLevel1UpdateEvent;

				quareviaClient.BulkLevel2UpdateEvent += quareviaClient_BulkLevel2UpdateEvent;

				quareviaClient.SecurityDefinitionResponseEvent += quareviaClient_SecurityDefinitionResponseEvent;

				quareviaClient.LogMessageEvent += quareviaClient_LogMessageEvent;

				// The QUAREVIA client receives the subscription list at connect time rather than
				// through later watch commands.
				quareviaClient.Connect(iqFeedInstrumentsSubscribed);

		    }
		}
		
		/// <summary>
		/// Prepares everything the connection needs and returns false only when the live plot fails
		/// to initialize or the NinjaTrader instrument file lacks a subscribed symbol. An exception
		/// caught by the outer handler is logged, and the method still returns true.
		/// </summary>
		private bool HFFInitializePlotVariables()
		{
			try
			{
				// The error lists and the lock object are created anew on each call. Messages from
				// an earlier session are dropped, and code that still holds the old lock object no
				// longer shares it with new code.
				iqFeedStartAttempted = true;
				
				iqFeedErrorMessages = new List<string>();

				iqFeedErrorMessagesToWrite = new List<string>();
				
				iqFeedLockObject = new object();
				
				try
				{
					UpdateListBoxLogsHandler updateListBoxLogs = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
	
					this.Invoke(updateListBoxLogs, new object[] {"Initilizing data feed..."});
				}
				catch {}
				
				// For the test version, the five storage folder paths are switched to Temp_5_0
				// subfolders. The level 1 parsing settings are also changed: entry length 15,
				// indicator index 14, and the letter codes "Q", "C", "b" and "a".
				if (ninjaTraderVersion == ninjaTraderTestVersion)
				{
					TradingRelated.csUtilities.iqFeedRawBinaryLevel1FolderPath = TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + @"TickDataStorage\IQFeedData\RawBinary\Temp_5_0\Level1\";

					TradingRelated.csUtilities.iqFeedRawBinaryLevel2FolderPath = TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + @"TickDataStorage\IQFeedData\RawBinary\Temp_5_0\Level2\";

					TradingRelated.csUtilities.iqFeedLevel1BinaryFolderPath = TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + @"TickDataStorage\IQFeedData\Binary\Temp_5_0\Level1\";

					TradingRelated.csUtilities.iqFeedLevel2BinaryFolderPath = TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + @"TickDataStorage\IQFeedData\Binary\Temp_5_0\Level2\";

					TradingRelated.csUtilities.iqFeedTimeAndSalesBinaryFolderPath = TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + @"TickDataStorage\IQFeedData\Binary\Temp_5_0\TimeAndSales\";

					iqFeedLevel1PriceEntryLength = 15;

					iqFeedLevel1BidAskTradeIndicatorIndex = 14;

					iqFeedPriceEntry = "Q";

					iqFeedTradeEntry = "C";

					iqFeedBidEntry = "b";

					iqFeedAskEntry = "a";
				}
				
				// Runs for every platform. The level 2 lists built below take one entry per
				// element of iqFeedLevel2Updates, so that list must exist first.
				bool initializeIQFeedResult = HFFInitializeIQFeedLivePlot();

				if (!initializeIQFeedResult)
				{
					UpdateTextBoxHandler stat2 = new UpdateTextBoxHandler(UpdateTextBox);
	
					this.Invoke(stat2, new object[] {textBoxHFFConnectionStatus, "Not Launched"});

					return false;
				}

				if (hffPlatformToConnectTo == HFFPlatformToConnectTo.NinjaTrader)
				{
					// NinjaTrader shares the same instrument-to-index map object, not a copy, so
					// both names resolve an instrument to the same index.
					ninjaTraderInstrumentToIndex = iqFeedInstrumentToIndex;
					
					// One empty one-side list is created per level 2 update list, so the indexes
					// line up with iqFeedLevel2Updates.
					ninjaTraderLevel2UpdateOneSide = new List<List<TradingRelated.csLevel2UpdateOneSide>>();
					
					foreach (List<TradingRelated.csLevel2Update> temp in iqFeedLevel2Updates)
					{
						ninjaTraderLevel2UpdateOneSide.Add(new List<TradingRelated.csLevel2UpdateOneSide>());
					}
					
					// The instrument list file sits under the user's Documents folder. Its lines
					// are trimmed so that stray whitespace does not cause a Contains mismatch.
					string ninjaTraderInstrumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DorvoTec\\NinjaTrader\\Instruments.txt";
					
					List<string> ninjaTraderInstruments = DataAccess.csIO.ReadFile(ninjaTraderInstrumentsPath);
					
					for (int i = 0; i < ninjaTraderInstruments.Count; i++)
					{
						ninjaTraderInstruments[i] = ninjaTraderInstruments[i].Trim();
					}
					
					// The first subscribed symbol not found in the file triggers the failure path.
					// The current list is written, every open time frame form and the depth form
					// are hidden, the button turns red, and the user is asked to reload the
					// indicator.
					for (int i = 0; i < iqFeedInstrumentsSubscribed.Count; i++)
					{
						if (!ninjaTraderInstruments.Contains(iqFeedInstrumentsSubscribed[i]))
						{
							DataAccess.csIO.WriteToFile(ninjaTraderInstrumentsPath, iqFeedInstrumentsSubscribed, true);
							
							// Loops over time frames, then subscribed instruments, then the form
							// array for each pair. A disposed form is skipped.
							for (int i2 = 0; i2 < iqFeedTimeFramesInSeconds.Count; i2++)
							{
								for (int j = 0; j < iqFeedInstrumentsSubscribed.Count; j++)
								{
									for (int k = 0; k < iqFeedCurrentTimeFrameForm[i2][j].Length; k++)
									{
   										if (!iqFeedCurrentTimeFrameForm[i2][j][k].IsDisposed)
   										{
   											iqFeedCurrentTimeFrameForm[i2][j][k].Visible = false;
   										}
									}
								}
							}
										
							if (iqFeedFormMarketDepth != null)
							{
								iqFeedFormMarketDepth.Visible = false;
							}
							
							UpdateTextBoxHandler stat2 = new UpdateTextBoxHandler(UpdateTextBox);
	
							this.Invoke(stat2, new object[] {textBoxHFFConnectionStatus, "Initilization failed"});
							
							buttonHFFConnectToPlatformData.BackColor = Color.Red;
							
							System.Windows.Forms.MessageBox.Show("To subscribe to all requested instruments, NinjaTrader indicator 'HFFNinjaTraderData' needs to be removed from the chart and added back. Please attempt to connect again after completing this step.");
							
							return false;
						}
					}
					
					// When every symbol is already listed, the subscribed list is still written
					// before setup continues.
					DataAccess.csIO.WriteToFile(ninjaTraderInstrumentsPath, iqFeedInstrumentsSubscribed, true);
				}

                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
                {
                    // Same alignment rule as the NinjaTrader lists: one list per element of
                    // iqFeedLevel2Updates.
                    sierraLevel2UpdateOneSide = new List<List<TradingRelated.csLevel2UpdateOneSide>>();

					foreach (List<TradingRelated.csLevel2Update> temp in iqFeedLevel2Updates)
					{
						sierraLevel2UpdateOneSide.Add(new List<TradingRelated.csLevel2UpdateOneSide>());
					}
                }

                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
                {
                   quareviaLevel2UpdateOneSide = new List<List<TradingRelated.csLevel2UpdateOneSide>>();

                    foreach (List<TradingRelated.csLevel2Update> temp in iqFeedLevel2Updates)
                    {
                        quareviaLevel2UpdateOneSide.Add(new List<TradingRelated.csLevel2UpdateOneSide>());
                    }
                }

                newLineASCIIByte = ascii.GetBytes("\n")[0];
				
				iqFeedLevel1TimeStampHelpArray = ascii.GetBytes("2~;");
				
				// The level 1 template has the same 11-byte layout as the pipe template. The level
				// 2 template is filled in place, so its array must already be at least 11 bytes
				// long.
				iqFeedLevel1TimeStampMessage = new byte[11];
				
				iqFeedLevel1TimeStampMessage[0] = iqFeedLevel1TimeStampHelpArray[0]; iqFeedLevel1TimeStampMessage[1] = iqFeedLevel1TimeStampHelpArray[1];
				iqFeedLevel1TimeStampMessage[10] = iqFeedLevel1TimeStampHelpArray[2];

				iqFeedLevel2TimeStampMessage[0] = iqFeedLevel1TimeStampHelpArray[0]; iqFeedLevel2TimeStampMessage[1] = iqFeedLevel1TimeStampHelpArray[1];
				iqFeedLevel2TimeStampMessage[10] = iqFeedLevel1TimeStampHelpArray[2];

				// Capacity is 1.2 times the level 1 byte limit, rounded down. A limit of 1,000,000
				// gives 1,200,000 bytes for each of the four read and write lists. This only
				// reserves space and does not cap growth.
				int bufferLimit = Convert.ToInt32(Math.Floor(1.2 * iqFeedLevel1BufferByteLimit));
				
				iqFeedLevel1BytesRead = new List<byte>(bufferLimit);
	
				iqFeedLevel1BytesToWrite = new List<byte>(bufferLimit);
				
				iqFeedLevel1PartialMessage = new List<byte>(10000);
				
				iqFeedLevel1BytesToAddToBytesReadBuffer = new List<byte>(100000);

				iqFeedLevel2BytesRead = new List<byte>(bufferLimit);
	
				iqFeedLevel2BytesToWrite = new List<byte>(bufferLimit);
				
				iqFeedLevel2PartialMessage = new List<byte>(10000);
				
				iqFeedLevel2BytesToAddToBytesReadBuffer = new List<byte>(100000);

				// Both folder dates start at the current time, and the end-of-day processing date
				// starts equal to them.
				iqFeedLevel1CurrentFolderDate = DateTime.Now;
				
				iqFeedLevel1FolderToProcessEndOfDayDataDate = iqFeedLevel1CurrentFolderDate;
				
				iqFeedLevel2CurrentFolderDate = DateTime.Now;
				
				iqFeedLevel2FolderToProcessEndOfDayDataDate = iqFeedLevel2CurrentFolderDate;

				// Month and day are not zero-padded, so month 3 and day 7 end the name as
				// ".3.7.txt".
				iqFeedLogFileName = TradingRelated.csUtilities.iqFeedRawBinaryFolderPath + "LogFile" + iqFeedLevel1CurrentFolderDate.Year + "." + iqFeedLevel1CurrentFolderDate.Month + "." + iqFeedLevel1CurrentFolderDate.Day + ".txt";

				// File sequence numbers are resumed only when recording is on, and only for
				// QUAREVIA and IQFeed. They are taken from the .bin files in today's date folder.
				if (iqFeedRecordData)
				{
					if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
					{

						string quareviaLevel1BinaryDirectoryPath = TradingRelated.csUtilities.quareviaRawBinaryLevel1FolderPath;

						quareviaLevel1BinaryDirectoryPath += TradingRelated.csUtilities.GetDateDirectoryExtension(iqFeedLevel1CurrentFolderDate);

						if (Directory.Exists(quareviaLevel1BinaryDirectoryPath))
						{
							try
							{
								DirectoryInfo dirInfoQuareviaLevel1Bin = new DirectoryInfo(quareviaLevel1BinaryDirectoryPath);

								FileInfo[] filesQuareviaLevel1Bin = dirInfoQuareviaLevel1Bin.GetFiles("*.bin");

								int maxSequenceQuareviaLevel1 = -1;

								for (int i = 0; i < filesQuareviaLevel1Bin.Length; i++)
								{
									// The number is the text between "File" and the four-character
									// ".bin" ending. For "Level1File12.bin", "File" is found at
									// index 6, so reading starts at 10 and takes 16 - 10 - 4 = 2
									// characters, giving 12.
									int tempSequenceQuareviaLevel1 = Convert.ToInt32(filesQuareviaLevel1Bin[i].Name.Substring(filesQuareviaLevel1Bin[i].Name.IndexOf("File") + 4, filesQuareviaLevel1Bin[i].Name.Length - (filesQuareviaLevel1Bin[i].Name.IndexOf("File") + 4) - 4));

									if (tempSequenceQuareviaLevel1 > maxSequenceQuareviaLevel1)
									{
										maxSequenceQuareviaLevel1 = tempSequenceQuareviaLevel1;
									}
								}

								// If the folder holds no .bin files, the sequence becomes -1. If
								// the folder is missing, or a name fails to parse and the catch
								// runs, the sequence is left unchanged.
								iqFeedLevel1FileSequence = maxSequenceQuareviaLevel1;
							}
							catch (Exception)
							{
							}
						}

						string quareviaLevel2BinaryDirectoryPath = TradingRelated.csUtilities.quareviaRawBinaryLevel2FolderPath;

						quareviaLevel2BinaryDirectoryPath += TradingRelated.csUtilities.GetDateDirectoryExtension(iqFeedLevel2CurrentFolderDate);

						if (Directory.Exists(quareviaLevel2BinaryDirectoryPath))
						{
							try
							{
								DirectoryInfo dirInfoQuareviaLevel2Bin = new DirectoryInfo(quareviaLevel2BinaryDirectoryPath);

								FileInfo[] filesQuareviaLevel2Bin = dirInfoQuareviaLevel2Bin.GetFiles("*.bin");

								int maxSequenceQuareviaLevel2 = -1;

								for (int i = 0; i < filesQuareviaLevel2Bin.Length; i++)
								{
									int tempSequenceQuareviaLevel2 = Convert.ToInt32(filesQuareviaLevel2Bin[i].Name.Substring(filesQuareviaLevel2Bin[i].Name.IndexOf("File") + 4, filesQuareviaLevel2Bin[i].Name.Length - (filesQuareviaLevel2Bin[i].Name.IndexOf("File") + 4) - 4));

									if (tempSequenceQuareviaLevel2 > maxSequenceQuareviaLevel2)
									{
										maxSequenceQuareviaLevel2 = tempSequenceQuareviaLevel2;
									}
								}

								iqFeedLevel2FileSequence = maxSequenceQuareviaLevel2;
							}
							catch (Exception)
							{
							}
						}
					}

					if (hffPlatformToConnectTo == HFFPlatformToConnectTo.IQFeed)
					{
						// Same scan as for QUAREVIA, but over the IQFeed raw binary folders. Level
						// 1 and level 2 each get their own sequence.
						string iqFeedLevel1BinaryDirectoryPath = TradingRelated.csUtilities.iqFeedRawBinaryLevel1FolderPath;

						iqFeedLevel1BinaryDirectoryPath += TradingRelated.csUtilities.GetDateDirectoryExtension(iqFeedLevel1CurrentFolderDate);

						if (Directory.Exists(iqFeedLevel1BinaryDirectoryPath))
						{
							try
							{
								DirectoryInfo dirInfoIQFeedLevel1Bin = new DirectoryInfo(iqFeedLevel1BinaryDirectoryPath);

								FileInfo[] filesIQFeedLevel1Bin = dirInfoIQFeedLevel1Bin.GetFiles("*.bin");

								int maxSequenceIQFeedLevel1 = -1;

								for (int i = 0; i < filesIQFeedLevel1Bin.Length; i++)
								{
									int tempSequenceIQFeedLevel1 = Convert.ToInt32(filesIQFeedLevel1Bin[i].Name.Substring(filesIQFeedLevel1Bin[i].Name.IndexOf("File") + 4, filesIQFeedLevel1Bin[i].Name.Length - (filesIQFeedLevel1Bin[i].Name.IndexOf("File") + 4) - 4));

									if (tempSequenceIQFeedLevel1 > maxSequenceIQFeedLevel1)
									{
										maxSequenceIQFeedLevel1 = tempSequenceIQFeedLevel1;
									}
								}

								iqFeedLevel1FileSequence = maxSequenceIQFeedLevel1;
							}
							catch (Exception)
							{
							}
						}

						string iqFeedLevel2BinaryDirectoryPath = TradingRelated.csUtilities.iqFeedRawBinaryLevel2FolderPath;

						iqFeedLevel2BinaryDirectoryPath += TradingRelated.csUtilities.GetDateDirectoryExtension(iqFeedLevel2CurrentFolderDate);
						
						if (Directory.Exists(iqFeedLevel2BinaryDirectoryPath))
						{
							try
							{
								DirectoryInfo dirInfoIQFeedLevel2Bin = new DirectoryInfo(iqFeedLevel2BinaryDirectoryPath);

								FileInfo[] filesIQFeedLevel2Bin = dirInfoIQFeedLevel2Bin.GetFiles("*.bin");

								int maxSequenceIQFeedLevel2 = -1;

								for (int i = 0; i < filesIQFeedLevel2Bin.Length; i++)
								{
									int tempSequenceIQFeedLevel2 = Convert.ToInt32(filesIQFeedLevel2Bin[i].Name.Substring(filesIQFeedLevel2Bin[i].Name.IndexOf("File") + 4, filesIQFeedLevel2Bin[i].Name.Length - (filesIQFeedLevel2Bin[i].Name.IndexOf("File") + 4) - 4));

									if (tempSequenceIQFeedLevel2 > maxSequenceIQFeedLevel2)
									{
										maxSequenceIQFeedLevel2 = tempSequenceIQFeedLevel2;
									}
								}

								iqFeedLevel2FileSequence = maxSequenceIQFeedLevel2;
							}
							catch (Exception)
							{
							}
						}
					}
	    		}
	    		
				// Success is reported here even when the sequence scan hit an exception.
				UpdateTextBoxHandler stat = new UpdateTextBoxHandler(UpdateTextBox);

				this.Invoke(stat, new object[] {textBoxHFFConnectionStatus, "Initilization succeeded"});
				
				try
				{
					UpdateListBoxLogsHandler updateListBoxLogs = new UpdateListBoxLogsHandler(UpdateListBoxLogs);

					this.Invoke(updateListBoxLogs, new object[] {"Done starting data feed..."});
				}
				catch {}
			}
			catch (Exception exc)
			{
				// The lock object is created early in the try block. If an exception comes before
				// that point, the inner catch also absorbs any failure while logging.
				try {lock (iqFeedLockObject) { iqFeedErrorMessages.Add(exc.StackTrace); iqFeedErrorMessages.Add(exc.Message); }} catch {}
			}
			
			return true;
		}
	}
}
