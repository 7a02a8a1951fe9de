namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    /// <summary>
    /// An activity type that is synchronised with Exchange
    /// </summary>
    [DataContract]
    [Table("X_Exchange_ActivityTypesToSync")]
    public class ExchangeActivityTypesToSync : BaseModel
    {
        [DataMember]
        [Column("ActivityTypeDSN")]
        public Guid ActivityTypeDSN { get; set; }
    }
}
