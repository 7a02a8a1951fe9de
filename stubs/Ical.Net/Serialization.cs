// Stand-in for the Ical.Net library (2.x API), NOT the real one: writing and reading RFC 5545 text for the
// project's code (CalendarSerializer for DavConnector, Calendar.LoadFromStream for AppointmentConverter).

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ical.Net.DataTypes;
using Ical.Net.Interfaces;
using Ical.Net.Interfaces.Components;
using Ical.Net.Interfaces.DataTypes;

namespace Ical.Net.Serialization.iCalendar.Serializers
{
    /// <summary>Writes a calendar as RFC 5545 text (CRLF line ends, lines folded at 75 octets).</summary>
    public class CalendarSerializer
    {
        public string SerializeToString(ICalendar calendar)
        {
            if (calendar == null) throw new ArgumentNullException(nameof(calendar));
            return CalendarWriter.Write(calendar);
        }
    }
}

namespace Ical.Net.Serialization.iCalendar
{
    /// <summary>Value formats of RFC 5545: TEXT escaping, DURATION, DATE and DATE-TIME, UTC-OFFSET.</summary>
    internal static class Text
    {
        internal static string Escape(string s) =>
            s.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\r", "\\n").Replace("\n", "\\n");

        internal static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 'n' || n == 'N' ? '\n' : n); // \\ \; \, and (leniently) any other escaped character
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        internal static string FormatDuration(TimeSpan d)
        {
            var sb = new StringBuilder(d < TimeSpan.Zero ? "-P" : "P");
            if (d < TimeSpan.Zero) d = d.Negate();
            if (d.Days > 0) sb.Append(d.Days).Append('D');
            if (d.Hours > 0 || d.Minutes > 0 || d.Seconds > 0 || d == TimeSpan.Zero)
            {
                sb.Append('T');
                if (d.Hours > 0) sb.Append(d.Hours).Append('H');
                if (d.Minutes > 0) sb.Append(d.Minutes).Append('M');
                if (d.Seconds > 0 || d == TimeSpan.Zero) sb.Append(d.Seconds).Append('S');
            }
            return sb.ToString();
        }

        private static readonly Regex DurationRx = new Regex(@"^([+-])?P(?:(\d+)W)?(?:(\d+)D)?(?:T(?:(\d+)H)?(?:(\d+)M)?(?:(\d+)S)?)?$", RegexOptions.IgnoreCase);

        internal static TimeSpan? ParseDuration(string s)
        {
            var m = DurationRx.Match(s.Trim());
            if (!m.Success) return null;
            int N(int g) => m.Groups[g].Success ? int.Parse(m.Groups[g].Value, CultureInfo.InvariantCulture) : 0;
            var d = new TimeSpan(N(2) * 7 + N(3), N(4), N(5), N(6));
            return m.Groups[1].Value == "-" ? d.Negate() : d;
        }

        internal static string FormatDate(DateTime d, bool hasTime, bool utc) =>
            d.ToString(hasTime ? "yyyyMMdd'T'HHmmss" : "yyyyMMdd", CultureInfo.InvariantCulture) + (hasTime && utc ? "Z" : "");

