/*
 * Plain data holders for a calendar item's participation: the current user's answer plus a list of
 * participants with email, name and status. Participants and Email start non-null, but Name may be
 * null.
 */
using System;
using System.Collections.Generic;
using com.belterel.mobilesync.artifacts.Enums;

namespace com.belterel.mobilesync.artifacts.Models
{
    public class ICalInformation
    {
        public Guid BenDSN { get; set; }
        public ICalParticipationStatus MyParticipationStatus { get; set; }
        public Guid ActivityDsn { get; set; }
        public Guid Dsn { get; set; }
        public List<ICalParticipant> Participants { get; set; } = new List<ICalParticipant>();
    }

    public class ICalParticipant
    {
        public string Email { get; set; } = string.Empty;
        public string Name { get; set; }
        public ICalParticipationStatus ParticipationStatus { get; set; }
    }
}
