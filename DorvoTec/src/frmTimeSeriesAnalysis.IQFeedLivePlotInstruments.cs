/*
 * Adds instruments to the live plot at runtime. It reads candidate symbols from a file, drops any
 * that are not watched, already plotted or repeated, and pairs each remaining symbol with an
 * already subscribed instrument whose symbol shares its root. That instrument acts as a template.
 * Every per-instrument list then gets one new element: settings are copied from the template, and
 * runtime counters start at zero. Then, for each time frame, the method builds the plot series and
 * the chart windows. The first phase only reads shared state, so an early return leaves every list
 * unchanged. The second phase depends on all parallel lists staying index-aligned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using ZedGraph;

using DataAccess;
using TradingRelated;

namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : System.Windows.Forms.Form
    {
        private void AddInstrumentsToIQFeedLivePlot()
        {
            // Any exception in either phase ends here in the outer catch, which logs it. Elements
            // already appended to the shared lists before the throw stay in place; nothing is
            // rolled back.
            try
            {
                // These two lists run in parallel. Entry n of tickerCopiedFromIndex is the index,
                // in iqFeedInstrumentsSubscribed, of the template instrument for newTickers[n].
                List<string> newTickers = new List<string>();
                List<int> tickerCopiedFromIndex = new List<int>();

                // This count is taken before anything is appended. Because new instruments are
                // appended in order, the one at position j of newTickers ends up at index
                // numberOfTickersSubscribed + j. With 5 instruments already subscribed and 2 new
                // ones, the new indices are 5 and 6.
                int numberOfTickersSubscribed = iqFeedInstrumentsSubscribed.Count;

                // This list is filled in the first append loop and read by position in the
                // per-time-frame loop.
                List<string> exchangeTickersForSymbols = new List<string>();
                // ReadFile returns a list of strings, and each entry is treated as one candidate
                // symbol.
                List<string> readInSymbolsToAdd = csIO.ReadFile(csUtilities.iqFeedSymbolsToAddToLivePlotFilePath);
                List<string> symbolsToAdd = new List<string>();
                for (int i = 0; i < readInSymbolsToAdd.Count; i++)
                {
                    // An entry is skipped if it contains "//" anywhere or has length zero before
                    // trimming. An entry of only spaces passes this test and is added as an empty
                    // string after Trim.
                    if (readInSymbolsToAdd[i].Contains("//") || readInSymbolsToAdd[i].Length == 0)
                    {
                        continue;
                    }
                    else
                    {
                        // Trimming removes surrounding whitespace so the symbol compares equal to
                        // the entries in the watch and subscription lists.
                        symbolsToAdd.Add(readInSymbolsToAdd[i].Trim());
                    }
                }
                // Each symbol ends in one of four outcomes. It is rejected as unwatched, rejected
                // as already plotted, queued with a template, or rejected for lack of a template.
                // Only queued symbols change shared state, and that happens later.
                for (int i = 0; i < symbolsToAdd.Count; i++)
                {
                    // A symbol must already be in the level 1 watch list. Only watched symbols can
                    // be added here.
                    if (!(iqFeedLevel1SymbolsToWatch.Contains(symbolsToAdd[i])))
                    {
                        try
                        {
                            // Invoke runs UpdateListBoxLogs on the thread that owns the form's
                            // handle and waits for it. If Invoke throws, the catch still skips the
                            // symbol, so a logging failure never changes which symbols are
                            // accepted.
                            Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Symbol " + symbolsToAdd[i] + " is not being watched-can't add it to live plot" });
                            continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else if (iqFeedInstrumentsSubscribed.Contains(symbolsToAdd[i]) || newTickers.Contains(symbolsToAdd[i]))
                    {
                        // This branch also catches symbols repeated within the file. The second
                        // occurrence is found in newTickers and logged as already plotted, so it
                        // cannot be queued twice.
                        try
                        {
                            Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Symbol " + symbolsToAdd[i] + " is already being plotted live..." });
                            continue;
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // The root is the symbol minus its last three characters. For example,
                        // "XYZ123" gives "XYZ". A non-empty symbol shorter than three characters
                        // makes Substring throw here, and the outer catch ends the whole method
                        // before any list is changed.
                        string symbolToLookup = symbolsToAdd[i].Substring(0, symbolsToAdd[i].Length - 3);
                        int indexToLookup = -1;
                        // This linear scan takes the first subscribed instrument whose symbol
                        // starts with the root. With subscribed symbols "AB9", "XYZ999" and
                        // "XYZ456", the root "XYZ" picks index 1. A subscribed symbol with a
                        // longer root that begins with "XYZ" would also match.
                        for (int j = 0; j < iqFeedInstrumentsSubscribed.Count; j++)
                        {
                            if ((iqFeedInstrumentsSubscribed[j]).StartsWith(symbolToLookup))
                            {
                                indexToLookup = j;
                                break;
                            }
                        }
                        // A match is required because every per-instrument setting below is copied
                        // from the template. A symbol with no template cannot be given values, so
                        // it is logged and skipped.
                        if (indexToLookup >= 0)
                        {
                            newTickers.Add(symbolsToAdd[i]);
                            tickerCopiedFromIndex.Add(indexToLookup);
                            try
                            {
                                Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Trying to add symbol " + symbolsToAdd[i] + " to live plot..." });
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                        else
                        {
                            try
                            {
                                Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Symbol " + symbolsToAdd[i] + " not eligible for live plot - contract type not included in 'TimeFrameToInstrumentToLivePlotVisibility' file..." });
                                continue;
                            }
                            catch
                            {
                                continue;
                            }
                        }
                    }
                }
                // When nothing qualifies, the method returns before touching any shared list or
                // creating any window.
                if (newTickers.Count == 0)
                {
                    try
                    {
                        Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "No instruments are eligible to be added to IQ Feed Live Plot..." });
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
                try
                {
                    Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Adding requested instruments to IQ Feed Live Plot..." });
                }
                catch
                {
                }
                // One timestamp is taken once and used as the initial next-check time for both the
                // delta divergence and the volume-at-price checks of every new instrument.
                DateTime todayDateTime = DateTime.Now;
                for (int i = 0; i < newTickers.Count; i++)
                {
                    // Each line appends the template's element to a per-instrument list. The
                    // template index always refers to an instrument that existed before this call,
                    // so appending never shifts it. After this block, the new instrument's
                    // settings sit at the same index as its entry in iqFeedInstrumentsSubscribed.
                    iqFeedDisplayPriceDecimalsToRound.Add(iqFeedDisplayPriceDecimalsToRound[tickerCopiedFromIndex[i]]);
                    iqFeedDisplayPriceFormat.Add(iqFeedDisplayPriceFormat[tickerCopiedFromIndex[i]]);
                    iqFeedDeltaDivergenceContractThreshold.Add(iqFeedDeltaDivergenceContractThreshold[tickerCopiedFromIndex[i]]);
                    iqFeedDeltaDivergenceTickCushion.Add(iqFeedDeltaDivergenceTickCushion[tickerCopiedFromIndex[i]]);
                    iqFeedDeltaDivergenceNextCheck.Add(todayDateTime);
                    iqFeedDeltaDivergenceSoundAlertOn.Add(iqFeedDeltaDivergenceSoundAlertOn[tickerCopiedFromIndex[i]]);
                    iqFeedOnDeltaDivergenceMakeFormVisible.Add(iqFeedOnDeltaDivergenceMakeFormVisible[tickerCopiedFromIndex[i]]);
                    iqFeedVolumeAtPriceContractThreshold.Add(iqFeedVolumeAtPriceContractThreshold[tickerCopiedFromIndex[i]]);
                    iqFeedVolumeAtPriceNextCheck.Add(todayDateTime);
                    iqFeedVolumeAtPriceSoundAlertOn.Add(iqFeedVolumeAtPriceSoundAlertOn[tickerCopiedFromIndex[i]]);
                    iqFeedOrderFlowPressureAtPriceContractThreshold.Add(iqFeedOrderFlowPressureAtPriceContractThreshold[tickerCopiedFromIndex[i]]);
                    iqFeedOrderFlowPressureSoundAlertOn.Add(iqFeedOrderFlowPressureSoundAlertOn[tickerCopiedFromIndex[i]]);
                    iqFeedVolumeAtPriceFootprintColorChangeContractThreshold.Add(iqFeedVolumeAtPriceFootprintColorChangeContractThreshold[tickerCopiedFromIndex[i]]);
                    iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold.Add(iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold[tickerCopiedFromIndex[i]]);
                    // This is the same three-character strip as in the lookup above. The root is
                    // used only for the tick size lookup, and the full exchange ticker is used for
                    // window titles and series labels.
                    string newTickerRoot = newTickers[i].Substring(0, newTickers[i].Length - 3);
                    string exchangeTickerRoot = csExchangeRules.GetExchangeTickerRootFromIQFeedSymbolRoot(newTickerRoot);
                    string exchangeTicker = csExchangeRules.GetExchangeTickerFromIQFeedSymbol(newTickers[i]);
                    // exchangeTickersForSymbols is indexed by j in the second loop. It must
                    // therefore be filled in the same order as newTickers.
                    exchangeTickersForSymbols.Add(exchangeTicker);
                    // A root missing from exchangeTickerRootToTickSize gets a tick size of 1.
                    if (exchangeTickerRootToTickSize.ContainsKey(exchangeTickerRoot))
                    {
                        iqFeedInstrumentsTickSize.Add(exchangeTickerRootToTickSize[exchangeTickerRoot]);
                    }
                    else
                    {
                        iqFeedInstrumentsTickSize.Add(1);
                    }
                    // The subscribed list must be appended after the settings lists, in the same
                    // iteration. That way Count - 1 on the next line is the index that all the
                    // parallel settings lists just received.
                    iqFeedInstrumentsSubscribed.Add(newTickers[i]);
                    // Dictionary.Add throws on an existing key. The earlier checks against
                    // iqFeedInstrumentsSubscribed and newTickers keep the key new as long as this
                    // dictionary holds the same symbols as that list.
                    iqFeedInstrumentToIndex.Add(newTickers[i], iqFeedInstrumentsSubscribed.Count - 1);
                    iqFeedInstrumentsSubscribedExchangeTicker.Add(exchangeTicker);
                    // Visibility is kept per time frame and per instrument. The template's flag is
                    // copied for every time frame here, before the window-building loop reads it
                    // back at actualIndex.
                    for (int j = 0; j < iqFeedTimeFramesInSeconds.Count; j++)
                    {
                        iqFeedCurrentTimeFrameFormVisible[j].Add(iqFeedCurrentTimeFrameFormVisible[j][tickerCopiedFromIndex[i]]);
                    }
                }
                //Add new elements to dynamic lists
                for (int i = 0; i < iqFeedTimeFramesInSeconds.Count; i++)
                {
                    // The outer loop runs over time frames and the inner loop over the new
                    // tickers. Per-time-frame lists therefore gain one element per new ticker, in
                    // newTickers order. Per-instrument lists are extended only when i is 0, so
                    // each gets exactly one element per ticker. With no time frames configured,
                    // this whole block is skipped.
                    for (int j = 0; j < newTickers.Count; j++)
                    {
                        // These empty inner lists are filled further down, with one entry for each
                        // window created for this instrument and time frame.
                        iqFeedCurrentTimeFramePlotTimeAndPriceRange[i].Add(new List<double[]>());
                        iqFeedCurrentTimeFramePlotRectangleToUpdate[i].Add(new List<Rectangle>());
                        // This is the instrument's index in all per-instrument lists. For example,
                        // 3 existing instruments and j = 1 give 4.
                        int actualIndex = j + numberOfTickersSubscribed;
                        //This is for time frame bar level
                        iqFeedCurrentTimeFrameBestBid[i].Add(0);
                        iqFeedCurrentTimeFrameBestAsk[i].Add(0);
                        iqFeedCurrentTimeFrameBidDelta[i].Add(0);
                        iqFeedCurrentTimeFrameAskDelta[i].Add(0);
                        iqFeedCurrentTimeFrameCumulativeBidAskDelta[i].Add(0);
                        iqFeedCurrentTimeFrameVolume[i].Add(0);
                        iqFeedCurrentTimeFrameBidVolume[i].Add(0);
                        // This state belongs to the instrument as a whole, not to a time frame.
                        // Guarding it with i == 0 appends it exactly once per new ticker.
                        if (i == 0)
                        {
                            //This is for full snapshot update level
                            iqFeedLevel2Updates.Add(new List<csLevel2Update>());
                            // The cushion depth snapshot and its last index start empty and at
                            // zero, so sweep detection begins fresh for the new instrument.
                            iqFeedLastCushionDepthForSweeping.Add(new csMarketDepth());
                            iqFeedLastCushionDepthLastIndexForSweeping.Add(0);
                            iqFeedCurrentDepth.Add(new csMarketDepth());
                            iqFeedSmallestTimeFrameBidSize.Add(0);
                            iqFeedSmallestTimeFrameAskSize.Add(0);
                            iqFeedBestBid.Add(0);
                            iqFeedBestAsk.Add(0);

                            //This is for volume at price footprint
                            iqFeedPriceToBidVolumeFootprintTextObject.Add(new Dictionary<double, TextObj[]>());
                            iqFeedPriceToAskVolumeFootprintTextObject.Add(new Dictionary<double, TextObj[]>());
                            iqFeedPriceToBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToBidAskVolumeFootprintBoxObject.Add(new Dictionary<double, HiLowBarItem>());

                            //This is for order flow pressure
                            iqFeedPriceToReplenishedBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToSweptBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToSweptReplenishedBidAskVolume.Add(new Dictionary<double, double[]>());
                            iqFeedPriceToBidSizeAtSweptLevel.Add(new Dictionary<double, double>());
                            iqFeedPriceToAskSizeAtSweptLevel.Add(new Dictionary<double, double>());
                            // Replenished, swept and cancelled tracking starts inactive on both
                            // sides. Each side gets its own new csYieldData holder.
                            iqFeedReplenishedBidActive.Add(false);
                            iqFeedReplenishedAskActive.Add(false);
                            iqFeedReplenishedBidData.Add(new csYieldData());
                            iqFeedReplenishedAskData.Add(new csYieldData());
                            iqFeedBidSweeping.Add(false);
                            iqFeedAskSweeping.Add(false);
                            iqFeedBidSweptData.Add(new csYieldData());
                            iqFeedAskSweptData.Add(new csYieldData());
                            iqFeedCancelledBidActive.Add(false);
                            iqFeedCancelledAskActive.Add(false);
                            iqFeedCancelledBidData.Add(new csYieldData());
                            iqFeedCancelledAskData.Add(new csYieldData());
                            // The last hit/take state starts as Na because no trade has been seen
                            // yet for this instrument.
                            iqFeedLastHitTake.Add(csYieldData.HitTake.Na);
                            iqFeedBidPricesToUpdateFootprintString.Add(new Dictionary<double, double>());
                            iqFeedAskPricesToUpdateFootprintString.Add(new Dictionary<double, double>());
                            iqFeedOrderFlowPressurePlot.Add(new List<CurveItem>());
                            iqFeedSmallestTimeFrameTradeOccurred.Add(false);
                        }

                        //These text objects are for updating the current best bid/ask values
                        TextObj DisplayedBidPriceTextObject = new TextObj("DummyBid", 0, 0, CoordType.AxisXYScale, AlignH.Left, AlignV.Bottom);
                        // The text starts as a placeholder at the origin in axis-scale
                        // coordinates. The same object is added to every pane built below for this
                        // instrument and time frame, so a change to it shows in all of those
                        // panes.
                        DisplayedBidPriceTextObject.FontSpec.Border.IsVisible = false;
                        DisplayedBidPriceTextObject.FontSpec.FontColor = Color.Green;
                        DisplayedBidPriceTextObject.FontSpec.Fill.IsVisible = false;
                        DisplayedBidPriceTextObject.FontSpec.Size = TextObj.Default.FontSize;

                        TextObj DisplayedAskPriceTextObject = new TextObj("DummyAsk", 0, 0, CoordType.AxisXYScale, AlignH.Left, AlignV.Bottom);
                        DisplayedAskPriceTextObject.FontSpec.Border.IsVisible = false;
                        DisplayedAskPriceTextObject.FontSpec.FontColor = Color.Red;
                        DisplayedAskPriceTextObject.FontSpec.Fill.IsVisible = false;
                        DisplayedAskPriceTextObject.FontSpec.Size = TextObj.Default.FontSize;

                        // Added at the end of the per-time-frame list. The Count - 1 lookups below
                        // pick up this object, not another instrument's.
                        iqFeedDisplayedBidPriceTextObject[i].Add(DisplayedBidPriceTextObject);
                        iqFeedDisplayedAskPriceTextObject[i].Add(DisplayedAskPriceTextObject);

                        // Each series starts with a single point: x is the time frame's end as an
                        // OLE Automation date, and y is 0. The best bid line keeps its legend
                        // label hidden.
                        iqFeedCurrentTimeFrameBestBidPlot[i].Add(new LineItem(exchangeTickersForSymbols[j] + " BestBid", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Blue, SymbolType.None));
                        iqFeedCurrentTimeFrameBestBidPlot[i][iqFeedCurrentTimeFrameBestBidPlot[i].Count - 1].Label.IsVisible = false;

                        iqFeedCurrentTimeFrameBidDeltaPlot[i].Add(new LineItem(exchangeTickersForSymbols[j] + " BidDelta", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Green, SymbolType.None));

                        iqFeedCurrentTimeFrameAskDeltaPlot[i].Add(new LineItem(exchangeTickersForSymbols[j] + " AskDelta", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Red, SymbolType.None));
                        // The bid and ask delta series are drawn against the Y2 axis, so their
                        // scale is separate from the price scale on the Y axis.
                        iqFeedCurrentTimeFrameBidDeltaPlot[i][iqFeedCurrentTimeFrameBidDeltaPlot[i].Count - 1].IsY2Axis = true;
                        iqFeedCurrentTimeFrameAskDeltaPlot[i][iqFeedCurrentTimeFrameAskDeltaPlot[i].Count - 1].IsY2Axis = true;

                        // Two high-low bar series are stored together as one array element per
                        // instrument, green first and red second. Both carry the same label and
                        // use the Y2 axis.
                        HiLowBarItem[] BidAskDeltaSeries = new HiLowBarItem[2];
                        BidAskDeltaSeries[0] = new HiLowBarItem(exchangeTickersForSymbols[j] + " BidAskDelta", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, new double[] { 0 }, Color.Green);
                        BidAskDeltaSeries[0].Label.IsVisible = true;
                        BidAskDeltaSeries[0].IsY2Axis = true;
                        BidAskDeltaSeries[0].Bar.Fill = new Fill(Color.Green);
                        BidAskDeltaSeries[1] = new HiLowBarItem(exchangeTickersForSymbols[j] + " BidAskDelta", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, new double[] { 0 }, Color.Red);
                        BidAskDeltaSeries[1].Label.IsVisible = true;
                        BidAskDeltaSeries[1].IsY2Axis = true;
                        BidAskDeltaSeries[1].Bar.Fill = new Fill(Color.Red);
                        iqFeedCurrentTimeFrameBidAskDeltaPlot[i].Add(BidAskDeltaSeries);

                        iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[i].Add(new LineItem(exchangeTickersForSymbols[j] + " CumulativeBidAskDelta", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Black, SymbolType.None));
                        iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[i][iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[i].Count - 1].IsY2Axis = true;

                        iqFeedCurrentTimeFrameVolumePlot[i].Add(new LineItem(exchangeTickersForSymbols[j] + " Volume", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Black, SymbolType.None));
                        iqFeedCurrentTimeFrameBidVolumePlot[i].Add(new LineItem(exchangeTickersForSymbols[j] + " Bid Volume", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Red, SymbolType.None));
                        iqFeedCurrentTimeFrameVolumePlot[i][iqFeedCurrentTimeFrameVolumePlot[i].Count - 1].IsY2Axis = true;
                        iqFeedCurrentTimeFrameBidVolumePlot[i][iqFeedCurrentTimeFrameBidVolumePlot[i].Count - 1].IsY2Axis = true;

                        // The bid and ask size series are created only in the first time frame
                        // pass. They take their starting x from that time frame's end.
                        if (i == 0)
                        {
                            iqFeedSmallestTimeFrameBidSizePlot.Add(new LineItem(exchangeTickersForSymbols[j] + " BidSize", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Green, SymbolType.None));
                            iqFeedSmallestTimeFrameAskSizePlot.Add(new LineItem(exchangeTickersForSymbols[j] + " AskSize", new double[] { iqFeedTimeFrameEnd[i].ToOADate() }, new double[] { 0 }, Color.Red, SymbolType.None));
                            iqFeedSmallestTimeFrameBidSizePlot[iqFeedSmallestTimeFrameBidSizePlot.Count - 1].IsY2Axis = true;
                            iqFeedSmallestTimeFrameAskSizePlot[iqFeedSmallestTimeFrameAskSizePlot.Count - 1].IsY2Axis = true;
                        }

                        // Every time frame gets two windows, cumulative delta and volume. The
                        // first time frame also gets bid/ask sizes and the footprint, for four in
                        // total. The arrays are sized to match, and the loops below rely on that
                        // length.
                        int addLength = 2;
                        if (i == 0)
                        {
                            addLength = 4;
                        }
                        System.Windows.Forms.Form[] addForm = new System.Windows.Forms.Form[addLength];
                        ZedGraphControl[] addformZedGraphControl = new ZedGraphControl[addLength];
                        // The title combines the exchange ticker and the time frame length. For a
                        // 60-second time frame it reads "<ticker> 60sec".
                        string formTitle = exchangeTickersForSymbols[j] + " " + iqFeedTimeFramesInSeconds[i].ToString() + "sec";

                        addForm[0] = new System.Windows.Forms.Form();
                        addformZedGraphControl[0] = new ZedGraphControl();
                        // Visibility comes from the template flag copied earlier for this time
                        // frame. A true value shows the window as soon as it is set.
                        addForm[0].Visible = iqFeedCurrentTimeFrameFormVisible[i][actualIndex];
                        // 
                        // zedGraphControl
                        // 
                        addformZedGraphControl[0].IsShowPointValues = true;
                        addformZedGraphControl[0].Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                    | System.Windows.Forms.AnchorStyles.Left)
                                    | System.Windows.Forms.AnchorStyles.Right)));
                        addformZedGraphControl[0].Location = new System.Drawing.Point(4, 4);
                        addformZedGraphControl[0].Margin = new System.Windows.Forms.Padding(4);
                        addformZedGraphControl[0].Name = "cumulative delta";
                        addformZedGraphControl[0].ScrollGrace = 0;
                        addformZedGraphControl[0].ScrollMaxX = 0;
                        addformZedGraphControl[0].ScrollMaxY = 0;
                        addformZedGraphControl[0].ScrollMaxY2 = 0;
                        addformZedGraphControl[0].ScrollMinX = 0;
                        addformZedGraphControl[0].ScrollMinY = 0;
                        addformZedGraphControl[0].ScrollMinY2 = 0;
                        // The control sits at (4, 4) and is 1202 by 756, inside a 1210 by 764
                        // client area. That leaves 4 pixels on every side: 4 + 1202 + 4 = 1210 and
                        // 4 + 756 + 4 = 764. Together with the four-way anchor, these margins are
                        // kept when the window is resized.
                        addformZedGraphControl[0].Size = new System.Drawing.Size(1202, 756);
                        addformZedGraphControl[0].TabIndex = 0;
                        // 
                        // frmAttempt1
                        // 
                        addForm[0].AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        addForm[0].ClientSize = new System.Drawing.Size(1210, 764);
                        addForm[0].Controls.Add(addformZedGraphControl[0]);
                        // Each new window reuses this form's icon.
                        addForm[0].Icon = this.Icon;
                        addForm[0].Name = "frmAttempt1";
                        addForm[0].Text = formTitle + ": Cumulative Delta";
                        addformZedGraphControl[0].ResumeLayout(false);
                        addformZedGraphControl[0].PerformLayout();
                        addForm[0].ResumeLayout(false);

                        // Get a reference to the GraphPane instance in the ZedGraphControl
                        MasterPane myMasterPane = addformZedGraphControl[0].MasterPane;
                        myMasterPane.Title.IsVisible = true;
                        // The master pane gets a gradient fill from white to Peru at a 45 degree
                        // angle. Its own legend is hidden, and each graph pane shows its own
                        // legend.
                        myMasterPane.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.Peru, 45F);
                        myMasterPane.Legend.IsVisible = false;
                        GraphPane myPane;
                        // Get a reference to the GraphPane instance for that Pane
                        myPane = addformZedGraphControl[0].MasterPane.PaneList[0];
                        // The control's default first pane is cleared and reused, so the curves
                        // added below are the only ones it draws.
                        myPane.CurveList.Clear();
                        // Set the title and axis labels
                        myPane.XAxis.Type = AxisType.Date;
                        myPane.XAxis.Title.IsVisible = false;
                        myPane.YAxis.Title.IsVisible = false;
                        myPane.Y2Axis.IsVisible = true;
                        myPane.Y2Axis.Title.IsVisible = false;
                        myPane.Title.Text = "";
                        myPane.Title.IsVisible = false;
                        myPane.Legend.IsVisible = true;
                        myPane.BarSettings.MinBarGap = 0;
                        myPane.BarSettings.MinClusterGap = 0;
                        myPane.BarSettings.Type = BarType.Cluster;
                        myPane.YAxis.MajorGrid.IsVisible = true;
                        myPane.YAxis.MajorGrid.Color = Color.DarkGray;
                        myPane.Fill = new Fill(Color.LightGray);
                        myPane.Chart.Fill = new Fill(Color.LightSkyBlue);
                        myPane.Legend.Fill = new Fill(Color.LightGray);
                        // The best bid line is the same object that also goes into the volume pane
                        // and, in the first time frame, the bid/ask size pane. Count - 1 selects
                        // the series created in this iteration.
                        myPane.CurveList.Add(iqFeedCurrentTimeFrameBestBidPlot[i][iqFeedCurrentTimeFrameBestBidPlot[i].Count - 1]);
                        myPane.CurveList.Add(iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[i][iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot[i].Count - 1]);
                        myPane.GraphObjList.Add(iqFeedDisplayedBidPriceTextObject[i][iqFeedDisplayedBidPriceTextObject[i].Count - 1]);
                        myPane.GraphObjList.Add(iqFeedDisplayedAskPriceTextObject[i][iqFeedDisplayedAskPriceTextObject[i].Count - 1]);
                        // AxisChange recomputes the axis ranges from the single starting point of
                        // each curve.
                        addformZedGraphControl[0].MasterPane.AxisChange();

                        // Tell ZedGraph to calculate the axis ranges
                        using (Graphics g = CreateGraphics())
                        {
                            // The Graphics comes from this form, not the new window, and is
                            // disposed at the end of the using block. SetLayout arranges the
                            // master pane's pane list.
                            myMasterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                            addformZedGraphControl[0].AxisChange();
                        }
                        // Refresh repaints the control with the layout and ranges just computed.
                        addformZedGraphControl[0].Refresh();

                        ///Start of volume plot
                        addForm[1] = new System.Windows.Forms.Form();
                        // The volume window is set up exactly like the cumulative delta window.
                        // Only its title, its control name and the curves added to its pane
                        // differ.
                        addformZedGraphControl[1] = new ZedGraphControl();
                        addForm[1].Visible = iqFeedCurrentTimeFrameFormVisible[i][actualIndex];
                        // 
                        // zedGraphControl
                        // 
                        addformZedGraphControl[1].IsShowPointValues = true;
                        addformZedGraphControl[1].Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                    | System.Windows.Forms.AnchorStyles.Left)
                                    | System.Windows.Forms.AnchorStyles.Right)));
                        addformZedGraphControl[1].Location = new System.Drawing.Point(4, 4);
                        addformZedGraphControl[1].Margin = new System.Windows.Forms.Padding(4);
                        addformZedGraphControl[1].Name = " volume";
                        addformZedGraphControl[1].ScrollGrace = 0;
                        addformZedGraphControl[1].ScrollMaxX = 0;
                        addformZedGraphControl[1].ScrollMaxY = 0;
                        addformZedGraphControl[1].ScrollMaxY2 = 0;
                        addformZedGraphControl[1].ScrollMinX = 0;
                        addformZedGraphControl[1].ScrollMinY = 0;
                        addformZedGraphControl[1].ScrollMinY2 = 0;
                        addformZedGraphControl[1].Size = new System.Drawing.Size(1202, 756);
                        addformZedGraphControl[1].TabIndex = 0;
                        // 
                        // frmAttempt1
                        // 
                        addForm[1].AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        addForm[1].ClientSize = new System.Drawing.Size(1210, 764);
                        addForm[1].Controls.Add(addformZedGraphControl[1]);
                        addForm[1].Icon = this.Icon;
                        addForm[1].Name = "frmAttempt1";
                        addForm[1].Text = formTitle + ": Volume Traded";
                        addformZedGraphControl[1].ResumeLayout(false);
                        addformZedGraphControl[1].PerformLayout();
                        addForm[1].ResumeLayout(false);

                        // Get a reference to the GraphPane instance in the ZedGraphControl
                        myMasterPane = addformZedGraphControl[1].MasterPane;
                        myMasterPane.Title.IsVisible = true;
                        myMasterPane.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.Peru, 45F);
                        myMasterPane.Legend.IsVisible = false;
                        // Get a reference to the GraphPane instance for that Pane
                        myPane = addformZedGraphControl[1].MasterPane.PaneList[0];
                        myPane.CurveList.Clear();
                        // Set the title and axis labels
                        myPane.XAxis.Type = AxisType.Date;
                        myPane.XAxis.Title.IsVisible = false;
                        myPane.YAxis.Title.IsVisible = false;
                        myPane.Y2Axis.IsVisible = true;
                        myPane.Y2Axis.Title.IsVisible = false;
                        myPane.Title.Text = "";
                        myPane.Title.IsVisible = false;
                        myPane.Legend.IsVisible = true;
                        myPane.BarSettings.MinBarGap = 0;
                        myPane.BarSettings.MinClusterGap = 0;
                        myPane.BarSettings.Type = BarType.Cluster;
                        myPane.YAxis.MajorGrid.IsVisible = true;
                        myPane.YAxis.MajorGrid.Color = Color.DarkGray;
                        myPane.Fill = new Fill(Color.LightGray);
                        myPane.Chart.Fill = new Fill(Color.LightSkyBlue);
                        myPane.Legend.Fill = new Fill(Color.LightGray);
                        // The volume pane shares the best bid line and both price text objects
                        // with the cumulative delta pane. It adds the total volume and bid volume
                        // series, both on Y2.
                        myPane.CurveList.Add(iqFeedCurrentTimeFrameBestBidPlot[i][iqFeedCurrentTimeFrameBestBidPlot[i].Count - 1]);
                        myPane.CurveList.Add(iqFeedCurrentTimeFrameVolumePlot[i][iqFeedCurrentTimeFrameVolumePlot[i].Count - 1]);
                        myPane.CurveList.Add(iqFeedCurrentTimeFrameBidVolumePlot[i][iqFeedCurrentTimeFrameBidVolumePlot[i].Count - 1]);
                        myPane.GraphObjList.Add(iqFeedDisplayedBidPriceTextObject[i][iqFeedDisplayedBidPriceTextObject[i].Count - 1]);
                        myPane.GraphObjList.Add(iqFeedDisplayedAskPriceTextObject[i][iqFeedDisplayedAskPriceTextObject[i].Count - 1]);
                        addformZedGraphControl[1].MasterPane.AxisChange();

                        // Tell ZedGraph to calculate the axis ranges
                        using (Graphics g = CreateGraphics())
                        {
                            myMasterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                            addformZedGraphControl[1].AxisChange();
                        }
                        addformZedGraphControl[1].Refresh();

                        ///Start of best/ask price/size plot
                        if (i == 0)
                        {
                            // The bid/ask size window exists only for the first time frame. Its
                            // pane uses the size series created under the same i == 0 condition
                            // above.
                            addForm[2] = new System.Windows.Forms.Form();
                            addformZedGraphControl[2] = new ZedGraphControl();
                            addForm[2].Visible = iqFeedCurrentTimeFrameFormVisible[i][actualIndex];
                            // 
                            // zedGraphControl
                            // 
                            addformZedGraphControl[2].IsShowPointValues = true;
                            addformZedGraphControl[2].Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                    | System.Windows.Forms.AnchorStyles.Left)
                                    | System.Windows.Forms.AnchorStyles.Right)));
                            addformZedGraphControl[2].Location = new System.Drawing.Point(4, 4);
                            addformZedGraphControl[2].Margin = new System.Windows.Forms.Padding(4);
                            addformZedGraphControl[2].Name = " bid/ask size";
                            addformZedGraphControl[2].ScrollGrace = 0;
                            addformZedGraphControl[2].ScrollMaxX = 0;
                            addformZedGraphControl[2].ScrollMaxY = 0;
                            addformZedGraphControl[2].ScrollMaxY2 = 0;
                            addformZedGraphControl[2].ScrollMinX = 0;
                            addformZedGraphControl[2].ScrollMinY = 0;
                            addformZedGraphControl[2].ScrollMinY2 = 0;
                            addformZedGraphControl[2].Size = new System.Drawing.Size(1202, 756);
                            addformZedGraphControl[2].TabIndex = 0;
                            // 
                            // frmAttempt1
                            // 
                            addForm[2].AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                            addForm[2].ClientSize = new System.Drawing.Size(1210, 764);
                            addForm[2].Controls.Add(addformZedGraphControl[2]);
                            addForm[2].Icon = this.Icon;
                            addForm[2].Name = "frmAttempt1";
                            addForm[2].Text = formTitle + ": Bid/Ask Sizes";
                            addformZedGraphControl[2].ResumeLayout(false);
                            addformZedGraphControl[2].PerformLayout();
                            addForm[2].ResumeLayout(false);

                            // Get a reference to the GraphPane instance in the ZedGraphControl
                            myMasterPane = addformZedGraphControl[2].MasterPane;
                            myMasterPane.Title.IsVisible = true;
                            myMasterPane.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.Peru, 45F);
                            myMasterPane.Legend.IsVisible = false;
                            // Get a reference to the GraphPane instance for that Pane
                            myPane = addformZedGraphControl[2].MasterPane.PaneList[0];
                            myPane.CurveList.Clear();
                            // Set the title and axis labels
                            myPane.XAxis.Type = AxisType.Date;
                            myPane.XAxis.Title.IsVisible = false;
                            myPane.YAxis.Title.IsVisible = false;
                            myPane.Y2Axis.IsVisible = true;
                            myPane.Y2Axis.Title.IsVisible = false;
                            myPane.Title.Text = "";
                            myPane.Title.IsVisible = false;
                            myPane.Legend.IsVisible = true;
                            myPane.BarSettings.MinBarGap = 0;
                            myPane.BarSettings.MinClusterGap = 0;
                            myPane.BarSettings.Type = BarType.Cluster;
                            myPane.YAxis.MajorGrid.IsVisible = true;
                            myPane.YAxis.MajorGrid.Color = Color.DarkGray;
                            myPane.Fill = new Fill(Color.LightGray);
                            myPane.Chart.Fill = new Fill(Color.LightSkyBlue);
                            myPane.Legend.Fill = new Fill(Color.LightGray);
                            myPane.CurveList.Add(iqFeedCurrentTimeFrameBestBidPlot[i][iqFeedCurrentTimeFrameBestBidPlot[i].Count - 1]);
                            // Count - 1 on these per-instrument lists is the series just appended
                            // for ticker j, because that append happened earlier in the same
                            // iteration.
                            myPane.CurveList.Add(iqFeedSmallestTimeFrameBidSizePlot[iqFeedSmallestTimeFrameBidSizePlot.Count - 1]);
                            myPane.CurveList.Add(iqFeedSmallestTimeFrameAskSizePlot[iqFeedSmallestTimeFrameAskSizePlot.Count - 1]);
                            myPane.GraphObjList.Add(iqFeedDisplayedBidPriceTextObject[i][iqFeedDisplayedBidPriceTextObject[i].Count - 1]);
                            myPane.GraphObjList.Add(iqFeedDisplayedAskPriceTextObject[i][iqFeedDisplayedAskPriceTextObject[i].Count - 1]);
                            addformZedGraphControl[2].MasterPane.AxisChange();

                            // Tell ZedGraph to calculate the axis ranges
                            using (Graphics g = CreateGraphics())
                            {
                                myMasterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                                addformZedGraphControl[2].AxisChange();
                            }
                            addformZedGraphControl[2].Refresh();

                            ///Start of volume footprint
                            addForm[3] = new System.Windows.Forms.Form();
                            // The footprint window is created only for the first time frame. Its
                            // title uses the fixed text " 1min" instead of formTitle, so it does
                            // not show the time frame's seconds.
                            addformZedGraphControl[3] = new ZedGraphControl();
                            addForm[3].Visible = iqFeedCurrentTimeFrameFormVisible[i][actualIndex];
                            // 
                            // zedGraphControl
                            // 
                            addformZedGraphControl[3].IsShowPointValues = true;
                            addformZedGraphControl[3].Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                        | System.Windows.Forms.AnchorStyles.Left)
                                        | System.Windows.Forms.AnchorStyles.Right)));
                            addformZedGraphControl[3].Location = new System.Drawing.Point(4, 4);
                            addformZedGraphControl[3].Margin = new System.Windows.Forms.Padding(4);
                            addformZedGraphControl[3].Name = " bid/ask footprint";
                            addformZedGraphControl[3].ScrollGrace = 0;
                            addformZedGraphControl[3].ScrollMaxX = 0;
                            addformZedGraphControl[3].ScrollMaxY = 0;
                            addformZedGraphControl[3].ScrollMaxY2 = 0;
                            addformZedGraphControl[3].ScrollMinX = 0;
                            addformZedGraphControl[3].ScrollMinY = 0;
                            addformZedGraphControl[3].ScrollMinY2 = 0;
                            addformZedGraphControl[3].Size = new System.Drawing.Size(1202, 756);
                            addformZedGraphControl[3].TabIndex = 0;
                            // 
                            // frmAttempt1
                            // 
                            addForm[3].AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                            addForm[3].ClientSize = new System.Drawing.Size(1210, 764);
                            addForm[3].Controls.Add(addformZedGraphControl[3]);
                            addForm[3].Icon = this.Icon;
                            addForm[3].Name = "frmAttempt1";
                            addForm[3].Text = exchangeTickersForSymbols[j] + " 1min: Bid/Ask Footprint";
                            addformZedGraphControl[3].ResumeLayout(false);
                            addformZedGraphControl[3].PerformLayout();
                            addForm[3].ResumeLayout(false);

                            // Get a reference to the GraphPane instance in the ZedGraphControl
                            myMasterPane = addformZedGraphControl[3].MasterPane;
                            myMasterPane.Title.IsVisible = true;
                            myMasterPane.Fill = new Fill(System.Drawing.Color.White, System.Drawing.Color.Peru, 45F);
                            myMasterPane.Legend.IsVisible = false;
                            // Get a reference to the GraphPane instance for that Pane
                            myPane = addformZedGraphControl[3].MasterPane.PaneList[0];
                            myPane.CurveList.Clear();
                            // Set the title and axis labels
                            myPane.XAxis.Type = AxisType.Date;
                            myPane.XAxis.Title.IsVisible = false;
                            myPane.YAxis.Title.IsVisible = false;
                            // This pane hides the Y2 axis and receives no curves or text objects
                            // here, unlike the other three windows.
                            myPane.Y2Axis.IsVisible = false;
                            myPane.Y2Axis.Title.IsVisible = false;
                            myPane.Title.Text = "";
                            myPane.Title.IsVisible = false;
                            myPane.Legend.IsVisible = true;
                            myPane.BarSettings.MinBarGap = 0;
                            myPane.BarSettings.MinClusterGap = 0;
                            myPane.BarSettings.Type = BarType.Cluster;
                            myPane.YAxis.MajorGrid.IsVisible = true;
                            myPane.YAxis.MajorGrid.Color = Color.DarkGray;
                            myPane.Fill = new Fill(Color.LightGray);
                            myPane.Chart.Fill = new Fill(Color.LightSkyBlue);
                            myPane.Legend.Fill = new Fill(Color.LightGray);
                            // With no curves in the pane, AxisChange works from an empty curve
                            // list.
                            addformZedGraphControl[3].MasterPane.AxisChange();

                            // Tell ZedGraph to calculate the axis ranges
                            using (Graphics g = CreateGraphics())
                            {
                                myMasterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                                addformZedGraphControl[3].AxisChange();
                            }
                            addformZedGraphControl[3].Refresh();
                        }

                        // The window and control arrays are stored per time frame, in ticker
                        // order. Window k of the instrument at index n in time frame i is
                        // therefore iqFeedCurrentTimeFrameForm[i][n][k].
                        iqFeedCurrentTimeFrameForm[i].Add(addForm);
                        iqFeedCurrentTimeFrameZedGraphControl[i].Add(addformZedGraphControl);
                        // These loops use the array lengths, which equal addLength, so every
                        // window created above gets the handlers.
                        for (int k = 0; k < addForm.Length; k++)
                        {
                            addForm[k].FormClosing += this.OnUserFormClosingHideOnly;
                        }
                        for (int k = 0; k < addformZedGraphControl.Length; k++)
                        {
                            // Every control gets the shared context menu builder handler, so the
                            // menu stays the same across all live plot windows.
                            addformZedGraphControl[k].ContextMenuBuilder += new ZedGraphControl.ContextMenuBuilderEventHandler(this.zedGraphControl_HFF_ContextMenuBuilder);
                        }
                        for (int k = 0; k < addLength; k++)
                        {
                            // One six-element entry is added per window, matching addLength. The
                            // first two values are the time frame's end as an OLE Automation date,
                            // and the other four start at zero. A zero-size rectangle is added
                            // alongside at the same position, so both lists keep one entry per
                            // window.
                            double[] initPlotTimeAndRange = new double[6] { iqFeedTimeFrameEnd[i].ToOADate(), iqFeedTimeFrameEnd[i].ToOADate(), 0.0, 0.0, 0.0, 0.0 };
                            iqFeedCurrentTimeFramePlotTimeAndPriceRange[i][iqFeedCurrentTimeFramePlotTimeAndPriceRange[i].Count - 1].Add(initPlotTimeAndRange);
                            Rectangle dummyRectangle = new Rectangle(0, 0, 0, 0);
                            iqFeedCurrentTimeFramePlotRectangleToUpdate[i][iqFeedCurrentTimeFramePlotRectangleToUpdate[i].Count - 1].Add(dummyRectangle);
                        }
                    }
                }
                //Invalidate the data of table to begin update
                try
                {
                    // The market depth form receives the full exchange ticker list, including the
                    // new instruments. Any exception from that call is ignored, so the completion
                    // message is still logged.
                    iqFeedFormMarketDepth.SetInstruments(iqFeedInstrumentsSubscribedExchangeTicker);
                }
                catch
                {
                }
                try
                {
                    Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Done adding instruments to IQ Feed Live Plot..." });
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                // The write lock guards iqFeedErrorMessages. Source, stack trace and message are
                // added as three separate entries, and the finally block releases the lock even if
                // an Add throws.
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
                try
                {
                    // The log message carries only the exception message. The fuller details stay
                    // in iqFeedErrorMessages.
                    Invoke(new UpdateListBoxLogsHandler(UpdateListBoxLogs), new object[] { "Error adding instruments to IQ Feed Live Plot: " + ex.Message });
                }
                catch
                {
                }
            }
        }
    }
}
