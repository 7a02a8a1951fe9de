namespace com.belterel.models
{
    using com.belterel.models.Base;
    using com.belterel.models.Enums;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    /// <summary>
    /// One change recorded in X_HISTORY
    /// </summary>
    [DataContract]
    [Table("X_HISTORY")]
    public class History : BaseModel
    {
        [DataMember]
        public DateTime Touch { get; set; }

        [DataMember]
        public HistoryType HistoryType { get; set; }

        [DataMember]
        public Guid MainEntityDsn { get; set; }

        [DataMember]
        public Guid Modifier { get; set; }

        [DataMember]
        public Guid MkmDsn { get; set; }

        [DataMember]
        public string Table { get; set; }

        [DataMember]
        public string ChangeProperty { get; set; }

        [DataMember]
        public string NewValue { get; set; }

        [DataMember]
        public Guid FieldTypeDsn { get; set; }

        [DataMember]
        public Guid DetailDsn { get; set; }

        [DataMember]
        public Guid Link_dsn { get; set; }

        [DataMember]
        public Guid FldOp_Dsn { get; set; }
    }
}
