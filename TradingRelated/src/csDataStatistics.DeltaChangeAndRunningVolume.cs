/*
 * Measures, from intraday tick files, how much net ask-minus-bid volume trades while a futures
 * price travels a given number of ticks, and writes daily or rolling summaries of it to CSV files.
 * Each of the two statistics methods builds a weekday list and maps each day to a ticker for the
 * contract month chosen by MostLiquidExpiryMonth. It then loads that day's tick file inside a
 * fixed session window, splits it into eight column arrays, and scans the ask series for
 * successive moves of each requested tick size, recording the absolute change in the ask-minus-bid
 * volume column across each move. The first method returns quantiles, mean and standard deviation
 * per move size, and the second returns the raw values. The runner methods call them one day at a
 * time over a fixed range, discard per-day exceptions, and write one matrix per move size; the
 * last runner adds a trailing 20-day mean and standard deviation.
 */
using System;
using System.Collections.Generic;
using QLNet;
using System.IO;
using DataAccess;

namespace TradingRelated
{
    public partial class csDataStatistics : csStatisticsMath
    {
        /// <summary>
        /// Returns one array per entry of movesInTicks, holding the 0.5, 0.7 and 0.9 empirical
        /// quantiles, then the mean, then the standard deviation of the per-move volume changes
        /// pooled over every loaded day in the range. A move size with no detected moves adds no
        /// array, so the list can be shorter than movesInTicks and its positions then no longer
        /// line up with it; callers compare the counts before using it.
        /// </summary>
        public List<double[]> TickDataDeltaChangeByTickStatistics(DateTime startDate, DateTime endDate, string yieldType, double[] movesInTicks)
        {
            csDatabaseRelated lcsDatabaseRelated = new csDatabaseRelated();
            double[] lRiskMeasureValues = new double[3];

            // Session window applied to each day's ticks, 08:30 to 15:15 on that day;
            // SelectRangeSeries drops ticks outside it before tick size or volumes are computed.
            int lHourBegin = 8;
            int lMinuteBegin = 30;
            int lHourEnd = 15;
            int lMinuteEnd = 15;

            List<string> lRunCodes = new List<string>();
            Dictionary<string, string> lRunCodeToAllTickerMonth = new Dictionary<string, string>();

            // Only ES is processed; every later map is keyed by run code, so codes added here flow
            // through all stages.
            lRunCodes.Add("ES");
            foreach(string lRunCode in lRunCodes)
            {
                lRunCodeToAllTickerMonth.Add(lRunCode, 
                    csExchangeRules.TickFilesRunCodesToASARunCodeInitials(lRunCode));
            }

            List<DateTime> lWeekDays = new List<DateTime>();
            // The first pass uses startDate unchanged and later passes step with NextWeekDay up to
            // and including endDate; the IsWeekDay test keeps a weekend startDate out of the list.
            for (DateTime lDate1 = startDate; lDate1.Date <= endDate.Date; lDate1 = csUtilities.NextWeekDay(lDate1))
            {
                if (csUtilities.IsWeekDay(lDate1)) 
                    lWeekDays.Add(lDate1);
            }

            Dictionary<DateTime, Dictionary<string, string>> lDateRunCodeTickerMonth = new Dictionary<DateTime, Dictionary<string, string>>();
            foreach (DateTime lDate1 in lWeekDays)
            {
                Dictionary<string, string> lRunCodeTickerMonth = new Dictionary<string, string>();
                foreach (string lRunCode in lRunCodes)
                {
                    DateTime lContractMonth;
                    string lContractTickerExtension = "";
                    // Run codes starting with CT keep an empty extension, so their ticker is the
                    // bare run code; the others get the extension of the month
                    // MostLiquidExpiryMonth picks for that day, so the ticker can change between
                    // days.
                    if (!lRunCode.StartsWith("CT"))
                    {
                        lContractMonth = csExchangeRules.MostLiquidExpiryMonth(lRunCode, lDate1);
                        lContractTickerExtension = csExchangeRules.DateToTickerExtension(lContractMonth);
                    }
                    string lFileName = lRunCode + lContractTickerExtension;
                    // The guard keeps a repeated run code in lRunCodes from throwing on Add; the
                    // first ticker built wins.
                    if (!lRunCodeTickerMonth.ContainsKey(lRunCode))
                        lRunCodeTickerMonth.Add(lRunCode, lFileName);
                }
                lDateRunCodeTickerMonth.Add(lDate1, lRunCodeTickerMonth);
            }

            string lMainIniFile = "S:\\Analytics\\Risk\\RiskAnalytics\\ElectronicTrading\\MathLibraryIni\\MathLibraryIni.txt";

            // The first line of this file, trimmed, is the root of the tick-file tree; if the file
            // has no lines the root stays empty and the paths built below become relative.
            List<string> lLines = DataAccess.csIO.ReadFile(lMainIniFile);
            string lIniDirectory = "";
            if (lLines.Count > 0) { lIniDirectory = lLines[0].Trim(); }

            // Four maps keyed by run code, then by date, carry the pipeline's state: loaded
            // series, their column arrays, tick sizes and per-day trade lists. Later loops
            // enumerate dates from these maps, so a day missing from the first map is missing from
            // all of them.
            Dictionary<string, Dictionary<DateTime, csTimeSeries>> lRunCodeByDatesToTickDataSeries = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            Dictionary<string, Dictionary<DateTime, List<double[]>>> lRunCodeByDateToArrays = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> lRunCodeDateToTickSize = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> lRunCodeDateToDummyTrade = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();

            foreach (string lRunCode in lRunCodes)
            {
                Dictionary<DateTime, csTimeSeries> lDatesToTickData1 = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime lDate in lWeekDays)
                {
                    string lTicker = lDateRunCodeTickerMonth[lDate][lRunCode];

                    string lYear = lDate.Year.ToString();
                    string lMonth = lDate.Month.ToString();
                    string lDay = lDate.Day.ToString();
                    // Month and day are not zero-padded, so a file sits under year\3\7 rather than
                    // year\03\07; the root is concatenated directly and must therefore end with a
                    // backslash.
                    string lSubDir = lYear + "\\" + lMonth + "\\" + lDay;

                    string lFileName = lIniDirectory + lSubDir + "\\" + lTicker + ".txt";

                    // Days whose file is absent are skipped without notice and get no entry, so
                    // the scan later sees only days that loaded.
                    if (System.IO.File.Exists(lFileName))
                    {
                        DateTime lDateTimeBegin = new DateTime(lDate.Year, lDate.Month, lDate.Day, lHourBegin, lMinuteBegin, 0);
                        DateTime lDateTimeEnd = new DateTime(lDate.Year, lDate.Month, lDate.Day, lHourEnd, lMinuteEnd, 0);

                        var lTickData1 = new csTimeSeries();
                        lTickData1.LoadUsingSuppliedData(GetDataFromTickFiles(lFileName, lDate));
                        lTickData1.LoadedUsingTickFiles = true;
                        lTickData1 = lTickData1.SelectRangeSeries(lDateTimeBegin, lDateTimeEnd, false);

                        // The tick size is inferred from the session's last-trade prices and
                        // passed to FillInTheoreticalOneTickSpreadBidAskQuotes, so the bid and ask
                        // columns read below are those returned by that fill, restricted to the
                        // session window.
                        double lTickSize = GetTickSize(lTickData1.GetYieldDataColumn("lastYield",false));

                        lTickData1 = lTickData1.FillInTheoreticalOneTickSpreadBidAskQuotes(lTickSize);
                        // Volume columns are switched here; the scan later takes differences of
                        // the ask-minus-bid column between two ticks, which equal the volume
                        // traded between them when the columns are cumulative.
                        lTickData1 = lTickData1.SwitchToCumulativeVolume();
                        lDatesToTickData1.Add(lDate, lTickData1);
                    }
                }
                lRunCodeByDatesToTickDataSeries.Add(lRunCode, lDatesToTickData1);
            }

