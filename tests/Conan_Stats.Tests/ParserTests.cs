using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using AoCLogParser;
using Xunit;
using static AoCLogParser.AoCConstants;

namespace Conan_Stats.Tests
{
    public class ParserTests
    {
        [Fact]
        public void ReadsALogAsTheProgramDoes()
        {
            Parser LogParser = TestLogs.Read(TestLogs.Fight);
            List<stLogItem> Items = LogParser.FullLogList;

            Assert.Equal(18, Items.Count);
            // The date comes from the file name, though the path has '/' separators.
            Assert.Equal(new DateTime(2010, 5, 14, 21, 3, 10), Items[0].EventTime);
            Assert.True(Items[0].WasCrit);
            Assert.Equal(eDamageType.Unholy, Items[0].DamageType);
            Assert.Equal(2387, Items[0].ActionValue);
            // "holy damage" is Holy, not Unholy.
            Assert.Equal(eDamageType.Holy, Items[4].DamageType);
            Assert.Equal(eEntityType.HumanPet, Items[6].AttackerType);

            // Mira joins through the party aura she heals Hero with; both classes come from the
            // abilities, Hero's through the numeral in "Sever IV".
            Assert.Collection(LogParser.PartyMembers,
                Member => { Assert.Equal("Hero", Member.Name); Assert.Equal(eHumanClasses.Barbarian, Member.Class); },
                Member => { Assert.Equal("Mira", Member.Name); Assert.Equal(eHumanClasses.PriestOfMitra, Member.Class); });

            // A gap of more than 7 seconds ends an encounter; the item that ends one starts the next.
            // Unfiltered, the boss's death is in its encounter; Thalia, still unknown, makes the
            // last one Trash.
            Assert.Equal(new[] { "Trash 1 - 21:03:10 - 00:08", "Boss Vistrix - 21:05:00 - 00:06", "Trash 3 - 21:07:00 - 00:05" }, TestLogs.Encounters(LogParser));
            Assert.Equal(5, LogParser.GetList(1).Count);

            // Hero's time in combat ends each segment at the last line before a gap: 8 + 3 + 5 s.
            // Each of Mira's attacks is more than 7 seconds from her next line.
            Assert.Equal(TimeSpan.FromSeconds(16), LogParser.GetTimeInCombat(LogParser.PartyMembers[0].EntIndex, eEntityType.Human, -1));
            Assert.Equal(TimeSpan.Zero, LogParser.GetTimeInCombat(LogParser.PartyMembers[1].EntIndex, eEntityType.Human, -1));
        }

        [Fact]
        public void CountsFailedAndSkippedLines()
        {
            Parser LogParser = TestLogs.Read(TestLogs.Fight);

            Assert.Equal(21, LogParser.LogReadingStats.LinesReadTotal);
            Assert.Equal(1, LogParser.LogReadingStats.LinesFailed);
            Assert.Equal(1, LogParser.LogReadingStats.LinesSkipped);
            Assert.Equal(new FileInfo(TestLogs.PathOf(TestLogs.Fight)).Length, LogParser.LogReadingStats.TotalSize);
            Assert.StartsWith("[21:03:19] Something strange happens here. - ", Assert.Single(LogParser.FailedLines));
        }

        [Fact]
        public void TimeFilterKeepsTheLinesBetweenItsBounds()
        {
            TestLogs.ResetStaticData();
            Parser LogParser = new Parser();
            LogParser.CurrentCharName = "Hero";
            LogParser.SetLogFilterInformation(new DateTime(2010, 5, 14, 21, 5, 0), new DateTime(2010, 5, 14, 21, 5, 6));
            LogParser.ParseLog(TestLogs.PathOf(TestLogs.Fight));

            // Both bounds are kept.
            Assert.Equal(5, LogParser.FullLogList.Count);
            Assert.Equal(new DateTime(2010, 5, 14, 21, 5, 0), LogParser.FullLogList[0].EventTime);
            Assert.Equal(new DateTime(2010, 5, 14, 21, 5, 6), LogParser.FullLogList[4].EventTime);
            Assert.Equal(15, LogParser.LogReadingStats.LinesSkippedDueToDate);
        }

        [Fact]
        public void LinesAfterMidnightGoToTheNextDay()
        {
            Parser LogParser = TestLogs.Read(TestLogs.Midnight);

            Assert.Equal(0, LogParser.LogReadingStats.LinesFailed);
            Assert.Equal(new DateTime[] {
                    new DateTime(2010, 5, 14, 23, 59, 58),
                    new DateTime(2010, 5, 15, 0, 0, 3),
                    new DateTime(2010, 5, 15, 0, 0, 5) },
                LogParser.FullLogList.ConvertAll(Item => Item.EventTime));
        }

