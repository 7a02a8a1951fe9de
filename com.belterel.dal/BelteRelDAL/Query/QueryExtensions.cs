using System;

namespace com.belterel.dal.BelteRelDAL.Query
{
    public static class QueryExtensions
    {
        /// <summary>
        /// Applies the action to the entity and returns the entity, to fill a new entity in one expression
        /// </summary>
        public static T With<T>(this T entity, Action<T> action)
        {
            action(entity);
            return entity;
        }
    }
}
