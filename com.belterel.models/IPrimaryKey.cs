using System;

namespace com.belterel.models
{
    /// <summary>
    /// A model that is stored in a table with a DSN as its primary key
    /// </summary>
    public interface IPrimaryKey
    {
        Guid DSN { get; set; }
    }
}
