using System;
using System.Text;

namespace com.belterel.crypt
{
    /// <summary>
    /// Codes the strings that BELTEREL keeps in its files, such as the password in SQL\SQL.INI:
    /// every character is mixed with a rotating key and written as four hex digits.
    /// </summary>
    public static class CodingStringBelteRel
    {
        private const string Key = "BELTEREL";

        public static string EnCryptString(string plain)
        {
            var coded = new StringBuilder();
            for (var i = 0; i < plain.Length; i++)
            {
                coded.Append(((plain[i] ^ Key[i % Key.Length]) + i * 7 & 0xFFFF).ToString("X4"));
            }

            return coded.ToString();
        }

        public static string DeCryptString(string coded)
        {
            var plain = new StringBuilder();
            for (var i = 0; i * 4 < coded.Length; i++)
            {
                var value = Convert.ToInt32(coded.Substring(i * 4, 4), 16);
                plain.Append((char) ((value - i * 7 & 0xFFFF) ^ Key[i % Key.Length]));
            }

            return plain.ToString();
        }
    }
}
