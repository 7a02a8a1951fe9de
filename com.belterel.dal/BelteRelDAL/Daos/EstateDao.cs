/*
 * Data access for estates in table OBJ, extending the generic main DAO with two dependent sets:
 * detail rows and characteristics. Both sets are fetched lazily by the estate's DSN. Save writes
 * the estate first and then synchronises only the dependent sets that were loaded, so sets that
 * were never read are left untouched. Delete removes the estate, then its details, then its
 * characteristics. GetEstateAddress builds a display address from two specific detail fields.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;
using System.Linq;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class EstateDao : GenericMainDao<Estate>, IEstateDao
    {
        /// <summary>
        /// Resolved through OnRequestDao on each access rather than held in a field.
        /// </summary>
        private IEstateDetDao EstateDetailsDao { get { return OnRequestDao<IEstateDetDao>(this); } }
        private IEstateCharacteristicDao CharactersticsDao { get { return OnRequestDao<IEstateCharacteristicDao>(this); } }

        // For selektion view
        private Guid StreeFieldId = Guid.Parse("10009902-3704-1722-0028-00001B3B30F6");
        /// <summary>
        /// Field-type DSNs of the street and postal-code details that GetEstateAddress reads.
        /// </summary>
        private Guid PlzFieldId = Guid.Parse("10009967-3606-9922-0028-00001B3B30F6");

        internal EstateDao()
        {
        }

        public override string TableName
        {
            get { return "OBJ"; }
        }

        protected override void MapToDatabase(Estate dataObject)
        {
            // Archived estates are forced inactive before the base mapping writes the row.
            if (dataObject.IsArchived == 1)
                dataObject.IsActive = false;

            base.MapToDatabase(dataObject);

        }

        public string GetEstateAddress(Guid estateDsn)
        {
            string Address = "";

            try
            {
                // The result is the street alone, the postal code alone, or "street, postal code",
                // and an empty string when neither detail exists.
                var strDetail = EstateDetailsDao.GetByFieldAndDsn(estateDsn, StreeFieldId).FirstOrDefault();
                if (strDetail != null)
                {
                    Address = strDetail.Value;
                }

                // PLZ     
                var plzDetails = EstateDetailsDao.GetByFieldAndDsn(estateDsn, PlzFieldId).FirstOrDefault();
                if (plzDetails != null)
                {
                    if (!String.IsNullOrEmpty(Address))
                        Address += ", " + plzDetails.Value;
                    else
                        Address += plzDetails.Value;
                }
            }
            catch (Exception ex)
            {
                // Only the inner message is kept, so the original exception and its stack trace
                // are not attached.
                throw new Exception("Objektadresse konnte nicht ermittelt werden: " + Environment.NewLine + ex.Message
                    );
            }

            return Address;
        }

        public override Estate Save(Estate estate)
        {
            estate = base.Save(estate);

            // aenderungszeitpunkt von objekt nach dem speichern der details wird so vermieden.

            if (estate == null) return estate;

            // Link and Save the Characteristics
            if (estate.Characteristics.IsValueCreated)
                CharactersticsDao.SyncCharacteristics(estate.DSN, estate.Characteristics.Value);

            // Details receive the parent DSN before syncing, so the rows of a newly inserted
            // estate point to it.
            if (estate.Details.IsValueCreated)
            {
                estate.Details.Value.SetMainTableDsn(estate.DSN);
                estate.Details.Value = EstateDetailsDao.SynchronizeAllDets(estate.Details.Value, true);
            }

            return estate;
        }

        public override void Delete(Estate dataObject)
        {
            base.Delete(dataObject);
            // Reading Details.Value loads the details first if they were never accessed, so stored
            // details are deleted even when unread.
            EstateDetailsDao.Delete(dataObject.Details.Value);
            CharactersticsDao.RemoveAllCharacteristics(dataObject.DSN);
        }

        protected override void InitLazyFields(Estate dataObject)
        {
            dataObject.Details = new LazyProperty<DetailCollection<EstateDet>>(() => { return EstateDetailsDao.GetAllDetailsById(dataObject.DSN); });

            dataObject.Characteristics = new LazyCollection<Characteristic>(() => { return CharactersticsDao.GetByEntityId(dataObject.DSN); });
        }
    }
}
