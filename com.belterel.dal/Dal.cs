/*
 * Gives callers one object through which every data access object is reached, tied to one SQL
 * connection setup, an ACL switch, the current user and the company settings. A constructor builds
 * the connection strings and a DataManager. Init then fills a dictionary that maps each dao
 * interface to one instance, loads the company settings, wires each dao's request events back to
 * this object and finally looks up the user. Daos ask this object for other daos, the user, the
 * settings, the ACL flag and the DataManager through those events, so the dao properties are
 * usable only after Init has run.
 */
using System;
using System.Collections.Generic;
using com.belterel.dal.ConnectionHandler;
using com.belterel.dal.BelteRelDAL;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.dal.BelteRelDAL.Daos.FFDb.Manager;
using com.belterel.models;
using com.belterel.models.Helper;

namespace com.belterel
{
	/// <summary>
	/// Implements IDal by acting as registry and service source for its daos; one instance holds
	/// one user context at a time.
	/// </summary>
	public class Dal : IDal, IDisposable
	{

		/// <summary>
		/// Disable / Enable ACL for this Dal
		/// </summary>
		public bool AclOff { get; set; }


		#region ConnectionStringBuilder Helper Methods

		/// <summary>
		/// The DBConnection String Builder provides the needed connectionstrings, you can set it for every new dal client
		/// </summary>
		internal ConnectionStringBuilder DBConnectionStringBuilder { get; set; }



		#region User Helper Methods

		/// <summary>
		/// Set only by SetNewUser and read by the daos through RequestCurrentUserEvent each time it
		/// is raised, so changing it reaches every dao without rewiring; null until Init has
		/// finished.
		/// </summary>
		public User CurrentUser { get; private set; }

		/// <summary>
		/// Guid.Empty stands for no user, e.g. before Init or after SetNewUser failed its lookup
		/// and left CurrentUser null.
		/// </summary>
		public Guid CurrentUserDsn => CurrentUser == null ? Guid.Empty : CurrentUser.DSN;

		/// <summary>
		/// returns the login name of the current user
		/// </summary>
		public string CurrentUserName => CurrentUser == null ? string.Empty : CurrentUser.LoginName;

		/// <summary>
		/// Read in InitDaos from the first basic setting record, handed to daos via
		/// RequestCompanySettingsEvent and used there to pick the phone-number country.
		/// </summary>
		public BasicSetting CompanySettings { get; private set; }

		#endregion

		/// <summary>
		/// These four pass-throughs let CreateNewDalWithSameSettings rebuild the same connection.
		/// </summary>
		public string DatabaseServer => DBConnectionStringBuilder.Server;

		public string DatabaseUser => DBConnectionStringBuilder.User;

		public string DatabaseName => DBConnectionStringBuilder.Database;

		public string DatabasePassword => DBConnectionStringBuilder.Password;

		#endregion


		#region Implementation of IDAL

		#region Daos

