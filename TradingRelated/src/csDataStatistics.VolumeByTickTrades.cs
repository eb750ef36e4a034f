/*
 * For each weekday in a date range and each listed instrument, this code measures how much volume
 * trades, and how long it takes, while the ask moves by a fixed number of ticks inside a 07:20 to
 * 14:00 session. For each day it resolves a contract name from the most liquid expiry and reads a
 * tick file from a root folder named in an ini file. It trims that series to the session, fills in
 * one-tick bid/ask quotes and switches it to cumulative volume. The ask column is then cut into
 * back-to-back segments at crossings of a 3.5-tick threshold. The volume and duration differences
 * of each segment are pooled across all days into a group where the ask rose and a group where it
 * did not. The method returns quantiles, mean and standard deviation of each pooled list, plus the
 * segment count of each group, as one flat array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.IO;
using DataAccess;
using QLNet;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace TradingRelated
{
    public partial class csDataStatistics : csStatisticsMath
    {
        /// <summary>
        /// Only the calendar part of startDate and endDate limits the day loop, and each day's
        /// session bounds are rebuilt from that calendar date. Days without a tick file are skipped
        /// without notice, so missing files or an empty range leave every pooled list empty.
        /// </summary>
        public double[] TickDataVolumeByTickStatistics2(DateTime startDate, DateTime endDate, string yieldType)
        {
            csDatabaseRelated objDatabase = new csDatabaseRelated();
            // results is reused on each day to hold three tick-multiple thresholds, and only
            // results[0] drives the segmentation below.
            double[] results = new double[3];
            int end = results.Length;
            // Session window 07:20 to 14:00, applied to each day when its series is trimmed.
            int startHour = 7;
            int startMinute =20;
            int endHour = 14;
            int endMinute = 0;
            // 86400 seconds per day; differences of OLE Automation date values are in days, so
            // multiplying by this gives seconds.
            double secondsInADay = 60.0 * 60.0 * 24.0;
            List<string> instrumentList = new List<string>();
            Dictionary<string, string> instrumentNamesDic = new Dictionary<string, string>();
            // The list holds only ZN, so every per-instrument dictionary below has a single key.
            instrumentList.Add("ZN");
            foreach (string instrument in instrumentList)
            {
                instrumentNamesDic.Add(instrument, csExchangeRules.TickFilesRunCodesToASARunCodeInitials(instrument));
            }
            List<DateTime> dateList = new List<DateTime>();
            // The loop steps with NextWeekDay. The IsWeekDay check is there for the first value,
            // which is startDate itself and may fall on a weekend.
            for (DateTime day = startDate; day.Date <= endDate.Date; day = csUtilities.NextWeekDay(day))
            {
                if (csUtilities.IsWeekDay(day))
                {
                    dateList.Add(day);
                }
            }
            // Filled for every date in dateList and every instrument, so the lookup by date and
            // instrument in the loading loop always finds an entry.
            Dictionary<DateTime, Dictionary<string, string>> instrumentToInstrumentNamesDateDic = new Dictionary<DateTime, Dictionary<string, string>>();
            foreach (DateTime date in dateList)
            {
                Dictionary<string, string> instrumentToInstrumentNamesDic = new Dictionary<string, string>();
                foreach (string instrument in instrumentList)
                {
                    // Instruments whose code starts with CT keep the bare code. The others get a
                    // contract suffix from the month judged most liquid on that date, so the file
                    // name can change across a roll.
                    string tickerExtension = "";
                    if (instrument.StartsWith("CT") == false)
                    {
                        DateTime mostLiquidExpiryMonth = csExchangeRules.MostLiquidExpiryMonth(instrument, date);
                        tickerExtension = csExchangeRules.DateToTickerExtension(mostLiquidExpiryMonth);
                    }
                    string tempInstrument = instrument + tickerExtension;
                    if (instrumentToInstrumentNamesDic.ContainsKey(instrument) == false)
                    {
                        instrumentToInstrumentNamesDic.Add(instrument, tempInstrument);
                    }
                }
                instrumentToInstrumentNamesDateDic.Add(date, instrumentToInstrumentNamesDic);
            }
            string filePathFile = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";
            string commonFilePath = "";
            // The first line of this file, trimmed, is the root folder for tick files. If the file
            // has no lines, the root is left empty.
            List<string> tempIni = csIO.ReadFile(filePathFile);
            if (tempIni.Count > 0)
            {
                commonFilePath = tempIni[0].Trim();
            }
            Dictionary<string, Dictionary<DateTime, csTimeSeries>> instrumentDateToTimeSeriesDic = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            foreach (string instrument in instrumentList)
            {
                Dictionary<DateTime, csTimeSeries> timeSeriesDic = new Dictionary<DateTime, csTimeSeries>(); ;
                foreach (DateTime date in dateList)
                {
                    string tempInstrument = instrumentToInstrumentNamesDateDic[date][instrument];
                    // Month and day are not zero-padded, so month 3 and day 5 give a folder path
                    // ending in \3\5 rather than \03\05.
                    string filesPath = date.Year + @"\" + date.Month + @"\" + date.Day;
                    string fileNamePath = commonFilePath + filesPath + @"\" + tempInstrument + ".txt";
                    // Dates with no file get no key in timeSeriesDic, so they take no part in any
                    // later step.
                    if (File.Exists(fileNamePath))
                    {
                        DateTime sessionStart = new DateTime();
                        DateTime sessionEnd = new DateTime();
                        sessionStart = new DateTime(date.Year, date.Month, date.Day, startHour, startMinute, 00);
                        sessionEnd = new DateTime(date.Year, date.Month, date.Day, endHour, endMinute, 00);
                        csTimeSeries timeSeries = new csTimeSeries();
                        timeSeries.LoadUsingSuppliedData(GetDataFromTickFiles(fileNamePath, date));
                        timeSeries.LoadedUsingTickFiles = true;
                        // The series is trimmed to the session before the tick size is estimated,
                        // so the estimate and the filled quotes come only from session ticks.
                        timeSeries = timeSeries.SelectRangeSeries(sessionStart, sessionEnd, false);
                        double tickSize = GetTickSize(timeSeries.GetYieldDataColumn("lastYield", false));
                        timeSeries = timeSeries.FillInTheoreticalOneTickSpreadBidAskQuotes(tickSize);
                        // Volumes are made cumulative here. The segment statistics below rely on
                        // this, since they take a plain difference of a volume column between two
                        // indices.
                        timeSeries = timeSeries.SwitchToCumulativeVolume();
                        timeSeriesDic.Add(date, timeSeries);
                    }
                }
                instrumentDateToTimeSeriesDic.Add(instrument, timeSeriesDic);
            }
            Dictionary<string, Dictionary<DateTime, List<double[]>>> instrumentDateToDataDic = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> instrumentDateToTickSize = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> instrumentDateToTradesDic = new Dictionary<string,Dictionary<DateTime,List<csDummyTrade>>>();
            foreach (string instrument in instrumentDateToTimeSeriesDic.Keys)
            {
                Dictionary<DateTime, List<double[]>> dateToDataDic = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> dateToTickSizeDic = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> dateToTradesDic = new Dictionary<DateTime,List<csDummyTrade>>();
                Dictionary<DateTime, csTimeSeries> tempTimeSeries = instrumentDateToTimeSeriesDic[instrument];
                foreach (DateTime date in tempTimeSeries.Keys)
                {
                    csTimeSeries timeSeries = tempTimeSeries[date];
                    // The column order in data is fixed: 0 dates, 1 bid, 2 ask, 3 last, 4 volume,
                    // 5 bid volume, 6 ask volume, 7 ask minus bid volume. The index reads in the
                    // segment loop depend on this order.
                    List<double[]> data = new List<double[]>();
                    //GetData
                    double[] dates = timeSeries.GetDateColumnAsDoubles(false);
                    double[] bidYield = timeSeries.GetYieldDataColumn("BIDYIELD", false);
                    double[] askYield = timeSeries.GetYieldDataColumn("ASKYIELD", false);
                    double[] lastYield = timeSeries.GetYieldDataColumn("LASTYIELD", false);
                    double[] volume = timeSeries.GetYieldDataColumn("VOLUME", false);
                    double[] bidVolume = timeSeries.GetYieldDataColumn("BIDVOLUME", false);
                    double[] offerVolume = timeSeries.GetYieldDataColumn("ASKVOLUME", false);
                    // Ask volume minus bid volume; for example 500 and 300 give 200.
                    double[] netVolume = AddArrays(offerVolume, MultiplyArray(bidVolume, -1));
                    //GetData
                    data.Add(dates);
                    data.Add(bidYield);
                    data.Add(askYield);
                    data.Add(lastYield);
                    data.Add(volume);
                    data.Add(bidVolume);
                    data.Add(offerVolume);
                    data.Add(netVolume);
                    dateToDataDic.Add(date, data);
                    // The tick size is computed again from the LASTYIELD column and stored per
                    // date, so the thresholds below are scaled separately for each day.
                    dateToTickSizeDic.Add(date, GetTickSize(lastYield));
                    dateToTradesDic.Add(date,new List<csDummyTrade>());
                }
                instrumentDateToDataDic.Add(instrument, dateToDataDic);
                instrumentDateToTickSize.Add(instrument, dateToTickSizeDic);
                instrumentDateToTradesDic.Add(instrument, dateToTradesDic);
            }
            // These lists are pooled across all days and instruments. The first four collect
            // segments where the ask rose, and the next four collect segments where it did not.
            // totalNumberOfEvents and totalNumberOfVolume count the segments in each group.
            List<double> allSellVolumesByNumTradesDataPoints = new List<double>();
            List<double> allBuyVolumesByNumTradesDataPoints = new List<double>();
            List<double> allNetVolumesByNumTradesDataPoints = new List<double>();
            List<double> allTimeTakenTillVolumeEvent = new List<double>();
            double totalNumberOfEvents=0;
            List<double> allSellVolumesBySizeDataPoints = new List<double>();
            List<double> allBuyVolumesBySizeDataPoints = new List<double>();
            List<double> allNetVolumesBySizeDataPoints = new List<double>();
            List<double> allTimeTakenToCompleteVolume = new List<double>();
            double totalNumberOfVolume = 0;
            foreach (string instrument in instrumentDateToDataDic.Keys)
            {
                Dictionary<DateTime, List<double[]>> tempInstrumentDic = instrumentDateToDataDic[instrument];
                Dictionary<DateTime, double> tempTicksDic = instrumentDateToTickSize[instrument];
                Dictionary<DateTime, List<csDummyTrade>> tempTradesDic = instrumentDateToTradesDic[instrument];
                #region FormingTrades
                foreach (DateTime date in tempInstrumentDic.Keys)
                {
                    List<double[]> instrumentInfo = tempInstrumentDic[date];
                    double tick=tempTicksDic[date];
                    double[] timeSeriesDate = instrumentInfo[0];
                    double[] timeSeriesBidYields = instrumentInfo[1];
                    double[] timeSeriesAskYields = instrumentInfo[2];
                    double[] timeSeriesLastYields=instrumentInfo[3];
                    double[] timeSeriesVolume = instrumentInfo[4];
                    double[] timeSeriesBidVolume =instrumentInfo[5];
                    double[] timeSeriesAskVolume = instrumentInfo[6];
                    double[] timeSeriesNetVolume = instrumentInfo[7];
                    DateTime[] timeSeriesTimestamp = new DateTime[timeSeriesDate.Length];
                    for (int i = 0; i < timeSeriesDate.Length; i++)
                    {
                        timeSeriesTimestamp[i] = DateTime.FromOADate(timeSeriesDate[i]);
                    }
                    // Thresholds in yield units as multiples of the day's tick; with a tick of
                    // 0.01, results[0] is 0.035.
                    results[0] = 3.5 * tick;
                    results[1] = 4.5 * tick;
                    results[2] = 19.5 * tick;
                    // A day whose session holds no ticks produces no segments.
                    if (timeSeriesLastYields.Length > 0)
                    {
                        List<int> lowersPositionsVector = new List<int>();
                        List<int> uppersPositionsVector = new List<int>();
                        int referenceIndex = 0;
                        int currentIndex = 0;
                        // currentIndex equals referenceIndex at the top of every pass: both start
                        // at 0, and each pass ends by setting referenceIndex to currentIndex. So
                        // currentIndex becomes referenceIndex plus the offset at which the ask,
                        // scanned from referenceIndex, first crosses results[0]. The loop stops
                        // once that offset is zero or negative.
                        while ((currentIndex = (currentIndex + IndexOfFirstThresholdCrossing(GetSubArray(timeSeriesAskYields, referenceIndex, timeSeriesAskYields.Length - 1), results[0]))) > referenceIndex)
                        {
                            int tempStart = referenceIndex;
                            double price = timeSeriesAskYields[tempStart];
                            // The move start is moved forward to the most recent extreme within
                            // the segment. The pullback below then moves it back to the earliest
                            // earlier tick at the extreme's ask price, so flat stretches
                            // at the extreme price count as part of the move.
                            referenceIndex = referenceIndex + IndexOfMostRecentExtreme(GetSubArray(timeSeriesAskYields, referenceIndex, currentIndex), results[0]);
                            price = timeSeriesAskYields[referenceIndex];
                            // Only indices before the new referenceIndex are scanned. If none of
                            // them matches price, the extreme index is kept.
                            for (int i = tempStart; i < referenceIndex; i++)
                            {
                                // The match uses exact equality on doubles, so only an identical
                                // ask value moves the start back.
                                if (timeSeriesAskYields[i] == price)
                                {
                                    referenceIndex = i;
                                    break;
                                }
                            }
                            // Each pass records one segment from lower to upper bound. The next
                            // search begins at this segment's crossing index, so segments share
                            // their end points.
                            lowersPositionsVector.Add(referenceIndex);
                            uppersPositionsVector.Add(currentIndex);
                            referenceIndex = currentIndex;
                        }
                        //Now come up with stats
                        for (int indexCounter = 0; indexCounter < uppersPositionsVector.Count; indexCounter++)
                        {
                            int technicalLowerBound = lowersPositionsVector[indexCounter];
                            int technicalUpperBound = uppersPositionsVector[indexCounter];
                            // The sign of the ask change splits the groups. A rise goes to the
                            // ByNumTrades lists, while a fall or an unchanged ask goes to the
                            // BySize lists. For example, an ask of 2.150 at the lower bound and
                            // 2.185 at the upper bound gives +0.035, which lands in the first
                            // group.
                            double primaryDifference = (timeSeriesAskYields[technicalUpperBound] - timeSeriesAskYields[technicalLowerBound]);
                            if (primaryDifference>0)
                            {
                                // Each list gets one column's difference between the two bounds:
                                // the Buy list takes VOLUME, Sell takes BIDVOLUME and Net takes
                                // ASKVOLUME. For example, cumulative volume of 1200 at the lower
                                // bound and 1500 at the upper adds 300.
                                allBuyVolumesByNumTradesDataPoints.Add( ( timeSeriesVolume[technicalUpperBound] - timeSeriesVolume[technicalLowerBound]));
                                allSellVolumesByNumTradesDataPoints.Add(( timeSeriesBidVolume[technicalUpperBound] - timeSeriesBidVolume[technicalLowerBound]));
                                allNetVolumesByNumTradesDataPoints.Add(( timeSeriesAskVolume[technicalUpperBound] - timeSeriesAskVolume[technicalLowerBound]));
                                // For example, a date gap of 0.0005 days times 86400 gives 43.2
                                // seconds.
                                allTimeTakenTillVolumeEvent.Add((timeSeriesDate[technicalUpperBound] - timeSeriesDate[technicalLowerBound]) * secondsInADay);
                                totalNumberOfEvents+=1;
                            }
                            else
                            {
                                // The same column differences and duration as the first group,
                                // pooled here for segments whose ask did not rise.
                                allBuyVolumesBySizeDataPoints.Add((timeSeriesVolume[technicalUpperBound] - timeSeriesVolume[technicalLowerBound]));
                                allSellVolumesBySizeDataPoints.Add((timeSeriesBidVolume[technicalUpperBound] - timeSeriesBidVolume[technicalLowerBound]));
                                allNetVolumesBySizeDataPoints.Add((timeSeriesAskVolume[technicalUpperBound] - timeSeriesAskVolume[technicalLowerBound]));
                                allTimeTakenToCompleteVolume.Add((timeSeriesDate[technicalUpperBound] - timeSeriesDate[technicalLowerBound]) * secondsInADay);
                                totalNumberOfVolume+=1;
                            }
                        }
                    }
                }
                #endregion
            }
            #region FormingStats
            // This initial ten-slot array is replaced by the joined result before it is returned.
            double[] tempResults = new double[10];
            // The probabilities 0.5, 0.7 and 0.9 are used for the quantiles of every pooled list.
            double[] stats=new double[]{0.5,0.7,0.9};
            double[] buyVolumesByNumTradesMainStatistics = EmpiricalQuantiles(allBuyVolumesByNumTradesDataPoints.ToArray(), stats);
            double[] buyVolumesByNumTradesMeanStdDev = new double[] { Mean(allBuyVolumesByNumTradesDataPoints.ToArray()) };
            double[] buyVolumesByNumTradesVarStdDev = new double[] { StandardDeviation(allBuyVolumesByNumTradesDataPoints.ToArray()) };
            // Each list yields a block of its quantiles, then its mean, then its standard
            // deviation. With one quantile per probability that is five values per block.
            double[] buyVolumesByNumTradesStatistics = JoinArrays(JoinArrays(buyVolumesByNumTradesMainStatistics, buyVolumesByNumTradesMeanStdDev), buyVolumesByNumTradesVarStdDev);
            double[] sellVolumesByNumTradesMainStatistics = EmpiricalQuantiles(allSellVolumesByNumTradesDataPoints.ToArray(), stats);
            double[] sellVolumesByNumTradesMeanStdDev = new double[] { Mean(allSellVolumesByNumTradesDataPoints.ToArray()) };
            double[] sellVolumesByNumTradesVarStdDev = new double[] { StandardDeviation(allSellVolumesByNumTradesDataPoints.ToArray()) };
            double[] sellVolumesByNumTradesStatistics = JoinArrays(JoinArrays(sellVolumesByNumTradesMainStatistics, sellVolumesByNumTradesMeanStdDev), sellVolumesByNumTradesVarStdDev);
            double[] netVolumesByNumTradesMainStatistics = EmpiricalQuantiles(allNetVolumesByNumTradesDataPoints.ToArray(), stats);
            double[] netVolumesByNumTradesMeanStdDev = new double[] { Mean(allNetVolumesByNumTradesDataPoints.ToArray()) };
            double[] netVolumesByNumTradesVarStdDev = new double[] { StandardDeviation(allNetVolumesByNumTradesDataPoints.ToArray()) };
            double[] netVolumesByNumTradesStatistics = JoinArrays(JoinArrays(netVolumesByNumTradesMainStatistics, netVolumesByNumTradesMeanStdDev), netVolumesByNumTradesVarStdDev);
            double[] timeTakenTillVolumeEventMainStatistics = EmpiricalQuantiles(allTimeTakenTillVolumeEvent.ToArray(), stats);
            double[] timeTakenTillVolumeEventMeanStdDev = new double[] { Mean(allTimeTakenTillVolumeEvent.ToArray()) };
            double[] timeTakenTillVolumeEventVarStdDev = new double[] { StandardDeviation(allTimeTakenTillVolumeEvent.ToArray()) };
            double[] timeTakenTillVolumeEventStatistics = JoinArrays(JoinArrays(timeTakenTillVolumeEventMainStatistics, timeTakenTillVolumeEventMeanStdDev), timeTakenTillVolumeEventVarStdDev);
            double[] buyVolumesBySizeMainStatistics = EmpiricalQuantiles(allBuyVolumesBySizeDataPoints.ToArray(), stats);
            double[] buyVolumesBySizeMeanStdDev = new double[] { Mean(allBuyVolumesBySizeDataPoints.ToArray()) };
            double[] buyVolumesBySizeVarStdDev = new double[] { StandardDeviation(allBuyVolumesBySizeDataPoints.ToArray()) };
            double[] buyVolumesBySizeStatistics = JoinArrays(JoinArrays(buyVolumesBySizeMainStatistics, buyVolumesBySizeMeanStdDev), buyVolumesBySizeVarStdDev);
            double[] sellVolumesBySizeMainStatistics = EmpiricalQuantiles(allSellVolumesBySizeDataPoints.ToArray(), stats);
            double[] sellVolumesBySizeMeanStdDev = new double[] { Mean(allSellVolumesBySizeDataPoints.ToArray()) };
            double[] sellVolumesBySizeVarStdDev = new double[] { StandardDeviation(allSellVolumesBySizeDataPoints.ToArray()) };
            double[] sellVolumesBySizeStatistics = JoinArrays(JoinArrays(sellVolumesBySizeMainStatistics, sellVolumesBySizeMeanStdDev), sellVolumesBySizeVarStdDev);
            double[] netVolumesBySizeMainStatistics = EmpiricalQuantiles(allNetVolumesBySizeDataPoints.ToArray(), stats);
            double[] netVolumesBySizeMeanStdDev = new double[] { Mean(allNetVolumesBySizeDataPoints.ToArray()) };
            double[] netVolumesBySizeVarStdDev = new double[] { StandardDeviation(allNetVolumesBySizeDataPoints.ToArray()) };
            double[] netVolumesBySizeStatistics = JoinArrays(JoinArrays(netVolumesBySizeMainStatistics, netVolumesBySizeMeanStdDev), netVolumesBySizeVarStdDev);
            double[] timeTakenToCompleteVolumeMainStatistics = EmpiricalQuantiles(allTimeTakenToCompleteVolume.ToArray(), stats);
            double[] timeTakenToCompleteVolumeMeanStdDev = new double[] { Mean(allTimeTakenToCompleteVolume.ToArray()) };
            double[] timeTakenToCompleteVolumeVarStdDev = new double[] { StandardDeviation(allTimeTakenToCompleteVolume.ToArray()) };
            double[] timeTakenToCompleteVolumeStatistics = JoinArrays(JoinArrays(timeTakenToCompleteVolumeMainStatistics, timeTakenToCompleteVolumeMeanStdDev), timeTakenToCompleteVolumeVarStdDev);
            // Pairs the total-volume block with the bid-volume block for the rising group; the
            // next line pairs ask volume with duration.
            double[] buyVolumesByNumTradesTogether = JoinArrays(buyVolumesByNumTradesStatistics, sellVolumesByNumTradesStatistics);
            double[] otherstatsTogether = JoinArrays(netVolumesByNumTradesStatistics, timeTakenTillVolumeEventStatistics);
            // The same pairing as the two lines above, for the group where the ask did not rise.
            double[] buyVolumesByVolumeTogether = JoinArrays(buyVolumesBySizeStatistics, sellVolumesBySizeStatistics);
            double[] otherstatsTogether2 = JoinArrays(netVolumesBySizeStatistics, timeTakenToCompleteVolumeStatistics);
            double[] numByTradesOrVolume = new double[] { totalNumberOfEvents };
            double[] numByTradesOrVolume2 = new double[] { totalNumberOfVolume };
            // The nesting fixes the layout: the rising group's volume, bid-volume, ask-volume and
            // duration blocks, then its segment count, followed by the same four blocks and count
            // for the other group. With five-value blocks that is 21 plus 21, or 42 values.
            tempResults = JoinArrays(JoinArrays(JoinArrays(buyVolumesByNumTradesTogether, otherstatsTogether), numByTradesOrVolume), JoinArrays(JoinArrays(buyVolumesByVolumeTogether, otherstatsTogether2), numByTradesOrVolume2));
            #endregion
            return tempResults;
        }
    }
}
