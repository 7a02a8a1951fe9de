namespace com.belterel.models.Enums
{
    /// <summary>
    /// What a history entry records (X_HISTORY.TOUCH_ART)
    /// </summary>
    public enum HistoryType
    {
        None = 0,
        Created = 1,
        Updated = 2,
        Deleted = 3
    }
}