		/// <summary>
		/// Created in each constructor from the builder's SQL connection string and served to daos
		/// through RequestDataManagerEvent.
		/// </summary>
		public DataManager DataManager { get; private set; }
		/// <summary>
		/// Each dao property looks up its interface in Daos and returns the registered instance, or
		/// null when none is registered; before Init the dictionary itself is null.
		/// </summary>
		public ISignatureDao Signature => ResolveDaoType<ISignatureDao>();
		public IAccountDao Account => ResolveDaoType<IAccountDao>();
		public IActivityDao Activity => ResolveDaoType<IActivityDao>();
		public IActivityDetDao ActivityDet => ResolveDaoType<IActivityDetDao>();
		public IActivityTypeDao ActivityType => ResolveDaoType<IActivityTypeDao>();
		public IActivityCharacteristicDao ActivityCharacteristic => ResolveDaoType<IActivityCharacteristicDao>();
		public IAddressDao Address => ResolveDaoType<IAddressDao>();
		public IAddressCharacteristicDao AddressCharacteristic => ResolveDaoType<IAddressCharacteristicDao>();
		public IAddressDetailsDao AddressDetails => ResolveDaoType<IAddressDetailsDao>();
		public IAddressDetailsDetDao AddressDetailsDet => ResolveDaoType<IAddressDetailsDetDao>();
		public IAddressDetailsCharacteristicDao AddressDetailsCharacteristics => ResolveDaoType<IAddressDetailsCharacteristicDao>();
		public IBasicSettingDao BasicSettings => ResolveDaoType<IBasicSettingDao>();
		public IBlobDao Blob => ResolveDaoType<IBlobDao>();
		public ICharacteristicDao Characteristic => ResolveDaoType<ICharacteristicDao>();
		public IContactTypeDao ContactType => ResolveDaoType<IContactTypeDao>();
		public IContractDao Contract => ResolveDaoType<IContractDao>();
		public IContractDetDao ContractDet => ResolveDaoType<IContractDetDao>();
		public IContractCharacteristicDao ContractCharacteristic => ResolveDaoType<IContractCharacteristicDao>();
		public IDocumentDao Document => ResolveDaoType<IDocumentDao>();
		public IDocumentDetDao DocumentDet => ResolveDaoType<IDocumentDetDao>();
		public IDocumentCharacteristicDao DocumentCharacteristic => ResolveDaoType<IDocumentCharacteristicDao>();
		public IEstateDao Estate => ResolveDaoType<IEstateDao>();
		public IEstateDetDao EstateDet => ResolveDaoType<IEstateDetDao>();
		public IEstateCharacteristicDao EstateCharacteristic => ResolveDaoType<IEstateCharacteristicDao>();
		public IFieldTypeDao FieldType => ResolveDaoType<IFieldTypeDao>();
		public IFieldTypeOptionDao FieldTypeOption => ResolveDaoType<IFieldTypeOptionDao>();
		public IIniDao Ini => ResolveDaoType<IIniDao>();
		public IHistoryDao History => ResolveDaoType<IHistoryDao>();
		public ITapiDao Tapi => ResolveDaoType<ITapiDao>();
		public IInquiryDao Inquiry => ResolveDaoType<IInquiryDao>();
		public IInquiryCharacteristicDao InquiryCharacteristic => ResolveDaoType<IInquiryCharacteristicDao>();
		public IInquiryDetDao InquiryDet => ResolveDaoType<IInquiryDetDao>();
		public IProjectDao Project => ResolveDaoType<IProjectDao>();
		public IProjectDetDao ProjectDet => ResolveDaoType<IProjectDetDao>();
		public IProjectCharacteristicDao ProjectCharactaristic => ResolveDaoType<IProjectCharacteristicDao>();
		public IPropertyAssistDao PropertyAssist => ResolveDaoType<IPropertyAssistDao>();
		public IPropertyAssistDetDao PropertyAssistDet => ResolveDaoType<IPropertyAssistDetDao>();
		public IUserDao Users => ResolveDaoType<IUserDao>();
		public IUserGroupDao UserGroup => ResolveDaoType<IUserGroupDao>();
		public IMandantDao Mandant => ResolveDaoType<IMandantDao>();
		public IExchangePostBoxConfigDao ExchangePostBoxConfig => ResolveDaoType<IExchangePostBoxConfigDao>();
		public IExchangeSyncDao ExchangeSync => ResolveDaoType<IExchangeSyncDao>();
		public IExchangePushDao ExchangePush => ResolveDaoType<IExchangePushDao>();
		public IOAuthDao OAuthDao => ResolveDaoType<IOAuthDao>();
		public IExchangeActivityTypesToSyncDao ExchangeActivityTypesToSync => ResolveDaoType<IExchangeActivityTypesToSyncDao>();
		public ISqlQuery Sql => ResolveDaoType<ISqlQuery>();
		public IVersionDao VersionDao => ResolveDaoType<IVersionDao>();
		public IBelteRelIdDao BelteRelId => ResolveDaoType<IBelteRelIdDao>();

		#endregion


		#endregion


		#region Constructor

