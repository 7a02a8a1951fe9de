namespace com.belterel.models.Enums
{
    /// <summary>
    /// Recurrence of an appointment series (AKT.periodenart)
    /// </summary>
    public enum AppointmentPeriode
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Yearly = 4
    }
}
