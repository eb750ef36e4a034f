/*
 * Splits one day's raw IQFeed Level 1 capture into binary files, one per instrument. Each method
 * reads the numbered raw files in chunks of about 100,000,000 bytes and cuts each chunk into
 * timestamped packets at a three-byte marker. It parses the comma-separated lines that begin with
 * "Q" and packs each valid line into a fixed 47-byte record, grouped per symbol behind a 'T' plus
 * timestamp header for each packet. Trade lines also feed a smaller time-and-sales record stream.
 * At the end of each chunk the grouped bytes are written to one file per exchange ticker under
 * dated Level 1 and time-and-sales folders. The two methods differ only in the minimum field count
 * and in which field and test choose the side byte.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using DataAccess;
using QLNet;

namespace TradingRelated
{
    public partial class csDatabaseRelated : csStatisticsMath
    {
        /// <summary>
        /// Reads from csUtilities.iqFeedRawBinaryLevel1FolderPath plus the date extension and
        /// writes under the Level 1 and time-and-sales folders for the same date. If the input
        /// folder for the date is missing, the method returns without writing anything.
        /// </summary>
        public void CreateLevel1SingleInstrumentFilesFromIQFeedRawData(DateTime date)
        {
            string iqFeedRawDataFolder = csUtilities.iqFeedRawBinaryLevel1FolderPath;
            string dateString = csUtilities.GetDateDirectoryExtension(date);
            string folderPath = iqFeedRawDataFolder + dateString;
            DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
            if (!directoryInfo.Exists)
                return;
            // A "Q" line needs at least 12 comma-separated fields, because indices up to 11 are
            // read below.
            const int MIN_NUM_PARSE =12;

            // Byte length of a complete Level 1 record: 'E' 1 + side 1 + price 8 + size 4 + int 4
            // + ask 8 + bid 8 + ask size 4 + bid size 4 + aggressor 1 + exchange id 4 = 47. A
            // shorter record means parsing threw partway through, and that record is discarded.
            const int MAX_NUM_PARSE = 12 + 35;
            ASCIIEncoding enc = new ASCIIEncoding();
            byte zeroByte = enc.GetBytes("0")[0];
            // Three-byte marker that starts each packet in the raw stream. A match also needs the
            // delimiter byte eleven bytes after the marker's first byte, which lies just past the
            // 8 timestamp bytes.
            byte[] rawDataCurrentPacketBeginByteArray = enc.GetBytes(((char)0x0A).ToString() + ((char)0x32).ToString() + ((char)0x7E).ToString());
            byte delimitByte = enc.GetBytes(";")[0];
            // Single ASCII letters written into the output records: aggressor codes, side codes,
            // and the 'T', 'E' and 'H' bytes used for headers, record starts and the
            // time-and-sales side flag.
            byte unknownAggressorByte = enc.GetBytes("U")[0];
            byte buyAggressorByte = enc.GetBytes("D")[0];
            byte sellAggressorByte = enc.GetBytes("N")[0];
            byte bidByte = enc.GetBytes("b")[0];
            byte askByte = enc.GetBytes("a")[0];
            byte tradeByte = enc.GetBytes("t")[0];
            byte tradeOnlyByte = enc.GetBytes("T")[0];
            byte quoteOnlyByte = enc.GetBytes("E")[0];
            byte hybridByte = enc.GetBytes("H")[0];
            // Only the count of matching files is used. The loop below opens files by the names it
            // builds, File0.bin up to File(n-1).bin, not by the names GetFiles returned.
            FileInfo[] fileInfos = directoryInfo.GetFiles("File*.bin");
            // Keys are IQFeed symbols and values are the exchange tickers used as output file
            // names. This dictionary outlives every chunk and grows when an unlisted symbol
            // appears, so later chunks also seed their per-symbol lists with those symbols.
            Dictionary<string, string> exchangeTickerIQFeedSymbolDictionary = csExchangeRules.GetIQFeedSymbolsToWatch(date);
            // Files are appended until the buffer reaches at least this many bytes, so a chunk can
            // overshoot by up to one file. For example, three 40,000,000-byte files form one
            // 120,000,000-byte chunk.
            int numberOfBytesPerFile = 100000000;
            // index carries over between chunks, so each raw file is read once. iterationNumber
            // counts chunks and selects the write flag further down.
            int index = 0;
            int iterationNumber = 0;
            while (index < fileInfos.Length)
            {
                // The whole chunk is held in memory as one list. Packet scanning starts again at
                // offset 0 for each chunk.
                var bytesList = new List<byte>();
                for ( ; index < fileInfos.Length && bytesList.Count < numberOfBytesPerFile; index++)
                {
                    bytesList.AddRange(csIO.ReadBinaryFile(folderPath + "File" + index.ToString() + ".bin"));
                }
                // The ListDictionary pair gathers everything collected for the chunk. The
                // StringDictionary pair below stages a single packet's bytes before they are
                // appended here.
                Dictionary<string, List<byte>> symbolTradeByteListDictionary = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> symbolTimeAndSalesByteListDictionary = new Dictionary<string, List<byte>>();
                foreach (string symbol in exchangeTickerIQFeedSymbolDictionary.Keys)
                {
                    symbolTradeByteListDictionary.Add(symbol, new List<byte>());
                    symbolTimeAndSalesByteListDictionary.Add(symbol, new List<byte>());
                }
                Dictionary<string, List<byte>> symbolTradeByteStringDictionary = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> symbolTimeAndSalesByteStringDictionary = new Dictionary<string, List<byte>>();
                // Last time-and-sales side flag for each symbol. It starts at 'H' and persists
                // across packets within a chunk.
                Dictionary<string, byte> symbolSideByteDictionary = new Dictionary<string, byte>();
                foreach (string symbol in exchangeTickerIQFeedSymbolDictionary.Keys)
                {
                    symbolTradeByteStringDictionary.Add(symbol, new List<byte>());
                    symbolTimeAndSalesByteStringDictionary.Add(symbol, new List<byte>());
                    symbolSideByteDictionary.Add(symbol, hybridByte);
                }
                // Scratch buffers for a single record, cleared before each use.
                List<byte> tradeByteList = new List<byte>();
                List<byte> timeAndSalesByteList = new List<byte>();
                // size stops 11 bytes short of the end, so the bytesList[i + 11] delimiter test
                // stays in range.
                for (int i = 0, size = bytesList.Count - 11;
                    i < size;
                    i++)
                {
                    // After the first packet, i arrives here one byte past the previous marker's
                    // first byte. The timestamp then sits at start+2 to start+9, the delimiter at
                    // start+10, and the payload from start+11.
                    int startByteIndex = i;
                    int endByteIndex = i;
                    byte[] timeBytes = new byte[8];
                    // Scans forward for the next marker. i is shared with the outer loop, so the
                    // outer i++ places the next start one byte past this marker.
                    for ( ; i < size; i++)
                    {
                        if (bytesList[i] == rawDataCurrentPacketBeginByteArray[0]
                            && bytesList[i+1] == rawDataCurrentPacketBeginByteArray[1]
                            && bytesList[i+2] == rawDataCurrentPacketBeginByteArray[2]
                            && bytesList[i + 11] == delimitByte)
                        {
                            endByteIndex = i;
                            break;
                        }
                    }
                    // If no marker was found, the scan ran to size, and the packet is taken to end
                    // at the buffer's last byte.
                    if (endByteIndex == startByteIndex)
                        endByteIndex = bytesList.Count - 1;
                    // Copies the 8 timestamp bytes that sit between the marker and the delimiter.
                    // These raw bytes, not a converted value, go into the headers.
                    for (int j = 0; j < timeBytes.Length; j++)
                    {
                        timeBytes[j] = bytesList[startByteIndex + 2 + j];
                    }
                    // The 8 bytes are read as DateTime ticks in BitConverter's machine byte order.
                    DateTime exchangeTime = new DateTime(BitConverter.ToInt64(timeBytes, 0));
                    // The packet must end past the delimiter. Its payload is end - start - 11
                    // bytes; for example, start 100 and the next marker at 160 give 49 bytes, from
                    // 111 through 159.
                    if (endByteIndex > startByteIndex + 10)
                    {
                        var rawDataCurrentPacketByteArray = new byte[endByteIndex - startByteIndex - 11];
                        for (int j = 0; j < rawDataCurrentPacketByteArray.Length; j++)
                        {
                            rawDataCurrentPacketByteArray[j] = bytesList[startByteIndex + 11 + j];
                        }
                        // Splitting on CR and LF separately turns a CRLF pair into an empty string
                        // between them, which the "Q" test then skips.
                        string rawDataCurrentPacketString = enc.GetString(rawDataCurrentPacketByteArray);
                        char[] lineBreakChars = { '\r', '\n' };
                        string[] tmparray0 = rawDataCurrentPacketString.Split(lineBreakChars);
                        char[] commaSeparator = { ',' };
                        foreach (string item in tmparray0)
                        {
                            if (item.StartsWith("Q"))
                            {
                                string[] tmparray = item.Split(commaSeparator);
                                // Lines whose fourth field starts with "Not" are skipped. The
                                // length test comes first, so tmparray[3] is always in range.
                                if (tmparray.Length >= MIN_NUM_PARSE && !tmparray[3].StartsWith("Not"))
                                {
                                    string iqFeedTicker = tmparray[1];
                                    // A symbol missing from the watch list is registered in all
                                    // five dictionaries at once, so every later lookup by
                                    // iqFeedTicker finds an entry. Its exchange ticker comes from
                                    // csExchangeRules.
                                    if (!symbolTradeByteStringDictionary.ContainsKey(iqFeedTicker))
                                    {
                                        exchangeTickerIQFeedSymbolDictionary.Add(
                                            iqFeedTicker, csExchangeRules.GetExchangeTickerFromIQFeedSymbol(tmparray[1]));
                                        symbolTradeByteListDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolTradeByteStringDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolTimeAndSalesByteListDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolTimeAndSalesByteStringDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolSideByteDictionary.Add(iqFeedTicker, hybridByte);
                                    }
                                    // The first record for a symbol in a packet is preceded by a
                                    // 9-byte header: 'T' followed by the packet's timestamp bytes.
                                    // The header is added before parsing, so a symbol whose only
                                    // line in the packet fails still leaves a bare header.
                                    if (symbolTradeByteStringDictionary[iqFeedTicker].Count == 0)
                                    {
                                        symbolTradeByteStringDictionary[iqFeedTicker].Add(tradeOnlyByte);
                                        symbolTradeByteStringDictionary[iqFeedTicker].AddRange(timeBytes);
                                    }
                                    // Every Level 1 record starts with 'E'.
                                    tradeByteList.Clear();
                                    tradeByteList.Add(quoteOnlyByte);

                                    // A conversion failure in any field throws out of this block.
                                    // The empty catch then leaves tradeByteList short of 47 bytes,
                                    // so the record is dropped below. Convert parses numbers using
                                    // the current culture.
                                    try
                                    {
                                        double lastTradePrice = Convert.ToDouble(tmparray[2]);
                                        int lastTradeSize = Convert.ToInt32(tmparray[3]);
                                        int question = Convert.ToInt32(tmparray[4]);
                                        double askPrice = Convert.ToDouble(tmparray[5]);
                                        double bidPrice = Convert.ToDouble(tmparray[6]);
                                        int askSize = Convert.ToInt32(tmparray[7]);
                                        int bidSize = Convert.ToInt32(tmparray[8]);
                                        byte aggressorByte = 0x0;
                                        byte sideByte = 0x0;
                                        // Field 9 is compared with three exact strings. Any other
                                        // value leaves the aggressor byte at 0.
                                        if (tmparray[9] == "173")
                                            aggressorByte = unknownAggressorByte;
                                        else if (tmparray[9] == "175")
                                            aggressorByte = buyAggressorByte;
                                        else if (tmparray[9] == "183")
                                            aggressorByte = sellAggressorByte;
                                        // The side comes from the last character of field 10. Any
                                        // other ending leaves 0, which still gives a complete
                                        // record but no time-and-sales entry.
                                        if (tmparray[10].EndsWith("b"))
                                            sideByte = bidByte;
                                        else if (tmparray[10].EndsWith("a"))
                                            sideByte = askByte;
                                        else if (tmparray[10].EndsWith("t"))
                                            sideByte = tradeByte;
                                        int exchangeID = Convert.ToInt32(tmparray[11]);
                                        // After the 'E', the layout is side, price, size, the
                                        // fourth field, ask, bid, ask size, bid size, aggressor
                                        // and exchange id. Numbers are written in BitConverter's
                                        // machine byte order.
                                        tradeByteList.Add(sideByte);
                                        tradeByteList.AddRange(BitConverter.GetBytes(lastTradePrice));
                                        tradeByteList.AddRange(BitConverter.GetBytes(lastTradeSize));
                                        tradeByteList.AddRange(BitConverter.GetBytes(question));
                                        tradeByteList.AddRange(BitConverter.GetBytes(askPrice));
                                        tradeByteList.AddRange(BitConverter.GetBytes(bidPrice));
                                        tradeByteList.AddRange(BitConverter.GetBytes(askSize));
                                        tradeByteList.AddRange(BitConverter.GetBytes(bidSize));
                                        tradeByteList.Add(aggressorByte);
                                        tradeByteList.AddRange(BitConverter.GetBytes(exchangeID));
                                        // Only trade lines whose record is complete feed time and
                                        // sales. That stream gets its own 'T'+timestamp header for
                                        // each packet.
                                        if (sideByte == tradeByte && tradeByteList.Count == MAX_NUM_PARSE)
                                        {
                                            if (symbolTimeAndSalesByteStringDictionary[iqFeedTicker].Count == 0)
                                            {
                                                symbolTimeAndSalesByteStringDictionary[iqFeedTicker].Add(tradeOnlyByte);
                                                symbolTimeAndSalesByteStringDictionary[iqFeedTicker].AddRange(timeBytes);
                                            }
                                            // A time-and-sales record is 18 bytes: 'E', price 8,
                                            // the fourth field 4, side flag 1, exchange id 4.
                                            timeAndSalesByteList.Clear();
                                            timeAndSalesByteList.Add(quoteOnlyByte);
                                            timeAndSalesByteList.AddRange(BitConverter.GetBytes(lastTradePrice));
                                            timeAndSalesByteList.AddRange(BitConverter.GetBytes(question));
                                            // A price at or below the ask sets 'H'. Otherwise, a
                                            // price at or above the bid sets 'T'. With ask 10.02
                                            // and bid 10.01, a price of 10.02 gives 'H' and 10.03
                                            // gives 'T'. A price above the ask and below the bid
                                            // keeps the previous flag.
                                            if (lastTradePrice<=askPrice)
                                                symbolSideByteDictionary[iqFeedTicker] = hybridByte;
                                            else if (lastTradePrice>=bidPrice)
                                                symbolSideByteDictionary[iqFeedTicker] = tradeOnlyByte;
                                            timeAndSalesByteList.Add(symbolSideByteDictionary[iqFeedTicker]);
                                            timeAndSalesByteList.AddRange(BitConverter.GetBytes(exchangeID));
                                            symbolTimeAndSalesByteStringDictionary[iqFeedTicker].AddRange(timeAndSalesByteList);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // Only complete 47-byte records reach the staged per-packet
                                    // bytes.
                                    if (tradeByteList.Count == MAX_NUM_PARSE)
                                    {
                                        symbolTradeByteStringDictionary[iqFeedTicker].AddRange(tradeByteList);
                                    }
                                }
                            }
                        }
                        // After each packet, the staged bytes move into the chunk lists and are
                        // cleared. The next packet with lines for the same symbol therefore starts
                        // a new header carrying its own timestamp.
                        foreach (var symbol in symbolTradeByteStringDictionary.Keys)
                        {
                            if (symbolTradeByteStringDictionary[symbol].Count > 0)
                            {
                                symbolTradeByteListDictionary[symbol].AddRange(symbolTradeByteStringDictionary[symbol]);
                                symbolTradeByteStringDictionary[symbol].Clear();
                            }
                            if (symbolTimeAndSalesByteStringDictionary[symbol].Count > 0)
                            {
                                symbolTimeAndSalesByteListDictionary[symbol].AddRange(symbolTimeAndSalesByteStringDictionary[symbol]);
                                symbolTimeAndSalesByteStringDictionary[symbol].Clear();
                            }
                        }
                    }
                }
                // Each symbol with bytes in this chunk is written to the folder, plus the date
                // extension, plus the exchange ticker and ".bin". Symbols with no bytes leave
                // their files untouched.
                foreach (var symbol in symbolTradeByteListDictionary.Keys)
                {
                    if (symbolTradeByteListDictionary[symbol].Count > 0)
                    {
                        string directoryPath = csUtilities.iqFeedLevel1BinaryFolderPath
                            + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(directoryPath))
                            Directory.CreateDirectory(directoryPath);
                        string filePath = directoryPath + exchangeTickerIQFeedSymbolDictionary[symbol] + ".bin";
                        // The last argument to csIO.WriteToBinaryFile is true only for the first
                        // chunk and false for every later chunk in the same call.
                        if (iterationNumber==0)
                            csIO.WriteToBinaryFile(filePath, symbolTradeByteListDictionary[symbol], true);
                        else
                            csIO.WriteToBinaryFile(filePath, symbolTradeByteListDictionary[symbol], false);
                    }
                    // Time-and-sales bytes follow the same naming and flag rules, under their own
                    // folder.
                    if (symbolTimeAndSalesByteListDictionary[symbol].Count > 0)
                    {
                        string directoryPath = csUtilities.iqFeedTimeAndSalesBinaryFolderPath
                            + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(directoryPath))
                            Directory.CreateDirectory(directoryPath);
                        string filePath = directoryPath + exchangeTickerIQFeedSymbolDictionary[symbol] + ".bin";
                        if (iterationNumber == 0)
                            csIO.WriteToBinaryFile(filePath, symbolTimeAndSalesByteListDictionary[symbol], true);
                        else
                            csIO.WriteToBinaryFile(filePath, symbolTimeAndSalesByteListDictionary[symbol], false);
                    }
                }
                // Advancing the counter makes every later chunk write with the false flag.
                iterationNumber++;
            }
        }
        /// <summary>
        /// Runs the same pipeline as CreateLevel1SingleInstrumentFilesFromIQFeedRawData for lines
        /// carrying at least 15 fields. The side byte is taken from field 14 instead of field 10,
        /// so both methods write files with identical layouts to the same folders.
        /// </summary>
        public void CreateLevel1SingleInstrumentFilesFromIQFeedRawData_5_0(DateTime date)
        {
            string iqFeedRawDataFolder = csUtilities.iqFeedRawBinaryLevel1FolderPath;
            string dateString = csUtilities.GetDateDirectoryExtension(date);
            string folderPath = iqFeedRawDataFolder + dateString;
            DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
            if (!directoryInfo.Exists)
                return;
            // Field 14 is read for the side, so a "Q" line needs at least 15 fields.
            const int MIN_NUM_PARSE = 15;

            // The record length is still 47 bytes, the same layout as the first method.
            const int MAX_NUM_PARSE = 12 + 35;
            ASCIIEncoding enc = new ASCIIEncoding();
            byte zeroByte = enc.GetBytes("0")[0];
            byte[] rawDataCurrentPacketBeginByteArray = enc.GetBytes(((char)0x0A).ToString() + ((char)0x32).ToString() + ((char)0x7E).ToString());
            byte delimitByte = enc.GetBytes(";")[0];
            byte unknownAggressorByte = enc.GetBytes("U")[0];
            byte buyAggressorByte = enc.GetBytes("D")[0];
            byte sellAggressorByte = enc.GetBytes("N")[0];
            byte bidByte = enc.GetBytes("b")[0];
            byte askByte = enc.GetBytes("a")[0];
            byte tradeByte = enc.GetBytes("t")[0];
            byte tradeOnlyByte = enc.GetBytes("T")[0];
            byte quoteOnlyByte = enc.GetBytes("E")[0];
            byte hybridByte = enc.GetBytes("H")[0];
            // Files are later opened as File0.bin, File1.bin and so on, up to this count.
            FileInfo[] fileInfos = directoryInfo.GetFiles("File*.bin");
            // Shared across chunks, and extended whenever a new symbol is seen.
            Dictionary<string, string> exchangeTickerIQFeedSymbolDictionary = csExchangeRules.GetIQFeedSymbolsToWatch(date);
            // A chunk keeps reading whole files until it holds at least this many bytes.
            int numberOfBytesPerFile = 100000000;
            int index = 0;
            int iterationNumber = 0;
            while (index < fileInfos.Length)
            {
                var bytesList = new List<byte>();
                for (; index < fileInfos.Length && bytesList.Count < numberOfBytesPerFile; index++)
                {
                    bytesList.AddRange(csIO.ReadBinaryFile(folderPath + "File" + index.ToString() + ".bin"));
                }
                // Chunk-level per-symbol output, rebuilt from the watch list for each chunk.
                Dictionary<string, List<byte>> symbolTradeByteListDictionary = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> symbolTimeAndSalesByteListDictionary = new Dictionary<string, List<byte>>();
                foreach (string symbol in exchangeTickerIQFeedSymbolDictionary.Keys)
                {
                    symbolTradeByteListDictionary.Add(symbol, new List<byte>());
                    symbolTimeAndSalesByteListDictionary.Add(symbol, new List<byte>());
                }
                // Staging for one packet, plus each symbol's side flag, which starts at 'H'.
                Dictionary<string, List<byte>> symbolTradeByteStringDictionary = new Dictionary<string, List<byte>>();
                Dictionary<string, List<byte>> symbolTimeAndSalesByteStringDictionary = new Dictionary<string, List<byte>>();
                Dictionary<string, byte> symbolSideByteDictionary = new Dictionary<string, byte>();
                foreach (string symbol in exchangeTickerIQFeedSymbolDictionary.Keys)
                {
                    symbolTradeByteStringDictionary.Add(symbol, new List<byte>());
                    symbolTimeAndSalesByteStringDictionary.Add(symbol, new List<byte>());
                    symbolSideByteDictionary.Add(symbol, hybridByte);
                }
                List<byte> tradeByteList = new List<byte>();
                List<byte> timeAndSalesByteList = new List<byte>();
                // Stopping 11 bytes early keeps the i + 11 delimiter read in bounds.
                for (int i = 0, size = bytesList.Count - 11;
                    i < size;
                    i++)
                {
                    // Except for the first packet, start is one byte past the previous marker, so
                    // the timestamp is at start+2 and the payload at start+11.
                    int startByteIndex = i;
                    int endByteIndex = i;
                    byte[] timeBytes = new byte[8];
                    // Leaves i on the next marker, and the outer i++ moves one byte past it.
                    for (; i < size; i++)
                    {
                        if (bytesList[i] == rawDataCurrentPacketBeginByteArray[0]
                            && bytesList[i + 1] == rawDataCurrentPacketBeginByteArray[1]
                            && bytesList[i + 2] == rawDataCurrentPacketBeginByteArray[2]
                            && bytesList[i + 11] == delimitByte)
                        {
                            endByteIndex = i;
                            break;
                        }
                    }
                    // With no further marker, the packet runs to the buffer's last byte.
                    if (endByteIndex == startByteIndex)
                        endByteIndex = bytesList.Count - 1;
                    for (int j = 0; j < timeBytes.Length; j++)
                    {
                        timeBytes[j] = bytesList[startByteIndex + 2 + j];
                    }
                    DateTime exchangeTime = new DateTime(BitConverter.ToInt64(timeBytes, 0));
                    // Packet payload runs from start+11 up to the byte before the next marker.
                    if (endByteIndex > startByteIndex + 10)
                    {
                        var rawDataCurrentPacketByteArray = new byte[endByteIndex - startByteIndex - 11];
                        for (int j = 0; j < rawDataCurrentPacketByteArray.Length; j++)
                        {
                            rawDataCurrentPacketByteArray[j] = bytesList[startByteIndex + 11 + j];
                        }
                        // Lines inside a packet are separated by CR or LF. Empty pieces fail the
                        // "Q" test.
                        string rawDataCurrentPacketString = enc.GetString(rawDataCurrentPacketByteArray);
                        char[] lineBreakChars = { '\r', '\n' };
                        string[] tmparray0 = rawDataCurrentPacketString.Split(lineBreakChars);
                        char[] commaSeparator = { ',' };
                        foreach (string item in tmparray0)
                        {
                            if (item.StartsWith("Q"))
                            {
                                string[] tmparray = item.Split(commaSeparator);
                                // The length test guards both the tmparray[3] read and the later
                                // tmparray[14] read.
                                if (tmparray.Length >= MIN_NUM_PARSE && !tmparray[3].StartsWith("Not"))
                                {
                                    string iqFeedTicker = tmparray[1];
                                    // Unlisted symbols get entries in all five dictionaries
                                    // together.
                                    if (!symbolTradeByteStringDictionary.ContainsKey(iqFeedTicker))
                                    {
                                        exchangeTickerIQFeedSymbolDictionary.Add(
                                            iqFeedTicker, csExchangeRules.GetExchangeTickerFromIQFeedSymbol(tmparray[1]));
                                        symbolTradeByteListDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolTradeByteStringDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolTimeAndSalesByteListDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolTimeAndSalesByteStringDictionary.Add(iqFeedTicker, new List<byte>());
                                        symbolSideByteDictionary.Add(iqFeedTicker, hybridByte);
                                    }
                                    // Opens this packet's bytes for the symbol with 'T' and the 8
                                    // timestamp bytes.
                                    if (symbolTradeByteStringDictionary[iqFeedTicker].Count == 0)
                                    {
                                        symbolTradeByteStringDictionary[iqFeedTicker].Add(tradeOnlyByte);
                                        symbolTradeByteStringDictionary[iqFeedTicker].AddRange(timeBytes);
                                    }
                                    tradeByteList.Clear();
                                    tradeByteList.Add(quoteOnlyByte);

                                    // A failed conversion leaves the record short and drops it,
                                    // while the header stays.
                                    try
                                    {
                                        double lastTradePrice = Convert.ToDouble(tmparray[2]);
                                        int lastTradeSize = Convert.ToInt32(tmparray[3]);
                                        int question = Convert.ToInt32(tmparray[4]);
                                        double askPrice = Convert.ToDouble(tmparray[5]);
                                        double bidPrice = Convert.ToDouble(tmparray[6]);
                                        int askSize = Convert.ToInt32(tmparray[7]);
                                        int bidSize = Convert.ToInt32(tmparray[8]);
                                        byte aggressorByte = 0x0;
                                        byte sideByte = 0x0;
                                        // Unmatched aggressor codes leave the byte at 0.
                                        if (tmparray[9] == "173")
                                            aggressorByte = unknownAggressorByte;
                                        else if (tmparray[9] == "175")
                                            aggressorByte = buyAggressorByte;
                                        else if (tmparray[9] == "183")
                                            aggressorByte = sellAggressorByte;
                                        // Order matters: "C" is tested first, then "a", then "b",
                                        // so a field containing both "C" and "a" counts as a
                                        // trade. The tests are case-sensitive, so a lower-case "c"
                                        // does not match.
                                        if (tmparray[14].Contains("C"))
                                            sideByte = tradeByte;
                                        else if (tmparray[14].Contains("a"))
                                            sideByte = askByte;
                                        else if (tmparray[14].Contains("b"))
                                            sideByte = bidByte;
                                        // The exchange id is still read from field 11 here, not
                                        // from the later fields.
                                        int exchangeID = Convert.ToInt32(tmparray[11]);
                                        tradeByteList.Add(sideByte);
                                        tradeByteList.AddRange(BitConverter.GetBytes(lastTradePrice));
                                        tradeByteList.AddRange(BitConverter.GetBytes(lastTradeSize));
                                        tradeByteList.AddRange(BitConverter.GetBytes(question));
                                        tradeByteList.AddRange(BitConverter.GetBytes(askPrice));
                                        tradeByteList.AddRange(BitConverter.GetBytes(bidPrice));
                                        tradeByteList.AddRange(BitConverter.GetBytes(askSize));
                                        tradeByteList.AddRange(BitConverter.GetBytes(bidSize));
                                        tradeByteList.Add(aggressorByte);
                                        tradeByteList.AddRange(BitConverter.GetBytes(exchangeID));
                                        // Only complete trade records add an 18-byte
                                        // time-and-sales entry.
                                        if (sideByte == tradeByte && tradeByteList.Count == MAX_NUM_PARSE)
                                        {
                                            if (symbolTimeAndSalesByteStringDictionary[iqFeedTicker].Count == 0)
                                            {
                                                symbolTimeAndSalesByteStringDictionary[iqFeedTicker].Add(tradeOnlyByte);
                                                symbolTimeAndSalesByteStringDictionary[iqFeedTicker].AddRange(timeBytes);
                                            }
                                            timeAndSalesByteList.Clear();
                                            timeAndSalesByteList.Add(quoteOnlyByte);
                                            timeAndSalesByteList.AddRange(BitConverter.GetBytes(lastTradePrice));
                                            timeAndSalesByteList.AddRange(BitConverter.GetBytes(question));
                                            // The flag is 'H' at or below the ask, 'T' at or above
                                            // the bid, and otherwise unchanged.
                                            if (lastTradePrice <= askPrice)
                                                symbolSideByteDictionary[iqFeedTicker] = hybridByte;
                                            else if (lastTradePrice >= bidPrice)
                                                symbolSideByteDictionary[iqFeedTicker] = tradeOnlyByte;
                                            timeAndSalesByteList.Add(symbolSideByteDictionary[iqFeedTicker]);
                                            timeAndSalesByteList.AddRange(BitConverter.GetBytes(exchangeID));
                                            symbolTimeAndSalesByteStringDictionary[iqFeedTicker].AddRange(timeAndSalesByteList);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // A record shorter than 47 bytes is discarded.
                                    if (tradeByteList.Count == MAX_NUM_PARSE)
                                    {
                                        symbolTradeByteStringDictionary[iqFeedTicker].AddRange(tradeByteList);
                                    }
                                }
                            }
                        }
                        // Moves each symbol's packet bytes into the chunk lists so the next packet
                        // opens a fresh header.
                        foreach (var symbol in symbolTradeByteStringDictionary.Keys)
                        {
                            if (symbolTradeByteStringDictionary[symbol].Count > 0)
                            {
                                symbolTradeByteListDictionary[symbol].AddRange(symbolTradeByteStringDictionary[symbol]);
                                symbolTradeByteStringDictionary[symbol].Clear();
                            }
                            if (symbolTimeAndSalesByteStringDictionary[symbol].Count > 0)
                            {
                                symbolTimeAndSalesByteListDictionary[symbol].AddRange(symbolTimeAndSalesByteStringDictionary[symbol]);
                                symbolTimeAndSalesByteStringDictionary[symbol].Clear();
                            }
                        }
                    }
                }
                // Writes one file per exchange ticker for each stream that has bytes in this
                // chunk.
                foreach (var symbol in symbolTradeByteListDictionary.Keys)
                {
                    if (symbolTradeByteListDictionary[symbol].Count > 0)
                    {
                        string directoryPath = csUtilities.iqFeedLevel1BinaryFolderPath
                            + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(directoryPath))
                            Directory.CreateDirectory(directoryPath);
                        string filePath = directoryPath + exchangeTickerIQFeedSymbolDictionary[symbol] + ".bin";
                        // The flag is true for the first chunk and false afterwards.
                        if (iterationNumber == 0)
                            csIO.WriteToBinaryFile(filePath, symbolTradeByteListDictionary[symbol], true);
                        else
                            csIO.WriteToBinaryFile(filePath, symbolTradeByteListDictionary[symbol], false);
                    }
                    if (symbolTimeAndSalesByteListDictionary[symbol].Count > 0)
                    {
                        string directoryPath = csUtilities.iqFeedTimeAndSalesBinaryFolderPath
                            + csUtilities.GetDateDirectoryExtension(date);
                        if (!Directory.Exists(directoryPath))
                            Directory.CreateDirectory(directoryPath);
                        string filePath = directoryPath + exchangeTickerIQFeedSymbolDictionary[symbol] + ".bin";
                        if (iterationNumber == 0)
                            csIO.WriteToBinaryFile(filePath, symbolTimeAndSalesByteListDictionary[symbol], true);
                        else
                            csIO.WriteToBinaryFile(filePath, symbolTimeAndSalesByteListDictionary[symbol], false);
                    }
                }
                // Counts completed chunks so later writes pass false.
                iterationNumber++;
            }
        }
    }
}