		/// <summary>
		/// Create direct SQL connection
		/// </summary>
		/// <param name="server"></param>
		/// <param name="user"></param>
		/// <param name="pass"></param>
		/// <param name="database"></param>
		/// <param name="appName"></param>
		public Dal(string server, string user, string pass, string database, string appName)
		{
			// Direct-connection Dals start with ACL checks off; CreateNewDalWithSameSettings
			// replaces this value afterwards.
			AclOff = true;
			DBConnectionStringBuilder = new ConnectionStringBuilder(server, user, pass, database, appName);
			DataManager = new DataManager(DBConnectionStringBuilder.SqlConnectionString);
		}

		/// <summary>
		/// Create direct SQL connection by processing the BelteRel INI inorder to get the SQL database
		/// </summary>
		/// <param name="belterelPath">Path to the hidden "Init" directory of BelteRel Server</param>
		/// <param name="appName">Name of the API caller</param>
		public Dal(string belterelPath, string appName)
		{
			// A call with just a path and an app name binds to this overload rather than the one
			// with the optional flag, so it yields AclOff true; pass false explicitly to get ACL
			// checks.
			AclOff = true;
			DBConnectionStringBuilder = new ConnectionStringBuilder(belterelPath, appName);
			DataManager = new DataManager(DBConnectionStringBuilder.SqlConnectionString);
		}

		/// <summary>
		/// Create direct SQL connection by processing the BelteRel INI inorder to get the SQL database
		/// </summary>
		/// <param name="belterelPath">Path to the hidden "Init" directory of BelteRel Server</param>
		/// <param name="appName">Name of the API caller</param>
		/// <param name="aclOff">Disable the acl check of the dal</param>
		public Dal(string belterelPath, string appName, bool aclOff = false)
		{
			// Chosen only when the third argument is written out, so its default never applies to
			// a two-argument call.
			AclOff = aclOff;
			DBConnectionStringBuilder = new ConnectionStringBuilder(belterelPath, appName);
			DataManager = new DataManager(DBConnectionStringBuilder.SqlConnectionString);
		}

		#endregion


		/// <summary>
		/// Must run after construction and before any dao is used: it builds the daos, loads the
		/// company settings, then sets the user.
		/// </summary>
		public void Init(string loginName)
		{
			InitDaos();

			// Checked after InitDaos, so even when this throws, the daos and CompanySettings are
			// already in place.
			if (string.IsNullOrWhiteSpace(loginName))
			{
				throw new Exception("login name cant be empty!");
			}

			SetNewUser(loginName);
		}

		/// <summary>
		/// Switches the user for all daos at once, since they read CurrentUser through their event
		/// on each request; an unknown login leaves CurrentUser null and throws. Needs the user dao
		/// that Init registers.
		/// </summary>
		public void SetNewUser(string loginName)
		{
			CurrentUser = Users.GetByLoginName(loginName);
			if (CurrentUser == null)
			{
				throw new Exception($"User '{loginName}' could not be found!");
			}
		}
		/// <summary>
		/// The copy shares only the connection settings and app name; it has no daos and no user
		/// until Init is called on it.
		/// </summary>
		public IDal CreateNewDalWithSameSettings(bool aclOff = false)
		{
			// The object initializer runs after the constructor, replacing the AclOff of true it
			// set with the argument.
			return new Dal(DatabaseServer, DatabaseUser, DatabasePassword, DatabaseName, DBConnectionStringBuilder.AppName) { AclOff = aclOff };
		}

		/// <summary>
		/// Registers an extra client under InterfaceType; before Init it does nothing. Its events
		/// are not wired here; that is AddResolver's job.
		/// </summary>
		public void Add<InterfaceType>(ILocatorClient client)
		{
			if (Daos == null)
			{
				return;
			}
			// An existing registration wins, so a second Add for the same interface is ignored
			// instead of throwing as Dictionary.Add would.
			if (!Daos.ContainsKey(typeof(InterfaceType)))
				Daos.Add(typeof(InterfaceType), client);
		}

		public void Dispose()
		{

		}

		#region Daoresolver

