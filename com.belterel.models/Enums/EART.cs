namespace com.belterel.models.Enums
{
    /// <summary>
    /// Estate type (OBJ.EART)
    /// </summary>
    public enum EART
    {
        Default = 0,
        Residential = 1
    }
}
