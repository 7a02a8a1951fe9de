/*
 * Holds one selectable option of a field type. FLDART_DSN stores the Guid of the owning type, next
 * to a description, a stored value and a short form.
 */
using com.belterel.models.Base;
using com.belterel.models.Enums;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    [DataContract]
    public class FieldTypeOption : BaseModel
    {
        [DataMember]
        [Column("FLDART_DSN")]
        public Guid FieldTypeDSN { get; set; }

        [DataMember]
        [Column("BEZEICHNUNG")]
        public string Description { get; set; }

        [DataMember]
        [Column("WERT")]
        public string Value { get; set; }

        [DataMember]
        [Column("KURZ")]
        public string Short { get; set; }

        /// <summary>
        /// Carries neither a Column nor a DataMember attribute.
        /// </summary>
        public LazyProperty<string> CustomMappingName { get; set; } = new LazyProperty<string>();
    }
}
