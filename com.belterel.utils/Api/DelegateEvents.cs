// ReSharper disable once CheckNamespace

using System;

namespace com.belterel.utils.Api
{
    /// <summary>
    /// Callback signatures for API events, which identify the user either by a name string or by a
    /// Guid.
    /// </summary>
    public delegate void ApiEvent(string eventName, string user, object[] param);
    public delegate void ApiUserEvent(string eventName, Guid userId, object[] param);
}
