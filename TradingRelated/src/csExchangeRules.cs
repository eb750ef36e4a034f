using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using DataAccess;

namespace TradingRelated
{
    /// <summary>
    /// Exchange conventions for futures: CME month codes, contract-month cycles, roll and expiry
    /// dates, session times, and the maps between internal run codes, tick-file codes and feed
    /// symbols. A business day is Monday to Friday; holidays are not considered.
    /// </summary>
    public class csExchangeRules
    {
        // The product group decides the expiry rule, the session times and the FX / Treasury tests.
        private enum ProductGroup
        {
            EquityIndex,
            TreasuryFuture,
            Eurodollar,
            Currency,
            CrudeOil,
            NaturalGas,
            RefinedProduct,
            Metal,
            Grain
        }

        // CME month codes, January to December.
        private const string monthCodes = "FGHJKMNQUVXZ";

        // The CME quarterly cycle: March, June, September, December.
        private const string quarterlyMonthCodes = "HMUZ";

        // Volume moves to the next contract this many calendar days before the expiry (or first
        // notice) date. For a 3rd-Friday expiry this is the CME equity roll date, the second
        // Thursday of the contract month; the same lead is used for every product.
        private const int rollDaysBeforeExpiry = 8;

        // Globex roots of the futures this class knows, by product group.
        private static readonly Dictionary<string, ProductGroup> futuresRootToProductGroup = new Dictionary<string, ProductGroup>()
        {
            { "ES", ProductGroup.EquityIndex }, { "NQ", ProductGroup.EquityIndex }, { "YM", ProductGroup.EquityIndex },
            { "RTY", ProductGroup.EquityIndex }, { "EMD", ProductGroup.EquityIndex }, { "NKD", ProductGroup.EquityIndex },
            { "MES", ProductGroup.EquityIndex }, { "MNQ", ProductGroup.EquityIndex }, { "MYM", ProductGroup.EquityIndex },
            { "M2K", ProductGroup.EquityIndex },
            { "ZT", ProductGroup.TreasuryFuture }, { "ZF", ProductGroup.TreasuryFuture }, { "ZN", ProductGroup.TreasuryFuture },
            { "TN", ProductGroup.TreasuryFuture }, { "ZB", ProductGroup.TreasuryFuture }, { "UB", ProductGroup.TreasuryFuture },
            { "GE", ProductGroup.Eurodollar },
            { "6A", ProductGroup.Currency }, { "6B", ProductGroup.Currency }, { "6C", ProductGroup.Currency },
            { "6E", ProductGroup.Currency }, { "6J", ProductGroup.Currency }, { "6M", ProductGroup.Currency },
            { "6N", ProductGroup.Currency }, { "6S", ProductGroup.Currency }, { "E7", ProductGroup.Currency },
            { "J7", ProductGroup.Currency }, { "M6A", ProductGroup.Currency }, { "M6B", ProductGroup.Currency },
            { "M6E", ProductGroup.Currency },
            // Pit codes of the same currency futures, still used in older files.
            { "AD", ProductGroup.Currency }, { "BP", ProductGroup.Currency }, { "CD", ProductGroup.Currency },
            { "EC", ProductGroup.Currency }, { "JY", ProductGroup.Currency }, { "MP", ProductGroup.Currency },
            { "NE", ProductGroup.Currency }, { "SF", ProductGroup.Currency },
            { "CL", ProductGroup.CrudeOil }, { "QM", ProductGroup.CrudeOil }, { "BZ", ProductGroup.CrudeOil },
            { "NG", ProductGroup.NaturalGas }, { "QG", ProductGroup.NaturalGas },
            { "HO", ProductGroup.RefinedProduct }, { "RB", ProductGroup.RefinedProduct },
            { "GC", ProductGroup.Metal }, { "SI", ProductGroup.Metal }, { "HG", ProductGroup.Metal },
            { "PL", ProductGroup.Metal }, { "PA", ProductGroup.Metal },
            { "ZC", ProductGroup.Grain }, { "ZS", ProductGroup.Grain }, { "ZW", ProductGroup.Grain },
            { "ZL", ProductGroup.Grain }, { "ZM", ProductGroup.Grain }
        };

