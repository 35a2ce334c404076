/*
 * Keeps process-wide registries that turn names read from combat logs into small integer indices:
 * one list each for NPCs, humans, unresolved names and abilities, plus matching lists whose
 * entries carry SQL indices. Each lookup scans its list linearly, checks a precomputed string hash
 * first and then the full string, and many lookups append the name when it is missing. Because
 * entries here are only appended or updated in place, an index stays tied to the same name as the
 * lists grow. BuildHashedLists must run before any NPC classification, since it fills the boss and
 * pet hash arrays that classification reads, and it also registers the fixed friendly-aura and
 * hostile-ability names as abilities. GetEntityType and GetEntityIndex route a name to the right
 * registry, and the class and aura helpers strip rank suffixes from ability names before matching.
 */
using System;

namespace AoCLogParser
{
    public class AoCStaticData
    {
        public static System.Collections.ArrayList DamageTypes = new System.Collections.ArrayList();
        /// <summary>
        /// One entry per name in the per-class hostile lists below, pairing a class with that
        /// name's position in gAbilityList; BuildHostileAbilityList fills it and
        /// GetClassFromHostileAbility searches it in order.
        /// </summary>
        internal static AoCConstants.stHostileAbility[] gHostileAbilityList;
        /// <summary>
        /// Ability registry whose positions serve as ability indices. Each new entry starts as
        /// Unkown, and only SetAbilityType changes its type afterwards.
        /// </summary>
        public static System.Collections.Generic.List<AoCConstants.stAbility> gAbilityList = new System.Collections.Generic.List<AoCConstants.stAbility>();
        /// <summary>
        /// Holds entries carrying a caller-supplied SqlIndex; it is searched by name and hash, not
        /// by position.
        /// </summary>
        public static System.Collections.Generic.List<AoCConstants.stSqlAbility> gSqlAbilityList = new System.Collections.Generic.List<AoCConstants.stSqlAbility>();
        /// <summary>
        /// Holds boxed structs, either stEntityFullName or stSqlEntityFullName depending on which
        /// methods fill it. The readers cast to one or the other, so the list must hold only the
        /// kind its readers expect, or the cast throws InvalidCastException.
        /// </summary>
        public static System.Collections.ArrayList gNPCList = new System.Collections.ArrayList();
        /// <summary>
        /// Same rule as gNPCList: readers cast entries to stEntityHuman or to stSqlEntityHuman, so
        /// one run must fill it with one kind only.
        /// </summary>
        public static System.Collections.ArrayList gHumanList = new System.Collections.ArrayList();
        /// <summary>
        /// Names that matched no human or NPC entry; GetEntityType adds them here with type Unkown
        /// so that other code can reclassify them later through SetUnkownType.
        /// </summary>
        public static System.Collections.ArrayList gUnkownList = new System.Collections.ArrayList();
        private static RomanConverter gRomanConverter = new RomanConverter();
        /// <summary>
        /// Positions in gAbilityList of every friendly aura name, built by BuildFriendlyAuraList.
        /// The values are ability indices, not string hashes.
        /// </summary>
        private static int[] gFriendAuraList;

