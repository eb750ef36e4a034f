/*
 * Turns a day's binary order-book tick file into a series of order-flow imbalance records, each
 * holding the ask depth total minus the bid depth total for one time span. The path overload works
 * in two passes over the same byte array. The first pass replays entries only until both sides
 * hold more than one non-empty price level, and takes the best bid at that moment as a reference
 * rate. The second pass replays the whole file, keeping only prices within 5000 points of that
 * rate, and emits a record whenever a timestamp passes the interval boundary, plus one at the end.
 * The run-code overloads build the file path from the shared folder and a date directory and
 * delegate to it; the range overload concatenates one file per non-Saturday day.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using TradingRelated;
using DataAccess;
using System.Data;
using QLNet;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {

        //Reads tick data from binary file and calculates MFSIs. 
        public List<csOHLCData> GetMFSIFromOBFXTickData2(string filePath, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {

            // Result list; it is returned empty when the file has no bytes, and otherwise it is
            // filled only by the second pass below.
            List<csOHLCData> mfsidata = new List<csOHLCData>();

            // The whole file is loaded at once because it is scanned twice, each time starting
            // from index 0.
            byte[] data = csIO.ReadBinaryFile(filePath);

            // An empty file returns before any path or date parsing happens.
            if (data.LongLength == 0)
            {
                return mfsidata;
            }


            // Bid ladder: index 0 holds the best (highest) bid and each next slot is one point
            // lower, so a price's slot is round((best - price) / point). Levels in the gaps
            // between orders stay in the ladder with size zero.
            List<double> bidRateStack = new List<double>();
            // Ask ladder mirrors the bid one: index 0 is the best (lowest) ask and each next slot
            // is one point higher, so a price's slot is round((price - best) / point).
            List<double> askRateStack = new List<double>();
            // Sizes run parallel to the rate lists, slot for slot. Every insert, append or removal
            // is applied to both lists of a side, so their indexes stay aligned.
            List<double> bidSizeStack = new List<double>();
            List<double> askSizeStack = new List<double>();

            double intervalMinutes = Convert.ToDouble(timeIntervalInMinutes);

            // The first span starts at midnight of the date taken from the file path, so records
            // are stamped from here and not from the first tick time.
            DateTime currentDate = csDatabaseRelated.GetDateFromSourcePath(filePath).Date;

            // First boundary: a span closes only once a timestamp lies strictly after this value.
            DateTime nextDate = currentDate.AddMinutes(intervalMinutes);

            // Running depth totals near the best rates. They change by each update's delta instead
            // of being recomputed from the ladders, and each record stores askTotal minus
            // bidTotal.
            double bidTotal = 0;
            double askTotal = 0;

            // Record layout as read below: one code byte and an 8-byte timestamp, then entries
            // made of one 'E' byte, one side byte, an 8-byte double price and a 4-byte Int32
            // quantity. Each entry therefore takes 14 bytes.
            int timestampLength = 8;
            int orderbookCodeLength = 4;
            int valueLength = 8;

            //instrument id is the file name without extension
            string instrumentId = "";
            string fileNameWithoutExtension = "";
            int separatorIndex;

            // The instrument id is the file name between the last backslash and the '.bin'
            // extension; for example ...\data\EURJPY.bin gives EURJPY. A path without that
            // extension or without a backslash leaves it empty, which selects the non-JPY point
            // size and stamps records with an empty id.
            if (filePath.EndsWith(".bin"))
            {
                fileNameWithoutExtension = filePath.Substring(0, filePath.Length - 4);
                separatorIndex = fileNameWithoutExtension.LastIndexOf("\\");
                if (separatorIndex >= 0)
                {
                    instrumentId = fileNameWithoutExtension.Substring(separatorIndex + 1);
                }
            }


            // Index i walks the whole byte array and is shared by all nested loops, so each field
            // copy advances it past the bytes it read.
            int i = 0; //overall index
            int j = 0; //sub index


            // Scratch buffers are reused for every field, and BitConverter decodes each one right
            // after it is copied.
            byte[] timestampBytes = new byte[timestampLength];
            byte[] priceBytes = new byte[valueLength];
            byte[] orderbookCode = new byte[orderbookCodeLength];

            // Point is the price step of the ladder grid: 0.00001, or 0.001 when the instrument id
            // contains JPY.
            double point = 0;
            double normalPoint = 0.00001;
            double jpyPoint = 0.001;

            if (instrumentId.Contains("JPY"))
            {
                point = jpyPoint;
            }
            else
            {
                point = normalPoint;
            }

            // Half a point is the tolerance for comparing doubles with ladder rates, so a price
            // within half a step of a slot is treated as that slot.
            double halfPoint = point / 2;

            // Depth window below the best bid or above the best ask inside which quantities count
            // toward the totals; the depth is given in pips of ten points. Example: depth 2 on a
            // non-JPY pair gives 2 * 0.00001 * 10 + 0.000005 = 0.000205, about 20 points.
            double orderTransmissionError = obfxMFSIDepthInPips * point * 10 + halfPoint;


            //text to binary(ASCII) encoding
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            // Marker bytes are encoded once here and compared against the raw data for every
            // entry.
            byte bidFlag = asciiEncoding.GetBytes("B")[0];
            byte askFlag = asciiEncoding.GetBytes("A")[0];
            byte timestampFlag = asciiEncoding.GetBytes("T")[0];
            byte endOfDateFlag = asciiEncoding.GetBytes("E")[0];

            // Any side byte other than 'B' falls into the ask branches below, so this starting
            // value only fills the variable.
            byte priceType = askFlag; //index value to set priceType

            // to inform that first occurrence of midrate is latest over the time interval
            double latestMidRate = 0;

            // First pass: replays the book without time spans or price limits, only to find a
            // reference rate, then stops. Its ladders and totals are discarded afterwards.
            while (i < data.LongLength)
            {
                // The code byte before each timestamp is not checked. In this pass the timestamp
                // bytes are copied but never decoded.
                i++; //skip one byte that is timestamp code

                for (j = 0; j < timestampLength; j++)
                {
                    timestampBytes[j] = data[i];
                    i++;
                }


                //each time stamp will be followed by combination of bid and ask values
                while (i < data.LongLength && data[i] == endOfDateFlag)
                {
                    // Each entry starts with an 'E' byte, and the loop runs while the next byte is
                    // 'E'. The first byte that is not 'E' ends this timestamp's entries and is
                    // skipped as the next code byte.
                    i++; //skiping 'E' above

                    //finding out whether the valus is bid or ask (B/A)

                    priceType = data[i];

                    i++;

                    for (j = 0; j < valueLength; j++)
                    {
                        priceBytes[j] = data[i];
                        i++;
                    }


                    // The price is an 8-byte double; the comparisons below allow half a point of
                    // rounding.
                    double price = BitConverter.ToDouble(priceBytes, 0);

                    for (j = 0; j < orderbookCodeLength; j++)
                    {
                        orderbookCode[j] = data[i];
                        i++;
                    }


                    // The quantity is read as a 32-bit integer and held as a double. A value of
                    // zero or below goes to the removal branch of its side.
                    double quantity = BitConverter.ToInt32(orderbookCode, 0);


                    // Bid side: a positive quantity either starts the ladder, extends it above the
                    // best bid or below the worst bid, or overwrites a slot inside it. After that,
                    // any ask levels the bid now reaches are dropped.
                    if (priceType == bidFlag)
                    {
                        int stackCount = bidRateStack.Count;

                        if (quantity > 0) //update
                        {
                            // Empty ladder: the price becomes the only level and counts in full,
                            // since it is the best bid.
                            if (stackCount == 0)
                            {
                                bidRateStack.Add(price);
                                bidSizeStack.Add(quantity);
                                bidTotal += quantity;

                            }
                            else if (price > bidRateStack[0] + halfPoint) //higher than anything on the stack
                            {
                                double tempRate = price;



                                // New best bid: the gap down to the old best is filled with one
                                // slot per point. Example: best 1.10000, new 1.10003, point
                                // 0.00001 gives length 3 with rates 1.10003, 1.10002, 1.10001, and
                                // the old 1.10000 follows unchanged.
                                double[] bidRateInsert = new double[Convert.ToInt32(Math.Round(((price - bidRateStack[0]) / point),0))];

                                for (int k = 0; k < bidRateInsert.Length; k++)
                                {
                                    bidRateInsert[k] = tempRate;
                                    tempRate -= point;
                                }

                                double[] bidSizeInsert = new double[bidRateInsert.Length];
                                // Only the new top slot gets the quantity; the filler slots stay
                                // zero.
                                bidSizeInsert[0] = quantity;

                                bidRateStack.InsertRange(0, bidRateInsert);
                                bidSizeStack.InsertRange(0, bidSizeInsert);


                                // Added without a window check, because this price has just become
                                // the best bid.
                                bidTotal += quantity;


                            }
                            else if (price < bidRateStack[stackCount - 1] - halfPoint)
                            {
                                //lower than anything on the staack
                                double tempRate = price;

                                // Below the worst bid: the array is filled from the end, so its
                                // last slot holds the new price. Example: worst 1.09990, price
                                // 1.09987 appends 1.09989, 1.09988, 1.09987.
                                double[] bidRateAdd = new double[Convert.ToInt32(Math.Round(((bidRateStack[stackCount - 1] - price) / point),0))];


                                for (int k = bidRateAdd.Length - 1; k >= 0; k--)
                                {
                                    bidRateAdd[k] = tempRate;
                                    tempRate += point;
                                }


                                double[] bidSizeAdd = new double[bidRateAdd.Length];
                                bidSizeAdd[bidRateAdd.Length - 1] = quantity;

                                bidRateStack.AddRange(bidRateAdd);
                                bidSizeStack.AddRange(bidSizeAdd);

                                // Counted only when the new deep level lies within the depth
                                // window of the best bid, which this append leaves unchanged.
                                if (price > bidRateStack[0] - orderTransmissionError) //quantity affects MFSI only if it's close enough to best rate 
                                {
                                    bidTotal += quantity;
                                }

                            }
                            else
                            {
                                //Inside the stack

                                int posUpdate = Convert.ToInt32(Math.Round(((bidRateStack[0] - price) / point),0));



                                // The slot index is the rounded distance in points from the best
                                // bid; for example, best 1.10000 and price 1.09998 give slot 2.
                                // Inside the window the total moves by the size change, so
                                // replacing 500 with 300 subtracts 200.
                                if (price > bidRateStack[0] - orderTransmissionError)
                                {
                                    bidTotal += quantity - bidSizeStack[posUpdate];
                                }


                                // The slot takes the new size even outside the window, so a later
                                // update at the same price still takes its delta from the stored
                                // size.
                                bidSizeStack[posUpdate] = quantity;





                            }
                            
                            //Clearing ask stack


                            //Removing anything below new bid price+halfpoint , as they are no longer relevant for calculating MFSI
                            int askStackCount = askRateStack.Count;
                            // Crossed asks: walking up from the best ask, each level at or below
                            // the new bid price (within half a point) has its size subtracted from
                            // askTotal. The walk stops at the first ask above the bid, since the
                            // ask ladder ascends.
                            int clearPosition = 0;

                            for (int k = 0; k < askStackCount; k++)
                            {
                                if (price > askRateStack[k] - halfPoint)
                                {
                                    askTotal -= askSizeStack[k];
                                    clearPosition = k+1;
                                }
                                else
                                {
                                    break;
                                }
                            }


                            if (clearPosition > 0)
                            {

                                // Dropping the leading crossed levels makes the next remaining ask
                                // index 0, so later slot arithmetic is measured from the new best
                                // ask.
                                askRateStack.RemoveRange(0, clearPosition);
                                askSizeStack.RemoveRange(0, clearPosition);
                                   
                            }
                        }
                        else //remove, make sure we don't remove anything outside of this range
                        {
                            // A removal only touches a slot inside the current ladder range, and a
                            // price outside it is ignored. In this pass the slot keeps its rate
                            // and just takes the new size.
                            if (stackCount > 0 && price > bidRateStack[stackCount - 1] - halfPoint && price < bidRateStack[0] + halfPoint)
                            {
                                //Inside the stack


                                int posUpdate = Convert.ToInt32(Math.Round(((bidRateStack[0] - price) / point),0));



                                if (price > bidRateStack[0] - orderTransmissionError) //update is close enough to the best bid
                                {
                                    bidTotal += quantity - bidSizeStack[posUpdate];
                                }


                                bidSizeStack[posUpdate] = quantity;

                            }
                        }
                    }
                    else //price for ask side
                    {
                        // The ask side mirrors the bid side with the directions reversed: a lower
                        // price is a new best ask, a higher one extends the deep end, and crossed
                        // bids are cleared afterwards.
                        int stackCount = askRateStack.Count;

                        if (quantity > 0)
                        {
                            if (stackCount == 0)
                            {
                                askRateStack.Add(price);
                                askSizeStack.Add(quantity);
                                askTotal += quantity;

                            }
                            else if (price < askRateStack[0] - halfPoint)  //lower than anything on the stack
                            {
                                double tempRate = price;
                                // New best ask: slots climb one point at a time from the new price
                                // to just below the old best. Example: best 1.10010, price 1.10007
                                // inserts 1.10007, 1.10008, 1.10009 in front.
                                double[] askRateAdd = new double[Convert.ToInt32(Math.Round((askRateStack[0] - price) / point,0))];

                                for (int k = 0; k < askRateAdd.Length; k++)
                                {
                                    askRateAdd[k] = tempRate;
                                    tempRate += point;
                                }

                                double[] askSizeAdd = new double[askRateAdd.Length];
                                askSizeAdd[0] = quantity;

                                askRateStack.InsertRange(0, askRateAdd);
                                askSizeStack.InsertRange(0, askSizeAdd);

                                askTotal += quantity;

                            }
                            else if (price > askRateStack[stackCount - 1] + halfPoint)  //higher than anything on the staack
                            {
                                double tempRate = price;
                                // Above the worst ask: the array is filled downward from the end,
                                // so its last slot is the new price, mirroring the deep bid
                                // append.
                                double[] askRateInsert = new double[Convert.ToInt32(Math.Round((price - askRateStack[stackCount - 1]) / point,0))];


                                for (int k = askRateInsert.Length - 1; k >= 0; k--)
                                {
                                    askRateInsert[k] = tempRate;
                                    tempRate -= point;
                                }

                                double[] askSizeInsert = new double[askRateInsert.Length];
                                askSizeInsert[askRateInsert.Length - 1] = quantity;


                                askRateStack.AddRange(askRateInsert);
                                askSizeStack.AddRange(askSizeInsert);


                                // Counted only inside the depth window above the best ask.
                                if (price < askRateStack[0] + orderTransmissionError)
                                {
                                    askTotal += quantity;
                                }
                            }
                            else
                            {
                                //Inside the stack
                                int posUpdate = Convert.ToInt32(Math.Round((price - askRateStack[0]) / point,0));



                                // The slot index is the rounded distance in points above the best
                                // ask. The total moves by the size change only when the price is
                                // inside the window.
                                if (price < askRateStack[0] + orderTransmissionError)
                                {
                                    askTotal += quantity - askSizeStack[posUpdate];
                                }


                                askSizeStack[posUpdate] = quantity;


                            }

                            //Clearing bid stack


                            //Removing anything above new ask price-halfpoint , as they are no longer relevant for calculating MFSI
                            int bidStackCount = bidRateStack.Count;
                            // Crossed bids: from the best bid downward, each level at or above the
                            // new ask price has its size subtracted from bidTotal. The walk stops
                            // at the first bid below that price.
                            int clearPosition = 0;

                            for (int k = 0; k < bidStackCount; k++)
                            {
                                if (price < bidRateStack[k] + halfPoint)
                                {
                                    bidTotal -= bidSizeStack[k];
                                    clearPosition = k + 1;
                                }
                                else
                                {
                                    break;
                                }
                            }


                            if (clearPosition > 0)
                            {

                                bidRateStack.RemoveRange(0, clearPosition);
                                bidSizeStack.RemoveRange(0, clearPosition);

                            }

                        }
                        else // try removing quantity
                        {

                            // Ask removal uses the same range check as the bid side, and in this
                            // pass it leaves zero-size slots in place.
                            if (stackCount > 0 && price < askRateStack[stackCount - 1] + halfPoint && price > askRateStack[0] - halfPoint)
                            {

                                int posUpdate = Convert.ToInt32(Math.Round((price - askRateStack[0]) / point,0));

                                if (price < askRateStack[0] + orderTransmissionError)
                                {
                                    askTotal += quantity - askSizeStack[posUpdate];
                                }


                                askSizeStack[posUpdate] = quantity;

                            }

                        }

                    }
                    
                }
                

                // The check runs after a whole timestamp's entries are applied. If it never
                // succeeds, the reference rate stays 0.
                if (bidRateStack.Count > 1 && askRateStack.Count > 1)
                {
                    //We need at least two items on bid and stask stacks to calculate MFSI

                    int bidQuantityCount = 0;
                    // Slots with size zero are not counted, so a ladder made mostly of filler
                    // levels around one order does not qualify.
                    for(int k=0;k<bidSizeStack.Count;k++)
                    {
                        if(bidSizeStack[k]>0)
                        {
                            bidQuantityCount++;
                        }
                    }


                    int askQuantityCount = 0;
                    for (int k = 0; k < askSizeStack.Count; k++)
                    {
                        if (askSizeStack[k] > 0)
                        {
                            askQuantityCount++;
                        }
                    }

                    if (bidQuantityCount > 1 && askQuantityCount > 1)
                    {
                        // The reference rate kept here is the best bid at this moment. The break
                        // ends the first pass.
                        latestMidRate = bidRateStack[0];
                        break;
                    }
                }


            }

            // The second pass restarts from the first byte with empty ladders and zero totals.
            // Only the reference rate carries over from the first pass.
            i = 0; //overall index
            j = 0; //sub index


            timestampBytes = new byte[timestampLength];


            bidRateStack.Clear();
            askRateStack.Clear();
            bidSizeStack.Clear();
            askSizeStack.Clear();

            bidTotal = 0;
            askTotal = 0;


            // The price window is 5000 points on either side of the reference: 0.05 for non-JPY
            // and 5.0 for JPY instruments. With a reference of 0 the window is centered on zero.
            double minValueLimit = latestMidRate - (point * 10 * 500);
            double maxValueLimit = latestMidRate + (point * 10 * 500);



            // Main pass: applies every in-window entry to the ladders and emits a record each time
            // a timestamp passes the current boundary.
            while (i < data.LongLength)
            {
                i++; //skip one byte that is timestamp code
                
                for (j = 0; j < timestampLength; j++)
                {
                    timestampBytes[j] = data[i];
                    i++;
                }

                // The timestamp bytes are read as Int64 DateTime ticks in the machine's byte
                // order.
                long timestampValue = BitConverter.ToInt64(timestampBytes, 0);

                DateTime orderbookDateTime = new DateTime(timestampValue);

                //To calculate MFSI at time interval we need to first update every value in the bid ,ask stacks
                if (orderbookDateTime> nextDate)
                {
                   
                    //Calculate at time interval
                    //Calculate and save in List

                    DateTime dt1 = currentDate;
                    // The span closes before this timestamp's entries are applied, so it holds
                    // changes up to the previous timestamp. Its end is this timestamp cut to the
                    // whole minute, so a gap covering several intervals yields one record.
                    // Example: 5-minute interval starting 00:00 and a tick at 00:12:30 give a
                    // record from 00:00 to 00:12, with the next boundary at 00:17.
                    DateTime dt2 = new DateTime(orderbookDateTime.Year, orderbookDateTime.Month, orderbookDateTime.Day, orderbookDateTime.Hour, orderbookDateTime.Minute, 0);

                    // The record value is askTotal minus bidTotal, and the three numeric fields
                    // before it are zero.
                    mfsidata.Add(new csOHLCData(instrumentId, dt1, dt2, 0, 0, 0, askTotal - bidTotal, csOHLCData.BidAskLast.Last));

                    // Only the totals are reset and the ladders persist. Later updates in the new
                    // span therefore add the change from sizes stored earlier, and a total can go
                    // below zero.
                    bidTotal=0;
                    askTotal=0;

                    // The next span starts where this record ended, not at the old boundary.
                    currentDate = dt2;
                    nextDate = currentDate.AddMinutes(intervalMinutes);



                }

                // each time stamp will be followed by a combination of bid and ask prices (OR)
                // a combination of endOfDate (E) and a new timestamp


                bool endOfDateOccurance = false;

                // The flag shows that this timestamp carried at least one entry, which decides
                // whether a final record is written.
                while (i < data.LongLength && data[i] == endOfDateFlag)
                {
                    endOfDateOccurance = true;

                    i++; //skiping 'E'

                    //finding out whether the valus is bid or ask (B/A)

                    priceType = data[i];

                    i++;

                    for (j = 0; j < valueLength; j++)
                    {
                        priceBytes[j] = data[i];
                        i++;
                    }


                    double price = BitConverter.ToDouble(priceBytes, 0);

                    for (j = 0; j < orderbookCodeLength; j++)
                    {
                        orderbookCode[j] = data[i];
                        i++;
                    }


                    double quantity = BitConverter.ToInt32(orderbookCode, 0);



                    //we will only consider prices that are within 500 pips of the mid rate

                    if (price > minValueLimit && price < maxValueLimit)
                    {
                        // Reaching here means the price lies strictly inside the window. Entries
                        // outside it are skipped and leave the ladders and totals unchanged.
                        if (priceType == bidFlag)
                        {

                            int stackCount = bidRateStack.Count;

                            if (quantity > 0)
                            {
                                if (stackCount == 0)
                                {
                                    bidRateStack.Add(price);
                                    bidSizeStack.Add(quantity);
                                    bidTotal += quantity;

                                }
                                else if (price > bidRateStack[0] + halfPoint) //higher than anything on the stack
                                {
                                    double tempRate = price;



                                    // Same front fill as in the first pass: one slot per point
                                    // from the new best bid down to just above the old best.
                                    double[] bidRateInsert = new double[Convert.ToInt32(Math.Round(((price - bidRateStack[0]) / point),0))];

                                    for (int k = 0; k < bidRateInsert.Length; k++)
                                    {
                                        bidRateInsert[k] = tempRate;
                                        tempRate -= point;
                                    }

                                    double[] bidSizeInsert = new double[bidRateInsert.Length];
                                    bidSizeInsert[0] = quantity;

                                    bidRateStack.InsertRange(0, bidRateInsert);
                                    bidSizeStack.InsertRange(0, bidSizeInsert);


                                    bidTotal += quantity;


                                }
                                else if (price < bidRateStack[stackCount - 1] - halfPoint)
                                {
                                    //lower than anything on the staack
                                    double tempRate = price;

                                    // Deep bid append as in the first pass, with the new price in
                                    // the last slot.
                                    double[] bidRateAdd = new double[Convert.ToInt32(Math.Round(((bidRateStack[stackCount - 1] - price) / point),0))];


                                    for (int k = bidRateAdd.Length - 1; k >= 0; k--)
                                    {
                                        bidRateAdd[k] = tempRate;
                                        tempRate += point;
                                    }


                                    double[] bidSizeAdd = new double[bidRateAdd.Length];
                                    bidSizeAdd[bidRateAdd.Length - 1] = quantity;




                                    bidRateStack.AddRange(bidRateAdd);
                                    bidSizeStack.AddRange(bidSizeAdd);

                                    if (price > bidRateStack[0] - orderTransmissionError) //quantity affects MFSI only if it's close enough to best rate 
                                    {
                                        bidTotal += quantity;
                                    }

                                }
                                else
                                {
                                    //Inside the stack

                                    int posUpdate = Convert.ToInt32(Math.Round(((bidRateStack[0] - price) / point),0));



                                    if (price > bidRateStack[0] - orderTransmissionError)
                                    {
                                        bidTotal += quantity - bidSizeStack[posUpdate];
                                    }


                                    bidSizeStack[posUpdate] = quantity;





                                }
                                
                                //Clearing ask stack

                               
                                //Removing anything below new bid price+halfpoint , as they are no longer relevant for calculating MFSI
                                int askStackCount = askRateStack.Count;
                                int clearPosition = 0;

                                // Crossed asks are subtracted and removed the same way as in the
                                // first pass.
                                for (int k = 0; k < askStackCount; k++)
                                {
                                    if (price > askRateStack[k] - halfPoint)
                                    {
                                        askTotal -= askSizeStack[k];
                                        clearPosition = k+1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }


                                if (clearPosition > 0)
                                {

                                    askRateStack.RemoveRange(0, clearPosition);
                                    askSizeStack.RemoveRange(0, clearPosition);
                                   
                                }
                                
                            }
                            else //remove, make sure we don't remove anything outside of this range
                            {
                                if (stackCount > 0 && price > bidRateStack[stackCount - 1] - halfPoint && price < bidRateStack[0] + halfPoint)
                                {
                                    //Inside the stack


                                    int posUpdate = Convert.ToInt32(Math.Round(((bidRateStack[0] - price) / point),0));



                                    // The delta is taken against the best bid as it was before the
                                    // trimming below.
                                    if (price > bidRateStack[0] - orderTransmissionError) //update is close enough to the best bid
                                    {
                                        bidTotal += quantity - bidSizeStack[posUpdate];
                                    }


                                    bidSizeStack[posUpdate] = quantity;
                                    // After a removal at slot 0, the leading slots are dropped up
                                    // to the first later slot with a positive size. Example: sizes
                                    // 0, 0, 0, 400 drop three slots, so the 400 level becomes the
                                    // best bid. If no later slot is positive, clearPosition stays
                                    // at stackCount and the whole ladder is cleared.
                                    if(posUpdate==0)
                                    {
                                        //Clear the top of the stack
                                        int clearPosition = stackCount;

                                        for (int k = 1; k < stackCount; k++)
                                        {
                                            if (bidSizeStack[k] > 0)
                                            {
                                                clearPosition = k;
                                                break;
                                            }
                                        }
                                        bidRateStack.RemoveRange(0, clearPosition);
                                        bidSizeStack.RemoveRange(0, clearPosition);
                                    }

                                }
                            }
                        }
                        else //price for ask side
                        {
                            // Ask side of the main pass, mirroring the first pass's ask handling.
                            int stackCount = askRateStack.Count;

                            if (quantity > 0)
                            {
                                if (stackCount == 0)
                                {
                                    askRateStack.Add(price);
                                    askSizeStack.Add(quantity);
                                    askTotal += quantity;

                                }
                                else if (price < askRateStack[0] - halfPoint)  //lower than anything on the stack
                                {
                                    double tempRate = price;
                                    // New best ask: slots are filled upward from the new price and
                                    // put in front of the old best.
                                    double[] askRateAdd = new double[Convert.ToInt32(Math.Round((askRateStack[0] - price) / point,0))];

                                    for (int k = 0; k < askRateAdd.Length; k++)
                                    {
                                        askRateAdd[k] = tempRate;
                                        tempRate += point;
                                    }

                                    double[] askSizeAdd = new double[askRateAdd.Length];
                                    askSizeAdd[0] = quantity;

                                    askRateStack.InsertRange(0, askRateAdd);
                                    askSizeStack.InsertRange(0, askSizeAdd);

                                    askTotal += quantity;

                                }
                                else if (price > askRateStack[stackCount - 1] + halfPoint)  //higher than anything on the staack
                                {
                                    double tempRate = price;
                                    double[] askRateInsert = new double[Convert.ToInt32(Math.Round((price - askRateStack[stackCount - 1]) / point,0))];


                                    for (int k = askRateInsert.Length - 1; k >= 0; k--)
                                    {
                                        askRateInsert[k] = tempRate;
                                        tempRate -= point;
                                    }

                                    double[] askSizeInsert = new double[askRateInsert.Length];
                                    askSizeInsert[askRateInsert.Length - 1] = quantity;


                                    askRateStack.AddRange(askRateInsert);
                                    askSizeStack.AddRange(askSizeInsert);


                                    if (price < askRateStack[0] + orderTransmissionError)
                                    {
                                        askTotal += quantity;
                                    }
                                }
                                else
                                {
                                    //Inside the stack
                                    int posUpdate = Convert.ToInt32(Math.Round((price - askRateStack[0]) / point,0));



                                    if (price < askRateStack[0] + orderTransmissionError)
                                    {
                                        askTotal += quantity - askSizeStack[posUpdate];
                                    }


                                    askSizeStack[posUpdate] = quantity;


                                }
                                
                                //Clearing vid stack


                                //Removing anything above new ask price-halfpoint , as they are no longer relevant for calculating MFSI
                                int bidStackCount = bidRateStack.Count;
                                int clearPosition = 0;

                                // Crossed bids are subtracted and removed as in the first pass.
                                for (int k = 0; k < bidStackCount; k++)
                                {
                                    if (price < bidRateStack[k] + halfPoint)
                                    {
                                        bidTotal -= bidSizeStack[k];
                                        clearPosition = k+1;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }


                                if (clearPosition > 0)
                                {

                                    bidRateStack.RemoveRange(0, clearPosition);
                                    bidSizeStack.RemoveRange(0, clearPosition);

                                }
                            }
                            else // try removing quantity
                            {

                                // Ask removal with top trimming, mirroring the bid side. A removal
                                // at the best ask drops the leading slots up to the next positive
                                // size, or the whole ladder if none remains.
                                if (stackCount > 0 && price < askRateStack[stackCount - 1] + halfPoint && price > askRateStack[0] - halfPoint)
                                {

                                    int posUpdate = Convert.ToInt32(Math.Round((price - askRateStack[0]) / point,0));

                                    if (price < askRateStack[0] + orderTransmissionError)
                                    {
                                        askTotal += quantity - askSizeStack[posUpdate];
                                    }


                                    askSizeStack[posUpdate] = quantity;

                                    if (posUpdate == 0)
                                    {
                                        //Clear the top of the stack
                                        int clearPosition = stackCount;

                                        for (int k = 1; k < stackCount; k++)
                                        {
                                            if (askSizeStack[k] > 0)
                                            {
                                                clearPosition = k;
                                                break;
                                            }
                                        }


                                        askRateStack.RemoveRange(0, clearPosition);
                                        askSizeStack.RemoveRange(0, clearPosition);
                                    }


                                }
                            }
                        }
                    }

                }

                //If its the last item, calculate MFSI here
                if (i == data.LongLength)
                {
                    // The final record is written only when the last timestamp carried entries, so
                    // a file that ends on a bare timestamp closes without one.
                    if (endOfDateOccurance)
                    {



                        // The end is rounded up to the next whole minute when the last tick falls
                        // inside a minute. Example: a last tick at 23:59:30 gives the next day's
                        // 00:00, while a tick whose seconds are zero keeps its own minute.
                        DateTime dateTime = new DateTime(orderbookDateTime.Year, orderbookDateTime.Month, orderbookDateTime.Day, orderbookDateTime.Hour, orderbookDateTime.Minute, 0);

                        if(orderbookDateTime.Second!=0)
                        {
                            //If it's not a whole minute, set the whole minute ahead
                            dateTime=dateTime.AddMinutes(1);
                        }

                        // The span runs from currentDate, the start of the open span, with the
                        // totals built since the last reset.
                        mfsidata.Add(new csOHLCData(instrumentId, currentDate, dateTime, 0, 0, 0, askTotal - bidTotal, csOHLCData.BidAskLast.Last));


                    }
                }
                
            }

            // Records come out in file order; the first pass adds none.
            return mfsidata;

        }



      
        //Reads tick data from binary file and calculates MFSIs. 
        public List<csOHLCData> GetMFSIFromOBFXTickData2(string runCode, DateTime date, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {

            // The path is the shared binary folder plus the date's directory part plus the run
            // code and '.bin'. The run code becomes the instrument id when a backslash precedes it
            // in the assembled path.
            string path = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + runCode + ".bin";
            return GetMFSIFromOBFXTickData2(path, obfxMFSIDepthInPips, timeIntervalInMinutes);

        }


        //Gets Mfsi
        public List<csOHLCData> GetMFSIFromOBFXTickData2(string runCode, DateTime startDate, DateTime endDate, double obfxMFSIDepthInPips, int timeIntervalInMinutes)
        {
            // Per-day results are concatenated in date order, and an empty list is returned when
            // startDate falls after endDate.
            List<csOHLCData> mfsidata = new List<csOHLCData>();

            // Both ends are cut to midnight, so the end day is included whatever its time of day.
            for (DateTime dt = startDate.Date; dt.Date <= endDate.Date; dt = dt.AddDays(1))
            {
                // no business on saturdays
                if (dt.DayOfWeek != DayOfWeek.Saturday)
                {

                    // The path is built the same way as in the single-date overload. Each day's
                    // file gets its own two passes, its own reference rate and its own starting
                    // span.
                    string sourcePath = csUtilities.orderBookFXBinaryFolderPath + csUtilities.GetDateDirectoryExtension(dt) + runCode + ".bin";
                    mfsidata.AddRange(GetMFSIFromOBFXTickData2(sourcePath, obfxMFSIDepthInPips, timeIntervalInMinutes));

                }
            }

            return mfsidata;

        }

    }
}
