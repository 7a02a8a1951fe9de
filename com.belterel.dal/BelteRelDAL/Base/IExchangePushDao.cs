/*
 * Declares a queue of push entries. Callers can read the unsynced items, delete an activity's
 * skippable entries relative to an insert time, or delete every entry of an activity.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IExchangePushDao : IGenericDao<ExchangePush>
    {
        List<ExchangePush> GetUnsyncedItems();

        void DeleteSkippableQueueItems(Guid aktDSN, DateTime insertDateTime);

        void DeleteAllByActivityDsn(Guid activityDsn);
    }
}