        // Contract months traded (the active months for metals and grains). A root not listed here
        // trades the quarterly cycle.
        private static readonly Dictionary<string, string> futuresRootToContractMonthCodes = new Dictionary<string, string>()
        {
            { "CL", monthCodes }, { "QM", monthCodes }, { "BZ", monthCodes }, { "NG", monthCodes },
            { "QG", monthCodes }, { "HO", monthCodes }, { "RB", monthCodes },
            { "GC", "GJMQVZ" }, { "SI", "HKNUZ" }, { "HG", "HKNUZ" }, { "PL", "FJNV" },
            { "ZC", "HKNUZ" }, { "ZW", "HKNUZ" }, { "ZS", "FHKNQUX" }, { "ZL", "FHKNQUVZ" }, { "ZM", "FHKNQUVZ" }
        };

        // Internal run codes name futures by their pit roots followed by the position in the strip
        // (TY1, US2, ED3); the tick files use the Globex roots.
        private static readonly Dictionary<string, string> pitRootToGlobexRoot = new Dictionary<string, string>()
        {
            { "TU", "ZT" }, { "FV", "ZF" }, { "TY", "ZN" }, { "US", "ZB" }, { "ED", "GE" }
        };

        public csExchangeRules()
        {
        }

        /// <summary>
        /// CME month code of a month number: 1 gives "F", 12 gives "Z".
        /// </summary>
        public static string MonthToMonthCode( int month )
        {
            return monthCodes.Substring( month - 1, 1 );
        }

        /// <summary>
        /// Ticker extension of a contract month: month code plus the last digit of the year, so
        /// December 2009 gives "Z9" (as in ESZ9).
        /// </summary>
        public static string DateToTickerExtension( DateTime contractMonth )
        {
            return MonthToMonthCode( contractMonth.Month ) + contractMonth.Year.ToString().Substring( 3, 1 );
        }

        /// <summary>
        /// First day of the contract month named by a two-character ticker extension ("Z9"). One
        /// year digit repeats every ten years, so the decade that puts the month nearest to
        /// referenceDate is taken (the later one on a tie).
        /// </summary>
        public static DateTime TickerExtensionToDate( string tickerExtension, DateTime referenceDate )
        {
            int month = monthCodes.IndexOf( tickerExtension[ 0 ] ) + 1;
            int yearDigit = tickerExtension[ 1 ] - '0';
            DateTime referenceMonth = new DateTime( referenceDate.Year, referenceDate.Month, 1 );
            DateTime sameDecade = new DateTime( referenceDate.Year - referenceDate.Year % 10 + yearDigit, month, 1 );

            DateTime nearest = sameDecade.AddYears( -10 );
            foreach ( DateTime candidate in new DateTime[] { sameDecade, sameDecade.AddYears( 10 ) } )
            {
                if ( Math.Abs( ( candidate - referenceMonth ).TotalDays ) <= Math.Abs( ( nearest - referenceMonth ).TotalDays ) )
                    nearest = candidate;
            }
            return nearest;
        }

        /// <summary>
        /// True when the tick-file code is the root of a known futures product, so its files carry
        /// a ticker extension. Cash treasuries (CT...), currency pairs and other codes are false.
        /// </summary>
        public static bool IsFuturesContract( string tickFilesRunCodeInitial )
        {
            return futuresRootToProductGroup.ContainsKey( tickFilesRunCodeInitial );
        }

        /// <summary>
        /// Contract month (first of the month) that is most liquid on date: the first listed
        /// contract whose roll date, 8 days before its expiry or first notice day, is still ahead.
        /// </summary>
        public static DateTime MostLiquidExpiryMonth( string root, DateTime date )
        {
            string productRoot = GetProductRoot( root );
            DateTime contractMonth = FirstContractMonthFrom( productRoot, new DateTime( date.Year, date.Month, 1 ) );
            while ( ExpiryDate( productRoot, contractMonth ).AddDays( -rollDaysBeforeExpiry ) <= date.Date )
                contractMonth = FirstContractMonthFrom( productRoot, contractMonth.AddMonths( 1 ) );
            return contractMonth;
        }

