/*
 * Points GenericCharacteristicDao<Characteristic> at the DETAILSMKM table and offers it as
 * IAddressDetailsCharacteristicDao; the constructor adds nothing to base construction.
 */
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.dal.BelteRelDAL.Daos.FFDb;
using System.Data.Common;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Daos
{
    internal class DetailsCharacteristicDao : GenericCharacteristicDao<Characteristic>, IAddressDetailsCharacteristicDao
    {
        internal DetailsCharacteristicDao()
        {

        }

        public override string TableName => "DETAILSMKM";


    }
}
