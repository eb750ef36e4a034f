/*
 * Keeps a form's live price charts scaled and repainted, and loads the settings those charts and
 * their alerts use from a text file. The plotting method reads each instrument's price curve and
 * the other curves of each open window. It stores six values per window in
 * iqFeedCurrentTimeFramePlotTimeAndPriceRange, so the next call can scan only new points instead
 * of the whole time window. The settings method rebuilds lists that the plotting method indexes by
 * time frame or instrument, such as iqFeedShowNTimeFramePoints, iqFeedDisplayPriceDecimalsToRound
 * and iqFeedDisplayPriceFormat, so those lists have to be filled before a rescale pass indexes
 * them. Both methods catch their own exceptions and append the source, stack trace and message to
 * iqFeedErrorMessages while holding lockOnLists as a writer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Management;
using ZedGraph;
using DataAccess;
using TradingRelated;
using DTCProtocol;

namespace DorvoTec
{
	public partial class frmTimeSeriesAnalysis : System.Windows.Forms.Form
	{
        /// <summary>
        /// When rescalePane is true, walks every time frame, instrument and chart window, and
        /// handles each window that is open, visible and not minimized. For each one it computes X
        /// and Y limits from the instrument's price curve, which is the first curve of window 0.
        /// For windows other than the footprint one it also computes a secondary Y axis from the
        /// remaining curves. It then either rescales and fully repaints the window, or invalidates
        /// only the part of the pane from the last charted time rightwards. With rescalePane false
        /// it does nothing.
        /// </summary>
        private void PlotIQFeedLiveMultipleGraphs(bool rescalePane)
        {
            try
            {
                if (rescalePane)
                {
                    // The outer count comes from iqFeedCurrentTimeFrameForm, and for each time
                    // frame the inner count comes from its instrument list. So
                    // iqFeedShowNTimeFramePoints, iqFeedTimeFrameEnd and the per-instrument lists
                    // must have at least as many entries.
                    for (int tf = 0; tf < this.iqFeedCurrentTimeFrameForm.Count; tf++)
                    {
                        for (int inst = 0; inst < this.iqFeedCurrentTimeFrameForm[tf].Count; inst++)
                        {
                            // Reset for each instrument, so the bid and ask labels for this time
                            // frame and instrument are placed once, from the first qualifying
                            // window that is not the footprint window.
                            bool priceRangeFlag = false;
                            // All windows of this instrument take their price data from the first
                            // curve of window 0. With an empty curve the index below throws, and
                            // the outer catch ends the whole pass.
                            ZedGraph.CurveItem pricecurve = this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][0].GraphPane.CurveList[0];
                            double minXvalue = pricecurve.Points[0].X;
                            // The window starts at the oldest point when the curve is short, and
                            // otherwise at the point iqFeedShowNTimeFramePoints[tf] back from the
                            // end. For example, 500 points with 200 to show starts at index 300.
                            if (pricecurve.NPts > this.iqFeedShowNTimeFramePoints[tf])
                            {
                                minXvalue = pricecurve.Points[pricecurve.NPts - this.iqFeedShowNTimeFramePoints[tf]].X;
                            }
                            // X values are OLE Automation dates, so FromOADate turns the day
                            // fraction back into a DateTime that can be rounded.
                            System.DateTime minDateTime = System.DateTime.FromOADate(minXvalue);
                            //force round time window to start at an even minute (non-even minutes mostly come in weekends).
                            minDateTime = new System.DateTime(minDateTime.Year, minDateTime.Month, minDateTime.Day, minDateTime.Hour, minDateTime.Minute, 0);
                            // Steps back one minute at a time until the minute is even, so
                            // 10:37:45 becomes 10:37:00 and then 10:36:00.
                            for (; minDateTime.Minute % 2 != 0; minDateTime = minDateTime.AddMinutes(-1)) ;
                            minXvalue = minDateTime.ToOADate();
                            // The end of the time frame is truncated to the minute. roundMaxXvalue
                            // then lies two minutes after it and calcMaxXvalue two and a half
                            // minutes before it, both as day fractions.
                            System.DateTime maxDateTime = new System.DateTime(this.iqFeedTimeFrameEnd[tf].Year, this.iqFeedTimeFrameEnd[tf].Month, this.iqFeedTimeFrameEnd[tf].Day, this.iqFeedTimeFrameEnd[tf].Hour, this.iqFeedTimeFrameEnd[tf].Minute, 0);
                            double roundMaxXvalue = maxDateTime.AddMinutes(2).ToOADate();
                            double calcMaxXvalue = maxDateTime.AddMinutes(-2.5).ToOADate();
                            // X of the newest point. The footprint branch stores it as the last
                            // scanned time, and the bid and ask labels are placed relative to it.
                            double lastXvalue = pricecurve.Points[pricecurve.NPts - 1].X;
                            // Converts a minute count to days, the unit of OLE Automation dates:
                            // 120 minutes gives 120 / 1440 ≈ 0.0833. The window start is then
                            // moved forward if it lies further back than that from roundMaxXvalue.
                            double lastXValueTimeToShow = this.obfxLivePlotShowNMinutes / 1440.0;
                            minXvalue = Math.Max(minXvalue, roundMaxXvalue - lastXValueTimeToShow);
                            // Pads the X range by 5% of the window before the start and 10% after
                            // the end. This leaves space right of the newest point, where the bid
                            // and ask labels are placed.
                            double minXRescale = minXvalue - 0.05 * (roundMaxXvalue - minXvalue);
                            double maxXRescale = roundMaxXvalue + 0.1 * (roundMaxXvalue - minXvalue);
                            // The default price range is just the newest price, padded by five
                            // ticks on each side. The axis minimum lies 1.5 spans below the padded
                            // high and the maximum 0.1 span above it, so the price sits in the
                            // upper part of the pane. For example, price 100 with tick 0.25 pads
                            // to 98.75..101.25 and gives an axis of 97.5..101.5.
                            double rangeHigh = pricecurve.Points[pricecurve.NPts - 1].Y;
                            double rangeLow = pricecurve.Points[pricecurve.NPts - 1].Y;
                            double paddedHigh = rangeHigh + 5 * this.iqFeedInstrumentsTickSize[inst];
                            double paddedLow = rangeLow - 5 * this.iqFeedInstrumentsTickSize[inst];
                            double axisMinY = paddedHigh - 1.5 * (paddedHigh - paddedLow);
                            double axisMaxY = paddedHigh + 0.1 * (paddedHigh - paddedLow);
                            // Each instrument has several windows in the form array. Closed,
                            // hidden or minimized ones are skipped and keep their old scales.
                            for (int io = 0; io < this.iqFeedCurrentTimeFrameForm[tf][inst].Length; io++)
                            {
                                if (!this.iqFeedCurrentTimeFrameForm[tf][inst][io].IsDisposed)
                                {
                                    if (this.iqFeedCurrentTimeFrameForm[tf][inst][io].Visible)
                                    {
                                        if (this.iqFeedCurrentTimeFrameForm[tf][inst][io].WindowState != System.Windows.Forms.FormWindowState.Minimized)
                                        {
                                            ZedGraph.GraphPane tfpane = this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].GraphPane;
                                            bool flagRescale = false;
                                            bool plotFromLastUpdatedTime = false;
                                            // These defaults stay for the footprint window, and
                                            // for any window whose secondary curves give no usable
                                            // range.
                                            double y2AxisMin = -1;
                                            double y2AxisMax = 4; //start with high frequency chart in the lower half of the bar chart screen
                                            // Time frame 0, window 3 is handled as the footprint
                                            // chart. Its window length comes from
                                            // iqFeedShowNMinutesFootprint and its price range is
                                            // capped by the footprint tick count. It gets no
                                            // secondary axis and no bid or ask labels.
                                            if ((tf == 0) && (io == 3))
                                            {
                                                calcMaxXvalue = maxDateTime.AddMinutes(-2.5).ToOADate();
                                                lastXValueTimeToShow = this.iqFeedShowNMinutesFootprint / 1440.0;
                                                // If the general window reaches further back than
                                                // iqFeedShowNMinutesFootprint minutes before
                                                // roundMaxXvalue, the start is moved forward to that
                                                // point. The X padding is then recomputed from the
                                                // new start.
                                                minXvalue = Math.Max(minXvalue, roundMaxXvalue - lastXValueTimeToShow);
                                                minXRescale = minXvalue - 0.05 * (roundMaxXvalue - minXvalue);
                                                maxXRescale = roundMaxXvalue + 0.1 * (roundMaxXvalue - minXvalue);
                                                rangeHigh = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                rangeLow = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                // This is the maximum high-low span the footprint
                                                // shows. For example, 10 ticks at 0.25 gives 2.625.
                                                double maxFootprintRange = (0.5 + this.iqFeedShowMaxFootprintTicks) * this.iqFeedInstrumentsTickSize[inst];
                                                // A cached span wider than this forces a full
                                                // rescan, so the range can shrink back to the
                                                // footprint limit. For example, 2.625 + 3 × 0.25 =
                                                // 3.375.
                                                double reqLowerPriceDifferential = maxFootprintRange + 3 * this.iqFeedInstrumentsTickSize[inst];
                                                // The per-window cache holds six values between
                                                // calls: [0] window start, [1] newest X already
                                                // scanned, [2] and [3] price low and high, [4] and
                                                // [5] secondary-axis low and high.
                                                double lastXvalueChart = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][0];
                                                double lastXvalueToChart = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][1];
                                                double cachedRangeLow = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][2];
                                                double cachedRangeHigh = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][3];
                                                // A full rescan is needed when the newest price lies
                                                // outside the cached range, the window start has
                                                // moved, or the cached span is too wide. Otherwise
                                                // only the points added since the last call are
                                                // checked.
                                                if ((rangeHigh > cachedRangeHigh) || (rangeLow < cachedRangeLow) || (minXvalue != lastXvalueChart) || ((cachedRangeHigh - cachedRangeLow) > reqLowerPriceDifferential)) //recheck which prices to display
                                                {
                                                    plotFromLastUpdatedTime = true;
                                                }
                                                else
                                                {
                                                    // This is the incremental scan. It walks back only
                                                    // over points newer than the last charted time,
                                                    // widening high and low by new extremes. It stops
                                                    // early once the span exceeds the footprint limit.
                                                    for (int il = (pricecurve.NPts - 2); il >= 0; il--)
                                                    {
                                                        // Points older than the last scanned X were covered
                                                        // by the previous call, so the scan stops there.
                                                        if (pricecurve.Points[il].X < lastXvalueToChart)
                                                        {
                                                            break;
                                                        }
                                                        else if (pricecurve.Points[il].Y > rangeHigh)
                                                        {
                                                            rangeHigh = pricecurve.Points[il].Y;
                                                        }
                                                        else if (pricecurve.Points[il].Y < rangeLow)
                                                        {
                                                            rangeLow = pricecurve.Points[il].Y;
                                                        }
                                                        if ((rangeHigh - rangeLow) > maxFootprintRange)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    // If the new points stay inside the cached range,
                                                    // the cache is kept, because older points in the
                                                    // window can make it wider than the new points
                                                    // alone.
                                                    if ((rangeHigh > cachedRangeHigh) || (rangeLow < cachedRangeLow))
                                                    {
                                                        plotFromLastUpdatedTime = true;
                                                    }
                                                    else
                                                    {
                                                        rangeHigh = cachedRangeHigh;
                                                        rangeLow = cachedRangeLow;
                                                    }
                                                }
                                                if (plotFromLastUpdatedTime)
                                                {
                                                    rangeHigh = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                    rangeLow = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                    // The full rescan rebuilds high and low from the
                                                    // newest point back to the window start. It also
                                                    // stops once the span exceeds maxFootprintRange, so
                                                    // the axis never grows past the configured footprint
                                                    // tick count.
                                                    for (int ij = (pricecurve.NPts - 2); ij >= 0; ij--)
                                                    {
                                                        // Points at or before the window start lie outside
                                                        // the chart. This test is inclusive, unlike the
                                                        // strict test in the incremental scan.
                                                        if (pricecurve.Points[ij].X <= minXvalue)
                                                        {
                                                            break;
                                                        }
                                                        else if (pricecurve.Points[ij].Y > rangeHigh)
                                                        {
                                                            rangeHigh = pricecurve.Points[ij].Y;
                                                        }
                                                        else if (pricecurve.Points[ij].Y < rangeLow)
                                                        {
                                                            rangeLow = pricecurve.Points[ij].Y;
                                                        }
                                                        if ((rangeHigh - rangeLow) > maxFootprintRange)
                                                        {
                                                            break;
                                                        }
                                                    }
                                                }
                                                // Slot [1] is set to the newest X, so the next
                                                // incremental scan starts from the newest point of
                                                // this call.
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][0] = minXvalue;
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][1] = lastXvalue;
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][2] = rangeLow;
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][3] = rangeHigh;
                                                // The footprint axis is symmetric, two ticks beyond
                                                // each extreme. For example, range 99.5..100.5 with
                                                // tick 0.25 gives 99.0..101.0.
                                                paddedHigh = rangeHigh + 2 * this.iqFeedInstrumentsTickSize[inst];
                                                paddedLow = rangeLow - 2 * this.iqFeedInstrumentsTickSize[inst];
                                                axisMinY = paddedLow;
                                                axisMaxY = paddedHigh;
                                            }
                                            else
                                            {
                                                // For the other windows, the partial repaint starts
                                                // at the newest X scanned by the previous call. It
                                                // is read here, before the cache is updated below.
                                                calcMaxXvalue = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][1];
                                                rangeHigh = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                rangeLow = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                double lastXvalueChart = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][0];
                                                double lastXvalueToChart = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][1];
                                                double cachedRangeLow = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][2];
                                                double cachedRangeHigh = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][3];
                                                // Same cache test as in the footprint branch but
                                                // with no span limit, so these windows show the full
                                                // high-low range of the time window.
                                                if ((rangeHigh > cachedRangeHigh) || (rangeLow < cachedRangeLow) || (minXvalue != lastXvalueChart))
                                                {
                                                    plotFromLastUpdatedTime = true;
                                                }
                                                else
                                                {
                                                    // Walks back over the points at or after the last
                                                    // scanned X and widens high and low by any new
                                                    // extremes.
                                                    for (int il = (pricecurve.NPts - 2); il >= 0; il--)
                                                    {
                                                        if (pricecurve.Points[il].X < lastXvalueToChart)
                                                        {
                                                            break;
                                                        }
                                                        else if (pricecurve.Points[il].Y > rangeHigh)
                                                        {
                                                            rangeHigh = pricecurve.Points[il].Y;
                                                        }
                                                        else if (pricecurve.Points[il].Y < rangeLow)
                                                        {
                                                            rangeLow = pricecurve.Points[il].Y;
                                                        }
                                                    }
                                                    // As in the footprint branch, a wider range forces
                                                    // the full rescan; otherwise the cached range stays.
                                                    if ((rangeHigh > cachedRangeHigh) || (rangeLow < cachedRangeLow))
                                                    {
                                                        plotFromLastUpdatedTime = true;
                                                    }
                                                    else
                                                    {
                                                        rangeHigh = cachedRangeHigh;
                                                        rangeLow = cachedRangeLow;
                                                    }
                                                }
                                                if (plotFromLastUpdatedTime)
                                                {
                                                    rangeHigh = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                    rangeLow = pricecurve.Points[pricecurve.NPts - 1].Y;
                                                    // Full rescan over every point newer than the window
                                                    // start. Unlike the footprint loop, it never stops
                                                    // early.
                                                    for (int ij = (pricecurve.NPts - 2); ij >= 0; ij--)
                                                    {
                                                        if (pricecurve.Points[ij].X <= minXvalue)
                                                        {
                                                            break;
                                                        }
                                                        else if (pricecurve.Points[ij].Y > rangeHigh)
                                                        {
                                                            rangeHigh = pricecurve.Points[ij].Y;
                                                        }
                                                        else if (pricecurve.Points[ij].Y < rangeLow)
                                                        {
                                                            rangeLow = pricecurve.Points[ij].Y;
                                                        }
                                                    }
                                                }
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][0] = minXvalue;
                                                if (pricecurve.NPts > 1)
                                                {
                                                    this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][1] = pricecurve.Points[pricecurve.NPts - 2].X; //last to chart is always to time frame of the last-1 update, so that last update always gets redone
                                                }
                                                else
                                                {
                                                    this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][1] = lastXvalue;
                                                }
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][2] = rangeLow;
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][3] = rangeHigh;
                                                // Same asymmetric padding as the defaults above, now
                                                // around the scanned range instead of only the
                                                // newest price.
                                                paddedHigh = rangeHigh + 5 * this.iqFeedInstrumentsTickSize[inst];
                                                paddedLow = rangeLow - 5 * this.iqFeedInstrumentsTickSize[inst];
                                                axisMinY = paddedHigh - 1.5 * (paddedHigh - paddedLow);
                                                axisMaxY = paddedHigh + 0.1 * (paddedHigh - paddedLow);
                                                // The secondary axis is scaled from every curve
                                                // after the price curve, with its own cached low and
                                                // high in slots 4 and 5.
                                                double lastOverallMin = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][4];
                                                double lastOverallMax = this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][5];
                                                double overallMax = double.NegativeInfinity;
                                                double overallMin = double.PositiveInfinity;
                                                // Skipped when the price range already needs a full
                                                // rescan, because the secondary range is then
                                                // rebuilt as well.
                                                if (!plotFromLastUpdatedTime)
                                                {
                                                    for (int ia = 1; ia < this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].GraphPane.CurveList.Count; ia++)
                                                    {
                                                        ZedGraph.CurveItem footprintCurve = this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].GraphPane.CurveList[ia];
                                                        if (footprintCurve.NPts > 3) //2 buy vol, 2 sell vol, 2 ask sweep replenished and/or bid swept replenished, 1 also used to fill risk/reward when available
                                                        {
                                                            // Scans only points at or after the last scanned X.
                                                            // Unlike the price loops, it starts at the newest
                                                            // point rather than the one before it.
                                                            for (int il = (footprintCurve.NPts - 1); il >= 0; il--)
                                                            {
                                                                if (footprintCurve.Points[il].X < lastXvalueToChart)
                                                                {
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    if (footprintCurve.Points[il].Y > overallMax)
                                                                    {
                                                                        overallMax = footprintCurve.Points[il].Y;
                                                                    }
                                                                    if (footprintCurve.Points[il].Y < overallMin)
                                                                    {
                                                                        overallMin = footprintCurve.Points[il].Y;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // With no new points, overallMax stays negative
                                                    // infinity and overallMin positive infinity. Neither
                                                    // test then passes, and the cached range is kept.
                                                    if ((overallMax > lastOverallMax) || (overallMin < lastOverallMin))
                                                    {
                                                        plotFromLastUpdatedTime = true;
                                                    }
                                                    else
                                                    {
                                                        overallMax = lastOverallMax;
                                                        overallMin = lastOverallMin;
                                                    }
                                                }
                                                // Rebuilds the secondary range from every point
                                                // after the window start, across the same curves.
                                                if (plotFromLastUpdatedTime)
                                                {
                                                    overallMax = double.NegativeInfinity;
                                                    overallMin = double.PositiveInfinity;
                                                    for (int ia = 1; ia < this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].GraphPane.CurveList.Count; ia++)
                                                    {
                                                        ZedGraph.CurveItem footprintCurve = this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].GraphPane.CurveList[ia];
                                                        if (footprintCurve.NPts > 3) //2 buy vol, 2 sell vol, 2 ask sweep replenished and/or bid swept replenished, 1 also used to fill risk/reward when available
                                                        {
                                                            for (int il = (footprintCurve.NPts - 1); il >= 0; il--)
                                                            {
                                                                if (footprintCurve.Points[il].X <= minXvalue)
                                                                {
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    if (footprintCurve.Points[il].Y > overallMax)
                                                                    {
                                                                        overallMax = footprintCurve.Points[il].Y;
                                                                    }
                                                                    if (footprintCurve.Points[il].Y < overallMin)
                                                                    {
                                                                        overallMin = footprintCurve.Points[il].Y;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // Infinities are cached when no curve had points.
                                                // The next incremental test then finds new extremes
                                                // and rescans.
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][4] = overallMin;
                                                this.iqFeedCurrentTimeFramePlotTimeAndPriceRange[tf][inst][io][5] = overallMax;
                                                // Needs at least one point and a non-zero span;
                                                // otherwise the axis keeps the -1..4 default.
                                                if ((overallMax != double.NegativeInfinity) && (overallMin != double.PositiveInfinity) && (overallMax != overallMin))
                                                {
                                                    // The axis starts 20% of the span below the lowest
                                                    // value and covers three spans, so the bars fill
                                                    // only the lower part of the pane. For example,
                                                    // values 0..100 give an axis of -20..280, with the
                                                    // data between about 7% and 40% of the height.
                                                    y2AxisMin = overallMin - 0.2 * (overallMax - overallMin);
                                                    y2AxisMax = y2AxisMin + 3 * (overallMax - overallMin);
                                                }
                                            }
                                            // Compares exactly against the pane's current scale,
                                            // so a full rescale and repaint happen only when some
                                            // limit actually changed.
                                            if ((minXRescale != tfpane.XAxis.Scale.Min) || (maxXRescale != tfpane.XAxis.Scale.Max) || (axisMinY != tfpane.YAxis.Scale.Min) || (axisMaxY != tfpane.YAxis.Scale.Max) || (y2AxisMin != tfpane.Y2Axis.Scale.Min) || (y2AxisMax != tfpane.Y2Axis.Scale.Max))
                                            {
                                                tfpane.XAxis.Scale.Min = minXRescale;
                                                tfpane.XAxis.Scale.Max = maxXRescale;
                                                tfpane.YAxis.Scale.Min = axisMinY;
                                                tfpane.YAxis.Scale.Max = axisMaxY;
                                                tfpane.Y2Axis.Scale.Min = y2AxisMin;
                                                tfpane.Y2Axis.Scale.Max = y2AxisMax;
                                                flagRescale = true;
                                            }
                                            if (!priceRangeFlag)
                                            {
                                                // The footprint window gets no labels. The first
                                                // other qualifying window places the labels shared
                                                // by this time frame and instrument.
                                                if ((tf != 0) || (io != 3))
                                                {
                                                    priceRangeFlag = true;
                                                    // Labels sit 10% of the way from the newest point to
                                                    // the right edge. The bid label is 2.5% of the Y
                                                    // span below the best bid, and the ask label 5%
                                                    // above the bid label. Both use time frame 0's best
                                                    // bid and ask, whatever tf is.
                                                    this.iqFeedDisplayedBidPriceTextObject[tf][inst].Location.X = (lastXvalue + 0.1 * (tfpane.XAxis.Scale.Max - lastXvalue));
                                                    this.iqFeedDisplayedAskPriceTextObject[tf][inst].Location.X = this.iqFeedDisplayedBidPriceTextObject[tf][inst].Location.X;
                                                    this.iqFeedDisplayedBidPriceTextObject[tf][inst].Location.Y = (this.iqFeedCurrentTimeFrameBestBid[0][inst] - 0.025 * (tfpane.YAxis.Scale.Max - tfpane.YAxis.Scale.Min));
                                                    // Rounds to the instrument's configured decimals and
                                                    // formats with the matching "N" format string, for
                                                    // example 2 decimals with "N2".
                                                    this.iqFeedDisplayedBidPriceTextObject[tf][inst].Text = Math.Round(this.iqFeedCurrentTimeFrameBestBid[0][inst], this.iqFeedDisplayPriceDecimalsToRound[inst]).ToString(this.iqFeedDisplayPriceFormat[inst]);
                                                    this.iqFeedDisplayedAskPriceTextObject[tf][inst].Location.Y = (this.iqFeedDisplayedBidPriceTextObject[tf][inst].Location.Y + 0.05 * (tfpane.YAxis.Scale.Max - tfpane.YAxis.Scale.Min));
                                                    this.iqFeedDisplayedAskPriceTextObject[tf][inst].Text = Math.Round(this.iqFeedCurrentTimeFrameBestAsk[0][inst], this.iqFeedDisplayPriceDecimalsToRound[inst]).ToString(this.iqFeedDisplayPriceFormat[inst]);
                                                }
                                            }
                                            // After a scale change, AxisChange recomputes the axis
                                            // layout and Refresh repaints the whole control at
                                            // once.
                                            if (flagRescale)
                                            {
                                                this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].AxisChange();
                                                this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].Refresh();
                                            }
                                            else
                                            {
                                                // Rectangle is a value type, so this is a copy, and
                                                // changing it leaves the stored entry unchanged. It
                                                // starts as the full pane rectangle.
                                                System.Drawing.Rectangle rectToUpdate = this.iqFeedCurrentTimeFramePlotRectangleToUpdate[tf][inst][io];
                                                try
                                                {
                                                    rectToUpdate.X = (int)tfpane.Rect.X;
                                                    rectToUpdate.Y = (int)tfpane.Rect.Y;
                                                    rectToUpdate.Width = (int)tfpane.Rect.Width;
                                                    rectToUpdate.Height = (int)tfpane.Rect.Height;
                                                    // When calcMaxXvalue lies inside the visible X
                                                    // range, the left edge moves to its pixel, so only
                                                    // the part of the pane to the right of it is
                                                    // redrawn. Footprint windows use the time 2.5
                                                    // minutes before the time-frame end, and the others
                                                    // use the previously scanned X.
                                                    if (calcMaxXvalue > tfpane.XAxis.Scale.Min)
                                                    {
                                                        float upXPixLoc = tfpane.XAxis.Scale.Transform(calcMaxXvalue);
                                                        rectToUpdate.X = Math.Max((int)upXPixLoc, (int)tfpane.Rect.X);
                                                    }
                                                }
                                                catch (Exception e1)
                                                {
                                                    // A failure while computing the update rectangle is
                                                    // logged, and the repaint still goes ahead with
                                                    // whatever the rectangle holds.
                                                    lockOnLists.EnterWriteLock();
                                                    try
                                                    {
                                                        this.iqFeedErrorMessages.Add(e1.Source);
                                                        this.iqFeedErrorMessages.Add(e1.StackTrace);
                                                        this.iqFeedErrorMessages.Add(e1.Message);
                                                    }
                                                    finally
                                                    {
                                                        lockOnLists.ExitWriteLock();
                                                    }
                                                }
                                                // Invalidate marks only the rectangle and Update
                                                // paints it at once, which avoids repainting the
                                                // whole control when the scales are unchanged.
                                                this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].Invalidate(rectToUpdate);
                                                this.iqFeedCurrentTimeFrameZedGraphControl[tf][inst][io].Update();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                // Any exception ends the rest of the pass, so later windows keep their old scales
                // until the next call.
                lockOnLists.EnterWriteLock();
                try
                {
                    this.iqFeedErrorMessages.Add(ex1.Source);
                    this.iqFeedErrorMessages.Add(ex1.StackTrace);
                    this.iqFeedErrorMessages.Add(ex1.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Rebuilds the display and alert settings lists from the visibility settings file and sets
        /// which chart windows are shown. Subscribed instruments the file doesn't list get their
        /// settings copied from a matching earlier instrument. The file is scanned line by line for
        /// section headers, and each section's values are read at fixed positions after comment and
        /// blank lines are skipped. Any error ends the reload and is logged, and the lists stay as
        /// far as they were filled.
        /// </summary>
        private void UpdateIQFeedLivePlotMultipleGraphsVisibility()
        {
            try
            {
                try
                {
                    // Logging runs on the UI thread through Invoke. Any failure there is ignored,
                    // so it cannot stop the reload.
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), "Updating IQ Feed Plot Visibility Parameters...");
                }
                catch { }
                // Fresh lists on each call, so a reload replaces the old settings instead of
                // appending to them. The divergence minutes default to 1 if the file lacks that
                // section.
                this.iqFeedShowNTimeFramePoints = new System.Collections.Generic.List<int>();
                this.iqFeedStoreNTimeFrameHoursOfDataPoints = new System.Collections.Generic.List<int>();
                this.iqFeedDisplayPriceDecimalsToRound = new System.Collections.Generic.List<int>();
                this.iqFeedDisplayPriceFormat = new System.Collections.Generic.List<string>();
                this.iqFeedDeltaDivergenceContractThreshold = new System.Collections.Generic.List<double>();
                this.iqFeedDeltaDivergenceTickCushion = new System.Collections.Generic.List<double>();
                this.iqFeedDeltaDivergenceSoundAlertOn = new System.Collections.Generic.List<bool>();
                this.iqFeedOnDeltaDivergenceMakeFormVisible = new System.Collections.Generic.List<bool>();
                this.iqFeedDeltaDivergenceMinutesToAddToNextCheck = 1;
                this.iqFeedVolumeAtPriceContractThreshold = new System.Collections.Generic.List<double>();
                this.iqFeedVolumeAtPriceSoundAlertOn = new System.Collections.Generic.List<bool>();
                this.iqFeedOrderFlowPressureAtPriceContractThreshold = new System.Collections.Generic.List<double>();
                this.iqFeedOrderFlowPressureSoundAlertOn = new System.Collections.Generic.List<bool>();
                this.iqFeedVolumeAtPriceFootprintColorChangeContractThreshold = new System.Collections.Generic.List<double>();
                this.iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold = new System.Collections.Generic.List<double>();
                // Sections are found by substring: "time frames", "instrument" and "delta
                // divergence". A line counts as a comment if it contains "//" anywhere.
                System.Collections.Generic.List<string> file = DataAccess.csIO.ReadFile(TradingRelated.csUtilities.iqFeedTimeFrameToInstrumentToLivePlotVisibilityFilePath);
                string[] splitLine;
                for (int i = 0; i < file.Count; i++)
                {
                    if ((file[i].Contains("time frames")) == true)
                    {
                        for (; ((file[i].Contains("//") == true) || (file[i].Length == 0)); i++) ;
                        splitLine = file[i].Split(this.commaDelimiter);
                        i++;
                        // Comma-separated counts of points to show, one entry per time frame, in
                        // the order the plot method loops over the time frames.
                        splitLine = file[i].Split(this.commaDelimiter);
                        for (int j = 0; j < splitLine.Length; j++)
                        {
                            (this.iqFeedShowNTimeFramePoints).Add(System.Convert.ToInt32(splitLine[j].Trim()));
                        }
                        i++;
                        // Hours of data to store for each time frame, again one entry per time
                        // frame.
                        splitLine = file[i].Split(this.commaDelimiter);
                        for (int j = 0; j < splitLine.Length; j++)
                        {
                            (this.iqFeedStoreNTimeFrameHoursOfDataPoints).Add(System.Convert.ToInt32(splitLine[j].Trim()));
                        }
                        i++;
                        // A single total count of data points to store, not a list.
                        this.iqFeedStoreNTimeFrameDataPoints = System.Convert.ToInt32(file[i].Trim());
                        i++;
                        // One decimal count per instrument. Each one also yields a numeric format
                        // string, so 2 becomes "N2".
                        splitLine = file[i].Split(this.commaDelimiter);
                        for (int j = 0; j < splitLine.Length; j++)
                        {
                            (this.iqFeedDisplayPriceDecimalsToRound).Add(System.Convert.ToInt32(splitLine[j].Trim()));
                            (this.iqFeedDisplayPriceFormat).Add("N" + (this.iqFeedDisplayPriceDecimalsToRound)[(this.iqFeedDisplayPriceDecimalsToRound).Count - 1].ToString());
                        }
                        i++;
                        int plotRedrawStepMilliseconds = System.Convert.ToInt32(file[i].Trim());
                        // Converts the redraw step into a count of m_download_frequency_Timer
                        // ticks, rounded down and at least 1. For example, 500 ms with a 200 ms
                        // interval gives 2, and 100 ms gives 0, which is raised to 1.
                        this.obfxLivePlotTimerTicksToRedraw = Math.Max(1, (int)System.Math.Floor(((decimal)plotRedrawStepMilliseconds / (decimal)this.m_download_frequency_Timer.Interval)));
                        i++;
                        // Minutes shown in the footprint window, which the plot method uses when
                        // sizing that window's X range. The next line holds the hours of
                        // footprints to store.
                        this.iqFeedShowNMinutesFootprint = System.Convert.ToInt32(file[i].Trim());
                        i++;
                        this.iqFeedStoreNHoursOfFootprints = System.Convert.ToInt32(file[i].Trim());
                    }
                    // Each instrument row has a leading column that is not read, then one flag per
                    // time frame. A value above 0 makes that time frame's windows visible.
                    if ((file[i].Contains("instrument")) == true)
                    {
                        int j = 0;
                        for (; ((file[i].Contains("//") == true) || ((file[i]).Length == 0)); i++) ;
                        // Rows are read until a blank line, a comment line or the end of the file.
                        for (; ((i < file.Count) && (((file[i]).Length > 0) && ((file[i]).Contains("//") == false))); i++)
                        {
                            splitLine = (file[i]).Split(this.commaDelimiter);
                            // Rows whose column count doesn't match the number of time frames are
                            // skipped and don't use up an instrument index, so j counts only
                            // matching rows.
                            if ((splitLine.Length - 1) == (this.iqFeedTimeFramesInSeconds).Count)
                            {
                                for (int ik = 1; ik < splitLine.Length; ik++)
                                {
                                    if ((System.Convert.ToInt32(splitLine[ik].Trim())) > 0)
                                    {
                                        (this.iqFeedCurrentTimeFrameFormVisible)[ik - 1][j] = true;
                                    }
                                    else
                                    {
                                        (this.iqFeedCurrentTimeFrameFormVisible)[ik - 1][j] = false;
                                    }
                                }
                                j++;
                            }
                        }
                    }
                    // The first non-comment line after this header holds the divergence minutes.
                    // After more comment and blank lines, one row per instrument follows.
                    if ((file[i].Contains("delta divergence")) == true)
                    {
                        for (; ((file[i].Contains("//") == true) || (file[i].Length == 0)); i++) ;
                        this.iqFeedDeltaDivergenceMinutesToAddToNextCheck = System.Convert.ToInt32(file[i].Trim());
                        i++;
                        for (; ((file[i].Contains("//") == true) || (file[i].Length == 0)); i++) ;
                        for (; ((i < file.Count) && (((file[i]).Length > 0) && ((file[i]).Contains("//") == false))); i++)
                        {
                            splitLine = (file[i]).Split(this.commaDelimiter);
                            // Rows with fewer than 11 columns are skipped. Column 0 is not read.
                            // Columns 1 to 10 hold the tick cushion, the divergence threshold, a
                            // sound flag, a make-visible flag, the volume-at-price threshold and
                            // its sound flag, the order-flow-pressure threshold and its sound
                            // flag, and two footprint colour-change thresholds. Flags are true
                            // when above 0.
                            if (splitLine.Length >= 11)
                            {
                                this.iqFeedDeltaDivergenceTickCushion.Add(System.Convert.ToDouble(splitLine[1].Trim()));
                                this.iqFeedDeltaDivergenceContractThreshold.Add(System.Convert.ToDouble(splitLine[2].Trim()));
                                if (System.Convert.ToInt32(splitLine[3].Trim()) > 0)
                                {
                                    this.iqFeedDeltaDivergenceSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    this.iqFeedDeltaDivergenceSoundAlertOn.Add(false);
                                }
                                if (System.Convert.ToInt32(splitLine[4].Trim()) > 0)
                                {
                                    this.iqFeedOnDeltaDivergenceMakeFormVisible.Add(true);
                                }
                                else
                                {
                                    this.iqFeedOnDeltaDivergenceMakeFormVisible.Add(false);
                                }
                                this.iqFeedVolumeAtPriceContractThreshold.Add(System.Convert.ToDouble(splitLine[5].Trim()));
                                if (System.Convert.ToInt32(splitLine[6].Trim()) > 0)
                                {
                                    this.iqFeedVolumeAtPriceSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    this.iqFeedVolumeAtPriceSoundAlertOn.Add(false);
                                }
                                this.iqFeedOrderFlowPressureAtPriceContractThreshold.Add(System.Convert.ToDouble(splitLine[7].Trim()));
                                if (System.Convert.ToInt32(splitLine[8].Trim()) > 0)
                                {
                                    this.iqFeedOrderFlowPressureSoundAlertOn.Add(true);
                                }
                                else
                                {
                                    this.iqFeedOrderFlowPressureSoundAlertOn.Add(false);
                                }
                                this.iqFeedVolumeAtPriceFootprintColorChangeContractThreshold.Add(System.Convert.ToDouble(splitLine[9].Trim()));
                                this.iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Add(System.Convert.ToDouble(splitLine[10].Trim()));
                            }
                        }
                    }
                }
                // Applies the loaded flags to every window of each time frame and instrument.
                // Disposed windows are left alone.
                for (int i = 0; i < (this.iqFeedTimeFramesInSeconds).Count; i++)
                {
                    for (int inst = 0; inst < (this.iqFeedInstrumentsSubscribed).Count; inst++)
                    {
                        // Iterates over the array's own bounds, so every window of the instrument
                        // is covered, however many there are.
                        for (int j = this.iqFeedCurrentTimeFrameForm[i][inst].GetLowerBound(0); j <= this.iqFeedCurrentTimeFrameForm[i][inst].GetUpperBound(0); j++)
                        {
                            if (!this.iqFeedCurrentTimeFrameForm[i][inst][j].IsDisposed)
                            {
                                this.iqFeedCurrentTimeFrameForm[i][inst][j].Visible = (this.iqFeedCurrentTimeFrameFormVisible[i][inst]);
                            }
                        }
                    }
                }
                // Instruments beyond those configured in the file copy their settings from the
                // first earlier subscribed instrument with the same symbol prefix, or else from
                // the first subscribed instrument.
                if ((this.iqFeedInstrumentsSubscribed).Count > (this.iqFeedDeltaDivergenceContractThreshold).Count)
                {
                    for (int j = (this.iqFeedDeltaDivergenceContractThreshold).Count; j < (this.iqFeedInstrumentsSubscribed).Count; j++)
                    {
                        // This assumes every symbol ends in a 3-character suffix. Only earlier
                        // instruments, which already have settings, are searched.
                        string currPrefix = this.iqFeedInstrumentsSubscribed[j].Substring(0, (this.iqFeedInstrumentsSubscribed[j].Length - 3)); //3: cut off "-1T"
                        int corrMatchIndex = -1;
                        // For example, "XYZ-1T" gives the prefix "XYZ", which is matched by the
                        // first earlier symbol starting with it.
                        for (int ik = 0; ik < j; ik++)
                        {
                            if ((this.iqFeedInstrumentsSubscribed)[ik].StartsWith(currPrefix) == true)
                            {
                                corrMatchIndex = ik;
                                break;
                            }
                        }
                        if (corrMatchIndex < 0)
                        {
                            corrMatchIndex = 0;
                        }
                        // Appends one entry to each list, copied from the match. If the file
                        // configured no instrument rows, index 0 doesn't exist, and the exception
                        // ends the reload.
                        iqFeedDisplayPriceDecimalsToRound.Add(iqFeedDisplayPriceDecimalsToRound[corrMatchIndex]);
                        iqFeedDisplayPriceFormat.Add(iqFeedDisplayPriceFormat[corrMatchIndex]);
                        this.iqFeedDeltaDivergenceContractThreshold.Add(this.iqFeedDeltaDivergenceContractThreshold[corrMatchIndex]);
                        this.iqFeedDeltaDivergenceTickCushion.Add(this.iqFeedDeltaDivergenceTickCushion[corrMatchIndex]);
                        this.iqFeedDeltaDivergenceSoundAlertOn.Add(this.iqFeedDeltaDivergenceSoundAlertOn[corrMatchIndex]);
                        this.iqFeedOnDeltaDivergenceMakeFormVisible.Add(this.iqFeedOnDeltaDivergenceMakeFormVisible[corrMatchIndex]);
                        this.iqFeedVolumeAtPriceContractThreshold.Add(this.iqFeedVolumeAtPriceContractThreshold[corrMatchIndex]);
                        this.iqFeedVolumeAtPriceSoundAlertOn.Add(this.iqFeedVolumeAtPriceSoundAlertOn[corrMatchIndex]);
                        this.iqFeedOrderFlowPressureAtPriceContractThreshold.Add(this.iqFeedOrderFlowPressureAtPriceContractThreshold[corrMatchIndex]);
                        this.iqFeedOrderFlowPressureSoundAlertOn.Add(this.iqFeedOrderFlowPressureSoundAlertOn[corrMatchIndex]);
                        this.iqFeedVolumeAtPriceFootprintColorChangeContractThreshold.Add(this.iqFeedVolumeAtPriceFootprintColorChangeContractThreshold[corrMatchIndex]);
                        this.iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Add(this.iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold[corrMatchIndex]);
                        // The new instrument's windows take the visibility flags of the matched
                        // instrument for each time frame.
                        for (int i = 0; i < (this.iqFeedTimeFramesInSeconds).Count; i++)
                        {
                            for (int ik = this.iqFeedCurrentTimeFrameForm[i][j].GetLowerBound(0); ik <= this.iqFeedCurrentTimeFrameForm[i][j].GetUpperBound(0); ik++)
                            {
                                if (!this.iqFeedCurrentTimeFrameForm[i][j][ik].IsDisposed)
                                {
                                    this.iqFeedCurrentTimeFrameForm[i][j][ik].Visible = (this.iqFeedCurrentTimeFrameFormVisible[i][corrMatchIndex]);
                                }
                            }
                        }
                    }
                }
                try
                {
                    // Logged only when the whole reload got this far without an exception.
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), "Update done...");
                }
                catch { }
            }
            catch (Exception ex5)
            {
                // A malformed number, or a section that runs past the end of the file, lands here.
                // The lists filled so far stay as they are.
                lockOnLists.EnterWriteLock();
                try
                {
                    this.iqFeedErrorMessages.Add(ex5.Source);
                    this.iqFeedErrorMessages.Add(ex5.StackTrace);
                    this.iqFeedErrorMessages.Add(ex5.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
        }
    }
}
