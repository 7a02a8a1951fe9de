/*
 * Describes an activity record mapped to the AKT table. It links to addresses, estates, projects,
 * contracts, documents, inquiries and a PropertyAssist entry through Guid keys. It also carries
 * mail fields, dates, recurrence settings and a lazily held list of Blob attachments. Column
 * attributes tie each persisted property to its column, and converter attributes mark the mail and
 * header lists for conversion. GetLinkCaption builds a one-line display text from BelteRelID and
 * Subject, and SetActivityType copies the two keys an ActivityType supplies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.attributes;
using com.belterel.models.attributes.HelperToDB;
using com.belterel.models.Base;
using com.belterel.models.Base.Lazy;
using com.belterel.models.Enums;
using com.belterel.models.SubModels;

namespace com.belterel.models
{
    [Table(TableName)]
    public class Activity : MainBaseModel<ActivityDet>
    {
        /// <summary>
        /// The Table attribute on the class reads this constant, so the table name is changed in
        /// this one place.
        /// </summary>
        public const string TableName = "AKT";

        [DataMember]
        [Column("AKT_DSN")]
        public Guid ParentDSN { get; set; }

        [DataMember]
        [Column("Subject")]
        [MaxLength(256)]
        public string Subject { get; set; }

        [DataMember]
        [Column("Stichwort1")]
        [MaxLength(50)]
        public string Keywords1 { get; set; }

        [DataMember]
        [Column("Stichwort2")]
        [MaxLength(50)]
        public string Keywords2 { get; set; }

        [DataMember]
        [Column("Abteilung")]
        public int Department { get; set; }

        /// <summary>
        /// Filled by SetActivityType from ActivityType.DSN; the WhenGuidIs attribute carries the
        /// message text used for an empty key.
        /// </summary>
        [DataMember]
        [Column("Art_Dsn")]
        [WhenGuidIs(Message = "ActivityTypeDSN is Empty")]
        public Guid ActivityTypeDSN { get; set; }

        /// <summary>
        /// Has no Column attribute, unlike its neighbours, and nothing in this class sets it, so
        /// SetActivityType leaves it unchanged.
        /// </summary>
        [DataMember]
        public string ActivityTypeName { get; set; }

        [DataMember]
        [Column("AD_DSN")]
        public Guid Address1DSN { get; set; }

        [DataMember]
        [Column("AD_B_DSN")]
        public Guid Address2DSN { get; set; }

        [DataMember]
        [Column("Obj_DSN")]
        public Guid EstateDSN { get; set; }

        [DataMember]
        [Column("Projekte_DSN")]
        public Guid ProjectDSN { get; set; }

        [DataMember]
        [Column("Verträge_DSN")]
        public Guid ContractDSN { get; set; }

        [DataMember]
        [Column("Akten_DSN")]
        public Guid DocumentDSN { get; set; }

        [DataMember]
        [Column("ANF_DSN")]
        public Guid InquiryDSN { get; set; }

        /// <summary>
        /// SetActivityType overwrites this key with the type's PropertyAssistDsn, so a value set by
        /// hand before that call is lost.
        /// </summary>
        [DataMember]
        [Column("EMSK_DSN")]
        public Guid PropertyAssistDSN { get; set; }

        [DataMember]
        [Column("erledigt")]
        public bool Done { get; set; }

        /// <summary>
        /// A new Activity starts with DateTime.MinValue here, the value named by the CurrentTime
        /// attribute's OnlyWhenValue setting.
        /// </summary>
        [DataMember]
        [Column("datum")]
        [CurrentTime(OnlyWhenValue = ECurrentTimeValue.MinValue)]
        public DateTime ActivityDateFrom { get; set; }

        [DataMember]
        [Column("datum_bis")]
        public DateTime ActivityDateTo { get; set; }

        [DataMember]
        [Column("loeschdatum")]
        public DateTime ActivityDateOfDeletion { get; set; }

        [DataMember]
        [Column("vorlage")]
        public DateTime Reminder { get; set; }

        [DataMember]
        [Column("VOLLE_ADRESSE")]
        public bool ShouldUseCompleteAddress { get; set; }

        [DataMember]
        [Column("priorität")]
        public int Priority  { get; set; }

        [DataMember]
        [Column("Ort")]
        public string Location { get; set; }

        [DataMember]
        [Column("Betrag")]
        public double Price { get; set; }

        [DataMember]
        [Column("KM")]
        public double Kilometers { get; set; }

        [DataMember]
        [Column("FARCHIV")]
        public bool IsArchived { get; set; }

        [Column("KURZEXPOSE")]
        [DataMember]
        public bool IsShortExpose { get; set; }

        [Column("LangEXPOSE")]
        [DataMember]
        public bool IsLongExpose { get; set; }

        /// <summary>
        /// The constructor does not create MailTo, MailToCc or MailToBcc, so these stay null until
        /// assigned, unlike Header.
        /// </summary>
        [DataMember]
        [Column("mailto")]
        [MailFieldsConverter]
        public List<MailField> MailTo { get; set; }

        [DataMember]
        [Column("mailfrom")]
        [MailFieldConverter]
        public MailField MailFrom { get; set; }

        [DataMember]
        [Column("from_ben_dsn")]
        public Guid MailFromUserDsn { get; set; }

        [DataMember]
        [Column("cc")]
        [MailFieldsConverter]
        public List<MailField> MailToCc { get; set; }

        [DataMember]
        [Column("bcc")]
        [MailFieldsConverter]
        public List<MailField> MailToBcc { get; set; }

        [DataMember]
        [Column("deferred_delivery_time")]
        public DateTime DeferredDeliveryTime { get; set; }

        [DataMember]
        [Column("delivery_state")]
        public DeliveryState DeliveryState { get; set; }

        [DataMember]
        [Column("message_id")]
        public string MessageId { get; set; }

        [DataMember]
        [Column("DATEI")]
        public string File { get; set; }

        /// <summary>
        /// Name/value pairs are kept as a list of tuples, so the same name may appear more than
        /// once.
        /// </summary>
        [DataMember]
        [Column("header")]
        [HeaderConverter]
        public List<(string name, string value)> Header { get; set; }

        [DataMember]
        [Column("blnterminserie")]
        public bool IsAppointmentRecurrence { get; set; }

        [DataMember]
        [Column("periodenintervall")]
        public int PeriodenIntervall { get; set; }

        [DataMember]
        [Column("periodenart")]
        public AppointmentPeriode PeriodenArt { get; set; }

        [DataMember]
        [Column("SUCHNAME")]
        public string SearchName { get; set; }


        /// <summary>
        /// Has neither DataMember nor Column. Each Activity gets its own LazyCollection, given a
        /// factory that returns a new empty List&lt;Blob&gt;.
        /// </summary>
        public LazyCollection<Blob> Attachments { get; set; } = new LazyCollection<Blob>(() => new List<Blob>());


        /// <summary>
        /// Only Header is created here, so code reading Header never meets null on a fresh
        /// instance.
        /// </summary>
        public Activity()
        {
            this.Header = new List<(string name, string value)>();
        }

        /// <summary>
        /// Cleans each part by removing carriage returns and line feeds and then trimming. For
        /// example, ID "A-7\r\n" and subject " Call " give "A-7 - Call". A blank ID gives just
        /// "Call", and both blank give string.Empty.
        /// </summary>
        public override string GetLinkCaption()
        {
            string caption = string.Empty;
            if (!string.IsNullOrWhiteSpace(this.BelteRelID))
            {
                caption = this.BelteRelID.Replace("\r", "").Replace("\n", "").Trim();
            }
            if (!string.IsNullOrWhiteSpace(this.Subject))
            {
                // The " - " separator is added only when an ID part exists. A non-blank ID always
                // keeps at least one character after cleaning, so this check is false only when
                // the ID was blank.
                if (!string.IsNullOrWhiteSpace(caption))
                {
                    caption = caption + " - " + this.Subject.Replace("\r", "").Replace("\n", "").Trim();
                }
                else
                {
                    caption = this.Subject.Replace("\r", "").Replace("\n", "").Trim();
                }
            }
            return caption;
        }

        /// <summary>
        /// A null activityType throws NullReferenceException at the first assignment. Only DSN and
        /// PropertyAssistDsn are copied.
        /// </summary>
        public void SetActivityType(ActivityType activityType)
        {
            this.ActivityTypeDSN = activityType.DSN;
            this.PropertyAssistDSN = activityType.PropertyAssistDsn;
        }
    }
}
