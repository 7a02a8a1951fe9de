namespace com.belterel.models.attributes
{
    /// <summary>
    /// How the database version is compared with the one a MinDBAttribute gives
    /// </summary>
    public enum eMatchMode
    {
        NewerOrEquals = 0,
        IsNewer = 1
    }
}
