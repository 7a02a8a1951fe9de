using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.artifacts.Models;
using System;

namespace com.belterel.mobilesync.elnevik
{
	public static class ElneVikExtensions
	{
		public static string ReplaceToODBCDefaultFormat(this string s, DateTime dtStart, DateTime dtEnd, SyncUser syncUser)
		{
			bool flag;
			DateTime? nullable = syncUser.LastChange;
			DateTime systemDateTimeMinValue = Misc.SystemDateTimeMinValue;
			flag = nullable.HasValue ? nullable.HasValue && nullable.GetValueOrDefault() == systemDateTimeMinValue : true;
			string str = s;
			string str1 = "{{dateStart}}";
			DateTime value;
			if (!flag)
			{
				nullable = syncUser.LastChange;
				systemDateTimeMinValue = nullable.Value;
				value = systemDateTimeMinValue.ToLocalTime();
			}
			else
			{
				value = dtStart;
			}
			return str.Replace(str1, ElneVikExtensions.ReplaceToODBCDefaultFormat(value)).Replace("{{dateEnd}}", ElneVikExtensions.ReplaceToODBCDefaultFormat((flag ? dtEnd : DateTime.Now)));
		}

		public static string ReplaceToODBCDefaultFormat(DateTime dt)
		{
			return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
		}
	}
}
