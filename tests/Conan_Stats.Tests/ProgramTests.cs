/*
 * Drives the main window end to end against the fight log. OpenFight resets the shared static
 * data, points the start-up update check at an unused local port, sets the filter checkboxes and
 * opens the log while a Ui helper answers each SetEntityType dialog. The tests then read what the
 * window built: the parser's global lists, the top list's DataTable, the encounter combo box, an
 * entity's breakdown tab and the party list view. Parser and static data are static fields, so
 * each test starts from OpenFight or ResetStaticData, and the assembly runs its tests one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AoCLogParser;
using Xunit;
using static AoCLogParser.AoCConstants;

namespace Conan_Stats.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Answers SetEntityType as its buttons do: Grimlock is an NPC, Thalia a human.
        /// </summary>
        static bool AnswerEntityTypes(Form OpenForm)
        {
            // Any other open form, the main window included, is left alone.
            if (!(OpenForm is SetEntityType))
                return false;
            string Name = Ui.Find<TextBox>(OpenForm, "tbEntityName").Text;
            // A name other than the two known ones gets bSkip. That keeps OpenLogs moving instead
            // of leaving the dialog open until Ui closes every form after 30 seconds.
            Ui.Find<Button>(OpenForm, Name == "Grimlock" ? "bNPC" : Name == "Thalia" ? "bHuman" : "bSkip").PerformClick();
            return true;
        }

        /// <summary>
        /// Returns a shown MainWindow that has already parsed the fight log with Hero as the
        /// character. The caller disposes it; ToolTests builds on it as well.
        /// </summary>
        internal static MainWindow OpenFight()
        {
            // Clearing the entity and ability lists first lets each test see the same indices, for
            // example Hero as entity 0.
            TestLogs.ResetStaticData();
            // The update check at start finds no site here.
            Properties.Settings.Default["UpdateURLs"] = "http://127.0.0.1:" + DataTransferTests.FreePort() + "/ConanStatsVersion.txt";
            MainWindow Window = new MainWindow();
            Window.Show();
            Ui.Find<TextBox>(Window, "tbCharName").Text = "Hero";
            // The checkboxes are set before the log is opened, so the parse and the first top list
            // already use them: no time filter, non-party lines dropped, party filter on, pets
            // shown.
            Ui.Find<CheckBox>(Window, "cbTimeFilter").Checked = false;
            Ui.Find<CheckBox>(Window, "cbRemoveNonePartyLogItem").Checked = true;
            Ui.Find<CheckBox>(Window, "cbPartyFilter").Checked = true;
            Ui.Find<CheckBox>(Window, "cbHidePlayerPets").Checked = false;
            // The helper lives only while OpenLogs runs, because the entity dialogs open as modal
            // forms from inside that call. Disposing it stops its timer.
            using (new Ui(AnswerEntityTypes))
            {
                Window.OpenLogs(new string[] { TestLogs.PathOf(TestLogs.Fight) });
            }
            return Window;
        }

        internal static string[] TopList(MainWindow Window)
        {
            DataTable Table = (DataTable)Ui.Find<IconColumnListBox>(Window, "lbTopList").DataSource;
            // Joins columns 1 to 3 of each row with spaces, giving strings such as "Hero 4,387
            // 77.41%". Column 0 is left out.
            return Table.Rows.Cast<DataRow>().Select(Row => Row[1] + " " + Row[2] + " " + Row[3]).ToArray();
        }

        [Fact]
        public void OpeningALogAsksForTheUnknownEntities()
        {
            using (MainWindow Window = OpenFight())
            {
                Parser LogParser = MainWindow.gAoCLogParser;
                Assert.Equal(16, LogParser.FullLogList.Count);
                Assert.Equal(eEntityType.NPC, LogParser.FullLogList[5].AttackerType);
                Assert.Equal("Grimlock", AoCStaticData.GetEntityName(LogParser.FullLogList[5].AttackerIndex, eEntityType.NPC));
                Assert.Equal(eEntityType.Human, LogParser.FullLogList[13].AttackerType);
                Assert.Equal("PVP 3", LogParser.EventsList[2].EventName);
                // The status text gathers the reading counts of the whole open, including the
                // lines the party filter removed.
                Assert.Equal("Lines read: 21, failed: 1, skipped: 1, filtered: 0 by time and 2 by party, size: 962 Bytes",
                    Ui.Find<StatusStrip>(Window, "ssMain").Items["lStatus"].Text);
            }
        }

        [Fact]
        public void TopListFollowsTheFiltersAndTheEncounter()
        {
            using (MainWindow Window = OpenFight())
            {
                // The shares are cut to two decimals, not rounded. The total is 4,387 + 1,200 + 80
                // = 5,667, so Mira's 1,200 / 5,667 = 21.175% shows as 21.17%.
                Assert.Equal(new[] { "Hero 4,387 77.41%", "Mira 1,200 21.17%", "Blighted One 80 1.41%" }, TopList(Window));

                Ui.Find<CheckBox>(Window, "cbHidePlayerPets").Checked = true;
                // Hiding pets drops the Blighted One row, but the shares do not change. They are
                // still taken of the 5,667 total that includes the hidden row.
                Assert.Equal(new[] { "Hero 4,387 77.41%", "Mira 1,200 21.17%" }, TopList(Window));

                Ui.Find<CheckBox>(Window, "cbPartyFilter").Checked = false;
                // Without the party filter, entities outside the party appear too and the list has
                // six rows.
                Assert.Equal(7 - 1, TopList(Window).Length);

                Ui.Find<ComboBox>(Window, "cbStatType").SelectedIndex = (int)StatsGenTopX.eStatsTopX.HealingTaken;
                Assert.Equal(new[] { "Hero 950 100%" }, TopList(Window));

                // Only the boss encounter, which Hero's first hit on the boss starts.
                ComboBox Encounters = Ui.Find<ComboBox>(Window, "cbEncounters");
                // Each entry reads name, start time and length as mm:ss, behind a first
                // "Everything" entry.
                Assert.Equal(new[] { "Everything", "Trash 1 - 21:03:10 - 00:08", "Boss Vistrix - 21:05:00 - 00:05", "PVP 3 - 21:07:00 - 00:05" },
                    Encounters.Items.Cast<string>());
                // Index 2 is the boss encounter because "Everything" takes index 0.
                Encounters.SelectedIndex = 2;
                Ui.Find<ComboBox>(Window, "cbStatType").SelectedIndex = (int)StatsGenTopX.eStatsTopX.DamageDone;
                // 900 + 800 + 700 = 2,400. Vistrix's 700 / 2,400 = 29.166% is cut to 29.16%, which
                // shows the shares are truncated.
                Assert.Equal(new[] { "Hero 900 37.5%", "Mira 800 33.33%", "Vistrix 700 29.16%" }, TopList(Window));

                // Read twice, the rows still add up to the total.
                StatsGenTopX Stats = new StatsGenTopX();
                Stats.ParseLogs(MainWindow.gAoCLogParser.FullLogList);
                // The same list is parsed a second time on purpose.
                Stats.ParseLogs(MainWindow.gAoCLogParser.FullLogList);
                Assert.Equal(Stats.TotalValue, Stats.List.Cast<StatsGenTopX.stTopXStats>().Sum(Row => Row.Value));
            }
        }

        [Fact]
        public void DamageStringsGroupTheThousands()
        {
            Assert.Equal("4,387", Utils.GetDamageString(4387));
            Assert.Equal("1,234", Utils.GetDamageString(1234.0));
            // Whole values print without decimals, whether they come as an integer or as a double.
            // A fraction keeps its decimals.
            Assert.Equal("1,234.5", Utils.GetDamageString(1234.5));
        }

        [Fact]
        public void AHealWithADamageTypeIsNoDamage()
        {
            TestLogs.ResetStaticData();
            string Ability = "Divine Vigor";
            stLogItem Heal = new stLogItem();
            Heal.AttackerType = Heal.VictimType = eEntityType.Human;
            Heal.VictimIndex = 1;
            Heal.ActionType = eActionType.Heal;
            // The ability is looked up by name together with its hash, as the parser stores
            // abilities.
            Heal.ActionIndex = AoCStaticData.GetAbilityIndex(ref Ability, Ability.GetHashCode());
            Heal.ActionValue = 300;
            // The damage type is set on a Heal action, so the test shows the action type decides
            // whether the value counts as damage.
            Heal.DamageType = eDamageType.Holy;
            List<stLogItem> Logs = new List<stLogItem> { Heal };

            // The stats are built for "Mira" at human index 0. The heal's attacker index is left
            // at its default of 0, so the heal is hers.
            using (StatsGenEntity Stats = new StatsGenEntity("Mira", eEntityType.Human, 0, ref Logs))
            {
                Assert.Equal(0, Stats.TotalDmg);
                Assert.Equal(300, Stats.TotalHeal);
            }
        }

        [Fact]
        public void BreakdownOfAnEntityOpensInAClosableTab()
        {
            using (MainWindow Window = OpenFight())
            {
                // Entity 0 is Hero, the character set in OpenFight.
                TabTextExt Tab = Window.OpenEntityTab(0);

                Assert.Equal("Hero", Tab.Text);
                Assert.Same(Tab, Ui.Find<TabControl>(Window, "tcMain").SelectedTab);
                string[] Lines = Tab.Controls.OfType<TextBox>().Single().Lines;
                // Time in combat is 16 s, so the DPS is 4,387 / 16 = 274.1875, shown as 274.18.
                // Deceit's 2,987 is its 600 hit plus its 2,387 crit.
                Assert.Equal(new[] {
                        "Damage done: 4,387",
                        "Damage taken: 1,320",
                        "Healing done: 0",
                        "Healing taken: 950",
                        "Time in combat: 00:16",
                        "Damage per second: 274.18",
                        "Melee: 0 in 0 (0 crits), highest hit 0, highest crit 0",
                        "Defence: 1 parries, 0 blocks, 0 dodges, 0 misses",
                        "",
                        "Attacks:",
                        "Deceit: 2,987 in 2 (1 crits), highest hit 600, highest crit 2,387",
                        "Sever IV: 1,400 in 2 (0 crits), highest hit 900, highest crit 0",
                        "",
                        "Heals:",
                        "",
                        "Damage types:",
                        "Unholy: 2,987 in 2 (1 crits), highest hit 600, highest crit 2,387",
                        "Slashing: 1,400 in 2 (0 crits), highest hit 900, highest crit 0" },
                    Lines);

                // The tab's only button closes it, and closing disposes the tab page.
                Tab.Controls.OfType<Button>().Single().PerformClick();
                Assert.True(Tab.IsDisposed);
            }
        }

        [Fact]
        public void PartyShowsEachMemberWithClassAndTimeInCombat()
        {
            using (MainWindow Window = OpenFight())
            {
                ListView Party = Ui.Find<ListView>(Window, "lvParty");
                // Each row joins its sub-items: name, class and time in combat.
                Assert.Equal(new[] { "Hero Barbarian 00:16", "Mira Priest Of Mitra 00:00" },
                    Party.Items.Cast<ListViewItem>().Select(Item => string.Join(" ", Item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(Sub => Sub.Text))));
            }
        }
    }
}
