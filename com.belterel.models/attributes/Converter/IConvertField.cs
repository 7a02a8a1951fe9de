namespace com.belterel.models.attributes.Converter
{
    /// <summary>
    /// Converts a value from the model to the database and back
    /// </summary>
    public interface IConvertField
    {
        object ToDB(object value);

        object ToModel(object value);
    }
}
