namespace com.belterel.models.Enums
{
    /// <summary>
    /// Kind of signature of a mail account
    /// </summary>
    public enum AccountSignatureType
    {
        None = 0,
        Text = 1,
        Html = 2
    }
}
