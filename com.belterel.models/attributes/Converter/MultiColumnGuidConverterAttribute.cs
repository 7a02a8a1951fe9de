using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace com.belterel.models.attributes.Converter
{
    /// <summary>
    /// Maps a list of DSNs to several columns of one row (e.g. STD_MKM1 .. STD_MKM5)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MultiColumnGuidConverterAttribute : ConvertFieldAttribute
    {
        public string[] ColumnList { get; set; } = new string[0];

        public override object ToDB(object value)
        {
            throw new NotImplementedException("[MultiColumnGuidConverterAttribute -> ToDB] use ToDb(ref dataObject, propInfo)");
        }

        public override object ToModel(object value)
        {
            throw new NotImplementedException("[MultiColumnGuidConverterAttribute -> ToModel] use ToModel(ref dataObject, row, propInfo)");
        }

        public void ToModel<T>(ref T dataObject, DataRow row, PropertyInfo propInfo)
        {
            var result = new List<Guid>();
            foreach (var column in ColumnList.Where(s => row.Table.Columns.Contains(s)))
            {
                var value = row[column];
                if (value is Guid guid && guid != Guid.Empty)
                    result.Add(guid);
                else if (value != null && value != DBNull.Value && Guid.TryParse(value.ToString(), out guid) && guid != Guid.Empty)
                    result.Add(guid);
            }

            propInfo.SetValue(dataObject, result);
        }

        public List<SqlParameter> ToDb<T>(ref T dataObject, PropertyInfo propInfo)
        {
            var values = propInfo.GetValue(dataObject) as List<Guid> ?? new List<Guid>();

            return ColumnList.Select((column, index) =>
                                         new SqlParameter($"@{column}", index < values.Count ? (object) values[index] : DBNull.Value))
                             .ToList();
        }
    }
}
