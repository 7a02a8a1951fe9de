/*
 * Looks up a signature row either by the account DSN it links to or by that account's email
 * address, returning the first match or null.
 */
using com.belterel.dal.BelteRelDAL.Base;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class SignatureDao : GenericDao<Signature>, ISignatureDao, ILocatorClient
    {
        /// <summary>
        /// The email filter sits in the join condition, so only signatures whose LINK_DSN points at
        /// an account with that email come back.
        /// </summary>
        private static readonly string QUERY_BY_EMAIL = "SELECT * FROM SIGNATURE INNER JOIN ACCOUNTS ON ACCOUNTS.DSN = SIGNATURE.LINK_DSN AND ACCOUNTS.EMAIL = @email";

        internal SignatureDao()
        {
        }

        public override string TableName => "Signature";

        public Signature GetByAccountDsn(Guid accountDSN)
        {
            SqlCommand command = new SqlCommand("SELECT * FROM Signature WHERE LINK_DSN=@LINK_DSN");
            command.Parameters.Add("LINK_DSN", SqlDbType.UniqueIdentifier);
            command.Parameters["LINK_DSN"].Value = accountDSN;
            return GetByCommand(command).FirstOrDefault();
        }

        public Signature GetByEmail(string email)
        {
            // A null or empty email returns null without running a query.
            if (string.IsNullOrEmpty(email))
                return null;
            SqlCommand command = new SqlCommand(SignatureDao.QUERY_BY_EMAIL);
            command.Parameters.AddWithValue("@email", email);
            return GetByCommand(command).FirstOrDefault();
        }
    }
}
