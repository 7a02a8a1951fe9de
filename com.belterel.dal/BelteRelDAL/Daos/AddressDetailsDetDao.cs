/*
 * Maps detail rows to the DETAILSDET table. All data access comes from GenericDetDao; this class
 * only supplies the table name.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Daos.Generics;
using com.belterel.models;
using System.Data.SqlClient;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class AddressDetailsDetDao : GenericDetDao<DetailsDet>, IAddressDetailsDetDao
    {
        internal AddressDetailsDetDao() { }

        #region Implementation of IBaseDao<out IMasterModel>
        public override string TableName => "DETAILSDET";
        #endregion
    }
}
