namespace com.belterel.models.Enums
{
    /// <summary>
    /// Which settings an INI value belongs to (INI.Type)
    /// </summary>
    public enum IniType
    {
        STDINI = 0,
        USERINI = 1,
        ffw = 2,
        Dsn = 3
    }
}
