/*
 * Turns comma-separated tick text into a compact binary trade-and-quote file, and decodes several
 * binary tick layouts back into lists of csYieldData or csLevel2Update. The batch
 * CreateTickFilesBinaryData takes source paths from csDatabaseRelated, maps each .txt path to a
 * .bin path under the spliced binary folder, and converts the files dated before a fixed cutoff.
 * The path-based GetDataFromTickFilesBinaryData recognises that folder and decodes the same
 * 28-byte trade and 26-byte quote records that the writer produces. The date and run-code
 * overloads build a year\month\day\ticker[expiry].bin path and all end in that path-based reader,
 * which picks a decoder from the folder named in the path. Nothing is kept between calls; within
 * one read, the last trade price and the hit/take side carry from record to record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;
using System.Security.AccessControl;
using System.IO;
using DataAccess;
using QLNet;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {
        /// <summary>
        /// Parses each text line into a trade or quote record, buffers every parsed record in input
        /// order, then serializes them into one byte list and writes it to toFilePath. A line that
        /// is neither kind, or that throws while being parsed, is dropped without notice. The
        /// line's time of day is added to date with AddTicks, so any time part already in date is
        /// kept and shifts every stamp.
        /// </summary>
        public void CreateTickFilesBinaryData(String fromFilePath, String toFilePath, DateTime date)  
        {
            // Holds the parsed records until serialization; their order is the order of lines in
            // the source file, and the writer keeps that order.
            List<csYieldData> tempTradeAndQuoteData = new List<csYieldData>();
            // These run codes tag each record so the serializer can tell trades from quotes; it
            // checks only whether the run code starts with "T".
            String T = "T";
            String Q = "Q";

            List<String> sourceTickFileDataStrings = csIO.ReadFile(fromFilePath);

            // Comma splits a line into fields, colon splits the time field into hours, minutes and
            // seconds, and dot splits whole seconds from the fraction.
            char[] charSeparators = new char[] { ',' };
            char[] charSeparators2 = new char[] { ':' };
            char[] charSeparators3 = new char[] { '.' };

            long ticksFromMidnight = 0;
            // Each unit of the fraction field after the seconds counts as one millisecond, so
            // "09:30:15.250" gives 9h + 30m + 15s + 250 ms. The digits are not scaled:
            // "09:30:15.25" gives 25 ms.
            long millisecondMultiplier = TimeSpan.TicksPerMillisecond;
            long secondMultiplier = TimeSpan.TicksPerSecond;
            long minuteMultiplier = TimeSpan.TicksPerMinute;
            long hourMultiplier = TimeSpan.TicksPerHour;

            // Compared with == against field 6, so the match is exact and case-sensitive; any
            // other text, including "Hit" or an empty field, makes the trade a Take.
            String hit = "hit";
            // Declared outside the loop so quote lines, which carry no side of their own, reuse
            // the side of the most recent trade line; before any trade line it is Hit.
            csYieldData.HitTake tempHitTake = csYieldData.HitTake.Hit;

            for (int i = 0; i < sourceTickFileDataStrings.Count; ++i)
            {
                // Any failure inside this block (too few fields, non-numeric text, a malformed
                // time) is swallowed by the empty catch, so only that line is lost and the loop
                // goes on.
                try
                {
                    // Split keeps empty entries, so ",," yields empty strings; the Length > 0
                    // checks below turn those into zeros instead of parse errors.
                    String[] tempStrings = sourceTickFileDataStrings[i].Split(charSeparators);
                    // Field 1 is read before the field count is checked, so a line without any
                    // comma throws and is skipped. A line starting with "Tr" that has seven or
                    // fewer fields fails this test, then fails the "Qu" test too, and is ignored.
                    if (tempStrings[1].StartsWith("Tr")
                        && tempStrings.Length > 6)
                    {
                        // At most three parts are produced, so "9:30:15.250" gives "9", "30" and
                        // "15.250", and any further colons stay inside the seconds part.
                        String[] tempTimeStrings = tempStrings[0].Split(charSeparators2, 3);
                        long hourPart = 0;
                        long minutePart = 0;
                        long secondPart = 0;
                        long millisecondPart = 0;
                        hourPart = Convert.ToInt64(tempTimeStrings[0]);
                        minutePart = Convert.ToInt64(tempTimeStrings[1]);
                        // A seconds part of one or two characters ("5", "15") is whole seconds.
                        // Anything longer is split at the first dot; a longer part with no dot,
                        // such as "150", gives a single piece, the read of index 1 throws, and the
                        // line is dropped.
                        if (tempTimeStrings[2].Length > 2)
                        {
                            String[] tempStrings4 = tempTimeStrings[2].Split(charSeparators3, 2);
                            secondPart = Convert.ToInt64(tempStrings4[0]);
                            millisecondPart = Convert.ToInt64(tempStrings4[1]);
                        }
                        else
                        {
                            secondPart = Convert.ToInt64(tempTimeStrings[2]);
                        }
                        // For "09:30:15.250": 9 × 36,000,000,000 + 30 × 600,000,000 + 15 ×
                        // 10,000,000 + 250 × 10,000 = 342,152,500,000 ticks.
                        ticksFromMidnight = hourMultiplier * hourPart + minuteMultiplier * minutePart + secondMultiplier * secondPart + millisecondMultiplier * millisecondPart;

                        DateTime tempStamp = date.AddTicks(ticksFromMidnight);

                        double tempTradePrice = 0; 
                        double tempTradeQuantity = 0;
                        double tempTradeBidPrice = 0;
                        double tempTradeAskPrice = 0;

                        if (tempStrings[4].Length > 0)
                        {
                            tempTradePrice = Convert.ToDouble(tempStrings[4]);
                        }
                        if (tempStrings[5].Length > 0)
                        {
                            tempTradeQuantity = Convert.ToDouble(tempStrings[5]);
                        }
                        // The trade quantity goes into the bid slot for a hit and into the ask
                        // slot otherwise; the other slot stays 0. The binary readers below fill
                        // these slots the same way.
                        if (tempStrings[6]==hit)
                        {
                            tempTradeBidPrice = tempTradeQuantity;
                            tempHitTake = csYieldData.HitTake.Hit;
                        }
                        else
                        {
                            tempTradeAskPrice = tempTradeQuantity;
                            tempHitTake = csYieldData.HitTake.Take;
                        }
                        // Quote slots are zero; price, then quantity twice, then the two side
                        // slots and the side. The trade branches of the binary readers build
                        // records with this same argument pattern.
                        csYieldData tempYieldDataPoint = new csYieldData(T, tempStamp, 0, 0, 0, 0, tempTradePrice, tempTradeQuantity, tempTradeQuantity, tempTradeBidPrice, tempTradeAskPrice, tempHitTake);
                        tempTradeAndQuoteData.Add(tempYieldDataPoint);
                    }
                    else if (tempStrings[1].StartsWith("Qu")
                            && tempStrings.Length > 3)
                    {
                        // Quote lines need field 1 to start with "Qu" and at least four fields;
                        // the time is parsed exactly as for trade lines.
                        String[] tempTimeStrings = tempStrings[0].Split(charSeparators2, 3);
                        long hourPart = 0;
                        long minutePart = 0;
                        long secondPart = 0;
                        long millisecondPart = 0;
                        hourPart = Convert.ToInt64(tempTimeStrings[0]);
                        minutePart = Convert.ToInt64(tempTimeStrings[1]);
                        if (tempTimeStrings[2].Length > 2)
                        {
                            String[] tempStrings4 = tempTimeStrings[2].Split(charSeparators3, 2);
                            secondPart = Convert.ToInt64(tempStrings4[0]);
                            millisecondPart = Convert.ToInt64(tempStrings4[1]);
                        }
                        else
                        {
                            secondPart = Convert.ToInt64(tempTimeStrings[2]);
                        }
                        ticksFromMidnight = hourMultiplier * hourPart + minuteMultiplier * minutePart + secondMultiplier * secondPart + millisecondMultiplier * millisecondPart;

                        DateTime tempStamp = date.AddTicks(ticksFromMidnight);

                        // Bid comes from field 2 and ask from field 3; an empty field stays 0.
                        double tempBidPrice = 0;
                        double tempAskPrice = 0;
                        if (tempStrings[2].Length > 0)
                        {
                            tempBidPrice = Convert.ToDouble(tempStrings[2]);
                        }
                        if (tempStrings[3].Length > 0)
                        {
                            tempAskPrice = Convert.ToDouble(tempStrings[3]);
                        }
                        // Bid and ask fill the first and third value slots, and everything else is
                        // zero. The side passed here is whatever the last trade line set, not
                        // something read from this quote.
                        csYieldData tempYieldDataPoint = new csYieldData(Q, tempStamp, tempBidPrice, 0, tempAskPrice, 0, 0, 0, 0, 0, 0, tempHitTake);
                        tempTradeAndQuoteData.Add(tempYieldDataPoint);
                    }               
                }
                catch
                {
                }
            }

            // Every record is encoded into memory first and written in a single call, so a large
            // input is held twice in memory (records and bytes) before anything reaches disk.
            List<byte> tempListForBytes = new List<byte>();
            for (int i = 0; i < tempTradeAndQuoteData.Count; ++i)
            {
                // Trade layout: a 2-byte 'T' tag (BitConverter encodes a char as two bytes), the
                // 8-byte tick count, then price and quantity, which the spliced-folder decoder
                // reads back as 8-byte doubles, then a 2-byte 'H' or 'T' side. That gives 2 + 8 +
                // 8 + 8 + 2 = 28 bytes.
                if (tempTradeAndQuoteData[i].prop_run_code.StartsWith(T))
                {
                    tempListForBytes.AddRange(BitConverter.GetBytes('T'));
                    tempListForBytes.AddRange(BitConverter.GetBytes(tempTradeAndQuoteData[i].prop_value_time.Ticks));
                    tempListForBytes.AddRange(BitConverter.GetBytes(tempTradeAndQuoteData[i].prop_last_yield));
                    tempListForBytes.AddRange(BitConverter.GetBytes(tempTradeAndQuoteData[i].prop_last_quantity));
                    if (tempTradeAndQuoteData[i].prop_hit_take == csYieldData.HitTake.Hit)
                    {
                        tempListForBytes.AddRange(BitConverter.GetBytes('H'));
                    }
                    else
                    {
                        tempListForBytes.AddRange(BitConverter.GetBytes('T'));
                    }
                }
                else
                {
                    // Quote layout: 'Q' tag, ticks, bid, ask, which is 26 bytes. The decoder skips
                    // 24 bytes after any tag other than 'T', which matches this length exactly.
                    tempListForBytes.AddRange(BitConverter.GetBytes('Q'));
                    tempListForBytes.AddRange(BitConverter.GetBytes(tempTradeAndQuoteData[i].prop_value_time.Ticks));
                    tempListForBytes.AddRange(BitConverter.GetBytes(tempTradeAndQuoteData[i].prop_bid_yld));
                    tempListForBytes.AddRange(BitConverter.GetBytes(tempTradeAndQuoteData[i].prop_ask_yield));
                }
            }
            // BitConverter uses the machine's byte order on both write and read. A failure to
            // create or write the file is caught here, so the method returns normally with no
            // exception.
            try
            {
                // File.Create truncates an existing file at this path before the bytes are
                // written.
                using (BinaryWriter tempWriter = new BinaryWriter(File.Create(toFilePath)))
                {
                    tempWriter.BaseStream.Write(tempListForBytes.ToArray(), 0, tempListForBytes.Count);
                }
            }
            catch (Exception e)
            {
                String tempString = e.Message;
            }
        }

        /// <summary>
        /// Converts every source tick file known to csDatabaseRelated, one path at a time, each
        /// under its own try so a bad path does not stop the batch.
        /// </summary>
        public void CreateTickFilesBinaryData()
        {
            csDatabaseRelated tempDBRelated = new csDatabaseRelated();
            List<String> sourceTickFilePaths = tempDBRelated.TickFilePaths();
            // The string parses to the first day of the first month whether the culture reads
            // month or day first, because both parts are 1. Only files dated strictly earlier are
            // converted.
            String startingDateToSkip = "1/1/2008";
            
            DateTime dateToSkip = DateTime.Parse(startingDateToSkip);

            for (int i = 0; i < sourceTickFilePaths.Count; ++i)
            {
                 try
                {

                    // The same date sets both the destination folder and the cutoff test.
                    DateTime tempDate = csDatabaseRelated.GetDateFromSourcePath(sourceTickFilePaths[i]);

                    String tempFromFilePath = sourceTickFilePaths[i];
                    // The destination starts out equal to the source path and is remapped only for
                    // .txt sources; for any other source path the converter is handed identical
                    // from and to paths.
                    String tempToFilePath = sourceTickFilePaths[i];
                    String tempToFilePathDirectory="";
                    if (tempFromFilePath.EndsWith(".txt"))
                    {
                        // Takes the four characters just before ".txt", e.g. "...\ABCD.txt" gives
                        // "ABCD". A path shorter than eight characters throws here, and that path
                        // is skipped by the catch.
                        String tempCode2 = tempFromFilePath.Substring(tempFromFilePath.Length - 8, 4);
                        tempToFilePathDirectory = csUtilities.splicedBinaryTickDataFolderPath + csUtilities.GetDateDirectoryExtension(tempDate);
                        // The folder is created before the date test, so sources dated on or after
                        // the cutoff still get their destination folder even though nothing is
                        // written into it.
                        if(!Directory.Exists(tempToFilePathDirectory))
                        {
                            Directory.CreateDirectory(tempToFilePathDirectory);
                        }
                        // The result lies under splicedBinaryTickDataFolderPath, which is the
                        // prefix the path-based reader tests to choose the matching 28/26-byte
                        // decoder.
                        tempToFilePath = csUtilities.splicedBinaryTickDataFolderPath + csUtilities.GetDateDirectoryExtension(tempDate) + tempCode2 + ".bin";
                    }

                    if (tempDate < dateToSkip)
                    {
                        CreateTickFilesBinaryData(tempFromFilePath, tempToFilePath, tempDate);
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Reads a whole binary file and decodes it with the layout implied by the folder named in
        /// filePath; an unrecognised path returns an empty list. The branches are tested in order
        /// and the first match wins. Only the spliced and raw tests use StartsWith; the others use
        /// Contains.
        /// </summary>
        public List<csYieldData> GetDataFromTickFilesBinaryData(String filePath, DateTime date)
        {
            List<csYieldData> tempTradeAndQuoteData = new List<csYieldData>(); 
            
            // The configured path is matched from its second character on, so the first character
            // of filePath does not affect the match. That character is then replaced with "D" when
            // date is strictly before backupDriveLetterFromDtoFChangeDate, and with "F" otherwise.
            if (filePath.Contains(csUtilities.iqFeedLevel1BinaryStoragePath.Substring(1)))
            {
                if (date < csUtilities.backupDriveLetterFromDtoFChangeDate)
                {
                    filePath = "D" + filePath.Substring(1);
                }
                else
                {
                    filePath = "F" + filePath.Substring(1);
                }
            }
            // The file is read completely before decoding starts; every branch then walks this
            // array with one shared cursor.
            Byte[] tempByteArray = csIO.ReadBinaryFile(filePath);
            int tempNumBytesForLong = 8;
            int tempNumBytesForChar = 2;
            int tempNumBytesForInt = 4;
            // Tolerance for the distance-to-bid versus distance-to-ask tests, so trades almost
            // exactly at the midpoint fall through to the carried-over side.
            double epsylon = 0.0000000001;
            
            String runCode="";
            String tempFileTicker = "";
            // The run code is the file name without ".bin", e.g. "...\ABCD.bin" gives "ABCD". With
            // no backslash, or a name not ending in ".bin", every record gets an empty run code.
            if (filePath.EndsWith(".bin"))
            {
                tempFileTicker = filePath.Substring(0, filePath.Length - 4);
                int tempIndex = tempFileTicker.LastIndexOf("\\");
                if (tempIndex >= 0)
                {
                    runCode = tempFileTicker.Substring(tempIndex + 1);
                }
            }

            
            // No branch checks that a whole field remains before copying it, so a truncated final
            // record makes an array index throw, and nothing in this method catches it.
            int tempIndexOfByteToRead = 0;
            int tempIndex2 = 0;
            Byte[] tempBytesForChar = new Byte[tempNumBytesForChar];
            Byte[] tempBytesForLong = new Byte[tempNumBytesForLong];
            Byte[] tempBytesForInt = new Byte[tempNumBytesForInt];

            char tempTChar = 'T';
            char tempHChar = 'H';

            // Starts as Take and keeps its last value from record to record; the IQFeed and
            // Quarevia Level-1 branches fall back on it when a trade sits at the midpoint.
            csYieldData.HitTake tempHitTake = csYieldData.HitTake.Take;

            // Price of the most recent 't' record in the IQFeed Level-1 branch; stays 0 until the
            // first trade is seen.
            double tempCarryOverTradePrice = 0;

            // ASCII byte values of the marker letters used by the byte-oriented formats. The trade
            // marker is lowercase 't', and tempByteNullChar is the zero byte.
            ASCIIEncoding tempEncoding = new ASCIIEncoding();
            Byte tempByteNullChar = 0;
            Byte tempByteBidChar = tempEncoding.GetBytes("B")[0];
            Byte tempByteAChar = tempEncoding.GetBytes("A")[0];
            Byte tempByteEChar = tempEncoding.GetBytes("E")[0];
            Byte tempByteAskChar = tempByteAChar;
            Byte tempByteHChar = tempEncoding.GetBytes("H")[0];
            Byte tempByteTradeChar = tempEncoding.GetBytes("t")[0];

            if (filePath.StartsWith(csUtilities.splicedBinaryTickDataFolderPath))
            {
                // Decodes the format written by CreateTickFilesBinaryData: 28-byte 'T' trade
                // records and 26-byte quote records.
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForChar; ++tempIndex2)
                    {
                        tempBytesForChar[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    // Every record starts with a 2-byte char tag, which is read before the record
                    // type is known.
                    Char tempChar = BitConverter.ToChar(tempBytesForChar, 0);
                    if (tempChar == tempTChar)
                    {
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempTradePrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempTradeQuantity = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForChar; ++tempIndex2)
                        {
                            tempBytesForChar[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        Char tempTradeHitTake = BitConverter.ToChar(tempBytesForChar, 0);

                        double tempTradeBidPrice = 0;
                        double tempTradeAskPrice = 0;
                        
                        // Mirrors the writer: 'H' means Hit with the quantity in the bid slot; any
                        // other side char means Take with the quantity in the ask slot.
                        if (tempTradeHitTake == tempHChar)
                        {
                            tempHitTake = csYieldData.HitTake.Hit;
                            tempTradeBidPrice = tempTradeQuantity;
                        }
                        else
                        {
                            tempHitTake = csYieldData.HitTake.Take;
                            tempTradeAskPrice = tempTradeQuantity;
                        }

                        csYieldData tempYieldDataPoint = new csYieldData(runCode, new DateTime(tempTimeStamp), 0, 0, 0, 0, tempTradePrice, tempTradeQuantity, tempTradeQuantity, tempTradeBidPrice, tempTradeAskPrice, tempHitTake);
                        tempTradeAndQuoteData.Add(tempYieldDataPoint);
                    }
                    else
                    {
                        // A non-'T' record is a 26-byte quote; the 24 bytes after its tag are
                        // skipped, so quotes from this format never appear in the result.
                        tempIndexOfByteToRead += 3 * tempNumBytesForLong;
                    }
                }
            }
            else if (filePath.StartsWith(csUtilities.rawTickDataFolderPath))
            {
                // Same record layout and handling as the spliced branch, selected by the raw tick
                // folder prefix instead.
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForChar; ++tempIndex2)
                    {
                        tempBytesForChar[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    Char tempChar = BitConverter.ToChar(tempBytesForChar, 0);
                    if (tempChar == tempTChar)
                    {
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempTradePrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempTradeQuantity = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForChar; ++tempIndex2)
                        {
                            tempBytesForChar[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        Char tempTradeHitTake = BitConverter.ToChar(tempBytesForChar, 0);

                        double tempTradeBidPrice = 0;
                        double tempTradeAskPrice = 0;

                        if (tempTradeHitTake == tempHChar)
                        {
                            tempHitTake = csYieldData.HitTake.Hit;
                            tempTradeBidPrice = tempTradeQuantity;
                        }
                        else
                        {
                            tempHitTake = csYieldData.HitTake.Take;
                            tempTradeAskPrice = tempTradeQuantity;
                        }

                        csYieldData tempYieldDataPoint = new csYieldData(runCode, new DateTime(tempTimeStamp), 0, 0, 0, 0, tempTradePrice, tempTradeQuantity, tempTradeQuantity, tempTradeBidPrice, tempTradeAskPrice, tempHitTake);
                        tempTradeAndQuoteData.Add(tempYieldDataPoint);
                    }
                    else
                    {
                        // Skips the remaining 24 bytes of a quote record, as in the spliced
                        // branch.
                        tempIndexOfByteToRead += 3 * tempNumBytesForLong;
                    }
                }
            }
            else if (filePath.Contains(csUtilities.orderBookFXBinaryStoragePath))
            {
                // Block framing: one leading byte (not examined), an 8-byte tick count, then
                // entries as long as the next byte is 'E'. A 9-byte header followed by two 14-byte
                // entries is 37 bytes and yields two records with the same stamp.
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    ++tempIndexOfByteToRead;
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                    DateTime tempTimeStampValue = new DateTime(tempTimeStamp);
                    // The first byte that is not 'E' is taken as the leading byte of the next
                    // block; the bounds test stops the loop cleanly when the file ends exactly
                    // after an entry.
                    while (tempIndexOfByteToRead < tempByteArray.LongLength
                        && tempByteArray[tempIndexOfByteToRead] == tempByteEChar)
                    {
                        ++tempIndexOfByteToRead;
                        // Side byte: 'B' means a bid entry, and every other value is handled as
                        // ask.
                        tempByteAskChar = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForInt[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        // Quantity is stored as a 4-byte int and widened to double; each entry is
                        // 'E' + side + 8-byte price + 4-byte quantity = 14 bytes.
                        double tempQuantity = BitConverter.ToInt32(tempBytesForInt, 0);

                        if (tempByteAskChar == tempByteBidChar)
                        {
                            tempHitTake = csYieldData.HitTake.Hit;
                            // Bid entries fill the bid price and size slots and are tagged Hit;
                            // ask entries fill the ask slots and are tagged Take, and no trade
                            // values are set.
                            csYieldData tempYieldDataPoint = new csYieldData(runCode, tempTimeStampValue, tempPrice, tempQuantity, 0, 0, 0, 0, 0, 0, 0, tempHitTake);
                            tempTradeAndQuoteData.Add(tempYieldDataPoint);
                        }
                        else
                        {
                            tempHitTake = csYieldData.HitTake.Take;
                            csYieldData tempYieldDataPoint = new csYieldData(runCode, tempTimeStampValue, 0, 0, tempPrice, tempQuantity, 0, 0, 0, 0, 0, tempHitTake);
                            tempTradeAndQuoteData.Add(tempYieldDataPoint);
                        }

                    }
                }
            }
            else if (filePath.Contains(csUtilities.iqFeedTimeAndSalesBinaryFolderPath)
                || filePath.Contains(csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath))
            {
                // Same block framing as above; each 'E' entry carries a price, a 4-byte quantity,
                // a side flag and four more bytes that are not decoded.
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    ++tempIndexOfByteToRead;
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                    DateTime tempTimeStampValue = new DateTime(tempTimeStamp);
                    while (tempIndexOfByteToRead < tempByteArray.LongLength 
                            && tempByteArray[tempIndexOfByteToRead] == tempByteEChar)
                    {
                        ++tempIndexOfByteToRead;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            // Only the first four bytes of the 8-byte buffer are overwritten;
                            // ToInt32 at offset 0 reads just those, so the leftover price bytes
                            // are ignored.
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempQuantity = BitConverter.ToInt32(tempBytesForLong, 0);

                        double tempTradeBidPrice = 0;
                        double tempTradeAskPrice = 0;

                        // The side flag is read in place without moving the cursor; 'H' means Hit,
                        // and any other byte means Take.
                        Boolean isHit = (tempByteArray[tempIndexOfByteToRead] == tempByteHChar);
                        
                        if (isHit)
                        {
                            tempHitTake = csYieldData.HitTake.Hit;
                            tempTradeBidPrice = tempQuantity;
                        }
                        else
                        {
                            tempHitTake = csYieldData.HitTake.Take;
                            tempTradeAskPrice = tempQuantity;
                        }
                        // Steps over the flag byte and the four bytes after it, so each entry
                        // spans 1 + 8 + 4 + 5 = 18 bytes.
                        tempIndexOfByteToRead += tempNumBytesForInt + 1;
                        csYieldData tempYieldDataPoint = new csYieldData(runCode, tempTimeStampValue, 0, 0, 0, 0, tempPrice, tempQuantity, tempQuantity, tempTradeBidPrice, tempTradeAskPrice, tempHitTake);
                        tempTradeAndQuoteData.Add(tempYieldDataPoint);
                    }
                }
            }
            else if (filePath.Contains(csUtilities.iqFeedLevel1BinaryStoragePath.Substring(1)))
            {
                // Blocks framed as above, each entry 47 bytes: 'E', type byte, 8-byte price, 4
                // skipped bytes, 4-byte quantity, 8-byte bid, 8-byte ask, 4-byte bid size, 4-byte
                // ask size, and 5 trailing bytes.
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    ++tempIndexOfByteToRead;
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                    DateTime tempTimeStampValue = new DateTime(tempTimeStamp);
                    while (tempIndexOfByteToRead < tempByteArray.LongLength
                        && tempByteArray[tempIndexOfByteToRead] == tempByteEChar)
                    {
                        ++tempIndexOfByteToRead;
                        // Type byte: 't' marks a trade, 0 marks an entry that is consumed but not
                        // returned, and any other value is handled as a quote update.
                        Byte tempByteChar2 = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        // Four bytes between the price and the quantity are skipped without being
                        // decoded.
                        tempIndexOfByteToRead += tempNumBytesForInt;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempQuantity = BitConverter.ToInt32(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempBidPriceValue = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempAskPriceValue = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempBidSize = BitConverter.ToInt32(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempAskSize = BitConverter.ToInt32(tempBytesForLong, 0);
                    
                        double tempTradeBidPrice = 0;
                        double tempTradeAskPrice = 0;
                        // A trade is Hit when it prints at or below the bid and Take at or above
                        // the ask. Inside the spread it is assigned to the nearer side, e.g. bid
                        // 100.00, ask 100.10: price 100.03 is 0.03 from the bid against 0.07 from
                        // the ask, so Hit; 100.07 is Take.
                        if (tempByteChar2 == tempByteTradeChar)
                        {
                            // Remembered so that later quote entries in this file report the
                            // latest trade price.
                            tempCarryOverTradePrice = tempPrice;
                            if (tempPrice <= tempBidPriceValue)
                            {
                                tempHitTake = csYieldData.HitTake.Hit;
                                tempTradeBidPrice = tempQuantity;
                            }
                            else if (tempPrice >= tempAskPriceValue)
                            {
                                tempHitTake = csYieldData.HitTake.Take;
                                tempTradeAskPrice = tempQuantity;
                            }
                            else if (tempPrice - tempBidPriceValue + epsylon < tempAskPriceValue - tempPrice)
                            {
                                tempHitTake = csYieldData.HitTake.Hit;
                                tempTradeBidPrice = tempQuantity;
                            }
                            else if (tempPrice - tempBidPriceValue - epsylon > tempAskPriceValue - tempPrice)
                            {
                                tempHitTake = csYieldData.HitTake.Take;
                                tempTradeAskPrice = tempQuantity;
                            }
                            else if (tempHitTake == csYieldData.HitTake.Hit)
                            {
                                tempHitTake = csYieldData.HitTake.Hit;
                                tempTradeBidPrice = tempQuantity;
                            }
                            else
                            {
                                tempHitTake = csYieldData.HitTake.Take;
                                tempTradeAskPrice = tempQuantity;
                            }
                        }
                        else
                        {
                            // A quote entry reports zero volume and the last trade price seen in
                            // this file; before any trade (carry still 0) the bid is used instead.
                            // The side is left as carried.
                            tempQuantity = 0;
                            tempPrice = tempCarryOverTradePrice;
                            if (tempPrice == 0)
                            {
                                tempPrice = tempBidPriceValue;
                            }
                        }
                        // Steps over the five trailing bytes, completing the 47-byte entry.
                        tempIndexOfByteToRead += tempNumBytesForInt + 1;
                        // Entries with a zero type byte have been read past but produce no record.
                        if (tempByteChar2 != tempByteNullChar)
                        {
                            csYieldData tempYieldDataPoint = new csYieldData(runCode, tempTimeStampValue, tempBidPriceValue, tempBidSize, tempAskPriceValue, tempAskSize, tempPrice, tempQuantity, tempQuantity, tempTradeBidPrice, tempTradeAskPrice, tempHitTake);
                            tempTradeAndQuoteData.Add(tempYieldDataPoint);
                        }
                    }
                }
            }
            else if (filePath.Contains(csUtilities.quareviaTimeAndSalesBinaryFolderPath))
            {
                // Unframed 21-byte records: 8-byte ticks, 8-byte price, 4-byte int quantity and a
                // 1-byte side flag ('H' means Hit).
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                    DateTime tempTimeStampValue = new DateTime(tempTimeStamp);
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    double tempPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                    {
                        tempBytesForInt[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    double tempQuantity = BitConverter.ToInt32(tempBytesForInt, 0);

                    double tempTradeBidPrice = 0;
                    double tempTradeAskPrice = 0;

                    Boolean isHit = (tempByteArray[tempIndexOfByteToRead] == tempByteHChar);

                    if (isHit)
                    {
                        tempHitTake = csYieldData.HitTake.Hit;
                        tempTradeBidPrice = tempQuantity;
                    }
                    else
                    {
                        tempHitTake = csYieldData.HitTake.Take;
                        tempTradeAskPrice = tempQuantity;
                    }
                    // Moves past the side flag, which was read in place above, so the cursor lands
                    // on the next record.
                    ++tempIndexOfByteToRead;
                    
                    csYieldData tempYieldDataPoint = new csYieldData(runCode, tempTimeStampValue, 0, 0, 0, 0, tempPrice, tempQuantity, tempQuantity, tempTradeBidPrice, tempTradeAskPrice, tempHitTake);
                    tempTradeAndQuoteData.Add(tempYieldDataPoint);

                }

            }
            else if (filePath.Contains(csUtilities.quareviaLevel1BinaryStoragePath.Substring(1)))
            {
                // These hold the latest bid, ask and trade across records, so each emitted record
                // is a snapshot of the book so far; the flags record whether each kind has been
                // seen yet.
                Boolean tempBidBoolean = false;
                Boolean tempAskBoolean = false;
                Boolean tempTradeBoolean = false;

                int tempBidSize = 0;
                int tempAskSize = 0;
                int tempTradeQuantity = 0;
                int tempTradeBidSize = 0;
                int tempTradeAskSize = 0;

                double tempTradePrice = 0;
                double tempBidPrice = 0;
                double tempAskPrice = 0;

                // Flag byte values in this format: 0 is an ask update, 1 is a bid update, and any
                // other value is a trade. Each record is 8-byte ticks, flag, 8-byte double and
                // 4-byte int, 21 bytes.
                Byte tempAsk = 0;
                Byte tempBid = 1;

                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                    DateTime tempTimeStampValue = new DateTime(tempTimeStamp);
                    Byte tempByteFlag = new Byte();
                    tempByteFlag = tempByteArray[tempIndexOfByteToRead];
                    ++tempIndexOfByteToRead;
                    if (tempByteFlag == tempAsk)
                    {
                        tempAskBoolean = true;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempAskPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempAskSize = BitConverter.ToInt32(tempBytesForLong, 0);
                        // A quote update clears the trade quantity and side sizes but keeps the
                        // last trade price, so records triggered by quotes carry that price with
                        // zero volume.
                        tempTradeQuantity = 0;
                        tempTradeAskSize = 0;
                        tempTradeBidSize = 0;
                    }
                    else if (tempByteFlag == tempBid)
                    {
                        tempBidBoolean = true;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempBidPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempBidSize = BitConverter.ToInt32(tempBytesForLong, 0);
                        tempTradeQuantity = 0;
                        tempTradeAskSize = 0;
                        tempTradeBidSize = 0;
                    }
                    else
                    {
                        // Any flag other than 0 or 1 is a trade; its price and quantity replace
                        // the stored ones.
                        tempTradeBoolean = true;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempTradePrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempTradeQuantity = BitConverter.ToInt32(tempBytesForLong, 0);
                        tempTradeBidSize = 0;
                        tempTradeAskSize = 0;
                        // Uses the same rules as the IQFeed Level-1 branch against the latest
                        // stored bid and ask. A trade seen before any quote is compared with a
                        // zero bid and ask, so a positive price is classed Take, and that side
                        // carries into later midpoint ties.
                        if (tempTradePrice <= tempBidPrice)
                        {
                            tempHitTake = csYieldData.HitTake.Hit;
                            tempTradeBidSize = tempTradeQuantity;
                        }
                        else if (tempTradePrice >= tempAskPrice)
                        {
                            tempHitTake = csYieldData.HitTake.Take;
                            tempTradeAskSize = tempTradeQuantity;
                        }
                        else if (tempTradePrice - tempBidPrice + epsylon < tempAskPrice - tempTradePrice)
                        {
                            tempHitTake = csYieldData.HitTake.Hit;
                            tempTradeBidSize = tempTradeQuantity;
                        }
                        else if (tempTradePrice - tempBidPrice - epsylon > tempAskPrice - tempTradePrice)
                        {
                            tempHitTake = csYieldData.HitTake.Take;
                            tempTradeAskSize = tempTradeQuantity;
                        }
                        else if (tempHitTake == csYieldData.HitTake.Hit)
                        {
                            tempHitTake = csYieldData.HitTake.Hit;
                            tempTradeBidSize = tempTradeQuantity;
                        }
                        else
                        {
                            tempHitTake = csYieldData.HitTake.Take;
                            tempTradeAskSize = tempTradeQuantity;
                        }
                    }
                    // A record is emitted for every update of any kind, but only once a bid, an
                    // ask and a trade have each been seen; earlier updates only fill the state.
                    if (tempBidBoolean)
                    {
                        if (tempAskBoolean)
                        {
                            if (tempTradeBoolean)
                            {
                                csYieldData tempYieldDataPoint = new csYieldData(runCode, tempTimeStampValue, tempBidPrice, tempBidSize, tempAskPrice, tempAskSize, tempTradePrice, tempTradeQuantity, tempTradeQuantity, tempTradeBidSize, tempTradeAskSize, tempHitTake);
                                tempTradeAndQuoteData.Add(tempYieldDataPoint);
                            }
                        }
                    }
                }
            }
            // Empty when the path matched no branch or the file held no decodable records.
            return tempTradeAndQuoteData;
        }

         /// <summary>
         /// Builds the file path for one trading day and ticker, then delegates to the path-based
         /// reader. For futures it uses the most liquid expiry, shifted for "ED" run codes.
         /// </summary>
         public List<csYieldData> GetDataFromTickFilesBinaryData(DateTime date, String runCode, String initialFilePath)
        {
            String tempFilePath = "";
            // Folder parts are not zero-padded: month 3 and day 7 give "3\7", not "03\07".
            // initialFilePath is concatenated directly, so it must already end with a separator.
            String tempDateFolderString = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
            String tempDateFolderString2 = initialFilePath + tempDateFolderString + "\\";
            String tempRunCodeInitial = csExchangeRules.WelvalixRunCodeToTickFilesRunCodeInitial(runCode);

            // Non-futures files are named by the ticker initial alone; futures also get an expiry
            // extension from DateToTickerExtension.
            if (!csExchangeRules.IsFuturesContract(tempRunCodeInitial))
            {
                tempFilePath = tempDateFolderString2 + tempRunCodeInitial + ".bin";
            }
            else
            {
                DateTime mostLikelyExpiryMonth = csExchangeRules.MostLiquidExpiryMonth(tempRunCodeInitial, date);
                // For "ED" run codes the text after the first two characters is the strip
                // position. "ED1" keeps the most liquid expiry and "ED3" moves it 3 × (3 − 1) = 6
                // months later. A bare "ED" leaves an empty string, and Convert.ToInt32 throws on
                // it.
                if (runCode.ToUpper().StartsWith("ED"))
                {
                    int stripPosition = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
                    mostLikelyExpiryMonth = mostLikelyExpiryMonth.AddMonths(3 * (stripPosition - 1));
                }
                string tempExpiryStringExtension = csExchangeRules.DateToTickerExtension(mostLikelyExpiryMonth);
                tempFilePath = tempDateFolderString2 + tempRunCodeInitial + tempExpiryStringExtension + ".bin";
            }
            // The date is passed on so the reader can apply its drive-letter rule; the folder in
            // tempFilePath decides which decoder runs.
            return GetDataFromTickFilesBinaryData(tempFilePath, date);
        }

         /// <summary>
         /// Same path rules as the overload above; the flag only decides whether the result goes
         /// through FilterOutNonLastQualifiedTrades.
         /// </summary>
         public List<csYieldData> GetDataFromTickFilesBinaryData(DateTime date, String runCode, String initialFilePath, Boolean filterOutNonLastQualifiedTrades)
         {
             String tempFilePath = "";
             String tempDateFolderString = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
             String tempDateFolderString2 = initialFilePath + tempDateFolderString + "\\";
             String tempRunCodeInitial = csExchangeRules.WelvalixRunCodeToTickFilesRunCodeInitial(runCode);

             if (!csExchangeRules.IsFuturesContract(tempRunCodeInitial))
             {
                 tempFilePath = tempDateFolderString2 + tempRunCodeInitial + ".bin";
             }
             else
             {
                 DateTime mostLikelyExpiryMonth = csExchangeRules.MostLiquidExpiryMonth(tempRunCodeInitial, date);
                 if (runCode.ToUpper().StartsWith("ED"))
                 {
                     int stripPosition = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
                     mostLikelyExpiryMonth = mostLikelyExpiryMonth.AddMonths(3 * (stripPosition - 1));
                 }
                 string tempExpiryStringExtension = csExchangeRules.DateToTickerExtension(mostLikelyExpiryMonth);
                 tempFilePath = tempDateFolderString2 + tempRunCodeInitial + tempExpiryStringExtension + ".bin";
             }
             if (!filterOutNonLastQualifiedTrades)
             {
                 return GetDataFromTickFilesBinaryData(tempFilePath, date);
             }
             else
             {
                 return FilterOutNonLastQualifiedTrades(GetDataFromTickFilesBinaryData(tempFilePath, date));
             }
         }

        /// <summary>
        /// Like the run-code overload, except that expirationInfo chooses the futures expiry and
        /// there is no "ED" strip shift.
        /// </summary>
        public List<csYieldData> GetDataFromTickFilesBinaryData(DateTime date, String runCode, String initialFilePath, String expirationInfo)
        {
            String tempFilePath = "";
            String tempDateFolderString = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
            String tempDateFolderString2 = initialFilePath + tempDateFolderString + "\\";
            String tempRunCodeInitial = csExchangeRules.WelvalixRunCodeToTickFilesRunCodeInitial(runCode);
            
            if (!csExchangeRules.IsFuturesContract(tempRunCodeInitial))
            {
                tempFilePath = tempDateFolderString2 + tempRunCodeInitial + ".bin";
            }
            else
            {
                DateTime expiryMonth;
                // Longer than two characters: "Volume" uses the MostLiquidExpiryMonth overload
                // that also takes initialFilePath, and any other such string uses the two-argument
                // one. Two characters or fewer must be an integer n, so "2" selects the second
                // expiry through NthExpiryMonth.
                if (expirationInfo.Length > 2)
                {
                    if (expirationInfo == "Volume")
                    {
                        expiryMonth = csExchangeRules.MostLiquidExpiryMonth(tempRunCodeInitial, date,initialFilePath);
                    }
                    else
                    {
                        expiryMonth = csExchangeRules.MostLiquidExpiryMonth(tempRunCodeInitial, date);
                    }
                }
                
                else
                {
                    // A non-numeric or empty short string throws in Convert.ToInt32, and nothing
                    // here catches it.
                    expiryMonth = csExchangeRules.NthExpiryMonth(tempRunCodeInitial, date, Convert.ToInt32(expirationInfo));
                }
                string tempExpiryStringExtension = csExchangeRules.DateToTickerExtension(expiryMonth);
                tempFilePath = tempDateFolderString2 + tempRunCodeInitial + tempExpiryStringExtension + ".bin";
            }
            return GetDataFromTickFilesBinaryData(tempFilePath, date);
        }

        /// <summary>
        /// Combines the expirationInfo path rules with the optional pass through
        /// FilterOutNonLastQualifiedTrades.
        /// </summary>
        public List<csYieldData> GetDataFromTickFilesBinaryData(DateTime date, String runCode, String initialFilePath, String expirationInfo, Boolean filterOutNonLastQualifiedTrades)
        {
            String tempFilePath = "";
            String tempDateFolderString = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
            String tempDateFolderString2 = initialFilePath + tempDateFolderString + "\\";
            String tempRunCodeInitial = csExchangeRules.WelvalixRunCodeToTickFilesRunCodeInitial(runCode);

            if (!csExchangeRules.IsFuturesContract(tempRunCodeInitial))
            {
                tempFilePath = tempDateFolderString2 + tempRunCodeInitial + ".bin";
            }
            else
            {
                DateTime expiryMonth;
                if (expirationInfo.Length > 2)
                {
                    if (expirationInfo == "Volume")
                    {
                        expiryMonth = csExchangeRules.MostLiquidExpiryMonth(tempRunCodeInitial, date, initialFilePath);
                    }
                    else
                    {
                        expiryMonth = csExchangeRules.MostLiquidExpiryMonth(tempRunCodeInitial, date);
                    }
                }
                else
                {
                    expiryMonth = csExchangeRules.NthExpiryMonth(tempRunCodeInitial, date, Convert.ToInt32(expirationInfo));
                }
                string tempExpiryStringExtension = csExchangeRules.DateToTickerExtension(expiryMonth);
                tempFilePath = tempDateFolderString2 + tempRunCodeInitial + tempExpiryStringExtension + ".bin";
            }
            if (!filterOutNonLastQualifiedTrades)
            {
                return GetDataFromTickFilesBinaryData(tempFilePath, date);
            }
            else
            {
                return FilterOutNonLastQualifiedTrades(GetDataFromTickFilesBinaryData(tempFilePath, date));
            }
        }

        /// <summary>
        /// Returns the same list object it is given, with no records removed, so both flag values
        /// of the overloads produce the same contents.
        /// </summary>
        public static List<csYieldData> FilterOutNonLastQualifiedTrades(List<csYieldData> data)
        {
            return data;
        }

        /// <summary>
        /// Decodes a Level-2 binary file into csLevel2Update entries in file order. The IQFeed
        /// layout is block-framed; the Quarevia layout is a flat run of 22-byte records.
        /// </summary>
        public List<csLevel2Update> GetLevel2UpdatesFromBinaryData(String filePath, DateTime date)
        {
            List<csLevel2Update> tempLevel2UpdateList = new List<csLevel2Update>();
            
            // Unlike the Level-1 reader, the first character of every path is replaced here, with
            // "D" strictly before backupDriveLetterFromDtoFChangeDate and "F" otherwise.
            if (date < csUtilities.backupDriveLetterFromDtoFChangeDate)
            {
                filePath = "D" + filePath.Substring(1);
            }
            else
            {
                filePath = "F" + filePath.Substring(1);
            }

           // The whole file is read into memory; as in the Level-1 reader, a truncated record
           // makes an index throw out of this method.
           Byte[] tempByteArray = csIO.ReadBinaryFile(filePath);
            int tempNumBytesForLong = 8;
            int tempNumBytesForInt = 4;

            int tempIndexOfByteToRead = 0;
            int tempIndex2 = 0;
            Byte[] tempBytesForLong = new Byte[tempNumBytesForLong];

            ASCIIEncoding tempEncoding = new ASCIIEncoding();
            Byte tempByteEChar = tempEncoding.GetBytes("E")[0];

            // The configured path is matched from its second character on, so the character
            // replaced above does not prevent the match.
            if (filePath.Contains(csUtilities.iqFeedLevel2BinaryStoragePath.Substring(1)))
            {
                // Blocks are framed like the Level-1 files: one skipped byte, 8-byte ticks, then
                // 26-byte entries starting with 'E'. After 'E' come the level byte, the 8-byte bid
                // and ask and the 4-byte bid and ask sizes, as csDatabaseRelated.IQFeedLevel2Files.cs writes
                // them; the side, price, quantity, level and update type names below stand for
                // those five fields in that order.
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    ++tempIndexOfByteToRead;
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                    DateTime tempTimeStampValue = new DateTime(tempTimeStamp);
                    // Every entry in a block shares the block's timestamp; the first byte that is
                    // not 'E' starts the next block.
                    while (tempIndexOfByteToRead < tempByteArray.LongLength
                            && tempByteArray[tempIndexOfByteToRead] == tempByteEChar)
                    {
                        ++tempIndexOfByteToRead;
                        // The stored level (MD01 is 1) is shifted down by one to the zero-based depth.
                        // A stored 0 wraps to 255 through the byte cast.
                        Byte tempByteSide =(byte)(tempByteArray[tempIndexOfByteToRead] - 1);
                        ++tempIndexOfByteToRead;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        double tempQuantity = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        int tempLevel = BitConverter.ToInt32(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        int tempUpdateType = BitConverter.ToInt32(tempBytesForLong, 0);
                       
                        // The five decoded values are passed in the order they were read; each
                        // entry becomes one update.
                        csLevel2Update tempLevel2UpdatePoint = new csLevel2Update(tempTimeStampValue, tempByteSide, tempPrice, tempQuantity, tempLevel, tempUpdateType);
                        tempLevel2UpdateList.Add(tempLevel2UpdatePoint);
                    }
                }
            }
            else if (filePath.Contains(csUtilities.quareviaLevel2BinaryStoragePath.Substring(1)))
            {
                // Reset at the top of every record, so fields that a record kind does not carry
                // are reported as 0.
                double tempQuantity = 0;
                double tempPrice = 0;
                int tempLevel = 0;
                int tempUpdateType = 0;
                
                Byte tempByteSide = 0;
                Byte tempBid = 1;
                
                while (tempIndexOfByteToRead < tempByteArray.LongLength)
                {
                    tempQuantity = 0;
                    tempPrice = 0;
                    tempLevel = 0;
                    tempUpdateType = 0;
                    tempByteSide = 0;
         
                    for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                    {
                        tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                    }
                    long tempTimeStamp = BitConverter.ToInt64(tempBytesForLong, 0);
                    DateTime tempTimeStampValue = new DateTime(tempTimeStamp);
                    
                    // The byte after the timestamp chooses the record form: 1 gives side, price
                    // and level; anything else gives side, quantity and update type. Both forms
                    // are 8 + 1 + 1 + 8 + 4 = 22 bytes.
                    if (tempByteArray[tempIndexOfByteToRead] == tempBid)
                    {
                        tempQuantity = 0;
                        tempUpdateType = 0;
                        ++tempIndexOfByteToRead;
                        // The side byte is stored as read, without the minus-one shift the IQFeed
                        // branch applies.
                        tempByteSide = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                        
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempPrice = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempLevel = BitConverter.ToInt32(tempBytesForLong, 0);
                        csLevel2Update tempLevel2UpdatePoint = new csLevel2Update(tempTimeStampValue, tempByteSide, tempPrice, tempQuantity, tempLevel, tempUpdateType);
                        tempLevel2UpdateList.Add(tempLevel2UpdatePoint);
                    }
                    else
                    {
                        tempPrice = 0;
                        tempLevel = 0;
                        ++tempIndexOfByteToRead;
                        tempByteSide = tempByteArray[tempIndexOfByteToRead];
                        ++tempIndexOfByteToRead;
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForLong; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        // In this form the 8-byte double is the quantity and the int is the update
                        // type, while price and level stay 0.
                        tempQuantity = BitConverter.ToDouble(tempBytesForLong, 0);
                        for (tempIndex2 = 0; tempIndex2 < tempNumBytesForInt; ++tempIndex2)
                        {
                            tempBytesForLong[tempIndex2] = tempByteArray[tempIndexOfByteToRead];
                            ++tempIndexOfByteToRead;
                        }
                        tempUpdateType = BitConverter.ToInt32(tempBytesForLong, 0);
                        csLevel2Update tempLevel2UpdatePoint = new csLevel2Update(tempTimeStampValue, tempByteSide, tempPrice, tempQuantity, tempLevel, tempUpdateType);
                        tempLevel2UpdateList.Add(tempLevel2UpdatePoint);
                    }
                }
            }
            // Empty when neither Level-2 path matched or the file held no records.
            return tempLevel2UpdateList;
        }
    }
}
