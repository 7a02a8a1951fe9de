/*
 * Reads and writes property assists stored in EMSK, together with their field-type detail rows in
 * EMSKDET. Lookups go by DSN, by name, by custom mapping or by an estate category code. Create
 * fills a new entity with defaults and routes it through the overridden Save, which writes loaded
 * details through the detail DAO. InitLazyFields attaches details lazily, so they are read from
 * the database only when first used.
 */
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.dal.Constants;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models.Enums;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class PropertyAssistDao : GenericDao<PropertyAssist>, IPropertyAssistDao, ICanBeFoundByCustomMapping<PropertyAssist>
    {
        #region Dependency Injection

        private IPropertyAssistDetDao PropertyAssistDetDao => OnRequestDao<IPropertyAssistDetDao>(this);

        #endregion

        #region Custom Mapping
        /// <summary>
        /// Type key under which CustomMappingDao looks up mappings for this DAO.
        /// </summary>
        public string[] CmTypes => new[] { "APIPROPERTYASSISTANCE" };
        
        #endregion

        internal PropertyAssistDao()
        {
        }

        public override string TableName => "EMSK";

        public Dictionary<string, PropertyAssist> GetCustomMappings()
        {
            return CustomMappingDao.GetMappings<PropertyAssistDao, PropertyAssist>(this);
        }

        /// <summary>
        /// Picks a preset by the first two characters of option.Value, upper-cased: codes 01 to 08
        /// name a category, and anything else falls to the default branch. estateType 1 selects the
        /// rental or lease preset and any other value the purchase one, except for code 04, which
        /// ignores estateType. For example, a value starting "02" with estateType 1 returns
        /// Häuser_Miete_DSN. A Value shorter than two characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public PropertyAssist GetDefaultEstatePropertyAssist(Int32 estateType, FieldTypeOption option)
        {
            PropertyAssist returnValue = null;

            switch (option.Value.Substring(0, 2).ToUpper())
            {
                case "01": //Wohnung
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Wohnung_Miete_DSN); //Miete
                    else returnValue = GetById(PropertyAssistConstants.Wohnung_Kauf_DSN); //Kauf

                    break;

                case "02": //Haus
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Häuser_Miete_DSN); //Miete
                    else returnValue = GetById(PropertyAssistConstants.Häuser_Kauf_DSN); //Kauf
                    break;

                case "03": //Grundstück
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Grundstück_Pacht_DSN); //Pacht
                    else returnValue = GetById(PropertyAssistConstants.Grundstück_Kauf_DSN); //Kauf
                    break;

                case "04": //Investment
                    returnValue = GetById(PropertyAssistConstants.Investment_DSN);
                    break;

                case "05": //Laden
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Läden_Handel_Miete_DSN); //Miete
                    else returnValue = GetById(PropertyAssistConstants.Läden_Handel_Kauf_DSN); //Kauf
                    break;

                case "06": //Büro
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Büro_Praxis_Miete_DSN); //Miete
                    else returnValue = GetById(PropertyAssistConstants.Büro_Praxis_Kauf_DSN); //Kauf
                    break;

                case "07": //Produktion
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Produktion_Hallen_Miete_DSN); //Miete
                    else returnValue = GetById(PropertyAssistConstants.Produktion_Hallen_Kauf_DSN); //Kauf
                    break;

                case "08": //Gastro
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Gastronomie_Beherberg_Miete_DSN); //Miete
                    else returnValue = GetById(PropertyAssistConstants.Gastronomie_Beherberg_Kauf_DSN); //Kauf
                    break;

                default: //Sonstiges
                    if (estateType == 1)
                        returnValue = GetById(PropertyAssistConstants.Sonstige_Gew_Immobilien_Miete_DSN); //Miete
                    else returnValue = GetById(PropertyAssistConstants.Sonstige_Gew_Immobilien_Kauf_DSN); //Kauf
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Sets both active flags, every ShowWindow flag and the timestamps, then saves; Created
        /// and Modified come from two separate DateTime.Now calls.
        /// </summary>
        public PropertyAssist Create(string name, string groups = "", EART eart = EART.Residential)
        {
            var entity = NewEntity();

            entity.IsActive = true;
            entity.ActiveState = true;
            entity.Created = DateTime.Now;
            entity.EART = eart;
            entity.Groups = groups;
            entity.Name = name;
            entity.ShowWindowActivities = true;
            entity.ShowWindowContracts = true;
            entity.ShowWindowDetails = true;
            entity.ShowWindowDocuments = true;
            entity.ShowWindowEstate = true;
            entity.ShowWindowInquiry = true;
            entity.ShowWindowProjects = true;
            entity.Modified = DateTime.Now;

            return Save(entity);
        }

        /// <summary>
        /// Returns the first row whose NAME matches exactly, or null when none does.
        /// </summary>
        public PropertyAssist GetByName(string propertyAssistName)
        {
            var command = new SqlCommand("SELECT * FROM EMSK WHERE NAME=@Name");
            command.Parameters.Add("Name", SqlDbType.VarChar);
            command.Parameters["Name"].Value = propertyAssistName;

            return GetByCommand(command).FirstOrDefault();
        }

        /// <summary>
        /// Looks the name up through the batch method; a name missing from the returned dictionary
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        public PropertyAssist GetByCustomMapping(string name)
        {
            return GetByCustomMappings(new[] { name })[name];
        }

        public Dictionary<string, PropertyAssist> GetByCustomMappings(IEnumerable<string> names)
        {
            return CustomMappingDao.GetMappings<PropertyAssistDao, PropertyAssist>(this, names);
        }

        /// <summary>
        /// Links a field type to an assist by saving a new EMSKDET row; the detail DAO takes the
        /// field DSN first and throws if emskDsn is Guid.Empty.
        /// </summary>
        public void AddFieldType(Guid emskDsn, Guid fieldDsn)
        {
            var propAssistDet = PropertyAssistDetDao.NewEntity(fieldDsn, emskDsn);
            PropertyAssistDetDao.Save(propAssistDet);
        }

        public override PropertyAssist Save(PropertyAssist entity)
        {
            entity = base.Save(entity);

            // A null result from the base save is passed straight back, and the details are
            // skipped.
            if (entity == null)
                return entity;

            // Only a detail collection that was actually loaded is written, so an untouched lazy
            // value does not trigger a read.
            if (entity.Details.IsValueCreated)
            {
                PropertyAssistDetDao.Save(entity.Details.Value);
            }

            return entity;
        }

        public override void Delete(PropertyAssist dataObject)
        {
            base.Delete(dataObject);

            // Reading Details.Value may run the loader from InitLazyFields, so deleting can read
            // the detail rows before removing them.
            PropertyAssistDetDao.Delete(dataObject.Details.Value);
        }

        protected override void InitLazyFields(PropertyAssist dataObject)
        {
            // Details come back sorted by the field type's sort order.
            dataObject.Details = new LazyProperty<DetailCollection<PropertyAssistDet>>(() => PropertyAssistDetDao.GetAllDetailsByIdOrderedByFieldTypeSortOrder(dataObject.DSN));
        }
    }
}
