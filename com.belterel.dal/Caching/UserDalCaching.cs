/*
 * Maps users to their IDal instances in one process-wide dictionary, with each read and write
 * under a single lock so concurrent callers see a consistent map.
 */
using System.Collections.Generic;
using System.Linq;
using com.belterel.models;

namespace com.belterel.dal.Caching {
    public static class UserDalCaching {
        private static readonly object _dicLock = new object();
        private static Dictionary<User, IDal> dalMapping = new Dictionary<User, IDal>();

        /// <summary>
        /// Get 
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static IDal Get(User user) {
            if (user == null) return null;
            return Get(user.LoginName);
        }

        /// <summary>
        /// Get
        /// </summary>
        /// <param name="loginName"></param>
        /// <returns></returns>
        public static IDal Get(string loginName) {
            lock(_dicLock) {
                // Scans all entries, matching login names case-insensitively; with no match, the
                // default pair's Value is null. When two entries share a login name, the first one
                // enumerated wins.
                return dalMapping.FirstOrDefault(s => string.Equals(s.Key.LoginName, loginName, System.StringComparison.InvariantCultureIgnoreCase)).Value;
            }
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="user"></param>
        /// <param name="dal"></param>
        public static void Add(User user, IDal dal) {
            lock(_dicLock) {
                // Dictionary.Add throws ArgumentException for a key the dictionary already holds.
                dalMapping.Add(user, dal);
            }
        }
    }
}
