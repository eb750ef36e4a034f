/*
 * Holds one run's series of yield ticks for one value date and derives price-to-volume maps,
 * filtered views, resampled and cumulative copies, and OHLC, renko, range and trade-count bars
 * from it. A load fills three parallel lists with the same rows: the full series, the current
 * filtered view and the previous filtered view. Tick-file and supplied-data loads also rebuild six
 * volume maps keyed by last yield, one set for the whole load and one split by minute. The Filter
 * overloads then narrow the filtered view, starting either from the full series or, when chained,
 * from the previous filtered view, which each filter resets to its own result. Transform, select
 * and clone methods build and return new series, and the static bar builders work only on the
 * lists passed to them.
 */
using System;
using System.Collections.Generic;

namespace TradingRelated
{
  /// <summary>
  /// All members share this mutable state. Loads replace the lists and maps, filters rewrite the
  /// two filtered lists, and the getters read whichever list their filtered flag picks. Reading
  /// before any load gives empty lists and zero-length arrays.
  /// </summary>
  public class csTimeSeries
  {

    /// <summary>
    /// The value date defaults to DateTime.MinValue, which is what Convert.ToDateTime gives for
    /// null. The loads that check the date compare against that same expression, so they treat
    /// MinValue as unset and load nothing.
    /// </summary>
    public DateTime prop_value_date { get { return m_value_date; } set { m_value_date = value; } }
    /// <summary>
    /// An empty run code blocks every file load. Supplied-data loads overwrite it with the first
    /// row's run code, and so does the tick-file load that takes expiration info.
    /// </summary>
    public string prop_run_code { get { return m_run_code; } set { m_run_code = value; } }
    //just in case we change it
    public List<csYieldData> prop_time_series { get { return m_time_series; } set { m_time_series = value; } }
    /// <summary>
    /// This is the filtered view that SelectRangeSeries and the column getters read when their
    /// filtered flag is true. Each Filter call clears and refills this same list object in place.
    /// </summary>
    public List<csYieldData> prop_filtered_time_series { get { return m_filtered_time_series; } set { m_filtered_time_series = value; } }
    /// <summary>
    /// Source for a chained filter. Every filter ends by copying its result here, so the next
    /// filter called with keepPreviousFilterCondition true narrows that result further.
    /// </summary>
    public List<csYieldData> prop_previous_filtered_time_series { get { return m_previous_filtered_time_series; } set { m_previous_filtered_time_series = value; } }
    /// <summary>
    /// Stored by the three-argument constructor and handed to every series derived from this one;
    /// no method shown here reads it for anything else.
    /// </summary>
    public string prop_yield_property_selected { get { return m_yield_property_selected; } set { m_yield_property_selected = value; } }
    /// <summary>
    /// Whole-load sum of last quantity for each last yield, counting only rows whose last quantity
    /// is positive.
    /// </summary>
    public Dictionary<double, double> PriceToVolume { get { return priceToVolume; } set { priceToVolume = value; } }
    /// <summary>
    /// Whole-load bid volume for each last yield. The key is the trade's last yield, not the bid
    /// yield.
    /// </summary>
    public Dictionary<double, double> PriceToBidVolume { get { return priceToBidVolume; } set { priceToBidVolume = value; } }
    /// <summary>
    /// Whole-load ask volume for each last yield. A row with positive bid volume never adds to this
    /// map, even when its ask volume is also positive.
    /// </summary>
    public Dictionary<double, double> PriceToAskVolume { get { return priceToAskVolume; } set { priceToAskVolume = value; } }
    /// <summary>
    /// Holds the same sums as PriceToVolume, split into one-minute buckets keyed by the end of the
    /// minute, so a tick at 09:07:23 lands under 09:08:00.
    /// </summary>
    public Dictionary<DateTime, Dictionary<double, double>> TimeToPriceToVolume { get { return timeToPriceToVolume; } set { timeToPriceToVolume = value; } }
    /// <summary>
    /// Per-minute bid volume by last yield. Unlike the whole-load pass, the per-minute pass adds a
    /// row to the bid map and to the ask map whenever each volume is positive.
    /// </summary>
    public Dictionary<DateTime, Dictionary<double, double>> TimeToPriceToBidVolume { get { return timeToPriceToBidVolume; } set { timeToPriceToBidVolume = value; } }
    public Dictionary<DateTime, Dictionary<double,double>> TimeToPriceToAskVolume { get { return timeToPriceToAskVolume; } set { timeToPriceToAskVolume = value; } }
    /// <summary>
    /// Set by every tick-file load and copied onto derived series. It decides which branch
    /// TransformFrequency(double) takes.
    /// </summary>
    public bool LoadedUsingTickFiles { get { return loadedUsingTickFiles; } set { loadedUsingTickFiles = value; } }
    /// <summary>
    /// Null until LoadUsingSuppliedData with loadTimesAndPricesOnly, or LoadTimesAndPrices, fills
    /// it. It pairs by index with Prices for the static bar builders.
    /// </summary>
    public List<DateTime> Times { get { return times; } set { times = value; } }
    /// <summary>
    /// Last yields that match the Times entries one for one.
    /// </summary>
    public List<double> Prices { get { return prices; } set { prices = value; } }
    //class variables

    DateTime m_value_date = Convert.ToDateTime(null);
    /// <summary>
    /// The empty string marks the run code as unset for the loads' guards.
    /// </summary>
    string m_run_code = "";

    /// <summary>
    /// After a load, all three lists hold the same rows in the same order. Filters then make the
    /// two filtered lists differ from the full series.
    /// </summary>
    List<csYieldData> m_time_series = new List<csYieldData>();
    List<csYieldData> m_filtered_time_series = new List<csYieldData>();
    List<csYieldData> m_previous_filtered_time_series = new List<csYieldData>();
    string[] m_yield_data_property_names = { "bidYield", "bidQty", "askYield", "askQty", "lastYld", "lastQty" };
    string m_yield_property_selected = "";
    //2017.12.19 after loading from fake tick files, pryce to volumes have been populated
    //also times and prices only have been preserved
    Dictionary<Double, Double> priceToVolume = new Dictionary<double, double>();
    Dictionary<Double, Double> priceToBidVolume = new Dictionary<double, double>();
    Dictionary<Double, Double> priceToAskVolume = new Dictionary<double, double>();
    /// <summary>
    /// The outer key is the minute's end time. Each inner map is created when the first qualifying
    /// row of that minute arrives.
    /// </summary>
    Dictionary<DateTime, Dictionary<Double, Double>> timeToPriceToVolume = new Dictionary<DateTime, Dictionary<Double, Double>>();
    Dictionary<DateTime, Dictionary<Double, Double>> timeToPriceToBidVolume = new Dictionary<DateTime, Dictionary<Double, Double>>();
    Dictionary<DateTime, Dictionary<Double, Double>> timeToPriceToAskVolume = new Dictionary<DateTime, Dictionary<Double, Double>>();
    /// <summary>
    /// Stays true once any tick-file load has run, because no supplied-data load resets it.
    /// </summary>
    bool loadedUsingTickFiles = false;
    //we need to know if we have loaded just the times and prices, so we can avoid transforming them in Select Range Series
    bool loadedTimesAndPricesOnly = false;
    /// <summary>
    /// Left null by the field initializer. LoadTimesAndPrices relies on that null to tell that no
    /// times-only load has happened.
    /// </summary>
    List<DateTime> times;
    List<Double> prices;


    //constructors
    public csTimeSeries() { }

    /// <summary>
    /// The value date stays at its MinValue default, so the loads that check the date return false
    /// until prop_value_date is set.
    /// </summary>
    public csTimeSeries(string runCode)
    {
      m_run_code = runCode;
    }

    public csTimeSeries(string runCode, DateTime valueDate)
    {
      m_run_code = runCode;
      m_value_date = valueDate;
    }

    /// <summary>
    /// Every derived series is built with this constructor, which carries over the run code, value
    /// date and selected property. Its lists and maps start empty.
    /// </summary>
    public csTimeSeries(string runCode, DateTime valueDate, string yieldPropertySelected)
    {
      m_run_code = runCode;
      m_value_date = valueDate;
      m_yield_property_selected = yieldPropertySelected;
    }