            foreach (string lRunCode in lRunCodeByDatesToTickDataSeries.Keys)
            {
                Dictionary<DateTime, List<double[]>> lDatesToTickDataArrays = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> lDatesToTickSizes = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> lDatesToDummyTrades = new Dictionary<DateTime, List<csDummyTrade>>();
                Dictionary<DateTime, csTimeSeries> lTickDataByDates1 = lRunCodeByDatesToTickDataSeries[lRunCode];
                foreach (DateTime lDate in lTickDataByDates1.Keys)
                {
                    csTimeSeries lTickData1 = lTickDataByDates1[lDate];

                    // The eight arrays are stored in a fixed order that the scan reads back by
                    // position: 0 dates as OLE Automation values, 1 bid, 2 ask, 3 last, 4 volume,
                    // 5 bid volume, 6 ask volume, 7 ask volume minus bid volume. Reordering these
                    // Add calls changes what the scan measures without any error.
                    List<double[]> lResultArrays = new List<double[]>();
                    double[] lDates = lTickData1.GetDateColumnAsDoubles(false);
                    double[] lBidYield = lTickData1.GetYieldDataColumn("BIDYIELD",false);
                    double[] lAskYield = lTickData1.GetYieldDataColumn("ASKYIELD",false);
                    double[] lLastYield = lTickData1.GetYieldDataColumn("LASTYIELD",false);
                    double[] lVolume = lTickData1.GetYieldDataColumn("VOLUME",false);
                    double[] lBidVolume = lTickData1.GetYieldDataColumn("BIDVOLUME",false);
                    double[] lAskVolume = lTickData1.GetYieldDataColumn("ASKVOLUME",false);
                    // Element-wise ask volume plus bid volume times -1; for example ask 1200 and
                    // bid 900 give 300.
                    double[] lSweepVolume = AddArrays(lAskVolume, MultiplyArray(lBidVolume, -1));

                    lResultArrays.Add(lDates);
                    lResultArrays.Add(lBidYield);
                    lResultArrays.Add(lAskYield);
                    lResultArrays.Add(lLastYield);
                    lResultArrays.Add(lVolume);
                    lResultArrays.Add(lBidVolume);
                    lResultArrays.Add(lAskVolume);
                    lResultArrays.Add(lSweepVolume);
                    lDatesToTickDataArrays.Add(lDate, lResultArrays);
                    // Tick size is taken again from the session's last-trade column and stored per
                    // day, because the scan's threshold and match levels are scaled by it.
                    lDatesToTickSizes.Add(lDate, GetTickSize(lLastYield));
                    lDatesToDummyTrades.Add(lDate, new List<csDummyTrade>());
                }
                lRunCodeByDateToArrays.Add(lRunCode, lDatesToTickDataArrays);
                lRunCodeDateToTickSize.Add(lRunCode, lDatesToTickSizes);
                lRunCodeDateToDummyTrade.Add(lRunCode, lDatesToDummyTrades);

            }

