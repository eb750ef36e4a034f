/*
 * Fills database tables from stored market data: extreme points of spread and single-ticker
 * series, daily open/high/low/close rows, hourly bars, and a daily map from a contract root to its
 * most liquid contract. Each single-day or single-root method builds one SQL text per row by
 * string concatenation and runs it through csQuery.GenericNonQuery_Bool, so there is one round
 * trip per row. The parameterless or threshold-only overloads walk a fixed date range and call the
 * single-day method once per day. The tick-file methods log an exception for a file to a text file
 * and go on with the next file, while the spread methods drop exceptions from their insert phase
 * without a trace.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using DataAccess;

namespace TradingRelated
{
    public partial class csDatabaseRelated : csStatisticsMath
    {

        /// <summary>
        /// For one date, takes 19 fixed ticker pairs. For each pair it fetches the spread series
        /// with its times and scales it by 100. For each threshold it finds the tops and bottoms
        /// and inserts every extreme through the stored procedure InsSpreadExtremeValues, one call
        /// per point.
        /// </summary>
        public void PopulateTblSpreadExtremeValues(DateTime rateDate, double[] thresholds)
        {
            ArrayList indicesToLookAt = new ArrayList();

            // The two arrays are read in parallel, so entry x of each forms one pair; index 0, for
            // example, pairs CT2A with CT3A. They must keep equal lengths, because the loop below
            // indexes tickers2 using tickers1's length.
            string[] tickers1 = new string[] { "CT2A", "CT2A", "CT2A", "CT3A", "CT3A", "CT5A", "CT5A", "CT5A", "CT5A", "CT5A", "TY1", "TY2", "CT10A", "CT10A", "US1", 
                                                "US2", "ED4", "ED6", "ED4" };
            string[] tickers2 = new string[] { "CT3A", "CT5A", "ED4", "CT5A", "ED6", "CT7A", "TY1", "TY2", "CT10A", "ED8", "CT10A", "CT10A", "US1", "US2", "CT30A", 
                                                "CT30A", "ED6", "ED8", "ED8" };

            


            for (int x = 0; x < tickers1.Length; x++)
            {
                string[] temp1 = new string[2] { tickers1[x], tickers2[x] };
                indicesToLookAt.Add(temp1);
            }


            



            foreach (string[] temp1 in indicesToLookAt)
            {


                // This fetch lies outside the try below, so an exception here is not caught by
                // this method and ends the whole day, and with it the calling date loop.
                double[,] valuesAndTimes = GetSpreadSeriesLastWithTimes(rateDate,temp1[0], temp1[1]);




                // Column 0 holds times as OLE Automation date numbers, which are read back with
                // DateTime.FromOADate below, and column 1 holds the spread values.
                Double[] times =  GetColumn(valuesAndTimes, 0);

                // Scaling by 100 turns a spread of 0.1234 into 12.34. The thresholds are applied
                // to, and the values written in, this scaled unit.
                double[] values = MultiplyArray(GetColumn(valuesAndTimes, 1), 100);

              

                try
                {
                    // Length of a two-dimensional array counts every element, rows times columns,
                    // not rows. With two columns the test therefore passes from 101 rows on. The
                    // equal-length check keeps the positional pairing of times and values below
                    // valid.
                    if (valuesAndTimes.Length > 200 && (times.Length == values.Length))
                    {


                       

                        for (int count1 = 0; count1 < thresholds.Length; count1++)
                        {
                            // The returned positions index into values, and GetSubArray picks
                            // times and values at the same positions, so entry k of both
                            // sub-arrays describes the same extreme.
                            int[] indexExtremes = IndicesOfTopsAndBottoms(values, thresholds[count1]);

                            double[] timesToPopulateDatesFrom = csStatisticsMath.GetSubArray(times, indexExtremes);

                            double[] valuesToPopulate = csStatisticsMath.GetSubArray(values, indexExtremes);

                            for (int count2 = 0; count2 < timesToPopulateDatesFrom.Length; count2++)
                            {

                                DateTime rateTime = DateTime.FromOADate(timesToPopulateDatesFrom[count2]);


                                string queryString = "exec InsSpreadExtremeValues ";

                                // The time is written without zero padding, so 09:05:03 becomes
                                // 9:5:3. The date part comes from ToShortDateString, so its format
                                // follows the current culture, and the server must read it the
                                // same way.
                                queryString = queryString + "'" + rateTime.ToShortDateString() + " " + rateTime.Hour.ToString() + ":" + rateTime.Minute.ToString() + ":" + rateTime.Second + "', ";


                                // The threshold and the value use double's default ToString, so
                                // their decimal separator also follows the current culture.
                                queryString = queryString + "'" + temp1[0] + "', '" + temp1[1] + "', " + thresholds[count1].ToString() + ", " + valuesToPopulate[count2].ToString();


                                if (queryString != "")
                                {
                                    csQuery queryObject = new csQuery();

                                    Boolean boolSuccess = queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);

                                    // The insert result is never checked, so failed inserts pass
                                    // silently.
                                }






                            }




                        }



                    }



                }
                catch
                {

                }












            }


        }



        /// <summary>
        /// Runs the single-day version for every business day that GetBusinessDays returns between
        /// the two fixed bounds. The start is parsed with the current culture and the end with the
        /// invariant culture.
        /// </summary>
        public void PopulateTblSpreadExtremeValues(double[] thresholds)
        {


            DateTime[] businessDays = GetBusinessDays(DateTime.Parse("5/5/2008"), DateTime.Parse("3/26/2009", System.Globalization.CultureInfo.InvariantCulture));


            for (int count = 0; count < businessDays.Length; count++)
            {
                PopulateTblSpreadExtremeValues(businessDays[count], thresholds);
            }



        }




        #region validating

        /// <summary>
        /// Does the same as the pair version, but for each of 13 single tickers. It builds that
        /// day's series between 07:20 and 14:00, drops bid/ask outliers, takes the bidYield column,
        /// removes further outlier points, scales by 100, and writes each extreme with an empty
        /// second ticker.
        /// </summary>
        public void PopulateTblSpreadExtremeValuesForRates(DateTime rateDate, double[] thresholds)
        {
            ArrayList indicesToLookAt = new ArrayList();

            string[] tickers1 = new string[] { "CT2A", "CT3A", "CT5A", "CT7A", "TY1", "TY2", "CT10A", "CT30A", "US1", "US2", "ED4", "ED6", "ED8" };
                

           

           





            // The window is fixed on the clock of rateDate, from 07:20 to 14:00, whatever the
            // ticker.
            DateTime startTime = new DateTime(rateDate.Year, rateDate.Month, rateDate.Day, 7, 20, 0);


            DateTime endTime = new DateTime(rateDate.Year, rateDate.Month, rateDate.Day, 14, 0, 0);


            

            string propertyToExtractFrom = "bidYield";
            double valueForTickerToBeIncludedInIndex = 0.01;



            foreach (string tempTicker1 in tickers1)
            {

                // Passing the ticker alone as a one-element array makes column 0 of each extracted
                // matrix that ticker's series, which GetColumn(…, 0) relies on below.
                string[] tempTickers = new string[1] { tempTicker1 };




                ArrayList entireDataSet = GetTimeSeriesListWithoutGapsFilledIn(startTime, endTime, tempTickers);

                entireDataSet = RemoveBidAskOutliersFromSynchronizedTimeSeriesList(entireDataSet);


                double[,] valuesToLookAt = ExtractYieldsFromSynchronizedTimeSeriesList(entireDataSet, propertyToExtractFrom);

                   
                double[,] lastValues = ExtractYieldsFromSynchronizedTimeSeriesList(entireDataSet, "lastYield");

                double[] times = ExtractTimesFromSynchronizedTimeSeriesList(entireDataSet);

                double[] columnOfValuesToLookAt = GetColumn(valuesToLookAt, 0);


                // The same index list is removed from both times and values, so the two arrays
                // stay aligned position by position. Without that, the equal-length test below
                // could pass while pairing times with the wrong values.
                List<int> outliersIndex = OutlierIndices(columnOfValuesToLookAt, valueForTickerToBeIncludedInIndex);

                times = RemoveOutliers(times, outliersIndex);

                columnOfValuesToLookAt = RemoveOutliers(columnOfValuesToLookAt, outliersIndex);

                double[] timesToUse = times;

                double[] valuesToUse = MultiplyArray(columnOfValuesToLookAt, 100);


                

                




                try
                {
                    // Both arrays are one-dimensional here, so the test needs at least 201 points
                    // after outlier removal.
                    if (valuesToUse.Length > 200 && (timesToUse.Length == valuesToUse.Length))
                    {


                        

                        for (int count1 = 0; count1 < thresholds.Length; count1++)
                        {
                            int[] indexExtremes = IndicesOfTopsAndBottoms(valuesToUse, thresholds[count1]);

                            double[] timesToPopulateDatesFrom = csStatisticsMath.GetSubArray(timesToUse, indexExtremes);

                            double[] valuesToPopulate = csStatisticsMath.GetSubArray(valuesToUse, indexExtremes);

                            for (int count2 = 0; count2 < timesToPopulateDatesFrom.Length; count2++)
                            {

                                DateTime rateTime = DateTime.FromOADate(timesToPopulateDatesFrom[count2]);


                                string queryString = "exec InsSpreadExtremeValues ";

                                queryString = queryString + "'" + rateTime.ToShortDateString() + " " + rateTime.Hour.ToString() + ":" + rateTime.Minute.ToString() + ":" + rateTime.Second + "', ";


                                // An empty string stands in for the second ticker, so these
                                // single-ticker rows go through the same procedure as the pair
                                // rows.
                                queryString = queryString + "'" + tempTicker1 + "', '', " + thresholds[count1].ToString() + ", " + valuesToPopulate[count2].ToString();


                                if (queryString != "")
                                {
                                    csQuery queryObject = new csQuery();

                                    Boolean boolSuccess = queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);
                                }






                            }




                        }



                    }



                }
                catch
                {

                }


            }





        }












        
        





        /// <summary>
        /// Runs the single-ticker version for every business day between the two fixed bounds,
        /// parsed the same way as in the pair range method.
        /// </summary>
        public void PopulateTblSpreadExtremeValuesForRates(double[] thresholds)
        {


            DateTime[] businessDays = GetBusinessDays(DateTime.Parse("5/5/2008"), DateTime.Parse("8/3/2009", System.Globalization.CultureInfo.InvariantCulture));


            for (int count = 0; count < businessDays.Length; count++)
            {
                PopulateTblSpreadExtremeValuesForRates(businessDays[count], thresholds);
            }



        }
        #endregion






        



        #region table popoulations    tblOpenHighLowClose, tblInitialToMostLiquidTicker

        /// <summary>
        /// For one date, reads every tick file in that day's folder and writes one row of daily
        /// high, low, open and close per file into tblOpenHighLowClose. It returns quietly when the
        /// folder is missing.
        /// </summary>
        public void PopulateTblOpenHighLowClose(DateTime rateDate)
        {

            string pathForStoringErrorsInProcessing = "\\\\fileserver.example\\DataArchive\\Tick Data Storage\\PopulateTblOpenHighLowClose.txt";
            DateTime dateFromWhichESTradesSplit = DateTime.Parse("10/16/2009", System.Globalization.CultureInfo.InvariantCulture);

            csExchangeRules objtempExchangeRules = new csExchangeRules();
            


            // Parts are not zero padded, so year Y, month 3, day 7 give Y\3\7, and the folder on
            // disk must be named that way.
            string tempYearMonthDayString = rateDate.Year.ToString() + @"\" + rateDate.Month.ToString() + @"\" + rateDate.Day.ToString();


            string pathToFollowList = "C:\\TickDataStorage\\SplicedTickData\\" + tempYearMonthDayString + @"\";

            DirectoryInfo tempDirectoryInfo = new DirectoryInfo(pathToFollowList);

            if (!tempDirectoryInfo.Exists)
            {
                return;
            }

            FileSystemInfo[] tempFileSystemInfos = tempDirectoryInfo.GetFileSystemInfos();


            foreach (FileSystemInfo objFileSystemInfo in tempFileSystemInfos)
            {
                try
                {
                    string tempFullName = objFileSystemInfo.FullName;
                    // Takes the file name after the folder and drops its last four characters, so
                    // a file ABCD.xyz yields run code ABCD. This assumes FullName begins with
                    // exactly the folder string built above.
                    string tempRunCode = tempFullName.Substring(pathToFollowList.Length, tempFullName.Length - pathToFollowList.Length - 4);





                    List<csYieldData> dataSet = GetDataFromTickFiles(tempFullName, rateDate);






                    // Files with no ticks for the day give no row.
                    if (dataSet.Count == 0)
                    {
                        continue;
                    }



                    double multiplicativeFactor = 1;


                    // For run codes starting with ES, every price on or after the split date is
                    // scaled by 0.01 before it is written.
                    if (tempRunCode.StartsWith("ES") && rateDate.Date >= dateFromWhichESTradesSplit.Date)
                    {
                        multiplicativeFactor = 0.01;
                    }


                    // On Sunday no session times are used. The open is the first tick, the close
                    // is the last tick, and high and low cover all ticks of the file.
                    if (rateDate.DayOfWeek == DayOfWeek.Sunday)
                    {




                        double valueOpen = dataSet[0].prop_last_yield;
                        double valueClose = dataSet[dataSet.Count - 1].prop_last_yield;


                        double valueHigh = dataSet[0].prop_last_yield;
                        double valueLow = dataSet[0].prop_last_yield;

                        foreach (csYieldData dataPoint in dataSet)
                        {
                            // The else-if is enough because high starts equal to low and never
                            // falls below it, so no tick can be both a new high and a new low.
                            if (dataPoint.prop_last_yield > valueHigh)
                            {
                                valueHigh = dataPoint.prop_last_yield;
                            }
                            else if (dataPoint.prop_last_yield < valueLow)
                            {
                                valueLow = dataPoint.prop_last_yield;
                            }


                        }

                        if (multiplicativeFactor != 1)
                        {
                            valueOpen = valueOpen * multiplicativeFactor;
                            valueClose = valueClose * multiplicativeFactor;
                            valueLow = valueLow * multiplicativeFactor;
                            valueHigh = valueHigh * multiplicativeFactor;
                        }






                        // The run code has its single quotes doubled so that it fits inside the
                        // SQL literal.
                        string queryString = "Insert into tblOpenHighLowClose ";
                        queryString = queryString + "( RateDate, Run_Code, HighValue, LowValue, OpenValue, CloseValue)";
                        queryString = queryString + " Values (";

                        queryString = queryString + "'" + rateDate.ToShortDateString() + "', ";
                        queryString = queryString + "'" + tempRunCode.Replace("'", "''") + "', ";
                        queryString = queryString + valueHigh.ToString() + ", " + valueLow.ToString() + ", " + valueOpen.ToString() + ", " + valueClose.ToString() + ")";




                        csQuery queryObject = new csQuery();
                        queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);





                    }
                    else
                    {

                        // Item 0 of the returned list is taken as the open time and item 1 as the
                        // close time of the run code's session.
                        List<DateTime> timesToLookAt = objtempExchangeRules.TickerToOpenCloseTimes(tempRunCode);


                        DateTime openTime = timesToLookAt[0];
                        // Only the hour and minute are kept and moved onto rateDate, so the
                        // session is matched against that day's ticks whatever date the exchange
                        // rules returned.
                        openTime = new DateTime(rateDate.Year, rateDate.Month, rateDate.Day, openTime.Hour, openTime.Minute, 0);

                        DateTime closeTime = timesToLookAt[1];
                        closeTime = new DateTime(rateDate.Year, rateDate.Month, rateDate.Day, closeTime.Hour, closeTime.Minute, 0);


                        TimeSpan sessionTimeSpan = closeTime - openTime;
                        double numberMins = sessionTimeSpan.TotalMinutes;



                        double valueOpen = 0;
                        double valueClose = 0;

                        double valueHigh = dataSet[0].prop_last_yield;
                        double valueLow = dataSet[0].prop_last_yield;

                        // The open is the last tick at or before openTime whose successor is after
                        // it. With ticks at 08:29 and 08:31 and openTime 08:30, the open is the
                        // 08:29 price. The close is found the same way at closeTime. If no pair of
                        // ticks brackets openTime, for example when all ticks come after it,
                        // OpenValue stays 0.
                        for (int count = 0; count < dataSet.Count; count++)
                        {
                            if (count < dataSet.Count - 1)
                            {
                                if (dataSet[count].prop_value_time <= openTime && dataSet[count + 1].prop_value_time > openTime)
                                {
                                    valueOpen = dataSet[count].prop_last_yield;
                                }

                                if (dataSet[count].prop_value_time <= closeTime && dataSet[count + 1].prop_value_time > closeTime)
                                {
                                    valueClose = dataSet[count].prop_last_yield;
                                }
                            }

                            else if (valueClose == 0)
                            {
                                // At the last tick, if no bracketing pair set the close, the last
                                // price of the file becomes the close.
                                valueClose = dataSet[count].prop_last_yield;
                            }




                            if (dataSet[count].prop_last_yield > valueHigh)
                            {
                                valueHigh = dataSet[count].prop_last_yield;
                            }
                            else if (dataSet[count].prop_last_yield < valueLow)
                            {
                                valueLow = dataSet[count].prop_last_yield;
                            }


                        }

                        if (multiplicativeFactor != 1)
                        {
                            valueOpen = valueOpen * multiplicativeFactor;
                            valueClose = valueClose * multiplicativeFactor;
                            valueLow = valueLow * multiplicativeFactor;
                            valueHigh = valueHigh * multiplicativeFactor;
                        }





                        string queryString = "Insert into tblOpenHighLowClose ";
                        queryString = queryString + "( RateDate, Run_Code, HighValue, LowValue, OpenValue, CloseValue)";
                        queryString = queryString + " Values (";

                        queryString = queryString + "'" + rateDate.ToShortDateString() + "', ";
                        queryString = queryString + "'" + tempRunCode.Replace("'", "''") + "', ";
                        queryString = queryString + valueHigh.ToString() + ", " + valueLow.ToString() + ", " + valueOpen.ToString() + ", " + valueClose.ToString() + ")";




                        csQuery queryObject = new csQuery();
                        queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);
                    }
                }
                catch (Exception e)
                {
                    // Writes the message, the file name and the full path. A failing file is
                    // skipped, and the loop goes on with the next one.
                    List<string> stringsToAdd = new List<string>();
                    stringsToAdd.Add(e.Message);
                    stringsToAdd.Add(" file " + objFileSystemInfo.Name);
                    stringsToAdd.Add(objFileSystemInfo.FullName);
                    csIO.WriteToFile(pathForStoringErrorsInProcessing, stringsToAdd, false);

                }
            }






        }






        /// <summary>
        /// Visits days strictly after dateFrom and strictly before dateTo, because the increment
        /// runs before each test. Saturdays are skipped and Sundays are processed, which is why the
        /// single-day method has a Sunday branch.
        /// </summary>
        public void PopulateTblOpenHighLowClose()
        {





            DateTime dateFrom = new DateTime(2010, 2, 3);
            DateTime dateTo = new DateTime(2010, 2, 4);

            DateTime dateToLookAt = dateFrom;

            while ((dateToLookAt = dateToLookAt.AddDays(1)) < dateTo)
            {
                if (dateToLookAt.DayOfWeek != DayOfWeek.Saturday)
                {
                    PopulateTblOpenHighLowClose(dateToLookAt);
                }
            }



        }


        /// <summary>
        /// Reads a mapping from file name to run code root, then loads daily rows from every mapped
        /// file whose root is an FX future. Each row goes into tblOpenHighLowClose with the root
        /// plus the contract's expiry suffix, with prices scaled and rounded to integers.
        /// </summary>
        public void PopulateTblOpenHighLowCloseUsingDownloadedOHLCData()
        {

            string pathForStoringErrorsInProcessing = "\\\\fileserver.example\\DataArchive\\Tick Data Storage\\PopulateTblOpenHighLowClose.txt";
            DateTime dateFromWhichESTradesSplit = DateTime.Parse("10/16/2009", System.Globalization.CultureInfo.InvariantCulture);

            csExchangeRules objtempExchangeRules = new csExchangeRules();

            char[] charToSplitOn = new char[] { ',' };

            

            double multiplyNumberBy = 10000;

            string pathToFollowList = "F:\\TickDataStorage\\DailyOHLCDataOnSomeInstruments\\Futures\\";

            DirectoryInfo tempDirectoryInfo = new DirectoryInfo(pathToFollowList);

            if (!tempDirectoryInfo.Exists)
            {
                return;
            }

            FileSystemInfo[] tempFileSystemInfos = tempDirectoryInfo.GetFileSystemInfos();



            Dictionary<string, string> filenameToStandardTicker = new Dictionary<string, string>();

            // Each line of the mapping file reads as file name, comma, run code. The split keeps
            // anything after the first comma in the run code.
            List<string> lstFilenameToRunCodeData =
                csIO.ReadFile("F:\\TickDataStorage\\DailyOHLCDataOnSomeInstruments\\FileNameToRunCodeInitial.txt");

            for (int count = 0; count < lstFilenameToRunCodeData.Count; count++)
            {
                try
                {
                    string[] tempFilenameToRunCodeList = lstFilenameToRunCodeData[count].Split(charToSplitOn, 2);

                    if (tempFilenameToRunCodeList.Length == 2 && tempFilenameToRunCodeList[0] != Convert.ToString(null) && tempFilenameToRunCodeList[1] != Convert.ToString(null) &&
                        tempFilenameToRunCodeList[1].Trim().Length > 0)
                    {
                        // Dictionary.Add throws on a repeated file name, and the empty catch
                        // swallows it, so the first mapping for a name wins.
                        filenameToStandardTicker.Add(tempFilenameToRunCodeList[0].Trim(), tempFilenameToRunCodeList[1].Trim());
                    }

                }
                catch
                {
                }
            }








            foreach (FileSystemInfo objFileSystemInfo in tempFileSystemInfos)
            {
                try
                {
                    string tempName = objFileSystemInfo.Name;


                    // Files not named in the mapping are ignored. This includes the mapping file
                    // itself, unless it is listed.
                    if (!filenameToStandardTicker.ContainsKey(tempName))
                    {
                        continue;
                    }

                    string runCode = filenameToStandardTicker[tempName];

                    if (objtempExchangeRules.IsFXFuture(runCode))
                    {
                        string tempFullName = objFileSystemInfo.FullName;

                        List<string> tempdataSet = csIO.ReadFile(tempFullName);

                        for (int count = 0; count < tempdataSet.Count; count++)
                        {
                            try
                            {
                                // Splits into at most nine fields. Field 0 is the trade date as
                                // yyyyMMdd, fields 1 to 4 are open, high, low and close, and field
                                // 7 is the expiry, whose first six characters give year and month.
                                // Lines with fewer fields are skipped.
                                string[] stn = tempdataSet[count].Split(charToSplitOn, 9);


                                if (stn.Length == 9)
                                {

                                    string yearMonthDayOpen = stn[0].Trim();
                                    string open = stn[1].Trim();
                                    string high = stn[2].Trim();
                                    string low = stn[3].Trim();
                                    string close = stn[4].Trim();
                                    string yearMonthDayExpiry = stn[7].Trim();



                                    string year1 = yearMonthDayOpen.Substring(0, 4);
                                    string month1 = yearMonthDayOpen.Substring(4, 2);
                                    string day1 = yearMonthDayOpen.Substring(6, 2);

                                    // The rebuilt month/day/year text is parsed with the current
                                    // culture, so the result relies on a culture that reads month
                                    // first.
                                    DateTime tempDate1 = DateTime.Parse(month1 + "/" + day1 + "/" + year1);

                                    if (tempDate1.Date >= dateFromWhichESTradesSplit)
                                    {
                                        // The first row dated on or after the split date ends the
                                        // whole file, not just that row. Rows after it are never
                                        // read, so this assumes rows in rising date order.
                                        break;
                                    }



                                    string year2 = yearMonthDayExpiry.Substring(0, 4);
                                    string month2 = yearMonthDayExpiry.Substring(4, 2);


                                    // The expiry is reduced to the first day of its month, and
                                    // that date picks the ticker suffix appended to the root.
                                    DateTime tempDate2 = DateTime.Parse(month2 + "/1/" + year2);

                                    string tickerExtension = csExchangeRules.DateToTickerExtension(tempDate2);



                                    string runCodeToUse = runCode + tickerExtension;




                                    double valueOpen = Convert.ToDouble(open);
                                    double valueClose = Convert.ToDouble(close);
                                    double valueLow = Convert.ToDouble(low);
                                    double valueHigh = Convert.ToDouble(high);



                                    // Scales by 10000 and rounds to a whole number, so 1.23456
                                    // becomes 12345.6 and then 12346. Math.Round's default rounds
                                    // exact halves to the even neighbour.
                                    if (multiplyNumberBy != 1)
                                    {
                                        valueOpen = valueOpen * multiplyNumberBy;
                                        valueClose = valueClose * multiplyNumberBy;
                                        valueLow = valueLow * multiplyNumberBy;
                                        valueHigh = valueHigh * multiplyNumberBy;

                                        valueOpen = Math.Round(valueOpen, 0);
                                        valueClose = Math.Round(valueClose, 0);
                                        valueLow = Math.Round(valueLow, 0);
                                        valueHigh = Math.Round(valueHigh, 0);


                                    }



                                    string queryString = "Insert into tblOpenHighLowClose ";
                                    queryString = queryString + "( RateDate, Run_Code, HighValue, LowValue, OpenValue, CloseValue)";
                                    queryString = queryString + " Values (";

                                    queryString = queryString + "'" + tempDate1.ToShortDateString() + "', ";
                                    queryString = queryString + "'" + runCodeToUse.Replace("'", "''") + "', ";
                                    queryString = queryString + valueHigh.ToString() + ", " + valueLow.ToString() + ", " + valueOpen.ToString() + ", " + valueClose.ToString() + ")";




                                    csQuery queryObject = new csQuery();
                                    queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);

                                }

                            }
                            catch
                            {
                            }

                        }

                    }
                }
                catch (Exception e)
                {
                    List<string> stringsToAdd = new List<string>();
                    stringsToAdd.Add(e.Message);
                    stringsToAdd.Add(" file " + objFileSystemInfo.Name);
                    stringsToAdd.Add(objFileSystemInfo.FullName);
                    csIO.WriteToFile(pathForStoringErrorsInProcessing, stringsToAdd, false);

                }
            }






        }




        /// <summary>
        /// For each day in the range and each forex pair of interest, reads the one-minute OHLC
        /// bars and stores the day's highest High and lowest Low in tblOpenHighLowClose. It stores
        /// no open or close.
        /// </summary>
        public void PopulateTblOpenHighLowCloseUsingDownloadedOHLCDataFX(DateTime startDate, DateTime endDate)
        {
            string pathForStoringErrorsInProcessing = csUtilities.oneMinuteOHLCHistoryFolderPath + "PopulateTblOpenHighLowClose.txt";
            string pathToFollowList = csUtilities.oneMinuteOHLCHistoryFolderPath;

            try
            {
                List<string> currenciesToLookAt = GetListOfForexPairsInterestedIn();
                // The two flags passed to GetDaysList decide which days appear. The loop relies
                // only on getting one entry per day to process.
                List<DateTime> daysList = GetDaysList(startDate, endDate, false, true);





                foreach (DateTime day in daysList)
                {
                    foreach (string currencyPair in currenciesToLookAt)
                    {

                        List<csOHLCData> dataSet = GetOHLCData(day, currencyPair, pathToFollowList);

                        if (dataSet.Count > 0)
                        {

                            // Seeding both extremes from the first bar and then scanning all bars
                            // gives the day's maximum High and minimum Low.
                            double highDay = dataSet[0].High;
                            double lowDay = dataSet[0].Low;

                            for (int count = 0; count < dataSet.Count; count++)
                            {
                                if (dataSet[count].High > highDay)
                                {
                                    highDay = dataSet[count].High;
                                }

                                if (dataSet[count].Low < lowDay)
                                {
                                    lowDay = dataSet[count].Low;
                                }
                            }


                            // A non-positive extreme marks a day with bad data, and no row is
                            // written for it.
                            if (highDay > 0 && lowDay > 0)
                            {
                                //only working with days with good data set



                                string queryString = "Insert into tblOpenHighLowClose ";
                                // Only the high and low columns are supplied, so the open and
                                // close columns get whatever the table gives omitted columns.
                                queryString = queryString + "( RateDate, Run_Code, HighValue, LowValue)";
                                queryString = queryString + " Values (";

                                queryString = queryString + "'" + day.ToShortDateString() + "', ";
                                queryString = queryString + "'" + currencyPair.Replace("'", "''") + "', ";
                                queryString = queryString + highDay.ToString() + ", " + lowDay.ToString() + ")";


                                csQuery queryObject = new csQuery();
                                queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);
                            }
                          
                        }




                    }




                }

            }
            catch (Exception e)
            {
                // One try encloses all days and pairs, so the first exception stops the remaining
                // work. Only its message is logged.
                List<string> stringsToAdd = new List<string>();
                stringsToAdd.Add(e.Message);
                csIO.WriteToFile(pathForStoringErrorsInProcessing, stringsToAdd, false);

            }










        }





        /// <summary>
        /// Derives the contract most liquid for one root on one date from the exchange rules, turns
        /// its expiry month into a ticker suffix appended to the root, and inserts the pair for
        /// that date.
        /// </summary>
        public void PopulateTblInitialToMostLiquidTicker(DateTime rateDate, string runCodeInitial)
        {

            string dateExtensionForMostLiquidInstrument = csExchangeRules.DateToTickerExtension(csExchangeRules.MostLiquidExpiryMonth(runCodeInitial, rateDate));

            string mostLiquidInstrumentRunCode = runCodeInitial + dateExtensionForMostLiquidInstrument;


            string queryString = "Insert into tblInitialToMostLiquidTicker ";
            queryString = queryString + "( RateDate, Run_Code_Initial, Run_Code_MostLiquid)";
            queryString = queryString + " Values (";

            queryString = queryString + "'" + rateDate.ToShortDateString() + "', ";
            // A null root is written as an empty string. Its single quotes are doubled, as are
            // those of the derived run code below.
            queryString = queryString + "'" + (runCodeInitial ?? "").Replace("'", "''") + "', ";
            queryString = queryString + "'" + mostLiquidInstrumentRunCode.Replace("'", "''") + "')";



            csQuery queryObject = new csQuery();
            queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);




        }


        /// <summary>
        /// Inserts one row per day strictly between the two fixed bounds, skipping Saturdays. A
        /// root therefore gets several thousand inserts in one call.
        /// </summary>
        public void PopulateTblInitialToMostLiquidTicker(string runCodeInitial)
        {





            DateTime dateFrom = new DateTime(2000, 1, 1);
            DateTime dateTo = new DateTime(2015, 1, 1);

            DateTime dateToLookAt = dateFrom;

            while ((dateToLookAt = dateToLookAt.AddDays(1)) < dateTo)
            {
                if (dateToLookAt.DayOfWeek != DayOfWeek.Saturday)
                {
                    PopulateTblInitialToMostLiquidTicker(dateToLookAt, runCodeInitial);
                }
            }



        }




        /// <summary>
        /// Runs the full date range of the overload above for each root in this fixed list, in list
        /// order. Adding a root means adding it here.
        /// </summary>
        public void PopulateTblInitialToMostLiquidTicker()
        {

            List<string> runCodeInitials = new List<string>();
            runCodeInitials.Add("ES");
            runCodeInitials.Add("YM");


            runCodeInitials.Add("NQ");
            runCodeInitials.Add("NKD");
            runCodeInitials.Add("NIY");



            runCodeInitials.Add("6A");
            runCodeInitials.Add("6B");
            runCodeInitials.Add("6C");
            runCodeInitials.Add("6E");
            runCodeInitials.Add("6J");
            runCodeInitials.Add("6M");
            runCodeInitials.Add("6N");
            runCodeInitials.Add("6S");



            runCodeInitials.Add("ZT");
            runCodeInitials.Add("Z3N");
            runCodeInitials.Add("ZF");
            runCodeInitials.Add("ZN");
            runCodeInitials.Add("ZB");
            runCodeInitials.Add("UB");
            runCodeInitials.Add("GE");



            runCodeInitials.Add("ZC");
            runCodeInitials.Add("ZW");
            runCodeInitials.Add("ZS");
            runCodeInitials.Add("ZM");
            runCodeInitials.Add("ZL");




            runCodeInitials.Add("LE");
            runCodeInitials.Add("HE");


            runCodeInitials.Add("NG");
            runCodeInitials.Add("CL");
            runCodeInitials.Add("HO");
            runCodeInitials.Add("RB");


            runCodeInitials.Add("PA");
            runCodeInitials.Add("PL");

            runCodeInitials.Add("HG");
            runCodeInitials.Add("GC");
            runCodeInitials.Add("SI");

           
            foreach (string runCodeInitial in runCodeInitials)
            {
                PopulateTblInitialToMostLiquidTicker(runCodeInitial);
            }


        }



        /// <summary>
        /// For one date, turns each binary tick file in that day's folder into hourly bars, with
        /// open, high, low, close and summed quantity. It writes one tblHourlyData row per hour
        /// that has ticks.
        /// </summary>
        public void PopulateTblHourlyData(DateTime rateDate)
        {

            string pathForStoringErrorsInProcessing = csUtilities.splicedBinaryTickDataFolderPath + "errorsfile.txt";
            DateTime dateFromWhichESTradesSplit = DateTime.Parse("10/16/2009", System.Globalization.CultureInfo.InvariantCulture);
            DateTime dateToWhichESTradesSplit = DateTime.Parse("8/10/2010", System.Globalization.CultureInfo.InvariantCulture);
            csExchangeRules objtempExchangeRules = new csExchangeRules();



            string tempYearMonthDayString = rateDate.Year.ToString() + @"\" + rateDate.Month.ToString() + @"\" + rateDate.Day.ToString();


            string pathToFollowList = csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath + tempYearMonthDayString + @"\";

            DirectoryInfo tempDirectoryInfo = new DirectoryInfo(pathToFollowList);

            if (!tempDirectoryInfo.Exists)
            {
                return;
            }

            FileSystemInfo[] tempFileSystemInfos = tempDirectoryInfo.GetFileSystemInfos();


            foreach (FileSystemInfo objFileSystemInfo in tempFileSystemInfos)
            {
                try
                {
                    // The folder as csUtilities writes it, not FullName: under Mono FullName
                    // turns the backslashes into '/', and the folder tests of
                    // GetDataFromTickFilesBinaryData then find no layout and return no ticks.
                    string tempFullName = pathToFollowList + objFileSystemInfo.Name;
                    // pathToFollowList is a prefix of tempFullName by construction, so this is the
                    // file name without its last four characters.
                    string tempRunCode = tempFullName.Substring(pathToFollowList.Length, tempFullName.Length - pathToFollowList.Length - 4);





                    List<csYieldData> dataSet = GetDataFromTickFilesBinaryData(tempFullName, rateDate);






                    // Empty files and run codes longer than six characters give no rows.
                    if (dataSet.Count == 0 || tempRunCode.Length > 6)
                    {
                        continue;
                    }



                    double multiplicativeFactor = 1;
                    // multiplicativeFactor stays at 1 as the reference. Prices are scaled only
                    // when multiplicativeFactor2 differs from it, which happens only for ES run
                    // codes with rateDate in the half-open window from the first split date up to,
                    // but not including, the second.
                    double multiplicativeFactor2 = multiplicativeFactor;

                    if (tempRunCode.StartsWith("ES") && rateDate.Date >= dateFromWhichESTradesSplit.Date && rateDate.Date < dateToWhichESTradesSplit.Date)
                    {
                        multiplicativeFactor2 = 0.01;
                    }

                    string queryString = "";





                    double valueOpen = dataSet[0].prop_last_yield;
                    double valueClose = dataSet[0].prop_last_yield;


                    double valueHigh = dataSet[0].prop_last_yield;
                    double valueLow = dataSet[0].prop_last_yield;

                    double volume = 0;

                    // The first bucket is the hour of the first tick. Its open, high, low and
                    // close all start at that tick's price.
                    int currentHour = dataSet[0].prop_value_time.Hour;
                    DateTime rateTime;



                    for (int count = 0; count < dataSet.Count; count++)
                    {


                        rateTime = dataSet[count].prop_value_time;

                        // A tick in a later hour closes the current bucket, and hours without
                        // ticks get no row. With ticks at 09:59 and 11:02, rows are written for
                        // hours 9 and 11 only. A tick whose hour is lower than the current one
                        // stays in the current bucket, since only a greater hour starts a new one.
                        if (rateTime.Hour > currentHour)
                        {



                            if (multiplicativeFactor2 != multiplicativeFactor)
                            {
                                valueOpen = valueOpen * multiplicativeFactor2;
                                valueClose = valueClose * multiplicativeFactor2;
                                valueLow = valueLow * multiplicativeFactor2;
                                valueHigh = valueHigh * multiplicativeFactor2;
                            }

                            queryString = "Insert into tblHourlyData ";
                            queryString = queryString + "( RateDate, Run_Code, Hour, HighValue, LowValue, OpenValue, CloseValue, Volume)";
                            queryString = queryString + " Values (";

                            queryString = queryString + "'" + rateDate.ToShortDateString() + "', ";
                            queryString = queryString + "'" + tempRunCode.Replace("'", "''") + "', ";

                            queryString = queryString + "'" + currentHour.ToString() + "', ";
                            queryString = queryString + valueHigh.ToString() + ", " + valueLow.ToString() + ", " + valueOpen.ToString() + ", " + valueClose.ToString() + ", " +
                                volume.ToString() + ")";




                            csQuery queryObject = new csQuery();
                            queryObject.GenericNonQuery_Bool(queryString, Database.Iqfeed);




                            // The new bucket starts from this tick. Volume is set to 0 because the
                            // lines below add this tick's quantity and compare its price again, so
                            // the tick counts once.
                            currentHour = dataSet[count].prop_value_time.Hour;
                            volume = 0;

                            valueClose = dataSet[count].prop_last_yield;
                            valueLow = dataSet[count].prop_last_yield;
                            valueHigh = dataSet[count].prop_last_yield;
                            valueOpen = dataSet[count].prop_last_yield;


                        }

                        // Each tick's quantity goes into the running bucket volume, and the close
                        // always follows the latest tick.
                        volume = volume + dataSet[count].prop_last_quantity;

                        if (dataSet[count].prop_last_yield > valueHigh)
                        {
                            valueHigh = dataSet[count].prop_last_yield;
                        }
                        else if (dataSet[count].prop_last_yield < valueLow)
                        {
                            valueLow = dataSet[count].prop_last_yield;
                        }

                        valueClose = dataSet[count].prop_last_yield;


                    }

                    // The last bucket is never closed inside the loop, so it is scaled and written
                    // here. This gives every file with ticks at least one row.
                    if (multiplicativeFactor2 != multiplicativeFactor)
                    {
                        valueOpen = valueOpen * multiplicativeFactor2;
                        valueClose = valueClose * multiplicativeFactor2;
                        valueLow = valueLow * multiplicativeFactor2;
                        valueHigh = valueHigh * multiplicativeFactor2;
                    }





                    // Hour is written as a quoted string, and the run code has its single quotes
                    // doubled.
                    queryString = "Insert into tblHourlyData ";
                    queryString = queryString + "( RateDate, Run_Code, Hour, HighValue, LowValue, OpenValue, CloseValue, Volume)";
                    queryString = queryString + " Values (";

                    queryString = queryString + "'" + rateDate.ToShortDateString() + "', ";
                    queryString = queryString + "'" + tempRunCode.Replace("'", "''") + "', ";

                    queryString = queryString + "'" + currentHour.ToString() + "', ";
                    queryString = queryString + valueHigh.ToString() + ", " + valueLow.ToString() + ", " + valueOpen.ToString() + ", " + valueClose.ToString() + ", " +
                        volume.ToString() + ")";




                    csQuery queryObject2 = new csQuery();
                    queryObject2.GenericNonQuery_Bool(queryString, Database.Iqfeed);



                }
                catch (Exception e)
                {
                    // Records the exception for this file, then moves on to the next file.
                    List<string> stringsToAdd = new List<string>();
                    stringsToAdd.Add(e.Message);
                    stringsToAdd.Add(" file " + objFileSystemInfo.Name);
                    stringsToAdd.Add(objFileSystemInfo.FullName);
                    csIO.WriteToFile(pathForStoringErrorsInProcessing, stringsToAdd, false);

                }
            }






        }




        /// <summary>
        /// Processes every day strictly between the two fixed bounds except Saturdays, one call per
        /// day.
        /// </summary>
        public void PopulateTblHourlyData()
        {




            DateTime dateFrom = new DateTime(2011, 6, 28);
            DateTime dateTo = new DateTime(2012, 10, 28);

            DateTime dateToLookAt = dateFrom;

            while ((dateToLookAt = dateToLookAt.AddDays(1)) < dateTo)
            {
                if (dateToLookAt.DayOfWeek != DayOfWeek.Saturday)
                {
                    PopulateTblHourlyData(dateToLookAt);
                }
            }



        }
        #endregion

    }
}
