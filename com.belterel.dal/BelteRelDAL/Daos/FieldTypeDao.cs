/*
 * Reads and writes field type definitions in table FLDART together with their options, which are
 * loaded lazily per field type and saved or deleted with it. Field types can be found by short
 * name, by a combination of availability flags, or by custom mapping name through
 * CustomMappingDao. The full set of custom mappings is loaded once per DAO instance on first use.
 * That set serves the reverse lookup from a field type's DSN to its mapping name. Create fills
 * defaults that make a new field type active and available for every entity kind, then saves it.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class FieldTypeDao : GenericDao<FieldType>, IFieldTypeDao, ICanBeFoundByCustomMapping<FieldType>
    {
        private IFieldTypeOptionDao FieldTypeOptionsDao { get { return OnRequestDao<IFieldTypeOptionDao>(this); } }
        /// <summary>
        /// Built on the first access of any CustomMappingName property, then reused for the life of
        /// this DAO instance, so mappings added later are not picked up by it.
        /// </summary>
        private Lazy<Dictionary<string, FieldType>> customMappings;

        public override string TableName
        {
            get { return "FLDART"; }
        }

        public string[] CmTypes
        {
            get { return new[] { "APITAGNAME" }; }
        }

        internal FieldTypeDao()
        {
            customMappings = new Lazy<Dictionary<string, FieldType>>(() => CustomMappingDao.GetMappings<FieldTypeDao, FieldType>(this));
        }

        protected override FieldType MapToDataObject(DataRow row, FieldType dataObject)
        {
            base.MapToDataObject(row, dataObject);
            return dataObject;
        }

        public override FieldType Save(FieldType entity)
        {
            entity = base.Save(entity);
            if (entity == null) return entity;
            // Options are saved only when they were loaded, so an untouched option list is neither
            // read nor rewritten.
            if (entity.FieldTypeOptions.IsValueCreated) FieldTypeOptionsDao.Save(entity.FieldTypeOptions.Value);
            return entity;
        }

        public override void Delete(FieldType dataObject)
        {
            base.Delete(dataObject);
            // Accessing Value loads the options from the database if they were not loaded yet, so
            // options that were never read are also deleted.
            FieldTypeOptionsDao.Delete(dataObject.FieldTypeOptions.Value);
        }

        public FieldType GetFieldTypeByName(string fieldTypeName)
        {
            // Matches on the Kürzel column. It returns null when no row matches and the first row
            // when several match.
            var cmd = new SqlCommand("SELECT * FROM FLDART WHERE Kürzel=@Name");
            cmd.Parameters.Add("Name", SqlDbType.VarChar);
            cmd.Parameters["Name"].Value = fieldTypeName;
            return GetByCommand(cmd).FirstOrDefault();
        }

        public List<FieldType> GetFilteredFieldTypes(bool blnOnlyActive, bool blnWindowEstate,
            bool blnWindowInquiry, bool blnWindowDetails, bool blnWindowContract,
            bool blnWindowPapers, bool blnWindowSelection, bool blnWindowActivity,
            bool blnWindowProjects)
        {

            var cmdText = new StringBuilder();
            var cmd = new SqlCommand();

            cmdText.AppendLine("SELECT FLDART.* ");
            cmdText.AppendLine("  FROM FLDART ");

            // The WHERE 1=1 anchor is added only when at least one flag is set, so each condition
            // below can start with AND. With all flags false, every field type is returned.
            if (blnOnlyActive || blnWindowActivity || blnWindowContract || blnWindowDetails || blnWindowEstate || blnWindowInquiry || blnWindowPapers || blnWindowProjects || blnWindowSelection)
                cmdText.AppendLine(" WHERE 1=1 ");

            if (blnOnlyActive)
                cmdText.AppendLine("   AND FLDART.AKTIV = 1 ");

            // Flags combine with AND, so setting two windows returns only field types enabled for
            // both.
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
                // Selection requires both columns to be set.
                cmdText.AppendLine("   AND FLDART.SELEKTION = 1 ");
                cmdText.AppendLine("   AND FLDART.SELEKTIONSRELEVANT = 1 ");
            }

            if (blnWindowActivity)
                cmdText.AppendLine("   AND FLDART.AKT = 1 ");

            if (blnWindowProjects)
                cmdText.AppendLine("   AND FLDART.PROJEKTE = 1 ");

            cmdText.AppendLine(" order by FLDART.DSN ");
            cmd.CommandText = cmdText.ToString();

            return GetByCommand(cmd);
        }

        public FieldType Create(FieldTypeType type, string name, string groups, string sort = "", bool interval = false)
        {
            FieldType field = NewEntity();
            field.IsActive = true;
            field.Interval = interval;

            field.LabelExtern = name;
            field.Sort = sort;
            field.Groups = groups;
            // Weighting 4 and the other defaults apply to every field type created here. The name
            // fills the label, the internal description and the short exposé description.
            field.Weighting = 4;
            field.IsMandatoryField = false;
            field.Name = name;
            field.Type = type;
            field.InteralDescription = name;
            field.ShortExposeDescription = name;

            // properties are available for all models by default
            field.IsAvailableForEstates = true;
            field.IsAvailableForInquiries = true;
            field.IsAvailableForDetails = true;
            field.IsAvailableForContracts = true;
            field.IsAvailableForDocuments = true;
            field.IsAvailableForActivities = true;
            field.IsAvailableForProjects = true;

            return Save(field);
        }

        public FieldType GetByCustomMapping(string name)
        {
            // Indexes the returned dictionary by name, so the result depends on GetMappings
            // including that key.
            return GetByCustomMappings(new[] { name })[name];
        }

        public Dictionary<string, FieldType> GetByCustomMappings(IEnumerable<string> names)
        {
            return CustomMappingDao.GetMappings<FieldTypeDao, FieldType>(this, names);
        }

        protected override void InitLazyFields(FieldType dataObject)
        {
            if(dataObject != null)
            {
                dataObject.CustomMappingName = new LazyProperty<string>(() =>
                {
                    // Reverse lookup by DSN. When nothing matches, FirstOrDefault on the
                    // dictionary yields a default pair with a null Value, so null is returned.
                    var item = customMappings.Value.FirstOrDefault(p => p.Value.DSN == dataObject.DSN);
                    if (item.Value != null)
                        return item.Key;
                    else
                        return null;
                });

                dataObject.FieldTypeOptions = new LazyCollection<FieldTypeOption>(() => { return FieldTypeOptionsDao.GetByFieldTypeDsn(dataObject.DSN); });
            }
        }
    }
}
