namespace com.belterel.models.attributes.HelperToDB
{
    /// <summary>
    /// When a helper sets its value
    /// </summary>
    public enum ChangeModifier
    {
        Always = 0,
        OnlyWhenEmpty = 1
    }
}
