namespace Conan_Stats
{
    partial class MainWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.msMain = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.miniWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.liveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.failedLinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendBadLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.publishLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pSettings = new System.Windows.Forms.Panel();
            this.lCharName = new System.Windows.Forms.Label();
            this.tbCharName = new System.Windows.Forms.TextBox();
            this.cbPartyFilter = new System.Windows.Forms.CheckBox();
            this.cbHidePlayerPets = new System.Windows.Forms.CheckBox();
            this.cbRemoveNonePartyLogItem = new System.Windows.Forms.CheckBox();
            this.cbTimeFilter = new System.Windows.Forms.CheckBox();
            this.dtpFilterStart = new System.Windows.Forms.DateTimePicker();
            this.lFilterAnd = new System.Windows.Forms.Label();
            this.dtpFilterEnd = new System.Windows.Forms.DateTimePicker();
            this.lEncounter = new System.Windows.Forms.Label();
            this.cbEncounters = new System.Windows.Forms.ComboBox();
            this.lStatType = new System.Windows.Forms.Label();
            this.cbStatType = new System.Windows.Forms.ComboBox();
            this.lReportChannel = new System.Windows.Forms.Label();
            this.cbReportChannel = new System.Windows.Forms.ComboBox();
            this.lTellName = new System.Windows.Forms.Label();
            this.tbTellName = new System.Windows.Forms.TextBox();
            this.bReport = new System.Windows.Forms.Button();
            this.tcMain = new System.Windows.Forms.TabControl();
            this.tpTopList = new System.Windows.Forms.TabPage();
            this.lbTopList = new Conan_Stats.IconColumnListBox();
            this.tpParty = new System.Windows.Forms.TabPage();
            this.lvParty = new System.Windows.Forms.ListView();
            this.chName = new System.Windows.Forms.ColumnHeader();
            this.chClass = new System.Windows.Forms.ColumnHeader();
            this.chTimeInCombat = new System.Windows.Forms.ColumnHeader();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.lStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tLive = new System.Windows.Forms.Timer(this.components);
            this.msMain.SuspendLayout();
            this.pSettings.SuspendLayout();
            this.tcMain.SuspendLayout();
            this.tpTopList.SuspendLayout();
            this.tpParty.SuspendLayout();
            this.ssMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // msMain
            // 
            this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.msMain.Location = new System.Drawing.Point(0, 0);
            this.msMain.Name = "msMain";
            this.msMain.Size = new System.Drawing.Size(760, 24);
            this.msMain.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openLogsToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // openLogsToolStripMenuItem
            // 
            this.openLogsToolStripMenuItem.Name = "openLogsToolStripMenuItem";
            this.openLogsToolStripMenuItem.Text = "&Open combat logs...";
            this.openLogsToolStripMenuItem.Click += new System.EventHandler(this.openLogsToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miniWindowToolStripMenuItem,
            this.liveToolStripMenuItem,
            this.failedLinesToolStripMenuItem,
            this.sendBadLogsToolStripMenuItem,
            this.publishLogsToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // miniWindowToolStripMenuItem
            // 
            this.miniWindowToolStripMenuItem.Name = "miniWindowToolStripMenuItem";
            this.miniWindowToolStripMenuItem.Text = "&Mini window";
            this.miniWindowToolStripMenuItem.Click += new System.EventHandler(this.miniWindowToolStripMenuItem_Click);
            // 
            // liveToolStripMenuItem
            // 
            this.liveToolStripMenuItem.CheckOnClick = true;
            this.liveToolStripMenuItem.Name = "liveToolStripMenuItem";
            this.liveToolStripMenuItem.Text = "&Live watching";
            this.liveToolStripMenuItem.Click += new System.EventHandler(this.liveToolStripMenuItem_Click);
            // 
            // failedLinesToolStripMenuItem
            // 
            this.failedLinesToolStripMenuItem.Name = "failedLinesToolStripMenuItem";
            this.failedLinesToolStripMenuItem.Text = "&Failed lines";
            this.failedLinesToolStripMenuItem.Click += new System.EventHandler(this.failedLinesToolStripMenuItem_Click);
            // 
            // sendBadLogsToolStripMenuItem
            // 
            this.sendBadLogsToolStripMenuItem.Name = "sendBadLogsToolStripMenuItem";
            this.sendBadLogsToolStripMenuItem.Text = "Send &bad logs";
            this.sendBadLogsToolStripMenuItem.Click += new System.EventHandler(this.sendBadLogsToolStripMenuItem_Click);
            // 
            // publishLogsToolStripMenuItem
            // 
            this.publishLogsToolStripMenuItem.Name = "publishLogsToolStripMenuItem";
            this.publishLogsToolStripMenuItem.Text = "&Publish logs";
            this.publishLogsToolStripMenuItem.Click += new System.EventHandler(this.publishLogsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Text = "&About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // pSettings
            // 
            this.pSettings.Controls.Add(this.lCharName);
            this.pSettings.Controls.Add(this.tbCharName);
            this.pSettings.Controls.Add(this.cbPartyFilter);
            this.pSettings.Controls.Add(this.cbHidePlayerPets);
            this.pSettings.Controls.Add(this.cbRemoveNonePartyLogItem);
            this.pSettings.Controls.Add(this.cbTimeFilter);
            this.pSettings.Controls.Add(this.dtpFilterStart);
            this.pSettings.Controls.Add(this.lFilterAnd);
            this.pSettings.Controls.Add(this.dtpFilterEnd);
            this.pSettings.Controls.Add(this.lEncounter);
            this.pSettings.Controls.Add(this.cbEncounters);
            this.pSettings.Controls.Add(this.lStatType);
            this.pSettings.Controls.Add(this.cbStatType);
            this.pSettings.Controls.Add(this.lReportChannel);
            this.pSettings.Controls.Add(this.cbReportChannel);
            this.pSettings.Controls.Add(this.lTellName);
            this.pSettings.Controls.Add(this.tbTellName);
            this.pSettings.Controls.Add(this.bReport);
            this.pSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.pSettings.Location = new System.Drawing.Point(0, 24);
            this.pSettings.Name = "pSettings";
            this.pSettings.Size = new System.Drawing.Size(760, 120);
            this.pSettings.TabIndex = 1;
            // 
            // lCharName
            // 
            this.lCharName.AutoSize = true;
            this.lCharName.Location = new System.Drawing.Point(8, 9);
            this.lCharName.Name = "lCharName";
            this.lCharName.Text = "Character:";
            // 
            // tbCharName
            // 
            this.tbCharName.Location = new System.Drawing.Point(80, 6);
            this.tbCharName.Name = "tbCharName";
            this.tbCharName.Size = new System.Drawing.Size(120, 20);
            this.tbCharName.TabIndex = 0;
            // 
            // cbPartyFilter
            // 
            this.cbPartyFilter.AutoSize = true;
            this.cbPartyFilter.Location = new System.Drawing.Point(215, 8);
            this.cbPartyFilter.Name = "cbPartyFilter";
            this.cbPartyFilter.TabIndex = 1;
            this.cbPartyFilter.Text = "Party members only";
            this.cbPartyFilter.CheckedChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
            // 
            // cbHidePlayerPets
            // 
            this.cbHidePlayerPets.AutoSize = true;
            this.cbHidePlayerPets.Location = new System.Drawing.Point(360, 8);
            this.cbHidePlayerPets.Name = "cbHidePlayerPets";
            this.cbHidePlayerPets.TabIndex = 2;
            this.cbHidePlayerPets.Text = "Hide player pets";
            this.cbHidePlayerPets.CheckedChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
            // 
            // cbRemoveNonePartyLogItem
            // 
            this.cbRemoveNonePartyLogItem.AutoSize = true;
            this.cbRemoveNonePartyLogItem.Location = new System.Drawing.Point(485, 8);
            this.cbRemoveNonePartyLogItem.Name = "cbRemoveNonePartyLogItem";
            this.cbRemoveNonePartyLogItem.TabIndex = 3;
            this.cbRemoveNonePartyLogItem.Text = "Remove log items without a party member";
            // 
            // cbTimeFilter
            // 
            this.cbTimeFilter.AutoSize = true;
            this.cbTimeFilter.Location = new System.Drawing.Point(8, 37);
            this.cbTimeFilter.Name = "cbTimeFilter";
            this.cbTimeFilter.TabIndex = 4;
            this.cbTimeFilter.Text = "Only lines between";
            // 
            // dtpFilterStart
            // 
            this.dtpFilterStart.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dtpFilterStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpFilterStart.Location = new System.Drawing.Point(140, 34);
            this.dtpFilterStart.Name = "dtpFilterStart";
            this.dtpFilterStart.Size = new System.Drawing.Size(160, 20);
            this.dtpFilterStart.TabIndex = 5;
            // 
            // lFilterAnd
            // 
            this.lFilterAnd.AutoSize = true;
            this.lFilterAnd.Location = new System.Drawing.Point(306, 37);
            this.lFilterAnd.Name = "lFilterAnd";
            this.lFilterAnd.Text = "and";
            // 
            // dtpFilterEnd
            // 
            this.dtpFilterEnd.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dtpFilterEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpFilterEnd.Location = new System.Drawing.Point(336, 34);
            this.dtpFilterEnd.Name = "dtpFilterEnd";
            this.dtpFilterEnd.Size = new System.Drawing.Size(160, 20);
            this.dtpFilterEnd.TabIndex = 6;
            // 
            // lEncounter
            // 
            this.lEncounter.AutoSize = true;
            this.lEncounter.Location = new System.Drawing.Point(8, 66);
            this.lEncounter.Name = "lEncounter";
            this.lEncounter.Text = "Encounter:";
            // 
            // cbEncounters
            // 
            this.cbEncounters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEncounters.Location = new System.Drawing.Point(80, 63);
            this.cbEncounters.Name = "cbEncounters";
            this.cbEncounters.Size = new System.Drawing.Size(300, 21);
            this.cbEncounters.TabIndex = 7;
            this.cbEncounters.SelectedIndexChanged += new System.EventHandler(this.cbEncounters_SelectedIndexChanged);
            // 
            // lStatType
            // 
            this.lStatType.AutoSize = true;
            this.lStatType.Location = new System.Drawing.Point(390, 66);
            this.lStatType.Name = "lStatType";
            this.lStatType.Text = "Show:";
            // 
            // cbStatType
            // 
            this.cbStatType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbStatType.Items.AddRange(new object[] {
            "Damage done",
            "Damage taken",
            "Healing done",
            "Healing taken",
            "Deaths"});
            this.cbStatType.Location = new System.Drawing.Point(436, 63);
            this.cbStatType.Name = "cbStatType";
            this.cbStatType.Size = new System.Drawing.Size(130, 21);
            this.cbStatType.TabIndex = 8;
            this.cbStatType.SelectedIndexChanged += new System.EventHandler(this.cbFilter_CheckedChanged);
            // 
            // lReportChannel
            // 
            this.lReportChannel.AutoSize = true;
            this.lReportChannel.Location = new System.Drawing.Point(8, 95);
            this.lReportChannel.Name = "lReportChannel";
            this.lReportChannel.Text = "Report to:";
            // 
            // cbReportChannel
            // 
            this.cbReportChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbReportChannel.Location = new System.Drawing.Point(80, 92);
            this.cbReportChannel.Name = "cbReportChannel";
            this.cbReportChannel.Size = new System.Drawing.Size(90, 21);
            this.cbReportChannel.TabIndex = 9;
            // 
            // lTellName
            // 
            this.lTellName.AutoSize = true;
            this.lTellName.Location = new System.Drawing.Point(180, 95);
            this.lTellName.Name = "lTellName";
            this.lTellName.Text = "Player:";
            // 
            // tbTellName
            // 
            this.tbTellName.Location = new System.Drawing.Point(225, 92);
            this.tbTellName.Name = "tbTellName";
            this.tbTellName.Size = new System.Drawing.Size(120, 20);
            this.tbTellName.TabIndex = 10;
            // 
            // bReport
            // 
            this.bReport.Location = new System.Drawing.Point(355, 90);
            this.bReport.Name = "bReport";
            this.bReport.Size = new System.Drawing.Size(110, 23);
            this.bReport.TabIndex = 11;
            this.bReport.Text = "In-game report";
            this.bReport.Click += new System.EventHandler(this.bReport_Click);
            // 
            // tcMain
            // 
            this.tcMain.Controls.Add(this.tpTopList);
            this.tcMain.Controls.Add(this.tpParty);
            this.tcMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcMain.Name = "tcMain";
            this.tcMain.TabIndex = 2;
            // 
            // tpTopList
            // 
            this.tpTopList.Controls.Add(this.lbTopList);
            this.tpTopList.Name = "tpTopList";
            this.tpTopList.Text = "Top list";
            // 
            // lbTopList
            // 
            this.lbTopList.AutoResize = true;
            this.lbTopList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbTopList.MatchEntryStyle = Conan_Stats.MatchEntryStyle.FirstLetterInsensitive;
            this.lbTopList.Name = "lbTopList";
            this.lbTopList.TabIndex = 0;
            this.lbTopList.DoubleClick += new System.EventHandler(this.lbTopList_DoubleClick);
            // 
            // tpParty
            // 
            this.tpParty.Controls.Add(this.lvParty);
            this.tpParty.Name = "tpParty";
            this.tpParty.Text = "Party";
            // 
            // lvParty
            // 
            this.lvParty.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chName,
            this.chClass,
            this.chTimeInCombat});
            this.lvParty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvParty.FullRowSelect = true;
            this.lvParty.Name = "lvParty";
            this.lvParty.TabIndex = 0;
            this.lvParty.View = System.Windows.Forms.View.Details;
            // 
            // chName
            // 
            this.chName.Text = "Name";
            this.chName.Width = 150;
            // 
            // chClass
            // 
            this.chClass.Text = "Class";
            this.chClass.Width = 150;
            // 
            // chTimeInCombat
            // 
            this.chTimeInCombat.Text = "Time in combat";
            this.chTimeInCombat.Width = 100;
            // 
            // ssMain
            // 
            this.ssMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lStatus});
            this.ssMain.Name = "ssMain";
            this.ssMain.TabIndex = 3;
            // 
            // lStatus
            // 
            this.lStatus.Name = "lStatus";
            this.lStatus.Text = "Open a combat log to begin";
            // 
            // tLive
            // 
            this.tLive.Interval = 1000;
            this.tLive.Tick += new System.EventHandler(this.tLive_Tick);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(760, 520);
            this.Controls.Add(this.tcMain);
            this.Controls.Add(this.pSettings);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.msMain);
            this.MainMenuStrip = this.msMain;
            this.Name = "MainWindow";
            this.Text = "Conan Stats";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainWindow_FormClosing);
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.msMain.ResumeLayout(false);
            this.msMain.PerformLayout();
            this.pSettings.ResumeLayout(false);
            this.pSettings.PerformLayout();
            this.tcMain.ResumeLayout(false);
            this.tpTopList.ResumeLayout(false);
            this.tpParty.ResumeLayout(false);
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip msMain;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem miniWindowToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem liveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem failedLinesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sendBadLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem publishLogsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.Panel pSettings;
        private System.Windows.Forms.Label lCharName;
        private System.Windows.Forms.TextBox tbCharName;
        private System.Windows.Forms.CheckBox cbPartyFilter;
        private System.Windows.Forms.CheckBox cbHidePlayerPets;
        private System.Windows.Forms.CheckBox cbRemoveNonePartyLogItem;
        private System.Windows.Forms.CheckBox cbTimeFilter;
        private System.Windows.Forms.DateTimePicker dtpFilterStart;
        private System.Windows.Forms.Label lFilterAnd;
        private System.Windows.Forms.DateTimePicker dtpFilterEnd;
        private System.Windows.Forms.Label lEncounter;
        private System.Windows.Forms.ComboBox cbEncounters;
        private System.Windows.Forms.Label lStatType;
        private System.Windows.Forms.ComboBox cbStatType;
        private System.Windows.Forms.Label lReportChannel;
        private System.Windows.Forms.ComboBox cbReportChannel;
        private System.Windows.Forms.Label lTellName;
        private System.Windows.Forms.TextBox tbTellName;
        private System.Windows.Forms.Button bReport;
        private System.Windows.Forms.TabControl tcMain;
        private System.Windows.Forms.TabPage tpTopList;
        private IconColumnListBox lbTopList;
        private System.Windows.Forms.TabPage tpParty;
        private System.Windows.Forms.ListView lvParty;
        private System.Windows.Forms.ColumnHeader chName;
        private System.Windows.Forms.ColumnHeader chClass;
        private System.Windows.Forms.ColumnHeader chTimeInCombat;
        private System.Windows.Forms.StatusStrip ssMain;
        private System.Windows.Forms.ToolStripStatusLabel lStatus;
        private System.Windows.Forms.Timer tLive;
    }
}
