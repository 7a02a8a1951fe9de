namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    [Table("OBJDET")]
    public class EstateDet : Detail
    {
        [DataMember]
        [Column("OBJ_DSN")]
        public override Guid MainTableDsn { get; set; }
    }
}
