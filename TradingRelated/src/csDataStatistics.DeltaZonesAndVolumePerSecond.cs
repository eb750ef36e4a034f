/*
 * Computes intraday statistics from futures and FX tick data and writes the results to CSV or text
 * files. The ranged DeltaZonesData reads per-day text tick files for each configured contract and
 * builds a cumulative delta from ask and bid volume. It then locates price and delta extremes
 * inside an 8:30 to 15:15 window and returns ten figures per day. The parameterless DeltaZonesData
 * calls it one weekday at a time and writes one dated row per day. OBFXTickDataStatistics turns
 * consecutive FX prices into tick moves, and TickDataVolumePerSecondStatistics totals one-second
 * volumes into rate buckets for each day.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Security.Cryptography;
using QLNet;
using DataAccess;

using System.IO;

namespace TradingRelated
{
    public partial class csDataStatistics : csStatisticsMath
    {
        /// <summary>
        /// Returns a flat list with ten values for each contract and day that has tick rows, so its
        /// length is ten times the number of such days. Days without a file or without rows add
        /// nothing. The work runs in four passes: build the weekday list, map each day to a ticker,
        /// load the text files, then derive the columns and the delta-zone figures.
        /// </summary>
        public List<double> DeltaZonesData(DateTime startDate, DateTime endDate, string yieldType)
        {
            // Prices on ES days from this date onward are multiplied by 0.01 before output; it is
            // parsed with the invariant culture, so it reads as October 16.
            DateTime dateOfSwitch = DateTime.Parse("10/16/2009", System.Globalization.CultureInfo.InvariantCulture);
            csDatabaseRelated dbObj = new csDatabaseRelated();
            csExchangeRules exchRulesObj = new csExchangeRules();
            DateTime currTime;
            // Only the hour and minute are used, setting 8:30 as the time at which each day's
            // opening price is sampled.
            currTime = new DateTime(2007, 6, 7, 8, 30, 0);
            double likelyToHavePriceMovements, deltaDiffToQualifyAsSignificant;
            Dictionary<string, string> lookupTable;
            string appendStr;
            DateTime mostLiquidDate;
            string tickDataObj;
            // Number of ticks by which each strike sits inside the day's price extreme; e.g. 12
            // ticks of 0.25 move a high of 1100.00 down to a strike of 1097.00.
            likelyToHavePriceMovements = 12;
            // Minimum swing in cumulative delta that IndexOfMostRecentExtreme is given as its
            // threshold for an earlier extreme.
            deltaDiffToQualifyAsSignificant = 2000;


            //change here to affect indices to get data about in these regards
            List<string> globalIndexToUse = new List<string>();
            Dictionary<string, string> runCodeInitials = new Dictionary<string, string>();

            // ES is the only code processed; any code added here gets its own ticker lookup, file
            // loads and ten output values per day.
            globalIndexToUse.Add("ES");
            foreach (string runCode in globalIndexToUse)
            {
                runCodeInitials.Add(runCode, csExchangeRules.TickFilesRunCodesToASARunCodeInitials(runCode));
            }


            List<DateTime> listOfDays = new List<DateTime>();
            DateTime currDay;
            // The loop steps with NextWeekDay but still checks IsWeekDay, so a weekend startDate
            // is not added; the date-only comparison includes endDate whatever its time of day.
            for (currDay = startDate; currDay.Date <= endDate.Date; currDay = csUtilities.NextWeekDay(currDay))
            {
                if (csUtilities.IsWeekDay(currDay))
                {
                    listOfDays.Add(currDay);
                }
            }


            //Dictionary of lookup tables. indices are dates. values are dictionaries of contract _codes mapped to those indices
            Dictionary<DateTime, Dictionary<string, string>> dictionaryOfLookupTables = new Dictionary<DateTime, Dictionary<string, string>>();

            foreach (DateTime currDateOb in listOfDays)
            {

                lookupTable = new Dictionary<string, string>();//each lookup table corresponds to one date

                foreach (string globalIndexObj in globalIndexToUse)
                {
                    //name of the contract at this particular time.
                    appendStr = "";

                    // Codes beginning with CT keep the bare code as their file name; every other
                    // code gets the suffix of the expiry month MostLiquidExpiryMonth picks for
                    // that day, so the ticker can roll between days.
                    if (!globalIndexObj.StartsWith("CT"))
                    {
                        mostLiquidDate = csExchangeRules.MostLiquidExpiryMonth(globalIndexObj, currDateOb);
                        appendStr = csExchangeRules.DateToTickerExtension(mostLiquidDate);
                    }


                    tickDataObj = globalIndexObj + appendStr;
                    // The check keeps a repeated code in globalIndexToUse from throwing on a
                    // duplicate key; the first ticker found for that code is kept.
                    if (!lookupTable.ContainsKey(globalIndexObj))
                    {
                        lookupTable.Add(globalIndexObj, tickDataObj);
                    }
                }
                dictionaryOfLookupTables.Add(currDateOb, lookupTable);
            }

            string filePath = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";



            // Only the first line of this settings file is read, trimmed and used as the root of
            // the tick-file tree; if the file yields no lines the root is empty and paths begin at
            // the year.
            List<string> fileText = csIO.ReadFile(filePath);
            string sourceDataInitialFilePath = "";
            if (fileText.Count > 0)
            {
                sourceDataInitialFilePath = fileText[0].Trim();
            }


            Dictionary<string, Dictionary<DateTime, csTimeSeries>> tickFilesTimeSeriesDataForEachContract = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            Dictionary<string, Dictionary<string, string>> runCodes = new Dictionary<string, Dictionary<string, string>>();
            csTimeSeries timeSeriesObj;
            string rootDir, currStrDir, fileName;

            foreach (string currContract in globalIndexToUse)
            {
                Dictionary<DateTime, csTimeSeries> timeSeriesDict = new Dictionary<DateTime, csTimeSeries>();

                foreach (DateTime currDateOfContractData in listOfDays)
                {
                    tickDataObj = dictionaryOfLookupTables[currDateOfContractData][currContract];
                    //we have one day's contract info loaded

                    rootDir = sourceDataInitialFilePath;
                    // Folder names come from integer concatenation and are not zero-padded: 5
                    // March 2009 gives 2009\3\5. The root must already end with a separator,
                    // because nothing is inserted before this part.
                    currStrDir = currDateOfContractData.Year + "\\" + currDateOfContractData.Month + "\\" + currDateOfContractData.Day;
                    fileName = rootDir + currStrDir + "\\" + tickDataObj + ".txt";


                    // Days without a file are left out of the dictionary, so later passes iterate
                    // only over days that had data.
                    if (File.Exists(fileName) == true)//opening file from .txt source code
                    {
                        timeSeriesObj = new csTimeSeries();
                        timeSeriesObj.LoadUsingSuppliedData(GetDataFromTickFiles(fileName, currDateOfContractData));
                        timeSeriesObj.LoadedUsingTickFiles = true;
                        timeSeriesDict.Add(currDateOfContractData, timeSeriesObj);
                    }


                }
                // Each contract gets a dictionary even when no day had a file; an empty one simply
                // yields no output.
                tickFilesTimeSeriesDataForEachContract.Add(currContract, timeSeriesDict);
            }


            Dictionary<string, Dictionary<DateTime, List<double[]>>> dataListOfFINJudgedByContractAndDate = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> dictionaryOfTickDifferencesOfContracts = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> tradesDictsForEachContract = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();


            foreach (string index in tickFilesTimeSeriesDataForEachContract.Keys)
            {
                Dictionary<DateTime, List<double[]>> dataListsOfContracts = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> byDateIndexTickDifferences = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> tradesForCurrContractByDate = new Dictionary<DateTime, List<csDummyTrade>>();
                Dictionary<DateTime, csTimeSeries> timeSeriesDict = tickFilesTimeSeriesDataForEachContract[index];

                foreach (DateTime tsKey in timeSeriesDict.Keys)
                {
                    csTimeSeries myTsObj = timeSeriesDict[tsKey];
                    List<double[]> dataList = new List<double[]>();


                    double[] dateColCsTimeSeriesDoubles = myTsObj.GetDateColumnAsDoubles(false);
                    double[] lastYields = myTsObj.GetYieldDataColumn("LASTYIELD", false);
                    double[] bidVolumes = myTsObj.GetYieldDataColumn("BIDVOLUME", false);
                    double[] askVolumes = myTsObj.GetYieldDataColumn("ASKVOLUME", false);
                    // Partial sums of ask volume minus partial sums of bid volume, one value per
                    // row. For example, if the sums are running totals, asks of 10 and 5 with bids
                    // of 4 and 8 give 6 and then 3.
                    double[] cumulativeDelta = this.AddArrays(this.PartialSumArray(askVolumes), this.MultiplyArray(this.PartialSumArray(bidVolumes), -1));


                    // The next pass reads these five arrays back by position 0 to 4, so their
                    // order must not change.
                    dataList.Add(dateColCsTimeSeriesDoubles);
                    dataList.Add(lastYields);
                    dataList.Add(bidVolumes);
                    dataList.Add(askVolumes);
                    dataList.Add(cumulativeDelta);
                    dataListsOfContracts.Add(tsKey, dataList);
                    // The tick size is measured from the day's own prices and scales the strike
                    // distance (firstStrikeUp/firstStrikeDown).
                    byDateIndexTickDifferences.Add(tsKey, GetTickSize(lastYields));
                    tradesForCurrContractByDate.Add(tsKey, new List<csDummyTrade>());
                }

                dataListOfFINJudgedByContractAndDate.Add(index, dataListsOfContracts);
                dictionaryOfTickDifferencesOfContracts.Add(index, byDateIndexTickDifferences);
                tradesDictsForEachContract.Add(index, tradesForCurrContractByDate);

            }

            List<double> deltaZonesData = new List<double>();
            foreach (string index2 in dataListOfFINJudgedByContractAndDate.Keys)
            {
                Dictionary<DateTime, List<double[]>> datalistsIndexedByDate = dataListOfFINJudgedByContractAndDate[index2];
                Dictionary<DateTime, double> tickDifferences = dictionaryOfTickDifferencesOfContracts[index2];
                Dictionary<DateTime, List<csDummyTrade>> tradesCurrContrListed = tradesDictsForEachContract[index2];
                foreach (DateTime dataListDateKey in datalistsIndexedByDate.Keys)
                {
                    List<double[]> dataListObj = datalistsIndexedByDate[dataListDateKey];
                    // The tick size measured from this day's own prices, used only to place the
                    // two strikes.
                    double currTickChange = tickDifferences[dataListDateKey];



                    DateTime firstStartTime = new DateTime(dataListDateKey.Year, dataListDateKey.Month, dataListDateKey.Day, currTime.Hour, currTime.Minute, 0);
                    // The window ends at 15:15 on the same calendar date, and it starts at the
                    // 8:30 taken from currTime.
                    DateTime firstEndTime = new DateTime(dataListDateKey.Year, dataListDateKey.Month, dataListDateKey.Day, 15, 15, 0);
                    int lastTimeWithinRange = 0;

                    double[] dateColCsTimeSeriesDoubles = dataListObj[0];
                    double[] lastYields = dataListObj[1];
                    double[] bidVolumes = dataListObj[2];
                    double[] askVolumes = dataListObj[3];
                    double[] cumulativeDelta = dataListObj[4];


                    // A day that loaded but has no price rows produces no output, which keeps the
                    // list in groups of ten.
                    if (lastYields.Length > 0)
                    {


                        DateTime[] dateColCsTimeSeriesDates = new DateTime[dateColCsTimeSeriesDoubles.Length];
                        double firstStartTimeLastVal = 0;
                        // A single pass finds the last row before 15:15 and the price of the last
                        // row at or before 8:30. With no row that early, firstStartTimeLastVal
                        // stays 0. Both tests keep the latest matching index, so rows are taken to
                        // be in time order.
                        for (int i1 = 0; i1 < dateColCsTimeSeriesDoubles.Length; i1++)
                        {
                            dateColCsTimeSeriesDates[i1] = DateTime.FromOADate(dateColCsTimeSeriesDoubles[i1]);


                            if (dateColCsTimeSeriesDates[i1] < firstEndTime)
                            {
                                lastTimeWithinRange = i1;
                            }

                            if (dateColCsTimeSeriesDates[i1] <= firstStartTime)
                            {
                                firstStartTimeLastVal = lastYields[i1];
                            }


                        }

                        // All five arrays are cut to the same range, from row 0 to the last row
                        // before 15:15, so indices stay aligned across them; if no row precedes
                        // 15:15, lastTimeWithinRange stays 0 and the range starts and ends at row
                        // 0.
                        dateColCsTimeSeriesDoubles = csStatisticsMath.GetSubArray(dateColCsTimeSeriesDoubles, 0, lastTimeWithinRange);
                        lastYields = csStatisticsMath.GetSubArray(lastYields, 0, lastTimeWithinRange);
                        bidVolumes = csStatisticsMath.GetSubArray(bidVolumes, 0, lastTimeWithinRange);
                        askVolumes = csStatisticsMath.GetSubArray(askVolumes, 0, lastTimeWithinRange);
                        cumulativeDelta = csStatisticsMath.GetSubArray(cumulativeDelta, 0, lastTimeWithinRange);

                        //these give a 0 based relative index
                        int indexOfMaxDelta = this.IndexOfMax(cumulativeDelta, true);
                        int indexOfMinDelta = this.IndexOfMin(cumulativeDelta, true);
                        // From each delta extreme, search back for the most recent earlier extreme
                        // that differs by at least deltaDiffToQualifyAsSignificant (2000). That
                        // marks where the move into the extreme began.
                        int mostRecentExtremeFromIndexOfMaxRel = this.IndexOfMostRecentExtreme(csStatisticsMath.GetSubArray(cumulativeDelta, 0, indexOfMaxDelta), deltaDiffToQualifyAsSignificant);
                        int mostRecentExtremeFromIndexOfMinRel = this.IndexOfMostRecentExtreme(csStatisticsMath.GetSubArray(cumulativeDelta, 0, indexOfMinDelta), deltaDiffToQualifyAsSignificant);
                        // The price search runs from the delta turning point to the end of the
                        // window. Adding mostRecentExtremeFromIndexOfMaxRel turns the sub-array
                        // position back into an index into lastYields, e.g. a start of 40 and a
                        // maximum at position 15 gives row 55.
                        int nextMaxClosestAfterMostRecentExtremeFromIndexOfMaxRel = mostRecentExtremeFromIndexOfMaxRel + this.IndexOfMax(csStatisticsMath.GetSubArray(lastYields, mostRecentExtremeFromIndexOfMaxRel, lastYields.Length - 1), true);
                        int nextMinClosestAfterMostRecentExtremeFromIndexOfMinRel = mostRecentExtremeFromIndexOfMinRel + this.IndexOfMin(csStatisticsMath.GetSubArray(lastYields, mostRecentExtremeFromIndexOfMinRel, lastYields.Length - 1), true);





                        // The highest price after the max-delta turning point and the lowest price
                        // after the min-delta turning point; both are also written to the output.
                        double firstMaxYielddataColumn = lastYields[nextMaxClosestAfterMostRecentExtremeFromIndexOfMaxRel];
                        double firstMinYielddataColumn = lastYields[nextMinClosestAfterMostRecentExtremeFromIndexOfMinRel];

                        // The upper strike sits twelve ticks below the price high and the lower
                        // strike twelve ticks above the price low, so each marks a band next to
                        // its extreme.
                        double firstStrikeUp = firstMaxYielddataColumn - likelyToHavePriceMovements * currTickChange;
                        double firstStrikeDown = firstMinYielddataColumn + likelyToHavePriceMovements * currTickChange;


                        // Both default to 0, so when no price reaches a strike, Zone21, Zone22 and
                        // the band volume sums stay 0.
                        int lastMatchingIndexFromFirstMax = 0, lastMatchingIndexFromFirstMin = 0;

                        int indexOfFirstMax = indexOfMaxDelta;
                        int indexOfFirstMin = indexOfMinDelta;
                        int indexOfSecondMax = nextMaxClosestAfterMostRecentExtremeFromIndexOfMaxRel, indexOfSecondMin = nextMinClosestAfterMostRecentExtremeFromIndexOfMinRel;
                        int k2;
                        // Scans the whole window, so each index ends as the last row anywhere in
                        // the day at or beyond its strike, which may even precede the delta
                        // extreme.
                        for (k2 = 0; k2 < lastYields.Length; k2++)
                        {
                            if (lastYields[k2] >= firstStrikeUp)
                            {
                                lastMatchingIndexFromFirstMax = k2;
                            }
                            if (lastYields[k2] <= firstStrikeDown)
                            {
                                lastMatchingIndexFromFirstMin = k2;
                            }
                        }
                        int k3;
                        // Finds the first row from the price high onward that trades back below
                        // the upper strike, i.e. the exit from the top band; if price never drops
                        // below it, indexOfSecondMax stays at the price high.
                        for (k3 = nextMaxClosestAfterMostRecentExtremeFromIndexOfMaxRel; k3 < lastYields.Length; k3++)
                        {
                            if (lastYields[k3] < firstStrikeUp)
                            {
                                indexOfSecondMax = k3;
                                break;
                            }
                        }
                        int k4;
                        // Mirror search: the first row from the price low onward that trades back
                        // above the lower strike, else the price low itself.
                        for (k4 = nextMinClosestAfterMostRecentExtremeFromIndexOfMinRel; k4 < lastYields.Length; k4++)
                        {
                            if (lastYields[k4] > firstStrikeDown)
                            {
                                indexOfSecondMin = k4;
                                break;
                            }
                        }


                        double Zone11 = 0, Zone12 = 0, Zone21 = 0, Zone22 = 0;
                        // A zone is the change in cumulative delta between two indices. It is
                        // counted only when the later index comes after the delta extreme, and
                        // stays 0 otherwise. For example, cumulativeDelta of 500 at the extreme
                        // and 350 at the exit gives Zone11 = -150.
                        if (indexOfSecondMax > indexOfFirstMax)
                        {
                            Zone11 = cumulativeDelta[indexOfSecondMax] - cumulativeDelta[indexOfFirstMax];
                        }
                        if (indexOfSecondMin > indexOfFirstMin)
                        {
                            Zone12 = cumulativeDelta[indexOfSecondMin] - cumulativeDelta[indexOfFirstMin];
                        }
                        // Zone21 and Zone22 measure the delta change up to the last visit to the
                        // band, whereas Zone11 and Zone12 stop at the first exit.
                        if (lastMatchingIndexFromFirstMax > indexOfFirstMax)
                        {
                            Zone21 = cumulativeDelta[lastMatchingIndexFromFirstMax] - cumulativeDelta[indexOfFirstMax];
                        }
                        if (lastMatchingIndexFromFirstMin > indexOfFirstMin)
                        {
                            Zone22 = cumulativeDelta[lastMatchingIndexFromFirstMin] - cumulativeDelta[indexOfFirstMin];
                        }

                        // Net ask-minus-bid volume traded inside each band on rows from the delta
                        // extreme to the last band visit. For example, rows with ask 30 and bid 10
                        // and with ask 5 and bid 20 give 20 - 15 = 5. If the last visit comes
                        // before the delta extreme, the loop does not run and the sum is 0.
                        double maxBetIndexFirstMaxLastMaxZoneMax = 0, maxBetIndexFirstMinLastMinZoneMin = 0;

                        int n,n2;
                        for (n = indexOfFirstMax; n <= lastMatchingIndexFromFirstMax; n++)
                        {
                            if (lastYields[n] >= firstStrikeUp)
                            {
                                maxBetIndexFirstMaxLastMaxZoneMax = maxBetIndexFirstMaxLastMaxZoneMax + askVolumes[n] - bidVolumes[n];
                            }
                        }
                        for (n2 = indexOfFirstMin; n2 <= lastMatchingIndexFromFirstMin; n2++)
                        {
                            if (lastYields[n2] <= firstStrikeDown)
                            {
                                maxBetIndexFirstMinLastMinZoneMin = maxBetIndexFirstMinLastMinZoneMin + askVolumes[n2] - bidVolumes[n2];
                            }
                        }
                        // Only the four prices are scaled; zones and volume sums are written
                        // unscaled. The test is on the code prefix, so any code starting with ES
                        // on or after dateOfSwitch gets the 0.01 factor.
                        double tickSizingFactorToRenderTickPerTickDiffMultipliers = 1;
                        if (index2.StartsWith("ES") && dataListDateKey.Date >= dateOfSwitch.Date)
                        {
                            tickSizingFactorToRenderTickPerTickDiffMultipliers = 0.01;
                        }
                        // Per-day order: price at 8:30, price high, price low and last price
                        // before 15:15, then Zone11, Zone21 and the upper band volume, then
                        // Zone12, Zone22 and the lower band volume.
                        deltaZonesData.Add(tickSizingFactorToRenderTickPerTickDiffMultipliers * firstStartTimeLastVal);
                        deltaZonesData.Add(tickSizingFactorToRenderTickPerTickDiffMultipliers * firstMaxYielddataColumn);
                        deltaZonesData.Add(tickSizingFactorToRenderTickPerTickDiffMultipliers * firstMinYielddataColumn);
                        deltaZonesData.Add(tickSizingFactorToRenderTickPerTickDiffMultipliers * lastYields[lastYields.Length - 1]);
                        deltaZonesData.Add(Zone11);
                        deltaZonesData.Add(Zone21);
                        deltaZonesData.Add(maxBetIndexFirstMaxLastMaxZoneMax);
                        deltaZonesData.Add(Zone12);
                        deltaZonesData.Add(Zone22);
                        deltaZonesData.Add(maxBetIndexFirstMinLastMinZoneMin);
                    }
                }
            }

            return deltaZonesData;

        }

        /// <summary>
        /// Calls the ranged method one weekday at a time from the start of 2004 to the end of
        /// February 2010 and writes one CSV row for each day that produced figures, with the date
        /// in the first column.
        /// </summary>
        public void DeltaZonesData()
        {
            // The start is parsed with the current culture and the end with the invariant one, so
            // endDate reads as February 28.
            DateTime startDate = DateTime.Parse("1/1/2004"), endDate = DateTime.Parse("2/28/2010", System.Globalization.CultureInfo.InvariantCulture);
            List<List<double>> deltaZonesData = new List<List<double>>();
            // The step happens before the call, so 1 January 2004 itself is never processed, while
            // the last step can land on a day at or past endDate, and that day is still processed.
            while (startDate.Date < endDate.Date)
            {
                startDate = csUtilities.NextWeekDay(startDate);
                List<double> deltaZoneDataForDate = DeltaZonesData(startDate, startDate, "lastYield");
                if (deltaZoneDataForDate.Count > 0)
                {
                    // The OLE Automation date goes first, so each row holds eleven values: the
                    // date plus the ten figures for the single configured contract.
                    deltaZoneDataForDate.Insert(0, startDate.ToOADate());
                    deltaZonesData.Add(deltaZoneDataForDate);
                }
                
            }

            string filePath = @"C:\Documents and Settings\analyst01\Desktop\TempData.csv";
            // The column count is taken from the first row; rows have equal length while only one
            // contract is configured.
            double[,] timeSeriesData = new double[deltaZonesData.Count, deltaZonesData.Count > 0 ? deltaZonesData[0].Count : 0];
            int i = 0, j;
            foreach (List<double> deltaZoneList in deltaZonesData)
            {
                j = 0;
                foreach (double deltaZoneVal in deltaZoneList)
                {
                    // j indexes the list directly; the foreach only drives how many columns are
                    // copied.
                    timeSeriesData[i, j] = deltaZoneList[j];
                    j = j + 1;
                }
                i = i + 1;
            }
            csIO.WriteToExcelCSVFile(filePath, timeSeriesData, true);
        }

        /// <summary>
        /// Loads one day of USDJPY data and writes, for each row after the first, the price move
        /// from the previous row in ticks, followed by six raw columns of that row.
        /// </summary>
        public void OBFXTickDataStatistics()
        {
            List<double[]> timeSeriesData = GetInfoFromOBFXTickData(DateTime.Parse("10/17/2011", System.Globalization.CultureInfo.InvariantCulture), "USDJPY", 5, 60);
            double[] yields = new double[timeSeriesData.Count];
            // The loop starts at 1, so yields[0] stays 0 and is included in the array passed to
            // GetTickSize.
            for (int i = 1; i < timeSeriesData.Count; i++)
            {
                yields[i] = timeSeriesData[i][10];
            }

            double tickSize = GetTickSize(yields, 10000, true);



            // One output row per consecutive pair of input rows, so n input rows give n - 1 output
            // rows.
            double[,] calsOfInterest = new double[timeSeriesData.Count - 1, 7];
            for (int i = 1; i < timeSeriesData.Count; i++)
            {
                // Column 10 is used as the price; the difference is divided by the tick size, e.g.
                // 76.850 to 76.860 with a tick of 0.005 gives 2.
                calsOfInterest[i - 1, 0] = (timeSeriesData[i][10] - timeSeriesData[i - 1][10]) / tickSize;
                // Columns 2 to 7 of the later row are copied unchanged into output columns 1 to 6.
                calsOfInterest[i - 1, 1] = timeSeriesData[i][2];
                calsOfInterest[i - 1, 2] = timeSeriesData[i][3];
                calsOfInterest[i - 1, 3] = timeSeriesData[i][4];
                calsOfInterest[i - 1, 4] = timeSeriesData[i][5];
                calsOfInterest[i - 1, 5] = timeSeriesData[i][6];
                calsOfInterest[i - 1, 6] = timeSeriesData[i][7];
            }

            string filePath = @"C:\TickDataRelatedExcelFiles\TempData.csv";
            csIO.WriteToExcelCSVFile(filePath, calsOfInterest, true);
        }

        /// <summary>
        /// For each day, resamples binary tick data to one-second rows and converts the volume
        /// column into volume per second. It sums those volumes into eleven rate buckets and writes
        /// one comma-separated line of bucket totals per day that had data.
        /// </summary>
        private void TickDataVolumePerSecondStatistics( DateTime startDate, DateTime endDate, string initialTicker, string sourceDataInitialFilePath)
        {
            csDatabaseRelated dbObj = new csDatabaseRelated();
            csExchangeRules exchRulesObj = new csExchangeRules();
            DateTime currTime, dateOfSwitch = DateTime.Parse("10/16/2009", System.Globalization.CultureInfo.InvariantCulture);

            // Twelve bounds define eleven half-open buckets, [0,100) through [900,1000) and a last
            // one of [1000,1000000); a per-second volume below 0 or at least 1000000 lands in none
            // and is dropped.
            int[] rangeArray = {0,100,200,300,400,500,600,700,800,900,1000,1000000};
            List<int[]> dailyBucketVolumes = new List<int[]>();
            double timeResolution = 1;
            
            List<DateTime> listOfDays = GetDaysList(startDate, endDate, false, true);

            string filePath = @"C:\TickDataRelatedExcelFiles\TempData.csv";



            Dictionary<DateTime, List<double[]>> dataListOfFINJudgedByContractAndDate = new Dictionary<DateTime, List<double[]>>();
            Dictionary<DateTime, string> contractNamesOfFINJudgedByContractAndDate = new Dictionary<DateTime, string>();

            foreach (DateTime currDateOb in listOfDays)
            {
                csTimeSeries timeSeriesObj = new csTimeSeries();
                timeSeriesObj.LoadUsingSuppliedData(GetDataFromTickFilesBinaryData(currDateOb, initialTicker, sourceDataInitialFilePath), false);
                timeSeriesObj.LoadedUsingTickFiles = true;
                // Resampled to one-second rows, so each difference in volumePerSecond is the
                // volume between consecutive seconds.
                timeSeriesObj = timeSeriesObj.TransformFrequency(timeResolution);


                // An empty resampled series is skipped and adds no line, so output lines cannot be
                // matched to listOfDays by position alone.
                if (timeSeriesObj.prop_time_series.Count > 0)
                {

                    List<double[]> dataList = new List<double[]>();


                    double[] dateColCsTimeSeriesDoubles = timeSeriesObj.GetDateColumnAsDoubles(false);
                    double[] lastYields = timeSeriesObj.GetYieldDataColumn("LASTYIELD", false);
                    double[] volDataColumn = timeSeriesObj.GetYieldDataColumn("VOLUME", false);
                    double[] bidVolDataColumn = timeSeriesObj.GetYieldDataColumn("BIDVOLUME", false);
                    double[] askVolDataColumn = timeSeriesObj.GetYieldDataColumn("ASKVOLUME", false);
                    // Per-row ask volume minus bid volume, without the partial sums used in
                    // DeltaZonesData.
                    double[] newVol = AddArrays(askVolDataColumn, MultiplyArray(bidVolDataColumn, -1));
                    dataList.Add(dateColCsTimeSeriesDoubles);
                    dataList.Add(lastYields);
                    dataList.Add(volDataColumn);
                    dataList.Add(bidVolDataColumn);
                    dataList.Add(askVolDataColumn);
                    dataList.Add(newVol);
                    dataListOfFINJudgedByContractAndDate.Add(currDateOb, dataList);
                    contractNamesOfFINJudgedByContractAndDate.Add(currDateOb, timeSeriesObj.prop_run_code);
                    double tickDiff = GetTickSize(lastYields, 10000, true);


                    int[] volumePerSecond = new int[volDataColumn.Length - 1];
                    for (int i = 0; i < volDataColumn.Length - 1; i++)
                    {
                        // Adding 0.1 before the cast keeps floating error from truncating a whole
                        // volume down by one, e.g. 299.9999 becomes 300 rather than 299; the two
                        // rounded values are then subtracted.
                        volumePerSecond[i] = (int)(volDataColumn[i + 1] + 0.1) - (int)(volDataColumn[i] + 0.1);

                    }
                    // Eleven slots, one per bucket between the twelve bounds.
                    int[] volumeByRateBucket = new int[11];
                    for (int j = 0; j < volumePerSecond.Length; j++)
                    {
                        int currVal = volumePerSecond[j];
                        int k;
                        for (k = 0; k < rangeArray.Length - 1; k++)
                        {
                            if (currVal >= rangeArray[k] && currVal < rangeArray[k + 1])
                            {
                                // The bucket accumulates the volume itself, not a count of
                                // seconds: a second with a volume of 250 adds 250 to bucket 2.
                                volumeByRateBucket[k] = volumeByRateBucket[k] + currVal;
                                break;
                            }
                        }
                    }


                    dailyBucketVolumes.Add(volumeByRateBucket);
                }
            }
            // No date column is written; each line holds the eleven totals in bucket order, joined
            // by commas with no trailing comma.
            List<string> resultsList = new List<string>();
            for (int i = 0; i < dailyBucketVolumes.Count; i++)
            {
                string writerStr = string.Empty;
                for (int j = 0; j < dailyBucketVolumes[i].Length; j++)
                {
                    if (j < dailyBucketVolumes[i].Length - 1)
                    {
                        writerStr = writerStr + dailyBucketVolumes[i][j].ToString() + ",";
                    }
                    else
                    {
                        writerStr = writerStr + dailyBucketVolumes[i][j].ToString();
                    }
                }
                resultsList.Add(writerStr);
            }
            csIO.WriteToFile(filePath, resultsList, false);
        }

    }

}
