/*
 * Declares activity type access. It offers lookup by name, creation from a name and a calendar
 * flag, and lookups through custom mapping names, either for a given set of names or as a full
 * string-keyed dictionary.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IActivityTypeDao : IGenericDao<ActivityType>, ICanBeFoundByCustomMapping<ActivityType>
    {
        ActivityType GetByName(string name);

        ActivityType Create(string name, bool calendar);

        Dictionary<string, ActivityType> GetByCustomMappings(IEnumerable<string> names);

        Dictionary<string, ActivityType> GetCustomMappings();
    }
}
