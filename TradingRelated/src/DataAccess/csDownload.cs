using System;
using System.IO;
using System.Net;

namespace DataAccess
{
    public delegate void csDownloadEventHandler(object sender, csDownloadEventArgs e);

    public class csDownloadEventArgs : EventArgs
    {
        public csDownloadEventArgs(string progress)
        {
            prop_strProgress = progress;
        }

        public string prop_strProgress { get; private set; }
    }

    /// <summary>
    /// Downloads one file from a URL into a local folder through the framework's web client.
    /// </summary>
    public class csDownload
    {
        private string localFolderPath;
        private string localFileName;
        private string url;

        public event csDownloadEventHandler Complete;
        public event csDownloadEventHandler ErrorOccurred;

        public csDownload(string localFolderPath, string localFileName, string url)
        {
            this.localFolderPath = localFolderPath;
            this.localFileName = localFileName;
            this.url = url;
        }

        public bool prop_bOverwriteLocalFile { get; set; }

        /// <summary>
        /// True when the file was downloaded; false, with ErrorOccurred raised, when it failed or
        /// the local file exists and may not be overwritten.
        /// </summary>
        public bool Download()
        {
            string localFilePath = Path.Combine(localFolderPath, localFileName);

            if(File.Exists(localFilePath) == true && prop_bOverwriteLocalFile == false)
            {
                ErrorOccurred?.Invoke(this, new csDownloadEventArgs(localFilePath + " exists"));
                return false;
            }

            try
            {
                Directory.CreateDirectory(localFolderPath);

                using(WebClient client = new WebClient())
                {
                    client.DownloadFile(url, localFilePath);
                }
            }
            catch(Exception e)
            {
                ErrorOccurred?.Invoke(this, new csDownloadEventArgs(url + " " + e.Message));
                return false;
            }

            Complete?.Invoke(this, new csDownloadEventArgs(localFilePath));
            return true;
        }
    }
}
