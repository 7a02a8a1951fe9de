using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Base
{
    /// <summary>
    /// Each SeekNextKennungXxx works on one fixed column. The generic overload instead takes any
    /// DAO through the non-generic IBaseDao, whose TableName names the table, and restricts Model
    /// to IPrimaryKey. This type is not a generic DAO. It has no entity of its own, only
    /// ILocatorClient, so it can be registered with IDal.
    /// </summary>
    public interface IBelteRelIdDao : ILocatorClient
    {
        /// <summary>
        /// Finds the next (max) value of the _ZAEHLER/_Z_NUMMER columns of the specified table, pattern is: TABELLE.YYMM.00000 (TABELLE max 3 chars)
        /// </summary>
        string SeekNextKennung(string table, string pattern);

        /// <summary>
        /// Finds the next (max) value of the AD_Z_NUMMER column
        /// </summary>
        string SeekNextKennungAd(string pattern);

        /// <summary>
        /// Finds the next (max) value of the ANF_Z_NUMMER column
        /// </summary>
        string SeekNextKennungAnf(string pattern);

        /// <summary>
        /// Finds the next (max) value of the AKT_Z_NUMMER column
        /// </summary>
        string SeekNextKennungAkt(string pattern);

        /// <summary>
        /// Finds the next (max) value of the OBJ_Z_NUMMER column
        /// </summary>
        string SeekNextKennungObj(string pattern);

        /// <summary>
        /// Finds the next (max) value of the CON_Z_NUMMER column
        /// </summary>
        string SeekNextKennungCon(string pattern);

        /// <summary>
        /// Finds the next (max) value of the DOC_Z_NUMMER column
        /// </summary>
        /// <param name="pattern">the pattern {EART}{DOC.YYMM}{00000}</param>
        /// <returns></returns>
        string SeekNextKennungDoc(string pattern);

        /// <summary>
        /// Finds the next (max) value of the PRJ_NUMMER column
        /// </summary>
        string SeekNextKennungPrj(string pattern);

        /// <summary>
        /// Finds the next (max) value of the passed column
        /// </summary>
        string SeekNextKennung<Model>(IBaseDao dao) where Model : models.IPrimaryKey;

    }
}
