/*
 * Shows a market depth ladder: a fixed 30-row grid of prices one tick apart, falling from top to
 * bottom, with bid sizes in the left column and ask sizes in the right. Initialize must run first.
 * It stores the tick size and a csMarketDepth source, and builds gridPrices together with its
 * reverse map gridPricesToGridIndex. UpdateDisplayedPrices and RecenterGridPrices read those two
 * and rebuild them when the best valid ask drifts near an edge or leaves the ladder. Drawing walks
 * the ask list upward and the bid list downward from the best levels, writes sizes into looked-up
 * rows and clears the rest. Combo boxes set the depth shown and the recenter margin, the
 * instrument box raises InstrumentChanged, and a context menu recenters, toggles always-on-top and
 * sets column alignment.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TradingRelated;

#endregion

namespace DorvoTec
{
    /// <summary>
    /// Closing the window by hand only hides it, so one instance keeps its ladder, menu checks and
    /// combo settings between showings.
    /// </summary>
    public class frmMarketDepth : Form
    {
        #region Members
        private IContainer components;
        private DataGridView dataGridViewMarketDepth;
        private ComboBox cmbMarketDepthToShow;
        private Label label1;
        private ComboBox comboBoxRecenterIndex;
        private Label label2;
        private ComboBox comboBoxInstrument;
        private Label label3;
        /// <summary>
        /// BID, PRICE and ASK are reached by index 0, 1 and 2 everywhere else, so their order in
        /// Columns.AddRange must not change.
        /// </summary>
        private DataGridViewTextBoxColumn BID;
        private DataGridViewTextBoxColumn PRICE;
        private DataGridViewTextBoxColumn ASK;

        /// <summary>
        /// Price step between adjacent rows, set by Initialize. It must be non-zero: with zero
        /// every row gets the same price and the second Dictionary.Add throws.
        /// </summary>
        private double tickSize;
        /// <summary>
        /// Number of ladder rows; it drives the row height, the rows added in the constructor,
        /// centerAskIndex and indexFromTopToRecenter2.
        /// </summary>
        private int gridRowNumber = 30;
        /// <summary>
        /// Recenter margins: when the best valid ask sits at row indexFromTopToRecenter1 or above,
        /// or at row indexFromTopToRecenter2 or below, UpdateDisplayedPrices rebuilds the ladder.
        /// They are kept symmetric: with 30 rows and 5, the second is 30 - 5 - 1 = 24.
        /// </summary>
        private int indexFromTopToRecenter1;
        private int indexFromTopToRecenter2;
        /// <summary>
        /// Row where the best ask lands after any rebuild: 30 / 2 - 1 = 14, so row 0 holds the ask
        /// plus 14 ticks and row 29 holds the ask minus 15 ticks.
        /// </summary>
        private int centerAskIndex;
        /// <summary>
        /// Price levels written per side, counted from the best valid level; 1 to 10 from
        /// cmbMarketDepthToShow.
        /// </summary>
        private int maxDepthToDisplay;

        /// <summary>
        /// Digits passed to Math.Round after every add or subtract of tickSize. This stops repeated
        /// subtraction from building up binary error, so ladder prices stay usable as exact
        /// dictionary keys when matched against feed prices.
        /// </summary>
        private int decimalsToRound = 10;

        /// <summary>
        /// Price of each row by index, highest at row 0, each next row one tick lower;
        /// gridPricesToGridIndex is its exact inverse and the two are always rewritten together.
        /// </summary>
        private List<double> gridPrices;
        /// <summary>
        /// Maps a row price back to its row. Lookups need bit-exact double equality, so a feed
        /// price that is not exactly on the ladder is not found, and the indexer form throws
        /// KeyNotFoundException for it.
        /// </summary>
        private Dictionary<double, int> gridPricesToGridIndex;
        /// <summary>
        /// Depth source given to Initialize; Asks, AskSizes and AskValid, and Bids, BidSizes and
        /// BidValid, are read at matching indices, with asks walked as rising from index 0 and bids
        /// as falling.
        /// </summary>
        private csMarketDepth marketDepth;

        /// <summary>
        /// Private copy of the names given to SetInstruments.
        /// </summary>
        private List<string> instruments;
        /// <summary>
        /// Index last chosen in comboBoxInstrument. It starts at 0, SetInstruments restores it, and
        /// the selection handler compares against it so InstrumentChanged fires only on a real
        /// change.
        /// </summary>
        private int comboBoxInstrumentLastSelectedIndex;

        /// <summary>
        /// Three alignment variants of the grid's default cell style; the column-style menu assigns
        /// one of them as a column's DefaultCellStyle.
        /// </summary>
        private DataGridViewCellStyle styleLeft; //Left alignment
        private DataGridViewCellStyle styleRight; //Right alignment
        private DataGridViewCellStyle styleCenter; //Center alignment
        #endregion

        #region Constructor
        /// <summary>
        /// Sets up grid geometry, recenter defaults, the context menu and combo contents; prices
        /// only appear after Initialize.
        /// </summary>
        public frmMarketDepth()
        {
            this.InitializeComponent();
            
            // Set row height so no scroll bars appear
            int rowHeight = (int)System.Math.Round(dataGridViewMarketDepth.Size.Height / (double)(gridRowNumber + 1), 0);
            // Worked height: 533 / (30 + 1) = 17.19, rounded to 17 pixels, with the extra slot for
            // the header. Fixing both Height and MinimumHeight and turning off resizing keeps that
            // height.
            DataGridViewRow template = dataGridViewMarketDepth.RowTemplate;
            template.Height = rowHeight;
            template.MinimumHeight = rowHeight;
            template.Resizable = DataGridViewTriState.False;
            
            // Adds gridRowNumber - 1 rows; the price and size loops later address rows 0 through
            // gridRowNumber - 1.
            dataGridViewMarketDepth.Rows.Add(gridRowNumber - 1);
            // Defaults: recenter when the best ask reaches row 5 or row 24, and show 10 levels per
            // side.
            indexFromTopToRecenter1 = 5;
            indexFromTopToRecenter2 = gridRowNumber - indexFromTopToRecenter1 - 1;
            centerAskIndex = gridRowNumber / 2 - 1;
            maxDepthToDisplay = 10;

            // Items are later reached by position (0 recenter, 1 always on top, 2 column style),
            // so their order matters.
            ContextMenuStrip cMenu = new ContextMenuStrip();
            cMenu.Items.Add("Center Prices");
            cMenu.Items.Add("Always On Top");
            cMenu.Items.Add("Column Display Style");
 
            cMenu.Items[0].Click += new EventHandler(frmMarketDepthRecenterGridPrices_Click);
            cMenu.Items[1].Click += new EventHandler(frmMarketDepthAlwaysOnTop_Click);
            
            (cMenu.Items[2] as ToolStripMenuItem).DropDownItems.Add("BID LEFT");
            (cMenu.Items[2] as ToolStripMenuItem).DropDownItems.Add("BID CENTER");
            (cMenu.Items[2] as ToolStripMenuItem).DropDownItems.Add("BID RIGHT");
            (cMenu.Items[2] as ToolStripMenuItem).DropDownItems.Add("ASK LEFT");
            (cMenu.Items[2] as ToolStripMenuItem).DropDownItems.Add("ASK CENTER");
            (cMenu.Items[2] as ToolStripMenuItem).DropDownItems.Add("ASK RIGHT");

            // Sub-items 0 to 2 set the BID column and 3 to 5 the ASK column;
            // ColumnDisplayStyle_Click relies on this order and on each text's prefix and suffix.
            foreach (ToolStripMenuItem temp in (cMenu.Items[2] as ToolStripMenuItem).DropDownItems)
            {
                temp.Click += new EventHandler(ColumnDisplayStyle_Click);
            }
 
            this.ContextMenuStrip = cMenu;

            ((ToolStripMenuItem)(this.ContextMenuStrip.Items[2] as ToolStripMenuItem).DropDownItems[1]).Checked = true;
            ((ToolStripMenuItem)(this.ContextMenuStrip.Items[2] as ToolStripMenuItem).DropDownItems[4]).Checked = true;

            // Depth choices 1 to 10. Selecting index 9 fires
            // cmbMarketDepthToShow_SelectedIndexChanged, which sets maxDepthToDisplay to 9 + 1 =
            // 10.
            for (int i = 1; i <= 10; i++)
            {
                cmbMarketDepthToShow.Items.Add(i);
            }
            cmbMarketDepthToShow.SelectedIndex = maxDepthToDisplay - 1;
            
            // Margin choices 0 to 9. Selecting index 5 runs
            // comboBoxRecenterIndex_SelectedIndexChanged, which sets the margins to 5 and 24.
            for (int i = 0; i < 10; ++i)
            {
                comboBoxRecenterIndex.Items.Add(i);
            }
            comboBoxRecenterIndex.SelectedIndex = indexFromTopToRecenter1;
            
            // Don't allow maximize and don't allow form resize, only moving
            this.MaximizeBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            
            // Each variant copies the grid's default style, so it keeps the font and colours and
            // differs only in Alignment. All three columns start centered, matching the two
            // sub-items pre-checked above.
            styleCenter = new DataGridViewCellStyle(dataGridViewMarketDepth.DefaultCellStyle);
            styleCenter.Alignment = DataGridViewContentAlignment.MiddleCenter; 
            styleLeft = new DataGridViewCellStyle(dataGridViewMarketDepth.DefaultCellStyle);
            styleLeft.Alignment = DataGridViewContentAlignment.MiddleLeft; 
            styleRight = new DataGridViewCellStyle(dataGridViewMarketDepth.DefaultCellStyle);
            styleRight.Alignment = DataGridViewContentAlignment.MiddleRight;

            dataGridViewMarketDepth.Columns[0].DefaultCellStyle = styleCenter;
            dataGridViewMarketDepth.Columns[1].DefaultCellStyle = styleCenter;
            dataGridViewMarketDepth.Columns[2].DefaultCellStyle = styleCenter;
        }
        #endregion

        #region Handlers
        /// <summary>
        /// Handles the six alignment sub-items. The text prefix picks the column (ASK means column
        /// 2, anything else column 0) and the suffix picks the alignment. The clicked item is then
        /// checked and the other two in its group of three unchecked. Any exception is swallowed.
        /// </summary>
        private void ColumnDisplayStyle_Click(object sender, EventArgs e)
        {
           
            try
            {
                ToolStripMenuItem sendingItem = (ToolStripMenuItem)sender;
                int askBidSelector = 0; //0 = Bid, 2 = Ask
                int beginLoopAt = 0;

                // beginLoopAt chooses the group of three sub-items to update: 0 to 2 for BID, 3 to
                // 5 for ASK.
                if (sendingItem.Text.StartsWith("ASK"))
                {
                    askBidSelector = 2;
                    beginLoopAt = 3;
                }

                if (sendingItem.Text.EndsWith("LEFT"))
                {
                    dataGridViewMarketDepth.Columns[askBidSelector].DefaultCellStyle = styleLeft;
                }
                else if (sendingItem.Text.EndsWith("RIGHT"))
                {
                    dataGridViewMarketDepth.Columns[askBidSelector].DefaultCellStyle = styleRight;
                }
                
                if (sendingItem.Text.EndsWith("CENTER"))
                {
                    dataGridViewMarketDepth.Columns[askBidSelector].DefaultCellStyle = styleCenter;
                }

                sendingItem.Checked = true;

                // Siblings are matched by text, so sub-item texts must stay unique.
                for (int i = beginLoopAt; i < beginLoopAt + 3; i++)
                {
                    if ((this.ContextMenuStrip.Items[2] as ToolStripMenuItem).DropDownItems[i].Text != sendingItem.Text)
                    {
                        ((ToolStripMenuItem)(this.ContextMenuStrip.Items[2] as ToolStripMenuItem).DropDownItems[i]).Checked = false;
                    }
                    else
                    {
                        ((ToolStripMenuItem)(this.ContextMenuStrip.Items[2] as ToolStripMenuItem).DropDownItems[i]).Checked = true;
                    }
                }
            }
            catch
            {
                
            }
        
            
        }
        /// <summary>
        /// Forces a rebuild with the best valid ask at centerAskIndex, wherever it sits now.
        /// </summary>
        private void frmMarketDepthRecenterGridPrices_Click(object sender, EventArgs e)
        {
            this.RecenterGridPrices();
        }

        /// <summary>
        /// Flips the menu check and TopMost together, so the check mark shows the window state.
        /// </summary>
        private void frmMarketDepthAlwaysOnTop_Click(object sender, EventArgs e)
        {
            if (((ToolStripMenuItem)this.ContextMenuStrip.Items[1]).Checked == true)
            {
                ((ToolStripMenuItem)this.ContextMenuStrip.Items[1]).Checked = false;
                this.TopMost = false;
            }
            else
            {
                ((ToolStripMenuItem)this.ContextMenuStrip.Items[1]).Checked = true;
                this.TopMost = true;
            }
        }

        /// <summary>
        /// Only a user close becomes a hide; closes for other CloseReason values, such as
        /// application exit, go ahead. The form object survives and can be shown again with its
        /// state intact.
        /// </summary>
        private void frmMarketDepth_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    ((Form)sender).Visible = false;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Must run before any update: stores the tick size and depth source, then lays out the
        /// ladder. The top price is the best ask plus centerAskIndex ticks when Asks[0] is valid
        /// with a positive size, otherwise priceToCenter plus the same offset. Example: tick 0.25
        /// and best ask 100 give row 0 = 103.5, row 14 = 100 and row 29 = 96.25. Sizes are then
        /// drawn through UpdateDisplayedPrices.
        /// </summary>
        public void Initialize(double tickSize, double priceToCenter, csMarketDepth currentDepthState)
        {
            this.tickSize = tickSize;
            marketDepth = currentDepthState;
            
            // New collections on each call, so a repeated Initialize rebuilds the ladder instead
            // of adding to it.
            gridPrices = new List<double>(gridRowNumber);
            gridPricesToGridIndex = new Dictionary<double, int>(gridRowNumber);

            double currentPrice = System.Math.Round(priceToCenter + centerAskIndex * tickSize, this.decimalsToRound);

            // Only index 0 is checked; if the first ask is invalid or has no size, priceToCenter
            // is used even when later asks are valid.
            if (marketDepth.Asks.Count > 0 && marketDepth.AskSizes[0] > 0 && marketDepth.AskValid[0])
            {
                currentPrice = System.Math.Round(marketDepth.Asks[0] + centerAskIndex * tickSize, this.decimalsToRound);
            }

            for (int i = 0; i < gridRowNumber; ++i)
            {
                gridPrices.Add(currentPrice);
                gridPricesToGridIndex.Add(currentPrice, i);
                // Only the PRICE column is filled here; the BID and ASK columns are written by
                // UpdateDisplayedPrices.
                dataGridViewMarketDepth[1, i].Value = currentPrice;
                
                currentPrice = System.Math.Round(currentPrice - tickSize, this.decimalsToRound);
            }
            UpdateDisplayedPrices();
        }
        /// <summary>
        /// Replaces the instrument list, refills the combo box and reselects the last chosen index.
        /// That selection runs comboBoxInstrument_SelectedIndexChanged, but the index equals
        /// comboBoxInstrumentLastSelectedIndex, so no InstrumentChanged is raised. The list needs
        /// more than comboBoxInstrumentLastSelectedIndex entries, or setting SelectedIndex throws.
        /// </summary>
        public void SetInstruments(List<string> instrumentsSupplied)
        {
            instruments = new List<string>();
            instruments.AddRange(instrumentsSupplied);
            comboBoxInstrument.Items.Clear();

            for (int i = 0; i < instruments.Count; i++)
            {
                comboBoxInstrument.Items.Add(instruments[i]);
            }
            comboBoxInstrument.SelectedIndex = comboBoxInstrumentLastSelectedIndex;
        }
        /// <summary>
        /// Redraws sizes from marketDepth using only the first valid ask, since every path returns
        /// after it. If that ask is on the ladder and inside the margins, the ladder stays. If it
        /// is at or past a margin, or off the ladder, the ladder is rebuilt with it at
        /// centerAskIndex. Asks are then written upward from it and bids downward from the first
        /// valid bid, up to maxDepthToDisplay levels each, and the other cells in those columns are
        /// cleared. Nothing happens when marketDepth is null or has no valid ask.
        /// </summary>
        public void UpdateDisplayedPrices()
        {
            if (this.marketDepth != null && this.marketDepth.Asks.Count > 0)
            {
                // Scans for the first ask flagged valid; AskValid must be at least as long as
                // Asks.
                for (int a = 0; a < marketDepth.Asks.Count; a++)
                {
                    if (marketDepth.AskValid[a] == true)
                    {
                        // Look for the Ask price in gridPrices to find its index:
                        int previousRowIndex;

                        // Found case: previousRowIndex is the ask's current row. With margins 5
                        // and 24, row 10 keeps the ladder, while row 5 or row 25 triggers a
                        // rebuild.
                        if (gridPricesToGridIndex.TryGetValue(marketDepth.Asks[a], out previousRowIndex))
                        {
                            // If indexFromTopToRecenter1 <= previousRowIndex <= indexFromTopToRecenter2, don't recenter gridPrices
                            if (previousRowIndex <= indexFromTopToRecenter1 || previousRowIndex >= indexFromTopToRecenter2)
                            {
                                // Recenter gridPrices:
                                double currentPrice = System.Math.Round(marketDepth.Asks[a] + centerAskIndex * tickSize, decimalsToRound);
                                // Clearing first is required, or Dictionary.Add would throw on
                                // prices carried over from the old layout.
                                gridPricesToGridIndex.Clear();

                                for (int i = 0; i < gridRowNumber; i++)
                                {
                                    gridPrices[i] = currentPrice;
                                    gridPricesToGridIndex.Add(currentPrice, i);

                                    // Only prices are rewritten here; sizes left at shifted rows
                                    // are cleared or overwritten by the walks below.
                                    dataGridViewMarketDepth[1, i].Value = currentPrice;
                                    currentPrice = System.Math.Round(currentPrice - tickSize, decimalsToRound);
                                }

                                // After the rebuild the best ask sits at the center row by
                                // construction.
                                previousRowIndex = centerAskIndex;
                            }

                            // previousRowIndex now contains the index where the Ask price 'marketDepth.Asks[a]' is in gridPrices.

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Asks[a]:
                            double maxPriceToDisplay1 = 0.5 * tickSize
                                + System.Math.Min(marketDepth.Asks[a] + (maxDepthToDisplay - 1) * tickSize, gridPrices[0]);

                            // The upper cap is depth - 1 ticks above the best ask, or the top row
                            // if that is lower, plus half a tick so the >= test is not upset by
                            // rounding. Example: ask 100, tick 0.25 and depth 10 give min(102.25,
                            // 103.5) + 0.125 = 102.375, so asks up to 102.25 are shown. This loop
                            // first empties ask cells in every row below the best ask, where
                            // prices are lower.
                            for (int i = previousRowIndex + 1; i < gridRowNumber; ++i)
                            {
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Walks asks from the best one upward; rows fall as prices rise. A
                            // jump of more than one row clears the skipped rows, an adjacent row
                            // is written directly and the starting ask is written in its own row.
                            // A later ask at the same row as the last is not written, and a row
                            // greater than the last ends the walk.
                            for (int i = a; i < marketDepth.Asks.Count; i++)
                            {
                                if (marketDepth.Asks[i] >= maxPriceToDisplay1)
                                {
                                    break;
                                }
                                else if (marketDepth.AskValid[i] == true)
                                {
                                    // A valid ask below the cap whose price is not exactly on the
                                    // ladder makes this lookup throw KeyNotFoundException.
                                    int currentRowIndex = gridPricesToGridIndex[marketDepth.Asks[i]];

                                    if (currentRowIndex < previousRowIndex - 1)
                                    {
                                        for (int j = previousRowIndex - 1; j > currentRowIndex; --j)
                                        {
                                            dataGridViewMarketDepth[2, j].Value = null;
                                        }
                                        // Rows strictly between the last ask written and this one
                                        // have no ask at their prices, so they are emptied before
                                        // this size is written.
                                        dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];
                                    }
                                    else if (currentRowIndex == previousRowIndex - 1)
                                    {
                                        dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];
                                    }
                                    else if (currentRowIndex == previousRowIndex && i == a)
                                    {
                                        dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];
                                    }
                                    else if (currentRowIndex != previousRowIndex && currentRowIndex > previousRowIndex)
                                    {
                                        break;
                                    }

                                    // previousRowIndex ends as the row of the last ask written,
                                    // the highest price displayed.
                                    previousRowIndex = currentRowIndex;
                                }
                            }
                            // Delete sizes in rows having prices lower than marketDepth.Asks[0] + tickSize * 0.5:
                            for (int i = previousRowIndex - 1; i >= 0; --i)
                            {
                                // Empties ask cells above the last ask written, which are all
                                // prices beyond the displayed ask depth.
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Bids[0]:
                            for (int i = 0; i < marketDepth.Bids.Count; i++)
                            {
                                // Only the first valid bid starts the bid walk. If its price is on
                                // the ladder the bid column is redrawn and the loop breaks;
                                // otherwise the method returns at once and the bid column keeps
                                // its old sizes. With no valid bid the loop ends and the bid
                                // column is likewise left as it was.
                                if (marketDepth.BidValid[i] == true)
                                {
                                    // Time to display the new Bids
                                    double minPriceToDisplay1 = -0.5 * tickSize
                                        + Math.Max(marketDepth.Bids[i] - (maxDepthToDisplay - 1) * tickSize, gridPrices[gridPrices.Count - 1]);

                                    // If marketDepth.Bids[i] has been found in the first 30 prices of gridPrices
                                    if (gridPricesToGridIndex.TryGetValue(marketDepth.Bids[i], out previousRowIndex) == true)
                                    {
                                        // Delete sizes for the rows above previousRowIndex
                                        for (int j = 0; j < previousRowIndex; ++j)
                                        {
                                            // Rows above the best bid hold prices higher than any
                                            // bid, so their bid cells are emptied.
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }

                                        // Walks bids from the best one downward and stops at the
                                        // first at or below the lower cap: depth - 1 ticks under
                                        // the best bid, or the bottom row if that is higher, minus
                                        // half a tick. Example: bid 99.75, tick 0.25, depth 10 and
                                        // bottom row 96.25 give max(97.5, 96.25) - 0.125 = 97.375,
                                        // so bids down to 97.5 are written. Rows rise as prices
                                        // fall, so gaps are cleared, and a bid above the last
                                        // written row ends the walk.
                                        for (int j = i; j < marketDepth.Bids.Count; j++)
                                        {
                                            if (marketDepth.Bids[j] <= minPriceToDisplay1)
                                                break;
                                            if (marketDepth.BidValid[j] == true)
                                            {
                                                // A valid bid above the lower cap that is not
                                                // exactly on the ladder makes this lookup throw
                                                // KeyNotFoundException.
                                                int currentRowIndex = gridPricesToGridIndex[marketDepth.Bids[j]];

                                                if (currentRowIndex > previousRowIndex + 1)
                                                {
                                                    // Delete sizes for the rows between the previous displayed Bid & the current Bid
                                                    for (int k = previousRowIndex + 1; k < currentRowIndex; ++k)
                                                    {
                                                        dataGridViewMarketDepth[0, k].Value = null;
                                                    }
                                                    // Rows strictly between the previous bid and this
                                                    // one hold no bid, so they are emptied first.
                                                    dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];
                                                }
                                                else if (currentRowIndex == previousRowIndex + 1)
                                                {
                                                    dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];
                                                }
                                                else if (currentRowIndex == previousRowIndex && j == i)
                                                {
                                                    dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];
                                                }
                                                else if (currentRowIndex != previousRowIndex && currentRowIndex < previousRowIndex)
                                                {
                                                    break;
                                                }

                                                previousRowIndex = currentRowIndex;
                                            }
                                        }

                                        // Delete sizes for the rows below previousRowIndex
                                        for (int j = previousRowIndex + 1; j < gridRowNumber; ++j)
                                        {
                                            // Empties bid cells below the last bid written,
                                            // covering prices past the displayed depth.
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }
                                        // Leaves the bid scan; the return after the loop then ends
                                        // the method, so later asks in the outer loop are never
                                        // examined.
                                        break;
                                    }
                                    // Best valid bid is off the ladder: the bid column is left
                                    // untouched and the method stops.
                                    return;
                                }
                            }
                            return;
                        }
                        else
                        {
                            // Time to recenter prices:
                            double currentPrice = System.Math.Round(marketDepth.Asks[a] + centerAskIndex * tickSize, decimalsToRound);
                            // Not-found case: the best valid ask is off the ladder, either beyond
                            // its range or not exactly on one of its prices, so the ladder is
                            // always rebuilt around it. Building from the ask itself makes its
                            // price a key, so the lookups that follow find it.
                            gridPricesToGridIndex.Clear();
                            for (int i = 0; i < gridRowNumber; i++)
                            {
                                gridPrices[i] = currentPrice;
                                gridPricesToGridIndex.Add(currentPrice, i);

                                dataGridViewMarketDepth[1, i].Value = currentPrice;
                                currentPrice = System.Math.Round(currentPrice - tickSize, decimalsToRound);
                            }

                            previousRowIndex = centerAskIndex;

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Asks[a]:
                            double maxPriceToDisplay1 = 0.5 * tickSize
                                + Math.Min(marketDepth.Asks[a] + (maxDepthToDisplay - 1) * tickSize, gridPrices[0]);

                            // The ladder was just rebuilt around the best ask, so every row below
                            // centerAskIndex is under it and its ask cell is emptied.
                            for (int i = previousRowIndex + 1; i < gridRowNumber; ++i)
                            {
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Same upward walk and row rules as in the found case.
                            for (int i = a; i < marketDepth.Asks.Count; i++)
                            {
                                if (marketDepth.Asks[i] >= maxPriceToDisplay1)
                                {
                                    break;
                                }
                                else if (marketDepth.AskValid[i] == true)
                                {
                                    int currentRowIndex = gridPricesToGridIndex[marketDepth.Asks[i]];

                                    if (currentRowIndex < previousRowIndex - 1)
                                    {
                                        for (int j = previousRowIndex - 1; j > currentRowIndex; --j)
                                        {
                                            dataGridViewMarketDepth[2, j].Value = null;
                                        }
                                        dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];
                                    }
                                    else if (currentRowIndex == previousRowIndex - 1)
                                    {
                                        dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];
                                    }
                                    else if (currentRowIndex == previousRowIndex && i == a)
                                    {
                                        dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];
                                    }
                                    else if (currentRowIndex != previousRowIndex && currentRowIndex > previousRowIndex)
                                    {
                                        break;
                                    }

                                    previousRowIndex = currentRowIndex;
                                }
                            }
                            // Delete sizes in rows having prices lower than marketDepth.Asks[0] + tickSize * 0.5:
                            for (int i = previousRowIndex - 1; i >= 0; --i)
                            {
                                // Empties ask cells above the last ask written.
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Bids[0]:
                            for (int i = 0; i < marketDepth.Bids.Count; i++)
                            {
                                // Same first-valid-bid rule: the bid column is drawn if that bid
                                // is on the ladder and left as it was otherwise.
                                if (marketDepth.BidValid[i] == true)
                                {
                                    double minPriceToDisplay1 = -0.5 * tickSize
                                        + Math.Max(marketDepth.Bids[i] - (maxDepthToDisplay - 1) * tickSize, gridPrices[gridPrices.Count - 1]);
                                    
                                    // If marketDepth.Bids[i] has been found in the first 30 prices of gridPrices
                                    if (gridPricesToGridIndex.TryGetValue(marketDepth.Bids[i], out previousRowIndex) == true)
                                    {
                                        // Delete sizes for the rows above previousRowIndex
                                        for (int j = 0; j < previousRowIndex; ++j)
                                        {
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }

                                        for (int j = i; j < marketDepth.Bids.Count; j++)
                                        {
                                            if (marketDepth.Bids[j] <= minPriceToDisplay1)
                                                break;
                                            if (marketDepth.BidValid[j] == true)
                                            {
                                                int currentRowIndex = gridPricesToGridIndex[marketDepth.Bids[j]];

                                                if (currentRowIndex > previousRowIndex + 1)
                                                {
                                                    // Delete sizes for the rows between the previous displayed Bid & the current Bid
                                                    for (int k = previousRowIndex + 1; k < currentRowIndex; ++k)
                                                    {
                                                        dataGridViewMarketDepth[0, k].Value = null;
                                                    }
                                                    dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];
                                                }
                                                else if (currentRowIndex == previousRowIndex + 1)
                                                {
                                                    dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];
                                                }
                                                else if (currentRowIndex == previousRowIndex && j == i)
                                                {
                                                    dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];
                                                }
                                                else if (currentRowIndex != previousRowIndex && currentRowIndex < previousRowIndex)
                                                {
                                                    break;
                                                }

                                                previousRowIndex = currentRowIndex;
                                            }
                                        }

                                        // Delete sizes for the rows below previousRowIndex
                                        for (int j = previousRowIndex + 1; j < gridRowNumber; ++j)
                                        {
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }
                                        break;
                                    }
                                    return;
                                }
                            }
                            return;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Variant of UpdateDisplayedPrices with the same entry rules, the same recenter test and
        /// the same first-valid-bid rule. Its ask and bid walks skip the per-level validity check
        /// and the out-of-order break: every level inside the cap is looked up and its size written
        /// at its row. Each such level must therefore be exactly on the ladder, or the indexer
        /// throws.
        /// </summary>
        public void UpdateDisplayedPrices_Original()
        {
            if (this.marketDepth != null && this.marketDepth.Asks.Count > 0)
            {
                for (int a = 0; a < marketDepth.Asks.Count; a++)
                {
                    if (marketDepth.AskValid[a] == true)
                    {
                        // Look for the Ask price in gridPrices to find its index:
                        int previousRowIndex;

                        if (gridPricesToGridIndex.TryGetValue(marketDepth.Asks[a], out previousRowIndex) == true)
                        {
                            // If indexFromTopToRecenter1 <= previousRowIndex <= indexFromTopToRecenter2, don't recenter gridPrices
                            if (previousRowIndex <= indexFromTopToRecenter1 || previousRowIndex >= indexFromTopToRecenter2)
                            {
                                // Recenter gridPrices:
                                double currentPrice = System.Math.Round(marketDepth.Asks[a] + centerAskIndex * tickSize, decimalsToRound);
                                // Cleared first so the adds do not collide with keys from the old
                                // layout.
                                gridPricesToGridIndex.Clear();

                                for (int i = 0; i < gridRowNumber; i++)
                                {
                                    gridPrices[i] = currentPrice;
                                    gridPricesToGridIndex.Add(currentPrice, i);

                                    dataGridViewMarketDepth[1, i].Value = currentPrice;
                                    currentPrice = System.Math.Round(currentPrice - tickSize, decimalsToRound);
                                }
                            }

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Asks[a]:
                            double maxPriceToDisplay1 = 0.5 * tickSize
                                + System.Math.Min(marketDepth.Asks[a] + (maxDepthToDisplay - 1) * tickSize, gridPrices[0]);

                            for (int i = previousRowIndex + 1; i < gridRowNumber; ++i)
                            {
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Writes each ask below the upper cap at its looked-up row, entries
                            // flagged invalid included.
                            for (int i = a; i < marketDepth.Asks.Count; i++)
                            {
                                if (marketDepth.Asks[i] >= maxPriceToDisplay1) break;

                                int currentRowIndex = gridPricesToGridIndex[marketDepth.Asks[i]];

                                if (currentRowIndex > previousRowIndex + 1)
                                {
                                    for (int j = previousRowIndex + 1; j < currentRowIndex; ++j)
                                    {
                                        dataGridViewMarketDepth[2, i].Value = null;
                                    }
                                }

                                dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];

                                previousRowIndex = currentRowIndex;
                            }

                            // Delete sizes in rows having prices lower than marketDepth.Asks[0] + tickSize * 0.5:
                            for (int i = previousRowIndex - 1; i >= 0; --i)
                            {
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Bids[0]:
                            for (int i = 0; i < marketDepth.Bids.Count; i++)
                            {
                                // The first valid bid decides whether the bid column is drawn, as
                                // in UpdateDisplayedPrices.
                                if (marketDepth.BidValid[i] == true)
                                {
                                    double minPriceToDisplay1 = -0.5 * tickSize
                                        + System.Math.Max(marketDepth.Bids[i] - (maxDepthToDisplay - 1) * tickSize, gridPrices[gridPrices.Count - 1]);

                                    // If marketDepth.Bids[i] has been found in the first 30 prices of gridPrices
                                    if (gridPricesToGridIndex.TryGetValue(marketDepth.Bids[i], out previousRowIndex) == true)
                                    {
                                        // Delete sizes for the rows above previousRowIndex
                                        for (int j = 0; j < previousRowIndex; ++j)
                                        {
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }

                                        // Writes each bid above the lower cap at its row, without
                                        // a validity check.
                                        for (int j = i; j < marketDepth.Bids.Count; j++)
                                        {
                                            if (marketDepth.Bids[j] <= minPriceToDisplay1) break;

                                            int currentRowIndex = gridPricesToGridIndex[marketDepth.Bids[j]];

                                            if (currentRowIndex < previousRowIndex - 1)
                                            {
                                                for (int k = previousRowIndex - 1; k > currentRowIndex; --k)
                                                {
                                                    dataGridViewMarketDepth[0, j].Value = null;
                                                }
                                            }

                                            dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];

                                            previousRowIndex = currentRowIndex;
                                        }

                                        // Delete sizes for the rows below previousRowIndex
                                        for (int j = previousRowIndex + 1; j < gridRowNumber; ++j)
                                        {
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }
                                        break;
                                    }
                                    return;
                                }
                            }
                            return;
                        }
                        else
                        {
                            // Time to recenter prices:
                            double currentPrice = System.Math.Round(marketDepth.Asks[a] + centerAskIndex * tickSize, decimalsToRound);
                            // Off-ladder ask: the ladder is rebuilt around it and drawing starts
                            // from centerAskIndex.
                            gridPricesToGridIndex.Clear();
                            for (int i = 0; i < gridRowNumber; i++)
                            {
                                gridPrices[i] = currentPrice;
                                gridPricesToGridIndex.Add(currentPrice, i);

                                dataGridViewMarketDepth[1, i].Value = currentPrice;
                                currentPrice = System.Math.Round(currentPrice - tickSize, decimalsToRound);
                            }

                            previousRowIndex = centerAskIndex;

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Asks[a]:
                            double maxPriceToDisplay1 = 0.5 * tickSize
                                + Math.Min(marketDepth.Asks[a] + (maxDepthToDisplay - 1) * tickSize, gridPrices[0]);

                            for (int i = previousRowIndex + 1; i < gridRowNumber; ++i)
                            {
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            for (int i = a; i < marketDepth.Asks.Count; i++)
                            {
                                if (marketDepth.Asks[i] >= maxPriceToDisplay1) break;

                                int currentRowIndex = gridPricesToGridIndex[marketDepth.Asks[i]];

                                if (currentRowIndex > previousRowIndex + 1)
                                {
                                    for (int j = previousRowIndex + 1; j < currentRowIndex; ++j)
                                    {
                                        dataGridViewMarketDepth[2, i].Value = null;
                                    }
                                }

                                dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];

                                previousRowIndex = currentRowIndex;
                            }

                            // Delete sizes in rows having prices lower than marketDepth.Asks[0] + tickSize * 0.5:
                            for (int i = previousRowIndex - 1; i >= 0; --i)
                            {
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Bids[0]:
                            for (int i = 0; i < marketDepth.Bids.Count; i++)
                            {
                                if (marketDepth.BidValid[i] == true)
                                {
                                    double minPriceToDisplay1 = -0.5 * tickSize
                                        + Math.Max(marketDepth.Bids[i] - (maxDepthToDisplay - 1) * tickSize, gridPrices[gridPrices.Count - 1]);

                                    // If marketDepth.Bids[i] has been found in the first 30 prices of gridPrices
                                    if (gridPricesToGridIndex.TryGetValue(marketDepth.Bids[i], out previousRowIndex) == true)
                                    {
                                        // Delete sizes for the rows above previousRowIndex
                                        for (int j = 0; j < previousRowIndex; ++j)
                                        {
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }

                                        for (int j = i; j < marketDepth.Bids.Count; j++)
                                        {
                                            if (marketDepth.Bids[j] <= minPriceToDisplay1) break;

                                            int currentRowIndex = gridPricesToGridIndex[marketDepth.Bids[j]];

                                            if (currentRowIndex < previousRowIndex - 1)
                                            {
                                                for (int k = previousRowIndex - 1; k > currentRowIndex; --k)
                                                {
                                                    dataGridViewMarketDepth[0, j].Value = null;
                                                }
                                            }

                                            dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];

                                            previousRowIndex = currentRowIndex;
                                        }

                                        // Delete sizes for the rows below previousRowIndex
                                        for (int j = previousRowIndex + 1; j < gridRowNumber; ++j)
                                        {
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }
                                        break;
                                    }
                                    return;
                                }
                            }
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the ladder around the first valid ask at centerAskIndex whatever its current
        /// row, then redraws both size columns with the same caps and first-valid-bid rule as
        /// UpdateDisplayedPrices. Its walks write every level inside the cap without checking
        /// validity or order, and clear the rows skipped between writes. Before Initialize,
        /// marketDepth is null and the menu command does nothing.
        /// </summary>
        private void RecenterGridPrices()
        {
            if (this.marketDepth != null && this.marketDepth.Asks.Count > 0)
            {
                for (int a = 0; a < marketDepth.Asks.Count; a++)
                {
                    if (marketDepth.AskValid[a] == true)
                    {
                        int previousRowIndex;

                        {
                            // Time to recenter prices:
                            previousRowIndex = centerAskIndex;
                            double currentPrice = System.Math.Round(marketDepth.Asks[a] + centerAskIndex * tickSize, decimalsToRound);
                            // Cleared first so Dictionary.Add does not throw on prices kept from
                            // the old layout.
                            gridPricesToGridIndex.Clear();
                            for (int i = 0; i < gridRowNumber; i++)
                            {
                                gridPrices[i] = currentPrice;
                                gridPricesToGridIndex.Add(currentPrice, i);

                                dataGridViewMarketDepth[1, i].Value = currentPrice;
                                currentPrice = System.Math.Round(currentPrice - tickSize, decimalsToRound);
                            }

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Asks[a]:
                            double maxPriceToDisplay1 = 0.5 * tickSize
                                + System.Math.Min(marketDepth.Asks[a] + (maxDepthToDisplay - 1) * tickSize, gridPrices[0]);

                            // Ask cells below the center row are emptied; the walk then writes
                            // from the best ask upward.
                            for (int i = previousRowIndex + 1; i < gridRowNumber; ++i)
                            {
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // No validity or order check here, so every ask below the cap must be
                            // exactly on the ladder or the lookup throws.
                            for (int i = a; i < marketDepth.Asks.Count; i++)
                            {
                                if (marketDepth.Asks[i] >= maxPriceToDisplay1) break;

                                int currentRowIndex = gridPricesToGridIndex[marketDepth.Asks[i]];

                                if (currentRowIndex < previousRowIndex - 1)
                                {
                                    for (int j = previousRowIndex - 1; j > currentRowIndex; --j)
                                    {
                                        dataGridViewMarketDepth[2, j].Value = null;
                                    }
                                }

                                dataGridViewMarketDepth[2, currentRowIndex].Value = marketDepth.AskSizes[i];

                                previousRowIndex = currentRowIndex;
                            }

                            // Delete sizes in rows having prices lower than marketDepth.Asks[0] + tickSize * 0.5:
                            for (int i = previousRowIndex - 1; i >= 0; --i)
                            {
                                // Empties ask cells above the highest ask written.
                                dataGridViewMarketDepth[2, i].Value = null;
                            }

                            // Delete sizes in rows having prices higher than maxDepthToDisplay from marketDepth.Bids[0]:
                            for (int i = 0; i < marketDepth.Bids.Count; i++)
                            {
                                // The first valid bid starts the bid column; if it is off the
                                // ladder the method returns and the bid column keeps its old
                                // sizes.
                                if (marketDepth.BidValid[i] == true)
                                {
                                    double minPriceToDisplay1 = -0.5 * tickSize
                                        + Math.Max(marketDepth.Bids[i] - (maxDepthToDisplay - 1) * tickSize, gridPrices[gridPrices.Count - 1]);

                                    // If marketDepth.Bids[i] has been found in the first 30 prices of gridPrices
                                    if (gridPricesToGridIndex.TryGetValue(marketDepth.Bids[i], out previousRowIndex) == true)
                                    {
                                        // Delete sizes for the rows above previousRowIndex
                                        for (int j = 0; j < previousRowIndex; ++j)
                                        {
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }

                                        // Writes each bid above the lower cap and clears any rows
                                        // skipped since the last write.
                                        for (int j = i; j < marketDepth.Bids.Count; j++)
                                        {
                                            if (marketDepth.Bids[j] <= minPriceToDisplay1) break;

                                            int currentRowIndex = gridPricesToGridIndex[marketDepth.Bids[j]];

                                            if (currentRowIndex > previousRowIndex + 1)
                                            {
                                                for (int k = previousRowIndex + 1; k < currentRowIndex; ++k)
                                                {
                                                    dataGridViewMarketDepth[0, k].Value = null;
                                                }
                                            }

                                            dataGridViewMarketDepth[0, currentRowIndex].Value = marketDepth.BidSizes[j];

                                            previousRowIndex = currentRowIndex;
                                        }

                                        // Delete sizes for the rows below previousRowIndex
                                        for (int j = previousRowIndex + 1; j < gridRowNumber; ++j)
                                        {
                                            // Empties bid cells below the lowest bid written.
                                            dataGridViewMarketDepth[0, j].Value = null;
                                        }
                                        break;
                                    }
                                    return;
                                }
                            }
                            return;
                        }

                    }
                }
            }
        }
        #endregion
        #region Events

        /// <summary>
        /// Depth is index + 1, so the items 1 to 10 map directly. The new value is only used on the
        /// next UpdateDisplayedPrices or RecenterGridPrices call; the grid is not redrawn here.
        /// </summary>
        private void cmbMarketDepthToShow_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ComboBox sendingComboBox = (ComboBox)sender;

                maxDepthToDisplay = sendingComboBox.SelectedIndex + 1;
            }
            catch
            {
                
            }
            
        }

        /// <summary>
        /// Keeps the margins symmetric: index 3 gives 3 and 30 - 3 - 1 = 26. Index 0 gives 0 and
        /// 29, so UpdateDisplayedPrices rebuilds only when the best ask reaches the top or bottom
        /// row or leaves the ladder. Takes effect on the next update.
        /// </summary>
        private void comboBoxRecenterIndex_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ComboBox sendingComboBox = (ComboBox)sender;

                indexFromTopToRecenter1 = sendingComboBox.SelectedIndex;
                indexFromTopToRecenter2 = gridRowNumber - indexFromTopToRecenter1 - 1;
            }
            catch
            {
                
            }
            
           
        }

        /// <summary>
        /// Stores the new index before raising InstrumentChanged, so handlers reading
        /// ComboBoxInstrumentLastSelectedIndex see the new choice; picking the same index again
        /// raises nothing.
        /// </summary>
        private void comboBoxInstrument_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (((ComboBox)sender).SelectedIndex != this.comboBoxInstrumentLastSelectedIndex)
            {
                this.comboBoxInstrumentLastSelectedIndex = ((ComboBox)sender).SelectedIndex;
                this.OnInstrumentChanged(sender);
            }
        }
        /// <summary>
        /// Guards add and remove on the InstrumentChanged delegate, so subscribers on different
        /// threads do not lose each other's handlers.
        /// </summary>
        private readonly object eventLock = new object();

        
        public event EventHandler InstrumentChanged
        {
            add
            {
                lock (eventLock)
                {
                    this.instrumentChanged += value;
                }
            }
            remove
            {
                lock (eventLock)
                {
                    this.instrumentChanged -= value;
                }
            }
        }
        
        /// <summary>
        /// Backing delegate for InstrumentChanged; null while nothing is subscribed.
        /// </summary>
        private EventHandler instrumentChanged;
        
        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation. Handlers receive
        /// the combo box as sender and null EventArgs, so they must not read e.
        /// </summary>
        private void OnInstrumentChanged(object sender)
        {
            EventHandler handler = this.instrumentChanged;
            if (handler != null)
            {
                handler(sender, null);
            }
        }
        #endregion
        /// <summary>
        /// Read-only access to the last chosen instrument index, for callers handling
        /// InstrumentChanged.
        /// </summary>
        public int ComboBoxInstrumentLastSelectedIndex
        {
            get { return comboBoxInstrumentLastSelectedIndex; }
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Builds the controls: a 193 x 533 grid with no scroll bars, three Fill columns and three
        /// combo boxes with labels below. PRICE's fill weight of 140 against the default 100 gives
        /// it 140 / 340 of the width. The row height of 20 set here is replaced by the
        /// constructor's computed height. The SelectedIndexChanged and FormClosing handlers are
        /// wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMarketDepth));
            this.dataGridViewMarketDepth = new System.Windows.Forms.DataGridView();
            this.cmbMarketDepthToShow = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxRecenterIndex = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxInstrument = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.BID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PRICE = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ASK = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMarketDepth)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewMarketDepth
            // 
            this.dataGridViewMarketDepth.AllowUserToDeleteRows = false;
            this.dataGridViewMarketDepth.AllowUserToResizeColumns = false;
            this.dataGridViewMarketDepth.AllowUserToResizeRows = false;
            this.dataGridViewMarketDepth.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridViewMarketDepth.ColumnHeadersHeight = 20;
            this.dataGridViewMarketDepth.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.BID,
            this.PRICE,
            this.ASK});
            this.dataGridViewMarketDepth.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridViewMarketDepth.Location = new System.Drawing.Point(12, 1);
            this.dataGridViewMarketDepth.MultiSelect = false;
            this.dataGridViewMarketDepth.Name = "dataGridViewMarketDepth";
            this.dataGridViewMarketDepth.RowHeadersVisible = false;
            this.dataGridViewMarketDepth.RowTemplate.Height = 20;
            this.dataGridViewMarketDepth.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewMarketDepth.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridViewMarketDepth.Size = new System.Drawing.Size(193, 533);
            this.dataGridViewMarketDepth.TabIndex = 145;
            // 
            // cmbMarketDepthToShow
            // 
            this.cmbMarketDepthToShow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmbMarketDepthToShow.Location = new System.Drawing.Point(2, 562);
            this.cmbMarketDepthToShow.MaxDropDownItems = 10;
            this.cmbMarketDepthToShow.Name = "cmbMarketDepthToShow";
            this.cmbMarketDepthToShow.Size = new System.Drawing.Size(41, 21);
            this.cmbMarketDepthToShow.TabIndex = 146;
            this.cmbMarketDepthToShow.SelectedIndexChanged += new System.EventHandler(this.cmbMarketDepthToShow_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(-1, 537);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 16);
            this.label1.TabIndex = 147;
            this.label1.Text = "Depth";
            // 
            // comboBoxRecenterIndex
            // 
            this.comboBoxRecenterIndex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.comboBoxRecenterIndex.Location = new System.Drawing.Point(49, 562);
            this.comboBoxRecenterIndex.MaxDropDownItems = 10;
            this.comboBoxRecenterIndex.Name = "comboBoxRecenterIndex";
            this.comboBoxRecenterIndex.Size = new System.Drawing.Size(39, 21);
            this.comboBoxRecenterIndex.TabIndex = 148;
            this.comboBoxRecenterIndex.SelectedIndexChanged += new System.EventHandler(this.comboBoxRecenterIndex_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(45, 537);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 16);
            this.label2.TabIndex = 149;
            this.label2.Text = "RecenterIndex";
            // 
            // comboBoxInstrument
            // 
            this.comboBoxInstrument.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.comboBoxInstrument.Location = new System.Drawing.Point(135, 562);
            this.comboBoxInstrument.MaxDropDownItems = 10;
            this.comboBoxInstrument.Name = "comboBoxInstrument";
            this.comboBoxInstrument.Size = new System.Drawing.Size(70, 21);
            this.comboBoxInstrument.TabIndex = 150;
            this.comboBoxInstrument.SelectedIndexChanged += new System.EventHandler(this.comboBoxInstrument_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(135, 537);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 16);
            this.label3.TabIndex = 151;
            this.label3.Text = "Instrument";
            // 
            // BID
            // 
            this.BID.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.BID.HeaderText = "BID";
            this.BID.Name = "BID";
            this.BID.ReadOnly = true;
            this.BID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PRICE
            // 
            this.PRICE.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.PRICE.FillWeight = 140F;
            this.PRICE.HeaderText = "PRICE";
            this.PRICE.Name = "PRICE";
            this.PRICE.ReadOnly = true;
            // 
            // ASK
            // 
            this.ASK.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ASK.HeaderText = "ASK";
            this.ASK.Name = "ASK";
            this.ASK.ReadOnly = true;
            // 
            // frmMarketDepth
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(237, 585);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.comboBoxInstrument);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBoxRecenterIndex);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbMarketDepthToShow);
            this.Controls.Add(this.dataGridViewMarketDepth);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmMarketDepth";
            this.Text = "MarketDepth";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMarketDepth_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMarketDepth)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