        static string Describe(stLogItem Item)
        {
            return AoCStaticData.GetEntityName(Item.AttackerIndex, Item.AttackerType) + " " + Item.ActionType + " " +
                AoCStaticData.GetEntityName(Item.VictimIndex, Item.VictimType) + " " + Item.ActionValue + " " + Item.DamageType;
        }

        [Fact]
        public void ReadsOwnWeaponVerbOffhandAndAbsorbLines()
        {
            Parser LogParser = TestLogs.Read(TestLogs.OwnForms);
            List<stLogItem> Items = LogParser.FullLogList;

            Assert.Equal("Hero Damage the goblin 2103 Crushing", Describe(Items[0]));
            Assert.Equal("Jabbing Beam", AoCStaticData.GetAbilityName(Items[0].ActionIndex));
            Assert.Equal("Hero OffHandDamage the goblin 1398 None", Describe(Items[1]));
            Assert.Equal("Offhand", AoCStaticData.GetAbilityName(Items[1].ActionIndex));
            Assert.Equal("the goblin Absorbed Hero 50 None", Describe(Items[2]));
            // A line that starts with its verb is counted as failed once.
            Assert.Equal(1, LogParser.LogReadingStats.LinesFailed);
            Assert.Equal("[22:00:02] hits Hero for 5.", Assert.Single(LogParser.FailedLines));
        }

        [Fact]
        public void ADroppedShortEncounterKeepsNoEncounterID()
        {
            Parser LogParser = TestLogs.Read(TestLogs.OwnForms);

            // The first three lines last 2 seconds, so only the later fight is an encounter, and
            // its ID is the one the dropped one handed back.
            Assert.Equal(new[] { "Trash 1 - 22:00:20 - 00:05" }, TestLogs.Encounters(LogParser));
            Assert.Equal(new[] { 100, 200 }, LogParser.GetList(LogParser.PartyMembers[0].EntIndex, eEntityType.Human, 0).Select(Item => Item.ActionValue));
        }

        [Fact]
        public void PartyMembersGetTheirClassOnceItIsKnown()
        {
            TestLogs.ResetStaticData();
            Parser LogParser = new Parser();
            LogParser.CurrentCharName = "Hero";
            LogParser.ParseLog(TestLogs.PathOf(TestLogs.Fight));
            // Guessed from "Sever IV" after the file.
            Assert.Equal(eHumanClasses.Barbarian, LogParser.PartyMembers[0].Class);

            LogParser = new Parser();
            LogParser.CurrentCharName = "Thalia";
            string Name = "Thalia";
            AoCStaticData.SetHumanClass(AoCStaticData.GetHumanIndex(ref Name, Name.GetHashCode(), false), eHumanClasses.Ranger);
            LogParser.DoAbilityTypeCheck();
            Assert.Equal(eHumanClasses.Ranger, LogParser.PartyMembers[0].Class);
        }

        [Theory]
        [InlineData("Sever IV", eHumanClasses.Barbarian)]
        [InlineData("Piercing Shot", eHumanClasses.Ranger)]
        [InlineData("Smite (Rank 2)", eHumanClasses.PriestOfMitra)]
        [InlineData("Deceit", eHumanClasses.Unkown)]
        public void ClassComesFromADamagingAbility(string Ability, eHumanClasses Class)
        {
            TestLogs.ResetStaticData();
            stLogItem Item = new stLogItem();
            Item.AttackerType = eEntityType.Human;
            Item.AttackerIndex = 3;
            Item.ActionType = eActionType.Damage;
            Item.ActionIndex = AoCStaticData.GetAbilityIndex(ref Ability, Ability.GetHashCode());
            List<stLogItem> Logs = new List<stLogItem> { Item };

            Assert.Equal(Class, AoCStaticData.GetHumanClassFromHostileAbility(ref Logs, 3));
        }

        [Fact]
        public void LiveReadingReadsEachLineOnce()
        {
            TestLogs.ResetStaticData();
            string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Folder);
            string[] Lines = File.ReadAllLines(TestLogs.PathOf(TestLogs.Fight));
            Parser LogParser = new Parser();
            LogParser.CurrentCharName = "Hero";
            LogParser.RealTimeStatsUpdate = true;
            LogParser.RealTimeParseLogs(Folder);
            try
            {
                // Ten rounds of the fight, each line a change of its own, faster than they are read.
                List<string> Rounds = new List<string>();
                for (int Round = 0; Round < 10; Round++)
                    Rounds.AddRange(Lines.Skip(1));
                ToolTests.WriteAsTheGame(Path.Combine(Folder, TestLogs.Fight), Rounds);

                Stopwatch Watch = Stopwatch.StartNew();
                while (LogParser.FullLogList.Count < 180 && Watch.Elapsed.TotalSeconds < 15)
                    System.Threading.Thread.Sleep(50);
                System.Threading.Thread.Sleep(1000);
                Assert.Equal(180, LogParser.FullLogList.Count);
            }
            finally
            {
                LogParser.StopRealTimeParseLogs();
            }
        }
    }
}
