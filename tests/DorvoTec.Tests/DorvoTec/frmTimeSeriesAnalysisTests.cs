using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.DorvoTec
{
    // The main window's start-up from the shipped settings, copied into the (scratch) home folder
    // the way the README's start command lays them out. The constructor sets csUtilities' folder
    // paths, so these run one at a time with the other classes that do.
    [Collection("csUtilities folders")]
    public class frmTimeSeriesAnalysisTests : IDisposable
    {
        private string settingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DorvoTec");

        public frmTimeSeriesAnalysisTests()
        {
            CopyFolder(ShippedSettingsFolder, settingsFolder);
        }

        public void Dispose()
        {
            Directory.Delete(settingsFolder, true);
        }

        private string PlatformFile
        {
            get { return Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "General", "PlatformToConnectTo.txt"); }
        }

        // Creates the main window, closing the licence dialogs it opens, and passes it to the check.
        private void WithMainWindow(Action<frmTimeSeriesAnalysis, List<string>> check)
        {
            RunOnSta(() =>
            {
                frmTimeSeriesAnalysis window = null;
                List<string> dialogs = CloseDialogsDuring(null, () => window = new frmTimeSeriesAnalysis());
                try
                {
                    check(window, dialogs);
                }
                finally
                {
                    window.Dispose();
                }
            });
        }

        [Fact]
        public void StartsWithThePlatformFromTheSettingsAndOnlyTheLogsTab()
        {
            WithMainWindow((window, dialogs) =>
            {
                Assert.Equal("DorvoTec", window.Text);
                Assert.Equal("Active Platform/Data:      QUAREVIA", Find<Label>(window, "label17").Text);
                Assert.Equal(frmTimeSeriesAnalysis.HFFPlatformToConnectTo.QUAREVIA, window.MyHFFPlatformToConnectTo);
                Assert.Equal(new[] { "tabPage8" }, Find<TabControl>(window, "tabControl1").TabPages.Cast<TabPage>().Select(page => page.Name));
                Assert.Equal("trader", Find<TextBox>(window, "textBoxQUAREVIAUsername").Text);
            });
        }

        [Theory]
        [InlineData(null)]
        [InlineData("Bloomberg")]
        public void MissingOrUnknownPlatformFallsBackToIQFeed(string platform)
        {
            if (platform == null)
            {
                File.Delete(PlatformFile);
            }
            else
            {
                File.WriteAllLines(PlatformFile, new[] { platform, "11099" });
            }
            WithMainWindow((window, dialogs) =>
            {
                Assert.Equal("Active Platform/Data:      IQFeed", Find<Label>(window, "label17").Text);
            });
        }

        [Fact]
        public void LicenceCheckRefusesAndConnectDoesNotStart()
        {
            WithMainWindow((window, dialogs) =>
            {
                // The not-activated path asks for the licence key, then shows the window minimized
                // (Xvfb has no window manager to report the minimized state, so only Visible is read).
                Assert.Contains("Activation", dialogs);
                Assert.True(window.Visible);

                List<string> connectDialogs = CloseDialogsDuring(window, () => Find<Button>(window, "buttonHFFConnectToPlatformData").PerformClick());
                Assert.Single(connectDialogs);
                Assert.Equal(string.Empty, Find<TextBox>(window, "textBoxHFFConnectionStatus").Text);
            });
        }
        [Fact]
        public void InstrumentsWindowOpensFromTheMenuWithTheShippedInstrumentsAndComesBack()
        {
            WithMainWindow((window, dialogs) =>
            {
                ToolStripItem menuItem = window.MainMenuStrip.Items.Find("toolStripMenuItemInstrumentsAndSettings", true).Single();
                menuItem.PerformClick();
                frmInstruments instruments = Application.OpenForms.OfType<frmInstruments>().Single();
                try
                {
                    Assert.Equal(new[] { "ES" }, instruments.InstrumentsToSubscribeExchangeTickerRoots);
                    Assert.Equal(new[] { "EP" }, instruments.InstrumentsToSubscribePlatformTickerRoots);
                    Assert.Equal(new[] { 0.25 }, instruments.InstrumentsToSubscribeTickSizes);
                    Assert.Equal(new[] { 2 }, instruments.InstrumentsDecimalsToRoundAndDisplay);
                    Assert.StartsWith("ES,15,", instruments.GetSettingsFromSettingsDataGrid().Single());

                    // Closing only hides it; the menu brings the same window back.
                    instruments.Close();
                    Assert.False(instruments.Visible);
                    menuItem.PerformClick();
                    Assert.Same(instruments, Application.OpenForms.OfType<frmInstruments>().Single());
                    Assert.True(instruments.Visible);
                }
                finally
                {
                    instruments.Dispose();
                }
            });
        }
    }
}
