/*
 * Looks up a row in X_Exchange_ActivityTypesToSync by its activity type DSN; other operations come
 * from the GenericDao base.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.models;
    using System;
    using System.Data.SqlClient;
    using System.Linq;

    internal class ExchangeActivityTypesToSyncDao : GenericDao<ExchangeActivityTypesToSync>, IExchangeActivityTypesToSyncDao
    {
        internal ExchangeActivityTypesToSyncDao()
        {
        }

        public override string TableName => "X_Exchange_ActivityTypesToSync";

        public ExchangeActivityTypesToSync GetByActivityTypeDSN(Guid activityTypeDSN)
        {
            var cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE ActivityTypeDSN = @activityTypeDSN");
            cmd.Parameters.AddWithValue("@activityTypeDSN", activityTypeDSN);

            // Returns null when no row matches, and the first row when several do.
            return GetByCommand(cmd).FirstOrDefault();
        }
    }
}
