/*
 * Stores a boolean as a byte, 1 for true and 0 for false, and reads any nonzero number or the text
 * "True" back as true.
 */
using System;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BooleanConverterAttribute : ConvertFieldAttribute
    {
        public override object ToDB(object value)
        {
            return Convert.ToByte(value);
        }

        public override object ToModel(object value)
        {
            return Convert.ToBoolean(value);
        }
    }
}
