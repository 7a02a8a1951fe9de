using System;
using System.Reflection;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// Writes a new DSN when the property holds none
    /// </summary>
    public class NewGuidWhenEmptyAttribute : HelperAttribute
    {
        public override object Do(object value, PropertyInfo property, object model)
        {
            if (value is Guid guid && guid != Guid.Empty)
                return value;

            return Guid.NewGuid();
        }
    }
}
