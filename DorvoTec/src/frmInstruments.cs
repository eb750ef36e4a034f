using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using DataAccess;
using TradingRelated;

namespace DorvoTec
{
    /// <summary>
    /// The instruments and settings window. The instruments grid and the settings grid are loaded
    /// from, and saved to, Subscriptions.txt and Settings.txt under
    /// applicationSettingsIniFilesFolderPath\ElectronicTrading\QUAREVIA\, the files the QUAREVIA
    /// record-mode pass reads. Connect reads the enabled instruments and the settings rows from
    /// here.
    /// </summary>
    public partial class frmInstruments : Form
    {
        #region Fields
        private DataGridView dataGridViewInstruments;
        private DataGridView dataGridViewSettings;
        private Button buttonSave;

        private string subscriptionsFilePath;
        private string settingsFilePath;

        // Subscriptions.txt fields: 0 exchange root, 1 platform root, 2 tick size, 3 enabled
        // (TRUE), 4 expiration (yyyy-MM-dd; empty: the most liquid month as of today), 5 decimals
        // (empty: the decimals of the tick size as written).
        private static readonly string[] instrumentColumnNames = { "Exchange Root", "Platform Root", "Tick Size", "Enabled", "Expiration", "Decimals" };

        // Settings.txt fields: 0 root, then the time frames, footprint and alert settings that
        // frmTimeSeriesAnalysis.HFFInitializeIQFeedLivePlot reads by index, and 31 visible ("0"
        // hides all windows).
        private static readonly string[] settingsColumnNames = { "Root",
            "TimeFrame1 Seconds", "TimeFrame1 Store Hours", "TimeFrame1 Show Minutes",
            "TimeFrame2 Seconds", "TimeFrame2 Store Hours", "TimeFrame2 Show Minutes",
            "TimeFrame3 Seconds", "TimeFrame3 Store Hours", "TimeFrame3 Show Minutes",
            "Footprint Store Hours", "Footprint Show Minutes", "Footprint Max Ticks",
            "DeltaDivergence Tick Cushion", "DeltaDivergence Contracts", "DeltaDivergence Sound", "DeltaDivergence Unused",
            "VolumeAtPrice Contracts", "VolumeAtPrice Sound", "VolumeAtPrice Color Change",
            "SweptReplenished Contracts", "SweptReplenished Sound", "SweptReplenished Color Change",
            "Replenished Contracts", "Replenished Sound", "Replenished Color Change",
            "Swept Contracts", "Swept Sound", "Swept Color Change",
            "OrderFlowPressure Contracts", "OrderFlowPressure Sound", "Visible" };
        #endregion

