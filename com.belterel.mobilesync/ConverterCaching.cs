using com.belterel.models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace com.belterel.mobilesync
{
  /// <summary>
  /// Provides infrastructure to save results to converters as cache.
  /// Should only be used with everything that rarely changes.
  /// </summary>
  public static class ConverterCaching
  {
    static ConcurrentDictionary<string, List<ActivityType>> typecache = new ConcurrentDictionary<string, List<ActivityType>>();
    static ConcurrentDictionary<string, object> _dirtyLocks = new ConcurrentDictionary<string, object>();

    /// <summary>
    /// Get or add Activity types for converter instance.
    /// </summary>
    public static List<ActivityType> GetOrAddActivityTypes(string key, Func<string, List<ActivityType>> addFunc)
    {
      List<ActivityType> types;

      if (typecache.ContainsKey(key) && typecache.TryGetValue(key, out types))
      {
        return types;
      }

      if (!_dirtyLocks.ContainsKey(key))
      {
        _dirtyLocks.TryAdd(key, new object());
      }

      object dirtyLock;
      _dirtyLocks.TryGetValue(key, out dirtyLock);

      lock (_dirtyLocks)
      {
        // Checked again inside the lock because another thread may have filled this key while this
        // one waited.
        if (typecache.ContainsKey(key) && typecache.TryGetValue(key, out types))
        {
          return types;
        }

        // Every caller holds the same lock here, so addFunc runs at most once per cached key, and
        // all callers share one list instance.
        return typecache.GetOrAdd(key, addFunc);
      }
    }

    public static void RemoveByDatabase(string database)
    {
      List<ActivityType> types;
      // After removal, the next lookup for this key calls addFunc again.
      if (typecache.TryRemove(database, out types))
      {
        types = null;
      }
    }

    public static void ClearAll()
    {
      typecache.Clear();
    }
  }
}
