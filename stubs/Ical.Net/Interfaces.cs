// Stand-in for the Ical.Net library (2.x API), NOT the real one: only the interfaces that the project's
// code names (AppointmentConverter, AppointmentSyncModel, DavConnector), written from those callers and RFC 5545.

using System;
using System.Collections.Generic;

namespace Ical.Net.Interfaces.CalendarComponents
{
    /// <summary>A component of a calendar (VEVENT, VALARM, ...).</summary>
    public interface ICalendarComponent
    {
        /// <summary>The component name as written after BEGIN:, e.g. "VEVENT".</summary>
        string Name { get; }
    }
}

namespace Ical.Net.Interfaces
{
    using Ical.Net.Interfaces.Components;

    /// <summary>A VCALENDAR object.</summary>
    public interface ICalendar
    {
        /// <summary>The VEVENTs of the calendar, in order.</summary>
        IList<IEvent> Events { get; }
    }
}

namespace Ical.Net.Interfaces.DataTypes
{
    /// <summary>
    /// A DATE or DATE-TIME value: a clock time (<see cref="Value"/>) that is either floating, in the time zone
    /// <see cref="TzId"/>, or UTC (<see cref="IsUniversalTime"/>).
    /// </summary>
    public interface IDateTime
    {
        /// <summary>The clock time as written (not converted).</summary>
        DateTime Value { get; set; }
        /// <summary>False for a DATE value (all-day).</summary>
        bool HasTime { get; set; }
        /// <summary>The TZID the clock time is in, or null.</summary>
        string TzId { get; set; }
        /// <summary>True when the value is UTC (written with a trailing 'Z').</summary>
        bool IsUniversalTime { get; set; }
        /// <summary>
        /// The value for the system's clock: a TZID value converted to the system's local time (Kind Local),
        /// a floating value or a date as it is, and a UTC value as the UTC clock time (Kind Utc), which callers
        /// turn into local time themselves (see AppointmentConverter.ICalHelper_GetLocalDateTime).
        /// </summary>
        DateTime AsSystemLocal { get; }
        /// <summary>Year of <see cref="Value"/>.</summary>
        int Year { get; }
        /// <summary>Date part of <see cref="Value"/>.</summary>
        DateTime Date { get; }
    }

    /// <summary>The TRIGGER of an alarm: either relative (a duration from the start) or an absolute time.</summary>
    public interface ITrigger
    {
        /// <summary>Offset from the event's start (negative = before); null for an absolute trigger.</summary>
        TimeSpan? Duration { get; set; }
        /// <summary>Absolute time of the trigger; null for a relative trigger.</summary>
        IDateTime DateTime { get; set; }
        /// <summary>True when the trigger is a duration.</summary>
        bool IsRelative { get; }
    }
}

namespace Ical.Net.Interfaces.Components
{
    using Ical.Net.Interfaces.CalendarComponents;
    using Ical.Net.Interfaces.DataTypes;

    /// <summary>A VEVENT.</summary>
    public interface IEvent : ICalendarComponent
    {
        string Uid { get; set; }
        string Summary { get; set; }
        string Description { get; set; }
        string Location { get; set; }
        /// <summary>CLASS: "PUBLIC", "PRIVATE", "CONFIDENTIAL" or another token.</summary>
        string Class { get; set; }
        IDateTime Start { get; set; }
        /// <summary>DTEND (exclusive; for an all-day event the day after the last day).</summary>
        IDateTime End { get; set; }
        bool IsAllDay { get; set; }
        IDateTime Created { get; set; }
        IDateTime LastModified { get; set; }
        IList<IAlarm> Alarms { get; }
    }

    /// <summary>A VALARM.</summary>
    public interface IAlarm : ICalendarComponent
    {
        AlarmAction Action { get; set; }
        /// <summary>Text of the alarm (written as DESCRIPTION for a display alarm, see <see cref="Ical.Net.Alarm"/>).</summary>
        string Summary { get; set; }
        ITrigger Trigger { get; set; }
    }
}
