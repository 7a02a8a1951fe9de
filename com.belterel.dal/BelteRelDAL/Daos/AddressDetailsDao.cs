/*
 * Stores address detail records in the DETAILS table and keeps their two child sets in step:
 * characteristics and detail rows. Save writes the main row first, then syncs each child set only
 * if its lazy value was loaded. Delete removes the child rows before the main row. InitLazyFields
 * wires both child sets to load on demand by the record's DSN.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class AddressDetailsDao : GenericMainDao<Details>, IAddressDetailsDao
    {
        /// <summary>
        /// Both child daos are fetched through OnRequestDao on every access, with this dao passed
        /// in.
        /// </summary>
        private IAddressDetailsCharacteristicDao CharacteristicsDao => OnRequestDao<IAddressDetailsCharacteristicDao>(this);
        private IAddressDetailsDetDao AddressDetailsDetDao => OnRequestDao<IAddressDetailsDetDao>(this);
        internal AddressDetailsDao() { }

        #region Implementation of IBaseDao<out IMasterModel>
        public override string TableName => "DETAILS";
        #endregion

        public override Details Save(Details entity)
        {
            // The children are synced with the DSN of the entity returned here, so the base save
            // must come first.
            entity = base.Save(entity);
            if (entity == null)
                return entity;

            // A child set that was never loaded is skipped and keeps its stored rows.
            if (entity.Characteristics.IsValueCreated)
                CharacteristicsDao.SyncCharacteristics(entity.DSN, entity.Characteristics.Value);

            if (entity.Details.IsValueCreated)
            {
                // The detail rows get the parent DSN before they are synchronized.
                entity.Details.Value.SetMainTableDsn(entity.DSN);
                entity.Details.Value = AddressDetailsDetDao.SynchronizeAllDets(entity.Details.Value, true);
            }

            return entity;
        }

        public override void Delete(Details dataObject)
        {
            // Reading Details.Value here loads the rows if they are not loaded yet.
            AddressDetailsDetDao.Delete(dataObject.Details.Value);
            CharacteristicsDao.RemoveAllCharacteristics(dataObject.DSN);

            base.Delete(dataObject);
        }

        public List<Details> GetByAddressDsn(Guid dsn)
        {
            return GetByColumnValue("AD_DSN", dsn.ToString());
        }

        public List<Details> GetByAddressDsnAndName(Guid dsn, string name)
        {
            // The name is matched against the Oberbegriff column.
            var command = new SqlCommand("SELECT * FROM Details WHERE Oberbegriff = @Name AND ad_dsn = @DSN");
            command.Parameters.AddWithValue("Name", name);
            command.Parameters.AddWithValue("DSN", dsn.ToString());
            return GetByCommand(command);
        }

        protected override void InitLazyFields(Details dataObject)
        {
            dataObject.Details = new LazyProperty<DetailCollection<DetailsDet>>(() => AddressDetailsDetDao.GetAllDetailsById(dataObject.DSN));
            dataObject.Characteristics = new LazyCollection<Characteristic>(() => CharacteristicsDao.GetByEntityId(dataObject.DSN));
        }
    }
}
