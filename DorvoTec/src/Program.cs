using System;
using System.Windows.Forms;

namespace DorvoTec
{
    static class Program
    {
        /// <summary>
        /// The main window is frmTimeSeriesAnalysis; the program ends when it closes.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmTimeSeriesAnalysis());
        }
    }
}
