/*
 * Declares Mandant access: initializing it, checking whether it is installed, fetching the entity,
 * looking up themes, entries and fields by key, and saving.
 */
using System.Collections.Generic;
using com.belterel.dal.BelteRelDAL.Base.Generic;
using com.belterel.models;

namespace com.belterel.dal.BelteRelDAL.Base
{
    public interface IMandantDao : ILocatorClient
    {
        Mandant Initalize();
        bool IsInstalled();
        Mandant Entity();
        string getTheme(string key);
        string getEntry(string themeKey, string entryKey);
        IEnumerable<string> getEntries(string themeKey);
        string getField(string themeKey, string fieldKey);
        IEnumerable<string> getFields(string themeKey);
        /// <summary>
        /// Takes a field key and an entry key but no theme key, unlike getEntry and getField.
        /// </summary>
        string getFieldValue(string fieldKey, string EntryKey);
        void Save();
    }
}
