/*
 * Declares the DAO contracts. The non-generic one exposes a table name, and the generic one adds
 * deleting entities singly or in a list and mapping a DataRow into an entity.
 */
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Base.Generic
{
    public interface IBaseDao : ILocatorClient
    {
        string TableName { get; }
    }

    public interface IBaseDao<T> : IBaseDao where T : IPrimaryKey
    {
        void Delete(System.Collections.Generic.List<T> entities);
        void Delete(T entity);

        T TryMap(System.Data.DataRow row);
    }
}
