/*
 * Three methods turn purchased tick archives into per-day tick files, and they are linked only
 * through the files they read and write. UnzipPurchasedTickDataFiles2 collects the gzip CSV
 * archives of one hard-coded contract series and decompresses them. It keeps the QUOTE and TRADE
 * rows, converts their times to the local zone and appends them to text files grouped under
 * Sunday-dated folders. CreateRawTickDataFilesFromUnzippedFiles2 reads those same month-day-year
 * folders, drops quotes that repeat the previous bid and ask, gives each trade a side and a
 * running total volume, and writes the result into a year, month, day tree.
 * CreateSplicedTickDataFilesFromRawTickDataFiles walks a year, month, day tree under a separate
 * base directory and collapses consecutive trades with matching fields into one line with summed
 * volume. The methods share no state, and within each one errors are swallowed or logged per file
 * or per line.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;
using System.Globalization;

using DataAccess;

namespace TradingRelated
{
    public partial class csDatabaseRelated : csStatisticsMath
    {
        /// <summary>
        /// Walks the source tree by year, month and day. Each file whose name starts with
        /// globexTicker and has no copy yet in the destination tree is rewritten there: every run
        /// of consecutive Trade lines that share fields 0, 5 and 7 becomes one line whose field 6
        /// holds the summed volume, and other lines pass through unchanged.
        /// </summary>
        public void CreateSplicedTickDataFilesFromRawTickDataFiles(string globexTicker)
        {
            // Only the per-file catch at the bottom writes to this log.
            string logFile = @"\\tickserver.example\DataArchive\Tick Data Storage\CreateSplicedTickDataFilesLog.txt";

            char[] delimiters = new char[] { ',' };
            // This is an exact, case-sensitive match against field 2 of each line. Any other
            // value, including other casings, is treated as a non-trade line and passed through.
            string tradeType = "Trade";

            string srcBaseDir = @"\\tickserver.example\DataArchive\Tick Data Storage\RawTickData\";
            string dstBaseDir = @"\\tickserver.example\DataArchive\Tick Data Storage\SplicedTickData\";

            DirectoryInfo d0 = new DirectoryInfo(srcBaseDir);
            // Folder names at every level must parse as integers. The Convert.ToInt32 calls here
            // and below sit outside the per-file try, so one stray folder name ends the whole walk
            // with an exception.
            DirectoryInfo[] yearDirs = d0.GetDirectories();
            foreach (DirectoryInfo curYearDir in yearDirs)
            {
                int iYear = Convert.ToInt32(curYearDir.Name.Trim());
                // Destination folders are created on demand, so the destination tree mirrors the
                // source tree level by level.
                string dstYearDir = dstBaseDir + iYear.ToString() + @"\";
                if (!Directory.Exists(dstYearDir))
                {
                    Directory.CreateDirectory(dstYearDir);
                }

                DirectoryInfo[] monthDirs = curYearDir.GetDirectories();
                foreach (DirectoryInfo curMonthDir in monthDirs)
                {
                    int iMonth = Convert.ToInt32(curMonthDir.Name.Trim());
                    // The path is rebuilt from the parsed number, so leading zeros are lost: a
                    // source month folder named 05 maps to a destination folder named 5.
                    string dstMonthDir = dstBaseDir + iYear.ToString() + @"\" + iMonth.ToString() + @"\";
                    if (!Directory.Exists(dstMonthDir))
                    {
                        Directory.CreateDirectory(dstMonthDir);
                    }

                    DirectoryInfo[] dayDirs = curMonthDir.GetDirectories();
                    foreach (DirectoryInfo curDayDir in dayDirs)
                    {
                        int iDay = Convert.ToInt32(curDayDir.Name.Trim());
                        string dstDayDir = dstBaseDir + iYear.ToString() + @"\" + iMonth.ToString() + @"\" + iDay.ToString() + @"\";
                        if (!Directory.Exists(dstDayDir))
                        {
                            Directory.CreateDirectory(dstDayDir);
                        }

                        FileSystemInfo[] vFsi = curDayDir.GetFileSystemInfos();
                        foreach (FileSystemInfo curFile in vFsi)
                        {
                            // The try covers a single file. An error is logged and the loop goes
                            // on with the next entry in the same day folder.
                            try
                            {

                            string curFileName = curFile.Name;
                            
                            // This is a prefix match only, so ZN would also match any file name
                            // that merely begins with those two letters.
                            if (curFileName.StartsWith(globexTicker))
                            {

                            string srcFilePath = srcBaseDir + iYear.ToString() + @"\" + iMonth.ToString() + @"\" + iDay.ToString() + @"\" + curFileName;
                            string dstFilePath = dstDayDir + curFileName;
                            // An existing destination file is left untouched, so a rerun processes
                            // only the files that have not been spliced yet.
                            if (!File.Exists(dstFilePath))
                            {

                            List<string> vFileContents = csIO.ReadFile(srcFilePath);
                            List<string> vFileContents_splice = new List<string>();
                            // An empty source produces no destination file. The continue moves to
                            // the next entry, so the same file is read again on the next run.
                            if (vFileContents.Count == 0)
                            {
                                continue;
                            }

                            // These values describe the previous line. While that line is a Trade,
                            // prevTotalVol holds the volume summed over the run it ends, and the
                            // three strings hold the merge key of that line.
                            double prevTotalVol = 0;
                            string prevLocalTime = "";
                            string prevTradeType = "";
                            string prevClosingState = "";
                            string prevExecState = "";
                            try
                            {
                                // Split stops at 10 pieces, so anything after the ninth comma
                                // stays in the tenth piece. If the first line is too short or its
                                // volume does not parse, the catch leaves the remaining seed
                                // values empty or zero.
                                string[] temp = vFileContents[0].Split(delimiters, 10);
                                prevLocalTime = temp[0].Trim();
                                prevTradeType = temp[2].Trim();
                                if (prevTradeType == tradeType)
                                {
                                    prevExecState = temp[5].Trim();
                                    prevClosingState = temp[7].Trim();
                                    prevTotalVol = Convert.ToDouble(temp[6].Trim());
                                }
                            }
                            catch { }
                            
                            // The first line only seeds the state and is never written out. The
                            // merged trade that ends the file is flushed after the loop.
                            for (int i = 1; i < vFileContents.Count; i++)
                            {
                                try
                                {
                                    string[] vCur = vFileContents[i].Split(delimiters, 10);

                                    string curTradeType = vCur[2].Trim();
                                    string curLocalTime = vCur[0].Trim();
                                    // A trade after a trade either extends the current run or
                                    // closes it. A trade after anything else starts a new run with
                                    // its own volume.
                                    if (curTradeType == tradeType)
                                    {
                                        if (prevTradeType == tradeType)
                                        {
                                            string curExecState = vCur[5].Trim();
                                            string curClosingState = vCur[7].Trim();
                                            // The merge key is the field 0, field 7 and field 5
                                            // strings, compared exactly. Example: two trades at
                                            // the same time with equal fields and volumes 2 and 3
                                            // leave prevTotalVol at 5, and nothing is written yet.
                                            if (prevLocalTime == curLocalTime && prevClosingState == curClosingState && prevExecState == curExecState)
                                            {
                                                prevTotalVol += Convert.ToDouble(vCur[6].Trim());
                                            }
                                            else
                                            {
                                                // The output line for the run is rebuilt from line i
                                                // - 1, its last member. Field 6 is replaced by the
                                                // summed volume and only nine fields are kept, so
                                                // any tenth split piece is dropped. Continuing the
                                                // example, a trade at a new time writes that line
                                                // with volume 5 and restarts the sum at its own
                                                // volume.
                                                string[] temp = vFileContents[i - 1].Split(delimiters, 10);
                                                temp[6] = prevTotalVol.ToString();
                                                string temp2 = temp[0].Trim() + "," + temp[1].Trim() + "," + prevTradeType + "," + temp[3].Trim() + "," +
                                                    temp[4].Trim() + "," + temp[5].Trim() + "," + temp[6].Trim() + "," +
                                                    temp[7].Trim() + "," + temp[8].Trim();
                                                vFileContents_splice.Add(temp2);
                                                prevTotalVol = Convert.ToDouble(vCur[6].Trim());
                                            }
                                        }
                                        else
                                        {
                                            // This is the first trade after a non-trade line, so
                                            // the sum restarts at this line's volume. Nothing is
                                            // flushed, because the previous line was already
                                            // passed through.
                                            prevTotalVol = Convert.ToDouble(vCur[6].Trim());
                                        }
                                        // The key is always taken from the line just read, so each
                                        // trade is compared with the last member of the run, not
                                        // with its first.
                                        prevTradeType = curTradeType;
                                        prevLocalTime = curLocalTime;
                                        prevClosingState = vCur[7].Trim();
                                        prevExecState = vCur[5].Trim();
                                    }
                                    else
                                    {
                                        // A non-trade line ends any pending run. The run is
                                        // flushed before the line itself is added, so the output
                                        // keeps the source order.
                                        if (prevTradeType == tradeType)
                                        {
                                            string[] temp = vFileContents[i - 1].Split(delimiters, 10);
                                            temp[6] = prevTotalVol.ToString();
                                            string temp2 = temp[0].Trim() + "," + temp[1].Trim() + "," + prevTradeType + "," + temp[3].Trim() + "," +
                                                temp[4].Trim() + "," + temp[5].Trim() + "," + temp[6].Trim() + "," +
                                                temp[7].Trim() + "," + temp[8].Trim();
                                            vFileContents_splice.Add(temp2);
                                        }
                                        // The volume resets, but the closing and exec states keep
                                        // their old values. They are not compared again until a
                                        // Trade has set them, because the next trade takes the
                                        // branch that restarts the run.
                                        prevTotalVol = 0;
                                        vFileContents_splice.Add(vFileContents[i]);
                                        prevTradeType = curTradeType;
                                        prevLocalTime = curLocalTime;
                                    }

                                    
                                    
                                }
                                catch { }
                            }
                            // A run still open at the end of the file is flushed here, using the
                            // file's last line. This is also how a file with a single Trade line
                            // gets an output line, since the loop above does not run for it.
                            if (prevTradeType == tradeType)
                            {
                                string[] temp = vFileContents[vFileContents.Count - 1].Split(delimiters, 10);
                                temp[6] = prevTotalVol.ToString();
                                // Unlike the flushes inside the loop, field 2 here keeps the
                                // line's own value. The first nine trimmed fields are joined with
                                // commas.
                                vFileContents_splice.Add(string.Join(",", temp.Take(9).Select(item => item.Trim())));
                            }

                            // The list can be empty, for example for a file holding a single
                            // non-Trade line, and it is still written.
                            csIO.WriteToFile(dstFilePath, vFileContents_splice, false);

                            }

                            }
                            
                            
                            }
                            catch (Exception eSaving)
                            {
                                    // The log entry has three lines: the exception message, the
                                    // file name and its full path.
                                    List<string> vSomeData = new List<string>();
                                    vSomeData.Add(eSaving.Message);
                                    vSomeData.Add(" file " + curFile.Name);
                                    vSomeData.Add(curFile.FullName);
                                    csIO.WriteToFile(logFile, vSomeData, false);
                            }
                        }
                    }
                }
            }

        }
        
        /// <summary>
        /// Finds the gzip trade and quote archives of one hard-coded contract series. Each archive
        /// is then streamed through a decompressor, and its QUOTE and TRADE rows are rewritten as
        /// nine-field comma-separated lines in text files under Sunday-dated folders.
        /// </summary>
        public void UnzipPurchasedTickDataFiles2()
        {
            // Archive dates are parsed with en-US rules, so month-first dates are read the same
            // way whatever culture the machine uses.
            CultureInfo culture = new CultureInfo("en-US");
            DateTimeFormatInfo dtfi = culture.DateTimeFormat;

            char[] delimiters = new char[] { ',' };

            // This only seeds prevMostLiquidExpiry and prevExtension. Both are recomputed for
            // every month folder before any path uses them.
            DateTime r0TradeDate = DateTime.Parse("1/1/1998");

            string globexTicker1 = "ZN";
            // Parts 1 to numFilesToProcess are scanned. The part number follows the text "
            // part00", so part 3 gives the folder suffix " part003".
            int numFilesToProcess = 3;
            string futTicker = "US10YEARTN";
            string tickerPrefix = "TY";

            string surroundDir = "F:\\TickDataStorage\\PurchasedTickData\\TY\\" + futTicker + "_TRADE_QUOTE";
            string dir1 = "";
            string tradeQuoteSubDir = "\\" + futTicker + "_TRADE_QUOTE\\";
            string year = "";
            string month = "";

            DateTime prevMostLiquidExpiry = csExchangeRules.MostLiquidExpiryMonth(globexTicker1, r0TradeDate);
            string prevExtension = csExchangeRules.DateToTickerExtension(prevMostLiquidExpiry);

            // These two lists run in parallel: entry k of xFileNames is the output file name for
            // archive k, and the second phase indexes both lists with the same counter.
            List<string> vPath = new List<string>();
            List<string> xFileNames = new List<string>();

            for (int i = 1; i <= numFilesToProcess; i++)
            {

                dir1 = " part00" + i.ToString();
                DirectoryInfo d = new DirectoryInfo(surroundDir +  dir1 + tradeQuoteSubDir);
                DirectoryInfo[] Yr = d.GetDirectories();
                foreach (DirectoryInfo Year in Yr)
                {
                    year = Year.Name;

                    DirectoryInfo[] Mnth = Year.GetDirectories();
                    foreach (DirectoryInfo Month in Mnth)
                    {
                        month = Month.Name;
                        string curMonthStr = month;
                        // One leading zero is stripped before parsing, so 03 becomes 3. The raw
                        // folder name, zero included, is still used in the archive path below.
                        if (curMonthStr.StartsWith("0"))
                        {
                            curMonthStr = curMonthStr.Substring(1, curMonthStr.Length - 1);
                        }
                        int curYear = Convert.ToInt32(year);
                        int curMonth = Convert.ToInt32(curMonthStr);
                        DateTime curDate = new DateTime(curYear, curMonth, 1);
                        // The contract looked for is the one that
                        // csExchangeRules.MostLiquidExpiryMonth returns for the first day of the
                        // folder's month. DateToTickerExtension turns it into a ticker suffix.
                        prevMostLiquidExpiry = csExchangeRules.MostLiquidExpiryMonth(globexTicker1, curDate);
                        prevExtension = csExchangeRules.DateToTickerExtension(prevMostLiquidExpiry);

                        // Example: year folder 2005 and month folder 03 with suffix S give
                        // ...\2005\03\T\US10YEARTN_TRADE_QUOTE-2005-03-TYS.csv.gz under the part
                        // folder. Its output name is ZN followed by S.
                        string path1 = surroundDir +  dir1 + tradeQuoteSubDir + year + @"\" + month + @"\T\" + futTicker + "_TRADE_QUOTE-" +
                            year + "-" + month + "-" + tickerPrefix + prevExtension + ".csv.gz";
                        if (File.Exists(path1))
                        {
                            vPath.Add(path1);
                            xFileNames.Add(globexTicker1 + prevExtension);
                        }

                        int iMonth = curDate.Month;
                        // In months 3, 6, 9 and 12 the contract three months ahead is also taken
                        // when its archive exists, so those months can add two archives. For month
                        // 3 the second suffix comes from the date in month 6.
                        if (iMonth % 3 == 0)
                        {
                            string nextExtension = csExchangeRules.DateToTickerExtension(curDate.AddMonths(3));
                            string path22 = surroundDir + dir1 + tradeQuoteSubDir + year + @"\" + month + @"\T\" + futTicker + "_TRADE_QUOTE-" +
                            year + "-" + month + "-" + tickerPrefix + nextExtension + ".csv.gz";

                            if (File.Exists(path22))
                            {
                                vPath.Add(path22);
                                xFileNames.Add(globexTicker1 + nextExtension);
                            }
                        }

                    }
                }
            }
            
            // Second phase: each collected archive is decompressed line by line and written out.
            // Only vPath and xFileNames carry over from the first phase.
            string path = "";
            string dirPath = @"F:\TickDataStorage\PurchasedTickDataUnzipped\";
            string dir2 = "";

            DirectoryInfo h = new DirectoryInfo(dirPath);

            try
            {
                for (int i = 0; i < vPath.Count; i++)
                {
                    // These are declared outside the try so that the finally block can close
                    // whatever was opened before a failure.
                    FileStream inFile = null;
                    GZipStream Decompress = null;
                    StreamReader reader = null;
                    StreamWriter sw = null;
                    
                    try
                    {
                        // An archive that fails to open is skipped, and the next one is still
                        // read.
                        inFile = new FileStream(vPath[i],FileMode.Open);
                        Decompress = new GZipStream(inFile,CompressionMode.Decompress,false);

                        reader = new StreamReader(Decompress);
                        // AppendText keeps the earlier content, so this file keeps growing across
                        // archives and across runs.
                        FileInfo fileInfo = new FileInfo(@"C:\TickDataStorage\dummy.txt");
                        sw = fileInfo.AppendText();
                        // No tick carries this date, so the first Sunday tick of each archive is
                        // always seen as a new day.
                        DateTime prevDate = DateTime.Parse("1/1/1900");
                        dir2 = prevDate.Month.ToString() + "-" + prevDate.Day.ToString() + "-" + prevDate.Year.ToString();
                        dir2 = dirPath + dir2 + "\\";
                        path = dir2 + xFileNames[i] + ".txt";
                        string tickLine = "";
                        string outputLine = "";
                        while ((tickLine = reader.ReadLine()) != null) 
                        {
                            try
                            {
                                // Lines without a comma are skipped. Split stops at 13 pieces, and
                                // reading index 10 needs at least 11 of them, so a shorter line
                                // throws and is dropped by the catch below.
                                if (tickLine.IndexOf(",") >= 0)
                                {
                                    string[] vLine = tickLine.Split(delimiters, 13);
                                    string msgType = vLine[4].Trim().ToUpper();
                                    // The match ignores case and surrounding spaces, but the type
                                    // written out keeps the archive's own spelling.
                                    if ((msgType == "QUOTE") || (msgType == "TRADE"))
                                    {
                                        string tickDate = vLine[1].Trim();
                                        string tickTime = vLine[2].Trim();
                                        DateTime curDate = DateTime.Parse(tickDate + " " + tickTime, dtfi);

                                        // The parsed time is labelled UTC without being shifted,
                                        // and is then converted to the machine's local zone. The
                                        // local date picks the folder, so a tick near midnight UTC
                                        // can fall on a neighbouring local day.
                                        DateTime curDateUtc = new DateTime(curDate.Year, curDate.Month, curDate.Day,
                                            curDate.Hour, curDate.Minute, curDate.Second, curDate.Millisecond,
                                            DateTimeKind.Utc);

                                        DateTime curDateLocal = curDateUtc.ToLocalTime();

                                        // Output field 0 is the local time as DateTime ticks in
                                        // 100-nanosecond units, and field 1 is its time of day to
                                        // the millisecond.
                                        string cTicks = curDateLocal.Ticks.ToString();
                                        string cTimeOfDay = curDateLocal.ToString("HH:mm:ss.fff"); ;
                                        string curTradeType = vLine[4].Trim();
                                        string curQuote = vLine[7].Trim();
                                        string curBidVol = vLine[10].Trim();
                                        string curSide = vLine[5].Trim();
                                        string curVol = vLine[6].Trim();
                                        string unknown1 = "";
                                        string unknown2 = "";

                                        // The output order is ticks, time, type, then archive
                                        // fields 7, 10, 5 and 6, then two empty fields, which
                                        // makes nine comma-separated values.
                                        outputLine = cTicks + "," + cTimeOfDay + "," + curTradeType + "," + curQuote + "," +
                                             curBidVol + "," + curSide + "," + curVol + "," + unknown1 + "," + unknown2;

                                        // sw starts as the dummy writer; only a Sunday tick
                                        // closes it before the day folder is opened.
                                        if (sw == null || prevDate.Date != curDateLocal.Date)
                                        {
                                            // change the files when we move to another day
                                            if (sw != null && curDateLocal.DayOfWeek == DayOfWeek.Sunday)
                                            {
                                                sw.Close();
                                                sw = null;
                                            }
                                            // A new file is opened only when a Sunday tick
                                            // arrives. Ticks from other days keep going into the
                                            // Sunday file until the next Sunday. Before the first
                                            // Sunday, sw is the dummy writer, so those ticks go to
                                            // the dummy file.
                                            if (curDateLocal.DayOfWeek == DayOfWeek.Sunday)
                                            {
                                                // The folder name is month-day-year without leading
                                                // zeros, so a Sunday that is day 6 of month 3 gives
                                                // a folder named 3-6- followed by the year. The file
                                                // is named after the contract.
                                                string dayName = curDateLocal.Month.ToString() + "-" + curDateLocal.Day.ToString() + "-" + curDateLocal.Year.ToString();
                                                dir2 = dirPath + dayName + "\\";
                                                path = dir2 + xFileNames[i] + ".txt";
                                                if (!Directory.Exists(dir2))
                                                {
                                                    h.CreateSubdirectory(dayName);
                                                }

                                                FileInfo fileInfo2 = new FileInfo(path);
                                                // AppendText adds to an existing file. A rerun, or
                                                // another archive with the same output name in the
                                                // same week, appends its lines after the earlier
                                                // ones.
                                                sw = fileInfo2.AppendText();
                                                sw.WriteLine(outputLine); 
                                                // prevDate moves only here. Later ticks on the same
                                                // Sunday take the same-day branch, and ticks on
                                                // later weekdays take the else-if branch into this
                                                // same file.
                                                prevDate = curDateLocal;
                                            }
                                            else if (sw != null)
                                            {
                                                sw.WriteLine(outputLine);
                                            }
                                        }
                                        else
                                        {
                                            // entries that are on same day
                                            sw.WriteLine(outputLine);
                                        }
                                    }
                                }
                            }
                            catch (Exception e2)
                            {
                            }
                        }

                        

                          
                    }
                    catch (Exception e3)
                    { 
                    }
                    finally
                    {
                        // The objects are closed innermost first. Closing the reader already
                        // closes the chain below it, and closing a stream a second time does
                        // nothing. The writer closed here is either the dummy file or the last
                        // Sunday file.
                        if (sw != null)
                            sw.Close();
                        if (reader != null)
                            reader.Close();
                        if (Decompress != null)
                            Decompress.Close();
                        if (inFile != null)
                            inFile.Close();
                    }
                }
            }
            catch (Exception e2)
            {
            }
        }
        /// <summary>
        /// Copies every file whose name starts with globexTicker from the month-day-year folders
        /// that UnzipPurchasedTickDataFiles2 writes into a year, month, day tree. On the way it
        /// drops quotes that repeat the previous bid and ask, and rewrites each trade with a side
        /// and a running total volume.
        /// </summary>
        public void CreateRawTickDataFilesFromUnzippedFiles2(string globexTicker)
        {
            string logFile = @"\\tickserver.example\DataArchive\Tick Data Storage\CreateRawTickDataFilesLog.txt";

            char[] delimiters = new char[] { ',' };
            // This tolerance lets a price that equals the bid or the ask after conversion to
            // double count as being at that level.
            double numFuzz = .0000000001;
            // The generator is seeded from the clock, so a trade strictly between bid and ask can
            // get a different side on each run.
            Random rand = new Random();

            string srcBaseDir = @"F:\TickDataStorage\PurchasedTickDataUnzipped\";
            string dstBaseDir = @"F:\TickDataStorage\RawTickData\";

            // vSrcDirs and dstDirs are appended in the same block, so index d1 pairs each source
            // folder with its destination. srcFiles maps each source folder path to the names
            // found in it.
            List<string> vSrcDirs = new List<string>();
            Dictionary<string, List<string>> srcFiles = new Dictionary<string, List<string>>();
            List<string> dstDirs = new List<string>();

            DirectoryInfo dirs = new DirectoryInfo(srcBaseDir);
            DirectoryInfo[] vDirs = dirs.GetDirectories();
            char[] delimiter = new char[] { '-' };

            foreach (DirectoryInfo curDir in vDirs)
            {
                string curName = curDir.Name;
                if (curName.IndexOf("-") >= 0)
                {
                    // The name is read as month-day-year, so a folder named 3-6-Y goes to Y\3\6\.
                    // A name with a dash but not three parts is ignored. Parts that are not
                    // integers throw out of the method, because this scan is not inside any try.
                    string[] vDate = curName.Split(delimiter, 3);
                    if (vDate.Length == 3)
                    {
                        int day = Convert.ToInt32(vDate[1].Trim());
                        int month = Convert.ToInt32(vDate[0].Trim());
                        int year = Convert.ToInt32(vDate[2].Trim());

                        string yearDir = dstBaseDir + year + @"\";
                        string monthDir = dstBaseDir + year + @"\" + month + @"\";
                        string dayDir = dstBaseDir + year  + @"\" + month  + @"\" + day + @"\";
                        dstDirs.Add(dayDir);

                        if (!Directory.Exists(yearDir))
                        {
                            Directory.CreateDirectory(yearDir);
                        }
                        if (!Directory.Exists(monthDir))
                        {
                            Directory.CreateDirectory(monthDir);
                        }
                        if (!Directory.Exists(dayDir))
                        {
                            Directory.CreateDirectory(dayDir);
                        }

                        string curSrcDir = srcBaseDir + curName + @"\";
                        vSrcDirs.Add(curSrcDir);
                        // Only the names are stored at scan time, so files added to a folder
                        // afterwards are not processed in this call.
                        FileSystemInfo[] vFilesInfo = curDir.GetFileSystemInfos();
                        List<string> tFiles = new List<string>();
                        foreach (FileSystemInfo fsi in vFilesInfo)
                        {
                            tFiles.Add(fsi.Name);
                        }
                        srcFiles.Add(curSrcDir, tFiles);
                    }

                }
            }

            string tradeType = "Trade";
            string quoteType = "Quote";

            for (int d1 = 0; d1 < vSrcDirs.Count; d1++)
            {
                List<string> vSomeFiles = new List<string>();
                if (srcFiles.ContainsKey(vSrcDirs[d1]))
                {
                    vSomeFiles = srcFiles[vSrcDirs[d1]];
                }
                foreach(string curFile in vSomeFiles)
                {
                    try
                    {

                    // This is a prefix match only, as in the splice method.
                    if (curFile.StartsWith(globexTicker))
                    {
                        string srcFile = vSrcDirs[d1] + curFile;
                        string dstFile = dstDirs[d1] + curFile;

                        List<string> vFileContents = DataAccess.csIO.ReadFile(srcFile);
                        List<string> vFileContents_raw = new List<string>();
                        
                        // totalVol is never reset inside a file, so field 8 of each output trade
                        // is the running sum of the volumes up to and including that trade.
                        double totalVol = 0;
                        string prevTradeType = "";
                        string prevBid = "";
                        string prevAsk = "";
                        string prevExecState = "";
                        int iStartLineStamp = 0;

                        //
                        // skip everything up to and including the first quote line, which is kept
                        //
                        for (int i = 0; i < vFileContents.Count; i++)
                        {
                            iStartLineStamp = i;
                            string[] vLine2 = vFileContents[i].Split(delimiters, 10);
                            if (vLine2.Length >= 9)
                            {
                                prevTradeType = vLine2[2].Trim();
                                if (prevTradeType == quoteType)
                                {
                                    string localTime2 = vLine2[0].Trim();
                                    string utcTime2 = vLine2[1].Trim();
                                    prevBid = vLine2[3].Trim();
                                    prevAsk = vLine2[4].Trim();
                                    string bidVol2 = vLine2[5].Trim();
                                    string closingState2 = vLine2[6].Trim();
                                    prevExecState = vLine2[7].Trim();
                                    string execState2 = vLine2[8].Trim();
                                    vFileContents_raw.Add(vFileContents[i]);
                                    break;
                                }
                            }
                        }
                        // With no such quote, iStartLineStamp ends at the last index. An empty
                        // file leaves it at 0, and a quote on the last line gives the same result.
                        // In all these cases continue moves to the next file and nothing is
                        // written.
                        if (iStartLineStamp + 1 < vFileContents.Count)
                        {
                            vFileContents.RemoveRange(0, iStartLineStamp + 1);
                        }
                        else
                        {
                            continue;
                        }

                        for (int i = 0; i < vFileContents.Count; i++)
                        {
                            string[] vLine2 = vFileContents[i].Split(delimiters, 10);
                            // A line with fewer than nine fields is dropped and leaves the
                            // previous-line state unchanged.
                            if (vLine2.Length >= 9)
                            {
                                string curTradeType = vLine2[2].Trim();
                                string curVol = vLine2[6].Trim();
                                string curExecState = "";
                                string curTotalVol = "";

                                // option 1: quote right after a trade
                                // option 2: quote right after a quote, kept only when bid or ask changed
                                // option 3: anything else
                                if (curTradeType == quoteType)
                                {
                                    // option 1
                                    if (prevTradeType == tradeType)
                                    {
                                        vFileContents_raw.Add(vFileContents[i]);
                                    }
                                    // option 2
                                    else if (prevTradeType == quoteType)
                                    {
                                        string curBid = vLine2[3].Trim();
                                        string curAsk = vLine2[4].Trim();
                                        // This is a plain string comparison, so 110.5 followed by
                                        // 110.50 counts as a change and the second quote is kept.
                                        if ((curBid != prevBid) || (curAsk != prevAsk))
                                        {
                                            vFileContents_raw.Add(vFileContents[i]);
                                        }
                                    }
                                    // option 3: none of the above
                                    else
                                    {
                                        // This branch is reached after a line whose type is
                                        // neither Quote nor Trade. Such a line is itself dropped
                                        // but still becomes the previous line.
                                        vFileContents_raw.Add(vFileContents[i]);
                                    }
                                }
                                else if (curTradeType == tradeType)
                                {
                                    string cLocalTime = vLine2[0].Trim();
                                    string cUtcTime = vLine2[1].Trim();
                                    // Trades are written with empty bid and ask fields, so fields
                                    // 3 and 4 of output trade lines stay empty.
                                    string cBid = "";
                                    string cAsk = "";
                                    string cPrice = vLine2[5].Trim();

                                    //
                                    // after a quote, compare the trade price with that quote's bid and ask
                                    //
                                    if (prevTradeType == quoteType)
                                    {
                                        // An exact string match with the previous quote's bid or
                                        // ask decides first. The values are compared as numbers
                                        // only when neither string matches.
                                        if (cPrice == prevBid)
                                        {
                                            curExecState = "hit";
                                        }
                                        else if (cPrice == prevAsk)
                                        {
                                            curExecState = "take";
                                        }
                                        else
                                        {
                                            //
                                            // the de facto side is the closest thing it could 
                                            // be e.g. come closest to a bid or an ask
                                            //
                                            double dbl_bid = 0;
                                            double dbl_ask = 0;
                                            double dbl_price = 0;
                                            try
                                            {
                                                if (prevBid.Length > 0)
                                                {
                                                    dbl_bid = Convert.ToDouble(prevBid);
                                                }
                                            }
                                            catch { }
                                            try
                                            {
                                                if (prevAsk.Length > 0)
                                                {
                                                    dbl_ask = Convert.ToDouble(prevAsk);
                                                }
                                            }
                                            catch { }
                                            try
                                            {
                                                if (cPrice.Length > 0)
                                                {
                                                    dbl_price = Convert.ToDouble(cPrice);
                                                }
                                            }
                                            catch { }
                                            //
                                            // if price is at or below the bid then the side is a hit
                                            //
                                            if (dbl_price < dbl_bid + numFuzz)
                                            {
                                                curExecState = "hit";
                                            }
                                                //
                                                // if price is at or above the ask then the side is a take
                                                //
                                            else if (dbl_price > dbl_ask - numFuzz)
                                            {
                                                curExecState = "take";
                                            }
                                            else if (rand.NextDouble() < .5)
                                            {
                                                curExecState = "hit";
                                            }
                                            else
                                            {
                                                curExecState = "take";
                                            }
                                        }
                                    }
                                    //
                                    // after a trade, keep the side of that trade
                                    //
                                    else if (prevTradeType == tradeType)
                                    {
                                        // A trade right after a trade inherits that trade's side.
                                        // A trade after a line of any other type keeps an empty
                                        // side.
                                        curExecState = prevExecState;
                                    }

                                    try
                                    {
                                        // An empty or unparseable volume adds nothing to the
                                        // total, but its raw text is still written in field 6.
                                        if (curVol.Length > 0)
                                        {
                                            totalVol += Convert.ToDouble(curVol);
                                        }
                                    }
                                    catch { }
                                    curTotalVol = totalVol.ToString();

                                    string line1 = cLocalTime + "," + cUtcTime + "," + curTradeType + "," + cBid + "," +
                                        cAsk + "," + cPrice + "," + curVol + "," + curExecState + "," + curTotalVol;

                                    vFileContents_raw.Add(line1);
                                }
                                //
                                // prev is prev line in this text file
                                //
                                prevTradeType = curTradeType;
                                // The state updates for every line with nine or more fields,
                                // dropped quotes and unknown types included. After a quote,
                                // prevExecState becomes empty, which does not matter because the
                                // side is only copied when the previous line is a trade.
                                prevBid = vLine2[3].Trim();
                                prevAsk = vLine2[4].Trim();
                                prevExecState = curExecState;
                            }
                        }

                        // Unlike the splice method, there is no existence check, so every matching
                        // file is processed again on each call.
                        csIO.WriteToFile(dstFile, vFileContents_raw, false);

                    }
                    }
                    catch (Exception eSaving)
                    {
                        // The log entry records the message, the folder index with the file name,
                        // and the source folder.
                        List<string> vSomeData = new List<string>();
                        vSomeData.Add(eSaving.Message);
                        vSomeData.Add("i = " + d1.ToString() + " file " + curFile);
                        vSomeData.Add(vSrcDirs[d1]);
                        csIO.WriteToFile(logFile, vSomeData, false);
                    }
                }
            }

        }
    }
}
