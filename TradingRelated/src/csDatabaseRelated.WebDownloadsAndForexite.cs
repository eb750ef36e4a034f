/*
 * Downloads historical forex price files and reshapes one-minute rows into per-pair, per-day text
 * files inside a dated folder tree. Each download method turns dates into three parallel lists
 * (local folder, local file name, URL) and hands them to WebDownloadOfHistoricalData. That method
 * skips files that already exist unless overwrite is set, and it logs failures to
 * WebDownloadOfHistoricalData.txt. Forexite day zips are then unpacked and split by pair into
 * ByCurrencyPair\PAIR\M-D-YYYY.txt, read back as csOHLCData, shifted from Central European time to
 * the machine's local time, scaled to points and written per day under FirstIterationSplit.
 * CopyForexiteFilesToDateFoldersStructure finally copies those files to year\month\day\PAIR.txt.
 * Most steps catch and discard exceptions, so a failure usually skips a file, line or folder
 * rather than ending the run.
 */
using System;
using System.Collections.Generic;
using QLNet;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using DataAccess;

namespace TradingRelated
{
    public partial class csDatabaseRelated: csStatisticsMath
    {
        /// <summary>
        /// Merges the rows of each ByCurrencyPair source file for one pair into the
        /// FirstIterationSplit file that has the same name. A source file is used only when a
        /// destination file with that exact name already exists. Its rows are converted to the
        /// destination layout (local time, scaled prices) and placed before the destination's
        /// existing lines. Nothing here catches exceptions, so a short or malformed source line
        /// throws out of the whole method and the remaining files are not processed.
        /// </summary>
        public void FillInMissingSundaysData(string currencySymbol)
        {
            char[] delimiterChars = { ',' };
            char[] earlierDateChars = { '-' };
            // Prices are stored as whole points: 10000 per unit for most pairs and 100 for pairs
            // ending in JPY. So 1.23456 becomes 12346 and 110.123 becomes 11012.
            double multiplier = 10000;
            if(currencySymbol.EndsWith("JPY"))
            {
                multiplier = 100;
            }

            // Its UTC offset is 1 hour in winter and 2 in summer, and the rows are shifted by that
            // offset.
            TimeZoneInfo centralEuropeTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Central Europe Standard Time");

            // The source folder holds the per-pair M-D-YYYY.txt files that
            // SplitForexiteFilesToSourceDirectory writes. The destination is a fixed path on drive
            // F.
            string sourceDataCurrencyFolderPath = csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\ByCurrencyPair\\" + currencySymbol + "\\" ;
            string destinationDataCurrencyFolderForDateFoldersStructurePath = "F:\\TickDataStorage\\OneMinuteOHLCHistory\\FirstIterationSplit\\" + currencySymbol + "\\";

            DirectoryInfo diSource = new DirectoryInfo(sourceDataCurrencyFolderPath);
            FileInfo[] sourceDataFileInfoList1 = diSource.GetFiles();

            DirectoryInfo diDestination = new DirectoryInfo(destinationDataCurrencyFolderForDateFoldersStructurePath);
            FileInfo[] destinationDataFileInfoList1 = diDestination.GetFiles();

            // Only the set of names matters, and each value just repeats its key. Names from one
            // directory listing are unique, so Add never meets a duplicate.
            Dictionary<string, string> destinationDataFileInfoDictionary = new Dictionary<string, string>();

            foreach(FileInfo tempInfo in destinationDataFileInfoList1)
            {
                destinationDataFileInfoDictionary.Add(tempInfo.Name, tempInfo.Name);
            }

            foreach(FileInfo tempSourceFileInfo in sourceDataFileInfoList1)
            {
                // Only names present in both folders are processed. A source day that has no
                // destination file is skipped, not created.
                if(destinationDataFileInfoDictionary.ContainsKey(tempSourceFileInfo.Name) == true)
                {
                    List<string> sourceFileLines = csIO.ReadFile(tempSourceFileInfo.FullName);

                    List<string> tempFixedDestinationData = new List<string>();

                    for(int tt = 0; tt < sourceFileLines.Count; tt++)
                    {
                        // The limit of 8 keeps any extra commas inside the last field. Fields 0 to
                        // 6 must exist (pair, yyyyMMdd date, HHmmss time, open, high, low, close),
                        // or the indexing below throws.
                        string[] delimitedString = sourceFileLines[tt].Split(delimiterChars, 8);

                        string tempDate = delimitedString[1].Trim();

                        string tempTime = delimitedString[2].Trim();

                        // parse it out because DateTime.Parse() didn't work to take out fractional seconds

                        string tempYear = tempDate.Substring(0, 4);
                        // A date of 20100307 with a time of 000100 yields 2010, 03, 07 and 00, 01,
                        // 00. A date shorter than 8 characters or a time shorter than 6 makes
                        // Substring throw.
                        string tempMonth = tempDate.Substring(4, 2);
                        string tempDay = tempDate.Substring(6, 2);

                        string tempHour = tempTime.Substring(0, 2);
                        string tempMinute = tempTime.Substring(2, 2);
                        string tempSecond = tempTime.Substring(4, 2);

                        // Only one leading zero is removed, so "00" becomes "0". Convert.ToInt32
                        // gives the same value either way.
                        if(tempMonth.StartsWith("0")) { tempMonth = tempMonth.Substring(1, 1); }
                        if(tempDay.StartsWith("0")) { tempDay = tempDay.Substring(1, 1); }

                        if(tempHour.StartsWith("0")) { tempHour = tempHour.Substring(1, 1); }
                        if(tempMinute.StartsWith("0")) { tempMinute = tempMinute.Substring(1, 1); }
                        if(tempSecond.StartsWith("0")) { tempSecond = tempSecond.Substring(1, 1); }

                        double bufferInHours = 1;

                        DateTime preLocalDateTimeAdjustmentForTimezone = new DateTime(Convert.ToInt32(tempYear), Convert.ToInt32(tempMonth), Convert.ToInt32(tempDay), Convert.ToInt32(tempHour), Convert.ToInt32(tempMinute), Convert.ToInt32(tempSecond));

                        // GetUtcOffset reads an Unspecified DateTime as a time in the Central
                        // Europe zone, so this gives 1 in winter and 2 in summer. .Hours takes
                        // only the whole-hour part of the offset.
                        bufferInHours = centralEuropeTimeZone.GetUtcOffset(preLocalDateTimeAdjustmentForTimezone).Hours;

                        // The same wall-clock values are relabeled as UTC, so subtracting the
                        // offset gives the true UTC instant. For example, 2010-03-07 00:01 in
                        // winter minus 1 hour is 2010-03-06 23:01 UTC.
                        DateTime soughtFullLocalDateTime = new DateTime(Convert.ToInt32(tempYear), Convert.ToInt32(tempMonth), Convert.ToInt32(tempDay), Convert.ToInt32(tempHour), Convert.ToInt32(tempMinute), Convert.ToInt32(tempSecond), DateTimeKind.Utc);

                        soughtFullLocalDateTime = soughtFullLocalDateTime.AddHours(-bufferInHours);

                        // ToLocalTime converts to the time zone of the machine running this code,
                        // so the stored time depends on that machine's settings.
                        DateTime soughtFullLocalDateTimeUtcAdjusted = soughtFullLocalDateTime.ToLocalTime();

                        // Only the time of day is kept and the row's date is not written. A row
                        // whose converted time falls on another day still lands in the file named
                        // for the source day.
                        string tempTimeLookup = soughtFullLocalDateTimeUtcAdjusted.ToString("HH:mm:ss");

                        string tempOpenValue = delimitedString[3].Trim();
                        string tempHighValue = delimitedString[4].Trim();
                        string tempLowValue = delimitedString[5].Trim();
                        string tempCloseValue = delimitedString[6].Trim();

                        double ovd = System.Math.Round(Convert.ToDouble(tempOpenValue) * multiplier, 0);
                        tempOpenValue = ovd.ToString();

                        double hvd = System.Math.Round(Convert.ToDouble(tempHighValue) * multiplier, 0);
                        tempHighValue = hvd.ToString();

                        double lvd = System.Math.Round(Convert.ToDouble(tempLowValue) * multiplier, 0);
                        tempLowValue = lvd.ToString();

                        double cvd = System.Math.Round(Convert.ToDouble(tempCloseValue) * multiplier, 0);
                        tempCloseValue = cvd.ToString();

                        // The destination layout is HH:mm:ss,open,high,low,close, with no pair or
                        // date column.
                        string tempOutputStringPrefix = tempTimeLookup + "," + tempOpenValue + "," + tempHighValue + "," + tempLowValue + "," + tempCloseValue;

                        tempFixedDestinationData.Add(tempOutputStringPrefix);
                    }

                    string tempDestinationFilePath = destinationDataCurrencyFolderForDateFoldersStructurePath + tempSourceFileInfo.Name;

                    List<string> currentDestinationFile = csIO.ReadFile(tempDestinationFilePath);

                    // Converted rows are prepended only when both lists are non-empty and their
                    // first lines differ. Equal first lines are taken to mean the merge already
                    // happened, which keeps a second run from inserting the rows twice. An empty
                    // destination file is left untouched.
                    if(tempFixedDestinationData.Count > 0 && currentDestinationFile.Count > 0 && tempFixedDestinationData[0] != currentDestinationFile[0])
                    {
                        tempFixedDestinationData.AddRange(currentDestinationFile);

                        // The combined list (converted source rows first, then the old destination
                        // rows) is written back to the destination path, passing true as
                        // WriteToFile's flag.
                        csIO.WriteToFile(tempDestinationFilePath, tempFixedDestinationData, true);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the per-symbol SplitSourceFilesToDailyFiles overload once for each subfolder of the
        /// fixed SourceData folder, using the folder name as the currency symbol. All names are
        /// collected first, then processed in the order GetDirectories returned them.
        /// </summary>
        public void SplitSourceFilesToDailyFiles()
        {
            string oneMinuteOHLCSourceFolderPath = "F:\\TickDataStorage\\OneMinuteOHLCHistory\\SourceData\\";

            DirectoryInfo diSource = new DirectoryInfo(oneMinuteOHLCSourceFolderPath);

            DirectoryInfo[] currencyFolderList = diSource.GetDirectories();

            List<string> currencySymbolList = new List<string>();

            foreach(DirectoryInfo tempInfo in currencyFolderList)
            {
                currencySymbolList.Add(tempInfo.Name);
            }

            foreach(string currencySymbol in currencySymbolList)
            {
                SplitSourceFilesToDailyFiles(currencySymbol);
            }
        }

        /// <summary>
        /// Copies unzipped Dukascopy BID text files into a year\month\day folder tree under
        /// TenSecondOHLCHistory, one PAIR.txt per day per pair. Only file names containing _BID.txt
        /// are used. Any other file leaves the date string empty and fails the hyphen test, so it
        /// is passed over.
        /// </summary>
        public void CopyFilesToDateFoldersStructure()
        {
            string sourceFolderPath = csUtilities.webDownloadFolderPath + "Dukascopy\\SourceData\\Unzipped\\";
            string destinationFolderPath = "F:\\TickDataStorage\\TenSecondOHLCHistory\\";

            char[] fileNameDelimiterChars = { '-' };

            DirectoryInfo diSource = new DirectoryInfo(sourceFolderPath);
            
            DirectoryInfo[] currencyFolderList = diSource.GetDirectories();
            
            List<string> currencyFolderNameList = new List<string>();

            foreach(DirectoryInfo tempInfo in currencyFolderList)
            {
                currencyFolderNameList.Add(tempInfo.Name);
            }

            foreach(string currencySymbol in currencyFolderNameList)
            {
                string downloadForexPairFolderPath = sourceFolderPath + currencySymbol + "\\";

                // The try covers a whole currency folder. A file whose date parts are not numbers
                // throws, the remaining files of that pair are abandoned, and later pairs still
                // run.
                try
                {
                    DirectoryInfo diSourceFiles = new DirectoryInfo(downloadForexPairFolderPath);

                    FileInfo[] fileInfoList = diSourceFiles.GetFiles();

                    foreach(FileInfo tempInfo in fileInfoList)
                    {
                        string fileName = tempInfo.Name;

                        string dateString = "";

                        if(fileName.IndexOf("_BID.txt") >= 0)
                        {
                            // For example, 3-7-2010_BID.txt gives 3-7-2010.
                            dateString = fileName.Substring(0, fileName.IndexOf("_BID.txt"));
                        }

                        if(dateString.IndexOf("-") >= 0)
                        {
                            // The limit of 3 leaves everything after the second hyphen in the year
                            // part. A name with an extra hyphen therefore fails the year
                            // conversion and throws.
                            string[] delimitedFileDateParts = dateString.Split(fileNameDelimiterChars, 3);

                            if(delimitedFileDateParts.Length == 3)
                            {
                                // Names are built as Month-Day-Year elsewhere in this class, so
                                // part 0 is the month and part 1 is the day. The folders come out
                                // as year\month\day.
                                int day = Convert.ToInt32(delimitedFileDateParts[1].Trim());
                                int month = Convert.ToInt32(delimitedFileDateParts[0].Trim());
                                int yearOfFile = Convert.ToInt32(delimitedFileDateParts[2].Trim());

                                // Folder names use the numbers without zero padding, so 3-7-2010
                                // becomes 2010\3\7\.
                                string downloadedFileYearFolderPath = destinationFolderPath + yearOfFile + "\\";
                                string downloadedFileMonthFolderPath = destinationFolderPath + yearOfFile + "\\" + month + "\\";
                                string downloadedFileDayFolderPath = destinationFolderPath + yearOfFile + "\\" + month + "\\" + day + "\\";

                                if(Directory.Exists(downloadedFileYearFolderPath) == false)
                                {
                                    Directory.CreateDirectory(downloadedFileYearFolderPath);
                                }

                                if(Directory.Exists(downloadedFileMonthFolderPath) == false)
                                {
                                    Directory.CreateDirectory(downloadedFileMonthFolderPath);
                                }

                                if(Directory.Exists(downloadedFileDayFolderPath) == false)
                                {
                                    Directory.CreateDirectory(downloadedFileDayFolderPath);
                                }

                                string destinationFilePath = downloadedFileDayFolderPath + currencySymbol + ".txt";

                                // An existing PAIR.txt is kept and skipped, so the remaining
                                // files of this currency are still copied.
                                if(File.Exists(destinationFilePath) == false)
                                {
                                    File.Copy(tempInfo.FullName, destinationFilePath, false);
                                }
                            }
                        }
                    }
                }
                catch(Exception e2)
                {
                    // The message is only stored in a local variable, so a failed pair folder
                    // writes nothing to the log.
                    string temp = e2.Message;
                }
            }
        }

        /// <summary>
        /// Downloads each item described by the three parallel lists. Index t in each list gives
        /// the folder, the local file name and the URL of one download, so all three must have at
        /// least as many entries as fileNamesToWriteTo. Items are fetched one after another in list
        /// order. Each failure is written to WebDownloadOfHistoricalData.txt in the download folder
        /// and the loop moves on.
        /// </summary>
        public void WebDownloadOfHistoricalData(List<string> localFoldersToDownloadTo, List<string> fileNamesToWriteTo, List<string> associatedFileURLs, bool overwrite)
        {
            string logDownloadFailureFolderPath = csUtilities.webDownloadFolderPath + "WebDownloadOfHistoricalData.txt";

            for(int t = 0; t < fileNamesToWriteTo.Count; t++)
            {
                try
                {
                    bool doDownload = false;

                    // With overwrite set, every item is fetched. Otherwise only items whose folder
                    // plus file name does not exist yet are fetched, so a rerun resumes where an
                    // earlier one stopped.
                    if(overwrite == true)
                    {
                        doDownload = true;
                    }
                    else
                    {
                        // The folder string must end in a path separator, because the path is
                        // built by plain concatenation.
                        string tempDestinationPath = localFoldersToDownloadTo[t] + fileNamesToWriteTo[t];

                        if(File.Exists(tempDestinationPath) == false)
                        {
                            doDownload = true;
                        }
                    }

                    if(doDownload == true)
                    {
                        csDownload tempDownload = new csDownload(localFoldersToDownloadTo[t], fileNamesToWriteTo[t], associatedFileURLs[t]);

                        // The same flag is passed to csDownload, so it can make its own decision
                        // about an existing local file.
                        tempDownload.prop_bOverwriteLocalFile = overwrite;

                        // Handlers are attached before Download is called. The error handler
                        // writes the event's progress text to the same log file.
                        tempDownload.Complete += new csDownloadEventHandler(tempDownload_Complete);
                        tempDownload.ErrorOccurred += new csDownloadEventHandler(tempDownload_ErrorOccurred);

                        // A false result logs only the URL. An exception instead logs its message
                        // plus a "file name,URL" line.
                        bool tempSuccess = tempDownload.Download();

                        if(tempSuccess == false)
                        {
                            List<string> tempContent = new List<string>();

                            tempContent.Add(associatedFileURLs[t]);

                            csIO.WriteToFile(logDownloadFailureFolderPath, tempContent, false);
                        }
                    }
                }
                catch(Exception e)
                {
                    // An exception thrown while handling one item is caught here, so the next item
                    // still runs.
                    List<string> tempContent = new List<string>();

                    tempContent.Add(e.Message);
                    tempContent.Add(fileNamesToWriteTo[t] + "," + associatedFileURLs[t]);

                    csIO.WriteToFile(logDownloadFailureFolderPath, tempContent, false);
                }
            }
        }

        /// <summary>
        /// Turns each date into one Forexite daily zip named ddMMyy.zip, fetched from
        /// year/MM/ddMMyy.zip under the base URL. For example, 7 March 2010 gives 070310.zip under
        /// 2010/03/. All zips go into the single Zipped folder, and the built lists are handed to
        /// WebDownloadOfHistoricalData.
        /// </summary>
        public void WebDownloadOfHistoricalDataForexite(List<DateTime> datesToDownload, bool overwrite)
        {
            string downloadLocalFolderPath = csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\Zipped\\";
            string baseURL = "http://www.forexite.com/free_forex_quotes/";

            List<string> localFoldersToDownloadTo = new List<string>();
            List<string> fileNamesToWriteTo = new List<string>();
            List<string> associatedFileURLs = new List<string>();

            foreach(DateTime tempDate in datesToDownload)
            {
                try
                {
                    string tempYear = tempDate.Year.ToString();
                    string tempMonth = tempDate.Month.ToString();
                    string tempDay = tempDate.Day.ToString();

                    if(tempMonth.Length == 1) { tempMonth = "0" + tempMonth; }
                    if(tempDay.Length == 1) { tempDay = "0" + tempDay; }

                    // Substring(2, 2) takes the last two digits of a four-digit year. A year below
                    // 1000 makes it throw, and the empty catch below drops that date.
                    string tempZipFileName = tempDay + tempMonth + tempYear.Substring(2, 2) + ".zip";

                    string tempInputURL = baseURL + tempYear + "/" + tempMonth + "/" + tempZipFileName;

                    localFoldersToDownloadTo.Add(downloadLocalFolderPath);
                    fileNamesToWriteTo.Add(tempZipFileName);
                    associatedFileURLs.Add(tempInputURL);
                }
                catch
                {

                }
            }

            WebDownloadOfHistoricalData(localFoldersToDownloadTo, fileNamesToWriteTo, associatedFileURLs, overwrite);
        }

        /// <summary>
        /// Expands the range into one entry per calendar day, start and end included, comparing
        /// dates only. Each entry keeps the start's time of day. A start after the end gives an
        /// empty list, so nothing is downloaded.
        /// </summary>
        public void WebDownloadOfHistoricalDataForexite(DateTime startDate, DateTime endDate, bool overwrite)
        {
            DateTime tempdtStartDate = startDate;

            List<DateTime> datesToDownload = new List<DateTime>();

            while(tempdtStartDate.Date <= endDate.Date)
            {
                datesToDownload.Add(tempdtStartDate);

                tempdtStartDate = tempdtStartDate.AddDays(1);
            }

            WebDownloadOfHistoricalDataForexite(datesToDownload, overwrite);
        }

        /// <summary>
        /// Queues BID and ASK ten-second candle files for each wanted pair and date. Each pair's
        /// first usable date comes from the second column of
        /// CurrencyToDataAvailabilityStartDates.txt in the Zipped folder. The tick method reads the
        /// third column of the same lines.
        /// </summary>
        public void WebDownloadOfHistoricalDataDukascopyTenSecondData(List<DateTime> datesToDownload, bool overwrite)
        {
            string downloadLocalFolderPath = csUtilities.webDownloadFolderPath + "Dukascopy\\SourceData\\Zipped\\";
            string baseURL = "http://www.dukascopy.com/datafeed/";

            List<string> currencyPairsToDownload = new List<string>();
            // The pair codes returned here appear unchanged in the URL and the local folder name,
            // and they serve as keys into the start-date dictionary.
            currencyPairsToDownload = GetListOfForexPairsInterestedIn();

            Dictionary<string, DateTime> currencyPairDataAvailabilityStartDates = new Dictionary<string, DateTime>();

            // Reading stops at the first failure (missing file, unparsable date or repeated pair),
            // but entries added before it are kept. A pair without an entry makes its lookup throw
            // later on.
            try
            {
                string availablePairDataStartDatesFilePath = csUtilities.webDownloadFolderPath + "Dukascopy\\SourceData\\Zipped\\CurrencyToDataAvailabilityStartDates.txt";

                char[] delimiterChars = { ',' };

                List<string> availablePairDataStartDatesFileContentsList = csIO.ReadFile(availablePairDataStartDatesFilePath);

                foreach(string contentLine in availablePairDataStartDatesFileContentsList)
                {
                    if(contentLine.IndexOf(",") >= 0)
                    {
                        string[] delimitedParts = contentLine.Split(delimiterChars, 3);

                        // Keys are uppercased, so pair codes must be uppercase to be found.
                        // DateTime.Parse follows the current culture's date format.
                        currencyPairDataAvailabilityStartDates.Add(delimitedParts[0].Trim().ToUpper(), DateTime.Parse(delimitedParts[1].Trim().ToUpper()));
                    }
                }
            }
            catch
            {

            }

            List<string> localFoldersToDownloadTo = new List<string>();
            List<string> fileNamesToWriteTo = new List<string>();
            List<string> associatedFileURLs = new List<string>();

            foreach(DateTime tempDate in datesToDownload)
            {
                try
                {
                    string tempYear = tempDate.Year.ToString();
                    // The URL month is zero-based: March becomes 02, January 00 and December 11.
                    // The day stays one-based and is padded to two digits.
                    string tempMonth = (tempDate.Month - 1).ToString();
                    string tempDay = tempDate.Day.ToString();

                    if(tempMonth.Length == 1) { tempMonth = "0" + tempMonth; }
                    if(tempDay.Length == 1) { tempDay = "0" + tempDay; }

                    string tempBIDTipFileName = "BID_candles_sec_10";
                    string tempASKTipFileName = "ASK_candles_sec_10";

                    // Local names follow M-D-YYYY_, for example 3-7-2010_BID_candles_sec_10.zip.
                    // The remote file ends in .bin, while the local copy is named with .zip.
                    string tempZipAssumedFileName = tempDate.Month + "-" + tempDate.Day + "-" + tempDate.Year + "_";

                    string tempBIDZipFileName = tempZipAssumedFileName + tempBIDTipFileName + ".zip";
                    string tempASKZipFileName = tempZipAssumedFileName + tempASKTipFileName + ".zip";

                    foreach(string currencyPair in currencyPairsToDownload)
                    {
                        string downloadForexPairLocalFolderPath = downloadLocalFolderPath + currencyPair + "\\";

                        // For pair EURUSD on 2010-03-07 this gives the base URL followed by
                        // EURUSD/2010/02/07/.
                        string tempCurrencyPairDownloadURLFolderStructure = baseURL + currencyPair + "/" + tempYear + "/" + tempMonth + "/" + tempDay + "/";

                        string tempOutputURLBID = tempCurrencyPairDownloadURLFolderStructure + tempBIDTipFileName + ".bin";
                        string tempOutputURLASK = tempCurrencyPairDownloadURLFolderStructure + tempASKTipFileName + ".bin";

                        // Dates before the pair's start date are skipped, and so are Saturdays. If
                        // a pair has no start-date entry, the lookup throws and the catch below
                        // drops the remaining pairs of that date. Pairs earlier in the list keep
                        // the files already queued for them.
                        if(tempDate.Date >= currencyPairDataAvailabilityStartDates[currencyPair].Date && tempDate.DayOfWeek != DayOfWeek.Saturday)
                        {
                            localFoldersToDownloadTo.Add(downloadForexPairLocalFolderPath);
                            fileNamesToWriteTo.Add(tempBIDZipFileName);
                            associatedFileURLs.Add(tempOutputURLBID);

                            localFoldersToDownloadTo.Add(downloadForexPairLocalFolderPath);
                            fileNamesToWriteTo.Add(tempASKZipFileName);
                            associatedFileURLs.Add(tempOutputURLASK);
                        }
                    }
                }
                catch
                {

                }
            }

            WebDownloadOfHistoricalData(localFoldersToDownloadTo, fileNamesToWriteTo, associatedFileURLs, overwrite);
        }

        /// <summary>
        /// Queues hourly tick files, one per hour per wanted pair and date, with each pair's first
        /// date taken from the third column of the availability file. A weekday queues hours 00 to
        /// 23 (24 files per pair), a Sunday only 21 to 23 (3 files), and a Saturday none.
        /// </summary>
        public void WebDownloadOfHistoricalDataDukascopyTickData(List<DateTime> datesToDownload, bool overwrite)
        {
            string downloadLocalFolderPath = csUtilities.webDownloadFolderPath + "Dukascopy\\SourceData\\Zipped\\";
            string baseURL = "http://www.dukascopy.com/datafeed/";

            List<string> currencyPairsToDownload = new List<string>();
            currencyPairsToDownload = GetListOfForexPairsInterestedIn();

            List<DateTime> chfLockDatesList = new List<DateTime>();
            Dictionary<string, DateTime> currencyPairDataAvailabilityStartDates = new Dictionary<string, DateTime>();

            try
            {
                string availablePairDataStartDatesFilePath = csUtilities.webDownloadFolderPath + "Dukascopy\\SourceData\\Zipped\\CurrencyToDataAvailabilityStartDates.txt";

                char[] delimiterChars = { ',' };

                List<string> availablePairDataStartDatesFileContentsList = csIO.ReadFile(availablePairDataStartDatesFilePath);

                foreach(string contentLine in availablePairDataStartDatesFileContentsList)
                {
                    if(contentLine.IndexOf(",") >= 0)
                    {
                        string[] delimitedParts = contentLine.Split(delimiterChars, 3);

                        // This method reads column index 2, where the ten-second method reads
                        // index 1. A line with fewer than three fields makes the indexing throw,
                        // which ends the reading.
                        currencyPairDataAvailabilityStartDates.Add(delimitedParts[0].Trim().ToUpper(), DateTime.Parse(delimitedParts[2].Trim().ToUpper()));
                    }
                }
            }
            catch
            {

            }

            List<string> localFoldersToDownloadTo = new List<string>();
            List<string> fileNamesToWriteTo = new List<string>();
            List<string> associatedFileURLs = new List<string>();

            foreach(DateTime tempDate in datesToDownload)
            {
                try
                {
                    string tempYear = tempDate.Year.ToString();
                    string tempMonth = (tempDate.Month - 1).ToString();
                    string tempDay = tempDate.Day.ToString();

                    if(tempMonth.Length == 1) { tempMonth = "0" + tempMonth; }
                    if(tempDay.Length == 1) { tempDay = "0" + tempDay; }

                    string tempZipAssumedFileName = tempDate.Month + "-" + tempDate.Day + "-" + tempDate.Year + "_";

                    foreach(string currencyPair in currencyPairsToDownload)
                    {
                        string downloadForexPairLocalFolderPath = downloadLocalFolderPath + currencyPair + "\\";

                        string tempCurrencyPairDownloadURLFolderStructure = baseURL + currencyPair + "/" + tempYear + "/" + tempMonth + "/" + tempDay + "/";

                        int tempStartingHourForDay = 0;

                        if(tempDate.DayOfWeek == DayOfWeek.Sunday)
                        {
                            // On Sundays the queued hours start at 21 instead of 0.
                            tempStartingHourForDay = 21;
                        }

                        if(tempDate.Date >= currencyPairDataAvailabilityStartDates[currencyPair].Date && tempDate.DayOfWeek != DayOfWeek.Saturday)
                        {
                            for(int tempHour = tempStartingHourForDay; tempHour < 24; tempHour++)
                            {
                                // Hours below 10 get a leading zero, so hour 7 gives 07h_ticks.
                                // The files are then 3-7-2010_07h_ticks.zip locally and
                                // 07h_ticks.bin remotely.
                                string tempHourFormatted = tempHour.ToString() + "h_ticks";

                                if(tempHour.ToString().Length == 1) { tempHourFormatted = "0" + tempHourFormatted; }

                                string tempZipFileName = tempZipAssumedFileName + tempHourFormatted + ".zip";

                                string tempOutputURL = tempCurrencyPairDownloadURLFolderStructure + tempHourFormatted + ".bin";

                                localFoldersToDownloadTo.Add(downloadForexPairLocalFolderPath);
                                fileNamesToWriteTo.Add(tempZipFileName);
                                associatedFileURLs.Add(tempOutputURL);
                            }
                        }
                    }
                }
                catch
                {

                }
            }

            WebDownloadOfHistoricalData(localFoldersToDownloadTo, fileNamesToWriteTo, associatedFileURLs, overwrite);
        }

        /// <summary>
        /// Downloads both Dukascopy kinds for one inclusive date range: first every ten-second
        /// candle file, then every tick file. The day list is built twice in the same way. The
        /// first call finishes all of its downloads before the second one starts.
        /// </summary>
        public void WebDownloadOfHistoricalDataDukascopy(DateTime startDate, DateTime endDate, bool overwrite)
        {
            DateTime tempdtStartDate = startDate;

            List<DateTime> datesToDownload = new List<DateTime>();

            while(tempdtStartDate.Date <= endDate.Date)
            {
                datesToDownload.Add(tempdtStartDate);

                tempdtStartDate = tempdtStartDate.AddDays(1);
            }

            WebDownloadOfHistoricalDataDukascopyTenSecondData(datesToDownload, overwrite);
            
            tempdtStartDate = startDate;

            List<DateTime> datesToDownload2 = new List<DateTime>();

            while(tempdtStartDate.Date <= endDate.Date)
            {
                datesToDownload2.Add(tempdtStartDate);

                tempdtStartDate = tempdtStartDate.AddDays(1);
            }

            WebDownloadOfHistoricalDataDukascopyTickData(datesToDownload2, overwrite);
            
        }

        /// <summary>
        /// Nothing is done on completion. Success is judged from Download's return value in
        /// WebDownloadOfHistoricalData.
        /// </summary>
        private void tempDownload_Complete(object sender, csDownloadEventArgs e)
        {

        }

        /// <summary>
        /// Writes the event's prop_strProgress text to the shared log. Any failure while logging is
        /// swallowed, so it cannot surface from the download.
        /// </summary>
        private void tempDownload_ErrorOccurred(object sender, csDownloadEventArgs e)
        {
            try
            {
                string logDownloadFailureFolderPath = csUtilities.webDownloadFolderPath + "WebDownloadOfHistoricalData.txt";

                List<string> tempContent = new List<string>();

                tempContent.Add(e.prop_strProgress);

                csIO.WriteToFile(logDownloadFailureFolderPath, tempContent, false);
            }
            catch
            {

            }
        }


        /// <summary>
        /// Unpacks one Forexite day zip and splits its lines by pair into
        /// ByCurrencyPair\PAIR\M-D-YYYY.txt, but only for pairs that are keys of pairsInterestedIn.
        /// The output name comes from the date argument, not from the dates inside the rows.
        /// </summary>
        public void SplitForexiteFilesToSourceDirectory(DateTime date, Dictionary<string, string> pairsInterestedIn, bool overwrite)
        {
            try
            {
                string logDownloadFailureFolderPath = csUtilities.webDownloadFolderPath + "WebDownloadOfHistoricalData.txt";

                string downloadLocalFolderPath = csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\Zipped\\";
                string unzippedDownloadLocalFolderPath = csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\Unzipped\\";

                char[] delimiterChars = { ',' };

                string tempYear = date.Year.ToString();
                string tempMonth = date.Month.ToString();
                string tempDay = date.Day.ToString();

                if(tempMonth.Length == 1) { tempMonth = "0" + tempMonth; }
                if(tempDay.Length == 1) { tempDay = "0" + tempDay; }

                string tempZipFileName = tempDay + tempMonth + tempYear.Substring(2, 2) + ".zip";

                string zipFilePath = downloadLocalFolderPath + tempZipFileName;

                try
                {
                    // If unpacking fails, the error is logged and the method still tries to read a
                    // ddMMyy.txt that an earlier run may have extracted.
                    csZip.Decompress(zipFilePath, unzippedDownloadLocalFolderPath);
                }
                catch(Exception e1)
                {
                    List<string> tempContent = new List<string>();

                    tempContent.Add(e1.Message);
                    tempContent.Add(zipFilePath);

                    csIO.WriteToFile(logDownloadFailureFolderPath, tempContent, false);
                }

                string decompressedFileName = tempDay + tempMonth + tempYear.Substring(2, 2) + ".txt";

                string decompressedFilePath = unzippedDownloadLocalFolderPath + decompressedFileName;

                List<string> extractedCompressedFileList = csIO.ReadFile(decompressedFilePath);

                string prevLine = "";
                string prevCurrency = "";

                List<string> tempPendingOutputToEarlierFile = new List<string>();
                int t = 0;

                // One pass past the end, with an empty line, writes the last pair's rows.
                for(t = 0; t <= extractedCompressedFileList.Count; t++)
                {
                    try
                    {
                        prevLine = t < extractedCompressedFileList.Count ? extractedCompressedFileList[t] : "";

                        string[] tempSplitValues = prevLine.Split(delimiterChars, 7);

                        // Lines must be grouped by pair, because each change in the first field
                        // closes the current group. Pair names are uppercased, so the keys of
                        // pairsInterestedIn must be uppercase to match.
                        string tempCurrency = tempSplitValues[0].Trim().ToUpper();

                        // The length check on prevCurrency stops the empty starting value from
                        // flushing anything before the first line. For example, lines EURUSD,
                        // EURUSD, GBPUSD write the two EURUSD lines when the GBPUSD line arrives.
                        if(prevCurrency != tempCurrency && prevCurrency.Length != 0)
                        {
                            // A group is written only when it has more than one line, so a pair
                            // with a single row is dropped. Groups for pairs not in the dictionary
                            // are discarded.
                            if(tempPendingOutputToEarlierFile.Count > 1 && pairsInterestedIn.ContainsKey(prevCurrency) == true)
                            {
                                string currencyPairFolderPath = csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\ByCurrencyPair\\" + prevCurrency + "\\";
                                string tempOutputFileName = date.Month + "-" + date.Day + "-" + date.Year + ".txt";

                                string outputFilePath = currencyPairFolderPath + tempOutputFileName;

                                csIO.WriteToFile(outputFilePath, tempPendingOutputToEarlierFile, overwrite);
                            }

                            // The buffer is cleared whether or not it was written, so each output
                            // file receives only its own pair's lines.
                            tempPendingOutputToEarlierFile.Clear();
                        }

                        // Lines are kept whole, including the pair column that
                        // GetOHLCDataFromForexiteFile checks later.
                        tempPendingOutputToEarlierFile.Add(prevLine);

                        prevCurrency = tempCurrency;
                    }
                    catch
                    {

                    }
                }
            }
            catch(Exception e2)
            {
                // The message is not recorded, so a failure to read the extracted file ends this
                // day without a log entry.
                string temp = e2.Message;
            }
        }

        /// <summary>
        /// Splits one Forexite file per week, starting at 26 June 2005 (a Sunday) and stepping 7
        /// days up to but not including today, so only Sundays are processed. Each day is split
        /// with overwrite false.
        /// </summary>
        public void SplitForexiteFilesToSourceDirectory()
        {
            Dictionary<string, string> pairsInterestedIn = GetForexPairsInterestedIn();

            DateTime tempStartDate = new DateTime(2005, 6, 26);

            List<DateTime> datesToDownload = new List<DateTime>();

            while(tempStartDate < DateTime.Today)
            {
                datesToDownload.Add(tempStartDate);

                tempStartDate = tempStartDate.AddDays(7);
            }

            for(int t = 0; t < datesToDownload.Count; t++)
            {
                SplitForexiteFilesToSourceDirectory(datesToDownload[t], pairsInterestedIn, false);
            }
        }

        /// <summary>
        /// Reads one ByCurrencyPair day file back into csOHLCData rows for the given pair. Lines
        /// without a comma, lines for another pair and lines that fail to parse are skipped
        /// silently. StartTime keeps the file's wall-clock time with an Unspecified kind, EndTime
        /// is one minute later, and prices stay in their quoted form.
        /// </summary>
        public List<csOHLCData> GetOHLCDataFromForexiteFile(string currencyPair, DateTime date)
        {
            List<csOHLCData> dataList = new List<csOHLCData>();

            string sourceByCurrencyPathDirectory = csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\ByCurrencyPair\\" + currencyPair + "\\";
            string tempMonthDayYearFileName = date.Month + "-" + date.Day + "-" + date.Year + ".txt";


            string fullFilePath = sourceByCurrencyPathDirectory + tempMonthDayYearFileName;

            List<string> fileContentsList = csIO.ReadFile(fullFilePath);

            char[] delimiterChars = { ',' };

            foreach(string contentLine in fileContentsList)
            {
                if(contentLine.IndexOf(",") >= 0)
                {
                    string[] tempStringParts = contentLine.Split(delimiterChars, 8);

                    string tempCurrencyPair = tempStringParts[0].Trim().ToUpper();

                    // The file's value is uppercased but the argument is compared as given. A
                    // lowercase currencyPair therefore matches nothing and the method returns an
                    // empty list.
                    if(tempCurrencyPair == currencyPair)
                    {
                        try
                        {
                            string tempDateString = tempStringParts[1].Trim();
                            string tempTimeString = tempStringParts[2].Trim();

                            // parse it out because DateTime.Parse() didn't work to take out fractional seconds

                            string tempYear = tempDateString.Substring(0, 4);
                            string tempMonth = tempDateString.Substring(4, 2);
                            string tempDay = tempDateString.Substring(6, 2);

                            string tempHour = tempTimeString.Substring(0, 2);
                            string tempMinute = tempTimeString.Substring(2, 2);
                            string tempSecond = tempTimeString.Substring(4, 2);

                            if(tempMonth.StartsWith("0")) { tempMonth = tempMonth.Substring(1, 1); }
                            if(tempDay.StartsWith("0")) { tempDay = tempDay.Substring(1, 1); }

                            if(tempHour.StartsWith("0")) { tempHour = tempHour.Substring(1, 1); }
                            if(tempMinute.StartsWith("0")) { tempMinute = tempMinute.Substring(1, 1); }
                            if(tempSecond.StartsWith("0")) { tempSecond = tempSecond.Substring(1, 1); }

                            // For example, 20100307 and 153000 give 2010-03-07 15:30:00.
                            DateTime soughtStartDateTime = new DateTime(Convert.ToInt32(tempYear), Convert.ToInt32(tempMonth), Convert.ToInt32(tempDay), Convert.ToInt32(tempHour), Convert.ToInt32(tempMinute), Convert.ToInt32(tempSecond));
                            
                            csOHLCData tempOHLCData = new csOHLCData();

                            tempOHLCData.RunCode = currencyPair;
                            tempOHLCData.StartTime = soughtStartDateTime;
                            tempOHLCData.EndTime = tempOHLCData.StartTime.AddMinutes(1);
                            // The prices are read with the current culture's number format.
                            tempOHLCData.Open = Convert.ToDouble(tempStringParts[3].Trim());
                            tempOHLCData.High = Convert.ToDouble(tempStringParts[4].Trim());
                            tempOHLCData.Low = Convert.ToDouble(tempStringParts[5].Trim());
                            tempOHLCData.Close = Convert.ToDouble(tempStringParts[6].Trim());

                            dataList.Add(tempOHLCData);
                        }
                        catch
                        {

                        }
                    }
                }
            }

            return dataList;
        }
        
        /// <summary>
        /// Writes day files in the FirstIterationSplit layout for one pair, taking the pair name
        /// from the first row's RunCode. Every row's StartTime is converted in place from Central
        /// European time to the machine's local time, which changes the caller's objects; EndTime
        /// is not shifted. The rows are then grouped by SplitListToListsByDate, and each group
        /// becomes M-D-YYYY.txt named after its first row's converted date.
        /// </summary>
        public void CreateForexiteDailyFilesFromSplitData(List<csOHLCData> dataList, bool overwrite)
        {
            try
            {
                string currencySymbol = "";

                // An empty list writes nothing.
                if(dataList.Count == 0) { return; }

                currencySymbol = dataList[0].RunCode;

                double multiplier = 10000;
                if(currencySymbol.EndsWith("JPY"))
                {
                    multiplier = 100;
                }

                string currencyOneMinuteDataFolderPath = csUtilities.oneMinuteOHLCHistoryFolderPath + "FirstIterationSplit\\" + currencySymbol + "\\";

                TimeZoneInfo centralEuropeTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Central Europe Standard Time");

                foreach(csOHLCData dataObject in dataList)
                {
                    double bufferInHours = 1;

                    // For example, 2010-07-05 10:00 falls in summer and gives an offset of 2. The
                    // step below turns it into 08:00 UTC before ToLocalTime.
                    bufferInHours = centralEuropeTimeZone.GetUtcOffset(dataObject.StartTime).Hours;

                    DateTime soughtFullLocalDateTime = new DateTime(dataObject.StartTime.Year, dataObject.StartTime.Month, dataObject.StartTime.Day, dataObject.StartTime.Hour, dataObject.StartTime.Minute, dataObject.StartTime.Second, DateTimeKind.Utc);

                    soughtFullLocalDateTime = soughtFullLocalDateTime.AddHours(-bufferInHours);

                    // The converted time replaces StartTime before grouping, so the day boundaries
                    // are those of the local zone.
                    dataObject.StartTime = soughtFullLocalDateTime.ToLocalTime();
                }

                List<List<csOHLCData>> lists = SplitListToListsByDate(dataList);

                foreach(List<csOHLCData> ohlcDataList in lists)
                {
                    if(ohlcDataList.Count > 0)
                    {
                        try
                        {
                            DateTime tempDate = ohlcDataList[0].StartTime;

                            string tempFileName = tempDate.Month + "-" + tempDate.Day + "-" + tempDate.Year + ".txt";

                            string outputFilePath = currencyOneMinuteDataFolderPath + tempFileName;

                            List<string> outputList = new List<string>();

                            foreach(csOHLCData ohlcData in ohlcDataList)
                            {
                                string timeLookup = ohlcData.StartTime.ToString("HH:mm:ss");

                                // This method rounds to one decimal: 1.234567 × 10000 = 12345.67
                                // becomes 12345.7. FillInMissingSundaysData rounds to whole points
                                // instead.
                                double tempOpenValue = System.Math.Round(ohlcData.Open * multiplier, 1);
                                string openValue = tempOpenValue.ToString();

                                double tempHighValue = System.Math.Round(ohlcData.High * multiplier, 1);
                                string highValue = tempHighValue.ToString();

                                double tempLowValue = System.Math.Round(ohlcData.Low * multiplier, 1);
                                string lowValue = tempLowValue.ToString();

                                double tempCloseValue = System.Math.Round(ohlcData.Close * multiplier, 1);
                                string closeValue = tempCloseValue.ToString();

                                string tempOutputLine = timeLookup + "," + openValue + "," + highValue + "," + lowValue + "," + closeValue;

                                outputList.Add(tempOutputLine);
                            }

                            // Each group is written with the caller's overwrite flag. A failure
                            // skips only that day.
                            csIO.WriteToFile(outputFilePath, outputList, overwrite);
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Copies every FirstIterationSplit\PAIR\M-D-YYYY.txt file to year\month\day\PAIR.txt
        /// directly under oneMinuteOHLCHistoryFolderPath, so the dated tree sits beside the
        /// FirstIterationSplit folder. Files whose names lack a dot or a hyphen are skipped.
        /// </summary>
        public void CopyForexiteFilesToDateFoldersStructure()
        {
            string sourceFolderPath = csUtilities.oneMinuteOHLCHistoryFolderPath + "FirstIterationSplit\\";
            string destinationFolderPath = csUtilities.oneMinuteOHLCHistoryFolderPath;

            char[] fileNameDelimiterChars = { '-' };

            DirectoryInfo diSource = new DirectoryInfo(sourceFolderPath);

            DirectoryInfo[] currencyFolderList = diSource.GetDirectories();

            List<string> currencyFolderNameList = new List<string>();

            foreach(DirectoryInfo tempInfo in currencyFolderList)
            {
                currencyFolderNameList.Add(tempInfo.Name);
            }

            foreach(string currencySymbol in currencyFolderNameList)
            {
                string downloadForexPairFolderPath = sourceFolderPath + currencySymbol + "\\";

                // There is one try per pair folder. A non-numeric date part ends that pair's
                // remaining files, and the message is discarded.
                try
                {
                    DirectoryInfo diSourceFiles = new DirectoryInfo(downloadForexPairFolderPath);

                    FileInfo[] fileInfoList = diSourceFiles.GetFiles();

                    foreach(FileInfo tempInfo in fileInfoList)
                    {
                        string fileName = tempInfo.Name;

                        string dateString = "";

                        if(fileName.IndexOf(".") >= 0)
                        {
                            // The date part is everything before the first dot, so 3-7-2010.txt
                            // gives 3-7-2010.
                            dateString = fileName.Substring(0, fileName.IndexOf("."));
                        }

                        if(dateString.IndexOf("-") >= 0)
                        {
                            string[] delimitedFileDateParts = dateString.Split(fileNameDelimiterChars, 3);

                            if(delimitedFileDateParts.Length == 3)
                            {
                                // Part 0 is the month and part 1 is the day, so 3-7-2010 goes to
                                // 2010\3\7.
                                int day = Convert.ToInt32(delimitedFileDateParts[1].Trim());
                                int month = Convert.ToInt32(delimitedFileDateParts[0].Trim());
                                int yearOfFile = Convert.ToInt32(delimitedFileDateParts[2].Trim());

                                string downloadedFileYearFolderPath = destinationFolderPath + yearOfFile + "\\";
                                string downloadedFileMonthFolderPath = destinationFolderPath + yearOfFile + "\\" + month + "\\";
                                string downloadedFileDayFolderPath = destinationFolderPath + yearOfFile + "\\" + month + "\\" + day + "\\";

                                if(Directory.Exists(downloadedFileYearFolderPath) == false)
                                {
                                    Directory.CreateDirectory(downloadedFileYearFolderPath);
                                }

                                if(Directory.Exists(downloadedFileMonthFolderPath) == false)
                                {
                                    Directory.CreateDirectory(downloadedFileMonthFolderPath);
                                }

                                if(Directory.Exists(downloadedFileDayFolderPath) == false)
                                {
                                    Directory.CreateDirectory(downloadedFileDayFolderPath);
                                }

                                string destinationFilePath = downloadedFileDayFolderPath + currencySymbol + ".txt";

                                // An existing destination is kept and skipped, so the remaining
                                // files of this currency are still copied.
                                if(File.Exists(destinationFilePath) == false)
                                {
                                    File.Copy(tempInfo.FullName, destinationFilePath, false);
                                }
                            }
                        }
                    }
                }
                catch(Exception e2)
                {
                    string temp = e2.Message;
                }
            }
        }
    }
}
