/*
 * Describes a project record with a parent project key, a title of at most 256 characters, two
 * keywords, a PropertyAssist key and an archive flag. Unlike the other models here, it does not
 * override GetLinkCaption.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.Base;

namespace com.belterel.models
{
    [DataContract]
    public class Project: MainBaseModel<ProjectDet>
    {
        [DataMember]
        [Column("PROJEKTE_DSN")]
        public Guid ParentDSN { get; set; }

        [DataMember]
        [Column("Bezeichnung")]
        [MaxLength(256)]
        public string Title { get; set; }

        [DataMember]
        [Column("STICHWORT")]
        public string Keyword1 { get; set; }

        [DataMember]
        [Column("STICHWORT2")]
        public string Keyword2 { get; set; }

        [DataMember]
        [Column("EMSK_DSN")]
        public Guid PropertyAssistDSN { get; set; }

        /// <summary>
        /// Lacks DataMember, so serializers that follow the DataContract opt-in leave it out,
        /// unlike the same-named property on Estate and Inquiry.
        /// </summary>
        public string PropertyAssistName { get; set; }

        [DataMember]
        [Column("FARCHIV")]
        public bool IsArchived { get; set; }
    }
}
