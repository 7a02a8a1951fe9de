/*
 * Persists inquiries in the ANF table and keeps their characteristic links and detail rows in step
 * with them, through DAOs obtained from OnRequestDao.
 */
#region Including

using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;
using com.belterel.utils;

#endregion Including

namespace com.belterel.dal.BelteRelDAL.Daos
{
	internal class InquiryDao : GenericMainDao<Inquiry>, IInquiryDao
	{
		private IInquiryCharacteristicDao CharacteristicsDao => OnRequestDao<IInquiryCharacteristicDao>(this);

		private IInquiryDetDao InquiryDetDao => OnRequestDao<IInquiryDetDao>(this);

		internal InquiryDao()
		{
		}

		public override string TableName
		{
			get { return "ANF"; }
		}

		protected override void MapToDatabase(Inquiry dataObject)
		{
			// An archived inquiry is always written as inactive.
			if (dataObject.IsArchived)
			{
				dataObject.IsActive = false;
			}
			base.MapToDatabase(dataObject);
		}

		public override Inquiry Save(Inquiry entity)
		{
			entity = base.Save(entity);

			if (entity == null) return null;

			//	character sync
			if (entity.Characteristics.IsValueCreated)
			{
				// Runs only when the lazy value was created, so an inquiry whose characteristics
				// were never read keeps its stored links.
				CharacteristicsDao.SyncCharacteristics(entity.DSN, entity.Characteristics.Value);
			}
			//	detail sync
			if (entity.Details.IsValueCreated)
			{
				// Details get the inquiry's DSN before syncing, and the synced collection then
				// replaces the lazy value.
				entity.Details.Value.SetMainTableDsn(entity.DSN);
				entity.Details.Value = InquiryDetDao.SynchronizeAllDets(entity.Details.Value, true);
			}
			return entity;
		}

		public override void Delete(Inquiry dataObject)
		{
			base.Delete(dataObject);
			CharacteristicsDao.RemoveAllCharacteristics(dataObject.DSN);
			// Reading Details.Value here loads the details if they were not loaded yet.
			InquiryDetDao.Delete(dataObject.Details.Value);
		}

		protected override void InitLazyFields(Inquiry dataObject)
		{
			dataObject.Details = new LazyProperty<DetailCollection<InquiryDet>>(() => InquiryDetDao.GetAllDetailsById(dataObject.DSN));
			dataObject.Characteristics = new LazyCollection<Characteristic>(() => CharacteristicsDao.GetByEntityId(dataObject.DSN));
		}
	}
}
