/*
 * Turns downloaded forex price history into per-day text files and copies them into date-based
 * folder trees. Dukascopy zip archives are read per pair and day (ten-second candles) or per pair,
 * day and hour (ticks), unpacked into memory, decoded from 8-byte big-endian fields, converted
 * from UTC to local time, regrouped by local date and written as daily text files. Forexite
 * one-minute files go through split, aggregate and copy stages. The Process methods drive each
 * pipeline: they take the pair list from the choices file, walk the date range one day at a time,
 * flush the gathered records on each Saturday and at the end, then copy the results into
 * Year\Month\Day\pair.txt folders. Many steps sit in empty catch blocks, so a failing file, date
 * or pair is skipped without notice and the run goes on.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;
using System.IO;
using DataAccess;
namespace TradingRelated
{
    public partial class csDatabaseRelated : csStatisticsMath
    {
		
		#region Copying files to better structure
		/// <summary>
		/// Single-day form: the same date is passed as both ends of the range.
		/// </summary>
		public void CopyForexiteFilesToDateFoldersStructure(DateTime dateToCopy, bool overwrite)
        {
            CopyForexiteFilesToDateFoldersStructure(dateToCopy, dateToCopy, overwrite);
        }
        /// <summary>
        /// Copies FirstIterationSplit\&lt;pair&gt;\M-D-YYYY.txt to
        /// &lt;Year&gt;\&lt;Month&gt;\&lt;Day&gt;\&lt;pair&gt;.txt under the one-minute history
        /// folder, for each subfolder of FirstIterationSplit and each day in the inclusive range.
        /// Month and day are not zero-padded, so 7 March 2011 for EURUSD goes from
        /// ...\FirstIterationSplit\EURUSD\3-7-2011.txt to ...\2011\3\7\EURUSD.txt. A day with no
        /// source file is skipped.
        /// </summary>
        public void CopyForexiteFilesToDateFoldersStructure(DateTime startDate, DateTime endDate, bool overwrite)
        {
            string sourcePath = csUtilities.oneMinuteOHLCHistoryFolderPath + @"FirstIterationSplit\";
            string targetPath = csUtilities.oneMinuteOHLCHistoryFolderPath;
            string fileExtension = ".txt";
            //get all the dates in the range, as a list, to check
            List<DateTime> dateList = new List<DateTime>();
            // Comparing only .Date makes endDate inclusive whatever its time of day; when
            // startDate is after endDate the list stays empty and nothing is copied.
            for (DateTime tempDate = startDate; tempDate.Date <= endDate.Date; tempDate = tempDate.AddDays(1))
            {
                dateList.Add(tempDate);
            }
            //create the actual list of pairs to read for
            DirectoryInfo rootDir = new DirectoryInfo(sourcePath);
            // The pairs come from the subfolder names of the source folder, not from the choices
            // file. This call is outside any try, so a missing source folder throws out to the
            // caller.
            DirectoryInfo[] pairDirs = rootDir.GetDirectories();
            List<string> pairList = new List<string>();
            foreach (DirectoryInfo pairDir in pairDirs)
            {
                pairList.Add(pairDir.Name);
            }
            foreach (string pair in pairList)
            {
                string filesFolderPath = sourcePath + pair + @"\";
                // One try covers the whole date loop. An error outside the copy on one date skips
                // the remaining dates for that pair, but the other pairs still run.
                try
                {
                    foreach (DateTime date in dateList)
                    {
                        // Source names use unpadded month-day-year, e.g. 7 March 2011 gives
                        // "3-7-2011".
                        string tempFileName = date.Month.ToString() + "-" + date.Day.ToString() + "-" + date.Year.ToString();
                        string sourceFilePath = filesFolderPath + tempFileName + fileExtension;
                        if (File.Exists(sourceFilePath))
                        {
                            string targetFileRelativePath = date.Year.ToString() + @"\" + date.Month.ToString() + @"\" + date.Day.ToString() + @"\";
                            string targetFilesFolderPath = targetPath + targetFileRelativePath;
                            // The Year\Month\Day folder is created on first use so the copy below
                            // has a target directory.
                            if (!Directory.Exists(targetFilesFolderPath))
                            {
                                Directory.CreateDirectory(targetFilesFolderPath);
                            }
                            string targetFilePath = targetFilesFolderPath + pair + ".txt";
                            // When overwrite is false and the target exists, File.Copy throws.
                            // That exception is swallowed here, so only this date is skipped.
                            try
                            {
                                // With overwrite false, an existing target makes File.Copy throw;
                                // the empty catch turns that into a skip of this one date.
                                File.Copy(sourceFilePath, targetFilePath, overwrite);
                            }
                            catch
                            { }
                        }
                    }
                }
                catch
                { }
            }
        }
		#endregion
		
        #region Reading and arranging Forex history data
        /// <summary>
        /// Returns the chosen pairs as a dictionary keyed by pair name, with the name also as
        /// value; callers only walk its Keys. Names must be unique: a repeated name makes
        /// Dictionary.Add throw, and nothing here catches it.
        /// </summary>
        public Dictionary<string, string> GetForexPairsInterestedIn()
        {
            string pairsFolderPath = csUtilities.webDownloadFolderPath + @"Forexite\SourceData\ByCurrencyPair\";
            Dictionary<string, string> pairsDictionary = new Dictionary<string, string>();
            List<string> pairsList = GetListOfForexPairsInterestedIn();
            foreach (string pair in pairsList)
            {
                pairsDictionary.Add(pair, pair);
            }
            return pairsDictionary;
        }
		/// <summary>
		/// Returns the entries csIO.ReadFile gives for the file at
		/// csUtilities.currencyPairsChoicesPath. If the read throws, the empty list is returned,
		/// and the Process methods then have no pairs to work on.
		/// </summary>
		public List<string> GetListOfForexPairsInterestedIn()
        {
            csStatisticsMath stats = new csStatisticsMath();
            List<string> pairsList = new List<string>();
            try
            {
                pairsList = csIO.ReadFile(csUtilities.currencyPairsChoicesPath);
            }
            catch
            { }
            return pairsList;
        }

        /// <summary>
        /// Builds &lt;download
        /// folder&gt;Dukascopy\SourceData\Zipped\&lt;pair&gt;\M-D-YYYY_BID_candles_sec_10.zip. Any
        /// side other than Bid, Last included, gets the ASK suffix, e.g. EURUSD Ask on 7 March 2011
        /// gives ...\EURUSD\3-7-2011_ASK_candles_sec_10.zip.
        /// </summary>
        public string DukascopyTenSecondDataBinaryFilePath(string currencyPair, DateTime date, csOHLCData.BidAskLast bidOrAskData)
        {
            string downloadFolder = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Zipped\";
            string pairFolderPath = downloadFolder + currencyPair + @"\";
            string binaryFileBidSufix = "BID_candles_sec_10.zip";
            string binaryFileAskSufix = "ASK_candles_sec_10.zip";
            string binaryFilePrefix = date.Month.ToString() + "-" + date.Day.ToString() + "-" + date.Year.ToString() + "_";
            string binaryFile = binaryFilePrefix;
            if (bidOrAskData == csOHLCData.BidAskLast.Bid)
            {
                binaryFile += binaryFileBidSufix;
            }
            else
            {
                binaryFile += binaryFileAskSufix;
            }
            string binaryFilePath = pairFolderPath + binaryFile;

            return binaryFilePath;
        }
        /// <summary>
        /// Decodes one pair/day/side candle archive into csOHLCData records, or returns an empty
        /// list when the zip does not exist. Each record is 48 bytes: time, open, close, low, high
        /// and volume, each 8 bytes. Any exception ends decoding but keeps the records already
        /// added; a trailing chunk shorter than 48 bytes makes the copy loop index past the array
        /// and ends it this way.
        /// </summary>
        public List<csOHLCData> DecodeDukascopyTenSecondDataFile(string currencyPair, DateTime date, csOHLCData.BidAskLast bidOrAskData)
        {
            List<csOHLCData> dataList = new List<csOHLCData>();
            int blockLength = 8;
            int dataSegmentLength = 48; //time (8), open (8), close (8), low (8), high (8), vol (8)
            int dataSegmentCount = dataSegmentLength / blockLength;
            // Record times count milliseconds from this epoch; the Utc kind is kept by
            // AddMilliseconds, which lets the daily-file writer convert with ToLocalTime.
            DateTime javaBaseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            string binaryFilePath = DukascopyTenSecondDataBinaryFilePath(currencyPair, date, bidOrAskData);
            if (!File.Exists(binaryFilePath))
            {
                return dataList;
            }
            try
            {
                // The entry inside the zip is picked by the archive's suffix, so it must match the
                // path built by DukascopyTenSecondDataBinaryFilePath.
                string binaryFile = "BID_candles_sec_10.bin"; //this is the name of the binary file within the archive
                if(binaryFilePath.EndsWith("ASK_candles_sec_10.zip"))
                {
                    binaryFile = "ASK_candles_sec_10.bin"; //this is the name of the binary file within the archive
                }
                MemoryStream mStream = csZip.DecompressToStream(binaryFilePath, binaryFile);
                // The whole unpacked entry is copied into one byte array before parsing.
                int arrayLength = (int)mStream.Length;
                byte[] mByteArray = new byte[arrayLength];
                mStream.Read(mByteArray, 0, arrayLength);
                mStream.Close();
                int index = 0;
                // Each pass takes the next 48 bytes; index grows by 48, so records are read back
                // to back with no header.
                while(index < mByteArray.Length)
                {
                    byte[] dataSegmentBuffer = new byte[dataSegmentLength];
                    for (int i = 0; i < dataSegmentLength; i++)
                    {
                        dataSegmentBuffer[i] = mByteArray[index + i];
                    }

                    //switch the bits, because Java reads integers in the reverse order
                    int segmentOffset = 0;
                    //time
                    byte[] startTimeBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    // Field offsets inside the record run 0, 8, 16, 24, 32 and 40 for time, open,
                    // close, low, high and volume; each field is reversed on its own because each
                    // is a separate big-endian value.
                    segmentOffset += blockLength;
                    //open
                    byte[] openBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;
                    //close
                    byte[] closeBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;
                    //low
                    byte[] lowBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;
                    //high
                    byte[] highBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;
                    //vol
                    byte[] volBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;

                    //start to create the OHLC data
                    csOHLCData OHLCData = new csOHLCData();
                    OHLCData.RunCode = currencyPair;
                    // The time field is a 64-bit integer, the price fields are doubles; e.g. a
                    // time value of 10000 gives 1970-01-01 00:00:10 UTC.
                    Int64 decStartTimeBlock = BitConverter.ToInt64(startTimeBlock, 0);
                    OHLCData.StartTime = javaBaseDateTime.AddMilliseconds(decStartTimeBlock);
                    // EndTime is derived, not read: each candle spans ten seconds from its start.
                    OHLCData.EndTime = OHLCData.StartTime.AddSeconds(10);
                    // Fields are stored in file order open, close, low, high; the volume block is
                    // decoded but not kept on the record.
                    OHLCData.Open = BitConverter.ToDouble(openBlock, 0);
                    OHLCData.Close = BitConverter.ToDouble(closeBlock, 0);
                    OHLCData.Low = BitConverter.ToDouble(lowBlock, 0);
                    OHLCData.High = BitConverter.ToDouble(highBlock, 0);
                    // The side is stamped on every record; the daily-file writer reads it from the
                    // first record of each day to choose BID or ASK.
                    OHLCData.BidAskLastIndicator = bidOrAskData;
                    dataList.Add(OHLCData);
                    index += dataSegmentLength;
                }
            }
            catch
            { }
            return dataList;
        }

        /// <summary>
        /// Builds the hourly tick archive path; one-digit hours get a leading zero, so hour 5 on 7
        /// March 2011 gives ...\Zipped\&lt;pair&gt;\3-7-2011_05h_ticks.zip and hour 14 gives
        /// ..._14h_ticks.zip.
        /// </summary>
        public string DecodeDukascopyTickDataFilePath(string currencyPair, DateTime date, int hour)
        {
            string downloadFolder = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Zipped\";
            string pairFolderPath = downloadFolder + currencyPair + @"\";
            string hourString = hour.ToString();
            if (hourString.Length == 1)
            {
                hourString = "0" + hourString;
            }
            string binaryFileSufix = hourString + "h_ticks.zip";
            string binaryFilePrefix = date.Month.ToString() + "-" + date.Day.ToString() + "-" + date.Year.ToString() + "_";
            string binaryFile = binaryFilePrefix + binaryFileSufix;
            string binaryFilePath = pairFolderPath + binaryFile;
            return binaryFilePath;
        }
        /// <summary>
        /// Decodes one pair/day/hour tick archive into csYieldData records, or returns an empty
        /// list when the zip is missing. Records are 40 bytes: a time and four doubles. As with the
        /// candles, an exception, including one from a short trailing chunk, ends decoding and
        /// returns what was read so far.
        /// </summary>
        public List<csYieldData> DecodeDukascopyTickDataFile(string currencyPair, DateTime date, int hour)
        {
            List<csYieldData> dataList = new List<csYieldData>();
            int blockLength = 8;
            int dataSegmentLength = 40; //time (8), askYield (8), bidYield (8), askVol (8), bidVol (8)
            int dataSegmentCount = dataSegmentLength / blockLength;
            DateTime javaBaseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            string binaryFilePath = DecodeDukascopyTickDataFilePath(currencyPair, date, hour);
            if(!File.Exists(binaryFilePath))
            {
                return dataList;
            }
            try
            {
                string hourString = hour.ToString();
                if(hourString.Length == 1)
                {
                    hourString = "0" + hourString;
                }
                // The entry name repeats the hour padding, e.g. "05h_ticks.bin", to match the
                // archive's own name.
                string binaryFile = hourString + "h_ticks.bin"; //this is the name of the binary file within the archive
                MemoryStream mStream = csZip.DecompressToStream(binaryFilePath, binaryFile);
                int arrayLength = (int)mStream.Length;
                byte[] mByteArray = new byte[arrayLength];
                mStream.Read(mByteArray, 0, arrayLength);
                mStream.Close();

                int index = 0;
                // The loop steps 40 bytes per tick record.
                while (index < mByteArray.Length)
                {
                    byte[] dataSegmentBuffer = new byte[dataSegmentLength];
                    for (int i = 0; i < dataSegmentLength; i++)
                    {
                        dataSegmentBuffer[i] = mByteArray[index + i];
                    }

                    //switch the bits, because Java reads integers in the reverse order
                    int segmentOffset = 0;
                    //time
                    byte[] startTimeBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;
                    //bid
                    byte[] bidBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    // Offsets run 0, 8, 16, 24 and 32 for the five fields, each reversed
                    // separately.
                    segmentOffset += blockLength;
                    //ask
                    byte[] askBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;
                    //bidVol
                    byte[] bidVolBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;
                    //askVol
                    byte[] askVolBlock = FlipBytesInBlock(dataSegmentBuffer, blockLength, segmentOffset);
                    segmentOffset += blockLength;

                    //start to create the yield data
                    csYieldData yieldData = new csYieldData();
                    yieldData.prop_run_code = currencyPair;
                    Int64 decStartTimeBlock = BitConverter.ToInt64(startTimeBlock, 0);
                    // Tick times are milliseconds from the UTC epoch, kept as Utc for the later
                    // ToLocalTime.
                    yieldData.prop_value_time = javaBaseDateTime.AddMilliseconds(decStartTimeBlock);
                    // The second field goes to prop_ask_yield, the third to prop_bid_yld, the
                    // fourth to prop_ask_volume and the fifth to prop_bid_volume, whatever the
                    // local variable names say; the tick writer reads these properties.
                    yieldData.prop_ask_yield = BitConverter.ToDouble(bidBlock, 0);
                    yieldData.prop_bid_yld = BitConverter.ToDouble(askBlock, 0);
                    yieldData.prop_ask_volume = BitConverter.ToDouble(bidVolBlock, 0);
                    yieldData.prop_bid_volume = BitConverter.ToDouble(askVolBlock, 0);
                    dataList.Add(yieldData);
                    index += dataSegmentLength;
                }
            }
            catch
            { }
            return dataList;

        }
		
		/// <summary>
		/// Returns a new array holding the bytes from offset to offset + blockLength - 1 in reverse
		/// order; e.g. offset 8, length 8 gives new[0] = buffer[15] through new[7] = buffer[8].
		/// This turns a big-endian field into the order BitConverter reads on little-endian
		/// hardware. A block that runs past the buffer end throws IndexOutOfRangeException.
		/// </summary>
		public byte[] FlipBytesInBlock(byte[] dataSegmentBuffer, int blockLength, int offset)
        {
            int iter = 0;
            byte[] flippedBuffer = new byte[blockLength];
            for (int i = offset + (blockLength - 1); i >= offset; i--)
            {
                flippedBuffer[iter] = dataSegmentBuffer[i];
                iter++;
            }
            return flippedBuffer;
        }

        /// <summary>
        /// Writes the decoded candles as daily text files Unzipped\&lt;pair&gt;\M-D-YYYY_BID.txt or
        /// _ASK.txt. An empty list returns at once. The pair comes from the first record and the
        /// side from the first record of each day, so one list is expected to hold a single pair
        /// and side.
        /// </summary>
        public void CreateDukascopyDailyFilesFromDecodedTenSecondData(List<csOHLCData> dataList, bool overwrite)
        {
            try
            {
                string currencyTicker = "";
                if (dataList.Count == 0)
                {
                    return;
                }
                currencyTicker = dataList[0].RunCode;
                // Prices are scaled and rounded to one decimal: 1.234567 * 10000 = 12345.67,
                // written as 12345.7; pairs ending in JPY use 100, so 82.3456 becomes 8234.6.
                double multiplier = 10000.0;
                if (currencyTicker.EndsWith("JPY"))
                {
                    multiplier = 100.0;
                }
                string unzippedDownloadsStem = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Unzipped\";
                string folderPath = unzippedDownloadsStem + currencyTicker + @"\";

                foreach (csOHLCData OHLCData in dataList)
                {
                    // This changes the caller's records in place: StartTime becomes local time
                    // while EndTime stays UTC. Because ToLocalTime leaves a Local value as it is,
                    // a second pass over the same records does not shift them again.
                    OHLCData.StartTime = OHLCData.StartTime.ToLocalTime();
                }
                // Grouping happens after the local conversion, so each file runs from local
                // midnight to local midnight and may hold records from two UTC day archives.
                List<List<csOHLCData>> dataListByDateList = SplitListToListsByDate(dataList);
                foreach (List<csOHLCData> dataListByDate in dataListByDateList)
                {
                    if (dataListByDate.Count > 0)
                    {
                        // Each day has its own try, so one failing day does not stop the rest of
                        // the batch.
                        try
                        {
                            DateTime startDate = dataListByDate[0].StartTime;
                            string filePrefix = startDate.Month.ToString() + "-" + startDate.Day.ToString() + "-" + startDate.Year.ToString() +
                                "_";
                            string askOrBidInsert = "BID";
                            if (dataListByDate[0].BidAskLastIndicator == csOHLCData.BidAskLast.Ask)
                            {
                                askOrBidInsert = "ASK";
                            }
                            string filenameSuffix = ".txt";
                            string filename = filePrefix + askOrBidInsert + filenameSuffix;
                            string filepath = folderPath + filename;
                            List<string> fileLineList = new List<string>();
                            foreach (csOHLCData OHLCData in dataListByDate)
                            {
                                DateTime time = OHLCData.StartTime;
                                // Each line is "HH:mm:ss,open,high,low,close", e.g.
                                // "09:30:10,12345.6,12346,12345.1,12345.8"; a round value prints
                                // without ".0", and the decimal separator follows the current
                                // culture.
                                string fileLineTime = time.ToString("HH:mm:ss");
                                string open = Math.Round((OHLCData.Open * multiplier), 1).ToString();
                                string high = Math.Round((OHLCData.High * multiplier), 1).ToString();
                                string low = Math.Round((OHLCData.Low * multiplier), 1).ToString();
                                string close = Math.Round((OHLCData.Close * multiplier), 1).ToString();
                                string fileLine = fileLineTime + "," + open + "," + high + "," + low + "," + close;
                                fileLineList.Add(fileLine);
                            }
                            // The overwrite flag is passed on to csIO.WriteToFile.
                            csIO.WriteToFile(filepath, fileLineList, overwrite);
                        }
                        catch
                        { }
                    }
                }
            }
            catch
            { }

        }

        /// <summary>
        /// Writes the decoded ticks as daily files Unzipped\&lt;pair&gt;\M-D-YYYY_TICK.txt, one per
        /// local date, with the same empty-list return, in-place local-time conversion and JPY
        /// scaling as the candle writer.
        /// </summary>
        public void CreateDukascopyDailyFilesFromDecodedTickData(List<csYieldData> dataList, bool overwrite)
        {
            try
            {
                string currencyTicker = "";
                string quoteType = "Quote";
                if (dataList.Count == 0)
                {
                    return;
                }
                currencyTicker = dataList[0].prop_run_code;
                double multiplier = 10000.0;
                if (currencyTicker.EndsWith("JPY"))
                {
                    multiplier = 100.0;
                }
                string unzippedDownloadsStem = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Unzipped\";
                string folderPath = unzippedDownloadsStem + currencyTicker + @"\";

                foreach (csYieldData yieldData in dataList)
                {
                    yieldData.prop_value_time = yieldData.prop_value_time.ToLocalTime();
                }
                List<List<csYieldData>> dataListByDateList = SplitListToListsByDate(dataList);
                foreach (List<csYieldData> dataListByDate in dataListByDateList)
                {
                    if (dataListByDate.Count > 0)
                    {
                        try
                        {
                            DateTime startDate = dataListByDate[0].prop_value_time;
                            string filePrefix = startDate.Month.ToString() + "-" + startDate.Day.ToString() + "-" + startDate.Year.ToString() +
                                "_";
                            string filenameSuffix = "TICK.txt";
                            string filename = filePrefix + filenameSuffix;
                            string filepath = folderPath + filename;
                            List<string> fileLineList = new List<string>();
                            // The change test is seeded with the first tick; the i <= 0 check
                            // below makes sure that first tick is still written.
                            double currentBid = dataListByDate[0].prop_bid_yld;
                            double currentAsk = dataListByDate[0].prop_ask_yield;
                            for (int i = 0; i < dataListByDate.Count; i++)
                            {
                                DateTime time = dataListByDate[i].prop_value_time;
                                // Ticks keep milliseconds in the time, unlike the candle files.
                                string fileLineTime = time.ToString("HH:mm:ss.fff");
                                string bid = Math.Round((dataListByDate[i].prop_bid_yld * multiplier), 1).ToString();
                                string ask = Math.Round((dataListByDate[i].prop_ask_yield * multiplier), 1).ToString();
                                // Each line is time, the literal "Quote", bid, ask and four empty
                                // fields, e.g. "09:30:10.125,Quote,12345.6,12346.1,,,,".
                                string fileLine = fileLineTime + "," + quoteType + "," + bid + "," + ask + ",,,,";
                                //only write a line when the quote has changed
                                if (i <= 0 || dataListByDate[i].prop_bid_yld != currentBid || dataListByDate[i].prop_ask_yield != currentAsk)
                                {
                                    fileLineList.Add(fileLine);
                                    currentBid = dataListByDate[i].prop_bid_yld;
                                    currentAsk = dataListByDate[i].prop_ask_yield;
                                }
                            }
                            csIO.WriteToFile(filepath, fileLineList, overwrite);
                        }
                        catch
                        { }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Splits a time-ordered list into runs of records by StartTime.Date. A new run starts only
        /// when a record's date is later than the current run's date; an earlier date stays in the
        /// current run. E.g. dates 7, 7, 8, 7, 9 give [7, 7], [8, 7], [9]. An empty input returns a
        /// list holding that same empty list as its only group, which the writers skip through
        /// their Count check.
        /// </summary>
        public List<List<csOHLCData>> SplitListToListsByDate(List<csOHLCData> dataList)
        {
            List<List<csOHLCData>> dataListByDateList = new List<List<csOHLCData>>();
            if(dataList.Count == 0)
            {
                dataListByDateList.Add(dataList);
                return dataListByDateList;
            }
            List<csOHLCData> dataListByDate = new List<csOHLCData>();
            DateTime initialStartDate = dataList[0].StartTime;
            for(int i = 0; i < dataList.Count; i++)
            {
                if(dataList[i].StartTime.Date > initialStartDate.Date)
                {
                    dataListByDateList.Add(dataListByDate);
                    dataListByDate = new List<csOHLCData>();
                    dataListByDate.Add(dataList[i]);
                    initialStartDate = dataList[i].StartTime;
                }
                else
                {
                    dataListByDate.Add(dataList[i]);
                }
            }
            if(dataListByDate.Count > 0)
            {
                dataListByDateList.Add(dataListByDate);
            }
            return dataListByDateList;
        }

        /// <summary>
        /// Same grouping as the csOHLCData overload, keyed on prop_value_time; e.g. ticks on the
        /// 7th, 7th and 8th give two groups of two and one.
        /// </summary>
        public List<List<csYieldData>> SplitListToListsByDate(List<csYieldData> dataList)
        {
            List<List<csYieldData>> dataListByDateList = new List<List<csYieldData>>();
            if (dataList.Count == 0)
            {
                dataListByDateList.Add(dataList);
                return dataListByDateList;
            }
            List<csYieldData> dataListByDate = new List<csYieldData>();
            DateTime initialStartDate = dataList[0].prop_value_time;
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].prop_value_time.Date > initialStartDate.Date)
                {
                    dataListByDateList.Add(dataListByDate);
                    dataListByDate = new List<csYieldData>();
                    dataListByDate.Add(dataList[i]);
                    initialStartDate = dataList[i].prop_value_time;
                }
                else
                {
                    dataListByDate.Add(dataList[i]);
                }
            }
            if (dataListByDate.Count > 0)
            {
                dataListByDateList.Add(dataListByDate);
            }
            return dataListByDateList;
        }

        /// <summary>
        /// Renames every .bin file in each pair folder under
        /// &lt;folderInitial&gt;:\TickDataStorage\WebDownloadData\Dukascopy\SourceData\Zipped\ to
        /// .zip, so the path builders above, which expect .zip names, find them. If the root folder
        /// is missing, the outer catch ends the method with nothing renamed.
        /// </summary>
        public void RenameFiles(string folderInitial)
        {
            string downloadsFolderPath = folderInitial + ":" + @"\TickDataStorage\WebDownloadData\Dukascopy\SourceData\Zipped\";
            try
            {
                DirectoryInfo pairsInfo = new DirectoryInfo(downloadsFolderPath);
                DirectoryInfo[] pairsDirs = pairsInfo.GetDirectories();
                foreach (DirectoryInfo pairsDir in pairsDirs)
                {
                    FileInfo[] filesInfo = pairsDir.GetFiles();
                    foreach (FileInfo fileInfo in filesInfo)
                    {
                        string tempPath = fileInfo.FullName;
                        if (tempPath.EndsWith(".bin"))
                        {
                            // E.g. 3-7-2011_05h_ticks.bin becomes 3-7-2011_05h_ticks.zip; when a
                            // file with the new name already exists File.Move throws and that file
                            // is left as it is.
                            string newPath = tempPath.Substring(0, tempPath.Length - 4) + ".zip";
                            try
                            {
                                File.Move(tempPath, newPath);
                            }
                            catch
                            { }
                        }
                    }
                }
            }
            catch
            { }
        }
		#endregion
				
		#region Copying data to the archive
        /// <summary>
        /// Copies the whole download tree, then the ten-second history tree, to fixed archive
        /// folders through csIO.CopyAllFiles with both flags true. Each copy has its own try, so a
        /// failure in the first still lets the second run.
        /// </summary>
        public void MoveFilesToGDrive()
        {
            string downloadsFolderPath = csUtilities.webDownloadFolderPath;
            string targetFolderPath = @"\\archive.example\DataArchive\Tick Data Storage\WebDownloadData\";
            try
            {
                DataAccess.csIO.CopyAllFiles(downloadsFolderPath, targetFolderPath, true, true);
            }
            catch
            { }

            string TenSecOHLCDataFolderPath = @"F:\TickDataStorage\TenSecondOHLCHistory\";
            string targetTenSecOHLCDataFolderPath = @"\\archive.example\DataArchive\Tick Data Storage\TenSecondOHLCHistory\";
            try
            {
                DataAccess.csIO.CopyAllFiles(TenSecOHLCDataFolderPath, targetTenSecOHLCDataFolderPath, true, true);
            }
            catch
            { }
        }

        /// <summary>
        /// For each chosen pair, copies each file in Unzipped\&lt;pair&gt;\ whose name contains
        /// "_TICK.txt" to SplicedTickData\&lt;Year&gt;\&lt;Month&gt;\&lt;Day&gt;\&lt;pair&gt;.txt
        /// on the archive share, taking the date from the file name. Existing targets are never
        /// overwritten, and each file has its own try.
        /// </summary>
        public void MoveTickFilesToSplicedDataDrive()
        {
            string downloadsFolderPath = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Unzipped\";
            char[] delim = new char[1];
            delim[0] = '-';
            string fileSuffix = "_TICK.txt";
            Dictionary<string, string> pairsDictionary = GetForexPairsInterestedIn();
            foreach(string pair in pairsDictionary.Keys)
            {
                string pairFolderPath = downloadsFolderPath + pair + @"\";
                string targetFolderPath = @"\\archive.example\DataArchive\Tick Data Storage\SplicedTickData\";
                try
                {
                    DirectoryInfo pairInfo = new DirectoryInfo(pairFolderPath);
                    if (pairInfo.Exists)
                    {
                        FileInfo[] filesInfo = pairInfo.GetFiles();
                        foreach (FileInfo fileInfo in filesInfo)
                        {
                            try
                            {
                                if (fileInfo.Name.Contains(fileSuffix))
                                {
                                    // E.g. "3-7-2011_TICK.txt" leaves prefix "3-7-2011", which
                                    // splits into "3", "7" and "2011".
                                    string prefix = fileInfo.Name.Substring(0, fileInfo.Name.Length-fileSuffix.Length);
                                    // The limit of 3 keeps any further hyphens in the last part,
                                    // so such a name fails the year conversion and is skipped by
                                    // the catch.
                                    string[] prefixParts = prefix.Split(delim, 3);
                                    if(prefixParts.Length != 3)
                                    {
                                        continue;
                                    }
                                    int day = Convert.ToInt32(prefixParts[1].Trim());
                                    // Month comes first in the name, matching the M-D-YYYY prefix
                                    // the tick writer produces; a non-numeric part makes
                                    // Convert.ToInt32 throw and the file is skipped.
                                    int month = Convert.ToInt32(prefixParts[0].Trim());
                                    int year = Convert.ToInt32(prefixParts[2].Trim());
                                    string targetFilePathSufix = year.ToString() + @"\" + month.ToString() + @"\" + day.ToString() + @"\";
                                    string targetFilePathPrefix = targetFolderPath + targetFilePathSufix;
                                    if (!Directory.Exists(targetFilePathPrefix))
                                    {
                                        Directory.CreateDirectory(targetFilePathPrefix);
                                    }
                                    string targetFilePath = targetFilePathPrefix + pair + ".txt";
                                    // With overwrite false, a target already present makes
                                    // File.Copy throw, and the file is skipped.
                                    File.Copy(fileInfo.FullName, targetFilePath, false);
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
                catch
                { }
                
            }
        }
        
        /// <summary>
        /// Date-range form of the tick copy: for each chosen pair and each day in the inclusive
        /// range, copies Unzipped\&lt;pair&gt;\M-D-YYYY_TICK.txt to
        /// &lt;initialTargetPath&gt;&lt;Year&gt;\&lt;Month&gt;\&lt;Day&gt;\&lt;pair&gt;.txt. The
        /// path is joined by plain concatenation, so initialTargetPath needs its trailing
        /// backslash.
        /// </summary>
        public void MoveDukascopyTickFilesToSplicedDataDrive(DateTime startDate, DateTime endDate, string initialTargetPath, bool overwrite)
        {
            string downloadsFolderPath = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Unzipped\";
            string fileSuffix = "_TICK.txt";
            Dictionary<string, string> pairsDictionary = GetForexPairsInterestedIn();
            List<DateTime> dateList = new List<DateTime>();
            for (DateTime tempDate = startDate; tempDate.Date <= endDate.Date; tempDate = tempDate.AddDays(1))
            {
                dateList.Add(tempDate);
            }
            foreach (string pair in pairsDictionary.Keys)
            {
                string pairFolderPath = downloadsFolderPath + pair + @"\";
                try
                {
                    foreach (DateTime date in dateList)
                    {
                        string tempFileName = date.Month.ToString() + "-" + date.Day.ToString() + "-" + date.Year.ToString() + fileSuffix;
                        string sourceFilePath = pairFolderPath + tempFileName;
                        // Names are built from the date instead of listing the folder, so days
                        // with no file cost only an existence check.
                        if (File.Exists(sourceFilePath))
                        {
                            string targetFileRelativePath = date.Year.ToString() + @"\" + date.Month.ToString() + @"\" + date.Day.ToString() + @"\";
                            string targetFilesFolderPath = initialTargetPath + targetFileRelativePath;
                            if (!Directory.Exists(targetFilesFolderPath))
                            {
                                Directory.CreateDirectory(targetFilesFolderPath);
                            }
                            string targetFilePath = targetFilesFolderPath + pair + ".txt";
                            try
                            {
                                File.Copy(sourceFilePath, targetFilePath, overwrite);
                            }
                            catch
                            { }
                        }
                    }
                }
                catch
                { }
            }
        }

        //MOVE DUKASCOPY DATA (NOT JUST TICK DATA) TO G: DRIVE
        public void MoveDukascopyTickFilesToBackupDrive(DateTime startDate, DateTime endDate, bool overwrite)
        {
            // For each chosen pair and day in the inclusive range, copies the TICK, BID and ASK
            // daily files to the same <pair>\M-D-YYYY_suffix layout on the G drive, with no date
            // folders.
            string downloadsFolderPath = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Unzipped\";
            // Dropping the first character and adding "G" swaps the drive letter:
            // X:\Data\Dukascopy\SourceData\Unzipped\ becomes
            // G:\Data\Dukascopy\SourceData\Unzipped\. This relies on the configured path starting
            // with a drive letter.
            string firstPartStripped = downloadsFolderPath.Substring(1);
            string targetPath = "G" + firstPartStripped;
            List<string> fileSuffixes = new List<string>();
            fileSuffixes.Add("_TICK.txt");
            fileSuffixes.Add("_BID.txt");
            fileSuffixes.Add("_ASK.txt");
            Dictionary<string, string> pairsDictionary = GetForexPairsInterestedIn();
            List<DateTime> dateList = new List<DateTime>();
            for (DateTime tempDate = startDate; tempDate.Date <= endDate.Date; tempDate = tempDate.AddDays(1))
            {
                dateList.Add(tempDate);
            }
            foreach (string pair in pairsDictionary.Keys)
            {
                string pairFolderPath = downloadsFolderPath + pair + @"\";

                try
                {
                    foreach (DateTime date in dateList)
                    {
                        string tempFileName = date.Month.ToString() + "-" + date.Day.ToString() + "-" + date.Year.ToString();
                        foreach (string fileSuffix in fileSuffixes)
                        {
                            string sourceFilePath = pairFolderPath + tempFileName + fileSuffix;
                            if (File.Exists(sourceFilePath))
                            {
                                // E.g. pair EURUSD and 7 March 2011 with "_BID.txt" give
                                // G...\Unzipped\EURUSD\3-7-2011_BID.txt.
                                string[] values = { targetPath, pair, @"\", tempFileName, fileSuffix };
                                string targetFilePath = string.Concat(values);
                                // The target pair folder is created when it is missing.
                                if (!Directory.Exists(targetPath + pair + @"\"))
                                {
                                    Directory.CreateDirectory(targetPath + pair + @"\");
                                }
                                try
                                {
                                    File.Copy(sourceFilePath, targetFilePath, overwrite);
                                }
                                catch
                                { }
                            }
                        }
                    }
                }
                catch
                { }
            }            
        }
        #endregion


        #region Copying files to better structure
        /// <summary>
        /// Copies Unzipped\&lt;pair&gt;\M-D-YYYY_BID.txt to
        /// &lt;tenSecondOHLCHistoryFolderPath&gt;&lt;Year&gt;\&lt;Month&gt;\&lt;Day&gt;\&lt;pair&gt;.txt
        /// for each pair subfolder and each day in the range. Only _BID.txt files match, so ASK
        /// daily files are not copied here. A missing source root throws from GetDirectories before
        /// any try.
        /// </summary>
        public void CopyDukascopyFilesToDateFoldersStructure(DateTime startDate, DateTime endDate, bool overwrite)
        {
            string sourcePath = csUtilities.webDownloadFolderPath + @"Dukascopy\SourceData\Unzipped\";
            string targetPath = csUtilities.tenSecondOHLCHistoryFolderPath;
            string fileSuffix = "_BID.txt";
            //get all the dates in the range, as a list, to check
            List<DateTime> dateList = new List<DateTime>();
            for (DateTime tempDate = startDate; tempDate.Date <= endDate.Date; tempDate = tempDate.AddDays(1))
            {
                dateList.Add(tempDate);
            }
            //create the actual list of pairs to read for
            DirectoryInfo rootDir = new DirectoryInfo(sourcePath);
            DirectoryInfo[] pairDirs = rootDir.GetDirectories();
            List<string> pairList = new List<string>();
            foreach (DirectoryInfo pairDir in pairDirs)
            {
                pairList.Add(pairDir.Name);
            }
            foreach (string pair in pairList)
            {
                string filesFolderPath = sourcePath + pair + @"\";
                try
                {
                    foreach (DateTime date in dateList)
                    {
                        string tempFileName = date.Month.ToString() + "-" + date.Day.ToString() + "-" + date.Year.ToString();
                        string sourceFilePath = filesFolderPath + tempFileName + fileSuffix;
                        if (File.Exists(sourceFilePath))
                        {
                            string targetFileRelativePath = date.Year.ToString() + @"\" + date.Month.ToString() + @"\" + date.Day.ToString() + @"\";
                            string targetFilesFolderPath = targetPath + targetFileRelativePath;
                            if (!Directory.Exists(targetFilesFolderPath))
                            {
                                Directory.CreateDirectory(targetFilesFolderPath);
                            }
                            string targetFilePath = targetFilesFolderPath + pair + ".txt";
                            try
                            {
                                File.Copy(sourceFilePath, targetFilePath, overwrite);
                            }
                            catch
                            { }
                        }
                    }
                }
                catch
                { }
            }
        }
        #endregion


        #region processing of historical data
		/// <summary>
		/// Runs the Forexite one-minute pipeline in three stages: split each day's files per pair,
		/// gather each pair's data through GetOHLCDataFromForexiteFile and write it in weekly
		/// batches through CreateForexiteDailyFilesFromSplitData, then copy into date folders. The
		/// pair dictionary is built with Add outside any try, so a repeated pair name throws before
		/// any work starts.
		/// </summary>
		public void ProcessForexiteHistoryOneMinuteData(DateTime startDate, DateTime endDate, bool overwrite)
        {
            List<string> pairs = GetListOfForexPairsInterestedIn();
            Dictionary<string, string> pairsDictionary = new Dictionary<string, string>();
            foreach (string pair in pairs)
            {
                pairsDictionary.Add(pair, pair);
            }
            //split the files
            for (DateTime currentDate = startDate; currentDate.Date <= endDate.Date; currentDate = currentDate.AddDays(1))
            {
                try
                {
                    SplitForexiteFilesToSourceDirectory(currentDate, pairsDictionary, overwrite);
                }
                catch
                { }
            }

            //aggregate the one minute data by pair and date
            for (int i = 0; i < pairs.Count; i++)
            {
                List<csOHLCData> dataList = new List<csOHLCData>();
                for (DateTime currentDate = startDate; currentDate.Date <= endDate.Date; currentDate = currentDate.AddDays(1))
                {
                    try
                    {
                        // The batch is written when the loop reaches a Saturday, before that
                        // Saturday's data is added, so a run from a Wednesday to the next
                        // Wednesday gives batches Wednesday–Friday and Saturday–Wednesday. A run
                        // starting on Saturday first writes an empty batch.
                        if (currentDate.DayOfWeek == DayOfWeek.Saturday)
                        {
                            CreateForexiteDailyFilesFromSplitData(dataList, overwrite);
                            dataList = new List<csOHLCData>();
                        }
                        dataList.AddRange(GetOHLCDataFromForexiteFile(pairs[i], currentDate));
                    }
                    catch
                    { }
                }
                // The last partial batch is written after the date loop.
                if (dataList.Count > 0)
                {
                    try
                    {
                        CreateForexiteDailyFilesFromSplitData(dataList, overwrite);
                    }
                    catch
                    { }
                }
            }
            //copy files from source folder structure to final folder structure
            try
            {
                // The copy runs once after all pairs, over the whole date range.
                CopyForexiteFilesToDateFoldersStructure(startDate, endDate, overwrite);
            }
            catch
            { }
        }


        /// <summary>
        /// Ten-second pipeline for one side: for each chosen pair, decodes each day's archive and
        /// writes daily files in batches that are flushed on each Saturday and at the end, then
        /// copies the results into date folders. Batching several days lets the writer regroup UTC
        /// records by local date across archive boundaries.
        /// </summary>
        public void ProcessDukascopyHistoryTenSecondData(csOHLCData.BidAskLast bidOrAsk, DateTime startDate, DateTime endDate, bool overwrite)
        {
            List<string> pairs = GetListOfForexPairsInterestedIn();
            for (int i = 0; i < pairs.Count; i++)
            {
                List<csOHLCData> dataList = new List<csOHLCData>();
                for (DateTime currentDate = startDate; currentDate.Date <= endDate.Date; currentDate = currentDate.AddDays(1))
                {
                    try
                    {
                        if (currentDate.DayOfWeek == DayOfWeek.Saturday)
                        {
                            CreateDukascopyDailyFilesFromDecodedTenSecondData(dataList, overwrite);
                            dataList = new List<csOHLCData>();
                        }
                        // A day whose archive is missing adds an empty list, so weekends and gaps
                        // add nothing.
                        dataList.AddRange(DecodeDukascopyTenSecondDataFile(pairs[i], currentDate, bidOrAsk));
                    }
                    catch
                    { }
                }
                if (dataList.Count > 0)
                {
                    try
                    {
                        CreateDukascopyDailyFilesFromDecodedTenSecondData(dataList, overwrite);
                    }
                    catch
                    { }
                }
            }
            //copy files from source folder structure to final folder structure
            try
            {
                // This copy step takes only _BID.txt files, whatever bidOrAsk was.
                CopyDukascopyFilesToDateFoldersStructure(startDate, endDate, overwrite);
            }
            catch
            { }
        }

        /// <summary>
        /// Tick pipeline: for each chosen pair, decodes the hourly archives of each day, writes
        /// daily TICK files in batches flushed on each Saturday and at the end, then copies them
        /// into date folders under csUtilities.splicedTickDataFolderPath.
        /// </summary>
        public void ProcessDukascopyHistoryTickData(DateTime startDate, DateTime endDate, bool overwrite)
        {
            List<string> pairs = GetListOfForexPairsInterestedIn();
            for (int i = 0; i < pairs.Count; i++)
            {
                List<csYieldData> dataList = new List<csYieldData>();
                for (DateTime currentDate = startDate; currentDate.Date <= endDate.Date; currentDate = currentDate.AddDays(1))
                {
                    try
                    {
                        if (currentDate.DayOfWeek == DayOfWeek.Saturday)
                        {
                            // The flush comes before the Saturday's hours are read, as in the
                            // other pipelines.
                            CreateDukascopyDailyFilesFromDecodedTickData(dataList, overwrite);
                            dataList = new List<csYieldData>();
                        }
                        // Saturday starts at 24, so its hour loop never runs; Sunday reads hours
                        // 21 to 23 only; other days read hours 0 to 23, i.e. 24 archives each.
                        int startHour = 0;
                        if (currentDate.DayOfWeek == DayOfWeek.Saturday)
                        {
                            startHour = 24;
                        }
                        if (currentDate.DayOfWeek == DayOfWeek.Sunday)
                        {
                            startHour = 21;
                        }
                        for (int j = startHour; j < 24; j++)
                        {
                            // Each missing hourly archive adds an empty list, so gaps do not stop
                            // the day.
                            dataList.AddRange(DecodeDukascopyTickDataFile(pairs[i], currentDate, j));
                        }
                    }
                    catch
                    { }
                }
                if (dataList.Count > 0)
                {
                    try
                    {
                        CreateDukascopyDailyFilesFromDecodedTickData(dataList, overwrite);
                    }
                    catch
                    { }
                }
            }
            try
            {
                // The copy writes into Year\Month\Day folders and passes the overwrite flag on.
                MoveDukascopyTickFilesToSplicedDataDrive(startDate, endDate, csUtilities.splicedTickDataFolderPath, overwrite);
            }
            catch
            { }
        }
        #endregion

        #region dropping csv lines where datetimes have been repeated in Forex Protocol tick data
        //THIS IS REQUIRED BECAUSE SOME LINES ARE REPEAT, MEANING THE POINTER STAYS IN THE SAME LOCATION OF THE
        //INPUT TIME SERIES WHILE THE AVERAGING THROUGH LATER DATASETS OCCURS
        //SO THE DATETIMES NEED TO BE DROPPED FROM THE 'TICK' LINES, BECAUSE THEY PROVIDE NO BENEFIT ANYMORE
        public void DropDateTimeTicksFromFile(string filePath)
        {
            // Keeps each line whose first comma is at index 18, with those first 18 characters and
            // the comma removed; e.g. "ABCDEFGHIJKLMNOPQR,1.2,3" becomes "1.2,3". A line with its
            // first comma elsewhere, or none (IndexOf gives -1), is not added to newlines.
            List<string> lines = csIO.ReadFile(filePath);
            List<string> newlines = new List<string>();
            for (int i = 0; i < lines.Count; i++)
            {
                try
                {
                    int indx = lines[i].IndexOf(',');
                    if (indx == 18)
                    {
                        string newLine = lines[i].Substring(indx + 1, lines[i].Length - indx - 1);
                        newlines.Add(newLine);
                    }
                }
                catch
                { }
            }
            // The file is rewritten only when every line matched, so one non-matching line leaves
            // the whole file untouched. An empty file passes (0 == 0) and is rewritten with no
            // lines. A stripped file is normally left as it is on a second run, unless its text
            // again has its first comma at index 18.
            if (newlines.Count == lines.Count)
            {
                DataAccess.csIO.WriteToFile(filePath, newlines, true);
            }
        }

        /// <summary>
        /// Applies the single-file version to each path OHLCFilePaths returns for an empty
        /// argument; each file is judged and rewritten on its own.
        /// </summary>
        public void DropDateTimeTicksFromFile()
        {
            List<string> filePaths = OHLCFilePaths("");
            foreach (string filePath in filePaths)
            {
                DropDateTimeTicksFromFile(filePath);
            }
        }
        #endregion
    }
}
