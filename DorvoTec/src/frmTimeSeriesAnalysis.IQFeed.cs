using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using DataAccess;

namespace DorvoTec
{
    public partial class frmTimeSeriesAnalysis : Form
    {
        #region iqfeed client program and sockets

        // The ports the feed's client program (IQConnect) serves on this machine.
        int iqFeedAdminPort = 9300;
        int iqFeedLevel1Port = 5009;
        int iqFeedLevel2Port = 9200;

        // The client program is given this long to open its ports after it was started.
        int iqFeedSocketConnectTimeoutMilliseconds = 30000;

        string iqFeedClientProgramPath = string.Empty;
        string iqFeedClientProgramArguments = string.Empty;
        string iqFeedSettingsFolder = string.Empty;

        /// <summary>
        /// Reads the IQFeed settings of <Personal>\DorvoTec\IQFeed\: IQFeed_User_Credentials.txt
        /// holds the login ID and the password, IQFeed_Client.txt the path of the feed's client
        /// program (IQConnect.exe; a relative path is taken from the program's folder) and, on its
        /// second line, arguments that go before the login ones. A missing or short file leaves
        /// the values as they were.
        /// </summary>
        void GetIQFeedLoginInfo()
        {
            // Path.Combine, not "\\", because the folder is also the client program's working
            // directory, which takes no mapped separators.
            iqFeedSettingsFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DorvoTec", (HFFPlatformToConnectTo.IQFeed).ToString());

            List<string> logInInformation = csIO.ReadFile(Path.Combine(iqFeedSettingsFolder, "IQFeed_User_Credentials.txt"));
            if (logInInformation.Count >= 2)
            {
                iqFeedLoginID = logInInformation[0].Trim();
                iqFeedPassword = logInInformation[1].Trim();
            }

            List<string> clientInformation = csIO.ReadFile(Path.Combine(iqFeedSettingsFolder, "IQFeed_Client.txt"));
            if (clientInformation.Count >= 1)
            {
                iqFeedClientProgramPath = clientInformation[0].Trim();
            }
            if (clientInformation.Count >= 2)
            {
                iqFeedClientProgramArguments = clientInformation[1].Trim();
            }
        }

        /// <summary>
        /// Starts the feed's client program with the product, version and (when
        /// iqFeedUseCommandLineArgs holds) the login on its command line, then opens the admin
        /// socket and starts receiving on it; IQFeedOnReceive registers the application and
        /// connects when the first status line comes. Throws when the program cannot be started or
        /// its admin port does not answer in time.
        /// </summary>
        void LaunchIQFeed()
        {
            iqFeedConnected = false;
            iqFeedLaunched = false;
            iqFeedAdminIncompleteRecord = "";

            string programPath = iqFeedClientProgramPath;
            if (!Path.IsPathRooted(programPath))
            {
                programPath = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, programPath));
            }

            string arguments = iqFeedClientProgramArguments + " -product " + iqFeedProductName + " -version " + iqFeedProductVersion;
            if (iqFeedUseCommandLineArgs)
            {
                arguments += " -login " + iqFeedLoginID + " -password " + iqFeedPassword;
            }

            ProcessStartInfo startInfo = new ProcessStartInfo(programPath, arguments.Trim());
            startInfo.UseShellExecute = false;
            // Relative paths among the program's arguments are taken from the settings folder.
            startInfo.WorkingDirectory = iqFeedSettingsFolder;
            Process.Start(startInfo);

            this.Invoke(new UpdateTextBoxHandler(this.UpdateTextBox), new object[] { textBoxIQFeedStatus, "Launched" });

            iqFeedAdminSocket = ConnectIQFeedSocket(iqFeedAdminPort);
            iqFeedAdminCallback = new AsyncCallback(IQFeedOnReceive);
            iqFeedAdminSocket.BeginReceive(iqFeedAdminSocketBuffer, 0, iqFeedAdminSocketBuffer.Length, SocketFlags.None, iqFeedAdminCallback, IQFeedSocketName.Admin);
        }

        /// <summary>
        /// Opens the level 1 socket and starts receiving on it. iqFeedLevel1Connected turns true in
        /// IQFeedOnReceive once the first bytes arrive, which the caller waits for.
        /// </summary>
        void StartLevel1Download()
        {
            iqFeedLevel1Connected = false;
            iqFeedLevel1Socket = ConnectIQFeedSocket(iqFeedLevel1Port);
            iqFeedLevel1Callback = new AsyncCallback(IQFeedOnReceive);
            iqFeedLevel1Socket.BeginReceive(iqFeedLevel1SocketBuffer, 0, iqFeedLevel1SocketBuffer.Length, SocketFlags.None, iqFeedLevel1Callback, IQFeedSocketName.Level1);
        }

        /// <summary>
        /// Opens the level 2 socket and starts receiving on it; iqFeedLevel2Connected turns true
        /// with its first bytes.
        /// </summary>
        void StartLevel2Download()
        {
            iqFeedLevel2Connected = false;
            iqFeedLevel2Socket = ConnectIQFeedSocket(iqFeedLevel2Port);
            iqFeedLevel2Callback = new AsyncCallback(IQFeedOnReceive);
            iqFeedLevel2Socket.BeginReceive(iqFeedLevel2SocketBuffer, 0, iqFeedLevel2SocketBuffer.Length, SocketFlags.None, iqFeedLevel2Callback, IQFeedSocketName.Level2);
        }

        /// <summary>
        /// Connects to the feed on iqFeedIPAddress, trying again while the client program is still
        /// starting; throws the last refusal once iqFeedSocketConnectTimeoutMilliseconds have gone.
        /// </summary>
        Socket ConnectIQFeedSocket(int port)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (true)
            {
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    socket.Connect(new IPEndPoint(IPAddress.Parse(iqFeedIPAddress), port));
                    return socket;
                }
                catch (SocketException)
                {
                    socket.Close();
                    if (waited.ElapsedMilliseconds > iqFeedSocketConnectTimeoutMilliseconds)
                    {
                        throw;
                    }
                    Thread.Sleep(100);
                }
            }
        }

        #endregion
    }
}
