using System;
using com.belterel.models.Helper;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PhoneNumbersConverterAttribute : ConvertFieldAttribute
    {
        public override object ToDB(object value)
        {
            var numbers = value as FFPhoneNumbers;

            return numbers == null
                ? string.Empty
                : numbers.ToFfDbString();
        }

        public override object ToModel(object value)
        {
            return FFPhoneNumbers.Parse(value as string);
        }
    }
}
