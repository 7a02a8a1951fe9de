/*
 * Returns the first non-null item whose DSN equals the given key, or null for a null sequence or
 * no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belterel.models.Base;

namespace com.belterel.models.Extensions
{
    public static class BaseModelExtensions
    {
        public static T FirstOrDefaultByDsn<T>(this IEnumerable<T> lst, Guid dsn) where T : BaseModel
        {
            if (lst == null) return null;
            return lst.FirstOrDefault(item => item != null && item.DSN == dsn);
        }
    }
}
