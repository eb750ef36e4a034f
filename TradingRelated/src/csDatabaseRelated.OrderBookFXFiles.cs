/*
 * Splits raw order-book FX feed files into one binary file per currency pair, rebuilds a
 * tick-level book from those files to build one-minute OHLC bars of the mid price, and walks the
 * tick data folder tree. CreateSingleCurrencyFilesFromOrderBookFXRawData writes each pair file as
 * blocks of a 'T' byte plus an 8-byte timestamp, each followed by 14-byte 'E' entries (side byte,
 * 8-byte double rate, 4-byte int volume). GetOneMinuteOHLCDataFromOrderBookFXBinaryData reads
 * exactly that layout back. RewriteSingleCurrencyFiles converts files whose volume is an 8-byte
 * double into the same 4-byte layout in place. Input and output locations all come from
 * csUtilities folder paths joined with GetDateDirectoryExtension, so the writer, the rewriter and
 * the reader meet in the same date directory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using DataAccess;


namespace TradingRelated
{
    public partial class csDatabaseRelated: csStatisticsMath
    {
        #region OHLC related functions

        /// <summary>
        /// Walks the year/month/day tree under splicedTickDataFolderPath and returns the full path
        /// of every file ending in ".bin" found in a day directory. Files sitting directly in a
        /// year or month directory are not collected. The order follows what GetDirectories and
        /// GetFiles return, so no sort is applied.
        /// </summary>
        public List<string> OHLCFilePaths(string initialPathIndicator)
        {
            List<string> ohlcFilePathsList = new List<string>();
            string dataFolderPath = csUtilities.splicedTickDataFolderPath;

            DirectoryInfo baseDir = new DirectoryInfo(dataFolderPath);

            DirectoryInfo[] yearDirecotries = baseDir.GetDirectories();

            foreach (DirectoryInfo yearDirectory in yearDirecotries)
            {
                // Only directories with four-character names are walked as years. The month and
                // day levels below them are taken without any name check.
                if (yearDirectory.Name.Length == 4)
                {
                    DirectoryInfo[] monthDirectories = yearDirectory.GetDirectories();
                    foreach (DirectoryInfo monthDirectory in monthDirectories)
                    {
                        DirectoryInfo[] dayDirectories = monthDirectory.GetDirectories();
                        foreach (DirectoryInfo dayDirectory in dayDirectories)
                        {
                            FileInfo[] ohlcFiles = dayDirectory.GetFiles();
                            foreach (FileInfo ohlcFile in ohlcFiles)
                            {
                                // EndsWith(string) here is case-sensitive, so a file named with
                                // ".BIN" is skipped.
                                if (ohlcFile.Name.EndsWith(".bin"))
                                {
                                    ohlcFilePathsList.Add(ohlcFile.FullName);
                                }
                            }
                        }
                    }
                }
            }
            return ohlcFilePathsList;
        }


        #endregion

        #region Tick related functions

        /// <summary>
        /// Walks splicedBinaryTickDataFolderPath year/month/day and collects every file whose name
        /// starts with "6", recording the date spelled by its folders. Each such file dated before
        /// the cutoff is also copied to a path whose first character is replaced by 'D'. The
        /// returned list holds the source paths of all matches, old ones included, not the copies.
        /// </summary>
        public List<string> TickFilePaths()
        {
            string initialPathIndicator = "6";
            List<string> tickFilePathsList = new List<string>();
            List<DateTime> tickFileDates = new List<DateTime>();
            string dataFolderPath = csUtilities.splicedBinaryTickDataFolderPath;

            DirectoryInfo baseDir = new DirectoryInfo(dataFolderPath);

            DirectoryInfo[] yearDirecotries = baseDir.GetDirectories();

            foreach (DirectoryInfo yearDirectory in yearDirecotries)
            {
                if (yearDirectory.Name.Length == 4)
                {
                    // Folder names are parsed as numbers. A four-character year name that is not
                    // numeric, or any non-numeric month or day folder, throws FormatException.
                    // Numbers that do not form a real date, such as month 13, throw
                    // ArgumentOutOfRangeException when the DateTime is built below.
                    int year = Convert.ToInt32(yearDirectory.Name);
                    DirectoryInfo[] monthDirectories = yearDirectory.GetDirectories();
                    foreach (DirectoryInfo monthDirectory in monthDirectories)
                    {
                        int month = Convert.ToInt32(monthDirectory.Name);
                        DirectoryInfo[] dayDirectories = monthDirectory.GetDirectories();
                        foreach (DirectoryInfo dayDirectory in dayDirectories)
                        {
                            int day = Convert.ToInt32(dayDirectory.Name);
                            FileInfo[] tickFiles = dayDirectory.GetFiles();
                            foreach (FileInfo tickFile in tickFiles)
                            {
                                if (tickFile.Name.StartsWith(initialPathIndicator))
                                {
                                    tickFilePathsList.Add(tickFile.FullName);
                                    // tickFileDates stays parallel to tickFilePathsList: entry n
                                    // of one belongs to entry n of the other, which the cutoff
                                    // loop relies on.
                                    tickFileDates.Add(new DateTime(year, month, day));
                                }
                            }
                        }
                    }
                }
            }
            // "1/1/2008" gives 1 January whether the current culture reads dates month-first or
            // day-first.
            DateTime cutOffDate = DateTime.Parse("1/1/2008");
            for (int examinedFileIndex = 0; examinedFileIndex < tickFilePathsList.Count; examinedFileIndex++)
            {
                if (tickFileDates[examinedFileIndex] < cutOffDate)
                {
                    // Only the first character of the full path changes. On a Windows path that is
                    // the drive letter, so a file at C:\Data\...\6a.bin is copied to
                    // D:\Data\...\6a.bin, with the same folders on the other drive.
                    string newFileName = ("D" + tickFilePathsList[examinedFileIndex].Substring(1, tickFilePathsList[examinedFileIndex].Length - 1));
                    try
                    {
                        // File.Copy without the overwrite flag throws if the target already exists
                        // or its folder is missing. The empty catch skips that file and moves on,
                        // so repeated runs do not fail on copies made earlier.
                        File.Copy(tickFilePathsList[examinedFileIndex], newFileName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return tickFilePathsList;
        }



        #region Creating single currency files from 1000 FX files

        /// <summary>
        /// Builds per-pair binary files for one day from the raw feed. It reads the raw files
        /// File0.bin, File1.bin and so on in numeric order, in batches of roughly 100 MB. Each
        /// batch is split into segments at ";2~" markers and every usable row is decoded into a 'T'
        /// header plus 'E' entries for its pair. Each batch's bytes are then written to
        /// &lt;pair&gt;.bin under orderBookFXBinaryFolderPath for the same date.
        /// </summary>
        public void CreateSingleCurrencyFilesFromOrderBookFXRawData(DateTime date)
        {
            string rawDataFolder = csUtilities.orderBookFXRawBinaryFolderPath;
            string dateDir = rawDataFolder + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dateDirectory = new DirectoryInfo(dateDir);

            // A missing raw date folder ends the call without writing anything.
            if (!dateDirectory.Exists) return;
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte zeroCharByte = ascii.GetBytes("0")[0];
            // Segment marker. The 8 bytes following ";2~" are the segment timestamp, and a ';'
            // sits eleven bytes after the marker's start, just before the row text.
            byte[] symbolicFormatOfOrderBookFXData = ascii.GetBytes(";2~");
            char[] SEMICOLON_DELIMITER_CHARARRAY = { ';' };
            char[] TILDE_DELIMITER_CHARARRAY = { '~' };
            int ORDER_BOOK_DATA_COLUMN_COUNT = 6;
            byte BID_BYTE = ascii.GetBytes("B")[0];
            byte ASK_BYTE = ascii.GetBytes("A")[0];
            byte TIMESTAMP_BYTE = ascii.GetBytes("T")[0];
            byte ENTRY_BYTE = ascii.GetBytes("E")[0];

            // Only the count of matching files is used. The names read are rebuilt from the index
            // below, so the folder must hold a gapless File0 … File(n-1) sequence.
            FileInfo[] rawDataFiles = dateDirectory.GetFiles("File*.bin");
            // Every pair that appears in a row must be in this list. The dictionary indexers below
            // throw KeyNotFoundException for any other pair.
            List<string> listOfForexPairs = GetListOfForexPairsInterestedIn();


            // The limit is checked only after a whole file has been appended. A batch can
            // therefore overshoot it by up to one file, and a single larger file forms a batch of
            // its own.
            int NUMBER_OF_BYTES_TO_READ_AT_A_TIME = 100000000;
            int fileNumber = 0;
            // Counts batches written so far. It selects the flag passed to WriteToBinaryFile: true
            // for the first batch of the call, false for every later one.
            int runCounter = 0;

            while (fileNumber < rawDataFiles.Length)
            {
                //this list must be always cleared at the beginning and end of reading cyce
                List<byte> bytesOfOrderBookFXData= new List<byte>();
                while (fileNumber < rawDataFiles.Length )
                {
                    bytesOfOrderBookFXData.AddRange(DataAccess.csIO.ReadBinaryFile(dateDir + "File" + fileNumber.ToString() + ".bin"));
                    fileNumber++;
                    if (bytesOfOrderBookFXData.Count >= NUMBER_OF_BYTES_TO_READ_AT_A_TIME)
                        break;
                }

                // Per-batch output, keyed by pair, filled from the per-segment staging dictionary
                // that follows.
                Dictionary<string, List<byte>> forexDataDictionary = new Dictionary<string, List<byte>>();
                foreach (string forexPair in listOfForexPairs)
                {
                    forexDataDictionary.Add(forexPair, new List<byte>());
                }
                // Per-segment staging. It lets the 'T' header for a segment go in front of that
                // pair's first entry only, and only when the pair appears in the segment at all.
                Dictionary<string, List<byte>> forexDataDictionaryTime = new Dictionary<string, List<byte>>();
                foreach (string forexPair in listOfForexPairs)
                {
                    forexDataDictionaryTime.Add(forexPair, new List<byte>());
                }
                // Scratch buffer reused for one 14-byte entry.
                List<byte> baByteList = new List<byte>();

                int bytesCount = bytesOfOrderBookFXData.Count;
                #region For each Raw data get it in mihm format

                // Each pass of this loop handles one segment. The bound bytesCount - 11 keeps the
                // i + 11 look-ahead inside the buffer. After a marker is found at p, the loop's
                // own i++ makes the next fromIndex p + 1. The offsets below are relative to that:
                // timestamp at fromIndex+2..+9 (marker+3..+10), and data from fromIndex+11
                // (marker+12). Example: marker at 100 gives timestamp bytes 103–110, ';' at 111
                // and data from 112 up to the next marker.
                for (int i = 0; i < bytesCount - 11; i++)
                {
                    int fromIndex = i;
                    int toIndex = i;
                    byte[] timestampBytes = new byte[sizeof(Int64)];
                    // Shares i with the outer loop, so the scan resumes where the previous segment
                    // ended.
                    for (; i < bytesCount - 11; i++)
                    {
                        // A ";2~" inside row text counts as a marker only if a ';' also sits
                        // eleven bytes on.
                        if (bytesOfOrderBookFXData[i] == symbolicFormatOfOrderBookFXData[0] && bytesOfOrderBookFXData[i + 1] == symbolicFormatOfOrderBookFXData[1]
                            && bytesOfOrderBookFXData[i + 2] == symbolicFormatOfOrderBookFXData[2] && bytesOfOrderBookFXData[i + 11] == symbolicFormatOfOrderBookFXData[0])
                        {
                            toIndex = i;
                            break;
                        }
                    }
                    // toIndex still equal to fromIndex means the scan found no marker after
                    // fromIndex, or found one at fromIndex itself. The segment is then taken to
                    // run to the buffer's last byte, and its data stops just before that byte. A
                    // segment never spans two batches: the last one in a batch ends at the batch's
                    // end.
                    if (toIndex == fromIndex)
                    {
                        toIndex = bytesOfOrderBookFXData.Count - 1;
                    }

                    for (int intIndex = 0; intIndex < sizeof(Int64); intIndex++)
                    {
                        timestampBytes[intIndex] = bytesOfOrderBookFXData[fromIndex + 2 + intIndex];
                    }

                    // BitConverter uses the machine's byte order. The same 8 raw bytes are copied
                    // unchanged into the 'T' header, so the reader decodes them the same way.
                    Int64 mihmTimestamp = BitConverter.ToInt64(timestampBytes, 0);
                    // new DateTime(ticks) throws ArgumentOutOfRangeException if the 8 bytes are
                    // negative or beyond DateTime.MaxValue ticks, which stops the whole call.
                    DateTime mihmDateFromTimeStamp = new DateTime(mihmTimestamp);

                    // Keeps the data length toIndex - fromIndex - 11 from going negative. The
                    // length can still be zero, which yields an empty string and no rows.
                    if (toIndex > fromIndex + 10)
                    {
                        byte[] dataBytes = new byte[toIndex - fromIndex - 11];
                        for (int intIndex = 0; intIndex < dataBytes.Length; intIndex++)
                            dataBytes[intIndex] = bytesOfOrderBookFXData[fromIndex + 11 + intIndex];

                        // ASCIIEncoding turns any byte above 127 into '?'.
                        string datum = ascii.GetString(dataBytes);
                        string[] dataInStringRows = datum.Split(SEMICOLON_DELIMITER_CHARARRAY);

                        foreach (string rowDatum in dataInStringRows)
                        {
                            // Only rows beginning with "1" and having exactly six '~' fields are
                            // used. All others are dropped silently.
                            if (rowDatum.StartsWith("1"))
                            {

                                string[] splitRowDatum = rowDatum.Split(TILDE_DELIMITER_CHARARRAY);

                                if (splitRowDatum.Length == ORDER_BOOK_DATA_COLUMN_COUNT)
                                {

                                    // Field 1 holds the pair with a separator in the fourth
                                    // position, so "EUR/USD" becomes "EURUSD". Field text shorter
                                    // than seven characters makes Substring throw.
                                    string currencyPair = splitRowDatum[1].Substring(0, 3) + splitRowDatum[1].Substring(4, 3);

                                    //can be exceuted just once for each currency
                                    if (forexDataDictionaryTime[currencyPair].Count == 0)
                                    {
                                        // Header layout: 'T' followed by the 8 timestamp bytes, 9
                                        // bytes in all.
                                        forexDataDictionaryTime[currencyPair].Add(TIMESTAMP_BYTE);
                                        forexDataDictionaryTime[currencyPair].AddRange(timestampBytes);
                                    }


                                    double rate = Convert.ToDouble(splitRowDatum[3]);
                                    int volume = Convert.ToInt32(splitRowDatum[4]);

                                    // Entry layout, 14 bytes: 'E', side byte, 8-byte double rate,
                                    // 4-byte Int32 volume. The OHLC reader walks exactly this
                                    // layout.
                                    baByteList.Clear();
                                    baByteList.Add(ENTRY_BYTE);

                                    // Any side text other than "B" is stored as an ask.
                                    if (splitRowDatum[2] == "B")
                                        baByteList.Add(BID_BYTE);
                                    else
                                        baByteList.Add(ASK_BYTE);

                                    baByteList.AddRange(BitConverter.GetBytes(rate));
                                    baByteList.AddRange(BitConverter.GetBytes(volume));

                                    forexDataDictionaryTime[currencyPair].AddRange(baByteList);

                                }
                            }
                        }

                        // Moves each staged pair's segment bytes into the batch buffer and clears
                        // the staging list. The next segment then starts again with a fresh 'T'
                        // header.
                        foreach (string currencyInDictionary in forexDataDictionaryTime.Keys)
                        {
                            if (forexDataDictionaryTime[currencyInDictionary].Count > 0)
                            {
                                forexDataDictionary[currencyInDictionary].AddRange(forexDataDictionaryTime[currencyInDictionary]);
                                forexDataDictionaryTime[currencyInDictionary].Clear();
                            }
                        }
                    }
                }
                #endregion

                #region For each symbol write to full path
                // Each pair with bytes in this batch gets one WriteToBinaryFile call. A pair first
                // seen in a later batch is written with the false flag.
                foreach (string currencyPair in forexDataDictionary.Keys)
                {
                    if(forexDataDictionary[currencyPair].Count > 0)
                    {
                        // The output date folder is created only when at least one pair has data.
                        string orderBookFxDateDirectory = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(orderBookFxDateDirectory))
                            Directory.CreateDirectory(orderBookFxDateDirectory);

                        string fullFilePath = orderBookFxDateDirectory + currencyPair + ".bin";

                        if (runCounter == 0)
                            csIO.WriteToBinaryFile(fullFilePath, forexDataDictionary[currencyPair], true);
                        else
                            csIO.WriteToBinaryFile(fullFilePath, forexDataDictionary[currencyPair], false);
                    }
                }
                #endregion

                    // Counted once per batch, after all pairs are written, so every pair in the
                    // first batch gets the true flag.
                    runCounter++;
            }
        }

        #endregion

        #region Writing snaphshots around constant time interval about book tops

        /// <summary>
        /// Walks the first 1000 records returned by GetDataFromTickFilesBinaryData and keeps a
        /// running best bid and best ask, where 0 means that side is empty. After each record it
        /// stores the current pair in bidYields and askYields, which stay parallel, one value per
        /// record. The list must hold at least 1000 records, or the indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void GetBookSnaphotsFromOrderBookFXBinaryData(string filePath, DateTime date)
        {            List<csYieldData> mihmDataFromTickFilesBinaryData = GetDataFromTickFilesBinaryData(filePath, date);
            double prevBidYield = 0, prevAskYield = 0;
            List<double> bidYields = new List<double>(),askYields = new List<double>();
            for (int i = 0; i < 1000; i++)
            {
                // Hit records update the bid side. Every other HitTake value updates the ask side.
                if (mihmDataFromTickFilesBinaryData[i].prop_hit_take == csYieldData.HitTake.Hit)
                {
                    if (mihmDataFromTickFilesBinaryData[i].prop_bid_quantity > 0)
                    {
                        // A positive-quantity bid only ever raises the best bid, so a lower bid
                        // leaves it unchanged. A bid that reaches or crosses the ask empties the
                        // ask side. Example: ask 1.30, then a Hit bid at 1.31 gives bid 1.31 and
                        // ask 0.
                        if (prevBidYield < mihmDataFromTickFilesBinaryData[i].prop_bid_yld)
                            prevBidYield = mihmDataFromTickFilesBinaryData[i].prop_bid_yld;
                        if (prevBidYield >= prevAskYield)
                            prevAskYield = 0;
                    }
                    else
                        if (prevBidYield == mihmDataFromTickFilesBinaryData[i].prop_bid_yld)
                            prevBidYield = 0;
                }
                else
                {
                    if (mihmDataFromTickFilesBinaryData[i].prop_ask_quantity > 0)
                    {
                        // An ask of 0 counts as empty, so the first positive ask always becomes
                        // the best. After that an ask can only move lower.
                        if (prevAskYield == 0 || prevAskYield > mihmDataFromTickFilesBinaryData[i].prop_ask_yield)
                            prevAskYield = mihmDataFromTickFilesBinaryData[i].prop_ask_yield;
                        if (prevBidYield >= prevAskYield)
                            prevBidYield = 0;
                    }
                    else
                        if (prevAskYield == mihmDataFromTickFilesBinaryData[i].prop_ask_yield)
                            prevAskYield = 0;
                }
                bidYields.Add(prevBidYield);
                askYields.Add(prevAskYield);
            }
            double[] bidYldsArray = bidYields.ToArray();
            double[] askYldsArray = askYields.ToArray();
        }
        #endregion

        #region Writing OHLC data obtained from TickFilesBinaryData into a separate data file

        /// <summary>
        /// Builds one-minute mid-price bars from a per-pair file in the 'T'/'E' layout, in two
        /// passes. Pass one replays entries until both sides hold more than one live level, and
        /// takes the best-bid slot then as a reference price. Pass two replays the whole file
        /// again, keeps only rates within a band around that reference, and records top of book
        /// after each timestamp block. The snapshots are then grouped into minute bars. The date
        /// argument does not change the result.
        /// </summary>
        public List<csOHLCData> GetOneMinuteOHLCDataFromOrderBookFXBinaryData(string filePath, DateTime date)
        {
            List<csOHLCData> ohlcDataList = new List<csOHLCData>();

            byte[] bytesOfBinaryDataFile = csIO.ReadBinaryFile(filePath);

            // Each side is a ladder with one slot per tick. newBidYields runs downward from the
            // best bid at index 0, and newAskYields runs upward from the best ask at index 0. The
            // volume lists are parallel to them, with 0 meaning an empty slot. Even spacing is
            // what lets a price be turned into an index as round(distance / numericTick).
            List<double> newBidYields = new List<double>();
            List<double> newAskYields = new List<double>();

            List<double> newBidVolumes = new List<double>();
            List<double> newAskVolumes = new List<double>();

            int sizeOfInt64 = sizeof(Int64);

            int sizeOfDouble = sizeof(double);
            int sizeOfInt = sizeof(Int32);

            string runCode = "";
            string filePathLowerCased = "";
            // runCode is the file name without folder or extension, so "...\EURUSD.bin" gives
            // "EURUSD". Only '\' is treated as a separator. A path not ending in ".bin" leaves
            // runCode empty, which selects the non-JPY settings.
            if (filePath.EndsWith(".bin"))
            {
                filePathLowerCased = filePath.Substring(0, filePath.Length - 4);
                int slashIndex = filePathLowerCased.LastIndexOf("\\");
                if (slashIndex >= 0)
                {
                    runCode = filePathLowerCased.Substring(slashIndex + 1);
                }
            }

            // Bars are rounded to 4 decimals, or to 2 for pairs whose runCode contains "JPY".
            int maxDigitsAfterPoint = 4;
            if (runCode.Contains("JPY"))
            {
                maxDigitsAfterPoint = 2;
            }

            int fileByteCount = 0;
            int byteCounterInReadingTimestamp = 0;
            byte[] timestampBytes = new byte[sizeOfInt64];

            byte[] dataBytes = new byte[sizeOfDouble];

            byte[] intBytes = new byte[sizeOfInt];

            double numericTick = 0.0;
            double numericTickTest = 0.00001;
            double numericTickForJpyPairs = 0.001;

            

            if (runCode.Contains("JPY"))
                numericTick = numericTickForJpyPairs;
            else
                numericTick = numericTickTest;

            // Half a tick is the tolerance used for every price comparison below, so
            // floating-point drift in the ladder prices does not put a quote on the wrong slot.
            double halfNumericTick = numericTick / 2.0;

            // The spread limit for taking a snapshot: 0.001 for non-JPY pairs, 0.1 for JPY pairs.
            double hundredNumericTick = 100 * numericTick;

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte bidByte = ascii.GetBytes("B")[0];
            byte askByte = ascii.GetBytes("A")[0];
            byte timestampByte = ascii.GetBytes("T")[0];
            byte entryByte = ascii.GetBytes("E")[0];
            byte lastReadByte = askByte;

            double atMiddleMarketYield = 0.0;

            #region Where middle market is obtained for a day

            // Pass one finds the reference price. It can stop early through the break at the end
            // of a block.
            while (fileByteCount < bytesOfBinaryDataFile.LongLength)
            {
                // Skips the block's 'T' byte without checking it, then reads the 8 timestamp
                // bytes. The file must consist of whole blocks, or an index runs past the array
                // and throws.
                fileByteCount++;
                byteCounterInReadingTimestamp = 0;
                while (byteCounterInReadingTimestamp < sizeOfInt64)
                {
                    timestampBytes[byteCounterInReadingTimestamp] = bytesOfBinaryDataFile[fileByteCount];
                    byteCounterInReadingTimestamp++;
                    fileByteCount++;
                }

                     
                #region checking every single entry of after each timestamp
                // Entries are consumed while the next byte is 'E'. Any other byte is taken as the
                // next block's header.
                while (fileByteCount < bytesOfBinaryDataFile.LongLength && bytesOfBinaryDataFile[fileByteCount] == entryByte)
                {
                    fileByteCount++;
                    lastReadByte = bytesOfBinaryDataFile[fileByteCount];
                    fileByteCount++;

                    //read numeric value of rate
                    byteCounterInReadingTimestamp = 0;
                    while (byteCounterInReadingTimestamp < sizeOfDouble)
                    {
                        dataBytes[byteCounterInReadingTimestamp] = bytesOfBinaryDataFile[fileByteCount];
                        byteCounterInReadingTimestamp++;
                        fileByteCount++;
                    }
                    double newRate = BitConverter.ToDouble(dataBytes, 0);
                    //read numeric value of volume
                    byteCounterInReadingTimestamp = 0;
                    while (byteCounterInReadingTimestamp < sizeOfInt)
                    {
                        intBytes[byteCounterInReadingTimestamp] = bytesOfBinaryDataFile[fileByteCount];
                        byteCounterInReadingTimestamp++;
                        fileByteCount++;
                    }
                    double newVolume = BitConverter.ToInt32(intBytes, 0);

                    #region trying to find market mid point

                    if (lastReadByte == bidByte)
                    {
                        int newBidCount = newBidYields.Count;

                        if (newVolume > 0)
                        {
                            if (newBidCount == 0)
                            {
                                newBidYields.Add(newRate);
                                newBidVolumes.Add(newVolume);
                            }
                            else
                            {
                                // A bid above the best fills every tick between the new rate and
                                // the old best. Only the new top slot gets the volume. Example:
                                // best 1.25000, tick 0.00001, new bid 1.25003 volume 7 gives front
                                // slots 1.25003, 1.25002, 1.25001 with volumes 7, 0, 0.
                                if (newRate > newBidYields[0] + halfNumericTick)
                                {
                                    double levelPrice = newRate;
                                    // At least one slot is inserted, because the new rate exceeds
                                    // the best by more than half a tick.
                                    double[] insertItems = new double[Convert.ToInt32(Math.Round((newRate - newBidYields[0]) / numericTick, 0))];
                                    for (int itemIndex = 0; itemIndex < insertItems.Length; itemIndex++)
                                    {
                                        insertItems[itemIndex] = levelPrice;
                                        levelPrice -= numericTick;
                                    }
                                    double[] insertItemVolumes = new double[insertItems.Length];
                                    insertItemVolumes[0] = newVolume;
                                    newBidYields.InsertRange(0, insertItems);
                                    newBidVolumes.InsertRange(0, insertItemVolumes);
                                }
                                else if (newRate < newBidYields[newBidCount - 1] - halfNumericTick)
                                {
                                    double levelPrice = newRate;
                                    double[] insertItems = new double[Convert.ToInt32(Math.Round((newBidYields[newBidCount - 1] - newRate) / numericTick, 0))];
                                    for (int itemIndex = insertItems.Length - 1; itemIndex >= 0; itemIndex--)
                                    {
                                        insertItems[itemIndex] = levelPrice;
                                        levelPrice += numericTick;
                                    }
                                    double[] insertItemVolumes = new double[insertItems.Length];
                                    insertItemVolumes[insertItems.Length - 1] = newVolume;
                                    newBidYields.AddRange(insertItems);
                                    newBidVolumes.AddRange(insertItemVolumes);
                                }
                                else
                                {
                                    // Inside the ladder the quote replaces the volume at its slot.
                                    // Rounding the tick distance absorbs the drift that builds up
                                    // from repeated += and -= of numericTick.
                                    int itemIndex = Convert.ToInt32(Math.Round((newBidYields[0] - newRate) / numericTick, 0));
                                    newBidVolumes[itemIndex] = newVolume;
                                }

                                // A positive bid removes every ask slot at or below it, judged on
                                // price alone in this pass. Example: asks 1.25005, 1.25006,
                                // 1.25007 and a bid at 1.25006 remove the first two.
                                int newAskCount = newAskYields.Count;
                                int removeIndex = 0;
                                for (int k = 0; k < newAskCount; k++)
                                {
                                    if (!(newRate > newAskYields[k] - halfNumericTick))
                                        break;
                                    removeIndex = k + 1;
                                }
                                if (removeIndex > 0)
                                {
                                    newAskYields.RemoveRange(0, removeIndex);
                                    newAskVolumes.RemoveRange(0, removeIndex);
                                }
                            }
                        }
                        else
                            if (newBidCount > 0 && newRate > newBidYields[newBidCount - 1] - halfNumericTick && newRate < newBidYields[0] + halfNumericTick)
                            {
                                int itemIndex = Convert.ToInt32(Math.Round((newBidYields[0] - newRate) / numericTick, 0));
                                newBidVolumes[itemIndex] = newVolume;
                            }
                    }
                    else
                    {
                        // The ask side mirrors the bid side, with prices rising from index 0.
                        int newAskCount = newAskYields.Count;

                        if (newVolume > 0)
                        {

                            if (newAskCount == 0)
                            {
                                newAskYields.Add(newRate);
                                newAskVolumes.Add(newVolume);
                            }
                            else
                            {

                                // An ask below the best is inserted at the front, filling upward
                                // to the old best. The new best slot carries the volume.
                                if (newRate < newAskYields[0] - halfNumericTick)
                                {
                                    double levelPrice = newRate;
                                    double[] insertItems = new double[Convert.ToInt32(Math.Round((newAskYields[0] - newRate) / numericTick, 0))];
                                    for (int itemIndex = 0; itemIndex < insertItems.Length; itemIndex++)
                                    {
                                        insertItems[itemIndex] = levelPrice;
                                        levelPrice += numericTick;
                                    }
                                    double[] insertItemVolumes = new double[insertItems.Length];
                                    insertItemVolumes[0] = newVolume;
                                    newAskYields.InsertRange(0, insertItems);
                                    newAskVolumes.InsertRange(0, insertItemVolumes);
                                }
                                else if (newRate > newAskYields[newAskCount - 1] + halfNumericTick)
                                {
                                    // An ask above the worst slot is appended, filling downward
                                    // from the new rate so the ladder keeps rising. The volume
                                    // goes on the last slot.
                                    double levelPrice = newRate;
                                    double[] insertItems = new double[Convert.ToInt32(Math.Round((newRate - newAskYields[newAskCount - 1]) / numericTick, 0))];
                                    for (int itemIndex = insertItems.Length - 1; itemIndex >= 0; itemIndex--)
                                    {
                                        insertItems[itemIndex] = levelPrice;
                                        levelPrice -= numericTick;
                                    }
                                    double[] insertItemVolumes = new double[insertItems.Length];
                                    insertItemVolumes[insertItems.Length - 1] = newVolume;
                                    newAskYields.AddRange(insertItems);
                                    newAskVolumes.AddRange(insertItemVolumes);
                                }
                                else
                                {
                                    // The slot index counts up from the best ask.
                                    int itemIndex = Convert.ToInt32(Math.Round((newRate - newAskYields[0]) / numericTick, 0));
                                    newAskVolumes[itemIndex] = newVolume;
                                }

                                // A positive ask removes every bid slot at or above it, judged on
                                // price only.
                                int newBidCount = newBidYields.Count;
                                int removeIndex = 0;
                                for (int k = 0; k < newBidCount; k++)
                                {
                                    if (!(newRate < newBidYields[k] + halfNumericTick))
                                        break;
                                    removeIndex = k + 1;
                                }
                                if (removeIndex > 0)
                                {
                                    newBidYields.RemoveRange(0, removeIndex);
                                    newBidVolumes.RemoveRange(0, removeIndex);
                                }
                            }
                        }
                        else
                            if (newAskCount > 0 && newRate < newAskYields[newAskCount - 1] + halfNumericTick && newRate > newAskYields[0] - halfNumericTick)
                            {
                                // The same in-range check and slot update as for a zero-volume
                                // bid, on the ask ladder.
                                int itemIndex = Convert.ToInt32(Math.Round((newRate - newAskYields[0]) / numericTick, 0));
                                newAskVolumes[itemIndex] = newVolume;
                            }
                    }
                    #endregion
                }
                #endregion

                // Checked once per timestamp block. Both ladders need more than one slot and more
                // than one slot with positive volume.
                if (newBidYields.Count > 1 && newAskYields.Count > 1)
                {
                    int newBidLargerThanZeroCount = 0;
                    for (int k = 0; k < newBidVolumes.Count; k++)
                        if (newBidVolumes[k] > 0)
                            newBidLargerThanZeroCount++;

                    int newAskLargerThanZeroCount = 0;
                    for (int k = 0; k < newAskVolumes.Count; k++)
                        if (newAskVolumes[k] > 0)
                            newAskLargerThanZeroCount++;

                    if (newBidLargerThanZeroCount > 1 && newAskLargerThanZeroCount > 1)
                    {
                        // The reference is the best-bid slot, not an average. If the condition is
                        // never met, the reference stays 0.
                        atMiddleMarketYield = newBidYields[0];
                        break;
                    }
                }
            }
            #endregion

            // Resets the read position and both ladders, so pass two replays the file from its
            // start.
            fileByteCount = 0;
            byteCounterInReadingTimestamp = 0;
            timestampBytes = new byte[sizeOfInt64];

            newBidYields.Clear();
            newAskYields.Clear();
            newBidVolumes.Clear();
            newAskVolumes.Clear();

            // The band reaches 5000 ticks either side of the mid point (10 * 500). For a non-JPY
            // pair that is 0.05; with a mid of 1.2500, rates between 1.2000 and 1.3000 count and
            // all others are ignored.
            double lowerMarketPoint = atMiddleMarketYield - (10 * numericTick) * 500;
            // The band also limits how many slots a ladder can hold: for a non-JPY pair it is 0.1
            // wide at 0.00001 a tick, about 10000 slots. For a JPY pair it is 5.0 either side, so
            // a mid of 110.00 admits rates between 105 and 115. When no reference was found, the
            // band centres on 0.
            double upperMarketPoint = atMiddleMarketYield + (10 * numericTick) * 500;

            // bidTops, askTops and timestamps stay parallel, one entry per accepted snapshot.
            List<double> bidTops = new List<double>();
            List<double> askTops = new List<double>();

            List<DateTime> timestamps = new List<DateTime>();

            #region for each tick file, loop for reading all entries

            // Pass two uses the same block parsing as pass one, with the band filter and tighter
            // book maintenance.
            while (fileByteCount < bytesOfBinaryDataFile.LongLength)
            {
                fileByteCount++;
                byteCounterInReadingTimestamp = 0;
                while (byteCounterInReadingTimestamp < sizeOfInt64)
                {
                    timestampBytes[byteCounterInReadingTimestamp] = bytesOfBinaryDataFile[fileByteCount];
                    byteCounterInReadingTimestamp++;
                    fileByteCount++;
                }
                //read timestamp value
                Int64 mihmTimestamp = BitConverter.ToInt64(timestampBytes, 0);
                // The block's tick count becomes its time, and every snapshot taken after this
                // block carries that time.
                DateTime mihmDate = new DateTime(mihmTimestamp);


                #region reads ask or bid 2 sided yields
                //checking every single entry of after each timestamp
                while (fileByteCount < bytesOfBinaryDataFile.LongLength && bytesOfBinaryDataFile[fileByteCount] == entryByte)
                {
                    fileByteCount++;
                    lastReadByte = bytesOfBinaryDataFile[fileByteCount];
                    fileByteCount++;
                    

                    //read numeric value of rate
                    byteCounterInReadingTimestamp = 0;
                    while (byteCounterInReadingTimestamp < sizeOfDouble)
                    {
                        dataBytes[byteCounterInReadingTimestamp] = bytesOfBinaryDataFile[fileByteCount];
                        byteCounterInReadingTimestamp++;
                        fileByteCount++;
                    }
                    double newRate = BitConverter.ToDouble(dataBytes, 0);

                    //read numeric value of volume
                    byteCounterInReadingTimestamp = 0;
                    while (byteCounterInReadingTimestamp < sizeOfInt)
                    {
                        intBytes[byteCounterInReadingTimestamp] = bytesOfBinaryDataFile[fileByteCount];
                        byteCounterInReadingTimestamp++;
                        fileByteCount++;
                    }
                    double newVolume = BitConverter.ToInt32(intBytes, 0);
                    // Quotes outside the band are dropped, deletions included, so levels outside
                    // it never enter the ladders.
                    if (newRate > lowerMarketPoint && newRate < upperMarketPoint)
                    {
                        if (lastReadByte == bidByte)
                        {
                            int newBidCount = newBidYields.Count;
                            if (newVolume > 0)
                            {

                                if (newBidCount == 0)
                                {
                                    newBidYields.Add(newRate);
                                    newBidVolumes.Add(newVolume);
                                }
                                else
                                {
                                    if (newRate > newBidYields[0] + halfNumericTick)
                                    {
                                        double levelPrice = newRate;
                                        double[] insertItems = new double[Convert.ToInt32(Math.Round((newRate - newBidYields[0]) / numericTick, 0))];
                                        for (int itemIndex = 0; itemIndex < insertItems.Length; itemIndex++)
                                        {
                                            insertItems[itemIndex] = levelPrice;
                                            levelPrice -= numericTick;
                                        }
                                        double[] insertItemVolumes = new double[insertItems.Length];
                                        insertItemVolumes[0] = newVolume;
                                        newBidYields.InsertRange(0, insertItems);
                                        newBidVolumes.InsertRange(0, insertItemVolumes);
                                    }
                                    else if (newRate < newBidYields[newBidCount - 1] - halfNumericTick)
                                    {
                                        double levelPrice = newRate;
                                        double[] insertItems = new double[Convert.ToInt32(Math.Round((newBidYields[newBidCount - 1] - newRate) / numericTick, 0))];
                                        for (int itemIndex = insertItems.Length - 1; itemIndex >= 0; itemIndex--)
                                        {
                                            insertItems[itemIndex] = levelPrice;
                                            levelPrice += numericTick;
                                        }
                                        double[] insertItemVolumes = new double[insertItems.Length];
                                        insertItemVolumes[insertItems.Length - 1] = newVolume;
                                        newBidYields.AddRange(insertItems);
                                        newBidVolumes.AddRange(insertItemVolumes);
                                    }
                                    else
                                    {
                                        int itemIndex = Convert.ToInt32(Math.Round((newBidYields[0] - newRate) / numericTick, 0));
                                        newBidVolumes[itemIndex] = newVolume;
                                    }

                                    int newAskCount = newAskYields.Count;
                                    int removeIndex = 0;
                                    // A crossing quote removes the crossed levels of the other side and the
                                    // empty slots under them, so index 0 stays a live price.
                                    for (int k = 0; k < newAskCount; k++)
                                    {
                                        // Example: asks 1.25005 with volume 0 and 1.25006 with
                                        // volume 3, and a bid at 1.25003. Slot 0 is not crossed
                                        // but is empty, so it is removed. Slot 1 is live and not
                                        // crossed, so the loop stops, removing one slot.
                                        if (!(newRate > newAskYields[k] - halfNumericTick) && newAskVolumes[k] > 0)
                                            break;
                                        removeIndex = k + 1;
                                    }
                                    if (removeIndex > 0)
                                    {
                                        newAskYields.RemoveRange(0, removeIndex);
                                        newAskVolumes.RemoveRange(0, removeIndex);
                                    }
                                }
                            }
                            else
                                if (newBidCount > 0 && newRate > newBidYields[newBidCount - 1] - halfNumericTick && newRate < newBidYields[0] + halfNumericTick)
                                {
                                    int itemIndex = Convert.ToInt32(Math.Round((newBidYields[0] - newRate) / numericTick, 0));
                                    newBidVolumes[itemIndex] = newVolume;

                                    #region according to the newVolume which become 0, format is changed according to new bid or ask values

                                    // When the best bid slot is emptied, all empty slots down to
                                    // the next live one are removed, or the whole side when none
                                    // is live. Example: volumes 0, 0, 5 remove two slots and make
                                    // the third the best.
                                    if (itemIndex == 0)
                                    {
                                        int removedItemNumber = newBidCount;
                                        for (int k = 1; k < newBidCount; k++)
                                            if (newBidVolumes[k] > 0)
                                            {
                                                removedItemNumber = k;
                                                break;
                                            }

                                        newBidYields.RemoveRange(0, removedItemNumber);
                                        newBidVolumes.RemoveRange(0, removedItemNumber);
                                    }

                                    #endregion
                                }
                        }
                        else
                        {
                            int newAskCount = newAskYields.Count;

                            if (newVolume > 0)
                            {

                                if (newAskCount == 0)
                                {
                                    newAskYields.Add(newRate);
                                    newAskVolumes.Add(newVolume);
                                }
                                else
                                {

                                    // The ask ladder is kept the same way as the bid ladder above,
                                    // mirrored upward in price.
                                    if (newRate < newAskYields[0] - halfNumericTick)
                                    {
                                        double levelPrice = newRate;
                                        double[] insertItems = new double[Convert.ToInt32(Math.Round((newAskYields[0] - newRate) / numericTick, 0))];
                                        for (int itemIndex = 0; itemIndex < insertItems.Length; itemIndex++)
                                        {
                                            insertItems[itemIndex] = levelPrice;
                                            levelPrice += numericTick;
                                        }
                                        double[] insertItemVolumes = new double[insertItems.Length];
                                        insertItemVolumes[0] = newVolume;
                                        newAskYields.InsertRange(0, insertItems);
                                        newAskVolumes.InsertRange(0, insertItemVolumes);
                                    }
                                    else if (newRate > newAskYields[newAskCount - 1] + halfNumericTick)
                                    {
                                        double levelPrice = newRate;
                                        double[] insertItems = new double[Convert.ToInt32(Math.Round((newRate - newAskYields[newAskCount - 1]) / numericTick, 0))];
                                        for (int itemIndex = insertItems.Length - 1; itemIndex >= 0; itemIndex--)
                                        {
                                            insertItems[itemIndex] = levelPrice;
                                            levelPrice -= numericTick;
                                        }
                                        double[] insertItemVolumes = new double[insertItems.Length];
                                        insertItemVolumes[insertItems.Length - 1] = newVolume;
                                        newAskYields.AddRange(insertItems);
                                        newAskVolumes.AddRange(insertItemVolumes);
                                    }
                                    else
                                    {
                                        int itemIndex = Convert.ToInt32(Math.Round((newRate - newAskYields[0]) / numericTick, 0));
                                        newAskVolumes[itemIndex] = newVolume;
                                    }

                                    int newBidCount = newBidYields.Count;
                                    int removeIndex = 0;
                                    for (int k = 0; k < newBidCount; k++)
                                    {
                                        // Mirror of the ask-side clearing: bid slots at or above
                                        // the new ask go, together with empty slots under them, up
                                        // to the first live uncrossed bid.
                                        if (!(newRate < newBidYields[k] + halfNumericTick) && newBidVolumes[k] > 0)
                                            break;
                                        removeIndex = k + 1;
                                    }
                                    if (removeIndex > 0)
                                    {
                                        newBidYields.RemoveRange(0, removeIndex);
                                        newBidVolumes.RemoveRange(0, removeIndex);
                                    }
                                }
                            }
                            else
                                if (newAskCount > 0 && newRate < newAskYields[newAskCount - 1] + halfNumericTick && newRate > newAskYields[0] - halfNumericTick)
                                {
                                    int itemIndex = Convert.ToInt32(Math.Round((newRate - newAskYields[0]) / numericTick, 0));
                                    newAskVolumes[itemIndex] = newVolume;

                                    #region according to the newVolume which become 0, format is changed according to new bid or ask values

                                    // Emptying the best ask removes the leading empty slots up to
                                    // the next live ask, or every slot when none remains.
                                    if (itemIndex == 0)
                                    {
                                        int removedItemNumber = newAskCount;

                                        for (int k = 1; k < newAskCount; k++)
                                            if (newAskVolumes[k] > 0)
                                            {
                                                removedItemNumber = k;
                                                break;
                                            }

                                        newAskYields.RemoveRange(0, removedItemNumber);
                                        newAskVolumes.RemoveRange(0, removedItemNumber);
                                    }

                                    #endregion

                                }

                        }
                    }
                    
                }
                #endregion

                //write timestamps and first yields to ohlc data lists
                if (newBidYields.Count > 0 && newAskYields.Count > 0)
                    if ((newAskYields[0] - newBidYields[0]) < hundredNumericTick)// if ask - bid < 100 numeric ticks
                    {
                        bidTops.Add(newBidYields[0]);
                        askTops.Add(newAskYields[0]);
                        timestamps.Add(mihmDate);
                    }
                
            }
            #endregion

            //binary reading is finished. Now, calculate OHLC data from reading
            for (int i = 0; i < bidTops.Count; i++)
            {
                // Each bar starts from the mid of one snapshot. The snapshots must be in time
                // order: one that falls back into an earlier minute starts a new bar of its own.
                double yield = (bidTops[i] + askTops[i]) / 2.0;
                // Math.Round here rounds halves to even. Example: bid 1.25000 and ask 1.25006 give
                // 1.25003, stored as 1.2500.
                yield = Math.Round(yield, maxDigitsAfterPoint);

                csOHLCData newData = new csOHLCData();
                newData.RunCode = runCode;
                newData.Open = yield;
                newData.Close = yield;
                newData.High = yield;
                newData.Low = yield;

                // The bar covers the half-open minute containing the snapshot, from its start up
                // to the next minute.
                DateTime dateMinutePeriod = new DateTime(timestamps[i].Year, timestamps[i].Month, timestamps[i].Day, timestamps[i].Hour, timestamps[i].Minute, 0);
                DateTime dateMinutePeriodNextMinute = dateMinutePeriod.AddMinutes(1.0);
                newData.StartTime = dateMinutePeriod;
                newData.EndTime = dateMinutePeriodNextMinute;


                // Starts again at the same i, so the opening snapshot is compared with itself and
                // changes nothing. i ends on the first snapshot outside the minute, or on Count.
                // Minutes with no snapshot get no bar. Example: 1.2500 at 10:00:05 and 1.2501 at
                // 10:00:40 give open 1.2500, high 1.2501, low 1.2500, close 1.2501.
                while (i < (bidTops.Count) && (timestamps[i] < dateMinutePeriodNextMinute && timestamps[i] >= dateMinutePeriod))                    
                {
                    double newYield = Math.Round((bidTops[i] + askTops[i]) / 2.0, maxDigitsAfterPoint);
                    if (newYield > newData.High)
                        newData.High = newYield;
                    else
                        if (newYield < newData.Low)
                            newData.Low = newYield;
                    newData.Close = newYield;
                    i++;
                }

                // Steps back one so the for loop's i++ lands on the first snapshot of the next
                // minute. When i reached Count, no step is taken and the loop ends.
                if (i < (bidTops.Count))
                    i--;

                ohlcDataList.Add(newData);
            }

            return ohlcDataList;
        }

        /// <summary>
        /// Builds the path the way CreateSingleCurrencyFilesFromOrderBookFXRawData names its
        /// output: the date folder under orderBookFXBinaryFolderPath plus runCode and ".bin".
        /// </summary>
        public List<csOHLCData> GetOneMinuteOHLCDataFromOrderBookFXBinaryData(DateTime date, string runCode)
        {
            string filePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + runCode + ".bin";
            return GetOneMinuteOHLCDataFromOrderBookFXBinaryData(filePath, date);
        }

        #endregion

        #region rewriting single currency files with int for datum in air
        /// <summary>
        /// Rewrites every .bin file in a date folder under orderBookFXBinaryFolderPath. Each entry
        /// is read as 'E', a side byte, an 8-byte rate and an 8-byte double volume, and written
        /// back with a 4-byte Int32 volume. Each entry shrinks from 18 to 14 bytes, the layout the
        /// OHLC reader expects. Every file in the folder must still be in the 18-byte form: a file
        /// already in 14-byte form would be misread.
        /// </summary>
        public void RewriteSingleCurrencyFiles(DateTime date)
        {
            string rawDataFolder = csUtilities.orderBookFXBinaryFolderPath;
            string dateDir = rawDataFolder + csUtilities.GetDateDirectoryExtension(date);

            DirectoryInfo dateDirectory = new DirectoryInfo(dateDir);
            if (!dateDirectory.Exists) return;

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte BID_BYTE = ascii.GetBytes("B")[0];
            byte ASK_BYTE = ascii.GetBytes("A")[0];
            byte TIMESTAMP_BYTE = ascii.GetBytes("T")[0];
            byte ENTRY_BYTE = ascii.GetBytes("E")[0];

            FileInfo[] rawDataFiles = dateDirectory.GetFiles("*.bin");

            int sizeOfInt64 = sizeof(Int64);

            int sizeOfDouble = sizeof(double);
            int sizeOfInt = sizeof(Int32);

            int fileByteCount = 0;
            int byteCounterInReadingTimestamp = 0;
            byte[] timestampBytes = new byte[sizeOfInt64];

            for (int i = 0; i < rawDataFiles.Length; i++)
            {
                string fileToReadAndWrite = rawDataFiles[i].FullName;
                byte[] allData = csIO.ReadBinaryFile(fileToReadAndWrite);

                // The capacity is set to the input length, which the output never exceeds.
                List<byte> newBinContent = new List<byte>(allData.Length);

                fileByteCount = 0;
                byteCounterInReadingTimestamp = 0;

                while (fileByteCount < allData.LongLength)
                {
                    // The block's header byte and 8 timestamp bytes are copied unchanged, and the
                    // header byte is not checked.
                    newBinContent.Add(allData[fileByteCount]);

                    fileByteCount++;
                    byteCounterInReadingTimestamp = 0;
                    while (byteCounterInReadingTimestamp < sizeOfInt64)
                    {
                        timestampBytes[byteCounterInReadingTimestamp] = allData[fileByteCount];
                        byteCounterInReadingTimestamp++;
                        fileByteCount++;
                    }
                    newBinContent.AddRange(timestampBytes);

                    //checking every single entry of after each timestamp
                    while (fileByteCount < allData.LongLength && allData[fileByteCount] == ENTRY_BYTE)
                    {

                        //entry byte
                        newBinContent.Add(allData[fileByteCount]);

                        fileByteCount++;

                        //bid or ask
                        newBinContent.Add(allData[fileByteCount]);
                        byte bidOrAskByte = allData[fileByteCount];
                        fileByteCount++;

                        byteCounterInReadingTimestamp = 0;
                        // The rate's 8 bytes pass through the shared 8-byte buffer untouched.
                        while (byteCounterInReadingTimestamp < sizeOfDouble)
                        {
                            timestampBytes[byteCounterInReadingTimestamp] = allData[fileByteCount];
                            byteCounterInReadingTimestamp++;
                            fileByteCount++;
                        }
                        newBinContent.AddRange(timestampBytes);

                        byteCounterInReadingTimestamp = 0;
                        // The second 8-byte field is decoded as a double volume.
                        while (byteCounterInReadingTimestamp < sizeOfDouble)
                        {
                            timestampBytes[byteCounterInReadingTimestamp] = allData[fileByteCount];
                            byteCounterInReadingTimestamp++;
                            fileByteCount++;
                        }
                        Double numericTicksDouble = BitConverter.ToDouble(timestampBytes,0);
                        // Convert.ToInt32 rounds to the nearest whole number with halves to even,
                        // so 2.5 becomes 2 and 3.5 becomes 4. A value outside the Int32 range
                        // throws OverflowException.
                        Int32 numericTicksInt = Convert.ToInt32(numericTicksDouble);
                        newBinContent.AddRange(BitConverter.GetBytes(numericTicksInt));


                    }
                }

                // The file is written back over its own path only after the whole input has been
                // parsed, so a parse exception leaves that file unchanged.
                csIO.WriteToBinaryFile(fileToReadAndWrite, newBinContent, true);

            }
        }

        #endregion
        #endregion
    }
}
