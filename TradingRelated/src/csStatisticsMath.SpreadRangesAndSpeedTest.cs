/*
 * Aligns level-one quote rows with depth-zero level-two book updates by matching bid and ask
 * prices and sizes inside a time window around a chosen level-one row. The array overload anchors
 * on a quote-only level-one row and collects the quote-only rows before it. It then scores each
 * level-two candidate by how far back its preceding updates keep matching those rows in order. The
 * list overloads find a level-two starting index and pass it, with the lists, to a list-based
 * overload. SpeedTest times the reading of every binary file in one directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DataAccess;

namespace TradingRelated
{
    public partial class csStatisticsMath
    {
        /// <summary>
        /// Returns the level-two index whose update and preceding updates best match the anchor row
        /// and the quote-only rows before it, or 0 when nothing qualifies. The level-one arrays
        /// must be parallel and indexable at level1DataIndexToMatch. The scan assumes level2Data is
        /// ordered by UpdateTime.
        /// </summary>
        public static int SynchronizeL1L2Data(DateTime[] times, double[] lastPrices, double[] volumes, double[] bidPrices, double[] askPrices, double[] bidSizes, double[] askSizes, List<csLevel2Update> level2Data, int level1DataIndexToMatch, int level2DataStartingIndex, double timeCushionInSeconds, int matchesRequiredBefore)
        {
            int level2DataIndexMatched = 0;
            List<int> level1DataForMatches = new List<int>();
            // Tolerance for volumes and sizes: a volume below 0.5 counts as no trade, and sizes
            // are equal when within 0.5, so 300 matches 300.4 but not 301.
            double doubleCompareThreashold = 0.5;
            // Prices count as equal only when they differ by less than 1e-12.
            double doubleCompareEffective = 0.000000000001;
            byte depth0 = 0;
            // Moves the anchor back to the latest quote-only row, meaning no traded volume and
            // positive bid and ask sizes. If no such row exists, the index stays as passed.
            for (int n = level1DataIndexToMatch; n >= 0; n--)
            {
                if (volumes[n] < doubleCompareThreashold)
                    if (bidSizes[n] > 0 && askSizes[n] > 0)
                    {
                        level1DataIndexToMatch = n;
                        break;
                    }
            }

            // Collects quote-only rows from the anchor backwards, so element 0 is the anchor
            // itself and later elements are progressively older rows.
            for (int n = level1DataIndexToMatch; n >= 0; n--)
            {
                if (volumes[n] < doubleCompareThreashold)
                    if (bidSizes[n] > 0 && askSizes[n] > 0)
                    {
                        level1DataForMatches.Add(n);
                        if (level1DataForMatches.Count >= matchesRequiredBefore)
                            break;
                    }
            }

            // Too little level-one history to verify a match, so 0 is returned to signal no match.
            if (level1DataForMatches.Count < matchesRequiredBefore)
                return level2DataIndexMatched;

            // The window is open at both ends: an anchor at 10:00:05 with a 2-second cushion
            // admits updates strictly after 10:00:03 and strictly before 10:00:07.
            DateTime L2DataStartingTime = times[level1DataIndexToMatch].AddSeconds(-timeCushionInSeconds);
            DateTime L2DataEndingTime = times[level1DataIndexToMatch].AddSeconds(timeCushionInSeconds);
            // These four lists stay parallel, with one entry per level-two candidate that matched
            // the anchor on both sides.
            List<int> level2DataIndexes = new List<int>();
            List<int> numMatches = new List<int>();
            List<int> numBidMatches = new List<int>();
            List<int> numAskMatches = new List<int>();
            for (int n = level2DataStartingIndex; n < level2Data.Count; n++)
            {
                // Only depth-zero updates, the top of the book, are compared with level-one
                // quotes.
                if (level2Data[n].Depth != depth0)
                    continue;
                if (level2Data[n].UpdateTime > L2DataStartingTime && level2Data[n].UpdateTime < L2DataEndingTime)
                {
                    // A candidate must equal the anchor row in bid price and size and in ask price
                    // and size.
                    int level1DataIndex = level1DataForMatches[0];
                    bool bidMatched = false;
                    bool askMatched = false;
                    if (level2Data[n].Bid > bidPrices[level1DataIndex] - doubleCompareEffective && level2Data[n].Bid < bidPrices[level1DataIndex] + doubleCompareEffective)
                        if (level2Data[n].BidSize > bidSizes[level1DataIndex] - doubleCompareThreashold && level2Data[n].BidSize < bidSizes[level1DataIndex] + doubleCompareThreashold)
                            bidMatched = true;
                    if (level2Data[n].Ask > askPrices[level1DataIndex] - doubleCompareEffective && level2Data[n].Ask < askPrices[level1DataIndex] + doubleCompareEffective)
                        if (level2Data[n].AskSize > askSizes[level1DataIndex] - doubleCompareThreashold && level2Data[n].AskSize < askSizes[level1DataIndex] + doubleCompareThreashold)
                            askMatched = true;
                    if (bidMatched == true)
                    {
                        if (askMatched == true)
                        {
                            level2DataIndexes.Add(n);
                            int numElementsInL1DataMatched = 0;
                            int numMatched = 0;
                            int numBidMatched = 0;
                            int numAskMatched = 0;
                            // Walks back through earlier depth-zero updates, pairing each with the
                            // next older level-one row. This walk is not bounded by
                            // level2DataStartingIndex or the time window.
                            for (int n1 = n - 1; n1 >= 0; n1--)
                            {
                                if (level2Data[n1].Depth != depth0)
                                    continue;
                                // Stops after Count-1 steps, so numMatched never exceeds
                                // matchesRequiredBefore-1.
                                if (numElementsInL1DataMatched >= level1DataForMatches.Count - 1)
                                    break;
                                numElementsInL1DataMatched++;
                                level1DataIndex = level1DataForMatches[numElementsInL1DataMatched];
                                bool bidMatched1 = false;
                                bool askMatched1 = false;
                                bool bidAskMatched1 = true;
                                if (level2Data[n1].Bid > bidPrices[level1DataIndex] - doubleCompareEffective && level2Data[n1].Bid < bidPrices[level1DataIndex] + doubleCompareEffective)
                                {
                                    if (level2Data[n1].BidSize > bidSizes[level1DataIndex] - doubleCompareThreashold && level2Data[n1].BidSize < bidSizes[level1DataIndex] + doubleCompareThreashold)
                                    {
                                        bidMatched1 = true;
                                        numBidMatched++;
                                    }
                                }
                                else
                                    bidAskMatched1 = false;
                                if (level2Data[n1].Ask > askPrices[level1DataIndex] - doubleCompareEffective && level2Data[n1].Ask < askPrices[level1DataIndex] + doubleCompareEffective)
                                {
                                    if (level2Data[n1].AskSize > askSizes[level1DataIndex] - doubleCompareThreashold && level2Data[n1].AskSize < askSizes[level1DataIndex] + doubleCompareThreashold)
                                    {
                                        askMatched1 = true;
                                        numAskMatched++;
                                    }
                                }
                                else
                                    bidAskMatched1 = false;
                                // A step counts only when both prices are equal and at least one
                                // side's size is also equal; otherwise the chain ends.
                                if (bidAskMatched1 == false || (bidMatched1 == false && askMatched1 == false))
                                    break;
                                numMatched++;
                            }
                            // The +1 counts the candidate itself. For example, with
                            // matchesRequiredBefore of 3 and both earlier steps passing,
                            // numMatches is 3.
                            numMatches.Add(numMatched + 1);
                            numBidMatches.Add(numBidMatched + 1);
                            numAskMatches.Add(numAskMatched + 1);
                        }
                    }
                }
                else
                {
                    // Updates before the window are skipped. The first update at or past the
                    // window end stops the scan, which depends on time ordering.
                    if (level2Data[n].UpdateTime >= L2DataEndingTime)
                    {
                        break;
                    }
                }
            }

            int maximumMatches = 0;
            int numBidMatchesTotal = 0;
            int numAskMatchesTotal = 0;
            int numConsecutiveMatches = 0;
            // Among candidates with a full chain, the one with the largest bid-plus-ask size-match
            // count wins, and ties go to the later candidate because of >=. For example, counts of
            // 3+2 at index 100 and 3+3 at index 120 select 120.
            for (int n = 0; n < level2DataIndexes.Count; n++)
            {
                if (numMatches[n] >= matchesRequiredBefore)
                {
                    numConsecutiveMatches++;
                    if (numBidMatches[n] + numAskMatches[n] >= numBidMatchesTotal + numAskMatchesTotal)
                    {
                        level2DataIndexMatched = level2DataIndexes[n];
                        numBidMatchesTotal = numBidMatches[n];
                        numAskMatchesTotal = numAskMatches[n];
                    }
                }
            }

            return level2DataIndexMatched;
        }


        /// <summary>
        /// Finds the anchor row and the first depth-zero level-two update inside its window, then
        /// delegates with that update as the starting index.
        /// </summary>
        public static int SynchronizeL1L2Data(List<csYieldData> level1Data, List<csLevel2Update> level2Data, int level1DataIndexToMatch, double timeCushionInSeconds, int matchesRequiredBefore)
        {
            List<int> level1DataIndexToMatchedLevel2Data = new List<int>(level1Data.Count);
            int level2DataIndexMatched = 0;
            double doubleCompareThreashold = 0.5;
            byte depth0 = 0;
            // Unlike the array overload, this anchor search checks only for zero volume and
            // ignores sizes.
            for (int n = level1DataIndexToMatch; n >= 0; n--)
            {
                if (level1Data[n].prop_volume < doubleCompareThreashold)
                {
                    level1DataIndexToMatch = n;
                    break;
                }
            }

            DateTime L2DataStartingTime = level1Data[level1DataIndexToMatch].prop_value_time.AddSeconds(-timeCushionInSeconds);
            DateTime L2DataEndingTime = level1Data[level1DataIndexToMatch].prop_value_time.AddSeconds(timeCushionInSeconds);

            // Searches from index 0 and takes the first depth-zero update in the window. If none
            // falls inside it, the starting index stays 0.
            for (int n = level2DataIndexMatched; n < level2Data.Count; n++)
            {
                if (level2Data[n].Depth != depth0)
                    continue;
                if (level2Data[n].UpdateTime > L2DataStartingTime && level2Data[n].UpdateTime < L2DataEndingTime)
                {
                    level2DataIndexMatched = n;
                    break;
                }
            }
            return SynchronizeL1L2Data(level1Data, level2Data, level1DataIndexToMatch, level2DataIndexMatched, timeCushionInSeconds, matchesRequiredBefore);
        }

        /// <summary>
        /// Returns one level-two index per level-one row, in level-one order, with 0 meaning no
        /// match.
        /// </summary>
        public static List<int> SynchronizeL1L2Data(List<csYieldData> level1Data, List<csLevel2Update> level2Data, double timeCushionInSeconds, int matchesRequiredBefore)
        {
            List<int> level1DataIndexToMatchedLevel2Data = new List<int>(level1Data.Count);
            int level2DataIndexMatched = 0;
            for(int n=0;n<level1Data.Count;n++)
            {
                int level2DataIndex = SynchronizeL1L2Data(level1Data, level2Data, n, level2DataIndexMatched, timeCushionInSeconds, matchesRequiredBefore);
                level1DataIndexToMatchedLevel2Data.Add(level2DataIndex);
                // A nonzero result becomes the starting index for the next row, so later searches
                // move forward from the last match instead of rescanning from the start.
                if(level2DataIndex>0)
                    level2DataIndexMatched = level2DataIndex;
            }
            return level1DataIndexToMatchedLevel2Data;
        }


        /// <summary>
        /// Lists one directory and splits its files by .txt and .bin extension, then times how long
        /// reading every .bin file takes.
        /// </summary>
        public void SpeedTest()
        {
            csDatabaseRelated databaseRelated = new csDatabaseRelated();

            List<string> allFiles = new List<string>();
            string files = @"C:\TickDataStorage\IQFeedData\Binary\Level2\2011\10\31\";

            DirectoryInfo directoryInfo = new DirectoryInfo(files);
            FileInfo[] fileInfoOfFile = directoryInfo.GetFiles();
            long numOfTotalBytes = 0;
            foreach (FileInfo fileInfoInDirectory in fileInfoOfFile)
            {
                allFiles.Add(fileInfoInDirectory.FullName);
                // Only .bin file sizes are added to the byte total.
                if (fileInfoInDirectory.FullName.EndsWith(".bin"))
                    numOfTotalBytes += fileInfoInDirectory.Length;
            }

            List<string> fileNamesTxt = new List<string>();
            List<string> fileNamesBin = new List<string>();
            for (int n = 0; n < allFiles.Count; n++)
            {
                if (allFiles[n].EndsWith(".txt"))
                    fileNamesTxt.Add(allFiles[n]);
                else if (allFiles[n].EndsWith(".bin"))
                    fileNamesBin.Add(allFiles[n]);
            }


            // The stopwatch covers only the list allocations and the binary-file reads, not the
            // directory listing.
            System.Diagnostics.Stopwatch swatch = new System.Diagnostics.Stopwatch();
            swatch.Start();
            List<DateTime> times = new List<DateTime>();
            List<csOHLCData> mdVectorOfLevel2 = new List<csOHLCData>();
            List<csOHLCData> mdVectorOfLevel1 = new List<csOHLCData>();
            List<csYieldData> oHLCDataVector = new List<csYieldData>();
            List<csYieldData> oHLCDataVectorPrevious = new List<csYieldData>();
            for (int n = 0; n < fileNamesBin.Count; n++)
            {
                DataAccess.csIO.ReadBinaryFile(fileNamesBin[n]);
            }
            swatch.Stop();
            long timeElapsed = swatch.ElapsedMilliseconds;
        }

        void threadFunction1()
        {
        }

        void threadFunction2()
        {
        }

        public double[] GetSpreadAverageRanges(string[] spreadPairType, DateTime startDate, DateTime endDate, int averegeRangeLargestTimeIntervalInMinutes)
        {
            return new double[0];
        }

        public void TestFunction()
        {
            // Measures the milliseconds between two back-to-back clock readings.
            DateTime startTime = DateTime.Now;
            DateTime endTime = DateTime.Now;
            double timeRun = (endTime - startTime).TotalMilliseconds;

        }

    }
}
