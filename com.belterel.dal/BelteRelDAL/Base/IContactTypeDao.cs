/*
 * Extends the generic contact type DAO with lookup of the contact type belonging to an address
 * Guid.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IContactTypeDao : IGenericDao<ContactType>
    {
        ContactType GetByAddressDsn(Guid addressDsn);
    }
}
