/*
 * For each day in a date range, tick data for one ticker is loaded and every tick where the bid or
 * ask quantity is below a threshold is written to a per-day text file. The data comes from binary
 * tick files and is split into parallel column arrays (time, last price, volume, bid/ask price,
 * quantity and volume) that share one index. For the IQFeed level 1 source, low-volume ticks are
 * first filtered out, and all arrays are cut to the same kept indices so they stay aligned. A
 * second method steps through a date range in fixed-size windows and times the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QLNet;
using Microsoft.Win32;
using DataAccess;

namespace TradingRelated
{
    public partial class csDataStatistics : csStatisticsMath
    {
        /// <summary>
        /// Processes each day on its own: a day with no ticks, or with no tick below the threshold,
        /// writes no file. minVolume (0.5) is used both to filter low-volume ticks and to flag
        /// small bid or ask quantities.
        /// </summary>
        public void BidAskZeroStatistics(DateTime startDate, DateTime endDate, string initialTicker, string sourceDataInitialFilePath)
        {
            csDatabaseRelated databaseRelated = new csDatabaseRelated();
            csExchangeRules exchangeRules = new csExchangeRules();

            DateTime s = DateTime.Parse("10/16/2009", System.Globalization.CultureInfo.InvariantCulture);
            DateTime t = DateTime.MinValue;
            double minVolume = 0.5;

            List<DateTime> allDates = this.GetDaysList(startDate, endDate, false);
            Dictionary<DateTime, List<double[]>> collectorsHolder = new Dictionary<DateTime, List<double[]>>();
            Dictionary<DateTime, string> collectorsInterpretationHolder = new Dictionary<DateTime, string>();

            foreach (DateTime dt in allDates)
            {
                csTimeSeries ts = new csTimeSeries();
                // Each day's ticks are read from the binary storage under
                // sourceDataInitialFilePath for initialTicker and then loaded into a fresh series.
                ts.LoadUsingSuppliedData(this.GetDataFromTickFilesBinaryData(dt, initialTicker, sourceDataInitialFilePath), false);
                ts.LoadedUsingTickFiles = true;

                if (ts.prop_time_series.Count > 0)
                {
                    double[] timeInDays = ts.GetDateColumnAsDoubles(false);
                    double[] prices = ts.GetYieldDataColumn("LASTYIELD", false);
                    double[] volume = ts.GetYieldDataColumn("VOLUME", false);

                    double[] bidVolume = ts.GetYieldDataColumn("BIDVOLUME", false);
                    double[] askVolume = ts.GetYieldDataColumn("ASKVOLUME", false);
                    double[] bidPrice = ts.GetYieldDataColumn("BIDYIELD",false);
                    double[] askPrice = ts.GetYieldDataColumn("ASKYIELD",false);
                    double[] bidQty = ts.GetYieldDataColumn("BIDQTY", false);
                    double[] askQty = ts.GetYieldDataColumn("ASKQTY", false);


                    // Only data from the IQFeed level 1 storage path is filtered; any other source
                    // is reported unfiltered.
                    if (sourceDataInitialFilePath == csUtilities.iqFeedLevel1BinaryStoragePath)
                    {
                        List<int> intsToKeep = new List<int>();
                        // Index 0 is always kept so that every later low-volume tick has a kept
                        // price to compare with.
                        intsToKeep.Add(0);

                        for (int i = 1; i < volume.Length; i++)
                        {
                            if (volume[i] < minVolume)
                            {
                                // A low-volume tick is kept only if its price matches the last
                                // kept price. For example, with volumes [5,0,0,3] and prices
                                // [10,11,11,12], ticks 1 and 2 are skipped as one run and the kept
                                // indices become [0,3].
                                if (prices[i] == prices[intsToKeep[intsToKeep.Count - 1]])
                                {
                                    intsToKeep.Add(i);
                                }
                                else
                                {
                                    // Skip the whole run of low-volume ticks whose price differs
                                    // from the last kept price before the run. The run
                                    // stops at the first tick that has enough volume or returns to
                                    // that price.
                                    int j = i + 1;
                                    for (; j < volume.Length; j++)
                                    {
                                        if (!(volume[j] < minVolume && prices[j] != prices[intsToKeep[intsToKeep.Count - 1]]))
                                        {
                                            break;
                                        }
                                    }
                                    // Setting i to j - 1 lets the outer loop's increment land on
                                    // j, the first tick after the run, which is then tested
                                    // normally.
                                    i = j - 1;
                                }
                            }
                            else
                            {
                                intsToKeep.Add(i);
                            }
                        }

                        // The arrays are cut only when some tick was dropped, and all nine use the
                        // same index list so row i still describes one tick.
                        if (intsToKeep.Count < timeInDays.Length)
                        {
                            int[] filteredIndices = intsToKeep.ToArray();
                            timeInDays = csStatisticsMath.GetSubArray(timeInDays, filteredIndices);
                            prices = csStatisticsMath.GetSubArray(prices, filteredIndices);
                            volume = csStatisticsMath.GetSubArray(volume, filteredIndices);
                            bidVolume = csStatisticsMath.GetSubArray(bidVolume, filteredIndices);
                            askVolume = csStatisticsMath.GetSubArray(askVolume, filteredIndices);
                            bidPrice = csStatisticsMath.GetSubArray(bidPrice, filteredIndices);
                            askPrice = csStatisticsMath.GetSubArray(askPrice, filteredIndices);
                            bidQty = csStatisticsMath.GetSubArray(bidQty, filteredIndices);
                            askQty = csStatisticsMath.GetSubArray(askQty, filteredIndices);
                        }
                    }

                    string currentLine = dt.ToShortDateString() + "******************************************";
                    List<string> currentLines = new List<string>();
                    currentLines.Add(currentLine);


                    for (int i = 0; i < timeInDays.Length; i++)
                    {
                        // A tick is reported when either side's quantity is below minVolume, even
                        // if the other side is not.
                        if (bidQty[i] < minVolume || askQty[i] < minVolume)
                        {
                            DateTime date2 = DateTime.FromOADate(timeInDays[i]);
                            // The trailing number is the tick's position in the arrays as they
                            // stand here, which after filtering is not its position in the loaded
                            // series.
                            currentLines.Add(date2.ToString("HH:mm:ss.fff") + ", " + prices[i].ToString() + ", " + volume[i].ToString() + ", " + bidPrice[i].ToString() + ", " + askPrice[i].ToString() + ", " + bidQty[i] + ", " + askQty[i] + ",     " + i.ToString());
                        }
                    }

                    // The first line is always the date header, so a count of one means no tick
                    // was flagged.
                    if (currentLines.Count > 1)
                    {
                        // The file name uses unpadded month, day and year, so July 1, 2014 gives
                        // ZeroBidAskSize Data_7_1_2014.txt.
                        csIO.WriteToFile(@"C:\SpeedTest\ZeroBidAskSizeData_" + dt.Month + "_" + dt.Day + "_" + dt.Year + ".txt", currentLines, false);
                    }
                }
            }
        }
        
        /// <summary>
        /// Walks from 7/1/2014 to 11/28/2014 in windows and measures the elapsed time of the loop.
        /// </summary>
        public void TestFunction()
        {
            DateTime t = DateTime.Now;

            DateTime startDataLoadTime = DateTime.Parse("7/1/2014", System.Globalization.CultureInfo.InvariantCulture);
            DateTime endDataLoadTime = DateTime.Parse("11/28/2014", System.Globalization.CultureInfo.InvariantCulture);
            string sourcePath = csUtilities.iqFeedLevel1BinaryStoragePath;

            DateTime currentStartDate = startDataLoadTime;
            int numberOfTradingDaysToloadAtOneTime = 30;

            while (currentStartDate <= endDataLoadTime)
            {
                // AddDays counts calendar days, so each window spans 30 calendar days, and the
                // last window is clamped to the end date.
                DateTime currentEndDate = currentStartDate.AddDays(numberOfTradingDaysToloadAtOneTime);
                if (currentEndDate.Date > endDataLoadTime.Date)
                {
                    currentEndDate = endDataLoadTime;
                }

                // The next window starts on the trading day after the current window's end, so
                // windows do not overlap.
                currentStartDate = csUtilities.NextTradingDay(currentEndDate);
            }

            DateTime dddd = DateTime.Now;
            double timeEllapsed = (dddd - t).TotalMilliseconds;
        }

    }
}