		/// <summary>
		/// Keyed by dao interface type, one instance per interface; rebuilt on every InitDaos call.
		/// </summary>
		private Dictionary<Type, ILocatorClient> Daos;

		/// <summary>
		/// Runs AddResolver for each registered client; called once at the end of InitDaos, after
		/// all daos are in the dictionary.
		/// </summary>
		private void AddDaoResolveHandler()
		{
			Daos.ForEach(dicItem =>
			{
				AddResolver(dicItem.Value);
			}
			);
		}

		/// <summary>
		/// Connects a client's request events to this Dal. The handlers read the properties only
		/// when raised, so later changes to CurrentUser, CompanySettings or AclOff are seen without
		/// rewiring.
		/// </summary>
		public void AddResolver(ILocatorClient client)
		{
			// For any non-null client this test is true, so it only filters out null.
			if (client is ILocatorClient)
			{
				client.RequestDaoEvent += IDao_RequestDaoEvent;
				client.RequestCurrentUserEvent += sender => CurrentUser;
				client.RequestCompanySettingsEvent += sender => CompanySettings;
				client.RequestAclFlagEvent += sender => AclOff;
				// The basic setting dao already got its DataManager handler in InitDaos; skipping
				// it here keeps that handler from being attached twice.
				if (!(typeof(IBasicSettingDao).IsAssignableFrom(client.GetType())))
					client.RequestDataManagerEvent += sender => DataManager;
			}
		}

		private ILocatorClient IDao_RequestDaoEvent(object sender, Type RequestedType)
		{
			return ResolveDaoType(RequestedType);

		}


		/// <summary>
		/// Typed wrapper over the lookup below: a missing entry gives default, which is null for
		/// the interface types used here; an entry not implementing TDaoType makes the cast throw
		/// InvalidCastException.
		/// </summary>
		private TDaoType ResolveDaoType<TDaoType>()
		{
			var dao = ResolveDaoType(typeof(TDaoType));
			if (dao == null)
			{
				return default(TDaoType);
			}
			else
			{
				return (TDaoType)dao;
			}
		}
		/// <summary>
		/// Serves both the dao properties and daos that ask for another dao through
		/// RequestDaoEvent.
		/// </summary>
		private ILocatorClient ResolveDaoType(Type daoType)
		{
			ILocatorClient ldao;
			if (Daos.TryGetValue(daoType, out ldao))
			{
				return ldao;
			}
			return null;
		}


		#endregion

