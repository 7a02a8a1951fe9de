using System;
using System.Collections.Generic;
using System.Linq;
using com.belterel.models.SubModels;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MailFieldsConverterAttribute : ConvertFieldAttribute
    {
        public override object ToDB(object value)
        {
            var list = value as List<MailField>;

            return list == null
                ? string.Empty
                : string.Join("; ", list.Where(s => s != null).Select(s => s.ToString()));
        }

        public override object ToModel(object value)
        {
            var result = new List<MailField>();
            var mails = value as string;

            if (mails == null || mails.Trim().Length == 0)
                return result;

            result.AddRange(mails.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries)
                                 .Where(s => s.Trim().Length > 0)
                                 .Select(s => new MailField(s)));
            return result;
        }
    }
}
