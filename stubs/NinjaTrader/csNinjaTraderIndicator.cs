// Stand-in for NinjaTrader running DorvoTec's indicator "HFFNinjaTraderData" (a host program
// that can't be had here). It is not NinjaTrader: like the indicator, it takes the instruments
// to send from <Personal>\DorvoTec\NinjaTrader\Instruments.txt (one NinjaTrader ticker a line,
// as DorvoTec writes it; read once, when the indicator is loaded), connects as the client of the
// named pipe HFFTestPipe on this machine, writes the lines of its input file that belong to
// those instruments, each ended by '\n', and then disconnects.
//
// Start: NinjaTrader.exe <inputFile>   (after DorvoTec's Connect has written Instruments.txt)
//
// Input file, one message a line as the indicator sends it (blank lines and lines starting with #
// are skipped): the NinjaTrader ticker (e.g. ES 03-27), the message's entries separated by
// spaces, and last the message type, 1 for level 1 or 2 for level 2. Level 1 entries: price,
// size and C (a trade), b (a new best bid) or a (a new best ask); level 2 entries: B or A (the
// side), the zero-based depth, price, size and the operation (0 insert, 1 update, 2 remove). A
// line whose ticker is not in Instruments.txt is not sent, as the indicator sends only what it is
// subscribed to.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;

namespace NinjaTrader
{
    public class csNinjaTraderIndicator
    {
        public const string PipeName = "HFFTestPipe";

        private const int ConnectTimeoutMilliseconds = 10000;

        private List<string> instruments = new List<string>();
        private List<string> feedLines = new List<string>();
        private TextWriter log;

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: NinjaTrader.exe <inputFile>");
                return;
            }
            new csNinjaTraderIndicator(args[0], Console.Out).Send();
        }

        public csNinjaTraderIndicator(string inputFile, TextWriter log)
        {
            this.log = log;

            string instrumentsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DorvoTec", "NinjaTrader", "Instruments.txt");
            foreach (string line in File.ReadAllLines(instrumentsFile))
            {
                if (line.Trim().Length > 0)
                {
                    instruments.Add(line.Trim());
                }
            }

            foreach (string line in File.ReadAllLines(inputFile))
            {
                if (line.Trim().Length > 0 && !line.StartsWith("#"))
                {
                    feedLines.Add(line.Trim());
                }
            }
        }

        // Connects to the pipe, writes the subscribed instruments' lines and disconnects; returns
        // how many lines were sent.
        public int Send()
        {
            int sent = 0;
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
            {
                pipe.Connect(ConnectTimeoutMilliseconds);
                log.WriteLine("connected to " + PipeName + ", instruments: " + string.Join(", ", instruments));

                foreach (string line in feedLines)
                {
                    if (instruments.Any(instrument => line.StartsWith(instrument + " ")))
                    {
                        byte[] message = Encoding.ASCII.GetBytes(line + "\n");
                        pipe.Write(message, 0, message.Length);
                        sent++;
                    }
                }
                pipe.Flush();
            }
            log.WriteLine("sent " + sent + " lines, disconnected");
            return sent;
        }
    }
}
