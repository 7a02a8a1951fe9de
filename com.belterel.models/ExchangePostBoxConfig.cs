namespace com.belterel.models
{
    using com.belterel.models.attributes;
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    /// <summary>
    /// The Exchange post box of a BELTEREL user
    /// </summary>
    [DataContract]
    [Table("X_ExchangePostBoxConfig")]
    public class ExchangePostBoxConfig : BaseModel
    {
        [DataMember]
        [Column("PostBox")]
        public string PostBox { get; set; }

        [DataMember]
        [Column("FFUser")]
        public string FFUser { get; set; }

        [DataMember]
        [Column("Password")]
        public string Password { get; set; }

        [DataMember]
        [Column("LastNotificationReceived")]
        public DateTime LastNotificationReceived { get; set; }

        [DataMember]
        [Column("SyncStates")]
        public string SyncStates { get; set; }

        [DataMember]
        [Column("Account_DSN")]
        public Guid AccountDsn { get; set; }

        [DataMember]
        [Column("AppointmentPermissions")]
        [AccessRightsConverter]
        public AccessRights AppointmentPermissions { get; set; } = new AccessRights();

        [NotMapped]
        public LazyProperty<Account> Account { get; set; } = new LazyProperty<Account>(() => null);
    }
}
