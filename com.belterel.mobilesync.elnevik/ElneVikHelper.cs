/*
 * Builds SQL fragments from a user's settings: a quoted, comma-separated list of characteristic
 * ids for an MKM filter, and an ACL condition over a table's ACL column.
 */
using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.mobilesync.elnevik
{
	public class ElneVikHelper
	{
		public static string GetSyncMkmDsnList(User u, bool forActivities)
		{
			string mkmDsnList = "";
			// Contacts use the Outlook contact characteristics and activities the to-do list ones;
			// an empty list throws instead of producing an empty IN().
			if (!forActivities)
			{
				if (u.OutlookContactCharacteristicDsnList.Count == 0)
				{
					throw new Exception("Für den Benutzer wurden keine Synchronisationsmerkmale hinterlegt.");
				}
				foreach (Guid characteristicDsn in u.OutlookContactCharacteristicDsnList)
				{
					// With two ids a and b this gives 'a','b', after the trailing comma is cut off
					// below.
					mkmDsnList += "'" + characteristicDsn.ToString() + "',";
				}
				if (mkmDsnList.Length > 0)
				{
					mkmDsnList = mkmDsnList.Substring(0, mkmDsnList.Length - 1);
				}
			}
			else
			{
				if (u.ToDoListCharacteristicDsnList.Count == 0)
				{
					throw new Exception("Für den Benutzer wurden keine Wiedervorlagenmerkmale hinterlegt.");
				}
				foreach (Guid characteristicDsn in u.ToDoListCharacteristicDsnList)
				{
					mkmDsnList += "'" + characteristicDsn.ToString() + "',";
				}
				if (mkmDsnList.Length > 0)
				{
					mkmDsnList = mkmDsnList.Substring(0, mkmDsnList.Length - 1);
				}
			}
			return mkmDsnList;
		}

		public static string GetAclSql(User u, List<UserGroup> groups, string strTable, bool write)
		{
			// Matches the user's DSN in braces after U, followed by X when write access is
			// requested; a null ACL also passes.
			string aclSql = " (" + strTable + ".ACL LIKE '%U{" + u.DSN.ToString() + "}";
			if (write)
			{
				aclSql += "X";
			}
			aclSql += "%' OR " + strTable + ".ACL IS Null ";
			if (!write)
			{
				// Read access additionally accepts the literal entry G{1}R.
				aclSql += "OR " + strTable + ".ACL LIKE '%G{1}R%' ";
			}
			foreach (UserGroup group in groups)
			{
				// Each group adds the same pattern with G, followed by X for write access; an
				// empty group list adds nothing.
				aclSql += " OR " + strTable + ".ACL LIKE '%G{" + group.DSN.ToString() + "}";
				if (write)
				{
					aclSql += "X";
				}
				aclSql += "%' ";
			}
			aclSql += ") ";
			return aclSql;
		}
	}
}
