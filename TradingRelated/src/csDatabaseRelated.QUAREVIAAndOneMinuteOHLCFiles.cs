/*
 * Turns one day's raw market-data captures into per-instrument binary files, and turns tick data
 * into one-minute OHLC text files. Each capture method builds a dated folder from a configured
 * root, returns quietly when that folder is missing, and parses the bytes in memory. It groups
 * output bytes in dictionaries keyed by the feed's instrument string, maps that string to an
 * exchange ticker through csExchangeRules for the file name, and writes through csIO. The three
 * methods that read numbered raw files load them in batches of roughly 100 MB and tell the writer
 * whether a batch is the first. The methods share no state; the OHLC history method just calls the
 * single-day OHLC method once per date.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using DataAccess;

namespace TradingRelated
{
    public partial class csDatabaseRelated:csStatisticsMath
    {
        /// <summary>
        /// Splits a day's level 2 capture into a binary file of exchange-stamped quotes per
        /// instrument and a text log of capture-versus-exchange lag. Raw bytes are cut into blocks
        /// at frame markers, and each block's text lines are parsed as comma-separated quotes. A
        /// quote is kept only if both sides are shown and its exchange time falls within the day.
        /// Each instrument's stamp is held so that it never moves backward within a batch.
        /// </summary>
        public void CreateLevel2SingleInstrumentFilesFromIQFeedRawData_5_0_ExchangeTimeStamped(DateTime date)
        {
            string topPath = csUtilities.iqFeedRawBinaryLevel2FolderPath;

            // The dated folder is the root path plus the date extension; if it does not exist the
            // method ends without writing anything.
            string directory = topPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dir = new DirectoryInfo(directory);
            if (!dir.Exists)
            {
                return;
            }

            ASCIIEncoding enc = new ASCIIEncoding();
            // A block starts where these three bytes appear and the frame delimiter byte sits
            // eleven bytes after the first of them.
            byte[] level2Indicator = enc.GetBytes("\n2~");
            byte frameDelimiterByte = enc.GetBytes(";")[0];

            char[] quoteSplitChars = {'\r', '\n'};
            char[] commaSplitChars = { ',' };
            // Minimum number of comma fields a quote line needs; the parser reads indices up to
            // 12, so 14 leaves room.
            int streamLength = 14;      //length of string containing single quote
            // 26 = 1 header byte + 1 quote-state byte + 8 bid price + 8 ask price + 4 bid size + 4
            // ask size, the size of a fully built quote.
            int msgLength = 26;         //total number of bytes in output message for a single tape
            byte lastSaleMsgHeader = enc.GetBytes("T")[0];
            byte quoteMsgHeader = enc.GetBytes("E")[0];

            // Kept quotes must have an adjusted exchange time in [midnight of date, next
            // midnight).
            DateTime openTime = date.Date;
            DateTime closeTime = openTime.AddHours(24);

            // Exchange times are shifted back by this many hours before the window test; for
            // example 10:15 on the feed becomes 09:15.
            double hoursBackForTimeStamp = 1;

            //Read in the data files
            FileInfo[] filesLevel2 = dir.GetFiles("File*.bin");

            // Pre-seeds every per-instrument dictionary from the watch list; instruments seen in
            // the data but missing from this list are added on first sight further down.
            Dictionary<string, string> symbolToTicker = csExchangeRules.GetIQFeedSymbolsToWatch(date);

            // Files are appended until the batch holds at least this many bytes, so one batch can
            // go past it by up to one file.
            int batchByteLimit = 100000000;

            int i, j;
            // The inner loop advances i over files while j counts batches. Files are opened by
            // constructed name File0.bin, File1.bin and so on up to the count of matches, so the
            // numbering must run without gaps from zero.
            for (i = 0, j = 0; i < filesLevel2.Length; j++)
            {
                List<byte> sharedFileData = new List<byte>();
                for(; i<filesLevel2.Length && sharedFileData.Count<batchByteLimit; i++)
                {
                    // For example, with 60 MB files and a 100 MB limit, File0 and File1 (120 MB)
                    // form batch 0 and File2 starts batch 1.
                    sharedFileData.AddRange(csIO.ReadBinaryFile(directory + "File" + i.ToString() + ".bin"));
                }

                //Structures for "Rough" Data		
                Dictionary<string, List<byte>> marketDataCache = new Dictionary<string, List<byte>>();
                foreach (string symbol in symbolToTicker.Keys)
                {
                    marketDataCache.Add(symbol, new List<byte>());
                }

                // All of these are rebuilt for each batch, so each instrument's stamp restarts at
                // midnight and its lag log restarts empty in every batch.
                Dictionary<string, List<byte>> newCache = new Dictionary<string, List<byte>>();
                Dictionary<string, DateTime> lastPossibleTimestampCache = new Dictionary<string, DateTime>();
                Dictionary<string, List<string>> timeDifferentialCache = new Dictionary<string, List<string> >();
                Dictionary<string, List<int>> numTickCache = new Dictionary<string, List<int>>();
                foreach (string symbol in symbolToTicker.Keys)
                {
                    newCache.Add(symbol, new List<byte>());
                    lastPossibleTimestampCache.Add(symbol, openTime);
                    timeDifferentialCache.Add(symbol, new List<string>());
                    numTickCache.Add(symbol, new List<int>());
                }

                // Reused scratch buffer for one quote, cleared before each line.
                List<byte> newData = new List<byte>();

                //Iterate through Level2 file data, and output to text
                int streamStart, streamEnd, k;
                // Stopping eleven bytes short of the end keeps the marker test's read at
                // streamStart + 11 inside the list.
                for (streamEnd = sharedFileData.Count-11, streamStart = 0; streamStart < streamEnd; streamStart++)
                {
                    //search for the start of a stream
                    int searchStart = streamStart;
                    int searchEnd = streamStart;
                    byte[] msgTime = new byte[8];

                    // Scans forward from the current position to the next place where the marker
                    // and the delimiter both match; that place ends the current block.
                    for (; streamStart < streamEnd; streamStart++)
                    {
                        if (
                            (sharedFileData[streamStart] == level2Indicator[0]) &&
                            (sharedFileData[streamStart + 1] == level2Indicator[1]) &&
                            (sharedFileData[streamStart + 2] == level2Indicator[2]) &&
                            (sharedFileData[streamStart + 11] == frameDelimiterByte)
                            )
                        {
                            searchEnd = streamStart;
                            break;
                        }
                    }
                    // When the match is at the current position itself, or none is found, the
                    // block is taken to run to the last byte of the batch.
                    if (searchEnd == searchStart)
                    {
                        searchEnd = sharedFileData.Count - 1;
                    }

                    //Collect Time of Quote
                    for (k = 0; k < msgTime.Length; k++)
                    {
                        // The eight bytes starting two past the block start are read as DateTime
                        // ticks, the capture time of the block.
                        msgTime[k] = sharedFileData[searchStart + 2 + k];
                    }
                    DateTime messageTime = new DateTime(BitConverter.ToInt64(msgTime, 0));

                    //Parse Level2 data if available
                    if (searchEnd > searchStart + 10)
                    {
                        // The payload is the bytes from eleven past the block start up to the
                        // block end; for a block from 100 to 160 that is 49 bytes, indices 111 to
                        // 159.
                        byte[] data = new byte[searchEnd - searchStart - 11];
                        for (k = 0; k < data.Length; k++)
                        {
                            data[k] = sharedFileData[searchStart + 11 + k];
                        }

                        string allLines = enc.GetString(data);

                        //Interpret Level2 Message								
                        string[] lines = allLines.Split(quoteSplitChars);

                        // Splitting on CR and LF separately leaves empty entries for CRLF pairs;
                        // the prefix test below drops them.
                        foreach (string oneLine in lines)
                        {
                            // Only lines beginning "Z," or "2," are treated as quotes; every other
                            // line in the block is ignored.
                            if (oneLine.StartsWith("Z,") || oneLine.StartsWith("2,"))
                            {
                                //Split the individual message up
                                string[] fields = oneLine.Split(commaSplitChars);

                                if (fields.Length >= streamLength)
                                {
                                    string instrument = fields[1];

                                    // The first line for an unlisted instrument creates its
                                    // entries in every dictionary, with its stamp starting at
                                    // midnight.
                                    if (!marketDataCache.ContainsKey(instrument))
                                    {
                                        symbolToTicker.Add(instrument, csExchangeRules.GetExchangeTickerFromIQFeedSymbol(instrument));
                                        marketDataCache.Add(instrument, new List<byte>());
                                        newCache.Add(instrument, new List<byte>());
                                        lastPossibleTimestampCache.Add(instrument, openTime);
                                        timeDifferentialCache.Add(instrument, new List<string>());
                                        numTickCache.Add(instrument, new List<int>());
                                    }
                                    // The header byte goes in first, so a line that fails parsing
                                    // or the show test leaves newData at 1 byte and is skipped by
                                    // the length test.
                                    newData.Clear();
                                    newData.Add(quoteMsgHeader);
                                    try
                                    {
                                        double bidPrice = Convert.ToDouble(fields[3]);
                                        double askPrice = Convert.ToDouble(fields[4]);
                                        int bidSize = Convert.ToInt32(fields[5]);
                                        int askSize = Convert.ToInt32(fields[6]);
                                        char bidShow = Convert.ToChar(fields[11]);
                                        char askShow = Convert.ToChar(fields[12]);
                                        int quoteState = 1;
                                        // Quote state comes from characters 2 and 3 of the third
                                        // field: "xx07" gives 7 from the single digit, and "xx12"
                                        // gives 12 from both digits.
                                        if (fields[2].Substring(2, 1) == "0")
                                        {
                                            quoteState = Convert.ToInt32(fields[2].Substring(3, 1));
                                        }
                                        else
                                        {
                                            quoteState = Convert.ToInt32(fields[2].Substring(2, 2));
                                        }

                                        // Bid and ask are recorded only when both show fields are
                                        // "T". Convert.ToChar throws on a field longer than one
                                        // character, and the catch then leaves a short buffer that
                                        // the length test rejects.
                                        if (bidShow == 'T' && askShow == 'T')
                                        {
                                            newData.Add(Convert.ToByte(quoteState));
                                            newData.AddRange(BitConverter.GetBytes(bidPrice));
                                            newData.AddRange(BitConverter.GetBytes(askPrice));
                                            newData.AddRange(BitConverter.GetBytes(bidSize));
                                            newData.AddRange(BitConverter.GetBytes(askSize));
                                        }
                                    }
                                    catch
                                    {
                                        //do nothing
                                    }
                                    // Only a full 26-byte quote goes on to timestamping.
                                    if (newData.Count == msgLength)
                                    {
                                        try
                                        {
                                            //Compute Lag to Exchange
                                            string dateString = date.ToShortDateString() + " ";
                                            // Exchange bid and ask times are time-of-day strings
                                            // joined to the date, with current-culture formatting
                                            // on both sides; a parse failure drops the line
                                            // through the catch.
                                            DateTime exchangeBidTime = DateTime.Parse(dateString + fields[7]);
                                            DateTime exchangeAskTime = DateTime.Parse(dateString + fields[10]);

                                            //Account for Midnight Skip
                                            if (messageTime.Hour >= 22)
                                            {
                                                // Handles a day rollover: a block captured at
                                                // 23:59:59 carrying an exchange time of 00:00:01
                                                // would parse as this morning, so that time is moved
                                                // to the next day.
                                                if (exchangeBidTime.Hour == 0)
                                                {
                                                    exchangeBidTime = exchangeBidTime.AddDays(1);
                                                }
                                                if (exchangeAskTime.Hour == 0)
                                                {
                                                    exchangeAskTime = exchangeAskTime.AddDays(1);
                                                }
                                            }

                                            // The later of the bid and ask exchange times is used
                                            // as the quote's exchange time.
                                            DateTime exchangeTime = exchangeBidTime;
                                            if (exchangeAskTime > exchangeTime)
                                            {
                                                exchangeTime = exchangeAskTime;
                                            }
                                            exchangeTime = exchangeTime.AddHours(-hoursBackForTimeStamp);

                                            if (exchangeTime >= openTime && exchangeTime < closeTime)
                                            {
                                                // The stamp only moves forward. With a stored
                                                // 09:30:05, a quote at 09:30:03 is written with
                                                // 09:30:05, while one at 09:30:07 advances the stamp
                                                // and adds a lag line.
                                                if (exchangeTime > lastPossibleTimestampCache[instrument])
                                                {
                                                    lastPossibleTimestampCache[instrument] = exchangeTime;
                                                    // Lag is stamp minus capture time in seconds; a
                                                    // capture at 09:30:06.250 with stamp 09:30:07 logs
                                                    // 0.75.
                                                    TimeSpan timeDiff = lastPossibleTimestampCache[instrument] - messageTime;
                                                    timeDifferentialCache[instrument].Add(messageTime.Hour + "," + messageTime.Minute + "," + messageTime.Second + "," + messageTime.Millisecond + "," + timeDiff.TotalSeconds);
                                                }

                                                // Each kept quote becomes 35 bytes: the 'T' byte, 8
                                                // bytes of stamp ticks, then the 26-byte quote
                                                // starting with its 'E' byte.
                                                marketDataCache[instrument].Add(lastSaleMsgHeader);
                                                marketDataCache[instrument].AddRange(BitConverter.GetBytes(lastPossibleTimestampCache[instrument].Ticks));
                                                marketDataCache[instrument].AddRange(newData);

                                            }
                                        }
                                        catch
                                        {
                                            //do nothing
                                        }
                                    }											
                                }
                            }

                        }

                        // Per-block data moves into newCache, which is written out after the batch
                        // and is also the "has data" test for writing the lag file.
                        foreach (string instrument in marketDataCache.Keys)
                        {
                            // Instruments with no quotes in this block are left untouched.
                            if (marketDataCache[instrument].Count > 0)
                            {
                                newCache[instrument].AddRange(marketDataCache[instrument]);
                                marketDataCache[instrument].Clear();
                            }
                        }

                    }
                }
                //Write time differential data
                foreach (string instrument in newCache.Keys)
                {
                    // The batch's stamped quotes go to the instrument's day file in the exchange
                    // timestamped storage; the first batch starts the file and later ones append.
                    if (newCache[instrument].Count > 0)
                    {
                        // The file name is the exchange ticker mapped from the feed symbol, so two
                        // symbols mapping to one ticker share a file.
                        csIO.WriteToBinaryFile(csUtilities.iqFeedLevel2BinaryStoragePathExchangeTimeStamped + csUtilities.GetDateDirectoryExtension(date) + symbolToTicker[instrument] + ".bin", newCache[instrument], j == 0);
                    }
                    // A lag file is written only for an instrument that had stamped quotes in this
                    // batch and at least one stamp advance.
                    if (newCache[instrument].Count > 0 && timeDifferentialCache[instrument].Count > 0)
                    {
                        string diffDirectory = csUtilities.iqFeedLevel2BinaryStoragePathExchangeTimeStamped + "TimeDifferentials\\" + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(diffDirectory))
                        {
                            Directory.CreateDirectory(diffDirectory);
                        }
                        string diffFile = diffDirectory + symbolToTicker[instrument] + ".txt";
                        // Batch 0 passes true and later batches pass false, matching the
                        // start-then-append order of the data file.
                        if (j == 0)
                        {
                            csIO.WriteToFile(diffFile, timeDifferentialCache[instrument],true);
                        }
                        else
                        {
                            csIO.WriteToFile(diffFile, timeDifferentialCache[instrument],false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Converts downloaded historical trade lines into one binary time-and-sales file per
        /// instrument for a date. Each raw .bin file in the dated folder is split on newlines, and
        /// each line with enough fields is parsed into price, size, bid, ask and an exchange code.
        /// Only trades whose shifted time falls on the date are kept, each tagged with a direction
        /// byte. Parse errors are not caught, so one malformed line ends the whole run.
        /// </summary>
        public void CreateTimeAndSalesFilesFromIQFeedHistoricalDownloadData(DateTime date, string exchangeTickerRoot,bool overwriteExistingData)
        {
            string topPath = csUtilities.iqFeedRawBinaryLevel1HistoryFolderPath;

            string directory = topPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dir = new DirectoryInfo(directory);

            if (!dir.Exists)
            {
                return;
            }


            ASCIIEncoding enc = new ASCIIEncoding();
            char[] symbolSplitChars = { ',' };
            // Held as an int so it compares directly with byte values from the input list.
            int newlineByte = enc.GetBytes("\n")[0];
            // Minimum number of comma fields per line, not a byte length.
            int msgLength = 11;
            byte quoteChar = enc.GetBytes("T")[0];
            byte lastSaleChar = enc.GetBytes("E")[0];
            byte highTickChar = enc.GetBytes("H")[0];
            // Declared outside the file loop, so a trade that sets no new direction inherits the
            // previous trade's, even across files; it starts as 'H'.
            byte updateDirection = highTickChar;

            string iqFeedRoot = "";
            if (exchangeTickerRoot.Length > 0)
            {
                iqFeedRoot = csExchangeRules.GetIQFeedSymbolRootFromExchangeTickerRoot(exchangeTickerRoot);
            }
            // An empty ticker root gives the pattern "*.bin", which matches every binary file in
            // the folder.
            string fileSuffix = iqFeedRoot + "*.bin";

            //Read in the data files
            FileInfo[] files = dir.GetFiles(fileSuffix);

            for (int i = 0; i < files.Length; i++)
            {
                string fileName = files[i].Name;
                // Dropping the last four characters strips ".bin", leaving the feed symbol to map
                // to a ticker.
                string ticker = csExchangeRules.GetExchangeTickerFromIQFeedSymbol(fileName.Substring(0, fileName.Length - 4));
                //Read all data into memory
                List<byte> inputData = new List<byte>();
                inputData.AddRange(csIO.ReadBinaryFile(files[i].FullName));

                //Structures for "Raw Stream" and parsed data		
                List<byte> msgString = new List<byte>();
                List<byte> outputCache = new List<byte>();

                int dataLength = inputData.Count;
                for (int j = 0; j < dataLength; j++)
                {
                    //search for the end of a message
                    int searchStart = j;
                    int searchEnd = j;
                    msgString.Clear();
                    // Collects bytes up to the next newline; the for loop's j++ then steps past
                    // the newline. A final line with no newline is still processed.
                    while (j < dataLength)
                    {
                        if (inputData[j] == newlineByte)
                        {
                            searchEnd = j;
                            break;
                        }
                        else
                        {
                            msgString.Add(inputData[j]);
                            j++;
                        }
                    }
                    if (searchEnd == searchStart)
                    {
                        searchEnd = inputData.Count - 1;
                    }

                    //Interpret Quote data if available
                    string data = enc.GetString(msgString.ToArray());
                    string[] fields = data.Split(symbolSplitChars);
                    // Lines with fewer than 11 fields, including empty ones, are skipped; Parse
                    // and Convert calls below throw on bad values.
                    if (fields.Length >= msgLength)
                    {
                        // The timestamp is shifted back one hour, and only trades whose shifted
                        // date equals the requested date are kept.
                        DateTime timeStamp = DateTime.Parse(fields[1]);
                        timeStamp = timeStamp.AddHours(-1);

                        if (timeStamp.Date == date.Date)
                        {
                            double lastPrice = Convert.ToDouble(fields[2]);
                            int qty = Convert.ToInt32(fields[3]);
                            double bidPrice = Convert.ToDouble(fields[5]);
                            double askPrice = Convert.ToDouble(fields[6]);
                            int exchangeIDCode = Convert.ToInt32(fields[7]);
                            // With bid 10.00 and ask 10.02, a last of 10.00 gives 'H', 10.02 gives
                            // 'T', and 10.01 keeps whatever direction came before.
                            if (lastPrice <= bidPrice)
                            {
                                updateDirection = highTickChar;
                            }
                            else if (lastPrice >= askPrice)
                            {
                                updateDirection = quoteChar;
                            }

                            List<byte> newData = new List<byte>();
                            // Each record is 27 bytes: 'T', 8 bytes of ticks, 'E', 8-byte price,
                            // 4-byte quantity, direction byte, 4-byte exchange code.
                            newData.Add(quoteChar);
                            newData.AddRange(BitConverter.GetBytes(timeStamp.Ticks));
                            newData.Add(lastSaleChar);
                            newData.AddRange(BitConverter.GetBytes(lastPrice));
                            newData.AddRange(BitConverter.GetBytes(qty));
                            newData.Add(updateDirection);
                            newData.AddRange(BitConverter.GetBytes(exchangeIDCode));
                            outputCache.AddRange(newData);
                        }

                    }
                }

                string recastDirectory = csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                if (!Directory.Exists(recastDirectory))
                {
                    Directory.CreateDirectory(recastDirectory);
                }

                string recastFile = recastDirectory + ticker + ".bin";
                // With overwrite set the writer gets true; otherwise it writes with false only
                // when the target file is absent, and an existing file is left as is.
                if (overwriteExistingData)
                {
                    csIO.WriteToBinaryFile(recastFile, outputCache,true);
                }
                else if(!File.Exists(recastFile))
                {
                    csIO.WriteToBinaryFile(recastFile, outputCache,false);
                }
            }
        }
        /// <summary>
        /// Builds the same 27-byte time-and-sales records as the method above, but keeps only lines
        /// whose field at index 8 equals "C". Other lines, including those that would pass the date
        /// test, are dropped before any parsing.
        /// </summary>
        public void CreateTimeAndSalesFilesFromIQFeedHistoricalDownloadData_5_0(DateTime date, string exchangeTickerRoot,bool overwriteExistingData)
        {
            string topPath = csUtilities.iqFeedRawBinaryLevel1HistoryFolderPath;

            string directory = topPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dir = new DirectoryInfo(directory);

            if (!dir.Exists)
            {
                return;
            }


            ASCIIEncoding enc = new ASCIIEncoding();
            char[] symbolSplitChars = { ',' };
            int newlineByte = enc.GetBytes("\n")[0];
            int msgLength = 11;
            string qualifierNeeded = "C";
            // Index of the qualifier field tested against qualifierNeeded.
            int qualifierField = 8;
            byte quoteChar = enc.GetBytes("T")[0];
            byte lastSaleChar = enc.GetBytes("E")[0];
            byte highTickChar = enc.GetBytes("H")[0];
            // Direction persists across lines and files as above, starting at 'H'.
            byte updateDirection = highTickChar;

            string iqFeedRoot = "";
            if (exchangeTickerRoot.Length > 0)
            {
                iqFeedRoot = csExchangeRules.GetIQFeedSymbolRootFromExchangeTickerRoot(exchangeTickerRoot);
            }
            string fileSuffix = iqFeedRoot + "*.bin";

            //Read in the data files
            FileInfo[] files = dir.GetFiles(fileSuffix);

            for (int i = 0; i < files.Length; i++)
            {
                string fileName = files[i].Name;
                // The file name minus ".bin" is the feed symbol mapped to the ticker used for the
                // output name.
                string ticker = csExchangeRules.GetExchangeTickerFromIQFeedSymbol(fileName.Substring(0, fileName.Length - 4));
                //Read all data into memory
                List<byte> inputData = new List<byte>();
                inputData.AddRange(csIO.ReadBinaryFile(files[i].FullName));

                //Structures for "Raw Stream" and parsed data		
                List<byte> msgString = new List<byte>();
                List<byte> outputCache = new List<byte>();

                int dataLength = inputData.Count;
                for (int j = 0; j < dataLength; j++)
                {
                    //search for the end of a message
                    int searchStart = j;
                    int searchEnd = j;
                    msgString.Clear();
                    // Gathers one line's bytes; the newline itself is skipped by the outer j++.
                    while (j < dataLength)
                    {
                        if (inputData[j] == newlineByte)
                        {
                            searchEnd = j;
                            break;
                        }
                        else
                        {
                            msgString.Add(inputData[j]);
                            j++;
                        }
                    }
                    if (searchEnd == searchStart)
                    {
                        searchEnd = inputData.Count - 1;
                    }

                    //Interpret Quote data if available
                    string data = enc.GetString(msgString.ToArray());
                    string[] fields = data.Split(symbolSplitChars);
                    // The field-count test runs first, so index 8 is always present when the
                    // qualifier is compared.
                    if (fields.Length >= msgLength && fields[qualifierField] == qualifierNeeded)
                    {
                        DateTime timeStamp = DateTime.Parse(fields[1]);
                        // The same one-hour shift and same-date test as the method above.
                        timeStamp = timeStamp.AddHours(-1);

                        if (timeStamp.Date == date.Date)
                        {
                            double lastPrice = Convert.ToDouble(fields[2]);
                            int qty = Convert.ToInt32(fields[3]);
                            double bidPrice = Convert.ToDouble(fields[5]);
                            double askPrice = Convert.ToDouble(fields[6]);
                            int exchangeIDCode = Convert.ToInt32(fields[7]);
                            // At or below bid gives 'H', at or above ask gives 'T', and a price
                            // strictly between them keeps the prior direction.
                            if (lastPrice <= bidPrice)
                            {
                                updateDirection = highTickChar;
                            }
                            else if (lastPrice >= askPrice)
                            {
                                updateDirection = quoteChar;
                            }

                            List<byte> newData = new List<byte>();
                            // Record layout matches the method above, so files from either method
                            // read the same way.
                            newData.Add(quoteChar);
                            newData.AddRange(BitConverter.GetBytes(timeStamp.Ticks));
                            newData.Add(lastSaleChar);
                            newData.AddRange(BitConverter.GetBytes(lastPrice));
                            newData.AddRange(BitConverter.GetBytes(qty));
                            newData.Add(updateDirection);
                            newData.AddRange(BitConverter.GetBytes(exchangeIDCode));
                            outputCache.AddRange(newData);
                        }

                    }
                }

                string recastDirectory = csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                if (!Directory.Exists(recastDirectory))
                {
                    Directory.CreateDirectory(recastDirectory);
                }

                string recastFile = recastDirectory + ticker + ".bin";
                // Overwrite passes true; without it only a missing file is written, with false.
                if (overwriteExistingData)
                {
                    csIO.WriteToBinaryFile(recastFile, outputCache,true);
                }
                else if(!File.Exists(recastFile))
                {
                    csIO.WriteToBinaryFile(recastFile, outputCache,false);
                }
            }
        }
        /// <summary>
        /// Splits the QUAREVIA level 1 capture into per-instrument tick files and time-and-sales files
        /// with a tick direction. Raw files are read in batches capped by size, as in the level 2
        /// reader.
        /// </summary>
        public void CreateLevel1SingleInstrumentFilesFromQUAREVIARawData(DateTime date)
        {
            string topPath = csUtilities.quareviaRawBinaryLevel1FolderPath;

            string directory = topPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dir = new DirectoryInfo(directory);
            if (!dir.Exists)
            {
                return;
            }

            ASCIIEncoding enc = new ASCIIEncoding();
            // Direction bytes: 'H' for trades at or below the bid and the starting value, 'T' for
            // trades at or above the ask.
            byte updateDirection = enc.GetBytes("T")[0];
            byte starterDirection = enc.GetBytes("H")[0];

            //Read in the data files
            FileInfo[] files = dir.GetFiles("File*.bin");

            int batchByteLimit = 100000000;

            int i, j;
            // The batching matches the level 2 reader; every dictionary, including previous bid,
            // ask and direction, restarts empty in each batch.
            for (i = 0, j = 0; i < files.Length; j++)
            {
                List<byte> sharedFileData = new List<byte>();
                for (; i < files.Length && sharedFileData.Count < batchByteLimit; i++)
                {
                    sharedFileData.AddRange(csIO.ReadBinaryFile(directory + "File" + i.ToString() + ".bin"));
                }

                //Structures for "Rough" Data		
                Dictionary<string,string> symbolToTicker = new Dictionary<string,string>();
                Dictionary<string, List<byte>> marketDataCache = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> outputCache = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> timeAndSalesOutputCache = new Dictionary<string, List<byte>>();
                Dictionary<string, byte> lastUpdate = new Dictionary<string, byte>();
                Dictionary<string, double> prevBidPrice = new Dictionary<string, double>();
                Dictionary<string, double> prevAskPrice = new Dictionary<string, double>();

                List<byte> streamString = new List<byte>();
                List<byte> outputStringWithIndicator = new List<byte>();

                //Iterate through raw data, and combine to required variables
                int streamStart, streamEnd;
                // Each raw record is 8 time bytes, 1 length byte, N instrument bytes, an 8-byte
                // double, a 4-byte item code and a 1-byte type, so 22 + N bytes. The loop's own
                // increment steps past the type byte; with N = 3 the next record starts 25 bytes
                // on.
                for (streamEnd = sharedFileData.Count, streamStart = 0; streamStart < streamEnd; streamStart++)
                {
                    //Read Time
                    int searchStart = streamStart;
                    int searchEnd = streamStart + 8;
                    byte[] timeArray = new byte[8];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        timeArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    //Read byte length of Instrument String
                    int instrumentStringLength = sharedFileData[streamStart];
                    // The length is one byte, so the instrument string is 0 to 255 bytes long.
                    streamStart++;

                    //Read instrument String
                    searchEnd = streamStart + instrumentStringLength;
                    searchStart = streamStart;
                    byte[] instrumentStringArray = new byte[instrumentStringLength];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        instrumentStringArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    searchEnd = streamStart + 8;
                    searchStart = streamStart;
                    byte[] dataArray = new byte[8];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        dataArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    searchEnd = streamStart + 4;
                    searchStart = streamStart;
                    byte[] itemCodeArray = new byte[4];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        itemCodeArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    // Read in place without advancing; the outer loop's increment moves past it.
                    byte messageType = sharedFileData[streamStart]; //is Item subscript

                    try
                    {
                        string instrument = enc.GetString(instrumentStringArray);
                        double data = BitConverter.ToDouble(dataArray, 0);
                        // The first record for an instrument seeds both the previous bid and the
                        // previous ask with that record's value.
                        if (!timeAndSalesOutputCache.ContainsKey(instrument))
                        {
                            symbolToTicker.Add(instrument, csExchangeRules.GetExchangeTickerFromQUAREVIASymbol(instrument));
                            marketDataCache.Add(instrument, new List<byte>());
                            timeAndSalesOutputCache.Add(instrument, new List<byte>());
                            outputCache.Add(instrument, new List<byte>());
                            lastUpdate.Add(instrument, starterDirection);
                            prevBidPrice.Add(instrument, data);
                            prevAskPrice.Add(instrument, data);
                        }
                        // Type 0 updates the stored ask and type 1 the stored bid; type 2 is
                        // handled as a trade below.
                        if (messageType == 0)
                        {
                            prevAskPrice[instrument] = data;
                        }
                        if (messageType == 1)
                        {
                            prevBidPrice[instrument] = data;
                        }
                        // Every record becomes a 21-byte tick: time, type, value, item code, with
                        // the type moved ahead of the value.
                        streamString.Clear();
                        streamString.AddRange(timeArray);
                        streamString.Add(messageType);
                        streamString.AddRange(dataArray);
                        streamString.AddRange(itemCodeArray);

                        if (messageType == 2)
                        {
                            outputStringWithIndicator.Clear();
                            outputStringWithIndicator.AddRange(timeArray);
                            outputStringWithIndicator.AddRange(dataArray);
                            outputStringWithIndicator.AddRange(itemCodeArray);

                            // A trade at or below the last bid gives 'H', one at or above the last
                            // ask gives 'T', and anything between keeps the instrument's previous
                            // direction.
                            if (data <= prevBidPrice[instrument])
                            {
                                lastUpdate[instrument] = starterDirection;
                            }
                            else if (data >= prevAskPrice[instrument])
                            {
                                lastUpdate[instrument] = updateDirection;
                            }
                            // Time-and-sales records are 21 bytes: time, price, item code,
                            // direction.
                            outputStringWithIndicator.Add(lastUpdate[instrument]);
                            timeAndSalesOutputCache[instrument].AddRange(outputStringWithIndicator);
                        }
                        if (streamString.Count > 0)
                        {
                            marketDataCache[instrument].AddRange(streamString);
                        }
                    }
                    catch
                    {

                    }

                }
                //Move cached data to output cache
                foreach (string instrument in marketDataCache.Keys)
                {
                    // Batch ticks move into outputCache, which is what the writer below reads.
                    if (marketDataCache[instrument].Count > 0)
                    {
                        outputCache[instrument].AddRange(marketDataCache[instrument]);
                        marketDataCache[instrument].Clear();
                    }
                }

                //Write output data to file system
                foreach (string instrument in outputCache.Keys)
                {
                    if (outputCache[instrument].Count > 0)
                    {
                        string recastDirectory = csUtilities.quareviaLevel1BinaryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(recastDirectory))
                        {
                            Directory.CreateDirectory(recastDirectory);
                        }

                        string recastFile = recastDirectory + symbolToTicker[instrument] + ".bin";

                        // Batch 0 passes true and later batches false, so each batch's output
                        // follows the earlier ones in the same file.
                        if (j == 0)
                        {
                            csIO.WriteToBinaryFile(recastFile, outputCache[instrument], true);
                        }
                        else
                        {
                            csIO.WriteToBinaryFile(recastFile, outputCache[instrument], false);
                        }
                    }
                    // A time-and-sales file is written only for instruments that had at least one
                    // type 2 record in the batch.
                    if (timeAndSalesOutputCache[instrument].Count > 0)
                    {
                        string timeAndSalesDirectory = csUtilities.quareviaTimeAndSalesBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(timeAndSalesDirectory))
                        {
                            Directory.CreateDirectory(timeAndSalesDirectory);
                        }

                        string timeAndSalesFile = timeAndSalesDirectory + symbolToTicker[instrument] + ".bin";

                        if (j == 0)
                        {
                            csIO.WriteToBinaryFile(timeAndSalesFile, timeAndSalesOutputCache[instrument], true);
                        }
                        else
                        {
                            csIO.WriteToBinaryFile(timeAndSalesFile, timeAndSalesOutputCache[instrument], false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the QUAREVIA level 2 capture into per-instrument binary files with the same batching
        /// and first-batch flag as the level 1 reader.
        /// </summary>
        public void CreateLevel2SingleInstrumentFilesFromQUAREVIARawData(DateTime date)
        {
            string topPath = csUtilities.quareviaRawBinaryLevel2FolderPath;

            string directory = topPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dir = new DirectoryInfo(directory);
            if (!dir.Exists)
            {
                return;
            }

            ASCIIEncoding enc = new ASCIIEncoding();

            // Size of one output record: 8 time + 8 value + 4 item code + 1 level + 1 mpid.
            int msgLength = 8 + 8 + 4 + 1 + 1;

            //Read in the data files
            FileInfo[] files = dir.GetFiles("File*.bin");

            int batchByteLimit = 100000000;

            int i, j;
            // Batching and the batch-0 flag follow the level 1 reader; dictionaries restart each
            // batch.
            for (i = 0, j = 0; i < files.Length; j++)
            {
                List<byte> sharedFileData = new List<byte>();
                for (; i < files.Length && sharedFileData.Count < batchByteLimit; i++)
                {
                    sharedFileData.AddRange(csIO.ReadBinaryFile(directory + "File" + i.ToString() + ".bin"));
                }

                //Structures for "Rough" Data		
                Dictionary<string, string> symbolToTicker = new Dictionary<string, string>();
                Dictionary<string, List<byte>> marketDataCache = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> outputCache = new Dictionary<string, List<byte>>();

                List<byte> streamString = new List<byte>();

                //Iterate through raw data, and combine to required variables
                int streamStart, streamEnd;
                // Each raw record is 8 time bytes, 1 length byte, N instrument bytes, 8 value
                // bytes, 4 item code bytes, then the level and mpid bytes, so 23 + N bytes.
                for (streamEnd = sharedFileData.Count, streamStart = 0; streamStart < streamEnd; streamStart++)
                {
                    //Read Time
                    int searchStart = streamStart;
                    int searchEnd = streamStart + 8;
                    byte[] timeArray = new byte[8];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        timeArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    //Read byte length of Instrument String
                    int instrumentStringLength = sharedFileData[streamStart];
                    streamStart++;

                    //Read instrument String
                    searchEnd = streamStart + instrumentStringLength;
                    searchStart = streamStart;
                    byte[] instrumentStringArray = new byte[instrumentStringLength];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        instrumentStringArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    //Read in the rest of the data
                    searchEnd = streamStart + 8;
                    searchStart = streamStart;
                    byte[] dataArray = new byte[8];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        dataArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    searchEnd = streamStart + 4;
                    searchStart = streamStart;
                    byte[] itemCodeArray = new byte[4];
                    for (; streamStart < searchEnd; streamStart++)
                    {
                        itemCodeArray[streamStart - searchStart] = sharedFileData[streamStart];
                    }

                    byte level = sharedFileData[streamStart];//is Level 1
                    byte mpid = sharedFileData[streamStart + 1]; //is MPID
                    // Advances to the mpid byte; the loop's increment then moves to the next
                    // record.
                    streamStart++;

                    try
                    {
                        string instrument = enc.GetString(instrumentStringArray);
                        // marketDataCache is used here only to mark instruments already seen;
                        // output bytes go straight to outputCache.
                        if (!marketDataCache.ContainsKey(instrument))
                        {
                            symbolToTicker.Add(instrument, csExchangeRules.GetExchangeTickerFromQUAREVIASymbol(instrument));
                            marketDataCache.Add(instrument, new List<byte>());
                            outputCache.Add(instrument, new List<byte>());
                        }
                        // Output order is time, level, mpid, value, item code, with the two single
                        // bytes moved ahead of the value.
                        streamString.Clear();
                        streamString.AddRange(timeArray);
                        streamString.Add(level);
                        streamString.Add(mpid);
                        streamString.AddRange(dataArray);
                        streamString.AddRange(itemCodeArray);

                        if (streamString.Count == msgLength)
                        {
                            outputCache[instrument].AddRange(streamString);
                        }
                    }
                    catch
                    {

                    }

                }

                //Write output data to file system
                foreach (string instrument in outputCache.Keys)
                {
                    if (outputCache[instrument].Count > 0)
                    {
                        string recastDirectory = csUtilities.quareviaLevel2BinaryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(recastDirectory))
                        {
                            Directory.CreateDirectory(recastDirectory);
                        }

                        string recastFile = recastDirectory + symbolToTicker[instrument] + ".bin";

                        // The first batch passes true, later batches false.
                        if (j == 0)
                        {
                            csIO.WriteToBinaryFile(recastFile, outputCache[instrument], true);
                        }
                        else
                        {
                            csIO.WriteToBinaryFile(recastFile, outputCache[instrument], false);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Writes one day's one-minute bars for a run code to a text file, one line per bar. Bars
        /// come from GetOneMinuteOHLCDataFromTickData reading spliced tick data. An empty result
        /// writes nothing.
        /// </summary>
        public void CreateOneMinuteOHLCDataFile(DateTime date, string runCode, bool overwrite)
        {
            string sourcePath = csUtilities.splicedTickDataFolderPath;
            string outputDirectory = csUtilities.oneMinuteOHLCHistoryFolderPath;

            // This call sits outside the try below, so its exceptions reach the caller.
            List<csOHLCData> allOHLCData = GetOneMinuteOHLCDataFromTickData(date, runCode, sourcePath);

            if (allOHLCData.Count > 0)
            {
                // Any failure while formatting or writing is swallowed and leaves no file.
                try
                {
                    List<string> allStringData = new List<string>();
                    foreach (csOHLCData oneOHLCData in allOHLCData)
                    {
                        // Each line is ticks, HH:mm:ss, open, high, low, close; a bar at 09:31
                        // with values 100.5, 101, 100.25, 100.75 gives
                        // "<ticks>,09:31:00,100.5,101,100.25,100.75", with numbers in
                        // current-culture format.
                        string oneString = oneOHLCData.StartTime.Ticks.ToString() + "," + oneOHLCData.StartTime.ToString("HH:mm:ss") + "," + oneOHLCData.Open.ToString() + "," + oneOHLCData.High.ToString() + "," + oneOHLCData.Low.ToString() + "," + oneOHLCData.Close.ToString();
                        allStringData.Add(oneString);
                    }

                    string saveDirectory = outputDirectory + csUtilities.GetDateDirectoryExtension(date);
                    if (!Directory.Exists(saveDirectory))
                    {
                        Directory.CreateDirectory(saveDirectory);
                    }

                    // The file is named by the full contract ticker for this run code on this
                    // date.
                    string fullTicker = csExchangeRules.AsaRunCodeToFullContractTicker(runCode, date);

                    string fileName = saveDirectory + fullTicker + ".txt";
                    // The overwrite flag is passed straight through to csIO.WriteToFile.
                    csIO.WriteToFile(fileName, allStringData, overwrite);
                }
                catch
                {
                    //allow for missing data
                }
            }
        }
        /// <summary>
        /// Runs the single-day OHLC writer over a fixed range of dates for one run code, with
        /// overwrite off. Failures on any date are ignored and the loop moves on to the next one.
        /// </summary>
        public void CreateOneMinuteOHLCDataFileHistory(string runCode)
        {
            // Invariant culture fixes the month/day order of these literals whatever the machine's
            // locale.
            DateTime startDate = DateTime.Parse("06/01/2010", System.Globalization.CultureInfo.InvariantCulture);
            DateTime endDate = DateTime.Parse("06/11/2010", System.Globalization.CultureInfo.InvariantCulture);

            // Both end dates are included.
            for (DateTime date = startDate.Date; date.Date <= endDate.Date; date = date.AddDays(1))
            {
                // Only Saturdays are skipped; Sundays are still processed.
                if (date.DayOfWeek != DayOfWeek.Saturday)
                {
                    try
                    {
                        // Passing false hands overwrite off to the single-day method for every
                        // date.
                        CreateOneMinuteOHLCDataFile(date, runCode, false);
                    }
                    catch
                    {
                        //do nothing
                    }
                }
            }
        }
    }
}
