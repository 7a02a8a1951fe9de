// Stand-in for the Ical.Net library (2.x API), NOT the real one: the data types that the project's code uses
// (CalDateTime, Trigger), written from its callers and RFC 5545.

using System;
using System.Collections.Generic;
using Ical.Net.Interfaces.DataTypes;

namespace Ical.Net.DataTypes
{
    /// <summary>A DATE or DATE-TIME value: a clock time plus an optional TZID, or UTC.</summary>
    public class CalDateTime : IDateTime
    {
        /// <summary>A date-time with time. Kind Utc makes it a UTC value; otherwise it is floating.</summary>
        public CalDateTime(DateTime value) : this(value, null) { }

        /// <summary>A date-time with time whose clock time is in the time zone <paramref name="tzId"/>.</summary>
        public CalDateTime(DateTime value, string tzId)
        {
            Value = value;
            TzId = string.IsNullOrEmpty(tzId) ? null : tzId;
            IsUniversalTime = TzId == null && value.Kind == DateTimeKind.Utc;
            HasTime = true;
        }

        public DateTime Value { get; set; }
        public bool HasTime { get; set; }
        public string TzId { get; set; }
        public bool IsUniversalTime { get; set; }
        public int Year => Value.Year;
        public DateTime Date => Value.Date;

        public DateTime AsSystemLocal
        {
            get
            {
                if (!HasTime) return Value.Date;
                if (IsUniversalTime) return DateTime.SpecifyKind(Value, DateTimeKind.Utc);
                var tz = TzLookup.Find(TzId);
                return tz == null ? Value : TzLookup.ToUtc(Value, tz).ToLocalTime();
            }
        }

        public override string ToString()
        {
            var s = HasTime ? Value.ToString("yyyy-MM-dd HH:mm:ss") : Value.ToString("yyyy-MM-dd");
            return IsUniversalTime ? s + " UTC" : TzId != null ? s + " " + TzId : s;
        }
    }

    /// <summary>The TRIGGER of an alarm: a duration relative to the start, or an absolute (UTC) date-time.</summary>
    public class Trigger : ITrigger
    {
        private TimeSpan? duration;
        private IDateTime dateTime;

        internal Trigger() { }

        /// <summary>A relative trigger, e.g. -15 minutes = 15 minutes before the start.</summary>
        public Trigger(TimeSpan duration) { this.duration = duration; }

        /// <summary>Setting a duration makes the trigger relative (clears <see cref="DateTime"/>).</summary>
        public TimeSpan? Duration
        {
            get => duration;
            set { duration = value; if (value.HasValue) dateTime = null; }
        }

        /// <summary>Setting a date-time makes the trigger absolute (clears <see cref="Duration"/>).</summary>
        public IDateTime DateTime
        {
            get => dateTime;
            set { dateTime = value; if (value != null) duration = null; }
        }

        public bool IsRelative => duration.HasValue;
    }
}

namespace Ical.Net
{
    /// <summary>Finds TimeZoneInfo for a TZID (IANA ids, a few Windows ids, "Local") and converts clock times.</summary>
    internal static class TzLookup
    {
        private static readonly Dictionary<string, string> Windows = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "W. Europe Standard Time", "Europe/Berlin" },
            { "Central Europe Standard Time", "Europe/Budapest" },
            { "Central European Standard Time", "Europe/Warsaw" },
            { "Romance Standard Time", "Europe/Paris" },
            { "GMT Standard Time", "Europe/London" },
            { "UTC", "Etc/UTC" },
            { "Eastern Standard Time", "America/New_York" },
        };

        /// <summary>The zone for <paramref name="tzId"/>, or null when there is none (the value is then treated as floating).</summary>
        internal static TimeZoneInfo Find(string tzId)
        {
            if (string.IsNullOrEmpty(tzId)) return null;
            tzId = tzId.Trim();
            if (tzId.StartsWith("/")) tzId = tzId.Substring(1); // RFC 5545: a leading '/' marks a globally unique id
            if (tzId == TimeZoneInfo.Local.Id || tzId == "Local") return TimeZoneInfo.Local;
            foreach (var id in new[] { tzId, Windows.TryGetValue(tzId, out var iana) ? iana : null })
            {
                if (id == null) continue;
                try { return TimeZoneInfo.FindSystemTimeZoneById(id); }
                catch (TimeZoneNotFoundException) { }
                catch (InvalidTimeZoneException) { }
            }
            return null;
        }

        /// <summary>The instant of a value in UTC; floating values and unknown TZIDs count as system local time.</summary>
        internal static DateTime UtcOf(IDateTime d)
        {
            var v = d.HasTime ? d.Value : d.Value.Date;
            if (d.IsUniversalTime) return DateTime.SpecifyKind(v, DateTimeKind.Utc);
            return ToUtc(v, Find(d.TzId) ?? TimeZoneInfo.Local);
        }

        /// <summary>The UTC instant of a clock time in <paramref name="tz"/> (a time in a DST gap is moved forward).</summary>
        internal static DateTime ToUtc(DateTime clock, TimeZoneInfo tz)
        {
            clock = DateTime.SpecifyKind(clock, DateTimeKind.Unspecified);
            for (int i = 0; i < 4 && tz.IsInvalidTime(clock); i++) clock = clock.AddMinutes(30);
            return TimeZoneInfo.ConvertTimeToUtc(clock, tz);
        }
    }
}
