using System;
using System.Collections.Generic;
using System.Linq;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class StringListConverterAttribute : ConvertFieldAttribute
    {
        public override object ToDB(object value)
        {
            var list = value as List<string>;

            return list == null
                ? string.Empty
                : string.Join(Environment.NewLine, list.Where(s => !string.IsNullOrWhiteSpace(s)));
        }

        public override object ToModel(object value)
        {
            if (value == null || value == DBNull.Value)
                return new List<string>();

            return value.ToString()
                        .Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries)
                        .Select(s => s.Trim())
                        .Where(s => s.Length > 0)
                        .ToList();
        }
    }
}
