namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Runtime.Serialization;

    /// <summary>
    /// A detail entry of an address (DETAILS), with its own details and characteristics
    /// </summary>
    [DataContract]
    [Table(TableName)]
    public class Details : MainBaseModel<DetailsDet>
    {
        public new const string TableName = "DETAILS";

        [DataMember]
        [Column("AD_DSN")]
        public Guid AdressDsn { get; set; }

        [DataMember]
        [Column("Oberbegriff")]
        public string Name { get; set; }
    }
}
