/*
 * Declares postbox configuration access. It offers lookup by postbox or by user name, password
 * updates per exchange user, and a last-notification update by Guid. It also reads and writes a
 * string-to-string dictionary of sync states per configuration.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IExchangePostBoxConfigDao : IGenericDao<ExchangePostBoxConfig>
    {
        ExchangePostBoxConfig GetByPostBox(string postbox);

        List<ExchangePostBoxConfig> GetByFFUserName(string ffUserName);

        void SetNewPassword(string exchangeUser, string password);

        void UpdateLastNotificationReceived(Guid DSN);

        Dictionary<string, string> GetSyncStates(Guid DSN);

        void SetSyncStates(Guid DSN, Dictionary<string, string> syncstates);
    }
}
