/*
 * Declares sync records that tie item ids to activities. It offers lookups by item id together
 * with a user or a postbox configuration, lookups by master id, and a parent Guid found from a
 * conversation id and the current activity. It can also update an activity's modified date and
 * delete records by master id, by activity, or where no mapping exists.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IExchangeSyncDao : IGenericDao<ExchangeSync>
    {
        ExchangeSync GetByItemIdAndFFUser(string itemId, string ffUser);

        ExchangeSync GetByItemIdAndPostBoxConfigDsn(string itemId, Guid postboxConfigDSN);

        List<ExchangeSync> GetByMasterId(string itemId);

        void UpdateActivityModifiedDate(Guid syncId, DateTime dateTime);

        Guid GetParentDSN_By_ConversationId_And_CurrentActivity(string conversationId, Guid activityDSN);

        void DeleteByMasterId(string itemId);

        void DeleteByAktDsn(Guid aktDsn);

        void DeleteEntriesWithoutMapping();
    }
}
