/*
 * Maps each IDal to one SyncDal, building it on first request and reusing it until ClearByDal
 * drops the entry. All dictionary access goes through one lock, so concurrent callers for the same
 * IDal get the same instance.
 */
using System;
using System.Collections.Generic;
using com.belterel.mobilesync.elnevik.Daos;

namespace com.belterel.mobilesync.elnevik
{
    public static class SyncDalCache
    {
        /// <summary>
        /// Entries stay until ClearByDal removes them; nothing else evicts them.
        /// </summary>
        private static Dictionary<IDal, SyncDal> syncDalCache = new Dictionary<IDal, SyncDal>();
        private static readonly object _lock = new object();

        public static SyncDal Get(IDal currentUserDal)
        {
            var dal = TryGetValue(currentUserDal);
            if (dal != null)
            {
                return dal;
            }
            // Checking again under the lock keeps two threads that both missed from each calling
            // Add, which throws on a duplicate key.
            lock (_lock)
            {
                // C# locks are reentrant, so TryGetValue taking _lock again here does not
                // deadlock.
                dal = TryGetValue(currentUserDal);
                if (dal != null)
                {
                    return dal;
                }
                if (currentUserDal == null)
                {
                    throw new ArgumentNullException("currentUserDal");
                }
                dal = new SyncDal(currentUserDal);
                syncDalCache.Add(currentUserDal, dal);
                return dal;
            }
        }

        private static SyncDal TryGetValue(IDal currentUserDal)
        {
            SyncDal dal;
            lock (_lock)
            if (syncDalCache.ContainsKey(currentUserDal) && syncDalCache.TryGetValue(currentUserDal, out dal))
                return dal;
            return null;
        }

        public static void ClearByDal(IDal currentUserDal)
        {
            lock (_lock)
            {
                // A missing key is ignored, so clearing twice does nothing extra.
                if (syncDalCache.ContainsKey(currentUserDal))
                {
                    syncDalCache.Remove(currentUserDal);
                }
            }
        }
    }

    public static class SyncDalCacheExtensions
    {
        /// <summary>
        /// Lets callers write dal.MobileSyncDao() to reach the cached SyncDal.
        /// </summary>
        public static SyncDal MobileSyncDao(this IDal currentUserDal)
        {
            return SyncDalCache.Get(currentUserDal);
        }
    }
}
