/*
 * Rebuilds a two-sided order book from a binary file of timestamped snapshots for one run code and
 * date, and turns each snapshot into a csOHLCData record. OBFXTickData loads the whole file
 * through csIO.ReadBinaryFile and scans it twice. The first pass replays updates only until both
 * sides hold more than one level with positive volume, then keeps the top bid as a reference
 * price. The second pass replays the file from the start, keeps only prices in a fixed band around
 * that reference, and sums each side's volume changes within a configurable depth of the best
 * price. The price ladders persist from one snapshot to the next, while the totals and update
 * counts restart at zero after each record is emitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using DataAccess;
using System.Data.Common;


namespace TradingRelated
{
    public partial class csBackTest : csStatisticsMath
    {
        int tradeIdForTest;
        int orderIdForTest;
        object lockTest = new object();


        public csBackTest ()
        { }
        public void TempTestPrices15(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices16(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices17(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices18(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices19(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices20(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices21(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices22(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices23(DateTime startDate, DateTime endDate, string yieldType)
        { }
        public void TempTestPrices24(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices25(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices26(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices27(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices28(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices29(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices30(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices31(DateTime startDate, DateTime endDate, string initialTicker, string sourceDataInitialFilePath)
        { }
        public void TempTestPrices32(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices33(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices34(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices35(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public void TempTestPrices36(DateTime startDate, DateTime endDate, string initialTicker)
        { }
        public List<csOHLCData> OBFXTickData(string runCode, 
                                                                            DateTime date, 
                                                                            double obfxMFSIDepthInPips, 
                                                                            int timeIntervalInMinutes)
        {
            // The path is the order book binary folder, then the date's subdirectory extension
            // from csUtilities, then the run code with a ".bin" suffix.
            string filePath = csUtilities.orderBookFXBinaryFolderPath +
                                                 csUtilities.GetDateDirectoryExtension(date) +
                                                 runCode + ".bin";

            List<csOHLCData> ohlcData = new List<csOHLCData>();
            // The whole file is held in memory as one array. Both passes index into it through the
            // same counter variable, which is reset between them.
            byte[] byteArray = csIO.ReadBinaryFile(filePath);

            // An empty file yields an empty list rather than an error, so callers must be ready to
            // receive zero records.
            if (byteArray.LongLength == 0)
            {
                return ohlcData;
            }

            // Bid ladder: index 0 holds the highest bid and each following index is one price step
            // lower. bidVolumes runs parallel to it, with zero for levels that were created only
            // to fill a gap.
            List<double> bidPrices = new List<double>(); // For order book depth.
            // Ask ladder: the mirror of the bid ladder. Index 0 holds the lowest ask and each
            // following index is one step higher, with askVolumes running parallel to it.
            List<double> askPrices = new List<double>(); // For order book depth.
            List<double> bidVolumes = new List<double>(); // For order book depth.
            List<double> askVolumes = new List<double>(); // For order book depth.

            // The first record's start time is the date parsed from the file path, truncated to
            // midnight. Every later record starts at the previous snapshot's timestamp instead.
            DateTime date2 = csDatabaseRelated.GetDateFromSourcePath(filePath).Date;


            // These totals collect each side's net volume change within orderBookDepth of the best
            // price. They are zeroed after every record in the second pass, so each record carries
            // only that snapshot's change.
            double totalBaseCurrencyBidTradeAmountsPerDate = 0;
            double totalBaseCurrencyAskTradeAmountsPerDate = 0;

            // These count updates that moved a total within the depth band. They are reset per
            // snapshot, like the totals.
            int totalNumberOfBidQuotesPerDate = 0;
            int totalNumberOfAskQuotesPerDate = 0;
            int numberOfBytesPerDouble = 8;
            int counter = 0;
            int count = 0;
            byte[] dbuffer = new byte[numberOfBytesPerDouble];

            // The price step used for ladder indexing, gap filling and tolerances. A runCode
            // containing "JPY" selects 0.001 and any other code selects 0.00001.
            double onePipInDecimail = 0;
            double onePipInDecimailEURUSD = 0.00001;
            double onePipInDecimailUSDJPY = 0.001;
            
            if (runCode.Contains("JPY"))
            {
                onePipInDecimail = onePipInDecimailUSDJPY;
            }
            else
            {
                onePipInDecimail = onePipInDecimailEURUSD;
            }
            // Half a step absorbs floating point error when two prices should land on the same
            // level. For a step of 0.00001 this is 0.000005.
            double depthTolerance = onePipInDecimail / 2;

            // The depth is the requested figure times ten steps, plus the tolerance. For a depth
            // of 5 on a non-JPY code: 5 * 0.00001 * 10 + 0.000005 = 0.000505, so a bid counts
            // toward the totals only above bidPrices[0] - 0.000505.
            double orderBookDepth = obfxMFSIDepthInPips*onePipInDecimail*10 + depthTolerance;
            
            var enc = new System.Text.ASCIIEncoding();
            // Side byte "B" drives the bid ladder. In the branches below, any other side byte, "A"
            // included, drives the ask ladder. "E" marks the start of each update record inside a
            // snapshot.
            byte orderTypeQuote = enc.GetBytes("B")[0];
            byte orderTypeBid = enc.GetBytes("A")[0];
            byte orderTypeBinaryDataStart = enc.GetBytes("E")[0];
            byte orderType = orderTypeBid;

            // This stays 0 if the first pass never finds both sides populated. The second pass's
            // price band is then centred on zero.
            double firstBidQuote = 0;
            double firstQuoteValue;
            double firstVolumeValue;
            int bidArrayIndex;
            int askArrayIndex;
            double currentBidPrice;
            double[] missingBidPrices;
            int missingBidArrayIndex;
            double[] missingBidVolumes;
            double currentAskPrice;
            double[] missingAskPrices;
            int missingAskArrayIndex;
            double[] missingAskVolumes;

            int numOfRemovalQuotesB;
            int numOfRemovalQuotesA;
            int totalNumberOfBidQuotesToCompute;
            int totalNumberOfAskQuotesToCompute;

            // Process until we first have the okay conditions for the order book depth.
            while (counter < byteArray.LongLength)
            {
                // Each snapshot starts with one byte that is skipped, then an 8-byte timestamp.
                // Any number of 14-byte updates follow: an 'E' marker, a side byte, an 8-byte
                // price and a 4-byte int volume.
                counter++;
                count = 0; // Reset the count.

                // Get the date.
                while (count < numberOfBytesPerDouble)
                {
                    // In this first pass the timestamp bytes are copied only to move counter past
                    // them. They are never converted.
                    dbuffer[count] = byteArray[counter];
                    count++;
                    counter++;
                }

                // Updates continue while the next byte is "E". Any other byte ends the snapshot,
                // and the outer loop's counter++ skips it as the next snapshot's leading byte.
                while (counter < byteArray.LongLength &&
                    byteArray[counter] == orderTypeBinaryDataStart)
                {
                    counter++;
                    orderType = byteArray[counter];
                    counter++;
                    
                    count = 0; // Reset the count.

                    while (count < numberOfBytesPerDouble)
                    {
                        dbuffer[count] = byteArray[counter];
                        count++;
                        counter++;
                    }

                    // BitConverter decodes the price in the machine's byte order. The volume that
                    // follows reuses the first four bytes of the same buffer.
                    firstQuoteValue = BitConverter.ToDouble(dbuffer, 0);

                    count = 0; // Reset the count.
                    while (count < sizeof(int))
                    {
                        dbuffer[count] = byteArray[counter];
                        count++;
                        counter++;
                    }

                    // ToInt32 reads only the first four buffer bytes, so the leftover price bytes
                    // in positions 4 to 7 have no effect. Volumes are therefore whole numbers
                    // stored as doubles.
                    firstVolumeValue = BitConverter.ToInt32(dbuffer, 0);

                    // This first pass repeats the ladder logic of the second pass but keeps no
                    // counts and trims no empty levels. Its totals are discarded once the
                    // reference price is found.
                    if (orderType == orderTypeQuote)
                    {
                        // bidArrayIndex first holds the ladder length. The branches below reuse it
                        // as an index into the ladder.
                        bidArrayIndex = bidPrices.Count;

                        if (firstVolumeValue > 0)
                        {
                            // The first positive bid seeds an empty ladder with a single level.
                            if (bidArrayIndex == 0)
                            {
                                bidPrices.Add(firstQuoteValue);
                                bidVolumes.Add(firstVolumeValue);
                                totalBaseCurrencyBidTradeAmountsPerDate += firstVolumeValue;
                            }
                            else if (firstQuoteValue > (bidPrices[0] + depthTolerance))
                            {
                                // Add more bid quotes at the front of the array.
                                currentBidPrice = firstQuoteValue;
                                // The new bid is above the top, so the gap is filled in steps.
                                // With top 1.10000 and new bid 1.10003, round(0.00003 / 0.00001) =
                                // 3 levels (1.10003, 1.10002, 1.10001) go in front. Only the first
                                // level carries the volume, which keeps each index equal to its
                                // step count below the top.
                                missingBidPrices = new double[Convert.ToInt32(Math.Round((firstQuoteValue - bidPrices[0]) / (onePipInDecimail), 0))];

                                for (missingBidArrayIndex = 0; missingBidArrayIndex < missingBidPrices.Length; missingBidArrayIndex++)
                                {
                                    missingBidPrices[missingBidArrayIndex] = currentBidPrice;
                                    currentBidPrice = currentBidPrice - onePipInDecimail;
                                }

                                missingBidVolumes = new double[missingBidPrices.Length];
                                missingBidVolumes[0] = firstVolumeValue;

                                bidPrices.InsertRange(0, missingBidPrices);
                                bidVolumes.InsertRange(0, missingBidVolumes);
                                totalBaseCurrencyBidTradeAmountsPerDate += firstVolumeValue;
                            }
                            else if (firstQuoteValue < (bidPrices[bidArrayIndex - 1] - depthTolerance))
                            {
                                // Add new quotes at the end of the array.
                                currentBidPrice = firstQuoteValue;
                                // The new bid is below the last level, so the ladder extends
                                // downward. With last 1.10000 and new 1.09997, the 3 new levels
                                // fill from the end upward as 1.09999, 1.09998, 1.09997, and only
                                // the last one carries the volume.
                                missingBidPrices = new double[Convert.ToInt32(Math.Round((bidPrices[bidArrayIndex - 1] - firstQuoteValue) / (onePipInDecimail), 0))];

                                for (missingBidArrayIndex = missingBidPrices.Length - 1; missingBidArrayIndex >= 0; missingBidArrayIndex--)
                                {
                                    missingBidPrices[missingBidArrayIndex] = currentBidPrice;
                                    currentBidPrice = currentBidPrice + onePipInDecimail;
                                }

                                missingBidVolumes = new double[missingBidPrices.Length];
                                missingBidVolumes[missingBidPrices.Length - 1] = firstVolumeValue;

                                bidPrices.AddRange(missingBidPrices);
                                bidVolumes.AddRange(missingBidVolumes);
                                // A level added at the bottom counts toward the total only if it
                                // lies within orderBookDepth of the top bid.
                                if (firstQuoteValue > (bidPrices[0] - orderBookDepth))
                                {
                                    totalBaseCurrencyBidTradeAmountsPerDate += firstVolumeValue;
                                }
                            }
                            else
                            {
                                // The price falls inside the ladder, so its index is its step
                                // count below the top. The new volume replaces the old one, which
                                // is why the total moves by the difference.
                                bidArrayIndex = Convert.ToInt32(Math.Round((bidPrices[0] - firstQuoteValue) / (onePipInDecimail), 0));
                                if (firstQuoteValue > (bidPrices[0] - orderBookDepth))
                                {
                                    totalBaseCurrencyBidTradeAmountsPerDate += (firstVolumeValue - bidVolumes[bidArrayIndex]);
                                }
                                bidVolumes[bidArrayIndex] = firstVolumeValue;
                            }

                            

                            // A positive bid crosses every ask from the front whose price is at or
                            // below it, within tolerance. Those asks are removed, and their
                            // volumes are subtracted from the ask total whatever their depth.
                            askArrayIndex = askPrices.Count;
                            numOfRemovalQuotesB = 0;
                            for (count = 0; count < askArrayIndex; count++)
                            {
                                if (!(firstQuoteValue > (askPrices[count] - depthTolerance)))
                                {
                                    break;
                                }
                                else
                                {
                                    totalBaseCurrencyAskTradeAmountsPerDate -= askVolumes[count];
                                    numOfRemovalQuotesB = count + 1;
                                }
                            }

                            if (numOfRemovalQuotesB > 0)
                            {
                                askPrices.RemoveRange(0, numOfRemovalQuotesB);
                                askVolumes.RemoveRange(0, numOfRemovalQuotesB);
                            }
                        }
                        else
                        {
                            // Updates with zero or negative volume only change a level that
                            // already lies within the ladder's range. In this pass the level stays
                            // in the ladder with its new volume.
                            if (bidArrayIndex > 0)
                            {
                                if (firstQuoteValue > (bidPrices[bidArrayIndex - 1] - depthTolerance) &&
                                firstQuoteValue < (bidPrices[0] + depthTolerance))
                                {
                                    // askArrayIndex is reused here as an index into the bid
                                    // ladder: the update's step count below the top bid.
                                    askArrayIndex = Convert.ToInt32(Math.Round((bidPrices[0] - firstQuoteValue) / (onePipInDecimail), 0));
                                    if (firstQuoteValue > (bidPrices[0] - orderBookDepth))
                                    {
                                        totalBaseCurrencyBidTradeAmountsPerDate += (firstVolumeValue - bidVolumes[askArrayIndex]);
                                    }
                                    bidVolumes[askArrayIndex] = firstVolumeValue;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The ask side mirrors the bid logic with the directions flipped. The
                        // front is the lowest price, and gaps are filled in ascending steps.
                        askArrayIndex = askPrices.Count;

                        if (firstVolumeValue > 0)
                        {
                            if (askArrayIndex == 0)
                            {
                                askPrices.Add(firstQuoteValue);
                                askVolumes.Add(firstVolumeValue);
                                totalBaseCurrencyAskTradeAmountsPerDate += firstVolumeValue;
                            } 
                            else if (firstQuoteValue < (askPrices[0] - depthTolerance))
                            {
                                // Add more ask quotes at the front of the array.
                                currentAskPrice = firstQuoteValue;
                                // With front 1.10010 and new ask 1.10008, 2 levels (1.10008,
                                // 1.10009) go in front. The volume sits on the first of them.
                                missingAskPrices = new double[Convert.ToInt32(Math.Round((askPrices[0] - firstQuoteValue) / (onePipInDecimail), 0))];

                                for (missingAskArrayIndex = 0; missingAskArrayIndex < missingAskPrices.Length; missingAskArrayIndex++)
                                {
                                    missingAskPrices[missingAskArrayIndex] = currentAskPrice;
                                    currentAskPrice = currentAskPrice + onePipInDecimail;
                                }

                                missingAskVolumes = new double[missingAskPrices.Length];
                                missingAskVolumes[0] = firstVolumeValue;

                                askPrices.InsertRange(0, missingAskPrices);
                                askVolumes.InsertRange(0, missingAskVolumes);
                                totalBaseCurrencyAskTradeAmountsPerDate += firstVolumeValue;
                            } 
                            else if (firstQuoteValue > (askPrices[askArrayIndex - 1] + depthTolerance))
                            {
                                // Add new quotes at the end of the array.
                                currentAskPrice = firstQuoteValue;
                                // The ask is above the highest level, so the ladder extends
                                // upward. The gap levels are filled from the end downward, and
                                // only the new top price carries the volume.
                                missingAskPrices = new double[Convert.ToInt32(Math.Round((firstQuoteValue - askPrices[askArrayIndex - 1]) / (onePipInDecimail), 0))];

                                for (missingAskArrayIndex = missingAskPrices.Length - 1; missingAskArrayIndex >= 0; missingAskArrayIndex--)
                                {
                                    missingAskPrices[missingAskArrayIndex] = currentAskPrice;
                                    currentAskPrice = currentAskPrice - onePipInDecimail;
                                }

                                missingAskVolumes = new double[missingAskPrices.Length];
                                missingAskVolumes[missingAskPrices.Length - 1] = firstVolumeValue;

                                askPrices.AddRange(missingAskPrices);
                                askVolumes.AddRange(missingAskVolumes);
                                if (firstQuoteValue < (askPrices[0] + orderBookDepth))
                                {
                                    totalBaseCurrencyAskTradeAmountsPerDate += firstVolumeValue;
                                }
                            }
                            else
                            {
                                // bidArrayIndex is reused here as an index into the ask ladder:
                                // the update's step count above the lowest ask.
                                bidArrayIndex = Convert.ToInt32(Math.Round((firstQuoteValue - askPrices[0]) / (onePipInDecimail), 0));

                                if (firstQuoteValue < (askPrices[0] + orderBookDepth))
                                {
                                    totalBaseCurrencyAskTradeAmountsPerDate += (firstVolumeValue - askVolumes[bidArrayIndex]);
                                }
                                askVolumes[bidArrayIndex] = firstVolumeValue;
                            }

                            

                            // A positive ask removes bids from the front whose price is at or
                            // above it, within tolerance, and subtracts their volumes from the bid
                            // total.
                            bidArrayIndex = bidPrices.Count;
                            numOfRemovalQuotesA = 0;
                            for (count = 0; count < bidArrayIndex; count++)
                            {
                                if (!(firstQuoteValue < (bidPrices[count] + depthTolerance)))
                                {
                                    break;
                                }
                                else
                                {
                                    totalBaseCurrencyBidTradeAmountsPerDate -= bidVolumes[count];
                                    numOfRemovalQuotesA = count + 1;
                                }
                            }

                            if (numOfRemovalQuotesA > 0)
                            {
                                bidPrices.RemoveRange(0, numOfRemovalQuotesA);
                                bidVolumes.RemoveRange(0, numOfRemovalQuotesA);
                            }
                        }
                        else
                        {
                            if (askArrayIndex > 0)
                            {
                                if (firstQuoteValue < (askPrices[askArrayIndex - 1] + depthTolerance) &&
                                    firstQuoteValue > (askPrices[0] - depthTolerance))
                                {
                                    // bidArrayIndex again indexes the ask ladder. The update must
                                    // lie between the lowest and highest ask to be applied.
                                    bidArrayIndex = Convert.ToInt32(Math.Round((firstQuoteValue - askPrices[0]) / (onePipInDecimail), 0));
                                    if (firstQuoteValue < (askPrices[0] + orderBookDepth))
                                    {
                                        totalBaseCurrencyAskTradeAmountsPerDate += (firstVolumeValue - askVolumes[bidArrayIndex]);
                                    }
                                    askVolumes[bidArrayIndex] = firstVolumeValue;
                                }
                            }
                        }
                    }
                }

                // The first pass stops at the first snapshot where each side has more than one
                // level and more than one level with positive volume. The top bid at that point
                // becomes the reference. If the file ends first, firstBidQuote stays 0.
                if (bidPrices.Count > 1 && askPrices.Count > 1)
                {
                    totalNumberOfBidQuotesToCompute = 0;
                    for (count = 0; count < bidVolumes.Count; count++)
                    {
                        if (bidVolumes[count] > 0)
                        {
                            totalNumberOfBidQuotesToCompute++;
                        }
                    }

                    totalNumberOfAskQuotesToCompute = 0;
                    for (count = 0; count < askVolumes.Count; count++)
                    {
                        if (askVolumes[count] > 0)
                        {
                            totalNumberOfAskQuotesToCompute++;
                        }
                    }

                    if (totalNumberOfBidQuotesToCompute > 1 && totalNumberOfAskQuotesToCompute > 1)
                    {
                        firstBidQuote = bidPrices[0];
                        break;
                    }
                }
            }

            // The second pass restarts from the first byte with empty ladders and zero totals.
            // Nothing from the first pass carries over except firstBidQuote.
            counter = 0;
            count = 0; // Reset the count.
            dbuffer = new byte[numberOfBytesPerDouble];
            bidPrices.Clear();
            askPrices.Clear();
            bidVolumes.Clear();
            askVolumes.Clear();
            totalBaseCurrencyBidTradeAmountsPerDate = 0;
            totalBaseCurrencyAskTradeAmountsPerDate = 0;
            // The band spans 5000 steps on each side of the reference: 0.05 for a non-JPY code
            // (reference 1.10000 gives 1.05000 to 1.15000) and 5 for a JPY code.
            double bidAskSpread = firstBidQuote - onePipInDecimail * 10 * 500;
            double askBidSpread = firstBidQuote + onePipInDecimail * 10 * 500;

            double quoteValue2;
            double volumeValue2;
            long ticks2;
            DateTime currentTime;

            while (counter < byteArray.LongLength)
            {
                counter++;
                count = 0; // Reset the count.

                // Get the date.
                while (count < numberOfBytesPerDouble)
                {
                    dbuffer[count] = byteArray[counter];
                    count++;
                    counter++;
                }

                // The snapshot timestamp is stored as DateTime ticks in 8 bytes. It ends this
                // snapshot's record and starts the next one.
                ticks2 = BitConverter.ToInt64(dbuffer, 0);
                currentTime = new DateTime(ticks2);

                while (counter < byteArray.LongLength &&
                    byteArray[counter] == orderTypeBinaryDataStart)
                {
                    counter++;
                    orderType = byteArray[counter];
                    counter++;
                    
                    count = 0; // Reset the count.

                    while (count < numberOfBytesPerDouble)
                    {
                        dbuffer[count] = byteArray[counter];
                        count++;
                        counter++;
                    }

                    quoteValue2 = BitConverter.ToDouble(dbuffer, 0);

                    count = 0; // Reset the count.
                    while (count < sizeof(int))
                    {
                        dbuffer[count] = byteArray[counter];
                        count++;
                        counter++;
                    }

                    volumeValue2 = BitConverter.ToInt32(dbuffer, 0);

                    // Updates outside the band, compared strictly, still consume their bytes but
                    // leave the ladders, totals and counts untouched.
                    if (quoteValue2 > bidAskSpread && quoteValue2 < askBidSpread)
                    {
                        if (orderType == orderTypeQuote)
                        {
                            bidArrayIndex = bidPrices.Count;

                            if (volumeValue2 > 0)
                            {
                                if (bidArrayIndex == 0)
                                {
                                    bidPrices.Add(quoteValue2);
                                    bidVolumes.Add(volumeValue2);
                                    // A count goes up at each point where the matching total
                                    // changes within the depth band.
                                    totalBaseCurrencyBidTradeAmountsPerDate += volumeValue2;
                                    totalNumberOfBidQuotesPerDate++;
                                }
                                else if (quoteValue2 > (bidPrices[0] + depthTolerance))
                                {
                                    // Add more bid quotes at the front of the array.
                                    currentBidPrice = quoteValue2;
                                    missingBidPrices = new double[Convert.ToInt32(Math.Round((quoteValue2 - bidPrices[0]) / (onePipInDecimail), 0))];

                                    for (missingBidArrayIndex = 0; missingBidArrayIndex < missingBidPrices.Length; missingBidArrayIndex++)
                                    {
                                        missingBidPrices[missingBidArrayIndex] = currentBidPrice;
                                        currentBidPrice = currentBidPrice - onePipInDecimail;
                                    }

                                    missingBidVolumes = new double[missingBidPrices.Length];
                                    missingBidVolumes[0] = volumeValue2;

                                    bidPrices.InsertRange(0, missingBidPrices);
                                    bidVolumes.InsertRange(0, missingBidVolumes);
                                    totalBaseCurrencyBidTradeAmountsPerDate += volumeValue2;
                                    totalNumberOfBidQuotesPerDate++;
                                }
                                else if (quoteValue2 < (bidPrices[bidArrayIndex - 1] - depthTolerance))
                                {
                                    // Add new quotes at the end of the array.
                                    currentBidPrice = quoteValue2;
                                    missingBidPrices = new double[Convert.ToInt32(Math.Round((bidPrices[bidArrayIndex - 1] - quoteValue2) / (onePipInDecimail), 0))];

                                    for (missingBidArrayIndex = missingBidPrices.Length - 1; missingBidArrayIndex >= 0; missingBidArrayIndex--)
                                    {
                                        missingBidPrices[missingBidArrayIndex] = currentBidPrice;
                                        currentBidPrice = currentBidPrice + onePipInDecimail;
                                    }

                                    missingBidVolumes = new double[missingBidPrices.Length];
                                    missingBidVolumes[missingBidPrices.Length - 1] = volumeValue2;

                                    bidPrices.AddRange(missingBidPrices);
                                    bidVolumes.AddRange(missingBidVolumes);
                                    if (quoteValue2 > (bidPrices[0] - orderBookDepth))
                                    {
                                        totalBaseCurrencyBidTradeAmountsPerDate += volumeValue2;
                                        totalNumberOfBidQuotesPerDate++;
                                    }
                                }
                                else
                                {
                                    bidArrayIndex = Convert.ToInt32(Math.Round((bidPrices[0] - quoteValue2) / (onePipInDecimail), 0));
                                    if (quoteValue2 > (bidPrices[0] - orderBookDepth))
                                    {
                                        // Replacing an existing level within the depth counts as
                                        // one update, even when the volume is unchanged.
                                        totalBaseCurrencyBidTradeAmountsPerDate += (volumeValue2 - bidVolumes[bidArrayIndex]);
                                        totalNumberOfBidQuotesPerDate++;
                                    }
                                    bidVolumes[bidArrayIndex] = volumeValue2;
                                }

                                

                                // Crossed asks are removed just as in the first pass: every ask
                                // from the front priced at or below this bid.
                                askArrayIndex = askPrices.Count;
                                numOfRemovalQuotesB = 0;
                                for (count = 0; count < askArrayIndex; count++)
                                {
                                    if (!(quoteValue2 > (askPrices[count] - depthTolerance)))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        totalBaseCurrencyAskTradeAmountsPerDate -= askVolumes[count];
                                        numOfRemovalQuotesB = count + 1;
                                    }
                                }

                                if (numOfRemovalQuotesB > 0)
                                {
                                    askPrices.RemoveRange(0, numOfRemovalQuotesB);
                                    askVolumes.RemoveRange(0, numOfRemovalQuotesB);

                                    // After crossed asks are removed, a best ask with volume below
                                    // 0.5 (zero or negative, since volumes are whole numbers)
                                    // triggers a trim of leading levels up to the next positive
                                    // one. If no later level is positive, only the first level is
                                    // removed.
                                    if (askVolumes.Count > 0 && askVolumes[0] < 0.5)
                                    {
                                        numOfRemovalQuotesB = 1;
                                        for (count = 1; count < askVolumes.Count; count++)
                                        {
                                            if (askVolumes[count] > 0)
                                            {
                                                numOfRemovalQuotesB = count;
                                                break;
                                            }
                                        }

                                        askPrices.RemoveRange(0, numOfRemovalQuotesB);
                                        askVolumes.RemoveRange(0, numOfRemovalQuotesB);
                                    }
                                }
                            }
                            else
                            {
                                // A zero or negative bid update is applied only when its price
                                // lies within the current bid ladder.
                                if (bidArrayIndex > 0)
                                {
                                    if (quoteValue2 > (bidPrices[bidArrayIndex - 1] - depthTolerance) &&
                                    quoteValue2 < (bidPrices[0] + depthTolerance))
                                    {
                                        // askArrayIndex indexes the bid ladder here: steps below
                                        // the top bid.
                                        askArrayIndex = Convert.ToInt32(Math.Round((bidPrices[0] - quoteValue2) / (onePipInDecimail), 0));
                                        if (quoteValue2 > (bidPrices[0] - orderBookDepth))
                                        {
                                            totalBaseCurrencyBidTradeAmountsPerDate += (volumeValue2 - bidVolumes[askArrayIndex]);
                                            totalNumberOfBidQuotesPerDate++;
                                        }
                                        bidVolumes[askArrayIndex] = volumeValue2;

                                        // If the top bid was just emptied, leading levels are
                                        // dropped up to the next positive one. With volumes [0, 0,
                                        // 7, 3], 2 levels are removed. If no later level is
                                        // positive, numOfRemovalQuotesA stays at the ladder length
                                        // and the whole bid ladder is cleared.
                                        if (askArrayIndex == 0)
                                        {
                                            numOfRemovalQuotesA = bidArrayIndex;
                                            for (count = 1; count < bidArrayIndex; count++)
                                            {
                                                if (bidVolumes[count] > 0)
                                                {
                                                    numOfRemovalQuotesA = count;
                                                    break;
                                                }
                                            }

                                            bidPrices.RemoveRange(0, numOfRemovalQuotesA);
                                            bidVolumes.RemoveRange(0, numOfRemovalQuotesA);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The ask side of the second pass mirrors the bid side, with the same
                            // counts and trimming.
                            askArrayIndex = askPrices.Count;

                            if (volumeValue2 > 0)
                            {
                                if (askArrayIndex == 0)
                                {
                                    askPrices.Add(quoteValue2);
                                    askVolumes.Add(volumeValue2);
                                    totalBaseCurrencyAskTradeAmountsPerDate += volumeValue2;
                                    totalNumberOfAskQuotesPerDate++;
                                }
                                else if (quoteValue2 < (askPrices[0] - depthTolerance))
                                {
                                    // Add more ask quotes at the front of the array.
                                    currentAskPrice = quoteValue2;
                                    missingAskPrices = new double[Convert.ToInt32(Math.Round((askPrices[0] - quoteValue2) / (onePipInDecimail), 0))];

                                    for (missingAskArrayIndex = 0; missingAskArrayIndex < missingAskPrices.Length; missingAskArrayIndex++)
                                    {
                                        missingAskPrices[missingAskArrayIndex] = currentAskPrice;
                                        currentAskPrice = currentAskPrice + onePipInDecimail;
                                    }

                                    missingAskVolumes = new double[missingAskPrices.Length];
                                    missingAskVolumes[0] = volumeValue2;

                                    askPrices.InsertRange(0, missingAskPrices);
                                    askVolumes.InsertRange(0, missingAskVolumes);
                                    totalBaseCurrencyAskTradeAmountsPerDate += volumeValue2;
                                    totalNumberOfAskQuotesPerDate++;
                                }
                                else if (quoteValue2 > (askPrices[askArrayIndex - 1] + depthTolerance))
                                {
                                    // Add new quotes at the end of the array.
                                    currentAskPrice = quoteValue2;
                                    // The gap between the highest ask and the new price is filled
                                    // in steps. The new price lands at the end of the ladder and
                                    // is the only level holding volume.
                                    missingAskPrices = new double[Convert.ToInt32(Math.Round((quoteValue2 - askPrices[askArrayIndex - 1]) / (onePipInDecimail), 0))];

                                    for (missingAskArrayIndex = missingAskPrices.Length - 1; missingAskArrayIndex >= 0; missingAskArrayIndex--)
                                    {
                                        missingAskPrices[missingAskArrayIndex] = currentAskPrice;
                                        currentAskPrice = currentAskPrice - onePipInDecimail;
                                    }

                                    missingAskVolumes = new double[missingAskPrices.Length];
                                    missingAskVolumes[missingAskPrices.Length - 1] = volumeValue2;

                                    askPrices.AddRange(missingAskPrices);
                                    askVolumes.AddRange(missingAskVolumes);
                                    if (quoteValue2 < (askPrices[0] + orderBookDepth))
                                    {
                                        totalBaseCurrencyAskTradeAmountsPerDate += volumeValue2;
                                        totalNumberOfAskQuotesPerDate++;
                                    }
                                }
                                else
                                {
                                    bidArrayIndex = Convert.ToInt32(Math.Round((quoteValue2 - askPrices[0]) / (onePipInDecimail), 0));
                                    if (quoteValue2 < (askPrices[0] + orderBookDepth))
                                    {
                                        totalBaseCurrencyAskTradeAmountsPerDate += (volumeValue2 - askVolumes[bidArrayIndex]);
                                        totalNumberOfAskQuotesPerDate++;
                                    }
                                    askVolumes[bidArrayIndex] = volumeValue2;
                                }

                                

                                // A positive ask removes bids from the front priced at or above
                                // it, within tolerance, and subtracts their volumes from the bid
                                // total.
                                bidArrayIndex = bidPrices.Count;
                                numOfRemovalQuotesA = 0;
                                for (count = 0; count < bidArrayIndex; count++)
                                {
                                    if (!(quoteValue2 < (bidPrices[count] + depthTolerance)))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        totalBaseCurrencyBidTradeAmountsPerDate -= bidVolumes[count];
                                        numOfRemovalQuotesA = count + 1;
                                    }
                                }

                                if (numOfRemovalQuotesA > 0)
                                {
                                    bidPrices.RemoveRange(0, numOfRemovalQuotesA);
                                    bidVolumes.RemoveRange(0, numOfRemovalQuotesA);

                                    // This trim mirrors the ask case: a best bid of zero or
                                    // negative volume left after crossed bids are removed causes
                                    // leading levels to be dropped up to the next positive one, or
                                    // only the first level if none is positive.
                                    if (bidVolumes.Count > 0 && bidVolumes[0] < 0.5)
                                    {
                                        numOfRemovalQuotesA = 1;
                                        for (count = 1; count < bidVolumes.Count; count++)
                                        {
                                            if (bidVolumes[count] > 0)
                                            {
                                                numOfRemovalQuotesA = count;
                                                break;
                                            }
                                        }

                                        bidPrices.RemoveRange(0, numOfRemovalQuotesA);
                                        bidVolumes.RemoveRange(0, numOfRemovalQuotesA);
                                    }
                                }
                            }
                            else
                            {
                                if (askArrayIndex > 0)
                                {
                                    if (quoteValue2 < (askPrices[askArrayIndex - 1] + depthTolerance) &&
                                        quoteValue2 > (askPrices[0] - depthTolerance))
                                    {
                                        // bidArrayIndex indexes the ask ladder here: steps above
                                        // the lowest ask.
                                        bidArrayIndex = Convert.ToInt32(Math.Round((quoteValue2 - askPrices[0]) / (onePipInDecimail), 0));
                                        if (quoteValue2 < (askPrices[0] + orderBookDepth))
                                        {
                                            totalBaseCurrencyAskTradeAmountsPerDate += (volumeValue2 - askVolumes[bidArrayIndex]);
                                            totalNumberOfAskQuotesPerDate++;
                                        }
                                        askVolumes[bidArrayIndex] = volumeValue2;

                                        // If the lowest ask was just emptied, leading ask levels
                                        // are dropped up to the next positive one. If no later
                                        // level is positive, the ask ladder is cleared, since
                                        // askArrayIndex holds its full length.
                                        if (bidArrayIndex == 0)
                                        {
                                            numOfRemovalQuotesB = askArrayIndex;
                                            for (count = 1; count < askArrayIndex; count++)
                                            {
                                                if (askVolumes[count] > 0)
                                                {
                                                    numOfRemovalQuotesB = count;
                                                    break;
                                                }
                                            }

                                            askPrices.RemoveRange(0, numOfRemovalQuotesB);
                                            askVolumes.RemoveRange(0, numOfRemovalQuotesB);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }

                // One record is added per snapshot, even when no update fell in the band, covering
                // date2 to currentTime. It carries the two update counts, a fixed 0, and ask total
                // minus bid total within depth, marked as BidAskLast.Last.
                ohlcData.Add(
                    new csOHLCData(
                        runCode, date2, currentTime,
                        totalNumberOfBidQuotesPerDate, 
                        totalNumberOfAskQuotesPerDate, 
                        0, 
                        totalBaseCurrencyAskTradeAmountsPerDate - totalBaseCurrencyBidTradeAmountsPerDate,
                        csOHLCData.BidAskLast.Last)
                );

                // Totals and counts restart for the next snapshot while the ladders keep their
                // state, so each record reflects only that snapshot's changes.
                totalBaseCurrencyBidTradeAmountsPerDate = 0;
                totalBaseCurrencyAskTradeAmountsPerDate = 0;
                totalNumberOfBidQuotesPerDate = 0;
                totalNumberOfAskQuotesPerDate = 0;

                // The next record's start time becomes this snapshot's timestamp, which makes the
                // records contiguous in time.
                date2 = currentTime;

            }

            // Records are returned in file order, one per snapshot.
            return ohlcData;
        }
        public void TempTestPrices37(DateTime startDate, DateTime endDate, string initialTicker)
        { }
    }
}
