using System.Text.RegularExpressions;

namespace AoCLogParser
{
    /// <summary>
    /// Reads the Roman numerals that rank an ability, as in "Sever IV".
    /// </summary>
    class RomanConverter
    {
        // Only numerals in their usual form, 1 to 3999, written in capitals.
        private static Regex gRomanForm = new Regex("^M{0,3}(CM|CD|D?C{0,3})(XC|XL|L?X{0,3})(IX|IV|V?I{0,3})$");

        /// <summary>
        /// The value of the numeral, or -1 when the text is not one.
        /// </summary>
        public int ToInt(string Roman)
        {
            if (string.IsNullOrEmpty(Roman) || !gRomanForm.IsMatch(Roman))
                return -1;

            int Total = 0;
            for (int i = 0; i < Roman.Length; i++)
            {
                int Value = GetValue(Roman[i]);
                // A smaller numeral before a larger one is taken away, so IV is 4.
                if (i + 1 < Roman.Length && Value < GetValue(Roman[i + 1]))
                    Total -= Value;
                else
                    Total += Value;
            }
            return Total;
        }

        private static int GetValue(char Numeral)
        {
            switch (Numeral)
            {
                case 'I': return 1;
                case 'V': return 5;
                case 'X': return 10;
                case 'L': return 50;
                case 'C': return 100;
                case 'D': return 500;
                default: return 1000;
            }
        }
    }
}
