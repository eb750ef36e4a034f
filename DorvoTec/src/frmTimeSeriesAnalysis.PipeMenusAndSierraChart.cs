/*
 * Takes market data messages from a named pipe, or bulk updates from a DTC client, and queues them
 * for recording to disk and for live plotting. Each pipe read is rejoined with the fragment left
 * over from the last read and cut at the last newline. The complete messages are then sent to a
 * level 1 or level 2 buffer, chosen by the byte just before each newline. Buffered recording data
 * is handed to a writer thread when the day changes or a size limit is passed, and once more, on
 * the calling thread, at shutdown. Plot data goes to lists guarded by iqFeedLevel1PlotLockObject
 * and iqFeedLevel2PlotLockObject, which the DTC handlers also use. The menu, context menu and
 * combo box handlers open windows, deactivate the license, start the pipe server once, switch
 * which chart text objects are visible, and save the platform choice for the next start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZedGraph;
using DataAccess;
using DTCProtocol;
using TradingRelated;
using EvriFen;


namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {
        /// <summary>
        /// Completion callback for BeginRead on hffPipeServerInstance. It runs off the UI thread,
        /// which is why log and UI updates go through Invoke. Each call ends by issuing at most one
        /// new read, or by going back to waiting for a client, so this method keeps the read loop
        /// going.
        /// </summary>
        private void HFFPipeDataArrival(IAsyncResult ar)
        {
            try
            {
                // EndRead gives the number of bytes placed at the start of
                // hffPipeServerInstanceBuffer. Only those bytes are valid, and zero is handled
                // below as the client having gone.
                Int32 bytesRead = hffPipeServerInstance.EndRead(ar);

                if (bytesRead > 0)
                {
                    // One timestamp per read is used for the day-change check, the recorded time
                    // stamp message and the plot time, so every message in this read shares the
                    // same time.
                    DateTime thisDateTime = DateTime.Now;

                    try
                    {
                        // update ninjatrader connection state as soon as this event fires (NinjaTrader is setting how our HFF system will operate)
                        ninjaTraderConnected = true;

                        // Day rollover, handled the same way for each level. If bytes are waiting
                        // for that level, they are flushed on a writer thread. If the buffer is
                        // empty, only the date is moved on and end-of-day processing is started.
                        if (iqFeedRecordData)
                        {
                            // start a file writing thread if we have switched trading days
                            if (iqFeedLevel1CurrentFolderDate.Date < thisDateTime.Date && iqFeedLevel1BytesRead.Count > 0)
                            {
                                // The old date is saved before iqFeedLevel1CurrentFolderDate is
                                // overwritten, so the end-of-day date names the day that just
                                // ended.
                                iqFeedLevel1FolderToProcessEndOfDayDataDate = iqFeedLevel1CurrentFolderDate;

                                // This runs while iqFeedLevel1CurrentFolderDate still holds the
                                // previous day. Anything this call reads from that field therefore
                                // sees the old day, not today.
                                SetIQFeedLevelXFilePaths(1);

                                iqFeedLevel1FileSequence = -1;

                                iqFeedLevel1CurrentFolderDate = thisDateTime;

                                // Polls every 5 ms until a running writer clears
                                // iqFeedAccessingLevel1BytesToWrite, so the to-write list is not
                                // replaced while it is being written. The pipe callback thread is
                                // blocked while it waits.
                                while (iqFeedAccessingLevel1BytesToWrite)
                                {
                                    System.Threading.Thread.Sleep(5);
                                }

                                // Takes a snapshot of the read buffer into the to-write list, then
                                // empties the read buffer. The writer thread owns the snapshot,
                                // and new data builds up in the read buffer on its own.
                                iqFeedLevel1BytesToWrite.Clear();
                                iqFeedLevel1BytesToWrite.AddRange(iqFeedLevel1BytesRead);
                                iqFeedLevel1BytesRead.Clear();

                                // Each flush starts a new dedicated thread running
                                // WriteIQFeedLevel1DataToFile.
                                ThreadStart writeIQFeedLevelXDataToFileThreadStart = new ThreadStart(WriteIQFeedLevel1DataToFile);
                                Thread writeIQFeedLevelXDataToFileThread = new Thread(writeIQFeedLevelXDataToFileThreadStart);
                                writeIQFeedLevelXDataToFileThread.Start();
                            }
                            else if (iqFeedLevel1CurrentFolderDate.Date < thisDateTime.Date)
                            {
                                iqFeedLevel1FolderToProcessEndOfDayDataDate = iqFeedLevel1CurrentFolderDate;

                                iqFeedLevel1CurrentFolderDate = thisDateTime; // user left trader running since midnight, reset cached date value

                                // End-of-day processing runs on its own thread, so the pipe
                                // callback is not held up by it.
                                ThreadStart endOfDayProcessDownloadedIQFeedDataThreadStart = new ThreadStart(EndOfDayProcessDownloadedIQFeedLevel1Data);
                                Thread endOfDayProcessDownloadedIQFeedDataThread = new Thread(endOfDayProcessDownloadedIQFeedDataThreadStart);
                                endOfDayProcessDownloadedIQFeedDataThread.Start();
                            }

                            // Same rollover sequence as level 1, applied to the level 2 fields and
                            // writer.
                            if (iqFeedLevel2CurrentFolderDate.Date < thisDateTime.Date && iqFeedLevel2BytesRead.Count > 0)
                            {
                                iqFeedLevel2FolderToProcessEndOfDayDataDate = iqFeedLevel2CurrentFolderDate;

                                SetIQFeedLevelXFilePaths(2);

                                iqFeedLevel2FileSequence = -1;

                                iqFeedLevel2CurrentFolderDate = thisDateTime;

                                while (iqFeedAccessingLevel2BytesToWrite)
                                {
                                    System.Threading.Thread.Sleep(5);
                                }

                                iqFeedLevel2BytesToWrite.Clear();
                                iqFeedLevel2BytesToWrite.AddRange(iqFeedLevel2BytesRead);
                                iqFeedLevel2BytesRead.Clear();

                                ThreadStart writeIQFeedLevelXDataToFileThreadStart = new ThreadStart(WriteIQFeedLevel2DataToFile);
                                Thread writeIQFeedLevelXDataToFileThread = new Thread(writeIQFeedLevelXDataToFileThreadStart);
                                writeIQFeedLevelXDataToFileThread.Start();
                            }
                            else if (iqFeedLevel2CurrentFolderDate.Date < thisDateTime.Date)
                            {
                                iqFeedLevel2FolderToProcessEndOfDayDataDate = iqFeedLevel2CurrentFolderDate;

                                iqFeedLevel2CurrentFolderDate = thisDateTime; // user left trader running since midnight, reset cached date value

                                ThreadStart endOfDayProcessDownloadedIQFeedDataThreadStart = new ThreadStart(EndOfDayProcessDownloadedIQFeedLevel2Data);
                                Thread endOfDayProcessDownloadedIQFeedDataThread = new Thread(endOfDayProcessDownloadedIQFeedDataThreadStart);
                                endOfDayProcessDownloadedIQFeedDataThread.Start();
                            }
                        }

                        // These working lists are fields reused on every callback, so they are
                        // emptied before this read's bytes are gathered.
                        hffPipeBytesReadFromPipe.Clear();

                        iqFeedLevel1BytesToAddToBytesReadBuffer.Clear();
                        iqFeedLevel2BytesToAddToBytesReadBuffer.Clear();

                        // Bytes after the last newline of the previous read are put back at the
                        // front, so a message split across two reads is joined before parsing.
                        // This one carry-over list serves both levels, because messages are only
                        // sorted by level further down.
                        if (iqFeedLevel1PartialMessage.Count > 0)
                        {
                            hffPipeBytesReadFromPipe.AddRange(iqFeedLevel1PartialMessage);
                            iqFeedLevel1PartialMessage.Clear();
                        }
                        // Appends only the bytesRead valid bytes; the rest of the shared buffer
                        // may still hold data from older reads.
                        for (int i = 0; i < bytesRead; i++)
                        {
                            hffPipeBytesReadFromPipe.Add(hffPipeServerInstanceBuffer[i]);
                        }
                        // now handle cuttoff
                        if (hffPipeBytesReadFromPipe.Count > 0)
                        {
                            // Scans backwards for the last newline. Example: for "A1\nB2" (5
                            // bytes), bytesIndex stops at 2, and the 5 - 2 - 1 = 2 bytes "B2" move
                            // to the carry-over list. With no newline at all, bytesIndex ends at
                            // -1, so every byte is carried over and nothing is parsed this time. A
                            // trailing newline gives bytesIndex = Count - 1, and nothing is
                            // carried.
                            int bytesIndex = hffPipeBytesReadFromPipe.Count - 1;
                            for (; bytesIndex >= 0; bytesIndex--)
                            {
                                if (hffPipeBytesReadFromPipe[bytesIndex] == newLineASCIIByte)
                                {
                                    break;
                                }
                            }
                            if (bytesIndex < hffPipeBytesReadFromPipe.Count - 1)
                            {
                                iqFeedLevel1PartialMessage.AddRange(hffPipeBytesReadFromPipe.GetRange(bytesIndex + 1, hffPipeBytesReadFromPipe.Count - bytesIndex - 1));
                                hffPipeBytesReadFromPipe.RemoveRange(bytesIndex + 1, hffPipeBytesReadFromPipe.Count - bytesIndex - 1);
                            }
                        }
                        // NinjaTrader messages are split into Level1/Level2 buffers by the type byte before each newline
                        if (hffPipeBytesReadFromPipe.Count > 0)
                        {
                            // Builds up bytes until each newline, then sends the whole message,
                            // newline included, by the byte just before the newline. A message
                            // ending in any other type byte is dropped when the temp list is
                            // cleared. A newline at index 0 has no type byte to check, so it stays
                            // in the temp list and becomes the start of the next message.
                            hffTempNinjaTraderBytesToAddToBuffer.Clear();
                            for (int i = 0; i < hffPipeBytesReadFromPipe.Count; i++)
                            {
                                hffTempNinjaTraderBytesToAddToBuffer.Add(hffPipeBytesReadFromPipe[i]);
                                if (hffPipeBytesReadFromPipe[i] == newLineASCIIByte && i > 0)
                                {
                                    if (hffPipeBytesReadFromPipe[i - 1] == ninjaTraderLevel1TypeASCIIByte)
                                    {
                                        iqFeedLevel1BytesToAddToBytesReadBuffer.AddRange(hffTempNinjaTraderBytesToAddToBuffer);
                                    }
                                    else if (hffPipeBytesReadFromPipe[i - 1] == ninjaTraderLevel2TypeASCIIByte)
                                    {
                                        iqFeedLevel2BytesToAddToBytesReadBuffer.AddRange(hffTempNinjaTraderBytesToAddToBuffer);
                                    }

                                    hffTempNinjaTraderBytesToAddToBuffer.Clear();
                                }
                            }
                        }

                        /* Handle forming and adding time stamp message to the bytes that have been read, then process recorded message brackets for plotting/file writing code. */
                        if (iqFeedLevel1BytesToAddToBytesReadBuffer.Count > 0)
                        {
                            // build time stamp message from DateTime object
                            byte[] byteArray = BitConverter.GetBytes(thisDateTime.Ticks);
                            // Writes the 8 bytes of Ticks, in the machine's BitConverter byte
                            // order, into positions 2 to 9 of the shared level 1 time stamp
                            // message. The other bytes of that array are left as they are.
                            for (int i = 0; i < 8; i++)
                            {
                                iqFeedLevel1TimeStampMessage[i + 2] = byteArray[i];
                            }

                            // In the recording buffer, the time stamp message goes first and this
                            // read's level 1 messages follow, so each recorded batch is preceded
                            // by its time.
                            if (iqFeedRecordData) // only process data for file recording when we need to
                            {
                                // add to the "save to file" buffer
                                iqFeedLevel1BytesRead.AddRange(iqFeedLevel1TimeStampMessage);
                                iqFeedLevel1BytesRead.AddRange(iqFeedLevel1BytesToAddToBytesReadBuffer);
                            }

                            // add to the bytes read for plotting buffer
                            lock (iqFeedLevel1PlotLockObject)
                            {
                                // Three parallel lists are filled: the flat bytes, the batch time,
                                // and the batch length. The lengths let the consumer split the
                                // flat bytes back into per-read batches and pair each batch with
                                // its time. The lock is shared with
                                // sierraDTCClient_BulkLevel1UpdateEvent.
                                iqFeedLevel1PlotBytesRead.AddRange(iqFeedLevel1BytesToAddToBytesReadBuffer);
                                iqFeedLevel1PlotTimesRead.Add(thisDateTime);
                                iqFeedLevel1PlotBytesReadCounts.Add(iqFeedLevel1BytesToAddToBytesReadBuffer.Count);
                            }
                        }

                        // Same time stamping and queueing as level 1, applied to the level 2
                        // message, buffers and lock.
                        if (iqFeedLevel2BytesToAddToBytesReadBuffer.Count > 0)
                        {
                            // build time stamp message from DateTime object
                            byte[] byteArray = BitConverter.GetBytes(thisDateTime.Ticks);
                            for (int i = 0; i < 8; i++)
                            {
                                iqFeedLevel2TimeStampMessage[i + 2] = byteArray[i];
                            }

                            if (iqFeedRecordData) // only process data for file recording when we need to
                            {
                                // add to the "save to file" buffer
                                iqFeedLevel2BytesRead.AddRange(iqFeedLevel2TimeStampMessage);
                                iqFeedLevel2BytesRead.AddRange(iqFeedLevel2BytesToAddToBytesReadBuffer);
                            }

                            // add to the bytes read for plotting buffer
                            lock (iqFeedLevel2PlotLockObject)
                            {
                                iqFeedLevel2PlotBytesRead.AddRange(iqFeedLevel2BytesToAddToBytesReadBuffer);
                                iqFeedLevel2PlotTimesRead.Add(thisDateTime);
                                iqFeedLevel2PlotBytesReadCounts.Add(iqFeedLevel2BytesToAddToBytesReadBuffer.Count);
                            }
                        }

                        // Flushes on size as well as on day change. The limit must be strictly
                        // exceeded, and the same wait, snapshot and writer-thread sequence is
                        // used, with no change to the date.
                        if (iqFeedLevel1BytesRead.Count > iqFeedLevel1BufferByteLimit)
                        {
                            SetIQFeedLevelXFilePaths(1);

                            while (iqFeedAccessingLevel1BytesToWrite)
                            {
                                System.Threading.Thread.Sleep(5);
                            }

                            iqFeedLevel1BytesToWrite.Clear();
                            iqFeedLevel1BytesToWrite.AddRange(iqFeedLevel1BytesRead);
                            iqFeedLevel1BytesRead.Clear();

                            ThreadStart writeDataToFileThreadStart = new ThreadStart(WriteIQFeedLevel1DataToFile);
                            Thread writeDataToFileThread = new Thread(writeDataToFileThreadStart);
                            writeDataToFileThread.Start();
                        }
                        if (iqFeedLevel2BytesRead.Count > iqFeedLevel2BufferByteLimit)
                        {
                            SetIQFeedLevelXFilePaths(2);

                            while (iqFeedAccessingLevel2BytesToWrite)
                            {
                                System.Threading.Thread.Sleep(5);
                            }

                            iqFeedLevel2BytesToWrite.Clear();
                            iqFeedLevel2BytesToWrite.AddRange(iqFeedLevel2BytesRead);
                            iqFeedLevel2BytesRead.Clear();

                            ThreadStart writeDataToFileThreadStart = new ThreadStart(WriteIQFeedLevel2DataToFile);
                            Thread writeDataToFileThread = new Thread(writeDataToFileThreadStart);
                            writeDataToFileThread.Start();
                        }
                    }
                    catch (Exception err)
                    {
                        // log errors
                        try
                        {
                            // Errors are collected as a stack trace followed by the message.
                            // OrderlyHFFPipeServerShutdown writes the list to hffLogFileName.
                            lock (iqFeedLockObject)
                            {
                                this.iqFeedErrorMessages.Add(err.StackTrace);
                                this.iqFeedErrorMessages.Add(err.Message);
                            }
                        }
                        catch
                        {
                            // do nothing
                        }
                    }
                }

                // ok start listening to pipe for more bytes to arrive; a read of 0 bytes means the
                // client has gone (Mono's pipes on Linux still report IsConnected then)
                if (bytesRead > 0 && hffPipeServerInstance.IsConnected)
                {
                    // The next read uses the same buffer and this same callback. Since each call
                    // issues at most one new read, the buffer is only filled by one read at a
                    // time.
                    hffPipeServerInstance.BeginRead(hffPipeServerInstanceBuffer, 0, hffPipeServerInstanceBuffer.Length, new AsyncCallback(HFFPipeDataArrival), null);
                }
                else
                {
                    // A zero-byte read or a lost connection sends the server back to waiting for a
                    // new client instead of reading again.
                    HFFListenToPipeConnection();
                }
            }
            catch (System.IO.IOException err)
            {
                string errMsg = err.Message;
                try
                {
                    // Invoke moves the log line to the UI thread. The try covers the case where
                    // the form can no longer process the call.
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), "HFFPipeDataArrival-input output exception: " + errMsg);
                }
                catch
                {
                    // do nothing
                }

                // setup to repeat connection to pipe 
                HFFListenToPipeConnection();
                // After an IOException the pipe is made ready for a new connection, the same as
                // for a disconnect.
                return;
            }
            catch (System.ObjectDisposedException)
            {
                // do nothing, should happen when application is closing
            }
            catch (System.Exception err)
            {
                // Any other exception is only logged here. No new read is issued and listening is
                // not restarted, so pipe reception stops after this point.
                string errMsg = err.Message;
                try
                {
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), "HFFPipeDataArrival-exception: " + errMsg);
                }
                catch
                {
                    // do nothing
                }
            }

        }

        /// <summary>
        /// Stops the live display's timer and closes the pipe, then writes out any buffered data for
        /// each level synchronously on this thread, so nothing is lost at exit. It finally writes the collected errors to the log
        /// file.
        /// </summary>
        private void OrderlyHFFPipeServerShutdown()
        {
            // The timer is stopped first, before the pipe and buffers are torn down.
            m_download_frequency_Timer.Stop();
            try
            {
                // Failures are ignored, so shutdown goes on even if no client is connected. If
                // disposal makes a pending read's EndRead throw ObjectDisposedException,
                // HFFPipeDataArrival ignores it.
                hffPipeServerInstance.Disconnect();
                hffPipeServerInstance.Dispose();
            }
            catch
            {
            }

            // write any remaining data out to disk!                

            if (iqFeedLevel1BytesRead != null && iqFeedLevel1BytesRead.Count > 0)
            {
                // The snapshot sequence is the same as in the pipe callback, but the writer is
                // called directly below. Writing therefore finishes before this method returns
                // instead of running on a separate thread.
                try
                {
                    SetIQFeedLevelXFilePaths(1);
                    while (iqFeedAccessingLevel1BytesToWrite)
                    {
                        System.Threading.Thread.Sleep(5);
                    }
                    iqFeedLevel1BytesToWrite.Clear();
                    iqFeedLevel1BytesToWrite.AddRange(iqFeedLevel1BytesRead);
                    iqFeedLevel1BytesRead.Clear();

                    // Called synchronously on purpose: a writer thread could still be running when
                    // the process exits.
                    WriteIQFeedLevel1DataToFile();
                }
                catch (System.Exception err)
                {
                    // log errors
                    try
                    {
                        lock (iqFeedLockObject)
                        {
                            this.iqFeedErrorMessages.Add(err.StackTrace);
                            this.iqFeedErrorMessages.Add(err.Message);
                        }
                    }
                    catch
                    {
                        // do nothing
                    }
                }
            }
            // Level 2 gets the same synchronous final flush. Its failure is logged separately, so
            // a level 1 failure does not stop it.
            if (iqFeedLevel2BytesRead != null && iqFeedLevel2BytesRead.Count > 0)
            {
                try
                {
                    SetIQFeedLevelXFilePaths(2);
                    while (iqFeedAccessingLevel2BytesToWrite)
                    {
                        System.Threading.Thread.Sleep(5);
                    }
                    iqFeedLevel2BytesToWrite.Clear();
                    iqFeedLevel2BytesToWrite.AddRange(iqFeedLevel2BytesRead);
                    iqFeedLevel2BytesRead.Clear();

                    WriteIQFeedLevel2DataToFile();
                }
                catch (System.Exception err)
                {
                    // log errors
                    try
                    {
                        lock (iqFeedLockObject)
                        {
                            this.iqFeedErrorMessages.Add(err.StackTrace);
                            this.iqFeedErrorMessages.Add(err.Message);
                        }
                    }
                    catch
                    {
                        // do nothing
                    }
                }
            }

            // The error log is written only when a file name is set and there is at least one
            // collected message. It runs after both flushes, so errors from those flushes are
            // included.
            if (hffLogFileName != null && hffLogFileName.Length > 0 && iqFeedErrorMessages != null && iqFeedErrorMessages.Count > 0)
            {
                csIO.WriteToFile(hffLogFileName, iqFeedErrorMessages, false);
            }
        }

        /// <summary>
        /// Acts only when mathLibraryType is HFF. The instruments window is created with this form
        /// on first use and reused afterwards. Both branches end by showing it, restoring it and
        /// bringing it to the front, and any exception is swallowed.
        /// </summary>
        private void toolStripMenuItemInstrumentsAndSettings_Click(object sender, EventArgs e)
        {
            try
            {
                if (mathLibraryType == MathLibraryType.HFF)
                {
                    if (hffFrmInstruments != null)
                    {
                        hffFrmInstruments.Visible = true;
                        hffFrmInstruments.WindowState = System.Windows.Forms.FormWindowState.Normal;
                        hffFrmInstruments.BringToFront();
                    }
                    else
                    {
                        hffFrmInstruments = new frmInstruments(this);
                        hffFrmInstruments.Visible = true;
                        hffFrmInstruments.WindowState = System.Windows.Forms.FormWindowState.Normal;
                        hffFrmInstruments.BringToFront();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The depth window is only shown here, never created. Until the data connection has
        /// created it, the user just gets a message.
        /// </summary>
        private void showDOMToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (iqFeedFormMarketDepth != null)
                {
                    iqFeedFormMarketDepth.Visible = true;
                    iqFeedFormMarketDepth.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    iqFeedFormMarketDepth.BringToFront();
                }
                else
                {
                    MessageBox.Show("DOM was not initiliazed yet, connection to data needs to occur first");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Two Yes answers in a row are needed before TurboActivate.Deactivate is called. Any
        /// failure is shown to the user and written to hffLogFileName as a single-line list.
        /// </summary>
        private void licenseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult result;
                result = MessageBox.Show(this, "Do you wish to DEACTIVATE your license? Click 'Yes' only if you wish to move your license to another computer. Otherwise click 'No'.", "", MessageBoxButtons.YesNo);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    result = MessageBox.Show(this, "Please confirm you wish to DEACTIVATE your license. Clicking 'Yes' will DEACTIVATE your license. Otherwise click 'No'.", "", MessageBoxButtons.YesNo);
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        TurboActivate.Deactivate(false);
                        MessageBox.Show(this, "Successfully deactivated your license. You have to restart the application to try to activate it again.", "", MessageBoxButtons.OK);
                    }
                }
            }
            catch (TurboActivateException exception)
            {
                MessageBox.Show("Failed to deactivate: " + exception.Message);
                List<string> log_list = new List<string>();
                log_list.Add("Failed to deactivate: " + exception.Message);
                csIO.WriteToFile(hffLogFileName, log_list, false);
            }
            catch (System.Exception exception)
            {
                MessageBox.Show("Failed to deactivate: " + exception.Message);
                List<string> log_list = new List<string>();
                log_list.Add("Failed to deactivate: " + exception.Message);
                csIO.WriteToFile(hffLogFileName, log_list, false);
            }
        }

        /// <summary>
        /// Works once only. The first click sets hffConnectionToPlatformDataAttempted, greys the
        /// button and starts the pipe server. Later clicks only show a message, chosen by
        /// hffGoAhead.
        /// </summary>
        private void buttonHFFConnectToPlatformData_Click(object sender, EventArgs e)
        {
            if (hffConnectionToPlatformDataAttempted)
            {
                if (!hffGoAhead)
                {
                    MessageBox.Show(this, "The connection to data cannot be established. Is your license expired?", "", MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show("HFF is automatically trying to (re)establish connection to data. You don't need to click 'Connect' again.");
                }
                return;
            }

            hffConnectionToPlatformDataAttempted = true;
            buttonHFFConnectToPlatformData.BackColor = Color.LightGray;
            HFFPipeServerStart();
        }

        /// <summary>
        /// The selected item's text must exactly match an HFFFootprintType member name. Otherwise
        /// Enum.Parse throws, the outer catch swallows it, and hffFootprintType keeps its old
        /// value.
        /// </summary>
        private void comboBoxHFFFootprintType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ComboBox ourComboBox = (ComboBox)sender;
                csComboItem_String item = (csComboItem_String)ourComboBox.SelectedItem;

                // With a live connection, a change of type also updates the charts. The branch
                // below for the other connection flags does the same work; with no connection,
                // only the type and index are stored.
                if (iqFeedLaunched && iqFeedLevel1Connected)
                {
                    csUtilities.HFFFootprintType oldFootprintType = hffFootprintType;

                    csUtilities.HFFFootprintType newFootprintType = (csUtilities.HFFFootprintType)Enum.Parse(typeof(csUtilities.HFFFootprintType), item.Text);
                    hffFootprintType = newFootprintType;

                    if (newFootprintType != oldFootprintType)
                    {
                        // The index maps None to 0, Fast to 1, Standard to 2 and CVDOnly to 3. Any
                        // other member leaves iqFeedTextToBeDisplayedIndex unchanged.
                        if (newFootprintType == csUtilities.HFFFootprintType.None)
                        {
                            iqFeedTextToBeDisplayedIndex = 0;
                        }
                        else if (newFootprintType == csUtilities.HFFFootprintType.Fast)
                        {
                            iqFeedTextToBeDisplayedIndex = 1;
                        }
                        else if (newFootprintType == csUtilities.HFFFootprintType.Standard)
                        {
                            iqFeedTextToBeDisplayedIndex = 2;
                        }
                        else if (newFootprintType == csUtilities.HFFFootprintType.CVDOnly)
                        {
                            iqFeedTextToBeDisplayedIndex = 3;
                        }

                        try
                        {
                            for (int i = 0; i < iqFeedInstrumentsSubscribed.Count; i++)
                            {
                                // The try is per instrument, so an object whose Tag is not a
                                // byte[] only stops the rest of that instrument's objects. The
                                // next instrument is still processed.
                                try
                                {
                                    // For each subscribed instrument, the chart at [0][i][3] is
                                    // checked. Every graph object there carries a byte[] Tag whose
                                    // first byte is the footprint index it belongs to. Example:
                                    // index 2 shows objects tagged 2 and hides those tagged 0, 1
                                    // or 3.
                                    int numberOfGraphObjectsI = iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList.Count;
                                    for (int j = 0; j < numberOfGraphObjectsI; j++)
                                    {
                                        byte[] temp = (byte[])iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList[j].Tag;
                                        int graphObjectsTag = temp[0];
                                        if (graphObjectsTag != iqFeedTextToBeDisplayedIndex)
                                        {
                                            iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList[j].IsVisible = false;
                                        }
                                        else
                                        {
                                            iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList[j].IsVisible = true;
                                        }
                                    }
                                }
                                catch
                                {
                                    // do nothing
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else if (ninjaTraderConnected || sierraConnected || quareviaConnected)
                {
                    csUtilities.HFFFootprintType oldFootprintType = hffFootprintType;

                    csUtilities.HFFFootprintType newFootprintType = (csUtilities.HFFFootprintType)Enum.Parse(typeof(csUtilities.HFFFootprintType), item.Text);
                    hffFootprintType = newFootprintType;

                    if (newFootprintType != oldFootprintType)
                    {
                        if (newFootprintType == csUtilities.HFFFootprintType.None)
                        {
                            iqFeedTextToBeDisplayedIndex = 0;
                        }
                        else if (newFootprintType == csUtilities.HFFFootprintType.Fast)
                        {
                            iqFeedTextToBeDisplayedIndex = 1;
                        }
                        else if (newFootprintType == csUtilities.HFFFootprintType.Standard)
                        {
                            iqFeedTextToBeDisplayedIndex = 2;
                        }
                        else if (newFootprintType == csUtilities.HFFFootprintType.CVDOnly)
                        {
                            iqFeedTextToBeDisplayedIndex = 3;
                        }

                        try
                        {
                            for (int i = 0; i < iqFeedInstrumentsSubscribed.Count; i++)
                            {
                                try
                                {
                                    int numberOfGraphObjectsI = iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList.Count;
                                    for (int j = 0; j < numberOfGraphObjectsI; j++)
                                    {
                                        byte[] temp = (byte[])iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList[j].Tag;
                                        int graphObjectsTag = temp[0];
                                        if (graphObjectsTag != iqFeedTextToBeDisplayedIndex)
                                        {
                                            iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList[j].IsVisible = false;
                                        }
                                        else
                                        {
                                            iqFeedCurrentTimeFrameZedGraphControl[0][i][3].GraphPane.GraphObjList[j].IsVisible = true;
                                        }
                                    }
                                }
                                catch
                                {
                                    // do nothing
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    // No data connection is active, so only the type and index are stored. Charts
                    // created later can read them.
                    hffFootprintType = (csUtilities.HFFFootprintType)Enum.Parse(typeof(csUtilities.HFFFootprintType), item.Text);

                    if (hffFootprintType == csUtilities.HFFFootprintType.None)
                    {
                        iqFeedTextToBeDisplayedIndex = 0;
                    }
                    else if (hffFootprintType == csUtilities.HFFFootprintType.Fast)
                    {
                        iqFeedTextToBeDisplayedIndex = 1;
                    }
                    else if (hffFootprintType == csUtilities.HFFFootprintType.Standard)
                    {
                        iqFeedTextToBeDisplayedIndex = 2;
                    }
                    else if (hffFootprintType == csUtilities.HFFFootprintType.CVDOnly)
                    {
                        iqFeedTextToBeDisplayedIndex = 3;
                    }
                }

            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Left empty because setting SelectedIndex from code, as the revert below does, raises
        /// SelectedIndexChanged. Only SelectionChangeCommitted, which fires on user selections,
        /// acts on the choice.
        /// </summary>
        private void comboBoxHFFPlatformToConnectTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // do nothing, the selection is handled when committed
        }

        /// <summary>
        /// The new platform choice is only saved to the settings file here. hffPlatformToConnectTo
        /// itself is not changed, so the running session keeps its current platform.
        /// </summary>
        private void comboBoxHFFPlatformToConnectTo_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                // pop up message to user, this will take effect on next application start!
                bool dealWithNewPlatformSelection = false;
                try
                {
                    DialogResult result;
                    result = MessageBox.Show(this, "Important Note: Your new data feed selection will only take effect when you close and restart the application! Click 'OK' to save this selection or 'Cancel' to ignore it.", "", MessageBoxButtons.OKCancel);
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        dealWithNewPlatformSelection = true;
                    }
                }
                catch
                {
                    // do nothing, just execute the below code
                }

                // On Cancel, or if the dialog itself fails, the combo box is put back to the
                // current platform and nothing is saved.
                if (!dealWithNewPlatformSelection)
                {
                    try
                    {
                        string platformToConnectToString = Enum.GetName(typeof(HFFPlatformToConnectTo), hffPlatformToConnectTo);

                        // Finds the platform's position in Enum.GetNames order, which is by
                        // underlying value. This matches the combo box only if its items are in
                        // that same order. If no name matches, the index equals the number of
                        // names; if that is out of range, the setter throws and the catch swallows
                        // it.
                        int valuesIndex = 0;
                        foreach (string nameStr in Enum.GetNames(typeof(HFFPlatformToConnectTo)))
                        {
                            if (nameStr == platformToConnectToString)
                            {
                                break;
                            }
                            valuesIndex++;
                        }
                        // Setting SelectedIndex from code does not raise SelectionChangeCommitted,
                        // so this revert does not call this handler again.
                        comboBoxHFFPlatformToConnectTo.SelectedIndex = valuesIndex;
                    }
                    catch
                    {
                        // do nothing; just let them select what they want next time
                    }
                    return;
                }

                ComboBox ourComboBox = (ComboBox)sender;
                csComboItem_String item = (csComboItem_String)ourComboBox.SelectedItem;

                HFFPlatformToConnectTo newPlatformToConnectTo = (HFFPlatformToConnectTo)Enum.Parse(typeof(HFFPlatformToConnectTo), item.Text);

                // The file holds two lines: the platform's enum name, then sierraPortNumber. The
                // current port is written back along with every platform choice.
                string platformToConnectToFilePath = csUtilities.applicationSettingsIniFilesFolderPath + @"\General\PlatformToConnectTo.txt";
                List<string> lines = new List<string>();
                lines.Add(Enum.GetName(typeof(HFFPlatformToConnectTo), newPlatformToConnectTo));
                lines.Add(sierraPortNumber.ToString());

                csIO.WriteToFile(platformToConnectToFilePath, lines, true);

            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Adds three entries to the chart's context menu, each with its Click handler. Each is
        /// added only when Items.ContainsKey with its text finds nothing. The new item is reached
        /// as the last item in the collection so its handler can be attached.
        /// </summary>
        private void zedGraphControl_HFF_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            if (!((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.ContainsKey("Pause Live Plot"))
            {
                ((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.Add("Pause Live Plot");
                ((System.Windows.Forms.Control)sender).ContextMenuStrip.Items[((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.Count - 1].Click += new EventHandler(zedGraphControl_ContextMenuBuilder_PauseLivePlotClick);
                ((System.Windows.Forms.ToolStripMenuItem)((System.Windows.Forms.Control)sender).ContextMenuStrip.Items[((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.Count - 1]).Checked = checkBoxPauseLivePlot.Checked;
            }
            if (!((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.ContainsKey("Instruments/Settings"))
            {
                ((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.Add("Instruments/Settings");
                ((System.Windows.Forms.Control)sender).ContextMenuStrip.Items[((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.Count - 1].Click += new EventHandler(toolStripMenuItemInstrumentsAndSettings_Click);
            }
            if (!((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.ContainsKey("Show DOM"))
            {
                ((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.Add("Show DOM");
                ((System.Windows.Forms.Control)sender).ContextMenuStrip.Items[((System.Windows.Forms.Control)sender).ContextMenuStrip.Items.Count - 1].Click += new EventHandler(showDOMToolStripMenuItem_Click);
            }
        }

        /// <summary>
        /// The symbol and its changed flag are set together under sierraTickerFromIDLock. A reader
        /// that takes the same lock never sees the flag without the matching symbol.
        /// </summary>
        private void sierraDTCClient_SecurityDefinitionResponseEvent(object sender, DTCProtocol.csSecurityDefinitionResponseEventArgs e)
        {
            try
            {
                lock (sierraTickerFromIDLock)
                {
                    sierraTickerFromIDChanged = true;
                    sierraTickerFromID = e.InstrumentFromDTCMarketSymbolID;
                }
            }
            catch
            {
                // nothing
            }
        }

        private void sierraDTCClient_ConnectedEvent(object sender, DTCProtocol.csConnectedEventArgs e)
        {
            // The flag is set before the UI updates, so it holds even if Invoke fails.
            sierraConnected = true;

            try
            {
                // Invoke blocks the DTC client's event thread until the UI thread has applied the
                // status text.
                this.Invoke(new UpdateTextBoxHandler(this.UpdateTextBox), new object[] { textBoxHFFConnectionStatus, (e.TimeStamp.ToString("HH:mm:ss.fff") + ": Connected.") });

                this.Invoke(new UpdateListBoxLogsHandler(this.UpdateListBoxLogs), "Connected to SierraChart...");
            }
            catch
            {
                // do nothing
            }
        }

        private void sierraDTCClient_DisconnectedEvent(object sender, DTCProtocol.csDisconnectedEventArgs e)
        {
            // Only the status text and the log change here; sierraConnected is left as it is.
            try
            {
                this.Invoke(new UpdateTextBoxHandler(this.UpdateTextBox), new object[] { textBoxHFFConnectionStatus, (e.TimeStamp.ToString("HH:mm:ss.fff") + ": Disconnected-waiting for automatic reconnection.") });

                this.Invoke(new UpdateListBoxLogsHandler(this.UpdateListBoxLogs), "Disconnected from SierraChart...");
            }
            catch
            {
                // do nothing
            }
        }

        private void sierraDTCClient_BulkLevel1UpdateEvent(object sender, DTCProtocol.csBulkLevel1UpdateEventArgs e)
        {
            // don't call UpdatePlotDataWithTickData directly, just queue it for now!
            lock (iqFeedLevel1PlotLockObject)
            {
                // The event args are stored whole, under the same lock as the pipe's level 1 plot
                // lists, so one lock guards level 1 plot data from both sources.
                sierraLevel1PlotBytesRead.Add(e);
            }
        }

        private void sierraDTCClient_BulkLevel2UpdateEvent(object sender, DTCProtocol.csBulkLevel2UpdateEventArgs e)
        {
            // don't call UpdatePlotDataWithMarketDepthData directly, just queue it for now (it has to run on the main ui thread)
            lock (iqFeedLevel2PlotLockObject)
            {
                // Queued under the level 2 plot lock, like the pipe's level 2 data, for the
                // UI-thread consumer to process later.
                sierraLevel2PlotBytesRead.Add(e);
            }
        }

    }
}
