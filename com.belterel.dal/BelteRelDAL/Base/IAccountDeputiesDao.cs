/*
 * Declares deputy records per account. Callers can read the users allowed to send for an account,
 * delete the account's records, or synchronize them against a given user list.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IAccountDeputiesDao : IGenericDao<AccountDeputies>
    {
        List<User> GetAllowedUserToSend(Guid accountDsn);
        void DeleteByAccountDsn(Guid accountDsn);

        void Synchronize(Guid accountDsn, List<User> user);
    }
}