            List<double[]> lMovesToStatistics = new List<double[]>();
            // The loop counter is a double, cast back to int for indexing. Values from every run
            // code and day are pooled into one list per move size, so the statistics describe the
            // whole range rather than single days.
            for(double lMove1 = 0; lMove1 < movesInTicks.Length; ++ lMove1)
            {
                double lMove = movesInTicks[(int)lMove1];
                List<double> lMinMaxThenZero = new List<double>();
                foreach (string lRunCode in lRunCodeByDateToArrays.Keys)
                {
                    Dictionary<DateTime, List<double[]>> lDatesToTickDataArrays = lRunCodeByDateToArrays[lRunCode];
                    Dictionary<DateTime, double> lDatesToTickSizes = lRunCodeDateToTickSize[lRunCode];
                    Dictionary<DateTime, List<csDummyTrade>> lDatesToDummyTrades = lRunCodeDateToDummyTrade[lRunCode];
                    foreach (DateTime lDate in lDatesToTickDataArrays.Keys)
                    {
                        List<double[]> lData = lDatesToTickDataArrays[lDate];
                        double lTickSize = lDatesToTickSizes[lDate];
                        double[] lDates = lData[0];
                        double[] lBidYields = lData[1];
                        double[] lAskYields = lData[2];
                        double[] lYields = lData[3];
                        double[] lVolumes = lData[4];
                        double[] lBidVolumes = lData[5];
                        double[] lAskVolumes = lData[6];
                        double[] lSweepVolumes = lData[7];

                        // Timestamps are converted from OLE Automation values back to DateTime for
                        // each tick.
                        DateTime[] lDateTimes = new DateTime[lDates.Length];
                        for(int lCount = 0; lCount < lDates.Length; ++ lCount)
                        {
                            lDateTimes[lCount] = DateTime.FromOADate(lDates[lCount]);
                        }

                        // The threshold for a completed move is half a tick below the requested
                        // size, so the strict greater-than tests below accept a range of exactly
                        // lMove ticks despite floating-point noise. Example: lMove 4 and tick size
                        // 0.25 give 0.875, so a range of 1.00 (four ticks) qualifies and 0.75 does
                        // not.
                        lRiskMeasureValues[0] = (lMove - 0.5) * lTickSize;
                        if(lYields.Length > 0) 
                        {
                            List<int> lListMinYieldIndices = new List<int>();
                            List<int> lListMaxYieldIndices = new List<int>();

                            // Splits the ask series into successive moves. Each pass starts at
                            // lStartIndex, tracks the running min and max from there, and stops at
                            // the first tick where max minus min exceeds the threshold. The next
                            // pass starts at that completing tick, so consecutive moves share an
                            // endpoint but do not overlap.
                            int lStartIndex = 0;
                            double lTmpDiff = lRiskMeasureValues[0];
                            // Both loops stop before the last index because the inner loop
                            // increments before reading, so the last tick is read but never starts
                            // a segment; a series of one tick produces no moves.
                            while(lStartIndex < lAskYields.Length-1)
                            {
                                double lMinYield = lAskYields[lStartIndex];
                                double lMaxYield = lAskYields[lStartIndex];
                                int lMinIndex = lStartIndex;
                                double lDiff = 0;
                                double lMatchedYield = 0;
                                bool lFirstMaxValue = false;
                                while(lStartIndex < lAskYields.Length-1)
                                {
                                    lStartIndex++;
                                    if(lAskYields[lStartIndex] > lMaxYield) // new Max Found
                                    {
                                        lMaxYield = lAskYields[lStartIndex];
                                        lDiff = lMaxYield - lMinYield;
                                        // Upward move completed at a new high. The match level is
                                        // lMove ticks below it, for example high 101.00, lMove 4
                                        // and tick 0.25 give 100.00, and lFirstMaxValue records
                                        // the direction for the backward search.
                                        if(lDiff > lTmpDiff)
                                        {
                                            lMatchedYield = lAskYields[lStartIndex] - lMove * lTickSize;
                                            lFirstMaxValue = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Ticks equal to the current min or max take neither
                                        // branch and only advance the index.
                                        if(lAskYields[lStartIndex] < lMinYield) // new Min Found
                                        {
                                            lMinYield = lAskYields[lStartIndex];
                                            lDiff = lMaxYield - lMinYield;
                                            // Downward move completed at a new low: the match
                                            // level is lMove ticks above it, and lFirstMaxValue
                                            // stays false.
                                            if(lDiff > lTmpDiff)
                                            {
                                                lMatchedYield = lAskYields[lStartIndex] + lMove * lTickSize;
                                                break;
                                            }
                                        }
                                    }
                                }
                                int lOriginalStartIndex = lStartIndex;
                                // A zero lMatchedYield means the inner loop reached the end of the
                                // series without completing a move, which also ends the outer
                                // loop. Because a found move is detected by a positive match
                                // level, a level at or below zero counts as no move.
                                if(lMatchedYield > 0)
                                {
                                    // Walks back from the completing tick toward the segment start
                                    // and takes the latest tick at or beyond the match level, so
                                    // the recorded move covers only its last lMove-tick stretch;
                                    // if no tick qualifies, lMinIndex stays at the segment start.
                                    // Example: asks 100.00, 100.25, 100.00, 100.50, 101.00 with
                                    // lMove 4 and tick 0.25 complete at index 4 with match level
                                    // 100.00, and the search stops at index 2, not 0.
                                    for(; lStartIndex >= lMinIndex; lStartIndex --)
                                    {
                                        if(lFirstMaxValue && lAskYields[lStartIndex] <= lMatchedYield)
                                        {
                                            lMinIndex = lStartIndex;
                                            break;
                                        }
                                        else
                                        {
                                            if(!lFirstMaxValue && lAskYields[lStartIndex] >= lMatchedYield)
                                            {
                                                lMinIndex = lStartIndex;
                                                break;
                                            }
                                        }
                                    }
                                    // Restoring the completing index makes it the next segment's
                                    // start; the pair of start and completing index is saved for
                                    // the volume step.
                                    lStartIndex = lOriginalStartIndex;
                                    lListMinYieldIndices.Add(lMinIndex);
                                    lListMaxYieldIndices.Add(lOriginalStartIndex);
                                }
                            } // while
     
                            // Each move contributes the absolute change of the ask-minus-bid
                            // column between its start and completing ticks, so upward and
                            // downward moves are pooled together; for example values 5400 and 4900
                            // give 500.
                            for(int lCount = 0; lCount < lListMaxYieldIndices.Count; ++ lCount)
                            {
                                int lMinIndex = lListMinYieldIndices[lCount];
                                int lMaxIndex = lListMaxYieldIndices[lCount];

                                lMinMaxThenZero.Add(System.Math.Abs(lSweepVolumes[lMaxIndex]-lSweepVolumes[lMinIndex]));
                            }

                        } 
                    }
                }

                double[] lResult3 = new double[]{};
                // The statistics array holds the quantiles 0.5, 0.7 and 0.9, then the mean, then
                // the standard deviation, joined in that order.
                double[] lQuantilesPrices = new double[]{.5,.7,.9};
                if(lMinMaxThenZero.Count > 0)
                {
                    double[] lMinMaxThenZeroDoubles = lMinMaxThenZero.ToArray();
                    double[] lStatisticArrayEmpty = EmpiricalQuantiles(lMinMaxThenZeroDoubles, lQuantilesPrices);
                    double[] lStatisticArrayMean = new double[] { Mean(lMinMaxThenZeroDoubles)};
                    double[] lStatisticArraySTD = new double[] { StandardDeviation(lMinMaxThenZeroDoubles)};
                    double[] lStatisticArray = JoinArrays(JoinArrays(lStatisticArrayEmpty, lStatisticArrayMean),lStatisticArraySTD);

                    lResult3 = lStatisticArray;
                    // Only an array with all five values is kept; a move size whose pooled list is
                    // empty adds nothing at all, which shortens the returned list.
                    if(lResult3.Length > 4)
                    {
                        lMovesToStatistics.Add(lResult3);
                    }
                }
            } // mainfor
            return lMovesToStatistics;
        }

