/*
 * Declares characteristic lookups: the one tied to a user login name and one found by name. It
 * also lists every user characteristic and the characteristics that apply to activities.
 */
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;
using System.Collections.Generic;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface ICharacteristicDao : IGenericDao<Characteristic>
    {
        Characteristic GetCharacteristicByUserLoginName(string userLoginName);

        Characteristic GetByName(string name);

        List<Characteristic> GetAllUserCharacteristics();

        List<Characteristic> GetAllCharacteristicsForActivity();
    }
}
