/*
 * Converts a MailField to its ToString text and builds a MailField from non-blank text.
 */
using System;
using com.belterel.models.SubModels;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MailFieldConverterAttribute : ConvertFieldAttribute
    {
        /// <summary>
        /// Null or any value that is not a MailField is stored as an empty string.
        /// </summary>
        public override object ToDB(object value)
        {
            var model = value as MailField;

            return model == null
                ? string.Empty
                : model?.ToString();
        }

        /// <summary>
        /// Blank text, null or a non-string gives null. Otherwise the untrimmed text is passed to
        /// the MailField constructor.
        /// </summary>
        public override object ToModel(object value)
        {
            var model = value as string;

            if (model == null || model.Trim().Length == 0)
            {
                return null;
            }

            return ConvertToModel(model);
        }

        private static MailField ConvertToModel(string mailAddress)
        {
            return new MailField(mailAddress);
        }
    }
}
