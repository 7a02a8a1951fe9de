/*
 * Detail-row access for table VERTRÄGEDET; all behaviour is inherited from GenericDetDao, and only
 * the table name is set here.
 */
namespace com.belterel.dal.BelteRelDAL.Daos
{
    using com.belterel.dal.BelteRelDAL.Base;
    using com.belterel.models;

    class ContractDetDao : GenericDetDao<ContractDet>, IContractDetDao
    {
        #region Constructors

        internal ContractDetDao()
        {
        }

        public override string TableName => "VERTRÄGEDET";

        #endregion
    }
}
