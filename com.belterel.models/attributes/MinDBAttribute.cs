using System;

namespace com.belterel.models.attributes
{
    /// <summary>
    /// The column exists only from this database version on
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class MinDBAttribute : Attribute
    {
        public int DBVersion { get; set; }

        public eMatchMode MatchMode { get; set; } = eMatchMode.NewerOrEquals;
    }
}
