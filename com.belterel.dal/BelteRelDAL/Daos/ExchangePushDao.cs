/*
 * Manages X_Exchange_Push, a queue of push entries keyed by activity DSN. GetUnsyncedItems
 * collapses the queue to one row per activity. DeleteSkippableQueueItems removes an activity's
 * entries that are older than a given insert time. DeleteAllByActivityDsn clears an activity's
 * entries completely.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class ExchangePushDao : GenericDao<ExchangePush>, IExchangePushDao
    {
        internal ExchangePushDao()
        {
        }
        public override string TableName => "X_Exchange_Push";

        public List<ExchangePush> GetUnsyncedItems()
        {
            // Each MAX is taken independently within the group, so the DSN and InsertDateTime in
            // one result row may come from different queue rows.
            SqlCommand cmd = new SqlCommand($"SELECT MAX(DSN) AS DSN, ActivityDSN, MAX(InsertDateTime) AS InsertDateTime FROM X_Exchange_Push GROUP BY ActivityDSN");
            return GetByCommand(cmd);
        }

        public void DeleteSkippableQueueItems(Guid aktDSN, DateTime insertDateTime)
        {
            // Because the comparison is strictly less-than, the entry inserted exactly at
            // insertDateTime is kept. Passing the time from GetUnsyncedItems therefore leaves the
            // newest entry in place.
            SqlCommand cmd = new SqlCommand($"DELETE FROM X_Exchange_Push WHERE activityDSN = @aktDSN AND InsertDateTime < @insDateTime");
            cmd.Parameters.Add("aktDSN", SqlDbType.UniqueIdentifier);
            cmd.Parameters["aktDSN"].Value = aktDSN;
            cmd.Parameters.Add("insDateTime", SqlDbType.DateTime);
            cmd.Parameters["insDateTime"].Value = insertDateTime;
            DataManager.ExecuteNonQuery(cmd);
        }

        public void DeleteAllByActivityDsn(Guid activityDsn)
        {
            // Removes every queue entry for the activity, whatever its insert time.
            var cmd = new SqlCommand($"DELETE FROM X_Exchange_Push WHERE activityDSN = @aktDSN");
            cmd.Parameters.Add("aktDSN", SqlDbType.UniqueIdentifier).Value = activityDsn;
            DataManager.ExecuteNonQuery(cmd);
        }
    }
}
