/*
 * Characteristic row of table AKTMKM for activities. It adds a done flag and several timestamps to
 * the fields of CharacteristicDetail.
 */
namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using com.belterel.models.attributes;

    [Table("AKTMKM")]
    public class ActivityCharacteristics : CharacteristicDetail
    {
        /// <summary>
        /// The new modifier hides the inherited TableName constant. Code that names
        /// CharacteristicDetail.TableName still gets the base constant, not "AKTMKM".
        /// </summary>
        public new const string TableName = "AKTMKM";

        [DataMember]
        [Column("erledigt")]
        public Boolean Done { get; set; }

        [DataMember]
        [Column("DATUM")]
        public DateTime Date { get; set; }

        [DataMember]
        [Column("DATUM_BIS")]
        public DateTime DateTo { get; set; }

        [DataMember]
        [Column("VORLAGE")]
        public DateTime Vorlage { get; set; }

        [DataMember]
        [Column("LastReadTime")]
        public DateTime LastReadTime { get; set; }

    }
}
