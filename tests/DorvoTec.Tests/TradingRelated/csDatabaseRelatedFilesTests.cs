/*
 * Builds raw captures and downloaded history files by hand, runs csDatabaseRelated's converters on
 * them, then reads the results back with its own readers and checks the values. Each test works
 * under a fresh temporary root. It first points the public static folder paths of csUtilities
 * there, then writes its inputs and converts them. The order matters because the writers and
 * converters take their folders from those statics at call time. Dispose puts every such path back
 * and deletes the root. Capture files are framed by Stamp and numbered by WriteCapture, zipped
 * sources are built by WriteZip from big-endian fields, and downloads come from a local file
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using TradingRelated;
using WebFileServer;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // Jobs of csDatabaseRelated on files: order-book FX and IQFeed raw captures split into
    // per-instrument files, zipped history unpacked, and history files downloaded from URLs.
    // The code reads its folders from csUtilities statics, so these tests share one collection.
    [Collection("csUtilities folders")]
    public class csDatabaseRelatedFilesTests : IDisposable
    {
        /// <summary>
        /// A new folder name per test instance, so the files of one test never meet another's and
        /// Dispose can delete the whole tree.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "csDatabaseRelatedFilesTests." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One day for every test: WriteCapture, the converters and the readers all take their day
        /// subfolder from it. It is also why the daily zip below is named 051114 and the split
        /// output 11-5-2014.txt.
        /// </summary>
        private readonly DateTime date = new DateTime(2014, 11, 5);
        // The folder paths of csUtilities as they were before the test, put back afterwards.
        private readonly Dictionary<FieldInfo, object> savedPaths = typeof(csUtilities).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string) && f.IsLiteral == false && f.IsInitOnly == false).ToDictionary(f => f, f => f.GetValue(null));
        /// <summary>
        /// xUnit builds a new instance of the class per test, so each test gets its own converter
        /// object.
        /// </summary>
        private readonly csDatabaseRelated databaseRelated = new csDatabaseRelated();

        /// <summary>
        /// The web-download folder is set here rather than per test, so the download log and the
        /// unpacked daily files always land under root.
        /// </summary>
        public csDatabaseRelatedFilesTests()
        {
            Directory.CreateDirectory(root);
            csUtilities.webDownloadFolderPath = root + "\\Web\\";
        }

        /// <summary>
        /// Restores the values captured in savedPaths, which include webDownloadFolderPath and
        /// every path a test set, before removing root with everything written below it.
        /// </summary>
        public void Dispose()
        {
            foreach(KeyValuePair<FieldInfo, object> path in savedPaths)
            {
                path.Key.SetValue(null, path.Value);
            }
            Directory.Delete(root, true);
        }

        // The readers swap the path's first character for a drive letter (D or F). A path that
        // starts with a letter and climbs to the file-system root keeps the file reachable here.
        private static string DrivePath(string path)
        {
            // Example: root "/tmp/r" gives "F" followed by thirty "\.." steps and then
            // "\tmp\r\IQ1\". After the first letter is swapped for D or F, the path names a
            // one-letter folder, climbs past it up to the root, and then follows the real path.
            return "F" + string.Concat(Enumerable.Repeat("\\..", 30)) + path.Replace('/', '\\');
        }

        // A capture time stamp as the program writes it: "2~", the 8 tick bytes and ";".
        private static List<byte> Stamp(DateTime time, string feedText)
        {
            // Example: a stamp and the text "1~X;" make 2 + 8 + 1 + 4 = 15 bytes. The feed text
            // follows the ';' directly, so several stamps can be concatenated into one file.
            List<byte> bytes = new List<byte>(Encoding.ASCII.GetBytes("2~"));
            // The ticks are written in the machine's byte order by BitConverter, the same order
            // the converters read them back with.
            bytes.AddRange(BitConverter.GetBytes(time.Ticks));
            bytes.AddRange(Encoding.ASCII.GetBytes(";" + feedText));
            return bytes;
        }

        /// <summary>
        /// File i goes to folder + day extension + "File" + i + ".bin", so a list of buffers
        /// becomes File0, File1 and so on, in the order they are read.
        /// </summary>
        private void WriteCapture(string folder, params List<byte>[] files)
        {
            for(int i = 0; i < files.Length; i++)
            {
                DataAccess.csIO.WriteToBinaryFile(folder + csUtilities.GetDateDirectoryExtension(date) + "File" + i + ".bin", files[i], true);
            }
        }

        /// <summary>
        /// The raw folder must be set before WriteCapture, which reads it. The pair list names the
        /// pairs to split out, as EURUSD and USDJPY without the slash that the feed text uses.
        /// </summary>
        private void ConvertOrderBookFXCapture(params List<byte>[] files)
        {
            csUtilities.orderBookFXRawBinaryFolderPath = root + "\\OBFXRaw\\";
            csUtilities.orderBookFXBinaryFolderPath = root + "\\OBFX\\";
            csUtilities.currencyPairsChoicesPath = root + "\\pairs.txt";
            File.WriteAllLines(csUtilities.currencyPairsChoicesPath, new[] { "EURUSD", "USDJPY" });
            WriteCapture(csUtilities.orderBookFXRawBinaryFolderPath, files);

            // Both pair files are written in this one call; the bar readers below only read them.
            databaseRelated.CreateSingleCurrencyFilesFromOrderBookFXRawData(date);
        }

        [Fact]
        public void OrderBookFXCaptureGivesPairFilesAndOneMinuteMidBars()
        {
            // Two raw files, read one after the other; a delete of the best ask at 10:00:40 leaves
            // 1.2349 as the best ask.
            List<byte> file0 = Stamp(date.AddHours(10).AddSeconds(5), "1~EUR/USD~B~1.2345~100~0;1~EUR/USD~B~1.2344~100~0;1~EUR/USD~A~1.2347~200~0;1~EUR/USD~A~1.2349~200~0;1~USD/JPY~B~102.15~100~0;1~USD/JPY~B~102.14~100~0;1~USD/JPY~A~102.17~100~0;1~USD/JPY~A~102.18~100~0;");
            // A size of 0 removes the 1.2347 ask level, so from 10:00:40 the best ask is 1.2349.
            file0.AddRange(Stamp(date.AddHours(10).AddSeconds(40), "1~EUR/USD~A~1.2347~0~0;"));
            // The second raw file is stamped 10:01:10, in the next minute, and adds a 1.2347 bid.
            ConvertOrderBookFXCapture(file0, Stamp(date.AddHours(10).AddSeconds(70), "1~EUR/USD~B~1.2347~300~0;"));

            List<csOHLCData> bars = databaseRelated.GetOneMinuteOHLCDataFromOrderBookFXBinaryData(date, "EURUSD");
            // Bars start on the minute of their first quote: 10:00:05 and 10:00:40 fall in the
            // 10:00 bar, and 10:01:10 in the 10:01 bar.
            Assert.Equal(new[] { date.AddHours(10), date.AddHours(10).AddMinutes(1) }, bars.Select(b => b.StartTime));
            // Mid prices traced: (1.2345 + 1.2347) / 2 = 1.2346 opens, and after the delete
            // (1.2345 + 1.2349) / 2 = 1.2347 is the high and the close.
            Assert.Equal(new[] { 1.2346, 1.2347, 1.2346, 1.2347 }, new[] { bars[0].Open, bars[0].High, bars[0].Low, bars[0].Close });
            // After the 1.2347 bid arrives: (1.2347 + 1.2349) / 2 = 1.2348.
            Assert.Equal(1.2348, bars[1].Close);
            Assert.Equal("EURUSD", bars[0].RunCode);

            // A JPY pair steps in 0.001 and rounds to two decimals.
            List<csOHLCData> jpyBars = databaseRelated.GetOneMinuteOHLCDataFromOrderBookFXBinaryData(date, "USDJPY");
            // The best JPY quotes are 102.15 and 102.17, giving a mid of 102.16. With no later JPY
            // quotes there is a single bar.
            Assert.Equal(102.16, Assert.Single(jpyBars).Close);
        }

        [Fact]
        public void OrderBookFXBarAfterACrossingQuoteUsesTheNextQuotedLevel()
        {
            // An ask at 1.2345 takes out the 1.2345 bid; the best bid left is 1.2343, so the mid
            // is 1.2344, not a price between 1.2343 and 1.2345 that nobody quotes.
            List<byte> file0 = Stamp(date.AddHours(10), "1~EUR/USD~B~1.2345~100~0;1~EUR/USD~B~1.2343~100~0;1~EUR/USD~A~1.2347~200~0;1~EUR/USD~A~1.2349~200~0;");
            file0.AddRange(Stamp(date.AddHours(10).AddMinutes(1), "1~EUR/USD~A~1.2345~50~0;"));
            ConvertOrderBookFXCapture(file0);

            List<csOHLCData> bars = databaseRelated.GetOneMinuteOHLCDataFromOrderBookFXBinaryData(date, "EURUSD");

            // The first bar's close is the mid of 1.2345 and 1.2347.
            Assert.Equal(new[] { 1.2346, 1.2344 }, bars.Select(b => b.Close));
        }

        // The 5.0 Level 1 fields: Symbol, Most Recent Trade, Total Volume, Most Recent Trade Size,
        // Bid, Ask, Bid Size, Ask Size, Tick, Trade TimeMS, TickID, Bid TimeMS, Ask TimeMS, Contents.
        private static string Level1(string symbol, string trade, int tradeSize, string bid, string ask, int bidSize, int askSize, string contents)
        {
            // Total volume, tick, tick ID and all three times are fixed. Only the prices, sizes
            // and contents code vary between messages. Each message ends with a trailing comma and
            // CRLF.
            return "Q," + symbol + "," + trade + ",5000," + tradeSize + "," + bid + "," + ask + "," + bidSize + "," + askSize + ",173,10:00:00.000,77,10:00:00.000,10:00:00.000," + contents + ",\r\n";
        }

        [Fact]
        public void IQFeedLevel1CaptureGivesQuoteAndTradeRowsPerInstrument()
        {
            // The level 1 output goes through DrivePath because its readers swap the first letter.
            // The storage path is set to the same place, so both writes end up in one folder.
            csUtilities.iqFeedRawBinaryLevel1FolderPath = root + "\\IQRaw1\\";
            csUtilities.iqFeedLevel1BinaryFolderPath = DrivePath(root + "\\IQ1\\");
            csUtilities.iqFeedLevel1BinaryStoragePath = csUtilities.iqFeedLevel1BinaryFolderPath;
            // Every other folder the conversion may touch is pointed under root too, which Dispose
            // deletes.
            csUtilities.iqFeedTimeAndSalesBinaryFolderPath = root + "\\IQTS\\";
            csUtilities.iqFeedTimeAndSalesDownloadedHistoryFolderPath = root + "\\IQTSHistory\\";
            csUtilities.splicedBinaryTickDataFolderPath = root + "\\Spliced\\";
            csUtilities.rawTickDataFolderPath = root + "\\RawTicks\\";
            csUtilities.orderBookFXBinaryStoragePath = root + "\\OBFXStore\\";

            // A quote, a trade at the bid, and (in the next packet) a trade at the ask.
            List<byte> file0 = Stamp(date.AddHours(10), Level1("@ESZ14", "2000.25", 0, "2000.25", "2000.50", 30, 40, "ba")
                + Level1("@ESZ14", "2000.25", 3, "2000.25", "2000.50", 27, 40, "Cb"));
            // A second packet, stamped one second later.
            file0.AddRange(Stamp(date.AddHours(10).AddSeconds(1), Level1("@ESZ14", "2000.50", 2, "2000.25", "2000.50", 27, 38, "Ca")));
            WriteCapture(csUtilities.iqFeedRawBinaryLevel1FolderPath, file0);

            databaseRelated.CreateLevel1SingleInstrumentFilesFromIQFeedRawData_5_0(date);

            string ticker = csExchangeRules.GetExchangeTickerFromIQFeedSymbol("@ESZ14");
            List<csYieldData> quotes = databaseRelated.GetDataFromTickFilesBinaryData(csUtilities.iqFeedLevel1BinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + ticker + ".bin", date);
            // One row per message: the quote and both trades.
            Assert.Equal(3, quotes.Count);
            // The quote row carries bid 2000.25 for 30, ask 2000.50 for 40, and no traded size.
            Assert.Equal(new[] { 2000.25, 30, 2000.50, 40, 0 }, new[] { quotes[0].prop_bid_yld, quotes[0].prop_bid_quantity, quotes[0].prop_ask_yield, quotes[0].prop_ask_quantity, quotes[0].prop_last_quantity });
            // The first trade row keeps the reduced bid size of 27 sent with it.
            Assert.Equal(new[] { 2000.25, 3, 27 }, new[] { quotes[1].prop_last_yield, quotes[1].prop_last_quantity, quotes[1].prop_bid_quantity });
            // The message times all say 10:00:00.000, so the stored time comes from the capture
            // stamp, 10:00:01.
            Assert.Equal(date.AddHours(10).AddSeconds(1), quotes[2].prop_value_time);

            List<csYieldData> trades = databaseRelated.GetDataFromTickFilesBinaryData(csUtilities.iqFeedTimeAndSalesBinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + ticker + ".bin", date);
            // The time-and-sales file holds only the two trades, not the quote.
            Assert.Equal(new[] { 2000.25, 2000.50 }, trades.Select(t => t.prop_last_yield));
            Assert.Equal(new[] { 3.0, 2.0 }, trades.Select(t => t.prop_last_quantity));
            // The trade at the bid price (2000.25) is a hit, and the one at the ask (2000.50) is a
            // take.
            Assert.Equal(new[] { csYieldData.HitTake.Hit, csYieldData.HitTake.Take }, trades.Select(t => t.prop_hit_take).ToArray());
        }

        [Fact]
        public void ExchangeTimeStampedCapturesGiveQuoteFilesPerInstrument()
        {
            csUtilities.iqFeedRawBinaryLevel1FolderPath = root + "\\IQRaw1\\";
            csUtilities.iqFeedRawBinaryLevel2FolderPath = root + "\\IQRaw2\\";
            csUtilities.iqFeedLevel1BinaryStoragePathExchangeTimeStamped = root + "\\Stamped1\\";
            csUtilities.iqFeedLevel2BinaryStoragePathExchangeTimeStamped = root + "\\Stamped2\\";
            // A level 1 quote (Open, High, Low, Close, Bid, sizes, tick, time, market centre, two
            // times, condition) and a level 2 quote, both with the exchange time 11:00.
            WriteCapture(csUtilities.iqFeedRawBinaryLevel1FolderPath, Stamp(date.AddHours(10), "Q,@ESZ14,2000.25,1,2,2000.25,2000.00,30,40,173,11:00:00.000,77,11:00:00.000,11:00:00.000,ba,\r\n"));
            // The level 2 capture has one valid MD01 row for the same symbol and the same exchange
            // time.
            WriteCapture(csUtilities.iqFeedRawBinaryLevel2FolderPath, Stamp(date.AddHours(10), "2,@ESZ14,MD01,2000.25,2000.50,30,40,11:00:00.000,2014-11-05,52,11:00:00.000,T,T,T,\r\n"));

            databaseRelated.CreateLevel1SingleInstrumentFilesFromIQFeedRawData_5_0_ExchangeTimeStamped(date);
            // The level 1 and level 2 conversions are independent; each writes only its own
            // stamped folder.
            databaseRelated.CreateLevel2SingleInstrumentFilesFromIQFeedRawData_5_0_ExchangeTimeStamped(date);

            // Each quote: 'T', the exchange time an hour back, then the 47- or 26-byte record.
            string file = csUtilities.GetDateDirectoryExtension(date) + csExchangeRules.GetExchangeTickerFromIQFeedSymbol("@ESZ14") + ".bin";
            byte[][] quotes = { File.ReadAllBytes(csUtilities.iqFeedLevel1BinaryStoragePathExchangeTimeStamped + file), File.ReadAllBytes(csUtilities.iqFeedLevel2BinaryStoragePathExchangeTimeStamped + file) };
            // Traced: 1 byte 'T' + 8 time bytes + 47 = 56, and 1 + 8 + 26 = 35, so each file holds
            // exactly one quote.
            Assert.Equal(new[] { 56, 35 }, quotes.Select(quote => quote.Length));
            // The eight bytes after the 'T' byte, read as ticks, give 10:00.
            Assert.All(quotes, quote => Assert.Equal(date.AddHours(10), new DateTime(BitConverter.ToInt64(quote, 1))));
        }

        [Fact]
        public void IQFeedLevel2CaptureGivesValidDepthUpdatesPerInstrument()
        {
            csUtilities.iqFeedRawBinaryLevel2FolderPath = root + "\\IQRaw2\\";
            csUtilities.iqFeedLevel2BinaryFolderPath = DrivePath(root + "\\IQ2\\");
            csUtilities.iqFeedLevel2BinaryStoragePath = csUtilities.iqFeedLevel2BinaryFolderPath;

            // Market-depth rows "2,Symbol,MMID,Bid,Ask,BidSize,AskSize,...,BidInfoValid,AskInfoValid,...":
            // MD02 is the second level; the row with an invalid bid is left out.
            List<byte> file0 = Stamp(date.AddHours(10), "2,@ESZ14,MD01,2000.25,2000.50,30,40,10:00:00.000,2014-11-05,52,10:00:00.000,T,T,T,\r\n"
                + "2,@ESZ14,MD02,2000.00,2000.75,50,60,10:00:00.000,2014-11-05,52,10:00:00.000,F,T,T,\r\n");
            // The second packet re-sends MD02 with a valid bid and a bid size of 55.
            file0.AddRange(Stamp(date.AddHours(10).AddSeconds(1), "2,@ESZ14,MD02,2000.00,2000.75,55,60,10:00:01.000,2014-11-05,52,10:00:01.000,T,T,T,\r\n"));
            WriteCapture(csUtilities.iqFeedRawBinaryLevel2FolderPath, file0);

            databaseRelated.CreateLevel2SingleInstrumentFilesFromIQFeedRawData_5_0(date);

            string filePath = csUtilities.iqFeedLevel2BinaryFolderPath + csUtilities.GetDateDirectoryExtension(date) + csExchangeRules.GetExchangeTickerFromIQFeedSymbol("@ESZ14") + ".bin";
            // Each stored update holds both sides of one level, as csDatabaseRelated.IQFeedLevel2Files.cs writes it:
            // level, bid, ask, bid size and ask size.
            List<csLevel2Update> updates = databaseRelated.GetLevel2UpdatesFromBinaryData(filePath, date);
            // The invalid-bid MD02 row gives no update, leaving MD01 from the first packet and
            // MD02 from the second.
            Assert.Equal(2, updates.Count);
            // MD01 is stored as depth 0; the next assertion shows MD02 as depth 1.
            Assert.Equal(new double[] { 0, 2000.25, 2000.50, 30, 40 }, new double[] { updates[0].Depth, updates[0].Bid, updates[0].Ask, updates[0].BidSize, updates[0].AskSize });
            Assert.Equal(new double[] { 1, 2000.00, 2000.75, 55, 60 }, new double[] { updates[1].Depth, updates[1].Bid, updates[1].Ask, updates[1].BidSize, updates[1].AskSize });
            // The update time is the second packet's stamp.
            Assert.Equal(date.AddHours(10).AddSeconds(1), updates[1].UpdateTime);
        }

        private static void WriteZip(string zipPath, string entryName, byte[] content)
        {
            // The path is turned to forward slashes before GetDirectoryName, so the parent folder
            // is found on a platform that splits on '/'.
            Directory.CreateDirectory(Path.GetDirectoryName(zipPath.Replace('\\', '/')));
            // Create mode makes a new archive holding only the one entry written below.
            using(ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using(Stream stream = archive.CreateEntry(entryName).Open())
                {
                    stream.Write(content, 0, content.Length);
                }
            }
        }

        // Dukascopy values are big-endian 8-byte fields.
        private static IEnumerable<byte> BigEndian(long value)
        {
            // On a little-endian machine the reversed bytes put the most significant byte first.
            return Enumerable.Reverse(BitConverter.GetBytes(value));
        }

        private static IEnumerable<byte> BigEndian(double value)
        {
            return Enumerable.Reverse(BitConverter.GetBytes(value));
        }

        [Fact]
        public void DukascopyZippedTickFileGivesBidAskRows()
        {
            // Milliseconds from the Unix epoch to 07:00 of the day; each tick stores its offset
            // from this.
            long hourStart = (long)(date.AddHours(7) - new DateTime(1970, 1, 1)).TotalMilliseconds;
            List<byte> records = new List<byte>();
            // Each tick is a millisecond offset followed by four values. Assertion 631 shows they
            // are read as ask, bid, ask volume and bid volume.
            foreach(double[] tick in new[] { new[] { 1500.0, 1.2347, 1.2345, 2.5, 1.5 }, new[] { 61000.0, 1.2348, 1.2346, 3.0, 4.0 } })
            {
                // Example: an offset of 1500 gives 07:00:01.5 and 61000 gives 07:01:01, the times
                // asserted below.
                records.AddRange(BigEndian(hourStart + (long)tick[0]));
                for(int i = 1; i < 5; i++)
                {
                    records.AddRange(BigEndian(tick[i]));
                }
            }
            // The zip is written where the class's own path method points, so the decoder finds
            // it.
            WriteZip(databaseRelated.DecodeDukascopyTickDataFilePath("EURUSD", date, 7), "07h_ticks.bin", records.ToArray());

            List<csYieldData> ticks = databaseRelated.DecodeDukascopyTickDataFile("EURUSD", date, 7);

            Assert.Equal(new[] { date.AddHours(7).AddMilliseconds(1500), date.AddHours(7).AddSeconds(61) }, ticks.Select(t => t.prop_value_time));
            // Traced from the first tick: bid 1.2345 is the third value, ask 1.2347 the second,
            // bid volume 1.5 the fifth, and ask volume 2.5 the fourth.
            Assert.Equal(new[] { 1.2345, 1.2347, 1.5, 2.5 }, new[] { ticks[0].prop_bid_yld, ticks[0].prop_ask_yield, ticks[0].prop_bid_volume, ticks[0].prop_ask_volume });
            Assert.Equal(1.2346, ticks[1].prop_bid_yld);
        }

        [Fact]
        public void DukascopyTenSecondFileOfAskSideKeepsWholeCandlesOnly()
        {
            // Milliseconds from the Unix epoch to 08:00; the one whole candle starts here.
            long start = (long)(date.AddHours(8) - new DateTime(1970, 1, 1)).TotalMilliseconds;
            List<byte> records = new List<byte>(BigEndian(start));
            // Assertion 651 shows these are read as open, close, low and high. The fifth value,
            // 12.0, is not checked.
            foreach(double value in new[] { 1.2345, 1.2347, 1.2344, 1.2348, 12.0 })
            {
                records.AddRange(BigEndian(value));
            }
            // A cut-off second candle.
            records.AddRange(BigEndian(start + 10000));
            // The second candle has only its time, no values, so a whole record is missing.
            WriteZip(databaseRelated.DukascopyTenSecondDataBinaryFilePath("EURUSD", date, csOHLCData.BidAskLast.Ask), "ASK_candles_sec_10.bin", records.ToArray());

            List<csOHLCData> candles = databaseRelated.DecodeDukascopyTenSecondDataFile("EURUSD", date, csOHLCData.BidAskLast.Ask);

            // Only the complete candle comes back; the cut-off record is dropped.
            csOHLCData candle = Assert.Single(candles);
            Assert.Equal(new[] { 1.2345, 1.2348, 1.2344, 1.2347 }, new[] { candle.Open, candle.High, candle.Low, candle.Close });
            // The end time is the start plus the 10-second candle length.
            Assert.Equal(date.AddHours(8).AddSeconds(10), candle.EndTime);
            Assert.Equal(csOHLCData.BidAskLast.Ask, candle.BidAskLastIndicator);
        }

        [Fact]
        public void ForexiteDayFileIsSplitIntoOneFilePerPairIncludingTheLastPair()
        {
            // The last pair of the file is written too, after the last row.
            string text = "<TICKER>,<DTYYYYMMDD>,<TIME>,<OPEN>,<HIGH>,<LOW>,<CLOSE>\r\n"
                + "EURUSD,20141105,000100,1.2500,1.2502,1.2499,1.2501\r\nEURUSD,20141105,000200,1.2501,1.2503,1.2500,1.2502\r\n"
                + "GBPUSD,20141105,000100,1.6000,1.6002,1.5999,1.6001\r\nGBPUSD,20141105,000200,1.6001,1.6003,1.6000,1.6002\r\n";
            // The zip is named by day, month and two-digit year of the test date, under the
            // web-download folder set in the constructor.
            WriteZip(csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\Zipped\\051114.zip", "051114.txt", Encoding.ASCII.GetBytes(text));

            // Each pair maps to itself, so the output folders are named as in the file.
            databaseRelated.SplitForexiteFilesToSourceDirectory(date, new Dictionary<string, string> { { "EURUSD", "EURUSD" }, { "GBPUSD", "GBPUSD" } }, true);

            string pairFolder = csUtilities.webDownloadFolderPath + "Forexite\\SourceData\\ByCurrencyPair\\";
            // The header row is not copied; only the two EURUSD rows are.
            Assert.Equal(2, DataAccess.csIO.ReadFile(pairFolder + "EURUSD\\11-5-2014.txt").Count);
            // The day file is named month-day-year without leading zeros. The GBPUSD rows, the
            // last pair in the file, are written unchanged.
            Assert.Equal(new[] { "GBPUSD,20141105,000100,1.6000,1.6002,1.5999,1.6001", "GBPUSD,20141105,000200,1.6001,1.6003,1.6000,1.6002" }, DataAccess.csIO.ReadFile(pairFolder + "GBPUSD\\11-5-2014.txt"));
        }

        [Fact]
        public void WebDownloadFetchesEachUrlAndLogsTheFailingOne()
        {
            string folder = root + "\\Downloads\\";
            // The server serves this file under 2014/11/; nothing exists for 061114.zip.
            DataAccess.csIO.WriteToBinaryFile(root + "/Site/2014/11/051114.zip", new List<byte> { 1, 2, 3 }, true);
            // Disposing the server at the end of the using block stops it once the downloads
            // return.
            using(csWebFileServer server = new csWebFileServer(root + "/Site"))
            {
                // Both files go to the same folder. The second URL fails, and the call goes on
                // rather than throwing.
                databaseRelated.WebDownloadOfHistoricalData(new List<string> { folder, folder }, new List<string> { "051114.zip", "061114.zip" },
                    new List<string> { server.BaseUrl + "2014/11/051114.zip", server.BaseUrl + "2014/11/061114.zip" }, true);
            }

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(folder + "051114.zip"));
            Assert.False(File.Exists(folder + "061114.zip"));
            // The failing URL is the one written to the download log in the web-download folder.
            Assert.Contains(DataAccess.csIO.ReadFile(csUtilities.webDownloadFolderPath + "WebDownloadOfHistoricalData.txt"), line => line.EndsWith("2014/11/061114.zip"));
        }

        [Fact]
        public void WebDownloadKeepsAnExistingFileUnlessOverwriteIsOn()
        {
            string folder = root + "\\Downloads\\";
            // A one-byte file already sits at the target path.
            DataAccess.csIO.WriteToBinaryFile(folder + "051114.zip", new List<byte> { 9 }, true);
            DataAccess.csIO.WriteToBinaryFile(root + "/Site/051114.zip", new List<byte> { 1, 2, 3 }, true);
            using(csWebFileServer server = new csWebFileServer(root + "/Site"))
            {
                List<string> url = new List<string> { server.BaseUrl + "051114.zip" };
                databaseRelated.WebDownloadOfHistoricalData(new List<string> { folder }, new List<string> { "051114.zip" }, url, false);
                Assert.Equal(new byte[] { 9 }, File.ReadAllBytes(folder + "051114.zip"));
                // With overwrite off, the existing file is kept without even asking the server.
                Assert.Equal(0, server.RequestCount);

                // With overwrite on, the same call fetches the file and replaces the one-byte
                // file.
                databaseRelated.WebDownloadOfHistoricalData(new List<string> { folder }, new List<string> { "051114.zip" }, url, true);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(folder + "051114.zip"));
            }
        }
    }
}
