/*
 * Saves known humans, NPCs and user settings to an XML file and loads them back into static state
 * shared through AoCStaticData. WriteFile deletes any old file, writes a bare Root skeleton with
 * XmlTextWriter, reloads it as an XmlDocument, and appends one element per entry of gHumanList and
 * gNPCList plus a single Settings element before saving. ReadFile streams the file element by
 * element, appends entries to those same lists and fills Settings. ReadFile only appends, so
 * entries already in the lists stay alongside the loaded ones.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace AoCLogParser
{
    /// <summary>
    /// app data file where all loaded data gets saved so it can be loaded when program starts.
    /// </summary>
    public class AppData : AoCStaticData
    {
        #region Vars
        /// <summary>
        /// Set to true only at the end of ReadFile on an existing file; a missing file leaves it
        /// false.
        /// </summary>
        static bool gDataFileRead = false;
        /// <summary>
        /// Default version text, also restored by ReadFile when the Settings element lacks a
        /// HowToShowVersion attribute.
        /// </summary>
        static string gHowToShowVersion = "0.0.0.1";
        /// <summary>
        /// settings
        /// </summary>
        public static stSettings Settings;
        /// <summary>
        /// Held in the static Settings field; because this is a struct, changes made to a copy of
        /// it do not reach that field.
        /// </summary>
        public struct stSettings
        {
            public bool PartyFilter, RemoveNonePartyLogItem, HidePlayerPets;
            /// <summary>
            /// charactar name
            /// </summary>
            public string CharactarName;
        }
        #endregion // vars

        #region Func
        public static bool DataFileRead
        {
            get { return gDataFileRead; }
            set { gDataFileRead = value; }
        }

        public static string HowToShowVersion
        {
            get { return gHowToShowVersion; }
            set { gHowToShowVersion = value; }
        }

        public static void WriteFile(string FileName)
        {
            if (File.Exists(FileName))
                File.Delete(FileName);

            XmlDocument doc = new XmlDocument();
            XmlTextWriter writer = new XmlTextWriter(FileName, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            writer.WriteStartElement("Root");
            // The writer must be closed before doc.Load so the skeleton is flushed and the file is
            // no longer held open.
            writer.Close();
            doc.Load(FileName);

            XmlNode root = doc.DocumentElement;
            // Class is stored as the enum's integer, e.g. Guardian is written as "5" because
            // eHumanClasses starts at Unkown = 1; NameHash is not written and is recomputed on
            // load.
            foreach (AoCConstants.stEntityHuman item in gHumanList) 
            {
                XmlElement elem = doc.CreateElement("Humans");
                root.AppendChild(elem);
                elem.SetAttribute("Name", item.Name);
                elem.SetAttribute("HumanClass", ((int)item.Class).ToString());
            }

            // Type is the eEntityType integer, e.g. NPCBoss is written as "6" because the enum
            // starts at Error = 0.
            foreach (AoCConstants.stEntityFullName item in gNPCList)
            {
                XmlElement elem = doc.CreateElement("NPC");
                root.AppendChild(elem);
                elem.SetAttribute("Name", item.Name);
                elem.SetAttribute("Type", ((int)item.EntityType).ToString());
            }

            // config section
            {
                XmlElement elem = doc.CreateElement("Settings");
                root.AppendChild(elem);
                elem.SetAttribute("CharName", Settings.CharactarName);
                elem.SetAttribute("HowToShowVersion", gHowToShowVersion);
                // bool.ToString gives "True" or "False", which bool.TryParse in ReadFile accepts.
                elem.SetAttribute("HidePlayerPets", Settings.HidePlayerPets.ToString());

                // filter settings
                elem.SetAttribute("PartyFilter", Settings.PartyFilter.ToString());
                elem.SetAttribute("RemoveNonePartyLogItem", Settings.RemoveNonePartyLogItem.ToString());


                // Saving replaces the skeleton file with the full document.
                doc.Save(FileName);
                writer.Close();
            }
        }

        public static void ReadFile(string FileName)
        {
            // With no file, every setting gets a default and DataFileRead stays false.
            if (!File.Exists(FileName))
            {
                Settings.CharactarName = "YourNameHere";
                Settings.HidePlayerPets = false;
                Settings.PartyFilter = true;
                Settings.RemoveNonePartyLogItem = true;
                return;
            }

            // Set up front so a file without a Settings element still leaves a name.
            Settings.CharactarName = "YourNameHere";
            XmlTextReader reader = new XmlTextReader(FileName);
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;

                if (nType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "Humans":
                            {
                                AoCConstants.stEntityHuman Data = new AoCConstants.stEntityHuman();
                                Data.Name = reader.GetAttribute("Name");
                                // The hash comes from string.GetHashCode on the loaded name, since
                                // the file stores only the name; a Humans element without a Name
                                // attribute throws here.
                                Data.NameHash = Data.Name.GetHashCode();

                                string PersonType = reader.GetAttribute("HumanClass");
                                // An entry without a HumanClass attribute is skipped, and a
                                // non-numeric value makes int.Parse throw.
                                if (null != PersonType)
                                {
                                    Data.Class = (AoCConstants.eHumanClasses)int.Parse(PersonType);
                                    AoCStaticData.gHumanList.Add(Data);
                                }
                            }
                            break;

                        case "NPC":
                            {
                                AoCConstants.stEntityFullName Data = new AoCConstants.stEntityFullName();
                                Data.Name = reader.GetAttribute("Name");
                                Data.NameHash = Data.Name.GetHashCode();

                                // Same rules as for humans: a missing Type skips the entry and a
                                // missing Name throws.
                                string PersonType = reader.GetAttribute("Type");
                                if (null != PersonType)
                                {
                                    Data.EntityType = (AoCConstants.eEntityType)int.Parse(PersonType);
                                    AoCStaticData.gNPCList.Add(Data);
                                }
                            }
                            break;

                        case "Settings":
                            {
                                Settings.CharactarName = reader.GetAttribute("CharName");
                                if (string.IsNullOrEmpty(Settings.CharactarName))
                                    Settings.CharactarName = "YourNameHere";

                                gHowToShowVersion = reader.GetAttribute("HowToShowVersion");
                                if (string.IsNullOrEmpty(gHowToShowVersion))
                                    gHowToShowVersion = "0.0.0.1";

                                // A missing attribute gives null, TryParse returns false, and the
                                // default is used.
                                if (!bool.TryParse(reader.GetAttribute("HidePlayerPets"), out Settings.HidePlayerPets))
                                    Settings.HidePlayerPets = false;

                                // filter settings
                                if (!bool.TryParse(reader.GetAttribute("PartyFilter"), out Settings.PartyFilter))
                                    Settings.PartyFilter = true;

                                // A missing attribute defaults to false here, although a missing
                                // file sets this setting to true.
                                if (!bool.TryParse(reader.GetAttribute("RemoveNonePartyLogItem"), out Settings.RemoveNonePartyLogItem))
                                    Settings.RemoveNonePartyLogItem = false;
                            }
                            break;
                    }
                }
            }

            gDataFileRead = true;
            reader.Close();
        }

        /// <summary>
        /// helpers
        /// </summary>
        static string GetPersonType(AoCConstants.eEntityType PersonType)
        {
            // Only Human and NPC have a text form; any other entity type throws.
            switch (PersonType)
            {
                case AoCConstants.eEntityType.Human: return "Human";
                case AoCConstants.eEntityType.NPC: return "NPC";
                default: throw (new Exception(PersonType.ToString() + " is unknown and not handled by GetPersonType"));
            }
        }

        static AoCConstants.eEntityType GetPersonType(string PersonType)
        {
            // Inverse of the overload above, so "Human" maps to Human and "NPC" maps to NPC; any
            // other text throws, and a null argument fails inside the default branch on
            // PersonType.ToString().
            switch (PersonType)
            {
                case "Human": return AoCConstants.eEntityType.Human;
                case "NPC": return AoCConstants.eEntityType.NPC;
                default: throw (new Exception(PersonType.ToString() + " is unknown and not handled by GetPersonType"));
            }
        }
        #endregion // Func
    }
}
