/*
 * Formats byte counts, transfer speeds and time spans as short display strings with decimal units
 * of 1000. Integer division drops each fraction before a unit is chosen. The three static methods
 * share no state, and the private constructor leaves them as the only way in.
 */
using System;

namespace HttpDownload
{
    /// <summary>
    /// Class containing misc functions for HttpDownload 
    /// </summary>
    public class UtilFunctions
    {
        /// <summary>
        /// Constructor
        /// </summary>
        private UtilFunctions()
        {

        }

        /// <summary>
        /// Convert a size in bytes to a kb, mb or gb string
        /// </summary>
        public static string GetSizeString(long Size)
        {
            if (Size < 1000000)
            {
                // Integer division truncates, so 999999 gives 999 Kb and 0 to 999 bytes give 0 Kb.
                Size /= 1000;
                return String.Format("{0} Kb", Size);
            }
            else if (Size >= 1000000 && Size < 1000000000)
            {
                Size = Size / 1000000;
                return String.Format("{0} Mb", Size);
            }
            else
            {
                // Dividing by ten million, then by 100 as a float, keeps two decimals: 2345678901
                // becomes 234, shown as 2.34 GB.
                Size = Size / 10000000;
                float tSize = (float)Size / 100;

                return String.Format("{0} GB", tSize);
            }
        }

        /// <summary>
        /// Converts from tytes pr. second, into bytes pr. second, kilobytes, or megabytes..
        /// </summary>
        /// <param name=“BytesPrSec”>Speed indicator in bytes pr. second</param>
        /// <returns>Speed indicator</returns>
        public static string ConvertToSpeedString(long BytesPrSec)
        {
            if (BytesPrSec < 1000)
            {
                return BytesPrSec + " Bytes";
            }
            else
            {
                // Whole kilobytes from here on, so 1999 bytes per second shows as 1 Kb`s.
                BytesPrSec /= 1000;
                if (BytesPrSec < 1000)
                {
                    return BytesPrSec + " Kb`s";
                }
                else
                {
                    float tMbPrSec = (float)BytesPrSec / 1000;
                    string tMbString = tMbPrSec.ToString();
                    // The separator comes from the current culture, the same one float.ToString
                    // uses.
                    int tIndex = tMbString.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);

                    // When two or more digits follow the separator, only two are kept: 1234567
                    // becomes 1234, then 1.234, then 1.23 Mb`s. Shorter strings such as 2 or 1.5
                    // are shown whole.
                    if ((tIndex >= 0) && ((tIndex + 2) < tMbString.Length))
                    {
                        return (tMbString.Substring(0, (tIndex + 3)) + " Mb`s");
                    }
                    return (tMbString + " Mb`s");
                }
            }
        }

        /// <summary>
        /// Gets the string repersentation of a time-span
        /// </summary>
        /// <param name=“tSpan”>Time span</param>
        public static string GetTimeSpanString(TimeSpan tSpan)
        {
            string tReturnString = "";

            if (tSpan.Days != 0)
            {
                tReturnString = "Days: " + tSpan.Days + " ";
            }

            if ((tSpan.Seconds > 10) && (tSpan.Minutes > 10))
            {
                tReturnString = tReturnString + tSpan.Hours + ":" + tSpan.Minutes + ":" + tSpan.Seconds;
                return tReturnString;
            }
            // Hours are never padded, and minutes and seconds get a leading zero below ten, so 1
            // hour 5 minutes 3 seconds gives 1:05:03.
            tReturnString += tSpan.Hours + ":";


            if (tSpan.Minutes >= 10)
            {
                tReturnString += tSpan.Minutes;
            }
            else
            {
                tReturnString += "0" + tSpan.Minutes;
            }

            if (tSpan.Seconds >= 10)
            {
                tReturnString += ":" + tSpan.Seconds;
            }
            else
            {
                tReturnString += ":0" + tSpan.Seconds;
            }

            return tReturnString;
        }
    }
}
