using System;
using System.IO;
using AoCLogParser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Conan_Stats.Tests
{
    /// <summary>
    /// The combat logs under Logs/, and the shared static data that each test starts from anew.
    /// </summary>
    static class TestLogs
    {
        public const string Fight = "CombatLog-2010-05-14_2103.txt";
        public const string Midnight = "CombatLog-2010-05-14_2359.txt";
        public const string OwnForms = "CombatLog-2010-05-14_2200.txt";

        public static string PathOf(string LogName)
        {
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(TestLogs).Assembly.CodeBase).LocalPath), "Logs", LogName);
        }

        public static void ResetStaticData()
        {
            // The main window reads the user's data file once; what it learnt is cleared here too.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MainWindow).TypeHandle);
            AoCStaticData.gHumanList.Clear();
            AoCStaticData.gNPCList.Clear();
            AoCStaticData.gUnkownList.Clear();
            AoCStaticData.gAbilityList.Clear();
            AoCStaticData.BuildHashedLists();
            MainWindow.gAoCLogParser = new Parser();
        }

        /// <summary>
        /// Reads a log with the passes in the order the program runs them.
        /// </summary>
        public static Parser Read(string LogName)
        {
            ResetStaticData();
            Parser LogParser = new Parser();
            LogParser.CurrentCharName = "Hero";
            LogParser.ParseLog(PathOf(LogName));
            LogParser.DoComplexNameChecks();
            LogParser.DoPartyMemberChecks();
            LogParser.DoAbilityTypeCheck();
            LogParser.DoEncounterGeneration();
            return LogParser;
        }

        /// <summary>
        /// Each encounter's name, start and length, as the encounter list shows them.
        /// </summary>
        public static string[] Encounters(Parser LogParser)
        {
            return LogParser.EventsList.ConvertAll(Event => Event.EventName + " - " + Event.StartTime.ToString("HH:mm:ss") + " - " +
                Utils.GetTimeSpanString(Event.EndTime - Event.StartTime)).ToArray();
        }
    }
}
