/*
 * Receives and processes data from four feed sockets through one shared asynchronous callback, and
 * shuts the feed down in an orderly way. The callback chooses a branch by the enum value passed as
 * the receive state. For the level 1 and level 2 streams, bytes are cut at the last newline,
 * stamped with the receive time, added to a recording buffer and to lock-guarded plot buffers, and
 * handed to a writer thread when the buffer grows too large or the date changes. The admin branch
 * parses newline-ended status lines, tracks the connection state, registers the client and then
 * asks it to connect. The lookup branch gathers historical replies until an end marker arrives,
 * saves each to its file and sends the next request, shutting down after the last. Errors from
 * every branch go into one shared message list under iqFeedLockObject, and the shutdown method
 * closes the sockets and flushes the buffers and logs synchronously.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using DataAccess;
using System.Timers;
using ZedGraph;
using System.Threading;
using System.Management;

namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {
        /// <summary>
        /// Names the four sockets; each BeginReceive passes one of these values as its state
        /// object, so the single callback can tell which socket completed.
        /// </summary>
        enum IQFeedSocketName
        {
            Level1,
            Admin,
            Lookup,
            Level2
        }

        /// <summary>
        /// Completion callback for all four sockets. Each branch ends its pending receive, handles
        /// the bytes, and then starts the next receive on the same socket and buffer, so the socket
        /// keeps listening.
        /// </summary>
        private void IQFeedOnReceive(IAsyncResult asyn)
        {
            //on receipt of any socket activity this function is called
            //we should not do lengthy computation here 
            //also, calls to the sockets from here is illegal, e.g. attempting to send something back to the server socket 
            IQFeedSocketName socketName;
            // Taken once per callback, so the day-change check, the recorded time stamp and the
            // plot time all use the same instant.
            DateTime bytesReceivedDateTime;
            int bytesRead = 0;
            try
            {
                // The state object must be an IQFeedSocketName; any other object makes this cast
                // throw, and the outer catch only logs the error.
                socketName = (IQFeedSocketName)asyn.AsyncState;
                if (socketName == IQFeedSocketName.Level2)
                {
                    bytesReceivedDateTime = DateTime.Now;
                    #region Level2
                    try
                    {
                        #region Set some flags, read data
                        // Cleared before EndReceive, so an exception thrown by EndReceive leaves
                        // zero here and the re-arm check after the catch sees no data.
                        bytesRead = 0;
                        // A result of zero bytes skips all processing below, and the socket is
                        // not re-armed after the catch.
                        bytesRead = iqFeedLevel2Socket.EndReceive(asyn);
                        if (bytesRead > 0)
                        {
                            // Set on every non-empty receive; OrderlyIQFeedShutdown is what clears
                            // it again.
                            iqFeedLevel2Connected = true;
                            #region iqFeedRecordData Actions
                            // Day-change handling runs only while recording, so when recording is
                            // off the folder date is not advanced here.
                            if (iqFeedRecordData)
                            {
                                #region Manage Bytes Read Buffer size
                                // The day has changed and there are unwritten bytes. For example,
                                // with the folder date on one day, a receive just after midnight
                                // while 5000 bytes are buffered sends those 5000 bytes to the
                                // writer thread and moves the folder date to the new day.
                                if (iqFeedLevel2CurrentFolderDate.Date < bytesReceivedDateTime.Date && iqFeedLevel2BytesRead.Count > 0)
                                {
                                    //This block handles the new day

                                    //setup our end of day data processing stuff
                                    iqFeedLevel2FolderToProcessEndOfDayDataDate = iqFeedLevel2CurrentFolderDate;

                                    //the thread writing data to files uses the level 2 file paths, we could have a race condition
                                    //day boundary is illdefined anyway so we may as well just update the file paths now
                                    SetIQFeedLevelXFilePaths(2);

                                    // Reset each time the folder date moves to a new day.
                                    iqFeedLevel2FileSequence = -1;
                                    iqFeedLevel2CurrentFolderDate = bytesReceivedDateTime;

                                    // Polls every 5 ms while the flag is set, so the to-write list
                                    // is not replaced while a writer is still using it.
                                    while (iqFeedAccessingLevel2BytesToWrite) { Thread.Sleep(5); }

                                    // Hand-off order matters: the to-write list is emptied, filled
                                    // with a copy of the read bytes, and only then is the read
                                    // list cleared, so the new day starts empty.
                                    iqFeedLevel2BytesToWrite.Clear();
                                    iqFeedLevel2BytesToWrite.AddRange(iqFeedLevel2BytesRead);
                                    iqFeedLevel2BytesRead.Clear();
                                    // The write runs on its own thread, so this callback can
                                    // return and start the next receive without waiting on disk.
                                    System.Threading.ThreadStart writeIQFeedLevel2ThreadStart = new System.Threading.ThreadStart(WriteIQFeedLevel2DataToFile);
                                    System.Threading.Thread writeIQFeedLevel2Thread = new System.Threading.Thread(writeIQFeedLevel2ThreadStart);
                                    writeIQFeedLevel2Thread.Start();
                                }
                                else if (iqFeedLevel2CurrentFolderDate.Date < bytesReceivedDateTime.Date)
                                {
                                    //This block handles the new day on a day where we read no data, just dump out the end of day processing

                                    //setup our end of day data processing stuff
                                    iqFeedLevel2FolderToProcessEndOfDayDataDate = iqFeedLevel2CurrentFolderDate;

                                    //Assume a start but no trades, another start, trades, another start, another start, no more trades,
                                    //then, at end of day, run the end of day logic.
                                    iqFeedLevel2CurrentFolderDate = bytesReceivedDateTime;

                                    // End-of-day processing for the previous folder date, which
                                    // was saved just above, runs on its own thread.
                                    System.Threading.ThreadStart applyIQFeedLevel2EndOfDayLogicThreadStart = new System.Threading.ThreadStart(EndOfDayProcessDownloadedIQFeedLevel2Data);
                                    System.Threading.Thread applyIQFeedLevel2EndOfDayLogicThread = new System.Threading.Thread(applyIQFeedLevel2EndOfDayLogicThreadStart);
                                    applyIQFeedLevel2EndOfDayLogicThread.Start();
                                }
                                #endregion
                            }
                            #endregion
                            #region Tranfer partial messages
                            // A scratch list rebuilt on every receive: first the unterminated tail
                            // left by the previous receive, then the new bytes, so a line split
                            // across two receives is joined back in order.
                            iqFeedLevel2BytesToAddToBytesReadBuffer.Clear();
                            if (iqFeedLevel2PartialMessage.Count > 0)
                            {
                                iqFeedLevel2BytesToAddToBytesReadBuffer.AddRange(iqFeedLevel2PartialMessage);
                                iqFeedLevel2PartialMessage.Clear();
                            }
                            // Only the first bytesRead bytes of the socket buffer are valid; the
                            // rest may still hold data from an earlier receive.
                            for (int i = 0; i < bytesRead; i++)
                            {
                                iqFeedLevel2BytesToAddToBytesReadBuffer.Add(iqFeedLevel2SocketBuffer[i]);
                            }
                            #endregion
                            if (iqFeedLevel2BytesToAddToBytesReadBuffer.Count > 0)
                            {
                                #region Save off partial messages
                                // Scans backward for the last newline. For "A,1\nB,2\nC,3" (11
                                // bytes) the newline at index 7 is found; "C,3" (indices 8 to 10)
                                // moves to the partial message and "A,1\nB,2\n" stays. With no
                                // newline at all the index ends at -1 and every byte moves to the
                                // partial message.
                                int lastNewLineByteIndex = iqFeedLevel2BytesToAddToBytesReadBuffer.Count - 1;
                                while (lastNewLineByteIndex >= 0 && iqFeedLevel2BytesToAddToBytesReadBuffer[lastNewLineByteIndex] != newLineASCIIByte)
                                {
                                    lastNewLineByteIndex--;
                                }
                                // When the last byte is itself a newline, nothing is carried over.
                                if (lastNewLineByteIndex < iqFeedLevel2BytesToAddToBytesReadBuffer.Count - 1)
                                {
                                    iqFeedLevel2PartialMessage.AddRange(iqFeedLevel2BytesToAddToBytesReadBuffer.GetRange(lastNewLineByteIndex + 1, iqFeedLevel2BytesToAddToBytesReadBuffer.Count - lastNewLineByteIndex - 1));
                                    iqFeedLevel2BytesToAddToBytesReadBuffer.RemoveRange(lastNewLineByteIndex + 1, iqFeedLevel2BytesToAddToBytesReadBuffer.Count - lastNewLineByteIndex - 1);
                                }
                                #endregion
                            }
                            // Empty when this receive held only part of a line; in that case
                            // nothing is recorded or plotted until a later receive finishes the
                            // line.
                            if (iqFeedLevel2BytesToAddToBytesReadBuffer.Count > 0)
                            {
                                #region Save off buffer read times
                                // The 8 bytes of the tick count, in machine byte order, overwrite
                                // positions 2 to 9 of the shared time-stamp block. Its other bytes
                                // are left as they are, and AddRange copies the block, so each
                                // record keeps its own time.
                                byte[] bytes = BitConverter.GetBytes(bytesReceivedDateTime.Ticks);
                                for (int i = 0; i < 8; i++)
                                {
                                    iqFeedLevel2TimeStampMessage[i + 2] = bytes[i];
                                }
                                if (iqFeedRecordData)
                                {
                                    // A recorded chunk is the time-stamp block followed by whole
                                    // lines only, never a partial line.
                                    iqFeedLevel2BytesRead.AddRange(iqFeedLevel2TimeStampMessage);
                                    iqFeedLevel2BytesRead.AddRange(iqFeedLevel2BytesToAddToBytesReadBuffer);
                                }
                                // Plot buffers fill whether or not recording is on. The three
                                // lists stay parallel: two receives of 40 and 25 bytes give 65
                                // bytes, two times and the counts [40, 25], so a reader can split
                                // the bytes back per receive.
                                lock (iqFeedLevel2PlotLockObject)
                                {
                                    iqFeedLevel2PlotBytesRead.AddRange(iqFeedLevel2BytesToAddToBytesReadBuffer);
                                    iqFeedLevel2PlotTimesRead.Add(bytesReceivedDateTime);
                                    iqFeedLevel2PlotBytesReadCounts.Add(iqFeedLevel2BytesToAddToBytesReadBuffer.Count);
                                }
                                #endregion
                            }

                            // Checked after appending, so the buffer can go past the limit by up
                            // to one receive before it is flushed.
                            if (iqFeedLevel2BytesRead.Count > iqFeedLevel2BufferByteLimit)
                            {
                                // File paths are refreshed before the hand-off, because the writer
                                // thread reads them.
                                SetIQFeedLevelXFilePaths(2);

                                #region Queue up write to file

                                //write out the read bytes on a new thread, empty readBuffer
                                while (iqFeedAccessingLevel2BytesToWrite) { Thread.Sleep(5); }

                                iqFeedLevel2BytesToWrite.Clear();
                                iqFeedLevel2BytesToWrite.AddRange(iqFeedLevel2BytesRead);
                                iqFeedLevel2BytesRead.Clear();
                                System.Threading.ThreadStart writeIQFeedLevel2ThreadStart = new System.Threading.ThreadStart(WriteIQFeedLevel2DataToFile);
                                System.Threading.Thread writeIQFeedLevel2Thread = new System.Threading.Thread(writeIQFeedLevel2ThreadStart);
                                writeIQFeedLevel2Thread.Start();

                                #endregion
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // The nested try keeps a failure while logging from escaping the callback;
                        // the re-arm below runs whatever happened above.
                        try
                        {
                            lock (iqFeedLockObject)
                            {
                                iqFeedErrorMessages.Add(ex.StackTrace);
                                iqFeedErrorMessages.Add(ex.Message);
                            }
                        }
                        catch { }
                    }
                    // Re-armed only after the bytes have been copied out of
                    // iqFeedLevel2SocketBuffer, because the next receive writes into the same
                    // array.
                    if (bytesRead > 0) iqFeedLevel2Socket.BeginReceive(iqFeedLevel2SocketBuffer, 0, iqFeedLevel2SocketBuffer.Length, SocketFlags.None, iqFeedLevel2Callback, IQFeedSocketName.Level2);
                    #endregion
                }

                // Level 1 follows the same steps as level 2, using its own buffers, flags, plot
                // lock and writer thread.
                if (socketName == IQFeedSocketName.Level1)
                {
                    bytesReceivedDateTime = DateTime.Now;
                    #region Level1
                    try
                    {
                        #region Set some flags, read data
                        bytesRead = 0;
                        bytesRead = iqFeedLevel1Socket.EndReceive(asyn);
                        if (bytesRead > 0)
                        {
                            // Set on every non-empty level 1 receive and cleared on shutdown.
                            iqFeedLevel1Connected = true;
                            #region iqFeedRecordData Actions
                            if (iqFeedRecordData)
                            {
                                #region Manage Bytes Read Buffer size
                                // Level 1 day change with unwritten bytes: the buffer is flushed
                                // and the folder date moves to the day of this receive.
                                if (iqFeedLevel1CurrentFolderDate.Date < bytesReceivedDateTime.Date && iqFeedLevel1BytesRead.Count > 0)
                                {
                                    //This block handles the new day

                                    //setup our end of day data processing stuff
                                    iqFeedLevel1FolderToProcessEndOfDayDataDate = iqFeedLevel1CurrentFolderDate;

                                    //the thread writing data to files uses the leven 1 file paths, we could have a race condition
                                    //day boundary is illdefined anyway so we may as well just update the file paths now
                                    SetIQFeedLevelXFilePaths(1);

                                    iqFeedLevel1FileSequence = -1;
                                    iqFeedLevel1CurrentFolderDate = bytesReceivedDateTime;

                                    // Same 5 ms wait on the level 1 writer flag before the
                                    // to-write list is replaced.
                                    while (iqFeedAccessingLevel1BytesToWrite) { Thread.Sleep(5); }

                                    iqFeedLevel1BytesToWrite.Clear();
                                    iqFeedLevel1BytesToWrite.AddRange(iqFeedLevel1BytesRead);
                                    iqFeedLevel1BytesRead.Clear();
                                    Thread writeIQFeedLevel1Thread = new Thread(new ThreadStart(WriteIQFeedLevel1DataToFile));
                                    writeIQFeedLevel1Thread.Start();
                                }
                                else if (iqFeedLevel1CurrentFolderDate.Date < bytesReceivedDateTime.Date)
                                {
                                    //This block handles the new day on a day where we read no data, just dump out the end of day processing

                                    //setup our end of day data processing stuff
                                    iqFeedLevel1FolderToProcessEndOfDayDataDate = iqFeedLevel1CurrentFolderDate;

                                    //Assume a start but no trades, another start, trades, another start, another start, no more trades,
                                    //then, at end of day, run the end of day logic.
                                    iqFeedLevel1CurrentFolderDate = bytesReceivedDateTime;

                                    Thread applyIQFeedLevel1EndOfDayLogicThread = new Thread(new ThreadStart(EndOfDayProcessDownloadedIQFeedLevel1Data));
                                    applyIQFeedLevel1EndOfDayLogicThread.Start();
                                }
                                #endregion
                            }
                            #endregion
                            #region Tranfer partial messages
                            // Leftover tail first, then the new bytes, so split lines are joined
                            // in order.
                            iqFeedLevel1BytesToAddToBytesReadBuffer.Clear();
                            if (iqFeedLevel1PartialMessage.Count > 0)
                            {
                                iqFeedLevel1BytesToAddToBytesReadBuffer.AddRange(iqFeedLevel1PartialMessage);
                                iqFeedLevel1PartialMessage.Clear();
                            }
                            for (int i = 0; i < bytesRead; i++)
                            {
                                iqFeedLevel1BytesToAddToBytesReadBuffer.Add(iqFeedLevel1SocketBuffer[i]);
                            }
                            #endregion
                            if (iqFeedLevel1BytesToAddToBytesReadBuffer.Count > 0)
                            {
                                #region Save off partial messages
                                // Backward scan for the last newline; anything after it waits for
                                // the next receive.
                                int lastNewLineByteIndex = iqFeedLevel1BytesToAddToBytesReadBuffer.Count - 1;
                                while (lastNewLineByteIndex >= 0 && iqFeedLevel1BytesToAddToBytesReadBuffer[lastNewLineByteIndex] != newLineASCIIByte)
                                {
                                    lastNewLineByteIndex--;
                                }
                                if (lastNewLineByteIndex < iqFeedLevel1BytesToAddToBytesReadBuffer.Count - 1)
                                {
                                    iqFeedLevel1PartialMessage.AddRange(iqFeedLevel1BytesToAddToBytesReadBuffer.GetRange(lastNewLineByteIndex + 1, iqFeedLevel1BytesToAddToBytesReadBuffer.Count - lastNewLineByteIndex - 1));
                                    iqFeedLevel1BytesToAddToBytesReadBuffer.RemoveRange(lastNewLineByteIndex + 1, iqFeedLevel1BytesToAddToBytesReadBuffer.Count - lastNewLineByteIndex - 1);
                                }
                                #endregion
                            }
                            if (iqFeedLevel1BytesToAddToBytesReadBuffer.Count > 0)
                            {
                                #region Save off buffer read times
                                // The receive time goes into bytes 2 to 9 of the level 1
                                // time-stamp block before that block is copied into the record.
                                byte[] bytes = BitConverter.GetBytes(bytesReceivedDateTime.Ticks);
                                for (int i = 0; i < 8; i++)
                                {
                                    iqFeedLevel1TimeStampMessage[i + 2] = bytes[i];
                                }
                                if (iqFeedRecordData)
                                {
                                    iqFeedLevel1BytesRead.AddRange(iqFeedLevel1TimeStampMessage);
                                    iqFeedLevel1BytesRead.AddRange(iqFeedLevel1BytesToAddToBytesReadBuffer);
                                }
                                // Appended under the level 1 plot lock, which keeps bytes, times
                                // and counts consistent for a reader.
                                lock (iqFeedLevel1PlotLockObject)
                                {
                                    iqFeedLevel1PlotBytesRead.AddRange(iqFeedLevel1BytesToAddToBytesReadBuffer);
                                    iqFeedLevel1PlotTimesRead.Add(bytesReceivedDateTime);
                                    iqFeedLevel1PlotBytesReadCounts.Add(iqFeedLevel1BytesToAddToBytesReadBuffer.Count);
                                }
                                #endregion
                            }

                            // Size-triggered flush of the level 1 recording buffer, checked after
                            // this receive was appended.
                            if (iqFeedLevel1BytesRead.Count > iqFeedLevel1BufferByteLimit)
                            {
                                SetIQFeedLevelXFilePaths(1);

                                #region Queue up write to file

                                //write out the read bytes on a new thread, empty readBuffer
                                while (iqFeedAccessingLevel1BytesToWrite) { Thread.Sleep(5); }

                                iqFeedLevel1BytesToWrite.Clear();
                                iqFeedLevel1BytesToWrite.AddRange(iqFeedLevel1BytesRead);
                                iqFeedLevel1BytesRead.Clear();
                                System.Threading.ThreadStart writeIQFeedLevel1ThreadStart = new System.Threading.ThreadStart(WriteIQFeedLevel1DataToFile);
                                System.Threading.Thread writeIQFeedLevel1Thread = new System.Threading.Thread(writeIQFeedLevel1ThreadStart);
                                writeIQFeedLevel1Thread.Start();

                                #endregion
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            lock (iqFeedLockObject)
                            {
                                iqFeedErrorMessages.Add(ex.StackTrace);
                                iqFeedErrorMessages.Add(ex.Message);
                            }
                        }
                        catch { }
                    }
                    // Level 1 re-arm, with the same rule that a zero-byte or failed receive stops
                    // further reads on this socket.
                    if (bytesRead > 0) iqFeedLevel1Socket.BeginReceive(iqFeedLevel1SocketBuffer, 0, iqFeedLevel1SocketBuffer.Length, SocketFlags.None, iqFeedLevel1Callback, IQFeedSocketName.Level1);
                    #endregion
                }
                
                // The admin branch also checks the error list on each admin receive. Past 10000
                // entries, the list is appended to the to-write list, cleared, and written out on
                // a new thread.
                if (socketName == IQFeedSocketName.Admin)
                {
                    #region Admin
                    try
                    {
                        lock (iqFeedLockObject)
                        {
                            if (iqFeedErrorMessages.Count > 10000)
                            {
                                // AddRange appends, so entries left over from an earlier flush
                                // stay ahead of the new ones.
                                iqFeedErrorMessagesToWrite.AddRange(iqFeedErrorMessages.ToArray());
                                iqFeedErrorMessages.Clear();

                                Thread writeIQFeedErrorMessagesThread = new Thread(new ThreadStart(WriteIQFeedErrorMessagesToFile));
                                writeIQFeedErrorMessagesThread.Start();
                            }
                        }
                    }
                    catch { }

                    try
                    {
                        #region Read
                        bytesRead = 0;
                        bytesRead = iqFeedAdminSocket.EndReceive(asyn);
                        if (bytesRead > 0)
                        {
                            // Decoded as ASCII, with the unfinished text from the previous receive
                            // put in front, so a status line split across receives is parsed
                            // whole.
                            string messageString = ascii.GetString(iqFeedAdminSocketBuffer, 0, bytesRead);
                            messageString = iqFeedAdminIncompleteRecord + messageString;
                            iqFeedAdminIncompleteRecord = "";
                            // Each pass takes one newline-ended line off the front.
                            // "S,STATS,...\nS,REG" handles the stats line, then keeps "S,REG" as
                            // the unfinished record and ends the loop.
                            while (messageString.Length > 0)
                            {
                                int indexOfNewLineChar = -1;
                                indexOfNewLineChar = messageString.IndexOf("\n");

                                if (indexOfNewLineChar == -1)
                                {
                                    //there was no new line char in messageString - this means it's an incomplete record
                                    //save what's there for next time, and then set messageString to an empty string for this time
                                    this.iqFeedAdminIncompleteRecord = messageString;
                                    messageString = "";
                                }
                                else
                                {
                                    // Split at "\n" only, so a "\r" before it stays on the end of
                                    // the line; the StartsWith checks below are not affected by
                                    // it.
                                    string oneMessageToProcess = messageString.Substring(0, indexOfNewLineChar);
                                    if (oneMessageToProcess.StartsWith("S,STATS,"))
                                    {
                                        // "Not Connected" also contains "Connected", so it is
                                        // excluded here; the state flips only on a change, which
                                        // avoids repeating the UI updates on every stats line.
                                        if (!iqFeedConnected && oneMessageToProcess.Contains("Connected") && !oneMessageToProcess.Contains("Not Connected"))
                                        {
                                            iqFeedConnected = true;
                                            // Invoke runs the update on the UI thread and blocks
                                            // this callback until the UI thread has run it.
                                            this.Invoke(new UpdateTextBoxHandler(this.UpdateTextBox), new object[] { textBoxIQFeedStatus, "Launched, Connected" });
                                        }
                                        if (iqFeedConnected && oneMessageToProcess.Contains("Not Connected"))
                                        {
                                            iqFeedConnected = false;
                                            this.Invoke(new UpdateTextBoxHandler(this.UpdateTextBox), new object[] { textBoxIQFeedStatus, "Launched, Not Connected!" });
                                            this.Invoke(new UpdateTextBoxHandler(this.UpdateTextBox), new object[] { textBoxHFFConnectionStatus, "Launched, Not Connected!" });
                                            try
                                            {
                                                this.Invoke(new UpdateListBoxLogsHandler(this.UpdateListBoxLogs), new object[] { "Launched, Not Connected!" });
                                            }
                                            catch { }
                                            try
                                            {
                                                lock (iqFeedLockObject)
                                                {
                                                    // A time-stamped marker followed by the raw stats
                                                    // line, so the log shows what caused the disconnect.
                                                    iqFeedErrorMessages.Add(DateTime.Now.ToString("HH:mm:ss.fff") + ": IQ Feed disconnect message received!");
                                                    iqFeedErrorMessages.Add(oneMessageToProcess);
                                                }
                                            }
                                            catch { }
                                        }

                                        // On the first stats line seen while not launched, a
                                        // CRLF-ended registration carrying the product name and
                                        // version is sent. The flag then stops it from being sent
                                        // again until shutdown clears it.
                                        if (!iqFeedLaunched)
                                        {
                                            string registerApplicationString = @"S,REGISTER CLIENT APP,";
                                            registerApplicationString += iqFeedProductName;
                                            registerApplicationString += ",";
                                            registerApplicationString += iqFeedProductVersion;
                                            registerApplicationString += "\r\n";
                                            byte[] bytesToSend = ascii.GetBytes(registerApplicationString);
                                            iqFeedAdminSocket.Send(bytesToSend, bytesToSend.Length, SocketFlags.None);

                                            iqFeedLaunched = true;
                                        }
                                    }
                                    else if (oneMessageToProcess.StartsWith("S,REGISTER CLIENT APP COMPLETED"))
                                    {
                                        string connectString = @"S,CONNECT" + "\r\n";
                                        byte[] bytesToSend = ascii.GetBytes(connectString);
                                        iqFeedAdminSocket.Send(bytesToSend, bytesToSend.Length, SocketFlags.None);

                                        iqFeedLaunched = true;
                                    }

                                    // The + 1 skips the "\n" itself; lines with any other prefix
                                    // are dropped without action.
                                    messageString = messageString.Substring(oneMessageToProcess.Length + 1);
                                }
                            }

                            
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            lock (iqFeedLockObject)
                            {
                                iqFeedErrorMessages.Add(ex.StackTrace);
                                iqFeedErrorMessages.Add(ex.Message);
                            }
                        }
                        catch { }
                    }

                    // Admin re-arm, skipped after an empty or failed receive.
                    if (bytesRead > 0) iqFeedAdminSocket.BeginReceive(iqFeedAdminSocketBuffer, 0, iqFeedAdminSocketBuffer.Length, SocketFlags.None, iqFeedAdminCallback, IQFeedSocketName.Admin);
                    #endregion
                }
                // The lookup branch collects bytes for the current historical request until they
                // end with the end-of-lookup marker, then saves them and sends the next request.
                if (socketName == IQFeedSocketName.Lookup)
                {
                    try
                    {
                        #region Read
                        bytesRead = 0;
                        bytesRead = iqFeedLookupSocket.EndReceive(asyn);
                        if (bytesRead > 0)
                        {
                            // Bytes pile up across receives, because one reply can take many
                            // receives.
                            for (int i = 0; i < bytesRead; i++)
                            {
                                iqFeedLevel1DownloadBytesRead.Add(iqFeedLookupSocketBuffer[i]);
                            }

                            bool readingCompleted = true;

                            // Compares the tail of the collected bytes with the marker from the
                            // last byte backward. If fewer bytes have arrived than the marker
                            // holds, the reply cannot be complete yet.
                            if (lookupEndMessageASCIIBytes.Length <= iqFeedLevel1DownloadBytesRead.Count)
                            {
                                for (int i = 0; i < lookupEndMessageASCIIBytes.Length; i++)
                                {
                                    if (iqFeedLevel1DownloadBytesRead[iqFeedLevel1DownloadBytesRead.Count - 1 - i] != lookupEndMessageASCIIBytes[lookupEndMessageASCIIBytes.Length - 1 - i])
                                    {
                                        readingCompleted = false;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                readingCompleted = false;
                            }

                            if (readingCompleted)
                            {
                                // With overwrite set, the reply is always written; otherwise it is
                                // written only when no file exists at that path yet.
                                if (iqFeedHistoricalDownloadOverwriteExistingData)
                                {
                                    DataAccess.csIO.WriteToBinaryFile(this.iqFeedLevel1DownloadRequestAssociatedFilePaths[iqFeedLevel1DownloadIndexBeingServiced], iqFeedLevel1DownloadBytesRead, true);
                                }
                                else
                                {
                                    if (!File.Exists(iqFeedLevel1DownloadRequestAssociatedFilePaths[iqFeedLevel1DownloadIndexBeingServiced]))
                                    {
                                        DataAccess.csIO.WriteToBinaryFile(this.iqFeedLevel1DownloadRequestAssociatedFilePaths[iqFeedLevel1DownloadIndexBeingServiced], iqFeedLevel1DownloadBytesRead, false);
                                    }
                                    else
                                    {
                                        //skip, there's already a file there
                                    }
                                }

                                // Cleared before the next request goes out, so the next reply
                                // starts from an empty list.
                                iqFeedLevel1DownloadBytesRead.Clear();

                                // Requests and their file paths are parallel lists that share this
                                // index.
                                iqFeedLevel1DownloadIndexBeingServiced++;

                                if (iqFeedLevel1DownloadIndexBeingServiced < iqFeedLevel1DownloadRequests.Count)
                                {
                                    string stringToSend = iqFeedLevel1DownloadRequests[iqFeedLevel1DownloadIndexBeingServiced];
                                    byte[] bytesToSend = ascii.GetBytes(stringToSend);
                                    // The reply to this request comes back through this same
                                    // callback.
                                    iqFeedLookupSocket.Send(bytesToSend, bytesToSend.Length, SocketFlags.None);
                                }
                                else
                                {
                                    this.iqFeedErrorMessages.Add(DateTime.Now.ToString("HH:mm:ss.fff") + " done getting history...");
                                    // After the last request the feed is shut down, which also
                                    // closes this lookup socket.
                                    this.OrderlyIQFeedShutdown();
                                }
                            }
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            lock (iqFeedLockObject)
                            {
                                iqFeedErrorMessages.Add(ex.StackTrace);
                                iqFeedErrorMessages.Add(ex.Message);
                            }
                        }
                        catch { }
                    }

                    // Unlike the other three branches, this re-arm does not depend on bytesRead;
                    // an exception here goes to the outer catch.
                    iqFeedLookupSocket.BeginReceive(iqFeedLookupSocketBuffer, 0, iqFeedLookupSocketBuffer.Length, SocketFlags.None, iqFeedLookupCallback, IQFeedSocketName.Lookup);
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the branch handlers, such as the state cast or the
                // lookup re-arm, and logs them.
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(ex.StackTrace);
                        iqFeedErrorMessages.Add(ex.Message);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Stops the feed and the live display's timer. It resets the state flags, closes all four
        /// sockets, then flushes and logs. Unless a historical download ran, buffered level 1 and 2 bytes are written
        /// synchronously rather than on a thread, so nothing is lost when the program exits.
        /// </summary>
        private void OrderlyIQFeedShutdown()
        {
            // Every connection flag is cleared before the sockets close, so the next start begins
            // from the not-connected, not-launched state.
            m_download_frequency_Timer.Stop();
            iqFeedConnected = false;
            iqFeedLevel1Connected = false;
            iqFeedLevel2Connected = false;
            iqFeedStartAttempted = false;
            // With this cleared, the first stats line after a restart sends the registration
            // again.
            iqFeedLaunched = false;
            this.Invoke(new UpdateTextBoxHandler(this.UpdateTextBox), new object[] { textBoxIQFeedStatus, "Stopped" });

            try
            {
                // Each socket is shut down only if it is still connected, and is closed either
                // way. All four share one try, so an exception on one skips closing the ones after
                // it.
                if (iqFeedLevel1Socket != null)
                {
                    if (iqFeedLevel1Socket.Connected) iqFeedLevel1Socket.Shutdown(SocketShutdown.Both);
                    iqFeedLevel1Socket.Close();
                }
                if (iqFeedLevel2Socket != null)
                {
                    if (iqFeedLevel2Socket.Connected) iqFeedLevel2Socket.Shutdown(SocketShutdown.Both);
                    iqFeedLevel2Socket.Close();
                }
                if (iqFeedAdminSocket != null)
                {
                    if (iqFeedAdminSocket.Connected) iqFeedAdminSocket.Shutdown(SocketShutdown.Both);
                    iqFeedAdminSocket.Close();
                }
                if (iqFeedLookupSocket != null)
                {
                    if (iqFeedLookupSocket.Connected) iqFeedLookupSocket.Shutdown(SocketShutdown.Both);
                    iqFeedLookupSocket.Close();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(ex.StackTrace);
                        iqFeedErrorMessages.Add(ex.Message);
                    }
                }
                catch { }
            }

            // After a historical download, the live buffers are not flushed and only the download
            // log is written.
            if (!iqFeedHistoricalDownloadAttempted)
            {
                if (iqFeedLevel1BytesRead != null && iqFeedLevel1BytesRead.Count > 0)
                {
                    #region Write Final Bytes
                    try
                    {
                        SetIQFeedLevelXFilePaths(1);

                        //write out the read bytes, empty readBuffer
                        while (iqFeedAccessingLevel1BytesToWrite) { Thread.Sleep(5); }
                        iqFeedLevel1BytesToWrite.Clear();
                        iqFeedLevel1BytesToWrite.AddRange(iqFeedLevel1BytesRead);
                        iqFeedLevel1BytesRead.Clear();

                        WriteIQFeedLevel1DataToFile();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            lock (iqFeedLockObject)
                            {
                                iqFeedErrorMessages.Add(ex.StackTrace);
                                iqFeedErrorMessages.Add(ex.Message);
                            }
                        }
                        catch { }
                    }
                    #endregion
                }
                if (iqFeedLevel2BytesRead != null && iqFeedLevel2BytesRead.Count > 0)
                {
                    #region Write Final Bytes
                    try
                    {
                        // Same synchronous final flush for level 2, with the paths refreshed
                        // first.
                        SetIQFeedLevelXFilePaths(2);

                        //write out the read bytes, empty readBuffer
                        while (iqFeedAccessingLevel2BytesToWrite) { Thread.Sleep(5); }
                        iqFeedLevel2BytesToWrite.Clear();
                        iqFeedLevel2BytesToWrite.AddRange(iqFeedLevel2BytesRead);
                        iqFeedLevel2BytesRead.Clear();

                        WriteIQFeedLevel2DataToFile();
                    }
                    catch (Exception ex)
                    {
                        try
                        {
                            lock (iqFeedLockObject)
                            {
                                iqFeedErrorMessages.Add(ex.StackTrace);
                                iqFeedErrorMessages.Add(ex.Message);
                            }
                        }
                        catch { }
                    }
                    #endregion
                }

                // The same error list is written to the feed log and, if one is named, to the
                // other log as well; nothing is written when the list is empty.
                if (iqFeedLogFileName != null && iqFeedLogFileName.Length > 0 && iqFeedErrorMessages != null && iqFeedErrorMessages.Count > 0)
                {
                    DataAccess.csIO.WriteToFile(iqFeedLogFileName, this.iqFeedErrorMessages, false);
                }
                if (hffLogFileName != null && hffLogFileName.Length > 0 && iqFeedErrorMessages != null && iqFeedErrorMessages.Count > 0)
                {
                    DataAccess.csIO.WriteToFile(hffLogFileName, this.iqFeedErrorMessages, false);
                }
            }
            else
            {
                // In download mode the messages, including the completion marker, go to the
                // download history log.
                if (iqFeedDownloadHistoryLogFileName != null && iqFeedDownloadHistoryLogFileName.Length > 0 && iqFeedErrorMessages != null && iqFeedErrorMessages.Count > 0)
                {
                    DataAccess.csIO.WriteToFile(iqFeedDownloadHistoryLogFileName, this.iqFeedErrorMessages, false);
                }
            }
        }
    }
}
