/*
 * Builds combat statistics for one entity, identified by entity type plus index, from a list of
 * parsed log items. The constructor runs Parse once, so every total and list is filled as soon as
 * the object exists, and the properties only read the results. Parse makes one pass over the logs.
 * Entries where the entity is the victim feed defensive counters, damage taken and healing taken.
 * Entries where it is the attacker with a non-zero value feed melee stats, per-ability attack and
 * heal rows, and per-damage-type rows. Rows are structs held boxed in ArrayLists, so each update
 * copies a row out, changes it and writes it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AoCLogParser;

namespace Conan_Stats
{
    class StatsGenEntity : IDisposable
    {
        /// <summary>
        /// One row of attack, heal or damage-type stats. In heal rows TotalDmg holds the summed
        /// healing and the HighestHit fields stay 0. AbilityIndex holds the ability index in attack
        /// and heal rows, and the damage type's enum value in damage-type rows.
        /// </summary>
        public struct stAttackInformation
        {
            public string Name;
            public int AbilityIndex;            
            public int TotalDmg;
            public int HighestCritHit;
            public int HighestHit;
            public int AttackCount;
            public int Crits;
        }

        /// <summary>
        /// Each counter counts victim-side entries of that action type, one per entry, whatever
        /// their ActionValue.
        /// </summary>
        public struct stDefensiveInformation
        {
            public int Parries;
            public int Blocked;
            public int Dodge;
            public int Missed;           
        }

        private string gName;
        /// <summary>
        /// Together with gEntIndex this identifies the entity: a log entry applies only when both
        /// its type and its index match, on either the victim or the attacker side.
        /// </summary>
        private AoCConstants.eEntityType gEntType;        

        private stDefensiveInformation gDefensiveInformation;
        /// <summary>
        /// Outgoing WhiteDamage is summed into this single row instead of into gAttacksList.
        /// </summary>
        private stAttackInformation gMeleeAttackInfo;       

        private int gEntIndex;
        /// <summary>
        /// Outgoing damage total. Each Damage, WhiteDamage, OffHandDamage or Debuff entry is added
        /// once: in its action case when it has no damage type, or in the damage-type block when it
        /// has one.
        /// </summary>
        private int gTotalDmg;
        private int gTotalDmgTaken;
        private int gTotalHealingTaken;
        private int gTotalHealingDone;

        /// <summary>
        /// Rows are unique per AbilityIndex within each list. After Parse, attacks and heals are
        /// sorted by TotalDmg, largest first. gDamageTypes is left unsorted, in the order each type
        /// was first seen.
        /// </summary>
        private ArrayList gAttacksList;
        private ArrayList gDamageTypes;
        private ArrayList gHealsList;

        /// <summary>
        /// All parsing happens here, so construction costs one full pass over Logs2Parse and the
        /// object is complete when the constructor returns.
        /// </summary>
        public StatsGenEntity(string Name, AoCConstants.eEntityType EntType, int EntIndex, ref List<AoCConstants.stLogItem> Logs2Parse )
        {
            gName = Name;
            gEntIndex = EntIndex;
            gEntType = EntType;            
            gAttacksList = new ArrayList();
            gHealsList = new ArrayList();
            gDamageTypes = new ArrayList();            
            gDefensiveInformation = new stDefensiveInformation();
            gMeleeAttackInfo = new stAttackInformation();            
            Parse(ref Logs2Parse);
        }      

        /// <summary>
        /// After this call the three list properties return null, so callers must not use an
        /// entity's lists once it is disposed.
        /// </summary>
        public void Dispose()
        {
            gAttacksList.Clear();
            gHealsList.Clear();
            gDamageTypes.Clear();
            gAttacksList = null;
            gHealsList = null;
            gDamageTypes = null;
        }

        public string Name 
        {
            get { return gName;}
        }

        /// <summary>
        /// Both struct properties return copies, so changing a field on the returned value does not
        /// affect the entity.
        /// </summary>
        public stDefensiveInformation DefensiveInformation
        {
            get { return gDefensiveInformation; }
        }

        public stAttackInformation Melee
        {
            get {return gMeleeAttackInfo;}
        }
        
        public int TotalDmg        
        {
            get { return gTotalDmg; }
        }

        public int TotalDmgTaken
        {
            get { return gTotalDmgTaken; }
        }

        public int TotalHeal
        {
            get { return gTotalHealingDone;}
        }

        public int TotalHealTaken
        {
            get { return gTotalHealingTaken;}
        }

        /// <summary>
        /// Returns the entity's own ArrayList of boxed stAttackInformation, not a copy, so changes
        /// by a caller are seen here too.
        /// </summary>
        public ArrayList AttacksList
        {            
            get { return gAttacksList; }
        }

        public ArrayList HealList
        {
            get {return gHealsList;}
        }

        public System.Collections.ArrayList DamageTypes
        {
            get { return gDamageTypes; }
        }

        private void Parse(ref List<AoCConstants.stLogItem> Logs)
        {
            stAttackInformation AttackInfo;
            int AttackIndex;
            string StrCheck;
            int OffHandIndex;

            // All OffHandDamage entries share one row, keyed by the index the static data gives
            // for the name "Offhand". This merges them whatever ActionIndex each entry carries.
            StrCheck = "Offhand";
            OffHandIndex = AoCStaticData.GetAbilityIndex(ref StrCheck, StrCheck.GetHashCode());

            // Only these are reset. The heal list, damage-type list, defensive counters and melee
            // row start fresh only because Parse is called once, from the constructor.
            gAttacksList.Clear();
            gTotalDmgTaken = 0;
            gTotalDmg = 0;
            gTotalHealingDone = 0;
            gTotalHealingTaken = 0;
            for( int i = 0; i < Logs.Count; i++)
            {
                // The victim side has no ActionValue check, so zero-value misses, dodges, parries
                // and blocks are still counted.
                if (Logs[i].VictimType == gEntType && Logs[i].VictimIndex == gEntIndex)
                {
                    switch (Logs[i].ActionType)
                    {
                        case AoCConstants.eActionType.Blocked:
                            gDefensiveInformation.Blocked += 1; break;
                        case AoCConstants.eActionType.Dodged:
                            gDefensiveInformation.Dodge += 1; break;
                        case AoCConstants.eActionType.Missed:
                            gDefensiveInformation.Missed += 1; break;
                        case AoCConstants.eActionType.Parried:
                            gDefensiveInformation.Parries += 1; break;
                    }

                    if (Logs[i].ActionType ==  AoCConstants.eActionType.Heal)
                    {
                        gTotalHealingTaken += Logs[i].ActionValue;
                    }

                    // Damage taken sums the same four action types that count as outgoing damage
                    // below.
                    switch (Logs[i].ActionType)
                    {
                        case AoCConstants.eActionType.Damage:
                        case AoCConstants.eActionType.WhiteDamage:
                        case AoCConstants.eActionType.OffHandDamage:
                        case AoCConstants.eActionType.Debuff:
                            gTotalDmgTaken += Logs[i].ActionValue;
                            break;
                    }
                }

                // This check is independent of the victim check above, so an entry where the
                // entity hits itself counts on both sides. Zero-value entries are skipped entirely
                // here.
                if( Logs[i].ActionValue != 0 && Logs[i].AttackerIndex == gEntIndex && Logs[i].AttackerType == gEntType)
                {
                    switch (Logs[i].ActionType)
                    {
                        // Misses and dodges add nothing to any attack row.
                        case AoCConstants.eActionType.Missed:
                        case AoCConstants.eActionType.Dodged:
                            break;
                        // Example: a hit of 50, a crit of 120 and a hit of 70 give AttackCount 3,
                        // Crits 1, TotalDmg 240, HighestHit 70 and HighestCritHit 120.
                        case AoCConstants.eActionType.WhiteDamage:                            
                            if (Logs[i].WasCrit)
                            {
                                gMeleeAttackInfo.Crits += 1;
                            }
                            gMeleeAttackInfo.AttackCount += 1;
                            gMeleeAttackInfo.TotalDmg += Logs[i].ActionValue;

                            if (Logs[i].WasCrit && Logs[i].ActionValue > gMeleeAttackInfo.HighestCritHit)
                            {
                                gMeleeAttackInfo.HighestCritHit = Logs[i].ActionValue;
                            }
                            if (!Logs[i].WasCrit && Logs[i].ActionValue > gMeleeAttackInfo.HighestHit)
                            {
                                gMeleeAttackInfo.HighestHit = Logs[i].ActionValue;
                            }
                            // Typed damage is left to the damage-type block below, which adds it
                            // to gTotalDmg. Adding it here as well would count it twice.
                            if (Logs[i].DamageType == AoCConstants.eDamageType.None)
                            {
                                gTotalDmg += Logs[i].ActionValue;
                            }
                            break;

                        case AoCConstants.eActionType.OffHandDamage:
                            AttackIndex = GetAttackIndex(OffHandIndex);
                            if (AttackIndex == -1)
                            {                                                               
                                AttackInfo = new stAttackInformation();      
                                AttackInfo.AttackCount = 0;
                                AttackInfo.Crits = 0;                                
                                AttackInfo.Name = "Offhand";
                                AttackInfo.AbilityIndex = OffHandIndex;
                                // ArrayList.Add returns the new row's position, which the
                                // write-back below needs.
                                AttackIndex = gAttacksList.Add(AttackInfo);
                            }
                            else
                            {
                                AttackInfo = (stAttackInformation)gAttacksList[AttackIndex];                
                            }

                            if (Logs[i].WasCrit)
                            {
                                AttackInfo.Crits += 1;
                            }
                            AttackInfo.AttackCount += 1;
                            AttackInfo.TotalDmg += Logs[i].ActionValue;

                            if (Logs[i].WasCrit && Logs[i].ActionValue > AttackInfo.HighestCritHit)
                            {
                                AttackInfo.HighestCritHit = Logs[i].ActionValue;
                            }
                            if (!Logs[i].WasCrit && Logs[i].ActionValue > AttackInfo.HighestHit)
                            {
                                AttackInfo.HighestHit = Logs[i].ActionValue;
                            }
                            // AttackInfo is an unboxed copy, so without this write-back every
                            // change made to it would be lost.
                            gAttacksList[AttackIndex] = AttackInfo;

                            if (Logs[i].DamageType == AoCConstants.eDamageType.None)
                            {
                                gTotalDmg += Logs[i].ActionValue;
                            }
                            break;

                        // Damage and Debuff rows are keyed by the entry's ActionIndex and named
                        // from the static data the first time that ability appears.
                        case AoCConstants.eActionType.Damage:
                        case AoCConstants.eActionType.Debuff:
                            AttackIndex = GetAttackIndex(Logs[i].ActionIndex);
                            if (AttackIndex == -1)
                            {
                                AttackInfo = new stAttackInformation();
                                AttackInfo.AttackCount = 0;
                                AttackInfo.Crits = 0;
                                AttackInfo.Name = AoCStaticData.GetAbilityName(Logs[i].ActionIndex);                                                                   
                                AttackInfo.AbilityIndex = Logs[i].ActionIndex;
                                AttackIndex = gAttacksList.Add(AttackInfo);
                            }
                            else
                            {
                                AttackInfo = (stAttackInformation)gAttacksList[AttackIndex];
                            }

                            if (Logs[i].WasCrit)
                            {
                                AttackInfo.Crits += 1;
                            }
                            AttackInfo.AttackCount += 1;
                            AttackInfo.TotalDmg += Logs[i].ActionValue;

                            if (Logs[i].WasCrit && Logs[i].ActionValue > AttackInfo.HighestCritHit)
                            {
                                AttackInfo.HighestCritHit = Logs[i].ActionValue;
                            }
                            if (!Logs[i].WasCrit && Logs[i].ActionValue > AttackInfo.HighestHit)
                            {
                                AttackInfo.HighestHit = Logs[i].ActionValue;
                            }
                            gAttacksList[AttackIndex] = AttackInfo;

                            if (Logs[i].DamageType == AoCConstants.eDamageType.None)
                            {
                                gTotalDmg += Logs[i].ActionValue;
                            }
                            break;

                        // Heal rows track count, crits and summed healing only. Healing never
                        // enters gTotalDmg or the damage-type rows.
                        case AoCConstants.eActionType.Heal:
                            AttackIndex = GetHealIndex(Logs[i].ActionIndex);
                            if (AttackIndex == -1)
                            {
                                AttackInfo = new stAttackInformation();
                                AttackInfo.AttackCount = 0;
                                AttackInfo.Crits = 0;
                                AttackInfo.Name = AoCStaticData.GetAbilityName(Logs[i].ActionIndex);
                                AttackInfo.AbilityIndex = Logs[i].ActionIndex;
                                AttackIndex = gHealsList.Add(AttackInfo);
                            }
                            else
                            {
                                AttackInfo = (stAttackInformation)gHealsList[AttackIndex];
                            }
                            if (Logs[i].WasCrit)
                            {
                                AttackInfo.Crits += 1;
                            }
                            AttackInfo.AttackCount += 1;
                            AttackInfo.TotalDmg += Logs[i].ActionValue;
                            gHealsList[AttackIndex] = AttackInfo;
                            gTotalHealingDone += Logs[i].ActionValue;
                            break;
                    }

                    // This block runs for any outgoing action type that carries a DamageType, except
                    // heals, which count as healing done. Each type's row is keyed by the enum value
                    // and named by its ToString.
                    if ((Logs[i].DamageType != AoCConstants.eDamageType.None) && (Logs[i].ActionType != AoCConstants.eActionType.Heal))
                    {                        
                        // Damage-type rows reuse the ability lookup, keyed by the enum's integer
                        // value.
                        AttackIndex = GetListIndex(ref gDamageTypes, (int)Logs[i].DamageType);

                        if (AttackIndex == -1)
                        {
                            AttackInfo = new stAttackInformation();
                            AttackInfo.AttackCount = 0;
                            AttackInfo.Crits = 0;
                            AttackInfo.Name = Logs[i].DamageType.ToString();
                            AttackInfo.AbilityIndex = (int)Logs[i].DamageType;
                            AttackIndex = gDamageTypes.Add(AttackInfo);
                        }
                        else
                        {
                            AttackInfo = (stAttackInformation)gDamageTypes[AttackIndex];
                        }

                        if (Logs[i].WasCrit)
                        {
                            AttackInfo.Crits += 1;
                        }

                        if (Logs[i].WasCrit && Logs[i].ActionValue > AttackInfo.HighestCritHit)
                        {
                            AttackInfo.HighestCritHit = Logs[i].ActionValue;
                        }
                        if (!Logs[i].WasCrit && Logs[i].ActionValue > AttackInfo.HighestHit)
                        {
                            AttackInfo.HighestHit = Logs[i].ActionValue;
                        }

                        AttackInfo.AttackCount += 1;
                        AttackInfo.TotalDmg += Logs[i].ActionValue;
                        gDamageTypes[AttackIndex] = AttackInfo;
                        gTotalDmg += Logs[i].ActionValue;
                    }
                }
            }

            // Sorting happens after all rows are final, so the positions returned by Add are only
            // used during the loop.
            gHealsList.Sort(new SorterAttackInformation());
            gAttacksList.Sort(new SorterAttackInformation());

            // Only these two lists are trimmed; gDamageTypes keeps its spare capacity.
            gAttacksList.TrimToSize();
            gHealsList.TrimToSize();
        }

        /// <summary>
        /// Gets the index to a given ability. This is usually because of a new attack or not
        /// Returns -1 if not present
        /// </summary>
        /// <param name="AbilityIndex">The ability to find</param>
        /// <returns></returns>
        private int GetListIndex(ref ArrayList TempList, int AbilityIndex)
        {
            stAttackInformation AttackInfo;

            for (int i = 0; i < TempList.Count; i++)
            {
                AttackInfo = (stAttackInformation)TempList[i];

                if (AttackInfo.AbilityIndex == AbilityIndex)
                {
                    return i;
                }
            }

            return -1;
        }

        private int GetAttackIndex(int AbilityIndex)
        {            
            return GetListIndex(ref gAttacksList, AbilityIndex);
        }

        private int GetHealIndex(int AbilityIndex)
        {
            return GetListIndex(ref gHealsList, AbilityIndex);
        }
    }
}
