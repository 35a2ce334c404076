/*
 * Ranks entities by one chosen statistic over a log list. A caller sets StatsType, and optionally
 * PartyFilter and PartyList, then calls ParseLogs and reads List and TotalValue. Each generator
 * follows the same pattern: pick entries by action type, optionally keep only party members, and
 * find or add a row keyed by entity type plus index. It then adds to that row and to the total,
 * writes the struct back, and finally sorts by Value, largest first. Rows for Human entities also
 * get their class from static data when first created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AoCLogParser;

namespace Conan_Stats
{
    internal class StatsGenTopX
    {
        /// <summary>
        /// Selects the generator run by ParseLogs. Deaths counts entries, while the other four sum
        /// ActionValue.
        /// </summary>
        public enum eStatsTopX
        {
            DamageDone = 0,
            DamageTaken,
            HealingDone,
            HealingTaken,
            Deaths
        }

        /// <summary>
        /// Class is assigned only for Human rows; other entity types keep the enum's default value.
        /// </summary>
        public struct stTopXStats
        {
            public int EntIndex;
            public int Value;
            public AoCConstants.eEntityType EntType;
            public AoCConstants.eHumanClasses Class;
        }
        
        private System.Collections.ArrayList gStatsList;
        private eStatsTopX gStatsType;
        /// <summary>
        /// Sum of Value over all rows, so a row's Value divided by TotalValue gives its share. Each
        /// generator resets it to 0 before summing.
        /// </summary>
        private int gTotalValue;
        /// <summary>
        /// Defaults to false, in which case every entity is ranked and PartyList is ignored.
        /// </summary>
        private bool gPartyFilter;
        private List<AoCConstants.stPartyMember> gPartyList;           

        public StatsGenTopX() 
        {
            gStatsList = new ArrayList();
            gPartyList = new List<AoCConstants.stPartyMember>();
        }

        public bool PartyFilter
        {
            get { return gPartyFilter; }
            set { gPartyFilter = value; }
        }

        /// <summary>
        /// Returns the live list, which every ParseLogs call clears and refills, so a held
        /// reference sees the new contents.
        /// </summary>
        public ArrayList List
        {
            get { return gStatsList; }
        }

        /// <summary>
        /// The setter replaces the list reference. IsPartyMember reads whichever list is current,
        /// so set this before calling ParseLogs.
        /// </summary>
        public List<AoCConstants.stPartyMember> PartyList {
            get { return gPartyList; }
            set { gPartyList = value; }
        }

        public int TotalValue
        {
            get { return gTotalValue; }
        }

        public eStatsTopX StatsType
        {
            get { return gStatsType; }
            set { gStatsType = value; }
        }      

        /// <summary>
        /// Builds the list chosen by StatsType and then sorts it by Value, highest first.
        /// Each call starts from an empty list.
        /// </summary>
        public void ParseLogs(List<AoCConstants.stLogItem> Logs)
        {
            gStatsList.Clear();
            // TotalValue is reset inside each generator, not here. A StatsType value outside the
            // five cases leaves List empty and TotalValue unchanged from the previous call.
            switch(gStatsType)
            {
                case eStatsTopX.DamageDone: GenerateDmgDoneList(Logs);
                    break;
                case eStatsTopX.DamageTaken: GenerateDmgTakenList(Logs);
                    break;
                case eStatsTopX.HealingDone: GenerateHealingDoneList(Logs);
                    break;
                case eStatsTopX.HealingTaken: GenerateHealingTakenList(Logs);
                    break;
                case eStatsTopX.Deaths: GenerateDeathsList(Logs);
                    break;
            }
        }        

        /// <summary>
        /// Rows are keyed by the attacker fields of each Died entry, and each entry adds one
        /// whatever its ActionValue. Three Died entries with the same attacker type and index give
        /// one row with Value 3 and TotalValue 3.
        /// </summary>
        private void GenerateDeathsList(List<AoCConstants.stLogItem> Logs)
        {
            int TempIndex;
            stTopXStats CurrentItem;

            gTotalValue = 0;            

            for (int i = 0; i < Logs.Count; i++)
            {
                if (Logs[i].ActionType == AoCConstants.eActionType.Died)
                {
                    // The party filter is applied to the same attacker fields used as the row key.
                    if (!gPartyFilter || IsPartyMember(Logs[i].AttackerIndex, Logs[i].AttackerType))
                    {
                        TempIndex = GetItemIndex(Logs[i].AttackerIndex, Logs[i].AttackerType);
                        if (TempIndex == -1)
                        {
                            CurrentItem = new stTopXStats();
                            CurrentItem.EntIndex = Logs[i].AttackerIndex;
                            CurrentItem.EntType = Logs[i].AttackerType;
                            CurrentItem.Value = 0;
                            // The class is looked up once per row, when that row is created.
                            if (Logs[i].AttackerType == AoCConstants.eEntityType.Human)
                            {
                                CurrentItem.Class = AoCStaticData.GetHumanClass(CurrentItem.EntIndex);
                            }
                            TempIndex = gStatsList.Add(CurrentItem);
                        }
                        else
                        {
                            CurrentItem = (stTopXStats)gStatsList[TempIndex];
                        }

                        // Value is a struct copy, so the write-back below is what stores the new
                        // count.
                        gTotalValue += 1;
                        CurrentItem.Value += 1;                        
                        gStatsList[TempIndex] = CurrentItem;
                    }
                }
            }

            gStatsList.Sort(new SortByHighestValue());
        }

        /// <summary>
        /// Generates a list of who did the most healing.
        /// </summary>
        /// <param name="Logs"></param>
        private void GenerateHealingDoneList(List<AoCConstants.stLogItem> Logs)
        {
            int TempIndex;
            stTopXStats CurrentItem;

            gTotalValue = 0;            

            for(int i = 0; i < Logs.Count; i++)
            {
                if( Logs[i].ActionType == AoCConstants.eActionType.Heal)
                {
                    if( !gPartyFilter || IsPartyMember(Logs[i].AttackerIndex, Logs[i].AttackerType))
                    {
                        TempIndex = GetItemIndex(Logs[i].AttackerIndex, Logs[i].AttackerType);
                        if( TempIndex == -1 )
                        {
                            CurrentItem = new stTopXStats();       
                            CurrentItem.EntIndex = Logs[i].AttackerIndex;
                            CurrentItem.EntType = Logs[i].AttackerType;
                            CurrentItem.Value = 0;                             
                            if (Logs[i].AttackerType == AoCConstants.eEntityType.Human)
                            {
                                CurrentItem.Class = AoCStaticData.GetHumanClass(CurrentItem.EntIndex);
                            }
                            TempIndex = gStatsList.Add(CurrentItem);
                        }
                        else
                        {
                            CurrentItem = (stTopXStats)gStatsList[TempIndex];
                        }

                        gTotalValue += Logs[i].ActionValue;
                        CurrentItem.Value += Logs[i].ActionValue;                                                
                        gStatsList[TempIndex] = CurrentItem;                     
                    }
                }
            }

            gStatsList.Sort(new SortByHighestValue());
        }

        /// <summary>
        /// Generates a list who is getting healed
        /// </summary>
        /// <param name="Logs"></param>
        private void GenerateHealingTakenList(List<AoCConstants.stLogItem> Logs)
        {
            int TempIndex;
            stTopXStats CurrentItem;

            gTotalValue = 0;            

            for (int i = 0; i < Logs.Count; i++)
            {
                if (Logs[i].ActionType == AoCConstants.eActionType.Heal)
                {
                    if (!gPartyFilter || IsPartyMember(Logs[i].VictimIndex, Logs[i].VictimType))
                    {
                        TempIndex = GetItemIndex(Logs[i].VictimIndex, Logs[i].VictimType);
                        if (TempIndex == -1)
                        {
                            CurrentItem = new stTopXStats();
                            CurrentItem.EntIndex = Logs[i].VictimIndex;
                            CurrentItem.EntType = Logs[i].VictimType;
                            CurrentItem.Value = 0;
                            if (CurrentItem.EntType == AoCConstants.eEntityType.Human)
                            {
                                CurrentItem.Class = AoCStaticData.GetHumanClass(CurrentItem.EntIndex);
                            }
                            TempIndex = gStatsList.Add(CurrentItem);
                        }
                        else
                        {
                            CurrentItem = (stTopXStats)gStatsList[TempIndex];
                        }

                        gTotalValue += Logs[i].ActionValue;
                        CurrentItem.Value += Logs[i].ActionValue;
                        gStatsList[TempIndex] = CurrentItem;
                    }
                }
            }

            gStatsList.Sort(new SortByHighestValue());
        }

        /// <summary>
        /// Pickup all Attack/Damage events that are done by an Attacker
        /// </summary>
        /// <param name="Logs"></param>
        private void GenerateDmgDoneList(List<AoCConstants.stLogItem> Logs)
        {
            int TempIndex;
            stTopXStats CurrentItem;

            gTotalValue = 0;            

            for (int i = 0; i < Logs.Count; i++)
            {
                // If we have a filter on, then we need to make sure the attacker is actually a party member.
                if (!gPartyFilter || IsPartyMember(Logs[i].AttackerIndex, Logs[i].AttackerType))
                {
                    // continue inside this switch skips to the next log entry, because a switch is
                    // not a loop. The default case therefore drops non-damage entries.
                    switch (Logs[i].ActionType)
                    {
                        case AoCConstants.eActionType.Damage:
                        case AoCConstants.eActionType.WhiteDamage:
                        case AoCConstants.eActionType.OffHandDamage:
                        case AoCConstants.eActionType.Debuff:
                            break;
                        default:
                            continue;
                    }

                    TempIndex = GetItemIndex(Logs[i].AttackerIndex, Logs[i].AttackerType);
                    if (TempIndex == -1)
                    {
                        CurrentItem = new stTopXStats();
                        CurrentItem.EntIndex = Logs[i].AttackerIndex;
                        CurrentItem.EntType = Logs[i].AttackerType;
                        CurrentItem.Value = 0;
                        if (Logs[i].AttackerType == AoCConstants.eEntityType.Human)
                        {
                            CurrentItem.Class = AoCStaticData.GetHumanClass(CurrentItem.EntIndex);
                        }
                        TempIndex = gStatsList.Add(CurrentItem);
                    }
                    else
                    {
                        CurrentItem = (stTopXStats)gStatsList[TempIndex];
                    }

                    // Example: Damage 100 and WhiteDamage 40 from the same attacker type and index
                    // give one row with Value 140 and add 140 to TotalValue.
                    gTotalValue += Logs[i].ActionValue;
                    CurrentItem.Value += Logs[i].ActionValue;
                    gStatsList[TempIndex] = CurrentItem;                 
                }
            }

            // Put in order of highest.
            gStatsList.Sort(new SortByHighestValue());            
        }

        /// <summary>
        /// Pickup all Attack/Damage events that are done to an victim 
        /// </summary>
        /// <param name="Logs"></param>
        private void GenerateDmgTakenList(List<AoCConstants.stLogItem> Logs)
        {
            int TempIndex;
            stTopXStats CurrentItem;

            gTotalValue = 0;            

            for (int i = 0; i < Logs.Count; i++)
            {
                // The party check runs on every entry before the action type is tested.
                if (!gPartyFilter || IsPartyMember(Logs[i].VictimIndex, Logs[i].VictimType))
                {
                    switch (Logs[i].ActionType)
                    {
                        case AoCConstants.eActionType.Damage:
                        case AoCConstants.eActionType.WhiteDamage:
                        case AoCConstants.eActionType.OffHandDamage:
                        case AoCConstants.eActionType.Debuff:
                            break;
                        default:
                            continue;
                    }

                    TempIndex = GetItemIndex(Logs[i].VictimIndex, Logs[i].VictimType);
                    if (TempIndex == -1)
                    {
                        CurrentItem = new stTopXStats();
                        CurrentItem.EntIndex = Logs[i].VictimIndex;
                        CurrentItem.EntType = Logs[i].VictimType;
                        CurrentItem.Value = 0;
                        if (Logs[i].VictimType == AoCConstants.eEntityType.Human)
                        {
                            CurrentItem.Class = AoCStaticData.GetHumanClass(CurrentItem.EntIndex);
                        }
                        TempIndex = gStatsList.Add(CurrentItem);
                    }
                    else
                    {
                        CurrentItem = (stTopXStats)gStatsList[TempIndex];
                    }

                    gTotalValue += Logs[i].ActionValue;
                    CurrentItem.Value += Logs[i].ActionValue;
                    gStatsList[TempIndex] = CurrentItem;                 
                }
            }
            
            // Put in order of highest.
            gStatsList.Sort(new SortByHighestValue());            
        }

        /// <summary>
        /// Matches on index and type together, so the same index under Human and under HumanPet
        /// gives two separate rows. This is a linear scan, so a generator costs log entries times
        /// rows.
        /// </summary>
        private int GetItemIndex(int EntIndex, AoCConstants.eEntityType EntType)
        {
            stTopXStats tempStat;

            for (int i = 0; i < gStatsList.Count; i++)
            {
                tempStat = (stTopXStats)gStatsList[i];

                if ((tempStat.EntIndex == EntIndex) && (tempStat.EntType == EntType))
                {
                    return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// HumanPet entities always pass, whatever their index and whatever the list holds. Human
        /// entities pass only when their EntIndex appears in PartyList, and all other types fail.
        /// With the filter on and an empty PartyList, only pets are ranked.
        /// </summary>
        internal bool IsPartyMember(int EntIndex, AoCConstants.eEntityType EntType)
        {
            if (EntType == AoCConstants.eEntityType.HumanPet)
            {
                return true;
            }

            if (EntType != AoCConstants.eEntityType.Human)
            {
                return false;
            }
            
            for (int i = 0; i < gPartyList.Count; i++)
            {
                if (gPartyList[i].EntIndex == EntIndex)
                {
                    return true;
                }
            }

            return false;
        }
        
    }    
}