        #region Constructor
        public frmInstruments(frmTimeSeriesAnalysis owner)
        {
            InitializeComponent();

            string folderPath = csUtilities.applicationSettingsIniFilesFolderPath + "ElectronicTrading\\QUAREVIA\\";
            subscriptionsFilePath = folderPath + "Subscriptions.txt";
            settingsFilePath = folderPath + "Settings.txt";

            LoadGrid(dataGridViewInstruments, subscriptionsFilePath);
            LoadGrid(dataGridViewSettings, settingsFilePath);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The rows of the instruments grid whose enabled field is TRUE, as their fields.
        /// </summary>
        private List<string[]> EnabledInstruments
        {
            get
            {
                List<string[]> rows = new List<string[]>();
                foreach (string row in GetRows(dataGridViewInstruments))
                {
                    string[] fields = row.Split(',');
                    if (fields[3].Trim().ToUpper() == true.ToString().ToUpper())
                    {
                        rows.Add(fields);
                    }
                }
                return rows;
            }
        }

        public List<string> InstrumentsToSubscribeExchangeTickerRoots { get { return EnabledInstruments.ConvertAll(fields => fields[0].Trim()); } }

        public List<string> InstrumentsToSubscribePlatformTickerRoots { get { return EnabledInstruments.ConvertAll(fields => fields[1].Trim()); } }

        public List<double> InstrumentsToSubscribeTickSizes { get { return EnabledInstruments.ConvertAll(fields => Convert.ToDouble(fields[2].Trim(), CultureInfo.InvariantCulture)); } }

        public IEnumerable<int> InstrumentsDecimalsToRoundAndDisplay
        {
            get
            {
                return EnabledInstruments.ConvertAll(fields => fields[5].Trim().Length > 0 ? Convert.ToInt32(fields[5].Trim()) : csStatisticsMath.GetDecimalLength(fields[2].Trim()));
            }
        }

        public List<DateTime> InstrumentsToSubscribeExpirations
        {
            get
            {
                return EnabledInstruments.ConvertAll(fields => fields[4].Trim().Length > 0 ? DateTime.ParseExact(fields[4].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture) : csExchangeRules.MostLiquidExpiryMonth(fields[0].Trim(), DateTime.Today));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// One comma-separated row per instrument, starting with its root.
        /// </summary>
        public List<string> GetSettingsFromSettingsDataGrid()
        {
            return GetRows(dataGridViewSettings);
        }

        /// <summary>
        /// The grid's rows as comma-separated lines; the new-row placeholder and empty rows are left
        /// out, and an empty cell gives an empty field.
        /// </summary>
        private static List<string> GetRows(DataGridView grid)
        {
            List<string> rows = new List<string>();
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow || row.Cells[0].Value == null || Convert.ToString(row.Cells[0].Value).Trim().Length == 0)
                {
                    continue;
                }
                List<string> fields = new List<string>();
                foreach (DataGridViewCell cell in row.Cells)
                {
                    fields.Add(Convert.ToString(cell.Value).Trim());
                }
                rows.Add(string.Join(",", fields));
            }
            return rows;
        }

        /// <summary>
        /// Fills the grid with the comma-separated lines of the file; lines without a comma are
        /// skipped, and missing trailing fields stay empty.
        /// </summary>
        private static void LoadGrid(DataGridView grid, string filePath)
        {
            grid.Rows.Clear();
            foreach (string line in csIO.ReadFile(filePath))
            {
                if (line.Contains(","))
                {
                    string[] fields = line.Split(',');
                    int rowIndex = grid.Rows.Add();
                    for (int i = 0; i < fields.Length && i < grid.ColumnCount; i++)
                    {
                        grid[i, rowIndex].Value = fields[i].Trim();
                    }
                }
            }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            csIO.WriteToFile(subscriptionsFilePath, GetRows(dataGridViewInstruments), true);
            csIO.WriteToFile(settingsFilePath, GetRows(dataGridViewSettings), true);
        }

        /// <summary>
        /// A close by the user only hides the window, so the main window keeps reading it.
        /// </summary>
        private void frmInstruments_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Visible = false;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.dataGridViewInstruments = new System.Windows.Forms.DataGridView();
            this.dataGridViewSettings = new System.Windows.Forms.DataGridView();
            this.buttonSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewInstruments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSettings)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewInstruments
            // 
            foreach (string columnName in instrumentColumnNames)
            {
                this.dataGridViewInstruments.Columns.Add(columnName.Replace(" ", string.Empty), columnName);
            }
            this.dataGridViewInstruments.Location = new System.Drawing.Point(12, 12);
            this.dataGridViewInstruments.Name = "dataGridViewInstruments";
            this.dataGridViewInstruments.Size = new System.Drawing.Size(760, 180);
            // 
            // dataGridViewSettings
            // 
            foreach (string columnName in settingsColumnNames)
            {
                this.dataGridViewSettings.Columns.Add(columnName.Replace(" ", string.Empty), columnName);
            }
            this.dataGridViewSettings.Location = new System.Drawing.Point(12, 200);
            this.dataGridViewSettings.Name = "dataGridViewSettings";
            this.dataGridViewSettings.Size = new System.Drawing.Size(760, 180);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(12, 390);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // frmInstruments
            // 
            this.ClientSize = new System.Drawing.Size(784, 425);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.dataGridViewSettings);
            this.Controls.Add(this.dataGridViewInstruments);
            this.Name = "frmInstruments";
            this.Text = "Instruments and settings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmInstruments_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewInstruments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewSettings)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
