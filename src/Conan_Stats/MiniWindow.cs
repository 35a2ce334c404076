/*
 * Shows a small window that ranks entities by one chosen statistic: damage done or taken, healing
 * done or taken, or deaths. Both showing the window and choosing an item from the Sort method menu
 * call FullReshowStats. It reads the shared parser on MainWindow, picks either the whole log or
 * one encounter's events, and passes them through GenerateTopXStats to the static FillTopXList.
 * FillTopXList runs StatsGenTopX over those events and binds a four-column table of icon, name,
 * value and percentage to the list box. The chosen statistic and the filter flags are kept in
 * fields, so every rebuild uses the latest menu choice.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Generic;


namespace Conan_Stats
{
    public partial class MiniWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Dispose in the designer part disposes this only when it is not null, and
        /// InitializeComponent does not assign it.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set by the menu handlers and read on every rebuild, so a menu click changes which column
        /// of stats is ranked.
        /// </summary>
        private StatsGenTopX.eStatsTopX gCurrentDmgMode;

        private bool gPartyMembersOnly;
        private bool gHideHumanPets;
        /// <summary>
        /// The constructor sets this to -1, which FullReshowStats takes to mean the whole log
        /// rather than one encounter.
        /// </summary>
        private int gCurrentEncounterID;

        private System.Windows.Forms.MenuStrip msTop;
        private System.Windows.Forms.ToolStripMenuItem sortMethodToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem damageTakenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem damageDoneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem healingDoneToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem healingTakenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deathToolStripMenuItem;
        private IconColumnListBox lbEntities;
        private System.Windows.Forms.StatusStrip ssBottom;

        public MiniWindow()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Stats are built when the window is first displayed, not in the constructor.
            Shown += new System.EventHandler(this.MiniWindow_Shown);

            gCurrentDmgMode = StatsGenTopX.eStatsTopX.DamageDone;
            gPartyMembersOnly = true;
            gHideHumanPets = true;
            gCurrentEncounterID = -1;
            // Set after InitializeComponent, which assigns false to this same property, so the
            // later value wins.
            lbEntities.AutoResize = true;
        }

        private void MiniWindow_Shown(object sender, EventArgs e)
        {
            FullReshowStats();
        }

        private void FullReshowStats()
        {
            // With no parsed lines the method returns at once and the list keeps whatever it
            // already showed.
            if (MainWindow.gAoCLogParser.FullLogList.Count == 0)
                return;

            if (gCurrentEncounterID == -1)
                GenerateTopXStats(MainWindow.gAoCLogParser.FullLogList);
            else
            {
                System.Collections.Generic.List<AoCLogParser.AoCConstants.stLogItem> EventLogList;
                
                EventLogList = MainWindow.gAoCLogParser.GetList(gCurrentEncounterID);
                GenerateTopXStats(EventLogList);
                // The rows have already been built from this list, so it can be emptied once
                // FillTopXList returns.
                EventLogList.Clear();
                EventLogList = null;
            }
        }

        private void GenerateTopXStats(System.Collections.Generic.List<AoCLogParser.AoCConstants.stLogItem> EventList)
        {
            // The list of shown rows that FillTopXList returns is not used by this window.
            FillTopXList(lbEntities, EventList, gCurrentDmgMode, gPartyMembersOnly, gHideHumanPets);
        }

        /// <summary>
        /// Rebuilds the list box from scratch each time. The data source is detached first so the
        /// list does not refresh while the new table is being built. The main window fills its top
        /// list here too; the rows shown are given back in their order.
        /// </summary>
        internal static ArrayList FillTopXList(IconColumnListBox lbEntities, List<AoCLogParser.AoCConstants.stLogItem> EventList,
            StatsGenTopX.eStatsTopX DmgMode, bool PartyMembersOnly, bool HideHumanPets)
        {
            ArrayList ShownStats = new ArrayList();
            StatsGenTopX StatsHelper = new StatsGenTopX();
            StatsHelper.StatsType = DmgMode;
            StatsHelper.PartyFilter = PartyMembersOnly;
            StatsHelper.PartyList = MainWindow.gAoCLogParser.PartyMembers;
            // The helper's mode, party filter and party list are all assigned before the events
            // are parsed.
            StatsHelper.ParseLogs(EventList);

            lbEntities.SuspendLayout();
            lbEntities.DataSource = null;

            // Create the backing data source
            DataTable TheTable = new DataTable();
            TheTable.Columns.Add("Icon");
            TheTable.Columns.Add("Text");
            TheTable.Columns.Add("Value");
            TheTable.Columns.Add("Percentages");
            // Without this the Icon column would hold strings; it takes the base type of the
            // resource image's runtime type (Image for a Bitmap), so it can store icons.
            TheTable.Columns[0].DataType = Conan_Stats.Properties.Resources.Assassin.GetType().BaseType;

            for (int i = 0; i < StatsHelper.List.Count; i++)
            {
                StatsGenTopX.stTopXStats PlayerStats = (StatsGenTopX.stTopXStats)StatsHelper.List[i];
               
                // Skipped pets leave no row and no entry in ShownStats, and this loop does not
                // subtract them from TotalValue.
                if (HideHumanPets && (PlayerStats.EntType == AoCLogParser.AoCConstants.eEntityType.HumanPet))
                    continue;

                string entityName = AoCLogParser.AoCStaticData.GetEntityName(PlayerStats.EntIndex, PlayerStats.EntType);
                // For example, a Value of 2500 with a TotalValue of 10000 gives 25 before
                // formatting.
                double PlayerPercent = (((double)PlayerStats.Value / StatsHelper.TotalValue) * 100);
                
                Bitmap PlayerIcon;
                if (PlayerStats.EntType == AoCLogParser.AoCConstants.eEntityType.Human)
                    PlayerIcon = Utils.GetClassIcon(PlayerStats.Class);
                else
                    PlayerIcon = Utils.GetNPCIcon(PlayerStats.EntType);
                
                // The values must stay in the same order as the columns: Icon, Text, Value,
                // Percentages.
                Object[] NewItem = new Object[] 
                { 
                    PlayerIcon,
                    entityName, 
                    Utils.GetDamageString(PlayerStats.Value),
                    Utils.GetDoubleString(PlayerPercent) + "%",
                };
                TheTable.Rows.Add(NewItem);
                // Kept in step with the table, so entry i of the returned list describes row i of
                // the list box.
                ShownStats.Add(PlayerStats);
            }

            lbEntities.ColumnWidths[0] = 16;
            lbEntities.ColumnWidths[1] = 75;
            lbEntities.ColumnWidths[2] = 50;
            lbEntities.ColumnWidths[3] = 100;
            // The new table is bound only after all rows are added and the column widths are set.
            lbEntities.DataSource = TheTable;
            lbEntities.ResumeLayout();
            return ShownStats;
        }

        /// <summary>
        /// Each menu handler sets only the statistic and then rebuilds the whole list.
        /// </summary>
        private void damageDoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gCurrentDmgMode = StatsGenTopX.eStatsTopX.DamageDone;
            FullReshowStats();
        }

        private void damageTakenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gCurrentDmgMode = StatsGenTopX.eStatsTopX.DamageTaken;
            FullReshowStats();
        }

        private void healingDoneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gCurrentDmgMode = StatsGenTopX.eStatsTopX.HealingDone;
            FullReshowStats();
        }

        private void healingTakenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gCurrentDmgMode = StatsGenTopX.eStatsTopX.HealingTaken;
            FullReshowStats();
        }

        private void deathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            gCurrentDmgMode = StatsGenTopX.eStatsTopX.Deaths;
            FullReshowStats();
        }
    }
}
