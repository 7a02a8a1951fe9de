/*
 * Shortcuts for reading a user's combobox value of ini type ffw through IIniDao.GetIniValue, with
 * an optional fallback value. The overloads without a default pass null, and the Mandant variants
 * fix the key to "MANDANT".
 */
using System;
using System.Data.SqlClient;
using com.belterel.dal.BelteRelDAL.Base;
using com.belterel.models.Enums;

namespace com.belterel.dal.BelteRelDAL.Extensions
{

	public static class IniExtensions
	{

		public static string ComboboxValue(this IIniDao iniDao, string key, string combobox, Guid userId)
		{
			return ComboboxValue(iniDao, key, combobox, userId, null);
		}


		public static string ComboboxValue(this IIniDao iniDao, string key, string combobox, Guid userId, string @default)
		{
			return iniDao.GetIniValue(IniType.ffw, key, combobox, userId, @default);
		}

		public static string MandantComboboxValue(this IIniDao iniDao, string combobox, Guid userId)
		{
			return MandantComboboxValue(iniDao, combobox, userId, null);
		}



		public static string MandantComboboxValue(this IIniDao iniDao, string combobox, Guid userId, string @default)
		{
			return ComboboxValue(iniDao, "MANDANT", combobox, userId, @default);
		}

	}
}
