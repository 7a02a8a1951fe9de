/*
 * Declares lookup of entities by a custom mapping name, either singly or as a dictionary keyed by
 * name, plus the supported mapping types.
 */
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base.Generic
{
    public interface ICanBeFoundByCustomMapping<T>
    {
        T GetByCustomMapping(string name);

        Dictionary<string, T> GetByCustomMappings(IEnumerable<string> names);

        string[] CmTypes { get;}
    }
}
