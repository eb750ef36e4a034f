/*
 * Holds process-wide static configuration for the trading code: enums used to pick indicators,
 * footprints and displays, a set of folder and file paths, and two pairs of symbol-root lookup
 * tables. LoadTickDataFilePaths fills the paths by scanning the math library ini file for key
 * phrases, then reads two comma-separated mapping files into the dictionaries. It must run before
 * any of those paths or dictionaries are read, or they stay empty. The remaining helpers step
 * dates across weekends and build a year\month\day folder suffix, and they touch no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DataAccess;
using QLNet;

namespace TradingRelated
{
    /// <summary>
    /// Every member is static, so the paths and dictionaries are shared by all callers in the
    /// process and any change made by one caller is seen by all others.
    /// </summary>
    public class csUtilities
    {
        /// <summary>
        /// The members of each enum here take implicit integer values from 0 in declaration order,
        /// so inserting or reordering a member changes the integer that every later name casts to.
        /// </summary>
        public enum IndicatorType
        {
            OriginalSeries,
            EMA,
            RSI,
            FractalDimension,
            Directionality,
            RangeInTicks
        }

        public enum IndicatorDataInputType
        {
            Close,
            High,
            Low,
            MidRange,
            HLCAvg
        }

        public enum HFFFootprintType
        {
            Bid_Ask,
            Bid_Ask_Replenished,
            Bid_Ask_Replenished_Swept,
            Bid_Ask_Replenished_Swept_Algo,
            Volume,
            None,
            Fast,
            Standard,
            CVDOnly
        }

        public enum Display
        {
            DefaultEmptyDisplay,
            SweptReplenishedLevels,
            PartiallySweptReplenishedLevels,
            IcebergAfterSweep,
            IcebergAfterSweep_SameType,
            IcebergAfterSweep_OppositeType,
            IcebergVolumeCumulativeDelta,
            ReplenishedVolumeCumulativeDelta,
            RestingIcebergAfterSweep,
            AlgoReloadAfterSweep,
            RestingSizeAfterAlgoSweep,
            RestingSizeAfterSweep,
            RestingSizeAfterAtomicVolume,
            PopupCount,
            PopupCountCumulativeDelta,
            PopupVolumeCumulativeDelta,
            PopupAfterIceberg,
            PopupAfterSweep
        }

        public enum OBFXIndicatorType
        {
            BidAskDeltas,
            BidAskDeltaTotals,
            CumulativeBidAskDeltaBars,
            CumulativeBidAskDeltaLine,
            BidAskUpdateFrequencies,
            CumulativeBidAskUpdateFrequenciesDelta,
            BidAskBookSizeTotals,
            CumulativeBidAskBookSizeTotalsDelta,
            BidAskSizeRequoteTotals,
            CumulativeBidAskSizeRequoteTotals,
            SwitchBidAskDeltaAndUpdateFrequencies,
            SwitchBidAskBookSizeTotals,
            BidAskReplenished,
            OrderBookSwept,
            VFPReplenishedVolume,
            VFPReplenishedAndSweptVolume,
            VFPReplenishedAndSweptVolumeL2,
            VFPReplenishedAndSweptReplenishedVolumeL2,
            VFPMaxReplenishedSweptReplenishedVolumeL2,
            VFPSweptReplenishedVolumeL2WithoutSize,
            VFPVisiblyReplenishedVolumeL2,
            VFPReplenishedAndSweptAndCancelledVolume,
            VFPFullWithCounterTickReplenishedVolume,
            VFPCounterTickVolume,
            VFPTakenOutReplenishedVolume,
            VFPIcebergVolume
        }

        /// <summary>
        /// A fixed cutoff date kept for callers; nothing in this class reads it.
        /// </summary>
        public static DateTime backupDriveLetterFromDtoFChangeDate = new DateTime(2014, 10, 1);

        /// <summary>
        /// Built from the user's Personal folder when the type initializes. Static initializers run
        /// in textual order, so the two math library paths below already see this value.
        /// LoadTickDataFilePaths rebuilds all three when it is given a non-empty prefix.
        /// </summary>
        public static string applicationSettingsIniFilesFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ApplicationSettingsIniFiles\\";
        public static string mathLibraryIniFilePath = applicationSettingsIniFilesFolderPath + "MathLibraryIni\\MathLibraryIni.txt";
        public static string mathLibraryDefaultValuesFilePath = applicationSettingsIniFilesFolderPath + "MathLibraryIni\\MathLibraryDefaultValues.txt";

        //Tick Data Files
        public static string backupDriveLetter = "";
        /// <summary>
        /// Each path from here down starts empty and is assigned by LoadTickDataFilePaths only
        /// while it is still empty. An empty value after loading therefore means no line matched
        /// its key, and a second load never replaces a path that is already set.
        /// </summary>
        public static string splicedTickDataFolderPath = "";
        public static string splicedBinaryTickDataFolderPath = "";
        public static string rawTickDataFolderPath = "";
        public static string oneMinuteOHLCHistoryFolderPath = "";
        public static string oneMinuteOHLCHistoryBinaryFolderPath = "";
        public static string tenSecondOHLCHistoryFolderPath = "";

        public static string mathLibrarySecurityChoicesPath = "";
        public static string securityTickSizesPath = "";
        public static string currencyPairsChoicesPath = "";
        public static string webDownloadFolderPath = "";

        public static string dataArchiveTickStoragefFolderPath = "";

        public static string orderBookFXRawBinaryFolderPath = "";
        public static string orderBookFXBinaryFolderPath = "";
        public static string orderBookFXBinaryStoragePath = "";
        public static string orderBookFXOneMinuteOHLCHistoryBinaryFolderPath = "";
        public static string orderBookFXServiceIniFilePath = "";
        public static string orderBookFXCurrencyPriceLimitsFilePath = "";
        public static string orderBookFXTimeFrameToCurrencyToLivePlotVisibilityFilePath = "";

        /// <summary>
        /// Both dictionaries are filled from the same comma-separated file in opposite directions.
        /// A line "X , Y" is stored here as X to Y and in the next dictionary as Y to X, after
        /// trimming.
        /// </summary>
        public static Dictionary<string, string> iqFeedSymbolRootsToExchangeTickerRoots = new Dictionary<string, string>();
        public static Dictionary<string, string> exchangeTickerRootsToIqFeedSymbolRoots = new Dictionary<string, string>();

        public static string iqFeedSymbolRootsToWatchFilePath = "";
        public static string iqFeedSymbolsToExchangeTickersFilePath = "";
        public static string iqFeedExchangeTickerDetailsFilePath = "";
        public static string iqFeeLevel1SymbolsToWatchFilePath = "";
        public static string iqFeedSymbolsToAddToLivePlotFilePath = "";

        public static string iqFeedRawBinaryFolderPath = "";
        public static string iqFeedLevel1BinaryFolderPath = "";
        public static string iqFeedLevel2BinaryFolderPath = "";
        public static string iqFeedTimeAndSalesBinaryFolderPath = "";
        public static string iqFeedRawBinaryLevel1FolderPath = "";
        public static string iqFeedRawBinaryLevel2FolderPath = "";
        public static string iqFeedLevel1BinaryStoragePath = "";
        public static string iqFeedLevel2BinaryStoragePath = "";
        public static string iqFeedLevel1BinaryStoragePathExchangeTimeStamped = "";
        public static string iqFeedLevel2BinaryStoragePathExchangeTimeStamped = "";

        public static string iqFeedRawBinaryLevel1HistoryFolderPath = "";
        public static string iqFeedTimeAndSalesDownloadedHistoryFolderPath = "";
        public static string iqFeedRawBinaryOneMinuteOHLCHistoryFolderPath = "";
        public static string iqFeedTimeFrameToInstrumentToLivePlotVisibilityFilePath = "";

        public static string quareviaRawBinaryLevel1FolderPath = "";
        public static string quareviaRawBinaryLevel2FolderPath = "";
        public static string quareviaLevel1BinaryFolderPath = "";
        public static string quareviaLevel2BinaryFolderPath = "";
        public static string quareviaTimeAndSalesBinaryFolderPath = "";
        public static string quareviaLevel1BinaryStoragePath = "";
        public static string quareviaLevel2BinaryStoragePath = "";

        public static string quareviaSymbolsToExchangeTickersFilePath = "";

        /// <summary>
        /// Filled like the pair above, from the file at quareviaSymbolsToExchangeTickersFilePath:
        /// the first column maps to the second here, and the second maps back to the first in
        /// exchangeTickerRootsTocqgSymbolRoots.
        /// </summary>
        public static Dictionary<string, string> quareviaSymbolRootsToExchangeTickerRoots = new Dictionary<string, string>();
        public static Dictionary<string, string> exchangeTickerRootsTocqgSymbolRoots = new Dictionary<string, string>();

        /// <summary>
        /// Works in three stages: it optionally re-roots the settings folder, then reads the math
        /// library ini file and fills each still-empty path field from it, then loads the two
        /// mapping files named by paths found in the second stage. The last stage depends on that
        /// order. A null prependPath throws at the Length check.
        /// </summary>
        public static void LoadTickDataFilePaths( string prependPath )
        {
            // A non-empty prefix is inserted between the Personal folder and the settings folder
            // name. For example, a prefix of "\Test" yields Personal +
            // "\Test\ApplicationSettingsIniFiles\", and the two math library paths are rebuilt
            // beneath it.
            if ( prependPath.Length > 0 )
            {
                applicationSettingsIniFilesFolderPath = Environment.GetFolderPath( Environment.SpecialFolder.Personal ) + prependPath + "\\ApplicationSettingsIniFiles\\";
                mathLibraryIniFilePath = applicationSettingsIniFilesFolderPath + "MathLibraryIni\\MathLibraryIni.txt";
                mathLibraryDefaultValuesFilePath = applicationSettingsIniFilesFolderPath + "MathLibraryIni\\MathLibraryDefaultValues.txt";
            }

            // The list is rewritten in place and then scanned. Any exception from this read is not
            // caught here, unlike the two mapping-file reads further down.
            List<string> shortFileContents = csIO.ReadFile( mathLibraryIniFilePath );
            // Any line beginning with the literal "C:\ApplicationSettingsIniFiles\" has that
            // prefix swapped for the current settings folder. For example,
            // "C:\ApplicationSettingsIniFiles\X.txt" becomes applicationSettingsIniFilesFolderPath
            // + "X.txt". The match is case-sensitive, so a lower-case "c:" is left alone.
            for ( int longLine = 0; longLine < shortFileContents.Count; longLine++ )
            {
                if ( shortFileContents[ longLine ].StartsWith( "C:\\ApplicationSettingsIniFiles\\" ) )
                {
                    shortFileContents[ longLine ] = applicationSettingsIniFilesFolderPath + shortFileContents[ longLine ].Substring( "C:\\ApplicationSettingsIniFiles\\".Length );
                }

            }
            // Keys are matched as substrings with both sides upper-cased, so case is ignored. Some
            // entries take the matched line itself as the path. Others treat the matched line as a
            // header and take the following line. A header that is the last line indexes past the
            // end of the list and throws ArgumentOutOfRangeException, which nothing here catches.
            for ( int shortLine = 0; shortLine < shortFileContents.Count; shortLine++ )
            {
                // This test stands outside the else-if chain below, so the same line can also fill
                // one of the chained fields.
                if ( backupDriveLetter.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "backup drive letter".ToUpper() ) ) ) backupDriveLetter = shortFileContents[ shortLine + 1 ];
                // The chain is tested top to bottom, and a line fills only the first still-empty
                // field whose key it contains. For example, a line containing both
                // "OneMinuteOHLCHistory" and "BINARY" goes to splicedBinaryTickDataFolderPath
                // while that is empty, and otherwise to oneMinuteOHLCHistoryFolderPath. The value
                // line after a header is also scanned on the next pass, so a path containing a key
                // such as "RAW" can fill another empty field.
                if ( splicedTickDataFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "SPLICED" ) ) ) splicedTickDataFolderPath = shortFileContents[ shortLine ];
                else if ( splicedBinaryTickDataFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "BINARY" ) ) ) splicedBinaryTickDataFolderPath = shortFileContents[ shortLine ];
                else if ( rawTickDataFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "RAW" ) ) ) rawTickDataFolderPath = shortFileContents[ shortLine ];
                else if ( oneMinuteOHLCHistoryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "OneMinuteOHLCHistory".ToUpper() ) ) ) oneMinuteOHLCHistoryFolderPath = shortFileContents[ shortLine ];
                else if ( oneMinuteOHLCHistoryBinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "OneMinuteOHLCHistory".ToUpper() ) ) && ( shortFileContents[ shortLine ].ToUpper().Contains( "BINARY" ) ) ) oneMinuteOHLCHistoryBinaryFolderPath = shortFileContents[ shortLine ];
                else if ( tenSecondOHLCHistoryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "TenSecondOHLCHistory".ToUpper() ) ) ) tenSecondOHLCHistoryFolderPath = shortFileContents[ shortLine ];
                else if ( webDownloadFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "WebDownloadData".ToUpper() ) ) ) webDownloadFolderPath = shortFileContents[ shortLine ];
                else if ( mathLibrarySecurityChoicesPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "SecurityChoices".ToUpper() ) ) ) mathLibrarySecurityChoicesPath = shortFileContents[ shortLine ];
                else if ( securityTickSizesPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "Security Tick Sizes".ToUpper() ) ) ) securityTickSizesPath = shortFileContents[ shortLine + 1 ];
                else if ( currencyPairsChoicesPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "CurrencyPairsChoices".ToUpper() ) ) ) currencyPairsChoicesPath = shortFileContents[ shortLine ];
                else if ( dataArchiveTickStoragefFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "data archive".ToUpper() ) ) ) dataArchiveTickStoragefFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( orderBookFXRawBinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "orderbookfx raw data".ToUpper() ) ) ) orderBookFXRawBinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( orderBookFXBinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "orderbookfx data by currency".ToUpper() ) ) ) orderBookFXBinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( orderBookFXBinaryStoragePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "storage of orderbookfx data by currency".ToUpper() ) ) ) orderBookFXBinaryStoragePath = shortFileContents[ shortLine + 1 ];
                else if ( orderBookFXOneMinuteOHLCHistoryBinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "orderbookfx one minute data".ToUpper() ) ) ) orderBookFXOneMinuteOHLCHistoryBinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( orderBookFXServiceIniFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "orderbookfx service ini file".ToUpper() ) ) ) orderBookFXServiceIniFilePath = shortFileContents[ shortLine + 1 ];
                else if ( orderBookFXCurrencyPriceLimitsFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "orderbookfx currency price limits".ToUpper() ) ) ) orderBookFXCurrencyPriceLimitsFilePath = shortFileContents[ shortLine + 1 ];
                else if ( orderBookFXTimeFrameToCurrencyToLivePlotVisibilityFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "orderbookfx TimeFrameToCurrencyToLivePlotVisibility".ToUpper() ) ) ) orderBookFXTimeFrameToCurrencyToLivePlotVisibilityFilePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedRawBinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed raw data".ToUpper() ) ) ) iqFeedRawBinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedLevel1BinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed binary level1 data".ToUpper() ) ) ) iqFeedLevel1BinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedLevel2BinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed binary level2 data".ToUpper() ) ) ) iqFeedLevel2BinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedTimeAndSalesBinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed time and sales data".ToUpper() ) ) ) iqFeedTimeAndSalesBinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedRawBinaryLevel1FolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed raw level1 data".ToUpper() ) ) ) iqFeedRawBinaryLevel1FolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedRawBinaryLevel2FolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed raw level2 data".ToUpper() ) ) ) iqFeedRawBinaryLevel2FolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedLevel1BinaryStoragePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "storage of iqfeed binary level1 data".ToUpper() ) ) ) iqFeedLevel1BinaryStoragePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedLevel2BinaryStoragePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "storage of iqfeed binary level2 data".ToUpper() ) ) ) iqFeedLevel2BinaryStoragePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedLevel1BinaryStoragePathExchangeTimeStamped.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "storage of exchange timestamped iqfeed binary level1 data".ToUpper() ) ) ) iqFeedLevel1BinaryStoragePathExchangeTimeStamped = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedLevel2BinaryStoragePathExchangeTimeStamped.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "storage of exchange timestamped iqfeed binary level2 data".ToUpper() ) ) ) iqFeedLevel2BinaryStoragePathExchangeTimeStamped = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedTimeAndSalesDownloadedHistoryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqFeedTimeAndSalesDownloadedHistoryFolderPath".ToUpper() ) ) ) iqFeedTimeAndSalesDownloadedHistoryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedSymbolRootsToWatchFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed symbol roots to watch".ToUpper() ) ) ) iqFeedSymbolRootsToWatchFilePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedSymbolsToExchangeTickersFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed symbols to exchange tickers".ToUpper() ) ) ) iqFeedSymbolsToExchangeTickersFilePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedExchangeTickerDetailsFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed exchange ticker details".ToUpper() ) ) ) iqFeedExchangeTickerDetailsFilePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeeLevel1SymbolsToWatchFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed level1 symbols to watch".ToUpper() ) ) ) iqFeeLevel1SymbolsToWatchFilePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedSymbolsToAddToLivePlotFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed symbols to add to live plot".ToUpper() ) ) ) iqFeedSymbolsToAddToLivePlotFilePath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedRawBinaryLevel1HistoryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed raw history level1 data".ToUpper() ) ) ) iqFeedRawBinaryLevel1HistoryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( iqFeedRawBinaryOneMinuteOHLCHistoryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed raw history one minute data".ToUpper() ) ) ) iqFeedRawBinaryOneMinuteOHLCHistoryFolderPath = shortFileContents[ shortLine + 1 ];               
                else if ( iqFeedTimeFrameToInstrumentToLivePlotVisibilityFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "iqfeed level 1 TimeFrameToCurrencyToLivePlotVisibility".ToUpper() ) ) ) iqFeedTimeFrameToInstrumentToLivePlotVisibilityFilePath = shortFileContents[ shortLine + 1 ];
               
                else if ( quareviaRawBinaryLevel1FolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "quarevia raw level1 data".ToUpper() ) ) ) quareviaRawBinaryLevel1FolderPath = shortFileContents[ shortLine + 1 ];
                else if ( quareviaRawBinaryLevel2FolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "quarevia raw level2 data".ToUpper() ) ) ) quareviaRawBinaryLevel2FolderPath = shortFileContents[ shortLine + 1 ];
                else if ( quareviaSymbolsToExchangeTickersFilePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "quarevia symbols to exchange tickers".ToUpper() ) ) ) quareviaSymbolsToExchangeTickersFilePath = shortFileContents[ shortLine + 1 ];
                else if ( quareviaLevel1BinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "quarevia binary level1 data".ToUpper() ) ) ) quareviaLevel1BinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( quareviaLevel2BinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "quarevia binary level2 data".ToUpper() ) ) ) quareviaLevel2BinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( quareviaTimeAndSalesBinaryFolderPath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "quarevia time and sales data".ToUpper() ) ) ) quareviaTimeAndSalesBinaryFolderPath = shortFileContents[ shortLine + 1 ];
                else if ( quareviaLevel1BinaryStoragePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "storage of quarevia binary level1 data".ToUpper() ) ) ) quareviaLevel1BinaryStoragePath = shortFileContents[ shortLine + 1 ];
                else if ( quareviaLevel2BinaryStoragePath.Length == 0 && ( shortFileContents[ shortLine ].ToUpper().Contains( "storage of quarevia binary level2 data".ToUpper() ) ) ) quareviaLevel2BinaryStoragePath = shortFileContents[ shortLine + 1 ];


            }

            // Any exception raised in this block, whether by the read or by the loop, falls into
            // the empty catch. The dictionaries then keep only the pairs added before the
            // exception, and the second block still runs.
            try
            {
                List<string> symbolRootToExchangeTickerRoot = csIO.ReadFile( iqFeedSymbolsToExchangeTickersFilePath );
                char[] delimiters = new char[]{ ',' };
                for ( int countThroughList = 0; countThroughList < symbolRootToExchangeTickerRoot.Count; countThroughList++ )
                {
                    // A line is used only if it is non-empty, contains a comma and splits into
                    // exactly two parts. So "X, Y" is accepted, while "X,Y,Z" and "X," followed by
                    // nothing else are handled as follows: the first is skipped, and the second
                    // splits into "X" and "", which is stored with an empty value.
                    if ( symbolRootToExchangeTickerRoot[ countThroughList ].Length > 0 && symbolRootToExchangeTickerRoot[ countThroughList ].Contains( "," ) )
                    {
                        string [] rootTickerPair = symbolRootToExchangeTickerRoot[countThroughList].Split(delimiters);
                        if ( rootTickerPair.Length == 2 )
                        {
                            // Dictionary.Add throws on a duplicate key. If the forward key
                            // repeats, the loop ends at that line. If only the reverse key
                            // repeats, the forward pair is already stored without its reverse. A
                            // second call to this method repeats the first line's key, so it adds
                            // nothing to either dictionary.
                            iqFeedSymbolRootsToExchangeTickerRoots.Add( rootTickerPair[0].Trim(), rootTickerPair[1].Trim() );
                            exchangeTickerRootsToIqFeedSymbolRoots.Add( rootTickerPair[1].Trim(), rootTickerPair[0].Trim() );
                        }
                    }
                }
            }
            catch
            {
            }
            // Same rules as the block above, applied to the second mapping file and the second
            // pair of dictionaries.
            try
            {
                List<string> quareviaRootToExchangeTickerRoot = csIO.ReadFile( quareviaSymbolsToExchangeTickersFilePath );
                char[] delimiters = new char[] { ',' };
                for ( int countThroughList = 0; countThroughList < quareviaRootToExchangeTickerRoot.Count; countThroughList++ )
                {
                    if ( quareviaRootToExchangeTickerRoot[ countThroughList ].Length > 0 && quareviaRootToExchangeTickerRoot[ countThroughList ].Contains( "," ) )
                    {
                        string [] rootTickerPair = quareviaRootToExchangeTickerRoot[countThroughList].Split(delimiters);
                        if ( rootTickerPair.Length == 2 )
                        {
                            // A duplicate key in either column ends this loop through the empty
                            // catch, as in the first block.
                            quareviaSymbolRootsToExchangeTickerRoots.Add( rootTickerPair[0].Trim(), rootTickerPair[1].Trim() );
                            exchangeTickerRootsTocqgSymbolRoots.Add( rootTickerPair[1].Trim(), rootTickerPair[0].Trim() );
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Steps back over weekends only: Monday goes to the previous Friday (-3), and Saturday and
        /// Tuesday through Friday go back one day. AddDays keeps the time of day.
        /// </summary>
        public static DateTime PreviousWeekDay( DateTime currentDate )
        {
            double daysToAdvance = -1.0;
            if ( currentDate.DayOfWeek == DayOfWeek.Monday )
                daysToAdvance = -3.0;
            else
                if ( currentDate.DayOfWeek == DayOfWeek.Sunday )
                    daysToAdvance = -2.0; //for CME only - futures trade sunday night - no check for holiday being on monday!

            DateTime previousWeekDay = currentDate.AddDays( daysToAdvance );
            return previousWeekDay;
        }

        /// <summary>
        /// Skips weekends only, with no holiday check: Friday goes to Monday (+3), Saturday to
        /// Monday (+2), and every other day, Sunday included, to the next day. The time of day is
        /// kept.
        /// </summary>
        public static DateTime NextWeekDay( DateTime currentDate )
        {
            double daysToAdvance = 1.0;
            if ( currentDate.DayOfWeek == DayOfWeek.Friday )
                daysToAdvance = 3.0;
            else
                if ( currentDate.DayOfWeek == DayOfWeek.Saturday )
                    daysToAdvance = 2.0;

            DateTime nextWeekDay = currentDate.AddDays( daysToAdvance );
            return nextWeekDay;
        }

        /// <summary>
        /// Only Friday is special here: it advances two days to Sunday, and Saturday advances one
        /// day to Sunday. Unlike NextWeekDay, the result can therefore be a Sunday.
        /// </summary>
        public static DateTime NextTradingDay( DateTime currentDate )
        {
            double daysToAdvance = 1.0;
            if ( currentDate.DayOfWeek == DayOfWeek.Friday )
                daysToAdvance = 2.0;

            DateTime nextTradingDay = currentDate.AddDays( daysToAdvance );
            return nextTradingDay;
        }

        /// <summary>
        /// True for Monday through Friday regardless of time of day or holidays. The local variable
        /// never changes from true, so weekends take the early return.
        /// </summary>
        public static bool IsWeekDay( DateTime currentDate )
        {
            bool isWeekDay = true;

            if ( ( currentDate.DayOfWeek == DayOfWeek.Saturday ) || ( currentDate.DayOfWeek == DayOfWeek.Sunday ) )
                return false;

            return isWeekDay;
        }

        /// <summary>
        /// Numbers are not zero-padded, so month 3 and day 5 give "\3\5\" rather than "\03\05\".
        /// The result ends with a backslash so a file name can be appended directly.
        /// </summary>
        public static string GetDateDirectoryExtension( DateTime date )
        {
            string extensionSoFar = "";
            string tickDataYear = date.Year.ToString();
            string tickDataMonth = date.Month.ToString();
            string tickDataDay = date.Day.ToString();
            extensionSoFar = tickDataYear + "\\" + tickDataMonth + "\\" + tickDataDay + "\\";
            return extensionSoFar;
        }
    }
}
