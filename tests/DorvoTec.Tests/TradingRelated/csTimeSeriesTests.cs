using System;
using System.Collections.Generic;
using System.Linq;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // csTimeSeries load, filter, resample, range cut and bars, as the plot and the statistics classes use them.
    public class csTimeSeriesTests
    {
        private static readonly DateTime open = new DateTime(2018, 11, 5, 9, 30, 0);

        // A trade row as the tick readers make it: the quantity is the volume and goes to the bid side on a hit.
        private static csYieldData Trade(double seconds, double price, double quantity, csYieldData.HitTake side)
        {
            double bidVolume = side == csYieldData.HitTake.Hit ? quantity : 0;
            return new csYieldData("ESZ8", open.AddSeconds(seconds), 0, 0, 0, 0, price, quantity, quantity, bidVolume, quantity - bidVolume, side);
        }

        // A yield quote row as the rate series use them.
        private static csYieldData Quote(double seconds, double bidYield, double bidQuantity, double askYield)
        {
            return new csYieldData("ED3", open.AddSeconds(seconds), bidYield, bidQuantity, askYield, 10, 0, 0, 0, 0, 0, csYieldData.HitTake.Hit);
        }

        private static readonly List<csYieldData> trades = new List<csYieldData>
        {
            Trade(0.2, 100, 3, csYieldData.HitTake.Hit),
            Trade(1.5, 101, 2, csYieldData.HitTake.Take),
            Trade(3.5, 102, 1, csYieldData.HitTake.Hit),
        };

        // csPlot.LoadTickData: the day's trades resampled to one-second intervals, each with its own
        // last price and volumes, plus the volume at each price.
        [Fact]
        public void ResamplesTheDaysTradesToIntervals()
        {
            csTimeSeries series = new csTimeSeries();
            // A second load of the same series replaces the first one's volume totals.
            series.LoadUsingSuppliedData(trades);
            series.LoadUsingSuppliedData(trades);
            series.LoadedUsingTickFiles = true;

            csTimeSeries resampled = series.TransformFrequency(1);

            Assert.Equal(new DateTime[] { open.AddSeconds(1), open.AddSeconds(2), open.AddSeconds(3), open.AddSeconds(4) }, resampled.GetDateTimeColumn(false));
            Assert.Equal(new double[] { 100, 101, 101, 102 }, resampled.GetYieldDataColumn("LASTYIELD", false));
            Assert.Equal(new double[] { 3, 2, 0, 1 }, resampled.GetYieldDataColumn("VOLUME", false));
            Assert.Equal(new double[] { 3, 0, 0, 1 }, resampled.GetYieldDataColumn("BIDVOLUME", false));
            Assert.Equal(new double[] { 0, 2, 0, 0 }, resampled.GetYieldDataColumn("ASKVOLUME", false));
            Assert.Equal(new Dictionary<double, double> { { 100, 3 }, { 101, 2 }, { 102, 1 } }, resampled.PriceToVolume);
            Assert.Equal(new Dictionary<double, double> { { 101, 2 } }, resampled.TimeToPriceToAskVolume[open.AddMinutes(1)]);

            // A sub-second step, as the method's header recommends: each trade at its own grid time.
            csTimeSeries fine = series.TransformFrequency(0.05);
            double[] fineVolumes = fine.GetYieldDataColumn("VOLUME", false);
            Assert.Equal(open.AddSeconds(0.2), fine.GetDateTimeColumn(false)[0]);
            Assert.Equal(new[] { open.AddSeconds(0.2), open.AddSeconds(1.5), open.AddSeconds(3.5) }, fine.GetDateTimeColumn(false).Where((time, i) => fineVolumes[i] > 0));
        }

        // csDataStatistics: a range cut keeps both end times, and the callers' column names
        // ("lastYield", "Volume") give the columns.
        [Fact]
        public void CutsARangeAndGivesItsColumns()
        {
            csTimeSeries series = new csTimeSeries();
            series.LoadUsingSuppliedData(trades);

            csTimeSeries cut = series.SelectRangeSeries(open.AddSeconds(0.2), open.AddSeconds(1.5), false);

            Assert.Equal(new double[] { 100, 101 }, cut.GetYieldDataColumn("lastYield", false));
            Assert.Equal(new double[] { 3, 2 }, cut.GetYieldDataColumn("Volume", false));
            Assert.Equal(new double[] { open.AddSeconds(0.2).ToOADate(), open.AddSeconds(1.5).ToOADate() }, cut.GetDateColumnAsDoubles(false));
        }

        // csStatisticsMath.GetRateTimeSeries: quotes with the bid yield below the ask yield or no bid
        // quantity are dropped, and the rest is forward-filled on a 5-second grid.
        [Fact]
        public void FiltersQuotesAndForwardFillsThemOnAGrid()
        {
            csTimeSeries series = new csTimeSeries("ED3", open.Date, "bidYield");
            series.LoadUsingSuppliedData(new List<csYieldData> { Quote(0, 2.50, 5, 2.48), Quote(3, 2.47, 5, 2.49), Quote(6, 2.51, 0, 2.49), Quote(12, 2.52, 5, 2.50) });

            series.FilterXGreaterEqualThanY("bidYield", "askYield", false);
            series.Filter("bidQty", 0.0, true);
            csTimeSeries grid = series.TransformFrequency(5.0, true);

            Assert.Equal(new DateTime[] { open, open.AddSeconds(5), open.AddSeconds(10), open.AddSeconds(15) }, grid.GetDateTimeColumn(false));
            Assert.Equal(new double[] { 2.50, 2.50, 2.50, 2.52 }, grid.GetYieldDataColumn("BIDYIELD", false));
        }

        // One-minute bars (csStatisticsMath.GetOneMinuteOHLCDataFromTickData): a trade on the minute opens
        // the next bar, and a minute without trades has no bar.
        [Fact]
        public void BuildsMinuteBarsFromTrades()
        {
            List<csYieldData> ticks = new List<csYieldData>
            {
                Trade(10, 100, 1, csYieldData.HitTake.Hit), Trade(50, 102, 1, csYieldData.HitTake.Hit),
                Trade(60, 99, 1, csYieldData.HitTake.Hit), Trade(90, 101, 1, csYieldData.HitTake.Hit),
                Trade(245, 103, 1, csYieldData.HitTake.Hit),
            };

            List<csOHLCData> bars = new csStatisticsMath().GetOneMinuteOHLCDataFromTickData(ticks);

            Assert.Equal(new DateTime[] { open, open.AddMinutes(1), open.AddMinutes(4) }, bars.Select(b => b.StartTime).ToArray());
            Assert.Equal(open.AddMinutes(5), bars[2].EndTime);
            Assert.Equal(new double[] { 100, 102, 100, 102 }, new double[] { bars[0].Open, bars[0].High, bars[0].Low, bars[0].Close });
            Assert.Equal(new double[] { 99, 101, 99, 101 }, new double[] { bars[1].Open, bars[1].High, bars[1].Low, bars[1].Close });
        }
    }
}
