/*
 * Detail-row access for table AKTENDET; everything else is inherited from GenericDetDao.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.models;

    class DocumentDetDao : GenericDetDao<DocumentDet>, IDocumentDetDao
    {
        internal DocumentDetDao()
        {
        }

        public override string TableName => "AKTENDET";
    }
}
