/*
 * Reads a comma-separated settings file and builds live ZedGraph chart windows for every pair of a
 * configured time frame and a subscribed instrument. One pass over the file's lines looks for
 * marker rows that open four sections: time frames, instrument visibility, delta divergence alert
 * settings and book size spike alert settings. Each section fills fields of this partial form
 * class. The parsed time frames and visibility flags then size nested lists. These lists are
 * indexed first by time frame and then by position in obfxInstrumentsSubscribed, and each pair
 * gets five windows whose panes share the same best-bid curve and price labels. Any exception
 * stops setup where it happens and is recorded in obfxErrorMessages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ZedGraph;

namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {
        /// <summary>
        /// Reads obfxInstrumentsSubscribed and m_download_frequency_Timer.Interval, so both must be
        /// set before the call. Every subscribed instrument must also appear in the file's
        /// instrument section, or the visibility lookup throws. Calling it again replaces every
        /// list field it assigns and creates a new set of forms.
        /// </summary>
        private void InitializeOBFXLivePlotMultipleGraphs()
        {
            try
            {
                // A single clock reading serves both the time-frame boundaries below and the first
                // next-check time of both alert types, so all of them start from the same instant.
                DateTime dt = DateTime.Now;
                // Current time cut to the start of its minute; every time frame's first boundary
                // is counted from here, not from the hour or from midnight.
                DateTime current_minute_start = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
                // Current time cut to whole seconds, used as the upper limit when stepping
                // boundaries. Dropping milliseconds means a boundary equal to the current second
                // counts as already passed: at 10:37:45.3 with a 15-second frame the end becomes
                // 10:38:00, not 10:37:45.
                DateTime final_second = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);

                // Filled from the time frames section with one entry per comma-separated column,
                // so their indexes line up with obfxTimeFramesInSeconds.
                obfxTimeFramesInSeconds = new List<double>();
                obfxShowNTimeFramePoints = new List<int>();
                obfxDisplayPriceDecimalsToRound = new List<int>();

                // Alert settings lists start empty and are filled row by row from their sections.
                // Their index is the row order in the file, not a lookup by instrument name. The
                // NextCheck lists get one entry per accepted instrument row.
                obfxDeltaDivergenceContractThreshold = new List<double>();
                obfxDeltaDivergenceTickCushion = new List<double>();
                obfxDeltaDivergenceNextCheck = new List<DateTime>();
                obfxDeltaDivergenceSoundAlertOn = new List<bool>();
                obfxOnDeltaDivergenceMakeFormVisible = new List<bool>();
                // One minute between delta divergence checks, kept only when the file has no delta
                // divergence section.
                obfxDeltaDivergenceMinutesToAddToNextCheck = 1;

                // Index 1 is the position of the cumulative-delta window in each five-window array
                // built below.
                obfxCurrentTimeFrameCumulativeBidAskDeltaPlotFormIndex = 1;
                // Index 4 is the position of the book-size window, the one holding the bid and ask
                // size totals curves.
                obfxBookSizeSpikeFormIndex = 4;
                // Defaults kept when the file has no book size spike section: the time frame at
                // index 1 and ten indices to check. As an index into obfxTimeFramesInSeconds, 1
                // assumes at least two time frames.
                obfxBookSizeSpikeTimeFrameIndex = 1;
                obfxBookSizeIndicesToCheckForSpike = 10;
                obfxBookSizeSpikeNextCheck = new List<DateTime>();
                obfxBookSizeSpikeSoundAlertOn = new List<bool>();
                obfxOnBookSizeSpikeMakeFormVisible = new List<bool>();
                obfxBookSizeSpikeMinimum = new List<double>();
                obfxBookSizeSpikeMaximumDisplayValue = new List<double>();
                // One minute between book size spike checks, replaced by the first row of that
                // section when it exists.
                obfxBookSizeSpikeMinutesToAddToNextCheck = 1;


                // Maps each instrument name in the file to one visibility flag per time frame. It
                // is local and only used to build obfxCurrentTimeFrameFormVisible.
                Dictionary<string, bool[]> oFXLivePlotVisibilityDictionary = new Dictionary<string, bool[]>();
                // The file arrives as a list of lines. The parser below walks it with a single
                // row_index that each section handler moves forward on its own.
                List<string> orderBookFXLivePlotVisibilityFileContents = DataAccess.csIO.ReadFile(
                    TradingRelated.csUtilities.orderBookFXTimeFrameToCurrencyToLivePlotVisibilityFilePath);

                // The four section checks run one after another in the same pass, so when one
                // section stops on its terminating row, the next check looks at that same row. A
                // section marker can therefore sit exactly where the previous list ends. The time
                // frames section has to come before the instrument and book size spike sections,
                // because both read its parsed list.
                for(int row_index=0; row_index<orderBookFXLivePlotVisibilityFileContents.Count; row_index++)
                {
                    // Markers match by substring, so the marker row must itself contain "//" for
                    // the skip loop to pass over it. Otherwise it is read as the first data row
                    // and the integer conversion throws. The skip loops do not check for the end
                    // of the list, so a marker with no data row after it throws and ends setup
                    // through the catch.
                    if (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("time frames"))
                    { 

                        // Skips the marker row and any comment or blank rows after it, leaving
                        // row_index on the first data row.
                        while (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//") ||
                                        orderBookFXLivePlotVisibilityFileContents[row_index].Length == 0)
                            row_index++;

                        // First data row: time-frame lengths in seconds, parsed as integers and
                        // stored as doubles. For example, "15, 60, 300" gives three time frames
                        // with indexes 0, 1 and 2.
                        string[] tokens = orderBookFXLivePlotVisibilityFileContents[row_index].Split(commaDelimiter);
                        for (int token_index = 0; token_index < tokens.Length; token_index++)
                            obfxTimeFramesInSeconds.Add(Convert.ToInt32(tokens[token_index].Trim()));
                        row_index++;

                        // Second row: how many points to show for each time frame. The number of
                        // values is not checked against the number of time frames.
                        tokens = orderBookFXLivePlotVisibilityFileContents[row_index].Split(commaDelimiter);
                        for (int token_index = 0; token_index < tokens.Length; token_index++)
                            obfxShowNTimeFramePoints.Add(Convert.ToInt32(tokens[token_index].Trim()));
                        row_index++;

                        // Third row is a single integer that applies to every time frame, not a
                        // list.
                        obfxStoreNTimeFrameDataPoints = Convert.ToInt32(orderBookFXLivePlotVisibilityFileContents[row_index].Trim());
                        row_index++;

                        // Fourth row: price rounding decimals for each time frame, one value per
                        // column.
                        tokens = orderBookFXLivePlotVisibilityFileContents[row_index].Split(commaDelimiter);
                        for (int token_index = 0; token_index < tokens.Length; token_index++)
                            obfxDisplayPriceDecimalsToRound.Add(Convert.ToInt32(tokens[token_index].Trim()));
                        row_index++;

                        // Fifth row: redraw step in milliseconds, converted on the next line into
                        // a count of download-timer ticks.
                        int plot_redraw_step_length_in_milliseconds =
                            Convert.ToInt32(orderBookFXLivePlotVisibilityFileContents[row_index].Trim());
                        // Whole ticks per redraw, never below one. With a 250 ms timer interval,
                        // 1000 ms gives 4 ticks, and 100 ms gives floor(0.4) = 0, which is raised
                        // to 1. row_index stays on this row; the later checks see it, and the for
                        // increment moves past it.
                        obfxLivePlotTimerTicksToRedraw =
                            Math.Max(1, (int)Math.Floor((double)plot_redraw_step_length_in_milliseconds / (double)m_download_frequency_Timer.Interval));
                    }
                    // row_index is in range here, because either the for condition just held or
                    // the time frames branch has just read this row. Each instrument row is a name
                    // followed by one flag per time frame.
                    if (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("instrument"))
                    {
                        // Skips the marker and comment rows to reach the first instrument row.
                        while (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//") ||
                                        orderBookFXLivePlotVisibilityFileContents[row_index].Length == 0)
                            row_index++;

                        // Reads instrument rows until the first blank row, "//" row or end of
                        // list. row_index rests on that terminating row for the following section
                        // checks.
                        while(row_index < orderBookFXLivePlotVisibilityFileContents.Count && 
                                (orderBookFXLivePlotVisibilityFileContents[row_index].Length > 0
                                && !orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//")))
                        {
                            string[] tokens = orderBookFXLivePlotVisibilityFileContents[row_index].Split(commaDelimiter);
                            // Rows whose column count is not the time-frame count plus one are
                            // skipped without error. With two time frames, "X, 1, 0" is accepted
                            // and "X, 1" is ignored.
                            if(tokens.Length==(obfxTimeFramesInSeconds.Count + 1))
                            {
                                string oFXInstrument = tokens[0].Trim();
                                // Dictionary.Add throws on a repeated instrument name, so a
                                // duplicate row ends setup through the catch. The new flag array
                                // starts all false.
                                oFXLivePlotVisibilityDictionary.Add(oFXInstrument, new bool[obfxTimeFramesInSeconds.Count]);

                                // Each accepted instrument row adds one next-check time for both
                                // alert types, both set to the setup instant dt.
                                obfxDeltaDivergenceNextCheck.Add(dt);
                                obfxBookSizeSpikeNextCheck.Add(dt);

                                // A flag above zero marks the windows of that time frame visible;
                                // zero or negative leaves them hidden, and a non-numeric flag
                                // throws. Column 1 maps to time frame index 0, so "X, 1, 0" is
                                // visible for frame 0 and hidden for frame 1.
                                for (int token_index = 1; token_index<tokens.Length; token_index++)
                                    if (Convert.ToInt32(tokens[token_index].Trim()) > 0)
                                        oFXLivePlotVisibilityDictionary[oFXInstrument][token_index-1] = true;
                            }
                            row_index++;
                        }
                    }
                    // Checks the row count first, because the instrument loop may have run to the
                    // end of the list.
                    if (row_index < orderBookFXLivePlotVisibilityFileContents.Count &&
                        orderBookFXLivePlotVisibilityFileContents[row_index].Contains("delta divergence"))
                    {
                        // Skips the marker and comment rows to reach the minutes-between-checks
                        // row.
                        while (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//") ||
                            orderBookFXLivePlotVisibilityFileContents[row_index].Length == 0)
                            row_index++;
                        // Replaces the one-minute default set near the top.
                        obfxDeltaDivergenceMinutesToAddToNextCheck = Convert.ToInt32(orderBookFXLivePlotVisibilityFileContents[row_index].Trim());
                        row_index++;

                        // Comment or blank rows may sit between the minutes row and the per-row
                        // settings.
                        while (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//") ||
                        orderBookFXLivePlotVisibilityFileContents[row_index].Length == 0)
                            row_index++;
                        // Same stopping rule as the instrument rows: a blank row, a "//" row or
                        // the end of the list.
                        while(row_index < orderBookFXLivePlotVisibilityFileContents.Count && 
                            (orderBookFXLivePlotVisibilityFileContents[row_index].Length > 0 && 
                            !orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//")))
                        {
                            string[] tokens = orderBookFXLivePlotVisibilityFileContents[row_index].Split(commaDelimiter);
                            // Only five-column rows are used, and column 0 is never read. Values
                            // land in list order, one entry per accepted row, and rows with
                            // another column count are skipped without error.
                            if(tokens.Length==5)
                            {
                                // Column 1 is the tick cushion and column 2 the contract
                                // threshold, both parsed as doubles.
                                obfxDeltaDivergenceTickCushion.Add(Convert.ToDouble(tokens[1].Trim()));
                                obfxDeltaDivergenceContractThreshold.Add(Convert.ToDouble(tokens[2].Trim()));
                                // Columns 3 and 4 are integer flags where any value above zero
                                // means on; a non-numeric value throws.
                                if (Convert.ToInt32(tokens[3].Trim()) > 0)
                                    obfxDeltaDivergenceSoundAlertOn.Add(true);
                                else
                                    obfxDeltaDivergenceSoundAlertOn.Add(false);
                                if (Convert.ToInt32(tokens[4].Trim()) > 0)
                                    obfxOnDeltaDivergenceMakeFormVisible.Add(true);
                                else
                                    obfxOnDeltaDivergenceMakeFormVisible.Add(false);

                            }
                            row_index++;
                        }

                    }
                    // Checks the row count first, since the delta divergence loop may have used up
                    // the rest of the list.
                    if (row_index < orderBookFXLivePlotVisibilityFileContents.Count &&
                        orderBookFXLivePlotVisibilityFileContents[row_index].Contains("book size spike"))
                    {
                        // Skips the marker and comment rows to reach the first fixed row of this
                        // section.
                        while (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//") ||
                            orderBookFXLivePlotVisibilityFileContents[row_index].Length == 0)
                            row_index++;

                        // Three single-value rows follow in fixed order with no comments between
                        // them: minutes between checks, time frame index, then look-back minutes.
                        obfxBookSizeSpikeMinutesToAddToNextCheck = Convert.ToInt32(orderBookFXLivePlotVisibilityFileContents[row_index].Trim());
                        row_index++;

                        // Zero-based index into obfxTimeFramesInSeconds. An index past the parsed
                        // time frames throws on the next line.
                        obfxBookSizeSpikeTimeFrameIndex = Convert.ToInt32(orderBookFXLivePlotVisibilityFileContents[row_index].Trim());
                        row_index++;

                        // Turns look-back minutes into a count of time-frame points: minutes times
                        // 60, divided by the chosen frame's seconds, rounded down. With 10 minutes
                        // and a 60-second frame this gives 10; with a 45-second frame, 600 / 45 =
                        // 13.33 gives 13. The division is done in double because the time frame
                        // list holds doubles.
                        obfxBookSizeIndicesToCheckForSpike = (int)Math.Floor(Convert.ToInt32(orderBookFXLivePlotVisibilityFileContents[row_index].Trim()) * 60 / obfxTimeFramesInSeconds[obfxBookSizeSpikeTimeFrameIndex]);
                        row_index++;
                        // Comment or blank rows between the look-back row and the settings rows
                        // are skipped.
                        while (orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//") ||
                            orderBookFXLivePlotVisibilityFileContents[row_index].Length == 0)
                            row_index++;
                        // Same stopping rule as the other row lists: a blank row, a "//" row or
                        // the end of the list.
                        while (row_index < orderBookFXLivePlotVisibilityFileContents.Count &&
                            (orderBookFXLivePlotVisibilityFileContents[row_index].Length > 0
                            && !orderBookFXLivePlotVisibilityFileContents[row_index].Contains("//")))
                        {
                            string[] tokens = orderBookFXLivePlotVisibilityFileContents[row_index].Split(commaDelimiter);
                            // Five-column rows only, and column 0 is never read. Entries follow
                            // row order, and rows with another column count are skipped.
                            if (tokens.Length == 5)
                            {
                                // Columns 1 and 2 are on/off flags, where any value above zero
                                // means on.
                                if (Convert.ToInt32(tokens[1].Trim()) > 0)
                                    obfxBookSizeSpikeSoundAlertOn.Add(true);
                                else
                                    obfxBookSizeSpikeSoundAlertOn.Add(false);
                                if (Convert.ToInt32(tokens[2].Trim()) > 0)
                                    obfxOnBookSizeSpikeMakeFormVisible.Add(true);
                                else
                                    obfxOnBookSizeSpikeMakeFormVisible.Add(false);

                                // Columns 3 and 4 are doubles: the spike minimum and the maximum
                                // display value.
                                obfxBookSizeSpikeMinimum.Add(Convert.ToDouble(tokens[3].Trim()));
                                obfxBookSizeSpikeMaximumDisplayValue.Add(Convert.ToDouble(tokens[4].Trim()));

                            }
                            row_index++;
                        }
                    }
                }

                // Visibility grid indexed by time frame and then by position in
                // obfxInstrumentsSubscribed. It reorders the file's rows into subscription order.
                obfxCurrentTimeFrameFormVisible = new List<List<bool>>();
                for(int time_frame_index = 0; time_frame_index < obfxTimeFramesInSeconds.Count; time_frame_index++)
                {
                    obfxCurrentTimeFrameFormVisible.Add(new List<bool>());
                    // Looks up each subscribed instrument by name. One missing from the file
                    // raises KeyNotFoundException, which stops setup before any window is created.
                    // Instruments in the file that are not subscribed are ignored.
                    for (int security_index = 0; security_index < obfxInstrumentsSubscribed.Count; security_index++)
                        obfxCurrentTimeFrameFormVisible[time_frame_index].Add(oFXLivePlotVisibilityDictionary[obfxInstrumentsSubscribed[security_index]][time_frame_index]);
                }

                // Every state and plot list is recreated here. Each gets one inner list per time
                // frame and then one entry per subscribed instrument, so
                // [time_frame_index][security_index] addressing holds across all of them.
                obfxTimeFrameEnd = new List<DateTime>();
                obfxCurrentTimeFrameForm = new List<List<Form[]>>();
                obfxCurrentTimeFrameZedGraphControl = new List<List<ZedGraphControl[]>>();
                obfxCurrentTimeFrameBestBid = new List<List<double>>();
                obfxCurrentTimeFrameBestAsk = new List<List<double>>();
                obfxCurrentTimeFrameBidDelta = new List<List<double>>();
                obfxCurrentTimeFrameAskDelta = new List<List<double>>();
                obfxCurrentTimeFrameCumulativeBidAskDelta = new List<List<double>>();
                obfxCurrentTimeFrameBidUpdatesNumber = new List<List<int>>();
                obfxCurrentTimeFrameAskUpdatesNumber = new List<List<int>>();
                // Size totals have a third level: one list per time frame and instrument, starting
                // empty.
                obfxCurrentTimeFrameBidSizesTotals = new List<List<List<double>>>();
                obfxCurrentTimeFrameAskSizesTotals = new List<List<List<double>>>();

                // Price labels drawn on the charts, one per time frame and instrument, each shared
                // by all five windows of that pair.
                obfxDisplayedBidPriceTextObject = new List<List<TextObj>>();
                obfxDisplayedAskPriceTextObject = new List<List<TextObj>>();

                // Curve objects kept by reference. The same objects are placed in the panes below,
                // so changing a kept curve changes what those panes draw. The array-typed lists
                // hold a green and a red bar series per instrument.
                obfxCurrentTimeFrameBestBidPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameBidDeltaPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameAskDeltaPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameBidAskDeltaPlot = new List<List<CurveItem[]>>();
                obfxCurrentTimeFrameCumulativeBidAskDeltaPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameBidUpdatesNumberPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameAskUpdatesNumberPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameBidAskUpdatesNumberDifferencePlot = new List<List<CurveItem[]>>();
                obfxCurrentTimeFrameAvgBidSizeTotalsPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameAvgAskSizeTotalsPlot = new List<List<CurveItem>>();
                obfxCurrentTimeFrameAvgBidAskSizeTotalsDifferencePlot = new List<List<CurveItem[]>>();


                // Builds state and windows for each time frame. For example, 3 time frames and 4
                // instruments create 3 × 4 × 5 = 60 windows.
                for (int time_frame_index = 0; time_frame_index < obfxTimeFramesInSeconds.Count; time_frame_index++)
                {
                    // Adds a placeholder so the index exists; the value is replaced a few lines
                    // down.
                    obfxTimeFrameEnd.Add(current_minute_start);

                    // Steps forward from the minute start in whole frame lengths while the next
                    // boundary is not past the current second, then takes one more step to get the
                    // first boundary after now. At 10:37:42 with a 15-second frame: 10:37:15,
                    // 10:37:30, then stop because 10:37:45 is later, so the end is 10:37:45. With
                    // a 300-second frame no step fits and the end is 10:42:00, five minutes after
                    // the minute start rather than a multiple of five on the clock.
                    DateTime temp = current_minute_start;
                    while (temp.AddSeconds(obfxTimeFramesInSeconds[time_frame_index]) <= final_second)
                        temp = temp.AddSeconds(obfxTimeFramesInSeconds[time_frame_index]);
                    obfxTimeFrameEnd[time_frame_index] = temp.AddSeconds(obfxTimeFramesInSeconds[time_frame_index]);

                    // One inner list per time frame for each state and plot list; the instrument
                    // loop below fills them.
                    obfxCurrentTimeFrameForm.Add(new List<Form[]>());
                    obfxCurrentTimeFrameZedGraphControl.Add(new List<ZedGraphControl[]>());
                    obfxCurrentTimeFrameBestBid.Add(new List<double>());
                    obfxCurrentTimeFrameBestAsk.Add(new List<double>());
                    obfxCurrentTimeFrameBidDelta.Add(new List<double>());
                    obfxCurrentTimeFrameAskDelta.Add(new List<double>());
                    obfxCurrentTimeFrameCumulativeBidAskDelta.Add(new List<double>());
                    obfxCurrentTimeFrameBidUpdatesNumber.Add(new List<int>());
                    obfxCurrentTimeFrameAskUpdatesNumber.Add(new List<int>());
                    obfxCurrentTimeFrameBidSizesTotals.Add(new List<List<double>>());
                    obfxCurrentTimeFrameAskSizesTotals.Add(new List<List<double>>());

                    obfxDisplayedBidPriceTextObject.Add(new List<TextObj>());
                    obfxDisplayedAskPriceTextObject.Add(new List<TextObj>());

                    obfxCurrentTimeFrameBestBidPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameBidDeltaPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameAskDeltaPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameBidAskDeltaPlot.Add(new List<CurveItem[]>());
                    obfxCurrentTimeFrameCumulativeBidAskDeltaPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameBidUpdatesNumberPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameAskUpdatesNumberPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameBidAskUpdatesNumberDifferencePlot.Add(new List<CurveItem[]>());
                    obfxCurrentTimeFrameAvgBidSizeTotalsPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameAvgAskSizeTotalsPlot.Add(new List<CurveItem>());
                    obfxCurrentTimeFrameAvgBidAskSizeTotalsDifferencePlot.Add(new List<CurveItem[]>());

                    // Walks the instruments in subscription order. Every list appended here gets
                    // exactly one entry per instrument, which keeps the index alignment.
                    for (int security_index = 0; security_index < obfxInstrumentsSubscribed.Count; security_index++)
                    {
                        // Running values for this time frame and instrument start at zero.
                        obfxCurrentTimeFrameBestBid[time_frame_index].Add(0);
                        obfxCurrentTimeFrameBestAsk[time_frame_index].Add(0);
                        obfxCurrentTimeFrameBidDelta[time_frame_index].Add(0);
                        obfxCurrentTimeFrameAskDelta[time_frame_index].Add(0);
                        obfxCurrentTimeFrameCumulativeBidAskDelta[time_frame_index].Add(0);
                        obfxCurrentTimeFrameBidUpdatesNumber[time_frame_index].Add(0);
                        obfxCurrentTimeFrameAskUpdatesNumber[time_frame_index].Add(0);
                        obfxCurrentTimeFrameBidSizesTotals[time_frame_index].Add(new List<double>());
                        obfxCurrentTimeFrameAskSizesTotals[time_frame_index].Add(new List<double>());

                        // Placeholder labels at (0, 0) in axis coordinates: bid in green, ask in
                        // red, with no border and no fill.
                        TextObj c_dummy_bid_textBox = new TextObj("DummyBid", 0, 0, CoordType.AxisXYScale, AlignH.Left, AlignV.Bottom);
                        c_dummy_bid_textBox.FontSpec.Border.IsVisible = false;
                        c_dummy_bid_textBox.FontSpec.FontColor = Color.Green; c_dummy_bid_textBox.FontSpec.Fill.IsVisible = false;
                        c_dummy_bid_textBox.FontSpec.Size = TextObj.Default.FontSize;

                        TextObj c_dummy_ask_textBox = new TextObj("DummyAsk", 0, 0, CoordType.AxisXYScale, AlignH.Left, AlignV.Bottom);
                        c_dummy_ask_textBox.FontSpec.Border.IsVisible = false;
                        c_dummy_ask_textBox.FontSpec.FontColor = Color.Red;
                        c_dummy_ask_textBox.FontSpec.Fill.IsVisible = false;
                        c_dummy_ask_textBox.FontSpec.Size = TextObj.Default.FontSize;

                        // These same label objects go into the GraphObjList of all five panes
                        // below.
                        obfxDisplayedBidPriceTextObject[time_frame_index].Add(c_dummy_bid_textBox);
                        obfxDisplayedAskPriceTextObject[time_frame_index].Add(c_dummy_ask_textBox);

                        // Every series is seeded with one point: the time frame's end as an OLE
                        // Automation date for x, matching the Date-type x axis set on every pane,
                        // and y = 0.
                        obfxCurrentTimeFrameBestBidPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " BestBid",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Blue, SymbolType.None));
                        // Best bid stays on the primary y axis with no legend entry. It is the one
                        // curve added to all five panes.
                        obfxCurrentTimeFrameBestBidPlot[time_frame_index][obfxCurrentTimeFrameBestBidPlot[time_frame_index].Count-1].Label.IsVisible = false;

                        // Bid delta in green, ask delta in red.
                        obfxCurrentTimeFrameBidDeltaPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " BidDelta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Green, SymbolType.None));
                        obfxCurrentTimeFrameAskDeltaPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " AskDelta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Red, SymbolType.None));
                        // The delta series go on the secondary y axis, so they scale apart from
                        // the best-bid price on the primary axis.
                        obfxCurrentTimeFrameBidDeltaPlot[time_frame_index][obfxCurrentTimeFrameBidDeltaPlot[time_frame_index].Count-1].IsY2Axis = true;
                        obfxCurrentTimeFrameAskDeltaPlot[time_frame_index][obfxCurrentTimeFrameAskDeltaPlot[time_frame_index].Count-1].IsY2Axis = true;

                        // Green and red high-low bar series under one name, both on the secondary
                        // axis and both added to the same clustered-bar pane. These two show
                        // legend labels, unlike the other two bar pairs.
                        HiLowBarItem[] temp_bars = new HiLowBarItem[2];
                        temp_bars[0] = new HiLowBarItem(obfxInstrumentsSubscribed[security_index] + " BidAskDelta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, 
                            new double[] { 0 }, new double[] { 0 }, Color.Green);
                        temp_bars[0].Label.IsVisible = true;
                        temp_bars[0].IsY2Axis = true;
                        temp_bars[0].Bar.Fill = new Fill(Color.Green);
                            
                        temp_bars[1] = new HiLowBarItem(obfxInstrumentsSubscribed[security_index] + " BidAskDelta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() },
                            new double[] { 0 }, new double[] { 0 }, Color.Red);
                        temp_bars[1].Label.IsVisible = true;
                        temp_bars[1].IsY2Axis = true;
                        temp_bars[1].Bar.Fill = new Fill(Color.Red);

                        obfxCurrentTimeFrameBidAskDeltaPlot[time_frame_index].Add(temp_bars);


                        // Cumulative delta in black, on the secondary axis.
                        obfxCurrentTimeFrameCumulativeBidAskDeltaPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " CumulativeBidAskDelta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Black, SymbolType.None));
                        obfxCurrentTimeFrameCumulativeBidAskDeltaPlot[time_frame_index][obfxCurrentTimeFrameCumulativeBidAskDeltaPlot[time_frame_index].Count - 1].IsY2Axis = true;


                        // Update counts, green for bid and red for ask, both on the secondary
                        // axis.
                        obfxCurrentTimeFrameBidUpdatesNumberPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " BidUpdates#",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Green, SymbolType.None));
                        obfxCurrentTimeFrameAskUpdatesNumberPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " AskUpdates#",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Red, SymbolType.None));
                        obfxCurrentTimeFrameBidUpdatesNumberPlot[time_frame_index][obfxCurrentTimeFrameBidUpdatesNumberPlot[time_frame_index].Count - 1].IsY2Axis = true;
                        obfxCurrentTimeFrameAskUpdatesNumberPlot[time_frame_index][obfxCurrentTimeFrameAskUpdatesNumberPlot[time_frame_index].Count - 1].IsY2Axis = true;

                        // Green and red bar pair for the update counts, with legend labels hidden.
                        HiLowBarItem[] temp_update_bars = new HiLowBarItem[2];
                        temp_update_bars[0] = new HiLowBarItem(obfxInstrumentsSubscribed[security_index] + " Delta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 }, new double[] { 0 }, Color.Green);
                        temp_update_bars[0].Label.IsVisible = false;
                        temp_update_bars[0].IsY2Axis = true;
                        temp_update_bars[0].Bar.Fill = new Fill(Color.Green);

                        temp_update_bars[1] = new HiLowBarItem(obfxInstrumentsSubscribed[security_index] + " Delta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() },
                            new double[] { 0 }, new double[] { 0 }, Color.Red);
                        temp_update_bars[1].Label.IsVisible = false;
                        temp_update_bars[1].IsY2Axis = true;
                        temp_update_bars[1].Bar.Fill = new Fill(Color.Red);

                        obfxCurrentTimeFrameBidAskUpdatesNumberDifferencePlot[time_frame_index].Add(temp_update_bars);


                        // Bid and ask size totals on the secondary axis.
                        obfxCurrentTimeFrameAvgBidSizeTotalsPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " BidSizeTotal",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Green, SymbolType.None));
                        obfxCurrentTimeFrameAvgAskSizeTotalsPlot[time_frame_index].Add(new LineItem(obfxInstrumentsSubscribed[security_index] + " AskSizeTotal",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 },
                            Color.Red, SymbolType.None));
                        obfxCurrentTimeFrameAvgBidSizeTotalsPlot[time_frame_index][obfxCurrentTimeFrameAvgBidSizeTotalsPlot[time_frame_index].Count - 1].IsY2Axis = true;
                        obfxCurrentTimeFrameAvgAskSizeTotalsPlot[time_frame_index][obfxCurrentTimeFrameAvgAskSizeTotalsPlot[time_frame_index].Count - 1].IsY2Axis = true;

                        // Green and red bar pair for the size totals, with legend labels hidden.
                        HiLowBarItem[] temp_bars_2 = new HiLowBarItem[2];
                        temp_bars_2[0] = new HiLowBarItem(obfxInstrumentsSubscribed[security_index] + " Delta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() }, new double[] { 0 }, new double[] { 0 }, Color.Green);
                        temp_bars_2[0].Label.IsVisible = false;
                        temp_bars_2[0].IsY2Axis = true;
                        temp_bars_2[0].Bar.Fill = new Fill(Color.Green);

                        temp_bars_2[1] = new HiLowBarItem(obfxInstrumentsSubscribed[security_index] + " Delta",
                            new double[] { obfxTimeFrameEnd[time_frame_index].ToOADate() },
                            new double[] { 0 }, new double[] { 0 }, Color.Red);
                        temp_bars_2[1].Label.IsVisible = false;
                        temp_bars_2[1].IsY2Axis = true;
                        temp_bars_2[1].Bar.Fill = new Fill(Color.Red);

                        obfxCurrentTimeFrameAvgBidAskSizeTotalsDifferencePlot[time_frame_index].Add(temp_bars_2);




                        // Five windows per time frame and instrument: 0 bid/ask delta lines, 1
                        // cumulative delta, 2 bid-ask delta bars, 3 update counts, 4 book sizes.
                        // The fixed form indexes set near the top refer to these positions.
                        Form[] c_current_forms = new Form[5];
                        ZedGraphControl[] c_current_zedGraphControl = new ZedGraphControl[5];

                        // Title prefix for all five windows, for example "X 60sec" for a 60-second
                        // frame.
                        string zedGraphPlotTitle = obfxInstrumentsSubscribed[security_index] + " "
                                                    + obfxTimeFramesInSeconds[time_frame_index].ToString() + "sec";

                        // All five windows are built the same way; only the control name, the
                        // title suffix and the set of curves differ.
                        var currentZedFrm = c_current_forms[0] = new System.Windows.Forms.Form();
                        var currentZedGraph = c_current_zedGraphControl[0] = new ZedGraphControl();
                        // Setting Visible to true shows the window at once. All five windows of a
                        // pair share the one flag for this time frame and instrument.
                        currentZedFrm.Visible = obfxCurrentTimeFrameFormVisible[time_frame_index][security_index];
                        // Anchored on all sides so the chart resizes with the window. The control
                        // is 8 pixels narrower and shorter than the 1210 × 764 client area, which
                        // leaves a 4-pixel border on every side.
                        currentZedGraph.Anchor = ((System.Windows.Forms.AnchorStyles)
                            ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                        currentZedGraph.Location = new System.Drawing.Point(4, 4);
                        currentZedGraph.Margin = new System.Windows.Forms.Padding(4);
                        currentZedGraph.Name = "bid delta, ask delta";
                        currentZedGraph.ScrollGrace = 0D;
                        currentZedGraph.ScrollMaxX = 0D;
                        currentZedGraph.ScrollMaxY = 0D;
                        currentZedGraph.ScrollMaxY2 = 0D;
                        currentZedGraph.ScrollMinX = 0D;
                        currentZedGraph.ScrollMinY = 0D;
                        currentZedGraph.ScrollMinY2 = 0D;
                        currentZedGraph.Size = new System.Drawing.Size(1202, 756);
                        currentZedGraph.TabIndex = 0;
                        currentZedFrm.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        currentZedFrm.ClientSize = new System.Drawing.Size(1210, 764);
                        currentZedFrm.Controls.Add(currentZedGraph);
                        // Reuses the owning form's icon.
                        currentZedFrm.Icon = this.Icon;
                        currentZedFrm.Name = "frmAttempt1";
                        currentZedFrm.Text = zedGraphPlotTitle + ": Bid/Ask Delta";
                        currentZedGraph.ResumeLayout(false);
                        currentZedGraph.PerformLayout();
                        currentZedFrm.ResumeLayout(false);
                        // Window background is a 45-degree gradient from white to peru. The master
                        // legend is hidden, while the pane's own legend is shown.
                        MasterPane masterPane = currentZedGraph.MasterPane;
                        masterPane.Title.IsVisible = true;
                        masterPane.Fill = new Fill(Color.White, Color.Peru, 45.0F);
                        masterPane.Legend.IsVisible = false;
                        // Only the first pane of the master pane is used. Its curve list is
                        // cleared before this window's series are added.
                        GraphPane pane = currentZedGraph.MasterPane.PaneList[0];
                        pane.CurveList.Clear();
                        // A Date x axis lets the OLE Automation date x values seeded above read as
                        // times.
                        pane.XAxis.Type = AxisType.Date;
                        pane.XAxis.Title.IsVisible = false;
                        pane.YAxis.Title.IsVisible = false;
                        // The secondary axis is shown because every series except the best bid is
                        // drawn on it.
                        pane.Y2Axis.IsVisible = true;
                        pane.Y2Axis.Title.IsVisible = false;
                        pane.Title.Text = "";
                        pane.Title.IsVisible = false;
                        pane.Legend.IsVisible = true;
                        pane.BarSettings.MinBarGap = 0F;
                        pane.BarSettings.MinClusterGap = 0F;
                        // Clustered bars with zero gaps, so a green and a red bar at the same x
                        // sit side by side.
                        pane.BarSettings.Type = BarType.Cluster;
                        pane.YAxis.MajorGrid.IsVisible = true;
                        pane.YAxis.MajorGrid.Color = Color.DarkGray;
                        pane.Fill = new Fill(Color.LightGray);
                        pane.Chart.Fill = new Fill(Color.LightSkyBlue);
                        pane.Legend.Fill = new Fill(Color.LightGray);
                        // Window 0: best bid plus the bid and ask delta lines.
                        pane.CurveList.Add(obfxCurrentTimeFrameBestBidPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameBidDeltaPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameAskDeltaPlot[time_frame_index][security_index]);
                        // Both price labels, shared with the other four windows of this pair.
                        pane.GraphObjList.Add(obfxDisplayedBidPriceTextObject[time_frame_index][security_index]);
                        pane.GraphObjList.Add(obfxDisplayedAskPriceTextObject[time_frame_index][security_index]);
                        // AxisChange recalculates axis ranges from the current curve data. It runs
                        // again after SetLayout, using a Graphics from the owning form that the
                        // using block disposes.
                        currentZedGraph.MasterPane.AxisChange();
                        using (Graphics g = this.CreateGraphics())
                        {
                            masterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                            currentZedGraph.AxisChange();
                        }
                        // Redraws the control with the seeded data.
                        currentZedGraph.Refresh();

                        // Window 1: best bid and cumulative delta. Its position matches
                        // obfxCurrentTimeFrameCumulativeBidAskDeltaPlotFormIndex.
                        currentZedFrm = c_current_forms[1] = new System.Windows.Forms.Form();
                        currentZedGraph = c_current_zedGraphControl[1] = new ZedGraphControl();
                        currentZedFrm.Visible = obfxCurrentTimeFrameFormVisible[time_frame_index][security_index];
                        currentZedGraph.Anchor = ((System.Windows.Forms.AnchorStyles)
                            ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                        currentZedGraph.Location = new System.Drawing.Point(4, 4);
                        currentZedGraph.Margin = new System.Windows.Forms.Padding(4);
                        currentZedGraph.Name = "cumulative delta";
                        currentZedGraph.ScrollGrace = 0D;
                        currentZedGraph.ScrollMaxX = 0D;
                        currentZedGraph.ScrollMaxY = 0D;
                        currentZedGraph.ScrollMaxY2 = 0D;
                        currentZedGraph.ScrollMinX = 0D;
                        currentZedGraph.ScrollMinY = 0D;
                        currentZedGraph.ScrollMinY2 = 0D;
                        currentZedGraph.Size = new System.Drawing.Size(1202, 756);
                        currentZedGraph.TabIndex = 0;
                        currentZedFrm.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        currentZedFrm.ClientSize = new System.Drawing.Size(1210, 764);
                        currentZedFrm.Controls.Add(currentZedGraph);
                        currentZedFrm.Icon = this.Icon;
                        currentZedFrm.Name = "frmAttempt1";
                        currentZedFrm.Text = zedGraphPlotTitle + ": Cumulative Delta";
                        currentZedGraph.ResumeLayout(false);
                        currentZedGraph.PerformLayout();
                        currentZedFrm.ResumeLayout(false);
                        masterPane = currentZedGraph.MasterPane;
                        masterPane.Title.IsVisible = true;
                        masterPane.Fill = new Fill(Color.White, Color.Peru, 45.0F);
                        masterPane.Legend.IsVisible = false;
                        pane = currentZedGraph.MasterPane.PaneList[0];
                        pane.CurveList.Clear();
                        pane.XAxis.Type = AxisType.Date;
                        pane.XAxis.Title.IsVisible = false;
                        pane.YAxis.Title.IsVisible = false;
                        pane.Y2Axis.IsVisible = true;
                        pane.Y2Axis.Title.IsVisible = false;
                        pane.Title.Text = "";
                        pane.Title.IsVisible = false;
                        pane.Legend.IsVisible = true;
                        pane.BarSettings.MinBarGap = 0F;
                        pane.BarSettings.MinClusterGap = 0F;
                        pane.BarSettings.Type = BarType.Cluster;
                        pane.YAxis.MajorGrid.IsVisible = true;
                        pane.YAxis.MajorGrid.Color = Color.DarkGray;
                        pane.Fill = new Fill(Color.LightGray);
                        pane.Chart.Fill = new Fill(Color.LightSkyBlue);
                        pane.Legend.Fill = new Fill(Color.LightGray);
                        pane.CurveList.Add(obfxCurrentTimeFrameBestBidPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameCumulativeBidAskDeltaPlot[time_frame_index][security_index]);
                        pane.GraphObjList.Add(obfxDisplayedBidPriceTextObject[time_frame_index][security_index]);
                        pane.GraphObjList.Add(obfxDisplayedAskPriceTextObject[time_frame_index][security_index]);
                        currentZedGraph.MasterPane.AxisChange();
                        using (Graphics g = this.CreateGraphics())
                        {
                            masterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                            currentZedGraph.AxisChange();
                        }
                        currentZedGraph.Refresh();


                        // Window 2: best bid plus the green and red bid-ask delta bars.
                        currentZedFrm = c_current_forms[2] = new System.Windows.Forms.Form();
                        currentZedGraph = c_current_zedGraphControl[2] = new ZedGraphControl();
                        currentZedFrm.Visible = obfxCurrentTimeFrameFormVisible[time_frame_index][security_index];
                        currentZedGraph.Anchor = ((System.Windows.Forms.AnchorStyles)
                            ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                        currentZedGraph.Location = new System.Drawing.Point(4, 4);
                        currentZedGraph.Margin = new System.Windows.Forms.Padding(4);
                        currentZedGraph.Name = "bidask delta";
                        currentZedGraph.ScrollGrace = 0D;
                        currentZedGraph.ScrollMaxX = 0D;
                        currentZedGraph.ScrollMaxY = 0D;
                        currentZedGraph.ScrollMaxY2 = 0D;
                        currentZedGraph.ScrollMinX = 0D;
                        currentZedGraph.ScrollMinY = 0D;
                        currentZedGraph.ScrollMinY2 = 0D;
                        currentZedGraph.Size = new System.Drawing.Size(1202, 756);
                        currentZedGraph.TabIndex = 0;
                        currentZedFrm.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        currentZedFrm.ClientSize = new System.Drawing.Size(1210, 764);
                        currentZedFrm.Controls.Add(currentZedGraph);
                        currentZedFrm.Icon = this.Icon;
                        currentZedFrm.Name = "frmAttempt1";
                        currentZedFrm.Text = zedGraphPlotTitle + ": BidAsk Delta";
                        currentZedGraph.ResumeLayout(false);
                        currentZedGraph.PerformLayout();
                        currentZedFrm.ResumeLayout(false);
                        masterPane = currentZedGraph.MasterPane;
                        masterPane.Title.IsVisible = true;
                        masterPane.Fill = new Fill(Color.White, Color.Peru, 45.0F);
                        masterPane.Legend.IsVisible = false;
                        pane = currentZedGraph.MasterPane.PaneList[0];
                        pane.CurveList.Clear();
                        pane.XAxis.Type = AxisType.Date;
                        pane.XAxis.Title.IsVisible = false;
                        pane.YAxis.Title.IsVisible = false;
                        pane.Y2Axis.IsVisible = true;
                        pane.Y2Axis.Title.IsVisible = false;
                        pane.Title.Text = "";
                        pane.Title.IsVisible = false;
                        pane.Legend.IsVisible = true;
                        pane.BarSettings.MinBarGap = 0F;
                        pane.BarSettings.MinClusterGap = 0F;
                        pane.BarSettings.Type = BarType.Cluster;
                        pane.YAxis.MajorGrid.IsVisible = true;
                        pane.YAxis.MajorGrid.Color = Color.DarkGray;
                        pane.Fill = new Fill(Color.LightGray);
                        pane.Chart.Fill = new Fill(Color.LightSkyBlue);
                        pane.Legend.Fill = new Fill(Color.LightGray);
                        pane.CurveList.Add(obfxCurrentTimeFrameBestBidPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameBidAskDeltaPlot[time_frame_index][security_index][0]);
                        pane.CurveList.Add(obfxCurrentTimeFrameBidAskDeltaPlot[time_frame_index][security_index][1]);
                        pane.GraphObjList.Add(obfxDisplayedBidPriceTextObject[time_frame_index][security_index]);
                        pane.GraphObjList.Add(obfxDisplayedAskPriceTextObject[time_frame_index][security_index]);
                        currentZedGraph.MasterPane.AxisChange();
                        using (Graphics g = this.CreateGraphics())
                        {
                            masterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                            currentZedGraph.AxisChange();
                        }
                        currentZedGraph.Refresh();

                        // Window 3: best bid, the bid and ask update counts, and their green and
                        // red bars.
                        currentZedFrm = c_current_forms[3] = new System.Windows.Forms.Form();
                        currentZedGraph = c_current_zedGraphControl[3] = new ZedGraphControl();
                        currentZedFrm.Visible = obfxCurrentTimeFrameFormVisible[time_frame_index][security_index];
                        currentZedGraph.Anchor = ((System.Windows.Forms.AnchorStyles)
                            ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                        currentZedGraph.Location = new System.Drawing.Point(4, 4);
                        currentZedGraph.Margin = new System.Windows.Forms.Padding(4);
                        currentZedGraph.Name = "bid/ask updates#";
                        currentZedGraph.ScrollGrace = 0D;
                        currentZedGraph.ScrollMaxX = 0D;
                        currentZedGraph.ScrollMaxY = 0D;
                        currentZedGraph.ScrollMaxY2 = 0D;
                        currentZedGraph.ScrollMinX = 0D;
                        currentZedGraph.ScrollMinY = 0D;
                        currentZedGraph.ScrollMinY2 = 0D;
                        currentZedGraph.Size = new System.Drawing.Size(1202, 756);
                        currentZedGraph.TabIndex = 0;
                        currentZedFrm.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        currentZedFrm.ClientSize = new System.Drawing.Size(1210, 764);
                        currentZedFrm.Controls.Add(currentZedGraph);
                        currentZedFrm.Icon = this.Icon;
                        currentZedFrm.Name = "frmAttempt1";
                        currentZedFrm.Text = zedGraphPlotTitle + ": Bid/Ask Updates#";
                        currentZedGraph.ResumeLayout(false);
                        currentZedGraph.PerformLayout();
                        currentZedFrm.ResumeLayout(false);
                        masterPane = currentZedGraph.MasterPane;
                        masterPane.Title.IsVisible = true;
                        masterPane.Fill = new Fill(Color.White, Color.Peru, 45.0F);
                        masterPane.Legend.IsVisible = false;
                        pane = currentZedGraph.MasterPane.PaneList[0];
                        pane.CurveList.Clear();
                        pane.XAxis.Type = AxisType.Date;
                        pane.XAxis.Title.IsVisible = false;
                        pane.YAxis.Title.IsVisible = false;
                        pane.Y2Axis.IsVisible = true;
                        pane.Y2Axis.Title.IsVisible = false;
                        pane.Title.Text = "";
                        pane.Title.IsVisible = false;
                        pane.Legend.IsVisible = true;
                        pane.BarSettings.MinBarGap = 0F;
                        pane.BarSettings.MinClusterGap = 0F;
                        pane.BarSettings.Type = BarType.Cluster;
                        pane.YAxis.MajorGrid.IsVisible = true;
                        pane.YAxis.MajorGrid.Color = Color.DarkGray;
                        pane.Fill = new Fill(Color.LightGray);
                        pane.Chart.Fill = new Fill(Color.LightSkyBlue);
                        pane.Legend.Fill = new Fill(Color.LightGray);
                        pane.CurveList.Add(obfxCurrentTimeFrameBestBidPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameBidUpdatesNumberPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameAskUpdatesNumberPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameBidAskUpdatesNumberDifferencePlot[time_frame_index][security_index][0]);
                        pane.CurveList.Add(obfxCurrentTimeFrameBidAskUpdatesNumberDifferencePlot[time_frame_index][security_index][1]);
                        pane.GraphObjList.Add(obfxDisplayedBidPriceTextObject[time_frame_index][security_index]);
                        pane.GraphObjList.Add(obfxDisplayedAskPriceTextObject[time_frame_index][security_index]);
                        currentZedGraph.MasterPane.AxisChange();
                        using (Graphics g = this.CreateGraphics())
                        {
                            masterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                            currentZedGraph.AxisChange();
                        }
                        currentZedGraph.Refresh();


                        // Window 4: best bid, the bid and ask size totals, and their green and red
                        // bars. Its position matches obfxBookSizeSpikeFormIndex.
                        currentZedFrm = c_current_forms[4] = new System.Windows.Forms.Form();
                        currentZedGraph = c_current_zedGraphControl[4] = new ZedGraphControl();
                        currentZedFrm.Visible = obfxCurrentTimeFrameFormVisible[time_frame_index][security_index];
                        currentZedGraph.Anchor = ((System.Windows.Forms.AnchorStyles)
                            ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                            | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                        currentZedGraph.Location = new System.Drawing.Point(4, 4);
                        currentZedGraph.Margin = new System.Windows.Forms.Padding(4);
                        currentZedGraph.Name = "bid/ask size totals";
                        currentZedGraph.ScrollGrace = 0D;
                        currentZedGraph.ScrollMaxX = 0D;
                        currentZedGraph.ScrollMaxY = 0D;
                        currentZedGraph.ScrollMaxY2 = 0D;
                        currentZedGraph.ScrollMinX = 0D;
                        currentZedGraph.ScrollMinY = 0D;
                        currentZedGraph.ScrollMinY2 = 0D;
                        currentZedGraph.Size = new System.Drawing.Size(1202, 756);
                        currentZedGraph.TabIndex = 0;
                        currentZedFrm.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
                        currentZedFrm.ClientSize = new System.Drawing.Size(1210, 764);
                        currentZedFrm.Controls.Add(currentZedGraph);
                        currentZedFrm.Icon = this.Icon;
                        currentZedFrm.Name = "frmAttempt1";
                        currentZedFrm.Text = zedGraphPlotTitle + ": Bid/Ask Book Sizes";
                        currentZedGraph.ResumeLayout(false);
                        currentZedGraph.PerformLayout();
                        currentZedFrm.ResumeLayout(false);
                        masterPane = currentZedGraph.MasterPane;
                        masterPane.Title.IsVisible = true;
                        masterPane.Fill = new Fill(Color.White, Color.Peru, 45.0F);
                        masterPane.Legend.IsVisible = false;
                        pane = currentZedGraph.MasterPane.PaneList[0];
                        pane.CurveList.Clear();
                        pane.XAxis.Type = AxisType.Date;
                        pane.XAxis.Title.IsVisible = false;
                        pane.YAxis.Title.IsVisible = false;
                        pane.Y2Axis.IsVisible = true;
                        pane.Y2Axis.Title.IsVisible = false;
                        pane.Title.Text = "";
                        pane.Title.IsVisible = false;
                        pane.Legend.IsVisible = true;
                        pane.BarSettings.MinBarGap = 0F;
                        pane.BarSettings.MinClusterGap = 0F;
                        pane.BarSettings.Type = BarType.Cluster;
                        pane.YAxis.MajorGrid.IsVisible = true;
                        pane.YAxis.MajorGrid.Color = Color.DarkGray;
                        pane.Fill = new Fill(Color.LightGray);
                        pane.Chart.Fill = new Fill(Color.LightSkyBlue);
                        pane.Legend.Fill = new Fill(Color.LightGray);
                        pane.CurveList.Add(obfxCurrentTimeFrameBestBidPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameAvgBidSizeTotalsPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameAvgAskSizeTotalsPlot[time_frame_index][security_index]);
                        pane.CurveList.Add(obfxCurrentTimeFrameAvgBidAskSizeTotalsDifferencePlot[time_frame_index][security_index][0]);
                        pane.CurveList.Add(obfxCurrentTimeFrameAvgBidAskSizeTotalsDifferencePlot[time_frame_index][security_index][1]);
                        pane.GraphObjList.Add(obfxDisplayedBidPriceTextObject[time_frame_index][security_index]);
                        pane.GraphObjList.Add(obfxDisplayedAskPriceTextObject[time_frame_index][security_index]);
                        currentZedGraph.MasterPane.AxisChange();
                        using (Graphics g = this.CreateGraphics())
                        {
                            masterPane.SetLayout(g, PaneLayout.SquareRowPreferred);
                            currentZedGraph.AxisChange();
                        }
                        currentZedGraph.Refresh();

                        // Stored at [time_frame_index][security_index], the same addressing as the
                        // state lists.
                        obfxCurrentTimeFrameForm[time_frame_index].Add(c_current_forms);
                        obfxCurrentTimeFrameZedGraphControl[time_frame_index].Add(c_current_zedGraphControl);

                        // Every window gets the same FormClosing handler,
                        // OnUserFormClosingHideOnly.
                        for(int form_index=0; form_index<c_current_forms.Length; form_index++)
                            c_current_forms[form_index].FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnUserFormClosingHideOnly);
                    }
                }
            }
            catch (Exception e)
            {
                // Error details go to obfxErrorMessages under the write lock of lockOnLists.
                // Everything built before the exception stays in place, so some lists may be only
                // partly filled.
                lockOnLists.EnterWriteLock();
                try
                {
                    // Three entries per exception, in this order: source, stack trace, message.
                    obfxErrorMessages.Add(e.Source);
                    obfxErrorMessages.Add(e.StackTrace);
                    obfxErrorMessages.Add(e.Message);
                }
                finally { lockOnLists.ExitWriteLock(); }
            }
        }
    }
}
