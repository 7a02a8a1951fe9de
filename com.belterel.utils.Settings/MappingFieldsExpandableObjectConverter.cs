using System;
using System.ComponentModel;
using System.Globalization;

namespace com.belterel.utils.Settings
{
    /// <summary>
    /// Shows the field mappings as expandable entries, summed up as "Source -> Target"
    /// </summary>
    public class MappingFieldsExpandableObjectConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                switch (value)
                {
                    case MappingField field:
                        return $"{field.Source} -> {field.Target}";
                    case MappingFields fields:
                        return $"{fields.Count} Zuordnungen";
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
