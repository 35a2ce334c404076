/*
 * Static helpers for the forms. They pick a bitmap from the project resources for a class or
 * entity type, and they format byte counts, damage numbers and time spans as display text.
 * GetDoubleString cuts a number to two decimals, and both GetDataSizeString and the double
 * overload of GetDamageString build on it.
 */
using System;
using System.Windows.Forms;
using static AoCLogParser.AoCConstants;

namespace Conan_Stats
{
    public class Utils
    {
        /// <summary>
        /// The private constructor means the class only supplies static methods.
        /// </summary>
        private Utils()
        {

        }

        public static System.Drawing.Bitmap GetClassIcon(eHumanClasses Class)
        {
            switch (Class)
            {
                case eHumanClasses.TempestOfSet:
                    return Conan_Stats.Properties.Resources.ToS;
                case eHumanClasses.BearShaman:
                    return Conan_Stats.Properties.Resources.BearShaman;
                case eHumanClasses.PriestOfMitra:
                    return Conan_Stats.Properties.Resources.PoM;
                case eHumanClasses.Assassin:
                    return Conan_Stats.Properties.Resources.Assassin;
                case eHumanClasses.Barbarian:
                    return Conan_Stats.Properties.Resources.Barbarian;
                case eHumanClasses.Ranger:
                    return Conan_Stats.Properties.Resources.Ranger;
                case eHumanClasses.DarkTemplar:
                    return Conan_Stats.Properties.Resources.DarkTemplar;
                case eHumanClasses.Conqueror:
                    return Conan_Stats.Properties.Resources.Conqueror;
                case eHumanClasses.Guardian:
                    return Conan_Stats.Properties.Resources.Guardian;
                case eHumanClasses.Demonologist:
                    return Conan_Stats.Properties.Resources.Demonologist;
                case eHumanClasses.HeraldOfXotli:
                    return Conan_Stats.Properties.Resources.HeraldOfXotli;
                case eHumanClasses.Necromancer:
                    return Conan_Stats.Properties.Resources.Necromancer;
                // Any class without an icon of its own falls back to the unknown bitmap.
                default:
                    return Conan_Stats.Properties.Resources.unkown;
            }

        }

        public static System.Drawing.Bitmap GetNPCIcon(eEntityType EntType)
        {
            switch (EntType)
            {
                case eEntityType.HumanPet:
                    return Conan_Stats.Properties.Resources.Pet;
                // Only pets get an icon of their own; every other entity type gets the unknown
                // bitmap.
                default:
                    return Conan_Stats.Properties.Resources.unkown;
            }
        }

        public static string GetDataSizeString(long BytesGotten)
        {
            if (BytesGotten < 1024)
            {
                return BytesGotten.ToString() + " Bytes";
            }

            // Integer division drops the remainder; for example, 5,000,000 bytes gives 4882 KB,
            // and dividing by 1024.0 gives 4.767..., which displays as 4.76 Mb`s.
            long KB = BytesGotten / 1024;
            if (KB < 1024)
            {
                return KB.ToString() + " Kb`s";
            }

            double MB = KB / 1024.0;

            return String.Format("{0} Mb`s", GetDoubleString(MB));
        }

        public static string GetDoubleString(double Value)
        {
            // ToString follows the current culture, so the decimal separator may be '.' or ',';
            // when no '.' is found, a comma is replaced by '.'.
            string Damage = Value.ToString();
            int SeperatorStart = Damage.IndexOf('.');
            if (SeperatorStart == -1)
            {
                SeperatorStart = Damage.IndexOf(',');
                Damage = Damage.Replace(",", ".");
            }   
            if (SeperatorStart == -1)
                return Damage;

            // Fractions that are already two digits or shorter, such as 2.5, are returned whole.
            if (SeperatorStart + 3 >= Damage.Length)
                return Damage;

            // Keeps two digits after the separator without rounding; for example, 3.14159 becomes
            // 3.14.
            SeperatorStart += 3;

            return Damage.Substring(0, SeperatorStart);
        }

        public static string GetDamageString(int Dmg)
        {
            string Damage = Dmg.ToString();

            int DigitsPassed = 0;
            // Walks from the right and puts a comma before every third digit; for example, 1234567
            // becomes 1,234,567.
            for (int i = Damage.Length; i > 0; i--)
            {
                if (DigitsPassed == 3)
                {
                    Damage = Damage.Insert(i, ",");
                    DigitsPassed = 0;
                }
                DigitsPassed++;
            }

            return Damage;
        }

        public static string GetDamageString(double Dmg)
        {
            string Damage = GetDoubleString(Dmg);

            int SeperatorStart = Damage.IndexOf('.') + 1;

            if (SeperatorStart == 0) // 0 and -1 
                SeperatorStart = Damage.Length + 1;

            if ((Damage.Length - SeperatorStart) >= 2)
                return Damage;

            // The digits are counted from the decimal point, or from the end.
            int DigitsPassed = 0;
            // For example, 1234.5 gives a start of 5 and the loop inserts one comma, giving
            // 1,234.5; a whole number such as 1234 starts from the end and becomes 1,234.
            for (int i = SeperatorStart - 1; i > 0; i--)
            {
                if (DigitsPassed == 3)
                {
                    Damage = Damage.Insert(i, ",");
                    DigitsPassed = 0;
                }
                DigitsPassed++;
            }

            return Damage;
        }

        /// <summary>
        /// Builds clock-style text; for example, 1 day, 2 h, 3 min and 4 s gives "Days: 1 2:03:04",
        /// while 65 seconds gives "01:05", because hours appear only once the span reaches a full
        /// hour.
        /// </summary>
        public static string GetTimeSpanString(TimeSpan tSpan)
        {
            string Time = String.Empty;

            if (tSpan.Days != 0)
            {
                Time = "Days: " + tSpan.Days + " ";
            }

            if (tSpan.TotalHours >= 1)
            {
                // Hours are not zero-padded, unlike minutes and seconds below.
                Time += tSpan.Hours + ":";
            }

            if (tSpan.Minutes >= 10)
            {
                Time += tSpan.Minutes;
            }
            else
            {
                Time += "0" + tSpan.Minutes;
            }

            if (tSpan.Seconds >= 10)
            {
                Time += ":" + tSpan.Seconds;
            }
            else
            {
                Time += ":0" + tSpan.Seconds;
            }

            return Time;
        }
    }
}
