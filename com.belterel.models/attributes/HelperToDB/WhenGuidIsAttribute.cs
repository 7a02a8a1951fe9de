using com.belterel.models.attributes;
using System;
using System.Reflection;

namespace com.belterel.models.attributes.HelperToDB
{
    /// <summary>
    /// Refuses to write an empty DSN
    /// </summary>
    public class WhenGuidIsAttribute : HelperAttribute
    {
        public string Message { get; set; }

        public override object Do(object value, PropertyInfo property, object model)
        {
            if (value is Guid guid && guid == Guid.Empty)
                throw new ArgumentException(Message ?? $"{property?.Name} is Empty");

            return value;
        }
    }
}
