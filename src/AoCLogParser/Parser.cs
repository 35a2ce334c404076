/*
 * Turns combat log text into stLogItem records and derives a party list, ability types and
 * encounters from them. ParseLog reads a whole file. A FileSystemWatcher set up by
 * RealTimeParseLogs makes OnChanged read only the bytes added since the last read. Both hand each
 * line to ParseLogLine, which picks a parser by the line's opening words and resolves names to
 * indexes through AoCStaticData. The Do* checks then rework the stored items in place, and
 * encounters keep positions into gLogItems. CurrentCharName has to be set first, because "You"
 * lines and DoPartyMemberChecks use it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using static AoCLogParser.AoCConstants;
using System.IO;

namespace AoCLogParser
{
    /// <summary>
    /// One instance holds all parsed state. File parsing and live watching append to the same
    /// lists, and Clear empties the item, party and event lists between runs.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Created by RealTimeParseLogs, and disposed and set to null by StopRealTimeParseLogs.
        /// RealTimePokeLog reads its Path while no file is followed yet, so that call throws
        /// NullReferenceException when no watch is running.
        /// </summary>
        private FileSystemWatcher gWatcher;
        private DateTime gRealTimeLastUpdateTime;
        /// <summary>
        /// Byte offset in the followed file where the next live read begins. It is kept between
        /// change events.
        /// </summary>
        private Int64 gLastRealTimeFileNamePos;
        /// <summary>
        /// Start index into gLogItems for DoPartyMemberChecks and DoAbilityTypeCheck while watching
        /// live. RealTimeParseLogs and Clear set it to 0.
        /// </summary>
        private Int32 gLastRealTimeLogChecked;
        private Boolean gIsMonitoringFileRealTime;
        private Boolean gRealTimeStatsUpdate;
        private Boolean gRealTimeHasFoundLogFile;
        /// <summary>
        /// True after DoEncounterGeneration stored an encounter that was still open when the items
        /// ran out. The next live call removes that encounter, clears its items' EncounterID and
        /// builds it again from its first item, so lines that arrive later can extend it.
        /// </summary>
        private Boolean gRealTimeLastEventWasForced;
        /// <summary>
        /// Full path of the file followed live. It is null until the first change to a CombatLog-
        /// file, and OnChanged compares it with the changed file to spot a switch to a new file.
        /// </summary>
        private String gRealTimeLogFile;
        /// <summary>
        /// Held by OnChanged so that change events are handled one after another.
        /// </summary>
        private readonly Object gRealTimeLock = new Object();

        public Boolean IsMonitoringFileRealTime
        {
            get { return gIsMonitoringFileRealTime; }
        }
        /// <summary>
        /// When true, each handled change event also runs DoPartyMemberChecks and
        /// DoEncounterGeneration on the grown item list. When false, the new lines are only parsed.
        /// </summary>
        public Boolean RealTimeStatsUpdate
        {
            get { return gRealTimeStatsUpdate; }
            set { gRealTimeStatsUpdate = value; }
        }
        public Boolean RealTimeHasFoundLogFile
        {
            get { return gRealTimeHasFoundLogFile; }
        }

        /// <summary>
        /// Local time at which the last CombatLog- change event finished. It is set even when that
        /// event added no lines.
        /// </summary>
        public DateTime RealTimeLastUpdate
        {
            get { return gRealTimeLastUpdateTime; }
        }

        /// <summary>
        /// Starts live reading of a folder. The watcher reports last-write changes of .txt files
        /// directly in BaseFolder, and OnChanged keeps only CombatLog- files. The watcher is
        /// created only while none exists, so a second call with another folder keeps the first
        /// folder and just resets the read positions.
        /// </summary>
        public void RealTimeParseLogs(String BaseFolder)
        {
            // Both positions go back to 0 even when the watcher already exists, so the next change
            // event reads the followed file from its first byte.
            gLastRealTimeFileNamePos = 0;
            gLastRealTimeLogChecked = 0;

            if (gWatcher == null)
            {
                gWatcher = new FileSystemWatcher();
                gWatcher.Path = BaseFolder;
                // Only last-write changes raise Changed, so appended lines that update the file's
                // write time trigger a read.
                gWatcher.NotifyFilter = NotifyFilters.LastWrite;
                gWatcher.Filter = "*.txt";
                gWatcher.Changed += new FileSystemEventHandler(OnChanged);
                gWatcher.EnableRaisingEvents = true;
                gIsMonitoringFileRealTime = true;
                // A new watcher starts with no followed file, so the first change event counts as
                // a file switch in OnChanged.
                gRealTimeLogFile = null;
                gRealTimeHasFoundLogFile = false;
            }
    
        }

        /// <summary>
        /// Opens and closes the followed file without reading any data. While no file is followed
        /// yet, it does the same for every CombatLog-*.txt file in the watched folder.
        /// </summary>
        public void RealTimePokeLog()
        {
            if (gRealTimeLogFile == null)
            {
                // Directory.GetFiles with this pattern searches the watched folder only, not its
                // subfolders.
                String[] getFiles = Directory.GetFiles(gWatcher.Path, "CombatLog-*.txt");
                foreach (String file in getFiles)
                {
                    // FileShare.ReadWrite lets the file be opened while another process keeps it
                    // open for writing. Every file open in this class uses the same sharing.
                    FileStream Fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    StreamReader Sr = new StreamReader(Fs, Encoding.UTF8);
                    Sr.Close();
                    Fs.Close();
                }
            }
            else
            {
                FileStream Fs = new FileStream(gRealTimeLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader Sr = new StreamReader(Fs, Encoding.UTF8);
                Sr.Close();
                Fs.Close();
            }
        }

        /// <summary>
        /// Turns off live reading. It throws NullReferenceException if RealTimeParseLogs was not
        /// called first. The followed file name, the read positions and the lists are kept.
        /// </summary>
        public void StopRealTimeParseLogs()
        {
            gIsMonitoringFileRealTime = false;
            gWatcher.Dispose();
            gWatcher = null;
        }

        /// <summary>
        /// Handles a Changed event from the watcher. The event arrives on a thread-pool thread, not
        /// the caller's thread. Files whose names do not start with CombatLog- are ignored.
        /// </summary>
        private void OnChanged(object source, FileSystemEventArgs e)
        {
            if (e.Name.StartsWith("CombatLog-"))
            {
                // The watcher can raise changes on several threads at once. They read on from the
                // last position one at a time, so no line is read twice.
                lock (gRealTimeLock)
                {
                    // A new log file is read from its beginning, and its lines are counted as those
                    // of a new file, as in ParseLog.
                    if ((gRealTimeLogFile == null) || (gRealTimeLogFile != e.FullPath))
                    {
                        gRealTimeLogFile = e.FullPath;
                        gLastRealTimeFileNamePos = 0;
                        // The finished file's count moves to the total. With 500 lines read from
                        // the old file and 1200 already in LinesReadTotal, the total becomes 1700
                        // and LinesRead restarts at 0.
                        gLogReadingStats.LinesReadTotal += gLogReadingStats.LinesRead;
                        gLogReadingStats.LinesRead = 0;
                    }
                    // Reads and parses from gLastRealTimeFileNamePos to the end of the file,
                    // appending items to gLogItems.
                    RealTimeReadLogFileName(e.FullPath);

                    // The checks run while the lock is held, so no other change event appends
                    // items while they walk the list.
                    if (gRealTimeStatsUpdate)
                    {
                        DoRealTimeStatsUpdate();
                    }
                
                    // Set only after a CombatLog- file has been read once, so callers can tell
                    // that live data exists.
                    gRealTimeHasFoundLogFile = true;
                    gRealTimeLastUpdateTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Party checks run first, because DoEncounterGeneration opens an encounter only on items
        /// that involve a party member.
        /// </summary>
        private void DoRealTimeStatsUpdate()
        {
            DoPartyMemberChecks();
            DoEncounterGeneration();
        }

        /// <summary>
        /// Reads only the part of the file added since the previous call and parses it line by
        /// line. It then stores the end position for the next change event.
        /// </summary>
        private void RealTimeReadLogFileName(String FileName)
        {
            FileStream Fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader Sr = new StreamReader(Fs, Encoding.UTF8);

            // The date comes from the file name on every call, while gLastDateParsed carries over
            // between calls. A line written after midnight therefore still parses as earlier than
            // the last one, and ParseLogLine moves it to the next day.
            gFileDate = GetLogFileDate(FileName);

            // Reading resumes at the byte position where the previous read stopped, so only new
            // lines are parsed. The position is kept across calls and is reset for a new file, in
            // RealTimeParseLogs and in Clear.
            Sr.BaseStream.Position = gLastRealTimeFileNamePos;
            // Stays 0 unless the last line has no line break, in which case it holds that line's
            // length in bytes. Example: in a 1000-byte file whose last 3 bytes are an unfinished
            // line, the next read starts at 997.
            Int32 UnreadBytes = 0;

            String Line;
            while ((Line = Sr.ReadLine()) != null)
            {
                // A last line without its line break is still being written by the game.
                if (Sr.EndOfStream)
                {
                    // The reader has consumed the stream to its end, so the byte before the stream
                    // position is the file's last byte. Example: the file ends in "for 45" with no
                    // break, the last byte is '5', and UnreadBytes becomes the byte count of that
                    // line. A lone '\r' at the end adds 1, because ReadLine strips that '\r' from
                    // the text it returns.
                    Fs.Position = Fs.Position - 1;
                    Int32 LastByte = Fs.ReadByte();
                    if (LastByte != '\n')
                    {
                        UnreadBytes = Encoding.UTF8.GetByteCount(Line) + ((LastByte == '\r') ? 1 : 0);
                        break;
                    }
                }
                // A line that throws is counted and stored as raw text, and reading goes on with
                // the next line.
                try
                {
                    ParseLogLine(Line);
                }
                catch
                {
                    gLogReadingStats.LinesFailed++;
                    gLinesFailed.Add(Line);
                }
            }

            // After reading to the end, the position is the end of the file, less a final line that
            // was still incomplete, which is read whole on the next change.
            gLastRealTimeFileNamePos = Sr.BaseStream.Position - UnreadBytes;

            Sr.Close();
            Fs.Close();
        }

        #region ACCESS
        /// <summary>
        /// The parsed items in the order read. Encounters keep positions into this list.
        /// ReplaceUnkownEntityType, DoAbilityTypeCheck and DoEncounterGeneration change items in
        /// place by copying an item, changing the copy and writing it back.
        /// </summary>
        private List<stLogItem> gLogItems;
        /// <summary>
        /// Party members found so far. DoPartyMemberChecks treats entry 0 as the current character.
        /// That holds when CurrentCharName was set before any other member was added.
        /// </summary>
        private List<stPartyMember> gPartyMembers;
        /// <summary>
        /// Encounters built by DoEncounterGeneration. GetList(Int32) uses an event ID as a position
        /// in this list.
        /// </summary>
        private List<stEvents> gEventList;
        /// <summary>
        /// Text of failed lines, some with the reason appended. Clear does not empty it.
        /// </summary>
        private List<string> gLinesFailed;
        /// <summary>
        /// Inclusive time window that ParseLogLine applies once SetLogFilterInformation has been
        /// called.
        /// </summary>
        private DateTime gFilterStartTime;
        private DateTime gFilterEndTime;
        /// <summary>
        /// Time of the last parsed line, used to detect that the clock passed midnight. A first
        /// line ending in "Logging started" resets it to DateTime.MinValue.
        /// </summary>
        private DateTime gLastDateParsed;
        /// <summary>
        /// The same culture parses the file date plus time and formats the date after a midnight
        /// rollover, so the written date reads back with the same rules.
        /// </summary>
        private CultureInfo gCultureInfoNO;
        private Boolean gFilterLogsBasedOnTime;
        /// <summary>
        /// Entity index and type of the name "Stranger", looked up once by DoPartyMemberChecks. An
        /// index of -1 means the lookup has not run yet.
        /// </summary>
        private Int32 gStrangerIndex;
        private eEntityType gStrangerType;
        /// <summary>
        /// Next encounter ID to hand out. DoEncounterGeneration sets it at the start of every call.
        /// </summary>
        private Int32 gNextEventID;

        private String[] gTextAfterName = new String[] { "'", "affects", "pierces", "slashes", "crush", "afflicts", "casts", "slash", "afflict", "affect" };
        /// <summary>
        /// Words that can follow an attacker's name. GetIndexOfAfterAttackerName2 returns the
        /// smallest position at which any of them occurs. Matches are plain substrings, not whole
        /// words, so a word inside a longer one also counts.
        /// </summary>
        private String[] gTextAfterAttackerName2 = new String[] { "afflicts", "affects", "pierces", "crushes", "slashes", "absorbed", "hits ", "casts", "lost", "hit ", "heals" };
        private String[] gTextAfterAttackerName = new String[] { "for", "with", "afflict" };
        /// <summary>
        /// Verbs that can follow an ability name in "Your" lines and possessive lines.
        /// GetIndexOfTextAfterActionName returns the earliest match. Because matches are plain
        /// substrings, "hit" is also found at the start of "hits".
        /// </summary>
        private String[] gTextAfterActionName = new String[] { "heals", "offhand", "pierces", "hits", "hit", "slashes", "crushes", "crits", "healed" };
        /// <summary>
        /// Words that end a victim name after a "You" damage verb: "for" comes before a value, and
        /// "with" comes before an ability.
        /// </summary>
        private String[] gTextAfterVictimName = new String[] { "for", "with" };
        /// <summary>
        /// Verbs that ParseLogLine looks for to decide whether the line's first apostrophe marks a
        /// possessive attacker name. The apostrophe counts as possessive when it comes before the
        /// verb; otherwise it lies later in the line.
        /// </summary>
        private String[] gTextAfterVictimNameOnlyParseLogLine = new String[] { " casts ", " affects ", "slashes", "crushes", "pierces", " afflicts" };
        /// <summary>
        /// Set by a parse helper to drop the current line without adding it to the failed lines.
        /// ParseLogLine clears it before parsing each line.
        /// </summary>
        private bool gSkipCurrentLine;
        /// <summary>
        /// Untrimmed text of the current line, used in error messages. It is set after the "Logging
        /// started" check, so that line leaves the previous value in place.
        /// </summary>
        private String gOrgLine;
        /// <summary>
        /// Date text placed before each line's time. It is null when the file name does not match
        /// GetLogFileDate's form. The concatenation then holds only the time, and DateTime.Parse
        /// fills in the current date.
        /// </summary>
        private String gFileDate;
        /// <summary>
        /// Name, hash and AoCStaticData index of the current character. The index becomes the
        /// attacker or victim of "You" and "Your" lines.
        /// </summary>
        private String gCurrentCharName;
        private Int32 gCurrentNameHash;
        private Int32 gCurrentNameIndex;
        /// <summary>
        /// Scratch name passed by reference to AoCStaticData lookups. Nearly every helper
        /// overwrites it, so its value holds only until the next helper call.
        /// </summary>
        private String gTempEntName;
        private Int32 gTempEntNameHash;

        /// <summary>
        /// Reading counters. Because this is a struct, LogReadingStats hands out a copy, and
        /// callers cannot change the parser's counts through it.
        /// </summary>
        public struct stLogReadingStats
        {
            /// <summary>
            /// Lines counted by ParseLogLine for the current file, including skipped and failed
            /// ones. ParseLog and a live file switch set it back to 0.
            /// </summary>
            public Int32 LinesRead;
            /// <summary>
            /// Sum of LinesRead over finished files. It is updated at the end of ParseLog and when
            /// live reading moves to another file.
            /// </summary>
            public Int32 LinesReadTotal;
            /// <summary>
            /// Sum of file lengths in bytes, added by ParseLog only.
            /// </summary>
            public Int64 TotalSize;
            public Int32 LinesFailed;
            public Int32 LinesSkippedDueToDate;
            public Int32 LinesSkipped;
            public Int32 LinesFilteredDueToPartyRule;
        };
        private stLogReadingStats gLogReadingStats;

        /// <summary>
        /// Starts with empty lists, no watcher, no time filter and the stranger lookup still
        /// pending.
        /// </summary>
        public Parser()
        {
            gLogItems = new List<stLogItem>();
            gPartyMembers = new List<stPartyMember>();
            gLinesFailed = new List<string>();
            gEventList = new List<stEvents>();
            gLogReadingStats = new stLogReadingStats();
            gCultureInfoNO = new CultureInfo("nb-NO", true);
            gWatcher = null;

            gStrangerIndex = -1;
            gNextEventID = 0;
            gFilterLogsBasedOnTime = false;
        }

        /// <summary>
        /// Setting the name looks up the character's index with GetHumanIndex and adds it to the
        /// party through AddPartyMember. Setting null throws NullReferenceException at GetHashCode.
        /// </summary>
        public String CurrentCharName
        {
            get { return gCurrentCharName; }
            set
            {
                gCurrentCharName = value;
                gCurrentNameHash = gCurrentCharName.GetHashCode();
                gCurrentNameIndex = AoCStaticData.GetHumanIndex(ref gCurrentCharName, gCurrentNameHash, true);

                AddPartyMember(gCurrentNameIndex, eEntityType.Human);
            }
        }

        /// <summary>
        /// These properties return the live lists, not copies, so changes made by callers alter the
        /// parser's state.
        /// </summary>
        public List<stLogItem> FullLogList
        {
            get { return gLogItems; }
        }

        public List<String> FailedLines
        {
            get { return gLinesFailed; }
        }

        public List<stEvents> EventsList
        {
            get { return gEventList; }
        }

        public List<stPartyMember> PartyMembers
        {
            get { return gPartyMembers; }
        }

        public stLogReadingStats LogReadingStats
        {
            get { return gLogReadingStats; }
        }

        /// <summary>
        /// Turns the time filter on. Later lines before StarTime or after EndTime are counted in
        /// LinesSkippedDueToDate and dropped. Both ends are inclusive, and nothing in this class
        /// turns the filter off again.
        /// </summary>
        public void SetLogFilterInformation(DateTime StarTime, DateTime EndTime)
        {
            gFilterStartTime = StarTime;
            gFilterEndTime = EndTime;
            gFilterLogsBasedOnTime = true;
        }

        /// <summary>
        /// From a given point in time, how long has the user/pet/boss been in combat?
        /// </summary>
        public TimeSpan GetTimeInCombat(Int32 EntIndex, eEntityType EntType, Int32 EncounterID)
        {
            // Scans the items in log order and keeps a segment open while items involving the
            // entity follow each other within 7 seconds. A segment opens only on a combat event,
            // but once open, any action type involving the entity extends it. EncounterID -1 takes
            // items of all encounters. Each segment adds its length, cut to whole seconds.
            DateTime StartTime = DateTime.MinValue;
            DateTime LastTime = DateTime.MinValue;
            Boolean CombatState = false;
            Int32 TotalSeconds = 0;
            Boolean CheckID = false;

            if (EncounterID != -1)
            {
                CheckID = true;
            }
            for (Int32 i = 0; i < gLogItems.Count; i++)
            {
                if ((!CheckID) || (gLogItems[i].EncounterID == EncounterID))
                {
                    if ((gLogItems[i].AttackerType == EntType && gLogItems[i].AttackerIndex == EntIndex) ||
                        (gLogItems[i].VictimType == EntType && gLogItems[i].VictimIndex == EntIndex))
                    {
                        if (!CombatState)
                        {
                            if (IsCombatEvent(gLogItems[i].ActionType))
                            {
                                CombatState = true;
                                LastTime = gLogItems[i].EventTime;
                                StartTime = gLogItems[i].EventTime;
                            }
                        }
                        else
                        {
                            TimeSpan SpanDif = gLogItems[i].EventTime - LastTime;
                            // A gap of more than 7 seconds closes the segment at the entity's
                            // last event before it. The event after the gap is checked again as
                            // the start of the next segment. With combat events at 0, 3, 5 and
                            // 20 s, a segment of 5 s closes and a new one opens at 20.
                            if (SpanDif.TotalSeconds > 7)
                            {
                                // not atything we can add, so lets end it
                                CombatState = false;
                                TotalSeconds += (Int32)((LastTime - StartTime).TotalSeconds);
                                // Stepping back makes the loop look at the same item again with
                                // the segment closed, so that item can open the next segment if it
                                // is a combat event.
                                i--;
                            }
                            else
                            {
                                LastTime = gLogItems[i].EventTime;
                            }
                        }
                    }
                }
            }
            if (CombatState)
            {
                // A segment still open at the end of the list is added as well.
                TotalSeconds += (Int32)((LastTime - StartTime).TotalSeconds);
                CombatState = false;
            }
            TimeSpan FullTime = new TimeSpan(0, 0, TotalSeconds);
            return FullTime;
        }

        /// <summary>
        /// Do the actual search for log items and then send them back.
        /// </summary>
        /// 
        public List<stLogItem> GetList(Int32 EntIndex, eEntityType EntType, Int32 EventID)
        {
            List<stLogItem> LogItemList = new List<stLogItem>();

            bool CheckID = true;

            if (EventID == -1)
            {
                CheckID = false;
            }
            for (Int32 i = 0; i < gLogItems.Count; i++)
            {
                if ((!CheckID) || (EventID == gLogItems[i].EncounterID))
                {
                    if ((gLogItems[i].VictimType == EntType && gLogItems[i].VictimIndex == EntIndex)
                      || (gLogItems[i].AttackerType == EntType && gLogItems[i].AttackerIndex == EntIndex))
                    {
                        LogItemList.Add(gLogItems[i]);
                    }
                }
            }

            return LogItemList;
        }

        /// <summary>
        /// Returns the items of one stored encounter in the order of its LogIndexes. EventID is
        /// used as a position in gEventList, so an ID outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public List<stLogItem> GetList(Int32 EventID)
        {
            List<stLogItem> LogItemList = new List<stLogItem>();

            stEvents LocEvent = gEventList[EventID];
            for (Int32 i = 0; i < LocEvent.LogIndexes.Count; i++)
            {
                Int32 NewIndex = LocEvent.LogIndexes[i];
                stLogItem TempLogItem = gLogItems[NewIndex];
                LogItemList.Add(TempLogItem);
            }

            return LogItemList;
        }

        /// <summary>
        /// run a pre log check that filters out all npc abilities and bosses
        /// </summary>
        public void FilterNonePartyEntities()
        {
            List<stLogItem> TempLogItemList = new List<stLogItem>();

            for (Int32 i = 0; i < gLogItems.Count; i++)
            {
                if ((gLogItems[i].AttackerType == eEntityType.Human && IsPartyMember(gLogItems[i].AttackerIndex) != -1)
                  || (gLogItems[i].AttackerType == eEntityType.HumanPet))
                {
                    TempLogItemList.Add(gLogItems[i]);
                }
                else if ((gLogItems[i].VictimType == eEntityType.Human && IsPartyMember(gLogItems[i].VictimIndex) != -1)
                  || (gLogItems[i].VictimType == eEntityType.HumanPet))
                {
                    TempLogItemList.Add(gLogItems[i]);
                }
                else
                {
                    gLogReadingStats.LinesFilteredDueToPartyRule++;
                }
            }

            // The old list is emptied and its array released before the collections run, so the
            // memory of the dropped items can be reclaimed before the kept list becomes current.
            gLogItems.Clear();
            gLogItems.TrimExcess();
            gLogItems.Capacity = 0;

            GC.Collect();
            GC.WaitForPendingFinalizers();

            gLogItems = TempLogItemList;
            gLogItems.TrimExcess();

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// This is the starting point of all the parsing, where log file is located
        /// </summary>
        /// <param name="FileName"></param>
        public void ParseLog(String FileName)
        {
            FileStream Fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader Sr = new StreamReader(Fs, Encoding.UTF8);

            gFileDate = GetLogFileDate(FileName);

            // LinesRead counts lines for this file only. After the loop, the count is added to
            // LinesReadTotal.
            gLogReadingStats.LinesRead = 0;
            gLogReadingStats.TotalSize += Sr.BaseStream.Length;

            String Line;
            while ((Line = Sr.ReadLine()) != null)
            {

                try
                {
                    ParseLogLine(Line);
                }
                catch (Exception e)
                {
                    gLogReadingStats.LinesFailed++;
                    gLinesFailed.Add(gOrgLine + " - " + e.Message + "Source: " + e.Source);
                }
            }

            gLogItems.TrimExcess();

            gLogReadingStats.LinesReadTotal += gLogReadingStats.LinesRead;

            Fs.Close();
            Sr.Close();

            GC.Collect();
            // After each file, classes still unknown are guessed from hostile abilities, and any
            // found are saved to the party list and the shared data.
            for (Int32 i = 0; i < gPartyMembers.Count; i++)
            {
                stPartyMember TempPartyMember = gPartyMembers[i];
                if (TempPartyMember.Class == eHumanClasses.Unkown)
                {
                    // A guessed class is written back both to the list entry and to AoCStaticData,
                    // so later lookups by index see it.
                    TempPartyMember.Class = AoCStaticData.GetHumanClassFromHostileAbility(ref gLogItems, TempPartyMember.EntIndex);
                    if (TempPartyMember.Class != eHumanClasses.Unkown)
                    {
                        gPartyMembers[i] = TempPartyMember;
                        AoCStaticData.SetHumanClass(TempPartyMember.EntIndex, TempPartyMember.Class);
                    }
                }
            }
        }

        /// <summary>
        /// Some event needs to be postponed, or done after all logs has been read to work as expected.
        /// </summary>
        public void DoComplexNameChecks()
        {
            // DoHealCheck first turns unknown entities in heals with humans into humans. The XP
            // check then handles only the names still unknown afterwards.
            DoHealCheck();

            // Each position i in the unknown list is passed to DoXpCheck as the unknown entity's
            // index, because GetUnkownName(i) reads the same list by that position.
            Int32 TempTotal = AoCStaticData.GetUnkownListSize();
            for (Int32 i = 0; i < TempTotal; i++)
            {
                String Name = AoCStaticData.GetUnkownName(i);
                Int32 NameHash = Name.GetHashCode();
                // The type is read again because DoHealCheck may already have given this unknown
                // name a type through SetUnkownType.
                eEntityType EntType = AoCStaticData.GetEntityType(ref Name, NameHash);

                if (EntType == eEntityType.Unkown)
                {
                    DoXpCheck(i);
                }
            }
        }

        public void DoEntityNameCheck()
        {

        }

        /// <summary>
        /// Find out what the player in the logs can find out amout the party members, like what character class might they have, is the output given fairly right based on the abilties.
        /// </summary>
        public void DoPartyMemberChecks()
        {
            Int32 myindex;
            // The current character is put back into the party if missing, for example after Clear
            // emptied the list.
            myindex = AoCStaticData.GetHumanIndex(ref gCurrentCharName, gCurrentCharName.GetHashCode(), true);
            if (IsPartyMember(myindex) == -1)
            {
                AddPartyMember(myindex, eEntityType.Human);
            }

            // to prepare for a good sorting, we will make a list of all humans that healed the user in question.
            if (gStrangerIndex == -1)
            {
                String StrangerName = "Stranger";
                Int32 StrangerHash = StrangerName.GetHashCode();
                gStrangerType = AoCStaticData.GetEntityType(ref StrangerName, StrangerHash);
                gStrangerIndex = AoCStaticData.GetEntityIndex(ref StrangerName, StrangerHash, gStrangerType);
            }
            ArrayList HealedByList = new ArrayList();

            Int32 OrgPartyMemberSize;
            Int32 StartIndex = 0;
            // While watching live, the aura scan starts at gLastRealTimeLogChecked. The heal-sum
            // scan below starts at 0 either way.
            if (gIsMonitoringFileRealTime)
            {
                StartIndex = gLastRealTimeLogChecked;
            }
            // as we might have found out someone we did not know about, do it until no change.
            do
            {
                // Party size before the pass. The loop ends when a pass leaves it unchanged.
                OrgPartyMemberSize = gPartyMembers.Count;
                // first is check for buffs or self heal where we apply to party 7 players from same user.
                for (Int32 i = StartIndex; i < gLogItems.Count; i++)
                {
                    if ((gLogItems[i].ActionIndex != -1) && (gLogItems[i].ActionType == eActionType.Heal)
                         && (gLogItems[i].AttackerType != eEntityType.NPC)
                         && (gLogItems[i].VictimType != eEntityType.NPC)
                         && (gLogItems[i].VictimType != eEntityType.None)
                         && (gLogItems[i].AttackerType != eEntityType.HumanPet)
                         && (gLogItems[i].VictimType != eEntityType.HumanPet)
                         && (gLogItems[i].AttackerType != eEntityType.NPCBoss)
                         && (gLogItems[i].VictimType != eEntityType.NPCBoss))
                    {
                        if ((gLogItems[i].AttackerIndex == gStrangerIndex) && (gLogItems[i].AttackerType == gStrangerType))
                        {
                            // just ignore it, its a stranger
                        }
                        else if ((gLogItems[i].VictimIndex == gStrangerIndex) && (gLogItems[i].VictimType == gStrangerType))
                        {
                            // just ignore it, its a stranger
                        }
                        else
                        {
                            Int32 PartyIndexOne = IsPartyMember(gLogItems[i].AttackerIndex);
                            Int32 PartyIndexTwo = IsPartyMember(gLogItems[i].VictimIndex);

                            // Only heals between one party member and one non-member matter. When
                            // both sides are inside the party, or both are outside it, nothing
                            // changes.
                            if ((PartyIndexOne != -1) || (PartyIndexTwo != -1))
                            {
                                if ((PartyIndexOne == -1) || (PartyIndexTwo == -1))
                                {
                                    // Ok this found a human that needs applying to our party
                                    // this means that this is a aoe bless or force heal event.
                                    // Rule for now:
                                    // 1. If we aply a ability to a nother human that is of same company, then he is added to party even if it was already done

                                    if (AoCStaticData.IsFriendlyPartyOrRaidAura(gLogItems[i].ActionIndex))
                                    {
                                        // The non-member side joins: the healer when the healed
                                        // entity is a member, and the healed entity when the
                                        // healer is one.
                                        if ((PartyIndexTwo != -1) && (PartyIndexOne == -1))
                                        {
                                            AddPartyMember(gLogItems[i].AttackerIndex, gLogItems[i].AttackerType);
                                        }
                                        else if ((PartyIndexOne != -1) && (PartyIndexTwo == -1))
                                        {
                                            AddPartyMember(gLogItems[i].VictimIndex, gLogItems[i].VictimType);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // if heal is 20.000 or higher party check, then add to party

                for (Int32 i = 0; i < gLogItems.Count; i++)
                {
                    // Heals between a member and a non-member are summed per non-member in
                    // HealedByList, in both directions. Example: the non-member heals members for
                    // 12000 and is healed by them for 9000. The sum reaches 21000, which is at
                    // least 20000, so it joins.
                    if ((gLogItems[i].AttackerType != eEntityType.NPC)
                     && (gLogItems[i].VictimType != eEntityType.NPC)
                     && (gLogItems[i].VictimType != eEntityType.None)
                     && (gLogItems[i].AttackerType != eEntityType.HumanPet)
                     && (gLogItems[i].VictimType != eEntityType.HumanPet))
                    {
                        if (gLogItems[i].ActionType == eActionType.Heal)
                        {
                            if ((gLogItems[i].AttackerIndex == gStrangerIndex) && (gLogItems[i].AttackerType == gStrangerType))
                            {
                                // just ignore it, its a stranger
                            }
                            else if ((gLogItems[i].VictimIndex == gStrangerIndex) && (gLogItems[i].VictimType == gStrangerType))
                            {
                                // just ignore it, its a stranger
                            }
                            else
                            {
                                Int32 PartyIndexOne = IsPartyMember(gLogItems[i].AttackerIndex);
                                Int32 PartyIndexTwo = IsPartyMember(gLogItems[i].VictimIndex);

                                if ((PartyIndexOne != -1) || (PartyIndexTwo != -1))
                                {
                                    if ((PartyIndexOne == -1) || (PartyIndexTwo == -1))
                                    {
                                        // Ok this found a human that needs applying to our party

                                        Int32 HealedByElementEntry;
                                        stEntityTypeValue HealedByElement;
                                        if (PartyIndexOne == -1)
                                        {
                                            HealedByElementEntry = AoCStaticData.GetEntityValueIndex(ref HealedByList, gLogItems[i].AttackerIndex, gLogItems[i].AttackerType);
                                            if (HealedByElementEntry == -1)
                                            {
                                                HealedByElement = new stEntityTypeValue();
                                                HealedByElement.Value = 0;
                                                HealedByElement.EntIndex = gLogItems[i].AttackerIndex;
                                                HealedByElement.EntType = gLogItems[i].AttackerType;
                                                HealedByElementEntry = HealedByList.Add(HealedByElement);
                                            }
                                            else
                                            {
                                                // ArrayList holds boxed copies, so the element is
                                                // read out, changed below and stored back at the
                                                // end.
                                                HealedByElement = (stEntityTypeValue)HealedByList[HealedByElementEntry];
                                            }
                                        }
                                        else
                                        {
                                            HealedByElementEntry = AoCStaticData.GetEntityValueIndex(ref HealedByList, gLogItems[i].VictimIndex, gLogItems[i].VictimType);
                                            if (HealedByElementEntry == -1)
                                            {
                                                HealedByElement = new stEntityTypeValue();
                                                HealedByElement.Value = 0;
                                                HealedByElement.EntIndex = gLogItems[i].VictimIndex;
                                                HealedByElement.EntType = gLogItems[i].VictimType;
                                                HealedByElementEntry = HealedByList.Add(HealedByElement);
                                            }
                                            else
                                            {
                                                HealedByElement = (stEntityTypeValue)HealedByList[HealedByElementEntry];
                                            }
                                        }

                                        HealedByElement.Value += gLogItems[i].ActionValue;

                                        if (HealedByElement.Value >= 20000)
                                        {
                                            if (PartyIndexOne == -1)
                                            {
                                                AddPartyMember(gLogItems[i].AttackerIndex, gLogItems[i].AttackerType);
                                                // After one addition, the scan stops. Because the
                                                // party grew, the do-while runs another pass, and
                                                // HealedByList is cleared first so the sums restart
                                                // from zero.
                                                break;
                                            }
                                            else
                                            {
                                                AddPartyMember(gLogItems[i].VictimIndex, gLogItems[i].VictimType);
                                                break;
                                            }
                                        }
                                        // Writes the changed copy back; without this, the sum
                                        // would not grow between heals.
                                        HealedByList[HealedByElementEntry] = HealedByElement;
                                    }
                                }
                            }
                        }
                    }
                }

                HealedByList.Clear();
            } while (OrgPartyMemberSize != gPartyMembers.Count);
            HealedByList.Clear();
            HealedByList.TrimToSize();

            // The list has at least one entry here, because the current character was added above
            // when missing.
            if (gPartyMembers[0].Class == eHumanClasses.Unkown)
            {
                // we can see from abilities used if we can figure out user class
                eHumanClasses NewClass = AoCStaticData.GetHumanClassFromHostileAbility(ref gLogItems, gPartyMembers[0].EntIndex);
                if (NewClass != eHumanClasses.Unkown)
                {
                    stPartyMember TempPartyMember = gPartyMembers[0];
                    TempPartyMember.Class = NewClass;
                    gPartyMembers[0] = TempPartyMember;

                    AoCStaticData.SetHumanClass(gPartyMembers[0].EntIndex, NewClass);
                }
            }
        }

        /// <summary>
        /// At this point all items that has a clear definition of what it is, is found. This one will also check the abilities that does not have a clear
        /// definition so thet we can still try to figure it out
        /// </summary>
        public void DoAbilityTypeCheck()
        {
            Int32 Start = 0;
            if (gIsMonitoringFileRealTime)
            {
                Start = gLastRealTimeLogChecked;
            }
            for (Int32 i = Start; i < gLogItems.Count; i++)
            {
                if ((gLogItems[i].ActionIndex != -1) && (gLogItems[i].VictimType != eEntityType.None)
                  && (AoCStaticData.GetAbilityType(gLogItems[i].ActionIndex) == eAbilityType.Unkown)
                  && (gLogItems[i].AttackerType != eEntityType.Unkown) && (gLogItems[i].VictimType != eEntityType.Unkown))
                {
                    if ((gLogItems[i].AttackerType == eEntityType.Human && gLogItems[i].VictimType == eEntityType.HumanPet)
                         || (gLogItems[i].AttackerType == eEntityType.HumanPet && gLogItems[i].VictimType == eEntityType.Human)
                         || (gLogItems[i].AttackerType == eEntityType.NPC && gLogItems[i].VictimType == eEntityType.NPCBoss)
                         || (gLogItems[i].AttackerType == eEntityType.NPCBoss && gLogItems[i].VictimType == eEntityType.NPC))
                    {
                        AoCStaticData.SetAbilityType(gLogItems[i].ActionIndex, eAbilityType.Friendly);
                    }
                    else
                    {
                        if (gLogItems[i].AttackerType != gLogItems[i].VictimType)
                        {
                            AoCStaticData.SetAbilityType(gLogItems[i].ActionIndex, eAbilityType.Hostile);
                            // if ValueType was last, we have to check if the action is a debuff
                            if ((gLogItems[i].ActionValue == 0) && (gLogItems[i].ActionType == eActionType.SpellNoTarget))
                            {
                                stLogItem TempLogItem = gLogItems[i];
                                TempLogItem.ActionType = eActionType.Debuff;
                                gLogItems[i] = TempLogItem;
                            }
                        }
                        else
                        {
                            AoCStaticData.SetAbilityType(gLogItems[i].ActionIndex, eAbilityType.Friendly);
                            // if ValueType was last, we have to check if the action is a debuff
                            if ((gLogItems[i].ActionValue == 0) && (gLogItems[i].ActionType == eActionType.SpellNoTarget))
                            {
                                stLogItem TempLogItem = gLogItems[i];
                                TempLogItem.ActionType = eActionType.Buff;
                                gLogItems[i] = TempLogItem;
                            }
                        }
                    }
                }
            }

            // Members still without a class take whatever AoCStaticData now holds for them, which
            // may still be unknown.
            for (Int32 i = 0; i < gPartyMembers.Count; i++)
            {
                stPartyMember TempPartyMember = gPartyMembers[i];
                if (TempPartyMember.Class == eHumanClasses.Unkown)
                {
                    eHumanClasses NewClass = AoCStaticData.GetHumanClass(TempPartyMember.EntIndex);
                    TempPartyMember.Class = NewClass;
                    gPartyMembers[i] = TempPartyMember;
                }
            }
        }

        /// <summary>
        /// Returns the member's position, or -1. Only the entity index is compared, not its type.
        /// </summary>
        public Int32 IsPartyMember(Int32 EntIndex)
        {
            for (Int32 i = 0; i < gPartyMembers.Count; i++)
            {
                if (gPartyMembers[i].EntIndex == EntIndex)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Adds an entry without checking for one already present; callers in DoPartyMemberChecks
        /// test IsPartyMember first. An unknown entity is first turned into a human, both in
        /// AoCStaticData and in the stored items, so the member's index is a human index.
        /// </summary>
        private void AddPartyMember(Int32 EntIndex, eEntityType EntType)
        {
            if (EntType == eEntityType.Unkown)
            {
                gTempEntName = AoCStaticData.GetUnkownName(EntIndex);
                gTempEntNameHash = gTempEntName.GetHashCode();
                Int32 NewEntIndex = AoCStaticData.GetHumanIndex(ref gTempEntName, gTempEntNameHash, true);
                ReplaceUnkownEntityType(EntIndex, NewEntIndex, eEntityType.Human);
                EntIndex = NewEntIndex;
            }

            stPartyMember TempNewMember;
            TempNewMember = new stPartyMember();
            TempNewMember.EntIndex = EntIndex;
            TempNewMember.Name = AoCStaticData.GetHumanName(EntIndex);
            TempNewMember.NameHash = TempNewMember.Name.GetHashCode();
            TempNewMember.Class = AoCStaticData.GetHumanClass(EntIndex);

            // A class missing from AoCStaticData is guessed from the member's hostile abilities in
            // gLogItems and saved when found.
            if (TempNewMember.Class == eHumanClasses.Unkown)
            {
                TempNewMember.Class = AoCStaticData.GetHumanClassFromHostileAbility(ref gLogItems, TempNewMember.EntIndex);

                if (TempNewMember.Class != eHumanClasses.Unkown)
                {
                    AoCStaticData.SetHumanClass(TempNewMember.EntIndex, TempNewMember.Class);
                }
            }

            gPartyMembers.Add(TempNewMember);
        }
        /// <summary>
        /// Action types that count as fighting. Heals, casts, buffs, XP and similar items do not
        /// open combat segments or encounters. They can still join an encounter that is already
        /// open.
        /// </summary>
        private Boolean IsCombatEvent(eActionType ActionType)
        {
            switch (ActionType)
            {
                case eActionType.Damage:
                case eActionType.Missed:
                case eActionType.Dodged:
                case eActionType.WhiteDamage:
                case eActionType.OffHandDamage:
                case eActionType.Debuff:
                case eActionType.Blocked:
                case eActionType.Absorbed:
                case eActionType.Died:
                case eActionType.LostMana:
                case eActionType.LostStamina:
                    return true;
                default:
                    return false;
            };
        }

        /// <summary>
        /// Splits the items into encounters. An encounter opens on a combat event in which a human
        /// party member is attacker or victim. Every following item, of any entity, then joins
        /// while it comes within 7 seconds of the previous one. A closed encounter is named, then
        /// either dropped if short or stored with its items stamped with its EventID.
        /// </summary>
        public void DoEncounterGeneration()
        {
            // To create a encounter I need to detect begin and end
            //    and make sure that some things are not here
            //    no PVP
            //    not only 1 players pet
            //    No NPC_Boss on one team
            //    has some damage, or stuff getting used on some party member or pet
            //    has enough time between combat start and end
            Boolean StartedEncounter = false;
            Boolean FoundBoss = false;
            Boolean IsPVP = false;
            Boolean PartyMemberDied = false;
            String BossName = "";
            DateTime RecentCombat = DateTime.Now;
            stEvents TempEvent = new stEvents();

            // Event IDs restart at 0 on every call, and go on from the stored encounters when
            // watching live.
            gNextEventID = 0;

            Int32 Start = 0;
            // When watching live, generation continues after the last log index of the last stored
            // encounter, not from the beginning.
            if (gIsMonitoringFileRealTime)
            {
                gNextEventID = gEventList.Count;
                if (gEventList.Count > 0)
                {
                    TempEvent = gEventList[gEventList.Count - 1];
                    // Every stored encounter has at least one index, so the last index of the last
                    // encounter exists. Generation resumes right after it.
                    Start = TempEvent.LogIndexes[TempEvent.LogIndexes.Count - 1] + 1;

                    if (gRealTimeLastEventWasForced == true)
                    {
                        // The forced encounter is undone: its items lose their EncounterID, its ID
                        // is handed back, and the scan restarts at its first item so the encounter
                        // is rebuilt with any items read since.
                        TempEvent = gEventList[gEventList.Count - 1];

                        foreach (Int32 ElementIndex in TempEvent.LogIndexes)
                        {
                            stLogItem TempLogItem = gLogItems[ElementIndex];
                            TempLogItem.EncounterID = -1;
                            gLogItems[ElementIndex] = TempLogItem;
                        }

                        gNextEventID--;
                        gEventList.RemoveAt(gEventList.Count - 1);
                        gRealTimeLastEventWasForced = false;
                        Start = TempEvent.LogIndexes[0];
                    }
                }
            }
            for (Int32 i = Start; i < gLogItems.Count; i++)
            {
                if (StartedEncounter == false)
                {
                    // Opening test: a human is attacker or victim, either side's index belongs to
                    // a party member, and the action is a combat event.
                    if (((gLogItems[i].AttackerType == eEntityType.Human) || (gLogItems[i].VictimType == eEntityType.Human)) &&
                         ((IsPartyMember(gLogItems[i].AttackerIndex) != -1) || (IsPartyMember(gLogItems[i].VictimIndex) != -1)) &&
                        IsCombatEvent(gLogItems[i].ActionType))
                    {
                        StartedEncounter = true;
                        RecentCombat = gLogItems[i].EventTime;
                        FoundBoss = false;
                        PartyMemberDied = false;
                        // IsPVP starts true and is cleared by items added later. The opening item
                        // itself is not passed through the PVP, boss or death tests.
                        IsPVP = true;

                        TempEvent = new stEvents();
                        TempEvent.LogIndexes = new List<Int32>();
                        TempEvent.EventID = gNextEventID;
                        TempEvent.LogIndexes.Add(i);
                        // The ID counter moves on as soon as an encounter opens, so the names
                        // below use the ID plus one. For example, encounter 0 becomes "Trash 1".
                        gNextEventID++;
                    }
                }
                else
                {
                    // The item that is more than 7 seconds after the last one closes the
                    // encounter. It is not added to it, and it is checked again as the start of
                    // the next one.
                    if ((gLogItems[i].EventTime - RecentCombat).TotalSeconds > 7)
                    {
                        StartedEncounter = false;
                        // A boss name takes precedence over PVP, and PVP takes precedence over
                        // trash.
                        if (FoundBoss)
                        {
                            TempEvent.EventName = "Boss " + BossName;
                        }
                        else if (IsPVP)
                        {
                            TempEvent.EventName = "PVP " + gNextEventID;
                        }
                        else
                        {
                            TempEvent.EventName = "Trash " + gNextEventID;
                        }
                        Int32 IndexOfZeroElement = TempEvent.LogIndexes[0];
                        TempEvent.StartTime = gLogItems[IndexOfZeroElement].EventTime;
                        IndexOfZeroElement = TempEvent.LogIndexes[TempEvent.LogIndexes.Count - 1];
                        TempEvent.EndTime = gLogItems[IndexOfZeroElement].EventTime;

                        // Encounters lasting 2 seconds or less are dropped unless a party member
                        // died during them. The ID is handed back so that the next encounter
                        // reuses it, and only the items of a stored encounter are given its ID.
                        if (((TempEvent.EndTime - TempEvent.StartTime).TotalSeconds <= 2) && !PartyMemberDied)
                        {
                            // Example: items at 0, 1 and 2 s span 2 s and are dropped; items at 0
                            // and 3 s span 3 s and are kept.
                            StartedEncounter = false;
                            gNextEventID--;
                        }
                        else
                        {
                            foreach (Int32 ElementIndex in TempEvent.LogIndexes)
                            {
                                stLogItem TempLogItem = gLogItems[ElementIndex];
                                TempLogItem.EncounterID = TempEvent.EventID;
                                gLogItems[ElementIndex] = TempLogItem;
                            }
                            gEventList.Add(TempEvent);
                        }
                        i--;
                    }
                    else
                    {
                        if (IsPVP)
                        {
                            // Any NPC or boss on either side ends the PVP guess for this
                            // encounter.
                            if (((gLogItems[i].VictimType == eEntityType.NPC) || (gLogItems[i].VictimType == eEntityType.NPCBoss)) ||
                                 ((gLogItems[i].AttackerType == eEntityType.NPC) || (gLogItems[i].AttackerType == eEntityType.NPCBoss)))
                            {
                                IsPVP = false;
                            }
                        }

                        if (IsPVP)
                        {
                            // An unknown entity on either side also ends the PVP guess.
                            if ((gLogItems[i].VictimType == eEntityType.Unkown) || (gLogItems[i].AttackerType == eEntityType.Unkown))
                            {
                                IsPVP = false;
                            }
                        }

                        if (!FoundBoss)
                        {
                            if ((gLogItems[i].VictimType == eEntityType.NPCBoss) || (gLogItems[i].AttackerType == eEntityType.NPCBoss))
                            {
                                // The first boss seen names the encounter. When both sides are
                                // bosses, the attacker's name is the one kept.
                                if (gLogItems[i].VictimType == eEntityType.NPCBoss)
                                {
                                    BossName = AoCStaticData.GetNPCName(gLogItems[i].VictimIndex);
                                }
                                if (gLogItems[i].AttackerType == eEntityType.NPCBoss)
                                {
                                    BossName = AoCStaticData.GetNPCName(gLogItems[i].AttackerIndex);
                                }
                                FoundBoss = true;
                                IsPVP = false;
                            }
                        }

                        // Died items carry the dead entity as attacker, so a party member's death
                        // is read from the attacker side.
                        if (!PartyMemberDied && (gLogItems[i].ActionType == eActionType.Died) &&
                            (gLogItems[i].AttackerType == eEntityType.Human) && (IsPartyMember(gLogItems[i].AttackerIndex) != -1))
                        {
                            PartyMemberDied = true;
                        }
                        // The item joins the encounter, and its time restarts the 7-second window.
                        TempEvent.LogIndexes.Add(i);
                        RecentCombat = gLogItems[i].EventTime;
                    }
                }
            }

            if (StartedEncounter)
            {

                // to make sure we end up with the last one

                gRealTimeLastEventWasForced = true;
                TimeSpan SpanDif = gLogItems[gLogItems.Count - 1].EventTime - RecentCombat;

                StartedEncounter = false;
                if (FoundBoss)
                {
                    TempEvent.EventName = "Boss " + BossName;
                }
                else if (IsPVP)
                {
                    TempEvent.EventName = "PVP " + gNextEventID;
                }
                else
                {
                    TempEvent.EventName = "Trash " + gNextEventID;
                }
                Int32 IndexOfZeroElement = TempEvent.LogIndexes[0];
                TempEvent.StartTime = gLogItems[IndexOfZeroElement].EventTime;
                IndexOfZeroElement = TempEvent.LogIndexes[TempEvent.LogIndexes.Count - 1];
                TempEvent.EndTime = gLogItems[IndexOfZeroElement].EventTime;

                SpanDif = (TempEvent.EndTime - TempEvent.StartTime);
                // The same 2-second minimum applies to the forced last encounter. One dropped is
                // not stored, so the next call has none to remove.
                if ((SpanDif.TotalSeconds <= 2) && !PartyMemberDied)
                {
                    StartedEncounter = false;
                    gNextEventID--;
                    gRealTimeLastEventWasForced = false;
                    return;
                }
                foreach (Int32 ElementIndex in TempEvent.LogIndexes)
                {
                    stLogItem TempLogItem = gLogItems[ElementIndex];
                    TempLogItem.EncounterID = TempEvent.EventID;
                    gLogItems[ElementIndex] = TempLogItem;
                }
                // The stored encounter keeps gRealTimeLastEventWasForced true, so the next live
                // call removes and rebuilds it.
                gEventList.Add(TempEvent);
                return;
            }
            // No encounter was open at the end, so nothing needs rebuilding next time.
            gRealTimeLastEventWasForced = false;
        }

        #endregion

        /// <summary>
        /// Empties the item, party and event lists, and resets the read positions and the counters.
        /// The failed lines, the time filter, the current character name and the watcher are kept.
        /// </summary>
        public void Clear()
        {
            gLogItems.Clear();
            gPartyMembers.Clear();
            gLogItems.TrimExcess();
            gEventList.Clear();
            gEventList.TrimExcess();
            gLastRealTimeLogChecked = 0;
            gLastRealTimeFileNamePos = 0;
            gLogReadingStats = new stLogReadingStats();
        }

        #region Helper methods

        /// <summary>
        /// Records the new type for the unknown entry in AoCStaticData. It then rewrites each
        /// stored item side whose type is unknown and whose index is OldEntIndex. Sides of other
        /// types with the same index number are left alone.
        /// </summary>
        public void ReplaceUnkownEntityType(Int32 OldEntIndex, Int32 NewEntIndex, eEntityType NewType)
        {
            AoCStaticData.SetUnkownType(OldEntIndex, NewType);

            // Update LogItem list to use new Entity Type and Index
            for (Int32 i = 0; i < gLogItems.Count; i++)
            {
                stLogItem TempLogItem = gLogItems[i];

                if ((TempLogItem.VictimType == eEntityType.Unkown)
                      && (TempLogItem.VictimIndex == OldEntIndex))
                {
                    TempLogItem.VictimIndex = NewEntIndex;
                    TempLogItem.VictimType = NewType;
                    gLogItems[i] = TempLogItem;
                }

                if ((TempLogItem.AttackerType == eEntityType.Unkown)
                      && (TempLogItem.AttackerIndex == OldEntIndex))
                {
                    TempLogItem.AttackerIndex = NewEntIndex;
                    TempLogItem.AttackerType = NewType;
                    gLogItems[i] = TempLogItem;
                }
            }
        }

        /// <summary>
        /// Parses one line of the form "[time] text" into a stLogItem and appends it when valid.
        /// The time is turned into a full date and time, and the time filter and a few known
        /// messages are applied. The opening words then choose the parser: "You ", "Your ", a
        /// possessive name with an apostrophe, or a plain name.
        /// </summary>
        private void ParseLogLine(String Line)
        {

            // 1. Skip lines we know we dont need
            // 2. Do the basic parse and filter tests, where we remove stuff and determine the first chain, and detect some obvius start and end strings.
            // 3. Create the action group from the input

            stLogItem TempLogItem = new stLogItem();

            // Counted before any filter, so skipped and failed lines are included in LinesRead.
            gLogReadingStats.LinesRead++;

            // A first line ending in "Logging started" only resets the midnight check and stores
            // nothing.
            if ((gLogReadingStats.LinesRead == 1) && (Line.EndsWith("Logging started")))
            {
                // a new day just started, so we have to pick a few specific data
                gLastDateParsed = DateTime.MinValue;
                return;
            }

            gOrgLine = Line;

            // default values
            TempLogItem.ActionType = eActionType.Error;
            TempLogItem.VictimType = eEntityType.Error;
            TempLogItem.AttackerType = eEntityType.Error;
            TempLogItem.VictimIndex = -1;
            TempLogItem.AttackerIndex = -1;
            TempLogItem.ActionIndex = -1;
            TempLogItem.DamageType = eDamageType.Unkown;
            TempLogItem.ActionValue = 0;
            TempLogItem.WasCrit = false;
            TempLogItem.EncounterID = -1;
            gSkipCurrentLine = false;

            Int32 DatePos = Line.IndexOf("]");
            if (DatePos == -1)
            {
                throw new Exception("Failed to find Date in line: " + gOrgLine);
            }
            // The time is the text between the first character and the first ']'. Example:
            // "[12:34:56] You hit ..." gives "12:34:56", and removing DatePos + 2 characters also
            // drops the "] ".
            String TimeString = Line.Substring(1, DatePos - 1);
            TempLogItem.EventTime = DateTime.Parse(gFileDate + " " + TimeString, gCultureInfoNO);
            // A time earlier than the previous line's means midnight passed. Example: after
            // 23:59:58, "00:00:02" first parses to the same date, is found to be earlier, and
            // moves one day on. gFileDate then holds the new date for the following lines.
            if (gLastDateParsed > TempLogItem.EventTime)
            {
                TempLogItem.EventTime = TempLogItem.EventTime.AddDays(1);
                gFileDate = TempLogItem.EventTime.ToString("d", gCultureInfoNO);
            }
            gLastDateParsed = TempLogItem.EventTime;
            Line = Line.Remove(0, DatePos + 2);

            // The filter compares the time after any midnight rollover.
            if (gFilterLogsBasedOnTime)
            {
                if (gFilterStartTime > TempLogItem.EventTime)
                {
                    gLogReadingStats.LinesSkippedDueToDate++;
                    return;
                }
                else if (gFilterEndTime < TempLogItem.EventTime)
                {
                    gLogReadingStats.LinesSkippedDueToDate++;
                    return;
                }
            }

            // check did not hit xxxx because out of range
            if (Line.StartsWith("The target resisted the effect of your spell.") ||
                Line.StartsWith("There are no valid targets in range") ||
                Line.StartsWith("The target is out of range"))
            {
                return;
            }

            // Starting from here we know the date, and it is filtered out.
            if (Line.StartsWith("You "))
            {
                if (Line.StartsWith("You do not have enough"))
                {
                    // This is like out of mana
                    return;
                }
                else
                {
                    ParseLogItemsStartingWithYou(ref TempLogItem, Line);
                }
            }
            else if (Line.StartsWith("Your "))
            {
                ParseLogItemsStartingWithYour(ref TempLogItem, Line);
            }
            else
            {
                // one possibility is that it is a "XXXX'S" in the first
                Int32 FappostropePos = Line.IndexOf("'");
                if (FappostropePos != -1)
                {
                    // The apostrophe belongs to a possessive attacker when it comes before the
                    // first verb from gTextAfterVictimNameOnlyParseLogLine, or when no such verb
                    // occurs.
                    Int32 TempPos = GetIndexOfTextAfterVictimNameOnlyParseLog(ref Line);
                    if ((TempPos > FappostropePos) || (TempPos == -1))
                    {
                        // we found the flag we look for, that means something that starts with a human name
                        gTempEntName = Line.Substring(0, FappostropePos);
                        gTempEntNameHash = gTempEntName.GetHashCode();

                        TempLogItem.AttackerType = AoCStaticData.GetEntityType(ref gTempEntName, gTempEntNameHash);
                        TempLogItem.AttackerIndex = AoCStaticData.GetEntityIndex(ref gTempEntName, gTempEntNameHash, TempLogItem.AttackerType);

                        // Removing the apostrophe and the character after it, then trimming,
                        // leaves the text after the possessive. Example: "first civit mite's
                        // Attack misses." gives the attacker "first civit mite" and leaves "Attack
                        // misses.".
                        Line = Line.Remove(0, FappostropePos + 2).Trim();
                        ParseLogItemsStartingWithS(ref TempLogItem, Line);
                    }
                    else
                    {
                        ParseLogItemsStartingName(ref TempLogItem, Line);
                    }
                }
                else
                {
                    // another starting point has to be the name of the entity from the log (second event). So lets find the creatures name
                    // After the name we will have verb that we can use for an indicator
                    ParseLogItemsStartingName(ref TempLogItem, Line);
                }
            }

            // Lines that a helper marked as skipped end here and are not counted as failed.
            if (gSkipCurrentLine)
            {
                return;
            }

            // if va has lost XXX health, there will be a duplute for somone in the buff or debuff that was hit, then
            // this can be used to determine the power
            if (ShouldAddLogEntry(ref TempLogItem))
            {
                // An invalid item is counted as failed unless IsValidLogEntry chose to skip it.
                if (IsValidLogEntry(ref TempLogItem))
                {
                    gLogItems.Add(TempLogItem);
                }
                else if (gSkipCurrentLine == false)
                {
                    gLogReadingStats.LinesFailed++;
                }
            }
        }

        /// <summary>
        /// Handles lines that begin with "You ". The current character is the attacker unless a
        /// branch sets other sides, and the words after "You " pick the branch. Unrecognized text
        /// throws, which the read loop records as a failed line.
        /// </summary>
        private void ParseLogItemsStartingWithYou(ref stLogItem TempLogItem, String Line)
        {
            if (Line.StartsWith("You have no line of sight to your target!"))
            {
                gSkipCurrentLine = true;
                return;
            }

            Line = Line.Remove(0, "You ".Length);
            TempLogItem.AttackerType = eEntityType.Human;
            TempLogItem.AttackerIndex = gCurrentNameIndex;

            if (Line.StartsWith("critically"))
            {
                TempLogItem.WasCrit = true;
                Line = Line.Remove(0, "critically ".Length);
            }

            // Handles a damage verb first. "You crush the goblin for 45." keeps "crush" to get
            // Crushing, then drops it to leave "the goblin for 45.". It finds "for" at 11, takes
            // "the goblin" as the victim, and parses "45" after removing "for" and the period.
            TempLogItem.DamageType = GetDamageType(ref Line, false);
            if (TempLogItem.DamageType != eDamageType.Unkown)
            {
                Line = Line.Remove(0, Line.IndexOf(' ') + 1);
                TempLogItem.ActionType = eActionType.WhiteDamage;
                Int32 NameIndex = GetIndexOfTextAfterVictimName(ref Line);

                if (NameIndex == -1)
                {
                    throw new Exception("Failed to find GetIndexOfTextAfterVictimName in: " + gOrgLine);
                }

                gTempEntName = Line.Substring(0, (NameIndex - 1));
                SetVictimInfo(gTempEntName, ref TempLogItem);

                // Remove stuff so now 
                Line = Line.Remove(0, NameIndex).Trim();

                if (Line.StartsWith("for"))
                {
                    NameIndex = Line.IndexOf(' ', 1);
                    Line = Line.Remove(0, NameIndex).Trim();
                    if (Line.EndsWith("."))
                    {
                        Line = Line.Remove((Line.Length - 1)).Trim();
                    }
                    TempLogItem.ActionValue = Int32.Parse(Line);
                }
                else if (Line.StartsWith("with "))
                {
                    Line = Line.Remove(0, "with ".Length).Trim();
                    // With "with", the line names an ability instead of a value, so it is stored
                    // as SpellNoTarget with that ability.
                    TempLogItem.ActionType = eActionType.SpellNoTarget;
                    TempLogItem.DamageType = eDamageType.None;
                    gTempEntName = Line;
                    TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, Line.GetHashCode());
                }
                else
                {
                    throw new Exception("Failed to find GetIndexOfTextAfterName in ParseLogItemsStartingWithYou: " + gOrgLine);
                }
            }
            else if (Line.StartsWith("are healed for "))
            {
                Line = Line.Remove(0, "are healed for ".Length);
                Line = Line.Remove(Line.Length - 1);
                TempLogItem.ActionType = eActionType.Heal;
                TempLogItem.VictimType = eEntityType.Human;
                TempLogItem.VictimIndex = gCurrentNameIndex;
                TempLogItem.DamageType = eDamageType.None;
                TempLogItem.ActionValue = Int32.Parse(Line);
                // ActionIndex still holds its -1 default here, so the heal is filed under the
                // ability named "Unkown heal".
                if (TempLogItem.ActionIndex == -1)
                {
                    gTempEntName = "Unkown heal";
                    TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
                }
            }
            else if (Line.StartsWith("gained"))
            {
                // Example: "gained 150 XP." leaves "150 ", which Int32.Parse accepts because
                // surrounding white space is allowed.
                Line = Line.Remove(0, "gained ".Length);
                if (Line.EndsWith("XP."))
                {
                    Line = Line.Remove((Line.Length - "XP.".Length));
                    TempLogItem.ActionType = eActionType.XP;
                    TempLogItem.VictimType = eEntityType.None;
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                }
                else if (Line.EndsWith("skillpoints!"))
                {
                    Line = Line.Remove((Line.Length - "skillpoints!".Length));
                    TempLogItem.ActionType = eActionType.SkillPoints;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.VictimType = eEntityType.None;
                }
                else
                {
                    throw new Exception("Failed to find what was gained in ParseLogItemsStartingWithYou: " + gOrgLine);
                }
            }
            else if (Line.StartsWith("gain "))
            {
                TempLogItem.DamageType = eDamageType.None;
                TempLogItem.VictimType = eEntityType.None;

                Line = Line.Remove(0, "gain ".Length);
                if (Line.EndsWith(" stamina."))
                {
                    // I gain 45 stamina.
                    Line = Line.Remove((Line.Length - " stamina.".Length));
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.ActionType = eActionType.GainedStamina;
                }
                else if (Line.EndsWith(" mana."))
                {
                    // I gain 45 mana.
                    Line = Line.Remove((Line.Length - " mana.".Length));
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.ActionType = eActionType.GainedMana;
                }
                else if (Line.EndsWith("."))
                {
                    throw new Exception("Unkown gain that failed to parse" + gOrgLine);
                }
                else
                {
                    // I gain Constitution Mastery
                    gTempEntName = Line;
                    TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
                    TempLogItem.ActionType = eActionType.SpellNoTarget;
                }
            }
            else if (Line.StartsWith("blocked "))
            {
                Line = Line.Remove(0, "blocked ".Length);
                TempLogItem.ActionType = eActionType.Blocked;
                //    PLAYER blocked the elf ranged soldier's beam attack.
                Int32 PosEnd = Line.IndexOf("'s");
                gTempEntName = Line.Substring(0, PosEnd);

                SetAttackerInfo(gTempEntName, ref TempLogItem);
                TempLogItem.VictimIndex = gCurrentNameIndex;
                TempLogItem.VictimType = eEntityType.Human;

                TempLogItem.DamageType = eDamageType.None;
            }
            else if (Line.StartsWith("parried "))
            {
                Line = Line.Remove(0, "parried ".Length);
                TempLogItem.ActionType = eActionType.Parried;

                //   PLAYER parried the elf tank knight's sword attack.
                Int32 PosEnd = Line.IndexOf("'s");
                gTempEntName = Line.Substring(0, PosEnd);

                SetAttackerInfo(gTempEntName, ref TempLogItem);
                TempLogItem.VictimIndex = gCurrentNameIndex;
                TempLogItem.VictimType = eEntityType.Human;

                TempLogItem.DamageType = eDamageType.None;
            }
            else if (Line.StartsWith("dodged "))
            {
                Line = Line.Remove(0, "dodged ".Length);
                TempLogItem.ActionType = eActionType.Dodged;
                //   PLAYER dodged the ogre's club attack.
                Int32 PosEnd = Line.IndexOf("'s");
                gTempEntName = Line.Substring(0, PosEnd);

                SetAttackerInfo(gTempEntName, ref TempLogItem);
                TempLogItem.VictimIndex = gCurrentNameIndex;
                TempLogItem.VictimType = eEntityType.Human;

                TempLogItem.DamageType = eDamageType.None;
            }
            else if (Line.StartsWith("absorbed"))
            {
                Line = Line.Remove(0, "absorbed ".Length);
                TempLogItem.ActionType = eActionType.Absorbed;
                TempLogItem.DamageType = eDamageType.None;

                //You absorbed 0 points from the druid's Shield Of The Pack attack.
                Int32 PosEnd = Line.IndexOf("points");
                // Example: "0 points from the druid's Shield Of The Pack attack." gives the value
                // 0 from the text before "points" and the attacker "the druid".
                TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, PosEnd).Trim());

                PosEnd = Line.IndexOf("from");
                if (PosEnd == -1)
                {
                    throw new Exception("ParseLogItemsStartingWithYou failed to index with IndexOf 'from': " + gOrgLine);
                }
                // The attacker is the text before "'s", and the victim is the current character.
                PosEnd += "from ".Length;
                gTempEntName = Line.Substring(PosEnd, Line.IndexOf("'s") - PosEnd);
                SetAttackerInfo(gTempEntName, ref TempLogItem);
                TempLogItem.VictimIndex = gCurrentNameIndex;
                TempLogItem.VictimType = eEntityType.Human;
            }
            else if (Line.StartsWith("suffer "))
            {
                Line = Line.Remove(0, "suffer ".Length);
                // The check looks for "fall damage.", while the removed length also covers the
                // space before it, so "suffer 120 fall damage." leaves "120". There is no victim.
                if (Line.EndsWith("fall damage."))
                {
                    Line = Line.Remove((Line.Length - " fall damage.".Length));
                    TempLogItem.ActionType = eActionType.FallDamage;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.VictimType = eEntityType.None;
                }
                else
                {
                    throw new Exception("Failed to find what was gained in ParseLogItemsStartingWithYou: " + gOrgLine);
                }
            }
            else if (Line.StartsWith("afflict "))
            {
                // You afflict PLAYER with Lazarite Madness.
                Line = Line.Remove(0, "afflict ".Length);
                // Example: "PLAYER with Lazarite Madness." has " with " at 6, giving the victim
                // "PLAYER". Removing 12 characters leaves "Lazarite Madness." as the ability text,
                // period included.
                Int32 PosEnd = Line.IndexOf(" with ");
                gTempEntName = Line.Substring(0, PosEnd);

                SetVictimInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, "with ".Length + PosEnd + 1);
                gTempEntName = Line;
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());

                TempLogItem.ActionType = eActionType.SpellNoTarget;
                TempLogItem.DamageType = eDamageType.None;
            }
            else if (Line.StartsWith("affect "))
            {
                // You affect PLAYER with Ironside Cries.
                Line = Line.Remove(0, "affect ".Length);
                Int32 PosEnd = Line.IndexOf(" with ");
                gTempEntName = Line.Substring(0, PosEnd);

                SetVictimInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, "with ".Length + PosEnd + 1);
                gTempEntName = Line;
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());

                TempLogItem.ActionType = eActionType.SpellNoTarget;
                TempLogItem.DamageType = eDamageType.None;
            }
            else if (Line.StartsWith("lose "))
            {
                // Lost stamina and mana are recorded with the current character as victim and no
                // attacker. Both count as combat events.
                Line = Line.Remove(0, "lose ".Length);
                // You lose 2 stamina.
                if (Line.EndsWith(" stamina."))
                {
                    Line = Line.Remove((Line.Length - " stamina.".Length));
                    TempLogItem.VictimType = eEntityType.Human;
                    TempLogItem.VictimIndex = gCurrentNameIndex;
                    TempLogItem.AttackerType = eEntityType.None;
                    TempLogItem.ActionType = eActionType.LostStamina;
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                }
                else if (Line.EndsWith(" mana."))
                {
                    // You lose 25 mana.
                    Line = Line.Remove((Line.Length - " mana.".Length));
                    TempLogItem.VictimType = eEntityType.Human;
                    TempLogItem.VictimIndex = gCurrentNameIndex;
                    TempLogItem.AttackerType = eEntityType.None;
                    TempLogItem.ActionType = eActionType.LostMana;
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                }
                else
                {
                    throw new Exception("Failed to parse line: " + gOrgLine);
                }
            }
            else if (Line.StartsWith("start casting "))
            {
                // You start casting Greater Heal.
                // Dont use this one to determine who has what ability, as it can be used on none human
                TempLogItem.VictimType = eEntityType.Human;
                TempLogItem.VictimIndex = gCurrentNameIndex;
                TempLogItem.AttackerType = eEntityType.None;
                TempLogItem.ActionType = eActionType.Cast;
                TempLogItem.DamageType = eDamageType.None;
                gTempEntName = Line.Remove(0, "start casting ".Length);
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
            }
            else if (Line.StartsWith("successfully cast spell "))
            {
                // You successfully cast spell Metus Fatigo.
                // Dont use this one to determine who has what ability, as it can be used on none human
                TempLogItem.VictimType = eEntityType.Human;
                TempLogItem.VictimIndex = gCurrentNameIndex;
                TempLogItem.AttackerType = eEntityType.None;
                TempLogItem.ActionType = eActionType.Cast;
                TempLogItem.DamageType = eDamageType.None;
                gTempEntName = Line.Remove(0, "successfully cast spell ".Length);
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
            }
            else if (Line.StartsWith("hit "))
            {
                Line = Line.Remove(0, "hit ".Length);
                // Example: "the marsh tiger for 3." gives the victim "the marsh tiger". The
                // remaining "for 3." then loses "for " and the period, giving 3.
                Int32 TempPos = Line.IndexOf(" for ");
                if (TempPos == -1)
                {
                    throw new Exception("Failed to parse line: " + gOrgLine);
                }
                gTempEntName = Line.Substring(0, TempPos);
                SetVictimInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, TempPos + 1);
                if (Line.EndsWith("."))
                {
                    Line = Line.Remove(0, "for ".Length);
                    Line = Line.Remove((Line.Length - 1));
                    TempLogItem.ActionType = eActionType.WhiteDamage;
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                }
                else
                {
                    throw new Exception("Failed to parse line: " + gOrgLine);
                }
                // You hit the marsh tiger for 3 blunt damage.
            }
            else if (Line.StartsWith("can not cast hostile spells on yourself.") ||
                        Line.StartsWith("can not cast spells while falling.") ||
                        Line.StartsWith("are silenced"))
            {
                // These messages are skipped without being counted in LinesSkipped.
                gSkipCurrentLine = true;
            }
            else
            {
                throw new Exception("Failed to parse line: " + gOrgLine);
            }
        }

        /// <summary>
        /// Handles lines that begin with "Your ". The current character is the attacker, the
        /// default action is Damage, and the text before the first verb is the ability name.
        /// </summary>
        private void ParseLogItemsStartingWithYour(ref stLogItem TempLogItem, String Line)
        {
            Line = Line.Remove(0, "Your ".Length);
            TempLogItem.AttackerIndex = gCurrentNameIndex;
            TempLogItem.AttackerType = eEntityType.Human;
            TempLogItem.ActionType = eActionType.Damage;

            if (Line.StartsWith("target is evading!"))
            {
                // An evading target is counted as skipped and stored nowhere.
                gSkipCurrentLine = true;
                gLogReadingStats.LinesSkipped++;
                return;
            }

            Int32 NameIndex;
            if (Line.StartsWith("offhand "))
            {
                // Your offhand attack hits a vashegyr for 1398.
                // The ability is "Offhand", the victim stands between the verb and " for ", and
                // only the value follows.
                Line = Line.Remove(0, "offhand ".Length);
                TempLogItem.ActionType = eActionType.OffHandDamage;
                TempLogItem.DamageType = eDamageType.None;
                gTempEntName = "Offhand";
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
                // Example: "attack hits a vashegyr for 1398." drops the text through "hits ". It
                // takes "a vashegyr" before " for " as the victim, and 1398 after it with the
                // final period trimmed.
                Line = Line.Remove(0, Line.IndexOf("hits ") + "hits ".Length);
                NameIndex = Line.IndexOf(" for ");
                SetVictimInfo(Line.Substring(0, NameIndex), ref TempLogItem);
                TempLogItem.ActionValue = Int32.Parse(Line.Substring(NameIndex + " for ".Length).TrimEnd('.'));
                return;
            }
            else
            {
                // Your Deceit critically hits the goblin for 2387 unholy damage.
                // Your Jabbing Beam crushes the marsh tiger for 2103 crushing damage.
                // Your Blade Ward crits for 65 fire damage.
                NameIndex = GetIndexOfTextAfterActionName(ref Line);
                if (NameIndex == -1)
                {
                    throw new Exception("ParseLogItemsStartingWithYour and GetIndexOfTextAfterActionName failed to index with GetIndexOfTextAfterActionName: " + gOrgLine);
                }
                gTempEntName = Line.Substring(0, (NameIndex - 1));
                Line = Line.Remove(0, NameIndex);
            }

            // A trailing "critically" belongs to the verb, not the ability, so "Deceit critically"
            // becomes "Deceit" with WasCrit set.
            if (gTempEntName.EndsWith("critically"))
            {
                gTempEntName = gTempEntName.Remove(gTempEntName.Length - " critically".Length);
                TempLogItem.WasCrit = true;
            }
            else if (Line.StartsWith("crits "))
            {
                Line = Line.Remove(0, "crits ".Length);
                TempLogItem.WasCrit = true;
            }
            TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());

            // A crushes, pierces or slashes verb gives the damage type and is removed. Example:
            // "crushes the marsh tiger for 2103 crushing damage." leaves "the marsh tiger for 2103
            // crushing damage.". That gives the victim "the marsh tiger" and the value 2103, the
            // first word after " for ".
            TempLogItem.DamageType = GetDamageTypeName(ref Line);
            if (TempLogItem.DamageType != eDamageType.Unkown)
            {
                // Line = crushes the marsh tiger for 2103 crushing damage.
                // a new name index
                NameIndex = Line.IndexOf(" for ");
                gTempEntName = Line.Substring(0, NameIndex);
                SetVictimInfo(gTempEntName, ref TempLogItem);

                // The value ends at the next space, before any damage word.
                Line = Line.Remove((Line.Length - 1));
                TempLogItem.ActionValue = Int32.Parse(Line.Substring(NameIndex + " for ".Length).Split(' ')[0]);
            }
            else if (Line.StartsWith("hits "))
            {
                // Your Holy Arrow hits a vashegyr for 201.
                // Your Will To Power hits PLAYER for 5135 rors hits.
                // Your Auto Attack hits a Stonegrin for 580 none.
                Line = Line.Remove(0, "hits ".Length);
                NameIndex = Line.IndexOf(" for ");
                gTempEntName = Line.Substring(0, NameIndex);
                SetVictimInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, (NameIndex + " for ".Length));
                NameIndex = Line.IndexOf(' ');
                if (NameIndex == -1)
                {
                    Line = Line.Remove((Line.Length - 1));
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionType = eActionType.Damage;
                    return;
                }
                else
                {
                    TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, NameIndex));
                }

                gTempEntName = Line.Substring(NameIndex + 1);
                TempLogItem.DamageType = GetDamageType(ref gTempEntName, false);

                TempLogItem.ActionType = eActionType.Damage;

                // Somtimes there is a blank at the end
                if (TempLogItem.DamageType == eDamageType.Unkown)
                {
                    TempLogItem.DamageType = eDamageType.None;
                }
            }
            else if (Line.StartsWith("heals "))
            {
                // Your Occlusion heals PLAYER for 600. - POSSIBLE DUPLICATE
                Line = Line.Remove(0, "heals ".Length);
                NameIndex = Line.IndexOf(" for ");
                if (NameIndex != -1)
                {
                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    Line = Line.Remove((Line.Length - 1));
                    Line = Line.Remove(0, NameIndex + " for ".Length);
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.ActionType = eActionType.Heal;
                    TempLogItem.DamageType = eDamageType.None;
                }
                else
                {
                    // Without " for ", the value is the last word. Scanning back from the end
                    // finds the last space, then the last non-space before it. Example: "PLAYER
                    // 600." ends the name at 6, giving "PLAYER", and " 600" parses to 600.
                    Boolean FoundSpace = false;
                    for (Int32 Index = (Line.Length - 1); Index > 0; Index--)
                    {
                        Char TempChar = Line[Index];

                        if ((FoundSpace == false) && (Char.IsWhiteSpace(TempChar)))
                        {
                            FoundSpace = true;
                        }
                        else if ((FoundSpace) && (Char.IsWhiteSpace(TempChar) == false))
                        {
                            NameIndex = (Index + 1);
                            break;
                        }
                    }

                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    Line = Line.Remove((Line.Length - 1));

                    Line = Line.Remove(0, NameIndex);
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.ActionType = eActionType.Heal;
                    TempLogItem.DamageType = eDamageType.None;
                }
            }
            else if ((NameIndex = Line.IndexOf(" for ")) != -1)
            {
                // name - value damagetype      PLAYER for 245 crushes
                // huntress archer for 15 crushes disease
                gTempEntName = Line.Substring(0, NameIndex);
                SetVictimInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, NameIndex + " for ".Length);
                NameIndex = Line.IndexOf(' ');
                if (NameIndex == -1)
                {
                    NameIndex = Line.IndexOf('.');
                }
                TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, NameIndex));

                gTempEntName = Line.Substring(NameIndex + 1);
                TempLogItem.DamageType = GetDamageType(ref gTempEntName, false);
            }
            else
            {
                throw new Exception("ParseLogItemsStartingWithYour had unhandled information: " + gOrgLine);
            }
        }

        /// <summary>
        /// Handles what follows a possessive name, whose attacker side ParseLogLine has already
        /// set. The branches are an offhand attack, a miss, a death, an afflict, or an ability
        /// followed by a verb.
        /// </summary>
        private void ParseLogItemsStartingWithS(ref stLogItem TempLogItem, String Line)
        {
            Int32 NameIndex;
            Int32 Pos1;
            if (Line.StartsWith("offhand "))
            {
                // Your offhand attack hits a vashegyr for 1398.
                // PLAYER offhand slashes a vile goblin pirate for 301.
                Line = Line.Remove(0, "offhand ".Length);
                // A damage verb after "offhand" is removed. Example: "slashes a vile goblin pirate
                // for 301." gives Slashing and the victim "a vile goblin pirate". Removing through
                // "for " and the period leaves " 301", which parses to 301.
                TempLogItem.DamageType = GetDamageType(ref Line, true);

                NameIndex = Line.IndexOf(" for ");
                gTempEntName = Line.Substring(0, NameIndex);
                SetVictimInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, NameIndex + "for ".Length);
                Line = Line.Substring(0, Line.Length - 1);
                TempLogItem.ActionValue = Int32.Parse(Line);
                TempLogItem.ActionType = eActionType.OffHandDamage;
            }
            else if (Line.EndsWith("misses."))
            {
                // first civit mite's Attack misses.
                TempLogItem.DamageType = eDamageType.None;
                // A miss or a death here has no victim, and the text before the ending is looked
                // up as an ability name.
                TempLogItem.VictimType = eEntityType.None;
                TempLogItem.ActionType = eActionType.PetMissed;
                gTempEntName = Line.Remove(Line.Length - " misses.".Length);
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
                AddPetNameAndOwner(TempLogItem.AttackerIndex, ref Line);
            }
            else if (Line.EndsWith(" died."))
            {
                // Carbuncle died.
                TempLogItem.DamageType = eDamageType.None;
                TempLogItem.VictimType = eEntityType.None;
                TempLogItem.ActionType = eActionType.PetDied;
                gTempEntName = Line.Remove(Line.Length - " died.".Length);
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
                AddPetNameAndOwner(TempLogItem.AttackerIndex, ref Line);
            }
            else if (((NameIndex = Line.IndexOf(" with ")) != -1) && ((Pos1 = Line.IndexOf(" afflicts ")) != -1))
            {
                //   PLAYER afflicts a goblin alchemist with Hurtful Blows.
                gTempEntName = Line.Substring(0, Pos1);
                SetAttackerInfo(gTempEntName, ref TempLogItem);

                Pos1 += " afflicts ".Length;

                Line = Line.Remove(0, Pos1);
                gTempEntName = Line.Substring(0, NameIndex - Pos1);
                SetVictimInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, NameIndex - Pos1 + " with ".Length);
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref Line, Line.GetHashCode());

                TempLogItem.ActionType = eActionType.Debuff;
                TempLogItem.DamageType = eDamageType.None;
            }
            else
            {
                // Pet name eg slash, pierces, heals etc to know what to delete.
                // PLAYER slashes marsh tiger for 117
                //Normal syntax
                NameIndex = GetIndexOfTextAfterActionName(ref Line);
                if (NameIndex == -1)
                {
                    throw new Exception("ParseLogItemsStartingWithS failed to GetIndexOfTextAfterActionName: " + gOrgLine);
                }
                gTempEntName = Line.Substring(0, (NameIndex - 1));
                Line = Line.Remove(0, NameIndex);

                if (gTempEntName.EndsWith("critically"))
                {
                    gTempEntName = gTempEntName.Remove(gTempEntName.Length - " critically".Length);
                    TempLogItem.WasCrit = true;
                }
                TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());

                // A damage verb is removed here. The value lies between "for " and the final
                // character.
                TempLogItem.DamageType = GetDamageType(ref Line, true);
                if (TempLogItem.DamageType != eDamageType.Unkown)
                {
                    NameIndex = Line.IndexOf(" for ");
                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    if (NameIndex == -1)
                    {
                        throw new Exception("ParseLogItemsStartingWithS failed get index of 'for ': " + gOrgLine);
                    }

                    Line = Line.Remove(0, NameIndex + "for ".Length);
                    Line = Line.Remove((Line.Length - 1));

                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionType = eActionType.Damage;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                }
                else if (Line.StartsWith("heals "))
                {
                    Line = Line.Remove(0, "heals ".Length);
                    NameIndex = Line.IndexOf(" for ");

                    if (NameIndex == -1)
                    {
                        throw new Exception("ParseLogItemsStartingWithS failed get index of space after heals: " + gOrgLine);
                    }

                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    Line = Line.Remove(0, NameIndex + "for ".Length);
                    Line = Line.Remove((Line.Length - 1));

                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionType = eActionType.Heal;
                    TempLogItem.ActionValue = Int32.Parse(Line);
                }
                else if (Line.StartsWith("hit "))
                {
                    Line = Line.Remove(0, "hit ".Length);
                    // LastIndexOf finds the last "for ", so a victim name containing "for " stays
                    // whole.
                    NameIndex = Line.LastIndexOf("for ");
                    if (NameIndex == -1)
                    {
                        throw new Exception("ParseLogItemsStartingWithS failed get index of 'for ': " + gOrgLine);
                    }

                    gTempEntName = Line.Substring(0, NameIndex - 1);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    Line = Line.Remove(0, NameIndex + "for ".Length);
                    NameIndex = Line.IndexOf(' ');
                    if (NameIndex == -1)
                    {
                        TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, (Line.Length - 1)));
                        TempLogItem.DamageType = eDamageType.None;
                        TempLogItem.ActionType = eActionType.Damage;
                        return;
                    }
                    else
                    {
                        TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, NameIndex));
                        Line = Line.Remove(0, NameIndex + 1);
                    }
                    TempLogItem.DamageType = GetDamageType(ref Line, false);

                    TempLogItem.ActionType = eActionType.Damage;
                }
                else if (Line.StartsWith("hits "))
                {
                    Line = Line.Remove(0, "hits ".Length);
                    NameIndex = Line.LastIndexOf("for ");
                    if (NameIndex == -1)
                    {
                        throw new Exception("ParseLogItemsStartingWithS failed get index of 'for ': " + gOrgLine);
                    }

                    gTempEntName = Line.Substring(0, NameIndex - 1);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    Line = Line.Remove(0, NameIndex + "for ".Length);
                    NameIndex = Line.IndexOf(' ');
                    if ((NameIndex == -1) && (Line.EndsWith(".")))
                    {
                        Line = Line.Remove((Line.Length - 1));
                    }

                    if (NameIndex == -1)
                    {
                        TempLogItem.ActionValue = Int32.Parse(Line);
                        Line = "";
                    }
                    else
                    {
                        TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, NameIndex));
                    }

                    // A value followed only by " damage." means there is no damage word. Example:
                    // "120 damage." has its space at 3 and length 11, which equals 8 + 3, so the
                    // type is None. "120 fire damage." is longer, and GetDamageType reads "fire".
                    Int32 OfsetSize = " damage.".Length + NameIndex;
                    if ((Line.Length == 0) || (Line.Length == OfsetSize))
                    {
                        TempLogItem.DamageType = eDamageType.None;
                    }
                    else
                    {
                        gTempEntName = Line.Substring(NameIndex + 1);
                        TempLogItem.DamageType = GetDamageType(ref gTempEntName, false);
                    }

                    TempLogItem.ActionType = eActionType.Damage;
                }
                else if (Line.StartsWith("crits "))
                {
                    // PLAYER crits huntress archer for 15 blunt damage.
                    Line = Line.Remove(0, "crits ".Length);
                    TempLogItem.WasCrit = true;

                    NameIndex = Line.LastIndexOf("for ");
                    if (NameIndex == -1)
                    {
                        throw new Exception("ParseLogItemsStartingWithS failed get index of 'for ': " + gOrgLine);
                    }

                    gTempEntName = Line.Substring(0, NameIndex - 1);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    Line = Line.Remove(0, NameIndex + "for ".Length);
                    NameIndex = Line.IndexOf(' ');
                    TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, NameIndex));
                    Line = Line.Remove(0, NameIndex + 1);
                    // After the value, a bare "damage." means there is no damage word. "15 fire
                    // damage." leaves "fire damage." and gives Fire.
                    if (Line.Length == "damage.".Length)
                    {
                        TempLogItem.DamageType = eDamageType.None;
                    }
                    else
                    {
                        TempLogItem.DamageType = GetDamageType(ref Line, false);
                    }

                    TempLogItem.ActionType = eActionType.Damage;
                }
                else
                {
                    throw new Exception("ParseLogItemsStartingWithS found unhanlded data " + gOrgLine);
                }
            }
        }

        // a human name will be here
        private void ParseLogItemsStartingName(ref stLogItem TempLogItem, String Line)
        {
            Int32 NameIndex = GetIndexOfAfterAttackerName2(ref Line);
            if ((NameIndex == -1) && (Line.EndsWith(" misses.")))
            {
                // PLAYER misses.
                gTempEntName = Line.Substring(0, Line.Length - " misses.".Length);
                SetAttackerInfo(gTempEntName, ref TempLogItem);
                TempLogItem.DamageType = eDamageType.None;
                TempLogItem.VictimType = eEntityType.None;
                TempLogItem.ActionType = eActionType.Missed;
                return;
            }
            else if ((NameIndex == -1) && (Line.EndsWith(" died.")))
            {
                // You died. You are now rezzing at your bind location.
                gTempEntName = Line.Substring(0, Line.Length - " died.".Length);
                SetAttackerInfo(gTempEntName, ref TempLogItem);
                TempLogItem.DamageType = eDamageType.None;
                TempLogItem.VictimType = eEntityType.None;
                TempLogItem.ActionType = eActionType.Died;
                return;
            }
            // events that are a failed, rezs, or other that should be filtered out
            else if (NameIndex == -1)
            {
                if (Line.StartsWith("This spell is currently") ||
                    Line.StartsWith("Target resisted your spell!") ||
                    Line.StartsWith("This spell can not be cast while mounted"))
                {
                    gLogReadingStats.LinesSkipped++;
                    gSkipCurrentLine = true;
                    return;
                }
            }

            if (NameIndex == -1)
            {
                throw new Exception("ParseLogItemsStartingName failed get index of ' ': " + gOrgLine);
            }
            else if (NameIndex == 0)
            {
                // Counted as failed here, so it is not stored or counted again.
                gLinesFailed.Add(gOrgLine);
                gLogReadingStats.LinesFailed++;
                gSkipCurrentLine = true;
                return;
            }
            else
            {
                // The name stops one character before the verb, which drops the space. A trailing
                // " critically" moves to WasCrit.
                gTempEntName = Line.Substring(0, (NameIndex - 1));
                if (gTempEntName.EndsWith(" critically"))
                {
                    TempLogItem.WasCrit = true;
                    gTempEntName = gTempEntName.Remove(gTempEntName.Length - " critically".Length);
                }
                SetAttackerInfo(gTempEntName, ref TempLogItem);

                Line = Line.Remove(0, NameIndex);

                if (Line.StartsWith("afflicts"))
                {
                    Line = Line.Remove(0, "afflicts ".Length);
                    NameIndex = Line.IndexOf(" with ");
                    if (NameIndex == -1)
                    {
                        throw new Exception("ParseLogItemsStartingName failed get index of 'with': " + gOrgLine);
                    }
                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    // Ability index
                    gTempEntName = Line.Substring(NameIndex + " with ".Length);
                    TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());

                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionType = eActionType.SpellNoTarget;
                }
                else if (Line.StartsWith("affects"))
                {
                    Line = Line.Remove(0, "affects ".Length);
                    NameIndex = Line.IndexOf(" with ");
                    if (NameIndex == -1)
                    {
                        throw new Exception("ParseLogItemsStartingName failed get index of 'with': " + gOrgLine);
                    }
                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    // Ability index is what we care about
                    gTempEntName = Line.Substring(NameIndex + " with ".Length);
                    TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());

                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionType = eActionType.SpellNoTarget;
                }
                else if ((TempLogItem.DamageType = GetDamageTypeName(ref Line)) != eDamageType.Unkown)
                {
                    NameIndex = Line.IndexOf(" for ");

                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    NameIndex += " for ".Length;
                    // Example: "the goblin for 30." has " for " at 10, so the value starts at 15
                    // and is 2 characters long, dropping the final period: 30.
                    Line = Line.Substring(NameIndex, Line.Length - (NameIndex + 1));
                    TempLogItem.ActionValue = Int32.Parse(Line);

                    TempLogItem.ActionType = eActionType.WhiteDamage;
                }
                else if (Line.StartsWith("hits"))
                {
                    Line = Line.Remove(0, "hits ".Length);
                    NameIndex = Line.IndexOf(" for ");

                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    NameIndex += " for ".Length;
                    Line = Line.Substring(NameIndex, Line.Length - (NameIndex + 1));
                    TempLogItem.ActionValue = Int32.Parse(Line);

                    TempLogItem.ActionType = eActionType.WhiteDamage;
                    TempLogItem.DamageType = eDamageType.None;
                }
                else if (Line.StartsWith("casts"))
                {
                    gTempEntName = Line.Remove(0, "casts ".Length);
                    // A cast has no victim, and the whole text after "casts " is the ability name.
                    TempLogItem.ActionIndex = AoCStaticData.GetAbilityIndex(ref gTempEntName, gTempEntName.GetHashCode());
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionType = eActionType.Cast;
                    TempLogItem.VictimType = eEntityType.None;
                }
                else if (Line.StartsWith("lost"))
                {
                    // the cave gnome wolf rider lost 13 mana.
                    TempLogItem.VictimType = eEntityType.None;

                    // Example: "lost 13 mana." leaves "13 " after removing "mana.", and
                    // Int32.Parse accepts the trailing space. The entity losing mana is on the
                    // attacker side.
                    Line = Line.Remove(0, "lost ".Length);
                    Line = Line.Substring(0, Line.Length - "mana.".Length);
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.DamageType = eDamageType.None;
                    TempLogItem.ActionType = eActionType.LostMana;
                }
                else if (Line.StartsWith("heals"))
                {
                    // PLAYER heals OTHERPLAYER for 54.
                    Line = Line.Remove(0, "heals ".Length);
                    NameIndex = Line.IndexOf(" for ");
                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    NameIndex += " for ".Length;
                    Line = Line.Substring(NameIndex, Line.Length - (NameIndex + 1));
                    // An unreadable value becomes 0. Because this branch sets no ability,
                    // IsValidLogEntry then rejects the heal.
                    if (Int32.TryParse(Line, out NameIndex))
                    {
                        TempLogItem.ActionValue = NameIndex;
                    }
                    else
                    {
                        TempLogItem.ActionValue = 0;
                    }
                    TempLogItem.ActionType = eActionType.Heal;
                    TempLogItem.DamageType = eDamageType.None;
                }
                else if (Line.StartsWith("hit"))
                {
                    // PLAYER hits the marsh scarab for 120 blunt.
                    Line = Line.Remove(0, "hit ".Length);
                    NameIndex = Line.IndexOf(" for ");

                    gTempEntName = Line.Substring(0, NameIndex);
                    SetVictimInfo(gTempEntName, ref TempLogItem);

                    NameIndex += " for ".Length;
                    Line = Line.Substring(NameIndex, Line.Length - (NameIndex + 1));

                    NameIndex = Line.IndexOf(' ');
                    TempLogItem.ActionValue = Int32.Parse(Line.Substring(0, NameIndex));
                    TempLogItem.ActionType = eActionType.Damage;

                    gTempEntName = Line.Substring(NameIndex + 1);
                    TempLogItem.DamageType = GetDamageType(ref gTempEntName, false);
                }
                else if (Line.StartsWith("absorbed "))
                {
                    //PLAYER absorbed 56 points of the squire's Crushing Blow damage.
                    Line = Line.Remove(0, "absorbed ".Length);
                    // The absorbed amount is the only value read. The text after "points" is not
                    // read, and there is no victim.
                    NameIndex = Line.IndexOf("points");
                    Line = Line.Substring(0, NameIndex);
                    TempLogItem.ActionValue = Int32.Parse(Line);
                    TempLogItem.VictimType = eEntityType.None;
                    TempLogItem.ActionType = eActionType.Absorbed;
                    TempLogItem.DamageType = eDamageType.None;
                }
                else
                {
                    throw new Exception("ParseLogItemsStartingName failed to parse line: " + gOrgLine);
                }
            }
        }

        private void AddPetNameAndOwner(Int32 AttackerName, ref String PetName)
        {
        }

        /// <summary>
        /// Looks up the victim's type and index. A name with white space at either end sets the
        /// skip flag and throws. The read loop then counts the line as failed, and ParseLogLine
        /// clears the flag for the next line. A name of type Self is stored as the current
        /// character.
        /// </summary>
        private void SetVictimInfo(String EntName, ref stLogItem TempLogItem)
        {
            if (!IsStringGood(ref EntName))
            {
                gSkipCurrentLine = true;
                throw new Exception("SetVictimInfo failed name check '" + EntName + "'");
            }
            gTempEntName = EntName;
            gTempEntNameHash = gTempEntName.GetHashCode();
            TempLogItem.VictimType = AoCStaticData.GetEntityType(ref gTempEntName, gTempEntNameHash);
            if (TempLogItem.VictimType == eEntityType.Self)
            {
                TempLogItem.VictimType = eEntityType.Human;
                TempLogItem.VictimIndex = gCurrentNameIndex;
            }
            else
            {
                TempLogItem.VictimIndex = AoCStaticData.GetEntityIndex(ref gTempEntName, gTempEntNameHash, TempLogItem.VictimType);
            }
        }

        /// <summary>
        /// Applies the same check and lookup to the attacker side, without the Self mapping.
        /// </summary>
        private void SetAttackerInfo(String EntName, ref stLogItem TempLogItem)
        {
            if (!IsStringGood(ref EntName))
            {
                gSkipCurrentLine = true;
                throw new Exception("SetAttackerInfo failed name check '" + EntName + "'");
            }
            gTempEntName = EntName;
            gTempEntNameHash = gTempEntName.GetHashCode();
            TempLogItem.AttackerType = AoCStaticData.GetEntityType(ref gTempEntName, gTempEntNameHash);
            TempLogItem.AttackerIndex = AoCStaticData.GetEntityIndex(ref gTempEntName, gTempEntNameHash, TempLogItem.AttackerType);
        }


        /// <summary>
        /// Returns the earliest position of any word in the list, or -1 when none occurs. Example:
        /// "Jabbing Beam crushes the marsh tiger" gives 13, the start of "crushes".
        /// </summary>
        Int32 GetIndexOfTextAfterActionName(ref String LogText)
        {
            Int32 LowestNameIndex = Int32.MaxValue;
            for (Int32 i = 0; i < gTextAfterActionName.Length; i++)
            {
                Int32 CompareIndex = LogText.IndexOf(gTextAfterActionName[i]);
                if ((CompareIndex != -1) && (CompareIndex <= LowestNameIndex))
                {
                    LowestNameIndex = CompareIndex;
                }
            }
            if (LowestNameIndex == Int32.MaxValue)
            {
                return -1;
            }
            return LowestNameIndex;
        }

        /// <summary>
        /// Same earliest-match search, over gTextAfterAttackerName2.
        /// </summary>
        Int32 GetIndexOfAfterAttackerName2(ref String LogText)
        {
            Int32 LowestNameIndex = Int32.MaxValue;
            for (Int32 i = 0; i < gTextAfterAttackerName2.Length; i++)
            {
                Int32 CompareIndex = LogText.IndexOf(gTextAfterAttackerName2[i]);
                if ((CompareIndex != -1) && (CompareIndex <= LowestNameIndex))
                {
                    LowestNameIndex = CompareIndex;
                }
            }
            if (LowestNameIndex == Int32.MaxValue)
            {
                return -1;
            }
            return LowestNameIndex;
        }

        /// <summary>
        /// Same search over gTextAfterVictimName. "for" and "with" also match inside longer words.
        /// </summary>
        Int32 GetIndexOfTextAfterVictimName(ref String LogText)
        {
            Int32 LowestNameIndex = Int32.MaxValue;
            for (Int32 i = 0; i < gTextAfterVictimName.Length; i++)
            {
                Int32 CompareIndex = LogText.IndexOf(gTextAfterVictimName[i]);
                if ((CompareIndex != -1) && (CompareIndex <= LowestNameIndex))
                {
                    LowestNameIndex = CompareIndex;
                }
            }
            if (LowestNameIndex == Int32.MaxValue)
            {
                return -1;
            }
            return LowestNameIndex;
        }

        Int32 GetIndexOfTextAfterName(ref String LogText)
        {
            Int32 LowestNameIndex = Int32.MaxValue;
            for (Int32 i = 0; i < gTextAfterName.Length; i++)
            {
                Int32 CompareIndex = LogText.IndexOf(gTextAfterName[i]);
                if ((CompareIndex != -1) && (CompareIndex <= LowestNameIndex))
                {
                    LowestNameIndex = CompareIndex;
                }
            }
            if (LowestNameIndex == Int32.MaxValue)
            {
                return -1;
            }
            return LowestNameIndex;
        }

        Int32 GetIndexOfAfterAttackerName(ref String LogText)
        {
            Int32 LowestNameIndex = Int32.MaxValue;
            for (Int32 i = 0; i < gTextAfterAttackerName.Length; i++)
            {
                Int32 CompareIndex = LogText.IndexOf(gTextAfterAttackerName[i]);
                if ((CompareIndex != -1) && (CompareIndex <= LowestNameIndex))
                {
                    LowestNameIndex = CompareIndex;
                }
            }
            if (LowestNameIndex == Int32.MaxValue)
            {
                return -1;
            }
            return LowestNameIndex;
        }

        /// <summary>
        /// Same search, over gTextAfterVictimNameOnlyParseLogLine.
        /// </summary>
        Int32 GetIndexOfTextAfterVictimNameOnlyParseLog(ref String LogText)
        {
            Int32 LowestNameIndex = Int32.MaxValue;
            for (Int32 i = 0; i < gTextAfterVictimNameOnlyParseLogLine.Length; i++)
            {
                Int32 CompareIndex = LogText.IndexOf(gTextAfterVictimNameOnlyParseLogLine[i]);
                if ((CompareIndex != -1) && (CompareIndex <= LowestNameIndex))
                {
                    LowestNameIndex = CompareIndex;
                }
            }
            if (LowestNameIndex == Int32.MaxValue)
            {
                return -1;
            }
            return LowestNameIndex;
        }

        Boolean ShouldAddLogEntry(ref stLogItem TempLogItem)
        {
            return true;
        }

        /// <summary>
        /// The checks run in order, and the first failure adds the line and its reason to the
        /// failed lines. A crit heal with no ability and no positive value is skipped quietly
        /// instead. Damage, white damage, offhand damage and debuffs need a nonzero value.
        /// </summary>
        Boolean IsValidLogEntry(ref stLogItem TempLogItem)
        {
            if (TempLogItem.VictimType == eEntityType.Error)
            {
                gLinesFailed.Add(gOrgLine + " - VictimType is Error");
                return false;
            }
            if (TempLogItem.AttackerType == eEntityType.Error)
            {
                gLinesFailed.Add(gOrgLine + " - AttackerType is Error");
                return false;
            }
            if (TempLogItem.ActionType == eActionType.Error)
            {
                gLinesFailed.Add(gOrgLine + " - eActionType is Error");
                return false;
            }

            if (TempLogItem.DamageType == eDamageType.Unkown)
            {
                gLinesFailed.Add(gOrgLine + " - Damage type is Unkown");
                return false;
            }
            if (TempLogItem.ActionType == eActionType.Damage &&
                TempLogItem.ActionIndex == -1)
            {
                gLinesFailed.Add(gOrgLine + " - Damage event has no ActionIndex");
                return false;
            }
            if ((TempLogItem.ActionType == eActionType.Heal) &&
                    TempLogItem.ActionIndex == -1 && TempLogItem.ActionValue <= 0)
            {
                if (TempLogItem.WasCrit)
                {
                    gSkipCurrentLine = true;
                }
                else
                {
                    gLinesFailed.Add(gOrgLine + " - ActionIndex and ActionValue has no value in a heal");
                }

                return false;
            }
            if (((TempLogItem.ActionType == eActionType.Damage) || (TempLogItem.ActionType == eActionType.WhiteDamage) ||
                 (TempLogItem.ActionType == eActionType.OffHandDamage) || (TempLogItem.ActionType == eActionType.Debuff)) &&
                 TempLogItem.ActionValue == 0)
            {
                gLinesFailed.Add(gOrgLine + " - ActionType required a action value but none was found");
                return false;
            }
            return true;
        }

        /// <summary>
        /// True for an empty name, or for one with no white space at either end.
        /// </summary>
        Boolean IsStringGood(ref String refText)
        {
            if (refText.Length == 0)
            {
                return true;
            }
            if (Char.IsWhiteSpace(refText[0]) ||
                Char.IsWhiteSpace(refText[refText.Length - 1]))
            {
                return false;
            }
            return true;
        }

        private void ParseDamageInfo(String Line, ref stLogItem TempLogItem)
        {
            int Index = Line.IndexOf(' ');
            if (Index != -1)
            {
                String DamageStr = Line.Substring(0, Index);
                TempLogItem.ActionValue = Int32.Parse(DamageStr);
                gTempEntName = Line.Substring(Index + 1);
                TempLogItem.DamageType = GetDamageType(ref gTempEntName, false);

                if (TempLogItem.ActionType == eActionType.Error)
                {
                    TempLogItem.ActionType = eActionType.Damage;
                }
            }
            else
            {
                TempLogItem.ActionValue = Int32.Parse(Line);
                if (TempLogItem.ActionType == eActionType.Error)
                {
                    TempLogItem.ActionType = eActionType.WhiteDamage;
                }
            }
        }

        /// <summary>
        /// The date is cut from the file name alone, using the last backslash or slash as the
        /// folder separator. It returns null when the name does not have the form CombatLog-A-B-C_rest,
        /// where A, B and C are numbers.
        /// </summary>
        private String GetLogFileDate(String FileName)
        {
            // Example: "logs\CombatLog-11-22-33_x.txt" becomes "33/22/11". The parts are returned
            // as written, so leading zeros stay. A name such as "CombatLog-11-22" that runs out of
            // parts after a number throws IndexOutOfRangeException.
            Int32 pos = FileName.LastIndexOfAny(new Char[] { '\\', '/' });
            FileName = FileName.Substring(pos + 1);
            String[] Cutstrings = FileName.Split('-');
            if (Cutstrings[0] != "CombatLog")
            {
                return null;
            }

            if (!Int32.TryParse(Cutstrings[1], out pos))
            {
                return null;
            }
            if (!Int32.TryParse(Cutstrings[2], out pos))
            {
                return null;
            }

            pos = Cutstrings[3].LastIndexOf("_");
            if (pos == -1)
            {
                return null;
            }

            Cutstrings[3] = Cutstrings[3].Substring(0, pos);
            if (!Int32.TryParse(Cutstrings[3], out pos))
            {
                return null;
            }

            return Cutstrings[3] + '/' + Cutstrings[2] + '/' + Cutstrings[1];
        }

        /// <summary>
        /// Gets the damage type with a input that contains ONLY and TRAILING WHITESPACE, nothing else
        /// </summary>
        private eDamageType GetDamageTypeName(ref String LineText)
        {
            // Recognizes only crushes, pierces and slashes as the first word, and removes that
            // word when matched. Text without a space makes Substring throw
            // ArgumentOutOfRangeException, which fails the line.
            eDamageType ReturnValue = eDamageType.Unkown;
            int Index = LineText.IndexOf(' ');

            String TempString;
            TempString = LineText.Substring(0, Index);

            switch (TempString)
            {

                case "crushes":
                    ReturnValue = eDamageType.Crushing;
                    break;
                case "pierces":
                    ReturnValue = eDamageType.Piercing;
                    break;
                case "slashes":
                    ReturnValue = eDamageType.Slashing;
                    break;
            }

            if (ReturnValue != eDamageType.Unkown)
            {
                LineText = LineText.Remove(0, Index + 1);
            }

            return ReturnValue;
        }

        private eDamageType GetDamageType(ref String LineText, Boolean RemoveWord)
        {
            // Maps the first word to a damage type. A word not followed by a space, such as
            // "fire." at the end of a line, gives Unkown. The word is removed only when RemoveWord
            // is true and the word matched.
            eDamageType ReturnValue = eDamageType.Unkown;

            int Index = LineText.IndexOf(' ');
            if (Index == -1)
            {
                return eDamageType.Unkown;
            }

            String TempString;
            TempString = LineText.Substring(0, Index);
            switch (TempString)
            {

                case "crush":
                case "crushes":
                case "crushing":
                    ReturnValue = eDamageType.Crushing;
                    break;
                case "pierce":
                case "pierces":
                case "piercing":
                    ReturnValue = eDamageType.Piercing;
                    break;
                case "slash":
                case "slashes":
                case "slashing":
                    ReturnValue = eDamageType.Slashing;
                    break;
                case "unholy":
                    ReturnValue = eDamageType.Unholy;
                    break;
                case "poison":
                    ReturnValue = eDamageType.Poison;
                    break;
                case "holy":
                    ReturnValue = eDamageType.Holy;
                    break;
                case "fire":
                    ReturnValue = eDamageType.Fire;
                    break;
                case "frost":
                    ReturnValue = eDamageType.Frost;
                    break;
                case "electrical":
                    ReturnValue = eDamageType.Electrical;
                    break;
                case "drowning":
                    ReturnValue = eDamageType.Drowning;
                    break;
                case "shield":
                    ReturnValue = eDamageType.Shield;
                    break;
                case "siege":
                    ReturnValue = eDamageType.Siege;
                    break;
            }

            if (RemoveWord && ReturnValue != eDamageType.Unkown)
            {
                LineText = LineText.Remove(0, Index + 1);
            }

            return ReturnValue;
        }

        #endregion

        #region DEBUG

        private stLogItem GetEventLogItem(Int32 EventID, Int32 LogID)
        {
            Int32 LogIndex = gEventList[EventID].LogIndexes[LogID];
            return gLogItems[LogIndex];
        }

        #endregion

        #region Complex Checks

        /// <summary>
        /// At this point we are not able to define what an entity is, as someone is healing something. We can check
        /// if a player heals this entity, then this enemy must be a player.
        /// </summary>
        private void DoHealCheck()
        {
            // For heals involving no NPC where the two sides differ, an unknown victim, or else an
            // unknown attacker, is turned into a human. LogItem is a copy taken before the
            // rewrite, while ReplaceUnkownEntityType updates the list, so later items already show
            // the new type.
            for (Int32 i = 0; i < gLogItems.Count; i++)
            {
                stLogItem LogItem = gLogItems[i];
                if ((LogItem.ActionType == eActionType.Heal) &&
                  (LogItem.AttackerType != eEntityType.NPC) && (LogItem.VictimType != eEntityType.NPC))
                {
                    if (LogItem.VictimType == eEntityType.Unkown ||
                        LogItem.AttackerType == eEntityType.Human ||
                        LogItem.VictimType == eEntityType.Human ||
                        LogItem.AttackerType == eEntityType.Unkown)
                    {
                        if ((LogItem.AttackerType != LogItem.VictimType) || (LogItem.AttackerIndex != LogItem.VictimIndex))
                        {
                            if (LogItem.VictimType == eEntityType.Unkown)
                            {
                                gTempEntName = AoCStaticData.GetUnkownName(LogItem.VictimIndex);
                                Int32 NewEntIndex = AoCStaticData.GetHumanIndex(ref gTempEntName, gTempEntName.GetHashCode(), true);
                                ReplaceUnkownEntityType(LogItem.VictimIndex, NewEntIndex, eEntityType.Human);
                            }
                            else if (LogItem.AttackerType == eEntityType.Unkown)
                            {
                                gTempEntName = AoCStaticData.GetUnkownName(LogItem.AttackerIndex);
                                Int32 NewEntIndex = AoCStaticData.GetHumanIndex(ref gTempEntName, gTempEntName.GetHashCode(), true);
                                ReplaceUnkownEntityType(LogItem.AttackerIndex, NewEntIndex, eEntityType.Human);
                            }
                        }
                    }
                }
            }
        }

        private void DoXpCheck(Int32 OldEntIndex)
        {
            // To find out if the unkown is a NPC, we look for any events where we find xp is given, and the unkown is given as the parent to the xp event.
            Int32 GainedXP = 0;
            // An unknown entity becomes an NPC after it dies 5 times right after an XP item with
            // the same timestamp: 5 such deaths convert it, while 4 leave it unknown. The i > 0
            // test keeps gLogItems[i - 1] in range.
            for (Int32 i = 0; i < gLogItems.Count; i++)
            {
                stLogItem LogItem = gLogItems[i];
                if (i > 0 &&
                    LogItem.ActionType == eActionType.Died &&
                    LogItem.AttackerType == eEntityType.Unkown &&
                    LogItem.AttackerIndex == OldEntIndex)
                {
                    // then we test the element before to see if there is a XP event, and we can determine it is a NPC
                    stLogItem TempLogItem = gLogItems[i - 1];

                    if (TempLogItem.ActionType == eActionType.XP &&
                        TempLogItem.EventTime == LogItem.EventTime)
                    {
                        GainedXP++;
                        if (GainedXP >= 5)
                        {
                            break;
                        }
                    }
                }
            }
            if (GainedXP >= 5)
            {
                String Name = AoCStaticData.GetUnkownName(OldEntIndex);
                Int32 NewEntIndex = AoCStaticData.GetNPCIndex(ref Name, Name.GetHashCode(), true);
                ReplaceUnkownEntityType(OldEntIndex, NewEntIndex, eEntityType.NPC);
            }
        }
        #endregion
    }
}
