/*
 * Extends no generic DAO. It declares saving an address, looking addresses up by phone number, and
 * deleting all entries for one address or for several.
 */
using com.belterel.models;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface ITapiDao
    {
        void Save(Address entity);
        List<Address> GetByPhoneNumber(string number, bool like = false);
        void DeleteAllFor(Address address);
        void DeleteAllFor(List<Address> addresses);
    }
}
