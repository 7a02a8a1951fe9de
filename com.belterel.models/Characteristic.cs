/*
 * Describes one characteristic record mapped to the MKM table. Each record is a named entry inside
 * a group, with an abbreviation, display colours, a sort key, a note, a user name and flags saying
 * which record kinds may use it. Column attributes map each property to its stored column,
 * MaxLength sets the length limits, and DataMember marks the serialized members. It builds on
 * BaseModel and implements the entity-characteristic and primary-key interfaces.
 */
using com.belterel.models.Base;
using com.belterel.models.attributes;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    [Table("MKM")]
    public class Characteristic : BaseModel, IEntityCharacteristic, IPrimaryKey
    {
        /// <summary>
        /// Computed from group and name, so group "Status" and name "Open" give "Status/Open". A
        /// null group yields "/Open" because string.Format writes null as empty. The property has
        /// no Column or DataMember attribute.
        /// </summary>
        public string FullName { get { return string.Format("{0}/{1}", CharacteristicGroup, Name); } }

        [DataMember]
        [Column("merkmal")]
        [MaxLength(50)]
        public string Name { get; set; }

        [DataMember]
        [Column("KURZ")]
        [MaxLength(5)]
        public string Abbreviation { get; set; }

        [DataMember]
        [Column("AKTIV")]
        public bool IsActive { get; set; }

        [DataMember]
        [Column("GRUPPE")]
        [MaxLength(254)]
        public string CharacteristicGroup { get; set; }

        [DataMember]
        [Column("Benutzer")]
        [MaxLength(50)]
        public string UserName { get; set; }

        [DataMember]
        [Column("SORTIERUNG")]
        [MaxLength(10)]
        public string Sort { get; set; }

        [DataMember]
        [Column("Notiz")]
        public string Note { get; set; }

        /// <summary>
        /// Stored in the FontColor column, despite the property name.
        /// </summary>
        [DataMember]
        [Column("FontColor")]
        public Color FrontColor { get; set; }

        [DataMember]
        [Column("BackColor")]
        public Color BackColor { get; set; }

        [DataMember]
        [Column("TOUCH")]
        [CurrentTime]
        public DateTime Modified { get; set; }

        /// <summary>
        /// Unlike Modified, the CurrentTime attribute here is limited by OnlyWhenValue set to
        /// MinValue.
        /// </summary>
        [DataMember]
        [Column("ANGELEGT")]
        [CurrentTime(OnlyWhenValue = attributes.ECurrentTimeValue.MinValue)]
        public DateTime Created { get; set; }

        [DataMember]
        [Column("AD")]
        public bool IsAvailableForAdresses { get; set; }

        [DataMember]
        [Column("ANF")]
        public bool IsAvailableForInquiries { get; set; }

        [DataMember]
        [Column("OBJ")]
        public bool IsAvailableForObjects { get; set; }

        [DataMember]
        [Column("AKT")]
        public bool IsAvailableForActivities { get; set; }

        [DataMember]
        [Column("Details")]
        public bool IsAvailableForDetails { get; set; }

        [DataMember]
        [Column("Verträge")]
        public bool IsAvailableForContracts { get; set; }

        [DataMember]
        [Column("AKTEN")]
        public bool IsAvailableForDocuments { get; set; }

        [DataMember]
        [Column("PROJEKTE")]
        public bool IsAvailableForProjects { get; set; }

        [DataMember]
        [Column("BUSINESSPROCESS")]
        public bool IsAvailableForProcesses { get; set; }

        [DataMember]
        [Column("Link_dsn")]
        public Guid LinkDSN { get; set; }
    }
}
