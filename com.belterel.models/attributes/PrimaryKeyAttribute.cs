using System;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// Marks the property that holds the primary key of the table
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PrimaryKeyAttribute : Attribute
    {
    }
}
