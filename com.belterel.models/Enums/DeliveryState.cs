namespace com.belterel.models.Enums
{
    /// <summary>
    /// Delivery state of a mail activity
    /// </summary>
    public enum DeliveryState
    {
        None = 0,
        SendStart = 1,
        Store_Forward_Ready = 2
    }
}
