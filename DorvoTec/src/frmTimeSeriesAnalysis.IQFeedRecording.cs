using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DorvoTec
{
  public partial class frmTimeSeriesAnalysis : System.Windows.Forms.Form
  {
    private void GetIQFeedSymbolsToWatch(DateTime thisDate)
    {
      DateTime thisMonthYearDateTime = thisDate.Date;

      // The lists are replaced before the try, so a failure in the middle leaves them empty or
      // partial, never holding stale data.
      iqFeedLevel1SymbolsToWatch = new List<String>();
      iqFeedLevel1ExchangeTickersToWatch = new List<String>();

      iqFeedLevel2SymbolsToWatch = new List<String>();
      iqFeedLevel2ExchangeTickersToWatch = new List<String>();
      iqFeedSymbolRootsToExchangeTickerRoots = new Dictionary<string, string>();

      try
      {
        //read in all the symbol roots from our local roots to watch file
        //create symbols to watch files
        List<String> symbolRootsToWatch = new List<String>();
        List<String> symbolRootsToWatchLevel2 = new List<String>();

        List<String> iqFeedFileLines = DataAccess.csIO.ReadFile(TradingRelated.csUtilities.iqFeedSymbolRootsToWatchFilePath);

        for (int i = 0; i < iqFeedFileLines.Count; i++)
        {
          if (iqFeedFileLines[i].Length > 0)
          {
            if (iqFeedFileLines[i].Contains(";"))
            {
              String[] tempArray = iqFeedFileLines[i].Split(semicolonDelimiter);
              // Expected format is root;level1flag;level2flag. A flag counts only when it is
              // exactly "1" after trimming. Shorter lines are ignored.
              if (tempArray.Length >= 3)
              {
                String tempSymbolRoot = tempArray[0].Trim();

                if (tempArray[1].Trim() == "1")
                  symbolRootsToWatch.Add(tempSymbolRoot);

                if (tempArray[2].Trim() == "1")
                  symbolRootsToWatchLevel2.Add(tempSymbolRoot);
              }
            }
          }
        }

        iqFeedFileLines = DataAccess.csIO.ReadFile(TradingRelated.csUtilities.iqFeedSymbolsToExchangeTickersFilePath);

        for (int i = 0; i < iqFeedFileLines.Count; i++)
        {
          if (iqFeedFileLines[i].Length > 0)
          {
            if (iqFeedFileLines[i].Contains(","))
            {
              String[] tempArray = iqFeedFileLines[i].Split(commaDelimiter);
              if (tempArray.Length == 2)
              {
                // Add throws on a duplicate symbol root. Lines that do not have exactly two
                // comma-separated fields are skipped.
                iqFeedSymbolRootsToExchangeTickerRoots.Add(tempArray[0].Trim(), tempArray[1].Trim());
              }
            }
          }
        }

        iqFeedFileLines = DataAccess.csIO.ReadFile(TradingRelated.csUtilities.iqFeedExchangeTickerDetailsFilePath);
        int suffixMonthsIndex = 4;
        int frontMonthsCountIndex = 5;
        int backMonthsCountIndex = 6;
        int exchangeTickerRootIndex = 7;

        Dictionary<string, int> exchangeTickerRootsToIndexes = new Dictionary<string, int>();

        for (int i = 0; i < iqFeedFileLines.Count; i++)
        {
          if (iqFeedFileLines[i].Contains(";"))
          {
            String[] tempArray = iqFeedFileLines[i].Split(semicolonDelimiter);
            // Dictionary.Add throws on a duplicate root. That ends the whole method with partially
            // built lists.
            exchangeTickerRootsToIndexes.Add(tempArray[exchangeTickerRootIndex].Trim(), i);
          }
        }

        //for each symbol root read the appropriate line from file and then add symbols and exchange tickers accordingly
        for (int i = 0; i < symbolRootsToWatch.Count; i++)
        {
          // Throws KeyNotFoundException if a watched root has no line in the details file. Column
          // 7 of that file must match the root names in the watch file exactly, after trimming.
          int fileIndex = exchangeTickerRootsToIndexes[symbolRootsToWatch[i]];

          String[] fileLine = iqFeedFileLines[fileIndex].Split(semicolonDelimiter);
          int frontMonthsCount = Convert.ToInt32(fileLine[frontMonthsCountIndex].Trim());
          int backMonthsCount = Convert.ToInt32(fileLine[backMonthsCountIndex].Trim());

          String[] suffixMonths = fileLine[suffixMonthsIndex].Split(commaDelimiter);

          List<int> monthValues = new List<int>();
          for (int j = 0; j < suffixMonths.Length; j++)
          {
            if (suffixMonths[j].Trim().Length > 0)
              monthValues.Add(Convert.ToInt32(suffixMonths[j].Trim()));
          }

          int frontMonthIndex = -1;

          DateTime currentMonthYear = new DateTime(thisMonthYearDateTime.Year, thisMonthYearDateTime.Month, 1);
          DateTime frontMonthYear = currentMonthYear;
          for (int j = 0; j < monthValues.Count; j++)
          {
            // The 1 a.m. time is needed because it makes a month equal to the current month
            // compare greater than currentMonthYear (midnight). So the current month counts as the
            // front month. Example: in March with months 3,6,9,12, March is picked, not June.
            DateTime tempDateTime = new DateTime(thisMonthYearDateTime.Year, monthValues[j], 1, 1, 0, 0);
            if (tempDateTime > currentMonthYear)
            {
              frontMonthIndex = j;
              // .Date removes the 1 a.m. time so that later comparisons and year stepping work on
              // midnight dates.
              frontMonthYear = tempDateTime.Date;
              break;
            }
          }

          //check if the current month is greater than the maxmonth that was read from the setup file
          if (frontMonthIndex < 0)
          {
            frontMonthIndex = 0;
            frontMonthYear = new DateTime(thisMonthYearDateTime.Year + 1, monthValues[0], 1);
          }

          int contractCount = frontMonthsCount;

          // Roll rule: if today is within 14 days before the front contract month, take
          // backMonthsCount contracts instead of frontMonthsCount. Example: today 2024-03-20 and
          // the front month 2024-06-01 gives 2024-05-18, which is not earlier than today, so
          // frontMonthsCount applies. Today 2024-05-25 gives 2024-05-18 earlier than today, so
          // backMonthsCount applies.
          if (frontMonthYear.AddDays(-14) < thisMonthYearDateTime)
            contractCount = backMonthsCount;

          //initialize list of expiration dates for the current contact month chain
          List<DateTime> contractMonthDateTimes = new List<DateTime>();
          contractMonthDateTimes.Add(frontMonthYear);

          //for the remaining months in the chain, calculate expiration date, appropriately setting the year number
          //we use the previous month date in the chain to figure out if the year number needs to be incremented
          for (int j = 1; j < contractCount; j++)
          {
            //determine index of month in the array of month values from the setup file
            //use modular arithmetic
            int monthsIndex = (j + frontMonthIndex) % monthValues.Count;

            DateTime tempDateTime = new DateTime(contractMonthDateTimes[j - 1].Year, monthValues[monthsIndex], 1);
            // The month index wrapped around the list, for example December followed by March, so
            // the contract belongs to the following year. This relies on the listed months being
            // ascending.
            if (tempDateTime < contractMonthDateTimes[j - 1])
              tempDateTime = tempDateTime.AddYears(1);
            contractMonthDateTimes.Add(tempDateTime);
          }

          //use the expiration dates to create the exchange contract list and the database futures dictionary keys
          for (int j = 0; j < contractMonthDateTimes.Count; j++)
          {
            String monthCode = TradingRelated.csExchangeRules.MonthToMonthCode(contractMonthDateTimes[j].Month);

            // Two-digit year for the stored symbol, for example 2024 gives "24". The IQFeed ticker
            // below uses a single digit, "4".
            String yearCode = contractMonthDateTimes[j].Year.ToString().Substring(2, 2);
            String iqFeedYearCode = contractMonthDateTimes[j].Year.ToString().Substring(3, 1);

            iqFeedLevel1SymbolsToWatch.Add(symbolRootsToWatch[i] + monthCode + yearCode);

            // Throws KeyNotFoundException if the root has no entry in the ticker-roots file. That
            // exception aborts every remaining root, since the catch wraps the whole loop.
            iqFeedLevel1ExchangeTickersToWatch.Add(iqFeedSymbolRootsToExchangeTickerRoots[symbolRootsToWatch[i]] + monthCode + iqFeedYearCode);              
          }        
        }

        // Level 2 receives a copy of every level 1 symbol. The level 2 flag list gathered above
        // does not filter it.
        for (int j = 0; j < iqFeedLevel1SymbolsToWatch.Count; j++)
          iqFeedLevel2SymbolsToWatch.Add(iqFeedLevel1SymbolsToWatch[j]);

        for (int j = 0; j < iqFeedLevel1ExchangeTickersToWatch.Count; j++)
          iqFeedLevel2ExchangeTickersToWatch.Add(iqFeedLevel1ExchangeTickersToWatch[j]);
      }
      catch (Exception CallException)
      {
        // Logging is wrapped in its own try so that an exception raised while recording an error
        // can never escape the method.
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }
    }
    /// <summary>
    /// The same chain-building rules as GetIQFeedSymbolsToWatch, but only the level 1 flag is read
    /// and only symbol-root codes are produced. On error it returns whatever was built before the
    /// failure.
    /// </summary>
    private List<String> GetIQFeedSymbolsToDownload(DateTime thisDate)
    {
      DateTime thisMonthYearDateTime = thisDate.Date;

      List<String> allIQFeedSymbols = new List<String>();
      List<String> symbolRootsToWatch = new List<String>();

      try
      {
        //read in all the symbol roots from our local roots to watch file
        //create allIQFeedSymbols
        List<String> iqFeedFileLines = DataAccess.csIO.ReadFile(TradingRelated.csUtilities.iqFeedSymbolRootsToWatchFilePath);

        for (int i = 0; i < iqFeedFileLines.Count; i++)
        {
          if (iqFeedFileLines[i].Length > 0)
          {
            if (iqFeedFileLines[i].Contains(";"))
            {
              String[] tempArray = iqFeedFileLines[i].Split(semicolonDelimiter);
              if (tempArray.Length >= 3)
              {
                String tempSymbolRoot = tempArray[0].Trim();

                if (tempArray[1].Trim() == "1")
                  symbolRootsToWatch.Add(tempSymbolRoot);
              }
            }
          }
        }

        iqFeedFileLines = DataAccess.csIO.ReadFile(TradingRelated.csUtilities.iqFeedExchangeTickerDetailsFilePath);
        int suffixMonthsIndex = 4;
        int frontMonthsCountIndex = 5;
        int backMonthsCountIndex = 6;
        int exchangeTickerRootIndex = 7;

        Dictionary<string, int> exchangeTickerRootsToIndexes = new Dictionary<string, int>();

        for (int i = 0; i < iqFeedFileLines.Count; i++)
        {
          if (iqFeedFileLines[i].Contains(";"))
          {
            String[] tempArray = iqFeedFileLines[i].Split(semicolonDelimiter);
            exchangeTickerRootsToIndexes.Add(tempArray[exchangeTickerRootIndex].Trim(), i);
          }
        }

        //for each symbol root read the appropriate line from file and then add symbols and exchange tickers accordingly
        for (int i = 0; i < symbolRootsToWatch.Count; i++)
        {
          int fileIndex = exchangeTickerRootsToIndexes[symbolRootsToWatch[i]];

          String[] fileLine = iqFeedFileLines[fileIndex].Split(semicolonDelimiter);
          int frontMonthsCount = Convert.ToInt32(fileLine[frontMonthsCountIndex].Trim());
          int backMonthsCount = Convert.ToInt32(fileLine[backMonthsCountIndex].Trim());

          String[] suffixMonths = fileLine[suffixMonthsIndex].Split(commaDelimiter);

          List<int> monthValues = new List<int>();
          for (int j = 0; j < suffixMonths.Length; j++)
          {
            if (suffixMonths[j].Trim().Length > 0)
              monthValues.Add(Convert.ToInt32(suffixMonths[j].Trim()));
          }

          int frontMonthIndex = -1;

          DateTime currentMonthYear = new DateTime(thisMonthYearDateTime.Year, thisMonthYearDateTime.Month, 1);
          DateTime frontMonthYear = currentMonthYear;
          for (int j = 0; j < monthValues.Count; j++)
          {
            DateTime tempDateTime = new DateTime(thisMonthYearDateTime.Year, monthValues[j], 1, 1, 0, 0);
            if (tempDateTime > currentMonthYear)
            {
              frontMonthIndex = j;
              frontMonthYear = tempDateTime.Date;
              break;
            }
          }

          //check if the current month is greater than the maxmonth that was read from the setup file
          if (frontMonthIndex < 0)
          {
            frontMonthIndex = 0;
            frontMonthYear = new DateTime(thisMonthYearDateTime.Year + 1, monthValues[0], 1);
          }

          int contractCount = frontMonthsCount;

          if (frontMonthYear.AddDays(-14) < thisMonthYearDateTime)
            contractCount = backMonthsCount;

          //initialize list of expiration dates for the current contact month chain
          List<DateTime> contractMonthDateTimes = new List<DateTime>();
          contractMonthDateTimes.Add(frontMonthYear);

          //for the remaining months in the chain, calculate expiration date, appropriately setting the year number
          //we use the previous month date in the chain to figure out if the year number needs to be incremented
          for (int j = 1; j < contractCount; j++)
          {
            //determine index of month in the array of month values from the setup file
            //use modular arithmetic
            int monthsIndex = (j + frontMonthIndex) % monthValues.Count;

            DateTime tempDateTime = new DateTime(contractMonthDateTimes[j - 1].Year, monthValues[monthsIndex], 1);
            if (tempDateTime < contractMonthDateTimes[j - 1])
              tempDateTime = tempDateTime.AddYears(1);
            contractMonthDateTimes.Add(tempDateTime);
          }

          //use the expiration dates to create the exchange contract list and the database futures dictionary keys
          for (int j = 0; j < contractMonthDateTimes.Count; j++)
          {
            String monthCode = TradingRelated.csExchangeRules.MonthToMonthCode(contractMonthDateTimes[j].Month);

            String yearCode = contractMonthDateTimes[j].Year.ToString().Substring(2, 2);
            
            allIQFeedSymbols.Add(symbolRootsToWatch[i] + monthCode + yearCode);
          }
        }
      }
      catch (Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }

      return allIQFeedSymbols;
    }
    /// <summary>
    /// level selects the feed: 1 for level 1, 2 for level 2. Any other value does nothing. The sequence
    /// number is advanced before the name is built, so each call produces a new FileN.bin in the
    /// date folder.
    /// </summary>
    private void SetIQFeedLevelXFilePaths(int level)
    {
      try
      {
        if (level == 1)
        {
          iqFeedLevel1FileSequence = iqFeedLevel1FileSequence + 1;

          iqFeedLevel1FileNameToWriteTo = TradingRelated.csUtilities.iqFeedRawBinaryLevel1FolderPath;
          iqFeedLevel1FileNameToWriteTo += TradingRelated.csUtilities.GetDateDirectoryExtension(iqFeedLevel1CurrentFolderDate);
          if (!Directory.Exists(iqFeedLevel1FileNameToWriteTo))
          {
            try
            {
              // If directory creation fails, the error is logged and the path is still built. The
              // later File.Create will then fail and log again.
              Directory.CreateDirectory(iqFeedLevel1FileNameToWriteTo);
            }
            catch (Exception CallException)
            {
              try
              {
                lock (iqFeedLockObject)
                {
                  iqFeedErrorMessages.Add(CallException.StackTrace);
                  iqFeedErrorMessages.Add(CallException.Message);
                }
              }
              catch
              {
              }
            }
          }
          iqFeedLevel1FileNameToWriteTo = iqFeedLevel1FileNameToWriteTo + "File" + iqFeedLevel1FileSequence.ToString();
          iqFeedLevel1FileNameToWriteTo += ".bin";

        }
        else if (level == 2)
        {
          iqFeedLevel2FileSequence = iqFeedLevel2FileSequence + 1;

          iqFeedLevel2FileNameToWriteTo = TradingRelated.csUtilities.iqFeedRawBinaryLevel2FolderPath;
          iqFeedLevel2FileNameToWriteTo += TradingRelated.csUtilities.GetDateDirectoryExtension(iqFeedLevel2CurrentFolderDate);
          if (!Directory.Exists(iqFeedLevel2FileNameToWriteTo))
          {
            try
            {
              Directory.CreateDirectory(iqFeedLevel2FileNameToWriteTo);
            }
            catch (Exception CallException)
            {
              try
              {
                lock (iqFeedLockObject)
                {
                  iqFeedErrorMessages.Add(CallException.StackTrace);
                  iqFeedErrorMessages.Add(CallException.Message);
                }
              }
              catch
              {
              }
            }
          }
          iqFeedLevel2FileNameToWriteTo = iqFeedLevel2FileNameToWriteTo + "File" + iqFeedLevel2FileSequence.ToString();
          iqFeedLevel2FileNameToWriteTo += ".bin";
        }
      }
      catch (Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }
    }
    //this section writes any pending data to disk
    private void WriteIQFeedLevel1DataToFile()
    {
      // The flag marks the buffer as busy while it is snapshotted and cleared. Data appended
      // between ToArray and Clear would be lost, which is why the window is kept this short.
      iqFeedAccessingLevel1BytesToWrite = true;
      byte[] tempByteArray = iqFeedLevel1BytesToWrite.ToArray();
      iqFeedLevel1BytesToWrite.Clear();
      // The path is captured together with the buffer, so a rename made after this point does not
      // redirect these bytes.
      String ioPath = iqFeedLevel1FileNameToWriteTo;
      iqFeedAccessingLevel1BytesToWrite = false;

      //write the bytes to file
      try
      {
        if (tempByteArray.Length > 0)
        {
          // File.Create overwrites, so each file path must be written only once.
          // SetIQFeedLevelXFilePaths supplies a new sequence number for this.
          using (BinaryWriter bw = new BinaryWriter(File.Create(ioPath)))
          {
            bw.BaseStream.Write(tempByteArray, 0, tempByteArray.Length);
          }
        }
      }
      catch (Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }

      // The first write after midnight starts end-of-day processing of the previous date on a new
      // thread. The started method resets the date straight away, but a second write before that
      // reset could start it twice.
      if (iqFeedLevel1FolderToProcessEndOfDayDataDate.Date < DateTime.Now.Date)
      {
        ThreadStart job = new ThreadStart(EndOfDayProcessDownloadedIQFeedLevel1Data);
        Thread thread = new Thread(job);
        thread.Start();
      }
    }
    private void WriteIQFeedLevel2DataToFile()
    {
      iqFeedAccessingLevel2BytesToWrite = true;
      byte[] tempByteArray = iqFeedLevel2BytesToWrite.ToArray();
      iqFeedLevel2BytesToWrite.Clear();
      String ioPath = iqFeedLevel2FileNameToWriteTo;
      iqFeedAccessingLevel2BytesToWrite = false;

      //write the bytes to file
      try
      {
        if (tempByteArray.Length > 0)
        {
          using (BinaryWriter bw = new BinaryWriter(File.Create(ioPath)))
          {
            bw.BaseStream.Write(tempByteArray, 0, tempByteArray.Length);
          }
        }
      }
      catch (Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }

      if (iqFeedLevel2FolderToProcessEndOfDayDataDate.Date < DateTime.Now.Date)
      {
        ThreadStart job = new ThreadStart(EndOfDayProcessDownloadedIQFeedLevel2Data);
        Thread thread = new Thread(job);
        thread.Start();
      }
    }
    private void WriteIQFeedErrorMessagesToFile()
    {
      // false is passed as the third argument, and the pending list is cleared only after the call
      // returns.
      DataAccess.csIO.WriteToFile(iqFeedLogFileName, iqFeedErrorMessagesToWrite, false);
      iqFeedErrorMessagesToWrite.Clear();
    }
    /*
     * this function is used during normal day operations
     * this function is executed after market has closed during the processing time
     * it saves down existing single instrument files with remaining hidden force data at ticker updates
     * it creates additional single instrument files with remaining hidden force data at time interval boundaries
     * note that the endofday method for hidden force data happens during this funciton
     * it also copies the time and sales files to the backup drive
     * the date to process data member represents the date that needs to be processed; it is reassigned to datetime.now
     * */
    private void EndOfDayProcessDownloadedIQFeedLevel1Data()
    {
      DateTime folderToProcess = iqFeedLevel1FolderToProcessEndOfDayDataDate.Date;
      // The date is reset before processing starts, so a failure here is not retried on a later
      // write.
      iqFeedLevel1FolderToProcessEndOfDayDataDate = DateTime.Now.Date;

      try
      {
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_4_9)
        {
          _csDatabaseRelated.CreateLevel1SingleInstrumentFilesFromIQFeedRawData(folderToProcess);
        }
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_5_0)
        {
          _csDatabaseRelated.CreateLevel1SingleInstrumentFilesFromIQFeedRawData_5_0(folderToProcess);
        }
      }
      catch (Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }

      try
      {
        //move the raw data files from raw data level 1 to backup drive
        string fromPath = TradingRelated.csUtilities.iqFeedRawBinaryLevel1FolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        // Substring(1) drops the drive letter, so the same folder layout is rebuilt on the backup
        // drive. This requires the source path to start with a single-character drive letter.
        string toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        // Directory.Delete without recursion throws if anything is left in the folder. The
        // remaining steps are then skipped and logged.
        System.IO.Directory.Delete(fromPath);

        //move the hidden force data files from hidden force folder to backup drive
        fromPath = TradingRelated.csUtilities.iqFeedLevel1BinaryFolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        System.IO.Directory.Delete(fromPath);

        //copy the time and sales data files from time an sales folder to backup drive
        fromPath = TradingRelated.csUtilities.iqFeedTimeAndSalesBinaryFolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        // Time and sales files are copied rather than moved, so they stay in place locally.
        DataAccess.csIO.CopyAllFiles(fromPath, toPath, false, false);
      }
      catch (Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }
    }
    /*
     * this function is executed after market has closed during the processing time
     * it saves down existing single instrument files with remaining hidden force data at ticker updates
     * it creates additional single instrument files with remaining hidden force data at time interval boundaries
     * note that the endofday method for hidden force data happens during this funciton
     * it also copies the time and sales files to the backup drive
     * the date to process represents the date that needs to be processed; it remains unaltered
     * */
    private void EndOfDayProcessDownloadedIQFeedLevel1Data(DateTime dateToProcess)
    {
      DateTime folderToProcess = dateToProcess;

      UpdateListBoxLogsHandler d1 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d1, new object[] { "Starting EndOfDayProcessDownloadedIQFeedLevel1Data..." });

      UpdateListBoxLogsHandler d2 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d2, new object[] { "Creating Level1 single instrument files from raw data..." });

      try
      {
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_4_9)
        {
          // An error here is reported, and the file moves still go ahead.
          _csDatabaseRelated.CreateLevel1SingleInstrumentFilesFromIQFeedRawData(folderToProcess);
        }
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_5_0)
        {
          _csDatabaseRelated.CreateLevel1SingleInstrumentFilesFromIQFeedRawData_5_0(folderToProcess);
        }
      }
      catch (Exception CallException)
      {
        UpdateListBoxLogsHandler d3 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d3, new object[] { "Error occured while creating Level1 single instrument files from raw data" });

        UpdateListBoxLogsHandler d4 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d4, new object[] { CallException.Message });
      }

      UpdateListBoxLogsHandler d5 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d5, new object[] { "Moving files to backup drive..." });

      try
      {
        //move the raw data files from raw data level 1 to backup drive
        string fromPath = TradingRelated.csUtilities.iqFeedRawBinaryLevel1FolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        string toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        System.IO.Directory.Delete(fromPath);

        //move the hidden force data files from hidden force folder to backup drive
        fromPath = TradingRelated.csUtilities.iqFeedLevel1BinaryFolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        System.IO.Directory.Delete(fromPath);

        //copy the time and sales data files from time an sales folder to backup drive
        fromPath = TradingRelated.csUtilities.iqFeedTimeAndSalesBinaryFolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.CopyAllFiles(fromPath, toPath, false, false);
      }
      catch (Exception CallException)
      {
        UpdateListBoxLogsHandler d3 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d3, new object[] { "Error occured while moving files to backup drive" });

        UpdateListBoxLogsHandler d4 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d4, new object[] { CallException.Message });
      }

      UpdateListBoxLogsHandler d6 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d6, new object[] { "Ending EndOfDayProcessDownloadedIQFeedLevel1Data..." });
    }
    /*
     * this function is used during normal day operations
     * this function is executed after market has closed during the processing time
     * it saves down existing single instrument files with remaining hidden force data at ticker updates
     * it creates additional single instrument files with remaining hidden force data at time interval boundaries
     * note that the endofday method for hidden force data happens during this funciton
     * the date to process data member represents the date that needs to be processed; it is reassigned to datetime.now
     * */
    private void EndOfDayProcessDownloadedIQFeedLevel2Data()
    {
      // The level 2 counterpart of the level 1 method. Here no time and sales files are copied.
      DateTime folderToProcess = iqFeedLevel2FolderToProcessEndOfDayDataDate.Date;
      iqFeedLevel2FolderToProcessEndOfDayDataDate = DateTime.Now.Date;

      try
      {
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_4_9)
        {
          _csDatabaseRelated.CreateLevel2SingleInstrumentFilesFromIQFeedRawData(folderToProcess);
        }
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_5_0)
        {
          _csDatabaseRelated.CreateLevel2SingleInstrumentFilesFromIQFeedRawData_5_0(folderToProcess);
        }
      }
      catch(Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }

      try
      {
        //move the raw data files from raw data directory to backup drive raw data directory
        string fromPath = TradingRelated.csUtilities.iqFeedRawBinaryLevel2FolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        string toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        System.IO.Directory.Delete(fromPath);

        //move the hidden force data files from hidden force data directory to backup drive hidden force data directory
        fromPath = TradingRelated.csUtilities.iqFeedLevel2BinaryFolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        System.IO.Directory.Delete(fromPath);
      }
      catch (Exception CallException)
      {
        try
        {
          lock (iqFeedLockObject)
          {
            iqFeedErrorMessages.Add(CallException.StackTrace);
            iqFeedErrorMessages.Add(CallException.Message);
          }
        }
        catch
        {
        }
      }
    }
    /*
     * this function is executed after market has closed during the processing time
     * it saves down existing single instrument files with remaining hidden force data at ticker updates
     * it creates additional single instrument files with remaining hidden force data at time interval boundaries
     * note that the endofday method for hidden force data happens during this funciton
     * the date to process represents the date that needs to be processed; it remains unaltered
     * */
    private void EndOfDayProcessDownloadedIQFeedLevel2Data(DateTime dateToProcess)
    {
      DateTime folderToProcess = dateToProcess;

      UpdateListBoxLogsHandler d1 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d1, new object[] { "Starting EndOfDayProcessDownloadedIQFeedLevel2Data..." });

      UpdateListBoxLogsHandler d2 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d2, new object[] { "Creating Level2 single instrument files from raw data..." });

      try
      {
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_4_9)
        {
          _csDatabaseRelated.CreateLevel2SingleInstrumentFilesFromIQFeedRawData(folderToProcess);
        }
        if (iqFeedProtocolVersion == iqFeedProtocolVersion_5_0)
        {
          _csDatabaseRelated.CreateLevel2SingleInstrumentFilesFromIQFeedRawData_5_0(folderToProcess);
        }
      }
      catch (Exception CallException)
      {
        UpdateListBoxLogsHandler d3 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d3, new object[] { "Error occured while creating Level2 single instrument files from raw data" });

        UpdateListBoxLogsHandler d4 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d4, new object[] { CallException.Message });
      }

      UpdateListBoxLogsHandler d5 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d5, new object[] { "Moving files to backup drive..." });

      try
      {
        //move the raw data files from raw data directory to backup drive raw data directory
        string fromPath = TradingRelated.csUtilities.iqFeedRawBinaryLevel2FolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        string toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        System.IO.Directory.Delete(fromPath);

        //move the hidden force data files from hidden force data directory to backup drive hidden force data directory
        fromPath = TradingRelated.csUtilities.iqFeedLevel2BinaryFolderPath + TradingRelated.csUtilities.GetDateDirectoryExtension(folderToProcess);
        toPath = TradingRelated.csUtilities.backupDriveLetter + fromPath.Substring(1);

        DataAccess.csIO.MoveAllFiles(fromPath, toPath, false, false);
        System.IO.Directory.Delete(fromPath);
      }
      catch (Exception CallException)
      {
        UpdateListBoxLogsHandler d3 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d3, new object[] { "Error occured while moving files to backup drive" });

        UpdateListBoxLogsHandler d4 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
        this.Invoke(d4, new object[] { CallException.Message });
      }

      UpdateListBoxLogsHandler d6 = new UpdateListBoxLogsHandler(UpdateListBoxLogs);
      this.Invoke(d6, new object[] { "Ending EndOfDayProcessDownloadedIQFeedLevel2Data..." });
    }
  }
}