    //methods
    public bool Load()
    {
      bool loaded = false;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();

      if (m_value_date != Convert.ToDateTime(null) && m_run_code != "")
      {
        DateTime startTime = new DateTime(m_value_date.Year, m_value_date.Month, m_value_date.Day, 1, 0, 0, 0);
        DateTime endTime = new DateTime(m_value_date.Year, m_value_date.Month, m_value_date.Day, 16, 0, 0, 0);

        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;

    }

    public bool Load(DateTime timeBegin)
    {
      bool loaded = false;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();

      if (m_run_code != "")
      {
        DateTime endTime = new DateTime(m_value_date.Year, m_value_date.Month, m_value_date.Day, 16, 0, 0, 0);

        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;

    }

    public bool Load(DateTime timeBegin, DateTime timeEnd)
    {
      bool loaded = false;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();

      if (m_run_code != "")
      {
        if (m_time_series.Count > 0)
        {
          loaded = true;
        }
      }
      return loaded;
    }

    public bool LoadTickData(DateTime timeBegin)
    {
      bool loaded = false;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();

      if (m_run_code != "")
      {
        DateTime endTime = new DateTime(m_value_date.Year, m_value_date.Month, m_value_date.Day, 16, 0, 0, 0);

        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;

    }

    //added 2017.07.12
    public bool LoadUsingPrices()
    {
      bool loaded = false;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();

      if (m_value_date != Convert.ToDateTime(null) && m_run_code != "")
      {
        DateTime startTime = new DateTime(m_value_date.Year, m_value_date.Month, m_value_date.Day, 1, 0, 0, 0);
        DateTime endTime = new DateTime(m_value_date.Year, m_value_date.Month, m_value_date.Day, 16, 0, 0, 0);

        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;
    }

    //added 2017.06.12
    public bool LoadUsingPrices(DateTime timeBegin, DateTime timeEnd)
    {
      bool loaded = false;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();

      if (m_run_code != "")
      {
        if (m_time_series.Count > 0)
        {
          loaded = true;
        }
      }
      return loaded;
    }

    // A load starts the volume maps afresh, so a second load of the same series does not add to
    // the first one's totals; a series made from an earlier load keeps the maps it was handed.
    private void NewVolumeMaps()
    {
      // New instances are created rather than calling Clear(), because a derived series may hold
      // references to the old dictionaries and clearing them would empty that series' maps as
      // well.
      priceToVolume = new Dictionary<double, double>();
      priceToBidVolume = new Dictionary<double, double>();
      priceToAskVolume = new Dictionary<double, double>();
      timeToPriceToVolume = new Dictionary<DateTime, Dictionary<double, double>>();
      timeToPriceToBidVolume = new Dictionary<DateTime, Dictionary<double, double>>();
      timeToPriceToAskVolume = new Dictionary<DateTime, Dictionary<double, double>>();
    }

    //2017.12.14
    public bool LoadUsingTickFiles(string initialFilePath)
    {
      // Reads the value date's ticks for the run through csStatisticsMath and copies every row
      // into all three lists. It then makes two passes over the rows: the first sums volume per
      // last yield for the whole load, the second buckets the same kinds of sums by minute.
      // Returns true only if at least one row came back.
      bool loaded = false;
      // The flag is set before the date and run-code guard, so it is true even when the guard
      // fails and nothing loads.
      loadedUsingTickFiles = true;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();
      // The maps are replaced before the guard as well, so a failed load leaves them empty rather
      // than holding the previous load's sums.
      NewVolumeMaps();

      // Both the value date and the run code must be set. Otherwise the cleared lists stay empty
      // and the method returns false.
      if (m_value_date != Convert.ToDateTime(null) && m_run_code != "")
      {
        csStatisticsMath myHelper = new csStatisticsMath();
        // Rows are kept in the order the reader returns them. TransformFrequency and the bar
        // builders walk rows in list order, so they expect time order here.
        List<csYieldData> myTimeSeries = myHelper.GetDataFromTickFiles(m_value_date, m_run_code, initialFilePath);

        //but we need the price to volume to be populated
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // Each row goes into all three lists, so a fresh load starts with both filtered views
          // equal to the full series.
          m_time_series.Add(myYieldData);
          m_filtered_time_series.Add(myYieldData);
          m_previous_filtered_time_series.Add(myYieldData);

          //all at once
          if (myYieldData.prop_last_quantity > 0)
          {
            // Accumulate or insert: an existing key gets the quantity added, and a new key starts
            // at it. Yields are double keys, so two yields that print alike but differ in their
            // last bits make separate entries.
            if (priceToVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToVolume[myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
            }
            else
            {
              priceToVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
            }
          }

          // In this pass bid and ask are exclusive. A row with positive bid volume adds only to
          // the bid map, and ask volume counts only when bid volume is zero or less. For example,
          // a row with bid 3 and ask 2 at yield 1.25 adds 3 to the bid map and nothing to the ask
          // map.
          if (myYieldData.prop_bid_volume > 0)
          {
            if (priceToBidVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToBidVolume[myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
            }
            else
            {
              priceToBidVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
            }
          }
          else if (myYieldData.prop_ask_volume > 0)
          {
            if (priceToAskVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToAskVolume[myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;

            }
            else
            {
              priceToAskVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
            }
          }

        }

        //now for the stratification

        //2017.12.22 round down to the minute floor, then add one minute to get the minute time
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // Truncates the tick's time to the whole minute, dropping seconds and fractions, and
          // adding one minute then labels the tick with the end of its minute. For example,
          // 09:07:23.5 becomes 09:07:00 and then 09:08:00, and a tick at exactly 09:07:00 also
          // goes to 09:08:00.
          DateTime myTimeAtMinute = new DateTime(myYieldData.prop_value_time.Year, myYieldData.prop_value_time.Month, myYieldData.prop_value_time.Day, myYieldData.prop_value_time.Hour, myYieldData.prop_value_time.Minute, 0);
          DateTime correspondingMinuteTime = myTimeAtMinute.AddMinutes(1);

          // Only ticks with a positive last quantity reach the per-minute trade map. The minute's
          // inner map is created on its first such tick, and later ticks sum into it as in the
          // whole-load pass.
          if (myYieldData.prop_last_quantity > 0)
          {
            if (timeToPriceToVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
              }
              else
              {
                timeToPriceToVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              timeToPriceToVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          //fror bid and ask volumes inside the dictionaries
          if (myYieldData.prop_bid_volume > 0)
          {
            // Here bid and ask are tested separately, so a row with both volumes positive adds to
            // both per-minute maps. As a result, the per-minute ask totals can exceed the
            // whole-load ask totals.
            if (timeToPriceToBidVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToBidVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToBidVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
              }
              else
              {
                timeToPriceToBidVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              timeToPriceToBidVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          if (myYieldData.prop_ask_volume > 0)
          {
            if (timeToPriceToAskVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToAskVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToAskVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;
              }
              else
              {
                timeToPriceToAskVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              timeToPriceToAskVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

        }

        // Success is judged on the list, not the maps. A load of rows with no positive volumes
        // still returns true and leaves the maps empty.
        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;
    }

    //2018.01.15
    public bool LoadUsingTickFiles(string initialFilePath, bool useBinaryFilesAsSource)
    {
      // Runs the same pipeline as the one-argument overload. The flag only chooses whether the
      // rows come from the binary-file reader or the text tick reader.
      bool loaded = false;
      loadedUsingTickFiles = true;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();
      NewVolumeMaps();

      if (m_value_date != Convert.ToDateTime(null) && m_run_code != "")
      {
        csStatisticsMath myHelper = new csStatisticsMath();
        // This empty list is replaced by whichever reader runs.
        List<csYieldData> myTimeSeries = new List<csYieldData>();
        if (useBinaryFilesAsSource)
        {
          myTimeSeries = myHelper.GetDataFromTickFilesBinaryData(m_value_date, m_run_code, initialFilePath, true);

        }
        else
        {
          myTimeSeries = myHelper.GetDataFromTickFiles(m_value_date, m_run_code, initialFilePath);
        }

        //but we need the price to volume to be populated
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // From here on, the per-row filling and both volume passes match the one-argument
          // overload exactly, including the exclusive bid-or-ask rule in the whole-load pass.
          m_time_series.Add(myYieldData);
          m_filtered_time_series.Add(myYieldData);
          m_previous_filtered_time_series.Add(myYieldData);

          //all at once
          if (myYieldData.prop_last_quantity > 0)
          {
            if (priceToVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToVolume[myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
            }
            else
            {
              priceToVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
            }
          }

          if (myYieldData.prop_bid_volume > 0)
          {
            if (priceToBidVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToBidVolume[myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
            }
            else
            {
              priceToBidVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
            }
          }
          else if (myYieldData.prop_ask_volume > 0)
          {
            if (priceToAskVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToAskVolume[myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;

            }
            else
            {
              priceToAskVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
            }
          }

        }

        //now for the stratification

        //2017.12.22 round down to the minute floor, then add one minute to get the minute time
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // Uses the same end-of-minute label, so the per-minute keys line up with bars labelled
          // by their end time.
          DateTime myTimeAtMinute = new DateTime(myYieldData.prop_value_time.Year, myYieldData.prop_value_time.Month, myYieldData.prop_value_time.Day, myYieldData.prop_value_time.Hour, myYieldData.prop_value_time.Minute, 0);
          DateTime correspondingMinuteTime = myTimeAtMinute.AddMinutes(1);

          if (myYieldData.prop_last_quantity > 0)
          {
            if (timeToPriceToVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
              }
              else
              {
                timeToPriceToVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              timeToPriceToVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          //fror bid and ask volumes inside the dictionaries
          if (myYieldData.prop_bid_volume > 0)
          {
            if (timeToPriceToBidVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToBidVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToBidVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
              }
              else
              {
                timeToPriceToBidVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              timeToPriceToBidVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          if (myYieldData.prop_ask_volume > 0)
          {
            if (timeToPriceToAskVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToAskVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToAskVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;
              }
              else
              {
                timeToPriceToAskVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              timeToPriceToAskVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

        }

        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;
    }

    //2018.01.15
    public bool LoadUsingTickFiles(string initialFilePath, bool useBinaryFilesAsSource, string expirationInfo)
    {
      // Works like the two-argument overload, with expirationInfo passed through to the reader.
      // The one difference is that the run code is replaced by the first returned row's run code.
      bool loaded = false;
      loadedUsingTickFiles = true;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();
      NewVolumeMaps();

      if (m_value_date != Convert.ToDateTime(null) && m_run_code != "")
      {
        csStatisticsMath myHelper = new csStatisticsMath();
        List<csYieldData> myTimeSeries = new List<csYieldData>();
        if (useBinaryFilesAsSource)
        {
          myTimeSeries = myHelper.GetDataFromTickFilesBinaryData(m_value_date, m_run_code, initialFilePath, expirationInfo, true);

        }
        else
        {
          myTimeSeries = myHelper.GetDataFromTickFiles(m_value_date, m_run_code, initialFilePath, expirationInfo);
        }

        // Because of this guard, an empty read keeps the caller's run code. The loop below still
        // runs but adds nothing, and the method returns false.
        if (myTimeSeries.Count > 0)
        {
          // The run code is taken from the first row only; the other rows' run codes are not
          // compared with it.
          prop_run_code = myTimeSeries[0].prop_run_code;
        }

        //but we need the price to volume to be populated
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // The lists and maps are filled as in the other tick-file loads.
          m_time_series.Add(myYieldData);
          m_filtered_time_series.Add(myYieldData);
          m_previous_filtered_time_series.Add(myYieldData);

          //all at once
          if (myYieldData.prop_last_quantity > 0)
          {
            if (priceToVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToVolume[myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
            }
            else
            {
              priceToVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
            }
          }

          // Bid and ask stay exclusive here as well, with bid taking precedence.
          if (myYieldData.prop_bid_volume > 0)
          {
            if (priceToBidVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToBidVolume[myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
            }
            else
            {
              priceToBidVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
            }
          }
          else if (myYieldData.prop_ask_volume > 0)
          {
            if (priceToAskVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToAskVolume[myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;

            }
            else
            {
              priceToAskVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
            }
          }

        }

        //now for the stratification

        //2017.12.22 round down to the minute floor, then add one minute to get the minute time
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // Minute keys are built as in the other loads: truncate to the minute, then add one.
          DateTime myTimeAtMinute = new DateTime(myYieldData.prop_value_time.Year, myYieldData.prop_value_time.Month, myYieldData.prop_value_time.Day, myYieldData.prop_value_time.Hour, myYieldData.prop_value_time.Minute, 0);
          DateTime correspondingMinuteTime = myTimeAtMinute.AddMinutes(1);

          if (myYieldData.prop_last_quantity > 0)
          {
            if (timeToPriceToVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
              }
              else
              {
                timeToPriceToVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              timeToPriceToVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          //fror bid and ask volumes inside the dictionaries
          if (myYieldData.prop_bid_volume > 0)
          {
            if (timeToPriceToBidVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToBidVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToBidVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
              }
              else
              {
                timeToPriceToBidVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              timeToPriceToBidVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          if (myYieldData.prop_ask_volume > 0)
          {
            if (timeToPriceToAskVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToAskVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToAskVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;
              }
              else
              {
                timeToPriceToAskVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              timeToPriceToAskVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

        }

        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;
    }

    //2018.02.08
    public bool LoadUsingTickFiles(string initialFilePath, DateTime timeBegin, DateTime timeEnd)
    {
      // Reads the whole value date through the text reader and keeps only the rows whose time lies
      // in the window. The lists and both sets of volume maps are built from that subset alone, so
      // volume outside the window is never counted.
      bool loaded = false;
      loadedUsingTickFiles = true;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();
      NewVolumeMaps();

      if (m_value_date != Convert.ToDateTime(null) && m_run_code != "")
      {
        csStatisticsMath myHelper = new csStatisticsMath();
        List<csYieldData> myCompleteTimeSeries = myHelper.GetDataFromTickFiles(m_value_date, m_run_code, initialFilePath);

        List<csYieldData> myTimeSeries = new List<csYieldData>();

        //2018.02.06 no we just want it between the prespecified begooning and end time
        foreach (csYieldData myYieldData in myCompleteTimeSeries)
        {
          // Both ends are inclusive: with bounds 09:00 and 10:00, ticks at exactly 09:00:00 and at
          // 10:00:00 are both kept. If timeBegin is later than timeEnd, no row passes and the
          // method returns false.
          if (myYieldData.prop_value_time >= timeBegin && myYieldData.prop_value_time <= timeEnd)
          {
            myTimeSeries.Add(myYieldData);
          }
        }


        //but we need the price to volume to be populated
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // Only rows inside the window enter the lists, so later filters and transforms cannot
          // reach ticks outside it.
          m_time_series.Add(myYieldData);
          m_filtered_time_series.Add(myYieldData);
          m_previous_filtered_time_series.Add(myYieldData);

          //all at once
          if (myYieldData.prop_last_quantity > 0)
          {
            if (priceToVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToVolume[myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
            }
            else
            {
              priceToVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
            }
          }

          // The maps are built from the windowed subset with the same bid-before-ask rule.
          if (myYieldData.prop_bid_volume > 0)
          {
            if (priceToBidVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToBidVolume[myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
            }
            else
            {
              priceToBidVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
            }
          }
          else if (myYieldData.prop_ask_volume > 0)
          {
            if (priceToAskVolume.ContainsKey(myYieldData.prop_last_yield))
            {
              priceToAskVolume[myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;

            }
            else
            {
              priceToAskVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
            }
          }

        }

        //now for the stratification

        //2017.12.22 round down to the minute floor, then add one minute to get the minute time
        foreach (csYieldData myYieldData in myTimeSeries)
        {
          // The per-minute buckets come from the windowed subset as well, so minutes outside the
          // window have no key.
          DateTime myTimeAtMinute = new DateTime(myYieldData.prop_value_time.Year, myYieldData.prop_value_time.Month, myYieldData.prop_value_time.Day, myYieldData.prop_value_time.Hour, myYieldData.prop_value_time.Minute, 0);
          DateTime correspondingMinuteTime = myTimeAtMinute.AddMinutes(1);

          if (myYieldData.prop_last_quantity > 0)
          {
            if (timeToPriceToVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
              }
              else
              {
                timeToPriceToVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
              timeToPriceToVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          //fror bid and ask volumes inside the dictionaries
          if (myYieldData.prop_bid_volume > 0)
          {
            if (timeToPriceToBidVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToBidVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToBidVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
              }
              else
              {
                timeToPriceToBidVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
              timeToPriceToBidVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

          if (myYieldData.prop_ask_volume > 0)
          {
            if (timeToPriceToAskVolume.ContainsKey(correspondingMinuteTime))
            {
              if (timeToPriceToAskVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
              {
                timeToPriceToAskVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;
              }
              else
              {
                timeToPriceToAskVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              }
            }
            else
            {
              Dictionary<double, double> dictDummy = new Dictionary<double, double>();
              dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
              timeToPriceToAskVolume.Add(correspondingMinuteTime, dictDummy);
            }
          }

        }

        if (m_time_series.Count > 0)
        {
          loaded = true;
        }

      }
      return loaded;
    }

    //2017.12.14
    public bool LoadUsingSuppliedData(List<csYieldData> list)
    {
      // Builds the series from a caller's list instead of files. There is no value-date or
      // run-code check, the same two volume passes run, and on a non-empty list the run code
      // becomes the first row's. Clone and SelectRangeSeries use it to rebuild the maps for their
      // own rows.
      bool loaded = false;

      //we want to get a new series
      m_time_series.Clear();
      m_filtered_time_series.Clear();
      m_previous_filtered_time_series.Clear();
      NewVolumeMaps();


      csStatisticsMath myHelper = new csStatisticsMath();
      // The list is only iterated. The series keeps its own three lists, so adding to or removing
      // from the caller's list later does not change the series.
      List<csYieldData> myTimeSeries = list;

      //but we need the price to volume to be populated
      foreach (csYieldData myYieldData in myTimeSeries)
      {
        // All three lists receive the row, so any filtering that existed before this load is gone.
        m_time_series.Add(myYieldData);
        m_filtered_time_series.Add(myYieldData);
        m_previous_filtered_time_series.Add(myYieldData);

        //all at once
        if (myYieldData.prop_last_quantity > 0)
        {
          if (priceToVolume.ContainsKey(myYieldData.prop_last_yield))
          {
            priceToVolume[myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
          }
          else
          {
            priceToVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
          }
        }

        // The whole-load bid and ask maps follow the same exclusive rule as the file loads.
        if (myYieldData.prop_bid_volume > 0)
        {
          if (priceToBidVolume.ContainsKey(myYieldData.prop_last_yield))
          {
            priceToBidVolume[myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
          }
          else
          {
            priceToBidVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
          }
        }
        else if (myYieldData.prop_ask_volume > 0)
        {
          if (priceToAskVolume.ContainsKey(myYieldData.prop_last_yield))
          {
            priceToAskVolume[myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;

          }
          else
          {
            priceToAskVolume.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
          }
        }

      }

      //now for the stratification

      foreach (csYieldData myYieldData in myTimeSeries)
      {
        // Minute keys are built the same way as in the file loads, so a supplied list and a file
        // load give matching maps for the same ticks.
        DateTime myTimeAtMinute = new DateTime(myYieldData.prop_value_time.Year, myYieldData.prop_value_time.Month, myYieldData.prop_value_time.Day, myYieldData.prop_value_time.Hour, myYieldData.prop_value_time.Minute, 0);
        DateTime correspondingMinuteTime = myTimeAtMinute.AddMinutes(1);

        if (myYieldData.prop_last_quantity > 0)
        {
          if (timeToPriceToVolume.ContainsKey(correspondingMinuteTime))
          {
            if (timeToPriceToVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
            {
              timeToPriceToVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_last_quantity;
            }
            else
            {
              timeToPriceToVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
            }
          }
          else
          {
            Dictionary<double, double> dictDummy = new Dictionary<double, double>();
            dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_last_quantity);
            timeToPriceToVolume.Add(correspondingMinuteTime, dictDummy);
          }
        }

        //fror bid and ask volumes inside the dictionaries
        if (myYieldData.prop_bid_volume > 0)
        {
          if (timeToPriceToBidVolume.ContainsKey(correspondingMinuteTime))
          {
            if (timeToPriceToBidVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
            {
              timeToPriceToBidVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_bid_volume;
            }
            else
            {
              timeToPriceToBidVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
            }
          }
          else
          {
            Dictionary<double, double> dictDummy = new Dictionary<double, double>();
            dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_bid_volume);
            timeToPriceToBidVolume.Add(correspondingMinuteTime, dictDummy);
          }
        }

        if (myYieldData.prop_ask_volume > 0)
        {
          if (timeToPriceToAskVolume.ContainsKey(correspondingMinuteTime))
          {
            if (timeToPriceToAskVolume[correspondingMinuteTime].ContainsKey(myYieldData.prop_last_yield))
            {
              timeToPriceToAskVolume[correspondingMinuteTime][myYieldData.prop_last_yield] += myYieldData.prop_ask_volume;
            }
            else
            {
              timeToPriceToAskVolume[correspondingMinuteTime].Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
            }
          }
          else
          {
            Dictionary<double, double> dictDummy = new Dictionary<double, double>();
            dictDummy.Add(myYieldData.prop_last_yield, myYieldData.prop_ask_volume);
            timeToPriceToAskVolume.Add(correspondingMinuteTime, dictDummy);
          }
        }

      }

      if (m_time_series.Count > 0)
      {
        loaded = true;
        // The run code is taken only when rows exist. An empty list leaves the previous run code
        // in place and returns false.
        prop_run_code = m_time_series[0].prop_run_code;
      }



      return loaded;
    }

    //2018.03.12 another LoadUsingSuppliedData with data only contianing the vime series and the prices only
    public bool LoadUsingSuppliedData(List<csYieldData> list, bool loadTimesAndPricesOnly)
    {
      // With the flag false, this is the full load above.
      if (!loadTimesAndPricesOnly)
      {
        return LoadUsingSuppliedData(list);
      }
      // The times-and-prices path leaves the three lists and the maps as they were. A series
      // loaded this way can therefore still hold rows from an earlier load while Times and Prices
      // hold the new data.
      loadedTimesAndPricesOnly = true;
      //we just populate the attributes from the yield data list
      times = new List<DateTime>(list.Count);
      prices = new List<double>(list.Count);
      for (int i = 0; i < list.Count; i++)
      {
        times.Add(list[i].prop_value_time);
        prices.Add(list[i].prop_last_yield);
      }
      if (list.Count > 0)
      {
        // The run code is refreshed only from a non-empty list.
        prop_run_code = list[0].prop_run_code;
      }
      // Returns true even for an empty list, unlike the other loads, which report whether any row
      // was stored.
      return true;
    }

    //2018.04.17 this method will populate the times and prices from the time series, but only if they were not loaded together
    public void LoadTimesAndPrices()
    {
      // Fills Times and Prices from the full series only when both are still null, so values from
      // a times-only load or from an earlier call are kept. A second call after more rows were
      // loaded therefore does not refresh them.
      if (times == null && prices == null)
      {
        times = new List<DateTime>(this.m_time_series.Count);
        prices = new List<Double>(this.m_time_series.Count);
        foreach (var yieldData in this.m_time_series)
        {
          times.Add(yieldData.prop_value_time);
          prices.Add(yieldData.prop_last_yield);
        }
      }
    }



    /// <summary>
    /// Every Filter overload follows the same pattern. It picks the source, which is the previous
    /// filtered view when keepPreviousFilterCondition is true and the full series otherwise. It
    /// then clears the filtered view, adds the rows that pass a strict test, and copies the result
    /// into the previous view for the next chained call.
    /// </summary>
    public void Filter(double lowerBoundOnValues, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      // Chaining example: Filter(t0, t1, true) followed by Filter(0.0, true) keeps rows inside the
      // window that also have all four bid and ask fields above zero. Passing false to the second
      // call would drop the time window and filter the whole series again.
      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        // All four fields must exceed the bound strictly. With a bound of 0, a row with ask
        // quantity 0 is dropped even if its yields are positive. Last yield and last quantity are
        // not tested.
        if (dataRow.prop_ask_quantity > lowerBoundOnValues && dataRow.prop_ask_yield > lowerBoundOnValues && dataRow.prop_bid_quantity > lowerBoundOnValues && dataRow.prop_bid_yld > lowerBoundOnValues)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      // Clearing the previous view is safe at this point because the loop that may have read it
      // has already finished.
      m_previous_filtered_time_series.Clear();
      // The copy goes through ToArray, so the previous view is a separate list. Later Clear calls
      // on the filtered view leave it intact.
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    /// <summary>
    /// Keeps rows at or after timeBegin, with no upper bound and no value test.
    /// </summary>
    public void Filter(DateTime timeBegin, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        if (dataRow.prop_value_time >= timeBegin)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    /// <summary>
    /// Keeps rows inside an inclusive time window. This is the same rule as the windowed tick-file
    /// load, but applied to the views rather than the full series.
    /// </summary>
    public void Filter(DateTime timeBegin, DateTime timeEnd, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        if (dataRow.prop_value_time >= timeBegin && dataRow.prop_value_time <= timeEnd)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    /// <summary>
    /// Combines the inclusive window with the strict four-field bound of Filter(double, bool). A
    /// row must pass all six tests.
    /// </summary>
    public void Filter(DateTime timeBegin, DateTime timeEnd, double lowerBoundOnValues, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        if (dataRow.prop_value_time >= timeBegin && dataRow.prop_value_time <= timeEnd && dataRow.prop_ask_quantity > lowerBoundOnValues && dataRow.prop_ask_yield > lowerBoundOnValues && dataRow.prop_bid_quantity > lowerBoundOnValues && dataRow.prop_bid_yld > lowerBoundOnValues)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    /// <summary>
    /// The named property is read through ValueFromName for each row and compared strictly with the
    /// bound, inside the inclusive window.
    /// </summary>
    public void Filter(DateTime timeBegin, DateTime timeEnd, string yieldDataProperty, double lowerBoundOnValues, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        if (dataRow.prop_value_time >= timeBegin && dataRow.prop_value_time <= timeEnd && dataRow.ValueFromName(yieldDataProperty) > lowerBoundOnValues)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    /// <summary>
    /// Within the window, both named properties must exceed the same bound. A row with values 5 and
    /// 0 fails at bound 0.
    /// </summary>
    public void Filter(DateTime timeBegin, DateTime timeEnd, string yieldDataProperty1, string yieldDataProperty2, double lowerBoundOnValues, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        if (dataRow.prop_value_time >= timeBegin && dataRow.prop_value_time <= timeEnd && dataRow.ValueFromName(yieldDataProperty1) > lowerBoundOnValues && dataRow.ValueFromName(yieldDataProperty2) > lowerBoundOnValues)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    /// <summary>
    /// There is no time test; each row's named value is compared strictly with the bound.
    /// </summary>
    public void Filter(string yieldDataProperty, double lowerBound, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        if (dataRow.ValueFromName(yieldDataProperty) > lowerBound)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    /// <summary>
    /// Rows pass only when both named values exceed the bound. With bound 0, a row whose second
    /// value is 0 is dropped whatever its first value is.
    /// </summary>
    public void Filter(string yieldDataProperty1, string yieldDataProperty2, double lowerBound, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        if (dataRow.ValueFromName(yieldDataProperty1) > lowerBound && dataRow.ValueFromName(yieldDataProperty2) > lowerBound)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    //2017.12.30
    public void FilterXGreaterEqualThanY(string yieldDataProperty1, string yieldDataProperty2, bool keepPreviousFilterCondition)
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (keepPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        // Keeps rows where the first value is at least the second and the second is positive. For
        // example, X=3 with Y=3 passes; X=3 with Y=0 fails the positivity test even though X >= Y;
        // X=2 with Y=3 fails.
        if (dataRow.ValueFromName(yieldDataProperty1) >= dataRow.ValueFromName(yieldDataProperty2) && dataRow.ValueFromName(yieldDataProperty2) > 0)
        {
          m_filtered_time_series.Add(dataRow);
        }
      }

      m_previous_filtered_time_series.Clear();
      m_previous_filtered_time_series.AddRange(m_filtered_time_series.ToArray());
    }

    //2017.12.26 This method now needs to populate the price to volume
    //2017.12.28 it is now OK to trust it and use tickFrequencyInSeconds = 0.05 :) , if you use anything between 0.05 and 1, there will be 1 step in the final qwuote data, which is not good
    //what you need to do is to transform the quote data frequency first, the trade data, then increase, then make sure to get the batteries in to make sure the exchange and special category is not destoyed
    public csTimeSeries TransformFrequency(double tickFrequencyInSeconds)
    {
      // The result starts empty, with this series' run code, value date and selected property.
      // Only its lists are filled below, so its maps come from the copy at the end rather than
      // being rebuilt.
      csTimeSeries transformedTimeSeries = new csTimeSeries(m_run_code, m_value_date, m_yield_property_selected);

      //if no time series, return empty series
      if (m_time_series.Count == 0)
      {
        // An empty series returns at once, before the map copy, so the result keeps fresh empty
        // maps and LoadedUsingTickFiles false.
        return transformedTimeSeries;
      }

      //forward the last values into the new series
      if (!loadedUsingTickFiles)
      {
        // Forward-fill resampling: a grid starts at the first row's time and steps by
        // tickFrequencyInSeconds. Each grid time before the next row's time gets a clone of the
        // latest row already passed, restamped with that grid time.
        csYieldData dataForwardedRow = this.m_time_series[0];

        DateTime currentTime = dataForwardedRow.prop_value_time;
        // Example with rows A at 0 s and B at 2.5 s and a 1 s step: A emits nothing, B emits A at
        // 0, 1 and 2 s and leaves the grid at 3 s, and the final step below emits B at 3 s. The
        // step must be positive, or the inner loop never moves currentTime past a later row.
        foreach (csYieldData dataRow in this.m_time_series)
        {
          //while the current time is less than the time at the current, keep on deriving new series between them
          while (currentTime < dataRow.prop_value_time)
          {
            // Each grid row is a clone, so it can carry its own time without changing the source
            // row.
            csYieldData dataDummy = dataForwardedRow.CloneThis();
            dataDummy.prop_value_time = currentTime;
            transformedTimeSeries.prop_time_series.Add(dataDummy);
            transformedTimeSeries.prop_filtered_time_series.Add(dataDummy);
            transformedTimeSeries.prop_previous_filtered_time_series.Add(dataDummy);
            currentTime = currentTime.AddSeconds(tickFrequencyInSeconds);
          }
          //when equality is reached forward the current time row and add it to the transformed one

          dataForwardedRow = dataRow;
        }

        // The last row would otherwise never be emitted, because rows are written out only when a
        // later row's time is reached. It is stamped with the first grid time at or after it.
        csYieldData dataDummy2 = dataForwardedRow.CloneThis();
        dataDummy2.prop_value_time = currentTime;
        transformedTimeSeries.prop_time_series.Add(dataDummy2);
        transformedTimeSeries.prop_filtered_time_series.Add(dataDummy2);
        transformedTimeSeries.prop_previous_filtered_time_series.Add(dataDummy2);
      }
      //2018.01.16 loaded using trasnformation increase can also skip ticks to up the frequency, shoool
      //2018.01.13 sum up the ticks and round up the time to the next second, round up to increase frequency
      else
      {
        // Bucketed resampling for tick loads. Volumes are summed over each interval that ends at a
        // grid time, and the quote and last fields keep the values of the last tick inside the
        // interval.
        csYieldData propYieldDataCurrentRow = m_time_series[0];
        //assuming the frequency is in seconds, round up to the future, so from 9:00:00.0509 to 9:00:01
        //from 9:00:00.351 to 9:00:01
        DateTime currentTime = new DateTime(propYieldDataCurrentRow.prop_value_time.Year, propYieldDataCurrentRow.prop_value_time.Month, propYieldDataCurrentRow.prop_value_time.Day, propYieldDataCurrentRow.prop_value_time.Hour, propYieldDataCurrentRow.prop_value_time.Minute, propYieldDataCurrentRow.prop_value_time.Second);
        // The step is cast to int for the alignment; a sub-second step aligns on whole seconds
        // and then steps on to the first grid time at or after the first tick.
        int frequencyInSecondsConverted = Math.Max(1, (int)tickFrequencyInSeconds);
        // When the truncated start is already a multiple of the step, it moves forward by whole
        // steps until it is at or past the first tick, always at least once because of the
        // do-while. With a 1 s step, a first tick at 09:00:00.351 truncates to 09:00:00 and
        // becomes 09:00:01, and a tick at exactly 09:00:00.000 also becomes 09:00:01.
        if (currentTime.Second % frequencyInSecondsConverted == 0)
        {
          do
          {
            currentTime = currentTime.AddSeconds(tickFrequencyInSeconds);
          } while (currentTime < propYieldDataCurrentRow.prop_value_time);
        }
        else
        {
          // Otherwise it walks one second at a time to the next multiple of the whole-second step.
          // With a 5 s step, a first tick at 09:00:03.2 truncates to 09:00:03 and reaches
          // 09:00:05. Only the seconds field is tested, so the multiples restart each minute.
          while (currentTime.Second % frequencyInSecondsConverted != 0)
          {
            currentTime = currentTime.AddSeconds(1.0);
          }
        }

        //now that increase index is at the first tick of the transformed time...
        //use a dummy alias so that the current time remains intact, however just change the time of the current dummy to see the transition
        csYieldData dummyYieldData = new csYieldData(m_run_code, m_value_date);
        // One accumulator row is reused for every bucket. Each emitted row is a clone of it, so
        // resetting the accumulator's volumes afterwards does not change rows already added.
        dummyYieldData.prop_value_time = currentTime;
        // A row at or before the current grid time joins the open bucket. Its volumes add up, and
        // its quote and last fields are overwritten, so the bucket ends with its latest tick's
        // values.
        foreach (csYieldData dataRow in m_time_series)
        {

          //within the track
          if (dataRow.prop_value_time <= currentTime)
          {
            //its just less than so update
            dummyYieldData.prop_value_time = currentTime;
            // Volumes are summed within the bucket and reset when its row is emitted below.
            dummyYieldData.prop_bid_volume += dataRow.prop_bid_volume;
            dummyYieldData.prop_ask_volume += dataRow.prop_ask_volume;
            dummyYieldData.prop_volume += dataRow.prop_volume;
            dummyYieldData.prop_bid_yld = dataRow.prop_bid_yld;
            dummyYieldData.prop_ask_yield = dataRow.prop_ask_yield;
            dummyYieldData.prop_last_yield = dataRow.prop_last_yield;
            dummyYieldData.prop_bid_quantity = dataRow.prop_bid_quantity;
            dummyYieldData.prop_ask_quantity = dataRow.prop_ask_quantity;
            dummyYieldData.prop_last_quantity = dataRow.prop_last_quantity;
            // The continue skips the emit step, which runs only for the first row past the current
            // grid time.
            continue;

          }

          //if bigger...populate, record, then update



          //just populate it and ignore previous last prices beyond the current time
          while (currentTime < dataRow.prop_value_time)
          {
            // Emits the open bucket, then one row for each empty grid step until the grid passes
            // the row's time. Those later rows repeat the last quotes with zero volume.
            csYieldData transformedRow = dummyYieldData.CloneThis();
            transformedTimeSeries.prop_time_series.Add(transformedRow);
            transformedTimeSeries.prop_filtered_time_series.Add(transformedRow);
            transformedTimeSeries.prop_previous_filtered_time_series.Add(transformedRow);
            // Volumes are reset right after each emit, so only the first emitted row of a run
            // carries the bucket's volume.
            dummyYieldData.prop_volume = dummyYieldData.prop_bid_volume = dummyYieldData.prop_ask_volume = 0;

            //in case we skip ticks due to low frequency of time transformation
            currentTime = currentTime.AddSeconds(tickFrequencyInSeconds);
            // Trace with a 1 s step: ticks at 09:00:00.3 (volume 2) and 09:00:00.8 (volume 3) fill
            // the 09:00:01 bucket with 5. A tick at 09:00:02.4 then emits 09:00:01 with 5 and
            // 09:00:02 with 0, and opens 09:00:03 with its own volume.
            dummyYieldData.prop_value_time = currentTime;
          }

          //assign the first ask volume to resume operation
          dummyYieldData.prop_bid_volume += dataRow.prop_bid_volume;
          // The row that closed the previous bucket starts the new one. Since the volumes were
          // just zeroed, += gives the row's own volume.
          dummyYieldData.prop_ask_volume += dataRow.prop_ask_volume;
          dummyYieldData.prop_volume += dataRow.prop_volume;
          dummyYieldData.prop_bid_yld = dataRow.prop_bid_yld;
          dummyYieldData.prop_ask_yield = dataRow.prop_ask_yield;
          dummyYieldData.prop_last_yield = dataRow.prop_last_yield;
          dummyYieldData.prop_bid_quantity = dataRow.prop_bid_quantity;
          dummyYieldData.prop_ask_quantity = dataRow.prop_ask_quantity;
          dummyYieldData.prop_last_quantity = dataRow.prop_last_quantity;
        }

        //whenever you exit the leap possibiulity at the end you need to add...
        csYieldData endTimeRow = dummyYieldData.CloneThis();
        // Writes out the bucket still open after the last tick. In the trace above this is
        // 09:00:03 with volume 1.
        transformedTimeSeries.prop_time_series.Add(endTimeRow);
        transformedTimeSeries.prop_filtered_time_series.Add(endTimeRow);
        transformedTimeSeries.prop_previous_filtered_time_series.Add(endTimeRow);


      }
      //lastly, copy the maps into the new one
      transformedTimeSeries.PriceToAskVolume = this.priceToAskVolume;
      // These assignments copy references, so both series share the same dictionaries. The volumes
      // are those of the raw load and are not recomputed on the resampled grid.
      transformedTimeSeries.PriceToBidVolume = this.priceToBidVolume;
      transformedTimeSeries.PriceToVolume = this.priceToVolume;
      transformedTimeSeries.TimeToPriceToAskVolume = this.timeToPriceToAskVolume;
      transformedTimeSeries.TimeToPriceToBidVolume = this.timeToPriceToBidVolume;
      transformedTimeSeries.TimeToPriceToVolume = this.timeToPriceToVolume;
      // Because the flag is carried over, a second TransformFrequency on the result also takes the
      // bucketed branch.
      transformedTimeSeries.LoadedUsingTickFiles = this.loadedUsingTickFiles;

      return transformedTimeSeries;
    }

    /// <summary>
    /// Applies the same forward-fill resampling as the non-tick branch above, over the previous
    /// filtered view or over the full series. Unlike the one-argument form, it ignores
    /// LoadedUsingTickFiles and copies no maps, so the result's maps stay empty.
    /// </summary>
    public csTimeSeries TransformFrequency(double tickFrequencyInSeconds, bool usingPreviousFilterCondition)
    {
      csTimeSeries transformedTimeSeries = new csTimeSeries(m_run_code, m_value_date, m_yield_property_selected);

      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (usingPreviousFilterCondition)
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_previous_filtered_time_series;
      }
      else
      {
        m_filtered_time_series.Clear();
        copyTimeSeries = m_time_series;
      }

      //if no time series, return empty series
      if (copyTimeSeries.Count == 0)
      {
        // An empty source returns the empty result.
        return transformedTimeSeries;
      }

      //just use this then for the transformed tiume series
      csYieldData dataForwardedRow = copyTimeSeries[0];

      // The grid starts at the first source row's time, and the step must be positive for it to
      // advance.
      DateTime currentTime = dataForwardedRow.prop_value_time;
      foreach (csYieldData dataRow in copyTimeSeries)
      {
        //while the current time is less than the time at the current, keep on deriving new series between them
        while (currentTime < dataRow.prop_value_time)
        {
          csYieldData dataDummy = dataForwardedRow.CloneThis();
          dataDummy.prop_value_time = currentTime;
          transformedTimeSeries.prop_time_series.Add(dataDummy);
          transformedTimeSeries.prop_filtered_time_series.Add(dataDummy);
          transformedTimeSeries.prop_previous_filtered_time_series.Add(dataDummy);
          currentTime = currentTime.AddSeconds(tickFrequencyInSeconds);
        }
        //when equality is reached forward the current time row and add it to the transformed one

        dataForwardedRow = dataRow;
      }

      // Emits the last source row at the first grid time at or after it, as the one-argument
      // version does.
      csYieldData dataDummy2 = dataForwardedRow.CloneThis();
      dataDummy2.prop_value_time = currentTime;
      transformedTimeSeries.prop_time_series.Add(dataDummy2);
      transformedTimeSeries.prop_filtered_time_series.Add(dataDummy2);
      transformedTimeSeries.prop_previous_filtered_time_series.Add(dataDummy2);

      return transformedTimeSeries;



    }

    //2017.12.28 Method that creates the cumulative volume (2017.12.26 method that goes from usual volumes to accumualted in time bars
    public csTimeSeries SwitchToCumulativeVolume()
    {
      // Returns a copy whose total, bid and ask volumes are running sums over the full series in
      // list order. All other fields are cloned unchanged, and filtered views are not consulted.
      csTimeSeries transformedTimeSeries = new csTimeSeries(m_run_code, m_value_date, m_yield_property_selected);

      //if no time series, return empty series
      if (m_time_series.Count == 0)
      {
        return transformedTimeSeries;
      }

      double accumVolume = 0;
      double accumulatedBidVolume = 0;
      double accumulatedAskVolume = 0;

      foreach (csYieldData dataRow in this.m_time_series)
      {
        // Example: volumes 2, 3 and 1 become 2, 5 and 6. Rows are cloned, so the source keeps its
        // per-row volumes.
        accumVolume += dataRow.prop_volume;
        accumulatedBidVolume += dataRow.prop_bid_volume;
        accumulatedAskVolume += dataRow.prop_ask_volume;
        csYieldData dataDummy = dataRow.CloneThis();
        dataDummy.prop_volume = accumVolume;
        dataDummy.prop_bid_volume = accumulatedBidVolume;
        dataDummy.prop_ask_volume = accumulatedAskVolume;
        transformedTimeSeries.prop_time_series.Add(dataDummy);
        transformedTimeSeries.prop_filtered_time_series.Add(dataDummy);
        transformedTimeSeries.prop_previous_filtered_time_series.Add(dataDummy);
      }

      //lastly, copy the maps into the new one
      transformedTimeSeries.PriceToAskVolume = this.priceToAskVolume;
      // The maps are shared by reference, as in TransformFrequency. They still hold per-price
      // sums, not running totals.
      transformedTimeSeries.PriceToBidVolume = this.priceToBidVolume;
      transformedTimeSeries.PriceToVolume = this.priceToVolume;
      transformedTimeSeries.TimeToPriceToAskVolume = this.timeToPriceToAskVolume;
      transformedTimeSeries.TimeToPriceToBidVolume = this.timeToPriceToBidVolume;
      transformedTimeSeries.TimeToPriceToVolume = this.timeToPriceToVolume;
      transformedTimeSeries.LoadedUsingTickFiles = this.loadedUsingTickFiles;


      return transformedTimeSeries;

    }

    //2018.01.16, we just take it and adjust the bid and ask ask yield one tick from the last in a teoreitcal way
    public csTimeSeries FillInTheoreticalOneTickSpreadBidAskQuotes(double tickSize)
    {
      // Builds a one-tick-wide quote around each trade's last yield, placed according to whether
      // the trade hit or took.
      csTimeSeries transformedTimeSeries = new csTimeSeries(m_run_code, m_value_date, m_yield_property_selected);

      //if no time series, return empty series
      if (m_time_series.Count == 0)
      {
        return transformedTimeSeries;
      }

      foreach (csYieldData dataRow in this.m_time_series)
      {
        csYieldData clonedYieldData = dataRow.CloneThis();

        //trarde pulled the hitting the bid, bid is higher
        if (clonedYieldData.prop_hit_take == csYieldData.HitTake.Hit)
        {
          // On a hit, the bid becomes the last yield and the ask sits one tick above it: last
          // 1.250 with tick 0.005 gives bid 1.250 and ask 1.255.
          clonedYieldData.prop_bid_yld = clonedYieldData.prop_last_yield;
          clonedYieldData.prop_ask_yield = clonedYieldData.prop_bid_yld + tickSize;
        }

        //taken the ask, ask is higher
        else
        {
          // Every HitTake value other than Hit is treated as a take. The ask becomes the last
          // yield and the bid sits one tick below, so last 1.250 gives bid 1.245 and ask 1.250.
          clonedYieldData.prop_ask_yield = clonedYieldData.prop_last_yield;
          clonedYieldData.prop_bid_yld = clonedYieldData.prop_ask_yield - tickSize;
        }

        //add the cloned quote
        transformedTimeSeries.prop_time_series.Add(clonedYieldData);
        transformedTimeSeries.prop_filtered_time_series.Add(clonedYieldData);
        transformedTimeSeries.prop_previous_filtered_time_series.Add(clonedYieldData);
      }

      //lastly, copy the maps into the new one
      transformedTimeSeries.PriceToAskVolume = this.priceToAskVolume;
      // The source's dictionaries are shared rather than rebuilt, so the maps still reflect the
      // trades, which this method does not change.
      transformedTimeSeries.PriceToBidVolume = this.priceToBidVolume;
      transformedTimeSeries.PriceToVolume = this.priceToVolume;
      transformedTimeSeries.TimeToPriceToAskVolume = this.timeToPriceToAskVolume;
      transformedTimeSeries.TimeToPriceToBidVolume = this.timeToPriceToBidVolume;
      transformedTimeSeries.TimeToPriceToVolume = this.timeToPriceToVolume;
      transformedTimeSeries.LoadedUsingTickFiles = this.loadedUsingTickFiles;

      return transformedTimeSeries;
    }

    //2018.01.16
    public csTimeSeries Clone()
    {
      // Clones each row and then lets LoadUsingSuppliedData rebuild the lists and all six maps on
      // the clones. The copy therefore shares no dictionaries with this series.
      csTimeSeries transformedTimeSeries = new csTimeSeries(m_run_code, m_value_date, m_yield_property_selected);

      // Set before the load, because LoadUsingSuppliedData leaves the flag alone and it survives.
      transformedTimeSeries.LoadedUsingTickFiles = this.loadedUsingTickFiles;
      List<csYieldData> clonedDataList = new List<csYieldData>();

      foreach (csYieldData dataRow in this.m_time_series)
      {
        clonedDataList.Add(dataRow.CloneThis());
      }

      // The supplied-data load also resets both filtered views to the full series, so filters
      // applied to this series are not carried over. It also takes the run code from the first
      // row.
      transformedTimeSeries.LoadUsingSuppliedData(clonedDataList);

      return transformedTimeSeries;
    }

    //2017.12.26 Method that selects asn retures a time range between a starting date and an end date
    //NOTE THAT THIS METHOD IS SUPPOSED TO BE RUNNING AFTER TimeTransform (with SwitchToCumulativeVolume if necessary)
    public csTimeSeries SelectRangeSeries(DateTime endTime, bool filtered)
    {
      // Keeps rows up to and including endTime from the filtered view or the full series and loads
      // them into a new series, which recomputes the volume maps from the kept rows only. The rows
      // are passed on without CloneThis.
      csTimeSeries selectedTimeSeries = new csTimeSeries(m_run_code, m_value_date, m_yield_property_selected);

      List<csYieldData> sourceTimeSeries = new List<csYieldData>();



      if (filtered)
      {
        sourceTimeSeries = m_filtered_time_series;
      }
      else
      {
        sourceTimeSeries = m_time_series;
      }

      List<csYieldData> selectedDataList = new List<csYieldData>();

      foreach (csYieldData dataRow in sourceTimeSeries)
      {
        if (dataRow.prop_value_time <= endTime)
        {
          selectedDataList.Add(dataRow);
        }
      }

      // The new series' tick-load flag stays false, so TransformFrequency on it uses forward-fill
      // rather than bucketing.
      selectedTimeSeries.LoadUsingSuppliedData(selectedDataList);

      return selectedTimeSeries;




    }

    /// <summary>
    /// Works like the one-bound version, with an inclusive start as well. A start after the end
    /// gives an empty series whose load returned false.
    /// </summary>
    public csTimeSeries SelectRangeSeries(DateTime startTime, DateTime endTime, bool filtered)
    {
      csTimeSeries selectedTimeSeries = new csTimeSeries(m_run_code, m_value_date, m_yield_property_selected);

      List<csYieldData> sourceTimeSeries = new List<csYieldData>();



      if (filtered)
      {
        sourceTimeSeries = m_filtered_time_series;
      }
      else
      {
        sourceTimeSeries = m_time_series;
      }

      List<csYieldData> selectedDataList = new List<csYieldData>();

      foreach (csYieldData dataRow in sourceTimeSeries)
      {
        if(dataRow.prop_value_time>=startTime && dataRow.prop_value_time <= endTime)
        {
          selectedDataList.Add(dataRow);
        }
      }

      selectedTimeSeries.LoadUsingSuppliedData(selectedDataList);

      return selectedTimeSeries;
    }



    //code for helper methods
    //this one creates a column from a certain yield property so we can use it in plotting

    public double[] GetYieldDataColumn(string propertyName, bool filtered)
    {
      // Returns one value per row of the chosen list, in order, for the named property. An
      // unrecognised name leaves every entry at zero but keeps the length, so the array still
      // lines up with GetDateTimeColumn.
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (filtered)
      {
        copyTimeSeries = m_filtered_time_series;
      }
      else
      {
        copyTimeSeries = m_time_series;
      }

      double[] arrayForPropertyValues = new double[copyTimeSeries.Count];

      //check which property was passed
      int j = 0;

      //implement a case; callers pass names in any case ("lastYield", "Volume")
      propertyName = propertyName.ToUpperInvariant();
      // Names are matched after upper-casing, so bidYield, BIDYIELD and bidyield all pick the bid
      // yield column.
      if (propertyName == "BIDYIELD")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_bid_yld;
          j++;
        }
      }
      else if (propertyName == "BIDQTY")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_bid_quantity;
          j++;
        }
      }
      else if (propertyName == "ASKYIELD")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_ask_yield;
          j++;
        }
      }
      else if (propertyName == "ASKQTY")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_ask_quantity;
          j++;
        }
      }
      else if (propertyName == "LASTYIELD")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_last_yield;
          j++;
        }
      }
      else if (propertyName == "LASTQTY")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_last_quantity;
          j++;
        }
      }
      else if (propertyName == "VOLUME")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_volume;
          j++;
        }
      }
      //2018.01.13 for bid and ask volume too
      else if (propertyName == "BIDVOLUME")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_bid_volume;
          j++;
        }
      }
      else if (propertyName == "ASKVOLUME")
      {
        foreach (csYieldData dataRow in copyTimeSeries)
        {
          arrayForPropertyValues[j] = dataRow.prop_ask_volume;
          j++;
        }
      }

      return arrayForPropertyValues;
    }

    //this one created a column from the data vlaues as dateTime
    public DateTime[] GetDateTimeColumn(bool filtered)
    {
      // Returns the times of the same list that GetYieldDataColumn reads with the same flag, so
      // the two arrays pair index for index.
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (filtered)
      {
        copyTimeSeries = m_filtered_time_series;
      }
      else
      {
        copyTimeSeries = m_time_series;
      }

      DateTime[] arrayForTimes = new DateTime[copyTimeSeries.Count];

      //foreach column we need to loop throughj and add to the array
      int j = 0;

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        arrayForTimes[j] = dataRow.prop_value_time;
        j++;
      }


      return arrayForTimes;
    }

    //this one gets the doubles...
    public double[] GetDateColumnAsDoubles(bool filtered)
    {
      // Returns the same times as OLE Automation dates: whole days plus the time of day as a
      // fraction, so noon adds 0.5 to the day's value. Plotting code that takes doubles can use
      // this array as its x axis.
      List<csYieldData> copyTimeSeries = new List<csYieldData>();

      if (filtered)
      {
        copyTimeSeries = m_filtered_time_series;
      }
      else
      {
        copyTimeSeries = m_time_series;
      }

      //the array should be listed as it is
      double[] arrayForProperty = new double[copyTimeSeries.Count];

      //foreach column we need to loop throughj and add to the array
      int j = 0;

      foreach (csYieldData dataRow in copyTimeSeries)
      {
        arrayForProperty[j] = dataRow.prop_value_time.ToOADate();
        j++;
      }


      return arrayForProperty;
    }

    /// <summary>
    /// Returns a new list over the full series only, sized up front. Adding to or removing from it
    /// does not change the series, and the filtered views are ignored.
    /// </summary>
    public List<csYieldData> GetDataList()
    {
      List<csYieldData> copyTimeSeries = new List<csYieldData>(m_time_series.Count);

      foreach (csYieldData dataRow in m_time_series)
      {
        copyTimeSeries.Add(dataRow);
      }

      return copyTimeSeries;
    }

    //2018.01.16 initial copmute of the one minute bar for the minute bar chart

    public static List<csOHLCData> GetNMinuteOHLCDataFromTickData(List<csYieldData> sourceTickData, int timePeriodInMinutes)
    {
      //the list we are going to return filled
      List<csOHLCData> transformedData = new List<csOHLCData>();

      //if no data return empty list
      if (sourceTickData.Count == 0)
      {
        // An empty input returns an empty list before any tick is read.
        return transformedData;
      }

      // Cuts time-ordered ticks into bars of timePeriodInMinutes aligned to clock boundaries,
      // taking open, high, low and close from the last yield. Bars are emitted only for periods
      // that contain ticks, and every bar carries the first tick's run code.
      string runCode = sourceTickData[0].prop_run_code;
      DateTime beginTime = sourceTickData[0].prop_value_time;

      //make sure the minute base for the divisibility is respected...

      beginTime = new DateTime(beginTime.Year, beginTime.Month, beginTime.Day, beginTime.Hour, beginTime.Minute, 0);

      List<int> divisors = new List<int>();

      int hourDivisors = 1;

      // Only these periods and 240 get clock alignment. Any other value leaves divisors empty, so
      // the loop below is satisfied at once and bars start at the first tick's minute.
      if (timePeriodInMinutes == 2 || timePeriodInMinutes == 3 || timePeriodInMinutes == 4 || timePeriodInMinutes == 5 || timePeriodInMinutes == 6 || timePeriodInMinutes == 10 || timePeriodInMinutes == 15 || timePeriodInMinutes == 20 || timePeriodInMinutes == 30 || timePeriodInMinutes == 60)
      {
        divisors.Add(timePeriodInMinutes);
      }
      else if (timePeriodInMinutes == 240)
      {
        // For 240, the start aligns to the hour and also to an hour divisible by four, so
        // four-hour bars start at 00:00, 04:00, 08:00 and so on.
        divisors.Add(60);
        hourDivisors = 4;
      }

      bool satisfied = false;

      // Steps back one minute at a time until the start sits on a boundary. With 5-minute bars, a
      // first tick at 09:07:23 floors to 09:07:00 and steps back to 09:05:00, so the first bar
      // runs from 09:05 to 09:10.
      while (!satisfied)
      {
        satisfied = true;

        for (int i = 0; i < divisors.Count; i++)
        {
          if (beginTime.Minute % divisors[i] != 0 || beginTime.Hour % hourDivisors != 0)
          {
            satisfied = false;
            break;
          }
        }

        if (!satisfied)
        {
          beginTime = beginTime.AddMinutes(-1);
        }
      }


      //end to the time in terms of the period,
      DateTime endTime = beginTime.AddMinutes(timePeriodInMinutes);
      //so we are all prepared here


      //start taking the data
      for (int i = 0; i < sourceTickData.Count; i++)
      {
        // Each pass opens a bar with the current tick as its open and as its starting high, low
        // and close.
        double open = sourceTickData[i].prop_last_yield;
        double close = sourceTickData[i].prop_last_yield;
        double high = sourceTickData[i].prop_last_yield;
        double low = sourceTickData[i].prop_last_yield;

        //lets not assume anything
        while (sourceTickData[i].prop_value_time >= endTime)
        {
          // Skips whole empty periods until the one containing this tick is found. With 5-minute
          // bars, a gap from 09:08 to 09:21 moves the window from 09:05 straight to 09:20, and no
          // empty bars are emitted.
          beginTime = endTime;
          endTime = beginTime.AddMinutes(timePeriodInMinutes);
        }
        // Gathers ticks until one reaches the period end. The end is exclusive, so a tick at
        // exactly 09:10:00 starts the next bar.
        for (; i < sourceTickData.Count; i++)
        {
          if (sourceTickData[i].prop_value_time >= endTime)
          {
            break;
          }

          close = sourceTickData[i].prop_last_yield;

          if (sourceTickData[i].prop_last_yield > high)
          {
            high = sourceTickData[i].prop_last_yield;
          }
          if (sourceTickData[i].prop_last_yield < low)
          {
            low = sourceTickData[i].prop_last_yield;
          }

        }

        //if we are exiting the time...then since this is a while loop decrease the rerun to avoid skipping this data again
        if (i < sourceTickData.Count)
        {
          // The inner loop stopped on the first tick of the next bar. Stepping back one lets the
          // outer loop's increment land on that tick again, so it opens the next bar instead of
          // being skipped.
          i--;
        }
        // The bar's begin and end are the period bounds, not the first and last tick times.
        csOHLCData timePeriodOhlcData = new csOHLCData(runCode, beginTime, endTime, open, high, low, close, csOHLCData.BidAskLast.Last);
        transformedData.Add(timePeriodOhlcData);
      }

      return transformedData;
    }

    //2018.03.12
    public static List<csOHLCData> GetNMinuteOHLCDataFromTickData(List<DateTime> times, List<double> prices, int timePeriodInMinutes)
    {
      //the list we are going to return filled
      List<csOHLCData> transformedData = new List<csOHLCData>();

      //if no data return empty list
      if (times.Count == 0)
      {
        // Uses the same bucketing as the row-list overload, on parallel time and price lists. The
        // outer loop counts prices, so the times list must be at least as long.
        return transformedData;
      }



      //make sure the minute base for the divisibility is respected...

      DateTime beginTime = times[0];

      beginTime = new DateTime(beginTime.Year, beginTime.Month, beginTime.Day, beginTime.Hour, beginTime.Minute, 0);

      List<int> divisors = new List<int>();

      int hourDivisors = 1;

      // The alignment is the same as in the row-list overload, with the same set of aligned
      // periods and the same special case for 240.
      if (timePeriodInMinutes == 2 || timePeriodInMinutes == 3 || timePeriodInMinutes == 4 || timePeriodInMinutes == 5 || timePeriodInMinutes == 6 || timePeriodInMinutes == 10 || timePeriodInMinutes == 15 || timePeriodInMinutes == 20 || timePeriodInMinutes == 30 || timePeriodInMinutes == 60)
      {
        divisors.Add(timePeriodInMinutes);
      }
      else if (timePeriodInMinutes == 240)
      {
        divisors.Add(60);
        hourDivisors = 4;
      }

      bool satisfied = false;

      while (!satisfied)
      {
        satisfied = true;

        for (int i = 0; i < divisors.Count; i++)
        {
          if (beginTime.Minute % divisors[i] != 0 || beginTime.Hour % hourDivisors != 0)
          {
            satisfied = false;
            break;
          }
        }

        if (!satisfied)
        {
          beginTime = beginTime.AddMinutes(-1);
        }
      }


      //end to the time in terms of the period,
      DateTime endTime = beginTime.AddMinutes(timePeriodInMinutes);
      //so we are all prepared here


      //start taking the data
      for (int i = 0; i < prices.Count; i++)
      {
        double open = prices[i];
        double close = prices[i];
        double high = prices[i];
        double low = prices[i];

        // Empty periods are skipped here too, so a gap produces no bars.
        while (times[i] >= endTime)
        {
          beginTime = endTime;
          endTime = beginTime.AddMinutes(timePeriodInMinutes);
        }
        for (; i < prices.Count; i++)
        {
          if (times[i] >= endTime)
          {
            break;
          }

          close = prices[i];

          if (prices[i] > high)
          {
            high = prices[i];
          }
          if (prices[i] < low)
          {
            low = prices[i];
          }

        }

        // This is the index of the bar's last tick, which becomes the bar's run code string. If
        // ticks 0 to 4 fall in the first bar, its run code is "4".
        int ohlcIndex = i - 1;
        //if we are exiting the time...then since this is a while loop decrease the rerun to avoid skipping this data again
        if (i < prices.Count)
        {
          i--;
        }
        csOHLCData timePeriodOhlcData = new csOHLCData(ohlcIndex.ToString(), beginTime, endTime, open, high, low, close, csOHLCData.BidAskLast.Last);
        transformedData.Add(timePeriodOhlcData);
      }

      return transformedData;
    }

    /// <summary>
    /// Method to populate a renko list
    /// </summary>
    /// <param name="times"></param>
    /// <param name="prices"></param>
    /// <param name="barSize"></param>
    /// <returns></returns>
    public static List<csOHLCData> GetNTickRenkoOHLCDataFromTickData(List<DateTime> times, List<double> prices, double barSize)
    {
      //the list we are going to return filled
      List<csOHLCData> transformedData = new List<csOHLCData>();

      //if no data return empty list
      if (prices.Count == 0)
      {
        return transformedData;
      }

      // A move counts as a full brick once it exceeds 0.999999999 of barSize. This way a move of
      // exactly barSize still counts even when floating-point rounding leaves it a hair short;
      // with barSize 0.5, a move of 0.5 clears 0.4999999995.
      double checkerBarSize = 0.999999999 * barSize;

      double close = prices[0];
      double open = prices[0];
      double high = prices[0];
      double low = prices[0];
      // lastOpen is the top of the last brick and lastClose its bottom. An up brick needs the high
      // to clear the top by a brick, and a down brick needs the low to fall a brick below the
      // bottom.
      double lastClose = prices[0];
      double lastOpen = prices[0];

      // The seed bar starts at the first price and time and collects highs and lows until the
      // first brick forms.
      csOHLCData fakeData = new csOHLCData(0.ToString(), times[0], times[0], close, high, low, open, csOHLCData.BidAskLast.Last);
      csOHLCData data = fakeData.CloneThis();


      //start taking the data
      for (int i = 0; i < prices.Count; i++)
      {
        // Despite its name, open holds the latest price rather than the bar's opening, and the
        // partial last bar uses it as its close.
        open = prices[i];

        if (prices[i] > high)
        {
          high = prices[i];
        }
        if (prices[i] < low)
        {
          low = prices[i];
        }

        // Trace with barSize 1 and a start at 100: a rise to 102.2 emits a brick from 100 to 101,
        // and the loop below adds 101 to 102, stopping because 102.2 is not a full brick above
        // 102. The last brick then spans 101 to 102, so a down brick needs a low under about 100,
        // a two-brick reversal from the top.
        if (high - lastOpen > checkerBarSize)
        {
          data.Open = lastOpen;
          data.Close = data.High = data.Open + barSize;
          data.Low = data.Open;
          data.EndTime = times[i];
          data.RunCode = i.ToString();
          transformedData.Add(data);
          fakeData = data.CloneThis();

          // Adds one clone brick for each further whole brick the high covers, all stamped with
          // the triggering tick's time.
          while (high > fakeData.Close + checkerBarSize)
          {
            fakeData = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, fakeData.Close, fakeData.Close + barSize, fakeData.Close, fakeData.Close + barSize, csOHLCData.BidAskLast.Last);
            transformedData.Add(fakeData);
          }
          lastOpen = fakeData.Close;
          lastClose = fakeData.Open;
          // A new working bar starts at the last brick's top and carries the running high. Low is
          // reset to that top, so a later fall is measured from there.
          data = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, fakeData.Close, high, fakeData.Close, fakeData.Close, csOHLCData.BidAskLast.Last);
          low = fakeData.Close;
          open = fakeData.Close;
          close = fakeData.Close;

        }
        else if (lastClose - low > checkerBarSize)
        {
          // Down bricks mirror the up case, opening at the bottom of the last brick.
          data.Open = lastClose;
          data.Close = data.Low = data.Open - barSize;
          data.High = data.Open;
          data.EndTime = times[i];
          data.RunCode = i.ToString();
          transformedData.Add(data);
          fakeData = data.CloneThis();

          while (low < fakeData.Close - checkerBarSize)
          {
            fakeData = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, fakeData.Close, fakeData.Close, fakeData.Close - barSize, fakeData.Close - barSize, csOHLCData.BidAskLast.Last);
            transformedData.Add(fakeData);
          }
          lastOpen = fakeData.Open;
          lastClose = fakeData.Close;
          // The new working bar starts at the last brick's bottom, and high is reset to that
          // bottom so a later rise is measured from there.
          data = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, fakeData.Close, fakeData.Close, low, fakeData.Close, csOHLCData.BidAskLast.Last);
          high = fakeData.Close;
          open = fakeData.Close;
          close = fakeData.Close;

        }
        else if (i == prices.Count - 1)
        {
          // On the final tick, if no brick formed, the working bar is emitted as a partial brick
          // closing at the last price, with the high and low seen since the last brick. If the
          // last tick completed a brick, no partial bar follows.
          data.Close = open;
          data.High = high;
          data.Low = low;
          data.EndTime = times[i];
          data.RunCode = i.ToString();
          transformedData.Add(data);
        }

        //last data cant be empty
      }
      return transformedData;
    }

    //2018.03.12 range bars, with clone rows added when the price jumps over several bars
    public static List<csOHLCData> GetNTickRangeOHLCDataFromTickData(IList<DateTime> times, IList<double> prices, double barSize)
    {
      //the list we are going to return filled
      List<csOHLCData> transformedData = new List<csOHLCData>();
      if (prices.Count == 0)
      {
        return transformedData;
      }

      // Uses the same rounding tolerance as the renko builder.
      double checkerBarSize = 0.999999999 * barSize;
      double close = prices[0];
      double open = prices[0];
      double high = prices[0];
      double low = prices[0];
      // upwards records which extreme the latest new high or new low set. Once the high-low range
      // exceeds a bar, it decides whether the bar closes at its top or at its bottom.
      bool upwards = false;

      csOHLCData fakeData = new csOHLCData(0.ToString(), times[0], times[0], close, high, low, open, csOHLCData.BidAskLast.Last);
      csOHLCData data = fakeData.CloneThis();


      //start taking the data
      for (int i = 0; i < prices.Count; i++)
      {
        open = prices[i];

        if (prices[i] > high)
        {
          high = prices[i];
          upwards = true;
        }
        if (prices[i] < low)
        {
          low = prices[i];
          upwards = false;
        }

        // Example with barSize 0.5 starting at 100: prices 100.2 and then 100.6 make the high
        // 100.6 and the range 0.6, so an up bar closes at 100.5, and the next bar starts at 100.6
        // with its high and low both there.
        if (high - low > checkerBarSize)
        {
          if (upwards)
          {
            // The bar closes exactly one bar above the low, even when the high went further.
            data.Close = data.High = low + barSize;
            data.Low = low;
            data.EndTime = times[i];
            data.RunCode = i.ToString();
            transformedData.Add(data);
            fakeData = data.CloneThis();

            // Each whole extra bar between the close and the high becomes a clone bar. A remainder
            // under one bar is not emitted, but the next bar starts at the high.
            while (high > fakeData.Close + checkerBarSize)
            {
              fakeData = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, fakeData.Close, fakeData.Close + barSize, fakeData.Close, fakeData.Close + barSize, csOHLCData.BidAskLast.Last);
              transformedData.Add(fakeData);
            }
            // The next bar opens at the high, with its high, low and close starting there too.
            // Resetting low to the high restarts the range measurement.
            data = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, high, high, high, high, csOHLCData.BidAskLast.Last);

            low = high;
            open = high;
            close = high;
          }
          else
          {
            // Down bars mirror the up case, closing one bar below the high and restarting at the
            // low.
            data.Close = data.Low = high - barSize;
            data.High = high;
            data.EndTime = times[i];
            data.RunCode = i.ToString();
            transformedData.Add(data);
            fakeData = data.CloneThis();

            while (low < fakeData.Close - checkerBarSize)
            {
              fakeData = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, fakeData.Close, fakeData.Close, fakeData.Close - barSize, fakeData.Close - barSize, csOHLCData.BidAskLast.Last);
              transformedData.Add(fakeData);
            }
            data = new csOHLCData(fakeData.RunCode, fakeData.EndTime, fakeData.EndTime, low, low, low, low, csOHLCData.BidAskLast.Last);

            high = low;
            open = low;
            close = low;
          }
        }

        else if (i == prices.Count - 1)
        {
          // As in the renko builder, the last tick emits the unfinished bar, closing at the latest
          // price.
          data.Close = open;
          data.High = high;
          data.Low = low;
          data.EndTime = times[i];
          data.RunCode = i.ToString();
          transformedData.Add(data);
        }

        //last data cant be empty


      }
      return transformedData;
    }

    /// <summary>
    /// THis will creaet tick chart information
    /// </summary>
    /// <param name="times"></param>
    /// <param name="prices"></param>
    /// <param name="nTrades"></param>
    /// <returns></returns>
    public static List<csOHLCData> GetNTradesOHLCDataFromTickData(List<DateTime> times, List<double> prices, int nTrades)
    {
      //the list we are going to return filled
      List<csOHLCData> transformedData = new List<csOHLCData>();

      //if no data return empty list
      if (prices.Count == 0)
      {
        // An empty input returns an empty list.
        return transformedData;
      }

      //start taking the data
      for (int i = 0; i < prices.Count; i = i + nTrades)
      {
        // Groups every nTrades consecutive prices into one bar, and the last group may be shorter.
        // Five prices with nTrades 2 give groups 0-1, 2-3 and 4. nTrades must be positive for the
        // loop to advance.
        int end = i + nTrades;
        if (end > prices.Count)
        {
          end = prices.Count;
        }
        double open = prices[i];
        double close = prices[i];
        double high = prices[i];
        double low = prices[i];

        // The run code is the index of the group's last trade (1, 3 and 4 in the example above).
        // The begin and end times are the group's first and last trade times, while high, low and
        // close are filled in after the scan.
        csOHLCData timePeriodOhlcData = new csOHLCData((end - 1).ToString(), times[i], times[end - 1], open, high, low, close, csOHLCData.BidAskLast.Last);

        for (int j = i + 1; j < end; j++)
        {
          close = prices[j];
          if (prices[j] > high)
          {
            high = prices[j];
          }
          if (prices[j] < low)
          {
            low = prices[j];
          }

        }
        timePeriodOhlcData.High = high;
        timePeriodOhlcData.Low = low;
        timePeriodOhlcData.Close = close;
        transformedData.Add(timePeriodOhlcData);
      }

      return transformedData;
    }

    //2018.0131, not idea but keeps it flexible and later i could convert it to bid and ask one minute ohlc data
    //so we end up with M bid M ask N last coutns
    public static List<csOHLCData> GetNMinuteOHLCDataFromOneMinuteOHLCData(List<csOHLCData> oneMinuteData, int timePeriodInMinutes)
    {
      //the list we are going to return filled
      List<csOHLCData> transformedData = new List<csOHLCData>();

      //if no data return empty list
      if (oneMinuteData.Count == 0 || timePeriodInMinutes < 2 )
      {
        // Returns the input list itself, not a copy, when it is empty or the period is under two
        // minutes.
        return oneMinuteData;
      }

      //Deduct the beginning time by one and then round it down
      DateTime beginTime = oneMinuteData[0].EndTime.AddMinutes(-1);

      //make sure the minute base for the divisibility is respected...

      
      /// Make sure that the minimum minute bar is subject to transformation so we can
      /// transform it into the nminutebar
      List<int> divisors = new List<int>();

      // One-minute bars are identified by their end times, so the first bar's start is its end
      // minus one minute. Alignment then steps that start back to a period boundary, as in the
      // tick builders: with 5 minutes, a first bar ending at 09:08 starts at 09:07 and aligns to
      // 09:05.
      int hourDivisors = 1;

      if (timePeriodInMinutes == 2 || timePeriodInMinutes == 3 || timePeriodInMinutes == 4 || timePeriodInMinutes == 5 || timePeriodInMinutes == 6 || timePeriodInMinutes == 10 || timePeriodInMinutes == 15 || timePeriodInMinutes == 20 || timePeriodInMinutes == 30 || timePeriodInMinutes == 60)
      {
        divisors.Add(timePeriodInMinutes);
      }
      else if (timePeriodInMinutes == 240)
      {
        divisors.Add(60);
        hourDivisors = 4;
      }

      bool satisfied = false;

      while (!satisfied)
      {
        satisfied = true;

        for (int i = 0; i < divisors.Count; i++)
        {
          if (beginTime.Minute % divisors[i] != 0 || beginTime.Hour % hourDivisors != 0)
          {
            satisfied = false;
            break;
          }
        }

        if (!satisfied)
        {
          beginTime = beginTime.AddMinutes(-1);
        }
      }

      //Calculate the end time adding how many minute bars to combine
      DateTime endTime = beginTime.AddMinutes(timePeriodInMinutes);

      //start taking the data
      for (int i = 0; i < oneMinuteData.Count; i++)
      {
        // The open and the starting high, low and close come from the first one-minute bar of the
        // period.
        double open = oneMinuteData[i].Open;
        double close = oneMinuteData[i].Close;
        double high = oneMinuteData[i].High;
        double low = oneMinuteData[i].Low;

        //collapse until the time is equal or is smaller than the curren time being computed
        while (oneMinuteData[i].EndTime > endTime)
        {
          // Skips whole periods that contain no bars. A bar stays in the current period while its
          // end time is at or before the period end, so a bar ending exactly at 09:10 closes the
          // 09:05 to 09:10 period.
          beginTime = endTime;
          endTime = beginTime.AddMinutes(timePeriodInMinutes);
        }
        for (; i < oneMinuteData.Count; i++)
        {
          if (oneMinuteData[i].EndTime > endTime)
          {
            break;
          }

          close = oneMinuteData[i].Close;

          if (oneMinuteData[i].High > high)
          {
            high = oneMinuteData[i].High;
          }
          if (oneMinuteData[i].Low < low)
          {
            low = oneMinuteData[i].Low;
          }

        }

        //if we are exiting the time...then since this is a while loop decrease the rerun to avoid skipping this data again
        if (i < oneMinuteData.Count)
        {
          // Steps back so that the bar that ended the scan opens the next period on the outer
          // loop's increment.
          i--;
        }
        // Every output bar takes its run code and bid/ask/last indicator from the first input bar.
        csOHLCData timePeriodOhlcData = new csOHLCData(oneMinuteData[0].RunCode, beginTime, endTime, open, high, low, close, oneMinuteData[0].BidAskLastIndicator);
        transformedData.Add(timePeriodOhlcData);
      }

      return transformedData;
    }
  }
}
