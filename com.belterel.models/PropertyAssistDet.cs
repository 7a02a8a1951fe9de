/*
 * Describes a detail row tied to a main-table record through MainTableDsn, with per-field options:
 * a mandatory flag, a background colour, a filter string, quick-select and default access rights.
 */
using com.belterel.models.attributes;
using com.belterel.models.Base;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    [DataContract]
    public class PropertyAssistDet : BaseDetail
    {
        [DataMember]
        [Column("EMSK_DSN")]
        public override Guid MainTableDsn { get; set; }
        [DataMember]
        [Column("PFLICHTFELD")]
        public bool IsMandatoryField { get; set; }
        /// <summary>
        /// System.Drawing.Color is a struct, so an unset value is Color.Empty rather than null.
        /// </summary>
        [DataMember]
        [Column("BACKCOLOR")]
        public Color BackColor { get; set; }
        [DataMember]
        [Column("FLDARTOP_FILTER")]
        public string FieldTypeOPFilter { get; set; }
        [DataMember]
        [Column("QUICKSEL_ENABLED")]
        public bool QuickSelEnabled { get; set; }
        /// <summary>
        /// A constructed instance starts with a fresh AccessRights object. DataContractSerializer
        /// skips initializers, though, so a deserialized copy holds null here unless the data
        /// supplies a value.
        /// </summary>
        [DataMember]
        [Column("DEFAULT_ACL")]
        [AccessRightsConverter]
        public AccessRights DefaultAccessRights { get; set; } = new AccessRights();
    }
}
