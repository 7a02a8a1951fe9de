/*
 * Extends the generic estate DAO with a call that returns an estate's address as a single string.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using com.belterel.models.Helper;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IEstateDao : IGenericDao<Estate>
    {
        string GetEstateAddress(Guid estateDsn);
    }
}
