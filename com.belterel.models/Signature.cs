/*
 * Holds a plain-text and an HTML form of a signature, plus a Guid stored in LINK_DSN, all mapped
 * to columns and exposed through the data contract.
 */
using System;
using System.Runtime.Serialization;
using com.belterel.models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace com.belterel.models
{
    [DataContract]
    public class Signature : BaseModel
    {
        [DataMember]
        [Column("Plain")]
        public string Plain { get; set; }
        [DataMember]
        [Column("HTML")]
        public string HTML { get; set; }
        [DataMember]
        [Column("LINK_DSN")]
        public Guid LinkDSN { get; set; }
    }
}
