namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    [Table("VERTRÄGEDET")]
    public class ContractDet : Detail
    {
        [DataMember]
        [Column("VERTRÄGE_DSN")]
        public override Guid MainTableDsn { get; set; }
    }
}
