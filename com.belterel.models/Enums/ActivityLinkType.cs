namespace com.belterel.models.Enums
{
    /// <summary>
    /// What an activity is linked to
    /// </summary>
    public enum ActivityLinkType
    {
        Activity = 0,
        Credit = 1,
        Contract = 2,
        Property = 3,
        File = 4,
        Requisition = 5,
        Project = 6
    }
}
