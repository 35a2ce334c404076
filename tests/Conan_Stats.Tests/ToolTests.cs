using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Conan_Stats.Tests
{
    /// <summary>
    /// The tools of the main window: failed lines, the mini window, the in-game report, publishing,
    /// live watching and the about box.
    /// </summary>
    public class ToolTests
    {
        static StatsServer.StatsServer StartStatsServer(string BadLogsFile, string EventsFolder)
        {
            // The arguments are the server's version string, the file that receives bad lines, the
            // folder for published events and a base URL for them.
            StatsServer.StatsServer Server = new StatsServer.StatsServer("1.0.0.0", BadLogsFile, EventsFolder, "http://127.0.0.1:8000/events/");
            // The account carries the user name and password that the publish test types into its
            // form.
            Server.AddAccount("Hero:secret:Lions");
            // The port is fixed, so each test stops the server in a finally block to free it for
            // the next one.
            Server.Start("127.0.0.1", 4800);
            return Server;
        }

        static string NewFolder()
        {
            // A GUID-named folder keeps the files of one run apart from any other.
            string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Folder);
            return Folder;
        }

        [Fact]
        public void FailedLinesAreShownAndSentToTheStatsServer()
        {
            string BadLogsFile = Path.Combine(NewFolder(), "BadLogs.txt");
            StatsServer.StatsServer Server = StartStatsServer(BadLogsFile, NewFolder());
            // Points the client's bad-logs upload at the local server started above.
            Properties.Settings.Default["BadLogsServerIP"] = "127.0.0.1";
            try
            {
                using (MainWindow Window = ProgramTests.OpenFight())
                using (Ui Answers = new Ui(OpenForm => false))
                {
                    Ui.ClickMenu(Window, "toolsToolStripMenuItem", "failedLinesToolStripMenuItem");
                    TabPage Tab = Ui.Find<TabControl>(Window, "tcMain").SelectedTab;
                    Assert.Equal("Failed lines", Tab.Text);
                    // Only the start of the text is compared: the failed line's time and text, up
                    // to the separator.
                    Assert.StartsWith("[21:03:19] Something strange happens here. - ", Tab.Controls.OfType<TextBox>().Single().Text);

                    // Modal until the server has the lines.
                    Ui.ClickMenu(Window, "toolsToolStripMenuItem", "sendBadLogsToolStripMenuItem");
                    // The message box appears only after the upload, so its caption shows the
                    // server was reached.
                    Assert.Equal(new[] { "Thank you" }, Answers.Messages);
                    Assert.StartsWith("[21:03:19] Something strange happens here. - ", File.ReadAllText(BadLogsFile));
                }
            }
            finally
            {
                // The server is stopped even when an assertion fails, freeing port 4800.
                Server.Stop();
            }
        }

        [Fact]
        public void PublishRefusesBadCharactersThenPublishesTheLogs()
        {
            string EventsFolder = NewFolder();
            StatsServer.StatsServer Server = StartStatsServer(Path.Combine(EventsFolder, "BadLogs.txt"), EventsFolder);
            try
            {
                using (MainWindow Window = ProgramTests.OpenFight())
                {
                    // The variable is declared first so the lambda below can read Answers.Messages
                    // once the helper exists.
                    Ui Answers = null;
                    int Step = 0;
                    Answers = new Ui(OpenForm =>
                    {
                        if (!(OpenForm is PublishLogs))
                            return false;
                        if (Step == 0)
                        {
                            Ui.Find<TextBox>(OpenForm, "tbUserName").Text = "Hero";
                            Ui.Find<MaskedTextBox>(OpenForm, "mtbPassword").Text = "secret";
                            // The first attempt uses a name with a pipe character, which the
                            // publish form refuses with a "Bad event name" message.
                            Ui.Find<TextBox>(OpenForm, "tbGuildEventName").Text = "Raid|night";
                            // Ui.Click defers the click through BeginInvoke, so this tick ends and
                            // a later tick can close the message box the click opens.
                            Ui.Click(Ui.Find<Button>(OpenForm, "bPublish"));
                            Step++;
                        }
                        else if (Step == 1 && Answers.Messages.Count == 1)
                        {
                            Ui.Find<TextBox>(OpenForm, "tbGuildEventName").Text = "Raid night";
                            Ui.Click(Ui.Find<Button>(OpenForm, "bPublish"));
                            Step++;
                        }
                        return true;
                    });
                    // Disposing after ClickMenu returns keeps the timer running for as long as the
                    // modal PublishLogs form is open.
                    using (Answers)
                    {
                        Ui.ClickMenu(Window, "toolsToolStripMenuItem", "publishLogsToolStripMenuItem");
                    }

                    Assert.Equal(new[] { "Bad event name", "Event published" }, Answers.Messages);
                    // The space in the event name becomes %20 in the file name. The HTML table
                    // shows the damage as a plain number without grouping.
                    Assert.Contains("<td>Hero</td><td>Barbarian</td><td>4387</td>", File.ReadAllText(Path.Combine(EventsFolder, "Raid%20night.html")));
                }
            }
            finally
            {
                Server.Stop();
            }
        }

        [Fact]
        public void MiniWindowSortsByTheMenu()
        {
            using (MainWindow Window = ProgramTests.OpenFight())
            using (MiniWindow Mini = new MiniWindow())
            {
                IconColumnListBox Entities = Ui.Find<IconColumnListBox>(Mini, "lbEntities");
                Mini.Show();
                // The mini window fills its list later than Show, so WaitFor pumps messages until
                // the DataSource is set.
                Ui.WaitFor(() => Entities.DataSource != null);
                Assert.Equal(new[] { "Hero", "Mira" }, ((DataTable)Entities.DataSource).Rows.Cast<DataRow>().Select(Row => Row[1]));

                Ui.ClickMenu(Mini, "sortMethodToolStripMenuItem", "deathToolStripMenuItem");
                // After sorting by deaths, the first row reads name, count and share: Hero with 1
                // death, 100%.
                Assert.Equal("Hero 1 100%", string.Join(" ", ((DataTable)Entities.DataSource).Rows[0].ItemArray.Skip(1)));

                // A typed letter selects the next row that starts with it, whatever its case.
                Ui.ClickMenu(Mini, "sortMethodToolStripMenuItem", "damageDoneToolStripMenuItem");
                Entities.SelectedIndex = 0;
                // OnKeyPress is protected, so reflection calls it directly. The lowercase 'm'
                // moves the selection from Hero at 0 to Mira at 1.
                typeof(IconColumnListBox).GetMethod("OnKeyPress", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(Entities, new object[] { new KeyPressEventArgs('m') });
                Assert.Equal(1, Entities.SelectedIndex);
            }
        }

        [Fact]
        public void ReportGoesToTheScriptsFolderAndItsCommandToTheClipboard()
        {
            string GameFolder = NewFolder();
            Directory.CreateDirectory(Path.Combine(GameFolder, "scripts"));
            using (MainWindow Window = ProgramTests.OpenFight())
            {
                GenerateIngameReport Report = new GenerateIngameReport(GameFolder);
                Report.PartyFiler = true;
                Report.HidePets = true;
                Report.TargetPlayerName = "Mira";
                // The Tell channel makes the script start with "/whisper %1" and puts the target's
                // name after the script command on the clipboard.
                Report.GenerateReport(StatsGenTopX.eStatsTopX.DamageDone, GenerateIngameReport.eReportChannel.Tell);

                string Script = File.ReadAllText(Path.Combine(GameFolder, "scripts", "DamageDone.txt"));
                Assert.StartsWith("/whisper %1 <a href=\"text://<font face='LARGE_BOLD'>Top damage done:</font>", Script);
                Assert.Contains("Encounter: Everything<br>", Script);
                // Shares are of everyone's damage, party or not.
                Assert.Contains("<br><br>1) Hero - 4,387 (62.78%)<br>2) Mira - 1,200 (17.17%)<br><br><br>", Script);
                Assert.EndsWith("\">Damage done - Total</a>", Script);
                Assert.Equal("/DamageDone.txt Mira", Clipboard.GetText());

                // Encounter 1 is Boss Vistrix, the second entry of the parser's EventsList, which
                // the window's combo box lists at 2 behind "Everything".
                Report.CurrentEncounter = 1;
                Report.GenerateReport(StatsGenTopX.eStatsTopX.DamageTaken, GenerateIngameReport.eReportChannel.Raid);
                Script = File.ReadAllText(Path.Combine(GameFolder, "scripts", "DamageTaken.txt"));
                // On the raid channel the channel command sits on a line of its own, and the
                // clipboard command carries no player name.
                Assert.StartsWith("/ch raid" + Environment.NewLine, Script);
                Assert.Contains("Encounter: Boss Vistrix<br>", Script);
                Assert.EndsWith("\">Damage taken - Boss Vistrix</a>", Script);
                Assert.Equal("/DamageTaken.txt", Clipboard.GetText());
            }
        }

        /// <summary>
        /// Appends the lines one write each, as the game does, sharing the file with the parser.
        /// </summary>
        internal static void WriteAsTheGame(string Log, System.Collections.Generic.IEnumerable<string> Lines)
        {
            // FileMode.Append creates the file if it is missing. FileShare.ReadWrite lets the
            // watcher keep its own handle open while the lines are written.
            using (StreamWriter Writer = new StreamWriter(new FileStream(Log, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
            {
                // AutoFlush makes each WriteLine reach the file as its own write.
                Writer.AutoFlush = true;
                foreach (string Line in Lines)
                    Writer.WriteLine(Line);
            }
        }

        [Fact]
        public void LiveWatchingReadsWhatTheGameWrites()
        {
            string GameFolder = NewFolder();
            string Log = Path.Combine(GameFolder, TestLogs.Fight);
            string[] Lines = File.ReadAllLines(TestLogs.PathOf(TestLogs.Fight));
            using (MainWindow Window = ProgramTests.OpenFight())
            {
                Window.StartLiveWatching(GameFolder);
                try
                {
                    WriteAsTheGame(Log, Lines.Take(4));
                    // The first four lines of the log give three items.
                    Ui.WaitFor(() => MainWindow.gAoCLogParser.FullLogList.Count == 3);
                    // A line the game has only half written is read once it is whole.
                    DateTime LastUpdate = MainWindow.gAoCLogParser.RealTimeLastUpdate;
                    // The first 20 characters of the fifth line are written without a line end.
                    File.AppendAllText(Log, Lines[4].Substring(0, 20));
                    // Waiting for RealTimeLastUpdate to change shows the watcher has read the file
                    // while the line was half written.
                    Ui.WaitFor(() => MainWindow.gAoCLogParser.RealTimeLastUpdate != LastUpdate);
                    WriteAsTheGame(Log, new[] { Lines[4].Substring(20) }.Concat(Lines.Skip(5)));
                    // The rest of the half line and all remaining lines follow, for 18 items in
                    // all.
                    Ui.WaitFor(() => MainWindow.gAoCLogParser.FullLogList.Count == 18);

                    // The window shows them too.
                    Ui.WaitFor(() => ProgramTests.TopList(Window).Length == 3);
                    // The encounters start as when the log is opened. Watching keeps the lines of
                    // those outside the party, so the boss's death at 21:05:06 is in its encounter.
                    Assert.Equal(new[] { "Trash 1 - 21:03:10 - 00:08", "Boss Vistrix - 21:05:00 - 00:06", "PVP 3 - 21:07:00 - 00:05" },
                        TestLogs.Encounters(MainWindow.gAoCLogParser));

                    // A new log file is read from its start, its first line included.
                    int LinesFailed = MainWindow.gAoCLogParser.LogReadingStats.LinesFailed;
                    // The new file's first line is written ahead of the midnight log's lines.
                    // Three more items are expected from it.
                    WriteAsTheGame(Path.Combine(GameFolder, TestLogs.Midnight),
                        new[] { "[23:59:50] Logging started" }.Concat(File.ReadAllLines(TestLogs.PathOf(TestLogs.Midnight))));
                    Ui.WaitFor(() => MainWindow.gAoCLogParser.FullLogList.Count == 21);
                    // An unchanged failure count shows that no line of the new file, its first
                    // line included, was rejected.
                    Assert.Equal(LinesFailed, MainWindow.gAoCLogParser.LogReadingStats.LinesFailed);
                }
                finally
                {
                    // Watching is stopped even when a wait fails, so no watcher outlives the
                    // window.
                    Window.StopLiveWatching();
                }
            }
        }

        [Fact]
        public void AboutShowsTheAssemblysAttributes()
        {
            AboutBox About = new AboutBox();
            Assert.Equal(new[] { "Conan Stats", "1.0.0.0", "Reads the game's combat logs and shows who did what", "Conan Stats", "Copyright © statsmaker.example 2010", "statsmaker.example" },
                new[] { About.AssemblyTitle, About.AssemblyVersion, About.AssemblyDescription, About.AssemblyProduct, About.AssemblyCopyright, About.AssemblyCompany });
        }
    }
}
