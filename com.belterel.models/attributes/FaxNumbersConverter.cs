using System;
using com.belterel.models.Helper;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FaxNumbersConverterAttribute : ConvertFieldAttribute
    {
        public override object ToDB(object value)
        {
            var attr = value as PhoneEntry;

            if (attr != null)
            {
                var outRes = attr as PhoneEntry;
                return outRes == null
                    ? string.Empty
                    : $"{outRes.CityCode} {outRes.Number}";
            }

            return value ?? "";
        }

        public override object ToModel(object value)
        {
            var attr = value as string;
            if (attr != null)
            {
                var outRes = attr as string;
                if (outRes.Trim().Length == 0)
                {
                    return null;
                }

                var res = new PhoneEntry();
                var split = outRes.Split(' ');
                if (split.Length > 0)
                {
                    res.CityCode = split[0];
                }

                if (split.Length > 1)
                {
                    res.Number = split[1];
                }

                if (split.Length > 2)
                {
                    res.Number = string.Format("{0} {1}", res.Number, split[2]);
                }

                return res;
            }

            return value;
        }
    }
}
