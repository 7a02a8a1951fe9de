/*
 * Model of the "Aktivitätenarten" table describing an activity type. It holds name and notes,
 * calendar display, default cost, distance and minutes, period settings and colors. Modified is
 * marked CurrentTime with no condition. Created is marked only for a value still at
 * DateTime.MinValue, the default of a DateTime that was never assigned. ToString returns Name.
 */
namespace com.belterel.models
{
    using com.belterel.models.Base;
    using System;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using com.belterel.models.attributes;

    [DataContract]
    [Table("Aktivitätenarten")]
    public class ActivityType : BaseModel
    {
        /// <summary>
        /// This hides the inherited TableName constant in the same way as the other models that
        /// declare their own table.
        /// </summary>
        public new const string TableName = "Aktivitätenarten";

        [DataMember]
        [Column("Touch")]
        [CurrentTime]
        public DateTime Modified { get; set; }

        /// <summary>
        /// OnlyWhenValue = MinValue limits the current-time stamp to a Created that still holds
        /// DateTime.MinValue, meaning it was never set.
        /// </summary>
        [DataMember]
        [Column("Angelegt")]
        [CurrentTime(OnlyWhenValue = ECurrentTimeValue.MinValue)]
        public DateTime Created { get; set; }

        [DataMember]
        [Column("name")]
        [MaxLength(50)]
        public String Name { get; set; } 

        [DataMember]
        [Column("notiz")]
        public String Note { get; set; }

        [DataMember]
        [Column("default_views")]
        public String DefaultViews { get; set; }

        [DataMember]
        [Column("kurz")]
        public String Short { get; set; }

        [DataMember]
        [Column("aktiv")]
        public Boolean IsActive { get; set; }

        [DataMember]
        [Column("default_emsk_dsn")]
        public Guid PropertyAssistDsn { get; set; }

        /// <summary>
        /// Unlike its neighbours, this property has no Column attribute. It is serialized as a data
        /// member but carries no column mapping.
        /// </summary>
        [DataMember]
        public string PropertyAssistName { get; set; }

        [DataMember]
        [Column("OBJTRACKINGSTATUS")]
        public Int32 ObjektTrackingStatus { get; set; }

        [DataMember]
        [Column("PRIORITÄT")]
        public Int32 Priority { get; set; }

        [DataMember]
        [Column("BlnHinweisimKalender")]
        public Boolean BlnHinweisKalender { get; set; }

        [DataMember]
        [Column("PeriodenIntervall")]
        public Int32 PeriodenIntervall { get; set; }


        [DataMember]
        [Column("Periodenart")]
        public Int32 Periodenart { get; set; }

        [DataMember]
        [Column("kosten")]
        public double Cost { get; set; }

        [DataMember]
        [Column("km")]
        public double Km { get; set; }

        [DataMember]
        [Column("vorlage")]
        public double Vorlage { get; set; }

        [DataMember]
        [Column("minuten")]
        public double Minutes { get; set; }

        [DataMember]
        [Column("kalender")]
        public Boolean IsVisibleInCalendar { get; set; }

        [DataMember]
        [Column("Ohne_Uhrzeit")]
        public Boolean WithoutTime { get; set; }

        [DataMember]
        [Column("ERLEDIGT")]
        public Boolean Done { get; set; }

        [DataMember]
        [Column("QUICKAKT")]
        public Boolean QuickAct { get; set; }

        [DataMember]
        [Column("ADLOS")]
        public Boolean WithoutAddressLinks { get; set; }

        /// <summary>
        /// No converter attribute is applied to these System.Drawing.Color properties, unlike the
        /// converter-marked properties elsewhere.
        /// </summary>
        [DataMember]
        [Column("Backcolor")]
        public System.Drawing.Color BackColor { get; set; }

        [DataMember]
        [Column("FontColor")]
        public System.Drawing.Color FontColor { get; set; }

        /// <summary>
        /// Any display that calls ToString shows the type's name; the result is null while Name is
        /// unset.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
