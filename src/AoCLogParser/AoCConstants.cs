namespace AoCLogParser
{
    /// <summary>
    /// constants used by program.
    /// </summary>
    public class AoCConstants
    {
        #region EntityType
        /// <summary>
        /// Saved to the data file as integers (NPC Type), so new members go at the end; reordering
        /// changes what saved files mean. Error = 0 is also what an unset field holds.
        /// </summary>
        public enum eEntityType : int
        {
            Error = 0,
            Self,
            Human,
            NPC,
            // special
            None,
            HumanPet,
            NPCBoss,
            // unkown
            Unkown,
        };

        /// <summary>
        /// Saved as integers in the HumanClass attribute, so keep the numbering. Counting starts at
        /// 1, so a default-initialised field holds 0, which is no named class.
        /// </summary>
        public enum eHumanClasses : int
        {
            Unkown = 1,
            PriestOfMitra,
            TempestOfSet,
            BearShaman,
            Guardian,
            Conqueror,
            DarkTemplar,
            Barbarian,
            Ranger,
            Assassin,
            Demonologist,
            Necromancer,
            HeraldOfXotli,
        };

        /// <summary>
        /// Unkown = 0 is what an unset DamageType field holds.
        /// </summary>
        public enum eDamageType : int
        {
            Unkown = 0,
            None,
            Slashing,
            Crushing,
            Piercing,
            Unholy,
            Poison,
            Holy,
            Fire,
            Drowning,
            Frost,
            Electrical,
            Shield,
            Siege,
        };

        public enum eClientStatus : int
        {
            UnkownClient = 0,
            Disconnecting,
            NewClient,
            VersionOutDated,
            VersionOk,
            UserNameOk,
            SendingBadLogs,
        };

        /// <summary>
        /// Starts at 1, so an unset field holds 0, which names no type.
        /// </summary>
        public enum eAbilityType : int
        {
            Unkown = 1,
            Friendly,
            Hostile,
        };

        /// <summary>
        /// Counting starts at Error = 1, so an unset ActionType holds 0, which names no member.
        /// </summary>
        public enum eActionType : int
        {
            /*
            The action played caused the victim to become enraged.
            Error: Died [by] Attack [by] Rank 3 Goblin
            The action died
            Unable to cast ability Slash - cooldown time remaining:
            Unable to cast ability Focused Defense - requires active combat
            Unable to cast ability Sweeping Slash - requires target to be looking at you to attack
            Unable to cast ability Sweeping Slash - out of range
            Your attack [Slash] was blocked by Rank 3 Goblin.
             */
            Error = 1,
            Damage,
            Missed,
            Dodged,
            WhiteDamage,
            OffHandDamage,
            Heal,
            XP,
            SkillPoints,
            Buff,
            Debuff,
            Parried,
            Blocked,
            Absorbed,
            FallDamage,
            SpellNoTarget,
            Died,
            Cast,
            LostMana,
            LostStamina,
            GainedMana,
            GainedStamina,
            PetDied,
            PetMissed,
        };
        #endregion // EntityType

        #region structures
        /// <summary>
        /// NameHash is expected to equal Name.GetHashCode(), as ReadFile sets it. It is computed
        /// per process and never saved.
        /// </summary>
        public struct stEntityHuman
        {
            public string Name;
            public int NameHash;
            public eHumanClasses Class;
        }

        // simple structure to ease with access of data when processing string and is better accessible than 2 string
        public struct stEntityFullName
        {
            public string Name;
            public int NameHash;
            public eEntityType EntityType;
        }

        /// <summary>
        /// Structure for storing a log item to be stored in the db
        /// </summary>
        public struct stSqlEntityFullName
        {
            public string Name;
            public int NameHash;
            public eEntityType EntityType;
            /// <summary>
            /// As a short, SqlIndex cannot exceed 32767.
            /// </summary>
            public short SqlIndex;
        }

        public struct stSqlEntityHuman
        {
            public string Name;
            public int NameHash;
            public short ServerID;
            /// <summary>
            /// As a short, SqlIndex cannot exceed 32767, and ServerID has the same limit.
            /// </summary>
            public short SqlIndex;
            public eHumanClasses Class;
        }

        internal struct stHostileAbility
        {
            internal int AbilityIndex;
            internal eHumanClasses Class;
        }

        public struct stSqlAbility
        {
            public string Name;
            public int NameHash;
            public eAbilityType AbilityType;
            public short SqlIndex;
        }

        public struct stDamageType
        {
            public string Name;   // eleterical
            public int NameHash;
            public eDamageType DamageType; // see enums
        }

        public struct stAbility
        {
            public string Name;
            public int NameHash;
            public eAbilityType AbilityType; // see enums
        }

        public struct stPartyMember
        {
            public string Name;
            public int NameHash;
            public int EntIndex;
            public eHumanClasses Class;
            // for dps recorder
            public System.TimeSpan FullTimeInCombat;
        }

        public struct stEntityTypeValue
        {
            public int EntIndex;
            public eEntityType EntType;
            public int Value;
        }

        /// <summary>
        /// Holds a List reference, so copies of this struct share one LogIndexes list. A default
        /// instance has it null.
        /// </summary>
        public struct stEvents
        {
            // events from system log. ie starting a new encounter attempt etc.
            public string EventName;
            // indexes of log items.
            public System.Collections.Generic.List<int> LogIndexes;
            public int EventID;
            public System.DateTime StartTime;
            public System.DateTime EndTime;
        }

        /// <summary>
        /// Structure for storing a log item to be stored in the db
        /// </summary>
        public struct stLogItem
        {
            // Date and time
            public System.DateTime EventTime;
            // Victim
            public eEntityType VictimType;
            public int VictimIndex;
            // Attacker
            public eEntityType AttackerType;
            public int AttackerIndex;
            // Action
            public eActionType ActionType;
            public int ActionIndex;
            public int ActionValue;
            // Damage
            public eDamageType DamageType;
            // Critical
            public bool WasCrit;
            // Index
            public int EncounterID;
        }
        #endregion // structs
    }
}