        /// <summary>
        /// Contract month most traded on date, judged from the day's tick files under
        /// initialFilePath (year\month\day\root + extension + ".bin"): the contract with the largest
        /// file, that is the most recorded ticks, wins, the nearer month on a tie. With no such
        /// file for the day the calendar rule of the overload above is used.
        /// </summary>
        public static DateTime MostLiquidExpiryMonth( string root, DateTime date, string initialFilePath )
        {
            string dayFolder = initialFilePath + csUtilities.GetDateDirectoryExtension( date );
            DateTime mostTradedMonth = DateTime.MinValue;
            long largestFileLength = -1;

            if ( Directory.Exists( dayFolder ) )
            {
                foreach ( FileInfo tickFile in new DirectoryInfo( dayFolder ).GetFiles( root + "*.bin" ) )
                {
                    // Only names made of the root, a two-character ticker extension and ".bin".
                    if ( tickFile.Name.Length != root.Length + 6 )
                        continue;
                    string tickerExtension = tickFile.Name.Substring( root.Length, 2 );
                    if ( !IsTickerExtension( tickerExtension ) )
                        continue;

                    DateTime contractMonth = TickerExtensionToDate( tickerExtension, date );
                    if ( tickFile.Length > largestFileLength || ( tickFile.Length == largestFileLength && contractMonth < mostTradedMonth ) )
                    {
                        largestFileLength = tickFile.Length;
                        mostTradedMonth = contractMonth;
                    }
                }
            }

            if ( largestFileLength < 0 )
                return MostLiquidExpiryMonth( root, date );
            return mostTradedMonth;
        }

        /// <summary>
        /// The n-th listed contract month on date, counting from 1 = the nearest contract not yet
        /// past its expiry (or first notice) day.
        /// </summary>
        public static DateTime NthExpiryMonth( string root, DateTime date, int n )
        {
            string productRoot = GetProductRoot( root );
            DateTime contractMonth = FirstContractMonthFrom( productRoot, new DateTime( date.Year, date.Month, 1 ) );
            while ( ExpiryDate( productRoot, contractMonth ) < date.Date )
                contractMonth = FirstContractMonthFrom( productRoot, contractMonth.AddMonths( 1 ) );
            for ( int count = 1; count < n; count++ )
                contractMonth = FirstContractMonthFrom( productRoot, contractMonth.AddMonths( 1 ) );
            return contractMonth;
        }

        /// <summary>
        /// Tick-file root of an internal ("ASA") run code: TY1 gives ZN, US2 gives ZB, ED3 gives GE
        /// (the callers add the strip offset of ED codes themselves). Codes of no futures product,
        /// such as CT10A or EURUSD, are returned unchanged.
        /// </summary>
        public static string AsaRunCodeToTickFilesRunCodeInitial( string runCode )
        {
            return RunCodeToTickFilesRunCodeInitial( runCode );
        }

        /// <summary>
        /// Same mapping for WELVALIX run codes, which use the same pit roots and strip numbers.
        /// </summary>
        public static string WelvalixRunCodeToTickFilesRunCodeInitial( string runCode )
        {
            return RunCodeToTickFilesRunCodeInitial( runCode );
        }

        /// <summary>
        /// Run-code initials (pit root) of a tick-file root: ZN gives TY, GE gives ED. Other codes
        /// are returned unchanged.
        /// </summary>
        public static string TickFilesRunCodesToASARunCodeInitials( string tickFilesRunCode )
        {
            return TickFilesRunCodeToRunCodeInitials( tickFilesRunCode );
        }

        public static string TickFilesRunCodesToWELVALIXRunCodeInitials( string tickFilesRunCode )
        {
            return TickFilesRunCodeToRunCodeInitials( tickFilesRunCode );
        }

