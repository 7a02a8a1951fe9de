/*
 * Extends the generic user group DAO with lookup by name and with listing the groups of a user's
 * Guid.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IUserGroupDao : IGenericDao<UserGroup>
    {
        UserGroup GetByName(string name);
        List<UserGroup> GetGroupsOfUser(Guid benDsn);
    }
}
