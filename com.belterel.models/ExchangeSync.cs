namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    /// <summary>
    /// The link between an activity and its Exchange item
    /// </summary>
    [DataContract]
    [Table("X_Exchange_Sync")]
    public class ExchangeSync : BaseModel
    {
        [DataMember]
        [Column("PostBoxConfigDSN")]
        public Guid PostBoxConfigDSN { get; set; }

        [DataMember]
        [Column("itemId")]
        public string ItemId { get; set; }

        [DataMember]
        [Column("masterId")]
        public string MasterId { get; set; }

        [DataMember]
        [Column("conversationId")]
        public string ConversationId { get; set; }

        [DataMember]
        [Column("ChangeKey")]
        public string ChangeKey { get; set; }

        [DataMember]
        [Column("activityModifiedDate")]
        public DateTime ActivityModifiedDate { get; set; }

        [DataMember]
        [Column("modified")]
        public DateTime Modified { get; set; }
    }
}
