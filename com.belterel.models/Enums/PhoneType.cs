namespace com.belterel.models.Enums
{
    /// <summary>
    /// Position of a number in the phone field of an address (AD.Telefon)
    /// </summary>
    public enum PhoneType
    {
        Work = 0,
        Home = 1,
        Mobil = 2,
        Pager = 3,
        Other = 4,
        Other1 = 5,
        Other2 = 6,
        Other3 = 7
    }
}
