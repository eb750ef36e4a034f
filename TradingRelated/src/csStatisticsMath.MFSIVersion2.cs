/*
 * Replays one day's binary order-book tick file to rebuild bid and ask price ladders, and turns
 * them into bars labelled by colour and carrying a signed depth value. The file-path method reads
 * the same bytes twice. The first pass replays updates only until both sides hold more than one
 * non-empty level, and takes the best bid as a reference price. The second pass clears the ladders
 * and replays the file again, skipping updates more than 500 pips from that reference, and closes
 * a bar when a record's time passes the interval end. The date overload and the range overload
 * only build paths and call the file-path method, the range one once per non-Saturday day.
 */
using DataAccess;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Data;
using QLNet;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {

        /// <summary>
        /// Returns the bars for one tick file, and an empty file gives an empty list. Ladders and
        /// book sizes built in the first pass are discarded before the second pass, so only
        /// priceReference carries from one pass to the other.
        /// </summary>
        public List<csOHLCData> GetMFSIVersion2FromOBFXTickData(string filePath,
            double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            // Only bars closed after two earlier bars have been recorded are added here. Each has
            // a colour label as its first argument and the signed depth value as its seventh.
            List<csOHLCData> MFSIData = new List<csOHLCData>();

            var data = csIO.ReadBinaryFile(filePath);

            // An empty file ends the work before the date is parsed from the path or any bar is
            // created.
            if (data.LongLength == 0)
            {
                return MFSIData;
            }

            // The four lists form two price ladders with one entry per smallest price step. Bids
            // run downwards from index 0, the best (highest) bid, and asks run upwards from index
            // 0, the best (lowest) ask. Gaps between known prices are filled with zero-size
            // placeholder levels, so a level's index can be computed straight from its price
            // distance to index 0.
            List<double> bidPriceList = new List<double>();
            List<double> askPriceList = new List<double>();
            List<double> askSizeList = new List<double>();
            List<double> bidSizeList = new List<double>();

            double timeInterval = Convert.ToDouble(timeIntervalInMinutes);
            // The first bar starts at midnight of the date parsed from the file path, not at the
            // first tick's time. endTime is the boundary a record's time must pass to close the
            // bar.
            DateTime startTime = csDatabaseRelated.GetDateFromSourcePath(filePath).Date;
            DateTime endTime = startTime.AddMinutes(timeInterval);
            // Book sizes sum size only on levels within the depth window of the best price. They
            // are zeroed at each closed bar, and after that the delta updates below make them hold
            // net change since the bar began, not total resting depth.
            double bidBookSize = 0;
            double askBookSize = 0;
            csOHLCData statisticsResult;
            // Each record is a marker byte followed by an 8-byte time. Each update inside it is an
            // 'E' byte, a one-byte side, an 8-byte price and a 4-byte size. dateTimeInBytes is
            // reused as the buffer for both the time and the price.
            int dateTimeBytes = 8;
            int bidAskSizeBytes = 4;
            // runCode is taken from the file name, after the last '\' of the path as the callers
            // build it, so the JPY check below picks the pip step.
            string runCode = System.IO.Path.GetFileNameWithoutExtension(filePath.Replace('\\', '/'));
            // Holds the last two closed bars. A bar is emitted only once two earlier bars exist,
            // so the first two closed bars of each file produce no output.
            List<csOHLCData> twoUsedMFSIDataArray = new List<csOHLCData>();
            // The working bar, reused across intervals; High == 0 marks a bar that has seen no buy
            // price yet.
            statisticsResult = new csOHLCData(runCode, startTime, 0, 0, 0, 0, 0);
            int dataIndex = 0;
            int j = 0;
            byte[] dateTimeInBytes = new byte[dateTimeBytes];
            byte[] bidAskSizeInBytes = new byte[bidAskSizeBytes];


            // digitPip is the smallest price step: 0.001 for JPY pairs and 0.00001 otherwise. One
            // pip is ten steps throughout this method.
            double digitPip;
            double smallestDigitToCalPip = 0.00001;
            double smallestDigitWithJPYPipToCalPip = 0.001;
            if (runCode.Contains("JPY"))
            {
                digitPip = smallestDigitWithJPYPipToCalPip;
            }
            else
            {
                digitPip = smallestDigitToCalPip;
            }

            // Half a step is the tolerance on every ladder price comparison, so two doubles that
            // differ only by rounding error still count as the same level.
            double confiningWindow = digitPip / 2;
            // Price distance from the best level within which size counts toward the book sizes.
            // Example: a depth of 5 pips on a non-JPY pair gives 5 * 0.00001 * 10 + 0.000005 =
            // 0.000505, which covers the best level and the 50 steps beyond it.
            double windowToDetectSignificantBookSize = obfxMFSIDepthInPips * digitPip * 10 + confiningWindow;

            // Single-byte ASCII codes of the record format: 'E' starts each update inside a
            // record, and the side byte follows it.
            var asciiEncoding = new System.Text.ASCIIEncoding();
            var buyChar = asciiEncoding.GetBytes("B")[0];
            var sellChar = asciiEncoding.GetBytes("A")[0];
            var orderChar = asciiEncoding.GetBytes("T")[0];
            var updateChar = asciiEncoding.GetBytes("E")[0];

            // Starts as the sell code and is overwritten by each update before it is used.
            byte tickType = sellChar;

            // Best bid at the moment the first pass finds a two-sided book; it stays 0 if that
            // never happens.
            double priceReference = 0;


            // First pass: replays records only until both sides of the ladder hold more than one
            // non-empty level, to fix a reference price. No bars are built here.
            while (dataIndex < data.LongLength)
            {


                // Skips the record's marker byte without checking it, then copies the 8-byte time,
                // which this pass does not use.
                dataIndex++;
                j = 0;
                while (j < dateTimeBytes)
                {
                    // After the copy, dataIndex sits on the byte after the time, which is either
                    // an 'E' update marker or the next record's marker byte.
                    dateTimeInBytes[j] = data[dataIndex];
                    j += 1;
                    dataIndex++;
                }

                // Consumes each 'E' update of this record; the dataIndex bound stops the loop when
                // the data ends right after a record.
                while (dataIndex < data.LongLength && data[dataIndex] == updateChar)
                {
                    dataIndex++;// move to the type
                    // The side byte follows the 'E' marker.
                    tickType = data[dataIndex];
                    dataIndex++;
                    j = 0;
                    while (j < dateTimeBytes)
                    {
                        dateTimeInBytes[j] = data[dataIndex];
                        j += 1;
                        dataIndex++;
                    }

                    // The price is the next 8 bytes read as a double through the reused buffer, in
                    // the machine's byte order as BitConverter uses.
                    double orderPrice = BitConverter.ToDouble(dateTimeInBytes, 0);
                    j = 0;
                    while (j < bidAskSizeBytes)
                    {
                        bidAskSizeInBytes[j] = data[dataIndex];
                        j += 1;
                        dataIndex++;
                    }

                    // The size is a signed 32-bit value widened to double; zero or a negative
                    // value takes the cancel branch below.
                    double orderSize = BitConverter.ToInt32(bidAskSizeInBytes, 0);
                    // The side byte is compared only with 'B'; every other value, including 'A',
                    // takes the sell branch.
                    if (tickType == buyChar) // the tick is a buy
                    {
                        // Every insert and remove must touch a price list and its size list
                        // (bidPriceList/bidSizeList, askPriceList/askSizeList) at the same index.
                        int bidCount = bidPriceList.Count;
                        // A positive size replaces the level's previous size rather than adding to
                        // it.
                        if (orderSize > 0)
                        {
                            // An empty bid side gets the order as its only level, and it counts
                            // toward bidBookSize because it is the best bid.
                            if (bidCount == 0)
                            {
                                bidPriceList.Add(orderPrice);
                                bidSizeList.Add(orderSize);
                                bidBookSize += orderSize;
                            }
                            else if (orderPrice > bidPriceList[0] + confiningWindow)
                            {

                                // A bid above the current best becomes the new best. The gap is
                                // filled with one level per step: the new price at index 0 and
                                // zero-size placeholders below it. Example: best 1.10000 and order
                                // 1.10003 give round(0.00003 / 0.00001) = 3 levels 1.10003,
                                // 1.10002, 1.10001 with sizes orderSize, 0, 0.
                                double priceToAdd = orderPrice;
                                double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((orderPrice - bidPriceList[0]) / digitPip, 0))];
                                for (int i = 0; i < priceToAddArray.Length; i++)
                                {
                                    priceToAddArray[i] = priceToAdd;
                                    priceToAdd -= digitPip;
                                }

                                double[] quantityToAddArray = new double[priceToAddArray.Length];
                                // Only the new best level gets the order's size; the gap levels
                                // keep the default 0.
                                quantityToAddArray[0] = orderSize;

                                // Prices and sizes are inserted at the same index so the lists
                                // stay aligned. The new best is at distance 0, inside the depth
                                // window, so its size is added without a check.
                                bidPriceList.InsertRange(0, priceToAddArray);
                                bidSizeList.InsertRange(0, quantityToAddArray);
                                bidBookSize += orderSize;
                            }
                            else if (orderPrice < bidPriceList[bidCount - 1] - confiningWindow)
                            {
                                // A bid below the worst known level is appended, with placeholders
                                // filled backwards from the last slot. Example: worst 1.09990 and
                                // order 1.09987 give 3 levels 1.09989, 1.09988, 1.09987 with sizes
                                // 0, 0, orderSize.
                                double priceToAdd = orderPrice;
                                double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((bidPriceList[bidCount - 1] - orderPrice) / digitPip, 0))];

                                for (int i = priceToAddArray.Length - 1; i >= 0; i--)
                                {
                                    priceToAddArray[i] = priceToAdd;
                                    priceToAdd += digitPip;
                                }

                                double[] quantityToAddArray = new double[priceToAddArray.Length];
                                quantityToAddArray[priceToAddArray.Length - 1] = orderSize;

                                bidPriceList.AddRange(priceToAddArray);
                                bidSizeList.AddRange(quantityToAddArray);

                                // A level appended far down adds to bidBookSize only if it lies
                                // within the depth window below the best bid.
                                if (orderPrice > bidPriceList[0] - windowToDetectSignificantBookSize)
                                {
                                    bidBookSize += orderSize;
                                }
                            }
                            else
                            {
                                // Inside the ladder, the index is the rounded step distance from
                                // the best bid; for example, best 1.10000 and order 1.09996 give
                                // index 4. The book size moves by the new size minus the old one,
                                // so re-setting a level does not double count it.
                                int arrayOrderIndex = Convert.ToInt32(Math.Round((bidPriceList[0] - orderPrice) / digitPip, 0));
                                if (orderPrice > bidPriceList[0] - windowToDetectSignificantBookSize)
                                {
                                    bidBookSize += orderSize - bidSizeList[arrayOrderIndex];
                                }
                                bidSizeList[arrayOrderIndex] = orderSize;
                            }

                            // A bid at or above ask levels crosses them. Asks are scanned from the
                            // best upwards, each crossed size is taken out of askBookSize, and the
                            // scan stops at the first ask above the bid. Example: asks 1.10001,
                            // 1.10002, 1.10003 and a bid at 1.10002 remove the first two.
                            int askCount = askPriceList.Count;
                            int crossedAskLevels = 0;
                            for (int i = 0; i < askCount; i++)
                            {
                                if (orderPrice > askPriceList[i] - confiningWindow)
                                {
                                    // Each crossed level's size is subtracted from askBookSize,
                                    // whether or not that level lay in the depth window.
                                    askBookSize -= askSizeList[i];
                                    crossedAskLevels = i + 1;
                                }
                                else
                                {
                                    break;
                                }
                            }


                            if (crossedAskLevels > 0)
                            {
                                // Both ask lists lose the same count from the front, so they stay
                                // aligned.
                                askPriceList.RemoveRange(0, crossedAskLevels);
                                askSizeList.RemoveRange(0, crossedAskLevels);
                            }
                        }
                        else // the tick is a cancel buy
                        {
                            // A cancel touches only a level already inside the ladder; a price
                            // outside it, or an empty side, is ignored. The level's size becomes
                            // the update's size, and in this pass the emptied level stays in place
                            // even at index 0.
                            if (bidCount > 0 && orderPrice > bidPriceList[bidCount - 1] - confiningWindow && orderPrice < bidPriceList[0] + confiningWindow)
                            {
                                int arrayOrderIndex = Convert.ToInt32(Math.Round((bidPriceList[0] - orderPrice) / digitPip, 0));
                                if (orderPrice > bidPriceList[0] - windowToDetectSignificantBookSize)
                                {
                                    bidBookSize += orderSize - bidSizeList[arrayOrderIndex];
                                }
                                bidSizeList[arrayOrderIndex] = orderSize;
                            }
                        }
                    }
                    else // the tick is a sell
                    {
                        // Sell handling mirrors the bid side with directions swapped: asks grow
                        // upwards from index 0, so a lower price becomes the new best and a higher
                        // one extends the end.
                        int askCount = askPriceList.Count;
                        if (orderSize > 0)
                        {
                            if (askCount == 0)
                            {
                                askPriceList.Add(orderPrice);
                                askSizeList.Add(orderSize);
                                askBookSize += orderSize;
                            }
                            else if (orderPrice < askPriceList[0] - confiningWindow)
                            {
                                // Example: best ask 1.10005 and order 1.10002 give 3 levels
                                // 1.10002, 1.10003, 1.10004 with sizes orderSize, 0, 0, inserted
                                // at the front.
                                double priceToAdd = orderPrice;
                                double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((askPriceList[0] - orderPrice) / digitPip, 0))];

                                for (int i = 0; i < priceToAddArray.Length; i++)
                                {
                                    priceToAddArray[i] = priceToAdd;
                                    priceToAdd += digitPip;
                                }

                                double[] quantityToAddArray = new double[priceToAddArray.Length];
                                quantityToAddArray[0] = orderSize;

                                askPriceList.InsertRange(0, priceToAddArray);
                                askSizeList.InsertRange(0, quantityToAddArray);
                                askBookSize += orderSize;
                            }
                            else if (orderPrice > askPriceList[askCount - 1] + confiningWindow)
                            {
                                // Example: worst ask 1.10010 and order 1.10013 give 3 levels
                                // 1.10011, 1.10012, 1.10013 with sizes 0, 0, orderSize, appended
                                // at the end.
                                double priceToAdd = orderPrice;
                                double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((orderPrice - askPriceList[askCount - 1]) / digitPip, 0))];

                                for (int i = priceToAddArray.Length - 1; i >= 0; i--)
                                {
                                    priceToAddArray[i] = priceToAdd;
                                    priceToAdd -= digitPip;
                                }

                                double[] quantityToAddArray = new double[priceToAddArray.Length];
                                quantityToAddArray[priceToAddArray.Length - 1] = orderSize;

                                askPriceList.AddRange(priceToAddArray);
                                askSizeList.AddRange(quantityToAddArray);

                                // An ask appended far up counts only if it lies within the depth
                                // window above the best ask.
                                if (orderPrice < askPriceList[0] + windowToDetectSignificantBookSize)
                                {
                                    askBookSize += orderSize;
                                }
                            }
                            else
                            {
                                // The index is the rounded step distance above the best ask, and
                                // the book size again moves by the size difference.
                                int arrayOrderIndex = Convert.ToInt32(Math.Round((orderPrice - askPriceList[0]) / digitPip, 0));
                                if (orderPrice < askPriceList[0] + windowToDetectSignificantBookSize)
                                {
                                    askBookSize += orderSize - askSizeList[arrayOrderIndex];
                                }
                                askSizeList[arrayOrderIndex] = orderSize;
                            }

                            // A sell at or below bid levels removes them from the best bid
                            // downwards and subtracts their sizes from bidBookSize.
                            int bidCount = bidPriceList.Count;
                            int crossedBidLevels = 0;
                            for (int i = 0; i < bidCount; i++)
                            {
                                if (orderPrice < bidPriceList[i] + confiningWindow)
                                {
                                    bidBookSize -= bidSizeList[i];
                                    crossedBidLevels = i + 1;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            if (crossedBidLevels > 0)
                            {
                                bidPriceList.RemoveRange(0, crossedBidLevels);
                                bidSizeList.RemoveRange(0, crossedBidLevels);
                            }
                        }
                        else // the tick is a cancel sell
                        {
                            // Same rule as a bid cancel: the update applies only if its price lies
                            // within the current ask ladder.
                            if (askCount > 0 && orderPrice < askPriceList[askCount - 1] + confiningWindow && orderPrice > askPriceList[0] - confiningWindow)
                            {
                                int arrayOrderIndex = Convert.ToInt32(Math.Round((orderPrice - askPriceList[0]) / digitPip, 0));
                                if (orderPrice < askPriceList[0] + windowToDetectSignificantBookSize)
                                {
                                    askBookSize += orderSize - askSizeList[arrayOrderIndex];
                                }
                                askSizeList[arrayOrderIndex] = orderSize;
                            }

                        }
                    }

                }
                // The stop test runs after each whole record. The count check only avoids scanning
                // until each side has two entries; the scans then require two non-zero levels per
                // side, since placeholders hold zero.
                if (bidPriceList.Count > 1 && askPriceList.Count > 1)
                {
                    int bidCount1 = 0;
                    for (int i = 0; i < bidSizeList.Count; i++)
                    {
                        if (bidSizeList[i] > 0)
                        {
                            bidCount1++;
                        }
                    }
                    int askCount1 = 0;
                    for (int i = 0; i < askSizeList.Count; i++)
                    {
                        if (askSizeList[i] > 0)
                        {
                            askCount1++;
                        }
                    }

                    if (bidCount1 > 1 && askCount1 > 1)
                    {
                        // This best bid centres the price filter of the second pass; the first
                        // pass stops here without reading the rest of the file.
                        priceReference = bidPriceList[0];
                        break;
                    }
                }

            }

            // Second pass: start again from the first byte with empty ladders and zero book sizes;
            // only priceReference is kept.
            dataIndex = 0;
            j = 0;
            dateTimeInBytes = new byte[dateTimeBytes];
            bidPriceList.Clear();
            askPriceList.Clear();
            askSizeList.Clear();
            bidSizeList.Clear();
            bidBookSize = 0;
            askBookSize = 0;

            // Updates are kept only if strictly within 500 pips of priceReference. For example,
            // 1.10000 on a non-JPY pair gives 1.05000 to 1.15000. If priceReference stayed 0, the
            // window is centred on zero.
            double bidMarketOrderWindow = priceReference - (digitPip * 10 * 500);
            double askMarketOrderWindow = priceReference + (digitPip * 10 * 500);


            // Each record's time is checked against the bar end before its updates are applied, so
            // the record that crosses a boundary counts in the new bar.
            while (dataIndex < data.LongLength)
            {


                dataIndex++;
                j = 0;
                while (j < dateTimeBytes)
                {
                    dateTimeInBytes[j] = data[dataIndex];
                    j += 1;
                    dataIndex++;
                }

                // The 8 time bytes are read as DateTime ticks.
                long time = BitConverter.ToInt64(dateTimeInBytes, 0);
                DateTime tickTime = new DateTime(time);
                // A bar closes only when a record's time is strictly after endTime.
                if (tickTime > endTime)
                {
                    DateTime checkStartTime = startTime;
                    // The closing time is the crossing record's time cut to the minute. Example:
                    // with a 5-minute interval and a bar from 00:00, a record at 00:07:30 closes
                    // the bar as 00:00 to 00:07, and the next bar runs 00:07 to 00:12.
                    DateTime checkEndTime = new DateTime(tickTime.Year, tickTime.Month, tickTime.Day, tickTime.Hour, tickTime.Minute, 0);
                    // A bar with no buy price (High still 0) is not closed: start, end and book
                    // sizes are left alone, so the bar keeps growing until a later record closes
                    // it with a price.
                    if (statisticsResult.High > 0)
                    {
                        statisticsResult.EndTime = checkEndTime;
                        // The first two closed bars only fill the history and add nothing to the
                        // output.
                        if (twoUsedMFSIDataArray.Count < 2)
                        {
                            twoUsedMFSIDataArray.Add(statisticsResult.CloneThis());
                        }
                        else
                        {
                            // A positive bookDepth means more size was recorded on the ask side
                            // than on the bid side during this bar.
                            double bookDepth = askBookSize - bidBookSize;

                            // Compares this bar's midpoint (High + Low) / 2 with the mean of the
                            // two previous bars' midpoints; previous midpoints 1.1000 and 1.1002
                            // average 1.1001, so 1.1003 is above. Above: blue when bids outweigh
                            // asks, green otherwise, both with values of zero or more. Not above:
                            // red with the negative depth when bids outweigh asks, yellow with
                            // minus depth otherwise, both zero or less.
                            if (((statisticsResult.High + statisticsResult.Low) / 2) > ((twoUsedMFSIDataArray[0].High + twoUsedMFSIDataArray[0].Low + twoUsedMFSIDataArray[1].High + twoUsedMFSIDataArray[1].Low) / 4))
                            {
                                if (bookDepth < 0)
                                {
                                    MFSIData.Add(new csOHLCData("blue", checkStartTime, checkEndTime,
                                    0, 0, 0, -bookDepth, csOHLCData.BidAskLast.Last));
                                }
                                else
                                {
                                    MFSIData.Add(new csOHLCData("green", checkStartTime, checkEndTime,
                                    0, 0, 0, bookDepth, csOHLCData.BidAskLast.Last));
                                }

                            }
                            else
                            {
                                if (bookDepth < 0)
                                {
                                    MFSIData.Add(new csOHLCData("red", checkStartTime, checkEndTime,
                                    0, 0, 0, bookDepth, csOHLCData.BidAskLast.Last));
                                }
                                else
                                {
                                    MFSIData.Add(new csOHLCData("yellow", checkStartTime, checkEndTime,
                                    0, 0, 0, -bookDepth, csOHLCData.BidAskLast.Last));
                                }
                            }

                            // Slides the two-bar history: the older bar drops out and the
                            // just-closed bar's CloneThis result goes in, because statisticsResult
                            // itself is reset and reused.
                            twoUsedMFSIDataArray[0] = twoUsedMFSIDataArray[1];
                            twoUsedMFSIDataArray[1] = statisticsResult.CloneThis();
                        }
                        // The working bar moves to the next interval starting at the closing
                        // minute. Book sizes are zeroed, but the ladders keep their levels.
                        statisticsResult.StartTime = checkEndTime;
                        statisticsResult.EndTime = checkEndTime.AddMinutes(timeInterval);
                        // Zeroing High marks the new bar as empty until a buy price arrives.
                        statisticsResult.Open = statisticsResult.High =
                            statisticsResult.Low = statisticsResult.Close = 0;
                        bidBookSize = 0;
                        askBookSize = 0;
                        // The next boundary is measured from the closing minute, not from the old
                        // endTime, so bar lengths drift with record timing.
                        startTime = checkEndTime;
                        endTime = startTime.AddMinutes(timeInterval);

                    }
                }

                // Records whether this record carried any update; only then can the end-of-data
                // check below emit a final bar.
                bool inWindow = false;
                while (dataIndex < data.LongLength && data[dataIndex] == updateChar)
                {
                    inWindow = true;
                    dataIndex++;// move to the type
                    tickType = data[dataIndex];
                    dataIndex++;
                    j = 0;
                    while (j < dateTimeBytes)
                    {
                        dateTimeInBytes[j] = data[dataIndex];
                        j += 1;
                        dataIndex++;
                    }

                    double orderPrice = BitConverter.ToDouble(dateTimeInBytes, 0);
                    j = 0;
                    while (j < bidAskSizeBytes)
                    {
                        bidAskSizeInBytes[j] = data[dataIndex];
                        j += 1;
                        dataIndex++;
                    }

                    double orderSize = BitConverter.ToInt32(bidAskSizeInBytes, 0);
                    // Updates at or beyond the price window are skipped entirely, both for the
                    // ladder and for the bar prices.
                    if (orderPrice > bidMarketOrderWindow && orderPrice < askMarketOrderWindow)
                    {
                        if (tickType == buyChar) // the tick is a buy
                        {
                            int bidCount = bidPriceList.Count;
                            if (orderSize > 0)
                            {
                                // Bar prices come only from positive-size buy updates in the
                                // window: Close takes the latest price, and the first one sets
                                // Open, High and Low together.
                                statisticsResult.Close = orderPrice;
                                if (statisticsResult.High == 0)
                                {
                                    statisticsResult.Open = statisticsResult.Low = statisticsResult.High = orderPrice;
                                }
                                else if (orderPrice > statisticsResult.High)
                                {
                                    statisticsResult.High = orderPrice;
                                }
                                else if (orderPrice < statisticsResult.Low)
                                {
                                    statisticsResult.Low = orderPrice;
                                }

                                // From here the ladder update matches the first pass; only the
                                // cancel branches differ.
                                if (bidCount == 0)
                                {
                                    bidPriceList.Add(orderPrice);
                                    bidSizeList.Add(orderSize);
                                    bidBookSize += orderSize;
                                }
                                else if (orderPrice > bidPriceList[0] + confiningWindow)
                                {
                                    double priceToAdd = orderPrice;
                                    double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((orderPrice - bidPriceList[0]) / digitPip, 0))];
                                    for (int i = 0; i < priceToAddArray.Length; i++)
                                    {
                                        priceToAddArray[i] = priceToAdd;
                                        priceToAdd -= digitPip;
                                    }

                                    double[] quantityToAddArray = new double[priceToAddArray.Length];
                                    quantityToAddArray[0] = orderSize;

                                    bidPriceList.InsertRange(0, priceToAddArray);
                                    bidSizeList.InsertRange(0, quantityToAddArray);
                                    bidBookSize += orderSize;
                                }
                                else if (orderPrice < bidPriceList[bidCount - 1] - confiningWindow)
                                {
                                    double priceToAdd = orderPrice;
                                    double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((bidPriceList[bidCount - 1] - orderPrice) / digitPip, 0))];

                                    for (int i = priceToAddArray.Length - 1; i >= 0; i--)
                                    {
                                        priceToAddArray[i] = priceToAdd;
                                        priceToAdd += digitPip;
                                    }

                                    double[] quantityToAddArray = new double[priceToAddArray.Length];
                                    quantityToAddArray[priceToAddArray.Length - 1] = orderSize;

                                    bidPriceList.AddRange(priceToAddArray);
                                    bidSizeList.AddRange(quantityToAddArray);

                                    if (orderPrice > bidPriceList[0] - windowToDetectSignificantBookSize)
                                    {
                                        bidBookSize += orderSize;
                                    }
                                }
                                else
                                {
                                    int arrayOrderIndex = Convert.ToInt32(Math.Round((bidPriceList[0] - orderPrice) / digitPip, 0));
                                    if (orderPrice > bidPriceList[0] - windowToDetectSignificantBookSize)
                                    {
                                        bidBookSize += orderSize - bidSizeList[arrayOrderIndex];
                                    }
                                    bidSizeList[arrayOrderIndex] = orderSize;
                                }

                                int askCount = askPriceList.Count;
                                int crossedAskLevels = 0;
                                for (int i = 0; i < askCount; i++)
                                {
                                    if (orderPrice > askPriceList[i] - confiningWindow)
                                    {
                                        askBookSize -= askSizeList[i];
                                        crossedAskLevels = i + 1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                if (crossedAskLevels > 0)
                                {
                                    askPriceList.RemoveRange(0, crossedAskLevels);
                                    askSizeList.RemoveRange(0, crossedAskLevels);
                                }
                            }
                            else // the tick is a cancel buy
                            {
                                // Unlike the first pass, cancelling at the best bid also trims the
                                // front of the ladder.
                                if (bidCount > 0 && orderPrice > bidPriceList[bidCount - 1] - confiningWindow && orderPrice < bidPriceList[0] + confiningWindow)
                                {
                                    int arrayOrderIndex = Convert.ToInt32(Math.Round((bidPriceList[0] - orderPrice) / digitPip, 0));
                                    if (orderPrice > bidPriceList[0] - windowToDetectSignificantBookSize)
                                    {
                                        bidBookSize += orderSize - bidSizeList[arrayOrderIndex];
                                    }
                                    bidSizeList[arrayOrderIndex] = orderSize;

                                    // When the best bid is emptied, leading levels up to the next
                                    // level with size above zero are removed, so index 0 stays a
                                    // real bid. Example: sizes 0, 0, 7 after the cancel remove two
                                    // levels. If no later level has size, startIndex stays
                                    // bidCount and the whole side is cleared.
                                    if (arrayOrderIndex == 0)
                                    {
                                        int startIndex = bidCount;
                                        for (int i = 1; i < bidCount; i++)
                                        {
                                            if (bidSizeList[i] > 0)
                                            {
                                                startIndex = i;
                                                break;
                                            }
                                        }

                                        bidPriceList.RemoveRange(0, startIndex);
                                        bidSizeList.RemoveRange(0, startIndex);
                                    }
                                }
                            }
                        }
                        else // the tick is a sell
                        {
                            // Sell updates mirror the buy side and do not change the bar prices.
                            int askCount = askPriceList.Count;
                            if (orderSize > 0)
                            {
                                if (askCount == 0)
                                {
                                    askPriceList.Add(orderPrice);
                                    askSizeList.Add(orderSize);
                                    askBookSize += orderSize;
                                }
                                else if (orderPrice < askPriceList[0] - confiningWindow)
                                {
                                    double priceToAdd = orderPrice;
                                    double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((askPriceList[0] - orderPrice) / digitPip, 0))];
                                    for (int i = 0; i < priceToAddArray.Length; i++)
                                    {
                                        priceToAddArray[i] = priceToAdd;
                                        priceToAdd += digitPip;
                                    }

                                    double[] quantityToAddArray = new double[priceToAddArray.Length];
                                    quantityToAddArray[0] = orderSize;

                                    askPriceList.InsertRange(0, priceToAddArray);
                                    askSizeList.InsertRange(0, quantityToAddArray);
                                    askBookSize += orderSize;
                                }
                                else if (orderPrice > askPriceList[askCount - 1] + confiningWindow)
                                {
                                    double priceToAdd = orderPrice;
                                    double[] priceToAddArray = new double[Convert.ToInt32(Math.Round((orderPrice - askPriceList[askCount - 1]) / digitPip, 0))];

                                    for (int i = priceToAddArray.Length - 1; i >= 0; i--)
                                    {
                                        priceToAddArray[i] = priceToAdd;
                                        priceToAdd -= digitPip;
                                    }

                                    double[] quantityToAddArray = new double[priceToAddArray.Length];
                                    quantityToAddArray[priceToAddArray.Length - 1] = orderSize;

                                    askPriceList.AddRange(priceToAddArray);
                                    askSizeList.AddRange(quantityToAddArray);

                                    if (orderPrice < askPriceList[0] + windowToDetectSignificantBookSize)
                                    {
                                        askBookSize += orderSize;
                                    }
                                }
                                else
                                {
                                    int arrayOrderIndex = Convert.ToInt32(Math.Round((orderPrice - askPriceList[0]) / digitPip, 0));
                                    if (orderPrice < askPriceList[0] + windowToDetectSignificantBookSize)
                                    {
                                        askBookSize += orderSize - askSizeList[arrayOrderIndex];
                                    }
                                    askSizeList[arrayOrderIndex] = orderSize;
                                }

                                // A sell that crosses bids removes those bid levels, as in the
                                // first pass.
                                int bidCount = bidPriceList.Count;
                                int crossedBidLevels = 0;
                                for (int i = 0; i < bidCount; i++)
                                {
                                    if (orderPrice < bidPriceList[i] + confiningWindow)
                                    {
                                        bidBookSize -= bidSizeList[i];
                                        crossedBidLevels = i + 1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                if (crossedBidLevels > 0)
                                {
                                    bidPriceList.RemoveRange(0, crossedBidLevels);
                                    bidSizeList.RemoveRange(0, crossedBidLevels);
                                }
                            }
                            else // the tick is a cancel sell
                            {
                                if (askCount > 0 && orderPrice < askPriceList[askCount - 1] + confiningWindow && orderPrice > askPriceList[0] - confiningWindow)
                                {
                                    int arrayOrderIndex = Convert.ToInt32(Math.Round((orderPrice - askPriceList[0]) / digitPip, 0));
                                    if (orderPrice < askPriceList[0] + windowToDetectSignificantBookSize)
                                    {
                                        askBookSize += orderSize - askSizeList[arrayOrderIndex];
                                    }
                                    askSizeList[arrayOrderIndex] = orderSize;

                                    // Same trimming as for bids: an emptied best ask is removed
                                    // together with any placeholders up to the next ask that has
                                    // size.
                                    if (arrayOrderIndex == 0)
                                    {
                                        int startIndex = askCount;
                                        for (int i = 1; i < askCount; i++)
                                        {
                                            if (askSizeList[i] > 0)
                                            {
                                                startIndex = i;
                                                break;
                                            }
                                        }

                                        askPriceList.RemoveRange(0, startIndex);
                                        askSizeList.RemoveRange(0, startIndex);
                                    }
                                }

                            }
                        }
                    }
                }

                // The data ended inside this record, so a final partial bar may still be emitted.
                if (dataIndex == data.LongLength)
                {
                    if (inWindow)
                    {
                        // The final bar ends at the last record's minute, rounded up when there
                        // are seconds: 23:41:10 gives 23:42, while 23:41:00 stays 23:41.
                        DateTime startTime1 = new DateTime(tickTime.Year, tickTime.Month, tickTime.Day, tickTime.Hour, tickTime.Minute, 0);
                        if (tickTime.Second != 0)
                        {
                            startTime1 = startTime1.AddMinutes(1);
                        }
                        // The final bar is emitted only if it has a buy price and two earlier bars
                        // exist. It uses the bar's current startTime and is not added to the
                        // history.
                        if (statisticsResult.High > 0 && twoUsedMFSIDataArray.Count == 2)
                        {
                            DateTime checkStartTime = startTime;
                            DateTime checkEndTime = startTime1;
                            double bookDepth = askBookSize - bidBookSize;

                            // Same colour and sign rule as at a normal bar close.
                            if (((statisticsResult.High + statisticsResult.Low) / 2) > ((twoUsedMFSIDataArray[0].High + twoUsedMFSIDataArray[0].Low + twoUsedMFSIDataArray[1].High + twoUsedMFSIDataArray[1].Low) / 4))
                            {
                                if (bookDepth < 0)
                                {
                                    MFSIData.Add(new csOHLCData("blue", checkStartTime, checkEndTime,
                                    0, 0, 0, -bookDepth, csOHLCData.BidAskLast.Last));
                                }
                                else
                                {
                                    MFSIData.Add(new csOHLCData("green", checkStartTime, checkEndTime,
                                    0, 0, 0, bookDepth, csOHLCData.BidAskLast.Last));
                                }
                            }
                            else
                            {
                                if (bookDepth < 0)
                                {
                                    MFSIData.Add(new csOHLCData("red", checkStartTime, checkEndTime,
                                    0, 0, 0, bookDepth, csOHLCData.BidAskLast.Last));
                                }
                                else
                                {
                                    MFSIData.Add(new csOHLCData("yellow", checkStartTime, checkEndTime,
                                    0, 0, 0, -bookDepth, csOHLCData.BidAskLast.Last));
                                }
                            }
                        }

                    }

                }

            }


            // Bars are added in time order.
            return MFSIData;
        }


        /// <summary>
        /// This builds the day's file path from runCode and date. The JPY pip size is chosen from
        /// the run code in the file name.
        /// </summary>
        public List<csOHLCData> GetMFSIVersion2FromOBFXTickData(string runCode, DateTime date,
            double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {

            // The path is the folder path, the date directory text and the run code plus ".bin",
            // concatenated with no separator added here, so those parts must supply their own.
            string filePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) +
                runCode + ".bin";

            // The file-path overload reads the first bar's date back from this path.
            return GetMFSIVersion2FromOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes);

        }


        /// <summary>
        /// Returns the bars of each day from startDate to endDate inclusive, with times of day
        /// ignored. Each day's file is processed on its own, so the two-bar history restarts daily
        /// and the first two bars of each day are not output.
        /// </summary>
        public List<csOHLCData> GetMFSIVersion2FromOBFXTickData(string runCode, DateTime startDate, DateTime endDate,
            double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            List<csOHLCData> returnData = new List<csOHLCData>();



            // Stepping from startDate.Date keeps each iteration at midnight; if endDate is earlier
            // than startDate, no day is processed and the list is empty.
            for (DateTime date = startDate.Date; date.Date <= endDate.Date; date = date.AddDays(1))
            {
                if (date.DayOfWeek == DayOfWeek.Saturday)
                {
                    continue;//we do not have to take care when day is Saturday since the start is at 9PM on Sunday
                }

                string filePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) +
                runCode + ".bin";

                // Days are appended in date order; a day whose file reads as empty adds nothing.
                returnData.AddRange(GetMFSIVersion2FromOBFXTickData(filePath, obfxMFSIDepthInPips, timeIntervalInMinutes));
            }

            return returnData;
        }
    }
}