        /// <summary>
        /// Runs the same load, split and scan for ZN with a 07:20 to 14:00 window, but each
        /// returned array holds the raw per-move volume changes for one move size instead of
        /// summary statistics. Move sizes that found no moves are omitted here too, so the list may
        /// be shorter than movesInTicks.
        /// </summary>
        public List<double[]> TickDataDeltaChangeByTickStatistics2(DateTime startDate, DateTime endDate, string yieldType, double[] movesInTicks)
        {
            csDatabaseRelated lcsDatabaseRelated = new csDatabaseRelated();
            double[] lRiskMeasureValues = new double[3];

            int lHourBegin = 7;
            int lMinuteBegin = 20;
            int lHourEnd = 14;
            int lMinuteEnd = 00;

            List<string> lRunCodes = new List<string>();
            Dictionary<string, string> lRunCodeToAllTickerMonth = new Dictionary<string, string>();

            // Only ZN is processed; ticker building follows the same CT rule and
            // MostLiquidExpiryMonth choice as above.
            lRunCodes.Add("ZN");
            foreach (string lRunCode in lRunCodes)
            {
                lRunCodeToAllTickerMonth.Add(lRunCode,
                    csExchangeRules.TickFilesRunCodesToASARunCodeInitials(lRunCode));
            }

            List<DateTime> lWeekDays = new List<DateTime>();
            for (DateTime lDate1 = startDate; lDate1.Date <= endDate.Date; lDate1 = csUtilities.NextWeekDay(lDate1))
            {
                if (csUtilities.IsWeekDay(lDate1))
                    lWeekDays.Add(lDate1);
            }

            Dictionary<DateTime, Dictionary<string, string>> lDateRunCodeTickerMonth = new Dictionary<DateTime, Dictionary<string, string>>();
            foreach (DateTime lDate1 in lWeekDays)
            {
                Dictionary<string, string> lRunCodeTickerMonth = new Dictionary<string, string>();
                foreach (string lRunCode in lRunCodes)
                {
                    DateTime lContractMonth;
                    string lContractTickerExtension = "";
                    if (!lRunCode.StartsWith("CT"))
                    {
                        lContractMonth = csExchangeRules.MostLiquidExpiryMonth(lRunCode, lDate1);
                        lContractTickerExtension = csExchangeRules.DateToTickerExtension(lContractMonth);
                    }
                    string lFileName = lRunCode + lContractTickerExtension;
                    if (!lRunCodeTickerMonth.ContainsKey(lRunCode))
                        lRunCodeTickerMonth.Add(lRunCode, lFileName);
                }
                lDateRunCodeTickerMonth.Add(lDate1, lRunCodeTickerMonth);
            }

            string lMainIniFile = "S:\\Analytics\\Risk\\RiskAnalytics\\ElectronicTrading\\MathLibraryIni\\MathLibraryIni.txt";

            List<string> lLines = DataAccess.csIO.ReadFile(lMainIniFile);
            string lIniDirectory = "";
            if (lLines.Count > 0) { lIniDirectory = lLines[0].Trim(); }

            Dictionary<string, Dictionary<DateTime, csTimeSeries>> lRunCodeByDatesToTickDataSeries = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            Dictionary<string, Dictionary<DateTime, List<double[]>>> lRunCodeByDateToArrays = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> lRunCodeDateToTickSize = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> lRunCodeDateToDummyTrade = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();

            foreach (string lRunCode in lRunCodes)
            {
                Dictionary<DateTime, csTimeSeries> lDatesToTickData1 = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime lDate in lWeekDays)
                {
                    string lTicker = lDateRunCodeTickerMonth[lDate][lRunCode];

                    string lYear = lDate.Year.ToString();
                    string lMonth = lDate.Month.ToString();
                    string lDay = lDate.Day.ToString();
                    string lSubDir = lYear + "\\" + lMonth + "\\" + lDay;

                    string lFileName = lIniDirectory + lSubDir + "\\" + lTicker + ".txt";

                    // Missing files are skipped without notice, and loaded days get the range cut,
                    // the tick-size-based bid/ask fill and the volume switch in that order.
                    if (System.IO.File.Exists(lFileName))
                    {
                        DateTime lDateTimeBegin = new DateTime(lDate.Year, lDate.Month, lDate.Day, lHourBegin, lMinuteBegin, 0);
                        DateTime lDateTimeEnd = new DateTime(lDate.Year, lDate.Month, lDate.Day, lHourEnd, lMinuteEnd, 0);

                        var lTickData1 = new csTimeSeries();
                        lTickData1.LoadUsingSuppliedData(GetDataFromTickFiles(lFileName, lDate));
                        lTickData1.LoadedUsingTickFiles = true;
                        lTickData1 = lTickData1.SelectRangeSeries(lDateTimeBegin, lDateTimeEnd, false);

                        double lTickSize = GetTickSize(lTickData1.GetYieldDataColumn("lastYield", false));

                        lTickData1 = lTickData1.FillInTheoreticalOneTickSpreadBidAskQuotes(lTickSize);
                        lTickData1 = lTickData1.SwitchToCumulativeVolume();
                        lDatesToTickData1.Add(lDate, lTickData1);
                    }
                }
                lRunCodeByDatesToTickDataSeries.Add(lRunCode, lDatesToTickData1);
            }

