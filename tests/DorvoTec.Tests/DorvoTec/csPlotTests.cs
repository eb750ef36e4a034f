using System;
using System.Collections;
using System.Linq;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.DorvoTec
{
    // csPlot.Load: a formula over the series S1, evaluated on the series' times.
    public class csPlotTests
    {
        // S1[k-1] - S1[k+1] on S1 = 2700, 2701, 2703, 2706 at 09:00 to 09:03: each point is
        // S1[i] - S1[i + 2], at the time of its unshifted value, i + 1.
        [Fact]
        public void FormulaWithANegativeAndAPositiveShiftPlotsEachValueAtItsUnshiftedTime()
        {
            DateTime nine = new DateTime(2027, 3, 1, 9, 0, 0);
            csTimeSeries series = new csTimeSeries("ES", nine.Date, "bidYield");
            series.LoadUsingSuppliedData(new[] { 2700.0, 2701, 2703, 2706 }.Select((bid, minute) => new csYieldData("ES", nine.AddMinutes(minute), bid, 1, bid + 1, 1, 0, 0, 0, 0, 0, csYieldData.HitTake.Hit)).ToList());
            csPlot plot = new csPlot("S1[k-1] - S1[k+1]", 0, "spread", new ArrayList { series }, new[] { "ES" }, new[] { "bidYield" });

            Assert.True(plot.Load());

            Assert.Equal(new[] { -3.0, -5 }, plot.prop_y_values);
            Assert.Equal(new[] { nine.AddMinutes(1).ToOADate(), nine.AddMinutes(2).ToOADate() }, plot.prop_x_values);
        }
    }
}
