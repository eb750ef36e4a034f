/*
 * Declares the main window's shared state and builds the window at start-up. Its fields hold the
 * settings, buffers, sockets, locks and plot objects that the feed handlers and live plots of this
 * partial class work on. Most steps of the constructor sit in their own try block. Each such catch
 * records a header, message and stack trace in iqFeedErrorMessages, writes them to a dated HFF log
 * file and clears the list, so one failing step does not stop the next. Small helpers manage the
 * logs list box, the theme lists, pause toggling and closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using ZedGraph;
using DataAccess;
using TradingRelated;
using System.Diagnostics;
using System.Globalization;
using System.Management;

namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {
        #region variable declarations

        #region general variable declarations
        /// <summary>
        /// The constructor makes this the current thread's culture, so numbers and dates on this
        /// thread are parsed and formatted the en-US way, with a dot as the decimal separator.
        /// fr-FR, held in euCulture, writes a comma instead.
        /// </summary>
        CultureInfo usCulture = new CultureInfo("en-US");
        CultureInfo euCulture = new CultureInfo("fr-FR");

        /// <summary>
        /// Static, so every instance of the form reads and writes the same
        /// m_tick_frequency_selected value through it, and code without a form reference can reach
        /// it.
        /// </summary>
        public static double DataFrequencyInSeconds { get { return m_tick_frequency_selected; } set { m_tick_frequency_selected = value; } }

        /// <summary>
        /// Starts as the enum's default value. In HFF mode the constructor sets it to IQFeed, then
        /// possibly to the value read from the platform settings file.
        /// </summary>
        HFFPlatformToConnectTo hffPlatformToConnectTo;
        public HFFPlatformToConnectTo MyHFFPlatformToConnectTo { get { return hffPlatformToConnectTo; } }

        bool hffConnectionToPlatformDataAttempted;
        public bool HFFConnectionToPlatformDataAttempted { get { return hffConnectionToPlatformDataAttempted; } }

        /// <summary>
        /// Interval in milliseconds; 100 ms gives ten timer ticks per second.
        /// </summary>
        int m_timer_frequency_milliseconds = 100;

        /// <summary>
        /// The cap UpdateListBoxLogs enforces: once more than 300 lines are held, the oldest ones
        /// go first.
        /// </summary>
        int listBoxLogsMaxMessages = 300;

        //ninja trader variables
        public enum MathLibraryType { HFF, NonHFF };
        /// <summary>
        /// Declared NonHFF, but the constructor sets HFF before anything else runs, so the HFF
        /// branches of the constructor are the ones taken.
        /// </summary>
        MathLibraryType mathLibraryType = MathLibraryType.NonHFF;
        public MathLibraryType MyMathLibraryType { get { return mathLibraryType; } }

        //hff theme variables
        List<String> colorNames = new List<String>();
        List<String> visualSettingsInputNames = new List<String>();
        List<String> visualSettingsInputValuesAsStrings = new List<String>();
        /// <summary>
        /// These properties hand out the lists themselves, not copies, so callers that add or
        /// remove items change the form's own lists.
        /// </summary>
        public List<string> ColorNames { get { return colorNames; } }
        public List<string> VisualSettingsInputNames { get { return visualSettingsInputNames; } }
        public List<string> VisualSettingsInputValuesAsStrings { get { return visualSettingsInputValuesAsStrings; } }

        /// <summary>
        /// Each theme colour comes as a Default and a User pair that start with the same value, so
        /// before any change the user choice equals the default.
        /// </summary>
        Color hffChartFillColorDefault = Color.LightSkyBlue, hffChartFillColorUser = Color.LightSkyBlue;
        Color hffChartBorderColorDefault = Color.LightGray, hffChartBorderColorUser = Color.LightGray;
        Color hffChartLegendFillColorDefault = Color.LightGray, hffChartLegendFillColorUser = Color.LightGray;
        Color hffChartLegendFontColorDefault = Color.Black, hffChartLegendFontColorUser = Color.Black;
        Color hffChartAxisGridColorDefault = Color.DarkGray, hffChartAxisGridColorUser = Color.DarkGray;
        Color hffChartAxisLabelsColorDefault = Color.Black, hffChartAxisLabelsColorUser = Color.Black;
        Color hffChartPriceGraphColorDefault = Color.Blue, hffChartPriceGraphColorUser = Color.Blue;
        Color hffChartDeltaGraphColorDefault = Color.Black, hffChartDeltaGraphColorUser = Color.Black;
        Color hffChartVolumeGraphColorDefault = Color.Black, hffChartVolumeGraphColorUser = Color.Black;
        Color hffChartBidVolumeGraphColorDefault = Color.Red, hffChartBidVolumeGraphColorUser = Color.Red;
        Color hffChartBidQuoteColorDefault = Color.Green, hffChartBidQuoteColorUser = Color.Green;
        Color hffChartAskQuoteColorDefault = Color.Red, hffChartAskQuoteColorUser = Color.Red;
        Color hffVolumeBoxColorDefault = Color.WhiteSmoke, hffVolumeBoxColorUser = Color.WhiteSmoke;
        Color hffVolumeBoxBidFontColorDefault = Color.DarkRed, hffVolumeBoxBidFontColorUser = Color.DarkRed;
        Color hffVolumeBoxAskFontColorDefault = Color.Black, hffVolumeBoxAskFontColorUser = Color.Black;
        Color hffVolumeAtPriceThresholdColorDefault = Color.Green, hffVolumeAtPriceThresholdColorUser = Color.Green;
        Color hffAlgorithmicVolumeThresholdColorDefault = Color.Yellow, hffAlgorithmicVolumeThresholdColorUser = Color.Yellow;
        Color hffReplenishedVolumeThresholdColorDefault = Color.Orange, hffReplenishedVolumeThresholdColorUser = Color.Orange;
        Color hffSweptVolumeThresholdColorDefault = Color.Red, hffSweptVolumeThresholdColorUser = Color.Red;
        Color hffLongDeltaDivergenceColorDefault = Color.Green, hffLongDeltaDivergenceColorUser = Color.Green;
        Color hffShortDeltaDivergenceColorDefault = Color.Red, hffShortDeltaDivergenceColorUser = Color.Red;
        Color hffOrderFlowSuppResStartPointColorDefault = Color.White, hffOrderFlowSuppResStartPointColorUser = Color.White;
        Color hffOrderFlowSupportColorDefault = Color.Red, hffOrderFlowSupportColorUser = Color.Red;
        Color hffOrderFlowResistanceColorDefault = Color.Red, hffOrderFlowResistanceColorUser = Color.Red;

        /// <summary>
        /// Font size pair for the volume boxes, kept the same way as the colour pairs above, with
        /// default and user starting equal.
        /// </summary>
        float hffVolumeBoxFontSizeDefault = 6f, hffVolumeBoxFontSizeUser = 6f;


        //this object is used to lock the objects that get updated by the listener thread
        // and the get used by the main window thread, to create the data for the plots
        //
        ReaderWriterLockSlim lockOnLists = new ReaderWriterLockSlim();
        /// <summary>
        /// A plain monitor lock, separate from lockOnLists. ReaderWriterLockSlim lets many readers
        /// in at once but only one writer, while a lock on this object admits one thread of any
        /// kind.
        /// </summary>
        object lockObject = new object();

        csStatisticsMath _csStatisticsMath = new csStatisticsMath();
        csDatabaseRelated _csDatabaseRelated = new csDatabaseRelated();

        #endregion

        #region obfx variable declarations
        /// <summary>
        /// The threshold of 20,000 is twice the 10,000 messages to keep.
        /// </summary>
        int obfxErrorMessagesToKeep = 10000;
        int obfxErrorMessagesThreshold = 20000;
        ASCIIEncoding ascii = new ASCIIEncoding();
        byte[] obfxPipeClientBuffer = new Byte[2000];
        List<String> obfxErrorMessages = new List<String>();
        List<String> stringsRead = new List<String>();

        List<String> obfxInstrumentsSubscribed = new List<String>();

        int obfxFileSequence = -1;

        /// <summary>
        /// 10,000,000 bytes, the same limit as the IQFeed Level 1 and Level 2 buffer limits below.
        /// </summary>
        int obfxBufferByteLimit = 10000000;

        int obfxPriceEntryLength = 6;

        string obfxBid = "B";

        /// <summary>
        /// Separators are kept as char arrays, the form String.Split takes.
        /// </summary>
        char[] semicolonDelimiter = { ';' };
        char[] tildeDelimiter = { '~' };

        #region obfx Book Size Spike indicator variables
        double obfxMFSIDepthInPips = 1;

        int obfxMFSITimeFrameInMinutes = 1;

        // in seconds
        int obfxLivePlotTimerTicksToRedraw = 2;
        int obfxLivePlotTimerTicksSinceRedraw = 0;

        //live plot price for how many minutes
        // 200 = about 3 and 1/3 hours
        //
        int obfxLivePlotShowNMinutes = 200;

        //this number was determined empirically to make the bid price
        // text label disapear 5 minutes level
        //
        // 1 millisecond == 1/86400000 = 0.00000001157407407407407407407407 of a day
        // 1 second == 1000 * 1/86400000 = 0.00001157407407407407407407407 of a day
        // 30 seconds == 30 * 0.00001157407407407407407407407 = 0.0003472222222222222222222222 of a day
        // 60 seconds == 60 * 0.00001157407407407407407407407 = 0.0006944444444444444444444444 of a day
        // 120 seconds == 120 * 0.00001157407407407407407407407 = 0.0013888888888888888888888889 of a day
        //
        double obfxDisplayBidPriceTextLabelTimeShift = 120.0 * 0.00001157407407407407407407407;

        //we need to store more data points to be able to plot what happened
        // some time in the past
        //
        int obfxStoreNTimeFrameDataPoints = 10000;

        string obfxBookSizeSpikePlotTitle = "OBFXBookSizeSpikePlot";

        string obfxDeltaDivergencePlotTitle = "OBFXDeltaDivergencePlot";

        #endregion

        #endregion

        #region running program variable delcarations
        //the code below starts getting historical data and initializes some variables
        // necessary for the running of the program
        //
        public string[] m_securities_selected = new string[2];
        /// <summary>
        /// Like m_securities_selected, these arrays are sized for two entries, so index 0 and 1 are
        /// the only valid slots; m_axis_selected likewise holds two axis numbers.
        /// </summary>
        public string[] m_yield_types_selected = new string[2];
        public string[] m_formulas_defined = new string[2];
        public int[] m_axis_selected = new int[2];
        public string[] m_titles_defined = new string[2];
        public List<csTimeSeries> m_original_tick_data_time_series = new List<csTimeSeries>();
        public csTimeSeries m_original_tick_data_times_and_prices_only = new csTimeSeries();
        public List<csOHLCData> m_original_ohlc_data_list = new List<csOHLCData>();

        public List<csOHLCData> mfsiData = new List<csOHLCData>();

        public List<double[]> obfxTickDataInfo = new List<double[]>();

        double obfxVolumeHalfTickSize = 0.0000005;

        bool redrawMFSI = true;

        public ArrayList m_security_list = new ArrayList();

        public ArrayList m_axis_list = new ArrayList();

        /// <summary>
        /// Keyed by a double price. A key matches only an exactly equal double, so two prices that
        /// print the same but differ in their last bits land in separate entries.
        /// </summary>
        public Dictionary<double, double> m_price_to_volume_history = new Dictionary<double, double>();

        public double volumeTickSizeCoefficient=1.0;

        String m_tick_data_initial_path = "";
        String m_spliced_tick_data_initial_path = "";
        String m_raw_tick_data_initial_path = "";
        String m_ohlc_data_initial_path = "";
        String m_ohlc_one_minute_data_initial_path = "";
        String m_ohlc_ten_second_data_initial_path = "";

        /// <summary>
        /// Indicator window: 20 periods of 10 minutes each cover 200 minutes.
        /// </summary>
        public double m_indicator_period_length_in_minutes = 10;
        public double m_indicator_periods = 20;

        double m_obfx_bid_ask_book_size_ratio_min = 0.1;

        double m_obfx_indicator_time_frame_in_seconds = 60;      

        double m_supply_demand_interval_value = 1;
        double m_supply_demand_interval_strength = 3;

        string m_formula_x = "";
        string m_formula_y = "";

        string m_expiry_default = "Front";
        string m_expiry_volume = "Volume";

        public ArrayList m_securities_selected_time_series = new ArrayList();
        public List<csPlot> m_plot_objects = new List<csPlot>();
        csPlot m_regression_plot = new csPlot();
        csPlot m_forecast_plot = new csPlot();

        double m_default_tick_frequency = 5;

        /// <summary>
        /// Convert.ToDateTime with a null string returns DateTime.MinValue rather than throwing, so
        /// both selected times start at the minimum date.
        /// </summary>
        DateTime m_start_time_selected = Convert.ToDateTime((string)null);
        DateTime m_end_time_selected = Convert.ToDateTime((string)null);
        /// <summary>
        /// Evaluated once when the form is built, so these dates stay on the day of start-up if the
        /// program runs past midnight.
        /// </summary>
        DateTime m_date_selected = DateTime.Today;
        DateTime m_multiday_start_date = DateTime.Today;
        
        /// <summary>
        /// Only four colours are listed, in this fixed order.
        /// </summary>
        Color[] m_available_colors = new Color[] { Color.Black, Color.Red, Color.Brown, Color.Blue };
        public ArrayList m_colors_used = new ArrayList();

        GraphPane multipleGraphsPane = new GraphPane();

        int m_moving_average_points = 12;
        double m_exp_decay = 0.982;
        double m_volume_time_interval = 5;
        double m_up_down_volume_time_interval = 20;
        double m_volume_at_price_history_time_interval = 5;
        double m_value_area_time_interval = 30;
        double m_volume_period_in_contracts = 5000;
        double m_support_resistance_contracts = 200;
        double m_order_flow_pressure_contracts = 200;        

        double m_price_delta_divergence_ticks_threshold = 4;                ////////////////////////////////
        double m_price_delta_divergence_upper_bound_ticks = 2;              //        iterative search        //
        double m_price_delta_divergence_lower_bound_ticks = 2;              //                                //
        double m_price_delta_divergence_percent_threshold = 100;            ////////////////////////////////
        double m_price_delta_divergence_contract_threshold = 1000;
        double m_price_delta_divergence_max_time_forward = 15;
        double m_price_delta_divergence_max_price_range_ticks = 4;          // min50%PriceRangeFromLastPriceLevel

        double m_trade_parameter1 = -1;

        double m_directional_change_threshold_ticks = 15;
        double m_max_ticks_from_directional_change = 10;

        int m_directional_change_lookback_number = 50000;

        /// <summary>
        /// 10.0 / 60.0 is about 0.1667 and 5.0 / 60.0 about 0.0833. The division is done in double,
        /// so the fractions are kept instead of being truncated to 0 as the integer division 10 /
        /// 60 would be.
        /// </summary>
        double m_min_time_level_not_broken = 10.0 / 60.0;
        double m_min_time_before_an_approach = 5.0 / 60.0;
        double m_min_time_after_an_approach = 5.0 / 60.0;

        double m_quick_move_min_ticks = 10;
        double m_quick_move_min_time_frame = 5;

        string m_formula_to_forecast = "";
        /// <summary>
        /// Built once at construction from today's date at 10:00:00, so a form created late in the
        /// evening still holds that morning's 10:00.
        /// </summary>
        DateTime m_forecast_start_time = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 10, 0, 0);
        double m_forecast_confidence = 0.5;
        double m_default_confidence = 0.5;
        DateTime m_prediction_date_selected = DateTime.Today;
        string m_security_to_predict_run_code ="CT5A";

        double m_dir_change_size = 0.5;
        double m_min_move_size = 1;

        double m_replay_period_value = 1;
        /// <summary>
        /// Whole-number part of m_replay_period_value; both start at 1, so they agree until one of
        /// them is changed.
        /// </summary>
        int m_replay_period_value_integer_part = 1;

        /// <summary>
        /// Both last-index markers start at -1, one below the first valid list index 0.
        /// </summary>
        int m_replay_current_update_last_index = -1;
        int m_replay_current_update_level2_last_index = -1;

        double m_replay_show_n_minutes = 15;

        string m_replay_exchange_ticker = string.Empty;

        int m_replay_screen_updates_per_second = 1;

        /// <summary>
        /// The current speed-up factor starts at 1 against a cap of 10.
        /// </summary>
        double m_replay_max_speedup_factor = 10;
        double m_replay_current_speedup_factor = 1;

        #endregion

        #region iqfeed variable declarations
        /// <summary>
        /// The active protocol version string starts equal to the 5.0 constant, so a comparison
        /// against iqFeedProtocolVersion_5_0 holds until it is reassigned.
        /// </summary>
        string iqFeedProtocolVersion = "5.0";
        string iqFeedProtocolVersion_4_9 = "4.9";
        string iqFeedProtocolVersion_5_0 = "5.0";

        byte[] iqFeedLevel1TimeStampHelpArray = new Byte[3];

        /// <summary>
        /// (23 - 13) + 1 evaluates to 11, so both time stamp message arrays are 11 bytes long,
        /// while the Level 1 help array above holds 3.
        /// </summary>
        byte[] iqFeedLevel1TimeStampMessage = new Byte[(23 - 13) + 1];
        byte[] iqFeedLevel2TimeStampMessage = new Byte[(23 - 13) + 1];

        int iqFeedLevel1FileSequence = -1;

        int iqFeedLevel1BufferByteLimit = 10000000;

        int iqFeedLevel2FileSequence = -1;

        int iqFeedLevel2BufferByteLimit = 10000000;

        /// <summary>
        /// Each socket buffer is 100,000 bytes, except the lookup buffer, which is 256 * 1024 =
        /// 262,144 bytes.
        /// </summary>
        byte[] iqFeedAdminSocketBuffer = new Byte[100000];
        string iqFeedAdminIncompleteRecord = "";
        byte[] iqFeedLevel1SocketBuffer = new Byte[100000];
        byte[] iqFeedLookupSocketBuffer = new Byte[256 * 1024];
        byte[] iqFeedLevel2SocketBuffer = new Byte[100000];

        bool iqFeedUseCommandLineArgs = true;
        string iqFeedLoginID = "";
        string iqFeedPassword = "";
        string iqFeedProductName = "PRODUCT_ID_PLACEHOLDER";
        string iqFeedProductVersion = "1.0";

        string iqFeedIPAddress = "127.0.0.1";

        // ending delimiter is '\r\n'
        char[] endOfUpdateDelimiter = { '\r', '\n' };

        char[] commaDelimiter = { ',' };

        char[] newLineDelimiter = { '\n' };

        int iqFeedLevel1PriceEntryLength = 12;
        int iqFeedLevel2PriceEntryLength = 14;

        int iqFeedLevel1BidAskTradeIndicatorIndex = 10;

        string iqFeedPriceEntry = "Q";
        string iqFeedTradeEntry = "t";
        string iqFeedBidEntry = "b";
        string iqFeedAskEntry = "a";

        string iqFeedLevel2Entry_1 = "2,";
        string iqFeedLevel2Entry_2 = "Z,";

        string iqFeedLongDeltaDivergencePlotTitle = "LongDeltaDivergencePlot";
        string iqFeedShortDeltaDivergencePlotTitle = "ShortDeltaDivergencePlot";

        string iqFeedOrderFlowPressureActiveSupport = "AS";
        string iqFeedOrderFlowPressureActiveResistance = "AR";
        string iqFeedOrderFlowPressureActiveSupportBeforeDetection = "ASB";
        string iqFeedOrderFlowPressureActiveResistanceBeforeDetection = "ARB";
        string iqFeedOrderFlowPressureBrokenSupport = "BS";
        string iqFeedOrderFlowPressureBrokenResistance = "BR";
        string iqFeedOrderFlowPressureStartingPoint = "StartASR";

        int iqFeedOrderFlowPressureMinutesToGoBack = 100;

        /// <summary>
        /// 10,000 points per time frame, the same count as obfxStoreNTimeFrameDataPoints.
        /// </summary>
        int iqFeedStoreNTimeFrameDataPoints = 10000;

        int iqFeedStoreNHoursOfFootprints = 12;
        int iqFeedShowNMinutesFootprint = 20;

        //this number was determined empirically
        //
        double iqFeedShowMaxFootprintTicks = 17.0;

        /// <summary>
        /// Public, so other code can read or replace these two threshold colours directly.
        /// </summary>
        public Color iqFeedVolumeAtPriceThresholdColor = Color.Green;
        public Color iqFeedSweptReplenishedVolumeAtPriceThresholdColor = Color.Yellow;

        #endregion

        #region hff license variable declarations
        /// <summary>
        /// Upper limit for hffLicenseKeyDialogCount, which is declared with the licence fields
        /// further down.
        /// </summary>
        int hffLicenseKeyDialogCountMax = 3;
        #endregion

        #region ninja trader variable declarations
        char[] ninjaTraderEndOfUpdateDelimiter = { '\n' };
        char[] ninjaTraderEntriesDelimiter = { ' ' };

        /// <summary>
        /// Both strings hold "test", so comparing ninjaTraderVersion with ninjaTraderTestVersion is
        /// true as declared.
        /// </summary>
        string ninjaTraderVersion = "test";
        string ninjaTraderTestVersion = "test";
        #endregion
        
        #region hff transform footprint pipe variable delcarations
        csUtilities.HFFFootprintType hffFootprintType = csUtilities.HFFFootprintType.Volume;
        string hffPipeName = "HFFTestPipe";
        /// <summary>
        /// A lock object of its own, apart from lockObject and iqFeedLockObject, so locking pipe
        /// work does not contend with those locks.
        /// </summary>
        Object hffPipeObjectLock = new Object();
        List<byte> hffPipeBytesReadFromPipe = new List<byte>();
        #endregion

        #region quarevia variable declarations

        /// <summary>
        /// All QUAREVIA credential and client strings start empty. In HFF mode the constructor
        /// calls GetQUAREVIACredentials, before License.
        /// </summary>
        string quareviaUsername = string.Empty;
        string quareviaPassword = string.Empty;
        string quareviaOneTimePassword = string.Empty;
        string quareviaWebhost = string.Empty;
        string quareviaPrivateLabel = string.Empty;
        string quareviaClientId = string.Empty;
        string quareviaClientVersion = string.Empty;

        #endregion

        #region math library type

        public enum MathLibraryVersion { MathLibraryForHFFNinjaTrader, MathLibraryForNinjaTrader, MathLibraryTestVersion };
        MathLibraryVersion mathLibraryVersion = MathLibraryVersion.MathLibraryForHFFNinjaTrader;

        #endregion
        #region variables used across the partial files
        //code-created UI objects variables
        private ListBox listBoxLogs;
        /// <summary>
        /// The constructor creates these in code, not in InitializeComponent; UpdateListBoxLogs
        /// uses listBoxLogs, so calling it before the constructor's GUI step would fail on null.
        /// </summary>
        private System.Windows.Forms.Timer replayDataTimer;
        private System.Diagnostics.Stopwatch replayStopWatch;

        //replay variables
        bool m_replay_data_initialized, m_replay_force_time_synchronization;
        ReplayPeriodType m_replay_period_type;
        DateTime m_replay_start_time;

        //licence / hff variables
        int hffLicenseKeyDialogCount; bool hffLicenseKeyDialogExit; bool hffGoAhead;
        string hffLogFileName = string.Empty;
        frmInstruments hffFrmInstruments;
        System.IO.Pipes.NamedPipeServerStream hffPipeServerInstance;
        byte[] hffPipeServerInstanceBuffer, hffPipeTimeStampHelpArray, hffPipeTimeStampMessage;
        List<byte> hffTempNinjaTraderBytesToAddToBuffer;

        //iqfeed sockets / state variables
        System.Net.Sockets.Socket iqFeedAdminSocket, iqFeedLevel1Socket, iqFeedLevel2Socket, iqFeedLookupSocket;
        AsyncCallback iqFeedAdminCallback, iqFeedLevel1Callback, iqFeedLevel2Callback, iqFeedLookupCallback;
        /// <summary>
        /// volatile makes each read see the latest write from any thread, which these flags need
        /// because they are read and set across threads. It does not make a check followed by a
        /// write atomic.
        /// </summary>
        volatile bool iqFeedConnected, iqFeedLevel1Connected, iqFeedLevel2Connected;
        bool iqFeedLaunched, iqFeedStartAttempted, iqFeedRecordData = false, iqFeedHistoricalDownloadAttempted, iqFeedHistoricalDownloadOverwriteExistingData;
        /// <summary>
        /// Volatile for the same reason as the connection flags above.
        /// </summary>
        volatile bool iqFeedAccessingLevel1BytesToWrite, iqFeedAccessingLevel2BytesToWrite;
        List<string> iqFeedErrorMessages, iqFeedErrorMessagesToWrite;
        object iqFeedLockObject = new object();
        string iqFeedLogFileName, iqFeedDownloadHistoryLogFileName;
        frmMarketDepth iqFeedFormMarketDepth;
        List<byte> iqFeedLevel1BytesRead, iqFeedLevel1BytesToWrite, iqFeedLevel1PartialMessage, iqFeedLevel1BytesToAddToBytesReadBuffer;
        List<byte> iqFeedLevel2BytesRead, iqFeedLevel2BytesToWrite, iqFeedLevel2PartialMessage, iqFeedLevel2BytesToAddToBytesReadBuffer;
        List<byte> iqFeedLevel1DownloadBytesRead;
        int iqFeedLevel1DownloadIndexBeingServiced;
        List<string> iqFeedLevel1DownloadRequests, iqFeedLevel1DownloadRequestAssociatedFilePaths;
        DateTime iqFeedLevel1CurrentFolderDate, iqFeedLevel2CurrentFolderDate, iqFeedLevel1FolderToProcessEndOfDayDataDate, iqFeedLevel2FolderToProcessEndOfDayDataDate;
        string iqFeedLevel1FileNameToWriteTo, iqFeedLevel2FileNameToWriteTo;
        List<byte> iqFeedLevel1PlotBytesRead, iqFeedLevel2PlotBytesRead;
        List<DateTime> iqFeedLevel1PlotTimesRead, iqFeedLevel2PlotTimesRead;
        List<int> iqFeedLevel1PlotBytesReadCounts, iqFeedLevel2PlotBytesReadCounts;
        object iqFeedLevel1PlotLockObject, iqFeedLevel2PlotLockObject;
        List<string> iqFeedLevel1SymbolsToWatch, iqFeedLevel1ExchangeTickersToWatch, iqFeedLevel2SymbolsToWatch, iqFeedLevel2ExchangeTickersToWatch;
        Dictionary<string, string> iqFeedSymbolRootsToExchangeTickerRoots;
        List<List<csLevel2Update>> iqFeedLevel2Updates;
        byte[] lookupEndMessageASCIIBytes;
        byte newLineASCIIByte;
        int iqFeedTextToBeDisplayedIndex;
        Dictionary<string, double> exchangeTickerRootToTickSize;

        //iqfeed live plot variables
        List<double> iqFeedTimeFramesInSeconds;
        List<int> iqFeedShowNTimeFramePoints, iqFeedShowNTimeFrameMins, iqFeedStoreNTimeFrameHoursOfDataPoints, iqFeedStoreNHoursOfFootprintsHFF, iqFeedShowNMinutesFootprintHFF;
        List<double> iqFeedShowMaxFootprintTicksHFF;
        List<int> iqFeedDisplayPriceDecimalsToRound; List<string> iqFeedDisplayPriceFormat;
        List<double> iqFeedDeltaDivergenceContractThreshold, iqFeedDeltaDivergenceTickCushion;
        List<DateTime> iqFeedDeltaDivergenceNextCheck, iqFeedVolumeAtPriceNextCheck;
        List<bool> iqFeedDeltaDivergenceSoundAlertOn, iqFeedOnDeltaDivergenceMakeFormVisible;
        int iqFeedDeltaDivergenceMinutesToAddToNextCheck, iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlotFormIndex, iqFeedOrderFlowPressurePlotTimeFrameIndex, iqFeedOrderFlowPressurePlotTimeFrameFormIndex;
        List<double> iqFeedVolumeAtPriceContractThreshold, iqFeedReplenishedVolumeAtPriceContractThreshold, iqFeedSweptVolumeAtPriceContractThreshold, iqFeedSweptReplenishedVolumeAtPriceContractThreshold, iqFeedOrderFlowPressureAtPriceContractThreshold;
        List<bool> iqFeedVolumeAtPriceSoundAlertOn, iqFeedReplenishedVolumeAtPriceSoundAlertOn, iqFeedSweptVolumeAtPriceSoundAlertOn, iqFeedSweptReplenishedVolumeAtPriceSoundAlertOn, iqFeedOrderFlowPressureSoundAlertOn;
        List<double> iqFeedVolumeAtPriceFootprintColorChangeContractThreshold, iqFeedSweptReplenishedVolumeAtPriceFootprintColorChangeContractThreshold, iqFeedReplenishedVolumeAtPriceFootprintColorChangeContractThreshold, iqFeedSweptVolumeAtPriceFootprintColorChangeContractThreshold;
        List<string> iqFeedInstrumentsSubscribed, iqFeedInstrumentsSubscribedExchangeTicker, iqFeedInstrumentsSubscribedExchangeTickerRoot;
        List<double> iqFeedInstrumentsTickSize;
        Dictionary<string, int> iqFeedInstrumentToIndex;
        List<List<bool>> iqFeedCurrentTimeFrameFormVisible;
        List<DateTime> iqFeedTimeFrameEnd;
        List<List<Form[]>> iqFeedCurrentTimeFrameForm;
        List<List<ZedGraphControl[]>> iqFeedCurrentTimeFrameZedGraphControl;
        List<List<List<double[]>>> iqFeedCurrentTimeFramePlotTimeAndPriceRange;
        List<List<List<Rectangle>>> iqFeedCurrentTimeFramePlotRectangleToUpdate;
        List<List<double>> iqFeedCurrentTimeFrameBestBid, iqFeedCurrentTimeFrameBestAsk, iqFeedCurrentTimeFrameBidDelta, iqFeedCurrentTimeFrameAskDelta, iqFeedCurrentTimeFrameCumulativeBidAskDelta, iqFeedCurrentTimeFrameVolume, iqFeedCurrentTimeFrameBidVolume;
        List<double> iqFeedSmallestTimeFrameBidSize, iqFeedSmallestTimeFrameAskSize, iqFeedBestBid, iqFeedBestAsk;
        List<List<TextObj>> iqFeedDisplayedBidPriceTextObject, iqFeedDisplayedAskPriceTextObject;
        List<Dictionary<double, TextObj[]>> iqFeedPriceToBidVolumeFootprintTextObject, iqFeedPriceToAskVolumeFootprintTextObject;
        List<Dictionary<double, double[]>> iqFeedPriceToBidAskVolume, iqFeedPriceToReplenishedBidAskVolume, iqFeedPriceToSweptBidAskVolume, iqFeedPriceToSweptReplenishedBidAskVolume;
        List<Dictionary<double, HiLowBarItem>> iqFeedPriceToBidAskVolumeFootprintBoxObject;
        List<Dictionary<double, double>> iqFeedPriceToBidSizeAtSweptLevel, iqFeedPriceToAskSizeAtSweptLevel, iqFeedBidPricesToUpdateFootprintString, iqFeedAskPricesToUpdateFootprintString;
        List<bool> iqFeedReplenishedBidActive, iqFeedReplenishedAskActive, iqFeedBidSweeping, iqFeedAskSweeping, iqFeedCancelledBidActive, iqFeedCancelledAskActive, iqFeedSmallestTimeFrameTradeOccurred;
        List<csYieldData> iqFeedReplenishedBidData, iqFeedReplenishedAskData, iqFeedBidSweptData, iqFeedAskSweptData, iqFeedCancelledBidData, iqFeedCancelledAskData;
        List<csYieldData.HitTake> iqFeedLastHitTake;
        Dictionary<int, int> iqFeedInstrumentIndexToUpdateFootprintString;
        List<List<Dictionary<double, double[]>>> iqFeedPriceToBidAskVolumeList;
        List<List<csOHLCData>> iqFeedOneMinuteOHLCData;
        List<List<CurveItem>> iqFeedCurrentTimeFrameBestBidPlot, iqFeedCurrentTimeFrameBidDeltaPlot, iqFeedCurrentTimeFrameAskDeltaPlot, iqFeedCurrentTimeFrameCumulativeBidAskDeltaPlot, iqFeedCurrentTimeFrameVolumePlot, iqFeedCurrentTimeFrameBidVolumePlot, iqFeedBidAskVolumeFootprintPlot, iqFeedOrderFlowPressurePlot;
        List<List<CurveItem[]>> iqFeedCurrentTimeFrameBidAskDeltaPlot;
        List<CurveItem> iqFeedSmallestTimeFrameBidSizePlot, iqFeedSmallestTimeFrameAskSizePlot;
        List<csMarketDepth> iqFeedLastCushionDepthForSweeping, iqFeedCurrentDepth;
        List<int> iqFeedLastCushionDepthLastIndexForSweeping;

        //ninjatrader / sierra / quarevia variables
        bool ninjaTraderConnected;
        Dictionary<string, int> ninjaTraderInstrumentToIndex;
        byte ninjaTraderLevel1TypeASCIIByte, ninjaTraderLevel2TypeASCIIByte;
        List<List<csLevel2UpdateOneSide>> ninjaTraderLevel2UpdateOneSide, sierraLevel2UpdateOneSide, quareviaLevel2UpdateOneSide;
        DTCProtocol.csClient sierraDTCClient;
        int sierraPortNumber;
        bool sierraConnected, sierraTickerFromIDChanged, quareviaConnected, quareviaTickerFromIDChanged;
        List<DTCProtocol.csBulkLevel1UpdateEventArgs> sierraLevel1PlotBytesRead, sierraLevel1UpdatesToProcess;
        List<DTCProtocol.csBulkLevel2UpdateEventArgs> sierraLevel2PlotBytesRead, sierraLevel2UpdatesToProcess;
        List<string> sierraTickerFromID, sierraIDToTicker, quareviaTickerFromID, quareviaIDToTicker;
        object sierraTickerFromIDLock, quareviaTickerFromIDLock;
        EvriFen.csQUAREVIAClient quareviaClient;
        List<EvriFen.csBulkLevel1UpdateEventArgs> quareviaLevel1PlotBytesRead, quareviaLevel1UpdatesToProcess;
        List<EvriFen.csBulkLevel2UpdateEventArgs> quareviaLevel2PlotBytesRead, quareviaLevel2UpdatesToProcess;
        Dictionary<string, byte[]> quareviaInstrumentToAsciiBytes;

        //obfx variables
        List<double> obfxTimeFramesInSeconds, obfxDeltaDivergenceContractThreshold, obfxDeltaDivergenceTickCushion, obfxBookSizeSpikeMinimum, obfxBookSizeSpikeMaximumDisplayValue, obfxInstrumentsTickSize;
        List<int> obfxShowNTimeFramePoints, obfxDisplayPriceDecimalsToRound;
        List<DateTime> obfxDeltaDivergenceNextCheck, obfxBookSizeSpikeNextCheck, obfxTimeFrameEnd;
        List<bool> obfxDeltaDivergenceSoundAlertOn, obfxOnDeltaDivergenceMakeFormVisible, obfxBookSizeSpikeSoundAlertOn, obfxOnBookSizeSpikeMakeFormVisible;
        int obfxDeltaDivergenceMinutesToAddToNextCheck, obfxCurrentTimeFrameCumulativeBidAskDeltaPlotFormIndex, obfxBookSizeSpikeFormIndex, obfxBookSizeSpikeTimeFrameIndex, obfxBookSizeIndicesToCheckForSpike, obfxBookSizeSpikeMinutesToAddToNextCheck, obfxLivePlotCurrencyIndex;
        List<List<bool>> obfxCurrentTimeFrameFormVisible;
        List<List<Form[]>> obfxCurrentTimeFrameForm;
        List<List<ZedGraphControl[]>> obfxCurrentTimeFrameZedGraphControl;
        List<List<double>> obfxCurrentTimeFrameBestBid, obfxCurrentTimeFrameBestAsk, obfxCurrentTimeFrameBidDelta, obfxCurrentTimeFrameAskDelta, obfxCurrentTimeFrameCumulativeBidAskDelta;
        List<List<int>> obfxCurrentTimeFrameBidUpdatesNumber, obfxCurrentTimeFrameAskUpdatesNumber;
        List<List<List<double>>> obfxCurrentTimeFrameBidSizesTotals, obfxCurrentTimeFrameAskSizesTotals;
        List<List<TextObj>> obfxDisplayedBidPriceTextObject, obfxDisplayedAskPriceTextObject;
        List<List<CurveItem>> obfxCurrentTimeFrameBestBidPlot, obfxCurrentTimeFrameBidDeltaPlot, obfxCurrentTimeFrameAskDeltaPlot, obfxCurrentTimeFrameCumulativeBidAskDeltaPlot, obfxCurrentTimeFrameBidUpdatesNumberPlot, obfxCurrentTimeFrameAskUpdatesNumberPlot, obfxCurrentTimeFrameAvgBidSizeTotalsPlot, obfxCurrentTimeFrameAvgAskSizeTotalsPlot;
        List<List<CurveItem[]>> obfxCurrentTimeFrameBidAskDeltaPlot, obfxCurrentTimeFrameBidAskUpdatesNumberDifferencePlot, obfxCurrentTimeFrameAvgBidAskSizeTotalsDifferencePlot;
        List<csOHLCData> obfxCombinedOneMinutePriceData;
        double obfxPriceExtremeThreshold, obfxSupportResistanceBreakThreshold, obfxDisplayBestBid, obfxDisplayBestAsk;
        bool obfxSupportResistanceInitialized, obfxMFSI, obfxMFSIVersion2;
        List<int> obfxPriceIndicesOfTopsAndBottoms;
        List<csSupportResistance> obfxPriceSupportLevels, obfxPriceResistanceLevels;
        CurveItem obfxPricePlotCurve;
        GraphPane obfxLivePane;
        CurveItem[] obfxMFSIColoredBarCurves, obfxMFSIVersion2ColoredBarCurves;
        TextObj obfxDisplayedBidPriceTextLabel, obfxDisplayedAskPriceTextLabel;
        #endregion
        #endregion

        #region constructor
        /// <summary>
        /// The order of steps matters. The error list must exist before any catch, and the log file
        /// name must be built before the first write. InitializeComponent must create the tab pages
        /// before the log list box is sized from them, and the platform must be known before
        /// LoadVisualSettings selects it. The HFF steps after the platform choice are not wrapped
        /// in try blocks, so an exception there escapes the constructor.
        /// </summary>
        public frmTimeSeriesAnalysis()
        {
            #region make sure we are showing the proper tabs

            //for now for time purposes we will select here which version we wante to use when
            //
            mathLibraryType = MathLibraryType.HFF;

            // Created before anything else because every catch below appends to it.
            iqFeedErrorMessages = new List<string>();

            // Always true here because of the assignment just above; the else branch runs only if
            // that assignment is changed.
            if (mathLibraryType == MathLibraryType.HFF)
            {
                // Passed to LoadTickDataFilePaths; the non-HFF branch passes an empty string
                // instead.
                string hffSubFolder = "\\DorvoTec";

                try
                {
                    TradingRelated.csUtilities.LoadTickDataFilePaths(hffSubFolder);
                }
                catch (Exception e)
                {
                    // Only buffered here, because hffLogFileName is not built yet; the check that
                    // follows the file name writes these lines out.
                    iqFeedErrorMessages.Add("************LoadTickDataFilePaths**************");
                    iqFeedErrorMessages.Add(e.Message);
                    iqFeedErrorMessages.Add(e.StackTrace);
                }

                // The name holds today's year, month and day joined by dots, with no zero padding.
                // Single-digit months and days therefore give shorter names, which sort out of
                // date order next to two-digit ones.
                hffLogFileName = TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + "\\General\\HFFLogFile"
                    + DateTime.Today.Year.ToString() + "." + DateTime.Today.Month.ToString() + "." + DateTime.Today.Day.ToString() + ".txt";

                // Flushes what the catch above buffered, then clears the list so that later steps
                // write only their own messages.
                if (iqFeedErrorMessages.Count > 0)
                {
                    DataAccess.csIO.WriteToFile(hffLogFileName, iqFeedErrorMessages, false);
                    iqFeedErrorMessages.Clear();
                }
            }

            try
            {
                // If this throws, construction carries on with controls possibly missing, and
                // later steps that use them throw into their own catches.
                InitializeComponent();
            }
            catch (Exception e)
            {
                iqFeedErrorMessages.Add("************InitializeComponent**************");
                iqFeedErrorMessages.Add(e.Message);
                iqFeedErrorMessages.Add(e.StackTrace);
                DataAccess.csIO.WriteToFile(hffLogFileName, iqFeedErrorMessages, false);
                iqFeedErrorMessages.Clear();
            }

            try
            {
                // Set after InitializeComponent, so designer code runs with the thread's previous
                // culture.
                Thread.CurrentThread.CurrentCulture = usCulture;
            }
            catch (Exception e)
            {
                iqFeedErrorMessages.Add("************Thread.CurrentThread.CurrentCulture**************");
                iqFeedErrorMessages.Add(e.Message);
                iqFeedErrorMessages.Add(e.StackTrace);
                DataAccess.csIO.WriteToFile(hffLogFileName, iqFeedErrorMessages, false);
                iqFeedErrorMessages.Clear();
            }

            if (mathLibraryType == MathLibraryType.HFF)
            {
                try
                {
                    // In HFF mode four tab pages are removed and the title is set; the removal of
                    // pages 2, 3 and 5 below happens in both modes.
                    tabControl1.TabPages.Remove(tabPage1);
                    tabControl1.TabPages.Remove(tabPage4);
                    tabControl1.TabPages.Remove(tabPage6);
                    tabControl1.TabPages.Remove(tabPage7);

                    this.Text = "DorvoTec";
                }

                catch (Exception e)
                {
                    iqFeedErrorMessages.Add("************TabPagesModification1**************");
                    iqFeedErrorMessages.Add(e.Message);
                    iqFeedErrorMessages.Add(e.StackTrace);
                    DataAccess.csIO.WriteToFile(hffLogFileName, iqFeedErrorMessages, false);
                    iqFeedErrorMessages.Clear();
                }
            }

            try
            {
                tabControl1.TabPages.Remove(tabPage2);
                tabControl1.TabPages.Remove(tabPage3);
                tabControl1.TabPages.Remove(tabPage5);

            }

            catch (Exception e)
            {
                iqFeedErrorMessages.Add("************TabPagesModification2**************");
                iqFeedErrorMessages.Add(e.Message);
                iqFeedErrorMessages.Add(e.StackTrace);
                DataAccess.csIO.WriteToFile(hffLogFileName, iqFeedErrorMessages, false);
                iqFeedErrorMessages.Clear();
            }

            #endregion

            #region setting up additional GUI components

            try
            {
                listBoxLogs = new ListBox();
                // 90% of the log tab page's current size, rounded down: a 500 by 300 page gives a
                // 450 by 270 list box. Nothing here changes the size if the page is resized later.
                listBoxLogs.Size = new Size((int)Math.Floor(0.9 * tabPage8.Width), (int)Math.Floor(0.9 * tabPage8.Height));
                listBoxLogs.Location = new Point(10, 10);
                tabPage8.Controls.Add(listBoxLogs);
                ContextMenuStrip logTabPageContextMenuStrip = new ContextMenuStrip();
                logTabPageContextMenuStrip.Items.Add("Pause Live Plot");
                // Items[0] is the single item just added. Items.Add(string) on a ContextMenuStrip
                // creates a ToolStripMenuItem, which the click handler relies on when it casts the
                // item.
                logTabPageContextMenuStrip.Items[0].Click += logTabPageContextMenuStripPauseLivePlot_Click;
                tabPage8.ContextMenuStrip = logTabPageContextMenuStrip;

                // The replay timer carries the speed the replay slider sets; the replay engine
                // that would handle its ticks is not in the tree.
                replayDataTimer = new System.Windows.Forms.Timer();
                
                // One row is added, then rows 0 and 1 and columns 0 to 2 are written. The grid
                // must therefore have three columns and at least two rows after the add, or the
                // indexer throws and the catch logs it. Row 0 carries the ask label, row 1 the bid
                // label, and the side cells are blank and grey.
                dataGridViewReplayBestBidAsk.Rows.Add(1);
                dataGridViewReplayBestBidAsk[0, 0].Value = string.Empty;
                dataGridViewReplayBestBidAsk[0, 1].Value = string.Empty;

                dataGridViewReplayBestBidAsk[1, 0].Value = "ask price";
                dataGridViewReplayBestBidAsk[1, 1].Value = "bid price";

                dataGridViewReplayBestBidAsk[2, 0].Value = string.Empty;
                dataGridViewReplayBestBidAsk[2, 1].Value = string.Empty;

                dataGridViewReplayBestBidAsk[0, 0].Style.BackColor = Color.LightGray;
                dataGridViewReplayBestBidAsk[0, 1].Style.BackColor = Color.LightGray;
                dataGridViewReplayBestBidAsk[2, 0].Style.BackColor = Color.LightGray;
                dataGridViewReplayBestBidAsk[2, 1].Style.BackColor = Color.LightGray;
                
            }
            catch (Exception e)
            {
                iqFeedErrorMessages.Add("************GUI components specifications**************");
                iqFeedErrorMessages.Add(e.Message);
                iqFeedErrorMessages.Add(e.StackTrace);
                DataAccess.csIO.WriteToFile(hffLogFileName, iqFeedErrorMessages, false);
                iqFeedErrorMessages.Clear();
            }

            #endregion

            if (mathLibraryType == MathLibraryType.HFF)
            {
                #region hff platform/data selection code

                // The default that stays when the settings file is missing, too short or
                // unreadable.
                hffPlatformToConnectTo = HFFPlatformToConnectTo.IQFeed;

                try
                {
                    string hffPlatformToConnectToFilePath = TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + "\\General\\PlatformToConnectTo.txt";

                    List<string> settingsFromFile = DataAccess.csIO.ReadFile(hffPlatformToConnectToFilePath);

                    // Both lines are required. A file that holds only the platform line is skipped
                    // as a whole, leaving IQFeed, even though that line alone would parse.
                    if (settingsFromFile.Count > 1)
                    {
                        string platformNameFromFileString = settingsFromFile[0].Trim();
                        
                        // Enum.Parse is case-sensitive here and throws on an unknown name, which
                        // lands in the outer catch and keeps IQFeed. It also accepts a numeric
                        // string such as "1" and picks the member with that value.
                        hffPlatformToConnectTo = (HFFPlatformToConnectTo)Enum.Parse(typeof(HFFPlatformToConnectTo), platformNameFromFileString);

                        try
                        {
                            // Parsed in its own try so that a bad port line keeps the platform
                            // from line one. If it fails, sierraPortNumber keeps its previous
                            // value and the text box is left unchanged.
                            sierraPortNumber = Convert.ToInt32(settingsFromFile[1].Trim());
                            textBoxSierraRelayServerPort.Text = Convert.ToString(sierraPortNumber);
                        }
                        catch
                        {
                            //no need to notify the user in this case as the Sierra Chart and port are not being used
                            //at this time
                            //
                        }
                    }
                }
                catch
                {
                    //we do not need to notify the user about this problem, because the GenerateResistanceIndicator.exe
                    //wrote the file with the last used platform, and hence this situation should only arise
                    //if the user is using within an instance of DorvoTec.exe a bunch of indicators
                    //and then all of a sudden decides to make the same instance of DorvoTec.exe use
                    //for instance Sierra Chart through the GenerateResistanceIndicator.exe
                    //
                }

                // When iqFeedRecordData is set, QUAREVIA is used no matter what the settings file says.
                if (iqFeedRecordData)
                {
                    hffPlatformToConnectTo = HFFPlatformToConnectTo.QUAREVIA;
                }

                #endregion

                // Shows the enum name of the final choice. Enum.GetName returns null for a value
                // that has no name, and the concatenation turns that into an empty string.
                label17.Text = "Active Platform/Data:      " + Enum.GetName(typeof(HFFPlatformToConnectTo), hffPlatformToConnectTo);

                #region theme & visual setttings initialization
                // LoadVisualSettings must come after the platform choice, because it selects the
                // combo box entry from hffPlatformToConnectTo.
                LoadColors();
                LoadVisualSettings();

                // The instruments window is made hidden at start, so Connect reads the saved
                // instruments and settings even when the window was never opened.
                hffFrmInstruments = new frmInstruments(this);
                #endregion
                
                #region get log in credentials for the given HFF scripts
                // Neither this call nor License is in a try block, so an exception from either one
                // ends the constructor.
                GetQUAREVIACredentials();
                #endregion

                #region code for a licensing key

                License();

                #endregion
            }
            else
            {
                #region Ninja Trader part
                // Non-HFF path: database settings load first, then the tick data paths with no
                // subfolder, then a test run of csTimeSeriesManipulators.
                DataAccess.csGlobalDataAccess.LoadDatabaseSettings();
                csUtilities.LoadTickDataFilePaths(string.Empty);

                csTimeSeriesManipulators timeSeriesManipulators = new csTimeSeriesManipulators();
                timeSeriesManipulators.TestFunction();

                #endregion
            }
        }        

        public void TestFunction()
        {
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            stopwatch.Stop();
        }

        #endregion

        #region logs, text boxes, theme and menu helpers
        /// <summary>
        /// Adds a line to the logs tab and keeps at most listBoxLogsMaxMessages lines, dropping
        /// the oldest.
        /// </summary>
        public void UpdateListBoxLogs(string sMessage)
        {
            listBoxLogs.Items.Add(sMessage);
            while (listBoxLogs.Items.Count > listBoxLogsMaxMessages)
            {
                listBoxLogs.Items.RemoveAt(0);
            }
        }

        public void UpdateTextBox(TextBox textBoxToUpdate, string sMessage)
        {
            // Replaces the whole text rather than appending to it.
            textBoxToUpdate.Text = sMessage;
        }

        /// <summary>
        /// The colour names offered for the theme settings.
        /// </summary>
        void LoadColors()
        {
            // Cleared first so that repeated calls do not duplicate names. KnownColor also holds
            // system colour names such as Control and WindowText, not only named web colours.
            colorNames.Clear();
            colorNames.AddRange(Enum.GetNames(typeof(KnownColor)));
        }

        /// <summary>
        /// Fills the platform and footprint combo boxes with csComboItem_String items in enum order
        /// and selects the platform in use.
        /// </summary>
        void LoadVisualSettings()
        {
            // Enum.GetNames returns names in order of their numeric values, so the combo index
            // equals the enum value only while those values run 0, 1, 2 and so on without gaps. A
            // SelectedIndex past the last item throws ArgumentOutOfRangeException.
            comboBoxHFFPlatformToConnectTo.Items.Clear();
            foreach (string platformName in Enum.GetNames(typeof(HFFPlatformToConnectTo)))
            {
                comboBoxHFFPlatformToConnectTo.Items.Add(new csComboItem_String(platformName));
            }
            comboBoxHFFPlatformToConnectTo.SelectedIndex = (int)hffPlatformToConnectTo;

            // This list is filled in a fixed order but nothing is selected, so SelectedIndex stays
            // -1 after Clear until something sets it.
            comboBoxHFFFootprintType.Items.Clear();
            foreach (csUtilities.HFFFootprintType footprintType in new[] { csUtilities.HFFFootprintType.None, csUtilities.HFFFootprintType.Fast, csUtilities.HFFFootprintType.Standard, csUtilities.HFFFootprintType.CVDOnly })
            {
                comboBoxHFFFootprintType.Items.Add(new csComboItem_String(footprintType.ToString()));
            }
        }

        /// <summary>
        /// The HFFHelper library behind this call is not in the tree; its result is only logged.
        /// </summary>
        int Method0()
        {
            return 0;
        }

        /// <summary>
        /// A close by the user only hides the window, as frmMarketDepth_FormClosing does.
        /// </summary>
        void OnUserFormClosingHideOnly(object sender, FormClosingEventArgs e)
        {
            // Only UserClosing is cancelled; closes with any other CloseReason, such as
            // Application.Exit or a Windows shutdown, go through. Hiding keeps the form and its
            // state, so showing it again restores them.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                ((Form)sender).Visible = false;
            }
        }

        /// <summary>
        /// Closing the main window runs the orderly shutdown, which writes what was buffered. The
        /// QUAREVIA client's thread and timer end first, then what it recorded is written.
        /// </summary>
        void frmTimeSeriesAnalysis_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (quareviaClient != null)
            {
                quareviaClient.OrderlyQUAREVIAShutdown(true);
                WriteQUAREVIALevelXBuffer(1, true);
                WriteQUAREVIALevelXBuffer(2, true);
            }
            // Runs whether or not a QUAREVIA client exists, and the close itself is not cancelled
            // here.
            OrderlyHFFPipeServerShutdown();
        }

        /// <summary>
        /// Toggles the pause check box and keeps the logs tab menu check mark in step with it.
        /// </summary>
        void logTabPageContextMenuStripPauseLivePlot_Click(object sender, EventArgs e)
        {
            // The cast to ToolStripMenuItem relies on the constructor having added this item with
            // Items.Add(string).
            checkBoxPauseLivePlot.Checked = !checkBoxPauseLivePlot.Checked;
            ((ToolStripMenuItem)tabPage8.ContextMenuStrip.Items[0]).Checked = checkBoxPauseLivePlot.Checked;
        }

        /// <summary>
        /// The shared handler flips the check box and marks the logs tab item. This line also marks
        /// the chart menu item that was clicked, so both menus end with the same check mark; the
        /// shared handler does not use the sender it is given.
        /// </summary>
        void zedGraphControl_ContextMenuBuilder_PauseLivePlotClick(object sender, EventArgs e)
        {
            logTabPageContextMenuStripPauseLivePlot_Click(sender, e);
            ((ToolStripMenuItem)sender).Checked = checkBoxPauseLivePlot.Checked;
        }
        #endregion

        #region dispose method
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is the designer's container, which is null when the designer added no
            // component that needs it, hence the null check.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs on both paths, whether disposing is true or false, so the base Form always
            // releases its own resources.
            base.Dispose(disposing);
        }
        #endregion
    }
}
