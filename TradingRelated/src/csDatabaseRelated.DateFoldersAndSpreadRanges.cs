/*
 * Gathers maintenance routines for price-history data. One builds a list of two-leg futures
 * spreads, cuts bond-future legs to two characters, drops duplicate leg pairs, asks
 * GetSpreadAverageRanges for 20 range buckets per pair and writes each all-positive result to a
 * text file, first copying any existing file aside. Two static helpers convert between dated
 * folders and DateTime values: one reads a year, month and day from a backslash path, the other
 * creates one folder per calendar day. Another routine walks weekly windows of one-minute closes
 * and writes per-week counts of tops and bottoms to a CSV file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using QLNet;

namespace TradingRelated
{
    public partial class csDatabaseRelated : csStatisticsMath
    {
        /// <summary>
        /// Failures at every stage are swallowed. A pair whose range lookup throws, or whose file
        /// cannot be written, is skipped without any signal to the caller, and the remaining pairs
        /// are still processed.
        /// </summary>
        public void PopulateSpreadAverageRangesFiles()
        {
            string initialIsolatedRangesPath = "";
            string updatedIsolatedRangesPath = "";
            csExchangeRules exchangeRules = new csExchangeRules();
            DateTime startDate = DateTime.Today.AddDays(-14), endDate = DateTime.Today;
            int timeBucketsCount = 20;
            ArrayList spreads = new ArrayList();
            // The two arrays are read in step by index, so pair i is legOnes[i] with legTwos[i].
            // Both hold 20 entries and must stay the same length, or the loop below reads past the
            // end of the shorter one.
            string[] legOnes = {"CT2A", "CT2A", "CT2A", "CT3A", "CT3A", "CT5A", "CT5A", "CT5A"
                                   , "CT5A", "CT5A", "TY1", "TY2", "CT10A", "CT10A", "US1", "US2"
                                   , "ED2", "ED4", "ED6", "ED4"};
            string[] legTwos = {"CT3A", "CT5A", "ED4", "CT5A", "ED6", "CT7A", "TY1", "TY2",
                                   "CT10A", "ED8", "CT10A", "CT10A", "US1", "US2", "CT30A", "CT30A"
                                  , "ED4", "ED6", "ED8", "ED8" };
            for (int i = 0; i < legOnes.Length; i++)
            {
                string[] spread = { legOnes[i], legTwos[i] };
                spreads.Add(spread);
            }

            ArrayList uniqueBaseManipulations = new ArrayList();
            foreach (string[] spread in spreads)
            {
                //Manipulation.
                string[] unique = new string[spread.Length];
                for (int i = 0; i < spread.Length; i++)
                {
                    // Bond-future legs keep only their first two characters, so contract numbers
                    // are dropped. If TY1 and TY2 both qualify, CT5A/TY1 and CT5A/TY2 become the
                    // same CT5A/TY pair.
                    if (exchangeRules.IsTreasuryBondFuture(spread[i]))
                    {
                        unique[i] = spread[i].Substring(0, 2);
                    }
                    else
                    {
                        unique[i] = spread[i];
                    }
                }
                // Reset to true for each kept pair and cleared on any leg mismatch, so after the
                // loop it is true only when an identical pair was already kept. On an empty list
                // the loop never runs, which is why the Count == 0 test is needed to add the first
                // pair.
                bool stringSameButAdditionalBreak = true;
                foreach (string[] u in uniqueBaseManipulations)
                {
                    stringSameButAdditionalBreak = true;
                    for (int i = 0; i < spread.Length; i++)
                    {
                        if (unique[i] != u[i])
                        {
                            //Clear the variable.
                            stringSameButAdditionalBreak = false;
                        }
                    }
                    if (stringSameButAdditionalBreak)
                    {
                        break;
                    }
                }
                if (!stringSameButAdditionalBreak || uniqueBaseManipulations.Count == 0)
                {
                    uniqueBaseManipulations.Add(unique);
                }
            }

            foreach (string[] spreadManipulation in uniqueBaseManipulations)
            {
                // Starts as zeros, so a throwing GetSpreadAverageRanges leaves values that fail
                // the all-positive check below, and nothing is written for that pair.
                double[] retVal = new double[timeBucketsCount];
                try
                {
                    // The bucket count is passed as a literal, and the pre-sized array is replaced
                    // by whatever length the call returns.
                    retVal = GetSpreadAverageRanges(spreadManipulation, startDate, endDate, 20);
                }
                catch
                {

                }

                //Diagnostic.
                bool stuffIsAllAboveZero = true;
                // Any zero or negative bucket rejects the whole pair. An empty returned array
                // passes this check and produces an empty file.
                for (int i = 0; i < retVal.Length; i++)
                {
                    if (retVal[i] <= 0)
                    {
                        stuffIsAllAboveZero = false;
                        break;
                    }
                }
                if (stuffIsAllAboveZero && spreadManipulation.Length >= 2)
                {
                    //Save it to file.
                    string prev = initialIsolatedRangesPath + spreadManipulation[0] + "_" + spreadManipulation[1] + ".txt";
                    string curr = updatedIsolatedRangesPath + spreadManipulation[0] + "_" + spreadManipulation[1] + ".txt";
                    try
                    {

                        // An existing file for this pair is copied to the curr path, overwriting
                        // it, before CreateText truncates prev, so the earlier values survive in a
                        // second file. A failed copy is ignored and the rewrite still goes ahead.
                        FileInfo f = new FileInfo(prev);
                        if (f.Exists)
                        {
                            try
                            {
                                f.CopyTo(curr, true);
                            }
                            catch
                            {

                            }
                        }
                        StreamWriter sw = f.CreateText();
                        for (int j = 0; j < retVal.Length; j++)
                        {

                            // Writes one value per line, in bucket order, using the current
                            // culture's number format.
                            sw.WriteLine(retVal[j].ToString());
                        }
                        sw.Close();
                    }
                    catch
                    {

                    }
                    
                }
            }
        }

        /// <summary>
        /// For a path ending in year\month\day\file name, the fourth, third and second segments
        /// from the end are parsed as year, month and day. With three or fewer segments, a
        /// non-numeric segment or an impossible date, the default DateTime (DateTime.MinValue) is
        /// returned. A trailing backslash adds an empty last segment and shifts the fields by one.
        /// </summary>
        public static DateTime GetDateFromSourcePath(string sourcePath)
        {
            DateTime retVal = new DateTime();
            char[] folderLayerSep = { '\\' };
            try
            {
                string[] sourcePathByDirectories = sourcePath.Split(folderLayerSep);
                if (sourcePathByDirectories.Length > 3)
                {
                    int year = Convert.ToInt32(sourcePathByDirectories[sourcePathByDirectories.Length - 4]);
                    int month = Convert.ToInt32(sourcePathByDirectories[sourcePathByDirectories.Length - 3]);
                    int day = Convert.ToInt32(sourcePathByDirectories[sourcePathByDirectories.Length - 2]);
                    retVal = new DateTime(year, month, day);
                }
            }
            catch
            {

            }
            return retVal;
        }

        /// <summary>
        /// Creates one folder per day from startDate to endDate inclusive by appending
        /// csUtilities.GetDateDirectoryExtension to initialPath, with no separator added.
        /// Directory.CreateDirectory also builds missing parent folders and does nothing for a
        /// folder that already exists. A failure for one day is caught and the loop moves on; if
        /// startDate is after endDate, nothing is created.
        /// </summary>
        public static void CreateDateDirectoryStructure(string initialPath, DateTime startDate, DateTime endDate)
        {
            for (DateTime eachDate = startDate; eachDate <= endDate; eachDate = eachDate.AddDays(1))
            {
                string createThisDate = initialPath + csUtilities.GetDateDirectoryExtension(eachDate);
                try
                {
                    System.IO.Directory.CreateDirectory(createThisDate);
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }

        /// <summary>
        /// Only reads the OHLC path list and two folder paths into locals; nothing changes on disk.
        /// </summary>
        public void VariousFileManipulations()
        {
            List<string> basePath = OHLCFilePaths("");
            string tickDataPath = csUtilities.splicedTickDataFolderPath;
            string dataPath = csUtilities.splicedBinaryTickDataFolderPath;
        }

        #region rangesScrapRelatedToDirectionalExtremesCount
        /// <summary>
        /// For each week, works out an average range from GetHighLowOpenClose. It then counts the
        /// tops and bottoms that IndicesOfTopsAndBottoms finds in that week's one-minute closes,
        /// using each entry of percentThresholds times the average as the threshold.
        /// </summary>
        public void RangesRelationToDirectionalExtremesCount(double[] percentThresholds)
        {
            // This date is parsed with the current culture, while the end date uses the invariant
            // culture.
            DateTime startDate = DateTime.Parse("1/1/2001");
            DateTime endDate = DateTime.Parse("12/31/2009", System.Globalization.CultureInfo.InvariantCulture);
            List<string> fixedIncomeSecuritiesForexPairs = GetListOfForexPairsInterestedIn();
            string oneMinuteOHLCHistoryFolderPath = csUtilities.oneMinuteOHLCHistoryFolderPath;

            // Runs only for index 13, the fourteenth entry of the instrument list, so that list
            // needs at least 14 entries. The CSV is written inside this loop, so widening the
            // range makes each index overwrite the same file.
            for (int index = 13; index < 14; index++)
            {
                Dictionary<DateTime, double[]> countersForEachForexPair = new Dictionary<DateTime, double[]>();

                // The loop has no increment: the inner loops leave weekStart on a Saturday, and
                // the next pass moves it to Sunday. The end test is made only at the start of a
                // week, so the last week can run past endDate; if endDate is a Thursday, the final
                // week still includes the following Friday.
                for (DateTime weekStart = startDate; weekStart.Date < endDate.Date; )
                {
                    while (weekStart.DayOfWeek != DayOfWeek.Sunday)
                    {
                        weekStart = weekStart.AddDays(1);
                    }

                    List<DateTime> tradingDaysInThisWeek = new List<DateTime>();
                    // Collects Sunday through Friday, six days, so the Count check below always
                    // passes.
                    for (; weekStart.DayOfWeek != DayOfWeek.Saturday; weekStart = weekStart.AddDays(1))
                    {
                        tradingDaysInThisWeek.Add(weekStart);
                    }

                    if (tradingDaysInThisWeek.Count != 0)
                    {
                        double[,] HighLowOpenClose = GetHighLowOpenClose(tradingDaysInThisWeek[0], tradingDaysInThisWeek[tradingDaysInThisWeek.Count - 1], fixedIncomeSecuritiesForexPairs[index]);
                        double totalRange = 0;
                        double averageRange = 0;

                        for (int i = 0; i < HighLowOpenClose.GetLength(0); i++)
                        {
                            totalRange += HighLowOpenClose[i, 1] - HighLowOpenClose[i, 2];
                        }
                        // Divides by the six calendar days, not by the number of rows returned.
                        // For example, rows whose column 1 minus column 2 sums to 4.8 give an
                        // average of 0.8.
                        averageRange = totalRange / tradingDaysInThisWeek.Count;

                        List<csOHLCData> allOHLCData = new List<csOHLCData>();
                        foreach (DateTime day in tradingDaysInThisWeek)
                        {
                            allOHLCData.AddRange(GetOHLCData(day, fixedIncomeSecuritiesForexPairs[index], oneMinuteOHLCHistoryFolderPath));
                        }
                        double[] dataSeries = new double[allOHLCData.Count];
                        for (int i = 0; i < allOHLCData.Count; i++)
                        {
                            dataSeries[i] = allOHLCData[i].Close;
                        }


                        // Row layout is [0] the week's Friday as an OLE Automation date, [1] the
                        // average range, then one count per threshold. With an average of 0.8 and
                        // a threshold of 0.5, the absolute threshold passed is 0.4.
                        double[] counters = new double[percentThresholds.Length + 2];
                        counters[0] = tradingDaysInThisWeek[tradingDaysInThisWeek.Count - 1].ToOADate();
                        counters[1] = averageRange;
                        for (int innerIndex = 0; innerIndex < percentThresholds.Length; innerIndex++)
                        {
                            counters[innerIndex + 2] = IndicesOfTopsAndBottoms(dataSeries, percentThresholds[innerIndex] * averageRange).Length;
                        }

                        // Keyed by the week's Friday. Each pass produces a different Friday, so
                        // Add never meets a duplicate key.
                        countersForEachForexPair.Add(tradingDaysInThisWeek[tradingDaysInThisWeek.Count - 1], counters);

                    }
                }

                double[,] dataToWrite = new double[countersForEachForexPair.Keys.Count, percentThresholds.Length + 2];
                int counter = 0;
                // Rows are copied in the dictionary's enumeration order.
                foreach (DateTime d in countersForEachForexPair.Keys)
                {
                    double[] currRet = countersForEachForexPair[d];
                    for (int i = 0; i < currRet.Length; i++)
                    {
                        dataToWrite[counter, i] = currRet[i];
                    }
                    counter++;
                }
                string pathToWrite = "C:\\TickDataStorage\\TickDataRelatedExcelFiles\\TempData.csv";
                DataAccess.csIO.WriteToExcelCSVFile(pathToWrite, dataToWrite, true);
            }

        }

        #endregion

        #region Dead Code

        /// <summary>
        /// Measures the time between two back-to-back reads of DateTime.Now and discards the
        /// result.
        /// </summary>
        public void TestFunction()
        {
            DateTime start = DateTime.Now;
            DateTime end = DateTime.Now;
            TimeSpan t = end - start;
            double ms = t.TotalMilliseconds;
            long ticks = t.Ticks;
        }

        #endregion


    }
}
