/*
 * Extends the generic user DAO with lookups by login name, by address Guid, and by login name with
 * an encrypted password. It also maps a login name directly to the user's Guid.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IUserDao : IGenericDao<User>
    {
        User GetByLoginName(string name);

        User GetByAddressDsn(Guid addressDsn);

        Guid GetUserDsnByLoginName(string name);

        User GetUserByNameAndPassword(string loginName, string encryptedPassword);
    }
}
