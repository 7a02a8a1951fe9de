namespace com.belterel.models.attributes.Converter
{
    /// <summary>
    /// The direction in which a value is converted
    /// </summary>
    public enum ConverterWay
    {
        DBToModel = 0,
        ModelToDB = 1
    }
}
