namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    /// <summary>
    /// An activity queued to be pushed to Exchange
    /// </summary>
    [DataContract]
    [Table("X_Exchange_Push")]
    public class ExchangePush : BaseModel
    {
        [DataMember]
        [Column("ActivityDSN")]
        public Guid ActivityDSN { get; set; }

        [DataMember]
        [Column("InsertDateTime")]
        public DateTime InsertDateTime { get; set; }
    }
}
