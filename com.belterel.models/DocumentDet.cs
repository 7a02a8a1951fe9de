namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    [Table("AKTENDET")]
    public class DocumentDet : Detail
    {
        [DataMember]
        [Column("AKTEN_DSN")]
        public override Guid MainTableDsn { get; set; }
    }
}
