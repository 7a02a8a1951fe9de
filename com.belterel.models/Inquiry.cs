/*
 * Describes an inquiry record linked to one address and one PropertyAssist entry by Guid keys. It
 * also holds a trade type, department, priority, status flags and a prospect headline.
 * GetLinkCaption joins BelteRelID and ProspectHeadline into a one-line caption.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.Base;
using com.belterel.models.Enums;

namespace com.belterel.models
{
    [DataContract]
    public class Inquiry: MainBaseModel<InquiryDet>
    {
        /// <summary>
        /// Maps to the EART column, the same column name Estate uses for its EART property.
        /// </summary>
        [DataMember]
        [Column("EART")]
        public TradeType TradeType { get; set; }

        [DataMember]
        [Column("ABTEILUNG")]
        public int Department { get; set; }

        [DataMember]
        [Column("AD_DSN")]
        public Guid AddressDSN { get; set; }

        [DataMember]
        [Column("AKTIV")]
        public bool IsActive { get; set; }

        [DataMember]
        [Column("FARCHIV")]
        public bool IsArchived { get; set; }

        [DataMember]
        [Column("PRIORITÄT")]
        public int Priority { get; set; }

        [DataMember]
        [Column("MANUELL")]
        public string ManualSelection { get; set; }

        [DataMember]
        [Column("PROSPECTHEADLINE")]
        public string ProspectHeadline { get; set; }

        [DataMember]
        [Column("SUCHNAME")]
        public string SearchName { get; set; }

        [DataMember]
        [Column("TRANSFER")]
        public bool Transfer { get; set; }

        [DataMember]
        [Column("EMSK_DSN")]
        public Guid PropertyAssistDSN { get; set; }

        /// <summary>
        /// With a blank ProspectHeadline the caption is the cleaned ID alone, e.g. "I-9"; with both
        /// blank it is string.Empty.
        /// </summary>
        public override string GetLinkCaption()
        {
            string caption = string.Empty;
            if (!string.IsNullOrWhiteSpace(this.BelteRelID))
            {
                caption = this.BelteRelID.Replace("\r", "").Replace("\n", "").Trim();
            }
            if (!string.IsNullOrWhiteSpace(this.ProspectHeadline))
            {
                if (!string.IsNullOrWhiteSpace(caption))
                {
                    caption = caption + " - " + this.ProspectHeadline.Replace("\r", "").Replace("\n", "").Trim();
                }
                else
                {
                    caption = this.ProspectHeadline.Replace("\r", "").Replace("\n", "").Trim();
                }
            }
            return caption;
        }

        /// <summary>
        /// Has DataMember but no Column attribute.
        /// </summary>
        [DataMember]
        public string PropertyAssistName { get; set; }
    }
}
