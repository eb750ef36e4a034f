using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DataAccess
{
    /// <summary>
    /// Plain file input and output used across the libraries. The writers take an overwrite flag:
    /// true replaces the file, false appends to it. Missing folders are created.
    /// </summary>
    public static class csIO
    {
        /// <summary>
        /// All lines of a text file, in order. An empty list when the file can't be read.
        /// </summary>
        public static List<string> ReadFile(string path)
        {
            try
            {
                return File.ReadAllLines(path).ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// The whole content of a binary file. Empty when the file is missing.
        /// </summary>
        public static byte[] ReadBinaryFile(string path)
        {
            if(File.Exists(path) == false)
            {
                return new byte[0];
            }

            return File.ReadAllBytes(path);
        }

        public static void WriteToFile(string path, List<string> lines, bool overwrite)
        {
            CreateFolderOf(path);

            if(overwrite == true)
            {
                File.WriteAllLines(path, lines);
            }
            else
            {
                File.AppendAllLines(path, lines);
            }
        }

        public static void WriteToBinaryFile(string path, List<byte> bytes, bool overwrite)
        {
            CreateFolderOf(path);

            using(FileStream stream = new FileStream(path, overwrite == true ? FileMode.Create : FileMode.Append, FileAccess.Write))
            {
                stream.Write(bytes.ToArray(), 0, bytes.Count);
            }
        }

        /// <summary>
        /// Writes a matrix as comma-separated rows, one row of the matrix a line.
        /// </summary>
        public static void WriteToExcelCSVFile(string path, double[,] data, bool overwrite)
        {
            List<string> lines = new List<string>();

            for(int row = 0; row < data.GetLength(0); row++)
            {
                StringBuilder line = new StringBuilder();

                for(int column = 0; column < data.GetLength(1); column++)
                {
                    if(column > 0)
                    {
                        line.Append(',');
                    }
                    line.Append(data[row, column].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                lines.Add(line.ToString());
            }

            WriteToFile(path, lines, overwrite);
        }

        /// <summary>
        /// Copies every file of a folder to another, with its subfolders when recursive is set.
        /// Existing files are replaced only when overwrite is set.
        /// </summary>
        public static void CopyAllFiles(string fromPath, string toPath, bool recursive, bool overwrite)
        {
            TransferAllFiles(fromPath, toPath, recursive, overwrite, false);
        }

        /// <summary>
        /// Moves every file of a folder to another, with its subfolders when recursive is set.
        /// Existing files are replaced only when overwrite is set.
        /// </summary>
        public static void MoveAllFiles(string fromPath, string toPath, bool recursive, bool overwrite)
        {
            TransferAllFiles(fromPath, toPath, recursive, overwrite, true);
        }

        private static void TransferAllFiles(string fromPath, string toPath, bool recursive, bool overwrite, bool move)
        {
            Directory.CreateDirectory(toPath);

            foreach(string file in Directory.GetFiles(fromPath))
            {
                string target = Path.Combine(toPath, Path.GetFileName(file));

                if(File.Exists(target) == true)
                {
                    if(overwrite == false)
                    {
                        continue;
                    }
                    File.Delete(target);
                }

                if(move == true)
                {
                    File.Move(file, target);
                }
                else
                {
                    File.Copy(file, target);
                }
            }

            if(recursive == true)
            {
                foreach(string folder in Directory.GetDirectories(fromPath))
                {
                    TransferAllFiles(folder, Path.Combine(toPath, Path.GetFileName(folder)), true, overwrite, move);
                }
            }
        }

        private static void CreateFolderOf(string path)
        {
            string folder = Path.GetDirectoryName(path);

            if(string.IsNullOrEmpty(folder) == false)
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
