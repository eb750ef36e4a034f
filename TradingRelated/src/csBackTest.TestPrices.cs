/*
 * Splits a fixed date span into consecutive chunks and calls TempTestPrices40 on each one for
 * ticker "CL", passing the level 1 and level 2 binary storage paths from csUtilities; a Stopwatch
 * times the whole run.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Timers;
using DataAccess;

namespace TradingRelated
{
    public partial class csBackTest : csStatisticsMath
    {
        #region Data

        public void TempTestPrices39(DateTime startDate, DateTime endDate, string initialTicker)
        {
        }

        public void TempTestPrices40(DateTime startDate, DateTime endDate, string initialTicker,
                                     string sourceDataInitialFilePath, string level2DataInitialFilePath)
        {
        }


        public void TempTestPrices41(DateTime startDate, DateTime endDate, string initialTicker,
                                     string sourceDataInitialFilePath, string level2DataInitialFilePath)
        {
        }

        #endregion Data

        public void TestFunction()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // 1/1/2014 reads the same with either day or month first, so the culture does not
            // matter here; the end date is parsed with the invariant culture, which reads month
            // first.
            DateTime startDate = DateTime.Parse("1/1/2014");
            DateTime endDate = DateTime.Parse("10/30/2014", System.Globalization.CultureInfo.InvariantCulture);
            DateTime currentDate = startDate;
            string iqFeedLevel1BinaryStoragePath = csUtilities.iqFeedLevel1BinaryStoragePath;
            string iqFeedLevel2BinaryStoragePath = csUtilities.iqFeedLevel2BinaryStoragePath;
            // Chunk length in days: 30 by default, set to 5 when either storage path equals its
            // csUtilities value.
            int intervalDays = 30;
            if (iqFeedLevel1BinaryStoragePath == csUtilities.iqFeedLevel1BinaryStoragePath)
            {
                intervalDays = 5;
            }
            if (iqFeedLevel2BinaryStoragePath == csUtilities.iqFeedLevel2BinaryStoragePath)
            {
                intervalDays = 5;
            }
            while (currentDate <= endDate)
            {
                // Each chunk ends intervalDays after its start, clipped to endDate; e.g. with 5
                // days, a chunk starting Oct 28 would end Nov 2 and is cut back to Oct 30.
                DateTime endIterationDate = currentDate.AddDays(intervalDays);
                if (endIterationDate.Date > endDate.Date)
                {
                    endIterationDate = endDate;
                }
                TempTestPrices40(
                    currentDate, endIterationDate,
                    "CL", iqFeedLevel1BinaryStoragePath, iqFeedLevel2BinaryStoragePath);
                // The next chunk starts at the trading day after endIterationDate, so one chunk's
                // last day is not also the next chunk's first.
                currentDate = csUtilities.NextTradingDay(endIterationDate);
            }
            stopwatch.Stop();
            double elapsedMilliseconds = stopwatch.Elapsed.TotalMilliseconds;
        }
    }
}
