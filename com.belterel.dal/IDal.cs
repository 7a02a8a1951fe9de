/*
 * Declares the data access entry point. It exposes the current user, the company settings, the
 * database connection details, one DAO property per entity area and a raw SQL runner. An instance
 * can be initialized by login name, switched to another user, or used to create a sibling instance
 * with the same settings and an optional ACL switch. It registers ILocatorClient instances as
 * resolvers, and it is disposable.
 */
using com.belterel.dal.BelteRelDAL;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb.Manager;
using com.belterel.models;
using System;

namespace com.belterel
{
    /// <summary>
    /// Inherits IDisposable, so whoever holds an instance releases it with Dispose or a using
    /// block.
    /// </summary>
    public interface IDal : IDisposable
    {
        /// <summary>
        /// Exposes the current user in three forms: the entity, the name and the Guid.
        /// </summary>
        User CurrentUser { get; }
        string CurrentUserName { get; }
        Guid CurrentUserDsn { get; }

        BasicSetting CompanySettings { get; }

        /// <summary>
        /// Identifies the new user by login name alone, the same key that Init takes.
        /// </summary>
        void SetNewUser(string loginName);

        string DatabaseServer { get; }
        string DatabaseUser { get; }
        string DatabaseName { get; }
        string DatabasePassword { get; }

        /// <summary>
        /// Exposes a manager object from the FFDb Daos namespace alongside the per-entity DAOs.
        /// </summary>
        DataManager DataManager { get; }

        ISignatureDao Signature { get; }
        IAccountDao Account { get; }
        IAddressDao Address { get; }
        IAddressCharacteristicDao AddressCharacteristic { get; }
        IActivityDao Activity { get; }
        IActivityDetDao ActivityDet { get; }
        IActivityCharacteristicDao ActivityCharacteristic { get; }
        IActivityTypeDao ActivityType { get; }

        IBasicSettingDao BasicSettings { get; }

        IBlobDao Blob { get; }
        ICharacteristicDao Characteristic { get; }

        IContactTypeDao ContactType { get; }
        IContractDao Contract { get; }
        IContractDetDao ContractDet { get; }
        IContractCharacteristicDao ContractCharacteristic { get; }

        IAddressDetailsDao AddressDetails { get; }
        IAddressDetailsDetDao AddressDetailsDet { get; }

        IDocumentDao Document { get; }
        IDocumentDetDao DocumentDet { get; }
        IDocumentCharacteristicDao DocumentCharacteristic { get; }
        IEstateDao Estate { get; }
        IEstateDetDao EstateDet { get; }
        IEstateCharacteristicDao EstateCharacteristic { get; }

        IFieldTypeDao FieldType { get; }
        IFieldTypeOptionDao FieldTypeOption { get; }

        IIniDao Ini { get; }

        IHistoryDao History { get; }
        ITapiDao Tapi { get; }

        IInquiryDao Inquiry { get; }
        IInquiryCharacteristicDao InquiryCharacteristic { get; }
        IInquiryDetDao InquiryDet { get; }

        IProjectDao Project { get; }
        IProjectDetDao ProjectDet { get; }
        IProjectCharacteristicDao ProjectCharactaristic { get; }

        IPropertyAssistDao PropertyAssist { get; }
        IPropertyAssistDetDao PropertyAssistDet { get; }

        IUserDao Users { get; }
        IUserGroupDao UserGroup { get; }

        IMandantDao Mandant { get; }

        IExchangePostBoxConfigDao ExchangePostBoxConfig { get; }
        IExchangeSyncDao ExchangeSync { get; }
        IExchangePushDao ExchangePush { get; }
        IExchangeActivityTypesToSyncDao ExchangeActivityTypesToSync { get; }

        /// <summary>
        /// Runs raw SqlCommand objects for tables, plain execution, row updates and scalars, next
        /// to the typed DAOs.
        /// </summary>
        ISqlQuery Sql { get; }
        IOAuthDao OAuthDao { get; }
        IVersionDao VersionDao { get; }
        IBelteRelIdDao BelteRelId { get; }

        void Init(string loginName);

        /// <summary>
        /// The returned object is a separate IDal and is itself IDisposable. aclOff defaults to
        /// false.
        /// </summary>
        IDal CreateNewDalWithSameSettings(bool aclOff = false);

        /// <summary>
        /// DONT USE THIS METHOD, USE CreateNewDalWithSameSettings(bool aclOff = false)
        /// </summary>
        bool AclOff { get; set; }

        #region Consumer Locator

        /// <summary>
        /// Register the callbacks to enable this locator too retrieve the needed properties based on the request type
        /// </summary>
        void AddResolver(ILocatorClient client);

        /// <summary>
        /// Generic counterpart of AddResolver that names the interface type as a type argument
        /// alongside the client.
        /// </summary>
        void Add<InterfaceType>(ILocatorClient client);

        #endregion
    }
}
