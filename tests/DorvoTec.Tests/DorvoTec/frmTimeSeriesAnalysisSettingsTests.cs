/*
 * Tests that the main window's settings controls write and restore their settings. Each test
 * starts the window with WithMainWindow, drives a control by calling its protected handlers
 * (OnLeave, OnSelectionChangeCommitted, OnMouseUp) or clicking a menu item, answers the dialogs
 * that appear, and then checks the files on disk or the state of other controls. The platform test
 * opens a second window to confirm the saved values are read back at start-up. The xUnit
 * collection name keeps these tests from running in parallel with the other classes that share it,
 * since they all use the same folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using ZedGraph;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.DorvoTec
{
    // The main window's settings jobs, each through its own handlers, from the shipped settings in
    // the (scratch) home folder.
    [Collection("csUtilities folders")]
    public class frmTimeSeriesAnalysisSettingsTests : csShippedSettingsHome
    {
        private string PlatformFile
        {
            get { return Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "General", "PlatformToConnectTo.txt"); }
        }

        private string CredentialsFile
        {
            get { return Path.Combine(settingsFolder, "QUAREVIA", "QUAREVIA_User_Credentials.txt"); }
        }

        // A window part the code makes or keeps off the shown tabs.
        private static T Field<T>(object target, string name)
        {
            // Reads a private instance field by name. If the name does not match, GetField returns
            // null and the call throws.
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        private static void Leave(TextBox box, string text)
        {
            box.Text = text;
            // Setting Text alone raises no Leave, so the helper runs the box's OnLeave itself.
            // This fires the window's handling as if focus had moved away.
            Call(box, "OnLeave", EventArgs.Empty);
        }

        [Fact]
        public void PlatformAndSierraPortAreSavedAndReadAtTheNextStart()
        {
            WithMainWindow(window =>
            {
                ComboBox platforms = Find<ComboBox>(window, "comboBoxHFFPlatformToConnectTo");
                // The index is taken from the enum value, so this relies on the combo's items
                // being in the same order as HFFPlatformToConnectTo.
                platforms.SelectedIndex = (int)frmTimeSeriesAnalysis.HFFPlatformToConnectTo.SierraChart;
                // Committing the choice should open exactly one dialog, closed here with OK.
                Assert.Single(CloseDialogsDuring(window, () => Call(platforms, "OnSelectionChangeCommitted", EventArgs.Empty), "OK"));
                Leave(Find<TextBox>(window, "textBoxSierraRelayServerPort"), "11100");
                // The file holds two lines: the platform name, then the relay port.
                Assert.Equal(new[] { "SierraChart", "11100" }, File.ReadAllLines(PlatformFile));
            });
            // A fresh window reads the settings written by the first one.
            WithMainWindow(window =>
            {
                Assert.Equal("Active Platform/Data:      SierraChart", Find<System.Windows.Forms.Label>(window, "label17").Text);
                Assert.Equal("11100", Find<TextBox>(window, "textBoxSierraRelayServerPort").Text);
            });
        }

        [Fact]
        public void QUAREVIACredentialsAreSavedAfterTheConfirmation()
        {
            WithMainWindow(window =>
            {
                // Each of the two changes asks for one confirmation, so two dialogs are answered
                // Yes. The file is checked only after both have been answered.
                Assert.Equal(2, CloseDialogsDuring(window, () =>
                {
                    Leave(Find<TextBox>(window, "textBoxQUAREVIAUsername"), "trader2");
                    Leave(Find<TextBox>(window, "textBoxQUAREVIAPassword"), "secret2");
                }, "Yes").Count);
                Assert.Equal(new[] { "trader2", "secret2" }, File.ReadAllLines(CredentialsFile));
            });
        }

        [Fact]
        public void RefusedCredentialChangePutsTheOldValueBack()
        {
            WithMainWindow(window =>
            {
                TextBox user = Find<TextBox>(window, "textBoxQUAREVIAUsername");
                // Answering No restores the box to the shipped "trader" and leaves both lines of
                // the file unchanged.
                CloseDialogsDuring(window, () => Leave(user, "trader2"), "No");
                Assert.Equal("trader", user.Text);
                Assert.Equal(new[] { "trader", "password" }, File.ReadAllLines(CredentialsFile));
            });
        }

        [Fact]
        public void FootprintTypeShowsOnlyTheFootprintObjectsOfThatType()
        {
            WithMainWindow(window =>
            {
                // The footprint window is looked up by its title right after this call, so this
                // call must have opened it.
                Call(window, "HFFInitializePlotVariables");
                // The data flows (set by the QUAREVIA connect, not made here); the footprint texts
                // carry their type in Tag[0]: 0 None, 1 Fast, 2 Standard, 3 CVDOnly.
                typeof(frmTimeSeriesAnalysis).GetField("quareviaConnected", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(window, true);
                GraphPane footprint = ((ZedGraphControl)Application.OpenForms.Cast<Form>().Single(form => form.Text == "ESH7 1min: Bid/Ask Volume At Price").Controls[0]).GraphPane;
                for (byte type = 0; type < 4; type++)
                {
                    // Adds one text per type, 0 to 3, each tagged with a one-byte array holding
                    // that type.
                    footprint.GraphObjList.Add(new TextObj(type.ToString(), 0, 0) { Tag = new[] { type } });
                }

                // Index 2 is Standard, so only the text tagged 2 should stay visible.
                Find<ComboBox>(window, "comboBoxHFFFootprintType").SelectedIndex = 2;
                Assert.Equal(new[] { "2" }, footprint.GraphObjList.Where(item => item.IsVisible).Cast<TextObj>().Select(text => text.Text));
            });
        }

        [Fact]
        public void PauseLivePlotOnTheLogsTabTogglesTheCheckBoxAndTheMenuCheckMark()
        {
            WithMainWindow(window =>
            {
                ToolStripMenuItem pause = (ToolStripMenuItem)Find<TabPage>(window, "tabPage8").ContextMenuStrip.Items[0];
                CheckBox box = Find<CheckBox>(window, "checkBoxPauseLivePlot");
                // Two clicks check whether the menu item and the check box move together in both
                // directions.
                pause.PerformClick();
                Assert.True(box.Checked && pause.Checked);
                pause.PerformClick();
                Assert.False(box.Checked || pause.Checked);
            });
        }

        [Fact]
        public void ReplaySlidersSetTheTimerIntervalAndTheStartTime()
        {
            WithMainWindow(window =>
            {
                // Factor 10 x 35/100 = 3.5, so a tick every 1000/3.5 ms.
                TrackBar speed = Field<TrackBar>(window, "trackBarReplaySpeedup");
                speed.Value = 35;
                // The sliders act on mouse release, not on a change of Value, so setting Value
                // alone would change nothing.
                Call(speed, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Assert.Equal("3.5", Field<TextBox>(window, "tBoxReplaySpeedUpValue").Text);
                // 1000 / 3.5 = 285.7 ms, which the timer holds as 286.
                Assert.Equal(286, Field<System.Windows.Forms.Timer>(window, "replayDataTimer").Interval);

                TrackBar time = Field<TrackBar>(window, "trackBarReplayTime");
                time.Value = 570;
                Call(time, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                // 570 minutes is 9 h 30 min, which is the expected start time.
                Assert.Equal("09:30:00.000", Field<TextBox>(window, "tBoxReplayStartTime").Text);
            });
        }

        [Fact]
        public void ShowDOMBringsTheOrderBookBackAndItsInstrumentComboReinitialisesIt()
        {
            // A second instrument with another tick size.
            File.AppendAllLines(Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "ElectronicTrading", "QUAREVIA", "Subscriptions.txt"), new[] { "CL,CL,0.01,TRUE,2027-02-19,2" });
            // Both lines are appended to the shipped files, so CL becomes the second instrument
            // after ES.
            File.AppendAllLines(Path.Combine(settingsFolder, "ApplicationSettingsIniFiles", "ElectronicTrading", "QUAREVIA", "Settings.txt"), new[] { "CL,15,12,30,60,12,120,300,12,600,12,20,17,2,1000,False,False,1000,False,2000,1000,False,2000,1000,False,2000,1000,False,2000,200,False,1" });
            WithMainWindow(window =>
            {
                Call(window, "HFFInitializePlotVariables");
                // Initialising the plot variables should leave exactly one depth window open.
                frmMarketDepth book = Application.OpenForms.OfType<frmMarketDepth>().Single();
                book.Close();
                Assert.False(book.Visible);
                // Close only hid the window; the menu item shows the same instance again.
                window.MainMenuStrip.Items.Find("showDOMToolStripMenuItem", true).Single().PerformClick();
                Assert.True(book.Visible);

                // Index 1 is the appended CL. Choosing it should re-initialise the ladder with
                // CL's title and tick.
                Find<ComboBox>(book, "comboBoxInstrument").SelectedIndex = 1;
                DataGridView ladder = Find<DataGridView>(book, "dataGridViewMarketDepth");
                Assert.Equal("CLG7 Depth", book.Text);
                // Adjacent ladder rows differ by one tick, 0.01, compared to 6 decimal places to
                // absorb floating-point error.
                Assert.Equal(0.01, (double)ladder[1, 0].Value - (double)ladder[1, 1].Value, 6);
            });
        }
    }
}