        /// <summary>A DATE (8 digits, or VALUE=DATE) or DATE-TIME value, with its TZID; null when it can't be read.</summary>
        internal static CalDateTime ParseDate(string value, string tzId, bool isDate)
        {
            value = value.Trim();
            bool utc = value.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
            if (utc) value = value.Substring(0, value.Length - 1);
            isDate |= value.Length == 8;
            if (!DateTime.TryParseExact(value, isDate ? "yyyyMMdd" : "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                return null;
            return new CalDateTime(DateTime.SpecifyKind(d, utc ? DateTimeKind.Utc : DateTimeKind.Unspecified), utc ? null : tzId) { HasTime = !isDate };
        }

        internal static string FormatOffset(TimeSpan o) =>
            (o < TimeSpan.Zero ? "-" : "+") + o.Duration().ToString(o.Seconds != 0 ? "hhmmss" : "hhmm", CultureInfo.InvariantCulture);
    }

    /// <summary>One content line: NAME;PARAM=VALUE:VALUE (parameter names upper case, several values joined by ',').</summary>
    internal class Property
    {
        public string Name;
        public Dictionary<string, string> Params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Value;

        public string Param(string name) => Params.TryGetValue(name, out var v) ? v : null;

        internal static Property Parse(string line)
        {
            var p = new Property();
            int i = 0;
            while (i < line.Length && line[i] != ';' && line[i] != ':') i++;
            p.Name = line.Substring(0, i).Trim().ToUpperInvariant();
            while (i < line.Length && line[i] == ';')
            {
                int eq = line.IndexOf('=', ++i);
                if (eq < 0) return null;
                string name = line.Substring(i, eq - i).Trim();
                var values = new List<string>();
                i = eq;
                do
                {
                    i++;
                    int from = i;
                    if (i < line.Length && line[i] == '"')
                    {
                        int close = line.IndexOf('"', i + 1);
                        if (close < 0) return null;
                        values.Add(line.Substring(i + 1, close - i - 1));
                        i = close + 1;
                    }
                    else
                    {
                        while (i < line.Length && line[i] != ',' && line[i] != ';' && line[i] != ':') i++;
                        values.Add(line.Substring(from, i - from));
                    }
                } while (i < line.Length && line[i] == ',');
                p.Params[name] = string.Join(",", values.Select(v => v.Replace("^n", "\n").Replace("^'", "\"").Replace("^^", "^"))); // RFC 6868
            }
            if (i >= line.Length || line[i] != ':' || p.Name.Length == 0) return null;
            p.Value = line.Substring(i + 1);
            return p;
        }
    }

    /// <summary>A BEGIN:NAME ... END:NAME block with its properties and sub-blocks.</summary>
    internal class Component
    {
        public string Name;
        public List<Property> Properties = new List<Property>();
        public List<Component> Children = new List<Component>();

        public Property Get(string name) => Properties.FirstOrDefault(p => p.Name == name);
        public string TextOf(string name) { var p = Get(name); return p == null ? null : Text.Unescape(p.Value); }
    }

    /// <summary>Reads RFC 5545 text into calendars; unknown properties and components are skipped.</summary>
    internal static class CalendarReader
    {
        /// <summary>Unfolds on octets (a fold may split a UTF-8 sequence, RFC 5545 3.1), then decodes (UTF-8 or by BOM).</summary>
        internal static string DecodeUnfolded(byte[] b)
        {
            var o = new List<byte>(b.Length);
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] == '\r' && i + 2 < b.Length && b[i + 1] == '\n' && (b[i + 2] == ' ' || b[i + 2] == '\t')) { i += 2; continue; }
                if (b[i] == '\n' && i + 1 < b.Length && (b[i + 1] == ' ' || b[i + 1] == '\t')) { i += 1; continue; }
                o.Add(b[i]);
            }
            using (var r = new System.IO.StreamReader(new System.IO.MemoryStream(o.ToArray()), Encoding.UTF8, true))
                return r.ReadToEnd();
        }

        internal static CalendarCollection Read(string text)
        {
            var lines = new List<string>();
            foreach (var l in text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'))
            {
                if ((l.StartsWith(" ") || l.StartsWith("\t")) && lines.Count > 0) lines[lines.Count - 1] += l.Substring(1);
                else if (l.Trim().Length > 0) lines.Add(l);
            }

            var roots = new List<Component>();
            var stack = new Stack<Component>();
            foreach (var line in lines)
            {
                var p = Property.Parse(line);
                if (p == null) continue;
                if (p.Name == "BEGIN")
                {
                    var c = new Component { Name = p.Value.Trim().ToUpperInvariant() };
                    if (stack.Count > 0) stack.Peek().Children.Add(c); else roots.Add(c);
                    stack.Push(c);
                }
                else if (p.Name == "END")
                {
                    string name = p.Value.Trim().ToUpperInvariant();
                    if (stack.Any(c => c.Name == name)) while (stack.Pop().Name != name) { }
                }
                else if (stack.Count > 0) stack.Peek().Properties.Add(p);
            }

            var result = new CalendarCollection();
            foreach (var root in roots.Where(r => r.Name == "VCALENDAR")) result.Add(ToCalendar(root));
            return result;
        }

        private static Calendar ToCalendar(Component c)
        {
            var cal = new Calendar();
            foreach (var child in c.Children)
            {
                if (child.Name == "VEVENT") cal.Events.Add(ToEvent(child));
                else if (child.Name == "VTIMEZONE" && child.TextOf("TZID") is string id) // its rules are not read: the TZID is looked up
                    cal.TimeZones.Add(new VTimeZone { TzId = id, TimeZoneInfo = TzLookup.Find(id) });
            }
            return cal;
        }

        private static CalDateTime Date(Component c, string name)
        {
            var p = c.Get(name);
            return p == null ? null : Text.ParseDate(p.Value, p.Param("TZID"), string.Equals(p.Param("VALUE"), "DATE", StringComparison.OrdinalIgnoreCase));
        }

        private static Event ToEvent(Component c)
        {
            var e = new Event
            {
                Uid = c.TextOf("UID"),
                Summary = c.TextOf("SUMMARY"),
                Description = c.TextOf("DESCRIPTION"),
                Location = c.TextOf("LOCATION"),
                Class = c.Get("CLASS")?.Value.Trim(),
                DtStamp = Date(c, "DTSTAMP"),
                Created = Date(c, "CREATED"),
                LastModified = Date(c, "LAST-MODIFIED"),
                Start = Date(c, "DTSTART"),
                End = Date(c, "DTEND"),
            };
            if (e.End == null && e.Start != null) // RFC 5545 3.6.1: DURATION, else one day for a date, else the start itself
            {
                var s = e.Start;
                var d = c.Get("DURATION") != null ? Text.ParseDuration(c.Get("DURATION").Value) : null;
                e.End = new CalDateTime(s.Value + (d ?? (s.HasTime ? TimeSpan.Zero : TimeSpan.FromDays(1))), s.TzId) { HasTime = s.HasTime, IsUniversalTime = s.IsUniversalTime };
            }
            foreach (var a in c.Children.Where(x => x.Name == "VALARM")) e.Alarms.Add(ToAlarm(a));
            return e;
        }

        private static Alarm ToAlarm(Component c)
        {
            var a = new Alarm { ActionText = (c.Get("ACTION")?.Value ?? "DISPLAY").Trim().ToUpperInvariant() };
            a.Summary = c.TextOf("SUMMARY") ?? c.TextOf("DESCRIPTION");
            var t = c.Get("TRIGGER");
            if (t != null)
            {
                var trigger = new Trigger();
                var d = string.Equals(t.Param("VALUE"), "DATE-TIME", StringComparison.OrdinalIgnoreCase) ? null : Text.ParseDuration(t.Value);
                if (d.HasValue) trigger.Duration = d;
                else trigger.DateTime = Text.ParseDate(t.Value, t.Param("TZID"), false);
                a.Trigger = trigger;
            }
            return a;
        }
    }

    /// <summary>Writes calendars as RFC 5545 text.</summary>
    internal static class CalendarWriter
    {
        internal static string Write(ICalendar calendar)
        {
            var sb = new StringBuilder();
            Line(sb, "BEGIN:VCALENDAR");
            Line(sb, "VERSION:2.0");
            Line(sb, "PRODID:-//BELTEREL//MobileSync Ical.Net stand-in//EN");

            // A VTIMEZONE for every zone added and for every TZID the events use (RFC 5545 3.2.19).
            var zones = (calendar as Calendar)?.TimeZones.ToList() ?? new List<VTimeZone>();
            foreach (var e in calendar.Events)
                foreach (var d in new[] { e.Start, e.End })
                    if (d != null && d.HasTime && d.TzId != null && zones.All(z => z.TzId != d.TzId))
                        zones.Add(new VTimeZone { TzId = d.TzId, TimeZoneInfo = TzLookup.Find(d.TzId) });
            foreach (var z in zones.Where(z => z.TimeZoneInfo != null)) WriteTimeZone(sb, z.TzId, z.TimeZoneInfo);

            foreach (var e in calendar.Events)
            {
                Line(sb, "BEGIN:VEVENT");
                Line(sb, "UID:" + Text.Escape(e.Uid ?? Guid.NewGuid().ToString()));
                Utc(sb, "DTSTAMP", (e as Event)?.DtStamp ?? new CalDateTime(DateTime.UtcNow));
                Date(sb, "DTSTART", e.Start);
                Date(sb, "DTEND", e.End);
                Utc(sb, "CREATED", e.Created);
                Utc(sb, "LAST-MODIFIED", e.LastModified);
                TextProp(sb, "SUMMARY", e.Summary);
                TextProp(sb, "DESCRIPTION", e.Description);
                TextProp(sb, "LOCATION", e.Location);
                if (!string.IsNullOrEmpty(e.Class)) Line(sb, "CLASS:" + e.Class);
                foreach (var a in e.Alarms) WriteAlarm(sb, a);
                Line(sb, "END:VEVENT");
            }
            Line(sb, "END:VCALENDAR");
            return sb.ToString();
        }

        private static void WriteAlarm(StringBuilder sb, IAlarm a)
        {
            string action = (a as Alarm)?.ActionText ?? a.Action.ToString().ToUpperInvariant();
            Line(sb, "BEGIN:VALARM");
            Line(sb, "ACTION:" + action);
            var t = a.Trigger;
            if (t != null && !t.IsRelative && t.DateTime != null) Utc(sb, "TRIGGER;VALUE=DATE-TIME", t.DateTime);
            else Line(sb, "TRIGGER:" + Text.FormatDuration(t?.Duration ?? TimeSpan.Zero));
            if (action == "EMAIL") TextProp(sb, "SUMMARY", a.Summary);
            if (action == "DISPLAY") TextProp(sb, "DESCRIPTION", string.IsNullOrEmpty(a.Summary) ? "Reminder" : a.Summary);
            else if (action != "AUDIO") TextProp(sb, "DESCRIPTION", a.Summary);
            Line(sb, "END:VALARM");
        }

        private static void TextProp(StringBuilder sb, string name, string value) { if (value != null) Line(sb, name + ":" + Text.Escape(value)); }

        /// <summary>A DATE (VALUE=DATE, no TZID), a UTC DATE-TIME ('Z'), one with TZID, or a floating one.</summary>
        private static void Date(StringBuilder sb, string name, IDateTime d)
        {
            if (d == null) return;
            if (!d.HasTime) Line(sb, name + ";VALUE=DATE:" + Text.FormatDate(d.Value, false, false));
            else if (d.IsUniversalTime) Line(sb, name + ":" + Text.FormatDate(d.Value, true, true));
            else if (d.TzId != null) Line(sb, name + ";TZID=" + ParamValue(d.TzId) + ":" + Text.FormatDate(d.Value, true, false));
            else Line(sb, name + ":" + Text.FormatDate(d.Value, true, false));
        }

        /// <summary>Properties that RFC 5545 wants in UTC (DTSTAMP, CREATED, LAST-MODIFIED, absolute TRIGGER).</summary>
        private static void Utc(StringBuilder sb, string name, IDateTime d) { if (d != null) Line(sb, name + ":" + Text.FormatDate(TzLookup.UtcOf(d), true, true)); }

        private static string ParamValue(string v)
        {
            v = v.Replace("\"", "'");
            return v.IndexOfAny(new[] { ':', ';', ',' }) >= 0 ? "\"" + v + "\"" : v;
        }

        /// <summary>
        /// STANDARD/DAYLIGHT observances from the zone's transitions in the current year: with two a year, yearly
        /// RRULEs (BYMONTH, BYDAY) from 1970; with another count, the transitions themselves; with none, one STANDARD.
        /// </summary>
        private static void WriteTimeZone(StringBuilder sb, string tzId, TimeZoneInfo tz)
        {
            int year = DateTime.UtcNow.Year;
            var changes = new List<DateTime>(); // UTC instants at which the offset changes
            var t = new DateTime(year, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            for (var next = t.AddHours(1); next.Year == year; t = next, next = next.AddHours(1))
            {
                if (tz.GetUtcOffset(t) == tz.GetUtcOffset(next)) continue;
                var lo = t; var hi = next;
                while (hi - lo > TimeSpan.FromMinutes(1)) { var mid = lo.AddTicks((hi - lo).Ticks / 2); if (tz.GetUtcOffset(mid) == tz.GetUtcOffset(lo)) lo = mid; else hi = mid; }
                changes.Add(new DateTime(hi.Ticks - hi.Ticks % TimeSpan.TicksPerMinute, DateTimeKind.Utc));
            }

            Line(sb, "BEGIN:VTIMEZONE");
            Line(sb, "TZID:" + Text.Escape(tzId));
            if (changes.Count == 0)
            {
                var o = Text.FormatOffset(tz.GetUtcOffset(DateTime.UtcNow));
                Observance(sb, "STANDARD", new DateTime(1970, 1, 1), o, o, null);
            }
            foreach (var c in changes)
            {
                var from = tz.GetUtcOffset(c.AddMinutes(-1));
                var local = c + from; // wall clock just before the change
                string kind = tz.IsDaylightSavingTime(c) ? "DAYLIGHT" : "STANDARD";
                if (changes.Count != 2) { Observance(sb, kind, local, Text.FormatOffset(from), Text.FormatOffset(tz.GetUtcOffset(c)), null); continue; }
                int days = DateTime.DaysInMonth(local.Year, local.Month);
                int week = local.Day + 7 > days ? -1 : (local.Day - 1) / 7 + 1;
                string rrule = $"FREQ=YEARLY;BYMONTH={local.Month};BYDAY={week}{local.DayOfWeek.ToString().Substring(0, 2).ToUpperInvariant()}";
                Observance(sb, kind, Nth(1970, local.Month, local.DayOfWeek, week) + local.TimeOfDay, Text.FormatOffset(from), Text.FormatOffset(tz.GetUtcOffset(c)), rrule);
            }
            Line(sb, "END:VTIMEZONE");
        }

        private static DateTime Nth(int year, int month, DayOfWeek dow, int week)
        {
            if (week < 0)
            {
                var d = new DateTime(year, month, DateTime.DaysInMonth(year, month));
                while (d.DayOfWeek != dow) d = d.AddDays(-1);
                return d;
            }
            var f = new DateTime(year, month, 1);
            while (f.DayOfWeek != dow) f = f.AddDays(1);
            return f.AddDays(7 * (week - 1));
        }

        private static void Observance(StringBuilder sb, string kind, DateTime start, string from, string to, string rrule)
        {
            Line(sb, "BEGIN:" + kind);
            Line(sb, "DTSTART:" + Text.FormatDate(start, true, false));
            Line(sb, "TZOFFSETFROM:" + from);
            Line(sb, "TZOFFSETTO:" + to);
            if (rrule != null) Line(sb, "RRULE:" + rrule);
            Line(sb, "END:" + kind);
        }

        /// <summary>Appends a content line folded at 75 octets (UTF-8, never inside a character), ended by CRLF.</summary>
        private static void Line(StringBuilder sb, string line)
        {
            int octets = 0;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                bool pair = char.IsHighSurrogate(c) && i + 1 < line.Length && char.IsLowSurrogate(line[i + 1]);
                int n = pair ? 4 : c < 0x80 ? 1 : c < 0x800 ? 2 : 3;
                if (octets + n > 75) { sb.Append("\r\n "); octets = 1; }
                sb.Append(c);
                if (pair) sb.Append(line[++i]);
                octets += n;
            }
            sb.Append("\r\n");
        }
    }
}
