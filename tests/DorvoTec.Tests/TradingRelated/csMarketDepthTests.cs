using System;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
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

        // The IQFeed rows: a bid-only row adds a bid level by price, so the bid side is deeper than
        // the ask side when a two-sided row comes for that depth. The ask change alone still counts.
        [Fact]
        public void UpdateWithBothSidesAfterABidOnlyLevelFillsTheAskSide()
        {
            csMarketDepth book = new csMarketDepth();
            DateTime time = new DateTime(2015, 1, 5, 9, 30, 0);
            book.Update(new csLevel2Update(time, 0, 10.0, 10.5, 5, 6));
            book.Update(new csLevel2Update(time, 1, 9.5, 0, 7, 0));

            Assert.True(book.Update(new csLevel2Update(time, 1, 9.5, 11.0, 7, 8)));
            Assert.Equal(new[] { 10.5, 11.0 }, book.Asks);
            Assert.True(book.Update(new csLevel2Update(time, 1, 9.5, 11.25, 7, 8)));
        }

        // NinjaTrader's remove operation (2) shifts the deeper levels up and leaves no copy of the
        // last one.
        [Fact]
        public void UpdateOneSideRemoveDropsTheLastSlot()
        {
            csMarketDepth book = new csMarketDepth();
            DateTime time = new DateTime(2015, 1, 5, 9, 30, 0);
            for (byte depth = 0; depth < 3; depth++)
            {
                book.UpdateOneSide(new csLevel2UpdateOneSide(time, depth, 10.0 - depth * 0.5, 5 + depth, true, 0));
            }

            book.UpdateOneSide(new csLevel2UpdateOneSide(time, 0, 10.0, 0, true, 2));

            Assert.Equal(new[] { 9.5, 9.0 }, book.Bids.GetRange(0, 2));
            Assert.Equal(new[] { true, true, false }, book.BidValid);
        }
    }
}
