/*
 * Holds a list of pairs that map source fields to target fields, used as a settings value. Only
 * Source and Target are written by XML serialization. The four Target* values are marked XmlIgnore
 * and read-only, and CheckMap in SettingsWithFieldMapping fills them at run time, so they are
 * empty after loading.
 */
using com.belterel.models.Enums;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace com.belterel.utils.Settings
{
    [TypeConverter(typeof(MappingFieldsExpandableObjectConverter))]
    public class MappingFields : List<MappingField>
    {
        public MappingFields()
        {
        }
    }

    [TypeConverter(typeof(MappingFieldsExpandableObjectConverter))]
    public class MappingField
    {
        /// <summary>
        /// The string fields start empty rather than null, so the ToString calls on Source and
        /// Target in CheckMap work on a newly created entry.
        /// </summary>
        string source = "";
        string target = "";
        string targetDSN = "";
        string targetACL = "";
        string targetFormat = "";
        /// <summary>
        /// Holds the enum's default value until CheckMap finds exactly one matching target field.
        /// </summary>
        FieldTypeType targetType;

        public string Source { get { return source; } set { source = value; } }

        [TypeConverter(typeof(Settings.GetFFFldArtTypAll))]
        public string Target { get { return target; } set { target = value; } }

        [XmlIgnore]
        [ReadOnly(true)]
        [Description("Wird zu Laufzeit mit der DSN der Feldart gefüllt.")]
        public string TargetDSN { get { return targetDSN; } set { targetDSN = value; } }

        [XmlIgnore]
        [ReadOnly(true)]
        [Description("Wird zu Laufzeit mit dem Wert für ACL für diese Feldart gefüllt.")]
        public string TargetACL { get { return targetACL; } set { targetACL = value; } }

        [XmlIgnore]
        [ReadOnly(true)]
        [Description("Wird zu Laufzeit mit dem Wert für Formatierung für diese Feldart gefüllt.")]
        public string TargetFormat { get { return targetFormat; } set { targetFormat = value; } }

        [XmlIgnore]
        [ReadOnly(true)]
        [Description("Wird zu Laufzeit mit dem Wert für Typr für diese Feldart gefüllt.")]
        public FieldTypeType TargetType { get { return targetType; } set { targetType = value; } }
    }
}
