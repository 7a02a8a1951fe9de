/*
 * Fills the {{dateStart}} and {{dateEnd}} placeholders of a query string with timestamps, choosing
 * the range by whether the user has synced before.
 */
using com.belterel.mobilesync.artifacts;
using com.belterel.mobilesync.artifacts.Models;
using System;

namespace com.belterel.mobilesync.elnevik
{
	public static class ElneVikExtensions
	{
		public static string ReplaceToODBCDefaultFormat(this string s, DateTime dtStart, DateTime dtEnd, SyncUser syncUser)
		{
			DateTime? lastChange = syncUser.LastChange;
			// A missing LastChange, or one equal to Misc.SystemDateTimeMinValue, counts as a first
			// sync and uses dtStart to dtEnd; otherwise the range runs from LastChange in local
			// time to the current time.
			bool isFirstSync = !lastChange.HasValue || lastChange.Value == Misc.SystemDateTimeMinValue;
			DateTime start;
			if (!isFirstSync)
			{
				start = lastChange.Value.ToLocalTime();
			}
			else
			{
				start = dtStart;
			}
			return s.Replace("{{dateStart}}", ElneVikExtensions.ReplaceToODBCDefaultFormat(start)).Replace("{{dateEnd}}", ElneVikExtensions.ReplaceToODBCDefaultFormat(isFirstSync ? dtEnd : DateTime.Now));
		}

		public static string ReplaceToODBCDefaultFormat(DateTime dt)
		{
			// Four-digit year, 24-hour clock and three millisecond digits; in a custom format
			// string the colon takes the current culture's time separator.
			return dt.ToString("yyyy-MM-dd HH:mm:ss.fff");
		}
	}
}
