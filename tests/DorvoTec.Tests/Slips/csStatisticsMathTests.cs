using System;
using System.Collections.Generic;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.Slips
{
    public class csStatisticsMathTests
    {
        private csStatisticsMath math = new csStatisticsMath();

        [Fact]
        public void OutlierIndicesFindsASpikeInTheLastPairOfJumps()
        {
            Assert.Equal(new List<int> { 2 }, math.OutlierIndices(new double[] { 1, 1, 10, 1, 1 }, 5.0, 1));
        }

        [Fact]
        public void GetDaysListWithWeekdaysOnlyKeepsTheDaysBeforeTheFirstMonday()
        {
            // Wednesday 5 March 2014 to Monday 10 March 2014.
            List<DateTime> days = math.GetDaysList(new DateTime(2014, 3, 5), new DateTime(2014, 3, 10), true);
            Assert.Equal(new[] { 5, 6, 7, 10 }, days.ConvertAll(d => d.Day));
            days = math.GetDaysList(new DateTime(2014, 3, 5), new DateTime(2014, 3, 10), true, false);
            Assert.Equal(new[] { 5, 6, 7, 10 }, days.ConvertAll(d => d.Day));
        }
    }
}
