using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb.Manager;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL
{
    public delegate ILocatorClient RequestDaoHandler(object sender, Type RequestedType);

    public delegate User RequestCurrentUserHandler(object sender);

    public delegate BasicSetting RequestCompanySettingsHandler(object sender);

    public delegate DataManager RequestDataManagerHandler(object sender);

    public delegate bool RequestAclFlagHandler(object sender);

    public interface ILocatorClient
    {
        event RequestDaoHandler RequestDaoEvent;

        event RequestCurrentUserHandler RequestCurrentUserEvent;

        event RequestCompanySettingsHandler RequestCompanySettingsEvent;

        event RequestDataManagerHandler RequestDataManagerEvent;

        event RequestAclFlagHandler RequestAclFlagEvent;

        DataManager DataManager { get; }

        bool IsAclOff { get; }

        IVersionDao VersionDao { get; }
    }
}
