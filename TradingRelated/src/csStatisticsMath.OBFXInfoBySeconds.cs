/*
 * Replays one day's binary order-book records for a currency pair and turns the bid and ask
 * changes near the top of the book into one row of eleven numbers per time interval. The
 * seconds-based overload does all the work, in two passes. The first pass rebuilds the book only
 * until both sides hold at least two filled levels, to get a reference best bid. The second pass
 * rebuilds the book from scratch, skips prices more than 500 pips from that reference, and writes
 * a row whenever a record's timestamp crosses an interval boundary. The other overloads only build
 * paths from a date and run code, and the range overloads concatenate the rows of every day except
 * Saturdays.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DataAccess;
using System.Collections.Generic;
using System.Text;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {
        /// <summary>
        /// Returns rows of eleven values: the span's begin and end as OLE automation dates, the net
        /// bid and ask volume change within the MFSI depth, the counts of bid and ask changes
        /// within that depth, the last within-depth bid and ask totals, the bid and ask up/down
        /// tallies, and the best bid when the row was written. Each record in the file is one
        /// leading byte, an eight-byte tick count, and then any number of entries. Each entry is an
        /// 'E' byte, a type byte, an eight-byte price and a four-byte size.
        /// </summary>
        public List<double[]> GetInfoFromOBFXTickData(double obfxMFSIDepthInPips, int timeIntervalInSeconds, string filePath)
        {
            List<double[]> result = new List<double[]>();

            byte[] orderBookDataInList = csIO.ReadBinaryFile(filePath);
            // An empty file gives an empty list; nothing else about the bytes is checked before
            // they are walked.
            if (orderBookDataInList.LongLength == 0) return result;

            // Each side is a dense price grid. Index 0 is the best level (the highest bid or the
            // lowest ask), and each next index is one pointSize further from the spread. The
            // volume list at the same index holds that level's size, with 0 for a grid level that
            // has no order.
            List<double> bidPrices = new List<double>();
            List<double> askPrices = new List<double>();
            List<double> bidVolumes = new List<double>();
            List<double> askVolumes = new List<double>();

            double intervalInSeconds = Convert.ToDouble(timeIntervalInSeconds);

            // Intervals start at midnight of the date taken from the path, so interval boundaries
            // count from that midnight and not from the first record.
            DateTime beginDateTime = csDatabaseRelated.GetDateFromSourcePath(filePath).Date;
            DateTime endDateTime = beginDateTime.AddSeconds(intervalInSeconds);
            // Per-interval tallies: +1 when a level within depth is added or grows, -1 when one
            // shrinks or is deleted. They are reset after each written row.
            double bidVolumeInBigMove = 0;
            double askVolumeInBigMove = 0;

            // Count every bid-side (upMove) and ask-side (downMove) change that falls within
            // depthMFSI of the best price during the current interval.
            int upMove = 0;
            int downMove = 0;
            // Net change of volume on levels within depth during the current interval, not the
            // standing depth. A new level adds its size, an update adds new minus old, and
            // consumed or crossed levels subtract.
            double cumulativeBidVolume = 0;
            double cumulativeAskVolume = 0;
            // Hold the total within-depth volume after every counted change on each side; only the
            // last snapshot of an interval is reported.
            List<double> bidVolumes2 = new List<double>();
            List<double> askVolumes2 = new List<double>();
            // These keep their value across intervals, so an interval with no change on a side
            // repeats the previous row's figure.
            double bidVolumeInHalfSizeMove = 0;
            double askVolumeInHalfSizeMove = 0;
            // Set by the first pass to the reference best bid that centres the price window; in
            // the second pass it is overwritten with the best bid each time a row is written.
            double priceAtIntervalBegin = 0;

            // the currency pair is the file name without extension
            string currencyPair = "";
            string filePathWithoutExtension = "";
            int lastSeparatorPosition;
            // A pair name comes only from a path that ends in .bin and contains a backslash; it is
            // the text between the two. Otherwise it stays empty and the five-decimal point size
            // applies.
            if (filePath.EndsWith(".bin"))
            {
                filePathWithoutExtension = filePath.Substring(0, filePath.Length - 4);
                lastSeparatorPosition = filePathWithoutExtension.LastIndexOf("\\");
                if (lastSeparatorPosition >= 0)
                {
                    currencyPair = filePathWithoutExtension.Substring(lastSeparatorPosition + 1);
                }
            }

            int readerPosition = 0;
            int readerIncrement = 0;
            byte[] readerByteArray = new byte[sizeof(double)];
            byte[] readerByteArray4 = new byte[sizeof(int)];
            // JPY pairs use a point of 0.001 and all others 0.00001; ten points make one pip in
            // the formulas below.
            double pointSize = currencyPair.Contains("JPY") ? 0.001 : 0.00001;

            double halfPipSize = pointSize / 2.0;
            // Example with 5 pips on a five-decimal pair: 5 * 0.00001 * 10 + 0.000005 = 0.000505.
            // A bid level therefore counts while its price is above best minus 0.000505, which
            // covers the best level and the 50 grid points below it. The extra half point keeps
            // the exact 5-pip level inside despite floating-point drift.
            double depthMFSI = obfxMFSIDepthInPips * pointSize * 10.0 + halfPipSize;

            // Sizes come from 32-bit integers, so this tiny tolerance only separates an exhausted
            // level (0) from one with size left when orders are matched in the second pass.
            double minAmount = 0.0000005;

            ASCIIEncoding encoding = new ASCIIEncoding();

            // Only entryTypeBid is compared below; every other type byte is handled by the ask
            // branch.
            byte entryTypeBid = encoding.GetBytes("B")[0];
            byte entryTypeAsk = encoding.GetBytes("A")[0];
            byte entryTypeTrade = encoding.GetBytes("T")[0];
            // Each entry in a record starts with this byte, and the inner loops keep reading
            // entries for as long as the next byte is this marker.
            byte tickImportMarker = encoding.GetBytes("E")[0];

            byte entryType = entryTypeAsk;

            double microPrice = 0;

            // first determine minimum and maximum possible price and fill in the lists correspondingly with zeros.
            while (readerPosition < (int)orderBookDataInList.LongLength)
            {
                // read datetime
                readerIncrement++;
                // Steps over the single leading byte of each record before its eight timestamp
                // bytes.
                readerPosition++;

                // The timestamp bytes are copied but not decoded in this pass; only their length
                // matters for staying aligned.
                for (readerIncrement = 0; readerIncrement < sizeof(long); readerIncrement++)
                {
                    readerByteArray[readerIncrement] = orderBookDataInList[readerPosition];
                    readerPosition++;
                }

                // Consumes every entry that follows the timestamp. The first byte that is not the
                // marker is taken as the start of the next record.
                while (readerPosition < (int)orderBookDataInList.LongLength && orderBookDataInList[readerPosition] == tickImportMarker)
                {
                    // increment 1 more due to tick marker of 'E'
                    readerPosition++;

                    // read defthtype
                    entryType = orderBookDataInList[readerPosition];
                    readerPosition++;

                    // read value
                    for (readerIncrement = 0; readerIncrement < sizeof(double); readerIncrement++)
                    {
                        readerByteArray[readerIncrement] = orderBookDataInList[readerPosition];
                        readerPosition++;
                    }
                    microPrice = BitConverter.ToDouble(readerByteArray, 0);

                    // read size
                    for (readerIncrement = 0; readerIncrement < sizeof(int); readerIncrement++)
                    {
                        readerByteArray4[readerIncrement] = orderBookDataInList[readerPosition];
                        readerPosition++;
                    }
                    // The four-byte size is read as a signed 32-bit integer and then held as a
                    // double.
                    double valueInMoney = BitConverter.ToInt32(readerByteArray4, 0);

                    // The first pass only inserts, updates and clears levels and never matches
                    // orders by size. This is enough for the warm-up check below to see when both
                    // sides are populated.
                    if (entryType == entryTypeBid)
                    {
                        int bidPricesDimension = bidPrices.Count;
                        if (valueInMoney > 0)
                        {
                            // An empty side starts with just the one level given.
                            if (bidPricesDimension == 0)
                            {
                                bidPrices.Add(microPrice);
                                bidVolumes.Add(Convert.ToInt32(valueInMoney));

                                cumulativeBidVolume += valueInMoney;
                            }
                            else
                            {
                                // A bid more than half a point above the best becomes the new
                                // best, and the gap is filled with empty levels. Example: best
                                // 1.10000 and price 1.10003 give round(0.00003 / 0.00001) = 3
                                // levels, 1.10003, 1.10002 and 1.10001, with volumes size, 0, 0,
                                // inserted ahead of the old best.
                                if (microPrice > bidPrices[0] + halfPipSize)
                                {
                                    // update both lists
                                    double levelPrice = microPrice;
                                    double[] newBids = new double[Convert.ToInt32(Math.Round(((microPrice - bidPrices[0]) / pointSize), 0))];

                                    for (int priceCounterToFillUp = 0; priceCounterToFillUp < newBids.Length; priceCounterToFillUp++)
                                    {
                                        newBids[priceCounterToFillUp] = levelPrice;
                                        levelPrice -= pointSize;
                                    }

                                    // micro - work arround
                                    double[] newBidZeroDepth = new double[newBids.Length];
                                    newBidZeroDepth[0] = valueInMoney;
                                    bidPrices.InsertRange(0, newBids);
                                    bidVolumes.InsertRange(0, newBidZeroDepth);

                                    cumulativeBidVolume += valueInMoney;
                                }
                                else if (microPrice < bidPrices[bidPricesDimension - 1] - halfPipSize)
                                {
                                    // update both lists
                                    double levelPrice = microPrice;
                                    // Levels from one point below the old worst down to the price
                                    // are appended, filled from the end so that the last element
                                    // is the price itself. Example: worst 1.09990 and price
                                    // 1.09987 append 1.09989, 1.09988 and 1.09987, and only the
                                    // last holds the size.
                                    double[] newBids = new double[Convert.ToInt32(Math.Round(((bidPrices[bidPricesDimension - 1] - microPrice) / pointSize), 0))];

                                    for (int priceCounterToFillUp = newBids.Length - 1; priceCounterToFillUp >= 0; priceCounterToFillUp--)
                                    {
                                        newBids[priceCounterToFillUp] = levelPrice;
                                        levelPrice += pointSize;
                                    }

                                    // micro - work arround
                                    double[] newBidZeroDepth = new double[newBids.Length];
                                    newBidZeroDepth[newBids.Length - 1] = valueInMoney;
                                    bidPrices.AddRange(newBids);
                                    bidVolumes.AddRange(newBidZeroDepth);

                                    // An appended deep level adds to the total only when it lies
                                    // within depthMFSI of the best bid.
                                    if (microPrice > bidPrices[0] - depthMFSI)
                                    {
                                        cumulativeBidVolume += valueInMoney;
                                    }
                                }
                                else
                                {
                                    // Inside the grid the index is the distance from the best in
                                    // points, rounded so that floating-point drift still lands on
                                    // the right level. For example, best 1.10000 and price 1.09997
                                    // give index 3.
                                    int positionInList = Convert.ToInt32(Math.Round(((bidPrices[0] - microPrice) / pointSize), 0));

                                    if (microPrice > bidPrices[0] - depthMFSI)
                                    {
                                        // Adding new minus old keeps the total correct when a
                                        // level's size is replaced rather than stacked.
                                        cumulativeBidVolume += valueInMoney - bidVolumes[positionInList];
                                    }
                                    bidVolumes[positionInList] = valueInMoney;
                                }

                                // remove ask levels crossed by the bid
                                int askPricesCount = askPrices.Count;
                                int askPricesDecrement = 0;
                                // Every ask level at or below the new bid price (within half a
                                // point) is dropped whole, with its volume taken off the ask
                                // total. Asks ascend, so the scan stops at the first ask above the
                                // bid.
                                for (int volumeCounter = 0; volumeCounter < askPricesCount; volumeCounter++)
                                {
                                    if (microPrice > askPrices[volumeCounter] - halfPipSize)
                                    {
                                        cumulativeAskVolume -= askVolumes[volumeCounter];
                                        askPricesDecrement = volumeCounter + 1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                if (askPricesDecrement > 0)
                                {
                                    askPrices.RemoveRange(0, askPricesDecrement);
                                    askVolumes.RemoveRange(0, askPricesDecrement);
                                }
                            }
                        }
                        else if (bidPricesDimension > 0)
                        {
                            if (microPrice > bidPrices[bidPricesDimension - 1] - halfPipSize && microPrice < bidPrices[0] + halfPipSize)
                            {
                                int positionInList = Convert.ToInt32(Math.Round(((bidPrices[0] - microPrice) / pointSize), 0));

                                if (microPrice > bidPrices[0] - depthMFSI)
                                {
                                    cumulativeBidVolume += valueInMoney - bidVolumes[positionInList];
                                }
                                bidVolumes[positionInList] = valueInMoney;
                            }
                        }
                    }
                    else
                    {
                        // Mirrors the bid logic, with the grid ascending from the lowest ask.
                        int askPricesDimension = askPrices.Count;
                        if (valueInMoney > 0)
                        {
                            if (askPricesDimension == 0)
                            {
                                askPrices.Add(microPrice);
                                askVolumes.Add(Convert.ToInt32(valueInMoney));

                                cumulativeAskVolume += valueInMoney;
                            }
                            else
                            {
                                // A price above the highest ask extends the grid upward. Example:
                                // worst 1.10020 and price 1.10023 append 1.10021, 1.10022 and
                                // 1.10023, with the size only on the last.
                                if (microPrice > askPrices[askPricesDimension - 1] + halfPipSize)
                                {
                                    // update both lists

                                    double levelPrice = microPrice;
                                    double[] newAsks = new double[Convert.ToInt32(Math.Round(((microPrice - askPrices[askPricesDimension - 1]) / pointSize), 0))];

                                    for (int priceCounterToFillUp = newAsks.Length - 1; priceCounterToFillUp >= 0; priceCounterToFillUp--)
                                    {
                                        newAsks[priceCounterToFillUp] = levelPrice;
                                        levelPrice -= pointSize;
                                    }

                                    // micro - work arround
                                    double[] newAskZeroDepth = new double[newAsks.Length];
                                    newAskZeroDepth[newAsks.Length - 1] = valueInMoney;
                                    askPrices.AddRange(newAsks);
                                    askVolumes.AddRange(newAskZeroDepth);

                                    if (microPrice < askPrices[0] + depthMFSI)
                                    {
                                        cumulativeAskVolume += valueInMoney;
                                    }
                                }
                                else if (microPrice < askPrices[0] - halfPipSize)
                                {
                                    // update both lists
                                    double levelPrice = microPrice;
                                    // A new best ask below the current one is inserted at the
                                    // front with empty fillers. Example: best 1.10010 and price
                                    // 1.10007 insert 1.10007, 1.10008 and 1.10009 with volumes
                                    // size, 0, 0.
                                    double[] newAsks = new double[Convert.ToInt32(Math.Round(((askPrices[0] - microPrice) / pointSize), 0))];

                                    for (int priceCounterToFillUp = 0; priceCounterToFillUp < newAsks.Length; priceCounterToFillUp++)
                                    {
                                        newAsks[priceCounterToFillUp] = levelPrice;
                                        levelPrice += pointSize;
                                    }

                                    // micro - work arround
                                    double[] newAskZeroDepth = new double[newAsks.Length];
                                    newAskZeroDepth[0] = valueInMoney;
                                    askPrices.InsertRange(0, newAsks);
                                    askVolumes.InsertRange(0, newAskZeroDepth);

                                    cumulativeAskVolume += valueInMoney;
                                }
                                else
                                {
                                    int positionInList = Convert.ToInt32(Math.Round(((microPrice - askPrices[0]) / pointSize), 0));

                                    if (microPrice < askPrices[0] + depthMFSI)
                                    {
                                        cumulativeAskVolume += valueInMoney - askVolumes[positionInList];
                                    }
                                    askVolumes[positionInList] = valueInMoney;
                                }

                                // remove bid levels crossed by the ask
                                int bidPricesCount = bidPrices.Count;
                                int bidPricesDecrement = 0;
                                // Bids are walked from the highest, and every one at or above the
                                // new ask price (within half a point) is dropped whole, with its
                                // volume taken off the bid total.
                                for (int volumeCounter = 0; volumeCounter < bidPricesCount; volumeCounter++)
                                {
                                    if (microPrice < bidPrices[volumeCounter] + halfPipSize)
                                    {
                                        cumulativeBidVolume -= bidVolumes[volumeCounter];
                                        bidPricesDecrement = volumeCounter + 1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                if (bidPricesDecrement > 0)
                                {
                                    bidPrices.RemoveRange(0, bidPricesDecrement);
                                    bidVolumes.RemoveRange(0, bidPricesDecrement);
                                }
                            }
                        }
                        else if (askPricesDimension > 0)
                        {
                            // Clears or overwrites an ask level inside the grid without trimming
                            // empty levels at the front.
                            if (microPrice < askPrices[askPricesDimension - 1] + halfPipSize && microPrice > askPrices[0] - halfPipSize)
                            {
                                int positionInList = Convert.ToInt32(Math.Round(((microPrice - askPrices[0]) / pointSize), 0));

                                if (microPrice < askPrices[0] + depthMFSI)
                                {
                                    cumulativeAskVolume += valueInMoney - askVolumes[positionInList];
                                }
                                askVolumes[positionInList] = valueInMoney;
                            }
                        }
                    }

                    // END if Tick Time
                }

                // The check runs after each complete record. It requires more than one grid
                // element on each side, and then more than one element with positive size.
                if (bidPrices.Count > 1 && askPrices.Count > 1)
                {
                    int counter1 = 0;
                    for (int counter = 0; counter < bidVolumes.Count; counter++)
                    {
                        if (bidVolumes[counter] > 0) counter1++;
                    }

                    int counter2 = 0;
                    for (int counter = 0; counter < askVolumes.Count; counter++)
                    {
                        if (askVolumes[counter] > 0) counter2++;
                    }

                    if (counter1 > 1 && counter2 > 1)
                    {
                        // The first pass ends here, possibly mid-file, with the current best bid
                        // as the reference. If the condition is never met, the reference stays 0.
                        priceAtIntervalBegin = bidPrices[0];
                        break;
                    }
                }

            }

            // The second pass replays the file from its start with an empty book, so the warm-up
            // book and its running totals are discarded.
            readerPosition = 0;
            readerIncrement = 0;
            readerByteArray = new byte[sizeof(double)];

            bidPrices.Clear();
            askPrices.Clear();
            bidVolumes.Clear();
            askVolumes.Clear();

            cumulativeBidVolume = 0;
            cumulativeAskVolume = 0;

            // Second-pass entries priced more than 500 pips (5000 points) from the reference are
            // skipped. For a reference bid of 1.10000 on a five-decimal pair, the window is
            // 1.09500 to 1.10500, both ends excluded. A reference of 0 centres the window on zero.
            double minBidInTimeInterval = priceAtIntervalBegin - pointSize * 10.0 * 500;
            double maxAskInTimeInterval = priceAtIntervalBegin + pointSize * 10.0 * 500;

            // determine final data
            while (readerPosition < (int)orderBookDataInList.LongLength)
            {
                // read datetime
                readerPosition++;

                for (readerIncrement = 0; readerIncrement < sizeof(long); readerIncrement++)
                {
                    readerByteArray[readerIncrement] = orderBookDataInList[readerPosition];
                    readerPosition++;
                }
                // The eight bytes are taken as DateTime ticks, which are 100-nanosecond units
                // counted from the start of year 1.
                long orderBookTicks = BitConverter.ToInt64(readerByteArray, 0);
                DateTime orderBookDateTime = new DateTime(orderBookTicks);

                // The boundary check runs before this record's entries are applied, so the row
                // closed here reflects the book up to the previous record.
                if (orderBookDateTime >= endDateTime)
                {
                    // determine end of the interval that holds the current entry
                    DateTime intervalBeginDateTime = beginDateTime;
                    // The new boundary is found by stepping from the start of the record's minute
                    // in interval-sized steps while each step stays at or before the record time
                    // cut to whole seconds. Example with 15 seconds and a record at 10:03:37.4:
                    // 10:03:15 and 10:03:30 qualify but 10:03:45 does not, so the boundary is
                    // 10:03:30. A gap spanning several intervals therefore closes as one longer
                    // row.
                    DateTime intervalEndDateTime = new DateTime(orderBookDateTime.Year, orderBookDateTime.Month, orderBookDateTime.Day, orderBookDateTime.Hour, orderBookDateTime.Minute, 0);
                    DateTime orderBookDateTimeInSeconds = intervalEndDateTime.AddSeconds(orderBookDateTime.Second);
                    while (intervalEndDateTime.AddSeconds(intervalInSeconds) <= orderBookDateTimeInSeconds)
                    {
                        intervalEndDateTime = intervalEndDateTime.AddSeconds(intervalInSeconds);
                    }

                    // A side with no counted change in this interval keeps the half-size value
                    // from the previous row.
                    if (bidVolumes2.Count > 0)
                    {
                        bidVolumeInHalfSizeMove = bidVolumes2[bidVolumes2.Count - 1];
                    }
                    if (askVolumes2.Count > 0)
                    {
                        askVolumeInHalfSizeMove = askVolumes2[askVolumes2.Count - 1];
                    }

                    // store in list
                    if (bidPrices.Count > 0)
                    {
                        // No row is written while the bid side is empty. This drops the span
                        // before the first record, because nothing has been replayed at that
                        // point. The stored price is the best bid at the moment of writing.
                        priceAtIntervalBegin = bidPrices[0];
                        result.Add(new double[] { intervalBeginDateTime.ToOADate(), intervalEndDateTime.ToOADate(), cumulativeBidVolume, cumulativeAskVolume, upMove, downMove, bidVolumeInHalfSizeMove, askVolumeInHalfSizeMove, bidVolumeInBigMove, askVolumeInBigMove, priceAtIntervalBegin });
                    }

                    // Every per-interval counter and snapshot list restarts at zero, but the two
                    // half-size-move values carry over.
                    cumulativeBidVolume = 0;
                    cumulativeAskVolume = 0;
                    upMove = 0;
                    downMove = 0;
                    bidVolumes2.Clear();
                    askVolumes2.Clear();
                    bidVolumeInBigMove = 0;
                    askVolumeInBigMove = 0;

                    // determine new interval dates
                    beginDateTime = intervalEndDateTime;
                    endDateTime = beginDateTime.AddSeconds(intervalInSeconds);
                }

                // Records whether this record carried any entry; at end of file it decides whether
                // the open interval gets a row.
                bool orderBookEntry = false;

                while (readerPosition < (int)orderBookDataInList.LongLength && orderBookDataInList[readerPosition] == tickImportMarker)
                {
                    // need to know if time interval has orderbook data
                    orderBookEntry = true;

                    // increment 1 more due to tick marker of 'E'
                    readerPosition++;

                    // read defthtype
                    entryType = orderBookDataInList[readerPosition];
                    readerPosition++;

                    // read value
                    for (readerIncrement = 0; readerIncrement < sizeof(double); readerIncrement++)
                    {
                        readerByteArray[readerIncrement] = orderBookDataInList[readerPosition];
                        readerPosition++;
                    }

                    double microPrice2 = BitConverter.ToDouble(readerByteArray, 0);

                    // read size
                    for (readerIncrement = 0; readerIncrement < sizeof(int); readerIncrement++)
                    {
                        readerByteArray4[readerIncrement] = orderBookDataInList[readerPosition];
                        readerPosition++;
                    }
                    double valueInMoney2 = BitConverter.ToInt32(readerByteArray4, 0);

                    // Entries outside the price window are still read past, keeping the byte
                    // position aligned, but they change nothing.
                    if (microPrice2 > minBidInTimeInterval && microPrice2 < maxAskInTimeInterval)
                    {
                        // Unlike the first pass, a bid that reaches the ask side is matched
                        // against ask sizes before any remainder is placed on the book.
                        if (entryType == entryTypeBid)
                        {
                            int bidPricesDimension = bidPrices.Count;
                            bool bidMove = false;

                            if (valueInMoney2 > 0)
                            {
                                if (bidPricesDimension == 0)
                                {
                                    int decrement = 0;
                                    // Asks are walked from the lowest, and each one at or below
                                    // the bid price (within half a point) is consumed. A level
                                    // whose size the bid covers, allowing minAmount, is removed
                                    // whole; otherwise the level is reduced and the bid is used
                                    // up. Example: asks 1.10010:100000, 1.10011:0 and
                                    // 1.10012:50000 with a bid of 120000 at 1.10012 remove the
                                    // first two levels and leave 30000 at 1.10012, and no bid is
                                    // placed.
                                    for (int priceCounter = 0; priceCounter < askPrices.Count; priceCounter++)
                                    {
                                        if (microPrice2 > askPrices[priceCounter] - halfPipSize)
                                        {
                                            if (valueInMoney2 > askVolumes[priceCounter] - minAmount)
                                            {
                                                // Consumed sizes come off the ask total whatever
                                                // their distance from the best ask.
                                                cumulativeAskVolume -= askVolumes[priceCounter];
                                                decrement = priceCounter + 1;
                                                valueInMoney2 -= askVolumes[priceCounter];
                                            }
                                            else
                                            {
                                                cumulativeAskVolume -= valueInMoney2;
                                                askVolumes[priceCounter] -= valueInMoney2;
                                                valueInMoney2 = 0;
                                            }

                                            if (valueInMoney2 < minAmount)
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    if (decrement > 0)
                                    {
                                        askPrices.RemoveRange(0, decrement);
                                        askVolumes.RemoveRange(0, decrement);

                                        // check if anything left over at beginning of list
                                        if ((askVolumes.Count > 0) && askVolumes[0] < minAmount)
                                        {
                                            int decrement2 = askVolumes.Count;
                                            for (int priceCounter = 1; priceCounter < askVolumes.Count; priceCounter++)
                                            {
                                                if (askVolumes[priceCounter] > minAmount)
                                                {
                                                    decrement2 = priceCounter;
                                                    break;
                                                }
                                            }
                                            askPrices.RemoveRange(0, decrement2);
                                            askVolumes.RemoveRange(0, decrement2);
                                        }
                                    }

                                    // Only a remainder above minAmount is placed. It becomes the
                                    // single bid level and counts as an up move and a +1 in
                                    // bidVolumeInBigMove.
                                    if (valueInMoney2 > minAmount)
                                    {
                                        bidPrices.Add(microPrice2);
                                        bidVolumes.Add(Convert.ToInt32(valueInMoney2));

                                        cumulativeBidVolume += valueInMoney2;
                                        upMove++;
                                        bidMove = true;
                                        bidVolumeInBigMove++;
                                    }
                                }
                                else if (microPrice2 > bidPrices[0] + halfPipSize)
                                {
                                    // The same matching runs for a new best bid. The grid
                                    // extension below still measures from bidPrices[0], which
                                    // matching leaves untouched because it changes only the asks.
                                    int decrement = 0;
                                    for (int priceCounter = 0; priceCounter < askPrices.Count; priceCounter++)
                                    {
                                        if (microPrice2 > askPrices[priceCounter] - halfPipSize)
                                        {
                                            if (valueInMoney2 > askVolumes[priceCounter] - minAmount)
                                            {
                                                cumulativeAskVolume -= askVolumes[priceCounter];
                                                decrement = priceCounter + 1;
                                                valueInMoney2 -= askVolumes[priceCounter];
                                            }
                                            else
                                            {
                                                cumulativeAskVolume -= valueInMoney2;
                                                askVolumes[priceCounter] -= valueInMoney2;
                                                valueInMoney2 = 0;
                                            }

                                            if (valueInMoney2 < minAmount)
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    if (decrement > 0)
                                    {
                                        askPrices.RemoveRange(0, decrement);
                                        askVolumes.RemoveRange(0, decrement);

                                        // check if anything left over at beginning of list
                                        if ((askVolumes.Count > 0) && askVolumes[0] < minAmount)
                                        {
                                            int decrement2 = askVolumes.Count;
                                            for (int priceCounter = 1; priceCounter < askVolumes.Count; priceCounter++)
                                            {
                                                if (askVolumes[priceCounter] > minAmount)
                                                {
                                                    decrement2 = priceCounter;
                                                    break;
                                                }
                                            }
                                            askPrices.RemoveRange(0, decrement2);
                                            askVolumes.RemoveRange(0, decrement2);
                                        }
                                    }

                                    // The remainder extends the grid upward as in the first pass.
                                    // This path adds to the total and to upMove but leaves
                                    // bidVolumeInBigMove unchanged.
                                    if (valueInMoney2 > minAmount)
                                    {
                                        // update both lists
                                        double levelPrice = microPrice2;
                                        double[] newBids = new double[Convert.ToInt32(Math.Round(((microPrice2 - bidPrices[0]) / pointSize), 0))];

                                        for (int priceCounterToFillUp = 0; priceCounterToFillUp < newBids.Length; priceCounterToFillUp++)
                                        {
                                            newBids[priceCounterToFillUp] = levelPrice;
                                            levelPrice -= pointSize;
                                        }

                                        // micro - work arround
                                        double[] newBidZeroDepth = new double[newBids.Length];
                                        newBidZeroDepth[0] = valueInMoney2;
                                        bidPrices.InsertRange(0, newBids);
                                        bidVolumes.InsertRange(0, newBidZeroDepth);

                                        cumulativeBidVolume += valueInMoney2;
                                        upMove++;
                                        bidMove = true;
                                    }
                                }
                                else if (microPrice2 < bidPrices[bidPricesDimension - 1] - halfPipSize)
                                {
                                    // update both lists
                                    double levelPrice = microPrice2;
                                    // No matching is done for a bid below the worst bid. The
                                    // counters change only when the appended level is within depth
                                    // of the best.
                                    double[] newBids = new double[Convert.ToInt32(Math.Round(((bidPrices[bidPricesDimension - 1] - microPrice2) / pointSize), 0))];

                                    for (int priceCounterToFillUp = newBids.Length - 1; priceCounterToFillUp >= 0; priceCounterToFillUp--)
                                    {
                                        newBids[priceCounterToFillUp] = levelPrice;
                                        levelPrice += pointSize;
                                    }

                                    // micro - work arround
                                    double[] newBidZeroDepth = new double[newBids.Length];
                                    newBidZeroDepth[newBids.Length - 1] = valueInMoney2;
                                    bidPrices.AddRange(newBids);
                                    bidVolumes.AddRange(newBidZeroDepth);

                                    if (microPrice2 > bidPrices[0] - depthMFSI)
                                    {
                                        cumulativeBidVolume += valueInMoney2;
                                        upMove++;
                                        bidMove = true;
                                        bidVolumeInBigMove++;
                                    }
                                }
                                else
                                {
                                    // Within depth, bidVolumeInBigMove rises when the new size
                                    // exceeds the old one and falls otherwise, including when the
                                    // size is unchanged.
                                    int positionInList = Convert.ToInt32(Math.Round(((bidPrices[0] - microPrice2) / pointSize), 0));

                                    if (microPrice2 > bidPrices[0] - depthMFSI)
                                    {
                                        cumulativeBidVolume += valueInMoney2 - bidVolumes[positionInList];
                                        upMove++;
                                        bidMove = true;

                                        if (valueInMoney2 > bidVolumes[positionInList])
                                        {
                                            bidVolumeInBigMove++;
                                        }
                                        else
                                        {
                                            bidVolumeInBigMove--;
                                        }
                                    }
                                    bidVolumes[positionInList] = valueInMoney2;
                                }
                            }
                            else if (bidPricesDimension > 0)
                            {
                                // A size of zero or less inside the grid overwrites that level.
                                // Within depth it counts as an up move and as -1 in
                                // bidVolumeInBigMove.
                                if (microPrice2 > bidPrices[bidPricesDimension - 1] - halfPipSize && microPrice2 < bidPrices[0] + halfPipSize)
                                {

                                    int positionInList = Convert.ToInt32(Math.Round(((bidPrices[0] - microPrice2) / pointSize), 0));

                                    if (microPrice2 > bidPrices[0] - depthMFSI)
                                    {
                                        cumulativeBidVolume += valueInMoney2 - bidVolumes[positionInList];
                                        upMove++;
                                        bidMove = true;

                                        bidVolumeInBigMove--;
                                    }
                                    bidVolumes[positionInList] = valueInMoney2;

                                    // When the best level is the one emptied, leading levels are
                                    // removed up to the first one with positive size, so index 0
                                    // stays the best real bid; with none left the side is cleared.
                                    // Example: volumes 0, 0, 40000 drop the first two levels.
                                    if (positionInList == 0)
                                    {
                                        // check if bid still has something on that level
                                        int decrement = bidPricesDimension;
                                        for (int priceCounter = 1; priceCounter < bidPricesDimension; priceCounter++)
                                        {
                                            if (bidVolumes[priceCounter] > 0)
                                            {
                                                decrement = priceCounter;
                                                break;
                                            }
                                        }
                                        bidPrices.RemoveRange(0, decrement);
                                        bidVolumes.RemoveRange(0, decrement);
                                    }

                                }
                            }

                            // bid volume current half move
                            if (bidPrices.Count > 0)
                            {
                                // After any counted bid change, sums the sizes of levels priced
                                // above best minus depthMFSI. Bids descend, so the sum stops at
                                // the first level outside, and the result is appended as this
                                // interval's latest snapshot.
                                if (bidMove)
                                {
                                    double cumulative = 0;
                                    double depthLimit = bidPrices[0] - depthMFSI;
                                    for (int priceCounter = 0; priceCounter < bidPrices.Count; priceCounter++)
                                    {
                                        if (bidPrices[priceCounter] > depthLimit)
                                        {
                                            cumulative += bidVolumes[priceCounter];
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    bidVolumes2.Add(cumulative);
                                }
                            }
                        }
                        else
                        {
                            // Mirrors the bid logic with prices reversed. An ask at or below a bid
                            // is matched against bid sizes, new best asks are inserted at the
                            // front, and downMove and askVolumeInBigMove take the place of the bid
                            // counters.
                            int askPricesDimension = askPrices.Count;
                            bool askMove = false;

                            if (valueInMoney2 > 0)
                            {
                                if (askPricesDimension == 0)
                                {
                                    int decrement = 0;
                                    // Bids are walked from the highest, and each one at or above
                                    // the ask price (within half a point) is consumed whole or
                                    // reduced, exactly as the asks are for an incoming bid.
                                    for (int priceCounter = 0; priceCounter < bidPrices.Count; priceCounter++)
                                    {
                                        if (microPrice2 < bidPrices[priceCounter] + halfPipSize)
                                        {
                                            if (valueInMoney2 > bidVolumes[priceCounter] - minAmount)
                                            {
                                                cumulativeBidVolume -= bidVolumes[priceCounter];
                                                decrement = priceCounter + 1;
                                                valueInMoney2 -= bidVolumes[priceCounter];
                                            }
                                            else
                                            {
                                                cumulativeBidVolume -= valueInMoney2;
                                                bidVolumes[priceCounter] -= valueInMoney2;
                                                valueInMoney2 = 0;
                                            }

                                            if (valueInMoney2 < minAmount)
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    if (decrement > 0)
                                    {
                                        bidPrices.RemoveRange(0, decrement);
                                        bidVolumes.RemoveRange(0, decrement);

                                        // check if anything left over at beginning of list
                                        if ((bidVolumes.Count > 0) && bidVolumes[0] < minAmount)
                                        {
                                            int decrement2 = bidVolumes.Count;
                                            for (int priceCounter = 1; priceCounter < bidVolumes.Count; priceCounter++)
                                            {
                                                if (bidVolumes[priceCounter] > minAmount)
                                                {
                                                    decrement2 = priceCounter;
                                                    break;
                                                }
                                            }
                                            bidPrices.RemoveRange(0, decrement2);
                                            bidVolumes.RemoveRange(0, decrement2);
                                        }
                                    }

                                    // A remainder above minAmount becomes the single ask level,
                                    // counted as a down move and as +1 in askVolumeInBigMove.
                                    if (valueInMoney2 > minAmount)
                                    {
                                        askPrices.Add(microPrice2);
                                        askVolumes.Add(Convert.ToInt32(valueInMoney2));

                                        cumulativeAskVolume += valueInMoney2;
                                        downMove++;
                                        askMove = true;
                                        askVolumeInBigMove++;
                                    }
                                }
                                else if (microPrice2 < askPrices[0] - halfPipSize)
                                {
                                    int decrement = 0;
                                    for (int priceCounter = 0; priceCounter < bidPrices.Count; priceCounter++)
                                    {
                                        if (microPrice2 < bidPrices[priceCounter] + halfPipSize)
                                        {
                                            if (valueInMoney2 > bidVolumes[priceCounter] - minAmount)
                                            {
                                                cumulativeBidVolume -= bidVolumes[priceCounter];
                                                decrement = priceCounter + 1;
                                                valueInMoney2 -= bidVolumes[priceCounter];
                                            }
                                            else
                                            {
                                                cumulativeBidVolume -= valueInMoney2;
                                                bidVolumes[priceCounter] -= valueInMoney2;
                                                valueInMoney2 = 0;
                                            }

                                            if (valueInMoney2 < minAmount)
                                            {
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    if (decrement > 0)
                                    {
                                        bidPrices.RemoveRange(0, decrement);
                                        bidVolumes.RemoveRange(0, decrement);

                                        // check if anything left over at beginning of list
                                        if ((bidVolumes.Count > 0) && bidVolumes[0] < minAmount)
                                        {
                                            int decrement2 = bidVolumes.Count;
                                            for (int priceCounter = 1; priceCounter < bidVolumes.Count; priceCounter++)
                                            {
                                                if (bidVolumes[priceCounter] > minAmount)
                                                {
                                                    decrement2 = priceCounter;
                                                    break;
                                                }
                                            }
                                            bidPrices.RemoveRange(0, decrement2);
                                            bidVolumes.RemoveRange(0, decrement2);
                                        }
                                    }

                                    if (valueInMoney2 > minAmount)
                                    {
                                        // update both lists
                                        double levelPrice = microPrice2;
                                        // Example: best ask 1.10010 and a remainder at 1.10007
                                        // insert 1.10007, 1.10008 and 1.10009 with volumes size,
                                        // 0, 0. This adds to the total and to downMove but not to
                                        // askVolumeInBigMove.
                                        double[] newAsks = new double[Convert.ToInt32(Math.Round(((askPrices[0] - microPrice2) / pointSize), 0))];

                                        for (int priceCounterToFillUp = 0; priceCounterToFillUp < newAsks.Length; priceCounterToFillUp++)
                                        {
                                            newAsks[priceCounterToFillUp] = levelPrice;
                                            levelPrice += pointSize;
                                        }

                                        // micro - work arround
                                        double[] newAskZeroDepth = new double[newAsks.Length];
                                        newAskZeroDepth[0] = valueInMoney2;
                                        askPrices.InsertRange(0, newAsks);
                                        askVolumes.InsertRange(0, newAskZeroDepth);

                                        cumulativeAskVolume += valueInMoney2;
                                        downMove++;
                                        askMove = true;
                                    }
                                }
                                else if (microPrice2 > askPrices[askPricesDimension - 1] + halfPipSize)
                                {
                                    // update both lists

                                    double levelPrice = microPrice2;
                                    // No matching is done for an ask above the worst ask. The
                                    // counters change only when the appended level is within depth
                                    // of the best ask.
                                    double[] newAsks = new double[Convert.ToInt32(Math.Round(((microPrice2 - askPrices[askPricesDimension - 1]) / pointSize), 0))];

                                    for (int priceCounterToFillUp = newAsks.Length - 1; priceCounterToFillUp >= 0; priceCounterToFillUp--)
                                    {
                                        newAsks[priceCounterToFillUp] = levelPrice;
                                        levelPrice -= pointSize;
                                    }

                                    // micro - work arround
                                    double[] newAskZeroDepth = new double[newAsks.Length];
                                    newAskZeroDepth[newAsks.Length - 1] = valueInMoney2;
                                    askPrices.AddRange(newAsks);
                                    askVolumes.AddRange(newAskZeroDepth);

                                    if (microPrice2 < askPrices[0] + depthMFSI)
                                    {
                                        cumulativeAskVolume += valueInMoney2;
                                        downMove++;
                                        askMove = true;
                                        askVolumeInBigMove++;
                                    }
                                }
                                else
                                {
                                    // The index is the distance above the best ask in points.
                                    // Within depth, askVolumeInBigMove rises on a larger size and
                                    // falls on an equal or smaller one.
                                    int positionInList = Convert.ToInt32(Math.Round(((microPrice2 - askPrices[0]) / pointSize), 0));

                                    if (microPrice2 < askPrices[0] + depthMFSI)
                                    {
                                        cumulativeAskVolume += valueInMoney2 - askVolumes[positionInList];
                                        downMove++;
                                        askMove = true;

                                        if (valueInMoney2 > askVolumes[positionInList])
                                        {
                                            askVolumeInBigMove++;
                                        }
                                        else
                                        {
                                            askVolumeInBigMove--;
                                        }
                                    }
                                    askVolumes[positionInList] = valueInMoney2;
                                }
                            }
                            else if (askPricesDimension > 0)
                            {
                                // A size of zero or less inside the ask grid overwrites that level
                                // and, within depth, counts as a down move and -1.
                                if (microPrice2 < askPrices[askPricesDimension - 1] + halfPipSize && microPrice2 > askPrices[0] - halfPipSize)
                                {
                                    int positionInList = Convert.ToInt32(Math.Round(((microPrice2 - askPrices[0]) / pointSize), 0));

                                    if (microPrice2 < askPrices[0] + depthMFSI)
                                    {
                                        cumulativeAskVolume += valueInMoney2 - askVolumes[positionInList];
                                        downMove++;
                                        askMove = true;

                                        askVolumeInBigMove--;
                                    }
                                    askVolumes[positionInList] = valueInMoney2;

                                    // When the best ask is emptied, leading levels are removed up
                                    // to the first one with positive size; with none left the side
                                    // is cleared.
                                    if (positionInList == 0)
                                    {
                                        // check if ask still has something on that level
                                        int decrement = askPricesDimension;
                                        for (int priceCounter = 1; priceCounter < askPricesDimension; priceCounter++)
                                        {
                                            if (askVolumes[priceCounter] > 0)
                                            {
                                                decrement = priceCounter;
                                                break;
                                            }
                                        }
                                        askPrices.RemoveRange(0, decrement);
                                        askVolumes.RemoveRange(0, decrement);
                                    }

                                }
                            }

                            // ask volume in current half move
                            if (askPrices.Count > 0)
                            {
                                if (askMove)
                                {
                                    double cumulative = 0;
                                    // Asks ascend, so the sum covers the levels priced below best
                                    // ask plus depthMFSI and stops at the first one outside.
                                    double depthLimit = askPrices[0] + depthMFSI;
                                    for (int priceCounter = 0; priceCounter < askPrices.Count; priceCounter++)
                                    {
                                        if (askPrices[priceCounter] < depthLimit)
                                        {
                                            cumulative += askVolumes[priceCounter];
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    askVolumes2.Add(cumulative);
                                }
                            }
                        }
                    }
                    // microprice needs to be inbvetween

                } // END while - while (readerPosition < (int)orderBookDataInList.LongLength && orderBookDataInList[readerPosition] == tickImportMarker)

                // When the record just read ends the file, the open interval is written with its
                // nominal begin and end. This happens only if that last record carried entries and
                // the bid side is not empty.
                if (readerPosition == (int)orderBookDataInList.LongLength)
                {
                    if (bidVolumes2.Count > 0) bidVolumeInHalfSizeMove = bidVolumes2[bidVolumes2.Count - 1];
                    if (askVolumes2.Count > 0) askVolumeInHalfSizeMove = askVolumes2[askVolumes2.Count - 1];
                    if (orderBookEntry && bidPrices.Count > 0)
                    {
                        priceAtIntervalBegin = bidPrices[0];
                        result.Add(new double[] { beginDateTime.ToOADate(), endDateTime.ToOADate(), cumulativeBidVolume, cumulativeAskVolume, upMove, downMove, bidVolumeInHalfSizeMove, askVolumeInHalfSizeMove, bidVolumeInBigMove, askVolumeInBigMove, priceAtIntervalBegin });
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Builds the day's file path from the storage root, the date directory text and the run
        /// code, and hands it on together with the depth and the interval in minutes.
        /// </summary>
        public List<double[]> GetInfoFromOBFXTickData(string runCode, DateTime date, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            string dateString = csUtilities.GetDateDirectoryExtension(date);
            string filePath = csUtilities.orderBookFXBinaryStoragePath + dateString + runCode + ".bin";

            return GetInfoFromOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes);
        }

        /// <summary>
        /// The text after the last backslash of this path, without .bin, is what the seconds
        /// overload checks for JPY to choose the point size.
        /// </summary>
        public List<double[]> GetInfoFromOBFXTickData(DateTime date, string runCode, double obfxMFSIDepthInPips, int timeIntervalInSeconds)
        {
            string dateString = csUtilities.GetDateDirectoryExtension(date);
            string filePath = csUtilities.orderBookFXBinaryStoragePath + dateString + runCode + ".bin";

            return GetInfoFromOBFXTickData(obfxMFSIDepthInPips, timeIntervalInSeconds, filePath);
        }

        public List<double[]> GetInfoFromOBFXTickData(string runCode, DateTime startDate, DateTime endDate, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            List<double[]> result = new List<double[]>();

            // Days run from startDate's date through endDate's date inclusive, so a start after
            // the end gives an empty list. Saturdays are skipped and Sundays are read.
            for (DateTime dayCounter = startDate.Date; dayCounter.Date <= endDate.Date; dayCounter = dayCounter.AddDays(1))
            {
                if (dayCounter.DayOfWeek != DayOfWeek.Saturday)
                {
                    string dateString = csUtilities.GetDateDirectoryExtension(dayCounter);
                    string filePath = csUtilities.orderBookFXBinaryStoragePath + dateString + runCode + ".bin";

                    // Each day's rows are appended in date order.
                    result.AddRange(GetInfoFromOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes));
                }
            }

            return result;
        }

        public List<double[]> GetInfoFromOBFXTickData(DateTime startDate, DateTime endDate, string runCode, double obfxMFSIDepthInPips, int timeIntervalInSeconds)
        {
            List<double[]> result = new List<double[]>();

            // Same day walk as the minutes range overload: inclusive dates, Saturdays skipped, and
            // an empty list when the start is after the end.
            for (DateTime dayCounter = startDate.Date; dayCounter.Date <= endDate.Date; dayCounter = dayCounter.AddDays(1))
            {
                if (dayCounter.DayOfWeek != DayOfWeek.Saturday)
                {
                    string dateString = csUtilities.GetDateDirectoryExtension(dayCounter);
                    string filePath = csUtilities.orderBookFXBinaryStoragePath + dateString + runCode + ".bin";

                    // Each day's file is replayed on its own with a fresh book and a fresh
                    // reference price, and its rows are appended in date order.
                    result.AddRange(GetInfoFromOBFXTickData(obfxMFSIDepthInPips, timeIntervalInSeconds, filePath));
                }
            }

            return result;
        }
    }
}
