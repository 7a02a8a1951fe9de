/*
 * Binds document characteristics to the AKTENMKM table; syncing, loading and removal used by
 * DocumentDao come from the generic characteristic base class.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class DocumentCharacteristicDao : GenericCharacteristicDao<Characteristic>, IDocumentCharacteristicDao
    {
        public override string TableName
        {
            get { return "AKTENMKM"; }
        }
    }
}
