/*
 * Checks two persistence paths. LogStorage collects parsed items on a client, and a second
 * LogStorage is rebuilt only from the first one's compressed bytes, as a server would rebuild it.
 * AppData writes the settings and the learnt human and NPC lists to a file and reads them back
 * into the static data.
 */
using System.IO;
using System.Linq;
using AoCLogParser;
using Xunit;
using static AoCLogParser.AoCConstants;

namespace Conan_Stats.Tests
{
    public class StorageTests
    {
        [Fact]
        public void CompressedLogsReadBackOnTheServerSide()
        {
            Parser LogParser = TestLogs.Read(TestLogs.Fight);
            LogStorage Client = new LogStorage();
            foreach (stLogItem Item in LogParser.FullLogList)
            {
                // The loop variable is copied because AddItem takes its argument by ref, and a
                // foreach variable cannot be passed by ref.
                stLogItem LogItem = Item;
                Client.AddItem(ref LogItem);
            }

            LogStorage Server = new LogStorage();
            // The server instance starts empty, so every list it has below comes from the
            // compressed data.
            Server.SetLogData(Client.GetCompressedLogs());

            Assert.Equal(new[] { "Hero", "Mira" }, Server.HumansList.Select(Human => Human.Name));
            Assert.Equal(eHumanClasses.Barbarian, Server.HumansList[0].Class);
            Assert.Equal(new[] { LogStorage.eSqlNpcType.NPC, LogStorage.eSqlNpcType.Unkown, LogStorage.eSqlNpcType.HumanPet, LogStorage.eSqlNpcType.NPCBoss, LogStorage.eSqlNpcType.Unkown },
                Server.NPCList.Select(Npc => Npc.EntType).ToArray());
            // Abilities must come back with the same names in the same order, because totals rows
            // refer to them by index.
            Assert.Equal(Client.AbilityList.Select(Ability => Ability.Name), Server.AbilityList.Select(Ability => Ability.Name));
            Assert.Equal(18, Server.LogList.Count);
            Assert.Equal(Client.LogList[17].EventTime, Server.LogList[17].EventTime);
            Assert.Equal(Client.LogTotalsList.Select(Total => Total.TotalValue), Server.LogTotalsList.Select(Total => Total.TotalValue));

            // A totals row for each of Hero's abilities in each encounter.
            Assert.Equal(new[] { "Deceit Damage 0 2387", "Sever IV Damage 0 500", "Sever IV Damage 1 900", "Deceit Damage 2 600" },
                Server.LogTotalsList.Where(Total => Total.EntType == LogStorage.eSqlEntityType.Human && Total.EntityIndex == 0 && Total.AbilityIndex != -1)
                    .Select(Total => Server.AbilityList[Total.AbilityIndex].Name + " " + Total.ActionType + " " + Total.EncounterID + " " + Total.TotalValue));
        }

        [Fact]
        public void AppDataKeepsSettingsAndEntities()
        {
            TestLogs.ResetStaticData();
            string Name = "Mira";
            // After the reset Mira is the first human added, so the class lands at index 0, where
            // it is read back later.
            AoCStaticData.SetHumanClass(AoCStaticData.GetHumanIndex(ref Name, Name.GetHashCode(), true), eHumanClasses.PriestOfMitra);
            Name = "Vistrix";
            // Vistrix becomes NPC 0 with no type given here. After the round trip, its type reads
            // as NPCBoss.
            AoCStaticData.GetNPCIndex(ref Name, Name.GetHashCode(), true);
            AppData.Settings.CharactarName = "Hero";
            AppData.Settings.PartyFilter = false;
            AppData.Settings.HidePlayerPets = true;
            AppData.Settings.RemoveNonePartyLogItem = false;
            string FileName = Path.GetTempFileName();
            AppData.WriteFile(FileName);

            // The static lists and the settings are both wiped, so the assertions can only pass on
            // what ReadFile restores.
            TestLogs.ResetStaticData();
            AppData.Settings = new AppData.stSettings();
            AppData.ReadFile(FileName);

            Assert.Equal("Hero", AppData.Settings.CharactarName);
            Assert.False(AppData.Settings.PartyFilter);
            Assert.True(AppData.Settings.HidePlayerPets);
            Assert.False(AppData.Settings.RemoveNonePartyLogItem);
            Assert.Equal(eHumanClasses.PriestOfMitra, AoCStaticData.GetHumanClass(0));
            Assert.Equal("Vistrix", AoCStaticData.GetNPCName(0));
            Assert.Equal(eEntityType.NPCBoss, AoCStaticData.GetNPCType(0));
        }
    }
}
