/*
 * Process-wide caches held in static concurrent dictionaries: users, user groups and activity
 * types keyed by a database string, and activities keyed by SyncUser. Each GetOrAdd method returns
 * the cached list when present and otherwise gets one from the supplied function. In the
 * per-database methods that function runs before the insert, so concurrent callers may each run it
 * while only one list is kept. User activities load inside one lock shared by all users, with a
 * second lookup inside it. RemoveByDatabase, RemoveByUser and ClearAll drop entries, so the next
 * call loads again.
 */
using com.belterel.mobilesync.artifacts.Models;
using com.belterel.models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace com.belterel.mobilesync.elnevik
{
	public static class ElneVikCaching
	{
		private static ConcurrentDictionary<string, List<User>> userCache;

		private static ConcurrentDictionary<string, List<UserGroup>> userGroupCache;

		private static ConcurrentDictionary<SyncUser, List<Activity>> userActivityCache;

		private static ConcurrentDictionary<string, List<ActivityType>> activityTypes;

		/// <summary>
		/// One lock object per SyncUser; GetOrAddUserActivities adds it, RemoveByUser and ClearAll
		/// remove it.
		/// </summary>
		private static ConcurrentDictionary<SyncUser, object> _dirtyLocks;

		static ElneVikCaching()
		{
			ElneVikCaching.userCache = new ConcurrentDictionary<string, List<User>>();
			ElneVikCaching.userGroupCache = new ConcurrentDictionary<string, List<UserGroup>>();
			ElneVikCaching.userActivityCache = new ConcurrentDictionary<SyncUser, List<Activity>>();
			ElneVikCaching.activityTypes = new ConcurrentDictionary<string, List<ActivityType>>();
			ElneVikCaching._dirtyLocks = new ConcurrentDictionary<SyncUser, object>();
		}

		public static void ClearAll()
		{
			ElneVikCaching.userCache.Clear();
			ElneVikCaching.userGroupCache.Clear();
			ElneVikCaching.userActivityCache.Clear();
			ElneVikCaching.activityTypes.Clear();
			ElneVikCaching._dirtyLocks.Clear();
		}

		public static List<ActivityType> GetOrAddActivityTypes(string database, Func<List<ActivityType>> addFunc)
		{
			List<ActivityType> activityTypes;
			if (ElneVikCaching.activityTypes.ContainsKey(database) && ElneVikCaching.activityTypes.TryGetValue(database, out activityTypes))
			{
				return activityTypes;
			}
			// addFunc runs here even when another thread stores a list first; GetOrAdd then
			// returns the stored list and drops the new one.
			return ElneVikCaching.activityTypes.GetOrAdd(database, addFunc());
		}

		public static List<Activity> GetOrAddUserActivities(SyncUser syncUser, Func<SyncUser, List<Activity>> addFunc)
		{
			List<Activity> activities;
			if (ElneVikCaching.userActivityCache.ContainsKey(syncUser) && ElneVikCaching.userActivityCache.TryGetValue(syncUser, out activities))
			{
				return activities;
			}
			if (!ElneVikCaching._dirtyLocks.ContainsKey(syncUser))
			{
				ElneVikCaching._dirtyLocks.TryAdd(syncUser, new object());
			}
			object userLock = null;
			ElneVikCaching._dirtyLocks.TryGetValue(syncUser, out userLock);
			// Every user's activity load passes through this single lock, so loads for different
			// users run one after another.
			lock (ElneVikCaching._dirtyLocks)
			{
				// The repeated lookup returns a list stored by a caller that held the lock first,
				// so addFunc runs only once per user while the entry stays cached.
				if (ElneVikCaching.userActivityCache.ContainsKey(syncUser) && ElneVikCaching.userActivityCache.TryGetValue(syncUser, out activities))
				{
					return activities;
				}
				// GetOrAdd passes syncUser to addFunc.
				return ElneVikCaching.userActivityCache.GetOrAdd(syncUser, addFunc);
			}
		}

		public static List<User> GetOrAddUser(string database, Func<List<User>> addFunc)
		{
			List<User> users;
			if (ElneVikCaching.userCache.ContainsKey(database) && ElneVikCaching.userCache.TryGetValue(database, out users))
			{
				return users;
			}
			return ElneVikCaching.userCache.GetOrAdd(database, addFunc());
		}

		public static List<UserGroup> GetOrAddUserGroup(string database, Func<List<UserGroup>> addFunc)
		{
			List<UserGroup> userGroups;
			if (ElneVikCaching.userGroupCache.ContainsKey(database) && ElneVikCaching.userGroupCache.TryGetValue(database, out userGroups))
			{
				return userGroups;
			}
			return ElneVikCaching.userGroupCache.GetOrAdd(database, addFunc());
		}

		/// <summary>
		/// Only the user and user-group entries of that database are dropped; activity types stay
		/// cached until ClearAll.
		/// </summary>
		public static void RemoveByDatabase(string database)
		{
			List<User> users;
			if (ElneVikCaching.userCache.TryRemove(database, out users))
			{
				users = null;
			}
			List<UserGroup> userGroups = null;
			if (ElneVikCaching.userGroupCache.TryRemove(database, out userGroups))
			{
				userGroups = null;
			}
		}

		/// <summary>
		/// The user's lock object is removed along with the activities, so the next activity load
		/// adds a new one.
		/// </summary>
		public static void RemoveByUser(SyncUser user)
		{
			List<Activity> activities = null;
			if (ElneVikCaching.userActivityCache.TryRemove(user, out activities))
			{
				activities = null;
			}
			object userLock = null;
			if (ElneVikCaching._dirtyLocks.TryRemove(user, out userLock))
			{
				userLock = null;
			}
		}
	}
}