        /// <summary>
        /// Full contract ticker read for a run code on date, named as the tick-file loaders name
        /// it: tick-file root plus the most liquid ticker extension, moved 3 months per strip step
        /// for ED codes (ED3 is 6 months after ED1). Codes of no futures product stay bare.
        /// </summary>
        public static string AsaRunCodeToFullContractTicker( string runCode, DateTime date )
        {
            string tickFilesRunCodeInitial = AsaRunCodeToTickFilesRunCodeInitial( runCode );
            if ( !IsFuturesContract( tickFilesRunCodeInitial ) )
                return tickFilesRunCodeInitial;

            DateTime contractMonth = MostLiquidExpiryMonth( tickFilesRunCodeInitial, date );
            if ( runCode.ToUpper().StartsWith( "ED" ) )
            {
                int stripPosition = Convert.ToInt32( runCode.Substring( 2, runCode.Length - 2 ) );
                contractMonth = contractMonth.AddMonths( 3 * ( stripPosition - 1 ) );
            }
            return tickFilesRunCodeInitial + DateToTickerExtension( contractMonth );
        }

        /// <summary>
        /// Exchange ticker root of an IQFeed symbol root (csUtilities map); an unmapped root is
        /// returned as it is.
        /// </summary>
        public static string GetExchangeTickerRootFromIQFeedSymbolRoot( string iqFeedSymbolRoot )
        {
            if ( csUtilities.iqFeedSymbolRootsToExchangeTickerRoots.ContainsKey( iqFeedSymbolRoot ) )
                return csUtilities.iqFeedSymbolRootsToExchangeTickerRoots[ iqFeedSymbolRoot ];
            return iqFeedSymbolRoot;
        }

        /// <summary>
        /// IQFeed symbol root of an exchange ticker root (csUtilities map); an unmapped root is
        /// returned as it is.
        /// </summary>
        public static string GetIQFeedSymbolRootFromExchangeTickerRoot( string exchangeTickerRoot )
        {
            if ( csUtilities.exchangeTickerRootsToIqFeedSymbolRoots.ContainsKey( exchangeTickerRoot ) )
                return csUtilities.exchangeTickerRootsToIqFeedSymbolRoots[ exchangeTickerRoot ];
            return exchangeTickerRoot;
        }

        /// <summary>
        /// Exchange ticker of an IQFeed symbol: @ESZ24 gives ESZ4 when @ES maps to ES.
        /// </summary>
        public static string GetExchangeTickerFromIQFeedSymbol( string iqFeedSymbol )
        {
            return FeedSymbolToExchangeTicker( iqFeedSymbol, csUtilities.iqFeedSymbolRootsToExchangeTickerRoots );
        }

        /// <summary>
        /// Exchange ticker of a QUAREVIA symbol, with the QUAREVIA root map.
        /// </summary>
        public static string GetExchangeTickerFromQUAREVIASymbol( string quareviaSymbol )
        {
            return FeedSymbolToExchangeTicker( quareviaSymbol, csUtilities.quareviaSymbolRootsToExchangeTickerRoots );
        }

