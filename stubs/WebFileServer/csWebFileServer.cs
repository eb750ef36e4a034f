// Stand-in for the history download sites (Forexite, Dukascopy) that
// csDatabaseRelated.WebDownloadOfHistoricalData fetches files from. It is not those sites: a small
// HTTP server on 127.0.0.1 that serves the files of one local folder, the URL path naming the file
// below that folder (http://127.0.0.1:<port>/2014/11/051114.zip is <folder>/2014/11/051114.zip).
// A path with no file behind it gets 404.
//
// Start: WebFileServer.exe <port> <folder>   (runs until Enter is pressed)
// The tests start it in process: new csWebFileServer(folder), then BaseUrl.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace WebFileServer
{
    public class csWebFileServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folderPath;
        private int requestCount;

        /// <summary>
        /// Serves folderPath on the given port of 127.0.0.1; port 0 takes a free one.
        /// </summary>
        public csWebFileServer(string folderPath, int port = 0)
        {
            this.folderPath = folderPath;

            if(port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();

            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Requests answered so far, found or not.
        /// </summary>
        public int RequestCount { get { return requestCount; } }

        private void Serve()
        {
            while(listener.IsListening == true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch
                {
                    return;
                }

                Interlocked.Increment(ref requestCount);

                string filePath = Path.Combine(folderPath, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                try
                {
                    if(File.Exists(filePath) == true)
                    {
                        byte[] content = File.ReadAllBytes(filePath);
                        context.Response.ContentLength64 = content.Length;
                        context.Response.OutputStream.Write(content, 0, content.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
                catch
                {
                    context.Response.Abort();
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            using(csWebFileServer server = new csWebFileServer(args[1], Convert.ToInt32(args[0])))
            {
                Console.WriteLine("Serving " + args[1] + " at " + server.BaseUrl);
                Console.ReadLine();
            }
        }
    }
}
