/*
 * Computes per-day intraday statistics from futures tick files: prices and volume deltas around a
 * 7:20 to 14:00 window, an opening-range breakdown of that window, and volume split by trade size.
 * Each statistics method does the same setup. It picks the most liquid contract ticker for each
 * weekday, loads that day's tick file into a csTimeSeries, copies selected columns into plain
 * arrays, and then scans those arrays into one flat list of doubles. The two parameterless
 * wrappers call their statistics method one weekday at a time over a fixed range. They put the
 * day's OLE Automation date in front of each non-empty result and write all rows to a CSV file as
 * one matrix. The methods share no fields; every call reads the settings file and the tick files
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using QLNet;
using DataAccess;


namespace TradingRelated
{
    public partial class csDataStatistics : csStatisticsMath
    {
        /// <summary>
        /// Returns nine values per qualifying day for the hard-coded security: first price of the
        /// file, price at the window start, price at the window end, last price of the file, window
        /// low, window high, and ask-minus-bid volume at start, end and file end. Days without a
        /// tick file or without ticks on both sides of the window add nothing. With several days or
        /// codes, the groups of nine are simply concatenated.
        /// </summary>
        public List<double> OpenCloseDeltaStatistics(DateTime startDate, DateTime endDate, string yieldType)
        {

            csDatabaseRelated tempDatabaseTools = new csDatabaseRelated();
            // These four values set the analysis window, 7:20 to 14:00, which is applied to each
            // day's own calendar date further down.
            int hourStart = 7;
            int minuteStart = 20;
            int hourEnd = 14;
            int minuteEnd = 0;
            // Only this one code is processed. Every code added here would append its own
            // nine-value groups to the same returned list, with nothing to tell them apart.
            List<string> shortSecurityCodes = new List<string>() { "ZN" };
            Dictionary<string, string> runCodes = new Dictionary<string, string>();
            foreach (string tempCode in shortSecurityCodes)
                runCodes.Add(tempCode, csExchangeRules.TickFilesRunCodesToWELVALIXRunCodeInitials(tempCode));
            List<DateTime> dateList = new List<DateTime>();
            // NextWeekDay advances the counter and IsWeekDay filters it, so a start date falling
            // on a weekend is not kept. Each kept date also keeps the time of day of startDate.
            for (DateTime dateCounter = startDate; dateCounter.Date <= endDate.Date; dateCounter = csUtilities.NextWeekDay(dateCounter))
                if (csUtilities.IsWeekDay(dateCounter))
                    dateList.Add(dateCounter);

            // Maps each date to code → full ticker. The loading loop below looks up by both keys,
            // so every date in dateList must get an entry here.
            Dictionary<DateTime, Dictionary<string, string>> shortDateSecurityTickerList = new Dictionary<DateTime, Dictionary<string, string>>();

            foreach (DateTime tempDate in dateList)
            {
                Dictionary<string, string> tempSecTickerList = new Dictionary<string, string>();

                foreach (string tempCode in shortSecurityCodes)
                {
                    string tickerExtension = "";
                    // Codes starting with "CT" keep the bare code as their ticker. All other codes
                    // get a suffix built from the expiry month that csExchangeRules reports as
                    // most liquid on that date.
                    if (!tempCode.StartsWith("CT"))
                    {
                        DateTime expiryDate = csExchangeRules.MostLiquidExpiryMonth(tempCode, tempDate);
                        tickerExtension = csExchangeRules.DateToTickerExtension(expiryDate);
                    }

                    string completeTicker = tempCode + tickerExtension;
                    // This guard stops a duplicate code in shortSecurityCodes from throwing on
                    // Add; the first ticker built for the code wins.
                    if (!tempSecTickerList.ContainsKey(tempCode))
                        tempSecTickerList.Add(tempCode, completeTicker);

                }
                shortDateSecurityTickerList.Add(tempDate, tempSecTickerList);
            }

            // The first line of this settings file, trimmed, is the tick-data base directory. It
            // is joined to the rest of the path without adding a separator, so it has to end in
            // one. An empty file leaves the base empty and produces a relative path.
            string iniFilePath = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";
            string iniFileString = "";
            List<string> iniFileContents = csIO.ReadFile(iniFilePath);
            if (iniFileContents.Count > 0)
                iniFileString = iniFileContents[0].Trim();

            Dictionary<string, Dictionary<DateTime, csTimeSeries>> shortDateSecurityTimeSeries = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            foreach (string shortSecurityCode in shortSecurityCodes)
            {
                Dictionary<DateTime, csTimeSeries> tempDateTickerTimeSeriesDict = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime tempDate in dateList)
                {

                    string ticker = shortDateSecurityTickerList[tempDate][shortSecurityCode];
                    // Month and day are written without leading zeros, so a single-digit month
                    // gives a one-character folder name, for example "3" rather than "03".
                    string arbitraryDir = tempDate.Year.ToString() + "\\" + tempDate.Month.ToString() + "\\" + tempDate.Day.ToString();
                    string fileString = iniFileString + arbitraryDir + "\\" + ticker + ".txt";
                    // Days with no tick file are skipped without notice, so the inner dictionary
                    // may hold fewer days than dateList.
                    if (File.Exists(fileString))
                    {
                        csTimeSeries tempY = new csTimeSeries();
                        tempY.LoadUsingSuppliedData(GetDataFromTickFiles(fileString, tempDate));
                        tempY.LoadedUsingTickFiles = true;
                        // The tick size is measured from the raw last prices before the quotes are
                        // filled, because the fill step takes it as input. Volume becomes
                        // cumulative only after the fill.
                        double tickSize = GetTickSize(tempY.GetYieldDataColumn("lastYield", false));
                        tempY = tempY.FillInTheoreticalOneTickSpreadBidAskQuotes(tickSize);
                        tempY = tempY.SwitchToCumulativeVolume();

                        tempDateTickerTimeSeriesDict.Add(tempDate, tempY);
                    }

                }
                shortDateSecurityTimeSeries.Add(shortSecurityCode, tempDateTickerTimeSeriesDict);
            }

            #region JUNK
            // Copies each day's columns into arrays at fixed positions in a list; the analysis
            // below reads them by index. The three dictionaries share the same security and date
            // keys.
            Dictionary<string, Dictionary<DateTime, List<double[]>>> dateSecurityOHLCTime = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> dateSecTickSizes = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> dateSecingratedTradesDict = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();
            foreach (string tempSec in shortDateSecurityTimeSeries.Keys)
            {
                Dictionary<DateTime, List<double[]>> tempDictList = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> tickSize = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> integratedTrades = new Dictionary<DateTime, List<csDummyTrade>>();
                Dictionary<DateTime, csTimeSeries> dateTsDict = shortDateSecurityTimeSeries[tempSec];
                foreach (DateTime tempDate in dateTsDict.Keys)
                {
                    csTimeSeries tempTs = dateTsDict[tempDate];
                    List<double[]> tempList = new List<double[]>();
                    double[] tempOADate = tempTs.GetDateColumnAsDoubles(false);
                    double[] tempBid = tempTs.GetYieldDataColumn("BIDYIELD", false);
                    double[] tempAsk = tempTs.GetYieldDataColumn("ASKYIELD", false);
                    double[] tempLast = tempTs.GetYieldDataColumn("LASTYIELD", false);
                    double[] tempVolume = tempTs.GetYieldDataColumn("VOLUME", false);
                    double[] tempBidVol = tempTs.GetYieldDataColumn("BIDVOLUME", false);
                    double[] tempAskVol = tempTs.GetYieldDataColumn("ASKVOLUME", false);
                    // Element-wise ask volume plus bid volume times -1, giving ask minus bid at
                    // each tick.
                    double[] tempDeltaVol = AddArrays(tempAskVol, MultiplyArray(tempBidVol, -1));

                    // The order of these Adds sets the indices read later: 0 timestamps, 3 last
                    // price, 7 ask-minus-bid volume. Changing the order, or inserting a column,
                    // moves those indices.
                    tempList.Add(tempOADate);
                    tempList.Add(tempBid);
                    tempList.Add(tempAsk);
                    tempList.Add(tempLast);
                    tempList.Add(tempVolume);
                    tempList.Add(tempBidVol);
                    tempList.Add(tempAskVol);
                    tempList.Add(tempDeltaVol);

                    tempDictList.Add(tempDate, tempList);
                    tickSize.Add(tempDate, GetTickSize(tempLast));
                    integratedTrades.Add(tempDate, new List<csDummyTrade>());
                }
                dateSecurityOHLCTime.Add(tempSec, tempDictList);
                dateSecTickSizes.Add(tempSec, tickSize);
                dateSecingratedTradesDict.Add(tempSec, integratedTrades);
            }
            #endregion
            #region INPUT ANALYSIS QUESTION HERE
            List<double> dataReturn = new List<double>();

            foreach (string tempSec in dateSecurityOHLCTime.Keys)
            {
                Dictionary<DateTime, List<double[]>> tempDictList = dateSecurityOHLCTime[tempSec];
                Dictionary<DateTime, double> tickSize = dateSecTickSizes[tempSec];
                Dictionary<DateTime, List<csDummyTrade>> integratedTrades = dateSecingratedTradesDict[tempSec];

                foreach (DateTime tempDate in tempDictList.Keys)
                {
                    List<double[]> tempList = tempDictList[tempDate];
                    double tempTickSize = tickSize[tempDate];
                    // Built from the day's year, month and day, so any time of day carried by the
                    // date key does not move the window.
                    DateTime startTime = new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, hourStart, minuteStart, 0);
                    DateTime endTime = new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, hourEnd, minuteEnd, 0);

                    int startTimeStampIndex = 0, endTimeStampIndex = 0;
                    int timeStampIndexOfMax = 0, timeStampIndexOfMin = 0 ;
                    // Indices 0, 3 and 7 follow the Add order in the copy loop above.
                    double[] timeStampArray = tempList[0];
                    double[] tempLast = tempList[3];
                    double[] deltaVol = tempList[7];
                    DateTime[] dateTime = new DateTime[timeStampArray.Length];
                    // A single pass over the timestamps fixes both boundaries, and the OLE
                    // Automation dates are converted back to DateTime on the way.
                    for (int i = 0; i < timeStampArray.Length; ++i)
                    {
                        dateTime[i] = DateTime.FromOADate(timeStampArray[i]);
                        if (dateTime[i] > startTime)
                        {
                            // The first tick after 7:20 marks the window, and the index kept is
                            // the one before it, the last price at or before 7:20 (index 0 when
                            // only the file's first tick comes before). When the file's first tick
                            // is already after 7:20, the index is never set.
                            if (i > 0 && dateTime[i - 1] <= startTime)
                                startTimeStampIndex = endTimeStampIndex = i - 1;
                        }
                        // endTimeStampIndex can only move while it still equals the start index,
                        // so the first tick after 14:00 fixes it at the tick before. For example,
                        // with ticks at 7:10, 7:30, 13:55 and 14:05, start is 0 and end is 2.
                        if (dateTime[i] > endTime)
                        {
                            if (i > 0 && endTimeStampIndex == startTimeStampIndex)
                                endTimeStampIndex = i - 1;
                        }
                    }

                    // An empty tick file skips the day, so dateTime[startTimeStampIndex] is never
                    // read from an empty array.
                    if (tempLast.Length > 0)
                    {
                        // The min and max are found inside the sub-array, so the start index is
                        // added back to turn them into positions in the full array. For example,
                        // with start 40 and the maximum at offset 3 of the sub-array, the index
                        // used is 43.
                        timeStampIndexOfMax = startTimeStampIndex + IndexOfMax(GetSubArray(tempLast, startTimeStampIndex, endTimeStampIndex));
                        timeStampIndexOfMin = startTimeStampIndex + IndexOfMin(GetSubArray(tempLast, startTimeStampIndex, endTimeStampIndex));

                        // A day is reported only if some tick falls at or before the 7:20 start
                        // (the start index's tick) and some tick falls after 14:00 (end index
                        // moved past start). If a file has no tick after 14:00, the end index
                        // stays equal to the start index and the day is dropped.
                        if ((dateTime[startTimeStampIndex] <= startTime) && startTimeStampIndex < endTimeStampIndex)
                        {
                            // The nine values always go in this order. The wrapper puts the date
                            // in front, so the CSV columns are date, then these nine.
                            dataReturn.Add(tempLast[0]);
                            dataReturn.Add(tempLast[startTimeStampIndex]);
                            dataReturn.Add(tempLast[endTimeStampIndex]);
                            dataReturn.Add(tempLast[tempLast.Length - 1]);
                            dataReturn.Add(tempLast[timeStampIndexOfMin]);
                            dataReturn.Add(tempLast[timeStampIndexOfMax]);
                            dataReturn.Add(deltaVol[startTimeStampIndex]);
                            dataReturn.Add(deltaVol[endTimeStampIndex]);
                            dataReturn.Add(deltaVol[deltaVol.Length - 1]);
                        }
                    }
                }
            }

            return dataReturn;

            
            #endregion

        }

        /// <summary>
        /// Runs the nine-value analysis one weekday at a time and writes one CSV row per day that
        /// returned data. Because each call covers a single day and a single code, every row has
        /// the same ten columns.
        /// </summary>
        public void OpenCloseDeltaStatistics()
        {
            // The start string is parsed with the current culture and the end string with the
            // invariant culture.
            DateTime startDate = DateTime.Parse("1/1/2004");
            DateTime endDate = DateTime.Parse("12/31/2009", System.Globalization.CultureInfo.InvariantCulture);
            List<List<double>> dailyRows = new List<List<double>>();
            // The date is advanced before each call, so the first day queried is the weekday
            // NextWeekDay returns after the start date. The loop stops once the advanced date
            // reaches the end date.
            while (startDate.Date < endDate.Date)
            {
                startDate = csUtilities.NextWeekDay(startDate);
                List<double> tempList = OpenCloseDeltaStatistics(startDate, startDate, "lastYield");
                
                // Days with no file, or with no ticks around the window, return an empty list and
                // produce no row.
                if (tempList.Count > 0)
                {
                    // The day goes first, as an OLE Automation date, so it becomes column 0 of the
                    // CSV.
                    tempList.Insert(0, startDate.ToOADate());
                    dailyRows.Add(tempList);
                }
            }
            string excelOutput = @"C:\Documents and Settings\analyst\Desktop\TempData.csv";
            // The column count comes from the first row. This works because every non-empty row
            // has the same length. With no rows, the matrix is 0 by 0.
            double[,] temp = new double[dailyRows.Count, dailyRows.Count > 0 ? dailyRows[0].Count : 0];
            int i = 0;
            // The matrix is filled row by row; j walks the row in step with the foreach, so row[j]
            // is the same value as value.
            foreach (List<double> row in dailyRows)
            {
                int j = 0;
                foreach (double value in row )
                {
                    temp[i, j] = row[j];
                    j +=1;
                }
                i += 1;
            }
            // Writes the whole matrix to the fixed desktop path, replacing whatever earlier run
            // used the same path, since both wrappers write to it.
            csIO.WriteToExcelCSVFile(excelOutput, temp, true);
        }

        /// <summary>
        /// Splits each day into an opening range from 7:20 to 8:20 and a later range from 8:20 to
        /// 14:00. For each qualifying day it returns ten values: price at 7:20, open-range high and
        /// low, price at 8:20, later-range high and low, price at 14:00, and cumulative volume at
        /// those three boundary ticks.
        /// </summary>
        public List<double> OpenRangeStatistics(DateTime startDate, DateTime endDate, string yieldType)
        {
            
            csDatabaseRelated tempDatabaseTools = new csDatabaseRelated();
            // The ticker, path and loading steps below follow OpenCloseDeltaStatistics, except
            // that no bid/ask quotes are filled in.
            List<string> shortSecurityCodes = new List<string>() { "ZN" };
            Dictionary<string, string> runCodes = new Dictionary<string, string>();
            foreach (string tempCode in shortSecurityCodes)
                runCodes.Add(tempCode, csExchangeRules.TickFilesRunCodesToWELVALIXRunCodeInitials(tempCode));
            List<DateTime> dateList = new List<DateTime>();
            // The weekday filtering and ticker resolution work the same way as in the method
            // above.
            for (DateTime dateCounter = startDate; dateCounter.Date <= endDate.Date; dateCounter = csUtilities.NextWeekDay(dateCounter))
                if (csUtilities.IsWeekDay(dateCounter))
                    dateList.Add(dateCounter);

            Dictionary<DateTime, Dictionary<string, string>> shortDateSecurityTickerList = new Dictionary<DateTime, Dictionary<string, string>>();

            foreach (DateTime tempDate in dateList)
            {
                Dictionary<string, string> tempSecTickerList = new Dictionary<string, string>();

                foreach (string tempCode in shortSecurityCodes)
                {
                    string tickerExtension = "";
                    if (!tempCode.StartsWith("CT"))
                    {
                        DateTime expiryDate = csExchangeRules.MostLiquidExpiryMonth(tempCode, tempDate);
                        tickerExtension = csExchangeRules.DateToTickerExtension(expiryDate);
                    }

                    string completeTicker = tempCode + tickerExtension;
                    if (!tempSecTickerList.ContainsKey(tempCode))
                        tempSecTickerList.Add(tempCode, completeTicker);
                    
                }
                shortDateSecurityTickerList.Add(tempDate, tempSecTickerList);
            }

            // The first trimmed line of this file is the base directory, and it must end in a
            // separator.
            string iniFilePath = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";
            string iniFileString = "";
            List<string> iniFileContents = csIO.ReadFile(iniFilePath);
            if (iniFileContents.Count > 0)
                iniFileString = iniFileContents[0].Trim();

            Dictionary<string, Dictionary<DateTime, csTimeSeries>> shortDateSecurityTimeSeries = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            foreach (string shortSecurityCode in shortSecurityCodes)
            {
                Dictionary<DateTime, csTimeSeries> tempDateTickerTimeSeriesDict = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime tempDate in dateList)
                {
                    
                    string ticker = shortDateSecurityTickerList[tempDate][shortSecurityCode];
                    string arbitraryDir = tempDate.Year.ToString() + "\\" + tempDate.Month.ToString() + "\\" + tempDate.Day.ToString();
                    string fileString = iniFileString + arbitraryDir + "\\" + ticker + ".txt";
                    // Days whose tick file is missing are left out of the dictionary.
                    if (File.Exists(fileString))
                    {
                        csTimeSeries tempY = new csTimeSeries();
                        tempY.LoadUsingSuppliedData(GetDataFromTickFiles(fileString, tempDate));
                        tempY.LoadedUsingTickFiles = true;
                        double tickSize = GetTickSize(tempY.GetYieldDataColumn("lastYield", false));
                        // Volume is made cumulative here, so the values at startIndex,
                        // openRangeEndIndex and endIndex below are running totals at those times.
                        tempY = tempY.SwitchToCumulativeVolume();

                        tempDateTickerTimeSeriesDict.Add(tempDate, tempY);
                    }

                }
                shortDateSecurityTimeSeries.Add(shortSecurityCode, tempDateTickerTimeSeriesDict);
            }

            #region JUNK
            // Only three columns are kept here, so the analysis reads timestamps at index 0, last
            // price at 1 and cumulative volume at 2.
            Dictionary<string, Dictionary<DateTime, List<double[]>>> dateSecurityOHLCTime = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> dateSecTickSizes = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> dateSecingratedTradesDict = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();
            foreach (string tempSec in shortDateSecurityTimeSeries.Keys)
            {
                Dictionary<DateTime, List<double[]>> tempDictList = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> tickSize = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> integratedTrades = new Dictionary<DateTime, List<csDummyTrade>>();
                Dictionary<DateTime, csTimeSeries> dateTsDict = shortDateSecurityTimeSeries[tempSec];
                foreach (DateTime tempDate in dateTsDict.Keys)
                {
                    csTimeSeries tempTs = dateTsDict[tempDate];
                    List<double[]> tempList = new List<double[]>();
                    double[] tempOADate = tempTs.GetDateColumnAsDoubles(false);
                    double[] tempLast = tempTs.GetYieldDataColumn("LASTYIELD", false);
                    double[] tempVolume = tempTs.GetYieldDataColumn("VOLUME", false);

                    tempList.Add(tempOADate);
                    tempList.Add(tempLast);
                    tempList.Add(tempVolume);

                    tempDictList.Add(tempDate, tempList);
                    tickSize.Add(tempDate, GetTickSize(tempLast));
                    integratedTrades.Add(tempDate, new List<csDummyTrade>());
                }
                dateSecurityOHLCTime.Add(tempSec, tempDictList);
                dateSecTickSizes.Add(tempSec, tickSize);
                dateSecingratedTradesDict.Add(tempSec, integratedTrades);
            }
            #endregion
            #region INPUT ANALYSIS QUESTION HERE
            List<double> dataReturn = new List<double>();

            foreach (string tempSec in dateSecurityOHLCTime.Keys)
            {
                Dictionary<DateTime, List<double[]>> tempDictList = dateSecurityOHLCTime[tempSec];
                Dictionary<DateTime, double> tickSize = dateSecTickSizes[tempSec];
                Dictionary<DateTime, List<csDummyTrade>> integratedTrades = dateSecingratedTradesDict[tempSec];

                foreach (DateTime tempDate in tempDictList.Keys)
                {
                    List<double[]> tempList = tempDictList[tempDate];
                    double tempTickSize = tickSize[tempDate];
                    
                    // The opening range ends one hour after the 7:20 start. All three boundaries
                    // use the day's date with fixed times.
                    DateTime localStartTime = new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, 7, 20, 0);
                    DateTime finishStartTime = localStartTime.AddHours(1);
                    DateTime localEndTime = new DateTime(tempDate.Year, tempDate.Month, tempDate.Day, 14, 00, 0);                  
                    // Timestamps are compared as OLE Automation doubles, which increase with time,
                    // so the DateTime conversion used in the method above is not needed.
                    double localStart = localStartTime.ToOADate();
                    double finishStart = finishStartTime.ToOADate();
                    double localEnd = localEndTime.ToOADate();

                    int startIndex = 0, openRangeEndIndex = 0, endIndex = 0;
                    double[] timeStampArray = tempList[0];
                    double[] tempLast = tempList[1];
                    double[] tempVol = tempList[2];
                  
                    // An empty file skips the day before tempLast[0] is read for the initial high
                    // and low.
                    if (tempLast.Length > 0)
                    {
                        // These first-tick starting values are replaced once the 7:20 and 8:20
                        // boundaries are crossed, so they reach the output only in cases the emit
                        // test below rejects.
                        double openHighVal = tempLast[0], openLowVal = tempLast[0];
                        double timeHighVal = tempLast[0], timeLowVal = tempLast[0];
                       
                        // Example: ticks at 7:10, 7:30, 8:00, 8:40, 13:50, 14:05 give start 0,
                        // open-range end 2 and end 4. The open range covers ticks 1–2 and the
                        // later range ticks 3–4.
                        for (int i = 0; i < timeStampArray.Length; ++i)
                        {

                            if (timeStampArray[i] > localStart)
                            { 
                                // Only the tick that follows the last one at or before 7:20
                                // sets it, so index 0 is a start like any other.
                                if (i > 0 && timeStampArray[i - 1] <= localStart)
                                {
                                    // startIndex, openRangeEndIndex and endIndex are set together
                                    // here, so openRangeEndIndex == startIndex and endIndex ==
                                    // openRangeEndIndex mean that the later boundary has not been
                                    // reached yet. Each one then moves forward once, to the last
                                    // tick at or before 8:20 and at or before 14:00.
                                    startIndex = openRangeEndIndex = endIndex = i - 1;
                                    // The opening range high and low start from the first price
                                    // after 7:20, not from the price at startIndex.
                                    openHighVal = openLowVal = tempLast[i];
                                }
                            }
                            // The open-range end can move only while it still equals startIndex,
                            // so the first tick after 8:20 fixes it.
                            if (timeStampArray[i] > finishStart)
                            {
                                if (i > 0 && openRangeEndIndex == startIndex)
                                {
                                    // Setting endIndex together with openRangeEndIndex keeps
                                    // endIndex == openRangeEndIndex true until a tick after 14:00
                                    // is seen. The 8:20 to 14:00 high and low start from the first
                                    // price after 8:20.
                                    openRangeEndIndex = endIndex = i - 1;
                                    timeHighVal = timeLowVal = tempLast[i];
                                }
                                
                            }
                            // This check runs after the two above in the same pass, so the first
                            // tick after 14:00 sets endIndex only once openRangeEndIndex has been
                            // set. The emit test below then requires endIndex to be above it.
                            if (timeStampArray[i] > localEnd)
                            {
                                if (i > 0 && endIndex == openRangeEndIndex) endIndex = i - 1;
                            }

                            // The comparisons are strict. A tick stamped exactly 8:20 falls in
                            // neither range, and one stamped exactly 14:00 is not in the later
                            // range; it can still be a boundary tick.
                            if (timeStampArray[i] > localStart && timeStampArray[i] < finishStart)
                            {
                                // else-if is enough because the high is never below the low, so
                                // one price cannot set both.
                                if (tempLast[i] > openHighVal)
                                    openHighVal = tempLast[i];
                                else if (tempLast[i] < openLowVal)
                                    openLowVal = tempLast[i];
                            }
                            else if (timeStampArray[i] > finishStart && timeStampArray[i] < localEnd)
                            {
                                if (tempLast[i] > timeHighVal)
                                    timeHighVal = tempLast[i];
                                else if (tempLast[i] < timeLowVal)
                                    timeLowVal = tempLast[i];
                            }
                        }
                       // A day is emitted only if there are ticks at or before 7:20, and boundaries
                       // exist in strict order for 8:20 and 14:00. Otherwise it adds nothing, and
                       // the caller skips the empty list.
                       if (timeStampArray[startIndex] <= localStart && startIndex < openRangeEndIndex && openRangeEndIndex < endIndex)
                        {
                            // The order of these values sets the CSV columns after the date: three
                            // prices at the boundaries with each range's high and low between
                            // them, then the three cumulative volumes.
                            dataReturn.Add(tempLast[startIndex]);
                            dataReturn.Add(openHighVal);
                            dataReturn.Add(openLowVal);
                            dataReturn.Add(tempLast[openRangeEndIndex]);
                            dataReturn.Add(timeHighVal);
                            dataReturn.Add(timeLowVal);
                            dataReturn.Add(tempLast[endIndex]);
                            dataReturn.Add(tempVol[startIndex]);
                            dataReturn.Add(tempVol[openRangeEndIndex]);
                            dataReturn.Add(tempVol[endIndex]);
                            
                        }
                    }
                }
            }

            return dataReturn;

            
            #endregion

        }

        /// <summary>
        /// Runs the opening-range analysis one weekday at a time and writes the rows to the same
        /// CSV path the other wrapper uses. Each row holds the date followed by ten values.
        /// </summary>
        public void OpenRangeStatistics()
        {
            DateTime startDate = DateTime.Parse("1/1/2004");
            DateTime endDate = DateTime.Parse("12/31/2009", System.Globalization.CultureInfo.InvariantCulture);
            List<List<double>> dailyRows = new List<List<double>>();
            while (startDate.Date < endDate.Date)
            {
                // The date is advanced before the call, so the start date itself is only queried
                // if NextWeekDay returns it.
                startDate = csUtilities.NextWeekDay(startDate);
                List<double> tempList = OpenRangeStatistics(startDate, startDate, "lastYield");
                if (tempList.Count > 0)
                {
                    tempList.Insert(0, startDate.ToOADate());
                    dailyRows.Add(tempList);
                }
            }
            string excelOutput = @"C:\Documents and Settings\analyst\Desktop\TempData.csv";
            // Every non-empty result holds exactly ten values for the single code, so the first
            // row's length is valid for all rows.
            double[,] temp = new double[dailyRows.Count, dailyRows.Count > 0 ? dailyRows[0].Count : 0];
            int i = 0;
            foreach (List<double> row in dailyRows)
            {
                int j = 0;
                foreach (double value in row)
                {
                    temp[i, j] = row[j];
                    j += 1;
                }
                i += 1;
            }
            // The matrix is written in dailyRows order, one row per qualifying day.
            csIO.WriteToExcelCSVFile(excelOutput, temp, true);
        }

        /// <summary>
        /// Returns, for each day with ticks, seven values: total volume, then volume summed into
        /// six trade-size buckets. Per-tick VOLUME is taken as the size of each trade.
        /// </summary>
        public List<double> TickDataVolumeByTradeSizeStatistics(DateTime startDate, DateTime endDate)
        {

            csDatabaseRelated tempDatabaseTools = new csDatabaseRelated();
            // With one code and several days, the seven-value groups are concatenated per day with
            // no date marker. The caller has to track which group belongs to which day.
            List<string> shortSecurityCodes = new List<string>() { "6E" };
            Dictionary<string, string> runCodes = new Dictionary<string, string>();
            foreach (string tempCode in shortSecurityCodes)
                runCodes.Add(tempCode, csExchangeRules.TickFilesRunCodesToWELVALIXRunCodeInitials(tempCode));
            List<DateTime> dateList = new List<DateTime>();
            for (DateTime dateCounter = startDate; dateCounter.Date <= endDate.Date; dateCounter = csUtilities.NextWeekDay(dateCounter))
                if (csUtilities.IsWeekDay(dateCounter))
                    dateList.Add(dateCounter);

            Dictionary<DateTime, Dictionary<string, string>> shortDateSecurityTickerList = new Dictionary<DateTime, Dictionary<string, string>>();

            foreach (DateTime tempDate in dateList)
            {
                Dictionary<string, string> tempSecTickerList = new Dictionary<string, string>();

                foreach (string tempCode in shortSecurityCodes)
                {
                    string tickerExtension = "";
                    if (!tempCode.StartsWith("CT"))
                    {
                        DateTime expiryDate = csExchangeRules.MostLiquidExpiryMonth(tempCode, tempDate);
                        tickerExtension = csExchangeRules.DateToTickerExtension(expiryDate);
                    }

                    string completeTicker = tempCode + tickerExtension;
                    if (!tempSecTickerList.ContainsKey(tempCode))
                        tempSecTickerList.Add(tempCode, completeTicker);

                }
                shortDateSecurityTickerList.Add(tempDate, tempSecTickerList);
            }

            string iniFilePath = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";
            string iniFileString = @"\\tickstore.example\DataArchive\Tick Data Storage\RawTickData\";
            List<string> iniFileContents = csIO.ReadFile(iniFilePath);
            if (iniFileContents.Count > 0)
                iniFileString = iniFileContents[0].Trim();

            // Tick file paths are built from this fixed base directory, which is assigned after
            // the settings file is read.
            iniFileString = @"\\tickstore.example\DataArchive\Tick Data Storage\RawTickData\";
            Dictionary<string, Dictionary<DateTime, csTimeSeries>> shortDateSecurityTimeSeries = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            foreach (string shortSecurityCode in shortSecurityCodes)
            {
                Dictionary<DateTime, csTimeSeries> tempDateTickerTimeSeriesDict = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime tempDate in dateList)
                {

                    string ticker = shortDateSecurityTickerList[tempDate][shortSecurityCode];
                    string arbitraryDir = tempDate.Year.ToString() + "\\" + tempDate.Month.ToString() + "\\" + tempDate.Day.ToString();
                    string fileString = iniFileString + arbitraryDir + "\\" + ticker + ".txt";
                    // A missing file drops the day entirely, so it adds no group of seven to the
                    // output.
                    if (File.Exists(fileString))
                    {
                        csTimeSeries tempY = new csTimeSeries();
                        // No switch to cumulative volume is made here, so VOLUME keeps its
                        // per-tick values, which the buckets below depend on.
                        tempY.LoadUsingSuppliedData(GetDataFromTickFiles(fileString, tempDate));
                        tempY.LoadedUsingTickFiles = true;

                        tempDateTickerTimeSeriesDict.Add(tempDate, tempY);
                    }

                }
                shortDateSecurityTimeSeries.Add(shortSecurityCode, tempDateTickerTimeSeriesDict);
            }

            #region JUNK
            Dictionary<string, Dictionary<DateTime, List<double[]>>> dateSecurityOHLCTime = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> dateSecTickSizes = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> dateSecingratedTradesDict = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();
            foreach (string tempSec in shortDateSecurityTimeSeries.Keys)
            {
                Dictionary<DateTime, List<double[]>> tempDictList = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> tickSize = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> integratedTrades = new Dictionary<DateTime, List<csDummyTrade>>();
                Dictionary<DateTime, csTimeSeries> dateTsDict = shortDateSecurityTimeSeries[tempSec];
                foreach (DateTime tempDate in dateTsDict.Keys)
                {
                    csTimeSeries tempTs = dateTsDict[tempDate];
                    List<double[]> tempList = new List<double[]>();
                    // Only timestamps, last price and volume are copied; the bucket analysis reads
                    // volume at index 2.
                    double[] tempOADate = tempTs.GetDateColumnAsDoubles(false);
                    double[] tempLast = tempTs.GetYieldDataColumn("LASTYIELD", false);
                    double[] tempVolume = tempTs.GetYieldDataColumn("VOLUME", false);

                    tempList.Add(tempOADate);
                    tempList.Add(tempLast);
                    tempList.Add(tempVolume);

                    tempDictList.Add(tempDate, tempList);
                    tickSize.Add(tempDate, GetTickSize(tempLast));
                    integratedTrades.Add(tempDate, new List<csDummyTrade>());
                }
                dateSecurityOHLCTime.Add(tempSec, tempDictList);
                dateSecTickSizes.Add(tempSec, tickSize);
                dateSecingratedTradesDict.Add(tempSec, integratedTrades);
            }
            #endregion

            #region INPUT ANALYSIS QUESTION HERE
            List<double> dataReturn = new List<double>();
            
            foreach (string tempSec in dateSecurityOHLCTime.Keys)
            {
                Dictionary<DateTime, List<double[]>> tempDictList = dateSecurityOHLCTime[tempSec];
                Dictionary<DateTime, double> tickSize = dateSecTickSizes[tempSec];
                Dictionary<DateTime, List<csDummyTrade>> integratedTrades = dateSecingratedTradesDict[tempSec];

                foreach (DateTime tempDate in tempDictList.Keys)
                {
                    List<double[]> tempList = tempDictList[tempDate];

                    // structRes stays empty for a day with no ticks, so such a day adds nothing to
                    // dataReturn.
                    double[] tempVol = tempList[2];
                    List<double> structRes = new List<double>();
                    
                    if (tempVol.Length > 0)
                    {
                        double totalTradeSize =0;
                        List<double> tradeSizeBucket = new List<double>();
                        List<double> volByTradeSizeBucket = new List<double>();
                        // Bucket edges: index k collects volumes above edge k and at most edge
                        // k+1. That gives (0,2], (2,5], (5,10], (10,20] and (20,30], with index 5
                        // as the catch-all.
                        tradeSizeBucket.Add(0);
                        tradeSizeBucket.Add(2);
                        tradeSizeBucket.Add(5);
                        tradeSizeBucket.Add(10);
                        tradeSizeBucket.Add(20);
                        tradeSizeBucket.Add(30);
                        // One running total per edge, in the same order, all starting at zero.
                        volByTradeSizeBucket.Add(0);
                        volByTradeSizeBucket.Add(0);
                        volByTradeSizeBucket.Add(0);
                        volByTradeSizeBucket.Add(0);
                        volByTradeSizeBucket.Add(0);
                        volByTradeSizeBucket.Add(0);
                        for (int i = 0; i < tempVol.Length; ++i)
                        {
                            // Every tick adds to the total, including ones that land only in the
                            // catch-all bucket.
                            totalTradeSize += tempVol[i];
                            
                            // The break stops at the first matching interval. The last index is
                            // reached only when no interval matched, so it collects volumes above
                            // 30, and also zero or negative ones. Example: volumes 1, 3 and 40
                            // give a total of 44, 1 in bucket 0, 3 in bucket 1 and 40 in bucket 5.
                            for (int counter = 0; counter < tradeSizeBucket.Count; ++counter)
                            {
                                if (counter < tradeSizeBucket.Count - 1)
                                {
                                    if (tempVol[i] > tradeSizeBucket[counter] && tempVol[i] <= tradeSizeBucket[counter + 1])
                                    {
                                        volByTradeSizeBucket[counter] = volByTradeSizeBucket[counter] + tempVol[i];
                                        break;
                                    }
                                }
                                else
                                    volByTradeSizeBucket[counter] = volByTradeSizeBucket[counter] + tempVol[i];
                            }
                        }
                        // Each day's group is the total first, then the six bucket sums in edge
                        // order, so bucket sums for ticks with positive volume add up to the
                        // total.
                        structRes.Add(totalTradeSize);
                        for (int counter = 0; counter < volByTradeSizeBucket.Count; ++counter)
                            structRes.Add(volByTradeSizeBucket[counter]);
                    }
                    // Groups are appended in the order the days were loaded.
                    dataReturn.AddRange(structRes);
                }
            }

            return dataReturn;
            #endregion
        }
    }
}
