using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    /// <summary>
    /// GetDefaultEstatePropertyAssist takes the estate type as an int, while Create takes the EART
    /// enum.
    /// </summary>
    public interface IPropertyAssistDao : IGenericDao<PropertyAssist>, ICanBeFoundByCustomMapping<PropertyAssist>
    {
        /// <summary>
        /// Get Default PropertyAssist Object. Use For Import Estates
        /// </summary>
        /// <param name="estateType">The Object Type to filter (EART)</param>
        /// <param name="option">The Operation type of the Object to filter</param>
        /// <returns></returns>
        PropertyAssist GetDefaultEstatePropertyAssist(int estateType, FieldTypeOption option);

        PropertyAssist GetByName(string propertyAssistName);
        PropertyAssist Create(string name, string groups = "", EART eart = EART.Default);
        /// <summary>
        /// Both arguments are Guids, so the compiler will not catch them being swapped.
        /// </summary>
        void AddFieldType(Guid emskDsn, Guid fieldDsn);
        /// <summary>
        /// Takes no names and returns a string-keyed dictionary.
        /// </summary>
        Dictionary<string, PropertyAssist> GetCustomMappings();
    }
}
