/*
 * Extends the generic history DAO with the schema calls CreateTables, UpdateTables and
 * DeleteXTables.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IHistoryDao : IGenericDao<History>
    {
        void CreateTables();
        void UpdateTables();
        void DeleteXTables();
    }
}
