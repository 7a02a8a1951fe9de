/*
 * Describes a document record whose only text besides its ID is Description, plus an archive flag.
 * Unlike Activity and Estate it has no Table attribute.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.Base;

namespace com.belterel.models
{
    [DataContract]
    public class Document : MainBaseModel<DocumentDet>
    {
        [DataMember]
        [Column("RUBRUM")]
        public string Description { get; set; }

        [DataMember]
        [Column("FARCHIV")]
        public bool IsArchived { get; set; }

        /// <summary>
        /// Works like the other captions with Description as the second part. For example, ID "
        /// D-3" and "Lease\nrenewal" give "D-3 - Leaserenewal", because line breaks are removed
        /// rather than replaced with spaces.
        /// </summary>
        public override string GetLinkCaption()
        {
            string caption = string.Empty;
            if (!string.IsNullOrWhiteSpace(this.BelteRelID))
            {
                caption = this.BelteRelID.Replace("\r", "").Replace("\n", "").Trim();
            }
            if (!string.IsNullOrWhiteSpace(this.Description))
            {
                if (!string.IsNullOrWhiteSpace(caption))
                {
                    caption = caption + " - " + this.Description.Replace("\r", "").Replace("\n", "").Trim();
                }
                else
                {
                    caption = this.Description.Replace("\r", "").Replace("\n", "").Trim();
                }
            }
            return caption;
        }
    }
}
