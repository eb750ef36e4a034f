/*
 * Builds everything the live charts need: it turns the configured instrument list into exchange
 * and platform tickers, reads one comma-separated settings row per instrument, and creates chart
 * series, windows and controls for each time frame and instrument. Control moves in a fixed order:
 * ticker building, a settings pass over the data grid, an optional record-mode pass for QUAREVIA
 * that rebuilds tickers and settings from two files, then window creation, then the depth window.
 * Every list ends up indexed by the same instrument position, which iqFeedInstrumentToIndex maps
 * from a platform ticker. The three time frames come from one settings row and are shared by all
 * instruments.
 */
namespace DorvoTec
{
    using DataAccess;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using TradingRelated;
    using ZedGraph;

    public partial class frmTimeSeriesAnalysis : Form
    {
        /// <summary>
        /// Builds all per-instrument and per-time-frame state for the live plots, creates the chart
        /// windows and opens the market depth window. It returns false only when a subscribed root
        /// has no settings row, a short one or one that fails to parse, and then no windows are
        /// built. Any exception reaching the outer handler is written to iqFeedErrorMessages, and
        /// the method still returns true.
        /// </summary>
        private bool HFFInitializeIQFeedLivePlot()
        {
            // This flag is the only way to get a false return. Each settings pass sets it and
            // breaks out of its instrument loop on the first bad row. The check after that pass
            // then returns before the visibility matrix or any window is built.
            bool instrumentSettingsMissing = false;
            try
            {
                // Control.Invoke runs the logging delegate on the thread that owns the form and
                // waits for it, so the log line is in place before the lists below are rebuilt.
                try
                {
                    // Invoke throws if the form's handle is not yet created. Logging failures are
                    // ignored so setup continues.
                    this.Invoke(new UpdateListBoxLogsHandler(this.UpdateListBoxLogs), new object[] { "Initializing Live Plot..." });
                }
                catch
                {
                }
                // Each call replaces the byte, time and count buffers for both data levels, and
                // their lock objects, with new empty ones, so nothing from an earlier session
                // carries over. The level 2 update, cushion and depth lists created next get their
                // per-instrument entries later, in the first time frame's pass of the window loop.
                iqFeedLevel1PlotBytesRead = new List<byte>();
                iqFeedLevel1PlotTimesRead = new List<DateTime>();
                iqFeedLevel1PlotBytesReadCounts = new List<int>();
                iqFeedLevel1PlotLockObject = new object();
                iqFeedLevel2PlotBytesRead = new List<byte>();
                iqFeedLevel2PlotTimesRead = new List<DateTime>();
                iqFeedLevel2PlotBytesReadCounts = new List<int>();
                iqFeedLevel2PlotLockObject = new object();
                iqFeedLevel2Updates = new List<List<csLevel2Update>>();
                iqFeedLastCushionDepthForSweeping = new List<csMarketDepth>();
                iqFeedLastCushionDepthLastIndexForSweeping = new List<int>();
                iqFeedCurrentDepth = new List<csMarketDepth>();
                // The same now is used as the first delta divergence and volume-at-price check
                // time for every instrument.
                DateTime now = System.DateTime.Now;
                // This is the current time truncated to the minute. Every frame-end search starts
                // from here.
                DateTime currentMinuteStart = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                // This is the current time truncated to the second, and it is the bound the
                // frame-end search must not pass.
                DateTime currentSecond = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
                // This holds the shared time frames in seconds. It is filled once, from the first
                // valid settings row, and every later loop over time frames uses its count, which
                // is three whenever any row was read.
                iqFeedTimeFramesInSeconds = new List<double>();
                // The per-instrument settings lists from here on are appended in subscription
                // order by the settings loop, so index i refers to the i-th subscribed instrument.
                // The hours-of-data, points and minutes lists take three entries per instrument,
                // one per time frame, so instrument i's frame f sits at 3 * i + f. For example,
                // instrument 1, frame 2 is at index 5.
                iqFeedShowNTimeFramePoints = new List<int>();
                iqFeedShowNTimeFrameMins = new List<int>();
                iqFeedStoreNTimeFrameHoursOfDataPoints = new List<int>();
                iqFeedStoreNHoursOfFootprintsHFF = new List<int>();
                iqFeedShowNMinutesFootprintHFF = new List<int>();
                iqFeedShowMaxFootprintTicksHFF = new List<double>();
                iqFeedDisplayPriceDecimalsToRound = new List<int>();
                iqFeedDisplayPriceFormat = new List<string>();
                iqFeedDeltaDivergenceContractThreshold = new List<double>();
                iqFeedDeltaDivergenceTickCushion = new List<double>();
                iqFeedDeltaDivergenceNextCheck = new List<DateTime>();
                iqFeedDeltaDivergenceSoundAlertOn = new List<bool>();
                iqFeedOnDeltaDivergenceMakeFormVisible = new List<bool>();
                // This is replaced with 2 once the time frames are read.
                iqFeedDeltaDivergenceMinutesToAddToNextCheck = 1;
                // These three indices are reset to 0 on every call, and nothing else in this
                // method changes them.
                iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlotFormIndex = 0;
                iqFeedOrderFlowPressurePlotTimeFrameIndex = 0;
                iqFeedOrderFlowPressurePlotTimeFrameFormIndex = 0;
                // The volume-at-price, replenished, swept, swept-replenished and
                // order-flow-pressure lists below each get one entry per instrument. The entries
                // come from fixed fields of the settings row, read in the block that starts at
                // field 17.
                iqFeedVolumeAtPriceContractThreshold = new List<double>();
                iqFeedVolumeAtPriceNextCheck = new List<DateTime>();
                iqFeedVolumeAtPriceSoundAlertOn = new List<bool>();
                iqFeedReplenishedVolumeAtPriceContractThreshold = new List<double>();
                iqFeedReplenishedVolumeAtPriceSoundAlertOn = new List<bool>();
                iqFeedSweptVolumeAtPriceContractThreshold = new List<double>();
                iqFeedSweptVolumeAtPriceSoundAlertOn = new List<bool>();
                iqFeedSweptReplenishedVolumeAtPriceContractThreshold = new List<double>();
                iqFeedSweptReplenishedVolumeAtPriceSoundAlertOn = new List<bool>();
                iqFeedOrderFlowPressureAtPriceContractThreshold = new List<double>();
                iqFeedOrderFlowPressureSoundAlertOn = new List<bool>();
                iqFeedVolumeAtPriceFootprintColorChangeContractThreshold = new List<double>();
                iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold = new List<double>();
                iqFeedReplenishedVolumeAtPriceFootprintColorChangeContractThreshold = new List<double>();
                iqFeedSweptVolumeAtPriceFootprintColorChangeContractThreshold = new List<double>();
                // This is keyed by platform ticker, and each entry holds one starting-visibility
                // flag per time frame. It exists only during the call and is turned into the [time
                // frame][instrument] matrix once a settings pass has finished.
                Dictionary<string, bool[]> formVisibilityByInstrument = new Dictionary<string, bool[]>();
                // The four ticker-side lists and the index map are filled together in the loop
                // below, one entry per root, so they share the root's position as their index.
                iqFeedInstrumentsSubscribed = new List<string>();
                iqFeedInstrumentsSubscribedExchangeTicker = new List<string>();
                iqFeedInstrumentsSubscribedExchangeTickerRoot = new List<string>();
                iqFeedInstrumentsTickSize = new List<double>();
                // This maps each platform ticker to the position shared by every per-instrument
                // list built in this method.
                iqFeedInstrumentToIndex = new Dictionary<string, int>();
                // This list is local and is gone when the call returns. It is built in step with
                // the field of current exchange tickers, and only the NinjaTrader branch reads it.
                List<string> iqFeedInstrumentsSubscribedExchangeTickerOld = new List<string>();
                // Tick sizes, decimals and roots must line up index-for-index with the expirations
                // and platform roots used in the loop below.
                iqFeedInstrumentsTickSize.AddRange(hffFrmInstruments.InstrumentsToSubscribeTickSizes.ToArray());
                iqFeedDisplayPriceDecimalsToRound.AddRange(hffFrmInstruments.InstrumentsDecimalsToRoundAndDisplay);
                iqFeedInstrumentsSubscribedExchangeTickerRoot.AddRange(hffFrmInstruments.InstrumentsToSubscribeExchangeTickerRoots.ToArray());
                // The loop runs once per exchange root. The tick-size, decimal, expiration and
                // platform-root sources are read with the same i, so a shorter source throws, and
                // the outer handler records the exception.
                for (int i = 0; i < iqFeedInstrumentsSubscribedExchangeTickerRoot.Count; i++)
                {
                    // The decimal count becomes a .NET numeric format, so 2 decimals gives "N2".
                    iqFeedDisplayPriceFormat.Add("N" + iqFeedDisplayPriceDecimalsToRound[i].ToString());
                    // The platform ticker stays empty unless one of the platform branches below
                    // sets it.
                    string platformTicker = string.Empty;
                    DateTime expiration = hffFrmInstruments.InstrumentsToSubscribeExpirations[i];
                    // The month code is shared by the exchange ticker built here and by the dated
                    // platform tickers built in the DTC, IQFeed and QUAREVIA branches.
                    string monthCode = csExchangeRules.MonthToMonthCode(expiration.Month);
                    // Only the last digit of the year is used. For example, 2025 gives "5", so the
                    // exchange ticker is root, month code, "5".
                    string oneDigitYear = expiration.Year.ToString().Substring(3, 1);
                    string exchangeTickerRoot = iqFeedInstrumentsSubscribedExchangeTickerRoot[i];
                    // The old and current exchange ticker lists are kept index-for-index with the
                    // roots and tick sizes.
                    iqFeedInstrumentsSubscribedExchangeTickerOld.Add(exchangeTickerRoot + monthCode + oneDigitYear);
                    // Both lists start with the same one-digit-year ticker. The branches below may
                    // overwrite both at index i, so they stay equal.
                    iqFeedInstrumentsSubscribedExchangeTicker.Add(exchangeTickerRoot + monthCode + oneDigitYear);
                    // For NinjaTrader, the platform ticker is derived from the exchange ticker and
                    // its expiry.
                    if (hffPlatformToConnectTo == HFFPlatformToConnectTo.NinjaTrader)
                    {
                        // The NinjaTrader ticker is built from the exchange ticker just added and
                        // the same expiration, so it depends on the month code and one-digit year
                        // computed above.
                        platformTicker = csExchangeRules.GetNinjaTraderTickerFromExchangeTicker(iqFeedInstrumentsSubscribedExchangeTickerOld[i], hffFrmInstruments.InstrumentsToSubscribeExpirations[i]);
                    }
                    else if (hffPlatformToConnectTo == HFFPlatformToConnectTo.DTC || hffPlatformToConnectTo == HFFPlatformToConnectTo.IQFeed)
                    {
                        // DTC and IQFeed share this branch. The platform ticker starts as the
                        // configured platform root and gets the month code and year added only for
                        // a dated contract.
                        platformTicker = hffFrmInstruments.InstrumentsToSubscribePlatformTickerRoots[i];
                        // An expiry on or before 1/1/1900 means no dated contract. The platform
                        // ticker stays as the bare root, and the exchange ticker becomes the root
                        // followed by "#".
                        if (expiration > DateTime.Parse("1/1/1900"))
                        {
                            // These platforms use a two-digit year, so 2025 gives "25".
                            string twoDigitYear = expiration.Year.ToString().Substring(2, 2);
                            // For example, a dated contract expiring in 2025 turns platform root R
                            // into R, its month code and 25, while the exchange ticker keeps the
                            // single digit 5.
                            platformTicker = platformTicker + monthCode + twoDigitYear;
                        }
                        else
                        {
                            // For an undated contract, both exchange ticker lists are overwritten
                            // at index i, so the one-digit-year form added above is replaced.
                            iqFeedInstrumentsSubscribedExchangeTickerOld[i] = exchangeTickerRoot + "#";
                            iqFeedInstrumentsSubscribedExchangeTicker[i] = exchangeTickerRoot + "#";
                        }
                    }
                    else if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
                    {
                        platformTicker = hffFrmInstruments.InstrumentsToSubscribePlatformTickerRoots[i];
                        // Sierra Chart uses the platform root unchanged as the platform ticker and
                        // as both exchange tickers.
                        iqFeedInstrumentsSubscribedExchangeTickerOld[i] = platformTicker;
                        iqFeedInstrumentsSubscribedExchangeTicker[i] = platformTicker;
                    }
                    else if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
                    {
                        // QUAREVIA follows the DTC and IQFeed rule for dated contracts. Only the
                        // text given to an undated exchange ticker differs.
                        platformTicker = hffFrmInstruments.InstrumentsToSubscribePlatformTickerRoots[i];
                        if (expiration > DateTime.Parse("1/1/1900"))
                        {
                            string twoDigitYear = expiration.Year.ToString().Substring(2, 2);
                            platformTicker = platformTicker + monthCode + twoDigitYear;
                        }
                        else
                        {
                            // For QUAREVIA, an undated contract gets the root followed by "?0" as its
                            // exchange ticker.
                            iqFeedInstrumentsSubscribedExchangeTickerOld[i] = exchangeTickerRoot + "?0";
                            iqFeedInstrumentsSubscribedExchangeTicker[i] = exchangeTickerRoot + "?0";
                        }
                    }
                    // The platform ticker is appended even when no branch set it, so the
                    // subscribed list keeps exactly one entry per root.
                    iqFeedInstrumentsSubscribed.Add(platformTicker);
                    // Dictionary.Add throws on a duplicate platform ticker, and the outer handler
                    // then ends the whole setup. Under SierraChart, platformTicker is empty for any
                    // platform not listed, so two such instruments would collide.
                    iqFeedInstrumentToIndex.Add(iqFeedInstrumentsSubscribed[iqFeedInstrumentsSubscribed.Count - 1], i);
                }
                // The grid is read once. Its rows are plain comma-separated text, and each
                // instrument below searches them by root prefix.
                List<string> settingsFromSettingsDataGrid = hffFrmInstruments.GetSettingsFromSettingsDataGrid();
                // Instruments are handled in subscription order, so the first one with a usable
                // row supplies the shared time frames.
                for (int j = 0; j < iqFeedInstrumentsSubscribedExchangeTicker.Count; j++)
                {
                    // If no row starts with the root, settingsRow stays empty. Splitting an empty
                    // string gives one field, and the length check below treats that as missing.
                    string settingsRow = string.Empty;
                    for (int k = 0; k < settingsFromSettingsDataGrid.Count; k++)
                    {
                        // The first settings row that starts with the root text wins. A row for a
                        // longer root that begins with this root's text and comes earlier will
                        // therefore match instead.
                        if (settingsFromSettingsDataGrid[k].StartsWith(iqFeedInstrumentsSubscribedExchangeTickerRoot[j]))
                        {
                            settingsRow = settingsFromSettingsDataGrid[k];
                            break;
                        }
                    }
                    // A row with fewer than the 31 fields read below counts as missing.
                    if (settingsRow.Split(commaDelimiter).Length < 31)
                    {
                        // MessageBox.Show is modal, so the loop waits for the user before it
                        // breaks. Later instruments are not checked, so only the first missing
                        // root is reported.
                        MessageBox.Show("Instrument " + iqFeedInstrumentsSubscribedExchangeTickerRoot[j] + " is missing its settings-please add them in the settings table and try to connect again.");
                        instrumentSettingsMissing = true;
                        break;
                    }
                    try
                    {
                        // The row is split again here. The check above only used the number of
                        // fields.
                        string[] settingsFields = settingsRow.Split(commaDelimiter);
                        // A row needs at least 31 comma-separated fields (indices 0 to 30); a
                        // shorter one has already stopped the setup above.
                        if (settingsFields.Length >= 31)
                        {
                            // Time frames are read only from the first instrument that has a valid
                            // row (fields 1, 4 and 7). Every instrument then shares these three
                            // frames, and the same values are ignored in later rows.
                            if (iqFeedTimeFramesInSeconds.Count == 0)
                            {
                                // Convert.ToInt32 on text needs a whole number. "15" works, while
                                // "15.5" or an empty field throws, is caught below, and stops the
                                // setup.
                                iqFeedTimeFramesInSeconds.Add(Convert.ToInt32(settingsFields[1].Trim()));
                                iqFeedTimeFramesInSeconds.Add(Convert.ToInt32(settingsFields[4].Trim()));
                                iqFeedTimeFramesInSeconds.Add(Convert.ToInt32(settingsFields[7].Trim()));
                                // The 2000 ms redraw target is fixed here and is not read from the
                                // settings.
                                int redrawIntervalMilliseconds = 2000;
                                // The redraw count is 2000 ms divided by the download timer
                                // interval, floored and never below 1. For example, a 250 ms
                                // interval gives 8 ticks, and a 3000 ms interval gives 1.
                                obfxLivePlotTimerTicksToRedraw = (int)Math.Max(1.0, Math.Floor((double)redrawIntervalMilliseconds / m_download_frequency_Timer.Interval));
                                iqFeedShowNMinutesFootprint = 10;
                                // These footprint defaults are constants. The per-instrument
                                // values from the settings are stored separately below.
                                iqFeedStoreNHoursOfFootprints = 12;
                                iqFeedDeltaDivergenceMinutesToAddToNextCheck = 2;
                            }
                            // Hours of data to store are rounded and never fall below 2 (fields 2,
                            // 5 and 8).
                            iqFeedStoreNTimeFrameHoursOfDataPoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[2].Trim()), 0))));
                            // Math.Round uses banker's rounding here, so a field of 2.5 becomes 2
                            // and 3.5 becomes 4. Anything below 2, including 0 or a negative
                            // value, becomes 2.
                            iqFeedStoreNTimeFrameHoursOfDataPoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[5].Trim()), 0))));
                            iqFeedStoreNTimeFrameHoursOfDataPoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[8].Trim()), 0))));
                            // The number of points shown is minutes to show times 60, divided by
                            // the time-frame seconds, with a floor of 2. For example, 30 minutes
                            // on a 15 s frame gives 120 points. The minutes come from this
                            // instrument's row, but the time frames are the shared ones taken from
                            // the first row.
                            iqFeedShowNTimeFramePoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round((60.0 * Convert.ToInt32(Math.Round(Convert.ToDouble(settingsFields[3].Trim()), 0))) / iqFeedTimeFramesInSeconds[0], 0.0))));
                            // If a time frame is 0, this division gives infinity or NaN, and
                            // Convert.ToInt32 throws on either. A zero frame therefore stops the
                            // setup at the first row and never reaches the frame-end loop below.
                            iqFeedShowNTimeFramePoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round((60.0 * Convert.ToInt32(Math.Round(Convert.ToDouble(settingsFields[6].Trim()), 0))) / iqFeedTimeFramesInSeconds[1], 0.0))));
                            iqFeedShowNTimeFramePoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round((60.0 * Convert.ToInt32(Math.Round(Convert.ToDouble(settingsFields[9].Trim()), 0))) / iqFeedTimeFramesInSeconds[2], 0.0))));
                            // Minutes to show are kept as rounded values with a floor of 2. This
                            // is separate from the point counts above, which round the minutes
                            // before dividing.
                            iqFeedShowNTimeFrameMins.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[3].Trim()), 0))));
                            // For example, a minutes field of 0.4 rounds to 0 and is raised to 2
                            // here. The point count above for the same field is computed from 0
                            // minutes and also lands on 2.
                            iqFeedShowNTimeFrameMins.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[6].Trim()), 0))));
                            iqFeedShowNTimeFrameMins.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[9].Trim()), 0))));
                            // Footprint hours (field 10) and footprint minutes (field 11) are kept
                            // per instrument with the same rounding and a floor of 2. They are
                            // stored alongside the constant defaults set with the time frames and
                            // do not replace them.
                            iqFeedStoreNHoursOfFootprintsHFF.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[10].Trim()), 0))));
                            iqFeedShowNMinutesFootprintHFF.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[11].Trim()), 0))));
                            // The footprint tick limit is rounded, with a floor of 5.
                            iqFeedShowMaxFootprintTicksHFF.Add(Math.Max(5.0, Math.Round(Convert.ToDouble(settingsFields[12].Trim()), 0)));
                            iqFeedDeltaDivergenceNextCheck.Add(now);
                            iqFeedVolumeAtPriceNextCheck.Add(now);
                            // By default, only the first and last time frames get visible windows.
                            // With three frames, the middle one starts hidden.
                            formVisibilityByInstrument.Add(iqFeedInstrumentsSubscribed[j], new bool[iqFeedTimeFramesInSeconds.Count]);
                            // The key cannot repeat here, because iqFeedInstrumentToIndex.Add has
                            // already thrown on any repeated platform ticker.
                            formVisibilityByInstrument[iqFeedInstrumentsSubscribed[j]][0] = true;
                            formVisibilityByInstrument[iqFeedInstrumentsSubscribed[j]][iqFeedTimeFramesInSeconds.Count - 1] = true;
                            iqFeedDeltaDivergenceTickCushion.Add(Convert.ToDouble(settingsFields[13].Trim()));
                            iqFeedDeltaDivergenceContractThreshold.Add(Convert.ToDouble(settingsFields[14].Trim()));
                            // Convert.ToBoolean accepts only "True" or "False", in any case. Any
                            // other text throws, the message box shows, and the setup stops.
                            if (Convert.ToBoolean(settingsFields[15].Trim()))
                            {
                                iqFeedDeltaDivergenceSoundAlertOn.Add(true);
                            }
                            else
                            {
                                iqFeedDeltaDivergenceSoundAlertOn.Add(false);
                            }
                            // Field 16 is not read. The make-visible flag always starts false.
                            iqFeedOnDeltaDivergenceMakeFormVisible.Add(false);
                            // Fields 17 to 28 come in four groups of three, each a contract
                            // threshold, a sound-alert flag and a footprint color-change
                            // threshold: 17 to 19 for volume at price, 20 to 22 for
                            // swept-replenished, 23 to 25 for replenished, and 26 to 28 for swept.
                            // Fields 29 and 30 hold the order-flow-pressure threshold and its
                            // alert flag.
                            iqFeedVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[17].Trim()));
                            if (Convert.ToBoolean(settingsFields[18].Trim()))
                            {
                                iqFeedVolumeAtPriceSoundAlertOn.Add(true);
                            }
                            else
                            {
                                iqFeedVolumeAtPriceSoundAlertOn.Add(false);
                            }
                            iqFeedVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[19].Trim()));
                            iqFeedSweptReplenishedVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[20].Trim()));
                            if (Convert.ToBoolean(settingsFields[21].Trim()))
                            {
                                iqFeedSweptReplenishedVolumeAtPriceSoundAlertOn.Add(true);
                            }
                            else
                            {
                                iqFeedSweptReplenishedVolumeAtPriceSoundAlertOn.Add(false);
                            }
                            iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[22].Trim()));
                            iqFeedReplenishedVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[23].Trim()));
                            if (Convert.ToBoolean(settingsFields[24].Trim()))
                            {
                                iqFeedReplenishedVolumeAtPriceSoundAlertOn.Add(true);
                            }
                            else
                            {
                                iqFeedReplenishedVolumeAtPriceSoundAlertOn.Add(false);
                            }
                            iqFeedReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[25].Trim()));
                            iqFeedSweptVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[26].Trim()));
                            if (Convert.ToBoolean(settingsFields[27].Trim()))
                            {
                                iqFeedSweptVolumeAtPriceSoundAlertOn.Add(true);
                            }
                            else
                            {
                                iqFeedSweptVolumeAtPriceSoundAlertOn.Add(false);
                            }
                            iqFeedSweptVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[28].Trim()));
                            iqFeedOrderFlowPressureAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[29].Trim()));
                            // Field 30 is the last field read, which is why this pass needs at
                            // least 31 fields.
                            if (Convert.ToBoolean(settingsFields[30].Trim()))
                            {
                                iqFeedOrderFlowPressureSoundAlertOn.Add(true);
                            }
                            else
                            {
                                iqFeedOrderFlowPressureSoundAlertOn.Add(false);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.Message, "ERROR!");
                        // A row that fails to parse stops the setup like a missing one, so no
                        // list is left with entries for only some instruments.
                        instrumentSettingsMissing = true;
                        break;
                    }
                }
                // A missing or unusable settings row stops the setup here, before the visibility
                // matrix looks the instrument up and before any window is created.
                if (instrumentSettingsMissing)
                {
                    // No window exists yet at this point, but the per-instrument lists may already
                    // hold entries for instruments read before the bad row.
                    return false;
                }
                // The visibility matrix is indexed [time frame][instrument]. Every subscribed
                // ticker must have a dictionary entry here, or the lookup throws.
                iqFeedCurrentTimeFrameFormVisible = new List<List<bool>>();
                // For example, with three frames and two instruments the matrix is three lists of
                // two flags. By default, rows 0 and 2 hold true for both instruments and row 1
                // holds false.
                for (int m = 0; m < iqFeedTimeFramesInSeconds.Count; m++)
                {
                    iqFeedCurrentTimeFrameFormVisible.Add(new List<bool>());
                    for (int n = 0; n < iqFeedInstrumentsSubscribed.Count; n++)
                    {
                        iqFeedCurrentTimeFrameFormVisible[m].Add(formVisibilityByInstrument[iqFeedInstrumentsSubscribed[n]][m]);
                    }
                }
                // In record mode with QUAREVIA, the instrument list is rebuilt from the two fixed files
                // (under the settings folder) and replaces the one built from the data grid. The
                // threshold, alert and store/show lists and the visibility dictionary filled in the
                // first pass are reset with it, so each instrument reads its own settings and a
                // platform ticker in both passes is added once.
                if (iqFeedRecordData && (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA))
                {
                    // Both paths start from a fixed root that is replaced, a few lines below, with
                    // the folder in csUtilities.applicationSettingsIniFilesFolderPath, keeping the
                    // rest of each path.
                    string subscriptionsFilePath = @"C:\ApplicationSettingsIniFiles\ElectronicTrading\QUAREVIA\Subscriptions.txt";
                    string settingsFilePath = @"C:\ApplicationSettingsIniFiles\ElectronicTrading\QUAREVIA\Settings.txt";
                    // The ticker-side lists are replaced with new ones, but the time-frame list is
                    // not touched. The three frames from the grid pass therefore stay, and the
                    // Count == 0 branch in the file pass runs only when the grid pass read no row.
                    iqFeedInstrumentsTickSize = new List<double>();
                    iqFeedDisplayPriceDecimalsToRound = new List<int>();
                    iqFeedInstrumentsSubscribedExchangeTickerRoot = new List<string>();
                    iqFeedDisplayPriceFormat = new List<string>();
                    iqFeedInstrumentsSubscribedExchangeTickerOld = new List<string>();
                    iqFeedInstrumentsSubscribedExchangeTicker = new List<string>();
                    iqFeedInstrumentsSubscribed = new List<string>();
                    iqFeedInstrumentToIndex = new Dictionary<string, int>();
                    subscriptionsFilePath = subscriptionsFilePath.Replace(@"C:\ApplicationSettingsIniFiles\", csUtilities.applicationSettingsIniFilesFolderPath);
                    settingsFilePath = settingsFilePath.Replace(@"C:\ApplicationSettingsIniFiles\", csUtilities.applicationSettingsIniFilesFolderPath);
                    formVisibilityByInstrument.Clear();
                    iqFeedStoreNTimeFrameHoursOfDataPoints.Clear(); iqFeedShowNTimeFramePoints.Clear(); iqFeedShowNTimeFrameMins.Clear();
                    iqFeedStoreNHoursOfFootprintsHFF.Clear(); iqFeedShowNMinutesFootprintHFF.Clear(); iqFeedShowMaxFootprintTicksHFF.Clear();
                    iqFeedDeltaDivergenceNextCheck.Clear(); iqFeedVolumeAtPriceNextCheck.Clear(); iqFeedDeltaDivergenceTickCushion.Clear(); iqFeedDeltaDivergenceContractThreshold.Clear();
                    iqFeedDeltaDivergenceSoundAlertOn.Clear(); iqFeedOnDeltaDivergenceMakeFormVisible.Clear();
                    iqFeedVolumeAtPriceContractThreshold.Clear(); iqFeedVolumeAtPriceSoundAlertOn.Clear(); iqFeedVolumeAtPriceFootprintColorChangeContractThreshold.Clear();
                    iqFeedSweptReplenishedVolumeAtPriceContractThreshold.Clear(); iqFeedSweptReplenishedVolumeAtPriceSoundAlertOn.Clear(); iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Clear();
                    iqFeedReplenishedVolumeAtPriceContractThreshold.Clear(); iqFeedReplenishedVolumeAtPriceSoundAlertOn.Clear(); iqFeedReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Clear();
                    iqFeedSweptVolumeAtPriceContractThreshold.Clear(); iqFeedSweptVolumeAtPriceSoundAlertOn.Clear(); iqFeedSweptVolumeAtPriceFootprintColorChangeContractThreshold.Clear();
                    iqFeedOrderFlowPressureAtPriceContractThreshold.Clear(); iqFeedOrderFlowPressureSoundAlertOn.Clear();
                    // The subscription file is read into lines first. The filter below then keeps
                    // blank lines and comma-free lines away from the field parsing.
                    List<string> fileLines = csIO.ReadFile(subscriptionsFilePath);
                    List<string> subscriptionRows = new List<string>();
                    for (int lineIndex = 0; lineIndex < fileLines.Count; lineIndex++)
                    {
                        // Only non-empty lines that contain a comma are treated as subscription
                        // rows.
                        if ((fileLines[lineIndex] != null) && ((fileLines[lineIndex].Length > 0) && fileLines[lineIndex].Contains(",")))
                        {
                            subscriptionRows.Add(fileLines[lineIndex]);
                        }
                    }
                    // Each enabled row adds one or two contracts. A row that throws, for example
                    // on a tick size that does not parse, is reported, and the loop goes on with
                    // the next row.
                    for (int rowIndex = 0; rowIndex < subscriptionRows.Count; rowIndex++)
                    {
                        try
                        {
                            string[] subscriptionFields = subscriptionRows[rowIndex].Split(commaDelimiter);
                            // The fields used are: 0 exchange root, 1 platform root, 2 tick size
                            // text, 3 enabled flag. At least 6 fields are required.
                            if (subscriptionFields.Length >= 6)
                            {
                                // The enabled flag is compared case-insensitively with "TRUE", so
                                // any other text skips the row.
                                if ((subscriptionFields[3].Trim().ToUpper() == true.ToString().ToUpper()))
                                {
                                    // Both roots are trimmed, so spaces around the commas in the
                                    // file do not reach the tickers.
                                    string exchangeTickerRoot = subscriptionFields[0].Trim();
                                    string platformTickerRoot = subscriptionFields[1].Trim();
                                    double tickSize = Convert.ToDouble(subscriptionFields[2].Trim());
                                    // The display decimals come from the tick size text as written
                                    // in the file, not from the parsed number.
                                    int decimalLength = csStatisticsMath.GetDecimalLength(subscriptionFields[2].Trim());
                                    // The contract month is the most liquid expiry as of today.
                                    DateTime mostLiquidExpiry = csExchangeRules.MostLiquidExpiryMonth(exchangeTickerRoot, DateTime.Today);
                                    // The exchange ticker uses the one-digit year of the most
                                    // liquid expiry, as in the grid pass. An expiry in 2026 gives
                                    // a ticker ending in 6.
                                    string monthCode = csExchangeRules.MonthToMonthCode(mostLiquidExpiry.Month);
                                    string yearCode = mostLiquidExpiry.Year.ToString().Substring(3, 1);
                                    iqFeedInstrumentsSubscribedExchangeTickerOld.Add(exchangeTickerRoot + monthCode + yearCode);
                                    iqFeedInstrumentsSubscribedExchangeTickerRoot.Add(exchangeTickerRoot);
                                    iqFeedInstrumentsSubscribedExchangeTicker.Add(exchangeTickerRoot + monthCode + yearCode);
                                    // QUAREVIA contracts take a two-digit year, as in the first pass.
                                    string platformTicker = platformTickerRoot + monthCode + mostLiquidExpiry.Year.ToString().Substring(2, 2);
                                    // Tick size, decimals and format are added in the same order
                                    // as the tickers, which keeps every ticker-side list lined up
                                    // by index.
                                    iqFeedInstrumentsTickSize.Add(tickSize);
                                    iqFeedDisplayPriceDecimalsToRound.Add(decimalLength);
                                    iqFeedDisplayPriceFormat.Add("N" + decimalLength.ToString());
                                    iqFeedInstrumentsSubscribed.Add(platformTicker);
                                    // The index is the list position, not the loop counter,
                                    // because one file row can add two contracts.
                                    iqFeedInstrumentToIndex.Add(iqFeedInstrumentsSubscribed[iqFeedInstrumentsSubscribed.Count - 1], iqFeedInstrumentsSubscribed.Count - 1);
                                    DateTime today = DateTime.Today;
                                    // A second, later contract is subscribed when the most liquid
                                    // expiry two weeks from today is after a point five days
                                    // before one month past the current most liquid expiry. This
                                    // also subscribes the next contract during the roll period.
                                    DateTime expiryInTwoWeeks = csExchangeRules.MostLiquidExpiryMonth(exchangeTickerRoot, today.AddDays(14.0));
                                    // The variable today is reused here to hold one month past the
                                    // current most liquid expiry. For example, a current expiry
                                    // dated 1 March gives a cutoff of 27 March. A two-week expiry
                                    // dated 1 June then adds a second contract, while one still
                                    // dated 1 March does not.
                                    today = mostLiquidExpiry.AddMonths(1);
                                    if (expiryInTwoWeeks > today.AddDays(-5.0))
                                    {
                                        // The second contract reuses the root, tick size and
                                        // decimals of the first and takes the next list position,
                                        // so a root in its roll period fills two neighbouring
                                        // indices.
                                        monthCode = csExchangeRules.MonthToMonthCode(expiryInTwoWeeks.Month);
                                        yearCode = expiryInTwoWeeks.Year.ToString().Substring(3, 1);
                                        iqFeedInstrumentsSubscribedExchangeTickerOld.Add(exchangeTickerRoot + monthCode + yearCode);
                                        iqFeedInstrumentsSubscribedExchangeTickerRoot.Add(exchangeTickerRoot);
                                        iqFeedInstrumentsSubscribedExchangeTicker.Add(exchangeTickerRoot + monthCode + yearCode);
                                        platformTicker = platformTickerRoot + monthCode + expiryInTwoWeeks.Year.ToString().Substring(2, 2);
                                        iqFeedInstrumentsTickSize.Add(tickSize);
                                        iqFeedDisplayPriceDecimalsToRound.Add(decimalLength);
                                        iqFeedDisplayPriceFormat.Add("N" + decimalLength.ToString());
                                        iqFeedInstrumentsSubscribed.Add(platformTicker);
                                        iqFeedInstrumentToIndex.Add(iqFeedInstrumentsSubscribed[iqFeedInstrumentsSubscribed.Count - 1], iqFeedInstrumentsSubscribed.Count - 1);
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // This catch covers only the current row. Unlike a settings failure,
                            // it does not set instrumentSettingsMissing, so setup continues with
                            // whatever rows were added.
                            MessageBox.Show(exception.Message, "ERROR!");
                        }
                    }
                    fileLines = csIO.ReadFile(settingsFilePath);
                    // From here on, settings come only from the file, and the data grid rows are
                    // dropped.
                    settingsFromSettingsDataGrid.Clear();
                    for (int lineIndex = 0; lineIndex < fileLines.Count; lineIndex++)
                    {
                        if ((fileLines[lineIndex] != null) && ((fileLines[lineIndex].Length > 0) && fileLines[lineIndex].Contains(",")))
                        {
                            settingsFromSettingsDataGrid.Add(fileLines[lineIndex]);
                        }
                    }
                    // Settings are looked up by root, so both contracts added for a rolling root
                    // match the same row and get identical thresholds and flags.
                    for (int i = 0; i < iqFeedInstrumentsSubscribedExchangeTicker.Count; i++)
                    {
                        string settingsRow = string.Empty;
                        // As in the grid pass, a root with no row leaves settingsRow empty. An
                        // empty row splits to one field and fails the 32-field check.
                        for (int j = 0; j < settingsFromSettingsDataGrid.Count; j++)
                        {
                            if (settingsFromSettingsDataGrid[j].StartsWith(iqFeedInstrumentsSubscribedExchangeTickerRoot[i]))
                            {
                                settingsRow = settingsFromSettingsDataGrid[j];
                                break;
                            }
                        }
                        // A row with fewer than the 32 fields of this file counts as missing.
                        if (settingsRow.Split(commaDelimiter).Length < 32)
                        {
                            MessageBox.Show("Instrument " + iqFeedInstrumentsSubscribedExchangeTickerRoot[i] + " is missing its settings-please add them in the settings table and try to connect again.");
                            instrumentSettingsMissing = true;
                            break;
                        }
                        try
                        {
                            string[] settingsFields = settingsRow.Split(commaDelimiter);
                            // This file format carries 32 fields. Field 31 set to "0" hides every
                            // time-frame window for the instrument.
                            if (settingsFields.Length >= 32)
                            {
                                // This is normally skipped, because the frames kept from the grid
                                // pass are already present. Fields 1, 4 and 7 of the file then
                                // have no effect.
                                if (iqFeedTimeFramesInSeconds.Count == 0)
                                {
                                    iqFeedTimeFramesInSeconds.Add(Convert.ToInt32(settingsFields[1].Trim()));
                                    iqFeedTimeFramesInSeconds.Add(Convert.ToInt32(settingsFields[4].Trim()));
                                    iqFeedTimeFramesInSeconds.Add(Convert.ToInt32(settingsFields[7].Trim()));
                                    int redrawIntervalMilliseconds = 2000;
                                    obfxLivePlotTimerTicksToRedraw = (int)Math.Max(1.0, Math.Floor((double)redrawIntervalMilliseconds / m_download_frequency_Timer.Interval));
                                    iqFeedShowNMinutesFootprint = 10;
                                    iqFeedStoreNHoursOfFootprints = 12;
                                    iqFeedDeltaDivergenceMinutesToAddToNextCheck = 2;
                                }
                                iqFeedStoreNTimeFrameHoursOfDataPoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[2].Trim()), 0))));
                                iqFeedStoreNTimeFrameHoursOfDataPoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[5].Trim()), 0))));
                                iqFeedStoreNTimeFrameHoursOfDataPoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[8].Trim()), 0))));
                                // This is the same formula as in the grid pass. For example, 10
                                // minutes on a 60 s frame gives 10 points, while 1 minute on that
                                // frame gives 1, which is raised to 2.
                                iqFeedShowNTimeFramePoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round((60.0 * Convert.ToInt32(Math.Round(Convert.ToDouble(settingsFields[3].Trim()), 0))) / iqFeedTimeFramesInSeconds[0], 0.0))));
                                iqFeedShowNTimeFramePoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round((60.0 * Convert.ToInt32(Math.Round(Convert.ToDouble(settingsFields[6].Trim()), 0))) / iqFeedTimeFramesInSeconds[1], 0.0))));
                                iqFeedShowNTimeFramePoints.Add(Convert.ToInt32(Math.Max(2.0, Math.Round((60.0 * Convert.ToInt32(Math.Round(Convert.ToDouble(settingsFields[9].Trim()), 0))) / iqFeedTimeFramesInSeconds[2], 0.0))));
                                iqFeedShowNTimeFrameMins.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[3].Trim()), 0))));
                                iqFeedShowNTimeFrameMins.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[6].Trim()), 0))));
                                iqFeedShowNTimeFrameMins.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[9].Trim()), 0))));
                                iqFeedStoreNHoursOfFootprintsHFF.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[10].Trim()), 0))));
                                iqFeedShowNMinutesFootprintHFF.Add(Convert.ToInt32(Math.Max(2.0, Math.Round(Convert.ToDouble(settingsFields[11].Trim()), 0))));
                                iqFeedShowMaxFootprintTicksHFF.Add(Math.Max(5.0, Math.Round(Convert.ToDouble(settingsFields[12].Trim()), 0)));
                                iqFeedDeltaDivergenceNextCheck.Add(now);
                                iqFeedVolumeAtPriceNextCheck.Add(now);
                                // The default first-and-last visibility is set here. It may be
                                // cleared below when field 31 is 0.
                                formVisibilityByInstrument.Add(iqFeedInstrumentsSubscribed[i], new bool[iqFeedTimeFramesInSeconds.Count]);
                                formVisibilityByInstrument[iqFeedInstrumentsSubscribed[i]][0] = true;
                                formVisibilityByInstrument[iqFeedInstrumentsSubscribed[i]][iqFeedTimeFramesInSeconds.Count - 1] = true;
                                iqFeedDeltaDivergenceTickCushion.Add(Convert.ToDouble(settingsFields[13].Trim()));
                                iqFeedDeltaDivergenceContractThreshold.Add(Convert.ToDouble(settingsFields[14].Trim()));
                                if (Convert.ToBoolean(settingsFields[15].Trim()))
                                {
                                    iqFeedDeltaDivergenceSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    iqFeedDeltaDivergenceSoundAlertOn.Add(false);
                                }
                                // This pass does not read field 16 either.
                                iqFeedOnDeltaDivergenceMakeFormVisible.Add(false);
                                iqFeedVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[17].Trim()));
                                if (Convert.ToBoolean(settingsFields[18].Trim()))
                                {
                                    iqFeedVolumeAtPriceSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    iqFeedVolumeAtPriceSoundAlertOn.Add(false);
                                }
                                iqFeedVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[19].Trim()));
                                iqFeedSweptReplenishedVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[20].Trim()));
                                if (Convert.ToBoolean(settingsFields[21].Trim()))
                                {
                                    iqFeedSweptReplenishedVolumeAtPriceSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    iqFeedSweptReplenishedVolumeAtPriceSoundAlertOn.Add(false);
                                }
                                iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[22].Trim()));
                                iqFeedReplenishedVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[23].Trim()));
                                if (Convert.ToBoolean(settingsFields[24].Trim()))
                                {
                                    iqFeedReplenishedVolumeAtPriceSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    iqFeedReplenishedVolumeAtPriceSoundAlertOn.Add(false);
                                }
                                iqFeedReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[25].Trim()));
                                iqFeedSweptVolumeAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[26].Trim()));
                                if (Convert.ToBoolean(settingsFields[27].Trim()))
                                {
                                    iqFeedSweptVolumeAtPriceSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    iqFeedSweptVolumeAtPriceSoundAlertOn.Add(false);
                                }
                                iqFeedSweptVolumeAtPriceFootprintColorChangeContractThreshold.Add(Convert.ToDouble(settingsFields[28].Trim()));
                                iqFeedOrderFlowPressureAtPriceContractThreshold.Add(Convert.ToDouble(settingsFields[29].Trim()));
                                if (Convert.ToBoolean(settingsFields[30].Trim()))
                                {
                                    iqFeedOrderFlowPressureSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    iqFeedOrderFlowPressureSoundAlertOn.Add(false);
                                }
                                // Only the exact text 0, after trimming, hides the windows. Any
                                // other value, such as 1 or an empty field, keeps the default
                                // visibility.
                                if (settingsFields[31].Trim() == "0")
                                {
                                    for (int k = 0; k < iqFeedTimeFramesInSeconds.Count; k++)
                                    {
                                        formVisibilityByInstrument[iqFeedInstrumentsSubscribed[i]][k] = false;
                                    }
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message, "ERROR!");
                            instrumentSettingsMissing = true;
                            break;
                        }
                    }
                    // The record-mode pass stops the same way before its own visibility matrix.
                    if (instrumentSettingsMissing)
                    {
                        return false;
                    }
                    // The matrix is rebuilt from the file-pass dictionary and replaces the one
                    // built after the grid pass.
                    iqFeedCurrentTimeFrameFormVisible = new List<List<bool>>();
                    for (int timeFrameIndex = 0; timeFrameIndex < iqFeedTimeFramesInSeconds.Count; timeFrameIndex++)
                    {
                        iqFeedCurrentTimeFrameFormVisible.Add(new List<bool>());
                        for (int instrumentIndex = 0; instrumentIndex < iqFeedInstrumentsSubscribed.Count; instrumentIndex++)
                        {
                            iqFeedCurrentTimeFrameFormVisible[timeFrameIndex].Add(formVisibilityByInstrument[iqFeedInstrumentsSubscribed[instrumentIndex]][timeFrameIndex]);
                        }
                    }
                }
                // From here on, per-frame lists are indexed [time frame][instrument], and forms,
                // controls, ranges and rectangles add a third [window] index. Per-instrument lists
                // use the position given by iqFeedInstrumentToIndex.
                iqFeedTimeFrameEnd = new List<DateTime>();
                iqFeedCurrentTimeFrameForm = new List<List<Form[]>>();
                iqFeedCurrentTimeFrameZedGraphControl = new List<List<ZedGraphControl[]>>();
                iqFeedCurrentTimeFramePlotTimeAndPriceRange = new List<List<List<double[]>>>();
                iqFeedCurrentTimeFramePlotRectangleToUpdate = new List<List<List<Rectangle>>>();
                iqFeedCurrentTimeFrameBestBid = new List<List<double>>();
                iqFeedCurrentTimeFrameBestAsk = new List<List<double>>();
                iqFeedCurrentTimeFrameBidDelta = new List<List<double>>();
                iqFeedCurrentTimeFrameAskDelta = new List<List<double>>();
                iqFeedCurrentTimeFrameCumulativeBidAskDelta = new List<List<double>>();
                iqFeedCurrentTimeFrameVolume = new List<List<double>>();
                iqFeedCurrentTimeFrameBidVolume = new List<List<double>>();
                // The smallest-frame sizes and the best bid and ask are kept per instrument, not
                // per frame. Each gets one entry per instrument during the pass for time frame 0.
                iqFeedSmallestTimeFrameBidSize = new List<double>();
                iqFeedSmallestTimeFrameAskSize = new List<double>();
                iqFeedBestBid = new List<double>();
                iqFeedBestAsk = new List<double>();
                iqFeedDisplayedBidPriceTextObject = new List<List<TextObj>>();
                iqFeedDisplayedAskPriceTextObject = new List<List<TextObj>>();
                // The price-keyed dictionaries are one per instrument. They start empty, and this
                // method adds no prices to them.
                iqFeedPriceToBidVolumeFootprintTextObject = new List<Dictionary<double, TextObj[]>>();
                iqFeedPriceToAskVolumeFootprintTextObject = new List<Dictionary<double, TextObj[]>>();
                iqFeedPriceToBidAskVolume = new List<Dictionary<double, double[]>>();
                iqFeedPriceToBidAskVolumeFootprintBoxObject = new List<Dictionary<double, HiLowBarItem>>();
                iqFeedPriceToReplenishedBidAskVolume = new List<Dictionary<double, double[]>>();
                iqFeedPriceToSweptBidAskVolume = new List<Dictionary<double, double[]>>();
                iqFeedPriceToSweptReplenishedBidAskVolume = new List<Dictionary<double, double[]>>();
                iqFeedPriceToBidSizeAtSweptLevel = new List<Dictionary<double, double>>();
                iqFeedPriceToAskSizeAtSweptLevel = new List<Dictionary<double, double>>();
                iqFeedReplenishedBidActive = new List<bool>();
                iqFeedReplenishedAskActive = new List<bool>();
                iqFeedReplenishedBidData = new List<csYieldData>();
                iqFeedReplenishedAskData = new List<csYieldData>();
                iqFeedBidSweeping = new List<bool>();
                iqFeedAskSweeping = new List<bool>();
                iqFeedBidSweptData = new List<csYieldData>();
                iqFeedAskSweptData = new List<csYieldData>();
                iqFeedCancelledBidActive = new List<bool>();
                iqFeedCancelledAskActive = new List<bool>();
                iqFeedCancelledBidData = new List<csYieldData>();
                iqFeedCancelledAskData = new List<csYieldData>();
                iqFeedLastHitTake = new List<csYieldData.HitTake>();
                iqFeedBidPricesToUpdateFootprintString = new List<Dictionary<double, double>>();
                iqFeedAskPricesToUpdateFootprintString = new List<Dictionary<double, double>>();
                // This map starts empty, and this method adds nothing to it.
                iqFeedInstrumentIndexToUpdateFootprintString = new Dictionary<int, int>();
                iqFeedPriceToBidAskVolumeList = new List<List<Dictionary<double, double[]>>>();
                // The one-minute OHLC lists and the per-instrument bid/ask volume lists start
                // empty. They get one empty inner list per instrument during frame 0.
                iqFeedOneMinuteOHLCData = new List<List<csOHLCData>>();
                iqFeedCurrentTimeFrameBestBidPlot = new List<List<CurveItem>>();
                iqFeedCurrentTimeFrameBidDeltaPlot = new List<List<CurveItem>>();
                iqFeedCurrentTimeFrameAskDeltaPlot = new List<List<CurveItem>>();
                iqFeedCurrentTimeFrameBidAskDeltaPlot = new List<List<CurveItem[]>>();
                iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot = new List<List<CurveItem>>();
                iqFeedCurrentTimeFrameVolumePlot = new List<List<CurveItem>>();
                iqFeedCurrentTimeFrameBidVolumePlot = new List<List<CurveItem>>();
                iqFeedSmallestTimeFrameBidSizePlot = new List<CurveItem>();
                iqFeedSmallestTimeFrameAskSizePlot = new List<CurveItem>();
                iqFeedSmallestTimeFrameTradeOccurred = new List<bool>();
                iqFeedBidAskVolumeFootprintPlot = new List<List<CurveItem>>();
                iqFeedOrderFlowPressurePlot = new List<List<CurveItem>>();
                // Each time frame gets series and windows for every instrument before the next
                // frame starts, so the per-frame lists grow in [frame][instrument] order.
                for (int timeFrameIndex = 0; timeFrameIndex < iqFeedTimeFramesInSeconds.Count; timeFrameIndex++)
                {
                    // The minute start is added first so that index timeFrameIndex exists. It is
                    // overwritten with the real frame end once the search below finishes.
                    iqFeedTimeFrameEnd.Add(currentMinuteStart);
                    DateTime frameBoundary = currentMinuteStart;
                    // This walks forward from the start of the current minute in whole time-frame
                    // steps, so the frame end falls on the first boundary after now. For example,
                    // at 10:15:37 with a 15 s frame the loop stops at 10:15:30, and the end is
                    // 10:15:45. Time frames must be positive for this loop to move forward.
                    while (frameBoundary.AddSeconds(iqFeedTimeFramesInSeconds[timeFrameIndex]) <= currentSecond)
                    {
                        frameBoundary = frameBoundary.AddSeconds(iqFeedTimeFramesInSeconds[timeFrameIndex]);
                    }
                    // A frame longer than a minute is still counted from the minute start, so at
                    // 10:15:37 a 300 s frame ends at 10:20:00. When the current second falls on a
                    // boundary, such as 10:15:45 with 15 s, the loop steps onto it and the end is
                    // 10:16:00. With positive frames, the end is therefore later than the current
                    // second.
                    iqFeedTimeFrameEnd[timeFrameIndex] = frameBoundary.AddSeconds(iqFeedTimeFramesInSeconds[timeFrameIndex]);
                    iqFeedCurrentTimeFrameForm.Add(new List<Form[]>());
                    iqFeedCurrentTimeFrameZedGraphControl.Add(new List<ZedGraphControl[]>());
                    iqFeedCurrentTimeFramePlotTimeAndPriceRange.Add(new List<List<double[]>>());
                    iqFeedCurrentTimeFramePlotRectangleToUpdate.Add(new List<List<Rectangle>>());
                    iqFeedCurrentTimeFrameBestBid.Add(new List<double>());
                    iqFeedCurrentTimeFrameBestAsk.Add(new List<double>());
                    iqFeedCurrentTimeFrameBidDelta.Add(new List<double>());
                    iqFeedCurrentTimeFrameAskDelta.Add(new List<double>());
                    iqFeedCurrentTimeFrameCumulativeBidAskDelta.Add(new List<double>());
                    iqFeedCurrentTimeFrameVolume.Add(new List<double>());
                    iqFeedCurrentTimeFrameBidVolume.Add(new List<double>());
                    iqFeedDisplayedBidPriceTextObject.Add(new List<TextObj>());
                    iqFeedDisplayedAskPriceTextObject.Add(new List<TextObj>());
                    iqFeedCurrentTimeFrameBestBidPlot.Add(new List<CurveItem>());
                    iqFeedCurrentTimeFrameBidDeltaPlot.Add(new List<CurveItem>());
                    iqFeedCurrentTimeFrameAskDeltaPlot.Add(new List<CurveItem>());
                    iqFeedCurrentTimeFrameBidAskDeltaPlot.Add(new List<CurveItem[]>());
                    iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot.Add(new List<CurveItem>());
                    iqFeedCurrentTimeFrameVolumePlot.Add(new List<CurveItem>());
                    iqFeedCurrentTimeFrameBidVolumePlot.Add(new List<CurveItem>());
                    // Instruments are visited in list order, so position instrumentIndex in every
                    // per-frame list matches the index stored in iqFeedInstrumentToIndex.
                    for (int instrumentIndex = 0; instrumentIndex < iqFeedInstrumentsSubscribed.Count; instrumentIndex++)
                    {
                        // The range and rectangle lists for this instrument start empty. They are
                        // filled at the end of this pass, one entry per window.
                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[timeFrameIndex].Add(new List<double[]>());
                        iqFeedCurrentTimeFramePlotRectangleToUpdate[timeFrameIndex].Add(new List<Rectangle>());
                        // All running values for this frame and instrument start at 0.
                        iqFeedCurrentTimeFrameBestBid[timeFrameIndex].Add(0.0);
                        iqFeedCurrentTimeFrameBestAsk[timeFrameIndex].Add(0.0);
                        iqFeedCurrentTimeFrameBidDelta[timeFrameIndex].Add(0.0);
                        iqFeedCurrentTimeFrameAskDelta[timeFrameIndex].Add(0.0);
                        iqFeedCurrentTimeFrameCumulativeBidAskDelta[timeFrameIndex].Add(0.0);
                        iqFeedCurrentTimeFrameVolume[timeFrameIndex].Add(0.0);
                        iqFeedCurrentTimeFrameBidVolume[timeFrameIndex].Add(0.0);
                        // State that does not depend on the time frame is created once per
                        // instrument, during the first time frame's pass.
                        if (timeFrameIndex == 0)
                        {
                            iqFeedLevel2Updates.Add(new List<csLevel2Update>());
                            iqFeedLastCushionDepthForSweeping.Add(new csMarketDepth());
                            iqFeedLastCushionDepthLastIndexForSweeping.Add(0);
                            iqFeedCurrentDepth.Add(new csMarketDepth());
                            iqFeedSmallestTimeFrameBidSize.Add(0.0);
                            iqFeedSmallestTimeFrameAskSize.Add(0.0);
                            iqFeedBestBid.Add(0.0);
                            iqFeedBestAsk.Add(0.0);
                            iqFeedPriceToBidVolumeFootprintTextObject.Add(new Dictionary<double, TextObj[]>());
                            iqFeedPriceToAskVolumeFootprintTextObject.Add(new Dictionary<double, TextObj[]>());
                            iqFeedPriceToBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToBidAskVolumeFootprintBoxObject.Add(new Dictionary<double, HiLowBarItem>());
                            iqFeedPriceToReplenishedBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToSweptBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToSweptReplenishedBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToBidSizeAtSweptLevel.Add(new Dictionary<double, double>());
                            iqFeedPriceToAskSizeAtSweptLevel.Add(new Dictionary<double, double>());
                            iqFeedReplenishedBidActive.Add(false);
                            iqFeedReplenishedAskActive.Add(false);
                            iqFeedReplenishedBidData.Add(new csYieldData());
                            iqFeedReplenishedAskData.Add(new csYieldData());
                            iqFeedBidSweeping.Add(false);
                            iqFeedAskSweeping.Add(false);
                            iqFeedBidSweptData.Add(new csYieldData());
                            iqFeedAskSweptData.Add(new csYieldData());
                            iqFeedCancelledBidActive.Add(false);
                            iqFeedCancelledAskActive.Add(false);
                            iqFeedCancelledBidData.Add(new csYieldData());
                            iqFeedCancelledAskData.Add(new csYieldData());
                            // default(csYieldData.HitTake) gives the type's default value, which
                            // is the starting entry for this instrument.
                            iqFeedLastHitTake.Add(default(csYieldData.HitTake));
                            iqFeedBidPricesToUpdateFootprintString.Add(new Dictionary<double, double>());
                            iqFeedAskPricesToUpdateFootprintString.Add(new Dictionary<double, double>());
                            iqFeedOrderFlowPressurePlot.Add(new List<CurveItem>());
                            iqFeedPriceToBidAskVolumeList.Add(new List<Dictionary<double, double[]>>());
                            iqFeedOneMinuteOHLCData.Add(new List<csOHLCData>());
                            iqFeedSmallestTimeFrameTradeOccurred.Add(false);
                        }
                        // These are placeholder bid and ask labels at the origin. The same pair is
                        // added to every window of this time frame and instrument.
                        TextObj bidPriceLabel = new TextObj("DummyBid", 0.0, 0.0, CoordType.AxisXYScale, AlignH.Left, AlignV.Bottom);

                        // Border and fill are turned off so only the text shows, in the user's bid
                        // quote colour. The size factor of 1.0 keeps the default font size.
                        bidPriceLabel.FontSpec.Border.IsVisible = false;
                        bidPriceLabel.FontSpec.FontColor = this.hffChartBidQuoteColorUser;
                        bidPriceLabel.FontSpec.Fill.IsVisible = false;
                        bidPriceLabel.FontSpec.Size = TextObj.Default.FontSize * 1.0f;
                        TextObj askPriceLabel = new TextObj("DummyAsk", 0.0, 0.0, CoordType.AxisXYScale, AlignH.Left, AlignV.Bottom);

                        askPriceLabel.FontSpec.Border.IsVisible = false;
                        askPriceLabel.FontSpec.FontColor = this.hffChartAskQuoteColorUser;
                        askPriceLabel.FontSpec.Fill.IsVisible = false;
                        askPriceLabel.FontSpec.Size = TextObj.Default.FontSize * 1.0f;

                        // The labels are stored per frame and instrument, and the windows below
                        // add these same objects to their panes rather than copies.
                        iqFeedDisplayedBidPriceTextObject[timeFrameIndex].Add(bidPriceLabel);
                        iqFeedDisplayedAskPriceTextObject[timeFrameIndex].Add(askPriceLabel);

                        // Each series is seeded with one point at the frame end with value 0. Its
                        // x values are flagged increasing.
                        iqFeedCurrentTimeFrameBestBidPlot[timeFrameIndex].Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " BestBid", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0}, this.hffChartPriceGraphColorUser, SymbolType.None));
                        // Hiding the label keeps the best bid line out of the pane legend.
                        iqFeedCurrentTimeFrameBestBidPlot[timeFrameIndex][iqFeedCurrentTimeFrameBestBidPlot[timeFrameIndex].Count - 1].Label.IsVisible = false;
                        // The bid and ask delta lines are created in green and red on the Y2 axis.
                        // Neither these nor the delta bar pair below are added to any pane in this
                        // method.
                        iqFeedCurrentTimeFrameBidDeltaPlot[timeFrameIndex].Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " BidDelta", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0.0 }, Color.Green, SymbolType.None));
                        iqFeedCurrentTimeFrameAskDeltaPlot[timeFrameIndex].Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " AskDelta", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0.0 }, Color.Red, SymbolType.None));
                        iqFeedCurrentTimeFrameBidDeltaPlot[timeFrameIndex][iqFeedCurrentTimeFrameBidDeltaPlot[timeFrameIndex].Count - 1].IsY2Axis = true;
                        iqFeedCurrentTimeFrameAskDeltaPlot[timeFrameIndex][iqFeedCurrentTimeFrameAskDeltaPlot[timeFrameIndex].Count - 1].IsY2Axis = true;
                        // This is a green and red bar pair for bid/ask delta on the Y2 axis, drawn
                        // stacked by the pane's bar setting.
                        HiLowBarItem[] bidAskDeltaBars = new HiLowBarItem[2];
                        bidAskDeltaBars[0] = new HiLowBarItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " BidAskDelta", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new[] { 0.0 }, new[] { 0.0 }, Color.Green);
                        bidAskDeltaBars[0].Label.IsVisible = true;
                        bidAskDeltaBars[0].IsY2Axis = true;
                        bidAskDeltaBars[0].Bar.Fill = new Fill(Color.Green);
                        bidAskDeltaBars[1] = new HiLowBarItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " BidAskDelta", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new[] { 0.0 }, new[] { 0.0 }, Color.Red);
                        bidAskDeltaBars[1].Label.IsVisible = true;
                        bidAskDeltaBars[1].IsY2Axis = true;
                        bidAskDeltaBars[1].Bar.Fill = new Fill(Color.Red);
                        iqFeedCurrentTimeFrameBidAskDeltaPlot[timeFrameIndex].Add(bidAskDeltaBars);
                        // The best bid stays on the left Y axis while the delta, volume and size
                        // series go on Y2, so price and these counts are scaled separately in the
                        // same pane.
                        iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[timeFrameIndex].Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " CumulativeBidAskDelta", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0.0 }, this.hffChartDeltaGraphColorUser, SymbolType.None));
                        iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[timeFrameIndex][iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[timeFrameIndex].Count - 1].IsY2Axis = true;
                        iqFeedCurrentTimeFrameVolumePlot[timeFrameIndex].Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " Volume", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0.0 }, this.hffChartVolumeGraphColorUser, SymbolType.None));
                        iqFeedCurrentTimeFrameBidVolumePlot[timeFrameIndex].Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " Bid Volume", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0.0 }, this.hffChartBidVolumeGraphColorUser, SymbolType.None));
                        iqFeedCurrentTimeFrameVolumePlot[timeFrameIndex][iqFeedCurrentTimeFrameVolumePlot[timeFrameIndex].Count - 1].IsY2Axis = true;
                        iqFeedCurrentTimeFrameBidVolumePlot[timeFrameIndex][iqFeedCurrentTimeFrameBidVolumePlot[timeFrameIndex].Count - 1].IsY2Axis = true;
                        // The bid and ask size series belong only to the smallest frame, so one
                        // pair per instrument is made during frame 0.
                        if (timeFrameIndex == 0)
                        {
                            iqFeedSmallestTimeFrameBidSizePlot.Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " BidSize", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0.0 }, Color.Green, SymbolType.None));
                            iqFeedSmallestTimeFrameAskSizePlot.Add(new LineItem(iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " AskSize", new[] { iqFeedTimeFrameEnd[timeFrameIndex].ToOADate() }, new double[] { 0.0 }, Color.Red, SymbolType.None));
                            iqFeedSmallestTimeFrameBidSizePlot[iqFeedSmallestTimeFrameBidSizePlot.Count - 1].IsY2Axis = true;
                            iqFeedSmallestTimeFrameAskSizePlot[iqFeedSmallestTimeFrameAskSizePlot.Count - 1].IsY2Axis = true;
                        }
                        // The smallest time frame gets four windows (delta, volume, bid/ask size,
                        // footprint). Every other frame gets two. Later arrays are indexed by this
                        // count.
                        int windowCount = 2;
                        if (timeFrameIndex == 0)
                        {
                            windowCount = 4;
                        }
                        Form[] formArray = new Form[windowCount];
                        ZedGraphControl[] zedGraphControlArray = new ZedGraphControl[windowCount];
                        // The title prefix is the exchange ticker followed by the frame length, so
                        // a 15 s frame for ticker T gives T 15sec.
                        string formTitle = iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " " + iqFeedTimeFramesInSeconds[timeFrameIndex].ToString() + "sec";
                        // Window 0 is cumulative delta with best bid. Its starting visibility
                        // comes from the matrix.
                        Form form = formArray[0] = new Form();
                        ZedGraphControl control = zedGraphControlArray[0] = new ZedGraphControl();
                        // Setting Visible to true shows the window at once. It is minimized only
                        // later, in the loop that attaches the closing handler.
                        form.Visible = iqFeedCurrentTimeFrameFormVisible[timeFrameIndex][instrumentIndex];
                        // Point values show when hovering, and the four-way anchor makes the chart
                        // resize with its window.
                        control.IsShowPointValues = true;
                        control.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                        control.Location = new System.Drawing.Point(4, 4);
                        control.Margin = new Padding(4);
                        control.Name = "cumulative delta";
                        control.ScrollGrace = 0.0;
                        control.ScrollMaxX = 0.0;
                        control.ScrollMaxY = 0.0;
                        control.ScrollMaxY2 = 0.0;
                        control.ScrollMinX = 0.0;
                        control.ScrollMinY = 0.0;
                        control.ScrollMinY2 = 0.0;
                        // The control fills the client area less a 4-pixel border on each side:
                        // 1210 - 8 = 1202 wide and 764 - 8 = 756 high, placed at (4, 4).
                        control.Size = new System.Drawing.Size(1202, 756);
                        control.TabIndex = 0;
                        
                        form.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        form.ClientSize = new System.Drawing.Size(1210, 764);
                        form.Controls.Add(control);
                        // Each chart window uses the main form's icon.
                        form.Icon = base.Icon;
                        form.Name = "frmAttempt1";
                        form.Text = formTitle + ": Cumulative Delta";
                        control.ResumeLayout(false);
                        control.PerformLayout();
                        form.ResumeLayout(false);

                        MasterPane masterPane = control.MasterPane;
                        masterPane.Title.IsVisible = true;
                        // The master pane gets a white-to-peru gradient at 45 degrees and no
                        // legend, and the single graph pane inside it carries the legend.
                        masterPane.Fill = new Fill(Color.White, Color.Peru, 45f);
                        masterPane.Legend.IsVisible = false;
                        // Only the first pane of the master pane is used, and its curve list is
                        // cleared before the series are added.
                        GraphPane pane = control.MasterPane.PaneList[0];
                        pane.CurveList.Clear();
                        // The X axis is a date axis, to match the OLE Automation dates used as x
                        // values in every series.
                        pane.XAxis.Type = AxisType.Date;
                        pane.XAxis.Title.IsVisible = false;
                        pane.YAxis.Title.IsVisible = false;
                        pane.Y2Axis.IsVisible = true;
                        pane.Y2Axis.Title.IsVisible = false;
                        pane.Title.Text = "";
                        pane.Title.IsVisible = false;
                        pane.Legend.IsVisible = true;
                        pane.BarSettings.MinBarGap = 0.0f;
                        pane.BarSettings.MinClusterGap = 0.0f;
                        pane.BarSettings.Type = BarType.Stack;
                        pane.YAxis.MajorGrid.IsVisible = false;
                        // Axis, tic and chart border colours all come from the user's grid colour,
                        // and the scale labels use the user's label colour.
                        pane.XAxis.Color = this.hffChartAxisGridColorUser;
                        pane.YAxis.Color = this.hffChartAxisGridColorUser;
                        pane.Y2Axis.Color = this.hffChartAxisGridColorUser;
                        pane.XAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                        pane.XAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                        pane.YAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                        pane.YAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                        pane.Y2Axis.MajorTic.Color = this.hffChartAxisGridColorUser;
                        pane.Y2Axis.MinorTic.Color = this.hffChartAxisGridColorUser;
                        pane.Chart.Border.Color = this.hffChartAxisGridColorUser;
                        pane.XAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                        pane.YAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                        pane.Y2Axis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                        pane.Fill = new Fill(this.hffChartBorderColorUser);
                        pane.Chart.Fill = new Fill(this.hffChartFillColorUser);
                        pane.Legend.Fill = new Fill(this.hffChartLegendFillColorUser);
                        pane.Legend.Border.Color = this.hffChartAxisLabelsColorUser;
                        pane.Legend.FontSpec.FontColor = this.hffChartLegendFontColorUser;
                        // Window 0 shows the best bid line and the cumulative delta line, plus the
                        // shared bid and ask labels.
                        pane.CurveList.Add(iqFeedCurrentTimeFrameBestBidPlot[timeFrameIndex][instrumentIndex]);
                        pane.CurveList.Add(iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[timeFrameIndex][instrumentIndex]);
                        pane.GraphObjList.Add(iqFeedDisplayedBidPriceTextObject[timeFrameIndex][instrumentIndex]);
                        pane.GraphObjList.Add(iqFeedDisplayedAskPriceTextObject[timeFrameIndex][instrumentIndex]);
                        // AxisChange recalculates the scale ranges from the curves just added. It
                        // runs again after the layout is set.
                        control.MasterPane.AxisChange();
                        // A graphics context is needed for SetLayout and is disposed right after.
                        using (Graphics graphics = this.CreateGraphics())
                        {
                            masterPane.SetLayout(graphics, PaneLayout.SquareRowPreferred);
                            control.AxisChange();
                        }
                        // Refresh redraws the control with the new layout and scales.
                        control.Refresh();
                        // Window 1 is volume and bid volume with best bid, and it shares the same
                        // best bid curve object.
                        form = formArray[1] = new Form();
                        control = zedGraphControlArray[1] = new ZedGraphControl();
                        // Window 1 takes its starting visibility from the same matrix entry as
                        // window 0.
                        form.Visible = iqFeedCurrentTimeFrameFormVisible[timeFrameIndex][instrumentIndex];
                        control.IsShowPointValues = true;
                        control.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                        control.Location = new System.Drawing.Point(4, 4);
                        control.Margin = new Padding(4);
                        control.Name = " volume";
                        control.ScrollGrace = 0.0;
                        control.ScrollMaxX = 0.0;
                        control.ScrollMaxY = 0.0;
                        control.ScrollMaxY2 = 0.0;
                        control.ScrollMinX = 0.0;
                        control.ScrollMinY = 0.0;
                        control.ScrollMinY2 = 0.0;
                        control.Size = new System.Drawing.Size(1202, 756);
                        control.TabIndex = 0;
                        form.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        form.ClientSize = new System.Drawing.Size(1210, 764);
                        form.Controls.Add(control);
                        form.Icon = base.Icon;
                        form.Name = "frmAttempt1";
                        form.Text = formTitle + ": Volume Traded";
                        control.ResumeLayout(false);
                        control.PerformLayout();
                        form.ResumeLayout(false);

                        masterPane = control.MasterPane;
                        masterPane.Title.IsVisible = true;
                        masterPane.Fill = new Fill(Color.White, Color.Peru, 45f);
                        masterPane.Legend.IsVisible = false;
                        pane = control.MasterPane.PaneList[0];
                        pane.CurveList.Clear();
                        pane.XAxis.Type = AxisType.Date;
                        pane.XAxis.Title.IsVisible = false;
                        pane.YAxis.Title.IsVisible = false;
                        pane.Y2Axis.IsVisible = true;
                        pane.Y2Axis.Title.IsVisible = false;
                        pane.Title.Text = "";
                        pane.Title.IsVisible = false;
                        pane.Legend.IsVisible = true;
                        pane.BarSettings.MinBarGap = 0.0f;
                        pane.BarSettings.MinClusterGap = 0.0f;
                        pane.BarSettings.Type = BarType.Stack;
                        pane.YAxis.MajorGrid.IsVisible = false;
                        pane.XAxis.Color = this.hffChartAxisGridColorUser;
                        pane.YAxis.Color = this.hffChartAxisGridColorUser;
                        pane.Y2Axis.Color = this.hffChartAxisGridColorUser;
                        pane.XAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                        pane.XAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                        pane.YAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                        pane.YAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                        pane.Y2Axis.MajorTic.Color = this.hffChartAxisGridColorUser;
                        pane.Y2Axis.MinorTic.Color = this.hffChartAxisGridColorUser;
                        pane.Chart.Border.Color = this.hffChartAxisGridColorUser;
                        pane.XAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                        pane.YAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                        pane.Y2Axis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                        pane.Fill = new Fill(this.hffChartBorderColorUser);
                        pane.Chart.Fill = new Fill(this.hffChartFillColorUser);
                        pane.Legend.Fill = new Fill(this.hffChartLegendFillColorUser);
                        pane.Legend.Border.Color = this.hffChartAxisLabelsColorUser;
                        pane.Legend.FontSpec.FontColor = this.hffChartLegendFontColorUser;
                        // The best bid line object added here is the one already in window 0, so
                        // both panes draw the same series.
                        pane.CurveList.Add(iqFeedCurrentTimeFrameBestBidPlot[timeFrameIndex][instrumentIndex]);
                        pane.CurveList.Add(iqFeedCurrentTimeFrameVolumePlot[timeFrameIndex][instrumentIndex]);
                        pane.CurveList.Add(iqFeedCurrentTimeFrameBidVolumePlot[timeFrameIndex][instrumentIndex]);
                        pane.GraphObjList.Add(iqFeedDisplayedBidPriceTextObject[timeFrameIndex][instrumentIndex]);
                        pane.GraphObjList.Add(iqFeedDisplayedAskPriceTextObject[timeFrameIndex][instrumentIndex]);
                        control.MasterPane.AxisChange();
                        using (Graphics graphics = this.CreateGraphics())
                        {
                            masterPane.SetLayout(graphics, PaneLayout.SquareRowPreferred);
                            control.AxisChange();
                        }
                        control.Refresh();
                        // Windows 2 and 3 exist only for the smallest frame, matching the window
                        // count of 4 chosen above.
                        if (timeFrameIndex == 0)
                        {
                            form = formArray[2] = new Form();
                            control = zedGraphControlArray[2] = new ZedGraphControl();
                            // The bid/ask size window always starts hidden, whatever the
                            // visibility matrix says.
                            form.Visible = false;
                            control.IsShowPointValues = true;
                            control.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                            control.Location = new System.Drawing.Point(4, 4);
                            control.Margin = new Padding(4);
                            control.Name = " bid/ask size";
                            control.ScrollGrace = 0.0;
                            control.ScrollMaxX = 0.0;
                            control.ScrollMaxY = 0.0;
                            control.ScrollMaxY2 = 0.0;
                            control.ScrollMinX = 0.0;
                            control.ScrollMinY = 0.0;
                            control.ScrollMinY2 = 0.0;
                            control.Size = new System.Drawing.Size(1202, 756);
                            control.TabIndex = 0;
                            form.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                            form.ClientSize = new System.Drawing.Size(1210, 764);
                            form.Controls.Add(control);
                            form.Icon = base.Icon;
                            form.Name = "frmAttempt1";
                            form.Text = formTitle + ": Bid/Ask Sizes";
                            control.ResumeLayout(false);
                            control.PerformLayout();
                            form.ResumeLayout(false);

                            masterPane = control.MasterPane;
                            masterPane.Title.IsVisible = true;
                            masterPane.Fill = new Fill(Color.White, Color.Peru, 45f);
                            masterPane.Legend.IsVisible = false;
                            pane = control.MasterPane.PaneList[0];
                            pane.CurveList.Clear();
                            pane.XAxis.Type = AxisType.Date;
                            pane.XAxis.Title.IsVisible = false;
                            pane.YAxis.Title.IsVisible = false;
                            pane.Y2Axis.IsVisible = true;
                            pane.Y2Axis.Title.IsVisible = false;
                            pane.Title.Text = "";
                            pane.Title.IsVisible = false;
                            pane.Legend.IsVisible = true;
                            pane.BarSettings.MinBarGap = 0.0f;
                            pane.BarSettings.MinClusterGap = 0.0f;
                            pane.BarSettings.Type = BarType.Stack;
                            pane.YAxis.MajorGrid.IsVisible = false;
                            pane.XAxis.Color = this.hffChartAxisGridColorUser;
                            pane.YAxis.Color = this.hffChartAxisGridColorUser;
                            pane.Y2Axis.Color = this.hffChartAxisGridColorUser;
                            pane.XAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                            pane.XAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                            pane.YAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                            pane.YAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                            pane.Y2Axis.MajorTic.Color = this.hffChartAxisGridColorUser;
                            pane.Y2Axis.MinorTic.Color = this.hffChartAxisGridColorUser;
                            pane.Chart.Border.Color = this.hffChartAxisGridColorUser;
                            pane.XAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                            pane.YAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                            pane.Y2Axis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                            pane.Fill = new Fill(this.hffChartBorderColorUser);
                            pane.Chart.Fill = new Fill(this.hffChartFillColorUser);
                            pane.Legend.Fill = new Fill(this.hffChartLegendFillColorUser);
                            pane.Legend.Border.Color = this.hffChartAxisLabelsColorUser;
                            pane.Legend.FontSpec.FontColor = this.hffChartLegendFontColorUser;
                            // The size window puts the best bid on Y and the bid and ask size
                            // series on Y2.
                            pane.CurveList.Add(iqFeedCurrentTimeFrameBestBidPlot[timeFrameIndex][instrumentIndex]);
                            pane.CurveList.Add(iqFeedSmallestTimeFrameBidSizePlot[instrumentIndex]);
                            pane.CurveList.Add(iqFeedSmallestTimeFrameAskSizePlot[instrumentIndex]);
                            pane.GraphObjList.Add(iqFeedDisplayedBidPriceTextObject[timeFrameIndex][instrumentIndex]);
                            pane.GraphObjList.Add(iqFeedDisplayedAskPriceTextObject[timeFrameIndex][instrumentIndex]);
                            control.MasterPane.AxisChange();
                            using (Graphics graphics = this.CreateGraphics())
                            {
                                masterPane.SetLayout(graphics, PaneLayout.SquareRowPreferred);
                                control.AxisChange();
                            }
                            control.Refresh();
                            // Window 3 is the footprint. It gets no curves here, and its Y2 axis
                            // is hidden.
                            form = formArray[3] = new Form();
                            control = zedGraphControlArray[3] = new ZedGraphControl();
                            // The footprint window follows the visibility matrix, unlike the size
                            // window.
                            form.Visible = iqFeedCurrentTimeFrameFormVisible[timeFrameIndex][instrumentIndex];
                            control.IsShowPointValues = true;
                            control.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
                            control.Location = new System.Drawing.Point(4, 4);
                            control.Margin = new Padding(4);
                            control.Name = " bid/ask footprint";
                            control.ScrollGrace = 0.0;
                            control.ScrollMaxX = 0.0;
                            control.ScrollMaxY = 0.0;
                            control.ScrollMaxY2 = 0.0;
                            control.ScrollMinX = 0.0;
                            control.ScrollMinY = 0.0;
                            control.ScrollMinY2 = 0.0;
                            control.Size = new System.Drawing.Size(1202, 756);
                            control.TabIndex = 0;
                            form.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                            form.ClientSize = new System.Drawing.Size(1210, 764);
                            form.Controls.Add(control);
                            form.Icon = base.Icon;
                            form.Name = "frmAttempt1";
                            // The title always says 1min, whatever the time-frame seconds are.
                            form.Text = iqFeedInstrumentsSubscribedExchangeTicker[instrumentIndex] + " 1min: Bid/Ask Volume At Price";
                            control.ResumeLayout(false);
                            control.PerformLayout();
                            form.ResumeLayout(false);

                            masterPane = control.MasterPane;
                            masterPane.Title.IsVisible = true;
                            masterPane.Fill = new Fill(Color.White, Color.Peru, 45f);
                            masterPane.Legend.IsVisible = false;
                            pane = control.MasterPane.PaneList[0];
                            pane.CurveList.Clear();
                            pane.XAxis.Type = AxisType.Date;
                            pane.XAxis.Title.IsVisible = false;
                            pane.YAxis.Title.IsVisible = false;
                            // The Y2 axis is hidden here, unlike in the other three windows, and
                            // no curve is added to this pane.
                            pane.Y2Axis.IsVisible = false;
                            pane.Y2Axis.Title.IsVisible = false;
                            pane.Title.Text = "";
                            pane.Title.IsVisible = false;
                            pane.Legend.IsVisible = true;
                            pane.BarSettings.MinBarGap = 0.0f;
                            pane.BarSettings.MinClusterGap = 0.0f;
                            pane.BarSettings.Type = BarType.Stack;
                            pane.YAxis.MajorGrid.IsVisible = false;
                            pane.XAxis.Color = this.hffChartAxisGridColorUser;
                            pane.YAxis.Color = this.hffChartAxisGridColorUser;
                            pane.Y2Axis.Color = this.hffChartAxisGridColorUser;
                            pane.XAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                            pane.XAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                            pane.YAxis.MajorTic.Color = this.hffChartAxisGridColorUser;
                            pane.YAxis.MinorTic.Color = this.hffChartAxisGridColorUser;
                            pane.Y2Axis.MajorTic.Color = this.hffChartAxisGridColorUser;
                            pane.Y2Axis.MinorTic.Color = this.hffChartAxisGridColorUser;
                            pane.Chart.Border.Color = this.hffChartAxisGridColorUser;
                            pane.XAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                            pane.YAxis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                            pane.Y2Axis.Scale.FontSpec.FontColor = this.hffChartAxisLabelsColorUser;
                            pane.Fill = new Fill(this.hffChartBorderColorUser);
                            pane.Chart.Fill = new Fill(this.hffChartFillColorUser);
                            pane.Legend.Fill = new Fill(this.hffChartLegendFillColorUser);
                            pane.Legend.Border.Color = this.hffChartAxisLabelsColorUser;
                            pane.Legend.FontSpec.FontColor = this.hffChartLegendFontColorUser;

                            control.MasterPane.AxisChange();
                            using (Graphics graphics = this.CreateGraphics())
                            {
                                masterPane.SetLayout(graphics, PaneLayout.SquareRowPreferred);
                                control.AxisChange();
                            }
                            control.Refresh();
                        }
                        // Adding the arrays in instrument order places forms and controls at
                        // [frame][instrument][window]. Window indices 0 to 3 are cumulative delta,
                        // volume, bid/ask size and footprint.
                        iqFeedCurrentTimeFrameForm[timeFrameIndex].Add(formArray);
                        iqFeedCurrentTimeFrameZedGraphControl[timeFrameIndex].Add(zedGraphControlArray);
                        // Every window starts minimized, and closing goes through
                        // OnUserFormClosingHideOnly.
                        for (int formIndex = 0; formIndex < formArray.Length; formIndex++)
                        {
                            // The handler is attached to every window, hidden or shown, before it
                            // is minimized.
                            formArray[formIndex].FormClosing += new FormClosingEventHandler(this.OnUserFormClosingHideOnly);
                            formArray[formIndex].WindowState = FormWindowState.Minimized;
                        }
                        for (int controlIndex = 0; controlIndex < zedGraphControlArray.Length; controlIndex++)
                        {
                            // Every control gets the same context-menu builder, whether or not its
                            // window is visible.
                            zedGraphControlArray[controlIndex].ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(this.zedGraphControl_HFF_ContextMenuBuilder);
                        }
                        // Each window gets one range entry and one rectangle at the same index as
                        // in formArray. The range starts with both times at the frame end and the
                        // other four values at 0.
                        for (int windowIndex = 0; windowIndex < windowCount; windowIndex++)
                        {
                            double[] initialTimeAndPriceRange = new double[6];
                            initialTimeAndPriceRange[0] = iqFeedTimeFrameEnd[timeFrameIndex].ToOADate();
                            initialTimeAndPriceRange[1] = iqFeedTimeFrameEnd[timeFrameIndex].ToOADate();
                            initialTimeAndPriceRange[2] = 0.0;
                            initialTimeAndPriceRange[3] = 0.0;
                            initialTimeAndPriceRange[4] = 0.0;
                            initialTimeAndPriceRange[5] = 0.0;
                            // Count - 1 is the entry added for this instrument at the start of the
                            // loop. Each instrument therefore ends up with windowCount ranges and
                            // rectangles: four for frame 0 and two for the other frames.
                            iqFeedCurrentTimeFramePlotTimeAndPriceRange[timeFrameIndex][iqFeedCurrentTimeFramePlotTimeAndPriceRange[timeFrameIndex].Count - 1].Add(initialTimeAndPriceRange);
                            Rectangle rectangle = new Rectangle(0, 0, 0, 0);
                            iqFeedCurrentTimeFramePlotRectangleToUpdate[timeFrameIndex][iqFeedCurrentTimeFramePlotRectangleToUpdate[timeFrameIndex].Count - 1].Add(rectangle);
                        }
                    }
                }
                try
                {
                    // The depth window opens on the first instrument. Any failure here is
                    // swallowed, and setup still reports success.
                    iqFeedFormMarketDepth = new frmMarketDepth();
                    // The depth window gets the full list of exchange tickers, but it starts with
                    // instrument 0's tick size, depth object and ticker in its title.
                    iqFeedFormMarketDepth.SetInstruments(iqFeedInstrumentsSubscribedExchangeTicker);
                    // With no subscribed instruments, index 0 throws here. The catch swallows the
                    // exception and no depth window is shown.
                    iqFeedFormMarketDepth.Initialize(iqFeedInstrumentsTickSize[0], 0.0, iqFeedCurrentDepth[0]);
                    // The handler is attached before Show, so a change made once the window is
                    // open reaches this form's handler.
                    iqFeedFormMarketDepth.InstrumentChanged += new EventHandler(this.iqFeedFormMarketDepth_InstrumentChanged);
                    iqFeedFormMarketDepth.Icon = base.Icon;
                    iqFeedFormMarketDepth.Text = iqFeedInstrumentsSubscribedExchangeTicker[0] + " Depth";
                    iqFeedFormMarketDepth.Show();
                }
                catch
                {
                }
                try
                {
                    // The closing log line is written only when no exception reached the outer
                    // handler.
                    this.Invoke(new UpdateListBoxLogsHandler(this.UpdateListBoxLogs), new object[] { "Done Initializing Live Plot..." });
                }
                catch
                {
                }
            }
            catch (Exception exception)
            {
                // The write lock guards iqFeedErrorMessages. Source, stack trace and message are
                // added in that order.
                lockOnLists.EnterWriteLock();
                try
                {
                    // The three entries are added as one group under the write lock, so a reader
                    // that takes the read lock sees none or all three.
                    iqFeedErrorMessages.Add(exception.Source);
                    iqFeedErrorMessages.Add(exception.StackTrace);
                    iqFeedErrorMessages.Add(exception.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
            // The success path and the outer handler both reach this return. After an exception,
            // the lists built so far are left as they are, and the method still reports true.
            return true;
        }
    }
}
