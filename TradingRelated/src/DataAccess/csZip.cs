using System.IO;
using System.IO.Compression;

namespace DataAccess
{
    /// <summary>
    /// Unpacks zipped tick and history files.
    /// </summary>
    public static class csZip
    {
        /// <summary>
        /// Extracts every entry of a zip file into a folder, replacing files of the same name.
        /// </summary>
        public static void Decompress(string zipPath, string destinationFolderPath)
        {
            using(ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach(ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(destinationFolderPath, entry.FullName);

                    Directory.CreateDirectory(Path.GetDirectoryName(target));

                    if(entry.Name.Length > 0)
                    {
                        entry.ExtractToFile(target, true);
                    }
                }
            }
        }

        /// <summary>
        /// One entry of a zip file, unpacked into memory and positioned at its start.
        /// </summary>
        public static MemoryStream DecompressToStream(string zipPath, string entryName)
        {
            MemoryStream memoryStream = new MemoryStream();

            using(ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                using(Stream entryStream = archive.GetEntry(entryName).Open())
                {
                    entryStream.CopyTo(memoryStream);
                }
            }

            memoryStream.Position = 0;

            return memoryStream;
        }
    }
}
