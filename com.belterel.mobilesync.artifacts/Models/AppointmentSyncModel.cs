/*
 * Sync record for an appointment. It extends the base left/right pairing with two Guid columns,
 * AD1 and AD2, and the parsed Ical.Net calendar.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Ical.Net.Interfaces;
using Ical.Net.Interfaces.CalendarComponents;
using com.belterel.mobilesync.artifacts.Models.Base;

namespace com.belterel.mobilesync.artifacts.Models
{
    public class AppointmentSyncModel : BaseSyncModel
    {
        public AppointmentSyncModel()
        {

        }

        [DataMember]
        [Column("AD1")]
        public Guid AD1_DSN { get; set; }

        [DataMember]
        [Column("AD2")]
        public Guid AD2_DSN { get; set; }

        /// <summary>
        /// This holds a whole ICalendar, which can contain several components, not just a single
        /// event.
        /// </summary>
        [DataMember]
        public ICalendar DDayAppointment { get; set; }
    }
}
