/*
 * Declares access to the options of a field type. Options can be listed by field type, by name
 * within a field type, through a property assist template's filter, or by flags, and new options
 * can be created under a field type.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IFieldTypeOptionDao : IGenericDao<FieldTypeOption>, ICanBeFoundByCustomMapping<FieldTypeOption>
    {
        List<FieldTypeOption> GetByFieldTypeDsn(Guid fieldTypeDsn);

        /// <summary>
        /// Returns a list rather than one option for the given name under one field type.
        /// </summary>
        List<FieldTypeOption> GetByName(Guid fieldTypeDsn, string name);

        /// <summary>
        /// DEV-2151
        /// Implementierung der OP Filter für Exposees
        /// </summary>
        /// <param name="propertyAssistDSN">Vorlage</param>
        /// <param name="fieldTypeDSN">Objektauswahl</param>
        /// <returns></returns>
        List<FieldTypeOption> GetByPropertyAssistDSNFieldTypeDSNFilteredByOPFilter(Guid propertyAssistDSN, Guid fieldTypeDSN);

        /// <summary>
        /// Takes the same nine flags, in the same order, as GetFilteredFieldTypes on the field type
        /// DAO.
        /// </summary>
        List<FieldTypeOption> GetFilteredFieldTypeOptions(bool blnOnlyActive, bool blnWindowEstate, bool blnWindowInquiry, bool blnWindowDetails,
            bool blnWindowContract, bool blnWindowPapers, bool blnWindowSelection, bool blnWindowActivity, bool blnWindowProjects);

        /// <summary>
        /// Creates an option under the field type with the given Guid, from a name and a value.
        /// </summary>
        FieldTypeOption Create(Guid fieldTypeDsn, string name, string value);
    }
}
