/*
 * Looks up the game client's install folder in HKLM under the LastInstalledClient value, and
 * returns an empty string if the key or the value is missing.
 */
using Microsoft.Win32;

namespace Conan_Stats
{
    class AoCFolderFinder
    {
        public AoCFolderFinder()
        {

        }

        public string GetFolderName()
        {
            RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"Software\Funcom\Age of Conan", false);
            if (Key == null)
            {
                // Falls back to the Wow6432Node view, where 32-bit installs keep their keys on
                // 64-bit Windows.
                Key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Funcom\Age of Conan", false);
            }

            if ( Key == null )
            {
                return "";
            }

            string KeyValue = (string) Key.GetValue("LastInstalledClient");
            Key.Close();
            if (KeyValue == null)
            {
                return "";
            }

            return KeyValue;
        }

    }
}
