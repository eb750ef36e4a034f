/*
 * Builds support and resistance levels from one-minute closes, and keeps the live price chart and
 * the per-time-frame chart windows scaled, labelled and redrawn.
 * InitializeOBFXSupportResistanceLevels walks obfxCombinedOneMinutePriceData once and marks
 * confirmed tops and bottoms with a directional-change rule. It then groups those extremes into
 * csSupportResistance levels held in form fields. PlotOBFXLiveData and PlotOBFXLiveMultipleGraphs
 * read curves filled elsewhere and derive axis ranges on OLE Automation date x values. They write
 * those ranges back only when they change, move the bid and ask labels, and refresh the controls.
 * All three methods catch every exception and append its source, stack trace and message to
 * obfxErrorMessages under the write lock of lockOnLists.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Forms;
using TradingRelated;
using System.Data.OleDb;
using ZedGraph;


namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {
        /// <summary>
        /// Rebuilds obfxPriceIndicesOfTopsAndBottoms, obfxPriceSupportLevels and
        /// obfxPriceResistanceLevels from the start on each call. A top is confirmed once a close
        /// falls more than obfxPriceExtremeThreshold below the running maximum, and a bottom once a
        /// close rises more than that above the running minimum. From the second extreme on, each
        /// bottom is matched against the support levels and each top against the resistance levels.
        /// </summary>
        void InitializeOBFXSupportResistanceLevels()
        {
            try
            {
                // Set before the scan, so the flag stays true even if the scan throws part way and
                // the lists are left partly built.
                obfxSupportResistanceInitialized = true;

                int toBeAddedTopOrBottomIndex = 0;
                // Running extremes of the current swing and their indices; both prices start at
                // zero and are replaced as closes arrive.
                double currentMaxPriceInUptrend = 0, currentMinPriceInDowntrend = 0;
                int indexOfCurrentMaxPriceInUptrend = 0, indexOfCurrentMinPriceInDowntrend = 0;
                // readyToLinkExtremes stays false until the first extreme is confirmed; until then
                // the direction is unknown and both the running minimum and maximum are tracked on
                // every bar.
                bool currentlyInDowntrend = false;
                bool readyToLinkExtremes = false;

                // Ticks are scaled by ten tick sizes and half a tick is added: with 5 ticks and a
                // tick size of 0.00001 this is 5*0.00001*10 + 0.000005 = 0.000505, and because the
                // swing tests use a strict greater-than, a move of exactly 0.0005 does not count
                // while one of 0.00051 does.
                obfxPriceExtremeThreshold = m_directional_change_threshold_ticks * obfxInstrumentsTickSize[obfxLivePlotCurrencyIndex] * 10.0 + obfxInstrumentsTickSize[obfxLivePlotCurrencyIndex] / 2.0;
                // Half-width of the band around a level's first bounce: with 2 ticks and tick size
                // 0.00001 it is 0.000205, so a first bounce at 1.10000 gives bounds 1.099795 to
                // 1.100205.
                obfxSupportResistanceBreakThreshold = m_max_ticks_from_directional_change * obfxInstrumentsTickSize[obfxLivePlotCurrencyIndex] * 10.0 + obfxInstrumentsTickSize[obfxLivePlotCurrencyIndex] / 2.0;
                // New lists on every call, so levels from an earlier call are discarded rather
                // than merged.
                obfxPriceIndicesOfTopsAndBottoms = new List<int>();
                obfxPriceSupportLevels = new List<csSupportResistance>();
                obfxPriceResistanceLevels = new List<csSupportResistance>();

                // Single forward pass over the closes; every index stored in the lists below is a
                // position in obfxCombinedOneMinutePriceData.
                for (int i = 0; i < obfxCombinedOneMinutePriceData.Count; i++)
                {
                    double price = obfxCombinedOneMinutePriceData[i].Close;
                    if (readyToLinkExtremes)
                    {
                        if (currentlyInDowntrend)
                        {
                            // A new low, ties included so the latest of equal lows wins, extends
                            // the downtrend.
                            if (price <= currentMinPriceInDowntrend)
                            {
                                indexOfCurrentMinPriceInDowntrend = i;
                                currentMinPriceInDowntrend = price;
                            }
                            else if (price - currentMinPriceInDowntrend > obfxPriceExtremeThreshold)
                            {
                                // A rise of more than the threshold off the low confirms that low
                                // as a bottom and starts an uptrend whose running maximum is the
                                // current close.
                                currentlyInDowntrend = false;
                                toBeAddedTopOrBottomIndex = indexOfCurrentMinPriceInDowntrend;
                                indexOfCurrentMaxPriceInUptrend = i;
                                currentMaxPriceInUptrend = price;

                                // The bottom's index joins the zigzag list, and the entry just
                                // added is read back as the candidate support.
                                obfxPriceIndicesOfTopsAndBottoms.Add(toBeAddedTopOrBottomIndex);

                                // Look to see if toBeAddedTopOrBottomIndex is a support level and should be added
                                int priceIndexToAddToSupportLevels = obfxPriceIndicesOfTopsAndBottoms[obfxPriceIndicesOfTopsAndBottoms.Count - 1];
                                double valueTobeLookedAtBecomingSupportLevel = obfxCombinedOneMinutePriceData[priceIndexToAddToSupportLevels].Close;
                                // Stays true only if the bottom lies inside no unbroken level's
                                // band; a bottom inside several bands is added as a bounce to each
                                // of them.
                                bool addAsNewSupportLevel = true;
                                for (int j = 0; j < obfxPriceSupportLevels.Count; j++)
                                {
                                    csSupportResistance tempCSSR = obfxPriceSupportLevels[j];
                                    // Broken levels are skipped for the rest of the pass, since
                                    // nothing here clears LevelBrokenFirstTime.
                                    if (!tempCSSR.LevelBrokenFirstTime)
                                    {
                                        // Stamped with the confirming bar's end time for every
                                        // unbroken level, whichever case below applies, including
                                        // the case that breaks it.
                                        tempCSSR.TimeOfLastTimeWithinThresholdDistance = obfxCombinedOneMinutePriceData[i].EndTime;

                                        // Case 1 - This is a support level that has been broken (log the first time)
                                        if (valueTobeLookedAtBecomingSupportLevel < tempCSSR.BounceValueLowerBound)
                                        {
                                            // A bottom under the lower bound breaks the level:
                                            // with the bounds above, a bottom at 1.09970 is below
                                            // 1.099795, and unless another band holds it, that
                                            // bottom becomes a new support.
                                            tempCSSR.LevelBrokenFirstTime = true;
                                        }
                                        // Case 2 - We are within the threshold distance
                                        else if (valueTobeLookedAtBecomingSupportLevel <= tempCSSR.BounceValueUpperBound)
                                        {
                                            // Inside the band, e.g. a bottom at 1.10010 between
                                            // 1.099795 and 1.100205, the bottom is recorded as
                                            // another bounce instead of starting a new level.
                                            addAsNewSupportLevel = false;
                                            tempCSSR.ValuesOfBounces.Add(valueTobeLookedAtBecomingSupportLevel);
                                            tempCSSR.IndicesOfBounces.Add(priceIndexToAddToSupportLevels);
                                            tempCSSR.TimesOfBounces.Add(obfxCombinedOneMinutePriceData[priceIndexToAddToSupportLevels].EndTime);
                                            // The excursion stored is the close that confirmed the
                                            // reversal, not the later top of the swing.
                                            tempCSSR.MaxExcursionsFromBounces.Add(price);

                                            tempCSSR.UpdateAverageBounceValue();
                                            // Max and min use else-if, so one value updates at
                                            // most one of them; both are seeded from the first
                                            // bounce, so a single bounce cannot be above the max
                                            // and below the min at once.
                                            if (valueTobeLookedAtBecomingSupportLevel > tempCSSR.MaxBounceValue)
                                                tempCSSR.MaxBounceValue = valueTobeLookedAtBecomingSupportLevel;
                                            else if (valueTobeLookedAtBecomingSupportLevel < tempCSSR.MinBounceValue)
                                                tempCSSR.MinBounceValue = valueTobeLookedAtBecomingSupportLevel;
                                        }
                                        // Case 3 - do nothing because we're still above the level and the level has not been newly broken by this level
                                    }
                                    // Case 1 - We'll ignore this level because it has been broken already
                                }

                                // where we add a new support level because it wasn't close to any existing supports
                                if (addAsNewSupportLevel)
                                {
                                    // The true argument marks a support; the resistance branch
                                    // passes false.
                                    csSupportResistance newSupportLevel = new csSupportResistance(true);
                                    newSupportLevel.BreakThresholdInTicks = 1.0;

                                    // Every summary value starts at the single bounce, and the
                                    // band is centred on it at plus and minus
                                    // obfxSupportResistanceBreakThreshold.
                                    newSupportLevel.FirstBounceValue = newSupportLevel.AverageBounceValue = newSupportLevel.MaxBounceValue = newSupportLevel.MinBounceValue = valueTobeLookedAtBecomingSupportLevel;
                                    newSupportLevel.BounceValueLowerBound = newSupportLevel.FirstBounceValue - obfxSupportResistanceBreakThreshold;
                                    newSupportLevel.BounceValueUpperBound = newSupportLevel.FirstBounceValue + obfxSupportResistanceBreakThreshold;
                                    newSupportLevel.ValuesOfBounces.Add(newSupportLevel.FirstBounceValue);
                                    newSupportLevel.IndicesOfBounces.Add(priceIndexToAddToSupportLevels);
                                    newSupportLevel.TimesOfBounces.Add(obfxCombinedOneMinutePriceData[priceIndexToAddToSupportLevels].EndTime);
                                    // Each of the four bounce lists gets one entry here and one
                                    // per later bounce, so they stay the same length.
                                    newSupportLevel.MaxExcursionsFromBounces.Add(price);
                                    obfxPriceSupportLevels.Add(newSupportLevel);
                                }
                            }
                        }
                        else // currently in uptrend
                        {
                            // Mirror of the downtrend branch: a new high, ties included, extends
                            // the uptrend.
                            if (price >= currentMaxPriceInUptrend)
                            {
                                indexOfCurrentMaxPriceInUptrend = i;
                                currentMaxPriceInUptrend = price;
                            }
                            else if (price - currentMaxPriceInUptrend < -obfxPriceExtremeThreshold)
                            {
                                // A drop of more than the threshold below the high confirms that
                                // high as a top and starts a downtrend whose running minimum is
                                // the current close.
                                currentlyInDowntrend = true;
                                toBeAddedTopOrBottomIndex = indexOfCurrentMaxPriceInUptrend;
                                indexOfCurrentMinPriceInDowntrend = i;
                                currentMinPriceInDowntrend = price;

                                obfxPriceIndicesOfTopsAndBottoms.Add(toBeAddedTopOrBottomIndex);

                                // Look to see if toBeAddedTopOrBottomIndex is a resistance level and should be added
                                int priceIndexToAddToResistanceLevels = obfxPriceIndicesOfTopsAndBottoms[obfxPriceIndicesOfTopsAndBottoms.Count - 1];
                                double valueTobeLookedAtBecomingResistanceLevel = obfxCombinedOneMinutePriceData[priceIndexToAddToResistanceLevels].Close;
                                // Same matching as for supports with the comparisons reversed:
                                // above the upper bound breaks the level, and at or above the
                                // lower bound is a bounce.
                                bool addAsNewResistanceLevel = true;
                                for (int j = 0; j < obfxPriceResistanceLevels.Count; j++)
                                {
                                    csSupportResistance tempCSSR = obfxPriceResistanceLevels[j];
                                    if (!tempCSSR.LevelBrokenFirstTime)
                                    {
                                        tempCSSR.TimeOfLastTimeWithinThresholdDistance = obfxCombinedOneMinutePriceData[i].EndTime;

                                        // Case 1 - This is a resistance level that has been broken (log the first time)
                                        if (valueTobeLookedAtBecomingResistanceLevel > tempCSSR.BounceValueUpperBound)
                                        {
                                            // A top above BounceValueUpperBound means price went
                                            // through the resistance band.
                                            tempCSSR.LevelBrokenFirstTime = true;
                                        }
                                        // Case 2 - We are within the threshold distance
                                        else if (valueTobeLookedAtBecomingResistanceLevel >= tempCSSR.BounceValueLowerBound)
                                        {
                                            // A top between the lower and upper bounds, inclusive,
                                            // is a bounce; a top below the lower bound falls
                                            // through with no action.
                                            addAsNewResistanceLevel = false;
                                            tempCSSR.ValuesOfBounces.Add(valueTobeLookedAtBecomingResistanceLevel);
                                            tempCSSR.IndicesOfBounces.Add(priceIndexToAddToResistanceLevels);
                                            tempCSSR.TimesOfBounces.Add(obfxCombinedOneMinutePriceData[priceIndexToAddToResistanceLevels].EndTime);
                                            tempCSSR.MaxExcursionsFromBounces.Add(price);

                                            tempCSSR.UpdateAverageBounceValue();
                                            if (valueTobeLookedAtBecomingResistanceLevel > tempCSSR.MaxBounceValue)
                                                tempCSSR.MaxBounceValue = valueTobeLookedAtBecomingResistanceLevel;
                                            else if (valueTobeLookedAtBecomingResistanceLevel < tempCSSR.MinBounceValue)
                                                tempCSSR.MinBounceValue = valueTobeLookedAtBecomingResistanceLevel;
                                        }
                                        // Case 3 - do nothing because we're still below the level and the level has not been newly broken by this level
                                    }
                                    // Case 1 - We'll ignore this level because it has been broken already
                                }

                                // where we add a new resistance level because it wasn't close to any existing resistances
                                if (addAsNewResistanceLevel)
                                {
                                    // false marks a resistance; its fields are filled the same way
                                    // as for a new support.
                                    csSupportResistance newResistanceLevel = new csSupportResistance(false);
                                    newResistanceLevel.BreakThresholdInTicks = 1.0;

                                    newResistanceLevel.FirstBounceValue = newResistanceLevel.AverageBounceValue = newResistanceLevel.MaxBounceValue = newResistanceLevel.MinBounceValue = valueTobeLookedAtBecomingResistanceLevel;
                                    newResistanceLevel.BounceValueLowerBound = newResistanceLevel.FirstBounceValue - obfxSupportResistanceBreakThreshold;
                                    newResistanceLevel.BounceValueUpperBound = newResistanceLevel.FirstBounceValue + obfxSupportResistanceBreakThreshold;
                                    newResistanceLevel.ValuesOfBounces.Add(newResistanceLevel.FirstBounceValue);
                                    newResistanceLevel.IndicesOfBounces.Add(priceIndexToAddToResistanceLevels);
                                    newResistanceLevel.TimesOfBounces.Add(obfxCombinedOneMinutePriceData[priceIndexToAddToResistanceLevels].EndTime);
                                    newResistanceLevel.MaxExcursionsFromBounces.Add(price);
                                    obfxPriceResistanceLevels.Add(newResistanceLevel);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Direction still unknown: both trackers run on every bar, and whichever
                        // swing exceeds the threshold first records the first extreme and sets the
                        // direction.
                        if (price <= currentMinPriceInDowntrend)
                        {
                            indexOfCurrentMinPriceInDowntrend = i;
                            currentMinPriceInDowntrend = price;
                        }
                        else if (price - currentMinPriceInDowntrend > obfxPriceExtremeThreshold)
                        {
                            currentlyInDowntrend = false;
                            toBeAddedTopOrBottomIndex = indexOfCurrentMinPriceInDowntrend;
                            indexOfCurrentMaxPriceInUptrend = i;
                            currentMaxPriceInUptrend = price;

                            // This first extreme is only recorded; it is never matched against or
                            // turned into a support or resistance level.
                            obfxPriceIndicesOfTopsAndBottoms.Add(toBeAddedTopOrBottomIndex);
                            readyToLinkExtremes = true;
                        }

                        // Runs even when the block above has just fired; in that case the maximum
                        // was just reset to this close, so it is only reassigned.
                        if (price >= currentMaxPriceInUptrend)
                        {
                            indexOfCurrentMaxPriceInUptrend = i;
                            currentMaxPriceInUptrend = price;
                        }
                        else if (price - currentMaxPriceInUptrend < -obfxPriceExtremeThreshold)
                        {
                            currentlyInDowntrend = true;
                            toBeAddedTopOrBottomIndex = indexOfCurrentMaxPriceInUptrend;
                            indexOfCurrentMinPriceInDowntrend = i;
                            currentMinPriceInDowntrend = price;

                            obfxPriceIndicesOfTopsAndBottoms.Add(toBeAddedTopOrBottomIndex);
                            readyToLinkExtremes = true;
                        }
                    }
                }
            }
            catch (Exception except)
            {
                // Errors are not rethrown; source, stack trace and message are appended as three
                // consecutive entries while the write lock is held, and the finally releases the
                // lock even if an Add throws.
                lockOnLists.EnterWriteLock();
                try
                {
                    obfxErrorMessages.Add(except.Source);
                    obfxErrorMessages.Add(except.StackTrace);
                    obfxErrorMessages.Add(except.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Rescales the single live pane from the price curve and the active indicator bar curves,
        /// repositions the bid and ask labels, and redraws; an empty price curve makes the point
        /// indexing throw, which ends in the catch.
        /// </summary>
        void PlotOBFXLiveData()
        {
            try
            {
                // Get x-value if we want to set the scale in multiple ways
                double xValWindowStart = obfxPricePlotCurve.Points[0].X;

                // X values are OLE Automation dates in days; seconds are dropped and the minute is
                // stepped back to an even one, so 09:07:30 becomes 09:06.
                DateTime rounderHelper = DateTime.FromOADate(xValWindowStart);
                rounderHelper = new DateTime(rounderHelper.Year, rounderHelper.Month,
                    rounderHelper.Day, rounderHelper.Hour, rounderHelper.Minute, 0);
                while (rounderHelper.Minute % 2 != 0)
                {
                    rounderHelper = rounderHelper.AddMinutes(-1);
                }
                xValWindowStart = rounderHelper.ToOADate();
                double xValMaxOfScaleRange = obfxPricePlotCurve.Points[obfxPricePlotCurve.NPts - 1].X;
                rounderHelper = DateTime.FromOADate(xValMaxOfScaleRange);
                rounderHelper = new DateTime(rounderHelper.Year, rounderHelper.Month,
                    rounderHelper.Day, rounderHelper.Hour, rounderHelper.Minute, 0);
                // The right edge is the last point's minute plus two minutes, so 10:15:40 gives
                // 10:17.
                xValMaxOfScaleRange = rounderHelper.AddMinutes(2).ToOADate();
                // Dividing by the 1440 minutes in a day converts the minute count into the axis's
                // day units.
                double plotDaySpan = obfxLivePlotShowNMinutes / 1440.0;
                // The start is pulled forward so that at most obfxLivePlotShowNMinutes are shown:
                // with 60 minutes, 10:17 minus 60 is 09:17, which is later than 09:06, so 09:17 is
                // used.
                xValWindowStart = Math.Max(xValWindowStart, xValMaxOfScaleRange - plotDaySpan);
                // Margins come from the clamped span: a 60-minute span gives a 3-minute left
                // margin (09:14) and a 6-minute right margin (10:23).
                double xValLowerLimit = xValWindowStart - 0.05 * (xValMaxOfScaleRange - xValWindowStart);
                xValMaxOfScaleRange = xValMaxOfScaleRange + 0.1 * (xValMaxOfScaleRange - xValWindowStart);

                // Now get y-values for the primary (left-side) y-axis
                double maxOfUpperLimitRange = obfxPricePlotCurve.Points[obfxPricePlotCurve.NPts - 1].Y;
                double minOfUpperLimitRange = obfxPricePlotCurve.Points[obfxPricePlotCurve.NPts - 1].Y;
                // Scanning back from the last point until X reaches the window start gives the
                // visible price range; else-if is enough because min and max both start at the
                // last Y.
                for (int i = obfxPricePlotCurve.NPts - 2; i >= 0; i--)
                {
                    if (obfxPricePlotCurve.Points[i].X <= xValWindowStart)
                        break;
                    if (obfxPricePlotCurve.Points[i].Y > maxOfUpperLimitRange)
                    {
                        maxOfUpperLimitRange = obfxPricePlotCurve.Points[i].Y;
                    }
                    else if (obfxPricePlotCurve.Points[i].Y < minOfUpperLimitRange)
                    {
                        minOfUpperLimitRange = obfxPricePlotCurve.Points[i].Y;
                    }
                }
                // Fifty ticks of padding on each side of the visible range.
                double yUpperLimit = maxOfUpperLimitRange + 50.0 * obfxInstrumentsTickSize[obfxLivePlotCurrencyIndex];
                double yLowerLimit = minOfUpperLimitRange - 50.0 * obfxInstrumentsTickSize[obfxLivePlotCurrencyIndex];

                // The final span is 1.6 times the padded range, with 1.5 of it below the padded
                // top and 0.1 above: a padded range of 100 ticks gives a 160-tick axis with the
                // prices 50 ticks above the bottom and 10 below the top.
                double yLowerLimitFinal = yUpperLimit - 1.5 * (yUpperLimit - yLowerLimit);
                double yUpperLimitFinal = yUpperLimit + 0.1 * (yUpperLimit - yLowerLimit);

                // Now use the second y-value and compute controlling values
                double Y2LowerLimitFinal = -1.0;
                double Y2UpperLimitFinal = 4.0;
                // Both extremes start at zero, so the Y2 range always includes zero.
                double maxOfUpperLimitRangeForY2axis = 0, minOfUpperLimitRangeForY2axis = 0;
                // Only one bar set feeds Y2; obfxMFSI is checked first, so obfxMFSIVersion2 is
                // used only when it is false.
                if (obfxMFSI)
                {
                    for (int i = 0; i < obfxMFSIColoredBarCurves.Length; i++)
                    {
                        for (int j = obfxMFSIColoredBarCurves[i].NPts - 1; j >= 0; j--)
                        {
                            if (obfxMFSIColoredBarCurves[i].Points[j].X <= xValWindowStart)
                                break;
                            if (obfxMFSIColoredBarCurves[i].Points[j].Y > maxOfUpperLimitRangeForY2axis)
                            {
                                maxOfUpperLimitRangeForY2axis = obfxMFSIColoredBarCurves[i].Points[j].Y;
                            }
                            else if (obfxMFSIColoredBarCurves[i].Points[j].Y < minOfUpperLimitRangeForY2axis)
                            {
                                minOfUpperLimitRangeForY2axis = obfxMFSIColoredBarCurves[i].Points[j].Y;
                            }
                        }
                    }
                    // The Y2 span is three times the bar range and starts 0.2 of it below the
                    // minimum: bars from 0 to 2 give -0.4 to 5.6, so they fill the lowest 40
                    // percent of the pane.
                    if (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis > 0)
                    {
                        Y2LowerLimitFinal = minOfUpperLimitRangeForY2axis - 0.2 * (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis);
                        Y2UpperLimitFinal = Y2LowerLimitFinal + 3 * (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis);
                    }
                }
                else if (obfxMFSIVersion2)
                {
                    // Same backward scan and scaling as above, over the second version's bar
                    // curves.
                    for (int i = 0; i < obfxMFSIVersion2ColoredBarCurves.Length; i++)
                    {
                        for (int j = obfxMFSIVersion2ColoredBarCurves[i].NPts - 1; j >= 0; j--)
                        {
                            if (obfxMFSIVersion2ColoredBarCurves[i].Points[j].X <= xValWindowStart)
                                break;
                            if (obfxMFSIVersion2ColoredBarCurves[i].Points[j].Y > maxOfUpperLimitRangeForY2axis)
                            {
                                maxOfUpperLimitRangeForY2axis = obfxMFSIVersion2ColoredBarCurves[i].Points[j].Y;
                            }
                            else if (obfxMFSIVersion2ColoredBarCurves[i].Points[j].Y < minOfUpperLimitRangeForY2axis)
                            {
                                minOfUpperLimitRangeForY2axis = obfxMFSIVersion2ColoredBarCurves[i].Points[j].Y;
                            }
                        }
                    }
                    if (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis > 0)
                    {
                        Y2LowerLimitFinal = minOfUpperLimitRangeForY2axis - 0.2 * (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis);
                        Y2UpperLimitFinal = Y2LowerLimitFinal + 3 * (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis);
                    }
                }

                // Scales are written and AxisChange called only when at least one of the six
                // limits differs, so calls with unchanged limits skip the axis recalculation.
                if (xValLowerLimit != obfxLivePane.XAxis.Scale.Min || xValMaxOfScaleRange != obfxLivePane.XAxis.Scale.Max ||
                    yLowerLimitFinal != obfxLivePane.YAxis.Scale.Min || yUpperLimitFinal != obfxLivePane.YAxis.Scale.Max ||
                    Y2LowerLimitFinal != obfxLivePane.Y2Axis.Scale.Min || Y2UpperLimitFinal != obfxLivePane.Y2Axis.Scale.Max)
                {
                    obfxLivePane.XAxis.Scale.Min = xValLowerLimit; obfxLivePane.XAxis.Scale.Max = xValMaxOfScaleRange;
                    obfxLivePane.YAxis.Scale.Min = yLowerLimitFinal; obfxLivePane.YAxis.Scale.Max = yUpperLimitFinal;
                    obfxLivePane.Y2Axis.Scale.Min = Y2LowerLimitFinal; obfxLivePane.Y2Axis.Scale.Max = Y2UpperLimitFinal;
                    zedGraphControl1.AxisChange();
                }

                // Label X is ten percent of the way from the last price point to the axis maximum,
                // read after any scale change above.
                obfxDisplayedBidPriceTextLabel.Location.X = obfxPricePlotCurve.Points[obfxPricePlotCurve.NPts - 1].X +
                    0.1 * (obfxLivePane.XAxis.Scale.Max - obfxPricePlotCurve.Points[obfxPricePlotCurve.NPts - 1].X);
                obfxDisplayedAskPriceTextLabel.Location.X = obfxDisplayedBidPriceTextLabel.Location.X;
                // The bid label sits 2.5 percent of the y span below the best bid, and the ask
                // label 5 percent above the bid label, i.e. 2.5 percent above the best bid, so
                // their gap depends on the scale and not on the spread.
                obfxDisplayedBidPriceTextLabel.Location.Y = obfxDisplayBestBid -
                    0.025 * (obfxLivePane.YAxis.Scale.Max - obfxLivePane.YAxis.Scale.Min);
                // Text is rounded to the decimal count chosen by obfxLivePlotCurrencyIndex.
                obfxDisplayedBidPriceTextLabel.Text = (Math.Round(obfxDisplayBestBid, obfxDisplayPriceDecimalsToRound[obfxLivePlotCurrencyIndex])).ToString();
                obfxDisplayedAskPriceTextLabel.Location.Y = obfxDisplayedBidPriceTextLabel.Location.Y +
                    0.05 * (obfxLivePane.YAxis.Scale.Max - obfxLivePane.YAxis.Scale.Min);
                obfxDisplayedAskPriceTextLabel.Text = (Math.Round(obfxDisplayBestAsk, obfxDisplayPriceDecimalsToRound[obfxLivePlotCurrencyIndex])).ToString();

                // Refresh runs on every call, even when the scales were left unchanged, so new
                // points and label text are drawn.
                zedGraphControl1.Refresh();
            }
            catch (Exception except)
            {
                // Same error logging as in the support and resistance builder.
                lockOnLists.EnterWriteLock();
                try
                {
                    obfxErrorMessages.Add(except.Source);
                    obfxErrorMessages.Add(except.StackTrace);
                    obfxErrorMessages.Add(except.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Rescales and labels every chart window when rescalePane is true, then always refreshes
        /// each control whose form is not disposed, visible and not minimized. The nested
        /// collections are indexed [a][b][c]: a selects obfxShowNTimeFramePoints and
        /// obfxTimeFrameEnd, b selects tick size and price decimals, and c selects one form and its
        /// control in the group.
        /// </summary>
        void PlotOBFXLiveMultipleGraphs(bool rescalePane)
        {
            try
            {
                double xValLowerLimit, xValMaxOfScaleRange;
                double valueX, valueY;
                double plotDaySpan;
                double yLowerLimitFinal, yUpperLimitFinal;
                bool firstPlotTimeFrame;
                CurveItem firstPlotTimeFrameCurveItem;
                if (rescalePane)
                {

                    // Get x-value if we want to set the scale in multiple ways
                    for (int a = 0; a < obfxCurrentTimeFrameForm.Count; a++)
                    {
                        for (int b = 0; b < obfxCurrentTimeFrameForm[a].Count; b++)
                        {
                            // The window start is the first point of curve 0 in control 0, or the
                            // point obfxShowNTimeFramePoints[a] from the end when the curve is
                            // longer; with 500 points and 200 to show, index 300 is used.
                            valueX = obfxCurrentTimeFrameZedGraphControl[a][b][0].GraphPane.CurveList[0].Points[0].X;
                            if (obfxCurrentTimeFrameZedGraphControl[a][b][0].GraphPane.CurveList[0].NPts > obfxShowNTimeFramePoints[a])
                            {
                                valueX = obfxCurrentTimeFrameZedGraphControl[a][b][0].GraphPane.CurveList[0].Points[
                                    obfxCurrentTimeFrameZedGraphControl[a][b][0].GraphPane.CurveList[0].NPts - obfxShowNTimeFramePoints[a]].X;
                            }
                            DateTime rounderHelper = DateTime.FromOADate(valueX);
                            rounderHelper = new DateTime(rounderHelper.Year, rounderHelper.Month,
                                rounderHelper.Day, rounderHelper.Hour, rounderHelper.Minute, 0);
                            // Same even-minute rounding as in PlotOBFXLiveData.
                            while (rounderHelper.Minute % 2 != 0)
                            {
                                rounderHelper = rounderHelper.AddMinutes(-1);
                            }
                            valueX = rounderHelper.ToOADate();
                            DateTime timeFrameEndMinute = new DateTime(obfxTimeFrameEnd[a].Year, obfxTimeFrameEnd[a].Month,
                                obfxTimeFrameEnd[a].Day, obfxTimeFrameEnd[a].Hour, obfxTimeFrameEnd[a].Minute, 0);
                            // The right edge comes from obfxTimeFrameEnd[a] plus two minutes, not
                            // from the last plotted point.
                            xValMaxOfScaleRange = timeFrameEndMinute.AddMinutes(2).ToOADate();
                            plotDaySpan = obfxLivePlotShowNMinutes / 1440.0;
                            // Same clamping to obfxLivePlotShowNMinutes and the same 5 and 10
                            // percent margins as the single live plot.
                            valueX = Math.Max(valueX, xValMaxOfScaleRange - plotDaySpan);
                            xValLowerLimit = valueX - 0.05 * (xValMaxOfScaleRange - valueX);
                            xValMaxOfScaleRange = xValMaxOfScaleRange + 0.1 * (xValMaxOfScaleRange - valueX);
                            // Now get y-values for the primary (left-side) y-axis
                            firstPlotTimeFrameCurveItem = obfxCurrentTimeFrameZedGraphControl[a][b][0].GraphPane.CurveList[0];
                            // The primary y range is computed once per [a][b] from curve 0 of
                            // control 0 and applied to every form c in the group, whether or not
                            // form 0 is shown.
                            double maxOfUpperLimitRange = firstPlotTimeFrameCurveItem.Points[firstPlotTimeFrameCurveItem.NPts - 1].Y;
                            double minOfUpperLimitRange = firstPlotTimeFrameCurveItem.Points[firstPlotTimeFrameCurveItem.NPts - 1].Y;
                            for (int i = firstPlotTimeFrameCurveItem.NPts - 2; i >= 0; i--)
                            {
                                if (firstPlotTimeFrameCurveItem.Points[i].X <= valueX)
                                    break;
                                if (firstPlotTimeFrameCurveItem.Points[i].Y > maxOfUpperLimitRange)
                                {
                                    maxOfUpperLimitRange = firstPlotTimeFrameCurveItem.Points[i].Y;
                                }
                                else if (firstPlotTimeFrameCurveItem.Points[i].Y < minOfUpperLimitRange)
                                {
                                    minOfUpperLimitRange = firstPlotTimeFrameCurveItem.Points[i].Y;
                                }
                            }
                            // Padding uses the tick size at index b, and the final limits follow
                            // the same 1.5 and 0.1 split as the single plot.
                            valueY = maxOfUpperLimitRange + 50.0 * obfxInstrumentsTickSize[b];
                            double lowerLimitForY = minOfUpperLimitRange - 50.0 * obfxInstrumentsTickSize[b];
                            yLowerLimitFinal = valueY - 1.5 * (valueY - lowerLimitForY);
                            yUpperLimitFinal = valueY + 0.1 * (valueY - lowerLimitForY);

                            // Reset for each group, so the bid and ask labels are placed from the
                            // first form that passes the visibility test.
                            firstPlotTimeFrame = false;
                            for (int c = 0; c < obfxCurrentTimeFrameForm[a][b].Length; c++)
                            {
                                // Disposed, hidden or minimized forms are not rescaled here and
                                // keep their previous scales.
                                if (obfxCurrentTimeFrameForm[a][b][c].IsDisposed == false && obfxCurrentTimeFrameForm[a][b][c].Visible &&
                                    obfxCurrentTimeFrameForm[a][b][c].WindowState != FormWindowState.Minimized)
                                {
                                    GraphPane tempGraphPaneReference = obfxCurrentTimeFrameZedGraphControl[a][b][c].GraphPane;
                                    double Y2LowerLimitFinal = -1.0;
                                    double Y2UpperLimitFinal = 4.0;
                                    // Unlike the single plot, the extremes start at the
                                    // infinities, so zero is not forced into the range and only
                                    // plotted points set it.
                                    double maxOfUpperLimitRangeForY2axis = double.NegativeInfinity;
                                    double minOfUpperLimitRangeForY2axis = double.PositiveInfinity;

                                    // Curve 0 is skipped; every later curve with more than three
                                    // points feeds the Y2 range, and separate ifs let one point
                                    // set both extremes.
                                    for (int i = 1; i < obfxCurrentTimeFrameZedGraphControl[a][b][c].GraphPane.CurveList.Count; i++)
                                    {
                                        CurveItem tempCurveReference = obfxCurrentTimeFrameZedGraphControl[a][b][c].GraphPane.CurveList[i];
                                        if (tempCurveReference.NPts > 3)
                                        {
                                            for (int j = tempCurveReference.NPts - 1; j >= 0; j--)
                                            {
                                                if (tempCurveReference.Points[j].X <= valueX)
                                                    break;
                                                if (tempCurveReference.Points[j].Y > maxOfUpperLimitRangeForY2axis)
                                                {
                                                    maxOfUpperLimitRangeForY2axis = tempCurveReference.Points[j].Y;
                                                }
                                                if (tempCurveReference.Points[j].Y < minOfUpperLimitRangeForY2axis)
                                                {
                                                    minOfUpperLimitRangeForY2axis = tempCurveReference.Points[j].Y;
                                                }
                                            }
                                        }
                                    }

                                    // If both are still infinite, no curve had a point after the
                                    // window start, and the -1 to 4 defaults stay.
                                    if (maxOfUpperLimitRangeForY2axis != double.NegativeInfinity &&
                                        minOfUpperLimitRangeForY2axis != double.PositiveInfinity)
                                    {
                                        Y2LowerLimitFinal = minOfUpperLimitRangeForY2axis - 0.2 * (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis);
                                        Y2UpperLimitFinal = Y2LowerLimitFinal + 3 * (maxOfUpperLimitRangeForY2axis - minOfUpperLimitRangeForY2axis);
                                    }

                                    // Limits are written and AxisChange called only on a change,
                                    // as in the single plot.
                                    if (xValLowerLimit != tempGraphPaneReference.XAxis.Scale.Min || xValMaxOfScaleRange != tempGraphPaneReference.XAxis.Scale.Max ||
                                        yLowerLimitFinal != tempGraphPaneReference.YAxis.Scale.Min || yUpperLimitFinal != tempGraphPaneReference.YAxis.Scale.Max ||
                                        Y2LowerLimitFinal != tempGraphPaneReference.Y2Axis.Scale.Min || Y2UpperLimitFinal != tempGraphPaneReference.Y2Axis.Scale.Max)
                                    {
                                        tempGraphPaneReference.XAxis.Scale.Min = xValLowerLimit; tempGraphPaneReference.XAxis.Scale.Max = xValMaxOfScaleRange;
                                        tempGraphPaneReference.YAxis.Scale.Min = yLowerLimitFinal; tempGraphPaneReference.YAxis.Scale.Max = yUpperLimitFinal;
                                        tempGraphPaneReference.Y2Axis.Scale.Min = Y2LowerLimitFinal; tempGraphPaneReference.Y2Axis.Scale.Max = Y2UpperLimitFinal;
                                        obfxCurrentTimeFrameZedGraphControl[a][b][c].AxisChange();
                                    }

                                    // The label objects are shared per [a][b], so only the first
                                    // shown form positions them, using the axes just set on that
                                    // form.
                                    if (firstPlotTimeFrame == false)
                                    {
                                        firstPlotTimeFrame = true;
                                        obfxDisplayedBidPriceTextObject[a][b].Location.X = tempGraphPaneReference.CurveList[0].Points[tempGraphPaneReference.CurveList[0].NPts - 1].X +
                                            0.1 * (tempGraphPaneReference.XAxis.Scale.Max - tempGraphPaneReference.CurveList[0].Points[tempGraphPaneReference.CurveList[0].NPts - 1].X);
                                        obfxDisplayedAskPriceTextObject[a][b].Location.X = obfxDisplayedBidPriceTextObject[a][b].Location.X;
                                        obfxDisplayedBidPriceTextObject[a][b].Location.Y = obfxCurrentTimeFrameBestBid[a][b] -
                                            0.025 * (tempGraphPaneReference.YAxis.Scale.Max - tempGraphPaneReference.YAxis.Scale.Min);
                                        // Text is rounded to the decimal count for index b; the
                                        // offsets match the single plot, 2.5 percent of the span
                                        // below and above the best bid.
                                        obfxDisplayedBidPriceTextObject[a][b].Text = (Math.Round(obfxCurrentTimeFrameBestBid[a][b], obfxDisplayPriceDecimalsToRound[b])).ToString();
                                        obfxDisplayedAskPriceTextObject[a][b].Location.Y = obfxDisplayedBidPriceTextObject[a][b].Location.Y +
                                            0.05 * (tempGraphPaneReference.YAxis.Scale.Max - tempGraphPaneReference.YAxis.Scale.Min);
                                        obfxDisplayedAskPriceTextObject[a][b].Text = (Math.Round(obfxCurrentTimeFrameBestAsk[a][b], obfxDisplayPriceDecimalsToRound[b])).ToString();
                                    }
                                }
                            }

                        }
                    }
                }
                // This refresh loop runs whether or not rescalePane is set, and redraws only the
                // forms that are shown.
                for (int i = 0; i < obfxCurrentTimeFrameForm.Count; i++)
                {
                    for (int j = 0; j < obfxCurrentTimeFrameForm[i].Count; j++)
                    {
                        for (int k = 0; k < obfxCurrentTimeFrameForm[i][j].Length; k++)
                        {
                            if (obfxCurrentTimeFrameForm[i][j][k].IsDisposed == false && obfxCurrentTimeFrameForm[i][j][k].Visible &&
                                obfxCurrentTimeFrameForm[i][j][k].WindowState != FormWindowState.Minimized)
                            {
                                obfxCurrentTimeFrameZedGraphControl[i][j][k].Refresh();
                            }
                        }
                    }
                }
            }
            catch (Exception except)
            {
                // Same error logging as the other two methods.
                lockOnLists.EnterWriteLock();
                try
                {
                    obfxErrorMessages.Add(except.Source);
                    obfxErrorMessages.Add(except.StackTrace);
                    obfxErrorMessages.Add(except.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
        }
    }
}
