namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    [Table("ANFDET")]
    public class InquiryDet : Detail
    {
        [DataMember]
        [Column("ANF_DSN")]
        public override Guid MainTableDsn { get; set; }

        [DataMember]
        [Column("FMUSS")]
        public bool IsMandatoryField { get; set; }

        [DataMember]
        [Column("GEWICHTUNG")]
        public int Weighting { get; set; }
    }
}
