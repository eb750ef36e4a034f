/*
 * Builds and maintains a store of per-day tick and price files on disk, laid out as year\month\day
 * folders (or month-day-year names) under fixed roots. Raw and futures tick files become spliced
 * per-instrument files. Raw files have runs of identical trades merged into one line, futures
 * files are split by calendar date, and a minute-bar history is split into daily files with its
 * times moved to the machine's time zone. Other methods copy day folders between stores, cut a
 * file at its first backwards timestamp, delete empty files for a fixed set of tickers and log
 * prices outside fixed bounds. The methods share no state: each builds its own paths, reads
 * through csIO.ReadFile and writes through csIO.WriteToFile, and most per-line and per-file
 * failures are caught so one bad input does not stop the rest.
 */
using QLNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess;

namespace TradingRelated
{
    public partial class csDatabaseRelated:csStatisticsMath
    {

        /// <summary>
        ///  A series of tick data files exist for the dates that correspond to a business week for the exchange.
        ///  This method creates a single tick data file that contains all the data for a particular globex ticker symbol.
        /// </summary>
        /// <param name="globexTicker"></param>
        public void CreateSplicedTickDataFilesFromRawTickDataFiles2(string globexTicker)
        {
            // Each file that fails is reported at this log path with the exception message, the
            // file name and its full path.
            string logPath = @"\\archive-server.example\DataArchive\Tick Data Storage\CreateSplicedTickDataFilesLog.txt";

            // Lines are split on commas into at most ten fields, so a tenth field keeps any
            // further commas; only fields 0 to 8 are rebuilt when a merged line is written.
            char[] seperator = new char[] { ',' };
            // Only lines whose third field (index 2) equals this value are merged; every other
            // line type is copied through unchanged.
            string isMatchTypeString = "Trade";
            string initialReadPath = @"F:\TickDataStorage\RawTickData\";
            string initialWritePath = @"F:\TickDataStorage\SplicedTickData\";

            // The read tree is walked as year, then month, then day folders; each folder name must
            // parse as an integer, because Convert.ToInt32 throws outside any catch at this level
            // and ends the whole walk.
            DirectoryInfo di = new DirectoryInfo(initialReadPath);
            DirectoryInfo[] yearDirectories = di.GetDirectories();

            foreach (DirectoryInfo yearDirectory in yearDirectories)
            {
                int year = Convert.ToInt32(yearDirectory.Name.Trim());
                // The same year\month\day layout is mirrored under the write root, creating each
                // level when absent, even for days that are later skipped.
                string initialYearWritePath = initialWritePath + year + "\\";
                if (!System.IO.Directory.Exists(initialYearWritePath))
                {
                    System.IO.Directory.CreateDirectory(initialYearWritePath);
                }

                DirectoryInfo[] monthDirectories = yearDirectory.GetDirectories();

                foreach (DirectoryInfo monthDirectory in monthDirectories)
                {
                    int month = Convert.ToInt32(monthDirectory.Name.Trim());
                    string initialMonthWritePath = initialWritePath + year + "\\" + month + "\\";
                    if (!System.IO.Directory.Exists(initialMonthWritePath))
                    {
                        System.IO.Directory.CreateDirectory(initialMonthWritePath);
                    }

                    DirectoryInfo[] dayDirectories = monthDirectory.GetDirectories();

                    foreach (DirectoryInfo dayDirectory in dayDirectories)
                    {
                        int day = Convert.ToInt32(dayDirectory.Name.Trim());
                        string initialDayWritePath = initialWritePath + year + "\\" + month + "\\" + day + "\\";
                        if (!System.IO.Directory.Exists(initialDayWritePath))
                        {
                            System.IO.Directory.CreateDirectory(initialDayWritePath);
                        }

                        FileSystemInfo[] instrumentFiles = dayDirectory.GetFileSystemInfos();
                        DateTime cstDate = new DateTime(year, month, day);

                        // Only work with dates that correspond to the start of a BusinessWeek.
                        if (cstDate.DayOfWeek == DayOfWeek.Sunday)
                        {
                            // Only files whose name starts with the given ticker are processed.
                            foreach (FileSystemInfo instrumentFile in instrumentFiles)
                            {
                                try
                                {
                                    string instrumentFileName = instrumentFile.Name;
                                    if (instrumentFileName.StartsWith(globexTicker))
                                    {
                                        string readPath = initialReadPath + year + "\\" + month + "\\" + day + "\\" + instrumentFileName;
                                        string writePath = initialDayWritePath + instrumentFileName;

                                        // A day whose spliced file already exists is skipped, so
                                        // running the method again only fills gaps.
                                        if (!System.IO.File.Exists(writePath))
                                        {
                                            // Read the source file
                                            List<string> sourceFileData = csIO.ReadFile(readPath);

                                            // An empty source produces no output file, so it is
                                            // tried again on the next run.
                                            if (sourceFileData.Count == 0)
                                                continue;

                                            // Merge state: runningValue is the summed quantity
                                            // (field 6) of the current group of trades. The prev
                                            // strings hold the timestamp, line type, exchange
                                            // (field 5) and price (field 7) that a following trade
                                            // must match to join that group.
                                            double runningValue = 0;
                                            string prevTimeStampString = "";
                                            string prevIsMatchTypeString = "";
                                            string prevExchangeString = "";
                                            string priceString = "";
                                            List<string> newFileData = new List<string>();


                                            // Seed the prevTimeStampString with the first sourceFileData item that is of that isMatchTypeString
                                            try
                                            {
                                                string[] firstLineItems = sourceFileData[0].Split(seperator, 10);
                                                prevTimeStampString = firstLineItems[0].Trim();
                                                prevIsMatchTypeString = firstLineItems[2].Trim();
                                                if (prevIsMatchTypeString == isMatchTypeString)
                                                {
                                                    prevExchangeString = firstLineItems[5].Trim();
                                                    priceString = firstLineItems[7].Trim();
                                                    runningValue = Convert.ToDouble(firstLineItems[6].Trim());
                                                }
                                            }
                                            catch { }




                                            // Walks the remaining lines, comparing each with the
                                            // state left by the line before it; a line that throws
                                            // while parsing is dropped by the empty catch without
                                            // being written itself.
                                            for (int lineNumber = 1; lineNumber < sourceFileData.Count; lineNumber++)
                                            {
                                                try
                                                {
                                                    var lineItems = sourceFileData[lineNumber].Split(seperator, 10);
                                                    var isMatchType = lineItems[2].Trim();
                                                    var timeStampString = lineItems[0].Trim();
                                                    // A trade has three cases. It continues the open
                                                    // group, it starts a new group after a different
                                                    // trade and closes the old one, or it follows a
                                                    // non-trade line and starts a group with nothing to
                                                    // close.
                                                    if (isMatchType == isMatchTypeString)
                                                    {
                                                        if (prevIsMatchTypeString == isMatchTypeString)
                                                        {
                                                            var exchangeString = lineItems[5].Trim();
                                                            var currentPriceString = lineItems[7].Trim();
                                                            // A trade joins the group only when timestamp, price
                                                            // and exchange all match the previous trade as
                                                            // trimmed strings. For example, two trades at the
                                                            // same time, price and exchange with quantities 2
                                                            // and 3 become one line with quantity 5.
                                                            if (prevTimeStampString == timeStampString
                                                                && priceString == currentPriceString
                                                                && prevExchangeString == exchangeString)
                                                            {
                                                                // A merged line is not written at this point. It is
                                                                // written when a differing line arrives, or after
                                                                // the loop for the group that ends the file.
                                                                runningValue += Convert.ToDouble(lineItems[6].Trim());
                                                            }
                                                            else
                                                            {
                                                                // Add the lineitem to the new data file, then re-set the runningValue to be the current lineItems
                                                                // Modify the prev line that represents the running value
                                                                var prevMatchTypeLineItems = sourceFileData[lineNumber - 1].Split(seperator, 10);
                                                                // The closed group is written from the previous
                                                                // source line, which carries the group's timestamp,
                                                                // price and exchange. Only field 6 is swapped for
                                                                // the summed quantity, and fields 0 to 8 are
                                                                // re-joined trimmed, so a tenth field is dropped.
                                                                prevMatchTypeLineItems[6] = runningValue.ToString();
                                                                // create the new string to be added to the new file
                                                                string newDataString = prevMatchTypeLineItems[0].Trim()
                                                                    + "," + prevMatchTypeLineItems[1].Trim()
                                                                    + "," + prevIsMatchTypeString
                                                                    + "," + prevMatchTypeLineItems[3].Trim()
                                                                    + "," + prevMatchTypeLineItems[4].Trim()
                                                                    + "," + prevMatchTypeLineItems[5].Trim()
                                                                    + "," + prevMatchTypeLineItems[6].Trim()
                                                                    + "," + prevMatchTypeLineItems[7].Trim()
                                                                    + "," + prevMatchTypeLineItems[8].Trim();
                                                                // add the string to the new file
                                                                newFileData.Add(newDataString);

                                                                // The differing trade opens a new group holding only
                                                                // its own quantity.
                                                                runningValue = Convert.ToDouble(lineItems[6].Trim());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // After a non-trade line the running value is zero,
                                                            // so this trade's own quantity starts the group.
                                                            runningValue = Convert.ToDouble(lineItems[6].Trim());
                                                        }
                                                        // Every trade refreshes all four comparison strings,
                                                        // so the next line is compared with the group's
                                                        // latest member.
                                                        prevIsMatchTypeString = isMatchType;
                                                        prevTimeStampString = timeStampString;
                                                        priceString = lineItems[7].Trim();
                                                        prevExchangeString = lineItems[5].Trim();
                                                    }
                                                    else
                                                    {
                                                        // A non-trade line first closes any open trade
                                                        // group, so the merged trade is written before the
                                                        // non-trade line and the source order is kept.
                                                        if (prevIsMatchTypeString == isMatchTypeString)
                                                        {
                                                            // Add the lineitem to the new data file, then re-set the runningValue to be the current lineItems
                                                            // Modify the prev line that represents the running value
                                                            var prevMatchTypeLineItems = sourceFileData[lineNumber - 1].Split(seperator, 10);
                                                            prevMatchTypeLineItems[6] = runningValue.ToString();
                                                            // create the new string to be added to the new file
                                                            string newDataString = prevMatchTypeLineItems[0].Trim()
                                                                + "," + prevMatchTypeLineItems[1].Trim()
                                                                + "," + prevIsMatchTypeString
                                                                + "," + prevMatchTypeLineItems[3].Trim()
                                                                + "," + prevMatchTypeLineItems[4].Trim()
                                                                + "," + prevMatchTypeLineItems[5].Trim()
                                                                + "," + prevMatchTypeLineItems[6].Trim()
                                                                + "," + prevMatchTypeLineItems[7].Trim()
                                                                + "," + prevMatchTypeLineItems[8].Trim();
                                                            // add the string to the new file
                                                            newFileData.Add(newDataString);
                                                        }
                                                        runningValue = 0; // Begin running value again.
                                                                          // add the line to the new data file
                                                        newFileData.Add(sourceFileData[lineNumber]);

                                                        // A non-trade line updates only type and timestamp;
                                                        // price and exchange are next compared only after a
                                                        // trade follows another trade, by which time they
                                                        // have been refreshed.
                                                        prevIsMatchTypeString = isMatchType;
                                                        prevTimeStampString = timeStampString;
                                                    }
                                                }
                                                catch { }
                                            }
                                            // The group still open at the end of the file is
                                            // written from the last source line with field 6
                                            // replaced by the running total; Take(9) keeps the
                                            // same nine trimmed fields as the other writes.
                                            if (prevIsMatchTypeString == isMatchTypeString)
                                            {
                                                var lastLineItems = sourceFileData[sourceFileData.Count - 1].Split(seperator, 10);
                                                lastLineItems[6] = runningValue.ToString();
                                                newFileData.Add(string.Join(",", lastLineItems.Take(9).Select(item => item.Trim())));
                                            }
                                            // The merged list is written in one call, and only
                                            // from now on does the skip check above find this
                                            // file.
                                            csIO.WriteToFile(writePath, newFileData, false);
                                        }
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // A failure for one file is logged, and the loop moves on to
                                    // the next file of the day.
                                    var logTxt = new List<string>();
                                    logTxt.Add(ex.Message);
                                    logTxt.Add(" file " + instrumentFile.Name);
                                    logTxt.Add(instrumentFile.FullName);
                                    csIO.WriteToFile(logPath, logTxt, false);
                                }
                            }
                        }
                    }
                }
            }
        }




        public void CreateSplicedTickDataFilesFromFuturesTickDataFiles(string globexTicker)
        {
            // Each file in the ticker's folder holds one futures contract; its trades are
            // converted to the spliced line format and cut into one file per calendar date under
            // the spliced store.
            csExchangeRules exchangeRules = new csExchangeRules();
            char[] seperator = new char[] { ',' };
            // Prices are scaled by this factor, so a source price of 1.5 is written as 15000.
            double multiplier = 10000;
            string readPath = @"D:\TickDataStorage\Futures\" + globexTicker + "\\";
            string initialWritePath = csUtilities.splicedTickDataFolderPath;


            DirectoryInfo di = new DirectoryInfo(readPath);
            FileInfo[] files = di.GetFiles();

            foreach (FileInfo file in files)
            {
                // Only files whose full path contains "ticks" are read.
                if (file.FullName.Contains("ticks"))
                {
                    // Extract date month
                    // /5yr/GE/GE_2007_09_ticks
                    int year = Convert.ToInt32(file.Name.Substring(3, 4));
                    // Year and month come from fixed positions of the file name, characters 3 to 6
                    // and 8 to 9, as in the name shown above; a name that does not fit makes
                    // Convert.ToInt32 throw outside any catch, which ends the run.
                    int month = Convert.ToInt32(file.Name.Substring(8, 2));

                    // The contract month, taken as its first day, is turned into the ticker
                    // suffix, so every daily file from this source is named for the same contract.
                    DateTime activeFuturesMonthDate = new DateTime(year, month, 1);
                    string updatedGlobexTicker = globexTicker + csExchangeRules.DateToTickerExtension(activeFuturesMonthDate);

                    List<string> sourceFileData = csIO.ReadFile(file.FullName);
                    if (sourceFileData.Count == 0)
                        continue;

                    var firstLine = sourceFileData[0].Split(seperator);
                    // Field 0 is read as yyyyMMdd, one skipped character, then HHmmss. The value
                    // is marked as UTC, but no conversion is applied, so written times are the
                    // source clock times; the first line sets the starting day and output path.
                    var timeCST = new DateTime(Convert.ToInt32(firstLine[0].Substring(0, 4)),
                        Convert.ToInt32(firstLine[0].Substring(4, 2)),
                        Convert.ToInt32(firstLine[0].Substring(6, 2)),
                        Convert.ToInt32(firstLine[0].Substring(9, 2)),
                        Convert.ToInt32(firstLine[0].Substring(11, 2)),
                        Convert.ToInt32(firstLine[0].Substring(13, 2)),
                        DateTimeKind.Utc);

                    // Keep track of current trading day
                    DateTime currentTimeTradingDay = timeCST;

                    List<string> newFileData = new List<string>();
                    // GetDateDirectoryExtension supplies the dated folder part, and the contract
                    // ticker plus ".txt" completes the path.
                    string newFilePath = initialWritePath + csUtilities.GetDateDirectoryExtension(currentTimeTradingDay) + updatedGlobexTicker + ".txt";

                    for (int lineNumber = 0; lineNumber < sourceFileData.Count; lineNumber++)
                    {
                        try
                        {
                            var lineItems = sourceFileData[lineNumber].Split(seperator);

                            DateTime csCurrTime = new DateTime(Convert.ToInt32(lineItems[0].Substring(0, 4)),
                                                            Convert.ToInt32(lineItems[0].Substring(4, 2)),
                                                            Convert.ToInt32(lineItems[0].Substring(6, 2)),
                                                            Convert.ToInt32(lineItems[0].Substring(9, 2)),
                                                            Convert.ToInt32(lineItems[0].Substring(11, 2)),
                                                            Convert.ToInt32(lineItems[0].Substring(13, 2)),
                                                            DateTimeKind.Utc);

                            // A new file starts only when a line's date is later than the current
                            // day's; a line dated earlier stays in the current day's buffer.
                            if (csCurrTime.Date > currentTimeTradingDay.Date)
                            {
                                // The lines buffered for the finished day are written to its file
                                // before the path moves on and the buffer is cleared.
                                csIO.WriteToFile(newFilePath, newFileData, true);

                                currentTimeTradingDay = csCurrTime;
                                newFilePath = initialWritePath + csUtilities.GetDateDirectoryExtension(currentTimeTradingDay) + updatedGlobexTicker + ".txt"; // Create the file path                        
                                // Day folders are created on demand as the dates advance.
                                var folderPath = initialWritePath + csUtilities.GetDateDirectoryExtension(currentTimeTradingDay);
                                if (!System.IO.Directory.Exists(folderPath))
                                {
                                    System.IO.Directory.CreateDirectory(folderPath); // Create the file directory if necessary.
                                }
                                newFileData.Clear();

                                // Each output line holds the time with milliseconds, the literal
                                // Trade type, two empty fields, the scaled price, the quantity
                                // from field 2, the literal hit and a trailing empty field.
                                var newTimeStamp = csCurrTime.ToString("HH:mm:ss.fff");
                                double temp = multiplier * Convert.ToDouble(lineItems[1]);
                                string priceString = temp.ToString();
                                string quantityString = lineItems[2];
                                string dataLine = newTimeStamp + ",Trade,,," + priceString + "," + quantityString + ",hit,";
                                newFileData.Add(dataLine);

                            }
                            else
                            {
                                // Same line format as above, appended to the current day's buffer.
                                var newTimeStamp = csCurrTime.ToString("HH:mm:ss.fff");
                                double temp = multiplier * Convert.ToDouble(lineItems[1]);
                                string priceString = temp.ToString();
                                string quantityString = lineItems[2];
                                string dataLine = newTimeStamp + ",Trade,,," + priceString + "," + quantityString + ",hit,";
                                newFileData.Add(dataLine);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A line that fails to parse is skipped; its message is kept only in
                            // this local.
                            string logTxt = ex.Message;
                        }
                    }
                    // The last day's lines are written after the loop, since no date change
                    // follows them.
                    if (newFileData.Count > 0)
                    {
                        csIO.WriteToFile(newFilePath, newFileData, true);
                    }
                }
            }
        }


        public void DetectObviousOutliers(DateTime rateDate, string globexTicker)
        {
            // Every finding and every per-file error goes to this one log path.
            string logPath = @"\\archive-server.example\DataArchive\Tick Data Storage\DetectedOutliers.txt";
            string dateNow = rateDate.ToShortDateString();

            csExchangeRules exchangeRules = new csExchangeRules();

            // The accepted price band is 50 to 150 by default, 500 to 1700 for tickers starting
            // with ES, and 80 to 100 for those starting with GE; a value exactly on a bound is not
            // flagged.
            double minimumYield = 50;
            double maximumYield = 150;
            if (globexTicker.StartsWith("ES"))
            {
                minimumYield = 500;
                maximumYield = 1700;
            }
            else if (globexTicker.StartsWith("GE"))
            {
                minimumYield = 80;
                maximumYield = 100;
            }

            // The day folder path is year\month\day without zero padding, the same layout the
            // splicing methods write.
            var directoryExtension = rateDate.Year + @"\" + rateDate.Month + @"\" + rateDate.Day;

            // Select the directory to search in based on the trading day.

            var readPath = @"C:\TickDataStorage\SplicedTickData\" + directoryExtension + @"\";
            var di = new DirectoryInfo(readPath);
            // A day with no folder is skipped without logging.
            if (!di.Exists)
                return; // No data exists for the given trading day.

            var files = di.GetFileSystemInfos();

            foreach (FileSystemInfo file in files)
            {
                try
                {
                    string filepath = file.FullName;
                    // Strips the folder path and the last four characters (as in .txt) to get the
                    // instrument name; a name shorter than that makes Substring throw, and the
                    // file is logged as an error.
                    string fileName = filepath.Substring(readPath.Length, filepath.Length - readPath.Length - 4);
                    if (fileName.StartsWith(globexTicker))
                    {
                        // Extract ticks data for the instrument 
                        List<csYieldData> instrumentTickData = GetDataFromTickFiles(filepath, rateDate);

                        // dictionary keyed on yield that holds the total quantity traded for each 
                        Dictionary<double, double> yieldVolume = new Dictionary<double, double>();
                        // Sums the quantity traded at each price, ignoring ticks with zero or
                        // negative quantity; the size of this map decides whether a no-volume note
                        // is logged.
                        foreach (var instrumentTicks in instrumentTickData)
                        {
                            if (instrumentTicks.prop_last_quantity > 0)
                            {
                                if (yieldVolume.ContainsKey(instrumentTicks.prop_last_yield))
                                {
                                    yieldVolume[instrumentTicks.prop_last_yield] += instrumentTicks.prop_last_quantity;
                                }
                                else
                                {
                                    yieldVolume.Add(instrumentTicks.prop_last_yield, instrumentTicks.prop_last_quantity);
                                }
                            }
                        }

                        // A file with no positive quantity gets one note, but its ticks are still
                        // checked against the band below.
                        if (yieldVolume.Count == 0)
                        {
                            var tempList = new List<string>();
                            tempList.Add(fileName + ", " + dateNow + ",  no volume data");
                            DataAccess.csIO.WriteToFile(logPath, tempList, false);
                        }
                        foreach (var instrumentTicks in instrumentTickData)
                        {
                            // Every tick outside the band gets its own log line with instrument,
                            // date, time of the tick and price.
                            if (instrumentTicks.prop_last_yield > maximumYield || instrumentTicks.prop_last_yield < minimumYield)
                            {
                                var tempList = new List<string>();
                                var lastSaleTimeString = instrumentTicks.prop_value_time.ToLongTimeString();
                                tempList.Add(fileName + ", " + dateNow + ", " + lastSaleTimeString + ", price: " + instrumentTicks.prop_last_yield.ToString());
                                DataAccess.csIO.WriteToFile(logPath, tempList, false);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors for one file are logged, and the remaining files are still checked.
                    var logTxt = new List<string>();
                    logTxt.Add(ex.Message);
                    logTxt.Add(" file " + file.Name);
                    logTxt.Add(file.FullName);
                    csIO.WriteToFile(logPath, logTxt, false);
                }
            }
        }




        public void DetectObviousOutliers(string globexTicker)
        {
            // Runs the single-day check for each weekday from the fixed begin date up to, but not
            // including, the end date.
            DateTime beginDate = new DateTime(2004, 1, 1);
            DateTime endDate = new DateTime(2009, 10, 1);

            // begin on the first business day, move foward one business day directly if still not yet in a market executable state.
            DateTime calculationDate = beginDate;
            // NextWeekDay is called before the first check, so the first day checked is what it
            // returns for the begin date.
            while ((calculationDate = csUtilities.NextWeekDay(calculationDate)) < endDate)
            {
                DetectObviousOutliers(calculationDate, globexTicker);
            }
        }



        public void CopyInstrumentDataFromSharedStorageToCDrive(DateTime date, string tickerInitial)
        {
            // Recall, traders traded on CST as the exchange time standard.

            string directoryExtension = date.Year + @"\" + date.Month + @"\" + date.Day + @"\";
            string initialReadPath = @"\\archive-server.example\DataArchive\Tick Data Storage\SplicedTickData\";
            string initialWritePath = @"C:\TickDataStorage\SplicedTickData\";

            // Only months divisible by three are handled, and the file looked for is the ticker
            // plus the month code of that same month and a year digit.
            if (date.Month % 3 == 0)
            {
                // Substring(3, 1) takes the fourth character of the year string, the last digit of
                // a four-digit year.
                var instrumentExtension = csExchangeRules.MonthToMonthCode(date.Month) + date.Year.ToString().Substring(3, 1);
                // newInstrumentPath is the shared-store source and oldInstrumentPath the local
                // target.
                var newInstrumentPath = initialReadPath + directoryExtension + tickerInitial + instrumentExtension + ".txt";
                var oldInstrumentPath = initialWritePath + directoryExtension + tickerInitial + instrumentExtension + ".txt";
                try
                {
                    if (System.IO.File.Exists(newInstrumentPath))
                    {
                        if (!System.IO.File.Exists(oldInstrumentPath))
                        {
                            // A file that already exists locally is never overwritten. The local
                            // day folder is made first, as the method below does.
                            System.IO.Directory.CreateDirectory(initialWritePath + directoryExtension);
                            System.IO.File.Copy(newInstrumentPath, oldInstrumentPath, false);
                        }
                    }
                }
                catch
                {

                }
            }
        }

        public void CopyInstrumentDataFromFolderToFolder(string initialReadPath, string initialWritePath, DateTime date, string tickerInitial)
        {
            // Recall, traders traded on CST as the exchange time standard.
            csExchangeRules exchangeRules=new csExchangeRules();

            // The day folder is year\month\day without zero padding; both roots must end in a
            // backslash because paths are joined by plain concatenation.
            string directoryExtension = date.Year + @"\" + date.Month + @"\" + date.Day + @"\";
            string dayReadPath = initialReadPath + directoryExtension;
            DirectoryInfo readDirectory = new DirectoryInfo(dayReadPath);
            string dayWritePath = initialWritePath + directoryExtension;

            if (readDirectory.Exists)
            {
                // Every file of the day whose name starts with tickerInitial is copied, replacing
                // any file of the same name in the target.
                var fileSystem = readDirectory.GetFileSystemInfos();
                foreach (var file in fileSystem)
                {
                    try
                    {
                        var fileName = file.Name;
                        if (fileName.StartsWith(tickerInitial))
                        {
                            var readPath = dayReadPath + fileName;
                            var writePath = dayWritePath + fileName;
                            try
                            {
                                // The target day folder is made only when a matching file is
                                // found, so days with no matches leave no empty folder.
                                if (!System.IO.Directory.Exists(dayWritePath))
                                {
                                    System.IO.Directory.CreateDirectory(dayWritePath);
                                }
                                System.IO.File.Copy(readPath, writePath, true);
                            }
                            catch (Exception ex)
                            {
                                // A failed copy is skipped, and the loop carries on with the next
                                // file.
                                string logTxt = ex.Message;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }


        public void CopyInstrumentDataFromFolderToFolder2(string initialReadPath, string initialWritePath, DateTime date, string tickerInitial)
        {
            // Recall, traders traded on CST as the exchange time standard.
            csExchangeRules exchangeRules = new csExchangeRules();
            char[] seperator = new char[] { ',' };

            // Day folders here are named month-day-year, and files are rewritten in place, since
            // readPath and writePath are the same.
            string directoryExtension = date.Month + @"-" + date.Day + @"-" + date.Year + @"\";
            string dayReadPath = initialReadPath + directoryExtension;
            DirectoryInfo readDirectory = new DirectoryInfo(dayReadPath);

            if (readDirectory.Exists)
            {
                var fileSystem = readDirectory.GetFileSystemInfos();
                foreach (var file in fileSystem)
                {
                    var fileName = file.Name;
                    if (fileName.StartsWith(tickerInitial))
                    {
                        var readPath = file.FullName;
                        var writePath = readPath;
                        try
                        {
                            List<string> sourceFileData = csIO.ReadFile(readPath);
                            List<string> newFileData = new List<string>();
                            // Keeps lines while the integer in field 0 never decreases and cuts
                            // the file at the first decrease; for 100, 105, 105, 103, 110 the
                            // first three are kept, and both 103 and 110 are dropped.
                            if (sourceFileData.Count > 1)
                            {
                                var firstLineString = sourceFileData[0].Split(seperator, 10);
                                // The first line is always kept and sets the starting value.
                                long t00 = Convert.ToInt64(firstLineString[0].Trim());
                                newFileData.Add(sourceFileData[0]);
                                for (var i=1; i< sourceFileData.Count;i++)
                                {
                                    long t01 = t00;
                                    var lineItems = sourceFileData[i].Split(seperator, 10);
                                    if (lineItems.Length > 0)
                                    {
                                        // A line whose first field is not an integer throws, and
                                        // the catch outside the loop leaves the whole file
                                        // unchanged.
                                        t01 = Convert.ToInt64(lineItems[0].Trim());
                                        if (t01 < t00)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            t00 = t01;
                                            newFileData.Add(sourceFileData[i]);
                                        }
                                    }
                                }
                            }
                            // The file is written back only when lines were dropped, so an already
                            // ordered file is not touched.
                            if (sourceFileData.Count != newFileData.Count)
                            {
                                csIO.WriteToFile(writePath, newFileData, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            string logTxt = ex.Message;
                        }
                    }
                }
            }
        }

        public void DeleteEmptyTreasuries()
        {
            // 12/1/2009 has solid data for the treasuries and CT30Y. 12-14-2009 appears to have empty data
            DateTime firstDate = DateTime.Parse("12/1/2009", System.Globalization.CultureInfo.InvariantCulture);
            DateTime lastDate = DateTime.Parse("12/15/2009", System.Globalization.CultureInfo.InvariantCulture);

            // Each date from the first up to, but not including, the last is cleaned in both the
            // shared store and the local store.
            for (DateTime date = firstDate; date.Date < lastDate.Date; date = date.AddDays(1))
            {
                DeleteEmptyTreasuries(date, @"\\archive-server.example\DataArchive\Tick Data Storage\SplicedTickData\");
                DeleteEmptyTreasuries(date, @"C:\TickDataStorage\SplicedTickData\");
            }

        }
        public void DeleteEmptyTreasuries(DateTime date, string initialReadPath)
        {

            // Recall, traders traded on CST as the exchange time standard.
            csExchangeRules exchangeRules = new csExchangeRules();

            // The day folder is year\month\day without zero padding under the given root.
            string directoryExtension = date.Year + @"\" + date.Month + @"\" + date.Day + @"\";
            // Only these six tickers are looked at, one .txt file each.
            string[] tickerInitial = new string[] { "CT2A", "CT3A", "CT5A", "CT7A", "CT10A", "CT30A" };

            foreach (var ticker in tickerInitial)
            {

                var readPath = initialReadPath + directoryExtension + ticker + ".txt";
                try
                {
                    // Only an empty file of these tickers is deleted; a file with data is kept.
                    if (System.IO.File.Exists(readPath) && new FileInfo(readPath).Length == 0)
                    {
                        System.IO.File.Delete(readPath);
                    }
                }
                catch
                {

                }
            }
        }


        public void SplitSourceFilesToDailyFiles(string currencySymbol)
        {


            // Offsets of this zone are used to turn source times into UTC; the id must exist on
            // the machine, or FindSystemTimeZoneById throws before anything is read.
            TimeZoneInfo theTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Central Europe Standard Time");


            string sourceDataReadPath = @"F:\TickDataStorage\OneMinuteOHLCHistory\SourceData\" + currencySymbol + @"\" + currencySymbol + ".txt";
            string newPath = "";
            string initialWritePath = @"F:\TickDataStorage\OneMinuteOHLCHistory\FirstIterationSplit\";
            // Prices are scaled to whole units: by 10000, or by 100 for symbols ending in JPY. For
            // example, a close of 1.23456 becomes 12346 after rounding.
            double multiplier = 10000;
            if (currencySymbol.EndsWith("JPY"))
            {
                multiplier = 100;
            }

            char[] seperator = new char[] { ',' };

            DirectoryInfo dirInfo = new DirectoryInfo(initialWritePath); ;
            // The currency's folder under the write root receives one file per local date; a
            // failure to create it is caught and only its message kept.
            string currencyDailyDataPath = initialWritePath + currencySymbol + @"\";
            try
            { 
                if (!System.IO.Directory.Exists(currencyDailyDataPath))
                {
                    dirInfo.CreateSubdirectory(currencySymbol);
                }
            }
            catch(Exception ex)
            {
                string logTxt = ex.Message;
            }
            try
            {
                // The source is read line by line through a reader that the finally block below
                // closes.
                FileStream fs = new FileStream(sourceDataReadPath, FileMode.Open);
                StreamReader dataReader = new StreamReader(fs);
                FileInfo t = new FileInfo(@"C:\TickDataStorage\dummy.txt");

                // This writer exists only so that the first date change has something to close;
                // nothing is written to the placeholder file when a matching line follows.
                StreamWriter sw = t.AppendText();
                try
                {
                    // The early placeholder date makes the first matching line start a new daily
                    // file.
                    DateTime dateHolder = DateTime.Parse("1/1/1900");
                    var dateKey = dateHolder.Month + "-" + dateHolder.Day + "-" + dateHolder.Year;
                    string logString;
                    while ((logString = dataReader.ReadLine()) != null)
                    {
                        try
                        {
                            // Lines without a comma are skipped; the others are split into at most
                            // eight fields: symbol, date, time, open, high, low, close and the
                            // rest.
                            if (logString.IndexOf(",") >= 0)
                            {
                                var lineItems = logString.Split(seperator, 8);
                                var symbol = lineItems[0].Trim().ToUpper();
                                // The line's symbol is upper-cased before comparison but
                                // currencySymbol is not, so it must be passed in upper case to
                                // match any line.
                                if (symbol == currencySymbol)
                                {
                                    // The date is read as yyyyMMdd and the time as HHmmss from
                                    // fixed positions.
                                    var dateString = lineItems[1].Trim();
                                    var timeString = lineItems[2].Trim();
                                    var yearString = dateString.Substring(0, 4);
                                    var monthString = dateString.Substring(4, 2);
                                    var dayString = dateString.Substring(6, 2);
                                    var hourString = timeString.Substring(0, 2);
                                    var minuteString = timeString.Substring(2, 2);
                                    var secondsString = timeString.Substring(4, 2);
                                    // Leading zeros are dropped before conversion; Convert.ToInt32
                                    // gives the same number either way.
                                    if (monthString.StartsWith("0")) { monthString = monthString.Substring(1, 1); }
                                    if (dayString.StartsWith("0")) { dayString = dayString.Substring(1, 1); }
                                    if (hourString.StartsWith("0")) { hourString = hourString.Substring(1, 1); }
                                    if (minuteString.StartsWith("0")) { minuteString = minuteString.Substring(1, 1); }
                                    if (secondsString.StartsWith("0")) { secondsString = secondsString.Substring(1, 1); }

                                    var monthsOffset = 1;
                                    var cstDateData1 = new DateTime(Convert.ToInt32(yearString),
                                            Convert.ToInt32(monthString),
                                            Convert.ToInt32(dayString),
                                            Convert.ToInt32(hourString),
                                            Convert.ToInt32(minuteString),
                                            Convert.ToInt32(secondsString));

                                    // The zone's offset for this wall-clock time, in whole hours
                                    // only, since .Hours drops any minutes; monthsOffset holds
                                    // that hour count.
                                    monthsOffset = theTimeZone.GetUtcOffset(cstDateData1).Hours;

                                    // The same wall-clock values are then marked as UTC and
                                    // shifted back by the offset, giving the UTC instant; for
                                    // example, 14:00 with an offset of +1 gives 13:00 UTC.
                                    var cstDateData2 = new DateTime(Convert.ToInt32(yearString),
                                            Convert.ToInt32(monthString),
                                            Convert.ToInt32(dayString),
                                            Convert.ToInt32(hourString),
                                            Convert.ToInt32(minuteString),
                                            Convert.ToInt32(secondsString),
                                            DateTimeKind.Utc).AddHours(-monthsOffset);
                                    // ToLocalTime moves the instant into the machine's own time
                                    // zone, and that local date decides which daily file the line
                                    // goes to.
                                    var cstTime2 = cstDateData2.ToLocalTime();
                                    var timeString2 = cstTime2.ToString("HH:mm:ss");

                                    var openString = lineItems[3].Trim();
                                    var highString = lineItems[4].Trim();
                                    var lowString = lineItems[5].Trim();
                                    var closeString = lineItems[6].Trim();

                                    // Math.Round with no mode rounds a value ending in exactly .5
                                    // to the nearest even whole number.
                                    openString = Math.Round((Convert.ToDouble(openString) * multiplier), 0).ToString();
                                    highString = Math.Round((Convert.ToDouble(highString) * multiplier), 0).ToString();
                                    lowString = Math.Round((Convert.ToDouble(lowString) * multiplier), 0).ToString();
                                    closeString = Math.Round((Convert.ToDouble(closeString) * multiplier), 0).ToString();

                                    // The output line is the local time as HH:mm:ss followed by
                                    // the four scaled prices, comma separated.
                                    var newFileLine = timeString2 + "," + openString + "," + highString + "," + lowString + "," + closeString;
                                    // Whenever the local date differs from the last line's, the
                                    // writer is closed and the file for the new date, named
                                    // month-day-year without padding, is opened. AppendText adds
                                    // to an existing file rather than replacing it, so a date that
                                    // recurs or a second run adds lines to the file already there.
                                    if (sw == null || (dateHolder.Date != cstTime2.Date))
                                    {
                                        if (sw != null) { sw.Close(); }
                                        dateKey = cstTime2.Month + "-" + cstTime2.Day + "-" + cstTime2.Year;
                                        newPath = currencyDailyDataPath + dateKey + ".txt";
                                        t = new FileInfo(newPath);
                                        sw = t.AppendText();
                                        sw.WriteLine(newFileLine);
                                        dateHolder = cstTime2;
                                    }
                                    else
                                    {
                                        sw.WriteLine(newFileLine);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)

                        {
                            // A line that fails to parse is skipped, and reading continues with
                            // the next line.
                            string logTxt = ex.Message;
                        }
                    }
                }
                catch (Exception ex)
                {
                    string logTxt = ex.Message;
                }
                finally
                {
                    // Closes the writer, reader and stream whether reading ended normally or by an
                    // exception.
                    if (sw != null) { sw.Close(); }
                    if (dataReader != null) { dataReader.Close(); }
                    if (fs != null) { fs.Close(); }
                }
            }
            catch (Exception ex)
            {
                // A failure to open the source or the placeholder file ends the method without
                // output.
                string logTxt = ex.Message;
            }
        }
    }
}
