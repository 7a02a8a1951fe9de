/*
 * Binds the generic characteristic data access to the AKTMKM table, where the characteristic rows
 * of activities are read and written.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos {
    internal class ActivityCharacteristicDao : GenericCharacteristicDao<Characteristic>, IActivityCharacteristicDao {
        internal ActivityCharacteristicDao() {
        }

        public override string TableName {
            get { return "AKTMKM"; }
        }
    }
}
