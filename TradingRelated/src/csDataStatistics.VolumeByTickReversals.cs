/*
 * Measures, for one futures contract, how much volume trades and how much time passes while the
 * ask price moves a chosen number of ticks, using one tick file per day. Both methods build the
 * weekday list for the range and pick each day's ticker from
 * csExchangeRules.MostLiquidExpiryMonth. They load each day's file from a root folder named in a
 * configuration file, trim it to 7:20–14:00, and unpack its columns into arrays at fixed
 * positions. For every requested move size, the ask series is cut into back-to-back segments: each
 * starts at the extreme found by IndexOfMostRecentExtreme and ends where
 * IndexOfFirstThresholdCrossing reports a crossing. TickDataVolumeByTickStatistics2 splits
 * segments by whether the ask rose, while TickDataVolumeByTickStatistics3 pools them. Each method
 * returns one row of quantiles, means, standard deviations and counts per move size whose row
 * passes a length check.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DataAccess;
using QLNet;

namespace TradingRelated {
    public partial class csDataStatistics : csStatisticsMath {
        #region 2014 - Statistics relating tick data

        // Use TickDataStatistics instead

        #region From TickDataVolumeByTickStatistics2 (started ~5/20/2014)

        public List<double[]> TickDataVolumeByTickStatistics2(DateTime startDate, DateTime endDate,
                                                        string yieldType, double[] movesInTicks) {
            // Runs the whole pipeline for run code ZN: dates, tickers, file loading, column
            // unpacking, then one statistics row per entry of movesInTicks. Rows follow the order
            // of movesInTicks, but a row failing the length check at the end is dropped, so result
            // positions need not line up with movesInTicks.
            csDatabaseRelated csd = new csDatabaseRelated();
            csExchangeRules csEx = new csExchangeRules();

            // Only thresholds[0] is written and read below. It is overwritten for every move size
            // and every day, so it always holds the threshold for the current pair.
            double[] thresholds = new double[3];
            int numOfParameters = thresholds.Length;

            // Window applied to every day. Start and end are built from the date's year, month and
            // day, so any time of day carried by startDate does not shift the window.
            int startHourToUse = 7; int startMinuteToUse = 20;
            int endHourToUse = 14; int endMinuteToUse = 0;

            // Used to convert differences between OLE dates to seconds
            double numOfSecondsInOneDay = 24.0 * 60.0 * 60.0;

            List<string> runCodes = new List<string>();
            Dictionary<string, string> runCodeInitials = new Dictionary<string, string>();
            // Only ZN is analysed; each extra code added here gets its own outer dictionary entry
            // in every later stage.
            runCodes.Add("ZN");
            foreach (string runCode in runCodes) {
                runCodeInitials.Add(runCode, csExchangeRules.TickFilesRunCodesToASARunCodeInitials(runCode));
            }

            List<DateTime> alreadyConsideredDates = new List<DateTime>();
            // The loop compares dates only, so endDate is included whatever its time of day. A
            // weekend startDate is kept out by the IsWeekDay check, and later dates come from
            // csUtilities.NextWeekDay.
            for (DateTime analysisDate = startDate; analysisDate.Date <= endDate.Date;
                    analysisDate = csUtilities.NextWeekDay(analysisDate)) {
                if (csUtilities.IsWeekDay(analysisDate)) {
                    alreadyConsideredDates.Add(analysisDate);
                }
            }

            // Create a dictionary of tickers that will be used
            Dictionary<DateTime, Dictionary<string, string>> finalTickers = new Dictionary<DateTime, Dictionary<string, string>>();
            // Each date maps run code to ticker. Run codes beginning with "CT" use the bare run
            // code; others append the extension of the month MostLiquidExpiryMonth returns for
            // that date. The ContainsKey check keeps a repeated run code from throwing on Add.
            foreach (DateTime analysisDate in alreadyConsideredDates) {
                Dictionary<string, string> analysisDateListOfTickers = new Dictionary<string, string>();
                foreach (string runCode in runCodes) {
                    String tickerExtension = "";
                    if (!runCode.StartsWith("CT")) {
                        DateTime mostLiquidMonth = csExchangeRules.MostLiquidExpiryMonth(runCode, analysisDate);
                        tickerExtension = csExchangeRules.DateToTickerExtension(mostLiquidMonth);
                    }
                    string ticker = runCode + tickerExtension;
                    if (!analysisDateListOfTickers.ContainsKey(runCode)) {
                        analysisDateListOfTickers.Add(runCode, ticker);
                    }
                }
                finalTickers.Add(analysisDate, analysisDateListOfTickers);
            }

            // Read the root directory of the files with tick data
            string pathToCheckFile = "S:\\Analytics\\Risk\\RiskAnalytics\\ElectronicTrading\\MathLibraryIni\\MathLibraryIni.txt";
            string pathToAppend = "";
            // The trimmed first line of the configuration file is the root folder for tick files.
            // It is prefixed directly to the dated part, so it must end with its own backslash. If
            // the file yields no lines the root stays empty, and the path becomes relative to the
            // working directory.
            List<string> fileContentsSoFar = csIO.ReadFile(pathToCheckFile);
            if (fileContentsSoFar.Count > 0) {
                pathToAppend = fileContentsSoFar[0].Trim();
            }

            Dictionary<string, Dictionary<DateTime, csTimeSeries>> tickerTSs = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();

            foreach (string runCode in runCodes) {
                Dictionary<DateTime, csTimeSeries> collectionOfExtractedData = new Dictionary<DateTime, csTimeSeries>();

                foreach (DateTime analysisDate in alreadyConsideredDates) {
                    string ticker = finalTickers[analysisDate][runCode];
                    // Month and day are not zero-padded, so month 5 and day 7 give "5\7" under the
                    // year folder, followed by "\" plus the ticker and ".txt".
                    string pathToAppendByDate = analysisDate.Year + @"\" + analysisDate.Month + @"\" + analysisDate.Day;

                    // Check if the appropriate file exists
                    string fullPath = pathToAppend + pathToAppendByDate + @"\" + ticker + ".txt";

                    // Days without a file are skipped silently, so a date can be missing from the
                    // per-day dictionaries. Every later loop iterates those dictionaries, not
                    // alreadyConsideredDates.
                    if (File.Exists(fullPath)) {
                        DateTime startTime = new DateTime(analysisDate.Year, analysisDate.Month, analysisDate.Day,
                                                                        startHourToUse, startMinuteToUse, 0);
                        DateTime endTime = new DateTime(analysisDate.Year, analysisDate.Month, analysisDate.Day,
                                                                        endHourToUse, endMinuteToUse, 0);

                        csTimeSeries collectedData = new csTimeSeries();
                        collectedData.LoadUsingSuppliedData(GetDataFromTickFiles(fullPath, analysisDate));
                        collectedData.LoadedUsingTickFiles = true;
                        // Order matters here. The window is cut first, and the tick size comes
                        // from the windowed last prices. That size sets the one-tick bid/ask
                        // quotes filled in before SwitchToCumulativeVolume. All volume columns
                        // read below come from the series that call returns.
                        collectedData = collectedData.SelectRangeSeries(startTime, endTime, false);

                        double tickSize = GetTickSize(collectedData.GetYieldDataColumn("lastYield", false));
                        collectedData = collectedData.FillInTheoreticalOneTickSpreadBidAskQuotes(tickSize);
                        collectedData = collectedData.SwitchToCumulativeVolume();
                        collectionOfExtractedData.Add(analysisDate, collectedData);
                    }
                }

                // tickerTSs is keyed by run code, not by the dated ticker, so each later loop
                // variable named ticker holds a run code such as ZN.
                tickerTSs.Add(runCode, collectionOfExtractedData);
            }

            Dictionary<string, Dictionary<DateTime, List<double[]>>> tickerDataToUse = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> tickerTickSizes = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> tickerRoundTrip = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();

            // Unpacks each day's series into plain arrays once, so the per-move loop below reuses
            // them for every move size instead of querying the series again.
            foreach (string ticker in tickerTSs.Keys) {
                Dictionary<DateTime, List<double[]>> tsCollected = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> tickSizeCollected = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> roundTripCollected = new Dictionary<DateTime, List<csDummyTrade>>();

                Dictionary<DateTime, csTimeSeries> tickerTS = tickerTSs[ticker];
                foreach (DateTime day in tickerTS.Keys) {
                    csTimeSeries ts = tickerTS[day];

                    // The position of each column in wrapper is what the reads below depend on: 0
                    // dates as OLE doubles, 1 bid, 2 ask, 3 last, 4 volume, 5 bid volume, 6 ask
                    // volume, 7 ask minus bid volume. Reordering these Adds without changing the
                    // indices below mixes up the columns.
                    List<double[]> wrapper = new List<double[]>();
                    double[] tsDateList = ts.GetDateColumnAsDoubles(false);
                    double[] bidYield = ts.GetYieldDataColumn("BIDYIELD", false);
                    double[] askYield = ts.GetYieldDataColumn("ASKYIELD", false);
                    double[] lastYield = ts.GetYieldDataColumn("LASTYIELD", false);
                    double[] volume = ts.GetYieldDataColumn("VOLUME", false);
                    double[] bidVolume = ts.GetYieldDataColumn("BIDVOLUME", false);
                    double[] askVolume = ts.GetYieldDataColumn("ASKVOLUME", false);
                    double[] signedVolume = AddArrays(askVolume, MultiplyArray(bidVolume, -1.0));

                    wrapper.Add(tsDateList);
                    wrapper.Add(bidYield);
                    wrapper.Add(askYield);
                    wrapper.Add(lastYield);
                    wrapper.Add(volume);
                    wrapper.Add(bidVolume);
                    wrapper.Add(askVolume);
                    wrapper.Add(signedVolume);

                    tsCollected.Add(day, wrapper);
                    // The tick size later used for thresholds is computed again from the processed
                    // LASTYIELD column, not carried over from the loading step.
                    tickSizeCollected.Add(day, GetTickSize(lastYield));

                    roundTripCollected.Add(day, new List<csDummyTrade>());
                }
                tickerDataToUse.Add(ticker, tsCollected);
                tickerTickSizes.Add(ticker, tickSizeCollected);
                tickerRoundTrip.Add(ticker, roundTripCollected);
            }

            List<double[]> finalData = new List<double[]>();

            // Each move size is evaluated over all run codes and days, and its lists start empty,
            // so one row never mixes move sizes.
            foreach (double gatheredTick in movesInTicks) {

                // This group collects segments where the ask ended higher than it started. The
                // Separate group below takes every other segment, including ones with no net
                // change.
                List<double> gatheredBidDeltas = new List<double>();
                List<double> gatheredAskDeltas = new List<double>();
                List<double> gatheredSignedVolumeDeltas = new List<double>();
                List<double> gatheredTimePassed = new List<double>();
                double totalRecordedIterations = 0;

                List<double> gatheredSeparateBidDeltas = new List<double>();
                List<double> gatheredSeparateAskDeltas = new List<double>();
                List<double> gatheredSeparateSignedVolumeDeltas = new List<double>();
                List<double> gatheredSeparateTimePassed = new List<double>();
                double totalSeparateRecordedIterations = 0;

                foreach (string ticker in tickerDataToUse.Keys) {
                    Dictionary<DateTime, List<double[]>> tickerDataGrouped = tickerDataToUse[ticker];
                    Dictionary<DateTime, double> tickerTickSizeGrouped = tickerTickSizes[ticker];
                    Dictionary<DateTime, List<csDummyTrade>> roundTripDictionary = tickerRoundTrip[ticker];
                    foreach (DateTime day in tickerDataGrouped.Keys) {
                        List<double[]> dailyData = tickerDataGrouped[day];
                        double tickSize = tickerTickSizeGrouped[day];

                        double[] tsDateList = dailyData[0];
                        double[] bidYield = dailyData[1];
                        double[] askYield = dailyData[2];
                        double[] lastYield = dailyData[3];
                        double[] volume = dailyData[4];
                        double[] bidVolume = dailyData[5];
                        double[] askVolume = dailyData[6];
                        double[] signedVolume = dailyData[7];

                        DateTime[] actualDates = new DateTime[tsDateList.Length];
                        for (int a = 0; a < tsDateList.Length; a++) {
                            actualDates[a] = DateTime.FromOADate(tsDateList[a]);
                        }

                        // The half-tick offset puts the threshold between whole tick counts. With
                        // tickSize 0.25 and a 3-tick move, the threshold is 2.5 * 0.25 = 0.625,
                        // halfway between a 2-tick (0.5) and a 3-tick (0.75) change.
                        thresholds[0] = (gatheredTick - 0.5) * tickSize;

                        // A day whose window holds no ticks yields no segments and adds nothing to
                        // the lists.
                        if (lastYield.Length != 0) {
                            List<int> startOfReversalList = new List<int>();
                            List<int> endOfReversalList = new List<int>();

                            int currentIndex = 0;
                            int bestIndexCheck = 0;
                            // Each pass asks IndexOfFirstThresholdCrossing for an offset into the
                            // remaining ask series from currentIndex. The loop continues only
                            // while the offset is positive, so zero or a negative result ends the
                            // day's segmentation. Each pass resumes at the crossing index, so the
                            // search always moves forward.
                            while ((bestIndexCheck = (currentIndex + IndexOfFirstThresholdCrossing(GetSubArray(askYield, currentIndex, askYield.Length - 1), thresholds[0]))) > currentIndex) {
                                int currentIndex2 = currentIndex;
                                // The segment start is the offset returned by
                                // IndexOfMostRecentExtreme within currentIndex..bestIndexCheck,
                                // added to the old search origin.
                                currentIndex += IndexOfMostRecentExtreme(GetSubArray(askYield, currentIndex, bestIndexCheck), thresholds[0]);
                                double yieldAtTheCurrentIndex = askYield[currentIndex];
                                // Moves the start back to the earliest index since the previous
                                // origin holding the same ask value, so a flat run at the extreme
                                // counts from its first tick. For asks 100, 101, 101, 101 with the
                                // extreme found at index 3, the start becomes index 1.
                                for (int j = currentIndex2; j < currentIndex; j++) {
                                    if (askYield[j] == yieldAtTheCurrentIndex) {
                                        currentIndex = j;
                                        break;
                                    }
                                }
                                // The start and end lists grow together and stay index-aligned.
                                // Each end becomes the next search origin, so segments follow one
                                // another without overlap.
                                startOfReversalList.Add(currentIndex);
                                endOfReversalList.Add(bestIndexCheck);
                                currentIndex = bestIndexCheck;
                            }
                            for (int k = 0; k < endOfReversalList.Count; k++) {
                                int startIndex2 = startOfReversalList[k];
                                int endIndex = endOfReversalList[k];

                                // The sign of the ask change over the segment picks the group; a
                                // change of exactly zero goes to the Separate group.
                                double askYieldDifference = askYield[endIndex] - askYield[startIndex2];

                                if (askYieldDifference > 0) {
                                    // Each change is a difference between the end and start values
                                    // of a volume column. The three lists receive, in order, the
                                    // total-volume, bid-volume and ask-volume change.
                                    double aggregateVolumeDelta = volume[endIndex] - volume[startIndex2];
                                    double aggregateBidVolumeDelta = bidVolume[endIndex] - bidVolume[startIndex2];
                                    double aggregateAskVolumeDelta = askVolume[endIndex] - askVolume[startIndex2];

                                    gatheredBidDeltas.Add(aggregateVolumeDelta);
                                    gatheredAskDeltas.Add(aggregateBidVolumeDelta);
                                    gatheredSignedVolumeDeltas.Add(aggregateAskVolumeDelta);
                                    // OLE dates count days, so the difference times 86,400 gives
                                    // seconds. For example, 0.0005 days becomes 43.2 seconds.
                                    gatheredTimePassed.Add((tsDateList[endIndex] - tsDateList[startIndex2]) * numOfSecondsInOneDay);

                                    totalRecordedIterations += 1.0;
                                } else {
                                    double aggregateVolumeDelta = volume[endIndex] - volume[startIndex2];
                                    double aggregateBidVolumeDelta = bidVolume[endIndex] - bidVolume[startIndex2];
                                    double aggregateAskVolumeDelta = askVolume[endIndex] - askVolume[startIndex2];

                                    // Same three volume changes and elapsed time as the rising
                                    // branch, stored in the Separate lists in the same order.
                                    gatheredSeparateBidDeltas.Add(aggregateVolumeDelta);
                                    gatheredSeparateAskDeltas.Add(aggregateBidVolumeDelta);
                                    gatheredSeparateSignedVolumeDeltas.Add(aggregateAskVolumeDelta);
                                    gatheredSeparateTimePassed.Add((tsDateList[endIndex] - tsDateList[startIndex2]) * numOfSecondsInOneDay);

                                    totalSeparateRecordedIterations += 1.0;
                                }
                            }
                        }
                    }
                }

                // Calculate the statistics
                double[] finalDelta = new double[0];
                // Each list is summarised as the 50th, 70th and 90th percentiles from
                // EmpiricalQuantiles, then its mean and standard deviation. This method has no
                // count check, so when one direction produced no segments the helpers receive
                // zero-length arrays.
                double[] quantilesToConsider = new double[] { 0.50, 0.70, 0.90 };

                double[] gatheredBidDeltasQuantiles = EmpiricalQuantiles(gatheredBidDeltas.ToArray(), quantilesToConsider);
                double[] gatheredBidDeltasMean = new double[] { Mean(gatheredBidDeltas.ToArray()) };
                double[] gatheredBidDeltasSD = new double[] { StandardDeviation(gatheredBidDeltas.ToArray()) };

                double[] gatheredBidDeltaSummary = JoinArrays(JoinArrays(gatheredBidDeltasQuantiles, gatheredBidDeltasMean), gatheredBidDeltasSD);

                double[] gatheredAskDeltasQuantiles = EmpiricalQuantiles(gatheredAskDeltas.ToArray(), quantilesToConsider);
                double[] gatheredAskDeltasMean = new double[] { Mean(gatheredAskDeltas.ToArray()) };
                double[] gatheredAskDeltasSD = new double[] { StandardDeviation(gatheredAskDeltas.ToArray()) };

                double[] gatheredAskDeltaSummary = JoinArrays(JoinArrays(gatheredAskDeltasQuantiles, gatheredAskDeltasMean), gatheredAskDeltasSD);

                double[] gatheredSignedVolQuantiles = EmpiricalQuantiles(gatheredSignedVolumeDeltas.ToArray(), quantilesToConsider);
                double[] gatheredSignedVolMean = new double[] { Mean(gatheredSignedVolumeDeltas.ToArray()) };
                double[] gatheredSignedVolSD = new double[] { StandardDeviation(gatheredSignedVolumeDeltas.ToArray()) };

                double[] gatheredSignedVolSummary = JoinArrays(JoinArrays(gatheredSignedVolQuantiles, gatheredSignedVolMean), gatheredSignedVolSD);

                double[] gatheredTimePassedQuantiles = EmpiricalQuantiles(gatheredTimePassed.ToArray(), quantilesToConsider);
                double[] gatheredTimePassedMean = new double[] { Mean(gatheredTimePassed.ToArray()) };
                double[] gatheredTimePassedSD = new double[] { StandardDeviation(gatheredTimePassed.ToArray()) };

                double[] gatheredTimePassedSummary = JoinArrays(JoinArrays(gatheredTimePassedQuantiles, gatheredTimePassedMean), gatheredTimePassedSD);

                double[] gatheredSepBidDeltasQuantiles = EmpiricalQuantiles(gatheredSeparateBidDeltas.ToArray(), quantilesToConsider);
                double[] gatheredSepBidDeltasMean = new double[] { Mean(gatheredSeparateBidDeltas.ToArray()) };
                double[] gatheredSepBidDeltasSD = new double[] { StandardDeviation(gatheredSeparateBidDeltas.ToArray()) };

                double[] gatheredSepBidDeltaSummary = JoinArrays(JoinArrays(gatheredSepBidDeltasQuantiles, gatheredSepBidDeltasMean), gatheredSepBidDeltasSD);

                double[] gatheredSepAskDeltasQuantiles = EmpiricalQuantiles(gatheredSeparateAskDeltas.ToArray(), quantilesToConsider);
                double[] gatheredSepAskDeltasMean = new double[] { Mean(gatheredSeparateAskDeltas.ToArray()) };
                double[] gatheredSepAskDeltasSD = new double[] { StandardDeviation(gatheredSeparateAskDeltas.ToArray()) };

                double[] gatheredSepAskDeltaSummary = JoinArrays(JoinArrays(gatheredSepAskDeltasQuantiles, gatheredSepAskDeltasMean), gatheredSepAskDeltasSD);

                double[] gatheredSepSignedVolQuantiles = EmpiricalQuantiles(gatheredSeparateSignedVolumeDeltas.ToArray(), quantilesToConsider);
                double[] gatheredSepSignedVolMean = new double[] { Mean(gatheredSeparateSignedVolumeDeltas.ToArray()) };
                double[] gatheredSepSignedVolSD = new double[] { StandardDeviation(gatheredSeparateSignedVolumeDeltas.ToArray()) };

                double[] gatheredSepSignedVolSummary = JoinArrays(JoinArrays(gatheredSepSignedVolQuantiles, gatheredSepSignedVolMean), gatheredSepSignedVolSD);

                double[] gatheredSepTimePassedQuantiles = EmpiricalQuantiles(gatheredSeparateTimePassed.ToArray(), quantilesToConsider);
                double[] gatheredSepTimePassedMean = new double[] { Mean(gatheredSeparateTimePassed.ToArray()) };
                double[] gatheredSepTimePassedSD = new double[] { StandardDeviation(gatheredSeparateTimePassed.ToArray()) };

                double[] gatheredSepTimePassedSummary = JoinArrays(JoinArrays(gatheredSepTimePassedQuantiles, gatheredSepTimePassedMean), gatheredSepTimePassedSD);

                // Summaries join in a fixed order: total volume, bid volume, ask volume, then
                // time. The non-rising side below uses the same order, so callers can read both
                // halves with one layout.
                double[] positiveStatisticsSummary = JoinArrays(JoinArrays(
                                                                    JoinArrays(gatheredBidDeltaSummary, gatheredAskDeltaSummary),
                                                                    gatheredSignedVolSummary), gatheredTimePassedSummary);
                double[] negativeStatisticsSummary = JoinArrays(JoinArrays(
                                                                    JoinArrays(gatheredSepBidDeltaSummary, gatheredSepAskDeltaSummary),
                                                                    gatheredSepSignedVolSummary), gatheredSepTimePassedSummary);

                double[] totalIterationsArray = new double[] { totalRecordedIterations };
                double[] totalSepIterationsArray = new double[] { totalSeparateRecordedIterations };

                // Row layout is rising summaries, rising count, then non-rising summaries and
                // count. If EmpiricalQuantiles returns one value per probability, each summary
                // holds 5 numbers and a row holds 4 * 5 + 1 + 4 * 5 + 1 = 42.
                finalDelta = JoinArrays(JoinArrays(positiveStatisticsSummary, totalIterationsArray),
                                        JoinArrays(negativeStatisticsSummary, totalSepIterationsArray));
                // Rows of 20 values or fewer are not added, which leaves a gap in the match
                // between result rows and movesInTicks.
                if (finalDelta.Length > 20) {
                    finalData.Add(finalDelta);
                }
            }

            // Each kept row describes one move size, and every row shares the layout built above.
            return finalData;
        }

        #endregion

        #region From TickDataVolumeByTickStatistics3 (started ~5/20/2014)

        public List<double[]> TickDataVolumeByTickStatistics3(DateTime startDate, DateTime endDate,
                                                        string yieldType, double[] movesInTicks) {
            // Same loading and segmentation as TickDataVolumeByTickStatistics2, but for run code
            // ES and with no split by direction. Every segment adds its total volume change and
            // elapsed time, and a move size yields a row only if at least one segment was found.
            csDatabaseRelated csd = new csDatabaseRelated();

            double[] thresholds = new double[3];
            int numOfParameters = thresholds.Length;

            // Same 7:20–14:00 window, built from each date's year, month and day.
            int startHourToUse = 7; int startMinuteToUse = 20;
            int endHourToUse = 14; int endMinuteToUse = 0;

            // Used to convert differences between OLE dates to seconds
            double numOfSecondsInOneDay = 24.0 * 60.0 * 60.0;

            List<string> runCodes = new List<string>();
            Dictionary<string, string> runCodeInitials = new Dictionary<string, string>();
            // Only ES is analysed; extra codes would each get their own entry through every stage
            // below.
            runCodes.Add("ES");
            foreach (string runCode in runCodes) {
                runCodeInitials.Add(runCode, csExchangeRules.TickFilesRunCodesToASARunCodeInitials(runCode));
            }

            List<DateTime> alreadyConsideredDates = new List<DateTime>();
            // Dates are compared without time, so endDate is included. A weekend startDate is
            // filtered by IsWeekDay; later steps come from csUtilities.NextWeekDay.
            for (DateTime analysisDate = startDate; analysisDate.Date <= endDate.Date;
                    analysisDate = csUtilities.NextWeekDay(analysisDate)) {
                if (csUtilities.IsWeekDay(analysisDate)) {
                    alreadyConsideredDates.Add(analysisDate);
                }
            }

            // Create a dictionary of tickers that will be used
            Dictionary<DateTime, Dictionary<string, string>> finalTickers = new Dictionary<DateTime, Dictionary<string, string>>();
            // Run codes starting with "CT" keep the bare code; others get the extension for the
            // month MostLiquidExpiryMonth picks for the date.
            foreach (DateTime analysisDate in alreadyConsideredDates) {
                Dictionary<string, string> analysisDateListOfTickers = new Dictionary<string, string>();
                foreach (string runCode in runCodes) {
                    String tickerExtension = "";
                    if (!runCode.StartsWith("CT")) {
                        DateTime mostLiquidMonth = csExchangeRules.MostLiquidExpiryMonth(runCode, analysisDate);
                        tickerExtension = csExchangeRules.DateToTickerExtension(mostLiquidMonth);
                    }
                    string ticker = runCode + tickerExtension;
                    if (!analysisDateListOfTickers.ContainsKey(runCode)) {
                        analysisDateListOfTickers.Add(runCode, ticker);
                    }
                }
                finalTickers.Add(analysisDate, analysisDateListOfTickers);
            }

            // Read the root directory of the files with tick data
            string pathToCheckFile = "S:\\Analytics\\Risk\\RiskAnalytics\\ElectronicTrading\\MathLibraryIni\\MathLibraryIni.txt";
            string pathToAppend = "";
            // The root folder is the trimmed first line of the configuration file and needs its
            // own trailing backslash. With no lines, the root is empty and the path is relative.
            List<string> fileContentsSoFar = csIO.ReadFile(pathToCheckFile);
            if (fileContentsSoFar.Count > 0) {
                pathToAppend = fileContentsSoFar[0].Trim();
            }

            Dictionary<string, Dictionary<DateTime, csTimeSeries>> tickerTSs = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();

            foreach (string runCode in runCodes) {
                Dictionary<DateTime, csTimeSeries> collectionOfExtractedData = new Dictionary<DateTime, csTimeSeries>();

                foreach (DateTime analysisDate in alreadyConsideredDates) {
                    string ticker = finalTickers[analysisDate][runCode];
                    string pathToAppendByDate = analysisDate.Year + @"\" + analysisDate.Month + @"\" + analysisDate.Day;

                    // Check if the appropriate file exists
                    string fullPath = pathToAppend + pathToAppendByDate + @"\" + ticker + ".txt";

                    // Missing files are skipped without error, so later loops see only days that
                    // loaded.
                    if (File.Exists(fullPath)) {
                        DateTime startTime = new DateTime(analysisDate.Year, analysisDate.Month, analysisDate.Day,
                                                                        startHourToUse, startMinuteToUse, 0);
                        DateTime endTime = new DateTime(analysisDate.Year, analysisDate.Month, analysisDate.Day,
                                                                        endHourToUse, endMinuteToUse, 0);

                        csTimeSeries collectedData = new csTimeSeries();
                        collectedData.LoadUsingSuppliedData(GetDataFromTickFiles(fullPath, analysisDate));
                        collectedData.LoadedUsingTickFiles = true;
                        // Window first, then tick size from windowed last prices, then one-tick
                        // quotes, then cumulative volume. The volume differences below are read
                        // from the series after this last step.
                        collectedData = collectedData.SelectRangeSeries(startTime, endTime, false);

                        double tickSize = GetTickSize(collectedData.GetYieldDataColumn("lastYield", false));
                        collectedData = collectedData.FillInTheoreticalOneTickSpreadBidAskQuotes(tickSize);
                        collectedData = collectedData.SwitchToCumulativeVolume();
                        collectionOfExtractedData.Add(analysisDate, collectedData);
                    }
                }

                // Keyed by run code, so each later loop variable named ticker holds a run code,
                // not a dated ticker.
                tickerTSs.Add(runCode, collectionOfExtractedData);
            }

            Dictionary<string, Dictionary<DateTime, List<double[]>>> tickerDataToUse = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> tickerTickSizes = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> tickerRoundTrip = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();

            foreach (string ticker in tickerTSs.Keys) {
                Dictionary<DateTime, List<double[]>> tsCollected = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> tickSizeCollected = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> roundTripCollected = new Dictionary<DateTime, List<csDummyTrade>>();

                Dictionary<DateTime, csTimeSeries> tickerTS = tickerTSs[ticker];
                foreach (DateTime day in tickerTS.Keys) {
                    csTimeSeries ts = tickerTS[day];

                    // Column positions 0–7 here must match the reads in the per-move loop: dates,
                    // bid, ask, last, volume, bid volume, ask volume, ask minus bid volume.
                    List<double[]> wrapper = new List<double[]>();
                    double[] tsDateList = ts.GetDateColumnAsDoubles(false);
                    double[] bidYield = ts.GetYieldDataColumn("BIDYIELD", false);
                    double[] askYield = ts.GetYieldDataColumn("ASKYIELD", false);
                    double[] lastYield = ts.GetYieldDataColumn("LASTYIELD", false);
                    double[] volume = ts.GetYieldDataColumn("VOLUME", false);
                    double[] bidVolume = ts.GetYieldDataColumn("BIDVOLUME", false);
                    double[] askVolume = ts.GetYieldDataColumn("ASKVOLUME", false);
                    double[] signedVolume = AddArrays(askVolume, MultiplyArray(bidVolume, -1.0));

                    wrapper.Add(tsDateList);
                    wrapper.Add(bidYield);
                    wrapper.Add(askYield);
                    wrapper.Add(lastYield);
                    wrapper.Add(volume);
                    wrapper.Add(bidVolume);
                    wrapper.Add(askVolume);
                    wrapper.Add(signedVolume);

                    tsCollected.Add(day, wrapper);
                    // The threshold's tick size is recomputed from the processed LASTYIELD column.
                    tickSizeCollected.Add(day, GetTickSize(lastYield));

                    roundTripCollected.Add(day, new List<csDummyTrade>());
                }
                tickerDataToUse.Add(ticker, tsCollected);
                tickerTickSizes.Add(ticker, tickSizeCollected);
                tickerRoundTrip.Add(ticker, roundTripCollected);
            }

            List<double[]> finalData = new List<double[]>();

            // Lists and the count restart for each move size, so each row covers exactly one entry
            // of movesInTicks.
            foreach (double gatheredTick in movesInTicks) {

                List<double> gatheredTicksMoved = new List<double>();
                List<double> gatheredTimePassed = new List<double>();
                double totalRecordedIterations = 0;

                foreach (string ticker in tickerDataToUse.Keys) {
                    Dictionary<DateTime, List<double[]>> tickerDataGrouped = tickerDataToUse[ticker];
                    Dictionary<DateTime, double> tickerTickSizeGrouped = tickerTickSizes[ticker];
                    Dictionary<DateTime, List<csDummyTrade>> roundTripDictionary = tickerRoundTrip[ticker];
                    foreach (DateTime day in tickerDataGrouped.Keys) {
                        List<double[]> dailyData = tickerDataGrouped[day];
                        double tickSize = tickerTickSizeGrouped[day];

                        double[] tsDateList = dailyData[0];
                        double[] bidYield = dailyData[1];
                        double[] askYield = dailyData[2];
                        double[] lastYield = dailyData[3];
                        double[] volume = dailyData[4];
                        double[] bidVolume = dailyData[5];
                        double[] askVolume = dailyData[6];
                        double[] signedVolume = dailyData[7];

                        DateTime[] actualDates = new DateTime[tsDateList.Length];
                        for (int a = 0; a < tsDateList.Length; a++) {
                            actualDates[a] = DateTime.FromOADate(tsDateList[a]);
                        }

                        // For a 1-tick move with tickSize 0.25, the threshold is 0.5 * 0.25 =
                        // 0.125, half a tick.
                        thresholds[0] = (gatheredTick - 0.5) * tickSize;

                        if (lastYield.Length != 0) {
                            List<int> startOfReversalList = new List<int>();
                            List<int> endOfReversalList = new List<int>();

                            int currentIndex = 0;
                            int bestIndexCheck = 0;
                            // Same forward segmentation as in TickDataVolumeByTickStatistics2. The
                            // loop ends once the crossing offset is no longer positive, and each
                            // new search starts at the previous crossing.
                            while ((bestIndexCheck = (currentIndex + IndexOfFirstThresholdCrossing(GetSubArray(askYield, currentIndex, askYield.Length - 1), thresholds[0]))) > currentIndex) {
                                int currentIndex2 = currentIndex;
                                currentIndex += IndexOfMostRecentExtreme(GetSubArray(askYield, currentIndex, bestIndexCheck), thresholds[0]);
                                double yieldAtTheCurrentIndex = askYield[currentIndex];
                                // Pulls the start back to the first earlier index since the last
                                // origin with the same ask value, so a flat extreme counts from
                                // its first tick.
                                for (int j = currentIndex2; j < currentIndex; j++) {
                                    if (askYield[j] == yieldAtTheCurrentIndex) {
                                        currentIndex = j;
                                        break;
                                    }
                                }
                                startOfReversalList.Add(currentIndex);
                                endOfReversalList.Add(bestIndexCheck);
                                currentIndex = bestIndexCheck;
                            }
                            // Every segment is used here whatever the direction of the ask change.
                            for (int k = 0; k < endOfReversalList.Count; k++) {
                                int startIndex2 = startOfReversalList[k];
                                int endIndex = endOfReversalList[k];

                                // Despite the list's name, this stores the change in total volume
                                // over the segment, not a tick count.
                                double volumeDelta = volume[endIndex] - volume[startIndex2];
                                gatheredTicksMoved.Add(volumeDelta);

                                // Elapsed time in seconds; an OLE difference of 0.001 days gives
                                // 86.4 seconds.
                                double consideredTimePassed = (tsDateList[endIndex] - tsDateList[startIndex2]) * numOfSecondsInOneDay;
                                gatheredTimePassed.Add(consideredTimePassed);

                                totalRecordedIterations += 1.0;
                            }
                        }
                    }
                }

                // Calculate the statistics
                double[] finalDelta = new double[0];
                double[] quantilesToConsider = new double[] { 0.50, 0.70, 0.90 };

                // The count guard means a move size with no segments yields no row, so the
                // statistics helpers never receive empty arrays in this method.
                if (gatheredTicksMoved.Count > 0) {
                    double[] gatheredBidDeltasQuantiles = EmpiricalQuantiles(gatheredTicksMoved.ToArray(), quantilesToConsider);
                    double[] gatheredBidDeltasMean = new double[] { Mean(gatheredTicksMoved.ToArray()) };
                    double[] gatheredBidDeltasSD = new double[] { StandardDeviation(gatheredTicksMoved.ToArray()) };

                    double[] gatheredBidDeltaSummary = JoinArrays(JoinArrays(gatheredBidDeltasQuantiles, gatheredBidDeltasMean), gatheredBidDeltasSD);

                    double[] gatheredTimePassedQuantiles = EmpiricalQuantiles(gatheredTimePassed.ToArray(), quantilesToConsider);
                    double[] gatheredTimePassedMean = new double[] { Mean(gatheredTimePassed.ToArray()) };
                    double[] gatheredTimePassedSD = new double[] { StandardDeviation(gatheredTimePassed.ToArray()) };

                    double[] gatheredTimePassedSummary = JoinArrays(JoinArrays(gatheredTimePassedQuantiles, gatheredTimePassedMean), gatheredTimePassedSD);

                    // Row layout is the volume summary (three quantiles, mean, standard
                    // deviation), then the same five values for time, then the segment count: 11
                    // values if EmpiricalQuantiles returns one per probability.
                    double[] statisticsSummary = JoinArrays(gatheredBidDeltaSummary, gatheredTimePassedSummary);

                    double[] totalIterationsArray = new double[] { totalRecordedIterations };

                    finalDelta = JoinArrays(statisticsSummary, totalIterationsArray);
                    // Rows of 5 values or fewer are not added, so result positions can drift from
                    // movesInTicks.
                    if (finalDelta.Length > 5) {
                        finalData.Add(finalDelta);
                    }
                }
            }

            // Each returned row corresponds to one move size that produced at least one segment.
            return finalData;
        }

        #endregion

        #endregion
    }
}
