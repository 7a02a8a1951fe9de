/*
 * Applies the generic characteristic link handling to inquiries, storing the links in the ANFMKM
 * table.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
	internal class InquiryCharacteristicDao : GenericCharacteristicDao<Characteristic>, IInquiryCharacteristicDao
	{
		internal InquiryCharacteristicDao()
		{
		}

		public override string TableName
		{
			get { return "ANFMKM"; }
		}
	}
}
