/*
 * Turns one day's raw captured feed files into per-symbol binary files, with three methods sharing
 * one pipeline. Each method reads the numbered raw files in batches of roughly 100,000,000 bytes
 * and splits the bytes into records, each framed by a marker, an 8-byte tick count and ';'. It
 * then parses the comma-separated text lines in each record and encodes the accepted lines as
 * fixed-length binary entries grouped by symbol. Each batch's bytes go to one file per symbol,
 * with the first batch passing true and later batches false. The symbol map comes from
 * csExchangeRules, grows as new symbols appear and lasts across batches, while the per-symbol
 * buffers are rebuilt for every batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using DataAccess;
using System.Data.OleDb;
using System.Data.SqlClient;
using QLNet;

namespace TradingRelated
{
    public partial class csDatabaseRelated : csStatisticsMath
    {
        /// <summary>
        /// Reads the day's raw Level 1 capture in batches and, for each watched or newly seen
        /// symbol, builds time-stamped quote records. The quote records and the per-symbol
        /// time-differential logs are written out after each batch. Returns without doing
        /// anything when the date folder does not exist.
        /// </summary>
        public void CreateLevel1SingleInstrumentFilesFromIQFeedRawData_5_0_ExchangeTimeStamped(DateTime date)
        {
            string rawFolderPath = csUtilities.iqFeedRawBinaryLevel1FolderPath;
            string dateFolderPath = rawFolderPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dateFolder = new DirectoryInfo(dateFolderPath);

            // A missing date folder means there is nothing to convert, so the method returns
            // before any output path is built or touched.
            if (!dateFolder.Exists)
            {
                return;
            }

            // Splitting on both '\r' and '\n' leaves an empty string between the two characters of
            // each CRLF. Empty strings fail the "Q" prefix test below and are ignored.
            char[] newLine = { '\r', '\n' }; 
            char[] comma = { ',' };
            // Index 14 is the highest field read from a quote line, so requiring 15 fields keeps
            // every fields[] access below in range.
            int len = 15;
            // A complete quote entry is 1 ('E') + 1 (tick) + 8 (Open) + 4 (High) + 4 (Low) + 8
            // (Close) + 8 (Bid) + 4 (BidSize) + 4 (AskSize) + 1 (flag) + 4 (market center) = 47
            // bytes. Comparing against this length tells whether every conversion succeeded.
            int sublen = 47;

            ASCIIEncoding ASCII = new ASCIIEncoding();
            byte num0Ascii = ASCII.GetBytes("0")[0];
            // Every raw record begins with these three bytes. Eight bytes of DateTime ticks
            // follow, then the ';' delimiter, so the delimiter sits 11 bytes after the newline and
            // the text starts 12 bytes after it.
            byte[] startSeq = ASCII.GetBytes("\n2~");
            byte delim = ASCII.GetBytes(";")[0];

            // One-byte codes for the fields[9] flag written near the end of each quote entry.
            byte uAscii = ASCII.GetBytes("U")[0];
            byte dAscii = ASCII.GetBytes("D")[0];
            byte nAscii = ASCII.GetBytes("N")[0];

            // One-byte tick codes taken from fields[14]; 't' also selects which quotes are copied
            // into the trade buffer.
            byte bAscii = ASCII.GetBytes("b")[0];
            byte aAscii = ASCII.GetBytes("a")[0];
            byte tAscii = ASCII.GetBytes("t")[0];

            // 'T' opens a timestamp block (followed by 8 tick bytes) and is also one of the two
            // trade-side values; 'E' opens every entry.
            byte TAscii = ASCII.GetBytes("T")[0];
            byte EAscii = ASCII.GetBytes("E")[0];

            // 'H' is the starting trade side for each symbol and the side chosen when Open <=
            // Close.
            byte HAscii = ASCII.GetBytes("H")[0];

            // Quotes are kept only when their shifted exchange time falls in [midnight, next
            // midnight). tLagHr is subtracted from that time before the test.
            DateTime beginDate = date.Date;
            DateTime endDate = beginDate.AddHours(24);
            double tLagHr = 1;

            // Only the number of matching files is used; the files are then opened by constructed
            // names File0.bin, File1.bin and so on. For n matches, File0.bin to File{n-1}.bin must
            // exist.
            FileInfo[] inputFiles = dateFolder.GetFiles("File*.bin");
            // Maps each feed symbol to the exchange ticker that names its output file. It persists
            // across batches, so symbols first seen in one batch are pre-seeded into every later
            // batch's dictionaries.
            Dictionary<string, string> symbolsToWatch = csExchangeRules.GetIQFeedSymbolsToWatch(date);

            // The threshold is tested before each file is read, so a batch can overshoot it. With
            // 60,000,000-byte files, the first batch reads File0 and File1 (120,000,000 bytes) and
            // stops.
            int binaryLength = 100000000;

            int j = 0;
            int batchIndex = 0;
            // j is shared by this loop and the inner for, so each batch resumes at the first
            // unread file. The loop ends once every file has been read.
            while (j < inputFiles.Length)
            {
                List<byte> completeData = new List<byte>();
                for (; (j < inputFiles.Length) && (completeData.Count < binaryLength); j++)
                {
                    completeData.AddRange(csIO.ReadBinaryFile(dateFolderPath + "File" + j.ToString() + ".bin"));
                }

                // Per-batch buffers keyed by every symbol known so far; they are recreated on each
                // pass of the while loop.
                Dictionary<string, List<byte>> processedDataDictionary = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> binDataDictionary = new Dictionary<string, List<byte>>();
                foreach (string key in symbolsToWatch.Keys)
                {
                    processedDataDictionary.Add(key, new List<byte>());
                    binDataDictionary.Add(key, new List<byte>());
                }

                Dictionary<string, List<byte>> tStampQuoteDictionary = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> tStampTradeDictionary = new Dictionary<string, List<byte>>();
                // Holds the last trade side per symbol. It starts at 'H' in every batch and
                // carries from one trade to the next within the batch.
                Dictionary<string, byte> tradeSidesDictionary = new Dictionary<string, byte>();
                // The last stamp given to each symbol, starting at midnight in every batch. Stamps
                // are kept non-decreasing only within a batch.
                Dictionary<string, DateTime> previousTimesDictionary = new Dictionary<string, DateTime>();
                //if we felt the t tag is not robust, we can use this timeDifferentialsDictionary
                //to keep track of the differentials
                Dictionary<string, List<string>> timeDifferentialsDictionary = new Dictionary<string, List<string>>();
                Dictionary<string, List<int>> timeChecksDictionary = new Dictionary<string, List<int>>(); 
                foreach (string key in symbolsToWatch.Keys)
                {
                    tStampQuoteDictionary.Add(key, new List<byte>());
                    tStampTradeDictionary.Add(key, new List<byte>());
                    tradeSidesDictionary.Add(key, HAscii);
                    previousTimesDictionary.Add(key, beginDate);
                    timeDifferentialsDictionary.Add(key, new List<string>());
                    timeChecksDictionary.Add(key, new List<int>());
                }

                List<byte> writeOutData = new List<byte>();
                List<byte> tHeaderData = new List<byte>();

                // Stopping 11 bytes short keeps completeData[dataIndex + 11] in range during the
                // marker test.
                int completeDataLength = completeData.Count - 11;
                // When the inner scan breaks at the next marker at position m, this loop's
                // increment moves dataIndex to m + 1. The next record therefore starts one past
                // its newline. For a marker at 500, start is 501, the ticks are bytes 503–510, ';'
                // is 511 and the text begins at 512.
                for (int dataIndex = 0; dataIndex < completeDataLength; dataIndex++)
                {
                    int start = dataIndex;
                    int end = dataIndex;
                    byte[] dateBytes = new byte[8]; 
                    for (; (dataIndex < completeDataLength); dataIndex++)
                    {
                        // A match needs all three marker bytes plus ';' at offset 11. A "\n2~"
                        // sequence inside tick bytes or text without the delimiter at that offset
                        // does not split the record.
                        if ((completeData[dataIndex] == startSeq[0]) && (completeData[dataIndex + 1] == startSeq[1]) && (completeData[dataIndex + 2] == startSeq[2]) &&
                            (completeData[dataIndex + 11] == delim))
                        {
                            end = dataIndex;
                            break;
                        }
                    }

                    // No later marker means this is the last record of the batch. It then runs to
                    // Count - 1, and since readData stops before end, the batch's final byte is
                    // not included.
                    if (end == start)
                    {
                        end = completeData.Count - 1;
                    }
                    // Copies the 8 tick bytes found at start + 2 through start + 9.
                    for (int k = 0; k < 8; k++)
                    {
                        dateBytes[k] = completeData[start + 2 + k];
                    }

                    // BitConverter reads the ticks in the machine's byte order. A value outside
                    // the DateTime range throws here, outside any try block.
                    DateTime AssignedDate = new DateTime(BitConverter.ToInt64(dateBytes, 0));

                    // Requires end >= start + 11, so readData has non-negative length. It is empty
                    // when the next marker follows immediately after the delimiter.
                    if (end > start + 10)
                    {
                        byte[] readData = new byte[(end - start) - 11];
                        for (int k = 0; k < readData.Length; k++)
                        {
                            readData[k] = completeData[start + 11 + k];
                        }
                        // ASCII decoding turns any byte above 127 into '?'.
                        string readString = ASCII.GetString(readData);
                        string[] splitReadString = readString.Split(newLine);
                        foreach (string s in splitReadString)
                        {
                            if (s.StartsWith("Q"))
                            {
                                string[] fields = s.Split(comma);
                                // Lines with fewer than 15 fields, or whose fourth field starts
                                // with "Not", are skipped without producing output.
                                if (fields.Length >= len && !fields[3].StartsWith("Not"))
                                {
                                    string symbol = fields[1];
                                    // Registers a first-seen symbol in symbolsToWatch and in every
                                    // per-batch dictionary. Testing only tStampQuoteDictionary is
                                    // enough because all of them are built from the same keys.
                                    if (!tStampQuoteDictionary.ContainsKey(symbol))
                                    {
                                        symbolsToWatch.Add(symbol, csExchangeRules.GetExchangeTickerFromIQFeedSymbol(symbol));
                                        processedDataDictionary.Add(symbol, new List<byte>());
                                        tStampQuoteDictionary.Add(symbol, new List<byte>());
                                        binDataDictionary.Add(symbol, new List<byte>());
                                        tStampTradeDictionary.Add(symbol, new List<byte>());
                                        tradeSidesDictionary.Add(symbol, HAscii);
                                        previousTimesDictionary.Add(symbol, beginDate);
                                        timeDifferentialsDictionary.Add(symbol, new List<string>());
                                        timeChecksDictionary.Add(symbol, new List<int>());
                                    }
                                    
                                    //binary processing
                                    writeOutData.Clear();
                                    // 'E' is added before the try block. A failed conversion
                                    // therefore leaves exactly one byte, and the sublen test below
                                    // rejects the line.
                                    writeOutData.Add(EAscii);

                                    // All conversions run before the first Add after 'E', so an
                                    // exception leaves either a complete 47-byte entry or just the
                                    // 'E'. Every exception is swallowed and only the line is
                                    // dropped.
                                    try
                                    {
                                        //Open field
                                        double Open = Convert.ToDouble(fields[2]);

                                        //High field
                                        int High = Convert.ToInt32(fields[3]);

                                        //Low field
                                        int Low = Convert.ToInt32(fields[4]);

                                        //Close field
                                        double Close = Convert.ToDouble(fields[5]);

                                        //Bid field
                                        double Bid = Convert.ToDouble(fields[6]);

                                        //Bid Size field
                                        int BidSize = Convert.ToInt32(fields[7]);

                                        //Ask Size field
                                        int AskSize = Convert.ToInt32(fields[8]);

                                        //Tick
                                        byte TickBinary = 0;
                                        byte UDFlagBinary = 0;
                                        // Only the three listed fields[9] values map to a flag;
                                        // any other value leaves the byte 0.
                                        if (fields[9] == "173")
                                        {
                                            UDFlagBinary = uAscii; 
                                        }
                                        else if (fields[9] == "175")
                                        {
                                            UDFlagBinary = dAscii;
                                        }
                                        else if (fields[9] == "183")
                                        {
                                            UDFlagBinary = nAscii;
                                        }

                                        //Trade Sale Condition
                                        if (fields[14].Contains("C"))
                                        {
                                            TickBinary = tAscii;
                                        }
                                        else if (fields[14].Contains("a"))
                                        {
                                            TickBinary = aAscii;
                                        }
                                        else if (fields[14].Contains("b"))
                                        {
                                            TickBinary = bAscii;
                                        }
                                        //Trade Market Center
                                        int TradeMarketCenter = Convert.ToInt32(fields[11]);

                                        // Writes the 47-byte layout counted at sublen, in the
                                        // order shown, using BitConverter's machine byte order.
                                        writeOutData.Add(TickBinary);
                                        writeOutData.AddRange(BitConverter.GetBytes(Open));
                                        writeOutData.AddRange(BitConverter.GetBytes(High));
                                        writeOutData.AddRange(BitConverter.GetBytes(Low));
                                        writeOutData.AddRange(BitConverter.GetBytes(Close));
                                        writeOutData.AddRange(BitConverter.GetBytes(Bid));
                                        writeOutData.AddRange(BitConverter.GetBytes(BidSize));
                                        writeOutData.AddRange(BitConverter.GetBytes(AskSize));
                                        writeOutData.Add(UDFlagBinary);
                                        writeOutData.AddRange(BitConverter.GetBytes(TradeMarketCenter));
                                        // Trade ticks are also copied into the trade buffer. The
                                        // buffer gets its 'T' plus record ticks header only when
                                        // empty, which happens once per raw record because it is
                                        // flushed after each one.
                                        if (TickBinary == tAscii && writeOutData.Count == sublen)
                                        {
                                            if (tStampTradeDictionary[symbol].Count == 0)
                                            {
                                                tStampTradeDictionary[symbol].Add(TAscii);
                                                tStampTradeDictionary[symbol].AddRange(dateBytes);
                                            }
                                            tHeaderData.Clear();
                                            tHeaderData.Add(EAscii);

                                            // A trade entry is 18 bytes: 'E', Open (8), Low (4),
                                            // the side byte and the market center (4).
                                            tHeaderData.AddRange(BitConverter.GetBytes(Open));
                                            tHeaderData.AddRange(BitConverter.GetBytes(Low));

                                            // Open=10.00, Close=10.01 gives 'H'. Open=10.02,
                                            // Close=10.01, Bid=10.00 gives 'T'. Open=10.02,
                                            // Close=10.01, Bid=10.03 matches neither, so the
                                            // previous side is reused.
                                            if (Open <= Close)
                                            {
                                                tradeSidesDictionary[symbol] = HAscii;
                                            }
                                            else if (Open >= Bid)
                                            {
                                                tradeSidesDictionary[symbol] = TAscii;
                                            }
                                            tHeaderData.Add(tradeSidesDictionary[symbol]);
                                            tHeaderData.AddRange(BitConverter.GetBytes(TradeMarketCenter));

                                            tStampTradeDictionary[symbol].AddRange(tHeaderData); 
                                        }
                                    }
                                    catch { }

                                    // Only complete 47-byte entries are time-stamped and stored.
                                    if (writeOutData.Count == sublen)
                                    {
                                        try
                                        {
                                            // The three time fields (10, 12, 13) are joined to the
                                            // day's short date string and parsed in the current
                                            // culture. A parse failure drops the line through the
                                            // empty catch.
                                            string formattableDate = date.ToShortDateString() + " ";
                                            DateTime exchangeParsedTimeStamp = DateTime.Parse(formattableDate + fields[10].ToString());
                                            DateTime openParsedTimeStamp = DateTime.Parse(formattableDate + fields[12].ToString());
                                            DateTime tradeParsedTimeStamp = DateTime.Parse(formattableDate + fields[13].ToString());
                                            // For records captured at 22:00 or later, times in
                                            // hour 0 belong to the next day. A capture at 23:59:59
                                            // carrying "00:00:00.1" becomes next day 00:00:00.1
                                            // rather than this day's midnight.
                                            if (AssignedDate.Hour >= 22)
                                            {
                                                if (exchangeParsedTimeStamp.Hour == 0)
                                                {
                                                    exchangeParsedTimeStamp = exchangeParsedTimeStamp.AddDays(1);
                                                }
                                                if (openParsedTimeStamp.Hour == 0)
                                                {
                                                    openParsedTimeStamp = openParsedTimeStamp.AddDays(1);
                                                }
                                                if (tradeParsedTimeStamp.Hour == 0)
                                                {
                                                    tradeParsedTimeStamp = tradeParsedTimeStamp.AddDays(1);
                                                }
                                            }
                                            // The stamp is based on the latest of the three parsed
                                            // times.
                                            DateTime combinedDate = exchangeParsedTimeStamp;
                                            if (openParsedTimeStamp > combinedDate)
                                            {
                                                combinedDate = openParsedTimeStamp;
                                            }
                                            if (tradeParsedTimeStamp > combinedDate)
                                            {
                                                combinedDate = tradeParsedTimeStamp;
                                            }

                                            // For example, a latest time of 14:30:05.250 becomes
                                            // 13:30:05.250 after the one-hour shift.
                                            combinedDate = combinedDate.AddHours(-tLagHr);

                                            // Shifted times outside the day are dropped. A time of
                                            // 00:30 shifted to 23:30 the previous day is
                                            // discarded.
                                            if (combinedDate >= beginDate && combinedDate < endDate)
                                            {
                                                // A time that is not later than the symbol's last
                                                // stamp reuses that last stamp, so stamps never go
                                                // backwards within a batch. A differential line is
                                                // logged only when the stamp advances.
                                                if (combinedDate > previousTimesDictionary[symbol])
                                                {
                                                    previousTimesDictionary[symbol] = combinedDate;

                                                    // Stamp minus capture time, in seconds; it is
                                                    // negative when the shifted exchange time is
                                                    // earlier. A stamp of 09:30:05.000 with a capture at
                                                    // 09:30:05.400 logs "9,30,5,400,-0.4".
                                                    TimeSpan differential = previousTimesDictionary[symbol] - AssignedDate;
                                                    timeDifferentialsDictionary[symbol].Add(AssignedDate.Hour + "," + AssignedDate.Minute + "," + AssignedDate.Second + "," + AssignedDate.Millisecond + "," + differential.TotalSeconds.ToString());
                                                }

                                                // Each stored quote is 'T', 8 bytes of stamp ticks
                                                // and the 47-byte entry, 56 bytes in total.
                                                tStampQuoteDictionary[symbol].Add(TAscii);
                                                tStampQuoteDictionary[symbol].AddRange(BitConverter.GetBytes(previousTimesDictionary[symbol].Ticks));

                                                tStampQuoteDictionary[symbol].AddRange(writeOutData);
                                            }
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                        // Moves each symbol's bytes from this raw record into the batch buffers
                        // and clears them. This is why a new trade header is started for the next
                        // record.
                        foreach (string symbol in tStampQuoteDictionary.Keys)
                        {
                            if (tStampQuoteDictionary[symbol].Count > 0)
                            {
                                binDataDictionary[symbol].AddRange(tStampQuoteDictionary[symbol]);
                                tStampQuoteDictionary[symbol].Clear();
                            }
                            if (tStampTradeDictionary[symbol].Count > 0)
                            {
                                processedDataDictionary[symbol].AddRange(tStampTradeDictionary[symbol]);
                                tStampTradeDictionary[symbol].Clear();
                            }
                        }
                    }
                }

                // Runs once per batch, after every record in it has been processed.
                foreach (string symbol in binDataDictionary.Keys)
                {
                    // The batch's stamped quotes go to the symbol's day file in the exchange
                    // timestamped storage; the first batch starts the file and later ones append.
                    if (binDataDictionary[symbol].Count > 0)
                    {
                        csIO.WriteToBinaryFile(csUtilities.iqFeedLevel1BinaryStoragePathExchangeTimeStamped + csUtilities.GetDateDirectoryExtension(date) + symbolsToWatch[symbol] + ".bin", binDataDictionary[symbol], batchIndex == 0);
                    }
                    // The differential log is written only for symbols that stored quotes and
                    // advanced their stamp in this batch.
                    if (binDataDictionary[symbol].Count > 0 && timeDifferentialsDictionary[symbol].Count > 0)
                    {
                        // Differential logs sit in a "TimeDifferentials" folder under the storage
                        // path, created when missing, with one text file per exchange ticker.
                        string folderName = csUtilities.iqFeedLevel1BinaryStoragePathExchangeTimeStamped + "TimeDifferentials\\" + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(folderName))
                        {
                            Directory.CreateDirectory(folderName);
                        }
                        string fileName = folderName + symbolsToWatch[symbol] + ".txt";
                        // Passes true only for the first batch and false afterwards, matching the
                        // flag given to the binary write above.
                        if (batchIndex == 0)
                        {
                            csIO.WriteToFile(fileName, timeDifferentialsDictionary[symbol], true);
                        }
                        else
                        {
                            csIO.WriteToFile(fileName, timeDifferentialsDictionary[symbol], false);
                        }
                    }
                }
                // batchIndex only decides whether the first-batch flag is passed to the writers.
                batchIndex++;
            }
        }

        /// <summary>
        /// Converts one day's raw Level 2 capture into per-symbol binary files, using "U" lines
        /// whose two market-center fields are both 'T'. For each raw record, every symbol with a
        /// "U" line gets a 'T' plus 8 tick bytes header, followed by 26-byte entries. Returns
        /// without doing anything when the date folder does not exist.
        /// </summary>
        public void CreateLevel2SingleInstrumentFilesFromIQFeedRawData(DateTime date)
        {
            string rawFolderPath = csUtilities.iqFeedRawBinaryLevel2FolderPath;
            string dateFolderPath = rawFolderPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dateFolder = new DirectoryInfo(dateFolderPath);

            if (!dateFolder.Exists)
            {
                return;
            }

            char[] newLine = { '\r', '\n' };
            char[] comma = { ',' };
            // Index 14 is the highest field read from a "U" line, so 15 fields keep every access
            // in range.
            int len = 15;
            // An entry is 'E' (1) + update type (1) + BidPrice (8) + AskPrice (8) + BidSize (4) +
            // AskSize (4) = 26 bytes.
            int sublen = 26;

            ASCIIEncoding ASCII = new ASCIIEncoding();
            byte num0Ascii = ASCII.GetBytes("0")[0];
            // Uses the same record framing as the Level 1 method: marker, 8 tick bytes, ';' at
            // offset 11, then text.
            byte[] startSeq = ASCII.GetBytes("\n2~");
            byte delim = ASCII.GetBytes(";")[0];

            byte TAscii = ASCII.GetBytes("T")[0];
            byte EAscii = ASCII.GetBytes("E")[0];

            FileInfo[] inputFiles = dateFolder.GetFiles("File*.bin");
            // Persists across batches and grows with each first-seen symbol, as in the Level 1
            // method.
            Dictionary<string, string> symbolsToWatch = csExchangeRules.GetIQFeedSymbolsToWatch(date);

            int binaryLength = 100000000;

            int j = 0;
            int batchIndex = 0;
            while (j < inputFiles.Length)
            {
                List<byte> completeData = new List<byte>();
                for (; (j < inputFiles.Length) && (completeData.Count < binaryLength); j++)
                {
                    completeData.AddRange(csIO.ReadBinaryFile(dateFolderPath + "File" + j.ToString() + ".bin"));
                }

                Dictionary<string, List<byte>> processedDataDictionary = new Dictionary<string, List<byte>>();
                foreach (string key in symbolsToWatch.Keys)
                {
                    processedDataDictionary.Add(key, new List<byte>());
                }

                // Holds the current raw record's bytes per symbol; processedDataDictionary
                // accumulates them for the whole batch.
                Dictionary<string, List<byte>> tempDictionary = new Dictionary<string, List<byte>>();
                foreach (string key in symbolsToWatch.Keys)
                {
                    tempDictionary.Add(key, new List<byte>());
                }

                List<byte> writeOutData = new List<byte>();

                int completeDataLength = completeData.Count - 11;
                // Same record walk as the Level 1 method: after a break at marker m, the next
                // start is m + 1.
                for (int dataIndex = 0; dataIndex < completeDataLength; dataIndex++)
                {
                    int start = dataIndex;
                    int end = dataIndex;
                    byte[] dateBytes = new byte[8];
                    for (; (dataIndex < completeDataLength); dataIndex++)
                    {
                        if ((completeData[dataIndex] == startSeq[0]) && (completeData[dataIndex + 1] == startSeq[1]) && (completeData[dataIndex + 2] == startSeq[2]) &&
                            (completeData[dataIndex + 11] == delim))
                        {
                            end = dataIndex;
                            break;
                        }
                    }

                    // The last record in a batch runs to Count - 1.
                    if (end == start)
                    {
                        end = completeData.Count - 1;
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        dateBytes[k] = completeData[start + 2 + k];
                    }

                    DateTime AssignedDate = new DateTime(BitConverter.ToInt64(dateBytes, 0));

                    // At least 11 bytes past start are needed before any text is read.
                    if (end > start + 10)
                    {
                        byte[] readData = new byte[(end - start) - 11];
                        for (int k = 0; k < readData.Length; k++)
                        {
                            readData[k] = completeData[start + 11 + k];
                        }
                        string readString = ASCII.GetString(readData);
                        string[] splitReadString = readString.Split(newLine);
                        foreach (string s in splitReadString)
                        {
                            // Only lines starting with "U" are converted; all others are ignored.
                            if (s.StartsWith("U"))
                            {
                                string[] fields = s.Split(comma);
                                if (fields.Length >= len)
                                {
                                    string symbol = fields[1];
                                    // Adds a first-seen symbol to the map and to both per-batch
                                    // dictionaries so the lookups below succeed.
                                    if (!tempDictionary.ContainsKey(symbol))
                                    {
                                        symbolsToWatch.Add(symbol, csExchangeRules.GetExchangeTickerFromIQFeedSymbol(symbol));
                                        tempDictionary.Add(symbol, new List<byte>());
                                        processedDataDictionary.Add(symbol, new List<byte>());
                                    }
                                    // The header goes in when the symbol's buffer is empty, before
                                    // the line is parsed. A record whose "U" lines are all
                                    // rejected still emits a 9-byte header for that symbol.
                                    if (tempDictionary[symbol].Count == 0)
                                    {
                                        tempDictionary[symbol].Add(TAscii);
                                        tempDictionary[symbol].AddRange(dateBytes);
                                    }

                                    //binary processing
                                    writeOutData.Clear();
                                    // 'E' comes before the try block, so a failed parse leaves one
                                    // byte and fails the sublen test.
                                    writeOutData.Add(EAscii);
                                    try
                                    {
                                        //Bid Price
                                        double BidPrice = Convert.ToDouble(fields[3]);

                                        //Ask Price
                                        double AskPrice = Convert.ToDouble(fields[4]);

                                        //Bid Size
                                        int BidSize = Convert.ToInt32(fields[5]);

                                        //Ask Size
                                        int AskSize = Convert.ToInt32(fields[6]);

                                        //Bid Market Center
                                        char BidMarketCenter = Convert.ToChar(fields[13]);
                                        char AskMarketCenter = Convert.ToChar(fields[14]);

                                        // If fields[2] is "ab05", index 2 is '0' and the single
                                        // digit at index 3 gives 5. If it is "ab12", the two
                                        // digits at index 2 give 12. A value shorter than four
                                        // characters throws and is dropped.
                                        int UpdateType = 1;
                                        if (fields[2].Substring(2, 1) == "0")
                                        {
                                            UpdateType = Convert.ToInt32(fields[2].Substring(3, 1));
                                        }
                                        else
                                        {
                                            UpdateType = Convert.ToInt32(fields[2].Substring(2, 2));
                                        }
                                        // Lines where either market center is not 'T' add nothing
                                        // after 'E', so they fail the length test.
                                        if (BidMarketCenter == 'T' && AskMarketCenter == 'T')
                                        {
                                            // Convert.ToByte runs before the Add, so an update
                                            // type outside 0–255 throws with only 'E' written.
                                            writeOutData.Add(Convert.ToByte(UpdateType));
                                            writeOutData.AddRange(BitConverter.GetBytes(BidPrice));
                                            writeOutData.AddRange(BitConverter.GetBytes(AskPrice));
                                            writeOutData.AddRange(BitConverter.GetBytes(BidSize));
                                            writeOutData.AddRange(BitConverter.GetBytes(AskSize));
                                        }
                                    }
                                    catch { }
                                    if (writeOutData.Count == sublen)
                                    {
                                        tempDictionary[symbol].AddRange(writeOutData);
                                    }
                                }
                            }
                        }
                        // Flushes after each raw record, so the next record's first line for a
                        // symbol starts a fresh header.
                        foreach (string symbol in tempDictionary.Keys)
                        {
                            if (tempDictionary[symbol].Count > 0)
                            {
                                processedDataDictionary[symbol].AddRange(tempDictionary[symbol]);
                                tempDictionary[symbol].Clear();
                            }
                        }
                    }
                }

                // The folder is created when missing. The flag is true for the first batch and
                // false for later ones, as in the Level 1 writes.
                foreach (string symbol in processedDataDictionary.Keys)
                {
                    if (processedDataDictionary[symbol].Count > 0)
                    {
                        string folderName = csUtilities.iqFeedLevel2BinaryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                        string fileName = folderName + symbolsToWatch[symbol] + ".bin";
                        if (!Directory.Exists(folderName))
                        {
                            Directory.CreateDirectory(folderName);
                        }
                        if (batchIndex == 0)
                        {
                            csIO.WriteToBinaryFile(fileName, processedDataDictionary[symbol], true);
                        }
                        else
                        {
                            csIO.WriteToBinaryFile(fileName, processedDataDictionary[symbol], false);
                        }
                    }
                }
                batchIndex++;
            }
        }

        /// <summary>
        /// Produces the same Level 2 output format and files as the method above, from lines
        /// starting with "Z," or "2,". These lines need at least 14 fields and carry their market
        /// centers in fields 11 and 12. Both methods write to iqFeedLevel2BinaryFolderPath under
        /// the same per-ticker file names.
        /// </summary>
        public void CreateLevel2SingleInstrumentFilesFromIQFeedRawData_5_0(DateTime date)
        {
            string rawFolderPath = csUtilities.iqFeedRawBinaryLevel2FolderPath;
            string dateFolderPath = rawFolderPath + csUtilities.GetDateDirectoryExtension(date);
            DirectoryInfo dateFolder = new DirectoryInfo(dateFolderPath);

            if (!dateFolder.Exists)
            {
                return;
            }

            char[] newLine = { '\r', '\n' };
            char[] comma = { ',' };
            // At least 14 fields covers index 12, the highest field read here.
            int len = 14;
            // Uses the same 26-byte entry layout: 'E', update type, two 8-byte prices and two
            // 4-byte sizes.
            int sublen = 26;

            ASCIIEncoding ASCII = new ASCIIEncoding();
            byte num0Ascii = ASCII.GetBytes("0")[0];
            byte[] startSeq = ASCII.GetBytes("\n2~");
            byte delim = ASCII.GetBytes(";")[0];

            byte TAscii = ASCII.GetBytes("T")[0];
            byte EAscii = ASCII.GetBytes("E")[0];

            FileInfo[] inputFiles = dateFolder.GetFiles("File*.bin");
            Dictionary<string, string> symbolsToWatch = csExchangeRules.GetIQFeedSymbolsToWatch(date);

            int binaryLength = 100000000;

            int j = 0;
            int batchIndex = 0;
            while (j < inputFiles.Length)
            {
                List<byte> completeData = new List<byte>();
                for (; (j < inputFiles.Length) && (completeData.Count < binaryLength); j++)
                {
                    completeData.AddRange(csIO.ReadBinaryFile(dateFolderPath + "File" + j.ToString() + ".bin"));
                }

                Dictionary<string, List<byte>> processedDataDictionary = new Dictionary<string, List<byte>>();
                foreach (string key in symbolsToWatch.Keys)
                {
                    processedDataDictionary.Add(key, new List<byte>());
                }

                Dictionary<string, List<byte>> tempDictionary = new Dictionary<string, List<byte>>();
                foreach (string key in symbolsToWatch.Keys)
                {
                    tempDictionary.Add(key, new List<byte>());
                }

                List<byte> writeOutData = new List<byte>();

                int completeDataLength = completeData.Count - 11;
                // The record walk is identical to the other methods, with each start one byte past
                // the previous marker's newline.
                for (int dataIndex = 0; dataIndex < completeDataLength; dataIndex++)
                {
                    int start = dataIndex;
                    int end = dataIndex;
                    byte[] dateBytes = new byte[8];
                    for (; (dataIndex < completeDataLength); dataIndex++)
                    {
                        if ((completeData[dataIndex] == startSeq[0]) && (completeData[dataIndex + 1] == startSeq[1]) && (completeData[dataIndex + 2] == startSeq[2]) &&
                            (completeData[dataIndex + 11] == delim))
                        {
                            end = dataIndex;
                            break;
                        }
                    }

                    if (end == start)
                    {
                        end = completeData.Count - 1;
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        dateBytes[k] = completeData[start + 2 + k];
                    }

                    DateTime AssignedDate = new DateTime(BitConverter.ToInt64(dateBytes, 0));

                    if (end > start + 10)
                    {
                        byte[] readData = new byte[(end - start) - 11];
                        for (int k = 0; k < readData.Length; k++)
                        {
                            readData[k] = completeData[start + 11 + k];
                        }
                        string readString = ASCII.GetString(readData);
                        string[] splitReadString = readString.Split(newLine);
                        foreach (string s in splitReadString)
                        {
                            // The prefixes include the comma, so a line starting "ZX," or "20," is
                            // not taken.
                            if (s.StartsWith("Z,") || s.StartsWith("2,"))
                            {
                                string[] fields = s.Split(comma);
                                if (fields.Length >= len)
                                {
                                    string symbol = fields[1];
                                    if (!tempDictionary.ContainsKey(symbol))
                                    {
                                        symbolsToWatch.Add(symbol, csExchangeRules.GetExchangeTickerFromIQFeedSymbol(symbol));
                                        tempDictionary.Add(symbol, new List<byte>());
                                        processedDataDictionary.Add(symbol, new List<byte>());
                                    }
                                    // Writes the 'T' plus record ticks header on the first
                                    // accepted-prefix line for the symbol in this record, whether
                                    // or not the line parses.
                                    if (tempDictionary[symbol].Count == 0)
                                    {
                                        tempDictionary[symbol].Add(TAscii);
                                        tempDictionary[symbol].AddRange(dateBytes);
                                    }

                                    //binary processing
                                    writeOutData.Clear();
                                    writeOutData.Add(EAscii);
                                    try
                                    {
                                        //Bid Price
                                        double BidPrice = Convert.ToDouble(fields[3]);

                                        //Ask Price
                                        double AskPrice = Convert.ToDouble(fields[4]);

                                        //Bid Size
                                        int BidSize = Convert.ToInt32(fields[5]);

                                        //Ask Size
                                        int AskSize = Convert.ToInt32(fields[6]);

                                        //Bid Market Center
                                        char BidMarketCenter = Convert.ToChar(fields[11]);
                                        char AskMarketCenter = Convert.ToChar(fields[12]);

                                        int UpdateType = 1;
                                        // Update type rule as above: "ab07" gives 7 and "ab11"
                                        // gives 11.
                                        if (fields[2].Substring(2, 1) == "0")
                                        {
                                            UpdateType = Convert.ToInt32(fields[2].Substring(3, 1));
                                        }
                                        else
                                        {
                                            UpdateType = Convert.ToInt32(fields[2].Substring(2, 2));
                                        }
                                        // Only lines where both centers are 'T' complete the
                                        // 26-byte entry; the others are discarded by the length
                                        // test.
                                        if (BidMarketCenter == 'T' && AskMarketCenter == 'T')
                                        {
                                            writeOutData.Add(Convert.ToByte(UpdateType));
                                            writeOutData.AddRange(BitConverter.GetBytes(BidPrice));
                                            writeOutData.AddRange(BitConverter.GetBytes(AskPrice));
                                            writeOutData.AddRange(BitConverter.GetBytes(BidSize));
                                            writeOutData.AddRange(BitConverter.GetBytes(AskSize));
                                        }
                                    }
                                    catch { }
                                    if (writeOutData.Count == sublen)
                                    {
                                        tempDictionary[symbol].AddRange(writeOutData);
                                    }
                                }
                            }
                        }
                        // Per-record flush into the batch buffer, which resets the header state
                        // for the next raw record.
                        foreach (string symbol in tempDictionary.Keys)
                        {
                            if (tempDictionary[symbol].Count > 0)
                            {
                                processedDataDictionary[symbol].AddRange(tempDictionary[symbol]);
                                tempDictionary[symbol].Clear();
                            }
                        }
                    }
                }

                // Writes each symbol's accumulated bytes for this batch, starting the file on the
                // first batch and appending on later ones.
                foreach (string symbol in processedDataDictionary.Keys)
                {
                    if (processedDataDictionary[symbol].Count > 0)
                    {
                        string folderName = csUtilities.iqFeedLevel2BinaryFolderPath + csUtilities.GetDateDirectoryExtension(date);
                        string fileName = folderName + symbolsToWatch[symbol] + ".bin";
                        if (!Directory.Exists(folderName))
                        {
                            Directory.CreateDirectory(folderName);
                        }
                        if (batchIndex == 0)
                        {
                            csIO.WriteToBinaryFile(fileName, processedDataDictionary[symbol], true);
                        }
                        else
                        {
                            csIO.WriteToBinaryFile(fileName, processedDataDictionary[symbol], false);
                        }
                    }
                }
                // Advancing the counter turns off the first-batch flag for every remaining batch.
                batchIndex++;
            }
        }
    }
}
