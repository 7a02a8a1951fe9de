// Stand-in for the Ical.Net library (2.x API), NOT the real one: the calendar and its components as the
// project's code uses them (AppointmentConverter, DavConnector), written from its callers and RFC 5545.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ical.Net.Interfaces;
using Ical.Net.Interfaces.CalendarComponents;
using Ical.Net.Interfaces.Components;
using Ical.Net.Interfaces.DataTypes;
using Ical.Net.Serialization.iCalendar;

namespace Ical.Net
{
    /// <summary>A VCALENDAR with its events and the time zones added to it.</summary>
    public class Calendar : ICalendar
    {
        public IList<IEvent> Events { get; } = new List<IEvent>();

        /// <summary>VTIMEZONEs of the calendar (added with <see cref="AddTimeZone"/> or read).</summary>
        internal List<VTimeZone> TimeZones { get; } = new List<VTimeZone>();

        /// <summary>Makes a new component, adds it to the calendar and returns it.</summary>
        public T Create<T>() where T : ICalendarComponent, new()
        {
            var component = new T();
            if (component is IEvent evt) Events.Add(evt);
            else if (component is VTimeZone tz) TimeZones.Add(tz);
            return component;
        }

        /// <summary>Adds a VTIMEZONE for <paramref name="tzi"/> (once per id) and returns it; its TzId is tzi.Id.</summary>
        public VTimeZone AddTimeZone(TimeZoneInfo tzi)
        {
            if (tzi == null) throw new ArgumentNullException(nameof(tzi));
            var existing = TimeZones.FirstOrDefault(t => t.TzId == tzi.Id);
            if (existing != null) return existing;
            var vtz = new VTimeZone { TzId = tzi.Id, TimeZoneInfo = tzi };
            TimeZones.Add(vtz);
            return vtz;
        }

        /// <summary>Reads every VCALENDAR of an RFC 5545 stream (UTF-8, a BOM is honoured). The stream is left open.</summary>
        public static CalendarCollection LoadFromStream(Stream s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            var bytes = new MemoryStream();
            s.CopyTo(bytes);
            return CalendarReader.Read(CalendarReader.DecodeUnfolded(bytes.ToArray()));
        }

        /// <summary>Reads every VCALENDAR of RFC 5545 text.</summary>
        public static CalendarCollection LoadFromStream(TextReader tr)
        {
            if (tr == null) throw new ArgumentNullException(nameof(tr));
            return CalendarReader.Read(tr.ReadToEnd());
        }
    }

    /// <summary>The calendars read from one stream.</summary>
    public class CalendarCollection : List<ICalendar> { }

    /// <summary>A VTIMEZONE. When written, its STANDARD/DAYLIGHT observances are made from the TimeZoneInfo.</summary>
    public class VTimeZone : ICalendarComponent
    {
        public string Name => "VTIMEZONE";
        public string TzId { get; set; }
        internal TimeZoneInfo TimeZoneInfo { get; set; }
    }

    /// <summary>The ACTION of an alarm (RFC 5545 3.8.6.1).</summary>
    public enum AlarmAction
    {
        Audio,
        Display,
        Email,
    }

    /// <summary>A VEVENT.</summary>
    public class Event : IEvent
    {
        private IDateTime start, end;
        private bool allDay;

        public string Name => "VEVENT";
        public string Uid { get; set; } = Guid.NewGuid().ToString();
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Class { get; set; }
        public IDateTime Created { get; set; }
        public IDateTime LastModified { get; set; }
        public IList<IAlarm> Alarms { get; } = new List<IAlarm>();

        /// <summary>DTSTAMP; written as the time of writing when not set.</summary>
        internal IDateTime DtStamp { get; set; }

        public IDateTime Start
        {
            get => start;
            set { start = value; if (allDay && value != null) value.HasTime = false; }
        }

        public IDateTime End
        {
            get => end;
            set { end = value; if (allDay && value != null) value.HasTime = false; }
        }

        /// <summary>
        /// True when DTSTART is a DATE. Setting it turns Start and End (also ones set later) into dates or back;
        /// DTEND of an all-day event is exclusive (the day after the last day), as RFC 5545 has it.
        /// </summary>
        public bool IsAllDay
        {
            get => start != null ? !start.HasTime : allDay;
            set
            {
                allDay = value;
                if (start != null) start.HasTime = !value;
                if (end != null) end.HasTime = !value;
            }
        }
    }

    /// <summary>
    /// A VALARM. RFC 5545 gives a DISPLAY alarm a DESCRIPTION and no SUMMARY, so <see cref="Summary"/> is written
    /// as DESCRIPTION there (as SUMMARY and DESCRIPTION for EMAIL) and read from SUMMARY, else DESCRIPTION.
    /// </summary>
    public class Alarm : IAlarm
    {
        /// <summary>The ACTION as written; kept as text so that e.g. Apple's ACTION:NONE survives a round trip.</summary>
        internal string ActionText = "DISPLAY";

        public string Name => "VALARM";

        public AlarmAction Action
        {
            get => ActionText == "AUDIO" ? AlarmAction.Audio : ActionText == "EMAIL" ? AlarmAction.Email : AlarmAction.Display;
            set => ActionText = value.ToString().ToUpperInvariant();
        }

        public string Summary { get; set; }
        public ITrigger Trigger { get; set; }
    }
}