            foreach (string lRunCode in lRunCodeByDatesToTickDataSeries.Keys)
            {
                Dictionary<DateTime, List<double[]>> lDatesToTickDataArrays = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> lDatesToTickSizes = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> lDatesToDummyTrades = new Dictionary<DateTime, List<csDummyTrade>>();
                Dictionary<DateTime, csTimeSeries> lTickDataByDates1 = lRunCodeByDatesToTickDataSeries[lRunCode];
                foreach (DateTime lDate in lTickDataByDates1.Keys)
                {
                    csTimeSeries lTickData1 = lTickDataByDates1[lDate];

                    List<double[]> lResultArrays = new List<double[]>();
                    double[] lDates = lTickData1.GetDateColumnAsDoubles(false);
                    double[] lBidYield = lTickData1.GetYieldDataColumn("BIDYIELD", false);
                    double[] lAskYield = lTickData1.GetYieldDataColumn("ASKYIELD", false);
                    double[] lLastYield = lTickData1.GetYieldDataColumn("LASTYIELD", false);
                    double[] lVolume = lTickData1.GetYieldDataColumn("VOLUME", false);
                    double[] lBidVolume = lTickData1.GetYieldDataColumn("BIDVOLUME", false);
                    double[] lAskVolume = lTickData1.GetYieldDataColumn("ASKVOLUME", false);
                    // Column 7 is ask volume minus bid volume, read back by position in the scan.
                    double[] lSweepVolume = AddArrays(lAskVolume, MultiplyArray(lBidVolume, -1));

                    lResultArrays.Add(lDates);
                    lResultArrays.Add(lBidYield);
                    lResultArrays.Add(lAskYield);
                    lResultArrays.Add(lLastYield);
                    lResultArrays.Add(lVolume);
                    lResultArrays.Add(lBidVolume);
                    lResultArrays.Add(lAskVolume);
                    lResultArrays.Add(lSweepVolume);
                    lDatesToTickDataArrays.Add(lDate, lResultArrays);
                    lDatesToTickSizes.Add(lDate, GetTickSize(lLastYield));
                    lDatesToDummyTrades.Add(lDate, new List<csDummyTrade>());
                }
                lRunCodeByDateToArrays.Add(lRunCode, lDatesToTickDataArrays);
                lRunCodeDateToTickSize.Add(lRunCode, lDatesToTickSizes);
                lRunCodeDateToDummyTrade.Add(lRunCode, lDatesToDummyTrades);

            }

