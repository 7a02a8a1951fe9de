namespace com.belterel.models.Enums
{
    /// <summary>
    /// The preferred way to contact an address
    /// </summary>
    public enum PreferredContactType
    {
        None = 0,
        Phone = 1,
        Mail = 2,
        Letter = 3
    }
}
