/*
 * Converts AccessRights between the model and its column: as JSON when Serialize is set, and
 * otherwise through ToString and AccessRights.Cast.
 */
using System;
using Newtonsoft.Json;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class AccessRightsConverterAttribute : ConvertFieldAttribute
    {
        public Boolean Serialize { get; set; }

        public override object ToDB(object value)
        {
            if (Serialize)
            {
                return JsonConvert.SerializeObject(value);
            }

            return value?.ToString();
        }

        /// <summary>
        /// In JSON mode, anything other than a non-empty string, or JSON that yields null, gives
        /// new empty rights. In text mode, DBNull reaches Cast as an empty string.
        /// </summary>
        public override object ToModel(object value)
        {
            if (Serialize)
            {
                if (value is String && !String.IsNullOrEmpty((String) value))
                {
                    return JsonConvert.DeserializeObject<AccessRights>((String) value) ?? new AccessRights();
                }

                return new AccessRights();
            }

            return AccessRights.Cast(value == DBNull.Value ? String.Empty : value?.ToString());
        }
    }
}
