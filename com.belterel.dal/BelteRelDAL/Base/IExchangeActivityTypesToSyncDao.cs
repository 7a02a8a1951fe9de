/*
 * Extends the generic DAO of ExchangeActivityTypesToSync records with a lookup by activity type
 * Guid.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IExchangeActivityTypesToSyncDao : IGenericDao<ExchangeActivityTypesToSync>
    {
        ExchangeActivityTypesToSync GetByActivityTypeDSN(Guid activityTypeDSN);
    }
}
