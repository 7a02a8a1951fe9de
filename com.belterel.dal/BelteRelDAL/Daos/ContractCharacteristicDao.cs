/*
 * Binds the shared characteristic data access of GenericCharacteristicDao<Characteristic> to the
 * VERTRÄGEMKM table and exposes it as IContractCharacteristicDao.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using System.Data.Common;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class ContractCharacteristicDao : GenericCharacteristicDao<Characteristic>, IContractCharacteristicDao
    {          
        public override string TableName => "VERTRÄGEMKM";
    }
}