        /// <summary>
        /// This array and the gFriendlyAuraList arrays below are only read by
        /// BuildFriendlyAuraList, which flattens them into gFriendAuraList. Grouping them by class
        /// has no effect on matching.
        /// </summary>
        public static string[] FriendlyAuraList = new string[]
				{
                    "Vindicator",
                    "Damnation of Set"
				};
        public static string[] gFriendlyAuraListDarkTemplar = new string[]
				{
					"Aura of Infusion",
					"Aura of Dread",
					"Sadism",
					"Martyrdom",
					"Exhilarating Martyrdom"
				};
        public static string[] gFriendlyAuraListGuardian = new string[]
				{
					"Battle Cry",
					"Stand Your Ground",
					"Hoarfrost"					
				};
        public static string[] gFriendlyAuraListConq = new string[]
				{
					"Incite the Ranks",
					"Inspire the Ranks",
					"Rally",
					"Furious Inspiration"
				};
        public static string[] gFriendlyAuraListHerald = new string[]
				{
					"Arcane Abatement",
					"Contract of Protection",
					"Improved Fiery Weapons"
				};
        public static string[] gFriendlyAuraListNecro = new string[]
				{
					"Quell the Ether"
				};
        public static string[] gFriendlyAuraListDemo = new string[]
				{
					"Mystic Suppression",
					"Protection of Set",
					"Demonic War"
				};
        public static string[] gFriendlyAuraListAssassin = new string[]
				{
					"Necrotic leech",
					"Distraction"
				};
        public static string[] gFriendlyAuraListBarb = new string[]
				{
					"Thirst for Blood"
				};
        public static string[] gFriendlyAuraListRanger = new string[]
				{
					"Absolute Precision"
				};
        public static string[] gFriendlyAuraListToS = new string[]
				{
					"Regalia of the Storm",
					"Coalesce Ether",
					"Mark of Set",
					"Storm Nimbus",
					"Divison of Chaos",
					"Divison of Law"
				};
        public static string[] gFriendlyAuraListPoM = new string[]
				{
					"Divine Vigor",
					"Devotional Prayer",
					"Emanation of Life",
					"Guardian Spirit"
				};
        public static string[] gFriendlyAuraListBear = new string[]
				{
					"Rune of Aggression",
					"Rune of Resistance",
					"Balance of Nature"
				};
        /// <summary>
        /// Exact, case-sensitive names; IsHumanPet matches these through the parallel
        /// gHumanPetHashList.
        /// </summary>
        public static string[] gHumanPetList = new string[]
				{
                    "Mutilator",
					"Corruptor",
					"Blighted One",
					"Arcanist",
					"Harvester",
					"Reaper",
					"Archmagus",
					"Blood Arcanist",
					"Life-stealer",
					"Living Firestorm",
					"Chained Demon",
					"Stormblast",
					"Fettered Demon",
					"Cyclone",
					"Idol of Set",
					"Manifestation of Mitra"
				};
        /// <summary>
        /// Matched by prefix with StartsWith, which by default compares using the current culture,
        /// so any name that begins with one of these entries counts as a boss.
        /// </summary>
        private static string[] gBossStartName = new string[]
				{
					// mainly for repeated bosses who can't be differentiated other than name.
					"Princess",
				};
        /// <summary>
        /// Parallel to gHumanPetList (element i is gHumanPetList[i].GetHashCode()). It stays null
        /// until BuildHashedLists runs.
        /// </summary>
        private static int[] gHumanPetHashList;
        /// <summary>
        /// Exact, case-sensitive names that IsNPCBoss matches through gBossNameHashList, so an
        /// entry only matches a name with identical casing.
        /// </summary>
        private static string[] gBossNamesList = new string[] 
				{
					"Vengeful Drowned One",
					"Ancient Dark Beast",
					"Ancient Blood Defiler",
					"Princess Akivasha",
					"Acheronian Warlord",
                    "Kyllikki",
                    "Champion of the Honorguard",
                    "Vistrix",
                    "Yakhmar",
                    "Sabazios the Insane",
                    "Yarekma the Soul Eater",
                    "Excorant the Golem Master",
                    "Ahazu-Zagam",
                    "Excorant the Golem Master",
                    "Ahazu-Zagam",
                    "Succubus",
                    "incubus",
                    "Thoth-Amon"                    
				};
        /// <summary>
        /// Parallel to gBossNamesList and null until BuildBossList runs. string.GetHashCode can
        /// differ between processes on modern .NET, so these hashes are only valid against hashes
        /// computed in the same run.
        /// </summary>
        private static int[] gBossNameHashList;
        /// <summary>
        /// Hostile ability names per class; BuildHostileAbilityList tags each name with its class
        /// so that a damage ability seen in a log can reveal who used it.
        /// </summary>
        private static string[] gHostileAbilityListAssassin = new string[] { "Dread Venom", "Swift Strikes", "Grim Curruption", "Dark Weapons", "Swift Ending", "Grim Corruption" };
        private static string[] gHostileAbilityListRanger = new string[] { "Fire Stance", "Piercing Shot", "Armor Ripper", "Bleeding Puncture" };
        private static string[] gHostileAbilityListBarbar = new string[] {"Gushing Wounds","Sever","Cyclone of Steel","Staggering Blow","Butcher","Deep Wounds"};
        private static string[] gHostileAbilityListDemo = new string[] {"Incinerate","Hellfire Stream","Shock","Chained Shockstrine","Shockingblast"};
        private static string[] gHostileAbilityListHerald = new string[] {"Hellfire Breath","Flame Lash"};
        private static string[] gHostileAbilityListNecro = new string[] {"Flesh to Worms","Lifestrike","Mark of the Devourer","Chill","Grip of Death"};
        private static string[] gHostileAbilityListToS = new string[] {"Lightning Arc","Column Lightning","Storm Throne","Storm Crown"};
        private static string[] gHostileAbilityListPoM = new string[] {"Rebuke","Smite"};
        private static string[] gHostileAbilityListBear = new string[] {"Shrewd Blow","Ursine Brawl","Shrewd Blow"};
        private static string[] gHostileAbilityListGuardian = new string[] {"Counterstrike","Bleeding Counterstrike","Dulling Blow","Guard Destroyer","Skewer","Flashing Arc","Storm Blade"};
        private static string[] gHostileAbilityListDarkTemplar = new string[] {"Leech Life","Enraging Strike","A Soul for our Feast","Mystical Bane"};
        private static string[] gHostileAbilityListConq = new string[] {"Dancing Steel","Bloodbath","Feint Attack","Improved Feint Attack","Hail of Furious Strikes","Batter Aside"};

        /// <summary>
        /// The call order does not matter among these four, but all of them must finish before
        /// IsNPCBoss or IsHumanPet runs, because those read the hash arrays built here. A second
        /// call rebuilds the arrays, and GetAbilityIndex finds the names already registered, so it
        /// adds no ability entries.
        /// </summary>
        public static void BuildHashedLists()
        {
            BuildFriendlyAuraList();
            BuildHumanPetList();
            BuildBossList();
            BuildHostileAbilityList();
        }

