using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static DorvoTec.Tests.DorvoTec.csWindowTestHelpers;

namespace DorvoTec.Tests.DorvoTec
{
    // The instruments and settings window, from the shipped settings in the (scratch) home folder.
    [Collection("csUtilities folders")]
    public class frmInstrumentsTests : csShippedSettingsHome
    {
        [Fact]
        public void EditedRowsAreSavedReadBackAndTakenByConnect()
        {
            WithMainWindow(window =>
            {
                window.MainMenuStrip.Items.Find("toolStripMenuItemInstrumentsAndSettings", true).Single().PerformClick();
                frmInstruments instruments = Application.OpenForms.OfType<frmInstruments>().Single();

                // The ES row gets the June 2027 expiration (field 4), its settings row a first
                // time frame of 20 seconds (field 1).
                Find<DataGridView>(instruments, "dataGridViewInstruments")[4, 0].Value = "2027-06-18";
                Find<DataGridView>(instruments, "dataGridViewSettings")[1, 0].Value = "20";
                Find<Button>(instruments, "buttonSave").PerformClick();

                using (frmInstruments reopened = new frmInstruments(window))
                {
                    Assert.Equal(new[] { new DateTime(2027, 6, 18) }, reopened.InstrumentsToSubscribeExpirations);
                    Assert.StartsWith("ES,20,12,30,", reopened.GetSettingsFromSettingsDataGrid().Single());
                }

                // Connect's set-up step, which connects nowhere, builds the windows of ESM7 on 20
                // seconds and its order book.
                Assert.Empty(CloseDialogsDuring(window, () => Call(window, "HFFInitializePlotVariables")));
                List<string> titles = Application.OpenForms.Cast<Form>().Select(form => form.Text).ToList();
                Assert.Contains("ESM7 20sec: Cumulative Delta", titles);
                Assert.Contains("ESM7 Depth", titles);
            });
        }
    }
}
