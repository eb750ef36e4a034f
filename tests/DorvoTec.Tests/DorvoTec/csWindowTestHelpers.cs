using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using ZedGraph;

namespace DorvoTec.Tests.DorvoTec
{
    // Runs window code on an STA thread and closes the dialogs the code opens on its way.
    public static class csWindowTestHelpers
    {
        public static readonly string ShippedSettingsFolder = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "..", "DorvoTec", "settings"));

        private static string SourceFolder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }

        // One STA thread runs all window code of the tests, one action at a time: Mono's WinForms
        // and libgdiplus crash when windows are made on several threads at once.
        private static readonly BlockingCollection<Action> windowWork = new BlockingCollection<Action>();

        static csWindowTestHelpers()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action work in windowWork.GetConsumingEnumerable())
                {
                    work();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void RunOnSta(Action action)
        {
            Exception failure = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                windowWork.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.WaitOne();
            }
            if (failure != null)
            {
                throw new Exception("On the STA thread: " + failure.Message, failure);
            }
        }

        // Runs the action while a timer closes every other window that opens (message boxes and
        // input boxes), or answers it with its button of the given text ("Yes", "OK"); returns the
        // titles of the windows it closed.
        public static List<string> CloseDialogsDuring(Form keep, Action action, string answer = null)
        {
            List<string> closedTitles = new List<string>();
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
            closer.Interval = 100;
            closer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form != keep && !(form is frmTimeSeriesAnalysis) && form.Visible)
                    {
                        closedTitles.Add(form.Text);
                        Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", string.Empty) == answer);
                        if (button != null)
                        {
                            button.PerformClick();
                        }
                        else
                        {
                            form.Close();
                        }
                    }
                }
            };
            closer.Start();
            try
            {
                action();
            }
            finally
            {
                closer.Stop();
                closer.Dispose();
            }
            return closedTitles;
        }

        // Makes the main window from the settings in the home folder, closing the licence dialogs
        // it opens, passes it to the check, then disposes every window that opened.
        public static void WithMainWindow(Action<frmTimeSeriesAnalysis> check)
        {
            RunOnSta(() =>
            {
                frmTimeSeriesAnalysis window = null;
                CloseDialogsDuring(null, () => window = new frmTimeSeriesAnalysis());
                try
                {
                    check(window);
                }
                finally
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        form.Dispose();
                    }
                    window.Dispose();
                }
            });
        }

        // Calls a non-public method of the object: a step of Connect that needs no connection, or
        // a control's On<Event> that raises the event the way a user action does.
        public static object Call(object target, string method, params object[] arguments)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        // The rows of the order-book window that show a size, from the top (highest price):
        // "price bidSize/askSize".
        public static List<string> DepthRows(frmMarketDepth depth)
        {
            DataGridView grid = (DataGridView)typeof(frmMarketDepth).GetField("dataGridViewMarketDepth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(depth);
            return grid.Rows.Cast<DataGridViewRow>().Where(row => row.Cells[0].Value != null || row.Cells[2].Value != null)
                .Select(row => row.Cells[1].Value + " " + row.Cells[0].Value + "/" + row.Cells[2].Value).ToList();
        }

        // The volume that instrument j's Volume curve of the first time frame holds, over all its
        // frames' points.
        public static double FirstTimeFrameVolume(frmTimeSeriesAnalysis window, int j)
        {
            CurveItem volume = ((List<List<CurveItem>>)typeof(frmTimeSeriesAnalysis).GetField("iqFeedCurrentTimeFrameVolumePlot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window))[0][j];
            double sum = 0;
            for (int i = 0; i < volume.NPts; i++)
            {
                sum += volume.Points[i].Y;
            }
            return sum;
        }

        public static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }
    }

    // The shipped settings copied into the (scratch) home folder the way the README's start
    // command lays them out, removed again after the test.
    public class csShippedSettingsHome : IDisposable
    {
        protected string settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DorvoTec");

        public csShippedSettingsHome()
        {
            csWindowTestHelpers.CopyFolder(csWindowTestHelpers.ShippedSettingsFolder, settingsFolder);
        }

        public void Dispose()
        {
            Directory.Delete(settingsFolder, true);
        }
    }
}
