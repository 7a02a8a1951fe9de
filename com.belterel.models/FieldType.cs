/*
 * Models a field type definition. It holds a name, a type, an external label, plausibility text, a
 * display format, a weighting, groups, a sort key and flags for which record kinds and documents
 * may show it, plus a lazily built list of its selectable options. Most properties map to a column
 * and are serialized, but CustomMappingName and FieldTypeOptions carry neither attribute. Format
 * rewrites stored date and time patterns into .NET format strings when read, and ToString falls
 * back to a placeholder when no name is set.
 */
using com.belterel.models.Base;
using com.belterel.models.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace com.belterel.models
{
    [DataContract]
    public class FieldType : BaseModel
    {
        [DataMember]
        [Column("Kürzel")]
        public string Name { get; set; }

        [DataMember]
        [Column("NOTIZ")]
        public string Note { get; set; }

        [DataMember]
        [Column("AKTIV")]
        public bool IsActive { get; set; }

        [DataMember]
        [Column("Typ")]
        public FieldTypeType Type { get; set; }

        public LazyProperty<string> CustomMappingName { get; set; } = new LazyProperty<string>();

        [DataMember]
        [Column("BEZEXTERN")]
        public string LabelExtern { get; set; }

        [DataMember]
        [Column("PLAUSIBILITÄT")]
        public string Plausibility { get; set; }

        /// <summary>
        /// Starts empty, so Format returns an empty string until a value is assigned.
        /// </summary>
        private string _format = "";

        [DataMember]
        [Column("FORMATIERUNG")]
        public string Format
        {
            get
            {
                // A null stored format reads as empty and is not written back.
                if (_format == null)
                {
                    return "";
                }

                // In .NET custom formats uppercase D and Y are not specifiers, so the pattern is
                // lowered to dd and yyyy while MM stays as month. The result is written back into
                // _format, so a read changes the stored value and later reads find nothing left to
                // replace.
                if (_format.Contains("DD.MM.YYYY"))
                {
                    _format = _format.Replace("DD.MM.YYYY", "dd.MM.yyyy");
                }
                // MM in a .NET time pattern would print the month and SS is not a specifier, so
                // both become mm:ss. For example, "DD.MM.YYYY HH:MM:SS" reads back as "dd.MM.yyyy
                // HH:mm:ss". Matching is case-sensitive, so "hh:mm:ss" is left alone.
                if (_format.Contains("HH:MM:SS"))
                {
                    _format = _format.Replace("HH:MM:SS", "HH:mm:ss");
                }


                return _format;
            }

            set
            {
                _format = value;
            }
        }

        [DataMember]
        [Column("INTERVALL")]
        public bool Interval { get; set; }

        [DataMember]
        [Column("GEWICHTUNG")]
        public int Weighting { get; set; }

        [DataMember]
        [Column("GRUPPEN")]
        public string Groups { get; set; }

        [DataMember]
        [Column("SELEKTIONSRELEVANT")]
        public bool IsRelevantForSelection { get; set; }

        [DataMember]
        [Column("SORTIERUNG")]
        public string Sort { get; set; }

        [DataMember]
        [Column("FMUSS")]
        public bool IsMandatoryField { get; set; }

        [DataMember]
        [Column("OBJ")]
        public bool IsAvailableForEstates { get; set; }

        [DataMember]
        [Column("ANF")]
        public bool IsAvailableForInquiries { get; set; }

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
        [Column("SELEKTION")]
        public bool IsAvailableForSelections { get; set; }

        [DataMember]
        [Column("AKT")]
        public bool IsAvailableForActivities { get; set; }

        [DataMember]
        [Column("PROJEKTE")]
        public bool IsAvailableForProjects { get; set; }

        [DataMember]
        [Column("INTERN")]
        public string InteralDescription { get; set; }

        [DataMember]
        [Column("EXPOSE")]
        public bool IsAvailableForExposes { get; set; }

        [DataMember]
        [Column("BLNKURZEXPOSE")]
        public bool IsAvailableForShortExposes { get; set; }

        [DataMember]
        [Column("BEZKURZEXPOSE")]
        public string ShortExposeDescription { get; set; }

        [DataMember]
        [Column("OFFERTENAKT")]
        public bool IsAvailableForOfferActivity { get; set; }

        [DataMember]
        [Column("VK")]
        public int VK { get; set; }

        [DataMember]
        [Column("EK")]
        public int EK { get; set; }

        private List<FieldTypeOption> _fieldTypeOptions = new List<FieldTypeOption>();
        /// <summary>
        /// A public field whose factory yields a new empty list.
        /// </summary>
        public LazyCollection<FieldTypeOption> FieldTypeOptions = new LazyCollection<FieldTypeOption>(() => new List<FieldTypeOption>());

        public override string ToString()
        {
            // A null or empty name shows as "NO NAME", while a whitespace-only name is returned
            // unchanged.
            if (!String.IsNullOrEmpty(Name))
            {
                return Name;
            }
            return "NO NAME";
        }
    }
}
