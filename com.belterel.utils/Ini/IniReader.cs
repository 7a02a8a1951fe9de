/*
 * Finds a key in an INI-style file by scanning for the first line that starts with key= (ignoring
 * case and sections) and returning the text after it. A missing file or key yields an empty
 * string.
 */
using System;
using System.IO;
using System.Text;

namespace com.belterel.utils.Ini
{
    public static class IniReader
    {
        public static string GetIniValue(string iniPath, string key)
        {
            try
            {
                // Code page 0 selects the platform's default encoding.
                var lines = File.ReadAllLines(iniPath, Encoding.GetEncoding(0));
                foreach (var line in lines)
                {
                    if (line.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    {
                        return line.Substring(key.Length + 1);
                    }
                }
            }
            catch {
            }
            return "";
        }
    }
}
