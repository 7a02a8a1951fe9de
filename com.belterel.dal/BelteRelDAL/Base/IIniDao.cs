/*
 * Declares reading and writing of settings keyed by IniType and user Guid, either as preference
 * keys or as section-and-key entries. Each call takes a default string, and the setters return a
 * bool.
 */
using com.belterel.models;
using com.belterel.models.Enums;
using System;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IIniDao
    {
        string GetPreferenceValue(IniType type, string key, Guid userDSN, string sDefault = "");

        bool SetPreferenceValue(IniType type, string key, Guid userDSN, string value, string sDefault = "");

        string GetIniValue(IniType type, string section, string key, Guid userDSN, string sDefault = "");

        bool SetIniValue(IniType type, string section, string key, Guid userDSN, string value, string sDefault = "");
    }
}
