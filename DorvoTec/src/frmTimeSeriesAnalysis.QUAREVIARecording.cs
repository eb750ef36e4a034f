/*
 * Records the QUAREVIA feed to raw binary files and runs end-of-day processing on them, as part of
 * the time series analysis form. SetQUAREVIALevelXFilePaths builds the next numbered file name for
 * a level. The write methods take a snapshot of that level's byte buffer and write it to that
 * name. When the stored processing date is earlier than today, the write methods start a thread.
 * That thread builds single-instrument files through _csDatabaseRelated and then moves the day's
 * folders to the backup drive. Errors from file and thread work go into iqFeedErrorMessages under
 * iqFeedLockObject. The overloads that take a date report errors to the log list box instead.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Management;

using DataAccess;
using TradingRelated;
using System.Data.SqlClient;


namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form

    {
        public delegate void QUAREVIAReconnectionCleanupHandler();

        /// <summary>
        /// Used with Control.Invoke below to run UpdateListBoxLogs on the form's UI thread when an
        /// end-of-day overload fails.
        /// </summary>
        public delegate void UpdateListBoxLogsHandler(string sMessage);

        public delegate void UpdateTextBoxHandler(TextBox textBoxToUpdate, string sMessage);

        private delegate void IsActivatedDelegate();

        /// <summary>
        /// Data platforms the form can connect to: five values, with QUAREVIA one of them.
        /// </summary>
        public enum HFFPlatformToConnectTo
        {
            IQFeed,
            NinjaTrader,
            SierraChart,
            QUAREVIA,
            DTC
        } 

        private enum ReplayPeriodType
        {
            TimeInSeconds,
            Volume,
            Level1Quote,
            Level2Quote,
            PERIOD_INTRADAY
        }

        /// <summary>
        /// Combo box entry with a string key. The box shows the entry through ToString, so the list
        /// displays Text while code reads ID.
        /// </summary>
        private class csComboItem_String
        {
            public string Text;
            public string ID;

            public csComboItem_String()
            {
            }

            /// <summary>
            /// Uses the trimmed id as both key and display text, so " ES " gives ID and Text of
            /// "ES". A null id throws at Trim.
            /// </summary>
            public csComboItem_String(string id)
            {
                ID = id.Trim();
                Text = id.Trim();
            }

            /// <summary>
            /// Trims both values, so leading or trailing spaces never reach the key or the shown
            /// text.
            /// </summary>
            public csComboItem_String(string id, string text)
            {
                ID = id.Trim();
                Text = text.Trim();
            }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// Combo box entry with an integer key. The box shows Text through ToString.
        /// </summary>
        private class csComboItem_Int
        {
            public string Text;
            public int ID;

            public csComboItem_Int()
            {
            }

            /// <summary>
            /// Display text is the number's own string, so 15 shows as "15".
            /// </summary>
            public csComboItem_Int(int id)
            {
                ID = id;
                Text = id.ToString();
            }

            public csComboItem_Int(int id, string text)
            {
                ID = id;
                Text = text.Trim();
            }

            public override string ToString()
            {
                return Text;
            }
        }

        #region Constantas
        /// <summary>
        /// Static, so every instance of the form shares this one value.
        /// </summary>
        private static double m_tick_frequency_selected = 5d;
        #endregion
        #region "HFF Specific" 

        /// <summary>
        /// When the QUAREVIA one-time password box loses focus, asks for confirmation of a changed
        /// value, then stores it or puts the old value back. The comparison uses trimmed text, so
        /// adding only spaces never prompts.
        /// </summary>
        private void textBoxQUAREVIAOneTimePassword_Leave(object sender, EventArgs e)
        {
            try
            {
                // If sender is not a TextBox, the cast throws and the outer catch shows the error
                // message.
                TextBox textBoxOneTimePassword = (TextBox)sender;

                if (quareviaOneTimePassword != textBoxOneTimePassword.Text.Trim())
                {
                    string newOneTimePassword = textBoxOneTimePassword.Text.Trim();
                    
                    bool proceedWithNewValue = false;
                    // Failures of the dialog itself are swallowed here. proceedWithNewValue then
                    // stays false and the old value is restored below.
                    try
                    {
                        // The dialog is owned by this form, and its text shows the trimmed value
                        // the user typed.
                        DialogResult dlgResult = MessageBox.Show(this, "Are you sure you want to set QUAREVIA OneTimePassword to the new value of '" + newOneTimePassword + "'?", "", MessageBoxButtons.YesNo);

                        if (dlgResult == DialogResult.Yes)
                        {
                            proceedWithNewValue = true;
                        }
                    }
                    catch (Exception)
                    {                    
                    }

                    if (!proceedWithNewValue)
                    {
                        // This resets the designer field textBoxQUAREVIAOneTimePassword, not the
                        // sender.
                        textBoxQUAREVIAOneTimePassword.Text = quareviaOneTimePassword;
                        return;
                    }
                    else
                    {   
                        // Only the trimmed value is stored. The box keeps the text as typed,
                        // spaces included.
                        quareviaOneTimePassword = newOneTimePassword; 
                    }
                }
            }
            catch (Exception excep)
            {
                MessageBox.Show("Error entering new QUAREVIA OneTimePassword: " + excep.Message);
            }
        }

        /// <summary>
        /// Builds the next raw binary file name for the given level, 1 or 2. Any other
        /// value leaves both names unchanged. The name is the raw folder plus the date folder plus
        /// "File" and the sequence number plus ".bin". For example, a sequence of 4 becomes 5 and
        /// gives "...File5.bin".
        /// </summary>
        private void SetQUAREVIALevelXFilePaths(int level)
        {
            try
            {
                if (level == 1)
                {
                    //now set up logic to write raw binary files
                    iqFeedLevel1FileSequence += 1;

                    iqFeedLevel1FileNameToWriteTo = csUtilities.quareviaRawBinaryLevel1FolderPath;
                    iqFeedLevel1FileNameToWriteTo += csUtilities.GetDateDirectoryExtension(iqFeedLevel1CurrentFolderDate);

                    // A failure to create the date folder is only logged. The name is still built,
                    // so a later File.Create into that path fails and gets logged by the write
                    // method.
                    if (!Directory.Exists(iqFeedLevel1FileNameToWriteTo))
                    {
                        try
                        {
                            Directory.CreateDirectory(iqFeedLevel1FileNameToWriteTo);
                        }
                        catch (Exception exception)
                        {                            
                            try
                            {
                                // The error list is shared with the end-of-day threads started
                                // below, so each pair of entries is added under the same lock.
                                lock (iqFeedLockObject)
                                {
                                    iqFeedErrorMessages.Add(exception.StackTrace);
                                    iqFeedErrorMessages.Add(exception.Message);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Appends "File" and the number with no separator. The date extension from
                    // csUtilities must therefore end with a path separator, or the name joins onto
                    // the folder name.
                    iqFeedLevel1FileNameToWriteTo = iqFeedLevel1FileNameToWriteTo + "File" + iqFeedLevel1FileSequence.ToString();
                    iqFeedLevel1FileNameToWriteTo += ".bin";
                }
                else if (level == 2)
                {
                    //now set up logic to write raw binary files
                    iqFeedLevel2FileSequence += 1;

                    iqFeedLevel2FileNameToWriteTo = csUtilities.quareviaRawBinaryLevel2FolderPath;
                    iqFeedLevel2FileNameToWriteTo += csUtilities.GetDateDirectoryExtension(iqFeedLevel2CurrentFolderDate);

                    if (!Directory.Exists(iqFeedLevel2FileNameToWriteTo))
                    {
                        try
                        {
                            Directory.CreateDirectory(iqFeedLevel2FileNameToWriteTo);
                        }
                        catch (Exception exception)
                        {                            
                            try
                            {
                                lock (iqFeedLockObject)
                                {
                                    iqFeedErrorMessages.Add(exception.StackTrace);
                                    iqFeedErrorMessages.Add(exception.Message);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    iqFeedLevel2FileNameToWriteTo = iqFeedLevel2FileNameToWriteTo + "File" + iqFeedLevel2FileSequence.ToString();
                    iqFeedLevel2FileNameToWriteTo += ".bin";
                }
            }
            catch (Exception exception)
            {                
                // Logging failures are swallowed so this method never throws to its caller.
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(exception.StackTrace);
                        iqFeedErrorMessages.Add(exception.Message);
                    }
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Writes the buffered level 1 bytes to the current level 1 file, then starts end-of-day
        /// processing if the processing date has fallen behind today.
        /// </summary>
        private void WriteQUAREVIALevel1DataToFile()
        {
            // The flag is raised only while the buffer is copied and cleared, and it is lowered
            // before the slower file write.
            iqFeedAccessingLevel1BytesToWrite = true;
            // ToArray then Clear moves the buffered bytes into a local array. Bytes added after
            // the Clear wait for the next call.
            byte[] bytes = iqFeedLevel1BytesToWrite.ToArray();
            iqFeedLevel1BytesToWrite.Clear(); 
            // Copying the name keeps this write on its file even if SetQUAREVIALevelXFilePaths
            // changes the field during the write.
            string stringIQFeedLevel1File = iqFeedLevel1FileNameToWriteTo; 
            iqFeedAccessingLevel1BytesToWrite = false;
            //Try to write from the copied-over data structures
            try
            {
                // An empty buffer creates no file, but the end-of-day check below still runs.
                if (bytes.Length > 0)
                {
                    // File.Create overwrites any file of the same name. The sequence number is
                    // therefore what keeps earlier chunks from being lost.
                    using (BinaryWriter binWriter = new BinaryWriter(File.Create(stringIQFeedLevel1File)))
                    {
                        binWriter.BaseStream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception exception)
            {                
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(exception.StackTrace);
                        iqFeedErrorMessages.Add(exception.Message);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Starts a pass only when the stored date is earlier than today. The pass sets that
            // field to today, so later writes that see the new date don't start another one.
            if (iqFeedLevel1FolderToProcessEndOfDayDataDate.Date < DateTime.Now.Date)
            {
                ThreadStart ts = new ThreadStart(EndOfDayProcessDownloadedQUAREVIALevel1Data);
                Thread thread = new Thread(ts);

                // A new Thread is a foreground thread by default, so a running pass keeps the
                // process alive until it ends.
                thread.Start();
            }
        }

        /// <summary>
        /// Level 2 version of the write above. It uses level 2's buffer, flag, file name and
        /// processing date.
        /// </summary>
        private void WriteQUAREVIALevel2DataToFile()
        {
            iqFeedAccessingLevel2BytesToWrite = true;
            // Takes the bytes out of the buffer and empties it, as the level 1 writer does.
            byte[] bytes = iqFeedLevel2BytesToWrite.ToArray();
            iqFeedLevel2BytesToWrite.Clear();  
            string stringIQFeedLevel2File = iqFeedLevel2FileNameToWriteTo;
            iqFeedAccessingLevel2BytesToWrite = false;

            //Try to write from the copied-over data structures
            try
            {
                if (bytes.Length > 0)
                {
                    using (BinaryWriter binWriter = new BinaryWriter(File.Create(stringIQFeedLevel2File)))
                    {
                        binWriter.BaseStream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception exception)
            {               
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(exception.StackTrace);
                        iqFeedErrorMessages.Add(exception.Message);
                    }
                }
                catch (Exception)
                {
                }
            }

            // Same date rule as level 1, using the level 2 processing date.
            if (iqFeedLevel2FolderToProcessEndOfDayDataDate.Date < DateTime.Now.Date)
            {
                ThreadStart ts = new ThreadStart(EndOfDayProcessDownloadedQUAREVIALevel2Data);
                Thread thread = new Thread(ts);

                thread.Start();
            }
        }

        /// <summary>
        /// Thread entry point for level 1. It builds single-instrument files for the stored day,
        /// then moves that day's folders to the backup drive.
        /// </summary>
        private void EndOfDayProcessDownloadedQUAREVIALevel1Data()
        {
            // The date is read before the field is set to today, so this pass still works on the
            // day that was pending.
            DateTime dateTimeCurrentFolderDate = iqFeedLevel1FolderToProcessEndOfDayDataDate.Date;
            iqFeedLevel1FolderToProcessEndOfDayDataDate = DateTime.Now.Date;

            try
            {
                // A failure here is logged, and the backup step below still runs.
                _csDatabaseRelated.CreateLevel1SingleInstrumentFilesFromQUAREVIARawData(dateTimeCurrentFolderDate);
            }
            catch (Exception exp)
            {
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(exp.StackTrace);
                        iqFeedErrorMessages.Add(exp.Message);
                    }
                }
                catch (Exception)
                {
                }
            }

            try
            {
                string stringToLookForInputFolder = csUtilities.quareviaRawBinaryLevel1FolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                // Puts backupDriveLetter in place of the path's first character, so the folder
                // layout is mirrored on the backup drive. For example, with "E" and "D:\raw\" the
                // result is "E:\raw\".
                string stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                // Directory.Delete without the recursive flag throws if the folder still has
                // entries or doesn't exist. In that case every later step in this try is skipped.
                Directory.Delete(stringToLookForInputFolder);

                // Second folder, the processed level 1 binaries, is moved and then deleted the
                // same way.
                stringToLookForInputFolder = csUtilities.quareviaLevel1BinaryFolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                Directory.Delete(stringToLookForInputFolder);

                stringToLookForInputFolder = csUtilities.quareviaTimeAndSalesBinaryFolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                // Time and sales files are copied, not moved, and their folder is left in place.
                csIO.CopyAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
            }
            catch (Exception exception)
            {                
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(exception.StackTrace);
                        iqFeedErrorMessages.Add(exception.Message);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same as the parameterless level 1 pass, but for a date given by the caller, and it
        /// leaves the stored processing date unchanged.
        /// </summary>
        private void EndOfDayProcessDownloadedQUAREVIALevel1Data(DateTime dateToProcess)
        {
            DateTime dateTimeCurrentFolderDate = dateToProcess;

            try
            {
                _csDatabaseRelated.CreateLevel1SingleInstrumentFilesFromQUAREVIARawData(dateTimeCurrentFolderDate);
            }
            catch (Exception exp)
            {
                UpdateListBoxLogsHandler updateListBoxLogsHandler = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                // Errors go to the log list box through Invoke, which marshals to the UI thread
                // and waits for it. This overload does not add to iqFeedErrorMessages.
                this.Invoke(updateListBoxLogsHandler, new object[] { "Error occured while creating Level1 single instrument files from raw data" });
                UpdateListBoxLogsHandler updateListBoxLogsHandler1 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateListBoxLogsHandler1, new object[] { exp.Message });
            }


            try
            {
                // The folders are handled in the same order as in the thread version: raw moved,
                // processed moved, time and sales copied.
                string stringToLookForInputFolder = csUtilities.quareviaRawBinaryLevel1FolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                string stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                Directory.Delete(stringToLookForInputFolder);

                stringToLookForInputFolder = csUtilities.quareviaLevel1BinaryFolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                Directory.Delete(stringToLookForInputFolder);

                stringToLookForInputFolder = csUtilities.quareviaTimeAndSalesBinaryFolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.CopyAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
            }
            catch (Exception exception)
            {                
                UpdateListBoxLogsHandler updateListBoxLogsHandler = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                // The message can't tell which of the three folder steps failed. Only the
                // exception text that follows says more.
                this.Invoke(updateListBoxLogsHandler, new object[] { "Error occured while moving files to backup drive" });
                UpdateListBoxLogsHandler updateListBoxLogsHandler1 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateListBoxLogsHandler1, new object[] { exception.Message });
            }
        }

        /// <summary>
        /// Thread entry point for level 2. It works like level 1 but handles only the raw and
        /// processed level 2 folders, with no time and sales copy.
        /// </summary>
        private void EndOfDayProcessDownloadedQUAREVIALevel2Data()
        {
            // Saves the pending day, then sets the field to today so later level 2 writes don't
            // start another pass.
            DateTime dateTimeCurrentFolderDate = iqFeedLevel2FolderToProcessEndOfDayDataDate.Date;
            iqFeedLevel2FolderToProcessEndOfDayDataDate = DateTime.Now.Date;

            try
            {
                // On failure the error is logged and the folder moves still run.
                _csDatabaseRelated.CreateLevel2SingleInstrumentFilesFromQUAREVIARawData(dateTimeCurrentFolderDate);
            }
            catch (Exception exp)
            {
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(exp.StackTrace);
                        iqFeedErrorMessages.Add(exp.Message);
                    }
                }
                catch (Exception)
                {
                }
            }

            try
            {
                // The backup path is built by swapping the first character, as for level 1.
                string stringToLookForInputFolder = csUtilities.quareviaRawBinaryLevel2FolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                string stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                // This Delete throws if files are left behind, and the processed folder step is
                // then skipped.
                Directory.Delete(stringToLookForInputFolder);

                stringToLookForInputFolder = csUtilities.quareviaLevel2BinaryFolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                Directory.Delete(stringToLookForInputFolder);
            }
            catch (Exception exception)
            {                
                try
                {
                    lock (iqFeedLockObject)
                    {
                        iqFeedErrorMessages.Add(exception.StackTrace);
                        iqFeedErrorMessages.Add(exception.Message);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Level 2 pass for a date the caller gives. It reports to the log list box and leaves the
        /// stored date unchanged.
        /// </summary>
        private void EndOfDayProcessDownloadedQUAREVIALevel2Data(DateTime dateToProcess)
        {
            DateTime dateTimeCurrentFolderDate = dateToProcess;

            try
            {
                // Errors are sent to the UI thread, and the folder moves below still run.
                _csDatabaseRelated.CreateLevel2SingleInstrumentFilesFromQUAREVIARawData(dateTimeCurrentFolderDate);
            }
            catch (Exception exp)
            {
                UpdateListBoxLogsHandler updateListBoxLogsHandler = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateListBoxLogsHandler, new object[] { "Error occured while creating Level2 single instrument files from raw data" });
                UpdateListBoxLogsHandler updateListBoxLogsHandler1 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateListBoxLogsHandler1, new object[] { exp.Message });
            }

            try
            {
                // Raw level 2 folder: moved to backup, then deleted.
                string stringToLookForInputFolder = csUtilities.quareviaRawBinaryLevel2FolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                string stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                Directory.Delete(stringToLookForInputFolder);

                // Processed level 2 folder, handled the same way. It is reached only if the raw
                // folder's delete succeeded.
                stringToLookForInputFolder = csUtilities.quareviaLevel2BinaryFolderPath + csUtilities.GetDateDirectoryExtension(dateTimeCurrentFolderDate);
                stringToLookForBackupFolder = csUtilities.backupDriveLetter + stringToLookForInputFolder.Substring(1);
                csIO.MoveAllFiles(stringToLookForInputFolder, stringToLookForBackupFolder, false, false);
                Directory.Delete(stringToLookForInputFolder);
            }
            catch (Exception exception)
            {                
                // Reports the backup failure and its exception text as two separate log entries.
                UpdateListBoxLogsHandler updateListBoxLogsHandler = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateListBoxLogsHandler, new object[] { "Error occured while moving files to backup drive" });
                UpdateListBoxLogsHandler updateListBoxLogsHandler1 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
                this.Invoke(updateListBoxLogsHandler1, new object[] { exception.Message });
            }
        }
        #endregion
    }
}
