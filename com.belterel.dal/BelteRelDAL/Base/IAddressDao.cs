/*
 * Declares address access. It offers the salutation and title lists, the contact type of one
 * address, and lookup of addresses by phone number, with an optional like flag.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using com.belterel.models.Helper;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IAddressDao : IGenericDao<Address>
    {
        SalutationList GetSalutationList();

        TitelList GetTitelList();

        ContactType GetContactType(Address entity);
        List<Address> GetByPhoneNumber(string number, bool like = false);
    }
}
