/*
 * Extends the generic basic-setting DAO with a call that returns the first record.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IBasicSettingDao : IGenericDao<BasicSetting>
    {
        BasicSetting GetFirst();
    }
}
