/*
 * Models a property assistant record. It holds a name, an EART kind, a company number, groups,
 * merge targets, notes and flags choosing which windows show it, plus a lazily created collection
 * of PropertyAssistDet detail rows. Setting DSN forwards the new key to that collection through
 * SetMainTableDsn.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using com.belterel.models.Base;
using com.belterel.models.Enums;
using com.belterel.models.attributes;

namespace com.belterel.models
{
    [DataContract]
    public class PropertyAssist : BaseModel
    {
        [DataMember]
        public override Guid DSN
        {
            get
            {
                return base.DSN;
            }
            set
            {
                base.DSN = value;
                // Runs after the base key is stored, and forwards nothing if Details or its Value
                // is null. A collection assigned to Details after DSN was set is not updated by
                // this setter, so DSN must be set again after replacing Details.
                this.Details?.Value?.SetMainTableDsn(value);
            }
        }

        [DataMember]
        [Column("NAME")]
        public string Name { get; set; }

        /// <summary>
        /// Serialized, but unlike its neighbours it has no Column attribute.
        /// </summary>
        [DataMember]
        public string CustomMappingName { get; set; }

        [DataMember]
        [Column("EART")]
        public EART EART { get; set; }

        [DataMember]
        [Column("OBJEKT")]
        public bool ShowWindowEstate { get; set; }

        [DataMember]
        [Column("INTERESSENT")]
        public bool ShowWindowInquiry { get; set; }

        [DataMember]
        [Column("Details")]
        public bool ShowWindowDetails { get; set; }

        [DataMember]
        [Column("Verträge")]
        public bool ShowWindowContracts { get; set; }

        [DataMember]
        [Column("AKTEN")]
        public bool ShowWindowDocuments { get; set; }

        [DataMember]
        [Column("AKT")]
        public bool ShowWindowActivities { get; set; }

        [DataMember]
        [Column("PROJEKTE")]
        public bool ShowWindowProjects { get; set; }

        [DataMember]
        [Column("TOUCH")]
        [CurrentTime]
        public DateTime Modified { get; set; }

        [DataMember]
        [Column("ANGELEGT")]
        [CurrentTime(OnlyWhenValue = attributes.ECurrentTimeValue.MinValue)]
        public DateTime Created { get; set; }

        [DataMember]
        [Column("lngFirmenNr")]
        public int LngCompanyNo { get; set; }

        [DataMember]
        [Column("GRUPPEN")]
        public string Groups { get; set; }

        [DataMember]
        [Column("AKTIV")]
        public bool IsActive { get; set; }

        [DataMember]
        [Column("merge_targets")]
        public string MergeTargets { get; set; }

        [DataMember]
        [Column("ActiveState")]
        public bool ActiveState { get; set; }

        [DataMember]
        [Column("NOTIZ")]
        public string Note { get; set; }

        [DataMember]
        [Column("VORBEL_NOTIZ")]
        public string DefaultNote { get; set; }

        /// <summary>
        /// The factory starts the collection with Guid.Empty as its key, and the DSN setter passes
        /// on the real key when one is assigned.
        /// </summary>
        public LazyProperty<DetailCollection<PropertyAssistDet>> Details { get; set; } = new LazyProperty<DetailCollection<PropertyAssistDet>>(() => new DetailCollection<PropertyAssistDet>(Guid.Empty));
    }
}
