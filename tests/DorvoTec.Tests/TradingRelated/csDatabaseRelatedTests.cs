using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // The archive routines use fixed F:\ and C:\ paths. Under Mono those are folders "F:" and "C:"
    // below the current one, so each test runs in a scratch current folder. Opening a file maps its
    // backslashes to real folders, while File.Exists and Directory.CreateDirectory take the name
    // literally; the tests make both kinds where the code needs them. The \\tickserver paths of
    // CreateSplicedTickDataFilesFromRawTickDataFiles map to folders under / and are not run here.
    [Collection("csUtilities folders")]
    public class csDatabaseRelatedTests
    {
        [Fact]
        public void SplicingMergesTheTradesThatEndTheFile()
        {
            RunInScratchFolder(() =>
            {
                // 4 January 2015 is a Sunday, the only day the splice works on. Line 0 only seeds.
                Directory.CreateDirectory("F:/TickDataStorage/RawTickData/2015/1/4");
                Directory.CreateDirectory("F:/TickDataStorage/SplicedTickData/2015/1/4");
                File.WriteAllLines("F:/TickDataStorage/RawTickData/2015/1/4/ESH5.txt", new[] { "100,09:00:00.000,Quote,2050,7,,,,",
                    "101,09:00:01.000,Trade,2050.25,0,hit,2,2050.25,", "101,09:00:01.000,Trade,2050.25,0,hit,3,2050.25," });

                new csDatabaseRelated().CreateSplicedTickDataFilesFromRawTickDataFiles2("ES");

                Assert.Equal(new[] { "101,09:00:01.000,Trade,2050.25,0,hit,5,2050.25," },
                             File.ReadAllLines("F:/TickDataStorage/SplicedTickData/2015/1/4/ESH5.txt"));
            });
        }

        [Fact]
        public void UnzippingKeepsTheWeekdayTicksInTheSundayFile()
        {
            RunInScratchFolder(() =>
            {
                string extension = csExchangeRules.DateToTickerExtension(csExchangeRules.MostLiquidExpiryMonth("ZN", new DateTime(2015, 1, 1)));
                string archive = @"F:\TickDataStorage\PurchasedTickData\TY\US10YEARTN_TRADE_QUOTE part00{0}\US10YEARTN_TRADE_QUOTE\";
                for (int part = 1; part <= 3; part++)
                {
                    Directory.CreateDirectory(string.Format(archive, part).Replace('\\', '/'));
                }
                // The archive is looked up by its literal name, which only a move makes, and then
                // opened under it once the file also exists under the mapped folders.
                // Part 1's archive is a link to nothing, found but not opened; part 2's is read all the same.
                string brokenPath = string.Format(archive, 1) + @"2015\1\T\US10YEARTN_TRADE_QUOTE-2015-1-TY" + extension + ".csv.gz";
                Directory.CreateDirectory(Path.GetDirectoryName(brokenPath.Replace('\\', '/')));
                using (Process link = Process.Start("ln", "-s nowhere \"" + brokenPath + "\""))
                {
                    link.WaitForExit();
                }
                string gzPath = string.Format(archive, 2) + @"2015\1\T\US10YEARTN_TRADE_QUOTE-2015-1-TY" + extension + ".csv.gz";
                Directory.CreateDirectory(Path.GetDirectoryName(gzPath.Replace('\\', '/')));
                Directory.CreateDirectory("C:/TickDataStorage");
                // The day folder is made both ways, so that the code finds it and can open its file.
                Directory.CreateDirectory(@"F:\TickDataStorage\PurchasedTickDataUnzipped\1-4-2015\");
                Directory.CreateDirectory("F:/TickDataStorage/PurchasedTickDataUnzipped/1-4-2015");
                // Noon trades on Sunday 4, Monday 5 and Tuesday 6 January 2015, volumes 2, 3 and 4.
                using (GZipStream zip = new GZipStream(File.Create(gzPath.Replace('\\', '/')), CompressionMode.Compress))
                using (StreamWriter writer = new StreamWriter(zip))
                {
                    for (int day = 4; day <= 6; day++)
                    {
                        writer.WriteLine("TY,01/0" + day + "/2015,12:00:00.000,,TRADE,B," + (day - 2) + ",127.5,,,0,,");
                    }
                }
                File.WriteAllBytes("archive", File.ReadAllBytes(gzPath.Replace('\\', '/')));
                File.Move("archive", gzPath);

                new csDatabaseRelated().UnzipPurchasedTickDataFiles2();

                Assert.Equal(new[] { "2", "3", "4" },
                             File.ReadAllLines("F:/TickDataStorage/PurchasedTickDataUnzipped/1-4-2015/ZN" + extension + ".txt").Select(line => line.Split(',')[6]));
            });
        }

        [Fact]
        public void DeletingEmptyTreasuriesKeepsTheFilesWithData()
        {
            RunInScratchFolder(() =>
            {
                Directory.CreateDirectory("2009/12/1");
                File.WriteAllText("2009/12/1/CT2A.txt", string.Empty);
                File.WriteAllLines("2009/12/1/CT5A.txt", new[] { "101,09:00:01.000,Trade,99.5,0,hit,2,99.5," });

                new csDatabaseRelated().DeleteEmptyTreasuries(new DateTime(2009, 12, 1), Directory.GetCurrentDirectory() + "/");

                Assert.Equal(new[] { "CT5A.txt" }, Directory.GetFiles("2009/12/1").Select(Path.GetFileName));
            });
        }

        // Runs the action with a new folder under the temp folder as the current one.
        private static void RunInScratchFolder(Action action)
        {
            string scratch = Path.Combine(Path.GetTempPath(), "csDatabaseRelatedTests-" + Guid.NewGuid().ToString("N"));
            string currentFolder = Directory.GetCurrentDirectory();
            Directory.CreateDirectory(scratch);
            try
            {
                Directory.SetCurrentDirectory(scratch);
                action();
            }
            finally
            {
                Directory.SetCurrentDirectory(currentFolder);
                // The mapped file calls cannot remove names that hold backslashes.
                using (Process remove = Process.Start("rm", "-rf \"" + scratch + "\""))
                {
                    remove.WaitForExit();
                }
            }
        }
    }
}
