namespace com.belterel.models.Enums
{
    /// <summary>
    /// Whom an access right of an ACL is given to
    /// </summary>
    public enum AclType
    {
        User = 0,
        Group = 1
    }
}
