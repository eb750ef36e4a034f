using System.Collections.Generic;
using System.Windows.Forms;
using TradingRelated;
using Xunit;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.DorvoTec
{
    public class frmMarketDepthTests
    {
        [Fact]
        public void OrderBookWindowShowsTheLevelsOfItsBook()
        {
            RunOnSta(() =>
            {
                csMarketDepth book = new csMarketDepth();
                book.Asks.AddRange(new[] { 100.25, 100.5 });
                book.AskSizes.AddRange(new[] { 5, 7 });
                book.AskValid.AddRange(new[] { true, true });
                book.Bids.AddRange(new[] { 100.0, 99.75 });
                book.BidSizes.AddRange(new[] { 3, 4 });
                book.BidValid.AddRange(new[] { true, true });

                using (frmMarketDepth window = new frmMarketDepth())
                {
                    window.SetInstruments(new List<string> { "ESZ6" });
                    window.Initialize(0.25, 100.25, book);
                    window.Show();

                    // Columns: 0 bid size, 1 price, 2 ask size.
                    DataGridView grid = Find<DataGridView>(window, "dataGridViewMarketDepth");
                    Dictionary<double, int> rowOfPrice = new Dictionary<double, int>();
                    for (int row = 0; row < grid.Rows.Count; row++)
                    {
                        if (grid[1, row].Value != null)
                        {
                            rowOfPrice[(double)grid[1, row].Value] = row;
                        }
                    }
                    Assert.Equal(5, grid[2, rowOfPrice[100.25]].Value);
                    Assert.Equal(7, grid[2, rowOfPrice[100.5]].Value);
                    Assert.Equal(3, grid[0, rowOfPrice[100.0]].Value);
                    Assert.Equal(4, grid[0, rowOfPrice[99.75]].Value);
                }
            });
        }
    }
}
