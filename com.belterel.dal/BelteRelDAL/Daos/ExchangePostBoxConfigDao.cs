/*
 * Stores Exchange postbox configurations in X_ExchangePostBoxConfig and links each one to an
 * account. Every list that GetByCommand returns, and therefore the lists behind GetByPostBox and
 * GetByFFUserName, gets a lazy Account that loads through AccountDao only when read. Save writes a
 * loaded account first and copies its DSN into AccountDsn before the config row itself is saved.
 * The other methods update single columns directly: the password, the last notification time, and
 * the sync states, which are kept as a JSON string-to-string map.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.dal.BelteRelDAL.Daos.FFDb;
    using com.belterel.models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Linq;
    using Newtonsoft.Json;

    internal class ExchangePostBoxConfigDao : GenericDao<ExchangePostBoxConfig>, IExchangePostBoxConfigDao
    {
        private IAccountDao AccountDao => OnRequestDao<IAccountDao>(this);

        internal ExchangePostBoxConfigDao()
        {
        }

        public override string TableName => "X_ExchangePostBoxConfig";

        public override ExchangePostBoxConfig NewEntity()
        {
            var exchangePostBoxConfig = base.NewEntity();
            // Keeps any AppointmentPermissions the base already set and fills in a new
            // AccessRights only when the value is null.
            exchangePostBoxConfig.AppointmentPermissions =
                exchangePostBoxConfig.AppointmentPermissions ?? new AccessRights();

            return exchangePostBoxConfig;
        }

        public override List<ExchangePostBoxConfig> GetByCommand(DbCommand dbCommand)
        {
            var res = base.GetByCommand(dbCommand);
            // The expression `res?.Count > 0` is false for both a null list and an empty list, so
            // those are returned unchanged.
            if (res?.Count > 0)
            {
                res.ForEach(item =>
                {
                    // Each item gets its own loader that captures that item and reads AccountDsn
                    // at first access, not at load time.
                    item.Account = new LazyProperty<Account>(() =>
                    {
                        // Guid.Empty means no linked account, so the lazy value becomes null
                        // without running a query.
                        if (item.AccountDsn != Guid.Empty)
                        {
                            return AccountDao.GetById(item.AccountDsn);
                        }

                        return null;
                    });
                });
            }

            return res;
        }

        public ExchangePostBoxConfig GetByPostBox(string postbox)
        {
            SqlCommand cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE PostBox=@PostBox");
            cmd.Parameters.Add("PostBox", SqlDbType.VarChar);
            cmd.Parameters["PostBox"].Value = postbox;

            // Returns the first matching config, or null if there is none.
            return GetByCommand(cmd).FirstOrDefault();
        }

        public List<ExchangePostBoxConfig> GetByFFUserName(string ffUserName)
        {
            SqlCommand cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE FFUser=@FFUser");
            cmd.Parameters.AddWithValue("@FFUser", ffUserName);

            // May return several configs for one user name, or an empty list.
            return GetByCommand(cmd);
        }

        public void SetNewPassword(string ffUserName, string password)
        {
            // Updates every row with this FFUser, so all of that user's postboxes get the same
            // password.
            SqlCommand cmd = new SqlCommand($"UPDATE {TableName} SET [Password] = @Password WHERE FFUser = @FFUser");
            cmd.Parameters.AddWithValue("@Password", password);
            cmd.Parameters.AddWithValue("@FFUser", ffUserName);

            DataManager.ExecuteNonQuery(cmd);
        }

        public void UpdateLastNotificationReceived(Guid DSN)
        {
            SqlCommand cmd =
                new SqlCommand($"UPDATE {TableName} SET LastNotificationReceived = @LastNotificationReceived WHERE DSN = @DSN");
            // DateTime.Now is the local server time, not UTC.
            cmd.Parameters.AddWithValue("@LastNotificationReceived", DateTime.Now);
            cmd.Parameters.AddWithValue("@DSN", DSN);

            DataManager.ExecuteNonQuery(cmd);
        }

        public Dictionary<string, string> GetSyncStates(Guid DSN)
        {
            SqlCommand cmd =
                new SqlCommand($"SELECT SyncStates FROM {TableName} WHERE DSN=@DSN");
            cmd.Parameters.AddWithValue("@DSN", DSN);

            string res = DataMapper.MapToString(DataManager.ExecuteScalar(cmd));

            // A null or empty column value, and JSON that deserializes to null, both produce an
            // empty dictionary, so this method never returns null.
            if (!string.IsNullOrEmpty(res))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(res) ?? new Dictionary<string, string>();
            }

            return new Dictionary<string, string>();
        }

        public void SetSyncStates(Guid DSN, Dictionary<string, string> syncstates)
        {
            SqlCommand cmd =
                new SqlCommand($"UPDATE {TableName} SET SyncStates = @SyncStates WHERE DSN = @DSN");
            // The map is stored as JSON text, which is the format GetSyncStates deserializes.
            cmd.Parameters.AddWithValue("@SyncStates", DataMapper.MapToString(JsonConvert.SerializeObject(syncstates)));
            cmd.Parameters.AddWithValue("@DSN", DSN);

            DataManager.ExecuteNonQuery(cmd);
        }

        public override ExchangePostBoxConfig Save(ExchangePostBoxConfig entity)
        {
            // The account is saved before the config so its DSN can be copied into AccountDsn
            // before the config row is written. An account that was never loaded leaves AccountDsn
            // unchanged.
            if (entity.Account.IsValueCreated)
            {
                AccountDao.Save(entity.Account.Value);
                entity.AccountDsn = entity.Account.Value.DSN;
            }

            return base.Save(entity);
        }
    }
}
