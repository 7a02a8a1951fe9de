/*
 * Extends the generic signature DAO with lookup of the signature for an account Guid or for an
 * email.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface ISignatureDao : IGenericDao<Signature>
    {
        Signature GetByAccountDsn(Guid accountDSN);

        Signature GetByEmail(string email);
    }
}
