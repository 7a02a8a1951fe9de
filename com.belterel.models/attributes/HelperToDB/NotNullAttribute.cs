using com.belterel.models.attributes;
namespace com.belterel.models.attributes.HelperToDB
{
    /// <summary>
    /// The value written instead of NULL
    /// </summary>
    public class NotNullAttribute : HelperAttribute
    {
        public object Value { get; set; }

        public NotNullAttribute(object value)
        {
            Value = value;
        }
    }
}
