using System;
using System.IO;
using TradingRelated;
using Xunit;

namespace DorvoTec.Tests.TradingRelated
{
    // The test classes that point csUtilities' static folder paths at their own files run one at a time.
    [CollectionDefinition("csUtilities folders")]
    public class csUtilitiesFoldersCollection
    {
    }

    // A scratch folder for one test under the temp folder. The csUtilities tick and bar folders point
    // into it while the test runs; Dispose puts the old paths back and removes the folder.
    public class csScratchFolder : IDisposable
    {
        private readonly string[] savedPaths;

        public string Root { get; private set; }

        public csScratchFolder()
        {
            Root = Path.Combine(Path.GetTempPath(), "TradingRelatedTests", Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(Root);
            savedPaths = new string[] { csUtilities.splicedTickDataFolderPath, csUtilities.splicedBinaryTickDataFolderPath,
                                        csUtilities.oneMinuteOHLCHistoryFolderPath, csUtilities.iqFeedLevel1BinaryStoragePath,
                                        csUtilities.orderBookFXOneMinuteOHLCHistoryBinaryFolderPath };
            // The folders are written the way the settings file gives them: Windows style, ending in a backslash.
            csUtilities.splicedTickDataFolderPath = Root + "Spliced\\";
            csUtilities.splicedBinaryTickDataFolderPath = Root + "SplicedBinary\\";
            csUtilities.oneMinuteOHLCHistoryFolderPath = Root + "OneMinuteOHLCHistory\\";
            csUtilities.iqFeedLevel1BinaryStoragePath = Root + "IQFeedLevel1Storage\\";
            csUtilities.orderBookFXOneMinuteOHLCHistoryBinaryFolderPath = Root + "OrderBookFXOneMinuteOHLCHistoryBinary\\";
        }

        // Writes the lines to a file below the root (folders given with '/') and returns its full path.
        public string WriteLines(string relativePath, params string[] lines)
        {
            string path = Root + relativePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return path;
        }

        public void Dispose()
        {
            csUtilities.splicedTickDataFolderPath = savedPaths[0];
            csUtilities.splicedBinaryTickDataFolderPath = savedPaths[1];
            csUtilities.oneMinuteOHLCHistoryFolderPath = savedPaths[2];
            csUtilities.iqFeedLevel1BinaryStoragePath = savedPaths[3];
            csUtilities.orderBookFXOneMinuteOHLCHistoryBinaryFolderPath = savedPaths[4];
            Directory.Delete(Root, true);
        }
    }
}
