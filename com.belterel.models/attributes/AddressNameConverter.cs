/*
 * Converts the address name only through the typed overloads, which take the salutation or title
 * list; the generic object overloads always throw.
 */
using System;
using com.belterel.models.Helper;

namespace com.belterel.models.attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class AddressNameConverterAttribute : ConvertFieldAttribute
    {
        public override object ToDB(object value)
        {
            throw new NotImplementedException("[AddressNameConverterAttribute -> ToDB] nope!!");
        }

        public override object ToModel(object value)
        {
            throw new NotImplementedException("[AddressNameConverterAttribute -> ToModel] nope!!");
        }

        /// <summary>
        /// Fills the salutation fields from the address's short salutation before returning Name.
        /// </summary>
        public string ToDb(Address model, SalutationList salutationList)
        {
            salutationList.SetSalutation(model.Salutation, model);
            return model.Name;
        }

        /// <summary>
        /// A non-string value becomes null, which leaves the address unchanged.
        /// </summary>
        public void ToModel(object propValue, Address model, TitelList titelList)
        {
            titelList.SetTitlesAndGivenNames(model, propValue as string);
        }
    }
}
