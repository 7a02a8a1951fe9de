/*
 * Formats a sync user as a bracketed prefix of their username and account, separated by a slash.
 */
using com.belterel.mobilesync.artifacts.Models;

namespace com.belterel.mobilesync
{
  public static class Helper
  {
    public static string FormatUserPrefix(SyncUser user)
    {
      // A null user throws here, while a null member just renders as empty text.
      return $"[{user.Username}/{user.BaikalAccount}]";
    }
  }
}