            List<double[]> lMovesToStatistics = new List<double[]>();
            for (double lMove1 = 0; lMove1 < movesInTicks.Length; ++lMove1)
            {
                double lMove = movesInTicks[(int)lMove1];
                List<double> lMinMaxThenZero = new List<double>();
                foreach (string lRunCode in lRunCodeByDateToArrays.Keys)
                {
                    Dictionary<DateTime, List<double[]>> lDatesToTickDataArrays = lRunCodeByDateToArrays[lRunCode];
                    Dictionary<DateTime, double> lDatesToTickSizes = lRunCodeDateToTickSize[lRunCode];
                    Dictionary<DateTime, List<csDummyTrade>> lDatesToDummyTrades = lRunCodeDateToDummyTrade[lRunCode];
                    foreach (DateTime lDate in lDatesToTickDataArrays.Keys)
                    {
                        List<double[]> lData = lDatesToTickDataArrays[lDate];
                        double lTickSize = lDatesToTickSizes[lDate];
                        double[] lDates = lData[0];
                        double[] lBidYields = lData[1];
                        double[] lAskYields = lData[2];
                        double[] lYields = lData[3];
                        double[] lVolumes = lData[4];
                        double[] lBidVolumes = lData[5];
                        double[] lAskVolumes = lData[6];
                        double[] lSweepVolumes = lData[7];

                        DateTime[] lDateTimes = new DateTime[lDates.Length];
                        for (int lCount = 0; lCount < lDates.Length; ++lCount)
                        {
                            lDateTimes[lCount] = DateTime.FromOADate(lDates[lCount]);
                        }

                        // Half a tick below lMove ticks, so a range of exactly lMove ticks passes
                        // the strict tests.
                        lRiskMeasureValues[0] = (lMove - 0.5) * lTickSize;
                        if (lYields.Length > 0)
                        {
                            // lListMinMaxIndices holds each move's start index and
                            // lListMaxMinIndices its completing index; the volume step reads them
                            // in those roles.
                            List<int> lListMinMaxIndices = new List<int>();
                            List<int> lListMaxMinIndices = new List<int>();

                            int lStartIndex = 0;
                            double lTmpDiff = lRiskMeasureValues[0];
                            while (lStartIndex < lAskYields.Length - 1)
                            {
                                double lMinYield = lAskYields[lStartIndex];
                                double lMaxYield = lAskYields[lStartIndex];
                                int lMinIndex = lStartIndex;
                                double lDiff = 0;
                                double lMatchedYield = 0;
                                bool lFirstMaxValue = false;
                                while (lStartIndex < lAskYields.Length - 1)
                                {
                                    lStartIndex++;
                                    if (lAskYields[lStartIndex] > lMaxYield) // new Max Found
                                    {
                                        lMaxYield = lAskYields[lStartIndex];
                                        lDiff = lMaxYield - lMinYield;
                                        if (lDiff > lTmpDiff)
                                        {
                                            lMatchedYield = lAskYields[lStartIndex] - lMove * lTickSize;
                                            lFirstMaxValue = true;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (lAskYields[lStartIndex] < lMinYield) // new Min Found
                                        {
                                            lMinYield = lAskYields[lStartIndex];
                                            lDiff = lMaxYield - lMinYield;
                                            if (lDiff > lTmpDiff)
                                            {
                                                lMatchedYield = lAskYields[lStartIndex] + lMove * lTickSize;
                                                break;
                                            }
                                        }
                                    }
                                }
                                int lOriginalStartIndex = lStartIndex;
                                // A zero match level means no move completed before the series
                                // ended.
                                if (lMatchedYield > 0)
                                {
                                    // Backward search for the latest tick at or beyond the match
                                    // level, bounded by the segment start.
                                    for (; lStartIndex >= lMinIndex; lStartIndex--)
                                    {
                                        if (lFirstMaxValue && lAskYields[lStartIndex] <= lMatchedYield)
                                        {
                                            lMinIndex = lStartIndex;
                                            break;
                                        }
                                        else
                                        {
                                            if (!lFirstMaxValue && lAskYields[lStartIndex] >= lMatchedYield)
                                            {
                                                lMinIndex = lStartIndex;
                                                break;
                                            }
                                        }
                                    }
                                    lStartIndex = lOriginalStartIndex;
                                    lListMinMaxIndices.Add(lMinIndex);
                                    lListMaxMinIndices.Add(lOriginalStartIndex);
                                }
                            } // while

                            // The absolute change of the ask-minus-bid column over each move is
                            // appended unsorted, in scan order by run code and by day.
                            for (int lCount = 0; lCount < lListMaxMinIndices.Count; ++lCount)
                            {
                                int lMinIndex = lListMinMaxIndices[lCount];
                                int lMaxIndex = lListMaxMinIndices[lCount];


                                lMinMaxThenZero.Add(System.Math.Abs(lSweepVolumes[lMaxIndex]-lSweepVolumes[lMinIndex]));

                             }

                        }
                    }
                }

                // A move size with an empty list adds nothing; the runner uses element 0 of each
                // array only as a positivity check.
                if (lMinMaxThenZero.Count > 0)
                {
                    lMovesToStatistics.Add(lMinMaxThenZero.ToArray());
                }
            } // mainfor
            return lMovesToStatistics;
        }

