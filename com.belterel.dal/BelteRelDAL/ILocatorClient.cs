/*
 * Lets data objects get DAOs, the current user, company settings, the DataManager and an ACL flag
 * without holding references to them. LocatorClient raises an event, and the handler subscribed by
 * the owner supplies the answer. These events must be subscribed before the properties are read.
 */
using System;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb.Manager;

namespace com.belterel.dal.BelteRelDAL
{
	using com.belterel.models;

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

namespace com.belterel.dal.BelteRelDAL
{
	using com.belterel.models;
	using com.belterel.dal.BelteRelDAL.Base;

    /// <summary>
    /// Each property raises its event on every access, so this class keeps no copies of the
    /// answers.
    /// </summary>
    public abstract class LocatorClient : ILocatorClient
    {
		public event RequestDaoHandler RequestDaoEvent;
		public event RequestCurrentUserHandler RequestCurrentUserEvent;
		public event RequestCompanySettingsHandler RequestCompanySettingsEvent;
		public event RequestDataManagerHandler RequestDataManagerEvent;
		public event RequestAclFlagHandler RequestAclFlagEvent;

		protected virtual User OnRequestCurrentUser(object sender)
		{
			var handler = RequestCurrentUserEvent;

			return handler?.Invoke(sender) ?? default(User);
		}

		protected virtual BasicSetting OnRequestCompanySettings(object sender)
		{
			var handler = RequestCompanySettingsEvent;

			return handler?.Invoke(sender) ?? default(BasicSetting);
		}

		/// <summary>
		/// Returns default when nothing is subscribed. Otherwise it casts the handler's
		/// ILocatorClient result to TDaoType, and that cast throws if the returned object is not of
		/// that type. With several handlers, the last handler's result is used.
		/// </summary>
		protected virtual TDaoType OnRequestDao<TDaoType>(object sender)
		{          
			var handler = RequestDaoEvent;

			if (handler != null)
			{
				return (TDaoType)handler(sender, typeof(TDaoType));
			}

			return default(TDaoType);
		}

        public virtual DataManager DataManager
        {
            // Requires a subscriber to RequestDataManagerEvent, because unlike the On helpers
            // there is no default fallback. IsAclOff below needs RequestAclFlagEvent in the same
            // way.
            get { return RequestDataManagerEvent(this); }
        }

		public virtual bool IsAclOff
		{
			get { return RequestAclFlagEvent(this); }
		}

        public virtual IVersionDao VersionDao
		{
			get { return OnRequestDao<IVersionDao>(this); }
		}

		public virtual IBelteRelIdDao BelteRelIdDao
		{
			get { return OnRequestDao<IBelteRelIdDao>(this); }
		}
        
		protected BasicSetting CompanySettings
		{
			get { return OnRequestCompanySettings(this); }
		}
    }
}
