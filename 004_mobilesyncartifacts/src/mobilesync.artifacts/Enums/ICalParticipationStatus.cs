namespace com.belterel.mobilesync.artifacts.Enums
{
    public enum ICalParticipationStatus
    {
        BusyStatusFree = 0,
        BusyStatusOutOfOffice = 1,
        BusyStatusBusy = 2,
        BusyStatusTentative = 3
    }
}
