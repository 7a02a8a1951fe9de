using System;
using com.belterel.models.attributes.Converter;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// Base of the attributes that convert a property's value between the model and its database column
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public abstract class ConvertFieldAttribute : Attribute, IConvertField
    {
        public abstract object ToDB(object value);

        public abstract object ToModel(object value);
    }
}
