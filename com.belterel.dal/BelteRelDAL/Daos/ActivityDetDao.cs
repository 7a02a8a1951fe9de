/*
 * Binds the generic detail data access to the AKTDET table, where activity detail rows are stored.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos {
    internal class ActivityDetDao : GenericDetDao<ActivityDet>, IActivityDetDao {

        internal ActivityDetDao() {
        }

        public override string TableName {
            get { return "AKTDET"; }
        }
    }
}
