/*
 * Turns per-day tick files for a fixed product list into daily order-flow statistics and writes
 * them to a CSV file. Each dated method builds a date list filtered by IsWeekDay and resolves a
 * ticker for each product and date through csExchangeRules. It then reads the tick-file root from
 * the first line of an ini file, loads each existing day file into a csTimeSeries and derives
 * ask-minus-bid volume from it. The parameterless drivers step one weekday at a time and call the
 * dated overload with equal start and end. They prefix each non-empty result with the day's OLE
 * Automation date and copy the rows into a two-dimensional array for csIO. DeltaZonesDataOld loads
 * the same files without resampling and returns price levels plus cumulative-delta figures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataAccess;
using csUtilities = TradingRelated.csUtilities;

namespace TradingRelated
{
    public partial class csDataStatistics : csStatisticsMath
    {    
        /// <summary>
        /// Collects one CSV row per weekday in a fixed range from the dated overload of the same
        /// name and writes them to a fixed output path. The layout of the dated overload's result
        /// decides the column count.
        /// </summary>
        public void TickDataVolumeByTradeSizeStatistics()
        {
            // Both bounds are parsed with the invariant culture, so the month-first strings read
            // the same under any regional settings.
            DateTime startDate = DateTime.Parse("11/1/2009", System.Globalization.CultureInfo.InvariantCulture);
            DateTime endDate = DateTime.Parse("1/31/2010", System.Globalization.CultureInfo.InvariantCulture);
            List<List<double>> masterList = new List<List<double>>();
            // startDate is advanced before each call, so the first day passed is what NextWeekDay
            // returns from the starting value. The comparison happens before the advance, so the
            // last call can receive a date on or after endDate.
            while (startDate.Date < endDate.Date)
            {
                startDate = csUtilities.NextWeekDay(startDate);
                List<double> temp = TickDataVolumeByTradeSizeStatistics(startDate, startDate);
                
                // Days without data come back as empty lists and get no row, so missing days are
                // absent from the CSV rather than written as zero rows.
                if (temp.Count > 0)
                {
                    // Column 0 of every row is the day as an OLE Automation date, and the
                    // statistics start at column 1.
                    temp.Insert(0, startDate.ToOADate());
                    masterList.Add(temp);
                }
            }
            
            string outputFilePath = @"C:\Documents and Settings\jdoe\Desktop\TempData.csv";
            
            // The row width is taken from the first row, and with no row the file is written
            // empty. Every row is assumed to have that same width.
            double[,] outputArray = new double[masterList.Count, masterList.Count > 0 ? masterList[0].Count : 0];

            int i = 0;
            foreach (List<double> iterList in masterList)
            {
                int k = 0;
                foreach (double item in iterList)
                {
                    // Copies row i into row i of the array; a row shorter than the first row
                    // leaves its trailing cells at the default 0.
                    outputArray[i, k] = iterList[k];
                    k++;
                }
                i++;
            }
            csIO.WriteToExcelCSVFile(outputFilePath, outputArray, true);
            
        }


        /// <summary>
        /// For each day with data, returns four means of absolute per-bar delta-volume changes,
        /// taken at index gaps of 6, 12, 24 and 48 bars and rounded down. They are appended day
        /// after day in the order the dictionaries enumerate. The drivers pass a single day, so the
        /// result is either empty or exactly four values.
        /// </summary>
        public List<double> TickDataDeltaMovesPerTimeUnitStatistics(DateTime startDate, DateTime endDate)
        {
            csDatabaseRelated tradingDataProcess = new csDatabaseRelated();


            // Passed to TransformFrequency to resample each day before the session window is cut
            // out. The bar spacing it produces sets what the 6/12/24/48 index gaps below mean in
            // time.
            double returnFrequency = 5.0;
            // The session window runs from 07:20 to 14:00 on each day's date and is applied after
            // resampling by SelectRangeSeries.
            int hourStart = 7;
            int minuteStart = 20;
            int hourEnd = 14;
            int minuteEnd = 0;

            // Product codes; each becomes one ticker, and so one tick file, per date.
            List<string> instrumentList = new List<string> { "ES" };
            Dictionary<string, string> instrumentRunCodeInitials = new Dictionary<string, string>();
            foreach (string key in instrumentList)
            {
                instrumentRunCodeInitials.Add(key, csExchangeRules.TickFilesRunCodesToASARunCodeInitials(key));
            }

            // Dates
            List<DateTime> dateRange = new List<DateTime>();
            // With startDate equal to endDate this yields at most one date, and none when
            // IsWeekDay rejects it.
            for (DateTime date = startDate; date.Date <= endDate.Date; date = csUtilities.NextWeekDay(date)) { if (csUtilities.IsWeekDay(date)) dateRange.Add(date); }

            Dictionary<DateTime, Dictionary<string, string>> datesTickersList = new Dictionary<DateTime, Dictionary<string, string>>();
            foreach (DateTime date in dateRange)
            {                
                Dictionary<string, string> tickerList = new Dictionary<string, string>();
                foreach (string product in instrumentList)
                {
                    string termExtension = "";
                    // Products starting with "CT" keep the bare code as ticker. Every other
                    // product gets the extension of the expiry month csExchangeRules reports as
                    // most liquid on that date, so the file looked up can change from one date to
                    // the next.
                    if (!product.StartsWith("CT"))
                    {
                        DateTime expiry = csExchangeRules.MostLiquidExpiryMonth(product, date);
                        termExtension = csExchangeRules.DateToTickerExtension(expiry); 
                    }
                    string ticker = product + termExtension;
                    // The guard keeps duplicate product codes in instrumentList from throwing. The
                    // first ticker for a code wins.
                    if (!tickerList.ContainsKey(product)) { tickerList.Add(product, ticker); }
                }
                datesTickersList.Add(date, tickerList);
            }


            string iniFilePath = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";

            ////////////////////  FIND DATA FROM FILE

            // Get root tickfile directory and pull in raw data

            string rootTickFilesDirectory = "";
            // The first line of the ini file, trimmed, is the root of the tick-file tree. An ini
            // file with no lines leaves the root empty, so the paths below become relative to the
            // working directory.
            List<string> iniData = csIO.ReadFile(iniFilePath);
            if (iniData.Count > 0) { rootTickFilesDirectory = iniData[0].Trim(); }

            // Keyed by product code, then by date.
            Dictionary<string, Dictionary<DateTime, csTimeSeries>> tickerDataDayList = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            foreach (string instrument in instrumentList)
            {
                Dictionary<DateTime, csTimeSeries> datesData = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime date in dateRange)
                {
                    string ticker = datesTickersList[date][instrument];
                    // Month and day come from int.ToString, so they are not zero-padded: month 1
                    // and day 5 give year\1\5. The root is concatenated without a separator, so
                    // the ini line has to end with a backslash for the path to resolve.
                    string yearMonthDay = date.Year.ToString() + @"\" + date.Month.ToString() + @"\" + date.Day.ToString();

                    string filePath = rootTickFilesDirectory + yearMonthDay + @"\" + ticker + ".txt";

                    // Dates without a file are left out of datesData, so the later loops only see
                    // days that were loaded.
                    if (System.IO.File.Exists(filePath))
                    {
                        DateTime start = new DateTime(date.Year, date.Month, date.Day, hourStart, minuteStart, 0);
                        DateTime end = new DateTime(date.Year, date.Month, date.Day, hourEnd, minuteEnd, 0);

                        csTimeSeries daySeries = new csTimeSeries();
                        daySeries.LoadUsingSuppliedData(GetDataFromTickFiles(filePath, date));
                        daySeries.LoadedUsingTickFiles = true;
                        // Each call returns the series that is kept. The range cut comes after
                        // resampling, so bars are formed from the whole day before trimming.
                        daySeries = daySeries.TransformFrequency(returnFrequency);
                        daySeries = daySeries.SelectRangeSeries(start, end, false);

                        datesData.Add(date, daySeries);
                    }
                }
                tickerDataDayList.Add(instrument, datesData);
            }

            ////////////////////   END

            Dictionary<string, Dictionary<DateTime, List<double[]>>> rps = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> trades = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();
            foreach (string instrument in tickerDataDayList.Keys)
            {
                Dictionary<DateTime, List<double[]>> temp1 = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, List<csDummyTrade>> temp2 = new Dictionary<DateTime, List<csDummyTrade>>();
                var seriesByDate = tickerDataDayList[instrument];
                foreach (DateTime date in seriesByDate.Keys)
                {
                    csTimeSeries daySeries = seriesByDate[date];
                    
                    List<double[]> returnsData = new List<double[]>();
                    
                    // The date column comes back as OLE Automation doubles. returnsData keeps it
                    // at index 0 and the delta at index 1, and the statistics loop reads both by
                    // those positions.
                    double[] timeColumn = daySeries.GetDateColumnAsDoubles(false);
                     double[] bidVolume = daySeries.GetYieldDataColumn("BIDVOLUME", false);
                     double[] askVolume = daySeries.GetYieldDataColumn("ASKVOLUME", false);
                     // Per-bar delta is ask volume plus bid volume scaled by -1, element by
                     // element, so bars with more bid than ask go negative: ask 30 and bid 45 give
                     // -15.
                     double[] deltaVolume = AddArrays(askVolume, MultiplyArray(bidVolume, -1));

                    returnsData.Add(timeColumn);
                    returnsData.Add(deltaVolume);

                    temp1.Add(date, returnsData);
                    temp2.Add(date, new List<csDummyTrade>());
                }
                rps.Add(instrument, temp1);
                trades.Add(instrument, temp2);
            }

            List<double> masterList = new List<double>();

                foreach (string instrumentKey in rps.Keys)
                {
                    var tempRPS = rps[instrumentKey];
                    var tt = trades[instrumentKey];

                    foreach (DateTime date in tempRPS.Keys)
                    {
                        List<double[]> tempList = tempRPS[date];
                        DateTime[] timeArray = new DateTime[tempList[0].Length];
                        double[] volumeArray = tempList[1];

                        for (int i = 0; i < tempList[0].Length; i++)
                        {
                            timeArray[i] = DateTime.FromOADate(tempList[0][i]);
                        }

                        // Days whose window is empty after SelectRangeSeries add nothing, so the
                        // values in the flat result stay in groups of four per day.
                        if (timeArray.Length > 0)
                        {
                            //Now have time and volume
                            //Next find out the number of deltaMoved per timeUnitSeconds

                            // timeUnitSeconds
                            int seconds = 6;
                            // seconds is an index gap in bars, not a time. It doubles to 12, 24
                            // and 48 after the first pass, giving four entries in t_d.
                            List<double> t_d = new List<double>();
                            for (int i = 0; i < 4; i++)
                            {
                                if (i > 0) { seconds = seconds * 2; }
                                // The -1 keeps the farthest index, blocks × seconds, inside the
                                // array. With 100 bars and a gap of 6, integer division gives 16,
                                // blocks is 15, and the last pair read is indices 84 and 90. With
                                // fewer than twice the gap in bars, blocks is 0 or negative and
                                // Mean receives an empty array.
                                int blocks = timeArray.Length / seconds - 1;

                                List<double> targetList = new List<double>();
                                for (int j = 0; j < blocks; j++)
                                {
                                    // Compares the per-bar delta at two bars a gap apart, not the
                                    // delta summed over the bars between them.
                                    targetList.Add(Math.Abs(volumeArray[(j + 1) * seconds] - volumeArray[j * seconds]));
                                }

                                // The mean of absolute values is not negative, so Floor simply
                                // drops its fraction.
                                t_d.Add(Math.Floor(Mean(targetList.ToArray())));
                            }

                            if (t_d.Count == 4)
                            {
                                masterList.Add(t_d[0]);
                                masterList.Add(t_d[1]);
                                masterList.Add(t_d[2]);
                                masterList.Add(t_d[3]);
                            }
                        }
                    }
                }

            return masterList;

        }

            /// <summary>
            /// Same driver shape as TickDataVolumeByTradeSizeStatistics, over a longer range and
            /// calling the delta-moves overload. Each row is the OA date followed by four values.
            /// </summary>
            public void TickDataDeltaMovesPerTimeUnitStatistics()
            {
                DateTime startDate = DateTime.Parse("11/1/2009", System.Globalization.CultureInfo.InvariantCulture);
                DateTime endDate = DateTime.Parse("4/15/2010", System.Globalization.CultureInfo.InvariantCulture);
                List<List<double>> masterList = new List<List<double>>();
                while (startDate.Date < endDate.Date)
                {
                    startDate = csUtilities.NextWeekDay(startDate);
                    List<double> temp = TickDataDeltaMovesPerTimeUnitStatistics(startDate, startDate);

                    if (temp.Count > 0)
                    {
                        temp.Insert(0, startDate.ToOADate());
                        masterList.Add(temp);
                    }
                }

                string outputFilePath = @"C:\Documents and Settings\jdoe\Desktop\TempData.csv";

                // The width comes from the first row, as in the volume driver above.
                double[,] outputArray = new double[masterList.Count, masterList.Count > 0 ? masterList[0].Count : 0];

                int i = 0;
                foreach (List<double> iterList in masterList)
                {
                    int k = 0;
                    foreach (double item in iterList)
                    {
                        outputArray[i, k] = iterList[k];
                        k++;
                    }
                    i++;
                }
                csIO.WriteToExcelCSVFile(outputFilePath, outputArray, true);

            }


        /// <summary>
        /// For each loaded day, counts the indices IndicesOfTopsAndBottoms returns for per-bar
        /// delta volume at six minimum move sizes. Each count is reduced by two and floored at
        /// zero, and the six counts per day are appended in size order. The session window here is
        /// 08:30 to 15:15.
        /// </summary>
        public List<double> TickDataDeltaReversalsPerSessionStatistics(DateTime startDate, DateTime endDate)
        {
            csDatabaseRelated tradingDataProcess = new csDatabaseRelated();


            double returnFrequency = 5.0;
            int hourStart = 8;
            int minuteStart = 30;
            int hourEnd = 15;
            int minuteEnd = 15;


            List<string> instrumentList = new List<string> {"ES"};
            Dictionary<string, string> instrumentRunCodeInitials = new Dictionary<string, string>();
            foreach (string key in instrumentList)
            {
                instrumentRunCodeInitials.Add(key, csExchangeRules.TickFilesRunCodesToASARunCodeInitials(key));
            }

            // Dates
            List<DateTime> dateRange = new List<DateTime>();
            for (DateTime date = startDate; date.Date <= endDate.Date; date = csUtilities.NextWeekDay(date)) { if (csUtilities.IsWeekDay(date)) dateRange.Add(date); }

            Dictionary<DateTime, Dictionary<string, string>> datesTickersList = new Dictionary<DateTime, Dictionary<string, string>>();
            foreach (DateTime date in dateRange)
            {
                Dictionary<string, string> tickerList = new Dictionary<string, string>();
                foreach (string product in instrumentList)
                {
                    string termExtension = "";
                    if (!product.StartsWith("CT"))
                    {
                        DateTime expiry = csExchangeRules.MostLiquidExpiryMonth(product, date);
                        termExtension = csExchangeRules.DateToTickerExtension(expiry);
                    }
                    string ticker = product + termExtension;
                    if (!tickerList.ContainsKey(product)) { tickerList.Add(product, ticker); }
                }
                datesTickersList.Add(date, tickerList);
            }


         
            // The ini path comes from csUtilities here instead of a literal, and its first line is
            // read the same way.
            string iniFilePath = csUtilities.mathLibraryIniFilePath;

            ////////////////////  FIND DATA FROM FILE

            // Get root tickfile directory and pull in raw data

            string rootTickFilesDirectory = "";
            List<string> iniData = csIO.ReadFile(iniFilePath);
            if (iniData.Count > 0) { rootTickFilesDirectory = iniData[0].Trim(); }

            Dictionary<string, Dictionary<DateTime, csTimeSeries>> tickerDataDayList = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            foreach (string instrument in instrumentList)
            {
                Dictionary<DateTime, csTimeSeries> datesData = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime date in dateRange)
                {
                    string ticker = datesTickersList[date][instrument];
                    string yearMonthDay = date.Year.ToString() + @"\" + date.Month.ToString() + @"\" + date.Day.ToString();

                    string filePath = rootTickFilesDirectory + yearMonthDay + @"\" + ticker + ".txt";

                    if (System.IO.File.Exists(filePath))
                    {
                        DateTime start = new DateTime(date.Year, date.Month, date.Day, hourStart, minuteStart, 0);
                        DateTime end = new DateTime(date.Year, date.Month, date.Day, hourEnd, minuteEnd, 0);

                        csTimeSeries daySeries = new csTimeSeries();
                        daySeries.LoadUsingSuppliedData(GetDataFromTickFiles(filePath, date));
                        daySeries.LoadedUsingTickFiles = true;
                        daySeries = daySeries.TransformFrequency(returnFrequency);
                        daySeries = daySeries.SelectRangeSeries(start, end, false);

                        datesData.Add(date, daySeries);
                    }
                }
                tickerDataDayList.Add(instrument, datesData);
            }

            ////////////////////   END

            Dictionary<string, Dictionary<DateTime, List<double[]>>> rps = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> trades = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();
            foreach (string instrument in tickerDataDayList.Keys)
            {
                Dictionary<DateTime, List<double[]>> temp1 = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, List<csDummyTrade>> temp2 = new Dictionary<DateTime, List<csDummyTrade>>();
                var seriesByDate = tickerDataDayList[instrument];
                foreach (DateTime date in seriesByDate.Keys)
                {
                    csTimeSeries daySeries = seriesByDate[date];

                    List<double[]> returnsData = new List<double[]>();

                    double[] timeColumn = daySeries.GetDateColumnAsDoubles(false);
                    double[] bidVolume = daySeries.GetYieldDataColumn("BIDVOLUME", false);
                    double[] askVolume = daySeries.GetYieldDataColumn("ASKVOLUME", false);
                    // Same ask-minus-bid per-bar delta as the moves method; the counting below
                    // runs on these per-bar values, not on a running total.
                    double[] deltaVolume = AddArrays(askVolume, MultiplyArray(bidVolume, -1));

                    returnsData.Add(timeColumn);
                    returnsData.Add(deltaVolume);

                    temp1.Add(date, returnsData);
                    temp2.Add(date, new List<csDummyTrade>());
                }
                rps.Add(instrument, temp1);
                trades.Add(instrument, temp2);
            }

            List<double> masterList = new List<double>();

            foreach (string instrumentKey in rps.Keys)
            {
                var tempRPS = rps[instrumentKey];
                var tt = trades[instrumentKey];

                foreach (DateTime date in tempRPS.Keys)
                {
                    List<double[]> tempList = tempRPS[date];
                    // Unlike the moves method, there is no length check here, so a day whose
                    // trimmed window is empty still goes to IndicesOfTopsAndBottoms.
                    double[] volumeArray = tempList[1];

                    //Want to have reversals per 500, 1000, 2000, 4000, 8000, 16000 tick movements
                    List<double> minMoveSize = new List<double>();
                    List<double> reversals = new List<double>();
                    double targetMove = 500.0;
                    minMoveSize.Add(targetMove);
                    // Five doublings after 500 give 500, 1000, 2000, 4000, 8000 and 16000, six
                    // sizes in all.
                    for (int i = 0; i < 5; i++)
                    {
                        targetMove = targetMove * 2.0;
                        minMoveSize.Add(targetMove);
                    }
                    for (int j = 0; j < minMoveSize.Count; j++)
                    {
                        // Length - 2 is floored at zero, so a day with two or fewer indices counts
                        // nothing; 7 indices give 5.
                        reversals.Add(Math.Max((IndicesOfTopsAndBottoms(volumeArray, minMoveSize[j])).Length - 2, 0));
                    }

                    if (minMoveSize.Count == reversals.Count)
                    {
                        for (int i = 0; i < reversals.Count; i++)
                        {
                            masterList.Add(reversals[i]);
                        }
                    }
                }
            }

            // Six values per day; with one-day calls, the driver's row is the date plus six
            // counts.
            return masterList;

        }

        /// <summary>
        /// Driver for the reversal counts over a wider range. It steps, skips empty days and writes
        /// exactly as the other drivers do.
        /// </summary>
        public void TickDataDeltaReversalsPerSessionStatistics()
        {
            DateTime startDate = DateTime.Parse("1/1/2004");
            DateTime endDate = DateTime.Parse("4/15/2010", System.Globalization.CultureInfo.InvariantCulture);
            List<List<double>> masterList = new List<List<double>>();
            while (startDate.Date < endDate.Date)
            {
                startDate = csUtilities.NextWeekDay(startDate);
                List<double> temp = TickDataDeltaReversalsPerSessionStatistics(startDate, startDate);

                if (temp.Count > 0)
                {
                    temp.Insert(0, startDate.ToOADate());
                    masterList.Add(temp);
                }
            }

            string outputFilePath = @"C:\Documents and Settings\jdoe\Desktop\TempData.csv";

            double[,] outputArray = new double[masterList.Count, masterList.Count > 0 ? masterList[0].Count : 0];

            int i = 0;
            foreach (List<double> iterList in masterList)
            {
                int k = 0;
                foreach (double item in iterList)
                {
                    outputArray[i, k] = iterList[k];
                    k++;
                }
                i++;
            }
            csIO.WriteToExcelCSVFile(outputFilePath, outputArray, true);

        }


        /// <summary>
        /// For each loaded day, returns ten values: the open, high, low and last price, then six
        /// cumulative-delta measures around the day's price high and low. Series are neither
        /// resampled nor range-cut on load. Trimming at the session end happens per day below, and
        /// bars before the session start stay in.
        /// </summary>
        public List<double> DeltaZonesDataOld(DateTime startDate, DateTime endDate, string yieldType)
        {
            // Cutoff date: days on or after it get ES prices multiplied by 0.01 in the output.
            DateTime newRules = DateTime.Parse("10/16/2009", System.Globalization.CultureInfo.InvariantCulture);

            csDatabaseRelated tradingDataProcess = new csDatabaseRelated();

            int hourStart = 8;
            int minuteStart = 30;
            int hourEnd = 15;
            int minuteEnd = 15;

            List<string> instrumentList = new List<string> { "ES" };
            Dictionary<string, string> instrumentRunCodeInitials = new Dictionary<string, string>();
            foreach (string key in instrumentList)
            {
                instrumentRunCodeInitials.Add(key, csExchangeRules.TickFilesRunCodesToASARunCodeInitials(key));
            }


            // Dates
            List<DateTime> dateRange = new List<DateTime>();
            for (DateTime day = startDate; day.Date <= endDate.Date; day = csUtilities.NextWeekDay(day)) { if (csUtilities.IsWeekDay(day)) dateRange.Add(day); }

            Dictionary<DateTime, Dictionary<string, string>> datesTickersList = new Dictionary<DateTime, Dictionary<string, string>>();
            foreach (DateTime day in dateRange)
            {
                //Quick calculation of what expiry month we should pay attention to
                Dictionary<string, string> tickerList = new Dictionary<string, string>();
                foreach (string instrument in instrumentList)
                {
                    string termExtension = "";
                    if (!instrument.StartsWith("CT"))
                    {
                        DateTime mostLiquidExpiryMonth = csExchangeRules.MostLiquidExpiryMonth(instrument, day);
                        termExtension = csExchangeRules.DateToTickerExtension(mostLiquidExpiryMonth);
                    }
                    string ticker = instrument + termExtension;
                    if (!tickerList.ContainsKey(instrument)) { tickerList.Add(instrument, ticker); }
                }
                datesTickersList.Add(day, tickerList);
            }

            string iniFilePath = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";


            ////////////////////  FIND DATA FROM FILE

            // Get root tickfile directory and pull in raw data

            string rootTickFilesDirectory = "";
            List<string> iniData = csIO.ReadFile(iniFilePath);
            if (iniData.Count > 0) { rootTickFilesDirectory = iniData[0].Trim(); }

            Dictionary<string, Dictionary<DateTime, csTimeSeries>> tickerDataDayList = new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
            foreach (string instrument in instrumentList)
            {
                Dictionary<DateTime, csTimeSeries> datesData = new Dictionary<DateTime, csTimeSeries>();
                foreach (DateTime day in dateRange)
                {
                    string ticker = datesTickersList[day][instrument];
                    string yearMonthDay = day.Year.ToString() + @"\" + day.Month.ToString() + @"\" + day.Day.ToString();

                    string dataFile = rootTickFilesDirectory + yearMonthDay + @"\" + ticker + ".txt";

                    // Same file layout as the other loaders; dates without a file are skipped.
                    if (System.IO.File.Exists(dataFile))
                    {
                        csTimeSeries daySeries = new csTimeSeries();
                        daySeries.LoadUsingSuppliedData(GetDataFromTickFiles(dataFile, day));
                        daySeries.LoadedUsingTickFiles = true;
                        datesData.Add(day, daySeries);
                    }
                }
                tickerDataDayList.Add(instrument, datesData);
            }

            //END




            Dictionary<string, Dictionary<DateTime, List<double[]>>> rps = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
            Dictionary<string, Dictionary<DateTime, double>> ticks = new Dictionary<string, Dictionary<DateTime, double>>();
            Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>> trades = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();
            foreach (string instrument in tickerDataDayList.Keys)
            {
                Dictionary<DateTime, List<double[]>> temp1 = new Dictionary<DateTime, List<double[]>>();
                Dictionary<DateTime, double> temp11 = new Dictionary<DateTime, double>();
                Dictionary<DateTime, List<csDummyTrade>> temp2 = new Dictionary<DateTime, List<csDummyTrade>>();
                var seriesByDate = tickerDataDayList[instrument];
                foreach (DateTime day in seriesByDate.Keys)
                {
                    csTimeSeries daySeries = seriesByDate[day];

                    List<double[]> returnsData = new List<double[]>();

                    double[] timeColumn = daySeries.GetDateColumnAsDoubles(false);
                    double[] yieldData = daySeries.GetYieldDataColumn("LASTYIELD", false);
                    double[] bidVolume = daySeries.GetYieldDataColumn("BIDVOLUME", false);
                    double[] askVolume = daySeries.GetYieldDataColumn("ASKVOLUME", false);
                    // Running totals: cumulative ask minus cumulative bid, so entry i is the net
                    // delta from the first bar through bar i. Asks 10, 20 and bids 5, 30 give
                    // running sums 10, 30 and 5, 35, so cumulative delta 5, -5.
                    double[] cumulativeDeltaVolume = AddArrays(PartialSumArray(askVolume), MultiplyArray(PartialSumArray(bidVolume), -1));

                    returnsData.Add(timeColumn);
                    returnsData.Add(yieldData);
                    returnsData.Add(bidVolume);
                    returnsData.Add(askVolume);
                    returnsData.Add(cumulativeDeltaVolume);

                    temp1.Add(day, returnsData);
                    // Tick size is taken per day from the price column by GetTickSize and sets the
                    // width of the 12-tick zones below.
                    temp11.Add(day, GetTickSize(yieldData));
                    temp2.Add(day, new List<csDummyTrade>());
                }
                rps.Add(instrument, temp1);
                ticks.Add(instrument, temp11);
                trades.Add(instrument, temp2);
            }

            List<double> masterList = new List<double>();
            foreach (string instrumentKey in rps.Keys)
            {
                var tempRPS = rps[instrumentKey];
                var tempTT = ticks[instrumentKey];
                var tt = trades[instrumentKey];


                foreach (DateTime day in tempRPS.Keys)
                {
                    List<double[]> tempList = tempRPS[day];
                    double tickSize = tempTT[day];

                    DateTime start = new DateTime(day.Year, day.Month, day.Day, hourStart, minuteStart, 0);
                    DateTime end = new DateTime(day.Year, day.Month, day.Day, hourEnd, minuteEnd, 0);

                    // excess ends as the last index whose time is before the session end; it stays
                    // 0 if no bar comes before it.
                    int excess = 0;
                    double[] times = tempList[0];
                    double[] yields = tempList[1];
                    double[] bidVols = tempList[2];
                    double[] askVols = tempList[3];
                    double[] cumDeltaVols = tempList[4];
                    if (yields.Length != 0)
                    {
                        DateTime[] tempTempTime = new DateTime[times.Length];
                        double openYield = 0;
                        // Both values are overwritten on every qualifying bar. openYield ends as
                        // the price of the last bar in array order at or before the session start,
                        // or 0 when no bar qualifies.
                        for (int j = 0; j < times.Length; j++)
                        {
                            tempTempTime[j] = DateTime.FromOADate(times[j]);
                            if (tempTempTime[j] < end) { excess = j; }
                            if (tempTempTime[j] <= start) { openYield = yields[j]; }
                        }

                        // All five arrays are cut with the same arguments, so an index means the
                        // same bar in each. The price and delta extremes below are found only
                        // within this cut.
                        times = csStatisticsMath.GetSubArray(times, 0, excess);
                        yields = csStatisticsMath.GetSubArray(yields, 0, excess);
                        bidVols = csStatisticsMath.GetSubArray(bidVols, 0, excess);
                        askVols = csStatisticsMath.GetSubArray(askVols, 0, excess);
                        cumDeltaVols = csStatisticsMath.GetSubArray(cumDeltaVols, 0, excess);

                        int highIndex = IndexOfMax(yields, true);
                        int lowIndex = IndexOfMin(yields, true);
                        // High and low are the extremes of the cut range, pre-session bars
                        // included.
                        double high = yields[highIndex];
                        double low = yields[lowIndex];

                        double z = 12;

                        // The zones lie 12 ticks inside each extreme. With a high of 1100 and tick
                        // size 0.25, targetHigh is 1097; with a low of 1080, targetLow is 1083.
                        double targetHigh = high - z * tickSize;
                        double targetLow = low + z * tickSize;

                        // These hold the last index in the high zone and the last index in the low
                        // zone. The extreme bars themselves qualify when tickSize is not negative,
                        // so these end at or after highIndex and lowIndex.
                        int highAtOrAbove = 0;
                        int lowAtOrBelow = 0;
                        // These start at the extreme's index and move to the first bar from there
                        // that leaves the zone; if price never leaves, they stay at the extreme.
                        int firstBelowHighWithMTD = highIndex;  //zOut
                        int firstAboveLowWithMTD = lowIndex;    //zIn

                        // Extremes of cumulative delta within the cut range, compared below
                        // against the price indices.
                        int mtdHighIndex = IndexOfMax(cumDeltaVols, true);
                        int mtdLowIndex = IndexOfMin(cumDeltaVols, true);

                        for (int i = 0; i < times.Length; i++)
                        {
                            if (yields[i] >= targetHigh) { highAtOrAbove = i; }
                            if (yields[i] <= targetLow) { lowAtOrBelow = i; }
                        }
                        // The scan starts at the high bar, so only exits after the high count, and
                        // break keeps the first one. After a high of 1100, prices of 1099, 1098
                        // and 1096 with targetHigh 1097 give the index of 1096.
                        for (int i = highIndex; i < times.Length; i++)
                        {
                            if ((yields[i] < targetHigh))
                            {
                                firstBelowHighWithMTD = i;
                                break;
                            }
                        }
                        for (int i = lowIndex; i < times.Length; i++)
                        {
                            if ((yields[i] > targetLow))
                            {
                                firstAboveLowWithMTD = i;
                                break;
                            }
                        }


                        double varianceAssociatedWithFFF = 0;
                        double varianceAssociatedWithRRR = 0;
                        double varianceAssociatedWithFFFOld = 0;
                        double varianceAssociatedWithRRROld = 0;
                        // Each measure is the change in cumulative delta from the delta extreme to
                        // a price index, taken only when that price index comes later; otherwise
                        // it stays 0. The first pair ends at the first zone exit, and the Old pair
                        // ends at the last bar inside the zone.
                        if (firstBelowHighWithMTD > mtdHighIndex) { varianceAssociatedWithFFF = cumDeltaVols[firstBelowHighWithMTD] - cumDeltaVols[mtdHighIndex]; }
                        if (firstAboveLowWithMTD > mtdLowIndex) { varianceAssociatedWithRRR = cumDeltaVols[firstAboveLowWithMTD] - cumDeltaVols[mtdLowIndex]; }
                        if (highAtOrAbove > mtdHighIndex) { varianceAssociatedWithFFFOld = cumDeltaVols[highAtOrAbove] - cumDeltaVols[mtdHighIndex]; }
                        if (lowAtOrBelow > mtdLowIndex) { varianceAssociatedWithRRROld = cumDeltaVols[lowAtOrBelow] - cumDeltaVols[mtdLowIndex]; }


                        double varianceExReg = 0;
                        double varianceExRegLow = 0;
                        // Sums per-bar ask minus bid from the delta high to the last high-zone
                        // bar, counting only bars priced inside the zone. When the delta high
                        // comes after highAtOrAbove, the loop is empty and the sum stays 0.
                        for (int i = mtdHighIndex; i <= highAtOrAbove; i++)
                        {
                            if (yields[i] >= targetHigh) { varianceExReg += askVols[i] - bidVols[i]; }
                        }
                        for (int i = mtdLowIndex; i <= lowAtOrBelow; i++)
                        {
                            if (yields[i] <= targetLow) { varianceExRegLow += askVols[i] - bidVols[i]; }
                        }


                        double amount = 1;
                        // Only the four prices are scaled; the delta measures are written as
                        // computed.
                        if (instrumentKey.StartsWith("ES") && (day.Date >= newRules.Date)) { amount = .01; }
                        // Column order per day is fixed: open, high, low and last, then the three
                        // high-side measures, then the three low-side measures. The last price is
                        // the final bar of the trimmed array.
                        masterList.Add(amount * openYield);
                        masterList.Add(amount * high);
                        masterList.Add(amount * low);
                        masterList.Add(amount * yields[yields.Length - 1]);
                        masterList.Add(varianceAssociatedWithFFF);
                        masterList.Add(varianceAssociatedWithFFFOld);
                        masterList.Add(varianceExReg);
                        masterList.Add(varianceAssociatedWithRRR);
                        masterList.Add(varianceAssociatedWithRRROld);
                        masterList.Add(varianceExRegLow);
                    }
                }

            }


            // Days with an empty price column add nothing, so each day contributes either ten
            // values or none.
            return masterList;
        }
    }
}