		#region Setup
		/// <summary>
		/// Initialize a instance of all available sql daos
		/// </summary>
		private void InitDaos()
		{
			// Replaces any earlier dictionary, so a second call creates new instances of every
			// dao.
			Daos = new Dictionary<Type, ILocatorClient>();

			// dont need acl extension, thats why no iclient-daos are used here
			Daos.Add(typeof(IIniDao), new IniDao());
			Daos.Add(typeof(IBasicSettingDao), new BasicSettingDao());
			// Wired by hand because GetFirst below runs before AddDaoResolveHandler wires the
			// remaining daos at the end of this method.
			Daos[typeof(IBasicSettingDao)].RequestDataManagerEvent += sender => DataManager;
			// Runs while CurrentUser is still null and before the basic setting dao has its user,
			// settings and ACL handlers.
			CompanySettings = BasicSettings.GetFirst();

			Daos.Add(typeof(IBelteRelIdDao), new BelteRelIdDao());
			Daos.Add(typeof(IVersionDao), new VersionDao());
			Daos.Add(typeof(IUserDao), new UserDao());
			Daos.Add(typeof(IUserGroupDao), new UserGroupDao());
			Daos.Add(typeof(IBlobDao), new BlobDao());
			Daos.Add(typeof(IContactTypeDao), new ContactTypeDao());
			Daos.Add(typeof(ICharacteristicDao), new CharacteristicDao());
			Daos.Add(typeof(IActivityCharacteristicDao), new ActivityCharacteristicDao());
			Daos.Add(typeof(IAddressCharacteristicDao), new AddressCharacteristicDao());
			Daos.Add(typeof(IEstateCharacteristicDao), new EstateCharacteristicDao());
			Daos.Add(typeof(IInquiryCharacteristicDao), new InquiryCharacteristicDao());
			Daos.Add(typeof(IContractCharacteristicDao), new ContractCharacteristicDao());
			Daos.Add(typeof(IDocumentCharacteristicDao), new DocumentCharacteristicDao());
			Daos.Add(typeof(IProjectCharacteristicDao), new ProjectCharacteristicDao());
			Daos.Add(typeof(IAddressDetailsCharacteristicDao), new DetailsCharacteristicDao());
			Daos.Add(typeof(IActivityTypeDao), new ActivityTypeDao());
			Daos.Add(typeof(IFieldTypeOptionDao), new FieldTypeOptionDao());
			Daos.Add(typeof(IFieldTypeDao), new FieldTypeDao());
			Daos.Add(typeof(IContractDetDao), new ContractDetDao());
			Daos.Add(typeof(IAddressDetailsDetDao), new AddressDetailsDetDao());
			Daos.Add(typeof(IEstateDetDao), new EstateDetDao());
			Daos.Add(typeof(IProjectDetDao), new ProjectDetDao());
			Daos.Add(typeof(IActivityDetDao), new ActivityDetDao());
			Daos.Add(typeof(IInquiryDetDao), new InquiryDetDao());
			Daos.Add(typeof(IDocumentDetDao), new DocumentDetDao());
			Daos.Add(typeof(IPropertyAssistDetDao), new PropertyAssistDetDao());
			Daos.Add(typeof(ISignatureDao), new SignatureDao());
			Daos.Add(typeof(IExchangePostBoxConfigDao), new ExchangePostBoxConfigDao());
			Daos.Add(typeof(IExchangeSyncDao), new ExchangeSyncDao());
			Daos.Add(typeof(IExchangePushDao), new ExchangePushDao());
			Daos.Add(typeof(IExchangeActivityTypesToSyncDao), new ExchangeActivityTypesToSyncDao());
			Daos.Add(typeof(IOAuthDao), new OAuthDao());
			// SqlQuery is handed this Dal itself in addition to the events it gets later.
			Daos.Add(typeof(ISqlQuery), new SqlQuery(this));
			Daos.Add(typeof(ITapiDao), new TapiDao());

			Daos.Add(typeof(IActivityDao), new ActivityDao());
			Daos.Add(typeof(IEstateDao), new EstateDao());
			Daos.Add(typeof(IInquiryDao), new InquiryDao());
			Daos.Add(typeof(IAddressDetailsDao), new AddressDetailsDao());
			Daos.Add(typeof(IPropertyAssistDao), new PropertyAssistDao());
			Daos.Add(typeof(IAccountDao), new AccountDao());
			Daos.Add(typeof(IDocumentDao), new DocumentDao());
			Daos.Add(typeof(IMandantDao), new MandantDao());
			Daos.Add(typeof(IContractDao), new ContractDao());
			Daos.Add(typeof(IProjectDao), new ProjectDao());
			Daos.Add(typeof(IAddressDao), new AddressDao());
			Daos.Add(typeof(IHistoryDao), new HistoryDao());
			Daos.Add(typeof(IAccountDeputiesDao), new AccountDeputiesDao());
			// From here on the registered daos can reach each other and this Dal's state; clients
			// added through Add after this point are not wired automatically.
			AddDaoResolveHandler();
            try
            {
				// Maps three-letter codes in the stored country to two-letter ones, e.g. "AUT"
				// becomes "AT" and "CHE" becomes "CH"; other values pass through unchanged, and
				// null or empty gives "DE". Any exception in this block is caught and dropped, so
				// Init goes on.
				string country = string.Empty;
				if (!String.IsNullOrEmpty(CompanySettings?.Country))
					country = CompanySettings.Country.Replace("AUT", "AT").Replace("DEU", "DE").Replace("CHE", "CH");
				else
					country = "DE";
				//Set Country for parsing Phone Number
				FFPhoneNumbers.Country = country;
            }
            catch
            {}
		}
		#endregion

	}
}
