/*
 * Extends the generic account DAO with lookup of one account by email and of every account linked
 * to a user's Guid.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IAccountDao : IGenericDao<Account>
    {
        Account GetByEmail(string email);
        List<Account> GetByUserDsn(Guid userDSN);
    }
}
