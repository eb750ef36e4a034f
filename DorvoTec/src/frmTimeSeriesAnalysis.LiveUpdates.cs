/*
 * Drives the live charts of the time-series form. Feed threads queue level 1 and level 2 data,
 * either as raw text bytes or as bulk event batches. A UI timer drains those queues under their
 * lock objects. It then feeds level 2 data into the per-instrument order books and level 1 data
 * into per-time-frame state arrays, indexed [time frame][instrument], and into the open point of
 * the ZedGraph curves. Every few ticks the plotter rescales and repaints the visible plot forms,
 * caching window, price and volume bounds per plot so that most passes scan only new points. A
 * named pipe server waits for one client, starts an asynchronous read and unpauses the live plot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using TradingRelated;
using System.Drawing.Printing;
using ZedGraph;
using System.IO.Pipes;

namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {

        #region "TabPage8-Plots stream from external forms (e.g. IQFeedLevelIIFootPrint)"

        /// <summary>
        /// With rescalePane false this does nothing. For each time frame i and instrument j it
        /// derives one time window from plot 0, then sets the X, price (Y) and volume (Y2) axes of
        /// each open plot k and repaints it. Bounds for plot k are cached in
        /// iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k]: [0] window start, [1] last scanned
        /// X, [2] price low, [3] price high, [4] volume min and [5] volume max. Plot 3 of frame 0
        /// gets a narrower footprint layout; the other plots get prices above volumes.
        /// </summary>
        void HFFPlotIQFeedLiveMultipleGraphs(bool rescalePane)
        {
            try
            {
                if (rescalePane)
                {
                    // Per-instrument settings such as iqFeedShowNTimeFramePoints are flat arrays
                    // read at 3 * j + i, a stride of three entries per instrument.
                    for (int i = 0; i < iqFeedCurrentTimeFrameForm.Count; i++)
                    {
                        for (int j = 0; j < iqFeedCurrentTimeFrameForm[i].Count; j++)
                        {
                            // Reset for each instrument, so the bid and ask labels of (i, j) are
                            // placed at most once per pass, by the first plot in k order that is
                            // not the footprint.
                            bool priceLabelsPlaced = false;
                            // Every plot of this frame and instrument takes its window and last
                            // price from the first curve of plot 0. That curve must hold at least
                            // one point, because Points[0] and Points[NPts - 1] are read without a
                            // check. If it is empty, the throw lands in the outer catch and ends
                            // the whole pass.
                            CurveItem curveItem = iqFeedCurrentTimeFrameZedGraphControl[i][j][0].GraphPane.CurveList[0];
                            double windowStartX = curveItem.Points[0].X;
                            // At most the last N points are shown. For example, with 500 points
                            // and N of 120, the window starts at the X of point 380.
                            if (curveItem.NPts > iqFeedShowNTimeFramePoints[3 * j + i])
                            {
                                windowStartX = curveItem.Points[curveItem.NPts - iqFeedShowNTimeFramePoints[3 * j + i]].X;
                            }
                            // X values are OLE Automation dates, which count days, so they convert
                            // through FromOADate and ToOADate.
                            DateTime minDateTime = DateTime.FromOADate(windowStartX);
                            minDateTime = new DateTime(minDateTime.Year, minDateTime.Month, minDateTime.Day, minDateTime.Hour, minDateTime.Minute, 0);
                            // The start is rounded down to the whole minute and then to an even
                            // minute. For example, 10:37:45 becomes 10:37:00 and then 10:36:00.
                            while ((minDateTime.Minute % 2) != 0)
                            {
                                minDateTime = minDateTime.AddMinutes(-1);
                            }
                            windowStartX = minDateTime.ToOADate();
                            // The frame end is truncated to its minute. The right edge lies two
                            // minutes past it, and minimumXToUpdate, 2.5 minutes before it, marks
                            // where a partial repaint begins.
                            DateTime timeFrameEndMinute = new DateTime(iqFeedTimeFrameEnd[i].Year, iqFeedTimeFrameEnd[i].Month, iqFeedTimeFrameEnd[i].Day, iqFeedTimeFrameEnd[i].Hour, iqFeedTimeFrameEnd[i].Minute, 0);
                            double windowEndX = timeFrameEndMinute.AddMinutes(2).ToOADate();
                            double minimumXToUpdate = timeFrameEndMinute.AddMinutes(-2.5).ToOADate();
                            double lastPointX = curveItem.Points[curveItem.NPts - 1].X;
                            // Minutes become days by dividing by 1440; for example, 30 minutes is
                            // about 0.0208 days. The Math.Max below caps the window at that width,
                            // measured back from windowEndX.
                            double newXRange = iqFeedShowNTimeFrameMins[3 * j + i] / (24d * 60d);
                            windowStartX = Math.Max(windowStartX, windowEndX - newXRange);
                            // Adds a margin of 5% of the window width on the left and 10% on the
                            // right. A window 0.02 days wide gets 0.001 days before its start and
                            // 0.002 days after its end.
                            double axisMinX = windowStartX - 0.05 * (windowEndX - windowStartX);
                            double axisMaxX = windowEndX + 0.1 * (windowEndX - windowStartX);
                            // High and low both start from the last price, so the default band is
                            // centred on the last trade.
                            double rangeHigh = curveItem.Points[curveItem.NPts - 1].Y;
                            double rangeLow = curveItem.Points[curveItem.NPts - 1].Y;
                            double paddedHigh = rangeHigh + 5d * iqFeedInstrumentsTickSize[j];
                            double paddedLow = rangeLow - 5d * iqFeedInstrumentsTickSize[j];
                            // This band runs from 10 ticks below to 6 ticks above the last price.
                            // For example, with tick 0.25 and last price 100: high 101.25, low
                            // 98.75, so min is 97.5 and max is 101.5.
                            double minPrice = paddedHigh - 1.5 * (paddedHigh - paddedLow);
                            double maxPrice = paddedHigh + 0.1 * (paddedHigh - paddedLow);
                            // One plot form per k for this frame and instrument. Each form has its
                            // own ZedGraph control and its own slot in the bounds cache.
                            for (int k = 0; k < iqFeedCurrentTimeFrameForm[i][j].Length; k++)
                            {
                                // Disposed, hidden and minimized forms are skipped, so their
                                // cached bounds stay as they were until they are shown again.
                                if ((iqFeedCurrentTimeFrameForm[i][j][k].IsDisposed == false) && iqFeedCurrentTimeFrameForm[i][j][k].Visible && (iqFeedCurrentTimeFrameForm[i][j][k].WindowState != FormWindowState.Minimized))
                                {
                                    GraphPane graphPane = iqFeedCurrentTimeFrameZedGraphControl[i][j][k].GraphPane;
                                    bool fullRescan = false;
                                    bool axesRescaled = false;
                                    // These are the Y2 bounds used when no volume range can be
                                    // found, and the footprint plot keeps them.
                                    double y2AxisMin = -1d;
                                    double y2AxisMax = 4d;
                                    // The footprint plot: frame 0, plot index 3.
                                    if ((i == 0) && (k == 3))
                                    {
                                        //Update footPrint in most recent minutes
                                        minimumXToUpdate = timeFrameEndMinute.AddMinutes(-2.5).ToOADate();
                                        // The footprint shows iqFeedShowNMinutesFootprintHFF[j]
                                        // minutes. windowStartX, axisMinX and axisMaxX are
                                        // declared outside the k loop, so this narrowed window
                                        // also holds for any later plot k of the same instrument.
                                        newXRange = (iqFeedShowNMinutesFootprintHFF[j]) / (24d * 60d);
                                        windowStartX = Math.Max(windowStartX, windowEndX - newXRange);
                                        axisMinX = windowStartX - 0.05 * (windowEndX - windowStartX);
                                        axisMaxX = windowEndX + 0.1 * (windowEndX - windowStartX);
                                        rangeHigh = curveItem.Points[curveItem.NPts - 1].Y;
                                        rangeLow = curveItem.Points[curveItem.NPts - 1].Y;
                                        // This is the widest price band the scans keep. With tick
                                        // 0.25 and 10 footprint ticks, priceRange is 10.5 * 0.25 =
                                        // 2.625, and priceRangeMax adds 3 ticks to make 3.375.
                                        double priceRange = (0.5 + iqFeedShowMaxFootprintTicksHFF[j]) * iqFeedInstrumentsTickSize[j];
                                        double priceRangeMax = priceRange + 3d * iqFeedInstrumentsTickSize[j];
                                        double cachedWindowStartX = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][0];
                                        double cachedLastScannedX = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][1];
                                        double cachedRangeLow = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][2];
                                        double cachedRangeHigh = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][3];
                                        // A full rescan happens when the last price lies outside
                                        // the cached band, when the window start has moved, or
                                        // when the cached band has grown past priceRangeMax.
                                        if ((rangeLow > cachedRangeHigh) || (rangeHigh < cachedRangeLow) || (windowStartX != cachedWindowStartX) || ((cachedRangeHigh - cachedRangeLow) > priceRangeMax))
                                        {
                                            fullRescan = true;
                                        }
                                        else
                                        {
                                            // The incremental scan walks back from the point
                                            // before the last one. It stops at the first point
                                            // older than the X scanned last time, or as soon as
                                            // the band spans more than priceRange.
                                            for (int m = curveItem.NPts - 2; m >= 0; m--)
                                            {
                                                if (curveItem.Points[m].X < cachedLastScannedX)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    // The else works because high and low start equal,
                                                    // so a point can only push one of them out.
                                                    if (curveItem.Points[m].Y > rangeHigh)
                                                    {
                                                        rangeHigh = curveItem.Points[m].Y;
                                                    }
                                                    else if (curveItem.Points[m].Y < rangeLow)
                                                    {
                                                        rangeLow = curveItem.Points[m].Y;
                                                    }
                                                    if ((rangeHigh - rangeLow) > priceRange)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            // If the new points stay inside the cached band, that
                                            // band is kept, so the price axis holds still. The
                                            // band only grows, and a full rescan is what lets it
                                            // shrink.
                                            if ((rangeHigh > cachedRangeHigh) || (rangeLow < cachedRangeLow))
                                            {
                                                fullRescan = true;
                                            }
                                            else
                                            {
                                                rangeHigh = cachedRangeHigh;
                                                rangeLow = cachedRangeLow;
                                            }
                                        }
                                        if (fullRescan == true)
                                        {
                                            rangeHigh = curveItem.Points[curveItem.NPts - 1].Y;
                                            rangeLow = curveItem.Points[curveItem.NPts - 1].Y;
                                            // The full rescan grows the band outward from the last
                                            // price through points newer than windowStartX. It
                                            // stops once the band exceeds priceRange, so the
                                            // footprint is centred on the most recent prices
                                            // rather than on the whole window.
                                            for (int m = curveItem.NPts - 2; m >= 0; m--)
                                            {
                                                if (curveItem.Points[m].X <= windowStartX)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    if (curveItem.Points[m].Y > rangeHigh)
                                                    {
                                                        rangeHigh = curveItem.Points[m].Y;
                                                    }
                                                    else if (curveItem.Points[m].Y < rangeLow)
                                                    {
                                                        rangeLow = curveItem.Points[m].Y;
                                                    }
                                                    if ((rangeHigh - rangeLow) > priceRange)
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // The footprint stores the last point's X as scanned, so
                                        // the next incremental scan covers only points at or after
                                        // it.
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][0] = windowStartX;
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][1] = lastPointX;
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][2] = rangeLow;
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][3] = rangeHigh;
                                        // Pads the band by 2 ticks on each side. For example, low
                                        // 99.5 and high 101.0 with tick 0.25 give an axis from
                                        // 99.0 to 101.5.
                                        paddedHigh = rangeHigh + 2d * iqFeedInstrumentsTickSize[j];
                                        paddedLow = rangeLow - 2d * iqFeedInstrumentsTickSize[j];
                                        minPrice = paddedLow;
                                        maxPrice = paddedHigh;
                                    }
                                    else
                                    {
                                        // For these plots the partial repaint starts at the X
                                        // scanned on the previous call, so every point added since
                                        // then is redrawn.
                                        minimumXToUpdate = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][1];
                                        rangeHigh = curveItem.Points[curveItem.NPts - 1].Y;
                                        rangeLow = curveItem.Points[curveItem.NPts - 1].Y;
                                        double cachedWindowStartX = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][0];
                                        double cachedLastScannedX = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][1];
                                        double cachedRangeLow = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][2];
                                        double cachedRangeHigh = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][3];
                                        // This is the same test as the footprint's, but without a
                                        // width limit; here the band covers every price in the
                                        // window.
                                        if ((rangeHigh > cachedRangeHigh) || (rangeLow < cachedRangeLow) || (windowStartX != cachedWindowStartX))
                                        {
                                            fullRescan = true;
                                        }
                                        else
                                        {
                                            // This incremental scan has no width cap. It reads
                                            // points from the one before the last back to the
                                            // previously scanned X, inclusive.
                                            for (int m = curveItem.NPts - 2; m >= 0; m--)
                                            {
                                                if (curveItem.Points[m].X < cachedLastScannedX)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    if (curveItem.Points[m].Y > rangeHigh)
                                                    {
                                                        rangeHigh = curveItem.Points[m].Y;
                                                    }
                                                    else if (curveItem.Points[m].Y < rangeLow)
                                                    {
                                                        rangeLow = curveItem.Points[m].Y;
                                                    }
                                                }
                                            }
                                            if ((rangeHigh > cachedRangeHigh) || (rangeLow < cachedRangeLow))
                                            {
                                                fullRescan = true;
                                            }
                                            else
                                            {
                                                rangeHigh = cachedRangeHigh;
                                                rangeLow = cachedRangeLow;
                                            }
                                        }
                                        if (fullRescan == true)
                                        {
                                            rangeHigh = curveItem.Points[curveItem.NPts - 1].Y;
                                            rangeLow = curveItem.Points[curveItem.NPts - 1].Y;
                                            for (int m = curveItem.NPts - 2; m >= 0; m--)
                                            {
                                                if (curveItem.Points[m].X <= windowStartX)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    if (curveItem.Points[m].Y > rangeHigh)
                                                    {
                                                        rangeHigh = curveItem.Points[m].Y;
                                                    }
                                                    else if (curveItem.Points[m].Y < rangeLow)
                                                    {
                                                        rangeLow = curveItem.Points[m].Y;
                                                    }
                                                }
                                            }
                                        }
                                        // The second-to-last X is stored because the last point is
                                        // the open frame point, whose Y keeps changing. The next
                                        // call then re-reads everything from the previous closed
                                        // point on.
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][0] = windowStartX;
                                        // A curve with a single point has no second-to-last point,
                                        // so the last X is stored instead.
                                        if (curveItem.NPts > 1)
                                        {
                                            iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][1] = curveItem.Points[curveItem.NPts - 2].X;
                                        }
                                        else
                                        {
                                            iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][1] = lastPointX;
                                        }
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][2] = rangeLow;
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][3] = rangeHigh;
                                        // For example, with low 99, high 100 and tick 0.25:
                                        // paddedHigh is 101.25, paddedLow 97.75 and the span 3.5.
                                        // That gives a min of 101.25 - 5.25 = 96.0 and a max of
                                        // 101.25 + 0.35 = 101.6, leaving the lower part of the
                                        // pane free for volumes.
                                        paddedHigh = rangeHigh + 5d * iqFeedInstrumentsTickSize[j];
                                        paddedLow = rangeLow - 5d * iqFeedInstrumentsTickSize[j];
                                        minPrice = paddedHigh - 1.5 * (paddedHigh - paddedLow);
                                        maxPrice = paddedHigh + 0.1 * (paddedHigh - paddedLow);
                                        // The cached volume bounds from the last call. The search
                                        // values start at the infinities so that the first point
                                        // found sets both of them.
                                        double volMinDisplay = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][4];
                                        double volMaxDisplay = iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][5];
                                        double foundVolMax = double.NegativeInfinity;
                                        double foundVolMin = double.PositiveInfinity;
                                        if (fullRescan == false)
                                        {
                                            // Curve 0 holds prices and is left out. The others are
                                            // read as volume-type curves, and any with three
                                            // points or fewer is skipped.
                                            for (int l = 1; l < iqFeedCurrentTimeFrameZedGraphControl[i][j][k].GraphPane.CurveList.Count; l++)
                                            {
                                                CurveItem curveItemAux = iqFeedCurrentTimeFrameZedGraphControl[i][j][k].GraphPane.CurveList[l];
                                                if (curveItemAux.NPts > 3)
                                                {
                                                    // The scan starts at the last point, the open frame,
                                                    // because its volume keeps rising during the frame.
                                                    for (int m = curveItemAux.NPts - 1; m >= 0; m--)
                                                    {
                                                        if (curveItemAux.Points[m].X < cachedLastScannedX)
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            if (curveItemAux.Points[m].Y > foundVolMax)
                                                            {
                                                                foundVolMax = curveItemAux.Points[m].Y;
                                                            }
                                                            if (curveItemAux.Points[m].Y < foundVolMin)
                                                            {
                                                                foundVolMin = curveItemAux.Points[m].Y;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // The volume cache works like the price band: it stays
                                            // while new values fit inside it and only widens
                                            // through a full rescan.
                                            if ((foundVolMax > volMaxDisplay) || (foundVolMin < volMinDisplay))
                                            {
                                                fullRescan = true;
                                            }
                                            else
                                            {
                                                foundVolMax = volMaxDisplay;
                                                foundVolMin = volMinDisplay;
                                            }
                                        }
                                        // A full rescan reads every volume point newer than
                                        // windowStartX on every curve after the first.
                                        if (fullRescan == true)
                                        {
                                            foundVolMax = double.NegativeInfinity;
                                            foundVolMin = double.PositiveInfinity;
                                            for (int l = 1; l < iqFeedCurrentTimeFrameZedGraphControl[i][j][k].GraphPane.CurveList.Count; l++)
                                            {
                                                CurveItem curveItemAux = iqFeedCurrentTimeFrameZedGraphControl[i][j][k].GraphPane.CurveList[l];
                                                if (curveItemAux.NPts > 3)
                                                {
                                                    for (int m = curveItemAux.NPts - 1; m >= 0; m--)
                                                    {
                                                        if (curveItemAux.Points[m].X <= windowStartX)
                                                        {
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            if (curveItemAux.Points[m].Y > foundVolMax)
                                                            {
                                                                foundVolMax = curveItemAux.Points[m].Y;
                                                            }
                                                            if (curveItemAux.Points[m].Y < foundVolMin)
                                                            {
                                                                foundVolMin = curveItemAux.Points[m].Y;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // When no point was found, these stay infinite. On the
                                        // next call any value found then exceeds them, which
                                        // forces a full rescan.
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][4] = foundVolMin;
                                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][j][k][5] = foundVolMax;
                                        // For example, a volume min of 0 and max of 100 give Y2
                                        // from -20 to 280, so the volumes take roughly the bottom
                                        // 7% to 40% of the pane. The price layout puts the padded
                                        // price band at about 31% to 94% of the height. Infinite
                                        // or equal bounds keep the default -1 to 4.
                                        if ((foundVolMax != double.NegativeInfinity) && (foundVolMin != double.PositiveInfinity) && (foundVolMax != foundVolMin))
                                        {
                                            y2AxisMin = foundVolMin - 0.2 * (foundVolMax - foundVolMin);
                                            y2AxisMax = y2AxisMin + 3d * (foundVolMax - foundVolMin);
                                        }
                                    }
                                    // Axes are touched only when a value differs. An unchanged
                                    // scale keeps axesRescaled false and allows the cheaper
                                    // partial repaint.
                                    if ((axisMinX != graphPane.XAxis.Scale.Min) || (axisMaxX != graphPane.XAxis.Scale.Max) || (minPrice != graphPane.YAxis.Scale.Min) || (maxPrice != graphPane.YAxis.Scale.Max) || (y2AxisMin != graphPane.Y2Axis.Scale.Min) || (y2AxisMax != graphPane.Y2Axis.Scale.Max))
                                    {
                                        graphPane.XAxis.Scale.Min = axisMinX;
                                        graphPane.XAxis.Scale.Max = axisMaxX;
                                        graphPane.YAxis.Scale.Min = minPrice;
                                        graphPane.YAxis.Scale.Max = maxPrice;
                                        graphPane.Y2Axis.Scale.Min = y2AxisMin;
                                        graphPane.Y2Axis.Scale.Max = y2AxisMax;
                                        axesRescaled = true;
                                    }
                                    if (priceLabelsPlaced == false)
                                    {
                                        // The footprint never places the labels; a later plot of
                                        // the same (i, j) does.
                                        if ((i != 0) || (k != 3))
                                        {
                                            priceLabelsPlaced = true;
                                            //Display text objects for prices
                                            iqFeedDisplayedBidPriceTextObject[i][j].Location.X = lastPointX + 0.1 * (graphPane.XAxis.Scale.Max - lastPointX);
                                            iqFeedDisplayedAskPriceTextObject[i][j].Location.X = iqFeedDisplayedBidPriceTextObject[i][j].Location.X;
                                            // The bid label sits 2.5% of the Y span below the bid
                                            // and the ask label 5% above the bid label. For
                                            // example, with a span of 4.0 and a bid of 100, they
                                            // land at 99.9 and 100.1.
                                            iqFeedDisplayedBidPriceTextObject[i][j].Location.Y = iqFeedCurrentTimeFrameBestBid[0][j] - 0.025 * (graphPane.YAxis.Scale.Max - graphPane.YAxis.Scale.Min);
                                            iqFeedDisplayedBidPriceTextObject[i][j].Text = Math.Round(iqFeedCurrentTimeFrameBestBid[0][j], iqFeedDisplayPriceDecimalsToRound[j]).ToString(iqFeedDisplayPriceFormat[j]);
                                            iqFeedDisplayedAskPriceTextObject[i][j].Location.Y = iqFeedDisplayedBidPriceTextObject[i][j].Location.Y + (0.05) * (graphPane.YAxis.Scale.Max - graphPane.YAxis.Scale.Min);
                                            iqFeedDisplayedAskPriceTextObject[i][j].Text = Math.Round(iqFeedCurrentTimeFrameBestAsk[0][j], iqFeedDisplayPriceDecimalsToRound[j]).ToString(iqFeedDisplayPriceFormat[j]);
                                        }
                                    }
                                    // A change of scale needs AxisChange and a full repaint.
                                    // Otherwise only the part of the pane from minimumXToUpdate
                                    // rightward is repainted.
                                    if (axesRescaled == true)
                                    {
                                        iqFeedCurrentTimeFrameZedGraphControl[i][j][k].AxisChange();
                                        iqFeedCurrentTimeFrameZedGraphControl[i][j][k].Refresh();
                                    }
                                    else
                                    {
                                        // Rectangle is a struct, so this is a copy; the values set
                                        // below do not change the stored entry.
                                        Rectangle updateRect = iqFeedCurrentTimeFramePlotRectangleToUpdate[i][j][k];
                                        try
                                        {
                                            updateRect.X = (int)graphPane.Rect.X;
                                            updateRect.Y = (int)graphPane.Rect.Y;
                                            updateRect.Width = (int)graphPane.Rect.Width;
                                            updateRect.Height = (int)graphPane.Rect.Height;

                                            // Transform turns the X value into a pixel column. The
                                            // repaint starts there, but no further left than the
                                            // pane, and only when that X lies inside the axis.
                                            if (minimumXToUpdate > graphPane.XAxis.Scale.Min)
                                            {
                                                float pixPosOld = graphPane.XAxis.Scale.Transform(minimumXToUpdate);
                                                updateRect.X = (int)Math.Max(pixPosOld, (int)(graphPane.Rect.X));
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure while sizing the rectangle is logged, and
                                            // Invalidate below still runs with whatever had
                                            // already been set.
                                            lockOnLists.EnterWriteLock();
                                            try
                                            {
                                                iqFeedErrorMessages.Add(ex.Source);
                                                iqFeedErrorMessages.Add(ex.StackTrace);
                                                iqFeedErrorMessages.Add(ex.Message);
                                            }
                                            finally
                                            {
                                                lockOnLists.ExitWriteLock();
                                            }
                                        }
                                        // Invalidate marks the region, and Update paints it at
                                        // once instead of waiting for the message loop.
                                        iqFeedCurrentTimeFrameZedGraphControl[i][j][k].Invalidate(updateRect);
                                        iqFeedCurrentTimeFrameZedGraphControl[i][j][k].Update();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Each error adds three entries (source, stack trace and message) under the write
                // lock of lockOnLists. The rest of the pass is skipped, and the next timer tick
                // tries again.
                lockOnLists.EnterWriteLock();
                try
                {
                    iqFeedErrorMessages.Add(ex.Source);
                    iqFeedErrorMessages.Add(ex.StackTrace);
                    iqFeedErrorMessages.Add(ex.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// The live display's step, on the UI thread every m_download_frequency_Timer interval
        /// once Connect has built the plots: the batches that the feed threads queued are taken
        /// under their lock objects and the queues emptied, the level 2 batches go to the order
        /// books and the level 1 batches to the live plots, and every
        /// obfxLivePlotTimerTicksToRedraw ticks, unless Pause Live Plot is ticked, the charts
        /// are redrawn.
        /// </summary>
        void m_download_frequency_Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The byte lists hold the raw chunks one after another. The times and counts lists
                // hold one entry per chunk, the arrival time and the byte length, and must stay in
                // step.
                List<byte> level1BytesRead = new List<byte>(), level2BytesRead = new List<byte>();
                List<DateTime> level1TimesRead = new List<DateTime>(), level2TimesRead = new List<DateTime>();
                List<int> level1BytesReadCounts = new List<int>(), level2BytesReadCounts = new List<int>();
                // Each queue is copied and cleared while its lock is held, so the feed threads,
                // which add under the same lock objects, wait only for the copy. Parsing happens
                // after the lock is released. The level 2 lock is released before the level 1 lock
                // is taken.
                lock (iqFeedLevel2PlotLockObject)
                {
                    level2BytesRead.AddRange(iqFeedLevel2PlotBytesRead); iqFeedLevel2PlotBytesRead.Clear();
                    level2TimesRead.AddRange(iqFeedLevel2PlotTimesRead); iqFeedLevel2PlotTimesRead.Clear();
                    level2BytesReadCounts.AddRange(iqFeedLevel2PlotBytesReadCounts); iqFeedLevel2PlotBytesReadCounts.Clear();
                    if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
                    {
                        sierraLevel2UpdatesToProcess.AddRange(sierraLevel2PlotBytesRead); sierraLevel2PlotBytesRead.Clear();
                    }
                    if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
                    {
                        quareviaLevel2UpdatesToProcess.AddRange(quareviaLevel2PlotBytesRead); quareviaLevel2PlotBytesRead.Clear();
                    }
                }
                lock (iqFeedLevel1PlotLockObject)
                {
                    level1BytesRead.AddRange(iqFeedLevel1PlotBytesRead); iqFeedLevel1PlotBytesRead.Clear();
                    level1TimesRead.AddRange(iqFeedLevel1PlotTimesRead); iqFeedLevel1PlotTimesRead.Clear();
                    level1BytesReadCounts.AddRange(iqFeedLevel1PlotBytesReadCounts); iqFeedLevel1PlotBytesReadCounts.Clear();
                    if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
                    {
                        sierraLevel1UpdatesToProcess.AddRange(sierraLevel1PlotBytesRead); sierraLevel1PlotBytesRead.Clear();
                    }
                    if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
                    {
                        quareviaLevel1UpdatesToProcess.AddRange(quareviaLevel1PlotBytesRead); quareviaLevel1PlotBytesRead.Clear();
                    }
                }
                // The ids of the quotes are looked up in this thread's copy of the ticker lists,
                // which is renewed when a security definition has changed them.
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
                {
                    // The sierraIDToTicker and quareviaIDToTicker copies are used below without a
                    // lock. They are replaced only here, and only after the lock shows a change.
                    lock (sierraTickerFromIDLock)
                    {
                        if (sierraTickerFromIDChanged)
                        {
                            sierraIDToTicker = new List<string>(sierraTickerFromID);
                            sierraTickerFromIDChanged = false;
                        }
                    }
                }
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
                {
                    lock (quareviaTickerFromIDLock)
                    {
                        if (quareviaTickerFromIDChanged)
                        {
                            quareviaIDToTicker = new List<string>(quareviaTickerFromID);
                            quareviaTickerFromIDChanged = false;
                        }
                    }
                }

                // Depth is applied before ticks, and UpdateDisplayedPrices runs once after every
                // depth update of this tick; any exception it throws is ignored. The ForEach calls
                // pick the UpdatePlotDataWithMarketDepthData overload by the list's element type.
                HFFForEachQueuedLine(level2BytesRead, level2TimesRead, level2BytesReadCounts, UpdatePlotDataWithMarketDepthData);
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
                {
                    sierraLevel2UpdatesToProcess.ForEach(UpdatePlotDataWithMarketDepthData);
                    sierraLevel2UpdatesToProcess.Clear();
                }
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
                {
                    quareviaLevel2UpdatesToProcess.ForEach(UpdatePlotDataWithMarketDepthData);
                    quareviaLevel2UpdatesToProcess.Clear();
                }
                try
                {
                    iqFeedFormMarketDepth.UpdateDisplayedPrices();
                }
                catch
                {
                }

                // The level 1 updates are then applied in the order they were queued. Frame
                // rollovers happen inside UpdatePlotDataWithTickData as the timestamps pass each
                // frame's end.
                HFFForEachQueuedLine(level1BytesRead, level1TimesRead, level1BytesReadCounts, UpdatePlotDataWithTickData);
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.SierraChart)
                {
                    sierraLevel1UpdatesToProcess.ForEach(UpdatePlotDataWithTickData);
                    sierraLevel1UpdatesToProcess.Clear();
                }
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.QUAREVIA)
                {
                    quareviaLevel1UpdatesToProcess.ForEach(UpdatePlotDataWithTickData);
                    quareviaLevel1UpdatesToProcess.Clear();
                }

                // Redraws every obfxLivePlotTimerTicksToRedraw ticks. With a value of 4 and a 50
                // ms interval, for example, the charts are drawn every 200 ms while the data is
                // still processed on every tick.
                obfxLivePlotTimerTicksSinceRedraw++;
                if (obfxLivePlotTimerTicksSinceRedraw >= obfxLivePlotTimerTicksToRedraw)
                {
                    obfxLivePlotTimerTicksSinceRedraw = 0;
                    // With Pause Live Plot ticked, the counter still resets and the data keeps
                    // updating; only the drawing is skipped.
                    if (!checkBoxPauseLivePlot.Checked)
                    {
                        HFFPlotIQFeedLiveMultipleGraphs(true);
                    }
                }
            }
            catch (Exception ex)
            {
                lockOnLists.EnterWriteLock();
                try
                {
                    iqFeedErrorMessages.Add(ex.Source);
                    iqFeedErrorMessages.Add(ex.StackTrace);
                    iqFeedErrorMessages.Add(ex.Message);
                }
                finally
                {
                    lockOnLists.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Splits the queued IQFeed or NinjaTrader bytes back into the chunks they arrived in
        /// (bytesReadCounts) and hands each line of a chunk, with the chunk's arrival time, to
        /// update.
        /// </summary>
        void HFFForEachQueuedLine(List<byte> bytesRead, List<DateTime> timesRead, List<int> bytesReadCounts, Action<string, DateTime> update)
        {
            // Chunk i starts where the previous chunks end. For example, counts [5, 8] decode
            // bytes 0–4 and then bytes 5–12.
            byte[] bytes = bytesRead.ToArray();
            int offset = 0;
            for (int i = 0; i < bytesReadCounts.Count; i++)
            {
                // Each chunk is decoded as ASCII and split on endOfUpdateDelimiter. Empty pieces
                // are dropped, so a trailing delimiter does not produce a blank line. Every line
                // of chunk i gets timesRead[i].
                foreach (string line in ascii.GetString(bytes, offset, bytesReadCounts[i]).Split(endOfUpdateDelimiter, StringSplitOptions.RemoveEmptyEntries))
                {
                    update(line, timesRead[i]);
                }
                offset += bytesReadCounts[i];
            }
        }

        /// <summary>
        /// Applies one level 2 line to its instrument's book iqFeedCurrentDepth. NinjaTrader sends
        /// one side by depth: its ticker (two entries), B or A, the zero-based depth, price, size
        /// and the operation (csMarketDepth's codes: 0 insert, 1 update, 2 remove), so it goes
        /// through UpdateOneSide. IQFeed sends bid/ask rows by depth (symbol, MMID, where MD01 is
        /// depth 0, bid, ask, bid size, ask size), which go through Update. Other lines are left
        /// out.
        /// </summary>
        void UpdatePlotDataWithMarketDepthData(string line, DateTime time)
        {
            try
            {
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.NinjaTrader)
                {
                    // The ticker key is the first two entries joined with a space, matching the
                    // keys of ninjaTraderInstrumentToIndex.
                    string[] entries = line.Split(ninjaTraderEntriesDelimiter);
                    // Entries map as 3 depth, 4 price, 5 size and 6 operation. Any side other than
                    // "B" is taken as the ask.
                    csLevel2UpdateOneSide update = new csLevel2UpdateOneSide(time, Convert.ToByte(entries[3]), Convert.ToDouble(entries[4]), Convert.ToInt32(entries[5]), entries[2] == "B", Convert.ToByte(entries[6]));
                    iqFeedCurrentDepth[ninjaTraderInstrumentToIndex[entries[0] + " " + entries[1]]].UpdateOneSide(update);
                }
                else if (line.StartsWith(iqFeedLevel2Entry_1) || line.StartsWith(iqFeedLevel2Entry_2))
                {
                    string[] entries = line.Split(commaDelimiter);
                    if (entries.Length >= iqFeedLevel2PriceEntryLength)
                    {
                        // Entries map as 2 MMID, 3 bid, 4 ask, 5 bid size and 6 ask size; the book
                        // is found by the symbol in entry 1.
                        csLevel2Update update = new csLevel2Update(time, (byte)(Convert.ToInt32(entries[2].Substring(2)) - 1), Convert.ToDouble(entries[3]), Convert.ToDouble(entries[4]), Convert.ToInt32(entries[5]), Convert.ToInt32(entries[6]));
                        iqFeedCurrentDepth[iqFeedInstrumentToIndex[entries[1]]].Update(update);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies a Sierra Chart batch of depth levels, found by price, through UpdateOneSideSierra;
        /// a level of size 0 is removed.
        /// </summary>
        void UpdatePlotDataWithMarketDepthData(DTCProtocol.csBulkLevel2UpdateEventArgs e)
        {
            foreach (DTCProtocol.csQuote quote in e.Quotes)
            {
                try
                {
                    // Depth 0 is passed because UpdateOneSideSierra finds the level by price. A
                    // size of 0 becomes operation 2 (remove), and any other size becomes operation
                    // 0 (insert).
                    csLevel2UpdateOneSide update = new csLevel2UpdateOneSide(e.TimeStamp, 0, quote.Price, (int)quote.Size, quote.IsBidUpdate, (byte)(quote.Size == 0 ? 2 : 0));
                    // The symbol id indexes the copy refreshed in the timer tick. An unknown id
                    // throws, and the try around each quote drops only that quote.
                    iqFeedCurrentDepth[iqFeedInstrumentToIndex[sierraIDToTicker[(int)quote.SymbolId]]].UpdateOneSideSierra(update);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Applies a QUAREVIA batch of depth levels the same way as Sierra Chart's, with the
        /// gateway's integer prices turned into prices by the client.
        /// </summary>
        void UpdatePlotDataWithMarketDepthData(EvriFen.csBulkLevel2UpdateEventArgs e)
        {
            foreach (EvriFen.csQuote quote in e.Quotes)
            {
                try
                {
                    // The integer price is passed to getDoublePriceFromString as a string, along
                    // with the contract id.
                    csLevel2UpdateOneSide update = new csLevel2UpdateOneSide(e.TimeStamp, 0, quareviaClient.getDoublePriceFromString(quote.ContractId, quote.Price.ToString()), (int)quote.Size, quote.IsBidUpdate, (byte)(quote.Size == 0 ? 2 : 0));
                    iqFeedCurrentDepth[iqFeedInstrumentToIndex[quareviaIDToTicker[(int)quote.ContractId]]].UpdateOneSideSierra(update);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Applies one level 1 line. NinjaTrader sends its ticker (two entries), price, size and
        /// the trade, bid or ask entry. IQFeed sends the fields of S,SELECT UPDATE FIELDS, whose
        /// message contents (iqFeedLevel1BidAskTradeIndicatorIndex) tell a trade (most recent
        /// trade and its size) and a new bid or ask (with its size). A trade at or below the best
        /// bid before it was hit at the bid, any other lifted the ask.
        /// </summary>
        void UpdatePlotDataWithTickData(string line, DateTime time)
        {
            try
            {
                if (hffPlatformToConnectTo == HFFPlatformToConnectTo.NinjaTrader)
                {
                    string[] entries = line.Split(ninjaTraderEntriesDelimiter);
                    int index = ninjaTraderInstrumentToIndex[entries[0] + " " + entries[1]];
                    double price = Convert.ToDouble(entries[2]);
                    // A trade is hit at the bid when its price is at or below the best bid held
                    // for that instrument. For example, with a best bid of 100.25, a trade at
                    // 100.25 counts as at the bid and one at 100.50 as lifting the ask.
                    if (entries[4] == iqFeedTradeEntry)
                    {
                        UpdatePlotDataWithTickData(index, time, true, price <= iqFeedBestBid[index], price, Convert.ToDouble(entries[3]));
                    }
                    else if (entries[4] == iqFeedBidEntry || entries[4] == iqFeedAskEntry)
                    {
                        UpdatePlotDataWithTickData(index, time, false, entries[4] == iqFeedBidEntry, price, Convert.ToDouble(entries[3]));
                    }
                }
                else if (line.StartsWith(iqFeedPriceEntry + ","))
                {
                    string[] entries = line.Split(commaDelimiter);
                    if (entries.Length >= iqFeedLevel1PriceEntryLength)
                    {
                        int index = iqFeedInstrumentToIndex[entries[1]];
                        // The indicator field can name several events at once. The trade is
                        // applied first, so its side is judged against the bid held before this
                        // line's own bid change.
                        if (entries[iqFeedLevel1BidAskTradeIndicatorIndex].Contains(iqFeedTradeEntry))
                        {
                            double price = Convert.ToDouble(entries[2]);
                            UpdatePlotDataWithTickData(index, time, true, price <= iqFeedBestBid[index], price, Convert.ToDouble(entries[4]));
                        }
                        if (entries[iqFeedLevel1BidAskTradeIndicatorIndex].Contains(iqFeedBidEntry))
                        {
                            // Bid updates use entry 5 for the price and entry 7 for the size; the
                            // ask uses entries 6 and 8.
                            UpdatePlotDataWithTickData(index, time, false, true, Convert.ToDouble(entries[5]), Convert.ToDouble(entries[7]));
                        }
                        if (entries[iqFeedLevel1BidAskTradeIndicatorIndex].Contains(iqFeedAskEntry))
                        {
                            UpdatePlotDataWithTickData(index, time, false, false, Convert.ToDouble(entries[6]), Convert.ToDouble(entries[8]));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies a Sierra Chart batch: trades with the side they were at, and best bids and asks.
        /// </summary>
        void UpdatePlotDataWithTickData(DTCProtocol.csBulkLevel1UpdateEventArgs e)
        {
            foreach (DTCProtocol.csQuote quote in e.Quotes)
            {
                try
                {
                    // Sierra quotes say themselves whether they are trades and on which side, so
                    // IsBidUpdate is passed as the side for trades too.
                    UpdatePlotDataWithTickData(iqFeedInstrumentToIndex[sierraIDToTicker[(int)quote.SymbolId]], e.TimeStamp, quote.IsTrade, quote.IsBidUpdate, quote.Price, quote.Size);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Applies a QUAREVIA batch, with the gateway's integer prices turned into prices by the
        /// client. Its trades carry no side, so a trade at or below the best bid was at the bid.
        /// </summary>
        void UpdatePlotDataWithTickData(EvriFen.csBulkLevel1UpdateEventArgs e)
        {
            foreach (EvriFen.csQuote quote in e.Quotes)
            {
                try
                {
                    int index = iqFeedInstrumentToIndex[quareviaIDToTicker[(int)quote.ContractId]];
                    double price = quareviaClient.getDoublePriceFromString(quote.ContractId, quote.Price.ToString());
                    // A trade's side is judged against the best bid as it stood before this quote.
                    // For quotes, IsBidUpdate picks bid or ask.
                    UpdatePlotDataWithTickData(index, e.TimeStamp, quote.IsTrade, quote.IsTrade ? price <= iqFeedBestBid[index] : quote.IsBidUpdate, price, quote.Size);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Applies one level 1 update of instrument j, in every time frame. A time past the frame
        /// end closes the frame: the end moves on by the frame's seconds, every instrument's
        /// curves of that frame get the open point of the new frame, and points older than the
        /// instrument's hours to store are dropped. A trade adds its size to the frame's volume
        /// and to the volume at the bid (isBid) or at the ask, and moves the cumulative
        /// ask-minus-bid delta; a quote sets the best bid or ask and, for the bid/ask size window,
        /// its size.
        /// </summary>
        void UpdatePlotDataWithTickData(int j, DateTime time, bool isTrade, bool isBid, double price, double size)
        {
            // Quotes set the instrument's best bid or ask and size before the frames are updated,
            // so the open point written below already shows them.
            if (!isTrade && isBid)
            {
                iqFeedBestBid[j] = price;
                iqFeedSmallestTimeFrameBidSize[j] = size;
            }
            else if (!isTrade)
            {
                iqFeedBestAsk[j] = price;
                iqFeedSmallestTimeFrameAskSize[j] = size;
            }
            for (int i = 0; i < iqFeedTimeFramesInSeconds.Count; i++)
            {
                // A while, not an if, so a gap longer than one frame adds a point for each frame
                // passed. With 60-second frames, an end of 10:00:00 and an update at 10:02:30, the
                // end moves to 10:01, 10:02 and then 10:03, adding three points.
                while (time > iqFeedTimeFrameEnd[i])
                {
                    iqFeedTimeFrameEnd[i] = iqFeedTimeFrameEnd[i].AddSeconds(iqFeedTimeFramesInSeconds[i]);
                    for (int k = 0; k < iqFeedInstrumentsSubscribed.Count; k++)
                    {
                        // Frame counters reset for every instrument, not only j. The cumulative
                        // delta and the frame's best bid and ask carry over, so the new point
                        // starts at the previous prices.
                        iqFeedCurrentTimeFrameBidDelta[i][k] = 0.0;
                        iqFeedCurrentTimeFrameAskDelta[i][k] = 0.0;
                        iqFeedCurrentTimeFrameVolume[i][k] = 0.0;
                        iqFeedCurrentTimeFrameBidVolume[i][k] = 0.0;
                        // The cut-off is the new frame end minus that instrument's stored hours.
                        // For example, an end of 14:00 with 6 hours drops points before 08:00.
                        double oldestX = iqFeedTimeFrameEnd[i].AddHours(-iqFeedStoreNTimeFrameHoursOfDataPoints[3 * k + i]).ToOADate();
                        foreach (CurveItem curve in HFFLivePlotCurves(i, k))
                        {
                            IPointListEdit points = (IPointListEdit)curve.Points;
                            // The new point's X is the new frame end, and its Y values start at 0
                            // until HFFSetLivePlotOpenPoint fills them. The cast needs a curve
                            // whose point list can be edited.
                            points.Add(new PointPair(iqFeedTimeFrameEnd[i].ToOADate(), 0.0, 0.0));
                            // With a positive number of stored hours, the point just added lies
                            // after oldestX, so the loop stops there at the latest.
                            while (points[0].X < oldestX)
                            {
                                points.RemoveAt(0);
                            }
                        }
                        HFFSetLivePlotOpenPoint(i, k);
                    }
                }
                // For example, a 3-lot hit at the bid followed by a 5-lot lifting the ask leaves
                // volume 8, bid volume 3, bid delta 3 and ask delta 5, and moves the cumulative
                // delta by +2.
                if (isTrade)
                {
                    iqFeedCurrentTimeFrameVolume[i][j] += size;
                    if (isBid)
                    {
                        iqFeedCurrentTimeFrameBidDelta[i][j] += size;
                        iqFeedCurrentTimeFrameBidVolume[i][j] += size;
                        iqFeedCurrentTimeFrameCumulativeBidAskDelta[i][j] -= size;
                    }
                    else
                    {
                        iqFeedCurrentTimeFrameAskDelta[i][j] += size;
                        iqFeedCurrentTimeFrameCumulativeBidAskDelta[i][j] += size;
                    }
                }
                // These copies are made after any rollover, so the frame that is now open carries
                // the latest quotes.
                iqFeedCurrentTimeFrameBestBid[i][j] = iqFeedBestBid[j];
                iqFeedCurrentTimeFrameBestAsk[i][j] = iqFeedBestAsk[j];
                HFFSetLivePlotOpenPoint(i, j);
            }
        }

        /// <summary>
        /// The curves of instrument j in time frame i that get a point each frame: those made by
        /// HFFInitializeIQFeedLivePlot, with the bid and ask sizes in the first frame.
        /// </summary>
        List<CurveItem> HFFLivePlotCurves(int i, int j)
        {
            // The order of this list must match the values array in HFFSetLivePlotOpenPoint, which
            // is written to it by position.
            List<CurveItem> curves = new List<CurveItem>() { iqFeedCurrentTimeFrameBestBidPlot[i][j], iqFeedCurrentTimeFrameBidDeltaPlot[i][j], iqFeedCurrentTimeFrameAskDeltaPlot[i][j],
                iqFeedCurrentTimeFrameBidAskDeltaPlot[i][j][0], iqFeedCurrentTimeFrameBidAskDeltaPlot[i][j][1], iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[i][j],
                iqFeedCurrentTimeFrameVolumePlot[i][j], iqFeedCurrentTimeFrameBidVolumePlot[i][j] };
            // Only frame 0 also plots bid and ask sizes, which gives it 10 curves instead of 8.
            if (i == 0)
            {
                curves.Add(iqFeedSmallestTimeFrameBidSizePlot[j]);
                curves.Add(iqFeedSmallestTimeFrameAskSizePlot[j]);
            }
            return curves;
        }

        /// <summary>
        /// Writes the frame's values into the last (open) point of each curve of instrument j in
        /// time frame i: the green BidAskDelta bar holds a positive ask-minus-bid volume, the red
        /// one a negative one. The DummyBid and DummyAsk text objects show the current bid and ask.
        /// </summary>
        void HFFSetLivePlotOpenPoint(int i, int j)
        {
            // This is ask volume minus bid volume in the current frame. For example, an ask of 30
            // and a bid of 50 give -20, so the green bar gets 0 and the red bar -20.
            double bidAskDelta = iqFeedCurrentTimeFrameAskDelta[i][j] - iqFeedCurrentTimeFrameBidDelta[i][j];
            List<CurveItem> curves = HFFLivePlotCurves(i, j);
            double[] values = { iqFeedCurrentTimeFrameBestBid[i][j], iqFeedCurrentTimeFrameBidDelta[i][j], iqFeedCurrentTimeFrameAskDelta[i][j],
                Math.Max(0.0, bidAskDelta), Math.Min(0.0, bidAskDelta), iqFeedCurrentTimeFrameCumulativeBidAskDelta[i][j],
                iqFeedCurrentTimeFrameVolume[i][j], iqFeedCurrentTimeFrameBidVolume[i][j], iqFeedSmallestTimeFrameBidSize[j], iqFeedSmallestTimeFrameAskSize[j] };
            // There are 10 values. Frames other than 0 have 8 curves, so the two size values are
            // not used there.
            for (int k = 0; k < curves.Count; k++)
            {
                curves[k].Points[curves[k].NPts - 1].Y = values[k];
            }
            // The labels are rounded to the instrument's decimals and formatted with its format
            // string.
            iqFeedDisplayedBidPriceTextObject[i][j].Text = Math.Round(iqFeedCurrentTimeFrameBestBid[i][j], iqFeedDisplayPriceDecimalsToRound[j]).ToString(iqFeedDisplayPriceFormat[j]);
            iqFeedDisplayedAskPriceTextObject[i][j].Text = Math.Round(iqFeedCurrentTimeFrameBestAsk[i][j], iqFeedDisplayPriceDecimalsToRound[j]).ToString(iqFeedDisplayPriceFormat[j]);
        }

        #region "NamedPipeClient"

        /// <summary>
        /// Called for each connection attempt, it replaces any earlier server with a new one and
        /// waits for a client asynchronously. Progress is logged through Invoke onto the UI thread.
        /// Invoke throws once the form's handle is gone, and the empty catches keep a failed log
        /// from stopping the work.
        /// </summary>
        void HFFListenToPipeConnection()
        {
            try
            {
                this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "new connection atttempt..." });
            }
            catch { }

            // The earlier instance is disposed before a new one is created under the same pipe
            // name. A failure to dispose it is logged, and creation goes ahead anyway.
            if (hffPipeServerInstance != null)
            {
                try
                {
                    try
                    {
                        this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "disposing of an already used (and likely disconnected) pipe server instance..." });
                    }
                    catch { }
                    hffPipeServerInstance.Dispose();
                }
                catch (Exception e)
                {
                    string errorMsg = e.Message;
                    try
                    {
                        this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { errorMsg });
                    }
                    catch { }
                }
            }

            try
            {
                try
                {
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "creating new pipe server instance and waiting for connection..." });
                }
                catch { }

                try
                {
                    // Two-way byte stream with asynchronous options, allowing at most two server
                    // instances under hffPipeName.
                    hffPipeServerInstance = new NamedPipeServerStream(hffPipeName, PipeDirection.InOut, 2, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    // BeginWaitForConnection returns at once; HFFOnPipeClientConnection runs later
                    // when a client connects or the wait ends. The state object 0 is not read by
                    // the callback.
                    hffPipeServerInstance.BeginWaitForConnection(new AsyncCallback(HFFOnPipeClientConnection), 0);
                    // The attempt flag is set only after the server was created and the wait
                    // started without throwing.
                    hffConnectionToPlatformDataAttempted = true;
                    this.Invoke(new UpdateTextBoxHandler(UpdateTextBox), new object[] { textBoxHFFConnectionStatus, "Attempting connection..." });
                }
                catch (IOException e)
                {
                    string errorMsg = e.Message;
                    try
                    {
                        this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "hffPipeServerInstance-input output exception: " + errorMsg });
                    }
                    catch { }
                }
                catch (PlatformNotSupportedException e)
                {
                    string errorMsg = e.Message;
                    try
                    {
                        this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "hffPipeServerInstance-platform not supported exception: " + errorMsg });
                    }
                    catch { }
                }
                catch (Exception e)
                {
                    string errorMsg = e.Message;
                    try
                    {
                        this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "hffPipeServerInstance-exception: " + errorMsg });
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                string errorMsg = e.Message;
                try
                {
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { errorMsg });
                }
                catch { }
            }
        }

        /// <summary>
        /// Runs as the callback of the connection wait rather than on the UI thread, so every form
        /// change goes through Invoke.
        /// </summary>
        void HFFOnPipeClientConnection(IAsyncResult ar)
        {
            try
            {
                try
                {
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "OnPipeClientConnection..." });
                }
                catch { }

                if (ar.IsCompleted == true)
                {
                    // EndWaitForConnection completes the wait and throws if it failed, for example
                    // on a disposed server. The outer catch then logs it.
                    hffPipeServerInstance.EndWaitForConnection(ar);
                    if (hffPipeServerInstance.IsConnected == true)
                    {
                        // The read fills hffPipeServerInstanceBuffer, and HFFPipeDataArrival gets
                        // the result.
                        hffPipeServerInstance.BeginRead(hffPipeServerInstanceBuffer, 0, hffPipeServerInstanceBuffer.Length, new System.AsyncCallback(HFFPipeDataArrival), 0);
                        // On connection the live plot is unpaused, and the first item of
                        // tabPage8's context menu is kept in step with the check box.
                        this.Invoke((MethodInvoker)delegate
                        {
                            checkBoxPauseLivePlot.Checked = false;
                            ((ToolStripMenuItem)tabPage8.ContextMenuStrip.Items[0]).Checked = checkBoxPauseLivePlot.Checked;
                        });
                        this.Invoke(new UpdateTextBoxHandler(UpdateTextBox), new object[] { textBoxHFFConnectionStatus, "Connected" });
                        try
                        {
                            this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Connected..." });
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "OnPipeClientConnection-not connected" });
                        }
                        catch { }
                        // If the wait completed without a connection, only the status and the log
                        // change; no read is started.
                        this.Invoke(new UpdateTextBoxHandler(UpdateTextBox), new object[] { textBoxHFFConnectionStatus, "Disconnected-waiting for automatic reconnection." });
                    }
                }
                else
                {
                    try
                    {
                        this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "OnPipeClientConnection-async op not complete" });
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                string errorMsg = e.Message;
                try
                {
                    this.Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "failed-OnPipeClientConnection-" + errorMsg });
                }
                catch { }
            }
        }

        #endregion

        #endregion

    }
}
