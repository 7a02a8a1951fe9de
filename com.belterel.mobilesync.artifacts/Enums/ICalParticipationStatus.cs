namespace com.belterel.mobilesync.artifacts.Enums
{
    public enum ICalParticipationStatus
    {
        BusyStatusFree = 0,
        BusyStatusOutOfOffice = 1,
        BusyStatusBusy = 2,
        BusyStatusTentative = 3,

        // the answer of an attendee to an invitation (iCalEvent.myParticipationStatus, iCalAttendee.participationStatus)
        Accepted = 4,
        Declined = 5,
        NoResponse = 6,
        Maybe = 7,
        Rejected = Declined,
        Unknown = NoResponse,
        Undecided = Maybe
    }
}
