/*
 * Converts a list of name/value pairs to text with one "name: value" line per pair, joined by the
 * platform newline, and parses that text back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class HeaderConverterAttribute : ConvertFieldAttribute
    {
        public override object ToDB(object value)
        {
            var convert = value as List<(string, string)>;

            return convert == null
                ? string.Empty
                : string.Join(Environment.NewLine, convert.Select(s => $"{s.Item1}: {s.Item2}"));
        }

        /// <summary>
        /// Null, DBNull or blank text gives an empty list.
        /// </summary>
        public override object ToModel(object value)
        {
            var result = new List<(string, string)>();

            if (value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(value.ToString()))
                return result;

            var valueStr = value.ToString();
            if (!string.IsNullOrEmpty(valueStr))
            {
                // Empty parts are kept, so a blank line yields a pair of two empty strings, and so
                // does any line without a colon.
                return
                    valueStr.Split(new[] {Environment.NewLine}, StringSplitOptions.None)
                            .Select(line =>
                                    {
                                        var name = string.Empty;
                                        var wert = string.Empty;
                                        // Only the first colon splits the line, so "Subject: a: b"
                                        // gives ("Subject", "a: b"). The name keeps its spaces,
                                        // while the value is trimmed, which removes the space that
                                        // ToDB added.
                                        var index = line.IndexOf(':');
                                        if (index > -1)
                                        {
                                            name = line.Substring(0, index);
                                            wert = line.Substring(name.Length + 1, line.Length - name.Length - 1).Trim();
                                        }

                                        return (name, wert);
                                    })
                            .ToList();
            }

            return result;
        }
    }
}
