using System;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// The value read from the database is kept in the model's PropertyBag, to see later whether it was changed
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class StoreInBagAttribute : Attribute
    {
    }
}
