namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    [Table("DETAILSDET")]
    public class DetailsDet : Detail
    {
        [DataMember]
        [Column("DETAILS_DSN")]
        public override Guid MainTableDsn { get; set; }
    }
}
