/*
 * Binds address characteristics to the ADMKM table; every other behavior is inherited from the
 * generic characteristic base class.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class AddressCharacteristicDao : GenericCharacteristicDao<Characteristic>, IAddressCharacteristicDao
    {
        public override string TableName
        {
            get { return "ADMKM"; }
        }
    }
}
