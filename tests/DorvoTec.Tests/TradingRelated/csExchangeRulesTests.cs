using System;
using System.Linq;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // The exchange rules as their callers use them: contract names for files and feeds, and symbol maps.
    [Collection("csUtilities folders")]
    public class csExchangeRulesTests
    {
        private static readonly DateTime day = new DateTime(2018, 11, 5);

        // frmTimeSeriesAnalysis: the live plot subscribes root + month code + year digit of the most
        // liquid contract; csDatabaseRelated reads the month back from a file's ticker extension.
        [Fact]
        public void NamesTheFrontContractAndReadsItsExtensionBack()
        {
            DateTime front = csExchangeRules.MostLiquidExpiryMonth("ES", day);

            Assert.Equal(new DateTime(2018, 12, 1), new DateTime(front.Year, front.Month, 1));
            Assert.Equal("Z8", csExchangeRules.DateToTickerExtension(front));
            Assert.Equal(12, csExchangeRules.TickerExtensionToDate("Z8", day).Month);
        }

        // The CME month letters, and a year digit read back in the decade around the reference date.
        [Fact]
        public void MonthCodesAndYearDigitsFollowTheCmeConvention()
        {
            Assert.Equal("FGHJKMNQUVXZ", string.Concat(Enumerable.Range(1, 12).Select(csExchangeRules.MonthToMonthCode)));
            DateTime march2020 = csExchangeRules.TickerExtensionToDate("H0", new DateTime(2019, 11, 5));
            Assert.Equal(new DateTime(2020, 3, 1), new DateTime(march2020.Year, march2020.Month, 1));
        }

        // Quarterly contracts: the n-th expiry counts from the front one, and days before the December
        // expiry the most liquid contract is already March.
        [Fact]
        public void CountsExpiriesAndRollsBeforeTheFrontExpires()
        {
            DateTime second = csExchangeRules.NthExpiryMonth("ES", day, 2);
            DateTime rolled = csExchangeRules.MostLiquidExpiryMonth("ES", new DateTime(2018, 12, 18));

            Assert.Equal(new DateTime(2019, 3, 1), new DateTime(second.Year, second.Month, 1));
            Assert.Equal(new DateTime(2019, 3, 1), new DateTime(rolled.Year, rolled.Month, 1));
        }

        // Run codes name futures by pit root and strip position (TY1, ED3), files and feeds by Globex
        // root and contract; IQFeed symbols carry a two-digit year, exchange tickers one digit, and
        // NinjaTrader writes "ES 12-18". Codes of no futures product keep their name.
        [Fact]
        public void MapsRunCodesFeedSymbolsAndPlatformNames()
        {
            csUtilities.iqFeedSymbolRootsToExchangeTickerRoots["@ES"] = "ES";
            csUtilities.exchangeTickerRootsToIqFeedSymbolRoots["ES"] = "@ES";
            try
            {
                Assert.Equal("ZN", csExchangeRules.AsaRunCodeToTickFilesRunCodeInitial("TY1"));
                Assert.Equal("TY", csExchangeRules.TickFilesRunCodesToASARunCodeInitials("ZN"));
                Assert.Equal("GEM9", csExchangeRules.AsaRunCodeToFullContractTicker("ED3", day));
                Assert.Equal("EURUSD", csExchangeRules.AsaRunCodeToFullContractTicker("EURUSD", day));
                Assert.Equal("ESZ8", csExchangeRules.GetExchangeTickerFromIQFeedSymbol("@ESZ18"));
                Assert.Equal("ES", csExchangeRules.GetExchangeTickerRootFromIQFeedSymbolRoot("@ES"));
                Assert.Equal("@ES", csExchangeRules.GetIQFeedSymbolRootFromExchangeTickerRoot("ES"));
                Assert.Equal("ES 12-18", csExchangeRules.GetNinjaTraderTickerFromExchangeTicker("ESZ8", new DateTime(2018, 12, 1)));
            }
            finally
            {
                csUtilities.iqFeedSymbolRootsToExchangeTickerRoots.Remove("@ES");
                csUtilities.exchangeTickerRootsToIqFeedSymbolRoots.Remove("ES");
            }
        }
    }
}
