/*
 * Locates per-day market-data files, reads OHLC bars from comma-separated text or fixed 40-byte
 * binary records, converts text files to binary, and can fill time gaps with flat bars. The path
 * overloads that take a date, run code and root folder build root + Year\Month\Day\ + code (plus
 * an expiry suffix for futures) + extension, then hand the path to a path-based reader. Neither
 * format stores a bar's length, so readers infer one period from the smallest spacing among the
 * first ten bars. The binary writer stores only start time and prices, so the binary reader takes
 * the run code from the file name and re-derives the period the same way. A separate static
 * routine aligns a level-1 quote stream with level-2 book updates by matching a sequence of recent
 * quotes.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataAccess;
using System.IO;
using QLNet;

#endregion

namespace TradingRelated
{
  public partial class csStatisticsMath
  {
    #region "Constructors"
    #endregion

    /// <summary>
    /// Builds the level-2 binary file path for a run code and day, then delegates to the path-based
    /// overload. Futures files carry an expiry suffix chosen from the most liquid expiry month,
    /// shifted further for run codes starting with "ED".
    /// </summary>
    public List<csLevel2Update> GetLevel2UpdatesFromBinaryData(DateTime date, string runCode, string initialFilePath)
    {
      string filePath = "";
      // Month and day are not zero-padded, so month 3 becomes "3", not "03", and folder names on
      // disk must follow the same form.
      string dateDirStr = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
      // The root is concatenated directly, so initialFilePath must already end in a backslash.
      string filedir = initialFilePath + dateDirStr + "\\";
      string asaRuncode = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);

      // Non-futures files are named only by the mapped run code, e.g. "ABC" gives "ABC.bin".
      if (!csExchangeRules.IsFuturesContract(asaRuncode))
      {
        filePath = filedir + asaRuncode + ".bin";
      }
      else        //futuresContract
       {
        DateTime expiration = csExchangeRules.MostLiquidExpiryMonth(asaRuncode, date);
        // For "ED" run codes the digits after the first two characters pick the nth quarterly
        // contract: "ED3" moves the most liquid expiry forward 3 * (3 - 1) = 6 months, and "ED1"
        // leaves it unchanged.
        if (runCode.ToUpper().StartsWith("ED"))
        {
          int nthEDExpiration;
          // Convert.ToInt32 throws FormatException when the suffix is not numeric, including plain
          // "ED", where Substring(2, 0) yields an empty string.
          nthEDExpiration = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
          expiration = expiration.AddMonths(3 * (nthEDExpiration - 1));
        }
        string expirationExtension = csExchangeRules.DateToTickerExtension(expiration);
        filePath = filedir + asaRuncode + expirationExtension + ".bin";
      }

      // The path-based overload does the reading; this method only picks the file.
      return GetLevel2UpdatesFromBinaryData(filePath, date);
    }

    /// <summary>
    /// Same path construction as the overload above, but the caller chooses the futures expiry
    /// through expirationInfo instead of the "ED" suffix rule.
    /// </summary>
    public List<csLevel2Update> GetLevel2UpdatesFromBinaryData(DateTime date, string runCode, string initialFilePath, string expirationInfo)
    {
      string filePath = "";
      string dateDirStr = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
      string filedir = initialFilePath + dateDirStr + "\\";
      string asaRuncode = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);

      if (!csExchangeRules.IsFuturesContract(asaRuncode))
      {
        filePath = filedir + asaRuncode + ".bin";
      }
      else        //futuresContract
      {
        DateTime expiration;
        // Strings longer than two characters name a selection mode, while shorter ones are read as
        // a contract number. A null expirationInfo throws here, but only for futures, because
        // non-futures never reach this line.
        if(expirationInfo.Length > 2)
        {
          if(expirationInfo == "Volume")
          {
            // "Volume" calls the MostLiquidExpiryMonth overload that also receives the root
            // folder. Any other long string falls back to the two-argument overload.
            expiration = csExchangeRules.MostLiquidExpiryMonth(asaRuncode, date, initialFilePath);
          }
          else
          {
            expiration = csExchangeRules.MostLiquidExpiryMonth(asaRuncode, date);
          }
        }
        else
        {
          // A value such as "2" is parsed and passed as N to NthExpiryMonth. A non-numeric short
          // value throws FormatException.
          expiration = csExchangeRules.NthExpiryMonth(asaRuncode, date, Convert.ToInt32(expirationInfo));
        }
        string expirationExtension = csExchangeRules.DateToTickerExtension(expiration);
        filePath = filedir + asaRuncode + expirationExtension + ".bin";
      }

      return GetLevel2UpdatesFromBinaryData(filePath, date);
    }

    /// <summary>
    /// Parses a text file whose lines look like "H:M:S[.fff],open,high,low,close" into bars dated
    /// on date. It makes two passes: the first estimates one shared bar period from the opening
    /// lines, and the second builds the bars with that period. Lines that fail to parse are skipped
    /// silently.
    /// </summary>
    public List<csOHLCData> GetOHLCData(string filePath, DateTime date)
    {
      List<csOHLCData> ohlcList = new List<csOHLCData>();

      // Every line is held in memory because the file is scanned twice.
      List<string> strData = csIO.ReadFile(filePath);

      char[] commaDelimiter = { ',' };
      char[] colonDelimiter = { ':' };
      char[] periodDelimiter = { '.' };

      long tickCount = 0;
      // DateTime ticks are 100 ns, so 10,000 ticks make a millisecond. The larger units are
      // multiples of that.
      long ticksPerMillisecond = 10000L;
      long ticksPerSecond = ticksPerMillisecond * 1000L;
      long ticksPerMinute = ticksPerSecond * 60;
      long ticksPerHour = ticksPerMinute * 60;

      double minPeriodInSeconds = 0;

      // Only the first ten lines (or fewer in a short file) are sampled to estimate the period, so
      // irregular spacing later in the file does not affect it.
      int numSamples = Math.Min(10, strData.Count);
      List<DateTime> sampleTimes = new List<DateTime>();
      for (int i = 0; i < numSamples; i++)
      {
        try
        {
          // A count of 5 keeps any extra commas inside the last field, and lines with fewer than
          // five fields are ignored.
          string[] singleData = strData[i].Split(commaDelimiter, 5);
          if (singleData.Length == 5)
          {
            string[] tempStrData0 = singleData[0].Split(colonDelimiter, 3);

            long timeH = 0;
            long timeM = 0;
            long timeS = 0;
            long timeMS = 0;

            timeH = Convert.ToInt64(tempStrData0[0]);
            timeM = Convert.ToInt64(tempStrData0[1]);
            // A seconds field longer than two characters is treated as "S.fff". The digits after
            // the point are read as a whole number of milliseconds, so "15.250" gives 15 s and 250
            // ms.
            if (tempStrData0[2].Length > 2)
            {
              string[] tempStrData20 = tempStrData0[2].Split(periodDelimiter, 2);
              timeS = Convert.ToInt64(tempStrData20[0]);
              timeMS = Convert.ToInt64(tempStrData20[1]);
            }
            else
            {
              timeS = Convert.ToInt64(tempStrData0[2]);
            }

            // For 09:30:15.250 this is 9*36,000,000,000 + 30*600,000,000 + 15*10,000,000 +
            // 250*10,000 = 342,152,500,000 ticks.
            tickCount = ticksPerHour * timeH +
                        ticksPerMinute * timeM +
                        ticksPerSecond * timeS +
                        ticksPerMillisecond * timeMS;

            // The time of day is added to date as given, so date should carry no time part for the
            // result to equal the clock time in the file.
            sampleTimes.Add(date.AddTicks(tickCount));
          }
        }
        catch
        {
        }
      }

      if (sampleTimes.Count > 0)
      {
        // 86401 is one second more than a day. With only one parsed sample the loop never runs,
        // and the period stays 86401. With no samples the period stays 0.
        double leastTimeFromPreviousTick = 86401;
        for (int i = 1; i < sampleTimes.Count; ++i)
        {
          TimeSpan timeDiff = sampleTimes[i] - sampleTimes[i - 1];
          if (leastTimeFromPreviousTick > timeDiff.TotalSeconds)
          {
            leastTimeFromPreviousTick = timeDiff.TotalSeconds;
          }
        }
        minPeriodInSeconds = leastTimeFromPreviousTick;
      }

      string runCode ="";
      string filePathExcludingExtension = "";
      // The run code is the file name without ".txt", e.g. "...\ABC.txt" gives "ABC". Other
      // extensions leave it empty.
      if (filePath.EndsWith(".txt"))
      {
        filePathExcludingExtension = filePath.Substring(0, filePath.Length - 4);
        int lastStringIndex = filePathExcludingExtension.LastIndexOf("\\");
        if (lastStringIndex >= 0)
        {
          runCode = filePathExcludingExtension.Substring(lastStringIndex + 1);
        }
      }

      // Second pass over every line, with the same time parsing as the sampling pass. A parse or
      // conversion failure skips only that line.
      for (int i = 0; i < strData.Count; ++i)
      {
        try
        {
          string[] singleData = strData[i].Split(commaDelimiter, 5);
          if (singleData.Length == 5)
          {
            string[] tempStrData0 = singleData[0].Split(colonDelimiter, 3);

            long timeH = 0;
            long timeM = 0;
            long timeS = 0;
            long timeMS = 0;

            timeH = Convert.ToInt64(tempStrData0[0]);
            timeM = Convert.ToInt64(tempStrData0[1]);
            if (tempStrData0[2].Length > 2)
            {
              string[] tempStrData20 = tempStrData0[2].Split(periodDelimiter, 2);
              timeS = Convert.ToInt64(tempStrData20[0]);
              timeMS = Convert.ToInt64(tempStrData20[1]);
            }
            else
            {
              timeS = Convert.ToInt64(tempStrData0[2]);
            }

            tickCount = ticksPerHour * timeH +
                        ticksPerMinute * timeM +
                        ticksPerSecond * timeS +
                        ticksPerMillisecond * timeMS;

            DateTime orderTime = date.AddTicks(tickCount);
            double open = Convert.ToDouble(singleData[1]);
            double high = Convert.ToDouble(singleData[2]);
            double low = Convert.ToDouble(singleData[3]);
            double close = Convert.ToDouble(singleData[4]);

            // Every bar receives the same minPeriodInSeconds estimated above, not its own spacing.
            csOHLCData ohlcData = new csOHLCData(runCode, orderTime, minPeriodInSeconds, open, high, low, close);
            ohlcList.Add(ohlcData);
          }
        }
        catch
        {
        }
      }

      return ohlcList;
    }

    /// <summary>
    /// Same parsing as the two-argument overload, but inserts flat bars wherever consecutive bars
    /// leave a time gap. With fillInMissingData false it simply delegates.
    /// </summary>
    public List<csOHLCData> GetOHLCData(string filePath, DateTime date, bool fillInMissingData)
    {
      if (!fillInMissingData)
      {
        return GetOHLCData(filePath, date);
      }

      List<csOHLCData> ohlcList = new List<csOHLCData>();

      List<string> strData = csIO.ReadFile(filePath);

      char[] commaDelimiter = { ',' };
      char[] colonDelimiter = { ':' };
      char[] periodDelimiter = { '.' };

      long tickCount = 0;
      long ticksPerMillisecond = 10000L;
      long ticksPerSecond = ticksPerMillisecond * 1000L;
      long ticksPerMinute = ticksPerSecond * 60;
      long ticksPerHour = ticksPerMinute * 60;

      double minPeriodInSeconds = 0;

      int numSamples = Math.Min(10, strData.Count);
      List<DateTime> sampleTimes = new List<DateTime>();
      for (int i = 0; i < numSamples; i++)
      {
        try
        {
          string[] singleData = strData[i].Split(commaDelimiter, 5);
          if (singleData.Length == 5)
          {
            string[] tempStrData0 = singleData[0].Split(colonDelimiter, 3);

            long timeH = 0;
            long timeM = 0;
            long timeS = 0;
            long timeMS = 0;

            timeH = Convert.ToInt64(tempStrData0[0]);
            timeM = Convert.ToInt64(tempStrData0[1]);
            if (tempStrData0[2].Length > 2)
            {
              string[] tempStrData20 = tempStrData0[2].Split(periodDelimiter, 2);
              timeS = Convert.ToInt64(tempStrData20[0]);
              timeMS = Convert.ToInt64(tempStrData20[1]);
            }
            else
            {
              timeS = Convert.ToInt64(tempStrData0[2]);
            }

            tickCount = ticksPerHour * timeH +
                        ticksPerMinute * timeM +
                        ticksPerSecond * timeS +
                        ticksPerMillisecond * timeMS;

            sampleTimes.Add(date.AddTicks(tickCount));
          }
        }
        catch
        {
        }
      }

      if (sampleTimes.Count > 0)
      {
        double leastTimeFromPreviousTick = 86401;
        for (int i = 1; i < sampleTimes.Count; ++i)
        {
          TimeSpan timeDiff = sampleTimes[i] - sampleTimes[i - 1];
          if (leastTimeFromPreviousTick > timeDiff.TotalSeconds)
          {
            leastTimeFromPreviousTick = timeDiff.TotalSeconds;
          }
        }
        minPeriodInSeconds = leastTimeFromPreviousTick;
      }

      // A zero period means no samples parsed or two sample lines shared a timestamp. Gap filling
      // would need a positive period, so the plain reader is used instead.
      if (minPeriodInSeconds == 0)
      {
        return GetOHLCData(filePath, date);
      }

      string runCode ="";
      string filePathExcludingExtension = "";
      if (filePath.EndsWith(".txt"))
      {
        filePathExcludingExtension = filePath.Substring(0, filePath.Length - 4);
        int lastStringIndex = filePathExcludingExtension.LastIndexOf("\\");
        if (lastStringIndex >= 0)
        {
          runCode = filePathExcludingExtension.Substring(lastStringIndex + 1);
        }
      }

      for (int i = 0; i < strData.Count; ++i)
      {
        try
        {
          string[] singleData = strData[i].Split(commaDelimiter, 5);
          if (singleData.Length == 5)
          {
            string[] tempStrData0 = singleData[0].Split(colonDelimiter, 3);

            long timeH = 0;
            long timeM = 0;
            long timeS = 0;
            long timeMS = 0;

            timeH = Convert.ToInt64(tempStrData0[0]);
            timeM = Convert.ToInt64(tempStrData0[1]);
            if (tempStrData0[2].Length > 2)
            {
              string[] tempStrData20 = tempStrData0[2].Split(periodDelimiter, 2);
              timeS = Convert.ToInt64(tempStrData20[0]);
              timeMS = Convert.ToInt64(tempStrData20[1]);
            }
            else
            {
              timeS = Convert.ToInt64(tempStrData0[2]);
            }

            tickCount = ticksPerHour * timeH +
                        ticksPerMinute * timeM +
                        ticksPerSecond * timeS +
                        ticksPerMillisecond * timeMS;

            DateTime orderTime = date.AddTicks(tickCount);
            double open = Convert.ToDouble(singleData[1]);
            double high = Convert.ToDouble(singleData[2]);
            double low = Convert.ToDouble(singleData[3]);
            double close = Convert.ToDouble(singleData[4]);

            csOHLCData ohlcData = new csOHLCData(runCode, orderTime, minPeriodInSeconds, open, high, low, close);

            // While the last stored bar ends before the new bar starts, a filler bar is appended
            // at the last bar's EndTime. For one-minute bars whose EndTime is a minute after
            // StartTime, bars at 10:00 and 10:03 gain fillers at 10:01 and 10:02.
            if (ohlcList.Count > 0)
            {
              while (ohlcList[ohlcList.Count - 1].EndTime < ohlcData.StartTime)
              {
                // Filler bars repeat the previous Close as open, high, low and close, so prices
                // stay flat across the gap.
                csOHLCData ohlcDataMissingDataPlugIn = new csOHLCData(runCode, ohlcList[ohlcList.Count - 1].EndTime, minPeriodInSeconds, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close, ohlcList[ohlcList.Count - 1].Close);
                ohlcList.Add(ohlcDataMissingDataPlugIn);
              }
            }
            ohlcList.Add(ohlcData);
          }
        }
        catch
        {
        }
      }

      return ohlcList;
    }

    /// <summary>
    /// Same path construction as the level-2 overload but with a ".txt" file, read by the text
    /// parser without gap filling.
    /// </summary>
    public List<csOHLCData> GetOHLCData(DateTime date, string runCode, string initialFilePath)
    {
      string filePath = "";
      string dateDirStr = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
      string filedir = initialFilePath + dateDirStr + "\\";
      string asaRuncode = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);

      if (!csExchangeRules.IsFuturesContract(asaRuncode))
      {
        filePath = filedir + asaRuncode + ".txt";
      }
      else        //futuresContract
      {
        DateTime expiration = csExchangeRules.MostLiquidExpiryMonth(asaRuncode, date);
        if (runCode.ToUpper().StartsWith("ED"))
        {
          int nthEDExpiration;
          nthEDExpiration = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
          expiration = expiration.AddMonths(3 * (nthEDExpiration - 1));
        }
        string expirationExtension = csExchangeRules.DateToTickerExtension(expiration);
        filePath = filedir + asaRuncode + expirationExtension + ".txt";
      }

      return GetOHLCData(filePath, date);
    }

    /// <summary>
    /// Text-file counterpart that forwards fillInMissingData to the three-argument path reader.
    /// </summary>
    public List<csOHLCData> GetOHLCData(DateTime date, string runCode, string initialFilePath, bool fillInMissingData)
    {
      string filePath = "";
      string dateDirStr = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
      string filedir = initialFilePath + dateDirStr + "\\";
      string asaRuncode = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);

      if (!csExchangeRules.IsFuturesContract(asaRuncode))
      {
        filePath = filedir + asaRuncode + ".txt";
      }
      else        //futuresContract
      {
        DateTime expiration = csExchangeRules.MostLiquidExpiryMonth(asaRuncode, date);
        if (runCode.ToUpper().StartsWith("ED"))
        {
          int nthEDExpiration;
          nthEDExpiration = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
          expiration = expiration.AddMonths(3 * (nthEDExpiration - 1));
        }
        string expirationExtension = csExchangeRules.DateToTickerExtension(expiration);
        filePath = filedir + asaRuncode + expirationExtension + ".txt";
      }

      return GetOHLCData(filePath, date, fillInMissingData);
    }

    /// <summary>
    /// Aggregates tick records into one-minute bars keyed by the minute each tick falls in. The
    /// ticks are expected in time order, and minutes without ticks produce no bar.
    /// </summary>
    public List<csOHLCData> GetOneMinuteOHLCDataFromTickData(DateTime date, string runCode, string initialFilePath)
    {
      List<csOHLCData> oneminuteOHLCDataList = new List<csOHLCData>();

      List<csYieldData> yieldData = GetDataFromTickFiles(date, runCode, initialFilePath);

      for (int i = 0; i < yieldData.Count; ++i)
      {
        csOHLCData ohlcData = new csOHLCData();
        ohlcData.RunCode = runCode;
        ohlcData.Open = yieldData[i].prop_last_yield;
        ohlcData.Close = yieldData[i].prop_last_yield;
        ohlcData.High = yieldData[i].prop_last_yield;
        ohlcData.Low = yieldData[i].prop_last_yield;

        // Seconds and sub-seconds are dropped, so a tick at 10:04:37.5 opens the bar covering
        // [10:04, 10:05).
        DateTime periodStart = new DateTime(yieldData[i].prop_value_time.Year, yieldData[i].prop_value_time.Month, yieldData[i].prop_value_time.Day, yieldData[i].prop_value_time.Hour, yieldData[i].prop_value_time.Minute, 0);
        DateTime periodEnd = periodStart.AddMinutes(1);
        ohlcData.StartTime = periodStart;
        ohlcData.EndTime = periodEnd;

        // Consumes every consecutive tick inside the minute, updating high, low and close. The
        // bar's first tick is visited again here, which leaves its values unchanged.
        while (i < yieldData.Count && (yieldData[i].prop_value_time < periodEnd && yieldData[i].prop_value_time >= periodStart))
        {
          if (yieldData[i].prop_last_yield > ohlcData.High)
          {
            ohlcData.High = yieldData[i].prop_last_yield;
          }
          else if (yieldData[i].prop_last_yield < ohlcData.Low)
          {
            ohlcData.Low = yieldData[i].prop_last_yield;
          }
          ohlcData.Close = yieldData[i].prop_last_yield;
          i++;
        }
        // The inner loop stops on the first tick of the next minute. Stepping back one lets the
        // outer ++i land on that tick instead of skipping it. At the end of the data no step-back
        // is needed because the outer loop ends.
        if (i < yieldData.Count)
        {
          i--;
        }
        oneminuteOHLCDataList.Add(ohlcData);
      }

      return oneminuteOHLCDataList;
    }

    /// <summary>
    /// Equivalent grouping delegated to csTimeSeries with a bar length of 1 minute.
    /// </summary>
    public List<csOHLCData> GetOneMinuteOHLCDataFromTickData(List<csYieldData> tickData)
    {
      return csTimeSeries.GetNMinuteOHLCDataFromTickData(tickData, 1);
    }

    /// <summary>
    /// Converts one source file into a binary bar file at toFilePath, choosing the reader from the
    /// target folder.
    /// </summary>
    public void CreateOHLCBinaryData(string fromFilePath, string toFilePath, DateTime date)
    {
      csDatabaseRelated dbr = new csDatabaseRelated();
      List<csOHLCData> ohlcList = new List<csOHLCData>();
      // Targets under the order-book FX one-minute folder are built from order-book binary data by
      // csDatabaseRelated. Every other target is parsed as a text bar file.
      if (toFilePath.StartsWith(csUtilities.orderBookFXOneMinuteOHLCHistoryBinaryFolderPath))
      {
        ohlcList = dbr.GetOneMinuteOHLCDataFromOrderBookFXBinaryData(fromFilePath, date);
      }
      else
      {
        ohlcList = GetOHLCData(fromFilePath, date);
      }
      List<byte> list = CreateOHLCBinaryData(ohlcList);
      // An empty bar list writes nothing, so no target file is created for it.
      if (list.Count > 0)
      {
        try
        {
          using (BinaryWriter stream = new BinaryWriter(File.Create(toFilePath)))
          {
            stream.BaseStream.Write(list.ToArray(), 0, list.Count);
          }
        }
        catch (Exception ex)
        {
          // Any exception from creating or writing the file is caught here and not rethrown, so a
          // failed write reaches the caller only as a missing or partial file.
          string msg = ex.Message;
        }
      }
    }

    /// <summary>
    /// Serializes each bar as 40 bytes: Int64 StartTime ticks, then Open, High, Low and Close as
    /// doubles, in BitConverter's platform byte order.
    /// </summary>
    public List<byte> CreateOHLCBinaryData(List<csOHLCData> list)
    {
      List<byte> output = new List<byte>(40 * list.Count);

      for (int j = 0; j < list.Count; ++j)
      {
        // EndTime, period and run code are not written. GetOHLCDataFromBinaryData rebuilds them
        // from bar spacing and the file name.
        output.AddRange(BitConverter.GetBytes(list[j].StartTime.Ticks));
        output.AddRange(BitConverter.GetBytes(list[j].Open));
        output.AddRange(BitConverter.GetBytes(list[j].High));
        output.AddRange(BitConverter.GetBytes(list[j].Low));
        output.AddRange(BitConverter.GetBytes(list[j].Close));
      }

      return output;
    }

    /// <summary>
    /// Batch conversion of every file in each day folder from startDate to endDate, writing each
    /// result under the same name in the matching target day folder.
    /// </summary>
    public void CreateOHLCBinaryData(DateTime startDate, DateTime endDate, string sourceFolderInitialPath, string targetFolderInitialPath)
    {

      // Comparing only .Date makes the range inclusive of endDate, whatever the time parts are.
      for (DateTime date = startDate; date.Date <= endDate.Date; date = date.AddDays(1))
      {
        try
        {
          // A failure for one day, such as an unreadable directory, is caught below, and the loop
          // moves on to the next day.
          string sourceDir = sourceFolderInitialPath + csUtilities.GetDateDirectoryExtension(date);
          DirectoryInfo directoryInitial = new DirectoryInfo(sourceDir);

          if (directoryInitial.Exists)
          {
            FileInfo[] initialFiles = directoryInitial.GetFiles();

            string targetDir = targetFolderInitialPath + csUtilities.GetDateDirectoryExtension(date);
            if (!Directory.Exists(targetDir))
            {
              Directory.CreateDirectory(targetDir);
            }

            foreach (FileInfo file in initialFiles)
            {
              // Folder and name are concatenated directly, so the date-directory extension must
              // end in a separator for the paths to join.
              string fromFile = sourceDir + file.Name;
              string toFile = targetDir + file.Name;

              // The target keeps the source file name and its extension.
              CreateOHLCBinaryData(fromFile, toFile, date);
            }
          }
        }
        catch
        {
        }
      }

    }

    /// <summary>
    /// Reads 40-byte records written by CreateOHLCBinaryData(List). Bars are built with period 0
    /// until ten exist. The period is then fixed from their spacing and applied to those ten and to
    /// every later bar.
    /// </summary>
    public List<csOHLCData> GetOHLCDataFromBinaryData(string filePath, DateTime date)
    {

      List<csOHLCData> ohlcList = new List<csOHLCData>();

      byte[] buffer = csIO.ReadBinaryFile(filePath);

      int tickCountBytes = sizeof(Int64);
      int numMembers = 5;
      // Five 8-byte fields per record: 40 bytes.
      int totalOHLCbytesPerRecord = tickCountBytes * numMembers;

      long numRecords = buffer.LongLength / totalOHLCbytesPerRecord;

      string runCode = "";
      string filePathExcludingExtension = "";
      // The run code is the file name without ".bin". Other extensions leave it empty.
      if (filePath.EndsWith(".bin"))
      {
        filePathExcludingExtension = filePath.Substring(0, filePath.Length - 4);
        int lastStringIndex = filePathExcludingExtension.LastIndexOf("\\");
        if (lastStringIndex >= 0)
        {
          runCode = filePathExcludingExtension.Substring(lastStringIndex + 1);
        }
      }

      int currentIndex = 0;

      int i = 0;

      byte[] singleDataPlaceHolder = new byte[tickCountBytes];

      // Stays 0 for files with fewer than ten records, so those bars keep a zero period.
      double minPeriodInSeconds = 0;

      // Each pass copies five consecutive 8-byte fields into the scratch buffer and decodes them
      // in write order: ticks, open, high, low, close.
      while (currentIndex < buffer.LongLength)
      {
        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        long tickCount = BitConverter.ToInt64(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double open = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double high = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double low = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double close = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        csOHLCData ohlcData = new csOHLCData(runCode, new DateTime(tickCount), minPeriodInSeconds, open, high, low, close);

        ohlcList.Add(ohlcData);

        // Runs once, on the tenth record. It takes the smallest gap between consecutive start
        // times and rewrites each existing bar's EndTime as StartTime plus that gap, because those
        // bars were built before the period was known.
        if (ohlcList.Count == 10)
        {
          double leastTimeFromPreviousTick = 86401;
          for (int j = 1; j < ohlcList.Count; ++j)
          {
            TimeSpan timeDiff = ohlcList[j].StartTime - ohlcList[j - 1].StartTime;
            if (leastTimeFromPreviousTick > timeDiff.TotalSeconds)
            {
              leastTimeFromPreviousTick = timeDiff.TotalSeconds;
            }
          }
          minPeriodInSeconds = leastTimeFromPreviousTick;
          for (int j = 0; j < ohlcList.Count; j++)
          {
            ohlcList[j].EndTime = ohlcList[j].StartTime.AddSeconds(minPeriodInSeconds);
          }
        }
      }

      return ohlcList;
    }

    /// <summary>
    /// Reads binary bars as the two-argument overload does, then optionally inserts flat bars
    /// across time gaps.
    /// </summary>
    public List<csOHLCData> GetOHLCDataFromBinaryData(string filePath, DateTime date, bool fillInMissingData)
    {
      if (!fillInMissingData)
      {
        return GetOHLCDataFromBinaryData(filePath, date);
      }

      List<csOHLCData> ohlcList = new List<csOHLCData>();

      byte[] buffer = csIO.ReadBinaryFile(filePath);

      int tickCountBytes = sizeof(Int64);
      int numMembers = 5;
      int totalOHLCbytesPerRecord = tickCountBytes * numMembers;

      long numRecords = buffer.LongLength / totalOHLCbytesPerRecord;

      string runCode = "";
      string filePathExcludingExtension = "";
      if (filePath.EndsWith(".bin"))
      {
        filePathExcludingExtension = filePath.Substring(0, filePath.Length - 4);
        int lastStringIndex = filePathExcludingExtension.LastIndexOf("\\");
        if (lastStringIndex >= 0)
        {
          runCode = filePathExcludingExtension.Substring(lastStringIndex + 1);
        }
      }

      int currentIndex = 0;

      int i = 0;

      byte[] singleDataPlaceHolder = new byte[tickCountBytes];

      double minPeriodInSeconds = 0;

      while (currentIndex < buffer.LongLength)
      {
        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        long tickCount = BitConverter.ToInt64(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double open = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double high = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double low = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        i = 0;

        while (i < tickCountBytes)
        {
          singleDataPlaceHolder[i] = buffer[currentIndex];
          i++;
          currentIndex++;
        }
        double close = BitConverter.ToDouble(singleDataPlaceHolder, 0);

        csOHLCData ohlcData = new csOHLCData(runCode, new DateTime(tickCount), minPeriodInSeconds, open, high, low, close);

        ohlcList.Add(ohlcData);

        if (ohlcList.Count == 10)
        {
          double leastTimeFromPreviousTick = 86401;
          for (int j = 1; j < ohlcList.Count; ++j)
          {
            TimeSpan timeDiff = ohlcList[j].StartTime - ohlcList[j - 1].StartTime;
            if (leastTimeFromPreviousTick > timeDiff.TotalSeconds)
            {
              leastTimeFromPreviousTick = timeDiff.TotalSeconds;
            }
          }
          minPeriodInSeconds = leastTimeFromPreviousTick;
          for (int j = 0; j < ohlcList.Count; j++)
          {
            ohlcList[j].EndTime = ohlcList[j].StartTime.AddSeconds(minPeriodInSeconds);
          }
        }
      }

      //Fill in missing data
      double daySizeInSeconds = 86400;
      // Gap filling needs a known positive period, and the bars must span less than a day at that
      // period. With 60-second bars, 1000 bars (60,000 s) are filled, but 1500 bars (90,000 s) are
      // returned unfilled.
      if (minPeriodInSeconds > 0 && ohlcList.Count > 0 && minPeriodInSeconds * ohlcList.Count < daySizeInSeconds)
      {
        List<csOHLCData> ohlcListVerbatim = new List<csOHLCData>();
        ohlcListVerbatim.Add(ohlcList[0]);
        for (int j = 1; j < ohlcList.Count; j++)
        {
          // Same filler rule as the text reader: each missing interval repeats the previous Close
          // and starts at the previous EndTime. The result is built in a separate list so the
          // source list is not modified.
          while (ohlcListVerbatim[ohlcListVerbatim.Count - 1].EndTime < ohlcList[j].StartTime)
          {
            csOHLCData ohlcDataMissingDataPlugIn = new csOHLCData(runCode, ohlcListVerbatim[ohlcListVerbatim.Count - 1].EndTime, minPeriodInSeconds, ohlcListVerbatim[ohlcListVerbatim.Count - 1].Close, ohlcListVerbatim[ohlcListVerbatim.Count - 1].Close, ohlcListVerbatim[ohlcListVerbatim.Count - 1].Close, ohlcListVerbatim[ohlcListVerbatim.Count - 1].Close);
            ohlcListVerbatim.Add(ohlcDataMissingDataPlugIn);
          }
          ohlcListVerbatim.Add(ohlcList[j]);
        }
        return ohlcListVerbatim;
      }

      return ohlcList;
    }

    /// <summary>
    /// Binary-file counterpart of the text path overload, with the same folder layout and "ED"
    /// expiry shift but ".bin" files.
    /// </summary>
    public List<csOHLCData> GetOHLCDataFromBinaryData(DateTime date, string runCode, string initialFilePath)
    {
      string filePath = "";
      string dateDirStr = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
      string filedir = initialFilePath + dateDirStr + "\\";
      string asaRuncode = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);

      if (!csExchangeRules.IsFuturesContract(asaRuncode))
      {
        filePath = filedir + asaRuncode + ".bin";
      }
      else        //futuresContract
      {
        DateTime expiration = csExchangeRules.MostLiquidExpiryMonth(asaRuncode, date);
        if (runCode.ToUpper().StartsWith("ED"))
        {
          int nthEDExpiration;
          nthEDExpiration = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
          expiration = expiration.AddMonths(3 * (nthEDExpiration - 1));
        }
        string expirationExtension = csExchangeRules.DateToTickerExtension(expiration);
        filePath = filedir + asaRuncode + expirationExtension + ".bin";
      }

      return GetOHLCDataFromBinaryData(filePath, date);
    }

    /// <summary>
    /// Binary path overload that forwards fillInMissingData to the path-based reader.
    /// </summary>
    public List<csOHLCData> GetOHLCDataFromBinaryData(DateTime date, string runCode, string initialFilePath, bool fillInMissingData)
    {
      string filePath = "";
      string dateDirStr = date.Year.ToString() + "\\" + date.Month.ToString() + "\\" + date.Day.ToString();
      string filedir = initialFilePath + dateDirStr + "\\";
      string asaRuncode = csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial(runCode);

      if (!csExchangeRules.IsFuturesContract(asaRuncode))
      {
        filePath = filedir + asaRuncode + ".bin";
      }
      else        //futuresContract
      {
        DateTime expiration = csExchangeRules.MostLiquidExpiryMonth(asaRuncode, date);
        if (runCode.ToUpper().StartsWith("ED"))
        {
          int nthEDExpiration;
          nthEDExpiration = Convert.ToInt32(runCode.Substring(2, runCode.Length - 2));
          expiration = expiration.AddMonths(3 * (nthEDExpiration - 1));
        }
        string expirationExtension = csExchangeRules.DateToTickerExtension(expiration);
        filePath = filedir + asaRuncode + expirationExtension + ".bin";
      }

      return GetOHLCDataFromBinaryData(filePath, date, fillInMissingData);
    }

    /// <summary>
    /// Close prices only, in the same order as the bars.
    /// </summary>
    public List<double> ExtractPricesFromOHLCDataList(List<csOHLCData> ohlcDataList)
    {
      List<double> output = new List<double>(ohlcDataList.Count);

      foreach (csOHLCData data in ohlcDataList)
      {
        output.Add(data.Close);
      }
      return output;
    }

    /// <summary>
    /// Finds the level-2 index that best corresponds to a level-1 quote. It picks recent quote-only
    /// level-1 rows, then looks for a depth-0 level-2 update near the anchor's time whose bid and
    /// ask match the newest of them. Each candidate is checked by walking earlier level-2 updates
    /// against the older quotes in order. It returns 0 when too few quotes exist or no candidate
    /// matches the full sequence.
    /// </summary>
    public static int SynchronizeL1L2Data(List<csYieldData> level1Data, List<csLevel2Update> level2Data, int level1DataIndexToMatch, int level2DataStartingIndex, double timeCushionInSeconds, int matchesRequiredBefore)
    {
      int bestMatchIndexOfL1FoundInL2 = 0;

      List<int> l1MatchedPointsIndicesInL1 = new List<int>();

      // sizeDiff serves both as the volume threshold for "no trade" rows and as the tolerance on
      // quantities. priceDiff is a near-exact tolerance on prices.
      double sizeDiff = 0.5;
      double priceDiff = 0.000000000001;

      // Only top-of-book level-2 updates (Depth 0) take part in the matching.
      byte depth = 0;

      // Moves the anchor back to the nearest row with no traded volume and positive bid and ask
      // quantities. If no such row exists, the index is left unchanged.
      for (int i = level1DataIndexToMatch; i >= 0; i--)
      {
        if (level1Data[i].prop_volume < sizeDiff && level1Data[i].prop_bid_quantity > 0 && level1Data[i].prop_ask_quantity > 0)
        {
          level1DataIndexToMatch = i;
          break;
        }
      }

      // Collects quote-only rows from the anchor backward, newest first. Index 0 of the list is
      // therefore the anchor itself.
      for (int i = level1DataIndexToMatch; i >= 0; --i)
      {
        if ((level1Data[i].prop_volume < sizeDiff && level1Data[i].prop_bid_quantity > 0 && level1Data[i].prop_ask_quantity > 0))
        {
          l1MatchedPointsIndicesInL1.Add(i);
          if (l1MatchedPointsIndicesInL1.Count >= matchesRequiredBefore)
          {
            break;
          }
        }
      }

      // Too little level-1 history to form the required sequence.
      if (l1MatchedPointsIndicesInL1.Count < matchesRequiredBefore)
      {
        return bestMatchIndexOfL1FoundInL2;
      }


      // The window is exclusive at both ends: with a 2-second cushion, only updates strictly
      // within 2 s of the anchor's time qualify.
      DateTime lowerBoundary = level1Data[level1DataIndexToMatch].prop_value_time.AddSeconds(-timeCushionInSeconds);
      DateTime upperBoundary = level1Data[level1DataIndexToMatch].prop_value_time.AddSeconds(timeCushionInSeconds);

      List<int> l2MatchedPriceIndicesInL2 = new List<int>();
      List<int> noOfMatchedSequenceAfter = new List<int>();
      List<int> noOfMatchedST = new List<int>();
      List<int> noOfMatchedDP = new List<int>();

      // Scanning starts at level2DataStartingIndex, but the backward verification below may look
      // at earlier updates too.
      for (int i = level2DataStartingIndex; i < level2Data.Count; ++i)
      {
        if (level2Data[i].Depth == depth)
        {
          if ((level2Data[i].UpdateTime > lowerBoundary) && (level2Data[i].UpdateTime < upperBoundary))
          {
            // Each candidate level-2 update is compared with the newest collected quote.
            int l2SearchIndex = l1MatchedPointsIndicesInL1[0];
            bool priceMatch = false;
            bool sizeMatch = false;

            // Despite the names, priceMatch is set by the bid side (price and size) and sizeMatch
            // by the ask side. A candidate needs both.
            if (level2Data[i].Bid > level1Data[l2SearchIndex].prop_bid_yld - priceDiff && level2Data[i].Bid < level1Data[l2SearchIndex].prop_bid_yld + priceDiff &&
              level2Data[i].BidSize > level1Data[l2SearchIndex].prop_bid_quantity - sizeDiff && level2Data[i].BidSize < level1Data[l2SearchIndex].prop_bid_quantity + sizeDiff)
            {
              priceMatch = true;
            }
            if (level2Data[i].Ask > level1Data[l2SearchIndex].prop_ask_yield - priceDiff && level2Data[i].Ask < level1Data[l2SearchIndex].prop_ask_yield + priceDiff &&
              level2Data[i].AskSize > level1Data[l2SearchIndex].prop_ask_quantity - sizeDiff && level2Data[i].AskSize < level1Data[l2SearchIndex].prop_ask_quantity + sizeDiff)
            {
              sizeMatch = true;
            }

            if (priceMatch)
            {
              if (sizeMatch)
              {
                l2MatchedPriceIndicesInL2.Add(i);
                int l2MatchedIndexInL1SizeCountBefore = 0;
                int l2MatchedIndexInL1PriceCountBefore = 0;
                int l2MatchedIndexInL1SeqCountBefore = 0;
                int mismatchCountBefore = 0;

                //Let's go Backward until no match
                for (int j = i - 1; j >= 0; --j)
                {
                  if (level2Data[j].Depth == depth)
                  {
                    // Steps stop once every older quote in the list has been paired. A candidate
                    // can therefore score at most list.Count, which here equals
                    // matchesRequiredBefore.
                    if (l2MatchedIndexInL1SeqCountBefore >= l1MatchedPointsIndicesInL1.Count - 1)
                    {
                      break;
                    }
                    l2MatchedIndexInL1SeqCountBefore++;
                    // The k-th earlier depth-0 update is paired with the k-th older collected
                    // quote.
                    int l2SearchIndexDec = l1MatchedPointsIndicesInL1[l2MatchedIndexInL1SeqCountBefore];
                    bool priceMatchDec = false;
                    bool sizeMatchDec = false;
                    bool matchFoundDec = true;

                    if (level2Data[j].Bid > level1Data[l2SearchIndexDec].prop_bid_yld - priceDiff &&
                      level2Data[j].Bid < level1Data[l2SearchIndexDec].prop_bid_yld + priceDiff)
                    {
                      if (level2Data[j].BidSize > level1Data[l2SearchIndexDec].prop_bid_quantity - sizeDiff &&
                        level2Data[j].BidSize < level1Data[l2SearchIndexDec].prop_bid_quantity + sizeDiff)
                      {
                        priceMatchDec = true;
                        l2MatchedIndexInL1PriceCountBefore++;
                      }
                    }
                    else
                    {
                      matchFoundDec = false;
                    }
                    if (level2Data[j].Ask > level1Data[l2SearchIndexDec].prop_ask_yield - priceDiff &&
                      level2Data[j].Ask < level1Data[l2SearchIndexDec].prop_ask_yield + priceDiff)
                    {
                      if (level2Data[j].AskSize > level1Data[l2SearchIndexDec].prop_ask_quantity - sizeDiff &&
                        level2Data[j].AskSize < level1Data[l2SearchIndexDec].prop_ask_quantity + sizeDiff)
                      {
                        sizeMatchDec = true;
                        l2MatchedIndexInL1SizeCountBefore++;
                      }
                    }
                    else
                    {
                      matchFoundDec = false;
                    }
                    // The walk ends on any bid or ask price mismatch, or when neither side matches
                    // in size. A step with one side fully matched still counts.
                    if ((matchFoundDec == false) || (priceMatchDec == false && sizeMatchDec == false))
                    {
                      break;
                    }
                    // Counts accepted backward steps; the +1 below adds the candidate itself.
                    mismatchCountBefore++;
                  }
                }
                // With matchesRequiredBefore 3, a candidate followed by two accepted backward
                // steps scores 3 and qualifies.
                noOfMatchedSequenceAfter.Add(mismatchCountBefore + 1);
                noOfMatchedST.Add(l2MatchedIndexInL1PriceCountBefore + 1);
                noOfMatchedDP.Add(l2MatchedIndexInL1SizeCountBefore + 1);
              }
            }
          }
          else if (level2Data[i].UpdateTime >= upperBoundary)
          {
            // Level-2 data must be in time order: the first depth-0 update at or past the upper
            // boundary ends the scan.
            break;
          }
        }
      }

      int maxSize = 0;
      int maxPriceCount = 0;
      int okMatch = 0;

      // Among qualifying candidates, the one with the most fully matched sides (bid count plus ask
      // count) wins. Only the sum is compared.
      for (int i = 0; i < l2MatchedPriceIndicesInL2.Count; i++)
      {
        if (noOfMatchedSequenceAfter[i] >= matchesRequiredBefore)
        {
          okMatch++;
          // Using >= means a later candidate with an equal score replaces an earlier one.
          if (noOfMatchedST[i] + noOfMatchedDP[i] >= maxPriceCount + maxSize)
          {
            bestMatchIndexOfL1FoundInL2 = l2MatchedPriceIndicesInL2[i];
            maxSize = noOfMatchedST[i];
            maxPriceCount = noOfMatchedDP[i];
          }
        }
      }
      // A result of 0 cannot be told apart from a real match at index 0.
      return bestMatchIndexOfL1FoundInL2;
    }
  }
}
