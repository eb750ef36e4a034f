/*
 * Turns tick data on disk into database rows and per-day tick files. PopulateTblDailyData and
 * PopulateTblHourlyData2 read one date's folder of per-contract tick files through
 * GetDataFromTickFilesBinaryData. For each contract they insert one tblDailyData row, or one
 * tblHourlyData row per hour. Their parameterless overloads walk a fixed date range and call them
 * day by day. UnzipPurchasedTickDataFiles decompresses quarterly-contract .csv.gz archives and
 * writes their trade and quote records into one text file per local date and contract.
 * CreateRawTickDataFilesFromUnzippedFiles reads those per-date files for one ticker prefix, drops
 * repeated quotes, labels trades hit or take with a running volume, and writes them under a
 * year\month\day folder tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DataAccess;
using QLNet;
namespace TradingRelated
{
    public partial class csDatabaseRelated : csStatisticsMath
    {
        //this function populates tblHourlyData with hourly data for a particular date
        public void PopulateTblHourlyData2(DateTime rateDate)
        {
            // Every failure from any file of the date is written to this one log in the spliced
            // binary tick folder.
            string errorFileName = csUtilities.splicedBinaryTickDataFolderPath + "errorsfile.txt";
            DateTime filterDate2 = DateTime.Parse("10/16/2009", CultureInfo.InvariantCulture);
            DateTime filterDate3 = DateTime.Parse("8/10/2010", CultureInfo.InvariantCulture);

            csExchangeRules qlr = new csExchangeRules();

            // Year, month and day are not zero padded, so 5 March 2012 gives "2012\3\5".
            string s    =  rateDate.Year.ToString() + "\\" + rateDate.Month.ToString() + "\\" + rateDate.Day.ToString();

            string folderPath = csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath + s + "\\";
            DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                      
            // A date with no download folder inserts nothing and writes no log entry.
            if (!directoryInfo.Exists)
            {
                return;
            }
            
            FileSystemInfo[] fileSystemInfos = directoryInfo.GetFileSystemInfos();
            foreach (FileSystemInfo fsi in fileSystemInfos)
            {
	            // Each file is handled inside its own try, so a bad file is logged and the loop
	            // goes on with the next one.
	            try
	            {
                    string fileName = fsi.FullName;

                    // The contract code is the file name with the folder prefix and the last four
                    // characters removed. A name too short for this makes Substring throw, and the
                    // catch below logs it.
                    string apexCode = fileName.Substring(folderPath.Length, fileName.Length - folderPath.Length - 4);
                    // The root is the code without its last two characters, and those two
                    // characters are read as the contract month. Only the month numbers are
                    // compared, not the years. A file is skipped unless its month matches the most
                    // liquid expiry month for the date, so only that contract of each root is
                    // stored.
                    DateTime mostLiquidExpiryMonth = csExchangeRules.MostLiquidExpiryMonth(apexCode.Substring(0, apexCode.Length - 2), rateDate);
                    int mostLiquidExpiryMonthAsInt = mostLiquidExpiryMonth.Month;

                    DateTime tickerMonth = csExchangeRules.TickerExtensionToDate(apexCode.Substring(apexCode.Length - 2), rateDate);
                    int theMonthAsInt = tickerMonth.Month;

                    if (mostLiquidExpiryMonthAsInt != theMonthAsInt)
                    {
                        continue;
                    }

                    // The ticks are read before the length test, so a code longer than six
                    // characters is still read and then skipped. A file that yields no ticks is
                    // skipped as well.
                    List<csYieldData> ytmData = GetDataFromTickFilesBinaryData(fileName, rateDate);
		            if (ytmData.Count == 0 || apexCode.Length > 6)
		            {
			            continue;
		            }

		            string strSql = "";
                    // highValue and lowValue are the hour's highest and lowest value of the
                    // running net quantity. They start at 0.
                    double lowValue = 0;
                    double highValue = 0;
                    double volume = 0;

                    // lowValue2 is a signed running total: a hit subtracts its quantity and
                    // anything else adds it. It is never reset, so it runs across the whole day.
                    // For each hour, volume2 sums the hit quantity, highValue2 sums the other
                    // quantity and volume sums all of it.
                    double lowValue2 = lowValue;
                    double highValue2 = highValue;
                    double volume2 = volume;
                                        
                    // Grouping relies on the ticks being in time order. A row is written only when
                    // a later hour appears, so hours without ticks get no row.
                    int hour = ytmData[0].prop_value_time.Hour;
                    int i;
                    for (i = 0; i < ytmData.Count; i++)
                    {
                        
                        int newHour = ytmData[i].prop_value_time.Hour;
                        // Example: after a tick at 9:59, a tick at 10:01 first inserts the row for
                        // hour 9. Only then is its own quantity counted, so each tick falls into
                        // its own hour.
                        if (newHour > hour)
                        {
                            // The statement is built by string concatenation. Single quotes in the
                            // code are doubled, and Run_Code is written with a leading underscore.
                            // Numbers use ToString, so they follow the current culture.
                            strSql = "Insert into tblHourlyData ";
                            strSql = strSql + "( RateDate, Run_Code, Hour, HighValue, LowValue, OpenValue, CloseValue, Volume)";
                            strSql = strSql + " Values (";
                            strSql = strSql + "'" + rateDate.ToShortDateString() + "', ";
                            strSql = strSql + "'_" + apexCode.Replace("'", "''") + "', ";
                            strSql = strSql + "'" + hour.ToString() + "', ";
                            strSql = strSql + highValue.ToString() + ", ";
                            strSql = strSql + lowValue.ToString() + ", ";
                            strSql = strSql + volume2.ToString() + ", ";
                            strSql = strSql + highValue2.ToString() + ", ";
                            strSql = strSql + volume.ToString() + ")";
                            
                            csQuery query = new csQuery();
                            query.GenericNonQuery_Bool(strSql, Database.MsSQL);

                            // The per-hour sums are cleared, and high and low restart from the
                            // current net total. The next hour's range is therefore measured from
                            // where this hour ended.
                            hour = ytmData[i].prop_value_time.Hour;
                            volume = 0;
                            volume2 = 0;
                            highValue2 = 0;
                            highValue = lowValue = lowValue2;
                        }
                        volume += ytmData[i].prop_last_quantity;

                        // Trace with high and low both at 0: a hit of 5 moves the net to -5, so
                        // low becomes -5. A take of 3 then moves it to -2, which is neither above
                        // 0 nor below -5, so high stays 0 and low stays -5.
                        if (ytmData[i].prop_hit_take == csYieldData.HitTake.Hit)
                        {
                            volume2 += ytmData[i].prop_last_quantity;
                            lowValue2 -= ytmData[i].prop_last_quantity;
                        }
                        else
                        {
                            highValue2 += ytmData[i].prop_last_quantity;
                            lowValue2 += ytmData[i].prop_last_quantity;
                        }

                        // high and low start equal and each only moves outward, so low never
                        // exceeds high. A single value therefore cannot be above one and below the
                        // other, and else-if is enough.
                        if (lowValue2 > highValue)
                        {
                            highValue = lowValue2;
                        }
                        else if (lowValue2 < lowValue)
                        {
                            lowValue = lowValue2;
                        }
                    }
                    // The loop inserts only when the hour changes, so this writes the last hour,
                    // using the same columns and value order.
                    strSql = "Insert into tblHourlyData ";
                    strSql = strSql + "( RateDate, Run_Code, Hour, HighValue, LowValue, OpenValue, CloseValue, Volume)";
                    strSql = strSql + " Values (";
                    strSql = strSql + "'" + rateDate.ToShortDateString() + "', ";
                    strSql = strSql + "'_" + apexCode.Replace("'", "''") + "', ";
                    strSql = strSql + "'" + hour.ToString() + "', ";
                    strSql = strSql + highValue + ", ";
                    strSql = strSql + lowValue + ", ";
                    strSql = strSql + volume2 + ", ";
                    strSql = strSql + highValue2 + ", ";
                    strSql = strSql + volume + ")";

                    csQuery query2 = new csQuery();
                    query2.GenericNonQuery_Bool(strSql, Database.MsSQL);
                }
	            catch (Exception ex)
	            {
                    // The log entry holds the exception message, the file name and the full path.
                    List<string> errorLog = new List<string>();
                    errorLog.Add(ex.Message);
                    errorLog.Add(" file " + fsi.Name);
                    errorLog.Add(fsi.FullName);
                    csIO.WriteToFile(errorFileName, errorLog, false);
	            }
            }            
        }

        public void PopulateTblHourlyData2()
        {
            DateTime startDate = new DateTime(2011, 6, 28);
            DateTime endDate = new DateTime(2012, 10, 28);
            
            DateTime rateDate = startDate;
            // AddDays runs before the comparison, so the first date is the day after startDate and
            // endDate itself is excluded. For example, 29 June 2011 is the first date processed.
            // Saturdays are skipped but Sundays are not.
            while ((rateDate = rateDate.AddDays(1)) < endDate)
            {
                if (rateDate.DayOfWeek != DayOfWeek.Saturday)
                {
                    PopulateTblHourlyData2(rateDate);
                }                
            }
        }

        public void PopulateTblDailyData(DateTime rateDate)
        {
            // Failures go to the same log file that the hourly method uses.
            string errorFileName = csUtilities.splicedBinaryTickDataFolderPath + "errorsfile.txt";
            DateTime filterDate2 = DateTime.Parse("10/16/2009", CultureInfo.InvariantCulture);
            DateTime filterDate3 = DateTime.Parse("8/10/2010", CultureInfo.InvariantCulture);
            
            // Same unpadded year\month\day layout as the hourly method.
            string s = rateDate.Year.ToString() + "\\" + rateDate.Month.ToString() + "\\" + rateDate.Day.ToString();

            string folderPath = csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath + s + "\\";
            DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);

            if (!directoryInfo.Exists)
            {
                return;
            }

            FileSystemInfo[] fileSystemInfos = directoryInfo.GetFileSystemInfos();
            foreach (FileSystemInfo fsi in fileSystemInfos)
            {
                try
                {
                    // The folder as csUtilities writes it, not FullName: under Mono FullName
                    // turns the backslashes into '/', and the folder tests of
                    // GetDataFromTickFilesBinaryData then find no layout and return no ticks.
                    string fileName = folderPath + fsi.Name;
                    // The code is the file name without the folder and without its last four
                    // characters.
                    string apexCode = fileName.Substring(folderPath.Length, fileName.Length - folderPath.Length - 4);
                    List<csYieldData> ytmData = GetDataFromTickFilesBinaryData(fileName, rateDate);

                    // Files with no ticks, or with a code longer than six characters, add no row.
                    if (ytmData.Count == 0 || apexCode.Length > 6)
                    {
                        continue;
                    }

                    // The factor is 1 except for codes starting with "ES" on dates from 10/16/2009
                    // inclusive to 8/10/2010 exclusive. There the prices are multiplied by 0.01,
                    // so 110000 becomes 1100. Volume is never scaled.
                    double multiplyFactor = 1;
                    double divideFactor = multiplyFactor;
                    if (apexCode.StartsWith("ES") &&
                        rateDate.Date >= filterDate2.Date &&
                        rateDate.Date < filterDate3.Date)
                    {
                        divideFactor = 0.01;
                    }
                                        
                    string strSql = "";
                    // Open is the first tick's value and close the last, which relies on time
                    // order. High and low both start at the first tick.
                    double openYield = ytmData[0].prop_last_yield;
                    double closeYield = ytmData[ytmData.Count - 1].prop_last_yield;
                    double lowYield = ytmData[0].prop_last_yield;
                    double highYield = ytmData[0].prop_last_yield;
                    double volume = 0;

                    int i;
                    for (i = 0; i < ytmData.Count; i++)
                    {
                        volume += ytmData[i].prop_last_quantity;
                        // high and low start equal and only widen, so a value above high can never
                        // also be below low, and else-if is enough.
                        if (ytmData[i].prop_last_yield > highYield)
                        {
                            highYield = ytmData[i].prop_last_yield;
                        }
                        else if (ytmData[i].prop_last_yield < lowYield)
                        {
                            lowYield = ytmData[i].prop_last_yield;
                        }
                    }
                    // When the factor is 1 the multiplication is skipped.
                    if (divideFactor != multiplyFactor)
                    {
                        openYield *= divideFactor;
                        closeYield *= divideFactor;
                        lowYield *= divideFactor;
                        highYield *= divideFactor;
                    }
                    // Unlike the hourly table, Run_Code is stored here without the leading
                    // underscore.
                    strSql = "Insert into tblDailyData ";
                    strSql = strSql + "( RateDate, Run_Code, HighValue, LowValue, OpenValue, CloseValue, Volume)";
                    strSql = strSql + " Values (";
                    strSql = strSql + "'" + rateDate.ToShortDateString() + "', ";
                    strSql = strSql + "'" + apexCode.Replace("'", "''") + "', ";
                    strSql = strSql + highYield + ", ";
                    strSql = strSql + lowYield + ", ";
                    strSql = strSql + openYield + ", ";
                    strSql = strSql + closeYield + ", ";
                    strSql = strSql + volume + ")";

                    csQuery query = new csQuery();
                    query.GenericNonQuery_Bool(strSql, Database.MsSQL);
                }
                catch (Exception ex)
                {
                    List<string> errorLog = new List<string>();
                    errorLog.Add(ex.Message);
                    errorLog.Add(" file " + fsi.Name);
                    errorLog.Add(fsi.FullName);
                    csIO.WriteToFile(errorFileName, errorLog, false);
                }
            }
        }

        public void PopulateTblDailyData()
        {
            DateTime startDate = new DateTime(2012, 10, 27);
            DateTime endDate = new DateTime(2014, 7, 26);
            
            DateTime rateDate = startDate;
            // The first date is the day after startDate, endDate is excluded, and only Saturdays
            // are skipped.
            while ((rateDate = rateDate.AddDays(1)) < endDate)
            {
                if (rateDate.DayOfWeek != DayOfWeek.Saturday)
                {
                    PopulateTblDailyData(rateDate);
                }                
            }
        }
        
        
        /// <summary>
        /// Works in two phases. It first collects the existing quarterly archive files and the
        /// contract code for each. It then decompresses them from index 32 on and spreads their
        /// records into per-date text files under the unzipped storage folder.
        /// </summary>
        public void UnzipPurchasedTickDataFiles()
        {
            //populates the files having tick data of each contract from 1998 to present (that were purchased from the TickDataStore)

            DateTimeFormatInfo provider = new CultureInfo("en-US", true).DateTimeFormat;

            // Used to split each archive line into at most 13 comma fields.
            char[] delim2 = { ',' };

            DateTime d1 = DateTime.Parse("1/1/1998");
            // The part subfolders are named " part00" followed by the number, so the six parts
            // scanned are " part001" to " part006".
            int partCount = 6;

            string globexTicker = "ES";
            string globexTicker2 = "ES";
            string globexTicker3 = "ES";

            string fileName = "";
            string folderPath = "\\\\fileserver.example\\DataArchive\\Tick Data Storage\\PurchasedTickData\\SP\\" + globexTicker3 + "_TRADE_QUOTE";
            string subfolderPath = "";
            string folderPath2 = "\\" + globexTicker3 + "_TRADE_QUOTE\\";
            string yearFolder = "";
            string monthFolder = "";
            // This first expiry month is overwritten for each quarterly month folder before it is
            // used in a file name.
            DateTime mostLiquidExprMonth = csExchangeRules.MostLiquidExpiryMonth(globexTicker, d1);
            string mostLiquidExprMonthExt = csExchangeRules.DateToTickerExtension(mostLiquidExprMonth);
            
            List<string> allFileNames = new List<string>();
            List<string> globexTickerCodes = new List<string>();

            int i;
            for (i = 1; i <= partCount; i++)
            {                
                subfolderPath = " part00" + i.ToString();
                
                System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(folderPath + subfolderPath + folderPath2);
                DirectoryInfo[] subDirectories = directoryInfo.GetDirectories();

                foreach (DirectoryInfo d in subDirectories)
                {
                    yearFolder = d.Name;

                    DirectoryInfo[] subSubDirectories = d.GetDirectories();
                    foreach (DirectoryInfo d2 in subSubDirectories)
                    {
                        monthFolder = d2.Name;

                        string month = monthFolder;
                        if (month.StartsWith("0"))
                        {
                            month = month.Substring(1, month.Length - 1);
                        }

                        int theYearInt = Convert.ToInt32(yearFolder);
                        int theMonthInt = Convert.ToInt32(month);
                        // Only months divisible by 3 (3, 6, 9, 12) count as contract months. All
                        // other month folders are ignored.
                        int remainder = theMonthInt % 3;
                                                
                        if (remainder == 0)
                        {
                            DateTime dt1 = new DateTime(theYearInt, theMonthInt, 1);
                            mostLiquidExprMonth = dt1;
                            mostLiquidExprMonthExt = csExchangeRules.DateToTickerExtension(mostLiquidExprMonth);

                            // The path takes the form
                            // <part>\<ticker>_TRADE_QUOTE\<year>\<month>\E\<ticker>_TRADE_QUOTE-<year>-<month>-<ticker><extension>.csv.gz,
                            // where the extension is the one DateToTickerExtension gives for that
                            // year and month.
                            fileName = folderPath + subfolderPath + folderPath2 + yearFolder + "\\" + monthFolder + "\\E\\"
                                + globexTicker3 + "_TRADE_QUOTE-" + yearFolder + "-" + monthFolder + "-" + globexTicker2 + mostLiquidExprMonthExt + ".csv.gz";
                            // Only files that exist are added. allFileNames and globexTickerCodes
                            // are filled together, so index i in one matches index i in the other.
                            if (File.Exists(fileName))
                            {
                                allFileNames.Add(fileName);
                                globexTickerCodes.Add(globexTicker + mostLiquidExprMonthExt);
                            }
                        }
                    }
                }
            }
            string oneLine = "";
            string csvFileName = "";
            string folderPathStorageOfAllData = "\\\\fileserver.example\\DataArchive\\Tick Data Storage\\PurchasedTickDataUnzipped\\";
            string folderPath2a = "";
            string theTrueFolderPath = "";

            DirectoryInfo directoryInfo2 = new DirectoryInfo(folderPathStorageOfAllData);
            bool exists = directoryInfo2.Exists;

            try
            {
                    // The first 32 collected files are not processed. If 32 or fewer were found,
                    // the loop does nothing.
                    for (i = 32; i < allFileNames.Count; i++)
                    {
                        // The file stream, gzip stream and reader are chained, and the finally
                        // below closes them together with the writer.
                        FileStream fs1 = new FileStream(allFileNames[i], FileMode.Open);
                        GZipStream gz = new GZipStream(fs1, CompressionMode.Decompress, false);

                        StreamReader sr1 = new StreamReader(gz);

                        // The writer starts on a placeholder file so that it is never null. The
                        // first record always switches away from it because date1 starts at
                        // 1/1/1900.
                        FileInfo t = new FileInfo("C:\\TickDataStorage\\dummy.txt");
                        StreamWriter sw1 = t.AppendText();

                        try
                        {
                            // date1 is a sentinel that no record date matches, and it always holds
                            // the date of the file sw1 is currently writing to.
                            DateTime date1 = DateTime.Parse("1/1/1900");
                            folderPath2a = date1.Month.ToString() + "-" + date1.Day.ToString() + "-" + date1.Year.ToString();
                            theTrueFolderPath = folderPathStorageOfAllData + folderPath2a + "\\";
                            csvFileName = theTrueFolderPath + globexTickerCodes[i] + ".txt";                       

                            string outputLine = "";         
                            while ((oneLine = sr1.ReadLine()) != null)
                            {
                                try
                                {
                                    // Lines without a comma are skipped. Split keeps at most 13
                                    // fields, so any text past the twelfth comma stays in the last
                                    // field.
                                    if (oneLine.IndexOf(",") >= 0)
                                    {
                                        string[] fields = oneLine.Split(delim2, 13);

                                        // The record type is compared in upper case, so its case
                                        // does not matter. Records other than quotes and trades
                                        // are dropped.
                                        string typeOfRecord = fields[4].Trim().ToUpper();
                                        if (typeOfRecord == "QUOTE" || typeOfRecord == "TRADE")
                                        {
                                            string date = fields[1].Trim();
                                            string time = fields[2].Trim();

                                            // Date and time are parsed with the en-US format and
                                            // treated as UTC, then converted with ToLocalTime to
                                            // the machine's time zone. The local date decides
                                            // which day's file a record goes to.
                                            DateTime d2 = DateTime.Parse(date + " " + time, provider);
                                            DateTime utcDate2 = new DateTime(d2.Year, d2.Month, d2.Day, d2.Hour, d2.Minute, d2.Second, d2.Millisecond, DateTimeKind.Utc);
                                            DateTime localDate2 = utcDate2.ToLocalTime();
                                            string ticks = localDate2.Ticks.ToString();
                                            string time2 = localDate2.ToString("HH:mm:ss.fff");
                                            string trade = fields[4].Trim();
                                            string tradePrice = fields[7].Trim();
                                            string secSinceMidOfDay = fields[10].Trim();

                                            string bid = fields[5].Trim();
                                            string ask = fields[6].Trim();

                                            string tryLiftBuyPrice = "";
                                            string bidAskOrInvalid = "";

                                            // Writes nine comma fields: local ticks, local time as
                                            // HH:mm:ss.fff, record type, field 7, field 10, field
                                            // 5 and field 6, then two empty fields.
                                            outputLine =
                                                ticks + "," +
                                                time2 + "," +
                                                trade + "," +
                                                tradePrice + "," +
                                                secSinceMidOfDay + "," +
                                                bid + "," +
                                                ask + "," +
                                                tryLiftBuyPrice + "," +
                                                bidAskOrInvalid;

                                            // When the local date changes, the current file is
                                            // closed and the new date's file is opened for
                                            // appending. Its folder is month-day-year without
                                            // padding, for example 5 March 2010 gives "3-5-2010",
                                            // and the folder is created if missing. Because files
                                            // are appended, a rerun or a later return to a date
                                            // adds lines to what is already there.
                                            if (sw1 == null ||  date1.Date != localDate2.Date)
                                            {
                                                if (sw1 != null)
                                                {
                                                    sw1.Close();
                                                }
                                                folderPath2a = localDate2.Month.ToString() + "-" + localDate2.Day.ToString() + "-" + localDate2.Year.ToString();
                                                theTrueFolderPath = folderPathStorageOfAllData + folderPath2a + "\\";
                                                csvFileName = theTrueFolderPath + globexTickerCodes[i] + ".txt";

                                                
                                                if (!System.IO.Directory.Exists(theTrueFolderPath))
                                                {
                                                    directoryInfo2.CreateSubdirectory(folderPath2a);
                                                }
                                                FileInfo t2 = new FileInfo(csvFileName);
                                                sw1 = t2.AppendText();

                                                sw1.WriteLine(outputLine);

                                                // date1 changes only when the file switches, so
                                                // later records of the same date skip the reopen.
                                                date1 = localDate2;
                                            }
                                            else
                                            {
                                                sw1.WriteLine(outputLine);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex3)
                                {
                                    // A line that fails to parse or convert is dropped, and
                                    // reading continues with the next line.
                                    string e3 = ex3.Message;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure for one archive ends only that archive. The finally still
                            // closes its streams.
                            string e = ex.Message;
                        }
                        finally
                        {
                            // The writer is closed whichever file it has ended on.
                            if (sw1 != null)
                            {
                                sw1.Close();
                            }
                            if (sr1 != null)
                            {
                                sr1.Close();
                            }
                            if (gz != null)
                            {
                                gz.Close();
                            }
                            if (fs1 != null)
                            {
                                fs1.Close();
                            }
                        }
                    }
            }
            catch (Exception ex)
            {
                string e = ex.Message;
            }
        }

        /// <summary>
        /// For each unzipped per-date folder, it rewrites the files whose names start with
        /// globexTicker into RawTickData\&lt;year&gt;\&lt;month&gt;\&lt;day&gt;\ under the same
        /// file name. Quotes with an unchanged first pair of values are dropped, and trade lines
        /// are rebuilt with a hit or take label and a running volume.
        /// </summary>
        public void CreateRawTickDataFilesFromUnzippedFiles(string globexTicker)
        {
            // Per-file failures are logged here, and the loop goes on with the next file.
            string errorFileName = "\\\\fileserver.example\\DataArchive\\Tick Data Storage\\CreateRawTickDataFilesLog.txt";
            char[] delim2 = { ',' };
            // Tolerance for comparing a trade's value with the last bid and ask as doubles.
            double tol = 1e-10;
            // Created without an explicit seed, so the coin-flip labels for trades strictly inside
            // the spread can differ from run to run.
            Random rand1 = new Random();

            string folderPathStorageOfAllData = "\\\\fileserver.example\\DataArchive\\Tick Data Storage\\PurchasedTickDataUnzipped\\";
            string oldRawTickDataPath = "\\\\fileserver.example\\DataArchive\\Tick Data Storage\\RawTickData\\";

            string s = "";

            // dateToTickFiles maps each source folder to the names of its files. folderPaths and
            // globexCodes are filled together, so index i gives both the source folder and its
            // destination folder.
            Dictionary<string, List<string>> dateToTickFiles = new Dictionary<string, List<string>>();
            List<string> folderPaths = new List<string>();

            List<string> globexCodes = new List<string>();

            DirectoryInfo directoryInfo = new DirectoryInfo(folderPathStorageOfAllData);
            DirectoryInfo[] subDirectories = directoryInfo.GetDirectories();

            char[] delim = { '-' };
            foreach (DirectoryInfo d in subDirectories)
            {
                s = d.Name;

                // Only names with a '-' that split into exactly three parts are used. sub[0] goes
                // to mm, sub[1] to yy and sub[2] to year, so the folder "3-5-2010" maps to
                // RawTickData\2010\3\5\.
                if (s.IndexOf("-") >= 0)
                {
                    string[] sub = s.Split(delim, 3);
                    if (sub.Length == 3)
                    {
                        int yy = Convert.ToInt32(sub[1].Trim());
                        int mm = Convert.ToInt32(sub[0].Trim());
                        int year = Convert.ToInt32(sub[2].Trim());
                        string newOldRawTickDataPath = oldRawTickDataPath + year + "\\";

                        string newOldRawTickDataPath2 = oldRawTickDataPath + year + "\\" + mm + "\\";

                        string newOldRawTickDataPath3 = oldRawTickDataPath + year + "\\" + mm + "\\" + yy + "\\";

                        globexCodes.Add(newOldRawTickDataPath3);

                        // Each level of the destination tree is created if it is missing.
                        if (!System.IO.Directory.Exists(newOldRawTickDataPath))
                        {
                            System.IO.Directory.CreateDirectory(newOldRawTickDataPath);
                        }
                        if (!System.IO.Directory.Exists(newOldRawTickDataPath2))
                        {
                            System.IO.Directory.CreateDirectory(newOldRawTickDataPath2);
                        }
                        if (!System.IO.Directory.Exists(newOldRawTickDataPath3))
                        {
                            System.IO.Directory.CreateDirectory(newOldRawTickDataPath3);
                        }


                        string yearFolderPath = folderPathStorageOfAllData + s + "\\";

                        folderPaths.Add(yearFolderPath);

                        // Only the file names are stored. They are read in the second loop.
                        FileSystemInfo[] fileSystemInfos = d.GetFileSystemInfos();

                        List<string> tickFiles = new List<string>();

                        foreach (FileSystemInfo fsi in fileSystemInfos)
                        {
                            tickFiles.Add(fsi.Name);
                        }
                        dateToTickFiles.Add(yearFolderPath, tickFiles);
                    }
                }
            }
            
            string trade = "Trade";
            string quote = "Quote";

            int i;

            for (i = 0; i < folderPaths.Count; i++)
            {
                List<string> subList = new List<string>();

                // Every path in folderPaths was added to the dictionary too, so the empty default
                // list is used only if a key is missing.
                if (dateToTickFiles.ContainsKey(folderPaths[i]))
                {
                    subList = dateToTickFiles[folderPaths[i]];
                }

                foreach (string s2 in subList)
                {
                    try
                    {
                        // The prefix match is case-sensitive. The output goes to the same file
                        // name in the destination folder for this index.
                        if (s2.StartsWith(globexTicker))
                        {
                            string fileName2 = folderPaths[i] + s2;
                            string fileName3 = globexCodes[i] + s2;
                            List<string> allData = DataAccess.csIO.ReadFile(fileName2);

                            List<string> allData2 = new List<string>();


                            double cumulVol = 0;

                            // These hold the previous line's type, the last values of fields 3 and
                            // 4, and the previous trade label. They carry from one line to the
                            // next within a file.
                            string prevTradeIndicator = "";
                            string bid2 = "", ask2 = "", prevHitTakeIndicator = "";

                    int hh = 0;

                    // The first pass looks for the first line with at least nine fields whose
                    // field 2 is exactly "Quote". That line seeds the last bid, ask and label and
                    // becomes the first output line. hh ends at that line's index, or at the last
                    // index if no such line exists.
                    for (int j = 0; j < allData.Count; j++)
                    {
                        hh = j;

                        string[] numbers = allData[j].Split(delim2, 10);
                        if (numbers.Length >= 9)
                        {
                            prevTradeIndicator = numbers[2].Trim();

                            if (prevTradeIndicator == quote)
                            {
                                        string date = numbers[0].Trim();
                                        string time = numbers[1].Trim();
                                        bid2 = numbers[3].Trim();
                                        ask2 = numbers[4].Trim();
                                        string price = numbers[5].Trim();
                                        string size = numbers[6].Trim();
                                        prevHitTakeIndicator = numbers[7].Trim();
                                        string type = numbers[8].Trim();

                                        allData2.Add(allData[j]);

                                        break;
                                    }
                                }
                            }

                            // Everything up to and including the seed quote is removed. If nothing
                            // follows it, or no quote was found, or the file is empty, the file is
                            // skipped and nothing is written for it.
                            if (hh + 1 < allData.Count)
                            {
                                allData.RemoveRange(0, hh + 1);
                            }
                            else
                            {
                                continue;
                            }

                            // The second pass keeps or rewrites each remaining line. Lines with
                            // fewer than nine fields are dropped and leave the carried state
                            // unchanged.
                            for (int j = 0; j < allData.Count; j++)
                            {
                                string[] numbers2 = allData[j].Split(delim2, 10);
                                if (numbers2.Length >= 9)
                                {
                                    string tradeIndicator = numbers2[2].Trim();

                                    string cumulVol3 = numbers2[6].Trim();
                                    string hitTakeIndicator = "";
                                    string cumulVol2 = "";

                                    // A quote is kept after a trade. After another quote it is
                                    // kept only if field 3 or field 4 changed. After any other
                                    // type it is always kept.
                                    if (tradeIndicator == quote)
                                    {
                                        if (prevTradeIndicator == trade)
                                        {
                                            allData2.Add(allData[j]);
                                        }
                                        else if (prevTradeIndicator == quote)
                                        {
                                            string bid = numbers2[3].Trim();
                                            string ask = numbers2[4].Trim();

                                            // For example, two quotes in a row with the same bid
                                            // and ask keep only the first one.
                                            if (bid != bid2 || ask != ask2)
                                            {
                                                allData2.Add(allData[j]);
                                            }
                                        }
                                        else
                                        {
                                            allData2.Add(allData[j]);
                                        }
                                    }
                                    else if (tradeIndicator == trade)
                                    {
                                        string date = "";
                                        string time = numbers2[0].Trim();
                                        string mkt = numbers2[1].Trim();
                                        string price = "";

                                        double vol = 0, bid = 0, ask = 0;
                                        string hitTake = numbers2[5].Trim();

                                        // A trade after a quote is labelled by comparing field 5
                                        // with the last bid and ask, first as exact strings and
                                        // then as numbers.
                                        if (prevTradeIndicator == quote)
                                        {
                                            if (hitTake == bid2)
                                            {
                                                hitTakeIndicator = "hit";
                                            }
                                            else if (hitTake == ask2)
                                            {
                                                hitTakeIndicator = "take";
                                            }
                                            else
                                            {
                                                vol = 0;
                                                bid = 0;
                                                ask = 0;

                                                try
                                                {
                                                    // A value that is empty or fails to parse stays 0 in
                                                    // the comparison below.
                                                    if (bid2.Length > 0)
                                                    {
                                                        bid = Convert.ToDouble(bid2);
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (ask2.Length > 0)
                                                    {
                                                        ask = Convert.ToDouble(ask2);
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                                try
                                                {
                                                    if (hitTake.Length > 0)
                                                    {
                                                        vol = Convert.ToDouble(hitTake);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                                // Example: with bid "100.25", ask "100.50" and field
                                                // 5 "100.5", the strings differ. As numbers, 100.5
                                                // is not below 100.25 + tol but is above 100.50 -
                                                // tol, so the trade is a take.
                                                if (vol < (bid + tol))
                                                {
                                                    hitTakeIndicator = "hit";
                                                }
                                                else if (vol > (ask - tol))
                                                {
                                                    hitTakeIndicator = "take";
                                                }
                                                else
                                                {
                                                    // A value strictly between bid and ask, such as
                                                    // 100.375, is labelled hit or take at random with
                                                    // equal odds.
                                                    if (rand1.NextDouble() < 0.5)
                                                    {
                                                        hitTakeIndicator = "hit";
                                                    }
                                                    else
                                                    {
                                                        hitTakeIndicator = "take";
                                                    }
                                                }
                                            }
                                        }
                                        else if (prevTradeIndicator == trade)
                                        {
                                            hitTakeIndicator = prevHitTakeIndicator;
                                        }

                                            // Only trade lines add to the running volume, which
                                            // starts at 0 for each file. A size that is empty or
                                            // unparsable adds nothing.
                                            try
                                            {
                                                if (cumulVol3.Length > 0)
                                                {
                                                    cumulVol += Convert.ToDouble(cumulVol3);
                                                }
                                            }
                                            catch
                                            {
                                            }

                                        cumulVol2 = cumulVol.ToString();

                                        // The rebuilt trade line has fields 0 and 1, the type, two
                                        // empty fields, field 5, field 6, the label and the
                                        // running volume.
                                        string s4 = time + ",";
                                        s4 += mkt + ",";
                                        s4 += tradeIndicator + ",";
                                        s4 += date + ",";
                                        s4 += price + ",";
                                        s4 += hitTake + ",";
                                        s4 += cumulVol3 + ",";
                                        s4 += hitTakeIndicator + ",";
                                        s4 += cumulVol2;

                                        allData2.Add(s4);
                                    }

                                    numbers2[0].Trim();

                                    numbers2[1].Trim();

                                    // The state is updated after every line with at least nine
                                    // fields. The last bid and ask take fields 3 and 4 even from
                                    // trade lines.
                                    prevTradeIndicator = tradeIndicator;

                                        bid2 = numbers2[3].Trim();
                                        ask2 = numbers2[4].Trim();
                                        numbers2[5].Trim();
                                        numbers2[6].Trim();

                                    // Quote lines never get a label, so after a quote the carried
                                    // label becomes empty.
                                    prevHitTakeIndicator = hitTakeIndicator;
                                }
                            }
                            // The whole output list for the file is written to its destination
                            // path in one call.
                            DataAccess.csIO.WriteToFile(fileName3, allData2, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The log entry holds the message, the folder index and file name, and the
                        // source folder.
                        List<string> errorLog = new List<string>();
                        errorLog.Add(ex.Message);
                        errorLog.Add("i = " + i.ToString() + " file " + s2);
                        errorLog.Add(folderPaths[i]);
                        csIO.WriteToFile(errorFileName, errorLog, false);
                    }
                }
            }
        }
    }
}
