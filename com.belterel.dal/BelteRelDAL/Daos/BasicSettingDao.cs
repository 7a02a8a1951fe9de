/*
 * Reads the settings record from table STD and, after the base mapping, turns its ABTEILUNGEN text
 * into a dictionary of department names keyed by number. MapToDatabase maps nothing back, and
 * GetFirst returns the first row of the table.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;

    class BasicSettingDao : GenericDao<BasicSetting>, IBasicSettingDao
    {
        #region Constructors

        internal BasicSettingDao()
        {
        }

        #endregion
        #region Public Properties

        public override string TableName => "STD";

        #endregion

        #region Overrides

        protected override BasicSetting MapToDataObject(DataRow row, BasicSetting dataObject)
        {
            base.MapToDataObject(row, dataObject);

            // Each CRLF-separated line is expected to read "name,number". For example,
            // "Sales,10\r\nIT,20" yields {10: "Sales", 20: "IT"}. A line with a different number
            // of parts, a non-numeric number, or a number that was already seen is skipped, so the
            // first entry for a number is the one kept.
            dataObject._departments = new Dictionary<int, string>();
            // If ABTEILUNGEN is null, Split throws and the catch leaves the dictionary empty
            // rather than failing the whole mapping.
            try
            {
                foreach (var splittedLine in dataObject.ABTEILUNGEN.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var lineParts = splittedLine.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    int number;
                    if (lineParts.Length == 2 && int.TryParse(lineParts[1], out number) && !dataObject._departments.ContainsKey(number))
                    {
                        dataObject._departments.Add(number, lineParts[0]);
                    }
                }
            }
            catch
            {
                // ignored
            }

            return dataObject;
        }

        protected override void MapToDatabase(BasicSetting dataObject)
        {
        }

        #endregion

        #region Methods

        public BasicSetting GetFirst()
        {
            var cmd = new SqlCommand("SELECT TOP 1 * FROM STD");
            // Null when STD has no rows.
            return GetByCommand(cmd).FirstOrDefault();

        }

        #endregion
    }
}
