/*
 * Reads and writes account rows in the ACCOUNTS table and keeps each account's signature and
 * deputy list in step with it. InitLazyFields attaches loaders, so the signature and the allowed
 * senders are fetched from their own DAOs only when they are first read. Save writes the account
 * first and then saves only the related values that were actually loaded. Delete removes the
 * account row and then its signature and its deputy links.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class AccountDao : GenericDao<Account>, IAccountDao
    {
        /// <summary>
        /// Both DAO properties call OnRequestDao on every access instead of caching the result in a
        /// field.
        /// </summary>
        private ISignatureDao SignatureDao => OnRequestDao<ISignatureDao>(this);
        private IAccountDeputiesDao AccountDeputiesDao => OnRequestDao<IAccountDeputiesDao>(this);

        internal AccountDao()
        {

        }

        public override string TableName => "ACCOUNTS";

        public override Account Save(Account entity)
        {
            // The base save runs first. A null result means no account came back, so the related
            // items are skipped entirely.
            entity = base.Save(entity);
            if (entity == null)
            {
                return entity;
            }

            // save all related items
            if (entity.Signature.IsValueCreated)
            {
                // Only reached when the lazy signature was loaded. A signature that was never read
                // stays as it is stored.
                SignatureDao.Save(entity.Signature.Value);
            }

            if (entity.AllowedUserToSend.IsValueCreated)
            {
                // Synchronize gets the account DSN and the loaded user list. An untouched deputy
                // list is never rewritten.
                AccountDeputiesDao.Synchronize(entity.DSN, entity.AllowedUserToSend.Value);
            }

            return entity;
        }

        public override void Delete(Account dataObject)
        {
            base.Delete(dataObject);

            // Reading Value runs the loader if the signature has not been loaded yet.
            SignatureDao.Delete(dataObject.Signature.Value);
            AccountDeputiesDao.DeleteByAccountDsn(dataObject.DSN);
        }

        public Account GetByEmail(string email)
        {
            SqlCommand cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE email=@email");
            cmd.Parameters.Add("email", SqlDbType.VarChar);
            cmd.Parameters["email"].Value = email;

            // Returns null when no row has this email, and the first row returned when several do.
            return GetByCommand(cmd).FirstOrDefault();
        }

        public List<Account> GetByUserDsn(System.Guid userDSN)
        {
            SqlCommand cmd = new SqlCommand($"SELECT * FROM {TableName} WHERE default_owner_dsn=@default_owner_dsn");
            cmd.Parameters.Add("default_owner_dsn", SqlDbType.UniqueIdentifier);
            cmd.Parameters["default_owner_dsn"].Value = userDSN;

            return GetByCommand(cmd).ToList();
        }

        protected override void InitLazyFields(Account dataObject)
        {
            // The loaders capture dataObject and read its DSN only when first invoked, so they use
            // whatever DSN the object holds at that time.
            dataObject.Signature = new LazyProperty<Signature>(() => SignatureDao.GetByAccountDsn(dataObject.DSN));
            dataObject.AllowedUserToSend =
                new LazyCollection<User>(() => AccountDeputiesDao.GetAllowedUserToSend(dataObject.DSN));
        }
    }
}
