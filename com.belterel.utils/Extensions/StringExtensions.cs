using System;

namespace com.belterel.utils.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The index of the first occurrence of value, compared without case; -1 when it does not occur
        /// </summary>
        public static int indexOfIgnoreCase(this string text, string value)
        {
            return text?.IndexOf(value, StringComparison.OrdinalIgnoreCase) ?? -1;
        }
    }
}