        /// <summary>
        /// NinjaTrader name of a contract: root, a space and the expiry as MM-yy, so ESZ8 with
        /// December 2018 gives "ES 12-18".
        /// </summary>
        public static string GetNinjaTraderTickerFromExchangeTicker( string exchangeTicker, DateTime expiry )
        {
            string root = exchangeTicker.Substring( 0, exchangeTicker.Length - 2 );
            return root + " " + expiry.ToString( "MM-yy", CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// IQFeed symbols to watch on date, keyed by IQFeed symbol (root + month code + two-digit
        /// year) with the exchange ticker (exchange root + month code + one year digit) as value.
        /// Roots come from the watch file (lines "root;level1flag;level2flag", level 1 flag "1");
        /// their contract months and front/back contract counts from the ticker details file
        /// (';' fields: [4] months, [5] front count, [6] back count, [7] root). The chain starts at
        /// the first listed month not before this month, and from 14 days before that month the
        /// back count is used. Without the settings files the list is empty.
        /// </summary>
        public static Dictionary<string, string> GetIQFeedSymbolsToWatch( DateTime date )
        {
            Dictionary<string, string> symbolsToWatch = new Dictionary<string, string>();
            if ( !File.Exists( csUtilities.iqFeedSymbolRootsToWatchFilePath ) || !File.Exists( csUtilities.iqFeedExchangeTickerDetailsFilePath ) )
                return symbolsToWatch;

            char[] semicolon = new char[] { ';' };
            char[] comma = new char[] { ',' };
            DateTime thisDate = date.Date;

            List<string> symbolRootsToWatch = new List<string>();
            foreach ( string line in csIO.ReadFile( csUtilities.iqFeedSymbolRootsToWatchFilePath ) )
            {
                string[] fields = line.Split( semicolon );
                if ( fields.Length >= 3 && fields[ 1 ].Trim() == "1" )
                    symbolRootsToWatch.Add( fields[ 0 ].Trim() );
            }

            Dictionary<string, string[]> rootToDetails = new Dictionary<string, string[]>();
            foreach ( string line in csIO.ReadFile( csUtilities.iqFeedExchangeTickerDetailsFilePath ) )
            {
                string[] fields = line.Split( semicolon );
                if ( fields.Length >= 8 && !rootToDetails.ContainsKey( fields[ 7 ].Trim() ) )
                    rootToDetails.Add( fields[ 7 ].Trim(), fields );
            }

            foreach ( string symbolRoot in symbolRootsToWatch )
            {
                if ( !rootToDetails.ContainsKey( symbolRoot ) )
                    continue;
                string[] details = rootToDetails[ symbolRoot ];
                int frontMonthsCount = Convert.ToInt32( details[ 5 ].Trim() );
                int backMonthsCount = Convert.ToInt32( details[ 6 ].Trim() );
                List<int> months = new List<int>();
                foreach ( string month in details[ 4 ].Split( comma ) )
                {
                    if ( month.Trim().Length > 0 )
                        months.Add( Convert.ToInt32( month.Trim() ) );
                }

                // Front month: the first listed month not before the current month, else the first
                // listed month of next year.
                int frontMonthIndex = months.FindIndex( m => m >= thisDate.Month );
                DateTime frontMonth;
                if ( frontMonthIndex >= 0 )
                    frontMonth = new DateTime( thisDate.Year, months[ frontMonthIndex ], 1 );
                else
                {
                    frontMonthIndex = 0;
                    frontMonth = new DateTime( thisDate.Year + 1, months[ 0 ], 1 );
                }

                int contractCount = frontMonthsCount;
                if ( frontMonth.AddDays( -14 ) < thisDate )
                    contractCount = backMonthsCount;

                List<DateTime> contractMonths = new List<DateTime>() { frontMonth };
                for ( int j = 1; j < contractCount; j++ )
                {
                    DateTime nextMonth = new DateTime( contractMonths[ j - 1 ].Year, months[ ( j + frontMonthIndex ) % months.Count ], 1 );
                    // Wrapping round the list (December to March) moves into the next year.
                    if ( nextMonth < contractMonths[ j - 1 ] )
                        nextMonth = nextMonth.AddYears( 1 );
                    contractMonths.Add( nextMonth );
                }

                string exchangeTickerRoot = GetExchangeTickerRootFromIQFeedSymbolRoot( symbolRoot );
                foreach ( DateTime contractMonth in contractMonths )
                {
                    string monthCode = MonthToMonthCode( contractMonth.Month );
                    string iqFeedSymbol = symbolRoot + monthCode + contractMonth.Year.ToString().Substring( 2, 2 );
                    if ( !symbolsToWatch.ContainsKey( iqFeedSymbol ) )
                        symbolsToWatch.Add( iqFeedSymbol, exchangeTickerRoot + monthCode + contractMonth.Year.ToString().Substring( 3, 1 ) );
                }
            }
            return symbolsToWatch;
        }

        /// <summary>
        /// Regular (day) session of the product of a run code or contract ticker, in Chicago time:
        /// [0] open, [1] close; only hour and minute are meaningful. Equity index 8:30-15:15,
        /// interest rate and currency futures 7:20-14:00, energy 8:00-13:30, metals 7:20-12:30,
        /// grains 8:30-13:20. Anything else is taken as trading the whole day, 0:00-23:59.
        /// </summary>
        public List<DateTime> TickerToOpenCloseTimes( string runCode )
        {
            string productRoot = GetProductRoot( runCode );
            TimeSpan open = new TimeSpan( 0, 0, 0 );
            TimeSpan close = new TimeSpan( 23, 59, 0 );
            if ( futuresRootToProductGroup.ContainsKey( productRoot ) )
            {
                switch ( futuresRootToProductGroup[ productRoot ] )
                {
                    case ProductGroup.EquityIndex:
                        open = new TimeSpan( 8, 30, 0 ); close = new TimeSpan( 15, 15, 0 );
                        break;
                    case ProductGroup.TreasuryFuture:
                    case ProductGroup.Eurodollar:
                    case ProductGroup.Currency:
                        open = new TimeSpan( 7, 20, 0 ); close = new TimeSpan( 14, 0, 0 );
                        break;
                    case ProductGroup.CrudeOil:
                    case ProductGroup.NaturalGas:
                    case ProductGroup.RefinedProduct:
                        open = new TimeSpan( 8, 0, 0 ); close = new TimeSpan( 13, 30, 0 );
                        break;
                    case ProductGroup.Metal:
                        open = new TimeSpan( 7, 20, 0 ); close = new TimeSpan( 12, 30, 0 );
                        break;
                    case ProductGroup.Grain:
                        open = new TimeSpan( 8, 30, 0 ); close = new TimeSpan( 13, 20, 0 );
                        break;
                }
            }
            return new List<DateTime>() { DateTime.MinValue.Add( open ), DateTime.MinValue.Add( close ) };
        }

        /// <summary>
        /// True for currency futures (6E, EC, ...), given as root, contract ticker or run code.
        /// </summary>
        public bool IsFXFuture( string runCode )
        {
            return IsInProductGroup( runCode, ProductGroup.Currency );
        }

        /// <summary>
        /// True for Treasury note and bond futures (TY1, US2, ZNH0, ...); false for cash
        /// treasuries (CT...) and Eurodollars.
        /// </summary>
        public bool IsTreasuryBondFuture( string symbol )
        {
            return IsInProductGroup( symbol, ProductGroup.TreasuryFuture );
        }

        private static bool IsInProductGroup( string code, ProductGroup group )
        {
            string productRoot = GetProductRoot( code );
            return futuresRootToProductGroup.ContainsKey( productRoot ) && futuresRootToProductGroup[ productRoot ] == group;
        }

        private static bool IsTickerExtension( string tickerExtension )
        {
            return tickerExtension.Length == 2 && monthCodes.IndexOf( tickerExtension[ 0 ] ) >= 0 && char.IsDigit( tickerExtension[ 1 ] );
        }

        /// <summary>
        /// Globex root of a root ("ZN"), a contract ticker ("ZNH0") or a run code ("TY1"). Other
        /// codes are returned unchanged.
        /// </summary>
        private static string GetProductRoot( string code )
        {
            if ( futuresRootToProductGroup.ContainsKey( code ) )
                return code;
            if ( code.Length > 2 && IsTickerExtension( code.Substring( code.Length - 2 ) ) && futuresRootToProductGroup.ContainsKey( code.Substring( 0, code.Length - 2 ) ) )
                return code.Substring( 0, code.Length - 2 );
            return RunCodeToTickFilesRunCodeInitial( code );
        }

        private static string RunCodeToTickFilesRunCodeInitial( string runCode )
        {
            // Drop the strip position: TY1 -> TY, ED12 -> ED.
            string pitRoot = runCode.TrimEnd( "0123456789".ToCharArray() );
            if ( pitRootToGlobexRoot.ContainsKey( pitRoot ) )
                return pitRootToGlobexRoot[ pitRoot ];
            if ( futuresRootToProductGroup.ContainsKey( pitRoot ) )
                return pitRoot;
            return runCode;
        }

        private static string TickFilesRunCodeToRunCodeInitials( string tickFilesRunCode )
        {
            foreach ( KeyValuePair<string, string> pitToGlobex in pitRootToGlobexRoot )
            {
                if ( pitToGlobex.Value == tickFilesRunCode )
                    return pitToGlobex.Key;
            }
            return tickFilesRunCode;
        }

        /// <summary>
        /// Dated feed symbols end in month code plus two-digit year (@ESZ24, EPH27) or one-digit
        /// year (EPH7); the exchange ticker is the mapped root, the month code and the last year
        /// digit (ESZ4, ESH7). An unmapped root is kept; a symbol without that ending is returned
        /// unchanged.
        /// </summary>
        private static string FeedSymbolToExchangeTicker( string feedSymbol, Dictionary<string, string> feedRootsToExchangeRoots )
        {
            int length = feedSymbol.Length;
            int monthIndex = length > 2 && char.IsDigit( feedSymbol[ length - 2 ] ) ? length - 3 : length - 2;
            if ( monthIndex > 0 && monthCodes.IndexOf( feedSymbol[ monthIndex ] ) >= 0 && char.IsDigit( feedSymbol[ length - 1 ] ) )
            {
                string feedRoot = feedSymbol.Substring( 0, monthIndex );
                string exchangeRoot = feedRootsToExchangeRoots.ContainsKey( feedRoot ) ? feedRootsToExchangeRoots[ feedRoot ] : feedRoot;
                return exchangeRoot + feedSymbol[ monthIndex ] + feedSymbol[ length - 1 ];
            }
            return feedSymbol;
        }

        /// <summary>
        /// First contract month of the product at or after fromMonth (first of a month).
        /// </summary>
        private static DateTime FirstContractMonthFrom( string productRoot, DateTime fromMonth )
        {
            string contractMonthCodes = futuresRootToContractMonthCodes.ContainsKey( productRoot ) ? futuresRootToContractMonthCodes[ productRoot ] : quarterlyMonthCodes;
            DateTime contractMonth = fromMonth;
            while ( contractMonthCodes.IndexOf( monthCodes[ contractMonth.Month - 1 ] ) < 0 )
                contractMonth = contractMonth.AddMonths( 1 );
            return contractMonth;
        }

        /// <summary>
        /// Last day a position in the contract is normally held: the last trading day of
        /// cash-settled and currency contracts, the first notice day of delivered ones.
        /// </summary>
        private static DateTime ExpiryDate( string productRoot, DateTime contractMonth )
        {
            ProductGroup group = futuresRootToProductGroup.ContainsKey( productRoot ) ? futuresRootToProductGroup[ productRoot ] : ProductGroup.EquityIndex;
            switch ( group )
            {
                case ProductGroup.Eurodollar:
                case ProductGroup.Currency:
                    // Two business days before the third Wednesday.
                    return SubtractBusinessDays( NthWeekdayOfMonth( contractMonth, DayOfWeek.Wednesday, 3 ), 2 );
                case ProductGroup.TreasuryFuture:
                case ProductGroup.RefinedProduct:
                case ProductGroup.Metal:
                case ProductGroup.Grain:
                    // First notice day (last trading day for HO and RB): the last business day of the
                    // month before the contract month.
                    return SubtractBusinessDays( contractMonth, 1 );
                case ProductGroup.CrudeOil:
                    // Three business days before the 25th of the month before; four when the 25th is
                    // not a business day.
                    DateTime twentyFifth = contractMonth.AddMonths( -1 ).AddDays( 24 );
                    return SubtractBusinessDays( twentyFifth, IsBusinessDay( twentyFifth ) ? 3 : 4 );
                case ProductGroup.NaturalGas:
                    // Three business days before the first day of the contract month.
                    return SubtractBusinessDays( contractMonth, 3 );
                default:
                    // Equity index and unknown roots: the third Friday.
                    return NthWeekdayOfMonth( contractMonth, DayOfWeek.Friday, 3 );
            }
        }

        private static DateTime NthWeekdayOfMonth( DateTime month, DayOfWeek dayOfWeek, int n )
        {
            DateTime day = new DateTime( month.Year, month.Month, 1 );
            while ( day.DayOfWeek != dayOfWeek )
                day = day.AddDays( 1 );
            return day.AddDays( 7 * ( n - 1 ) );
        }

        private static bool IsBusinessDay( DateTime day )
        {
            return day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday;
        }

        private static DateTime SubtractBusinessDays( DateTime day, int businessDays )
        {
            DateTime result = day;
            for ( int count = 0; count < businessDays; )
            {
                result = result.AddDays( -1 );
                if ( IsBusinessDay( result ) )
                    count++;
            }
            return result;
        }
    }
}
