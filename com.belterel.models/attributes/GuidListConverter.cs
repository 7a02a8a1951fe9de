/*
 * Stores a list of Guids as one comma-separated string and parses it back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class GuidListConverterAttribute : ConvertFieldAttribute
    {
        /// <summary>
        /// Null, DBNull or blank input gives an empty list. Entries that do not parse as a Guid are
        /// skipped, so "a,{guid}" yields one element.
        /// </summary>
        public override object ToModel(object value)
        {
            if (value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(value.ToString()))
                return new List<Guid>();
            var result = new Collection<string>(value.ToString().Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries).ToList());


            return result.Select(str =>
                          {
                              Guid res;
                              return new {success = Guid.TryParse(str, out res), result = res};
                          })
                         .Where(item => item.success)
                         .Select(item => item.result)
                         .ToList();
        }

        /// <summary>
        /// Each Guid is written in upper case inside braces, so two entries give "{X},{Y}".
        /// Anything that is not a List&lt;Guid&gt;, including null, becomes an empty string.
        /// </summary>
        public override object ToDB(object value)
        {
            var guidList = value as List<Guid>;

            if (guidList == null)
            {
                return string.Empty;
            }


            return
                string.Join(",",
                            guidList.Select(s => $"{{{s.ToString().ToUpper()}}}").ToArray());
        }
    }
}
