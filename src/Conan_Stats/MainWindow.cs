/*
 * Keeps one shared parser in a static field, replaces it each time logs are opened or live
 * watching starts, and builds every view from what that parser holds. Opening runs a fixed
 * sequence: parse each file, resolve complex names, ask the user about unknown entities, run the
 * party and ability checks, optionally filter non-party items, generate encounters, and only then
 * redraw. ShowLogs refills the encounter list, and resetting its selection fires ShowTopList.
 * ShowTopList rebuilds the top list rows and every open breakdown tab for the logs now chosen. A
 * timer polls the live parser and redraws only when its last-update time moves; settings are read
 * once by the static constructor and written back when the window closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AoCLogParser;
using HttpDownload;
using SolreRen.AutomaticUpdateChecker;
using static AoCLogParser.AoCConstants;

namespace Conan_Stats
{
    /// <summary>
    /// The program's window. It holds the parser that every other window reads, opens the logs,
    /// and shows the top list, the breakdowns, the party and the encounters.
    /// </summary>
    public partial class MainWindow : Form
    {
        /// <summary>
        /// The parser of the logs opened last, shared by the whole program. Each opening makes a
        /// new one.
        /// </summary>
        public static AoCLogParser.Parser gAoCLogParser;
        /// <summary>
        /// Full path of the settings file under the user's application data folder, set once by the
        /// static constructor and used again by FormClosing.
        /// </summary>
        private static string gDataFileName;

        /// <summary>
        /// Rows behind the top list as returned by MiniWindow.FillTopXList; OpenEntityTab indexes
        /// it with the list box's selected index, so its order is taken to match the list box
        /// items.
        /// </summary>
        private ArrayList gTopListRows;
        /// <summary>
        /// The parser's RealTimeLastUpdate as of the last redraw; tLive_Tick compares against it to
        /// skip redraws when nothing new was read.
        /// </summary>
        private DateTime gLastLiveUpdate;
        /// <summary>
        /// Kept in a field so OnUpdateCheckDone can read its UpdateInformation and
        /// CurrentVersionNumber when the answer arrives.
        /// </summary>
        private WebUpdateCheck gUpdateCheck;

        /// <summary>
        /// The static data is built, and the data file read, once for the whole run.
        /// </summary>
        static MainWindow()
        {
            // Runs first, so the hashed lists exist before the first parser is made below.
            AoCStaticData.BuildHashedLists();

            string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ConanStats");
            // CreateDirectory leaves an existing folder as it is, so it only creates the folder on
            // the first run and WriteFile later has somewhere to write.
            Directory.CreateDirectory(DataFolder);
            gDataFileName = Path.Combine(DataFolder, "AppData.xml");
            // Read before the parser is made, so the character name below comes from the file.
            AppData.ReadFile(gDataFileName);

            // A parser exists from the start, so the constructor's ShowLogs and the other windows
            // can read it before any log is opened.
            gAoCLogParser = new AoCLogParser.Parser();
            gAoCLogParser.CurrentCharName = AppData.Settings.CharactarName;
        }

        public MainWindow()
        {
            InitializeComponent();
            gTopListRows = new ArrayList();

            // The items are the enum's names in declaration order, which is what lets
            // bReport_Click cast SelectedIndex straight back to eReportChannel.
            cbReportChannel.Items.AddRange(Enum.GetNames(typeof(GenerateIngameReport.eReportChannel)));
            cbReportChannel.SelectedIndex = 0;

            tbCharName.Text = AppData.Settings.CharactarName;
            cbPartyFilter.Checked = AppData.Settings.PartyFilter;
            cbHidePlayerPets.Checked = AppData.Settings.HidePlayerPets;
            cbRemoveNonePartyLogItem.Checked = AppData.Settings.RemoveNonePartyLogItem;
            // The stat type box's index is cast to eStatsTopX in ShowTopList and bReport_Click, so
            // its items must stay in the enum's order.
            cbStatType.SelectedIndex = (int)StatsGenTopX.eStatsTopX.DamageDone;
            // Shows the empty parser's figures and the "Everything" entry, which also fills the
            // (empty) top list.
            ShowLogs();
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
            // The update check answers from another thread, so it starts once the window has a
            // handle to Invoke on.
            gUpdateCheck = new WebUpdateCheck();
            // The running version is taken from a throwaway AboutBox, the same source the about
            // dialog shows.
            gUpdateCheck.CurrentVersionNumber = new AboutBox().AssemblyVersion;
            // The setting holds all URLs separated by ';'; empty pieces are dropped, so "a;b;"
            // gives two URLs.
            gUpdateCheck.UpdateURLs = Properties.Settings.Default.UpdateURLs.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            gUpdateCheck.cbDoneWithCheck = new WebUpdateCheck.DoneWithCheck(OnUpdateCheckDone);
            gUpdateCheck.StartUpdateCheck();
        }

        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stopped before the settings are saved, so no tick reads the parser while the window
            // closes.
            StopLiveWatching();

            AppData.Settings.CharactarName = tbCharName.Text;
            AppData.Settings.PartyFilter = cbPartyFilter.Checked;
            AppData.Settings.HidePlayerPets = cbHidePlayerPets.Checked;
            AppData.Settings.RemoveNonePartyLogItem = cbRemoveNonePartyLogItem.Checked;
            // The settings are written only here, so changes reach the file only when the window
            // closes.
            AppData.WriteFile(gDataFileName);
        }

        #region Opening logs
        /// <summary>
        /// Parses the logs into a new parser, asks for the entities that stay unknown, and finds
        /// the party and the encounters.
        /// </summary>
        internal void OpenLogs(string[] FileNames)
        {
            // Live watching ends because NewParser stops it, so the menu check is cleared to
            // match.
            liveToolStripMenuItem.Checked = false;
            // The old parser is dropped, so opening the same files twice does not count their
            // lines twice.
            NewParser();

            Cursor = Cursors.WaitCursor;
            foreach (string FileName in FileNames)
            {
                // Every chosen file is parsed into the same parser, one after another.
                gAoCLogParser.ParseLog(FileName);
            }
            gAoCLogParser.DoComplexNameChecks();
            Cursor = Cursors.Default;

            // The answers move entities into the human or NPC lists, so this comes before the
            // party, ability and encounter steps that follow.
            AskUnkownEntityTypes();

            gAoCLogParser.DoPartyMemberChecks();
            gAoCLogParser.DoAbilityTypeCheck();
            // The checkbox is read only at opening; changing it later has no effect until logs are
            // opened again.
            if (cbRemoveNonePartyLogItem.Checked)
            {
                gAoCLogParser.FilterNonePartyEntities();
            }
            // Encounters are built last, from the log items left after the optional filter.
            gAoCLogParser.DoEncounterGeneration();

            ShowLogs();
        }

        private void NewParser()
        {
            StopLiveWatching();
            gAoCLogParser = new AoCLogParser.Parser();
            gAoCLogParser.CurrentCharName = tbCharName.Text;
            // The time filter is set before any parsing and read from the controls only here, so
            // changing it affects the next opening, not the logs shown.
            if (cbTimeFilter.Checked)
            {
                gAoCLogParser.SetLogFilterInformation(dtpFilterStart.Value, dtpFilterEnd.Value);
            }
        }

        /// <summary>
        /// The user says which of the entities still unknown are humans and which are NPCs; each
        /// answer moves the entity and its log items to that list.
        /// </summary>
        private void AskUnkownEntityTypes()
        {
            ArrayList UnkownEntities = new ArrayList();
            // The unknown list is static and kept across openings, so only entries still typed
            // Unkown are gathered; ones answered earlier are skipped.
            for (int i = 0; i < AoCStaticData.GetUnkownListSize(); i++)
            {
                stEntityFullName Entity = AoCStaticData.GetUnkownEnt(i);
                if (Entity.EntityType == eEntityType.Unkown)
                    UnkownEntities.Add(Entity);
            }

            // With nothing unknown no dialog is shown.
            if (UnkownEntities.Count == 0)
                return;

            using (SetEntityType EntityTypeForm = new SetEntityType())
            {
                EntityTypeForm.SetUnkownEntityList(UnkownEntities);
                // The loop below reads each item's type as left by the dialog; items still Unkown
                // match neither branch and stay in the unknown list.
                EntityTypeForm.ShowDialog(this);
            }

            foreach (stEntityFullName Entity in UnkownEntities)
            {
                string Name = Entity.Name;
                // The entity's current index in the unknown list, which ReplaceUnkownEntityType
                // takes together with the new index to repoint its log items.
                int OldIndex = AoCStaticData.GetUnkownIndex(ref Name, Entity.NameHash, false);

                if (Entity.EntityType == eEntityType.Human)
                {
                    int NewIndex = AoCStaticData.GetHumanIndex(ref Name, Entity.NameHash, true);
                    gAoCLogParser.ReplaceUnkownEntityType(OldIndex, NewIndex, eEntityType.Human);
                }
                else if (Entity.EntityType == eEntityType.NPC)
                {
                    // A new NPC can be stored as a boss or a pet, by its name.
                    int NewIndex = AoCStaticData.GetNPCIndex(ref Name, Entity.NameHash, true);
                    gAoCLogParser.ReplaceUnkownEntityType(OldIndex, NewIndex, AoCStaticData.GetNPCType(NewIndex));
                }
            }
        }

        private void openLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog LogDialog = new OpenFileDialog())
            {
                // Only files named like CombatLog-*.txt are offered.
                LogDialog.Filter = "Combat logs|CombatLog-*.txt";
                LogDialog.Multiselect = true;

                string GameFolder = new AoCFolderFinder().GetFolderName();
                // An empty name means the game folder was not found; the dialog then opens at its
                // default folder.
                if (GameFolder.Length > 0)
                    LogDialog.InitialDirectory = GameFolder;

                // Cancelling leaves the current parser and views as they were.
                if (LogDialog.ShowDialog(this) == DialogResult.OK)
                    OpenLogs(LogDialog.FileNames);
            }
        }
        #endregion

        #region Showing the logs
        /// <summary>
        /// Shows the reading figures, the encounters, the top list, the open breakdowns and the
        /// party of the parser.
        /// </summary>
        private void ShowLogs()
        {
            Parser.stLogReadingStats Stats = gAoCLogParser.LogReadingStats;
            // The current lines are added only while watching live; for example 1000 total and 250
            // current show 1250 while watching and 1000 otherwise.
            int LinesRead = Stats.LinesReadTotal + (gAoCLogParser.IsMonitoringFileRealTime ? Stats.LinesRead : 0);
            lStatus.Text = "Lines read: " + LinesRead + ", failed: " + Stats.LinesFailed + ", skipped: " + Stats.LinesSkipped +
                ", filtered: " + Stats.LinesSkippedDueToDate + " by time and " + Stats.LinesFilteredDueToPartyRule + " by party" +
                ", size: " + Utils.GetDataSizeString(Stats.TotalSize);

            // The encounter chosen stays chosen while it still exists.
            int Chosen = cbEncounters.SelectedIndex;
            // BeginUpdate and EndUpdate make the box redraw once instead of once per encounter.
            cbEncounters.BeginUpdate();
            cbEncounters.Items.Clear();
            cbEncounters.Items.Add("Everything");
            foreach (stEvents Event in gAoCLogParser.EventsList)
            {
                cbEncounters.Items.Add(Event.EventName + " - " + Event.StartTime.ToString("HH:mm:ss") + " - " +
                    Utils.GetTimeSpanString(Event.EndTime - Event.StartTime));
            }
            cbEncounters.EndUpdate();
            // Setting the index shows the top list.
            cbEncounters.SelectedIndex = -1;
            // Setting -1 first makes the next assignment always a change, so SelectedIndexChanged
            // fires and the top list is rebuilt even for the same index. A choice of 0 or beyond
            // the new list falls back to "Everything": with Chosen 3 and two encounters there are
            // three items, so it becomes 0.
            cbEncounters.SelectedIndex = (Chosen > 0 && Chosen < cbEncounters.Items.Count) ? Chosen : 0;

            // Sorted in a copy, so the parser's own party list keeps its order.
            ArrayList PartyMembers = new ArrayList(gAoCLogParser.PartyMembers);
            PartyMembers.Sort(new PartyNameCompare());
            lvParty.Items.Clear();
            foreach (stPartyMember Member in PartyMembers)
            {
                // An encounter of -1 asks for the time in combat over all the logs, as
                // AddEntityTab does for "Everything".
                lvParty.Items.Add(new ListViewItem(new string[] { Member.Name, AoCStaticData.GetClassName(Member.Class),
                    Utils.GetTimeSpanString(gAoCLogParser.GetTimeInCombat(Member.EntIndex, eEntityType.Human, -1)) }));
            }
        }

        /// <summary>
        /// The logs of the encounter chosen, or all of them.
        /// </summary>
        private List<stLogItem> GetChosenLogs()
        {
            // Index 0 ("Everything") and -1 (nothing chosen) both give the full list; other
            // indexes are one past their encounter because of that first item.
            if (cbEncounters.SelectedIndex <= 0)
                return gAoCLogParser.FullLogList;
            return gAoCLogParser.GetList(cbEncounters.SelectedIndex - 1);
        }

        internal void ShowTopList()
        {
            // ShowLogs briefly sets -1; returning here keeps the list from being filled twice per
            // redraw.
            if (cbEncounters.SelectedIndex < 0)
                return;

            // The returned rows replace the old ones, so a later double-click indexes the list now
            // shown.
            gTopListRows = MiniWindow.FillTopXList(lbTopList, GetChosenLogs(), (StatsGenTopX.eStatsTopX)cbStatType.SelectedIndex,
                cbPartyFilter.Checked, cbHidePlayerPets.Checked);

            // Open breakdowns are made anew for the logs now chosen.
            foreach (TabPage Tab in new ArrayList(tcMain.TabPages))
            {
                // Only breakdown tabs carry a stTopXStats in Tag, so the failed-lines tab is left
                // alone; the loop runs over a copy because tabs are removed and added inside it.
                if (Tab.Tag is StatsGenTopX.stTopXStats)
                {
                    bool WasSelected = (tcMain.SelectedTab == Tab);
                    // Disposing takes the old tab out of the control; its replacement goes to the
                    // end of the tabs and is selected only if the old one was.
                    Tab.Dispose();
                    TabTextExt NewTab = AddEntityTab((StatsGenTopX.stTopXStats)Tab.Tag);
                    if (WasSelected)
                        tcMain.SelectedTab = NewTab;
                }
            }
        }

        /// <summary>
        /// Opens the breakdown of a row of the top list in a tab of its own.
        /// </summary>
        internal TabTextExt OpenEntityTab(int Row)
        {
            // Row must be a valid index into the rows of the last ShowTopList.
            TabTextExt Tab = AddEntityTab((StatsGenTopX.stTopXStats)gTopListRows[Row]);
            tcMain.SelectedTab = Tab;
            return Tab;
        }

        private TabTextExt AddEntityTab(StatsGenTopX.stTopXStats Entity)
        {
            string Name = AoCStaticData.GetEntityName(Entity.EntIndex, Entity.EntType);
            List<stLogItem> Logs = GetChosenLogs();
            // The encounter's ID is looked up with the same one-step shift as GetChosenLogs, and
            // -1 asks for the time over all logs.
            int EncounterID = (cbEncounters.SelectedIndex <= 0) ? -1 : gAoCLogParser.EventsList[cbEncounters.SelectedIndex - 1].EventID;
            TimeSpan TimeInCombat = gAoCLogParser.GetTimeInCombat(Entity.EntIndex, Entity.EntType, EncounterID);

            TabTextExt Tab = new TabTextExt(Name);
            Tab.Tag = Entity;
            tcMain.TabPages.Add(Tab);
            Tab.MakeCloseButton();

            // The figures are read from the chosen logs, and the generator is disposed once every
            // line is written.
            using (StatsGenEntity Stats = new StatsGenEntity(Name, Entity.EntType, Entity.EntIndex, ref Logs))
            {
                Tab.AddLine("Damage done: " + Utils.GetDamageString(Stats.TotalDmg));
                Tab.AddLine("Damage taken: " + Utils.GetDamageString(Stats.TotalDmgTaken));
                Tab.AddLine("Healing done: " + Utils.GetDamageString(Stats.TotalHeal));
                Tab.AddLine("Healing taken: " + Utils.GetDamageString(Stats.TotalHealTaken));
                Tab.AddLine("Time in combat: " + Utils.GetTimeSpanString(TimeInCombat));
                // A zero time in combat shows "0" instead of dividing by zero; 12000 damage over
                // 60 seconds shows 200.
                Tab.AddLine("Damage per second: " + (TimeInCombat.TotalSeconds > 0 ? Utils.GetDamageString(Stats.TotalDmg / TimeInCombat.TotalSeconds) : "0"));
                AddAttackLine(Tab, "Melee", Stats.Melee);
                Tab.AddLine("Defence: " + Stats.DefensiveInformation.Parries + " parries, " + Stats.DefensiveInformation.Blocked + " blocks, " +
                    Stats.DefensiveInformation.Dodge + " dodges, " + Stats.DefensiveInformation.Missed + " misses");

                AddAttackLines(Tab, "Attacks:", Stats.AttacksList);
                AddAttackLines(Tab, "Heals:", Stats.HealList);
                AddAttackLines(Tab, "Damage types:", Stats.DamageTypes);
            }
            return Tab;
        }

        private static void AddAttackLines(TabTextExt Tab, string Heading, ArrayList Rows)
        {
            // A blank line before each heading separates the sections.
            Tab.AddLine("");
            Tab.AddLine(Heading);
            foreach (StatsGenEntity.stAttackInformation Row in Rows)
            {
                AddAttackLine(Tab, Row.Name, Row);
            }
        }

        private static void AddAttackLine(TabTextExt Tab, string Name, StatsGenEntity.stAttackInformation Row)
        {
            // Each row gives total, count, crits and highest hits, e.g. "Slash: 5000 in 20 (4
            // crits), highest hit 400, highest crit 900" as formatted by GetDamageString.
            Tab.AddLine(Name + ": " + Utils.GetDamageString(Row.TotalDmg) + " in " + Row.AttackCount + " (" + Row.Crits + " crits), highest hit " +
                Utils.GetDamageString(Row.HighestHit) + ", highest crit " + Utils.GetDamageString(Row.HighestCritHit));
        }

        private void cbEncounters_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowTopList();
        }

        /// <summary>
        /// The filters are read fresh from the checkboxes on every call, so any change redraws the
        /// top list and the open breakdowns.
        /// </summary>
        private void cbFilter_CheckedChanged(object sender, EventArgs e)
        {
            ShowTopList();
        }

        private void lbTopList_DoubleClick(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and no tab is opened then.
            if (lbTopList.SelectedIndex >= 0)
                OpenEntityTab(lbTopList.SelectedIndex);
        }
        #endregion

        #region Tools
        private void failedLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click adds a new tab, even if one is already open.
            TabTextExt Tab = new TabTextExt("Failed lines");
            tcMain.TabPages.Add(Tab);
            Tab.MakeCloseButton();
            foreach (string Line in gAoCLogParser.FailedLines)
            {
                Tab.AddLine(Line);
            }
            tcMain.SelectedTab = Tab;
        }

        private void sendBadLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (SendBadLogs BadLogs = new SendBadLogs())
            {
                BadLogs.ShowDialog(this);
            }
        }

        private void publishLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (PublishLogs Publish = new PublishLogs())
            {
                Publish.ShowDialog(this);
            }
        }

        private void miniWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown without blocking and owned by this window; it reads the shared parser.
            new MiniWindow().Show(this);
        }

        /// <summary>
        /// Writes the in-game report script of the stat type and channel chosen into the game's
        /// scripts folder.
        /// </summary>
        private void bReport_Click(object sender, EventArgs e)
        {
            string GameFolder = new AoCFolderFinder().GetFolderName();
            // An empty name means the game folder was not found.
            if (GameFolder.Length == 0)
            {
                MessageBox.Show("The game's folder was not found, so there is nowhere to put the report", "In-game report");
                return;
            }
            // Checks the full log even when an encounter is chosen, so any opened log allows a
            // report.
            if (gAoCLogParser.FullLogList.Count == 0)
            {
                MessageBox.Show("Open a combat log first", "In-game report");
                return;
            }

            GenerateIngameReport Report = new GenerateIngameReport(GameFolder);
            Report.PartyFiler = cbPartyFilter.Checked;
            Report.HidePets = cbHidePlayerPets.Checked;
            // The same shift by one as elsewhere: "Everything" at index 0 becomes -1.
            Report.CurrentEncounter = cbEncounters.SelectedIndex - 1;
            Report.TargetPlayerName = tbTellName.Text;
            Report.GenerateReport((StatsGenTopX.eStatsTopX)cbStatType.SelectedIndex, (GenerateIngameReport.eReportChannel)cbReportChannel.SelectedIndex);
            lStatus.Text = "The report is in the game's scripts folder, and its command is on the clipboard";
        }

        private void liveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item's check state decides: unchecked stops watching, checked starts it.
            if (!liveToolStripMenuItem.Checked)
            {
                StopLiveWatching();
                return;
            }

            string GameFolder = new AoCFolderFinder().GetFolderName();
            if (GameFolder.Length == 0)
            {
                // The check is cleared again because watching never started.
                liveToolStripMenuItem.Checked = false;
                MessageBox.Show("The game's folder was not found, so there is no log to watch", "Live watching");
                return;
            }
            StartLiveWatching(GameFolder);
        }

        /// <summary>
        /// Watches the folder's combat logs with a new parser, and shows what it reads.
        /// </summary>
        internal void StartLiveWatching(string Folder)
        {
            // A fresh parser, so logs opened before are dropped from the views.
            NewParser();
            gAoCLogParser.RealTimeStatsUpdate = true;
            gAoCLogParser.RealTimeParseLogs(Folder);
            // Recorded before the first redraw, so the timer redraws only after later updates.
            gLastLiveUpdate = gAoCLogParser.RealTimeLastUpdate;
            ShowLogs();
            tLive.Start();
        }

        internal void StopLiveWatching()
        {
            tLive.Stop();
            // The parser is stopped only if it is watching; this runs for every new parser and on
            // closing, when it may not be.
            if (gAoCLogParser.IsMonitoringFileRealTime)
                gAoCLogParser.StopRealTimeParseLogs();
        }

        private void tLive_Tick(object sender, EventArgs e)
        {
            // Each tick asks the parser to read what was added to the log since the last poll.
            gAoCLogParser.RealTimePokeLog();
            if (gAoCLogParser.RealTimeLastUpdate != gLastLiveUpdate)
            {
                gLastLiveUpdate = gAoCLogParser.RealTimeLastUpdate;
                ShowLogs();
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutBox About = new AboutBox();
            MessageBox.Show(About.AssemblyTitle + Environment.NewLine +
                "Version " + About.AssemblyVersion + Environment.NewLine +
                About.AssemblyDescription + Environment.NewLine + Environment.NewLine +
                About.AssemblyProduct + Environment.NewLine +
                About.AssemblyCopyright + Environment.NewLine +
                About.AssemblyCompany, "About " + About.AssemblyTitle);
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Update check
        /// <summary>
        /// Opens the update form for a newer version, unless the user chose to ignore it.
        /// </summary>
        private void OnUpdateCheckDone(WebUpdateCheck.UpdateCheckDone Status)
        {
            // The answer can come from the check's own thread, so the call is queued onto the
            // window's thread with the same status and this call returns.
            if (InvokeRequired)
            {
                BeginInvoke(new WebUpdateCheck.DoneWithCheck(OnUpdateCheckDone), new object[] { Status });
                return;
            }

            // Only a new program or beta program opens the form; every other status ends here.
            if (Status != WebUpdateCheck.UpdateCheckDone.NewExeUpdate && Status != WebUpdateCheck.UpdateCheckDone.NewBetaExeUpdate)
                return;

            WebTextFileParser UpdateInformation = gUpdateCheck.UpdateInformation;
            string NewVersion = UpdateInformation.GetItemString(Status == WebUpdateCheck.UpdateCheckDone.NewExeUpdate ? "Program Version" : "Beta Program Version");

            // UpdateForm's "Ignore version" writes the version first in this file.
            string IgnoreFile = Application.CommonAppDataPath + "\\VersionIgnore.txt";
            // The version must be followed by a space at the very start of the file: "2.1" is
            // ignored by a file starting "2.1 " but not by one starting "2.10 ".
            if (File.Exists(IgnoreFile) && File.ReadAllText(IgnoreFile).StartsWith(NewVersion + " "))
                return;

            using (UpdateForm Update = new UpdateForm())
            {
                Update.SetVersionNumbers(gUpdateCheck.CurrentVersionNumber, NewVersion);
                Update.SetInformationURL(UpdateInformation.GetItemString("Information URL"));
                Update.AddUpdateDownloadMirror(UpdateInformation.GetItemString("Download URL"));
                // Shown as a modal dialog over the main window.
                Update.ShowDialog(this);
            }
        }
        #endregion
    }
}