        /// <summary>
        /// Precomputes one hash per boss name so that IsNPCBoss compares ints first and runs the
        /// string comparison only when the hashes are equal.
        /// </summary>
        private static void BuildBossList()
        {
            // create an array of string hash codes that can be checked at speed
            gBossNameHashList = new int[gBossNamesList.Length];
            for (int i = 0; i < gBossNamesList.Length; i++)
            {
                gBossNameHashList[i] = gBossNamesList[i].GetHashCode();
            }
        }
        /// <summary>
        /// Same scheme as BuildBossList, for the pet names that IsHumanPet checks.
        /// </summary>
        private static void BuildHumanPetList()
        {
            // create an array of string hash codes that can be checked at speed
            gHumanPetHashList = new int[gHumanPetList.Length];
            for (int i = 0; i < gHumanPetList.Length; i++)
            {
                gHumanPetHashList[i] = gHumanPetList[i].GetHashCode();
            }
        }
        /// <summary>
        /// Flattens all friendly aura arrays into ability indices. Each name goes through
        /// GetAbilityIndex, which appends the name to gAbilityList as Unkown if it is missing, so
        /// building this list also seeds the ability registry.
        /// </summary>
        private static void BuildFriendlyAuraList()
        {
            // The total must count every array that is looped over below; an array added to the
            // loops but left out of this sum would overflow gFriendAuraList.
            int TotalSize = FriendlyAuraList.Length+
				gFriendlyAuraListDarkTemplar.Length +
				gFriendlyAuraListGuardian.Length +
				gFriendlyAuraListConq.Length +
				gFriendlyAuraListAssassin.Length +
				gFriendlyAuraListBarb.Length +
				gFriendlyAuraListRanger.Length +
				gFriendlyAuraListToS.Length +
				gFriendlyAuraListPoM.Length +
				gFriendlyAuraListBear.Length +
				gFriendlyAuraListDemo.Length +
				gFriendlyAuraListHerald.Length +
				gFriendlyAuraListNecro.Length;

            gFriendAuraList = new int[TotalSize];

            // Counter is the next free slot and carries over across all the loops. The loops run
            // in a different order from the sum above, which is harmless because
            // IsFriendlyPartyOrRaidAura only tests membership.
            int Counter = 0;
            for (int i = 0; i < FriendlyAuraList.Length; i++)
            {
                // The ref argument is the array element itself; GetAbilityIndex only reads it
                // here.
                gFriendAuraList[Counter] = GetAbilityIndex(ref FriendlyAuraList[i], FriendlyAuraList[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListDarkTemplar.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListDarkTemplar[i], gFriendlyAuraListDarkTemplar[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListGuardian.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListGuardian[i], gFriendlyAuraListGuardian[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListConq.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListConq[i], gFriendlyAuraListConq[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListDemo.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListDemo[i], gFriendlyAuraListDemo[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListHerald.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListHerald[i], gFriendlyAuraListHerald[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListNecro.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListNecro[i], gFriendlyAuraListNecro[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListAssassin.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListAssassin[i], gFriendlyAuraListAssassin[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListBarb.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListBarb[i], gFriendlyAuraListBarb[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListRanger.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListRanger[i], gFriendlyAuraListRanger[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListToS.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListToS[i], gFriendlyAuraListToS[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListPoM.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListPoM[i], gFriendlyAuraListPoM[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gFriendlyAuraListBear.Length; i++)
            {
                gFriendAuraList[Counter] = GetAbilityIndex(ref gFriendlyAuraListBear[i], gFriendlyAuraListBear[i].GetHashCode());
                Counter++;
            }            
        }
        /// <summary>
        /// Builds gHostileAbilityList from the per-class arrays and registers each name in
        /// gAbilityList on the way, as BuildFriendlyAuraList does.
        /// </summary>
        private static void BuildHostileAbilityList()
        {
            // As with the friendly list, this sum must cover exactly the arrays looped over below.
            int TotalSize = gHostileAbilityListRanger.Length +
                gHostileAbilityListAssassin.Length +
                gHostileAbilityListBarbar.Length +
                gHostileAbilityListDemo.Length +
                gHostileAbilityListHerald.Length +
                gHostileAbilityListNecro.Length +
                gHostileAbilityListToS.Length +
                gHostileAbilityListPoM.Length +
                gHostileAbilityListBear.Length +
                gHostileAbilityListGuardian.Length +
                gHostileAbilityListDarkTemplar.Length +
                gHostileAbilityListConq.Length;

            gHostileAbilityList = new AoCConstants.stHostileAbility[TotalSize];

            int Counter = 0;
            for (int i = 0; i < gHostileAbilityListRanger.Length; i++)
            {
                // Assigning a field through an array element writes into the array slot itself, so
                // this works on structs without copying the element back (unlike List indexing in
                // SetAbilityType).
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.Ranger;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListRanger[i], gHostileAbilityListRanger[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListAssassin.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.Assassin;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListAssassin[i], gHostileAbilityListAssassin[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListBarbar.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.Barbarian;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListBarbar[i], gHostileAbilityListBarbar[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListDemo.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.Demonologist;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListDemo[i], gHostileAbilityListDemo[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListHerald.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.HeraldOfXotli;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListHerald[i], gHostileAbilityListHerald[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListNecro.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.Necromancer;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListNecro[i], gHostileAbilityListNecro[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListToS.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.TempestOfSet;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListToS[i], gHostileAbilityListToS[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListPoM.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.PriestOfMitra;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListPoM[i], gHostileAbilityListPoM[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListBear.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.BearShaman;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListBear[i], gHostileAbilityListBear[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListGuardian.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.Guardian;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListGuardian[i], gHostileAbilityListGuardian[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListDarkTemplar.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.DarkTemplar;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListDarkTemplar[i], gHostileAbilityListDarkTemplar[i].GetHashCode());
                Counter++;
            }
            for (int i = 0; i < gHostileAbilityListConq.Length; i++)
            {
                gHostileAbilityList[Counter].Class = AoCConstants.eHumanClasses.Conqueror;
                gHostileAbilityList[Counter].AbilityIndex = GetAbilityIndex(ref gHostileAbilityListConq[i], gHostileAbilityListConq[i].GetHashCode());
                Counter++;
            }
        }

        /// <summary>
        /// These three return how many entries each registry holds, which is also the index the
        /// next appended entry will get.
        /// </summary>
        public static int GetNPCListSize()
        {
            return gNPCList.Count;
        }
        public static int GeHumanListSize()
        {
            return gHumanList.Count;
        }
        public static int GetUnkownListSize()
        {
            return gUnkownList.Count;
        }

        /// <summary>
        /// Returns the list position of a matching stSqlEntityFullName, or -1 when none matches; it
        /// never adds, whatever AutoAdd says. AddSqlNPCIndex does the adding.
        /// </summary>
        public static int GetSqlNPCIndex(ref string EntName, int EntNameHash, bool AutoAdd)
        {
            int i;
            for (i = 0; i < gNPCList.Count; i++)
            {
                AoCConstants.stSqlEntityFullName ent = (AoCConstants.stSqlEntityFullName)gNPCList[i];
                if ((ent.NameHash == EntNameHash) && (ent.Name == EntName))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Appends without checking for an existing entry. The stored hash is taken from the name
        /// itself, so later lookups succeed when callers pass EntName.GetHashCode(). SqlIndex is
        /// the list position at insertion (the first entry gets 0, the second 1, and so on).
        /// </summary>
        public static void AddSqlNPCIndex(ref string EntName, int EntNameHash, AoCConstants.eEntityType EntType)
        {
            AoCConstants.stSqlEntityFullName ent = new AoCConstants.stSqlEntityFullName();
            ent.Name = EntName;
            ent.NameHash = ent.Name.GetHashCode();
            ent.EntityType = EntType;
            ent.SqlIndex = (short)gNPCList.Count;
            gNPCList.Add(ent);
        }
        /// <summary>
        /// Unlike the overload above, this one returns the stored SqlIndex rather than the list
        /// position, and -1 when there is no match.
        /// </summary>
        public static short GetSqlNPCIndex(ref string EntName, int EntNameHash)
        {
            for (int i = 0; i < gNPCList.Count; i++)
            {
                AoCConstants.stSqlEntityFullName ent = (AoCConstants.stSqlEntityFullName)gNPCList[i];
                if ((ent.NameHash == EntNameHash) && (ent.Name == EntName))
                    return ent.SqlIndex;
            }
            return -1;
        }
        /// <summary>
        /// Returns the position of an existing entry. Otherwise it classifies the name: bosses are
        /// tested first, then pets, and each is added even when AutoAdd is false. A plain NPC is
        /// added only when AutoAdd is true. ArrayList.Add returns the new position, so the result
        /// is always a valid index or -1.
        /// </summary>
        public static int GetNPCIndex(ref string EntName, int EntNameHash, bool AutoAdd)
        {
            int i;
            for (i = 0; i < gNPCList.Count; i++)
            {
                AoCConstants.stEntityFullName ent = (AoCConstants.stEntityFullName)gNPCList[i];
                if ((ent.NameHash == EntNameHash) && (ent.Name == EntName))
                    return i;
            }

            // Requires BuildHashedLists to have run; otherwise gBossNameHashList is null and
            // IsNPCBoss throws. Example: "Princess Akivasha" matches through the hash list, and
            // any other name starting with "Princess" matches through gBossStartName.
            if (IsNPCBoss(ref EntName, EntNameHash))
            {
                AoCConstants.stEntityFullName newEnt = new AoCConstants.stEntityFullName();
                newEnt.Name = EntName;
                newEnt.NameHash = EntNameHash;
                newEnt.EntityType = AoCConstants.eEntityType.NPCBoss;
                return gNPCList.Add(newEnt);
            }
            if (IsHumanPet(ref EntName, EntNameHash))
            {
                AoCConstants.stEntityFullName newEnt = new AoCConstants.stEntityFullName();
                newEnt.Name = EntName;
                newEnt.NameHash = EntNameHash;
                newEnt.EntityType = AoCConstants.eEntityType.HumanPet;
                return gNPCList.Add(newEnt);
            }

            if (AutoAdd)
            {
                AoCConstants.stEntityFullName newEnt = new AoCConstants.stEntityFullName();
                newEnt.Name = EntName;
                newEnt.NameHash = EntNameHash;
                newEnt.EntityType = AoCConstants.eEntityType.NPC;
                return gNPCList.Add(newEnt);
            }
            return -1;
        }

        /// <summary>
        /// Index must come from GetNPCIndex; an out-of-range value makes ArrayList throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string GetNPCName(int Index)
        {
            return ((AoCConstants.stEntityFullName)gNPCList[Index]).Name;
        }

        public static AoCConstants.eEntityType GetNPCType(int Index)
        {
            return ((AoCConstants.stEntityFullName)gNPCList[Index]).EntityType;
        }

        /// <summary>
        /// Never returns -1. A name that is not yet registered is appended as Unkown and its new
        /// position is returned, so even read-only-looking callers can grow gAbilityList.
        /// </summary>
        public static int GetAbilityIndex(ref string EntName, int EntNameHash)
        {
            for (int i = 0; i < gAbilityList.Count; i++)
            {
                if ((gAbilityList[i].NameHash == EntNameHash) && (gAbilityList[i].Name == EntName))
                    return i;
            }

            // if not found add it and return that
            AoCConstants.stAbility newEnt = new AoCConstants.stAbility();
            newEnt.Name = EntName;
            newEnt.NameHash = EntNameHash;
            newEnt.AbilityType = AoCConstants.eAbilityType.Unkown;
            gAbilityList.Add(newEnt);

            return gAbilityList.Count - 1;
        }

        /// <summary>
        /// Same search as the two-argument overload, but a missing name is added only when AutoAdd
        /// is true; otherwise the result is -1.
        /// </summary>
        public static int GetAbilityIndex(ref string EntName, int EntNameHash, bool AutoAdd)
        {
            for (int i = 0; i < gAbilityList.Count; i++)
            {
                if ((gAbilityList[i].NameHash == EntNameHash) && (gAbilityList[i].Name == EntName))
                    return i;
            }

            if (AutoAdd)
            {
                AoCConstants.stAbility newEnt = new AoCConstants.stAbility();
                newEnt.Name = EntName;
                newEnt.NameHash = EntNameHash;
                newEnt.AbilityType = AoCConstants.eAbilityType.Unkown;
                gAbilityList.Add(newEnt);
                return gAbilityList.Count - 1;
            }
            else
                return -1;
        }

        /// <summary>
        /// Matches on hash and then name, and returns the stored SqlIndex rather than the list
        /// position; -1 when absent.
        /// </summary>
        public static short GetSqlAbilityIndex(ref string EntName, int EntNameHash)
        {
            for (int i = 0; i < gSqlAbilityList.Count; i++)
            {
                if ((gSqlAbilityList[i].NameHash == EntNameHash) && (gSqlAbilityList[i].Name == EntName))
                    return gSqlAbilityList[i].SqlIndex;
            }
            return -1;
        }
        /// <summary>
        /// Appends without checking for duplicates and echoes the given SqlIndex back, so a caller
        /// can write "idx = GetSqlAbilityIndex(...); if (idx == -1) idx = AddSqlAbilityIndex(...)"
        /// in one flow.
        /// </summary>
        public static short AddSqlAbilityIndex(ref string EntName, int EntNameHash, short SqlIndex)
        {
            AoCConstants.stSqlAbility newEnt = new AoCConstants.stSqlAbility();
            newEnt.Name = EntName;
            newEnt.NameHash = EntNameHash;
            newEnt.AbilityType = AoCConstants.eAbilityType.Unkown;
            newEnt.SqlIndex = SqlIndex;
            gSqlAbilityList.Add(newEnt);
            return SqlIndex;
        }

        public static string GetAbilityName(int AbilityIndex)
        {
            return gAbilityList[AbilityIndex].Name;
        }
        public static AoCConstants.eAbilityType GetAbilityType(int AbilityIndex)
        {
            return gAbilityList[AbilityIndex].AbilityType;
        }
        /// <summary>
        /// List&lt;T&gt; indexing returns a copy of the struct, so the changed copy must be written
        /// back to the same slot or the change is lost.
        /// </summary>
        public static void SetAbilityType(int AbilityIndex, AoCConstants.eAbilityType NewType)
        {
            AoCConstants.stAbility ThisAbility = gAbilityList[AbilityIndex];
            ThisAbility.AbilityType = NewType;
            gAbilityList[AbilityIndex] = ThisAbility;
        }

        /// <summary>
        /// Walks the logs in order and returns the class of the first damage action, made by this
        /// human, whose ability maps to a class; later actions are never checked. Entries with
        /// ActionIndex -1 are skipped before the lookup because they name no ability. Returns
        /// Unkown when nothing matches, including when Logs is empty.
        /// </summary>
        public static AoCConstants.eHumanClasses GetHumanClassFromHostileAbility(ref System.Collections.Generic.List<AoCConstants.stLogItem> Logs, int EntIndex)
        {
            AoCConstants.eHumanClasses RetClass = AoCConstants.eHumanClasses.Unkown;
            for (int i = 0; i < Logs.Count; i++)
            {
                AoCConstants.stLogItem ThisLog = Logs[i];
                if (ThisLog.AttackerType == AoCConstants.eEntityType.Human
                    && ThisLog.AttackerIndex == EntIndex
                    && ThisLog.ActionIndex != -1
                    && ThisLog.ActionType == AoCConstants.eActionType.Damage)
                {
                    RetClass = GetClassFromHostileAbility(ThisLog.ActionIndex);
                    if (RetClass != AoCConstants.eHumanClasses.Unkown)
                        return RetClass;
                }
            }
            return AoCConstants.eHumanClasses.Unkown;
        }
        /// <summary>
        /// Reduces a logged ability name to its base name and then finds the class that owns it.
        /// Example: for "Smite (X)", IndexOf('(') is 6, and Remove(5) drops the space before it and
        /// everything after, leaving "Smite". A name without parentheses loses its last word only
        /// when gRomanConverter.ToInt does not return -1 for that word.
        /// </summary>
        private static AoCConstants.eHumanClasses GetClassFromHostileAbility(int AbilityIndex)
        {
            string AbilityName = GetAbilityName(AbilityIndex);

            int pos = AbilityName.IndexOf('(');
            if (pos != -1)
            {
                AbilityName = AbilityName.Remove(pos - 1);
                // This GetAbilityIndex overload appends the stripped base name to gAbilityList if
                // it is missing, so each new suffix form adds at most one base entry.
                AbilityIndex = GetAbilityIndex(ref AbilityName, AbilityName.GetHashCode());
            }
            else
            {
                pos = AbilityName.LastIndexOf(' ');
                if (pos != -1)
                {
                    string postFix = AbilityName.Substring(pos + 1);
                    int romanNumber = gRomanConverter.ToInt(postFix);
                    // The last word is removed only when the converter accepts it; otherwise the
                    // full name is looked up unchanged, because Remove is skipped but the lookup
                    // still runs.
                    if (romanNumber != -1)
                    {
                        AbilityName = AbilityName.Remove(pos);
                    }
                    AbilityIndex = GetAbilityIndex(ref AbilityName, AbilityName.GetHashCode());
                }
                else
                {
                    AbilityIndex = GetAbilityIndex(ref AbilityName, AbilityName.GetHashCode());
                }
            }
            // Linear scan that returns the first entry whose ability index matches; a base name
            // that is not in any hostile array falls through to Unkown.
            for (int i = 0; i < gHostileAbilityList.Length; i++)
            {
                if (gHostileAbilityList[i].AbilityIndex == AbilityIndex)
                {
                    return gHostileAbilityList[i].Class;
                }
            }
            return AoCConstants.eHumanClasses.Unkown;
        }

        /// <summary>
        /// Human registry lookup; entries added here start with class Unkown until SetHumanClass
        /// sets it, for example from GetHumanClassFromHostileAbility.
        /// </summary>
        public static int GetHumanIndex(ref string EntName, int EntNameHash, bool AutoAdd)
        {
            int i;
            for (i = 0; i < gHumanList.Count; i++)
            {
                AoCConstants.stEntityHuman ent = (AoCConstants.stEntityHuman)gHumanList[i];
                if ((ent.NameHash == EntNameHash) && (ent.Name == EntName))
                    return i;
            }

            if (AutoAdd)
            {
                AoCConstants.stEntityHuman newEnt = new AoCConstants.stEntityHuman();
                newEnt.Name = EntName;
                newEnt.NameHash = EntNameHash;
                newEnt.Class = AoCConstants.eHumanClasses.Unkown;
                return gHumanList.Add(newEnt);
            }
            return -1;
        }
        /// <summary>
        /// The server ID is part of the match, so the same name on two servers counts as two
        /// humans. Returns the stored SqlIndex, or -1.
        /// </summary>
        public static short GetHumanSqlIndex(ref string EntName, int EntNameHash, short ServerID)
        {
            int i;
            for (i = 0; i < gHumanList.Count; i++)
            {
                AoCConstants.stSqlEntityHuman ent = (AoCConstants.stSqlEntityHuman)gHumanList[i];
                if ((ent.NameHash == EntNameHash) && (ent.Name == EntName) && (ent.ServerID == ServerID))
                    return (short)ent.SqlIndex;
            }
            return -1;
        }
        /// <summary>
        /// Appends without a duplicate check and returns the supplied SqlIndex, not the list
        /// position.
        /// </summary>
        public static int AddHumanSqlIndex(ref string EntName, int EntNameHash, short ServerID, short SqlIndex)
        {
            AoCConstants.stSqlEntityHuman newEnt = new AoCConstants.stSqlEntityHuman();
            newEnt.Name = EntName;
            newEnt.NameHash = EntNameHash;
            newEnt.Class = AoCConstants.eHumanClasses.Unkown;
            newEnt.ServerID = ServerID;
            newEnt.SqlIndex = SqlIndex;
            gHumanList.Add(newEnt);
            return newEnt.SqlIndex;
        }

        public static string GetHumanName(int Index)
        {
            return ((AoCConstants.stEntityHuman)gHumanList[Index]).Name;
        }
        public static AoCConstants.eHumanClasses GetHumanClass(int Index)
        {
            return ((AoCConstants.stEntityHuman)gHumanList[Index]).Class;
        }
        /// <summary>
        /// Unboxing yields a copy of the struct, so the changed copy must be stored back into the
        /// ArrayList slot; without that line the class would never change.
        /// </summary>
        public static void SetHumanClass(int Index, AoCConstants.eHumanClasses Class)
        {
            AoCConstants.stEntityHuman newEnt = (AoCConstants.stEntityHuman)gHumanList[Index];
            newEnt.Class = Class;
            gHumanList[Index] = newEnt;
        }

        /// <summary>
        /// Same search-then-optional-append pattern as GetHumanIndex; new entries get type Unkown.
        /// </summary>
        public static int GetUnkownIndex(ref string EntName, int EntNameHash, bool AutoAdd)
        {
            int i;
            for (i = 0; i < gUnkownList.Count; i++)
            {
                AoCConstants.stEntityFullName ent = (AoCConstants.stEntityFullName)gUnkownList[i];
                if ((ent.NameHash == EntNameHash) && (ent.Name == EntName))
                    return i;
            }

            if (AutoAdd)
            {
                AoCConstants.stEntityFullName newEnt = new AoCConstants.stEntityFullName();
                newEnt.Name = EntName;
                newEnt.NameHash = EntNameHash;
                newEnt.EntityType = AoCConstants.eEntityType.Unkown;
                return gUnkownList.Add(newEnt);

            }
            return -1;
        }

        /// <summary>
        /// Returns a copy; changing it does not change the list, so use SetUnkownType to update the
        /// stored entry.
        /// </summary>
        public static AoCConstants.stEntityFullName GetUnkownEnt(int EntIndex)
        {
            return (AoCConstants.stEntityFullName)gUnkownList[EntIndex];
        }

        /// <summary>
        /// Unbox, change and store back, for the same reason as SetHumanClass.
        /// </summary>
        public static void SetUnkownType(int EntIndex, AoCConstants.eEntityType NewType)
        {
            AoCConstants.stEntityFullName UEnt = (AoCConstants.stEntityFullName)gUnkownList[EntIndex];
            UEnt.EntityType = NewType;
            gUnkownList[EntIndex] = UEnt;
        }
        public static string GetUnkownName(int Index)
        {
            return ((AoCConstants.stEntityFullName)gUnkownList[Index]).Name;
        }

        /// <summary>
        /// The int hash comparison rejects most names cheaply; string equality then rules out hash
        /// collisions. Names that miss the exact list still pass if they start with an entry of
        /// gBossStartName.
        /// </summary>
        private static bool IsNPCBoss(ref string EntName, int EntNameHash)
        {
            int i;
            for (i = 0; i < gBossNamesList.Length; i++)
            {
                if (gBossNameHashList[i] == EntNameHash)
                {
                    if (EntName == gBossNamesList[i])
                        return true;
                }
            }
            for (int j = 0; j < gBossStartName.Length; j++)
            {
                if (EntName.StartsWith(gBossStartName[j]))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Exact matches only, with no prefix rule, unlike IsNPCBoss.
        /// </summary>
        private static bool IsHumanPet(ref string EntName, int EntNameHash)
        {
            int i;
            for (i = 0; i < gHumanPetList.Length; i++)
            {
                if (gHumanPetHashList[i] == EntNameHash)
                {
                    if (EntName == gHumanPetList[i])
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only a parenthesized suffix is stripped here (for "Rally (X)" the lookup uses "Rally");
        /// a trailing rank word is not removed, so such a name must appear in full in the friendly
        /// lists to match. The base-name lookup may append to gAbilityList.
        /// </summary>
        public static bool IsFriendlyPartyOrRaidAura(int AuraIndex)
        {
            string AbilityName = GetAbilityName(AuraIndex);

            int pos = AbilityName.IndexOf('(');
            if (pos != -1)
            {
                AbilityName = AbilityName.Remove(pos - 1);
                AuraIndex = GetAbilityIndex(ref AbilityName, AbilityName.GetHashCode());
            }
            for (int i = 0; i < gFriendAuraList.Length; i++)
            {
                if (gFriendAuraList[i] == AuraIndex)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Resolution order matters. A name containing a space goes to GetNPCIndex with AutoAdd
        /// true, which always returns an index, so every multi-word name is settled there as NPC,
        /// boss or pet. Only single-word names reach the self check, then the human list, then the
        /// NPC list, and finally land in the unknown list.
        /// </summary>
        public static AoCConstants.eEntityType GetEntityType(ref string EntName, int EntNameHash)
        {
            int Index;
            if (EntName.IndexOf(' ') != -1)
            {
                Index = GetNPCIndex(ref EntName, EntNameHash, true);
                if (Index != -1)
                {
                    return GetNPCType(Index);
                }
            }

            // These exact spellings are matched case-sensitively, so a variant such as "YOU" falls
            // through to the lookups below.
            if ((EntName == "You") || (EntName == "you") || (EntName == "Your"))
            {
                return AoCConstants.eEntityType.Self;
            }

            Index = GetHumanIndex(ref EntName, EntNameHash, false);
            if (Index != -1)
            {
                return AoCConstants.eEntityType.Human;
            }

            // Even with AutoAdd false, a single-word boss or pet name such as "Kyllikki" is added
            // here and returned as NPCBoss, because GetNPCIndex adds bosses and pets
            // unconditionally.
            Index = GetNPCIndex(ref EntName, EntNameHash, false);
            if (Index != -1)
            {
                return GetNPCType(Index);
            }

            // The index is discarded; the call only registers the name in gUnkownList so that
            // GetUnkownIndex finds it later.
            Index = GetUnkownIndex(ref EntName, EntNameHash, true);
            return AoCConstants.eEntityType.Unkown;
        }

        /// <summary>
        /// Enum values whose names run words together get spaced display text; the others use the
        /// enum name as is, and any value not listed, Unkown included, returns "Unkown".
        /// </summary>
        public static string GetClassName(AoCConstants.eHumanClasses Class)
        {
            switch (Class)
            {
                case AoCConstants.eHumanClasses.TempestOfSet:
                    return "Tempest Of Set";
                case AoCConstants.eHumanClasses.BearShaman:
                    return "Bear Shaman";
                case AoCConstants.eHumanClasses.PriestOfMitra:
                    return "Priest Of Mitra";
                case AoCConstants.eHumanClasses.Assassin:
                case AoCConstants.eHumanClasses.Barbarian:
                case AoCConstants.eHumanClasses.Ranger:
                    return Class.ToString();
                case AoCConstants.eHumanClasses.DarkTemplar:
                    return "Dark Templar";
                case AoCConstants.eHumanClasses.Conqueror:
                case AoCConstants.eHumanClasses.Guardian:
                    return Class.ToString();
                case AoCConstants.eHumanClasses.Demonologist:
                    return Class.ToString();
                case AoCConstants.eHumanClasses.HeraldOfXotli:
                    return "Herald Of Xotli";
                case AoCConstants.eHumanClasses.Necromancer:
                    return Class.ToString();
                default:
                    return AoCConstants.eHumanClasses.Unkown.ToString();
            }
        }

        /// <summary>
        /// Resolves the type first, which can add the name to the NPC or unknown list, and then
        /// looks the index up in the matching registry. Self has no registry, so a "You" name
        /// reaches the default branch and throws.
        /// </summary>
        public static int GetEntityIndex(ref string EntName, int EntNameHash)
        {
            AoCConstants.eEntityType EntType = GetEntityType(ref EntName, EntNameHash);
            switch (EntType)
            {
                case AoCConstants.eEntityType.Human:
                    return GetHumanIndex(ref EntName, EntNameHash, false);
                case AoCConstants.eEntityType.NPC:
                case AoCConstants.eEntityType.HumanPet:
                case AoCConstants.eEntityType.NPCBoss:
                    return GetNPCIndex(ref EntName, EntNameHash, false);
                case AoCConstants.eEntityType.Unkown:
                    return GetUnkownIndex(ref EntName, EntNameHash, false);                    
                default:
                    throw (new Exception("GetEntityIndex unhanded ePersonType"));
            }
        }
        /// <summary>
        /// Skips classification and trusts the given type, so a name stored under a different type
        /// comes back as -1. Bosses and pets are an exception, since GetNPCIndex adds them even
        /// with AutoAdd false.
        /// </summary>
        public static int GetEntityIndex(ref string EntName, int EntNameHash, AoCConstants.eEntityType EntType)
        {
            switch (EntType)
            {
                case AoCConstants.eEntityType.Human:
                    return GetHumanIndex(ref EntName, EntNameHash, false);
                case AoCConstants.eEntityType.NPC:
                case AoCConstants.eEntityType.HumanPet:
                case AoCConstants.eEntityType.NPCBoss:
                    return GetNPCIndex(ref EntName, EntNameHash, false);
                case AoCConstants.eEntityType.Unkown:
                    return GetUnkownIndex(ref EntName, EntNameHash, false);
                default:
                    throw (new Exception("GetEntityIndex unhanded ePersonType"));
            }
        }
        /// <summary>
        /// NPC, pet and boss share gNPCList, so all three read from the same list; Self and any
        /// other type throw.
        /// </summary>
        public static string GetEntityName(int EntIndex, AoCConstants.eEntityType EntType)
        {
            switch (EntType)
            {
                case AoCConstants.eEntityType.Human:
                    return GetHumanName(EntIndex);
                case AoCConstants.eEntityType.NPC:
                case AoCConstants.eEntityType.HumanPet:
                case AoCConstants.eEntityType.NPCBoss:
                    return GetNPCName(EntIndex);
                case AoCConstants.eEntityType.Unkown:
                    return GetUnkownName(EntIndex);
                default:
                    throw (new Exception("GetEntityName unhanded ePersonType"));
            }
        }

        /// <summary>
        /// Matches on both index and type because each registry numbers from zero; for example,
        /// human 3 and NPC 3 are different entities. Returns the first matching position in
        /// ValueList, or -1.
        /// </summary>
        public static int GetEntityValueIndex(ref System.Collections.ArrayList ValueList, int EntIndex, AoCConstants.eEntityType EntType)
        {
            for (int i = 0; i < ValueList.Count; i++)
            {
                AoCConstants.stEntityTypeValue ThisEnt = (AoCConstants.stEntityTypeValue)ValueList[i];
                if ((ThisEnt.EntIndex == EntIndex) && (ThisEnt.EntType == EntType))
                    return i;
            }
            return -1;
        }
    }
}
