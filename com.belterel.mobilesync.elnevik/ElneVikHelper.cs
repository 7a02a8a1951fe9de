using com.belterel.models;
using System;
using System.Collections.Generic;

namespace com.belterel.mobilesync.elnevik
{
	public class ElneVikHelper
	{
		public static string GetSyncMkmDsnList(User u, bool forActivities)
		{
			string strs = "";
			if (!forActivities)
			{
				if (u.OutlookContactCharacteristicDsnList.Count == 0)
				{
					throw new Exception("Für den Benutzer wurden keine Synchronisationsmerkmale hinterlegt.");
				}
				foreach (Guid outlookContactCharacteristicDsnList in u.OutlookContactCharacteristicDsnList)
				{
					strs = string.Concat(strs, "'", outlookContactCharacteristicDsnList.ToString(), "',");
				}
				if (strs.Length > 0)
				{
					strs = strs.Substring(0, strs.Length - 1);
				}
			}
			else
			{
				if (u.ToDoListCharacteristicDsnList.Count == 0)
				{
					throw new Exception("Für den Benutzer wurden keine Wiedervorlagenmerkmale hinterlegt.");
				}
				foreach (Guid toDoListCharacteristicDsnList in u.ToDoListCharacteristicDsnList)
				{
					strs = string.Concat(strs, "'", toDoListCharacteristicDsnList.ToString(), "',");
				}
				if (strs.Length > 0)
				{
					strs = strs.Substring(0, strs.Length - 1);
				}
			}
			return strs;
		}

		public static string GetAclSql(User u, List<UserGroup> groups, string strTable, bool write)
		{
			string strs = string.Concat(" (", strTable, ".ACL LIKE '%U{", u.DSN.ToString(), "}");
			if (write)
			{
				strs = string.Concat(strs, "X");
			}
			strs = string.Concat(new string[] { strs, "%' OR ", strTable, ".ACL IS Null " });
			if (!write)
			{
				strs = string.Concat(new string[] { strs, "OR ", strTable, ".ACL LIKE '%G{1}R%' " });
			}
			foreach (UserGroup group in groups)
			{
				strs = string.Concat(new string[] { strs, " OR ", strTable, ".ACL LIKE '%G{", group.DSN.ToString(), "}" });
				if (write)
				{
					strs = string.Concat(strs, "X");
				}
				strs = string.Concat(strs, "%' ");
			}
			strs = string.Concat(strs, ") ");
			return strs;
		}
	}
}
