namespace com.belterel.models.attributes
{
    /// <summary>
    /// When the CurrentTimeAttribute sets the current time
    /// </summary>
    public enum ECurrentTimeValue
    {
        Always = 0,
        MinValue = 1,
        WasNotChanged = 2
    }
}
