/*
 * Extends the generic OAuth DAO with table creation, lookup by token Guid, and removal of tokens
 * up to a given date.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IOAuthDao : IGenericDao<OAuth>
    {
        void CreateTableIfNotExists();

        OAuth GetByTokenId(Guid tokenId);

        void CleanUpOldTokens(DateTime cleanEverythingToDate);
    }
}
