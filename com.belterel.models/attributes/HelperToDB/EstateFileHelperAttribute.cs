using com.belterel.models.attributes;
using System.Reflection;

namespace com.belterel.models.attributes.HelperToDB
{
    /// <summary>
    /// Writes the file field of an estate without surrounding blanks and never as NULL
    /// </summary>
    public class EstateFileHelperAttribute : HelperAttribute
    {
        public override object Do(object value, PropertyInfo property, object model)
        {
            return (value as string)?.Trim() ?? string.Empty;
        }
    }
}
