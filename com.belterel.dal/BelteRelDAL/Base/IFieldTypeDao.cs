/*
 * Declares field type access. It offers lookup by name and by custom mapping, listings filtered by
 * flags, and creation from a type, a name, groups, a sort string and an interval flag.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using com.belterel.models.Enums;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IFieldTypeDao : IGenericDao<FieldType>, ICanBeFoundByCustomMapping<FieldType>
    {
        FieldType GetFieldTypeByName(string fieldTypeName);
        /// <summary>
        /// Takes one active-only flag and one flag per window kind, all bools passed positionally,
        /// so the argument order matters.
        /// </summary>
        List<FieldType> GetFilteredFieldTypes(bool blnOnlyActive, bool blnWindowEstate, bool blnWindowInquiry, bool blnWindowDetails, bool blnWindowContract, bool blnWindowPapers, bool blnWindowSelection, bool blnWindowActivity, bool blnWindowProjects);

        FieldType Create(FieldTypeType type, string name, string groups, string sort = "", bool interval = false);
    }
}
