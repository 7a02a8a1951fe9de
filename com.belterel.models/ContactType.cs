/*
 * Stores one address's contact preferences: a preferred channel, allow flags for telephone,
 * e-mail, letter and fax, and the linked address DSN in the AD_DSN column.
 */
using com.belterel.models.Base;
using com.belterel.models.Enums;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    [DataContract]
    public class ContactType : BaseModel
    {
        #region Properties

        [DataMember]
        [Column("Preferred")]
        public PreferredContactType Preferred { get; set; }

        [DataMember]
        [Column("Telephone")]
        public bool AllowedTelephone { get; set; }

        [DataMember]
        [Column("EMail")]
        public bool AllowedEMail { get; set; }

        [DataMember]
        [Column("Letter")]
        public bool AllowedLetter { get; set; }

        [DataMember]
        [Column("Fax")]
        public bool AllowedFax { get; set; }

        [DataMember]
        [Column("AD_DSN")]
        public Guid AdDsn { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// New instances allow every channel and have no preferred one; AdDsn keeps its default
        /// until it is set.
        /// </summary>
        public ContactType()
        {
            Preferred = PreferredContactType.None;
            AllowedTelephone = true;
            AllowedEMail = true;
            AllowedLetter = true;
            AllowedFax = true;
        }

        #endregion Constructor
    }
}