        /// <summary>
        /// Walks weekdays over a fixed range, calls TickDataVolumeByTickStatistics2 for each single
        /// day, prefixes kept results with the day as an OLE Automation date, and writes them as
        /// rows of one CSV file.
        /// </summary>
        public void TickDataVolumeRunningStatistics()
        {
            DateTime lStartDate = DateTime.Parse("1/1/2004");
            DateTime lEndDate = DateTime.Parse("1/10/2009", System.Globalization.CultureInfo.InvariantCulture);

            List<double[]> lResultList = new List<double[]>();
            // The date is advanced before use, so the first date in the range is never passed; the
            // first processed day is the one NextWeekDay returns after it.
            while (lStartDate.Date < lEndDate.Date )
            {
                lStartDate = csUtilities.NextWeekDay(lStartDate);

                double[] lResult = TickDataVolumeByTickStatistics2(lStartDate, lStartDate, "lastYield");

                if (lResult[3] > 0) // make sure we have non-zero ticks traded
                {
                    double[] lDateTmp = new double[]{lStartDate.ToOADate()};
                    double[] lResult1 = JoinArrays(lDateTmp, lResult);
                    lResultList.Add(lResult1);
                }
            }
            string lFileName = "C:\\Documents and Settings\\analyst\\Desktop\\TempData.csv";

            // The column count comes from the first row: longer rows throw, and shorter rows leave
            // zeros. If no day was kept, indexing lResultList[0] throws
            // ArgumentOutOfRangeException and no file is written.
            double[,] lResultMatrix = new double[lResultList.Count,lResultList[0].Length];
            int lCount1 = 0;
            foreach (double[] lArray in lResultList)
            {
                int lCount2 = 0;
                foreach (double lValue in lArray)
                {
                    lResultMatrix[lCount1, lCount2] = lArray[lCount2];
                    lCount2++;
                }
                ++lCount1;
            }
            DataAccess.csIO.WriteToExcelCSVFile(lFileName, lResultMatrix, true);
        }

        /// <summary>
        /// Runs TickDataDeltaChangeByTickStatistics one day at a time over a fixed range and writes
        /// one CSV per move size. Each row holds the day as an OLE Automation date followed by the
        /// five statistics.
        /// </summary>
        public void TickDataVolumeRunningStatistics(double[] movesInTicks)
        {
            DateTime lStartDate = DateTime.Parse("1/1/2004");
            DateTime lEndDate = DateTime.Parse("12/31/2009", System.Globalization.CultureInfo.InvariantCulture);

            // This one day is skipped entirely and its file is never loaded.
            DateTime lHoldOffDay = DateTime.Parse("7/26/2007", System.Globalization.CultureInfo.InvariantCulture);
            List<List<double[]>> lResultLists = new List<List<double[]>>();
            // One row list per move size, indexed in step with movesInTicks.
            for(int lCount = 0; lCount < movesInTicks.Length; ++ lCount)
            {
                lResultLists.Add(new List<double[]>());
            }
            while (lStartDate.Date < lEndDate.Date)
            {
                // Any exception on a day is caught and discarded, so that day is dropped; the date
                // is advanced as the first statement inside the try, so the loop still moves on.
                try
                {
                    lStartDate = csUtilities.NextWeekDay(lStartDate);
                    if (lStartDate.Date != lHoldOffDay.Date)
                    {

                        List<double[]> lResults = TickDataDeltaChangeByTickStatistics(lStartDate, lStartDate, "lastYield", movesInTicks);
                        // Results are used only when every move size produced statistics;
                        // otherwise positions would not match movesInTicks, so the whole day is
                        // dropped.
                        if (lResults.Count == movesInTicks.Length)
                        {
                            for (int lCount = 0; lCount < lResults.Count; ++lCount)
                            {
                                double[] lDateDouble = new double[] { lStartDate.ToOADate() };
                                double[] lResultsDateTmp = JoinArrays(lDateDouble, lResults[lCount]);
                                if ((lResults[lCount].Length > 0) && (lResults[lCount][0] > 0)) // make sure we have non-zero ticks traded, use first element before joining in date time double
                                {
                                    lResultLists[lCount].Add(lResultsDateTmp);
                                }
                            }
                        }
                    }
                }
                catch (Exception lException)
                {
                    string lMessage = lException.Message;
                }
            }
            // Index 0 writes TempData.csv and index k above 0 writes TempData followed by k+2, so
            // index 1 writes TempData3.csv and no TempData2.csv is produced here.
            for (int lCount = 0; lCount < movesInTicks.Length; ++ lCount)
            {
                string lFileName = "C:\\Documents and Settings\\analyst\\Desktop\\TempData.csv";
                if (lCount > 0)
                {
                    lFileName = "C:\\Documents and Settings\\analyst\\Desktop\\TempData" + (lCount+2).ToString() + ".csv";
                }

                // A move size with no kept days makes lResultLists[lCount][0] throw outside the
                // try, ending the method before later files are written.
                double[,] lResultMatrix = new double[lResultLists[lCount].Count, lResultLists[lCount][0].Length];
                int lCount1 = 0;
                foreach (double[] lArray in lResultLists[lCount])
                {
                    int lCount2 = 0;
                    foreach (double lValue in lArray)
                    {
                        lResultMatrix[lCount1, lCount2] = lArray[lCount2];
                        lCount2++;
                    }
                    ++lCount1;
                }
                DataAccess.csIO.WriteToExcelCSVFile(lFileName, lResultMatrix, true);
            }
        }

