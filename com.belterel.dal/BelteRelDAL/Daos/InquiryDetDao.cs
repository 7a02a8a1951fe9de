/*
 * Creates and stores inquiry detail rows in ANFDET, seeding each new detail from its field type.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL.Daos
{
	internal class InquiryDetDao : GenericDetDao<InquiryDet>, IInquiryDetDao
	{
		private IFieldTypeDao FieldTypeDao => this.OnRequestDao<IFieldTypeDao>(this);

		internal InquiryDetDao()
		{
		}

		public override string TableName
		{
			get { return "ANFDET"; }
		}

		public override InquiryDet NewEntity(Guid fieldTypeDsn, Guid mainTableDsn)
		{
			var newDetail = base.NewEntity(fieldTypeDsn, mainTableDsn);
			var fieldType = FieldTypeDao.GetById(fieldTypeDsn);
			if (fieldType != null)
			{
				newDetail.IsMandatoryField = fieldType.IsMandatoryField;
				// A field type weighting of 3 gives the new detail a weighting of 4; an unknown
				// field type keeps the base values.
				newDetail.Weighting = fieldType.Weighting + 1;
			}
			return newDetail;
		}
	}
}
