/*
 * Rebuilds a price ladder for each side from a binary tick file and summarises it into one row per
 * time interval. GetInfoFromOBFXTickData loads the whole file and walks it twice. The first pass
 * replays entries without any matching. Its only purpose is a reference price: the best bid at the
 * first record where each side holds more than one non-empty level. The second pass clears the
 * same four ladder lists and replays the file within a price window around that reference. It
 * matches incoming volume against the opposite side and accumulates depth-limited amounts, update
 * counts and volume samples. A row of 11 doubles is appended whenever a record's timestamp passes
 * the current interval end, and once more after the last record if that record carried entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DataAccess;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {
        /// <summary>
        /// Gets the info from the OBFX tick data.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="obfxMFSIDepthInPips">The OBFX MFSI depth in pips.</param>
        /// <param name="timeIntervalInMinutes">The length of one result interval in minutes.</param>
        /// <returns>One row of figures for every result interval.</returns>
        public List<double[]> GetInfoFromOBFXTickData(string filePath, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            // Every double[] has 11 data:
            // 0.Date, 1.Time, 2.Cumulative Bid Amount, 3.Cumulative Ask Amount, 
            // 4.Bid Count, 5.Ask Count, 
            // 6.Average Bid, 7.Average Ask, 
            // 8.Bid Possibility, 9.Ask Possibility, 10.Bid Level
            List<double[]> resultList = new List<double[]>();
            // The whole file is read into memory, and both passes index into this one array
            // through the shared cursor i. An empty file returns the empty list before the path
            // date is looked up or any state is built.
            byte[] byteArray = csIO.ReadBinaryFile(filePath);
            if (byteArray.LongLength == 0)
            {
                return resultList;
            }
            // Ladder state shared by both passes. bidMFSIList holds bid prices from the best
            // (highest, index 0) downward, and askMFSIList holds ask prices from the best (lowest,
            // index 0) upward. Adjacent entries are one singleStep apart, with zero-size filler
            // levels between real prices. bidSizeList and askSizeList run parallel to them, so
            // every insert or removal below is done on a price list and its size list together,
            // and an index means the same level in both.
            List<double> bidMFSIList = new List<double>();
            List<double> askMFSIList = new List<double>();
            List<double> bidSizeList = new List<double>();
            List<double> askSizeList = new List<double>();
            double resultTimeInterval = Convert.ToDouble(timeIntervalInMinutes);
            // Intervals start from the date part of what GetDateFromSourcePath returns for the
            // path. With a 5-minute interval the first boundary is therefore midnight plus 5
            // minutes, 00:05.
            DateTime previousTime = csDatabaseRelated.GetDateFromSourcePath(filePath).Date;
            DateTime previousTimePlusResultInterval = previousTime.AddMinutes(resultTimeInterval);
            // Per-interval totals. cumBidAmount and cumAskAmount follow volume changes only at
            // levels within the depth limit of the best price. cntBid and cntAsk count the updates
            // that did so. bidList and askList collect one depth-limited volume sample per such
            // update, and their means become the average columns.
            double cumBidAmount = 0;
            double cumAskAmount = 0;
            int cntBid = 0;
            int cntAsk = 0;
            double avgBid = 0;
            double avgAsk = 0;
            List<double> bidList = new List<double>();
            List<double> askList = new List<double>();
            double probBid = 0;
            double probAsk = 0;
            double bidLevel = 0;
            // Layout read below: a record is one header byte plus an 8-byte value, and each entry
            // inside it is a marker byte, a side byte, an 8-byte double price and a 4-byte int
            // volume, 14 bytes in all.
            int byteLengthForDouble = 8;
            int byteLengthForInt = 4;
            string symbol = "";
            string filePathWoExt = "";
            int lastindex;
            // The symbol is the file name between the last backslash and a trailing ".bin". For
            // any other ending, or a path without a backslash, it stays empty, which selects the
            // non-JPY step below.
            if (filePath.EndsWith(".bin"))
            {
                // Strips the four characters of ".bin" before the name is cut out.
                filePathWoExt = filePath.Substring(0, filePath.Length - 4);
                lastindex = filePathWoExt.LastIndexOf("\\");
                if (lastindex >= 0)
                {
                    symbol = filePathWoExt.Substring(lastindex + 1);
                }
            }
            // i is the single read cursor for the whole method; every nested loop advances it, so
            // the byte order of the file fully determines the parse.
            int i = 0;
            int j = 0;
            byte[] dblByteArray = new byte[byteLengthForDouble];
            byte[] intByteArray = new byte[byteLengthForInt];
            double singleStep = 0;
            double oneFourthSingleStep = 0.00001;
            double oneFourthSingleStepJPY = 0.001;
            // Price grid step: 0.001 when the symbol contains JPY, otherwise 0.00001. All ladder
            // indexing divides a price difference by this step and rounds, so prices are expected
            // to lie on this grid.
            if (symbol.Contains("JPY"))
            {
                singleStep = oneFourthSingleStepJPY;
            }
            else
            {
                singleStep = oneFourthSingleStep;
            }
            // Half a step is the tolerance for every price comparison below. Two doubles less than
            // half a step apart are treated as the same level, so floating-point noise does not
            // open a new level.
            double singleStepDiv2 = singleStep / 2;
            // Depth limit measured from the best price. With obfxMFSIDepthInPips = 5 and the
            // 0.00001 step it is 5 * 0.00001 * 10 + 0.000005 = 0.000505. With a best bid of
            // 1.10000 the cutoff is 1.099495, so the level at 1.09950 (50 steps away) counts and
            // 1.09949 does not.
            double mfsiMaxAddingMinimalStep = obfxMFSIDepthInPips * singleStep * 10 + singleStepDiv2;
            // Volume tolerance: a remaining volume below this counts as fully used, and a level
            // size below it counts as empty.
            double minimalForDoubleVar = 0.0000005;
            ASCIIEncoding encoding = new ASCIIEncoding();
            // Side byte values: 'B' selects the bid branch, and every other byte, not only 'A', is
            // handled as an ask. The 'E' marker must precede each entry for it to be read as part
            // of the current record.
            byte bidFlag = encoding.GetBytes("B")[0];
            byte askFlag = encoding.GetBytes("A")[0];
            byte bidOrAsk = askFlag;
            byte entryMarker = encoding.GetBytes("E")[0];
            // Reference price for the second pass. It stays 0 if the first pass never sees two
            // non-empty levels on each side, and the price window below is then centred on zero.
            double currentMidPrice = 0;

            // First of all, let's find out the median/mid price of the current tick data file.
            // Since it takes some time to search this price within whole file, 
            // let's add some simple comparsion and break at first to enhance efficiency.
            while (i < byteArray.LongLength)
            {
                // First pass. The header byte is skipped, and the eight bytes after it are copied
                // but not interpreted here. The loop ends either at the end of the array or at the
                // break once a reference price is found.
                i++;
                j = 0;
                while (j < byteLengthForDouble)
                {
                    dblByteArray[j] = byteArray[i];
                    j++;
                    i++;
                }
                // Reads every entry of the current record. The first byte that is not 'E' ends the
                // record, and the outer loop skips it as the next record's header byte.
                while (i < byteArray.LongLength && byteArray[i] == entryMarker)
                {
                    i++;
                    bidOrAsk = byteArray[i];
                    i++;
                    j = 0;
                    while (j < byteLengthForDouble)
                    {
                        dblByteArray[j] = byteArray[i];
                        j++;
                        i++;
                    }
                    double tickPrice = BitConverter.ToDouble(dblByteArray, 0);
                    j = 0;
                    while (j < byteLengthForInt)
                    {
                        intByteArray[j] = byteArray[i];
                        j++;
                        i++;
                    }
                    int tickVol = BitConverter.ToInt32(intByteArray, 0);
                    // This pass keeps a plain book with no matching. A positive volume sets the
                    // size at its level and removes crossed levels on the other side. A
                    // non-positive volume only rewrites a level already inside the ladder.
                    if (bidOrAsk == bidFlag)
                    {
                        int countBidMFSI = bidMFSIList.Count;
                        if (tickVol > 0) // increase bid amount
                        {
                            // The first bid opens the ladder as its single level and is always
                            // inside the depth limit, because it is the best.
                            if (countBidMFSI == 0)
                            {
                                bidMFSIList.Add(tickPrice);
                                bidSizeList.Add(tickVol);
                                cumBidAmount += tickVol;
                            }
                            else if (tickPrice > bidMFSIList[0] + singleStepDiv2) // add to top
                            {
                                // New best bid above the current top: filler levels keep the grid
                                // contiguous. With top 1.10000 and price 1.10003 the array has
                                // round(0.00003 / 0.00001) = 3 slots (1.10003, 1.10002, 1.10001),
                                // and only the first carries the volume. A new best is always
                                // inside the depth limit, so the total grows unconditionally.
                                double tmpValue = tickPrice;
                                double[] bidArrayTop = new double[Convert.ToInt32(Math.Round((tickPrice - bidMFSIList[0]) / singleStep, 0))];
                                for (int k = 0; k < bidArrayTop.Length; k++)
                                {
                                    bidArrayTop[k] = tmpValue;
                                    tmpValue -= singleStep;
                                }
                                double[] bidSizeArrayTop = new double[bidArrayTop.Length];
                                bidSizeArrayTop[0] = tickVol;
                                bidMFSIList.InsertRange(0, bidArrayTop);
                                bidSizeList.InsertRange(0, bidSizeArrayTop);
                                cumBidAmount += tickVol;
                            }
                            else if (tickPrice < bidMFSIList[countBidMFSI - 1] - singleStepDiv2) // add to bottom
                            {
                                // Below the lowest bid the array is filled from its end, so the
                                // new price lands last. With bottom 1.09990 and price 1.09987 it
                                // becomes 1.09989, 1.09988, 1.09987 with sizes 0, 0 and the
                                // volume. The total changes only if the new level is within the
                                // depth limit of the best bid.
                                double tmpValue = tickPrice;
                                double[] bidArrayBottom = new double[Convert.ToInt32(Math.Round((bidMFSIList[countBidMFSI - 1] - tickPrice) / singleStep, 0))];
                                for (int k = bidArrayBottom.Length - 1; k >= 0; k--)
                                {
                                    bidArrayBottom[k] = tmpValue;
                                    tmpValue += singleStep;
                                }
                                double[] bidSizeArrayBottom = new double[bidArrayBottom.Length];
                                bidSizeArrayBottom[bidArrayBottom.Length - 1] = tickVol;
                                bidMFSIList.AddRange(bidArrayBottom);
                                bidSizeList.AddRange(bidSizeArrayBottom);
                                if (tickPrice > bidMFSIList[0] - mfsiMaxAddingMinimalStep)
                                {
                                    cumBidAmount += tickVol;
                                }
                            }
                            else // change the value of bid size
                            {
                                // when input value is in normal range, here is always executed.
                                int index = Convert.ToInt32(Math.Round((bidMFSIList[0] - tickPrice) / singleStep, 0));
                                // Existing level: the index is the rounded step distance from the
                                // best bid, so best 1.10000 and price 1.09998 give index 2. The
                                // size is replaced, not added to, and the total moves by the
                                // difference only inside the depth limit.
                                if (tickPrice > bidMFSIList[0] - mfsiMaxAddingMinimalStep)
                                {
                                    cumBidAmount += tickVol - bidSizeList[index];
                                }
                                (bidSizeList)[index] = tickVol;
                            }
                            // A positive bid crosses every ask level priced no more than half a
                            // step above it. Those levels are dropped from the best upward and
                            // their sizes leave the ask total. In this pass each crossed level is
                            // removed whole, whatever the bid's volume.
                            int countCumBid = askMFSIList.Count;
                            int cumBidRemoveCnt = 0;
                            for (int k = 0; k < countCumBid; k++)
                            {
                                if (tickPrice <= askMFSIList[k] - singleStepDiv2)
                                {
                                    break;
                                }
                                else
                                {
                                    cumAskAmount -= askSizeList[k];
                                    cumBidRemoveCnt = k + 1;
                                }
                            }
                            if (cumBidRemoveCnt > 0)
                            {
                                askMFSIList.RemoveRange(0, cumBidRemoveCnt);
                                askSizeList.RemoveRange(0, cumBidRemoveCnt);
                            }
                        }
                        else
                        {
                            // Non-positive volume updates only a level between the lowest and
                            // highest bid, writing that volume as its size. Prices outside the
                            // range are ignored, and this pass never trims emptied levels.
                            if (countBidMFSI > 0 && tickPrice > bidMFSIList[countBidMFSI - 1] - singleStepDiv2 && tickPrice < bidMFSIList[0] + singleStepDiv2)
                            {
                                int index = Convert.ToInt32(Math.Round((bidMFSIList[0] - tickPrice) / singleStep, 0));
                                if (tickPrice > bidMFSIList[0] - mfsiMaxAddingMinimalStep)
                                {
                                    cumBidAmount += tickVol - bidSizeList[index];
                                }
                                (bidSizeList)[index] = tickVol;
                            }
                        }
                    }
                    else
                    {
                        // The ask side mirrors the bid side with directions reversed. Index 0 is
                        // the lowest ask, lower prices are inserted at the front, higher ones are
                        // appended, and the index is the step distance above the best ask.
                        int countCumBidAmount = askMFSIList.Count;
                        if (tickVol > 0)
                        {
                            if (countCumBidAmount == 0)
                            {
                                askMFSIList.Add(tickPrice);
                                askSizeList.Add(tickVol);
                                cumAskAmount += tickVol;
                            }
                            else if (tickPrice < askMFSIList[0] - singleStepDiv2) // add to bottom
                            {
                                // New best ask below the current one: with best 1.10005 and price
                                // 1.10002 the slots are 1.10002, 1.10003 and 1.10004, and the
                                // volume sits at index 0, the new best.
                                double tmpValue = tickPrice;
                                double[] cumBidArrayBottom = new double[Convert.ToInt32(Math.Round((askMFSIList[0] - tickPrice) / singleStep, 0))];
                                for (int k = 0; k < cumBidArrayBottom.Length; k++)
                                {
                                    cumBidArrayBottom[k] = tmpValue;
                                    tmpValue += singleStep;
                                }
                                double[] cumAskArrayBottom = new double[cumBidArrayBottom.Length];
                                cumAskArrayBottom[0] = tickVol;
                                askMFSIList.InsertRange(0, cumBidArrayBottom);
                                askSizeList.InsertRange(0, cumAskArrayBottom);
                                cumAskAmount += tickVol;
                            }
                            else if (tickPrice > askMFSIList[countCumBidAmount - 1] + singleStepDiv2) // add to top
                            {
                                // Above the highest ask the array is filled backwards so the new
                                // price comes last. With top 1.10010 and price 1.10013 it holds
                                // 1.10011, 1.10012, 1.10013, with the volume in the last slot.
                                double tmpValue = tickPrice;
                                double[] cumBidArrayTop = new double[Convert.ToInt32(Math.Round((tickPrice - askMFSIList[countCumBidAmount - 1]) / singleStep, 0))];
                                for (int k = cumBidArrayTop.Length - 1; k >= 0; k--)
                                {
                                    cumBidArrayTop[k] = tmpValue;
                                    tmpValue -= singleStep;
                                }
                                double[] cumAskArrayTop = new double[cumBidArrayTop.Length];
                                cumAskArrayTop[cumBidArrayTop.Length - 1] = tickVol;
                                askMFSIList.AddRange(cumBidArrayTop);
                                askSizeList.AddRange(cumAskArrayTop);
                                if (tickPrice < askMFSIList[0] + mfsiMaxAddingMinimalStep)
                                {
                                    cumAskAmount += tickVol;
                                }
                            }
                            else // change the value of cum ask size
                            {
                                // Existing ask level: the size is replaced, and the total moves by
                                // the difference only within the depth limit above the best ask.
                                int index = Convert.ToInt32(Math.Round((tickPrice - askMFSIList[0]) / singleStep, 0));
                                if (tickPrice < askMFSIList[0] + mfsiMaxAddingMinimalStep)
                                {
                                    cumAskAmount += tickVol - askSizeList[index];
                                }
                                (askSizeList)[index] = tickVol;
                            }
                            // A positive ask crosses every bid level priced no more than half a
                            // step below it. Those levels are removed from the best downward and
                            // their sizes leave the bid total.
                            int countBidMFSI = bidMFSIList.Count;
                            int bidMFSIRemoveCnt = 0;
                            for (int k = 0; k < countBidMFSI; k++)
                            {
                                if (tickPrice >= bidMFSIList[k] + singleStepDiv2)
                                {
                                    break;
                                }
                                else
                                {
                                    cumBidAmount -= bidSizeList[k];
                                    bidMFSIRemoveCnt = k + 1;
                                }
                            }
                            if (bidMFSIRemoveCnt > 0)
                            {
                                bidMFSIList.RemoveRange(0, bidMFSIRemoveCnt);
                                bidSizeList.RemoveRange(0, bidMFSIRemoveCnt);
                            }
                        }
                        else
                        {
                            // Non-positive ask volume rewrites a level only when its price lies
                            // inside the current ask range.
                            if (countCumBidAmount > 0 && tickPrice < askMFSIList[countCumBidAmount - 1] + singleStepDiv2 && tickPrice > askMFSIList[0] - singleStepDiv2)
                            {
                                int index = Convert.ToInt32(Math.Round((tickPrice - askMFSIList[0]) / singleStep, 0));
                                if (tickPrice < askMFSIList[0] + mfsiMaxAddingMinimalStep)
                                {
                                    cumAskAmount += tickVol - askSizeList[index];
                                }
                                (askSizeList)[index] = tickVol;
                            }
                        }
                    }
                }
                // Checked after each whole record. Both ladders must span more than one level, and
                // each must hold more than one level with positive size. The reference is then the
                // best bid at that moment, and the loop exits with i somewhere mid-file.
                if (bidMFSIList.Count > 1 && askMFSIList.Count > 1)
                {
                    int countBidSizeList = 0;
                    for (int k = 0; k < bidSizeList.Count; k++)
                    {
                        if (bidSizeList[k] > 0)
                        {
                            countBidSizeList++;
                        }
                    }
                    int countCumAskAmountList = 0;
                    for (int k = 0; k < askSizeList.Count; k++)
                    {
                        if (askSizeList[k] > 0)
                        {
                            countCumAskAmountList++;
                        }
                    }
                    if (countBidSizeList > 1 && countCumAskAmountList > 1)
                    {
                        currentMidPrice = bidMFSIList[0];
                        break;
                    }
                }
            }

            // some following data also needs to be reset.
            i = 0;
            // The book and totals are reset so the second pass starts empty. bidOrAsk and
            // intByteArray keep old contents, but each entry overwrites them before they are used.
            j = 0;
            dblByteArray = new byte[byteLengthForDouble];
            bidMFSIList.Clear();
            askMFSIList.Clear();
            bidSizeList.Clear();
            askSizeList.Clear();
            cumBidAmount = 0;
            cumAskAmount = 0;

            // Calculate the start of price
            double startPrice = currentMidPrice - singleStep * 10 * 500;
            // Entries priced outside (reference - 5000 steps, reference + 5000 steps) are read
            // past but not applied. With the 0.00001 step and a reference of 1.10000 the window is
            // 1.05000 to 1.15000, both ends excluded.
            double endPrice = currentMidPrice + singleStep * 10 * 500;
            // Second pass. The same record walk is repeated, but the eight header bytes are now
            // the record's timestamp.
            while (i < byteArray.LongLength)
            {
                i++;
                j = 0;
                while (j < byteLengthForDouble)
                {
                    dblByteArray[j] = byteArray[i];
                    j++;
                    i++;
                }
                // The eight bytes are taken as DateTime ticks and apply to every entry of the
                // record.
                long tickTime = BitConverter.ToInt64(dblByteArray, 0);
                DateTime dateTimeTick = new DateTime(tickTime);

                // result;
                if (dateTimeTick > previousTimePlusResultInterval)
                {
                    // A row is written when the record time is strictly after the interval end,
                    // before the record's entries are applied, so those entries count toward the
                    // next interval. Only one row is written even if several intervals were
                    // skipped. A record exactly on the boundary stays in the current interval.
                    DateTime dateTime = previousTime;
                    // The time column and the next interval start come from the record time
                    // truncated to the minute, not from the old boundary plus the interval. With
                    // 5-minute intervals, boundary 00:05 and a record at 00:07:30, the row holds
                    // date 00:00 and time 00:07, and the next boundary is 00:12.
                    DateTime dt = new DateTime(dateTimeTick.Year, dateTimeTick.Month, dateTimeTick.Day, dateTimeTick.Hour, dateTimeTick.Minute, 0);
                    // Averages are the means of the per-update depth samples gathered since the
                    // last row.
                    avgBid = Mean(bidList.ToArray());
                    avgAsk = Mean(askList.ToArray());
                    // With an empty bid ladder, bidLevel keeps its previous value, so a row can
                    // repeat an earlier best bid.
                    if (bidMFSIList.Count > 0)
                    {
                        bidLevel = bidMFSIList[0];
                    }
                    // Column order follows the list at the top of the method, and both time
                    // columns are OLE Automation dates. After the first row the date column is the
                    // previous interval start, including its time of day.
                    double[] tmp = new double[]
                    {   dateTime.ToOADate(), 
                        dt.ToOADate(), 
                        cumBidAmount, 
                        cumAskAmount, 
                        cntBid, 
                        cntAsk, 
                        avgBid, 
                        avgAsk, 
                        probBid, 
                        probAsk,
                        bidLevel
                    };
                    resultList.Add(tmp);

                    // Reset all values;
                    cumBidAmount = 0;
                    // The totals and counters restart from zero while the ladders are kept. From
                    // the second row on, the amount columns therefore hold the net of the volume
                    // changes recorded during that interval, not the size of the book.
                    cumAskAmount = 0;
                    cntBid = 0;
                    cntAsk = 0;
                    bidList.Clear();
                    askList.Clear();
                    avgBid = 0;
                    avgAsk = 0;
                    probBid = 0;
                    probAsk = 0;

                    // change the previous time
                    previousTime = dt;
                    // Each interval therefore starts at a whole minute, and the next boundary is
                    // measured from it.
                    previousTimePlusResultInterval = previousTime.AddMinutes(resultTimeInterval);
                }
                // Marks whether the current record had at least one entry. The closing row after
                // the last record depends on it.
                bool hasRecorded = false;
                // Same entry layout as the first pass. The volume is widened to double here
                // because matching below subtracts level sizes from it.
                while (i < byteArray.LongLength && byteArray[i] == entryMarker)
                {
                    hasRecorded = true;
                    i++;
                    bidOrAsk = byteArray[i];
                    i++;
                    j = 0;
                    while (j < byteLengthForDouble)
                    {
                        dblByteArray[j] = byteArray[i];
                        j++;
                        i++;
                    }
                    double tickPrice = BitConverter.ToDouble(dblByteArray, 0);
                    j = 0;
                    while (j < byteLengthForInt)
                    {
                        intByteArray[j] = byteArray[i];
                        j++;
                        i++;
                    }
                    double tickVol = BitConverter.ToInt32(intByteArray, 0);
                    // Entries outside the window are skipped after being read, so they change
                    // neither the book nor the counts.
                    if (tickPrice > startPrice && tickPrice < endPrice)
                    {
                        if (bidOrAsk == bidFlag)
                        {
                            // calcMetric becomes true only when the update touched a level within
                            // the depth limit. Only then is a depth sample added.
                            int countBidMFSI = bidMFSIList.Count;
                            bool calcMetric = false;
                            if (tickVol > 0)
                            {
                                // Empty bid ladder: the incoming bid first trades against asks
                                // priced no more than half a step above it, starting at the best
                                // ask.
                                if (countBidMFSI == 0)
                                {
                                    int cumAskRemoveCnt = 0;
                                    for (int k = 0; k < askSizeList.Count; k++)
                                    {
                                        if (tickPrice <= askMFSIList[k] - singleStepDiv2)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            // A level is taken whole when the remaining volume
                                            // reaches its size within the tolerance; otherwise the
                                            // level is reduced and the volume is used up. Example:
                                            // asks 1.10002 size 3 and 1.10003 size 4, and a bid at
                                            // 1.10003 with volume 5. The first level is removed (2
                                            // left), the second drops to size 2, and nothing
                                            // remains to rest.
                                            if (tickVol > askSizeList[k] - minimalForDoubleVar)
                                            {
                                                cumAskAmount -= askSizeList[k];
                                                cumAskRemoveCnt = k + 1;
                                                tickVol -= askSizeList[k];
                                            }
                                            else
                                            {
                                                cumAskAmount -= tickVol;
                                                askSizeList[k] = askSizeList[k] - tickVol;
                                                tickVol = 0;
                                            }
                                        }
                                        // The walk stops once the volume is used up, leaving
                                        // deeper ask levels untouched.
                                        if (tickVol < minimalForDoubleVar)
                                        {
                                            break;
                                        }
                                    }
                                    // Fully taken levels are removed from the front. If the new
                                    // best ask is then a zero-size filler, the front is trimmed up
                                    // to the next level with volume. When no later level has
                                    // volume, tmp keeps the full count and the ask ladder is
                                    // emptied.
                                    if (cumAskRemoveCnt > 0)
                                    {
                                        askMFSIList.RemoveRange(0, cumAskRemoveCnt);
                                        askSizeList.RemoveRange(0, cumAskRemoveCnt);
                                        if (askSizeList.Count > 0 && askSizeList[0] < minimalForDoubleVar)
                                        {
                                            int tmp = askSizeList.Count;
                                            for (int k = 1; k < askSizeList.Count; k++)
                                            {
                                                if (askSizeList[k] > minimalForDoubleVar)
                                                {
                                                    tmp = k;
                                                    break;
                                                }
                                            }
                                            askMFSIList.RemoveRange(0, tmp);
                                            askSizeList.RemoveRange(0, tmp);
                                        }
                                    }
                                    // Only volume left after matching rests as a bid and opens the
                                    // ladder as its single level.
                                    if (tickVol > minimalForDoubleVar)
                                    {
                                        bidMFSIList.Add(tickPrice);
                                        bidSizeList.Add(tickVol);
                                        cumBidAmount += tickVol;
                                        cntBid++;
                                        calcMetric = true;
                                    }
                                }
                                else if (tickPrice > bidMFSIList[0] + singleStepDiv2) // add to top
                                {
                                    // A new best bid trades against the asks exactly as above. Any
                                    // remainder becomes the new top, with filler levels back down
                                    // to the old best.
                                    int cumAskRemoveCnt = 0;
                                    for (int k = 0; k < askSizeList.Count; k++)
                                    {
                                        if (tickPrice <= askMFSIList[k] - singleStepDiv2)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (tickVol > askSizeList[k] - minimalForDoubleVar)
                                            {
                                                cumAskAmount -= askSizeList[k];
                                                cumAskRemoveCnt = k + 1;
                                                tickVol -= askSizeList[k];
                                            }
                                            else
                                            {
                                                cumAskAmount -= tickVol;
                                                askSizeList[k] = askSizeList[k] - tickVol;
                                                tickVol = 0;
                                            }
                                        }
                                        if (tickVol < minimalForDoubleVar)
                                        {
                                            break;
                                        }
                                    }
                                    if (cumAskRemoveCnt > 0)
                                    {
                                        askMFSIList.RemoveRange(0, cumAskRemoveCnt);
                                        askSizeList.RemoveRange(0, cumAskRemoveCnt);
                                        if (askSizeList.Count > 0 && askSizeList[0] < minimalForDoubleVar)
                                        {
                                            int tmp = askSizeList.Count;
                                            for (int k = 1; k < askSizeList.Count; k++)
                                            {
                                                if (askSizeList[k] > minimalForDoubleVar)
                                                {
                                                    tmp = k;
                                                    break;
                                                }
                                            }
                                            askMFSIList.RemoveRange(0, tmp);
                                            askSizeList.RemoveRange(0, tmp);
                                        }
                                    }
                                    if (tickVol > minimalForDoubleVar)
                                    {
                                        double tmpValue = tickPrice;
                                        // Matching here touches only the ask lists, so
                                        // bidMFSIList[0] is still the old best. The new top lands
                                        // round((price - best) / step) levels above it.
                                        double[] bidArrayTop = new double[Convert.ToInt32(Math.Round((tickPrice - bidMFSIList[0]) / singleStep, 0))];
                                        for (int k = 0; k < bidArrayTop.Length; k++)
                                        {
                                            bidArrayTop[k] = tmpValue;
                                            tmpValue -= singleStep;
                                        }
                                        double[] bidSizeArrayTop = new double[bidArrayTop.Length];
                                        bidSizeArrayTop[0] = tickVol;
                                        bidMFSIList.InsertRange(0, bidArrayTop);
                                        bidSizeList.InsertRange(0, bidSizeArrayTop);
                                        cumBidAmount += tickVol;
                                        cntBid++;
                                        calcMetric = true;
                                    }
                                }
                                else if (tickPrice < bidMFSIList[countBidMFSI - 1] - singleStepDiv2) // add to bottom
                                {
                                    // A bid below the lowest bid level is appended without
                                    // matching. It counts as an update only within the depth limit
                                    // of the best bid.
                                    double tmpValue = tickPrice;
                                    double[] bidArrayBottom = new double[Convert.ToInt32(Math.Round((bidMFSIList[countBidMFSI - 1] - tickPrice) / singleStep, 0))];
                                    for (int k = bidArrayBottom.Length - 1; k >= 0; k--)
                                    {
                                        bidArrayBottom[k] = tmpValue;
                                        tmpValue += singleStep;
                                    }
                                    double[] bidSizeArrayBottom = new double[bidArrayBottom.Length];
                                    bidSizeArrayBottom[bidArrayBottom.Length - 1] = tickVol;
                                    bidMFSIList.AddRange(bidArrayBottom);
                                    bidSizeList.AddRange(bidSizeArrayBottom);
                                    if (tickPrice > bidMFSIList[0] - mfsiMaxAddingMinimalStep)
                                    {
                                        cumBidAmount += tickVol;
                                        cntBid++;
                                        calcMetric = true;
                                    }
                                }
                                else // change the value of bid size
                                {
                                    // Inside the ladder range the size is replaced without any
                                    // matching against asks.
                                    int index = Convert.ToInt32(Math.Round((bidMFSIList[0] - tickPrice) / singleStep, 0));
                                    if (tickPrice > bidMFSIList[0] - mfsiMaxAddingMinimalStep)
                                    {
                                        cumBidAmount += tickVol - bidSizeList[index];
                                        cntBid++;
                                        calcMetric = true;
                                    }
                                    (bidSizeList)[index] = tickVol;
                                }
                            }
                            else
                            {
                                // Non-positive volume only rewrites an existing level. A price
                                // outside the ladder range changes nothing and records no update.
                                if (countBidMFSI > 0 && tickPrice > bidMFSIList[countBidMFSI - 1] - singleStepDiv2 && tickPrice < bidMFSIList[0] + singleStepDiv2)
                                {
                                    int index = Convert.ToInt32(Math.Round((bidMFSIList[0] - tickPrice) / singleStep, 0));
                                    if (tickPrice > bidMFSIList[0] - mfsiMaxAddingMinimalStep)
                                    {
                                        cumBidAmount += tickVol - bidSizeList[index];
                                        cntBid++;
                                        calcMetric = true;
                                    }
                                    (bidSizeList)[index] = tickVol;
                                    // If the best level was emptied, leading levels are dropped up
                                    // to the first one with positive size. removeCnt starts at the
                                    // full length, so the ladder is emptied when no later level
                                    // has positive size. Example: sizes 0, 0, 7 after the update
                                    // give removeCnt 2.
                                    if (index == 0)
                                    {
                                        int removeCnt = countBidMFSI;
                                        for (int k = 1; k < countBidMFSI; k++)
                                        {
                                            if (bidSizeList[k] > 0)
                                            {
                                                removeCnt = k;
                                                break;
                                            }
                                        }
                                        bidMFSIList.RemoveRange(0, removeCnt);
                                        bidSizeList.RemoveRange(0, removeCnt);
                                    }
                                }
                            }
                            if (bidMFSIList.Count > 0)
                            {
                                if (calcMetric)
                                {
                                    double probAddValue = 0.0;
                                    // After a counted update the sample is the total size of
                                    // levels strictly above the depth cutoff, summed from the best
                                    // bid down to the first level at or beyond the cutoff. With
                                    // best 1.10000 and limit 0.000505 it sums 1.10000 down to
                                    // 1.09950.
                                    double priceLimit = bidMFSIList[0] - mfsiMaxAddingMinimalStep;
                                    for (int k = 0; k < bidMFSIList.Count; k++)
                                    {
                                        if (bidMFSIList[k] <= priceLimit)
                                        {
                                            break;
                                        }
                                        probAddValue += bidSizeList[k];
                                    }
                                    bidList.Add(probAddValue);
                                }
                            }
                        }
                        else
                        {
                            // The ask side mirrors the bid side. A positive ask first trades
                            // against bids priced no more than half a step below it, any remainder
                            // rests, and an emptied best level is trimmed.
                            int countCumBidAmount = askMFSIList.Count;
                            bool calcMetric = false;
                            if (tickVol > 0)
                            {
                                if (countCumBidAmount == 0)
                                {
                                    // Empty ask ladder: bid levels from the best downward are
                                    // consumed with the same whole-or-partial rule and volume
                                    // tolerance as on the bid side.
                                    int bidMFSIRemoveCnt = 0;
                                    for (int k = 0; k < bidMFSIList.Count; k++)
                                    {
                                        if (tickPrice >= bidMFSIList[k] + singleStepDiv2)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (tickVol > bidSizeList[k] - minimalForDoubleVar)
                                            {
                                                cumBidAmount -= bidSizeList[k];
                                                bidMFSIRemoveCnt = k + 1;
                                                tickVol -= bidSizeList[k];
                                            }
                                            else
                                            {
                                                cumBidAmount -= tickVol;
                                                bidSizeList[k] = bidSizeList[k] - tickVol;
                                                tickVol = 0;
                                            }
                                        }
                                        if (tickVol < minimalForDoubleVar)
                                        {
                                            break;
                                        }
                                    }
                                    // Fully taken bid levels are removed. A zero-size filler left
                                    // at the front is trimmed up to the next level with volume, or
                                    // the bid ladder is emptied if none has volume.
                                    if (bidMFSIRemoveCnt > 0)
                                    {
                                        bidMFSIList.RemoveRange(0, bidMFSIRemoveCnt);
                                        bidSizeList.RemoveRange(0, bidMFSIRemoveCnt);
                                        if (bidSizeList.Count > 0 && bidSizeList[0] < minimalForDoubleVar)
                                        {
                                            int tmp = bidSizeList.Count;
                                            for (int k = 1; k < bidSizeList.Count; k++)
                                            {
                                                if (bidSizeList[k] > minimalForDoubleVar)
                                                {
                                                    tmp = k;
                                                    break;
                                                }
                                            }
                                            bidMFSIList.RemoveRange(0, tmp);
                                            bidSizeList.RemoveRange(0, tmp);
                                        }
                                    }
                                    // Any volume left after matching opens the ask ladder as its
                                    // single level.
                                    if (tickVol > minimalForDoubleVar)
                                    {
                                        askMFSIList.Add(tickPrice);
                                        askSizeList.Add(tickVol);
                                        cumAskAmount += tickVol;
                                        cntAsk++;
                                        calcMetric = true;
                                    }
                                }
                                else if (tickPrice < askMFSIList[0] - singleStepDiv2) // add to bottom
                                {
                                    // A new best ask first trades against the bids, and the
                                    // remainder is inserted at the front with fillers up to the
                                    // old best ask.
                                    int bidMFSIRemoveCnt = 0;
                                    for (int k = 0; k < bidMFSIList.Count; k++)
                                    {
                                        if (tickPrice >= bidMFSIList[k] + singleStepDiv2)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (tickVol > bidSizeList[k] - minimalForDoubleVar)
                                            {
                                                cumBidAmount -= bidSizeList[k];
                                                bidMFSIRemoveCnt = k + 1;
                                                tickVol -= bidSizeList[k];
                                            }
                                            else
                                            {
                                                cumBidAmount -= tickVol;
                                                bidSizeList[k] = bidSizeList[k] - tickVol;
                                                tickVol = 0;
                                            }
                                        }
                                        if (tickVol < minimalForDoubleVar)
                                        {
                                            break;
                                        }
                                    }
                                    if (bidMFSIRemoveCnt > 0)
                                    {
                                        bidMFSIList.RemoveRange(0, bidMFSIRemoveCnt);
                                        bidSizeList.RemoveRange(0, bidMFSIRemoveCnt);
                                        if (bidSizeList.Count > 0 && bidSizeList[0] < minimalForDoubleVar)
                                        {
                                            int tmp = bidSizeList.Count;
                                            for (int k = 1; k < bidSizeList.Count; k++)
                                            {
                                                if (bidSizeList[k] > minimalForDoubleVar)
                                                {
                                                    tmp = k;
                                                    break;
                                                }
                                            }
                                            bidMFSIList.RemoveRange(0, tmp);
                                            bidSizeList.RemoveRange(0, tmp);
                                        }
                                    }
                                    if (tickVol > minimalForDoubleVar)
                                    {
                                        double tmpValue = tickPrice;
                                        // Matching here changes only the bid lists, so
                                        // askMFSIList[0] is still the old best ask when the filler
                                        // count is taken.
                                        double[] cumBidArrayBottom = new double[Convert.ToInt32(Math.Round((askMFSIList[0] - tickPrice) / singleStep, 0))];
                                        for (int k = 0; k < cumBidArrayBottom.Length; k++)
                                        {
                                            cumBidArrayBottom[k] = tmpValue;
                                            tmpValue += singleStep;
                                        }
                                        double[] cumAskArrayBottom = new double[cumBidArrayBottom.Length];
                                        cumAskArrayBottom[0] = tickVol;
                                        askMFSIList.InsertRange(0, cumBidArrayBottom);
                                        askSizeList.InsertRange(0, cumAskArrayBottom);
                                        cumAskAmount += tickVol;
                                        cntAsk++;
                                        calcMetric = true;
                                    }
                                }
                                else if (tickPrice > askMFSIList[countCumBidAmount - 1] + singleStepDiv2) // add to top
                                {
                                    // An ask above the highest ask level is appended without
                                    // matching, filled backwards so the new price comes last.
                                    double tmpValue = tickPrice;
                                    double[] cumBidArrayTop = new double[Convert.ToInt32(Math.Round((tickPrice - askMFSIList[countCumBidAmount - 1]) / singleStep, 0))];
                                    for (int k = cumBidArrayTop.Length - 1; k >= 0; k--)
                                    {
                                        cumBidArrayTop[k] = tmpValue;
                                        tmpValue -= singleStep;
                                    }
                                    double[] cumAskArrayTop = new double[cumBidArrayTop.Length];
                                    cumAskArrayTop[cumBidArrayTop.Length - 1] = tickVol;
                                    askMFSIList.AddRange(cumBidArrayTop);
                                    askSizeList.AddRange(cumAskArrayTop);
                                    // The append counts as an update only if the new level is
                                    // within the depth limit above the best ask.
                                    if (tickPrice < askMFSIList[0] + mfsiMaxAddingMinimalStep)
                                    {
                                        cumAskAmount += tickVol;
                                        cntAsk++;
                                        calcMetric = true;
                                    }
                                }
                                else // change the value of cum ask size
                                {
                                    // Inside the ask range the size is replaced without matching,
                                    // and the total moves by the difference only within the depth
                                    // limit.
                                    int index = Convert.ToInt32(Math.Round((tickPrice - askMFSIList[0]) / singleStep, 0));
                                    if (tickPrice < askMFSIList[0] + mfsiMaxAddingMinimalStep)
                                    {
                                        cumAskAmount += tickVol - askSizeList[index];
                                        cntAsk++;
                                        calcMetric = true;
                                    }
                                    (askSizeList)[index] = tickVol;
                                }
                            }
                            else
                            {
                                // Non-positive ask volume rewrites an existing level only when its
                                // price lies inside the ask range.
                                if (countCumBidAmount > 0 && tickPrice < askMFSIList[countCumBidAmount - 1] + singleStepDiv2 && tickPrice > askMFSIList[0] - singleStepDiv2)
                                {
                                    int index = Convert.ToInt32(Math.Round((tickPrice - askMFSIList[0]) / singleStep, 0));
                                    if (tickPrice < askMFSIList[0] + mfsiMaxAddingMinimalStep)
                                    {
                                        cumAskAmount += tickVol - askSizeList[index];
                                        cntAsk++;
                                        calcMetric = true;
                                    }
                                    (askSizeList)[index] = tickVol;
                                    // An emptied best ask is trimmed up to the next level with
                                    // positive size, or the whole ask ladder is removed if none
                                    // remains.
                                    if (index == 0)
                                    {
                                        int removeCnt = countCumBidAmount;
                                        for (int k = 1; k < countCumBidAmount; k++)
                                        {
                                            if (askSizeList[k] > 0)
                                            {
                                                removeCnt = k;
                                                break;
                                            }
                                        }
                                        askMFSIList.RemoveRange(0, removeCnt);
                                        askSizeList.RemoveRange(0, removeCnt);
                                    }
                                }
                            }
                            if (askMFSIList.Count > 0)
                            {
                                if (calcMetric)
                                {
                                    double probAddValue = 0.0;
                                    // The ask sample sums sizes from the best ask upward while the
                                    // price stays below best ask plus the depth limit.
                                    double priceLimit = askMFSIList[0] + mfsiMaxAddingMinimalStep;
                                    for (int k = 0; k < askMFSIList.Count; k++)
                                    {
                                        if (askMFSIList[k] >= priceLimit)
                                        {
                                            break;
                                        }
                                        probAddValue += askSizeList[k];
                                    }
                                    askList.Add(probAddValue);
                                }
                            }
                        }
                    }
                }

                // After the last record, one more row is written only if that record carried
                // entries. Its time is that record's minute, moved up by one when the seconds are
                // nonzero: 23:59:30 gives the next day's 00:00, while 14:20:00 stays 14:20. When
                // the last record has no entries, the loop ends without this row.
                if (i == byteArray.LongLength && hasRecorded)
                {
                    DateTime dt = new DateTime(dateTimeTick.Year, dateTimeTick.Month, dateTimeTick.Day, dateTimeTick.Hour, dateTimeTick.Minute, 0);
                    if (dateTimeTick.Second != 0)
                    {
                        dt = dt.AddMinutes(1);
                    }
                    // These averages and totals cover only what has accumulated since the last row
                    // was written.
                    avgBid = Mean(bidList.ToArray());
                    avgAsk = Mean(askList.ToArray());
                    if (bidMFSIList.Count > 0)
                    {
                        bidLevel = bidMFSIList[0];
                    }
                    double[] tmp = new double[]
                    {   previousTime.ToOADate(), 
                        dt.ToOADate(), 
                        cumBidAmount, 
                        cumAskAmount, 
                        cntBid, 
                        cntAsk, 
                        avgBid, 
                        avgAsk, 
                        probBid, 
                        probAsk,
                        bidLevel
                    };
                    resultList.Add(tmp);
                }
            }
            // Rows are in file order: one per crossed boundary, plus the optional closing row.
            return resultList;
        }
    }
}