        /// <summary>
        /// Collects the raw per-move volume changes from TickDataDeltaChangeByTickStatistics2 for
        /// each weekday. Then, for each move size, it writes a CSV of date, mean and standard
        /// deviation over the pooled values of the previous 20 kept days.
        /// </summary>
        public void TickDataVolumeRunningStatistics2(double[] movesInTicks)
        {
            DateTime lStartDate = DateTime.Parse("1/1/2004");
            DateTime lEndDate = DateTime.Parse("12/31/2009", System.Globalization.CultureInfo.InvariantCulture);

            // Keyed by the move value, so a repeated value in movesInTicks makes Add throw before
            // any day is processed.
            Dictionary<double, Dictionary<DateTime, double[]>> lResultMatrixLists = new Dictionary<double, Dictionary<DateTime, double[]>>();
            for (int lCount = 0; lCount < movesInTicks.Length; ++lCount)
            {
                lResultMatrixLists.Add(movesInTicks[lCount], new Dictionary<DateTime, double[]>());
            }
            while (lStartDate.Date < lEndDate.Date)
            {
                try
                {
                    lStartDate = csUtilities.NextWeekDay(lStartDate);
                    // Per-day exceptions are discarded as in the runner above, after the date has
                    // already advanced.
                    List<double[]> lResults = TickDataDeltaChangeByTickStatistics2(lStartDate, lStartDate, "lastYield", movesInTicks);
                    // A day is used only when every move size found at least one move, keeping
                    // lResults aligned with movesInTicks.
                    if (lResults.Count == movesInTicks.Length)
                    {
                        for (int lCount = 0; lCount < lResults.Count; ++lCount)
                        {
                            double lDoubleDateTime = lStartDate.ToOADate();
                            if ((lResults[lCount].Length > 0) && (lResults[lCount][0] > 0)) // make sure we have non-zero ticks traded
                            {
                                lResultMatrixLists[movesInTicks[lCount]].Add(lStartDate, lResults[lCount]);
                            }
                        }
                    }
                }
                catch (Exception lException)
                {
                    string lMessage = lException.Message;
                }
            }
            for (int lCount = 0; lCount < movesInTicks.Length; ++lCount)
            {
                string lFileName = "C:\\Documents and Settings\\analyst\\Desktop\\TempData.csv";
                if (lCount > 0)
                {
                    lFileName = "C:\\Documents and Settings\\analyst\\Desktop\\TempData" + (lCount + 2).ToString() + ".csv";
                }
                // The range is replayed with the same start value and NextWeekDay steps, so the
                // generated dates match the stored keys and the kept days come out in the order of
                // that walk, not dictionary enumeration order.
                lStartDate = DateTime.Parse("1/1/2004");
                lEndDate = DateTime.Parse("12/31/2009", System.Globalization.CultureInfo.InvariantCulture);
                Dictionary<DateTime, double[]> lDatesToTempData = lResultMatrixLists[movesInTicks[lCount]];
                List<DateTime> lUsedDates = new List<DateTime>();
                List<double[]> lUsedDatesToTempData = new List<double[]>();
                while (lStartDate.Date < lEndDate.Date)
                {
                    lStartDate = csUtilities.NextWeekDay(lStartDate);
                    if (lDatesToTempData.ContainsKey(lStartDate))
                    {
                        lUsedDates.Add(lStartDate);
                        lUsedDatesToTempData.Add(lDatesToTempData[lStartDate]);
                    }
                }
                List<double[]> lStatistics = new List<double[]>();
                // The window counts kept days, not calendar days. Row lCount1 joins the raw values
                // of the 20 kept days before it, leaves out its own day, and is labelled with its
                // own date; at lCount1 20 the window is entries 0 through 19. Days with more moves
                // carry more weight in the pooled mean and standard deviation.
                for(int lCount1 = 20; lCount1 < lUsedDates.Count; ++ lCount1)
                {
                    DateTime lDate = lUsedDates[lCount1];
                    double lDate1 = lDate.ToOADate();
                    double lStatMean = 0;
                    double lStatSTD = 0;
                    double[] lArray = new double[]{};
                    for(int lCount2 = 0; lCount2 < 20; ++ lCount2)
                    {
                        double[] lTemp = lUsedDatesToTempData[lCount1-lCount2-1];
                        lArray = JoinArrays(lArray, lTemp);
                    }
                    lStatMean = Mean(lArray);
                    lStatSTD = StandardDeviation(lArray);
                    double[] lTempArray = new double[] { lDate1, lStatMean, lStatSTD };
                    lStatistics.Add(lTempArray);

                }
                // With 20 or fewer kept days lStatistics is empty and indexing its first row
                // throws, so the method stops before writing this file or any later one.
                double[,] lResultMatrix = new double[lStatistics.Count, lStatistics[0].Length];
                int lCount3 = 0;
                foreach (double[] lArray in lStatistics)
                {
                    int lCount4 = 0;
                    foreach (double lValue in lArray)
                    {
                        lResultMatrix[lCount3, lCount4] = lArray[lCount4];
                        lCount4++;
                    }
                    ++lCount3;
                }
                DataAccess.csIO.WriteToExcelCSVFile(lFileName, lResultMatrix, true);
            }
        }
    }
}
