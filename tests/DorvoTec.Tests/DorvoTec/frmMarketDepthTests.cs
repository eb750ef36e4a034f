/*
 * Tests for the order-book ladder window: each builds a csMarketDepth by filling its parallel
 * price, size and valid lists for both sides, then runs Initialize with a tick size, a centre
 * price and the book, and reads the DataGridView cells back. The ladder's rows are fixed by the
 * centre price and the tick, so an expected price maps to a known row. The last test changes the
 * book after Initialize and expects the context-menu command to rebuild the sizes from it.
 */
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
                    // Maps each shown price to its row, so the checks need no row arithmetic; rows
                    // without a price are skipped. Exact double keys work because every price here
                    // is a multiple of 0.25, which binary floating point holds exactly.
                    Dictionary<double, int> rowOfPrice = new Dictionary<double, int>();
                    for (int row = 0; row < grid.Rows.Count; row++)
                    {
                        if (grid[1, row].Value != null)
                        {
                            rowOfPrice[(double)grid[1, row].Value] = row;
                        }
                    }
                    // Ask sizes go to column 2 and bid sizes to column 0, each on the row of its
                    // own price.
                    Assert.Equal(5, grid[2, rowOfPrice[100.25]].Value);
                    Assert.Equal(7, grid[2, rowOfPrice[100.5]].Value);
                    Assert.Equal(3, grid[0, rowOfPrice[100.0]].Value);
                    Assert.Equal(4, grid[0, rowOfPrice[99.75]].Value);
                }
            });
        }

        // Columns: 0 bid size, 1 price, 2 ask size. 30 rows, the centre ask on row 14, prices
        // falling one tick a row.
        private static void SetSide(List<double> prices, List<int> sizes, List<bool> valid, double[] newPrices, int[] newSizes)
        {
            // Each of the three lists is emptied before refilling, so the book holds only the new
            // levels and the lists keep the same length.
            prices.Clear();
            prices.AddRange(newPrices);
            sizes.Clear();
            sizes.AddRange(newSizes);
            valid.Clear();
            // Gives one true per price, marking every new level valid.
            valid.AddRange(new List<double>(newPrices).ConvertAll(price => true));
        }

        [Fact]
        public void InitializeShowsTheCentrePriceOnTheCentreRow()
        {
            RunOnSta(() =>
            {
                using (frmMarketDepth window = new frmMarketDepth())
                {
                    window.Initialize(0.25, 100, new csMarketDepth());

                    DataGridView grid = Find<DataGridView>(window, "dataGridViewMarketDepth");
                    // Row 0 is 14 rows above the centre row, so 100 + 14 x 0.25 = 103.5.
                    Assert.Equal(new object[] { 103.5, 100.0 }, new[] { grid[1, 0].Value, grid[1, 14].Value });
                }
            });
        }

        [Fact]
        public void CenterPricesClearsTheSizesOfLevelsThatLeftTheBook()
        {
            RunOnSta(() =>
            {
                csMarketDepth book = new csMarketDepth();
                SetSide(book.Asks, book.AskSizes, book.AskValid, new[] { 100.0, 100.5 }, new[] { 5, 7 });
                SetSide(book.Bids, book.BidSizes, book.BidValid, new[] { 99.75, 99.5, 99.0 }, new[] { 3, 2, 4 });
                using (frmMarketDepth window = new frmMarketDepth())
                {
                    window.Initialize(0.25, 100, book);
                    window.Show();
                    DataGridView grid = Find<DataGridView>(window, "dataGridViewMarketDepth");
                    // The 100.5 ask is two ticks above 100, so it lands on row 14 - 2 = 12; the
                    // 99.5 bid is two ticks below, on row 16.
                    Assert.Equal(7, grid[2, 12].Value);
                    Assert.Equal(2, grid[0, 16].Value);

                    // 100.5 and 99.5 leave the book; 100.75 joins it.
                    SetSide(book.Asks, book.AskSizes, book.AskValid, new[] { 100.0, 100.75 }, new[] { 5, 9 });
                    SetSide(book.Bids, book.BidSizes, book.BidValid, new[] { 99.75, 99.0 }, new[] { 3, 4 });
                    // Clicks the first item of the window's context menu, which redraws the ladder
                    // from the book as it is now.
                    window.ContextMenuStrip.Items[0].PerformClick();

                    // The 100.75 ask lands on row 11; rows 12 and 13 are emptied; 100.0 keeps its
                    // size on row 14.
                    Assert.Equal(new object[] { 9, null, null, 5 }, new[] { grid[2, 11].Value, grid[2, 12].Value, grid[2, 13].Value, grid[2, 14].Value });
                    Assert.Equal(new object[] { 3, null, null, 4 }, new[] { grid[0, 15].Value, grid[0, 16].Value, grid[0, 17].Value, grid[0, 18].Value });
                }
            });
        }
    }
}
