using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    /// <summary>
    ///     Data Access Object for the data object EstateCharasteristics (OBJMKM) that implements the specific actions for the
    ///     EstateCharasteristics. Known by interface IEstateCharacteristicDao. The constructor is restricted internal.
    ///     Only factory classes from the
    ///     same project can create objects through constructors of this class. External Projects uses the
    ///     IDaoAccess to obtain an instance of this class for database access, because
    ///     the factory method is public.
    /// </summary>
    internal class EstateCharacteristicDao : GenericCharacteristicDao<Characteristic>, IEstateCharacteristicDao
    {
        /// <summary>
        /// Kept internal so instances are created only inside this assembly, never directly by
        /// outside callers.
        /// </summary>
        internal EstateCharacteristicDao()
        {
            // Restricted to internal for initialize for own usage only.
        }

        public override string TableName
        {
            // Estate characteristics are stored in table OBJMKM.
            get { return "OBJMKM"; }
        }
    }
}
