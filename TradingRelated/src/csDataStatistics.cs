/*
 * Measures how volume builds up between one-tick moves of the ask price in intraday futures tick
 * data. TickDataVolumeByTickStatistics first picks the most liquid contract symbol for each ticker
 * initial on each weekday in the range. It then loads that day's tick file, trims it to the 7:20
 * to 14:00 window and fills in one-tick bid/ask quotes. Each day's columns are copied into a list
 * of arrays whose positions the later scan depends on. The scan pools up-tick and down-tick
 * intervals from every symbol and day into shared lists, which are reduced to means and counts
 * only at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
//
using System.IO;
//
using System.Data.OleDb;
//
using QLNet;
//
using DataAccess;
//
namespace TradingRelated
  {
  public partial class csDataStatistics:csStatisticsMath
    {
    public csDataStatistics()
      {
      }
    /// <summary>
    /// Aggregates tick data by one tick moves of the ask.
    /// The first part of the array is for the upticks and the second part is for the downticks.
    /// [0] - volume changes
    /// [1] - bid volume changes
    /// [2] - ask volume changes
    /// [3] - durations in seconds
    /// [4] - number of upticks
    /// [5] - volume changes
    /// [6] - bid volume changes
    /// [7] - ask volume changes
    /// [8] - durations in seconds
    /// [9] - number of downticks
    /// </summary>
    /// <param name="startDate"></param>
    /// <param name="endDate"></param>
    /// <param name="yieldType"></param>
    /// <returns></returns>
    public double[] TickDataVolumeByTickStatistics(DateTime startDate
      ,DateTime endDate, string yieldType)
      {
      csDatabaseRelated dataObj = new csDatabaseRelated();
      double[] upAndDowndoubleticks = new double[3];
      int totalStuff = upAndDowndoubleticks.Length;
      // The daily window runs from 7:20 to 14:00 and is applied to every loaded day before any
      // statistic is taken, so ticks outside it never count.
      int startHour = 7;
      int startMinute = 20;
      //
      int endHour = 14;
      int endMinute = 0;
      //
      double numOfSecondsInOneDay = 1.0 * 24 * 60 * 60;
      //
      List<string> tickerInitials = new List<string>();
      // Maps each ticker initial to its ASA run code initials as given by csExchangeRules.
      Dictionary<string, string> symbolToASARunCodeInitials =
        new Dictionary<string, string>();
      //
      tickerInitials.Add("ZN");
      foreach (string code in tickerInitials)
        {
        symbolToASARunCodeInitials.Add(code
          , csExchangeRules.TickFilesRunCodesToASARunCodeInitials(code));
        }
      //
      List<DateTime> datesList = new List<DateTime>();
      DateTime dateTime;
      // Only dates for which csUtilities.IsWeekDay holds are kept; the comparison uses .Date, so
      // the end date is included whatever its time of day.
      for (dateTime = startDate; dateTime.Date <= endDate.Date;
        dateTime = csUtilities.NextWeekDay(dateTime))
        {
        if (csUtilities.IsWeekDay(dateTime))
          {
          datesList.Add(dateTime);
          }
        }
      //Start of everything
      Dictionary<DateTime, Dictionary<string, string>> dateToTickerCodes =
        new Dictionary<DateTime, Dictionary<string, string>>();
      foreach (DateTime date in datesList)
        {
        Dictionary<string, string> dateTickerCodes = new Dictionary<string, string>();
        foreach (string code in tickerInitials)
          {
          string dateExtension = "";
          // Codes starting with "CT" get no expiry extension, so their symbol is the bare code;
          // every other code gets the extension of its most liquid expiry month on that date.
          if (!code.StartsWith("CT"))
            {
            DateTime liquidMonth
              = csExchangeRules.MostLiquidExpiryMonth(code, date);
            dateExtension = csExchangeRules.DateToTickerExtension(liquidMonth);
            }
          //
          string symbol = code + dateExtension;
          // If an initial appears twice in tickerInitials, the symbol from its first occurrence is
          // kept.
          if (!dateTickerCodes.ContainsKey(code))
            {
            dateTickerCodes.Add(code, symbol);
            }
          }
        dateToTickerCodes.Add(date, dateTickerCodes);
        }
      //
      Dictionary<string, Dictionary<DateTime, csTimeSeries>> dateToRunCodeToTimeSeries =
        new Dictionary<string, Dictionary<DateTime, csTimeSeries>>();
      string path
        = @"S:\Analytics\Risk\RiskAnalytics\ElectronicTrading\MathLibraryIni\MathLibraryIni.txt";
      string basePath = "";
      // The first line of this settings file, trimmed, is the root folder of the tick files; if
      // the list is empty, basePath stays empty and the built file paths start with the date
      // folders.
      List<string> lines = csIO.ReadFile(path);
      if (lines.Count > 0)
        {
        basePath = lines[0].Trim();
        }
      foreach (string thisRunCode in tickerInitials)
        {
        Dictionary<DateTime, csTimeSeries> tempDic
          = new Dictionary<DateTime, csTimeSeries>();
        //
        foreach (DateTime thisDate in datesList)
          {
          // Grab the proper run code
          string runCode = dateToTickerCodes[thisDate][thisRunCode];
          // Folder names are the plain year, month and day numbers with no zero padding, so month
          // 3 gives the folder "3", giving basePath + year\month\day\ + symbol + ".txt".
          string dateFileExtension
            = thisDate.Year + @"\" + thisDate.Month + @"\" + thisDate.Day;
          string dateToRunCodeFilePath
            = basePath + dateFileExtension + @"\" + runCode + ".txt";
          //
          if (File.Exists(dateToRunCodeFilePath))
            {
            DateTime startDateTicks
              = new DateTime(thisDate.Year
                , thisDate.Month, thisDate.Day
                , startHour, startMinute, 0);
            DateTime endDateTicks
              = new DateTime(thisDate.Year
                , thisDate.Month, thisDate.Day
                , endHour, endMinute, 0);
            //
            csTimeSeries dbTimeSeries = new csTimeSeries();
            dbTimeSeries.LoadUsingSuppliedData(
              GetDataFromTickFiles(dateToRunCodeFilePath, thisDate));
            dbTimeSeries.LoadedUsingTickFiles = true;
            dbTimeSeries = dbTimeSeries.SelectRangeSeries(startDateTicks
              , endDateTicks, false);
            //
            double tickSize = GetTickSize(dbTimeSeries.GetYieldDataColumn("lastYield"
                , false));
            dbTimeSeries
              = dbTimeSeries.FillInTheoreticalOneTickSpreadBidAskQuotes(tickSize);
            dbTimeSeries = dbTimeSeries.SwitchToCumulativeVolume();
            //
            tempDic.Add(thisDate, dbTimeSeries);
            }
          }
        dateToRunCodeToTimeSeries.Add(thisRunCode, tempDic);
        }
      // per run code, the metrics of each date
      Dictionary<string, Dictionary<DateTime
        , List<double[]>>> int64TicksDatesToMetrics
        = new Dictionary<string, Dictionary<DateTime, List<double[]>>>();
      //
      Dictionary<string, Dictionary<DateTime, double>> int64TicksDatesToTickSizes
        = new Dictionary<string, Dictionary<DateTime, double>>();
      //
      Dictionary<string
        , Dictionary<DateTime, List<csDummyTrade>>> int64TicksDatesToDummyTradeList
        = new Dictionary<string, Dictionary<DateTime, List<csDummyTrade>>>();
      // loop through the different sectors
      foreach (string tickerSymbol in dateToRunCodeToTimeSeries.Keys)
        {
        // temporary dictionary to store all the dates and data
        Dictionary<DateTime, List<double[]>> int64TicksDatesToMetricsTemp
          = new Dictionary<DateTime, List<double[]>>();
        Dictionary<DateTime, double> int64TicksDatesToTickSizeTemp
          = new Dictionary<DateTime, double>();
        Dictionary<DateTime, List<csDummyTrade>> int64TicksDatesToDummyTradeListTemp
          = new Dictionary<DateTime, List<csDummyTrade>>();
        //
        Dictionary<DateTime, csTimeSeries> dateToTimeSeries
          = dateToRunCodeToTimeSeries[tickerSymbol];
        foreach (DateTime date in dateToTimeSeries.Keys)
          {
          csTimeSeries dbTimeSeries = dateToTimeSeries[date];
          //
          List<double[]> tempData = new List<double[]>();
          //
          double[] dates = dbTimeSeries.GetDateColumnAsDoubles(false);
          double[] bids = dbTimeSeries.GetYieldDataColumn("BIDYIELD", false);
          double[] asks = dbTimeSeries.GetYieldDataColumn("ASKYIELD", false);
          double[] lasts = dbTimeSeries.GetYieldDataColumn("LASTYIELD", false);
          double[] volume = dbTimeSeries.GetYieldDataColumn("VOLUME", false);
          double[] bidVolume = dbTimeSeries.GetYieldDataColumn("BIDVOLUME", false);
          double[] askVolume = dbTimeSeries.GetYieldDataColumn("ASKVOLUME", false);
          // Ask volume minus bid volume, element by element.
          double[] cumulateVolume
            = AddArrays(askVolume
              , MultiplyArray(bidVolume, -1));
          //
          tempData.Add(dates);
          tempData.Add(bids);
          tempData.Add(asks);
          tempData.Add(lasts);
          tempData.Add(volume);
          tempData.Add(bidVolume);
          tempData.Add(askVolume);
          tempData.Add(cumulateVolume);
          //
          int64TicksDatesToMetricsTemp.Add(date, tempData);
          // The tick size stored for the scan is estimated again from the last prices of the
          // processed series.
          int64TicksDatesToTickSizeTemp.Add(date, GetTickSize(lasts));
          int64TicksDatesToDummyTradeListTemp.Add(date, new List<csDummyTrade>());
          }
        int64TicksDatesToMetrics.Add(tickerSymbol, int64TicksDatesToMetricsTemp);
        int64TicksDatesToTickSizes.Add(tickerSymbol, int64TicksDatesToTickSizeTemp);
        int64TicksDatesToDummyTradeList.Add(tickerSymbol
          , int64TicksDatesToDummyTradeListTemp);
        }
      //
      List<double> priceChange5 = new List<double>();
      List<double> bidPriceChange5 = new List<double>();
      List<double> askPriceChange5 = new List<double>();
      List<double> duration5 = new List<double>();
      double cumulate5 = 0;
      //
      List<double> priceChange9 = new List<double>();
      List<double> bidPriceChange9 = new List<double>();
      List<double> askPriceChange9 = new List<double>();
      List<double> duration9 = new List<double>();
      double cumulate9 = 0;
      //
      foreach (string tickerSymbol in int64TicksDatesToMetrics.Keys)
        {
        Dictionary<DateTime, List<double[]>> int64TicksDatesToMetricsTemp
          = int64TicksDatesToMetrics[tickerSymbol];
        Dictionary<DateTime, double> int64TicksDatesToTickSizeTemp
          = int64TicksDatesToTickSizes[tickerSymbol];
        Dictionary<DateTime
          , List<csDummyTrade>> int64TicksDatesToDummyTradeListTemp
          = int64TicksDatesToDummyTradeList[tickerSymbol];
        //
        foreach (DateTime date in int64TicksDatesToMetricsTemp.Keys)
          {
          //
          List<double[]> values = int64TicksDatesToMetricsTemp[date];
          double tickSize = int64TicksDatesToTickSizeTemp[date];
          //
          DateTime[] dateTimes = new DateTime[values[0].Length];
          for (int i = 0; i < values[0].Length; ++i)
            {
            dateTimes[i] = DateTime.FromOADate(values[0][i]);
            }
          upAndDowndoubleticks[0] = 0.5 * tickSize;
          upAndDowndoubleticks[1] = 4.5 * tickSize;
          upAndDowndoubleticks[2] = 19.5 * tickSize;
          //
          if (values[3].Length == 0)
            {
            continue;
            }
          //
          int lastIndex = 0;
          double sizeOfTick = 1 * tickSize;
          //
          for (int i = 1; i < values[2].Length; ++i)
            {
            // The move is taken on the ask column (index 2), and it must equal exactly one tick to
            // count as an up-tick or a down-tick.
            double tickChange = values[2][i] - values[2][i - 1];
            if (tickChange == sizeOfTick)
              {
              // Each recorded value is the change in a volume column (indexes 4, 5 and 6) from the
              // anchor row to this row; rows with an unchanged ask lengthen the interval. For
              // example, with a tick of 0.5 and asks 100, 100, 100.5, row 2 records its changes
              // against row 0.
              priceChange5.Add(values[4][i] - values[4][lastIndex]);
              bidPriceChange5.Add(values[5][i] - values[5][lastIndex]);
              askPriceChange5.Add(values[6][i] - values[6][lastIndex]);
              // For example, an interval of 0.0001 days gives 0.0001 × 86400 = 8.64 seconds.
              duration5.Add((values[0][i] - values[0][lastIndex]) * numOfSecondsInOneDay);
              cumulate5 = cumulate5 + 1;
              lastIndex = i;
              }
            else if (tickChange == -sizeOfTick)
              {
              priceChange9.Add(values[4][i] - values[4][lastIndex]);
              bidPriceChange9.Add(values[5][i] - values[5][lastIndex]);
              askPriceChange9.Add(values[6][i] - values[6][lastIndex]);
              duration9.Add((values[0][i] - values[0][lastIndex]) * numOfSecondsInOneDay);
              cumulate9 = cumulate9 + 1;
              lastIndex = i;
              }
            else if (tickChange != 0)
              {
              lastIndex = i;
              }
            }
          }
        }
      /*
       * 0 - volume changes
       * 1 - bid volume changes
       * 2 - ask volume changes
       * 3 - durations
       * 4 - number of upticks
       * 5 - volume changes
       * 6 - bid volume changes
       * 7 - ask volume changes
       * 8 - durations
       * 9 - number of downticks
       * */
      double[] fiveData = new double[10];
      // Each mean is taken over all pooled intervals from every symbol and day, so days with more
      // ticks carry more weight.
      fiveData[0] = Mean(priceChange5.ToArray());
      fiveData[1] = Mean(bidPriceChange5.ToArray());
      fiveData[2] = Mean(askPriceChange5.ToArray());
      fiveData[3] = Mean(duration5.ToArray());
      // Slots 4 and 9 hold the total counts of one-tick up moves and one-tick down moves across
      // every symbol and day, not per-day averages.
      fiveData[4] = cumulate5;
      fiveData[5] = Mean(priceChange9.ToArray());
      fiveData[6] = Mean(bidPriceChange9.ToArray());
      fiveData[7] = Mean(askPriceChange9.ToArray());
      fiveData[8] = Mean(duration9.ToArray());
      fiveData[9] = cumulate9;
      return fiveData;
      }
    }
  }
