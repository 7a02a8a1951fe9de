/*
 * Reads and writes field type options in table FLDARTOP. Every query of this class goes through
 * the overridden GetByCommand. That override gives each returned option a lazy CustomMappingName,
 * resolved by reverse lookup in a mapping dictionary loaded once per DAO instance. Options can be
 * listed per field type, by description, by the availability flags of their field type, or per
 * EMSK entry with a filter text read from the database. Create and the custom mapping lookups work
 * as in the field type DAO.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class FieldTypeOptionDao : GenericDao<FieldTypeOption>, IFieldTypeOptionDao, ICanBeFoundByCustomMapping<FieldTypeOption>
    {
        /// <summary>
        /// Filled by CustomMappingDao on the first use of any option's CustomMappingName and then
        /// cached.
        /// </summary>
        private Lazy<Dictionary<string, FieldTypeOption>> customMappings;

        public string[] CmTypes
        {
            get { return new[] { "APISELECTEDOPTIONITEM", "APIESTATETYPE" }; }
        }

        public override string TableName
        {
            get { return "FLDARTOP"; }
        }

        internal FieldTypeOptionDao()
        {
            customMappings = new Lazy<Dictionary<string, FieldTypeOption>>(() => CustomMappingDao.GetMappings<FieldTypeOptionDao, FieldTypeOption>(this));
        }

        public override List<FieldTypeOption> GetByCommand(DbCommand dbCommand)
        {
            // Because of this override, every query method of this class returns options with
            // CustomMappingName set.
            var result = base.GetByCommand(dbCommand);
            Init(result);
            return result;
        }

        public List<FieldTypeOption> GetByPropertyAssistDSNFieldTypeDSNFilteredByOPFilter(Guid propertyAssistDSN,
                                                                             Guid fieldTypeDSN)
        {
            var dbCommand = new SqlCommand();

            // Abfrage über SQLCommand
            dbCommand.CommandText = @"Select emskdet.FLDARTOP_FILTER FROM EMSK inner join EMSKDet on EMSK.DSN = emskdet.EMSK_DSN INNER JOIN FLDART ON FLDART.DSN = EMSKDet.FLDART_DSN WHERE EMSK.DSN = @PropAssDSN AND fldart.DSN = @FieldTypeDSN ";
            dbCommand.Parameters.AddWithValue("PropAssDSN", propertyAssistDSN);
            dbCommand.Parameters.AddWithValue("FieldTypeDSN", fieldTypeDSN);                        

            // First query: ExecuteScalar returns the first column of the first row. That is the
            // FLDARTOP_FILTER text of the EMSKDET row linking this EMSK entry to this field type.
            var scalarValue = DataManager.ExecuteScalar(dbCommand);

            // A null, DBNull or blank filter falls back to 1=1, which keeps every option of the
            // field type.
            var betweenString = " 1=1 ";
            if (scalarValue != null && scalarValue != DBNull.Value && scalarValue.ToString().Trim() != "")
                betweenString = scalarValue.ToString();

            // The same command object is reused, so its parameters are cleared and added again for
            // the second query.
            dbCommand.Parameters.Clear();
            // The filter text is inserted as SQL inside parentheses. Its conditions can refer to
            // FLDARTOP columns, and an OR inside it stays bounded by the other conditions.
            dbCommand.CommandText = @"Select fldartop.*   FROM EMSKDET  INNER JOIN FLDART     ON FLDART.DSN = EMSKDet.FLDART_DSN  INNER JOIN FLDARTOP     ON FLDARTOP.FLDART_DSN = fldart.DSN  WHERE EMSKDET.EMSK_DSN = @PropAssDSN    AND fldart.DSN = @FieldTypeDSN    AND (" + betweenString + ")  ORDER BY FLDARTOP.WERT ";

            // Parameter
            dbCommand.Parameters.AddWithValue("PropAssDSN", propertyAssistDSN);
            dbCommand.Parameters.AddWithValue("FieldTypeDSN", fieldTypeDSN);

            return GetByCommand(dbCommand);
        }

        public List<FieldTypeOption> GetByFieldTypeDsn(Guid fieldTypeDsn)
        {
            // Options of one field type, sorted by their WERT column.
            var cmd = new SqlCommand("SELECT * FROM FLDARTOP WHERE FLDART_DSN=@feldartDsn ORDER BY WERT");
            cmd.Parameters.Add("feldartDsn", SqlDbType.UniqueIdentifier);
            cmd.Parameters["feldartDsn"].Value = fieldTypeDsn;
            return GetByCommand(cmd);
        }

        public List<FieldTypeOption> GetByName(Guid fieldTypeDsn, string name)
        {
            // Exact match on Bezeichnung within one field type. More than one option can be
            // returned.
            var cmd = new SqlCommand("SELECT * FROM FLDARTOP WHERE FLDART_DSN=@feldartDsn AND Bezeichnung = @name ORDER BY WERT");
            cmd.Parameters.Add("feldartDsn", SqlDbType.UniqueIdentifier);
            cmd.Parameters["feldartDsn"].Value = fieldTypeDsn;
            cmd.Parameters.Add("name", SqlDbType.VarChar);
            cmd.Parameters["name"].Value = name;
            return GetByCommand(cmd);
        }

        public List<FieldTypeOption> GetFilteredFieldTypeOptions(bool blnOnlyActive, bool blnWindowEstate,
                                                       bool blnWindowInquiry, bool blnWindowDetails,
                                                       bool blnWindowContract, bool blnWindowPapers,
                                                       bool blnWindowSelection, bool blnWindowActivity,
                                                       bool blnWindowProjects)
        {
            var cmdText = new StringBuilder();
            var cmd = new SqlCommand();

            cmdText.AppendLine("SELECT FLDARTOP.* ");
            cmdText.AppendLine("  FROM FLDARTOP ");
            cmdText.AppendLine(" INNER JOIN FLDART ");
            cmdText.AppendLine("    ON FLDARTOP.FLDART_DSN = FLDART.DSN ");

            // Applies the same flag filter as the field type query to each option's parent field
            // type through the join. Options whose field type fails any set flag are dropped.
            if (blnOnlyActive || blnWindowActivity || blnWindowContract || blnWindowDetails || blnWindowEstate || blnWindowInquiry || blnWindowPapers || blnWindowProjects || blnWindowSelection)
                cmdText.AppendLine(" WHERE 1=1 ");

            if (blnOnlyActive)
                cmdText.AppendLine("   AND FLDART.AKTIV = 1 ");

            if (blnWindowEstate)
                cmdText.AppendLine("   AND FLDART.OBJ = 1 ");

            if (blnWindowInquiry)
                cmdText.AppendLine("   AND FLDART.ANF = 1 ");

            if (blnWindowDetails)
                cmdText.AppendLine("   AND FLDART.Details = 1 ");

            if (blnWindowContract)
                cmdText.AppendLine("   AND FLDART.Verträge = 1 ");

            if (blnWindowPapers)
                cmdText.AppendLine("   AND FLDART.AKTEN = 1 ");

            if (blnWindowSelection)
            {
                cmdText.AppendLine("   AND FLDART.SELEKTION = 1 ");
                cmdText.AppendLine("   AND FLDART.SELEKTIONSRELEVANT = 1 ");
            }

            if (blnWindowActivity)
                cmdText.AppendLine("   AND FLDART.AKT = 1 ");

            if (blnWindowProjects)
                cmdText.AppendLine("   AND FLDART.PROJEKTE = 1 ");

            // Ordering by field type DSN first keeps the options of each field type together.
            cmdText.AppendLine(" ORDER BY FLDART.DSN, ");
            cmdText.AppendLine("       FLDARTOP.DSN ");

            cmd.CommandText = cmdText.ToString();

            return GetByCommand(cmd);
        }

        public FieldTypeOption Create(Guid fieldTypeDsn, string name, string value)
        {
            FieldTypeOption fieldTypeOption = NewEntity();
            // The name goes to Description and the value to Value, and the option is saved
            // immediately.
            fieldTypeOption.FieldTypeDSN = fieldTypeDsn;
            fieldTypeOption.Value = value;
            fieldTypeOption.Description = name;

            return Save(fieldTypeOption);
        }

        public FieldTypeOption GetByCustomMapping(string name)
        {
            // Indexes the result by name, as the field type DAO does.
            return GetByCustomMappings(new[] { name })[name];
        }

        public Dictionary<string, FieldTypeOption> GetByCustomMappings(IEnumerable<string> names)
        {
            return CustomMappingDao.GetMappings<FieldTypeOptionDao, FieldTypeOption>(this, names);
        }

        private void Init(List<FieldTypeOption> result)
        {
            foreach(var option in result)
            {
                // foreach gives each iteration its own variable, so each lazy property resolves
                // the DSN of its own option.
                option.CustomMappingName = new LazyProperty<string>(() =>
                {
                    var item = customMappings.Value.FirstOrDefault(p => p.Value.DSN == option.DSN);
                    if (item.Value != null)
                        return item.Key;
                    else
                        return null;
                });
            }
        }
    }
}
