/*
 * Persists address records together with their dependent data. Save writes the address through the
 * base class first and then cascades, using the returned DSN, to phone data, characteristics, the
 * contact type, detail rows and the contact picture. Only lazy parts that were actually loaded are
 * written, so parts nobody read stay as stored. Delete removes the address row and then its
 * dependents. InitLazyFields wires each lazy member to a loader on the matching DAO, and those
 * DAOs are looked up through OnRequestDao each time they are used.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    #region

    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.dal.BelteRelDAL.Daos.Generics;
    using com.belterel.models;
    using com.belterel.models.Enums;
    using com.belterel.models.Helper;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    #endregion

    class AddressDao : GenericMainDao<Address>, IAddressDao
    {
        #region Properties

        /// <summary>
        /// Looked up on every access and may be null, which the list getters allow for with a
        /// null-conditional read.
        /// </summary>
        BasicSetting CompanySettings => OnRequestCompanySettings(this);

        IContactTypeDao ContactTypeDao => OnRequestDao<IContactTypeDao>(this);
        IAddressDetailsDao AddressDetailsDao => OnRequestDao<IAddressDetailsDao>(this);
        IAddressCharacteristicDao CharacteristicsDao => OnRequestDao<IAddressCharacteristicDao>(this);
        IBlobDao BlobDao => OnRequestDao<IBlobDao>(this);
        ITapiDao TapiDao => OnRequestDao<ITapiDao>(this);

         /// <summary>
         /// Filled on the first call of GetTitelList or GetSalutationList and reused afterwards, so
         /// later changes to the company settings do not reach an already built list.
         /// </summary>
         TitelList _titleList;
         SalutationList _salutationlist;

        #endregion

        #region Constructors

        internal AddressDao()
        {
        }

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public override string TableName => "AD";

        #endregion

        #region Public Methods & Operators

        /// <summary>
        ///     Speichern der AD, inkl. ihrer abhängigen Objekte: Charakteristiken, Alle APs und bildschirm
        ///     auswahl der Ap und Bildschirmausgabe
        /// </summary>
        public override Address Save(Address address)
        {
            // The base save has to come first because it yields the DSN that every dependent
            // record below is linked to; a null result ends the method before anything else is
            // written.
            address = base.Save(address);
            if (address == null)
            {
                return address;
            }
            // Phone data is written on every save, unlike the lazy parts below, which are written
            // only when they were loaded.
            TapiDao.Save(address);

            // Testing IsValueCreated avoids touching Value, which would load the characteristics
            // from the database only to write them back unchanged.
            if (address.Characteristics.IsValueCreated)
            {
                CharacteristicsDao.SyncCharacteristics(address.DSN, address.Characteristics.Value);
            }

            if (address.ContactType.IsValueCreated)
            {
                // The address DSN is copied onto the contact type before saving so that a newly
                // created record is linked to this address.
                address.ContactType.Value.AdDsn = address.DSN;
                ContactTypeDao.Save(address.ContactType.Value);
            }

            if (address.AddressDetails.IsValueCreated)
            {
                foreach (var addressesDetail in address.AddressDetails.Value)
                {
                    addressesDetail.AdressDsn = address.DSN;
                    AddressDetailsDao.Save(addressesDetail);
                }
            }

            // A loaded picture that is null means the picture was removed, so every blob stored
            // under this table name and address DSN is deleted; otherwise the blob is linked to
            // the address and saved.
            if (address.ContactPicture.IsValueCreated)
            {
                if (address.ContactPicture.Value == null)
                {
                    BlobDao.DeleteByLinkTableAndLinkDsn(TableName, address.DSN);
                }
                else
                {
                    address.ContactPicture.Value.LinkDsn = address.DSN;
                    address.ContactPicture.Value.LinkTable = TableName;
                    BlobDao.Save(address.ContactPicture.Value);
                }
            }

            return address;
        }

        public override void Delete(Address dataObject)
        {
            base.Delete(dataObject);
            CharacteristicsDao.RemoveAllCharacteristics(dataObject.DSN);
            // Reading Value here loads the detail rows if they were not loaded yet, so the rows
            // that get deleted are the ones currently stored.
            AddressDetailsDao.Delete(dataObject.AddressDetails.Value);

            // A picture whose DSN is still the default was never stored, so there is no row to
            // delete.
            if (dataObject.ContactPicture.Value != null && dataObject.ContactPicture.Value.DSN != default)
            {
                BlobDao.Delete(dataObject.ContactPicture.Value);
            }

            // The contact type loader goes through ContactTypeDao, whose GetByCommand returns a
            // placeholder object when no row exists; a DSN still at its default marks such a
            // record, which is skipped.
            if (dataObject.ContactType.Value.DSN != default)
            {
                ContactTypeDao.Delete(dataObject.ContactType.Value);
            }
        }

        #endregion

        #region Methods

        public SalutationList GetSalutationList()
        {
            if (_salutationlist == null)
            {
                _salutationlist = new SalutationList(CompanySettings?.Salutation);
            }

            return _salutationlist;
        }

        public TitelList GetTitelList()
        {
            if (_titleList == null)
            {
                _titleList = new TitelList(CompanySettings?.Title);
            }

            return _titleList;
        }

        public ContactType GetContactType(Address entity)
        {
            return ContactTypeDao.GetByAddressDsn(entity.DSN);
        }

        public List<Address> GetByPhoneNumber(string number, bool like = false)
        {
            return TapiDao.GetByPhoneNumber(number, like);
        }

        protected override void InitLazyFields(Address dataObject)
        {
            dataObject.Characteristics = new LazyCollection<Characteristic>(() => CharacteristicsDao.GetByEntityId(dataObject.DSN));
            dataObject.ContactType = new LazyProperty<ContactType>(() => GetContactType(dataObject));
            dataObject.AddressDetails = new LazyCollection<Details>(() => AddressDetailsDao.GetByAddressDsn(dataObject.DSN));
            // The picture is the first blob linked to this DSN whose LinkTable equals "AD",
            // ignoring case; blobs from other tables that share the DSN are ignored.
            dataObject.ContactPicture = new LazyProperty<Blob>(() => BlobDao.GetBlobsByLinkDsn(dataObject.DSN).FirstOrDefault(b => string.Equals(b.LinkTable, TableName, System.StringComparison.OrdinalIgnoreCase)));
        }

        #endregion
    }
}
