/*
 * Receives the market-data gateway's client events, records its level 1 and level 2 quote batches
 * as raw byte records, keeps the gateway login details on disk, and checks the product licence at
 * startup. The client raises its events off the GUI thread, so each UI update goes through Invoke.
 * Quote batches are queued under lock for plotting and, while recording is on, appended to
 * per-level byte buffers that WriteQUAREVIALevelXBuffer copies into a staging list for a writer.
 * Contract ids become ticker strings through a table that the security-definition event swaps
 * under quareviaTickerFromIDLock and the recorder reads under the same lock. License decides
 * whether the licence is valid and, if it is not, emails machine details and launches the
 * activation tool, whose exit leads to CheckIfActivated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.Mail;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Diagnostics;
using System.Management;
//Added for IQFeed Level 1 and Level 2
using DTCProtocol;
using System.Net;
using System.Net.Sockets;
//Added for QUAREVIA API
using EvriFen;
//Added for HFF
using TradingRelated;
using DataAccess;


namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {
        #region QUAREVIA Connection Function
        /// <summary>
        /// Reports the drop with the event's own timestamp at millisecond resolution.
        /// quareviaConnected is not cleared here, and reconnecting is left to the client.
        /// </summary>
        void quareviaClient_DisconnectedEvent(object sender, EvriFen.csDisconnectedEventArgs e)
        {
            try
            {
                //Now proceed to update the items in the Form. The use of the Invoke function is needed
                //in all event handlers as Invoke provides synchronization around the GUI thread.
                UpdateTextBoxHandler updateTextBox = new UpdateTextBoxHandler(UpdateTextBox);
                // Invoke blocks until the GUI thread has run the delegate. If the form's handle is
                // gone or not yet created, Invoke throws and the empty catch drops both status
                // lines.
                this.Invoke(updateTextBox, textBoxHFFConnectionStatus, e.TimeStamp.ToString("HH:mm:ss.fff") + ": Disconnected-waiting for automatic reconnection.");
                UpdateListBoxLogsHandler updateDelegate = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateDelegate, "Disconnected from QUAREVIA...");
            }
            catch
            {
            }
        }

        /// <summary>
        /// The flag is set before any UI work, so it holds even when the Invoke calls below fail
        /// and their exception is swallowed.
        /// </summary>
        void quareviaClient_ConnectedEvent(object sender, EvriFen.csConnectedEventArgs e)
        {
            quareviaConnected = true;

            try
            {
                //Now proceed to update the items in the Form. The use of the Invoke function is needed
                //in all event handlers as Invoke provides synchronization around the GUI thread.
                UpdateTextBoxHandler updateTextBox = new UpdateTextBoxHandler(UpdateTextBox);
                this.Invoke(updateTextBox, textBoxHFFConnectionStatus, e.TimeStamp.ToString("HH:mm:ss.fff") + ": Connected.");
                UpdateListBoxLogsHandler updateDelegate = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateDelegate, "Connected to QUAREVIA...");
            }
            catch
            {
            }
        }

        void quareviaClient_SecurityDefinitionResponseEvent(object sender, EvriFen.csSecurityDefinitionResponseEventArgs e)
        {
            //Obtain a list of the QUAREVIA Tickers from the QUAREVIA Contracts called for in the event
            //handler right here
            try
            {
                // The table reference and its flag are replaced together inside the lock, so a
                // reader holding the lock never sees the flag without the new table.
                // RecordQUAREVIABatch takes this lock for each quote it looks up.
                lock (quareviaTickerFromIDLock)
                {
                    quareviaTickerFromIDChanged = true;
                    quareviaTickerFromID = e.InstrumentFromContractId;
                }
            }
            catch
            {
            }

        }

        //Level 1
        void quareviaClient_BulkLevel1UpdateEvent(object sender, EvriFen.csBulkLevel1UpdateEventArgs e)
        {
            // The batch is queued under the lock shared with the IQFeed level 1 plot, and the
            // event args object itself is kept. Recording below runs after the lock is released,
            // so writing records never holds up the plot.
            lock (iqFeedLevel1PlotLockObject)
            {
                quareviaLevel1PlotBytesRead.Add(e);
            }
            // Recording runs on the client's event thread, so a long flush wait in
            // RecordQUAREVIABatch delays this handler's return.
            if (iqFeedRecordData)
            {
                RecordQUAREVIABatch(1, e.TimeStamp, e.Quotes);
            }
         }
        //Level 2
        void quareviaClient_BulkLevel2UpdateEvent(object sender, EvriFen.csBulkLevel2UpdateEventArgs e)
        {
            // Same scheme as level 1, using the level 2 plot lock and queue.
            lock (iqFeedLevel2PlotLockObject)
            {
                quareviaLevel2PlotBytesRead.Add(e);
            }
            if (iqFeedRecordData)
            {
                RecordQUAREVIABatch(2, e.TimeStamp, e.Quotes);
            }
        }

        /// <summary>
        /// Recording: adds a batch's quotes to the raw buffer of the given level as the records that
        /// csDatabaseRelated.CreateLevel1/Level2SingleInstrumentFilesFromQUAREVIARawData split by
        /// instrument: ticks, symbol length, symbol, an 8-byte value, a 4-byte value, then level 1
        /// the kind (0 ask, 1 bid, 2 trade) with price and size; level 2 gives each quote a price
        /// record (1, side, price, 0) and a size record (0, side, size, 0), side 1 bid and 0 ask,
        /// the two kinds csStatisticsMath reads back. Prices are the gateway's integers. A buffer
        /// over its limit, or of an earlier day, is written out first.
        /// </summary>
        private void RecordQUAREVIABatch(int level, DateTime time, List<EvriFen.csQuote> quotes)
        {
            try
            {
                // Any level other than 1 is treated as level 2 here and in every later level
                // choice.
                List<byte> bytesRead = level == 1 ? iqFeedLevel1BytesRead : iqFeedLevel2BytesRead;
                // Only calendar dates are compared. With a folder date of 2 March 23:59 and a
                // batch at 3 March 00:00 this is true. A batch stamped earlier than the folder
                // date gives false and is simply appended.
                bool newDay = (level == 1 ? iqFeedLevel1CurrentFolderDate : iqFeedLevel2CurrentFolderDate).Date < time.Date;
                // The size limit is checked before this batch is appended, so a buffer can exceed
                // its limit by up to one batch. For example, with a limit of 1,000,000 and 999,990
                // bytes held, nothing is flushed now, the batch is appended, and the flush happens
                // on the next batch.
                if (newDay || bytesRead.Count > (level == 1 ? iqFeedLevel1BufferByteLimit : iqFeedLevel2BufferByteLimit))
                {
                    // The old day's bytes are flushed before the folder date moves on. The flush
                    // sets the file path from the current folder date, so updating the date first
                    // would file the previous day's data under the new day.
                    WriteQUAREVIALevelXBuffer(level, false);
                }
                if (newDay && level == 1)
                {
                    // Restarts the file numbering and moves the folder date to this batch, so the
                    // new day's folder begins a fresh sequence.
                    iqFeedLevel1FileSequence = -1;
                    iqFeedLevel1CurrentFolderDate = time;
                }
                if (newDay && level == 2)
                {
                    iqFeedLevel2FileSequence = -1;
                    iqFeedLevel2CurrentFolderDate = time;
                }

                // The tick count is taken once per batch, so every record from the batch carries
                // the same 8 bytes, in the machine's byte order as BitConverter gives them.
                byte[] ticks = BitConverter.GetBytes(time.Ticks);
                foreach (EvriFen.csQuote quote in quotes)
                {
                    string symbol;
                    lock (quareviaTickerFromIDLock)
                    {
                        // The lock is taken per quote, so the table can be swapped between two
                        // quotes of the same batch. A failed lookup throws into the catch below,
                        // and records already appended from this batch stay in the buffer.
                        symbol = quareviaTickerFromID[(int)quote.ContractId];
                    }
                    // The ASCII bytes are cached per symbol and the cache only grows. The length
                    // prefix is a single byte, so the record format holds symbols of up to 255
                    // bytes.
                    if (!quareviaInstrumentToAsciiBytes.ContainsKey(symbol))
                    {
                        quareviaInstrumentToAsciiBytes.Add(symbol, ascii.GetBytes(symbol));
                    }
                    byte[] symbolBytes = quareviaInstrumentToAsciiBytes[symbol];
                    // Appends one record: 8 tick bytes, 1 length byte, the symbol, an 8-byte
                    // double, a 4-byte int, then the trailing bytes. For symbol "ES", a level 1
                    // record is 8+1+2+8+4+1 = 24 bytes. Each level 2 record is 25 bytes, and there
                    // are two per quote, so 50 bytes per quote.
                    Action<double, int, byte[]> addRecord = (value, itemCode, last) =>
                    {
                        bytesRead.AddRange(ticks);
                        bytesRead.Add((byte)symbolBytes.Length);
                        bytesRead.AddRange(symbolBytes);
                        bytesRead.AddRange(BitConverter.GetBytes(value));
                        bytesRead.AddRange(BitConverter.GetBytes(itemCode));
                        bytesRead.AddRange(last);
                    };
                    if (level == 1)
                    {
                        // A trade takes precedence over the bid flag: IsTrade true gives kind 2
                        // whatever IsBidUpdate says. The size is truncated to int and goes in the
                        // 4-byte slot.
                        addRecord(quote.Price, (int)quote.Size, new byte[] { (byte)(quote.IsTrade ? 2 : quote.IsBidUpdate ? 1 : 0) });
                    }
                    else
                    {
                        // For level 2 the int slot is always 0. The first trailing byte tells a
                        // price record (1) from a size record (0), and the second gives the side.
                        // The size is widened to a double to fit the value slot.
                        addRecord(quote.Price, 0, new byte[] { 1, (byte)(quote.IsBidUpdate ? 1 : 0) });
                        addRecord(quote.Size, 0, new byte[] { 0, (byte)(quote.IsBidUpdate ? 1 : 0) });
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors go to the shared error list under iqFeedLockObject, stack trace first and
                // then message, so each failure adds two entries.
                lock (iqFeedLockObject)
                {
                    iqFeedErrorMessages.Add(exception.StackTrace);
                    iqFeedErrorMessages.Add(exception.Message);
                }
            }
        }

        /// <summary>
        /// Recording: hands the given level's raw buffer to its QUAREVIA writer under the next File<n>.bin
        /// name, on a new thread while the feed runs, or on this thread (wait) at shutdown so
        /// nothing is lost at exit. An empty buffer is left alone.
        /// </summary>
        private void WriteQUAREVIALevelXBuffer(int level, bool wait)
        {
            // Returns without touching anything when recording is off or the live buffer is null
            // or empty, so a shutdown call with no data never advances the file name.
            List<byte> bytesRead = level == 1 ? iqFeedLevel1BytesRead : iqFeedLevel2BytesRead;
            if (!iqFeedRecordData || bytesRead == null || bytesRead.Count == 0)
            {
                return;
            }
            // The path is set before the copy so this buffer gets its own next file name.
            SetQUAREVIALevelXFilePaths(level);
            // Polls every 5 ms while this level's staging-in-use flag is set, because the single
            // staging list per level must not be overwritten while a writer is still reading it.
            // When called from the feed thread, this also holds up the feed until the previous
            // file is done.
            while (level == 1 ? iqFeedAccessingLevel1BytesToWrite : iqFeedAccessingLevel2BytesToWrite)
            {
                Thread.Sleep(5);
            }
            // The live bytes are moved into the staging list and the live buffer is emptied, so
            // recording continues into an empty list while the writer works from the copy.
            List<byte> bytesToWrite = level == 1 ? iqFeedLevel1BytesToWrite : iqFeedLevel2BytesToWrite;
            bytesToWrite.Clear();
            bytesToWrite.AddRange(bytesRead);
            bytesRead.Clear();
            ThreadStart write = level == 1 ? new ThreadStart(WriteQUAREVIALevel1DataToFile) : new ThreadStart(WriteQUAREVIALevel2DataToFile);
            if (wait)
            {
                // At shutdown the writer runs on the calling thread, so the method returns only
                // after the file is written.
                write();
            }
            else
            {
                // A thread created this way is a foreground thread by default, so the process
                // stays alive until the write ends.
                new Thread(write).Start();
            }
        }

        void quareviaClient_LogMessageEvent(object sender, csLogMessageEventArgs e)
        {
            // Every message in the event is handled in order, and each is posted to the log list
            // box on the GUI thread before it is checked.
            List<string> logMessageStatus = e.Messages;

            try
            {
                foreach (string status in logMessageStatus)
                {
                    UpdateListBoxLogsHandler updateLog = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                    
                    this.Invoke(updateLog, status);

                    // A message starting with the client's no-one-time-password marker shuts the
                    // client down, runs the cleanup on the GUI thread, and then shows a prompt.
                    // The prompt is shown from the event thread, and the loop then goes on to the
                    // remaining messages.
                    if (status.StartsWith(csQUAREVIAClient.NO_ONETIME_PASSWORD))
                    {
                        quareviaClient.OrderlyQUAREVIAShutdown(true);

                        QUAREVIAReconnectionCleanupHandler quareviaReconnectionCleanup = new QUAREVIAReconnectionCleanupHandler(QUAREVIAReconnectionCleanup);
                        this.Invoke(quareviaReconnectionCleanup);

                        MessageBox.Show("OneTime Password is required to connect to the server. Please fill it in in the provided box and then click 'Connect' again.");
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Returns the form to its not-connected state: it re-allows a connection attempt, stops
        /// the download timer, closes every child chart window and the market depth window, turns
        /// the connect button red, and shows the one-time password box.
        /// </summary>
        public void QUAREVIAReconnectionCleanup()
        {
            try
            {
                hffConnectionToPlatformDataAttempted = false;
                m_download_frequency_Timer.Stop();
                // Invoked from the log handler, so this runs on the GUI thread, and the Invoke
                // further down runs its delegate directly.
                int i, j, k;

                //We first close all the child data windows
                for (i = 0; i < iqFeedTimeFramesInSeconds.Count; i++)
                {
                    // The window array is indexed by time frame, then instrument, then window. The
                    // inner try covers only Close, so an exception anywhere else leaves through
                    // the outer catch and also skips the status changes at the end.
                    for (j = 0; j < iqFeedInstrumentsSubscribed.Count; j++)
                    {
                        for (k = 0; k < iqFeedCurrentTimeFrameForm[i][j].Length; k++)
                        {
                            // Windows the user has already closed are skipped, because calling
                            // Close on a disposed form throws ObjectDisposedException.
                            if(!iqFeedCurrentTimeFrameForm[i][j][k].IsDisposed)
                            {
                                try
                                {
                                    iqFeedCurrentTimeFrameForm[i][j][k].Close();
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                //Second we close the child windows for the market depth of IQFeed data
                if (iqFeedFormMarketDepth != null)
                {
                    try
                    {
                        iqFeedFormMarketDepth.Close();
                    }
                    catch
                    {
                    }
                }

                UpdateTextBoxHandler updateTextBox = new UpdateTextBoxHandler(UpdateTextBox);
                this.Invoke(updateTextBox, textBoxHFFConnectionStatus, "Initilization failed");
                buttonHFFConnectToPlatformData.BackColor = Color.Red;
                // The password box and its label24 caption are shown together so the user can
                // enter the one-time password before clicking Connect again.
                textBoxQUAREVIAOneTimePassword.Visible = true;
                label24.Visible = true;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Loads the stored gateway login and connection details from two text files in
        /// Documents\DorvoTec\ under a folder named after the platform enum value.
        /// </summary>
        void GetQUAREVIACredentials()
        {
            try
            {
                // ToString on the enum member gives its name, so the folder is the platform name
                // followed by a backslash.
                string folderLocationForUserCredentialsToCQGHFF = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + @"\DorvoTec\" + (HFFPlatformToConnectTo.QUAREVIA).ToString() + @"\";
                string userCredentialFileToQUAREVIA = folderLocationForUserCredentialsToCQGHFF + @"QUAREVIA_User_Credentials.txt";
                string hffCredentialFileToQUAREVIA = folderLocationForUserCredentialsToCQGHFF + @"QUAREVIA_HFF_Credentials.txt";

                List<string> logInInformation = csIO.ReadFile(userCredentialFileToQUAREVIA);
                // The one-time password is always blanked on load, so it is never carried over
                // from one session to the next.
                textBoxQUAREVIAOneTimePassword.Text = quareviaOneTimePassword = String.Empty;
                // With fewer than two lines, the username and password fields keep whatever they
                // held before.
                if (logInInformation.Count >= 2)
                {
                    textBoxQUAREVIAUsername.Text = quareviaUsername = logInInformation[0].Trim();
                    textBoxQUAREVIAPassword.PasswordChar = '*';
                    textBoxQUAREVIAPassword.Text = quareviaPassword = logInInformation[1].Trim();
                }
               
                logInInformation = csIO.ReadFile(hffCredentialFileToQUAREVIA);
                if (logInInformation.Count >= 4)
                {
                    quareviaPrivateLabel = logInInformation[0].Trim();
                    quareviaClientId = logInInformation[1].Trim();
                    quareviaClientVersion = logInInformation[2].Trim();
                    quareviaWebhost = logInInformation[3].Trim();
                }
                
            }
            catch (Exception ex1)
            {
                // A missing folder or unreadable file, or any other exception here, is written to
                // the HFF log file instead of being shown to the user.
                List<string> printToLog = new List<string>();
                printToLog.Add("GetQUAREVIACredentials: " + ex1.Message);
                csIO.WriteToFile(hffLogFileName, printToLog, false);
            }
        }
        /// <summary>
        /// Writes username and then password, the two-line order that GetQUAREVIACredentials reads
        /// back. Any failure is silently ignored.
        /// </summary>
        void SaveQUAREVIAUserCredentials()
        {
            try
            {
                string folderLocationForUserCredentialsQUAREVIA = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + @"\DorvoTec\" + (HFFPlatformToConnectTo.QUAREVIA).ToString() + @"\";
                string userCredentialFileQUAREVIA = folderLocationForUserCredentialsQUAREVIA + @"QUAREVIA_User_Credentials.txt";
                List<string> logInInformation = new List<string>();
                logInInformation.Add(quareviaUsername);
                logInInformation.Add(quareviaPassword);
                csIO.WriteToFile(userCredentialFileQUAREVIA, logInInformation, true);
            }
            catch
            {
            }
        }

        private void textBoxQUAREVIAUsername_Leave(object sender, EventArgs e)
        {
            try
            {
                TextBox t = (TextBox)sender;
                // The comparison uses trimmed text, so adding spaces around the same name does not
                // count as a change and shows no prompt.
                if (quareviaUsername != t.Text.Trim())
                {
                    string newValue = t.Text.Trim();

                    bool proceedWithNewValue = false;
                    try
                    {
                        DialogResult result = MessageBox.Show(this, "Are you sure you want to change QUAREVIA Username from original value of '" + quareviaUsername + "' to the new value of '" + newValue + "'?", "", MessageBoxButtons.YesNo);

                        if (result == DialogResult.Yes)
                        {
                            proceedWithNewValue = true;
                        }
                    }
                    catch
                    {
                    }
                    // A dialog that fails counts as No: the box is put back to the stored name and
                    // nothing is saved.
                    if (!proceedWithNewValue)
                    {
                        try
                        {
                            textBoxQUAREVIAUsername.Text = quareviaUsername;
                        }
                        catch
                        {
                        }
                        return;
                    }

                    // The field is updated before saving, because SaveQUAREVIAUserCredentials
                    // writes from the fields and not from the text box.
                    quareviaUsername = newValue;
                    SaveQUAREVIAUserCredentials();
                }
            }
            catch (Exception ex1)
            {
                MessageBox.Show("Error entering new QUAREVIA Username: " + ex1.Message);
            }
        }

        private void textBoxQUAREVIAPassword_Leave(object sender, EventArgs e)
        {
            try
            {
                TextBox t = (TextBox)sender;                    
                // Follows the same confirm, restore-or-save flow as the username box, comparing
                // trimmed text.
                if (quareviaPassword != t.Text.Trim())
                {
                    string newValue = t.Text.Trim();

                    bool proceedWithNewValue = false;
                    try
                    {
                        DialogResult result = MessageBox.Show(this, "Are you sure you want to change QUAREVIA Password from original value of '" + quareviaPassword + "' to the new value of '" + newValue + "'?", "", MessageBoxButtons.YesNo);

                        if (result == DialogResult.Yes)
                        {
                            proceedWithNewValue = true;
                        }
                    }
                    catch
                    {
                    }
                    if (!proceedWithNewValue)
                    {
                        try
                        {
                            textBoxQUAREVIAPassword.Text = quareviaPassword;
                        }
                        catch
                        {
                        }
                        return;
                    }
                    // The field is updated first so the save below writes the new value next to
                    // the stored username.
                    quareviaPassword = newValue;
                    SaveQUAREVIAUserCredentials();
                    
                }

            }
            catch (Exception ex1)
            {
                MessageBox.Show("Error entering new QUAREVIA Password: " + ex1.Message);
            }

        }
        /// <summary>
        /// Sends the given lines as one email body, one line per line, to the activation mailbox.
        /// Any failure, including the subject extraction, is swallowed and no mail is sent.
        /// </summary>
        void SendEmailToActivation(List<string> emailMessageLines)
        {
            try
            {
                string message = string.Empty;
                int i;
                for (i = 0; i < emailMessageLines.Count; i++)
                {
                    message += emailMessageLines[i] + System.Environment.NewLine;
                }
                
                string subject = string.Empty;
                // The subject is the second line with its first five characters and its last
                // character removed. GenerateLicenseInfo writes that line as "Key: <key>,", so for
                // "Key: AB," (length 8) Substring(5, 2) gives "AB". A list with fewer than two
                // lines, or a second line under six characters, throws here.
                subject = emailMessageLines[1].Substring(5, emailMessageLines[1].Length - 6);

                MailMessage mail = new MailMessage();
                mail.From = new MailAddress("activation@vendor.example");
                mail.To.Add("activation@vendor.example");
                mail.Subject = subject;
                mail.Body = message;

                SmtpClient SmtpServer = new SmtpClient();
                // The timeout is 60,000 ms. Send is synchronous, so the licence check that calls
                // this can block for up to a minute.
                SmtpServer.Timeout = 60000;
                SmtpServer.Port = 587;
                SmtpServer.Host = "mail.vendor.example";
                SmtpServer.EnableSsl = false;
                SmtpServer.UseDefaultCredentials = false;
                SmtpServer.Credentials = new System.Net.NetworkCredential("activation@vendor.example", "SMTP_PASSWORD_PLACEHOLDER");
                SmtpServer.Send(mail);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Prompts for username and licence key until they pass the format check or the allowed
        /// attempts run out, then returns those two entries followed by hardware and network
        /// identifiers as "name: value," lines.
        /// </summary>
        List<string> GenerateLicenseInfo()
        {
            List<string> licenseInfo = new List<string>();

            string licenseUserName = string.Empty;
            string licenseKey = string.Empty;

            // Only the length of this mask is used: 7 groups of 4 plus 6 dashes makes 34
            // characters. A key passes when it is exactly 34 characters with no spaces and the
            // username is not empty.
            string licenseKeyClosedCaptioning = "XXXX-XXXX-XXXX-XXXX-XXXX-XXXX-XXXX";

            string space = " ";
            // The attempt counter is a field and is not reset here, so attempts add up across
            // calls. With a maximum of 3, the first call can show three dialogs and a later call
            // shows none.
            while((hffLicenseKeyDialogCount < hffLicenseKeyDialogCountMax) && ((licenseUserName.Length == 0) || (licenseKey.Length == 0) ||
                (licenseKey.Length != licenseKeyClosedCaptioning.Length) || (licenseKey.Contains(space))))
            {
                hffLicenseKeyDialogCount++; //Used alongside the final clause of the While Condition: hffLicenseKeyDialogCount < hffLicenseKeyDialogCountMax

                // The previous entries are passed by ref, so each new dialog opens holding what
                // the user typed last time.
                InputBox("Activation", "Enter Your HFF Website Username:", "Enter Your License Key:", ref licenseUserName, ref licenseKey);
            }
            // The exit flag is set only when the attempts are used up and the entries are still
            // invalid. Either way the lines are built and returned.
            if (hffLicenseKeyDialogCount >= hffLicenseKeyDialogCountMax)
            {
                if ((licenseUserName.Length == 0) || (licenseKey.Length == 0) || (licenseKey.Length != licenseKeyClosedCaptioning.Length) || (licenseKey.Contains(space)))
                {
                    hffLicenseKeyDialogExit = true;
                }
            }

            // The second line's "Key: " prefix and trailing comma are exactly what
            // SendEmailToActivation strips off to form the mail subject.
            licenseInfo.Add("Username: " + licenseUserName + ",");
            licenseInfo.Add("Key: " + licenseKey + ",");

            string operatingSystemSerialNumber = String.Empty;
            try
            {
                // Each query below takes the first instance with a non-empty value and skips
                // instances whose value is null. If a query throws, the exception text is recorded
                // in place of the value.
                ManagementObjectSearcher manObjOperatingSystemSerialNumber = new ManagementObjectSearcher("select SerialNumber from Win32_OperatingSystem");
                foreach (ManagementObject managementObjectOperatingSystemSerialNumber in manObjOperatingSystemSerialNumber.Get())
                {
                    if (managementObjectOperatingSystemSerialNumber["SerialNumber"] != null)
                    {
                        operatingSystemSerialNumber = managementObjectOperatingSystemSerialNumber["SerialNumber"].ToString();
                    }
                    if (operatingSystemSerialNumber.Length > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex1)
            {
                operatingSystemSerialNumber =  ex1.Message;
            }

            string CPUIDprocessorId = String.Empty;
            try
            {
                ManagementObjectSearcher manObjCPUIDprocessorId = new ManagementObjectSearcher("select ProcessorId from Win32_Processor");
                foreach (ManagementObject managementObjectCPUIDProcessorId in manObjCPUIDprocessorId.Get())
                {
                    if (managementObjectCPUIDProcessorId["ProcessorId"] != null)
                    {
                        CPUIDprocessorId = managementObjectCPUIDProcessorId["ProcessorId"].ToString();
                    }
                    if (CPUIDprocessorId.Length > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex1)
            {
                CPUIDprocessorId = ex1.Message;
            }

            string volumeSerialNumber = String.Empty;
            try
            {
                // Several logical disks can be returned, and the first one that reports a
                // non-empty volume serial number is used.
                ManagementObjectSearcher manObjVolumeSerialNumberVolatileStoreData = new ManagementObjectSearcher("select VolumeSerialNumber from Win32_LogicalDisk");
                foreach (ManagementObject managementObjectVolumeSerialNumberVolatileStoreData in manObjVolumeSerialNumberVolatileStoreData.Get())
                {
                    if (managementObjectVolumeSerialNumberVolatileStoreData["VolumeSerialNumber"] != null)
                    {
                        volumeSerialNumber = managementObjectVolumeSerialNumberVolatileStoreData["VolumeSerialNumber"].ToString();
                    }
                    if (volumeSerialNumber.Length > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex1)
            {
                volumeSerialNumber = ex1.Message;
            }

            string uuid = String.Empty;
            try
            {
                ManagementObjectSearcher ts = new ManagementObjectSearcher("select UUID from Win32_ComputerSystemProduct");
                foreach (ManagementObject mObject in ts.Get())
                {
                    if (mObject["UUID"] != null)
                    {
                        uuid = mObject["UUID"].ToString();
                    }
                    if (uuid.Length > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex1)
            {
                uuid = ex1.Message;
            }

            string boardSerialNumber = String.Empty;
            try
            {
                ManagementObjectSearcher manObjBoardSerialNumber = new ManagementObjectSearcher("select SerialNumber from Win32_BaseBoard");
                foreach (ManagementObject managementObjectBoardSerialNumber in manObjBoardSerialNumber.Get())
                {
                    if (managementObjectBoardSerialNumber["SerialNumber"] != null)
                    {
                        boardSerialNumber = managementObjectBoardSerialNumber["SerialNumber"].ToString();
                    }
                    if (boardSerialNumber.Length > 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex1)
            {
                boardSerialNumber = ex1.Message;
            }
            // Each identifier is added as a "WMI class_property: value," line after the username
            // and key lines.
            licenseInfo.Add("Win32_OperatingSystem_SerialNumber: " + operatingSystemSerialNumber + ",");
            licenseInfo.Add("Win32_Processor_ProcessorId: " + CPUIDprocessorId + ",");
            licenseInfo.Add("Win32_LogicalDisk_VolumeSerialNumber: " + volumeSerialNumber + ",");
            licenseInfo.Add("Win32_ComputerSystemProduct_UUID: " + uuid + ",");
            licenseInfo.Add("Win32_BaseBoard_SerialNumber: " + boardSerialNumber + ",");
            licenseInfo.Add("Win32_OperatingSystem_SerialNumber: " + operatingSystemSerialNumber + ",");

            string localComputerHostName = String.Empty;
            try
            {
                // If the host name cannot be read, the exception text is recorded, and the address
                // lookup below then fails into its empty catch.
                localComputerHostName = Dns.GetHostName();
            }
            catch (Exception ex1)
            {
                localComputerHostName = ex1.Message;
            }
            licenseInfo.Add("localComputerHostName: " + localComputerHostName + ",");
            try
            {
                // Each address adds two lines, its address family and then the address itself. A
                // failure on one address skips only that address.
                IPAddress[] localIP = Dns.GetHostAddresses(localComputerHostName);
                for (int k = 0; k < localIP.Length; k++)
                {
                    try
                    {
                        licenseInfo.Add("localIP: " + localIP[k].AddressFamily.ToString() + ",");
                        licenseInfo.Add("localIP: " + localIP[k].ToString() + ",");
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return licenseInfo;
        }

        void License()
        {
            // The version GUID is assigned before every TurboActivate call below.
            TurboActivate.VersionGUID = "TURBOACTIVATE_VERSION_GUID_PLACEHOLDER";

            // Genuine, GenuineFeaturesChanged and InternetError all count as activated, so a
            // failed online check does not force activation. If IsGenuine throws, the flag stays
            // false and the activation path runs.
            bool turboActivateVersionGUIDIsVersion1SOAR = false;
            IsGenuineResult productKeyEntitlementIndicator = IsGenuineResult.NotGenuine;
            try
            {
                try
                {
                    productKeyEntitlementIndicator = TurboActivate.IsGenuine(2, 2, true, true);
                    turboActivateVersionGUIDIsVersion1SOAR = (productKeyEntitlementIndicator == IsGenuineResult.Genuine || productKeyEntitlementIndicator == IsGenuineResult.GenuineFeaturesChanged || productKeyEntitlementIndicator == IsGenuineResult.InternetError);
                }
                catch (TurboActivateException exTurboActive)
                {
                    MessageBox.Show("Failed to check if activated: " + exTurboActive.Message);

                    List<string> printToLog = new List<string>();
                    printToLog.Add("Failed to check if activated: " + exTurboActive.Message);
                    csIO.WriteToFile(hffLogFileName, printToLog, false);
                }

                // When activated, the expiration feature decides the outcome: not expired lets the
                // app go ahead, with a warning in the final week; expired triggers one re-check
                // and an expiry message.
                if (turboActivateVersionGUIDIsVersion1SOAR)
                {
                    try
                    {
                        string expiration = TurboActivate.GetFeatureValue("expiration");
                        if (TurboActivate.IsDateValid(expiration, TurboActivate.TA_DateCheckFlags.TA_HAS_NOT_EXPIRED))
                        {
                            hffGoAhead = true;
                            try
                            {
                                // The date is parsed with fixed en-US rules, ignoring the user's
                                // regional settings. A parse failure lands in the empty catch
                                // below and skips the warning, but hffGoAhead is already true.
                                DateTime expirationDateTime = DateTime.Parse(expiration, new CultureInfo("en-US", false));
                                // Warns from seven days before expiry. For a licence expiring on
                                // the 10th, the warning appears on the 3rd (3rd <= 3rd) and not on
                                // the 2nd.
                                if (expirationDateTime.AddDays(-7) <= DateTime.Today)
                                {
                                    DialogResult result = MessageBox.Show(this, "Warning: Your DorvoTec license will expire on " + expirationDateTime.ToLongDateString() + ", please consider extending the license on our website. If you have already done so and this expiration date appears incorrect, please click 'Retry'.", @"", MessageBoxButtons.RetryCancel);
                                    // Retry checks again with the no-argument IsGenuine, then
                                    // re-reads the expiration and reports whether the date moved.
                                    if (result == DialogResult.Retry)
                                    {
                                        try
                                        {
                                            productKeyEntitlementIndicator = TurboActivate.IsGenuine();
                                            turboActivateVersionGUIDIsVersion1SOAR = (productKeyEntitlementIndicator == IsGenuineResult.Genuine || productKeyEntitlementIndicator == IsGenuineResult.GenuineFeaturesChanged || productKeyEntitlementIndicator == IsGenuineResult.InternetError);
                                        }
                                        catch (TurboActivateException exTurboActive)
                                        {
                                            MessageBox.Show("Failed to check if activated: " + exTurboActive.Message);

                                            List<string> printToLog = new List<string>();
                                            printToLog.Add("Failed to check if activated: " + exTurboActive.Message);
                                            csIO.WriteToFile(hffLogFileName, printToLog, false);
                                        }

                                        // If the re-check does not count as activated, the
                                        // activation path below runs, and hffGoAhead, set earlier,
                                        // is not cleared.
                                        if (turboActivateVersionGUIDIsVersion1SOAR)
                                        {
                                            expiration = TurboActivate.GetFeatureValue("expiration");
                                            if (TurboActivate.IsDateValid(expiration, TurboActivate.TA_DateCheckFlags.TA_HAS_NOT_EXPIRED))
                                            {
                                                hffGoAhead = true;
                                                try
                                                {
                                                    DateTime expirationDateTime2 = DateTime.Parse(expiration, new CultureInfo("en-US", false));
                                                    if (expirationDateTime2.Date != expirationDateTime.Date)
                                                    {
                                                        MessageBox.Show(this, "Your updated DorvoTec license expiration is " + expirationDateTime2.ToLongDateString() + ".", @"", MessageBoxButtons.OK);
                                                    }
                                                    else
                                                    {
                                                        MessageBox.Show(this, "Your updated DorvoTec license expiration is still " + expirationDateTime2.ToLongDateString() + ".", @"", MessageBoxButtons.OK);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                MessageBox.Show(this, "Your software is not activated. Please use the product key emailed to you to activate the software.", @"", MessageBoxButtons.OK);
                                            }
                                            catch
                                            {
                                            }

                                            // The machine details are mailed before the activation
                                            // tool is launched, so the dialogs in
                                            // GenerateLicenseInfo come first.
                                            SendEmailToActivation(GenerateLicenseInfo());

                                            try
                                            {
                                                Process TAProcess = new Process();
                                                // Exited fires only when EnableRaisingEvents is
                                                // true. The tool is looked up next to the running
                                                // executable.
                                                TAProcess.EnableRaisingEvents = true;
                                                ProcessStartInfo TAProcessInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "TurboActivate.exe"));
                                                TAProcess.StartInfo = TAProcessInfo;
                                                TAProcess.Exited += new EventHandler(TAProcess_Exited);
                                                TAProcess.Start();
                                            }
                                            catch (Exception ex1)
                                            {
                                                MessageBox.Show("Failed to activate: " + ex1.Message);

                                                List<string> printToLog = new List<string>();
                                                printToLog.Add("Failed to activate: " + ex1.Message);
                                                csIO.WriteToFile(hffLogFileName, printToLog, false);
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // An expired date is checked once more with a fresh IsGenuine and
                            // expiration read, so a licence renewed since the last check passes
                            // here.
                            try
                            {
                                productKeyEntitlementIndicator = TurboActivate.IsGenuine();
                                turboActivateVersionGUIDIsVersion1SOAR = (productKeyEntitlementIndicator == IsGenuineResult.Genuine || productKeyEntitlementIndicator == IsGenuineResult.GenuineFeaturesChanged || productKeyEntitlementIndicator == IsGenuineResult.InternetError);
                            }
                            catch (TurboActivateException exTurboActive)
                            {
                                MessageBox.Show("Failed to check if activated: " + exTurboActive.Message);

                                List<string> printToLog = new List<string>();
                                printToLog.Add("Failed to check if activated: " + exTurboActive.Message);
                                csIO.WriteToFile(hffLogFileName, printToLog, false);
                            }

                            if (turboActivateVersionGUIDIsVersion1SOAR)
                            {
                                expiration = TurboActivate.GetFeatureValue("expiration");
                                if (TurboActivate.IsDateValid(expiration, TurboActivate.TA_DateCheckFlags.TA_HAS_NOT_EXPIRED))
                                {
                                    hffGoAhead = true;
                                    try
                                    {
                                        DateTime expirationDateTime = DateTime.Parse(expiration, new CultureInfo("en-US", false));
                                        if (expirationDateTime.AddDays(-7) <= DateTime.Today)
                                        {
                                            MessageBox.Show(this, "Warning: Your DorvoTec license will expire on " + expirationDateTime.ToLongDateString() + ", please consider extending the license on our website.", @"", MessageBoxButtons.OK);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    // Still expired: the user is told, hffGoAhead stays unset, and
                                    // no activation tool is started.
                                    try
                                    {

                                        MessageBox.Show(this, "Your DorvoTec license has expired, please consider purchasing a new license on our website.", @"", MessageBoxButtons.OK);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    MessageBox.Show(this, "Your software is not activated. Please use the product key emailed to you to activate the software.", @"", MessageBoxButtons.OK);
                                }
                                catch
                                {
                                }

                                SendEmailToActivation(GenerateLicenseInfo());

                                try
                                {

                                    Process TAProcess = new Process();
                                    TAProcess.EnableRaisingEvents = true;

                                    ProcessStartInfo TAProcessInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "TurboActivate.exe"));
                                    TAProcess.StartInfo = TAProcessInfo;
                                    TAProcess.Exited += new EventHandler(TAProcess_Exited);
                                    TAProcess.Start();
                                }
                                catch (Exception ex1)
                                {
                                    MessageBox.Show("Failed to activate: " + ex1.Message);

                                    List<string> printToLog = new List<string>();
                                    printToLog.Add("Failed to activate: " + ex1.Message);
                                    csIO.WriteToFile(hffLogFileName, printToLog, false);
                                }
                            }

                        }

                    }
                    catch (TurboActivateException exTurboActive)
                    {
                        MessageBox.Show("Failed to check expiration: " + exTurboActive.Message);

                        List<string> printToLog = new List<string>();
                        printToLog.Add("Failed to check expiration: " + exTurboActive.Message);
                        csIO.WriteToFile(hffLogFileName, printToLog, false);
                    }
                    catch (Exception ex1)
                    {
                        MessageBox.Show("Failed to check expiration: " + ex1.Message);

                        List<string> printToLog = new List<string>();
                        printToLog.Add("Failed to check expiration: " + ex1.Message);
                        csIO.WriteToFile(hffLogFileName, printToLog, false);
                    }
                }
                else
                {
                    try
                    {
                        MessageBox.Show(this, "Your software is not activated. Please use the product key emailed to you to activate the software.", @"", MessageBoxButtons.OK);
                    }
                    catch
                    {
                    }

                    SendEmailToActivation(GenerateLicenseInfo());

                    try
                    {
                        Process TAProcess = new Process();
                        TAProcess.EnableRaisingEvents = true;

                        ProcessStartInfo TAProcessInfo = new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "TurboActivate.exe"));
                        TAProcess.StartInfo = TAProcessInfo;
                        TAProcess.Exited += new EventHandler(TAProcess_Exited);
                        TAProcess.Start();
                    }
                    catch (Exception ex1)
                    {
                        MessageBox.Show("Failed to activate: " + ex1.Message);

                        List<string> printToLog = new List<string>();
                        printToLog.Add("Failed to activate: " + ex1.Message);
                        csIO.WriteToFile(hffLogFileName, printToLog, false);
                    }
                }

            }
            catch (TurboActivateException exTurboActive)
            {
                MessageBox.Show("Error in checking if activated, please contact us to resolve this issue: " + exTurboActive.Message);

                List<string> printToLog = new List<string>();
                printToLog.Add("Error in checking if activated, please contact us to resolve this issue: " + exTurboActive.Message);
                csIO.WriteToFile(hffLogFileName, printToLog, false);
            }
            catch (Exception ex1)
            {
                MessageBox.Show("Failed to check if activated: " + ex1.Message);

                List<string> printToLog = new List<string>();
                printToLog.Add("Failed to check if activated: " + ex1.Message);
                csIO.WriteToFile(hffLogFileName, printToLog, false);
            }
        
            // When the final flag says not activated, the form is shown minimised while the
            // activation tool runs. In the expired case the flag is true, so this step is skipped.
            if (!turboActivateVersionGUIDIsVersion1SOAR)
            {
                this.Visible = true;
                WindowState = FormWindowState.Minimized;
            }
        }
        /// <summary>
        /// Exited is raised on a worker thread, so CheckIfActivated is marshalled to the GUI
        /// thread. The removal works because delegates for the same method on the same target
        /// compare equal.
        /// </summary>
        void TAProcess_Exited(object sender, EventArgs e)
        {
            ((Process)sender).Exited -= new EventHandler(TAProcess_Exited);

            this.Invoke(new IsActivatedDelegate(CheckIfActivated));
        }
        /// <summary>
        /// hffGoAhead now exists as the indicator of if we should continue
        /// </summary>
        private void CheckIfActivated()
        {
            try
            {
                if (TurboActivate.IsActivated())
                {
                    hffGoAhead = true;
                }
            }
            catch (TurboActivateException exTurboActive)
            {
                MessageBox.Show("Failed to check if activated: " + exTurboActive.Message);

                List<string> printToLog = new List<string>();
                printToLog.Add("Failed to check if activated: : " + exTurboActive.Message);
                csIO.WriteToFile(hffLogFileName, printToLog, false);
            }
            catch (Exception ex1)
            {
                MessageBox.Show("Failed to check if activated: " + ex1.Message);

                List<string> printToLog = new List<string>();
                printToLog.Add("Failed to check if activated: : " + ex1.Message);
                csIO.WriteToFile(hffLogFileName, printToLog, false);
            }

            if (!hffGoAhead)
            {
                Application.Exit();
            }
            else
            {
                this.Visible = true;
                WindowState = FormWindowState.Normal;
                this.BringToFront();
            }
        }

        /// <summary>
        /// Shows a fixed-size modal dialog with two labelled text boxes and returns both entries
        /// trimmed through the ref parameters.
        /// </summary>
        public static DialogResult InputBox(string title, string promptText1, string promptText2, ref string value1, ref string value2)
        {
            Form form = new Form();
            Label label1 = new Label();
            Label label2 = new Label();
            TextBox textBox1 = new TextBox();
            TextBox textBox2 = new TextBox();
            Button buttonOk = new Button();

            form.Text = title;
            label1.Text = promptText1;
            label2.Text = promptText2;
            textBox1.Text = value1;
            textBox2.Text = value2;
            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;

            // The layout is in pixels for a 396 by 207 client area, with the two prompt and box
            // pairs stacked 70 pixels apart.
            label1.SetBounds(9, 20, 372, 13);
            textBox1.SetBounds(12, 36, 372, 20);
            label2.SetBounds(9, 90, 372, 13);
            textBox2.SetBounds(12, 106, 372, 20);
            buttonOk.SetBounds(228, 152, 75, 23);

            label1.AutoSize = true;
            textBox1.Anchor = textBox1.Anchor | AnchorStyles.Right;
            textBox2.Anchor = textBox2.Anchor | AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 207);
            form.Controls.AddRange(new Control[] { label1, label2, textBox1, textBox2, buttonOk });

            // Runs after the controls are added, so their anchors react to the resize. With label1
            // ending at 200 the width becomes max(300, 210) = 300, down from 396. The
            // left-and-right anchored boxes then span 12 to 288, and the button moves left from
            // 228 to 132.
            form.ClientSize = new Size(Math.Max(300, label1.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            // OK is both the accept and the cancel button, so Enter and Esc both return OK.
            // Closing from the title bar returns Cancel, but the values are still read back and
            // the caller's own checks decide.
            form.CancelButton = buttonOk;

            DialogResult dialogResult = form.ShowDialog();
            // The entries are read after the dialog closes and are trimmed, so leading or trailing
            // spaces never reach the key check.
            value1 = textBox1.Text.Trim();
            value2 = textBox2.Text.Trim();
            return dialogResult;
        }



        private void textBoxSierraRelayServerPort_Leave(object sender, EventArgs e)
        {
            try
            {
                TextBox t = (TextBox)sender;
                // Non-numeric text makes Convert.ToInt32 throw, which skips to the message below
                // and leaves the stored port unchanged.
                if (sierraPortNumber != Convert.ToInt32(t.Text.Trim()))
                {
                    sierraPortNumber = Convert.ToInt32(t.Text.Trim());

                    try
                    {
                        string filePath = csUtilities.applicationSettingsIniFilesFolderPath + @"\General\PlatformToConnectTo.txt";
                        List<string> currentLines = csIO.ReadFile(filePath);
                        // The settings file is rewritten only when it already has at least two
                        // lines. It keeps the first line, puts the new port second, and drops any
                        // lines after that.
                        if (currentLines.Count > 1)
                        {
                            string platformOption = currentLines[0].Trim();
                            List<string> fileLinesToSave = new List<string>();
                            fileLinesToSave.Add(platformOption);
                            fileLinesToSave.Add(sierraPortNumber.ToString());
                            csIO.WriteToFile(filePath, fileLinesToSave, true);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch(Exception ex1)
            {
                MessageBox.Show("Error entering Sierra Relay Server Port Number: " + ex1.Message);
            }
        }

    }
}
