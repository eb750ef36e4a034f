namespace DorvoTec
{
    partial class frmTimeSeriesAnalysis
    {
        /// <summary>
        /// Required designer variable. Dispose is in frmTimeSeriesAnalysis.cs.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The platform, connection and QUAREVIA controls sit above the tab
        /// control; the constructor removes tabs 1 to 7, so only tabPage8 (logs) is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItemInstrumentsAndSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.showDOMToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.licenseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label17 = new System.Windows.Forms.Label();
            this.comboBoxHFFPlatformToConnectTo = new System.Windows.Forms.ComboBox();
            this.textBoxSierraRelayServerPort = new System.Windows.Forms.TextBox();
            this.buttonHFFConnectToPlatformData = new System.Windows.Forms.Button();
            this.textBoxHFFConnectionStatus = new System.Windows.Forms.TextBox();
            this.textBoxIQFeedStatus = new System.Windows.Forms.TextBox();
            this.comboBoxHFFFootprintType = new System.Windows.Forms.ComboBox();
            this.checkBoxPauseLivePlot = new System.Windows.Forms.CheckBox();
            this.textBoxQUAREVIAUsername = new System.Windows.Forms.TextBox();
            this.textBoxQUAREVIAPassword = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.textBoxQUAREVIAOneTimePassword = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.tabPage7 = new System.Windows.Forms.TabPage();
            this.tabPage8 = new System.Windows.Forms.TabPage();
            this.zedGraphControl1 = new ZedGraph.ZedGraphControl();
            this.btnReplayStop = new System.Windows.Forms.Button();
            this.btnReplayContinue = new System.Windows.Forms.Button();
            this.btnReplayMoveOneStep = new System.Windows.Forms.Button();
            this.trackBarReplaySpeedup = new System.Windows.Forms.TrackBar();
            this.tBoxReplaySpeedUpValue = new System.Windows.Forms.TextBox();
            this.trackBarReplayTime = new System.Windows.Forms.TrackBar();
            this.tBoxReplayStartTime = new System.Windows.Forms.TextBox();
            this.dataGridViewReplayBestBidAsk = new System.Windows.Forms.DataGridView();
            this.m_download_frequency_Timer = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarReplaySpeedup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarReplayTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReplayBestBidAsk)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemInstrumentsAndSettings,
            this.showDOMToolStripMenuItem,
            this.licenseToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(900, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // toolStripMenuItemInstrumentsAndSettings
            // 
            this.toolStripMenuItemInstrumentsAndSettings.Name = "toolStripMenuItemInstrumentsAndSettings";
            this.toolStripMenuItemInstrumentsAndSettings.Text = "Instruments and settings";
            this.toolStripMenuItemInstrumentsAndSettings.Click += new System.EventHandler(this.toolStripMenuItemInstrumentsAndSettings_Click);
            // 
            // showDOMToolStripMenuItem
            // 
            this.showDOMToolStripMenuItem.Name = "showDOMToolStripMenuItem";
            this.showDOMToolStripMenuItem.Text = "Show DOM";
            this.showDOMToolStripMenuItem.Click += new System.EventHandler(this.showDOMToolStripMenuItem_Click);
            // 
            // licenseToolStripMenuItem
            // 
            this.licenseToolStripMenuItem.Name = "licenseToolStripMenuItem";
            this.licenseToolStripMenuItem.Text = "License";
            this.licenseToolStripMenuItem.Click += new System.EventHandler(this.licenseToolStripMenuItem_Click);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(12, 32);
            this.label17.Name = "label17";
            this.label17.Text = "Active Platform/Data:";
            // 
            // comboBoxHFFPlatformToConnectTo
            // 
            this.comboBoxHFFPlatformToConnectTo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHFFPlatformToConnectTo.Location = new System.Drawing.Point(12, 55);
            this.comboBoxHFFPlatformToConnectTo.Name = "comboBoxHFFPlatformToConnectTo";
            this.comboBoxHFFPlatformToConnectTo.Size = new System.Drawing.Size(120, 21);
            this.comboBoxHFFPlatformToConnectTo.SelectedIndexChanged += new System.EventHandler(this.comboBoxHFFPlatformToConnectTo_SelectedIndexChanged);
            this.comboBoxHFFPlatformToConnectTo.SelectionChangeCommitted += new System.EventHandler(this.comboBoxHFFPlatformToConnectTo_SelectionChangeCommitted);
            // 
            // textBoxSierraRelayServerPort
            // 
            this.textBoxSierraRelayServerPort.Location = new System.Drawing.Point(140, 55);
            this.textBoxSierraRelayServerPort.Name = "textBoxSierraRelayServerPort";
            this.textBoxSierraRelayServerPort.Size = new System.Drawing.Size(60, 20);
            this.textBoxSierraRelayServerPort.Leave += new System.EventHandler(this.textBoxSierraRelayServerPort_Leave);
            // 
            // buttonHFFConnectToPlatformData
            // 
            this.buttonHFFConnectToPlatformData.Location = new System.Drawing.Point(210, 53);
            this.buttonHFFConnectToPlatformData.Name = "buttonHFFConnectToPlatformData";
            this.buttonHFFConnectToPlatformData.Size = new System.Drawing.Size(75, 23);
            this.buttonHFFConnectToPlatformData.Text = "Connect";
            this.buttonHFFConnectToPlatformData.Click += new System.EventHandler(this.buttonHFFConnectToPlatformData_Click);
            // 
            // textBoxHFFConnectionStatus
            // 
            this.textBoxHFFConnectionStatus.Location = new System.Drawing.Point(295, 55);
            this.textBoxHFFConnectionStatus.Name = "textBoxHFFConnectionStatus";
            this.textBoxHFFConnectionStatus.ReadOnly = true;
            this.textBoxHFFConnectionStatus.Size = new System.Drawing.Size(150, 20);
            // 
            // textBoxIQFeedStatus
            // 
            this.textBoxIQFeedStatus.Location = new System.Drawing.Point(455, 55);
            this.textBoxIQFeedStatus.Name = "textBoxIQFeedStatus";
            this.textBoxIQFeedStatus.ReadOnly = true;
            this.textBoxIQFeedStatus.Size = new System.Drawing.Size(100, 20);
            // 
            // comboBoxHFFFootprintType
            // 
            this.comboBoxHFFFootprintType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxHFFFootprintType.Location = new System.Drawing.Point(565, 55);
            this.comboBoxHFFFootprintType.Name = "comboBoxHFFFootprintType";
            this.comboBoxHFFFootprintType.Size = new System.Drawing.Size(100, 21);
            this.comboBoxHFFFootprintType.SelectedIndexChanged += new System.EventHandler(this.comboBoxHFFFootprintType_SelectedIndexChanged);
            // 
            // checkBoxPauseLivePlot
            // 
            this.checkBoxPauseLivePlot.AutoSize = true;
            this.checkBoxPauseLivePlot.Location = new System.Drawing.Point(675, 57);
            this.checkBoxPauseLivePlot.Name = "checkBoxPauseLivePlot";
            this.checkBoxPauseLivePlot.Text = "Pause Live Plot";
            // 
            // textBoxQUAREVIAUsername
            // 
            this.textBoxQUAREVIAUsername.Location = new System.Drawing.Point(12, 85);
            this.textBoxQUAREVIAUsername.Name = "textBoxQUAREVIAUsername";
            this.textBoxQUAREVIAUsername.Size = new System.Drawing.Size(120, 20);
            this.textBoxQUAREVIAUsername.Leave += new System.EventHandler(this.textBoxQUAREVIAUsername_Leave);
            // 
            // textBoxQUAREVIAPassword
            // 
            this.textBoxQUAREVIAPassword.Location = new System.Drawing.Point(140, 85);
            this.textBoxQUAREVIAPassword.Name = "textBoxQUAREVIAPassword";
            this.textBoxQUAREVIAPassword.PasswordChar = '*';
            this.textBoxQUAREVIAPassword.Size = new System.Drawing.Size(120, 20);
            this.textBoxQUAREVIAPassword.Leave += new System.EventHandler(this.textBoxQUAREVIAPassword_Leave);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(270, 88);
            this.label24.Name = "label24";
            this.label24.Text = "One Time Password";
            this.label24.Visible = false;
            // 
            // textBoxQUAREVIAOneTimePassword
            // 
            this.textBoxQUAREVIAOneTimePassword.Location = new System.Drawing.Point(380, 85);
            this.textBoxQUAREVIAOneTimePassword.Name = "textBoxQUAREVIAOneTimePassword";
            this.textBoxQUAREVIAOneTimePassword.Size = new System.Drawing.Size(100, 20);
            this.textBoxQUAREVIAOneTimePassword.Visible = false;
            this.textBoxQUAREVIAOneTimePassword.Leave += new System.EventHandler(this.textBoxQUAREVIAOneTimePassword_Leave);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage6);
            this.tabControl1.Controls.Add(this.tabPage7);
            this.tabControl1.Controls.Add(this.tabPage8);
            this.tabControl1.Location = new System.Drawing.Point(12, 115);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(876, 473);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.zedGraphControl1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(868, 447);
            this.tabPage1.Text = "Live Plot";
            // 
            // zedGraphControl1
            // 
            this.zedGraphControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zedGraphControl1.Name = "zedGraphControl1";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.btnReplayStop);
            this.tabPage2.Controls.Add(this.btnReplayContinue);
            this.tabPage2.Controls.Add(this.btnReplayMoveOneStep);
            this.tabPage2.Controls.Add(this.trackBarReplaySpeedup);
            this.tabPage2.Controls.Add(this.tBoxReplaySpeedUpValue);
            this.tabPage2.Controls.Add(this.trackBarReplayTime);
            this.tabPage2.Controls.Add(this.tBoxReplayStartTime);
            this.tabPage2.Controls.Add(this.dataGridViewReplayBestBidAsk);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(868, 447);
            this.tabPage2.Text = "Replay";
            // 
            // btnReplayStop
            // 
            this.btnReplayStop.Location = new System.Drawing.Point(10, 10);
            this.btnReplayStop.Name = "btnReplayStop";
            this.btnReplayStop.Size = new System.Drawing.Size(75, 23);
            this.btnReplayStop.Text = "Stop";
            // 
            // btnReplayContinue
            // 
            this.btnReplayContinue.Location = new System.Drawing.Point(95, 10);
            this.btnReplayContinue.Name = "btnReplayContinue";
            this.btnReplayContinue.Size = new System.Drawing.Size(75, 23);
            this.btnReplayContinue.Text = "Continue";
            this.btnReplayContinue.Click += new System.EventHandler(this.btnReplayContinue_Click);
            // 
            // btnReplayMoveOneStep
            // 
            this.btnReplayMoveOneStep.Location = new System.Drawing.Point(180, 10);
            this.btnReplayMoveOneStep.Name = "btnReplayMoveOneStep";
            this.btnReplayMoveOneStep.Size = new System.Drawing.Size(75, 23);
            this.btnReplayMoveOneStep.Text = "One Step";
            this.btnReplayMoveOneStep.Click += new System.EventHandler(this.btnReplayMoveOneStep_Click);
            // 
            // trackBarReplaySpeedup
            // 
            this.trackBarReplaySpeedup.Location = new System.Drawing.Point(10, 45);
            this.trackBarReplaySpeedup.Maximum = 100;
            this.trackBarReplaySpeedup.Name = "trackBarReplaySpeedup";
            this.trackBarReplaySpeedup.Size = new System.Drawing.Size(300, 45);
            this.trackBarReplaySpeedup.Value = 10;
            this.trackBarReplaySpeedup.Scroll += new System.EventHandler(this.trackBarReplaySpeedup_Scroll);
            this.trackBarReplaySpeedup.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBarReplaySpeedup_MouseUp);
            // 
            // tBoxReplaySpeedUpValue
            // 
            this.tBoxReplaySpeedUpValue.Location = new System.Drawing.Point(320, 45);
            this.tBoxReplaySpeedUpValue.Name = "tBoxReplaySpeedUpValue";
            this.tBoxReplaySpeedUpValue.ReadOnly = true;
            this.tBoxReplaySpeedUpValue.Size = new System.Drawing.Size(60, 20);
            this.tBoxReplaySpeedUpValue.Text = "1";
            // 
            // trackBarReplayTime
            // 
            this.trackBarReplayTime.Location = new System.Drawing.Point(10, 95);
            this.trackBarReplayTime.Maximum = 1439;
            this.trackBarReplayTime.Name = "trackBarReplayTime";
            this.trackBarReplayTime.Size = new System.Drawing.Size(300, 45);
            this.trackBarReplayTime.TickFrequency = 60;
            this.trackBarReplayTime.Scroll += new System.EventHandler(this.trackBarReplayTime_Scroll);
            this.trackBarReplayTime.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackBarReplayTime_MouseUp);
            // 
            // tBoxReplayStartTime
            // 
            this.tBoxReplayStartTime.Location = new System.Drawing.Point(320, 95);
            this.tBoxReplayStartTime.Name = "tBoxReplayStartTime";
            this.tBoxReplayStartTime.ReadOnly = true;
            this.tBoxReplayStartTime.Size = new System.Drawing.Size(100, 20);
            // 
            // dataGridViewReplayBestBidAsk
            // 
            this.dataGridViewReplayBestBidAsk.ColumnCount = 3;
            this.dataGridViewReplayBestBidAsk.Location = new System.Drawing.Point(10, 145);
            this.dataGridViewReplayBestBidAsk.Name = "dataGridViewReplayBestBidAsk";
            this.dataGridViewReplayBestBidAsk.RowHeadersVisible = false;
            this.dataGridViewReplayBestBidAsk.Size = new System.Drawing.Size(330, 80);
            // 
            // tabPage3 .. tabPage7
            // 
            this.tabPage3.Name = "tabPage3";
            this.tabPage4.Name = "tabPage4";
            this.tabPage5.Name = "tabPage5";
            this.tabPage6.Name = "tabPage6";
            this.tabPage7.Name = "tabPage7";
            // 
            // tabPage8
            // 
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Size = new System.Drawing.Size(868, 447);
            this.tabPage8.Text = "Logs";
            // 
            // m_download_frequency_Timer
            // 
            this.m_download_frequency_Timer.Interval = 100;
            this.m_download_frequency_Timer.Tick += new System.EventHandler(this.m_download_frequency_Timer_Tick);
            // 
            // frmTimeSeriesAnalysis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.textBoxQUAREVIAOneTimePassword);
            this.Controls.Add(this.label24);
            this.Controls.Add(this.textBoxQUAREVIAPassword);
            this.Controls.Add(this.textBoxQUAREVIAUsername);
            this.Controls.Add(this.checkBoxPauseLivePlot);
            this.Controls.Add(this.comboBoxHFFFootprintType);
            this.Controls.Add(this.textBoxIQFeedStatus);
            this.Controls.Add(this.textBoxHFFConnectionStatus);
            this.Controls.Add(this.buttonHFFConnectToPlatformData);
            this.Controls.Add(this.textBoxSierraRelayServerPort);
            this.Controls.Add(this.comboBoxHFFPlatformToConnectTo);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmTimeSeriesAnalysis";
            this.Text = "DorvoTec";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTimeSeriesAnalysis_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarReplaySpeedup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarReplayTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewReplayBestBidAsk)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemInstrumentsAndSettings;
        private System.Windows.Forms.ToolStripMenuItem showDOMToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem licenseToolStripMenuItem;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ComboBox comboBoxHFFPlatformToConnectTo;
        private System.Windows.Forms.TextBox textBoxSierraRelayServerPort;
        private System.Windows.Forms.Button buttonHFFConnectToPlatformData;
        private System.Windows.Forms.TextBox textBoxHFFConnectionStatus;
        private System.Windows.Forms.TextBox textBoxIQFeedStatus;
        private System.Windows.Forms.ComboBox comboBoxHFFFootprintType;
        private System.Windows.Forms.CheckBox checkBoxPauseLivePlot;
        private System.Windows.Forms.TextBox textBoxQUAREVIAUsername;
        private System.Windows.Forms.TextBox textBoxQUAREVIAPassword;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox textBoxQUAREVIAOneTimePassword;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.TabPage tabPage8;
        private ZedGraph.ZedGraphControl zedGraphControl1;
        private System.Windows.Forms.Button btnReplayStop;
        private System.Windows.Forms.Button btnReplayContinue;
        private System.Windows.Forms.Button btnReplayMoveOneStep;
        private System.Windows.Forms.TrackBar trackBarReplaySpeedup;
        private System.Windows.Forms.TextBox tBoxReplaySpeedUpValue;
        private System.Windows.Forms.TrackBar trackBarReplayTime;
        private System.Windows.Forms.TextBox tBoxReplayStartTime;
        private System.Windows.Forms.DataGridView dataGridViewReplayBestBidAsk;
        private System.Windows.Forms.Timer m_download_frequency_Timer;
    }
}
