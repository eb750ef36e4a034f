using System;
using System.Collections.Generic;
using System.IO;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // One-minute bar (csOHLCData) files: written from the day's tick file by csDatabaseRelated, read back
    // as text, converted to binary and read back by csStatisticsMath.
    [Collection("csUtilities folders")]
    public class csOHLCDataFilesTests : IDisposable
    {
        private static readonly DateTime day = new DateTime(2018, 11, 5);

        private readonly csScratchFolder folder = new csScratchFolder();
        private readonly csDatabaseRelated databaseRelated = new csDatabaseRelated();

        public void Dispose()
        {
            folder.Dispose();
        }

        private static void AssertSecondBar(List<csOHLCData> bars, double open, double high, double low, double close)
        {
            Assert.Equal(2, bars.Count);
            Assert.Equal(day.AddHours(9).AddMinutes(31), bars[1].StartTime);
            Assert.Equal(day.AddHours(9).AddMinutes(32), bars[1].EndTime);
            Assert.Equal(new double[] { open, high, low, close }, new double[] { bars[1].Open, bars[1].High, bars[1].Low, bars[1].Close });
        }

        // The bar file is written under the contract's name, stripped of its time ticks, and read back.
        [Fact]
        public void WritesTheDaysMinuteBarFileAndReadsItBack()
        {
            folder.WriteLines("Spliced/2018/11/5/ESZ8.txt",
                "09:30:15.250,Trade,1234.25,1234.50,1234.25,2,hit",
                "09:31:02.500,Trade,1234.25,1234.50,1234.50,5,take",
                "09:31:40.000,Trade,1234.00,1234.25,1234.00,1,hit");

            databaseRelated.CreateOneMinuteOHLCDataFile(day, "ES", true);
            string barFile = folder.Root + "OneMinuteOHLCHistory/2018/11/5/ESZ8.txt";
            Assert.StartsWith(day.AddHours(9).AddMinutes(30).Ticks + ",09:30:00,1234.25,", File.ReadAllLines(barFile)[0]);
            databaseRelated.DropDateTimeTicksFromFile(barFile);

            AssertSecondBar(databaseRelated.GetOHLCData(day, "ES", csUtilities.oneMinuteOHLCHistoryFolderPath), 1234.5, 1234.5, 1234.0, 1234.0);
        }
    }
}
