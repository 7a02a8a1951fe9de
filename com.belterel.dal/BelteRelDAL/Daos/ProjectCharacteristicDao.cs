/*
 * Binds project characteristics to the PROJEKTEMKM table; every other behavior is inherited from
 * the generic characteristic base class it extends.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class ProjectCharacteristicDao : GenericCharacteristicDao<Characteristic>, IProjectCharacteristicDao
    {
        public override string TableName
        {
            get { return "PROJEKTEMKM"; }
        }
    }
}
