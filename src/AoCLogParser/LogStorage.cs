/*
 * Keeps a parsed combat log in compact form. AddItem converts each incoming AoCConstants.stLogItem
 * by replacing remote entity and ability indexes with positions in local lookup lists, which it
 * fills through AoCStaticData the first time an index is seen. It then appends the row and folds
 * it into per-encounter totals. These lists are shared state: stored rows and totals refer to
 * humans, NPCs and abilities only by their position in gHumansList, gNPCList or gAbilityList, so
 * those lists must keep their order while rows point into them. GetCompressedLogs writes all five
 * lists as '|' separated UTF-8 text and compresses it, and SetLogData inflates such a buffer and
 * appends its contents back into the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AoCLogParser
{
    public class LogStorage
    {
        /// <summary>
        /// Separates every record and section header in the serialized text; values inside one
        /// record are separated by commas instead.
        /// </summary>
        private const char LineSpliter = '|';


#region "Data struct"
        /// <summary>
        /// One stored log row. AttackerIndex and VictimIndex are positions in gHumansList when the
        /// matching type is Human and in gNPCList when it is NPC; ActionIndex is a position in
        /// gAbilityList, or -1 when the remote row had no ability.
        /// </summary>
        public struct stSqlLogItem
        {
            public DateTime EventTime;
            public eSqlEntityType VictimType;
            public int VictimIndex;
            public eSqlEntityType AttackerType;
            public int AttackerIndex;
            public AoCConstants.eActionType ActionType;
            public int ActionIndex;
            public int ActionValue;
            public AoCConstants.eDamageType DamageType;
            public bool WasCrit;
            public int EncounterID;
        }

        /// <summary>
        /// Local entry for a human; RemoteIndex is the index AoCStaticData knows it by and is what
        /// GetLocalIndexOfEntity matches on.
        /// </summary>
        public struct stEntityHumanAndRemoteIndex
        {
            public string Name;
            public int NameHash;
            public int RemoteIndex;
            public AoCConstants.eHumanClasses Class;
        }

        /// <summary>
        /// Local entry for any non-human entity; EntType keeps the finer kind that eSqlEntityType
        /// folds into NPC.
        /// </summary>
        public struct stEntityAndRemoteIndex
        {
            public string Name;
            public int NameHash;
            public eSqlNpcType EntType;
            public int RemoteIndex;
        }

        /// <summary>
        /// Local entry for an ability, matched by RemoteIndex in GetLocalIndexOfAbility.
        /// </summary>
        public struct stAbilityAndRemoteIndex
        {
            public string Name;
            public int NameHash;
            public int RemoteIndex;
        }

        /// <summary>
        /// Running totals for one attacker, ability, damage type and encounter, built by
        /// AddTotalLogItem or read back by SetLogData. The Int16 counters and maxima hold at most
        /// 32767.
        /// </summary>
        public struct stSqlTotals
        {
            public eSqlEntityType EntType;
            public int EntityIndex;
            public AoCConstants.eActionType ActionType;
            public Int16 AbilityIndex;
            public int TotalValue;
            public Int16 HighestNormal;
            public Int16 HighestCrit;
            public Int16 CritCount;
            public Int16 Count;
            public AoCConstants.eDamageType DamageType;
            public int EncounterID;
        }

        /// <summary>
        /// Coarse entity kind stored in rows and totals; it tells which local list an entity index
        /// points into.
        /// </summary>
        public enum eSqlEntityType
        {
            None = 0,
            Human,
            NPC
        }


        /// <summary>
        /// Finer kind kept on NPC list entries; GetSqlNpcType maps every remote type it does not
        /// name to Unkown.
        /// </summary>
        public enum eSqlNpcType
        {
            Unkown = 0,
            NPC,
            NPCBoss,
            HumanPet
        }
#endregion

#region "Memeber Varibles"
        /// <summary>
        /// The public properties below hand out these same list objects, so callers see and can
        /// change the live data.
        /// </summary>
        private List<stSqlLogItem> gLogList;
        private List<stSqlTotals> gLogTotalsList;
        private List<stEntityHumanAndRemoteIndex> gHumansList;
        private List<stEntityAndRemoteIndex> gNPCList;
        private List<stAbilityAndRemoteIndex> gAbilityList;
#endregion

#region "Public Properties"
        public List<stSqlLogItem> LogList
        {
            get { return gLogList; }
        }

        public List<stEntityHumanAndRemoteIndex> HumansList
        {
            get { return gHumansList; }
        }

        public List<stEntityAndRemoteIndex> NPCList
        {
            get { return gNPCList; }
        }

        public List<stAbilityAndRemoteIndex> AbilityList
        {
            get { return gAbilityList; }
        }

        public List<stSqlTotals> LogTotalsList
        {
            get { return gLogTotalsList; }
        }
#endregion

#region "Constructor"
        public LogStorage()
        {
            gLogList = new List<stSqlLogItem>();
            gHumansList = new List<stEntityHumanAndRemoteIndex>();
            gNPCList = new List<stEntityAndRemoteIndex>();
            gAbilityList = new List<stAbilityAndRemoteIndex>();
            gLogTotalsList = new List<stSqlTotals>();
        }
#endregion

#region "Public Memeber Functions"
        /// <summary>
        /// Converts one remote row. The attacker and victim are looked up or registered first, so
        /// the local lists grow before the row that points at them is stored. The row is always
        /// appended to gLogList and is then passed on to the totals, which may ignore it.
        /// </summary>
        public void AddItem(ref AoCConstants.stLogItem RemoteLogItem)
        {
            stSqlLogItem aux_ItemToAdd = new stSqlLogItem();

            aux_ItemToAdd.AttackerIndex = GetLocalIndexOfEntity(RemoteLogItem.AttackerIndex, RemoteLogItem.AttackerType);
            aux_ItemToAdd.AttackerType = GetSqlEntType(RemoteLogItem.AttackerType);

            aux_ItemToAdd.VictimIndex = GetLocalIndexOfEntity(RemoteLogItem.VictimIndex, RemoteLogItem.VictimType);
            aux_ItemToAdd.VictimType = GetSqlEntType(RemoteLogItem.VictimType);

            // ActionIndex stays -1 when the remote row had no ability, because
            // GetLocalIndexOfAbility passes -1 through.
            aux_ItemToAdd.ActionIndex = GetLocalIndexOfAbility(RemoteLogItem.ActionIndex);
            aux_ItemToAdd.ActionType = RemoteLogItem.ActionType;
            aux_ItemToAdd.ActionValue = RemoteLogItem.ActionValue;
            aux_ItemToAdd.DamageType = RemoteLogItem.DamageType;
            aux_ItemToAdd.EncounterID = RemoteLogItem.EncounterID;
            aux_ItemToAdd.EventTime = RemoteLogItem.EventTime;
            aux_ItemToAdd.WasCrit = RemoteLogItem.WasCrit;
            gLogList.Add(aux_ItemToAdd);


            // Passed by ref only to avoid copying the struct; AddTotalLogItem reads it without
            // changing it.
            AddTotalLogItem(ref aux_ItemToAdd);
        }


        /// <summary>
        /// Folds one stored row into gLogTotalsList. A total is keyed by encounter, attacker type,
        /// attacker index, damage type and ability index; ActionType is not part of the key and
        /// keeps the value of the row that created the total. Example: a human's first non-crit hit
        /// of 120 creates Count 1, TotalValue 120, HighestNormal 120; a later 300 crit with the
        /// same key gives Count 2, CritCount 1, TotalValue 420, HighestCrit 300.
        /// </summary>
        private void AddTotalLogItem(ref stSqlLogItem RemoteLogItem)
        {
            // Dont count 0 valued attacks
            if (RemoteLogItem.ActionValue == 0) { return; }


            //Check if we already have a existing copy
            for (int i = 0; i < gLogTotalsList.Count; i++)
            {
                // A linear scan, so adding a row costs time proportional to the number of totals
                // already held.
                if (gLogTotalsList[i].EncounterID != RemoteLogItem.EncounterID) { continue; }
                if (RemoteLogItem.AttackerType != gLogTotalsList[i].EntType) { continue; }
                if (RemoteLogItem.AttackerIndex != gLogTotalsList[i].EntityIndex) { continue; }
                if (RemoteLogItem.DamageType != gLogTotalsList[i].DamageType) { continue; }
                if (gLogTotalsList[i].AbilityIndex != RemoteLogItem.ActionIndex) { continue; }

                //////////////////
                //We have found a copy:
                stSqlTotals aux_EditTarget = gLogTotalsList[i]; // as structs are value types we cant use refrencey below
                aux_EditTarget.TotalValue = aux_EditTarget.TotalValue + RemoteLogItem.ActionValue;
                aux_EditTarget.Count++;
                aux_EditTarget.DamageType = RemoteLogItem.DamageType;

                if (RemoteLogItem.WasCrit)
                    aux_EditTarget.CritCount++;

                // Crit and non-crit maxima are tracked apart; values above 32767 do not fit the
                // Int16 fields.
                if (RemoteLogItem.ActionValue > aux_EditTarget.HighestNormal && !RemoteLogItem.WasCrit)
                    aux_EditTarget.HighestNormal = (Int16)(RemoteLogItem.ActionValue);

                if (RemoteLogItem.ActionValue > aux_EditTarget.HighestCrit && RemoteLogItem.WasCrit)
                    aux_EditTarget.HighestCrit = (Int16)(RemoteLogItem.ActionValue);

                // Without this store the edits made to the copy would be lost.
                gLogTotalsList[i] = aux_EditTarget;

                return;
            }//END For

            ////////////
            //We havnt found a copy, so make one (but in Humans or Human pets only)
            //Dont bother if its a other entity attacking, we can still count the humans hits
            //But if human vs other we can count
            if (RemoteLogItem.AttackerType == eSqlEntityType.Human ||
                (RemoteLogItem.AttackerType == eSqlEntityType.NPC && gNPCList[RemoteLogItem.AttackerIndex].EntType == eSqlNpcType.HumanPet))
            {
                // Reached only for a human attacker or an NPC entry whose stored kind is HumanPet;
                // AttackerIndex was set by AddItem to that entity's gNPCList position.
                stSqlTotals aux_NewItem = new stSqlTotals();
                aux_NewItem.EntType = RemoteLogItem.AttackerType;
                aux_NewItem.EntityIndex = RemoteLogItem.AttackerIndex;
                aux_NewItem.DamageType = RemoteLogItem.DamageType;
                aux_NewItem.EncounterID = RemoteLogItem.EncounterID;
                aux_NewItem.AbilityIndex = (Int16)(RemoteLogItem.ActionIndex);
                aux_NewItem.ActionType = RemoteLogItem.ActionType;

                //////////////////
                aux_NewItem.TotalValue = aux_NewItem.TotalValue + RemoteLogItem.ActionValue;
                // The new total starts from default zeros, so the same update steps used for an
                // existing total give Count 1 and TotalValue equal to this row's value.
                aux_NewItem.Count++;
                if (RemoteLogItem.WasCrit)
                    aux_NewItem.CritCount++;

                if (RemoteLogItem.ActionValue > aux_NewItem.HighestNormal && !RemoteLogItem.WasCrit)
                    aux_NewItem.HighestNormal = (Int16)(RemoteLogItem.ActionValue);

                if (RemoteLogItem.ActionValue > aux_NewItem.HighestCrit && RemoteLogItem.WasCrit)
                    aux_NewItem.HighestCrit = (Int16)(RemoteLogItem.ActionValue);


                gLogTotalsList.Add(aux_NewItem);
            }
        }




        /// <summary>
        /// Appends the UTF-8 bytes of NewText at the stream's current position with no length
        /// prefix or terminator; the separators inside the text are what delimit records.
        /// </summary>
        private void AddStringToMemStream(ref System.IO.MemoryStream ms, string NewText)
        {
            byte[] aux_arr = System.Text.Encoding.UTF8.GetBytes(NewText);
            ms.Write(aux_arr, 0, aux_arr.Length);
        }

        /// <summary>
        /// File data is stored as follow:
        ///     HeaderName:|
        ///     
        //[Humans]|[Pc Name 1],[ClassEnum]|
        //[NPCs]|[NPC 1],[eSqlNpcType]|
        //[Abilitys]|[AbilityName]|
        //[Logs:]|AttackerIndex,eSqlAttackerType,VictimIndex,eSqlVictimType,ActionIndex,eActionType,ActionValue,eDamageType,EncounterID,EventTime,WasCrit,|
        //[LogTotals:]|
        /// </summary>
        public byte[] GetCompressedLogs()
        {
            string aux_LogLineBuilder = "";
            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            // Sections are written in a fixed order and humans, NPCs and abilities carry no
            // explicit index. When SetLogData loads into empty lists it rebuilds each list in this
            // same order, so a record's position in its section is the local index that rows refer
            // to.
            AddStringToMemStream(ref ms, "[Humans]" + LineSpliter);
            for (int i = 0; i < gHumansList.Count; i++)
            {
                // Class is written as a number. Names must not contain '|' or ',' and must not
                // begin with '[', otherwise reading would split the record or mistake it for a
                // header.
                AddStringToMemStream(ref ms, gHumansList[i].Name + "," + (Int16)(gHumansList[i].Class) + LineSpliter);
            }//End For

            AddStringToMemStream(ref ms, "[NPCs]" + LineSpliter);
            for (int i = 0; i < gNPCList.Count; i++)
            {
                AddStringToMemStream(ref ms, gNPCList[i].Name + "," + (int)(gNPCList[i].EntType) + LineSpliter);
            }//End For

            AddStringToMemStream(ref ms, "[Abilitys]" + LineSpliter);
            for (int i = 0; i < gAbilityList.Count; i++)
            {
                // Abilities are written as a bare name with no comma, which is why SetLogData
                // takes the whole record as the name.
                AddStringToMemStream(ref ms, gAbilityList[i].Name + LineSpliter);
            }//End For

            AddStringToMemStream(ref ms, "[Logs:]" + LineSpliter);
            for (int i = 0; i < gLogList.Count; i++)
            {
                // Eleven comma-separated fields, in the order SetLogData reads them. EventTime and
                // WasCrit use their default string forms, which DateTime.Parse and bool.Parse read
                // back under the same culture settings.
                aux_LogLineBuilder = gLogList[i].AttackerIndex + "," + (int)(gLogList[i].AttackerType) + "," +
                                     gLogList[i].VictimIndex + "," + (int)(gLogList[i].VictimType) + "," +
                                     gLogList[i].ActionIndex + "," + (int)(gLogList[i].ActionType) + "," +
                                     gLogList[i].ActionValue + "," + (int)(gLogList[i].DamageType) + "," +
                                     gLogList[i].EncounterID + "," + gLogList[i].EventTime + "," + gLogList[i].WasCrit + LineSpliter;

                // The separator already ends the line and is added again, leaving an empty record
                // between rows that SetLogData skips.
                AddStringToMemStream(ref ms, aux_LogLineBuilder + LineSpliter);
            }

            AddStringToMemStream(ref ms, "[LogTotals:]" + LineSpliter);
            for (int i = 0; i < gLogTotalsList.Count; i++)
            {
                // Count comes before TotalValue and HighestCrit before HighestNormal; this differs
                // from the struct layout but matches the order SetLogData parses.
                aux_LogLineBuilder = gLogTotalsList[i].EntityIndex + "," + (int)(gLogTotalsList[i].EntType) + "," +
                                     gLogTotalsList[i].AbilityIndex + "," + (int)(gLogTotalsList[i].ActionType) + "," +
                                     gLogTotalsList[i].Count + "," + gLogTotalsList[i].CritCount + "," +
                                     gLogTotalsList[i].TotalValue + "," + gLogTotalsList[i].HighestCrit + "," +
                                     gLogTotalsList[i].HighestNormal + "," + (int)(gLogTotalsList[i].DamageType) + "," +
                                     gLogTotalsList[i].EncounterID + LineSpliter;

                AddStringToMemStream(ref ms, aux_LogLineBuilder + LineSpliter);
            }



            byte[] Data = ms.ToArray();
            // Compresses the whole text at maximum level with the Aced deflator; SetLogData undoes
            // this with the matching inflator.
            byte[] Cmp = Aced.Compression.AcedDeflator.Instance.Compress(Data, 0, Data.Length, Aced.Compression.AcedCompressionLevel.Maximum, 0, 0);
            Data = null; ms.Close();
            return Cmp;
        }

        /// <summary>
        /// Decompresses a buffer produced by GetCompressedLogs and appends its records to the lists
        /// already held, without clearing anything first. Loaded entries get RemoteIndex 0, because
        /// that index is not in the stream. A malformed field makes a Parse call throw, which
        /// leaves the records read so far in the lists.
        /// </summary>
        public void SetLogData(byte[] CompressedLogs)
        {
            byte[] Decompressed = Aced.Compression.AcedInflator.Instance.Decompress(CompressedLogs, 0, 0, 0);
            string StringData = System.Text.Encoding.UTF8.GetString(Decompressed);

            // Splitting on '|' yields headers, records, and the empty strings left by the doubled
            // separators and the trailing one.
            string[] LogLines = StringData.Split(LineSpliter);
            Decompressed = null;

            int Type = 0; //0::Unkown 1::Humans 2::NPCs 3::Abitlity 4::LogLine Data 5::LogTotals
            for (int i = 0; i < LogLines.Length; i++)
            {
                // Skipping empty strings also keeps the first-character test below from indexing
                // past the end of them.
                if (LogLines[i].Length == 0) { continue; }

                // Any record starting with '[' is a header. An unknown header matches no case and
                // leaves the previous section in force, and records before the first header keep
                // Type 0 and are ignored.
                if (LogLines[i][0] == '[')
                {
                    switch (LogLines[i])
                    {
                        case "[Humans]": Type = 1; break;
                        case "[NPCs]": Type = 2; break;
                        case "[Abilitys]": Type = 3; break;
                        case "[Logs:]": Type = 4; break;
                        case "[LogTotals:]": Type = 5; break;
                    }
                    continue;
                }

                if (Type == 1) //[Humans]
                {
                    string[] LogLineData = LogLines[i].Split(',');

                    stEntityHumanAndRemoteIndex aux_NewPC = new stEntityHumanAndRemoteIndex();
                    aux_NewPC.Name = LogLineData[0];
                    // NameHash is not in the stream and is recomputed from the name.
                    aux_NewPC.NameHash = aux_NewPC.Name.GetHashCode();
                    aux_NewPC.Class = (AoCConstants.eHumanClasses)(Int16.Parse(LogLineData[1]));
                    gHumansList.Add(aux_NewPC);
                }
                else if (Type == 2) //[NPCs]
                {
                    string[] LogLineData = LogLines[i].Split(',');

                    stEntityAndRemoteIndex aux_NewNPC = new stEntityAndRemoteIndex();
                    aux_NewNPC.Name = LogLineData[0];
                    aux_NewNPC.NameHash = aux_NewNPC.Name.GetHashCode();
                    aux_NewNPC.EntType = (eSqlNpcType)(int.Parse(LogLineData[1]));
                    gNPCList.Add(aux_NewNPC);
                }
                else if (Type == 3) //[Abilitys]
                {
                    stAbilityAndRemoteIndex aux_Ability = new stAbilityAndRemoteIndex();
                    // The whole record is the ability name, matching how GetCompressedLogs writes
                    // it.
                    aux_Ability.Name = LogLines[i];
                    aux_Ability.NameHash = aux_Ability.Name.GetHashCode();
                    gAbilityList.Add(aux_Ability);
                }
                else if (Type == 4)//[Logs:]
                {
                    stSqlLogItem aux_Log = new stSqlLogItem();
                    //At,AtTyp,Vct,VicTyp,Aci,AciTyp,AcV,DmgTyp,ErcID,Time,Crit
                    //0,  1,   2,  3,     4,  5,    6,  7,    8,    9,   10,
                    string[] LogLineData = LogLines[i].Split(',');



                    aux_Log.AttackerIndex = int.Parse(LogLineData[0]);
                    aux_Log.AttackerType = (eSqlEntityType)(int.Parse(LogLineData[1]));

                    aux_Log.VictimIndex = int.Parse(LogLineData[2]);
                    aux_Log.VictimType = (eSqlEntityType)(int.Parse(LogLineData[3]));

                    aux_Log.ActionIndex = int.Parse(LogLineData[4]);
                    aux_Log.ActionType = (AoCConstants.eActionType)int.Parse(LogLineData[5]);

                    aux_Log.ActionValue = int.Parse(LogLineData[6]);
                    aux_Log.DamageType = (AoCConstants.eDamageType)int.Parse(LogLineData[7]);
                    aux_Log.EncounterID = int.Parse(LogLineData[8]);

                    aux_Log.EventTime = DateTime.Parse(LogLineData[9]);
                    aux_Log.WasCrit = bool.Parse(LogLineData[10]);

                    gLogList.Add(aux_Log);
                }
                else if (Type == 5)  //[LogTotals:]
                {
                    stSqlTotals aux_Totals = new stSqlTotals();
                    string[] LogLineData = LogLines[i].Split(',');

                    aux_Totals.EntityIndex = int.Parse(LogLineData[0]);
                    aux_Totals.EntType = (eSqlEntityType)(int.Parse(LogLineData[1]));
                    // AbilityIndex, the counts and the maxima are read with Int16.Parse to fit
                    // their Int16 fields; a value outside -32768..32767 throws.
                    aux_Totals.AbilityIndex = Int16.Parse(LogLineData[2]);
                    aux_Totals.ActionType = (AoCConstants.eActionType)int.Parse(LogLineData[3]);

                    ////////////
                    aux_Totals.Count = Int16.Parse(LogLineData[4]);
                    aux_Totals.CritCount = Int16.Parse(LogLineData[5]);
                    aux_Totals.TotalValue = int.Parse(LogLineData[6]);
                    aux_Totals.HighestCrit = Int16.Parse(LogLineData[7]);
                    aux_Totals.HighestNormal = Int16.Parse(LogLineData[8]);
                    aux_Totals.DamageType = (AoCConstants.eDamageType)int.Parse(LogLineData[9]);

                    aux_Totals.EncounterID = int.Parse(LogLineData[10]);
                    /////////////
                    gLogTotalsList.Add(aux_Totals);
                }
            } //END For LogLines
        } //END SetLogData()
#endregion

#region "Private Functions"
        /// <summary>
        /// Maps a remote entity index to its position in the local list for its type. On first
        /// sight it registers the entity with its name and class or kind from AoCStaticData. Humans
        /// go to gHumansList and every other type, None included, to gNPCList. A remote index of -1
        /// returns 0 without touching either list. Example: with two humans stored, a new remote
        /// index 57 is appended and 2 is returned; the next row with 57 finds it at 2.
        /// </summary>
        private int GetLocalIndexOfEntity(int EntIndex, AoCConstants.eEntityType EntType)
        {
            if (EntIndex == -1) { return 0; }

            switch (EntType)
            {
                case AoCConstants.eEntityType.Human:
                    {
                        for (int i = 0; i < gHumansList.Count; i++)
                        {
                            if (gHumansList[i].RemoteIndex == EntIndex)//If already have a local copy, return that copy
                            {
                                return i;
                            }
                        }//End For


                        stEntityHumanAndRemoteIndex aux_NewPcStruct = new stEntityHumanAndRemoteIndex();

                        //No Local copy, copy over new entity
                        aux_NewPcStruct.Name = AoCStaticData.GetHumanName(EntIndex);
                        aux_NewPcStruct.NameHash = aux_NewPcStruct.Name.GetHashCode();
                        aux_NewPcStruct.RemoteIndex = EntIndex;
                        aux_NewPcStruct.Class = AoCStaticData.GetHumanClass(EntIndex);

                        gHumansList.Add(aux_NewPcStruct);
                        return (gHumansList.Count - 1);
                    }

                default:
                    {
                        for (int i = 0; i < gNPCList.Count; i++)
                        {
                            // Unknown entities count in a list of their own, so the type must match too
                            if (gNPCList[i].RemoteIndex == EntIndex && gNPCList[i].EntType == GetSqlNpcType(EntType))//If already have a local copy, return that copy
                            {
                                return i;
                            }
                        }//End For

                        // Because entries are matched on remote index and kind together, the same
                        // remote index seen once as NPC and once as HumanPet gets two separate
                        // entries.
                        stEntityAndRemoteIndex aux_NewNPC = new stEntityAndRemoteIndex();
                        aux_NewNPC.Name = AoCStaticData.GetEntityName(EntIndex, EntType);
                        aux_NewNPC.NameHash = aux_NewNPC.Name.GetHashCode();
                        aux_NewNPC.RemoteIndex = EntIndex;
                        aux_NewNPC.EntType = GetSqlNpcType(EntType);

                        gNPCList.Add(aux_NewNPC);
                        return (gNPCList.Count - 1);
                    }
            }//End switch

        }
                
        /// <summary>
        /// Uses the same lookup-or-register scheme as for entities, over gAbilityList; -1 passes
        /// through unchanged as the marker for a row without an ability.
        /// </summary>
        private int GetLocalIndexOfAbility(int AbilityIndex)
        {
            if (AbilityIndex == -1) { return -1; }

            //If already have a local copy, return that copy
            for (int i = 0; i < gAbilityList.Count; i++)
            {
                if (gAbilityList[i].RemoteIndex == AbilityIndex)
                {
                    return i;
                }
            }//End For

            string AbilityName = AoCStaticData.GetAbilityName(AbilityIndex);

            //No Local copy, copy over new entity
            stAbilityAndRemoteIndex aux_NewAbilityStruct = new stAbilityAndRemoteIndex();
            aux_NewAbilityStruct.Name = AbilityName;
            aux_NewAbilityStruct.NameHash = AbilityName.GetHashCode();
            aux_NewAbilityStruct.RemoteIndex = AbilityIndex;

            gAbilityList.Add(aux_NewAbilityStruct);
            return (gAbilityList.Count - 1);
        }

        /// <summary>
        /// Folds the remote entity kinds into the stored kinds: None maps to None, and any value
        /// not named here throws.
        /// </summary>
        private eSqlEntityType GetSqlEntType(AoCConstants.eEntityType EntType)
        {
            switch (EntType)
            {
                case AoCConstants.eEntityType.NPC:
                case AoCConstants.eEntityType.HumanPet:
                case AoCConstants.eEntityType.NPCBoss:
                case AoCConstants.eEntityType.Unkown:
                    return eSqlEntityType.NPC;

                case AoCConstants.eEntityType.Human:
                    return eSqlEntityType.Human;
            }

            if (EntType == AoCConstants.eEntityType.None) { return eSqlEntityType.None; }

            throw new Exception("GetSqlEntType unhanlded AoCConstants.eEntityType");
        }

        /// <summary>
        /// Human, None, Unkown and any other value not named here all give Unkown.
        /// </summary>
        private eSqlNpcType GetSqlNpcType(AoCConstants.eEntityType EntType)
        {
            switch (EntType)
            {
                case AoCConstants.eEntityType.HumanPet:
                    return eSqlNpcType.HumanPet;

                case AoCConstants.eEntityType.NPCBoss:
                    return eSqlNpcType.NPCBoss;

                case AoCConstants.eEntityType.NPC:
                    return eSqlNpcType.NPC;
            }

            return eSqlNpcType.Unkown;
        }
#endregion
    }
}
