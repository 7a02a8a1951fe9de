/*
 * Maintains X_Exchange_Sync. Each row links an Exchange item (item id, master id, conversation id,
 * change key) to a postbox config, and its DSN matches a row in AKT. Lookups find rows by master
 * id, by item id within a postbox (either through the config DSN or through a join to the config's
 * FFUser), and by conversation. Updates change a single row's change key or activity modified
 * date. Deletes remove rows by master id, by DSN, or every row whose DSN has no AKT row.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class ExchangeSyncDao : GenericDao<ExchangeSync>, IExchangeSyncDao
    {
        internal ExchangeSyncDao()
        {
        }

        public override string TableName => "X_Exchange_Sync";

        public void UpdateChangeKeyForId(Guid syncId, string changeKey)
        {
            SqlCommand cmd = new SqlCommand($"UPDATE {TableName} SET ChangeKey = @newChangeKey WHERE dsn = @dsn");
            cmd.Parameters.Add("@newChangeKey", SqlDbType.VarChar).Value = changeKey;
            cmd.Parameters.Add("@dsn", SqlDbType.UniqueIdentifier).Value = syncId;

            DataManager.ExecuteNonQuery(cmd);
        }

        public void UpdateActivityModifiedDate(Guid syncId, DateTime dateTime)
        {
            SqlCommand cmd = new SqlCommand($"UPDATE {TableName} SET activityModifiedDate = @newDate WHERE dsn = @dsn");
            cmd.Parameters.Add("@newDate", SqlDbType.DateTime).Value = DataMapper.Map(dateTime);
            cmd.Parameters.Add("@dsn", SqlDbType.UniqueIdentifier).Value = syncId;

            DataManager.ExecuteNonQuery(cmd);
        }

        public List<ExchangeSync> GetByMasterId(string masterId)
        {
            SqlCommand cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE masterId = @masterId");
            cmd.Parameters.AddWithValue("@masterId", masterId);

            return GetByCommand(cmd);
        }

        public ExchangeSync GetByItemIdAndFFUser(string itemId, string ffUser)
        {
            // SELECT * over the join returns the columns of both tables. The first mapped row is
            // returned, or null if none matches.
            SqlCommand cmd = new SqlCommand(@"SELECT * from X_Exchange_Sync
                            INNER JOIN X_ExchangePostBoxConfig on X_ExchangePostBoxConfig.DSN = X_Exchange_Sync.PostBoxConfigDSN
                            WHERE X_Exchange_Sync.itemId = @itemId
                            AND X_ExchangePostBoxConfig.FFUser = @ffUser");
            cmd.Parameters.AddWithValue("@itemId", itemId);
            cmd.Parameters.AddWithValue("@ffUser", ffUser);

            return GetByCommand(cmd).FirstOrDefault();
        }

        public ExchangeSync GetByItemIdAndPostBoxConfigDsn(string itemId, Guid postboxConfigDSN)
        {
            // Matches the item id only within the given postbox config. The result is the first
            // match or null.
            SqlCommand cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE itemId = @itemId AND PostBoxConfigDSN = @PostBoxConfigDSN");
            cmd.Parameters.AddWithValue("@itemId", itemId);
            cmd.Parameters.AddWithValue("@PostBoxConfigDSN", postboxConfigDSN);

            return GetByCommand(cmd).FirstOrDefault();
        }

        public Guid GetParentDSN_By_ConversationId_And_CurrentActivity(string conversationId, Guid activityDSN)
        {
            // Excludes the current activity's own row and sorts newest first, so items[0] is the
            // most recently modified other row in the conversation.
            SqlCommand cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE conversationId = @conversationId AND DSN != @activityDSN ORDER BY modified DESC");
            cmd.Parameters.AddWithValue("@conversationId", conversationId);
            cmd.Parameters.AddWithValue("@activityDSN", activityDSN.ToString());

            var items = GetByCommand(cmd);
            // When no other row shares the conversation, Guid.Empty is returned as the "no parent"
            // value.
            if (items.Count == 0)
                return Guid.Empty;

            return items[0].DSN;
        }

        public void DeleteByMasterId(string itemId)
        {
            // The parameter named itemId is compared against masterId, so every row sharing that
            // master id is removed.
            SqlCommand cmd = new SqlCommand($"DELETE FROM {TableName} WHERE masterId = @masterId");
            cmd.Parameters.AddWithValue("@masterId", itemId);
            DataManager.ExecuteNonQuery(cmd);
        }

        public void DeleteByAktDsn(Guid aktDsn)
        {
            // The activity DSN is matched against the row's own DSN column.
            SqlCommand cmd = new SqlCommand($"DELETE FROM {TableName} WHERE dsn = @dsn");
            cmd.Parameters.AddWithValue("@dsn", aktDsn);
            DataManager.ExecuteNonQuery(cmd);
        }

        public void DeleteEntriesWithoutMapping()
        {
            // The LEFT JOIN with IS NULL keeps only sync rows whose DSN has no AKT row, so the
            // delete removes mappings whose activity no longer exists.
            SqlCommand cmd = new SqlCommand($"DELETE oldItems FROM {TableName} oldItems " +
                $"LEFT JOIN AKT ON AKT.dsn = oldItems.DSN WHERE akt.dsn IS NULL");
            DataManager.ExecuteNonQuery(cmd);
        }
    }
}
