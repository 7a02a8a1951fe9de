using System;

namespace com.belterel.dal.Constants
{
    /// <summary>
    /// Activity tpye constants
    /// </summary>
    public static class ActivityTypeConstants
    {
        /// <summary>
        /// dsn of incoming mail activity
        /// </summary>
        public static readonly Guid IncomingMail = Guid.Parse("10502299-4606-1372-0011-00001B3B30F6");

        /// <summary>
        /// dsn of outgoing mail activity
        /// </summary>
        public static readonly Guid OutgoingMail = Guid.Parse("10502248-5317-7072-0011-00001B3B30F6");

        /// <summary>
        /// dsn of incoming mail archived activity
        /// </summary>
        public static readonly Guid IncomingMailArchived = Guid.Parse("0F2D00A2-12DA-4FD1-93D7-DE1FC5A950EE");

        /// <summary>
        /// dsn of outgoing mail archived activity
        /// </summary>
        public static readonly Guid OutgoingMailArchived = Guid.Parse("0670066C-770B-4D68-B63F-EB0DCE8875CD");
    }
}
