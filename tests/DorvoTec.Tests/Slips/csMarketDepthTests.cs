using System;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.Slips
{
    public class csMarketDepthTests
    {
        [Fact]
        public void UpdateWithOneSidedQuotesKeepsTheLevelAtDepthTwo()
        {
            csMarketDepth book = new csMarketDepth();
            DateTime time = new DateTime(2015, 1, 5, 9, 30, 0);

            // A zero ask size marks a bid-only update.
            book.Update(new csLevel2Update(time, 0, 10.0, 0, 5, 0));
            book.Update(new csLevel2Update(time, 1, 9.5, 0, 6, 0));
            Assert.True(book.Update(new csLevel2Update(time, 2, 9.0, 0, 7, 0)));

            Assert.Equal(new[] { 10.0, 9.5, 9.0 }, book.Bids);
            Assert.Equal(new[] { 5, 6, 7 }, book.BidSizes);
        }
    }
}
