using System;
using System.Reflection;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// Base of the attributes that prepare a property's value before it is written to the database
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public abstract class HelperAttribute : Attribute
    {
        /// <summary>
        /// Returns the value to write for the property of the model
        /// </summary>
        public virtual object Do(object value, PropertyInfo property, object model)
        {
            return value;
        }
    }
}
