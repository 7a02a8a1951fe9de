/*
 * Maps a PhoneEntry to a "city code, space, number" string and parses such a string back.
 */
using System;
using com.belterel.models.Helper;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FaxNumbersConverterAttribute : ConvertFieldAttribute
    {
        /// <summary>
        /// Values that are not a PhoneEntry pass through unchanged, and null becomes an empty
        /// string.
        /// </summary>
        public override object ToDB(object value)
        {
            var entry = value as PhoneEntry;

            if (entry != null)
            {
                return $"{entry.CityCode} {entry.Number}";
            }

            return value ?? "";
        }

        /// <summary>
        /// Blank text gives null. The first space-separated token is the city code, the second is
        /// the number, and a third is appended to the number after a space, so "0 12 34" gives "0"
        /// and "12 34". Any further tokens are dropped, and non-strings are returned as they are.
        /// </summary>
        public override object ToModel(object value)
        {
            var text = value as string;
            if (text != null)
            {
                if (text.Trim().Length == 0)
                {
                    return null;
                }

                var res = new PhoneEntry();
                var split = text.Split(' ');
                if (split.Length > 0)
                {
                    res.CityCode = split[0];
                }

                if (split.Length > 1)
                {
                    res.Number = split[1];
                }

                if (split.Length > 2)
                {
                    res.Number = string.Format("{0} {1}", res.Number, split[2]);
                }

                return res;
            }

            return value;
        }
    }
}
