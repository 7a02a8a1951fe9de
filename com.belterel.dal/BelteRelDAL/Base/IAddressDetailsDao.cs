/*
 * Declares reads of the detail records that belong to one address, either all of them or only
 * those with a given name.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IAddressDetailsDao : IGenericDao<Details>
    {
        List<Details> GetByAddressDsn(Guid dsn);

        List<Details> GetByAddressDsnAndName(Guid dsn, string name);
    }
}
