/*
 * Formats a double with a caller-given format string, or with the default ToString when the string
 * is empty.
 */
using com.belterel.dal.BelteRelDAL.Daos.FFDb;

namespace com.belterel.dal.BelteRelDAL.Extensions
{
	public static class DoubleExtension
	{
		public static string ToFormattedString(this double dbl, string strBelteRelFormatting = "")
		{
			if (strBelteRelFormatting != string.Empty)
			{
                return dbl.ToString(strBelteRelFormatting);
			}
			return dbl.ToString();
		}
	}
}
