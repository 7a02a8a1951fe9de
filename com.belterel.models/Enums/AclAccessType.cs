namespace com.belterel.models.Enums
{
    /// <summary>
    /// Access of a user or group on an entry (ACL)
    /// </summary>
    public enum AclAccessType
    {
        None = 0,
        Read = 1,
        Write = 2,
        Delete = 3
    }
}
